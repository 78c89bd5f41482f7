/*
 * A local file browser: the tree lists the desktop, video, picture and music folders plus fixed
 * and removable drives, and the list shows the children of the chosen folder. Each folder opened
 * from the tree or the list is pushed onto folderStack, and Back pops the current folder and shows
 * the new top. A folder's children load on a background thread through its model, after which
 * files named in the document's preselection cache are marked as selected. File items can be
 * dragged out by mouse or touch as resource DragObjectModels, double-clicked to raise DoubleClick,
 * or toggled to raise the preselection events. Document must be set before any folder is selected,
 * since loading reads Document.ID.
 */
using Growing.Authorware;
using Growing.AuthorwareCenter.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using Growing.AuthorwareCenter.ViewModels;
using System.Threading;
using System.Windows.Threading;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// FileSystemView.xaml 的交互逻辑
    /// </summary>
    public partial class FileSystemView : UserControl
    {
        /// <summary>
        /// 当前拖动的位置
        /// </summary>
        private Point? dragStartPoint = null;

        /// <summary>
        /// 当前选中的文件
        /// </summary>
        private FileSystemObjectModel selectedFile = null;

        /// <summary>
        /// 当前课件对象
        /// </summary>
        public Presentation Document;

        /// <summary>
        /// 视图模型
        /// </summary>
        private FileSystemViewModel vm = new FileSystemViewModel();

        /// <summary>
        /// 已打开的文件夹
        /// </summary>
        private Stack<FileSystemObjectModel> folderStack = new Stack<FileSystemObjectModel>();

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public FileSystemView()
        {
            InitializeComponent();
            // The XAML bindings read Folders and SelectedFolder from this view model.
            this.DataContext = vm;
            lBoxFolders.MouseDoubleClick += new MouseButtonEventHandler(lBoxFolders_MouseDoubleClick);
            btnBack.Click += new RoutedEventHandler(btnBack_Click);
        }

        #endregion

        #region 事件

        /// <summary>
        /// 返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Pop removes the folder being shown and Peek reads the one below without removing it;
            // with [Desktop, A, B], Back shows A and leaves [Desktop, A]. SelectedItemChanged
            // enables Back only when the stack holds more than one entry, so Peek always finds
            // one.
            var current = folderStack.Pop(); //自己
            current = folderStack.Peek(); //父节点
            SelectedItemChanged(current);
        }

        /// <summary>
        /// A drag starts on the first move with the left button held after a MouseDown on a file
        /// item; no distance threshold is applied, so dragStartPoint only serves as a non-null
        /// flag.
        /// </summary>
        private void lBoxFolders_MouseMove(object sender, MouseEventArgs e)
        {
            // 不是拖动状态时重置
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                // Releasing the button clears the state, so a later move without a press on a file
                // cannot start a drag.
                dragStartPoint = null;
                selectedFile = null;
            }

            //是否拖动
            if (dragStartPoint != null && selectedFile != null && selectedFile.Type == FileSystemObjectType.File)
            {
                Authorware.Models.DragObjectModel model = new Authorware.Models.DragObjectModel();
                model.FilePath = selectedFile.Path;
                model.Type = Authorware.Core.DragObjectType.Resource;
                model.DragObject = selectedFile;

                // Picture, video, Flash and music map to resource types; any other file kind
                // leaves ResourceType at its default.
                switch (selectedFile.FileType)
                {
                    case FileObjectType.Picture:
                        model.ResourceType = Authorware.Core.ResourceTypes.Image;
                        break;
                    case FileObjectType.Video:
                        model.ResourceType = Authorware.Core.ResourceTypes.Video;
                        break;
                    case FileObjectType.Flash:
                        model.ResourceType = Authorware.Core.ResourceTypes.Flash;
                        break;
                    case FileObjectType.Music:
                        model.ResourceType = Authorware.Core.ResourceTypes.Music;
                        break;
                }
                // DoDragDrop blocks until the drop ends and offers only the Copy effect.
                DragDrop.DoDragDrop(this, model, DragDropEffects.Copy);
                e.Handled = true;
            }
        }

        private void lBoxFolders_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The start point is recorded for any item, but selectedFile is set only for files, so
            // pressing on a folder or drive never starts a drag.
            dragStartPoint = e.GetPosition(this);
            if (sender is ListBoxItem)
            {
                // Each ListBoxItem's DataContext is the model it displays.
                FileSystemObjectModel model = (sender as ListBoxItem).DataContext as FileSystemObjectModel;
                if (model.Type == FileSystemObjectType.File)
                {
                    this.selectedFile = model;
                }
            }
        }

        private void lBoxItem_TouchDown(object sender, TouchEventArgs e)
        {
            // Touch is captured on the item itself so its TouchMove and TouchUp handlers still
            // run after the finger leaves it.
            ((UIElement)sender).CaptureTouch(e.TouchDevice);
            // The touch position is taken relative to this view, the same reference the mouse path
            // uses.
            TouchPoint point = e.GetTouchPoint(this);
            dragStartPoint = point.Position;
            if (sender is ListBoxItem)
            {
                FileSystemObjectModel model = (sender as ListBoxItem).DataContext as FileSystemObjectModel;
                if (model.Type == FileSystemObjectType.File)
                {
                    this.selectedFile = model;
                }
            }
        }

        /// <summary>
        /// Unlike the mouse path, nothing here checks a pressed state; the drag state is cleared
        /// only in TouchUp.
        /// </summary>
        private void lBoxItem_TouchMove(object sender, TouchEventArgs e)
        {
            //是否拖动
            if (dragStartPoint != null && selectedFile != null && selectedFile.Type == FileSystemObjectType.File)
            {
                Authorware.Models.DragObjectModel model = new Authorware.Models.DragObjectModel();
                model.FilePath = selectedFile.Path;
                model.Type = Authorware.Core.DragObjectType.Resource;
                model.DragObject = selectedFile;

                switch (selectedFile.FileType)
                {
                    case FileObjectType.Picture:
                        model.ResourceType = Authorware.Core.ResourceTypes.Image;
                        break;
                    case FileObjectType.Video:
                        model.ResourceType = Authorware.Core.ResourceTypes.Video;
                        break;
                    case FileObjectType.Flash:
                        model.ResourceType = Authorware.Core.ResourceTypes.Flash;
                        break;
                    case FileObjectType.Music:
                        model.ResourceType = Authorware.Core.ResourceTypes.Music;
                        break;
                }
                DragDrop.DoDragDrop(this, model, DragDropEffects.Copy);
                e.Handled = true;
            }
        }

        private void lBoxItem_TouchUp(object sender, TouchEventArgs e)
        {
            ((UIElement)sender).ReleaseTouchCapture(e.TouchDevice);
            // Clearing both fields stops later touch moves from starting another drag.
            dragStartPoint = null;
            selectedFile = null;
        }

        /// <summary>
        /// 选中节点更换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvwFolder_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Every tree selection is pushed, so Back returns to the previously shown folder
            // rather than to the parent node in the tree.
            FileSystemObjectModel model = e.NewValue as FileSystemObjectModel;
            folderStack.Push(model);
            SelectedItemChanged(model);
        }

        /// <summary>
        /// 双击文件夹中的文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lBoxFolders_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.CaptureMouse();
            if (lBoxFolders.SelectedItem != null)
            {
                FileSystemObjectModel model = lBoxFolders.SelectedItem as FileSystemObjectModel;
                // Drives and folders open in place and are pushed like tree selections; files
                // raise DoubleClick instead.
                if (model.Type == FileSystemObjectType.Drive || model.Type == FileSystemObjectType.Folder)
                {
                    folderStack.Push(model);
                    SelectedItemChanged(model);
                }
                else
                {
                    OnDoubleClick(model);
                }
            }
            this.ReleaseMouseCapture();
        }

        /// <summary>
        /// 预选文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelected_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Controls.GrowingToggleButton;
            // The toggle's Tag carries the file model, and the checked state after the click
            // decides whether the file is added to or removed from the preselection.
            var model = btn.Tag as FileSystemObjectModel;
            if (btn.IsChecked.Value)
            {
                OnPreselectionFile(model);
            }
            else
            {
                OnDeletePreselectionFile(model);
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 移除已经预选的文件,组件移除预选时触发
        /// </summary>
        /// <param name="model"></param>
        public void RemovePreselection(FileSystemObjectModel model)
        {
            // Only the folder now shown is searched, by Path; if the file lives elsewhere its mark
            // is refreshed from the cache when that folder next loads.
            if (vm.SelectedFolder.Children != null)
            {
                var file = vm.SelectedFolder.Children.FirstOrDefault(p => p.Path == model.Path);
                if (file != null)
                {
                    file.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// 遍历对象
        /// </summary>
        public void GetSystemDrives()
        {
            // The special folders are added before the drives, so vm.Folders[0] is the desktop and
            // is shown first.
            FileSystemObjectModel desktop = new FileSystemObjectModel("桌面", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), FileSystemObjectType.Folder, this.Dispatcher);
            FileSystemObjectModel video = new FileSystemObjectModel("我的视频", Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), FileSystemObjectType.Folder, this.Dispatcher);
            FileSystemObjectModel picture = new FileSystemObjectModel("我的图片", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), FileSystemObjectType.Folder, this.Dispatcher);
            FileSystemObjectModel music = new FileSystemObjectModel("我的音乐", Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), FileSystemObjectType.Folder, this.Dispatcher);

            vm.Folders.Add(desktop);
            vm.Folders.Add(video);
            vm.Folders.Add(picture);
            vm.Folders.Add(music);
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo d in drives)
            {
                // Only fixed and removable drives are listed; network, optical and other drive
                // types are skipped.
                if (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable)
                {
                    FileSystemObjectModel drive = new FileSystemObjectModel(d.Name, d.RootDirectory.FullName, FileSystemObjectType.Drive, this.Dispatcher);
                    vm.Folders.Add(drive);
                }
            }

            // The initial push leaves one entry on the stack, so Back starts disabled.
            this.folderStack.Push(vm.Folders[0]);
            SelectedItemChanged(vm.Folders[0]);
        }

        /// <summary>
        /// 选中节点处理方法
        /// </summary>
        /// <param name="model"></param>
        private void SelectedItemChanged(FileSystemObjectModel model)
        {
            vm.SelectedFolder = model;
            // Back is enabled only when a folder lies below the current one on the stack.
            if (folderStack.Count > 1)
            {
                btnBack.IsEnabled = true;
            }
            else
            {
                btnBack.IsEnabled = false;
            }
            // The overlay callbacks are attached each time a folder is shown, so the folder model
            // being shown can toggle this view's overlay while it loads.
            vm.SelectedFolder.ShowProcessInfoWin = () => { bdLayer.Visibility = Visibility.Visible; };
            vm.SelectedFolder.HideProcessInfoWin = () => { bdLayer.Visibility = Visibility.Collapsed; };

            // Loading runs on a background thread so the UI stays responsive; IsBackground lets
            // the process exit without waiting for it.
            new Thread(new ThreadStart(() =>
                {
                    // The thread reads vm.SelectedFolder when it runs, not the model passed in, so
                    // a quicker later selection makes it load that newer folder.
                    vm.SelectedFolder.InitializeChildren();
                    // The preselection list is read from the cache entry named by the document ID
                    // under CacheRootDirectory\PreselectionFiles.
                    List<FileSystemObjectModel> files = JsonHelper.ToObject<List<FileSystemObjectModel>>(DataCache.ReadCacheData(System.IO.Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionFiles"), Document.ID.ToString()));
                    //遍历显示已预选的文件
                    if (vm.SelectedFolder.Children != null && files != null)
                    {
                        foreach (var item in vm.SelectedFolder.Children)
                        {
                            // Files are matched by Path, and the count is used only as an
                            // existence test, rescanning the cached list for each child.
                            if (files.Count(s => s.Path == item.Path) > 0)
                            {
                                item.IsSelected = true;
                            }
                        }
                    }
                }))
            { IsBackground = true }.Start();
        }

        #endregion

        #region 双击文件委托

        /// <summary>
        /// 双击文件委托
        /// </summary>
        /// <param name="file"></param>
        public delegate void DoubleClickHandler(FileSystemObjectModel file);

        /// <summary>
        /// 双击文件事件
        /// </summary>
        public event DoubleClickHandler DoubleClick;

        /// <summary>
        /// 双击文件
        /// </summary>
        /// <param name="file"></param>
        public void OnDoubleClick(FileSystemObjectModel file)
        {
            // The event carries only the file model, with no sender.
            if (DoubleClick != null)
                DoubleClick(file);
        }

        #endregion

        #region  预选文件委托

        /// <summary>
        /// 预选文件委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="file"></param>
        public delegate void PreselectionFileHandler(object sender, FileSystemObjectModel file);

        /// <summary>
        /// 预选文件事件
        /// </summary>        
        public event PreselectionFileHandler PreselectionFile;

        /// <summary>
        /// 预选文件
        /// </summary>
        /// <param name="file"></param>
        public void OnPreselectionFile(FileSystemObjectModel file)
        {
            // Subscribers receive this view as sender along with the file to preselect.
            if (PreselectionFile != null)
                PreselectionFile(this, file);
        }

        #endregion

        #region 删除预选文件委托

        /// <summary>
        /// 删除预选文件委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="file"></param>
        public delegate void DeletePreselectionFileHandler(object sender, FileSystemObjectModel file);

        /// <summary>
        /// 删除预选文件事件
        /// </summary>
        public event DeletePreselectionFileHandler DeletePreselectionFile;

        /// <summary>
        /// 删除预选文件
        /// </summary>
        /// <param name="file"></param>
        public void OnDeletePreselectionFile(FileSystemObjectModel file)
        {
            // Raised when a file's toggle is unchecked, with this view as sender.
            if (DeletePreselectionFile != null)
                DeletePreselectionFile(this, file);
        }

        #endregion

    }
}
