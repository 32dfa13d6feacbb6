namespace ScpAsync
{
    using System;
    using EnterpriseDT.Net.FtpServer.FileSystem;

    /// <summary>
    /// Asynchronous state of an SCP operation, holding the operation
    /// being performed.
    /// </summary>
    class ScpAsyncResult : AsyncState
    {
        /// <summary>
        /// Constructs new state object.
        /// </summary>
        /// <param name="callback">the callback to invoke on completion</param>
        /// <param name="stateObject">the caller's state object</param>
        /// <param name="owner">the owner of the operation</param>
        internal ScpAsyncResult(AsyncCallback callback, object stateObject, object owner)
            : base(callback, stateObject, owner)
        {
        }

        /// <summary>
        /// The operation to run for this asynchronous call, set by the caller before the call
        /// starts.
        /// </summary>
        private SendDirContentsDelegate operation;
        public SendDirContentsDelegate Operation
        {
            get
            {
                return this.operation;
            }

            set
            {
                this.operation = value;
            }
        }
    }
}
