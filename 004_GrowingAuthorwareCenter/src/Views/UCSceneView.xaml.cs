/*
 * A WPF control for browsing scenes by category, preselecting them and applying one to the current
 * slide of a presentation. LoadSceneTypeList fills the tab control in two passes: first from
 * cached API responses, then from live ones, replacing the tabs only if the live scene type JSON
 * differs from the cached copy. Changing tabs or searching rebuilds the selected tab's SceneList
 * from the shared sceneList field, then marks scenes found in the per-document preselection cache.
 * Double-clicking a scene collects its background and any chosen materials into a download window.
 * When that window reports completion, the downloads are applied to the document and
 * SelectComplated is raised.
 */
using Growing.Authorware;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// UCSceneView.xaml 的交互逻辑
    /// </summary>
    public partial class UCSceneView : UserControl
    {
        public UCSceneView()
        {
            this.InitializeComponent();
            // The document field is filled only in the Loaded handler, so the tab, search and
            // double-click handlers, which all use it, need the control to have loaded with a
            // Presentation as its DataContext.
            this.Loaded += UCSceneView_Loaded;
            tabControl.SelectionChanged += TabControl_SelectionChanged;
            btnSearch.Click += btnSearch_Click;
        }

        #region 成员变量
        /// <summary>
        /// Set from DataContext when the control loads; it stays null before that, in design mode,
        /// or when DataContext is not a Presentation.
        /// </summary>
        private Growing.Authorware.Presentation document;
        /// <summary>
        /// 场景类型列表
        /// </summary>
        private List<SceneTypeModel> sceneTypes = new List<SceneTypeModel>();
        /// <summary>
        /// 场景列表
        /// </summary>
        private List<SceneListModel> sceneList = new List<SceneListModel>();
        /// <summary>
        /// 场景素材列表
        /// </summary>
        private List<SceneMaterialModel> sceneMaterialList = new List<SceneMaterialModel>();
        /// <summary>
        /// 素材列表
        /// </summary>
        private List<MaterialListModel> materialList = new List<MaterialListModel>();
        /// <summary>
        /// 加载流程状态
        /// </summary>
        private bool isLoaded = false;
        #endregion

        #region 加载

        void UCSceneView_Loaded(object sender, RoutedEventArgs e)
        {
            // The designer has no real Presentation, so the DataContext is not read there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                document = this.DataContext as Growing.Authorware.Presentation;
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 选择插入完成
        /// </summary>
        public event SelectComplatedHandler SelectComplated;

        public delegate void SelectComplatedHandler(object sender);

        /// <summary>
        /// Raised after a finished download has been applied to the document, whether or not
        /// anything was applied.
        /// </summary>
        public void OnSelectComplated()
        {
            if (SelectComplated != null)
            {
                SelectComplated(this);
            }
        }
        /// <summary>
        /// 预选场景
        /// </summary>
        public event PreselectionSceneHandler PreselectionScene;

        public delegate void PreselectionSceneHandler(object sender, SceneListModel scene);

        /// <summary>
        /// Raised both when a scene is double-clicked for insertion and when its toggle button is
        /// checked.
        /// </summary>
        public void OnPreselectionScene(SceneListModel scene)
        {
            if (PreselectionScene != null)
            {
                PreselectionScene(this, scene);
            }
        }

        /// <summary>
        /// 删除预选场景
        /// </summary>
        public event DeletePreselectionSceneHandler DeletePreselectionScene;

        public delegate void DeletePreselectionSceneHandler(object sender, SceneListModel scene);

        /// <summary>
        /// Raised when a scene's toggle button is unchecked.
        /// </summary>
        public void OnDeletePreselectionScene(SceneListModel scene)
        {
            if (DeletePreselectionScene != null)
            {
                DeletePreselectionScene(this, scene);
            }
        }
        #endregion

        /// <summary>
        /// TabControl选择项发生变化
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the tab control's own selection change is handled; a selection change that
            // bubbled up from an element inside a tab would otherwise rebuild the list.
            if (e.OriginalSource != e.Source)
            {
                return;
            }

            var selectedTypeModel = tabControl.SelectedItem as SceneTypeModel;

            if (selectedTypeModel != null)
            {
                // Switching tabs resets the feedback-submitted flag so the feedback prompt can be
                // used again on that tab.
                selectedTypeModel.IsCommit = false;
                if (selectedTypeModel.IsRecommendScene)
                {
                    bdSearch.Visibility = System.Windows.Visibility.Hidden;
                    // The synthetic "newest" tab has no type of its own: it shows the 20 most
                    // recent scenes of every type, e.g. 35 scenes yield the 20 with the latest
                    // AddDate, and searching is hidden.
                    selectedTypeModel.SceneList = sceneList.OrderByDescending(p => p.AddDate).Take(20).ToList();
                }
                else
                {
                    bdSearch.Visibility = System.Windows.Visibility.Visible;
                    // A normal tab shows only scenes whose SceneType equals the tab's Id, newest
                    // first.
                    selectedTypeModel.SceneList = sceneList.Where(p => p.SceneType == selectedTypeModel.Id).OrderByDescending(p => p.AddDate).ToList();
                }
                // Preselections are cached per presentation, keyed by the document ID under the
                // PreselectionScenes folder; if nothing is cached the result is null and no scene
                // is marked.
                var sceneModels = JsonHelper.ToObject<List<SceneListModel>>(DataCache.ReadCacheData(System.IO.Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionScenes"), document.ID.ToString()));
                if (selectedTypeModel.SceneList != null && sceneModels != null)
                {
                    foreach (var item in selectedTypeModel.SceneList)
                    {
                        // Matching is by scene Id, and the loop only sets IsSelected to true,
                        // never back to false.
                        if (sceneModels.Count(p => p.Id == item.Id) > 0)
                        {
                            item.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 加载场景类型列表
        /// </summary>
        public void LoadSceneTypeList()
        {
            // isLoaded is set only when the final continuation runs on the UI thread, so a call
            // made while a load is still running starts a second load. Once a load finishes, later
            // calls return here even if that load failed.
            if (isLoaded)
            {
                return;
            }
            // The overlay stays visible until the last continuation hides it.
            bdLayer.Visibility = System.Windows.Visibility.Visible;
            // First stage: read the cached responses off the UI thread so tabs can appear before
            // the network answers.
            Task.Factory.StartNew(() =>
            {
                var dicResult = new Dictionary<string, Growing.AuthorwareCore.Models.ReturnDicModel>()
                {
                    { "SceneTypes", null }
                };
                var sceneListResult = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSceneList);
                if (!string.IsNullOrEmpty(sceneListResult))
                {
                    // sceneList is a shared field replaced from a background thread; the tab and
                    // search handlers read it on the UI thread.
                    sceneList = JsonHelper.ToObject<List<SceneListModel>>(sceneListResult);
                }

                //获取场景类型
                string sceneTypesResult = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSceneTypeList);

                if (!string.IsNullOrEmpty(sceneTypesResult))
                {
                    sceneTypes = JsonHelper.ToObject<List<SceneTypeModel>>(sceneTypesResult);
                }

                //增加最新场景分类
                SceneTypeModel model = new SceneTypeModel()
                {
                    Id = Guid.NewGuid().ToString(),
                    Title = Application.Current.Resources["NewestScene"].ToString(),
                    IsSelected = true,
                    IsRecommendScene = true
                };
                // The "newest" tab gets a fresh Guid as its Id, so no scene's SceneType matches
                // it. It goes first and is marked selected.
                sceneTypes.Insert(0, model);
                // This stage always produces an entry; IsSameWithCache is false because there is
                // nothing to compare with yet.
                dicResult["SceneTypes"] = new Growing.AuthorwareCore.Models.ReturnDicModel(sceneTypes, sceneTypesResult, false);
                return dicResult;
            }).ContinueWith(t =>
            {
                var dicResult = t.Result;
                // ItemsSource must be set on the UI thread, hence the dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (dicResult["SceneTypes"] != null)
                        {
                            tabControl.ItemsSource = dicResult["SceneTypes"].Vaule as List<SceneTypeModel>;
                        }
                    }));
                // The cached result is passed on so the next stage can compare the live JSON
                // against it.
                return t.Result;
            }).ContinueWith(t =>
            {
                var dicResult = new Dictionary<string, Growing.AuthorwareCore.Models.ReturnDicModel>()
                {
                    { "SceneTypes", null }
                };
                //绑定场景列表
                var sceneListResult = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSceneList);
                if (sceneListResult != null)
                {
                    sceneList = JsonHelper.ToObject<List<SceneListModel>>(sceneListResult.ToString());
                }

                //获取场景类型
                var sceneTypesResult = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSceneTypeList);

                if (sceneTypesResult != null)
                {
                    sceneTypes = JsonHelper.ToObject<List<SceneTypeModel>>(sceneTypesResult.ToString());
                }

                //增加最新场景分类
                SceneTypeModel model = new SceneTypeModel()
                {
                    Id = Guid.NewGuid().ToString(),
                    Title = Application.Current.Resources["NewestScene"].ToString(),
                    IsSelected = true,
                    IsRecommendScene = true
                };
                sceneTypes.Insert(0, model);
                if (sceneTypesResult != null)
                {
                    // IsSameWithCache is true only if a cached entry existed and its JSON text
                    // equals the live response exactly. If the live request returned null, the
                    // entry stays null.
                    dicResult["SceneTypes"] = new Growing.AuthorwareCore.Models.ReturnDicModel(sceneTypes, sceneTypesResult.ToString(), (t.Result["SceneTypes"] != null && sceneTypesResult.ToString() == t.Result["SceneTypes"].JsonValue));
                }
                return dicResult;
            }).ContinueWith(t =>
            {
                var dicResult = t.Result;
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The overlay is hidden and the load marked done, whatever the outcome.
                        bdLayer.Visibility = Visibility.Hidden;
                        isLoaded = true;
                        if (dicResult["SceneTypes"] != null)
                        {
                            // When the live data matches the cache, the tabs bound in the first
                            // stage are kept, so the user's current tab is not reset.
                            if (!dicResult["SceneTypes"].IsSameWithCache)
                            {
                                tabControl.ItemsSource = dicResult["SceneTypes"].Vaule as List<SceneTypeModel>;
                            }
                        }
                        else
                        {
                            // A null entry means the live scene type request failed; the error
                            // appears even if cached tabs are already shown.
                            GrowingMessageBox.Show(Window.GetWindow(this), Application.Current.Resources["LoadError"].ToString());
                        }
                    }));
            });
        }

        /// <summary>
        /// 列表项双击
        /// </summary>
        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // sender is assumed to be a ListBox; any other sender throws on the next check.
            ListBox listBox = sender as ListBox;

            //解决该行代码Mouse.Capture(null)出错
            this.CaptureMouse();

            // Nothing happens unless a scene is selected and the presentation has a current slide
            // to receive the background.
            if (listBox.SelectedItem != null && document.CurrentSlide != null)
            {

                var selectedSceneModel = listBox.SelectedItem as SceneListModel;

                string serverFilePath = selectedSceneModel.ScenePath;
                string fileName = System.IO.Path.GetFileName(selectedSceneModel.ScenePath);
                // The background is cached under Scenes with the server's file name, so scenes
                // sharing a file name share one local path.
                string localFilePath = System.IO.Path.Combine(ConfigBase.CacheRootDirectory, "Scenes", fileName);

                // The scene itself is always the first entry in the download list.
                FileDownloadModel fileitem = new FileDownloadModel()
                {
                    Id = selectedSceneModel.Id,
                    Name = selectedSceneModel.SceneName,
                    LocalFilePath = localFilePath,
                    ServerFilePath = serverFilePath,
                    DownloadType = DownloadTypes.课件背景
                };

                List<FileDownloadModel> files = new List<FileDownloadModel>();

                files.Add(fileitem);

                // The material dialog appears only for scenes with materials. If it is cancelled,
                // results stays empty and only the background is downloaded.
                if (selectedSceneModel.MaterialCount > 0)
                {
                    List<SceneMaterialModel> results = new List<SceneMaterialModel>();
                    SceneMaterialWindow win = new SceneMaterialWindow(selectedSceneModel);
                    win.Owner = Window.GetWindow(this);
                    if (win.ShowDialog().Value)
                    {
                        results = win.GetSelectedMaterials();
                    }
                    if (results.Count > 0)
                    {
                        foreach (var item in results)
                        {
                            // Materials are cached under Materials. Id holds the scene-material
                            // record's Id, while ServerId holds the material's own Id.
                            serverFilePath = item.Material.MaterialPath;
                            fileName = System.IO.Path.GetFileName(item.Material.MaterialPath);
                            localFilePath = System.IO.Path.Combine(ConfigBase.CacheRootDirectory, "Materials", fileName);

                            fileitem = new FileDownloadModel()
                            {
                                Id = item.Id,
                                ServerId = item.Material.Id,
                                Name = item.Material.MaterialName,
                                LocalFilePath = localFilePath,
                                ServerFilePath = serverFilePath,
                                DownloadType = DownloadTypes.素材
                            };

                            files.Add(fileitem);
                        }
                    }
                }
                // The scene is reported as preselected before its files start downloading.
                OnPreselectionScene(selectedSceneModel);
                FileDownloadWindow win1 = new FileDownloadWindow(files);
                // Applying the files to the document happens in this handler once the download
                // window reports completion.
                win1.DownloadComplated+=FileDownloadWindow_DownloadComplated;
                win1.Owner = Window.GetWindow(this);
                // The download window is modeless, so the mouse capture below is released right
                // away rather than after the download.
                win1.Show();
            }
            //解决该行代码Mouse.Capture(null)出错
            this.ReleaseMouseCapture();
        }

        private void FileDownloadWindow_DownloadComplated(object sender, List<FileDownloadModel> files)
        {
            // The background entry is found by its download type, not by position.
            var selectedSceneModel = files.FirstOrDefault(p => p.DownloadType == DownloadTypes.课件背景);
            if (selectedSceneModel!=null)
            {
                Growing.Authorware.Models.BrushModel fill = new Growing.Authorware.Models.BrushModel(selectedSceneModel.Id, selectedSceneModel.LocalFilePath, files[0].ServerFilePath, Growing.Authorware.Core.SourceTypes.Image)
                {
                    IsScene = true
                };
                // The image is applied as the slide background with IsScene set.
                document.SetSlideBackground(fill);
            }

            // Materials whose download failed are left out.
            var materialModels = files.Where(p => p.DownloadType == DownloadTypes.素材 && !p.IsError).ToList();
            if (materialModels.Count>0)
            {
                // Existing content is cleared only when at least one material downloaded; a scene
                // without usable materials changes just the background.
                document.Clear();
                foreach (var item in materialModels)
                {
                    document.InsertMaterial(item.Id, item.ServerId, item.LocalFilePath, item.ServerFilePath,null);
                }
            }
            // Raised even when neither a background nor a material was applied.
            OnSelectComplated();
        }

        private void btnSelected_Click(object sender, RoutedEventArgs e)
        {
            Growing.AuthorwareCenter.Controls.GrowingToggleButton btn = sender as Growing.AuthorwareCenter.Controls.GrowingToggleButton;
            var sceneModel = btn.Tag as SceneListModel;
            // Checking a scene's toggle preselects it and unchecking removes it; this control only
            // raises the events.
            if (btn.IsChecked.Value)
            {
                OnPreselectionScene(sceneModel);
            }
            else
            {
                OnDeletePreselectionScene(sceneModel);
            }
        }

        private void lBoxItem_TouchDown(object sender, TouchEventArgs e)
        {
            // Touch is captured by the whole control while an item is pressed and released on
            // touch up.
            this.CaptureTouch(e.TouchDevice);
        }

        private void lBoxItem_TouchUp(object sender, TouchEventArgs e)
        {

            this.ReleaseTouchCapture(e.TouchDevice);
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            var selectedTypeModel = tabControl.SelectedItem as SceneTypeModel;
            // Search does nothing on the "newest" tab, where the search box is hidden anyway.
            if (selectedTypeModel != null && !selectedTypeModel.IsRecommendScene)
            {
                selectedTypeModel.IsCommit = false;
                if (string.IsNullOrWhiteSpace(txtSearch.Text))
                {
                    // An empty or whitespace box restores the tab's normal list.
                    selectedTypeModel.SceneList = sceneList.Where(p => p.SceneType == selectedTypeModel.Id).OrderByDescending(p => p.AddDate).ToList();
                }
                else
                {
                    // Search covers every scene, not just the current tab's type, and is
                    // case-sensitive: "Lab" finds "Lab Room" but not "lab room".
                    selectedTypeModel.SceneList = sceneList.Where(p => p.SceneName.Contains(txtSearch.Text.Trim())).OrderByDescending(p => p.AddDate).ToList();
                }

                // After a search, cached preselections are marked again, as on a tab change.
                var sceneModels = JsonHelper.ToObject<List<SceneListModel>>(DataCache.ReadCacheData(System.IO.Path.Combine(ConfigBase.CacheRootDirectory, "PreselectionScenes"), document.ID.ToString()));
                if (selectedTypeModel.SceneList != null && sceneModels != null)
                {
                    foreach (var item in selectedTypeModel.SceneList)
                    {
                        if (sceneModels.Count(p => p.Id == item.Id) > 0)
                        {
                            item.IsSelected = true;
                        }
                    }
                }
            }
        }


        private void btnFeedback_Click(object sender, RoutedEventArgs e)
        {
            // An empty search box means there is nothing to send.
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                return;
            }
            // The feedback is the trimmed search text, typically a scene the user searched for but
            // did not find.
            AddFeedbackModel model = new AddFeedbackModel()
            {
                Id = Guid.NewGuid().ToString(),
                FeedbackContent = txtSearch.Text.Trim(),
                FeedbackType = E_Feedback_Type.场景,
                AdderId = ConfigBase.UserId
            };
            //保存场景库意见反馈反馈内容到服务器
            var addResult = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl,
                APIMethod.AddFeedback, JsonHelper.ToJson(model));

            // The server response text must parse as a boolean; any other text throws a
            // FormatException here.
            if (addResult != null && bool.Parse(addResult.ToString()))
            {
                var selectedTypeModel = tabControl.SelectedItem as SceneTypeModel;
                // Marking the tab as committed lets the view show that feedback was sent; the flag
                // is cleared on the next tab change or search.
                selectedTypeModel.IsCommit = true;
            }
            else
            {
                GrowingMessageBox.Show(Window.GetWindow(this), Application.Current.Resources["CommitFail"].ToString());
            }
        }

        /// <summary>
        /// Clears the selected mark on the matching scene in the current tab only; scenes in other
        /// tabs are refreshed from the cache when their tab is next shown.
        /// </summary>
        public void RemovePreselection(SceneListModel model)
        {
            var selectedTypeModel = tabControl.SelectedItem as SceneTypeModel;
            if (selectedTypeModel.SceneList != null)
            {
                var scene = selectedTypeModel.SceneList.FirstOrDefault(p => p.Id == model.Id);
                if (scene!=null)
                {
                    scene.IsSelected = false;
                }
            }
        }
    }
}
