/*
 * Bindable row holding one student's appraisal. Opt-in JSON covers only the student's id, number,
 * name and header.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace Growing.AuthorwareCenter.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class StuAppraiseListModel : ViewModelBase
    {
        /// <summary>
        /// The JSON key "Id" maps to StudentId here.
        /// </summary>
        [JsonProperty("Id")]
        public string StudentId { get; set; }

        [JsonProperty("StudentNo")]
        public int StudentNo { get; set; }

        [JsonProperty("StudentName")]
        public string StudentName { get; set; }

        [JsonProperty("StudentHeader")]
        public string StudentHeader { get; set; }

        /// <summary>
        /// StudentOriginHeader, AppraiseContent and IsAppraise are not serialized. Only the last
        /// two raise change notifications, so edits to them show in bound views.
        /// </summary>
        public string StudentOriginHeader { get; set; }

        private string appraiseContent;
        public string AppraiseContent
        {
            get { return appraiseContent; }
            set 
            {
                appraiseContent = value;
                RaisePropertyChanged("AppraiseContent");
            }
        }

        private bool isAppraise;
        public bool IsAppraise
        {
            get { return isAppraise; }
            set 
            {
                isAppraise = value;
                RaisePropertyChanged("IsAppraise");
            }
        }
    }
}
