/*
 * Describes a fill that is either a solid colour or an image taken from a local file, together
 * with its id, file paths and source type. The constructor chosen sets the kind: the parameterless
 * one gives plain white with Id "Empty", the one taking file paths builds a stretched ImageBrush,
 * and the one taking a SolidColorBrush wraps it with Id "Color". Only Brush raises a change
 * notification, so bound views see a new brush but not changes to the other properties.
 */
using GalaSoft.MvvmLight;
using Growing.Authorware.Core;
using Growing.AuthorwareCore.Helpers;
using System.Windows.Media;

namespace Growing.Authorware.Models
{
    public class BrushModel : ViewModelBase
    {
        public BrushModel()
        {
            this.Id = "Empty";
            this.BrushType = BrushTypes.SolidColorBrush;
            this.Brush = System.Windows.Media.Brushes.White;
            this.LocalFilePath = string.Empty;
        }
        /// <summary>
        /// The image source is built from localFile while the object is constructed; serverFile is
        /// only stored. Stretch.Fill scales the image to the painted area without keeping its
        /// aspect ratio.
        /// </summary>
        public BrushModel(string id, string localFile, string serverFile, SourceTypes sourceType)
        {
            this.Id = id;
            this.BrushType = BrushTypes.ImageBrush;
            this.LocalFilePath = localFile;
            this.ServerFilePath = serverFile;
            this._sourceType = sourceType;
            ImageBrush imageBrush = new ImageBrush(ImageHelper.ConvertBitmapImageFromString(localFile));
            imageBrush.Stretch = Stretch.Fill;
            this.Brush = imageBrush;
        }
        /// <summary>
        /// LocalFilePath and ServerFilePath stay null here, and SourceType keeps its field default
        /// of System.
        /// </summary>
        public BrushModel(SolidColorBrush color)
        {
            this.BrushType = BrushTypes.SolidColorBrush;
            this.Brush = color;
            this.Id = "Color";
        }

        #region 实例变量
        /// <summary>
        /// Field initializers run before any constructor body, so brush starts white and
        /// _sourceType starts as System unless a constructor sets them.
        /// </summary>
        private System.Windows.Media.Brush brush = System.Windows.Media.Brushes.White;
        private SourceTypes _sourceType = SourceTypes.System;

        public string Id { get; set; }
        public System.Windows.Media.Brush Brush
        {
            get { return brush; }
            set
            {
                brush = value;
                this.RaisePropertyChanged("Brush");
            }
        }
        private string _localFilePath;
        public string LocalFilePath 
        {
            get
            {
                return _localFilePath;
            }
            set
            {
                _localFilePath = value;
            }
        }
        public string ServerFilePath { get; set; }
        public SourceTypes SourceType
        {
            get
            {
                return _sourceType;
            }
            set
            {
                _sourceType = value;
            }
        }
        public BrushTypes BrushType{get;set;}
        public bool IsScene { get; set; }
        #endregion
    }
}
