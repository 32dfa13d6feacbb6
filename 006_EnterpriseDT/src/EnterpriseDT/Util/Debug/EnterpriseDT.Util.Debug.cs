/*
 * Logging contracts: ordered severity levels, a tag provider, appenders that take text or
 * exceptions, and a log-message callback.
 */
using System;
using EnterpriseDT.Net.FtpServer.Admin;


namespace EnterpriseDT.Util.Debug
{
  public enum LogLevel
  {
    /// <summary>
    /// Off is below Fatal and All well above Debug, so they order outside every named level.
    /// </summary>
    Off = -1,
    Fatal = 0,
    Error,
    Warning,
    Information,
    Debug,
    All = 10
  }

  public interface ILogTag
  {
    string GetLogTag();
  }

  public interface Appender
  {
    void Close();
    void Log(string msg);
    void Log(Exception t);
  }

  public interface CustomLogLevelAppender : Appender
  {
    Level CurrentLevel { get; set; }
  }

  public delegate void LogMessageHandler(object sender, LogMessageEventArgs e);
}
