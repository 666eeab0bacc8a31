/*
 * Adds to the shortcut base window the ShortcutHistoryViewModel that history shortcut dialogs read
 * and update. Its overrides of OpenAdvancedWindow and CreateShortcutTaskSetViewModel pass straight
 * through to the base, so subclasses get the management check and the task set defaults unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using Jalsalio.UI.BCWipeGUI.ViewModel.History;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Microsoft.Win32;
using Jalsalio.UI.UserControls.ViewModel;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Utils;

namespace Jalsalio.UI.BCWipeGUI.View.Shortcuts
{
    public class WindowShortcutHistory : WindowShortcut
    {
        public ShortcutHistoryViewModel HistoryViewModel { get; set; }

        public TreeViewElementViewModel TaskHistoryElement { get; set; }

        public WindowShortcutHistory()
        {

        }

        /// <summary>
        /// The history view model is stored after the base constructor has set the services and the
        /// DataContext.
        /// </summary>
        public WindowShortcutHistory(ShortcutHistoryViewModel historyViewModel, TaskSetViewModel viewModel, MainWindow mainWindow) : base(viewModel, mainWindow)
        {
            HistoryViewModel = historyViewModel;
        }

        protected override bool OpenAdvancedWindow()
        {
            if (!base.OpenAdvancedWindow()) return false;

            return true;
        }

        protected override TaskSetViewModel CreateShortcutTaskSetViewModel(string name)
        {
            return base.CreateShortcutTaskSetViewModel(name);
        }
    }
}
