/*
 * Drives a WPF login window: the loaded command reads the last user's saved settings from an INI
 * file, fills the fields, and may start logging in at once. A login starts the "StoryboardLogin"
 * animation, and only when it completes is the credential check posted to the API on a background
 * task. The task's result is sent back to the window's dispatcher, which either stores the session
 * in ConfigBase and the INI file or plays the cancel animation. The window, storyboards and INI
 * helper are captured in the loaded command, so the other commands depend on it having run first.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using ClassPlat.Views;

namespace ClassPlat.ViewModels
{
    /// <summary>
    /// Its fields are filled in by LoginWindowLoadedCommand, and the login flow runs through
    /// LoginOn, storyboardLogin_Completed, then LoginSuccess or CancelLogin.
    /// </summary>
    public class LoginWindowViewModel : ViewModelBase
    {
        private IniHelper iniHelper;
        private LoginWindow loginWindow;
        private Button btnCancel;
        private Storyboard storyboardLogin;
        private Storyboard storyboardCancelLogin;
        /// <summary>
        /// Each login attempt replaces this source, so the cancel command only affects the attempt
        /// currently in flight.
        /// </summary>
        private CancellationTokenSource cts;
        private string password = string.Empty;
        private bool annalPassword = true;
        /// <summary>
        /// This starts true, but the loaded command overwrites it from the INI file, where a
        /// missing key means false.
        /// </summary>
        private bool autoLogin = true;
        private int operateType = 0;
        private string userName;
        public string UserName
        {
            get { return userName; }
            // Changing the user clears the password and loads that user's photo from the INI
            // section named after them, which relies on iniHelper having been created by the
            // loaded command.
            set
            {
                userName = value;
                base.RaisePropertyChanged("UserName");
                Password = string.Empty;
                if (value != null)
                {
                    //教师头像
                    UserFace = iniHelper.ReadString(value, "TeacherPhoto", string.Empty);
                }
            }
        }
        private string userFace;
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                base.RaisePropertyChanged("Password");
            }
        }
        public bool AnnalPassword
        {
            get { return annalPassword; }
            set
            {
                annalPassword = value;
                base.RaisePropertyChanged("AnnalPassword");
            }
        }
        public bool AutoLogin
        {
            get { return autoLogin; }
            // Turning auto-login on forces password saving on, because auto-login on the next
            // start needs the stored password.
            set
            {
                autoLogin = value;
                base.RaisePropertyChanged("AutoLogin");
                if (autoLogin)
                {
                    AnnalPassword = true;
                }
            }
        }
        public string UserFace
        {
            get { return userFace; }
            set
            {
                userFace = value;
                base.RaisePropertyChanged("UserFace");
            }
        }
        /// <summary>
        /// Raises no change notification; it is read only once, at load time, where 0 allows
        /// auto-login.
        /// </summary>
        public int OperateType
        {
            get { return operateType; }
            set
            {
                operateType = value;
            }
        }
        //登录
        public ICommand LoginCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    LoginOn();
                });
            }
        }

        public ICommand CancelLoginCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Cancelling does not stop a request already sent; the continuation checks the
                    // flag and drops the result.
                    if (cts != null)
                    {
                        cts.Cancel();
                    }
                    //登录新账户ESC则还原登录老账户
                    ConfigBase.UserAccount = iniHelper.ReadString("最后登录人", "LastLoginUser", string.Empty);
                    // ConfigBase.UserAccount is reset to the last saved user, and that user's name
                    // and photo are reloaded only when the name in the box is still that user.
                    if (userName == ConfigBase.UserAccount)
                    {
                        ConfigBase.TeacherName = iniHelper.ReadString(userName, "TeacherName", string.Empty);
                        ConfigBase.TeacherPhoto = iniHelper.ReadString(userName, "TeacherPhoto", string.Empty);
                        UserFace = ConfigBase.TeacherPhoto;
                        ConfigBase.IsLogin = false;
                    }
                    CancelLogin();
                });
            }
        }

        //加载登录窗口事件
        public ICommand LoginWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    //获取控件
                    loginWindow = (LoginWindow)x;
                    // Completion of this animation is what sends the request, so LoginOn does no
                    // network work itself.
                    storyboardLogin = (Storyboard)loginWindow.FindResource("StoryboardLogin");
                    storyboardLogin.Completed += new EventHandler(storyboardLogin_Completed);
                    storyboardCancelLogin = (Storyboard)loginWindow.FindResource("StoryboardCancelLogin");
                    btnCancel = (Button)loginWindow.FindName("btnCancel");

                    //读取配置文件
                    iniHelper = new IniHelper(ConfigBase.AppUserInfoIniFilePath);
                    string UserAccount = iniHelper.ReadString("最后登录人", "LastLoginUser", string.Empty);
                    // AnnalPassword is read before AutoLogin because the AutoLogin setter may
                    // force it to true, so a stored AutoLogin=True overrides AnnalPassword=False;
                    // Convert.ToBoolean accepts "True"/"False" in any letter case.
                    AnnalPassword = Convert.ToBoolean(iniHelper.ReadString(UserAccount, "AnnalPassword", "False"));
                    AutoLogin = Convert.ToBoolean(iniHelper.ReadString(UserAccount, "AutoLogin", "False"));

                    //获取缓存路径
                    ConfigBase.CacheRootPath = iniHelper.ReadString(UserAccount, "CacheRootPath", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                    //重置缓存目录
                    ConfigBase.ResetCacheRootPath();

                    // Setting UserName clears Password, so the saved password has to be restored
                    // after this line and not before it.
                    UserName = iniHelper.ReadString(UserAccount, "UserName", string.Empty);
                    // Reads the photo again from the last user's section, which can differ from
                    // the section named by the stored UserName value.
                    UserFace = iniHelper.ReadString(UserAccount, "TeacherPhoto", string.Empty);

                    //是否保存密码
                    if (annalPassword)
                    {
                        string enPwd = iniHelper.ReadString(UserAccount, "Password", string.Empty);
                        // The local copy is DES-encrypted rather than hashed, because it must be
                        // turned back into the plain password to fill the box.
                        Password = DESEncryptHelper.Decrypt(enPwd);

                    }
                    //是否自动登录
                    if (operateType == 0 && autoLogin)
                    {
                        LoginOn();
                    }
                });
            }
        }

        //关闭按钮
        public ICommand BtnCloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CloseWindow();
                });
            }
        }

        //登录
        void storyboardLogin_Completed(object sender, EventArgs e)
        {
            cts = new CancellationTokenSource();
            // The request uses an MD5 hash of the password plus device and OS details, and it runs
            // off the UI thread so the window stays responsive.
            Task<LoginResultModel> task = new Task<LoginResultModel>(() =>
            {
                #region 验证登录

                //桌面端教师登录
                LoginModel submodel = new LoginModel()
                {
                    UserName = userName.Trim(),
                    Password = MD5EncryptHelper.Encry(Password),
                    DeviceId = ComputerHelper.GetHardwareCode(),
                    OSName = ComputerHelper.GetOSVersion(),
                    AppId=APIHelper.AppID,
                    //note: 软件版本号设置
                    VersionName = Assembly.GetExecutingAssembly().GetName().Version.ToString()
                }; 
                object result = APIHelper.Post(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.ValidLogin,
                    JsonHelper.ToJson(submodel));
                // A null reply from the API gives a null result, which the continuation shows as a
                // connection timeout.
                if (result != null)
                {
                    LoginResultModel model = JsonHelper.ToObject<LoginResultModel>(result.ToString());
                    return model;
                }

                return null;
                #endregion
            }, cts.Token);
            // The continuation runs on a pool thread, so every UI action below is marshalled
            // through the window's dispatcher.
            task.ContinueWith((t) =>
            {
                if (!cts.IsCancellationRequested)
                {
                    // Checking Status before Result means a faulted task goes to the timeout
                    // branch instead of reading Result.
                    if (t.Status == TaskStatus.RanToCompletion && t.Result != null)
                    {
                        LoginResultModel teacherLoginModel = t.Result;
                        loginWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            switch (teacherLoginModel.LoginStatus)
                            {
                                case E_LoginResult.UserNotExist:
                                    EJiangMessageBox.Show(Application.Current.Resources["UserNoExist"].ToString() + "！");
                                    CancelLogin();
                                    break;

                                case E_LoginResult.PwdWrong:
                                    EJiangMessageBox.Show(Application.Current.Resources["PwdError"].ToString() + "！");
                                    CancelLogin();
                                    break;

                                case E_LoginResult.Success:
                                // BindStudentClass is handled the same way as Success.
                                case E_LoginResult.BindStudentClass:
                                    LoginSuccess(teacherLoginModel);
                                    break;

                                case E_LoginResult.NeedUnlock:
                                    CancelLogin();
                                    // The login animation is reversed first, then a non-modal
                                    // device activation window for the returned teacher is shown
                                    // above the login window.
                                    DeviceActiveTipWindow window = new DeviceActiveTipWindow(teacherLoginModel.TeacherId);
                                    window.Closed += new EventHandler(window_Closed);
                                    window.Owner = loginWindow;
                                    window.Show();
                                    break;
                            }
                        }));
                    }
                    else
                    {
                        loginWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            EJiangMessageBox.Show(Application.Current.Resources["ConnectTimeout"].ToString());
                            CancelLogin();
                        }));
                    }
                }
            });
            task.Start();
        }

        void window_Closed(object sender, EventArgs e)
        {
            // Brings the login window back to the front after the activation window closes.
            loginWindow.Activate();
        }

        private void LoginOn()
        {
            string msg;
            // Empty or whitespace-only input shows a localized prompt and does not start the
            // animation.
            if (string.IsNullOrEmpty(userName.Trim()))
            {
                msg = Application.Current.Resources["InputUserName"].ToString() + "！";
                EJiangMessageBox.Show(msg);
            }
            else if (string.IsNullOrEmpty(Password.Trim()))
            {
                msg = Application.Current.Resources["InputUserPwd"].ToString() + "！";
                EJiangMessageBox.Show(msg);
            }
            else
            {
                storyboardLogin.Begin();
            }
        }

        //登录成功
        private void LoginSuccess(LoginResultModel iModel)
        {
            // The session is published in ConfigBase, and the token in APIHelper, before anything
            // is written to disk.
            ConfigBase.UserAccount = userName;
            ConfigBase.TeacherId = iModel.TeacherId;
            ConfigBase.TeacherName = iModel.TeacherName;
            ConfigBase.TeacherPhoto = iModel.HeadPhoto;
            APIHelper.JwtToken = iModel.Token;
           
            UserFace = ConfigBase.TeacherPhoto;
            //登录标识
            ConfigBase.IsLogin = true;
            // The trimmed password is stored DES-encrypted, and only if AnnalPassword is set.
            string tempPwd = Password.Trim();
            tempPwd = DESEncryptHelper.Encrypt(tempPwd);

            //保存本次登录信息
            iniHelper.WriteString(userName, "UserId", ConfigBase.TeacherId);
            iniHelper.WriteString(userName, "AnnalPassword", annalPassword.ToString());
            iniHelper.WriteString(userName, "TeacherName", ConfigBase.TeacherName);
            iniHelper.WriteString(userName, "TeacherPhoto", ConfigBase.TeacherPhoto);
            iniHelper.WriteString(userName, "CacheRootPath", ConfigBase.CacheRootPath);

            // Records this user as the one the loaded command will prefill next time.
            iniHelper.WriteString("最后登录人", "LastLoginUser", userName);
            iniHelper.WriteString(userName, "UserName", userName.Trim());

            //保存密码
            if (annalPassword)
            {
                iniHelper.WriteString(userName, "Password", tempPwd);
            }
            else
            {
                iniHelper.DeleteKey(userName, "Password");
            }

            //记录当前登录时间
            DateTime lastRunTime = DateTime.Parse(iniHelper.ReadString("OfflineLimit", "LastRunTime", DateTime.Now.ToString()));
            iniHelper.WriteString("OfflineLimit", "LimitTime", lastRunTime.AddDays(10).ToString());

            //保存是否自动登录
            if (autoLogin)
            {
                // AutoLogin is saved only when true; when off the key is deleted, so the loaded
                // command falls back to "False".
                iniHelper.WriteString(userName, "AutoLogin", autoLogin.ToString());
            }
            else
            {
                iniHelper.DeleteKey(userName, "AutoLogin");
            }
            CloseWindow();
        }

        private void CancelLogin()
        {
            // Clears the login flag and plays the reverse animation so the user can edit the
            // fields and retry.
            ConfigBase.IsLogin = false;
            storyboardCancelLogin.Begin();
        }

        private void CloseWindow()
        {
            loginWindow.Close();
        }
    }
}
