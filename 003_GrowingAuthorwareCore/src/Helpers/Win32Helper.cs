using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// Win32帮助类: the editor/player (Growing.AuthorwareCenter) tells its host (ClassPlat) about
    /// saves with WM_COPYDATA; the host's MainWindow reads CopyDataStruct in its window hook.
    /// </summary>
    public static class Win32Helper
    {
        public const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// COPYDATASTRUCT; lpData is a UTF-16 string, cbData its byte count with the terminator.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }

        /// <summary>
        /// 宿主窗口句柄 (from the command line, see ConfigBase.StartAuthorware); when zero the
        /// main window of the process named ConfigBase.OpenProgressName is used.
        /// </summary>
        public static IntPtr HostWindowHandle = IntPtr.Zero;

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref CopyDataStruct lParam);

        /// <summary>
        /// 发送消息 (dwData only)
        /// </summary>
        public static bool SendMessage(int dwData)
        {
            return SendMessage(new IntPtr(dwData), null);
        }

        /// <summary>
        /// 发送消息给宿主窗口; false when no host window is found or sending fails.
        /// </summary>
        public static bool SendMessage(IntPtr dwData, string lpData)
        {
            try
            {
                IntPtr hWnd = GetHostWindow();
                if (hWnd == IntPtr.Zero)
                    return false;
                var cds = new CopyDataStruct
                {
                    dwData = dwData,
                    cbData = lpData == null ? 0 : (lpData.Length + 1) * 2,
                    lpData = lpData
                };
                SendMessage(hWnd, WM_COPYDATA, IntPtr.Zero, ref cds);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
        }

        private static IntPtr GetHostWindow()
        {
            if (HostWindowHandle != IntPtr.Zero)
                return HostWindowHandle;
            foreach (var p in Process.GetProcessesByName(ConfigBase.OpenProgressName))
            {
                if (p.MainWindowHandle != IntPtr.Zero)
                    return p.MainWindowHandle;
            }
            return IntPtr.Zero;
        }
    }
}
