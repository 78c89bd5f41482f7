// Stand-in for the platform's picture-book plug-in (outside assembly IxroVo.DrawBookPlugin, "ReadDrawbook" in the shell's LoadPlugins):
// an empty page, since the picture-book service is not in the repo.
using System.Windows.Controls;

namespace IxroVo.DrawBookPlugin.Views
{
    public class UCDrawBookPlugin : UserControl
    {
    }
}
