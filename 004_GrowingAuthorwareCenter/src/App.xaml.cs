using System;
using System.Windows;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCenter.Views;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Growing.AuthorwareCenter
{
    /// <summary>
    /// Start of the editor and player: reads the command line of ConfigBase.StartAuthorware
    /// (see StartArguments) and opens the editor (new or existing courseware) or the player.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            StartArguments args;
            try
            {
                args = StartArguments.Parse(e.Args);
            }
            catch (ArgumentException ex)
            {
                LogHelper.Error(ex);
                Shutdown(1);
                return;
            }

            Window window;
            if (!args.FromHost)
            {
                window = new MainWindow(OpenModes.新建课件, null);
            }
            else
            {
                // The host's values go into ConfigBase before a window is made: the windows read
                // them (API site, cache folder) while they are built.
                Win32Helper.HostWindowHandle = new IntPtr(args.HostWindowHandle);
                if (!string.IsNullOrEmpty(args.SoftApiWebSite))
                {
                    ConfigBase.SoftAPIWebSite = args.SoftApiWebSite;
                }
                ConfigBase.TeacherId = args.TeacherId;
                ConfigBase.UserAccount = args.UserAccount;
                ConfigBase.SchoolId = args.SchoolId;
                ConfigBase.ClassId = args.ClassId;
                if (!string.IsNullOrEmpty(args.CacheDirectory))
                {
                    ConfigBase.CacheDirectory = args.CacheDirectory;
                }
                APIHelper.JwtToken = args.Token;

                switch (args.Type)
                {
                    case StartArguments.PlayType:
                        window = new PlayerWindow(args.CoursewareId, args.ClassId, args.TeacherId, args.UserAccount, args.SchoolId, ConfigBase.CacheDirectory, args.Token);
                        break;
                    case StartArguments.EditType:
                        window = new MainWindow(OpenModes.打开云端课件, args.CoursewareId, args.ProcessName, args.TeacherId, args.Token);
                        break;
                    default:
                        window = new MainWindow(OpenModes.新建课件, args.CoursewareId, args.ProcessName, args.TeacherId, args.Token);
                        break;
                }
            }
            MainWindow = window;
            window.Show();
        }
    }
}
