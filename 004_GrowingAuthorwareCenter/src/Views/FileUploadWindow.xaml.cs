/*
 * Uploads a list of files on a BackgroundWorker once StartUpload is called. Each file is sent in
 * 512 KB pieces using an offset exchange with the file server, and the next piece starts only
 * after the server reply allows it. Files that are not Update and already have a server path are
 * skipped. A file that cannot be sent gets IsError and throws, which ends the whole run and
 * reaches OnWorkCompleted as e.Error. Progress is shown through FileDownloadWindow.ShowProgress.
 */
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// Uploads the files StartUpload is given, in pieces, to the file server's UploadCarveFile
    /// under each file's ServerFilePath. When all are sent it raises UploadComplated with the list
    /// and closes with DialogResult true; a failed file raises UploadError and closes.
    /// </summary>
    public partial class FileUploadWindow : Window
    {
        public delegate void UploadComplatedHandler(object sender, List<FileUploadModel> files);
        public event UploadComplatedHandler UploadComplated;
        public event EventHandler UploadError;

        /// <summary>
        /// Size of one uploaded piece.
        /// </summary>
        public const int PieceSize = 512 * 1024;

        private List<FileUploadModel> files;
        private readonly BackgroundWorker bgWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };

        public FileUploadWindow()
        {
            InitializeComponent();
            bgWorker.DoWork += DoWork;
            bgWorker.ProgressChanged += OnProgress;
            bgWorker.RunWorkerCompleted += OnWorkCompleted;
        }

        public void StartUpload(List<FileUploadModel> files)
        {
            // The list must be set before RunWorkerAsync because DoWork reads it. Calling
            // StartUpload again while the worker is busy makes RunWorkerAsync throw.
            this.files = files ?? new List<FileUploadModel>();
            bgWorker.RunWorkerAsync();
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            for (int i = 0; i < files.Count; i++)
            {
                if (bgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                FileUploadModel file = files[i];
                // Reports the share of files started, with the name, so that ShowProgress resets
                // the file bar. Four files give 0, 25, 50 and 75.
                bgWorker.ReportProgress(i * 100 / files.Count, file.Name);
                // Files that came from the server (not Update) are there already under their path.
                if (file.SourceType != Growing.Authorware.Core.SourceTypes.Update && !string.IsNullOrEmpty(file.ServerFilePath))
                {
                    continue;
                }
                if (!UploadFile(file, e))
                {
                    file.IsError = true;
                    // Throwing here stops the remaining files, and OnWorkCompleted turns the
                    // exception into UploadError.
                    throw new Exception(string.Format("上传失败！{0}", file.LocalFilePath));
                }
            }
        }

        private bool UploadFile(FileUploadModel file, DoWorkEventArgs e)
        {
            if (string.IsNullOrEmpty(file.LocalFilePath) || !File.Exists(file.LocalFilePath))
            {
                return false;
            }
            // The server file name is the part after the last slash, so "a/b/c.png" gives "c.png";
            // a path with no slash is used whole.
            string fileName = file.ServerFilePath.Substring(file.ServerFilePath.LastIndexOf("/") + 1);
            UploadParameterModel p = file.UploadParameter ?? new UploadParameterModel();
            // Counts null replies over the whole file. A null reply leaves offset unchanged, so
            // the same piece is sent again, and the fourth null reply gives up.
            int retryNum = 0;
            using (FileStream fs = new FileStream(file.LocalFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                long total = fs.Length;
                long offset = 0;
                do
                {
                    if (bgWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        // e.Cancel is set on the args of DoWork itself, so the run ends as
                        // cancelled even when this was the last file. Returning true keeps DoWork
                        // from throwing.
                        return true;
                    }
                    fs.Seek(offset, SeekOrigin.Begin);
                    // Each piece is at most PieceSize. A 1,200,000-byte file goes as 524,288 bytes
                    // at offset 0, 524,288 bytes at offset 524,288 and 151,424 bytes at offset
                    // 1,048,576. An empty file sends one empty piece marked last.
                    byte[] buffer = new byte[(int)Math.Min(PieceSize, total - offset)];
                    int read = fs.Read(buffer, 0, buffer.Length);
                    Dictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter.Add("offset", offset.ToString());
                    parameter.Add("isLast", offset + read >= total ? "1" : "0");
                    parameter.Add("relativeServerName", file.ServerFilePath);
                    parameter.Add("isRetainOrigianl", p.IsRetainOriginal ? "1" : "0");
                    parameter.Add("isCreateNormal", p.IsCreateNormal ? "1" : "0");
                    parameter.Add("isCreateThumbnail", p.IsCreateThumbnail ? "1" : "0");
                    parameter.Add("isCropThumbnail", p.IsCropThumbnail ? "1" : "0");
                    parameter.Add("isRetainExtension", p.IsRetainExtension ? "1" : "0");

                    object result = APIHelper.Post(ConfigBase.SoftConfigInfo.FileUrl, APIMethod.UploadCarveFile, buffer, parameter, fileName);
                    if (result != null)
                    {
                        FileResponseModel response = JsonHelper.ToObject<FileResponseModel>(result.ToString());
                        if (response == null || !response.IsSuccess)
                        {
                            return false;
                        }
                        // The server says where the next piece starts; past the end means done.
                        if (response.StartOffset <= offset && offset + read < total)
                        {
                            // A server offset that does not move forward before the end means the
                            // piece was not taken, so the file fails instead of sending it again
                            // forever.
                            return false;
                        }
                        // Uses the server's offset when it is ahead, otherwise the bytes just
                        // sent. After the last piece, offset reaches total and the loop ends.
                        offset = response.StartOffset > offset ? response.StartOffset : offset + read;
                        if (total > 0)
                        {
                            // Min keeps the file bar at 100 when the server returns an offset past
                            // the end.
                            bgWorker.ReportProgress((int)(Math.Min(offset, total) * 100 / total));
                        }
                        continue;
                    }
                    if (retryNum == 3)
                    {
                        return false;
                    }
                    retryNum++;
                }
                while (offset < total);
            }
            file.IsError = false;
            return true;
        }

        private void OnProgress(object sender, ProgressChangedEventArgs e)
        {
            FileDownloadWindow.ShowProgress(e, txtName, progressTotal, txtTotal, progressFile);
        }

        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled is checked first, because the Cancel button has already closed the window.
            if (e.Cancelled)
            {
                return;
            }
            if (e.Error != null)
            {
                LogHelper.Error(e.Error);
                Close();
                if (UploadError != null)
                {
                    UploadError(e.Error.Message, null);
                }
                return;
            }
            progressTotal.Value = 100;
            if (UploadComplated != null)
            {
                UploadComplated(this, files);
            }
            // Setting DialogResult closes a window opened with ShowDialog and returns true to its
            // caller, after UploadComplated has run.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (bgWorker.IsBusy)
            {
                bgWorker.CancelAsync();
            }
            Close();
        }
    }
}
