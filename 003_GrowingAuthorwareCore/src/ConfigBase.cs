using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore.Models;
using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Growing.AuthorwareCore
{
    public class ConfigBase
    {
        /// <summary>
        /// Null until something assigns it; the code shown never sets it.
        /// </summary>
        public static DirectoryInfo VlcLibDirectory;
        #region 账户信息
        /// <summary>
        /// 当前用户账号
        /// </summary>
        public static string UserAccount = @"000001";
        /// <summary>
        /// 当前用户id
        /// </summary>
        public static string UserId = "00000000-0000-0000-0000-000000000001";
        /// <summary>
        /// 用户类型
        /// </summary>
        public static UserTypes UserType = UserTypes.在成长;
        /// <summary>
        /// 当前教师id (set by the login)
        /// </summary>
        public static string TeacherId = string.Empty;
        /// <summary>
        /// 当前教师姓名
        /// </summary>
        public static string TeacherName = string.Empty;
        /// <summary>
        /// 当前教师头像
        /// </summary>
        public static string TeacherPhoto = string.Empty;
        /// <summary>
        /// 是否已登录
        /// </summary>
        public static bool IsLogin = false;
        /// <summary>
        /// 当前班级
        /// </summary>
        public static TeacherClassModel CurrentClass = null;
        /// <summary>
        /// 当前学期
        /// </summary>
        public static SemesterModel CurrentSemester = null;
        #endregion

        #region 平台相关
        /// <summary>
        /// 平台名称 (auto-start value name, cache sub-folder)
        /// </summary>
        public static string PlatName = "ClassPlat";
        /// <summary>
        /// 分页时每页的数量
        /// </summary>
        public static int OnePageCount = 20;
        /// <summary>
        /// 共享的取消令牌源: pages cancel it when they unload; ResetCancellationTokenSource gives a fresh one.
        /// </summary>
        public static CancellationTokenSource CancellationToken = new CancellationTokenSource();
        /// <summary>
        /// 重置取消令牌源
        /// </summary>
        public static void ResetCancellationTokenSource()
        {
            CancellationToken = new CancellationTokenSource();
        }
        #endregion

        #region 课件操作相关属性

        /// <summary>
        /// 当前用户学校id
        /// </summary>
        public static string SchoolId = "00000000-0000-0000-0000-000000000002";

        /// <summary>
        /// Empty until a class is chosen; callers should treat an empty string as no class
        /// selected.
        /// </summary>
        public static string ClassId = string.Empty;

        #endregion

        #region 应用程序缓存相关目录
        /// <summary>
        /// Defaults to zero until set.
        /// </summary>
        public static int GradeLevel = 0;
        /// <summary>
        /// 所有应用程序缓存目录
        /// </summary>
        public static string CacheDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// 获取本软件当前本地缓存目录地址
        /// </summary>
        public static string CacheRootDirectory
        {
            // Each read recombines the path and creates the folder if it is missing, so callers
            // can write into it without checking first.
            get
            {
                // If AssemblyTitle is empty, Path.Combine returns CacheDirectory itself, so the
                // cache falls back to the shared application data folder.
                var path = System.IO.Path.Combine(CacheDirectory, ConfigBase.AssemblyTitle);
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                return path;
            }
        }
        /// <summary>
        /// 素材缩略图缓存目录
        /// </summary>
        public static string ThumbCacheDirectory
        {
            // Reading this also creates CacheRootDirectory, so the img folder always has an
            // existing parent.
            get
            {
                var path = System.IO.Path.Combine(CacheRootDirectory, "img");
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                return path;
            }
        }
        /// <summary>
        /// 用户选择的缓存根目录 (saved per user in the ini); ResetCacheRootPath applies it.
        /// </summary>
        public static string CacheRootPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// 平台数据目录: &lt;CacheRootPath&gt;\&lt;PlatName&gt;
        /// </summary>
        public static string PlatDataDirectory
        {
            get { return Path.Combine(CacheRootPath, PlatName); }
        }
        /// <summary>
        /// 待上传数据目录
        /// </summary>
        public static string UploadDataDirectory
        {
            get { return Path.Combine(PlatDataDirectory, "UploadData"); }
        }
        /// <summary>
        /// 离线课件目录
        /// </summary>
        public static string OfflineCoursewareDirectory
        {
            get { return Path.Combine(PlatDataDirectory, "OfflineCourseware"); }
        }
        /// <summary>
        /// 用户信息ini文件 (fixed in the application data folder, since it holds CacheRootPath itself; beside,
        /// not inside, its &lt;PlatName&gt; folder, which "clear cache" deletes)
        /// </summary>
        public static string AppUserInfoIniFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PlatName + "UserInfo.ini");
        /// <summary>
        /// 应用新的缓存根目录: the caches (CacheDirectory) follow it and its data folders are created.
        /// </summary>
        public static void ResetCacheRootPath()
        {
            if (string.IsNullOrWhiteSpace(CacheRootPath))
                CacheRootPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            CacheDirectory = CacheRootPath;
            try
            {
                Directory.CreateDirectory(UploadDataDirectory);
                Directory.CreateDirectory(OfflineCoursewareDirectory);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        #endregion

        #region 软件API地址相关
        /// <summary>
        /// 软件基础API地址
        /// </summary>
        public static string SoftAPIWebSite = @"http://softapi.courseplat.example";
        #endregion

        /// <summary>
        /// 软件基础配置数据
        /// </summary>
        public static SoftInfoModel SoftConfigInfo = null;

        #region 获取程序集信息

        /// <summary>
        /// 读取程序集上的Title
        /// </summary>
        public static string AssemblyTitle
        {
            // Reflection runs again on every read; the result is not cached.
            get
            {
                // Reads from the executing assembly, which is this core library and not the host
                // application.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (!string.IsNullOrEmpty(titleAttribute.Title))
                    {
                        return titleAttribute.Title;
                    }
                }
                // Empty when the attribute is missing or has a blank title.
                return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// 滤镜 只允许图片类文件
        /// </summary>
        public static string ImageFilter = @"图片文件(*.jpg;*.png;*.bmp;*.jpeg)|*.jpg;*.png;*.bmp;*.jpeg";

        /// <summary>
        /// 滤镜 只允许视频类文件
        /// </summary>
        public static string VideoFilter = @"视频文件(*.mp4;*.avi;*.wmv;*.mov;*.flv;*.mkv)|*.mp4;*.avi;*.wmv;*.mov;*.flv;*.mkv";

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static bool IsOpenSelf=true;
        //打开活动窗口名称
        public static string OpenProgressName = "ClassPlat";

        /// <summary>
        /// 登陆返回字典
        /// </summary>
        public static object AppResourceDic =null ;

        /// <summary>
        /// 默认的是否隐藏windows任务栏
        /// </summary>
        public static bool IsShowTaskBar = false;

        /// <summary>
        /// 课件编辑/上课程序 (Growing.AuthorwareCenter.exe beside the running exe)
        /// </summary>
        public static string AuthorwareExeName = "Growing.AuthorwareCenter.exe";

        /// <summary>
        /// 启动课件编辑器/上课程序 (Growing.AuthorwareCenter.exe in the folder of the running exe) as
        /// its own process. type: 0 edit a cloud courseware, 1 start a lesson (player), 2 new courseware
        /// (coursewareId "0"). The command line is, every argument quoted:
        /// <code>
        /// Growing.AuthorwareCenter.exe &lt;type&gt; &lt;coursewareId&gt; &lt;hostWindowHandle&gt; &lt;processName&gt; &lt;teacherId&gt;
        ///     &lt;userAccount&gt; &lt;schoolId&gt; &lt;classId&gt; &lt;cacheDir&gt; &lt;softApiWebSite&gt; &lt;token&gt; [&lt;arg&gt;]
        /// </code>
        /// hostWindowHandle: decimal HWND of the host's main window (Application.Current.MainWindow,
        /// else owner), for Win32Helper.HostWindowHandle (WM_COPYDATA replies); processName: the host
        /// process name (Process.GetCurrentProcess().ProcessName); teacherId: TeacherId; userAccount: UserAccount;
        /// schoolId/classId: CurrentClass (else SchoolId/ClassId); cacheDir: CacheDirectory;
        /// softApiWebSite: SoftAPIWebSite; token: APIHelper.JwtToken; arg: arg.ToString(), only when arg is not null.
        /// Empty values are passed as "".
        /// </summary>
        /// <param name="type">0 编辑, 1 上课, 2 新建</param>
        /// <param name="coursewareId">课件id ("0" for a new one)</param>
        /// <param name="owner">调用窗口</param>
        /// <param name="arg">附加参数</param>
        public static void StartAuthorware(int type, string coursewareId, Window owner, object arg = null)
        {
            try
            {
                var exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AuthorwareExeName);
                if (!File.Exists(exePath))
                {
                    LogHelper.Error(new FileNotFoundException("课件程序不存在", exePath));
                    return;
                }
                Window host = (Application.Current != null ? Application.Current.MainWindow : null) ?? owner;
                IntPtr hwnd = host != null ? new WindowInteropHelper(host).Handle : IntPtr.Zero;
                var info = new ProcessStartInfo(exePath, BuildAuthorwareArguments(type, coursewareId, hwnd, arg))
                {
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(exePath)
                };
                Process.Start(info);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// The argument string of StartAuthorware (see there).
        /// </summary>
        public static string BuildAuthorwareArguments(int type, string coursewareId, IntPtr hostWindowHandle, object arg = null)
        {
            var args = new[]
            {
                type.ToString(),
                coursewareId,
                hostWindowHandle.ToInt64().ToString(),
                Process.GetCurrentProcess().ProcessName,
                TeacherId,
                UserAccount,
                CurrentClass != null ? CurrentClass.SchoolId : SchoolId,
                CurrentClass != null ? CurrentClass.ClassId : ClassId,
                CacheDirectory,
                SoftAPIWebSite,
                APIHelper.JwtToken
            };
            var sb = new StringBuilder();
            foreach (var a in args)
            {
                sb.Append(QuoteArgument(a)).Append(' ');
            }
            if (arg != null)
                sb.Append(QuoteArgument(arg.ToString()));
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Quotes one argument for the Windows command-line rules (CommandLineToArgvW): backslashes
        /// before a quote or at the end are doubled, quotes are escaped.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            value = value ?? string.Empty;
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// 刷新应用程序界面
        /// </summary>
        public static void DoEvents()
        {
            // Lets pending dispatcher work, such as rendering, run before this method returns, so
            // the UI updates during a long task on the UI thread.
            DispatcherFrame f = new DispatcherFrame();
            // Background priority is lower than render and input, so ExitFrames runs only after
            // those are handled, and that ends the nested frame.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Windows.Threading.DispatcherOperationCallback(ExitFrames), f);
            // Blocks inside a nested message loop until f.Continue is set to false.
            System.Windows.Threading.Dispatcher.PushFrame(f);
        }
        /// <summary>
        /// 刷新界面辅助方法
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public static object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            // The return value is ignored by the dispatcher callback.
            return null;
        }
    }
}
