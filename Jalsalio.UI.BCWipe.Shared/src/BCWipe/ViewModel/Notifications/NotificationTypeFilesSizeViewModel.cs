/*
 * Adds a size-exceeds trigger, made of an on/off flag and a size in GB, to the notification action
 * setting it inherits. The DAL constructor reads that trigger from a NotificationType after the
 * parent reads the action, and the explicit conversion adds it to the object the parent conversion
 * builds. Clone round-trips through both, so the copy keeps the action and this trigger.
 */
using System;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications
{
    public class NotificationTypeFilesSizeViewModel : NotificationTypeViewModel
    {
        public bool FilesSizeUsed { get; set; } = true;

        /// <summary>
        /// A new view model starts at 2, but a loaded trigger without a size gives 100.
        /// </summary>
        public double FilesSizeGb { get; set; } = 2;

        public NotificationTypeFilesSizeViewModel()
        {
        }

        public NotificationTypeFilesSizeViewModel(NotificationType notificationType) : base(notificationType)
        {
            NotificationSetting subSetting = notificationType.GetTrigger(NotificationTriggerType.SizeExceeds);
            // A missing check state reads as off.
            FilesSizeUsed = subSetting.CheckState.HasValue && subSetting.CheckState.Value;
            FilesSizeGb = subSetting.SizeGB.HasValue ? subSetting.SizeGB.Value : 100;
        }

        public static explicit operator NotificationType(NotificationTypeFilesSizeViewModel viewModel)
        {
            NotificationType notificationType = (NotificationType)(NotificationTypeViewModel)viewModel;
            // The flag and size are stored together, and the size is written even when the flag is
            // off.
            NotificationSetting setting = new NotificationSetting(viewModel.FilesSizeUsed, viewModel.FilesSizeGb);
            notificationType.AddTrigger(NotificationTriggerType.SizeExceeds, setting);
            return notificationType;
        }

        public override void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            // The parent copies the action first and throws for sources outside the notification
            // type hierarchy.
            base.UpdateFrom(viewModel, preserveOriginalInfo: false);
            if (viewModel is NotificationTypeFilesSizeViewModel viewModelType)
            {
                FilesSizeUsed = viewModelType.FilesSizeUsed;
                FilesSizeGb = viewModelType.FilesSizeGb;
            }
            else
            {
                throw new System.TypeAccessException($"View model is an object of type {viewModel.GetType()}");
            }
        }

        public override void RaisePropertiesChanged()
        {
            base.RaisePropertiesChanged();
            // Setters raise no change notification, so bindings see copied values only after this
            // runs.
            RaisePropertyChanged(nameof(FilesSizeUsed));
            RaisePropertyChanged(nameof(FilesSizeGb));
        }

        public override IViewModel Clone()
        {
            return new NotificationTypeFilesSizeViewModel((NotificationType)this);
        }
    }
}
