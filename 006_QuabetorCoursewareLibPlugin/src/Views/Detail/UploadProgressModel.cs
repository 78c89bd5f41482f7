namespace Quabetor.CoursewareLibPlugin.Views.Detail
{
    /// <summary>
    /// 进度模型
    /// </summary>
    public class UploadProgressModel
    {
        /// <summary>
        /// 进度类型0视频转换1视频上传2缩略图上传
        /// </summary>
        public int ProgressType { get; set; }
        /// <summary>
        /// 进度值
        /// </summary>
        public int ProgressValue { get; set; }

        public UploadProgressModel()
        {

        }
    }
}
