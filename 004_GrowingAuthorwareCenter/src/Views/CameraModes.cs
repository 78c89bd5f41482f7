/*
 * Camera capture modes: 拍照 (photo) is 0 and 录像 (video) is 1.
 */
namespace Growing.AuthorwareCenter.Views
{
    public enum CameraModes
    {
        拍照 = 0,
        录像 = 1
    }
}
