using System;
using System.Data;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Help
{
	/// <summary>
	/// The manager's help texts (help.xml beside the program): one Topic row per topic, named by
	/// a view's type name or by a view and field ("Admin.FTPPort"), with its title and text.
	/// </summary>
	public class HelpDataSet : DataSet
	{
		private DataTable topic;

		public HelpDataSet()
		{
			DataSetName = "HelpDataSet";
			topic = new DataTable("Topic");
			DataColumn name = topic.Columns.Add("Name", typeof(string));
			topic.Columns.Add("Title", typeof(string));
			topic.Columns.Add("Text", typeof(string));
			topic.PrimaryKey = new DataColumn[] { name };
			Tables.Add(topic);
		}

		/// <summary>
		/// The topics.
		/// </summary>
		public DataTable Topic
		{
			get { return topic; }
		}

		/// <summary>
		/// The row of a topic, or null.
		/// </summary>
		public DataRow FindTopic(string name)
		{
			return name == null ? null : topic.Rows.Find(name);
		}

		/// <summary>
		/// The text of a topic, or null if there is none.
		/// </summary>
		public string GetText(string name)
		{
			DataRow row = FindTopic(name);
			return row == null || row.IsNull("Text") ? null : (string)row["Text"];
		}

		/// <summary>
		/// The title of a topic, or null if there is none.
		/// </summary>
		public string GetTitle(string name)
		{
			DataRow row = FindTopic(name);
			return row == null || row.IsNull("Title") ? null : (string)row["Title"];
		}
	}
}
