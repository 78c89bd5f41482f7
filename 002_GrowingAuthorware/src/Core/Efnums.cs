namespace Growing.Authorware.Core
{
    /// <summary>
    /// Members of these enums take implicit values from 0 in declaration order. Inserting or
    /// reordering one changes the number of every later member.
    /// </summary>
    public enum BrushTypes
    {
        ImageBrush,
        SolidColorBrush,
        // Name used by the editor (004); same value as ImageBrush.
        Image = ImageBrush
    }

    public enum DragObjectType
    {
        ShapeElement,
        ImageElement,
        Resource,
        RichTextElement,
        // Local file dropped on the player; kept apart from Resource, which the player uses for
        // library materials.
        FileFromLocal,
        // Names used by the editor (004) for the members above.
        Shape = ShapeElement,
        Material = ImageElement,
        缩略图 = ImageElement,
        File = Resource,
        列表 = Resource,
        Text = RichTextElement
    }
    public enum ElementTypes
    {
        Shape,
        Material,
        Group,
        Resource,
        Text,
        // Name used by the editor (004) for picture resources; same stored number as Resource.
        Picture = Resource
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

        NiteWriterInk,
        // Names used by the editor and player (004) for the members above.
        Pencil = PencilInk,
        Pen = PencilInk,
        Brush = BrushInk,
        Oil = NiteWriterInk,
        Oils = NiteWriterInk
    }

    public enum PresentationMode
    {
        Normal,

        ReadOnly,

        Ink,

        Erase,
        // Names used by the editor and player (004) for the members above.
        Nothing = Normal,
        View = Normal,
        Browser = Normal,
        Interactive = ReadOnly,
        Writing = Ink,
        Eraser = Erase,
        Erasing = Erase
    }

    public enum ResourceTypes
    {
        Video,

        Flash,

        Audio,

        Picture,
        // Names used by the editor and player (004) for the members above.
        Image = Picture,
        图片 = Picture,
        Music = Audio,
        音频 = Audio,
        视频 = Video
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

        System,
        // Names used by the editor (004): files the user brings need uploading, downloaded ones
        // come from the server.
        本地文件 = Local,
        Update = Local,
        FromNet = System,
        Image = System
    }

}
