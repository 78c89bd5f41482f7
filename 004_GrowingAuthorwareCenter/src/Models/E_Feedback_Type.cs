namespace Growing.AuthorwareCenter.Models
{
    /// <summary>
    /// What a library feedback is about.
    /// </summary>
    public enum E_Feedback_Type
    {
        场景 = 0,
        素材
    }
}
