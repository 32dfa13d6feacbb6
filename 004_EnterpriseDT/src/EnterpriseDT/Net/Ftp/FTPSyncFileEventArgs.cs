using System;

namespace EnterpriseDT.Net.Ftp
{
    /// <summary>
    /// Provides information about synchronization events.
    /// </summary>
    public class FTPSyncFileEventArgs : FTPEventArgs
    {
        private FTPSyncRules _rules;
        /// <summary>
        /// Must not be null: every file property reads through it without a check.
        /// </summary>
        private FTPFileSyncPair _pair;
        private FTPSyncFileAction _action;

        /// <summary>
        /// Internal constructor
        /// </summary>
        /// <param name="syncRules">rules</param>
        /// <param name="pair">files</param>
        /// <param name="action">action</param>
        internal FTPSyncFileEventArgs(FTPSyncRules syncRules, FTPFileSyncPair pair, FTPSyncFileAction action)
        {
            this._rules = syncRules;
            this._pair = pair;
            this._action = action;
        }

        /// <summary>
        /// Rules used in the sync.
        /// </summary>
        public FTPSyncRules SynchronizationRules
        {
            get { return this._rules; }
        }

        /// <summary>
        /// Returns <c>true</c> if the local file exists.
        /// </summary>
        public bool LocalFileExists
        {
            // Existence is inferred from a null entry in the pair; no file system check is made
            // here.
            get { return this._pair.LocalFile != null; }
        }

        /// <summary>
        /// Local file (if it exists)
        /// </summary>
        public FTPFile LocalFile
        {
            get { return this._pair.LocalFile; }
        }

        /// <summary>
        /// Returns <c>true</c> if the remote file exists.
        /// </summary>
        public bool RemoteFileExists
        {
            get { return this._pair.RemoteFile != null; }
        }

        /// <summary>
        /// Remote file (if it exists).
        /// </summary>
        public FTPFile RemoteFile
        {
            get { return this._pair.RemoteFile; }
        }

        /// <summary>
        /// Get/Set the current synchronization action.
        /// </summary>
        public FTPSyncFileAction Action
        {
            get { return this._action; }
            // Any value is accepted without validation; the last value a subscriber writes is what
            // Action returns.
            set
            {
                this._action = value;
            }
        }
    }
}
