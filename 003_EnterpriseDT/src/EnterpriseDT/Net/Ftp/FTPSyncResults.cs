using System;
using System.Collections;
using System.Text;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// stores file synchronization results for FTP-client operations that
	/// synchronize a local file-system with a remote FTP server
	/// </summary>
	public class FTPSyncResults
	{
		#region Mutators (Internal)

		/// <summary>
		/// like tracking the results of a file, specifically noting the
		/// action/success/exception triplet of whether or not a particular
		/// file-pair was renamed/deleted/removed successfully (or exception)
		/// </summary>
		internal void AddOperation(FTPFileSyncPair pair, 
			FTPSyncFileAction action, bool succeeded, Exception ex)
		{
			// The four collections are updated together under theLock, so every recorded pair has
			// an entry in each map.
			lock(theLock)
			{
				// A second add of an equal pair (same relative path) appends it to theList again
				// but overwrites the map entries. TotalCount then counts it twice, and both
				// entries report the latest action.
				theList.Add(pair);
				theActionMap[pair] = action;
				theSuccessMap[pair] = succeeded;
				// A null exception is stored as a value, so a recorded pair with no exception
				// yields null from GetException.
				theExceptMap[pair] = ex;
			}
		}

		/// <summary>
		/// clear all tracked file synchronization results
		/// </summary>
		internal void ClearResults()
		{
			// Clears all four collections, leaving every count at zero.
			theList.Clear();
			theActionMap.Clear();
			theSuccessMap.Clear();
			theExceptMap.Clear();
		}
		#endregion

		#region Accessors (Public)

		/// <summary>
		/// returns the file-pairs visited during synchronization (in an 
		/// unspecified order)
		/// </summary>
		public FTPFileSyncPair[] FilePairs
		{
			get
			{
				// ToArray copies theList into a new array in the order the pairs were added.
				// Changing that array does not affect these results.
				return (FTPFileSyncPair[])theList.ToArray(typeof(FTPFileSyncPair));
			}
		}

		/// <summary>
		/// returns the synchronization action taken on the specified
		/// file-pair
		/// </summary>
		public FTPSyncFileAction GetFileAction(FTPFileSyncPair filePair)
		{
			// Lookups rely on FTPFileSyncPair equality, so any pair with the same relative path
			// finds the entry.
			if (!theActionMap.ContainsKey(filePair))
			{
				throw new ArgumentOutOfRangeException("No such file-pair: " 
					+ filePair.RelativePath);
			}
			return (FTPSyncFileAction)theActionMap[filePair];
		}

		/// <summary>
		/// determines whether or not an action (upload/download/delete/rename)
		/// sucessfully occurred on the specified file-pair
		/// </summary>
		public bool GetActionSucceeded(FTPFileSyncPair filePair)
		{
			// Presence is checked in theActionMap; AddOperation fills every map at once, so the
			// success entry is there too.
			if (!theActionMap.ContainsKey(filePair))
			{
				throw new ArgumentOutOfRangeException("No such file-pair: " 
					+ filePair.RelativePath);
			}
			return (bool)theSuccessMap[filePair];
		}

		/// <summary>
		/// retrieves the exception (if any) that occurred performing the
		/// synchronization action on the file-pair
		/// </summary>
		public Exception GetException(FTPFileSyncPair filePair)
		{
			// The key is present even when the stored exception is null, so a recorded pair
			// returns null rather than throwing.
			if (!theExceptMap.ContainsKey(filePair))
			{
				throw new ArgumentOutOfRangeException("No such file-pair: " 
					+ filePair.RelativePath);
			}
			return (Exception)theExceptMap[filePair];
		}
		#endregion
		/// <summary>
		/// returns the total count of attempted file synchronizations, that
		/// either succeeded or failed
		/// </summary>
		public int TotalCount
		{
			get
			{
				return theList.Count;
			}
		}

		/// <summary>
		/// returns the number of successful file synchronizations
		/// </summary>
		public int SuccessCount
		{
			get
			{
				// Counts are recomputed on every read by walking theList. SuccessCount plus
				// FailureCount always equals TotalCount; for example, 5 entries with 3 successes
				// give 2 failures.
				int count = 0;
				foreach (FTPFileSyncPair filePair in theList)
				{
					if (GetActionSucceeded(filePair))
						count++;
				}
				return count;
			}
		}

		/// <summary>
		/// returns the number of unsuccessful file synchronizations
		/// </summary>
		public int FailureCount
		{
			get
			{
				int count = 0;
				foreach (FTPFileSyncPair filePair in theList)
				{
					if (!GetActionSucceeded(filePair))
						count++;
				}
				return count;
			}
		}

		/// <summary>
		/// returns a string description of how full file synchronization
		/// proceeded (non-verbose mode - contains only total/success/failure
		/// counts)
		/// </summary>
		public override string ToString()
		{
			// The parameterless form reports only the total, success and failure counts.
			return ToString(false);
		}

		/// <summary>
		/// returns a string description of how full file synchronization
		/// proceeded (specify whether or not you want verbose mode - includes
		/// specified/action/success/exception detail for each file-pair)
		/// </summary>
		public string ToString(bool verbose)
		{
			StringBuilder buf = new StringBuilder();

			// The invariant culture keeps the number formatting independent of regional settings,
			// and each line ends in "\n" only.
			buf.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                           "Total files: {0}\n", TotalCount);
			buf.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                           "Successes:   {0}\n", SuccessCount);

			// Successful pairs are listed under the Successes line and failed ones under Failures,
			// so each verbose pass filters the pairs by success.
			if (verbose)
			{
				FTPFileSyncPair[] pairs = FilePairs;
				foreach (FTPFileSyncPair pair in pairs)
				{
					if (GetActionSucceeded(pair))
					{
						buf.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                                     "  {0}: {1} OK\n", pair.RelativePath, 
						                 GetFileAction(pair));
					}
				}
			}

			buf.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                           "Failures:    {0}\n", FailureCount);

			if (verbose)
			{
				FTPFileSyncPair[] pairs = FilePairs;
				foreach (FTPFileSyncPair pair in pairs)
				{
					if (!GetActionSucceeded(pair))
					{
						// The exception is formatted through its ToString, and a null exception
						// formats as an empty string.
						buf.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                                 "  {0}: {1} {2}\n", pair.RelativePath, 
						             GetFileAction(pair), GetException(pair));
					}
				}
			}

			return buf.ToString();
		}

		// our attribs - are synchronized inside ourselves with this lock
		private object theLock = new object();
		// a list of our file-pairs
		ArrayList theList = new ArrayList();
		// maps file-pair to performed actions
		Hashtable theActionMap = new Hashtable();
		// maps file-pair to success/failure
		Hashtable theSuccessMap = new Hashtable();
		// maps file-pair to exceptions
		Hashtable theExceptMap = new Hashtable();
	}
}
