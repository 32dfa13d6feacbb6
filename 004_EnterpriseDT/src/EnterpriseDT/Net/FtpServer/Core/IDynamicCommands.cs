using System;
using System.Collections.Generic;
using System.Reflection;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// A custom-command plug-in whose commands are known only at run time (a script's
    /// functions, say): it lists them and invokes them by name.
    /// </summary>
    public interface IDynamicCommands
    {
        ICollection<CustomCommandInfo> GetCustomCommandInfos();

        object Invoke(string methodName, object[] arguments);
    }

    /// <summary>
    /// A user asked for a plug-in (a custom command) that he has no permission for.
    /// </summary>
    public class PlugInPermissionException : ServerException
    {
        public PlugInPermissionException(string messageFormat, params object[] messageArgs)
            : base(messageFormat, messageArgs)
        {
        }
    }

    public partial class CustomParameterInfo
    {
        /// <summary>
        /// The parameter of a custom command's method.
        /// </summary>
        public CustomParameterInfo(ParameterInfo parameter)
            : this(parameter.ParameterType)
        {
        }
    }
}
