using System;
using System.ComponentModel;
using System.Windows.Forms;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// Connects and closes an FTP connection when its event sources (such as buttons) are
	/// clicked, and loads and saves the connection's settings through file dialogs.
	/// </summary>
	public class FTPController : Component, IFTPComponent
	{
		private static Logger log = Logger.GetLogger("FTPController");
		private ExFTPConnection connection;
		private Component connectEventSource;
		private Component closeEventSource;
		private OpenFileDialog loadDialog = new OpenFileDialog();
		private SaveFileDialog saveDialog = new SaveFileDialog();
		private Form parentForm;

		/// <summary>Raised after settings were loaded through Load.</summary>
		public event FTPLoadSaveEventHandler Loaded;

		/// <summary>Raised after settings were saved through Save.</summary>
		public event FTPLoadSaveEventHandler Saved;

		/// <summary>Creates a controller.</summary>
		public FTPController()
		{
		}

		/// <summary>Creates a controller in a container.</summary>
		public FTPController(IContainer container) : this()
		{
			container.Add(this);
		}

		/// <summary>The connection controlled.</summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Editor(typeof(ConnectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public ExFTPConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		/// <summary>Component whose Click connects (or closes, if it also closes and the
		/// connection is open).</summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Editor(typeof(EventEditors.EventSourceEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Component ConnectEventSource
		{
			get { return connectEventSource; }
			set { SetSource(ref connectEventSource, value); }
		}

		/// <summary>Component whose Click closes the connection.</summary>
		[Category("Behavior")]
		[DefaultValue(null)]
		[Editor(typeof(EventEditors.EventSourceEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Component CloseEventSource
		{
			get { return closeEventSource; }
			set { SetSource(ref closeEventSource, value); }
		}

		/// <summary>Dialog Load shows.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OpenFileDialog LoadDialog
		{
			get { return loadDialog; }
		}

		/// <summary>Dialog Save shows.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SaveFileDialog SaveDialog
		{
			get { return saveDialog; }
		}

		/// <summary>Owner of the dialogs and messages.</summary>
		[DefaultValue(null)]
		public Form ParentForm
		{
			get { return parentForm; }
			set { parentForm = value; }
		}

		/// <summary>Links a connection with the controller.</summary>
		public void LinkComponent(IFTPComponent component)
		{
			if (component is ExFTPConnection)
				Connection = (ExFTPConnection)component;
		}

		/// <summary>
		/// Asks for a file and loads the connection's settings from it; false if cancelled.
		/// </summary>
		public bool Load()
		{
			if (loadDialog.ShowDialog(parentForm) != DialogResult.OK)
				return false;
			connection.Load(loadDialog.FileName);
			if (Loaded != null)
				Loaded(this, new FTPLoadSaveEventArgs(FTPLoadSaveEventArgs.LoadSaveType.Load, loadDialog.FileName));
			return true;
		}

		/// <summary>
		/// Asks for a file and saves the connection's settings to it; false if cancelled.
		/// </summary>
		public bool Save()
		{
			if (saveDialog.ShowDialog(parentForm) != DialogResult.OK)
				return false;
			connection.Save(saveDialog.FileName);
			if (Saved != null)
				Saved(this, new FTPLoadSaveEventArgs(FTPLoadSaveEventArgs.LoadSaveType.Save, saveDialog.FileName));
			return true;
		}

		private void SetSource(ref Component source, Component value)
		{
			if (source != null && !DesignMode)
				source.GetType().GetEvent("Click").RemoveEventHandler(source, new EventHandler(OnSourceClick));
			source = value;
			if (source != null && !DesignMode)
				source.GetType().GetEvent("Click").AddEventHandler(source, new EventHandler(OnSourceClick));
		}

		private void OnSourceClick(object sender, EventArgs e)
		{
			if (connection == null)
				return;
			// When one source both connects and closes, a click toggles; an event source is told
			// apart only when it is just one of the two.
			bool close = sender == closeEventSource && (sender != connectEventSource || connection.IsConnected);
			if (!close && connection.IsConnected)
				return;
			if (close)
				connection.BeginClose(new AsyncCallback(OnDone), "close");
			else
				connection.BeginConnect(new AsyncCallback(OnDone), "connect");
		}

		private void OnDone(IAsyncResult result)
		{
			try
			{
				if ((string)result.AsyncState == "close")
					connection.EndClose(result);
				else
					connection.EndConnect(result);
			}
			catch (Exception ex)
			{
				log.Error(ex);
				Control owner = parentForm ?? connection.ParentControl;
				if (owner != null && owner.IsHandleCreated)
					owner.BeginInvoke(new MethodInvoker(delegate { MessageBox.Show(owner, ex.Message, "FTP Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }));
			}
		}
	}
}
