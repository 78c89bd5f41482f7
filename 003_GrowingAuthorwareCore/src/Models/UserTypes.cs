namespace Growing.AuthorwareCore.Models
{
    /// <summary>
    /// 用户类型 (who opened the editor/player; decides what it reports back to the host)
    /// </summary>
    public enum UserTypes
    {
        在成长 = 0,
        教师 = 1,
        城市管理员 = 2,
        星云教育平台 = 3,
        草稿箱 = 4,
        预览 = 5,
        ADMIN = 6
    }

    /// <summary>
    /// HttpResponseModel.ResponseStatus of a server reply
    /// </summary>
    public enum HttpResponseStatus
    {
        Error = 0,
        Success = 1
    }
}
