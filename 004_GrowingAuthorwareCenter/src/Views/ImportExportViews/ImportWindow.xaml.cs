/*
 * Imports a zipped courseware package into a presentation. When the window loads, the background
 * worker unzips the archive into a hidden folder beside it, named "~$" plus the archive name
 * without extension plus ".ga", reading the password from the archive comment. Back on the UI
 * thread, OnWorkCompleted reads the presentation from that folder, replaces the document's slides
 * with those in the slide files and raises ImportComplated, or ImportError when the unzip threw.
 * Progress reports carry either the current file name or that file's percentage.
 */
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCore.Helpers;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Windows;
using System.Xml.Linq;

namespace Growing.AuthorwareCenter.Views.ImportExportViews
{
    /// <summary>
    /// ImportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImportWindow : Window
    {
        /// <summary>
        /// DoWork runs off the UI thread; progress and completion handlers run on it, so slide
        /// loading in OnWorkCompleted touches the document and controls on the UI thread.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bgWorker;

        /// <summary>
        /// Set right after the worker starts and cleared in OnWorkCompleted; CloseWindow cancels
        /// only while it is true.
        /// </summary>
        private bool isBGWorking;

        //导入文件路径
        private string filePath = string.Empty;

        /// <summary>
        /// Target presentation; its slides are replaced wholesale by the import.
        /// </summary>
        private Growing.Authorware.Presentation document;

        public ImportWindow()
        {
            InitializeComponent();

            Loaded += (sender, e) =>
            {
                StartImport();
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
        /// Imports into a new, empty presentation, which is handed to ImportComplated listeners.
        /// </summary>
        public ImportWindow(string path)
            : this()
        {
            filePath = path;
            document = new Growing.Authorware.Presentation();
        }

        /// <summary>
        /// Imports into an existing presentation; its current slides and CurrentSlide are cleared
        /// before the imported ones are added.
        /// </summary>
        public ImportWindow(string path, Growing.Authorware.Presentation doc)
            : this()
        {
            filePath = path;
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
                string file = Path.GetFileNameWithoutExtension(filePath);
                // For C:\in\a.zip the folder is C:\in\~$a.ga; OnWorkCompleted rebuilds the same
                // path to read the extracted files.
                string folder = Path.Combine(Path.GetDirectoryName(filePath), string.Format("~${0}.ga", file));
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.SetAttributes(folder, FileAttributes.Hidden); //设置文件夹为隐藏状态
                UnZip(filePath, folder);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                // Rethrowing puts the exception into e.Error, so OnWorkCompleted calls
                // OnImportError.
                throw ex;
            }
        }

        /// <summary>
        /// 输出进度条进度
        /// </summary>
        private void OnProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Code 0 carries the name of the file being extracted; any other code carries that
            // file's extracted percentage as an int.
            if (e.ProgressPercentage == 0)
            {
                txtName.Text = e.UserState.ToString();
            }
            else
            {
                progressBar.Value = (int)e.UserState;
                txtTotalProgerss.Text = String.Format("{0}%", e.UserState);
            }
        }

        /// <summary>
        /// 执行完成后方法
        /// </summary>
        private void OnWorkCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Cleared first so that CloseWindow, reached through OnImportError, does not try to
            // cancel a finished worker.
            isBGWorking = false;
            // Closing mid-import stops the unzip before its next entry; nothing is loaded or
            // reported then.
            if (bgWorker.CancellationPending)
            {
                return;
            }
            if (e.Error != null)
            {
                OnImportError();
            }
            else if (!e.Cancelled)
            {
                string file = Path.GetFileNameWithoutExtension(filePath);
                string folder = Path.Combine(Path.GetDirectoryName(filePath), string.Format("~${0}.ga", file));

                // A null result means no presentation could be read; the method then returns
                // without raising any event and the window stays open.
                XElement xmlCourseware = Authorware.Helpers.SerializeHelper.DeserializePresentation(document, folder);
                if (xmlCourseware == null)
                {
                    return;
                }

                //移除所有页面
                document.Slides.Clear();
                document.CurrentSlide = null;

                // Slides load in the order listed in Courseware.xml; each File value is a path
                // relative to the extraction folder.
                var Slides = xmlCourseware.Element("Slides").Elements("Slide");
                int slideIndex = 1;
                foreach (XElement xe in Slides)
                {
                    //反序列化文档
                    XElement doc_x = XElement.Load(Path.Combine(folder, xe.Element("File").Value));
                    // A slide file with no child elements is skipped and takes no index, so
                    // indices stay consecutive.
                    if (doc_x.HasElements)
                    {
                        //反序列化文档
                        Authorware.Slides.Slide slide = Authorware.Helpers.SerializeHelper.DeserializeSlide(doc_x, false);
                        //注册元素选择事件
                        slide.SelectElementChanged += (o, arg) =>
                        {
                            document.OnSelectElementChanged(o, arg);
                        };
                        //注册图片元素点击事件
                        slide.PlayImageResource += (o, arg) =>
                        {
                            document.OnPlayImageResource(o, arg);
                        };
                        // Indices are 1-based in load order, so three loaded slides get 1, 2 and
                        // 3.
                        slide.Index = slideIndex++;

                        document.Slides.Add(slide);
                    }
                }

                // The first slide becomes current; with no slides CurrentSlide stays null.
                if (document.Slides.Count > 0)
                {
                    document.CurrentSlide = document.Slides[0];
                }

                OnImportComplated(document);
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
        /// 开始导入
        /// </summary>        
        private void StartImport()
        {
            bgWorker.RunWorkerAsync();
            isBGWorking = true;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow()
        {
            // Close is called whether or not the worker runs; a running unzip sees
            // CancellationPending before its next entry, and OnWorkCompleted then returns early.
            if (isBGWorking)
            {
                bgWorker.CancelAsync();
            }
            Close();
        }

        //解压
        private void UnZip(string zipfilepath, string unzippath)
        {
            try
            {
                if (!unzippath.EndsWith("\\") || !unzippath.EndsWith(":\\"))
                {
                    unzippath += "\\";
                }

                // The password comes from the archive comment, decrypted by DESEncryptHelper as
                // the counterpart of how ExportWindow stores it; an archive without a comment is
                // read with no password.
                string password = string.Empty;
                using (var s = new ZipFile(zipfilepath))
                {
                    if (!string.IsNullOrEmpty(s.ZipFileComment))
                    {
                        password = DESEncryptHelper.Decrypt(s.ZipFileComment); //从注释中解密出密码
                    }
                    s.Close();
                }

                // Entries are streamed in archive order through a second open of the file.
                ZipInputStream inputStream = new ZipInputStream(File.OpenRead(zipfilepath));
                if (!string.IsNullOrEmpty(password))
                {
                    inputStream.Password = password;
                }
                ZipEntry entry;
                while ((entry = inputStream.GetNextEntry()) != null)
                {
                    // Checked once per entry; a file being written finishes first, and the break
                    // still reaches the stream close below.
                    if (bgWorker.CancellationPending)
                    {
                        break;
                    }
                    // unzippath ends in a backslash, so GetDirectoryName yields the extraction
                    // folder itself, which is created again for each entry.
                    string fileName = Path.GetDirectoryName(unzippath);
                    string pathName = Path.GetFileName(entry.Name);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        Directory.CreateDirectory(fileName);
                    }

                    // An empty file name marks a directory entry, which is skipped; folders are
                    // created from the target paths of files instead.
                    if (pathName != string.Empty)
                    {
                        // Entries with zero compressed size are skipped, so empty files are not
                        // recreated.
                        if (entry.CompressedSize == 0)
                        {
                            continue;
                        }

                        // A null target path from UnZipPath.GetTargetPath skips the entry.
                        string targetPath = UnZipPath.GetTargetPath(unzippath, entry.Name);
                        if (targetPath == null)
                        {
                            continue;
                        }

                        fileName = Path.GetDirectoryName(targetPath);
                        Directory.CreateDirectory(fileName);
                        double workByte = 0;     //已传输文件总大小

                        FileStream stream = File.Create(targetPath);
                        bgWorker.ReportProgress(0, Path.GetFileName(targetPath));

                        int userSize = 2048;
                        byte[] data = new byte[2048];

                        while (true)
                        {
                            userSize = inputStream.Read(data, 0, data.Length);

                            if (userSize > 0)
                            {
                                stream.Write(data, 0, userSize);
                                workByte += userSize;
                                // Percent of the entry's uncompressed size; for a 10,000-byte
                                // entry the first 2,048-byte read reports 20.
                                bgWorker.ReportProgress(1, (int)((workByte * 100) / entry.Size));
                            }
                            else
                            {
                                break;
                            }
                        }
                        stream.Close();
                    }
                }
                inputStream.Close();

                GC.Collect();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                throw;
            }
        }

        #region 导入完成后执行
        public delegate void ImportComplatedHandler(object sender, Growing.Authorware.Presentation doc);
        public event ImportComplatedHandler ImportComplated;
        /// <summary>
        /// Raises ImportComplated with the filled presentation and then closes the window.
        /// </summary>
        public void OnImportComplated(Authorware.Presentation doc)
        {
            if (ImportComplated != null)
            {
                ImportComplated(this, doc);
            }
            Close();
        }

        #endregion

        #region 发生错误时执行
        public event EventHandler ImportError;
        /// <summary>
        /// Raises ImportError and then closes the window; isBGWorking is already false, so no
        /// cancellation is requested.
        /// </summary>
        public void OnImportError()
        {
            if (ImportError != null)
            {
                ImportError(this, null);
            }
            CloseWindow();
        }
        #endregion
    }
}
