// Stand-in for Windows' Task Scheduler and the TaskScheduler package that wraps it, which do not
// run under Mono. Only the members that SetupForm calls are here. Registering a task writes it down
// in a file named after the task, in the folder that TASKSCHEDULER_DIR names (default: temp).
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskInstancesPolicy
    {
        IgnoreNew
    }

    public sealed class TaskService : IDisposable
    {
        public TaskFolder RootFolder { get; } = new TaskFolder();

        public TaskDefinition NewTask()
        {
            return new TaskDefinition();
        }

        public void Dispose()
        {
        }
    }

    public sealed class TaskFolder
    {
        public void RegisterTaskDefinition(string path, TaskDefinition definition)
        {
            string folder = Environment.GetEnvironmentVariable("TASKSCHEDULER_DIR") ?? Path.GetTempPath();
            var lines = new List<string> { path, definition.RegistrationInfo.Description, definition.Settings.MultipleInstances.ToString() };
            definition.Triggers.ForEach(trigger => lines.Add(trigger.Repetition.Interval.ToString()));
            definition.Actions.ForEach(action => lines.Add(action.Path));
            File.WriteAllLines(Path.Combine(folder, path), lines);
        }
    }

    public sealed class TaskDefinition
    {
        public TaskSettings Settings { get; } = new TaskSettings();
        public RegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();
        public List<TimeTrigger> Triggers { get; } = new List<TimeTrigger>();
        public List<ExecAction> Actions { get; } = new List<ExecAction>();
    }

    public sealed class TaskSettings
    {
        public TaskInstancesPolicy MultipleInstances { get; set; }
    }

    public sealed class RegistrationInfo
    {
        public string Description { get; set; }
    }

    public sealed class TimeTrigger
    {
        public RepetitionPattern Repetition { get; } = new RepetitionPattern();
    }

    public sealed class RepetitionPattern
    {
        public TimeSpan Interval { get; set; }
    }

    public sealed class ExecAction
    {
        public ExecAction(string path, string arguments, string workingDirectory)
        {
            this.Path = path;
        }

        public string Path { get; }
    }
}
