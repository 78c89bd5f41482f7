using Growing.Authorware;
using Growing.Authorware.Core;
using Growing.Authorware.Elements;
using Growing.Authorware.Models;
using Growing.Authorware.Slides;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCenter.Views.Camera;
using Growing.AuthorwareCenter.Views.CoursewareLibViews;
using Growing.AuthorwareCenter.Views.Player;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Xml.Linq;
using GalaSoft.MvvmLight;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// PlayerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PlayerWindow : Window, INotifyPropertyChanged
    {
        #region var
        /// <summary>
        /// Border pen shared by every shape insert and shape drag; the border colour, thickness and
        /// style handlers change this one instance in place.
        /// </summary>
        Pen pen = new Pen();
        /// <summary>
        /// Sample pens offered by cboxBorderThickness and cboxBorderStyle; LoadStrokeThickness and
        /// LoadStrokeDashArray append to them and bind them as ItemsSource.
        /// </summary>
        List<Pen> strokeThicknessList = new List<Pen>();
        List<Pen> strokeDashArrayList = new List<Pen>();
        /// <summary>
        /// Where the last press on a shape or material item happened, relative to the window; null
        /// means no press is pending. The shape and material drag handlers share this field.
        /// </summary>
        Point? dragStartPoint;
        /// <summary>
        /// Material under the last press, set by lBoxItem_MouseDown or lBoxItem_TouchDown and read
        /// when a drag starts.
        /// </summary>
        MaterialListModel selectedFile = null;
        /// <summary>
        /// Fill for new shapes, rebuilt from cpShapeFill when the shape library opens or its colour
        /// changes.
        /// </summary>
        Brush selectedBrush = null;
        /// <summary>
        /// Shape template under the last press, set by the shape item's mouse-down and touch-down
        /// handlers.
        /// </summary>
        System.Windows.Shapes.Path selectedShape = null;
        /// <summary>
        /// The child windows below are created on first use and then reused; the camera, teach-plan
        /// and image-list handlers null their field when the window closes, so the next click
        /// builds a new one.
        /// </summary>
        CameraWindow cameraWindow = null;
        GraffitiboardWindow graffitiboardWindow = null;
        TeachPlanWindow teachPlanWindow = null;
        StudentWindow studentWindow = null;
        /// <summary>
        /// Drop point relative to the middle page's GridContent, set in ContentControl_Drop and
        /// read when a dragged material's download finishes.
        /// </summary>
        Point? dropPosition;
        /// <summary>
        /// True when the pending material insert came from a double-click, so the download handler
        /// inserts it without a position; a drop sets it back to false.
        /// </summary>
        bool isDoubleClick;
        /// <summary>
        /// Material categories, written by LoadMaterialTypeList's background tasks and bound to
        /// cBoxType.
        /// </summary>
        List<DicModel> materialTypes = null;
        /// <summary>
        /// Full material list, replaced by LoadMaterialTypeList and filtered in memory by the
        /// category and search handlers.
        /// </summary>
        List<MaterialListModel> materialList = null;
        /// <summary>
        /// Materials preset for this courseware, read from the PreselectionMaterials cache under
        /// the document's ID.
        /// </summary>
        List<MaterialListModel> coursewareMaterialList = null;
        /// <summary>
        /// Course info returned by the server in LoadCourseware; SaveClassRecord takes the record's
        /// CoursewareId from it.
        /// </summary>
        CoursewareModel originalCourseware;
        /// <summary>
        /// Copy of the whiteboard window's image paths, taken each time that window is hidden;
        /// saved as file type 0 in the class record.
        /// </summary>
        List<string> drawbookImageList = null;
        /// <summary>
        /// Student appraisals handed back by StudentWindow.ClosedWindow and turned into
        /// CourseAppraiseModel entries on save.
        /// </summary>
        List<StuAppraiseListModel> appraiseList = null;
        ImageListWindow imageListWindow = null;
        /// <summary>
        /// When true, exit closes at once without the save dialog; only the constructor that takes
        /// a classId sets it to false.
        /// </summary>
        bool isPreview = false;

        /// <summary>
        /// Zero-based position in document.Slides of the slide on the middle page; the setter
        /// raises PropertyChanged so bound controls update.
        /// </summary>
        int index;

        public int Index
        {
            get { return index; }
            set { index = value; OnPropertyChanged("Index"); }
        }

        /// <summary>
        /// Slide count, set by Play; the page buttons compare index with pageCount - 1 to disable
        /// Next on the last slide.
        /// </summary>
        int pageCount;

        public int PageCount
        {
            get { return pageCount; }
            set { pageCount = value; OnPropertyChanged("PageCount"); }
        }
        #endregion

        #region 全局参数
        /// <summary>
        /// The pen and eraser popups open only on a click made after the button is already checked;
        /// these flags record that the first, checking click has happened and are cleared when the
        /// button unchecks.
        /// </summary>
        bool isCheckPen = false;
        bool isCheckEraser = false;
        /// <summary>
        /// 滑动设置
        /// </summary>
        bool isDown;
        /// <summary>
        /// Swipe state: down_pX is the press x, oldX is the x of the last move, and isMoveSure
        /// becomes true once the pointer is more than 150 from the press.
        /// </summary>
        double down_pX;
        bool isMoveSure;
        double oldX;
        /// <summary>
        /// Storyboard of the page slide in progress; its completion handlers stop it before the
        /// pages are rearranged.
        /// </summary>
        Storyboard sboard;
        /// <summary>
        /// 课件编辑器实体
        /// </summary>
        Presentation document;
        /// <summary>
        /// 课件操作类实体
        /// </summary>
        public Presentation Document
        {
            get { return document; }
        }

        ObservableCollection<RecordFileModel> captureFileList;
        /// <summary>
        /// 拍摄截图集合
        /// </summary>
        public ObservableCollection<RecordFileModel> CaptureFileList
        {
            get
            {
                // Created on first access, so the list exists before any capture; the image-list
                // window and the badges read it from here.
                if (captureFileList == null)
                {
                    captureFileList = new ObservableCollection<RecordFileModel>();
                }
                return captureFileList;
            }
        }

        AddCourseRecordModel recordModel;
        /// <summary>
        /// 上课记录实体
        /// </summary>
        public AddCourseRecordModel RecordModel
        {
            get
            {
                // Created once per window with a fresh Id; each captured file's RecordId and the
                // saved record's cache key both come from this Id, so the instance must not be
                // replaced once captures have begun.
                if (recordModel == null)
                {
                    recordModel = new AddCourseRecordModel()
                    {
                        Id = Guid.NewGuid().ToString(),
                        IsShare = 1,
                        Summary = string.Empty,
                        CourseDate = DateTime.Now,
                        ShareDate = DateTime.Now
                    };
                }
                return recordModel;
            }
        }
        #endregion

        #region 构造
        public PlayerWindow()
        {
            // Runs before InitializeComponent so the language and theme dictionaries are merged
            // into the application resources before the window's markup loads, and the handlers'
            // Application.Current.Resources lookups find their keys.
            LoadResource();

            InitializeComponent();
            // Gives btnPages this window as DataContext, so its bindings can read Index and
            // PageCount.
            btnPages.DataContext = this;
            // Setup that depends on size (InitPage, the screen size) waits for Loaded, because
            // canvasPageContent has no actual size before layout.
            Loaded += PlayerWindow_Loaded;
            PreviewKeyDown += PlayerWindow_PreviewKeyDown;
            btnMode.Checked += btnMode_Checked;
            btnMode.Unchecked += btnMode_Unchecked;
            btnSelect.Click += btnSelect_Click;
            btnPen.Checked += btnPen_Checked;
            btnPen.Unchecked += btnPen_Unchecked;
            btnPen.Click += BtnPen_Click;
            btnClosePen.Click += btnClosePen_Click;
            btnEraser.Checked += btnEraser_Checked;
            btnEraser.Unchecked += btnEraser_Unchecked;
            btnEraser.Click += BtnEraser_Click;
            btnCloseEraser.Click += btnCloseEraser_Click;
            btnClear.Click += BtnClear_Click;
            btnShape.Checked += btnShape_Checked;
            btnShape.Unchecked += btnShape_Unchecked;
            btnShape.Click += btnShape_Click;
            btnCloseShape.Click += btnCloseShape_Click;
            lboxShape.MouseDoubleClick += lboxShape_MouseDoubleClick;
            cpShapeFill.SelectedColorChanged += cpShapeFill_SelectedColorChanged;
            cboxBorderStyle.SelectionChanged += cboxBorderStyle_SelectionChanged;
            cboxBorderThickness.SelectionChanged += cboxBorderThickness_SelectionChanged;
            cpBorderBrush.SelectedColorChanged += cpBorderBrush_SelectedColorChanged;
            btnMaterial.Checked += btnMaterial_Checked;
            btnMaterial.Unchecked += btnMaterial_Unchecked;
            btnMaterial.Click += btnMaterial_Click;
            btnCloseMaterial.Click += btnCloseMaterial_Click;
            lboxMaterial.MouseDoubleClick += lboxMaterial_MouseDoubleClick;
            lboxCoursewareMaterial.MouseDoubleClick += lboxCoursewareMaterial_MouseDoubleClick;
            cBoxType.SelectionChanged += cBoxType_SelectionChanged;
            btnPencil.Click += btnPencil_Click;
            btnBrush.Click += btnBrush_Click;
            btnOils.Click += btnOils_Click;
            btnSmallEraser.Click += btnSmallEraser_Click;
            btnMiddleEraser.Click += btnMiddleEraser_Click;
            btnLargeEraser.Click += btnLargeEraser_Click;
            btnExit.Click += btnExit_Click;
            btnSpotlight.Click += btnSpotlight_Click;
            btnMagnify.Click += btnMagnify_Click;
            btnPages.Checked += btnPages_Checked;
            btnPages.Unchecked += btnPages_Unchecked;
            gridPageContainer.MouseDown += gridPageContainer_MouseDown;
            colorPicker.SelectedColorChanged += colorPicker_SelectedColorChanged;
            lboxSize.SelectionChanged += lboxSize_SelectionChanged;
            btnCamera.Click += btnCamera_Click;
            btnGraffitiboard.Click += btnGraffitiboard_Click;
            btnTeachPlan.Click += BtnTeachPlan_Click;
            btnStudent.Click += BtnStudent_Click;
            btnSearch.Click += btnSearch_Click;
            canvasPageContent.PreviewMouseLeftButtonDown += canvasPageContent_PreviewMouseLeftButtonDown;
            canvasPageContent.PreviewMouseLeftButtonUp += canvasPageContent_PreviewMouseLeftButtonUp;
            canvasPageContent.PreviewMouseMove += canvasPageContent_PreviewMouseMove;
            canvasPageContent.MouseLeave += canvasPageContent_MouseLeave;
            lstBox.SelectionChanged += lstBox_SelectionChanged;
            // ucCourseAnimation runs the courseware download started in LoadCourseware: completion
            // starts playback, cancel closes this window and an error shows a message.
            ucCourseAnimation.DownloadError += FileDownloadWindow_DownloadError;
            ucCourseAnimation.DownloadComplated += FileDownloadWindow_DownloadComplated1;
            ucCourseAnimation.DownloadCanceled += fileDownloadWindow_DownloadCanceled;
            // Used to resize the window to the primary screen when it is maximised.
            this.StateChanged += new EventHandler(PlayerWindow_StateChanged);
        }

        public PlayerWindow(Presentation doc)
            : this()
        {
            // Plays a Presentation that is already in memory; nothing is downloaded, so slides
            // appear only once the caller calls Play.
            isPreview = true;
            document = doc;
            document.Mode = PresentationMode.Interactive;
        }

        public PlayerWindow(string coursewareId)
            : this()
        {
            // Starts with an empty Presentation and begins the asynchronous load at once; the
            // download control fills the document before playback starts.
            isPreview = true;
            document = new Presentation();
            LoadCourseware(coursewareId);
        }

        public PlayerWindow(string coursewareId, string classId, string teacherId, string teacherAccout, string schoolId, string cacheDir, string token)
            : this(coursewareId)
        {
            // Class playback chains through the courseware-id constructor, then writes the
            // teacher, class, school, cache folder and token into the shared ConfigBase and
            // APIHelper state; isPreview false sends exit through the save dialog.
            isPreview = false;

            ConfigBase.IsOpenSelf = false;
            ConfigBase.ClassId = classId;
            ConfigBase.UserId = teacherId;
            ConfigBase.UserAccount = teacherAccout;
            ConfigBase.SchoolId = schoolId;
            ConfigBase.UserType = UserTypes.教师;
            ConfigBase.CacheDirectory = cacheDir;
            APIHelper.JwtToken = token;
        }

        public PlayerWindow(string coursewareId, string teacherId, string teacherAccout, string schoolId, string token)
            : this(coursewareId)
        {
            // Teacher preview sets the same shared state except class and cache folder, with the
            // user type set to preview, which hides the student button on Loaded.
            isPreview = true;

            ConfigBase.IsOpenSelf = false;
            ConfigBase.UserId = teacherId;
            ConfigBase.UserAccount = teacherAccout;
            ConfigBase.SchoolId = schoolId;
            ConfigBase.UserType = UserTypes.预览;
            APIHelper.JwtToken = token;
        }
        #endregion

        #region 事件
        void PlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed here and not in the constructor because the chained constructors assign
            // document only after the base constructor has run.
            document.PropertyChanged += Document_PropertyChanged;
            document.PlayImageResource += Document_PlayImageResource;

            // Fills the primary screen from its top-left corner.
            Left = 0;
            Top = 0;
            Width = SystemParameters.PrimaryScreenWidth;
            Height = SystemParameters.PrimaryScreenHeight;

            // Only a teacher gets the student window button.
            if (ConfigBase.UserType != UserTypes.教师)
                btnStudent.Visibility = Visibility.Collapsed;

            // LoadInkSize must run before any pen tool is used, because the ink handlers parse
            // lboxSize.SelectedItem.
            LoadInkSize();
            // The size set above is laid out first, so InitPage reads the full-screen width.
            UpdateLayout();
            InitPage();
            // Play may have run before Loaded (the editor's preview calls it right after Show),
            // when there were no pages to bind yet.
            UpdateData();
        }

        /// <summary>
        /// 隐藏课件编辑界面
        /// </summary>
        void btnMode_Unchecked(object sender, RoutedEventArgs e)
        {
            // Leaving the editing panel puts the document in Interactive mode, the only mode in
            // which swiping works, and slides the panel down 110 over 100 ms. The select tool is
            // checked and the shape and material tools are unchecked, which closes their popups
            // through their Unchecked handlers.
            btnMode.Text = Application.Current.Resources["InteractMode"].ToString();
            document.Mode = PresentationMode.Interactive;

            DoubleAnimation da = new DoubleAnimation(110, new Duration(TimeSpan.FromMilliseconds(100)));
            tt.BeginAnimation(TranslateTransform.YProperty, da);

            btnSelect.IsChecked = true;
            btnShape.IsChecked = false;
            btnMaterial.IsChecked = false;
        }

        /// <summary>
        /// 显示课件编辑界面
        /// </summary>
        void btnMode_Checked(object sender, RoutedEventArgs e)
        {
            // Browser mode turns swiping off, since the swipe handlers act only in Interactive
            // mode; the editing panel slides back to offset 0.
            btnMode.Text = Application.Current.Resources["BrowserMode"].ToString();
            document.Mode = PresentationMode.Browser;

            DoubleAnimation da = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(100)));
            tt.BeginAnimation(TranslateTransform.YProperty, da);
        }

        void btnPages_Unchecked(object sender, RoutedEventArgs e)
        {
            // The page list is hidden first, then its panel slides out by its own width.
            gridPageContainer.Visibility = Visibility.Collapsed;

            DoubleAnimation ta = new DoubleAnimation(gridPages.Width, new Duration(TimeSpan.FromMilliseconds(100)));
            ttPages.BeginAnimation(TranslateTransform.XProperty, ta);
        }
        void btnPages_Checked(object sender, RoutedEventArgs e)
        {
            // The page list is shown only after the panel has finished sliding in.
            DoubleAnimation ta = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(100)));
            ta.Completed += (o, arg) =>
            {
                gridPageContainer.Visibility = Visibility.Visible;
            };
            ttPages.BeginAnimation(TranslateTransform.XProperty, ta);
        }
        void gridPageContainer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the page-list backdrop unchecks btnPages, which closes the list.
            btnPages.IsChecked = false;
        }
        void colorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // Applies the picked colour to ink through the document.
            document.SetStrokeColor(colorPicker.SelectedColor);
        }
        void lboxSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lboxSize.SelectedItem != null)
            {
                // The items are boxed ints added by LoadInkSize, so ToString and double.Parse turn
                // the selection 8 into 8.0.
                document.SetStrokeSize(double.Parse(lboxSize.SelectedItem.ToString()));
            }
        }

        #region 笔
        void BtnPen_Click(object sender, RoutedEventArgs e)
        {
            // The first click, which checks the pen button, only sets the flag; a later click
            // while the flag stays set opens the pen popup. btnPen_Unchecked clears the flag.
            if (!isCheckPen)
            {
                isCheckPen = true;
                return;
            }

            // Opening the pen popup closes the material and shape popups.
            popupPen.Visibility = Visibility.Visible;
            popupMaterial.Visibility = Visibility.Collapsed;
            popupShape.Visibility = Visibility.Collapsed;
        }
        void btnClosePen_Click(object sender, RoutedEventArgs e)
        {
            popupPen.Visibility = Visibility.Collapsed;
        }
        void btnPen_Checked(object sender, RoutedEventArgs e)
        {
            // Re-applies whichever ink type was last checked inside the pen popup, passing a null
            // sender and null args because those handlers don't use them; if none is checked it
            // falls back to pencil.
            if (btnPencil.IsChecked.Value)
            {
                btnPencil_Click(null, null);
                return;
            }
            if (btnBrush.IsChecked.Value)
            {
                btnBrush_Click(null, null);
                return;
            }
            if (btnOils.IsChecked.Value)
            {
                btnOils_Click(null, null);
                return;
            }

            btnPencil.IsChecked = true;
            btnPencil_Click(null, null);
        }
        void btnPen_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking ends writing mode's popup and resets the two-click rule for the next
            // time.
            isCheckPen = false;
            popupPen.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 鼠标选择
        /// </summary>
        void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Select returns the document to Browser mode, so both drawing and swiping stop.
            document.Mode = PresentationMode.Browser;
        }
        /// <summary>
        /// 铅笔
        /// </summary>
        void btnPencil_Click(object sender, RoutedEventArgs e)
        {
            // Each ink button switches to Writing and passes the current lboxSize value, so a size
            // must be selected; LoadInkSize selects 8 on Loaded.
            document.Mode = PresentationMode.Writing;
            document.SetInkStyle(InkStyles.Pencil, double.Parse(lboxSize.SelectedItem.ToString()));
        }
        /// <summary>
        /// 画笔
        /// </summary>
        void btnBrush_Click(object sender, RoutedEventArgs e)
        {
            document.Mode = PresentationMode.Writing;
            document.SetInkStyle(InkStyles.Brush, double.Parse(lboxSize.SelectedItem.ToString()));
        }
        /// <summary>
        /// 油画笔
        /// </summary>
        void btnOils_Click(object sender, RoutedEventArgs e)
        {
            document.Mode = PresentationMode.Writing;
            document.SetInkStyle(InkStyles.Oil, double.Parse(lboxSize.SelectedItem.ToString()));
        }
        #endregion

        #region 橡皮擦
        /// <summary>
        /// 橡皮擦
        /// </summary>
        void BtnEraser_Click(object sender, RoutedEventArgs e)
        {
            // Same two-click rule as the pen: the checking click only sets the flag, and later
            // clicks open the eraser popup and close the material and shape popups.
            if (isCheckEraser)
            {
                popupMaterial.Visibility = Visibility.Collapsed;
                popupShape.Visibility = Visibility.Collapsed;
                popupEraser.Visibility = Visibility.Visible;
            }
            else
            {
                isCheckEraser = true;
            }
        }

        void btnCloseEraser_Click(object sender, RoutedEventArgs e)
        {
            popupEraser.Visibility = Visibility.Collapsed;
        }
        void btnEraser_Checked(object sender, RoutedEventArgs e)
        {
            // Restores the last chosen eraser size, falling back to the middle one.
            if (btnSmallEraser.IsChecked.Value)
            {
                btnSmallEraser_Click(null, null);
                return;
            }
            if (btnMiddleEraser.IsChecked.Value)
            {
                btnMiddleEraser_Click(null, null);
                return;
            }
            if (btnLargeEraser.IsChecked.Value)
            {
                btnLargeEraser_Click(null, null);
                return;
            }

            btnMiddleEraser.IsChecked = true;
            btnMiddleEraser_Click(null, null);
        }

        void btnEraser_Unchecked(object sender, RoutedEventArgs e)
        {
            isCheckEraser = false;
            popupEraser.Visibility = Visibility.Collapsed;
        }

        void btnLargeEraser_Click(object sender, RoutedEventArgs e)
        {
            // Eraser sizes are 50, 30 and 10 for large, middle and small.
            document.Mode = PresentationMode.Erasing;
            document.SetEraserSize(50);
        }
        void btnMiddleEraser_Click(object sender, RoutedEventArgs e)
        {
            document.Mode = PresentationMode.Erasing;
            document.SetEraserSize(30);
        }
        void btnSmallEraser_Click(object sender, RoutedEventArgs e)
        {
            document.Mode = PresentationMode.Erasing;
            document.SetEraserSize(10);
        }

        /// <summary>
        /// 清理笔迹
        /// </summary>
        void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            document.ClearStrokes();
        }
        #endregion

        #region 图形库
        /// <summary>
        /// 图形库关闭
        /// </summary>
        void btnCloseShape_Click(object sender, RoutedEventArgs e)
        {
            // Unchecking the tool is what hides the popup, through btnShape_Unchecked.
            btnShape.IsChecked = false;
        }
        /// <summary>
        /// 图形库
        /// </summary>
        void btnShape_Click(object sender, RoutedEventArgs e)
        {
            popupShape.Visibility = Visibility.Visible;
        }

        void btnShape_Unchecked(object sender, RoutedEventArgs e)
        {
            popupShape.Visibility = Visibility.Collapsed;
        }

        void btnShape_Checked(object sender, RoutedEventArgs e)
        {
            // Opening the shape library forces the select tool and Browser mode, closes the pen
            // and eraser popups, fills the border choices and rebuilds the fill brush and pen
            // colour from the two colour pickers, so new shapes use the current picker colours.
            btnSelect.IsChecked = true;
            document.Mode = PresentationMode.Browser;
            popupPen.Visibility = Visibility.Collapsed;
            popupEraser.Visibility = Visibility.Collapsed;

            LoadStrokeThickness();
            LoadStrokeDashArray();

            selectedBrush = new SolidColorBrush(cpShapeFill.SelectedColor);
            pen.Brush = new SolidColorBrush(cpBorderBrush.SelectedColor);
        }
        /// <summary>
        /// 插入图形
        /// </summary>
        void lboxShape_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lboxShape.SelectedItem != null)
            {
                System.Windows.Shapes.Path curpath = lboxShape.SelectedItem as System.Windows.Shapes.Path;
                // Each template path's Tag holds its ShapeTypes. The shape is inserted at 1.3
                // times the template size, so a 60 by 40 template becomes 78 by 52, at a position
                // the document chooses.
                document.InsertShapeElement((ShapeTypes)curpath.Tag, selectedBrush, curpath.Data, pen, new Size(curpath.Width * 1.3, curpath.Height * 1.3));
            }
        }

        #region 拖拽事件
        /// <summary>
        /// 拖拽初始化操作
        /// </summary>
        void lBoxShapeItem_MouseMove(object sender, MouseEventArgs e)
        {
            // 确保鼠标左键是按下状态的.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                // Without the left button down, any recorded press is dropped, so hovering over an
                // item can't start a drag.
                dragStartPoint = null;
                selectedShape = null;
            }

            // Any move with the button held after a press on a shape starts the drag; there is no
            // minimum distance. DoDragDrop runs a modal loop until the drop ends, and
            // ContentControl_Drop on a page inserts the shape from this data.
            if (dragStartPoint.HasValue && selectedShape != null)
            {
                DragObjectModel data = new DragObjectModel();
                data.Type = DragObjectType.Shape;
                data.Fill = selectedBrush;
                data.ShapeGeometry = selectedShape.Data;
                data.ShapePen = pen;
                data.ShapeType = (ShapeTypes)selectedShape.Tag;
                data.ShapeSize = new Size(selectedShape.Width * 1.3, selectedShape.Height * 1.3);
                //把数据放在DataObject中  
                DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 鼠标按下时，记录位置
        /// </summary>
        void lBoxShapeItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Later handlers only check whether a press was recorded; the stored point itself
            // isn't compared.
            dragStartPoint = e.GetPosition(this);
            if (sender is ListBoxItem)
            {
                System.Windows.Shapes.Path outWorkTaskDetail = (sender as ListBoxItem).DataContext as System.Windows.Shapes.Path;
                selectedShape = outWorkTaskDetail;
            }
        }

        void lBoxShapeItem_TouchDown(object sender, TouchEventArgs e)
        {
            // Captures the touch to the window so TouchMove keeps arriving after the finger leaves
            // the list item; lBoxShapeItem_TouchUp releases it.
            CaptureTouch(e.TouchDevice);
            TouchPoint pt = e.GetTouchPoint(this);
            dragStartPoint = pt.Position;
            if (sender is ListBoxItem)
            {
                System.Windows.Shapes.Path outWorkTaskDetail = (sender as ListBoxItem).DataContext as System.Windows.Shapes.Path;
                selectedShape = outWorkTaskDetail;
            }
        }

        void lBoxShapeItem_TouchMove(object sender, TouchEventArgs e)
        {
            // Unlike the mouse path there is no button check: a recorded touch-down on a shape is
            // enough to start the drag.
            if (dragStartPoint.HasValue && selectedShape != null)
            {
                DragObjectModel data = new DragObjectModel();
                data.Type = DragObjectType.Shape;
                data.Fill = selectedBrush;
                data.ShapeGeometry = selectedShape.Data;
                data.ShapePen = pen;
                data.ShapeType = (ShapeTypes)selectedShape.Tag;
                data.ShapeSize = new Size(selectedShape.Width * 1.3, selectedShape.Height * 1.3);
                //把数据放在DataObject中  
                DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                e.Handled = true;
            }
        }

        void lBoxShapeItem_TouchUp(object sender, TouchEventArgs e)
        {
            ReleaseTouchCapture(e.TouchDevice);
        }
        #endregion

        #region 图形设置
        void cpBorderBrush_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // The shared pen takes the new colour for later shapes, and the document receives it
            // through ChangeShapeStroke.
            pen.Brush = new SolidColorBrush(e.NewValue);
            document.ChangeShapeStroke(pen.Brush);
        }

        void cboxBorderThickness_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each combo item is a sample Pen; only its Thickness is copied onto the shared pen.
            pen.Thickness = (cboxBorderThickness.SelectedItem as Pen).Thickness;
            document.ChangeShapeStrokeThickness(pen.Thickness);
        }

        void cboxBorderStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the DashStyle is copied onto the shared pen, and the document receives just its
            // Dashes collection.
            pen.DashStyle = (cboxBorderStyle.SelectedItem as Pen).DashStyle;
            document.ChangeShapeBorderStyle(pen.DashStyle.Dashes);
        }

        void cpShapeFill_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // A new fill brush for later shapes, also passed to the document through
            // ChangeShapeFill.
            selectedBrush = new SolidColorBrush(e.NewValue);
            document.ChangeShapeFill(selectedBrush);
        }
        #endregion

        #endregion

        #region 照相机
        /// <summary>
        /// 照相机
        /// </summary>
        void btnCamera_Click(object sender, RoutedEventArgs e)
        {
            // The camera window is built once per opening and its events are wired here; the same
            // instance serves every click until it closes.
            if (cameraWindow == null)
            {
                cameraWindow = new CameraWindow();
                cameraWindow.SwitchCameraMode += CameraWindow_SwitchCameraMode;
                // Closing, not Closed, clears the field, so the next click makes a new
                // CameraWindow.
                cameraWindow.Closing += cameraWindow_Closed;
                cameraWindow.CaptureCompleted += CameraWindow_CaptureCompleted;
                cameraWindow.StartRecordVideo += CameraWindow_StartRecordVideo;
                cameraWindow.RecordCompleted += CameraWindow_RecordCompleted;
                cameraWindow.VideoOK += CameraWindow_VideoOK;
                cameraWindow.Owner = this;
            }

            // RestoreWindow is called on every click, including for a window that already exists.
            cameraWindow.Show();
            cameraWindow.RestoreWindow();
        }

        void CameraWindow_SwitchCameraMode(object sender, CameraModes mode)
        {
            // Photo mode hides the recording badge and video mode shows it, and the camera
            // button's images change with the mode.
            switch (mode)
            {
                case CameraModes.拍照:
                    bdRecording.Visibility = Visibility.Collapsed;
                    btnCamera.GImageSource = new BitmapImage(new Uri("/Growing.AuthorwareCenter;component/Themes/Images/camera.png", UriKind.RelativeOrAbsolute));
                    btnCamera.GHotImageSource = new BitmapImage(new Uri("/Growing.AuthorwareCenter;component/Themes/Images/camera.png", UriKind.RelativeOrAbsolute));
                    break;
                case CameraModes.录像:
                    bdRecording.Visibility = Visibility.Visible;
                    btnCamera.GImageSource = new BitmapImage(new Uri("/Growing.AuthorwareCenter;component/Themes/Images/2-32-3.png", UriKind.RelativeOrAbsolute));
                    btnCamera.GHotImageSource = new BitmapImage(new Uri("/Growing.AuthorwareCenter;component/Themes/Images/2-32-3.png", UriKind.RelativeOrAbsolute));
                    break;
            }
        }

        /// <summary>
        /// 录像完成并保存返回
        /// </summary>
        void CameraWindow_VideoOK(string iThumbnailPath, string iFileName)
        {
            // Files are keyed by full path, so a second callback for the same path adds nothing.
            // Videos are file type 2 and keep the thumbnail path the camera supplies.
            var model = CaptureFileList.FirstOrDefault(p => p.FilePath == iFileName);
            if (model == null)
            {
                RecordFileModel file = new RecordFileModel();
                file.AddDate = DateTime.Now;
                file.FileName = Path.GetFileName(iFileName);
                file.FileType = 2;
                file.Id = Guid.NewGuid().ToString();
                file.RecordId = RecordModel.Id;
                file.Thumbnail = iThumbnailPath;
                file.FilePath = iFileName;
                CaptureFileList.Add(file);
                SetImageVideoCount();
            }
        }

        void CameraWindow_StartRecordVideo(object sender)
        {
            // Begin(this, true) makes the storyboard controllable with this window as its
            // container, which the Stop(this) in CameraWindow_RecordCompleted needs in order to
            // stop it.
            btnCamera.Text = Application.Current.Resources["Recording"].ToString();

            (Resources["StoryboardRecording"] as Storyboard).Begin(this, true);
        }

        void CameraWindow_RecordCompleted(object sender)
        {
            btnCamera.Text = Application.Current.Resources["Camera"].ToString();

            (Resources["StoryboardRecording"] as Storyboard).Stop(this);
        }

        /// <summary>
        /// 照片拍摄成功
        /// </summary>
        void CameraWindow_CaptureCompleted(string iFileName)
        {
            // Same path check as for videos; photos are file type 1 and use the image itself as
            // the thumbnail.
            var model = CaptureFileList.FirstOrDefault(p => p.FilePath == iFileName);
            if (model == null)
            {
                RecordFileModel file = new RecordFileModel();
                file.AddDate = DateTime.Now;
                file.FileName = Path.GetFileName(iFileName);
                file.FileType = 1;
                file.Id = Guid.NewGuid().ToString();
                file.RecordId = RecordModel.Id;
                file.Thumbnail = iFileName;
                file.FilePath = iFileName;
                CaptureFileList.Add(file);
                SetImageVideoCount();
            }
        }

        void cameraWindow_Closed(object sender, CancelEventArgs e)
        {
            // Cleared on Closing so a closed window isn't reused, then focus returns to the
            // player.
            cameraWindow = null;

            Activate();
        }
        #endregion

        #region 保存退出
        void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // In preview the window closes without writing a record.
            if (isPreview)
            {
                Close();
                return;
            }

            // The dialog gets the Presentation as its DataContext; a false or cancelled result
            // leaves the player open.
            ExitWindow window = new ExitWindow();
            window.DataContext = Document;
            window.Owner = this;
            if (window.ShowDialog().Value)
            {
                if (window.IsSave)
                {
                    //保存上课记录成功
                    var fileName = SaveClassRecord();
                    // An empty path means saving failed and SaveClassRecord has already shown the
                    // error, so the window stays open.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        //发送消息给服务，紧接着上传文件
                        if (ConfigBase.UserType == UserTypes.教师)
                        {
                            // Only a teacher passes the saved record path on through
                            // Win32Helper.SendMessage, with IntPtr.Zero as the window handle.
                            Win32Helper.SendMessage(IntPtr.Zero, fileName);
                        }

                        Close();
                    }
                }
                else
                {
                    // Choosing not to save closes without writing a record.
                    Close();
                }
            }
        }
        #endregion

        #region 快捷键
        void PlayerWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes directly, skipping the exit dialog and its save step.
            if (e.Key == Key.Escape)
            {
                Close();
                return;
            }

            // Page Down, Right and Down go forward; Page Up, Left and Up go back. NextPage and
            // PreviousPage don't check bounds, so the first and last slides are guarded here.
            if ((e.Key == Key.Next) || (e.Key == Key.Right) || (e.Key == Key.Down))
            {
                if (index == document.Slides.Count - 1)
                {
                    return;
                }
                btnNextPage_Click(null,null);
            }
            else if ((e.Key == Key.Prior) || (e.Key == Key.Left) || (e.Key == Key.Up))
            {
                if (index == 0)
                {
                    return;
                }
                btnPrePage_Click(null, null);
            }
        }
        #endregion

        #region 翻页
        void btnPrePage_Click(object sender, RoutedEventArgs e)
        {
            PreviousPage();
        }

        void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            NextPage();
        }
        #endregion

        #region 素材
        void btnMaterial_Click(object sender, RoutedEventArgs e)
        {
            // Shows the material popup; it is hidden again through btnMaterial_Unchecked.
            popupMaterial.Visibility = Visibility.Visible;
        }
        void btnCloseMaterial_Click(object sender, RoutedEventArgs e)
        {
            btnMaterial.IsChecked = false;
        }
        void btnMaterial_Checked(object sender, RoutedEventArgs e)
        {
            // Opening the material panel forces the select tool and Browser mode and closes the
            // pen and eraser popups. With an empty search box it reloads categories and lists from
            // cache and server; otherwise it reruns the search on the list already loaded.
            btnSelect.IsChecked = true;
            document.Mode = PresentationMode.Browser;
            popupPen.Visibility = Visibility.Collapsed;
            popupEraser.Visibility = Visibility.Collapsed;

            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                LoadMaterialTypeList();
            }
            else
            {
                btnSearch_Click(null, null);
            }
        }
        void btnMaterial_Unchecked(object sender, RoutedEventArgs e)
        {
            popupMaterial.Visibility = Visibility.Collapsed;
        }

        void cBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cBoxType.SelectedItem != null)
            {
                // Lists the chosen category's materials, leaving out scene materials, ordered by
                // OrderNum. It hides the feedback-sent panel and shows the feedback panel only
                // when nothing matches.
                DicModel type = cBoxType.SelectedItem as DicModel;
                IEnumerable<MaterialListModel> list = materialList.Where(p => p.MaterialTypeId == type.Id && !p.IsSceneMaterial).OrderBy(p => p.OrderNum);
                gridCommited.Visibility = Visibility.Hidden;

                // list is a deferred query that is never null here: Count() runs the filter once
                // and the ListBox enumerates it again.
                if (list != null && list.Count() > 0)
                {
                    gridFeedback.Visibility = Visibility.Hidden;
                }
                else
                {
                    gridFeedback.Visibility = Visibility.Visible;
                }
                lboxMaterial.ItemsSource = list;
                // Scrolls back to the top for the new category.
                svMaterial.ScrollToHome();
            }
        }
        void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // With search text, the name filter applies across all categories whether or not one
            // is selected. Without it, the selected category filters, or every non-scene material
            // shows when none is selected. The text is trimmed, and Contains is ordinal and
            // case-sensitive.
            IEnumerable<MaterialListModel> list = null;
            if (cBoxType.SelectedItem != null)
            {
                DicModel type = cBoxType.SelectedItem as DicModel;
                if (string.IsNullOrWhiteSpace(txtSearch.Text))
                {
                    list = materialList.Where(p => p.MaterialTypeId == type.Id && !p.IsSceneMaterial).OrderBy(p => p.OrderNum);
                }
                else
                {
                    list = materialList.Where(p => p.MaterialName.Contains(txtSearch.Text.Trim()) && !p.IsSceneMaterial).OrderBy(p => p.OrderNum);
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(txtSearch.Text))
                {
                    list = materialList.Where(p => !p.IsSceneMaterial).OrderBy(p => p.OrderNum);
                }
                else
                {
                    list = materialList.Where(p => p.MaterialName.Contains(txtSearch.Text.Trim()) && !p.IsSceneMaterial).OrderBy(p => p.OrderNum);
                }
            }
            gridCommited.Visibility = Visibility.Hidden;

            if (list != null && list.Count() > 0)
            {
                gridFeedback.Visibility = Visibility.Hidden;
            }
            else
            {
                gridFeedback.Visibility = Visibility.Visible;
            }
            lboxMaterial.ItemsSource = list;
        }
        void btnFeedback_Click(object sender, RoutedEventArgs e)
        {
            // An empty search box sends nothing.
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                return;
            }

            //反馈素材
            AddFeedbackModel model = new AddFeedbackModel()
            {
                Id = Guid.NewGuid().ToString(),
                FeedbackContent = txtSearch.Text.Trim(),
                FeedbackType = E_Feedback_Type.素材,
                AdderId = ConfigBase.UserId
            };
            // Posts the trimmed search text as material feedback. The response text must parse as
            // a boolean: true shows the sent panel, while false or a null response shows
            // CommitFail.
            object obj = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddFeedback, JsonHelper.ToJson(model));
            if (obj != null && bool.Parse(obj.ToString()))
            {
                gridCommited.Visibility = Visibility.Visible;
                gridFeedback.Visibility = Visibility.Hidden;
            }
            else
            {
                GrowingMessageBox.Show(this, Application.Current.Resources["CommitFail"].ToString());
            }
        }

        #region 素材事件
        #region 插入素材
        /// <summary>
        /// 插入素材
        /// </summary>
        void lboxMaterial_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Needs a selected item and a current slide. The flag tells the download handler to
            // insert without a position, and the new Guid makes every insert a separate element.
            if (lboxMaterial.SelectedItem != null && document.CurrentSlide != null)
            {
                isDoubleClick = true;

                MaterialListModel file = lboxMaterial.SelectedItem as MaterialListModel;
                LoadMaterial(Guid.NewGuid().ToString(), file.Id, file.MaterialName, file.MaterialPath);
            }
        }

        /// <summary>
        /// 插入课件预置素材
        /// </summary>
        void lboxCoursewareMaterial_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same as the library list, but for the courseware's preset materials.
            if (lboxCoursewareMaterial.SelectedItem != null && document.CurrentSlide != null)
            {
                isDoubleClick = true;

                MaterialListModel file = lboxCoursewareMaterial.SelectedItem as MaterialListModel;
                LoadMaterial(Guid.NewGuid().ToString(), file.Id, file.MaterialName, file.MaterialPath);
            }
        }
        #endregion
        #region 拖拽事件
        /// <summary>
        /// 拖拽初始化操作
        /// </summary>
        void lBoxItem_MouseMove(object sender, MouseEventArgs e)
        {
            // 确保鼠标左键是按下状态的.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                // Same press and button rule as the shape drag, for material items.
                dragStartPoint = null;
                selectedFile = null;
            }

            if (dragStartPoint.HasValue && selectedFile != null)
            {
                // Material drags carry the item's server id and path as a Resource of type Image;
                // ContentControl_Drop downloads the file before inserting it.
                DragObjectModel data = new DragObjectModel();
                data.Id = Guid.NewGuid().ToString();
                data.ServerId = selectedFile.Id;
                data.FilePath = selectedFile.MaterialPath;
                data.Type = DragObjectType.Resource;
                data.ResourceType = ResourceTypes.Image;

                //把数据放在DataObject中  
                DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 鼠标按下时，记录位置
        /// </summary>
        void lBoxItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            dragStartPoint = e.GetPosition(this);
            if (sender is ListBoxItem)
            {
                MaterialListModel outWorkTaskDetail = (sender as ListBoxItem).DataContext as MaterialListModel;
                selectedFile = outWorkTaskDetail;
            }
        }

        void lBoxItem_TouchDown(object sender, TouchEventArgs e)
        {
            // Touch capture and press recording work as in the shape touch handlers.
            CaptureTouch(e.TouchDevice);
            TouchPoint pt = e.GetTouchPoint(this);
            dragStartPoint = pt.Position;
            if (sender is ListBoxItem)
            {
                MaterialListModel outWorkTaskDetail = (sender as ListBoxItem).DataContext as MaterialListModel;
                selectedFile = outWorkTaskDetail;
            }
        }

        void lBoxItem_TouchMove(object sender, TouchEventArgs e)
        {
            // A recorded touch-down on a material is enough to start the drag, with no button
            // check.
            if (dragStartPoint.HasValue && selectedFile != null)
            {
                DragObjectModel data = new DragObjectModel();
                data.Id = Guid.NewGuid().ToString();
                data.ServerId = selectedFile.Id;
                data.FilePath = selectedFile.MaterialPath;
                data.Type = DragObjectType.Resource;
                data.ResourceType = ResourceTypes.Image;

                //把数据放在DataObject中  
                DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                e.Handled = true;
            }
        }

        void lBoxItem_TouchUp(object sender, TouchEventArgs e)
        {
            ReleaseTouchCapture(e.TouchDevice);
        }
        #endregion
        #region 释放素材
        void ContentControl_Drop(object sender, DragEventArgs e)
        {
            DragObjectModel dragObj = null;
            // Drops whose data isn't a DragObjectModel are ignored and left unhandled.
            dragObj = e.Data.GetData(typeof(DragObjectModel)) as DragObjectModel;
            if (dragObj != null)
            {
                isDoubleClick = false;
                // Drops land on the middle page, children[1], which is the one in view, so the
                // point is taken relative to its GridContent.
                UCPage content = wrapPanelPages.Children[1] as UCPage;
                dropPosition = e.GetPosition(content.GridContent);
                switch (dragObj.Type)
                {
                    case DragObjectType.Resource:
                        // Server materials are downloaded first, and
                        // FileDownloadWindow_DownloadComplated places them later using
                        // dropPosition.
                        LoadMaterial(dragObj.Id, dragObj.ServerId, dragObj.FileName, dragObj.FilePath);
                        break;
                    case DragObjectType.FileFromLocal:
                        // Local files are inserted at once; resource types other than these four
                        // do nothing.
                        switch (dragObj.ResourceType)
                        {
                            case ResourceTypes.Image:
                                Document.InsertPictureResource(dragObj.FilePath);
                                break;
                            case ResourceTypes.Video:
                                Document.InsertVideoResource(dragObj.FilePath);
                                break;
                            case ResourceTypes.Flash:
                                Document.InsertFlashResource(dragObj.FilePath);
                                break;
                            case ResourceTypes.Music:
                                Document.InsertMusicResource(dragObj.FilePath);
                                break;
                        }
                        break;
                    case DragObjectType.Shape:
                        // Centres the shape on the drop point: dropping a 78 by 52 shape at (400,
                        // 300) puts its top-left at (361, 274).
                        Document.InsertShapeElement(dragObj.ShapeType, dragObj.Fill, dragObj.ShapeGeometry, dragObj.ShapePen, dragObj.ShapeSize, new Point(dropPosition.Value.X - dragObj.ShapeSize.Width / 2, dropPosition.Value.Y - dragObj.ShapeSize.Height / 2));
                        break;
                }
                e.Handled = true;
            }
        }
        void FileDownloadWindow_DownloadComplated(object sender, List<FileDownloadModel> files)
        {
            // Only the first file is used. isDoubleClick and dropPosition are read when the
            // download finishes, not when it started.
            if (isDoubleClick)
            {
                Document.InsertMaterial(files[0].Id, files[0].ServerId, files[0].LocalFilePath, files[0].ServerFilePath);
            }
            else
            {
                // Dragged materials go 50 up and 50 left of the drop point, so (400, 300) gives
                // (350, 250).
                Document.InsertMaterial(files[0].Id, files[0].ServerId, files[0].LocalFilePath, files[0].ServerFilePath, new Point(dropPosition.Value.X - 50, dropPosition.Value.Y - 50));
            }
        }
        #endregion
        #endregion
        #endregion

        #region 智能白板
        /// <summary>
        /// 智能白板
        /// </summary>
        void btnGraffitiboard_Click(object sender, RoutedEventArgs e)
        {
            // Made once and kept; its IsVisibleChanged handler copies the drawn images each time
            // it hides.
            if (graffitiboardWindow == null)
            {
                graffitiboardWindow = new GraffitiboardWindow();
                graffitiboardWindow.Owner = this;
                graffitiboardWindow.IsVisibleChanged += GraffitiboardWindow_IsVisibleChanged;
            }

            graffitiboardWindow.Show();
        }

        void GraffitiboardWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                // ToList takes a copy, so the record keeps the paths as they were when the
                // whiteboard was hidden.
                drawbookImageList = graffitiboardWindow.DrawbookImageList.ToList();

                Activate();
            }
        }
        #endregion

        #region 教学设计
        /// <summary>
        /// 教学设计
        /// </summary>
        void BtnTeachPlan_Click(object sender, RoutedEventArgs e)
        {
            if (teachPlanWindow == null)
            {
                teachPlanWindow = new TeachPlanWindow();
                // Closing the plan clears the field, so the next click makes a new window, and
                // returns focus to the player.
                teachPlanWindow.Closed += delegate(object o, EventArgs arg)
                {
                    teachPlanWindow = null;

                    Activate();
                };
                teachPlanWindow.Owner = this;
            }

            teachPlanWindow.Show();
            // The plan text is reloaded from document.Rtf on every click, after Show.
            teachPlanWindow.LoadRtf(document.Rtf);
        }
        #endregion

        #region 学生
        /// <summary>
        /// 学生
        /// </summary>
        void BtnStudent_Click(object sender, RoutedEventArgs e)
        {
            if (studentWindow == null)
            {
                studentWindow = new StudentWindow();
                // StudentWindow hands back its appraisals here; the latest list replaces the
                // previous one and is saved with the class record.
                studentWindow.ClosedWindow += (p) =>
                {
                    appraiseList = p;
                };
                // Hiding the student window returns focus to the player; the instance is kept for
                // the next click.
                studentWindow.IsVisibleChanged += delegate(object o, DependencyPropertyChangedEventArgs arg)
                {
                    if (!(bool)arg.NewValue)
                    {
                        Activate();
                    }
                };
                studentWindow.Owner = this;
            }

            studentWindow.Show();
        }
        #endregion

        #region 拍摄图片
        void btnPhoto_Click(object sender, RoutedEventArgs e)
        {
            if (imageListWindow == null)
            {
                imageListWindow = new ImageListWindow();
                imageListWindow.Owner = this;
                // DataContext is this window, so the image list reads CaptureFileList.
                imageListWindow.DataContext = this;
                imageListWindow.DeleteImaged += (p) =>
                {
                    // Deleting removes the entry, then its file and thumbnail from disk. For
                    // photos both paths name the same file, so the second Exists check is false
                    // and only one delete happens.
                    CaptureFileList.Remove(p);

                    if (System.IO.File.Exists(p.FilePath))
                        System.IO.File.Delete(p.FilePath);
                    if (System.IO.File.Exists(p.Thumbnail))
                        System.IO.File.Delete(p.Thumbnail);

                    // Refreshes the badges, which hide when the last capture is gone.
                    SetImageVideoCount();
                };
                imageListWindow.Closed += delegate(object o, EventArgs arg)
                {
                    // Cleared on close so the next click builds a fresh list window.
                    imageListWindow = null;

                    Activate();
                };
            }

            imageListWindow.Show();
        }
        #endregion

        #region 当前页切换
        void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // UpdateData sets CurrentSlide on every page change, so this closes the middle page's
            // player windows each time the slide changes to a non-null one.
            if (Document.CurrentSlide != null && e.PropertyName == "CurrentSlide")
            {
                (wrapPanelPages.Children[1] as UCPage).CloseAllPlayerWindow();
            }
        }
        #endregion

        #region 聚光灯
        void btnSpotlight_Click(object sender, RoutedEventArgs e)
        {
            // Before showing the spotlight, the student window is hidden, the image-list and
            // teach-plan windows are closed (their Closed handlers clear their fields) and the
            // more menu is closed.
            if (studentWindow != null && studentWindow.IsVisible)
            {
                studentWindow.Hide();
            }
            if (imageListWindow != null)
            {
                imageListWindow.Close();
            }
            if (teachPlanWindow != null)
            {
                teachPlanWindow.Close();
            }

            popMore.IsOpen = false;

            gridSpotlight.Visibility = Visibility.Visible;
            btnCloseSpotlight.Click += btnCloseSpotlight_Click;

            // Centres resizeChrome in the window: a 300 by 300 chrome in a 1920 by 1080 window is
            // placed at (810, 390).
            Point point = new Point((this.ActualWidth - resizeChrome.Width) / 2, (this.ActualHeight - resizeChrome.Height) / 2);
            Canvas.SetLeft(resizeChrome, point.X);
            Canvas.SetTop(resizeChrome, point.Y);

            UpdateSpotlight();
        }

        void btnCloseSpotlight_Click(object sender, RoutedEventArgs e)
        {
            gridSpotlight.Visibility = Visibility.Hidden;
        }

        #region 聚光灯大小
        void SpotlightDragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Moves the spotlight by the drag change, then clamps it so its centre stays inside
            // gridSpotlight: with a 200-high chrome in a 1080-high grid, top stays between -100
            // and 980.
            double left = Canvas.GetLeft(resizeChrome) + e.HorizontalChange;
            double top = Canvas.GetTop(resizeChrome) + e.VerticalChange;

            if (top <= -resizeChrome.Height / 2) top = -resizeChrome.Height / 2;
            if (top >= this.gridSpotlight.ActualHeight - resizeChrome.Height / 2) top = this.gridSpotlight.ActualHeight - resizeChrome.Height / 2;

            if (left <= -resizeChrome.Width / 2) left = -resizeChrome.Width / 2;
            if (left >= this.gridSpotlight.ActualWidth - resizeChrome.Width / 2) left = this.gridSpotlight.ActualWidth - resizeChrome.Width / 2;

            Canvas.SetLeft(resizeChrome, left);
            Canvas.SetTop(resizeChrome, top);

            UpdateSpotlight();
            e.Handled = true;
        }

        void SpotlightThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Each corner thumb is told apart by its alignments. Only the horizontal change is
            // used, and it is applied to width and height alike while the opposite corner stays
            // put.
            Thumb thumb = sender as Thumb;
            Vector v = new Vector(e.HorizontalChange, e.VerticalChange);

            if (thumb.HorizontalAlignment == HorizontalAlignment.Left && thumb.VerticalAlignment == VerticalAlignment.Top)
            {
                // Top-left: dragging 10 to the right on a 300 by 300 spotlight gives 290 by 290,
                // with left and top each moved 10.
                if (v.X != 0)
                {
                    // Width and height each check their own minimum, so once one reaches it only
                    // the other keeps changing and the two sizes drift apart.
                    if (this.resizeChrome.Width - v.X > resizeChrome.MinWidth)
                    {
                        resizeChrome.Width -= v.X;
                        Canvas.SetLeft(resizeChrome, Canvas.GetLeft(resizeChrome) + v.X);
                    }

                    if (resizeChrome.Height - v.X > resizeChrome.MinHeight)
                    {
                        resizeChrome.Height -= v.X;
                        Canvas.SetTop(resizeChrome, Canvas.GetTop(resizeChrome) + v.X);
                    }
                }
            }
            else if (thumb.HorizontalAlignment == HorizontalAlignment.Right && thumb.VerticalAlignment == VerticalAlignment.Top)
            {
                if (v.X != 0)
                {
                    // Top-right: the top moves up by as much as the height grows, so the
                    // bottom-left corner stays in place.
                    if (resizeChrome.Width + v.X > resizeChrome.MinWidth)
                    {
                        resizeChrome.Width += v.X;
                    }


                    if (resizeChrome.Height + v.X > resizeChrome.MinHeight)
                    {
                        resizeChrome.Height += v.X;
                        Canvas.SetTop(resizeChrome, Canvas.GetTop(resizeChrome) - v.X);
                    }
                }
            }
            else if (thumb.HorizontalAlignment == HorizontalAlignment.Left && thumb.VerticalAlignment == VerticalAlignment.Bottom)
            {
                if (v.X != 0)
                {
                    // Bottom-left: the left edge follows the pointer and the height changes from a
                    // fixed top.
                    if (resizeChrome.Width - v.X > resizeChrome.MinWidth)
                    {
                        resizeChrome.Width -= v.X;
                        Canvas.SetLeft(resizeChrome, Canvas.GetLeft(resizeChrome) + v.X);
                    }

                    if (resizeChrome.Height - v.X > resizeChrome.MinHeight)
                    {
                        resizeChrome.Height -= v.X;
                    }
                }
            }
            else if (thumb.HorizontalAlignment == HorizontalAlignment.Right && thumb.VerticalAlignment == VerticalAlignment.Bottom)
            {
                if (v.X != 0)
                {
                    // Bottom-right: both sizes grow from the fixed top-left.
                    if (resizeChrome.Width + v.X > resizeChrome.MinWidth)
                    {
                        resizeChrome.Width += v.X;
                    }


                    if (resizeChrome.Height + v.X > resizeChrome.MinHeight)
                    {
                        resizeChrome.Height += v.X;
                    }
                }
            }
            UpdateSpotlight();
        }

        void UpdateSpotlight()
        {
            // Fits rgBrush's ellipse to the chrome: a 300 by 200 chrome at (100, 50) gives radii
            // 150 and 100 and centre (250, 150), and the gradient origin matches the centre.
            rgBrush.RadiusX = resizeChrome.Width / 2;
            rgBrush.RadiusY = resizeChrome.Height / 2;
            rgBrush.Center = new Point(Canvas.GetLeft(resizeChrome) + rgBrush.RadiusX, Canvas.GetTop(resizeChrome) + rgBrush.RadiusY);
            rgBrush.GradientOrigin = new Point(Canvas.GetLeft(resizeChrome) + rgBrush.RadiusX, Canvas.GetTop(resizeChrome) + rgBrush.RadiusY);

            // bdSpotlightView takes the chrome's size, and a corner radius of half its width makes
            // it fully round when width equals height.
            bdSpotlightView.Width = resizeChrome.Width;
            bdSpotlightView.Height = resizeChrome.Height;
            bdSpotlightView.CornerRadius = new CornerRadius(resizeChrome.Width / 2);
            VisualBrush brush = bdSpotlightView.Background as VisualBrush;
            Rect rect = brush.Viewbox;
            // The viewbox is given the view's own size, so the centring term is zero and the
            // viewbox starts at the chrome's top-left.
            rect.Width = bdSpotlightView.Width;
            rect.Height = bdSpotlightView.Height;
            rect.X = Canvas.GetLeft(resizeChrome) + (bdSpotlightView.Width - rect.Width) / 2;
            rect.Y = Canvas.GetTop(resizeChrome) + (bdSpotlightView.Height - rect.Height) / 2;
            brush.Viewbox = rect;
        }
        #endregion
        #endregion

        #region 放大镜
        void btnMagnify_Click(object sender, RoutedEventArgs e)
        {
            // Same window clean-up as for the spotlight before the magnifier shows.
            if (studentWindow != null && studentWindow.IsVisible)
            {
                studentWindow.Hide();
            }
            if (imageListWindow != null)
            {
                imageListWindow.Close();
            }
            if (teachPlanWindow != null)
            {
                teachPlanWindow.Close();
            }

            popMore.IsOpen = false;

            gridMagnify.Visibility = Visibility.Visible;
            btnCloseMagnify.Click += btnCloseMagnify_Click;

            // Centres canvasMagnify in the window the same way as the spotlight.
            Point point = new Point((this.ActualWidth - canvasMagnify.Width) / 2, (this.ActualHeight - canvasMagnify.Height) / 2);
            Canvas.SetLeft(canvasMagnify, point.X);
            Canvas.SetTop(canvasMagnify, point.Y);

            UpdateMagnify();
        }

        void btnCloseMagnify_Click(object sender, RoutedEventArgs e)
        {
            gridMagnify.Visibility = Visibility.Hidden;
        }

        #region 放大镜大小
        void MagnifyDragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Same clamping as the spotlight drag, keeping the lens centre inside gridMagnify.
            double left = Canvas.GetLeft(canvasMagnify) + e.HorizontalChange;
            double top = Canvas.GetTop(canvasMagnify) + e.VerticalChange;

            if (top <= -canvasMagnify.Height / 2) top = -canvasMagnify.Height / 2;
            if (top >= this.gridMagnify.ActualHeight - canvasMagnify.Height / 2) top = this.gridMagnify.ActualHeight - canvasMagnify.Height / 2;

            if (left <= -canvasMagnify.Width / 2) left = -canvasMagnify.Width / 2;
            if (left >= this.gridMagnify.ActualWidth - canvasMagnify.Width / 2) left = this.gridMagnify.ActualWidth - canvasMagnify.Width / 2;

            Canvas.SetLeft(canvasMagnify, left);
            Canvas.SetTop(canvasMagnify, top);

            UpdateMagnify();
            e.Handled = true;
        }

        void UpdateMagnify()
        {
            // The radii aren't changed here; only the centre and origin follow canvasMagnify.
            rgMagnifyBrush.Center = new Point(Canvas.GetLeft(canvasMagnify) + rgMagnifyBrush.RadiusX, Canvas.GetTop(canvasMagnify) + rgMagnifyBrush.RadiusY);
            rgMagnifyBrush.GradientOrigin = new Point(Canvas.GetLeft(canvasMagnify) + rgMagnifyBrush.RadiusX, Canvas.GetTop(canvasMagnify) + rgMagnifyBrush.RadiusY);

            VisualBrush brush = bdView.Background as VisualBrush;
            Rect rect = brush.Viewbox;
            // Centres the viewbox under the view: with bdView 300 wide and a 150-wide viewbox, X
            // is the lens left plus 75, so the viewbox covers the middle of the area under the
            // lens.
            rect.X = Canvas.GetLeft(canvasMagnify) + (bdView.Width - rect.Width) / 2;
            rect.Y = Canvas.GetTop(canvasMagnify) + (bdView.Height - rect.Height) / 2;
            brush.Viewbox = rect;
        }
        #endregion
        #endregion

        #region 滑动
        /// <summary>
        /// 鼠标按下时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void canvasPageContent_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Swiping works only in Interactive mode; the press x is the base for both the
            // total-distance check and the per-move change.
            if (document.Mode == PresentationMode.Interactive)
            {
                isDown = true;
                Point point = e.GetPosition(canvasPageContent);
                down_pX = point.X;
                oldX = down_pX;
                // Capture keeps move and release events coming to the canvas when the pointer
                // leaves it mid-drag; SubTree capture still lets the page's elements get the press and release.
                e.MouseDevice.Capture(canvasPageContent, CaptureMode.SubTree);
            }
        }

        /// <summary>
        /// 鼠标松开时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void canvasPageContent_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a press recorded by this canvas ends a swipe; ChangePos then slides to the
            // next, previous or same page and clears the swipe flags.
            if (document.Mode == PresentationMode.Interactive && isDown)
            {
                // A real swipe ends every capture; a short drag leaves an element's own (a button's press) to its release.
                if (isMoveSure) e.MouseDevice.Capture(null); else canvasPageContent.ReleaseMouseCapture();

                // The release is marked handled only after a real swipe, which stops it from
                // reaching page elements as a click.
                e.Handled = isMoveSure;

                ChangePos();
            }
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void canvasPageContent_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (document.Mode == PresentationMode.Interactive && isDown)
            {
                Point point = e.GetPosition(canvasPageContent);
                // The page strip follows the pointer by the change since the last move: moving
                // from x 500 to 480 shifts it 20 left.
                Canvas.SetLeft(wrapPanelPages, Canvas.GetLeft(wrapPanelPages) + (point.X - oldX));
                oldX = point.X;
                // More than 150 from the press, in either direction, marks a real swipe.
                if (Math.Abs(down_pX - point.X) > 150)
                {
                    isMoveSure = true;
                }
            }
        }

        /// <summary>
        /// 鼠标当从canvasMain离开时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void canvasPageContent_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the canvas mid-drag ends the swipe the same way a release does.
            if (document.Mode == PresentationMode.Interactive && isDown)
            {
                if (isMoveSure) e.MouseDevice.Capture(null); else canvasPageContent.ReleaseMouseCapture();

                e.Handled = isMoveSure;

                ChangePos();
            }
        }

        /// <summary>
        /// 向右完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void sboardRight_Completed(object sender, EventArgs e)
        {
            // children[1] is the page just slid away from; its player windows close before Index
            // moves forward.
            var ucPage = wrapPanelPages.Children[1] as UCPage;
            ucPage.CloseAllPlayerWindow();

            Index++;

            btnPrePage.IsEnabled = true;
            // With 5 pages, moving from index 3 to 4 disables Next; Previous is always possible
            // after a forward move.
            btnNextPage.IsEnabled = index == pageCount - 1 ? false : true;

            // The storyboard is stopped and the strip put back at -width before AddPage reorders
            // the pages and rebinds the slides.
            sboard.Stop();
            Canvas.SetLeft(wrapPanelPages, -canvasPageContent.ActualWidth);
            AddPage();
        }

        /// <summary>
        /// 向左完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void sboardLeft_Completed(object sender, EventArgs e)
        {
            // Mirror of the forward case: the page slid away from closes its player windows before
            // Index moves back.
            var ucPage = wrapPanelPages.Children[1] as UCPage;
            ucPage.CloseAllPlayerWindow();

            Index--;

            btnNextPage.IsEnabled = true;
            // Moving back to index 0 disables Previous; Next is always possible after a backward
            // move.
            btnPrePage.IsEnabled = index == 0 ? false : true;

            sboard.Stop();
            // As in the forward case, the strip returns to -width before InsertPage reorders and
            // rebinds.
            Canvas.SetLeft(wrapPanelPages, -canvasPageContent.ActualWidth);
            InsertPage();
        }
        #endregion

        #region 打开图片资源
        void Document_PlayImageResource(object sender, Element el)
        {
            // Opens a picture viewer for an image element raised by the document, passing its
            // local file and, when its RenderTransform is a RotateTransform, the same angle; other
            // transforms are not passed on.
            PicturePlayerWindow window = new PicturePlayerWindow();
            window.Closed += delegate(object o, EventArgs args)
            {
                // Focus returns to the player when the viewer closes.
                Activate();
            };
            window.Owner = this;
            window.Show();
            ImageElement img = el as ImageElement;
            window.Play(img.LocalFilePath);
            if (img.RenderTransform is RotateTransform)
            {
                RotateTransform rt = img.RenderTransform as RotateTransform;
                window.SetRotateAngle(rt.Angle);
            }
        }
        #endregion

        #region 快速跳转
        void lstBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstBox.SelectedItem != null)
            {
                Slide slide = lstBox.SelectedItem as Slide;
                // Slide.Index counts from 1 while index counts from 0, so picking slide 3 sets
                // Index to 2. The jump rebinds the three pages directly, with no slide animation.
                Index = slide.Index - 1;

                btnPrePage.IsEnabled = index == 0 ? false : true;
                btnNextPage.IsEnabled = index == pageCount - 1 ? false : true;

                UpdateData();
            }
        }
        #endregion

        #region 最大化，最小化
        void PlayerWindow_StateChanged(object sender, EventArgs e)
        {
            // Maximising resizes the window to the primary screen's size.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.Width = SystemParameters.PrimaryScreenWidth;
                this.Height = SystemParameters.PrimaryScreenHeight;
            }
        }
        #endregion
        #endregion

        #region public
        public void Play(int startIndex)
        {
            // Makes the Presentation the window's DataContext, moves to startIndex, records the
            // slide count and sets the page buttons. startIndex must lie within the slides, since
            // UpdateData indexes Slides with it.
            this.DataContext = Document;
            Index = startIndex;
            PageCount = document.Slides.Count;

            // With a single slide both buttons are disabled, because index 0 equals pageCount - 1.
            btnPrePage.IsEnabled = index == 0 ? false : true;
            btnNextPage.IsEnabled = index == pageCount - 1 ? false : true;

            UpdateData();
        }
        #endregion

        #region private
        #region 铅笔大小
        void LoadInkSize()
        {
            // Ink sizes are boxed ints. Selecting 8 works because the list matches items by
            // Equals, and it raises lboxSize_SelectionChanged, which sends 8 to the document.
            lboxSize.Items.Add(5);
            lboxSize.Items.Add(8);
            lboxSize.Items.Add(10);
            lboxSize.Items.Add(12);
            lboxSize.Items.Add(15);
            lboxSize.Items.Add(18);

            lboxSize.SelectedItem = 8;
        }
        #endregion

        #region 加载预置素材
        /// <summary>
        /// 加载预置素材
        /// </summary>
        void LoadPreselection()
        {
            // Reads the courseware's preset materials from the PreselectionMaterials cache folder,
            // keyed by the document ID; a null result leaves the current list unchanged.
            List<MaterialListModel> list = JsonHelper.ToObject<List<MaterialListModel>>(DataCache.ReadCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionMaterials"), document.ID.ToString())) as List<MaterialListModel>;
            if (list != null)
            {
                coursewareMaterialList = list;
            }
        }
        #endregion

        #region 加载素材
        /// <summary>
        /// 加载素材分类
        /// </summary>
        public void LoadMaterialTypeList()
        {
            // Loads in two rounds on background tasks. The first round binds the cached material
            // list and types at once. The second fetches fresh copies from the server and rebinds
            // the UI only where the server JSON differs from the cached JSON. Each continuation
            // reads the previous one's result, and every UI change goes through the Dispatcher.
            Task.Factory.StartNew(() =>
            {
                // Entries start as null; a null entry means that source gave nothing, and the UI
                // step leaves that control alone.
                Dictionary<string, ReturnDicModel> dicResult = new Dictionary<string, ReturnDicModel>();
                dicResult.Add("MaterialTypes", null);
                dicResult.Add("MaterialList", null);

                string jsonMaterialList = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMaterialList, null);
                // The fields are replaced with empty lists before parsing, so the filters see an
                // empty list when the cache is empty.
                materialList = new List<MaterialListModel>();
                if (!string.IsNullOrEmpty(jsonMaterialList))
                {
                    materialList = JsonHelper.ToObject<List<MaterialListModel>>(jsonMaterialList) as List<MaterialListModel>;

                    dicResult["MaterialList"] = new ReturnDicModel(materialList, jsonMaterialList, false);
                }

                string json = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMaterialTypeList, null);
                materialTypes = new List<DicModel>();
                if (!string.IsNullOrEmpty(json))
                {
                    materialTypes = JsonHelper.ToObject<List<DicModel>>(json) as List<DicModel>;

                    dicResult["MaterialTypes"] = new ReturnDicModel(materialTypes, json, false);
                }

                return dicResult;
            }).ContinueWith(t =>
            {
                Dictionary<string, ReturnDicModel> dicResult = t.Result;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Only the types are bound from the cache; the material list is read later by
                    // the filters through materialList.
                    if (dicResult["MaterialTypes"] != null)
                    {
                        cBoxType.ItemsSource = dicResult["MaterialTypes"].Vaule as List<DicModel>;
                        cBoxType.DisplayMemberPath = "DisplayName";
                        cBoxType.SelectedValuePath = "Id";
                        cBoxType.SelectedIndex = 0;
                    }
                }));

                return t.Result;
            }).ContinueWith(t =>
            {
                Dictionary<string, ReturnDicModel> dicResult = new Dictionary<string, ReturnDicModel>();
                dicResult.Add("MaterialTypes", null);
                dicResult.Add("MaterialList", null);
                dicResult.Add("CoursewareMaterialList", null);
                // Server round: the list and types are fetched again, and their JSON is compared
                // with the cached JSON to set IsSameWithCache.
                object objJsonMaterial = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMaterialList, null);
                materialList = new List<MaterialListModel>();
                if (objJsonMaterial != null)
                {
                    materialList = JsonHelper.ToObject<List<MaterialListModel>>(objJsonMaterial.ToString()) as List<MaterialListModel>;

                    // IsSameWithCache is true only when a cached copy existed and its text exactly
                    // equals the server text.
                    dicResult["MaterialList"] = new ReturnDicModel(materialList, objJsonMaterial.ToString(), t.Result["MaterialList"] != null && objJsonMaterial.ToString() == t.Result["MaterialList"].JsonValue);
                }

                List<MaterialListModel> list = JsonHelper.ToObject<List<MaterialListModel>>(DataCache.ReadCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionMaterials"), document.ID.ToString())) as List<MaterialListModel>;
                if (list != null)
                {
                    coursewareMaterialList = list;
                    // Preset materials are always marked as different, so the courseware list is
                    // rebound whenever some are found.
                    dicResult["CoursewareMaterialList"] = new ReturnDicModel(coursewareMaterialList, string.Empty, false);
                }

                object objJsonType = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMaterialTypeList, null);
                materialTypes = new List<DicModel>();
                if (objJsonType != null)
                {
                    materialTypes = JsonHelper.ToObject<List<DicModel>>(objJsonType.ToString()) as List<DicModel>;

                    dicResult["MaterialTypes"] = new ReturnDicModel(materialTypes, objJsonType.ToString(), t.Result["MaterialTypes"] != null && objJsonType.ToString() == t.Result["MaterialTypes"].JsonValue);
                }

                return dicResult;
            }).ContinueWith(t =>
            {
                Dictionary<string, ReturnDicModel> dicResult = t.Result;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (dicResult["CoursewareMaterialList"] != null && !dicResult["CoursewareMaterialList"].IsSameWithCache)
                    {
                        lboxCoursewareMaterial.ItemsSource = dicResult["CoursewareMaterialList"].Vaule as List<MaterialListModel>;
                    }
                    // With no preset materials, the second tab is selected so the library opens
                    // instead.
                    if (lboxCoursewareMaterial.Items.Count == 0)
                    {
                        tcMaterial.SelectedIndex = 1;
                    }
                    // Rebinding and selecting index 0 raises cBoxType_SelectionChanged, which
                    // fills the material list from materialList.
                    if (dicResult["MaterialTypes"] != null && !dicResult["MaterialTypes"].IsSameWithCache)
                    {
                        cBoxType.ItemsSource = dicResult["MaterialTypes"].Vaule as List<DicModel>;
                        cBoxType.DisplayMemberPath = "DisplayName";
                        cBoxType.SelectedValuePath = "Id";
                        cBoxType.SelectedIndex = 0;
                    }
                }));
            });
        }
        #endregion

        #region 画笔工具
        /// <summary>
        /// 边框样式
        /// </summary>
        void LoadStrokeDashArray()
        {
            // The first pen has no DashStyle and draws solid. Dash and gap lengths are multiples
            // of the pen thickness, so at thickness 2 the pattern 1 1 draws 2 on and 2 off, and 5
            // 2 draws 10 on and 4 off.
            strokeDashArrayList.Add(new Pen() { Brush = Brushes.Black, Thickness = 2 });
            strokeDashArrayList.Add(new Pen() { Brush = Brushes.Black, Thickness = 2, DashStyle = new DashStyle(DoubleCollection.Parse("1 1"), 0) });
            strokeDashArrayList.Add(new Pen() { Brush = Brushes.Black, Thickness = 2, DashStyle = new DashStyle(DoubleCollection.Parse("5 2"), 0) });
            strokeDashArrayList.Add(new Pen() { Brush = Brushes.Black, Thickness = 2, DashStyle = new DashStyle(DoubleCollection.Parse("4 1 1 1"), 0) });
            strokeDashArrayList.Add(new Pen() { Brush = Brushes.Black, Thickness = 2, DashStyle = new DashStyle(DoubleCollection.Parse("5 2 2 2 2 2"), 0) });
            cboxBorderStyle.ItemsSource = strokeDashArrayList;
            cboxBorderStyle.SelectedItem = strokeDashArrayList[0];
        }

        /// <summary>
        /// 画笔粗细
        /// </summary>
        void LoadStrokeThickness()
        {
            // Thickness 0 is the first choice and the one selected.
            strokeThicknessList.Add(new Pen() { Brush = Brushes.Black, Thickness = 0 });
            strokeThicknessList.Add(new Pen() { Brush = Brushes.Black, Thickness = 1 });
            strokeThicknessList.Add(new Pen() { Brush = Brushes.Black, Thickness = 2 });
            strokeThicknessList.Add(new Pen() { Brush = Brushes.Black, Thickness = 4 });
            strokeThicknessList.Add(new Pen() { Brush = Brushes.Black, Thickness = 6 });
            cboxBorderThickness.ItemsSource = strokeThicknessList;
            cboxBorderThickness.SelectedItem = strokeThicknessList[0];

            // The shared pen starts at 0 to match that selection, so shapes are inserted with no
            // visible border until another thickness is picked.
            pen.Thickness = 0;
        }
        #endregion

        #region 加载课件素材
        /// <summary>
        /// 加载课件素材
        /// </summary>
        void LoadMaterial(string id, string serverId, string name, string filePath)
        {
            // The local copy goes in the cache's Materials folder under the server path's file
            // name, so a path ending in pic.png is cached as Materials\pic.png, and two materials
            // with the same file name share one local path.
            string serverFilePath = filePath;
            string localFileName = Path.GetFileName(filePath);
            string localFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Materials", localFileName);

            //素材放置到下载列表释放后插入
            FileDownloadWindow window = new FileDownloadWindow(new FileDownloadModel
            {
                Id = id,
                ServerId = serverId,
                Name = name,
                LocalFilePath = localFilePath,
                ServerFilePath = serverFilePath
            });
            // When the download finishes, FileDownloadWindow_DownloadComplated inserts the file,
            // using isDoubleClick and dropPosition.
            window.DownloadComplated += FileDownloadWindow_DownloadComplated;
            // GetWindow on a Window returns that window, so this player becomes the owner.
            window.Owner = System.Windows.Window.GetWindow(this);
            window.Show();
        }
        #endregion

        #region 加载课件数据
        public void LoadCourseware(string coursewareId)
        {
            // Fetches the course info off the UI thread, then builds the download list on the UI
            // thread and hands it to ucCourseAnimation. Playback starts in
            // FileDownloadWindow_DownloadComplated1. A failed request or a null response shows
            // the load-failure message and leaves the window open.
            bdLayer.Visibility = Visibility.Visible;
            ucCourseAnimation.Visibility = Visibility.Visible;

            Task.Factory.StartNew(() =>
            {
                Dictionary<string, string> dicParams = new Dictionary<string, string>();
                dicParams.Add("coursewareId", coursewareId);

                // Runs off the UI thread: a null response gives a null result and an exception
                // faults the task, and the continuation handles both.
                object objJsonCoursewareInfo = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCoursewareInfo, dicParams);
                if (objJsonCoursewareInfo != null)
                {
                    return new ReturnDicModel(JsonHelper.ToObject<CoursewareModel>(objJsonCoursewareInfo.ToString()) as CoursewareModel, objJsonCoursewareInfo.ToString(), false);
                }
                return null;
            }).ContinueWith(t =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The wait layer is hidden whatever the outcome.
                    bdLayer.Visibility = Visibility.Collapsed;

                    if (!t.IsFaulted && t.Result != null)
                    {
                        CoursewareModel courseware = t.Result.Vaule as CoursewareModel;
                        originalCourseware = courseware;

                        List<FileDownloadModel> filesData = new List<FileDownloadModel>();
                        //课件背景
                        if (courseware.BackgroundType == 0)//课件背景单独设置
                        {
                            // A courseware-wide background is downloaded only when BackgroundType
                            // is 0, into Backgrounds under its file name.
                            filesData.Add(new FileDownloadModel
                            {
                                Id = courseware.Id,
                                Name = DownloadTypes.课件背景.ToString(),
                                FileType = FileObjectType.Picture,
                                DownloadType = DownloadTypes.课件背景,
                                LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Backgrounds", Path.GetFileName(courseware.Background)),
                                ServerFilePath = courseware.Background
                            });
                        }

                        if (courseware.PageList != null)
                        {
                            foreach (PageModel model in courseware.PageList)
                            {
                                //课件背景
                                if (model.BackgroundType != 1)//课件背景单独设置
                                {
                                    // A page whose BackgroundType isn't 1 gets its own background
                                    // download. Background, ink and cover items all carry the page
                                    // Id and are told apart by DownloadType.
                                    filesData.Add(new FileDownloadModel
                                    {
                                        Id = model.Id,
                                        Name = DownloadTypes.课件背景.ToString(),
                                        FileType = FileObjectType.Picture,
                                        DownloadType = DownloadTypes.课件背景,
                                        LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Backgrounds", Path.GetFileName(model.Background)),
                                        ServerFilePath = model.Background
                                    });
                                }

                                //笔迹
                                if (!string.IsNullOrEmpty(model.PaintPath))
                                {
                                    // Saved ink goes to the Strokes folder; its display name uses
                                    // the page's OrderNum.
                                    filesData.Add(new FileDownloadModel
                                    {
                                        Id = model.Id,
                                        Name = string.Format("笔迹{0}", model.OrderNum),
                                        FileType = FileObjectType.Other,
                                        DownloadType = DownloadTypes.课件笔迹,
                                        LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Strokes", Path.GetFileName(model.PaintPath)),
                                        ServerFilePath = model.PaintPath
                                    });
                                }

                                //Slide截图
                                if (!string.IsNullOrEmpty(model.SlideCoverPath))
                                {
                                    // Query strings are dropped from the local name only:
                                    // cover.png?v=2 is saved as cover.png under Cover\<courseware
                                    // id>, while the full address is still what gets downloaded.
                                    string fileName = model.SlideCoverPath;
                                    if (fileName.Contains("?"))
                                    {
                                        fileName = fileName.Substring(0, fileName.IndexOf("?"));
                                    }
                                    filesData.Add(new FileDownloadModel
                                    {
                                        Id = model.Id,
                                        Name = string.Format("Slide_{0}", model.OrderNum),
                                        FileType = FileObjectType.Other,
                                        DownloadType = DownloadTypes.页面截图,
                                        LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Cover", courseware.Id, Path.GetFileName(fileName)),
                                        ServerFilePath = model.SlideCoverPath
                                    });
                                }

                                //页面文件
                                if (model.PageFileList != null && model.PageFileList.Count > 0)
                                {
                                    foreach (PageFileModel file in model.PageFileList)
                                    {
                                        // Video page files are left out of the download list; a
                                        // voice-over attached to one is still added.
                                        if (file.FileType != FileObjectType.Video)
                                        {
                                            filesData.Add(new FileDownloadModel
                                            {
                                                Id = file.FileId,
                                                Name = file.FileName,
                                                SlideId = model.Id,
                                                FileType = file.FileType,
                                                DownloadType = DownloadTypes.资源,
                                                LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "PageResource", Path.GetFileName(file.FilePath)),
                                                ServerFilePath = file.FilePath
                                            });
                                        }
                                        if (!string.IsNullOrEmpty(file.VoicePath))
                                        {
                                            // Voice-overs go to SoundRecords as Music, tagged with
                                            // the page's Id as SlideId.
                                            filesData.Add(new FileDownloadModel
                                            {
                                                Id = file.FileId,
                                                Name = DownloadTypes.资源语音.ToString(),
                                                SlideId = model.Id,
                                                FileType = FileObjectType.Music,
                                                DownloadType = DownloadTypes.资源语音,
                                                LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "SoundRecords", Path.GetFileName(file.VoicePath)),
                                                ServerFilePath = file.VoicePath
                                            });
                                        }
                                    }
                                }
                                //素材文件
                                if (model.MaterialList != null && model.MaterialList.Count > 0)
                                {
                                    foreach (PageMaterialModel material in model.MaterialList)
                                    {
                                        // Each page material is downloaded as a picture into
                                        // Materials, the same folder LoadMaterial uses, followed
                                        // by its voice-over if it has one.
                                        filesData.Add(new FileDownloadModel
                                        {
                                            Id = material.Id,
                                            Name = material.MaterialName,
                                            SlideId = model.Id,
                                            FileType = FileObjectType.Picture,
                                            DownloadType = DownloadTypes.素材,
                                            LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Materials", Path.GetFileName(material.MaterialPath)),
                                            ServerFilePath = material.MaterialPath
                                        });
                                        if (!string.IsNullOrEmpty(material.VoicePath))
                                        {
                                            filesData.Add(new FileDownloadModel
                                            {
                                                Id = material.Id,
                                                Name = DownloadTypes.素材语音.ToString(),
                                                SlideId = model.Id,
                                                FileType = FileObjectType.Music,
                                                DownloadType = DownloadTypes.素材语音,
                                                LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "SoundRecords", Path.GetFileName(material.VoicePath)),
                                                ServerFilePath = material.VoicePath
                                            });
                                        }
                                    }
                                }
                                //文字语音
                                if (model.TextList != null && model.TextList.Count > 0)
                                {
                                    foreach (PageTextModel text in model.TextList)
                                    {
                                        // Text items contribute only their voice-overs.
                                        if (!string.IsNullOrEmpty(text.VoicePath))
                                        {
                                            filesData.Add(new FileDownloadModel
                                            {
                                                Id = text.Id,
                                                Name = DownloadTypes.文字语音.ToString(),
                                                SlideId = model.Id,
                                                FileType = FileObjectType.Music,
                                                DownloadType = DownloadTypes.文字语音,
                                                LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "SoundRecords", Path.GetFileName(text.VoicePath)),
                                                ServerFilePath = text.VoicePath
                                            });
                                        }
                                    }
                                }
                            }
                        }

                        // The download control gets the server model, the empty Presentation to
                        // fill and the list; playback then starts in
                        // FileDownloadWindow_DownloadComplated1.
                        ucCourseAnimation.StartDownload(originalCourseware, document, filesData);
                    }
                    else
                    {
                        // A failed or empty response leaves the window open with the failure
                        // message.
                        GrowingMessageBox.Show(this, Application.Current.Resources["LoadCoursewareFail"].ToString());
                    }
                }));
            });
        }

        void fileDownloadWindow_DownloadCanceled(object sender, EventArgs e)
        {
            // Cancelling the courseware download closes the player.
            Close();
        }
        #endregion

        #region 事件
        void FileDownloadWindow_DownloadComplated1(object sender, List<FileDownloadModel> files)
        {
            try
            {
                // The document goes to Interactive so swiping works, then plays from the first
                // slide; a failure while binding is logged and reported instead of thrown.
                document.Mode = PresentationMode.Interactive;
                Play(0);
            }
            catch (Exception ex)
            {
                GrowingMessageBox.Show(this, Application.Current.Resources["LoadCoursewareFail"].ToString());
                LogHelper.Error(ex);
            }
        }
        void FileDownloadWindow_DownloadError(object sender, EventArgs e)
        {
            // The error text shown comes from sender.ToString().
            GrowingMessageBox.Show(this, sender.ToString());
        }

        /// <summary>
        /// 设置拍照、录像个数
        /// </summary>
        void SetImageVideoCount()
        {
            // Both count badges show the same number of captured photos and videos and hide when
            // there are none.
            int count = CaptureFileList.Count;
            if (count > 0)
            {
                bdCount.Visibility = Visibility.Visible;
                bdCount1.Visibility = Visibility.Visible;
                txtCount.Text = count.ToString();
                txtCount1.Text = count.ToString();
            }
            else
            {
                bdCount.Visibility = Visibility.Collapsed;
                bdCount1.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region 保存上课记录
        /// <summary>
        /// 保存上课记录成功，返回文件路径
        /// </summary>
        string SaveClassRecord()
        {
            try
            {
                // Fills the record from the global class and user settings, the loaded courseware
                // and the document's summary.
                RecordModel.ClassId = ConfigBase.ClassId;
                RecordModel.CoursewareId = originalCourseware.Id;
                RecordModel.TeacherId = ConfigBase.UserId;
                RecordModel.Summary = Document.Summary;

                // FileList is rebuilt on each save, so saving again doesn't duplicate entries:
                // whiteboard images first as type 0, then the captured files as they are.
                RecordModel.FileList = new List<RecordFileModel>();
                if (drawbookImageList != null && drawbookImageList.Count > 0)
                {
                    foreach (string path in drawbookImageList)
                    {
                        RecordFileModel file = new RecordFileModel();
                        file.AddDate = DateTime.Now;
                        file.FileName = Path.GetFileName(path);
                        file.FileType = 0;
                        file.Id = Guid.NewGuid().ToString();
                        file.RecordId = RecordModel.Id;
                        file.Thumbnail = path;
                        file.FilePath = path;
                        RecordModel.FileList.Add(file);
                    }
                }
                if (CaptureFileList.Count > 0)
                {
                    foreach (RecordFileModel file in CaptureFileList)
                    {
                        RecordModel.FileList.Add(file);
                    }
                }
                // Appraisals are copied only when there are some, each with a new AppraiseId.
                if (appraiseList != null && appraiseList.Count > 0)
                {
                    RecordModel.AppraiseList = new List<CourseAppraiseModel>();
                    foreach (var model in appraiseList)
                    {
                        CourseAppraiseModel appraise = new CourseAppraiseModel()
                        {
                            AppraiseId = Guid.NewGuid().ToString(),
                            AppraiseContent = model.AppraiseContent,
                            HeaderPhoto = model.StudentHeader,
                            StudentId = model.StudentId,
                            StudentName = model.StudentName
                        };
                        RecordModel.AppraiseList.Add(appraise);
                    }
                }

                string json = JsonHelper.ToJson(RecordModel);

                // Saved as JSON in CoursewareRecords under the record Id; the returned path is
                // what exit passes on.
                var filePath = DataCache.SaveCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "CoursewareRecords"), RecordModel.Id, json);

                return filePath;
            }
            catch (Exception ex)
            {
                // Any failure shows SaveError, is logged and returns an empty string, which keeps
                // the window open on exit.
                GrowingMessageBox.Show(this, Application.Current.Resources["SaveError"].ToString());
                LogHelper.Error(ex);
                return string.Empty;
            }
        }
        #endregion

        #region 页面处理
        void InitPage()
        {
            //容器大小设置
            wrapPanelPages.Width = canvasPageContent.ActualWidth * 3;
            // Three page controls sit side by side in a strip three pages wide: with a 1920-wide
            // canvas they are placed at 0, 1920 and 3840, and the strip at -1920 shows the middle
            // one. Each page sends drops to ContentControl_Drop.
            List<Control> pages = new List<Control>();
            UCPage page0 = new UCPage(Document);
            page0.Drop += ContentControl_Drop;
            page0.Width = canvasPageContent.ActualWidth;
            page0.Height = canvasPageContent.ActualHeight;
            pages.Add(page0);
            UCPage page1 = new UCPage(Document);
            page1.Drop += ContentControl_Drop;
            page1.Width = canvasPageContent.ActualWidth;
            page1.Height = canvasPageContent.ActualHeight;
            pages.Add(page1);
            UCPage page2 = new UCPage(Document);
            page2.Drop += ContentControl_Drop;
            page2.Width = canvasPageContent.ActualWidth;
            page2.Height = canvasPageContent.ActualHeight;
            pages.Add(page2);

            for (int i = 0; i < pages.Count; i++)
            {
                Canvas.SetLeft(pages[i], i * canvasPageContent.ActualWidth);
                wrapPanelPages.Children.Add(pages[i]);
            }

            //第二张显示第一页
            Canvas.SetLeft(wrapPanelPages, -canvasPageContent.ActualWidth);
        }

        #region 换页

        /// <summary>
        /// 鼠标释放后，位置设置
        /// </summary>
        void ChangePos()
        {
            // Decides where a finished drag ends. start is the resting offset -width, and left
            // below it means the strip moved left, toward the next slide. A move of 150 or more
            // changes the page and a shorter one slides back; at the first or last slide the
            // blocked direction always slides back.
            double pageWidth = canvasPageContent.ActualWidth;
            isDown = false;
            isMoveSure = false;

            double left = Canvas.GetLeft(wrapPanelPages);
            double start = -pageWidth;
            if (left < start)
            {
                if (Index == document.Slides.Count - 1)
                {
                    RollbackPage();
                }
                else
                {
                    bool isResult = false;
                    // With width 1920, left -2120 is 200 past start, so NextPage runs; left -2000
                    // is only 80 past, so the page slides back.
                    if (Math.Abs(left - start) >= 150)
                    {
                        isResult = true;
                    }

                    if (isResult)
                    {
                        NextPage();
                    }
                    else
                    {
                        RollbackPage();
                    }
                }
            }
            else
            {
                // left equal to start, as after a press with no movement, also lands here and
                // rolls back with a zero-length move.
                if (Index == 0)
                {
                    //第一页，向右没有反应，回到原来的位置  
                    RollbackPage();
                }
                else
                {
                    bool isResult = false;
                    if (Math.Abs(left - start) >= 150)
                    {
                        isResult = true;
                    }

                    if (isResult)
                    {
                        PreviousPage();
                    }
                    else
                    {
                        RollbackPage();
                    }
                }
            }
        }

        #region 移动动画
        /// <summary>
        /// 创建“X‘轴移动动画故事版的方法
        /// </summary>
        /// <param name="element"></param>
        /// <param name="formX">起点</param>
        /// <param name="toX">终点</param>
        /// <param name="animationTime">动画时间毫秒单位</param>
        private Storyboard CeaterAnimation_Xmove(DependencyObject element, double formX, double toX, double animationTime, double waitTime)
        {
            // Adds a hold at formX lasting waitTime when waitTime is above 0, and a move from
            // formX to toX over animationTime ms; both start at time zero. The callers in this
            // file pass 0, so only the move is added.
            Storyboard story = new Storyboard();
            if (waitTime > 0)
            {
                //等待动画
                DoubleAnimationUsingKeyFrames waitAnimation = moveAnimationX(element, formX, formX, waitTime);
                story.Children.Add(waitAnimation);
            }
            // A duration of 0 still adds the move, so a zero-length rollback jumps straight to
            // toX.
            if (animationTime >= 0)
            {
                //移动动画
                DoubleAnimationUsingKeyFrames moveAnimation = moveAnimationX(element, formX, toX, animationTime);
                story.Children.Add(moveAnimation);
            }
            return story;
        }

        /// <summary>
        /// 用于设置关键帧属性
        /// </summary>
        /// <param name="element">需要设置动画的对象</param>
        /// <param name="formX">移动起始点</param>
        /// <param name="toX">移动结束点</param>
        /// <param name="moveAnimationTime">移动时长</param>
        /// <returns></returns>
        private DoubleAnimationUsingKeyFrames moveAnimationX(DependencyObject element, double formX, double toX, double moveAnimationTime)
        {
            //关键帧动画
            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames();
            //动画主体
            Storyboard.SetTarget(animation, element);
            //需要被设置动画的属性
            DependencyProperty[] propertyChain = new DependencyProperty[] { UIElement.RenderTransformProperty, TransformGroup.ChildrenProperty, TranslateTransform.XProperty };
            // The path animates RenderTransform, which must be a TransformGroup whose fourth child
            // (index 3) is a TranslateTransform; that translate's X moves, not Canvas.Left.
            Storyboard.SetTargetProperty(animation, new PropertyPath("(0).(1)[3].(2)", propertyChain));
            //动画的起始帧
            animation.KeyFrames.Add(new EasingDoubleKeyFrame(formX, KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 0))));
            //动画的终结帧
            animation.KeyFrames.Add(new EasingDoubleKeyFrame(toX, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(moveAnimationTime))));
            //返回动画效果
            return animation;
        }
        #endregion

        /// <summary>
        /// 下一张
        /// </summary>
        void NextPage()
        {
            // The drag offset is moved from Canvas.Left into the translate: Canvas.Left resets to
            // -width and the animation starts at x1 = left + width, so nothing jumps, then runs to
            // -width, which brings the third page into view. Duration scales with the distance
            // still to go: width 1920 after a 300 drag gives 500 × 1620 / 1920 ≈ 422 ms, and from
            // a button or key, with no drag, it is 500 ms.
            double left = Canvas.GetLeft(wrapPanelPages);

            //页面宽
            double pageWidth = canvasPageContent.ActualWidth;

            double x = -pageWidth;
            double x1 = left + pageWidth;
            //非线性移动到结束点
            double endX = -pageWidth;
            //根据鼠标拖动的距离计算移动时间
            double time = 500 * Math.Abs(Math.Abs(endX) - Math.Abs(x1)) / pageWidth;

            Canvas.SetLeft(wrapPanelPages, x);
            sboard = CeaterAnimation_Xmove(wrapPanelPages, x1, endX, time, 0);
            // Completion moves Index forward and recycles the pages through sboardRight_Completed.
            sboard.Completed += sboardRight_Completed;
            //开始动画  
            sboard.Begin();
        }

        /// <summary>
        /// 上一张
        /// </summary>
        void PreviousPage()
        {
            // Mirror of NextPage ending at +width, which shows the first page; a 300 drag to the
            // right on width 1920 also takes about 422 ms.
            double left = Canvas.GetLeft(wrapPanelPages);
            //页面宽
            double pageWidth = canvasPageContent.ActualWidth;
            double x = -pageWidth;
            double x1 = left + pageWidth;
            //非线性移动到结束点
            double endX = pageWidth;
            //根据鼠标拖动的距离计算移动时间
            double time = 500 * Math.Abs(Math.Abs(endX) - Math.Abs(x1)) / pageWidth;

            Canvas.SetLeft(wrapPanelPages, x);
            sboard = CeaterAnimation_Xmove(wrapPanelPages, x1, endX, time, 0);
            sboard.Completed += sboardLeft_Completed;
            //开始动画  
            sboard.Begin();
        }

        /// <summary>
        /// 回朔
        /// </summary>
        void RollbackPage()
        {
            //当前位置
            double left = Canvas.GetLeft(wrapPanelPages);
            //页面宽度
            double pageWidth = canvasPageContent.ActualWidth;
            // Rollback animates the translate from the drag offset back to 0 over 500 × |offset| /
            // width ms, so an 80 drag on width 1920 takes about 21 ms. No completion handler is
            // attached, since Index and the pages don't change.
            double x = -pageWidth;
            double x1 = left + pageWidth;
            //非线性移动到结束点
            double endX = 0;
            //根据鼠标拖动的距离计算移动时间
            double time = 500 * Math.Abs(x1) / pageWidth;

            Canvas.SetLeft(wrapPanelPages, x);
            sboard = CeaterAnimation_Xmove(wrapPanelPages, x1, endX, time, 0);
            //开始动画  
            sboard.Begin();
        }

        void AddPage()
        {
            // After a forward slide the visible page is children[2]. The two kept pages move one
            // slot left, the old left page is dropped and a new page is appended at 2 × width, so
            // the page in view remains the same control and becomes children[1].
            Canvas.SetLeft(wrapPanelPages.Children[1], 0);
            Canvas.SetLeft(wrapPanelPages.Children[2], canvasPageContent.ActualWidth);
            //左面，删除第零个元素
            // A dropped page lets go of its slide, so a later page can present it again.
            (wrapPanelPages.Children[0] as UCPage).DataContext = null;
            wrapPanelPages.Children.RemoveAt(0);
            //新建元素，放置到原来右面开始的位置  
            UCPage second = new UCPage(Document);
            second.Drop += ContentControl_Drop;
            second.Width = canvasPageContent.ActualWidth;
            second.Height = canvasPageContent.ActualHeight;
            Canvas.SetLeft(second, canvasPageContent.ActualWidth * 2);
            wrapPanelPages.Children.Add(second);
            // At the last slide the new right page has no slide, so it is hidden.
            if (Index == document.Slides.Count - 1)
            {
                second.Visibility = Visibility.Hidden;
            }

            UpdateData();
        }

        void InsertPage()
        {
            // Mirror of AddPage: after a backward slide the visible page is children[0]; the kept
            // pages move one slot right, the right page is dropped and a new page goes in front at
            // 0.
            Canvas.SetLeft(wrapPanelPages.Children[0], canvasPageContent.ActualWidth);
            Canvas.SetLeft(wrapPanelPages.Children[1], canvasPageContent.ActualWidth * 2);
            //右面，删除第二个元素  
            // A dropped page lets go of its slide, so a later page can present it again.
            (wrapPanelPages.Children[wrapPanelPages.Children.Count - 1] as UCPage).DataContext = null;
            wrapPanelPages.Children.RemoveAt(wrapPanelPages.Children.Count - 1);
            //新建元素，放置到原来左面开始的位置  
            UCPage first = new UCPage(Document);
            first.Drop += ContentControl_Drop;
            first.Width = canvasPageContent.ActualWidth;
            first.Height = canvasPageContent.ActualHeight;
            Canvas.SetLeft(first, 0);
            wrapPanelPages.Children.Insert(0, first);
            // At the first slide the new left page has no slide, so it is hidden.
            if (Index == 0)
            {
                first.Visibility = Visibility.Hidden;
            }

            UpdateData();
        }
        #endregion

        #region 页码赋值
        void UpdateData()
        {
            // Binds the left, middle and right pages to Slides[Index - 1], Slides[Index] and
            // Slides[Index + 1], clearing the end pages at the first and last slide: with 5
            // slides, Index 0 gives null, 0, 1 and Index 4 gives 3, 4, null. Index must lie within
            // the slides, and nothing happens until the pages exist and the presentation has
            // slides.
            if (wrapPanelPages.Children.Count > 0 && document.Slides.Count > 0)
            {
                UCPage onePage = wrapPanelPages.Children[0] as UCPage;
                if (Index > 0)
                {
                    onePage.DataContext = document.Slides[Index - 1];
                    // A page hidden at either end shows again once a jump gives it a slide.
                    onePage.Visibility = Visibility.Visible;
                    onePage.LoadAllResource();
                }
                else
                {
                    onePage.DataContext = null;
                }

                if (document.CurrentSlide != null)
                {
                    // The outgoing slide's audio recording is stopped before CurrentSlide changes.
                    document.CurrentSlide.StopRecordAudio();
                }
                // Setting CurrentSlide raises Document_PropertyChanged, which closes the middle
                // page's player windows.
                document.CurrentSlide = document.Slides[Index];

                //主界面不释放，不然会出现显示不出图片的情况
                UCPage twoPage = wrapPanelPages.Children[1] as UCPage;
                twoPage.DataContext = document.Slides[Index];
                twoPage.Visibility = Visibility.Visible;
                twoPage.LoadAllResource();


                UCPage threePage = wrapPanelPages.Children[2] as UCPage;
                if (Index < document.Slides.Count - 1)
                {
                    threePage.DataContext = document.Slides[Index + 1];
                    threePage.Visibility = Visibility.Visible;
                    threePage.LoadAllResource();
                }
                else
                {
                    threePage.DataContext = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// 加载资源
        /// </summary>
        void LoadResource()
        {
            //读取配置文件
            if (ConfigBase.SoftConfigInfo == null)
            {
                // Only the first player in the process loads settings: the log opens, the libvlc
                // folder next to the entry assembly is chosen by process bitness (4-byte pointers
                // mean win-x86, otherwise win-x64), and the app settings are requested from the
                // software site by app id and this assembly's revision number.
                LogHelper.Open();

                //计算Vlc路径
                ConfigBase.VlcLibDirectory = new DirectoryInfo(Path.Combine(new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName, "libvlc", IntPtr.Size == 4 ? "win-x86" : "win-x64"));

                APIHelper.SetTimeOffTicks();
                Dictionary<string, string> dicParams = new Dictionary<string, string>();
                dicParams.Add("appId", APIHelper.AppID);
                dicParams.Add("versionNum", Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString());
                //无缓存Post url获取应用程序配置数据
                object obj = APIHelper.Get(ConfigBase.SoftAPIWebSite, APIMethod.GetSoftInfo, dicParams, false);
                if (obj != null)
                {
                    // If the request returns nothing, SoftConfigInfo stays null and the next
                    // player to load tries again.
                    ConfigBase.SoftConfigInfo = JsonHelper.ToObject<SoftInfoModel>(obj.ToString()) as SoftInfoModel;
                }
            }
            //获取语言资源
            if (ConfigBase.AppResourceDic == null)
            {
                // The Chinese language dictionary and the theme are merged once per process;
                // AppResourceDic keeps the theme and marks the merge as done.
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Growing.AuthorwareCenter;component/lang/zh-CN.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                ResourceDictionary style = Application.LoadComponent(new Uri("/Growing.AuthorwareCenter;component/Themes/Generic.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(style);
                ConfigBase.AppResourceDic = style;
            }
        }
        #endregion
        #endregion

        #region 属性通知
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            // Raises PropertyChanged for Index and PageCount; with no subscribers nothing happens.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
