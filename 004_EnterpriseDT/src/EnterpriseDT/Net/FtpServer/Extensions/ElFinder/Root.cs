namespace EnterpriseDT.Net.FtpServer.Extensions.ElFinder
{
    /// <summary>
    /// A volume of the file manager: the name it is shown under, the prefix of its hashes and the
    /// URLs of its files and thumbnails.
    /// </summary>
    public abstract class Root
    {
        protected string _alias;
        protected string _url;
        protected string _tmbUrl;
        protected string _tmbPath;
        protected int _tmbSize;
        protected string _tmbBgColor;
        private string volumeId;
        private bool isReadOnly;

        public string Alias
        {
            get { return _alias; }
            set { _alias = value; }
        }

        /// <summary>
        /// The prefix of the hashes of the volume's files, e.g. "v1_".
        /// </summary>
        public string VolumeId
        {
            get { return volumeId; }
            set { volumeId = value; }
        }

        public string Url
        {
            get { return _url; }
        }

        public string TmbUrl
        {
            get { return _tmbUrl; }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }

        /// <summary>
        /// The virtual path of a path relative to the volume.
        /// </summary>
        public abstract string GetAbsolutePath(string path);
    }
}
