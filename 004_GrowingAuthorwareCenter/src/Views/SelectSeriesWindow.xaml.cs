/*
 * A dialog that assigns an author and an optional series to a Presentation. On load it fetches the
 * author list from the API on a background task, then the series list for the selected author,
 * then hides the bdLayer overlay; every control update from those tasks goes through
 * Dispatcher.Invoke. Typing in cbAuthor filters the cached author list, and choosing an author
 * reloads the series. OK writes the choices into the document passed to the Presentation
 * constructor and closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Growing.Authorware;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore.Models;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// SelectSeriesWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectSeriesWindow : Window
    {
        /// <summary>
        /// Edited in place by BtnOK_Click; LoadAuthorList reads its AuthorId to preselect the
        /// current author.
        /// </summary>
        Presentation document = null;
        /// <summary>
        /// The full list from the API, kept unfiltered so each filter pass starts from every author
        /// even while cbAuthor shows a subset.
        /// </summary>
        List<DicModel> allAuthorList;
        public SelectSeriesWindow()
        {
            InitializeComponent();
            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);
            this.Loaded += SelectSeriesWindow_Loaded;
            btnClose.Click += BtnClose_Click;
            cbAuthor.SelectionChanged += cbAuthor_SelectionChanged;
            cbAuthor.KeyUp += CbAuthor_KeyUp;
            btnOK.Click += BtnOK_Click;

        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls and handlers are set up before
        /// the document is stored.
        /// </summary>
        public SelectSeriesWindow(Presentation doc):this()
        {
            document = doc;
        }
        private void SelectSeriesWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        void CbAuthor_KeyUp(object sender, KeyEventArgs e)
        {

            // Arrow and Return keys are skipped so moving through or confirming the dropdown does
            // not re-filter it; blank text leaves the current list as it is.
            if (!string.IsNullOrWhiteSpace(cbAuthor.Text) && e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Return)
            {
                FilterAuthorList(cbAuthor.Text);
                cbAuthor.IsDropDownOpen = true;
            }
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }



        private void cbAuthor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbAuthor.SelectedItem != null)
            {
                // The series request blocks on HTTP, so it runs off the UI thread; LoadSeriesList
                // marshals its own control access.
                Task.Factory.StartNew(() => {

                    LoadSeriesList();
                });
            }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {

            if (cbAuthor.SelectedItem == null)
            {
                GrowingMessageBox.Show(this, "请选择工作室/幼儿园");
                return;
            }
            var author = cbAuthor.SelectedItem as DicModel;
            document.AuthorId = author.Id;
            // The series is optional; with none selected, SeriesId keeps whatever value the
            // document already had.
            if (lstSeries.SelectedItem != null)
            {
                var series = lstSeries.SelectedItem as DicModel;
                document.SeriesId = series.Id;
            }
            document.IsDrafts = cbtnDrafts.IsChecked.Value;
            this.DialogResult = true;
        }
        private void Init()
        {
            // The overlay stays up until the last continuation, which runs whether or not the
            // earlier tasks fail.
            bdLayer.Visibility = System.Windows.Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                 LoadAuthorList();
               
               
            }).ContinueWith((t) => LoadSeriesList()).ContinueWith((t) =>
            {
                this.Dispatcher.Invoke(new Action(() =>
               {
                   bdLayer.Visibility = System.Windows.Visibility.Collapsed;
               }));
            });
        }

        void LoadAuthorList()
        {
            var dic = new Dictionary<string, string>();
            dic.Add("isAll", "true");
            var res = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetAllAuthorList, dic);
            if (res != null)
            {
                allAuthorList = JsonHelper.ToObject<List<DicModel>>(res.ToString());
                // Invoke is synchronous, so the selection is set before LoadAuthorList returns and
                // the next continuation starts.
                this.Dispatcher.Invoke(new Action(() =>
               {
                   cbAuthor.ItemsSource = allAuthorList;
                   var item = allAuthorList.FirstOrDefault(p => p.Id == this.document.AuthorId);
                   if (item != null)
                   {
                       cbAuthor.SelectedItem = item;

                   }
               }));
                
            }


        }
        void LoadSeriesList()
        {
            string authorId = string.Empty;
            // Selection must be read on the UI thread; with no author selected, authorId keeps its
            // initial value and is sent unchanged.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (cbAuthor.SelectedItem != null)
                {
                    var be = cbAuthor.SelectedItem as DicModel;
                    authorId = be.Id;
                }
             
            }));
            var dic = new Dictionary<string, string>();
            dic.Add("authorId", authorId);
            var res = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, ConfigBase.IsOpenSelf ? APIMethod.GetSeriesList : APIMethod.GetSeriesList, dic);
            if (res != null)
            {
                var seriesList = JsonHelper.ToObject<List<DicModel>>(res.ToString());
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lstSeries.ItemsSource = seriesList;
                    if (seriesList != null && seriesList.Count > 0)
                    {
                        // Preselecting the first series means OK assigns a series by default; an
                        // empty list leaves nothing selected.
                        lstSeries.SelectedIndex = 0;
                    }

                }));
            }
       
        }

        private void FilterAuthorList(string inputKey)
        { 
            if (allAuthorList != null && allAuthorList.Count > 0)
            {
                Task.Factory.StartNew(() => {

                    // An author matches if its DisplayName abbreviation contains the lowercased
                    // input, or its DisplayName contains the input exactly as typed; typing "AB"
                    // tests the abbreviation against "ab".
                    var glist = string.IsNullOrWhiteSpace(inputKey) ? allAuthorList : allAuthorList.Where(p => (SpellHelper.GetAbbreviation(p.DisplayName).Contains(inputKey.ToLower())) || (p.DisplayName.Contains(inputKey))).ToList();
                    this.Dispatcher.Invoke(new Action(() =>
                       {
                           cbAuthor.ItemsSource = glist;
                       }));
                });
               
            }
        }
    }


}
