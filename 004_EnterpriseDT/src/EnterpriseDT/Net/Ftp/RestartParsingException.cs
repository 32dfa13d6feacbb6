#region Using directives

using System;
using System.Runtime.CompilerServices;

#endregion

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Exception thrown when parsing of a file list fails and 
    /// indicates that a request to re-list and reparse should be made.
	/// </summary>
    [Serializable]
	public class RestartParsingException : ApplicationException
	{
        /// <summary>
        /// Constructor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RestartParsingException() { }
    }
}
