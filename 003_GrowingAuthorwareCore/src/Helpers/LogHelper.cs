using System;
using System.IO;
using System.Text;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// 日志帮助类: one text file per day under &lt;CacheDirectory&gt;\&lt;PlatName&gt;\Log.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object locker = new object();

        /// <summary>
        /// 日志目录
        /// </summary>
        private static string LogDirectory
        {
            get { return Path.Combine(ConfigBase.CacheDirectory, ConfigBase.PlatName, "Log"); }
        }

        /// <summary>
        /// 当天的日志文件
        /// </summary>
        private static string LogFilePath
        {
            get { return Path.Combine(LogDirectory, DateTime.Now.ToString("yyyyMMdd") + ".log"); }
        }

        /// <summary>
        /// 记录错误; also callable as ex.Error()
        /// </summary>
        public static void Error(this Exception ex)
        {
            if (ex == null) return;
            Write("ERROR", ex.ToString());
        }

        /// <summary>
        /// 记录信息
        /// </summary>
        public static void Info(string message)
        {
            Write("INFO", message);
        }

        /// <summary>
        /// 初始化日志模块 (creates the log folder)
        /// </summary>
        public static void Open()
        {
            try
            {
                Directory.CreateDirectory(LogDirectory);
            }
            catch (Exception ex)
            {
                Error(ex);
            }
        }

        private static void Write(string level, string message)
        {
            try
            {
                lock (locker)
                {
                    Directory.CreateDirectory(LogDirectory);
                    File.AppendAllText(LogFilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, message, Environment.NewLine), Encoding.UTF8);
                }
            }
            catch
            {
                // logging must never throw
            }
        }
    }
}
