namespace Growing.AuthorwareCore
{
    /// <summary>
    /// Relative endpoint paths for the server API, each starting with a slash so it can be appended
    /// to a base address such as SoftInfoModel.ApiUrl or ConfigBase.SoftAPIWebSite.
    /// </summary>
    public class APIMethod
    {
        /// <summary>
        /// These are static fields, not constants, so any code can reassign a path at runtime and
        /// every later caller sees the new value.
        /// </summary>
        public static string GetServerTime = @"/api/Time/GetServerTime";
        public static string GetSoftInfo = @"/api/Soft/GetSoftInfo";

        /// <summary>
        /// The Course controller paths must match the server routes exactly, including spellings
        /// such as GetCousewareMaterials, or the request will not reach its action.
        /// </summary>
        public static string GetSubjectList = @"/api/Course/GetSubjectList";
        public static string GetBackgroundList = @"/api/Course/GetBackgroundList";
        public static string GetSceneTypeList = @"/api/Course/GetSceneTypeList";
        public static string GetSceneList = @"/api/Course/GetSceneList";
        public static string GetMaterialTypeList = @"/api/Course/GetMaterialTypeList";
        public static string GetMaterialList = @"/api/Course/GetMaterialList";
        public static string GetSceneMaterialList = @"/api/Course/GetSceneMaterialList";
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
        public static string AddFeedback = @"/api/Course/AddFeedback";
        public static string GetCousewareMaterials = @"/api/Course/GetCousewareMaterials";
        public static string GetFeedbackList = @"/api/Course/GetFeedbackList";
        public static string GetNoDealFeedbackCount = @"/api/Course/GetNoDealFeedbackCount";
        public static string DealFeedback = @"/api/Course/DealFeedback";
        public static string DelFeedback = @"/api/Course/DelFeedback";
        public static string PublishCourseware = @"/api/Course/PublishCourseware";
        public static string UpdateMaterialType = @"/api/Course/UpdateMaterialType";
        public static string UpdateSceneType = @"/api/Course/UpdateSceneType";
        public static string MoveMaterial = @"/api/Course/MoveMaterial";
        public static string MoveScene = @"/api/Course/MoveScene";
        public static string UpdateMaterialName = @"/api/Course/UpdateMaterialName";
        public static string UpdateSceneName = @"/api/Course/UpdateSceneName";
        public static string UpdateBackgroundName = @"/api/Course/UpdateBackgroundName";
        public static string AddCoursewareInfo = @"/api/Course/AddCoursewareInfo";
        public static string GetTeachPlan = @"/api/Course/GetTeachPlan";


        /// <summary>
        /// Grade, author and series lookups go through the TCCourse controller rather than Course.
        /// </summary>
        public static string GetGradeList = @"/api/TCCourse/GetGradeList";
        public static string GetAllAuthorList = @"/api/TCCourse/GetAllAuthorList";
        public static string GetSeriesList = @"/api/TCCourse/GetSeriesList";
        public static string GetSeriesCoursewareList = @"/api/TCCourse/GetSeriesCoursewareList";


        /// <summary>
        /// Upload and login use their own controllers.
        /// </summary>
        public static string UploadCarveFile = @"/api/FileUpload/UploadCarveFile";
        public static string Login = @"/api/Account/Login";

        /// <summary>
        /// Guide target endpoints.
        /// </summary>
        public static string GetGuideTargetList = @"/api/GuideTarget/GetGuideTargetList";
        public static string AddCoursewareGuideTarget = @"/api/GuideTarget/AddCoursewareGuideTarget";
        
    }
}
