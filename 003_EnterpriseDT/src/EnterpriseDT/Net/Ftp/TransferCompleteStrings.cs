namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// List of strings that may indicate that a transfer has completed successfully.
	/// </summary>
	public class TransferCompleteStrings : ServerStrings
	{
	    private static string transferComplete;
		
		/// <summary>
		/// Initialize a new TransferCompleteStrings adding the standard set.
		/// </summary>
		public TransferCompleteStrings()
		{
			// The static constructor has already run here, so the standard string is set before it
			// is added.
			Add(transferComplete);
		}

        static TransferCompleteStrings()
        {
            transferComplete = "TRANSFER COMPLETE";
        }
    }
}
