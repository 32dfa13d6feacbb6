using System;
using Logger = EnterpriseDT.Util.Debug.Logger;
using System.IO;
using System.Collections;
using System.Runtime.CompilerServices;
using PathUtil = EnterpriseDT.Util.PathUtil;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary> AbstractRecursiveOperations provides the recursive file transfer operations for a protocol. 
	/// These include putting or getting a directory tree, or selected 
	/// files within it.
	/// </summary>
	public abstract class AbstractRecursiveOperations
	{
		/// <returns> the countBeforeSleep
		/// </returns>
		/// <summary> Number of operations (file gets and puts)
		/// to wait before sleeping
		/// </summary>
		/// <param name="countBeforeSleep">the countBeforeSleep to set
		/// </param>
		public int CountBeforeSleep
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return countBeforeSleep;
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.countBeforeSleep = value;
			}
			
		}
		/// <returns> true if sleeps between operations, false otherwise
		/// </returns>
		/// <summary> Setter for sleep enabled mode
		/// </summary>
		/// <param name="sleepEnabled">if set to <code>true</code> then sleep enabled
		/// </param>
		public bool SleepEnabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return sleepEnabled;
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.sleepEnabled = value;
			}
			
		}
		/// <returns> the time (sec) to sleep for when it sleeps
		/// </returns>
		/// <summary> Time that sync will sleep for to allow
		/// other processes to use the same user account. Value
		/// set in seconds. 
		/// </summary>
		/// <param name="sleepTime">sleep time in seconds
		/// </param>
		public int SleepTime
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return sleepTime;
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.sleepTime = value;
			}
			
		}
		private Logger log;
		private static readonly string DOT = ".";
		private static readonly string DOTDOT = "..";
		private bool sleepEnabled = false;
		private int countBeforeSleep;
		private int sleepTime;
		private int countCurrent = 0;
		private bool cancelled = false;
		private object cancelLock;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected AbstractRecursiveOperations()
		{
			log = Logger.GetLogger("RecursiveOperations");
			// By default a pause comes after 100 counted operations and lasts 60 seconds. Pausing
			// stays off until SleepEnabled is set.
			countBeforeSleep = 100;
			sleepTime = 60;
			cancelLock = new object();
		}
		
		/// <summary> Get dir details (not including subdirectories)</summary>
		/// <param name="remoteDir">remote directory to list
		/// </param>
		/// <returns> array of file details
		/// </returns>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException negative reply </throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FTPFile[] DirDetails(System.String remoteDir)
		{
			log.Debug("DirDetails(" + remoteDir + ")");
			return DirDetails(remoteDir, (string)null);
		}
		
		/// <summary> Get dir details (not including subdirectories)</summary>
		/// <param name="remoteDir">remote directory to list
		/// </param>
		/// <param name="wildcard">wildcard filter for filenames
		/// </param>
		/// <returns> array of file details
		/// </returns>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException negative reply </throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FTPFile[] DirDetails(System.String remoteDir, System.String wildcard)
		{			
			log.Debug("DirDetails(" + remoteDir + "," + wildcard + ")");
			// Null, blank or "." means list the current directory, so no change of directory is
			// made and none is undone.
			bool doCd = remoteDir != null && remoteDir.Trim() != "" && !remoteDir.Equals(DOT);
			// The directory is saved before changing, so the caller's working directory is
			// restored after the recursion.
			System.String oldDir = GetCurrentDirectory();
			if (doCd)
				ChangeWorkingDirectory(remoteDir);
			// A null wildcard lists everything.
			FTPFile[] files = Dir(wildcard != null? wildcard : "");
			for (int i = 0; i < files.Length; i++)
			{
				ThrottleIfNeeded();
				CheckCancelled();
				if (files[i].Dir)
				{
					if (IsValidDirectoryName(files[i].Name))
					{
						// The child is entered by its bare name because this level is now the
						// working directory.
						files[i].Children = DirDetails(files[i].Name, wildcard);
						for (int j = 0; j < files[i].Children.Length; j++)
						{
							// A directory's size becomes its listed size plus the totals of its
							// children. If the children total 10 and 20 bytes, the size grows by
							// 30, and this repeats at every level up.
							files[i].Size += files[i].Children[j].Size;
						}
					}
				}
			}
			if (doCd)
				ChangeWorkingDirectory(oldDir);
			return files;
		}
		
		/// <summary> Get dir details, recording errors per directory
		/// 
		/// </summary>
		/// <param name="remoteDir">remote directory to list
		/// </param>
		/// <param name="wildcard">wildcard for filename matching
		/// </param>
		/// <param name="exceptions">errors keyed by directory
		/// </param>
		/// <returns> array of file details
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal FTPFile[] GetDirDetailsWithErrors(System.String remoteDir, System.String wildcard, System.Collections.Hashtable exceptions)
		{
			// At the top level, the directory being listed also serves as the key for its own
			// errors.
			return DirDetails(remoteDir, remoteDir, wildcard, exceptions);
		}
		
		/// <summary> Get dir details</summary>
		/// <param name="remoteParentDir"> parent remote directory
		/// </param>
		/// <param name="remoteDir">      remote directory to list
		/// </param>
		/// <param name="wildcard">       wildcard for filename matching
		/// </param>
		/// <returns> array of file details
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal FTPFile[] DirDetails(System.String remoteParentDir, System.String remoteDir, System.String wildcard, System.Collections.Hashtable exceptions)
		{			
			log.Debug("DirDetails(" + remoteParentDir + "," + wildcard + ")");
			// change to the directory if given
			System.String oldDir = null;
			try
			{
				if (remoteDir != null && remoteDir.Trim() != "" && !remoteDir.Equals(DOT))
				{
					oldDir = GetCurrentDirectory();
					ChangeWorkingDirectory(remoteDir);
				}
			}
			catch (System.Exception ex)
			{
				// If the directory cannot be entered, the error is recorded under its full path.
				// The caller gets an empty listing so the walk can continue with sibling
				// directories.
				exceptions[remoteParentDir] = ex;
				return new FTPFile[0];
			}
			
			FTPFile[] files;
			try
			{
				files = Dir(wildcard != null? wildcard : "");
				for (int i = 0; i < files.Length; i++)
				{
					ThrottleIfNeeded();
					CheckCancelled();
					if (files[i].Dir)
					{
						if (IsValidDirectoryName(files[i].Name))
						{
							// The first argument is the full path, used only as the error key. The
							// second is the name relative to the directory already entered.
							files[i].Children = DirDetails(PathUtil.Combine(remoteParentDir, files[i].Name), files[i].Name, wildcard, exceptions);
							for (int j = 0; j < files[i].Children.Length; j++)
							{
								files[i].Size += files[i].Children[j].Size;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A failure while listing or descending replaces this whole level with an empty
				// array. Errors from deeper levels are already recorded under their own paths, and
				// a later error for the same key overwrites an earlier one.
				exceptions[remoteParentDir] = ex;
				files = new FTPFile[0];
			}
			// oldDir is set only when a change of directory happened. This restores the directory
			// even after a listing error, because that error was caught above.
			if (oldDir != null)
				ChangeWorkingDirectory(oldDir);
			return files;
		}
		
		/// <summary> Recursive dir listing that removes references
		/// to the . and .. directories
		/// </summary>
		/// <param name="remoteDir"> starting directory
		/// </param>
		/// <param name="wildcard">  regexp to match
		/// </param>
		/// <returns> the listing of the starting directory
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private FTPFile[] RecursiveDirList(System.String remoteDir, System.String wildcard)
		{			
			System.String oldDir = GetCurrentDirectory();
			ChangeWorkingDirectory(remoteDir);
			
			FTPFile[] files = Dir(wildcard != null? wildcard : "");
			for (int i = 0; i < files.Length; i++)
			{
				ThrottleIfNeeded();
				CheckCancelled();
				if (files[i].Dir)
				{
					if (IsValidDirectoryName(files[i].Name))
					{
						files[i].Children = RecursiveDirList(files[i].Name, wildcard);
						for (int j = 0; j < files[i].Children.Length; j++)
						{
							files[i].Size += files[i].Children[j].Size;
						}
					}
				}
			}
			
			ChangeWorkingDirectory(oldDir);
			return files;
		}
		
		/// <summary> List all files and directories in a local directory
		/// 
		/// </summary>
		/// <param name="localDir">            directory to list
		/// </param>
		/// <param name="includeSubdirectories">true if subdirectories to be included in listing
		/// </param>
		/// <returns> List of files
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FTPFile[] LocalDirDetails(System.String localDir, bool includeSubdirectories)
		{
			log.Debug("LocalDirDetails(" + localDir + "," + includeSubdirectories + ")");
			// Local listing neither counts operations nor throttles; only subdirectories check for
			// cancellation.
			ArrayList results = new ArrayList();
			
			// ensure local dir is absolute
			if (!System.IO.Path.IsPathRooted(localDir))
				localDir = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), localDir);
			
			// create the listing of files
			System.String[] _files = System.IO.Directory.GetFiles(localDir);
			// Directory.GetFiles returns full paths, so combining them with localDir leaves each
			// path unchanged.
			for (int i = 0; i < _files.Length; i++)
			{
				System.IO.FileInfo f = new System.IO.FileInfo(System.IO.Path.Combine(localDir, _files[i]));
				results.Add(new FTPFile(f.Name, f.Length, false, f.LastWriteTime, f.FullName));
			}
			
			// now the directories
			if (includeSubdirectories)
			{
				System.String[] subdirs = System.IO.Directory.GetDirectories(localDir);
				for (int i = 0; i < subdirs.Length; i++)
				{
					CheckCancelled();
					System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(System.IO.Path.Combine(localDir, subdirs[i]));
					FTPFile ftpDir = new FTPFile(d.Name, 0, true, d.LastWriteTime, d.FullName);
					// Subdirectories are always listed recursively here, whatever the caller asked
					// for below the first level.
					ftpDir.Children = LocalDirDetails(d.FullName, true);
					for (int j = 0; j < ftpDir.Children.Length; j++)
					{
						// A local directory starts at size 0, so its size is the sum of everything
						// beneath it.
						ftpDir.Size += ftpDir.Children[j].Size;
					}
					results.Add(ftpDir);
				}
			}
			return (FTPFile[]) results.ToArray(typeof(FTPFile));
		}
		
		/// <summary> Delete a remote directory, assumes all files and subdirectories
		/// are readable
		/// 
		/// </summary>
		/// <param name="remoteDir">the directory to delete</param>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Delete(System.String remoteDir)
		{
			log.Debug("Delete(" + remoteDir + ")");
			
			// The listing is taken by passing the name before entering the directory. Entries are
			// then deleted by their names relative to it.
			FTPFile[] children = Dir(remoteDir);
			System.String oldDir = GetCurrentDirectory();
			ChangeWorkingDirectory(remoteDir);
			
			for (int i = 0; i < children.Length; i++)
			{
				CheckCancelled();
				if (IsValidDirectoryName(children[i].Name))
				{
					if (children[i].Dir)
					{
						// Directories are emptied depth-first before being removed.
						RecursiveDelete(children[i].Name);
					}
					else
					{
						DeleteFile(children[i].Name);
					}
				}
			}
			
			// delete the original directory
			ChangeWorkingDirectory(oldDir);
			// The directory itself is removed last, after its contents and after returning to its
			// parent, because remoteDir is a name relative to that parent.
			DeleteDirectory(remoteDir);
		}
		
		/// <summary> Delete a remote directory, assumes all files and subdirectories
		/// are readable
		/// 
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RecursiveDelete(System.String remoteDir)
		{
			FTPFile[] children = Dir(remoteDir);
			System.String oldDir = GetCurrentDirectory();
			ChangeWorkingDirectory(remoteDir);
			
			for (int i = 0; i < children.Length; i++)
			{
				CheckCancelled();
				if (IsValidDirectoryName(children[i].Name))
				{
					if (children[i].Dir)
					{
						RecursiveDelete(children[i].Name);
					}
					else
					{
						DeleteFile(children[i].Name);
					}
				}
			}
			
			// delete the original directory
			ChangeWorkingDirectory(oldDir);
			// As in Delete, contents go first, then the directory by its name relative to the
			// parent.
			DeleteDirectory(remoteDir);
		}
		
		/// <summary> Delete files in current directory that match the expression</summary>
		/// <param name="wildcard">  
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteFilesCurrentDir(System.String wildcard)
		{
			log.Debug("DeleteFilesCurrentDir(" + wildcard + ")");
			WildcardFilter filter = new WildcardFilter(wildcard);
			DeleteFilesCurrentDir(new FileFilter(filter.Accept));
		}
		
		/// <summary> Delete files in current directory that are accepted by the filter
		/// </summary>
		/// <param name="filter">    the filter for including a file or not
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteFilesCurrentDir(FileFilter filter)
		{
			// Only files in the current directory are considered; subdirectories are left alone.
			FTPFile[] files = Dir("");
			for (int i = 0; i < files.Length; i++)
			{
				CheckCancelled();
				if (!files[i].Dir)
				{
					if (filter.Invoke(files[i]))
					{
						DeleteFile(files[i].Name);
					}
				}
			}
		}
		
		/// <summary> Delete files 
		/// 
		/// </summary>
		/// <param name="remoteDir"> starting directory
		/// </param>
		/// <param name="wildcard">  include file filter
		/// </param>
		/// <param name="recurse">   true if sub directories to be traversed
		/// </param>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void  DeleteFiles(System.String remoteDir, System.String wildcard, bool recurse)
		{
			log.Debug("DeleteFiles(" + remoteDir + "," + wildcard + "," + recurse + ")");
			WildcardFilter filter = new WildcardFilter(wildcard);
			DeleteFiles(remoteDir, new FileFilter(filter.Accept), recurse);
		}
		
		/// <summary> Recursive delete
		/// 
		/// </summary>
		/// <param name="remoteDir"> starting dir on remote
		/// </param>
		/// <param name="filter">    regexp matcher for filtering
		/// </param>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteFiles(System.String remoteDir, FileFilter filter, bool recurse)
		{
			log.Debug("DeleteFiles(" + remoteDir + "," + filter.ToString() + "," + recurse + ")");
			// Null, blank or "." means the current directory is used as it is.
			bool doCd = remoteDir != null && remoteDir.Trim() != "" && !remoteDir.Equals(DOT);
			if (!recurse)
			{
				System.String oldDir = GetCurrentDirectory();
				if (doCd)
					ChangeWorkingDirectory(remoteDir);
				DeleteFilesCurrentDir(filter);
				if (doCd)
					ChangeWorkingDirectory(oldDir);
			}
			else
			{
				// Recursive deletion walks the tree but never removes directories.
				DeleteFiles(remoteDir, filter);
			}
		}
		
		/// <summary> Recursive delete
		/// 
		/// </summary>
		/// <param name="remoteDir"> starting dir on remote
		/// </param>
		/// <param name="wildcard">  regexp to match file names
		/// </param>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteFiles(System.String remoteDir, System.String wildcard)
		{
			log.Debug("DeleteFiles(" + remoteDir + "," + wildcard + ")");
			WildcardFilter filter = new WildcardFilter(wildcard);
			DeleteFiles(remoteDir, new FileFilter(filter.Accept));
		}
		
		/// <summary> Recursive delete
		/// 
		/// </summary>
		/// <param name="remoteDir"> starting dir on remote
		/// </param>
		/// <param name="filter">    existence of file name in filter indicates to delete
		/// </param>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void  DeleteFiles(System.String remoteDir, FileFilter filter)
		{
			log.Debug("DeleteFiles(" + remoteDir + "," + filter.ToString() + ")");
			bool doCd = remoteDir != null && remoteDir.Trim() != "" && !remoteDir.Equals(DOT);
			System.String oldDir = GetCurrentDirectory();
			if (doCd)
				ChangeWorkingDirectory(remoteDir);
			
			FTPFile[] files = Dir("");
			for (int i = 0; i < files.Length; i++)
			{
				CheckCancelled();
				if (IsValidDirectoryName(files[i].Name))
				{
					if (files[i].Dir)
					{
						// Directories are always descended regardless of the filter and are never
						// removed here. Only files the filter accepts are deleted.
						RecursiveDelete(files[i].Name, filter);
					}
					else
					{
						if (filter.Invoke(files[i]))
						{
							DeleteFile(files[i].Name);
						}
					}
				}
			}
			if (doCd)
				ChangeWorkingDirectory(oldDir);
		}
		
		/// <summary> Recursively delete files accepted by the filter, starting
		/// in the given remote directory.
		/// </summary>
		/// <param name="remoteDir">
		/// </param>
		/// <param name="filter">
		/// </param>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RecursiveDelete(System.String remoteDir, FileFilter filter)
		{
			System.String oldDir = GetCurrentDirectory();
			ChangeWorkingDirectory(remoteDir);
			
			FTPFile[] files = Dir("");
			for (int i = 0; i < files.Length; i++)
			{
				CheckCancelled();
				if (IsValidDirectoryName(files[i].Name))
				{
					if (files[i].Dir)
					{
						RecursiveDelete(files[i].Name, filter);
					}
					else
					{
						if (filter.Invoke(files[i]))
						{
							DeleteFile(files[i].Name);
						}
					}
				}
			}
			
			ChangeWorkingDirectory(oldDir);
		}
		
		/// <summary> Gets files from the current remote directory, put them into localDir, 
		/// creating it if needed. 
		/// </summary>
		/// <param name="localDir">  local directory to place files in
		/// </param>
		/// <param name="wildcard">  file filter
		/// </param>
		/// <param name="detectTransferMode">detect transfer mode upon transfer if the flag is set
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GetFilesFromCurrentDir(System.String localDir, System.String wildcard, bool detectTransferMode)
		{			
			log.Debug("GetFilesFromCurrentDir(" + localDir + "," + wildcard + "," + detectTransferMode + ")");
			WildcardFilter filter = new WildcardFilter(wildcard);
			GetFilesFromCurrentDir(localDir, new FileFilter(filter.Accept), detectTransferMode);
		}

		/// <summary> Gets files from the current remote directory, put them into localDir, 
		/// creating it if needed. Filters file names
		/// using the given filter.
		/// </summary>
		/// <param name="localDir">
		/// </param>
		/// <param name="filter">
		/// </param>
		/// <param name="detectTransferMode">detect transfer mode upon transfer if the flag is set
		/// </param>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GetFilesFromCurrentDir(System.String localDir, FileFilter filter, bool detectTransferMode)
		{
			log.Debug("GetFilesFromCurrentDir(" + localDir + "," + filter.ToString() + "," + detectTransferMode + ")");
			System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(localDir);
			// The local directory is created if missing before any download.
			dir.Create();
			FTPFile[] files = Dir("");
			for (int i = 0; i < files.Length; i++)
			{
				ThrottleIfNeeded();
				CheckCancelled();
				// Only files are downloaded here; subdirectories are skipped.
				if (!files[i].Dir)
				{
					if(filter.Invoke(files[i]))
					{				
						GetFile(dir.FullName, files[i].Name, detectTransferMode);
					}
				}
			}
		}
		
		/// <summary> Recursively get all files and directories from remoteDir and
		/// into localDir. Directories in the remote directory that are 
		/// not existent locally will be created.
		/// </summary>
		/// <param name="localDir">      directory to place files in
		/// </param>
		/// <param name="remoteDir">     directory to gets files from
		/// </param>
		/// <param name="detectTransferMode">detect transfer mode upon transfer if the flag is set
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Get(System.String localDir, System.String remoteDir, bool detectTransferMode)
		{
			log.Debug("Get(" + localDir + "," + remoteDir + "," + detectTransferMode + ")");
			System.IO.DirectoryInfo parent = new System.IO.DirectoryInfo(localDir);
			// The target is split into its parent and last name so GetDir can build the final
			// directory through GetLocalPath. A root such as C:\ has no Parent, so localDir must
			// not be a root.
			System.String localParent = parent.Parent.FullName;
			GetDir(localParent, parent.Name, remoteDir, null, detectTransferMode);
		}
		
		/// <summary> Recursively get all files and directories from remoteDir and
		/// into localDir filtering which files are transferred. 
		/// Directories in the remote directory that are 
		/// not existent locally will be created.
		/// </summary>
		/// <param name="localDir">      directory to place files in
		/// </param>
		/// <param name="remoteDir">     directory to gets files from
		/// </param>
		/// <param name="wildcard">      file filter
		/// </param>
		/// <param name="detectTransferMode">detect transfer mode upon transfer if the flag is set
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Get(System.String localDir, System.String remoteDir, System.String wildcard, bool detectTransferMode)
		{
			log.Debug("Get(" + localDir + "," + remoteDir + "," + wildcard + "," + detectTransferMode + ")");
			WildcardFilter filter = new WildcardFilter(wildcard);
			Get(localDir, remoteDir, new FileFilter(filter.Accept), detectTransferMode);
		}

		/// <summary> Recursively get all files and directories from remoteDir and
		/// into localDir filtering which files are transferred. 
		/// Directories in the remote directory that are 
		/// not existent locally will be created.
		/// </summary>
		/// <param name="localDir">      directory to place files in
		/// </param>
		/// <param name="remoteDir">     directory to gets files from
		/// </param>
		/// <param name="filter">        the filter for including a file or not
		/// </param>
		/// <param name="detectTransferMode">detect transfer mode upon transfer if the flag is set
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void  Get(System.String localDir, System.String remoteDir, FileFilter filter, bool detectTransferMode)
		{
			log.Debug("Get(" + localDir + "," + remoteDir + "," + filter.ToString() + "," + detectTransferMode + ")");
			System.IO.DirectoryInfo parent = new System.IO.DirectoryInfo(localDir);
			// Same split as in the overload above; a root directory has no Parent.
			System.String localParent = parent.Parent.FullName;
			GetDir(localParent, parent.Name, remoteDir, filter, detectTransferMode);
		}
		
		/// <summary> Get recursive files/directories using optional parameters</summary>
		/// <param name="localDir"> directory to put files in
		/// </param>
		/// <param name="remoteDir">directory to get files from
		/// </param>
		/// <param name="wildcard"> file filter
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void  Get(System.String localDir, System.String remoteDir, System.String wildcard, bool detectTransferMode, bool recurse)
		{
			log.Debug("Get(" + localDir + "," + remoteDir + "," + wildcard + "," +  detectTransferMode + "," + recurse + ")");
			WildcardFilter filter = new WildcardFilter(wildcard);
			Get(localDir, remoteDir, new FileFilter(filter.Accept), detectTransferMode, recurse);
		}
		
		/// <summary> Get recursive files/directories using optional parameters</summary>
		/// <param name="localDir"> directory to put files in
		/// </param>
		/// <param name="remoteDir">directory to get files from
		/// </param>
		/// <param name="filter">   the filter for including a file or not
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Get(System.String localDir, System.String remoteDir, FileFilter filter, bool detectTransferMode, bool recurse)
		{
			log.Debug("Get(" + localDir + "," + remoteDir + "," + filter.ToString() + "," + detectTransferMode + "," + recurse + ")");
			bool doCd = remoteDir != null && remoteDir.Trim() != "" && !remoteDir.Equals(DOT);
			// Without recursion, only files directly in remoteDir are fetched, with the same
			// directory restore as below.
			if (!recurse)
			{
				System.String oldDir = GetCurrentDirectory();
				if (doCd)
					ChangeWorkingDirectory(remoteDir);
				// The caller's remote directory is restored afterwards.
				GetFilesFromCurrentDir(localDir, filter, detectTransferMode);
				if (doCd)
					ChangeWorkingDirectory(oldDir);
			}
			else
			{
				Get(localDir, remoteDir, filter, detectTransferMode);
			}
		}

		/// <summary> Puts local files into the current remote directory, creating remote
		/// directories if needed.
		/// </summary>
		/// <param name="localDir">  local directory to place files in
		/// </param>
		/// <param name="wildcard">  file filter
		/// </param>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PutFilesIntoCurrentDir(System.String localDir, System.String wildcard, bool detectTransferMode)
		{
			
			log.Debug("PutFilesIntoCurrentDir(" + localDir + "," + wildcard + "," + detectTransferMode + ")");
			WildcardFilter filter = new WildcardFilter(wildcard);
			PutFilesIntoCurrentDir(localDir, new FileFilter(filter.Accept), detectTransferMode);
		}
		
		/// <summary> Puts local files into the current remote directory, creating remote
		/// directories if needed.
		/// </summary>
		/// <param name="localDir">  local directory to place files in
		/// </param>
		/// <param name="filter">    the filter for including a file or not
		/// </param>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PutFilesIntoCurrentDir(System.String localDir, FileFilter filter, bool detectTransferMode)
		{
			log.Debug("PutFilesIntoCurrentDir(" + localDir + "," + filter.ToString() + detectTransferMode + ")");
			
			System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(localDir);
			// The filter is applied to the local file names before any upload.
			System.IO.FileInfo[] files = GetFilteredFiles(dir, filter);
			int n = files.Length;
			for (int i = 0; i < n; i++)
			{
				ThrottleIfNeeded();
				CheckCancelled();
				PutFile(files[i], detectTransferMode);
			}
		}
		
		/// <summary> Recursively put files and directories  into remoteDir from
		/// localDir. Directories in the remote directory that are 
		/// not existent locally will be created (if a FTPClient derivative
		/// supports this).
		/// </summary>
		/// <param name="localDir">      directory to get files from
		/// </param>
		/// <param name="remoteDir">     directory to copy files to
		/// </param>
		/// <param name="detectTransferMode">detect transfer mode upon transfer if the flag is set
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Put(System.String localDir, System.String remoteDir, bool detectTransferMode)
		{
			log.Debug("Put(" + localDir + "," + remoteDir + "," + detectTransferMode + ")");
			System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(localDir);
			PutDir(dir, remoteDir, null, detectTransferMode);
		}

		/// <summary> Recursively put files and directories  into remoteDir from
		/// localDir, filtering which files are transferred. Directories 
		/// in the remote directory that are 
		/// not existent locally will be created (if a FTPClient derivative
		/// supports this).
		/// </summary>
		/// <param name="localDir">      directory to get files from
		/// </param>
		/// <param name="remoteDir">     directory to copy files to
		/// </param>
		/// <param name="wildcard">      file filter
		/// </param>
		/// <param name="detectTransferMode">detect transfer mode upon transfer if the flag is set
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Put(System.String localDir, System.String remoteDir, System.String wildcard, bool detectTransferMode)
		{
			log.Debug("Put(" + localDir + "," + remoteDir + "," + wildcard + "," + detectTransferMode + ")");
			WildcardFilter filter = new WildcardFilter(wildcard);
			Put(localDir, remoteDir, new FileFilter(filter.Accept), detectTransferMode);
		}

		/// <summary> Recursively put files and directories  into remoteDir from
		/// localDir, filtering which files are transferred. Directories 
		/// in the remote directory that are 
		/// not existent locally will be created (if a FTPClient derivative
		/// supports this).
		/// </summary>
		/// <param name="localDir">      directory to get files from
		/// </param>
		/// <param name="remoteDir">     directory to copy files to
		/// </param>
		/// <param name="filter">        the filter for including a file or not
		/// </param>
		/// <param name="detectTransferMode">detect transfer mode upon transfer if the flag is set
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Put(System.String localDir, System.String remoteDir, FileFilter filter, bool detectTransferMode)
		{
			log.Debug("Put(" + localDir + "," + remoteDir + "," + filter.ToString() + "," + detectTransferMode + ")");
			System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(localDir);
			PutDir(dir, remoteDir, filter, detectTransferMode);
		}
		
		/// <summary> Put files using optional parameters</summary>
		/// <param name="localDir"> directory to get files from
		/// </param>
		/// <param name="remoteDir">directory to put files into
		/// </param>
		/// <param name="wildcard"> file filter
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Put(System.String localDir, System.String remoteDir, System.String wildcard, bool detectTransferMode, bool recurse)
		{			
			log.Debug("Put(" + localDir + "," + remoteDir + "," + wildcard + "," + detectTransferMode + "," + recurse + ")");
			WildcardFilter filter = new WildcardFilter(wildcard);
			Put(localDir, remoteDir, new FileFilter(filter.Accept), detectTransferMode, recurse);
		}

		/// <summary> Put files using optional parameters</summary>
		/// <param name="localDir"> directory to get files from
		/// </param>
		/// <param name="remoteDir">directory to put files into
		/// </param>
		/// <param name="filter">   the filter for including a file or not
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Put(System.String localDir, System.String remoteDir, FileFilter filter, bool detectTransferMode, bool recurse)
		{
			log.Debug("Put(" + localDir + "," + remoteDir + "," + filter.ToString() + "," + detectTransferMode + "," + recurse + ")");
			// Without recursion, only files directly in localDir are uploaded, and subdirectories
			// are ignored.
			if (!recurse)
			{
				bool doCd = remoteDir != null && remoteDir.Trim() != "" && !remoteDir.Equals(DOT);
				System.String oldDir = GetCurrentDirectory();
				if (doCd)
					ChangeWorkingDirectory(remoteDir);
				// The caller's remote directory is restored afterwards.
				PutFilesIntoCurrentDir(localDir, filter, detectTransferMode);
				if (doCd)
					ChangeWorkingDirectory(oldDir);
			}
			else
			{
				Put(localDir, remoteDir, filter, detectTransferMode);
			}
		}
		/// <summary> Cancel an operation
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void  Cancel()
		{
			// Setting the flag takes effect at the next check inside a loop. A transfer already in
			// progress is not interrupted.
			cancelled = true;
		}
		
		/// <summary> Count one more operation towards the sleep threshold
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void IncrementOperationCount()
		{
			// This counts toward the same threshold that ThrottleIfNeeded tests.
			countCurrent++;
		}
		
		/// <summary> List the given remote directory
		/// 
		/// </summary>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal abstract FTPFile[] ListRemoteFiles(System.String directory);
		
		/// <summary> Delete remote file
		/// 
		/// </summary>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal abstract void  DeleteFile(System.String filename);
		
		/// <summary> Delete a remote directory
		/// 
		/// </summary>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal abstract void  DeleteDirectory(System.String directory);
		
		/// <summary> Make a remote directory
		/// 
		/// </summary>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal abstract void CreateDirectory(System.String directory);
		
		/// <summary> Download a remote file
		/// 
		/// </summary>
		/// <param name="path">local file path
		/// </param>
		/// <param name="remotefile">remote file name within current "cd"
		/// </param>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal abstract void  DownloadFile(System.String path, System.String remotefile);
		
		/// <summary> Get directory listing</summary>
		/// <returns> directory listing
		/// </returns>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal abstract System.String[] GetDirectoryNames();
		
		/// <summary> Upload a local file
		/// 
		/// </summary>
		/// <param name="path">local file path
		/// </param>
		/// <param name="remotefile">name of file in current "cd"
		/// </param>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException negative reply from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal abstract void UploadFile(System.String path, System.String remotefile);
		
		/// <summary> Change to the given remote directory
		/// 
		/// </summary>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal abstract void ChangeWorkingDirectory(System.String directory);
		
		/// <summary> Change to the parent directory of the current working directory.
		/// 
		/// </summary>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal abstract void  ChangeWorkingDirectoryUp();
		
		/// <summary> Get or set the transfer type
		/// 
		/// </summary>
		/// <returns> current transfer type ["ASCII", "BINARY"]
		/// </returns>
		internal abstract FTPTransferType TransferType{ get; set; }
		
		/// <summary> Get the current working directory
		/// 
		/// </summary>
		/// <returns> the current working directory
		/// </returns>
		/// <throws>  IOException error transmitting data </throws>
		/// <throws>  FTPException code returned from server</throws>
		internal abstract System.String GetCurrentDirectory();
		
		/// <summary> Private Put using DirectoryInfo class, creating the remote
		/// directory if needed and recursing into subdirectories
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void  PutDir(System.IO.DirectoryInfo localDir, System.String remoteDir, FileFilter filter, bool detectTransferMode)
		{
			// create remote dir if doesn't exist
			bool cd = remoteDir != null && remoteDir != "" && !remoteDir.Equals(DOT);
			// Unlike the other entry points, this test does not trim, so a name made only of
			// spaces is still created and entered.
			System.String oldDir = GetCurrentDirectory();
			if (cd)
			{
				// Existence is checked by exact, case-sensitive comparison with the names in the
				// current remote directory.
				if (!DirectoryExists(remoteDir))
				{
					CreateDirectory(remoteDir);
				}
				else
				{
					log.Debug("'" + remoteDir + "' already exists - not creating");
				}
				ChangeWorkingDirectory(remoteDir);
			}
			
			// do dirs
			System.IO.DirectoryInfo[] dirs = GetFilteredDirs(localDir, filter);			
			int n = dirs.Length;
			for (int i = 0; i < n; i++)
			{
				ThrottleIfNeeded();
				CheckCancelled();
				if (IsValidDirectoryName(dirs[i].Name))
				{
					// The remote subdirectory takes the local directory's name. The same filter
					// that picks files also decides which subdirectories are uploaded.
					PutDir(dirs[i], dirs[i].Name, filter, detectTransferMode);
				}
			}
			
			// do files
			System.IO.FileInfo[] files = GetFilteredFiles(localDir, filter);
			n = files.Length;
			for (int i = 0; i < n; i++)
			{
				ThrottleIfNeeded();
				CheckCancelled();
				PutFile(files[i], detectTransferMode);
			}
			if (cd)
				ChangeWorkingDirectory(oldDir);
		}
		
		/// <summary> Get list of files that satisfy the filter
		/// 
		/// </summary>
		/// <param name="parent">
		/// </param>
		/// <param name="filter">
		/// </param>
		/// <returns> the filtered list of files
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private System.IO.FileInfo[] GetFilteredFiles(System.IO.DirectoryInfo parent, FileFilter filter)
		{
			ArrayList results = new ArrayList();
			System.IO.FileInfo[] files = parent.GetFiles();
			int n = files.Length;
			for (int i = 0; i < n; i++)
			{
				CheckCancelled();
				FTPFile f = new FTPFile(files[i].Name, files[i].Length, false, files[i].LastWriteTime);
				// A null filter accepts every file. The filter sees a temporary FTPFile made from
				// the local file's name, size and write time.
				if (filter == null || filter.Invoke(f))
				{
					results.Add(files[i]);
				}
			}
			return (System.IO.FileInfo[]) results.ToArray(typeof(System.IO.FileInfo));
		}
		
		/// <summary> Get list of dirs that satisfy the filter
		/// 
		/// </summary>
		/// <param name="parent">
		/// </param>
		/// <param name="filter">
		/// </param>
		/// <returns> the filtered list of dirs
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private System.IO.DirectoryInfo[] GetFilteredDirs(System.IO.DirectoryInfo parent, FileFilter filter)
		{
			ArrayList results = new ArrayList();
			System.IO.DirectoryInfo[] files = parent.GetDirectories();
			int n = files.Length;
			for (int i = 0; i < n; i++)
			{
				CheckCancelled();
				// Directories are offered to the filter with size 0 and the directory flag set.
				FTPFile f = new FTPFile(files[i].Name, 0, true, files[i].LastWriteTime);
				if (filter == null || filter.Invoke(f))
				{
					results.Add(files[i]);
				}
			}
			return (System.IO.DirectoryInfo[]) results.ToArray(typeof(System.IO.DirectoryInfo));
		}
		
		/// <summary> Check if a remote directory exists. Does this
		/// by getting the remote dir listing and comparing
		/// the string 'remoteDir' to each element in the 
		/// list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool DirectoryExists(System.String remoteDir)
		{
			System.String[] dirList = GetDirectoryNames();
			// The listing made for an existence check counts toward the sleep threshold.
			countCurrent++;
			int n = dirList.Length;
			for (int i = 0; i < n; i++)
			{
				if (remoteDir.Equals(dirList[i]))
					return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void  PutFile(System.IO.FileInfo fileInfo, bool detectTransferMode)
		{
			// handle file transfer type
			FTPTransferType currentType = TransferType;
			// Without detection, the file goes in whatever mode is already set, and requiredType
			// stays BINARY only for the restore test below. With detection, ASCII files switch to
			// ASCII and all others to BINARY.
			FTPTransferType requiredType = FTPTransferType.BINARY;		
			if(detectTransferMode)
			{
				if(FileTypes.IsASCII(fileInfo))
					requiredType = FTPTransferType.ASCII;
				if(!currentType.Equals(requiredType))
					TransferType = requiredType;	
			}
			
			// put the file
			UploadFile(fileInfo.FullName, fileInfo.Name);
			// An upload is counted only after it returns. The previous transfer type is put back
			// afterwards, so each file's mode does not leak into the next transfer.
			countCurrent++;

			// restore transfer type
			if(detectTransferMode && !currentType.Equals(requiredType))
				TransferType = currentType;						
		}
		/// <summary> Recursively get all files and directories</summary>
		/// <param name="remoteDir">
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetDir(System.String localParent, System.String newLocalDir, System.String remoteDir, FileFilter filter, bool detectTransferMode)
		{			
			log.Debug("GetDir(" + localParent + "," + newLocalDir + "," + remoteDir + ")");
			// With a null parent, newLocalDir is used as given and is not checked by GetLocalPath.
			System.IO.DirectoryInfo newDir = new System.IO.DirectoryInfo((localParent!=null? GetLocalPath(localParent, newLocalDir) : newLocalDir));
			log.Debug("mkdir=" + newDir.FullName);
			// Create does nothing if the directory already exists, so downloading into an existing
			// tree is allowed.
			newDir.Create();			
			System.String oldDir = GetCurrentDirectory();
			// Remote entries below are then addressed by their bare names, and each recursion
			// returns to this directory before the next entry.
			ChangeWorkingDirectory(remoteDir);
			
			FTPFile[] subitems = Dir("");
			for (int i = 0; i < subitems.Length; i++)
			{
				ThrottleIfNeeded();
				CheckCancelled();
				if (IsValidDirectoryName(subitems[i].Name))
				{
					// The filter is applied to directories as well as files. A subdirectory the
					// filter rejects is neither created locally nor descended into.
					if (filter == null || filter.Invoke(subitems[i]))
					{
						if (subitems[i].Dir)
						{
							// get the subdirectory
							GetDir(newDir.FullName, subitems[i].Name, subitems[i].Name, filter, detectTransferMode);
						}
						else
						{
							// get the file
							GetFile(newDir.FullName, subitems[i].Name, detectTransferMode);
						}
					}
				}
			}
			ChangeWorkingDirectory(oldDir);
		}
		/// <summary> Downloads a file from the remote server and saves it a directory
		/// locally, detecting the respective transfer mode type if the flag is set.
		/// </summary>
		/// <param name="localParent">  local directory
		/// </param>
		/// <param name="filename">     remote working directory-based file
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetFile(System.String localParent, System.String filename, bool detectTransferMode)
		{
			log.Debug("GetFile(" + localParent + "," + filename + "," + detectTransferMode + ")");			
			// The local path is checked to lie inside localParent, so a remote name such as ..\x
			// cannot write outside the target directory.
			System.IO.FileInfo f = new System.IO.FileInfo(GetLocalPath(localParent, filename));
			FTPTransferType currentType = TransferType;
			FTPTransferType requiredType = FTPTransferType.BINARY;
			if (detectTransferMode)
			{				
				if(FileTypes.IsASCII(f))
					requiredType = FTPTransferType.ASCII;
				log.Debug("Current type: " + currentType + ". Detected required type: " + requiredType);
				if (!currentType.Equals(requiredType))
				{					
					TransferType = requiredType;
				}
			}			
			// The path passed here is absolute, while filename is relative to the current remote
			// directory.
			DownloadFile(f.FullName, filename);	//path is absolute	
			// A download is counted only after it returns, and the previous transfer type is
			// restored afterwards.
			countCurrent++;
			//restore the current transfer type
			if(detectTransferMode && !currentType.Equals(requiredType))
				TransferType = currentType;
		}
		/// <summary> Build the full local path of a name within a local directory,
		/// requiring that the path lies within that directory.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private System.String GetLocalPath(System.String localParent, System.String name)
		{
			// The base is made absolute and given a trailing separator so the prefix test matches
			// whole directory names. With a parent of C:\data, the base becomes C:\data\, so
			// C:\database\f does not pass as lying inside it.
			System.String basePath = System.IO.Path.GetFullPath(localParent);
			if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				basePath += System.IO.Path.DirectorySeparatorChar;
			// GetFullPath collapses "." and ".." segments before the check. With base C:\data\ and
			// name a.txt, the path is C:\data\a.txt.
			System.String path = System.IO.Path.GetFullPath(basePath + name);
			// A name escapes the parent when its full path is no longer than the base or does not
			// start with it. With parent C:\data, "..\x" resolves to C:\x and is rejected, and an
			// empty name resolves to C:\data\ itself, whose length equals the base, so it is
			// rejected too. The prefix test ignores case.
			if (path.Length <= basePath.Length || !path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
				throw new IOException("Name '" + name + "' does not lie within '" + localParent + "'");
			return path;
		}
		
		/// <summary> List the given remote directory, counting the operation.
		/// 
		/// </summary>
		/// <param name="directory">  remote directory or filter; null means current directory
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private FTPFile[] Dir(System.String directory)
		{
			// A null directory is turned into an empty string, which lists the current directory.
			// Every listing counts as one operation.
			directory = directory == null? "" : directory; // don't allow null
			FTPFile[] result = ListRemoteFiles(directory);
			countCurrent++;
			return result;
		}

		/// <summary> Filter out names . and ..
		/// 
		/// </summary>
		/// <param name="name">
		/// </param>
		/// <returns> true if name not . or ..
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsValidDirectoryName(System.String name)
		{
			// Names are trimmed before comparison, so " . " is also skipped. A null name throws
			// here.
			System.String tmp = name.Trim();
			if (!tmp.Equals(DOT) && !tmp.Equals(DOTDOT))
				return true;
			else
			{
				log.Debug("Invalid dir '" + name + "'");
				return false;
			}
		}
		
		/// <summary> Sleep if sleepEnabled and countBeforeSleep operations has been performed.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void  ThrottleIfNeeded()
		{
			// The count is raised by listings, uploads, downloads, existence checks and
			// IncrementOperationCount. Throttling happens only at the loop points that call this
			// method. With the defaults, the first check after 100 counted operations sleeps for
			// 60 seconds.
			if (sleepEnabled && countCurrent >= countBeforeSleep)
			{
				log.Debug("Sleeping for " + sleepTime + " seconds during recursive operation");
				// sleepTime is in seconds and is converted to milliseconds here, so 60 becomes
				// 60000. Thread.Sleep throws for a negative product.
				System.Threading.Thread.Sleep(sleepTime * 1000);
				log.Debug("Resuming recursive operation");
				// The count restarts only after a sleep. Without sleeping enabled it keeps
				// growing.
				countCurrent = 0;
			}
		}
		
		/// <summary> Check if the current cancel operation flag is set.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		 private void  CheckCancelled()
		{
			System.Object tempObject;
			// Cancellation is checked under cancelLock. Cancel writes the flag without taking this
			// lock.
			System.Threading.Monitor.Enter(tempObject = cancelLock);
			try
			{
				// After Cancel, this throws at the next check. The flag is written back to false
				// before throwing, so operations started afterwards are not stopped by it.
				if (cancelled)
				{
					cancelled = false;
					throw new FTPTransferCancelledException("Synchronize operation cancelled.", 0);
				}
				cancelled = false;
			}
			finally
			{
				System.Threading.Monitor.Exit(tempObject);
			}
		}
    }
}
