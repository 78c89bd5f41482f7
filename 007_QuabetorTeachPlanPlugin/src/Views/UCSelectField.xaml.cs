/*
 * Lets the user pick guide targets, starting from the list passed in. The constructor copies that
 * list into the view model that the XAML sets as DataContext and wires the two buttons. OK
 * replaces GuideTargetList with a snapshot of the view model's selection and raises Closed with
 * true. Cancel raises Closed with false, so GuideTargetList is still the caller's own list.
 */
using Growing.AuthorwareCore.Models;
using Quabetor.TeachPlanPlugin.Models;
using Quabetor.TeachPlanPlugin.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCSelectField.xaml 的交互逻辑(选择领域)
    /// </summary>
    public partial class UCSelectField : UserControl
    {
        UCSelectFieldViewModel vm = null;
        public UCSelectField(List<GuideTargetModel> guideTargetList)
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates the DataContext; the as-cast
            // yields null if the DataContext is not a UCSelectFieldViewModel, and then the Add
            // loop below fails.
            vm = this.DataContext as UCSelectFieldViewModel;
            // Holds the same list reference the caller passed, which is what a cancelled dialog
            // hands back.
            this.GuideTargetList = guideTargetList;
            //已选领域放入视图模型，加载后按Id重新勾选
            if (guideTargetList != null)
            {
                foreach (var item in guideTargetList)
                {
                    vm.SelectedGuideTargets.Add(item);
                }
            }
            this.btnOK.Click += new RoutedEventHandler(BtnOK_Click);
            this.btnCancel.Click += new RoutedEventHandler(BtnCancel_Click);
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // ToList makes a separate list, so later edits to the view model's selection do not
            // reach GuideTargetList.
            this.GuideTargetList = vm.SelectedGuideTargets.ToList();
            this.OnClosed(true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.OnClosed(false);
        }

        /// <summary>
        /// 选择的领域，确定后为新的选择
        /// </summary>
        public List<GuideTargetModel> GuideTargetList { get; set; }

        public event ClosedHandler Closed;
        public void OnClosed(bool isOk)
        {
            if (Closed != null)
            {
                this.Closed(this, isOk);
            }
        }

        public delegate void ClosedHandler(object sender, bool isOk);
    }
}
