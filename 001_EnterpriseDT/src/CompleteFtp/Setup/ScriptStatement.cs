namespace CompleteFtp.Setup
{
    /// <summary>
    /// One SQL statement for the configuration database, with the name of the script file it
    /// comes from (null for statements made by the wizard).
    /// </summary>
    internal class ScriptStatement
    {
        private readonly string source;
        private readonly string query;

        public ScriptStatement(string source, string query)
        {
            this.source = source;
            this.query = query;
        }

        public string GetSource()
        {
            return source;
        }

        public string GetQuery()
        {
            return query;
        }
    }
}
