using System;
using System.Collections.Generic;
using System.Reflection;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.Debug;

namespace PlugIns
{
    /// <summary>
    /// Indexes configured plug-in rows by name, resolves their classes by type name, and creates
    /// and initializes instances.
    /// </summary>
    class PlugInManager
    {
        /// <summary>
        /// Asks primary first, then secondary, and never returns null. Primary may be null.
        /// Secondary is always used when primary yields nothing.
        /// </summary>
        private class FallbackObjectProvider : IObjectProvider
        {
            #region -- Vars --
            IObjectProvider secondary;
            IObjectProvider primary;
            #endregion

            public FallbackObjectProvider
            (
                IObjectProvider  primary ,
                IObjectProvider  secondary
            )
            {
                this.primary = primary ;
                this.secondary = secondary ;
            }

            #region IObjectProvider Members

            public object GetObject
                (
                    string  name
                )
            {
                if  ( null != primary )
                {
                    object  obj =  primary.GetObject ( name ) ;
                    if ( obj != null)
                        return obj ;
                }

                object fallbackObj =  secondary.GetObject ( name ) ;

                if ( fallbackObj != null)
                    return fallbackObj ;

                // Reached only when neither provider returns an object.
                throw new ServerErrorException("No such object: {0}", name);
            }

            #endregion


        }

        /// <summary>
        /// The plug-in type (PlugInTypeID) of triggers; custom (SITE) commands are type 1.
        /// </summary>
        internal const int TriggerType = 2;

        private IObjectProvider objectProvider;
        private Logger log = Logger.GetLogger("PlugInManager");
        private Dictionary<string, ConfigDataSet.PlugInRow> plugIns = new Dictionary<string, ConfigDataSet.PlugInRow>();
        private Dictionary<Guid, PlugInUpdateEventHandler> updateHandlers = new Dictionary<Guid, PlugInUpdateEventHandler>();
        private static Dictionary<Guid, ScriptExtensions.ScriptRunState> plugInStates = new Dictionary<Guid, ScriptExtensions.ScriptRunState>();

        internal PlugInManager(IObjectProvider objectProvider, ConfigDataSet config)
        {
            foreach (ConfigDataSet.PlugInRow row in config.PlugIn)
            {
                // With duplicate names, the later row replaces the earlier one.
                plugIns[row.Name] = row;
                lock (plugInStates)
                {
                    if (!plugInStates.ContainsKey(row.PlugInID))
                        plugInStates[row.PlugInID] = new ScriptExtensions.ScriptRunState();
                }
            }

            this.objectProvider = objectProvider ;
            // Attaches to a process-wide event. Each manager adds its own handler for the rest of
            // the domain's life.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler ( OnAssemblyResolve ) ;
        }

        private Assembly OnAssemblyResolve( object sender, ResolveEventArgs args)
        {
            log.Log( Level.ALL , "Resolving {0}", args.Name);

            // Any requested assembly whose name contains this text is served with this assembly,
            // so plug-in references to it bind here.
            if (args.Name.Contains("CompleteFTPManager"))
            {
                return typeof(PlugInManager).Assembly;
            }

            // Null lets the load fail normally or lets other handlers answer.
            return null;
        }

        public Type GetPlugInType(string name , bool editorClass)
        {
            if (!plugIns.ContainsKey(name))
            {
                throw new ServerErrorException("No such plug-in: {0}", name);
            }

            ConfigDataSet.PlugInRow row = plugIns[name];
            Type type = null;
            string typeName = !editorClass ? row.ClassName : row.EditorClassName ;

            // A type name that is not assembly-qualified is looked up only in the calling assembly
            // and mscorlib.
            type = Type.GetType(typeName);

            if (type == null)
            {
                throw new ServerErrorException("Plug-in {0}: Could not find class {1}", row.Name, typeName);
            }
            else if (type.GetInterface(typeof(IPlugIn).Name) == null)
            {
                throw new ServerErrorException("Plug-in {0}: Class {1} does not implement {2}", row.Name, typeName, typeof(IPlugIn).FullName);
            }

            return type;
        }

        public IPlugIn CreatePlugIn(IObjectProvider objectProvider, string name, bool editorClass)
        {
            Type type = GetPlugInType(name , editorClass);
            ConfigDataSet.PlugInRow row = plugIns[name] ;

            IPlugIn plugInObj;
            try
            {
                // The class needs a public parameterless constructor. A failed cast is also caught
                // below.
                plugInObj = (IPlugIn)Activator.CreateInstance(type);

                log.Debug( "Added plug-in {0} with class {1}", row.Name, !editorClass ? row.ClassName : row.EditorClassName );
            }
            catch (Exception e)
            {
                throw new ServerErrorException("Plug-in {0}: Error while instantiating class {1}\n{2}: {3}\n{4}", row.Name, row.ClassName, e.GetType().FullName, e.Message, e.StackTrace);
            }
            if (plugInObj is PlugIn)
                ((PlugIn)plugInObj).PlugInIdentifier = row.PlugInID;
            try
            {
                // Uses the provider passed in, not the one given to the constructor.
                plugInObj.Initialize(new PlugInInfo(objectProvider, row));
            }
            catch (Exception e)
            {
                throw new ServerErrorException("Plug-in {0}: Error while initializing plug-in {1}\n{2}: {3}\n{4}", row.Name, row.ClassName, e.GetType().FullName, e.Message, e.StackTrace);
            }
            return plugInObj;
        }

        public List<string> GetPlugInNames()
        {
            List<string> list = new List<string>();

            // Order follows the dictionary, not the configuration.
            list.AddRange(plugIns.Keys);

            return list;
        }

        public string[] GetPlugInNamesOfType(int plugInType)
        {
            List<string> list = new List<string>();
            foreach (ConfigDataSet.PlugInRow row in plugIns.Values)
            {
                // Rows are matched by the number their PlugInTypeID holds.
                if (row.PlugInTypeID == plugInType.ToString())
                {
                    list.Add(row.Name);
                }
            }
            return list.ToArray();
        }

        public bool HasPlugIn(string name)
        {
            return plugIns.ContainsKey(name);
        }

        public ConfigDataSet.PlugInRow GetPlugInRow(string name)
        {
            // An unknown name throws KeyNotFoundException here, not ServerErrorException.
            return plugIns[name];
        }

        /// <summary>
        /// The row of the plug-in with the given ID.
        /// </summary>
        public ConfigDataSet.PlugInRow GetPlugIn(Guid plugInID)
        {
            foreach (ConfigDataSet.PlugInRow row in plugIns.Values)
            {
                if (row.PlugInID == plugInID)
                    return row;
            }
            throw new ServerErrorException("No such plug-in: {0}", plugInID);
        }

        /// <summary>
        /// Creates and initializes the plug-in with the given ID for the provider's objects.
        /// </summary>
        public IPlugIn CreatePlugInInstance(IObjectProvider objectProvider, Guid plugInID, bool editorClass)
        {
            return CreatePlugIn(objectProvider, GetPlugIn(plugInID).Name, editorClass);
        }

        public void AddPlugInUpdateEventHandler(Guid plugInID, PlugInUpdateEventHandler handler)
        {
            lock (updateHandlers)
            {
                PlugInUpdateEventHandler handlers;
                updateHandlers.TryGetValue(plugInID, out handlers);
                updateHandlers[plugInID] = handlers + handler;
            }
        }

        public void RemovePlugInUpdateEventHandler(Guid plugInID, PlugInUpdateEventHandler handler)
        {
            lock (updateHandlers)
            {
                PlugInUpdateEventHandler handlers;
                if (updateHandlers.TryGetValue(plugInID, out handlers))
                    updateHandlers[plugInID] = handlers - handler;
            }
        }

        /// <summary>
        /// The state of each script plug-in's last load, by plug-in ID.
        /// </summary>
        public static Dictionary<Guid, ScriptExtensions.ScriptRunState> GetPlugInStates()
        {
            return plugInStates;
        }

        /// <summary>
        /// A plug-in's file path: a relative one is taken from the folder the server runs from.
        /// </summary>
        public static string GetAbsolutePath(string path)
        {
            return System.IO.Path.Combine(InstallDir, path);
        }

        /// <summary>
        /// The folder the server runs from; relative script paths of plug-ins are taken from it.
        /// </summary>
        public static string InstallDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'); }
        }
    }
}
