/*
 * One background in a list, built on MvvmLight's ObservableObject; only BackgroundName raises a
 * change notification, so a bound view updates on renames but not when Id, Thumbnail or Background
 * change.
 */
using GalaSoft.MvvmLight;

namespace Growing.AuthorwareCenter.Models
{
    public class BackgroundListModel : ObservableObject
    {
        private string backgroundName;

        public string Id { get; set; }

        public string BackgroundName 
        { 
            get
            {
                return backgroundName;
            } 
            set
            {
                backgroundName = value;
                this.RaisePropertyChanged("BackgroundName");
            }
        }

        public string Thumbnail { get; set; }

        public string Background { get; set; }
    }
}
