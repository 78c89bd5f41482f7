/*
 * WPF user control whose constructor only loads the content defined in its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Growing.AuthorwareCenter.ViewModels;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// 多元素查看器
    /// </summary>
    public partial class UCMultiElementView : UserControl
    {
        public UCMultiElementView()
        {
            // Named elements from the XAML stay null until this call builds them.
            InitializeComponent();
        }
    }
}
