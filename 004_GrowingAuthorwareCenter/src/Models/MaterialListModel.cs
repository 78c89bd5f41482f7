/*
 * Bindable list item for a material, holding its ids, name, thumbnail, path, type, description,
 * order number, adder and add date.
 */
using System;
using GalaSoft.MvvmLight;

namespace Growing.AuthorwareCenter.Models
{
    public class MaterialListModel : ViewModelBase
    {
        public string Id { get; set; }

        private string materialName;
        /// <summary>
        /// Only MaterialName and IsSelected raise change notifications. Setting any other property
        /// after binding does not refresh the view.
        /// </summary>
        public string MaterialName
        {
            get { return materialName; }
            set 
            {
                materialName = value;
                RaisePropertyChanged("MaterialName");
            }
        }

        public string Thumbnail { get; set; }

        /// <summary>
        /// 素材路径
        /// </summary>
        public string MaterialPath { get; set; }

        /// <summary>
        /// 素材类型
        /// </summary>
        public string MaterialTypeId { get; set; }

        public bool IsSceneMaterial { get; set; }

        public string Description { get; set; }

        public int OrderNum { get; set; }

        public string AdderId { get; set; }

        public DateTime AddDate { get; set; }

        private bool isSelected;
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
