/*
 * Backs the settings dialog. When the window's Loaded command fires, it reads the last login
 * user's flags from an ini file, the HKCU Run registry entry and the cache folder, then fills the
 * bindable properties the view shows. Most setters write through straight away: toggling a
 * checkbox updates the ini file, the registry or ConfigBase at once, and picking a language swaps
 * the resource dictionary. Counting and clearing the cache run on background threads, and each new
 * byte total is posted back to the window's dispatcher. Password changes are checked locally
 * before being sent to the server API.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ClassPlat.Models;
using ClassPlat.Views;
using EJiang.CustomControlLibrary;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Microsoft.Win32;

namespace ClassPlat.ViewModels
{
    /// <summary>
    /// 系统设置ViewModel
    /// </summary>
    public class SysConfigViewModel : ViewModelBase
    {
        #region 变量
        /// <summary>
        /// 文件总大小
        /// </summary>
        private long fileTotalSize = 0;
        /// <summary>
        /// 记住密码
        /// </summary>
        private bool annalPassword = true;
        /// <summary>
        /// 自动登录
        /// </summary>
        private bool autoLogin = true;
        /// <summary>
        /// 缓存大小
        /// </summary>
        private string cacheSize = "0K";
        /// <summary>
        /// 语言列表
        /// </summary>
        private ObservableCollection<LanguageModel> languageList = new ObservableCollection<LanguageModel>();
        /// <summary>
        /// 旧密码
        /// </summary>
        private string oldPassword = string.Empty;
        /// <summary>
        /// 新密码
        /// </summary>
        private string newPassword = string.Empty;
        /// <summary>
        /// 确认密码
        /// </summary>
        private string secondPassword = string.Empty;
        #endregion

        #region 属性
        /// <summary>
        /// 操作ini文件帮助类
        /// </summary>
        private IniHelper iniHelper;
        /// <summary>
        /// 系统设置窗体
        /// </summary>
        private SysConfigWindow sysConfigWindow;
        /// <summary>
        /// 最后登录用户
        /// </summary>
        private string lastLoginUser;

        /// <summary>
        /// 缓存根目录
        /// </summary>
        private string cacheRootPath;
        /// <summary>
        /// 缓存根目录
        /// </summary>
        public string CacheRootPath
        {
            get { return cacheRootPath; }
            set
            {
                cacheRootPath = value;
                this.RaisePropertyChanged("CacheRootPath");
                // Setting the path also pushes it into ConfigBase and calls ResetCacheRootPath, so
                // code that reads ConfigBase follows the new folder at once. The ini copy is
                // written separately, by ChangeDirCommand only.
                ConfigBase.CacheRootPath = value;
                ConfigBase.ResetCacheRootPath();
            }
        }
        /// <summary>
        /// 记住密码
        /// </summary>
        public bool AnnalPassword
        {
            get { return annalPassword; }
            set
            {
                annalPassword = value;
                this.RaisePropertyChanged("AnnalPassword");
                // The flag is saved under the last login user's ini section only when a user name
                // was read at load. With no user name, the value is kept in memory only.
                if (lastLoginUser != null && lastLoginUser.Length > 0)
                {
                    iniHelper.WriteString(lastLoginUser, "AnnalPassword", annalPassword.ToString());
                }
                //自動登入
                if (!annalPassword)
                {
                    // Turning off remembered password also turns off auto login. This cascade goes
                    // one way only: AutoLogin=false never touches AnnalPassword, so the two
                    // setters cannot call each other endlessly.
                    AutoLogin = false;
                }
            }
        }
        /// <summary>
        /// 自动登录
        /// </summary>
        public bool AutoLogin
        {
            get { return autoLogin; }
            set
            {
                autoLogin = value;
                this.RaisePropertyChanged("AutoLogin");
                
                // Auto login needs a remembered password, so enabling it forces AnnalPassword on.
                // AnnalPassword=true does not call back into AutoLogin.
                if (autoLogin == true)
                {
                    //记住密码
                    AnnalPassword = true;
                }

                // This write happens after the AnnalPassword cascade above, so enabling auto login
                // leaves both keys True in the ini file.
                if (lastLoginUser != null && lastLoginUser.Length > 0)
                {
                    iniHelper.WriteString(lastLoginUser, "AutoLogin", autoLogin.ToString());
                }
            }
        }
        /// <summary>
        /// 开机启动
        /// </summary>
        private bool autoLanuch;
        /// <summary>
        /// 开机启动
        /// </summary>
        public bool AutoLanuch
        {
            get { return autoLanuch; }
            set
            {
                autoLanuch = value;
                this.RaisePropertyChanged("AutoLanuch");
                // Every assignment touches the registry, including the one made at load from
                // GetAutoLanuch. That assignment reapplies the state it has just read.
                if (autoLanuch == true)
                {
                    AddAutoRun();
                }
                else
                {
                    DeleteAutoRun();
                }
            }
        }
        /// <summary>
        /// 缓存大小
        /// </summary>
        public string CacheSize
        {
            get { return cacheSize; }
            set
            {
                cacheSize = value;
                this.RaisePropertyChanged("CacheSize");
            }
        }
        /// <summary>
        /// 语言列表
        /// </summary>
        public ObservableCollection<LanguageModel> LanguageList
        {
            get { return languageList; }
            set
            {
                languageList = value;
            }
        }
        /// <summary>
        /// 选中的语言
        /// </summary>
        private LanguageModel selectedLanguage;
        /// <summary>
        /// 选中的语言
        /// </summary>
        public LanguageModel SelectedLanguage
        {
            get { return selectedLanguage; }
            set
            {
                selectedLanguage = value;
                this.RaisePropertyChanged("SelectedLanguage");
                // A null selection leaves the current resources untouched, for example when the
                // stored language code matches no list entry. Any other value reloads the
                // dictionary and saves the choice.
                if (selectedLanguage != null)
                {
                    ToggleLanguage();
                }
            }
        }
        /// <summary>
        /// 旧密码
        /// </summary>
        public string OldPassword
        {
            get { return oldPassword; }
            set
            {
                oldPassword = value;
                this.RaisePropertyChanged("OldPassword");
            }
        }
        /// <summary>
        /// 新密码
        /// </summary>
        public string NewPassword
        {
            get { return newPassword; }
            set
            {
                newPassword = value;
                this.RaisePropertyChanged("NewPassword");
            }
        }
        /// <summary>
        /// 确认密码
        /// </summary>
        public string SecondPassword
        {
            get { return secondPassword; }
            set
            {
                secondPassword = value;
                this.RaisePropertyChanged("SecondPassword");
            }
        }

        /// <summary>
        /// 系统设置窗体加载事件
        /// </summary>
        public ICommand SysConfigWindowLoadedCommand
        {
            get
            {
                // The command parameter must be the SysConfigWindow itself. It is cast directly
                // and kept for the later close, dispatcher and language calls.
                return new RelayCommand<object>((x) =>
                {
                    sysConfigWindow = (SysConfigWindow)x;
                    // Blurs the owner window while the dialog is open; BtnCloseCommand removes the
                    // effect again.
                    BlurEffect myBlurEffect = new BlurEffect();
                    myBlurEffect.Radius = 6.0;
                    myBlurEffect.KernelType = KernelType.Gaussian;
                    sysConfigWindow.Owner.Effect = myBlurEffect;
                    iniHelper = new IniHelper(ConfigBase.AppUserInfoIniFilePath);
                    // The last login user names the ini section that holds that user's
                    // AnnalPassword, AutoLogin and CacheRootPath keys. It must be read before the
                    // setters below, which write back under this section.
                    lastLoginUser = iniHelper.ReadString("最后登录人", "LastLoginUser", string.Empty);
                    // Convert.ToBoolean accepts "True" or "False" in any letter case and throws
                    // FormatException for other text. The order of these two lines matters. If the
                    // ini holds AnnalPassword=False and AutoLogin=True, the first line turns
                    // AutoLogin off. The second then turns it on and forces AnnalPassword back to
                    // true, so both end up checked.
                    AnnalPassword = Convert.ToBoolean(iniHelper.ReadString(lastLoginUser, "AnnalPassword", "False"));
                    AutoLogin = Convert.ToBoolean(iniHelper.ReadString(lastLoginUser, "AutoLogin", "False"));
                    AutoLanuch = GetAutoLanuch();
                    // Assigning through the property reapplies ConfigBase.ResetCacheRootPath and
                    // sets the field that GetDirSize reads, so it has to come before the size
                    // scan.
                    CacheRootPath = ConfigBase.CacheRootPath;
                    GetDirSize();
                    // Runs last because selecting a language calls ToggleLanguage, which needs
                    // iniHelper and sysConfigWindow to be set already.
                    GetLanguageList();
                });
            }
        }
        /// <summary>
        /// 关闭窗体
        /// </summary>
        public ICommand BtnCloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Clears the blur added at load before closing, so the owner window is shown
                    // normally again.
                    sysConfigWindow.Owner.Effect = null;
                    sysConfigWindow.Close();
                });
            }
        }
        /// <summary>
        /// 更改目录
        /// </summary>
        public ICommand ChangeDirCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                    dialog.SelectedPath = cacheRootPath;
                    dialog.ShowNewFolderButton = true;
                    System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // Keeps a trailing backslash on the stored path. For example, picking
                        // D:\Cache stores D:\Cache\, while C:\ already ends in one and is kept as
                        // is.
                        if (!dialog.SelectedPath.EndsWith("\\"))
                        {
                            CacheRootPath = dialog.SelectedPath + "\\";
                        }
                        else
                        {
                            CacheRootPath = dialog.SelectedPath;
                        }
                        //保存到配置文件
                        iniHelper.WriteString(lastLoginUser, "CacheRootPath", cacheRootPath);
                    }
                });
            }
        }

        /// <summary>
        /// 打开目录
        /// </summary>
        public ICommand OpenDirCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (Directory.Exists(cacheRootPath))
                    {
                        // The path is wrapped in quotes so Explorer receives it as one argument
                        // even when it contains spaces.
                        Process.Start("Explorer.exe", string.Format("\"{0}\"", cacheRootPath));
                    }
                    else
                    {
                        EJiangMessageBox.Show((System.Windows.Application.Current.Resources["FolderNoExsit"].ToString()) + "！");
                    }
                });
            }
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        public ICommand ClearCacheCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ClearDir();
                });
            }
        }

        /// <summary>
        /// 保存修改的密码
        /// </summary>
        public ICommand SavePasswordCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The checks run in a fixed order and stop at the first failure, each with its
                    // own localized message. Lengths are measured after trimming: "  abc12 "
                    // counts as 5 characters and fails the six-character minimum.
                    if (string.IsNullOrWhiteSpace(OldPassword))
                    {
                        EJiangMessageBox.Show(System.Windows.Application.Current.Resources["PleaseInputOldPwd"].ToString() + "！");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(NewPassword))
                    {
                        EJiangMessageBox.Show(System.Windows.Application.Current.Resources["PleaseInputNewPwd"].ToString() + "！");
                        return;
                    }
                    if (NewPassword.Trim().Length < 6)
                    {
                        EJiangMessageBox.Show((System.Windows.Application.Current.Resources["NewPwdLimit"].ToString()) + "！");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(SecondPassword))
                    {
                        EJiangMessageBox.Show((System.Windows.Application.Current.Resources["PleaseInputNewPwdAgain"].ToString()) + "！");
                        return;
                    }
                    if (SecondPassword.Trim().Length < 6)
                    {
                        EJiangMessageBox.Show((System.Windows.Application.Current.Resources["NewPwdLimit"].ToString()) + "！");
                        return;
                    }
                    // The comparison uses trimmed text, so "secret1" and " secret1 " match. The
                    // trimmed values are also what the API receives.
                    if (NewPassword.Trim() != SecondPassword.Trim())
                    {
                        EJiangMessageBox.Show(System.Windows.Application.Current.Resources["PwdDifference"].ToString() + "！");
                        return;
                    }
                    UpdatePasswordModel paramsModel = new UpdatePasswordModel()
                    {
                        TeacherId = ConfigBase.TeacherId,
                        OldPassword = OldPassword.Trim(),
                        newPassword = NewPassword.Trim(),
                    };
                    // A null result is shown as the generic update error; otherwise the returned
                    // text selects the message.
                    object result = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.UpdatePassword, JsonHelper.ToJson(paramsModel));
                    if (result != null)
                    {
                        string msg = Application.Current.Resources["UpdatePwdError"].ToString() + "！";
                        // Result "0" shows the wrong-old-password message, "1" success and "2"
                        // failure. Any other text keeps the generic UpdatePwdError message set
                        // just above.
                        switch (result.ToString())
                        {
                            case "0":
                                {
                                    msg = Application.Current.Resources["OldPwdError"].ToString() + "！";
                                    break;
                                }
                            case "1":
                                {
                                    msg = Application.Current.Resources["UpdatePwdSuccess"].ToString() + "！";
                                    break;
                                }
                            case "2":
                                {
                                    msg = Application.Current.Resources["UpdatePwdFail"].ToString() + "！";
                                    break;
                                }
                        }
                        EJiangMessageBox.Show(msg);
                    }
                    else
                    {
                        EJiangMessageBox.Show(System.Windows.Application.Current.Resources["UpdatePwdError"].ToString() + "！");
                    }
                });
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 获取是否开机启动
        /// </summary>
        /// <returns></returns>
        private bool GetAutoLanuch()
        {
            // Reports only whether HKCU\Software\Microsoft\Windows\CurrentVersion\Run has a value
            // named ConfigBase.PlatName; the value's content is not compared with the running
            // executable. If the Run key is missing, OpenSubKey returns null and the following
            // exception is caught, giving false.
            try
            {
                RegistryKey local = Registry.CurrentUser;
                RegistryKey run = local.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
                Object result = run.GetValue(ConfigBase.PlatName);
                local.Close();
                local.Dispose();
                run.Close();
                run.Dispose();
                return result == null ? false : true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 开机启动
        /// </summary>
        private void AddAutoRun()
        {
            try
            {
                RegistryKey local = Registry.CurrentUser;
                RegistryKey run = local.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                // MainModule.FileName is already a full path, so Path.Combine returns it unchanged
                // and the current directory has no effect on the result.
                string exePath = Path.Combine(Environment.CurrentDirectory, Process.GetCurrentProcess().MainModule.FileName);
                // SetValue overwrites any existing value with the same name, so enabling this
                // repeatedly leaves a single entry.
                run.SetValue(ConfigBase.PlatName, exePath);
                local.Close();
                local.Dispose();
                run.Close();
                run.Dispose();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        /// <summary>
        /// 取消开机启动
        /// </summary>
        private void DeleteAutoRun()
        {
            try
            {
                RegistryKey local = Registry.CurrentUser;
                RegistryKey run = local.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                // The existence check, plus throwOnMissingValue=false, means disabling does
                // nothing when no entry was ever created.
                if (run.GetValue(ConfigBase.PlatName) != null)
                {
                    run.DeleteValue(ConfigBase.PlatName, false);
                }
                local.Close();
                local.Dispose();
                run.Close();
                run.Dispose();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 获取语言列表
        /// </summary>
        private void GetLanguageList()
        {
            // Only two languages are offered. Each LanguageValue must match a file name under
            // /lang/, because ToggleLanguage builds the resource URI from it.
            languageList.Add(new LanguageModel()
            {
                LanguageValue = "zh-CN",
                LanguageName = "简体中文"
            });
            languageList.Add(new LanguageModel()
            {
                LanguageValue = "en-US",
                LanguageName = "English"
            });
            // Falls back to zh-CN when the ini has no stored choice. Assigning SelectedLanguage
            // then triggers ToggleLanguage, which reloads and rewrites this same value.
            string lang = iniHelper.ReadString("Language", "SelectedLanguage", "zh-CN");
            SelectedLanguage = languageList.FirstOrDefault(t => t.LanguageValue == lang);
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        private void ToggleLanguage()
        {
            try
            {
                Application.Current.Resources.MergedDictionaries[0] = new ResourceDictionary
                {
                    Source = new Uri(@"pack://application:,,,/lang/" + selectedLanguage.LanguageValue + ".xaml", UriKind.RelativeOrAbsolute)
                };
                // The choice is saved under a shared Language section rather than per user, and
                // only after the dictionary has loaded. If loading fails, the error is logged and
                // nothing is saved.
                iniHelper.WriteString("Language", "SelectedLanguage", selectedLanguage.LanguageValue);
                sysConfigWindow.OnToggleLanguage();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 获取该系统所在目录大小
        /// </summary>
        private void GetDirSize()
        {
            // Counting runs on a background thread so a large cache does not freeze the dialog.
            // IsBackground means this thread does not keep the process alive at exit.
            Thread thread = new Thread(() =>
            {
                // Only the PlatName subfolder of the cache root is measured; if it does not exist,
                // CacheSize stays at its current text.
                string dataDirPath = cacheRootPath + "\\" + ConfigBase.PlatName;
                if (Directory.Exists(dataDirPath))
                {
                    GetAllFiles(dataDirPath);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="iDirPath"></param>
        private void GetAllFiles(string iDirPath)
        {
            try
            {
                DirectoryInfo fileDir = new DirectoryInfo(iDirPath);
                foreach (FileInfo fileInfo in fileDir.GetFiles())
                {
                    // The total grows as files are found, and each file posts a refresh, so
                    // CacheSize climbs while the scan runs. BeginInvoke hands the property change
                    // to the window's dispatcher thread, because it is raised from this worker
                    // thread.
                    fileTotalSize += fileInfo.Length;
                    sysConfigWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CacheSize = FileHelper.GetFileSize(fileTotalSize);
                    }));
                }
                // Recurses into each subfolder. An exception in one folder is logged and ends only
                // that folder's count; the caller's loop carries on with the sibling folders.
                foreach (DirectoryInfo secondDir in fileDir.GetDirectories())
                {
                    GetAllFiles(secondDir.FullName);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 清空目录下所有文件
        /// </summary>
        private void ClearDir()
        {
            Thread thread = new Thread(() =>
            {
                // Clears the same PlatName subfolder that GetDirSize measures, also on a
                // background thread.
                string dataDirPath = cacheRootPath + "\\" + ConfigBase.PlatName;
                if (Directory.Exists(dataDirPath))
                {
                    DeleteAllFiles(dataDirPath);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 删除所有文件
        /// </summary>
        /// <param name="iDirPath"></param>
        private void DeleteAllFiles(string iDirPath)
        {
            try
            {
                var fileDir = new DirectoryInfo(iDirPath);
                // For an empty folder the file and subfolder steps are skipped, and only the final
                // Delete runs.
                var fileArr = fileDir.GetFileSystemInfos();
                if (fileArr.Length > 0)
                {
                    FileInfo[] fileInfoArr = fileDir.GetFiles();
                    if (fileInfoArr.Length > 0)
                    {
                        foreach (FileInfo fileInfo in fileInfoArr)
                        {
                            fileInfo.Delete();
                            // Takes each deleted file off the shared total, clamped at zero. The
                            // shown size therefore counts down toward 0K and never displays a
                            // negative value.
                            fileTotalSize -= fileInfo.Length;
                            if (fileTotalSize < 0)
                            {
                                fileTotalSize = 0;
                            }
                            sysConfigWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                CacheSize = FileHelper.GetFileSize(fileTotalSize);
                            }));
                        }
                    }
                    DirectoryInfo[] dirInfoArr = fileDir.GetDirectories();
                    if (dirInfoArr.Length > 0)
                    {
                        foreach (DirectoryInfo dirInfo in dirInfoArr)
                        {
                            DeleteAllFiles(dirInfo.FullName);
                        }
                    }
                }
                // Runs after the files and subfolders are gone, because DirectoryInfo.Delete()
                // without recursion needs an empty folder. This also removes the top PlatName
                // folder itself. Any failure, such as a locked file, is logged and leaves that
                // folder and its remaining content in place.
                fileDir.Delete();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        #endregion
    }
}
