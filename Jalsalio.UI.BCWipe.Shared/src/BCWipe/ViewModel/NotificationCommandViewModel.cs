/*
 * Describes one command button of a notification. Its kind fixes the caption, taken from the
 * display strings reached through NotificationViewModel, and the argument string: Wipe and Restore
 * map to their own names, and any other kind maps to the open-application caption and an empty
 * argument. An instance is built by the constructor and can be refreshed with UpdateFrom from
 * another instance of the same class. The other IViewModel members throw NotSupportedException, so
 * callers must not use them.
 */
using System;
using GalaSoft.MvvmLight;
using Jalsalio.UI.MVVM.ViewModel;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
    public class NotificationCommandViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IViewModel
    {
        public ViewBindables ViewBindables { get; set; }

        public long? Id { get; set; }

        public NotificationViewModel NotificationViewModel { get; set; }

        public NotificationCommandType Type { get; private set; }

        public string Caption
        {
            get
            {
                switch (Type)
                {
                    case NotificationCommandType.Wipe:
                        return NotificationViewModel.DisplayString.Wipe;
                    case NotificationCommandType.Restore:
                        return NotificationViewModel.DisplayString.Restore;
                    default:
                        return NotificationViewModel.DisplayString.OpenApplication;
                }
            }
        }

        /// <summary>
        /// Returns fixed literal strings that do not depend on the UI language, unlike Caption.
        /// </summary>
        public string CommandArgument
        {
            get
            {
                switch (Type)
                {
                    case NotificationCommandType.Wipe:
                        return "Wipe";
                    case NotificationCommandType.Restore:
                        return "Restore";
                    default:
                        return String.Empty;
                }
            }
        }

        public NotificationCommandViewModel(long? id, NotificationViewModel notificationViewModel, NotificationCommandType commandType)
        {
            Id = id;
            Type = commandType;
            NotificationViewModel = notificationViewModel;
        }

        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            if (!(viewModel is NotificationCommandViewModel vm))
            {
                throw new ArgumentException("Argument is not of type expected (NotificationCommandViewModel)", nameof(viewModel));
            }

            // A null Id in the source keeps the current one, while Type and NotificationViewModel
            // are always overwritten; no property change notification is raised.
            Id = vm.Id ?? Id;
            Type = vm.Type;
            NotificationViewModel = vm.NotificationViewModel;
        }

        public long ViewModelId
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public void ProcessDalObject(MVVM.Model.DAL.DalObject dalObject)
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
}
