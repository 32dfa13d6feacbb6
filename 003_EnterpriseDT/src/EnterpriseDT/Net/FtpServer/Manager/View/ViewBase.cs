using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Manager.View.Help;
using EnterpriseDT.Util.License;

namespace EnterpriseDT.Net.FtpServer.Manager.View
{
	/// <summary>
	/// Called when the edition the manager shows changes.
	/// </summary>
	public delegate void EditionChangedEventHandler(object sender, EditionChangedEventArgs e);

	/// <summary>
	/// The edition the manager now shows.
	/// </summary>
	public class EditionChangedEventArgs : EventArgs
	{
		private Edition edition;

		public EditionChangedEventArgs(Edition edition)
		{
			this.edition = edition;
		}

		public Edition Edition
		{
			get { return edition; }
		}
	}

	/// <summary>
	/// Base of the screens the main window shows (one at a time, in its view container): the
	/// main window binds it to the configuration once, then opens, hides and closes it, and tells
	/// it the edition shown. Each step raises an event the screen handles; opening, hiding and
	/// closing may be cancelled.
	/// </summary>
	public class ViewBase : UserControl
	{
		private MainForm ownerForm;
		private HelpBrowser helpBrowser;
		private bool busy;

		/// <summary>Raised before the view is shown; cancel to keep it from showing.</summary>
		public event CancelEventHandler ViewOpening;

		/// <summary>Raised before another view replaces this one; cancel to stay.</summary>
		public event CancelEventHandler ViewHiding;

		/// <summary>Raised before the main window closes; cancel to keep it open.</summary>
		public event CancelEventHandler ViewClosing;

		/// <summary>Raised when the edition shown changes.</summary>
		public event EditionChangedEventHandler EditionChanged;

		/// <summary>
		/// The main window the view is shown in.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MainForm OwnerForm
		{
			get { return ownerForm; }
			set { ownerForm = value; }
		}

		/// <summary>
		/// The help pane of the view; it shows the view's topic when the view opens.
		/// </summary>
		[DefaultValue(null)]
		public HelpBrowser HelpBrowser
		{
			get { return helpBrowser; }
			set { helpBrowser = value; }
		}

		/// <summary>
		/// Set while the main window opens the view (and shows a wait cursor).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Busy
		{
			get { return busy; }
			set
			{
				busy = value;
				Cursor = value ? Cursors.WaitCursor : Cursors.Default;
			}
		}

		/// <summary>
		/// True while the view is being opened, when bound controls get their values.
		/// </summary>
		protected bool IsInitializing
		{
			get { return busy; }
		}

		/// <summary>
		/// Binds the view's binding sources whose data source is a placeholder ConfigDataSet (the
		/// designer's, which gives the table its DataMember names) to the configuration loaded
		/// from the server.
		/// </summary>
		public virtual void SetDataSources()
		{
			ConfigDataSet config = ServerHost.AdminServerLink.GetInstance().GetConfigData();
			for (Type t = GetType(); t != typeof(ViewBase); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (!typeof(BindingSource).IsAssignableFrom(field.FieldType))
						continue;
					BindingSource source = (BindingSource)field.GetValue(this);
					if (source != null && source.DataSource is ConfigDataSet && source.DataSource != config)
						source.DataSource = config;
				}
			}
			AdaptControls(Controls);
		}

		/// <summary>
		/// Has the bound controls write their values to the configuration as they change: the
		/// views commit an edit with their binding source's EndEdit, which pulls the controls'
		/// values under .NET but not under Mono (its CurrencyManager.EndCurrentEdit does not).
		/// Right-aligned link labels are aligned left, since Mono draws their text outside the
		/// label, where it can't be clicked.
		/// </summary>
		private static void AdaptControls(Control.ControlCollection controls)
		{
			foreach (Control control in controls)
			{
				foreach (Binding binding in control.DataBindings)
					binding.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
				LinkLabel link = control as LinkLabel;
				if (link != null && link.TextAlign == System.Drawing.ContentAlignment.MiddleRight)
					link.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				AdaptControls(control.Controls);
			}
		}

		/// <summary>
		/// Raises ViewOpening; false if a handler cancelled.
		/// </summary>
		public virtual bool OpenView()
		{
			if (!Raise(ViewOpening))
				return false;
			if (helpBrowser != null && helpBrowser.Topic == null)
				helpBrowser.Topic = GetType().Name;
			return true;
		}

		/// <summary>
		/// Raises ViewHiding; false if a handler cancelled.
		/// </summary>
		public virtual bool HideView()
		{
			Validate();
			return Raise(ViewHiding);
		}

		/// <summary>
		/// Raises ViewClosing; false if a handler cancelled.
		/// </summary>
		public virtual bool CloseView()
		{
			Validate();
			return Raise(ViewClosing);
		}

		/// <summary>
		/// Raises EditionChanged.
		/// </summary>
		public virtual void SetEdition(Edition edition)
		{
			if (EditionChanged != null)
				EditionChanged(this, new EditionChangedEventArgs(edition));
		}

		/// <summary>
		/// The link to the server (the remote administration plug-in's proxy).
		/// </summary>
		internal ServerHost.AdminServerLink GetProxy()
		{
			return ServerHost.AdminServerLink.GetInstance();
		}

		/// <summary>
		/// Asks whether to delete the current item of a binding source and deletes it if the
		/// user agrees; true if deleted.
		/// </summary>
		protected bool PromptAndDelete(BindingSource source, string itemName)
		{
			if (source.Current == null)
				return false;
			if (!MessageBoxes.MessageDialog.AskYesNo(this, "Are you sure you want to delete this " + itemName.ToLower() + "?", "Deleting " + itemName))
				return false;
			source.RemoveCurrent();
			source.EndEdit();
			return true;
		}

		private bool Raise(CancelEventHandler handler)
		{
			if (handler == null)
				return true;
			CancelEventArgs e = new CancelEventArgs();
			handler(this, e);
			return !e.Cancel;
		}
	}
}
