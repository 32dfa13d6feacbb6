/*
 * Plain value type grouping an integer identifier, an integer status and a native-sized handle,
 * with no behaviour of its own.
 */
using System;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Data;
using EnterpriseDT.Net.FtpServer.FileSystem.Database;
using EnterpriseDT.Util.Debug;

namespace Interop;

internal struct SessionRecord
{
    public int Identifier;

    public int Status;

    public nint Handle;
}
