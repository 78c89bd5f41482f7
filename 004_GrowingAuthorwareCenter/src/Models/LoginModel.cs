/*
 * Holds a login result: user id and names, plus an E_Login status with explicit integer values 0
 * to 3.
 */
namespace Growing.AuthorwareCenter.Models
{
    public class LoginModel
    {
        public string UserId { get; set; }
        public string TrueName { get; set; }
        public string UserName { get; set; }

        public E_Login LoginStatus { get; set; }
    }
    public enum E_Login
    {
        用户名和密码不匹配 = 0,
        登录成功 = 1,
        用户名不存在 =2,
        超过设备限制=3
    }
}
