/*
 * A vector shape element: a Geometry in Data painted with Fill, Stroke, StrokeThickness and an
 * optional dash pattern. By default it has a light blue fill, a blue stroke, a thickness of 1 and
 * no dashes. Constructors that take a Pen copy its brush, thickness and dash pattern. DrawShape
 * sets the size and geometry together, while ChangeShape swaps the geometry and paint but leaves
 * the size and dashes as they are.
 */
namespace Growing.Authorware.Elements
{
    using Growing.Authorware.Core;
    using System;
    using System.Windows;
    using System.Windows.Media;

    public class ShapeElement : Element
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Geometry), typeof(ShapeElement), new PropertyMetadata(null, null));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(ShapeElement), new PropertyMetadata(Brushes.LightBlue, null));
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(ShapeElement), new PropertyMetadata(Brushes.Blue, null));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(ShapeElement), new PropertyMetadata(1.0, null));
        /// <summary>
        /// Defaults to null, so the stroke is solid until a dash pattern is set.
        /// </summary>
        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register("StrokeDashArray", typeof(DoubleCollection), typeof(ShapeElement), new PropertyMetadata(null, null));

        /// <summary>
        /// Forwards a fresh GUID string as the id.
        /// </summary>
        public ShapeElement() : this(Guid.NewGuid().ToString())
        {
        }

        /// <summary>
        /// Every other constructor chains here, so each instance gets the Shape type and a
        /// zero-degree rotation.
        /// </summary>
        public ShapeElement(string id)
        {
            this.ID = id;
            this.ElementType = ElementTypes.Shape;
            this.RenderTransform = new RotateTransform(0.0);
        }

        /// <summary>
        /// Unlike RichTextElement's pen constructors, this one also takes the pen's dash pattern.
        /// </summary>
        public ShapeElement(Brush fill, Pen pen) : this(Guid.NewGuid().ToString())
        {
            this.Fill = fill;
            this.Stroke = pen.Brush;
            this.StrokeThickness = pen.Thickness;
            this.StrokeDashArray = pen.DashStyle.Dashes;
        }

        public ShapeElement(string id, Brush fill, Pen pen) : this(id)
        {
            this.Fill = fill;
            this.Stroke = pen.Brush;
            this.StrokeThickness = pen.Thickness;
            this.StrokeDashArray = pen.DashStyle.Dashes;
        }

        /// <summary>
        /// Width and Height come from the arguments, not from the geometry's bounds, so the caller
        /// supplies sizes that match the geometry.
        /// </summary>
        public void DrawShape(Geometry data, double width, double height)
        {
            base.Width = width;
            base.Height = height;
            this.Data = data;
        }

        /// <summary>
        /// The dash array and size are left unchanged; only the geometry, fill, stroke and
        /// thickness are replaced.
        /// </summary>
        internal void ChangeShape(Geometry data, Brush fill, Brush stroke, double strokethickness)
        {
            this.Fill = fill;
            this.Stroke = stroke;
            this.StrokeThickness = strokethickness;
            this.Data = data;
        }

        public Geometry Data
        {
            get
            {
                return (Geometry) base.GetValue(DataProperty);
            }
            set
            {
                base.SetValue(DataProperty, value);
            }
        }

        public Brush Fill
        {
            get
            {
                return (Brush) base.GetValue(FillProperty);
            }
            set
            {
                base.SetValue(FillProperty, value);
            }
        }

        public Brush Stroke
        {
            get
            {
                return (Brush) base.GetValue(StrokeProperty);
            }
            set
            {
                base.SetValue(StrokeProperty, value);
            }
        }

        public double StrokeThickness
        {
            get
            {
                return (double) base.GetValue(StrokeThicknessProperty);
            }
            set
            {
                base.SetValue(StrokeThicknessProperty, value);
            }
        }

        public DoubleCollection StrokeDashArray
        {
            get
            {
                return (DoubleCollection) base.GetValue(StrokeDashArrayProperty);
            }
            set
            {
                base.SetValue(StrokeDashArrayProperty, value);
            }
        }
    }
}
