/*
 * Holds the options that steer a directory synchronization: its direction, how files are compared
 * and picked, and whether to recurse or stop on errors. The filter string is compiled into Regex
 * objects whenever it is set. Changing IgnoreCase or FilterType afterwards recompiles the existing
 * filter, so these three properties can be set in any order. Internal callers read the compiled
 * patterns through GetCompiledFilters. FromDirection builds a preset that transfers everything in
 * one direction.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace EnterpriseDT.Net.Ftp
{
	public class FTPSyncRules : ICloneable
	{
		#region Private Members
		
		private TransferDirection direction=TransferDirection.UPLOAD;
		private bool ignoresCase=false;
		private	bool ignoresDate;
		private bool transfersAlways=false;
		private bool newFilesOnly=false;
		private bool existingOnly=false;
		private bool deleteIfSourceAbsent=false;
		private bool syncDate=false;
		private bool descend=true;
		private FTPFilterType filterType;
		private bool stopOnError=true;
		private bool filterOnServer;
		
		private bool inFilter=true;
		private string filter=null;
		/// <summary>
		/// Compiled form of filter, one Regex per comma- or semicolon-separated entry; null means
		/// no filter is active.
		/// </summary>
		private Regex[] filterr = null;

		/// <summary>
		/// Characters escaped before wildcard conversion so they match literally; the backslash
		/// comes first so escapes added for later symbols are not escaped again.
		/// </summary>
		private const string regexReservedSymbols = "\\+.{}[]^$()";
		private FileFilter filterCallback;

		#endregion
		
		#region Public Properties

		[Description("Controls the direction of synchronization.")]
		[DefaultValue(TransferDirection.UPLOAD)]
		[Category("Synchronization")]
		public TransferDirection Direction
		{
			get
			{
				return direction;
			}
			set
			{
				this.direction=value;
			}
		}
		
		[Description("Determines whether or not case is ignored when matching file-names."), DefaultValue(true)]
		[Category("Synchronization")]
		public bool IgnoreCase
		{
			get
			{
				return ignoresCase;
			}
			set
			{
				// Recompiles with the incoming value because the field is only updated afterwards;
				// when no filter is set there is nothing to rebuild.
				if (filterr!=null)
					filterr=ConstructRegex(filter, filterType, value);
				this.ignoresCase=value;
			}
		}
		
		[Description("Controls whether the filter is an inclusion-filter or an "
			+"exclusion-filter."), DefaultValue(true)]
		[Category("Synchronization")]
		public bool IncludeFilesInFilter
		{
			get
			{
				return inFilter;
			}
			set
			{
				inFilter = value;
			}
		}

		[Description("Controls whether the FileNameFilter should be interpreted as a wildcard "
			    + "string or a regular expression."), DefaultValue(FTPFilterType.Wildcard)]
		[Category("Synchronization")]
		public FTPFilterType FilterType
		{
			get
			{
				return filterType;
			}
			set
			{
				// Uses the new type before filterType is assigned, so an existing filter is
				// reinterpreted as wildcard or regular expression at once.
				if (filterr!=null)
					filterr=ConstructRegex(filter, value, ignoresCase);
			
				filterType = value;
			}
		}
	
		[Description("Controls whether files are filtered on the client (the "
			+"default) or on the server.  Requires server to support filtering."), DefaultValue(false)]
		[Category("Synchronization")]
		public bool FilterOnServer
		{
			get
			{
				return filterOnServer;
			}
			set
			{
				filterOnServer=value;
			}
		}
		
		[Description("Comma-separated list of wildcard or regular expressions "
			    + "determining which files are synchronized."), DefaultValue(null)]
		[Category("Synchronization")]
		public string FileNameFilter
		{
			get
			{
				return filter;
			}
			set
			{
				// A null, empty or whitespace-only value clears the compiled filters; the raw
				// string is still stored and returned by the getter.
				if (value!=null && value.Trim()!="")
				{
					filterr=ConstructRegex(value, filterType, ignoresCase);	
				} 
				else 
				{
					// no filter
					filterr=null;
				}

				this.filter=value;
			}
		}

		[Browsable(false)]
		public FileFilter FilterCallback
		{
			get
			{
				return filterCallback;
			}
			set
			{
				filterCallback = value;
			}
		}

		[Description("Controls whether or not dates are taken into consideration when "
			+"performing file comparisons."), DefaultValue(false)]
		[Category("Synchronization")]
		public bool IgnoreDate
		{
			get
			{
				return ignoresDate;
			}
			set
			{
				ignoresDate=value;
			}
		}

		[Description("Causes files to be transferred regardless of date and size.")]
		[DefaultValue(false)]
		[Category("Synchronization")]
		public bool TransferAlways
		{
			get
			{
				return transfersAlways;
			}
			set
			{
				transfersAlways=value;
			}
		}
		
		[Description("If TransferNewOnly is set then only files that do not exist "
			+"on the target file-system will be considered."), DefaultValue(false)]
		[Category("Synchronization")]
		public bool TransferNewOnly
		{
			get
			{
				return newFilesOnly;
			}
			set
			{
				this.newFilesOnly=value;
			}
		}

		[Description("If TransferMatchingOnly is set then only files that exist "
			+"both on the source and target file-systems will be considered."), DefaultValue(false)]
		[Category("Synchronization")]
		public bool TransferMatchingOnly
		{
			get
			{
				return existingOnly;
			}
			set
			{
				this.existingOnly=value;
			}
		}

		[Description("When set, this flag will advise that if a file exists on the "
			+"target but not on the source then that file should be deleted."), DefaultValue(false)]
		[Category("Synchronization")]
		public bool DeleteIfSourceAbsent
		{
			get
			{
				return deleteIfSourceAbsent;
			}
			set
			{
				deleteIfSourceAbsent=value;
			}
		}

		[Description("Causes the local date to be set to that of the remote file "
			+"after download."), DefaultValue(false)]
		[Category("Synchronization")]
		public bool SyncLocalDateAfterDownload
		{
			get
			{
				return syncDate;
			}
			set
			{
				syncDate=value;
			}
		}
		
		[Description("Causes files in subdirectories to be included"), DefaultValue(true)]
		[Category("Synchronization")]
		public bool IncludeSubdirectories
		{
			get
			{
				return descend;
			}
			set
			{
				this.descend=value;
			}
		}

		[Description("Causes synchronization to stop when errors occur."), DefaultValue(true)]
		[Category("Synchronization")]
		public bool StopOnError
		{
			get
			{
				return stopOnError;
			}
			set
			{
				stopOnError=value;
			}
		}

		#endregion

		#region Constructors

		public FTPSyncRules()
		{
		}

		#endregion
		
		#region Internal Accessors

		/// <summary>
		/// Returns the array built by ConstructRegex, or null when no filter has been set.
		/// </summary>
		internal Regex[] GetCompiledFilters()
		{
			return filterr;
		}

		/// <summary>
		/// Preset used when only a direction and recursion are given: TransferAlways skips date and
		/// size checks, and the "*" filter, read as a wildcard, becomes ".*", which matches every
		/// name.
		/// </summary>
		internal static FTPSyncRules FromDirection(
			TransferDirection dir, 
			bool includeSubdirectories)
		{
			FTPSyncRules rules = new FTPSyncRules();
			
			rules.Direction = dir;
			rules.TransferAlways = true;
			rules.FileNameFilter = "*";
			rules.IncludeSubdirectories = includeSubdirectories;
			
			return rules;
		}

    	#endregion

		#region Helper Methods

		/// <summary>
		/// Constructs an array of Regex objects from a string by splitting according
		/// to special characters, escaping any reserved symbols and turning wildcards
		/// into the equivelent expressions.
		/// </summary>
		/// <param name="value">the string to convert</param>
		/// <param name="type">the type of filter (defines whether to convert wildcards)</param>
		/// <param name="ignoreCase">whether or not to ignore case</param>
		/// <returns>an array of Regex objects</returns>
		private Regex[] ConstructRegex(string value, FTPFilterType type, bool ignoreCase)
		{
			// Both ';' and ',' separate entries, so "*.txt;*.log" yields two patterns; two
			// adjacent separators give an empty entry, which compiles to a pattern matching any
			// name.
			string[] strFilters = value.Split(new Char []{';',','});
			Regex[] xiltre = new Regex[strFilters.Length];

			for (int i=0; i<strFilters.Length; i++)
			{
				string filter = strFilters[i];			

				// process wildcards into regular expressions if the filter 
				// type is wildcard
				if (type != FTPFilterType.RegularExpression)
				{

					// Escapes each reserved symbol in turn; for "a.b" the '.' becomes "\." so it
					// matches only a literal dot.
					for (int j=0; j<regexReservedSymbols.Length; j++)
					{
						System.Char c = regexReservedSymbols[j];
						filter = filter.Replace(c.ToString(), "\\" + c);
					}

					// Runs after escaping, since '*' and '?' are not in the reserved list and are
					// left for this step; "*.txt" becomes ".*\.txt" and "?" matches one character.
					filter = filter.Replace("*", ".*");
					filter = filter.Replace("?", ".");
				}

				// In regular-expression mode the entry is passed through unchanged, so an invalid
				// pattern makes the Regex constructor throw, and the exception leaves the property
				// setter before filter and filterr are updated.
				xiltre[i] = new Regex(filter,
					ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
			}
			return xiltre;
		}

    #region ICloneable Members

    public object Clone()
    {
      // MemberwiseClone is shallow: the clone shares the same compiled Regex array and callback
      // delegate, but a later setter call on either object assigns a new array to that object
      // only.
      return this.MemberwiseClone();
    }

    #endregion

		#endregion
	}
}
