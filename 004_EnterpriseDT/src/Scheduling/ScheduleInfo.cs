using System;
using System.Windows.Forms;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Trigger;


namespace Scheduling
{
	internal class ScheduleInfo
    {

		#region member variables.
		private string schedule;
		/// <summary>
		/// Null means no time has been set; nullable so that it can differ from a real DateTime
		/// value.
		/// </summary>
		private DateTime? scheduledTime;
		#endregion // member variables.

		#region Constructors
		public ScheduleInfo()
        {
		}
		#endregion // Constructors

		#region Members
		public string Schedule
		{
			get { return schedule; }
			set { schedule = value; }
		}

		public DateTime? GetScheduledTime()
		{
			return scheduledTime;
		}

		public void SetScheduledTime(DateTime? value)
		{
			scheduledTime = value;
		}
		#endregion // Members
	}
}
