/*
 * Connects an elFinder web file manager to a session's virtual file system: each connector command
 * parses its target hash into a volume and path, runs the file operation through fileSystem with
 * the shared session, and wraps a response DTO in a ConnectorResult. Every root added through
 * AddRoot gets a volume id, and hashes are built as that id plus an encoded path relative to the
 * root directory, so ParsePath and the Create*Dto methods must stay in step. The paths returned to
 * the client are the same hashes that later come back as targets. Paths built from client names
 * are checked against the root with CheckWithinRoot before anything is written.
 */
using System.Runtime.CompilerServices;
using System;
using System.Text;
using System.Collections.Generic;
using EnterpriseDT.Util.Debug;

namespace ElFinderVirtualFs
{
	class VirtualFileSystemDriver : EnterpriseDT.Net.FtpServer.Extensions.ElFinder.IDriver
	{
		private Logger log;
		/// <summary>
		/// Roots in the order they were added; a root's position sets its volume id ("v1_" for the
		/// first), and Init falls back to the first entry.
		/// </summary>
		private List<EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot> roots;
		private Transports.VirtualFileSystem fileSystem;
		/// <summary>
		/// Session passed to every file-system call, so all listings and writes run under that
		/// session's rights.
		/// </summary>
		private EnterpriseDT.Net.FtpServer.Core.ISession session;
		/// <summary>
		/// Used only to map file extensions to MIME types for file DTOs.
		/// </summary>
		private EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ElFinderWebApp webApp;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult ToResult(object response)
		{
			return new EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult(response);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ElFinderRequestPath ToRequestPath(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target)
		{
			return (ElFinderRequestPath)ParsePath(target.Value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.FullPath ParsePath(string target)
		{
			var volumeIdBuilder = new StringBuilder();

			StringBuilder remainingSb = null;

			foreach (char c in target)
			{
				if (remainingSb != null)
				{
					remainingSb.Append(c);
				}
				else
				{
					volumeIdBuilder.Append(c);
					if (c == '_')
					{
						remainingSb = new StringBuilder();
					}
				}
			}

			var volumeId = volumeIdBuilder.ToString();
			var root = roots.Find(new Predicate<EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot>(r => r.VolumeId == volumeId));

			var remaining = HashCodec.Decode(remainingSb.ToString());

			// Root hashes encode the root directory's name rather than an empty string, so that
			// name is mapped back to an empty relative path here.
			var relatifPath = remaining != root.Directory.Name ? remaining : string.Empty;

			var abstractpath = fileSystem.GetFile(session, root.GetDirectoryPath() + relatifPath);
			CheckWithinRoot(abstractpath, root);

			// The part of the full path below the root directory, normalised to forward slashes,
			// so the relative path has the same form on any separator style.
			var virtualPath = abstractpath.GetFullPath().Substring(root.GetDirectoryPath().Length).Replace('\\', '/');

			return new ElFinderRequestPath(abstractpath, root, VirtualFiles.VirtualFile.CreateRelativePath(root.Alias, virtualPath));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void CheckWithinRoot(VirtualFiles.VirtualFile file, EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Root rootBase)
		{
			var rootPath = ((EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot)rootBase).GetDirectoryPath();
			var fullPath = file.GetFullPath();
			if (!fullPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
			{
				throw new UnauthorizedAccessException("Path is outside the volume: " + fullPath);
			}
			// Boundary check: with root "/data" and full path "/database/x" the prefix matches,
			// but the rest "base/x" starts without a separator, so the path is rejected.
			var rest = fullPath.Substring(rootPath.Length);
			if (rest.Length > 0 && rootPath.Length > 0 && !rootPath.EndsWith("/") && !rootPath.EndsWith("\\") && rest[0] != '/' && rest[0] != '\\')
			{
				throw new UnauthorizedAccessException("Path is outside the volume: " + fullPath);
			}
			foreach (var segment in rest.Split('/', '\\'))
			{
				if (segment == "..")
				{
					throw new UnauthorizedAccessException("Path is outside the volume: " + fullPath);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal VirtualFileSystemDriver(EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ElFinderWebApp webApp, Transports.VirtualFileSystem fileSystem, EnterpriseDT.Net.FtpServer.Core.ISession session)
		{
			log = Logger.GetLogger("VirtualFileSystemDriver");
			roots = new List<EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot>();
			this.fileSystem = fileSystem;
			this.session = session;
			this.webApp = webApp;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddRoot(EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot root)
		{
			roots.Add(root);
			root.VolumeId = "v" + roots.Count + "_";
		}

		public IEnumerable<EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot> Roots
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return roots;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult Open(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target, bool tree)
		{
			var path = ToRequestPath(target);

			var ret = new OpenResponse(CreateDirectoryDto(path.VirtualPath, path.Root), path);
			ret.AddFiles(GetDirectoryItems(path.Root, path.VirtualPath));

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult Init(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target)
		{
			// Needs at least one root added before Init runs.
			var root = roots[0];
			var directory = root.Directory;

			if (target != null)
			{
				var path = ToRequestPath(target);
				if (path.VirtualPath.DirectoryExists(session))
				{
					root = (EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot)path.Root;
					directory = path.VirtualPath;
				}
			}

			var ret = new InitResponse(CreateDirectoryDto(directory, root));
			ret.AddFiles(GetDirectoryItems(root, directory));

			foreach (var rot in roots)
			{
				ret.AddFile(CreateDirectoryDto(rot.Directory, rot));
			}

			if (directory.GetFullPath() != root.Directory.GetFullPath())
			{
				ret.AddFiles(GetDirectoryItems(root, root.Directory));
			}

			// With no target the client path is just the alias; otherwise it is the alias plus the
			// directory's path below the root, using forward slashes.
			var current = target == null ? root.Alias : root.Alias + directory.GetFullPath().Substring(root.GetDirectoryPath().Length).Replace('\\', '/');

			ret.Options.Path = current;
			ret.Options.Url = root.Url;
			ret.Options.ThumbnailsUrl = root.TmbUrl;

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO.DTOBase> GetDirectoryItems(EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Root rootBase, VirtualFiles.VirtualFile directory)
		{
			var root = (EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot)rootBase;

			var entries = new List<EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO.DTOBase>();
			foreach (var item in directory.GetFileInfos(session, null))
			{
				try
				{
					if (item.IsDirectory)
					{
						if (item.Name != ".." && item.Name != ".")
						{
							var path = fileSystem.GetFile(session, EnterpriseDT.Util.PathUtil.Combine(directory.GetFullPath(), item.Name));
							// The listing's LastWriteTime is passed in so the DTO does not need a
							// separate modified-time query.
							entries.Add(CreateDirectoryDto(path, rootBase, item.LastWriteTime));
						}
					}
					else
					{
						entries.Add(CreateFileDto(item, directory, rootBase));
					}
				}
				catch (Exception ex)
				{
					log.Warn("Error while creating directory item - ignoring", ex);
				}
			}

			return entries;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult Parents(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target)
		{
			var tA = ToRequestPath(target);

			var ret = new TreeResponse();

			if (tA.GetFullPath() == ((EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot)tA.Root).GetDirectoryPath())
			{
				ret.Tree.Add(CreateDirectoryDto(tA.VirtualPath, tA.Root));
			}
			else
			{
				var parent = tA.VirtualPath.GetParent(session);
				ret.Tree.AddRange(GetDirectoryItems(tA.Root, parent));
				var rootDir = ((EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot)tA.Root).Directory;
				// Each step adds the ancestor just reached, so the loop stops after adding the
				// root directory's DTO.
				while (parent.GetFullPath() != rootDir.GetFullPath())
				{
					parent = parent.GetParent(session);
					ret.Tree.Add(CreateDirectoryDto(parent, tA.Root));
				}
			}

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult Tree(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target)
		{
			var tA = ToRequestPath(target);

			var ret = new TreeResponse();
			ret.Tree.AddRange(GetDirectoryItems(tA.Root, tA.VirtualPath));

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult List(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target)
		{
			var tA = ToRequestPath(target);

			var ret = new ListResponse();

			var children = tA.VirtualPath.GetFileInfos(session, null);
			foreach (var child in children)
			{
				ret.List.Add(child.Name);
			}

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult MakeDir(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target, string name)
		{
			var path = ToRequestPath(target);

			// The new name comes from the client, so the combined path is checked against the root
			// before the directory is created.
			var p2 = fileSystem.GetFile(session, EnterpriseDT.Util.PathUtil.Combine(path.GetFullPath(), name));
			CheckWithinRoot(p2, path.Root);
			p2.CreateDirectory(session);

			var ret = new EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Response.AddResponse();
			ret.Added.Add(CreateDirectoryDto(p2, path.Root));

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult MakeFile(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target, string name)
		{
			var path = ToRequestPath(target);

			var p2 = fileSystem.GetFile(session, EnterpriseDT.Util.PathUtil.Combine(path.GetFullPath(), name));
			CheckWithinRoot(p2, path.Root);
			// Opening a write stream in Create mode and closing it at once leaves an empty file.
			p2.GetWriteStream(session, EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileMode.Create).Close();

			var ret = new EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Response.AddResponse();
			ret.Added.Add(CreateFileDto(p2, path.Root));

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult Rename(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target, string name)
		{
			var path = ToRequestPath(target);

			var ret = new RenameResponse();
			ret.Removed.Add(target.Value);

			var newPath = EnterpriseDT.Util.PathUtil.Combine(path.VirtualPath.GetParent(session).GetFullPath(), name);

			var newVPath = fileSystem.GetFile(session, newPath);
			CheckWithinRoot(newVPath, path.Root);

			path.VirtualPath.MoveTo(session, newVPath);

			var newFI = EntryInfo(newVPath);
			if (newFI.IsDirectory)
			{
				ret.Added.Add(CreateDirectoryDto(newVPath, path.Root));
			}
			else
			{
				ret.Added.Add(CreateFileDto(newVPath, path.Root));
			}

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult Remove(EnterpriseDT.Net.FtpServer.Http.WebAppArgument targets)
		{
			var ret = new RemoveResponse();

			foreach (var t3 in targets.GetUnnamedSubItems())
			{
				var path = ToRequestPath(t3);

				if (path.VirtualPath.FileExists(session))
				{
					path.VirtualPath.DeleteFile(session);
				}
				else
				{
					path.VirtualPath.DeleteDirectory(session, true);
				}
				ret.Removed.Add(t3.Value);
			}

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult Get(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target)
		{
			var path = ToRequestPath(target);

			var ret = new GetResponse();
			// Reads the whole file as text through StreamReader's default encoding handling; the
			// reader disposes the underlying stream.
			using (var sr = new System.IO.StreamReader(path.VirtualPath.GetReadStream(session)))
			{
				ret.Content = sr.ReadToEnd();
			}

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult Put(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target, string content)
		{
			var path = ToRequestPath(target);

			var ret = new PutResponse();

			using (var sw = new System.IO.StreamWriter(path.VirtualPath.GetWriteStream(session, EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileMode.Create)))
			{
				sw.Write(content);
			}

			var newVPath = EntryInfo(path.VirtualPath);

			ret.Changed.Add((ElFinder.Hash.HashInfo)CreateFileDto(newVPath, path.VirtualPath.GetParent(session), path.Root));

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult Paste(string source, string dest, EnterpriseDT.Net.FtpServer.Http.WebAppArgument targets, bool isCut)
		{
			var path2 = (ElFinderRequestPath)ParsePath(dest);

			var ret = new RenameResponse();

			foreach (var t in targets.GetUnnamedSubItems())
			{
				ElFinderRequestPath t2 = (ElFinderRequestPath)ParsePath(t.Value);
				string newPath = EnterpriseDT.Util.PathUtil.Combine(path2.GetFullPath(), t2.Name);

				bool file = false;
				bool dir = false;

				VirtualFiles.VirtualFile toPath2;
				toPath2 = fileSystem.GetFile(session, newPath);
				CheckWithinRoot(toPath2, path2.Root);

				// The flag named file holds whether the source is a directory, and dir whether it
				// is a file; the DTO choice further down follows these flags.
				file = t2.VirtualPath.DirectoryExists(session);
				dir = t2.VirtualPath.FileExists(session);

				if (file == false && dir == false)
				{
					throw new EnterpriseDT.Net.FtpServer.FileSystem.VirtualNotFoundException(t2.GetFullPath());
				}

				if (toPath2.GetFullPath() == t2.GetFullPath())
				{
					continue;
				}

				if (toPath2.DirectoryExists(session))
				{
					toPath2.DeleteDirectory(session);
				}
				else if (toPath2.FileExists(session))
				{
					toPath2.DeleteFile(session);
				}

				if (isCut)
				{
					t2.VirtualPath.MoveTo(session, toPath2);
					ret.Removed.Add(t.Value);
				}
				else
				{
					t2.VirtualPath.CopyTo(session, toPath2);
				}

				if (file)
				{
					ret.Added.Add(CreateDirectoryDto(toPath2, path2.Root));
				}
				else if (dir)
				{
					ret.Added.Add(CreateFileDto(toPath2, path2.Root));
				}
			}

			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Upload(EnterpriseDT.Net.FtpServer.Http.WebAppArgument target, EnterpriseDT.Net.FtpServer.Http.WebAppFileArgument file)
		{
			var h = ParsePath(target.Value);

			return EnterpriseDT.Util.PathUtil.Combine(h.RelativePath, file.FileName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult Duplicate(EnterpriseDT.Net.FtpServer.Http.WebAppArgument targets)
		{
			var ret = new EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Response.AddResponse();
			foreach (var item in targets.GetUnnamedSubItems())
			{
				var path = ToRequestPath(item);

				var isDir = EntryInfo(path.VirtualPath).IsDirectory;
				var isFile = !isDir;

				var dir = path.VirtualPath.GetParent(session).GetFullPath();
				var ext = EnterpriseDT.Util.PathUtil.GetExtension(path.Name);
				var filename = EnterpriseDT.Util.PathUtil.GetFileNameWithoutExtension(path.Name);

				VirtualFiles.VirtualFile destinationPath = null;

				// Names tried, for "report.txt": "report - Copy.txt", then "report - Copy
				// (2).txt", up to "(99)". The first name with no entry of the same kind receives
				// the copy.
				for (int i = 1; i < 100; ++i)
				{
					string posttext = i > 1 ? " (" + i + ")" : "";
					var name = string.Format("{0} - Copy{1}{2}", filename, posttext, ext);

					var newpath = EnterpriseDT.Util.PathUtil.Combine(dir, name);

					destinationPath = fileSystem.GetFile(session, newpath);

					if (isDir && !destinationPath.DirectoryExists(session) || isFile && !destinationPath.FileExists(session))
					{
						path.VirtualPath.CopyTo(session, destinationPath);
						break;
					}
				}

				if (destinationPath != null)
				{
					if (isFile)
					{
						ret.Added.Add(CreateFileDto(destinationPath, path.Root));
					}
					if (isDir)
					{
						ret.Added.Add(CreateDirectoryDto(destinationPath, path.Root));
					}
				}
			}
			return ToResult(ret);
		}

		/// <summary>
		/// The entry of a file or folder as its folder lists it (VirtualFile.GetFileInfo describes
		/// a path as the "." entry of a folder).
		/// </summary>
		private EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileInfo EntryInfo(VirtualFiles.VirtualFile file)
		{
			var parent = file.GetParent(session);
			if (parent != null)
			{
				foreach (var info in parent.GetFileInfos(session, null))
				{
					if (info.Name == file.Name)
						return info;
				}
			}
			return file.GetFileInfo(session);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO.DTOBase GetFileDTO(EnterpriseDT.Net.FtpServer.Extensions.ElFinder.FullPath path, string newfilename)
		{
			string p3 = EnterpriseDT.Util.PathUtil.Combine(((ElFinderRequestPath)path).GetFullPath(), EnterpriseDT.Util.PathUtil.GetFileName(newfilename));

			var newvp = fileSystem.GetFile(session, p3);

			return CreateFileDto(EntryInfo(newvp), newvp.GetParent(session), path.Root);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ConnectorResult EditImage(EnterpriseDT.Net.FtpServer.Extensions.ElFinder.FullPath fullPath, string mode, int x, int y, int width, int height, int degree)
		{
			var path = ((ElFinderRequestPath)fullPath).VirtualPath;

			System.Drawing.Image img;

			using (var s = path.GetReadStream(session))
			{
				// The image is decoded from an in-memory copy so that it does not depend on the
				// file stream, which closes when this block ends.
				var ms = new System.IO.MemoryStream();
				s.CopyTo(ms);
				ms.Position = 0;
				img = System.Drawing.Image.FromStream(ms);
			}

			var newSize = CalculateRotatedSize(width, height, degree);

			var newImg = new System.Drawing.Bitmap(newSize.Width, newSize.Height);
			using (var g2 = System.Drawing.Graphics.FromImage(newImg))
			{
				g2.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				g2.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				g2.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				g2.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				g2.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;

				if (degree != 0)
				{
					// Appended order moves the image centre to the origin, rotates by degree, then
					// moves the origin to the centre of the larger bitmap, so the rotated image
					// stays centred.
					var mtx = new System.Drawing.Drawing2D.Matrix();
					mtx.Translate(-width / 2, -height / 2, System.Drawing.Drawing2D.MatrixOrder.Append);
					mtx.Rotate(degree, System.Drawing.Drawing2D.MatrixOrder.Append);
					mtx.Translate(newSize.Width / 2, newSize.Height / 2, System.Drawing.Drawing2D.MatrixOrder.Append);

					g2.Transform = mtx;
				}
				g2.DrawImage(img, new System.Drawing.Rectangle(0, 0, width, height), mode == "resize" ? new System.Drawing.Rectangle(0, 0, img.Width, img.Height) : new System.Drawing.Rectangle(x, y, width, height), System.Drawing.GraphicsUnit.Pixel);
			}
			using (var s = path.Open(session, EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileMode.Create))
			{
				newImg.Save(s, img.RawFormat);
			}

			var ret = new OpenResponse(CreateFileDto(path, fullPath.Root), fullPath);
			return ToResult(ret);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static System.Drawing.Size CalculateRotatedSize(int width, int height, int degree)
		{
			var angle = degree;

			while (angle < 0)
				angle += 180;

			while (angle > 180)
				angle -= 180;

			if (angle > 90)
				angle = 180 - angle;

			var rAngle = angle / 360.0 * 2 * Math.PI;

			var newWidth = (int)Math.Abs(width * Math.Cos(rAngle) + height * Math.Sin(rAngle));
			var newHeight = (int)Math.Abs(width * Math.Sin(rAngle) + height * Math.Cos(rAngle));

			var newSize = new System.Drawing.Size(newWidth, newHeight);
			return newSize;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO.DTOBase CreateItemDto(VirtualFiles.VirtualFile directory, EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileInfo info, EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Root root)
		{
			var subpath = EnterpriseDT.Util.PathUtil.Combine(directory.GetFullPath(), info.Name);
			var vpath = fileSystem.GetFile(session, subpath);

			var vfinfo = EntryInfo(vpath);
			if (vfinfo.IsDirectory)
			{
				return CreateDirectoryDto(vpath, root);
			}
			else
			{
				return CreateFileDto(vfinfo, vpath.GetParent(session), (EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot)root);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO.DTOBase CreateDirectoryDto(VirtualFiles.VirtualFile path, EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Root rootBase)
		{
			return CreateDirectoryDto(path, rootBase, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO.DTOBase CreateDirectoryDto(VirtualFiles.VirtualFile path, EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Root rootBase, DateTime? lastWriteTimeUtc)
		{
			var root = (EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot)rootBase;

			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			if (rootBase == null)
			{
				throw new ArgumentNullException("root");
			}

			if (root.GetDirectoryPath() == path.GetFullPath())
			{
				return CreateVolumeInfo(path, root, lastWriteTimeUtc);
			}
			else
			{
				return CreateDirectoryInfo(path, root, lastWriteTimeUtc);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ElFinderDto.ElFinderDirectoryInfo CreateDirectoryInfo(VirtualFiles.VirtualFile directory, EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot root, DateTime? lastWriteTimeUtc)
		{
			var parentPath = directory.GetParent(session);
			var path = parentPath.GetFullPath().Substring(root.GetDirectoryPath().Length);

			var di = new ElFinderDto.ElFinderDirectoryInfo();

			di.Mime = "directory";
			di.DirectoryCount = HasChildren(directory);

			di.Hash = root.VolumeId + HashCodec.Encode(directory.GetFullPath().Substring(root.GetDirectoryPath().Length));
			di.Locked = root.IsReadOnly ? (byte)1 : (byte)0;
			di.Read = 1;
			di.Size = 0;

			di.Name = directory.Name;

			if (lastWriteTimeUtc == null)
			{
				try
				{
					lastWriteTimeUtc = directory.GetModifiedTime(session);
				}
				catch (Exception ex)
				{
					log.Warn("Could not get modified-time of directory", ex);
					lastWriteTimeUtc = DateTime.MinValue;
				}
			}
			// Seconds since the DTO's Unix origin; if the modified time could not be read,
			// DateTime.MinValue gives a large negative value.
			di.UnixTimeStamp = (long)(lastWriteTimeUtc.Value - EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO.DTOBase._unixOrigin).TotalSeconds;

			di.Write = root.IsReadOnly ? (byte)0 : (byte)1;

			di.ParentHash = root.VolumeId + HashCodec.Encode(path.Length > 0 ? path : parentPath.Name);

			return di;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte HasChildren(VirtualFiles.VirtualFile directory)
		{
			try
			{
				return directory.GetFileInfos(session, null).Count > 0 ? (byte)1 : (byte)0;
			}
			catch (Exception ex)
			{
				log.Error("Error while listing " + directory.GetFullPath() + ": " + ex.Message);
				return 1;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ElFinder.Volume.VolumeInfo CreateVolumeInfo(VirtualFiles.VirtualFile directory, EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Root root, DateTime? lastWriteTimeUtc)
		{
			var di = new ElFinder.Volume.VolumeInfo();

			di.Mime = "directory";
			di.HasDirectories = HasChildren(directory);

			di.Hash = root.VolumeId + HashCodec.Encode(directory.Name);
			di.Locked = root.IsReadOnly ? (byte)1 : (byte)0;
			di.Name = root.Alias;
			di.Read = 1;
			di.Size = 0;

			if (lastWriteTimeUtc == null)
			{
				try
				{
					lastWriteTimeUtc = directory.GetModifiedTime(session);
				}
				catch (Exception ex)
				{
					log.Warn("Could not get modified-time of directory", ex);
					lastWriteTimeUtc = DateTime.MinValue;
				}
			}
			di.UnixTimeStamp = (long)(lastWriteTimeUtc.Value - EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO.DTOBase._unixOrigin).TotalSeconds;


			di.VolumeId = root.VolumeId;
			di.Write = root.IsReadOnly ? (byte)0 : (byte)1;

			return di;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO.DTOBase CreateFileDto(VirtualFiles.VirtualFile file, EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Root root)
		{
			return CreateFileDto(EntryInfo(file), file.GetParent(session), root);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO.DTOBase CreateFileDto(EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileInfo info, VirtualFiles.VirtualFile directory, EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Root rootBase)
		{
			var root = (EnterpriseDT.Net.FtpServer.Extensions.ElFinder.VirtualRoot)rootBase;
			var ext = EnterpriseDT.Util.PathUtil.GetExtension(info.Name);

			var filePath = directory.GetFullPath().Substring(root.GetDirectoryPath().Length);

			ElFinder.Hash.HashInfo fi;

			string fullpath = EnterpriseDT.Util.PathUtil.Combine(directory.GetFullPath(), info.Name);
			var hash = rootBase.VolumeId + HashCodec.Encode(fullpath.Substring(root.GetDirectoryPath().Length));

			if (ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".gif")
			{
				fi = new ElFinder.Thumbnail.ThumbnailInfo();
			}
			else
			{
				fi = new ElFinder.Hash.HashInfo();
			}

			fi.Read = 1;
			// A read-only root marks the entry locked and not writable; otherwise it is writable
			// and unlocked.
			fi.Write = rootBase.IsReadOnly ? (byte)0 : (byte)1;
			fi.Locked = rootBase.IsReadOnly ? (byte)1 : (byte)0;

			fi.Name = info.Name;
			fi.Size = info.Length;
			fi.UnixTimeStamp = (long)(info.LastWriteTime - EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO.DTOBase._unixOrigin).TotalSeconds;

			fi.Mime = webApp.GetMimeType(ext);

			fi.Hash = hash;

			fi.PHash = rootBase.VolumeId + HashCodec.Encode(filePath.Length > 0 ? filePath : directory.Name);

			return fi;
		}
	}
}
