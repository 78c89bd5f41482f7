namespace Growing.Authorware.Core
{
    /// <summary>
    /// Members of these enums take implicit values from 0 in declaration order. Inserting or
    /// reordering one changes the number of every later member.
    /// </summary>
    public enum BrushTypes
    {
        ImageBrush,
        SolidColorBrush
    }

    public enum DragObjectType
    {
        ShapeElement,
        ImageElement,
        Resource,
        RichTextElement
    }
    public enum ElementTypes
    {
        Shape,
        Material,
        Group,
        Resource,
        Text
    }

    public enum FileTypes
    {
        SlideBackgroundFile,

        ElementFile,

        ResourceFile,

        TeachPlanFile,

        StrokesFile
    }

    public enum InkStyles
    {
        PencilInk,

        BrushInk,

        NiteWriterInk
    }

    public enum PresentationMode
    {
        Normal,

        ReadOnly,

        Ink,

        Erase
    }

    public enum ResourceTypes
    {
        Video,

        Flash,

        Audio,

        Picture
    }
    public enum ShapeTypes
    {
        Circular,

        Square,

        Ellipse,

        Rectangle,

        Trapezium,

        Triangle,

        Pentagon,

        Sexangle,

        Star,

        Parallelogram,

        Heart,

        EllipseLabel,

        CloudLabel,

        RectangleLabel,

        RoundRectangleLabel,

        PolygonLabel
    }

    public enum SourceTypes
    {
        Local,

        System
    }

}
