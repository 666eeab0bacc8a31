/*
 * Places a file search in the JobViewModel hierarchy while holding only ViewBindables as data.
 * Every job member overridden here, and every IViewModel method declared here, throws
 * NotSupportedException. Any binding, list or caller that treats a search as a regular job fails
 * at runtime as soon as it reads one of these members.
 */
using System;
using Jalsalio.UI.Resources;
using Jalsalio.UI.Utils;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Tasks;
using Jalsalio.UI.MVVM.Model;
using Jalsalio.UI.MVVM.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL.Notifications;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel.Search
{
    public class FileSearchViewModel : JobViewModel, IViewModel
    {
        /// <summary>
        /// The <see cref="ViewBindables" /> ViewModel Property.
        /// </summary>
        public ViewBindables ViewBindables { get; set; }

        // A search carries no job state of its own (see above): the job members are not supported.
        public override bool IsProgressVisible => throw new NotSupportedException();
        public override bool IsEditable => throw new NotSupportedException();
        public override bool IsStartStopEnabled => throw new NotSupportedException();
        public override bool IsStartable => throw new NotSupportedException();
        public override bool IsRunning => throw new NotSupportedException();
        public override bool IsStoppable => throw new NotSupportedException();
        public override bool IsDeletable => throw new NotSupportedException();
        public override string StartStopButtonText => throw new NotSupportedException();
        public override string StartStopButtonTooltip => throw new NotSupportedException();
        public override string NextExecutionTimeDisplay => throw new NotSupportedException();
        public override TimeSpan EstimatedTime => throw new NotSupportedException();
        public override TimeSpan EffectiveEstimatedTime => throw new NotSupportedException();
        public override bool IsNotEmpty => throw new NotSupportedException();
        public override bool IsViewable => throw new NotSupportedException();
        /// <summary>
        /// ProcessDalObject and UpdateFrom are overrides, so calls made through a JobViewModel
        /// reference also end in NotSupportedException.
        /// </summary>
        public override void ProcessDalObject(DalObject dalObject) => throw new NotSupportedException();
        public override void UpdateFrom(IViewModel viewModel, bool preserveCheckedElements = false) => throw new NotSupportedException();
        /// <summary>
        /// These three are plain public methods, not overrides. Because IViewModel is listed again
        /// on this class, any of these names that IViewModel declares maps to the throwing method
        /// here, even when called through the interface.
        /// </summary>
        public void RaisePropertiesChanged() => throw new NotSupportedException();
        public IViewModel Clone() => throw new NotSupportedException();
        public void ApplyRecentValues() => throw new NotSupportedException();
    }
}
