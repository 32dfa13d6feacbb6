/*
 * Runs delegates either asynchronously through delegate BeginInvoke or on the thread that owns a
 * shared GUI control, catching exceptions from GUI runs. GuiControl and FallbackErrorHandler are
 * static settings shared by every caller, so they should be set before GUI runs rely on them.
 * Enumerations of RunInfo are handed to a Sequence to execute.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EnterpriseDT.Net.FtpServer.Utility
{
    internal class AsyncRunner
    {
        static readonly EnterpriseDT.Util.Debug.Logger logger = EnterpriseDT.Util.Debug.Logger.GetLogger("AsyncRunner");

        static Control guiControl;

        public static Control GuiControl {
            get { return guiControl; }
            set { guiControl = value; }
        }

        static AsyncRunnerErrorHandler fallbackErrorHandler;

        public static AsyncRunnerErrorHandler FallbackErrorHandler {
            get { return fallbackErrorHandler; }
            set { fallbackErrorHandler = value; }
        }

        public static void Run(bool onGUI, Runner runner)
        {
            Run(onGUI, runner, null);
        }

        public static void Run(bool onGUI, Runner runner, AsyncRunnerErrorHandler errorHandler)
        {
            if (onGUI)
            {
                RunGUI(runner, errorHandler);
            }
            else
            {
                RunBackground(runner);
            }
        }

        public static void RunBackground(Runner runner)
        {
            // No error handler wraps a background run, and no callback or state is passed.
            runner.BeginInvoke(null, null);
        }

        public static void RunGUI(Runner runner)
        {
            RunGUI(runner, null);
        }

        public static void RunGUI(Runner runner, AsyncRunnerErrorHandler errorHandler)
        {
            Runner asyncRunner = () =>
            {
                try
                {
                    runner();
                }
                catch (Exception ex)
                {
                    // The per-call handler takes precedence over the fallback; if neither is set,
                    // the exception is swallowed.
                    if (errorHandler != null)
                    {
                        errorHandler(ex);
                    }
                    else if (fallbackErrorHandler != null)
                    {
                        fallbackErrorHandler(ex);
                    }
                }
            };
            // With no control, or when already on its thread, the wrapper runs synchronously on
            // the caller's thread.
            if ((GuiControl != null) && GuiControl.InvokeRequired)
            {
                GuiControl.BeginInvoke(asyncRunner);
            }
            else
            {
                asyncRunner();
            }
        }

        public static void Run(IEnumerable<RunInfo> task)
        {
            // Builds a one-off sequence from the tasks and executes it at once.
            new Sequence().Add(task).Execute();
        }

        public static Sequence NewSequence()
        {
            return new Sequence();
        }
    }
}
