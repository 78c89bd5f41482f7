/*
 * Three ways a courseware session begins: new, from the cloud, or local.
 */
namespace Growing.AuthorwareCenter.Models
{
    public enum OpenModes
    {
        新建课件 = 0,
        打开云端课件,
        打开本地课件
    }
}
