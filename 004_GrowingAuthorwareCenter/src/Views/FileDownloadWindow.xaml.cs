/*
 * Downloads its file list on a BackgroundWorker that starts when the window is loaded, writing
 * each server URL's response to its local path in 10 KB reads. DoWork sets IsError on each model
 * instead of throwing, so one bad file does not stop the rest. Progress reports go through
 * ShowProgress, which FileUploadWindow shares. OnWorkCompleted closes the window before it raises
 * DownloadComplated or DownloadError, while the Cancel button closes the window itself and raises
 * DownloadCanceled.
 */
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// Downloads a list of files (server URL to local path) as soon as it is shown, then raises
    /// DownloadComplated with the list (failed files flagged IsError) and closes. A file already
    /// present with the server's length is not fetched again. Cancel raises DownloadCanceled; an
    /// error outside the per-file download raises DownloadError with the message as sender.
    /// </summary>
    public partial class FileDownloadWindow : Window
    {
        /// <summary>
        /// Handlers get the same list object the window was built with, with IsError set on each
        /// file.
        /// </summary>
        public delegate void DownloadComplatedHandler(object sender, List<FileDownloadModel> files);
        public event DownloadComplatedHandler DownloadComplated;
        public event EventHandler DownloadError;
        public event EventHandler DownloadCanceled;

        private readonly List<FileDownloadModel> files;
        /// <summary>
        /// Cancelling only sets CancellationPending, which DoWork checks before each file and after
        /// each read.
        /// </summary>
        private readonly BackgroundWorker bgWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        private const int ReadBytes = 10240;

        public FileDownloadWindow(FileDownloadModel file)
            : this(new List<FileDownloadModel> { file })
        {
        }

        public FileDownloadWindow(List<FileDownloadModel> files)
        {
            InitializeComponent();
            this.files = files ?? new List<FileDownloadModel>();
            bgWorker.DoWork += DoWork;
            bgWorker.ProgressChanged += OnProgress;
            bgWorker.RunWorkerCompleted += OnWorkCompleted;
            // Work starts only when the window is loaded, so the events must be subscribed between
            // construction and Show.
            this.Loaded += (sender, e) => bgWorker.RunWorkerAsync();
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
                FileDownloadModel file = files[i];
                // Overall progress is the share of files started, sent with the file name as user
                // state. For three files it reports 0, 33 and 66, and OnWorkCompleted later sets
                // 100.
                bgWorker.ReportProgress(i * 100 / files.Count, file.Name);
                try
                {
                    if (string.IsNullOrEmpty(file.ServerFilePath) || string.IsNullOrEmpty(file.LocalFilePath))
                    {
                        file.IsError = true;
                        continue;
                    }
                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(file.ServerFilePath);
                    webRequest.Timeout = 5000;
                    using (WebResponse response = webRequest.GetResponse())
                    {
                        long totalBytes = response.ContentLength;
                        // ContentLength is 0 for an empty body and -1 when the server sends no
                        // length. Only 0 counts as a missing file; -1 still downloads, but without
                        // per-file progress.
                        if (totalBytes == 0)
                        {
                            file.IsError = true;
                            LogHelper.Info(string.Format("文件{0}不存在！文件路径：{1}", file.Name, file.ServerFilePath));
                            continue;
                        }
                        //相同文件则不再下载
                        if (File.Exists(file.LocalFilePath) && new FileInfo(file.LocalFilePath).Length == totalBytes)
                        {
                            file.IsError = false;
                            continue;
                        }
                        // Creates any missing folders of the local path so that the FileStream
                        // below can create the file.
                        string dir = Path.GetDirectoryName(file.LocalFilePath);
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                        long hasRead = 0;
                        // FileMode.Create truncates an existing file, so a local copy whose length
                        // differed is rewritten from the start.
                        using (Stream stream = response.GetResponseStream())
                        using (FileStream fStream = new FileStream(file.LocalFilePath, FileMode.Create))
                        {
                            byte[] bytes = new byte[ReadBytes];
                            int size;
                            while ((size = stream.Read(bytes, 0, bytes.Length)) > 0)
                            {
                                if (bgWorker.CancellationPending)
                                {
                                    e.Cancel = true;
                                    return;
                                }
                                fStream.Write(bytes, 0, size);
                                hasRead += size;
                                if (totalBytes > 0)
                                {
                                    // Per-file reports carry no user state, so ShowProgress moves
                                    // only the file bar. For example, 20480 of 40960 bytes reports
                                    // 50.
                                    bgWorker.ReportProgress(Convert.ToInt32(hasRead * 100 / totalBytes));
                                }
                            }
                        }
                    }
                    file.IsError = false;
                }
                catch (Exception ex)
                {
                    // A network error, an IO error or an HTTP error status thrown by GetResponse
                    // marks only this file, and the loop goes on to the next one.
                    LogHelper.Error(ex);
                    LogHelper.Info("文件路径：" + file.ServerFilePath);
                    file.IsError = true;
                }
            }
        }

        private void OnProgress(object sender, ProgressChangedEventArgs e)
        {
            ShowProgress(e, txtName, progressTotal, txtTotal, progressFile);
        }

        /// <summary>
        /// Shows a transfer's progress (also FileUploadWindow's): a report with a file name starts
        /// that file and moves the total, one without moves the current file's bar.
        /// </summary>
        internal static void ShowProgress(ProgressChangedEventArgs e, TextBlock txtName, ProgressBar progressTotal, TextBlock txtTotal, ProgressBar progressFile)
        {
            // Only the once-per-file report from DoWork carries a name, so a non-null UserState
            // marks the start of a file and resets the file bar to 0.
            if (e.UserState != null)
            {
                txtName.Text = e.UserState.ToString();
                progressTotal.Value = e.ProgressPercentage;
                txtTotal.Text = string.Format("{0}%", e.ProgressPercentage);
                progressFile.Value = 0;
            }
            else
            {
                progressFile.Value = e.ProgressPercentage;
            }
        }

        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Error is set only by an exception that escapes the per-file try in DoWork. The
            // message string is passed as the sender.
            if (e.Error != null)
            {
                LogHelper.Error(e.Error);
                Close();
                if (DownloadError != null)
                {
                    DownloadError(e.Error.Message, null);
                }
                return;
            }
            // After a cancel, the Cancel button has already closed the window and raised
            // DownloadCanceled, so nothing more happens here.
            if (e.Cancelled)
            {
                return;
            }
            progressTotal.Value = 100;
            // The window is closed before DownloadComplated is raised, so handlers run after it is
            // gone.
            Close();
            if (DownloadComplated != null)
            {
                DownloadComplated(this, files);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (bgWorker.IsBusy)
            {
                // The worker stops at its next CancellationPending check. By then this method has
                // already closed the window and raised DownloadCanceled.
                bgWorker.CancelAsync();
            }
            Close();
            if (DownloadCanceled != null)
            {
                DownloadCanceled(this, null);
            }
        }
    }
}
