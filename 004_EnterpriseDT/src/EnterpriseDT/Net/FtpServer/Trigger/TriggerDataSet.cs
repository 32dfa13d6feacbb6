using System;
using System.Collections;
using System.Data;

namespace EnterpriseDT.Net.FtpServer.Trigger
{
    /// <summary>
    /// The configuration of the triggers, kept as this DataSet's XML (GetXml, ReadXml) in the
    /// Configuration of their PlugIn rows: the e-mail settings and notifications with the events
    /// that send them, the audit settings, and the process settings and rules with their events.
    /// </summary>
    public partial class TriggerDataSet : DataSet
    {
        private EmailConfigDataTable tableEmailConfig = new EmailConfigDataTable();
        private EmailNotificationDataTable tableEmailNotification = new EmailNotificationDataTable();
        private EmailEventDataTable tableEmailEvent = new EmailEventDataTable();
        private AuditConfigDataTable tableAuditConfig = new AuditConfigDataTable();
        private ProcessConfigDataTable tableProcessConfig = new ProcessConfigDataTable();
        private ProcessRuleDataTable tableProcessRule = new ProcessRuleDataTable();
        private ProcessEventDataTable tableProcessEvent = new ProcessEventDataTable();

        public TriggerDataSet()
        {
            DataSetName = "TriggerDataSet";
            Tables.AddRange(new DataTable[] { tableEmailConfig, tableEmailNotification, tableEmailEvent,
                tableAuditConfig, tableProcessConfig, tableProcessRule, tableProcessEvent });
            Relations.Add("EmailConfig_EmailNotification", tableEmailConfig.Columns["EmailConfigID"], tableEmailNotification.Columns["EmailConfigID"]);
            Relations.Add("EmailNotification_EmailEvent", tableEmailNotification.Columns["EmailNotificationID"], tableEmailEvent.Columns["EmailNotificationID"]);
            Relations.Add("ProcessConfig_ProcessRule", tableProcessConfig.Columns["ProcessConfigID"], tableProcessRule.Columns["ProcessConfigID"]);
            Relations.Add("ProcessRule_ProcessEvent", tableProcessRule.Columns["ProcessRuleID"], tableProcessEvent.Columns["ProcessRuleID"]);
        }

        public EmailConfigDataTable EmailConfig { get { return tableEmailConfig; } }
        public EmailNotificationDataTable EmailNotification { get { return tableEmailNotification; } }
        public EmailEventDataTable EmailEvent { get { return tableEmailEvent; } }
        public AuditConfigDataTable AuditConfig { get { return tableAuditConfig; } }
        public ProcessConfigDataTable ProcessConfig { get { return tableProcessConfig; } }
        public ProcessRuleDataTable ProcessRule { get { return tableProcessRule; } }
        public ProcessEventDataTable ProcessEvent { get { return tableProcessEvent; } }

        /// <summary>
        /// A table of rows of one type, with its columns given as name, type and default value.
        /// </summary>
        public abstract class TriggerTable<TRow> : DataTable, IEnumerable where TRow : DataRow
        {
            private Func<DataRowBuilder, TRow> newRow;

            protected TriggerTable(string name, Func<DataRowBuilder, TRow> newRow, params object[] columns)
                : base(name)
            {
                this.newRow = newRow;
                for (int i = 0; i < columns.Length; i += 3)
                {
                    DataColumn column = Columns.Add((string)columns[i], (Type)columns[i + 1]);
                    if (columns[i + 2] != null)
                        column.DefaultValue = columns[i + 2];
                }
            }

            public TRow this[int index] { get { return (TRow)Rows[index]; } }

            public int Count { get { return Rows.Count; } }

            public IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            protected TRow AddRow(params object[] values)
            {
                TRow row = (TRow)NewRow();
                row.ItemArray = values;
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType()
            {
                return typeof(TRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return newRow(builder);
            }
        }

        /// <summary>
        /// A row whose columns are read as their types; an empty (null) column reads as its
        /// column's default (XML read into the tables leaves out what it does not hold), and
        /// reading one without a default throws, as the IsXNull methods tell beforehand.
        /// </summary>
        public abstract class TriggerRow : DataRow
        {
            protected TriggerRow(DataRowBuilder builder) : base(builder) { }

            protected T Get<T>(string column)
            {
                if (IsNull(column) && Table.Columns[column].DefaultValue != DBNull.Value)
                    return (T)Table.Columns[column].DefaultValue;
                if (IsNull(column))
                    throw new StrongTypingException(string.Format("The value for column '{0}' in table '{1}' is DBNull.", column, Table.TableName), null);
                return (T)this[column];
            }
        }

        public class EmailConfigDataTable : TriggerTable<EmailConfigRow>
        {
            public EmailConfigDataTable() : base("EmailConfig", b => new EmailConfigRow(b),
                "EmailConfigID", typeof(int), null, "SmtpAddress", typeof(string), null, "SmtpPort", typeof(int), 25,
                "SmtpUserName", typeof(string), null, "SmtpPassword", typeof(string), null, "SmtpEnableSSL", typeof(bool), false) { }

            public EmailConfigRow AddEmailConfigRow(int EmailConfigID, string SmtpAddress, int SmtpPort, string SmtpUserName, string SmtpPassword)
            {
                return AddRow(EmailConfigID, SmtpAddress, SmtpPort, SmtpUserName, SmtpPassword, false);
            }
        }

        public class EmailConfigRow : TriggerRow
        {
            internal EmailConfigRow(DataRowBuilder builder) : base(builder) { }
            public int EmailConfigID { get { return Get<int>("EmailConfigID"); } set { this["EmailConfigID"] = value; } }
            public string SmtpAddress { get { return Get<string>("SmtpAddress"); } set { this["SmtpAddress"] = value; } }
            public int SmtpPort { get { return Get<int>("SmtpPort"); } set { this["SmtpPort"] = value; } }
            public string SmtpUserName { get { return Get<string>("SmtpUserName"); } set { this["SmtpUserName"] = value; } }
            public string SmtpPassword { get { return Get<string>("SmtpPassword"); } set { this["SmtpPassword"] = value; } }
            public bool SmtpEnableSSL { get { return Get<bool>("SmtpEnableSSL"); } set { this["SmtpEnableSSL"] = value; } }
            public bool IsSmtpAddressNull() { return IsNull("SmtpAddress"); }
            public bool IsSmtpPortNull() { return IsNull("SmtpPort"); }
            public bool IsSmtpUserNameNull() { return IsNull("SmtpUserName"); }
            public bool IsSmtpPasswordNull() { return IsNull("SmtpPassword"); }
            public EmailNotificationRow[] GetEmailNotificationRows()
            {
                return (EmailNotificationRow[])GetChildRows("EmailConfig_EmailNotification");
            }
        }

        public class EmailNotificationDataTable : TriggerTable<EmailNotificationRow>
        {
            public EmailNotificationDataTable() : base("EmailNotification", b => new EmailNotificationRow(b),
                "EmailNotificationID", typeof(int), null, "EmailConfigID", typeof(int), null, "Name", typeof(string), null,
                "From", typeof(string), null, "To", typeof(string), null, "Subject", typeof(string), null,
                "Message", typeof(string), null, "PathFilter", typeof(string), "", "Enabled", typeof(bool), null,
                "RowOrder", typeof(int), 0, "OnSuccess", typeof(bool), null, "OnError", typeof(bool), null,
                "PathFilterInverse", typeof(bool), null, "UserFilter", typeof(string), null, "UserFilterInverse", typeof(bool), null,
                "SiteFilter", typeof(string), null, "SiteFilterInverse", typeof(bool), null) { }

            public EmailNotificationRow AddEmailNotificationRow(int EmailNotificationID, EmailConfigRow parentEmailConfigRowByEmailConfig_EmailNotification,
                string Name, string From, string To, string Subject, string Message, string PathFilter)
            {
                EmailNotificationRow row = (EmailNotificationRow)NewRow();
                row.EmailNotificationID = EmailNotificationID;
                row["EmailConfigID"] = parentEmailConfigRowByEmailConfig_EmailNotification.EmailConfigID;
                row.Name = Name;
                row["From"] = From;
                row["To"] = To;
                row["Subject"] = Subject;
                row["Message"] = Message;
                row["PathFilter"] = PathFilter;
                Rows.Add(row);
                return row;
            }
        }

        public class EmailNotificationRow : TriggerRow
        {
            internal EmailNotificationRow(DataRowBuilder builder) : base(builder) { }
            public int EmailNotificationID { get { return Get<int>("EmailNotificationID"); } set { this["EmailNotificationID"] = value; } }
            public string Name { get { return Get<string>("Name"); } set { this["Name"] = value; } }
            public string From { get { return Get<string>("From"); } set { this["From"] = value; } }
            public string To { get { return Get<string>("To"); } set { this["To"] = value; } }
            public string Subject { get { return Get<string>("Subject"); } set { this["Subject"] = value; } }
            public string Message { get { return Get<string>("Message"); } set { this["Message"] = value; } }
            public string PathFilter { get { return Get<string>("PathFilter"); } set { this["PathFilter"] = value; } }
            public bool Enabled { get { return Get<bool>("Enabled"); } set { this["Enabled"] = value; } }
            public int RowOrder { get { return Get<int>("RowOrder"); } set { this["RowOrder"] = value; } }
            public bool OnSuccess { get { return Get<bool>("OnSuccess"); } set { this["OnSuccess"] = value; } }
            public bool OnError { get { return Get<bool>("OnError"); } set { this["OnError"] = value; } }
            public bool PathFilterInverse { get { return Get<bool>("PathFilterInverse"); } set { this["PathFilterInverse"] = value; } }
            public string UserFilter { get { return Get<string>("UserFilter"); } set { this["UserFilter"] = value; } }
            public bool UserFilterInverse { get { return Get<bool>("UserFilterInverse"); } set { this["UserFilterInverse"] = value; } }
            public string SiteFilter { get { return Get<string>("SiteFilter"); } set { this["SiteFilter"] = value; } }
            public bool SiteFilterInverse { get { return Get<bool>("SiteFilterInverse"); } set { this["SiteFilterInverse"] = value; } }
            public bool IsFromNull() { return IsNull("From"); }
            public bool IsToNull() { return IsNull("To"); }
            public bool IsSubjectNull() { return IsNull("Subject"); }
            public bool IsMessageNull() { return IsNull("Message"); }
            public bool IsEnabledNull() { return IsNull("Enabled"); }
            public bool IsOnSuccessNull() { return IsNull("OnSuccess"); }
            public bool IsOnErrorNull() { return IsNull("OnError"); }
            public bool IsPathFilterInverseNull() { return IsNull("PathFilterInverse"); }
            public bool IsUserFilterNull() { return IsNull("UserFilter"); }
            public bool IsUserFilterInverseNull() { return IsNull("UserFilterInverse"); }
            public bool IsSiteFilterNull() { return IsNull("SiteFilter"); }
            public bool IsSiteFilterInverseNull() { return IsNull("SiteFilterInverse"); }
            public EmailEventRow[] GetEmailEventRows()
            {
                return (EmailEventRow[])GetChildRows("EmailNotification_EmailEvent");
            }
        }

        public class EmailEventDataTable : TriggerTable<EmailEventRow>
        {
            public EmailEventDataTable() : base("EmailEvent", b => new EmailEventRow(b),
                "EmailNotificationID", typeof(int), null, "EventType", typeof(string), null) { }

            public EmailEventRow AddEmailEventRow(EmailNotificationRow parentEmailNotificationRowByEmailNotification_EmailEvent, string EventType)
            {
                return AddRow(parentEmailNotificationRowByEmailNotification_EmailEvent.EmailNotificationID, EventType);
            }
        }

        public class EmailEventRow : TriggerRow
        {
            internal EmailEventRow(DataRowBuilder builder) : base(builder) { }
            public string EventType { get { return Get<string>("EventType"); } set { this["EventType"] = value; } }
        }

        public class AuditConfigDataTable : TriggerTable<AuditConfigRow>
        {
            public AuditConfigDataTable() : base("AuditConfig", b => new AuditConfigRow(b),
                "AuditConfigID", typeof(int), null, "Enabled", typeof(bool), false, "MaxRollingFiles", typeof(int), 365,
                "UseRollingFiles", typeof(bool), true) { }

            public AuditConfigRow AddAuditConfigRow(int AuditConfigID, bool Enabled, int MaxRollingFiles, bool UseRollingFiles)
            {
                return AddRow(AuditConfigID, Enabled, MaxRollingFiles, UseRollingFiles);
            }
        }

        public class AuditConfigRow : TriggerRow
        {
            internal AuditConfigRow(DataRowBuilder builder) : base(builder) { }
            public bool Enabled { get { return Get<bool>("Enabled"); } set { this["Enabled"] = value; } }
            public int MaxRollingFiles { get { return Get<int>("MaxRollingFiles"); } set { this["MaxRollingFiles"] = value; } }
            public bool UseRollingFiles { get { return Get<bool>("UseRollingFiles"); } set { this["UseRollingFiles"] = value; } }
        }

        public class ProcessConfigDataTable : TriggerTable<ProcessConfigRow>
        {
            public ProcessConfigDataTable() : base("ProcessConfig", b => new ProcessConfigRow(b),
                "ProcessConfigID", typeof(int), null, "KillOnExit", typeof(bool), false, "QueueTimeout", typeof(int), 0,
                "RunTimeout", typeof(int), 0, "MaxProcesses", typeof(int), 100, "RunSequentially", typeof(bool), null) { }
        }

        public class ProcessConfigRow : TriggerRow
        {
            internal ProcessConfigRow(DataRowBuilder builder) : base(builder) { }
            public bool KillOnExit { get { return Get<bool>("KillOnExit"); } set { this["KillOnExit"] = value; } }
            public int QueueTimeout { get { return Get<int>("QueueTimeout"); } set { this["QueueTimeout"] = value; } }
            public int RunTimeout { get { return Get<int>("RunTimeout"); } set { this["RunTimeout"] = value; } }
            public int MaxProcesses { get { return Get<int>("MaxProcesses"); } set { this["MaxProcesses"] = value; } }
            public bool RunSequentially { get { return Get<bool>("RunSequentially"); } set { this["RunSequentially"] = value; } }
            public bool IsRunSequentiallyNull() { return IsNull("RunSequentially"); }
            public ProcessRuleRow[] GetProcessRuleRows()
            {
                return (ProcessRuleRow[])GetChildRows("ProcessConfig_ProcessRule");
            }
        }

        public class ProcessRuleDataTable : TriggerTable<ProcessRuleRow>
        {
            public ProcessRuleDataTable() : base("ProcessRule", b => new ProcessRuleRow(b),
                "ProcessRuleID", typeof(int), null, "ProcessConfigID", typeof(int), null, "Name", typeof(string), null,
                "Enabled", typeof(bool), null, "RowOrder", typeof(int), 0, "ProcessType", typeof(int), 0,
                "ProcessPath", typeof(string), null, "Arguments", typeof(string), null, "WorkingDirectory", typeof(string), null,
                "Schedule", typeof(string), null, "PathFilter", typeof(string), "", "PathFilterInverse", typeof(bool), null,
                "UserFilter", typeof(string), null, "UserFilterInverse", typeof(bool), null, "SiteFilter", typeof(string), null,
                "SiteFilterInverse", typeof(bool), null, "OnSuccess", typeof(bool), null, "OnError", typeof(bool), null,
                "RunOnSiteID", typeof(Guid), null, "RunAsUserID", typeof(Guid), null) { }
        }

        public class ProcessRuleRow : TriggerRow
        {
            internal ProcessRuleRow(DataRowBuilder builder) : base(builder) { }
            public int ProcessRuleID { get { return Get<int>("ProcessRuleID"); } set { this["ProcessRuleID"] = value; } }
            public string Name { get { return Get<string>("Name"); } set { this["Name"] = value; } }
            public bool Enabled { get { return Get<bool>("Enabled"); } set { this["Enabled"] = value; } }
            public int RowOrder { get { return Get<int>("RowOrder"); } set { this["RowOrder"] = value; } }
            public int ProcessType { get { return Get<int>("ProcessType"); } set { this["ProcessType"] = value; } }
            public string ProcessPath { get { return Get<string>("ProcessPath"); } set { this["ProcessPath"] = value; } }
            public string Arguments { get { return Get<string>("Arguments"); } set { this["Arguments"] = value; } }
            public string WorkingDirectory { get { return Get<string>("WorkingDirectory"); } set { this["WorkingDirectory"] = value; } }
            public string Schedule { get { return Get<string>("Schedule"); } set { this["Schedule"] = value; } }
            public string PathFilter { get { return Get<string>("PathFilter"); } set { this["PathFilter"] = value; } }
            public bool PathFilterInverse { get { return Get<bool>("PathFilterInverse"); } set { this["PathFilterInverse"] = value; } }
            public string UserFilter { get { return Get<string>("UserFilter"); } set { this["UserFilter"] = value; } }
            public bool UserFilterInverse { get { return Get<bool>("UserFilterInverse"); } set { this["UserFilterInverse"] = value; } }
            public string SiteFilter { get { return Get<string>("SiteFilter"); } set { this["SiteFilter"] = value; } }
            public bool SiteFilterInverse { get { return Get<bool>("SiteFilterInverse"); } set { this["SiteFilterInverse"] = value; } }
            public bool OnSuccess { get { return Get<bool>("OnSuccess"); } set { this["OnSuccess"] = value; } }
            public bool OnError { get { return Get<bool>("OnError"); } set { this["OnError"] = value; } }
            public Guid RunOnSiteID { get { return Get<Guid>("RunOnSiteID"); } set { this["RunOnSiteID"] = value; } }
            public Guid RunAsUserID { get { return Get<Guid>("RunAsUserID"); } set { this["RunAsUserID"] = value; } }
            public bool IsEnabledNull() { return IsNull("Enabled"); }
            public bool IsProcessPathNull() { return IsNull("ProcessPath"); }
            public bool IsArgumentsNull() { return IsNull("Arguments"); }
            public bool IsWorkingDirectoryNull() { return IsNull("WorkingDirectory"); }
            public bool IsScheduleNull() { return IsNull("Schedule"); }
            public bool IsPathFilterInverseNull() { return IsNull("PathFilterInverse"); }
            public bool IsUserFilterNull() { return IsNull("UserFilter"); }
            public bool IsUserFilterInverseNull() { return IsNull("UserFilterInverse"); }
            public bool IsSiteFilterNull() { return IsNull("SiteFilter"); }
            public bool IsSiteFilterInverseNull() { return IsNull("SiteFilterInverse"); }
            public bool IsOnSuccessNull() { return IsNull("OnSuccess"); }
            public bool IsOnErrorNull() { return IsNull("OnError"); }
            public bool IsRunOnSiteIDNull() { return IsNull("RunOnSiteID"); }
            public bool IsRunAsUserIDNull() { return IsNull("RunAsUserID"); }
            public ProcessEventRow[] GetProcessEventRows()
            {
                return (ProcessEventRow[])GetChildRows("ProcessRule_ProcessEvent");
            }
        }

        public class ProcessEventDataTable : TriggerTable<ProcessEventRow>
        {
            public ProcessEventDataTable() : base("ProcessEvent", b => new ProcessEventRow(b),
                "ProcessRuleID", typeof(int), null, "EventType", typeof(string), null) { }
        }

        public class ProcessEventRow : TriggerRow
        {
            internal ProcessEventRow(DataRowBuilder builder) : base(builder) { }
            public string EventType { get { return Get<string>("EventType"); } set { this["EventType"] = value; } }
        }
    }
}
