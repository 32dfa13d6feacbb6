namespace EnterpriseDT.Net.FtpServer.Extensions.ElFinder
{
    /// <summary>
    /// A target of a command: its volume and its path relative to the volume.
    /// </summary>
    public abstract class FullPath
    {
        private readonly Root root;
        private readonly string relativePath;

        protected FullPath(Root root, string relativePath)
        {
            this.root = root;
            this.relativePath = relativePath;
        }

        public Root Root
        {
            get { return root; }
        }

        public string RelativePath
        {
            get { return relativePath; }
        }

        public override string ToString()
        {
            return relativePath;
        }
    }
}
