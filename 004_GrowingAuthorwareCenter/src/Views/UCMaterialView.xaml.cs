/*
 * Runs the editor's material library. LoadMaterialTypeList fills materialList and the type box on
 * a background task: it binds the API cache first, then the server data, and Bind skips a list
 * whose server JSON matches the cache. The type box, the search button and the feedback button
 * filter or report on materialList, and scene materials are always left out. Double-click
 * downloads a material through FileDownloadWindow and inserts it into the current slide of the
 * Presentation taken from DataContext. Mouse and touch handlers start a drag that carries a
 * DragObjectModel instead. Preselection changes are raised as events, and RemovePreselection takes
 * them back from outside.
 */
using Growing.Authorware;
using Growing.Authorware.Core;
using Growing.Authorware.Models;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// The editor's material library: materials by type or by name, feedback when nothing is
    /// found, a preselect toggle per material, insert by double-click or by dragging onto the page.
    /// Shaped like UCSceneView and the player's material panel.
    /// </summary>
    public partial class UCMaterialView : UserControl
    {
        public UCMaterialView()
        {
            InitializeComponent();
            this.Loaded += UCMaterialView_Loaded;
            cBoxType.SelectionChanged += cBoxType_SelectionChanged;
            btnSearch.Click += btnSearch_Click;
            btnFeedback.Click += btnFeedback_Click;
            lboxMaterial.MouseDoubleClick += lboxMaterial_MouseDoubleClick;
        }

        #region 成员变量
        /// <summary>
        /// Taken from DataContext on Loaded. Until then, and in design mode, it is null, and the
        /// insert and preselection-marking code does nothing.
        /// </summary>
        private Presentation document;
        /// <summary>
        /// Holds the full list from the last bind, across all types. The type filter and the search
        /// both work on it.
        /// </summary>
        private List<MaterialListModel> materialList = new List<MaterialListModel>();
        /// <summary>
        /// Set only after the server load binds, so a failed load runs again on the next call.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Where a press on an item began; selectedFile is the item pressed. Both are cleared when
        /// a drag starts or the press ends.
        /// </summary>
        private Point? dragStartPoint;
        private MaterialListModel selectedFile;
        #endregion

        #region 事件
        public delegate void CoursewareChangedHandler(object sender);
        public event CoursewareChangedHandler CoursewareChanged;

        public void OnCoursewareChanged()
        {
            if (CoursewareChanged != null)
            {
                CoursewareChanged(this);
            }
        }

        public delegate void PreselectionMaterialHandler(object sender, MaterialListModel material);
        public event PreselectionMaterialHandler PreselectionMaterial;

        public void OnPreselectionMaterial(MaterialListModel material)
        {
            if (PreselectionMaterial != null)
            {
                PreselectionMaterial(this, material);
            }
        }

        public event PreselectionMaterialHandler DeletePreselectionMaterial;

        public void OnDeletePreselectionMaterial(MaterialListModel material)
        {
            if (DeletePreselectionMaterial != null)
            {
                DeletePreselectionMaterial(this, material);
            }
        }
        #endregion

        void UCMaterialView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                document = this.DataContext as Presentation;
            }
        }

        /// <summary>
        /// Loads the types and materials once: first from the API cache, then from the server.
        /// </summary>
        public void LoadMaterialTypeList()
        {
            // After the first successful load, later calls do nothing.
            if (isLoaded)
            {
                return;
            }
            // The layer is shown while loading and hidden in the continuation, whether or not the
            // load worked.
            bdLayer.Visibility = Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                // A key stays null when its source gave nothing, and Bind skips null entries.
                var cached = new Dictionary<string, ReturnDicModel>() { { "MaterialTypes", null }, { "MaterialList", null } };
                string jsonMaterialList = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMaterialList, null);
                if (!string.IsNullOrEmpty(jsonMaterialList))
                {
                    cached["MaterialList"] = new ReturnDicModel(JsonHelper.ToObject<List<MaterialListModel>>(jsonMaterialList), jsonMaterialList, false);
                }
                string jsonTypes = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMaterialTypeList, null);
                if (!string.IsNullOrEmpty(jsonTypes))
                {
                    cached["MaterialTypes"] = new ReturnDicModel(JsonHelper.ToObject<List<DicModel>>(jsonTypes), jsonTypes, false);
                }
                // Invoke waits for the UI thread, so the cached lists are bound before the server
                // is asked. IsSameWithCache is false here, so both cached lists get bound.
                this.Dispatcher.Invoke(new Action(() => Bind(cached)));

                var fresh = new Dictionary<string, ReturnDicModel>() { { "MaterialTypes", null }, { "MaterialList", null } };
                object objMaterial = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMaterialList, null);
                if (objMaterial != null)
                {
                    // Marked the same when the server JSON equals the cached JSON. Bind then keeps
                    // the list the cache already filled, together with its selection and preselect
                    // marks.
                    fresh["MaterialList"] = new ReturnDicModel(JsonHelper.ToObject<List<MaterialListModel>>(objMaterial.ToString()), objMaterial.ToString(),
                        cached["MaterialList"] != null && objMaterial.ToString() == cached["MaterialList"].JsonValue);
                }
                object objTypes = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetMaterialTypeList, null);
                if (objTypes != null)
                {
                    fresh["MaterialTypes"] = new ReturnDicModel(JsonHelper.ToObject<List<DicModel>>(objTypes.ToString()), objTypes.ToString(),
                        cached["MaterialTypes"] != null && objTypes.ToString() == cached["MaterialTypes"].JsonValue);
                }
                return fresh;
            }).ContinueWith(t =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    bdLayer.Visibility = Visibility.Hidden;
                    // Exception is checked before Result, because reading Result on a faulted task
                    // throws. The load counts as successful only when the types came back from the
                    // server.
                    if (t.Exception != null || t.Result["MaterialTypes"] == null)
                    {
                        if (t.Exception != null)
                        {
                            LogHelper.Error(t.Exception);
                        }
                        GrowingMessageBox.Show(Window.GetWindow(this), Application.Current.Resources["LoadError"].ToString());
                        return;
                    }
                    // On failure isLoaded stays false, so the next call loads again.
                    isLoaded = true;
                    Bind(t.Result);
                }));
            });
        }

        /// <summary>
        /// Binds the lists that changed; the types last, as selecting a type filters materialList.
        /// </summary>
        private void Bind(Dictionary<string, ReturnDicModel> result)
        {
            // MaterialList is bound before MaterialTypes, because setting SelectedIndex raises
            // SelectionChanged, which filters materialList and so needs the new list.
            if (result["MaterialList"] != null && !result["MaterialList"].IsSameWithCache)
            {
                materialList = result["MaterialList"].Vaule as List<MaterialListModel> ?? new List<MaterialListModel>();
                MarkPreselection(materialList);
            }
            if (result["MaterialTypes"] != null && !result["MaterialTypes"].IsSameWithCache)
            {
                cBoxType.ItemsSource = result["MaterialTypes"].Vaule as List<DicModel>;
                cBoxType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Marks the materials preselected for this courseware (cache keyed by document ID).
        /// </summary>
        private void MarkPreselection(IEnumerable<MaterialListModel> list)
        {
            if (document == null) return;
            // The PreselectionMaterials cache holds one entry per courseware, keyed by the
            // document ID. Only Ids are compared.
            var selected = JsonHelper.ToObject<List<MaterialListModel>>(DataCache.ReadCacheData(Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionMaterials"), document.ID.ToString()));
            // When nothing is cached for this courseware, every mark stays as it is.
            if (selected == null) return;
            foreach (var item in list)
            {
                if (selected.Any(p => p.Id == item.Id))
                {
                    item.IsSelected = true;
                }
            }
        }

        private void ShowList(IEnumerable<MaterialListModel> list)
        {
            gridCommited.Visibility = Visibility.Hidden;
            // The feedback grid appears only when the result is empty, and every new list hides
            // the submitted notice.
            gridFeedback.Visibility = list != null && list.Any() ? Visibility.Hidden : Visibility.Visible;
            lboxMaterial.ItemsSource = list;
        }

        void cBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DicModel type = cBoxType.SelectedItem as DicModel;
            if (type != null)
            {
                // Scene materials are left out. The rest are sorted by OrderNum and copied into a
                // list, so the ListBox gets a fixed snapshot.
                ShowList(materialList.Where(p => p.MaterialTypeId == type.Id && !p.IsSceneMaterial).OrderBy(p => p.OrderNum).ToList());
            }
        }

        void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            DicModel type = cBoxType.SelectedItem as DicModel;
            IEnumerable<MaterialListModel> list;
            // With no search text, the search falls back to the selected type, or to every
            // non-scene material when no type is selected. With text, it matches names across all
            // types, case-sensitively, against the trimmed text.
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                list = materialList.Where(p => (type == null || p.MaterialTypeId == type.Id) && !p.IsSceneMaterial);
            }
            else
            {
                list = materialList.Where(p => p.MaterialName != null && p.MaterialName.Contains(txtSearch.Text.Trim()) && !p.IsSceneMaterial);
            }
            ShowList(list.OrderBy(p => p.OrderNum).ToList());
        }

        void btnFeedback_Click(object sender, RoutedEventArgs e)
        {
            // Feedback needs search text, which is sent trimmed as the content, with a new Guid as
            // the Id.
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                return;
            }
            AddFeedbackModel model = new AddFeedbackModel()
            {
                Id = Guid.NewGuid().ToString(),
                FeedbackContent = txtSearch.Text.Trim(),
                FeedbackType = E_Feedback_Type.素材,
                AdderId = ConfigBase.UserId
            };
            object obj = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddFeedback, JsonHelper.ToJson(model));
            bool ok;
            // Only a reply that parses as true, in any letter case, counts as committed. A null
            // reply, other text or false shows the CommitFail message.
            if (obj != null && bool.TryParse(obj.ToString(), out ok) && ok)
            {
                gridCommited.Visibility = Visibility.Visible;
                gridFeedback.Visibility = Visibility.Hidden;
            }
            else
            {
                GrowingMessageBox.Show(Window.GetWindow(this), Application.Current.Resources["CommitFail"].ToString());
            }
        }

        void btnSelected_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as GrowingToggleButton;
            // The toggle's Tag holds its material. The event raised below tells listeners to add
            // or remove the preselection.
            var material = btn.Tag as MaterialListModel;
            if (material == null) return;
            if (btn.IsChecked == true)
            {
                material.IsSelected = true;
                OnPreselectionMaterial(material);
            }
            else
            {
                material.IsSelected = false;
                OnDeletePreselectionMaterial(material);
            }
        }

        /// <summary>
        /// Clears the preselect mark of a material removed elsewhere (the preselection panel).
        /// </summary>
        public void RemovePreselection(MaterialListModel model)
        {
            // Matches by Id, not by reference, so a model object other than the list's own still
            // clears the mark. An unknown Id does nothing.
            var material = materialList.FirstOrDefault(p => p.Id == model.Id);
            if (material != null)
            {
                material.IsSelected = false;
            }
        }

        #region 插入素材
        void lboxMaterial_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var material = lboxMaterial.SelectedItem as MaterialListModel;
            // Needs a selected material and a current slide to insert into.
            if (material == null || document == null || document.CurrentSlide == null)
            {
                return;
            }
            // The local copy goes into the Materials cache under the server file name, so
            // materials with the same file name share one file. FileDownloadWindow skips the
            // download when the lengths match.
            FileDownloadWindow window = new FileDownloadWindow(new FileDownloadModel
            {
                Id = Guid.NewGuid().ToString(),
                ServerId = material.Id,
                Name = material.MaterialName,
                LocalFilePath = Path.Combine(ConfigBase.CacheRootDirectory, "Materials", Path.GetFileName(material.MaterialPath)),
                ServerFilePath = material.MaterialPath,
                DownloadType = DownloadTypes.素材
            });
            // The downloaded file is inserted with the new Guid as its element Id and the material
            // Id as its server Id. A failed download inserts nothing.
            window.DownloadComplated += (o, files) =>
            {
                if (!files[0].IsError)
                {
                    document.InsertMaterial(files[0].Id, files[0].ServerId, files[0].LocalFilePath, files[0].ServerFilePath);
                    OnCoursewareChanged();
                }
            };
            window.Owner = Window.GetWindow(this);
            // Show is modeless, so the lines below run at once, before the download ends.
            window.Show();
            // The material is marked preselected as soon as it is chosen, whatever the download
            // result.
            material.IsSelected = true;
            OnPreselectionMaterial(material);
        }
        #endregion

        #region 拖拽
        private void StartDrag()
        {
            DragObjectModel data = new DragObjectModel();
            data.Id = Guid.NewGuid().ToString();
            data.ServerId = selectedFile.Id;
            data.FileName = selectedFile.MaterialName;
            data.FilePath = selectedFile.MaterialPath;
            data.Type = DragObjectType.Material;
            data.DragObject = selectedFile;
            // State is cleared before DoDragDrop, which blocks until the drop ends, so moves
            // during or after the drag cannot start a second one.
            dragStartPoint = null;
            selectedFile = null;
            DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
        }

        void lBoxItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            dragStartPoint = e.GetPosition(this);
            selectedFile = (sender as ListBoxItem).DataContext as MaterialListModel;
        }

        void lBoxItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                dragStartPoint = null;
                selectedFile = null;
                return;
            }
            if (dragStartPoint.HasValue && selectedFile != null)
            {
                Vector moved = e.GetPosition(this) - dragStartPoint.Value;
                // Starts only after the pointer moves past the system drag distance on either
                // axis, so a plain click or double-click does not start a drag.
                if (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    StartDrag();
                    e.Handled = true;
                }
            }
        }

        void lBoxItem_TouchDown(object sender, TouchEventArgs e)
        {
            // Captures the touch device to this control until TouchUp releases it.
            this.CaptureTouch(e.TouchDevice);
            dragStartPoint = e.GetTouchPoint(this).Position;
            selectedFile = (sender as ListBoxItem).DataContext as MaterialListModel;
        }

        void lBoxItem_TouchMove(object sender, TouchEventArgs e)
        {
            // Unlike the mouse, any touch move after a touch down starts the drag, with no
            // distance threshold.
            if (dragStartPoint.HasValue && selectedFile != null)
            {
                StartDrag();
                e.Handled = true;
            }
        }

        void lBoxItem_TouchUp(object sender, TouchEventArgs e)
        {
            this.ReleaseTouchCapture(e.TouchDevice);
            // Clears the press state so a later move cannot start a drag.
            dragStartPoint = null;
            selectedFile = null;
        }
        #endregion
    }
}
