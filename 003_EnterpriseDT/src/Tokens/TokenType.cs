namespace Tokens
{
    /// <summary>
    /// These values are stored as bytes and run from 0x14 to 0x17 with no gaps.
    /// </summary>
    internal enum TokenType : byte
    {
        Identifier = 20, // 0x14
        Number = 21, // 0x15
        String = 22, // 0x16
        Symbol = 23, // 0x17
    }
}
