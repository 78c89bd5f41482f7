/*
 * Code-behind for a panel with three list boxes: materials, scenes and folder files.
 * Double-clicking a material or scene opens a download window, and when it reports completion the
 * downloaded files are written into the shared Presentation document taken from the MainWindow
 * data context. Dragging a material or a file item starts a copy drag carrying a DragObjectModel,
 * and dragStartPoint and the selected-item fields hold that state between the down and move
 * events. Deleting items and double-clicking a file are not handled here; they are raised as
 * events for the owner to handle. Used materials and scenes are also recorded in a
 * most-recent-first cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using Growing.Authorware;
using Growing.Authorware.Core;
using Growing.Authorware.Helpers;
using Growing.Authorware.Models;

namespace Growing.AuthorwareCenter.Views
{
    public partial class UCPreselectionView : UserControl
    {

        /// <summary>
        /// Set only in the Loaded handler, so every double-click and download-completion path
        /// assumes Loaded has already run outside design mode.
        /// </summary>
        Growing.Authorware.Presentation document;

        /// <summary>
        /// Double-click and selection handlers are attached in code here. The item-level mouse and
        /// touch handlers further down are not attached in this constructor.
        /// </summary>
        public UCPreselectionView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UCPreselectionView_Loaded);
            lboxMaterial.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(lboxMaterial_MouseDoubleClick);
            lboxScene.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(LboxScene_MouseDoubleClick);
            lBoxFolders.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(lBoxFolders_MouseDoubleClick);

            lboxMaterial.SelectionChanged += new SelectionChangedEventHandler(LboxMaterial_SelectionChanged);
            lboxScene.SelectionChanged += new SelectionChangedEventHandler(LboxScene_SelectionChanged);
            lBoxFolders.SelectionChanged += new SelectionChangedEventHandler(LBoxFolders_SelectionChanged);
        }

        /// <summary>
        /// Together with the two handlers below, this keeps at most one of the three list boxes
        /// selected. When the other boxes are unselected, their own handlers run with a null
        /// SelectedItem and do nothing, so the handlers do not keep triggering each other.
        /// </summary>
        private void LBoxFolders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lBoxFolders.SelectedItem!=null)
            {
                lboxScene.UnselectAll();
                lboxMaterial.UnselectAll();
            }
        }

        private void LboxScene_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lboxScene.SelectedItem != null)
            {
                lBoxFolders.UnselectAll();
                lboxMaterial.UnselectAll();
            }
        }

        private void LboxMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lboxMaterial.SelectedItem != null)
            {
                lboxScene.UnselectAll();
                lBoxFolders.UnselectAll();
            }
        }

        /// <summary>
        /// The document can only be read once the control is loaded, because DataContext is not
        /// available earlier.
        /// </summary>
        private void UCPreselectionView_Loaded(object sender, RoutedEventArgs e)
        {
            // The designer does not supply a MainWindow data context, so the lookup is skipped in
            // design mode.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Requires DataContext to be the MainWindow. If it is not, the as cast yields null
                // and reading Document throws.
                document = (this.DataContext as MainWindow).Document;
            }
        }
        /// <summary>
        /// The mouse is captured around the work so that the click sequence stays with this control
        /// while the download window is created.
        /// </summary>
        private void lboxMaterial_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.CaptureMouse();
            if (lboxMaterial.SelectedItem != null && document.CurrentSlide != null)
            {
                MaterialListModel item = lboxMaterial.SelectedItem as MaterialListModel;
                // The new Guid identifies the inserted copy in the document, and item.Id is passed
                // on as the server id of the material.
                string id = Guid.NewGuid().ToString();
                this.LoadMaterial(id, item.Id, item.MaterialName, item.MaterialPath);
                // The material is recorded as recently used as soon as the download window opens,
                // whether or not the download later succeeds.
                InsertRecentlyMaterial(item);
            }
            this.ReleaseMouseCapture();
        }
        /// <summary>
        /// Completion handler for the single-file window opened by LoadMaterial. Only files[0] is
        /// used, and it is inserted with the id, server id and both paths set there.
        /// </summary>
        private void FileDownloadWindow_DownloadComplated(object sender, List<FileDownloadModel> files)
        {
            document.InsertMaterial(files[0].Id, files[0].ServerId, files[0].LocalFilePath, files[0].ServerFilePath);
            OnCoursewareChanged();
        }

        /// <summary>
        /// Builds one download list in which the scene comes first, followed by any scene materials
        /// the user picks. All of them are then fetched in a single non-modal download window.
        /// </summary>
        private void LboxScene_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This local variable hides the lboxScene field and refers to whichever ListBox raised
            // the event.
            var lboxScene = sender as ListBox;
            this.CaptureMouse();
            if (lboxScene.SelectedItem != null && document.CurrentSlide != null)
            {
                SceneListModel scene = lboxScene.SelectedItem as SceneListModel;
                string serverFilePath = scene.ScenePath;
                string name = Path.GetFileName(scene.ScenePath);
                // The cache file name comes from the server path. For example, a ScenePath ending
                // in x.jpg is cached at CacheRootDirectory\Scenes\x.jpg, so two scenes with the
                // same file name share one cache path.
                string localFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Scenes", name);
                FileDownloadModel sceneModel = new FileDownloadModel() { Id = scene.Id, Name = scene.SceneName, LocalFilePath = localFilePath, ServerFilePath = serverFilePath,DownloadType = DownloadTypes.课件背景 };
                List<FileDownloadModel> fileList = new List<FileDownloadModel>();
                fileList.Add(sceneModel);
                // The material picker appears only when the scene reports materials. If it is
                // cancelled or nothing is chosen, materialList stays empty and only the scene is
                // downloaded.
                if (scene.MaterialCount > 0)
                {
                    List<SceneMaterialModel> materialList = new List<SceneMaterialModel>();
                    SceneMaterialWindow window = new SceneMaterialWindow(scene);
                    window.Owner = Window.GetWindow(this);
                    // ShowDialog is modal, so the selected materials are known before the download
                    // list is finished.
                    if (window.ShowDialog().Value)
                    {
                        materialList = window.GetSelectedMaterials();
                    }
                    if (materialList.Count > 0)
                    {
                        foreach (SceneMaterialModel item in materialList)
                        {
                            serverFilePath = item.Material.MaterialPath;
                            name = Path.GetFileName(item.Material.MaterialPath);
                            localFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Materials", name);
                            // Each material entry gets DownloadType 素材, and the completion handler
                            // uses that type to tell materials apart from the scene entry.
                            FileDownloadModel model = new FileDownloadModel() { Id = item.Id, ServerId = item.Material.Id, Name = item.Material.MaterialName, LocalFilePath = localFilePath, ServerFilePath = serverFilePath, DownloadType = DownloadTypes.素材 };
                            fileList.Add(model);
                        }
                    }
                }
                // The scene is recorded as recent before its download runs.
                InsertRecentlyScene(scene);
                FileDownloadWindow window1 = new FileDownloadWindow(fileList);
                window1.DownloadComplated += new FileDownloadWindow.DownloadComplatedHandler(FileDownloadWindow_DownloadComplated1);
                window1.Owner = Window.GetWindow(this);
                window1.Show();
            }
            this.ReleaseMouseCapture();
        }
        /// <summary>
        /// Completion handler for the scene download. The scene entry sets the slide background,
        /// and the materials that downloaded without error are inserted after the document is
        /// cleared.
        /// </summary>
        private void FileDownloadWindow_DownloadComplated1(object sender, List<FileDownloadModel> files)
        {
            // The scene entry is found by its DownloadType 课件背景 rather than by its position in the
            // list.
            FileDownloadModel scene = files.FirstOrDefault(p => p.DownloadType == DownloadTypes.课件背景);
            if (scene != null)
            {
                // The local path comes from the found entry, but the server path is read from
                // files[0]. The two match only when the list comes back in the order it was built,
                // with the scene first.
                BrushModel model = new BrushModel(scene.Id, scene.LocalFilePath, files[0].ServerFilePath, SourceTypes.本地文件);
                model.IsScene = true;
                document.SetSlideBackground(model);
            }
            // Entries flagged IsError are dropped, so failed materials are never inserted.
            List<FileDownloadModel> materials = files.Where(p => p.DownloadType == DownloadTypes.素材 && !p.IsError).ToList();
            if (materials.Count > 0)
            {
                // Clear is called only when at least one material will be inserted. A scene with
                // no successful materials changes only the background.
                document.Clear();
                foreach (FileDownloadModel m in materials)
                {
                    document.InsertMaterial(m.Id, m.ServerId, m.LocalFilePath, m.ServerFilePath);
                }
            }
            OnCoursewareChanged();
        }
        /// <summary>
        /// Drag state shared by the material and folder item handlers. A non-null point means a
        /// press has happened and a drag may start on the next move.
        /// </summary>
        Nullable<Point> dragStartPoint=null;
        MaterialListModel selectedMateial;//选中的素材
        FileSystemObjectModel selectedFile;//选中的文件
        /// <summary>
        /// A drag starts on the first move while the left button is down, with no minimum distance.
        /// When the button is up, the drag state is cleared so that a later hover cannot start a
        /// drag.
        /// </summary>
        private void lBoxMaterialItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                dragStartPoint = null;
                selectedMateial = null;
            }

            if (dragStartPoint.HasValue)
            {
                if (selectedMateial != null)
                {
                    DragObjectModel model = new DragObjectModel();
                    model.Id = Guid.NewGuid().ToString();
                    model.ServerId = selectedMateial.Id;
                    model.FilePath = selectedMateial.MaterialPath;
                    // Material drags are always sent as type 缩略图 with ResourceType 图片, whatever
                    // the material's file is.
                    model.Type = DragObjectType.缩略图;
                    model.ResourceType = ResourceTypes.图片;
                    model.DragObject = selectedMateial;
                    // DoDragDrop blocks until the drop ends. Setting Handled stops the move from
                    // going on to parent elements.
                    DragDrop.DoDragDrop(this, model, DragDropEffects.Copy);
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Records where the press happened and which material it was on. The material is taken
        /// from the item's DataContext, so this expects to be attached to ListBoxItem elements.
        /// </summary>
        private void lBoxMaterialItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            dragStartPoint = e.GetPosition(this);
            if (sender is ListBoxItem)
            {
                MaterialListModel item = (sender as ListBoxItem).DataContext as MaterialListModel;
                selectedMateial = item;
            }
        }
        /// <summary>
        /// Touch counterpart of the mouse-down handler. Capturing the touch device on this control
        /// keeps later touch moves coming here even if the finger leaves the item.
        /// </summary>
        private void lBoxMaterialItem_TouchDown(object sender, TouchEventArgs e)
        {
            this.CaptureTouch(e.TouchDevice);
            TouchPoint point = e.GetTouchPoint(this);
            dragStartPoint = point.Position;
            if (sender is ListBoxItem)
            {
                MaterialListModel item = (sender as ListBoxItem).DataContext as MaterialListModel;
                selectedMateial = item;
            }
        }

        /// <summary>
        /// Unlike the mouse version, this has no pressed-button check, so any touch move after a
        /// touch-down with a material set starts the drag.
        /// </summary>
        private void lBoxMaterialItem_TouchMove(object sender, TouchEventArgs e)
        {
            if (dragStartPoint.HasValue)
            {
                if (selectedMateial != null)
                {
                    DragObjectModel model = new DragObjectModel();
                    model.Id = Guid.NewGuid().ToString();
                    model.ServerId = selectedMateial.Id;
                    model.FilePath = selectedMateial.MaterialPath;
                    model.Type = DragObjectType.缩略图;
                    model.ResourceType = ResourceTypes.图片;
                    model.DragObject = selectedMateial;
                    DragDrop.DoDragDrop(this, model, DragDropEffects.Copy);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Releases only the touch capture. dragStartPoint and selectedMateial are left as they are
        /// here.
        /// </summary>
        private void lBoxMaterialItem_TouchUp(object sender, TouchEventArgs e)
        {
            this.ReleaseTouchCapture(e.TouchDevice);
        }

        /// <summary>
        /// Only entries of type File raise DoubleClick. Double-clicking a folder entry does nothing
        /// in this handler.
        /// </summary>
        private void lBoxFolders_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.CaptureMouse();
            if (lBoxFolders.SelectedItem != null)
            {
                FileSystemObjectModel file = lBoxFolders.SelectedItem as FileSystemObjectModel;
                if (file.Type == FileSystemObjectType.File)
                {
                    OnDoubleClick(file);
                }
            }
            this.ReleaseMouseCapture();
        }
        /// <summary>
        /// Same drag pattern as the material list, but the payload uses the file's local Path,
        /// DragObjectType 列表 and no Id or ServerId.
        /// </summary>
        private void lBoxFolders_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                dragStartPoint = null;
                selectedFile = null;
            }

            if (dragStartPoint.HasValue)
            {
                // The Type check is repeated here even though the down handlers only store File
                // entries, because selectedFile may still hold an earlier value.
                if (selectedFile != null && selectedFile.Type == FileSystemObjectType.File)
                {
                    DragObjectModel model = new DragObjectModel();
                    model.FilePath = selectedFile.Path;
                    model.Type = DragObjectType.列表;
                    model.DragObject = selectedFile;
                    // Maps the file kind to a ResourceType. Any FileType not listed leaves
                    // ResourceType at the default of the model.
                    switch (selectedFile.FileType)
                    {
                        case FileObjectType.Picture:
                            model.ResourceType = ResourceTypes.图片;
                            break;
                        case FileObjectType.Video:
                            model.ResourceType = ResourceTypes.视频;
                            break;
                        case FileObjectType.Flash:
                            model.ResourceType = ResourceTypes.Flash;
                            break;
                        case FileObjectType.Music:
                            model.ResourceType = ResourceTypes.音频;
                            break;
                    }
                    DragDrop.DoDragDrop(this, model, DragDropEffects.Copy);
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// A press on a folder entry updates dragStartPoint but leaves selectedFile unchanged, so
        /// an earlier file could still be dragged.
        /// </summary>
        private void lBoxFolders_MouseDown(object sender, MouseButtonEventArgs e)
        {
            dragStartPoint = e.GetPosition(this);
            if (sender is ListBoxItem)
            {
                FileSystemObjectModel file = (sender as ListBoxItem).DataContext as FileSystemObjectModel;
                if (file.Type == FileSystemObjectType.File)
                {
                    selectedFile = file;
                }
            }
        }
        /// <summary>
        /// Touch version of the folder press. The touch is captured so that moves keep reaching
        /// this control.
        /// </summary>
        private void lBoxFolders_TouchDown(object sender, TouchEventArgs e)
        {
            this.CaptureTouch(e.TouchDevice);
            TouchPoint point = e.GetTouchPoint(this);
            dragStartPoint = point.Position;
            if (sender is ListBoxItem)
            {
                FileSystemObjectModel file = (sender as ListBoxItem).DataContext as FileSystemObjectModel;
                if (file.Type == FileSystemObjectType.File)
                {
                    selectedFile = file;
                }
            }
        }

        /// <summary>
        /// As with materials, touch moves do not check any button state before starting the drag.
        /// </summary>
        private void lBoxFolders_TouchMove(object sender, TouchEventArgs e)
        {
            if (dragStartPoint.HasValue)
            {
                if (selectedFile != null && selectedFile.Type == FileSystemObjectType.File)
                {
                    DragObjectModel model = new DragObjectModel();
                    model.FilePath = selectedFile.Path;
                    model.Type = DragObjectType.列表;
                    model.DragObject = selectedFile;
                    switch (selectedFile.FileType)
                    {
                        case FileObjectType.Picture:
                            model.ResourceType = ResourceTypes.图片;
                            break;
                        case FileObjectType.Video:
                            model.ResourceType = ResourceTypes.视频;
                            break;
                        case FileObjectType.Flash:
                            model.ResourceType = ResourceTypes.Flash;
                            break;
                        case FileObjectType.Music:
                            model.ResourceType = ResourceTypes.音频;
                            break;
                    }
                    DragDrop.DoDragDrop(this, model, DragDropEffects.Copy);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Ends the touch capture taken in lBoxFolders_TouchDown.
        /// </summary>
        private void lBoxFolders_TouchUp(object sender, TouchEventArgs e)
        {
            this.ReleaseTouchCapture(e.TouchDevice);
        }

        /// <summary>
        /// The scene to delete travels in the button's Tag, and removing it is left to the
        /// DeletePreselectionScene subscriber.
        /// </summary>
        private void btnDeleteScene_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SceneListModel scene = (sender as GrowingButton).Tag as SceneListModel;
            OnDeletePreselectionScene(scene);
        }

        /// <summary>
        /// Same pattern for materials: the Tag carries the MaterialListModel, and deletion is left
        /// to the subscriber.
        /// </summary>
        private void btnDeleteMaterial_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MaterialListModel material = (sender as GrowingButton).Tag as MaterialListModel;
            OnDeletePreselectionMaterial(material);
        }

        /// <summary>
        /// Same pattern for folder files, which are passed to DeletePreselectionFile.
        /// </summary>
        private void btnDeleteFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            FileSystemObjectModel file = (sender as GrowingButton).Tag as FileSystemObjectModel;
            OnDeletePreselectionFile(file);
        }

        //打开素材
        private void LoadMaterial(string id,string serverId, string name, string filePath)
        {
            // The server path is used as given. The local cache path is built from its file name
            // under CacheRootDirectory\Materials.
            string serverFilePath = filePath;
            string objectName = System.IO.Path.GetFileName(filePath);
            string localFilePath = System.IO.Path.Combine(ConfigBase.CacheRootDirectory, "Materials", objectName);
            // DownloadType is not set here, and the completion handler does not look at it because
            // it only reads files[0].
            FileDownloadModel model = new FileDownloadModel() { Id = id, ServerId = serverId, Name = name, LocalFilePath = localFilePath, ServerFilePath = serverFilePath };
            // The window is non-modal, so this method returns before the download finishes. The
            // document changes only when DownloadComplated fires.
            FileDownloadWindow window = new FileDownloadWindow(model);
            window.DownloadComplated += new FileDownloadWindow.DownloadComplatedHandler(FileDownloadWindow_DownloadComplated);
            window.Owner = Window.GetWindow(this);
            window.Show();
        }
        /// <summary>
        /// 记录最近使用素材
        /// </summary>
        /// <param name="model"></param>
        private void InsertRecentlyMaterial(MaterialListModel model)
        {
            // Keeps a most-recent-first list without duplicates under the Recently cache folder,
            // using the key Materials.
            string path = Path.Combine(ConfigBase.CacheRootDirectory, "Recently");
            List<MaterialListModel> list = JsonHelper.ToObject<List<MaterialListModel>>(DataCache.ReadCacheData(path, "Materials")) as List<MaterialListModel>;
            if (list != null)
            {
                // Duplicates are matched by Id. For example, with [A, B, C] stored, recording B
                // gives [B, A, C]. The list is never trimmed, so it grows with each new Id.
                MaterialListModel m = list.FirstOrDefault(s => s.Id == model.Id);
                if (m != null)
                {
                    list.Remove(m);
                }
            }
            else
            {
                // A new list is started when the cache yields no list.
                list = new List<MaterialListModel>();
            }
            list.Insert(0, model);
            // The whole list is serialized and written back each time.
            DataCache.SaveCacheData(path, "Materials", JsonHelper.ToJson(list));
        }
        /// <summary>
        /// 记录最近使用场景
        /// </summary>
        /// <param name="model"></param>
        private void InsertRecentlyScene(SceneListModel model)
        {
            // Same most-recent-first bookkeeping as for materials, stored under the key Scenes.
            string path = Path.Combine(ConfigBase.CacheRootDirectory, "Recently");
            List<SceneListModel> list = JsonHelper.ToObject<List<SceneListModel>>(DataCache.ReadCacheData(path, "Scenes")) as List<SceneListModel>;
            if (list != null)
            {
                SceneListModel m = list.FirstOrDefault(s => s.Id == model.Id);
                if (m != null)
                {
                    list.Remove(m);
                }
            }
            else
            {
                list = new List<SceneListModel>();
            }
            // Puts the scene at the front after any older entry with the same Id has been removed.
            list.Insert(0, model);
            DataCache.SaveCacheData(path, "Scenes", JsonHelper.ToJson(list));
        }

        //课件发生了更改事件
        public event CoursewareChangedHandler CoursewareChanged;
        /// <summary>
        /// Signature of the change notification, which carries only the sender.
        /// </summary>
        public delegate void CoursewareChangedHandler(object sender);
        /// <summary>
        /// Raised after the document is changed by a completed download. Nothing happens when there
        /// are no subscribers.
        /// </summary>
        public void OnCoursewareChanged()
        {
            if (CoursewareChanged != null)
            {
                CoursewareChanged(this);
            }
        }

        //删除预选素材事件
        public event DeletePreselectionMaterialHandler DeletePreselectionMaterial;
        /// <summary>
        /// Signature of the material-deletion event, which passes the control and the material from
        /// the button's Tag.
        /// </summary>
        public delegate void DeletePreselectionMaterialHandler(object sender, MaterialListModel material);
        /// <summary>
        /// Raises DeletePreselectionMaterial with this control as the sender. Nothing happens when
        /// there are no subscribers.
        /// </summary>
        public void OnDeletePreselectionMaterial(MaterialListModel material)
        {
            if (DeletePreselectionMaterial != null)
            {
                DeletePreselectionMaterial(this, material);
            }
        }

        //删除预选场景事件
        public event DeletePreselectionSceneHandler DeletePreselectionScene;
        public delegate void DeletePreselectionSceneHandler(object sender, SceneListModel scene);
        /// <summary>
        /// Raises DeletePreselectionScene when it has subscribers, passing the scene unchanged.
        /// </summary>
        public void OnDeletePreselectionScene(SceneListModel scene)
        {
            if (DeletePreselectionScene != null)
            {
                DeletePreselectionScene(this, scene);
            }
        }

        //删除单个文件事件
        public event DeletePreselectionFileHandler DeletePreselectionFile;
        public delegate void DeletePreselectionFileHandler(object sender, FileSystemObjectModel file);
        /// <summary>
        /// Raises DeletePreselectionFile when it has subscribers, passing the file unchanged.
        /// </summary>
        public void OnDeletePreselectionFile(FileSystemObjectModel file)
        {
            if (DeletePreselectionFile != null)
            {
                DeletePreselectionFile(this, file);
            }
        }

        //双击文件夹列表事件
        public event DoubleClickHandler DoubleClick;
        /// <summary>
        /// Unlike the other events, this delegate has no sender parameter, so subscribers get only
        /// the file.
        /// </summary>
        public delegate void DoubleClickHandler(FileSystemObjectModel file);
        /// <summary>
        /// Called only for File entries from lBoxFolders_MouseDoubleClick. Nothing happens when
        /// there are no subscribers.
        /// </summary>
        public void OnDoubleClick(FileSystemObjectModel file)
        {
            if (DoubleClick != null)
            {
                DoubleClick(file);
            }
        }
    }
}
