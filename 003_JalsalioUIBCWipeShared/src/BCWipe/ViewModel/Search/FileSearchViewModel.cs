using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Archive;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Archive;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Settings;
using Jalsalio.UI.Resources;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Utils.Logs;
using Jalsalio.UI.Utils.PreciseTimer;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.Model.ListEntry;
using Jalsalio.UI.Utils.MvvmLight;
using Jalsalio.UI.WPF.WPFHelpers;
using Jalsalio.UI.MVVM.Model.DAL.Notifications;
using Jalsalio.UI.Windows.AppSettings;
using MahApps.Metro.Controls.Dialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using Jalsalio.UI.MVVM.Model.DAL.Notifications.EnumHelpers;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Preloaded;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.Job;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.About;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Reports.Info;
using Jalsalio.UI.Windows.TrayNotifier;
using Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Settings.InfoDialog;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Search
{
    /// <summary>
    /// View model shell for file search; it adds only the bindable view state on top of the job
    /// view model and carries no search logic of its own.
    /// </summary>
    public class FileSearchViewModel : JobViewModel, IViewModel
    {
        /// <summary>
        /// The <see cref="ViewBindables" /> ViewModel Property.
        /// </summary>
        public ViewBindables ViewBindables { get; set; }
    }
}
