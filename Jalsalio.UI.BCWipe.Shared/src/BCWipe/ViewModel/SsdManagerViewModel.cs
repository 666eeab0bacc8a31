using System;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources;
using Jalsalio.UI.Utils;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications;
using GalaSoft.MvvmLight;
using System.Linq;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
#if JALSALIO
    public class SsdManagerViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IViewModel, ITurnableOn
    {
        public ViewBindables ViewBindables { get; set; }

        public BCWipeMainViewModel MainViewModel { get; set; }

        /// <summary>
        /// Everything related to the reboot
        /// </summary>
        public bool IsRebootRequired { get; set; }
        public bool IsRestartWarningShown
        {
            get
            {
                return false;
            }
        }

        public string State
        {
            get
            {
                if (!this.IsTurnedOn)
                {
                    return this.DisplayString.Off;
                }
                return this.DisplayString.On;
            }
        }

        public string NotificationNextExecutionTimeDisplay
        {
            get
            {
                if (this.NotificationNextExecutionTime.Date == DateTimeUtils.DateTimeNotValid.Date)
                {
                    return "[" + StringUtils.UncapitalizeStart(this.DisplayString.WarningNotValidData) + "]";
                }

                if (this.NotificationNextExecutionTime.Date == DateTimeUtils.DateTimeNotAssigned.Date)
                {
                    return "[" + StringUtils.UncapitalizeStart(this.DisplayString.NotAssigned) + "]";
                } 
                return DisplayString.GetDisplayDateTime(this.NotificationNextExecutionTime);
            }
        }

        public bool IsTurnedOn
        {
            get
            {
                foreach (TreeViewElementViewModel ssd in this.MainViewModel.DriveElementsViewModel.SsdsView)
                {
                    if (ssd.IsFlagged)
                    {
                        return true;
                    }
                }
                return false;
            }

            set
            {
                if (value)
                {
                    // counter for the number of valid ssd-s
                    int count = 0;
                    // loop checks if at least one SSD is in a valid state
                    foreach (TreeViewElementViewModel ssd in this.MainViewModel.DriveElementsViewModel.SsdsView)
                    {
                        var valid = this.MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.SsdDrives.FirstOrDefault();
                        if (ssd.IsValid && valid != null)
                        {
                            ssd.IsFlagged = true;
                            // RaisePropertyChanged needed
                            ssd.RaisePropertyChanged(nameof(TreeViewElementViewModel.IsFlagged));
                            this.MainViewModel.DriveElementsViewModel.RaisePropertyChanged(nameof(Task.DriveElementsTaskViewModel.SsdsView));
                            count++;
                            break;
                        }
                    }

                    //if count is 0 then no ssd is even in valid state, turn off the manager
                    if(count <= 0)
                    {
                        this.IsTurnedOn = false;
                        return;
                    }

                } else 
                {
                    // make sure all SSD-s are unflagged
                    foreach (TreeViewElementViewModel ssd in this.MainViewModel.DriveElementsViewModel.SsdsView)
                    {
                        ssd.IsFlagged = false;
                    }
                }

                // fire the property changed
                foreach (TreeViewElementViewModel ssd in this.MainViewModel.DriveElementsViewModel.SsdsView)
                {
                    ssd.RaisePropertyChanged(nameof(TreeViewElementViewModel.IsFlagged));
                }

                this.MainViewModel.AppSettingsViewModel.RaisePropertyChanged(nameof(AppSettingsViewModel.NotificationTypeViewModels));
                this.MainViewModel.AppSettingsViewModel.NotificationTypeViewModels.RaisePropertyChanged("SsdDrives");
            }
        }

        public bool IsTurnedOnOriginal { get; set; }

        public DateTime NotificationNextExecutionTime { get; set; } = DateTime.MinValue;

        public bool IsBeingEdited { get; set; }

        public bool IsReady { get; set; } = true;

        public long ViewModelId
        {
            get
            {
                return AppSettingsViewModel.ViewModelIdSsdManager;
            }

            set
            {
                throw new InvalidOperationException("View model ID of this instance is constant");
            }
        }

        public DisplayStringBCWipe8 DisplayString
        {
            get
            {
                return SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();
            }
        }

        [PreferredConstructor]
        public SsdManagerViewModel()
        {
        }

        public void ProcessDalObject(DalObject dalObject)
        {
            if (dalObject == null)
            {
                return;
            }

            if (dalObject is BCWipe.Model.DAL.Volume)
            {
                this.MainViewModel.UpdateViewModelsVolume();
            }
        }

        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            throw new NotSupportedException();
        }

        public void RaisePropertiesChanged()
        {
            throw new NotSupportedException();
        }

        public IViewModel Clone()
        {
            throw new NotSupportedException();
        }

        public void ApplyRecentValues()
        {
            throw new NotSupportedException();
        }
    }
#endif
}
