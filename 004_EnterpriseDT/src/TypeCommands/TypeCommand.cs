/*
 * Reads the TYPE parameter by its first letter and records image or ASCII on the session through
 * SetCommandBusy. It replies 200 with the bare type letter, or 501 echoing the raw parameter; both
 * replies keep the session's current state.
 */
using System;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using FtpServer.Commands;
using FtpSessions;
using FtpReplies;

namespace TypeCommands
{
	/// <summary>
	/// Handler for the TYPE command.
	/// </summary>
	internal class TypeCommand : FtpCommandBase
	{
		internal TypeCommand(Site site)
			: base(site)
		{
		}

		static internal readonly string TypeVerb = "TYPE";
		static internal string[] TypeVerbs = new string[]{TypeVerb};

		private static string IMAGE_TYPE = "I";
		private static string ASCII_TYPE = "A";

		internal override FtpReply Process(
			FtpSession connection,
			string command,
			string parameter)
		{
			// Matching is case-insensitive and by prefix, so "i", "I 8" and "image" all select
			// image.
			string arg = parameter.ToUpper();

			bool ok = false;
			if (arg.StartsWith(IMAGE_TYPE)) 
			{
				ok = true;
				// The upload handler reads this flag through IsCommandBusy to announce BINARY
				// instead of ASCII.
				connection.SetCommandBusy(true);
				arg = IMAGE_TYPE;
			} 
			else if (arg.StartsWith(ASCII_TYPE)) 
			{
				ok = true;
				connection.SetCommandBusy(false);
				arg = ASCII_TYPE;
			}

			if(ok)
			{
				return CreateResponse(
					connection.GetState(),
					FTPResponseCode.C_200_CommandOK,
					MessageID.TypeSet,
					arg);
			}

			// An empty or unknown type leaves the flag unchanged.
			return CreateResponse(
				connection.GetState(),
				FTPResponseCode.C_501_SyntaxErrorInParameters,
				MessageID.TypeNotUnderstood,
				parameter);
		}
	}

}
