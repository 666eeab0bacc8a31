/*
 * Base for the notification type view models, holding the selected action and mapping it to and
 * from a NotificationType. Its derived view models add trigger settings and follow one pattern. A
 * constructor reads from the DAL object, an explicit operator calls the parent operator and adds a
 * trigger, and UpdateFrom chains to the parent before copying its own fields. Clone round-trips
 * through the DAL object. The main view model and display strings are resolved from the SimpleIoc
 * default container.
 */
using System;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications
{
    public class NotificationTypeViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IViewModel
    {
        public ViewBindables ViewBindables { get; set; }

        public long ViewModelId
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Resolved from the container at each read rather than stored, so it gives whichever
        /// instance is registered at that moment.
        /// </summary>
        public BCWipeMainViewModel MainViewModel => SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();

        public DisplayStringBCWipe8 DisplayString => SimpleIoc.Default.GetInstance<DisplayStringBCWipe8>();
        /// <summary>
        /// NotifyMe is the default both for a new view model and for a DAL object whose action is
        /// Undefined.
        /// </summary>
        public NotificationActionType ActionSelected { get; set; } = NotificationActionType.NotifyMe;

        public NotificationTypeViewModel()
        {
        }

        public NotificationTypeViewModel(NotificationType notificationType)
        {
            // Undefined is mapped to NotifyMe, so this constructor never leaves the action as
            // Undefined.
            if (notificationType.ActionType != NotificationActionType.Undefined)
            {
                ActionSelected = notificationType.ActionType;
            }
            else
            {
                ActionSelected = NotificationActionType.NotifyMe;
            }
        }

        public static explicit operator NotificationType(NotificationTypeViewModel viewModel)
        {
            // A new NotificationType carrying only the action, to which derived operators add
            // their triggers.
            NotificationType notificationType = new NotificationType
            {
                ActionType = viewModel.ActionSelected
            };
            return notificationType;
        }

        /// <summary>
        /// Copies only the action and does not read preserveOriginalInfo, and a source outside this
        /// type hierarchy throws TypeAccessException.
        /// </summary>
        public virtual void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            if (viewModel is NotificationTypeViewModel viewModelType)
            {
                ActionSelected = viewModelType.ActionSelected;
            }
            else
            {
                throw new System.TypeAccessException($"View model is an object of type {viewModel.GetType()}");
            }
        }

        public virtual void ProcessDalObject(DalObject dalObject)
        {
            throw new System.NotImplementedException();
        }

        public virtual void RaisePropertiesChanged()
        {
            // Setters raise no change notification, so this is what refreshes bindings after a
            // bulk update.
            RaisePropertyChanged(nameof(ActionSelected));
        }

        public virtual IViewModel Clone()
        {
            // The copy carries only the action, because that is all the conversion writes.
            return new NotificationTypeViewModel((NotificationType)this);
        }

        public virtual void ApplyRecentValues()
        {
            throw new NotImplementedException();
        }
    }
}
