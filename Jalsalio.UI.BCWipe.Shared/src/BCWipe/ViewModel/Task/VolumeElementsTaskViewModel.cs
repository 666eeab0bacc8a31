/*
 * Keeps a filterable view of volume elements and a live view of the checked ones for a
 * volume-based elements task. UpdateFrom copies state from another view model through the base and
 * re-localizes sub-element names from the current user's free-space wipe history. It can also
 * restore check states by element id, then makes sure VolumesView exists and refreshes it.
 * Sub-element check states follow the task set's options through ActualizeSubElementsFromOptions,
 * which ActualizeCheckedElementsSubelements applies to every checked element.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.Resources.Strings.Localization;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Task
{
    public class VolumeElementsTaskViewModel : ElementsTaskViewModel
    {
        public ICollectionView VolumesView { get; set; }

        public VolumeElementsTaskViewModel() : base()
        {
            // VolumesView has not been assigned yet at this point; UpdateFrom builds it through
            // FilterVolumesViewAll when it is null.
            this.RecordsTreeViewModel = new TreeViewModel(this.VolumesView);
        }

        public override void UpdateFrom(ElementsTaskViewModel viewModel, bool preserveCheckedElements = false)
        {
            // Check states are captured before base.UpdateFrom replaces them, so they can be
            // restored by element id afterwards.
            System.Collections.Generic.IList<bool> checkSelection = new System.Collections.Generic.List<bool>();
            System.Collections.Generic.IList<object> checkIds = new System.Collections.Generic.List<object>();
            foreach (TreeViewElementViewModel element in this.Elements)
            {
                checkSelection.Add((element).IsCheckedOnly);
                checkIds.Add(element.Id);
            }
            // Passes false so the base does not restore checks itself; restoring happens below by
            // element id.
            base.UpdateFrom(viewModel, false);
            //Localizing subElements
            foreach (TreeViewElementViewModel element in this.RecordsTreeViewModel.Elements)
            {
                // Matching is by Id and takes the first hit; elements with no counterpart in the
                // source keep their current sub-element names.
                TreeViewElementViewModel sourceElement = viewModel.RecordsTreeViewModel.Elements.FirstOrDefault(el => el.Id == element.Id);
                if (sourceElement != null)
                {
                    foreach (TreeViewSubElementViewModel subElement in element.SubElements)
                    {
                        TreeViewSubElementViewModel sourceSubElement = sourceElement.SubElements.FirstOrDefault(sel => sel.Id == subElement.Id);
                        if (sourceSubElement != null)
                        {
                            //Localizing subElement dispay name
                            BCWipeMainViewModel mainModel = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();
                            TaskSubElement trueSubElement = null;
                            // With no current user the error is logged, a message box is shown and
                            // only this sub-element is skipped, so the box can appear once per
                            // matching sub-element.
                            if (mainModel.Model.ComputerState.CurrentUser == null)
                            {
                                DebugLogger.Instance.Log("ERROR: Current user is null", DebugLogger.LogLevel.Error);
                                System.Windows.MessageBox.Show("Computer state current user is null");
                                continue;
                            }

                            System.Collections.Generic.IList<TaskElement> sourceElements = mainModel.Model.ComputerState.CurrentUser.TaskSetUserHistory.GetTask(Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks.Task.TaskType.WipeFreeSpace).Elements;

                            // Only the first element of the history's WipeFreeSpace task is
                            // searched for the sub-element's display name; an empty or null
                            // element list leaves the name unchanged.
                            if (sourceElements != null && sourceElements.Count > 0)
                            {
                                if ((trueSubElement = sourceElements[0].GetSubElement(sourceSubElement.Id)) != null)
                                {
                                    // DisplayString must be a LocalizableString here, or the cast
                                    // throws InvalidCastException.
                                    subElement.Name = ((LocalizableString)this.DisplayString).GetLocalizedSingleString(trueSubElement.DisplayName);
                                }
                            }
                        }
                    }
                }
            }
            if (preserveCheckedElements)
            {
                // Restoring by element id; elements without a saved state keep their current state.
                int i = 0;
                foreach (TreeViewElementViewModel element in this.Elements)
                {
                    // Example: saved ids [A, B] with checks [true, false] give the new element B
                    // false, while a new element C (IndexOf gives -1) keeps its state. With
                    // duplicate ids, the first saved state wins.
                    i = checkIds.IndexOf(element.Id);
                    if (i >= 0)
                    {
                        (element).IsCheckedOnly = checkSelection[i];
                    }
                }
            }

            // The view is rebuilt only when it is missing or has no source, so a filter set
            // earlier, such as the non-network one, survives the refresh.
            if (this.VolumesView == null || this.VolumesView.SourceCollection == null)
            {
                this.FilterVolumesViewAll();
            }
            this.VolumesView?.Refresh();
        }

        public void FilterVolumesViewAll()
        {
            this.VolumesView = new CollectionViewSource() { Source = this.RecordsTreeViewModel.Elements }.View;
            if (this.VolumesView == null)
            {
                // Falls back to a plain CollectionView over the same elements if
                // CollectionViewSource yields no view.
                this.VolumesView = new CollectionView(this.RecordsTreeViewModel.Elements);
            }
            this.VolumesView.Filter = null;
        }

        public void FilterVolumesViewNonNetwork()
        {
            this.VolumesView = new CollectionViewSource() { Source = this.RecordsTreeViewModel.Elements }.View;
            // Only elements whose Tag2 is a DriveType other than Network or Unknown are shown;
            // elements without a DriveType tag are hidden.
            this.VolumesView.Filter = obj =>
            {
                if (obj is TreeViewElementViewModel element && element.Tag2 is DriveType driveType)
                {
                    return driveType != DriveType.Network && driveType != DriveType.Unknown;
                }
                return false;
            };
        }

        public void UncheckNetworkDrives()
        {
            foreach (TreeViewElementViewModel element in this.RecordsTreeViewModel.Elements)
            {
                // Elements whose Tag2 is not a DriveType are left as they are.
                if (element.Tag2 is DriveType driveType)
                {
                    if (driveType == DriveType.Network)
                    {
                        element.IsChecked = false;
                    }
                }
            }
        }

        public override void InitCheckedItemsViewSource(System.Collections.Generic.IEnumerable<TreeViewElementViewModel> source, bool ignored = false)
        {
            // Live filtering re-evaluates membership whenever IsChecked or IsCheckedOnly changes,
            // though the filter itself tests only IsCheckedOnly.
            this.CheckedItemsViewSource = new CollectionViewSource() { Source = source, IsLiveFilteringRequested = true, LiveFilteringProperties = { nameof(TreeViewElementViewModel.IsChecked), nameof(TreeViewElementViewModel.IsCheckedOnly) } };
            this.CheckedItemsViewSource.Filter += (src, args) =>
            {
                args.Accepted = (args.Item as TreeViewElementViewModel).IsCheckedOnly;
            };
            // Each element checked at this moment gets its own checked-sub-element view, refreshed
            // and announced so bindings pick it up.
            foreach (TreeViewElementViewModel element in this.CheckedItemsView)
            {
                element.InitCheckedItemsView(element.SubElements);
                element.CheckedItemsView.Refresh();
                element.RaisePropertyChanged(nameof(element.CheckedItemsView));
            }

        }

        public override System.TimeSpan EstimatedTime
        {
            get
            {
                // Sums only checked elements: two checked elements estimated at 10 and 5 minutes
                // give 15 minutes, and none checked gives TimeSpan.Zero.
                System.TimeSpan estimatedTime = System.TimeSpan.Zero;
                foreach (TreeViewElementViewModel element in this.Elements)
                {
                    if (element.IsCheckedOnly)
                    {
                        estimatedTime += element.EstimatedTime;
                    }
                }
                return estimatedTime;
            }
        }

        public void ActualizeSubElementsFromOptions(TreeViewElementViewModel volumeElement)
        {
            // The element's own check state is saved before sub-elements change and written back
            // afterwards, so it ends up the same as before.
            bool isChecked = volumeElement.IsCheckedOnly;
            foreach (TreeViewSubElementViewModel subElement in volumeElement.SubElements)
            {
                // directoryNodes follows WipeDirectorySlacks, fileSlacks follows WipeFileSlacks
                // and space is always checked; sub-elements with any other id are left untouched.
                if (subElement.Id == "directoryNodes")
                {
                    subElement.IsChecked = this.TaskSetViewModel.OptionsViewModel.WipeDirectorySlacks;
                    continue;
                }
                if (subElement.Id == "fileSlacks")
                {
                    subElement.IsChecked = this.TaskSetViewModel.OptionsViewModel.WipeFileSlacks;
                    continue;
                }
                if (subElement.Id == "space")
                {
                    subElement.IsChecked = true;
                    continue;
                }
            }
            volumeElement.IsCheckedOnly = isChecked;
        }

        public void ActualizeCheckedElementsSubelements()
        {
            var elementsToActualize = Elements.Where(el => el.IsCheckedOnly);
            if (elementsToActualize != null)
            {
                foreach (TreeViewElementViewModel element in elementsToActualize)
                {
                    ActualizeSubElementsFromOptions(element);
                }
            }
        }
    }
}
