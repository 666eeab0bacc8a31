/*
 * Builds an internet-history wipe shortcut for one browser entry and lets the user choose which of
 * its items to wipe. The constructor turns history wiping on in the passed set, finds the element
 * whose Id equals HistoryViewModel.Tag and checks every sub-element; the constructor reads this
 * element's sub-elements, so a matching element must exist. CreateShortcutTaskSetViewModel copies
 * the user's check states onto the matching sub-elements of a new set. Start can stop on an SSD
 * warning, then marks the set for removal after wiping, registers, selects and saves it.
 * OpenAdvancedWindow registers the set and keeps it only if the edit dialog returns true. A
 * context-menu item opens Explorer on an item's folder.
 */
#region Using directives

using Jalsalio.UI.BCWipeGUI.ViewModel.History;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommonUtils = Jalsalio.UI.Utils.CommonUtils;

#endregion Using directives

namespace Jalsalio.UI.BCWipeGUI.View.Shortcuts
{
  /// <summary>
  /// Interaction logic for WindowWipeInternetHistory.xaml
  /// </summary>
  public partial class WindowWipeInternetHistory: WindowShortcutHistory
  {
    #region Public properties

    public Double ReservedSpaceToFreeSpacePercent
    {
      get;
      set;
    }

    #endregion Public properties

    #region Constructor

    public WindowWipeInternetHistory
		(
			ShortcutHistoryViewModel historyViewModel,
			TaskSetViewModel taskSetViewModel,
			MainWindow mainWindow,
			String title
		)
			: base(historyViewModel, taskSetViewModel, mainWindow)
    {
      taskSetViewModel.InternetHistoryViewModel.IsTurnedOn = true;
      // The element for this browser is found by matching its Id to HistoryViewModel.Tag, and all
      // of its items start checked.
      TaskHistoryElement = taskSetViewModel.InternetHistoryViewModel.RecordsTreeViewModel.Elements.FirstOrDefault((TreeViewElementViewModel element) => { return element.Id == HistoryViewModel.Tag; });
      foreach(TreeViewSubElementViewModel subElementVM in TaskHistoryElement.SubElements)
      {
        subElementVM.IsChecked = true;
      }
      // Title is set before InitializeComponent so the loaded XAML sees it.
      Title = title;
      InitializeComponent();
      UpdateEstimatedTime();
    }

		/// <summary>
		/// Each time WPF renders the window, keyboard focus goes back to ButtonStart.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			ButtonStart.Focus();
		}

		protected override void UpdateEstimatedTime()
		{
			ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
		}

    /// <summary>
    /// The argument is unused; the task name gets " - " and the element name when the element
    /// exists.
    /// </summary>
    protected override TaskSetViewModel CreateShortcutTaskSetViewModel(String ignored)
    {
      String name = String.Empty;
      if(TaskHistoryElement != null)
      {
        name = DisplayString.WipeInternetHistory + " - " + TaskHistoryElement.Name;
      }
      else
      {
        name = DisplayString.WipeInternetHistory;
      }
      TaskSetViewModel taskSetViewModel = base.CreateShortcutTaskSetViewModel(name);
      taskSetViewModel.InternetHistoryViewModel.IsTurnedOn = true;
      if(TaskHistoryElement != null)
      {
        // The window's element and the new set's copy, found by Id, are both checked with
        // IsCheckedOnly.
        TaskHistoryElement.IsCheckedOnly = true;
        TreeViewElementViewModel elementVM = taskSetViewModel.InternetHistoryViewModel.RecordsTreeViewModel.Elements.FirstOrDefault((TreeViewElementViewModel element) => { return element.Id == TaskHistoryElement.Id; });
        if(elementVM != null)
        {
          elementVM.IsCheckedOnly = true;
        // Each sub-element of the new set takes the check state of its partner in the window: two
        // with Ids pair by Id even if names differ; if either Id is null they pair by Name.
        foreach(TreeViewSubElementViewModel subElement in elementVM.SubElements)
        {
          TreeViewSubElementViewModel newSelectedSubElement = TaskHistoryElement.SubElements.First((TreeViewSubElementViewModel sel) => {
            return (sel.Id == null || subElement.Id == null) ? sel.Name == subElement.Name : sel.Id == subElement.Id;
          });
          if(newSelectedSubElement != null)
          {
            subElement.IsChecked = newSelectedSubElement.IsChecked;
          }
        }
        }
      }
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
      // This set was not registered while being created, so it is added to the main model here
      // before the editor opens.
      MainViewModel.UpdateTaskSetViewModelFrom(newTaskSetViewModel, false);
      MainViewModel.RaisePropertyChanged("TaskSetViewModels");
      MainViewModel.RaisePropertyChanged("TaskSetViewModelsView");
      MainViewModel.TaskSetViewModelsView.Refresh();
      // On true the set is flagged as user-modified and pushed again; on any other result it is
      // removed from the main model.
      if(Utils.ShowWindowTaskSetEdit(newTaskSetViewModel, true, false, Owner, false))
      {
        newTaskSetViewModel.IsUserModified = true;
        MainViewModel.UpdateTaskSetViewModelFrom(newTaskSetViewModel, false);
      }
      else
      {
        MainViewModel.RemoveTaskSetViewModel(newTaskSetViewModel);
      }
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
      // The warning shows only when the setting is on and the new set has SSD volumes that are not
      // free-space wiped.
      if(MainViewModel.AppSettingsViewModel.ShowSsdWarning)
      {
        // If there are any SSDs which are not wiped by Free Space, alert the user that this is not very effective.
        IList<ViewModel.Volume.VolumeViewModel> SsdDrivesNotFreeSpaceWiped = newTaskSetViewModel.SsdDrivesNotFreeSpaceWiped;
        if(SsdDrivesNotFreeSpaceWiped.Count > 0)
        {
          String ssdDrives = String.Empty;
          foreach(ViewModel.Volume.VolumeViewModel volumeViewModel in SsdDrivesNotFreeSpaceWiped)
          {
            ssdDrives += "(" + volumeViewModel.MountPoint;
            ssdDrives += "), ";
          }
          // Trims the trailing ", "; for mount points C:\ and D:\ the text "(C:\), (D:\), "
          // becomes "(C:\), (D:\)", followed by the plural word.
          ssdDrives = ssdDrives.Substring(0, ssdDrives.Length - 2);
          ssdDrives = ssdDrives + " " + ((SsdDrivesNotFreeSpaceWiped.Count > 1) ? DisplayString.Drives : DisplayString.Drive);
          Boolean? dialogResult = new WindowWarningSsd(ssdDrives, String.Format(DisplayString.WarningSsdDetected2, ssdDrives, DisplayString.WipeFreeSpace)).ShowDialog();
          // A closed or declined dialog returns false before the set is registered, and the window
          // stays open.
          if(!dialogResult.HasValue || dialogResult.Value == false)
          {
            return false;
          }
        }
      }
      newTaskSetViewModel.ScheduleViewModel.RemoveAfterWiping = true;
      // Registration runs under SetCurrentThreadUICulture(null) and the previous culture is
      // restored in finally; errors are only logged.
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
      // The ListView's first child is cast to Border, and its first child is scrolled to the top
      // when it is a ScrollViewer.
      DependencyObject child = VisualTreeHelper.GetChild((Border)VisualTreeHelper.GetChild(_mainWindow.ListViewTaskSets, 0), 0);
      if(child is ScrollViewer)
      {
        ((ScrollViewer)child).ScrollToVerticalOffset(0D);
      }
      // Close runs in finally, so the window shuts even when the save command throws.
      try
      {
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


    private void TheWindowWipeInternetHistory_KeyDown(Object sender, KeyEventArgs e)
    {

    }


    private void ButtonStart_Click(Object sender, RoutedEventArgs e)
    {
      Start();
    }

    /// <summary>
    /// Opens Explorer on the folder of the selected item, using the culture switch that
    /// registration uses; any exception is logged.
    /// </summary>
    private void MenuItemViewSubElement_Click(object sender, RoutedEventArgs e)
    {
      CultureInfo currentCulure = Thread.CurrentThread.CurrentUICulture;
      try
      {
        CommonUtils.SetCurrentThreadUICulture(null);
        TreeViewSubElementViewModel selectedItem = DataGridSubElements.SelectedItem as TreeViewSubElementViewModel;
        // A trailing '*' is trimmed first, so "C:\Temp\*" gives "C:\Temp"; with no folder part the
        // first Details entry is used, or nothing happens if there are none.
        String pathDirectory = Path.GetDirectoryName(selectedItem.Name.TrimEnd('*'));
        if(String.IsNullOrEmpty(pathDirectory))
        {
          if(!selectedItem.HasDetails)
          {
            return;
          }
          pathDirectory = selectedItem.Details[0];
        }
        if(!PathUtils.IsAbsolutePath(pathDirectory))
        {
          return;
        }
        // A missing folder is replaced by its nearest existing parent.
        if(!Directory.Exists(pathDirectory))
        {
          pathDirectory = PathUtils.GetFirstExistingParentDirectory(pathDirectory) ;
        }
        // The path is wrapped in quotes on the command line, so a path holding a quote is skipped.
        if(pathDirectory != null && pathDirectory.IndexOf('"') < 0)
        {
          PathUtils.ExecuteCommandLine("explorer \"" + pathDirectory + "\"");
          Thread.Sleep(200);
        }
      }
      catch(Exception exc)
      {
        Logger.Instance.Log(exc, false);
      }
      finally
      {
        CommonUtils.SetCurrentThreadUICulture(currentCulure);
      }
    }

    /// <summary>
    /// A null IsChecked counts as unchecked; the estimated time is refreshed after each click.
    /// </summary>
    private void CheckBoxChecked_Click(object sender, RoutedEventArgs e)
    {
      (((sender as CheckBox).DataContext) as TreeViewSubElementViewModel).IsChecked = (sender as CheckBox).IsChecked.HasValue && (sender as CheckBox).IsChecked.Value;
      ViewModel.RaisePropertyChanged("EstimatedTimeDisplay");
    }
    #endregion Constructor

  }

} // Jalsalio.UI.BCWipeGUI.View.Shortcuts
