using System;

namespace TransferEvents
{
    /// <summary>
    /// Called when the size of a watched folder changes.
    /// </summary>
    public delegate void SizeEventHandler(object sender, SizeEventArgs e);

    /// <summary>
    /// Called when the size of a folder has been counted, or counting failed with error.
    /// </summary>
    public delegate void TransferProgressHandler(string path, long size, Exception error);

    /// <summary>
    /// The folder whose size changed, and its size before and after.
    /// </summary>
    public class SizeEventArgs : EventArgs
    {
        private string path;
        private long previousSize;
        private long size;

        public SizeEventArgs(string path, long previousSize, long size)
        {
            this.path = path;
            this.previousSize = previousSize;
            this.size = size;
        }

        public string Path
        {
            get { return path; }
        }

        public long PreviousSize
        {
            get { return previousSize; }
        }

        public long Size
        {
            get { return size; }
        }
    }
}
