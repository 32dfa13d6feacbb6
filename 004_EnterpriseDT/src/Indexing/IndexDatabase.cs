/*
 * Stores and queries value indexes over JSON files in a SQL Server Compact database file, so
 * callers can find which file members hold a given value. Index definitions are kept in an Indices
 * table and cached in memory. Each indexed value goes into one of four typed tables (Strings,
 * Numbers, Dates, Booleans), keyed by index, file reference and member reference. Every database
 * call runs inside a Session2, which takes the shared lock, creates or opens the file and
 * connection as needed, and on disposal schedules the connection to close after a delay. Find
 * turns a comparer and a Jint value into a parameterised query and returns "file" or "file.member"
 * identifiers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;

using EnterpriseDT.Net.FtpServer.Http.Javascript;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util.Debug;

using Jint;
using Jint.Native;

using JsonDbIndexing;
using Scheduling;


namespace Indexing {
    internal class IndexDatabase {
        /// <summary>
        /// Find puts the comparer straight into the SQL text, so it accepts only these operators,
        /// matched case-insensitively after trimming; "between" is handled separately and is not in
        /// this list.
        /// </summary>
        private static readonly string[] AllowedComparers = new string[] {
            "=", "<>", "!=", "<", "<=", ">", ">=", "like", "not like"
        };

        /// <summary>
        /// Run in order by CreateSchema on a new file. Indices holds the definitions, and Query
        /// plus Evaluator must be unique. Each typed value table has a primary key of (IndexID,
        /// FileRef, MemberRef), so one member of one file has at most one value per index. Deleting
        /// an Indices row cascades to its value rows, and Value is indexed to support Find.
        /// </summary>
        private string[] m_createStatements;
        private EnterpriseDT.Util.Debug.Logger m_logger;
        /// <summary>
        /// Cache of the Indices rows. ReadIndices fills it when a session first opens the file, and
        /// AddIndex appends to it. It also serves as the lock object for the definition-level
        /// methods.
        /// </summary>
        private List<JsonIndexDefinition> m_indexDirectories;
        private string m_filePath;
        /// <summary>
        /// Created lazily by Session2 and then reused. CloseConnection closes it but does not clear
        /// it, so later sessions reopen the same instance.
        /// </summary>
        private SqlCeConnection m_connection;
        /// <summary>
        /// Held from a Session2's construction until its Dispose, and also by CloseConnection. This
        /// keeps opening, using and closing the connection from interleaving across threads;
        /// Monitor is reentrant, so nested sessions on one thread do not block.
        /// </summary>
        private object m_sync;
        /// <summary>
        /// Not started here; the first session Dispose starts it to run delayed connection closes.
        /// </summary>
        private TimedEventThread m_closeTimer;

        /// <summary>
        /// Touches no file; the database is created or opened on the first Session2.
        /// </summary>
        public IndexDatabase(string filePath, ILogTag logTag) {
            m_createStatements = new string[] {
                "CREATE TABLE [Indices] (" +
                    "    [IndexID] int IDENTITY (1,1) NOT NULL," +
                    "    [Type] int NOT NULL," +
                    "    [Query] nvarchar(256) NOT NULL," +
                    "    [Evaluator] nvarchar(4000) NOT NULL" +
                    ");",
                "ALTER TABLE [Indices] ADD CONSTRAINT [PK_Indices] PRIMARY KEY ([IndexID]);",
                "CREATE UNIQUE INDEX [UQ__Indices] ON [Indices] ([Query] ASC, [Evaluator] ASC);",

                "CREATE TABLE [Strings] (" +
                    "    [IndexID] int NOT NULL," +
                    "    [FileRef] nvarchar(256) NOT NULL," +
                    "    [MemberRef] nvarchar(256) NOT NULL," +
                    "    [Value] nvarchar(256) NULL" +
                    ");",
                "ALTER TABLE [Strings] ADD CONSTRAINT [PK__Strings] PRIMARY KEY ([IndexID],[FileRef],[MemberRef]);",
                "ALTER TABLE [Strings] ADD CONSTRAINT [Indices_Strings] FOREIGN KEY ([IndexID]) REFERENCES [Indices]([IndexID]) ON DELETE CASCADE ON UPDATE NO ACTION;",
                "CREATE INDEX [StringValueIndex] ON [Strings] ([Value] ASC);",

                "CREATE TABLE [Numbers] (" +
                    "    [IndexID] int NOT NULL," +
                    "    [FileRef] nvarchar(256) NOT NULL," +
                    "    [MemberRef] nvarchar(256) NOT NULL," +
                    "    [Value] float NULL" +
                    ");",
                "ALTER TABLE [Numbers] ADD CONSTRAINT [PK_Numbers] PRIMARY KEY ([IndexID],[FileRef],[MemberRef]);",
                "ALTER TABLE [Numbers] ADD CONSTRAINT [Indices_Numbers] FOREIGN KEY ([IndexID]) REFERENCES [Indices]([IndexID]) ON DELETE CASCADE ON UPDATE NO ACTION;",
                "CREATE INDEX [NumberValueIndex] ON [Numbers] ([Value] ASC);",

                "CREATE TABLE [Dates] (" +
                    "    [IndexID] int NOT NULL," +
                    "    [FileRef] nvarchar(256) NOT NULL," +
                    "    [MemberRef] nvarchar(256) NOT NULL," +
                    "    [Value] datetime NULL" +
                    ");",
                "ALTER TABLE [Dates] ADD CONSTRAINT [PK_Dates] PRIMARY KEY ([IndexID],[FileRef],[MemberRef]);",
                "ALTER TABLE [Dates] ADD CONSTRAINT [Indices_Dates] FOREIGN KEY ([IndexID]) REFERENCES [Indices]([IndexID]) ON DELETE CASCADE ON UPDATE NO ACTION;",
                "CREATE INDEX [DatesValueIndex] ON [Dates] ([Value] ASC);",

                "CREATE TABLE [Booleans] (" +
                    "    [IndexID] int NOT NULL," +
                    "    [FileRef] nvarchar(256) NOT NULL," +
                    "    [MemberRef] nvarchar(256) NOT NULL," +
                    "    [Value] bit NULL" +
                    ");",
                "ALTER TABLE [Booleans] ADD CONSTRAINT [PK_Booleans] PRIMARY KEY ([IndexID],[FileRef],[MemberRef]);",
                "ALTER TABLE [Booleans] ADD CONSTRAINT [Indices_Booleans] FOREIGN KEY ([IndexID]) REFERENCES [Indices]([IndexID]) ON DELETE CASCADE ON UPDATE NO ACTION;",
                "CREATE INDEX [BooleansValueIndex] ON [Booleans] ([Value] ASC);",
            };

            m_logger = EnterpriseDT.Util.Debug.Logger.GetLogger("IndexDb");
            m_indexDirectories = new List<JsonIndexDefinition>();

            m_sync = new object();

            m_filePath = filePath;
            m_closeTimer = new TimedEventThread(logTag);
        }

        /// <summary>
        /// Called only by Session2 right after CreateDatabase, on the freshly opened connection. A
        /// failing statement throws out of the loop, and the caller then closes the connection.
        /// </summary>
        private void CreateSchema(string path) {
            using (SqlCeCommand command
                    = m_connection.CreateCommand()) {
                m_logger.Info("Initializing index: {0}", new object[] { path });

                // Order matters: each table must exist before its constraints and indexes, and
                // Indices must exist before the foreign keys that reference it.
                foreach (string statement in m_createStatements) {
                    m_logger.Info("Applying SQL: {0}", new object[] { statement });
                    command.CommandText = statement;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Rebuilds the cache from scratch, so calling it again gives the table contents rather
        /// than duplicate entries. It needs an open m_connection and is called only while a session
        /// holds m_sync.
        /// </summary>
        private void ReadIndices() {
            lock (m_indexDirectories) {
                using (SqlCeCommand command
                        = m_connection.CreateCommand()) {
                    command.CommandText = "SELECT * FROM Indices";

                    m_logger.Debug("Reading indices");

                    m_indexDirectories.Clear();
                    using (SqlCeDataReader reader
                            = command.ExecuteReader()) {
                        int idOrdinal = reader.GetOrdinal("IndexID");
                        int queryOrdinal = reader.GetOrdinal("Query");
                        int typeOrdinal = reader.GetOrdinal("Type");
                        int evaluatorOrdinal = reader.GetOrdinal("Evaluator");

                        while (reader.Read()) {
                            int indexID = reader.GetInt32(idOrdinal);
                            string query = reader.GetString(queryOrdinal);
                            // Type is stored as the integer value of the enum, matching how
                            // AddIndex binds it.
                            JsonDBIndexDataType type = (JsonDBIndexDataType)reader.GetInt32(typeOrdinal);
                            string evaluator = reader.IsDBNull(evaluatorOrdinal) ? null : reader.GetString(evaluatorOrdinal);

                            m_logger.Debug("Read index: {0}, {1}, {2}, {3}",
                                new object[] { indexID, query, type, evaluator ?? "null" });

                            m_indexDirectories.Add(
                                new JsonIndexDefinition(indexID, query, type, evaluator));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties the value table of every defined index's type but keeps the definitions. Two
        /// definitions of the same type delete from the same table; the second delete simply finds
        /// no rows.
        /// </summary>
        internal void Clear() {
            lock (m_indexDirectories)
            using (Session2 session
                    = new Session2(this)) {
                m_logger.Info("Clearing index file " + m_filePath);

                lock (m_indexDirectories) {
                    // Reloads definitions from the file so tables named by stored indexes are
                    // cleared even if the cache was stale.
                    ReadIndices();
                    foreach (JsonIndexDefinition directory in m_indexDirectories) {
                        m_logger.Info("Clearing index for query " + directory.Query);
                        using (SqlCeCommand command = m_connection.CreateCommand()) {
                            // GetTypeFolderName supplies the value table name here and in the
                            // other queries, so it must return one of the four table names created
                            // by the schema.
                            command.CommandText = "DELETE FROM [" + directory.GetTypeFolderName() + "]";
                            command.ExecuteNonQuery();
                        }
                    }
                }

                m_logger.Info("Index cleared " + m_filePath);
            }
        }


        /// <summary>
        /// Returns the new definition, or null when a row with the same Query and Evaluator already
        /// exists; the type is not part of that check. The check, insert and identity read share
        /// one command and one session.
        /// </summary>
        public JsonIndexDefinition AddIndex(string query, JsonDBIndexDataType type, string evaluator) {
            lock (m_indexDirectories) {
                using (Session2 session = new Session2(this)) {
                    using (SqlCeCommand command = m_connection.CreateCommand()) {
                        command.CommandText = "SELECT COUNT(*) FROM Indices" +
                        " WHERE Query=@Query AND Evaluator=@Evaluator;";
                        command.Parameters.Add("@Query", query);
                        // A null evaluator is stored as an empty string, because the column is NOT
                        // NULL and the unique index covers it. The returned definition still
                        // carries the original null.
                        command.Parameters.Add("@Evaluator", evaluator ?? "");

                        if ((int)command.ExecuteScalar() > 0) {
                            m_logger.Debug("Index already exists: {0}, {1}", new object[] { query, type });
                            return null;
                        } else {
                            m_logger.Debug("Creating index: {0}, {1}", new object[] { query, type });

                            // @Query and @Evaluator stay bound from the count query and are
                            // reused. Only @Type is added.
                            command.CommandText = "INSERT INTO Indices(Query, Evaluator, Type)" +
                            " VALUES (@Query, @Evaluator, @Type);";
                            command.Parameters.Add("@Type", type);
                            command.ExecuteNonQuery();

                            command.CommandText = "SELECT @@IDENTITY;";
                            // The identity value comes back boxed as decimal, so it is unboxed as
                            // decimal first and then narrowed to int.
                            int indexID = (int)(decimal)command.ExecuteScalar();
                            JsonIndexDefinition result = new JsonIndexDefinition(indexID, query, type, evaluator);

                            // Appended to the cache directly, so no re-read of Indices is needed.
                            m_indexDirectories.Add(result);
                            return result;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns the cached list itself, without locking or copying. It stays empty until a
        /// session has read the file.
        /// </summary>
        public IEnumerable<JsonIndexDefinition> GetIndices() {
            return m_indexDirectories;
        }


        /// <summary>
        /// Returns a new list of the definitions whose MatchesPattern accepts the path, taken under
        /// the cache lock.
        /// </summary>
        public List<JsonIndexDefinition> FindIndices(string path) {
            lock (m_indexDirectories) {
                List<JsonIndexDefinition> result = new List<JsonIndexDefinition>();
                foreach (JsonIndexDefinition directory in m_indexDirectories) {
                    if (directory.MatchesPattern(path)) {
                        result.Add(directory);
                    }
                }
                return result;
            }
        }


        /// <summary>
        /// Inserts or updates one value for (index, file, member), or does nothing when it is
        /// unchanged. The value goes into the table for the definition's type after
        /// directory.ConvertValue.
        /// </summary>
        internal void SetValue(
                JsonIndexDefinition directory,
                string fileRef,
                string jsonRef,
                object value) {
            // A null member reference is stored as "", which is what makes Find return the bare
            // file reference for such rows.
            if (jsonRef == null) {
                jsonRef = "";
            }

            using (Session2 session = new Session2(this)) {
                // The read of the old value and the following write share one transaction, so a
                // failure in either is rolled back together.
                using (SqlCeTransaction transaction = m_connection.BeginTransaction()) {
                    try {
                        object oldValue;
                        using (SqlCeCommand command = m_connection.CreateCommand()) {
                            command.Transaction = transaction;

                            command.CommandText = "SELECT Value FROM " + directory.GetTypeFolderName()
                            + " WHERE IndexID=@IndexID AND FileRef=@FileRef AND MemberRef=@MemberRef;";
                            command.Parameters.Add("@IndexID", directory.IndexID);
                            command.Parameters.Add("@FileRef", fileRef);
                            command.Parameters.Add("@MemberRef", jsonRef);

                            // ExecuteScalar gives null when no row exists, which selects the
                            // insert branch. A stored NULL comes back as DBNull instead and so
                            // takes the update path.
                            oldValue = command.ExecuteScalar();
                        }

                        using (SqlCeCommand command = m_connection.CreateCommand()) {
                            command.Transaction = transaction;

                            if (oldValue == null) {
                                m_logger.Debug("Adding: {0}.{1} = {2}",
                                        new object[] { fileRef, jsonRef, value });

                                command.CommandText = "INSERT INTO " + directory.GetTypeFolderName()
                                + "(IndexID, FileRef, MemberRef, Value) "
                                + "VALUES (@IndexID, @FileRef, @MemberRef, @Value);";
                                command.Parameters.Add("@IndexID", directory.IndexID);
                                command.Parameters.Add("@FileRef", fileRef);
                                command.Parameters.Add("@MemberRef", jsonRef);
                                command.Parameters.Add("@Value", directory.ConvertValue(value));

                                command.ExecuteNonQuery();
                            } else {
                                // The incoming value is compared unconverted with what the
                                // database returned. For example, a double 5.0 against a stored
                                // float 5.0 is equal, so the write is skipped. Any pair that
                                // object.Equals treats as different leads to an UPDATE.
                                if (!object.Equals(value, oldValue)) {
                                    m_logger.Debug("Updating: {0}.{1} = {2}",
                                        new object[] { fileRef, jsonRef, value });

                                    command.CommandText = "UPDATE " + directory.GetTypeFolderName()
                                    + " SET Value=@Value"
                                    + " WHERE IndexID=@IndexID AND FileRef=@FileRef AND MemberRef=@MemberRef";
                                    command.Parameters.Add("@IndexID", directory.IndexID);
                                    command.Parameters.Add("@FileRef", fileRef);
                                    command.Parameters.Add("@MemberRef", jsonRef);
                                    command.Parameters.Add("@Value", directory.ConvertValue(value));

                                    command.ExecuteNonQuery();
                                } else {
                                    m_logger.Debug("Unchanged: {0}.{1} = {2}",
                                        new object[] { fileRef, jsonRef, value });
                                }
                            }
                        }

                        transaction.Commit();
                    } catch {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the file's rows from all four value tables, whichever index they belong to.
        /// Definitions are left intact. The count is the total number of rows removed across the
        /// tables.
        /// </summary>
        internal void RemoveFile(string fileRef) {
            using (Session2 session = new Session2(this)) {
                using (SqlCeCommand command = m_connection.CreateCommand()) {
                    // Bound once and reused as each DELETE replaces the command text.
                    command.Parameters.Add("@FileRef", fileRef);

                    command.CommandText = "DELETE FROM Strings WHERE FileRef=@FileRef;";
                    int count = command.ExecuteNonQuery();
                    command.CommandText = "DELETE FROM Numbers WHERE FileRef=@FileRef;";
                    count += command.ExecuteNonQuery();
                    command.CommandText = "DELETE FROM Dates WHERE FileRef=@FileRef;";
                    count += command.ExecuteNonQuery();
                    command.CommandText = "DELETE FROM Booleans WHERE FileRef=@FileRef;";
                    count += command.ExecuteNonQuery();

                    if (count > 0) {
                        m_logger.Debug("Deleted: {0} ({1} entries)", new object[] { fileRef, count });
                    }
                }
            }
        }

        internal void RemoveFilesUnder(string fileRef) {
            using (Session2 session = new Session2(this)) {
                using (SqlCeCommand command = m_connection.CreateCommand()) {
                    // The pattern is bound as a parameter, so quotes are not doubled; % and _
                    // inside fileRef still act as LIKE wildcards; "dir/" matches every ref that
                    // starts with "dir/".
                    command.Parameters.Add("@FileRefPattern", fileRef + "%");

                    // Each table is deleted separately with the same pattern, and the counts add
                    // up for the log line.
                    command.CommandText = "DELETE FROM Strings WHERE FileRef LIKE @FileRefPattern;";
                    int count = command.ExecuteNonQuery();
                    command.CommandText = "DELETE FROM Numbers WHERE FileRef LIKE @FileRefPattern;";
                    count += command.ExecuteNonQuery();
                    command.CommandText = "DELETE FROM Dates WHERE FileRef LIKE @FileRefPattern;";
                    count += command.ExecuteNonQuery();
                    command.CommandText = "DELETE FROM Booleans WHERE FileRef LIKE @FileRefPattern;";
                    count += command.ExecuteNonQuery();

                    if (count > 0) {
                        m_logger.Debug("Deleted: {0} ({1} entries)", new object[] { fileRef, count });
                    }
                }
            }
        }

        /// <summary>
        /// Empties every value table while keeping the Indices definitions, so indexes stay defined
        /// but hold no values.
        /// </summary>
        internal void ClearValues() {
            using (Session2 session = new Session2(this)) {
                using (SqlCeCommand command = m_connection.CreateCommand()) {
                    command.CommandText = "DELETE FROM Strings;";
                    int count = command.ExecuteNonQuery();
                    command.CommandText = "DELETE FROM Numbers;";
                    count += command.ExecuteNonQuery();
                    command.CommandText = "DELETE FROM Dates;";
                    count += command.ExecuteNonQuery();
                    command.CommandText = "DELETE FROM Booleans;";
                    count += command.ExecuteNonQuery();

                    if (count > 0) {
                        m_logger.Debug("Cleared: {0} entries", new object[] { count });
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the definition whose Query equals the given query exactly, binds the value
        /// converted to that index's CLR type, and returns one identifier per matching row. For a
        /// row with FileRef "a.json" and MemberRef "x", it returns "a.json.x".
        /// </summary>
        public List<string> Find(string query, string comparer, JsInstance value) {
            // Both a CLR null and a JavaScript null are rejected, because comparing against NULL
            // cannot be bound as a typed parameter here.
            if (value == null || value is JsNull) {
                throw new ArgumentNullException("value");
            }

            lock (m_indexDirectories) {
                // Opening a session loads the stored indices if no session has done so yet.
                using (new Session2(this)) { }
                // The first definition with a matching Query wins. Definitions that differ only by
                // evaluator are not told apart.
                JsonIndexDefinition directory = null;
                foreach (JsonIndexDefinition dir in m_indexDirectories) {
                    if (dir.Query == query) {
                        directory = dir;
                        break;
                    }
                }

                List<string> result = new List<string>();
                if (directory == null) {
                    return result;
                }

                using (Session2 session = new Session2(this)) {
                    using (SqlCeCommand command = m_connection.CreateCommand()) {
                        // "between" is matched case-insensitively. Any other comparer must pass
                        // IsAllowedComparer before it is placed in the SQL text.
                        if (String.Compare(comparer, "between", true) != 0) {
                            if (!IsAllowedComparer(comparer)) {
                                throw new JintException("Unsupported comparer: " + comparer);
                            }

                            command.CommandText = "SELECT * FROM " + directory.GetTypeFolderName()
                                    + " WHERE IndexID=@IndexID AND Value " + comparer + " @Value";

                            // System.Convert.ChangeType throws if the script value cannot be
                            // converted to the index's type, for example a non-numeric string for
                            // a Numbers index.
                            command.Parameters.Add("@Value", System.Convert.ChangeType(value.Value, directory.GetClrType()));
                        } else {
                            command.CommandText = "SELECT * FROM " + directory.GetTypeFolderName()
                                    + " WHERE IndexID=@IndexID AND Value BETWEEN @Value1 AND @Value2";
                            // BETWEEN expects a two-element array, such as [1, 10] for 1 <= Value
                            // <= 10. Each element is converted separately.
                            JsArray array = value as JsArray;
                            if (array == null || array.Length != 2) {
                                throw new JintException("Queries using BETWEEN comparer must be passed an array containing two values");
                            }

                            command.Parameters.Add("@Value1", System.Convert.ChangeType(array.get(0).Value, directory.GetClrType()));
                            command.Parameters.Add("@Value2", System.Convert.ChangeType(array.get(1).Value, directory.GetClrType()));
                        }
                        // Added after the value parameters. Each one is bound by name.
                        command.Parameters.Add("@IndexID", directory.IndexID);

                        m_logger.Debug("Finding: {0} = {1}", new object[] { query, value });

                        using (SqlCeDataReader reader = command.ExecuteReader()) {
                            int fileOrdinal = reader.GetOrdinal("FileRef");
                            int memberOrdinal = reader.GetOrdinal("MemberRef");

                            while (reader.Read()) {
                                string fileRef = reader.GetString(fileOrdinal);
                                string memberRef = reader.GetString(memberOrdinal);
                                // An empty MemberRef, which is what SetValue stores for a null
                                // jsonRef, yields just the file reference.
                                string id = fileRef + (memberRef.Length > 0 ? "." + memberRef : "");

                                m_logger.Debug("Found: {0}", new object[] { id });

                                result.Add(id);
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Returns false for null. Otherwise it compares the trimmed text without regard to case,
        /// so " LIKE " is accepted; Find still inserts the untrimmed string.
        /// </summary>
        private static bool IsAllowedComparer(string comparer) {
            if (comparer == null) {
                return false;
            }
            string trimmed = comparer.Trim();
            foreach (string allowed in AllowedComparers) {
                if (String.Compare(trimmed, allowed, true) == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a SQL string literal; "it's" becomes
        /// "it''s".
        /// </summary>
        private string EscapeQuotes(string val) {
            return val.Replace("'", "''");
        }




        /// <summary>
        /// Scoped access to the owner's database. The constructor acquires m_sync and makes sure
        /// the file, schema, connection and cached definitions exist. Dispose releases the lock and
        /// schedules a delayed close, so back-to-back sessions reuse the open connection.
        /// </summary>
        private class Session2 : IDisposable {
            private EnterpriseDT.Util.Debug.Logger m_logger;
            private IndexDatabase m_owner;

            public Session2(IndexDatabase owner) {
                m_logger = EnterpriseDT.Util.Debug.Logger.GetLogger("JsonDbSession");
                m_owner = owner;

                // If setup below throws, the catch at the end releases the monitor, because
                // Dispose will never run for a constructor that failed.
                System.Threading.Monitor.Enter(owner.m_sync);
                try {

                string dataSource = "Data Source=" + owner.m_filePath;
                // A missing file means first use: the database is created, the schema is applied,
                // and definitions are read, which gives an empty list.
                if (!File.Exists(owner.m_filePath)) {
                    SqlCeEngine engine = new SqlCeEngine(dataSource);

                    m_logger.Info("Creating index file: {0}",
                        new object[] { owner.m_filePath });
                    engine.CreateDatabase();
                    owner.m_connection = new SqlCeConnection(dataSource);
                    owner.m_connection.Open();

                    try {
                        // If schema creation or reading fails, the new connection is closed and
                        // the error passed on. The created file remains, so the next session takes
                        // the existing-file branch.
                        owner.CreateSchema(owner.m_filePath);

                        owner.ReadIndices();
                    } catch {
                        owner.m_connection.Close();
                        throw;
                    }
                } else if (owner.m_connection == null) {
                    m_logger.Info("Reading index file: {0}",
                            new object[] { owner.m_filePath });

                    owner.m_connection = new SqlCeConnection(dataSource);
                    owner.m_connection.Open();

                    try {
                        owner.ReadIndices();
                    } catch {
                        owner.m_connection.Close();
                        throw;
                    }
                } else if (owner.m_connection.State != ConnectionState.Open) {
                    m_logger.Debug("Opening index DB connection");
                    owner.m_connection.Open();
                }
                } catch {
                    System.Threading.Monitor.Exit(owner.m_sync);
                    throw;
                }
            }

            /// <summary>
            /// The timer thread is started on first use. Every Dispose schedules another close,
            /// passing the file path along with the 3000 delay and the callback.
            /// </summary>
            public void Dispose() {
                if (!m_owner.m_closeTimer.IsAlive) {
                    m_owner.m_closeTimer.Start();
                }

                m_owner.m_closeTimer.Schedule(3000,
                        m_owner.m_filePath,
                        new Runner(CloseConnection));

                // Released last, so the close callback, which needs m_sync, cannot run while this
                // session still holds the connection.
                System.Threading.Monitor.Exit(m_owner.m_sync);
            }

            /// <summary>
            /// Runs from the timer after the delay. It takes m_sync so it waits for any active
            /// session, closes the connection if it is open, then stops and joins the timer thread;
            /// the next Dispose restarts it.
            /// </summary>
            private void CloseConnection() {
                lock (m_owner.m_sync) {
                    if (m_owner.m_connection.State == ConnectionState.Open) {
                        m_logger.Debug("Closing index DB connection");
                        m_owner.m_connection.Close();
                    }

                    if (m_owner.m_closeTimer.IsAlive) {
                        m_owner.m_closeTimer.Stop();
                        m_owner.m_closeTimer.Join();
                    }
                }
            }
        }
    }
}
