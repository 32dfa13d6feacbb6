using System.IO;
using System.Text.RegularExpressions;

namespace CompleteFtp.Setup
{
    /// <summary>
    /// A configuration script of the sql\config folder, which takes a database from one version
    /// to the next. Its file name gives both versions and a description:
    /// FROM_TO_description.sql, for example 0.0.0_0.1.0_schema.sql.
    /// </summary>
    internal class ScriptFile
    {
        private static readonly Regex NamePattern = new Regex(
            @"^(\d+\.\d+\.\d+)_(\d+\.\d+\.\d+)(_[^.]*)?\.sql$", RegexOptions.IgnoreCase);

        private readonly string path;
        private readonly DatabaseVersion fromVersion;
        private readonly DatabaseVersion toVersion;

        public ScriptFile(string path)
        {
            var match = NamePattern.Match(Path.GetFileName(path));
            if (!match.Success)
            {
                throw new IOException("Not a configuration script: " + path);
            }
            this.path = path;
            fromVersion = DatabaseVersion.Parse(match.Groups[1].Value);
            toVersion = DatabaseVersion.Parse(match.Groups[2].Value);
        }

        /// <summary>
        /// Is the file named as a configuration script
        /// </summary>
        public static bool IsScriptFile(string path)
        {
            return NamePattern.IsMatch(Path.GetFileName(path));
        }

        public string GetName()
        {
            return Path.GetFileName(path);
        }

        public string GetText()
        {
            return File.ReadAllText(path);
        }

        public DatabaseVersion GetFromVersion()
        {
            return fromVersion;
        }

        public DatabaseVersion GetToVersion()
        {
            return toVersion;
        }
    }
}
