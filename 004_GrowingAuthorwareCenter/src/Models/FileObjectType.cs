namespace Growing.AuthorwareCenter.Models
{
    /// <summary>
    /// Values are fixed from 0 to 4; Other is the last and highest kind.
    /// </summary>
    public enum FileObjectType
    {
        Picture = 0,
        Video = 1,
        Flash = 2,
        Music = 3,
        Other = 4
    }
}
