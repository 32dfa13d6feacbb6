using System;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Monitoring
{
	/// <summary>
	/// Auto ban row data
	/// </summary>
	public class AutoBanRow
	{
		/// <summary>
		/// All fields are set once in the constructor and only exposed through getters, so a row
		/// never changes after creation.
		/// </summary>
		private Guid siteID;
		private string banSite;
		private string banIPAddress;
		private DateTime banStartTime;
		private DateTime banEndTime;
		private int banRejectCount;

		/// <summary>
		/// AutoBanRow
		/// </summary>
		/// <param name="siteID">Site ID</param>
		/// <param name="site">Site name</param>
		/// <param name="ipAddress">Client IP</param>
		/// <param name="startTime">Ban start time</param>
		/// <param name="endTime">Ban end time</param>
		/// <param name="rejectCount">Reject count</param>
		public AutoBanRow ( Guid siteID,
		                    string site, 
		                    string ipAddress, 
		                    DateTime startTime,
		                    DateTime endTime,
		                    int rejectCount )
		{
			this.siteID = siteID;
			this.banSite = site;
			this.banIPAddress = ipAddress;
			// Start and end are stored as given; nothing checks that the end falls after the start
			// or agrees in time kind.
			this.banStartTime = startTime;
			this.banEndTime   = endTime;
			// A negative or zero count is kept unchanged.
			this.banRejectCount = rejectCount;
		}

		/// <summary>
		/// SiteID
		/// </summary>
		public Guid SiteID
		{
			get
			{
				return siteID;
			}
		}

		/// <summary>
		/// Site name
		/// </summary>
		public string Site
		{
			get
			{
				return banSite;
			}
		}

		/// <summary>
		/// Client Ip address
		/// </summary>
		public string IPAddress
		{
			get
			{
				return banIPAddress;
			}
		}

		/// <summary>
		/// Time ban started
		/// </summary>
		public DateTime BanStartTime
		{
			get
			{
				return banStartTime;
			}
		}

		/// <summary>
		/// Ban ends
		/// </summary>
		public DateTime BanEndTime
		{
			get
			{
				return banEndTime;
			}
		}
	
		/// <summary>
		/// Number of rejects
		/// </summary>
		public int RejectCount
		{
			get
			{
				return banRejectCount;
			}
		}
    }
}
