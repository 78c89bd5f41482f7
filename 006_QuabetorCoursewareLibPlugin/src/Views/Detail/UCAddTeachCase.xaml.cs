/*
 * Lets the user pick one local video, converts it to H.264 MP4 when needed, takes a thumbnail,
 * uploads both to the file server, and reports the outcome to its host through the Closed event.
 * Choosing a file builds an AddCourseVideoModel with new GUID-based server paths and loads the
 * file into the media element; once it opens, a BackgroundWorker runs DoWork with the detected
 * codec. DoWork transcodes with the bundled ffmpeg when the codec is neither h264 nor h265, then
 * extracts a frame, uploads the video in pieces and the thumbnail whole, and deletes its temporary
 * files. Progress comes back through ReportProgress, whose percentage argument carries the step (0
 * transcoding, 1 video, 2 thumbnail) and whose user state carries the percent. OK succeeds only
 * after the status has reached UploadComplated.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using EJiang.SharePluginLibrary.FileHandler;
using Quabetor.CoursewareLibPlugin.Models.Detail;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Path = System.IO.Path;
using FileResponseModel = Growing.AuthorwareCenter.Models.FileResponseModel;

namespace Quabetor.CoursewareLibPlugin.Views.Detail
{
    /// <summary>
    /// UCAddTeachCase.xaml 的交互逻辑
    /// </summary>
    public partial class UCAddTeachCase : UserControl
    {
        /// <summary>
        /// Runs the whole convert-and-upload pipeline off the UI thread. IsBusy checks stop a
        /// second file from starting while one is in flight.
        /// </summary>
        private BackgroundWorker bgWorker;
        /// <summary>
        /// Total duration in seconds, parsed from ffmpeg's Duration line. It is reset to 0 before
        /// each transcode and is the divisor for transcode progress.
        /// </summary>
        private double timeCount = 0;
        /// <summary>
        /// 源目录，待转换的文件路径
        /// </summary>
        private string localPath;
        /// <summary>
        /// 视频数据模型
        /// </summary>
        private AddCourseVideoModel videoModel;
        /// <summary>
        /// Backing field read by OK and Cancel. The setter also shows the localized text stored
        /// under the enum member's name, so every E_Upload_Status value needs a matching
        /// application resource.
        /// </summary>
        private E_Upload_Status uploadStatus = E_Upload_Status.Ready;
        public E_Upload_Status UploadStatus
        {
            set
            {
                uploadStatus = value;

                runStatus.Text = Application.Current.Resources[uploadStatus.ToString()].ToString();
            }
        }

        public UCAddTeachCase()
        {
            // Points FFME at the FFmpeg folder beside the executable, the same folder whose
            // ffmpeg.exe the transcode and thumbnail steps run.
            Unosquare.FFME.MediaElement.FFmpegDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg");

            InitializeComponent();

            btnSelect.Click += BtnSelect_Click;

            media.MediaOpened += (sender, e) =>
            {
                // MediaOpened can fire again for later sources; this check keeps only one run
                // going at a time.
                if (!bgWorker.IsBusy)
                {
                    bgWorker.RunWorkerAsync(media.VideoCodec);
                }
            };

            btnOK.Click += BtnOK_Click;
            btnCancel.Click += BtnCancel_Click;

            this.Unloaded += (sender, e) =>
            {
                // Each pass disposes the entry at index 0, so the loop ends only once disposing
                // has emptied AllUtils.
                while (RunCommandUtils.AllUtils.Count > 0)
                {
                    RunCommandUtils utils = RunCommandUtils.AllUtils[0];
                    utils.Dispose();
                }

                if(bgWorker.IsBusy)
                {
                    // Cancellation is polled only between video pieces and before the thumbnail
                    // upload, so setting this flag does not interrupt a transcode in progress.
                    bgWorker.CancelAsync();
                }

                media.Dispose();
            };

            bgWorker = new BackgroundWorker();
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.WorkerReportsProgress = true;          // 可以报告进度 
            bgWorker.DoWork += DoWork;
            bgWorker.RunWorkerCompleted += OnWorkCompleted;
            bgWorker.ProgressChanged += OnProgress;
        }
        private void BtnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Picking another file is refused during a run, because DoWork reads and rewrites
            // localPath and reads videoModel from these fields.
            if (bgWorker.IsBusy)
            {
                return;
            }

            Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
            op.Multiselect = false;
            op.Filter = ConfigBase.VideoFilter;

            if (op.ShowDialog() == true)
            {
                bdUpload.Visibility = Visibility.Visible;
                btnPlay.Visibility = Visibility.Collapsed;
                UploadStatus = E_Upload_Status.Ready;
                runProgress.Text = "0";

                localPath = op.FileName;

                // One GUID names both server files, so the video and its cover share an id; e.g.
                // id abc gives PathNotice + "abc.mp4" and PathNotice + "img/abc.jpg".
                string id = Guid.NewGuid().ToString();
                // Video路径
                string vPath = id + ".mp4";
                // 缩略图路径
                string iPath = id + ".jpg";
                videoModel = new AddCourseVideoModel()
                {
                    Id = id,
                    VideoName = Path.GetFileName(localPath),
                    CoverImg = ConfigBase.SoftConfigInfo.PathNotice + "img/" + iPath,
                    VideoPath = ConfigBase.SoftConfigInfo.PathNotice + vPath,
                };

                // The worker starts once the media has opened, with its video codec as the
                // argument.
                media.Source = new Uri(localPath);

                btnSelect.Content = Application.Current.Resources["ReSelect"].ToString();
                gridVideo.Visibility = Visibility.Visible;
            }
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // 判断是否需要转换
                var codec = (e.Argument as string ?? string.Empty).ToLower();
                // Any codec other than h264 or h265 is converted, including an empty or missing
                // one; e.g. "H264" lowers to h264 and is uploaded as is, while "mpeg4" is
                // transcoded.
                var isChange = codec != "h264" && codec != "h265";
                if (isChange)
                {
                    // 目标目录，转换后的目标文件路径
                    string tPath = Path.GetDirectoryName(localPath) + "\\temp-" + Path.GetFileNameWithoutExtension(localPath) + ".mp4";
                    // The converted copy goes beside the source as temp-<name>.mp4, e.g.
                    // C:\v\clip.avi becomes C:\v\temp-clip.mp4. localPath is then repointed, so
                    // the thumbnail and the upload use the converted file.
                    FormatVideoMp4(localPath, tPath);
                    // 替换掉原始文件路径
                    localPath = tPath;
                }

                // The thumbnail is named from the current localPath, so after conversion it is
                // temp-temp-clip.jpg and otherwise temp-clip.jpg.
                var thumbnailPath = Path.GetDirectoryName(localPath) + "\\temp-" + Path.GetFileNameWithoutExtension(localPath) + ".jpg";
                CreateThumbnail(localPath, thumbnailPath);

                // 上传视频文件
                UploadVideo();
                // 上传缩略图文件
                UploadThumbnail(thumbnailPath);
                // 删除Temp即已经上传成功的本地文件
                if (isChange)
                {
                    // Only the converted copy is deleted; the user's original file is left
                    // untouched.
                    if (File.Exists(localPath))
                    {
                        File.Delete(localPath);
                    }
                }
                // 删除已经上传成功的缩略图文件
                if (File.Exists(thumbnailPath))
                {
                    File.Delete(thumbnailPath);
                }
            }
            catch (Exception ex)
            {
                // An exception rethrown here ends the run and reaches OnWorkCompleted as e.Error.
                throw ex;
            }
        }
        private void OnProgress(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
            {
                // UserState holds the percentage as a boxed double, while ProgressPercentage holds
                // the step rather than a percent. The value is rounded to one decimal, e.g. 37.456
                // shows as 37.5.
                var result = Math.Round((double)e.UserState, 1);
                switch (e.ProgressPercentage)
                {
                    // 处理过程
                    case 0:
                        UploadStatus = E_Upload_Status.Transcoding;
                        break;
                    // 上传视频
                    case 1:
                    // 上传缩略图
                    case 2:
                        UploadStatus = E_Upload_Status.Uploading;
                        break;
                }

                runProgress.Text = result.ToString();
            }
        }
        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // After an error or a cancellation the status and buttons stay as they were, so OK
            // keeps refusing.
            if (e.Error != null)
                LogHelper.Error(e.Error);
            else if (!e.Cancelled)
            {
                UploadStatus = E_Upload_Status.UploadComplated;

                bdUpload.Visibility = Visibility.Collapsed;
                btnPlay.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 用于获取格式进度条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void sqlplus_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            // ffmpeg writes its banner and progress to standard error. Duration lines set
            // timeCount, and time= lines report the elapsed position as a percent of it.
            try
            {
                var dataStr = e.Data;
                if (dataStr != null)
                {
                    if (dataStr.Contains("Duration"))
                    {
                        int durIndex = dataStr.IndexOf("Duration");
                        int timeDotIndex = dataStr.IndexOf(":", durIndex);//Duration的:
                        int timeDot1Index = dataStr.IndexOf(",", timeDotIndex);//Duration的,
                        // Takes the text between the colon after Duration and the next comma; e.g.
                        // "Duration: 00:01:02.45, start" yields " 00:01:02.45".
                        string durationTime = dataStr.Substring(timeDotIndex + 1, timeDot1Index - timeDotIndex - 1);//截取的之间的时间字符串

                        if (durationTime.Trim() != "N/A")
                        {//获取显示的时间
                            timeCount = ConvertStringtoSecond(durationTime);
                        }
                    }

                    if (dataStr.Contains("time="))
                    {
                        int curIntervalIndex = dataStr.IndexOf("time=");
                        int curTimeDotIndex = dataStr.IndexOf("=", curIntervalIndex);
                        int curTimeDot1Index = dataStr.IndexOf("bitrate", curTimeDotIndex);
                        // Takes the text between time= and bitrate, e.g. "time=00:00:31.22
                        // bitrate" gives "00:00:31.22". If a line lacks bitrate, Substring throws
                        // and the catch below logs it.
                        string curTimeStr = dataStr.Substring(curTimeDotIndex + 1, curTimeDot1Index - curTimeDotIndex - 1);

                        var timeSecond = ConvertStringtoSecond(curTimeStr);

                        // With a 62.45 s duration, a position of 31.22 s gives about 50.0.
                        var curProgress = timeSecond / timeCount * 100;

                        var fileName = ((RunCommandUtils)sender).Object1.ToString();

                        // Step 0 makes OnProgress show the Transcoding status.
                        bgWorker.ReportProgress(0, curProgress);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // With no file chosen yet, or after the upload finished, the control closes without
            // asking. During transcoding or uploading the user must confirm first.
            if(uploadStatus == E_Upload_Status.UploadComplated ||
                uploadStatus == E_Upload_Status.Ready)
            {
                // Cancelling always reports isOk false with no video.
                OnClosed(false, null);
                return;
            }

            if (EJiangMessageBox.Show(Application.Current.Resources["IsCancelUploadVideo"].ToString(), string.Empty,
                EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Alarm) == EJiangMessageBoxResult.Yes)
            {
                OnClosed(false, null);
            }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (uploadStatus == E_Upload_Status.UploadComplated)
            {
                OnClosed(true, videoModel);
            }
            else
            {
                EJiangMessageBox.Show(Application.Current.Resources["WaitVideoComplated"].ToString());
            }
        }

        /// <summary>
        /// 上传视频
        /// </summary>
        void UploadVideo()
        {
            // 开始偏移量
            double startOffset = 0;
            // 总文件长度
            double totalFileLength = 0;
            int retryNum = 0;
            // 文件分割对象
            FileSplit fileSplit = new FileSplit(localPath);
            totalFileLength = fileSplit.FileSize;
            string fileName = videoModel.VideoPath.Substring(videoModel.VideoPath.LastIndexOf("/") +1);
            
            // The server answers each piece with the next StartOffset, so the loop advances by
            // what the server reports. E.g. with a 10 MB file and 4 MB pieces, pieces go at 0, 4
            // and 8 MB, and only the last is sent with isLast=1.
            while (startOffset < totalFileLength)
            {
                if (bgWorker.CancellationPending)
                {
                    return;
                }

                Dictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("offset", startOffset.ToString());
                parameter.Add("isLast", startOffset + fileSplit.PieceSize >= totalFileLength ? "1" : "0");
                parameter.Add("relativeServerName", videoModel.VideoPath);
                parameter.Add("isRetainOrigianl", "0");

                var buffer = fileSplit.GetPieceByOffset((int)startOffset);

                var result = APIHelper.Post(ConfigBase.SoftConfigInfo.FileUrl,
                    APIMethod.UploadCarveFile, buffer, parameter, fileName);

                if (result != null)
                {
                    var responseModel = JsonHelper.ToObject<FileResponseModel>(result.ToString());
                    startOffset = responseModel.StartOffset;
                    bgWorker.ReportProgress(1, (startOffset * 100 / totalFileLength));
                    continue;
                }

                // A null response retries the same offset. retryNum counts failures across the
                // whole upload, so the fourth null response throws.
                if (retryNum == 3)
                {
                    throw new Exception("上传失败！");
                }

                retryNum++;
            }
        }

        /// <summary>
        /// 上传缩略图
        /// </summary>
        void UploadThumbnail(string thumbnailPath)
        {
            // When cancellation is pending the thumbnail is skipped, and DoWork still deletes the
            // local temp files afterwards.
            if (bgWorker.CancellationPending)
                return;

            // 总文件长度
            long totalFileLength = 0;
            // 读取缩略图
            FileInfo fileInfo = new FileInfo(thumbnailPath);
            totalFileLength = fileInfo.Length;
            // The whole thumbnail is read into one buffer and sent in a single UploadFile call,
            // unlike the pieced video upload.
            byte[] buffer = new byte[totalFileLength];
            using (FileStream fs = fileInfo.OpenRead())
            {
                fs.Seek(0, SeekOrigin.Current);
                fs.Read(buffer, 0, buffer.Length);
            }

            Dictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("relativeServerName", videoModel.CoverImg);
            parameter.Add("isRetainOrigianl", "0");
            string fileName = videoModel.CoverImg.Substring(videoModel.CoverImg.LastIndexOf("/") + 1);

            var result = APIHelper.Post(ConfigBase.SoftConfigInfo.FileUrl,
                APIMethod.UploadFile, buffer, parameter, fileName);

            if (result != null)
            {
                var responseModel = JsonHelper.ToObject<FileResponseModel>(result.ToString());
                // Step 2 at 100 percent still shows Uploading until OnWorkCompleted sets the
                // completed status.
                bgWorker.ReportProgress(2, 100d);
                return;
            }

            throw new Exception("上传缩略图失败！");
        }

        /// <summary>
        /// 将视频格式转换为H264
        /// </summary>
        /// <param name="iSourceFileFullPath"></param>
        /// <param name="iTargetFullName"></param>
        private void FormatVideoMp4(string iSourceFileFullPath, string iTargetFullName)
        {
            if (File.Exists(iTargetFullName))
            {
                File.Delete(iTargetFullName);
            }

            // Re-encodes to H.264 video with 96 kbit/s, 44.1 kHz AAC audio at 29.97 fps in
            // yuv420p. +faststart moves the index to the front of the file, and -y overwrites the
            // target.
            string param = string.Format("-i \"{0}\" -threads 2 -vcodec libx264 -preset slow -crf 24 -acodec aac -ab 96k -ar 44100 -r 29.97 -movflags +faststart -y -pix_fmt yuv420p \"{1}\""
                    , iSourceFileFullPath
                    , iTargetFullName);

            // Reset so that the divisor comes from this run's Duration line and not from a
            // previous run.
            timeCount = 0;
            // 固定使用当前目录下的FFmpeg
            RunCommandUtils utils = new RunCommandUtils(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg", "ffmpeg.exe"),
                param, string.Empty, false);
            // 传入一个值，匹配回调的进度
            utils.Object1 = Path.GetFileName(iSourceFileFullPath);
            // Object1 carries the source file name into the progress handler through the sender.
            utils.ErrorDataReceived += sqlplus_ErrorDataReceived;
            utils.WaitExit();
        }
        private double ConvertStringtoSecond(string input)
        {
            double seconds = 0;

            try
            {
                // Splitting on ':' and '.' turns "00:01:02.45" into 0*3600 + 1*60 + 2 + 45/100 =
                // 62.45. Input that doesn't split into four numbers is logged and gives 0.
                string[] timesplit = input.Split(new char[] { ':', '.' });//解析字符串
                double hour = int.Parse(timesplit[0]) * 3600; //小时
                double minute = int.Parse(timesplit[1]) * 60; //分钟
                double second = int.Parse(timesplit[2]); //秒
                // ffmpeg prints the fraction in hundredths of a second, e.g. "00:01:02.45".
                double ms = int.Parse(timesplit[3]) / 100.0;//毫秒
                seconds = hour + minute + second + ms;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

            return seconds;
        }
        /// <summary>
        /// 从视频中获取缩略图
        /// </summary>
        /// <param name="iSourceFileFullPath"></param>
        /// <param name="iTargetFullName"></param>
        private void CreateThumbnail(string iSourceFileFullPath, string iTargetFullName)
        {
            if (File.Exists(iTargetFullName))
            {
                File.Delete(iTargetFullName);
            }

            // -ss before -i seeks the input to the one-second mark, and -vframes 1 writes that
            // single frame as an image, overwriting any existing file.
            string param = string.Format("-ss 00:00:01 -i \"{0}\" -y -f  image2 -vframes 1 \"{1}\"", iSourceFileFullPath
                , iTargetFullName);

            // 固定使用当前目录下的FFmpeg
            RunCommandUtils utils = new RunCommandUtils(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg", "ffmpeg.exe"),
                param, string.Empty, false);
            utils.WaitExit();
        }

        // Public event
        public delegate void ClosedHandler(object sender, bool isOk, AddCourseVideoModel video);
        /// <summary>
        /// Raised by OK with true and the model, and by Cancel with false and null.
        /// </summary>
        public event ClosedHandler Closed;
        public void OnClosed(bool isOk, AddCourseVideoModel video)
        {
            this.Closed?.Invoke(this, isOk, video);
        }
    }
}
