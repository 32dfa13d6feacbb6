using System;
using System.Text;

namespace SftpMessages
{
	/// <summary>
	/// SSH_FXP_EXTENDED request
	/// </summary>
	internal class SftpExtendedRequest : SftpCore.SftpMessage
	{
		/// <summary>
		/// Message type byte passed to the base constructor; it is the same for every extended
		/// request, and the request name is carried separately.
		/// </summary>
		private const byte SSH_FXP_EXTENDED = 200;

		/// <summary>
		/// Suffix that can be appended to a request name to form a vendor-qualified name; it is
		/// static and mutable, so changing it affects every later use.
		/// </summary>
		internal static string DomainSuffix = "@sftpvendor.example";

		private string extendedRequest;

		/// <summary>
		/// The request name is stored as given; nothing here checks it for null or for the suffix.
		/// </summary>
		public SftpExtendedRequest(int requestId, string extendedRequest) : base(SSH_FXP_EXTENDED)
		{
			SetRequestId(requestId);
			this.extendedRequest = extendedRequest;
		}

        /// <summary>
        /// Get the name of the packet
        /// </summary>
		internal override String Name 
		{
			get {
				return "SSH_FXP_EXTENDED";
			}
		}
		
        /// <summary>
        /// Get the extended request part of the packet
        /// </summary>
	    internal string getExtendedRequest()
	    {
		    return extendedRequest;
	    }

	    /// <summary>
	    /// Appends the request name on a new line after the base text, so log output shows the type
	    /// and the name together.
	    /// </summary>
	    public override string ToString()
	    {
		    StringBuilder sb = new StringBuilder(base.ToString()).Append(Environment.NewLine);
		    sb.Append("extendedRequest=" + extendedRequest);
		    return sb.ToString();
	    }
	}
}
