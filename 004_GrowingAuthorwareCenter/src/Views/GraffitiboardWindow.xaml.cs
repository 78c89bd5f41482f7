/*
 * Drives a multi-page ink whiteboard window in which each page is a MultiTouchCanvas child of
 * gridContainer, and page N is found at Children[N - 1] through the 1-based currentPage. Toolbar
 * handlers push one shared tool state (editing mode, pen mode, width, colour, opacity) onto every
 * page through SetInkCanvasAttributes, so switching pages never changes the tool. Page changes
 * animate the leaving page off-screen and bring the target page back to X = 0 with full opacity,
 * then refresh undo/redo for the newly current page. The window also saves the current page as a
 * JPEG, keeps the list of saved files for a reusable image-list window, and places student headers
 * on the current page through a student window.
 */
using System;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;

using System.Windows.Media;

using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

using System.Collections.ObjectModel;
using System.Collections.Generic;

using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCenter.Views.GraffitiboardViews;

using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// 涂鸦板窗口
    /// </summary>
    public partial class GraffitiboardWindow : Window
    {
        #region 属性
        /// <summary>
        /// Paths of JPEGs saved by BtnSave_Click, created on first access. It is the DataContext of
        /// the image-list window, and that window's delete callback removes entries from it.
        /// </summary>
        public ObservableCollection<string> DrawbookImageList
        {
            get
            {
                if (null == drawbookImageList)
                {
                    drawbookImageList = new ObservableCollection<string>();
                }
                return drawbookImageList;
            }
        }

        /// <summary>
        /// Null whenever no student window is open; StudentWindow_Closed resets it, so at most one
        /// such window exists at a time.
        /// </summary>
        private GraffitiboardViews.StudentWindow studentWindow = null;
        /// <summary>
        /// Null whenever no image-list window is open; its Closed handler resets it, so
        /// BtnImageList_Click reuses one instance while it stays open.
        /// </summary>
        private ImageListWindow imageListWindow = null;

        /// <summary>
        /// 1-based page number; every handler reads the page as gridContainer.Children[currentPage
        /// - 1]. The setter also refreshes the label, padding values below 10 with a zero: 7 shows
        /// "07", 12 shows "12".
        /// </summary>
        internal int CurrentPage
        {
            get { return this.currentPage; }
            set
            {
                this.currentPage = value;
                if (this.currentPage < 10)
                {
                    txtCurrentPage.Text = string.Format("0{0}", this.currentPage);
                }
                else
                {
                    txtCurrentPage.Text = this.currentPage.ToString();
                }
            }
        }

        /// <summary>
        /// Total number of pages, shown with the same zero padding as CurrentPage. It is only set
        /// from gridContainer.Children.Count when a page is added.
        /// </summary>
        internal int PageCount
        {
            get { return this.pageCount; }
            set
            {
                this.pageCount = value;
                if (this.pageCount < 10)
                {
                    txtPageCount.Text = string.Format("0{0}", this.pageCount);
                }
                else
                {
                    txtPageCount.Text = this.pageCount.ToString();
                }
            }
        }

        //页面数
        private int pageCount = 0;
        /// <summary>
        /// Lets btnPen_Click tell a click on an already checked pen button, which opens the pen
        /// popup, from a click that has just checked it, which only sets the flag back.
        /// </summary>
        private bool isPenChecked = true;
        /// <summary>
        /// Starts at 1, the index of the initial inkCanvas page. The backing field is assigned
        /// directly here, so the setter and its label update do not run at construction.
        /// </summary>
        private int currentPage = 1;
        private ObservableCollection<string> drawbookImageList;

        #endregion

        public GraffitiboardWindow()
        {
            InitializeComponent();
            // Only administrators get the student-list button.
            if (ConfigBase.UserType != UserTypes.ADMIN)
            {
                btnStudent.Visibility = Visibility.Collapsed;
            }

            // The first page starts in Ink mode, and its attributes are built from the current
            // slider and colour values.
            inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            SetInkCanvasAttributes(inkCanvas);

            this.btnUndo.Click += btnUndo_Click;
            this.btnRedo.Click += btnRedo_Click;
            inkCanvas.StrokesChanged += inkCanvas_StrokesChanged;
            this.btnExit.Click += btnExit_Click;
            this.btnStudent.Click += BtnStudent_Click;
            this.btnSave.Click += BtnSave_Click;
            this.btnImageList.Click += BtnImageList_Click;
            this.sliderOpacity.ValueChanged += sliderOpacity_ValueChanged;
            this.sliderSize.ValueChanged += sliderSize_ValueChanged;
            this.btnSelect.Click += btnSelect_Click;
            this.btnPen.Unchecked += btnPen_Unchecked;
            this.btnPen.Checked += StylusModeOnClick;
            this.btnPen.Click += btnPen_Click;
            this.btnClosePen.Click += btnClosePen_Click;
            this.btnColor.Unchecked += btnColor_Unchecked;
            this.btnColor.Click += btnColor_Click;
            this.btnCloseColor.Click += btnCloseColor_Click;
            this.colorPicker.SelectedColorChanged += colorPicker_SelectedColorChanged;

            this.btnEraser.Checked += StylusModeOnClick;
            this.btnNewPage.Click += btnNewPage_Click;
            this.btnClear.Click += btnClear_Click;
            this.btnPrePage.Click += btnPrePage_Click;
            this.btnNextPage.Click += btnNextPage_Click;
        }

        /// <summary>
        /// Clears only the current page; other pages keep their content.
        /// </summary>
        void btnClear_Click(object sender, RoutedEventArgs e)
        {
            MultiTouchCanvas canvas = gridContainer.Children[currentPage - 1] as MultiTouchCanvas;
            canvas.Clear();
        }

        /// <summary>
        /// 新建
        /// </summary>
        void btnNewPage_Click(object sender, RoutedEventArgs e)
        {
            // Before the current page animates out, every other page is parked one screen width to
            // the left. Each gets a fresh TranslateTransform, which also keeps those pages
            // off-screen once the new page is added.
            MultiTouchCanvas currentCanvas = gridContainer.Children[currentPage - 1] as MultiTouchCanvas;

            foreach (var item in gridContainer.Children)
            {
                if (!currentCanvas.Equals(item))
                {
                    (item as MultiTouchCanvas).RenderTransform = new TranslateTransform(-SystemParameters.PrimaryScreenWidth, 0);
                }
            }

            Duration duration = new Duration(TimeSpan.FromMilliseconds(500));
            // FillBehavior.HoldEnd keeps the final X and opacity after the 500 ms animation, so
            // the old page stays hidden off-screen.
            DoubleAnimation leftDoubleAnimation = new DoubleAnimation(-SystemParameters.PrimaryScreenWidth, duration, FillBehavior.HoldEnd);
            DoubleAnimation opacityDoubleAnimation = new DoubleAnimation(0.0, duration, FillBehavior.HoldEnd);
            Storyboard storyboard = new Storyboard();
            storyboard.Completed += newPageStroyboard_Completed;
            Storyboard.SetTarget(leftDoubleAnimation, currentCanvas);
            // Targets RenderTransform.X, so this only works if the current page's RenderTransform
            // is a TranslateTransform. Pages built in newPageStroyboard_Completed get one for this
            // reason.
            Storyboard.SetTargetProperty(leftDoubleAnimation, new PropertyPath("(0).(1)", new DependencyProperty[]
            {
                UIElement.RenderTransformProperty,
                TranslateTransform.XProperty
            }));

            storyboard.Children.Add(leftDoubleAnimation);

            Storyboard.SetTarget(opacityDoubleAnimation, currentCanvas);
            Storyboard.SetTargetProperty(opacityDoubleAnimation, new PropertyPath("Opacity"));

            storyboard.Children.Add(opacityDoubleAnimation);

            storyboard.Begin();
        }

        /// <summary>
        /// Runs after the new-page animation ends. It appends a fresh page that takes over input
        /// and becomes both the current and the last page.
        /// </summary>
        void newPageStroyboard_Completed(object sender, EventArgs e)
        {
            MultiTouchCanvas child = new MultiTouchCanvas();
            // The new page reports stroke changes like the others, so the undo/redo buttons follow
            // its history.
            child.StrokesChanged += inkCanvas_StrokesChanged;
            child.EditingMode = InkCanvasEditingMode.Ink;
            // The chosen pen, which PenModeOnClick gave every page so far.
            child.PenMode = ((MultiTouchCanvas)gridContainer.Children[0]).PenMode;
            // A real TranslateTransform is needed so later page animations can target
            // RenderTransform.X on this page.
            child.RenderTransform = new TranslateTransform(0, 0);
            // Checking the pen raises its Checked handler, StylusModeOnClick, which sets editing
            // modes on the pages already in the grid. The new child is not added yet, so it keeps
            // the Ink mode assigned above.
            this.btnPen.IsChecked = true;
            isPenChecked = true;
            gridContainer.Children.Add(child);
            // Runs after the Add so the new page gets the current width, colour and pen-mode
            // attributes.
            SetInkCanvasAttributes(child);

            // Both counters become the child count. For example, with 3 pages a new one makes it
            // "04 / 04", which leaves Previous enabled and Next disabled.
            PageCount = gridContainer.Children.Count;
            CurrentPage = gridContainer.Children.Count;
            btnPrePage.IsEnabled = true;
            btnNextPage.IsEnabled = false;
            SetUnReDoStatus(child);
        }

        /// <summary>
        /// 下一页
        /// </summary>
        void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            // Builds one storyboard that moves the current page left and fades it out, and at the
            // same time brings the next page to X = 0 and opacity 1.
            Duration duration = new Duration(TimeSpan.FromMilliseconds(500));
            PropertyPath path = new PropertyPath("(0).(1)", new DependencyProperty[]
            {
                UIElement.RenderTransformProperty,
                TranslateTransform.XProperty
            });

            //当前画布
            MultiTouchCanvas currentCanvas = gridContainer.Children[currentPage - 1] as MultiTouchCanvas;
            // The leaving page slides one primary-screen width to the left.
            DoubleAnimation nextLeftDoubleAnimation = new DoubleAnimation(-SystemParameters.PrimaryScreenWidth, duration, FillBehavior.HoldEnd);
            DoubleAnimation nextOopacityDoubleAnimation = new DoubleAnimation(0.0, duration, FillBehavior.HoldEnd);
            Storyboard nextStoryboard = new Storyboard();
            Storyboard.SetTarget(nextLeftDoubleAnimation, currentCanvas);
            Storyboard.SetTargetProperty(nextLeftDoubleAnimation, path);
            nextStoryboard.Children.Add(nextLeftDoubleAnimation);
            Storyboard.SetTarget(nextOopacityDoubleAnimation, currentCanvas);
            Storyboard.SetTargetProperty(nextOopacityDoubleAnimation, new PropertyPath("Opacity"));
            nextStoryboard.Children.Add(nextOopacityDoubleAnimation);

            // The page index moves before the target page is looked up. Nothing here checks
            // bounds, so the method relies on btnNextPage being disabled on the last page.
            CurrentPage += 1;
            btnPrePage.IsEnabled = true;
            // Next stays enabled only while pages remain to the right; for example, moving from
            // page 2 to 3 of 3 disables it.
            btnNextPage.IsEnabled = CurrentPage != PageCount;

            MultiTouchCanvas nextChild = gridContainer.Children[currentPage - 1] as MultiTouchCanvas;
            // The undo/redo buttons now reflect the page that is becoming visible.
            SetUnReDoStatus(nextChild);

            // The incoming page animates from whatever X and opacity its held transform and
            // earlier animations left it at, back to 0 and fully opaque.
            DoubleAnimation rightDoubleAnimation = new DoubleAnimation(0.0, duration, FillBehavior.HoldEnd);
            DoubleAnimation opacityDoubleAnimation = new DoubleAnimation(1.0, duration, FillBehavior.HoldEnd);
            Storyboard.SetTarget(rightDoubleAnimation, nextChild);
            Storyboard.SetTargetProperty(rightDoubleAnimation, path);
            nextStoryboard.Children.Add(rightDoubleAnimation);
            Storyboard.SetTarget(opacityDoubleAnimation, nextChild);
            Storyboard.SetTargetProperty(opacityDoubleAnimation, new PropertyPath("Opacity"));
            nextStoryboard.Children.Add(opacityDoubleAnimation);
            nextStoryboard.Begin();
        }

        /// <summary>
        /// 上一页
        /// </summary>
        void btnPrePage_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of btnNextPage_Click: the current page slides one screen width to the right
            // and fades, while the previous page returns to X = 0 and opacity 1.
            Duration duration = new Duration(TimeSpan.FromMilliseconds(500));
            PropertyPath path = new PropertyPath("(0).(1)", new DependencyProperty[]
            {
                UIElement.RenderTransformProperty,
                TranslateTransform.XProperty
            });

            //当前画布
            MultiTouchCanvas currentCanvas = gridContainer.Children[CurrentPage - 1] as MultiTouchCanvas;
            DoubleAnimation nextLeftDoubleAnimation = new DoubleAnimation(SystemParameters.PrimaryScreenWidth, duration, FillBehavior.HoldEnd);
            DoubleAnimation nextOopacityDoubleAnimation = new DoubleAnimation(0.0, duration, FillBehavior.HoldEnd);
            Storyboard nextStoryboard = new Storyboard();
            Storyboard.SetTarget(nextLeftDoubleAnimation, currentCanvas);
            Storyboard.SetTargetProperty(nextLeftDoubleAnimation, path);
            nextStoryboard.Children.Add(nextLeftDoubleAnimation);

            Storyboard.SetTarget(nextOopacityDoubleAnimation, currentCanvas);
            Storyboard.SetTargetProperty(nextOopacityDoubleAnimation, new PropertyPath("Opacity"));
            nextStoryboard.Children.Add(nextOopacityDoubleAnimation);

            // Nothing here checks bounds, so the method relies on btnPrePage being disabled on
            // page 1. Moving from page 2 to page 1 disables it.
            CurrentPage -= 1;
            btnNextPage.IsEnabled = true;
            btnPrePage.IsEnabled = CurrentPage != 1;

            MultiTouchCanvas nextChild = gridContainer.Children[currentPage - 1] as MultiTouchCanvas;
            SetUnReDoStatus(nextChild);

            DoubleAnimation rightDoubleAnimation = new DoubleAnimation(0.0, duration, FillBehavior.HoldEnd);
            DoubleAnimation opacityDoubleAnimation = new DoubleAnimation(1.0, duration, FillBehavior.HoldEnd);
            Storyboard.SetTarget(rightDoubleAnimation, nextChild);
            Storyboard.SetTargetProperty(rightDoubleAnimation, path);
            nextStoryboard.Children.Add(rightDoubleAnimation);
            Storyboard.SetTarget(opacityDoubleAnimation, nextChild);
            Storyboard.SetTargetProperty(opacityDoubleAnimation, new PropertyPath("Opacity"));
            nextStoryboard.Children.Add(opacityDoubleAnimation);
            nextStoryboard.Begin();
        }

        /// <summary>
        /// 选中笔或橡皮
        /// </summary>
        private void StylusModeOnClick(object sender, RoutedEventArgs args)
        {
            // The RadioButton's Tag holds the numeric value of an InkCanvasEditingMode (for
            // example 1 is Ink, 5 is EraseByPoint). The value is applied to every page so all
            // pages share one tool.
            var button = sender as System.Windows.Controls.RadioButton;
            foreach (MultiTouchCanvas child in gridContainer.Children)
            {
                child.EditingMode = (InkCanvasEditingMode)int.Parse(button.Tag.ToString());
                // Rebuilds pen attributes for Ink pages or the eraser shape for EraseByPoint
                // pages.
                SetInkCanvasAttributes(child);
            }
        }

        /// <summary>
        /// 笔宽度
        /// </summary>
        private void sliderSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // SetInkCanvasAttributes reads the slider values directly, so these handlers only need
            // to rebuild every page.
            foreach (MultiTouchCanvas child in gridContainer.Children)
            {
                SetInkCanvasAttributes(child);
            }
        }

        /// <summary>
        /// 不透明度
        /// </summary>
        private void sliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            foreach (MultiTouchCanvas child in gridContainer.Children)
            {
                SetInkCanvasAttributes(child);
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // The student and image-list windows are closed, but this window is only hidden. Its
            // pages and saved-image list therefore survive until it is shown again.
            if (null != this.studentWindow)
            {
                this.studentWindow.Close();
            }
            if (null != this.imageListWindow)
            {
                this.imageListWindow.Close();
            }
            this.Hide();
        }

        /// <summary>
        /// 选择时ink不可选择
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Mode None stops every page from taking ink or erasing, so child elements such as
            // student headers can be interacted with instead.
            foreach (var item in gridContainer.Children)
            {
                (item as MultiTouchCanvas).EditingMode = InkCanvasEditingMode.None;
            }
        }

        /// <summary>
        /// 画笔
        /// </summary>
        private void btnPen_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the pen while it is already checked opens the pen popup. The click that
            // checks it only restores the flag, so the popup opens on the next click.
            if (isPenChecked)
            {
                this.popPen.Visibility = Visibility.Visible;
            }
            else
            {
                isPenChecked = true;
            }
        }

        /// <summary>
        /// Losing the pen selection hides its popup and clears the flag, so the click that
        /// re-checks it will not open the popup.
        /// </summary>
        private void btnPen_Unchecked(object sender, RoutedEventArgs e)
        {
            isPenChecked = false;
            this.popPen.Visibility = Visibility.Collapsed;
        }

        private void btnClosePen_Click(object sender, RoutedEventArgs e)
        {
            this.popPen.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 笔类型
        /// </summary>
        private void PenModeOnClick(object sender, RoutedEventArgs e)
        {
            // The Tag must hold a boxed Models.PenMode. The chosen mode is stored on every page,
            // which lets newPageStroyboard_Completed copy it from page 0.
            GrowingRadioButton button = sender as GrowingRadioButton;
            foreach (MultiTouchCanvas child in gridContainer.Children)
            {
                child.PenMode = (Models.PenMode)button.Tag;
                switch (child.PenMode)
                {
                    case Models.PenMode.PencilInk:
                        // Each pen mode gets a default width: pencil and unknown modes 10, the
                        // other three 20. Changing the slider raises sliderSize_ValueChanged,
                        // which rebuilds all pages as well.
                        this.sliderSize.Value = 10;
                        break;
                    case Models.PenMode.NiteWriterInk:
                        this.sliderSize.Value = 20;
                        break;
                    case Models.PenMode.SetTypeInk:
                        this.sliderSize.Value = 20;
                        break;
                    case Models.PenMode.BrushInk:
                        this.sliderSize.Value = 20;
                        break;
                    default:
                        this.sliderSize.Value = 10;
                        break;
                }
                SetInkCanvasAttributes(child);
            }
        }

        /// <summary>
        /// 取色
        /// </summary>
        private void btnColor_Click(object sender, RoutedEventArgs e)
        {
            this.pop.Visibility = Visibility.Visible;
        }

        private void btnColor_Unchecked(object sender, RoutedEventArgs e)
        {
            this.pop.Visibility = Visibility.Collapsed;
            // Sets the pen flag, so the next pen click opens the pen popup instead of only
            // restoring the flag.
            isPenChecked = true;
        }
        private void btnCloseColor_Click(object sender, RoutedEventArgs e)
        {
            this.pop.Visibility = Visibility.Collapsed;
        }
        private void colorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            foreach (MultiTouchCanvas child in gridContainer.Children)
            {
                // The colour is written to the existing attributes of every page, including pages
                // not in Ink mode, which SetInkCanvasAttributes leaves untouched. Alpha comes from
                // the opacity slider truncated to a byte, so 127.8 becomes 127.
                child.DefaultDrawingAttributes.Color = Color.FromArgb((byte)sliderOpacity.Value, colorPicker.SelectedColor.R, colorPicker.SelectedColor.G, colorPicker.SelectedColor.B);
                SetInkCanvasAttributes(child);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DateTime dt = DateTime.Now;
                // Names are timestamps to the second. Two saves within the same second write the
                // same path; FileMode.Create overwrites the file, and the Contains check below
                // keeps a single list entry.
                string filename = dt.ToString("yyyyMMddHHmmss");
                string path = Path.Combine(ConfigBase.CacheRootDirectory, "DrawbookCapture");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                string fullpath = Path.Combine(path, filename + ".jpg");
                using (var fs = new FileStream(fullpath, FileMode.Create, FileAccess.Write))
                {
                    var canvas = gridContainer.Children[currentPage - 1] as MultiTouchCanvas;
                    // The bitmap is sized to the page's actual size rounded to whole pixels at 96
                    // DPI, so 1919.6 x 1080 gives 1920 x 1080.
                    var rtb = new RenderTargetBitmap(((int)Math.Round(canvas.ActualWidth)), ((int)Math.Round(canvas.ActualHeight)), 96d, 96d, PixelFormats.Default);

                    // The page is painted through a VisualBrush into a rectangle at the origin of
                    // a DrawingVisual. That visual is then rendered into the bitmap and encoded as
                    // a single-frame JPEG.
                    var dv = new DrawingVisual();
                    using (var ctx = dv.RenderOpen())
                    {
                        var v = new VisualBrush(canvas);
                        ctx.DrawRectangle(v, null, new Rect(new Point(), new Size(canvas.ActualWidth, canvas.ActualHeight)));
                    }

                    rtb.Render(dv);
                    var jpegBitmapEncoder = new JpegBitmapEncoder();
                    jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(rtb));

                    jpegBitmapEncoder.Save(fs);
                    fs.Close();
                }

                // The image badge is only updated when a new path is added to the list.
                if (!this.DrawbookImageList.Contains(fullpath))
                {
                    this.DrawbookImageList.Add(fullpath);
                    SetImageCount(this.DrawbookImageList.Count);
                }
                GrowingMessageBox.Show(this, Application.Current.Resources["SaveSuccess"].ToString());
            }
            catch (Exception ex)
            {
                GrowingMessageBox.Show(this, Application.Current.Resources["SaveError"].ToString());
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 学生列表
        /// </summary>
        private void BtnStudent_Click(object sender, RoutedEventArgs e)
        {
            // A second click while the student window is open does nothing; that window is neither
            // re-shown nor activated.
            if (null == studentWindow)
            {
                studentWindow = new GraffitiboardViews.StudentWindow();
                studentWindow.Owner = this;
                studentWindow.SelectedChanged += studentWindow_SelectedChanged;
                studentWindow.Closed += StudentWindow_Closed;
                studentWindow.Show();
            }
        }

        //已选中学生
        void studentWindow_SelectedChanged(object sender, EventArgs e)
        {
            // Adds the selected student's header to the current page only. A page holds at most 10
            // headers and no duplicate StudentId; either limit shows a message instead.
            if (null != studentWindow.SelectedStudent)
            {
                //当前画布
                MultiTouchCanvas currentCanvas = gridContainer.Children[currentPage - 1] as MultiTouchCanvas;

                //创建StudentHeader
                if (currentCanvas.Children.OfType<UCStudent>().Count() < 10)
                {
                    if (currentCanvas.Children.OfType<UCStudent>().FirstOrDefault(p => p.StudentId == studentWindow.SelectedStudent.StudentId) == null)
                    {
                        var uCStudent = new UCStudent(studentWindow.SelectedStudent.StudentId, studentWindow.SelectedStudent.StudentName, studentWindow.SelectedStudent.StudentHeader);
                        currentCanvas.SetStudentHeader(uCStudent);
                    }
                    else
                    {
                        GrowingMessageBox.Show(this, string.Format(Application.Current.Resources["SelctedStudent"].ToString(), studentWindow.SelectedStudent.StudentName));
                    }
                }
                else
                {
                    GrowingMessageBox.Show(this, Application.Current.Resources["SelctedTenStudent"].ToString());
                }
            }
        }

        /// <summary>
        /// student窗口关闭
        /// </summary>
        private void StudentWindow_Closed(object sender, EventArgs e)
        {
            // Clears the reference so the next button click creates a new student window, and
            // gives focus back to this window.
            studentWindow = null;
            this.Activate();
        }

        /// <summary>
        /// 相片列表
        /// </summary>
        private void BtnImageList_Click(object sender, RoutedEventArgs e)
        {
            if (null == imageListWindow)
            {
                // The window binds to DrawbookImageList through this window as its DataContext.
                imageListWindow = new ImageListWindow();
                imageListWindow.Owner = this;
                imageListWindow.DataContext = this;
                // A delete request removes the path from the list, deletes the file if it still
                // exists and refreshes the badge. Deleting an empty list hides the badge through
                // SetImageCount(0).
                imageListWindow.DeleteImaged += p =>
                {
                    this.DrawbookImageList.Remove(p);
                    if (File.Exists(p))
                    {
                        File.Delete(p);
                    }
                    SetImageCount(this.DrawbookImageList.Count);
                };
                imageListWindow.Closed += (o, arg) =>
                {
                    imageListWindow = null;
                };
            }
            // Runs for both a new and an existing window, so a second click re-shows the open
            // instance.
            imageListWindow.Show();
        }

        /// <summary>
        /// Redo
        /// </summary>
        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            // Undo and redo act only on the current page's history, then the buttons are refreshed
            // for that page.
            MultiTouchCanvas child = (MultiTouchCanvas)gridContainer.Children[currentPage - 1];
            child.Redo();
            SetUnReDoStatus(child);
        }

        /// <summary>
        /// Undo
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            MultiTouchCanvas child = (MultiTouchCanvas)gridContainer.Children[currentPage - 1];
            child.Undo();
            SetUnReDoStatus(child);
        }

        /// <summary>
        /// 操作改变
        /// </summary>
        void inkCanvas_StrokesChanged(object sender)
        {
            // Shared by every page, so the sender identifies which page's history changed.
            MultiTouchCanvas canvas = (MultiTouchCanvas)sender;
            SetUnReDoStatus(canvas);
        }

        /// <summary>
        /// 笔样式
        /// </summary>
        private void SetInkCanvasAttributes(MultiTouchCanvas child)
        {
            // Reads the shared slider and colour values, so callers only need to say which page to
            // refresh. Pages in modes other than Ink and EraseByPoint are left unchanged.
            double width = this.sliderSize.Value;
            double height = this.sliderSize.Value;

            if (child.EditingMode == InkCanvasEditingMode.Ink)
            {
                DrawingAttributes drawAtt = new DrawingAttributes();
                // Pressure is ignored, so stroke width depends only on the slider and pen mode. A
                // new DrawingAttributes object replaces the old one, so only strokes drawn
                // afterwards use it.
                drawAtt.IgnorePressure = true;
                drawAtt.Color = Color.FromArgb((byte)sliderOpacity.Value, colorPicker.SelectedColor.R, colorPicker.SelectedColor.G, colorPicker.SelectedColor.B);
                // The colour swatch shows the colour including the opacity slider's alpha.
                this.bdColor.Background = new SolidColorBrush(drawAtt.Color);

                switch (child.PenMode)
                {
                    case Models.PenMode.PencilInk:
                        drawAtt.Width = width;
                        drawAtt.Height = height;
                        drawAtt.IsHighlighter = false;
                        drawAtt.StylusTip = StylusTip.Ellipse;
                        break;
                    case Models.PenMode.NiteWriterInk:
                        drawAtt.Width = width;
                        drawAtt.Height = height;
                        drawAtt.IsHighlighter = true;
                        drawAtt.StylusTip = StylusTip.Ellipse;
                        break;
                    // With a slider value of 20, SetTypeInk gives a 20 x 10 rectangular tip and
                    // BrushInk gives a 10 x 20 elliptical tip; NiteWriterInk draws as a
                    // highlighter.
                    case Models.PenMode.SetTypeInk:
                        drawAtt.Width = width;
                        drawAtt.Height = height / 2;
                        drawAtt.IsHighlighter = false;
                        drawAtt.StylusTip = StylusTip.Rectangle;
                        break;
                    case Models.PenMode.BrushInk:
                        drawAtt.Width = width / 2;
                        drawAtt.Height = height;
                        drawAtt.IsHighlighter = false;
                        drawAtt.StylusTip = StylusTip.Ellipse;
                        break;
                    default:
                        drawAtt.Width = width;
                        drawAtt.Height = height;
                        drawAtt.IsHighlighter = false;
                        drawAtt.StylusTip = StylusTip.Ellipse;
                        break;
                }

                child.DefaultDrawingAttributes = drawAtt;
            }
            else if (child.EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                // The point eraser is a fixed 15 x 15 ellipse and ignores the size slider.
                StylusShape eraserShape = new EllipseStylusShape(15, 15);
                child.EraserShape = eraserShape;
            }
        }
        /// <summary>
        /// Shows the badge with the count when at least one image is saved, and hides it at zero.
        /// </summary>
        private void SetImageCount(int count)
        {
            if (count > 0)
            {
                this.bdImageCount.Visibility = Visibility.Visible;
                this.txtImageCount.Text = count.ToString();
            }
            else
            {
                this.bdImageCount.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 决定按钮样式
        /// </summary>
        private void SetUnReDoStatus(MultiTouchCanvas canvas)
        {
            btnUndo.IsEnabled = canvas.CanUndo();
            btnRedo.IsEnabled = canvas.CanRedo();
        }
    }
}
