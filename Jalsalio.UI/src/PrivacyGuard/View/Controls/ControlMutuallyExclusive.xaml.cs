/*
 * Code-behind for a group element shown as a set of radio buttons that are enabled only while the
 * element's State is true. OnRender and the DataContextChanged handler together keep at most one
 * PropertyChanged subscription on the current view model. A change to CheckedRadioButton or State
 * rebinds the radio list's DataContext, and every change refreshes the list's enabled flag on the
 * dispatcher. Checking a radio button records the option in the view model and asks the main view
 * model to save the element. Clicking an option's text button sets IsChecked on that option's view
 * model.
 */
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.PrivacyGuard.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Jalsalio.UI.PrivacyGuard.View.Controls
{
    /// <summary>
    /// Interaction logic for ControlMutuallyExclusive.xaml
    /// </summary>
    public partial class ControlMutuallyExclusive : UserControl, IDataContextsRebindable
    {
        /// <summary>
        /// GroupElement object should be provided through DataContext
        /// Whenever data context changes, handles for event handlers should be found
        /// </summary>
        public GroupElementViewModel ViewModel => (DataContext as GroupElementViewModel);
        public string RebindingPropertyName => null;
       
        public ControlMutuallyExclusive()
        {
            InitializeComponent();
            // Only the old view model is unsubscribed here; the new one gets its subscription on
            // the next OnRender.
            DataContextChanged += (s, e) =>
            {
                var oldViewModel = e.OldValue as GroupElementViewModel;
                if (oldViewModel != null)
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
                // Removing before adding keeps a single subscription however often OnRender runs;
                // removing a handler that was never added does nothing.
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // CheckedRadioButton and State lead to the same rebinding; any other property only
            // refreshes the enabled flag below.
            if (e.PropertyName == "CheckedRadioButton")
            {
                //RadioButton's IsChecked did bind statically
                RebindDataContexts();
            }
            else if (e.PropertyName == "State")
            {
                RebindDataContexts();
            }

            // Queued so it runs on the UI thread after the current notification, and ViewModel is
            // read again at that time because the DataContext may have changed in between.
            Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(() => {

                    if (ViewModel != null)
                    {
                        ItemsControlRadioButtons.IsEnabled = ViewModel.State;
                    }
                }));
        }

        void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null && !ViewModel.SuppressSaveLoad)
            {
                try
                {
                    RadioButtonViewModel rbViewModel =
                        (sender as RadioButton).DataContext as RadioButtonViewModel;
                    // A sender whose DataContext is not a RadioButtonViewModel is ignored, and
                    // nothing is saved.
                    if (rbViewModel == null) return;

                    // The option is checked in the view model by its Id before the save, so the
                    // saved element carries the new choice.
                    ViewModel.CheckRadioButton(rbViewModel.Id);

                    (ViewModel.MainViewModel as MainViewModel).SaveGroupElement(ViewModel);
                }
                catch (ArgumentException)
                {
                    MessageBox.Show("Failed saving group element radio button option.", MessageBoxImage.Exclamation);
                }                
            }


        }


        /// <summary>
        /// Performs a new binding through null assignment - forces new event handler subscriptions.
        /// </summary>
        public void RebindDataContexts()
        {
            Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(() =>{

                    // Setting DataContext to null and back to the same object makes WPF evaluate
                    // the bindings under the list again, so statically bound IsChecked values pick
                    // up the current state; a null DataContext is left alone.
                    if (ItemsControlRadioButtons.DataContext != null)
                    {
                        var dc2 = ItemsControlRadioButtons.DataContext;
                        ItemsControlRadioButtons.DataContext = null;
                        ItemsControlRadioButtons.DataContext = dc2;
                    }                    
                }));
        }

        void ButtonRadioText_Click(object sender, RoutedEventArgs e)
        {
            var rbViewModel = (sender as Button).DataContext as RadioButtonViewModel;
            // Only an unchecked option is changed, so clicking the text of the already selected
            // option does nothing.
            if (!rbViewModel.IsChecked)
            {
                rbViewModel.IsChecked = true;
            }
        }
    }
}
