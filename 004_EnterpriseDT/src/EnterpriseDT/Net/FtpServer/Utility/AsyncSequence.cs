using System;
using System.Collections.Generic;

namespace EnterpriseDT.Net.FtpServer.Utility
{
    /// <summary>
    /// Handles an exception thrown by work that AsyncRunner ran.
    /// </summary>
    internal delegate void AsyncRunnerErrorHandler(Exception ex);

    /// <summary>
    /// What a step of a task (an iterator of RunInfo) yields: where the task's next step runs.
    /// </summary>
    internal class RunInfo
    {
        public static readonly RunInfo GUI = new RunInfo(true);
        public static readonly RunInfo Background = new RunInfo(false);

        private RunInfo(bool onGUI)
        {
            OnGUI = onGUI;
        }

        public bool OnGUI { get; private set; }
    }

    /// <summary>
    /// Runs tasks one after another, each step of a task on the thread its previous step asked
    /// for; a task starts on the caller's thread.
    /// </summary>
    internal class Sequence
    {
        private Queue<IEnumerable<RunInfo>> tasks = new Queue<IEnumerable<RunInfo>>();

        public Sequence Add(IEnumerable<RunInfo> task)
        {
            tasks.Enqueue(task);
            return this;
        }

        public void Execute()
        {
            if (tasks.Count > 0)
                Step(tasks.Dequeue().GetEnumerator());
        }

        private void Step(IEnumerator<RunInfo> task)
        {
            if (task.MoveNext())
                AsyncRunner.Run(task.Current.OnGUI, () => Step(task));
            else
                Execute();
        }
    }
}
