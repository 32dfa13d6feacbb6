using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Manager;
using EnterpriseDT.Net.FtpServer.Manager.View;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The manager's tool screens (M7-M11) and the client library's Windows Forms controls (C12)
  /// against the running server: the manager connected to its admin site as the connect dialog
  /// connects it, each screen opened by a click on the main window's navigation bar.
  /// </summary>
  public class ManagerToolsTests : IClassFixture<AdminServerFixture>
  {
    private AdminServerFixture server;

    public ManagerToolsTests(AdminServerFixture server)
    {
      this.server = server;
    }

    private static T Field<T>(object owner, string name)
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
  }
}
