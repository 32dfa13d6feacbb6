using System;

namespace ScriptExtensions
{
    /// <summary>
    /// How the last load of a script plug-in went: when its script was last read and the error
    /// that stopped it, if any.
    /// </summary>
    internal class ScriptRunState
    {
        public DateTime LastCheckedTime { get; private set; }

        public void SetLastCheckedTime(DateTime value)
        {
            LastCheckedTime = value;
        }

        /// <summary>
        /// The compile or run error of the last load; null when it loaded.
        /// </summary>
        public Exception Exception { get; set; }
    }
}
