using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CompleteFtp.Setup;
using EnterpriseDT.Net.FtpServer.Auth;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using Mono.Data.Sqlite;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The setup wizard's configuration step (what its OK button runs, without its screens): the
  /// database it creates from the scripts in sql\config and the values it takes from the form.
  /// </summary>
  public class SetupWizardTests
  {
    private static T Field<T>(SetupWizardForm form, string name)
    {
      return (T)typeof(SetupWizardForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    /// <summary>
    /// Shows the wizard for the database, fills in the password and the admin port, and runs its
    /// configuration step once the form is up.
    /// </summary>
    private static void RunWizard(string database, string password, int port, Action<SetupWizardForm> choose = null)
    {
      TestSupport.EnsureDisplay();
      Exception error = null;
      var thread = new Thread(() =>
      {
        try
        {
          var form = new SetupWizardForm();
          form.SetDatabasePath(database);
          form.Shown += (s, e) =>
          {
            try
            {
              Field<TextBox>(form, "password").Text = password;
              Field<NumericUpDown>(form, "port").Value = port;
              if (choose != null)
                choose(form);
              typeof(SetupWizardForm).GetMethod("BuildDatabase", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
            }
            catch (Exception ex)
            {
              error = ex;
            }
            form.Close();
          };
          Application.Run(form);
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
        throw new Exception("wizard failed", error);
    }

    private static object Scalar(SqliteConnection connection, string sql)
    {
      using (var command = connection.CreateCommand())
      {
        command.CommandText = sql;
        return command.ExecuteScalar();
      }
    }

    /// <summary>
    /// The number of rows of each table that the scripts fill
    /// </summary>
    private static string Rows(string database)
    {
      using (var connection = new SqliteConnection("Data Source=" + database))
      {
        connection.Open();
        return Scalar(connection, "SELECT (SELECT COUNT(*) FROM User) || ',' || (SELECT COUNT(*) FROM Site) || ',' || " +
          "(SELECT COUNT(*) FROM Node) || ',' || (SELECT COUNT(*) FROM SiteUser) || ',' || (SELECT COUNT(*) FROM LanguageMessage) || ',' || " +
          "(SELECT Major || '.' || Middle || '.' || Minor FROM Version)").ToString();
      }
    }

    private static string NewFolder()
    {
      string dir = Path.Combine(Path.GetTempPath(), "edt-tests-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      return dir;
    }

    [Fact]
    public void NewConfigurationHasTheAdminPasswordPortEditionKeysAndCertificatesAndTheAdminLogsInToTheServer()
    {
      string dir = NewFolder();
      string database = Path.Combine(dir, "config.db");
      int port = ServerTests.FreePort();
      RunWizard(database, "first-secret", port, form => Field<CheckBox>(form, "dwuSFTP").Checked = false);

      string secret = SecretProvider.Instance.GetPassword();
      string shipped = File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql"));
      using (var connection = new SqliteConnection("Data Source=" + database))
      {
        connection.Open();
        Assert.Equal("1.0.0.2", Scalar(connection, "SELECT Major || '.' || Middle || '.' || Minor || '.' || Edition FROM Version"));
        Assert.Equal((long)port, Scalar(connection, "SELECT PortFTP FROM Site WHERE System=1 AND FTPEnabled=1"));
        Assert.Equal(DBNull.Value, Scalar(connection, "SELECT ActivationKey FROM Server"));
        Assert.True(SaltedMd5PasswordCreator.VerifyHash((string)Scalar(connection, "SELECT PasswordHash FROM User WHERE System=1"),
          Scalar(connection, "SELECT UserID FROM User WHERE System=1").ToString(), "first-secret"));
        Assert.Equal("1,1,0", Scalar(connection, "SELECT u.FTPEnabled || ',' || u.FTPSEnabled || ',' || u.SFTPEnabled FROM Site s JOIN User u ON u.UserID=s.DefaultWindowsUserID"));
        Assert.Equal(Path.Combine(dir, "Users"), Scalar(connection, "SELECT Configuration FROM Node WHERE Name='Home'"));
        Assert.True(Directory.Exists(Path.Combine(dir, "Users")));

        using (var command = connection.CreateCommand())
        {
          command.CommandText = "SELECT SSLCertificate, SSHKeyPairRSA, SSHKeyPairDSA FROM Site";
          using (var reader = command.ExecuteReader())
          {
            int sites = 0;
            for (; reader.Read(); sites++)
            {
              var certificate = (X509Certificate2)Endpoints.RemoteEndpoint.LoadX509FromPKCS12((byte[])reader[0], secret, false).AsX509Certificate();
              Assert.True(certificate.HasPrivateKey);
              Assert.Contains("CN=localhost", certificate.Subject);
              Assert.DoesNotContain(BitConverter.ToString((byte[])reader[0], 1000, 32).Replace("-", ""), shipped);
              Assert.IsType<RSAKeyPair>(new KeyPairLoader().GetKeyPair((byte[])reader[1], secret));
              Assert.DoesNotContain(Encoding.ASCII.GetString((byte[])reader[1]).Split('\n')[4], shipped);
              Assert.IsType<DSAKeyPair>(new KeyPairLoader().GetKeyPair((byte[])reader[2], secret));
            }
            Assert.Equal(2, sites);
          }
        }
        using (var command = connection.CreateCommand())
        {
          command.CommandText = "UPDATE Site SET PortFTP=@ftp, PortSFTP=@sftp, PortHTTP=@http, PortHTTPS=@https, PortFTPSImplicit=@ftps WHERE System=0;" +
            "UPDATE Site SET PortSFTP=@adminSftp WHERE System=1";
          foreach (string name in new[] { "@ftp", "@sftp", "@http", "@https", "@ftps", "@adminSftp" })
            command.Parameters.AddWithValue(name, ServerTests.FreePort());
          command.ExecuteNonQuery();
        }
      }
      ServerTests.RunConsole(database, port, () =>
      {
        using (var ftp = new FtpTestClient(port))
          Assert.Equal(230, ftp.Login("admin", "first-secret"));
        using (var ftp = new FtpTestClient(port))
          Assert.Equal(530, ftp.Login("admin", "admin"));
      });
    }

    [Fact]
    public void KeptConfigurationIsBackedUpAndGetsTheNewPasswordWithoutRerunningTheScripts()
    {
      string database = TestSupport.CreateConfig(File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")));
      string before = Rows(database);
      RunWizard(database, "second-secret", ServerTests.FreePort());

      Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(database), "config_backup_1.db")));
      Assert.Equal(before, Rows(database));
      using (var connection = new SqliteConnection("Data Source=" + database))
      {
        connection.Open();
        Assert.True(SaltedMd5PasswordCreator.VerifyHash((string)Scalar(connection, "SELECT PasswordHash FROM User WHERE System=1"),
          Scalar(connection, "SELECT UserID FROM User WHERE System=1").ToString(), "second-secret"));
      }
    }
  }
}
