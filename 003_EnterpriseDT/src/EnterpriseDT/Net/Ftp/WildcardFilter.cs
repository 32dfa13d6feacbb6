using System;
using System.Collections;
using System.Text;

namespace EnterpriseDT.Net.Ftp
{
  /// <summary>
  /// Wildcard filter for file names. Can be used directly, using the <see cref="Accept(string)"/> method. <br />
  /// <br />
  /// Wildcard matching is case-insensitive by default. 
  /// Wildcards supported are '*' and '?'; * matches 0 or more characters, ? matches 1
  /// character exactly. Eg. "myfile.???" matches all files with a 3-letter
  /// extension.
  /// <br /><br />
  /// </summary>
  public class WildcardFilter
  {
    /// <summary>
    /// Wildcard matching "anything zero or more" character. Currently this is *.
    /// </summary>
    private static char WILDCARD_ANY_CHARS    = '*';
    /// <summary>
    /// String wildcard matching "anything zero or more" character. Currently this is *.
    /// </summary>
    private static string WILDCARD_ANY_CHARS_STR  = new string(WILDCARD_ANY_CHARS, 1);

    /// <summary>
    /// Wildcard matching any 1 character. Currently this is ?.
    /// </summary>
    private static char WILDCARD_ANY_CHAR   = '?';
    /// <summary>
    /// String wildcard matching any 1 character. Currently this is ?.
    /// </summary>
    private static string WILDCARD_ANY_CHAR_STR = new string(WILDCARD_ANY_CHAR, 1);

    /// <summary>
    /// Array of characters this filter object recognises as wildcards.
    /// </summary>
    public static char[]  WILDCARDS = new char[]{WILDCARD_ANY_CHARS, WILDCARD_ANY_CHAR};

    /// <summary>
    /// The original wildcard used to create this filter.
    /// </summary>
    private string  wildcard      = null;
    /// <summary>
    /// The tokens that the filter will split the file name into.
    /// </summary>
    private string[] tokens       = null;
    /// <summary>
    /// true if the filter is to ignore case, false otherwise.
    /// </summary>
    private bool uppercase          = true;
    /// <summary>
    /// true if folders match the filter, false otherwise.
    /// </summary>
    private bool includeDirs        = true;

    /// <summary>
    /// Constructor matching everything.
    /// </summary>
    private WildcardFilter()
    {
      // The private default filter uses the pattern "*", which matches every name.
      Init(WILDCARD_ANY_CHARS_STR);
    }

    /// <summary>
    /// Create a new wildcard filter with the supplied wildcard. See
    /// the class description for details on usage.
    /// </summary>
    /// <param name="wildcard"> The wildcard. </param>
    /// <seealso cref="WildcardFilter.IgnoreCase"/>
    public WildcardFilter(string wildcard)
    {
      Init(wildcard);
    }

    /// <summary>
    /// The wildcard used to create this filter.
    /// </summary>
    /// <value> The wildcard being used in this filter. </value>
    public string Wildcard { get { return wildcard; } }
    /// <summary>
    /// When true, wildcard matching is performed in a case-insensitive fashion.
    /// Defaults to true.
    /// </summary>
    /// <value> true for case-insensitive matching, false otherwise. </value>
    public bool IgnoreCase
    {
      get { return uppercase; }
      set
      {
        uppercase = value;
        // Literal tokens are upper-cased when they are built, so changing the case mode has to
        // rebuild them. Otherwise they would be compared against a name cased the other way.
        if (wildcard != null) tokens = Tokenise(wildcard);
      }
    }

    /// <summary>
    /// Initialise this object.
    /// </summary>
    /// <param name="wildcard"> The wildcard glob to search for. </param>
    private void Init(string wildcard)
    {
      this.wildcard = wildcard;
      this.tokens   = Tokenise(wildcard);
    }

    /// <summary>
    /// Called by framework to test whether a file is to be included,
    /// based on the wildcard.
    /// </summary>
    /// <param name="file">The file to include or not.</param>
    /// <returns>true if the filter is set to accept the file, false otherwise.</returns>
    public bool Accept(FTPFile file)
    {
      // While includeDirs is set, folders pass without their name being checked.
      if (file.Dir && includeDirs) return true;
      return Accept(file.Name);
    }

    /// <summary>
    /// Called by framework to test whether a filename is to be included,
    /// based on the current wildcard.
    /// </summary>
    /// <param name="name">The filename.</param>
    /// <returns>true if the filter is set to accept the filename, false otherwise.</returns>
    public bool Accept(string name)
    {
      if (wildcard == null) return false;
      // Tokenise has already upper-cased the literal tokens, so the name must be upper-cased the
      // same way before comparing.
      if (uppercase) name = name.ToUpper();

      int     i, j = 0;
      bool    star = false;
      // The loop ends when either the tokens or the name run out. j is the current position in the
      // name, and star records that the previous token was '*'.
      for (i = 0; i < tokens.Length && j < name.Length; ++ i)
      {
        if (tokens[i].Equals(WILDCARD_ANY_CHARS_STR)) star = true;
        else if (tokens[i].Equals(WILDCARD_ANY_CHAR_STR)) { ++ j; star = false; }
        else 
        {
          // With no '*' before it, a literal must start exactly at j. After a '*', the first
          // occurrence at or after j is taken.
          if (!star) 
          { if (!name.Substring(j).StartsWith(tokens[i])) return false; }
          else 
          {
            int k = (i == tokens.Length - 1) ? name.LastIndexOf(tokens[i]) : name.IndexOf(tokens[i], j);
            if (k < j) return false;
            j = k;
          }
          j    += tokens[i].Length;
          star  = false;
        }
      }
      // If the name ran out before the tokens, only one trailing '*' may remain. For example,
      // "abc*" accepts "abc".
      if (i < tokens.Length) 
      {
        if (i+1 != tokens.Length) return false;
        if (!tokens[i].Equals(WILDCARD_ANY_CHARS_STR)) return false;
      }
      // Leftover name characters are allowed only when the last token was '*'. For example,
      // "MYFILE.???" gives tokens "MYFILE.", "?", "?", "?", and "myfile.txt" ends with j = 10, the
      // full name length, so it is accepted.
      if (j < name.Length && !star) return false;
      return true;
    }

    /// <summary>
    /// Split the supplied string into its component pieces, based upon
    /// the wildcards in the match string.
    /// </summary>
    /// <param name="match"> The string to split. </param>
    /// <returns>An array of Strings, split by wildcard. </returns>
    private string[] Tokenise(string match)
    {
      ArrayList   list = new ArrayList();
      StringBuilder   sb = new StringBuilder();
      
      // Runs of ordinary characters become one token, and each wildcard becomes a token of its
      // own. For example, "a*b?" gives "A", "*", "B", "?" when ignoring case.
      for (int i = 0; i < match.Length; ++ i)
      {
        char c = match[i];
        if (c == WILDCARD_ANY_CHARS || c == WILDCARD_ANY_CHAR)
        {
          if (sb.Length > 0) 
          {
            string token = sb.ToString();
            if (uppercase) token = token.ToUpper();
            list.Add(token);
            sb = new StringBuilder();
          }

          // add wildcard...
          list.Add(new string(c, 1));
        }
        else sb.Append(c);
      }
      // This flushes the literal run left after the last wildcard.
      if (sb.Length > 0) 
      {
        string token = sb.ToString();
        if (uppercase) token = token.ToUpper();
        list.Add(token);
      }

      return list.ToArray(typeof(string)) as string[];
    }

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>The string representation.</returns>
		public override string ToString()
		{
			return "WildcardFilter(" + wildcard + ")";
		}
	}

}
