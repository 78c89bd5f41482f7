/*
 * Holds an X and Y offset and a parent size, with no behaviour of its own.
 */
using System.Windows;

namespace Growing.Authorware.Models
{
    /// <summary>
    /// 资源布局
    /// </summary>
    public class ResourceLayoutModel
    {
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public Size ParentSize { get; set; }
    }
}
