/*
 * A WPF control that lets the user pick a shape from a list box and add it to a Presentation,
 * either by double-clicking it or by dragging it with mouse or touch. The chosen fill colour,
 * outline colour, outline thickness and dash pattern are applied to the document as soon as they
 * change. Those outline settings also build up in one shared Pen, and the fill in selectedBrush,
 * so both are attached to every shape inserted or dragged later. The constructor fills the two
 * combo boxes before any selection handlers exist; Loaded then reads the Presentation from
 * DataContext and only then subscribes the handlers, so the initial selections never reach a null
 * document. Each applied change raises CoursewareChanged, and the Reverse methods push values from
 * the document back into the controls.
 */
using Growing.Authorware;
using Growing.Authorware.Core;
using Growing.Authorware.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// UCShapeView.xaml 的交互逻辑
    /// </summary>
    public partial class UCShapeView : UserControl
    {
        /// <summary>
        /// Presentation read from DataContext in Loaded; null before that, so every handler that
        /// uses it is subscribed only there.
        /// </summary>
        private Presentation document = null;
        /// <summary>
        /// 形状轮廓画笔
        /// </summary>
        private Pen pen = new Pen();
        /// <summary>
        /// Fill given to new shapes; null until Loaded seeds it from colorPicker, then replaced
        /// with a new brush on each fill colour change.
        /// </summary>
        private Brush selectedBrush = null;
        /// <summary>
        /// 线条集合
        /// </summary>
        private List<Pen> strokeThicknessList = new List<Pen>();
        /// <summary>
        /// 线段集合
        /// </summary>
        private List<Pen> strokeDashArrayList = new List<Pen>();
        public UCShapeView()
        {
            // InitializeComponent must run first because both Load methods assign the combo boxes;
            // their initial SelectedItem raises no handler yet, which is why LoadStrokeThickness
            // sets pen.Thickness itself.
            InitializeComponent();
            LoadStrokeThickness();
            LoadStrokeDashArray();
            this.Loaded += UCShapeView_Loaded;
            this.lboxShape.MouseDoubleClick += lboxShape_MouseDoubleClick;
        }

        private void colorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // A new brush is made per change and handed both to the document's shape and to later
            // inserts.
            selectedBrush = new SolidColorBrush(e.NewValue);
            document.ChangeShapeFill(selectedBrush);
            OnCoursewareChanged();
        }

        private void lboxShape_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The selected item is a Path whose Tag holds its ShapeTypes value. The inserted size
            // is 2.5 times the list preview, so a 40×30 preview inserts at 100×75.
            this.CaptureMouse();
            if (lboxShape.SelectedItem != null)
            {
                Path shape = lboxShape.SelectedItem as Path;
                document.InsertShapeElement((ShapeTypes)shape.Tag, selectedBrush, shape.Data, pen, new Size(shape.Width * 2.5, shape.Height * 2.5),null);
                OnCoursewareChanged();
            }
            this.ReleaseMouseCapture();
        }

        /// <summary>
        /// Drag state set by MouseDown/TouchDown; a drag starts only while both are set.
        /// </summary>
        private Point? dragStartPoint = null;
        private Path selectedShape = null;
        /// <summary>
        /// 拖动形状
        /// </summary>
        private void lBoxItem_MouseMove(object sender, MouseEventArgs e)
        {
            // Any move without the left button pressed clears the state, so a later move cannot
            // start a stale drag; there is no minimum distance check, so the first pressed move
            // starts the drag.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                dragStartPoint = null;
                selectedShape = null;
            }

            if (dragStartPoint.HasValue && selectedShape != null)
            {
                // Payload carries the same brush, shared pen, type and 2.5 scale as the
                // double-click insert; DoDragDrop does not return until the drag ends.
                DragObjectModel param = new DragObjectModel();
                param.Type = DragObjectType.Shape;
                param.Fill = selectedBrush;
                param.ShapeGeometry = selectedShape.Data;
                param.ShapePen = pen;
                param.ShapeType = (ShapeTypes)selectedShape.Tag;
                param.ShapeSize = new Size(selectedShape.Width * 2.5, selectedShape.Height * 2.5);
                DragDrop.DoDragDrop(this, param, DragDropEffects.Copy);
                e.Handled = true;
            }
        }

        private void lBoxItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a ListBoxItem sender supplies a shape, taken from its DataContext, since the
            // list items are the Path objects themselves.
            dragStartPoint = e.GetPosition(this);
            if (sender is ListBoxItem)
            {
                Path shape = (sender as ListBoxItem).DataContext as Path;
                selectedShape = shape;
            }
        }

        private void lBoxItem_TouchDown(object sender, TouchEventArgs e)
        {
            // Touch is captured to the whole control and released in lBoxItem_TouchUp.
            this.CaptureTouch(e.TouchDevice);
            TouchPoint tp = e.GetTouchPoint(this);
            dragStartPoint = tp.Position;
            if (sender is ListBoxItem)
            {
                Path shape = (sender as ListBoxItem).DataContext as Path;
                selectedShape = shape;
            }
        }

        /// <summary>
        /// 触屏拖动形状
        /// </summary>
        private void lBoxItem_TouchMove(object sender, TouchEventArgs e)
        {
            // Unlike the mouse path, nothing here clears the drag state; only the next TouchDown
            // or a buttonless mouse move replaces it.
            if (dragStartPoint.HasValue && selectedShape != null)
            {
                DragObjectModel param = new DragObjectModel();
                param.Type = DragObjectType.Shape;
                param.Fill = selectedBrush;
                param.ShapeGeometry = selectedShape.Data;
                param.ShapePen = pen;
                param.ShapeType = (ShapeTypes)selectedShape.Tag;
                param.ShapeSize = new Size(selectedShape.Width * 2.5, selectedShape.Height * 2.5);
                DragDrop.DoDragDrop(this, param, DragDropEffects.Copy);
                e.Handled = true;
            }
        }

        private void lBoxItem_TouchUp(object sender, TouchEventArgs e)
        {
            this.ReleaseTouchCapture(e.TouchDevice);
        }

        private void UCShapeView_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer there is no Presentation, so neither the document nor the handlers
            // are set up.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                document = this.DataContext as Presentation;
                selectedBrush = new SolidColorBrush(this.colorPicker.SelectedColor);
                pen.Brush = new SolidColorBrush(this.cpBorderBrush.SelectedColor);
                colorPicker.SelectedColorChanged += colorPicker_SelectedColorChanged;
                cboxBorderStyle.SelectionChanged += cboxBorderStyle_SelectionChanged;
                cboxBorderThickness.SelectionChanged += cboxBorderThickness_SelectionChanged;
                cpBorderBrush.SelectedColorChanged += cpBorderBrush_SelectedColorChanged;
            }
        }
        /// <summary>
        /// 触发画笔事件
        /// </summary>
        private void cpBorderBrush_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // The outline brush is stored on the shared pen so later shapes get it too, then
            // applied to the document.
            pen.Brush = new SolidColorBrush(e.NewValue);
            document.ChangeShapeStroke(pen.Brush);
            OnCoursewareChanged();
        }
        private void cboxBorderThickness_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when ReverseStrokeStrokeThickness finds no matching entry; the
            // early return keeps that from reaching the document.
            if (cboxBorderThickness.SelectedItem == null)
            {
                return;
            }
            pen.Thickness = (cboxBorderThickness.SelectedItem as Pen).Thickness;
            document.ChangeShapeStrokeThickness(pen.Thickness);
            OnCoursewareChanged();
        }

        private void cboxBorderStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboxBorderStyle.SelectedItem != null)
            {
                pen.DashStyle = (cboxBorderStyle.SelectedItem as Pen).DashStyle;
                // Only the Dashes sequence reaches the document; the first list entry uses the
                // pen's default dash style.
                document.ChangeShapeBorderStyle(pen.DashStyle.Dashes);
                OnCoursewareChanged();
            }
        }
        /// <summary>
        /// 加载线段
        /// </summary>
        private void LoadStrokeDashArray()
        {
            // Five dash patterns, each drawn at thickness 2 so the combo box can preview it; dash
            // lengths are in multiples of the stroke thickness.
            strokeDashArrayList.Add(new Pen { Brush = Brushes.Black, Thickness = 2 });
            strokeDashArrayList.Add(new Pen { Brush = Brushes.Black, Thickness = 2, DashStyle = new DashStyle(DoubleCollection.Parse("1 1"), 0) });
            strokeDashArrayList.Add(new Pen { Brush = Brushes.Black, Thickness = 2, DashStyle = new DashStyle(DoubleCollection.Parse("5 2"), 0) });
            strokeDashArrayList.Add(new Pen { Brush = Brushes.Black, Thickness = 2, DashStyle = new DashStyle(DoubleCollection.Parse("4 1 1 1"), 0) });
            strokeDashArrayList.Add(new Pen { Brush = Brushes.Black, Thickness = 2, DashStyle = new DashStyle(DoubleCollection.Parse("5 2 2 2 2 2"), 0) });
            cboxBorderStyle.ItemsSource = strokeDashArrayList;
            cboxBorderStyle.SelectedItem = strokeDashArrayList[0];
        }

        /// <summary>
        /// 加载线条
        /// </summary>
        private void LoadStrokeThickness()
        {
            // Thickness choices 0, 1, 2, 4 and 6; 0 is selected first, so new shapes start with no
            // visible outline.
            strokeThicknessList.Add(new Pen { Brush = Brushes.Black, Thickness = 0 });
            strokeThicknessList.Add(new Pen { Brush = Brushes.Black, Thickness = 1 });
            strokeThicknessList.Add(new Pen { Brush = Brushes.Black, Thickness = 2 });
            strokeThicknessList.Add(new Pen { Brush = Brushes.Black, Thickness = 4 });
            strokeThicknessList.Add(new Pen { Brush = Brushes.Black, Thickness = 6 });
            cboxBorderThickness.ItemsSource = strokeThicknessList;
            cboxBorderThickness.SelectedItem = strokeThicknessList[0];
            pen.Thickness = 0;
        }
        /// <summary>
        /// 形状填充
        /// </summary>
        public void ReverseFill(Color color)
        {
            // Setting the picker pushes a document colour back into the control; once Loaded has
            // run, a change here goes through colorPicker_SelectedColorChanged.
            colorPicker.SelectedColor = color;
        }

        /// <summary>
        /// 形状轮廓
        /// </summary>
        public void ReverseStroke(Color color)
        {
            cpBorderBrush.SelectedColor = color;
        }
        
        /// <summary>
        /// 线段类型
        /// </summary>
        public void ReverseStrokeDashArray(DoubleCollection dashs)
        {
            // The lookup compares dash values element by element, so any collection with the same
            // pattern matches. The first entry has no dash style, so this predicate is only safe
            // if its DashStyle is non-null.
            var result = strokeDashArrayList.FirstOrDefault(t => dashs != null && t.DashStyle.Dashes.SequenceEqual(dashs));
            // Null dashs or a pattern not in the list falls back to entry 0; changing the
            // selection raises the style handler, which writes the choice back to the document.
            if (result == null)
            {
                cboxBorderStyle.SelectedIndex = 0;
                return;
            }
            cboxBorderStyle.SelectedItem = result;
        }

        /// <summary>
        /// 线条粗细
        /// </summary>
        public void ReverseStrokeStrokeThickness(double thickness)
        {
            // Exact double equality: 3 matches nothing, so the selection becomes null and the
            // thickness handler returns without changing the pen.
            var result = strokeThicknessList.FirstOrDefault(t => t.Thickness == thickness);
            cboxBorderThickness.SelectedItem = result;
        }

        #region ====课件更改通知====
        public delegate void CoursewareChangedHandler(object sender);
        public event CoursewareChangedHandler CoursewareChanged;

        /// <summary>
        /// Raised after every change applied to the document, with this control as sender; it does
        /// nothing when no handler is attached.
        /// </summary>
        public void OnCoursewareChanged()
        {
            if (CoursewareChanged != null)
            {
                CoursewareChanged(this);
            }
        }
        #endregion

    }
}
