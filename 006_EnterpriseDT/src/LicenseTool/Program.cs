/*
 * Command-line tool that opens an SQLite configuration database and clears, exports or imports the
 * activation key stored in its Server table. Main parses the options and checks that the file
 * exists. It refuses databases with more than one Server row. It decodes any stored key with one
 * of two embedded key strings, then runs the chosen action. The helper methods each run one SQL
 * statement on the open connection that Main passes to them. Exit code 0 covers success and help,
 * while missing -c, a cluster, a trial key, nothing to export, an invalid import or any caught
 * exception give 1.
 */
namespace LicenseTool
{
    using System;
    using System.Data;
    using System.IO;
    using System.Text;
    
    using EnterpriseDT.Util;
    
    using Devart.Data.SQLite; // http://www.devart.com/dotconnect/sqlite/
    
    
    class ActivationKeyTool
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // In the option string, a letter followed by a colon takes an argument, so -c, -e and
            // -i take a value and -d and -h do not. Getopt returns the option's character code, or
            // -1 when no options remain.
            GetOpt options = new GetOpt("LicenseUtil", args, 0, "c:de:i:h");
            int option;
            string configFile = null;
            string keyFile = null;
            // True selects import. It is cleared by -e, or later at the keyFile check when no file
            // was given, which turns the action into an export.
            bool importKey = true;
            bool invalidOption = false;
            bool showHelp = false;
            bool deleteKey = false;
            while ((option = options.Getopt()) != -1)
            {
                switch (option)
                {
                    // 99 is the code for 'c', the configuration database path.
                    case 99:
                        configFile = options.OptArg;
                        break;
                    case 100:
                        deleteKey = true;
                        break;
                    // 101 is 'e'. The key file becomes the export target, and importKey is cleared
                    // for the rest of the run. So "-e b -i a" exports to a, while "-i a -e b"
                    // exports to b.
                    case 101:
                        keyFile = options.OptArg;
                        importKey = false;
                        break;
                    case 104:
                        showHelp = true;
                        break;
                    // 105 is 'i'. It only sets the file, so import stays selected unless -e also
                    // appears.
                    case 105:
                        keyFile = options.OptArg;
                        break;
                    // Any other return value, including 'h' combined with bad input, marks the
                    // command line as invalid.
                    default:
                        invalidOption = true;
                        break;
                }
            }
            // Help and invalid options both print usage and exit with 0 before the database is
            // touched.
            if (
            showHelp | invalidOption)
            {
                PrintUsage();
                System.Environment.Exit(0);
            }
            if (configFile == null)
            {
                PrintUsage();
                System.Environment.Exit(1);
            }
            // With neither -i nor -e, a run that is not -d exports the key to standard output.
            if (keyFile == null)
            {
                importKey = false;
            }
            int exitCode = 0;
            // A missing configuration file prints an error, but exitCode stays 0.
            if (File.Exists(configFile))
            {
                using (
                IDbConnection connection = new SQLiteConnection("Data Source=" + configFile + ";BinaryGuid=False"))
                {
                    try
                    {
                        connection.Open();
                        // More than one Server row is treated as a cluster, and the tool only
                        // handles single-row configurations.
                        if (CountServers(connection) > 1)
                        {
                            System.Console.Out.WriteLine("This tool cannot be used for configurations that are part of a cluster");
                            System.Environment.Exit(1);
                        }
                        string activationKey = ReadActivationKey(connection);
                        // The stored key is decoded with the first embedded key string. If
                        // IsDecrypted reports failure, it is decoded again with the second. The
                        // trial check below runs before the mode branch, so a stored trial key
                        // blocks delete, export and import alike.
                        if (activationKey != null)
                        {
                            // Check existing license
                            ActivationKeys.ActivationKeyReader reader = new ActivationKeys.ActivationKeyReader("0011010001040097BEC4C3BF19A537AFFFA37FCB881A3AA6DF99F12A6068F87199463CBE7414BDA33E49266C485F613510AE63CF735295D9B2513AD29D3419FEF76D0BA7F97E97152218DA5A4050B780894F1BED760FE5327CC27A8A0EB55089D94FD8A9E3BA248FEBCB39218BBD5FCFD07425E4EF1B5DC169F1AFBDD831769C8E86D45F99B6E7", activationKey);
                            if (!reader.IsDecrypted())
                            {
                                reader = new ActivationKeys.ActivationKeyReader("0011010001040081FC3EFE8095FB65477D474EBF3B51C44D681E179104861ABD99A98947B8D1059681239E88E7BACB9A2F27F0CF1B179F18214674CCF734860303EA0904FA14CB6D0652EF1031BF25A8F2BBD59C0653E4CB7BD745B0AAFA5AC734CBAAC919263D9F5027C0206D184F6AEF5574A593DC0F0820C28B7F55FFEE76C3F47498311F17", activationKey);
                            }
                            if (reader.IsTrial())
                            {
                                System.Console.Out.WriteLine("This tool can only be used with production licenses");
                                System.Environment.Exit(1);
                            }
                            // From here on, activationKey holds the reader's text form rather than
                            // the raw column value, and that text is what gets exported.
                            activationKey = reader.ActivationKeyText();
                        }
                        // -d takes precedence over both import and export, whatever other options
                        // were given.
                        if (deleteKey)
                        {
                            ClearActivationKey(connection);
                            System.Console.Out.WriteLine("Activation key successfully cleared");
                        }
                        else if (!importKey)
                        {
                            if (activationKey == null)
                            {
                                System.Console.Out.WriteLine("No activation key to export");
                                System.Environment.Exit(1);
                            }
                            if (keyFile != null)
                            {
                                // Write to file
                                StreamWriter writer = new StreamWriter(keyFile);
                                // Splits the key into 60-character lines. For example, a
                                // 130-character key is written as lines of 60, 60 and 10. A key of
                                // exactly 60 characters stays on one line, because the loop needs
                                // more than 60.
                                while (activationKey.Length > 60)
                                {
                                    writer.WriteLine(activationKey.Substring(0, 60));
                                    activationKey = activationKey.Substring(60);
                                }
                                writer.WriteLine(activationKey);
                                writer.Close();
                                System.Console.Out.WriteLine("Activation key successfully exported");
                            }
                            else
                            {
                                // Write to stdout
                                while (activationKey.Length > 60)
                                {
                                    System.Console.WriteLine(activationKey.Substring(0, 60));
                                    activationKey = activationKey.Substring(60);
                                }
                                System.Console.WriteLine(activationKey);
                            }
                        }
                        else
                        {
                            // Trimming each line and joining them undoes the 60-character wrapping
                            // used by export, so an exported file can be imported as it is.
                            StreamReader fileReader = new StreamReader(keyFile);
                            StringBuilder builder = new StringBuilder();
                            string line = null;
                            while ((line = fileReader.ReadLine()) != null)
                            {
                                builder.Append(line.Trim());
                            }
                            activationKey = builder.ToString();
                            // An imported key is checked only with the second embedded key string.
                            // It must pass IsMachineValid before anything is written.
                            ActivationKeys.ActivationKeyReader reader = new ActivationKeys.ActivationKeyReader("0011010001040081FC3EFE8095FB65477D474EBF3B51C44D681E179104861ABD99A98947B8D1059681239E88E7BACB9A2F27F0CF1B179F18214674CCF734860303EA0904FA14CB6D0652EF1031BF25A8F2BBD59C0653E4CB7BD745B0AAFA5AC734CBAAC919263D9F5027C0206D184F6AEF5574A593DC0F0820C28B7F55FFEE76C3F47498311F17", activationKey);
                            if (!reader.IsMachineValid())
                            {
                                System.Console.Out.WriteLine("Invalid activation key - cannot import");
                                System.Environment.Exit(1);
                            }
                            // No WHERE clause, so every Server row is updated. The earlier
                            // CountServers check limits this to at most one row.
                            string sql = "Update [Server] SET [ActivationKey]=@ActivationKey";
                            using (IDbCommand command = connection.CreateCommand())
                            {
                                command.CommandText = sql;
                                IDbDataParameter parameter = command.CreateParameter();
                                parameter.ParameterName = "@ActivationKey";
                                parameter.Value = activationKey;
                                command.Parameters.Add(parameter);
                                command.ExecuteNonQuery();
                            }
                            System.Console.Out.WriteLine("Activation key successfully imported");
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any exception thrown inside the try, whether from SQL, file access or
                        // key decoding, is reported by its message and turns the exit code into 1.
                        exitCode = 1;
                        System.Console.Error.WriteLine("Error: {0}", ex.Message);
                    }
                }
            }
            else
            {
                System.Console.Error.WriteLine("Config file {0} does not exist", configFile);
            }
            System.Environment.Exit(exitCode);
        }
        
        /// <summary>
        /// Sets ActivationKey to NULL in every Server row. Afterwards ReadActivationKey returns
        /// null, and export reports that there is nothing to export.
        /// </summary>
        public static void ClearActivationKey(
        IDbConnection connection)
        {
            string sql = "UPDATE Server SET ActivationKey=NULL";
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
        
        /// <summary>
        /// Returns the number of Server rows. It returns 0 when the query yields no row or a NULL
        /// count.
        /// </summary>
        public static int CountServers(
        IDbConnection connection)
        {
            int count = 0;
            string sql = "SELECT COUNT(*) FROM Server";
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                IDataReader dataReader = command.ExecuteReader();
                if (
                dataReader.Read())
                {
                    if (!dataReader.IsDBNull(0))
                    {
                        count = dataReader.GetInt32(0);
                    }
                }
                dataReader.Close();
            }
            return count;
        }
        
        /// <summary>
        /// Returns the ActivationKey column of the first row the query yields. It returns null when
        /// the table is empty or the value is NULL, and the cast expects the column to hold text.
        /// </summary>
        public static string ReadActivationKey(
        IDbConnection connection)
        {
            string activationKey = null;
            string sql = "SELECT ActivationKey FROM Server";
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                IDataReader dataReader = command.ExecuteReader();
                if (dataReader.Read())
                {
                    if (!dataReader.IsDBNull(0))
                    {
                        activationKey = (string)dataReader[0];
                    }
                }
                dataReader.Close();
            }
            return activationKey;
        }
        
        /// <summary>
        /// Writes the option summary to standard output. The same text is shown for -h and for
        /// invalid or missing options.
        /// </summary>
        private static void PrintUsage()
        {
            string usage = "-c config.db [-d|-i infile|-e outfile] [-h]";
            System.Console.Out.WriteLine(usage);
            System.Console.Out.WriteLine("-c config.db   :  CompleteFTP configuration file");
            System.Console.Out.WriteLine("-d              :  delete the existing activation key");
            System.Console.Out.WriteLine("-i infile       :  file to import activation key from");
            System.Console.Out.WriteLine("-e outfile      :  file to dump activation key to");
            System.Console.Out.WriteLine("-h              :  show this help");
        }
    }
}
