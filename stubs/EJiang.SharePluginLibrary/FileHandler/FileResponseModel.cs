// Stand-in for EJiang.SharePluginLibrary.FileHandler.FileResponseModel (outside library): the file server's reply to a chunk upload.
namespace EJiang.SharePluginLibrary.FileHandler
{
    public class FileResponseModel
    {
        /// <summary>Where the next chunk starts (the bytes the server holds so far).</summary>
        public long StartOffset { get; set; }
    }
}
