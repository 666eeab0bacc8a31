/*
 * Edits a dirty-free-space notification as a list of volumes, one checkable entry per element of
 * the current user's WipeFreeSpace task. The constructor and UpdateFrom fill the list from a
 * NotificationType, whose triggers, keyed by volume id, supply each entry's check state and size
 * in GB. The explicit conversion writes each entry back as a trigger keyed by its mount point, and
 * Clone round-trips through that conversion. Without a NotificationType, the list falls back to a
 * single default entry for the first volume. List changes go through the WPF dispatcher except in
 * FillVolumeEntriesDefault.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications
{
    public class NotificationTypeDirtyFreeSpaceViewModel : NotificationTypeViewModel
    {
        #region Constructor
        public NotificationTypeDirtyFreeSpaceViewModel() : base() { }

        public NotificationTypeDirtyFreeSpaceViewModel(NotificationType notificationType) :
            base(notificationType)
        {
            FillVolumeEntries(notificationType);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds on the NotificationTypeViewModel conversion; each volume becomes its own trigger,
        /// keyed by the mount point string held in the entry's Value.
        /// </summary>
        public static explicit operator NotificationType(NotificationTypeDirtyFreeSpaceViewModel viewModel)
        {
            NotificationType retVal = (NotificationType)(NotificationTypeViewModel)viewModel;

            if (viewModel.VolumeEntries != null)
            {
                NotificationSetting retrievedSetting = null;

                foreach (var listEntry in viewModel.VolumeEntries)
                {
                    var mountPoint = (string)listEntry.Value;

                    var volumeEntry = viewModel.VolumeEntries
                        .FirstOrDefault(entry => (string)entry.Value == mountPoint);
                    if (volumeEntry != null)
                    {
                        retrievedSetting = new NotificationSetting();
                        // The state comes from IsChecked and the size from Stat cast to double?,
                        // so Stat must hold a double or null. Example: a checked entry with Stat
                        // 5.0 becomes a trigger with CheckState true and SizeGB 5.
                        retrievedSetting.CheckState = volumeEntry.IsChecked;
                        retrievedSetting.SizeGB = (double?)volumeEntry.Stat;
                        retVal.AddTrigger(mountPoint, retrievedSetting);
                    }
                }
            }

            return retVal;
        }

        public override void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            // Base fields are copied before the type check, so a view model of another type has
            // already updated them when TypeAccessException is thrown.
            base.UpdateFrom(viewModel,false);

            var notification = viewModel as NotificationTypeDirtyFreeSpaceViewModel;

            if (notification != null)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    VolumeEntries.Clear();
                }));
                // The other view model is read back through the conversion, so its per-volume
                // triggers become this list's states.
                FillVolumeEntries((NotificationType)notification);
            }
            else
                throw new TypeAccessException(
                    $"View model is an object of type {viewModel.GetType()}");
        }

        public override void RaisePropertiesChanged()
        {
            // Adds no property names of its own; VolumeEntries and IsAnyVolumeChecked are not
            // raised here.
            base.RaisePropertiesChanged();
        }

        public override IViewModel Clone()
        {
            // The clone is rebuilt from the converted NotificationType, so its entries come from
            // the current task elements.
            return new NotificationTypeDirtyFreeSpaceViewModel((NotificationType)this);
        }
        #endregion

        /// <summary>
        /// False when the list is null or empty, and true once any entry reports IsChecked.
        /// </summary>
        public bool IsAnyVolumeChecked
        {
            get
            {
                if (VolumeEntries != null)
                {
                    return VolumeEntries
                        .Any(volume => volume.IsChecked);
                }
                return false;
            }
        }

        /// <summary>
        /// A public field created once; refills clear and add to this instance, so bindings keep
        /// the same collection.
        /// </summary>
        public ObservableCollection<CheckedListEntry> VolumeEntries = new ObservableCollection<CheckedListEntry>();

        public void FillVolumeEntries(
            NotificationType notificationType)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                VolumeEntries.Clear();
            }));

            // A null notification type falls back to the one-entry default list instead of an
            // empty one.
            if (notificationType == null)
            {
                FillVolumeEntriesDefault();
                return;
            }
            else
            {
                //Load all volume elements.
                var volumeElements =
                    MainViewModel.Model.ComputerState?.CurrentUser?.TaskSetUserHistory?.GetTask(BCWipe.Model.DAL.Tasks.Task.TaskType.WipeFreeSpace)?.Elements;
                if (volumeElements != null)
                {
                    // The whole list is built in one dispatcher call. Each entry is labelled with
                    // the name of the VolumeViewModel whose Path equals the element id, or with
                    // the element's DisplayName when no volume matches, and starts with false and
                    // 5 before stored triggers are applied.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        foreach (var volumeElement in volumeElements)
                        {
                            var volume = MainViewModel.VolumeViewModels.FirstOrDefault(vol => vol.Path == volumeElement.Id);

                            VolumeEntries.Add(
                               new CheckedListEntry(
                                   volumeElement.Id,
                                   volume != null ? volume.Name : volumeElement.DisplayName,
                                   false, 5d));
                        }
                    }));

                    if (notificationType != null && notificationType.Triggers != null)
                    {
                        foreach (var volumeElement in volumeElements)
                        {
                            var entry = VolumeEntries.FirstOrDefault(entry => (string)entry.Value == volumeElement.Id);
                            var kvp = notificationType.Triggers.FirstOrDefault(kvp => kvp.Key == volumeElement.Id);

                            if (entry != null)
                            {
                                // A default pair (null key) means there is no trigger for this
                                // volume, so the entry keeps its initial values. Example: a
                                // trigger with CheckState true and SizeGB 10 sets that entry's Tag
                                // to true and Tag2 to 10.
                                if (!kvp.Equals(default(KeyValuePair<string, NotificationSetting>)))
                                {
                                    entry.Tag = kvp.Value.CheckState;
                                    entry.Tag2 = kvp.Value.SizeGB;
                                }
                            }
                        }
                    }
                }
            }

            RaisePropertyChanged(nameof(VolumeEntries));
        }

        public void FillVolumeEntriesDefault()
        {
            var bcwipeMainViewModel = SimpleIoc.Default.GetInstance<BCWipeMainViewModel>();
            // Cleared on the calling thread, unlike FillVolumeEntries, which has already cleared
            // through the dispatcher before calling here.
            this.VolumeEntries.Clear();

            var volumeTaskElements =
                bcwipeMainViewModel.Model.ComputerState?.CurrentUser?.TaskSetUserHistory?.GetTask(BCWipe.Model.DAL.Tasks.Task.TaskType.WipeFreeSpace)?.Elements;
            var firstTime = true;
            if (volumeTaskElements != null)
            {
                var appSettingsUser = bcwipeMainViewModel.Model.AppSettingsUser;

                // Without user app settings the method returns before raising VolumeEntries,
                // leaving the list empty.
                if (appSettingsUser == null)
                    return;

                foreach (var diskElement in volumeTaskElements)
                {
                    var volume = bcwipeMainViewModel.VolumeViewModels.FirstOrDefault(vol => vol.Path == diskElement.Id);

                    VolumeEntries.Add(
                        new CheckedListEntry(
                            diskElement.Id,
                            volume != null ? volume.Name : diskElement.DisplayName,
                            firstTime, 5d));

                    // The break stops after the first task element, so the default list holds at
                    // most one entry, checked through firstTime. Example: elements for volumes C
                    // and D give only a C entry.
                    break;
                }
            }
            this.RaisePropertyChanged(nameof(VolumeEntries));
        }

    }
}
