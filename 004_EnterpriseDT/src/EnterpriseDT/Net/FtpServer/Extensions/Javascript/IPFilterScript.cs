/*
 * Lets a JavaScript plug-in decide whether a connecting IP address is allowed. Initialize gets the
 * server and site, builds a debug session that runs as the script-config user, prepares the shared
 * ScriptPlugIn helper with the plug-in's configuration and subscribes the helper to plug-in
 * updates; Dispose removes that subscription. GetFilterAction calls the script's global
 * getFilterAction with the address text and maps the result through ConvertToFilterAction. It
 * denies access when the function is missing or the result can't be mapped. The Reason property
 * returns the explanation recorded by the latest call.
 */
using System;
using System.Net;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using App.Converters;
using FilterPlugins;
using FtpSessions;
using PlugInHosts;
using PlugIns;
using ScriptExtensions;
using UserStores;


namespace EnterpriseDT.Net.FtpServer.Extensions.Javascript
{

	public class IPFilterScript : PlugIn, IFilterPlugin
	{
		#region Private fields

		private EnterpriseDT.Util.Debug.Logger Log = EnterpriseDT.Util.Debug.Logger.GetLogger("IPFilterScript");
        /// <summary>
        /// One helper per plug-in instance, and its engine is reused for every filter call, so
        /// Initialize must run before GetFilterAction.
        /// </summary>
        private ScriptPlugIn mPlugInHelper = new ScriptPlugIn();
		private string mPlugInName;
		private PlugInManager mPlugInManager;
		/// <summary>
		/// Set by GetFilterAction or ConvertToFilterAction and read through Reason, so it holds
		/// only the most recent call's explanation.
		/// </summary>
		private string mReason;
		private Site mSite;
        private PermissionNameResolver mUserManager;

		#endregion

        #region Private methods

        private ScriptEngineHost GetScriptEngine()
        {
            return mPlugInHelper.GetEngine();
        }

        #endregion

        #region Overridden methods

        public override void Initialize(IPlugInInfo info)
        {
            mPlugInName = info.PlugInName;

            // get objects
            var serverInfo = (Server)info.ObjectProvider.GetObject("server");
            this.mSite = (Site)info.ObjectProvider.GetObject("site");

            // prepare...
            // get the plugIn user information
            var user = serverInfo.UserManager.GetUserByID(SystemGuids.ScriptUserConfig);

            // prepare the debug output
            IUserSession debug = new ServerSession(mSite, new EnterpriseDT.Util.Debug.LogTag(info.PlugInName));

            // The user is assigned before the helper is initialized, so the session the helper
            // receives already carries the script-config user.
            debug.User = user;

            // prepare the context
            mPlugInHelper.Initialize(debug, info.PlugInIdentifier, info.PlugInName, info.PlugInConfiguration, info.PlugInConfigurationPath);

            // set user and plugin managers
            this.mUserManager = serverInfo.UserManager;
            mPlugInManager = serverInfo.PlugInManager;

            // register to receive plug-in updates
            this.mPlugInManager.AddPlugInUpdateEventHandler(this.PlugInIdentifier, new PlugInUpdateEventHandler(mPlugInHelper.OnPlugInUpdated));
        }

        /// <summary>
        /// Removal works with a newly built delegate because delegates compare equal when their
        /// target and method match.
        /// </summary>
        public override void Dispose()
        {
            // unregister...
            this.mPlugInManager.RemovePlugInUpdateEventHandler(this.PlugInIdentifier, new PlugInUpdateEventHandler(this.mPlugInHelper.OnPlugInUpdated));
        }

        #endregion

        #region IIPFilter Members

        public IPFilterAction GetFilterAction(IPAddress address)
		{
			try
			{
                // Cleared first so that a reason left over from an earlier address is not reported
                // for this one.
                this.mReason = null;

                // get the javascript function
                Jint.Native.JsFunction filterFunction = this.GetScriptEngine().GetGlobalFunction("getFilterAction");

                if (filterFunction == null)
				{
					Log.Warn("DENYING ACCESS!  Custom IP filter, {0}, does not have a getFilterAction function", this.mPlugInName);

					this.mReason = "Error in custom IP filter " + mPlugInName + ": compile error or ";
					return IPFilterAction.Deny;
				}

                var ret = this.GetScriptEngine().CallFunction(filterFunction, address.ToString());

                var action = ConvertToFilterAction(ret);
                if (!action.HasValue)
				{
					Log.Warn("DENYING ACCESS!  Custom IP filter, {0}, returned invalid action, {1}, in response to {2}", this.mPlugInName, ret, address);

					this.mReason = "Error in custom IP filter " + mPlugInName + ": invalid action";
					return IPFilterAction.Deny;
				}

				return action.Value;
			}
			catch( Jint.JintRuntimeException je )
			{
				Log.Error("{0}: {1}", null, je.Message, this.GetScriptEngine().CurrentSourceCode);
				throw;
			}
			catch(Exception e)
			{
				// Any failure that isn't a script runtime error is rewrapped as a JintException
				// carrying the current script source; script runtime errors are logged above and
				// rethrown unchanged.
				throw new Jint.JintException(e.Message, 0, this.GetScriptEngine().CurrentSourceCode);
			}
		}

        /// <summary>
        /// Returns null for any result it can't map, and the caller turns null into Deny. A boolean
        /// maps true to Allow and false to Deny. Strings are matched case-insensitively by their
        /// first letter: "Deny" or "drop" gives Deny, "allow" gives Allow, and "Allow Always" gives
        /// AllowAlways because it starts with a and contains always. Any other string, such as
        /// "block", gives null.
        /// </summary>
        private IPFilterAction? ConvertToFilterAction(object ret)
        {
            if (ret is bool)
                return (bool)ret ? IPFilterAction.Allow : IPFilterAction.Deny;
            else if (ret is Jint.Native.JsBoolean)
                return ((Jint.Native.JsBoolean)ret).ToBoolean() ? IPFilterAction.Allow : IPFilterAction.Deny;
            else if (ret is Jint.Native.JsString || ret is string)
            {
                var x = ret.ToString().ToLower();
                if (x.StartsWith("d")) return IPFilterAction.Deny;
                else if (x.StartsWith("a")) return x.Contains("always") ? IPFilterAction.AllowAlways : IPFilterAction.Allow;
            }
            else if (ret is Jint.Native.JsObject)
            {
                var o = (Jint.Native.JsObject)ret;
                // An object such as { action: 'deny', reason: 'blocked' } is unwrapped by
                // recursing on its action, and its reason is recorded only when that action is
                // valid.
                if (o.HasProperty("action"))
                {
                    var action = ConvertToFilterAction(o["action"]);
                    if (!action.HasValue)
                        return null;

                    // get the reason
                    if (o.HasProperty("reason")) mReason = o["reason"].ToString();
                    return action;
                }
            }

            return null;
        }

		public string Reason
		{
			get
			{
				return this.mReason;
			}
        }

        #endregion
    }
}
