/*
 * Runs an interactive, line-edited command shell over an SSH server channel. Bytes that reach
 * Write are fed to a TerminalSession and decoded into key codes, which edit an in-memory line with
 * a cursor and a command history. When a line is submitted, it goes either to a command that has
 * made itself active for follow-up input, or to ExecuteCommand. ExecuteCommand dispatches by the
 * first word to a registered ShellCommand, or to the default command. RunScript pushes several
 * lines through the same dispatcher and then closes the channel with an exit status, while the
 * channel callbacks stop any running Process that the shell holds under a lock on itself.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using EnterpriseDT.Util.Debug;
using Terminal;

namespace App.Terminal
{
    /// <summary>
    /// Acts as the data channel for one SSH shell session and holds all editing state for the line
    /// being typed. Commands call back into it through WriteLine, WriteOutput, ClearScreen and the
    /// active-command accessors.
    /// </summary>
    class UnixShell: Transport.Channels.IDataChannel
    {
        /// <summary>
        /// Placeholder that ExecuteCommand replaces with the session's working directory before
        /// handing the line to a command.
        /// </summary>
        static String CwdToken = "%CWD%";
        
        protected static Logger Logger = Logger.GetLogger("UnixShell");
        private SshServerChannels.SshServerChannel channel;
        protected App.Sessions.SftpSession Context;
        /// <summary>
        /// Submitted top-level command lines in order; historyIndex is the entry the next up-key
        /// recall will show, and -1 means nothing earlier is left.
        /// </summary>
        private List<String> history = new List<String>();
        private int historyIndex = -1;
        /// <summary>
        /// Text of the edit line as it stood after the last ordinary character. Write clears it on
        /// submit, and the down-key path restores it once it moves past the newest history entry.
        /// </summary>
        private String savedLine = "";
        private StringBuilder scratch = new StringBuilder();
        protected TerminalSession terminal;
        private int cursorPosition;
        private bool insertMode = true;
        private bool echoInput = true;
        private int lastLineLength;
        private char lastChar;
        /// <summary>
        /// Cursor position captured before each key is handled, so RedrawLine can step back from
        /// where the screen cursor actually was.
        /// </summary>
        private int previousCursorPosition;
        private StringBuilder line;
        private int exitStatus;
        private String prompt;
        private bool closeOnExit;
        private bool isWindowsUser;
        /// <summary>
        /// Receives every line whose first word matches no registered alias.
        /// </summary>
        protected ShellSiteCommands.ShellSiteCommand DefaultCommand;
        /// <summary>
        /// Keyed by alias, so a command with several aliases appears under several keys that all
        /// map to the same instance.
        /// </summary>
        protected Dictionary<String, App.Shell.ShellCommand> Commands = new Dictionary<String, App.Shell.ShellCommand>();
        /// <summary>
        /// A process and the active command may be read and written from different calls, so both
        /// are only touched inside lock(this).
        /// </summary>
        private Process process;
        private App.Shell.ShellCommand activeCommand;

        /// <summary>
        /// Shows the prompt immediately and leaves the channel open when a quit-style exit happens.
        /// </summary>
        internal UnixShell(SshServerChannels.SshServerChannel channel,
            App.Sessions.SftpSession session) : this(channel, session, true, false)

        {

        }

        internal UnixShell(SshServerChannels.SshServerChannel channel,
            App.Sessions.SftpSession session, bool showPrompt, bool closeOnExit)
        {
            this.channel = channel;
            this.Context = session;
            this.isWindowsUser = session.User.GetPlatform() == 
                Platforms.PlatformKind.WINDOWS;
            // All output of the shell, including echo and cursor moves, goes through this
            // terminal, which writes to the same channel.
            this.terminal = new TerminalSession(channel, "", 0, 0);
            this.line = new System.Text.StringBuilder();
            this.cursorPosition = 0;
            this.insertMode = true;
            // RegisterCommands is virtual and runs here, so a subclass override executes before
            // that subclass's own constructor body has run.
            this.RegisterCommands();
            this.closeOnExit = closeOnExit;

            if (showPrompt)
            {
                // Only the first prompt is sent here; later prompts come from the empty-line
                // branch in Write or from the not-found message in ExecuteCommand.
                this.terminal.SendText(this.Prompt);
            }
        }

        public string Name()
        {
            return "SSH";
        }

        /// <summary>
        /// Setting null marks that no external process is running, which RunScript checks before
        /// closing the channel.
        /// </summary>
        internal void SetProcess(Process newProcess)
        {
            lock (this)
            {
                this.process = newProcess;
            }
        }

        internal Process GetProcess()
        {
            lock (this)
            {
                return this.process;
            }
        }

        /// <summary>
        /// While a command is active, each submitted non-empty line is passed to it instead of
        /// being parsed as a new command.
        /// </summary>
        internal void SetActiveCommand(App.Shell.ShellCommand command)
        {
            lock (this)
            {
                this.activeCommand = command;
            }
        }

        internal App.Shell.ShellCommand GetActiveCommand()
        {
            lock (this)
            {
                return this.activeCommand;
            }
        }

        /// <summary>
        /// With echo off, AppendChar sends nothing and RedrawLine returns at once, but the line is
        /// still built, so typed text such as a password stays hidden.
        /// </summary>
        internal void SetEchoInput(bool echo)
        {
            this.echoInput = echo;
        }

        internal bool GetEchoInput()
        {
            return this.echoInput;
        }

        internal bool GetCloseOnExit()
        {
            return closeOnExit;
        }

        protected virtual void RegisterCommands()
        {
            // DefaultCommand is a separate instance from the one registered under its aliases, so
            // state held by one is not seen by the other.
            this.DefaultCommand = new ShellSiteCommands.ShellSiteCommand();
            this.RegisterCommand( new ShellSiteCommands.ShellSiteCommand() );
            this.RegisterCommand( new ShellListCommands.ListCommand() );
            this.RegisterCommand( new MoveCommands.MoveCommand() );
            this.RegisterCommand( new App.Commands.Remove.RemoveCommand() );
            this.RegisterCommand( new App.Commands.MakeDirectory.MakeDirectoryCommand() );
            this.RegisterCommand( new App.Commands.ChangeDirectory.ChangeDirectoryCommand() );
            this.RegisterCommand( new App.Commands.PrintWorkingDirectory.PrintWorkingDirectoryCommand() );
            this.RegisterCommand( new App.Commands.Quota.QuotaCommand() );
            this.RegisterCommand( new ShellCopyCommands.CpCommand() );
            this.RegisterCommand( new App.Commands.Quit.QuitCommand() );
            this.RegisterCommand( new ShellClearCommands.ClearCommand() );
            this.RegisterCommand( new App.Commands.ChangePassword.ChangePasswordCommand() );
            this.RegisterCommand( new ShellHelpCommands.ShellHelpCommand() );
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so two commands sharing an
        /// alias make registration fail partway through.
        /// </summary>
        protected void RegisterCommand(App.Shell.ShellCommand command)
        {
            foreach (String alias in command.Aliases)
            {
                this.Commands.Add(alias, command);
            }
        }


        /// <summary>
        /// Lists every alias on its own row with its command's description, sorted by alias. A
        /// command with aliases "ls" and "dir" therefore yields two rows with the same description.
        /// </summary>
        internal virtual String DescribeCommands()
        {
            StringBuilder text = new StringBuilder();
            List<String> names = new List<String>();
            foreach (App.Shell.ShellCommand command in this.Commands.Values)
            {
                foreach (String alias in command.Aliases)
                {
                    if (!names.Contains(alias))
                    {
                        names.Add(alias);
                    }
                }
            }
            // List<String>.Sort uses the default string comparer, which is culture-sensitive.
            names.Sort();

            foreach (String name in names)
            {
                App.Shell.ShellCommand command = this.Commands[name];
                text.Append(name);
                text.Append("\t");
                text.Append(command.Description);
                text.Append(terminal.GetNewLine());
            }
            return text.ToString();
        }

        /// <summary>
        /// Lookup uses the dictionary's default comparer, so the name must match an alias exactly,
        /// including case.
        /// </summary>
        internal virtual String GetCommandHelp(String name)
        {
            StringBuilder text = new StringBuilder();
            if (Commands.ContainsKey(name))
            {
                App.Shell.ShellCommand command = this.Commands[name];
                text.Append(command.Usage);
                text.Append(terminal.GetNewLine());
            }
            else
            {
                text.Append("Unknown command '" + name + "'");
                text.Append(terminal.GetNewLine());
            }
            return text.ToString();
        }

        internal void WriteLine(String text)
        {
            terminal.SendText(text);
            terminal.SendText(terminal.GetNewLine());
        }

        /// <summary>
        /// With no explicit prompt, the text is rebuilt on every read as user@host:directory&gt;
        /// followed by a space. It therefore follows working-directory changes, and assigning null
        /// goes back to this computed form.
        /// </summary>
        internal String Prompt
        {
            get 
            {
                if (prompt == null)
                {
                    StringBuilder text = new StringBuilder(Context.UserName).Append(
                        "@").Append(Context.GetHostName()).Append(":").Append(
                            Context.GetWorkingDirectory()).Append(
                                "> ");
                    return text.ToString();
                }
                return prompt;
            }
            set
            {
                this.prompt = value;
            }

        }

        internal String GetNewLine()
        {
            return this.terminal.GetNewLine();
        }

        internal void WriteOutput(String text)
        {
            terminal.SendText(text);
        }

        /// <summary>
        /// Erases the screen and moves the cursor to its top left corner.
        /// </summary>
        internal void ClearScreen()
        {
            terminal.ResetCursorPosition();
            terminal.SendEraseScreen();
        }

        /// <summary>
        /// Each byte chunk is fed to the terminal; a false return means there are no keys to
        /// process yet. Key codes are then drained until ReadKey goes negative or the channel
        /// closes, so one chunk can carry several keys.
        /// </summary>
        public void Write(byte[] data, int offset, int count)
        {
            if (!terminal.FeedInput(data, offset, count))
            {
                return;
            }

            int key = 0;

            while ((key = terminal.ReadKey()) >= 0 && !this.channel.IsClosed())
            {
                // RedrawLine uses this value, so it must be recorded before any case changes the
                // cursor.
                this.previousCursorPosition = this.cursorPosition;
             
                switch(key)
                {
                    // This code kills the running process, if any, without touching the edit line.
                    case 1307:
                        this.KillProcess();
                        break;
                    // At column 0 there is nowhere to move, so the bell sounds instead.
                    case 1004:
                        if (!this.MoveLeft())
                        {
                            this.terminal.RingBell();
                        }
                        break;
                    case 1003:
                        if (!this.MoveRight())
                        {
                            this.terminal.RingBell();
                        }
                        break;
                    // This code and the next both remove the character just before the cursor, and
                    // both ring the bell at column 0.
                    case 1303:
                        if (this.cursorPosition != 0)
                        {
                            this.DeleteChar(this.cursorPosition - 1);
                        }
                        else
                        {
                            this.terminal.RingBell();
                        }
                        break;
                    case 1302:
                        if (this.cursorPosition != 0)
                        {
                            this.DeleteChar(this.cursorPosition - 1);
                        }
                        else
                        {
                            this.terminal.RingBell();
                        }
                        break;
                    // Key 10 submits the line: a newline is echoed first, then the text is
                    // dispatched.
                    case 10:
                        this.terminal.SendText(this.terminal.GetNewLine());
                        if (this.line.Length > 0)
                        {
                            String entered = this.line.ToString();
                            // Without an active command the text is run as a new command and
                            // appended to history, with the recall index set to the newest entry.
                            // Text given to an active command is not recorded.
                            if (this.GetActiveCommand() == null)
                            {
                                this.ExecuteCommand(entered);
                                history.Add(entered);
                                this.historyIndex = history.Count - 1;
                            }
                            else
                            {
                                this.GetActiveCommand().Execute(entered, this, this.Context);
                            }
                        }
                        else
                        {
                            // An empty line ends an active command's dialogue: Reset is called,
                            // the command is cleared and the prompt is shown again.
                            if (this.GetActiveCommand() != null)
                            {
                                this.GetActiveCommand().Reset();
                                this.SetActiveCommand(null);
                            }
                            this.terminal.SendText(this.Prompt);
                        }
                        // Every submit, empty or not, starts a fresh buffer at cursor 0 and
                        // forgets the saved typed text.
                        this.line = new StringBuilder();
                        this.cursorPosition = 0;
                        this.savedLine = "";
                        break;
                    // Example with history [a, b] right after submitting b (index 1): up shows b
                    // and sets index 0, up shows a and sets -1, and a third up rings the bell. If
                    // index equals the count after walking down past the end, it first steps back
                    // two, so count 2 gives index 0.
                    case 1001:
                        if (this.historyIndex == history.Count)
                        {
                            this.historyIndex -= 2;
                        }
                        if (history.Count > 0 && this.historyIndex >= 0)
                        {
                            String previous = history[this.historyIndex--];
                            this.line = new StringBuilder();
                            this.line.Append(previous);
                            this.cursorPosition = previous.Length;
                            this.RedrawLine();
                        }
                        else
                        {
                            this.terminal.RingBell();
                        }
                        break;
                    // Example with history [a, b] and index -1: down sets index 1, shows b and
                    // moves to 2. The next down finds index equal to the count and restores the
                    // saved typed text, or rings the bell if there is none.
                    case 1002:
                        if (history.Count > 0)
                        {
                            if (this.historyIndex < 0)
                            {
                                this.historyIndex = 1;
                            }

                            if (this.historyIndex == history.Count)
                            {
                                if (this.savedLine.Length > 0)
                                {
                                    this.line = new StringBuilder();
                                    this.line.Append(savedLine);
                                    this.cursorPosition = savedLine.Length;
                                    this.RedrawLine();
                                    // The restored text also replaces the newest history entry.
                                    history[history.Count - 1] = this.savedLine;
                                    this.savedLine = "";
                                }
                                else
                                {
                                    this.terminal.RingBell();
                                }
                            }
                            else
                            {
                                String next = history[this.historyIndex++];
                                this.line = new StringBuilder();
                                this.line.Append(next);
                                this.cursorPosition = next.Length;
                                this.RedrawLine();
                            }
                        }
                        else
                        {
                            terminal.RingBell();
                        }
                        break;
                    // This code has no action beyond the bell.
                    case 1301:
                        terminal.RingBell();
                        break;
                    // Any other code is treated as a character, cast straight to char; the saved
                    // text is refreshed after each one.
                    default:
                        this.HandleChar(key);
                        this.savedLine = this.line.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// GetProcess and SetProcess lock again on the same object, which is allowed because
        /// Monitor locks are re-entrant. The finally block clears the reference even when Kill
        /// throws.
        /// </summary>
        private void KillProcess()
        {
            lock (this)
            {
                if (GetProcess() != null)
                {
                    try
                    {
                        GetProcess().Kill();
                        Logger.Warn("Killed current process");
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Failed to kill process: {0}", ex, ex.Message);
                    }
                    finally
                    {
                        SetProcess(null);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the script on '\n' and drops empty entries, so a trailing '\r' stays on each
        /// line. Every line runs even after a failure, and failedStatus keeps the status of the
        /// last failing line; for example, statuses 0, 2, 0 end with CloseWithError sending 2.
        /// </summary>
        internal void RunScript(String script)
        {
            String[] lines = script.Split(new Char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int failedStatus = 0;

            foreach (String scriptLine in lines)
            {
                int status = this.ExecuteCommand(scriptLine);
                Logger.Debug("Exit status: " + status);

                if (status != 0)
                {

                    failedStatus = this.exitStatus;
                }
            }

            {
                // If a process is still registered, the channel is left open and no status is sent
                // here.
                bool finished = true;
                lock (this)
                {
                    if (GetProcess() != null)
                    {
                        finished = false;
                    }
                }
                if (finished)
                {
                    if (failedStatus == 0)
                    {
                        this.CloseSuccess3();
                        return;
                    }
                    this.exitStatus = failedStatus;
                    this.CloseWithError();
                }
            }
        }

        /// <summary>
        /// The command name is the trimmed text up to the first space, so "  ls -l" gives "ls"; a
        /// tab is not treated as a separator. The command still receives the original untrimmed
        /// line. The result is also stored in exitStatus for CloseWithError.
        /// </summary>
        internal int ExecuteCommand(String commandLine)
        {
            String trimmed = commandLine.Trim();
            Logger.Debug("Shell command: '" + trimmed + "'");

            String name = trimmed;

            int index = trimmed.IndexOf(' ');

            if (index > 0)
            {
                name = trimmed.Substring(0, index);
            }
            
            bool known = this.Commands.ContainsKey(name);
            if (known || this.DefaultCommand != null)
            {
                App.Shell.ShellCommand command = null;
                if (known)
                {
                    command = this.Commands[name];
                }
                else
                {
                    command = this.DefaultCommand;
                }

                // The search runs on the untrimmed line and needs a match index above 0, so a
                // placeholder at the very first character is not replaced. When it matches,
                // Replace substitutes every occurrence.
                if ((index = commandLine.IndexOf(CwdToken)) > 0)
                {

                    String cwd = Context.GetWorkingDirectory();
                    Logger.Debug("Substituting '{0}' for %CWD%", cwd);
                    commandLine = commandLine.Replace(CwdToken, cwd);

                }

                exitStatus = command.Execute(commandLine, this, Context);
            }
            else
            {
                // Unknown names with no default command get status 1, and the prompt is appended
                // to the message so the user can type again.
                exitStatus = 1;
                StringBuilder message = new StringBuilder(trimmed);
                message.Append(": command not found");
                message.Append(terminal.GetNewLine());
                message.Append(this.Prompt);
                terminal.SendText(message.ToString());
            }
            
            return exitStatus;
        }

        /// <summary>
        /// The character is inserted but the cursor index is unchanged, so it now sits on the new
        /// character; HandleChar uses this when insert mode is off.
        /// </summary>
        private void InsertCharKeepCursor(int position, char ch)
        {
            line.Insert(position, ch);
            this.RedrawLine();
        }

        /// <summary>
        /// The cursor advances only when the insertion point is at or before it; for example,
        /// inserting at 2 with the cursor at 5 moves the cursor to 6.
        /// </summary>
        private void InsertChar(int position, char ch)
        {
            this.SaveLineLength();
            line.Insert(position, ch);
            if (this.cursorPosition >= position)
            {
                this.cursorPosition++;
            }
            this.RedrawLine();
        }

        /// <summary>
        /// Callers pass cursor-1, which is at least 0, so Remove stays in range. The cursor then
        /// drops by one because it sat after the removed character.
        /// </summary>
        private void DeleteChar(int position)
        {
            this.SaveLineLength();
            line.Remove(position, 1);
            if (this.cursorPosition > position)
            {
                this.cursorPosition--;
            }
            this.RedrawLine();

        }

        /// <summary>
        /// The cursor always advances by the text length, whatever the insertion position.
        /// </summary>
        private void InsertText(int position, String text)
        {
            this.SaveLineLength();
            this.line.Insert(position, text);
            this.cursorPosition += text.Length;
            this.RedrawLine();
        }

        /// <summary>
        /// Used only when the cursor is at the end, so echoing the single character is enough and
        /// no redraw is needed.
        /// </summary>
        public void AppendChar(char ch)
        {
            this.SaveLineLength();
            this.line.Append(ch);
            this.cursorPosition++;
            if (!this.echoInput)
            {

                return;
            }
            this.terminal.SendChar(ch);
        }

        /// <summary>
        /// Unlike AppendChar, this sends the text even when echo is off.
        /// </summary>
        public void AppendText(String text)
        {
            this.SaveLineLength();
            this.line.Append(text);
            this.cursorPosition += text.Length;
            this.terminal.SendText(text);
        }

        public int GetCursorPosition()
        {
            return this.cursorPosition;
        }

        /// <summary>
        /// Positions past the end clamp to the line length; for example, length 4 and a request of
        /// 9 gives 4. Negative values are stored as given, and the screen cursor is not moved.
        /// </summary>
        public void SetCursorPosition(int position)
        {
            if (this.line.Length < position)
            {
                cursorPosition = this.line.Length;

                return;
            }
            this.cursorPosition = position;
        }

        private char GetLastChar()
        {
            return this.lastChar;
        }

        private void SetLastChar(char ch)
        {
            this.lastChar = ch;
        }

        public bool GetInsertMode()
        {
            return this.insertMode;
        }

        public void SetInsertMode(bool insert)
        {
            this.insertMode = insert;
        }

        public void RedrawLine()
        {
            // Moves back to the start of the line, erases, rewrites the line, then steps back to
            // the cursor. Example: line length 8 with cursor 5 steps back 3. With echo off nothing
            // of the line was shown, so nothing is sent, e.g. for password entry.
            if (!this.echoInput)
            {
                return;
            }
            terminal.MoveCursorRight(this.previousCursorPosition);
            terminal.SendEraseScreen();
            terminal.SendText(this.line.ToString());
            if (this.cursorPosition < this.line.Length)
            {
                terminal.MoveCursorRight(this.line.Length - this.cursorPosition);
            }
        }

        /// <summary>
        /// Returns false at the line end so Write can ring the bell. Otherwise it changes the
        /// stored index and the screen cursor by one step.
        /// </summary>
        private bool MoveRight()
        {
            if (this.cursorPosition < line.Length)
            {
                this.cursorPosition++;
                this.terminal.MoveCursorLeft(1);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false at column 0 so Write can ring the bell. Otherwise it changes the stored
        /// index and the screen cursor by one step.
        /// </summary>
        private bool MoveLeft()
        {
            if (this.cursorPosition > 0)
            {
                this.cursorPosition--;
                this.terminal.MoveCursorRight(1);
                return true;
            }
            return false;
        }

        private bool IsCursorAtEnd()
        {
            return this.cursorPosition == this.line.Length;
        }

        /// <summary>
        /// At the end of the line, the character is appended with a plain echo. Elsewhere the text
        /// is redrawn, and the insert mode decides whether the cursor follows the new character.
        /// </summary>
        private void HandleChar(int key)
        {
            if (this.IsCursorAtEnd())
            {
                this.AppendChar((char) key);
            }
            else
            {
                if (this.GetInsertMode())
                {
                    this.InsertChar(this.cursorPosition, (char) key);
                }
                else
                {
                    this.InsertCharKeepCursor(this.cursorPosition, (char) key);
                }
            }
        }

        /// <summary>
        /// Records the length before each edit in lastLineLength.
        /// </summary>
        private void SaveLineLength()
        {
            this.lastLineLength = this.line.Length;
        }

        private void StopProcess()
        {
            this.KillProcess();
        }

        /// <summary>
        /// Extended data is only logged; its bytes are ignored.
        /// </summary>
        public void OnExtendedData(int type, byte[] data)
        {
            Logger.Debug("OnExtendedData(type=" + type + ")");
        }

        internal void CloseWithError()
        {
            Logger.Info("CloseError(status=" + this.exitStatus + ")");
            // The process is stopped before the status is sent, and the channel is closed last.
            this.StopProcess();
            // The stored exitStatus is sent, not a fixed error code; RunScript stores the failing
            // line's status there first.
            this.channel.SendExitStatus(exitStatus);
            this.channel.CloseIfOpen();
        }

        /// <summary>
        /// Always reports status 0, whatever exitStatus holds.
        /// </summary>
        internal void CloseSuccess3()
        {
            Logger.Info("CloseSuccess()");
            this.StopProcess();
            this.channel.SendExitStatus(0);
            this.channel.CloseIfOpen();
           
        }

        
        /// <summary>
        /// Only stops the running process; no status is sent and the channel is not closed.
        /// </summary>
        public void Flush()
        {

            Logger.Debug("Closed admin shell");
            this.StopProcess();
        }

        /// <summary>
        /// Stops the process and reports status 0 but leaves closing the channel to other code.
        /// </summary>
        public void Connect()
        {
            Logger.Debug("OnChannelEOF()");
            this.StopProcess();
            this.channel.SendExitStatus(0);
        }

        /// <summary>
        /// The failure is only logged; the shell's state is unchanged.
        /// </summary>
        public void RaiseFailure(System.Exception ex, String message)
        {
            Logger.Debug(message, ex);
        }

        public void Disconnect()
        {
            Logger.Debug("Shell ready");
        }

        /// <summary>
        /// The packet type is logged and the data is ignored.
        /// </summary>
        public void WriteEncoded(byte type, byte[] data, int offset, int count)
        {
            Logger.Debug("OnMiscPacket(" + type +")");
        }
    }
}
