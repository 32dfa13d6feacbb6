using System;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Core
{
	/// <summary>
	/// A base implementation of <see cref="IFtpExtension"/> with functionality to expose
	/// the protected attributes of an extension configuration.
	/// </summary>
	public class Extension : PlugIn
	{
		/// <summary>
		/// Set only by Initialize; every Extension* property reads through it, so none of them can
		/// be used before Initialize has run.
		/// </summary>
		protected IPlugInInfo plugInInfo;

        /// <inhertdoc/>
        public override void Initialize(IPlugInInfo info)
		{
            // The info object is stored as passed and is never copied, so later changes to it show
            // through the properties.
            this.plugInInfo = info;
		}

        /// <summary>
        /// If the extension has been loaded from a configuration (as opposed to created and
        /// configured through the API) return the configuration.
        /// </summary>
        public string ExtensionConfiguration
        {
            get{ return plugInInfo.PlugInConfiguration; }
		}

        /// <summary>
        /// If the extension has been loaded from a configuration (as opposed to created and
        /// configured through the API) return the configuration path.
        /// </summary>
        public string ExtensionConfigurationPath
        {
            get{ return plugInInfo.PlugInConfigurationPath; }
        }

        /// <summary>
        /// The globally unique identifier for the extension.
        /// </summary>
        public Guid ExtensionIdentifier
		{
            get{ return plugInInfo.PlugInIdentifier; }
		}

        /// <summary>
        /// The logical name for an extension.
        /// </summary>
        public string ExtensionName
		{
            get{ return plugInInfo.PlugInName; }
		}

		/// <summary>
		/// Overrides PlugIn.Dispose with an empty body because this class holds nothing that needs
		/// releasing.
		/// </summary>
		public override void Dispose()
		{
		}
	}

}
