/*
 * Builds a free-space wipe shortcut for one volume and manages that volume's reserved-space
 * threshold. The constructor turns free-space wiping on in the passed task set and checks the
 * element whose Id equals the volume path. CreateShortcutTaskSetViewModel then builds a new set
 * from the base class with only that volume checked, and registers it with MainViewModel. Start
 * marks the set for removal after wiping, saves the threshold, selects the set and runs the save
 * command. OpenAdvancedWindow keeps the set only if the edit dialog returns true. The checkbox,
 * slider and ControlReservedSpace all work on VolumeViewModel's threshold properties and re-raise
 * its change notifications so bound text refreshes.
 */
#region Using directives

using Jalsalio.UI.BCWipeGUI.View.Controls;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

#endregion Using directives

namespace Jalsalio.UI.BCWipeGUI.View.Shortcuts
{
  /// <summary>
  /// Interaction logic for WindowWipeFreeSpace.xaml
  /// </summary>
  public partial class WindowWipeFreeSpace: WindowShortcut
  {
    #region Public properties

    /// <summary>
    /// Volume this window configures; assigned in the constructor before any other member reads it.
    /// </summary>
    public VolumeViewModel VolumeViewModel
    {
      get;
      set;
    }

    /// <summary>
    /// Element of the window's own task set whose Id equals the volume path, or null when none
    /// matches; null drops the volume name from the task name and skips narrowing the checked
    /// elements.
    /// </summary>
    public TreeViewElementViewModel TaskVolumeElement
    {
      get;
      set;
    }

    /// <summary>
    /// Copied into VolumeViewModel just before OpenAdvancedWindow closes the window.
    /// </summary>
    public double ReservedSpaceToFreeSpacePercent
    {
      get;
      set;
    }

    #endregion Public properties

    #region Constructor

		public WindowWipeFreeSpace
		(
      VolumeViewModel volumeViewModel,
			TaskSetViewModel viewModel,
			MainWindow mainWindow
		)
			: base(viewModel, mainWindow)
		{
      viewModel.WipeFreeSpaceViewModel.IsTurnedOn = true;
      VolumeViewModel = volumeViewModel;
			// Lookup is by Id against the volume path; the first match wins if several share it.
			TaskVolumeElement = viewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements.FirstOrDefault((TreeViewElementViewModel element) => { return element.Id == VolumeViewModel.Path; });
      // With no matching element only the XAML is loaded: the checkbox, threshold notifications
      // and estimated time are not set up.
      if(TaskVolumeElement == null)
      {
        InitializeComponent();
        return;
      }
      TaskVolumeElement.IsChecked = true;
      InitializeComponent();
      // Raised after InitializeComponent so the newly created bindings read the current threshold
      // values.
      VolumeViewModel.RaisePropertyChanged("ThresholdPercent");
			VolumeViewModel.RaisePropertyChanged("ThresholdSizeMb");
      VolumeViewModel.RaisePropertyChanged("DisplayThresholdPercent");
			VolumeViewModel.RaisePropertyChanged("DisplayThresholdPercentToFreeSpace");
			VolumeViewModel.RaisePropertyChanged("DisplayThresholdSize");
			// Setting IsChecked here raises Checked, but that handler returns early because the
			// checkbox has no keyboard focus, so the saved threshold is not replaced.
			CheckBoxEnableReservedSpace.IsChecked = !VolumeViewModel.IsReservedSpaceThresholdDisabled;
			UpdateEstimatedTime();
		}

		protected override void UpdateEstimatedTime()
		{
			ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
		}

		/// <summary>
		/// Each time WPF renders the window, keyboard focus goes back to ButtonStart.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			ButtonStart.Focus();
		}

    #endregion Constructor

    #region Methods
    #region Shortcut Methods

    /// <summary>
    /// The argument is unused; the name gets " - " and the volume name only when a volume element
    /// was found.
    /// </summary>
    protected override TaskSetViewModel CreateShortcutTaskSetViewModel(String ignored)
    {
      String name = null;
      if(TaskVolumeElement != null)
      {
        name = DisplayString.WipeFreeSpace + " - " + VolumeViewModel.Name;
      }
      else
      {
        name = DisplayString.WipeFreeSpace;
      }
      TaskSetViewModel taskSetViewModel = base.CreateShortcutTaskSetViewModel(name);
      taskSetViewModel.WipeFreeSpaceViewModel.IsTurnedOn = true;
      taskSetViewModel.OptionsViewModel.UseSkippedList = true;
      if(TaskVolumeElement != null)
      {
        // Every element of the new set is unchecked and marked initialized, so only the volume
        // below ends up selected.
        foreach(TreeViewElementViewModel element in taskSetViewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements)
        {
          element.IsChecked = false;
          element.IsInitialized = true;
        }
        // TaskVolumeElement lives in the window's tree, not in the new set, so the new set's copy
        // is found by matching Id and checked with IsCheckedOnly.
        TaskVolumeElement.IsChecked = true;
        TreeViewElementViewModel elementVM = taskSetViewModel.WipeFreeSpaceViewModel.RecordsTreeViewModel.Elements.FirstOrDefault((TreeViewElementViewModel element) => { return element.Id == TaskVolumeElement.Id; });
        if(elementVM != null)
        {
          elementVM.IsCheckedOnly = true;
        }
      }
      // Registers the new set in the main model and refreshes the list view; Start and
      // OpenAdvancedWindow register it again after setting RemoveAfterWiping.
      MainViewModel.UpdateTaskSetViewModelFrom(taskSetViewModel, false);
      MainViewModel.RaisePropertyChanged("TaskSetViewModels");
      MainViewModel.RaisePropertyChanged("TaskSetViewModelsView");
      MainViewModel.TaskSetViewModelsView.Refresh();
      return taskSetViewModel;
    }

    protected override Boolean OpenAdvancedWindow()
    {
      if(!base.OpenAdvancedWindow())
      {
        return false;
      }
      TaskSetViewModel newTaskSetViewModel = CreateShortcutTaskSetViewModel(String.Empty);
      newTaskSetViewModel.ScheduleViewModel.RemoveAfterWiping = false;
      MainViewModel.UpdateTaskSetViewModelFrom(newTaskSetViewModel, false);
      MainViewModel.RaisePropertyChanged("TaskSetViewModels");
      MainViewModel.RaisePropertyChanged("TaskSetViewModelsView");
      MainViewModel.TaskSetViewModelsView.Refresh();
      // Copies IsCheckedOnly from the window's tree onto the new set, element by element, matched
      // by Id; elements without a match keep their state.
      foreach(TreeViewElementViewModel elementVM in newTaskSetViewModel.WipeFreeSpaceViewModel.Elements)
      {
        TreeViewElementViewModel el = ViewModel.WipeFreeSpaceViewModel.Elements.FirstOrDefault((TreeViewElementViewModel ElementViewModel) => { return ElementViewModel.Id == elementVM.Id; });
        if(el != null)
        {
          elementVM.IsCheckedOnly = el.IsCheckedOnly;
        }
	    }
			// On true the set is flagged as user-modified and pushed to the main model again; on
			// any other result it is removed.
			if(Utils.ShowWindowTaskSetEdit(newTaskSetViewModel, true, false, Owner, false))
      {
        newTaskSetViewModel.IsUserModified = true;
        MainViewModel.UpdateTaskSetViewModelFrom(newTaskSetViewModel, false);
      }
      else
      {
        MainViewModel.RemoveTaskSetViewModel(newTaskSetViewModel);
      }
      VolumeViewModel.ReservedSpaceToFreeSpacePercent = ReservedSpaceToFreeSpacePercent;
      Close();
      return true;
    }
    
    protected override Boolean Start()
    {
      if(!base.Start())
      {
        return false;
      }
      TaskSetViewModel newTaskSetViewModel = CreateShortcutTaskSetViewModel(String.Empty);
      // Unlike the advanced path, a set started here is marked to be removed after wiping.
      newTaskSetViewModel.ScheduleViewModel.RemoveAfterWiping = true;
      CultureInfo currentCulure = Thread.CurrentThread.CurrentUICulture;
      try
      {
        CommonUtils.SetCurrentThreadUICulture(null);
        MainViewModel.UpdateTaskSetViewModelFrom(newTaskSetViewModel, false);
        MainViewModel.RaisePropertyChanged("TaskSetViewModels");
			  MainViewModel.RaisePropertyChanged("TaskSetViewModelsView");
        MainViewModel.TaskSetViewModelsView.Refresh();
      }
      catch(Exception ex)
      {
        Logger.Instance.Log(ex, false);
      }
      finally
      {
        CommonUtils.SetCurrentThreadUICulture(currentCulure);
      }
      if(CheckBoxEnableReservedSpace.IsChecked.Value == false)
      {
        // -1 means to disable the reserved space
        VolumeViewModel.ThresholdPercent = -1;
      }
      try
      {
        // If saving throws, the finally block still raises the notifications, but the exception
        // leaves Start before the window closes.
        MainViewModel.SaveReservedSpace(VolumeViewModel);
        MainViewModel.UpdateVolumeReservedSpaceThresholdSize(VolumeViewModel);
        Thread.Sleep(500);
      }
      finally
      {
        ViewModel.RaisePropertyChanged("ThresholdPercent");
        ViewModel.RaisePropertyChanged("ThresholdSizeMb");
        ViewModel.RaisePropertyChanged("DisplayThresholdPercent");
        ViewModel.RaisePropertyChanged("DisplayThresholdSize");
      }
      // The ListView's first visual child is cast to Border, and that Border's first child is
      // scrolled to the top when it is a ScrollViewer.
      DependencyObject child = VisualTreeHelper.GetChild((Border)VisualTreeHelper.GetChild(_mainWindow.ListViewTaskSets, 0), 0);
      if(child is ScrollViewer)
      {
        ((ScrollViewer)child).ScrollToVerticalOffset(0D);
      }
      try
      {
        // Close runs in finally, so the window shuts even when the save command throws.
        MainViewModel.SelectedTaskSetViewModel = newTaskSetViewModel;
        MainViewModel.CommandSaveSelectedTaskSet.Execute(null);
      }
      finally
      {
        Close();
      }
      return true;
    }

    private void ButtonAdvanced_Click(Object sender, RoutedEventArgs e)
    {
      OpenAdvancedWindow();
    }

    private void TheWindowFreeSpace_KeyDown(Object sender, KeyEventArgs e)
    {

    }

    private void ButtonStart_Click(Object sender, RoutedEventArgs e)
    {
      Start();
    }

    /// <summary>
    /// Re-raises every derived threshold property so the labels follow the slider.
    /// </summary>
    private void SliderReservedSpace_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      VolumeViewModel.RaisePropertyChanged("ThresholdPercent");
			VolumeViewModel.RaisePropertyChanged("ThresholdSizeMb");
      VolumeViewModel.RaisePropertyChanged("IsReservedSpaceRestricted");
      VolumeViewModel.RaisePropertyChanged("DisplayThresholdPercent");
			VolumeViewModel.RaisePropertyChanged("DisplayThresholdPercentToFreeSpace");
			VolumeViewModel.RaisePropertyChanged("DisplayThresholdSize");
    }


    private void ControlReservedSpace_Loaded(object sender, RoutedEventArgs e)
    {
			((ControlReservedSpace)sender).SetBinding(ControlReservedSpace.ThresholdPercentProperty, new Binding { Source = VolumeViewModel, Path = new PropertyPath("ThresholdPercent"), Mode = BindingMode.TwoWay });
      (sender as ControlReservedSpace).ThresholdPercent = VolumeViewModel.ThresholdPercent;
      // A ThresholdSizeMb of -1 leaves the checkbox as it was; any other value checks it.
      if(VolumeViewModel.ThresholdSizeMb != -1)
      {
				CheckBoxEnableReservedSpace.IsChecked = true;
			}
    }


    private void CheckBoxEnableReservedSpace_Unchecked(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Only a check made from the keyboard-focused checkbox picks a new threshold; checks set in
    /// code return here.
    /// </summary>
    private void CheckBoxEnableReservedSpace_Checked(object sender, RoutedEventArgs e)
    {
       if(!CheckBoxEnableReservedSpace.IsKeyboardFocused)
       {
        return;
      }
      // Uses the maximum when space is too low or under the minimum; otherwise the recommended
      // size if it exceeds the minimum (say 2000 against 1000), or else the minimum.
      if(VolumeViewModel.IsAvailableSpaceTooLow || VolumeViewModel.IsThresholdLowerThanMinFreeSpace)
      {
        ControlReservedSpace.SetMaximumThresholdSizeMb();
      }
      else if(VolumeViewModel.RecommendedFreeSpaceMb > VolumeViewModel.MinFreeSpaceMb)
      {
        ControlReservedSpace.SetRecommendedThresholdSizeMb();
      }
      else
      {
        ControlReservedSpace.SetMinimumThresholdSizeMb();
      }
			VolumeViewModel.RaisePropertyChanged("IsThresholdLowerThanMinFreeSpace");
			VolumeViewModel.RaisePropertyChanged("IsAvailableSpaceTooLow");
			VolumeViewModel.RaisePropertyChanged("IsReservedSpaceNotRecommended");
		}
    #endregion Methods
    #endregion Methods

  } // WindowWipeFreeSpace

} // Jalsalio.UI.BCWipeGUI.View.Shortcuts
