/*
 * Ink pen styles with explicit values 0 to 3.
 */
namespace Growing.AuthorwareCenter.Models
{
    public enum PenMode
    {
        PencilInk = 0,
        NiteWriterInk = 1,
        SetTypeInk = 2,
        BrushInk = 3
    }
}
