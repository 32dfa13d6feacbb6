/*
 * Routes each command line of one FTP session to a handler object looked up by command name, and
 * builds the session's welcome reply, status text and feature list. The constructor registers
 * handler instances under every name each one declares. ProcessCommand splits the line into a verb
 * and arguments, resolves the verb, clones the registered handler, checks login and then session
 * state, runs it, and pauses the session's idle timer around the call. The command map and the
 * session are shared by all methods.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
namespace App.FtpCommands {
internal class FtpCommandProcessor {
private EnterpriseDT.Util.Debug.Logger log;
/// <summary>
/// Maps each command name to a handler instance; one instance can sit under several names, and it
/// serves as a template that ProcessCommand clones for each command.
/// </summary>
private Dictionary<string, CommandHandler> commands;
private FtpSession session;
private Site site;
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal FtpCommandProcessor(Site site, ServerOptions ftpConfig, FtpSession handler) {
this.log = Logger.GetLogger("FTPCommandProcessor");
commands = new Dictionary<string, CommandHandler>();
this.site = site;
// Dictionary.Add throws ArgumentException on a repeated key, so no two handlers may declare the
// same name.
AddCommand(Command01Handler.CommandNames, new Command01Handler(site));
AddCommand(Command02Handler.CommandNames, new Command02Handler(site));
AddCommand(Command03Handler.CommandNames, new Command03Handler(site));
AddCommand(Command04Handler.CommandNames, new Command04Handler(site));
AddCommand(Command05Handler.CommandNames, new Command05Handler(site));
AddCommand(Command06Handler.CommandNames, new Command06Handler(site));
AddCommand(Command07Handler.CommandNames, new Command07Handler(site));
AddCommand(Command08Handler.CommandNames, new Command08Handler(site));
AddCommand(Command09Handler.CommandNames, new Command09Handler(site));
AddCommand(Command10Handler.CommandNames, new Command10Handler(site));
AddCommand(Command11Handler.CommandNames, new Command11Handler(site));
AddCommand(Command12Handler.CommandNames, new Command12Handler(site));
AddCommand(Command13Handler.CommandNames, new Command13Handler(site));
AddCommand(Command14Handler.CommandNames, new Command14Handler(site, ftpConfig.Encoding));
AddCommand(Command15Handler.CommandNames, new Command15Handler(site));
AddCommand(Command16Handler.CommandNames, new Command16Handler(site));
AddCommand(Command17Handler.CommandNames, new Command17Handler(site));
AddCommand(Command18Handler.CommandNames, new Command18Handler(site, this));
AddCommand(Command19Handler.CommandNames, new Command19Handler(site));
AddCommand(Command20Handler.CommandNames, new Command20Handler(site));
AddCommand(Command21Handler.CommandNames, new Command21Handler(site));
AddCommand(Command22Handler.CommandNames, new Command22Handler(site));
AddCommand(Command23Handler.CommandNames, new Command23Handler(site));
AddCommand(Command24Handler.CommandNames, new Command24Handler(site));
AddCommand(Command25Handler.CommandNames, new Command25Handler(site));
AddCommand(Command26Handler.CommandNames, new Command26Handler(site));
AddCommand(Command27Handler.CommandNames, new Command27Handler(site));
AddCommand(Command28Handler.CommandNames, new Command28Handler(site));
AddCommand(Command29Handler.CommandNames, new Command29Handler(site));
AddCommand(Command30Handler.CommandNames, new Command30Handler(site));
AddCommand(Command31Handler.CommandNames, new Command31Handler(site));
AddCommand(Command32Handler.CommandNames, new Command32Handler(site));
AddCommand(Command33Handler.CommandNames, new Command33Handler(site));
AddCommand(Command34Handler.CommandNames, new Command34Handler(site, this));
session = handler;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void ClearHandlers() {
// With the map empty, every later command falls through to the not-implemented reply.
commands.Clear();
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private void AddCommand(string[] names, CommandHandler handler) {
foreach(string name in names) {
// ProcessCommand uppercases the verb before lookup, so a name registered with lowercase letters
// could never be matched.
commands.Add(name, handler);
}
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal FtpResponse GetWelcomeResponse() {
// Starts in AwaitUser if plain FTP is enabled or the stream is already a SecureStream; otherwise
// the session begins in AwaitAuth.
CommandState initialState = session.GetSite().FTPConfiguration.FTPEnabled || session.GetStream() is SecureStream ? CommandState.AwaitUser : CommandState.AwaitAuth;
FtpResponse welcome = null;
// When the product version is hidden, the welcome omits the server name and version arguments.
if (this.session.GetSite().FTPConfiguration.HideProductVersion) {
welcome = new FtpResponse(this.session.GetSite().Server.GetHostName(), initialState, FTPResponseCode.C_220_ServiceReady, MessageID.WelcomeNoProductVersion, new object[] { this.session.GetSite().FTPConfiguration.WelcomeMessage });
} else {
welcome = new FtpResponse(this.session.GetSite().Server.GetHostName(), initialState, FTPResponseCode.C_220_ServiceReady, MessageID.Welcome, new object[] { this.session.GetSite().FTPConfiguration.WelcomeMessage, Server.ServerName, Server.ServerVersion });
}
welcome.SetSuspendIdleTimeout(true);
return welcome;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal string GetServerSignature() {
if (!session.GetSite().FTPConfiguration.HideProductVersion) {
// The trailing space lets callers put the signature straight in front of other text; it is empty
// when the version is hidden.
return Server.ServerName + " ";
}
return "";
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal string BuildStatusReport(FtpSession target) {
// The report opens with CRLF and indents each line by five spaces; only the user, TYPE and
// data-connection state vary, and the other transfer fields are fixed text.
StringBuilder report = new StringBuilder("\r\n");
report.Append("     ").Append("Logged in user: ").Append(target.UserName).Append("\r\n");
report.Append("     ").Append("TYPE: ").Append(target.IsBinaryMode() ? "Binary" : "ASCII").Append("; FORM: NONPRINT; STRUcture: FILE; transfer MODE: STREAM").Append("\r\n");
report.Append("     ").Append("Data connection: ").Append(target.GetState() == CommandState.Transferring ? "open" : "none").Append("\r\n");
return report.ToString();
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal string GetFeatureList() {
StringBuilder features = new StringBuilder("\r\n");
// Entries are walked per name, so a handler registered under two names adds its features twice.
foreach(KeyValuePair<string, CommandHandler> entry in commands) {
CommandHandler handler = entry.Value;
if (handler.IsEnabled && handler.GetFeatures().Length > 0) {
foreach(string feature in handler.GetFeatures()) {
features.Append(" ").Append(feature);
features.Append("\r\n");
}
}
}
Encoding encoding = site.FTPConfiguration.Encoding;
// Encodings are compared by EncodingName, and a match adds a UTF8 line after the handler features.
if (encoding.EncodingName == Encoding.UTF8.EncodingName) {
features.Append(" ").Append("UTF8").Append("\r\n");
}
return features.ToString();
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal FtpResponse ProcessCommand(string command) {
// The session lock is held for the whole command and released on every return path, including the
// finally block.
using (session.Lock()) {
// A line of only whitespace gets 502 with NoCommand rather than being looked up.
if (command.Trim().Length == 0) {
return new FtpResponse(site.Server.GetHostName(), session.GetState(), FTPResponseCode.C_502_CommandNotImplemented, MessageID.NoCommand, new object[] { "" });
}
DateTime.Now.Subtract(session.GetLastActivity());
string args = null;
// The line is split at the first space: "RETR a b.txt" gives key "RETR" and args "a b.txt"; with
// no space, args stays null and the key is the whole line.
int i = command.IndexOf(' ');
string commandKey;
if (i > 0) {
commandKey = command.Substring(0, i).ToUpper();
args = command.Substring(i + 1);
} else {
commandKey = command;
}
// An unregistered X-prefixed verb loses the X, so "XMKD" is looked up as "MKD"; a lowercase "xmkd"
// with no arguments is not yet uppercased here, skips the stripping and is looked up as "XMKD".
if (commandKey[0] == 'X' && !commands.ContainsKey(commandKey)) {
commandKey = commandKey.Substring(1);
}
commandKey = commandKey.ToUpper();
if (commands.ContainsKey(commandKey)) {
CommandHandler template = commands[commandKey];
// Cloning keeps per-command state off the shared template.
CommandHandler handler = (CommandHandler) template.Clone();
if (handler.IsEnabled) {
try {
if (session.IsLoggedIn()) {
session.StopIdleTimer();
}
// The login check runs first; its refusal is returned without a state check.
FtpResponse response = handler.CheckLogin(session.IsLoggedIn(), commandKey);
if (response != null) {
return response;
}
// A null result means the state allows the command; a refusal while Transferring or
// AwaitPassiveTransfer also closes the data connection.
response = handler.CheckState(session.GetState(), commandKey);
if (response == null) {
response = handler.Process(session, commandKey, args);
} else if (session.GetState() == CommandState.Transferring || session.GetState() == CommandState.AwaitPassiveTransfer) {
session.CloseDataConnection();
}
return response;
} finally {
// The timer restarts only if the connection is still open, the user is logged in (possibly through
// this very command) and the handler does not suspend the idle timeout.
if (!session.FTPConnection.IsClosed() && session.IsLoggedIn() && !handler.SuspendIdleTimeout) {
session.StartIdleTimer();
}
}
}
// A known but disabled verb gets 502 with NotEnabled, while an unknown verb gets 502 with
// NotImplemented.
log.Debug("Command " + command + " not enabled");
return new FtpResponse(site.Server.GetHostName(), session.GetState(), FTPResponseCode.C_502_CommandNotImplemented, MessageID.NotEnabled, new object[] { commandKey });
}
log.Debug("Command " + command + " not implemented");
return new FtpResponse(site.Server.GetHostName(), session.GetState(), FTPResponseCode.C_502_CommandNotImplemented, MessageID.NotImplemented, new object[] { commandKey });
}
}
}
}
