/*
 * Turns the global functions that a JavaScript plug-in defines into dynamic FTP server commands.
 * Before the script runs, the engine's existing global functions are recorded as a baseline. After
 * it runs, each new global function whose name does not start with "_" becomes a command taking as
 * many string arguments as the function declares. Invoke converts the incoming arguments and calls
 * the matching function by name.
 */
using System;
using System.Collections.Generic;

using Jint;
using Jint.Native;

using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;

using PlugInHosts;
using PlugIns;
using ScriptExtensions;

namespace EnterpriseDT.Net.FtpServer.Extensions.Javascript {
    public class CustomCommandScript : CustomCommands, IDynamicCommands {
        Logger log = Logger.GetLogger("CustomCommandScript");

        private PlugInManager plugInManager;

        /// <summary>
        /// baseFunctions holds the global functions present before the script runs; functions and
        /// customCommandInfos hold only those the script added, keyed by name.
        /// </summary>
        private Dictionary<string, JsFunction> baseFunctions = new Dictionary<string, JsFunction>();
        private Dictionary<string, JsFunction> functions = new Dictionary<string, JsFunction>();
        private List<CustomCommandInfo> customCommandInfos = new List<CustomCommandInfo>();

        private ScriptPlugIn plugInFileManager = new ScriptPlugIn();

        public CustomCommandScript() : base(){
            // Both handlers are wired in the constructor, so they are in place before Initialize
            // runs.
            this.plugInFileManager.AddScriptPreparing(new EventHandler(plugInFileManager_OnInitialized));
            this.plugInFileManager.AddScriptExecuted(new EventHandler(plugInFileManager_OnUpdated));
        }

        public override void Initialize(IPlugInInfo info) {
            base.Initialize(info);

            IUserSession session = (IUserSession)info.ObjectProvider.GetObject("session");
            this.plugInFileManager.Initialize(session, info.PlugInIdentifier, info.PlugInName, info.PlugInConfiguration, info.PlugInConfigurationPath);
            this.plugInManager = session.Site.Server.PlugInManager;
            this.plugInManager.AddPlugInUpdateEventHandler(this.PlugInIdentifier, new PlugInUpdateEventHandler(this.plugInFileManager.OnPlugInUpdated));
        }

        /// <summary>
        /// Resets all command state, so a script that is prepared again keeps no commands from its
        /// earlier run, then records the engine's current global functions.
        /// </summary>
        private void plugInFileManager_OnInitialized(object sender, EventArgs e) {
            this.customCommandInfos.Clear();
            this.baseFunctions.Clear();
            this.functions.Clear();
            foreach (JsFunction function in this.plugInFileManager.GetEngine().GetGlobalFunctions()) {
                this.baseFunctions[function.Name] = function;
            }
        }

        private void plugInFileManager_OnUpdated(object sender, EventArgs e) {
            foreach (JsFunction function in this.plugInFileManager.GetEngine().GetGlobalFunctions()) {
                // Example: after the script defines hello(a, b) and _helper(x), only hello is
                // added, as a command with two string parameters.
                if (!this.baseFunctions.ContainsKey(function.Name) && !function.Name.StartsWith("_")) {
                    this.functions.Add(function.Name, function);
                    Type[] arguments = new Type[function.Arguments.Count];
                    for (int i = 0; i < function.Arguments.Count; i++) {
                        arguments[i] = typeof(string);
                    }
                    this.customCommandInfos.Add(new CustomCommandInfo(function.Name, arguments));
                }
            }
        }

        #region IDynamicCommands implementation
        public ICollection<CustomCommandInfo> GetCustomCommandInfos() {
            return this.customCommandInfos;
        }

        /// <summary>
        /// Looks up the function by exact command name, so an unknown name throws
        /// KeyNotFoundException; null arguments become an empty array.
        /// </summary>
        public object Invoke(string methodName, object[] arguments) {
            this.plugInFileManager.GetEngine().ConvertArguments(arguments);
            return this.plugInFileManager.GetEngine().CallFunction(this.functions[methodName], arguments != null ? arguments : new object[] {});
        }

        #endregion
    }
}
