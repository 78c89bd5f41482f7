/*
 * Holds the relative request paths of the platform's web API as public static strings. Each has
 * the form /api/<controller>/<action>, and every field is named after the action segment of its
 * own path. No path carries a scheme or host, so a caller joins it to a base address. A base that
 * ends without a slash, such as ConfigBase.SoftAPIWebSite, joins by plain concatenation with
 * exactly one separator before "api". Fields are grouped by controller segment: Time, Soft,
 * Course, TCCourse, FileUpload, Account, GuideTarget, Class, Meeting, CourseLib and TeachPlan.
 * Nothing here sends a request, and the strings are the only state.
 */
namespace Growing.AuthorwareCore
{
    /// <summary>
    /// The class has no instance members, and the fields are neither const nor readonly, so any
    /// code can reassign a path at run time and every later reader in the process sees the new
    /// value.
    /// </summary>
    public class APIMethod
    {
        /// <summary>
        /// Only the string value reaches the server: renaming a field changes no request, while
        /// editing the path text addresses a different route.
        /// </summary>
        public static string GetServerTime = @"/api/Time/GetServerTime";
        /// <summary>
        /// GetSoftInfo and GetSoftInfoById share the Soft controller but are two separate actions,
        /// so one cannot stand in for the other.
        /// </summary>
        public static string GetSoftInfo = @"/api/Soft/GetSoftInfo";

        /// <summary>
        /// Course controller group, running to GetTeachPlan. Each of background, scene, scene type,
        /// material, material type and scene material has a Get...List, an Add... and a Del... path
        /// here, and all but scene material also have an Update... path.
        /// </summary>
        public static string GetSubjectList = @"/api/Course/GetSubjectList";
        public static string GetBackgroundList = @"/api/Course/GetBackgroundList";
        public static string GetSceneTypeList = @"/api/Course/GetSceneTypeList";
        public static string GetSceneList = @"/api/Course/GetSceneList";
        public static string GetMaterialTypeList = @"/api/Course/GetMaterialTypeList";
        public static string GetMaterialList = @"/api/Course/GetMaterialList";
        public static string GetSceneMaterialList = @"/api/Course/GetSceneMaterialList";
        /// <summary>
        /// Courseware has Add, Del, Copy and Publish paths and GetCoursewareInfo; AddCoursewareInfo
        /// further down is a separate action from AddCourseware.
        /// </summary>
        public static string AddCourseware = @"/api/Course/AddCourseware";
        public static string DelCourseware = @"/api/Course/DelCourseware";
        public static string GetCoursewareInfo = @"/api/Course/GetCoursewareInfo";
        public static string CopyCourseware = @"/api/Course/CopyCourseware";
        public static string DelMaterial = @"/api/Course/DelMaterial";
        public static string DelMaterialType = @"/api/Course/DelMaterialType";
        public static string DelBackground = @"/api/Course/DelBackground";
        public static string DelScene = @"/api/Course/DelScene";
        public static string DelSceneType = @"/api/Course/DelSceneType";
        public static string DelSceneMaterial = @"/api/Course/DelSceneMaterial";
        public static string AddScene = @"/api/Course/AddScene";
        public static string AddSceneMaterial = @"/api/Course/AddSceneMaterial";
        public static string AddMaterial = @"/api/Course/AddMaterial";
        public static string AddBackground = @"/api/Course/AddBackground";
        public static string AddMaterialType = @"/api/Course/AddMaterialType";
        public static string AddSceneType = @"/api/Course/AddSceneType";
        public static string GetStudentListByClass = @"/api/Course/GetStudentListByClass";
        /// <summary>
        /// Feedback has its own set within this group: AddFeedback, GetFeedbackList,
        /// GetNoDealFeedbackCount, DealFeedback and DelFeedback.
        /// </summary>
        public static string AddFeedback = @"/api/Course/AddFeedback";
        /// <summary>
        /// The string must match the server route letter for letter, and the field name copies its
        /// spelling exactly.
        /// </summary>
        public static string GetCousewareMaterials = @"/api/Course/GetCousewareMaterials";
        public static string GetFeedbackList = @"/api/Course/GetFeedbackList";
        public static string GetNoDealFeedbackCount = @"/api/Course/GetNoDealFeedbackCount";
        public static string DealFeedback = @"/api/Course/DealFeedback";
        public static string DelFeedback = @"/api/Course/DelFeedback";
        public static string PublishCourseware = @"/api/Course/PublishCourseware";
        public static string UpdateMaterialType = @"/api/Course/UpdateMaterialType";
        public static string UpdateSceneType = @"/api/Course/UpdateSceneType";
        /// <summary>
        /// Only materials and scenes have a Move path; the other entities in this group have none.
        /// </summary>
        public static string MoveMaterial = @"/api/Course/MoveMaterial";
        public static string MoveScene = @"/api/Course/MoveScene";
        public static string UpdateMaterialName = @"/api/Course/UpdateMaterialName";
        public static string UpdateSceneName = @"/api/Course/UpdateSceneName";
        public static string UpdateBackgroundName = @"/api/Course/UpdateBackgroundName";
        public static string AddCoursewareInfo = @"/api/Course/AddCoursewareInfo";
        /// <summary>
        /// GetTeachPlan sits under Course, while UpdateTeachPlan sits under CourseLib and the
        /// TeachPlan group has neither, so the controller segment cannot be inferred from a field
        /// name.
        /// </summary>
        public static string GetTeachPlan = @"/api/Course/GetTeachPlan";


        /// <summary>
        /// TCCourse controller: its GetGradeList is a different route from CourseLib's
        /// GetGradeListForSelect, and its GetSeriesList is distinct from the series lookups under
        /// CourseLib.
        /// </summary>
        public static string GetGradeList = @"/api/TCCourse/GetGradeList";
        public static string GetAllAuthorList = @"/api/TCCourse/GetAllAuthorList";
        public static string GetSeriesList = @"/api/TCCourse/GetSeriesList";
        public static string GetSeriesCoursewareList = @"/api/TCCourse/GetSeriesCoursewareList";


        /// <summary>
        /// UploadCarveFile shares the FileUpload controller with UploadFile but is a separate
        /// action.
        /// </summary>
        public static string UploadCarveFile = @"/api/FileUpload/UploadCarveFile";
        /// <summary>
        /// Login is one of three Account actions, with ValidLogin and UpdatePassword below; Login
        /// and ValidLogin are distinct routes.
        /// </summary>
        public static string Login = @"/api/Account/Login";

        /// <summary>
        /// GuideTarget controller, separate from the TeachPlan group's GetGuideListForSelect.
        /// </summary>
        public static string GetGuideTargetList = @"/api/GuideTarget/GetGuideTargetList";
        public static string AddCoursewareGuideTarget = @"/api/GuideTarget/AddCoursewareGuideTarget";

        /// <summary>
        /// Account (login, password) of the platform.
        /// </summary>
        public static string ValidLogin = @"/api/Account/ValidLogin";
        public static string UpdatePassword = @"/api/Account/UpdatePassword";

        /// <summary>
        /// Software configuration and update check, called on ConfigBase.SoftAPIWebSite.
        /// </summary>
        public static string GetSoftInfoById = @"/api/Soft/GetSoftInfoById";

        /// <summary>
        /// Classes and semesters of the teacher.
        /// </summary>
        public static string GetClassListByTeacher = @"/api/Class/GetClassListByTeacher";
        /// <summary>
        /// GetSemesterByClass belongs with GetClassListByTeacher under the Class controller.
        /// </summary>
        public static string GetSemesterByClass = @"/api/Class/GetSemesterByClass";

        /// <summary>
        /// Live meetings (MeetingLive plug-in).
        /// </summary>
        public static string GetMeetingList = @"/api/Meeting/GetMeetingList";
        /// <summary>
        /// GetMeetingList and GetMeetingInfo both sit under the Meeting controller.
        /// </summary>
        public static string GetMeetingInfo = @"/api/Meeting/GetMeetingInfo";

        /// <summary>
        /// File upload, called on SoftInfoModel.FileUrl.
        /// </summary>
        public static string UploadFile = @"/api/FileUpload/UploadFile";

        /// <summary>
        /// Courseware library (CoursewareLib plug-in).
        /// </summary>
        public static string AddCommentInCourseLib = @"/api/CourseLib/AddCommentInCourseLib";
        /// <summary>
        /// CourseLib controller group, running to UpdateTeachPlan. Several names echo Course
        /// fields, such as DelCourse beside DelCourseware and GetSubjectListForSelect beside
        /// GetSubjectList, yet each maps to its own route under /api/CourseLib/.
        /// </summary>
        public static string AddCourseArrange = @"/api/CourseLib/AddCourseArrange";
        public static string AddCourseCollect = @"/api/CourseLib/AddCourseCollect";
        public static string AddCourseCopy = @"/api/CourseLib/AddCourseCopy";
        public static string AddCourseGood = @"/api/CourseLib/AddCourseGood";
        public static string AddCoursePublish = @"/api/CourseLib/AddCoursePublish";
        public static string AddCourseRecord = @"/api/CourseLib/AddCourseRecord";
        public static string AddCourseRecordShare = @"/api/CourseLib/AddCourseRecordShare";
        public static string AddCourseVideo = @"/api/CourseLib/AddCourseVideo";
        public static string AddFollow = @"/api/CourseLib/AddFollow";
        public static string AddReply = @"/api/CourseLib/AddReply";
        /// <summary>
        /// The InCourseLib suffix on these comment fields keeps them apart from the TeachPlan
        /// group's AddComment, DelComment and GetCommentList. Field names must stay unique because
        /// all of them live in one class.
        /// </summary>
        public static string DelCommentInCourseLib = @"/api/CourseLib/DelCommentInCourseLib";
        public static string DelCourse = @"/api/CourseLib/DelCourse";
        public static string DelCourseArrange = @"/api/CourseLib/DelCourseArrange";
        public static string DelCourseCollect = @"/api/CourseLib/DelCourseCollect";
        public static string DelCoursePublish = @"/api/CourseLib/DelCoursePublish";
        public static string DelCourseRecordShare = @"/api/CourseLib/DelCourseRecordShare";
        public static string DelCourseVideo = @"/api/CourseLib/DelCourseVideo";
        public static string DelFollow = @"/api/CourseLib/DelFollow";
        public static string DelReplyInCourseLib = @"/api/CourseLib/DelReplyInCourseLib";
        public static string GetCommentListInCourseLib = @"/api/CourseLib/GetCommentListInCourseLib";
        public static string GetCourseBasicForUpdate = @"/api/CourseLib/GetCourseBasicForUpdate";
        public static string GetCourseInfo = @"/api/CourseLib/GetCourseInfo";
        public static string GetCourseRecordInfo = @"/api/CourseLib/GetCourseRecordInfo";
        public static string GetCourseSeriesInfo = @"/api/CourseLib/GetCourseSeriesInfo";
        public static string GetCourseList = @"/api/CourseLib/GetCourseList";
        public static string GetCourseRecordListInCourseLib = @"/api/CourseLib/GetCourseRecordListInCourseLib";
        public static string GetFollowCourseList = @"/api/CourseLib/GetFollowCourseList";
        public static string GetGradeListForSelect = @"/api/CourseLib/GetGradeListForSelect";
        public static string GetHotCourseList = @"/api/CourseLib/GetHotCourseList";
        public static string GetHotCourseSeriesList = @"/api/CourseLib/GetHotCourseSeriesList";
        public static string GetIssueListForSelect = @"/api/CourseLib/GetIssueListForSelect";
        public static string GetMyCollectCourseList = @"/api/CourseLib/GetMyCollectCourseList";
        public static string GetMyCollectCourseNum = @"/api/CourseLib/GetMyCollectCourseNum";
        public static string GetMyCourseCommentList = @"/api/CourseLib/GetMyCourseCommentList";
        public static string GetMyCourseList = @"/api/CourseLib/GetMyCourseList";
        public static string GetMyCourseNum = @"/api/CourseLib/GetMyCourseNum";
        public static string GetMyCourseRecordList = @"/api/CourseLib/GetMyCourseRecordList";
        public static string GetMyCourseViewList = @"/api/CourseLib/GetMyCourseViewList";
        public static string GetMyFollowList = @"/api/CourseLib/GetMyFollowList";
        public static string GetPageCourseList = @"/api/CourseLib/GetPageCourseList";
        public static string GetPageInfo = @"/api/CourseLib/GetPageInfo";
        public static string GetRecommendFollowList = @"/api/CourseLib/GetRecommendFollowList";
        public static string GetSchoolCourseCount = @"/api/CourseLib/GetSchoolCourseCount";
        public static string GetSchoolCourseList = @"/api/CourseLib/GetSchoolCourseList";
        public static string GetSchoolCourseRecommendList = @"/api/CourseLib/GetSchoolCourseRecommendList";
        public static string GetSchoolSeriesListForSelect = @"/api/CourseLib/GetSchoolSeriesListForSelect";
        public static string GetSearchCourseList = @"/api/CourseLib/GetSearchCourseList";
        public static string GetSearchResult = @"/api/CourseLib/GetSearchResult";
        public static string GetSimilarTagList = @"/api/CourseLib/GetSimilarTagList";
        public static string GetStudioSeriesList = @"/api/CourseLib/GetStudioSeriesList";
        public static string GetSubjectListForSelect = @"/api/CourseLib/GetSubjectListForSelect";
        public static string GetTagList = @"/api/CourseLib/GetTagList";
        public static string GetTeacherContributionList = @"/api/CourseLib/GetTeacherContributionList";
        public static string GetWeekCourseList = @"/api/CourseLib/GetWeekCourseList";
        public static string UpdateCourseBasicInfo = @"/api/CourseLib/UpdateCourseBasicInfo";
        public static string UpdateTeachPlan = @"/api/CourseLib/UpdateTeachPlan";

        /// <summary>
        /// Teaching plan / week timetable (TeachPlan plug-in).
        /// </summary>
        public static string AddActivity = @"/api/TeachPlan/AddActivity";
        /// <summary>
        /// TeachPlan controller group, the last in the class. AddComment, DelComment,
        /// GetCommentList and GetCommentNum here are TeachPlan routes, not CourseLib ones.
        /// </summary>
        public static string AddComment = @"/api/TeachPlan/AddComment";
        public static string AddTeachNote = @"/api/TeachPlan/AddTeachNote";
        public static string AddTeachWeek = @"/api/TeachPlan/AddTeachWeek";
        public static string DelActivity = @"/api/TeachPlan/DelActivity";
        public static string DelComment = @"/api/TeachPlan/DelComment";
        public static string DelTeachNote = @"/api/TeachPlan/DelTeachNote";
        public static string GetActivityForUpdate = @"/api/TeachPlan/GetActivityForUpdate";
        public static string GetActivityInfo = @"/api/TeachPlan/GetActivityInfo";
        public static string GetActivityList = @"/api/TeachPlan/GetActivityList";
        public static string GetActivityListForSelect = @"/api/TeachPlan/GetActivityListForSelect";
        public static string GetAppraiseStudentList = @"/api/TeachPlan/GetAppraiseStudentList";
        public static string GetCommentList = @"/api/TeachPlan/GetCommentList";
        public static string GetCommentNum = @"/api/TeachPlan/GetCommentNum";
        public static string GetGuideListForSelect = @"/api/TeachPlan/GetGuideListForSelect";
        public static string GetHomeTaskStudentList = @"/api/TeachPlan/GetHomeTaskStudentList";
        public static string GetLastestCommentList = @"/api/TeachPlan/GetLastestCommentList";
        public static string GetRecordList = @"/api/TeachPlan/GetRecordList";
        public static string GetTargetStatusList = @"/api/TeachPlan/GetTargetStatusList";
        public static string GetTeachThemeInfo = @"/api/TeachPlan/GetTeachThemeInfo";
        public static string GetTeachWeekInfo = @"/api/TeachPlan/GetTeachWeekInfo";
        public static string UpdateActivity = @"/api/TeachPlan/UpdateActivity";
        /// <summary>
        /// UpdateActivityTime is a route of its own beside UpdateActivity.
        /// </summary>
        public static string UpdateActivityTime = @"/api/TeachPlan/UpdateActivityTime";
        public static string UpdateTargetStatus = @"/api/TeachPlan/UpdateTargetStatus";
        /// <summary>
        /// Last field of the class; any further endpoint is simply another public static string
        /// placed in its controller's group.
        /// </summary>
        public static string UpdateTeachNote = @"/api/TeachPlan/UpdateTeachNote";
        
    }
}
