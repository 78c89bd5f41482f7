// Stand-in for the platform's cartoon plug-in (outside assembly IxroVo.CartoonLibPlugin, "WatchCartoon" in the shell's LoadPlugins):
// an empty page, since the cartoon service is not in the repo.
using System.Windows.Controls;

namespace IxroVo.CartoonLibPlugin.Views
{
    public class UCCartoonLibPlugin : UserControl
    {
    }
}
