using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Manager;
using EnterpriseDT.Net.FtpServer.Manager.View;
using EnterpriseDT.Net.FtpServer.Manager.View.Monitoring;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The manager's tool screens (M7-M11) and the client library's Windows Forms controls (C12)
  /// against the running server: the manager connected to its admin site as the connect dialog
  /// connects it, each screen opened by a click on the main window's navigation bar.
  /// </summary>
  public partial class ManagerToolsTests : IClassFixture<AdminServerFixture>
  {
    private AdminServerFixture server;

    public ManagerToolsTests(AdminServerFixture server)
    {
      this.server = server;
    }

    internal static T Field<T>(object owner, string name)
    {
      return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>
    /// Pumps the GUI thread's messages until the condition holds (the client library hands its
    /// callbacks to the GUI thread); fails after a generous bound.
    /// </summary>
    internal static void PumpUntil(Func<bool> condition, string what)
    {
      for (int i = 0; i < 1200 && !condition(); i++)
      {
        Application.DoEvents();
        System.Threading.Thread.Sleep(25);
      }
      Assert.True(condition(), "not reached: " + what);
    }

    /// <summary>
    /// Connects the manager to the admin site and loads the configuration as the connect dialog
    /// does, opens the main window, clicks the navigation bar's link with the caption and hands
    /// the screen it shows to the check. The messages of the dialogs the screens open are
    /// collected in <paramref name="messages"/> and the dialogs answered with their first button.
    /// </summary>
    private void WithScreen(string caption, Action<MainForm, ViewBase, List<string>> check)
    {
      WithScreen(caption, null, check);
    }

    /// <summary>
    /// As above; <paramref name="answer"/> answers the screen's other dialogs.
    /// </summary>
    internal void WithScreen(string caption, Action<Form> answer, Action<MainForm, ViewBase, List<string>> check)
    {
      ManagerTests.OnGuiThread(() =>
      {
        var link = ServerHost.AdminServerLink.GetInstance();
        link.GetConnection().ServerAddress = "127.0.0.1";
        link.GetConnection().ServerPort = server.AdminPort;
        link.GetConnection().UserName = "admin";
        link.GetConnection().Password = "admin";
        link.GetConnection().Connect();
        link.InitializeConfig();
        var messages = new List<string>();
        var closer = new Timer { Interval = 50 };
        var form = new MainForm();
        // the program's main window, as Main keeps it
        FieldInfo mainForm = typeof(FtpServerConnect.ConnectForm).Assembly.GetType("App.Launcher.AsyncMessageService").GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Static);
        mainForm.SetValue(null, form);
        try
        {
          closer.Tick += (s, e) =>
          {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToArray())
            {
              if (dialog.Modal && dialog is ErrorDialogs.MessageBoxForm)
              {
                messages.Add(((ErrorDialogs.MessageBoxForm)dialog).Message);
                dialog.DialogResult = DialogResult.OK;
              }
              else if (dialog.Modal && answer != null && dialog.Visible)
                answer(dialog);
            }
          };
          closer.Start();
          form.Show();
          var navBar = Field<DevExpress.XtraNavBar.NavBarControl>(form, "mainNavBar");
          DevExpress.XtraNavBar.NavBarItem item = navBar.Items.Cast<DevExpress.XtraNavBar.NavBarItem>().Single(i => i.Caption == caption);
          typeof(DevExpress.XtraNavBar.NavBarItem).GetMethod("RaiseLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { item.Links[0] });
          var container = Field<Control>(form, "viewContainer");
          Assert.True(container.Controls.Count == 1, caption + " not shown: " + string.Join("; ", messages));
          check(form, (ViewBase)container.Controls[0], messages);
        }
        finally
        {
          closer.Dispose();
          mainForm.SetValue(null, null);
          form.Dispose();
          // the next test (and the connect dialog's) starts from the saved settings again
          link.GetConnection().Close();
          typeof(ServerHost.AdminServerLink).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
      });
    }

    [Fact]
    public void LogsScreenListsTheServersLogsShowsOneAndSetsTheLevel()
    {
      WithScreen("Logs", (form, view, messages) =>
      {
        var level = Field<ComboBox>(view, "loggingLevel");
        Assert.Equal("Information", level.SelectedItem);
        var files = Field<EnterpriseDT.Net.Ftp.Forms.FTPRemoteFileList>(view, "ftpRemoteFileList1");
        PumpUntil(() => files.FileItems.Any(f => f.FileName == "Diagnostics.log"), "log listed");
        // the audit log: the diagnostic log of every server run on the machine is large
        files.ChangeDirectory("Audit");
        PumpUntil(() => files.FileItems.Any(f => f.FileName == "Audit.log"), "audit log listed");
        files.FileItems.First(f => f.FileName == "Audit.log").Selected = true;
        var text = Field<RichTextBox>(view, "logText");
        PumpUntil(() => text.Text.Contains("\tadmin\tLogIn"), "log shown: " + string.Join("; ", messages));

        level.SelectedItem = "Debug";
        Assert.Equal("Debug", ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.LogLevel);
      });
    }

    /// <summary>Clicks a link label of a screen as the user does.</summary>
    internal static void Click(object view, string link)
    {
      typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
        .Invoke(Field<LinkLabel>(view, link), new object[] { new LinkLabelLinkClickedEventArgs(null) });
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

    private SecureFTPConnection Login(string password)
    {
      var ftp = new SecureFTPConnection { ServerAddress = "127.0.0.1", ServerPort = server.Port, UserName = "test", Password = password };
      ftp.Connect();
      return ftp;
    }

    [Fact]
    public void MonitoringScreenListsALiveSessionKillsItAndLiftsABan()
    {
      using (SecureFTPConnection session = Login("test"))
      {
        WithScreen("Monitoring", (form, view, messages) =>
        {
          var sessions = Field<DataGridView>(view, "connectionGrid");
          Assert.Contains(Rows<SessionInfo>(sessions), s => s.UserName == "test");
          SelectRows(sessions, s => ((SessionInfo)s).UserName == "test");
          Click(view, "killLink");
          Assert.DoesNotContain(Rows<SessionInfo>(sessions), s => s.UserName == "test");
          Assert.ThrowsAny<Exception>(() => session.GetFiles());

          // two failed logins ban the address on the Default Site (the fixture's setting)
          for (int i = 0; i < 2; i++)
            Assert.ThrowsAny<Exception>(() => Login("wrong").Dispose());
          Field<TabControl>(view, "tabControl").SelectedIndex = 1;
          var bans = Field<DataGridView>(view, "banGrid");
          Assert.Contains(Rows<AutoBanRow>(bans), ban => ban.IPAddress == "127.0.0.1");
          SelectRows(bans, ban => true);
          Click(view, "unbanLink");
          Assert.Empty(Rows<AutoBanRow>(bans));
        });
      }
      Login("test").Dispose();
    }

    [Fact]
    public void LicensingScreenShowsTheMachineIdAndRefusesAnInvalidKey()
    {
      string machineId = null;
      WithScreen("Licensing", dialog =>
      {
        var activation = dialog as App.Forms.Activation.ManualActivationForm;
        if (activation == null)
          return;
        machineId = activation.MachineID;
        Field<TextBox>(activation, "keyText").Text = "0123-4567-89AB-CDEF";
        activation.DialogResult = DialogResult.OK;
      }, (form, view, messages) =>
      {
        Assert.Equal("(none)", Field<TextBox>(view, "licenseOwner").Text);
        Click(view, "activateManually");
        Assert.False(string.IsNullOrEmpty(machineId));
        Assert.Contains(messages, m => m.StartsWith("Corrupt license"));
        Assert.True(ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.IsActivationKeyNull());
      });
    }
  }

  /// <summary>
  /// The admin access screen (M9) on a server of its own, whose admin password it changes.
  /// </summary>
  public class ManagerAdminAccessTests : IClassFixture<AdminServerFixture>
  {
    private AdminServerFixture server;

    public ManagerAdminAccessTests(AdminServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void AdminAccessScreenShowsThePortAndChangesTheAdminPassword()
    {
      new ManagerToolsTests(server).WithScreen("Admin Access", dialog =>
      {
        var password = dialog as Ui.Dialogs.PasswordForm;
        if (password != null)
        {
          password.SetPassword("n3w-secret");
          password.DialogResult = DialogResult.OK;
        }
        else if (dialog.GetType().Name == "MessageBoxForm")
          dialog.DialogResult = DialogResult.No;
      }, (form, view, messages) =>
      {
        Assert.Equal((decimal)server.AdminPort, ManagerToolsTests.Field<DevExpress.XtraEditors.SpinEdit>(view, "ftpPortEdit").EditValue);
        ManagerToolsTests.Click(view, "changeAdminPassword");
        var apply = ManagerToolsTests.Field<Button>(form, "saveConfig");
        Assert.True(apply.Enabled);
        apply.PerformClick();
        ManagerToolsTests.PumpUntil(() => !apply.Enabled, "changes applied: " + string.Join("; ", messages));
      });
      using (var ftp = new SecureFTPConnection { ServerAddress = "127.0.0.1", ServerPort = server.AdminPort, UserName = "admin", Password = "n3w-secret" })
        ftp.Connect();
    }
  }
}
