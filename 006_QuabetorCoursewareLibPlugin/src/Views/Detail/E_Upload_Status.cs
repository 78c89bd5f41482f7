namespace Quabetor.CoursewareLibPlugin.Views.Detail
{
    /// <summary>
    /// 上传文件状态
    /// </summary>
    public enum E_Upload_Status
    {
        /// <summary>
        /// 准备上传
        /// </summary>
        Ready = 0,

        /// <summary>
        /// 转码中
        /// </summary>
        Transcoding=1,

        /// <summary>
        /// 上传中
        /// </summary>
        Uploading =2,

        /// <summary>
        /// 上传完成
        /// </summary>
        UploadComplated =3
    }

}
