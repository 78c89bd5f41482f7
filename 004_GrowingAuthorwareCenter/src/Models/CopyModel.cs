/*
 * Names the item to copy and the target author and series.
 */
namespace Growing.AuthorwareCenter.Models
{
    public class CopyModel
    {
        public string OriginalId { get; set; }

        public string ToAuthorId { get; set; }

        public string ToSeriesId { get; set; }
    }
}
