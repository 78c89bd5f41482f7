/*
 * Keeps the list of coursewares cached for offline use. Each id has a package id.ga and a record
 * id.data in the offline directory, and LoadData rebuilds the list from those files while keeping
 * entries that are still waiting or caching. New caches arrive through the MvvmLight messenger
 * into Download, which lists the courseware and adds it to a queue shared by every instance of
 * this view model. StartNext lets only one cache run at a time. Each listed model's CacheStatus
 * changes and error events come back here and are handled on the creating thread, where the shown
 * size is recomputed and the next queued cache starts.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    /// <summary>
    /// 离线课件VM：ConfigBase.OfflineCoursewareDirectory 下缓存的课件（id.ga 课件包 + id.data 缓存记录）
    /// </summary>
    public class UCOfflineCourseViewModel : ViewModelBase
    {
        #region << 字段、属性 >>

        private ObservableCollection<DownloadViewModel> coursewareList = new ObservableCollection<DownloadViewModel>();
        /// <summary>
        /// 离线课件列表（含正在缓存的课件）
        /// </summary>
        public ObservableCollection<DownloadViewModel> CoursewareList
        {
            get { return coursewareList; }
            set { coursewareList = value; RaisePropertyChanged("CoursewareList"); }
        }

        /// <summary>
        /// Shown as megabytes with one decimal; it reads 0MB until the first LoadData.
        /// </summary>
        private string cacheSize = "0MB";
        /// <summary>
        /// 离线课件包占用空间
        /// </summary>
        public string CacheSize
        {
            get { return cacheSize; }
            set { cacheSize = value; RaisePropertyChanged("CacheSize"); }
        }

        private bool isEmpty = true;
        /// <summary>
        /// 无离线课件
        /// </summary>
        public bool IsEmpty
        {
            get { return isEmpty; }
            set { isEmpty = value; RaisePropertyChanged("IsEmpty"); }
        }

        /// <summary>
        /// 视图（UCOfflineCourse）
        /// </summary>
        private object view;

        /// <summary>
        /// 创建本VM的（界面）线程，缓存失败的通知回到这里处理列表
        /// </summary>
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        /// <summary>
        /// Caches run one at a time, whichever offline view took them (SerializeHelper's relationship list is shared):
        /// the others wait here in order (E_CacheStatus.Wait). Guarded by itself.
        /// </summary>
        private static readonly List<DownloadViewModel> waiting = new List<DownloadViewModel>();

        /// <summary>
        /// The cache started last; another starts once it has left Wait/Cacheing.
        /// </summary>
        private static DownloadViewModel running;

        #endregion

        #region << 构造函数 >>
        /// <summary>
        /// Field initializers run as part of this constructor, so the context is captured on the
        /// constructing thread. On a thread without a context it is null, and the handlers then run
        /// inline.
        /// </summary>
        public UCOfflineCourseViewModel()
        {
            // 课件详情的“缓存”按钮发送 DownloadViewModel，在此接收并开始缓存
            Messenger.Default.Register<DownloadViewModel>(this, Download);
        }
        #endregion

        #region << 命令 >>
        /// <summary>
        /// 加载命令
        /// </summary>
        public ICommand UCOfflineCourseLoadedCommand => new RelayCommand<object>(x =>
        {
            // The view is stored for StartCourseCommand, which looks up its window to pass along
            // when starting the lesson.
            view = x;
            LoadData();
        });

        /// <summary>
        /// 离线上课
        /// </summary>
        public ICommand StartCourseCommand => new RelayCommand<object>(x =>
        {
            DownloadViewModel model = x as DownloadViewModel;
            // Only a courseware that has finished caching can be started. Its package path from
            // GetPackagePath is passed along.
            if (model == null || model.CacheStatus != E_CacheStatus.Cached) return;
            ConfigBase.StartAuthorware(1, model.Couseware.Id, Window.GetWindow(view as DependencyObject), GetPackagePath(model.Couseware.Id));
        });

        /// <summary>
        /// 删除离线课件
        /// </summary>
        public ICommand DeleteCommand => new RelayCommand<object>(x =>
        {
            DownloadViewModel model = x as DownloadViewModel;
            // A courseware in Cacheing cannot be deleted, but one still in Wait can.
            if (model == null || model.CacheStatus == E_CacheStatus.Cacheing) return;
            if (EJiangMessageBox.Show(Application.Current.Resources["IsDeleteOfflineCourseware"].ToString(), string.Empty, EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.Yes)
            {
                Delete(model);
            }
        });
        #endregion

        #region << 方法 >>
        /// <summary>
        /// 读取离线课件：每个有课件包的 id.data；正在缓存或等待缓存的课件保留在列表中
        /// </summary>
        public void LoadData()
        {
            // Entries in Wait or Cacheing are held aside and re-added after the files are read. A
            // record file with the same id is skipped, so each id appears only once.
            var caching = CoursewareList.Where(IsPending).ToList();
            CoursewareList.Clear();
            string dir = ConfigBase.OfflineCoursewareDirectory;
            if (Directory.Exists(dir))
            {
                // Records are read newest first by last write time. A record whose package is
                // missing is not listed.
                foreach (var file in Directory.GetFiles(dir, "*.data").OrderByDescending(t => File.GetLastWriteTime(t)))
                {
                    string id = Path.GetFileNameWithoutExtension(file);
                    string package = GetPackagePath(id);
                    if (!File.Exists(package) || caching.Any(t => t.Couseware.Id == id)) continue;
                    DownloadViewModel model = null;
                    try
                    {
                        // A record that cannot be read or parsed is logged and skipped, so it does
                        // not stop the load.
                        model = JsonHelper.ToObject<DownloadViewModel>(DataCache.ReadCacheData(file));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                    if (model == null || model.Couseware == null) continue;
                    CoursewareList.Add(model);
                }
            }
            foreach (var item in caching)
            {
                // Each insert goes to the top, so held entries end up above the records in reverse
                // order. Example: held [A, B] becomes B, A, then the records.
                CoursewareList.Insert(0, item);
            }
            UpdateCacheSize();
            IsEmpty = CoursewareList.Count == 0;
        }

        /// <summary>
        /// 离线课件包占用空间: the packages of the cached coursewares listed
        /// </summary>
        private void UpdateCacheSize()
        {
            // Only Cached entries whose package still exists are counted. Example: packages of
            // 1,048,576 and 2,621,440 bytes total 3,670,016 bytes, which is shown as 3.5MB.
            long size = CoursewareList.Where(t => t.CacheStatus == E_CacheStatus.Cached && File.Exists(GetPackagePath(t.Couseware.Id)))
                .Sum(t => new FileInfo(GetPackagePath(t.Couseware.Id)).Length);
            CacheSize = string.Format("{0:F1}MB", size / 1024.0 / 1024.0);
        }

        private static bool IsPending(DownloadViewModel model)
        {
            return model.CacheStatus == E_CacheStatus.Wait || model.CacheStatus == E_CacheStatus.Cacheing;
        }

        /// <summary>
        /// 缓存课件（同一课件正在缓存或等待时不重复开始）
        /// </summary>
        public void Download(DownloadViewModel model)
        {
            if (model == null || model.Couseware == null) return;
            if (CoursewareList.Any(t => t.Couseware.Id == model.Couseware.Id && IsPending(t))) return;
            // An older entry for the same id, such as a finished cache, is replaced, so the id is
            // listed once and at the top.
            var old = CoursewareList.FirstOrDefault(t => t.Couseware.Id == model.Couseware.Id);
            if (old != null) CoursewareList.Remove(old);
            CoursewareList.Insert(0, model);
            IsEmpty = false;
            // Removing the handler before adding it keeps exactly one handler of this instance on
            // the model, even when the same model is sent again.
            model.DownloadError -= Model_DownloadError;
            model.DownloadError += Model_DownloadError;
            model.PropertyChanged -= Model_PropertyChanged;
            model.PropertyChanged += Model_PropertyChanged;
            // 另一个离线视图已开始（或排入）缓存的课件只加入列表
            if (IsPending(model)) return;
            lock (waiting)
            {
                // The status is set under the same lock as the enqueue, so StartNext sees both
                // changes or neither.
                model.CacheStatus = E_CacheStatus.Wait;
                waiting.Add(model);
            }
            StartNext();
        }

        /// <summary>
        /// Starts the first waiting cache when none is running.
        /// </summary>
        private static void StartNext()
        {
            DownloadViewModel next = null;
            lock (waiting)
            {
                // Nothing else starts while the last started cache is still Wait or Cacheing. When
                // its status leaves those states, Model_PropertyChanged calls this method again.
                if (running != null && IsPending(running)) return;
                // A waiting courseware that was deleted meanwhile is no longer Wait and is skipped.
                while (next == null && waiting.Count > 0)
                {
                    if (waiting[0].CacheStatus == E_CacheStatus.Wait) next = waiting[0];
                    waiting.RemoveAt(0);
                }
                // running becomes null when the queue is empty, so the next Download starts its
                // cache at once.
                running = next;
            }
            // The cache is begun after the lock is released, so the lock is not held while it
            // starts.
            if (next != null) next.LoadCoursewareInfo();
        }

        /// <summary>
        /// A cache ended (cached, or failed back to None): the size shown is recomputed and the next waiting one starts.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DownloadViewModel model = (DownloadViewModel)sender;
            // Only a CacheStatus change to a state other than Wait or Cacheing counts as the end
            // of a cache; other property changes are ignored.
            if (e.PropertyName != "CacheStatus" || IsPending(model)) return;
            SendOrPostCallback ended = o =>
            {
                UpdateCacheSize();
                // Every view that lists the model runs this. Once the next cache is running and
                // still Wait or Cacheing, further calls return at the running check.
                StartNext();
            };
            // Posted to the creating thread when it had a context, because bound properties are
            // changed here; otherwise it runs inline on the thread that raised the event.
            if (context != null) context.Post(ended, null); else ended(null);
        }

        /// <summary>
        /// 缓存失败：课件标为未缓存并移出列表
        /// </summary>
        private void Model_DownloadError(object sender, EventArgs e)
        {
            DownloadViewModel model = (DownloadViewModel)sender;
            SendOrPostCallback fail = o =>
            {
                // With None the entry no longer counts as pending for Download or StartNext.
                model.CacheStatus = E_CacheStatus.None;
                CoursewareList.Remove(model);
                IsEmpty = CoursewareList.Count == 0;
            };
            if (context != null) context.Post(fail, null); else fail(null);
        }

        /// <summary>
        /// 删除课件包、其解压目录（~$id.ga，上课时 ImportWindow 所建）及其缓存记录
        /// </summary>
        public void Delete(DownloadViewModel model)
        {
            string id = model.Couseware.Id;
            if (File.Exists(GetPackagePath(id))) File.Delete(GetPackagePath(id));
            // The unpacked directory is deleted recursively, together with everything in it.
            string unpacked = Path.Combine(ConfigBase.OfflineCoursewareDirectory, "~$" + id + ".ga");
            if (Directory.Exists(unpacked)) Directory.Delete(unpacked, true);
            string data = Path.Combine(ConfigBase.OfflineCoursewareDirectory, id + ".data");
            if (File.Exists(data)) File.Delete(data);
            // Resetting the status takes the entry out of the pending set. LoadData therefore does
            // not keep it, and with its files gone it drops from the list.
            model.CacheStatus = E_CacheStatus.None;
            LoadData();
        }

        /// <summary>
        /// 课件包路径
        /// </summary>
        public static string GetPackagePath(string id)
        {
            // Example: id abc gives abc.ga in the offline directory.
            return Path.Combine(ConfigBase.OfflineCoursewareDirectory, id + ".ga");
        }

        public override void Cleanup()
        {
            // Unregistering stops the messenger from calling Download on a view model that has
            // been cleaned up.
            Messenger.Default.Unregister<DownloadViewModel>(this);
            base.Cleanup();
        }
        #endregion
    }
}
