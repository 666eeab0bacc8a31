/*
 * Code-behind for a list of mutually exclusive options that belong to one group element. It keeps
 * the radio button list enabled only while the element's State is on, and it saves a newly chosen
 * option. It subscribes to the view model's PropertyChanged during rendering and unsubscribes when
 * the data context changes. A change to CheckedRadioButton or State rebuilds the radio buttons by
 * resetting the list's data context on the dispatcher. A check, made either on a radio button or
 * on its label button, reaches RadioButton_Checked, which compares it with the stored privacy
 * state and, inside both locks, records the choice and saves the element.
 */
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.PrivacyGuardGui.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using RadioButton = System.Windows.Controls.RadioButton;
using UserControl = System.Windows.Controls.UserControl;

namespace Jalsalio.UI.PrivacyGuardGui.View.Controls
{
    /// <summary>
    /// Interaction logic for ControlMutuallyExclusive.xaml
    /// </summary>
    public partial class ControlMutuallyExclusive : UserControl
    {
        public GroupElementViewModel ViewModel => DataContext as GroupElementViewModel;


        public ControlMutuallyExclusive()
        {
            InitializeComponent();
            // This pairs with the subscription in OnRender, so a view model that has been replaced
            // no longer drives this control.
            DataContextChanged += (s, e) =>
            {
                if (e.OldValue is GroupElementViewModel oldViewModel)
                {
                    oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                }
            };
        }


        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (ViewModel != null)
            {
                ItemsControlRadioButtons.IsEnabled = ViewModel.State;
                // Removing the handler before adding it keeps at most one copy attached, however
                // often rendering runs.
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GroupElementViewModel.CheckedRadioButton))
            {
                RebindDataContexts();
            }
            else if (e.PropertyName == nameof(GroupElementViewModel.State))
            {
                RebindDataContexts();
            }
            // This runs for every property change, not only the two above. It is queued, so it
            // reads State after earlier queued work such as a rebuild.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (ViewModel != null)
                {
                    ItemsControlRadioButtons.IsEnabled = ViewModel.State;
                }
            }));
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null && !ViewModel.SuppressSaveLoad)
            {
                try
                {
                    // The sender's data context is the option that was checked.
                    RadioButtonViewModel id = (sender as RadioButton).DataContext as RadioButtonViewModel;
                    // Checked is raised too when a rebuilt radio button takes IsChecked from its
                    // binding (the binding has already written the view model): only an option
                    // that is not the stored choice of an element that is on is saved.
                    var stored = ViewModel.MainViewModel.Model.PrivacyState.GetGroupElement(ViewModel.Group?.Category?.Id, ViewModel.Group?.Id, ViewModel.Id);
                    // A null option, an element that is not stored as on, or an option that is
                    // already the stored choice stops here. For example, if option 2 is stored for
                    // an element that is on, checking option 2 returns, while checking option 3
                    // goes on to save.
                    if (id == null || stored?.State != true || stored.RadioButton == id.Id)
                    {
                        return;
                    }
                    // The view model is updated and the IsChecked notice is raised before
                    // SaveGroupElement runs, and the save is nested inside the model's own Lock.
                    ViewModel.MainViewModel.Lock(new Action(() =>
                    {
                        ViewModel.CheckRadioButton(id.Id);
                        ViewModel.RaisePropertyChanged("IsChecked");
                        ViewModel.MainViewModel.Model.Lock(new Action(() =>
                        {
                            ((Jalsalio.UI.PrivacyGuardGui.ViewModel.MainViewModel)(object)ViewModel.MainViewModel).SaveGroupElement(ViewModel);
                        }));
                    }));
                }
                catch (ArgumentException ex)
                {
                    // Only an ArgumentException is caught. It is logged, and a generic error
                    // message is shown through the main window, while any other exception
                    // propagates.
                    Jalsalio.UI.Windows.Diagnostics.DebugLogger.Instance.Log(ex, false, 30);
                    var message = new Jalsalio.UI.MVVM.ViewModel.ViewMessage();
                    message.Text = "Error setting value.";
                    message.Kind = Jalsalio.UI.MVVM.ViewModel.ViewMessage.MessageKind.Error;
                    (Application.Current.MainWindow as Jalsalio.UI.MVVM.View.IMainView).ShowSimpleMessage(message, null);
                }
            }
        }

        public void RebindDataContexts()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Setting the data context to null and back makes the items control regenerate its
                // radio buttons, so their IsChecked bindings are read again. Nothing happens while
                // the control has no data context.
                if (ItemsControlRadioButtons.DataContext != null)
                {
                    object dataBackup = ItemsControlRadioButtons.DataContext;
                    ItemsControlRadioButtons.DataContext = null;
                    ItemsControlRadioButtons.DataContext = dataBackup;
                }
            }));
        }
        private void ButtonRadioText_Click(object sender, RoutedEventArgs e)
        {
            RadioButtonViewModel radioButtonViewModel = (sender as Button).DataContext as RadioButtonViewModel;
            // Clicking the label text selects its option, and an already checked option is left as
            // it is. The view model's IsChecked raises nothing itself: the raise checks the bound
            // radio button, whose Checked handler saves the choice.
            if (!radioButtonViewModel.IsChecked)
            {
                radioButtonViewModel.IsChecked = true;
                radioButtonViewModel.RaisePropertyChanged(nameof(RadioButtonViewModel.IsChecked));
            }
        }
    }
}
