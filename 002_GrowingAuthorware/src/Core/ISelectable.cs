/*
 * Exposes a settable selection flag for anything that can be selected.
 */
namespace Growing.Authorware.Core
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
