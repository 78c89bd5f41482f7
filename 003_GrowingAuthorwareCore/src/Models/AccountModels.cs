using System;

namespace Growing.AuthorwareCore.Models
{
    /// <summary>
    /// 登录请求模型
    /// </summary>
    public class LoginModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DeviceId { get; set; }
        public string OSName { get; set; }
        public string AppId { get; set; }
        public string VersionName { get; set; }
    }

    /// <summary>
    /// 登录结果
    /// </summary>
    public enum E_LoginResult
    {
        Success = 0,
        UserNotExist = 1,
        PwdWrong = 2,
        BindStudentClass = 3,
        /// <summary>
        /// 设备未激活: the device must be unlocked (activated) before the login is accepted.
        /// </summary>
        NeedUnlock = 4
    }

    /// <summary>
    /// 登录返回模型
    /// </summary>
    public class LoginResultModel
    {
        public E_LoginResult LoginStatus { get; set; }
        public string TeacherId { get; set; }
        public string TeacherName { get; set; }
        public string HeadPhoto { get; set; }
        public string Token { get; set; }
    }

    /// <summary>
    /// 修改密码模型
    /// </summary>
    public class UpdatePasswordModel
    {
        public string TeacherId { get; set; }
        public string OldPassword { get; set; }
        public string newPassword { get; set; }
    }

    /// <summary>
    /// 网络状态 (the name is also the resource key of its text)
    /// </summary>
    public enum NetStatus
    {
        NoConnection,
        Boring,
        OrdinaryEfforts,
        BestEffort
    }

    /// <summary>
    /// 教师所带班级
    /// </summary>
    public class TeacherClassModel
    {
        public string ClassId { get; set; }
        public string ClassName { get; set; }
        public string SchoolId { get; set; }
        public string SchoolName { get; set; }
    }

    /// <summary>
    /// 学期
    /// </summary>
    public class SemesterModel
    {
        public string SemesterId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
