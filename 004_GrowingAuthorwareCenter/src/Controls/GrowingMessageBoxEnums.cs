namespace Growing.AuthorwareCenter.Controls
{
    public enum GrowingMessageBoxResult
    {
        None = 0,
        OK,
        Cancel,
        Yes,
        No
    }

    public enum GrowingMessageBoxButton
    {
        OK = 0,
        OKCancel,
        YesNO,
        YesNoCancel
    }

    public enum GrowingMessageBoxImage
    {
        None = 0,
        Error,
        Question,
        Warning
    }

    public enum GrowingMessageBoxDefaultButton
    {
        None = 0,
        OK,
        Cancel,
        Yes,
        No
    }

    /// <summary>
    /// Look of a message box button: the highlighted default one or a plain one.
    /// </summary>
    public enum ButtonStyle
    {
        NormalButtonStyle = 0,
        NotNormalButtonStyle
    }
}
