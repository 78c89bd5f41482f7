using System;
using System.IO;
using System.Windows;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCenter.Views;
using Growing.AuthorwareCenter.Views.ImportExportViews;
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
                // The server address the platform's settings saved, read as ClassPlat's App reads it.
                string softUrl = new IniHelper(ConfigBase.AppUserInfoIniFilePath).ReadString("SysConfig", "SoftUrl", string.Empty);
                if (!string.IsNullOrEmpty(softUrl))
                {
                    ConfigBase.SoftAPIWebSite = softUrl;
                }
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
                        if (File.Exists(args.Arg))
                        {
                            // An offline lesson (006 passes its cached .ga package): imported as the
                            // editor imports one, then played without the server.
                            var import = new ImportWindow(args.Arg);
                            import.ImportComplated += (s, doc) => { var player = new PlayerWindow(doc); MainWindow = player; player.Show(); player.Play(0); };
                            window = import;
                            break;
                        }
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
