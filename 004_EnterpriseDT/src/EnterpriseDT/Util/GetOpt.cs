/*
 * Parses command-line arguments one option at a time, in the style of POSIX getopt. The
 * constructor turns an option spec string into a table of ShortOpt entries and keeps the chosen
 * slice of arguments. Each Getopt call then reads one or two arguments and returns the next option
 * letter, '?' (0x3f) on an error, or -1 when no arguments remain. Letters bundled after the first
 * in one argument are queued and handed out by later calls before any new argument is read.
 */
namespace EnterpriseDT.Util
{
    using System;
    using System.Collections;
    using System.Text;

    public class GetOpt
    {
        private string program;
        private string[] args;
        private string options;
        private bool opterr;
        private char optionMarker;
        /// <summary>
        /// Index into args of the next unread argument; it moves forward by one, or by two when an
        /// option takes the following argument.
        /// </summary>
        private int optionIndex;
        private Hashtable optionTable;
        /// <summary>
        /// ShortOpt entries for the extra letters of a bundled argument such as "-xyz", returned
        /// first-in first-out.
        /// </summary>
        private ArrayList pendingOptions;
        private StringBuilder errors;
        private string optArg;

        public GetOpt(string program, string[] args, string options) : this(program, args, 0, options, '-')
        {
        }

        public GetOpt(string program, string[] args, int firstarg, string options) : this(program, args, firstarg, options, '-')
        {
        }

        /// <summary>
        /// Init must run before ParseOptions, which fills the table Init creates. With firstarg 1
        /// and three arguments, args[1] and args[2] are copied; with firstarg 0 the caller's array
        /// is kept by reference, and a negative or too-large firstarg leaves no arguments.
        /// </summary>
        public GetOpt(string program, string[] args, int firstarg, string options, char optionMarker)
        {
            this.opterr = true;
            this.Init();
            this.program = program;
            this.options = options;
            this.optionMarker = optionMarker;
            this.ParseOptions(options);
            if (firstarg == 0)
            {
                this.args = args;
            }
            else if ((firstarg > 0) && (firstarg < args.Length))
            {
                string[] strArray = new string[args.Length - firstarg];
                for (int i = 0; i < (args.Length - firstarg); i++)
                {
                    strArray[i] = args[firstarg + i];
                }
                this.args = strArray;
            }
            else
            {
                this.args = new string[0];
            }
        }

        /// <summary>
        /// Queued letters are drained before the next argument is read, so "-xyz" returns 'x', then
        /// 'y', then 'z' over three calls.
        /// </summary>
        public int Getopt()
        {
            if (this.pendingOptions.Count > 0)
            {
                ShortOpt item = (ShortOpt) this.pendingOptions[0];
                this.pendingOptions.RemoveAt(0);
                // A queued letter that needs an argument is reported as an error, because a
                // bundled letter is never given one.
                if (item.Unknown)
                {
                    this.Error("Unknown option '" + item.Letter + "'.");
                    return 0x3f;
                }
                if (item.RequiresArgument)
                {
                    this.Error("Argument required for option '" + item.Letter + "' but not found.");
                    return 0x3f;
                }
                return item.Letter;
            }
            if (this.optionIndex >= this.args.Length)
            {
                return -1;
            }
            this.optArg = null;
            string str = this.args[this.optionIndex++];
            // Computed after the increment, so it is true when the argument just read was the last
            // one.
            bool flag = this.optionIndex == this.args.Length;
            if ((str.Length > 1) && (str[0] == this.optionMarker))
            {
                char key = str[1];
                ShortOpt opt2 = (ShortOpt) this.optionTable[key.ToString()];
                if (opt2 != null)
                {
                    // Text after the option letter is either that option's inline argument or more
                    // bundled letters.
                    if (str.Length > 2)
                    {
                        if (opt2.MaybeArgument)
                        {
                            // With "b:" in the spec, "-bfoo" makes OptArg "foo".
                            this.optArg = str.Substring(2);
                        }
                        else
                        {
                            for (int i = 2; i < str.Length; i++)
                            {
                                char letter = str[i];
                                ShortOpt opt3 = (ShortOpt) this.optionTable[letter.ToString()];
                                if (opt3 != null)
                                {
                                    this.pendingOptions.Add(opt3);
                                }
                                else
                                {
                                    // Unknown letters are still queued, marked Unknown, so the
                                    // error is raised in order when that letter's turn comes.
                                    opt3 = new ShortOpt(letter, false, false);
                                    opt3.Unknown = true;
                                    this.pendingOptions.Add(opt3);
                                }
                            }
                        }
                    }
                    else if (opt2.MaybeArgument && opt2.RequiresArgument)
                    {
                        if (flag)
                        {
                            this.Error("Argument required for option '" + key + "' but not found.");
                            return 0x3f;
                        }
                        this.optArg = this.args[this.optionIndex++];
                    }
                }
                else
                {
                    if (this.opterr)
                    {
                        this.Error("Unknown option '" + key + "'.");
                    }
                    return 0x3f;
                }
                return key;
            }
            // Reached for any argument that does not start with the marker, or is the marker
            // alone; parsing continues with later arguments.
            this.Error("Invalid syntax '" + str + "'.");
            return 0x3f;
        }

        /// <summary>
        /// Each letter may be followed by ':' (argument required) or '::' (argument optional). For
        /// "ab:c::", 'a' takes none, 'b' is stored with both flags true, and 'c' with MaybeArgument
        /// true but RequiresArgument false. A repeated letter replaces its earlier entry.
        /// </summary>
        private void ParseOptions(string s)
        {
            int index = 0;
            while (index < s.Length)
            {
                bool maybeArgument = false;
                bool requiresArgument = false;
                char letter = s[index];
                if ((++index < s.Length) && (s[index] == ':'))
                {
                    maybeArgument = true;
                    requiresArgument = true;
                    if ((++index < s.Length) && (s[index] == ':'))
                    {
                        requiresArgument = false;
                        index++;
                    }
                }
                this.optionTable[letter.ToString()] = new ShortOpt(letter, maybeArgument, requiresArgument);
            }
        }

        private void Init()
        {
            this.optionTable = new Hashtable();
            this.pendingOptions = new ArrayList();
            this.errors = new StringBuilder();
        }

        /// <summary>
        /// Messages are appended with no separator, so ErrorMessages joins them end to end.
        /// </summary>
        private void Error(string msg)
        {
            if (this.opterr)
            {
                Console.Error.WriteLine(msg);
            }
            this.errors.Append(msg);
        }

        /// <summary>
        /// Reset to null whenever Getopt reads a new argument, but left unchanged when a queued
        /// letter is returned.
        /// </summary>
        public string OptArg
        {
            get
            {
                return this.optArg;
            }
        }

        public string ErrorMessages
        {
            get
            {
                return this.errors.ToString();
            }
        }

        /// <summary>
        /// Write-only; the constructor turns it on, and turning it off stops printing to standard
        /// error.
        /// </summary>
        public bool Opterr
        {
            set
            {
                this.opterr = value;
            }
        }

        public string Options
        {
            get
            {
                return this.options;
            }
        }

        public string Program
        {
            get
            {
                return this.program;
            }
        }
    }
}
