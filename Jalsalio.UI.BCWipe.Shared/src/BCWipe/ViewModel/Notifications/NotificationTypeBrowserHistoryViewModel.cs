/*
 * Edits a browser-history notification. The constructor reads a NotificationType: Closed comes
 * from its StopProcessMonitor trigger, and BrowserEntries gets one checkable entry per element of
 * the current user's WipeInternetHistory task, each state taken from the stored browser setting
 * with the same id. The explicit conversion writes Closed and the entry states back into a
 * NotificationType. Clone and UpdateFrom both go through that conversion, so copying round-trips
 * through the model form. Changes to the bound list are sent through the WPF dispatcher, and the
 * two static lookups translate between browser ids and display names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight;

using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel.ListEntry;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Notifications
{
    public class NotificationTypeBrowserHistoryViewModel : NotificationTypeFilesSizeViewModel
    {
        #region Constructor
        public NotificationTypeBrowserHistoryViewModel() : base() { }
        public NotificationTypeBrowserHistoryViewModel(NotificationType notificationType) :
            base(notificationType)
        {
            NotificationSetting processMonitorSetting = notificationType.GetTrigger(NotificationTriggerType.StopProcessMonitor);

            // A missing or null CheckState counts as not closed; only an explicit true sets
            // Closed.
            Closed = (processMonitorSetting.CheckState.HasValue && processMonitorSetting.CheckState.Value);

            FillBrowserEntries(notificationType);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts from the NotificationTypeFilesSizeViewModel conversion, then adds Closed as the
        /// StopProcessMonitor trigger and one browser setting per matched entry.
        /// </summary>
        public static explicit operator NotificationType(NotificationTypeBrowserHistoryViewModel viewModel)
        {
            NotificationType retVal = (NotificationType)(NotificationTypeFilesSizeViewModel)viewModel;

            NotificationSetting processMonitorSetting =
                new NotificationSetting(viewModel.Closed, null);

            retVal.AddTrigger(NotificationTriggerType.StopProcessMonitor, processMonitorSetting);

            if (viewModel.BrowserEntries != null)
            {
                NotificationSetting entrySetting = null;

                foreach (var listEntry in viewModel.BrowserEntries)
                {
                    
                    // Each entry's Value is the browser id. The entry whose display name maps back
                    // to that id supplies the state, read from Tag as a nullable bool, so a null
                    // Tag stores a null CheckState.
                    var browserId = (string)listEntry.Value;

                    var entry = viewModel.BrowserEntries
                        .FirstOrDefault(entry => GetBrowserIdFromDisplayName(entry.DisplayValue) == browserId);
                    if (entry != null)
                    {
                        entrySetting = new NotificationSetting();
                        entrySetting.CheckState = (bool?)entry.Tag;
                        retVal.AddBrowserSetting(browserId, entrySetting);
                    }
                }
            }

            return retVal;
        }

        public override void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            // Base fields are copied first and the type check comes after, so a view model of
            // another type has already updated them when TypeAccessException is thrown.
            base.UpdateFrom(viewModel, false);
            var notification = viewModel as NotificationTypeBrowserHistoryViewModel;

            if (notification != null)
            {
                 Closed = notification.Closed;

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    BrowserEntries.Clear();
                }));
                // The other view model is converted to a NotificationType and read back, which
                // copies its browser states into entries rebuilt from the current task elements.
                FillBrowserEntries((NotificationType)notification);
            }
            else
                throw new TypeAccessException(
                    $"View model is an object of type {viewModel.GetType()}");
        }

        public override void RaisePropertiesChanged()
        {
            base.RaisePropertiesChanged();

            this.RaisePropertyChanged(nameof(Closed));
            // Closed is an auto-property that raises nothing when set, so bindings see a new value
            // only through this call.
            this.RaisePropertyChanged(nameof(BrowserEntries));
        }

        public override IViewModel Clone()
        {
            // Builds a new instance from the converted NotificationType instead of copying fields.
            // The clone's entries therefore come from the current task elements and carry only the
            // states the conversion wrote.
            return new NotificationTypeBrowserHistoryViewModel((NotificationType)this);
        }

        #endregion

        #region Properties
        public bool Closed { get; set; } = false;
        /// <summary>
        /// False for an empty list; true once any entry's TagBoolean is set.
        /// </summary>
        public bool IsAnyBrowserSelected => this.BrowserEntries.Any(entry => entry.TagBoolean);
        /// <summary>
        /// A public field created once; refills clear and add to this same instance, so bindings
        /// keep observing one collection.
        /// </summary>
        public ObservableCollection<CheckedListEntry> BrowserEntries = new ObservableCollection<CheckedListEntry>();
        #endregion

        #region Static Methods

        public static string GetDisplayNameFromBrowserId(string browserId)
        {
            // Reaches the current user's WipeInternetHistory task through the main view model
            // registered in SimpleIoc; a missing task set or task leaves the list null.
            IList<TaskElement> taskElements = SimpleIoc.Default.GetInstance<BCWipeMainViewModel>().Model.ComputerState.CurrentUser.TaskSetUserHistory
                                                     ?.GetTask(BCWipe.Model.DAL.Tasks.Task.TaskType.WipeInternetHistory)?.Elements;
            var element = taskElements
                ?.FirstOrDefault(element => element.Id == browserId);
            if (element == null)
            {
                // An id with no matching element, or with no task at all, is shown as the id
                // itself.
                return browserId;
            }

            return element.DisplayName;
        }

        public static string GetBrowserIdFromDisplayName(string displayName)
        {
            IList<TaskElement> taskElements = SimpleIoc.Default.GetInstance<BCWipeMainViewModel>().Model.ComputerState.CurrentUser.TaskSetUserHistory
                                                     ?.GetTask(BCWipe.Model.DAL.Tasks.Task.TaskType.WipeInternetHistory)?.Elements;
            var element = taskElements
                ?.FirstOrDefault(element => element.DisplayName == displayName);
            if (element == null)
            {
                // The inverse lookup: a name with no matching element is returned as given, and
                // with duplicate display names the first element's id wins.
                return displayName;
            }

            return element.Id;
        }
        #endregion

        public void FillBrowserEntries(
            NotificationType notificationType)
        {
            // Clearing runs synchronously on the UI thread through the dispatcher, because the
            // collection is bound to the view.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                BrowserEntries.Clear();
            }));

            // With a null notification type the list is only cleared, and the change is still
            // raised at the end.
            if (notificationType != null)
            {
                //Load all browser history elements.
                var browserElements =
                    MainViewModel.Model.ComputerState?.CurrentUser?.TaskSetUserHistory
                                                     ?.GetTask(BCWipe.Model.DAL.Tasks.Task.TaskType.WipeInternetHistory)?.Elements;
                if (browserElements != null)
                {
                    foreach (var browserElement in browserElements)
                    {
                        // Each entry is added in its own dispatcher call; the state it is created
                        // with is replaced below when a stored setting exists.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            BrowserEntries.Add(new CheckedListEntry(
                                browserElement.Id,
                                 GetDisplayNameFromBrowserId(browserElement.Id),
                                 true, null));
                        }));
                    }

                    //Fill in notification's browser settings.
                    if (notificationType != null && notificationType.BrowserSettings != null)
                    {
                        foreach (var browserElement in browserElements)
                        {
                            // Entries are matched by Value (the browser id) and settings by key; a
                            // browser with no stored setting keeps its initial state.
                            var entry = BrowserEntries.FirstOrDefault(entry => (string)entry.Value == browserElement.Id);
                            var kvp = notificationType.BrowserSettings.FirstOrDefault(kvp => kvp.Key == browserElement.Id);

                            if (entry != null)
                            {
                                // FirstOrDefault over key/value pairs yields a default pair with a
                                // null key when nothing matches, so comparing with default detects
                                // no match. Example: settings for ids a and b, elements a and c:
                                // entry a takes a's CheckState, entry c stays as created.
                                if (!kvp.Equals(default(KeyValuePair<string, NotificationSetting>)))
                                {
                                    entry.Tag = kvp.Value.CheckState;
                                }

                            }
                        }
                    }
                }
            }
            // Raised even though the field still holds the same instance, so bindings re-read the
            // list.
            RaisePropertyChanged(nameof(BrowserEntries));
        }
    }
}
