using System;
using System.Reflection;
using System.Collections.Generic;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Base class for plug-ins that provide custom commands.
    /// </summary>
    public class CustomCommands : PlugIn
    {
        private ISession session;
        private ICollection<CustomCommandInfo> customCommandInfo;

        /// <summary>
        /// Initializes this type
        /// </summary>
        /// <param name="info">provides property 'session'</param>
        public override void Initialize(IPlugInInfo info)
        {
            // A non-null object that is not an ISession makes this cast throw.
            session = (ISession) info.ObjectProvider.GetObject("session");
            // Uses the runtime type, so the list reflects the concrete plug-in subclass, and it is
            // built once per Initialize.
            customCommandInfo = GetCustomCommandInfos(GetType());
        }

        /// <summary>
        /// Disposes of this type
        /// </summary>
        public override void Dispose()
        {
        }

        protected ISession Session
        {
            get { return session; }
        }

        /// <summary>
        /// Returns the <see cref="CustomCommandInfo"/>s for a given type
        /// </summary>
        public static ICollection<CustomCommandInfo> GetCustomCommandInfos(Type type)
        {
            List<CustomCommandInfo> acctInfo = new List<CustomCommandInfo>();
            // DeclaredOnly restricts the list to methods declared on the given type itself, so
            // inherited members such as Initialize and Dispose never appear. Every declared
            // public method becomes an entry, matching what Invoke can call.
            BindingFlags flags = BindingFlags.DeclaredOnly
                                 | BindingFlags.Instance
                                 | BindingFlags.Public;
            foreach (MethodInfo m in type.GetMethods(flags))
            {
                acctInfo.Add(new CustomCommandInfo(m));
            }
            return acctInfo;
        }

        public static object /* actual result of invocation */ Invoke(object plugIn, string methodName, object[] arguments)
        {
            // Lookup is case-sensitive and only matches public instance methods; the default
            // binder picks among overloads by the argument types and throws MissingMethodException
            // when none fits.
            return plugIn.GetType().InvokeMember(
                methodName,
                BindingFlags.Instance
                | BindingFlags.Public
                | BindingFlags.InvokeMethod,
                null, // no specific binder
                plugIn,
                arguments);
        }
    }

    /// <summary>
    /// Provides information about a specific custom command
    /// </summary>
    public class CustomCommandInfo
    {
        #region Data
        private string canonicalName;
        private List<string> aliases;
        private List<CustomParameterInfo> parameters;
        private bool hasVariableArgs;
        private string helpText;
        #endregion

        #region Methods
        /// <summary>
        /// Initializes this type
        /// </summary>
        public CustomCommandInfo(string name, Type[] paramTypes)
        {
            aliases = new List<string>();
            parameters = new List<CustomParameterInfo>();
            canonicalName = name;
            // The canonical name is always the first alias. HasVariableArgs stays false and
            // HelpText stays null with this constructor.
            aliases.Add(name);
            foreach (Type paramType in paramTypes)
            {
                parameters.Add(new CustomParameterInfo(paramType));
            }
        }

        /// <summary>
        /// Initializes this type
        /// </summary>
        public CustomCommandInfo(MethodInfo m)
        {
            aliases = new List<string>();
            parameters = new List<CustomParameterInfo>();
            canonicalName = m.Name;
            aliases.Add(m.Name);
            // Attributes are read with inherit set to false, and only the first help attribute is
            // used.
            object[] a = m.GetCustomAttributes(typeof(CustomCommandHelpAttribute), false);
            if (a.Length > 0)
            {
                helpText = ((CustomCommandHelpAttribute) a[0]).HelpText;
            }
            a = m.GetCustomAttributes(typeof(CustomCommandNameAttribute), false);
            if (a.Length > 0)
            {
                // Names from every name attribute are appended after the canonical name;
                // duplicates are kept.
                foreach (CustomCommandNameAttribute at in a)
                {
                    foreach (string name in at.Names)
                    {
                        aliases.Add(name);
                    }
                }
            }
            ParameterInfo[] p = m.GetParameters();
            foreach (ParameterInfo pm in p)
            {
                parameters.Add(new CustomParameterInfo(pm));
            }
            // True only when the last parameter carries ParamArrayAttribute (a C# params array); a
            // method with no parameters yields false.
            hasVariableArgs = p.Length > 0 && p[p.Length - 1].GetCustomAttributes(typeof(ParamArrayAttribute), false).Length > 0;
        }

        /// <summary>
        /// Canonical name of command
        /// </summary>
        public string CanonicalName
        {
            get { return canonicalName; }
        }

        /// <summary>
        /// List of aliases, which includes the <see cref="CanonicalName"/>
        /// </summary>
        public List<string> Aliases
        {
            get { return aliases; }
        }

        /// <summary>
        /// Parameters that the custom command takes
        /// </summary>
        public List<CustomParameterInfo> Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// True if the final parameter can be repeated
        /// </summary>
        public bool HasVariableArgs
        {
            get { return hasVariableArgs; }
        }

        /// <summary>
        /// The help text associated with this command, or <c>null</c>
        /// </summary>
        public string HelpText
        {
            get { return helpText; }
        }
        #endregion
    }

    /// <summary>
    /// Defines a custom command parameter
    /// </summary>
    public partial class CustomParameterInfo
    {
        private Type type;

        public CustomParameterInfo(Type type)
        {
            this.type = type;
        }

        public Type ParameterType
        {
            get { return type; }
        }
    }
}
