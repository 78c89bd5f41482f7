/*
 * Drives a text-and-shape panel that edits the same Presentation the ink view uses.
 * Double-clicking a list entry inserts a text element: a Border gives a plain, unframed box at the
 * slide's center, while a Path gives a white, gray-outlined shape at 2.5 times the list icon's
 * size. Pressing a list item with mouse or touch, then moving, starts a copy drag that carries a
 * DragObjectModel describing the same shaped element. The font family list is filled on a
 * background task and put on the UI thread by the Dispatcher; the size list is filled
 * synchronously. Most edits that reach the document then raise CoursewareChanged.
 */
using Growing.Authorware.Elements;
using Growing.Authorware.Models;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Growing.Authorware;
using Growing.Authorware.Core;
using Growing.AuthorwareCore.Helpers;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// UCTextView.xaml 的交互逻辑
    /// </summary>
    public partial class UCTextView : UserControl
    {
        /// <summary>
        /// Set in Loaded from the DataContext; the combo box and foreground-color handlers check it
        /// for null, while the double-click, drag and background-color paths do not.
        /// </summary>
        Presentation document = null;
        /// <summary>
        /// Drag state: both this and selectedShape must be set, by a mouse or touch press on a list
        /// item, before a move starts a drag.
        /// </summary>
        Point? dragStartPoint = null;
        /// <summary>
        /// Holds the Path under the press, or null when the pressed item's DataContext is not a
        /// Path, which blocks the drag.
        /// </summary>
        Path selectedShape;
        public UCTextView()
        {
            InitializeComponent();
            LoadFontFamilyList();
            LoadFontSizeList();
            this.Loaded += UCTextView_Loaded;
            lboxShape.MouseDoubleClick += lboxShape_MouseDoubleClick;
            cBoxFontFamily.DropDownClosed += cBoxFontFamily_DropDownClosed;
            cBoxFontSize.DropDownClosed += cBoxFontSize_DropDownClosed;
        }

        void UCTextView_Loaded(object sender, RoutedEventArgs e) {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                document = this.DataContext as Presentation;
                // The color pickers are wired only after the document is assigned, so their
                // changes can reach it.
                colorPicker.SelectedColorChanged += colorPicker_SelectedColorChanged;
                bgColorPicker.SelectedColorChanged += bgColorPicker_SelectedColorChanged;
            }
        }
        #region lboxShape
        void lboxShape_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Mouse capture is held only for the insertion and released at the end of the handler.
            this.CaptureMouse();
            if (lboxShape.SelectedItem != null)
            {
                RichTextElement textElement;
                if (lboxShape.SelectedItem is Border)
                {
                    // For a Border entry: no geometry, a transparent fill, a transparent
                    // zero-width pen and an empty size, placed at the middle of the current slide,
                    // e.g. an 800x600 slide gives (400, 300).
                    textElement = document.InsertTextElement(null, Brushes.Transparent, new Pen(Brushes.Transparent, 0), Size.Empty, new Point(document.CurrentSlide.ActualWidth / 2, document.CurrentSlide.ActualHeight / 2));
                }
                else
                {
                    Path shape = lboxShape.SelectedItem as Path;
                    // For a Path entry the icon's geometry is scaled 2.5 times, so a 40x30 icon
                    // becomes a 100x75 element; passing a null point leaves its placement to the
                    // document.
                    textElement = document.InsertTextElement(shape.Data, Brushes.White, new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a6a6a6")), 1), new Size((double)shape.Width * 2.5, (double)shape.Height * 2.5), null);
                }

                // InsertTextElement may return null, and in that case the panel style is not
                // applied and no change is raised.
                if (textElement != null)
                {
                    InitTextStyle(textElement);
                    OnCoursewareChanged();
                }
            }
            this.ReleaseMouseCapture();


        }
        private void lBoxItem_MouseMove(object sender, MouseEventArgs e)
        {
            //判断是否按下鼠标左键  
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                // A move with the left button up clears the drag state, so a later move after some
                // other press cannot start a stale drag.
                dragStartPoint = null;
                selectedShape = null;
            }

            if (dragStartPoint.HasValue && selectedShape != null)
            {
                DragObjectModel model = new DragObjectModel();
                model.Type = DragObjectType.Shape;
                model.ShapeGeometry = selectedShape.Data;
                model.ShapeSize = new Size(selectedShape.Width * 2.5, selectedShape.Height * 2.5);
                model.ShapePen = new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a6a6a6")), 1);
                model.Fill = Brushes.White;
                // DoDragDrop blocks until the drop ends; the model carries the same geometry, 2.5
                // scale, pen and fill as a double-click insertion, so a dropped shape matches an
                // inserted one.
                DragDrop.DoDragDrop(this, model, DragDropEffects.Copy);
                e.Handled = true;
            }
        }

        private void lBoxItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The position is stored only so the mouse-move check has a value; no distance
            // threshold is applied before dragging.
            dragStartPoint = e.GetPosition(this);
            if (sender is ListBoxItem)
            {
                var item = (sender as ListBoxItem).DataContext;
                var shape = item as Path;
                selectedShape = shape;
            }
        }

        private void lBoxItem_TouchDown(object sender, TouchEventArgs e)
        {
            // Captures the touch device on this control; the capture is released only in the
            // TouchUp handler.
            this.CaptureTouch(e.TouchDevice);
            TouchPoint point = e.GetTouchPoint(this);
            dragStartPoint = point.Position;
            if (sender is ListBoxItem)
            {
                var item = (sender as ListBoxItem).DataContext;
                var shape = item as Path;
                selectedShape = shape;
            }
        }

        private void lBoxItem_TouchMove(object sender, TouchEventArgs e)
        {
            // Unlike the mouse path, nothing here clears the drag state, so each touch move with a
            // pressed shape starts the drag.
            if (dragStartPoint.HasValue && selectedShape != null)
            {
                DragObjectModel model = new DragObjectModel();
                model.Type = DragObjectType.Shape;
                model.ShapeGeometry = selectedShape.Data;
                model.ShapeSize = new Size(selectedShape.Width * 2.5, selectedShape.Height * 2.5);
                model.ShapePen = new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#a6a6a6")), 1);
                model.Fill = Brushes.White;
                DragDrop.DoDragDrop(this, model, DragDropEffects.Copy);
                e.Handled = true;
            }
        }
        private void lBoxItem_TouchUp(object sender, TouchEventArgs e)
        {
            this.ReleaseTouchCapture(e.TouchDevice);
        }
        #endregion
        
        #region cBox组件
        private void cBoxFontSize_DropDownClosed(object sender, EventArgs e)
        {
            // DropDownClosed fires only when the user closes the list, so SetFontSize and
            // SetFontFamily, which change the selection from code, never call the document.
            if (cBoxFontSize.SelectedItem != null && document != null)
            {
                // The cast works because LoadFontSizeList stores boxed doubles; a boxed int would
                // make it throw InvalidCastException.
                document.ChangeFontSize((double)cBoxFontSize.SelectedItem);
                OnCoursewareChanged();
            }
        }
        private void cBoxFontFamily_DropDownClosed(object sender, EventArgs e)
        {
            if (cBoxFontFamily.SelectedItem != null && document != null)
            {
                // The combo box holds plain family-name strings from LoadFontFamilyList, turned
                // back into a FontFamily here.
                document.ChangeFontFamily(new FontFamily(cBoxFontFamily.SelectedItem.ToString()));
                OnCoursewareChanged();
            }
        }
        #endregion

        #region colorPicker组件
        void colorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            if (document != null)
            {
                document.ChangeFontForeground(e.NewValue);
                OnCoursewareChanged();
            }
        }
        void bgColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // No null check: it relies on Loaded having set document before this handler was
            // attached.
            document.ChangeTextFill(new SolidColorBrush(e.NewValue));
            OnCoursewareChanged();
        }
        #endregion

        private void LoadFontFamilyList()
        {
            // Enumerating the system fonts can be slow, so it runs on a thread-pool task and
            // leaves the combo box empty until the continuation fills it.
            var task = new Task<List<string>>(() =>
            {
                try
                {
                    List<string> familyNameList = new List<string>();
                    //加载字体族列表  
                    var fontList = Fonts.SystemFontFamilies;
                    if (fontList != null)
                    {
                        // Fonts are sorted by Source, so the displayed names follow that order and
                        // not the localized names.
                        foreach (var font in fontList.OrderBy(t => t.Source))
                        {
                            var fontName = font.FamilyNames;
                            // Uses the zh-cn family name when the font has one and the en-us name
                            // otherwise; a font with neither is left out of the list.
                            if (fontName.ContainsKey(XmlLanguage.GetLanguage("zh-cn")))
                            {
                                string name = null;
                                if (fontName.TryGetValue(XmlLanguage.GetLanguage("zh-cn"), out name))
                                {
                                    familyNameList.Add(name);
                                }
                            }
                            else
                            {
                                string name2 = null;
                                if (fontName.TryGetValue(XmlLanguage.GetLanguage("en-us"), out name2))
                                {
                                    familyNameList.Add(name2);
                                }
                            }

                        }
                    }

                    return familyNameList;
                }
                catch (Exception e)
                {
                    LogHelper.Error(e);
                    // A failure is logged and turns into a null result, so the continuation's
                    // Result access does not throw and the list stays unset.
                    return null;
                }
            });
            task.ContinueWith(t =>
            {
                // The continuation runs off the UI thread, so the combo box update is queued on
                // the Dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (t.Result != null)
                    {
                        cBoxFontFamily.ItemsSource = t.Result;
                        if (t.Result.Count > 0)
                        {
                            // Selects the entry equal to the fixed family name; if no font
                            // matches, FirstOrDefault gives null and nothing is selected.
                            cBoxFontFamily.SelectedItem = t.Result.FirstOrDefault(f => f == "微软雅黑");
                        }
                    }
                }));
            });
            task.Start();

        }

        private void LoadFontSizeList()
        {
            //加载字号列表  
            cBoxFontSize.Items.Add(8d);
            cBoxFontSize.Items.Add(9d);
            cBoxFontSize.Items.Add(10d);
            cBoxFontSize.Items.Add(11d);
            cBoxFontSize.Items.Add(12d);
            cBoxFontSize.Items.Add(13d);
            cBoxFontSize.Items.Add(14d);
            cBoxFontSize.Items.Add(16d);
            cBoxFontSize.Items.Add(18d);
            cBoxFontSize.Items.Add(20d);
            cBoxFontSize.Items.Add(24d);
            cBoxFontSize.Items.Add(28d);
            cBoxFontSize.Items.Add(32d);
            cBoxFontSize.Items.Add(36d);
            cBoxFontSize.Items.Add(40d);
            cBoxFontSize.Items.Add(44d);
            cBoxFontSize.Items.Add(48d);
            cBoxFontSize.Items.Add(54d);
            cBoxFontSize.Items.Add(60d);
            cBoxFontSize.Items.Add(66d);
            cBoxFontSize.Items.Add(72d);
            cBoxFontSize.Items.Add(80d);
            cBoxFontSize.Items.Add(88d);
            cBoxFontSize.Items.Add(96d);
            // The default 18d is selected by value equality with the boxed entry added above.
            cBoxFontSize.SelectedItem = 18d;
        }

        public void SetFontFamily(string fontFamily)
        {
            // These setters change only the panel's controls; the combo box changes do not reach
            // the document, since only DropDownClosed pushes them.
            cBoxFontFamily.SelectedItem = fontFamily;
        }
        public void SetFontSize(double size)
        {
            cBoxFontSize.SelectedItem = size;
        }
        public void SetFontColor(Color color)
        {
            colorPicker.SelectedColor = color;
        }
        public void SetFontWeight(bool isBold)
        {
            btnBold.IsChecked =isBold;
        }
        public void SetFontStyle(bool isItalic)
        {
            btnItalic.IsChecked = isItalic;
        }
        public void SetUnderline(bool isUnderline)
        {
            btnUnderline.IsChecked = isUnderline;
        }
        public void SetStrikethrough(bool isStrikethrough)
        {
            btnStrikethrough.IsChecked = isStrikethrough;
        }
        /// <summary>
        /// Applies the current panel state to a new element; it expects a font size to be selected
        /// and all toggle buttons to hold a value, otherwise the cast and .Value throw. With no
        /// font family selected the element keeps its own font family.
        /// </summary>
        public void InitTextStyle(RichTextElement text)
        {
            text.Foreground = new SolidColorBrush(colorPicker.SelectedColor);
            // Decorations are rebuilt from the toggles, so the element gets only the chosen
            // underline and strikethrough, or an empty collection when neither is on.
            text.FontSize = (double)cBoxFontSize.SelectedItem;
            if (cBoxFontFamily.SelectedItem != null)
            {
                text.FontFamily = new FontFamily(cBoxFontFamily.SelectedItem.ToString());
            }
            text.FontStyle = btnItalic.IsChecked.Value ? FontStyles.Italic : FontStyles.Normal;
            text.FontWeight = btnBold.IsChecked.Value ? FontWeights.Bold : FontWeights.Normal;
            TextDecorationCollection decorationCollection = new TextDecorationCollection();
            if (btnUnderline.IsChecked.Value)
            {
                // The decoration pen uses the element's foreground at this moment, so the line
                // takes the current text color at 1 unit wide.
                TextDecoration underline = new TextDecoration() { Location = TextDecorationLocation.Underline, Pen = new Pen(text.Foreground, 1) };
                decorationCollection.Add(underline);
            }
            if (btnStrikethrough.IsChecked.Value)
            {
                TextDecoration strikethrough = new TextDecoration() { Location = TextDecorationLocation.Strikethrough, Pen = new Pen(text.Foreground, 1) };
                decorationCollection.Add(strikethrough);
            }
            text.TextDecorations = decorationCollection;
        }

        public delegate void CoursewareChangedHandler(object sender);
        public event CoursewareChangedHandler CoursewareChanged;
        /// <summary>
        /// Raises CoursewareChanged with this control as sender; when nothing is subscribed it does
        /// nothing.
        /// </summary>
        public void OnCoursewareChanged()
        {
            if (CoursewareChanged != null)
            {
                CoursewareChanged(this);
            }
        }
    }
}
