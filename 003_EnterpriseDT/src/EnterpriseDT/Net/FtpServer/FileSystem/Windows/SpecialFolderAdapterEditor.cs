using System;
using System.Windows.Forms;

namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
	/// <summary>
	/// Provides a configuration user-interface for the EnterpriseDT.FtpServer.FileSystem.Windows.SpecialFolderAdapter.
	/// Special folders are user dependent.
	/// </summary>
	public class SpecialFolderAdapterEditor : Core.IPlugIn, IWindowsAdaptorEditor, Plugins.IConfigurablePlugin
	{
		/// <summary>
		/// This is set in Initialize; Session cannot be used before Initialize has been called.
		/// </summary>
		private Core.IObjectProvider objectProvider;

		/// <summary>
		/// Stamdard constructor.
		/// </summary>
		public SpecialFolderAdapterEditor() {}
		
		/// <summary>
		/// Initializes the plug-in.
		/// </summary>
		/// <param name="objectProvider">the object-provider</param>
		/// <param name="plugInRow">the plug-in configuration row</param>
		public void Initialize(Core.IObjectProvider objectProvider, Config.ConfigDataSet.PlugInRow plugInRow) 
		{
			this.objectProvider = objectProvider;
		}

		/// <summary>
		/// Disposes the plug-in.
		/// </summary>
		public void Dispose() {}

		/// <summary>
		/// Gets the session for this editor.
		/// </summary>
		private Core.ISession Session 
		{
			// The session is looked up on every call and not cached, so the editor always uses the
			// provider's current "session" object.
			get { return (Core.ISession)objectProvider.GetObject("session"); }
		}
		
		/// <summary>
		/// Returns true if this editor requires a user context.
		/// </summary>
		public bool IsUserConfigurable 
		{
			// Always true because special-folder paths depend on whichever Windows user is logged
			// in.
			get { return true; }
		}

		/// <summary>
		/// Returns true if the node configuration depends on the user (SettingPerUser must
		/// be false in the FtpServer.config file in order for ths to have effect)
		/// </summary>
		/// <param name="node">the node to check</param>
		/// <returns>true if it is user-dependent for windows accounts</returns>
		public bool IsUserDependent(FileSystemNode node) 
		{
			// Every special-folder node resolves differently per Windows account, so this is true
			// whatever the node's configuration.
			return true;
		}

		/// <summary>
		/// Shows the plug-in configuration user-interface on the given owner window.
		/// </summary>
		/// <param name="parent">the parent window</param>
		/// <param name="node">the root-node of the file-system being configured</param>
		/// <returns>dialog-result - this is <c>OK</c> if the user pressed Ok and it
		/// pass validation checks at this level</returns>
		public bool ShowConfigDialog(IWin32Window parent, FileSystemNode node) 
		{
			// create a config-form
			Dialogs2.SpecialFolderDialog configForm = new Dialogs2.SpecialFolderDialog();
			
			// provide it with the other node-names
			foreach (FileSystemNode otherNode in node.GetParentNode(Session).GetChildNodes(Session))
				if ((object)otherNode != (object)node)
					configForm.NameList.Add(otherNode.Name);
			
			// load existing node config
			if (node.Configuration != null)
				configForm.BaseFolder = GetSpecialFolder(node);

			// indicate if node is new or not
			configForm.IsNewNode = node.IsNew;
			
			// set node name
			if (node.Name != null)
				configForm.NodeName = node.Name;
					
			// if user OK'd the dialog
			if (configForm.ShowDialog(parent) == DialogResult.OK) 
			{
				// update the node
				node.Configuration = ""+configForm.BaseFolder;
				// Configuration holds the enum member name, such as "Personal", which
				// GetSpecialFolder parses back later. A rename is saved only when the user presses
				// OK.
				node.Name = configForm.NodeName;
				return true;
			}
				
			// On cancel the node is left unchanged.
			return false;			
		}

		/// <summary>
		/// Returns the special folder identified by the given node from the virtual
		/// file-system. The Configuration property of the node is expected to hold
		/// a string value which is the name of a member of the System.Environment.SpecialFolder
		/// enumeration.
		/// </summary>
		/// <param name="node">the node configuration to be edited</param>
		/// <returns>the special folder enum-value</returns>
		private Environment.SpecialFolder GetSpecialFolder(FileSystemNode node)
		{
			// This is a duplicate of the adapter's parser. Both must accept the same stored
			// format, which is the enum member name.
			return (Environment.SpecialFolder) Enum.Parse(typeof(Environment.SpecialFolder), node.Configuration);
		}

		/// <summary>
		/// Returns a user-friendly description for the given nodes configuration.
		/// </summary>
		/// <param name="node">the node to describe</param>
		/// <returns>a user friendly description</returns>
		public string GetNodeConfigDescription(FileSystemNode node) 
		{
			// This throws when Configuration is null, so it should only be called for nodes that
			// have already been configured.
			return ""+GetSpecialFolder(node);
		}
	}
}
