// Stand-in for the platform's instructions and class statistics plug-ins (outside assemblies, opened by the shell's LoadPlugins in a
// ModuleTemplateWindow): empty pages, since their content comes from services the repo does not hold.
using System.Windows.Controls;

namespace EJiang.SharePluginLibrary.Views
{
    /// <summary>Instructions page ("Instructions" in LoadPlugins).</summary>
    public class UCInstructions : UserControl
    {
    }

    /// <summary>Class photo/video statistics page ("PhotoVideoDownload" in LoadPlugins).</summary>
    public class UCClassStatistics : UserControl
    {
    }
}
