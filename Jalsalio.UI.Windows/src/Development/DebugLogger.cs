/*
 * Provides a lazily built, process-wide logger. Its log methods append timestamped lines to the
 * file named by LogFileName, and its Try wrappers run delegates and log what they throw. Each log
 * call returns early when IsOn is false or when its level is below the static Level; otherwise it
 * opens the file and appends ASCII text through WriteToEnd. A line carries the id passed to Start,
 * the time, and caller method names read at fixed stack-frame depths. The Try overloads switch the
 * UI culture through Utils around the delegate, let a catch clause suppress logging, run a finally
 * clause, and restore the saved culture.
 */
using Jalsalio.UI.Utils;
using Jalsalio.UI.Utils.Exceptions;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Jalsalio.UI.Windows.Diagnostics
{
  public class DebugLogger
  {
    /// <summary>
    /// Set once by Instance and never cleared; it stays set even when Instance returns null after a
    /// failed header write.
    /// </summary>
    private static DebugLogger _instance = null;
    /// <summary>
    /// Line prefix read on every write and set by Start; the Started header uses whatever value is
    /// present when Instance first builds the logger.
    /// </summary>
    private static string _id = string.Empty;

    public static string PredefinedDirPath
    {
      private get;
      set;
    } = @"C:\ODS";

    /// <summary>
    /// Executable name used both in the Started header and in the log file name; it is static and
    /// resolved once, in the constructor.
    /// </summary>
    private static string _appExeFileName = null;

    /// <summary>
    /// Global threshold shared by all callers: a message is written only when its integer level is
    /// at least this value.
    /// </summary>
    public static LogLevel Level
    {
      get
      {
        return _Level;
      }

      set
      {
        _Level = value;
      }
    }

    private static LogLevel _Level = LogLevel.All;

    /// <summary>
    /// Thresholds are compared as integers, and several names alias one value, e.g. Warn and
    /// Warning are both 60, and trace and All are both 0.
    /// </summary>
    public enum LogLevel
    {
      All = 0,              // All configured logging is output
      Data = 10,
      Development = 20,
      Testing = 30,
      Info = 40,
      Notice = 50,
      Notification = Notice,
      Warning = 60,
      Warn = Warning,
      Error = 70,
      error = Error,
      /// <summary>
      /// As Level, this highest value lets through only messages logged at 80 or above.
      /// </summary>
      RELEASE_4_PREVIEW = 80,
      // The most detailed setting: as Level, it lets every message pass.
      trace = All,
      /// <summary>
      /// Alias of Data, so it compares as 10.
      /// </summary>
      EventLogLevelLocalDebug = Data,
    }

    /// <summary>
    /// Categories some callers log under; each one is written at the level of the same name.
    /// </summary>
    public enum DebugCategory
    {
      Information = LogLevel.Info,
    }

    /// <summary>
    /// Master switch checked by every log path before any file access; the constructor sets it to
    /// false.
    /// </summary>
    public static bool IsOn
    {
      get;
      set;
    }

    /// <summary>
    /// True once Instance has built the singleton; PredefinedDirPath must be set before that.
    /// </summary>
    public static bool IsInitialized => _instance != null;

    public string LogDirPath
    {
      get;
      private set;
    }

    public string LogFileName
    {
      get;
      private set;
    }

    public static DebugLogger Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new DebugLogger(PredefinedDirPath);
          // The header steps run only when the constructor produced a file name.
          if (!string.IsNullOrEmpty(_instance.LogFileName))
          {
            FileInfo info = new FileInfo(_instance.LogFileName);
            // A zero-length file is new, so it first gets a line with the OS major, minor and
            // build numbers and the numeric platform id.
            if (info.Length <= 0)
            {
              try
              {
                using (FileStream fs = File.OpenWrite(_instance.LogFileName))
                {
                  if (fs != null)
                  {
                    if (!fs.CanWrite)
                    {
                      Console.WriteLine("Logger: Opened file " + _instance.LogFileName + " but unable to write in it");
                      // Returning null leaves _instance set, so the next read of Instance skips
                      // this setup and returns the logger.
                      return null;
                    }
                    OperatingSystem os = Environment.OSVersion;
                    _instance.WriteToEnd(fs, string.Format("System: {0}.{1} (build {2}) , Platform ID {3}", os.Version.Major, os.Version.Minor, os.Version.Build, (int)os.Platform));
                  }
                }
              }
              catch (Exception ex)
              {
                Console.WriteLine("Logger: Unable to open file " + _instance.LogFileName + " for writing: " + ex.Message);
                return null;
              }
            }

            try
            {
              using (FileStream fs = File.OpenWrite(_instance.LogFileName))
              {
                // Two blank lines separate this run from earlier runs in the same file, followed
                // by the entry assembly's title and version.
                _instance.WriteToEnd(fs, Environment.NewLine + Environment.NewLine + Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title + " version " + Assembly.GetEntryAssembly().GetName().Version);
                // TrimStart with an empty array trims white space, so an empty _id yields "Started
                // - '..." and an id of A1 yields "A1 Started - '...". The quoted slashes in the
                // timestamp stay slashes in any culture, and milliseconds follow a colon.
                _instance.WriteToEnd(fs, Environment.NewLine + (_id + " Started - '").TrimStart(new char[] { }) + _appExeFileName + "', User - '" + UserIdentities.GetCurrentUserName() + "', " + DateTime.Now.ToString("yyyy'/'M'/'d HH:mm:ss:fff"));
              }
            }
            catch (Exception ex)
            {
              Console.WriteLine("Logger: Unable to open file " + _instance.LogFileName + " for writing: " + ex.Message);
              return null;
            }
          }
        }

        return _instance;
      }
    }

    private DebugLogger(string logDirPath = null)
    {
      IsOn = false;

      if (!IsOn)
        return;

      LogFileName = string.Empty;

      // Loops until a directory is chosen: a well-formed argument is used as given, and a
      // FormatException from validation clears the candidate so the next pass takes the other
      // branch.
      string logDirPathstring = logDirPath;
      do
      {
        if (logDirPathstring != null)
        {
          try
          {
            FileSystem.ValidateWellFormedDirectoryPath(logDirPath);
            LogDirPath = logDirPath;
            break;
          }
          catch (FormatException)
          {
            logDirPathstring = null;
          }
        }
        else
        {
          LogDirPath = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), LogDirPath);
          break;
        }
      } while (true);

      // CreateDirectory also creates any missing parent folders.
      if (!Directory.Exists(LogDirPath))
      {
        Directory.CreateDirectory(LogDirPath);
      }

      // Collects diagnostics while the executable is being identified; it is written into the log
      // only after the log file exists.
      string failedMsg = null;

      string execFileFullName = null;
      try
      {
        // If this throws, the next block tries FileSystem.GetProcessExecutableFilePath instead.
        execFileFullName = Process.GetCurrentProcess().MainModule.FileName;
      }
      catch (Exception ex) // Exceptions: [Win32Exception, InvalidOperationException, NotSupportedException]
      {
        failedMsg += Environment.NewLine + "Failed to determine current process module file name - trying not to require additional privileges";
        failedMsg += Environment.NewLine + ex.ToString();
      }

      if (execFileFullName == null)
      {
        execFileFullName = FileSystem.GetProcessExecutableFilePath(Process.GetCurrentProcess());
        if (execFileFullName == null)
        {
          failedMsg = Environment.NewLine + string.Format("{0}", DateTime.Now) + Environment.NewLine + "Failed to determine executable file path without requiring additional privileges using kernel32.dll";
          try
          {
            // Falls back to the entry assembly name plus .exe, or to the fixed name
            // CurrentApplication when that lookup throws.
            _appExeFileName = Assembly.GetEntryAssembly().GetName().Name + ".exe";
          }
          catch (Exception ex) // Exceptions: [ArgumentNullException]
          {
            failedMsg += Environment.NewLine + "Failed to determine executable entry assembly name - using CurrentApplication";
            failedMsg += Environment.NewLine + ex.ToString();
            _appExeFileName = "CurrentApplication";
          }
        }
      }

      // The name comes from the resolved path only when neither fallback already set it.
      if (_appExeFileName == null)
      {
        FileInfo execFileInfo = new FileInfo(execFileFullName);
        _appExeFileName = execFileInfo.Name;
      }

      // One file per executable and user: the executable name, a hyphen, the value from
      // UserIdentities.GetCurrentUserSID, and .txt. Path.GetFileName keeps only the last segment
      // if that combination contains a separator.
      LogFileName = Path.Combine(LogDirPath, Path.GetFileName(_appExeFileName + "-" + UserIdentities.GetCurrentUserSID() + ".txt"));

      if (!File.Exists(LogFileName))
      {
        try
        {
          // Creates an empty file and closes it at once, so the zero-length check in Instance
          // treats it as new and writes the system line.
          using (File.Create(LogFileName))
          { }
        }
        catch (UnauthorizedAccessException uaEx)
        {
          Console.WriteLine(uaEx.Message);
          // Ends the whole process with exit code 0 when the file can't be created.
          Environment.Exit(0);
        }
        catch (Exception ex)
        {
          Console.WriteLine(ex.Message);
          Environment.Exit(0);
        }
      }

      if (failedMsg != null)
      {
        using (FileStream fs = File.OpenWrite(LogFileName))
        {
          if (fs != null)
          {
            WriteToEnd(fs, Environment.NewLine + failedMsg);
          }
        }
      }
    }

    /// <summary>
    /// Appends by seeking to the end, because File.OpenWrite opens at position 0 and would
    /// otherwise overwrite existing text. ASCIIEncoding turns each non-ASCII character into '?', so
    /// é is written as ?. Write failures are reported on the console and are not rethrown.
    /// </summary>
    private void WriteToEnd(FileStream writeStream, string s)
    {
      writeStream.Seek(0, SeekOrigin.End);

      byte[] buffer = new ASCIIEncoding().GetBytes(s.ToArray());
      try
      {
        writeStream.Write(buffer, 0, buffer.Length);
      }
      catch (Exception ex) // Exceptions: [IOException, NotSupportedException, ObjectDisposedException]
      {
        Console.WriteLine(string.Format("Logger: Unable to write {0} bytes to {1}: {2}", buffer.Length, LogFileName, ex.Message));
      }
    }

    /// <summary>
    /// Sets the line prefix and forces the singleton to be built, so the Started header carries
    /// this id; calling it after Instance was first read only changes later lines.
    /// </summary>
    public static void Start(string appInstanceId = "")
    {
      _id = appInstanceId;
      var instance = Instance;
    }

    /// <summary>
    /// The overloads differ only in how the level is given; all pass an int to LogLine, e.g.
    /// DebugCategory.Information becomes 40.
    /// </summary>
    public void Log(string s, LogLevel level = LogLevel.Testing)
    {
      LogLine(s, (int)level);
    }

    public void Log(string s, DebugCategory category)
    {
      LogLine(s, (int)category);
    }

    public void Log(string s, int level)
    {
      LogLine(s, level);
    }

    private void LogLine(string s, int level)
    {
      // Example: with Level set to Info (40), a default Log call at Testing (30) is dropped, while
      // Warning (60) is written.
      if (!IsOn || level < (int)Level)
        return;

      FileStream writeStream = null;

      try
      {
        // A new stream per line keeps the file closed between calls; using disposes it even when
        // WriteToEnd reports a failure.
        using (writeStream = File.OpenWrite(LogFileName))
        {
          if (writeStream != null)
          {
            if (!writeStream.CanWrite)
            {
              Console.WriteLine("Logger: Opened file " + LogFileName + " but unable to write to it");
              return;
            }

            StackTrace st = new StackTrace();
            // Frame 2 is the method that called Log and frame 3 is its caller. Calling through
            // another helper shifts both names.
            WriteToEnd(writeStream, Environment.NewLine + (_id + " ").TrimStart(new char[] { }) + DateTime.Now.ToString("HH:mm:ss:fff") + " " + st.GetFrame(3).GetMethod().Name + "() -> " + st.GetFrame(2).GetMethod().Name + "(): " + s);
          }
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine("DebugLogger: Unable to open file " + LogFileName + " for writing: " + ex.Message);
      }
    }

    /// <summary>
    /// With isDetailed true, the full exception text, including inner exceptions and the stack
    /// trace, goes through the string Log overload at the given level.
    /// </summary>
    private void LogCatch(Exception exception, bool isDetailed = false, int level = (int)LogLevel.Testing)
    {
      if (!IsOn || level < (int)Level)
        return;

      if (isDetailed)
      {
        Log(exception.ToString(), level);
      }
      else
      {
        FileStream writeStream = null;

        try
        {
          using (writeStream = File.OpenWrite(LogFileName))
          {
            if (writeStream != null)
            {
              if (!writeStream.CanWrite)
              {
                Console.WriteLine("Logger: Opened file " + LogFileName + " but unable to write to it");
                return;
              }

              StackTrace st = new StackTrace();
              string msg = exception.Message;
              if (exception.Message.Last() == '.')
              {
                msg = exception.Message.Substring(0, exception.Message.Length - 1);
              }
              string ex_title = exception.GetType() + ": " + msg;
              WriteToEnd(writeStream, Environment.NewLine + (_id + " ").TrimStart(new char[] { }) + DateTime.Now.ToString("HH:mm:ss:fff") + " " + st.GetFrame(7)?.GetMethod().Name + "() -> " + st.GetFrame(6)?.GetMethod().Name + "() - " + ex_title);
            }
          }
        }
        catch (Exception ex)
        {
          Console.WriteLine("Logger: Unable to open file " + LogFileName + " for writing: " + ex.Message);
          return;
        }

        BaseException baseEx = exception as BaseException;
        if (baseEx != null && baseEx.InnerException != null)
        {
          Log(baseEx.InnerException, isDetailed);
        }
      }
    }

    /// <summary>
    /// Defaults to the short one-line form at Testing level.
    /// </summary>
    public void Log(Exception exception, bool printStackTrace = false, LogLevel logLevel = LogLevel.Testing)
    {
      Log(exception, printStackTrace, (int)logLevel);
    }

    public void Log(Exception exception, bool isDetailed, int level)
    {
      if (!IsOn || level < (int)Level)
        return;

      // Detailed mode writes exception.ToString(), which already includes inner exceptions and the
      // stack trace.
      if (isDetailed)
      {
        Log(exception.ToString(), level);
      }
      else
      {
        FileStream writeStream = null;

        try
        {
          using (writeStream = File.OpenWrite(LogFileName))
          {
            if (writeStream != null)
            {
              if (!writeStream.CanWrite)
              {
                Console.WriteLine("Logger: Opened file " + LogFileName + " but unable to write to it");
                return;
              }

              StackTrace st = new StackTrace();
              string msg = exception.Message;
              // A trailing period is dropped, e.g. "Value cannot be null." becomes
              // "System.ArgumentNullException: Value cannot be null".
              if (exception.Message.Last() == '.')
              {
                msg = exception.Message.Substring(0, exception.Message.Length - 1);
              }
              string ex_title = exception.GetType() + ": " + msg;
              // GetFrame returns null past the top of the stack, and ?. then yields an empty name,
              // giving "() -> () - ..." instead of throwing.
              WriteToEnd(writeStream, Environment.NewLine + (_id + " ").TrimStart(new char[] { }) + DateTime.Now.ToString("HH:mm:ss:fff") + " " + st.GetFrame(4)?.GetMethod().Name + "() -> " + st.GetFrame(3)?.GetMethod().Name + "() - " + ex_title);
            }
          }
        }
        catch (Exception ex)
        {
          Console.WriteLine("Logger: Unable to open file " + LogFileName + " for writing: " + ex.Message);
          return;
        }

        // Short mode walks BaseException chains itself: each inner exception is logged again
        // through the default overload, so at Testing level rather than at the level passed in.
        BaseException baseEx = exception as BaseException;
        if (baseEx != null && baseEx.InnerException != null)
        {
          Log(baseEx.InnerException, isDetailed);
        }
      }
    }

    /// <summary>
    /// Returns tryClause's result, or null when tryClause is null or throws; a caught exception is
    /// logged and never rethrown. If catchClause is given, logging happens only when it returns
    /// true, and every message uses the default Testing level.
    /// </summary>
    public object Try(Func<object> tryClause, Func<Exception, bool> catchClause, Action finallyClause = null)
    {
      // Starts true, so an exception thrown by catchClause itself still leads to both exceptions
      // being logged.
      bool doLog = true;
      // Saved before the switch so the innermost finally restores it even when finallyClause
      // throws.
      CultureInfo currentThreadCultureInfo = Thread.CurrentThread.CurrentUICulture;
      try
      {
        Utils.SetCurrentThreadUICulture();
        return tryClause != null ? tryClause() : null;
      }
      catch (Exception ex)
      {
        if (catchClause != null)
        {
          Exception innerEx = null;
          try
          {
            doLog = catchClause(ex);
          }
          catch (Exception cex)
          {
            innerEx = cex;
          }
          finally
          {
            if (doLog)
            {
              // The detailed text already contains the inner exception, which is then logged again
              // in short form below.
              LogCatch(ex, true);
              if (ex.InnerException != null)
              {
                Log("Inner exception:");
                Log(ex.InnerException);
              }
              if (innerEx != null)
              {
                Log("Exception thrown during the execution of 'catch' clause of the previous exception:");
                Log(innerEx);
              }
            }
          }
        }
        else
        {
          LogCatch(ex, true);
          if (ex.InnerException != null)
          {
            Log("Inner exception:");
            Log(ex.InnerException);
          }
        }
      }
      finally
      {
        try
        {
          if (finallyClause != null)
            finallyClause();
        }
        catch (Exception ex)
        {
          Log("Exception thrown during the execution of 'finally' clause:");
          Log(ex);
        }
        finally
        {
          Utils.SetCurrentThreadUICulture(currentThreadCultureInfo);
        }
      }

      // Reached only after a caught exception, since the try block returns directly.
      return null;
    }

    /// <summary>
    /// Unlike the Func&lt;object&gt; form, a caught exception is logged in short form when
    /// catchClause is given and in full when it is not, and every message uses logLevel.
    /// </summary>
    public void Try(Action tryClause, Func<Exception, bool> catchClause, Action finallyClause = null, LogLevel logLevel = LogLevel.Testing)
    {
      CultureInfo currentThreadCultureInfo = Thread.CurrentThread.CurrentUICulture;
      bool doLog = true;

      try
      {
        Utils.SetCurrentThreadUICulture();
        if (tryClause != null)
          tryClause();
      }
      catch (Exception ex)
      {
        if (catchClause != null)
        {
          Exception innerEx = null;
          try
          {
            doLog = catchClause(ex);
          }
          catch (Exception cex)
          {
            innerEx = cex;
          }
          finally
          {
            if (doLog)
            {
              Log(ex, false, logLevel);
              if (ex.InnerException != null)
              {
                Log("Inner exception:", logLevel);
                Log(ex.InnerException, false, logLevel);
              }
              if (innerEx != null)
              {
                Log("Exception thrown during the execution of 'catch' clause of the previous exception:", logLevel);
                Log(innerEx, false, logLevel);
              }
            }
          }
        }
        else
        {
          LogCatch(ex, true, (int)logLevel);
          if (ex.InnerException != null)
          {
            Log("Inner exception:", logLevel);
            Log(ex.InnerException, false, logLevel);
          }
        }
      }
      finally
      {
        try
        {
          if (finallyClause != null)
            finallyClause();
        }
        catch (Exception ex)
        {
          Log("Exception thrown during the execution of 'finally' clause:", logLevel);
          Log(ex, false, logLevel);
        }
        finally
        {
          Utils.SetCurrentThreadUICulture(currentThreadCultureInfo);
        }
      }
    }

    /// <summary>
    /// This catch clause can't suppress logging: the exception is always logged in full after
    /// catchClause runs, even if catchClause throws.
    /// </summary>
    public void Try(Action tryClause, Action<Exception> catchClause = null, Action finallyClause = null, LogLevel level = LogLevel.Testing)
    {
      CultureInfo currentThreadCultureInfo = Thread.CurrentThread.CurrentUICulture;

      try
      {
        Utils.SetCurrentThreadUICulture();
        if (tryClause != null)
          tryClause();
      }
      catch (Exception ex)
      {
        if (catchClause != null)
        {
          Exception innerEx = null;
          try
          {
            catchClause(ex);
          }
          catch (Exception cex)
          {
            innerEx = cex;
          }
          finally
          {
            LogCatch(ex, true, (int)level);
            if (ex.InnerException != null)
            {
              Log("Inner exception:", (int)level);
              Log(ex.InnerException, false, (int)level);
            }
            if (innerEx != null)
            {
              Log("Exception thrown during the execution of 'catch' clause of the previous exception:", (int)level);
              Log(innerEx, false, (int)level);
            }
          }
        }
        else
        {
          LogCatch(ex, true, (int)level);
          if (ex.InnerException != null)
          {
            Log("Inner exception:", (int)level);
            Log(ex.InnerException, false, (int)level);
          }
        }
      }
      finally
      {
        try
        {
          if (finallyClause != null)
            finallyClause();
        }
        catch (Exception ex)
        {
          Log("Exception thrown during the execution of 'finally' clause:", (int)level);
          Log(ex, false, (int)level);
        }
        finally
        {
          Utils.SetCurrentThreadUICulture(currentThreadCultureInfo);
        }
      }
    }

    /// <summary>
    /// Catches only TException; any other exception passes on to the caller once finallyClause
    /// has run. A catchClause returning false suppresses logging.
    /// </summary>
    public void Try<TException>(Action tryClause, Func<TException, bool> catchClause = null, Action finallyClause = null, LogLevel logLevel = LogLevel.Testing)
      where TException : Exception
    {
      Try<TException, TException>(tryClause, catchClause, null, finallyClause, logLevel);
    }

    /// <summary>
    /// Catches only TException1 and TException2, each handed to its own catch clause (the first
    /// type that matches wins); any other exception passes on to the caller.
    /// </summary>
    public void Try<TException1, TException2>(Action tryClause, Func<TException1, bool> catchClause1 = null, Func<TException2, bool> catchClause2 = null, Action finallyClause = null, LogLevel logLevel = LogLevel.Testing)
      where TException1 : Exception
      where TException2 : Exception
    {
      CultureInfo currentThreadCultureInfo = Thread.CurrentThread.CurrentUICulture;

      try
      {
        Utils.SetCurrentThreadUICulture();
        if (tryClause != null)
          tryClause();
      }
      catch (TException1 ex)
      {
        LogCaught(ex, catchClause1, logLevel);
      }
      catch (TException2 ex)
      {
        LogCaught(ex, catchClause2, logLevel);
      }
      finally
      {
        try
        {
          if (finallyClause != null)
            finallyClause();
        }
        catch (Exception ex)
        {
          Log("Exception thrown during the execution of 'finally' clause:", logLevel);
          Log(ex, false, logLevel);
        }
        finally
        {
          Utils.SetCurrentThreadUICulture(currentThreadCultureInfo);
        }
      }
    }

    /// <summary>
    /// A null catchClause leaves doLog true, so the exception is logged; an exception thrown by
    /// catchClause is logged after the original rather than rethrown.
    /// </summary>
    private void LogCaught<TException>(TException ex, Func<TException, bool> catchClause, LogLevel logLevel)
      where TException : Exception
    {
      bool doLog = true;
      Exception innerEx = null;
      try
      {
        if (catchClause != null)
          doLog = catchClause(ex);
      }
      catch (Exception cex)
      {
        innerEx = cex;
      }

      if (doLog)
      {
        LogCatch(ex, true, (int)logLevel);
        if (ex.InnerException != null)
        {
          Log("Inner exception:", logLevel);
          Log(ex.InnerException, false, logLevel);
        }
        if (innerEx != null)
        {
          Log("Exception thrown during the execution of 'catch' clause of the previous exception:", logLevel);
          Log(innerEx, false, logLevel);
        }
      }
    }

    /// <summary>
    /// Logs the full exception text at Testing level unless catchClause returns false. Unlike Try,
    /// exceptions thrown by catchClause or finallyClause are not caught here and reach the caller.
    /// </summary>
    public object TryDetailed(Func<object> tryClause, Func<Exception, bool> catchClause = null, Action finallyClause = null)
    {
      CultureInfo currentThreadCultureInfo = Thread.CurrentThread.CurrentUICulture;
      try
      {
        Utils.SetCurrentThreadUICulture();
        return tryClause != null ? tryClause() : null;
      }
      catch (Exception ex)
      {
        bool doLog = true;
        if (catchClause != null)
        {
          doLog = catchClause(ex);
        }
        if (doLog)
        {
          Log(ex, true);
        }
      }
      finally
      {
        if (finallyClause != null)
          finallyClause();
        Utils.SetCurrentThreadUICulture(currentThreadCultureInfo);
      }

      return null;
    }

    /// <summary>
    /// Same handling as the Func&lt;object&gt; form, without a result.
    /// </summary>
    public void TryDetailed(Action tryClause, Func<Exception, bool> catchClause = null, Action finallyClause = null)
    {
      CultureInfo currentThreadCultureInfo = Thread.CurrentThread.CurrentUICulture;
      try
      {
        Utils.SetCurrentThreadUICulture();
        if (tryClause != null)
          tryClause();
      }
      catch (Exception ex)
      {
        bool doLog = true;
        if (catchClause != null)
        {
          doLog = catchClause(ex);
        }
        if (doLog)
        {
          Log(ex, true);
        }
      }
      finally
      {
        if (finallyClause != null)
          finallyClause();
        Utils.SetCurrentThreadUICulture(currentThreadCultureInfo);
      }
    }
  }
}
