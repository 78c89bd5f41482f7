/*
 * Builds an offline copy of one courseware. It fetches the courseware model from the web API, then
 * a BackgroundWorker writes presentation, slide and relationship XML into a hidden staging folder,
 * downloads each related file, packs the folder into a password-protected .ga zip and deletes the
 * folder. LoadCoursewareInfo must run first, since DoWork reads the coursewareModel it stores.
 * Progress flows through ReportProgress into OnProgress as a 0–100 CacheProgress. OnWorkCompleted
 * then either raises DownloadError or marks the item cached and saves this view model as JSON
 * beside the archive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore;
using GalaSoft.MvvmLight;
using Growing.Authorware.Models;
using Growing.AuthorwareCenter.Models;
using Quabetor.CoursewareLibPlugin.Models;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace Quabetor.CoursewareLibPlugin.ViewModels
{
    /// <summary>
    /// 下载ViewModel
    /// </summary>
    public class DownloadViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised with null event args when fetching the courseware info fails or the worker ends
        /// with an error, so listeners learn nothing about the cause.
        /// </summary>
        public event EventHandler DownloadError;

        /// <summary>
        /// 课件信息
        /// </summary>
        private CourseInfoModel couseware;
        public CourseInfoModel Couseware
        {
            get { return couseware; }
            set { couseware = value; RaisePropertyChanged("Couseware"); }
        }

        /// <summary>
        /// 是否被选中
        /// </summary>
        private bool isSelected = false;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// 缓存状态
        /// </summary>
        private E_CacheStatus cacheStatus = E_CacheStatus.None;
        public E_CacheStatus CacheStatus
        {
            get { return cacheStatus; }
            set { cacheStatus = value; RaisePropertyChanged("CacheStatus"); }
        }

        /// <summary>
        /// 缓存进度
        /// </summary>
        private double cacheProgress = 0;
        /// <summary>
        /// Percent fed by OnProgress: 0 at start, 9 after the XML is written, from 10 to about 60
        /// while files download, and 70 to 100 while zipping; DownloadFile also reports 100 for a
        /// skipped file.
        /// </summary>
        public double CacheProgress
        {
            get { return cacheProgress; }
            set { cacheProgress = value; RaisePropertyChanged("CacheProgress"); }
        }

        /// <summary>
        /// 缓存时间
        /// </summary>
        private DateTime cacheTime;
        public DateTime CacheTime
        {
            get { return cacheTime; }
            set { cacheTime = value; RaisePropertyChanged("CacheTime"); }
        }

        /// <summary>
        /// Runs DoWork off the calling thread; its progress and completion handlers are wired in
        /// the constructor.
        /// </summary>
        BackgroundWorker bgWorker;

        /// <summary>
        /// Filled by GetAllDirectories with every file under the staging folder, and paths with
        /// each empty folder, then read and cleared by ZipFileFromDirectory.
        /// </summary>
        List<string> files = new List<string>();
        List<string> paths = new List<string>();

        #region 私有成员

        /// <summary>
        /// 课件实体
        /// </summary>
        private CoursewareModel coursewareModel = null;

        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="model"></param>
        public DownloadViewModel(CourseInfoModel model)
        {
            Couseware = model;

            bgWorker = new BackgroundWorker();
            // Progress reporting must be enabled, otherwise each ReportProgress call in DoWork,
            // DownloadFile and ZipFileFromDirectory would throw InvalidOperationException.
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.WorkerReportsProgress = true;
            bgWorker.DoWork += new DoWorkEventHandler(DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnWorkCompleted);
            bgWorker.ProgressChanged += new ProgressChangedEventHandler(OnProgress);
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            // Cancellation is checked once, before any step; setting e.Cancel lets OnWorkCompleted
            // see Cancelled and skip the cache save.
            if (bgWorker.CancellationPending)
            {
                e.Cancel = true;
            }

            try
            {
                bgWorker.ReportProgress(0);
                
                // coursewareModel is set by LoadCoursewareInfo before it starts the worker; its Id
                // names both the archive and the staging folder, e.g. Id abc gives abc.ga and the
                // hidden folder ~$abc.
                string fileName = coursewareModel.Id;

                //离线课件压缩路径
                string filePath = Path.Combine(ConfigBase.OfflineCoursewareDirectory, fileName + ".ga");
                //离线课件路径(作为发压缩包)
                string tempFilePath = Path.Combine(ConfigBase.OfflineCoursewareDirectory, "~$" + fileName);
                // The staging folder is hidden and is removed by ZipFileFromDirectory once the
                // archive has been written.
                if (!Directory.Exists(tempFilePath))
                {
                    Directory.CreateDirectory(tempFilePath); 
                }

                Directory.CreateDirectory(tempFilePath);
                File.SetAttributes(tempFilePath, FileAttributes.Hidden);

                // The serialized presentation is saved as Courseware.xml and also read back below
                // for its Slides list.
                XElement element = SerializeHelper.SerializePresentation(coursewareModel, tempFilePath);
                element.Save(Path.Combine(tempFilePath, "Courseware.xml"));

                string slidesPath = Path.Combine(tempFilePath, "Slides");

                if (!Directory.Exists(slidesPath))
                {
                    Directory.CreateDirectory(slidesPath);
                }

                // Each Slide element carries an ID, used to find the matching page in
                // coursewareModel.PageList, and a File path relative to the staging folder, where
                // that slide's own XML is saved.
                IEnumerable<XElement> items = element.Element("Slides").Elements("Slide");
                
                int count = items.Count();

                if (count > 0)
                {
                    foreach (XElement item in items)
                    {
                        PageModel pageModel = coursewareModel.PageList.FirstOrDefault(t => t.Id.ToString() == item.Element("ID").Value);
                        XElement itemElement = SerializeHelper.SerializeSilde(pageModel, true);
                        itemElement.Save(Path.Combine(tempFilePath, item.Element("File").Value));
                    }
                }

                // Relationships.xml is written before the relationship list is read back and its
                // files are downloaded.
                XElement reationElement = SerializeHelper.SerializeRelationships();
                reationElement.Save(Path.Combine(tempFilePath, "Relationships.xml"));
                // 9 marks the XML stage as done; download progress starts from 10 in OnProgress.
                bgWorker.ReportProgress(9);

                List<RelationshipModel> list = SerializeHelper.GetRelationshipList();

                if (list.Count > 0)
                {
                    int index = 0;
                    foreach (var item in list)
                    {
                        // Each file is fetched in order; a failed file is logged inside
                        // DownloadFile and rethrown, so no archive is built without it.
                        DownloadFile(item.SourceFile, item.TargetFile, index, list.Count);
                        index++;
                    }
                }

                // Compression level 6, with the courseware Id as the archive password.
                ZipFileFromDirectory(tempFilePath, filePath, 6, coursewareModel.Id);

                bgWorker.ReportProgress(100);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                // Rethrowing hands the exception to the BackgroundWorker, which passes it to
                // OnWorkCompleted as e.Error.
                throw ex;
            }
        }
        private void OnProgress(object sender, ProgressChangedEventArgs e)
        {
            // DownloadFile reports 10 with a double in UserState: the fraction of the current file
            // plus index*50/count in integer math. For the third of four files, half done, that is
            // 0.5 + 100/4 = 25.5, so CacheProgress becomes 35.5. Any other report is taken as the
            // percentage itself.
            if (e.ProgressPercentage == 10)
            {
                CacheProgress = Math.Round(e.ProgressPercentage + (double)e.UserState, 1);
            }
            else
            {
                CacheProgress = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// 线程池完成后执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //发生错误，直接关闭窗体
            if (e.Error != null)
            {
                // An error skips the cache save, and CacheStatus keeps the value it had.
                OnDownloadError();
            }
            else
            {
                if (!e.Cancelled)
                {
                    // Only a run that neither failed nor was cancelled is recorded: status, time,
                    // and this view model as JSON in {Id}.data beside the archive.
                    CacheStatus = E_CacheStatus.Cached;
                    CacheTime = DateTime.Now;

                    DataCache.SaveCacheData(Path.Combine(ConfigBase.OfflineCoursewareDirectory, coursewareModel.Id + ".data"), JsonHelper.ToJson(this));
                }
            }
        }

        /// <summary>
        /// 加载课件信息
        /// </summary>
        public void LoadCoursewareInfo()
        {
            // Set before the fetch so the item shows as caching at once; it goes back to None only
            // if the fetch fails.
            CacheStatus = E_CacheStatus.Cacheing;
            Task.Factory.StartNew(() =>
            {
                //调用API接口读取课件
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("coursewareId", Couseware.Id);

                CoursewareModel obj = null;
                // The API call runs on a pool thread; a null response gives a null model, which
                // the continuation treats as failure.
                object json = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCoursewareInfo, dic);
                if (json != null)
                {
                    obj = JsonHelper.ToObject<CoursewareModel>(json.ToString());
                }
                return obj;
            }).ContinueWith(t =>
            {
                // A faulted fetch task is checked before t.Result, so an exception there takes the
                // error path below.
                if (!t.IsFaulted && t.Result != null)
                {
                    coursewareModel = t.Result;
                    // If the worker is already running, no second run is started.
                    if (!bgWorker.IsBusy)
                        bgWorker.RunWorkerAsync();
                }
                else
                {
                    if (t.IsFaulted)
                        LogHelper.Error(t.Exception);
                    CacheStatus = E_CacheStatus.None;
                    OnDownloadError();
                }
            });
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="iFromFile">目标文件</param>
        /// <param name="iToFile">缓存文件</param>
        /// <param name="index">文件下标</param>
        /// <param name="count">文件数量</param>
        private void DownloadFile(string iFromFile, string iToFile, int index, int count)
        {
            // Fetches one file to iToFile. An empty source URL, or an existing file whose length
            // matches what the server reports, is skipped with a progress report of 100. A zero
            // ContentLength is only logged, leaving no file and throwing nothing.
            HttpWebRequest hwr = null;
            FileStream fs = null;
            Stream sm = null;

            try
            {
                if (String.IsNullOrEmpty(iFromFile))
                {
                    bgWorker.ReportProgress(100);
                    return;
                }
                else
                {
                    int size = 0; //记录每次下载大小
                    double totalsize = 0;

                    hwr = (HttpWebRequest)HttpWebRequest.Create(iFromFile);
                    // The 5000 ms timeout applies to getting the response.
                    hwr.Timeout = 5000;

                    WebResponse wpos = hwr.GetResponse();
                    totalsize = wpos.ContentLength;
                    if (totalsize == 0)
                    {
                        LogHelper.Error(new Exception(String.Format("文件不存在！文件路径：{0}", iFromFile)));
                    }
                    else
                    {
                        // An existing file is reused only when its length equals ContentLength, so
                        // a partial earlier download is written again from the start.
                        if (System.IO.File.Exists(iToFile) && new FileInfo(iToFile).Length == totalsize)
                        {
                            bgWorker.ReportProgress(100);
                        }
                        else
                        {
                            string directoryName = Path.GetDirectoryName(iToFile);
                            if (!Directory.Exists(directoryName))
                                Directory.CreateDirectory(directoryName);

                            // FileMode.Create truncates any existing file at this path.
                            using (fs = new FileStream(iToFile, FileMode.Create))
                            {
                                using (sm = wpos.GetResponseStream())
                                {
                                    // An unknown length (-1) reads until the stream ends.
                                    while (totalsize < 0 || size < totalsize)
                                    {
                                        // Reads 10 KiB at a time; progress is reported only when
                                        // the length is known.
                                        byte[] mBuffer = new byte[1024 * 10];
                                        int iRead = sm.Read(mBuffer, 0, mBuffer.Length);
                                        if (iRead <= 0)
                                        {
                                            break;
                                        }
                                        fs.Write(mBuffer, 0, iRead);
                                        size += iRead;
                                        if (totalsize > 0)
                                        {
                                            bgWorker.ReportProgress(10, size / totalsize + index * 50 / count);
                                        }
                                    }

                                    sm.Close();
                                    sm.Dispose();
                                    wpos.Close();
                                }
                                fs.Close();
                                fs.Dispose();
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                throw;
            }
            finally
            {
                // The finally block runs on every path, aborting the request and closing the
                // streams even when reading or writing throws.
                if (hwr != null)
                {
                    hwr.Abort();
                }

                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }

                if (sm != null)
                {
                    sm.Close();
                    sm.Dispose();
                }
            }

        }

        /// <summary>
        /// 文件压缩
        /// </summary>
        /// <param name="rootPath">需要压缩的文件目录</param>
        /// <param name="destinationPath">压缩文件输出路径</param>
        /// <param name="compressLevel">压缩等级</param>
        /// <param name="password">加密密码</param>
        private void ZipFileFromDirectory(string rootPath, string destinationPath, int compressLevel, string password = "")
        {
            // Zipping covers 70 to 100 of the progress range.
            bgWorker.ReportProgress(70);
            GetAllDirectories(rootPath);

            // Entry names are file paths with the staging folder prefix removed, e.g.
            // C:\Off\~$abc\Slides\s1.xml becomes Slides\s1.xml.
            string mapRootPath = rootPath + "\\";

            Crc32 crc32 = new Crc32();
            ZipOutputStream stream = new ZipOutputStream(File.Create(destinationPath));
            stream.SetLevel(compressLevel);

            //加密
            if (!string.IsNullOrEmpty(password))
            {
                // With a password, the zip comment holds what DESEncryptHelper.Encrypt returns for
                // it, and entries are written with that password.
                string encryPassword = DESEncryptHelper.Encrypt(password);
                stream.SetComment(encryPassword);
                stream.Password = password;
            }

            int process = 1;
            foreach (string file in files)
            {
                // Each file is read whole into memory so its CRC and size can be set on the entry
                // before its data is written.
                FileStream fileStream = File.OpenRead(file);
                byte[] buffer = new byte[fileStream.Length];
                fileStream.Read(buffer, 0, buffer.Length);

                ZipEntry entry = new ZipEntry(file.Replace(mapRootPath, string.Empty));
                entry.DateTime = DateTime.Now;
                entry.Size = fileStream.Length;

                fileStream.Close();
                crc32.Reset();
                crc32.Update(buffer);

                entry.Crc = crc32.Value;
                stream.PutNextEntry(entry);
                stream.Write(buffer, 0, buffer.Length);
                // Integer math: with 3 files the reports are 80, 90 and 100. With no files the
                // loop never runs, so it never divides by the count.
                bgWorker.ReportProgress(70 + 30 * process / files.Count);
                process++;
            }

            // Clearing the shared lists keeps a later run from zipping this run's entries again.
            files.Clear();
            foreach (string path in paths)
            {
                // Empty folders become entries ending in / so they are kept in the archive.
                ZipEntry entry = new ZipEntry(path.Replace(mapRootPath, string.Empty) + "/");
                stream.PutNextEntry(entry);
            }
            paths.Clear();

            stream.Finish();
            stream.Close();
            GC.Collect();

            //删除数据
            Directory.Delete(rootPath, true);
        }

        /// <summary>
        /// 获取所有目录路径及文件
        /// </summary>
        /// <param name="rootPath">直径中的根目录</param>
        private void GetAllDirectories(string rootPath)
        {
            // Walks depth first, adding the files of subfolders before those of this folder; a
            // folder with neither subfolders nor files goes into paths.
            string[] directories = Directory.GetDirectories(rootPath);

            foreach (string path in directories)
            {
                GetAllDirectories(path);
            }

            string[] allFile = Directory.GetFiles(rootPath);
            foreach (string file in allFile)
            {
                files.Add(file);
            }

            if ((directories.Length == allFile.Length) && allFile.Length == 0)
            {
                paths.Add(rootPath);
            }
        }

        /// <summary>
        /// 触发错误窗体关闭事件
        /// </summary>
        public void OnDownloadError()
        {
            // The null check skips raising when nobody has subscribed; listeners receive null
            // args.
            if (DownloadError != null)
            {
                DownloadError(this, null);
            }
        }

    }
}
