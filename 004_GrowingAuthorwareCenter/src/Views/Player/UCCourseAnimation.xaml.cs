/*
 * Shows a loading screen that plays a sound while a BackgroundWorker downloads courseware files
 * one after another, then builds the presentation from them. StartDownload must come first: it
 * stores the courseware model, target document and file list the worker reads, starts the music
 * and launches DoWork. DoWork reports two kinds of progress, a file position with the file name as
 * user state and a bare per-file percentage, which OnProgress tells apart. After an uncancelled
 * run, OnWorkCompleted loads the courseware and sets isCompleted, so a later click hides the
 * control and raises DownloadComplated; closing cancels the worker and raises DownloadCanceled.
 */
using Growing.Authorware;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter.Models;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Growing.AuthorwareCenter.Views.Player
{
    /// <summary>
    /// UCCourseAnimation.xaml 的交互逻辑
    /// </summary>
    public partial class UCCourseAnimation : UserControl
    {


        #region 下载课件事件
        /// <summary>
        /// Handler receives the whole file list; each entry's IsError tells whether that file was
        /// fetched.
        /// </summary>
        public delegate void DownloadComplatedHandler(object sender, List<FileDownloadModel> files);
        public event DownloadComplatedHandler DownloadComplated;
        #endregion

        #region 取消下载事件

        public event EventHandler DownloadCanceled;

        #endregion

        #region 下载出错事件
        public event EventHandler DownloadError;
        #endregion

        //课件文档
        private Presentation document;

        /// <summary>
        /// Set by StartDownload and read both on the worker thread and in OnProgress for the
        /// overall percentage.
        /// </summary>
        private List<FileDownloadModel> growingFiles;

        //后台下载程序
        private BackgroundWorker bgWorker;

        //原始课件模型
        private CoursewareModel originalCourseware;

        /// <summary>
        /// Buffer size in bytes for each Read from the response stream.
        /// </summary>
        private int readBytes = 10240;

        //是否处于下载状态
        private bool isBGWorking = false;

        /// <summary>
        /// Becomes true only after the courseware is loaded; it gates the click that hides the
        /// control.
        /// </summary>
        private bool isCompleted = false;
        public UCCourseAnimation()
        {
            InitializeComponent();
            this.btnClose.Click += new RoutedEventHandler(BtnClose_Click);

            this.bgWorker = new BackgroundWorker();
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.WorkerReportsProgress = true;
            bgWorker.DoWork += new DoWorkEventHandler(this.DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnWorkCompleted);
            bgWorker.ProgressChanged += new ProgressChangedEventHandler(this.OnProgress);

            this.MouseDown += new MouseButtonEventHandler(UCCourseAnimation_MouseDown);

        }

        #region 业务逻辑
        /// <summary>
        /// Runs on the worker thread; i is the 1-based position of the current file and is reported
        /// as the progress value for overall progress.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            int i = 1;
            foreach (FileDownloadModel file in growingFiles)
            {
                // Cancellation is checked before each file and again between buffer reads.
                if (bgWorker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }
                // Here the progress value is a file position, not a percentage; OnProgress
                // converts it using the list count.
                bgWorker.ReportProgress(i, file.Name);
                HttpWebRequest webRequest = null;
                FileStream fStream = null;
                Stream streamResponse = null;
                try
                {
                    long hasRead = 0;
                    long totalBytes = 0;
                    webRequest = (HttpWebRequest)WebRequest.Create(file.ServerFilePath);
                    // A 5-second timeout applies to GetResponse.
                    webRequest.Timeout = 5000;
                    WebResponse response = webRequest.GetResponse();
                    totalBytes = response.ContentLength;
                    // A zero Content-Length marks the file as missing; a length of -1 (unknown)
                    // skips this check and the loop below reads until the stream ends.
                    if (totalBytes == 0)
                    {
                        file.IsError = true;
                        LogHelper.Info(string.Format("文件{0}不存在！文件路径：{1}", file.Name, file.ServerFilePath));
                        i++;
                        continue;
                    }
                    //相同文件则不再下载
                    if (File.Exists(file.LocalFilePath) && new System.IO.FileInfo(file.LocalFilePath).Length == totalBytes)
                    {
                        // Equal length is taken as the same file; the content is not compared, and
                        // only a 100 is reported for the current file.
                        bgWorker.ReportProgress(100);
                    }
                    else
                    {
                        string directoryName = System.IO.Path.GetDirectoryName(file.LocalFilePath);
                        if (!Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }
                        // FileMode.Create truncates any existing local file before writing.
                        using (fStream = new FileStream(file.LocalFilePath, FileMode.Create))
                        {
                            using (streamResponse = response.GetResponseStream())
                            {
                                // A Read returning 0 before totalBytes arrive ends this loop
                                // with an exception, so the file is marked as an error.
                                while (totalBytes < 0 || hasRead < totalBytes)
                                {
                                    // Breaking here leaves the partly written file; the outer
                                    // loop's check then stops the worker.
                                    if (bgWorker.CancellationPending == true)
                                    {
                                        e.Cancel = true;
                                        break;
                                    }
                                    byte[] bytes = new byte[readBytes];
                                    int size = streamResponse.Read(bytes, 0, bytes.Length);
                                    if (size == 0)
                                    {
                                        // With an unknown length (-1), a zero read is the normal
                                        // end of the stream.
                                        if (totalBytes < 0)
                                        {
                                            break;
                                        }
                                        throw new IOException("连接在文件下载完成前关闭");
                                    }
                                    fStream.Write(bytes, 0, size);
                                    hasRead = hasRead + size;
                                    if (totalBytes > 0)
                                    {
                                        // Per-file percentage, computed in long so large files do
                                        // not overflow: 51200 of 204800 bytes gives
                                        // 51200*100/204800 = 25.
                                        bgWorker.ReportProgress(Convert.ToInt32((hasRead * 100 / totalBytes)));
                                    }
                                }
                                streamResponse.Close();
                                streamResponse.Dispose();
                                response.Close();
                            }
                            fStream.Close();
                            fStream.Dispose();
                        }
                    }
                    // Reached after a full download or a size match.
                    file.IsError = false;
                    i++;
                }
                catch (Exception exp)
                {
                    // A failure for one file, such as a timeout, an HTTP error thrown by
                    // GetResponse or an IO error, is logged and marks only that file; the loop
                    // goes on with the next one.
                    LogHelper.Error(exp);
                    LogHelper.Info("文件路径：" + file.ServerFilePath);
                    file.IsError = true;
                }
                finally
                {
                    // The finally block also runs after the continue for a zero-length file, so
                    // the request is aborted in every path.
                    if (webRequest != null)
                    {
                        webRequest.Abort();
                    }
                    if (fStream != null)
                    {
                        fStream.Close();
                        fStream.Dispose();
                    }
                    if (streamResponse != null)
                    {
                        streamResponse.Close();
                        streamResponse.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Position reports carry the file name as UserState; per-file percentages carry none.
        /// </summary>
        private void OnProgress(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
            {
                txtName.Text = e.UserState.ToString();

                // The third of eight files shows 3/8*100 = 37.5, which Convert.ToInt32 rounds to
                // 38.
                txtTotalProgerss.Text = string.Format("{0}%", Convert.ToInt32((double)e.ProgressPercentage / growingFiles.Count * 100));
            }
            else
            {
                // Also receives the 100 reported when a file is skipped for matching size; no
                // percent sign is added.
                txtProgress.Text = e.ProgressPercentage.ToString();
            }
        }

        /// <summary>
        /// Runs on the UI thread; per-file errors are caught in DoWork, so e.Error comes only from
        /// exceptions outside that try.
        /// </summary>
        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            isBGWorking = false;
            if (e.Error != null)
            {
                // OnDownloadError calls CloseWindow, so DownloadCanceled is raised before
                // DownloadError.
                this.OnDownloadError(e.Error);
                return;
            }
            if (!e.Cancelled)
            {
                this.txtTotalProgerss.Text = "100%";
                this.txtStatus.Text = "加载完成, 正在初始化...";
                // The full list is passed, including files marked IsError.
                Converts.CoursewareConvert.LoadCourseware(originalCourseware, document, this.growingFiles);
                txtTotalProgerss.Visibility = Visibility.Collapsed;
                this.growingProgressBar.Visibility = Visibility.Collapsed;
                txtStatus.Text = "初始化完毕, 点击任意区域开始活动";
                isCompleted = true;

            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        void UCCourseAnimation_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // Clicks before loading finishes do nothing.
            if (isCompleted)
            {
                this.StopMusic();
                this.Visibility = Visibility.Collapsed;
                this.OnDownloadComplated();
            }

        }

        /// <summary>
        /// Call while the worker is idle; RunWorkerAsync throws InvalidOperationException if it is
        /// still busy. The sound path is relative to the application's base directory.
        /// </summary>
        public void StartDownload(CoursewareModel cModel, Presentation doc, List<FileDownloadModel> files)
        {
            originalCourseware = cModel;
            document = doc;
            media.Source = new Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sound/class.MP3"));
            media.Play();
            growingFiles = files;
            bgWorker.RunWorkerAsync();
            isBGWorking = true;
        }

        private void CloseWindow()
        {
            // CancelAsync only requests a stop; DoWork ends at its next check and OnWorkCompleted
            // then skips loading, while DownloadCanceled is raised at once without waiting.
            if (isBGWorking)
            {
                bgWorker.CancelAsync();
            }
            StopMusic();
            this.OnDownloadCanceled();
        }
        #endregion

        public void StopMusic()
        {
            media.Stop();
        }

        public void OnDownloadComplated()
        {
            if (DownloadComplated != null)
            {
                DownloadComplated(this, this.growingFiles);
            }
        }

        public void OnDownloadCanceled()
        {
            if (this.DownloadCanceled != null)
            {
                DownloadCanceled(this, null);
            }
        }

        public void OnDownloadError(System.Exception ex)
        {
            this.CloseWindow();
            if (DownloadError != null)
            {
                // The sender passed is the exception message string rather than this control, and
                // the event args are null.
                DownloadError(ex.Message, null);
            }
        }
    }
}
