using System.Text;

namespace EnterpriseDT.Net.FtpServer.SFtp
{
    /// <summary>
    /// The control codes of an ANSI (VT100) terminal as a shell sees them: input bytes become key
    /// codes (1001-1004 the arrow keys up, down, right, left; 1200 the start of an escape
    /// sequence; 1301 tab; 1302 delete; 1303 backspace; 1305 an unknown sequence; 1307 Ctrl+C),
    /// and cursor, erase and special codes become the escape sequences sent to the terminal.
    /// </summary>
    internal class Terminal
    {
        private const char Escape = (char)27;

        private string terminalType;

        internal Terminal(string terminalType)
        {
            this.terminalType = terminalType;
        }

        internal string TerminalType
        {
            get { return terminalType; }
        }

        /// <summary>
        /// The number of bytes that follow ESC in a key's escape sequence ("[A").
        /// </summary>
        internal int GetAtomicSequenceLength()
        {
            return 2;
        }

        internal int TranslateControlCharacter(int key)
        {
            switch (key)
            {
                case 27:
                    return 1200;
                case 9:
                    return 1301;
                case 127:
                    return 1302;
                case 8:
                    return 1303;
                case 3:
                    return 1307;
                default:
                    return key;
            }
        }

        /// <summary>
        /// The key of the bytes after ESC: "[A" to "[D" (or "OA" to "OD") are the arrow keys.
        /// </summary>
        internal int TranslateEscapeSequence(int[] sequence)
        {
            if (sequence.Length == 2 && (sequence[0] == '[' || sequence[0] == 'O') && sequence[1] >= 'A' && sequence[1] <= 'D')
                return 1001 + sequence[1] - 'A';
            return 1305;
        }

        /// <summary>
        /// 1100 erases from the cursor to the end of the screen, 1101 the screen above the cursor,
        /// 1103 the whole line, 1104 to the end of the line, 1105 to its start, 1106 the
        /// character under the cursor.
        /// </summary>
        internal byte[] GetEraseSequence(int eraseType)
        {
            string code;
            switch (eraseType)
            {
                case 1101: code = "1J"; break;
                case 1103: code = "2K"; break;
                case 1104: code = "K"; break;
                case 1105: code = "1K"; break;
                case 1106: code = "P"; break;
                default: code = "J"; break;
            }
            return Sequence(code);
        }

        /// <summary>
        /// Moves the cursor <paramref name="count"/> places in a direction given as an arrow key
        /// code.
        /// </summary>
        internal byte[] GetCursorMoveSequence(int direction, int count)
        {
            if (count <= 0)
                return new byte[0];
            return Sequence(count.ToString() + (char)('A' + direction - 1001));
        }

        /// <summary>
        /// Moves the cursor to a row and column counted from 0.
        /// </summary>
        internal byte[] GetCursorPositioningSequence(int[] position)
        {
            return Sequence((position[0] + 1) + ";" + (position[1] + 1) + "H");
        }

        /// <summary>
        /// 1051 saves the cursor position, 1052 restores it.
        /// </summary>
        internal byte[] GetSpecialSequence(int code)
        {
            return Sequence(code == 1051 ? "s" : "u");
        }

        private static byte[] Sequence(string code)
        {
            return Encoding.ASCII.GetBytes(Escape + "[" + code);
        }
    }
}
