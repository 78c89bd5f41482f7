namespace Growing.AuthorwareCenter.Models
{
    /// <summary>
    /// 文件系统对象类型
    /// </summary>
    public enum FileSystemObjectType
    {
        /// <summary>
        /// 驱动器
        /// </summary>
        Drive,

        /// <summary>
        /// 文件夹
        /// </summary>
        Folder,

        /// <summary>
        /// 文件
        /// </summary>
        File
    }
}
