/*
 * Upload categories; the implicit values run from 0 for 课件封面 to 9 for 资源语音.
 */
namespace Growing.AuthorwareCenter.Models
{
    public enum UploadTypes 
    {
        课件封面 = 0, 
        课件背景, 
        课件笔迹,
        资源,
        文字语音,
        场景,
        素材, 
        页面封面, 
        素材语音,
        资源语音
    }
}
