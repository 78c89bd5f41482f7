/*
 * Models a drive, folder or file as a node in a bindable file tree that is built on demand. The
 * constructors set the name, path and type and choose an icon. The root constructor also fills
 * SubFolders one level deep, and each later change to IsExpanded rebuilds SubFolders.
 * InitializeChildren fills Children with subfolders and then media files through UIDispatcher, and
 * shows and hides an optional progress window around that work. Directory reads swallow errors and
 * return empty arrays, so a path that cannot be read looks empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Growing.AuthorwareCenter;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace Growing.AuthorwareCenter.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FileSystemObjectModel : ViewModelBase
    {
        /// <summary>
        /// Caches icons by upper-cased extension. It is an instance field, so nodes do not share
        /// it.
        /// </summary>
        private Dictionary<string, BitmapSource> fileThumbnails = new Dictionary<string, BitmapSource>();

        /// <summary>
        /// AddChild needs this to be non-null, because every change to Children goes through it.
        /// The constructors pass it on to each child node.
        /// </summary>
        public Dispatcher UIDispatcher;
        /// <summary>
        /// These two optional callbacks are invoked through UIDispatcher before and after AddChild.
        /// They are not copied to child nodes, so each node needs its own.
        /// </summary>
        public Action ShowProcessInfoWin;
        public Action HideProcessInfoWin;

        [JsonProperty("Header")]
        public string Header { 
            get { return header; }
            set
            {
                header = value;
                RaisePropertyChanged("Header");
            }
        }
        
        /// <summary>
        /// Icon is not serialized, so a deserialized node has no icon until one is assigned.
        /// </summary>
        public ImageSource Icon { 
            get { return icon; }
            set
            {
                icon = value;
                RaisePropertyChanged("Icon");
            }
        }

        /// <summary>
        /// Parent is set only by the constructor that takes a parent, so root nodes have null here.
        /// It is not serialized, so the tree's back-links never appear in JSON.
        /// </summary>
        public FileSystemObjectModel Parent { 
            get { return parent; }
            set
            {
                parent = value;
                RaisePropertyChanged("Parent");
            }
        }

        [JsonProperty("FileType")]
        public FileObjectType FileType 
        {
            get { return fileType; }
            set
            {
                fileType = value;
                RaisePropertyChanged("FileType");
            }
        }

        /// <summary>
        /// 显示的Children
        /// </summary>
        private ObservableCollection<FileSystemObjectModel> children = new ObservableCollection<FileSystemObjectModel>();
        /// <summary>
        /// InitializeChildren fills this collection with folder nodes first and file nodes after
        /// them.
        /// </summary>
        public ObservableCollection<FileSystemObjectModel> Children {
            get { return children; }
            set
            {
                children = value;
                RaisePropertyChanged("Children");
            }
        }

        /// <summary>
        /// 用于上传文件
        /// </summary>
        private ObservableCollection<FileSystemObjectModel> subFolders = new ObservableCollection<FileSystemObjectModel>();
        /// <summary>
        /// This collection holds folder nodes only and is rebuilt by InitializeSubFolder.
        /// </summary>
        public ObservableCollection<FileSystemObjectModel> SubFolders {
            get { return subFolders; }
            set
            {
                subFolders = value;
                RaisePropertyChanged("SubFolders");
            }
        }

        [JsonProperty("Type")]
        public FileSystemObjectType Type { 
            get { return type; }
            set
            {
                type = value;
                RaisePropertyChanged("Type");
            }
        }

        public bool IsSelected { 
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        [JsonProperty("Path")]
        public string Path { 
            get { return path; }
            set
            {
                path = value;
                RaisePropertyChanged("Path");
            }
        }

        [JsonProperty("IsExpanded")]
        public bool IsExpanded { 
            get { return isExpanded; } 
            set 
            {
                // The equality guard means setting the same value again does nothing. Any real
                // change, whether expanding or collapsing, rescans the disk and rebuilds
                // SubFolders.
                if (value!=isExpanded)
                {
                    isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                    this.InitializeSubFolder();
                }
            }
        }

        [JsonProperty("HasSubFolder")]
        public bool HasSubFolder { 
            // Each read lists the directory on disk again. The result is false for files and
            // whenever the listing fails. Because the property is serialized, saving a node also
            // hits the disk.
            get { return ((Type == FileSystemObjectType.Folder || Type == FileSystemObjectType.Drive) && GetSubDirs().Count() > 0)?true:false; }
        }

        #region Constructor

        private string header;
        private ImageSource icon;
        private FileSystemObjectModel parent;
        private FileObjectType fileType;
        private FileSystemObjectType type;
        private bool isSelected;
        private string path;
        private bool isExpanded;

        /// <summary>
        /// Json.NET can create instances through this constructor. It sets no dispatcher, no icon
        /// and no subfolders.
        /// </summary>
        public FileSystemObjectModel()
        {
        }

        /// <summary>
        /// The root constructor sets the fields, chooses an icon and scans SubFolders once. The
        /// nodes it creates come from the parent-taking constructor, which does not scan, so only
        /// one level is loaded until IsExpanded changes.
        /// </summary>
        public FileSystemObjectModel(string name, string path, FileSystemObjectType type, Dispatcher ui)
        {
            this.UIDispatcher = ui;
            this.Header = name;
            this.Path = path;
            this.Type = type;
            switch (type)
            {
                case FileSystemObjectType.Drive:
                    {
                        this.Icon = new BitmapImage(new Uri("/Growing.AuthorwareCenter;component/Themes/Images/drive.png", UriKind.Relative));
                        break;
                    }
                case FileSystemObjectType.Folder:
                    {
                        this.Icon = new BitmapImage(new Uri("/Growing.AuthorwareCenter;component/Themes/Images/folder.png", UriKind.Relative));
                        break;
                    }
                case FileSystemObjectType.File:
                    {
                        // SetFileIcon reads the path backing field, so Path must be assigned
                        // before this call.
                        SetFileIcon();
                        break;
                    }
            }
            InitializeSubFolder();
        }

        /// <summary>
        /// This constructor works like the root constructor but records the parent and skips
        /// InitializeSubFolder. Building many child nodes therefore does not list each subfolder,
        /// and SubFolders stays empty until IsExpanded changes.
        /// </summary>
        public FileSystemObjectModel(string name, string path, FileSystemObjectType type, FileSystemObjectModel parent, Dispatcher ui)
        {
            this.UIDispatcher = ui;
            this.Header = name;
            this.Path = path;
            this.Type = type;
            this.Parent = parent;
            switch (type)
            {
                case FileSystemObjectType.Drive:
                    {
                        this.Icon = new BitmapImage(new Uri("/Growing.AuthorwareCenter;component/Themes/Images/drive.png", UriKind.Relative));
                        break;
                    }
                case FileSystemObjectType.Folder:
                    {
                        this.Icon = new BitmapImage(new Uri("/Growing.AuthorwareCenter;component/Themes/Images/folder.png", UriKind.Relative));
                        break;
                    }
                case FileSystemObjectType.File:
                    {
                        SetFileIcon();
                        break;
                    }
            }
        }
        #endregion

        /// <summary>
        /// Takes the upper-cased extension of the path and sets FileType. Pictures get a 150x150
        /// thumbnail; every other file gets an 80x80 icon cached under its extension. For example,
        /// "clip.mp4" becomes ".MP4", FileType becomes Video, and the icon is stored under ".MP4".
        /// </summary>
        private void SetFileIcon()
        {
            string fileExtension = System.IO.Path.GetExtension(this.path);
            fileExtension = fileExtension.ToUpper();

            SetFileType(fileExtension);

            switch (this.FileType)
            {
                case FileObjectType.Picture:
                    {
                        this.Icon = FileHelper.GetThumbnail(this.path, 150, 150, ThumbnailOptions.ThumbnailOnly);
                    }
                    break;
                default:
                    {
                        if (!fileThumbnails.Keys.Contains(fileExtension))
                        {
                            fileThumbnails.Add(fileExtension, FileHelper.GetThumbnail(this.path, 80, 80, ThumbnailOptions.IconOnly));
                        }
                        this.Icon = fileThumbnails[fileExtension];
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps an extension to a FileObjectType. An extension that matches no case leaves FileType
        /// unchanged. This list names the same 14 extensions as the allow list in GetSubFiles, so
        /// every listed file gets a type; keep the two lists in step.
        /// </summary>
        private void SetFileType(string FileExtions)
        {
            string fileExtension = FileExtions.ToUpper();

            switch (fileExtension)
            {
                case ".JPG":
                case ".JPEG":
                case ".PNG":
                case ".BMP":
                    {
                        this.FileType = FileObjectType.Picture;
                        break;
                    }
                case ".AVI":
                case ".MPG":
                case ".3GP":
                case ".MOV":
                case ".MP4":
                case ".WMV":
                    {
                        this.FileType = FileObjectType.Video;
                        break;
                    }
                case ".SWF":
                    {
                        this.FileType = FileObjectType.Flash;
                        break;
                    }
                case ".MP3":
                case ".MIDI":
                case ".WAV":
                    {
                        this.FileType = FileObjectType.Music;
                        break;
                    }
            }
        }

        /// <summary>
        /// 获取当前文件夹的子文件夹
        /// </summary>
        private void InitializeSubFolder()
        {
            // Only drives and folders scan, so files keep an empty SubFolders. Unlike AddChild,
            // this method changes SubFolders directly on the calling thread.
            if (this.Type == FileSystemObjectType.Folder || this.Type == FileSystemObjectType.Drive)
            {
                SubFolders.Clear();
                foreach (var subDir in GetSubDirs())
                {
                    FileSystemObjectModel item = new FileSystemObjectModel(System.IO.Path.GetFileName(subDir), subDir, FileSystemObjectType.Folder, this, UIDispatcher);
                    SubFolders.Add(item);
                }
            }
        }

        /// <summary>
        /// 获取当前文件夹Children（文件或文件夹）
        /// </summary>
        public void InitializeChildren()
        {
            // This is the public entry point for listing contents; for files it does nothing.
            if (this.Type == FileSystemObjectType.Folder || this.Type == FileSystemObjectType.Drive)
            {
                AddChild();
            }
        }

        /// <summary>
        /// Each step runs through a synchronous Invoke, so every change to Children happens on the
        /// dispatcher's thread even if this method is called elsewhere. The order is clear, then
        /// folders, then files, so folders always list before files.
        /// </summary>
        private void AddChild()
        {
            if (ShowProcessInfoWin != null)
            {
                this.UIDispatcher.Invoke(ShowProcessInfoWin);
            }

            this.UIDispatcher.Invoke(new Action(() =>
            {
                this.Children.Clear();
            }));

            string[] array = this.GetSubDirs();
            for (int i = 0; i < array.Length; i++)
            {
                // The lambda captures this per-iteration local rather than the loop index.
                var dir = array[i];
                this.UIDispatcher.Invoke(new Action(() =>
                {
                    FileSystemObjectModel subItem = new FileSystemObjectModel(System.IO.Path.GetFileName(dir), dir, FileSystemObjectType.Folder, this, this.UIDispatcher);
                    this.Children.Add(subItem);
                    ConfigBase.DoEvents();
                }));
            }

            string[] subfiles = this.GetSubFiles();

            for (int i = 0; i < subfiles.Length; i++)
            {
                var file = subfiles[i];
                this.UIDispatcher.Invoke(new Action(() =>
                {
                    this.Children.Add(new FileSystemObjectModel(System.IO.Path.GetFileName(file), file, FileSystemObjectType.File, this, this.UIDispatcher));
                    ConfigBase.DoEvents();
                }));
            }
            if (HideProcessInfoWin != null)
            {
                this.UIDispatcher.Invoke(HideProcessInfoWin);
            }
        }

        private string[] GetSubFiles()
        {
            try
            {
                // The whole path is lower-cased before EndsWith, so the extension match ignores
                // case; "A.JPG" passes.
                string[] allowedExtensions = new string[]{ ".jpg", ".png", ".bmp", ".jpeg", ".avi", ".mpg", ".3gp", ".mov", ".mp4", ".wmv", ".mp3", ".wav", ".midi", ".swf" };
                // Files are ordered by the first run of digits in the name, read as a number.
                // "p2.png" (2) sorts before "p10.png" (10), and "cover.png" has no digits, so it
                // counts as 0 and comes first. OrderBy is stable, so ties keep the order GetFiles
                // returned. ToArray runs inside the try, so errors during enumeration are caught
                // too.
                return Directory.GetFiles(this.Path)
                    .Where(file => allowedExtensions.Any(file.ToLower().EndsWith))
                    .OrderBy(delegate(string s)
                    {
                        try
                        {
                            string match = Regex.Match(System.IO.Path.GetFileNameWithoutExtension(s), @"\d+").Value;
                            if (string.IsNullOrEmpty(match))
                            {
                                // A name with no digits gets 0.0 so it can still be compared with
                                // the others.
                                return 0.0;
                            }
                            return double.Parse(match);
                        }
                        catch (Exception e)
                        {
                            // A digit run that double.Parse cannot read is logged together with
                            // the file path, and the file sorts as 0.
                            LogHelper.Error(e);
                            LogHelper.Error(new Exception(s));
                            return 0;
                        }
                    }
                    ).ToArray();
            }
            catch (Exception e)
            {
                // Any failure, such as a missing path or denied access, is logged and yields an
                // empty list.
                LogHelper.Error(e);
                return new string[0];
            }
        }

        /// <summary>
        /// Unlike GetSubFiles, this method does not log errors and does not sort its result; the
        /// order is whatever Directory.GetDirectories returns.
        /// </summary>
        private string[] GetSubDirs()
        {
            string[] result;
            try
            {
                result = Directory.GetDirectories(this.Path);
            }
            catch
            {
                result = new string[0];
            }
            return result;
        }
    }
}
