namespace AdsPaths
{
    /// <summary>
    /// A directory path "server/rest" (such as a machine name, or a domain and a machine), split
    /// into the server that a WinNT: or LDAP: path names first and the path below it.
    /// </summary>
    internal class ADsPath
    {
        private string server;
        private string leafPath;

        internal ADsPath(string path)
        {
            int slash = path.IndexOf('/');
            server = slash < 0 ? path : path.Substring(0, slash);
            leafPath = slash < 0 ? "" : path.Substring(slash + 1);
        }

        internal string GetServer()
        {
            return server;
        }

        internal string GetLeafPathPortion()
        {
            return leafPath;
        }
    }
}
