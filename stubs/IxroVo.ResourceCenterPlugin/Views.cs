// Stand-in for the platform's resource centre plug-in (outside assembly IxroVo.ResourceCenterPlugin, opened by the shell's LoadPlugins and
// LoadSharePlugins): an empty page and an empty upload window, since the resource centre's service is not in the repo.
using System.Windows;
using System.Windows.Controls;

namespace IxroVo.ResourceCenterPlugin.Views
{
    /// <summary>Resource centre page ("ResourceCenter" in LoadPlugins).</summary>
    public class UCResourceCenterPlugin : UserControl
    {
    }

    /// <summary>Resource upload window ("UploadResource" in LoadSharePlugins).</summary>
    public class UploadResourceWindow : Window
    {
    }
}
