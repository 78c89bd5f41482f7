namespace Growing.AuthorwareCenter.Models.FileUploadModels
{
    /// <summary>
    /// Progress report for an upload. Values are plain ints with no range enforced here.
    /// </summary>
    public class UploadProgressModel
    {
        public int ProgressType { get; set; }

        public int ProgressValue { get; set; }

        public string Title { get; set; }
    }
}
