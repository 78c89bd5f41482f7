/*
 * Backs a form for editing a courseware's basic info: name, grade, subject, intro and up to three
 * tags. The loaded command stores the UCCoursewareInfo control, hooks the tag text box and calls
 * Init. Init fetches the grade, subject and recommended-tag lists on one worker task and then
 * loads the saved course info, so the saved grade and subject ids can be matched against lists
 * that are already filled. Typing a tag queries similar tags into a popup, and Enter or picking a
 * suggestion goes through AddTag. OK writes the edits into the loaded model and passes it to the
 * control's OnClosed; Cancel passes false with no model.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.CoursewareLibPlugin.Models.Detail;
using Quabetor.CoursewareLibPlugin.Views.Detail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quabetor.CoursewareLibPlugin.ViewModels.Detail
{
    /// <summary>
    /// “课件信息”视图模型
    /// </summary>
    public class UCCoursewareInfoViewModel : ViewModelBase
    {
        #region 私有字段

        /// <summary>
        /// 课件信息界面
        /// </summary>
        private UCCoursewareInfo ucCoursewareInfo;

        /// <summary>
        /// 课件信息
        /// </summary>
        private AddCourseBasicInfoModel courseInfo;

        /// <summary>
        /// 年级
        /// </summary>
        private DicModel grade = null;

        /// <summary>
        /// 学科
        /// </summary>
        private DicModel subject = null;

        #endregion

        #region 公开属性

        /// <summary>
        /// 课件名称
        /// </summary>
        private string coursewareName;

        /// <summary>
        /// 课件名称
        /// </summary>
        public string CoursewareName
        {
            get { return coursewareName; }
            set
            {
                coursewareName = value;
                RaisePropertyChanged("CoursewareName");
            }
        }

        /// <summary>
        /// 选中的年级
        /// </summary>
        public DicModel SelectedGrade
        {
            get { return grade; }
            set
            {
                grade = value;
                RaisePropertyChanged("SelectedGrade");
            }
        }

        /// <summary>
        /// 选中的学科
        /// </summary>
        public DicModel SelectedSubject
        {
            get { return subject; }
            set
            {
                subject = value;
                RaisePropertyChanged("SelectedSubject");
            }
        }

        /// <summary>
        /// 年级列表
        /// </summary>
        private List<DicModel> gradeList;

        /// <summary>
        /// 年级列表
        /// </summary>
        public List<DicModel> GradeList
        {
            get { return gradeList; }
            set
            {
                gradeList = value;
                RaisePropertyChanged("GradeList");
            }
        }

        /// <summary>
        /// 学科列表
        /// </summary>
        private List<DicModel> subjectList;

        /// <summary>
        /// 学科列表
        /// </summary>
        public List<DicModel> SubjectList
        {
            get { return subjectList; }
            set
            {
                subjectList = value;
                RaisePropertyChanged("SubjectList");
            }
        }

        /// <summary>
        /// 简介
        /// </summary>
        private string intro;

        /// <summary>
        /// 简介
        /// </summary>
        public string Intro
        {
            get { return intro; }
            set
            {
                intro = value;
                RaisePropertyChanged("Intro");
            }
        }

        /// <summary>
        /// 输入的标签
        /// </summary>
        private string inputTag;

        /// <summary>
        /// 输入的标签
        /// </summary>
        public string InputTag
        {
            get
            {
                return inputTag;
            }
            set
            {
                inputTag = value;
                RaisePropertyChanged("InputTag");
                // Each non-blank change starts its own similar-tag request on a worker. A blank
                // value closes the popup through the control, so it must not be set blank before
                // the loaded command has stored the control.
                if (!string.IsNullOrWhiteSpace(inputTag))
                {
                    // Requests from quick typing can finish in any order. Each one clears and
                    // refills SimilarTagList, so the last to finish decides what is shown.
                    Task.Factory.StartNew(LoadSimilarTagList);
                }
                else
                {
                    ucCoursewareInfo.popup.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// 推荐标签列表
        /// </summary>
        private List<DicModel> recommandTagList;

        /// <summary>
        /// 推荐标签列表
        /// </summary>
        public List<DicModel> RecommandTagList
        {
            get { return recommandTagList; }
            set
            {
                recommandTagList = value;
                RaisePropertyChanged("RecommandTagList");
            }
        }

        /// <summary>
        /// 相似标签列表
        /// </summary>
        private ObservableCollection<DicModel> similarTagList;

        /// <summary>
        /// 相似标签列表
        /// </summary>
        public ObservableCollection<DicModel> SimilarTagList
        {
            get
            {
                // Created on first read, so bindings and AddTag always see the same non-null
                // collection.
                if (similarTagList == null)
                {
                    similarTagList = new ObservableCollection<DicModel>();
                }
                return similarTagList;
            }
        }
        /// <summary>
        /// 选中标签列表
        /// </summary>
        private ObservableCollection<DicModel> selectedTagList;

        /// <summary>
        /// 选中标签列表
        /// </summary>
        public ObservableCollection<DicModel> SelectedTagList
        {
            get
            {
                if (selectedTagList == null)
                {
                    selectedTagList = new ObservableCollection<DicModel>();
                }
                return selectedTagList;
            }
        }

        #endregion

        #region 公开命令

        /// <summary>
        /// “课件信息”控件加载完成命令
        /// </summary>
        public ICommand UCCoursewareInfoLoadedCommand => new RelayCommand<object>((x) =>
        {
            // The parameter must be the UCCoursewareInfo control itself, or the cast throws.
            ucCoursewareInfo = (UCCoursewareInfo)x;
            ucCoursewareInfo.txtTag.GotFocus += TxtTag_GotFocus;
            ucCoursewareInfo.txtTag.KeyDown += TxtTag_KeyDown;
            Init();
        });

        /// <summary>
        /// 选择标签确定命令
        /// </summary>
        public ICommand SelectTagCommand => new RelayCommand<object>(x =>
        {
            // Only the suggestion's DisplayName is used, so the added tag is a new DicModel whose
            // Id and name are both that text.
            DicModel item = (DicModel)x;
            AddTag(item.DisplayName);
        });

        /// <summary>
        /// 去掉选中标签命令
        /// </summary>
        public ICommand RemoveTagCommand => new RelayCommand<object>(x =>
        {
            DicModel item = (DicModel)x;
            // Removes the exact item bound in the selected-tag list.
            SelectedTagList.Remove(item);
        });

        /// <summary>
        /// 确定按钮命令
        /// </summary>
        public ICommand OKCommand => new RelayCommand(() =>
        {
            // Does nothing until course info has loaded and a grade and a subject are selected.
            // The selections stay null if the loaded ids matched nothing in the lists.
            if (courseInfo != null && SelectedGrade != null && SelectedSubject != null)
            {
                // The edits overwrite fields of the model returned by the server, so fields this
                // form does not show keep their loaded values.
                courseInfo.CourseName = CoursewareName;
                courseInfo.GradeId = SelectedGrade.Id;
                courseInfo.SubjectId = SelectedSubject.Id;
                courseInfo.Intro = Intro;
                // Tags are sent as their display names only.
                courseInfo.TagList = SelectedTagList.Select(p => p.DisplayName).ToList();
                // TeacherId is replaced with the current teacher's id.
                courseInfo.TeacherId = ConfigBase.TeacherId;
                // The grade and subject names are passed with the model, so the caller does not
                // have to look them up from the ids.
                ucCoursewareInfo.OnClosed(true, courseInfo, SelectedGrade.DisplayName, SelectedSubject.DisplayName);
            }
        });

        /// <summary>
        /// 取消按钮命令
        /// </summary>
        public ICommand CancelCommand => new RelayCommand(() =>
        {
            // Cancel reports false with no model and empty names.
            ucCoursewareInfo.OnClosed(false, null, string.Empty, string.Empty);
        });



        #endregion

        #region 私有方法

        /// <summary>
        /// 回车查询类似标签
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtTag_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter adds whatever text is in the box as a tag, subject to AddTag's count and
                // duplicate checks.
                AddTag(InputTag);
            }
        }

        /// <summary>
        /// 标签获得焦点后查询类似标签
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtTag_GotFocus(object sender, RoutedEventArgs e)
        {
            // Returning to a box that still holds text runs the query again, which reopens the
            // popup if any matches come back.
            if (!string.IsNullOrWhiteSpace(InputTag))
            {
                //显示相似标签
                Task.Factory.StartNew(LoadSimilarTagList);
            }
        }

        /// <summary>
        /// 进行初始化
        /// </summary>
        private void Init()
        {
            // The three loaders run one after another on a single worker. Each waits on
            // Dispatcher.Invoke, so every list is assigned before the next request starts and
            // before the continuation runs.
            Task.Factory.StartNew(() =>
            {
                LoadGradeList();
                LoadSubjectList();
                LoadRecommandTagList();
            }).ContinueWith(t =>
            {
                // ContinueWith runs even if a loader threw, so course info still loads; a grade or
                // subject whose list failed then stays unselected.
                LoadCoursewareInfo();
            });
        }

        /// <summary>
        /// 加载课件信息
        /// </summary>
        private void LoadCoursewareInfo()
        {
            var para = new System.Collections.Generic.Dictionary<string, string>();
            para.Add("courseId", ucCoursewareInfo.CoursewareId);
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetCourseBasicForUpdate, para);
            AddCourseBasicInfoModel model = null;
            if (result != null)
            {
                model = JsonHelper.ToObject<AddCourseBasicInfoModel>(result.ToString());
            }
            // BeginInvoke queues the update and does not wait, unlike the list loaders.
            ucCoursewareInfo.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (model != null)
                {
                    courseInfo = model;
                    CoursewareName = model.CourseName;
                    Intro = model.Intro;
                    if (GradeList != null && GradeList.Count > 0)
                    {
                        // Matching is by Id. With no match the selection is null, and OKCommand
                        // then does nothing.
                        SelectedGrade = GradeList.FirstOrDefault(p => p.Id == model.GradeId);
                    }
                    if (SubjectList != null && SubjectList.Count > 0)
                    {
                        SelectedSubject = SubjectList.FirstOrDefault(p => p.Id == model.SubjectId);
                    }
                    if (model.TagList != null && model.TagList.Count > 0)
                    {
                        // Saved tags are appended without clearing the list and without the
                        // three-tag limit that AddTag applies.
                        foreach (string item in model.TagList)
                        {
                            DicModel item1 = new DicModel()
                            {
                                Id = item,
                                DisplayName = item
                            };
                            SelectedTagList.Add(item1);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// 加载年级列表
        /// </summary>
        private void LoadGradeList()
        {
            var para = new System.Collections.Generic.Dictionary<string, string>();
            para.Add("teacherId", ConfigBase.TeacherId);
            // The same teacherId and isContainAll parameters are sent for the grade and subject
            // lists.
            para.Add("isContainAll", "false");
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetGradeListForSelect, para);
            // Invoke blocks this worker until the list is set. A null response leaves GradeList
            // unchanged.
            ucCoursewareInfo.lstGrade.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                if (result != null)
                {
                    GradeList = JsonHelper.ToObject<List<DicModel>>(result.ToString());
                }
            }));
        }

        /// <summary>
        /// 加载学科列表
        /// </summary>
        private void LoadSubjectList()
        {
            var para = new System.Collections.Generic.Dictionary<string, string>();
            para.Add("teacherId", ConfigBase.TeacherId);
            para.Add("isContainAll", "false");
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSubjectListForSelect, para);
            ucCoursewareInfo.lstSubject.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                if (result != null)
                {
                    SubjectList = JsonHelper.ToObject<List<DicModel>>(result.ToString());
                }
            }));
        }

        /// <summary>
        /// 加载推荐标签列表
        /// </summary>
        private void LoadRecommandTagList()
        {
            var para = new System.Collections.Generic.Dictionary<string, string>();
            para.Add("teacherId", ConfigBase.TeacherId);
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetTagList, para);
            ucCoursewareInfo.lsRecommandTags.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                if (result != null)
                {
                    RecommandTagList = JsonHelper.ToObject<List<DicModel>>(result.ToString());
                }
            }));
        }

        /// <summary>
        /// 获取类似的标签
        /// </summary>
        private void LoadSimilarTagList()
        {
            var para = new System.Collections.Generic.Dictionary<string, string>();
            // InputTag is read when the worker runs, so it can differ from the text that started
            // this request.
            para.Add("tag", InputTag);
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetSimilarTagList, para);
            List<string> lsResult = null;
            if (result != null)
            {
                lsResult = JsonHelper.ToObject<List<string>>(result.ToString());
            }
            ucCoursewareInfo.lsSimilarTags.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                SimilarTagList.Clear();//清空
                if (lsResult != null && lsResult.Count > 0)
                {
                    foreach (var item in lsResult)
                    {
                        DicModel model = new DicModel()
                        {
                            Id = item,
                            DisplayName = item,
                            IsSelected = item == InputTag
                        };
                        SimilarTagList.Add(model);
                    }
                    // The popup opens only when at least one suggestion came back; an empty or
                    // failed result closes it.
                    ucCoursewareInfo.popup.IsOpen = true;//让相似显示
                }
                else
                {
                    ucCoursewareInfo.popup.IsOpen = false;//让相似隐藏
                }
            }));
        }

        /// <summary>
        /// 添加标签
        /// </summary>
        /// <param name="tag"></param>
        private void AddTag(string tag)
        {
            // At most three tags. For example, with three already selected, a fourth shows
            // TagCountLimit and nothing is added.
            if (SelectedTagList.Count < 3)
            {
                // Duplicates are found by exact, case-sensitive DisplayName comparison, so "Math"
                // and "math" count as different tags.
                if (SelectedTagList.FirstOrDefault(p => p.DisplayName == tag) == null)
                {
                    DicModel model = new DicModel()
                    {
                        Id = tag,
                        DisplayName = tag
                    };
                    SelectedTagList.Add(model);
                    // Clearing InputTag also closes the suggestion popup through the InputTag
                    // setter.
                    InputTag = string.Empty;
                }
                else
                {
                    EJiangMessageBox.Show(Application.Current.Resources["RepeatTagTip"].ToString());
                }
            }
            else
            {
                EJiangMessageBox.Show(Application.Current.Resources["TagCountLimit"].ToString());
            }
        }

        #endregion
    }
}
