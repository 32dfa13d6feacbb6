/*
 * Checks FTP logins against a database table whose connection, query and hashing mode come from
 * one separator-delimited configuration string. Initialize parses that string into fields once.
 * LoadUserInfo then reads those fields on each login: it runs the query through an ADO.NET
 * provider, with the user name bound as a parameter. It maps the columns of the first returned row
 * by position into a LoadedUserInfo. Initialize must have run with a non-empty configuration,
 * otherwise LoadUserInfo throws ConfigException because the connection string and query are null.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;

namespace EnterpriseDT.Net.FtpServer
{
	namespace Extensions
	{
		namespace DBAuth
		{
            /// <summary>
            /// User-authenticator that validates a user-name and password
            /// against a database table.
            /// </summary>
			public class DatabaseAuthenticator : Authenticator
			{

                private Logger logger;
                /// <summary>
                /// Parses the key text from both the RSA column and the DSA column of the user row.
                /// </summary>
                private PublicKeyFactory rsaKeyFactory;

                // Configuration settings

                private string   providerName;       // extensible provider name, e.g. "System.Data.OleDb"
                private string   connectionString;   // connection string for database to use
                private string   query;              // query with macro %UserName%
                /// <summary>
                /// When true, column 0 is used as the stored hash unchanged; when false, column 0
                /// is plain text and is hashed together with the salt column.
                /// </summary>
                private bool     isPasswordHashed; // passwords are hashed in database

                /// <summary>
                /// Splits the configuration tokens; for example "c-&amp;&amp;-q-&amp;&amp;-1" holds
                /// connection string "c", query "q" and hash flag "1".
                /// </summary>
                public const string SEPARATOR = "-&&-";


		        /// <summary>
		        /// <see cref="Authenticator.Initialize"/>
		        /// </summary>
				override public void Initialize(IAuthInitInfo info) 
				{

					// let base-class do its stuff
					base.Initialize(info);

                    // initialize fields not initialized by constructor
                    connectionString = query = null;

					// Parse extra configuration
					if (info.Configuration != null && info.Configuration.Length > 0) 
					{
                        // The configuration must contain at least two separators, otherwise the
                        // Substring calls in ParseConfiguration throw.
                        ParseConfiguration(info.Configuration, 
                        out providerName, out connectionString, out query, out isPasswordHashed);

                        if (connectionString == null)
                            throw new ConfigException("No database user connection-string set.");
                        if (query == null)
                            throw new ConfigException("No database user query set.");
                        // The macro is required because LoadUserInfo replaces it with the
                        // provider's parameter marker.
                        if (! query.Contains("%UserName%"))
                            throw new ConfigException("User database query does not contain user-name"+
                                " macro, '%UserName%'.");
					}

				} // Initialize



                /// <summary>
                /// Parse the configuration string into the following ordered tokens:
                /// 
                /// [1] connection-string value
                /// [2] user query
                /// [3] flag: are passwords hashed in database
                /// [4] optional provider name
                /// 
                /// </summary>
                /// <param name="configuration">configuration string</param>
                /// <param name="providerName">Generic provider name for database connection</param>
                /// <param name="connectionString"></param>
                /// <param name="query"></param>
                /// <param name="isPasswordHashed"></param>
                public static void ParseConfiguration(
                    string configuration, 
                    out string providerName,
                    out string connectionString, 
                    out string query, 
                    out bool isPasswordHashed)
                {
                    // Worked trace for "c-&&-q-&&-1": index1=1, start=5, index2=6, start2=10,
                    // index3=-1, so the flag is "1" and the provider defaults to OleDb.
                    int index1 = configuration.IndexOf(SEPARATOR);
                    int start = index1 + SEPARATOR.Length;

                    // Each search starts after the previous separator, so the tokens cannot
                    // overlap.
                    int index2 = configuration.IndexOf(SEPARATOR, start);
                    int start2 = index2 + SEPARATOR.Length;

                    int index3 = configuration.IndexOf(SEPARATOR, start2);

                    // With "-&&-System.Data.SqlClient" appended to the example, index3=11 and
                    // start3=15, and the provider name is read from there.
                    bool thirdTokenPresent = index3 >= 0;

                    int start3 = thirdTokenPresent ? index3 + SEPARATOR.Length : -1;

                    connectionString = configuration.Substring(0, index1);

                    query = configuration.Substring(start, index2 - start);

                    // int.Parse throws FormatException on a non-numeric flag; any number other
                    // than 1, such as 0 or 2, means not hashed.
                    isPasswordHashed = 
                        int.Parse(
                        configuration.Substring(start2,
                        (thirdTokenPresent ? index3 : configuration.Length) - start2)) == 1;


                    if (thirdTokenPresent)
                    {
                        // Takes the rest of the string verbatim, so any further separators end up
                        // inside the provider name.
                        providerName = configuration.Substring(start3);
                    }
                    else
                        providerName = "System.Data.OleDb";

                }



                /// <summary>
                /// <see cref="Authenticator.LoadUserInfo"/>
                /// </summary>
                public override LoadedUserInfo LoadUserInfo(IUserInfo userInfo)
                {
                    logger.Debug(
                        "DatabaseAuthenticator.CheckUserName: user={0}", 
                        userInfo.UserName);
                                    
                    // These repeat the checks in Initialize, so a call after empty or missing
                    // configuration fails with ConfigException before any database access.
                    if (connectionString == null)
                        throw new ConfigException("No user database connection-string set.");

                    if (query == null)
                        throw new ConfigException("No user database query set.");

                    if (!query.Contains("%UserName%") )
                        throw new ConfigException("Database user query does not contain user-name"+
                            " macro, '%UserName%'.");

                    // the user-name goes to the db as a parameter, where the macro stood (with or
                    // without quotes); OleDb and ODBC mark parameters by position, the others by name
                    bool positional = string.Equals(providerName, "System.Data.OleDb", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(providerName, "System.Data.Odbc", StringComparison.OrdinalIgnoreCase);
                    // OleDb and ODBC bind "?" markers by position, while other providers bind the
                    // single name "@UserName" wherever it appears.
                    string userNameMarker = positional ? "?" : "@UserName";

                    // The quoted form is replaced first so the marker is not left inside a string
                    // literal; "WHERE n='%UserName%'" becomes "WHERE n=?" under OleDb.
                    string checkQuery = query.Replace("'%UserName%'", "%UserName%").Replace("%UserName%", userNameMarker);

                    logger.Debug(
                        "DatabaseAuthenticator.CheckUserName: checkQuery={0}", checkQuery);


                    // This allows any ADO.NET connection string to be used.
				    DbProviderFactory factory = DbProviderFactories.GetFactory(providerName);
				    // The connection is never opened explicitly here; DbDataAdapter.Fill opens a
				    // closed connection and closes it again afterwards.
				    DbConnection connection = factory.CreateConnection();
				    connection.ConnectionString = this.connectionString;

                    DbCommand selectCommand = factory.CreateCommand();
                    selectCommand.Connection = connection;
                    selectCommand.CommandText = checkQuery;
                    // Positional markers need one parameter each, counted by splitting the query
                    // on the macro: two occurrences give three pieces, hence parameters UserName0
                    // and UserName1. Named providers need only one.
                    int markers = positional ? query.Split(new string[] { "%UserName%" }, StringSplitOptions.None).Length - 1 : 1;
                    for (int i = 0; i < markers; i++)
                    {
                        DbParameter userNameParameter = factory.CreateParameter();
                        userNameParameter.ParameterName = positional ? "UserName" + i : userNameMarker;
                        // Passing the user name as a parameter value keeps it out of the SQL text
                        // itself.
                        userNameParameter.Value = userInfo.UserName;
                        selectCommand.Parameters.Add(userNameParameter);
                    }

                    // The adapter runs the select command and fills the table in one Fill call.
                    DbDataAdapter dataAdapter = factory.CreateDataAdapter();
                    dataAdapter.SelectCommand = selectCommand;

                    // ensure the fill operation gets a new table
                    DataTable userData = new DataTable("User"); 

                    // if no rows found no exception is thrown, just returns 0 records
                    dataAdapter.Fill(userData);

                    // Set before the early return so the caller can tell an unknown user, which
                    // returns null, from a found one.
                    userInfo.IsValidUserName = userData.Rows.Count > 0;
                    if (userData.Rows.Count == 0)
                    {
                        logger.Debug("No rows found for user {0}", userInfo.UserName);
                        return null;
                    }

                    // Only the first row is used; any further matching rows are ignored.
                    DataRow row = userData.Rows[0];
                    // Column 0 holds the password or its hash and must be present.
                    if (row.ItemArray.Length < 1 || row.ItemArray[0] == null)
                        throw new ConfigException("User database returned empty row: {0}", 
                            userInfo.UserName);

                    // Column layout by position: 0 password, 1 home directory, 2 groups, 3 salt, 4
                    // RSA key, 5 DSA key. A missing column or a database null yields null.
                    string homeDirectory = 
                        (row.ItemArray.Length > 1 && row.ItemArray[1] != DBNull.Value) ? 
                        row.ItemArray[1].ToString() : null;
                    // Whitespace-only values are treated as absent, the same as null.
                    if (homeDirectory != null && homeDirectory.Trim() == "")
                        homeDirectory = null;

                    string groups    = 
                        (row.ItemArray.Length > 2 && row.ItemArray[2] != DBNull.Value) ? 
                        row.ItemArray[2].ToString() : null;
                    if (groups != null && groups.Trim() == "")
                        groups = null;

                    string passwordSalt    = 
                        (row.ItemArray.Length > 3 && row.ItemArray[3] != DBNull.Value) ? 
                        row.ItemArray[3].ToString() : null;
                    if (passwordSalt != null && passwordSalt.Trim() == "")
                        passwordSalt = null;

                    // The key columns are not blank-checked; any non-null text goes to the key
                    // factory.
                    string rsaKey  = 
                        (row.ItemArray.Length > 4 && row.ItemArray[4] != DBNull.Value) ? 
                        row.ItemArray[4].ToString() : null;

                    string dsaKey  = 
                        (row.ItemArray.Length > 5 && row.ItemArray[5] != DBNull.Value) ? 
                        row.ItemArray[5].ToString() : null;

                    // Get the password value from the first column. Just get the string representation
                    string passwordPara = row[0].ToString();

                    // either: use the stored hash as it is, or hash the plain password with the salt
                    string passwordHash = isPasswordHashed ? 
                        passwordPara : 
                        Digest.Digest.HashPassword(passwordSalt, passwordPara);

                    // Logs only the hashing mode, not the password or hash.
                    logger.Debug(
                        "User {0}: passwords hashed={1}", 
                        userInfo.UserName, isPasswordHashed);

                    // The salt is passed on alongside the hash, presumably so the caller can hash
                    // the entered password the same way.
                    LoadedUserInfo loadedUserInfo = new LoadedUserInfo();
                    loadedUserInfo.PasswordHash = passwordHash;
                    loadedUserInfo.PasswordSalt = passwordSalt;
                    loadedUserInfo.HomeDirectory = homeDirectory;


                    // A groups value that fails to parse is logged, and the login proceeds with no
                    // groups added.
                    if (groups != null)
                    {
                        logger.Debug("Groups={0}", groups);
                        try
                        {
                            loadedUserInfo.Groups.AddRange(
                                CommaSeparatedList.FromString(groups));
                        }
                        catch (Exception e)
                        {
                            logger.Error(
                                "Error while parsing groups of user {0}: {1}", 
                                e, userInfo.UserName, groups);
                        }
                    }


                    if (rsaKey != null)
                    {
                        // The key text is ASCII-encoded, parsed by the factory, and stored
                        // re-encoded in OpenSSH byte form.
                        PublicKey serverKey = 
                            rsaKeyFactory.GeneratePublicKey(System.Text.Encoding.ASCII.GetBytes(rsaKey));
                        loadedUserInfo.RSAPublicKeys.Add(serverKey.ToByteArrayOpenSSH(""));
                    }

                    if (dsaKey != null)
                    {
                        PublicKey serverKey = 
                            rsaKeyFactory.GeneratePublicKey(System.Text.Encoding.ASCII.GetBytes(dsaKey));
                        // DSA keys take the same path as RSA keys but go into the separate DSA
                        // list.
                        loadedUserInfo.DSAPublicKeys.Add(serverKey.ToByteArrayOpenSSH(""));
                    }

                    // The result holds the password hash and salt, home directory, groups and any
                    // public keys.
                    return loadedUserInfo;

                } // LoadUserInfo


                /// <summary>
                /// Constructor
                /// </summary>
                public DatabaseAuthenticator()
                {                    
                    // All debug and error output of this class goes to the logger named "DBAuth".
                    logger = Logger.GetLogger("DBAuth");
                    // One factory instance is created per authenticator and reused for every
                    // login.
                    rsaKeyFactory = new PublicKeyFactory();
                    
                } // DatabaseAuthenticator

            } // DatabaseAuthenticator
        } // DBAuth
    } // Extensions
} // EnterpriseDT.Net.FtpServer
