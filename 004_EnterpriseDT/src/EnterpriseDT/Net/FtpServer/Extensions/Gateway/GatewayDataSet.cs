using System;
using System.Data;

namespace EnterpriseDT.Net.FtpServer.Extensions.Gateway
{
    /// <summary>
    /// The configuration of the gateway, kept as this DataSet's XML: in a gateway authenticator's
    /// Configuration, the servers (Authenticator rows) a user's name and password are tried on, in
    /// their Order; in a gateway folder's Configuration (its Node row), whether the folder uses the
    /// connection its user logged in with (moved to SpecifiedDir when MapToSpecificDir is set) or
    /// a connection of its own (SpecifiedConnection). A connection is the XML of a
    /// SecureFTPConnection's settings (ServerAddress, ServerPort, Protocol...). A value the XML
    /// leaves out reads as false, 0 or null.
    /// </summary>
    public class GatewayDataSet : DataSet
    {
        private AuthenticatorDataTable tableAuthenticator = new AuthenticatorDataTable();
        private NodeDataTable tableNode = new NodeDataTable();

        public GatewayDataSet()
        {
            DataSetName = "GatewayDataSet";
            Tables.Add(tableAuthenticator);
            Tables.Add(tableNode);
        }

        public AuthenticatorDataTable Authenticator { get { return tableAuthenticator; } }
        public NodeDataTable Node { get { return tableNode; } }

        /// <summary>
        /// A table of rows of one type; its columns are given as name and type.
        /// </summary>
        public abstract class GatewayTable<TRow> : DataTable where TRow : DataRow
        {
            protected GatewayTable(string name, params object[] columns) : base(name)
            {
                for (int i = 0; i < columns.Length; i += 2)
                    Columns.Add((string)columns[i], (Type)columns[i + 1]);
            }

            public TRow this[int index] { get { return (TRow)Rows[index]; } }

            public int Count { get { return Rows.Count; } }

            protected override Type GetRowType()
            {
                return typeof(TRow);
            }
        }

        public class AuthenticatorDataTable : GatewayTable<AuthenticatorRow>
        {
            public AuthenticatorDataTable() : base("Authenticator", "Name", typeof(string), "Connection", typeof(string), "Order", typeof(int)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new AuthenticatorRow(builder);
            }
        }

        public class AuthenticatorRow : DataRow
        {
            internal AuthenticatorRow(DataRowBuilder builder) : base(builder) { }

            public string Name { get { return this["Name"] as string; } set { this["Name"] = value; } }
            public string Connection { get { return this["Connection"] as string; } set { this["Connection"] = value; } }
            public int Order { get { return IsNull("Order") ? 0 : (int)this["Order"]; } set { this["Order"] = value; } }
        }

        public class NodeDataTable : GatewayTable<NodeRow>
        {
            public NodeDataTable() : base("Node", "UseSpecifiedConnection", typeof(bool), "SpecifiedConnection", typeof(string),
                "MapToSpecificDir", typeof(bool), "SpecifiedDir", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new NodeRow(builder);
            }
        }

        public class NodeRow : DataRow
        {
            internal NodeRow(DataRowBuilder builder) : base(builder) { }

            public bool UseSpecifiedConnection { get { return !IsNull("UseSpecifiedConnection") && (bool)this["UseSpecifiedConnection"]; } set { this["UseSpecifiedConnection"] = value; } }
            public string SpecifiedConnection { get { return this["SpecifiedConnection"] as string; } set { this["SpecifiedConnection"] = value; } }
            public bool MapToSpecificDir { get { return !IsNull("MapToSpecificDir") && (bool)this["MapToSpecificDir"]; } set { this["MapToSpecificDir"] = value; } }
            public string SpecifiedDir { get { return this["SpecifiedDir"] as string; } set { this["SpecifiedDir"] = value; } }
        }
    }
}
