namespace Growing.AuthorwareCenter.Models
{
    /// <summary>
    /// Values 0 to 4 are the editor's kinds; the library's document kinds follow them.
    /// </summary>
    public enum FileObjectType
    {
        Picture = 0,
        Video = 1,
        Flash = 2,
        Music = 3,
        Other = 4,
        /// <summary>
        /// 课件库（006）页面文件的类型：Image 同 Picture，Text/Excel/PPT 为文档资源
        /// </summary>
        Image = Picture,
        Text = 5,
        Excel = 6,
        PPT = 7
    }
}
