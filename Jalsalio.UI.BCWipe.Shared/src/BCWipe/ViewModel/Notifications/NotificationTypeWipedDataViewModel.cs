/*
 * Adds a wiped-data-size trigger, made of an on/off flag and a limit in GB, to the notification
 * action setting it inherits. The DAL constructor reads that trigger after the parent reads the
 * action, and the explicit conversion adds it to the object the parent conversion builds. Clone
 * round-trips through both, and the drive view model builds on this class and uses the size as the
 * limit for automatic wiping.
 */
using System;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications
{
    public class NotificationTypeWipedDataViewModel : NotificationTypeViewModel
    {
        #region Members

        private bool _wipedDataUsed = false;

        #endregion

        #region Properties

        /// <summary>
        /// Neither this setter nor the size setter raises a change notification, so bindings update
        /// only when RaisePropertiesChanged is called, for example after UpdateFrom.
        /// </summary>
        public bool WipedDataUsed
        {
            get
            {
                return _wipedDataUsed;
            }
            set
            {
                _wipedDataUsed = value;
            }
        }
        /// <summary>
        /// A new view model starts at 5, but a loaded trigger without a size gives 100.
        /// </summary>
        public double WipedDataSizeGb { get; set; } = 5;

        #endregion

        #region Constructors

        public NotificationTypeWipedDataViewModel()
        {
        }

        public NotificationTypeWipedDataViewModel(NotificationType notificationType) : base(notificationType)
        {
            NotificationSetting subSetting = notificationType.GetTrigger(NotificationTriggerType.WipedDataSizeExceeds);
            // A missing check state reads as off.
            WipedDataUsed = subSetting.CheckState.HasValue && subSetting.CheckState.Value;
            WipedDataSizeGb = subSetting.SizeGB.HasValue ? subSetting.SizeGB.Value : 100;
        }

        #endregion
        #region Conversion between view model and dto/dal object

        public static explicit operator NotificationType(NotificationTypeWipedDataViewModel viewModel)
        {
            // Casting to the base type selects its operator, which sets the action before this
            // trigger is added.
            NotificationType notificationType = (NotificationType)(NotificationTypeViewModel)viewModel;
            // The flag and size are stored together, and the size is written even when the flag is
            // off.
            NotificationSetting setting = new NotificationSetting(viewModel.WipedDataUsed, viewModel.WipedDataSizeGb);
            notificationType.AddTrigger(NotificationTriggerType.WipedDataSizeExceeds, setting);
            return notificationType;
        }

        #endregion
        #region Interface implementation

        public override void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            // The parent copies the action first and throws for sources outside the notification
            // type hierarchy, while this level throws for a plain notification type view model
            // after the action is copied.
            base.UpdateFrom(viewModel, preserveOriginalInfo: false);
            if (viewModel is NotificationTypeWipedDataViewModel viewModelType)
            {
                WipedDataUsed = viewModelType.WipedDataUsed;
                WipedDataSizeGb = viewModelType.WipedDataSizeGb;
            }
            else
            {
                throw new System.TypeAccessException($"View model is an object of type {viewModel.GetType()}");
            }
        }

        public override void RaisePropertiesChanged()
        {
            // Parent properties are raised first, then the two trigger properties.
            base.RaisePropertiesChanged();
            RaisePropertyChanged(nameof(WipedDataUsed));
            RaisePropertyChanged(nameof(WipedDataSizeGb));
        }

        public override IViewModel Clone()
        {
            return new NotificationTypeWipedDataViewModel((NotificationType)this);
        }

        #endregion
    }
}
