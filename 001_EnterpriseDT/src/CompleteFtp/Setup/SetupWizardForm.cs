using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Security.Principal;
using log4net;
using System.Data.SqlServerCe;
using System.Web.Security;
using System.Net;
using EnterpriseDT.Util.License;
using System.Security.AccessControl;
using MessageBoxes;
using Security.FileAccess;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;

namespace CompleteFtp.Setup
{
    /// <summary>
    /// Main form
    /// </summary>
    class SetupWizardForm : Form
    {

        /// <summary>
        /// A query can be prefixed with this string in order to ignore any
        /// errors that occur with its execution. When this is found, it is
        /// stripped from the query before being executed.
        /// </summary>
        private const string IGNORE_ERRORS = "<IGNORE_ERRORS>";
        private const string USER_DIR_NAME = "Users";

        private string userRootPath;

        // Logging
        private static readonly ILog log = LogManager.GetLogger("MainForm");

        // Database file
        private string databasePath;

        private string installPath;
        private string currentQuery;
        private string applicationDirectory;
        private char passwordChar;
        private int resultCode;
        private bool hasProductionLicense;
        private Edition licensedEdition = Edition.Professional;
        private List<TabPage> hiddenTabs = new List<TabPage>();
        private Dictionary<string, string> queryVariables = new Dictionary<string, string>();
        private IContainer components;
        private BackgroundWorker backgroundWorker1;
        private Button ok;
        private Button cancel;
        private Button next;
        private Button previous;
        private Label title;
        private TabPage tabDatabase;
        private TabPage tabSummary;
        private Label label8;
        private RichTextBox statusPanel;
        private ProgressBar progressBar1;
        private TabPage tabAdmin;
        private GroupBox groupBox1;
        private CheckBox showCharacters;
        private TextBox password;
        private TextBox passwordAgain;
        private Label label2;
        private Label label3;
        private NumericUpDown port;
        private Label label1;
        private TabPage tabEdition;
        private LinkLabel editionLink;
        private RadioButton professional;
        private Label label4;
        private RadioButton standard;
        private TabControl wizard;
        private bool isUpgrade;
        private RadioButton deleteDatabase;
        private RadioButton keepDatabase;
        private Label label5;
        private TabPage tabDwu;
        private CheckBox dwuSCP;
        private CheckBox dwuSFTP;
        private CheckBox dwuFTPS;
        private CheckBox dwuFTP;
        private CheckBox dwuEnabled;
        private Label label7;
        private Label label6;


        public SetupWizardForm()
        {
            InitializeComponent();
        }

        public void SetDatabasePath(string path)
        {
            // The designer's mask character is saved so it can be restored when "Show characters"
            // is unchecked.
            passwordChar = password.PasswordChar;

            // This is the directory of the assembly that calls this method, and it locates the
            // sql\config scripts and the temporary database.
            applicationDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().Location);

            databasePath = path;
            installPath = applicationDirectory;

            // user root
            var dir = Path.GetDirectoryName(path);
            userRootPath = Path.Combine(dir, USER_DIR_NAME);

            if (!Directory.Exists(userRootPath))
            {
                log.Debug("Creating user directory " + userRootPath);
                try
                {
                    Directory.CreateDirectory(userRootPath);
                }
                catch (Exception e)
                {
                    string msg = "Failed to create user home directory " + userRootPath;
                    log.Error(msg, e);
                    throw new ApplicationException(msg);
                }
            }
            else
            {
                log.Debug("User directory exists " + userRootPath);
            }
            // Scripts refer to this value as @{UserRootPath}.
            queryVariables["UserRootPath"] = userRootPath;

            if (File.Exists(path))
            {
                using (var con = new SqlCeConnection(GetConnectionString()))
                {
                    try
                    {
                        con.Open();
                        // A missing row or NULL value makes the cast throw. The error is logged
                        // and the designer's default port is kept.
                        port.Value = (Int32)QueryScalar(con, "Site", "PortFTP",
                            "[System]=1");
                    }
                    catch (Exception e)
                    {
                        log.Error(e);
                    }
                }
            }
            else
            {
                // Permissions are changed only when no database exists, that is, on a first
                // install.
                SetUserDirectoryPermissions();
            }
        }

        /// <summary>
        /// For a newly created user root directory, disable inheritance,
        /// remove inherited permissions and grant access to the built-in
        /// Users group.
        /// </summary>
        private void SetUserDirectoryPermissions()
        {
            try
            {
                log.Debug("Existing permissions for " + userRootPath);
                FileAccessHelper.LogAccessRules(userRootPath, log);

                // disable inheritance and remove inherited permissions
                FileAccessHelper.SetInheritanceProtection(userRootPath, true);
                // Inheritance is turned off first so that only the rules granted here remain on
                // the directory.
                FileAccessHelper.GrantAccess(userRootPath,
                    new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid,
                    null), FileSystemRights.Modify, AccessControlType.Allow, true);

                log.Debug("New permissions for " + userRootPath);
                FileAccessHelper.LogAccessRules(userRootPath, log);
            }
            catch (Exception e)
            {
                log.Error("Failed to set permissions for " + userRootPath, e);
            }
        }

        /// <summary>
        /// Produce the file name to which the existing database 
        /// should be temporarily moved before generating 
        /// the new database. This is a file <code>config.sdf</code>
        /// in the installation path.
        /// </summary>
        private string GetTemporaryDatabasePath()
        {
            return Path.Combine(installPath, "config.sdf");
        }

        private string GetConnectionString()
        {
            return "Data Source='" + databasePath + "';";
        }

        public int GetResultCode()
        {
            return resultCode;
        }

        private Edition GetSelectedEdition()
        {
            // Any state other than Professional being checked counts as Standard.
            if (!professional.Checked)
            {
                return Edition.Standard;
            }
            return Edition.Professional;
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            title.BringToFront();

            // skip database tab if there is no existing database
            if (!File.Exists(databasePath))
            {
                log.Debug("Skip database tab as no database file found (" 
                    + databasePath + ")");
                // hiddenTabs only marks tabs for the navigation methods to skip; the pages stay in
                // wizard.TabPages.
                HideTab(tabDatabase);
            }
            else
            {
                // save for later, when upgrading, to potentially set the
                // defaults on selection screen
                isUpgrade = true;

                // always skip users tab when not first install
                HideTab(tabDwu);
            }

            // skip edition tab if there is an existing license
            if (ProductInfo.Config.TryGetLicensedEdition(databasePath, ref licensedEdition))
            {
                // With a license already present, the edition tab is skipped and licensedEdition
                // comes from the database.
                hasProductionLicense = true;
                log.Debug("Production license: edition already selected");
                HideTab(tabEdition);
            }

            // default edition selection
            if (isUpgrade)
            {
                // This runs after TryGetLicensedEdition so that the preselection reflects the
                // licensed edition.
                if (licensedEdition == Edition.Professional)
                {
                    professional.Checked = true;
                }
                else if (licensedEdition == Edition.Standard)
                {
                    standard.Checked = true;
                }
            }

            // select first tab
            SelectFirstTab();

            // Buttons are computed only after the tabs are hidden, because first and last indexes
            // skip hidden tabs.
            UpdateButtons();
        }

        private void OnWizardSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void OnPreviousClick(object sender, EventArgs e)
        {
            SelectPreviousTab();
        }

        private void OnNextClick(object sender, EventArgs e)
        {
            if (ValidateCurrentTab())
            {
                if (wizard.SelectedTab == tabDatabase)
                {
                    if (deleteDatabase.Checked)
                    {
                        // Deleting drops the license and activation key, so the edition tab
                        // returns and selection restarts at Professional.
                        ShowTab(tabDwu);
                        ShowTab(tabEdition);
                        professional.Checked = true;
                    }
                    else
                    {
                        // Keeping the database skips the users tab, and GetSettingsScripts then
                        // writes no default-user settings.
                        HideTab(tabDwu);
                    }
                }
                // move to the next tab that isn't hidden
                SelectNextTab();
                if (wizard.SelectedTab == tabDwu)
                {
                    // Update the dwu panel
                    UpdateDwuPanel();
                }
                else if (wizard.SelectedTab == tabSummary)
                {
                    // update summary tab contents
                    var sb = new StringBuilder();
                    sb.AppendFormat("Version:\r\n  {0}\r\n", GetSelectedEdition());
                    sb.AppendFormat("Admin Port:\r\n  {0}\r\n", port.Value);
                    statusPanel.Text = sb.ToString();
                }
            }
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            progressBar1.Value = 0;
            progressBar1.Visible = true;
            // Every input and navigation button is disabled while the worker runs. That stops the
            // user from changing values the worker reads or closing the form mid-build.
            password.Enabled = passwordAgain.Enabled = ok.Enabled =
                showCharacters.Enabled = port.Enabled = cancel.Enabled =
                previous.Enabled = next.Enabled = false;
            label8.Text = "Details";
            statusPanel.Text = "";
            backgroundWorker1.RunWorkerAsync();
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            // Cancel is disabled once work starts, so this code only occurs before the database is
            // touched.
            resultCode = 1;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OnShowCharactersCheckedChanged(object sender, EventArgs e)
        {
            if (showCharacters.Checked)
            {
                // (char)0 turns masking off and shows the text.
                password.PasswordChar = 
                    passwordAgain.PasswordChar = (char)0;
                // Mirroring the text keeps the match check in ValidateCurrentTab passing while the
                // second box is disabled.
                passwordAgain.Text = password.Text;
                passwordAgain.Enabled = false;
            }
            else
            {
                password.PasswordChar = passwordAgain.PasswordChar
                    = passwordChar;
                passwordAgain.Enabled = true;
            }
        }

        private void OnPasswordTextChanged(object sender, EventArgs e)
        {
            if (showCharacters.Checked)
            {
                passwordAgain.Text = password.Text;
            }
        }

        private void OnEditionLinkClicked(object sender, 
            LinkLabelLinkClickedEventArgs e)
        {
            // see if an internet connection is available
            if (IsInternetAvailable())
            {
                // display feature comparison web page
                new EnterpriseDT.Net.FtpServer.Bootstrapper.EditionsForm().ShowDialog(this);
            }
            else
            {
                // show a message box
                MessageDialog.ShowMessage(this,
                    "Internet connection not available.  Please read the" +
                    " following URL:\nhttp://enterprisedt.com/products/" +
                    "completeftp/editions.php?compare",
                    "Cannot show feature comparison",
                    MessageBoxIcon.Error);
            }
        }

        private void OnDwuEnabledCheckedChanged(object sender, EventArgs e)
        {
            UpdateDwuPanel();
        }

        private void OnDoWork(object sender, 
            DoWorkEventArgs e)
        {
            try
            {
                BuildDatabase();
                PreconfigureManager();
                ReportStatus("Complete", 100);
            }
            catch
            {
                ReportStatus("Error", 100);
                // Rethrowing puts the exception in RunWorkerCompleted's e.Error, and
                // PreconfigureManager runs only if BuildDatabase completed.
                throw;
            }
        }

        private void OnProgressChanged(object sender, 
            ProgressChangedEventArgs e)
        {
            progressBar1.Value = e.ProgressPercentage;
        }

        private void OnRunWorkerCompleted(object sender, 
            RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                progressBar1.Value = progressBar1.Maximum;
                resultCode = 0;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                // e.Error is set only by an exception thrown inside OnDoWork.
                log.Error("Creation failed", e.Error);

                // display error in message box
                MessageDialog msgbox = new MessageDialog();
                msgbox.SetTitle("Configuration File Creation Error");
                msgbox.SetMessage("An error occurred during the creation of the" +
                    " configuration file.\n\nPress 'Details' for more" +
                    " information");
                // currentQuery still holds the failing statement here because it is cleared only
                // after all statements succeed.
                msgbox.SetDetails(String.Format("{0}: {1}\n{2}\n\n{3}",
                    e.Error.GetType().FullName, e.Error.Message,
                    e.Error.StackTrace, this.currentQuery));
                msgbox.SetIcon(MessageBoxIcon.Error);
                msgbox.Display(this);

                progressBar1.Value = 0;
                ok.Enabled = true;
                // Result codes: 0 success, 1 cancelled, 2 failed. The form closes in every case.
                resultCode = 2;
                DialogResult = DialogResult.Abort;
                Close();
            }
        }

        /// <summary>
        /// Copy the existing database to a numbered backup file
        /// </summary>
        private void BackupDatabase()
        {
            var ext = Path.GetExtension(databasePath);
            var root = databasePath.Substring(0, 
                databasePath.Length - ext.Length);

            // copy the existing database to a backup location (don't move, as
            // the SSE driver may continue to use the file handle for a while)
            string newFilename = null;
            int num = 1;
            while (true)
            {
                // This takes the first unused number. With config_backup_1.sdf already present,
                // C:\Data\config.sdf is copied to C:\Data\config_backup_2.sdf.
                newFilename = root + "_backup_" + num + ext;
                if (!File.Exists(newFilename))
                {
                    break;
                }
                ++num;
            }
            // File.Copy does not overwrite, and the loop above guarantees the name is free at the
            // time it was checked.
            File.Copy(databasePath, newFilename);
            log.Debug("Old file backed up to " + newFilename);
        }

        /// <summary>
        /// Move newly created database to original file name
        /// </summary>
        private void RestoreTemporaryDatabase()
        {
            var ext = Path.GetExtension(databasePath);
            var root = databasePath.Substring(0, 
                databasePath.Length - ext.Length);

            if (File.Exists(databasePath))
            {
                // root is the database path without its extension. For C:\Data\config.sdf this
                // copies to C:\Data\config_old_.sdf, and File.Copy throws if that file already
                // exists.
                File.Copy(GetTemporaryDatabasePath(), root + "_old_" + ext);
            }
            else
            {
                File.Copy(GetTemporaryDatabasePath(), databasePath);
            }

            // The temporary file is deleted only after the copy succeeds. If the copy throws, it
            // stays for the next run.
            File.Delete(GetTemporaryDatabasePath());
            log.Debug("Old file " + GetTemporaryDatabasePath() + " moved.");
        }

        private void CreateDatabase()
        {
            // clear state
            currentQuery = null;

            log.Debug("Creating database engine: " + databasePath);
            var engine = new SqlCeEngine(GetConnectionString());
            log.Debug("Creating database");
            engine.CreateDatabase();
        }

        private void BuildDatabase()
        {
            log.Debug("Creating connection");
            using (var con = new SqlCeConnection(GetConnectionString()))
            {
                var ddl = new List<ScriptStatement>();

                // a database left in the temporary location is moved back
                if (File.Exists(GetTemporaryDatabasePath()))
                {
                    // A database left at the temporary path is put back before the existing file
                    // is inspected, so the checks below see it.
                    RestoreTemporaryDatabase();
                }

                // remember the user's choices
                bool newInstall = deleteDatabase.Checked;
                bool databaseExists = File.Exists(databasePath);

                if (databaseExists)
                {
                    // backup existing database
                    ReportStatus("Backing up existing configuration", 2);
                    // The backup is taken before a possible delete, so a new install still leaves
                    // a copy of the old configuration.
                    BackupDatabase();

                    // if choice made to remove the database, delete it
                    if (newInstall)
                    {
                        ReportStatus("Deleting old configuration", 2);
                        File.Delete(databasePath);
                    }
                }

                // always create if new install choice made
                if (newInstall || !databaseExists)
                {
                    ReportStatus("Creating new configuration", 3);
                    // CreateDatabase needs the file to be absent, which the delete above ensures
                    // for a new install.
                    CreateDatabase();
                }

                log.Debug("Opening database connection");
                // The connection is opened only after the file has been created or restored,
                // because it refers to databasePath.
                con.Open();

                // version of existing config
                var currentVersion = ReadVersion(con);
                log.Info("Current config version: " + currentVersion);
                log.Info("Upgrading to version: " + 
                    ProductInfo.Config.CurrentVersion);
                ReportStatus("Upgrading configuration", 4);

                // generate DDL to built database up to this version, plus
                // any data items
                ddl.AddRange(GetUpgradeScripts(currentVersion));
                // Settings come after the upgrade scripts because they update tables and columns
                // those scripts create.
                ddl.AddRange(GetSettingsScripts());
                // The version is written last so that if any earlier statement throws, the stored
                // version keeps its old value. A later run then includes the same scripts again.
                ddl.Add(GetVersionScript());

                // remove any queries consisting of carriage return
                // (causes weirdness)
                var blanksRemoved = new List<ScriptStatement>();
                // Splitting a script on ';' leaves a piece holding only line breaks after the
                // final semicolon. Those pieces are dropped here, and the kept ones are trimmed.
                // For example, "A;\r\nB;\r\n" yields "A" and "B".
                foreach (var s in ddl)
                {
                    // trim off any pre-pended line breaks (causes weirdness)
                    if (s.GetQuery().Replace("\r", "").Replace("\n", "")
                        .Trim().Length > 0)
                    {
                        blanksRemoved.Add(new ScriptStatement(s.GetSource(),
                            s.GetQuery().Trim()));
                    }
                }
                ddl = blanksRemoved;

                using (var com = con.CreateCommand())
                {
                    try
                    {
                        // run DDL
                        int i = 0;
                        for (int j = 0; j < ddl.Count; ++j)
                        {
                            var sql = ddl[j];
                            var replaced = ReplaceVariables(sql.GetQuery());
                            // A statement that starts with SELECT after variable replacement takes
                            // the following statement as its second part. The pair runs as a
                            // two-part query: the second statement runs once for every row the
                            // first returns. A SELECT that is the last statement runs on its own
                            // as a plain query. A pair counts as one step for progress.
                            if (replaced.ToUpper().StartsWith("SELECT") 
                                && j + 1 < ddl.Count)
                            {
                                // draw next script as well and run our
                                // special two part query
                                var nextSql = ddl[++j];
                                var nextReplaced = ReplaceVariables(
                                    nextSql.GetQuery());

                                log.DebugFormat(
                                       "Running two part query:\n{0}: {1}\n{2}: {3}",
                                       sql.GetSource(), replaced,
                                       nextSql.GetSource(), nextReplaced);
                                RunTwoPartQuery(con, replaced, nextReplaced);
                            }
                            else
                            {

                                log.DebugFormat(
                                    "Running query:\n{0}: {1}",
                                    sql.GetSource(), replaced);

                                // store the current query text in case
                                // it throws an error and needs to go in
                                // the dialog
                                currentQuery = replaced;
                                com.CommandText = replaced;

                                // The marker is checked after variable replacement and removed
                                // wherever it appears in the text. This check is only made on this
                                // path, not inside two-part queries.
                                var ignoreErrors = com.CommandText.Contains(
                                    IGNORE_ERRORS);
                                if (ignoreErrors)
                                {
                                    com.CommandText = 
                                        com.CommandText.Replace(
                                        IGNORE_ERRORS, "").Trim();
                                }
                                try
                                {
                                    var n = com.ExecuteNonQuery();

                                    log.DebugFormat("Updated {0} rows",
                                        n);
                                }
                                catch (Exception e)
                                {
                                    // An ignored error is logged at debug level, and the loop
                                    // moves on to the next statement on the same command.
                                    if (!ignoreErrors)
                                    {
                                        throw;
                                    }
                                    else
                                    {
                                        log.DebugFormat(
                                            "Error ignored: {0}: {1}" ,
                                            e.GetType().FullName, e.Message);
                                    }
                                }
                            }
                            // Progress maps statements onto 10–90%. With 40 statements, the 20th
                            // reports 20*80/40+10 = 50. ddl always holds at least the version
                            // statement, so the division never sees zero. Because a two-part pair
                            // advances i only once, the last report can fall below 90.
                            ++i;
                            
                            // 10-90% progress
                            backgroundWorker1.ReportProgress(
                                i * 80 / ddl.Count + 10);
                        }

                        // clear as succeeded without error
                        currentQuery = null;
                    }
                    finally
                    {
                        if (com != null)
                        {
                            com.Dispose();
                        }
                    }

                    // apply any activation key supplied with the installation
                    ApplyActivationKey(con);

                    // generate SSL certificates for each site
                    ReportStatus("Generating Server certificate", 92);
                    GenerateCertificates(con);

                    // generate private keys for SSH for each site
                    ReportStatus("Generating SSH server RSA key", 94);
                    GenerateRsaKeys(con);
                    ReportStatus("Generating SSH server DSA key", 96);
                    GenerateDsaKeys(con);

                    ReportStatus("Database complete", 98);
                }
            }
        }


        private void ReportStatus(string msg, int progress)
        {
            log.Debug(msg);
            // This is called from the worker thread. BeginInvoke moves the text update onto the UI
            // thread, and ReportProgress raises ProgressChanged there too.
            BeginInvoke(new MethodInvoker(delegate
            {
                statusPanel.AppendText(msg + "\r\n");
            }));
            // The progress bar keeps its default Maximum of 100, so values outside 0–100 would
            // make OnProgressChanged throw.
            backgroundWorker1.ReportProgress(progress);
        }

        private string ReplaceVariables(string sql)
        {
            // replace each @{name} variable with its value
            foreach (var key in queryVariables.Keys)
            {
                var wrapped = "@{" + key + "}";
                sql = sql.Replace(wrapped, queryVariables[key]);
            }

            return sql;
        }

        /// <summary>
        /// Find all results for the first query. For each row in the result,
        /// build a new query given the second query and the values of the
        /// columns in the first query
        /// </summary>
        private void RunTwoPartQuery(IDbConnection con, string firstQuery, 
            string secondQuery)
        {
            // run first query
            using (var c = con.CreateCommand())
            {
                c.CommandText = firstQuery;
                var dr = c.ExecuteReader();
                while (dr.Read())
                {
                    // run second query
                    using (var c2 = con.CreateCommand())
                    {
                        c2.CommandText = secondQuery;

                        var sb = new StringBuilder("Query params: ");
                        for (int i = 0; i < dr.FieldCount; ++i)
                        {
                            var p = c2.CreateParameter();
                            // Each parameter is named after its column, so the second query refers
                            // to a value by that column's name. A second query that names a column
                            // the first did not return is left unbound.
                            p.ParameterName = dr.GetName(i);
                            p.DbType = ToDbType(dr.GetFieldType(i));
                            // DBNull.Value stands in for NULL columns, and its ToString() gives an
                            // empty string in the logged parameter list.
                            if (dr.IsDBNull(i))
                            {
                                p.Value = DBNull.Value;
                            }
                            else
                            {
                                p.Value = dr.GetValue(i);
                            }
                            c2.Parameters.Add(p);
                            sb.Append(p.ParameterName)
                                .Append("=").Append(p.Value.ToString());
                            if (i + 1 < dr.FieldCount)
                            {
                                sb.Append(',');
                            }
                        }

                        // log query params
                        log.Debug(sb.ToString());

                        // store the current query text in case
                        // it throws an error and needs to go in
                        // the dialog
                        currentQuery = c2.CommandText;
                        c2.ExecuteNonQuery();
                    }
                }
                dr.Close();
            }
        }

        private DbType ToDbType(Type type)
        {
            try
            {
                // This matches the CLR type name against DbType member names: Int32 gives
                // DbType.Int32, Guid gives DbType.Guid and String gives DbType.String. A name with
                // no DbType member, such as Byte[], makes Enum.Parse throw and falls back to
                // DbType.Object.
                return (DbType)Enum.Parse(typeof(DbType), type.Name);
            }
            catch
            {
                return DbType.Object;
            }
        }

        /// <summary>
        /// If no activation key is set and a key file has been dropped into
        /// the installation directory, read it and update the database with
        /// the key
        /// </summary>
        private void ApplyActivationKey(IDbConnection con)
        {
            // keyMissing becomes true if any Server row has a NULL key, and the UPDATE below then
            // sets the key on every row.
            var select = "SELECT ActivationKey FROM Server WHERE (ActivationKey IS NULL)";
            bool keyMissing = false;

            using (var com = con.CreateCommand())
            {
                com.CommandText = select;
                var dr = com.ExecuteReader();
                while (dr.Read())
                {
                    keyMissing = true;
                }
                dr.Close();
            }

            var dir = Path.GetDirectoryName(
                System.Reflection.Assembly.GetEntryAssembly().Location);
            var keyFile = Path.Combine(dir, "checkdisk.txt");
            // The key file is looked up next to the entry assembly, not next to this form's
            // assembly. An existing key is never replaced.
            if (keyMissing && File.Exists(keyFile))
            {
                // Surrounding whitespace and line breaks in the file are removed before the key is
                // stored.
                var key = File.ReadAllText(keyFile).Trim();
                using (var com = con.CreateCommand())
                {
                    com.CommandText = "UPDATE [Server] SET [ActivationKey]=@ActivationKey";
                    var p = com.CreateParameter();
                    p.ParameterName = "@ActivationKey";
                    p.Value = key;
                    com.Parameters.Add(p);
                    com.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Generate a self-signed SSL certificate for each site that
        /// doesn't have one
        /// </summary>
        private void GenerateCertificates(IDbConnection con)
        {
            var select = "SELECT SiteID FROM Site WHERE (SSLCertificate IS NULL)";

            var update = "UPDATE Site SET SSLCertificate=@Blob WHERE SiteID=@Id";

            using (var com = con.CreateCommand())
            {
                com.CommandText = select;
                var dr = com.ExecuteReader();
                while (dr.Read())
                {
                    // Only sites whose column is NULL are selected, so running setup again keeps
                    // existing certificates and keys.
                    var siteID = (Guid)dr[0];
                    var cert = Certificates.CertificateFactory.CreateCertificate(
                        "localhost", "Company", "Department", "Street", "Locality",
                        "State", "AU", DateTime.Now.AddDays(-2),
                        DateTime.Now.AddYears(5), 1024);
                    var blob = cert.Export(X509ContentType.Pfx, 
                        SecretProvider.Instance.GetPassword());
                    // Each update runs on its own command while this reader is still open on the
                    // same connection.
                    UpdateBlob(con, siteID, blob, update);
                    log.Debug("Generated certificate for site " 
                        + siteID.ToString());
                }
                dr.Close();
            }
        }

        private void GenerateRsaKeys(IDbConnection con)
        {
            var select = "SELECT SiteID FROM Site WHERE (SSHKeyPairRSA IS NULL)";

            var update = "UPDATE Site SET SSHKeyPairRSA=@Blob WHERE SiteID=@Id";

            using (var com = con.CreateCommand())
            {
                com.CommandText = select;
                var dr = com.ExecuteReader();
                while (dr.Read())
                {
                    var siteID = (System.Guid)dr[0];
                    var host = RsaKeyGenerator.Generate(
                        RsaKeyGenerator.DefaultKeySize, 
                        new CryptoRandom());
                    var pemKey = new KeyPairExporter(host);
                    var ms = new MemoryStream();
                    pemKey.Write(ms, "", 
                        SecretProvider.Instance.GetPassword());
                    UpdateBlob(con, siteID, ms.ToArray(), update);
                    log.Debug("Generated RSA keys for site " 
                        + siteID.ToString());
                }
                dr.Close();
            }
        }

        private void GenerateDsaKeys(IDbConnection con)
        {
            var select = "SELECT SiteID FROM Site WHERE (SSHKeyPairDSA IS NULL)";

            var update = "UPDATE Site SET SSHKeyPairDSA=@Blob WHERE SiteID=@Id";

            using (var com = con.CreateCommand())
            {
                com.CommandText = select;
                var dr = com.ExecuteReader();
                while (dr.Read())
                {
                    var siteID = (System.Guid)dr[0];
                    var host = DsaKeyGenerator.Generate(1024, 
                        new CryptoRandom());
                    var pemKey = new KeyPairExporter(host);
                    var ms = new MemoryStream();
                    pemKey.Write(ms, "", 
                        SecretProvider.Instance.GetPassword());
                    UpdateBlob(con, siteID, ms.ToArray(), update);
                    log.Debug("Generated DSA keys for site " 
                        + siteID.ToString());
                }
                dr.Close();
            }
        }

        private void UpdateBlob(IDbConnection con, Guid siteID, byte[] blob,
            string sql)
        {
            using (var com = con.CreateCommand())
            {
                com.CommandText = sql;
                var p = new SqlCeParameter("@Blob", SqlDbType.Image, 
                    blob.Length);
                p.Value = blob;
                com.Parameters.Add(p);
                p = new SqlCeParameter("@Id", SqlDbType.UniqueIdentifier);
                p.Value = siteID;
                com.Parameters.Add(p);
                com.ExecuteNonQuery();
            }
        }


        private List<ScriptStatement> GetSettingsScripts()
        {
            // admin account password and port
            var list = new List<ScriptStatement>();
            // The hash is built from the untrimmed password.
            var hash = FormsAuthentication.HashPasswordForStoringInConfigFile(
                password.Text, "MD5");
            list.Add(new ScriptStatement(null,
                String.Format(
                "UPDATE [User] SET [PasswordHash]='{0}' WHERE [System]=1", 
                hash)));
            list.Add(new ScriptStatement(null,
                String.Format(
                "UPDATE [Site] SET [PortFTP]={0} WHERE [System]=1", 
                Decimal.ToInt32(port.Value))));
            // version/edition
            if (!IsTabHidden(tabEdition))
            {
                // The edition is written only when its tab was shown; otherwise the licensed
                // edition in the database stays.
                list.Add(new ScriptStatement(null,
                    String.Format("UPDATE [Version] SET [Edition]={0}", 
                    (int)GetSelectedEdition())));
            }
            // users
            if (!IsTabHidden(tabDwu))
            {
                // default site setting: enabled
                list.Add(new ScriptStatement(null,
                    String.Format(
                    "UPDATE [Site] SET [DefaultWindowsUserEnabled]={0}", 
                    dwuEnabled.Checked ? 1 : 0)));

                // This SELECT must come directly before the UPDATE below. BuildDatabase pairs
                // them, and @DefaultWindowsUserID is bound from this column for each returned row.
                // Any statement placed between them would become the second part instead.
                list.Add(new ScriptStatement(null,
                    "SELECT [DefaultWindowsUserID] FROM [Site] WHERE [System]=0"));

                // defaults for user accounts created on-the-fly
                list.Add(new ScriptStatement(null,
                    String.Format(
                    "UPDATE [User] SET [FTPEnabled]={0}, [FTPSEnabled]={1}, " +
                    "[SFTPEnabled]={2}, [SCPEnabled]={3} WHERE [UserID]=@DefaultWindowsUserID",
                    dwuFTP.Checked ? 1 : 0, dwuFTPS.Checked ? 1 : 0,
                    dwuSFTP.Checked ? 1 : 0, dwuSCP.Checked ? 1 : 0)));
            }
            return list;
        }

        private List<ScriptStatement> GetUpgradeScripts(
            DatabaseVersion currentVersion)
        {
            // add any new stuff not found in initial DDL
            var list = new List<ScriptStatement>();
            foreach (var script in GetScriptFiles())
            {
                // A script is included when its start version is at or above the current version.
                // With current 3.0.0 and scripts 2.0.0→3.0.0, 3.0.0→4.0.0 and 4.0.0→5.0.0, the
                // first is skipped and the other two run in order. A freshly created database has
                // no Version table, so ReadVersion gives 0.0.0 and every script runs.
                if (currentVersion <= script.GetFromVersion())
                {
                    log.Debug("Including " + script.GetName());
                    var sb = new StringBuilder();
                    var unbroken = script.GetText();
                    // suprfluous line breaks appear to cause problems,
                    // so we need to remove them here
                    foreach (var line in unbroken.Split('\n'))
                    {
                        // Only whole-line comments starting with "--" are removed; a comment after
                        // code on the same line is kept. Each kept line still ends with the '\r'
                        // left by splitting on '\n'.
                        if (line.Trim() != "" && !line.Trim().StartsWith("--"))
                        {
                            sb.AppendLine(line);
                        }
                    }
                    // Every ';' ends a statement, including one inside a string literal, so
                    // scripts may use ';' only as a separator.
                    var text = sb.ToString();
                    // split on ";" to allow multiple commands
                    foreach (var query in text.Split(';'))
                    {
                        list.Add(new ScriptStatement(script.GetName(), query));
                    }
                }
                else
                {
                    log.Debug("Skipping " + script.GetName());
                }

            }
            return list;
        }

        private ScriptStatement GetVersionScript()
        {
            // must be the last instruction
            var query = String.Format(
                "UPDATE Version SET Major={0}, Middle={1}, Minor={2}",
                ProductInfo.Config.CurrentVersion.GetMajor(),
                ProductInfo.Config.CurrentVersion.GetMiddle(),
                ProductInfo.Config.CurrentVersion.GetMinor());
            return new ScriptStatement(null, query);
        }

        /// <summary>
        /// Launch external manager provided as application argument, in
        /// a preconfiguration mode
        /// </summary>
        private void PreconfigureManager()
        {
            try
            {
                // check if there is an external manager specified
                var arr = Environment.GetCommandLineArgs();
                if (arr != null && arr.Length > 1)
                {
                    // arr[0] is the program itself, so the first real argument is the manager's
                    // path.
                    var manager = arr[1];
                    if (!File.Exists(manager))
                    {
                        log.Warn("Manager not found: " + manager);
                        return;
                    }

                    // prepare arguments
                    var host = "localhost";
                    var port = Decimal.ToInt32(this.port.Value);
                    var user = "admin";
                    var pwd = PasswordDecryptor.Encode(password.Text);
                    // Produces, for example, localhost 2121 "admin" followed by the encoded
                    // password; the user name is quoted.
                    var s = String.Format("{0} {1} \"{2}\" {3}", host, port,
                        user, pwd);

                    // launch manager with no forced connect option to preconfigure it
                    Process p = new Process();
                    p.StartInfo.FileName = manager;
                    p.StartInfo.Arguments = s;
                    log.Info("Launching " + manager);
                    p.Start();
                    // The worker thread blocks until the manager exits, and any error is logged
                    // without failing the setup.
                    p.WaitForExit();
                    log.Info("Manager preconfigured");
                }
            }
            catch (Exception e)
            {
                log.Error("Error while preconfiguring manager", e);
            }
        }

        /// <summary>
        /// Answers the script files in version order, checking that
        /// they cover every version up to the current one
        /// </summary>
        private IList<ScriptFile> GetScriptFiles()
        {
            string dir = Path.Combine(applicationDirectory, "sql\\config");
            log.Debug("Looking for script files in " + dir);
            var files = Directory.GetFiles(dir);

            // array of sql scripts. These are sorted on version number.
            SortedList<DatabaseVersion,
                ScriptFile> list =
                new SortedList<DatabaseVersion,
                    ScriptFile>();
            foreach (var file in files)
            {
                if (ScriptFile.IsScriptFile(file))
                {
                    log.Debug("Using script file " + file);
                    // accepted as a script file
                    var script = new ScriptFile(file);
                    // Scripts are keyed by their target version, so a later file with the same
                    // target replaces an earlier one. The chain checks below require the first to
                    // start at BaseVersion, each to start where the previous one ends, and the
                    // last to end at CurrentVersion. A directory with no script files makes
                    // Values[0] throw ArgumentOutOfRangeException before any of these checks.
                    list[script.GetToVersion()] = script;
                }
                else
                {
                    log.Debug("Ignoring non-script file " + file);
                }
            }

            //
            // Check that we have all intermediate DDL files
            //
            if (list.Values[0].GetFromVersion() !=
                ProductInfo.Config.BaseVersion)
            {
                throw new ApplicationException(
                    "Cannot find all required script files.  Missing "
                    + ProductInfo.Config.BaseVersion);
            }

            // check that each version follows from the previous
            for (int i = 1; i < list.Count; i++)
            {
                if (list.Values[i - 1].GetToVersion() !=
                    list.Values[i].GetFromVersion())
                {
                    throw new ApplicationException(
                        "Cannot find all required script files.  Missing" +
                        " after " + list.Values[i - 1].GetToVersion());
                }
            }

            // check for latest version
            if (list.Values[list.Count - 1].GetToVersion() !=
                 ProductInfo.Config.CurrentVersion)
            {
                throw new ApplicationException(
                    "Cannot find all required script files.  Missing "
                    + ProductInfo.Config.CurrentVersion);
            }

            return list.Values;
        }

        /// <summary>
        /// Make this tab unavailable
        /// </summary>
        private void HideTab(TabPage tab)
        {
            // The check prevents duplicates, so a single ShowTab always makes the tab available
            // again.
            if (!hiddenTabs.Contains(tab))
            {
                hiddenTabs.Add(tab);
            }
        }

        /// <summary>
        /// Make this tab available
        /// </summary>
        private void ShowTab(TabPage tab)
        {
            if (hiddenTabs.Contains(tab))
            {
                hiddenTabs.Remove(tab);
            }
        }

        /// <summary>
        /// Is this tab unavailable
        /// </summary>
        private bool IsTabHidden(TabPage tab)
        {
            return hiddenTabs.Contains(tab);
        }

        /// <summary>
        /// Select the first available tab
        /// </summary>
        private void SelectFirstTab()
        {
            wizard.SelectedIndex = GetFirstTabIndex();
        }

        private void SelectPreviousTab()
        {
            int n = wizard.SelectedIndex - 1;
            // The loop stops at the first visible tab, so it never moves before it.
            while (n > GetFirstTabIndex() 
                && hiddenTabs.Contains(wizard.TabPages[n]))
            {
                --n;
            }
            wizard.SelectedIndex = n;
        }

        private void SelectNextTab()
        {
            int n = wizard.SelectedIndex + 1;
            // The loop stops at the last visible tab, normally the summary.
            while (n < GetLastTabIndex()
                && hiddenTabs.Contains(wizard.TabPages[n]))
            {                
                ++n;
            }
            wizard.SelectedIndex = n;
        }

        private void UpdateButtons()
        {
            // OK is enabled only on the last visible tab, so the build starts after every earlier
            // tab has passed validation.
            ok.Enabled = (wizard.SelectedIndex == GetLastTabIndex());
            previous.Enabled = (wizard.SelectedIndex > GetFirstTabIndex());
            next.Enabled = (wizard.SelectedIndex < GetLastTabIndex());
        }

        private int GetFirstTabIndex()
        {
            for (int i = 0; i < wizard.TabPages.Count; i++)
            {
                if (!hiddenTabs.Contains(wizard.TabPages[i]))
                {
                    return i;
                }
            }
            // When every tab is hidden, both first and last indexes fall back to 0.
            return 0;
        }

        private int GetLastTabIndex()
        {
            for (int i = wizard.TabPages.Count - 1; i >= 0; i--)
            {
                if (!hiddenTabs.Contains(wizard.TabPages[i]))
                {
                    return i;
                }
            }
            return 0;
        }

        private void UpdateDwuPanel()
        {
            dwuFTP.Enabled = dwuFTPS.Enabled = dwuSFTP.Enabled = dwuSCP.Enabled
                = dwuEnabled.Checked;
            // SCP is hidden for Standard, but its checked state is still written to the user
            // defaults.
            dwuSCP.Visible = !standard.Checked;
        }

        /// <summary>
        /// Validate the choices on the current tab before moving on:
        /// confirm deletion of the configuration, check the password and
        /// prevent a downgrade of the edition.
        /// </summary>
        private bool ValidateCurrentTab()
        {
            // are we showing the Database tab?
            if (wizard.SelectedTab == tabDatabase)
            {
                if (deleteDatabase.Checked)
                {
                    // check the user wants to do this
                    if (MessageBox.Show(this, 
                        "Are you sure you want to delete the current" +
                        " configuration?", "Confirm Delete",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == DialogResult.Yes)
                    {
                        log.Debug("Choosing to delete current" +
                            " configuration file");
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else if (wizard.SelectedTab == tabAdmin)
            {
                // password validation
                if (password.Text.Trim().Length < 6)
                {
                    // Leading and trailing spaces do not count toward the six characters, but the
                    // untrimmed text is what gets hashed. "  abc  " is rejected, while "ab cdef"
                    // passes.
                    MessageBox.Show(this, 
                        "The password must be at least 6 characters.",
                        "Password Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return false;
                }
                if (passwordAgain.Text != password.Text)
                {
                    MessageBox.Show(this,
                        "Passwords don't match.",
                        "Password Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return false;
                }
            }
            else if (wizard.SelectedTab == tabEdition)
            {
                // Error to upgrade to Standard from Professional 
                if (isUpgrade &&
                    !deleteDatabase.Checked &&
                    licensedEdition == Edition.Professional &&
                    GetSelectedEdition() == Edition.Standard)
                {
                    // The choice is reset to Professional before returning, so the tab cannot be
                    // left showing Standard.
                    professional.Checked = true;
                    MessageBox.Show(this,
                        "A Professional Edition license is already" +
                        " installed. The installation cannot be downgraded" +
                        " to Standard Edition. Delete the current" +
                        " configuration to install the Standard Edition",
                        "Selection Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Read the current schema version for the database referenced in
        /// the connection. An old configuration without a version number
        /// gives 1.0.0, and 0.0.0 is returned if the version can't be read.
        /// </summary>
        private DatabaseVersion ReadVersion(IDbConnection con)
        {
            using (var com = con.CreateCommand())
            {
                com.CommandText = "SELECT * FROM Version";
                try
                {
                    using (var dr = com.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            // Major, Middle and Minor are cast with (int), so the columns must
                            // hold int values.
                            return new DatabaseVersion(
                                (int)dr["Major"],
                                (int)dr["Middle"],
                                (int)dr["Minor"]);
                        }
                        // old config file, without a version number
                        else
                        {
                            return new DatabaseVersion(1, 0, 0);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                    // Any read failure, including a missing Version table, gives 0.0.0, which
                    // selects every script.
                    return new DatabaseVersion(0, 0, 0);
                }
            }
        }

        private object QueryScalar(IDbConnection con, string table,
            string column, string where)
        {
            using (var com = con.CreateCommand())
            {
                com.CommandText = String.Format(
                    "SELECT [{0}] FROM [{1}] WHERE {2}",
                    column, table, where);
                // ExecuteScalar returns the first column of the first row, or null when there are
                // no rows.
                return com.ExecuteScalar();
            }
        }

        public static bool IsInternetAvailable()
        {
            var uri = new Uri("http://www.enterprisedt.com");
            var req = WebRequest.Create(uri);
            // The timeout is in milliseconds, and any failure, including a timeout, returns false.
            req.Timeout = 5000;
            try
            {
                // receives result from the request
                var rsp = req.GetResponse();
                rsp.Close();

                // sucessfull retreival, internet connection is established
                req = null;
                return true;
            }
            catch
            {
                // retrieval fails
                req = null;
                return false;
            }
        }

        	///<summary>
	/// Dispose of the resources (other than memory) used by the object.
	///</summary>
	///<param name="disposing">
	///	true if explicitly being disposed, false if called by finalizer
	///</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupWizardForm));
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.ok = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.next = new System.Windows.Forms.Button();
            this.previous = new System.Windows.Forms.Button();
            this.title = new System.Windows.Forms.Label();
            this.tabDatabase = new System.Windows.Forms.TabPage();
            this.label5 = new System.Windows.Forms.Label();
            this.deleteDatabase = new System.Windows.Forms.RadioButton();
            this.keepDatabase = new System.Windows.Forms.RadioButton();
            this.tabSummary = new System.Windows.Forms.TabPage();
            this.label8 = new System.Windows.Forms.Label();
            this.statusPanel = new System.Windows.Forms.RichTextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.tabAdmin = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.showCharacters = new System.Windows.Forms.CheckBox();
            this.password = new System.Windows.Forms.TextBox();
            this.passwordAgain = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.port = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.tabEdition = new System.Windows.Forms.TabPage();
            this.editionLink = new System.Windows.Forms.LinkLabel();
            this.professional = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.standard = new System.Windows.Forms.RadioButton();
            this.wizard = new System.Windows.Forms.TabControl();
            this.tabDwu = new System.Windows.Forms.TabPage();
            this.dwuSCP = new System.Windows.Forms.CheckBox();
            this.dwuSFTP = new System.Windows.Forms.CheckBox();
            this.dwuFTPS = new System.Windows.Forms.CheckBox();
            this.dwuFTP = new System.Windows.Forms.CheckBox();
            this.dwuEnabled = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.tabDatabase.SuspendLayout();
            this.tabSummary.SuspendLayout();
            this.tabAdmin.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.port)).BeginInit();
            this.tabEdition.SuspendLayout();
            this.wizard.SuspendLayout();
            this.tabDwu.SuspendLayout();
            this.SuspendLayout();
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.OnDoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.OnRunWorkerCompleted);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.OnProgressChanged);
            // 
            // ok
            // 
            this.ok.Location = new System.Drawing.Point(238, 270);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(68, 23);
            this.ok.TabIndex = 22;
            this.ok.Text = "OK";
            this.ok.UseVisualStyleBackColor = true;
            this.ok.Click += new System.EventHandler(this.OnOkClick);
            // 
            // cancel
            // 
            this.cancel.Location = new System.Drawing.Point(312, 270);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(68, 23);
            this.cancel.TabIndex = 23;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // next
            // 
            this.next.Location = new System.Drawing.Point(164, 270);
            this.next.Name = "next";
            this.next.Size = new System.Drawing.Size(68, 23);
            this.next.TabIndex = 27;
            this.next.Text = "&Next";
            this.next.UseVisualStyleBackColor = true;
            this.next.Click += new System.EventHandler(this.OnNextClick);
            // 
            // previous
            // 
            this.previous.Location = new System.Drawing.Point(90, 270);
            this.previous.Name = "previous";
            this.previous.Size = new System.Drawing.Size(68, 23);
            this.previous.TabIndex = 26;
            this.previous.Text = "&Previous";
            this.previous.UseVisualStyleBackColor = true;
            this.previous.Click += new System.EventHandler(this.OnPreviousClick);
            // 
            // title
            // 
            this.title.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.title.Location = new System.Drawing.Point(14, 13);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(366, 24);
            this.title.TabIndex = 28;
            this.title.Text = "Complete FTP Settings";
            // 
            // tabDatabase
            // 
            this.tabDatabase.Controls.Add(this.label5);
            this.tabDatabase.Controls.Add(this.deleteDatabase);
            this.tabDatabase.Controls.Add(this.keepDatabase);
            this.tabDatabase.Location = new System.Drawing.Point(4, 25);
            this.tabDatabase.Name = "tabDatabase";
            this.tabDatabase.Padding = new System.Windows.Forms.Padding(3);
            this.tabDatabase.Size = new System.Drawing.Size(363, 222);
            this.tabDatabase.TabIndex = 5;
            this.tabDatabase.Text = "Database";
            this.tabDatabase.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(15, 20);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(329, 39);
            this.label5.TabIndex = 5;
            this.label5.Text = "An existing configuration has been detected. This will be upgraded with this installation. If you choose to delete it, you will lose any existing configuration details, including your activation key.";
            // 
            // deleteDatabase
            // 
            this.deleteDatabase.AutoSize = true;
            this.deleteDatabase.Location = new System.Drawing.Point(35, 103);
            this.deleteDatabase.Name = "deleteDatabase";
            this.deleteDatabase.Size = new System.Drawing.Size(158, 17);
            this.deleteDatabase.TabIndex = 4;
            this.deleteDatabase.Text = "Delete existing configuration";
            this.deleteDatabase.UseVisualStyleBackColor = true;
            // 
            // keepDatabase
            // 
            this.keepDatabase.AutoSize = true;
            this.keepDatabase.Checked = true;
            this.keepDatabase.Location = new System.Drawing.Point(35, 80);
            this.keepDatabase.Name = "keepDatabase";
            this.keepDatabase.Size = new System.Drawing.Size(152, 17);
            this.keepDatabase.TabIndex = 3;
            this.keepDatabase.TabStop = true;
            this.keepDatabase.Text = "Keep existing configuration";
            this.keepDatabase.UseVisualStyleBackColor = true;
            // 
            // tabSummary
            // 
            this.tabSummary.Controls.Add(this.label8);
            this.tabSummary.Controls.Add(this.statusPanel);
            this.tabSummary.Controls.Add(this.progressBar1);
            this.tabSummary.Location = new System.Drawing.Point(4, 25);
            this.tabSummary.Name = "tabSummary";
            this.tabSummary.Padding = new System.Windows.Forms.Padding(3);
            this.tabSummary.Size = new System.Drawing.Size(363, 222);
            this.tabSummary.TabIndex = 3;
            this.tabSummary.Text = "Summary";
            this.tabSummary.UseVisualStyleBackColor = true;
            // 
            // summary
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(20, 20);
            this.label8.Name = "summary";
            this.label8.Size = new System.Drawing.Size(50, 13);
            this.label8.TabIndex = 20;
            this.label8.Text = "Summary";
            // 
            // statusPanel
            // 
            this.statusPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.statusPanel.ForeColor = System.Drawing.Color.Black;
            this.statusPanel.Location = new System.Drawing.Point(23, 36);
            this.statusPanel.Name = "statusPanel";
            this.statusPanel.ReadOnly = true;
            this.statusPanel.Size = new System.Drawing.Size(315, 156);
            this.statusPanel.TabIndex = 19;
            this.statusPanel.Text = "";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(23, 198);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(315, 12);
            this.progressBar1.TabIndex = 18;
            this.progressBar1.Visible = false;
            // 
            // tabAdmin
            // 
            this.tabAdmin.Controls.Add(this.groupBox1);
            this.tabAdmin.Controls.Add(this.port);
            this.tabAdmin.Controls.Add(this.label1);
            this.tabAdmin.Location = new System.Drawing.Point(4, 25);
            this.tabAdmin.Name = "tabAdmin";
            this.tabAdmin.Padding = new System.Windows.Forms.Padding(3);
            this.tabAdmin.Size = new System.Drawing.Size(363, 222);
            this.tabAdmin.TabIndex = 2;
            this.tabAdmin.Text = "Admin Settings";
            this.tabAdmin.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.showCharacters);
            this.groupBox1.Controls.Add(this.password);
            this.groupBox1.Controls.Add(this.passwordAgain);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(19, 73);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(247, 135);
            this.groupBox1.TabIndex = 25;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Administrator Password";
            // 
            // showCharacters
            // 
            this.showCharacters.AutoSize = true;
            this.showCharacters.Location = new System.Drawing.Point(12, 25);
            this.showCharacters.Name = "showCharacters";
            this.showCharacters.Size = new System.Drawing.Size(106, 17);
            this.showCharacters.TabIndex = 1;
            this.showCharacters.Text = "Show characters";
            this.showCharacters.UseVisualStyleBackColor = true;
            this.showCharacters.CheckedChanged += new System.EventHandler(this.OnShowCharactersCheckedChanged);
            // 
            // password
            // 
            this.password.Location = new System.Drawing.Point(12, 58);
            this.password.Name = "password";
            this.password.PasswordChar = '*';
            this.password.Size = new System.Drawing.Size(115, 20);
            this.password.TabIndex = 2;
            this.password.TextChanged += new System.EventHandler(this.OnPasswordTextChanged);
            // 
            // passwordAgain
            // 
            this.passwordAgain.Location = new System.Drawing.Point(12, 96);
            this.passwordAgain.Name = "passwordAgain";
            this.passwordAgain.PasswordChar = '*';
            this.passwordAgain.Size = new System.Drawing.Size(115, 20);
            this.passwordAgain.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Password";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 83);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(82, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "Password again";
            // 
            // port
            // 
            this.port.Location = new System.Drawing.Point(23, 36);
            this.port.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.port.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.port.Name = "port";
            this.port.Size = new System.Drawing.Size(58, 20);
            this.port.TabIndex = 24;
            this.port.Value = new decimal(new int[] {
            14982,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(166, 13);
            this.label1.TabIndex = 21;
            this.label1.Text = "Port used for server administration";
            // 
            // tabEdition
            // 
            this.tabEdition.Controls.Add(this.editionLink);
            this.tabEdition.Controls.Add(this.professional);
            this.tabEdition.Controls.Add(this.label4);
            this.tabEdition.Controls.Add(this.standard);
            this.tabEdition.Location = new System.Drawing.Point(4, 25);
            this.tabEdition.Name = "tabEdition";
            this.tabEdition.Padding = new System.Windows.Forms.Padding(3);
            this.tabEdition.Size = new System.Drawing.Size(363, 222);
            this.tabEdition.TabIndex = 1;
            this.tabEdition.Text = "Edition";
            this.tabEdition.UseVisualStyleBackColor = true;
            // 
            // editionLink
            // 
            this.editionLink.AutoSize = true;
            this.editionLink.Location = new System.Drawing.Point(20, 59);
            this.editionLink.Name = "editionLink";
            this.editionLink.Size = new System.Drawing.Size(119, 13);
            this.editionLink.TabIndex = 3;
            this.editionLink.TabStop = true;
            this.editionLink.Text = "See feature comparison";
            this.editionLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnEditionLinkClicked);
            // 
            // professional
            // 
            this.professional.AutoSize = true;
            this.professional.Checked = true;
            this.professional.Location = new System.Drawing.Point(23, 110);
            this.professional.Name = "professional";
            this.professional.Size = new System.Drawing.Size(117, 17);
            this.professional.TabIndex = 2;
            this.professional.TabStop = true;
            this.professional.Text = "Professional Edition";
            this.professional.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(332, 26);
            this.label4.TabIndex = 1;
            this.label4.Text = "Complete FTP is available in two editions: Standard and Professional.\r\nPlease select the edition that you would like to evaluate.";
            // 
            // standard
            // 
            this.standard.AutoSize = true;
            this.standard.Location = new System.Drawing.Point(23, 87);
            this.standard.Name = "standard";
            this.standard.Size = new System.Drawing.Size(103, 17);
            this.standard.TabIndex = 0;
            this.standard.Text = "Standard Edition";
            this.standard.UseVisualStyleBackColor = true;
            // 
            // wizard
            // 
            this.wizard.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.wizard.Controls.Add(this.tabDatabase);
            this.wizard.Controls.Add(this.tabEdition);
            this.wizard.Controls.Add(this.tabDwu);
            this.wizard.Controls.Add(this.tabAdmin);
            this.wizard.Controls.Add(this.tabSummary);
            this.wizard.Location = new System.Drawing.Point(13, 13);
            this.wizard.Name = "wizard";
            this.wizard.SelectedIndex = 0;
            this.wizard.Size = new System.Drawing.Size(371, 251);
            this.wizard.TabIndex = 25;
            this.wizard.SelectedIndexChanged += new System.EventHandler(this.OnWizardSelectedIndexChanged);
            // 
            // tabDwu
            // 
            this.tabDwu.Controls.Add(this.dwuSCP);
            this.tabDwu.Controls.Add(this.dwuSFTP);
            this.tabDwu.Controls.Add(this.dwuFTPS);
            this.tabDwu.Controls.Add(this.dwuFTP);
            this.tabDwu.Controls.Add(this.dwuEnabled);
            this.tabDwu.Controls.Add(this.label7);
            this.tabDwu.Controls.Add(this.label6);
            this.tabDwu.Location = new System.Drawing.Point(4, 25);
            this.tabDwu.Name = "tabDwu";
            this.tabDwu.Padding = new System.Windows.Forms.Padding(3);
            this.tabDwu.Size = new System.Drawing.Size(363, 222);
            this.tabDwu.TabIndex = 6;
            this.tabDwu.Text = "DWU";
            this.tabDwu.UseVisualStyleBackColor = true;
            // 
            // dwuSCP
            // 
            this.dwuSCP.AutoSize = true;
            this.dwuSCP.Checked = true;
            this.dwuSCP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dwuSCP.Location = new System.Drawing.Point(64, 147);
            this.dwuSCP.Name = "dwuSCP";
            this.dwuSCP.Size = new System.Drawing.Size(64, 17);
            this.dwuSCP.TabIndex = 6;
            this.dwuSCP.Text = "via SCP";
            this.dwuSCP.UseVisualStyleBackColor = true;
            // 
            // dwuSFTP
            // 
            this.dwuSFTP.AutoSize = true;
            this.dwuSFTP.Checked = true;
            this.dwuSFTP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dwuSFTP.Location = new System.Drawing.Point(64, 130);
            this.dwuSFTP.Name = "dwuSFTP";
            this.dwuSFTP.Size = new System.Drawing.Size(70, 17);
            this.dwuSFTP.TabIndex = 5;
            this.dwuSFTP.Text = "via SFTP";
            this.dwuSFTP.UseVisualStyleBackColor = true;
            // 
            // dwuFTPS
            // 
            this.dwuFTPS.AutoSize = true;
            this.dwuFTPS.Checked = true;
            this.dwuFTPS.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dwuFTPS.Location = new System.Drawing.Point(64, 113);
            this.dwuFTPS.Name = "dwuFTPS";
            this.dwuFTPS.Size = new System.Drawing.Size(70, 17);
            this.dwuFTPS.TabIndex = 4;
            this.dwuFTPS.Text = "via FTPS";
            this.dwuFTPS.UseVisualStyleBackColor = true;
            // 
            // dwuFTP
            // 
            this.dwuFTP.AutoSize = true;
            this.dwuFTP.Checked = true;
            this.dwuFTP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dwuFTP.Location = new System.Drawing.Point(64, 96);
            this.dwuFTP.Name = "dwuFTP";
            this.dwuFTP.Size = new System.Drawing.Size(63, 17);
            this.dwuFTP.TabIndex = 3;
            this.dwuFTP.Text = "via FTP";
            this.dwuFTP.UseVisualStyleBackColor = true;
            // 
            // dwuEnabled
            // 
            this.dwuEnabled.AutoSize = true;
            this.dwuEnabled.Checked = true;
            this.dwuEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dwuEnabled.Location = new System.Drawing.Point(45, 77);
            this.dwuEnabled.Name = "dwuEnabled";
            this.dwuEnabled.Size = new System.Drawing.Size(228, 17);
            this.dwuEnabled.TabIndex = 2;
            this.dwuEnabled.Text = "Enabled Automatic Windows Users feature";
            this.dwuEnabled.UseVisualStyleBackColor = true;
            this.dwuEnabled.CheckedChanged += new System.EventHandler(this.OnDwuEnabledCheckedChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(20, 43);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(313, 30);
            this.label7.TabIndex = 1;
            this.label7.Text = "CompleteFTP can be configured to automatically allow existing Windows users to log in.";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(20, 20);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(154, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Automatic Windows Users";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(396, 305);
            this.ControlBox = false;
            this.Controls.Add(this.next);
            this.Controls.Add(this.previous);
            this.Controls.Add(this.wizard);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.ok);
            this.Controls.Add(this.title);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Complete FTP Settings";
            this.Load += new System.EventHandler(this.OnFormLoad);
            this.tabDatabase.ResumeLayout(false);
            this.tabDatabase.PerformLayout();
            this.tabSummary.ResumeLayout(false);
            this.tabSummary.PerformLayout();
            this.tabAdmin.ResumeLayout(false);
            this.tabAdmin.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.port)).EndInit();
            this.tabEdition.ResumeLayout(false);
            this.tabEdition.PerformLayout();
            this.wizard.ResumeLayout(false);
            this.tabDwu.ResumeLayout(false);
            this.tabDwu.PerformLayout();
            this.ResumeLayout(false);

		}

        /// <summary>
        /// Random source backed by a cryptographic generator, for key
        /// generation
        /// </summary>
        private sealed class CryptoRandom : Random
        {
            private readonly RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

            protected override double Sample()
            {
                // A fresh buffer is used on each call, so no state is carried between samples.
                var bytes = new byte[8];
                rng.GetBytes(bytes);
                // The top 53 of 64 random bits are divided by 2^53, which gives a value in [0, 1).
                // All ones gives (2^53 - 1) / 2^53, just under 1. 53 bits is the precision of a
                // double, so every result is exactly representable.
                return (BitConverter.ToUInt64(bytes, 0) >> 11) / (double)(1UL << 53);
            }

            public override int Next()
            {
                // Because Sample() is below 1, the result is in [0, int.MaxValue), which matches
                // the Random.Next() contract.
                return (int)(Sample() * int.MaxValue);
            }

            public override int Next(int minValue, int maxValue)
            {
                // The range is computed in long because maxValue - minValue can exceed
                // int.MaxValue. For example, int.MinValue to int.MaxValue spans 4294967295. Since
                // Sample() is below 1, the result lies in [minValue, maxValue), and equal bounds
                // return minValue.
                return (int)(minValue + (long)(Sample() * ((long)maxValue - minValue)));
            }

            public override void NextBytes(byte[] buffer)
            {
                // Bytes come straight from the cryptographic generator rather than through
                // Sample().
                rng.GetBytes(buffer);
            }
        }
    }
}
