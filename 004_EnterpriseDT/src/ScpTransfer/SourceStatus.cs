namespace ScpTransfer
{
    /// <summary>
    /// Where the source side (download) of an SCP transfer stands: which message it sent last and
    /// so which acknowledgement it waits for.
    /// </summary>
    internal enum SourceStatus
    {
        Initialized,
        WaitForStartFilenameOK,
        WaitForStartDirnameOK,
        WaitForEndFilenameOK,
        WaitForEndDirnameOK,
        SendingData,
        WaitForFileDataOK,
        WaitForDirEndOK
    }
}
