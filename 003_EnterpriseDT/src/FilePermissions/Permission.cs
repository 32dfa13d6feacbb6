using System;

namespace FilePermissions
{
    /// <summary>
    /// ReadWriteExecute is Read | Write | Execute (1+2+4 = 7). AllExtended is Hidden | ReadOnly |
    /// Archive | Temporary (0x100+0x200+0x400+0x800 = 0xF00).
    /// </summary>
    [Flags]
    internal enum Permission
    {
        None = 0,
        Read = 1,
        Write = 2,
        Execute = 4,
        Delete = 8,
        ReadWriteExecute = 7,

        Append = 16, // 0x10
        Rename = 32, // 0x20
        Share = 64, // 0x40
        Create = 128, // 0x80
        Hidden = 256, // 0x100
        ReadOnly = 512, // 0x200
        Archive = 1024, // 0x400
        Temporary = 2048, // 0x800
        AllExtended = 3840, // 0xF00
        /// <summary>
        /// Special and Admin lie outside both composite masks, so neither composite grants them.
        /// </summary>
        Special = 32768, // 0x8000
        Admin = 16384, // 0x4000
    }
}
