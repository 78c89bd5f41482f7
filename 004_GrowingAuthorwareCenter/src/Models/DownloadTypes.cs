namespace Growing.AuthorwareCenter.Models
{
    /// <summary>
    /// What a downloaded file is for; the counterpart of UploadTypes.
    /// </summary>
    public enum DownloadTypes
    {
        课件背景 = 0,
        课件笔迹,
        页面截图,
        资源,
        资源语音,
        素材,
        素材语音,
        文字语音
    }
}
