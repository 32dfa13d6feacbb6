namespace Commands
{
    /// <summary>
    /// Each code is stored in one byte. Codes 252 to 255 are control and error replies, kept apart
    /// from the request codes.
    /// </summary>
    internal enum CommandCode : byte
    {
        Nop = 0,
        Hello = 1,
        Login = 2,
        Quit = 11, // 0x0B
        List = 12, // 0x0C
        Retrieve = 13, // 0x0D
        Store = 14, // 0x0E
        Remove = 15, // 0x0F
        RenameItem = 16, // 0x10
        Stat = 20, // 0x14
        Abort = 252, // 0xFC
        Reset = 253, // 0xFD
        Ping = 254, // 0xFE
        ErrorReply = 255, // 0xFF
    }
}
