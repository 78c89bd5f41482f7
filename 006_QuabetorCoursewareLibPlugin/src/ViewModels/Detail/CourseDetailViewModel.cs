/*
 * Backs the courseware detail window. Once the window's Loaded command hands over the window, Init
 * fetches the course info, a page of course records and the first page of comments on parallel
 * background tasks. The results are then marshalled onto the window's dispatcher, where they fill
 * bindable properties and switch named placeholder elements on or off. Each user action is an
 * ICommand that builds a request model or a parameter dictionary, posts it through APIHelper with
 * JWT on a worker task, reads the reply as a bool or as deserialized JSON, and applies the outcome
 * on the UI thread, often showing a localized message box on failure. The window reference, the
 * paging fields and the observable collections are shared by these commands and the three loaders,
 * so every command assumes the Loaded command has already run. Some outcomes are broadcast through
 * the MVVM Light Messenger so other recipients can react.
 */
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.Models.Detail;
using Quabetor.CoursewareLibPlugin.Views.Common;
using Quabetor.CoursewareLibPlugin.Views.Detail;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore;
using EJiang.CustomControlLibrary;
using Growing.AuthorwareCenter;
using EJiang.SharePluginLibrary.Views.TemplateView;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf; // WPF RelayCommand: re-queries CanExecute, so the comment button enables when text is typed
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Quabetor.CoursewareLibPlugin.ViewModels.Detail
{
    /// <summary>
    /// Holds display state and the window reference together. Most commands read
    /// courseDetailWindow.CoursewareId at execution time, so changing that id, as SeeOrginalCommand
    /// does, retargets every later request made from this instance.
    /// </summary>
    public class CourseDetailViewModel : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// 起始记录号
        /// </summary>
        private int startNum = 1;

        /// <summary>
        /// 一页的记录条数
        /// </summary>
        private int onePageNum = 5;
        /// <summary>
        /// 课件详情页面
        /// </summary>
        private CourseDetailWindow courseDetailWindow;

        /// <summary>
        /// 进度条
        /// </summary>
        private EJiangSprocketProgressBar ejiangProgressBar;

        /// <summary>
        /// 封面图
        /// </summary>
        private string coverImg;
        /// <summary>
        /// 封面图
        /// </summary>
        public string CoverImg
        {
            get { return this.coverImg; }
            set
            {
                this.coverImg = value;
                // Like every notifying setter in this class, this raises PropertyChanged by a
                // literal name on each set, even when the value is unchanged; renaming the
                // property requires changing the string to match.
                RaisePropertyChanged("CoverImg");
            }
        }

        /// <summary>
        /// 课件名称
        /// </summary>
        private string coursewareName;
        /// <summary>
        /// 课件名称
        /// </summary>
        public string CoursewareName
        {
            get { return this.coursewareName; }
            set
            {
                this.coursewareName = value;
                // Besides LoadCourseDetail, EditIntroCommand rewrites this from the edited info,
                // and PublishCommand passes the current value into UCPublish.
                RaisePropertyChanged("CoursewareName");
            }
        }

        /// <summary>
        /// 创建者ID
        /// </summary>
        public string AuthorId { get; set; }

        /// <summary>
        /// 创建者名称
        /// </summary>
        private string authorName = string.Empty;
        /// <summary>
        /// 创建者名称
        /// </summary>
        public string AuthorName
        {
            get { return this.authorName; }
            set
            {
                this.authorName = value;
                RaisePropertyChanged("AuthorName");
            }
        }

        /// <summary>
        /// 创建者类型
        /// </summary>
        public int AuthorType { get; set; }

        /// <summary>
        /// 发表日期
        /// </summary>
        private DateTime addDate;
        /// <summary>
        /// 发表日期
        /// </summary>
        public DateTime AddDate
        {
            get { return this.addDate; }
            set
            {
                this.addDate = value;
                RaisePropertyChanged("AddDate");
            }
        }

        /// <summary>
        /// 年级
        /// </summary>
        private string gradeName = string.Empty;
        /// <summary>
        /// 年级
        /// </summary>
        public string GradeName
        {
            get { return this.gradeName; }
            set
            {
                this.gradeName = value;
                RaisePropertyChanged("GradeName");
            }
        }

        /// <summary>
        /// 学科
        /// </summary>
        private string subjectName = string.Empty;
        /// <summary>
        /// 学科
        /// </summary>
        public string SubjectName
        {
            get { return this.subjectName; }
            set
            {
                this.subjectName = value;
                RaisePropertyChanged("SubjectName");
            }
        }

        /// <summary>
        /// 系列
        /// </summary>
        private bool isSeries = false;
        /// <summary>
        /// 系列
        /// </summary>
        public bool IsSeries
        {
            get { return this.isSeries; }
            set
            {
                this.isSeries = value;
                RaisePropertyChanged("IsSeries");
            }
        }

        /// <summary>
        /// 系列名称
        /// </summary>
        private string seriesName;
        /// <summary>
        /// 系列名称
        /// </summary>
        public string SeriesName
        {
            get { return this.seriesName; }
            set
            {
                this.seriesName = value;
                RaisePropertyChanged("SeriesName");
            }
        }
        /// <summary>
        /// SeriesId, like AuthorId, AuthorType and OriginalId, is a plain auto-property with no
        /// change notification; within this class it is written only by LoadCourseDetail, so a
        /// binding to it would not refresh on its own.
        /// </summary>
        public string SeriesId { get; set; }

        /// <summary>
        /// 点赞数
        /// </summary>
        private int goodNum = 0;
        /// <summary>
        /// 点赞数
        /// </summary>
        public int GoodNum
        {
            get { return this.goodNum; }
            set
            {
                this.goodNum = value;
                // In this class GoodNum only goes up, by one per successful GoodCommand; the next
                // LoadCourseDetail replaces it with the server's count.
                RaisePropertyChanged("GoodNum");
            }
        }

        /// <summary>
        /// 评论数
        /// </summary>
        private int commentNum = 0;

        /// <summary>
        /// 评论数
        /// </summary>
        public int CommentNum
        {
            get { return this.commentNum; }
            set
            {
                this.commentNum = value;
                // CommentNum is kept in step locally rather than refetched: CommentCommand and a
                // type 1 ChangedComment event add one, while a type 2 event and a successful
                // comment delete subtract one. Reply posts and reply deletes leave it alone.
                RaisePropertyChanged("CommentNum");
            }
        }

        /// <summary>
        /// 使用数
        /// </summary>
        private int useNum = 0;

        /// <summary>
        /// 使用数
        /// </summary>
        public int UseNum
        {
            get { return this.useNum; }
            set
            {
                this.useNum = value;
                RaisePropertyChanged("UseNum");
            }
        }

        /// <summary>
        /// 收藏数
        /// </summary>
        private int collectionNum = 0;

        /// <summary>
        /// 收藏数
        /// </summary>
        public int CollectionNum
        {
            get { return this.collectionNum; }
            set
            {
                this.collectionNum = value;
                // CollectionNum moves by one on each successful collect or uncollect post, while
                // CollectCommand itself never writes IsCollect.
                RaisePropertyChanged("CollectionNum");
            }
        }

        /// <summary>
        /// 课件简介
        /// </summary>
        private string intro = string.Empty;

        /// <summary>
        /// 课件简介
        /// </summary>
        public string Intro
        {
            get { return this.intro; }
            set
            {
                this.intro = value;
                RaisePropertyChanged("Intro");
            }
        }

        /// <summary>
        /// 教学设计
        /// </summary>
        private string teachPlan = string.Empty;

        /// <summary>
        /// 教学设计
        /// </summary>
        public string TeachPlan
        {
            get { return this.teachPlan; }
            set
            {
                this.teachPlan = value;
                RaisePropertyChanged("TeachPlan");
            }
        }

        /// <summary>
        /// 是否点赞
        /// </summary>
        private bool isGood = false;

        /// <summary>
        /// 是否点赞
        /// </summary>
        public bool IsGood
        {
            get { return this.isGood; }
            set
            {
                this.isGood = value;
                // Becomes true after a successful like; in this class only LoadCourseDetail can
                // set it back to false, when it rebinds from the server's flag.
                RaisePropertyChanged("IsGood");
            }
        }

        /// <summary>
        /// 个人是否收藏
        /// </summary>
        private bool isCollect = false;
        /// <summary>
        /// 个人是否收藏
        /// </summary>
        public bool IsCollect
        {
            get { return this.isCollect; }
            set
            {
                this.isCollect = value;
                RaisePropertyChanged("IsCollect");
            }
        }

        /// <summary>
        /// 是否本人
        /// </summary>
        private bool isManage = false;
        /// <summary>
        /// 是否本人
        /// </summary>
        public bool IsManage
        {
            get { return this.isManage; }
            set
            {
                this.isManage = value;
                // IsManage drives Init's layout. True shows the editing placeholders for intro,
                // teaching case and teaching plan; false hides them and shows the record grid and
                // status panel unconditionally. It also gates the intro placeholder after
                // EditIntroCommand.
                RaisePropertyChanged("IsManage");
            }
        }

        /// <summary>
        /// 是否发布
        /// </summary>
        private bool isPublish = false;

        /// <summary>
        /// 是否发布
        /// </summary>
        public bool IsPublish
        {
            get { return this.isPublish; }
            set
            {
                this.isPublish = value;
                // Set true by PublishCommand and false by CancelPublishCommand, each time only
                // after the server confirms; Init shows spStatus for a manager only when this is
                // true.
                RaisePropertyChanged("IsPublish");
            }
        }

        /// <summary>
        /// 操作简介
        /// </summary>
        private string actionIntro;

        /// <summary>
        /// 操作简介
        /// </summary>
        public string ActionIntro
        {
            get { return this.actionIntro; }
            set
            {
                this.actionIntro = value;
                RaisePropertyChanged("ActionIntro");
            }
        }

        /// <summary>
        /// 是否原创
        /// </summary>
        private bool isOriginal = false;

        /// <summary>
        /// 是否原创
        /// </summary>
        public bool IsOriginal
        {
            get { return this.isOriginal; }
            set
            {
                this.isOriginal = value;
                RaisePropertyChanged("IsOriginal");
            }
        }
        /// <summary>
        /// 原创者ID
        /// </summary>
        public string OriginalId { get; set; }

        /// <summary>
        /// 是否可访问
        /// </summary>
        private bool isAccess = false;

        /// <summary>
        /// 是否可访问
        /// </summary>
        public bool IsAccess
        {
            get { return this.isAccess; }
            set
            {
                this.isAccess = value;
                RaisePropertyChanged("IsAccess");
            }
        }

        /// <summary>
        /// 是否复制
        /// </summary>
        private bool isCopy = false;

        /// <summary>
        /// 是否复制
        /// </summary>
        public bool IsCopy
        {
            get { return this.isCopy; }
            set
            {
                this.isCopy = value;
                // Turns true only after CopyCoursewareCommand succeeds; a failed copy leaves the
                // loaded value in place.
                RaisePropertyChanged("IsCopy");
            }
        }

        /// <summary>
        /// 限制类型
        /// </summary>
        private E_LimitType limitType;

        /// <summary>
        /// 限制类型
        /// </summary>
        public E_LimitType LimitType
        {
            get { return this.limitType; }
            set
            {
                this.limitType = value;
                // After a publish, PublishCommand derives this from publishType: 0 gives 公开, and
                // any other value gives 订阅可见.
                RaisePropertyChanged("LimitType");
            }
        }

        /// <summary>
        /// 教学案例视频列表
        /// </summary>
        private ObservableCollection<PubFileModel> videoList;

        /// <summary>
        /// 教学案例视频列表
        /// </summary>
        public ObservableCollection<PubFileModel> VideoList
        {
            get { return this.videoList; }
            set
            {
                this.videoList = value;
                // LoadCourseDetail creates this collection once, then clears and refills the same
                // instance on later loads, so views bound to it keep observing one object. The add
                // and delete commands edit it in place on the UI thread.
                RaisePropertyChanged("VideoList");
            }
        }


        /// <summary>
        /// 课程记录列表
        /// </summary>
        private ObservableCollection<CourseRecordListModel> courseRecordList;

        /// <summary>
        /// 课程记录列表
        /// </summary>
        public ObservableCollection<CourseRecordListModel> CourseRecordList
        {
            get { return this.courseRecordList; }
            set
            {
                this.courseRecordList = value;
                // Created on the first LoadCourseRecordList, then cleared whenever startNum is 1
                // and appended to for every later page.
                RaisePropertyChanged("CourseRecordList");
            }
        }


        /// <summary>
        /// 评论内容
        /// </summary>
        private string commentContent = string.Empty;

        /// <summary>
        /// 评论内容
        /// </summary>
        public string CommentContent
        {
            get { return this.commentContent; }
            set
            {
                this.commentContent = value;
                // CommentCommand's can-execute check reads this property, so empty or
                // whitespace-only text keeps posting disabled; a successful post resets it to
                // empty.
                RaisePropertyChanged("CommentContent");
            }
        }

        /// <summary>
        /// 回复内容
        /// </summary>
        private string replyContent = string.Empty;

        /// <summary>
        /// 回复内容
        /// </summary>
        public string ReplyContent
        {
            get { return this.replyContent; }
            set
            {
                this.replyContent = value;
                // One text shared by every reply target: ReplyCommand reads it for whichever
                // comment or reply is passed in and clears it only after a successful reply.
                RaisePropertyChanged("ReplyContent");
            }
        }

        /// <summary>
        /// 评论回复列表
        /// </summary>
        private ObservableCollection<CommentModel> commentList;

        /// <summary>
        /// 评论回复列表
        /// </summary>
        public ObservableCollection<CommentModel> CommentList
        {
            get
            {
                // Created lazily and, with no setter, never replaced; LoadCommentList clears and
                // refills this one instance, so bindings taken before the first load still see
                // later data.
                if (commentList == null)
                {
                    commentList = new ObservableCollection<CommentModel>();
                }
                return commentList;
            }
        }


        /// <summary>
        /// 下载控件
        /// </summary>
        private DownloadViewModel downloadVM;

        /// <summary>
        /// 下载控件
        /// </summary>
        public DownloadViewModel DownloadVM
        {
            get { return this.downloadVM; }
            set
            {
                this.downloadVM = value;
                // Set by LoadCourseDetail, either freshly built from the course model or restored
                // from the offline .data cache file. CacheCommand broadcasts whatever instance is
                // current, which is null until the detail has loaded.
                RaisePropertyChanged("DownloadVM");
            }
        }

        /// <summary>
        /// 是否编辑教学案例
        /// </summary>
        private bool isEditTeachCase = false;

        /// <summary>
        /// 是否编辑教学案例
        /// </summary>
        public bool IsEditTeachCase
        {
            get { return this.isEditTeachCase; }
            set
            {
                this.isEditTeachCase = value;
                // Toggled only by EditTeachCaseCommand (true) and ComplatedTeachCaseCommand
                // (false). Neither one posts anything, because adds and deletes already save each
                // video as they happen.
                RaisePropertyChanged("IsEditTeachCase");
            }
        }

        /// <summary>
        /// 是否只读
        /// </summary>
        private bool isReadOnly = true;

        /// <summary>
        /// 是否只读
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set
            {
                this.isReadOnly = value;
                // Starts true. EditTeachPlanCommand clears it, and it returns to true on cancel or
                // after a successful save. A failed save leaves it false, so the editor stays open
                // for another attempt.
                RaisePropertyChanged("IsReadOnly");
            }
        }
        #endregion

        #region 加载课件详情页面
        /// <summary>
        /// 加载课件详情页面
        /// </summary>
        public ICommand CourseDetailWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The command parameter must be the CourseDetailWindow itself, or the cast
                    // throws. Every other command dereferences courseDetailWindow, so this must
                    // run before any of them.
                    courseDetailWindow = (CourseDetailWindow)x;
                    // The progress bar is looked up by its XAML name. Init collapses it after all
                    // three loaders finish, and CopyCoursewareCommand shows and hides it around a
                    // copy.
                    ejiangProgressBar = (EJiangSprocketProgressBar)courseDetailWindow.FindName("ejiangProgressBar");
                    Init();
                });
            }
        }
        #endregion

        #region 教学案例相关
        /// <summary>
        /// 播放视频
        /// </summary>
        public ICommand PlayVideoCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter must be a PubFileModel; its FileName and FilePath are handed
                    // to the player.
                    PubFileModel model = (PubFileModel)x;
                    VideoPlayerWindow player = new VideoPlayerWindow();
                    // The handler is subscribed before ShowDialog, which blocks until the player
                    // closes; playback starts from the player's own Loaded event.
                    player.Loaded += new RoutedEventHandler((sender, e) =>
                    {
                        player.Play(model.FileName, model.FilePath);
                    });
                    // Owner ties the modal player to the detail window, which stays blocked until
                    // ShowDialog returns.
                    player.Owner = courseDetailWindow;
                    player.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 编辑教学案例
        /// </summary>
        public ICommand EditTeachCaseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsEditTeachCase = true;
                });
            }
        }

        /// <summary>
        /// 添加教学案例
        /// </summary>
        public ICommand AddTeachCaseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    UCAddTeachCase userControl = new UCAddTeachCase();
                    // The title comes from the TeachingCase application resource. Throughout this
                    // class a resource lookup with an absent key yields null, and the ToString
                    // call on it would throw.
                    ChildTemplateWindow templateWindow = new ChildTemplateWindow(userControl, Application.Current.Resources["TeachingCase"].ToString());
                    templateWindow.Owner = courseDetailWindow;
                    // Show is non-modal, so the Closed handler is attached after the window
                    // appears. The user control raises Closed with an OK flag and the filled-in
                    // video model.
                    templateWindow.Show();

                    userControl.Closed += (sender, isOk, video) =>
                    {
                        // On cancel the child window simply closes. On OK it stays open until the
                        // server confirms, so a failed add leaves the form available for another
                        // attempt.
                        if (isOk)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                // The date, adder and course id are stamped onto the control's
                                // model on the worker thread, just before it is serialized.
                                video.AddDate = DateTime.Now;
                                video.AdderId = ConfigBase.TeacherId;
                                video.CourseId = courseDetailWindow.CoursewareId;

                                // A null reply means failure. Otherwise the returned JSON is read
                                // back as the saved PubFileModel, and that server copy is what
                                // gets shown, not the local object.
                                object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCourseVideo, JsonHelper.ToJson(video));
                                PubFileModel file = null;
                                if (result != null)
                                {
                                    file = JsonHelper.ToObject<PubFileModel>(result.ToString());
                                }
                                courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (file != null)
                                    {
                                        templateWindow.Close();
                                        // The new video goes to the top of the list. bdTeachCase,
                                        // the empty-list placeholder, is collapsed whenever at
                                        // least one video remains.
                                        VideoList.Insert(0, file);
                                        if (VideoList != null && VideoList.Count > 0)
                                        {
                                            courseDetailWindow.bdTeachCase.Visibility = Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            courseDetailWindow.bdTeachCase.Visibility = Visibility.Visible;
                                        }
                                    }
                                    else
                                    {
                                        EJiangMessageBox.Show(Application.Current.Resources["AddTeachCaseFail"].ToString());
                                    }
                                }));
                            });
                        }
                        else
                        {
                            templateWindow.Close();
                        }
                    };
                });
            }
        }
        /// <summary>
        /// 删除教学案例
        /// </summary>
        public ICommand DelTeachCaseCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Nothing is sent unless the user answers Yes in the confirmation box.
                    if (EJiangMessageBox.Show(Application.Current.Resources["IsDeleteTeachCase"].ToString(), string.Empty, EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.Yes)
                    {
                        PubFileModel model = (PubFileModel)x;
                        Task.Factory.StartNew(() =>
                        {
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            // The video id travels in the parameter dictionary with a null body,
                            // the same shape every delete call in this class uses.
                            dic.Add("videoId", model.Id);
                            object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelCourseVideo, null, dic);
                            bool isSuccess = false;
                            if (result != null)
                            {
                                // As in every command here, Convert.ToBoolean interprets the reply
                                // object; a null reply stays false and is treated as failure.
                                isSuccess = Convert.ToBoolean(result);
                            }
                            courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    // Removal uses the same model instance that was passed in, so
                                    // it matches by reference. The placeholder reappears if the
                                    // list becomes empty.
                                    VideoList.Remove(model);
                                    if (VideoList != null && VideoList.Count > 0)
                                    {
                                        courseDetailWindow.bdTeachCase.Visibility = Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        courseDetailWindow.bdTeachCase.Visibility = Visibility.Visible;
                                    }
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["DeleteTeachCaseFail"].ToString());
                                }
                            }));
                        });
                    }
                });
            }
        }
        /// <summary>
        /// 完成编辑教学案例
        /// </summary>
        public ICommand ComplatedTeachCaseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsEditTeachCase = false;
                });
            }
        }
        #endregion

        #region 教学设计相关
        /// <summary>
        /// 编辑教学设计
        /// </summary>
        public ICommand EditTeachPlanCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Unlocks the rich-text editor and collapses the teaching-plan placeholder so
                    // it does not cover the editor while the user types.
                    IsReadOnly = false;
                    courseDetailWindow.bdTeachPlan.Visibility = Visibility.Collapsed;
                });
            }
        }

        /// <summary>
        /// 取消编辑教学设计
        /// </summary>
        public ICommand CancelEditTeachPlanCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsReadOnly = true;
                    // Cancel discards edits by reloading the editor from TeachPlan, the last saved
                    // RTF. The placeholder is then shown only if the restored text is blank.
                    courseDetailWindow.ejiangEditor.RtfText = TeachPlan;
                    if (string.IsNullOrWhiteSpace(courseDetailWindow.ejiangEditor.TextSelection.Text))
                    {
                        courseDetailWindow.bdTeachPlan.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        courseDetailWindow.bdTeachPlan.Visibility = Visibility.Hidden;
                    }
                });
            }
        }

        /// <summary>
        /// 完成编辑教学设计
        /// </summary>
        public ICommand ComplateEditTeachPlanCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The RTF is read here on the UI thread, before the task starts, because the
                    // editor is a WPF control bound to its dispatcher; the worker uses only the
                    // captured string.
                    string teacherPlan = courseDetailWindow.ejiangEditor.RtfText;
                    Task.Factory.StartNew(() =>
                    {

                    AddTeachPlanModel model = new AddTeachPlanModel()
                    {
                        CourseId = courseDetailWindow.CoursewareId,
                        TeachPlan = teacherPlan
                    };
                    // Posts the course id and the new RTF as JSON; success is a reply that
                    // converts to true.
                    object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.UpdateTeachPlan, JsonHelper.ToJson(model));
                        bool isSuccess = false;
                        if (result != null)
                        {
                            isSuccess = Convert.ToBoolean(result);
                        }
                        courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (isSuccess)
                            {
                                IsReadOnly = true;
                                // TeachPlan is updated only after the server accepts the text, so
                                // a later cancel restores this saved version. The placeholder
                                // check looks at the editor's current text.
                                TeachPlan = teacherPlan;
                                if (string.IsNullOrWhiteSpace(courseDetailWindow.ejiangEditor.TextSelection.Text))
                                {
                                    courseDetailWindow.bdTeachPlan.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    courseDetailWindow.bdTeachPlan.Visibility = Visibility.Hidden;
                                }
                            }
                            else
                            {
                                EJiangMessageBox.Show(Application.Current.Resources["UpdateTeachPlanFail"].ToString());
                            }
                        }));
                    });
                });
            }
        }
        #endregion

        #region 评论相关
        /// <summary>
        /// 更多评论
        /// </summary>
        public ICommand MoreCommentCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // UCComment receives the course id, the 课件 object type and the author id, and
                    // runs in its own non-modal child window.
                    UCComment userControl = new UCComment(courseDetailWindow.CoursewareId, E_Course_Type.课件, AuthorId);
                    userControl.ChangedComment += (sender, type) =>
                    {
                        // Any change reported from that window reloads the first comment page here
                        // in the background. Type 1 adds one to CommentNum, type 2 subtracts one,
                        // and other values trigger only the reload.
                        Task.Factory.StartNew(LoadCommentList);
                        if (type == 1)
                        {
                            this.CommentNum++;
                        }
                        else if (type == 2)
                        {
                            this.CommentNum--;
                        }
                    };
                    ChildTemplateWindow window = new ChildTemplateWindow(userControl, Application.Current.Resources["CourseComment"].ToString());
                    window.Owner = courseDetailWindow;
                    window.Show();
                });
            }
        }

        /// <summary>
        /// 发表评论
        /// </summary>
        public ICommand CommentCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Task.Factory.StartNew(() =>
                    {
                        AddCourseCommentModel model = new AddCourseCommentModel();
                        // Each comment gets a new GUID. IsSeries 0 and ObjectType 课件 describe the
                        // target, and ObjectSenderId carries the course author's id.
                        model.CommentId = Guid.NewGuid().ToString();
                        model.Content = commentContent;
                        model.IsSeries = 0;
                        model.ObjectId = courseDetailWindow.CoursewareId;
                        model.AdderId = ConfigBase.TeacherId;
                        model.ObjectSenderId = AuthorId;
                        model.ObjectType = E_Course_Type.课件;
                        CommentModel commentModel = null;
                        object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCommentInCourseLib, JsonHelper.ToJson(model));
                        if (result != null)
                        {
                            commentModel = JsonHelper.ToObject<CommentModel>(result.ToString());
                        }
                        courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (commentModel != null)
                            {
                                // The server's returned comment is inserted at the top, and if
                                // that pushes the list past 10 the last item is dropped, matching
                                // the 10 per page that LoadCommentList requests. Example: 10 shown
                                // plus 1 new gives 11 items, so item 11 is removed.
                                CommentList.Insert(0, commentModel);
                                if (CommentList.Count > 10)
                                {
                                    CommentList.RemoveAt(CommentList.Count - 1);
                                }
                                CommentNum++;
                                CommentContent = string.Empty;
                            }
                            else
                            {
                                EJiangMessageBox.Show(Application.Current.Resources["CommentFail"].ToString() + "！");
                            }
                        }));
                    });
                }, () =>
                {
                    return !string.IsNullOrWhiteSpace(CommentContent);
                });
            }
        }

        /// <summary>
        /// 回复评论或者评论回复
        /// </summary>
        public ICommand ReplyCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    Task.Factory.StartNew(() =>
                    {
                        // Each reply gets a new GUID and the current ReplyContent, which is read
                        // on the worker thread.
                        AddReplyModel model = new AddReplyModel();
                        model.AdderId = ConfigBase.TeacherId;
                        model.Content = this.ReplyContent;
                        model.Id = Guid.NewGuid().ToString();
                        CommentModel comment = null;
                        ReplyModel reply = null;

                        //获取回复的是评论还是回复
                        if (x is CommentModel)
                        {
                            // A CommentModel parameter replies to the comment itself, so ReplyId
                            // and ReplyUserId are left unset.
                            comment = (CommentModel)x;
                        }
                        else if (x is ReplyModel)
                        {
                            // Replying to a reply records that reply's id and sender, then finds
                            // the parent comment by scanning every loaded comment's Replys for the
                            // same id. A reply not present under any comment in CommentList yields
                            // null.
                            reply = (ReplyModel)x;
                            model.ReplyId = reply.Id;
                            model.ReplyUserId = reply.SenderId;
                            comment = CommentList.FirstOrDefault(p => p.Replys.Any(s => s.Id == reply.Id));
                        }
                        // A non-null comment is required here. The parameter must be a
                        // CommentModel, or a ReplyModel listed under a loaded comment; otherwise
                        // this throws on the worker task before anything is posted.
                        model.CommentId = comment.CommentId;
                        ReplyModel replyModel = null;

                        object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddReply, JsonHelper.ToJson(model));
                        if (result != null)
                        {
                            replyModel = JsonHelper.ToObject<ReplyModel>(result.ToString());
                        }
                        courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // On success both selections are cleared, the server's reply is
                            // inserted at the top of the parent comment's Replys, and the reply
                            // text is reset.
                            if (comment != null && replyModel != null)
                            {
                                comment.IsSelected = false;
                                if (reply != null)
                                {
                                    reply.IsSelected = false;
                                }
                                comment.Replys.Insert(0, replyModel);
                                ReplyContent = string.Empty;
                            }
                            else
                            {
                                EJiangMessageBox.Show(Application.Current.Resources["ReplyError"].ToString() + "！");
                            }
                        }));
                    });
                }, (x) =>
                {
                    return !string.IsNullOrWhiteSpace(ReplyContent);
                });
            }
        }

        /// <summary>
        /// 删除评论或回复
        /// </summary>
        public ICommand DeleteCommentCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The task is created cold so the continuation can be attached before it
                    // starts. The parameter must be a CommentModel or a ReplyModel; any other
                    // value leaves task null, and the ContinueWith call below then throws.
                    Task<bool> task = null;
                    if (x is CommentModel)
                    {
                        task = new Task<bool>(() =>
                        {
                            CommentModel model = (CommentModel)x;
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            // Comment deletes send CommentId under the parameter name id. Reply
                            // deletes send the reply's Id under the same name but call a different
                            // API method.
                            dic.Add("id", model.CommentId);
                            object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelCommentInCourseLib, null, dic);
                            bool isSuccess = false;
                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                                // Only the comment branch adjusts CommentNum. It queues that
                                // change from inside the task, before the continuation queues its
                                // reload.
                                courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (isSuccess)
                                    {
                                        CommentNum--;
                                    }
                                }));
                            }
                            return isSuccess;
                        });
                    }
                    else if (x is ReplyModel)
                    {
                        task = new Task<bool>(() =>
                        {
                            ReplyModel model = (ReplyModel)x;
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic.Add("id", model.Id);
                            object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelReplyInCourseLib, null, dic);
                            bool isSuccess = false;
                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                            }
                            return isSuccess;
                        });
                    }


                    // The continuation runs after either branch and reads its bool Result. True
                    // reloads the first comment page in the background; false shows DeleteError.
                    // Deleted items are not removed locally, because the reload rebuilds the whole
                    // list.
                    task.ContinueWith((t) =>
                    {
                        courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (t.Result)
                            {
                                Task.Factory.StartNew(LoadCommentList);
                            }
                            else
                            {
                                EJiangMessageBox.Show(Application.Current.Resources["DeleteError"].ToString() + "！");
                            }
                        }));
                    });

                    task.Start();
                });
            }
        }

        /// <summary>
        /// 选择评论或者回复
        /// </summary>
        public ICommand SelectCommentCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    //清空之前选择的评论和回复
                    if (CommentList != null && CommentList.Count > 0)
                    {
                        // Clears IsSelected on every comment and every reply first, so afterwards
                        // at most one item across all comments and replies is selected.
                        foreach (CommentModel model in CommentList)
                        {
                            model.IsSelected = false;
                            if (model.Replys.Count > 0)
                            {
                                foreach (ReplyModel replyModel in model.Replys)
                                {
                                    replyModel.IsSelected = false;
                                }
                            }
                        }

                    }
                    // A parameter of any other type only clears the selection.
                    if (x is CommentModel)
                    {
                        CommentModel comment = (CommentModel)x;
                        comment.IsSelected = true;
                    }
                    else if (x is ReplyModel)
                    {
                        ReplyModel reply = (ReplyModel)x;
                        reply.IsSelected = true;
                    }
                });
            }
        }
        #endregion
        #region 点赞
        /// <summary>
        /// 点赞
        /// </summary>
        public ICommand GoodCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Task.Factory.StartNew(() =>
                    {
                        AddCourseGoodModel model = new AddCourseGoodModel();
                        // Builds the like request the same way as a comment: a new GUID id,
                        // IsSeries 0, the course id, the current teacher, and the author as
                        // ObjectSenderId.
                        model.Id = Guid.NewGuid().ToString();
                        model.IsSeries = 0;
                        model.ObjectId = courseDetailWindow.CoursewareId;
                        model.TeacherId = ConfigBase.TeacherId;
                        model.ObjectSenderId = AuthorId;
                        model.ObjectType = E_Course_Type.课件;
                        bool isSuccess = false;

                        object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCourseGood, JsonHelper.ToJson(model));
                        if (result != null)
                        {
                            isSuccess = Convert.ToBoolean(result);
                        }

                        courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (isSuccess)
                            {
                                // Only success changes state: IsGood becomes true and GoodNum
                                // rises by one. A failed post is silent, with no message box, and
                                // nothing in this class undoes a like.
                                IsGood = true;
                                GoodNum++;
                            }
                        }));
                    });
                });
            }
        }
        #endregion

        #region 收藏
        /// <summary>
        /// 收藏
        /// </summary>
        public ICommand CollectCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    #region 判断是收藏还是取消收藏
                    // Branches on IsCollect as it stands when the command runs. True posts
                    // AddCourseCollect with a JSON body; false posts DelCourseCollect with
                    // objectId and teacherId parameters.
                    Task task = null;
                    if (IsCollect)
                    {
                        task = new Task(() =>
                        {
                            AddCourseCollectModel model = new AddCourseCollectModel()
                            {
                                CourseId = courseDetailWindow.CoursewareId,
                                ObjectType = E_Course_Type.课件,
                                Teacherid = ConfigBase.TeacherId
                            };
                            bool isSuccess = false;

                            object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCourseCollect, JsonHelper.ToJson(model));
                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                            }

                            courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    CollectionNum++;
                                    // Success adjusts CollectionNum and broadcasts the matching
                                    // E_MessageType through Messenger.Default so registered
                                    // recipients can respond; failure is silent.
                                    Messenger.Default.Send(E_MessageType.收藏课件);
                                }
                            }));
                        });

                    }
                    else
                    {
                        task = new Task(() =>
                        {
                            bool isSuccess = false;
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic.Add("objectId", courseDetailWindow.CoursewareId);
                            dic.Add("teacherId", ConfigBase.TeacherId);

                            object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelCourseCollect, null, dic);
                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                            }

                            courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    CollectionNum--;
                                    Messenger.Default.Send(E_MessageType.取消收藏课件);
                                }
                            }));
                        });
                    }
                    #endregion

                    // The chosen branch's task stays cold until this Start call.
                    task.Start();
                });
            }
        }
        #endregion

        #region 课程记录列表
        /// <summary>
        /// 展开更多
        /// </summary>
        public ICommand ExpandMoreCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The expand button's content doubles as its state. When it shows the TakeUp
                    // text, the list collapses back to the first page; when it shows ExpandMore,
                    // the next page is requested.
                    if (courseDetailWindow.btnExpand.Content.Equals(Application.Current.Resources["TakeUp"]))
                    {
                        courseDetailWindow.btnExpand.Content = Application.Current.Resources["ExpandMore"].ToString();
                        // Resetting to 1 makes LoadCourseRecordList clear the list and load only
                        // the first page again.
                        startNum = 1;
                    }
                    else if (courseDetailWindow.btnExpand.Content.Equals(Application.Current.Resources["ExpandMore"]))
                    {
                        // Advances by one page. With onePageNum 5, startNum goes 1, 6, 11, and
                        // each request sends that value with endNum = startNum + 5, for example 6
                        // and 11.
                        startNum += onePageNum;
                    }
                    // The loader appends on the UI thread; an empty later page switches the button
                    // to TakeUp or shows NoMore.
                    Task.Factory.StartNew(LoadCourseRecordList);
                });
            }
        }

        /// <summary>
        /// 打开用户的个人主页
        /// </summary>
        public ICommand OpenPageInfoCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The parameter type picks whose page opens. A CommentModel gives its
                    // SenderId, a string is used as the id, and this view model gives AuthorId
                    // with AuthorType; anything else opens with an empty id and type 0.
                    string id = string.Empty;
                    int type = 0;

                    if (x is CommentModel)
                    {
                        CommentModel comment = (CommentModel)x;
                        id = comment.SenderId;
                    }else if(x is string)
                    {
                        id = x.ToString();
                    }
                    else if(x is CourseDetailViewModel)
                    {
                        id = AuthorId;
                        type = AuthorType;
                    }

                    // The page window is non-modal and owned by the detail window.
                    PersonalHomeWindow window = new PersonalHomeWindow(id, type);
                    window.Owner = courseDetailWindow;
                    window.Show();
                });
            }
        }
        #endregion

        #region 开始课程
        public ICommand StartCourseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Hands the course id and the window to ConfigBase.StartAuthorware;
                    // EditCoursewareCommand makes the same call with 0 instead of 1 as the first
                    // argument.
                    ConfigBase.StartAuthorware(1, courseDetailWindow.CoursewareId, courseDetailWindow, null);

                });
            }
        }
        #endregion

        #region 缓存课件
        /// <summary>
        /// 缓存课件
        /// </summary>
        public ICommand CacheCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Sends the current DownloadViewModel instance itself as the message, so
                    // recipients registered for that type receive it; this command does no
                    // download work of its own.
                    Messenger.Default.Send(DownloadVM);
                });
            }
        }
        #endregion

        #region 复制课件
        public ICommand CopyCoursewareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The progress bar is shown and the copy button disabled before posting, which
                    // blocks a second click while the request is in flight. Both are restored on
                    // the UI thread whatever the outcome.
                    ejiangProgressBar.Visibility = Visibility.Visible;
                    courseDetailWindow.btnCopy.IsEnabled = false;
                    Task.Factory.StartNew(() =>
                     {

                         AddCourseCopyModel model = new AddCourseCopyModel()
                         {
                             CourseId = courseDetailWindow.CoursewareId,
                             TeacherId = ConfigBase.TeacherId
                         };
                         object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCourseCopy, JsonHelper.ToJson(model));
                         bool isSuccess = false;
                         if (result != null)
                         {
                             isSuccess = Convert.ToBoolean(result);
                         }
                         courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                         {
                             ejiangProgressBar.Visibility = Visibility.Hidden;
                             courseDetailWindow.btnCopy.IsEnabled = true;
                             if (isSuccess)
                             {
                                 // Only success sets IsCopy; failure shows no message.
                                 IsCopy = true;
                             }
                         }));
                     });
                });
            }
        }
        #endregion

        #region 记录详细
        public ICommand OpenRecordDetailCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The parameter must be a CourseRecordListModel; its RecordId opens the record
                    // dialog.
                    CourseRecordListModel recordModel = (CourseRecordListModel)x;
                    RecordDetailWindow recordDetail = new RecordDetailWindow(recordModel.RecordId);
                    // While the dialog is open, share changes made inside it are mirrored into
                    // this row's IsShare as 1 or 0 and forwarded to the window, the same updates
                    // that ShareCommand makes.
                    recordDetail.ChangedShareStatus += (sender, e) =>
                    {
                        recordModel.IsShare = e ? 1 : 0;
                        courseDetailWindow.OnChangedShareStatus(e);
                    };
                    recordDetail.Owner = courseDetailWindow;
                    // ShowDialog blocks. A true result reloads the records from the first page;
                    // any other result keeps the current list.
                    bool? isOk = recordDetail.ShowDialog();
                    if (isOk.Value)
                    {
                        startNum = 1;
                        Task.Factory.StartNew(LoadCourseRecordList);
                    }
                });
            }
        }
        #endregion

        #region 记录分享相关
        /// <summary>
        /// 记录对记录分享状态进行修改
        /// </summary>
        public ICommand ShareCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // IsShare 0 posts AddCourseRecordShare immediately, without confirmation. Any
                    // other value first asks IsCancelShare and, on Yes, posts
                    // DelCourseRecordShare.
                    CourseRecordListModel recordModel = (CourseRecordListModel)x;
                    //进行分享
                    if (recordModel.IsShare == 0)
                    {
                        Task.Factory.StartNew(() =>
                        {

                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            // Both directions send only the record id, as a parameter with a null
                            // body.
                            dic.Add("recordId", recordModel.RecordId);

                            object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCourseRecordShare, null, dic);
                            bool isSuccess = false;
                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                            }

                            courseDetailWindow.lsCourseRecord.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    // On success the row's flag flips and the window is notified.
                                    // Unlike most commands in this class, both success and failure
                                    // show a message.
                                    recordModel.IsShare = 1;
                                    courseDetailWindow.OnChangedShareStatus(true);
                                    EJiangMessageBox.Show(Application.Current.Resources["ShareSuccess"].ToString());
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["ShareFail"].ToString());
                                }
                            }));
                        });
                    }
                    else
                    {
                        if (EJiangMessageBox.Show(Application.Current.Resources["IsCancelShare"].ToString(), string.Empty, EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.Yes)
                        {
                            Task.Factory.StartNew(() =>
                             {

                                 Dictionary<string, string> dic = new Dictionary<string, string>();
                                 dic.Add("recordId", recordModel.RecordId);
                                 object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelCourseRecordShare, null, dic);
                                 bool isSuccess = false;
                                 if (result != null)
                                 {
                                     isSuccess = Convert.ToBoolean(result);
                                 }

                                 courseDetailWindow.lsCourseRecord.Dispatcher.BeginInvoke(new Action(() =>
                                 {
                                     if (isSuccess)
                                     {
                                         recordModel.IsShare = 0;
                                         courseDetailWindow.OnChangedShareStatus(false);
                                         EJiangMessageBox.Show(Application.Current.Resources["CancelShareSuccess"].ToString());
                                     }
                                     else
                                     {
                                         EJiangMessageBox.Show(Application.Current.Resources["CancelShareFail"].ToString());
                                     }
                                 }));
                             });
                        }
                    }
                });
            }
        }
        #endregion

        #region 安排课程表
        public ICommand ArrangeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The course-table control supplies selectedDate when it closes with OK.
                    UCArrangeCourseTable arrangeCourseTable = new UCArrangeCourseTable();
                    ChildTemplateWindow templateWindow = new ChildTemplateWindow(arrangeCourseTable, Application.Current.Resources["AddCourseTable"].ToString());
                    templateWindow.Owner = courseDetailWindow;
                    templateWindow.Show();
                    arrangeCourseTable.Closed += (sender, isOk, selectedDate) =>
                    {
                        if (isOk)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                // The arrangement uses a new GUID, the chosen date, the class id
                                // from ConfigBase.CurrentClass, this course and the teacher.
                                // CurrentClass must be set, or this throws on the worker task.
                                AddCourseArrangeModel model = new AddCourseArrangeModel()
                                {
                                    ArrangeDate = selectedDate,
                                    ArrangeId = Guid.NewGuid().ToString(),
                                    ClassId = ConfigBase.CurrentClass.ClassId,
                                    CourseId = courseDetailWindow.CoursewareId,
                                    TeacherId = ConfigBase.TeacherId
                                };
                                object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCourseArrange, JsonHelper.ToJson(model));
                                bool isSuccess = false;
                                if (result != null)
                                {
                                    isSuccess = Convert.ToBoolean(result);
                                }
                                courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (isSuccess)
                                    {
                                        // The child window closes only after success, and the
                                        // detail window is then notified through
                                        // OnArrangeCourseTable. On failure the child window stays
                                        // open and an error message is shown.
                                        EJiangMessageBox.Show(Application.Current.Resources["CourseTableSuccess"].ToString());
                                        templateWindow.Close();
                                        courseDetailWindow.OnArrangeCourseTable();
                                    }
                                    else
                                    {
                                        EJiangMessageBox.Show(Application.Current.Resources["CourseTableError"].ToString());
                                    }
                                }));
                            });
                        }
                        else
                        {
                            templateWindow.Close();
                        }
                    };
                });
            }
        }

        #endregion

        #region 删除课件
        /// <summary>
        /// 删除整个课件
        /// </summary>
        public ICommand DeleteCoursewareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Deletion proceeds only after the user answers Yes.
                    if (EJiangMessageBox.Show(Application.Current.Resources["IsDeleteCourseware"].ToString(), string.Empty, EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.Yes)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            dic.Add("courseId", courseDetailWindow.CoursewareId);
                            object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelCourse, null, dic);
                            bool isSuccess = false;
                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                            }
                            courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    // Success broadcasts 删除课件, sets the window's IsChanged and
                                    // closes the window; this view model's state is left as it
                                    // was.
                                    Messenger.Default.Send(E_MessageType.删除课件);
                                    courseDetailWindow.IsChanged = true;
                                    courseDetailWindow.Close();
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["DeleteCourseFail"].ToString());
                                }
                            }));
                        });
                    }
                });
            }
        }
        #endregion

        #region 查看原创
        public ICommand SeeOrginalCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // With a non-empty OriginalId, the same window and view model are pointed at
                    // the original courseware, and everything reloads through Init, which also
                    // replaces the shared cancellation source.
                    if (!string.IsNullOrEmpty(OriginalId))
                    {
                        courseDetailWindow.CoursewareId = OriginalId;
                        Init();
                    }
                });
            }
        }
        #endregion

        #region 编辑课件
        /// <summary>
        /// 编辑课件
        /// </summary>
        public ICommand EditCoursewareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ConfigBase.StartAuthorware(0, courseDetailWindow.CoursewareId, courseDetailWindow, null);
                });
            }
        }
        #endregion

        #region 发布相关
        /// <summary>
        /// 发布课件
        /// </summary>
        public ICommand PublishCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // UCPublish is seeded with the current name. When it closes it reports an OK
                    // flag, a publishType and an issueId.
                    UCPublish userControl = new UCPublish(this.CoursewareName);
                    ChildTemplateWindow templateWindow = new ChildTemplateWindow(userControl, Application.Current.Resources["Issuance"].ToString());
                    templateWindow.Owner = courseDetailWindow;
                    templateWindow.Show();
                    userControl.Closed += (sender, isOk, publishType, issueId) =>
                    {
                        if (isOk)
                        {
                            // publishType 2 sends the issueId and uses the current class's
                            // SchoolId as the publisher; every other type sends an empty IssueId
                            // and the teacher's id. Example: type 2 gives IssueId = issueId and
                            // PublisherId = SchoolId.
                            AddPublishModel model = new AddPublishModel()
                            {
                                CourseId = courseDetailWindow.CoursewareId,
                                IssueId = publishType == 2 ? issueId : string.Empty,
                                PublishDate = DateTime.Now,
                                PublisherId = publishType == 2 ? ConfigBase.CurrentClass.SchoolId : ConfigBase.TeacherId,
                                PublishType = publishType
                            };

                            // This post runs directly inside the Closed handler, without
                            // Task.Factory.StartNew, so it completes on the thread that raised
                            // Closed before the result is queued to the dispatcher.
                            object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.AddCoursePublish, JsonHelper.ToJson(model));
                            bool isSuccess = false;

                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                            }

                            courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    // On success the dialog closes, IsPublish becomes true,
                                    // LimitType is derived from publishType, the status panel
                                    // appears, and the window is told the new state and type.
                                    templateWindow.Close();
                                    IsPublish = true;
                                    LimitType = publishType == 0 ? E_LimitType.公开 : E_LimitType.订阅可见;
                                    courseDetailWindow.spStatus.Visibility = Visibility.Visible;
                                    if (LimitType == E_LimitType.公开)
                                    {
                                        // 解锁图在主题库 EJiang.ThemeLibrary 中，本仓库没有，从略；txtStatus 显示 LimitType。
                                    }
                                    courseDetailWindow.OnChangedPublishStatus(true, publishType);
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["PublishFail"].ToString());
                                }
                            }));
                        }
                        else
                        {
                            templateWindow.Close();
                        }
                    };
                });
            }
        }

        /// <summary>
        /// 取消发布课件
        /// </summary>
        public ICommand CancelPublishCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Nothing is posted unless the user confirms with Yes.
                    if (EJiangMessageBox.Show(Application.Current.Resources["IsCancelPublish"].ToString(), string.Empty, EJiangMessageBoxButton.YesNo, EJiangMessageBoxImage.Question) == EJiangMessageBoxResult.Yes)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            Dictionary<string, string> dic = new Dictionary<string, string>();
                            // Only the course id is sent, as a parameter with a null body.
                            dic.Add("courseId", courseDetailWindow.CoursewareId);

                            object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.DelCoursePublish, null, dic);
                            bool isSuccess = false;

                            if (result != null)
                            {
                                isSuccess = Convert.ToBoolean(result);
                            }

                            courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (isSuccess)
                                {
                                    // Success reverses PublishCommand's view changes: IsPublish
                                    // becomes false, the status panel collapses, and the window is
                                    // notified with false and type 0. LimitType keeps its last
                                    // value.
                                    IsPublish = false;
                                    courseDetailWindow.spStatus.Visibility = Visibility.Collapsed;
                                    courseDetailWindow.OnChangedPublishStatus(false, 0);
                                }
                                else
                                {
                                    EJiangMessageBox.Show(Application.Current.Resources["CancelPublishFail"].ToString());
                                }
                            }));
                        });
                    }
                });
            }
        }
        #endregion

        #region 课件基本信息相关
        /// <summary>
        /// 编辑基本信息
        /// </summary>
        public ICommand EditIntroCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // UCCoursewareInfo receives the course id. On close it returns an OK flag, the
                    // edited info object, and the grade and subject names to display.
                    UCCoursewareInfo userControl = new UCCoursewareInfo(courseDetailWindow.CoursewareId);
                    ChildTemplateWindow templateWindow = new ChildTemplateWindow(userControl, Application.Current.Resources["EditBasicInfo"].ToString());
                    templateWindow.Owner = courseDetailWindow;
                    templateWindow.Show();

                    userControl.Closed += (sender, isOk, courseInfo, gradeName, subjectName) =>
                    {
                        if (isOk)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                // The control's info object is posted unchanged as JSON.
                                object result = APIHelper.PostWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.UpdateCourseBasicInfo, JsonHelper.ToJson(courseInfo));
                                bool isSuccess = false;
                                if (result != null)
                                {
                                    isSuccess = Convert.ToBoolean(result);
                                }
                                courseDetailWindow.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (isSuccess)
                                    {
                                        templateWindow.Close();
                                        // IsChanged is set on the window, as
                                        // DeleteCoursewareCommand also does. The local fields are
                                        // then rebound from the values that were posted rather
                                        // than fetched again.
                                        courseDetailWindow.IsChanged = true;
                                        #region 绑定最新的数据
                                        {
                                            CoursewareName = courseInfo.CourseName;
                                            Intro = courseInfo.Intro;
                                            GradeName = gradeName;
                                            SubjectName = subjectName;
                                            // The intro placeholder shows only when the viewer
                                            // manages the course and the new intro is blank; in
                                            // every other case it is hidden.
                                            if (IsManage && string.IsNullOrWhiteSpace(Intro))
                                            {
                                                courseDetailWindow.bdIntro.Visibility = Visibility.Visible;
                                            }
                                            else
                                            {
                                                courseDetailWindow.bdIntro.Visibility = Visibility.Hidden;
                                            }
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        EJiangMessageBox.Show(Application.Current.Resources["EditBasicInfoFail"].ToString());
                                    }
                                }));
                            });
                        }
                        else
                        {
                            templateWindow.Close();
                        }
                    };
                });
            }
        }
        #endregion



        #region 加载课件详细信息
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Replaces the shared token source in ConfigBase before starting, so the new loads
            // begin uncancelled. The list loaders check ConfigBase.CancellationToken while adding
            // items and stop once it reports cancellation.
            ConfigBase.ResetCancellationTokenSource();
            // Every task started through this factory carries the token, so a cancellation
            // requested before a task begins keeps that task from running.
            TaskFactory taskFactory = new TaskFactory(ConfigBase.CancellationToken.Token);
            // taskOne is the continuation, not LoadCourseDetail itself. LoadCourseDetail binds
            // with a synchronous Dispatcher.Invoke, so when this continuation runs, IsManage,
            // Intro, VideoList and the editor text are already set. If the detail request failed,
            // they keep their earlier values.
            Task taskOne = taskFactory.StartNew(LoadCourseDetail).ContinueWith((t) =>
            {

                courseDetailWindow.Dispatcher.Invoke(new Action(() =>
                {
                    if (IsManage)
                    {
                        // The record list loads in parallel and may still be empty at this point.
                        // LoadCourseRecordList applies the same gridRightTop and btnExpand rules
                        // when it finishes, so either order ends with them visible when records
                        // exist.
                        if (CourseRecordList != null && CourseRecordList.Count > 0)
                        {
                            courseDetailWindow.gridRightTop.Visibility = Visibility.Visible;
                        }

                        // For a manager, a blank intro shows the bdIntro placeholder; otherwise
                        // the placeholder is hidden.
                        if (string.IsNullOrWhiteSpace(Intro))
                        {
                            courseDetailWindow.bdIntro.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            courseDetailWindow.bdIntro.Visibility = Visibility.Hidden;
                        }

                        if (VideoList != null && VideoList.Count > 0)
                        {
                            courseDetailWindow.bdTeachCase.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            courseDetailWindow.bdTeachCase.Visibility = Visibility.Visible;
                        }

                        // The teaching-plan placeholder depends on the editor's text, which
                        // LoadCourseDetail has just filled from the TeachPlan RTF.
                        if (string.IsNullOrWhiteSpace(courseDetailWindow.ejiangEditor.TextSelection.Text))
                        {
                            courseDetailWindow.bdTeachPlan.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            courseDetailWindow.bdTeachPlan.Visibility = Visibility.Hidden;
                        }
                        if (IsPublish)
                        {
                            courseDetailWindow.spStatus.Visibility = Visibility.Visible;
                            if (LimitType == E_LimitType.公开)
                            {
                                // 解锁图在主题库 EJiang.ThemeLibrary 中，本仓库没有，从略；txtStatus 显示 LimitType。
                            }
                        }
                    }
                    else
                    {
                        // Non-managers never get the editing placeholders; the record grid and the
                        // status panel are shown unconditionally.
                        courseDetailWindow.bdIntro.Visibility = Visibility.Hidden;
                        courseDetailWindow.bdTeachCase.Visibility = Visibility.Collapsed;
                        courseDetailWindow.gridRightTop.Visibility = Visibility.Visible;
                        courseDetailWindow.spStatus.Visibility = Visibility.Visible;
                        if (LimitType == E_LimitType.公开 || LimitType == E_LimitType.订阅可见 && IsAccess)
                        {
                            // 解锁图在主题库 EJiang.ThemeLibrary 中，本仓库没有，从略；txtStatus 显示 LimitType。
                        }
                        // For non-managers, a blank intro is replaced with the NoIntro resource
                        // text, so Intro then holds display text rather than the server value.
                        if (string.IsNullOrWhiteSpace(Intro))
                        {
                            Intro = Application.Current.Resources["NoIntro"].ToString();
                        }
                    }
                    //进行展开更多的隐藏和添加操作
                    {
                        // The expand button appears only when more than five records are loaded,
                        // five being onePageNum.
                        if (CourseRecordList != null && CourseRecordList.Count > 5)
                        {
                            courseDetailWindow.btnExpand.Visibility = Visibility.Visible;
                        }
                    }
                }));
            });


            // Records and comments load alongside the detail, because they need only CoursewareId
            // and the teacher id, not the detail result.
            Task taskTwo = taskFactory.StartNew(LoadCourseRecordList);
            Task taskThree = taskFactory.StartNew(LoadCommentList);

            // The progress bar collapses once all three tasks have finished, whether they
            // succeeded or faulted. Because taskOne is the continuation, this also waits for the
            // layout pass above.
            taskFactory.ContinueWhenAll(new Task[] { taskOne, taskTwo, taskThree }, (t) =>
            {
                courseDetailWindow.Dispatcher.Invoke(new Action(() =>
                   {
                       ejiangProgressBar.Visibility = Visibility.Collapsed;
                   }));
            });
        }

        /// <summary>
        /// 加载课件详细信息
        /// </summary>
        private void LoadCourseDetail()
        {
            // Requests the course info for this course and teacher. The reply is CourseInfoModel
            // JSON, and a null reply leaves every bound property untouched.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("teacherId", ConfigBase.TeacherId);
            dic.Add("courseId", courseDetailWindow.CoursewareId);
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCourseInfo, dic);

            CourseInfoModel model = null;
            if (result != null)
            {
                model = JsonHelper.ToObject<CourseInfoModel>(result.ToString());
            }

            // Invoke blocks the worker until binding finishes, which Init's continuation relies
            // on. Background priority lets pending input and rendering run first.
            courseDetailWindow.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
               {
                   if (model != null)
                   {
                       #region 下载记录
                       // Download state is kept per course in a file named from the course id plus
                       // .data under the offline courseware directory. A null or empty read starts
                       // a new DownloadViewModel from the model; otherwise the saved JSON is
                       // restored.
                       string data = DataCache.ReadCacheData(Path.Combine(ConfigBase.OfflineCoursewareDirectory, model.Id + ".data"));
                       if (string.IsNullOrEmpty(data))
                       {
                           DownloadVM = new DownloadViewModel(model);
                       }
                       else
                       {
                           DownloadVM = JsonHelper.ToObject<DownloadViewModel>(data);
                       }
                       #endregion

                       #region 绑定数据
                       this.CoverImg = model.CoverImg;
                       this.CoursewareName = model.CoursewareName;
                       // model.Author must be non-null. The author fields feed comment and like
                       // requests and the personal-page command.
                       this.AuthorId = model.Author.AuthorId;
                       this.AuthorName = model.Author.AuthorName;
                       this.AuthorType = model.Author.AuthorType;
                       this.AddDate = model.AddDate;
                       this.GradeName = model.GradeName;
                       this.SubjectName = model.SubjectName;
                       // The server's integer flags become booleans by comparison with 1, so any
                       // other value, including 0, reads as false.
                       this.IsSeries = model.IsSeries == 1;
                       this.SeriesName = model.SeriesName;
                       this.SeriesId = model.SeriesId;
                       this.GoodNum = model.GoodNum;
                       this.ActionIntro = model.ActionIntro;
                       this.CollectionNum = model.CollectionNum;
                       this.UseNum = model.UseNum;
                       this.CommentNum = model.CommentNum;
                       this.Intro = model.Intro;
                       this.TeachPlan = model.TeachPlan;
                       this.IsGood = model.IsGood == 1;
                       this.IsCollect = model.IsCollect == 1;
                       this.IsManage = model.IsManage == 1;
                       this.IsOriginal = model.IsOriginal == 1;
                       this.IsPublish = model.IsPublish == 1;
                       this.OriginalId = model.OriginalId;
                       this.IsAccess = model.IsAccess == 1;
                       this.IsCopy = model.IsCopy == 1;
                       this.LimitType = model.LimitType;

                       // The editor is loaded directly with the RTF, and TeachPlan holds the same
                       // text so that cancel can restore it.
                       courseDetailWindow.ejiangEditor.RtfText = model.TeachPlan;

                       if (VideoList == null)
                       {
                           VideoList = new ObservableCollection<PubFileModel>();
                       }
                       else
                       {
                           VideoList.Clear();
                       }
                       // btnEditTeachCase appears only when at least one video came back; with
                       // none it is collapsed.
                       if (model.VideoList != null && model.VideoList.Count > 0)
                       {
                           courseDetailWindow.btnEditTeachCase.Visibility = Visibility.Visible;
                           foreach (PubFileModel pub in model.VideoList)
                           {
                               VideoList.Add(pub);
                           }
                       }
                       else
                       {
                           courseDetailWindow.btnEditTeachCase.Visibility = Visibility.Collapsed;
                       }
                       #endregion
                   }
               }));
        }

        /// <summary>
        /// 加载课程记录列表
        /// </summary>
        private void LoadCourseRecordList()
        {
            // The request window is startNum and endNum = startNum + onePageNum. With the defaults
            // that is 1 and 6; after one expand it is 6 and 11.
            int endNum = startNum + onePageNum;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("courseId", courseDetailWindow.CoursewareId);
            dic.Add("teacherId", ConfigBase.TeacherId);
            dic.Add("startNum", startNum.ToString());
            dic.Add("endNum", endNum.ToString());

            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCourseRecordListInCourseLib, dic);

            List<CourseRecordListModel> modelList = null;
            if (result != null)
            {
                modelList = JsonHelper.ToObject<List<CourseRecordListModel>>(result.ToString());
            }
            // Results are applied through BeginInvoke, so this method returns before the list
            // changes. startNum is read again inside, at the moment the UI thread applies the
            // results.
            courseDetailWindow.lsCourseRecord.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // There are three cases: first use creates the collection, startNum 1 clears it
                // for a fresh first page, and a later page keeps the existing rows.
                if (CourseRecordList == null)
                {
                    CourseRecordList = new ObservableCollection<CourseRecordListModel>();
                }
                else if (startNum == 1)
                {
                    CourseRecordList.Clear();
                }
                else
                {
                    // An empty later page ends expansion. With more than five rows shown, the
                    // button text becomes TakeUp so the next click collapses the list; otherwise
                    // the NoMore message appears.
                    if (modelList == null || modelList.Count == 0)
                    {
                        if (CourseRecordList.Count > 5)
                        {
                            courseDetailWindow.btnExpand.Content = Application.Current.Resources["TakeUp"].ToString();
                        }
                        else
                        {
                            EJiangMessageBox.Show(Application.Current.Resources["NoMore"].ToString());
                        }
                    }
                }
                if (modelList != null)
                {
                    foreach (CourseRecordListModel model in modelList)
                    {
                        // Rows stop being added once the shared token reports cancellation, which
                        // leaves a partial page.
                        if (!ConfigBase.CancellationToken.IsCancellationRequested)
                        {
                            CourseRecordList.Add(model);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                // These statements only ever set Visible; nothing in this method hides the grid or
                // the button when the list is short.
                if (CourseRecordList.Count > 0)
                {
                    courseDetailWindow.gridRightTop.Visibility = Visibility.Visible;
                }
                if (CourseRecordList.Count > 5)
                {
                    courseDetailWindow.btnExpand.Visibility = Visibility.Visible;
                }
            }));
        }

        /// <summary>
        /// 加载评论区列表
        /// </summary>
        private void LoadCommentList()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("id", courseDetailWindow.CoursewareId);
            dic.Add("teacherId", ConfigBase.TeacherId);
            // Always asks for the first page, with an empty lastId and a page size of 10, the same
            // size CommentCommand trims the list to.
            dic.Add("lastId", string.Empty);
            dic.Add("onePageNum", "10");
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCommentListInCourseLib, dic);

            List<CommentModel> list = null;

            if (result != null)
            {
                list = JsonHelper.ToObject<List<CommentModel>>(result.ToString());
            }

            // A synchronous Invoke at Background priority. The whole list is cleared and rebuilt,
            // so IsSelected flags on the old models are discarded along with them.
            courseDetailWindow.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
               {
                   CommentList.Clear();
                   if (list != null)
                   {
                       foreach (CommentModel model in list)
                       {
                           // Comments stop being added once cancellation is requested, which
                           // leaves the list partly filled.
                           if (!ConfigBase.CancellationToken.IsCancellationRequested)
                           {
                               // Each comment's ReplyList from the JSON is copied into its Replys
                               // collection, the one that ReplyCommand, SelectCommentCommand and
                               // the reply lookup search and modify.
                               if (model.ReplyList != null && model.ReplyList.Count > 0)
                               {
                                   foreach (ReplyModel replyModel in model.ReplyList)
                                   {
                                       model.Replys.Add(replyModel);
                                   }
                               }
                               CommentList.Add(model);
                           }
                           else
                           {
                               break;
                           }
                       }
                   }
               }));
        }
        #endregion
    }
}
