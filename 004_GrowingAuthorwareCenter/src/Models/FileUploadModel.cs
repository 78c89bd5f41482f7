/*
 * Represents one file queued for upload: its ids, its local, server and thumbnail paths, an error
 * flag, the upload, file and source kinds, and the image options to apply.
 */
using Growing.Authorware.Core;

namespace Growing.AuthorwareCenter.Models
{
    public class FileUploadModel
    {
        /// <summary>
        /// 文件Id(素材Id、场景Id、课件Id)
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 页面Id
        /// </summary>
        public string SlideId { get; set; }

        /// <summary>
        /// 本地文件路径
        /// </summary>
        public string LocalFilePath { get; set; }

        /// <summary>
        /// 服务器文件路径
        /// </summary>
        public string ServerFilePath { get; set; }

        /// <summary>
        /// 缩略图文件路径
        /// </summary>
        public string ThumbFilePath { get; set; }

        /// <summary>
        /// 是否为下载错误
        /// </summary>
        public bool IsError { get; set; }

        public UploadTypes UploadType { get; set; }

        public FileObjectType FileType { get; set; }

        public SourceTypes SourceType { get; set; }

        public UploadParameterModel UploadParameter { get; set; }

        /// <summary>
        /// UploadParameter is created here so callers can read or change its options without a null
        /// check. Each upload starts with that model's default settings.
        /// </summary>
        public FileUploadModel()
        {
            UploadParameter = new UploadParameterModel();
        }
    }
}
