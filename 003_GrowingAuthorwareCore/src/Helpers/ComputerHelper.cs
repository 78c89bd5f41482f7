using System;
using System.Management;
using System.Net.NetworkInformation;

namespace Growing.AuthorwareCore.Helpers
{
    /// <summary>
    /// 计算机信息帮助类
    /// </summary>
    public static class ComputerHelper
    {
        /// <summary>
        /// 是否连接网络 (any network interface up other than loopback/tunnel)
        /// </summary>
        public static bool IsConnect()
        {
            try
            {
                return NetworkInterface.GetIsNetworkAvailable();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 机器码: upper-case MD5 of the CPU id, the main board serial and the first disk serial
        /// (WMI); the device id sent with the login.
        /// </summary>
        public static string GetHardwareCode()
        {
            var code = ReadWmi("Win32_Processor", "ProcessorId")
                + "|" + ReadWmi("Win32_BaseBoard", "SerialNumber")
                + "|" + ReadWmi("Win32_DiskDrive", "SerialNumber");
            if (code == "||")
                code = Environment.MachineName;
            return MD5EncryptHelper.GetMD5HashFromStr(code).ToUpper();
        }

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public static string GetOSVersion()
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    var name = key == null ? null : key.GetValue("ProductName") as string;
                    if (!string.IsNullOrEmpty(name))
                        return name;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return Environment.OSVersion.VersionString;
        }

        private static string ReadWmi(string wmiClass, string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        var value = mo[property];
                        if (value != null && value.ToString().Trim().Length > 0)
                            return value.ToString().Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return string.Empty;
        }
    }
}
