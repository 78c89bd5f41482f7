/*
 * View model exposing a folder collection and two selections for binding. Folders returns one
 * ObservableCollection created with the instance and never replaced, so views track adds and
 * removes in place. SelectedFolder and SelectedItem each raise PropertyChanged under their own
 * names on every set, even when the value is unchanged.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using Growing.AuthorwareCenter.Models;


namespace Growing.AuthorwareCenter.ViewModels
{
   public class FileSystemViewModel:ViewModelBase
    {
       #region 构造
        public FileSystemViewModel()
        {
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// Has no setter, so bindings to Folders stay attached to this single instance.
        /// </summary>
        private ObservableCollection<FileSystemObjectModel> folders = new ObservableCollection<FileSystemObjectModel>();
        public ObservableCollection<FileSystemObjectModel> Folders
        {
            get
            {
                return folders;
            }
        }
        
        private FileSystemObjectModel selectedFolder;
        public FileSystemObjectModel SelectedFolder
        {
            get
            {
                return selectedFolder;
            }
            set
            {
                selectedFolder = value;
                RaisePropertyChanged("SelectedFolder");
            }
        }

        private FileSystemObjectModel selectedItem;
        public FileSystemObjectModel SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }
        #endregion
    }
}
