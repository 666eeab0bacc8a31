using System;
using System.IO;
using System.Threading;
using BCWipeServiceStandIn;
using Jalsalio.UI.BCWipeGUI.Model.DAL;
using Jalsalio.UI.BCWipeGUI.Model.DAL.Task;
using Xunit;

namespace Jalsalio.UI.Tests
{
    // "View log" of the BCWipe GUI's main window opens the log file named by the task set's options,
    // which the service writes while the set runs (here the service stand-in, fed the GUI's packets).
    public class BCWipeGuiViewLogTests
    {
        [Fact]
        public void SetSavedWithWriteLogWritesItsRunToTheLogFileItNames()
        {
            string data = Directory.CreateTempSubdirectory().FullName;
            foreach (string file in new[] { "defaults.json", "schemes.json" })
                File.Copy(Path.Combine(AppContext.BaseDirectory, "data", file), Path.Combine(data, file));
            string log = Path.Combine(data, "BCWipe logs", "My set.txt");
            var taskSet = new TaskSet { Id = 42, DisplayName = "My set", Options = new TaskSetOptions { WriteLog = true, LogFilePath = log } };
            taskSet.AddTask(new ElementsTask { JsonTaskType = Task.JsonTypeFreeSpace });
            var user = new User("S-1-5-21-7");
            user.AddTaskSet(taskSet);
            var state = new ComputerState { EventId = 7, Type = ComputerStateType.SaveTask };
            state.AddUser(user);

            var service = new Service(data);
            service.Handle("S-1-5-21-7", new BCWipeGUIPacket(state).ToString());
            service.Handle("S-1-5-21-7", "{\"assignedDate\":1,\"event\":{\"event\":\"startTaskSet:42\",\"eventId\":8}}");
            for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains("task set 42: FINISHED")); i++)
                Thread.Sleep(100);

            string[] lines = File.ReadAllLines(log);
            Assert.Equal(4, lines.Length);
            Assert.EndsWith("task set 42 \"My set\": STARTED (stand-in: nothing is wiped)", lines[0]);
            Assert.EndsWith("freeSpaceTask: STARTED", lines[1]);
            Assert.EndsWith("freeSpaceTask: FINISHED", lines[2]);
            Assert.EndsWith("task set 42: FINISHED", lines[3]);
        }
    }
}
