/*
 * Reports the result of a file transfer step: a success flag, a start offset and a message.
 */
namespace Growing.AuthorwareCenter.Models
{
    public class FileResponseModel
    {
        /// <summary>
        /// 下载是否成功
        /// </summary>
        public bool IsSuccess { get; set; }

        public long StartOffset { get; set; }

        public string Msg { get; set; }
    }
}
