/*
 * An ID, a parent group ID and a group flag; RotateThumb treats an empty ParentID as ungrouped.
 */
namespace Growing.Authorware.Core
{
    public  interface IGroupable
    {
        string ID { get; }
        string ParentID { get; set; }
        bool IsGroup { get; set; }
    }
}
