/*
 * Names the numeric FTP server reply codes, and each member's value is the three-digit code
 * itself, so casting a member to int gives the number a reply line starts with. Members are
 * grouped by first digit: 1 preliminary, 2 completion, 3 intermediate, 4 transient failure, 5
 * permanent failure.
 */
namespace EnterpriseDT.Net.FtpServer.Ftp
{
	internal enum FTPResponseCode
	{
		/// <summary>
		/// Zero falls outside every reply class and is the enum's default value.
		/// </summary>
		C_000_Undefined									= 0,

		//Positive Preliminary reply					= 1yz,

		C_110_RestartMarkerReply						= 110,
		C_120_ServiceReadyInNMinutes					= 120,
		C_125_DataConnectionAlreadyOpen					= 125,
		C_150_FileStatusOK								= 150,

		//Positive Completion reply						= 2yz,

		C_200_CommandOK									= 200,
		/// <summary>
		/// Distinct from the 502 member below, because 202 is a positive completion reply.
		/// </summary>
		C_202_CommandNotImplemented						= 202,
		C_211_SystemStatus								= 211,
		C_212_DirectoryStatus							= 212,
		C_213_FileStatus								= 213,
		C_214_HelpMessage								= 214,
		C_215_SystemType								= 215,
		C_220_ServiceReady								= 220,
		C_221_ClosingControlConnection					= 221,
		C_225_DataConnectionOpen						= 225,
		C_226_ClosingDataConnection						= 226,
		C_227_EnteringPassiveMode						= 227,
		C_230_UserLoggedIn								= 230,
		C_234_AuthSuccessful							= 234,
		C_250_RequestedFileActionOK						= 250,
		C_257_FileCreated								= 257,

		//Positive Intermediate reply					= 3yz,

		C_331_UserNameOKNeedPassword					= 331,
		C_332_NeedAccountForLogin						= 332,
		C_350_RequestedFileActionPendingFurtherInformation					
														= 350,

		//Transient Negative Completion reply			= 4yz,

		C_421_ServiceNotAvailable						= 421,
		C_425_CantOpenDataConnection					= 425,
		C_426_ConnectionClosedTransferAborted			= 426,
		C_431_ResourceUnavailable						= 431,
		C_450_FileBusy									= 450,
		C_451_ErrorInProcessing							= 451,
		C_452_InsufficientStorageSpace					= 452,

		//Permanent Negative Completion reply			= 5yz,

		//Syntax

		C_500_SyntaxErrorCommandUnrecognized			= 500,
		C_501_SyntaxErrorInParameters					= 501,
		C_502_CommandNotImplemented						= 502,
		C_503_BadSequenceOfCommands						= 503,
		C_504_CommandNotImplementedForParameter			= 504,

		C_530_NotLoggedIn								= 530,
		C_532_NeedAccountForStoringFiles				= 532,
		C_533_CommandProtectionLevelDenied				= 533,
		C_536_RequestedProtLevelNotSupported			= 536,

		/// <summary>
		/// Shares 550 with the next member, so converting 550 to this enum cannot tell the two
		/// apart, and its name lookup returns only one of them.
		/// </summary>
		C_550_TLSRequired								= 550,
		C_550_FileNotAccessible							= 550,
		C_551_PageTypeUnknown							= 551,
		C_552_ExceededStorageAllocation					= 552,
		C_553_FileNameNotallowed						= 553
	}
}
