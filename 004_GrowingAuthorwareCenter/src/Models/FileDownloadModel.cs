using Growing.Authorware.Core;

namespace Growing.AuthorwareCenter.Models
{
    /// <summary>
    /// Describes one queued download; IsError marks a failed item so it can be told apart from
    /// finished ones.
    /// </summary>
    public class FileDownloadModel
    {
        /// <summary>
        /// 文件Id(素材Id、场景Id、课件Id)
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 存在服务器的文件Id
        /// </summary>
        public string ServerId { get; set; }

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
        /// 是否为下载错误
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// Together with FileType, decides how the downloaded item is handled.
        /// </summary>
        public DownloadTypes DownloadType { get; set; }

        public FileObjectType FileType { get; set; }
    }
}
