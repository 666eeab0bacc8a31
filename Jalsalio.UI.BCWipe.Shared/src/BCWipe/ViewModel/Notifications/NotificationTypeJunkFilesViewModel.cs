/*
 * Extends the files-size settings with a second trigger for free space falling below a size in GB.
 * Construction from a NotificationType reads the size trigger through the parent and then this
 * one. The explicit conversion adds this trigger to the object the parent conversion builds, so a
 * round trip or Clone carries the action, the size trigger and the free-space trigger.
 */
using System;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications
{
    public class NotificationTypeJunkFilesViewModel : NotificationTypeFilesSizeViewModel
    {

        public bool FreeSpaceUsed { get; set; } = false;

        /// <summary>
        /// A new view model starts at 5, but a loaded trigger without a size gives 100.
        /// </summary>
        public double FreeSpaceGb { get; set; } = 5;

        public NotificationTypeJunkFilesViewModel()
        {
        }

        public NotificationTypeJunkFilesViewModel(NotificationType notificationType) : base(notificationType)
        {
            NotificationSetting subSetting = notificationType.GetTrigger(NotificationTriggerType.FreeSpaceSizeLessThan);
            // A missing check state reads as false.
            FreeSpaceUsed = subSetting.CheckState.HasValue ? subSetting.CheckState.Value : false;
            FreeSpaceGb = subSetting.SizeGB.HasValue ? subSetting.SizeGB.Value : 100;
        }

        public static explicit operator NotificationType(NotificationTypeJunkFilesViewModel viewModel)
        {
            // Casting to the parent type first selects its operator, which in turn chains to the
            // base operator, so both earlier fields are set before this trigger is added.
            NotificationType notificationType = (NotificationType)(NotificationTypeFilesSizeViewModel)viewModel;
            NotificationSetting setting = new NotificationSetting(viewModel.FreeSpaceUsed, viewModel.FreeSpaceGb);
            notificationType.AddTrigger(NotificationTriggerType.FreeSpaceSizeLessThan, setting);
            return notificationType;
        }

        public override void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            // Each level checks the source type on its own, so a source of a parent type is partly
            // copied by the parents before this level throws.
            base.UpdateFrom(viewModel, preserveOriginalInfo: false);
            if (viewModel is NotificationTypeJunkFilesViewModel viewModelType)
            {
                FreeSpaceUsed = viewModelType.FreeSpaceUsed;
                FreeSpaceGb = viewModelType.FreeSpaceGb;
            }
            else
            {
                throw new System.TypeAccessException($"View model is an object of type {viewModel.GetType()}");
            }
        }

        public override void RaisePropertiesChanged()
        {
            base.RaisePropertiesChanged();
            // The parent raises its own properties first, then the free-space ones.
            RaisePropertyChanged(nameof(FreeSpaceUsed));
            RaisePropertyChanged(nameof(FreeSpaceGb));
        }

        public override IViewModel Clone()
        {
            return new NotificationTypeJunkFilesViewModel((NotificationType)this);
        }
    }
}
