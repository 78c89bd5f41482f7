// Stand-in for the Flash Player ActiveX wrapper AxShockwaveFlashObjects.AxShockwaveFlash (AxInterop.ShockwaveFlashObjects): a plain
// WinForms control that holds Movie and EmbedMovie and plays nothing, since no Flash host exists here.
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    public class AxShockwaveFlash : Control
    {
        /// <summary>Path or URL of the .swf.</summary>
        public string Movie { get; set; }

        public bool EmbedMovie { get; set; }
    }
}
