using Growing.AuthorwareCore.Models;
using System;
using System.Reflection;
using System.IO;
using System.Windows;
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
