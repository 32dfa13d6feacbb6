using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// The event-handler argument object, encapsulating all the stuff
	/// you need to know when an FTPClient object has loaded or saved its state.
	/// </summary>
	public class FTPLoadSaveEventArgs : FTPEventArgs
	{
		/// <summary>
		/// constructs a LoadSaveEventArgs object using the supplied
		/// LoadSaveType
		/// </summary>
		internal FTPLoadSaveEventArgs(LoadSaveType type, String fileName)
		{
			// The constructor is internal, so only this assembly creates these events. Listeners
			// can read Type and FileName but cannot change them.
			theType = type;
			theFileName = fileName;
		}

		/// <summary>
		/// returns the type of operation go on, either load or save
		/// </summary>
		public LoadSaveType Type
		{
			get
			{
				return theType;
			}
		}

		/// <summary>
		/// returns the symbolic name of the file which was just loaded or saved
		/// </summary>
		public string FileName
		{
			get
			{
				// Returned exactly as passed to the constructor, with no check for null.
				return theFileName;
			}
		}

		/// <summary>
		/// enumerated type defining constants for the different possible
		/// LoadeSave types. This should be treated as an enumeration
		/// </summary>
		public enum LoadSaveType 
		{ 
			/// <summary>
			/// The load operation was performed.
			/// </summary>
			Load = 0, 

			/// <summary>
			/// The save operation was performed.
			/// </summary>
			Save = 1,

			Clear = 2
		}
		
		/// <summary>
		/// stores the way the file was either loaded or saved
		/// </summary>
		private LoadSaveType theType;

		/// <summary>
		/// stores the file-name
		/// </summary>
		private string theFileName;
	}
}
