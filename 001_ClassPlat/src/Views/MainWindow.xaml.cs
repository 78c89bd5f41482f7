/*
 * Lets other processes drive the main window through WM_COPYDATA messages. A hook installed once
 * the native handle exists reads the message's dwData. A value of 0 means lpData is the path of a
 * JSON course-record file; that record becomes an upload group, which is written to the upload
 * cache and sent through the MVVM Light messenger. A value of 1 broadcasts a new-courseware notice
 * instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Shapes;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore;
using Quabetor.CoursewareLibPlugin.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Quabetor.CoursewareLibPlugin.Models;
using AddCourseRecordModel = Growing.AuthorwareCenter.Models.AddCourseRecordModel;
using EJiang.SharePluginLibrary.Models;

namespace ClassPlat.Views
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Windows message number used to pass a block of data between processes.
        /// </summary>
        private const int WM_COPYDATA = 0x004A;

        public MainWindow()
        {
            InitializeComponent();
            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The hook can only be added here or later, because the HwndSource does not exist
            // until the native window has been created.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                IntPtr hwnd = source.Handle;
                source.AddHook(new HwndSourceHook(WndProc));
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_COPYDATA)
            {
                // lParam points to a copy-data structure laid out as Win32Helper.CopyDataStruct;
                // it is copied into a managed struct before its fields are read.
                Win32Helper.CopyDataStruct std = (Win32Helper.CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(Win32Helper.CopyDataStruct));
                IntPtr ptrData = std.dwData;
                if (ptrData == System.IntPtr.Zero)
                {
                    string strPath = std.lpData;
                    SaveAttendRecord(strPath);
                }
                else if (ptrData == new IntPtr(1))
                {
                    // dwData 1 carries no payload; subscribers to E_MessageType receive the
                    // new-courseware value.
                    Messenger.Default.Send<E_MessageType>(E_MessageType.新增课件);
                }
            }
            return hwnd;
        }

        private void SaveAttendRecord(string path)
        {
            // A path that does not point to an existing file is ignored without any message.
            if (File.Exists(path) == false)
            {
                return;
            }
            string json = File.ReadAllText(path);
            AddCourseRecordModel courseRecord = JsonHelper.ToObject<AddCourseRecordModel>(json) as AddCourseRecordModel;
            if (courseRecord != null)
            {
                List<UploadFileModel> uploadFileList = new List<UploadFileModel>();
                if (courseRecord.FileList != null && courseRecord.FileList.Count > 0)
                {
                    foreach (var fileModel in courseRecord.FileList)
                    {
                        string filePath = fileModel.FilePath;
                        // Each file gets a fresh GUID save name that keeps its extension. For
                        // example, D:\rec\class.mp4 is saved as <guid>.mp4 under PathCourseware.
                        string fileName = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(filePath);
                        // FileType keeps the value 2 and maps every other value to 1; each entry
                        // starts as not yet uploaded.
                        UploadFileModel uploadFileModel = new UploadFileModel()
                        {
                            FileId = fileModel.Id,
                            FileName = fileModel.FileName,
                            FileUrl = filePath,
                            FilePath = filePath,
                            FileCreateDate = new FileInfo(filePath).CreationTime,
                            IsAddButton = false,
                            FileType = fileModel.FileType == 2 ? 2 : 1,
                            IsUploadCompleted = false,
                            SaveName = fileName,
                            SavePath = ConfigBase.SoftConfigInfo.PathCourseware
                        };
                        // The record's own file path is rewritten to the destination before the
                        // record is serialized into GroupContent. The stored content therefore
                        // points at the uploaded copy, not the local source.
                        fileModel.FilePath = ConfigBase.SoftConfigInfo.PathCourseware + fileName;
                        uploadFileList.Add(uploadFileModel);
                    }
                }
                UploadGroupModel uploadGroupModel = new UploadGroupModel()
                {
                    GroupId = Guid.NewGuid().ToString(),
                    TargetId = courseRecord.Id,
                    ClassId = ConfigBase.CurrentClass.ClassId,
                    TeacherId = ConfigBase.TeacherId,
                    UploadFileList = uploadFileList,
                    UploadGroupType = UploadGroupTypes.CourseRecord,
                    UploadedCount = 0,
                    UploadTotalCount = uploadFileList.Count,
                    UploadGroupStatus = UploadGroupStatus.Uploading,
                    UploadGroupLevel = 0,
                    GroupContent = JsonHelper.ToJson(courseRecord)
                };
                string uploadGroupJson = JsonHelper.ToJson(uploadGroupModel);
                // The group is saved in the upload data directory under its GroupId before being
                // broadcast. The pending upload is therefore already stored when subscribers start
                // working on it.
                DataCache.SaveCacheData(ConfigBase.UploadDataDirectory, uploadGroupModel.GroupId, uploadGroupJson);
                Messenger.Default.Send(uploadGroupModel);
            }
        }
    }
}
