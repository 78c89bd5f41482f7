/*
 * Sizes the window from the primary screen and exposes a callback that takes a
 * StuAppraiseListModel list.
 */
using System.Collections.Generic;
using System.Windows;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// Interaction logic for StudentWindow.xaml
    /// </summary>
    public partial class StudentWindow : Window
    {
        public delegate void ClosedWindowHandler(List<Models.StuAppraiseListModel> stuAppraiseList);
        /// <summary>
        /// A plain delegate field rather than an event, so any holder can replace it with =.
        /// </summary>
        public ClosedWindowHandler ClosedWindow;

        public StudentWindow()
        {
            InitializeComponent();
            // Screen size is a double, so 1920 wide gives 1680 with no integer truncation.
            Width=System.Windows.SystemParameters.PrimaryScreenWidth*7/8;
            Height = System.Windows.SystemParameters.PrimaryScreenHeight*7/8;
        }
    }
}
