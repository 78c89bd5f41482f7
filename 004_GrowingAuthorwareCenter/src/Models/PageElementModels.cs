namespace Growing.AuthorwareCenter.Models
{
    /// <summary>
    /// Placement shared by every element of a page on the server (PageModel's lists). IsGroup 1
    /// marks a child of the group GroupId; IsHidden 1 a masked element.
    /// </summary>
    public abstract class PageElementModel
    {
        public string GroupId { get; set; }

        public int IsGroup { get; set; }

        public int IsHidden { get; set; }

        public int IsLocked { get; set; }

        public double LeftX { get; set; }

        public double TopY { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Rotate { get; set; }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        public int ZIndex { get; set; }
    }

    public class PageGroupModel : PageElementModel
    {
        public string Id { get; set; }
    }

    public class PageShapeModel : PageElementModel
    {
        public string Id { get; set; }

        public string FillColor { get; set; }

        public string StrokeColor { get; set; }

        /// <summary>
        /// Dash array, e.g. "5 2"; empty for a solid line.
        /// </summary>
        public string StrokeStyle { get; set; }

        public double StrokeThickness { get; set; }

        /// <summary>
        /// Path geometry of the shape (mini-language).
        /// </summary>
        public string ShapeData { get; set; }
    }

    public class PageTextModel : PageShapeModel
    {
        public string FontColor { get; set; }

        public string FontFamily { get; set; }

        public double FontSize { get; set; }

        public int IsBold { get; set; }

        public int IsItalic { get; set; }

        public int IsUnderLine { get; set; }

        public int IsMiddleLine { get; set; }

        /// <summary>
        /// System.Windows.TextAlignment as a number (0 left, 1 right, 2 centre, 3 justify).
        /// </summary>
        public int TextAlignment { get; set; }

        public string TextContent { get; set; }

        public string VoicePath { get; set; }
    }

    public class PageMaterialModel : PageElementModel
    {
        public string Id { get; set; }

        public string MaterialId { get; set; }

        public string MaterialName { get; set; }

        public string MaterialPath { get; set; }

        public string VoicePath { get; set; }
    }

    public class PageFileModel : PageElementModel
    {
        public string FileId { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public FileObjectType FileType { get; set; }

        public string VoicePath { get; set; }
    }
}
