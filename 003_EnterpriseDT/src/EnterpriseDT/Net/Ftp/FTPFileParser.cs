using System.Globalization;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Represents a file-parser, which parses a textual directory listing
	/// retrieved from a remote FTP server into a set of FTPFile objects.
	/// </summary>
	/// <remarks>
	/// Note: no instances of the FTPFileParser class can be created; instead,
	/// you can configure the FTPFileParserFactory (or FTPClient) class(es)
	/// to use different parsers to accomodate for parsing different directory
	/// listing formats.
	///
	/// Also, the FTPClient class will attempt to automatically detect what
	/// server it is connecting to, in order to select the proper parser. This
	/// auto-detect feature can be turned off at any time.
	/// </remarks>
	public abstract class FTPFileParser
	{
		/// <summary>
		/// Creates a new instance of an <code>FTPFileParser</code> capable
		/// of parsing a directory listing and returning a set of FTPFile
		/// objects.
		/// </summary>
		protected FTPFileParser()
		{
		}

		/// <summary>
		/// Parses a single line from a directory listing.
		/// </summary>
		/// <param name="raw">The raw string line to parse</param>
		/// <returns>An FTPFile object representing the file</returns>
		public abstract FTPFile Parse(string raw);

		/// <summary>
		/// Indicates whether or not the times in the directory listing
		/// include seconds.
		/// </summary>
		/// <returns>true if the date objects include seconds.</returns>
		public abstract bool TimeIncludesSeconds { get; }

    /// <summary>
    /// The culture used by the parser.
    /// </summary>
    private CultureInfo culture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Gets or sets the culture used for parsing. This culture provides format information
    /// used for parsing dates and times. The default value is CultureInfo.InvariantCulture.
    /// </summary>
    public CultureInfo ParsingCulture
    {
      // The getter and setter do no checking; a null set here is stored and returned as given.
      get
      {
        // Defaults to the invariant culture, so dates are read the same way whatever the machine's
        // regional settings, until a caller sets another culture.
        return culture;
      }
      set
      {
        culture = value;
      }
    }
    
		/// <summary>
		/// Indicates if an FTP directory listing is valid for this FTPFileParser.
		/// </summary>
		/// <param name="listing">The directory listing</param>
		/// <returns>
		/// true if the listing is valid for this parser</returns>
		public virtual bool IsValidFormat(string[] listing)
		{
			// a default implementation that accepts no listing
			return false;
		}

		/// <summary>
		/// Overrride this method if the FTPFileParser will be parsing dirsings
		/// for which a single file/directory may span one or more lines. A
		/// typical scenario would be for directory listings containing very
		/// long file/directory names such that the server must wrap the entry
		/// onto the next line.
		/// </summary>
		/// <returns>
		/// bool
		/// </returns>
		public virtual bool IsMultiLine() 
		{
			// Returning false means each line of a listing is parsed as one whole entry. A parser
			// whose entries can wrap onto following lines must override this and return true.
			return false;
		}
	}
}
