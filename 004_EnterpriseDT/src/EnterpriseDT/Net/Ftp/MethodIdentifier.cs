using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Names the operations that can run as asynchronous tasks. A task finds the method to run by
	/// the MethodIdentifierAttribute that carries its identifier and argument types.
	/// </summary>
	public enum MethodIdentifier
	{
		Connect,
		Close,
		Login,
		SendUserName,
		SendPassword,
		ResumeTransfer,
		ResumeNextTransfer,
		ResumeNextDownload,
		TransferFileFXP,
		UploadStream,
		UploadByteArray,
		UploadFile,
		UploadDirectory,
		UploadMultiple,
		DownloadStream,
		DownloadByteArray,
		DownloadFile,
		DownloadDirectory,
		DownloadMultiple,
		DeleteFile,
		DeleteDirectory,
		DeleteMultipleFiles,
		DeleteDirectoryTree,
		Synchronize,
		InvokeSiteCommand,
		InvokeFTPCommand,
		InvokeCommandSSH,
		InvokeAdminCommand,
		GetFeatures,
		GetSystemType,
		GetCommandHelp,
		GetFileInfos,
		GetFiles,
		CreateDirectory,
		GetWorkingDirectory,
		ChangeWorkingDirectory,
		ChangeWorkingDirectoryUp,
		RenameFile,
		GetSize,
		Exists,
		DirectoryExists,
		GetLastWriteTime,
		ChangeMode,
		ChangeOwner,
		ChangeGroup,
		CreateSymbolicLink
	}

	/// <summary>
	/// Marks a method as the one an asynchronous task with the given identifier and argument
	/// types runs.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
	public class MethodIdentifierAttribute : Attribute
	{
		private MethodIdentifier identifier;
		private Type[] argumentTypes;

		/// <summary>Marks a method for the identifier with the given argument types.</summary>
		public MethodIdentifierAttribute(MethodIdentifier identifier, params Type[] argumentTypes)
		{
			this.identifier = identifier;
			this.argumentTypes = argumentTypes == null ? new Type[0] : argumentTypes;
		}

		/// <summary>The operation.</summary>
		public MethodIdentifier Identifier
		{
			get { return identifier; }
		}

		/// <summary>Types of the method's arguments, in order.</summary>
		public Type[] ArgumentTypes
		{
			get { return argumentTypes; }
		}
	}
}
