/*
 * Plain record linking a source file to a target file under an id, tagged with a resource type.
 */
using Growing.Authorware.Core;

namespace Growing.Authorware.Models
{
    /// <summary>
    /// 关系树
    /// </summary>
    public class RelationshipModel
    {
        public string Id { get; set; }
        public ResourceTypes FileType { get; set; }
        public string SourceFile { get; set; }
        public string TargetFile { get; set; }
    }
}
