/*
 * Lets the user tick guide targets, grouped under guides, and keeps the ticked ones in
 * SelectedGuideTargets. The Loaded command captures the view and fetches every guide on a worker
 * task. The guides are then put into AllGuideTargets through the dispatcher of the view's
 * tcAllTargets control. SelectFieldCommand and DeleteFieldCommand keep SelectedGuideTargets
 * matched to each target's IsSelected flag. A reload marks targets whose Id is already selected
 * and puts the newly loaded object in that slot.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.TeachPlanPlugin.Models;
using Quabetor.TeachPlanPlugin.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Quabetor.TeachPlanPlugin.ViewModels
{
    public class UCSelectFieldViewModel:ViewModelBase
    {
        private UCSelectField ucSelectField;
        private ObservableCollection<GuideTargetModel> selectedGuideTargets;
        public ObservableCollection<GuideTargetModel> SelectedGuideTargets
        {
            get
            {
                if(selectedGuideTargets==null)
                {
                    selectedGuideTargets = new ObservableCollection<GuideTargetModel>();
                }
                return selectedGuideTargets;
            }
        }

        private ObservableCollection<GuideModel> allGuideTargets;
        public ObservableCollection<GuideModel> AllGuideTargets
        {
            get
            {
                if(allGuideTargets==null)
                {
                    allGuideTargets = new ObservableCollection<GuideModel>();
                }
                return allGuideTargets;
            }
        }
        public ICommand UCSelectFieldLoadedCommand => new RelayCommand<object>(x=> {
            ucSelectField = x as UCSelectField;
            Task.Factory.StartNew(LoadAllFieldList);
            
        });
        /// <summary>
        /// The parameter is a target whose IsSelected the view has already toggled. A ticked target
        /// is added and an unticked one is removed.
        /// </summary>
        public ICommand SelectFieldCommand => new RelayCommand<object>(x => 
        {
            var guide = x as GuideTargetModel;
            if(guide.IsSelected)
            {
                SelectedGuideTargets.Add(guide);
            }
            else
            {
                SelectedGuideTargets.Remove(guide);
            }
        });

        /// <summary>
        /// The flag is cleared on the same object before removal, so the target reads as unselected
        /// wherever that object is shown.
        /// </summary>
        public ICommand DeleteFieldCommand => new RelayCommand<object>(x => 
        {
            var guide = x as GuideTargetModel;
            guide.IsSelected = false;
            SelectedGuideTargets.Remove(guide);
        });
        private void LoadAllFieldList()
        {
            // The request has no query parameters. A null response dispatches nothing and leaves
            // AllGuideTargets as it was.
            var apiObj = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetGuideListForSelect);
            if(apiObj!=null)
            {
                var result = JsonHelper.ToObject<List<GuideModel>>(apiObj.ToString());
                ucSelectField.tcAllTargets.Dispatcher.BeginInvoke(new System.Action(()=> 
                {
                    // The list is cleared even when result is null or empty, so an empty answer
                    // empties the list.
                    AllGuideTargets.Clear();
                    if (result != null && result.Count > 0)
                    {
                        foreach (var item in result)
                        {
                            AllGuideTargets.Add(item);
                            if(item.TargetList!=null && item.TargetList.Count>0)
                            {
                                foreach (var guide in item.TargetList)
                                {
                                    if(SelectedGuideTargets.Count>0)
                                    {
                                        // Example: if target Id 7 was selected from an earlier
                                        // load, the new target 7 is ticked and stored at the same
                                        // index the old one had.
                                        if(SelectedGuideTargets.Any(p=>p.Id==guide.Id))
                                        {
                                            guide.IsSelected = true;
                                            //换成新加载的对象，取消勾选时才能从已选中移除
                                            SelectedGuideTargets[SelectedGuideTargets.IndexOf(SelectedGuideTargets.First(p => p.Id == guide.Id))] = guide;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }));
            }
        }
            
    }
}
