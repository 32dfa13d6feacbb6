/*
 * Turns a site command line into a plug-in method call and its reply. ExecuteCommand takes either
 * a base64 SOAP message beginning with SOAP64 or a plain-text line, which ParseCommandLine splits
 * into words. For plain text, ResolveCall finds a plug-in command whose alias, argument count and
 * argument types fit, through FindCommandInfo, ArgumentsMatch and ConvertArguments. InvokeCall
 * gets or creates the plug-in instance held in the user session under its plug-in lock, checks the
 * user's permission and calls it, returning any exception from the call as the result instead of
 * throwing. The result is then encoded as a SOAP response or as plain text or JSON, to match the
 * protocol of the request, and one SoapFormatter field serves both decoding and encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text.RegularExpressions;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Json;
using SoapMessages;
using PlugIns;
using PlugInHosts;
using SiteCommandModels;
using App.Scripting;

namespace SiteCommandProcessing
{
	class SiteCommandProcessor
	{
        Logger log = Logger.GetLogger("SiteCommandProcessor");
        PlugInManager plugInManager;
        SoapFormatter soapFormatter;

		public SiteCommandProcessor(PlugInManager plugInManager)
		{
            // TypeFilterLevel.Low restricts which types the formatter will deserialize, and the
            // DateTime surrogate selector is applied to every message this formatter reads or
            // writes.
            soapFormatter = new SoapFormatter();
            soapFormatter.FilterLevel = TypeFilterLevel.Low;
            soapFormatter.SurrogateSelector = DateTimeSurrogate.CreateSelector();
			this.plugInManager = plugInManager;
		}

		/// <summary>
		/// Returns the reply text: base64 SOAP for SOAP64 requests, otherwise plain text or JSON.
		/// On the plain-text path errors reach the caller as thrown exceptions, because
		/// FormatPlainTextResult rethrows an exception returned by InvokeCall, while on the SOAP
		/// path they become a fault message.
		/// </summary>
		public string ExecuteCommand(string commandLine, IUserSession context)
		{
			if (commandLine == null)
				throw new ArgumentNullException ();

			SiteCommandCall inv = null;
			
			if (commandLine.StartsWith("SOAP64")) 
			{
				inv = ParseSoapCommand(commandLine);
			} 
			else
			{
				// For example, Stats.Count "a b" 3 yields the three words Stats.Count, a b and 3.
				List<string> argsList = ParseCommandLine(commandLine);
				if (argsList.Count == 0)
					throw new ArgumentException("No command specified");
				
				inv = BuildPlainTextCall(argsList, context);
			}

			// Only the SOAP path can reach here with a null name, since ResolveCall throws
			// MissingMethodException when nothing matches.
			if (inv.GetCommandName() == null)
				throw new ServerException("Command not recognized: {0}", commandLine);
			
			Object returnValue = InvokeCall(context, inv);

			switch (inv.Protocol) 
			{
				case RPCProtocol.SOAP64: 
					return BuildSoapResponse(inv.GetCommandName(), inv.GetMethodName(), returnValue);
				case RPCProtocol.PlainText:
					return FormatPlainTextResult(returnValue);					
				default:  
					throw new ServerErrorException("Unknown RPC protocol {0}", inv.Protocol);
			}
		}
		
		/// <summary>
		/// Resolves a command name and argument array as the plain-text path does, then returns the
		/// raw result or exception object with no formatting.
		/// </summary>
		public object InvokeWithProtocol(IUserSession context, RPCProtocol protocol, string cmd, object[] args)
		{
			SiteCommandCall inv = ResolveCall(context, cmd, args);
			inv.Protocol = protocol;
			return InvokeCall (context, inv);
		}

		/// <summary>
		/// Only failures raised while calling the plug-in are caught and returned; the missing
		/// plug-in and permission checks before that throw to the caller.
		/// </summary>
		object InvokeCall(IUserSession context, SiteCommandCall inv)
		{
			if (!this.plugInManager.HasPlugIn(inv.GetCommandName()))
				throw new ServerException ("No such plug-in, {0}", inv.GetCommandName());

			IPlugIn plugIn;
			// Holding the session's plug-in lock around lookup and creation means concurrent calls
			// on the same session cannot both find the plug-in missing and each create one;
			// GetCommandInfos uses the same lock.
			lock (context.GetPlugInLock()) {
				plugIn = context.GetPlugIn(inv.GetCommandName());
				if (plugIn == null)
				{
					plugIn = this.plugInManager.CreatePlugIn(context, inv.GetCommandName(), false);
					context.AddPlugIn(inv.GetCommandName(), plugIn);
				}
			}
			// A session with no user skips the permission check.
			if (context.User != null)
				if (!this.plugInManager.GetPlugInRow(inv.GetCommandName()).UserHasPermission(context.User.UserID))
					throw new PlugInPermissionException("User {0} does not have permission for plug-in {1}", context.User.UserName, inv.GetCommandName());

			try {
				if (this.log.DebugEnabled)
					this.log.Debug("Site command invocation: " + inv);

				// 1. Call invoke if the plug-in implements the IDynamicCommands interface, otherwise we look
				// for methods marked with CustomCommandNameAttribute.
				if (typeof(IDynamicCommands).IsAssignableFrom(plugIn.GetType())) {
					return ((IDynamicCommands)plugIn).Invoke(inv.GetMethodName(), inv.Arguments);
				} else {
					return CustomCommands.Invoke(plugIn, inv.GetMethodName(), inv.Arguments);
				}
			}
			catch (TargetInvocationException tex) {
				// Reflection wraps the plug-in's exception in one or more
				// TargetInvocationException layers, and unwrapping them returns the real cause,
				// such as an ArgumentException thrown inside the method, rather than the wrapper.
				Exception ex = tex;
				while (ex is TargetInvocationException && ex.InnerException != null) {
					ex = ex.InnerException;
				}
				this.log.Error("Site command error {0}", ex, inv);
				return ex;
			}
			catch (Exception ex) {
				log.Error("Plug-in error {0}", ex, inv);
				return ex;
			}
		}

		/// <summary>
		/// Builds information about available commands.
		/// </summary>
		internal SiteCommandInfo[] GetSiteCommands(IUserSession context)
		{
			// Lists only methods that carry both a name attribute and a help attribute, from
			// plug-ins returned by GetPlugInNamesOfType(1) that the user may use. Any failure,
			// including a session without a user failing at UserID, is logged and gives null
			// rather than a partial list.
			try {
				List<SiteCommandInfo> commandsList = new List<SiteCommandInfo>();

				Guid userId = context.User.UserID;

				foreach (string plugInName in this.plugInManager.GetPlugInNamesOfType(1))
				{
					if (this.plugInManager.GetPlugInRow(plugInName).UserHasPermission(userId))
					{
						Type plugInType = this.plugInManager.GetPlugInType(plugInName, false);

						// Enumerate all methods in the plug-in.
						BindingFlags bindingFlags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic;
						// DeclaredOnly excludes inherited methods, so commands declared on a base
						// plug-in class are not listed.
						foreach (MethodInfo methodInfo in plugInType.GetMethods(bindingFlags)) {

							SiteCommandInfo command = new SiteCommandInfo();
							// Only the first attribute of each kind is read, and inherited
							// attributes are ignored.
							object[] attributes = methodInfo.GetCustomAttributes(typeof(CustomCommandNameAttribute), false);
							if (attributes.Length > 0) {
								command.SetNames(((CustomCommandNameAttribute)attributes[0]).Names);
							}
							attributes = methodInfo.GetCustomAttributes(typeof(CustomCommandHelpAttribute), false);
							if (attributes.Length > 0) {
								command.SetHelpText(((CustomCommandHelpAttribute)attributes[0]).HelpText);
							}
							if (command.GetNames() != null && command.GetHelpText() != null)
								commandsList.Add(command);
						}
					}
				}

				return commandsList.ToArray();
			}
			catch (Exception ex)
			{
				this.log.Warn("Error while fetching list of site commands", ex);
			}
			return null;
		}

		/// <summary>
		/// Strips the "SOAP64 " prefix, base64-decodes the rest and deserializes it into msg, set
		/// as TopObject so the formatter fills it in place. The message's XML namespace becomes the
		/// plug-in name and its method name the plug-in command. Arguments are passed on as
		/// deserialized, with no alias lookup or conversion as in ResolveCall.
		/// </summary>
		SiteCommandCall ParseSoapCommand(string commandLine) 
		{
			string command = commandLine.Substring("SOAP64 ".Length);
			byte[] bytes = Convert.FromBase64String(command); 
			MemoryStream cmdStream = new MemoryStream(bytes);
			SoapCommandMessage msg = new SoapCommandMessage();
			this.soapFormatter.TopObject = msg;
			this.soapFormatter.Deserialize(cmdStream);
			return new SiteCommandCall(
				RPCProtocol.SOAP64, 
				msg.XmlNameSpace, 
				msg.MethodName, 
				msg.ParamValues);
		}

		/// <summary>
		/// An exception result becomes a SoapFault whose ServerFault detail carries the exception's
		/// type name, message and stack trace; the exception itself replaces that detail only when
		/// it passes IsSerializableException. A normal result is wrapped as a single-parameter
		/// reply, so method GetNumUsers gives GetNumUsersResponse with parameter GetNumUsersResult.
		/// The serialized bytes are returned as base64.
		/// </summary>
		string BuildSoapResponse(string rpcNameSpace, string methodName, Object returnValue)
		{
			object returnMessage;

			if (returnValue is Exception)
			{
				Exception ex = (Exception) returnValue;
				ServerFault errDetail = new ServerFault(ex.GetType().AssemblyQualifiedName, ex.Message, ex.StackTrace);
				SoapFault soapFault = new SoapFault ("soapenv:Server", ex.Message, rpcNameSpace, errDetail);
				if (IsSerializableException(ex)) {
					soapFault.Detail = ex;
				}
				returnMessage = soapFault;
			}
			else
			{
				SoapMessage message = new SoapMessage();
				message.MethodName = methodName + "Response";
				message.ParamNames = new string[] { methodName + "Result" };
				// A null result is typed as Object so the parameter still has a type.
				message.ParamTypes = new Type[] { returnValue != null ? returnValue.GetType() : typeof(Object) };
				message.ParamValues = new object[] { returnValue };
				message.XmlNameSpace = rpcNameSpace;
				this.soapFormatter.TopObject = message;
				returnMessage = message;
			}

			MemoryStream returnStream = new MemoryStream();
			try
			{
				this.soapFormatter.Serialize (returnStream, returnMessage);
				return Convert.ToBase64String(returnStream.ToArray());
			}
			finally
			{
				if (returnStream != null) returnStream.Dispose();
			}
		}

		/// <summary>
		/// Requires the exception's own type to declare a constructor taking SerializationInfo and
		/// StreamingContext, and to declare its own GetObjectData; a class that relies on its base
		/// class's GetObjectData fails the test.
		/// </summary>
		bool IsSerializableException(object obj)
		{
			Type[] serializationConstructorParams = new Type[] { typeof(System.Runtime.Serialization.SerializationInfo), typeof(System.Runtime.Serialization.StreamingContext) };
			BindingFlags searchFlags = BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public;
			return
				(obj != null) &&				
				(obj.GetType ().GetConstructor(searchFlags, null, serializationConstructorParams, null) != null) &&
				(obj.GetType ().GetMethod("GetObjectData", searchFlags) != null);
		}

		/// <summary>
		/// The caller guarantees at least one word. The first word is the command name and the rest
		/// stay strings; conversion to parameter types happens later, in TryResolveCall.
		/// </summary>
		SiteCommandCall BuildPlainTextCall(List<string> commandArgs, IUserSession context) {

			string c = commandArgs[0];
			List<Object> args = new List<Object>();
			foreach (string arg in commandArgs.GetRange(1, commandArgs.Count - 1))
				args.Add(arg);

			// Construct an invocation object for the command.
			SiteCommandCall inv = ResolveCall(context, c, args.ToArray());
			inv.Protocol = RPCProtocol.PlainText;

			return inv;
		}

		/// <summary>
		/// A dot after the first character means Plugin.Command, and only that plug-in is searched,
		/// so a miss there throws without trying others. Otherwise each plug-in from
		/// GetPlugInNamesOfType(1) is tried in turn and the first match wins: if two plug-ins
		/// define Count(int), "Count 3" resolves to whichever is listed first. A name starting with
		/// a dot takes the search-all branch with the dot kept. An ArgumentException from
		/// TryResolveCall stops the search.
		/// </summary>
		public SiteCommandCall ResolveCall(IUserSession context, string commandName, object[] args)
		{
			// Two forms of commands. 
			// DoSomething args
			// Plugin.DoSomething args
			if (commandName.IndexOf('.') > 0) 
			{
				string plugInName = commandName.Substring(0, commandName.IndexOf('.'));
				// Only the first dot splits, so A.B.C looks for command B.C in plug-in A.
				string plugInCommandName = commandName.Substring(commandName.IndexOf('.') + 1).Trim();

				SiteCommandCall invocation = TryResolveCall(context, plugInName, plugInCommandName, args);
				if (invocation != null)
					return invocation;
			}
			else 
			{
				// Loop plugins
				foreach (string plugInName in this.plugInManager.GetPlugInNamesOfType(1))
				{
					SiteCommandCall invocation = TryResolveCall(context, plugInName, commandName, args);
					if (invocation != null)
						return invocation;
				}
			}

			throw new MissingMethodException(commandName);
		}

		/// <summary>
		/// Returns null, letting ResolveCall try the next plug-in, when no command fits or the
		/// lookup throws anything other than an ArgumentException.
		/// </summary>
		SiteCommandCall TryResolveCall(IUserSession context, string plugInName, string commandName, object[] args)
		{
			try
			{
				CustomCommandInfo info = FindCommandInfo(context, plugInName, commandName, args);
				if (info != null)
				{
					// This method call maps to some command and arguments. Build a command string.
					SiteCommandCall inv = new SiteCommandCall();
					// The canonical name, not the alias that was typed, is stored, so InvokeCall
					// calls the command by its main name.
					inv.SetMethodName(info.CanonicalName);
					inv.SetCommandName(plugInName);

					List<CustomParameterInfo> parameters = info.Parameters;
					// For a command with no parameters, Arguments stays null.
					if (parameters.Count > 0)
						inv.Arguments = ConvertArguments(info, args).ToArray();

					return inv;
				}
			} catch (ArgumentException) {
				// No point trying to match with other plugins if the arguments are already wrong.
				throw;
			} catch (Exception ex) {
				log.Warn("Error while fetching plug-in", ex);
			}

			return null;
		}

		/// <summary>
		/// Aliases are compared ignoring case, and a command counts only if the arguments also fit,
		/// so the same alias can name commands that differ in argument count or type.
		/// </summary>
		CustomCommandInfo FindCommandInfo(IUserSession context, string plugInName, string cmd, object[] args)
		{
			CustomCommandInfo infoMatched = null;

			foreach (CustomCommandInfo info in GetCommandInfos(context, plugInName)) {
				foreach (string alias in info.Aliases) {
					if (string.Compare(alias, cmd, true) == 0 && ArgumentsMatch(info, args))
					{
						 infoMatched = info;
						 break;
					}
				}
			}
			return infoMatched;
		}

		ICollection<CustomCommandInfo> GetCommandInfos(IUserSession context, string plugInName)
		{
			Type type = this.plugInManager.GetPlugInType(plugInName, false);
			if (typeof(IDynamicCommands).IsAssignableFrom(type)) 
			{
				// Get the commands from the instance rather than type, as the commands returned may depend
				// on instance state. Also lock the context to support shared site command connection for external apps.
				lock (context.GetPlugInLock()) {
					IPlugIn instance = context.GetPlugIn(plugInName);
					if (instance == null)
					{
						instance = this.plugInManager.CreatePlugIn(context, plugInName, false);
						context.AddPlugIn(plugInName, instance);
					}
					return ((IDynamicCommands)instance).GetCustomCommandInfos();
				}
			}
			else
			{
				return CustomCommands.GetCustomCommandInfos(type);
			}
		}

		/// <summary>
		/// With variable args, the last parameter is an array that absorbs the extra arguments, so
		/// at least Count-1 arguments are needed; otherwise the count must be exact. For parameters
		/// (string, int[]) and arguments a, 1, 2: index 0 is checked as string, and indexes 1 and 2
		/// both map to parameter 1, using its element type int.
		/// </summary>
		bool ArgumentsMatch(CustomCommandInfo info, object[] args)
		{
			if (info.HasVariableArgs && args.Length < info.Parameters.Count - 1
				|| !info.HasVariableArgs && info.Parameters.Count != args.Length) {
				return false;
			}
			for (int i = 0; i < args.Length; i++) 
			{
				int argIndex = Math.Min(i, info.Parameters.Count - 1);
				Type type = info.Parameters[argIndex].ParameterType;
				if (info.HasVariableArgs && i >= info.Parameters.Count - 1) {
					type = type.GetElementType();
				}
				// Each argument is converted as a test and the converted value discarded;
				// ConvertArguments converts again for real.
				if (!CanConvert(args[i], type)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Repeats ArgumentsMatch's count rule and per-argument type choice, but throws instead of
		/// returning false. A conversion failure becomes an ArgumentException naming the argument's
		/// 1-based position and its type.
		/// </summary>
		List<Object> ConvertArguments(CustomCommandInfo info, object[] args) 
		{
			List<Object> outArgs = new List<Object>();
			if (info.HasVariableArgs && args.Length < info.Parameters.Count - 1
				|| !info.HasVariableArgs && info.Parameters.Count != args.Length) {
				throw new ArgumentException("Wrong number of arguments");
			}
			for (int i = 0; i < args.Length; i++) 
			{
				int argIndex = Math.Min(i, info.Parameters.Count - 1);
				Type type = info.Parameters[argIndex].ParameterType;
				if (info.HasVariableArgs && i >= info.Parameters.Count - 1) {
					type = type.GetElementType();
				}
				try 
				{
					object arg = args[i];
					// A text argument for a DateTime parameter goes through ParseDate rather than
					// Convert.ChangeType.
					if (arg is string && type == typeof(DateTime))
					{
						// Expect at least 'y-M-d h:m'
						outArgs.Add(ParseDate(arg.ToString()));
					}
					else
					{
						outArgs.Add(ChangeType(arg, type));
					}
				} 
				catch 
				{
					// Badly typed plug-in can make the server crash when exceptions not handled/popped up.
					// catch here to give a nice error message back to user.
					String strSuffix;
					// The suffix comes from the zero-based index: 0 gives 1st, 1 gives 2nd, 2
					// gives 3rd and 3 gives 4th.
					if (i == 0)
						strSuffix = "st";
					else if (i == 1)
						strSuffix = "nd";
					else if (i == 2)
						strSuffix = "rd";
					else
						strSuffix = "th";
					String s = PrettyName.GetPrettyName(type.Name).Replace(" ", "-").ToLower();
					throw new ArgumentException(string.Concat((i + 1), strSuffix, " argument should be of type ", s));
				}
			}
			return outArgs;
		}

		/// <summary>
		/// Any exception from the conversion, such as a null argument for an int parameter, counts
		/// as not convertible.
		/// </summary>
		bool CanConvert(object argValue, Type type) 
		{
			try 
			{
				ChangeType(argValue, type);
				return true;
			} 
			catch 
			{
			}
			return false;
		}

		/// <summary>
		/// Converts an argument to a parameter's type; a text argument may also be a GUID (such as
		/// a site's ID) or the name of an enumeration value.
		/// </summary>
		object ChangeType(object argValue, Type type)
		{
			// Guid and enum parameters are handled here because Convert.ChangeType does not parse
			// them from strings. Enum names match ignoring case, so read matches a value named
			// Read.
			if (argValue is string && type == typeof(Guid))
				return new Guid((string)argValue);
			if (argValue is string && type.IsEnum)
				return Enum.Parse(type, (string)argValue, true);
			return Convert.ChangeType(argValue, type);
		}

		/// <summary>
		/// Accepts year, month and day separated by - or /, optionally followed by spaces or a T
		/// and h:m, with optional :s; missing time parts stay zero. The match is not anchored, so
		/// text around the date is ignored. Out-of-range values such as month 13 pass the pattern
		/// but fail in the DateTime constructor and become the same FormatException.
		/// </summary>
		DateTime ParseDate(string strInput)
		{
			Regex dateRegex = new Regex("(?<y>[0-9]{1,4})[-/](?<M>[0-9]{1,2})[-/](?<d>[0-9]{1,2})([ T]+(?<h>[0-9]{1,2})\\:(?<m>[0-9]{1,2})(\\:(?<s>[0-9]{1,2}))?)?");
			Match dateMatch = dateRegex.Match(strInput);
			if (!dateMatch.Success) {
				throw new FormatException("Date must be in the format 'y-M-d h:m:s'");
			}
			int year, month, day;
			int hour = 0, min = 0, sec = 0;
			if (!Int32.TryParse(dateMatch.Groups["y"].Value, out year) ||
				!Int32.TryParse(dateMatch.Groups["M"].Value, out month) ||
				!Int32.TryParse(dateMatch.Groups["d"].Value, out day) ||
				dateMatch.Groups["h"].Success && !Int32.TryParse(dateMatch.Groups["h"].Value, out hour) ||
				dateMatch.Groups["m"].Success && !Int32.TryParse(dateMatch.Groups["m"].Value, out min) ||
				dateMatch.Groups["s"].Success && !Int32.TryParse(dateMatch.Groups["s"].Value, out sec)
			) {
				throw new FormatException("Date must be in the format 'y-M-d h:m:s'");
			}
			try {
				return new DateTime(year, month, day, hour, min, sec);
			} catch {
				throw new FormatException("Date must be in the format 'y-M-d h:m:s'");
			}
		}

		/// <summary>
		/// An exception from the call is rethrown here. Null gives an empty string, primitives and
		/// strings their ToString, a DateTime the pattern yyyy-MM-ddTHH:mm:ss.fff with a literal Z
		/// appended, and a JsonRpcResponse its own text. Anything else is converted to simple types
		/// and then serialized as pretty-printed JSON.
		/// </summary>
		string FormatPlainTextResult(Object returnValue)
		{
			if (returnValue is Exception)
				throw (Exception)returnValue;

			// Value types do not need to be wrapped
			if (returnValue == null)
				return "";
			
			if (returnValue.GetType().IsPrimitive || returnValue is string) 
				return returnValue.ToString();
			
			if (returnValue is DateTime) 
				return ((DateTime) returnValue).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");	
			
			if (returnValue is JsonRpcResponse) {
				return returnValue.ToString();
			}

			object simpleValue = FtpJavascriptBridge.ToSimpleType(returnValue);
			return JsonSerializer.SerializeObject(simpleValue, JsonFormat.Pretty);
		}

		/// <summary>
		/// Splits on spaces outside quotes, and a backslash makes the next character literal,
		/// including a quote, space or backslash. A closing quote always ends an argument, so ""
		/// yields an empty argument, while runs of spaces yield none. Text just before an opening
		/// quote joins the quoted text, so ab"cd" gives abcd. An unclosed quote keeps collecting to
		/// the end, and whatever remains is added if it is non-empty.
		/// </summary>
		List<string> ParseCommandLine(string commandLine)
		{
			List<string> args = new List<string>(); 
			bool parsingQuote = false;
			bool parsingEscape = false;
			string valueToAdd = "";
			char c;

			string cmd = commandLine.Trim();
			for (int i = 0; i < cmd.Length; i++)
			{
				c = cmd[i];
				if (c == '"' && !parsingEscape)
				{
					// Hit the end of a quoted arg, which may be empty.
					if (parsingQuote)
					{
						args.Add(valueToAdd);
						valueToAdd = "";
					}
					// Start or end parsing quote
					parsingQuote = !parsingQuote;
				}
				// Escape the next char
				else if (c == '\\' && !parsingEscape)
				{
					// Slurp \ and parse next char raw
					parsingEscape = true;
				}
				// Stay away from separator
				else if (c == ' ' && !parsingEscape && !parsingQuote)
				{
					// Hit the end of a non-quoted arg, which may be empty.
					if (valueToAdd != "")
					{
						args.Add(valueToAdd);
						valueToAdd = "";
					}
				}
				// Add to current arg
				else
				{
					valueToAdd += c;
					parsingEscape = false;
				}
			}

			// Add final unquoted arg
			if (valueToAdd != "")
			{
				args.Add(valueToAdd);
			}
			
			return args;
		}

		/// <summary>
		/// CommandName holds the plug-in name and MethodName the plug-in's command, while Arguments
		/// may be null when the command takes none. ToString gives Plugin.Method(a,b) for debug
		/// logging and prints null arguments as null.
		/// </summary>
		internal class SiteCommandCall 
		{
			RPCProtocol protocol;
			string commandName;
			string methodName;
			object[] arguments;

			public SiteCommandCall() {}

			public SiteCommandCall(RPCProtocol protocol, string commandName, string methodName, object[] arguments)
			{
				this.protocol = protocol;
				this.commandName = commandName;
				this.methodName = methodName;
				this.arguments = arguments;
			}

			public RPCProtocol Protocol {
				get {return protocol;}
				set {protocol = value;}
			}

			public string GetCommandName()
			{
				return this.commandName;
			}

			public void SetCommandName(string commandName)
			{
				this.commandName = commandName;
			}

			public string GetMethodName()
			{
				return this.methodName;
			}

			public void SetMethodName(string methodName)
			{
				this.methodName = methodName;
			}
	
			public Object[] Arguments 
			{
				get {return arguments;}
				set {arguments = value;}
			}
	
			public override string ToString()
			{
				System.Text.StringBuilder argsList = new System.Text.StringBuilder();
				if (arguments != null && arguments.Length > 0) 
				{
					foreach (Object arg in arguments)
					{
						if (argsList.Length > 0)
							argsList.Append(",");
						if (arg != null)
							argsList.Append(arg.ToString());
						else
							argsList.Append("null");
					}
				}

				return commandName + "." + methodName + "(" + argsList.ToString() + ")";
			}
		}
	}
}
