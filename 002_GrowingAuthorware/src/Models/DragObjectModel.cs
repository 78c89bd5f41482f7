/*
 * Plain holder for a dragged object: its ids, file name and path, object and resource kind, and
 * for shapes the fill, pen, geometry and size, plus the object itself. It has no behaviour, so any
 * of these may be left null or default.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Growing.Authorware.Core;


namespace Growing.Authorware.Models
{
    /// <summary>
    /// 拖动对象
    /// </summary>
    public class DragObjectModel
    {
        public string Id { get; set; }
        public string ServerId { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public DragObjectType Type { get; set; }
        public ResourceTypes ResourceType { get; set; }
        public System.Windows.Media.Brush Fill { get; set; }
        public System.Windows.Media.Pen ShapePen { get; set; }
        public ShapeTypes ShapeType { get; set; }
        public System.Windows.Media.Geometry ShapeGeometry { get; set; }
        public Size ShapeSize { get; set; }
        public object DragObject { get; set; }
    }
}
