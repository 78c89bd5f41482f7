// Stand-in for EJiang.SharePluginLibrary.Models (outside library): the upload group and file records that the shell caches as JSON and sends to the upload list.
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace EJiang.SharePluginLibrary.Models
{
    public enum UploadGroupTypes
    {
        CourseRecord,
        Album
    }

    public enum UploadGroupStatus
    {
        Waiting,
        Uploading
    }

    public class UploadFileModel
    {
        public string FileId { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        /// <summary>1 picture, 2 video (as the shell sets it).</summary>
        public int FileType { get; set; }

        public string FileUrl { get; set; }

        public DateTime FileCreateDate { get; set; }

        public bool IsAddButton { get; set; }

        public bool IsUploadCompleted { get; set; }

        public string SaveName { get; set; }

        public string SavePath { get; set; }
    }

    public class UploadGroupModel : ObservableObject
    {
        public string GroupId { get; set; }

        public string ClassId { get; set; }

        public string TeacherId { get; set; }

        public string TargetId { get; set; }

        public string GroupContent { get; set; }

        public List<UploadFileModel> UploadFileList { get; set; }

        public int UploadGroupLevel { get; set; }

        public UploadGroupStatus UploadGroupStatus { get; set; }

        public UploadGroupTypes UploadGroupType { get; set; }

        public int UploadTotalCount { get; set; }

        private int uploadedCount;

        /// <summary>Files sent so far; the upload list shows it.</summary>
        public int UploadedCount
        {
            get { return uploadedCount; }
            set { Set(ref uploadedCount, value); }
        }
    }
}
