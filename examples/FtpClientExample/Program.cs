// Example: a small command-line client on the library's SecureFTPConnection.
//   FtpClientExample ftp[s|si]|sftp|scp|http://user:password@host:port [-active] [-cert server.pem]
//     [-key private-key-file] [-kbi] [-knownhosts file] [-proxy socks4|socks5|http://host:port] command...
// Commands: ls [dir] | cd dir | get remote local | put local remote | rm file | mv from to |
//   mkdir dir | rmdir dir | size file | mtime file | quote "cmd" | site "cmd" | chmod octal file |
//   putdir local remote wildcard | getdir local remote wildcard | sync up|down local remote |
//   fxp url source target | watch seconds (polls the server directory; needs a display, e.g.
//   xvfb-run) | save file.xml | load file.xml
using System;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.Ftp.Ssl;
using EnterpriseDT.Net.Proxy;
using EnterpriseDT.Net.Ssh;

class FtpClientExample
{
    static SecureFTPConnection Open(string url)
    {
        Uri uri = new Uri(url);
        var ftp = new SecureFTPConnection();
        ftp.Protocol = uri.Scheme == "ftps" ? FileTransferProtocol.FTPSExplicit
            : uri.Scheme == "ftpsi" ? FileTransferProtocol.FTPSImplicit : uri.Scheme == "sftp" ? FileTransferProtocol.SFTP
            : uri.Scheme == "scp" ? FileTransferProtocol.SCP : uri.Scheme == "http" ? FileTransferProtocol.HTTP : FileTransferProtocol.FTP;
        ftp.ServerAddress = uri.Host;
        if (uri.Port > 0)
            ftp.ServerPort = uri.Port;
        string[] user = Uri.UnescapeDataString(uri.UserInfo).Split(new[] { ':' }, 2);
        ftp.UserName = user[0].Length > 0 ? user[0] : "anonymous";
        ftp.Password = user.Length > 1 ? user[1] : "guest@example.com";
        ftp.TaskCompleted += (s, e) => Console.WriteLine("[task {0} {1}{2}]", e.TaskID, e.MethodIdentifier,
            e.Exception == null ? "" : ": " + e.Exception.Message);
        return ftp;
    }

    static int Main(string[] args)
    {
        SecureFTPConnection ftp = Open(args[0]);
        int i = 1;
        for (; i < args.Length && args[i].StartsWith("-"); i++)
        {
            if (args[i] == "-active")
                ftp.ConnectMode = FTPConnectMode.ACTIVE;
            else if (args[i] == "-cert")
            {
                ftp.ServerValidation = SecureFTPServerValidationType.AutomaticNoNameCheck;
                ftp.ServerValidationCertificate = SSLFTPCertificate.CreateFromFile(args[++i]);
            }
            else if (args[i] == "-key")
            {
                ftp.AuthenticationMethod = AuthenticationType.PublicKey;
                ftp.ClientPrivateKeyFile = args[++i];
            }
            else if (args[i] == "-kbi")
                ftp.AuthenticationMethod = AuthenticationType.KeyboardInteractive;
            else if (args[i] == "-knownhosts")
            {
                ftp.ServerValidation = SecureFTPServerValidationType.Automatic;
                ftp.KnownHosts.LoadKnownHosts(args[++i]);
            }
            else if (args[i] == "-proxy")
            {
                Uri proxy = new Uri(args[++i]);
                ftp.ProxySettings = new ProxySettings(proxy.Host, proxy.Port);
                ftp.ProxySettings.ProxyType = proxy.Scheme == "socks4" ? ProxyType.Socks4 : proxy.Scheme == "socks5" ? ProxyType.Socks5 : ProxyType.Http;
                ftp.ProxySettings.NullAuthenticationEnabled = true;
            }
        }
        try
        {
            if (i < args.Length && args[i] == "load")
                ftp.Load(args[i + 1]);
            ftp.EndConnect(ftp.BeginConnect(null, null));
            for (; i < args.Length; i++)
                Run(ftp, args, ref i);
            ftp.EndClose(ftp.BeginClose(false, null, null));
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("Error: " + ex.Message);
            ftp.Close(true);
            return 1;
        }
    }

    static void Run(SecureFTPConnection ftp, string[] a, ref int i)
    {
        switch (a[i])
        {
            case "ls":
                string dir = i + 1 < a.Length && !IsCommand(a[i + 1]) ? a[++i] : null;
                foreach (FTPFile f in ftp.EndGetFileInfos(ftp.BeginGetFileInfos(dir, null, null)))
                    Console.WriteLine("{0} {1,10} {2:yyyy-MM-dd HH:mm} {3}", f.Dir ? "d" : "-", f.Size, f.LastModified, f.Name);
                break;
            case "cd": ftp.EndChangeWorkingDirectory(ftp.BeginChangeWorkingDirectory(a[++i], null, null)); break;
            case "get": ftp.EndDownloadFile(ftp.BeginDownloadFile(a[i + 2], a[i + 1], null, null)); i += 2; break;
            case "put": ftp.EndUploadFile(ftp.BeginUploadFile(a[i + 1], a[i + 2], null, null)); i += 2; break;
            case "rm": ftp.EndDeleteFile(ftp.BeginDeleteFile(a[++i], null, null)); break;
            case "mv": ftp.EndRenameFile(ftp.BeginRenameFile(a[i + 1], a[i + 2], null, null)); i += 2; break;
            case "mkdir": ftp.EndCreateDirectory(ftp.BeginCreateDirectory(a[++i], null, null)); break;
            case "rmdir": ftp.EndDeleteDirectory(ftp.BeginDeleteDirectory(a[++i], null, null)); break;
            case "size": Console.WriteLine(ftp.EndGetSize(ftp.BeginGetSize(a[++i], null, null))); break;
            case "mtime": Console.WriteLine(ftp.EndGetLastWriteTime(ftp.BeginGetLastWriteTime(a[++i], null, null))); break;
            case "quote": Console.WriteLine(ftp.EndInvokeFTPCommand(ftp.BeginInvokeFTPCommand(a[++i], null, null, null))); break;
            case "site": Console.WriteLine(ftp.EndInvokeSiteCommand(ftp.BeginInvokeSiteCommand(a[++i], null, null, null))); break;
            case "putdir": ftp.UploadMultiple(a[i + 1], a[i + 2], a[i + 3], true); i += 3; break;
            case "getdir": ftp.DownloadMultiple(a[i + 1], a[i + 2], a[i + 3], true); i += 3; break;
            case "sync":
                var rules = new FTPSyncRules();
                rules.Direction = a[i + 1] == "down" ? TransferDirection.DOWNLOAD : TransferDirection.UPLOAD;
                Console.Write(ftp.EndSynchronize(ftp.BeginSynchronize(rules, a[i + 2], a[i + 3], null, null)).ToString(true));
                i += 3;
                break;
            case "fxp":
                SecureFTPConnection target = Open(a[i + 1]);
                target.Connect();
                try { ftp.EndTransferFileFXP(ftp.BeginTransferFileFXP(target, a[i + 2], a[i + 3], null, null)); }
                catch { target.Close(true); throw; }
                target.Close();
                i += 3;
                break;
            case "watch":
                // With a form open, events run on this (GUI) thread, where the watcher's timer ticks.
                new System.Windows.Forms.Form { ShowInTaskbar = false }.Show();
                var watcher = new FTPFileSystemWatcher();
                watcher.PollingPeriodSecs = 1;
                watcher.Connection = ftp;
                watcher.Created += (s, e) => Console.WriteLine("created " + e.File.Name);
                watcher.Deleted += (s, e) => Console.WriteLine("deleted " + e.File.Name);
                ftp.GetFileInfos();
                for (DateTime end = DateTime.Now.AddSeconds(int.Parse(a[++i])); DateTime.Now < end; System.Threading.Thread.Sleep(50))
                    System.Windows.Forms.Application.DoEvents();
                watcher.Connection = null;
                break;
            case "chmod": ftp.ChangeMode(a[i + 1], a[i + 2]); i += 2; break;
            case "save": ftp.Save(a[++i]); break;
            case "load": i++; break;
            default: throw new ArgumentException("Unknown command " + a[i]);
        }
    }

    static bool IsCommand(string word)
    {
        return Array.IndexOf(new[] { "ls", "cd", "get", "put", "rm", "mv", "mkdir", "rmdir", "size", "mtime",
            "quote", "site", "chmod", "putdir", "getdir", "sync", "fxp", "watch", "save", "load" }, word) >= 0;
    }
}
