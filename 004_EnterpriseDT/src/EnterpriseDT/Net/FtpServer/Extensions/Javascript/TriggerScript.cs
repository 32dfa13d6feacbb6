using System;

using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Trigger;
using App.Converters;
using PlugInHosts;
using ScriptExtensions;


namespace EnterpriseDT.Net.FtpServer.Extensions.Javascript
{
	/// <summary>
	/// Trigger that passes each transfer event to the script's handleEvent function, if the script
	/// defines one.
	/// </summary>
	public class TriggerScript : Trigger.Trigger
	{
		#region Private members

		private EnterpriseDT.Util.Debug.Logger Log = EnterpriseDT.Util.Debug.Logger.GetLogger("TriggerScript");
		private Guid mPlugInIdentifier;
		private string mPlugInName;
		private string mPlugInConfiguration;
		private string mPlugInConfigurationPath;

		#endregion

		#region IPlugIn overrides

		/// <summary>
		/// Plugin has been loaded and should prepare to execute, providing details of the host server engine.
		/// </summary>
		/// <param name="info"></param>
		public override void Initialize(IPlugInInfo info) 
		{
			base.Initialize(info);
			
			// Kept so that helpers created later, one per session, are initialized with the same
			// plugin details.
			mPlugInIdentifier = info.PlugInIdentifier;
            mPlugInName = info.PlugInName;
			mPlugInConfiguration = info.PlugInConfiguration;
			mPlugInConfigurationPath = info.PlugInConfigurationPath;
		}

		#endregion

        #region Trigger overrides

        /// <summary>
        /// This is called when a trigger event occurs.
        /// </summary>
		public override void OnTriggerEvent(TriggerEvent eventInfo)
		{
			base.OnTriggerEvent( eventInfo );

			ScriptPlugIn helper;

			// we want to ensure that we reuse the context, and don't keep
			// creating a new one for every command issued.  Therefore, we
			// will create a session tag, and store the context in there.  
			// The context will be created on demand, the very first time.
			if( eventInfo.Session.Tags.ContainsKey("triggerScriptHelper") )
				helper = (ScriptPlugIn)eventInfo.Session.Tags["triggerScriptHelper"];
			else
			{
				// The helper is bound to this session. Every later event in the same session
				// reuses this engine.
				helper = new ScriptPlugIn();
				helper.Initialize( (IUserSession)eventInfo.Session, mPlugInIdentifier, mPlugInName, mPlugInConfiguration, mPlugInConfigurationPath );

                // save the helper to the session tags
				eventInfo.Session.Tags["triggerScriptHelper"] = helper;
			}

			Jint.Native.JsFunction f = helper.GetEngine().GetGlobalFunction("handleEvent");
			// A script without handleEvent ignores events, and nothing is logged.
			if( f == null )
			{
				return;
			}

            var helperX = helper.GetEngine();
			// eventType is the enum name. exception is the exception's message, or null when there
			// was none.
			try
			{
				// create a javascript object representing the trigger event
                Jint.Native.JsObject o = helperX.CreateObjectBuilder().AddValue("bytesTransferred", helperX.ToJsValue<long>(eventInfo.BytesTransferred))
                    .AddValue("eventType", helperX.ToJsValue<string>(eventInfo.EventType.ToString()))
                    .AddValue("exception",  eventInfo.Exception != null ? helperX.ToJsValue<string>(eventInfo.Exception.Message) : Jint.Native.JsNull.Instance)
                    .AddValue("oldPath", helperX.ToJsValue<string>(eventInfo.OldPath))
                    .AddValue("path", helperX.ToJsValue<string>(eventInfo.Path))
                    .AddValue("session", helper.BuildSessionObject(eventInfo.Session))
                    .AddValue("succeeded", helperX.ToJsValue<bool>(eventInfo.Succeeded))
                    .GetScriptObject();

				helperX.CallFunction(f, o);
			}
			catch( Jint.JintRuntimeException je )
			{
				Log.Error("{0}: {1}", null, je.Message, helperX.CurrentSourceCode );
				throw;
			}
			catch(Exception e)
			{
				// Non-script exceptions are rewrapped as a JintException carrying the source being
				// run.
				throw new Jint.JintException( e.Message, 0, helperX.CurrentSourceCode );
			}
		}

		#endregion
	}
}
