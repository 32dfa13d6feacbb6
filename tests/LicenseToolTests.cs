using System;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

namespace Tests
{
  public class LicenseToolTests
  {
    private const string ServerRow =
      "INSERT INTO [Server] (ServerID, Name, CreatedTime, ModifiedTime, LogLevel) VALUES " +
      "('{0}', 'server', '2026-01-01 00:00:00', '2026-01-01 00:00:00', 'INFO');";

    private static string OneServer(string key)
    {
      string sql = string.Format(ServerRow, Guid.NewGuid());
      if (key != null)
        sql += "UPDATE [Server] SET ActivationKey='" + key + "';";
      return TestSupport.CreateConfig(sql);
    }

    private static object StoredKey(string config)
    {
      using (var connection = new SqliteConnection("Data Source=" + config))
      {
        connection.Open();
        using (var command = connection.CreateCommand())
        {
          command.CommandText = "SELECT ActivationKey FROM [Server]";
          return command.ExecuteScalar();
        }
      }
    }

    [Fact]
    public void ExportsDeletesAndRefusesAsTheStoredKeyDecides()
    {
      string output;
      string config = OneServer(null);
      Assert.Equal(1, TestSupport.Run("LicenseTool.exe", "-c \"" + config + "\"", out output));
      Assert.Contains("No activation key to export", output);

      // A key file that does not decrypt for this machine is refused and nothing is stored.
      string keyFile = Path.Combine(Path.GetDirectoryName(config), "key.txt");
      File.WriteAllText(keyFile, "0123456789ABCDEF\n0123\n");
      Assert.Equal(1, TestSupport.Run("LicenseTool.exe", "-c \"" + config + "\" -i \"" + keyFile + "\"", out output));
      Assert.Contains("Invalid activation key - cannot import", output);
      Assert.Equal(DBNull.Value, StoredKey(config));

      Assert.Equal(0, TestSupport.Run("LicenseTool.exe", "-c \"" + config + "\" -d", out output));
      Assert.Contains("Activation key successfully cleared", output);
    }

    [Fact]
    public void AStoredKeyThatIsNotAProductionKeyBlocksEveryMode()
    {
      string config = OneServer("0123456789ABCDEF");
      string output;
      foreach (string mode in new[] { "", " -d", " -e out.txt" })
      {
        Assert.Equal(1, TestSupport.Run("LicenseTool.exe", "-c \"" + config + "\"" + mode, out output));
        Assert.Contains("This tool can only be used with production licenses", output);
      }
      Assert.Equal("0123456789ABCDEF", StoredKey(config));
    }

    [Fact]
    public void RefusesAClusterConfiguration()
    {
      string config = TestSupport.CreateConfig(string.Format(ServerRow, Guid.NewGuid()) + string.Format(ServerRow, Guid.NewGuid()));
      string output;
      Assert.Equal(1, TestSupport.Run("LicenseTool.exe", "-c \"" + config + "\" -d", out output));
      Assert.Contains("cannot be used for configurations that are part of a cluster", output);
    }

    [Fact]
    public void HelpAndBadOptionsPrintTheUsageAndAMissingConfigIsReported()
    {
      string output;
      Assert.Equal(0, TestSupport.Run("LicenseTool.exe", "-h", out output));
      Assert.Contains("-c config.db [-d|-i infile|-e outfile] [-h]", output);
      Assert.Equal(0, TestSupport.Run("LicenseTool.exe", "-x", out output));
      Assert.Contains("Unknown option 'x'.", output);
      Assert.Equal(1, TestSupport.Run("LicenseTool.exe", "-d", out output));
      Assert.Contains("-c config.db", output);
      Assert.Equal(0, TestSupport.Run("LicenseTool.exe", "-c missing.db", out output));
      Assert.Contains("Config file missing.db does not exist", output);
    }
  }
}
