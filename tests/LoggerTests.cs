using System;
using System.Collections.Generic;
using EnterpriseDT.Util.Debug;
using Xunit;

namespace Tests
{
  public class LoggerTests
  {
    private class ListAppender : CustomLogLevelAppender
    {
      public readonly List<string> Lines = new List<string>();
      public Level CurrentLevel { get; set; }
      public void Close() { }
      public void Log(string msg) { Lines.Add(msg); }
      public void Log(Exception t) { Lines.Add("exception: " + t.Message); }
    }

    [Fact]
    public void MessagesPassTheAppendersOwnLevelWithTheirTagAndArguments()
    {
      Logger log = Logger.GetLogger("LoggerTests");
      var appender = new ListAppender { CurrentLevel = Level.INFO };
      Level saved = Logger.CurrentLevel;
      Logger.AddAppender(appender);
      try
      {
        Logger.CurrentLevel = Level.OFF;
        Logger.SetTag(new LogTag("Session.7"));
        log.Debug("hidden {0}", 1);
        log.Warn("shown {0} of {1}", 2, 3);
        log.Error("failed", new InvalidOperationException("boom"));
        Logger.ClearTag();
        log.Info("untagged");
        Assert.False(log.DebugEnabled);

        Assert.Equal(4, appender.Lines.Count);
        Assert.EndsWith(" WARN LoggerTests [Session.7] shown 2 of 3", appender.Lines[0]);
        Assert.EndsWith(" ERROR LoggerTests [Session.7] failed", appender.Lines[1]);
        Assert.Equal("exception: boom", appender.Lines[2]);
        Assert.EndsWith("[] untagged", appender.Lines[3]);
      }
      finally
      {
        Logger.RemoveAppender(appender);
        Logger.CurrentLevel = saved;
      }
    }

    [Fact]
    public void LevelsAreReadByTheirLogNamesAndCompareByThreshold()
    {
      Assert.Same(Level.WARN, Level.GetLevel("warn"));
      Assert.Same(Level.WARN, Level.GetLevel("Warning"));
      Assert.Same(Level.ALL, Level.GetLevel(LogLevel.All));
      Assert.Null(Level.GetLevel("LOUD"));
      Assert.True(Level.ERROR.IsGreaterOrEqual(Level.DEBUG));
      Assert.False(Level.DEBUG.IsGreaterOrEqual(Level.INFO));
      Assert.False(Level.OFF.IsGreaterOrEqual(Level.ALL));
    }
  }
}
