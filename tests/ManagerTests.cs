using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Auth;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Manager;
using EnterpriseDT.Net.FtpServer.Manager.View;
using EnterpriseDT.Net.FtpServer.Manager.View.Configuration;
using EnterpriseDT.Net.FtpServer.Manager.View.Trigger;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The manager as its user starts it against the console server: the command-line arguments
  /// preset the connection, the connect dialog connects to the admin site (closing the licence
  /// reminder an unlicensed server brings up), and the main window runs on a GUI thread of its
  /// own. The manager's link to the server is one per process, so the tests that use it share
  /// this fixture (collection "Manager").
  /// </summary>
  public class ManagerFixture : AdminServerFixture, IDisposable
  {
    private static readonly Type Program = typeof(FtpServerConnect.ConnectForm).Assembly.GetType("App.Launcher.AsyncMessageService");
    private Control gui;
    public readonly object[] Shown;
    public readonly MainForm Main;

    public ManagerFixture()
    {
      TestSupport.EnsureDisplay();
      Program.GetMethod("PresetConfiguration", BindingFlags.NonPublic | BindingFlags.Static)
        .Invoke(null, new object[] { new[] { "Manager.exe", "127.0.0.1", AdminPort.ToString(), "admin", PasswordDecryptor.Encode("admin") } });
      var ready = new ManualResetEvent(false);
      var thread = new Thread(() =>
      {
        gui = new Control();
        gui.CreateControl();
        ready.Set();
        Application.Run();
      });
      thread.SetApartmentState(ApartmentState.STA);
      thread.IsBackground = true;
      thread.Start();
      ready.WaitOne();

      var connect = OnGui(() => { var form = new FtpServerConnect.ConnectForm(); form.Show(); return form; });
      Shown = OnGui(() => new[] { "serverAddress", "serverPort", "adminUsername", "adminPassword" }
        .Select(name => ManagerTests.Field<Control>(connect, name)).Select(edit => edit.GetType().GetProperty("EditValue").GetValue(edit)).ToArray());
      OnGui(() => ManagerTests.Field<DevExpress.XtraEditors.SimpleButton>(connect, "connect").PerformClick());
      for (int i = 0; i < 600 && OnGui(() => connect.DialogResult) != DialogResult.OK; i++)
      {
        foreach (Form form in OnGui(() => Application.OpenForms.Cast<Form>().ToArray()))
          if (form is cg.LicenseReminderForm)
            form.BeginInvoke(new Action(form.Close));
        Thread.Sleep(100);
      }
      Main = OnGui(() =>
      {
        var main = new MainForm();
        Program.GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, main);
        main.Show();
        return main;
      });
    }

    /// <summary>
    /// Runs code on the GUI thread; a dialog left open there fails the test instead of hanging it.
    /// </summary>
    public T OnGui<T>(Func<T> code)
    {
      IAsyncResult result = gui.BeginInvoke(code);
      if (!result.AsyncWaitHandle.WaitOne(60000))
        throw new TimeoutException("The GUI thread is held by " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.Text)));
      return (T)gui.EndInvoke(result);
    }

    public void OnGui(Action code)
    {
      OnGui(() => { code(); return 0; });
    }

    /// <summary>
    /// Opens a screen as its navigation link does and returns it.
    /// </summary>
    public T Open<T>() where T : ViewBase
    {
      return OnGui(() =>
      {
        typeof(MainForm).GetMethod("SetView", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Main, new object[] { typeof(T) });
        return (T)ManagerTests.Field<Panel>(Main, "viewContainer").Controls[0];
      });
    }

    /// <summary>
    /// What Apply Changes runs (the changed rows to the server's SaveConfigDataSet), then the
    /// configuration as the server stored it.
    /// </summary>
    public ConfigDataSet Apply()
    {
      ServerHost.AdminServerLink.GetInstance().SaveChanges();
      OnGui(() => { });
      return new ClusterHost(ConfigPath, null).Load();
    }

    public new void Dispose()
    {
      // The user closes the main window (nothing left to apply), which closes the connection.
      OnGui(() =>
      {
        ServerHost.AdminServerLink.GetInstance().GetConfigData().RejectChanges();
        Main.Close();
        Application.ExitThread();
      });
      // Other tests start from the saved settings again.
      typeof(ServerHost.AdminServerLink).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
      base.Dispose();
    }
  }

  [CollectionDefinition("Manager")]
  public class ManagerCollection : ICollectionFixture<ManagerFixture> { }

  /// <summary>
  /// The manager and its configuration screens through its own classes: the connection preset
  /// from the command line and made by the connect dialog, each screen edited through its controls
  /// and applied to the running server, and the rules the screens rest on.
  /// </summary>
  [Collection("Manager")]
  public class ManagerTests
  {
    private readonly ManagerFixture manager;

    public ManagerTests(ManagerFixture manager)
    {
      this.manager = manager;
    }

    internal static T Field<T>(object form, string name)
    {
      for (Type t = form.GetType(); t != null; t = t.BaseType)
      {
        FieldInfo field = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        if (field != null)
          return (T)field.GetValue(form);
      }
      throw new MissingFieldException(form.GetType().Name, name);
    }

    /// <summary>
    /// Runs code on an STA thread with a display, as the manager's forms need.
    /// </summary>
    internal static void OnGuiThread(Action action)
    {
      TestSupport.EnsureDisplay();
      Exception error = null;
      var thread = new Thread(() =>
      {
        try
        {
          action();
        }
        catch (Exception ex)
        {
          error = ex;
        }
      });
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      thread.Join();
      if (error != null)
        throw new Exception("GUI thread failed", error);
    }

    /// <summary>
    /// The editor of a vertical grid's row, found by the row's caption.
    /// </summary>
    private static Control RowEditor(Control parent, string caption)
    {
      foreach (Control control in parent.Controls)
      {
        if (control is Label && control.Text == caption && control.Parent is DevExpress.XtraVerticalGrid.VGridControl)
          return parent.Controls[parent.Controls.IndexOf(control) + 1];
        Control found = RowEditor(control, caption);
        if (found != null)
          return found;
      }
      return null;
    }

    [Fact]
    public void ArgumentsPresetTheConnectDialogWhichConnectsToTheAdminSiteAndOpensEachScreen()
    {
      Assert.Equal(new object[] { "127.0.0.1", (decimal)manager.AdminPort, "admin", "admin" }, manager.Shown);
      ConfigDataSet config = ServerHost.AdminServerLink.GetInstance().GetConfigData();
      Assert.Equal(new[] { "Admin", "Default Site" }, config.Site.Rows.Cast<ConfigDataSet.SiteRow>().Select(s => s.Name).OrderBy(n => n));
      foreach (Type screen in new[] { typeof(SiteManView), typeof(FileSysManView), typeof(UserManView), typeof(GroupManView), typeof(SecurityView), typeof(TriggerView) })
        Assert.IsType(screen, typeof(ManagerFixture).GetMethod("Open").MakeGenericMethod(screen).Invoke(manager, null));
    }

    [Fact]
    public void AWelcomeMessageAppliedOnTheSettingsScreenIsTheSitesGreeting()
    {
      SiteManView view = manager.Open<SiteManView>();
      manager.OnGui(() =>
      {
        // Typed into the row's text box, then left (the editor takes a typed value when its
        // text box is validated).
        Control editor = RowEditor(view, "Welcome message");
        editor.Controls.OfType<TextBox>().Single().Text = "Hello from the manager";
        editor.GetType().GetMethod("ParseTyped", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, null);
      });
      Assert.Equal("Hello from the manager", manager.Apply().Site.FindBySiteID(AdminServerFixture.DefaultSite).WelcomeMessage);
      using (FtpTestClient client = manager.Connect())
        Assert.Contains("Hello from the manager", client.Greeting);
    }

    [Fact]
    public void AVirtualFolderAddedOnTheFileSystemScreenIsStoredUnderItsParent()
    {
      FileSysManView view = manager.Open<FileSysManView>();
      manager.OnGui(() =>
      {
        var tree = Field<DevExpress.XtraTreeList.TreeList>(view, "fileTree");
        tree.FocusedNode = tree.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Single(n => ((ConfigDataSet.NodeRow)((DataRowView)tree.GetDataRecordByNode(n)).Row).Name == "Home");
        typeof(FileSysManView).GetMethod("addSubfolder_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { null, null });
        Field<ContextMenuStrip>(view, "contextMenuStrip1").Items.Cast<ToolStripItem>().Single(i => i.Text == "Virtual folder").PerformClick();
      });
      ConfigDataSet.NodeRow folder = manager.Apply().Node.Rows.Cast<ConfigDataSet.NodeRow>().Single(n => n.Name.StartsWith("Virtual folder"));
      Assert.Equal(new Guid("a3b2c1d0-0000-4000-8000-000000000101"), folder.ParentNodeID);
    }

    [Fact]
    public void EachFolderOnTheFileSystemScreenIsItsOwnNodeWhileAnotherIsFocused()
    {
      FileSysManView view = manager.Open<FileSysManView>();
      manager.OnGui(() =>
      {
        var tree = Field<DevExpress.XtraTreeList.TreeList>(view, "fileTree");
        Func<TreeNodeCollection, DevExpress.XtraTreeList.Nodes.TreeListNode[]> all = null;
        all = nodes => nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().SelectMany(n => new[] { n }.Concat(all(n.Nodes))).ToArray();
        DevExpress.XtraTreeList.Nodes.TreeListNode[] folders = all(tree.Nodes);
        Func<DevExpress.XtraTreeList.Nodes.TreeListNode, ConfigDataSet.NodeRow> row = n => (ConfigDataSet.NodeRow)((DataRowView)tree.GetDataRecordByNode(n)).Row;
        tree.FocusedNode = folders.Single(n => row(n).Name == "Home");
        MethodInfo node = typeof(FileSysManView).GetMethod("GetFileSystemNode", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.True(folders.Length > 1);
        foreach (var folder in folders)
          Assert.Equal(row(folder).NodeID, ((EnterpriseDT.Net.FtpServer.FileSystem.FileSystemNode)node.Invoke(view, new object[] { folder })).Identifier);
      });
    }

    [Fact]
    public void APasswordSetOnTheUsersScreenIsTheOneTheUserLogsInWith()
    {
      UserManView view = manager.Open<UserManView>();
      manager.OnGui(() =>
      {
        Button button = RowEditor(view, "Password").Controls.OfType<Button>().Single();
        button.BeginInvoke(new Action(button.PerformClick));
      });
      Form dialog = null;
      for (int i = 0; i < 300 && dialog == null; i++, Thread.Sleep(100))
        dialog = manager.OnGui(() => Application.OpenForms.OfType<Ui.Dialogs.PasswordForm>().FirstOrDefault());
      manager.OnGui(() =>
      {
        Control edit = dialog.Controls[0];
        Field<TextBox>(edit, "password1").Text = Field<TextBox>(edit, "password2").Text = "n3w-Passw0rd";
        Field<DevExpress.XtraEditors.SimpleButton>(edit, "ok").PerformClick();
      });
      // the screen stores the password once the dialog's ShowDialog has returned
      ConfigDataSet.UserRow live = ServerHost.AdminServerLink.GetInstance().GetConfigData().User.Rows.Cast<ConfigDataSet.UserRow>().Single(u => u.UserName == "test");
      for (int i = 0; i < 300 && !manager.OnGui(() => SaltedMd5PasswordCreator.VerifyHash(live.PasswordHash, live.UserID.ToString(), "n3w-Passw0rd")); i++)
        Thread.Sleep(100);
      ConfigDataSet.UserRow user = manager.Apply().User.Rows.Cast<ConfigDataSet.UserRow>().Single(u => u.UserName == "test");
      Assert.True(SaltedMd5PasswordCreator.VerifyHash(user.PasswordHash, user.UserID.ToString(), "n3w-Passw0rd"));
      using (FtpTestClient client = manager.Connect())
        Assert.Equal(230, client.Login("test", "n3w-Passw0rd"));
    }

    [Fact]
    public void AMemberTickedOnTheGroupsScreenIsInTheGroup()
    {
      GroupManView view = manager.Open<GroupManView>();
      manager.OnGui(() =>
      {
        BindingSource groups = Field<BindingSource>(view, "groupBindingSource");
        groups.Position = groups.Find("Name", "Admins");
        CheckedListBox members = Field<CheckedListBox>(view, "members");
        members.SetItemChecked(members.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf("test"), true);
      });
      ConfigDataSet stored = manager.Apply();
      Assert.NotNull(stored.Membership.FindByUserIDGroupID(stored.User.Rows.Cast<ConfigDataSet.UserRow>().Single(u => u.UserName == "test").UserID, SystemGuids.AdminsGroup));
    }

    [Fact]
    public void TheLinkThatAddsAGroupIsAboveTheGridsScrollBarWhereAClickReachesIt()
    {
      GroupManView view = manager.Open<GroupManView>();
      manager.OnGui(() =>
      {
        var grid = Field<DevExpress.XtraGrid.GridControl>(view, "groupGrid");
        grid.Refresh(); // the grid shows its scroll bars when it is drawn
        LinkLabel link = grid.Controls.OfType<LinkLabel>().Single(l => l.Text == "Click here to add a new group.");
        Assert.True(grid.Controls.OfType<HScrollBar>().Single().Visible, "the grid is narrower than its columns");
        Assert.Same(link, grid.GetChildAtPoint(new System.Drawing.Point(link.Left + 10, link.Top + link.Height / 2)));
      });
    }

    [Fact]
    public void StrongPasswordsTickedOnTheSecurityScreenAreTheServersPolicy()
    {
      SecurityView view = manager.Open<SecurityView>();
      manager.OnGui(() => Field<CheckBox>(view, "strongPasswords").Checked = true);
      Assert.True(manager.Apply().Global[0].ApplyPasswordPolicy);
    }

    [Fact]
    public void TheMailServerAndANotificationSetOnTheEventsScreenAreTheEmailTriggersConfiguration()
    {
      TriggerView view = manager.Open<TriggerView>();
      manager.OnGui(() =>
      {
        EmailTriggerView email = Field<EmailTriggerView>(view, "emailView");
        Field<TextBox>(email, "smtpServer").Text = "mail.example.test";
        typeof(EmailTriggerView).GetMethod("addNotification_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(email, new object[] { null, null });
        Field<TextBox>(email, "toAddress").Text = "admin@example.test";
      });
      var trigger = new EnterpriseDT.Net.FtpServer.Trigger.TriggerDataSet();
      trigger.ReadXml(new StringReader(manager.Apply().PlugIn.FindByPlugInID(SessionState.WellKnownIds.GetTriggerPlugInId()).Configuration));
      Assert.Equal("mail.example.test", trigger.EmailConfig[0].SmtpAddress);
      Assert.Equal("admin@example.test", trigger.EmailNotification.Rows.Cast<EnterpriseDT.Net.FtpServer.Trigger.TriggerDataSet.EmailNotificationRow>().Single().To);
    }

    [Fact]
    public void PasswordCipherReadsTheSetupWizardsEncodingAndItsOwn()
    {
      foreach (string password in new[] { "admin", "pässwörd with a long tail beyond the mask length" })
      {
        Assert.Equal(password, ba.PasswordCipher.Decode(PasswordDecryptor.Encode(password)));
        Assert.Equal(password, ba.PasswordCipher.Decode(ba.PasswordCipher.XorString(password)));
      }
      Assert.Throws<FormatException>(() => ba.PasswordCipher.Decode("not base64!"));
    }

    [Fact]
    public void APasswordSetOnTheUserScreenIsTheOneTheServerChecks()
    {
      ConfigDataSet config = new ClusterHost(TestSupport.CreateConfig(File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql"))), null).Load();
      config.Global[0].StorePasswords = true;
      config.SetAdminPassword("admin");
      ConfigDataSet.UserRow user = (ConfigDataSet.UserRow)config.User.Select("UserName = 'test'")[0];

      user.Password = "secret";
      Assert.True(SaltedMd5PasswordCreator.VerifyHash(user.PasswordHash, user.UserID.ToString(), "secret"));
      Assert.False(SaltedMd5PasswordCreator.VerifyHash(user.PasswordHash, user.UserID.ToString(), "Secret"));
      Assert.Equal("secret", user.Password);

      config.Global[0].StorePasswords = false;
      user.Password = "other";
      Assert.Null(user.Password);
      Assert.True(SaltedMd5PasswordCreator.VerifyHash(user.PasswordHash, user.UserID.ToString(), "other"));
    }
  }
}
