/*
 * Bindable list item for a scene. Its JSON is opt-in, so only the properties marked JsonProperty
 * are read and written.
 */
using System;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace Growing.AuthorwareCenter.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SceneListModel : ViewModelBase
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        private string sceneName;
        /// <summary>
        /// SceneName raises a change notification, so renaming a bound item refreshes the view.
        /// Thumbnail, ScenePath and the other plain properties do not notify.
        /// </summary>
        [JsonProperty("SceneName")]
        public string SceneName
        {
            get { return sceneName; }
            set 
            {
                sceneName = value;
                RaisePropertyChanged("SceneName");
            }
        }

        [JsonProperty("Thumbnail")]
        public string Thumbnail { get; set; }

        /// <summary>
        /// 场景路径
        /// </summary>
        [JsonProperty("ScenePath")]
        public string ScenePath { get; set; }

        /// <summary>
        /// 场景类型
        /// </summary>
        [JsonProperty("SceneType")]
        public string SceneType { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("AddDate")]
        public DateTime AddDate { get; set; }

        /// <summary>
        /// This count is stored with the data and is not computed from any list in this class.
        /// </summary>
        [JsonProperty("MaterialCount")]
        public int MaterialCount { get; set; }

        private bool isSelected;
        /// <summary>
        /// IsSelected has no JsonProperty, so selection stays view-only and is false on a freshly
        /// deserialized item.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
