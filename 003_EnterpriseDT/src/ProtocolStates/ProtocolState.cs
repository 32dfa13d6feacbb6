namespace ProtocolStates
{
    /// <summary>
    /// Idle, Connecting and Connected are consecutive, but Closed sits apart. Range checks such as
    /// "state &gt;= Idle &amp;&amp; state &lt;= Connected" leave Closed out.
    /// </summary>
    internal enum ProtocolState
    {
        Idle = 26126, // 0x666E
        Connecting = 26127, // 0x666F
        Connected = 26128, // 0x6670
        Closed = 26625, // 0x6801
    }
}
