/*
 * Modal WPF dialog that lists the materials of one scene and returns the ones the user picks. On
 * load it shows the bdLayer overlay and fetches the list on a background task, then hides the
 * overlay on the UI thread. The caller must pass the scene through the model constructor before
 * the window loads. After OK closes the dialog, the caller reads GetSelectedMaterials.
 */
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// SceneMaterialWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SceneMaterialWindow : Window
    {
        private SceneListModel sceneListModel;

        public SceneMaterialWindow()
        {
            InitializeComponent();
            this.Loaded += SceneMaterialWindow_Loaded;
            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;
        }

        /// <summary>
        /// Use this constructor; the parameterless one leaves sceneListModel null, and reading its
        /// Id on load would throw.
        /// </summary>
        public SceneMaterialWindow(SceneListModel model) : this()
        {
            sceneListModel = model;
        }

        void SceneMaterialWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadMaterialList();
        }

        void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        void LoadMaterialList()
        {
            bdLayer.Visibility = Visibility.Visible;
            Task.Factory.StartNew<List<SceneMaterialModel>>(() =>
            {
                List<SceneMaterialModel> result = null;
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("sceneId", sceneListModel.Id);
                // The cached response is parsed first, so the list still shows when the live call
                // returns null.
                string cache = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSceneMaterialList, parameters);
                if (!string.IsNullOrEmpty(cache))
                {
                    result = JsonHelper.ToObject<List<SceneMaterialModel>>(cache);
                }
                object obj = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSceneMaterialList, parameters);
                // The live response is parsed only when it differs from the cache; if they match,
                // the cached result is kept.
                if (obj != null && obj.ToString() != cache)
                {
                    result = JsonHelper.ToObject<List<SceneMaterialModel>>(obj.ToString());
                }
                return result;
            }).ContinueWith((t) =>
            {
                // The continuation runs off the UI thread, so controls are updated through the
                // Dispatcher. The overlay is hidden even when the result is null.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    bdLayer.Visibility = Visibility.Collapsed;
                    if (t.Result != null)
                    {
                        lBoxMaterial.ItemsSource = t.Result;
                    }
                }), new object[0]);

            });
        }

        /// <summary>
        /// 获取用户选中的素材
        /// </summary>
        /// <returns></returns>
        public List<SceneMaterialModel> GetSelectedMaterials()
        {
            // Returns an empty list when nothing is selected.
            return lBoxMaterial.SelectedItems.Cast<SceneMaterialModel>().ToList();
        }

        
    }
}
