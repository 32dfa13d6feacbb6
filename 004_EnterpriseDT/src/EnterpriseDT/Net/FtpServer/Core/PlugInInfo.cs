using System;
using EnterpriseDT.Net.FtpServer.Config;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// The details of a plug-in's configuration row, handed to the plug-in when it is initialized.
    /// </summary>
    internal class PlugInInfo : IPlugInInfo
    {
        private IObjectProvider objectProvider;
        private ConfigDataSet.PlugInRow plugInRow;

        internal PlugInInfo(IObjectProvider objectProvider, ConfigDataSet.PlugInRow plugInRow)
        {
            this.objectProvider = objectProvider;
            this.plugInRow = plugInRow;
        }

        public IObjectProvider ObjectProvider
        {
            get { return objectProvider; }
        }

        public Guid PlugInIdentifier
        {
            get { return plugInRow.PlugInID; }
        }

        public string PlugInName
        {
            get { return plugInRow.IsNameNull() ? null : plugInRow.Name; }
        }

        public string PlugInConfiguration
        {
            get { return plugInRow.IsConfigurationNull() ? null : plugInRow.Configuration; }
        }

        public string PlugInConfigurationPath
        {
            get { return plugInRow.IsConfigurationPathNull() ? null : plugInRow.ConfigurationPath; }
        }

        /// <summary>
        /// Makes and initializes the plug-in that the row's class name names.
        /// </summary>
        internal static IPlugIn Create(IObjectProvider objectProvider, ConfigDataSet.PlugInRow plugInRow)
        {
            Type type = Type.GetType(plugInRow.ClassName, false);
            if (type == null)
                type = typeof(PlugInInfo).Assembly.GetType(plugInRow.ClassName, false);
            if (type == null)
                throw new ConfigException("Plug-in class {0} not found", plugInRow.ClassName);
            IPlugIn plugIn = (IPlugIn)Activator.CreateInstance(type, true);
            plugIn.Initialize(new PlugInInfo(objectProvider, plugInRow));
            return plugIn;
        }
    }
}
