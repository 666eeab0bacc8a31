/*
 * Checks how MainViewModel's task-set command checks answer as the selected set's status, its
 * owner and the number of sets passed change. The view model is made without its constructor and
 * given only enabling flags and one selected TaskSetViewModel. Between groups of asserts, the
 * set's private status field is rewritten by reflection. The same set object fills both the
 * one-item and the two-item lists, so only the count differs between them.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Task;
using Xunit;

namespace Jalsalio.UI.Tests
{
    // The rules the BCWipe GUI's main window enables its task-set commands by (002 MainViewModel).
    public class BCWipeGuiMainWindowTests
    {
        [Fact]
        public void TaskSetCommandsFollowTheSelectedSetsStatusAndSelectionCount()
        {
            // Built without their constructors (pipes, registry, dispatcher); the rules read only
            // the selection, its status and the flags.
            var main = (MainViewModel)RuntimeHelpers.GetUninitializedObject(typeof(MainViewModel));
            typeof(MainViewModel).GetProperty(nameof(MainViewModel.EnabilityFlags)).SetValue(main, new EnabilityFlags { ViewSelectedTaskSet = true });
            BCWipeGuiTests.RegisterAsTheLocator();
            var taskSet = new TaskSetViewModel { IsOfCurrentUser = true };
            // The status is changed through this private field, so each group of asserts sees a
            // new status without any setter code running.
            var status = typeof(TaskSetViewModel).GetField("_status", BindingFlags.NonPublic | BindingFlags.Instance);
            main.SelectedTaskSetViewModel = taskSet;
            var one = new List<TaskSetViewModel> { taskSet };
            // Holds the same set twice. For a check that takes the list, this is a count of two,
            // which turns off stop, start and copy even when the status allows them.
            var two = new List<TaskSetViewModel> { taskSet, taskSet };

            status.SetValue(taskSet, TaskSetStatus.Started);
            Assert.True(main.CanViewTaskSet(null));
            Assert.True(main.CanStopSelectedTaskSet(one));
            Assert.False(main.CanStartSelectedTaskSet(one));
            Assert.False(main.CanDeleteSelectedTaskSet(null));
            Assert.True(main.CanCreateSelectedTaskSetCopy(one));
            Assert.False(main.CanStopSelectedTaskSet(two));
            Assert.False(main.CanCreateSelectedTaskSetCopy(two));

            status.SetValue(taskSet, TaskSetStatus.Finished);
            Assert.True(main.CanStartSelectedTaskSet(one));
            Assert.False(main.CanStartSelectedTaskSet(two));
            Assert.False(main.CanStopSelectedTaskSet(one));
            Assert.True(main.CanDeleteSelectedTaskSet(null));

            // A set of another user is viewed only.
            taskSet.IsOfCurrentUser = false;
            // The status is still Finished here, so start and delete now fail only because the set
            // belongs to another user.
            Assert.True(main.CanViewTaskSet(null));
            Assert.False(main.CanStartSelectedTaskSet(one));
            Assert.False(main.CanDeleteSelectedTaskSet(null));
            Assert.False(main.CanCreateSelectedTaskSetCopy(one));
        }
    }
}
