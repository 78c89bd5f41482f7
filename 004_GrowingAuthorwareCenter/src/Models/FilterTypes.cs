/*
 * Image filter choices, numbered from 0 in declared order, so 素描 is 8.
 */
namespace Growing.AuthorwareCenter.Models
{
    public enum FilterTypes
    {
        正常 = 0,
        哈哈镜,
        球形,
        挤压,
        水波,
        马赛克,
        水彩画,
        油画,
        素描
    }
}
