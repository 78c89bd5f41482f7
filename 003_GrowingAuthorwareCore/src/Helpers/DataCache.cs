using System;
using System.IO;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// 数据缓存类
    /// </summary>
    public static class DataCache
    {

        /// <summary>
        /// 检查某个缓存数据是否存在
        /// </summary>
        /// <param name="iCacheDataDirectory">缓存目录</param>
        /// <param name="iFileName">文件名</param>
        /// <returns>存在返回true，不存在返回false</returns>
        public static bool ExsitsCacheData(string iCacheDataDirectory, string iFileName)
        {
            try
            {
                return File.Exists(Path.Combine(iCacheDataDirectory, ConfigBase.UserAccount, iFileName + ".data"));
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 保存缓存数据
        /// </summary>
        /// <param name="iCacheDataDirectory">缓存目录</param>
        /// <param name="iFileName">文件名</param>
        /// <param name="iCacheData">结果数据集</param>
        /// <returns>缓存的文件名</returns>
        public static string SaveCacheData(string iCacheDataDirectory, string iFileName, string iCacheData)
        {
            try
            {
                var cacheFilePath = Path.Combine(iCacheDataDirectory, ConfigBase.UserAccount, iFileName + ".data");
                var dir = Path.GetDirectoryName(cacheFilePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(cacheFilePath, iCacheData);
                return cacheFilePath;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 读取缓存数据
        /// </summary>
        /// <param name="iCacheDataDirectory">缓存目录</param>
        /// <param name="iFileName">文件名</param>
        /// <returns>返回缓存数据的字符串</returns>
        public static string ReadCacheData(string iCacheDataDirectory, string iFileName)
        {
            try
            {
                var cacheFilePath = Path.Combine(iCacheDataDirectory, ConfigBase.UserAccount, iFileName + ".data");
                if (File.Exists(cacheFilePath))
                {
                    return File.ReadAllText(cacheFilePath);
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 保存缓存数据到完整路径
        /// </summary>
        /// <param name="cacheFilePath">缓存文件完整路径</param>
        /// <param name="cacheData">结果数据集</param>
        /// <returns>缓存的文件名</returns>
        public static string SaveCacheData(string cacheFilePath, string cacheData)
        {
            try
            {
                var dir = Path.GetDirectoryName(cacheFilePath);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(cacheFilePath, cacheData);
                return cacheFilePath;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 读取完整路径的缓存数据
        /// </summary>
        /// <param name="cacheFilePath">缓存文件完整路径</param>
        /// <returns>返回缓存数据的字符串</returns>
        public static string ReadCacheData(string cacheFilePath)
        {
            try
            {
                return File.Exists(cacheFilePath) ? File.ReadAllText(cacheFilePath) : string.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 删除缓存数据
        /// </summary>
        /// <param name="iCacheDataDirectory">缓存目录</param>
        /// <param name="iFileName">文件名</param>
        public static void DeleteCacheData(string iCacheDataDirectory, string iFileName)
        {
            try
            {
                var cacheFilePath = Path.Combine(iCacheDataDirectory, ConfigBase.UserAccount, iFileName + ".data");
                if (File.Exists(cacheFilePath))
                {
                    File.Delete(cacheFilePath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }

        /// <summary>
        /// 删除缓存目录
        /// </summary>
        /// <param name="iCacheDataDirectory">缓存目录</param>
        /// <param name="iDirName">目录名</param>
        public static void DeleteCacheDir(string iCacheDataDirectory, string iDirName)
        {
            try
            {
                var cachePath = Path.Combine(iCacheDataDirectory, ConfigBase.UserAccount, iDirName);
                if (Directory.Exists(cachePath))
                {
                    Directory.Delete(cachePath, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
    }
}
