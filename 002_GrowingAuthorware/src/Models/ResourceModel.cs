/*
 * Describes one resource by id, name, source and resource type, server file path and URL. Although
 * it derives from ViewModelBase, no property raises change notifications, so bindings do not see
 * later changes; Url starts empty rather than null.
 */
using Growing.Authorware.Core;
using GalaSoft.MvvmLight;

namespace Growing.Authorware.Models
{
    /// <summary>
    /// 资源
    /// </summary>
    public class ResourceModel : ViewModelBase
    {
        public ResourceModel()
        {
        }
        public string Id { get; set; }
        public string Name { get; set; }
        public SourceTypes SourceType { get; set; }
        public ResourceTypes ResourceType { get; set; }
        public string ServerFilePath { get; set; }
        private string url = string.Empty;
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }
    }
}
