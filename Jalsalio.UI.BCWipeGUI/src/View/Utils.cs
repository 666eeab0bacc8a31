/*
 * Opens the program's modal dialogs for viewing and editing task sets and for the wipe-free-space
 * and history shortcuts, and builds localized arrays of day, month and ordinal names from
 * DisplayString. Each dialog method saves the current thread's UI culture and switches it with
 * CommonUtils.SetCurrentThreadUICulture. It then builds the window with the given owner and
 * restores the saved culture in a finally block, even when the window throws. Exceptions are
 * logged through Logger and become a false result, so callers learn only whether the dialog was
 * accepted. The edit dialog also writes its result into the shared MainViewModel, resolved from
 * the SimpleIoc container, and saves it there.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.BCWipeGUI.View.Shortcuts;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.History;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

namespace Jalsalio.UI.BCWipeGUI.View
{
    /// <summary>
    /// Holds no state of its own; the shared state it touches is the MainViewModel and
    /// DisplayString resolved from SimpleIoc.
    /// </summary>
    public class Utils
    {
        #region Properties

        /// <summary>
        /// Pack URI prefix: a file name appended to it resolves to an image under View/Images/Icons
        /// in the BCWipeGUI assembly.
        /// </summary>
        public const string IconsPath = "/BCWipeGUI;component/View/Images/Icons/";

        /// <summary>
        /// Resolved from the SimpleIoc container on every access rather than cached, so each use
        /// sees the instance registered there.
        /// </summary>
        private static MainViewModel MainViewModel => SimpleIoc.Default.GetInstance<MainViewModel>();

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Runs a task set through WindowTaskRunningState. Interactive mode shows a modal dialog
        /// and returns true only when it is accepted. Silent mode returns true without any user
        /// input. Any exception is logged and yields false.
        /// </summary>
        public static bool ShowWindowTaskSetView(TaskSetViewModel taskSetViewModel, Window owner = null, bool silent = false)
        {
            // Captured before the switch so the finally block can put the caller's culture back.
            var cultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture();
                
                if (!silent)
                {
                    // The interactive path reads owner.Left and owner.Top, so it needs a non-null
                    // owner even though the parameter defaults to null; for an owner at (100, 200)
                    // the window opens at (152, 252).
                    var windowTask = new WindowTaskRunningState(taskSetViewModel)
                    {
                        Owner = owner,
                        Left = owner.Left + 52,
                        Top = owner.Top + 52,
                    };

                    // ShowDialog blocks until the window closes; both its result and DialogResult
                    // must be true, so a window closed without setting DialogResult to true counts
                    // as declined.
                    if (windowTask.ShowDialog() == true && windowTask?.DialogResult == true)
                    {
                        return true;
                    }

                    return false;
                }
                
                // Silent mode builds the window, starts verbose mode on the task set, then shows
                // and closes the window straight away and reports true without waiting for any
                // result.
                var windowTaskSilent = new WindowTaskRunningState(taskSetViewModel);
                taskSetViewModel.StartVerboseMode();
                windowTaskSilent.Visibility = Visibility.Hidden;
                windowTaskSilent.Owner = owner;
                windowTaskSilent.Show();
                windowTaskSilent.Close();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(cultureInfo);
            }

            return false;
        }
        
        /// <summary>
        /// Opens WindowTaskProperties to create, copy or edit a task set. Whether or not the user
        /// accepts, the dialog's view model becomes the selected task set in MainViewModel, but
        /// only acceptance saves it through CommandSaveSelectedTaskSet. Returns DialogResult, or
        /// false after a logged exception.
        /// </summary>
        public static bool ShowWindowTaskSetEdit(TaskSetViewModel taskSetViewModel, bool isCreation = false, bool isCopy = false, Window owner = null, bool skipNameUniquenessCheck = false, double left = -1, double top = -1)
        {
            WindowTaskProperties windowTaskProperties = null;
            var cultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture();

                // The log-writing option is taken from the application's default setting only when
                // isCreation is set; otherwise the value already on the task set is kept.
                if (isCreation && taskSetViewModel.OptionsViewModel != null)
                {
                    taskSetViewModel.OptionsViewModel.WriteLog = MainViewModel.AppSettingsViewModel.WriteLogFilesByDefault;
                }
                
                windowTaskProperties = new WindowTaskProperties(owner as MainWindow, taskSetViewModel, isCreation, isCopy, skipNameUniquenessCheck){
                    Owner = owner
                };

                // Both coordinates must be non-negative to be applied, so the default -1 for
                // either leaves the window where its own settings place it.
                if (left >= 0 && top >= 0)
                {
                    windowTaskProperties.Left = left;
                    windowTaskProperties.Top = top;
                }

                windowTaskProperties.AllowsTransparency = true;
                windowTaskProperties.WindowTransitionsEnabled = false;

                // Re-enables the owner's own owner when this dialog closes, undoing the disable
                // done when the fade-in finishes.
                windowTaskProperties.Closed += (sender, e) =>
                {
                    if (owner.Owner != null)
                    {
                        owner.Owner.IsEnabled = true;
                    }
                };

                // Starts fully transparent and fades to opacity 1 over 0.25 seconds; WPF applies
                // window opacity only because AllowsTransparency was set above.
                windowTaskProperties.Opacity = 0;
                DoubleAnimation da = new DoubleAnimation(1, TimeSpan.FromSeconds(0.25));
                // When the fade ends, and only if the owner has an owner of its own, that outer
                // window is disabled and the owner is hidden, leaving the new dialog in front.
                da.Completed += (s, _) =>
                {
                    if (owner.Owner != null)
                    {
                        owner.Owner.IsEnabled = false;
                        owner.Visibility = Visibility.Hidden;
                    }
                };

                windowTaskProperties.BeginAnimation(UIElement.OpacityProperty, da);

                // On acceptance the view model is marked displayed and notifications are raised;
                // nameof yields only the last identifier, so the names sent are IsDisplayed,
                // ScheduleViewModel and DaysOfWeek.
                if (windowTaskProperties.ShowDialog() == true)
                {
                    windowTaskProperties.ViewModel.IsDisplayed = true;
                    windowTaskProperties.ViewModel.RaisePropertyChanged(nameof(MainViewModel.SelectedTaskSetViewModel.IsDisplayed));
                    if (isCreation)
                    {
                        windowTaskProperties.ViewModel.RaisePropertyChanged(nameof(MainViewModel.SelectedTaskSetViewModel.ScheduleViewModel));
                        windowTaskProperties.ViewModel.ScheduleViewModel.RaisePropertyChanged(nameof(MainViewModel.SelectedTaskSetViewModel.ScheduleViewModel.DaysOfWeek));
                        // A plain creation is also passed to
                        // MainViewModel.UpdateTaskSetViewModelFrom; a copy is not.
                        if (!isCopy)
                        {
                            MainViewModel.UpdateTaskSetViewModelFrom(windowTaskProperties.ViewModel);
                        }
                    }

                    windowTaskProperties.ViewModel.UpdateCheckedItemsViews();
                    MainViewModel.SelectedTaskSetViewModel = windowTaskProperties.ViewModel;
                    // NextExecutionTimeFixed is set from the current display value and then
                    // announced so bindings re-read it.
                    MainViewModel.SelectedTaskSetViewModel.NextExecutionTimeFixed = MainViewModel.SelectedTaskSetViewModel.NextExecutionTimeDisplay;
                    MainViewModel.SelectedTaskSetViewModel.RaisePropertyChanged(nameof(MainViewModel.SelectedTaskSetViewModel.NextExecutionTimeFixed));

                    // After acceptance the view flag is cleared, and the task set list is
                    // refreshed only for new items. The save command runs last, once the selection
                    // already points at the edited view model.
                    MainViewModel.EnabilityFlags.ViewSelectedTaskSet = false;
                    if (isCreation)
                    {
                        MainViewModel.TaskSetViewModelsView?.Refresh();
                    }

                    MainViewModel.CommandSaveSelectedTaskSet.Execute(null);
                }
                else
                {
                    // Declined or closed: the same selection steps run, but nothing is marked
                    // displayed and no save is issued.
                    windowTaskProperties.ViewModel.UpdateCheckedItemsViews();
                    MainViewModel.SelectedTaskSetViewModel = windowTaskProperties.ViewModel;
                    MainViewModel.SelectedTaskSetViewModel.NextExecutionTimeFixed = MainViewModel.SelectedTaskSetViewModel.NextExecutionTimeDisplay;
                    MainViewModel.SelectedTaskSetViewModel.RaisePropertyChanged(nameof(MainViewModel.SelectedTaskSetViewModel.NextExecutionTimeFixed));
                }

                // DialogResult is read again instead of reusing the ShowDialog value; both are
                // true only when the dialog was accepted.
                return windowTaskProperties?.DialogResult == true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(cultureInfo);
            }

            return false;
        }

        /// <summary>
        /// Edits a copy: a new VolumeViewModel is built from the volume cast to Volume, and the
        /// dialog works on that copy. Only ThresholdSizeMb is written back, and only on acceptance,
        /// so cancelling leaves volumeViewModel unchanged.
        /// </summary>
        public static bool ShowWindowShortcutWipeFreeSpace(VolumeViewModel volumeViewModel, TaskSetViewModel taskSetViewModel, Window owner = null)
        {
            WindowWipeFreeSpace windowWipeFreeSpace = null;
            var cultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture();
                
                var volumeViewModelDummy = new VolumeViewModel((Volume)volumeViewModel);
                windowWipeFreeSpace = new WindowWipeFreeSpace(volumeViewModelDummy, taskSetViewModel, owner as MainWindow)
                {
                    Owner = owner
                };
                
                if (windowWipeFreeSpace.ShowDialog() == true)
                {
                    volumeViewModel.ThresholdSizeMb = volumeViewModelDummy.ThresholdSizeMb;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(cultureInfo);
            }

            // If construction threw, the window is still null and the null-conditional makes the
            // result false.
            return windowWipeFreeSpace?.DialogResult == true;
        }

        /// <summary>
        /// Shows the internet-history shortcut dialog, passing the WipeInternetHistory string from
        /// the container's DisplayString; the ShowDialog value is ignored and DialogResult is read
        /// after the finally block.
        /// </summary>
        public static bool ShowWindowShortcutHistoryInternet(ShortcutHistoryViewModel historyViewModel, TaskSetViewModel taskSetViewModel,
            Window owner = null)
        {
            WindowWipeInternetHistory windowWipeInternetHistory = null;
            var cultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture();

                var displayString = SimpleIoc.Default.GetInstance<DisplayString>();
                windowWipeInternetHistory = new WindowWipeInternetHistory(historyViewModel, taskSetViewModel, owner as MainWindow,
                    displayString.WipeInternetHistory)
                {
                    Owner = owner
                };

                windowWipeInternetHistory.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(cultureInfo);
            }

            return windowWipeInternetHistory?.DialogResult == true;
        }

        /// <summary>
        /// Same pattern as the internet-history dialog, using WindowWipeLocalHistory and the
        /// WipeLocalHistory string.
        /// </summary>
        public static bool ShowWindowShortcutHistoryLocal(ShortcutHistoryViewModel historyViewModel, TaskSetViewModel taskSetViewModel,
            Window owner = null)
        {
            WindowWipeLocalHistory windowWipeWindowsHistory = null;
            var cultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture();

                var displayString = SimpleIoc.Default.GetInstance<DisplayString>();
                windowWipeWindowsHistory = new WindowWipeLocalHistory(historyViewModel, taskSetViewModel, owner as MainWindow,
                    displayString.WipeLocalHistory)
                {
                    Owner = owner
                };

                windowWipeWindowsHistory.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(cultureInfo);
            }

            return windowWipeWindowsHistory?.DialogResult == true;
        }

        /// <summary>
        /// Same pattern again for WindowGroupShortcutHistory, which is also given the
        /// WipeLocalHistory string.
        /// </summary>
        public static bool ShowWindowShortcutHistoryGroup(ShortcutHistoryViewModel historyViewModel, TaskSetViewModel taskSetViewModel,
            Window owner = null)
        {
            WindowGroupShortcutHistory windowShortcuts = null;
            var cultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                CommonUtils.SetCurrentThreadUICulture();

                var displayString = SimpleIoc.Default.GetInstance<DisplayString>();
                windowShortcuts = new WindowGroupShortcutHistory(historyViewModel, taskSetViewModel, owner as MainWindow, displayString.WipeLocalHistory)
                {
                    Owner = owner
                };

                windowShortcuts.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(ex);
            }
            finally
            {
                CommonUtils.SetCurrentThreadUICulture(cultureInfo);
            }

            return windowShortcuts?.DialogResult == true;
        }

        #endregion
        
        #region Other Methods

        /// <summary>
        /// Seven full day names starting with Monday, so index 0 is Monday and 6 is Sunday, unlike
        /// System.DayOfWeek where Sunday is 0.
        /// </summary>
        public static string[] GetWeekDaysLong(DisplayString displayString)
        {
            return new[] {
                displayString.Monday,
                displayString.Tuesday,
                displayString.Wednesday,
                displayString.Thursday,
                displayString.Friday,
                displayString.Saturday,
                displayString.Sunday
            };
        }
        
        /// <summary>
        /// Abbreviated day names in the same Monday-first order as GetWeekDaysLong, so the two
        /// arrays can share an index.
        /// </summary>
        public static string[] GetWeekDaysShort(DisplayString displayString)
        {
            return new[] {
                displayString.MondayShort,
                displayString.TuesdayShort,
                displayString.WednesdayShort,
                displayString.ThursdayShort,
                displayString.FridayShort,
                displayString.SaturdayShort,
                displayString.SundayShort
            };
        }
        
        /// <summary>
        /// Five ordinal labels: indexes 0 to 3 are First to Fourth and index 4 is Last, not a
        /// fifth.
        /// </summary>
        public static string[] GetItemsInARow(DisplayString displayString)
        {
            return new[] {
                displayString.First,
                displayString.Second,
                displayString.Third,
                displayString.Fourth,
                displayString.Last
            };
        }
        
        /// <summary>
        /// Twelve month names from January at index 0, so month number m maps to index m - 1; for
        /// example, 3 maps to index 2, March.
        /// </summary>
        public static string[] GetYearMonthsLong(DisplayString displayString)
        {
            return new[] {
                displayString.January,
                displayString.February,
                displayString.March,
                displayString.April,
                displayString.May,
                displayString.June,
                displayString.July,
                displayString.August,
                displayString.September,
                displayString.October,
                displayString.November,
                displayString.December
            };
        }

        #endregion
    }
}
