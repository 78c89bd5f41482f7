/*
 * Exports a presentation into a password-protected zip archive at a chosen path. When the window
 * loads, StartExportAsyc writes Courseware.xml, one XML file per listed slide and
 * Relationships.xml into a hidden folder beside the target, named "~$" plus the archive's file
 * name, then starts the background worker. DoWork copies or downloads each resource in the
 * relationship list, then ZipFileFromDirectory gathers the folder's contents through the shared
 * files and paths lists and packs them, using the document ID as the password. Progress flows
 * through ReportProgress to OnProgress on the UI thread, and OnWorkCompleted raises
 * ExportComplated or ExportError unless a cancellation is pending.
 */
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCore.Helpers;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Xml.Linq;

namespace Growing.AuthorwareCenter.Views.ImportExportViews
{
    /// <summary>
    /// ExportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExportWindow : Window
    {
        /// <summary>
        /// Runs DoWork off the UI thread; its ProgressChanged and RunWorkerCompleted handlers run
        /// back on the UI thread, which is why OnProgress and OnWorkCompleted can touch controls
        /// directly.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bgWorker;

        /// <summary>
        /// True from the worker's start until OnWorkCompleted; CloseWindow uses it to choose
        /// between cancelling with DialogResult false and a plain close with DialogResult true.
        /// </summary>
        private bool isBGWorking;

        //导出文件路径
        private string savePath = string.Empty;

        /// <summary>
        /// Presentation being exported; its slides are serialized in StartExportAsyc and its ID
        /// becomes the archive password.
        /// </summary>
        private Growing.Authorware.Presentation document;

        /// <summary>
        /// Filled by GetAllDirectories with every file under the temporary folder and emptied again
        /// once the archive is written, so each packing starts from an empty list.
        /// </summary>
        private List<string> files = new List<string>();
        /// <summary>
        /// Holds only directories that have neither files nor subdirectories; they become explicit
        /// folder entries so they still appear in the archive.
        /// </summary>
        private List<string> paths = new List<string>();

        public ExportWindow()
        {
            InitializeComponent();

            // Export starts as soon as the window is shown, so savePath and document must be set
            // by the two-argument constructor before Loaded fires.
            Loaded += (sender, e) =>
            {
                StartExportAsyc();
            };

            btnClose.Click += BtnClose_Click;

            bgWorker = new System.ComponentModel.BackgroundWorker();
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.WorkerReportsProgress = true;
            bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(DoWork);
            bgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(OnWorkCompleted);
            bgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(OnProgress);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls and the worker exist before the
        /// export inputs are stored.
        /// </summary>
        public ExportWindow(string path, Authorware.Presentation doc)
            : this()
        {
            savePath = path;
            document = doc;
        }

        /// <summary>
        /// 执行方法
        /// </summary>
        private void DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (bgWorker.CancellationPending)
            {
                e.Cancel = true;
            }
            try
            {
                string zipFileName = Path.GetFileName(savePath);
                // Rebuilds the same temporary folder path that StartExportAsyc filled; for a
                // savePath of C:\out\a.zip it is C:\out\~$a.zip.
                string tileFolderPath = Path.Combine(Path.GetDirectoryName(savePath), string.Format("~${0}", zipFileName));
                // Reporting 0 makes OnProgress set the bar to 10.
                bgWorker.ReportProgress(0);

                
                #region 资源文件复制功能
                // Each item names a source and a target path; items are handled in list order, and
                // index feeds each file's share of the progress range.
                List<Authorware.Models.RelationshipModel> reList = Authorware.Helpers.SerializeHelper.GetRelationshipList();
                if (reList.Count > 0)
                {
                    int index = 0;
                    foreach (Authorware.Models.RelationshipModel item in reList)
                    {
                        // Cancellation is checked only between files; a copy or download already
                        // under way runs to its end.
                        if (bgWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        //从互联网下载文件 (pictures, and the videos of a courseware opened from the cloud)
                        if (item.SourceFile.StartsWith("http"))
                        {
                            // Both helpers log their failures without rethrowing, so one missing
                            // resource does not stop the export.
                            DownloadFile(item.SourceFile, item.TargetFile, index, reList.Count);
                        }
                        else
                        {
                            CopyFile(item.SourceFile, item.TargetFile, index, reList.Count);
                        }
                        index++;
                    }
                }
                #endregion

                #region 压缩打包
                if (bgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // Packs the whole temporary folder into savePath at compression level 6, with the
                // document ID as password so that the archive is encrypted and the importer can
                // recover the password from the comment.
                ZipFileFromDirectory(tileFolderPath, savePath, 6, document.ID.ToString());
                #endregion

                // OnProgress has no branch for 100, so this only rewrites the percentage text with
                // the bar's current value.
                bgWorker.ReportProgress(100);
            }
            catch (Exception ex)
            {
                Growing.AuthorwareCore.Helpers.LogHelper.Error(ex);
                // Rethrowing puts the exception into e.Error of RunWorkerCompleted, which routes
                // it to OnExportError.
                throw ex;
            }
        }

        /// <summary>
        /// 输出进度条进度
        /// </summary>
        private void OnProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // ProgressPercentage is used as a code: 0 is the start, 10 is a file copy or download
            // with a fraction in UserState, and 60 is packing with the bar value in UserState.
            if (e.ProgressPercentage == 0)
            {
                progressBar.Value = 10;
            }
            else if (e.ProgressPercentage == 10)
            {
                txtName.Text = Application.Current.Resources["CopyFile"].ToString();
                // Adds the code 10 to the reported share; for file index 2 of 4, half copied,
                // UserState is 0.5 + 2 * 50 / 4 = 25.5 and the bar shows 35.5.
                progressBar.Value = Math.Round(e.ProgressPercentage + Convert.ToDouble(e.UserState), 1);
            }
            else if (e.ProgressPercentage == 60)
            {
                txtName.Text = Application.Current.Resources["ZipFile"].ToString();
                // UserState here is an int from 70 to 100 sent by ZipFileFromDirectory.
                progressBar.Value = (int)e.UserState;
            }
            txtTotalProgerss.Text = String.Format("{0}%", progressBar.Value);
        }

        /// <summary>
        /// 执行完成后方法
        /// </summary>
        private void OnWorkCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Cleared first so that CloseWindow, reached through OnExportError, takes its
            // non-cancelling branch.
            isBGWorking = false;
            // Closing mid-export already set DialogResult and closed the window; the worker stops
            // before the next file or the packing, and must not touch the window again.
            if (bgWorker.CancellationPending)
            {
                return;
            }
            // An exception rethrown from DoWork lands in e.Error; a cancelled run without a
            // pending cancellation raises neither event.
            if (e.Error != null)
            {
                OnExportError();
            }
            else if (!e.Cancelled)
            {
                OnExportComplated();
            }
        }

        /// <summary>
        /// 关闭窗口按钮事件
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        /// <summary>
        /// 开始导出
        /// </summary> 
        private void StartExportAsyc()
        {
            try
            {
                string zipFileName = Path.GetFileName(savePath);
                // Must match the path DoWork rebuilds, since the worker reads and zips this same
                // folder.
                string tileFolderPath = Path.Combine(Path.GetDirectoryName(savePath), string.Format("~${0}", zipFileName));

                #region 创建临时目录，并隐藏文件夹
                if (!Directory.Exists(tileFolderPath))
                {
                    Directory.CreateDirectory(tileFolderPath);
                }
                Directory.CreateDirectory(tileFolderPath);
                File.SetAttributes(tileFolderPath, FileAttributes.Hidden);
                #endregion

                #region 序列化课件文件
                // SerializePresentation also receives the temporary folder, and the returned XML
                // lists each slide with its ID and the File path where that slide's XML is saved
                // below.
                XElement xmlCourseware = Authorware.Helpers.SerializeHelper.SerializePresentation(document, tileFolderPath);
                xmlCourseware.Save(Path.Combine(tileFolderPath, "Courseware.xml"));
                #endregion

                #region 新建文件存放页面文件
                string slideRoute = Path.Combine(tileFolderPath, "Slides");
                if (!Directory.Exists(slideRoute))
                {
                    Directory.CreateDirectory(slideRoute);
                }
                #endregion

                #region 序列化页面
                var Slides = xmlCourseware.Element("Slides").Elements("Slide");
                if (Slides.Count() > 0)
                {
                    foreach (XElement xe in Slides)
                    {
                        // Matches each serialized entry back to the live slide by comparing IDs as
                        // strings; the slide XML is written to its File path relative to the
                        // temporary folder.
                        Authorware.Slides.Slide slide = document.Slides.FirstOrDefault(t => t.ID.ToString() == xe.Element("ID").Value);
                        XElement doc_x = Authorware.Helpers.SerializeHelper.SerializeSilde(slide, true);
                        doc_x.Save(Path.Combine(tileFolderPath, xe.Element("File").Value));
                    }
                }
                #endregion

                #region 序列化资源关系表
                // Written before the worker runs; DoWork then reads the same relationship list
                // through GetRelationshipList to move the resource files.
                XElement xmlRelationships = Authorware.Helpers.SerializeHelper.SerializeRelationships();
                xmlRelationships.Save(Path.Combine(tileFolderPath, "Relationships.xml"));
                #endregion

                #region 执行异步处理
                // RunWorkerCompleted is raised through the UI thread, so it cannot run before
                // isBGWorking is set on the next line even though the flag follows the start.
                bgWorker.RunWorkerAsync();
                isBGWorking = true;

                #endregion
            }
            catch (Exception ex)
            {
                // A failure here means the worker never starts and isBGWorking stays false; the
                // window stays open until closed, and closing then sets DialogResult to true.
                Growing.AuthorwareCore.Helpers.LogHelper.Error(ex);
                GrowingMessageBox.Show(this, Application.Current.Resources["ExportFail"].ToString());
            }
        }

        /// <summary>
        /// 关闭窗口(执行取消操作)
        /// </summary>
        private void CloseWindow()
        {
            // Setting DialogResult on a window shown with ShowDialog closes it; false marks an
            // aborted export, true a finished one.
            if (isBGWorking)
            {
                // CancelAsync only sets CancellationPending; the worker stops at its next check,
                // and OnWorkCompleted then returns early.
                bgWorker.CancelAsync();
                DialogResult = false;
            }
            else
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="iFromFile"></param>
        /// <param name="iToFile"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        private void CopyFile(string iFromFile, string iToFile, int index, int count)
        {
            // Copies one local resource in 1 MB chunks and after each chunk reports the copied
            // fraction of the file plus this file's share of the copy range, index * 50 / count.
            FileStream inFileStream = null;
            FileStream outFileStream = null;
            byte[] byteTemps = new byte[1024 * 1024];

            try
            {
                // FileMode.Open throws on a missing source and FileMode.Create overwrites an
                // existing target; any exception lands in the catch.
                inFileStream = new FileStream(iFromFile, FileMode.Open);
                outFileStream = new FileStream(iToFile, FileMode.Create);

                double fileSize = inFileStream.Length;    //文件总大小
                int byteLength = inFileStream.Read(byteTemps, 0, byteTemps.Length);
                double workByte = 0;     //已传输文件总大小

                while (byteLength != 0)
                {
                    outFileStream.Write(byteTemps, 0, byteLength);

                    workByte += byteLength;

                    // For a 3 MB file at index 0 of 2, the reports carry about 0.33, 0.67 and 1.0.
                    bgWorker.ReportProgress(10, ((workByte / fileSize) + ((index * 50.0) / count)));

                    byteLength = inFileStream.Read(byteTemps, 0, byteTemps.Length); ;
                }

                inFileStream.Close();
                outFileStream.Close();
                byteTemps = null;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so DoWork moves on to the next resource.
                if (inFileStream != null) { inFileStream.Close(); }
                if (outFileStream != null) { outFileStream.Close(); }
                if (byteTemps != null) { byteTemps = null; }
                LogHelper.Error(ex);
            }

            GC.Collect();
        }

        /// <summary>
        /// 从互联网下载文件
        /// </summary>
        /// <param name="iFromFile"></param>
        /// <param name="iToFile"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        private void DownloadFile(string iFromFile, string iToFile, int index, int count)
        {
            // Downloads one resource over HTTP to its target path, skipping it when the server
            // reports zero length or a same-sized copy already exists, and reports progress in the
            // same form as CopyFile.
            HttpWebRequest request = null;
            FileStream fs = null;
            Stream stream = null;
            try
            {
                long size = 0;
                long sumSize = 0;

                request = (HttpWebRequest)WebRequest.Create(iFromFile);

                // A five-second timeout; a timeout throws into the catch, which logs the error and
                // the URL and returns.
                request.Timeout = 1000 * 5;

                WebResponse response = request.GetResponse();

                sumSize = response.ContentLength;

                // A zero ContentLength is treated as a missing file and logged; no target file is
                // written.
                if (sumSize == 0)
                {
                    Growing.AuthorwareCore.Helpers.LogHelper.Info(string.Format("文件不存在！文件路径：{0}", iFromFile));
                    return;
                }

                if (File.Exists(iToFile))
                {
                    // A target of equal size counts as already downloaded; the 100 report only
                    // refreshes the percentage text in OnProgress.
                    if (new FileInfo(iToFile).Length == sumSize)
                    {
                        bgWorker.ReportProgress(100);
                        return;
                    }
                }

                // Creates the target's folder first, because FileStream does not create
                // directories.
                string folder = Path.GetDirectoryName(iToFile);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                using (fs = new FileStream(iToFile, FileMode.Create))
                {
                    using (stream = response.GetResponseStream())
                    {
                        // An unknown length (-1) reads until the stream ends.
                        while (sumSize < 0 || size < sumSize)
                        {
                            byte[] buffer = new byte[1024 * 10];
                            int iSize = stream.Read(buffer, 0, buffer.Length);
                            if (iSize <= 0)
                            {
                                break;
                            }
                            fs.Write(buffer, 0, iSize);
                            size += iSize;

                            // With an unknown length no progress is reported for this file.
                            if (sumSize > 0)
                            {
                                bgWorker.ReportProgress(10, (((double)size / sumSize) + ((index * 50.0) / count)));
                            }
                        }
                        stream.Close();
                        stream.Dispose();
                        response.Close();
                    }
                    fs.Close();
                    fs.Dispose();
                }
            }
            catch (Exception ex)
            {
                Growing.AuthorwareCore.Helpers.LogHelper.Error(ex);
                Growing.AuthorwareCore.Helpers.LogHelper.Info("文件路径：" + iFromFile);
                return;
            }
            finally
            {
                // Runs on every exit, including the early returns; Abort releases the request, and
                // the streams were already disposed by the using blocks when those ran.
                if (request != null)
                {
                    request.Abort();
                }
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="rootPath">压缩文件路径</param>
        /// <param name="destinationPath">压缩文件名称</param>
        /// <param name="compressLevel">压缩文件等级</param>
        /// <param name="password">设置文件压缩密码</param>
        private void ZipFileFromDirectory(string rootPath, string destinationPath, int compressLevel, string password = "")
        {
            // Collects all files and empty folders into the shared lists before writing; the bar
            // then jumps to 70.
            GetAllDirectories(rootPath);
            bgWorker.ReportProgress(60, 70);

            // Entry names are full paths with rootPath plus a backslash removed, so
            // C:\out\~$a.zip\Courseware.xml becomes Courseware.xml.
            string path = rootPath + "\\";
            ZipOutputStream outstream = new ZipOutputStream(File.Create(destinationPath));
            outstream.SetLevel(compressLevel);
            // The password is used twice: encrypted by DESEncryptHelper into the archive comment,
            // where ImportWindow.UnZip reads it back, and as the entry encryption password.
            if (!string.IsNullOrEmpty(password))
            {
                string dpFileComment = DESEncryptHelper.Encrypt(password);
                outstream.SetComment(dpFileComment);      //压缩文件内添加注释(加密后的密码数据)
                outstream.Password = password;             //设置密码
            }

            int i = 1;
            foreach (string fileName in files)
            {
                // Each file is read whole into memory before its entry is written, so the entry's
                // Size can be set up front.
                FileStream fileStream = File.OpenRead(fileName);

                byte[] buffer = new byte[fileStream.Length];
                fileStream.Read(buffer, 0, buffer.Length);
                ZipEntry entry = new ZipEntry(fileName.Replace(path, string.Empty));
                entry.DateTime = DateTime.Now;
                entry.Size = fileStream.Length;
                fileStream.Close();

                outstream.PutNextEntry(entry);
                outstream.Write(buffer, 0, buffer.Length);
                // Integer arithmetic: with 3 files the reports are 80, 90 and 100.
                bgWorker.ReportProgress(60, 70 + 30 * i / files.Count);
                i++;
            }

            files.Clear();

            foreach (string fileName in paths)
            {
                // The trailing slash marks the entry as a directory.
                ZipEntry entry = new ZipEntry(fileName.Replace(path, string.Empty) + "/");
                outstream.PutNextEntry(entry);
            }

            paths.Clear();

            // Finish writes the archive's closing records; Close then closes the underlying file.
            outstream.Finish();
            outstream.Close();

            GC.Collect();
        }

        /// <summary>
        /// Walks the tree depth first, adding files of subdirectories before those of rootPath, and
        /// records a directory in paths only when it has no subdirectories and no files, which
        /// includes rootPath itself if it is empty.
        /// </summary>
        private void GetAllDirectories(string rootPath)
        {
            string[] subPaths = Directory.GetDirectories(rootPath);
            foreach (string path in subPaths)
            {
                GetAllDirectories(path);
            }

            string[] subFiles = Directory.GetFiles(rootPath);
            foreach (string file in subFiles)
            {
                files.Add(file);
            }

            if (subPaths.Length == subFiles.Length && subFiles.Length == 0)
            {
                paths.Add(rootPath);
            }
        }

        #region 导出完成后事件
        public delegate void ExportComplatedHandler(object sender);
        public event ExportComplatedHandler ExportComplated;
        /// <summary>
        /// Raises ExportComplated and then sets DialogResult to true, which closes the dialog.
        /// </summary>
        public void OnExportComplated()
        {
            if (ExportComplated != null)
            {
                ExportComplated(this);
            }

            DialogResult = true;
        }

        #endregion

        #region 发生错误时执行
        public event EventHandler ExportError;
        /// <summary>
        /// Runs after OnWorkCompleted cleared isBGWorking, so CloseWindow sets DialogResult to true
        /// here too; listeners tell failure apart through this event.
        /// </summary>
        public void OnExportError()
        {
            if (ExportError != null)
            {
                ExportError(this, null);
            }
            CloseWindow();
        }
        #endregion

    }
}
