/*
 * Defines a closed set of three directory-listing formats, each with an identifier, a display name
 * and a code string. They are created once in the static constructor and looked up by identifier
 * through Parse.
 */
using System;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Core;

namespace ListingFormats
{
	internal class ListingFormat
	{
		private static ListingFormat _DEFAULT, _WINDOWS, _FILENAME;
		private static List<ListingFormat> _ALL = new List<ListingFormat>();

		private String _id, _name, _code;

		static ListingFormat()
		{
			_WINDOWS = new ListingFormat("WINDOWS", "Windows", "Windows_NT");
			// The Unix instance also serves as the default, so DEFAULT and UNIX return the same
			// object.
			_DEFAULT = new ListingFormat("UNIX", "Unix", "UNIX Type: L8");
			_FILENAME = new ListingFormat("FILENAME", "FilenameOnly", "");

			_ALL.Add(_WINDOWS);
			_ALL.Add(_DEFAULT);
			_ALL.Add(_FILENAME);
		}

		private ListingFormat(String ID, String name, String code)
		{
			this._id = ID;
			this._name = name;
			this._code = code;
		}

		public static ListingFormat WINDOWS
		{
			get { return _WINDOWS; }
		}

		public static ListingFormat UNIX
		{
			get { return _DEFAULT; }
		}

		public static ListingFormat FILENAME
		{
			get { return _FILENAME; }
		}

		public static ListingFormat DEFAULT
		{
			get { return _DEFAULT; }
		}

		public String Id
		{
			get { return _id; }
		}

		public String Name
		{
			get { return _name; }
		}

		public String Code
		{
			get { return _code; }
		}

		/// <summary>
		/// Matches are exact and case-sensitive, so "unix" or a null ID falls through to the
		/// exception.
		/// </summary>
		public static ListingFormat Parse(String ID)
		{
			if (ID == _WINDOWS.Id) return _WINDOWS;
			if (ID == _DEFAULT.Id) return _DEFAULT;
			if (ID == _FILENAME.Id) return _FILENAME;

			throw new ServerErrorException("Unknown listing-format: {0}", ID);
		}

		/// <summary>
		/// Order is Windows, Unix, Filename, as added in the static constructor.
		/// </summary>
		public static List<ListingFormat> All
		{
			get
			{
				return _ALL;
			}
		}
	}
}
