namespace EnterpriseDT.Net.FtpServer.Http.Javascript
{
    /// <summary>
    /// Gives a script's working folder in the virtual file system, the folder its relative paths
    /// start from.
    /// </summary>
    public delegate string GetWorkDirDelegate();

    /// <summary>
    /// Writes one line of a script's console output to where the script's host shows it (an SSH
    /// terminal, for example).
    /// </summary>
    public delegate void ConsoleWriteDelegate(string text);

    /// <summary>
    /// The type of the values an index of a JSON database holds.
    /// </summary>
    public enum JsonDBIndexDataType
    {
        String,
        Number,
        Date,
        Boolean
    }
}
