/*
 * Serves web requests for the share site, sending shared items as forced downloads and passing all
 * other requests to the normal web-app handling. It maps the request path through the session's
 * transport to a node. When that node's adapter is a share folder adapter, it asks ResolveShare
 * for share details. If details are found, the response downloads the file with the size recorded
 * in the share.
 */
using System;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Extensions.Share
{
	public class ShareWebApp : WebAppExtension
	{
		private Logger _log = Logger.GetLogger("ShareWebApp");

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Process(WebAppRequest request, WebAppResponse response)
		{
			if (!base.SiteWebAppRow.Enabled)
			{
				// A disabled web app writes nothing to the response.
				return;
			}
			string fsPath = GetFileSystemPath(request.Uri.AbsolutePath);
			ItemWrapper shareInfo = null;
			if (fsPath != null)
			{
				SessionContracts.ISessionContext session = (SessionContracts.ISessionContext)this.Session;

				var fsManager = session.GetTransport();
				VirtualFiles.VirtualFile mountNode = fsManager.GetFile(session, fsPath);
				FileSystemAdapter adapter = mountNode.Node.GetAdapter(session);
				if (adapter is ShareFolderAdapter)
				{
					ShareFolderAdapter sfa = (ShareFolderAdapter)adapter;
					// Starting from null lets ResolveShare run its ordinary-path and link lookup
					// instead of stopping early on a caller-supplied path.
					string shareResolvedFSPath = null;
					sfa.ResolveShare(session, mountNode.Node, mountNode.RelativePath, ref shareResolvedFSPath, ref shareInfo);
				}
			}

			// File-share - force the download and set the expected filesize in the response
			if (shareInfo != null)
			{
				response.DownloadFile = fsPath;
				response.SetLength(shareInfo.ExpectedFileSize);
				response.ForceDownload = true;
			}
			else
			{
				base.Process(request, response);
			}

		}
	}
}
