// Stand-in for EJiang.SharePluginLibrary.ViewModels.UCFileUploadViewModel (outside library): the upload list. It collects the upload groups
// the shell caches under ConfigBase.UploadDataDirectory and sends through the MVVM Light Messenger, and sends them one at a time: each file
// to the file server (APIMethod.UploadFile), then a course record's GroupContent to APIMethod.AddCourseRecord. A sent group leaves the list
// and its cache file is deleted; a failed one stays cached and is sent again at the next start.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using EJiang.SharePluginLibrary.Models;
using GalaSoft.MvvmLight.Messaging;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;

namespace EJiang.SharePluginLibrary.ViewModels
{
    public class UCFileUploadViewModel
    {
        /// <summary>Groups waiting to be sent, in the order they came.</summary>
        private readonly Queue<UploadGroupModel> pending = new Queue<UploadGroupModel>();

        /// <summary>True while the sending thread runs (guarded by pending).</summary>
        private bool sending;

        private volatile bool stopped;

        public UCFileUploadViewModel()
        {
            UploadGroupList = new ObservableCollection<UploadGroupModel>();
            Messenger.Default.Register<UploadGroupModel>(this, AddUploadGroup);
        }

        /// <summary>The groups waiting in the list.</summary>
        public ObservableCollection<UploadGroupModel> UploadGroupList { get; private set; }

        /// <summary>True while a group is being sent; the shell shows its transfer indicator then.</summary>
        public bool IsUploading { get; private set; }

        /// <summary>Reads the upload records cached for the current user into the list (and sends them), then makes the shell's indicator match the list.</summary>
        public void ReadUploadRecord()
        {
            string dir = Path.Combine(ConfigBase.UploadDataDirectory, ConfigBase.UserAccount);
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir, "*.data"))
                {
                    AddUploadGroup(DataCache.ReadCacheData(file).ToObject<UploadGroupModel>());
                }
            }
            Messenger.Default.Send(this);
        }

        /// <summary>Stops after the file being sent; what is left stays cached.</summary>
        public void StopUpload()
        {
            stopped = true;
            Messenger.Default.Unregister<UploadGroupModel>(this);
        }

        private void AddUploadGroup(UploadGroupModel group)
        {
            OnUi(() =>
            {
                if (group != null && !UploadGroupList.Any(g => g.GroupId == group.GroupId))
                {
                    UploadGroupList.Add(group);
                    lock (pending)
                    {
                        pending.Enqueue(group);
                        if (sending || stopped)
                        {
                            return;
                        }
                        sending = true;
                    }
                    new Thread(SendAll) { IsBackground = true }.Start();
                }
            });
        }

        /// <summary>Sends the waiting groups in turn until none is left or the upload is stopped.</summary>
        private void SendAll()
        {
            NotifyUploading();
            while (true)
            {
                UploadGroupModel group;
                lock (pending)
                {
                    if (stopped || pending.Count == 0)
                    {
                        sending = false;
                        break;
                    }
                    group = pending.Dequeue();
                }
                if (SendGroup(group))
                {
                    DataCache.DeleteCacheData(ConfigBase.UploadDataDirectory, group.GroupId);
                    OnUi(() => UploadGroupList.Remove(group));
                }
            }
            NotifyUploading();
        }

        /// <summary>Posts each file not yet sent, then a course record's content; false when a post fails or the upload is stopped.</summary>
        private bool SendGroup(UploadGroupModel group)
        {
            try
            {
                foreach (UploadFileModel file in group.UploadFileList ?? new List<UploadFileModel>())
                {
                    if (file.IsUploadCompleted)
                    {
                        continue;
                    }
                    if (stopped)
                    {
                        return false;
                    }
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("relativeServerName", file.SavePath + file.SaveName);
                    if (APIHelper.Post(ConfigBase.SoftConfigInfo.FileUrl, APIMethod.UploadFile, File.ReadAllBytes(file.FilePath), parameters, file.SaveName) == null)
                    {
                        return false;
                    }
                    file.IsUploadCompleted = true;
                    group.UploadedCount++;
                    // The progress is cached, so a restart sends only the files left.
                    DataCache.SaveCacheData(ConfigBase.UploadDataDirectory, group.GroupId, JsonHelper.ToJson(group));
                }
                return group.UploadGroupType != UploadGroupTypes.CourseRecord
                    || APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCourseRecord, group.GroupContent) != null;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
        }

        /// <summary>Sends itself to the shell with IsUploading as the sending thread now stands.</summary>
        private void NotifyUploading()
        {
            OnUi(() =>
            {
                lock (pending)
                {
                    IsUploading = sending;
                }
                Messenger.Default.Send(this);
            });
        }

        private static void OnUi(Action action)
        {
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
