/*
 * Writes plain-text diagnostic entries to one file per executable and user, and wraps delegates so
 * that their exceptions are logged instead of reaching the caller. Instance builds the single
 * shared Logger on first access. It adds a system header to an empty file and then a start banner.
 * Each Log call reopens the file, seeks to its end and appends one timestamped ASCII line tagged
 * with the two calling methods. The Try and TryDetailed overloads run a delegate under invariant
 * UI culture, send any exception to Log and restore the caller's culture. Log writes nothing while
 * IsOn is false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Utils.Exceptions;

namespace Jalsalio.UI.Windows
{
	public class Logger
	{
		/// <summary>
		/// Shared instance created lazily by Instance; stays null until the first access.
		/// </summary>
		private static Logger _instance = null;

		/// <summary>
		/// Read only when Instance first creates the Logger, so setting it after that has no effect
		/// on the existing instance.
		/// </summary>
		public static string LogFolderPath { private get; set; } = @"C:\ODS";

		/// <summary>
		/// Gate checked by both Log overloads; when false they return without touching the file.
		/// </summary>
		public bool IsOn { get; set; }
		public string LogFolderName { get; private set; }
		public string LogFileName { get; private set; }

		public static Logger Instance
		{
			get
			{
				if (_instance == null)
				{
					// _instance is assigned before the file setup below, so if setup fails and
					// this access returns null, later accesses skip the setup and return the
					// instance.
					_instance = new Logger(LogFolderPath);
					
					// File setup runs only when the constructor resolved a file name; otherwise
					// the bare instance is returned.
					if (!string.IsNullOrEmpty(_instance.LogFileName))
					{
						var logInfo = new FileInfo(_instance.LogFileName);
						// Only a new or emptied file gets the system header, so it appears once at
						// the top, e.g. 'System: 6.2 (build 9200) , Platform ID 2'.
						if(logInfo.Length == 0)
						{
							try
							{
								using (FileStream writeStream = File.OpenWrite(_instance.LogFileName))
								{
									if (writeStream != null)
									{
										if (!writeStream.CanWrite)
										{
											Console.WriteLine("Logger: Opened file " + _instance.LogFileName + " but unable to write in it");
											return null;
										}

										var os = Environment.OSVersion;
										_instance.WriteToEnd(writeStream, string.Format("System: {0}.{1} (build {2}) , Platform ID {3}",
											os.Version.Major, os.Version.Minor, os.Version.Build, (int)os.Platform));
									}
								}
							}
							catch (Exception exception)
							{
								Console.WriteLine("Logger: Unable to open file " + _instance.LogFileName + " for writing: " + exception.Message);
								return null;
							}
						}

						try
						{
							// Every first access in a process appends a banner after a blank line,
							// with the executable path, the user name and the local time to the
							// millisecond.
							using (FileStream writeStream = File.OpenWrite(_instance.LogFileName))
							{
								_instance.WriteToEnd(writeStream, Environment.NewLine + Environment.NewLine +
									"Started - '" + Process.GetCurrentProcess().MainModule.FileName + "', " +
										"User - '" + UserUtils.GetCurrentUserName() + "', " +
										DateTime.Now.ToString("yyyy'/'M'/'d HH:mm:ss:fff"));
							}
						}
						catch (Exception exception)
						{
							var errorMsg = "Logger: Unable to open file " + _instance.LogFileName + " for writing: " + exception.Message;
							Console.WriteLine(errorMsg);
							return null;
						}
					}				
				}

				return _instance;
			}
		}

		private Logger(string logFolderPath = null)
		{
			// IsOn starts false and the check below returns at once, so path resolution is
			// skipped, LogFileName and LogFolderName stay null and Instance does no file setup.
			IsOn = false;

			if (!IsOn)
				return;

			LogFileName = string.Empty;
			string folderPath = logFolderPath;
			while(true)
			{
				if (folderPath == null)
				{
					LogFolderName = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), LogFolderName);
					break;
				}

				try
				{
					PathUtils.ValidateWellFormedDirectoryPath(logFolderPath);
				}
				catch (FormatException)
				{
					folderPath = null;
					continue;
				}

				LogFolderName = logFolderPath;
				break;
			}
			
			if (!Directory.Exists(LogFolderName))
			{
				Directory.CreateDirectory(LogFolderName);
			}

			// Joins the executable's full path, a dash, the user's SID and '.txt', then keeps only
			// the last path segment, e.g. 'App.exe-<SID>.txt', so each user of the same executable
			// gets a separate file.
			LogFileName = Path.Combine(LogFolderName, 
				Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName + "-" + UserUtils.GetCurrentUserSID() + ".txt"));

			if (!File.Exists(LogFileName))
			{
				// Creates the empty file and closes the handle at once so later File.OpenWrite
				// calls can open it; the empty file then gets the system header in Instance.
				using (File.Create(LogFileName)) { }
			}
		}

		/// <summary>
		/// Appends s to an already open stream; OpenWrite starts at position 0, so without the seek
		/// each entry would overwrite the start of the file. ASCIIEncoding turns every non-ASCII
		/// character into '?'. Write errors are printed to the console and not rethrown.
		/// </summary>
		private void WriteToEnd(FileStream writeStream, string s)
		{
			writeStream.Seek(0, SeekOrigin.End);
			byte[] result = new ASCIIEncoding().GetBytes(s.ToArray());
			try
			{
				writeStream.Write(result, 0, result.Length);
			}
			catch (Exception exception)
			{
				var errorMsg = string.Format("Logger: Unable to write {0} bytes to {1}: {2}", result.Length, LogFileName, exception.Message);
				Console.WriteLine(errorMsg);
			}
		}

		public void Log(string s)
		{
			if(IsOn)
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

							// Frame 0 is this method, frame 1 the method that called Log and frame
							// 2 its caller, so an entry reads like '14:07:09:042 Outer() ->
							// Inner(): text'.
							StackTrace st = new StackTrace();
							WriteToEnd(writeStream, Environment.NewLine +
								DateTime.Now.ToString("HH:mm:ss:fff") + " " +
								st.GetFrame(2).GetMethod().Name + "() -> " + // Calling method
								st.GetFrame(1).GetMethod().Name + "(): " + // Current method
								s);
						}
					}
				}
				catch (Exception exception)
				{
					Console.WriteLine("Logger: Unable to open file " + LogFileName + " for writing: " + exception.Message);
				}
			}
		}

		/// <summary>
		/// With isDetailed the full ToString text (type, message, inner exceptions, stack trace)
		/// goes through Log(string); otherwise one line with the type and message is written.
		/// </summary>
		public void Log(Exception exception, bool isDetailed = false)
		{
			if (IsOn)
			{
				if(isDetailed)
				{
					Log(exception.ToString());
					return;
				}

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
							// One trailing period is dropped: 'Value is invalid.' becomes
							// 'System.ArgumentException: Value is invalid'.
							if (exception.Message.Length > 0 && exception.Message.Last() == '.')
								msg = exception.Message.Substring(0, exception.Message.Length - 1);
							var message = exception.GetType() + ": " + msg;

							WriteToEnd(writeStream, Environment.NewLine +
								DateTime.Now.ToString("HH:mm:ss:fff") + " " +
								st.GetFrame(2)?.GetMethod().Name + "()" + "->" + // Calling method
								st.GetFrame(1)?.GetMethod().Name + "()" + " - " + // Current method
								message);
						}
					}
				}
				catch (Exception writeException)
				{
					Console.WriteLine("Logger: Unable to open file " + LogFileName + " for writing: " + writeException.Message);
					return;
				}

				// For BaseException wrappers the inner exception follows as its own entry,
				// recursing until a non-BaseException or a null inner; a failed write above
				// returns before this, so inner exceptions are then skipped.
				if (exception is BaseException && exception.InnerException != null)
					Log(exception.InnerException, isDetailed);
			}
		}

		public object Try(Func<object> @try, Func<Exception, bool> @catch = null, Action @finally = null)
		{
			// Starts true so that, if @catch itself throws and never returns a value, both the
			// original exception and the one from @catch are logged.
			bool logException = true;
			var cultureInfo = Thread.CurrentThread.CurrentUICulture;

			try
			{
				GeneralUtils.SetCurrentThreadUICulture(null); // Setting invariant culture for exceptions
				return @try?.Invoke();
			}
			catch (Exception exception)
			{
				if (@catch != null)
				{
					Exception catchException = null;
					try
					{
						logException = @catch(exception);
					}
					catch (Exception ex)
					{
						catchException = ex;
					}
					finally
					{
						if (logException)
						{
							Log(exception);
							if (catchException != null)
							{
								Log("Exception thrown during the execution of 'catch' clause of the previous exception:");
								Log(catchException);
							}
						}
					}
				}
				else
					Log(exception);
			}
			finally
			{
				try
				{
					@finally?.Invoke();
				}
				catch (Exception exception)
				{
					Log("Exception thrown during the execution of 'finally' clause:");
					Log(exception);
				}
				finally
				{
					GeneralUtils.SetCurrentThreadUICulture(cultureInfo);  // Returning culture back
				}
			}

			return null;
		}

		/// <summary>
		/// Same flow as the Func overload above, for delegates with no result.
		/// </summary>
		public void Try(Action @try, Func<Exception, bool> @catch = null, Action @finally = null)
		{
			var cultureInfo = Thread.CurrentThread.CurrentUICulture;
			bool logException = true;

			try
			{
				GeneralUtils.SetCurrentThreadUICulture(null);  // Setting invariant culture for exceptions
				@try?.Invoke();
			}
			catch (Exception exception)
			{
				if (@catch != null)
				{
					Exception catchException = null;
					try
					{
						logException = @catch(exception);
					}
					catch (Exception ex)
					{
						catchException = ex;
					}
					finally
					{
						if (logException)
						{
							Log(exception);
							if (catchException != null)
							{
								Log("Exception thrown during the execution of 'catch' clause of the previous exception:");
								Log(catchException);
							}
						}
					}
				}
				else
					Log(exception);
			}
			finally
			{
				try
				{
					@finally?.Invoke();
				}
				catch (Exception exception)
				{
					Log("Exception thrown during the execution of 'finally' clause:");
					Log(exception);
				}
				finally
				{
					GeneralUtils.SetCurrentThreadUICulture(cultureInfo);  // Returning culture back
				}
			}
		}

		/// <summary>
		/// Like Try, but logs in the detailed form (full ToString). Exceptions thrown by
		/// catchClause or finallyClause are not caught here and reach the caller.
		/// </summary>
		public object TryDetailed(Func<object> tryClause, Func<Exception, bool> catchClause = null, Action finallyClause = null)
		{
			var cultureInfo = Thread.CurrentThread.CurrentUICulture;

			try
			{
				GeneralUtils.SetCurrentThreadUICulture(null);  // Setting invariant culture for exceptions
				return tryClause?.Invoke();
			}
			catch (Exception exception)
			{
				bool isLogException = true;
				if (catchClause != null)
					isLogException = catchClause(exception);

				if(isLogException)
					Log(exception, true);
			}
			finally
			{
				finallyClause?.Invoke();			
				GeneralUtils.SetCurrentThreadUICulture(cultureInfo);  // Returning culture back
			}

			return null;
		}

		/// <summary>
		/// Action counterpart of the overload above, with the same handling.
		/// </summary>
		public void TryDetailed(Action tryClause, Func<Exception, bool> catchClause = null, Action finallyClause = null)
		{
			var cultureInfo = Thread.CurrentThread.CurrentUICulture;

			try
			{
				GeneralUtils.SetCurrentThreadUICulture(null);  // Setting invariant culture for exceptions
				tryClause?.Invoke();
			}
			catch (Exception exception)
			{
				bool isLogException = true;
				if(catchClause != null)
					isLogException = catchClause(exception);

				if(isLogException)
					Log(exception, true);
			}
			finally
			{
				finallyClause?.Invoke();
				GeneralUtils.SetCurrentThreadUICulture(cultureInfo); // Returning culture back
			}
		}
    }
}
