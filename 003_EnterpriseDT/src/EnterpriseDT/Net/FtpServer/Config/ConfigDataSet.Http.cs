using System;
using System.Collections.Generic;
using System.Data;

namespace EnterpriseDT.Net.FtpServer.Config
{
    /// <summary>
    /// The HTTP part of the configuration: the site's HTTP settings, the web apps (each a
    /// plug-in), the paths each site serves them on, the site's MIME types and the headers it
    /// adds to every response.
    /// </summary>
    public partial class ConfigDataSet
    {
        private WebAppDataTable tableWebApp;
        private SiteWebAppDataTable tableSiteWebApp;
        private MimeTypeDataTable tableMimeType;
        private HttpHeaderDataTable tableHttpHeader;

        public WebAppDataTable WebApp
        {
            get { return tableWebApp; }
        }

        public SiteWebAppDataTable SiteWebApp
        {
            get { return tableSiteWebApp; }
        }

        public MimeTypeDataTable MimeType
        {
            get { return tableMimeType; }
        }

        public HttpHeaderDataTable HttpHeader
        {
            get { return tableHttpHeader; }
        }

        private void InitClassHttp()
        {
            tableWebApp = new WebAppDataTable();
            base.Tables.Add(tableWebApp);
            tableSiteWebApp = new SiteWebAppDataTable();
            base.Tables.Add(tableSiteWebApp);
            tableMimeType = new MimeTypeDataTable();
            base.Tables.Add(tableMimeType);
            tableHttpHeader = new HttpHeaderDataTable();
            base.Tables.Add(tableHttpHeader);
            tablePlugIn.Columns.Add("ConfigurationPath", typeof(string));
            Relations.Add(new DataRelation("PlugIn_WebApp", tablePlugIn.PlugInIDColumn, tableWebApp.Columns["PlugInID"], false));
            Relations.Add(new DataRelation("WebApp_SiteWebApp", tableWebApp.Columns["WebAppID"], tableSiteWebApp.Columns["WebAppID"], false));
            Relations.Add(new DataRelation("Site_SiteWebApp", tableSite.SiteIDColumn, tableSiteWebApp.Columns["SiteID"], false));
            Relations.Add(new DataRelation("Site_MimeType", tableSite.SiteIDColumn, tableMimeType.Columns["SiteID"], false));
            Relations.Add(new DataRelation("Site_HttpHeader", tableSite.SiteIDColumn, tableHttpHeader.Columns["SiteID"], false));
        }

        private void InitVarsHttp()
        {
            tableWebApp = (WebAppDataTable)base.Tables["WebApp"];
            tableSiteWebApp = (SiteWebAppDataTable)base.Tables["SiteWebApp"];
            tableMimeType = (MimeTypeDataTable)base.Tables["MimeType"];
            tableHttpHeader = (HttpHeaderDataTable)base.Tables["HttpHeader"];
        }

        /// <summary>
        /// A table of the HTTP part: its columns by name, the first ones its key.
        /// </summary>
        public abstract class HttpTable<TRow> : DataTable, System.Collections.IEnumerable where TRow : DataRow
        {
            protected HttpTable(string name, int keyColumns, params object[] columns)
            {
                TableName = name;
                BeginInit();
                List<DataColumn> key = new List<DataColumn>();
                for (int i = 0; i < columns.Length; i += 3)
                {
                    DataColumn column = new DataColumn((string)columns[i], (Type)columns[i + 1]);
                    column.AllowDBNull = !(bool)columns[i + 2];
                    Columns.Add(column);
                    if (key.Count < keyColumns)
                        key.Add(column);
                }
                Constraints.Add(new UniqueConstraint("Constraint1", key.ToArray(), true));
                EndInit();
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public TRow this[int index]
            {
                get { return (TRow)Rows[index]; }
            }

            public virtual System.Collections.IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            public TRow NewTypedRow()
            {
                return (TRow)NewRow();
            }

            protected override Type GetRowType()
            {
                return typeof(TRow);
            }
        }

        public class WebAppDataTable : HttpTable<WebAppRow>
        {
            public WebAppDataTable()
                : base("WebApp", 1, "WebAppID", typeof(Guid), true, "Name", typeof(string), true,
                    "PlugInID", typeof(Guid), true, "NodeID", typeof(Guid), false)
            {
            }

            public WebAppRow FindByWebAppID(Guid webAppID)
            {
                return (WebAppRow)Rows.Find(webAppID);
            }

            protected override DataTable CreateInstance()
            {
                return new WebAppDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new WebAppRow(builder);
            }
        }

        public class WebAppRow : DataRow
        {
            internal WebAppRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid WebAppID
            {
                get { return (Guid)this["WebAppID"]; }
                set { this["WebAppID"] = value; }
            }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }

            public Guid NodeID
            {
                get { return (Guid)this["NodeID"]; }
                set { this["NodeID"] = value; }
            }

            public bool IsNodeIDNull()
            {
                return IsNull("NodeID");
            }

            /// <summary>
            /// The plug-in that implements the web app.
            /// </summary>
            public PlugInRow PlugInRow
            {
                get { return (PlugInRow)GetParentRow(Table.ParentRelations["PlugIn_WebApp"]); }
            }
        }

        public class SiteWebAppDataTable : HttpTable<SiteWebAppRow>
        {
            public SiteWebAppDataTable()
                : base("SiteWebApp", 2, "SiteID", typeof(Guid), true, "WebAppID", typeof(Guid), true,
                    "Path", typeof(string), true, "Enabled", typeof(bool), true, "Precedence", typeof(int), true)
            {
            }

            protected override DataTable CreateInstance()
            {
                return new SiteWebAppDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SiteWebAppRow(builder);
            }
        }

        public class SiteWebAppRow : DataRow
        {
            internal SiteWebAppRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid SiteID
            {
                get { return (Guid)this["SiteID"]; }
                set { this["SiteID"] = value; }
            }

            public Guid WebAppID
            {
                get { return (Guid)this["WebAppID"]; }
                set { this["WebAppID"] = value; }
            }

            /// <summary>
            /// The URL path the web app is served under, e.g. "/Login".
            /// </summary>
            public string Path
            {
                get { return (string)this["Path"]; }
                set { this["Path"] = value; }
            }

            public bool Enabled
            {
                get { return (bool)this["Enabled"]; }
                set { this["Enabled"] = value; }
            }

            /// <summary>
            /// Lower values are tried first when several paths match a request.
            /// </summary>
            public int Precedence
            {
                get { return (int)this["Precedence"]; }
                set { this["Precedence"] = value; }
            }

            public WebAppRow WebAppRow
            {
                get { return (WebAppRow)GetParentRow(Table.ParentRelations["WebApp_SiteWebApp"]); }
            }

            public SiteRow SiteRow
            {
                get { return (SiteRow)GetParentRow(Table.ParentRelations["Site_SiteWebApp"]); }
            }
        }

        public class MimeTypeDataTable : HttpTable<MimeTypeRow>
        {
            public MimeTypeDataTable()
                : base("MimeType", 2, "SiteID", typeof(Guid), true, "Extension", typeof(string), true,
                    "MimeType", typeof(string), true)
            {
            }

            protected override DataTable CreateInstance()
            {
                return new MimeTypeDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new MimeTypeRow(builder);
            }
        }

        public class MimeTypeRow : DataRow
        {
            internal MimeTypeRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Extension
            {
                get { return (string)this["Extension"]; }
                set { this["Extension"] = value; }
            }

            public string MimeType
            {
                get { return (string)this["MimeType"]; }
                set { this["MimeType"] = value; }
            }
        }

        public class HttpHeaderDataTable : HttpTable<HttpHeaderRow>
        {
            public HttpHeaderDataTable()
                : base("HttpHeader", 2, "SiteID", typeof(Guid), true, "FieldName", typeof(string), true,
                    "FieldValue", typeof(string), true)
            {
            }

            protected override DataTable CreateInstance()
            {
                return new HttpHeaderDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new HttpHeaderRow(builder);
            }
        }

        public class HttpHeaderRow : DataRow
        {
            internal HttpHeaderRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string FieldName
            {
                get { return (string)this["FieldName"]; }
                set { this["FieldName"] = value; }
            }

            public string FieldValue
            {
                get { return (string)this["FieldValue"]; }
                set { this["FieldValue"] = value; }
            }
        }

        public partial class SiteDataTable
        {
            private void InitClassHttp()
            {
                Columns.Add("TimeoutHTTP", typeof(int));
                Columns.Add("AnonymousHTTPEnabled", typeof(bool)).DefaultValue = false;
                Columns.Add("HTTPBasicAuth", typeof(bool)).DefaultValue = true;
                Columns.Add("JSSEnabled", typeof(bool)).DefaultValue = false;
                Columns.Add("HTMLListingTemplate", typeof(string));
                Columns.Add("HTMLErrorTemplate", typeof(string));
                Columns.Add("ResolveHostName", typeof(bool)).DefaultValue = false;
                Columns["ResolveHostName"].AllowDBNull = false;
                Columns["AnonymousHTTPEnabled"].AllowDBNull = false;
                Columns["HTTPBasicAuth"].AllowDBNull = false;
                Columns["JSSEnabled"].AllowDBNull = false;
            }
        }

        public partial class SiteRow
        {
            /// <summary>
            /// How long, in milliseconds, an HTTP session and its cookie last; 0 when not set.
            /// </summary>
            public int TimeoutHTTP
            {
                get { return IsNull("TimeoutHTTP") ? 0 : (int)this["TimeoutHTTP"]; }
                set { this["TimeoutHTTP"] = value; }
            }

            public bool AnonymousHTTPEnabled
            {
                get { return (bool)this["AnonymousHTTPEnabled"]; }
                set { this["AnonymousHTTPEnabled"] = value; }
            }

            /// <summary>
            /// Whether HTTP asks for basic authentication rather than sending the browser to the
            /// login page.
            /// </summary>
            public bool HTTPBasicAuth
            {
                get { return (bool)this["HTTPBasicAuth"]; }
                set { this["HTTPBasicAuth"] = value; }
            }

            public bool JSSEnabled
            {
                get { return (bool)this["JSSEnabled"]; }
                set { this["JSSEnabled"] = value; }
            }

            public string HTMLListingTemplate
            {
                get { return (string)this["HTMLListingTemplate"]; }
                set { this["HTMLListingTemplate"] = value; }
            }

            public bool IsHTMLListingTemplateNull()
            {
                return IsNull("HTMLListingTemplate");
            }

            public string HTMLErrorTemplate
            {
                get { return (string)this["HTMLErrorTemplate"]; }
                set { this["HTMLErrorTemplate"] = value; }
            }

            public bool IsHTMLErrorTemplateNull()
            {
                return IsNull("HTMLErrorTemplate");
            }

            /// <summary>
            /// Whether the host name of each client's address is looked up for the log.
            /// </summary>
            public bool ResolveHostName
            {
                get { return (bool)this["ResolveHostName"]; }
                set { this["ResolveHostName"] = value; }
            }

            public SiteWebAppRow[] GetSiteWebAppRows()
            {
                return GetChildRows(Table.ChildRelations["Site_SiteWebApp"]).CastTo<SiteWebAppRow>();
            }

            /// <summary>
            /// The site's row of a web app; null when the site does not serve it.
            /// </summary>
            public SiteWebAppRow GetSiteWebAppRow(Guid webAppID)
            {
                foreach (SiteWebAppRow row in GetSiteWebAppRows())
                {
                    if (row.WebAppID == webAppID)
                        return row;
                }
                return null;
            }

            public MimeTypeRow[] GetMimeTypeRows()
            {
                return GetChildRows(Table.ChildRelations["Site_MimeType"]).CastTo<MimeTypeRow>();
            }

            public HttpHeaderRow[] GetHttpHeaderRows()
            {
                return GetChildRows(Table.ChildRelations["Site_HttpHeader"]).CastTo<HttpHeaderRow>();
            }
        }

        public partial class PlugInRow
        {
            /// <summary>
            /// The folder of the plug-in's own files (scripts, web content).
            /// </summary>
            public string ConfigurationPath
            {
                get { return (string)this["ConfigurationPath"]; }
                set { this["ConfigurationPath"] = value; }
            }

            public bool IsConfigurationPathNull()
            {
                return IsNull("ConfigurationPath");
            }
        }
    }

    internal static class DataRowArrays
    {
        internal static T[] CastTo<T>(this DataRow[] rows) where T : DataRow
        {
            return Array.ConvertAll(rows, row => (T)row);
        }
    }
}
