/*
 * Runs an interactive JavaScript console over an SSH channel: incoming bytes go to the terminal
 * session, which yields key codes that Write turns into line edits, history browsing or command
 * execution. Each completed line is run in a ScriptEngineHost that is set up in the constructor
 * with a host bridge, the session's working directory and a console writer. Results are echoed as
 * text or pretty JSON, followed by a fresh prompt. The cursor position, edit buffer and history
 * are shared by the editing helpers. A lock-guarded process reference lets the kill key and
 * Cleanup terminate a running child process before the engine is disposed and the channel closed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Json;
using App.Converters;

namespace Ssh.Javascript {
	internal class JavascriptShell : Transport.Channels.IDataChannel {
		protected static Logger Log = Logger.GetLogger("JavascriptShell");
		/// <summary>
		/// The SSH channel backing the admin shell
		/// </summary>
		private SshServerChannels.SshServerChannel channel;
		/// <summary>
		/// Supplies the prompt parts, the home directory searched for .jssrc, the file transport
		/// and the user session handed to the script host bridge.
		/// </summary>
		protected App.Sessions.SftpSession Session;
		/// <summary>
		/// Previously entered commands
		/// </summary>
		List<string> commandHistory = new List<string>();
		/// <summary>
		/// Current index in command history
		/// </summary>
		int historyIndex = -1;
		/// <summary>
		/// Saved pending command when browsing command history
		/// </summary>
		string pendingCommand = "";

		StringBuilder lineBuffer = new StringBuilder();
		/// <summary>
		/// Both input decoding and all output go through this one terminal, so it must exist before
		/// the constructor sends the welcome prompt.
		/// </summary>
		protected Terminal.TerminalSession terminal;
		/// <summary>
		/// Index into commandBuffer where the next typed character lands. The shown editing paths
		/// keep it between 0 and commandBuffer.Length.
		/// </summary>
		private int cursorPosition = 0;
		/// <summary>
		/// True when user is in insert mode, else false
		/// </summary>
		bool insertMode = true;
		int savedBufferLength;
		char lastChar;
		/// <summary>
		/// Cursor index captured at the start of each key in Write, before the key changes it, so
		/// RedrawLine can move back over the text the cursor had crossed.
		/// </summary>
		int previousCursorPosition;

		/// <summary>
		/// Text of the line being edited. Write replaces it with a new builder after Enter and when
		/// a history entry is recalled, rather than clearing it.
		/// </summary>
		StringBuilder commandBuffer;
		/// <summary>
		/// 0 after a successful command and 1 after one that threw. CloseWithError reports this
		/// value as the channel's exit status.
		/// </summary>
		private int exitStatus;

		private String customPrompt = null;

		/// <summary>
		/// When no custom prompt is set, it is rebuilt on every read from the current user, host
		/// and working directory, for example "user@host:/dir&gt; ", so a change of directory
		/// inside a script shows at the next prompt.
		/// </summary>
		internal String Prompt {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				if (customPrompt == null) {
					StringBuilder sb = new StringBuilder(Session.UserName);
					sb.Append("@").Append(Session.GetHostName()).Append(":")
							.Append(Session.GetWorkingDirectory()).Append("> ");
					return sb.ToString();
				} else {
					return customPrompt;
				}
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {
				customPrompt = value;
			}
		}
		private bool execMode;
		private bool isWindowsUser;
		private ScriptEngineHost engine;
		private App.Scripting.JsHostBridge hostBridge;
		/// <summary>
		/// Child process that the kill key and Cleanup terminate. It is read and written only under
		/// lock(this) through GetShellProcess and SetShellProcess.
		/// </summary>
		private Process currentProcess;
		/// <summary>
		/// Interactive form: sends the prompt at once and is not in exec mode.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal JavascriptShell(SshServerChannels.SshServerChannel channel, App.Sessions.SftpSession session) : this(channel, session, true, false) {
		}
		/// <summary>
		/// The order matters: terminal first, then the optional prompt, then the engine. The engine
		/// gets the bridge and console delegates before .jssrc runs, so the startup script can
		/// already use them.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal JavascriptShell(SshServerChannels.SshServerChannel channel, App.Sessions.SftpSession session, bool printWelcome, bool execMode) {
			this.channel = channel;
			Session = session;
			isWindowsUser = Session.User.GetPlatform() == Platforms.PlatformKind.WINDOWS;
			terminal = new Terminal.TerminalSession(channel, "", 0, 0);
			terminal.SetLineMode(2);
			commandBuffer = new StringBuilder();
			cursorPosition = 0;
			insertMode = true;
			this.execMode = execMode;
			if (printWelcome) {
				terminal.SendText(Prompt);
			}
			engine = new ScriptEngineHost();
			hostBridge = new App.Scripting.JsHostBridge((PlugInHosts.IUserSession) session);
			App.Scripting.FtpJavascriptBridge.ConfigureEngine(engine, new GetWorkDirDelegate(GetWorkDir), null,
					hostBridge, new ConsoleWriteDelegate(WriteConsoleLine));
			engine.AllowClr(true);
			engine.DisableSecurity();
			// The outer catch only logs failures to locate or open .jssrc. Errors raised while
			// running the script are caught inside and also shown on the terminal, so setup of the
			// shell goes on either way.
			try {
				String scriptPath = VirtualFiles.VirtualFile.Combine(
						Session.HomeDirectory.GetFullPath(), ".jssrc");
				VirtualFiles.VirtualFile scriptFile = Session.GetTransport().GetFile(Session, scriptPath);
				// A missing .jssrc in the home directory is skipped without any message.
				if (scriptFile.Exists(Session)) {
					Log.Debug("Executing .jssrc");
					using(var sr = new System.IO.StreamReader(scriptFile.GetReadStream(Session))) {
						try {
							string rc = sr.ReadToEnd();
							engine.Run(rc);
							Log.Debug(".jssrc executed");
						} catch (Exception ex) {
							terminal.SendText("Error in .jssrc script: " + ex.Message
									+ "\r\n");
							Log.Error("Error in .jssrc script", ex);
						}
					}
				}
			} catch (Exception ex) {
				Log.Error("Error while reading .jssrc", ex);
			}
		}

#region SshChannelServer implementation

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public String Name() {
			return "SSH";
		}

		#endregion SshChannelServer implementation

		/// <summary>
		/// Given to the engine as a delegate, so scripts read the session's working directory at
		/// the time of the call and not a copy taken at setup.
		/// </summary>
		private string GetWorkDir() {
			return Session.GetWorkingDirectory();
		}

		/// <summary>
		/// Console output from scripts is written straight to the terminal with a CRLF, unlike
		/// PrintLine, which asks the terminal for its newline.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void WriteConsoleLine(String text) {
			terminal.SendText(text + "\r\n");
		}

		#region IChannelListener implementation
		/// <summary>
		/// Returns at once when FeedInput reports no usable input. Otherwise it drains every
		/// decoded key, one ReadKey at a time until a negative value, and dispatches each to
		/// editing, history or execution.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Write(byte[] data, int offset, int len) {
			if (!terminal.FeedInput(data, offset, len)) {
				return;
			}
			int c;
			while ((c = terminal.ReadKey()) >= 0) {
				// Checked before each key, so a channel closed by an exit command earlier in the
				// same batch stops the remaining keys from touching a disposed engine.
				if (channel.IsClosed()) {
					// The connection was broken, do not process any more data
					return;
				}
				previousCursorPosition = cursorPosition;
				switch (c) {
				// This key code only kills the tracked process. It does not change the edit
				// buffer.
				case 1307:{
					// Kill running process, if any
					KillCurrentProcess();
					break;
				}
				// MoveLeft and MoveRight return false at the buffer edges, which turns into a bell
				// instead of a cursor move.
				case 1004:{
					if (MoveLeft() == false) {
						terminal.RingBell();
					}
					break;
				}
				case 1003:{
					if (MoveRight() == false) {
						terminal.RingBell();
					}
					break;
				}
				// Handled the same way as the backspace case below: removes the character before
				// the cursor, or rings the bell at position 0.
				case 1303:{
					if (cursorPosition != 0) {
						DeleteChar(cursorPosition - 1);
					} else {
						terminal.RingBell();
					}
					break;
				}
				case 1302:{ // BACKSPACE : erase char before cursor
					if (cursorPosition != 0) {
						DeleteChar(cursorPosition - 1);
					} else {
						terminal.RingBell();
					}
					break;
				}
				// An empty line just shows a new prompt and is not added to history. A non-empty
				// line is run first and only then added, and historyIndex is pointed at the newest
				// entry so Up recalls it.
				case 13: // CR
					terminal.SendText("\r\n");
					if (commandBuffer.Length > 0) {
						// we have a command
						var command = commandBuffer.ToString();
						ExecuteCommand(command);
						commandHistory.Add(command);
						historyIndex = commandHistory.Count - 1;
					} else {
						terminal.SendText(Prompt);
					}
					// Resets the edit state after every Enter, whether or not a command ran.
					commandBuffer = new StringBuilder();
					cursorPosition = 0;
					pendingCommand = "";
					break;
				// historyIndex points at the next entry Up will show and is decremented after use.
				// With history [a, b] after Enter (index 1), Up shows b (index 0), Up shows a
				// (index -1), and a third Up rings the bell.
				case 1001:{ // up
					if (historyIndex == commandHistory.Count) {
						historyIndex = historyIndex - 2;
					}
					if (commandHistory.Count > 0 && historyIndex >= 0) {
						var previousCommand = commandHistory[historyIndex--];
						commandBuffer = new StringBuilder();
						commandBuffer.Append(previousCommand);
						cursorPosition = previousCommand.Length;
						RedrawLine();
					} else {
						terminal.RingBell();
					}
					break;
				}
				// Down from index -1 first clamps to 0 and then steps forward while another entry
				// exists. With [a, b] and index -1, Down shows b (index 1), and a second Down
				// rings the bell.
				case 1002:{ // down
					if (commandHistory.Count > 0) {
						if (historyIndex < 0) {
							historyIndex = 0;
						}
						if (historyIndex == commandHistory.Count) {
							// When historyIndex equals the history count, the saved
							// pendingCommand, if not empty, is restored and also written over the
							// last history entry.
							if (pendingCommand.Length > 0) {
								commandBuffer = new StringBuilder();
								commandBuffer.Append(pendingCommand);
								cursorPosition = pendingCommand.Length;
								RedrawLine();
								commandHistory[commandHistory.Count - 1] = pendingCommand;
								pendingCommand = "";
							} else {
								terminal.RingBell();
							}
						} else if (historyIndex + 1 < commandHistory.Count) {
							var nextCommand = commandHistory[++historyIndex];
							commandBuffer = new StringBuilder();
							commandBuffer.Append(nextCommand);
							cursorPosition = nextCommand.Length;
							RedrawLine();
						} else {
							terminal.RingBell();
						}
					} else {
						terminal.RingBell();
					}
					break;
				}
				case 1301:
					terminal.RingBell();
					break;
				// Every key code not matched above is treated as a printable character. Its text
				// is then kept in pendingCommand for the history logic.
				default:{ // just append the character
					HandleChar(c);
					pendingCommand = commandBuffer.ToString();
					break;
				}
				}
			}
		}

		/// <summary>
		/// Kill running task
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void KillCurrentProcess() {
			// A failed Kill is only logged. The finally block still clears the reference, so later
			// calls do not try to kill the same process again.
			lock(this) {
				if (GetShellProcess() != null) {
					try {
						try {
							GetShellProcess().Kill();
							Log.Warn("Killed current process");
						} catch (Exception ex) {
							Log.Error("Failed to kill process: {0}", ex, ex.Message);
						}
					} finally {
						SetShellProcess(null);
					}
				}
			}
		}
		/// <summary>
		/// Runs each non-empty newline-separated line as a separate command, going on past
		/// failures. The channel is closed with exit status 0 only if every line succeeded,
		/// otherwise with the last failing status. For example, lines "x=1", "bad(", "y=2" give
		/// statuses 0, 1, 0, so the channel closes with status 1.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RunScript(String data) {
			// Only '\n' is a separator, so a trailing '\r' from CRLF input stays on each line and
			// is passed to the engine.
			String[] lines = data.Split(new char[]{'\n'}, StringSplitOptions.RemoveEmptyEntries);
			int status = 0;
			foreach (string line in lines) {
				int res = ExecuteCommand(line);
				Log.Debug("Exit status: " + res);
				if (res != 0) {
					status = exitStatus;
				}
			}
			// If a shell process is still tracked, the channel is left open and nothing is sent.
			bool close = true;
			lock(this) {
				if (GetShellProcess() != null) {
					close = false;
				}
			}
			if (close) {
				if (status == 0) {
					CloseSuccessfully();
				} else {
					exitStatus = status;
					CloseWithError();
				}
			}
		}
		/// <summary>
		/// Returns the exit status it stores in exitStatus and always ends by sending a prompt,
		/// except for exit and quit, which close the channel and return before a prompt is sent.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal int ExecuteCommand(string line) {
			Log.Debug("Executing command: '" + line + "'");
			try {
				// The whole line must be exactly "exit" or "quit", in any letter case. Surrounding
				// spaces stop it from matching.
				if (line.ToLower().Equals("exit") || line.ToLower().Equals("quit")) {
					CloseSuccessfully();
					return 0;
				}
				object result = engine.Run(line, null);
				// Lines that begin with "var " after trimming print no result. Engine objects are
				// turned into CLR objects and shown as pretty JSON, other non-null values via
				// ToString, and null prints nothing.
				if (!line.Trim().StartsWith("var ")) {
					if (result is Jint.Native.JsInstance) {
						var ro = App.Scripting.FtpJavascriptBridge.ToClrObject(result);
						terminal.SendText(EnterpriseDT.Util.Json.JsonSerializer.SerializeObject(ro, JsonFormat.Pretty));
						terminal.SendText("\r\n");
					} else if (result != null) {
						terminal.SendText(result.ToString());
						terminal.SendText("\r\n");
					}
				}
				exitStatus = 0;
			} catch (Exception ex) {
				exitStatus = 1;
				Log.Error(ex.ToString(), ex);
				terminal.SendText("ERROR: " + ex.Message + "\r\n");
				if (engine.CurrentSourceCode != null) {
					Log.Error(engine.CurrentSourceCode.ToString());
					terminal.SendText(engine.CurrentSourceCode.ToString());
				}
				terminal.SendText("\r\n");
			}
			terminal.SendText(Prompt);
			return exitStatus;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OverwriteChar(int position, char c) {
			commandBuffer.Insert(position, c);
			RedrawLine();
		}
		/// <summary>
		/// Caret shift rule: the cursor moves forward only when it is at or after the insertion
		/// point. For example, in "ab" with the cursor at 1, inserting 'x' at 1 gives "axb" with
		/// the cursor at 2.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InsertChar(int position, char c) {
			SaveBufferLength();
			commandBuffer.Insert(position, c);
			if (cursorPosition >= position) {
				cursorPosition++;
			}
			RedrawLine();
		}
		/// <summary>
		/// Removes one character. The cursor moves back only if it was after the removed index, so
		/// backspace at cursor 3 in "abc" deletes index 2 and leaves the cursor at 2.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void DeleteChar(int position) {
			SaveBufferLength();
			commandBuffer.Remove(position, 1);
			if (cursorPosition > position) {
				cursorPosition--;
			}
			RedrawLine();
		}
		/// <summary>
		/// Unlike InsertChar, the cursor always moves forward by the full text length, whatever the
		/// insertion point.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InsertText(int position, String text) {
			SaveBufferLength();
			commandBuffer.Insert(position, text);
			cursorPosition += text.Length;
			RedrawLine();
		}
		/// <summary>
		/// Inserts character 'c' at cursor position, and sends 'c' to client.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendChar(char c) {
			SaveBufferLength();
			commandBuffer.Append(c);
			cursorPosition++;
			terminal.SendChar(c);
		}

		/// <summary>
		/// Appends string at cursor position, and sends string to client.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendText(String text) {
			SaveBufferLength();
			commandBuffer.Append(text);
			cursorPosition += text.Length;
			terminal.SendText(text);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int GetCursorPosition() {
			return cursorPosition;
		}
		/// <summary>
		/// Positions past the end are clamped to the buffer length. For example, with length 5 a
		/// request for 9 sets the cursor to 5.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetCursorPosition(int position) {
			if (commandBuffer.Length < position) {
				cursorPosition = commandBuffer.Length;
			} else {
				cursorPosition = position;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private char GetLastChar() {
			return lastChar;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetLastChar(char c) {
			lastChar = c;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetInsertMode() {
			return insertMode;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetInsertMode(bool value) {
			insertMode = value;
		}
		/// <summary>
		/// Moves the cursor back to appropriate position, and writes all buffered chars after cursor.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RedrawLine() {
			terminal.MoveCursorRight(previousCursorPosition);
			terminal.SendEraseScreen();
			terminal.SendText(commandBuffer.ToString());
			if (cursorPosition < commandBuffer.Length) {
				terminal.MoveCursorRight(commandBuffer.Length - cursorPosition);
			}
		}
		/// <summary>
		/// Moves cursor right one character.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool MoveRight() {
			if (cursorPosition < commandBuffer.Length) {
				cursorPosition++;
				terminal.MoveCursorLeft(1);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Moves cursor left one character.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool MoveLeft() {
			if (cursorPosition > 0) {
				cursorPosition--;
				terminal.MoveCursorRight(1);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Determine if cursor is at end-of-command
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsAtEndOfCommand() {
			return cursorPosition == commandBuffer.Length;
		}
		/// <summary>
		/// At the end of the buffer a character is appended with a plain echo. Inside the buffer,
		/// insertMode chooses between the insert and overwrite paths, and both redraw the line.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void HandleChar(int c) {
			if (IsAtEndOfCommand()) { // just append the character
				AppendChar(((char) c));
			} else if (GetInsertMode()) { // insert the character
				InsertChar(cursorPosition, ((char) c));
			} else { // overwrite the character
				OverwriteChar(cursorPosition, ((char) c));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SaveBufferLength() {
			savedBufferLength = commandBuffer.Length;
		}


		/// <summary>
		/// Used by every close path and by Flush and Connect. The child process is killed before
		/// the engine is disposed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void Cleanup() {
			KillCurrentProcess();
			engine.Dispose();
		}

		#endregion IChannelListener implementation

		#region ISshMessageListener implementation

		/// <summary>
		/// Extended data is only logged and never reaches the edit buffer or the engine.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void OnExtendedData(int type, byte[] data) {
			Log.Debug("OnExtendedData(type=" + type + ")");
		}

		#endregion ISshMessageListener implementation

		/// <summary>
		/// Sends the stored exitStatus, not a fixed value, so callers must set it first, as
		/// RunScript does.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void CloseWithError() {
			Log.Info("CloseError(status=" + exitStatus + ")");
			Cleanup();
			channel.SendExitStatus(exitStatus);
			channel.CloseIfOpen();
		}
		/// <summary>
		/// Cleans up before sending status 0 and closing the channel.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void CloseSuccessfully() {
			Log.Info("CloseSuccess()");
			Cleanup();
			channel.SendExitStatus(0);
			channel.CloseIfOpen();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		internal void SetShellProcess(Process value) {
			lock(this) {
				currentProcess = value;
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		internal Process GetShellProcess() {
			lock(this) {
				return currentProcess;
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		internal bool IsExecMode() {
			return execMode;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		internal virtual String GetExtraHeader() {
			return "";
		}

		/// <summary>
		/// Ends the line with the terminal's own newline sequence, not a fixed CRLF.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void PrintLine(string text) {
			terminal.SendText(text);
			terminal.SendText(terminal.GetNewLine());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		internal String GetNewLine() {
			return terminal.GetNewLine();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void WriteOutput(String text) {
			terminal.SendText(text);
		}

		/// <summary>
		/// Only logs and cleans up. It sends no exit status and does not close the channel.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Flush() {
			Log.Debug("Closed admin shell");
			Cleanup();
		}
		/// <summary>
		/// Cleans up and sends exit status 0 but leaves the channel open.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Connect() {
			Log.Debug("OnChannelEOF()");
			Cleanup();
			channel.SendExitStatus(0);
		}
		/// <summary>
		/// Only logs the failure. Cleanup and closing of the channel are left to the other paths.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RaiseFailure(Exception ex, String message) {
			Log.Debug(message, ex);
		} // onChannelError
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Disconnect() {
			Log.Debug("Shell ready");
		}
		/// <summary>
		/// Logs the packet type only. The payload is ignored.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void WriteEncoded(byte type, byte[] data, int offset, int len) {
			Log.Debug("OnMiscPacket(" + type + ")");
		} // onMiscPacket
	}
}
