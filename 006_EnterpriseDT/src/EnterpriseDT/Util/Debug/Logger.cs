using System;
using System.Collections.Generic;
using System.Globalization;

namespace EnterpriseDT.Util.Debug
{
  /// <summary>
  /// A log level: wraps a <see cref="LogLevel"/> so it can be compared and named.
  /// </summary>
  public class Level
  {
    public static readonly Level OFF = new Level(LogLevel.Off, "OFF");
    public static readonly Level FATAL = new Level(LogLevel.Fatal, "FATAL");
    public static readonly Level ERROR = new Level(LogLevel.Error, "ERROR");
    public static readonly Level WARN = new Level(LogLevel.Warning, "WARN");
    public static readonly Level INFO = new Level(LogLevel.Information, "INFO");
    public static readonly Level DEBUG = new Level(LogLevel.Debug, "DEBUG");
    public static readonly Level ALL = new Level(LogLevel.All, "ALL");

    private static readonly Level[] levels = { OFF, FATAL, ERROR, WARN, INFO, DEBUG, ALL };

    private readonly LogLevel level;
    private readonly string name;

    private Level(LogLevel level, string name)
    {
      this.level = level;
      this.name = name;
    }

    public LogLevel GetLevel()
    {
      return level;
    }

    /// <summary>
    /// True when a message at this level passes a threshold of <paramref name="threshold"/>.
    /// </summary>
    public bool IsGreaterOrEqual(Level threshold)
    {
      return level != LogLevel.Off && threshold.level >= level;
    }

    public static Level GetLevel(LogLevel level)
    {
      foreach (Level l in levels)
        if (l.level == level)
          return l;
      return level < LogLevel.Off ? OFF : ALL;
    }

    /// <summary>
    /// Reads a level name as log4net and the log files write it (WARN, INFO ...); the
    /// enumeration's names (Warning, Information ...) are accepted too. Unknown names give null.
    /// </summary>
    public static Level GetLevel(string level)
    {
      if (level == null)
        return null;
      foreach (Level l in levels)
        if (string.Equals(l.name, level.Trim(), StringComparison.OrdinalIgnoreCase))
          return l;
      LogLevel value;
      if (Enum.TryParse(level.Trim(), true, out value))
        return GetLevel(value);
      return null;
    }

    public override string ToString()
    {
      return name;
    }
  }

  /// <summary>
  /// Names the context of log messages (a session, a site, the console ...).
  /// </summary>
  public class LogTag : ILogTag
  {
    private readonly string name;

    public LogTag(string name)
    {
      this.name = name;
    }

    public virtual string Name
    {
      get { return name; }
    }

    public string GetLogTag()
    {
      return Name;
    }

    public override string ToString()
    {
      return Name;
    }
  }

  /// <summary>
  /// The logger the whole product writes through. Messages pass the global threshold
  /// (<see cref="CurrentLevel"/>), then go to log4net under the logger's name, with the
  /// thread's tag in the log4net property "tag", and to each added <see cref="Appender"/>.
  /// </summary>
  public class Logger
  {
    private static Level currentLevel = Level.INFO;
    private static readonly List<Appender> appenders = new List<Appender>();
    [ThreadStatic]
    private static ILogTag tag;

    private readonly string name;
    private readonly log4net.ILog log;

    private Logger(string name)
    {
      this.name = name;
      log = log4net.LogManager.GetLogger(name);
    }

    public static Logger GetLogger(string name)
    {
      return new Logger(name);
    }

    public static Logger GetLogger(Type type)
    {
      return new Logger(type.Name);
    }

    public static Level CurrentLevel
    {
      get { return currentLevel; }
      set { currentLevel = value ?? Level.OFF; }
    }

    public static void SetTag(ILogTag logTag)
    {
      tag = logTag;
      log4net.ThreadContext.Properties["tag"] = logTag != null ? logTag.GetLogTag() : "";
    }

    public static ILogTag GetTag()
    {
      return tag;
    }

    public static void ClearTag()
    {
      tag = null;
      log4net.ThreadContext.Properties.Remove("tag");
    }

    public static void AddAppender(Appender appender)
    {
      lock (appenders)
        appenders.Add(appender);
    }

    public static void RemoveAppender(Appender appender)
    {
      lock (appenders)
        appenders.Remove(appender);
    }

    public string Name
    {
      get { return name; }
    }

    public bool IsEnabledFor(Level level)
    {
      return level.IsGreaterOrEqual(currentLevel);
    }

    public bool DebugEnabled
    {
      get { return IsEnabledFor(Level.DEBUG); }
    }

    public bool InfoEnabled
    {
      get { return IsEnabledFor(Level.INFO); }
    }

    public bool ErrorEnabled
    {
      get { return IsEnabledFor(Level.ERROR); }
    }

    public void Log(Level level, string message, params object[] args)
    {
      Write(level, message, null, args);
    }

    public void All(string message, params object[] args) { Write(Level.ALL, message, null, args); }
    public void Debug(string message, params object[] args) { Write(Level.DEBUG, message, null, args); }
    public void Debug(string message, Exception t, params object[] args) { Write(Level.DEBUG, message, t, args); }
    public void Info(string message, params object[] args) { Write(Level.INFO, message, null, args); }
    public void Info(string message, Exception t, params object[] args) { Write(Level.INFO, message, t, args); }
    public void Warn(string message, params object[] args) { Write(Level.WARN, message, null, args); }
    public void Warn(string message, Exception t, params object[] args) { Write(Level.WARN, message, t, args); }
    public void Error(string message, params object[] args) { Write(Level.ERROR, message, null, args); }
    public void Error(string message, Exception t, params object[] args) { Write(Level.ERROR, message, t, args); }
    public void Error(Exception t) { Write(Level.ERROR, t.Message, t, null); }
    public void Fatal(string message, params object[] args) { Write(Level.FATAL, message, null, args); }

    /// <summary>
    /// An audit record: written to log4net whatever the current level (the audit trigger
    /// decides whether to audit).
    /// </summary>
    public void Audit(string message, params object[] args) { log.Info(Format(message, args)); }
    public void Fatal(string message, Exception t, params object[] args) { Write(Level.FATAL, message, t, args); }

    private void Write(Level level, string message, Exception t, object[] args)
    {
      bool global = IsEnabledFor(level);
      Appender[] targets;
      lock (appenders)
        targets = appenders.ToArray();
      if (!global && Array.TrueForAll(targets, a => !(a is CustomLogLevelAppender)))
        return;
      string text = Format(message, args);
      if (global)
      {
        switch (level.GetLevel())
        {
          case LogLevel.Fatal: log.Fatal(text, t); break;
          case LogLevel.Error: log.Error(text, t); break;
          case LogLevel.Warning: log.Warn(text, t); break;
          case LogLevel.Information: log.Info(text, t); break;
          default: log.Debug(text, t); break;
        }
      }
      if (targets.Length == 0)
        return;
      string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss,fff} {1} {2} [{3}] {4}",
        DateTime.Now, level, name, tag != null ? tag.GetLogTag() : "", text);
      foreach (Appender appender in targets)
      {
        CustomLogLevelAppender custom = appender as CustomLogLevelAppender;
        if (custom != null ? !level.IsGreaterOrEqual(custom.CurrentLevel) : !global)
          continue;
        appender.Log(line);
        if (t != null)
          appender.Log(t);
      }
    }

    private static string Format(string message, object[] args)
    {
      if (message == null || args == null || args.Length == 0)
        return message;
      try
      {
        return string.Format(CultureInfo.InvariantCulture, message, args);
      }
      catch (FormatException)
      {
        return message + " " + string.Join(", ", Array.ConvertAll(args, a => Convert.ToString(a)));
      }
    }
  }
}
