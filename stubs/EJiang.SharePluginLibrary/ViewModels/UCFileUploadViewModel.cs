// Stand-in for EJiang.SharePluginLibrary.ViewModels.UCFileUploadViewModel (outside library): the upload list. It collects the upload groups
// the shell sends through the MVVM Light Messenger; the transfer to the file server is the outside library's and is not reproduced.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using EJiang.SharePluginLibrary.Models;
using GalaSoft.MvvmLight.Messaging;

namespace EJiang.SharePluginLibrary.ViewModels
{
    public class UCFileUploadViewModel
    {
        public UCFileUploadViewModel()
        {
            UploadGroupList = new ObservableCollection<UploadGroupModel>();
            Messenger.Default.Register<UploadGroupModel>(this, AddUploadGroup);
        }

        /// <summary>The groups waiting in the list.</summary>
        public ObservableCollection<UploadGroupModel> UploadGroupList { get; private set; }

        /// <summary>True while a group is being sent (never here); the shell shows its transfer indicator then.</summary>
        public bool IsUploading { get; private set; }

        /// <summary>Makes the shell's indicator match the list.</summary>
        public void ReadUploadRecord()
        {
            Messenger.Default.Send(this);
        }

        public void StopUpload()
        {
            Messenger.Default.Unregister<UploadGroupModel>(this);
        }

        private void AddUploadGroup(UploadGroupModel group)
        {
            Action add = () =>
            {
                if (group != null && !UploadGroupList.Any(g => g.GroupId == group.GroupId))
                {
                    UploadGroupList.Add(group);
                }
            };
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(add);
            }
            else
            {
                add();
            }
        }
    }
}
