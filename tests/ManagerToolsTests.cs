using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.Ftp.Forms;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Manager.View;
using EnterpriseDT.Net.FtpServer.Manager.View.Monitoring;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The manager's tool screens (logs, monitoring, admin access, licensing, debug), the file
  /// system screen's dialogs and the client library's Windows Forms controls in the manager that
  /// the "Manager" collection connects to its running server: each screen opened by a click on
  /// the main window's navigation bar, its
  /// dialogs answered as a user answers them.
  /// </summary>
  [Collection("Manager")]
  public class ManagerToolsTests : IDisposable
  {
    private readonly ManagerFixture manager;
    private readonly System.Windows.Forms.Timer closer;
    private readonly List<string> messages = new List<string>();
    private Action<Form> answer;

    public ManagerToolsTests(ManagerFixture manager)
    {
      this.manager = manager;
      // Answers the message boxes (noting their text) and hands the other dialogs to the test.
      closer = manager.OnGui(() => new System.Windows.Forms.Timer { Interval = 50 });
      closer.Tick += (s, e) =>
      {
        foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToArray())
        {
          var box = dialog as ErrorDialogs.MessageBoxForm;
          if (box != null)
          {
            messages.Add(box.Message + (box.Exception == null ? "" : " " + (box.Exception.InnerException ?? box.Exception)));
            box.DialogResult = DialogResult.OK;
          }
          else if (answer != null)
            answer(dialog);
        }
      };
      manager.OnGui(closer.Start);
    }

    public void Dispose()
    {
      manager.OnGui(closer.Dispose);
    }

    private static T Field<T>(object owner, string name)
    {
      return ManagerTests.Field<T>(owner, name);
    }

    /// <summary>
    /// Clicks the navigation bar's link with the caption and returns the screen it shows.
    /// </summary>
    private ViewBase Open(string caption)
    {
      return manager.OnGui(() =>
      {
        var navBar = Field<DevExpress.XtraNavBar.NavBarControl>(manager.Main, "mainNavBar");
        var item = navBar.Items.Cast<DevExpress.XtraNavBar.NavBarItem>().Single(i => i.Caption == caption && i.Tag != null);
        typeof(DevExpress.XtraNavBar.NavBarItem).GetMethod("RaiseLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { item.Links[0] });
        var view = (ViewBase)Field<Panel>(manager.Main, "viewContainer").Controls[0];
        Assert.True(view.GetType().FullName.EndsWith((string)item.Tag), caption + " not shown: " + string.Join("; ", messages));
        return view;
      });
    }

    /// <summary>
    /// Waits until the condition holds on the GUI thread (the client library hands its callbacks
    /// to it); fails after a generous bound.
    /// </summary>
    private void Until(Func<bool> condition, string what)
    {
      for (int i = 0; i < 400; i++)
      {
        if (manager.OnGui(condition))
          return;
        Thread.Sleep(50);
      }
      Assert.True(false, "not reached: " + what + " " + string.Join("; ", messages));
    }

    /// <summary>Clicks a link label of a screen as the user does.</summary>
    private void Click(object view, string link)
    {
      manager.OnGui(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
        .Invoke(Field<LinkLabel>(view, link), new object[] { new LinkLabelLinkClickedEventArgs(null) }));
    }

    private static List<T> Rows<T>(DataGridView grid)
    {
      return grid.Rows.Cast<DataGridViewRow>().Select(row => (T)row.DataBoundItem).ToList();
    }

    private static void SelectRows(DataGridView grid, Func<object, bool> match)
    {
      grid.ClearSelection();
      foreach (DataGridViewRow row in grid.Rows)
        row.Selected = match(row.DataBoundItem);
    }

    private SecureFTPConnection Login(string user, string password)
    {
      var ftp = new SecureFTPConnection { ServerAddress = "127.0.0.1", ServerPort = manager.Port, UserName = user, Password = password };
      ftp.Connect();
      return ftp;
    }

    [Fact]
    public void LogsScreenListsTheServersLogsShowsOneAndSetsTheLevel()
    {
      ViewBase view = Open("Logs");
      var level = Field<ComboBox>(view, "loggingLevel");
      Assert.Equal("Information", manager.OnGui(() => level.SelectedItem));
      var files = Field<FTPRemoteFileList>(view, "ftpRemoteFileList1");
      Until(() => files.FileItems.Any(f => f.FileName == "Diagnostics.log"), "log listed");
      // the audit log: the diagnostic log of every server run on the machine is large
      manager.OnGui(() => files.ChangeDirectory("Audit"));
      Until(() => files.FileItems.Any(f => f.FileName == "Audit.log"), "audit log listed");
      manager.OnGui(() => files.FileItems.First(f => f.FileName == "Audit.log").Selected = true);
      var text = Field<RichTextBox>(view, "logText");
      Until(() => text.Text.Contains("\tadmin\tLogIn"), "log shown");

      manager.OnGui(() => level.SelectedItem = "Debug");
      var server = ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow;
      Assert.Equal("Debug", server.LogLevel);
      Assert.Contains(messages, m => m.Contains("'Apply'"));
      manager.OnGui(() => server.RejectChanges());
    }

    [Fact]
    public void MonitoringScreenListsALiveSessionKillsItAndLiftsABan()
    {
      using (SecureFTPConnection session = Login("admin", "admin"))
      {
        ViewBase view = Open("Monitoring");
        var sessions = Field<DataGridView>(view, "connectionGrid");
        Assert.Contains(manager.OnGui(() => Rows<SessionInfo>(sessions)), s => s.SiteID == AdminServerFixture.DefaultSite);
        manager.OnGui(() => SelectRows(sessions, s => ((SessionInfo)s).SiteID == AdminServerFixture.DefaultSite));
        Click(view, "killLink");
        Assert.DoesNotContain(manager.OnGui(() => Rows<SessionInfo>(sessions)), s => s.SiteID == AdminServerFixture.DefaultSite);
        Assert.ThrowsAny<Exception>(() => session.GetFiles());

        // two failed logins ban the address on the Default Site (the fixture's setting)
        for (int i = 0; i < 2; i++)
          Assert.ThrowsAny<Exception>(() => Login("test", "wrong").Dispose());
        manager.OnGui(() => Field<TabControl>(view, "tabControl").SelectedIndex = 1);
        var bans = Field<DataGridView>(view, "banGrid");
        Assert.Contains(manager.OnGui(() => Rows<AutoBanRow>(bans)), ban => ban.IPAddress == "127.0.0.1");
        manager.OnGui(() => SelectRows(bans, ban => true));
        Click(view, "unbanLink");
        Assert.Empty(manager.OnGui(() => Rows<AutoBanRow>(bans)));
        manager.OnGui(() => Field<TabControl>(view, "tabControl").SelectedIndex = 0);
      }
      Login("admin", "admin").Dispose();
    }

    [Fact]
    public void AdminAccessScreenShowsThePortAndChangesTheAdminPassword()
    {
      string password = "n3w-secret";
      answer = dialog =>
      {
        var form = dialog as Ui.Dialogs.PasswordForm;
        if (form != null)
        {
          form.SetPassword(password);
          form.DialogResult = DialogResult.OK;
        }
        else if (dialog.GetType().Name == "MessageBoxForm") // "save the password on this computer?"
          dialog.DialogResult = DialogResult.No;
      };
      ViewBase view = Open("Admin Access");
      Assert.Equal((decimal)manager.AdminPort, manager.OnGui(() => Field<DevExpress.XtraEditors.SpinEdit>(view, "ftpPortEdit").EditValue));
      var apply = Field<DevExpress.XtraEditors.SimpleButton>(manager.Main, "saveConfig");
      foreach (string next in new[] { "n3w-secret", "admin" })
      {
        password = next;
        Click(view, "changeAdminPassword");
        Until(() => apply.Enabled, "change pending");
        manager.Apply();
        using (var ftp = new SecureFTPConnection { ServerAddress = "127.0.0.1", ServerPort = manager.AdminPort, UserName = "admin", Password = next })
          ftp.Connect();
      }
    }

    [Fact]
    public void AnEmailAddressTypedOnTheAdminAccessScreenIsTheAdministrators()
    {
      var admin = manager.OnGui(() => ServerHost.AdminServerLink.GetInstance().GetConfigData().User.Rows.Cast<ConfigDataSet.UserRow>().Single(u => u.UserName == "admin"));
      Func<string> state = () => manager.OnGui(() => admin.RowState + " " + admin.ModifiedTime.Ticks);
      string before = state();
      ViewBase view = Open("Admin Access");
      // opening the screen changes nothing; the address counts once its box is left
      Assert.Equal(before, state());
      manager.OnGui(() =>
      {
        var email = Field<DevExpress.XtraEditors.TextEdit>(view, "textEdit3");
        email.Focus();
        email.Text = "admin@example.test";
        Field<DevExpress.XtraEditors.TextEdit>(view, "textEdit2").Focus();
      });
      var apply = Field<DevExpress.XtraEditors.SimpleButton>(manager.Main, "saveConfig");
      Until(() => apply.Enabled, "change pending");
      Assert.Equal("admin@example.test", manager.Apply().User.Rows.Cast<ConfigDataSet.UserRow>().Single(u => u.UserName == "admin").Email);
    }

    [Fact]
    public void ANameTypedOnTheAdminAccessScreenRenamesTheAdministratorWhenItsBoxIsLeft()
    {
      ViewBase view = Open("Admin Access");
      var name = Field<DevExpress.XtraEditors.TextEdit>(view, "administratorEdit");
      var apply = Field<DevExpress.XtraEditors.SimpleButton>(manager.Main, "saveConfig");
      var admin = manager.OnGui(() => ServerHost.AdminServerLink.GetInstance().GetConfigData().User.Rows.Cast<ConfigDataSet.UserRow>().Single(u => u.UserName == "admin"));
      // renamed, then named back for the other tests; typed letter by letter ("tester" passes
      // through the test user's name), the row keeps its name until the box is left
      foreach (string next in new[] { "tester", "admin" })
      {
        string before = manager.OnGui(() => admin.UserName);
        manager.OnGui(() =>
        {
          name.Focus();
          name.Text = "";
          foreach (char letter in next)
            name.Text += letter;
        });
        Assert.Equal(before, manager.OnGui(() => admin.UserName));
        manager.OnGui(() => Field<DevExpress.XtraEditors.TextEdit>(view, "textEdit3").Focus());
        Until(() => apply.Enabled, "change pending");
        Assert.Equal(next, manager.Apply().User.Rows.Cast<ConfigDataSet.UserRow>().Single(u => u.UserID == admin.UserID).UserName);
        using (var ftp = new SecureFTPConnection { ServerAddress = "127.0.0.1", ServerPort = manager.AdminPort, UserName = next, Password = "admin" })
          ftp.Connect();
      }
    }

    [Fact]
    public void FoldersAddedAndDeletedOnTheFileSystemScreenLeaveTheOthersInTheTree()
    {
      answer = dialog => dialog.DialogResult = DialogResult.Yes; // "Are you sure you want to delete ...?"
      ViewBase view = Open("File System");
      var tree = Field<DevExpress.XtraTreeList.TreeList>(view, "fileTree");
      Func<string[]> roots = () => manager.OnGui(() => tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
      string[] before = roots();
      for (int i = 0; i < 2; i++)
      {
        Click(view, "newRootFolder");
        manager.OnGui(() => Field<ContextMenuStrip>(view, "contextMenuStrip1").Items.Cast<ToolStripItem>().Single(item => item.Text == "Virtual folder").PerformClick());
      }
      string[] added = roots();
      Assert.Equal(before.Length + 2, added.Length);
      // the newer root folder, then the other one: the remaining folders stay, one of them focused
      for (int i = 1; i <= 2; i++)
      {
        Click(view, "deleteFolder");
        Assert.Equal(added.Take(added.Length - i), roots());
        Assert.NotNull(manager.OnGui(() => tree.FocusedNode));
      }
    }

    [Fact]
    public void LicensingScreenShowsTheMachineIdAndRefusesAnInvalidKey()
    {
      string machineId = null;
      answer = dialog =>
      {
        var activation = dialog as App.Forms.Activation.ManualActivationForm;
        if (activation == null)
          return;
        machineId = activation.MachineID;
        Field<TextBox>(activation, "keyText").Text = "0123-4567-89AB-CDEF";
        activation.DialogResult = DialogResult.OK;
      };
      ViewBase view = Open("Licensing");
      Assert.Equal("(none)", manager.OnGui(() => Field<TextBox>(view, "licenseOwner").Text));
      Click(view, "activateManually");
      Assert.False(string.IsNullOrEmpty(machineId));
      Assert.Contains(messages, m => m.StartsWith("Corrupt license"));
      Assert.True(ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.IsActivationKeyNull());
    }

    [Fact]
    public void DebugScreensListPlugInsAndStopAndStartTheSites()
    {
      ViewBase view = Open("Plug-Ins");
      Assert.Contains(manager.OnGui(() => Rows<System.Data.DataRowView>(Field<DataGridView>(view, "gridControl1"))), row => (string)row["Name"] == "Admin API");

      view = Open("Server Control Panel");
      var status = Field<Label>(view, "status");
      Func<string, Button> button = text => Field<FlowLayoutPanel>(view, "buttons").Controls.OfType<Button>().Single(b => b.Text == text);
      Assert.Equal("Sites running", manager.OnGui(() => status.Text));
      manager.OnGui(button("Stop all").PerformClick);
      Assert.Equal("Sites stopped", manager.OnGui(() => status.Text));
      Assert.ThrowsAny<Exception>(() => Login("admin", "admin").Dispose());
      manager.OnGui(button("Start all").PerformClick);
      Assert.Equal("Sites running", manager.OnGui(() => status.Text));
      Login("admin", "admin").Dispose();
    }


    [Fact]
    public void ClientControlsListTransferAndSynchronizeAgainstTheServer()
    {
      string local = Path.Combine(Path.GetTempPath(), "edt-client-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(local);
      File.WriteAllText(Path.Combine(local, "local.txt"), "from the client");
      string home = manager.Root; // admin's home folder, /Home
      File.WriteAllText(Path.Combine(home, "remote.txt"), "from the server");
      var ftp = new SecureFTPConnection { ServerAddress = "127.0.0.1", ServerPort = manager.Port, UserName = "admin", Password = "admin", LocalDirectory = local };
      // the controls on a window of the manager's GUI thread, each on the one connection
      var window = manager.OnGui(() => new Form());
      var remoteList = manager.OnGui(() => new FTPRemoteFileList());
      var localList = manager.OnGui(() => new FTPLocalFileList());
      var commands = manager.OnGui(() => new FTPCommandView());
      var log = manager.OnGui(() => new FTPLogView());
      var status = manager.OnGui(() => new FTPStatusBar());
      var sync = manager.OnGui(() => new FTPSynchronizeView());
      manager.OnGui(window.Show);
      foreach (FTPControl control in new FTPControl[] { remoteList, localList, commands, log, status, sync })
      {
        manager.OnGui(() =>
        {
          control.Connection = ftp;
          window.Controls.Add(control);
        });
      }
      // as an application's worker connects: the controls hear of it on the GUI thread
      ftp.Connect();
      manager.OnGui(() => remoteList.ChangeDirectory("/Home"));
      Until(() => remoteList.FileItems.Any(f => f.FileName == "remote.txt"), "remote list");
      Until(() => status.StatusLabel.Text == "127.0.0.1:" + manager.Port + " /Home", "status bar");
      Until(() => localList.FileItems.Any(f => f.FileName == "local.txt"), "local list");
      Assert.Contains(manager.OnGui(() => commands.Messages.Cast<string>().ToList()), m => m.Contains("USER admin"));
      Assert.NotEmpty(manager.OnGui(() => log.Messages.Cast<string>().ToList()));

      // both files differ: the upload sends the client's
      manager.OnGui(sync.RefreshList);
      Func<ListViewItem, bool> ours = item => item.Text == "local.txt" || item.Text == "remote.txt";
      Until(() => sync.Items.Cast<ListViewItem>().Count(ours) == 2, "synchronize view lists both files");
      bool synchronized = false;
      manager.OnGui(() =>
      {
        sync.Synchronized += (sender, e) => synchronized = true;
        sync.Direction = TransferDirection.UPLOAD;
        foreach (ListViewItem item in sync.Items)
          item.Checked = ours(item);
        sync.Synchronize();
      });
      // the server creates the file before its bytes arrive: wait for the whole upload
      string uploaded = Path.Combine(home, "local.txt");
      Until(() => { try { return File.ReadAllText(uploaded) == "from the client"; } catch (IOException) { return false; } }, "uploaded");
      // as a user waits for the lists to settle before closing: a task queued last runs after
      // those the upload's events queued (a task failing on the closed connection holds it while
      // its error event waits for the GUI thread, which the window's disposal would block)
      Until(() => synchronized, "synchronized");
      ftp.EndGetFileInfos(ftp.BeginGetFileInfos(null, null));
      ftp.Close();
      manager.OnGui(window.Dispose);
      Directory.Delete(local, true);
    }

    [Fact]
    public void SynchronizeViewLeavesOutNamesThatMatchAnyExcludedPattern()
    {
      string local = Path.Combine(Path.GetTempPath(), "edt-exclude-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(local);
      foreach (string name in new[] { "keep.txt", "build.log", "cache.tmp" })
        File.WriteAllText(Path.Combine(local, name), name);
      var ftp = new SecureFTPConnection { ServerAddress = "127.0.0.1", ServerPort = manager.Port, UserName = "admin", Password = "admin", LocalDirectory = local };
      var window = manager.OnGui(() => new Form());
      var sync = manager.OnGui(() => new FTPSynchronizeView { ExcludeFilesInFilter = true, FileNameFilter = "*.log;*.tmp" });
      manager.OnGui(() =>
      {
        sync.Connection = ftp;
        window.Controls.Add(sync);
        window.Show();
      });
      ftp.Connect();
      manager.OnGui(sync.RefreshList);
      Until(() => sync.Items.Cast<ListViewItem>().Any(item => item.Text == "keep.txt"), "synchronize view lists keep.txt");
      Assert.DoesNotContain(manager.OnGui(() => sync.Items.Cast<ListViewItem>().Select(item => item.Text).ToList()),
        name => name == "build.log" || name == "cache.tmp");
      ftp.Close();
      manager.OnGui(window.Dispose);
      Directory.Delete(local, true);
    }
  }
}
