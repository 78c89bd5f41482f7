/*
 * Bindable scene category that holds its id, title, tag and contained scenes, plus flags for
 * recommendation, commit and selection. The JSON is opt-in.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace Growing.AuthorwareCenter.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SceneTypeModel : ViewModelBase
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        /// <summary>
        /// Title is serialized under the key DisplayName, the same key DicModel uses, so JSON
        /// written from either type fills Id, the title and Tag in the other.
        /// </summary>
        [JsonProperty("DisplayName")]
        public string Title { get; set; }

        /// <summary>
        /// 自定义的对象
        /// </summary>
        [JsonProperty("Tag")]
        public object Tag { get; set; }

        private bool isRecommendScene;
        public bool IsRecommendScene
        {
            get { return isRecommendScene; }
            set 
            {
                isRecommendScene = value;
                RaisePropertyChanged("IsRecommendScene");
            }
        }

        /// <summary>
        /// The flags and SceneList raise change notifications, but none of them is serialized.
        /// Replacing SceneList notifies the view; adding items to the existing List does not.
        /// </summary>
        private List<SceneListModel> sceneList;
        public List<SceneListModel> SceneList
        {
            get { return sceneList; }
            set 
            {
                sceneList = value;
                RaisePropertyChanged("SceneList");
            }
        }

        private bool isCommit;
        public bool IsCommit
        {
            get { return isCommit; }
            set 
            {
                isCommit = value;
                RaisePropertyChanged("IsCommit");
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set 
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
