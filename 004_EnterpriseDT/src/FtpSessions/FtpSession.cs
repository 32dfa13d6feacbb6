/*
 * Holds the per-connection state of an FTP session on top of the base user session. This covers
 * the current and previous command state, passive mode, the passive data listener, the pending
 * transfer command, the reply culture, the transfer offset and quota accounting. The state, data
 * channel and transfer command are read and written under a lock on the session, because timer
 * callbacks reach them from the timed event thread. Passive-wait and login timeouts are scheduled
 * on the server's timed event thread under names built from the session ID, so they can be
 * cancelled by name. A passive-wait timeout returns the session to AwaitCommand and releases
 * transfer resources; a login timeout also closes the session.
 */
namespace FtpSessions
{
  using EnterpriseDT.Net.FtpServer.Core;
  using EnterpriseDT.Net.FtpServer.Ftp;
  using System;
  using System.Net;
  using EnterpriseDT.Net.FtpServer.Utility;
  using System.Globalization;

  internal class FtpSession : PlugInHosts.IUserSession
  {
    private EnterpriseDT.Util.Debug.Logger log;
    private EnterpriseDT.Net.FtpServer.Ftp.CommandState state;
    private EnterpriseDT.Net.FtpServer.Ftp.CommandState previousState;
    private bool commandBusy;
    private bool passiveMode;
    private int bufferSize;
    private System.Net.IPEndPoint remoteEndPoint;
    private PassiveMode.PassiveListener dataChannel;
    private TransferCommands.TransferCommand transferCommand;
    private System.Globalization.CultureInfo culture;
    private long transferOffset;
    private VirtualFiles.VirtualFile securityMode;
    private System.DateTime lastTransferTime;

    internal FtpSession(EnterpriseDT.Net.FtpServer.Core.Site site, FtpServer.Connections.FtpConnection connection)
      : base(site, connection)
    {
      log = EnterpriseDT.Util.Debug.Logger.GetLogger("FTPSession");
      bufferSize = 8;
      // Replies start in the site's default culture; SetCulture changes it only to cultures the
      // translator supports.
      culture = site.Configuration.DefaultCulture;
    }

    /// <summary>
    /// Base cleanup runs first, then transfer resources are released. Only here is the data channel
    /// closed and set to null, so later calls skip it.
    /// </summary>
    internal override void Close3()
    {
      base.Close3();
      ReleaseTransferResources();
      if (dataChannel != null)
      {
        dataChannel.StopAccepting();
        dataChannel.Close();
        dataChannel = null;
      }
    }

    /// <summary>
    /// The passive wait timer is cancelled before the lock is taken, so a pending timeout cannot
    /// release a transfer set up after this call. The data channel stops accepting and lets go of a
    /// connection still waiting for its command; it is kept for reuse and Close3 closes it.
    /// </summary>
    internal void ReleaseTransferResources()
    {
      CancelPassiveWaitTimeout();
      lock (this)
      {
        if (dataChannel != null)
        {
          dataChannel.StopAccepting();
          dataChannel.CancelWait();
        }
        if (transferCommand != null)
        {
          transferCommand.Close();
          transferCommand = null;
        }
      }
      log.Debug("Released transfer resources");
    }

    internal FtpServer.Connections.FtpConnection FTPConnection
    {
      get
      {
        return (FtpServer.Connections.FtpConnection)BaseConnection;
      }
    }

    /// <summary>
    /// The listener that accepted the session's connection.
    /// </summary>
    internal ListenerManagement.Listener GetListener()
    {
      return (ListenerManagement.Listener)FTPConnection.Server;
    }

    /// <summary>
    /// When the last data connection was opened.
    /// </summary>
    internal System.DateTime GetLastTransferTime()
    {
      return lastTransferTime;
    }

    internal void SetLastTransferTime(System.DateTime value)
    {
      lastTransferTime = value;
    }

    /// <summary>
    /// Counts bytes written to (or, negative, freed from) a file of the home folder against the
    /// user's quota; throws QuotaException, counting nothing, when they would exceed it.
    /// </summary>
    internal void MoveTransferPointer(long delta)
    {
      // Example: usage 900, quota 1000 and delta 150 give an excess of 50, so the write is refused
      // and the exception reports that excess.
      long excess = CurrentDiskUsage() + delta - QuotaStorage;
      // Only growth is checked: a zero or negative delta is always counted, even when usage is
      // already above the quota.
      if (delta > 0 && excess > 0)
      {
        throw new EnterpriseDT.Net.FtpServer.FileSystem.QuotaException("Quota of " + QuotaStorage + " bytes exceeded", excess);
      }
      ChangeQuota(delta);
    }

    internal bool IsPassiveMode()
    {
      return passiveMode;
    }

    internal void SetPassiveMode(bool value)
    {
      passiveMode = value;
    }

    internal int GetBufferSize()
    {
      return bufferSize;
    }

    internal void SetBufferSize(int value)
    {
      bufferSize = value;
    }

    internal bool IsCommandBusy()
    {
      return commandBusy;
    }

    internal void SetCommandBusy(bool value)
    {
      commandBusy = value;
    }

    internal long GetTransferOffset()
    {
      return transferOffset;
    }

    internal void SetTransferOffset(long value)
    {
      transferOffset = value;
    }

    internal System.Net.IPEndPoint GetRemoteEndPoint()
    {
      return remoteEndPoint;
    }

    internal void SetRemoteEndPoint(System.Net.IPEndPoint value)
    {
      remoteEndPoint = value;
    }

    internal PassiveMode.PassiveListener GetDataChannel()
    {
      lock (this)
      {
        return dataChannel;
      }
    }

    internal void SetDataChannel(PassiveMode.PassiveListener value)
    {
      lock (this)
      {
        dataChannel = value;
      }
    }

    internal VirtualFiles.VirtualFile GetSecurityMode()
    {
      return securityMode;
    }

    internal void SetSecurityMode(VirtualFiles.VirtualFile value)
    {
      securityMode = value;
    }

    internal EnterpriseDT.Net.FtpServer.Ftp.CommandState GetPreviousState()
    {
      return previousState;
    }

    internal TransferCommands.TransferCommand GetTransferCommand()
    {
      lock (this)
      {
        return transferCommand;
      }
    }

    internal void SetTransferCommand(TransferCommands.TransferCommand value)
    {
      lock (this)
      {
        // Replacing a command closes the previous one first, so the session keeps at most one
        // transfer command open.
        if (transferCommand != null)
        {
          log.Debug("Cleaning up existing transfer command");
          transferCommand.Close();
        }
        transferCommand = value;
      }
    }

    internal EnterpriseDT.Net.FtpServer.Ftp.CommandState GetState()
    {
      lock (this)
      {
        return state;
      }
    }

    internal void SetState(EnterpriseDT.Net.FtpServer.Ftp.CommandState value)
    {
      lock (this)
      {
        // Saved under the same lock as the new state, so GetPreviousState returns the state that
        // held before the latest SetState. Setting the same value twice makes the two equal.
        previousState = state;
        log.Debug("setting state to " + value);
        state = value;
      }
    }

    internal System.Globalization.CultureInfo GetCulture()
    {
      return culture;
    }

    internal void SetCulture(System.Globalization.CultureInfo value)
    {
      // An unsupported culture throws NotSupportedException and leaves the current culture
      // unchanged.
      if (!GetMessageTranslator().IsCultureSupported(value))
      {
        throw new System.NotSupportedException("Culture, " + value.Name + ", is not supported.");
      }
      culture = value;
    }

    internal void StartPassiveWaitTimeout()
    {
      int timeoutPassiveWait = ServerContext.FTPConfiguration.TimeoutPassiveWait;
      // A zero or negative setting disables the timeout, and nothing is scheduled.
      if (timeoutPassiveWait > 0)
      {
        ServerContext.Server.GetTimedEventThread().Schedule(timeoutPassiveWait, GetPassiveWaitTimeoutName(), new EnterpriseDT.Net.FtpServer.Utility.Runner(OnPassiveWaitTimeout));
      }
    }

    internal void CancelPassiveWaitTimeout()
    {
      ServerContext.Server.GetTimedEventThread().Cancel(GetPassiveWaitTimeoutName());
    }

    private string GetPassiveWaitTimeoutName()
    {
      // Start and cancel both use this per-session name to refer to the one scheduled passive-wait
      // timeout.
      return "PassiveWait-" + GetSessionId();
    }

    internal override void StartLoginTimeout()
    {
      int timeoutLogin = ServerContext.FTPConfiguration.TimeoutLogin;
      EnterpriseDT.Net.FtpServer.Utility.Runner runner = null;
      // A zero or negative TimeoutLogin schedules nothing; otherwise OnLoginTimeout runs after
      // that delay under the login timeout name.
      if (timeoutLogin > 0)
      {
        log.Log(EnterpriseDT.Util.Debug.Level.DEBUG, "Launching login timeout ({0} ms): {1}", new object[]
        {
          timeoutLogin,
          Name
        });
        Scheduling.TimedEventThread timedEvents = ServerContext.Server.GetTimedEventThread();
        int time = timeoutLogin;
        string desc = GetLoginTimeoutName();
        if (runner == null)
        {
          runner = new EnterpriseDT.Net.FtpServer.Utility.Runner(OnLoginTimeout);
        }
        timedEvents.Schedule(time, desc, runner);
      }
    }

    /// <summary>
    /// Runs on the timed event thread. The log tag ties its messages to this session and is cleared
    /// afterwards, and exceptions are logged rather than passed to the thread.
    /// </summary>
    private void OnPassiveWaitTimeout()
    {
      EnterpriseDT.Util.Debug.Logger.SetTag(LogTag);
      try
      {
        log.Warn("TimeoutPassiveWait: {0}", null, new object[]
        {
          GetPassiveWaitTimeoutName()
        });
        // The session goes back to waiting for a command before the abandoned transfer is torn
        // down.
        SetState(EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand);
        ReleaseTransferResources();
      }
      catch (System.Exception exception)
      {
        log.Error("OnIdleTimeout", exception);
      }
      EnterpriseDT.Util.Debug.Logger.ClearTag();
    }

    /// <summary>
    /// Runs on the timed event thread when the login timeout expires. It returns the session to
    /// AwaitCommand and then closes it, logging any exception.
    /// </summary>
    private void OnLoginTimeout()
    {
      EnterpriseDT.Util.Debug.Logger.SetTag(LogTag);
      try
      {
        log.Warn("TimeoutLogin: {0}", null, new object[]
        {
          GetLoginTimeoutName()
        });
        SetState(EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand);
        Close();
      }
      catch (System.Exception exception)
      {
        log.Error("OnIdleTimeout", exception);
      }
      EnterpriseDT.Util.Debug.Logger.ClearTag();
    }
  }
}
