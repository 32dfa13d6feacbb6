using System;
using System.IO;
using EnterpriseDT.Net.FtpServer.Config;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The configuration store (ClusterHost) on the shipped schema and starting configuration.
  /// </summary>
  public class ConfigStoreTests
  {
    private static string ShippedConfig()
    {
      return TestSupport.CreateConfig(File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")));
    }

    [Fact]
    public void ChangedAddedAndDeletedRowsAreWrittenBackAndReadAgain()
    {
      string path = ShippedConfig();
      var store = new ClusterHost(path, null);
      ConfigDataSet ds = store.Load();
      ConfigDataSet.SiteRow site = ds.Site.FindBySiteID(new Guid("a3b2c1d0-0000-4000-8000-000000000011"));
      site.WelcomeMessage = "Changed";
      ds.Language.AddLanguageRow("de", "Deutsch");
      ds.ListingFormat.FindByListingFormatID("FILENAME").Delete();
      store.Save(true);
      Assert.False(ds.HasChanges());

      ConfigDataSet again = new ClusterHost(path, null).Load();
      Assert.Equal("Changed", again.Site.FindBySiteID(site.SiteID).WelcomeMessage);
      Assert.Equal("Deutsch", again.Language.FindByLanguageID("de").Name);
      Assert.Null(again.ListingFormat.FindByListingFormatID("FILENAME"));
      // The runtime row names the server this process runs as.
      Assert.Equal(new Guid("a3b2c1d0-0000-4000-8000-000000000001"), again.ServerID);
    }

    [Fact]
    public void AConfigurationThatBreaksTheDataSetsConstraintsIsRefused()
    {
      string path = TestSupport.CreateConfig(File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")) +
        "UPDATE [Site] SET [ListingFormatID] = 'NONE';");
      var e = Assert.Throws<ConfigException>(() => new ClusterHost(path, null).Load());
      Assert.Contains("NONE", e.Message);
    }

    [Fact]
    public void AMissingConfigurationIsCreatedFromTheSchemaOnlyWhenOneIsGiven()
    {
      string path = Path.Combine(Path.GetTempPath(), "edt-tests-" + Guid.NewGuid().ToString("N") + ".db");
      Assert.Throws<ConfigException>(() => new ClusterHost(path, null));
      new ClusterHost(path, Path.Combine(TestSupport.RepoRoot, "config", "schema.sql"));
      Assert.True(File.Exists(path));
    }

    [Fact]
    public void TheCreateScriptOfTheShippedConfigurationBuildsTheSameRowsInAnEmptyDatabase()
    {
      string path = ShippedConfig();
      ConfigDataSet ds = new ClusterHost(path, null).Load();
      ds.User[0].QuotaStorage = 1L << 40; // a bigint value
      string script = Path.Combine(Path.GetDirectoryName(path), "create.sql");
      // As the manager's debug screen (CreateScriptView) writes it.
      ds.GenerateCreateScript(script, false, false);
      using (var connection = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(Path.GetDirectoryName(path), "empty.db")))
      {
        connection.Open();
        using (var command = connection.CreateCommand())
        {
          // The script writes binary values as SQL Server's 0x literals; SQLite's are X'...'.
          command.CommandText = System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(script), "(?<=[(,])0x([0-9A-F]*)", "X'$1'");
          command.ExecuteNonQuery();
          command.CommandText = "SELECT COUNT(*) FROM [Node]";
          Assert.Equal((long)ds.Node.Count, (long)command.ExecuteScalar());
          command.CommandText = "SELECT [Name] FROM [Site] WHERE [SiteID] = 'a3b2c1d0-0000-4000-8000-000000000011'";
          Assert.Equal(ds.Site.FindBySiteID(new Guid("a3b2c1d0-0000-4000-8000-000000000011")).Name, command.ExecuteScalar());
          command.CommandText = "SELECT [QuotaStorage] FROM [User] WHERE [QuotaStorage] IS NOT NULL";
          Assert.Equal(1L << 40, command.ExecuteScalar());
        }
      }
    }
  }
}
