/*
 * Code-behind for a group element row with an on/off switch and action buttons, bound to a
 * GroupElementViewModel through its DataContext. When the user clicks the switch, the view model's
 * State flips and the main view model is asked to save that element. A Perform or Wipe action
 * button runs the view model's PerformAction under a wait cursor, with the thread UI culture
 * changed and then restored. Each failure type is logged and shown as a message. On success the
 * result is reported or the external wipe GUI is launched for the generated task set. A Process
 * button calls ProcessAction instead.
 */
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.PrivacyGuardGui.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using MahApps.Metro.Controls;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MessageBox = Jalsalio.UI.UserControls.MessageBox;

namespace Jalsalio.UI.PrivacyGuardGui.View.Controls
{
    /// <summary>
    /// Interaction logic for ControlElementBoolean.xaml
    /// </summary>
    public partial class ControlElementBoolean : UserControl
    {
        /// <summary>
        /// Uses same as BCWipe and CSM
        /// </summary>
        public const string BCWipeArgViewTaskSetPrefix = "VIEWTASKSET:";
        
        /// <summary>
        /// Looked up in the default SimpleIoc container on every read; here it only supplies the
        /// format string for the launch-failure message.
        /// </summary>
        public DisplayStringPrivacyGuard2 DisplayString => SimpleIoc.Default.GetInstance<DisplayStringPrivacyGuard2>();
        /// <summary>
        /// Null when DataContext is not a GroupElementViewModel, and the handlers below use it
        /// without a check, so they need the XAML binding to supply one.
        /// </summary>
        public GroupElementViewModel ViewModel => (DataContext as GroupElementViewModel);
        DateTime _lastTimeSaved = DateTime.MinValue;

        public ControlElementBoolean()
        {
            InitializeComponent();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);            
        }

        void ToggleSwitchOn_Toggled(object sender, RoutedEventArgs e)
        {
            // While SuppressSaveLoad is set, a toggle is neither applied to the view model nor
            // saved.
            if (ViewModel.SuppressSaveLoad) return;
            // Only toggles made with the pointer over the switch are acted on; a Toggled event
            // raised while the mouse is elsewhere changes nothing here.
            if (!(sender as ToggleSwitch).IsMouseOver) return;
            
            // Inverts the view model's State instead of reading the switch's value, e.g. State
            // true becomes false, and that new value is what gets saved.
            ViewModel.SetState(!ViewModel.State);
            // Only an ArgumentException from the save is caught and shown; State has already been
            // changed in the view model by then, whether or not the save succeeds.
            try
            {
                (ViewModel.MainViewModel as MainViewModel).SaveGroupElement(ViewModel);

                // Records when the element was last saved from this switch.
                _lastTimeSaved = DateTime.Now;
            }
            catch (ArgumentException)
            {
                MessageBox.Show("Failed saving group element value.", MessageBoxImage.Exclamation);
            }
        }

        void ButtonAction_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the ActionViewModel for that item, and its Type
            // picks one of the two branches below.
            var actionViewModel = (sender as Button).DataContext as ActionViewModel;
            
            // Both wipe types share this path. Process is handled below, and any other type
            // does nothing.
            if (actionViewModel.Type == BCWipe.Shared.PrivacyGuard.Model.DAL.ActionType.Perform
                || actionViewModel.Type == BCWipe.Shared.PrivacyGuard.Model.DAL.ActionType.Wipe)
            {
                try
                {
                    // Without the wipe tool installed, the user must confirm standard Windows
                    // deletion in a dialog; a dialog closed with false or no result (null) returns
                    // with nothing done.
                    if (!BCWipe.Shared.PrivacyGuard.SoftwareUtils.IsBCWipeInstalled)
                    {
                        bool? dialogResult = new WindowBCWipeInfo(
                                    "Files deleted in Windows can be recovered.", 
                                    "To secure your privacy and erase files beyond recovery,",
                                    "To delete the data using the standard Windows approach (less secure), click Continue."
                                    ).ShowDialog();
                        if (!dialogResult.HasValue || !dialogResult.Value)
                        {
                            return;
                        }
                    }

                    // Holds PerformAction's three-valued result; it keeps its initial false only
                    // if an exception interrupts the call, and every catch below returns in that
                    // case.
                    bool? actionPerformed = false;
                    // Kept so the finally block can restore the thread's UI culture whatever way
                    // the inner try ends.
                    var previousCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                    try
                    {
                        Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(null);

                        //Temporary cursor override for main application window
                        Application.Current.Dispatcher.Invoke(
                            new Action(() => {
                                // Dispatcher.Invoke runs synchronously, so the application-wide
                                // wait cursor is set before PerformAction starts; if this handler
                                // is already on the UI thread the delegate runs inline.
                                Mouse.OverrideCursor = Cursors.Wait;
                            }));

                        // PerformAction returns its result directly, so the wait cursor stays up
                        // until it returns or throws.
                        actionPerformed = ViewModel.PerformAction();
                    
                    }
                    catch (ApplicationException appEx)
                    {
                        //Unable to connect to Task Manager
                        if (appEx.InnerException != null && appEx.InnerException.GetType() == typeof(SystemException))
                        {
                            // The inner exception's exact type is compared with GetType, so only a
                            // plain SystemException gets the connection message; a subclass, or no
                            // inner exception at all, falls to the generic failure message below.
                            Jalsalio.UI.Windows.Logger.Instance.Log("Cannot perform application action. " + (appEx.InnerException != null ? appEx.InnerException.Message : string.Empty));
                            MessageBox.Show("Cannot connect to Task Manager service. Please reboot your computer.", System.Windows.MessageBoxImage.Error);
                        }
                        else
                        {
                            Jalsalio.UI.Windows.Logger.Instance.Log(appEx, true);
                            MessageBox.Show("Operation failed to complete.", System.Windows.MessageBoxImage.Error);
                        }
                        // Each catch in this block returns, so the result messages after the
                        // finally block are skipped on failure, while the finally block still
                        // clears the cursor and restores the culture.
                        return;
                    }
                    catch (System.TimeoutException tEx)
                    {                        
                        Jalsalio.UI.Windows.Logger.Instance.Log(string.Format("Status log on event packet sent to Task Manager service processing timeout elapsed: {0}", tEx));
                        MessageBox.Show("BCWipe engine failed to respond. Please reboot your computer.", System.Windows.MessageBoxImage.Error);
                        return;
                    }
                    catch (System.NotSupportedException nsEx)
                    {
                        Jalsalio.UI.Windows.Logger.Instance.Log(nsEx, true);
                        MessageBox.Show("BCWipe engine is already running, use main utility interface.", MessageBoxImage.Exclamation);
                        return;
                    }
                    catch (PathTooLongException ptEx)
                    {
                        Jalsalio.UI.Windows.Logger.Instance.Log(ptEx, false);
                        MessageBox.Show("Some files to be processed have invalid paths therefore wiping task was not created.", MessageBoxImage.Exclamation);
                        return;
                    }
                    catch (InvalidOperationException iEx)
                    {
                        // An InvalidOperationException from PerformAction is handled here, so the
                        // outer handler of the same type only sees ones thrown elsewhere in the
                        // outer try, such as by ShowDialog or in the success branch.
                        Jalsalio.UI.Windows.Logger.Instance.Log(iEx, false);
                        MessageBox.Show("Failed to delete some files due to security or I/O error.", MessageBoxImage.Exclamation);
                        return;
                    }
                    catch (UnauthorizedAccessException unEx)
                    {
                        //Some files will be deleted during reboot only
                        Jalsalio.UI.Windows.Logger.Instance.Log(unEx, false);
                        MessageBox.Show("Some files will be deleted after reboot only.", MessageBoxImage.Exclamation);
                        return;
                    }
                    catch (SystemException sEx)
                    {
                        //Unable to connect to Task Manager
                        Jalsalio.UI.Windows.Logger.Instance.Log(sEx, true);
                        // This handler must stay after the TimeoutException, NotSupportedException,
                        // PathTooLongException, InvalidOperationException and
                        // UnauthorizedAccessException handlers. All five derive from
                        // SystemException, and C# rejects a derived catch placed after its base.
                        MessageBox.Show("Could not establish BCWipe Task Manager connection. Please reboot your computer.", System.Windows.MessageBoxImage.Error);
                        return;
                    }
                    finally
                    {
                        //Remove temporary cursor override
                        Application.Current.Dispatcher.Invoke(
                            new Action(() => {
                                // Setting OverrideCursor back to null lets each element show its
                                // own cursor again.
                                Mouse.OverrideCursor = null;
                            }));

                        // Runs after every exit from the try, including the early returns above,
                        // so the culture set before PerformAction never outlives this handler.
                        Jalsalio.UI.Windows.Utils.SetCurrentThreadUICulture(previousCulture);
                    }

                    // actionPerformed has three outcomes: false means nothing was found, true
                    // means the action ran, and null gives the generic success message.
                    //Application action performed? 
                    if (actionPerformed != null && !actionPerformed.Value)
                    {
                        //No files detected
                        MessageBox.Show("No files/folders detected.", MessageBoxImage.Information);
                        return;                            
                    }
                    else if (actionPerformed != null && actionPerformed.Value)
                    {
                        // With no wipe tool installed, success is reported with the view model's
                        // own completion text; otherwise the external GUI is opened on the task
                        // set just generated.
                        if (!BCWipe.Shared.PrivacyGuard.SoftwareUtils.IsBCWipeInstalled)
                        {
                            MessageBox.Show(ViewModel.GetActionSuccessfullyCompletedMessage(), MessageBoxImage.Information);                                
                        }
                        else
                        {
                            string bcWipeGuiPath = Jalsalio.UI.PrivacyGuardGui.Utils.Application.GetFilePathBCWipeGuiExe();
                            // A missing GUI path is only logged; the user sees no message and
                            // nothing is launched.
                            if (bcWipeGuiPath == null)
                            {
                                Jalsalio.UI.Windows.Logger.Instance.Log("BCWipeGUI.exe not found");
                                return;
                            }
                            //Attempt to launch BCWipe GUI
                            var previousCulture2 = System.Threading.Thread.CurrentThread.CurrentUICulture;
                            try
                            {
                                // The launch runs under the invariant UI culture, and the finally
                                // block puts back previousCulture2 whether or not it succeeds.
                                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
                                // Uses the task-set id set by the PerformAction call above, so
                                // this launch must come after that call.
                                Jalsalio.UI.PrivacyGuardGui.Utils.Application.StartBCWipeGui(ViewModel.PerformActionGeneratedTaskSetId);                                    
                            }
                            catch (FileNotFoundException fEx)
                            {
                                Jalsalio.UI.Windows.Logger.Instance.Log(fEx, false);
                                MessageBox.Show("BCWipeGUI.exe not found", MessageBoxImage.Error);
                            }
                            catch (System.Security.SecurityException secEx)
                            {
                                Jalsalio.UI.Windows.Logger.Instance.Log(secEx, false);
                                MessageBox.Show(string.Format("File {0} not accessible", bcWipeGuiPath), MessageBoxImage.Error);
                            }
                            catch (System.ComponentModel.Win32Exception wEx)
                            {
                                Jalsalio.UI.Windows.Logger.Instance.Log(wEx, false);
                                // The format string receives the GUI path as its first argument
                                // and an empty string as its second.
                                MessageBox.Show(
                                    string.Format(DisplayString.ErrorWindowsReportedTryingToLaunch,   
                                        bcWipeGuiPath,                                                
                                        string.Empty),
                                    MessageBoxImage.Error);
                            }
                            catch (SystemException sysEx)
                            {
                                // Any other SystemException from the launch is only logged, and no
                                // message box is shown; the catch for Exception below handles the
                                // rest.
                                Jalsalio.UI.Windows.Logger.Instance.Log(sysEx, true);
                            }
                            catch (Exception ex)
                            {
                                Jalsalio.UI.Windows.Logger.Instance.Log(ex, true);
                                MessageBox.Show("Error opening BCWipe user interface.", MessageBoxImage.Error);
                            }
                            finally
                            {
                                System.Threading.Thread.CurrentThread.CurrentUICulture = previousCulture2;
                            }
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("The operation completed successfully.", MessageBoxImage.Information);
                    }
                }
                catch (ArgumentException )
                {
                }
                catch (InvalidOperationException ioEx)
                {
                    // Shows the exception's own message as the only feedback for this case.
                    MessageBox.Show(ioEx.Message, MessageBoxImage.Exclamation);
                }             
            }
            else if (actionViewModel.Type == BCWipe.Shared.PrivacyGuard.Model.DAL.ActionType.Process)
            {
                // ProcessAction runs without the wait cursor, culture change or exception handling
                // used by the branch above.
                ViewModel.ProcessAction();
                MessageBox.Show("Here goes the process action functionality", MessageBoxImage.Information);
                return;
            }
        }

                
        void ToggleSwitchOn_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {            
            // Marking the tunnelling double-click handled stops it from reaching the switch and
            // its children as a double-click.
            e.Handled = true;
        }
    }
}
