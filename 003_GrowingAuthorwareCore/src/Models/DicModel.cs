/*
 * Holds an id, a display name and an arbitrary Tag as a bindable item. With opt-in JSON, only the
 * three properties marked JsonProperty are read and written, so selection state never enters the
 * serialized data.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace Growing.AuthorwareCore.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DicModel : ViewModelBase
    {
        public DicModel()
        {

        }

        [JsonProperty("Id")]
        public string Id { get; set; }

        private string displayName;
        [JsonProperty("DisplayName")]
        public string DisplayName
        {
            get { return displayName; }
            set 
            {
                displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// 自定义的对象
        /// </summary>
        [JsonProperty("Tag")]
        public object Tag { get; set; }

        private bool isSelected;
        /// <summary>
        /// This property has no JsonProperty attribute, so it is skipped on save and is false on a
        /// freshly deserialized item.
        /// </summary>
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
