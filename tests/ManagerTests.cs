using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Auth;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Properties;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The manager (P4, M1-M11) through its own classes: the connection preset from the command
  /// line and shown by the connect dialog, and the rules its screens rest on.
  /// </summary>
  public class ManagerTests
  {
    private static readonly Type Program = typeof(FtpServerConnect.ConnectForm).Assembly.GetType("App.Launcher.AsyncMessageService");

    private static T Field<T>(object form, string name)
    {
      return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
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

    [Fact]
    public void ArgumentsPresetTheConnectionThatTheConnectDialogShows()
    {
      string encoded = PasswordDecryptor.Encode("s3cret");
      Program.GetMethod("PresetConfiguration", BindingFlags.NonPublic | BindingFlags.Static)
        .Invoke(null, new object[] { new[] { "Manager.exe", "127.0.0.1", "20111", "admin", encoded } });
      SecureFTPConnection preset = Settings.Default.ConnectionSettings;
      Assert.Equal("127.0.0.1", preset.ServerAddress);
      Assert.Equal(20111, preset.ServerPort);
      Assert.True(Settings.Default.SaveAdminPassword);

      OnGuiThread(() =>
      {
        using (var form = new FtpServerConnect.ConnectForm())
        {
          Assert.Equal("127.0.0.1", Field<DevExpress.XtraEditors.TextEdit>(form, "serverAddress").EditValue);
          Assert.Equal(20111m, Field<DevExpress.XtraEditors.SpinEdit>(form, "serverPort").EditValue);
          Assert.Equal("admin", Field<DevExpress.XtraEditors.TextEdit>(form, "adminUsername").EditValue);
          Assert.Equal("s3cret", Field<DevExpress.XtraEditors.TextEdit>(form, "adminPassword").EditValue);
        }
      });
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
