// Stand-in for EJiang.SharePluginLibrary.Views.UCFileUpload (outside library): the upload list of the shell's transfer pop-up, built in code;
// it lists the groups of its UCFileUploadViewModel (DataContext).
using System.Windows.Controls;
using System.Windows.Data;
using EJiang.SharePluginLibrary.ViewModels;

namespace EJiang.SharePluginLibrary.Views
{
    public class UCFileUpload : UserControl
    {
        public UCFileUpload()
        {
            ListBox list = new ListBox { MinWidth = 240, MaxHeight = 300 };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("UploadGroupList"));
            list.ItemTemplate = UploadGroupTemplate.Create();
            Content = list;
        }

        /// <summary>Reads the upload records into the list.</summary>
        public void ReadUploadRecord()
        {
            UCFileUploadViewModel vm = DataContext as UCFileUploadViewModel;
            if (vm != null)
            {
                vm.ReadUploadRecord();
            }
        }

        public void StopUpload()
        {
            UCFileUploadViewModel vm = DataContext as UCFileUploadViewModel;
            if (vm != null)
            {
                vm.StopUpload();
            }
        }
    }

    internal static class UploadGroupTemplate
    {
        /// <summary>One line per group: its kind and files sent of files in it.</summary>
        public static System.Windows.DataTemplate Create()
        {
            System.Windows.FrameworkElementFactory text = new System.Windows.FrameworkElementFactory(typeof(TextBlock));
            MultiBinding binding = new MultiBinding { StringFormat = "{0}  {1}/{2}" };
            binding.Bindings.Add(new Binding("UploadGroupType"));
            binding.Bindings.Add(new Binding("UploadedCount"));
            binding.Bindings.Add(new Binding("UploadTotalCount"));
            text.SetBinding(TextBlock.TextProperty, binding);
            return new System.Windows.DataTemplate { VisualTree = text };
        }
    }
}
