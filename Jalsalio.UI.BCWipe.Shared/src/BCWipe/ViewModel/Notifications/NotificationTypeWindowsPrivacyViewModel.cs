/*
 * Adds a state-changed trigger, a single on/off flag with no size, to the notification action
 * setting it inherits. The DAL constructor reads the flag after the parent reads the action. The
 * explicit conversion adds the trigger to the object the parent conversion builds, so Clone, which
 * round-trips through both, keeps the action and the flag.
 */
using System;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications
{
    public class NotificationTypeWindowsPrivacyViewModel : NotificationTypeViewModel
    {

        public bool ChangedUsed { get; set; } = false;

        public NotificationTypeWindowsPrivacyViewModel()
        {
        }

        public NotificationTypeWindowsPrivacyViewModel(NotificationType notificationType) : base(notificationType)
        {
            NotificationSetting subSetting = notificationType.GetTrigger(NotificationTriggerType.StateIsChanged);
            // A missing check state reads as off.
            ChangedUsed = subSetting.CheckState.HasValue && subSetting.CheckState.Value;
        }

        public static explicit operator NotificationType(NotificationTypeWindowsPrivacyViewModel viewModel)
        {
            NotificationType notificationType = (NotificationType)(NotificationTypeViewModel)viewModel;
            // The size is passed as null because this trigger holds only the flag.
            NotificationSetting setting = new NotificationSetting(viewModel.ChangedUsed, null);
            notificationType.AddTrigger(NotificationTriggerType.StateIsChanged, setting);
            return notificationType;
        }

        public override void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            // The parent copies the action first, so a plain notification type view model as
            // source has its action copied before this level throws.
            base.UpdateFrom(viewModel, preserveOriginalInfo: false);
            if (viewModel is NotificationTypeWindowsPrivacyViewModel viewModelType)
            {
                ChangedUsed = viewModelType.ChangedUsed;
            }
            else
            {
                throw new System.TypeAccessException($"View model is an object of type {viewModel.GetType()}");
            }
        }

        public override void RaisePropertiesChanged()
        {
            base.RaisePropertiesChanged();
            // Setters raise no change notification, so the flag reaches bindings only through this
            // call.
            RaisePropertyChanged(nameof(ChangedUsed));
        }

        public override IViewModel Clone()
        {
            return new NotificationTypeWindowsPrivacyViewModel((NotificationType)this);
        }
    }
}
