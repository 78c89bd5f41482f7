/*
 * Holds the image-processing switches for one upload. Retain original, create normal, create
 * thumbnail and retain extension default to true; crop thumbnail defaults to false.
 */
namespace Growing.AuthorwareCenter.Models
{
    public class UploadParameterModel
    {
        /// <summary>
        /// 保留原图
        /// </summary>
        private bool isRetainOriginal = true;
        /// <summary>
        /// These are plain fields with no change notification, so views bound to them are not told
        /// when the values change. FileUploadModel creates one of these in its constructor, so
        /// every upload starts with these defaults.
        /// </summary>
        public bool IsRetainOriginal
        {
            get { return isRetainOriginal; }
            set { isRetainOriginal = value; }
        }

        /// <summary>
        /// 生成普通图
        /// </summary>
        private bool isCreateNormal = true;
        public bool IsCreateNormal
        {
            get { return isCreateNormal; }
            set { isCreateNormal = value; }
        }

        /// <summary>
        /// 生成缩略图
        /// </summary>
        private bool isCreateThumbnail = true;
        public bool IsCreateThumbnail
        {
            get { return isCreateThumbnail; }
            set { isCreateThumbnail = value; }
        }

		/// <summary>
		/// 裁剪缩略图
		/// </summary>
        private bool isCropThumbnail;
        public bool IsCropThumbnail
        {
            get { return isCropThumbnail; }
            set { isCropThumbnail = value; }
        }

        /// <summary>
        /// 重命名保留后缀
        /// </summary>
        private bool isRetainExtension = true;
        public bool IsRetainExtension
        {
            get { return isRetainExtension; }
            set { isRetainExtension = value; }        
        }
	}
}
