// Stand-in for the platform's opus set (children's works) plug-in (outside assembly IxroVo.OpusSetPlugin, "OpusSet" in the shell's
// LoadPlugins): an empty page, since the works service is not in the repo.
using System.Windows.Controls;

namespace IxroVo.OpusSetPlugin.Views
{
    public class UCOpusSet : UserControl
    {
    }
}
