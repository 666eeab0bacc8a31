/*
 * Connects this process to the task manager service through two local named pipes. One is an
 * outbound client pipe that is opened for each message. The other is an inbound message-mode
 * server pipe whose name is built from the current user SID plus an optional postfix. Once the
 * server pipe exists, a BackgroundWorker loops over client sessions, and ReadMessage turns each
 * length-prefixed packet into a PipeDataReceived event. WriteMessage connects, frames the text
 * behind a SID header, sends it and closes the pipe, and it reports connect failures through
 * PipeConnectError instead of throwing. Dispose closes both pipes, and the background loop ends
 * when a pipe call then throws ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.Model
{
    //PipeError argument
    public class PipeConnectErrorEventArgs
    {
        /// <summary>
        /// WriteMessage sets TriesExceeded only when ConnectWritePipe throws TimeoutException after
        /// its last attempt, and uses General for every other connect failure.
        /// </summary>
        public ErrorReason Reason { get; set; }
        public string Message { get; set; }

        public enum ErrorReason
        {
            General = 0,
            TriesExceeded = 1
        }

        public PipeConnectErrorEventArgs(string str, ErrorReason reason = ErrorReason.General)
        {
            Message = str;
            Reason = reason;
        }
    }

    //PipeDataReceived argument
    class PipeDataReceivedEventArgs
    {
        /// <summary>
        /// Holds the text of one received packet, with trailing spaces and newlines trimmed.
        /// </summary>
        public string Data { get; set; }

        public PipeDataReceivedEventArgs(string str)
        {
            Data = str;
        }
    }

    class TaskManagerPipeWorker: IDisposable
    {
        /// <summary>
        /// Outbound connects allow up to 3 attempts of 1000 ms each, so ConnectWritePipe gives up
        /// after about 3 seconds of timeouts.
        /// </summary>
        private const int PipeWriteConnectMaxAttempts = 3;
        private const string PipeWriteName = "ClassicClientListenPipe";
        private const int TimeoutPipeWriteConnectMs = 1000;
        
        /// <summary>
        /// Server pipe creation allows 3 attempts with 3000 ms pauses in normal mode and 5 attempts
        /// with 10000 ms pauses in extended mode.
        /// </summary>
        private const int PipeReadCreateMaxAttempts = 3;
        private const int PipeReadCreateMaxAttemptsExtended = 5;

        private const int TimeoutPipeReadCreateAttemptNormalMs = 3000;
        private const int TimeoutPipeReadCreateAttemptExtendedMs = 10000;
        /// <summary>
        /// Pauses in the background loop: 500 ms after each finished session, and 3000 ms after an
        /// unexpected WaitForConnection failure so a lasting fault does not spin the thread.
        /// </summary>
        private const int TimeoutBetweenReadPipeConnectSessionsMs = 500;
        private const int TimeoutBetweenReadPipeConnectSessionsErrorMs = 3000;
        /// <summary>
        /// These are the values in effect for this instance; the constructor overwrites both when
        /// an extended creation timeout is requested.
        /// </summary>
        private int _timeoutPipeReadCreateAttemptMs = TimeoutPipeReadCreateAttemptNormalMs;
        private int _pipeReadCreateMaxAttempts = PipeReadCreateMaxAttempts;

        public delegate void PipeConnectErrorDelegate(PipeConnectErrorEventArgs dataReceived);
        public event PipeConnectErrorDelegate PipeConnectError;
        public delegate void PipeDataReceivedDelegate(PipeDataReceivedEventArgs dataReceived);
        public event PipeDataReceivedDelegate PipeDataReceived;

        private bool _disposed = false;

        private string _readPipeNamePostfix = String.Empty;
        private string _stringRead = String.Empty;

        private Encoding _encoding;

        private BackgroundWorker _bgWorker;

        private NamedPipeClientStream _writePipe;
        private NamedPipeServerStream _readPipe;

        public TaskManagerPipeWorker(string readPipeNamePostfix = "",
            bool instantiateReadPipe = true, bool isExtendedReadPipeCreateTimeout = false)
        {
            _encoding = new UTF8Encoding();

            _bgWorker = new BackgroundWorker();

            // An empty handler lets ReadMessage call Invoke without a null check when nobody has
            // subscribed.
            PipeDataReceived = delegate { };

            _readPipeNamePostfix = readPipeNamePostfix;

            if (isExtendedReadPipeCreateTimeout)
            {
                _timeoutPipeReadCreateAttemptMs = TimeoutPipeReadCreateAttemptExtendedMs;
                _pipeReadCreateMaxAttempts = PipeReadCreateMaxAttemptsExtended;
            }

            // With instantiateReadPipe false, no server pipe or worker is created and the instance
            // only sends until StartReadFromPipe is called.
            if (instantiateReadPipe)
            {
                StartReadFromPipe();
            }
           
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The write pipe is closed before the read pipe. Closing the read pipe is what makes later
        /// pipe calls in the background loop throw ObjectDisposedException, which ends that loop.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    CloseWritePipe();
                    CloseReadPipe();
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Reads packets from the connected session. Each packet starts with a 4-byte total length
        /// that counts the header, then a 4-byte protocol field, then the payload. A declared
        /// length of 20 therefore leaves 12 payload bytes. The outer loop continues while the
        /// current pipe message still has data, so one message can carry several packets. A zero or
        /// out-of-range length ends the read without raising an event.
        /// </summary>
        private void ReadMessage()
        {
            byte[] buf = null;
            int totalRead = 0;
            int packetLength = 0;
            _stringRead = String.Empty;

            do
            {
                byte[] numOfBytes = new byte[4];
                _readPipe.Read(numOfBytes, 0, 4);
                packetLength = ByteUtils.ToInt(numOfBytes);
                // The header bytes count toward totalRead because the declared length covers the
                // whole packet.
                totalRead = 4;

                if (packetLength == 0)
                {
                    return;
                }

                // The length is rejected if it is negative or at least 100 MB, before it is used
                // to size a buffer.
                if (packetLength < 0 || packetLength >= (100L * ByteUtils.BytesInMegabyte))
                {
                    DebugLogger.Instance.Log($"Message with declared bad size = {packetLength} received from read pipe");
                    return;
                }

                // The protocol field is consumed so that the payload starts after the 8 header
                // bytes.
                byte[] protocolBytes = new byte[4];
                _readPipe.Read(protocolBytes, 0, 4);
                var protocolNum = ByteUtils.ToInt(protocolBytes);
                totalRead += 4;
                while (totalRead < packetLength)
                {
                    // If the pipe message ends before the declared length, the read stops here
                    // instead of blocking on Read for bytes from a later message.
                    if (_readPipe.IsMessageComplete)
                    {
                        DebugLogger.Instance.Log("Read pipe contains no more data though in the message declared more");
                        return;
                    }

                    // The buffer is sized to the bytes still expected. Read may return fewer, and
                    // the loop then repeats with a smaller buffer.
                    buf = new byte[packetLength - totalRead];
                    var readCount = _readPipe.Read(buf, 0, buf.Length);
                    totalRead += readCount;

                    var bufS = _encoding.GetString(buf, 0, readCount);
                    // Each chunk is cut just after its last '}' or ']'. For example, a chunk
                    // holding {"a":1} followed by two zero bytes keeps only {"a":1}. If neither
                    // character is present, endStr is -1 and Substring(0, 0) drops the whole
                    // chunk.
                    var endStr = Math.Max(bufS.LastIndexOf("}"), bufS.LastIndexOf("]"));

                    //trim treating the end
                    bufS = bufS.Substring(0, endStr + 1);
                    _stringRead += bufS;
                }
                // This runs on the background worker thread, so subscribers that touch the UI must
                // marshal back to it themselves.
                PipeDataReceived.Invoke(new PipeDataReceivedEventArgs(_stringRead.TrimEnd(' ', '\n')));
                
                _stringRead = String.Empty;

            } while (!_readPipe.IsMessageComplete);
        }

        /// <summary>
        /// The field keeps pointing at the disposed stream until ConnectWritePipe replaces it.
        /// Close is only a fallback for when Dispose throws.
        /// </summary>
        private void CloseWritePipe()
        {
            if (_writePipe != null)
            {
                try
                {
                    _writePipe.Dispose();
                }
                catch
                {
                    _writePipe.Close();
                }
            }
        }

        /// <summary>
        /// Disconnects any client before disposing. If the pipe is already disposed, IsConnected or
        /// Disconnect throws ObjectDisposedException and the method returns without disposing the
        /// pipe again.
        /// </summary>
        private void CloseReadPipe()
        {
            if (_readPipe != null)
            {
                try
                {
                    if (_readPipe.IsConnected)
                    {
                        _readPipe.Disconnect();
                    }
                }
                catch (ObjectDisposedException e)
                {
                    //intentionally lvoid
                    return;
                }
                
                try
                {
                    _readPipe.Dispose();
                }
                catch
                {
                    _readPipe.Close();
                }
            }
        }

        /// <summary>
        /// Builds the ACL for the server pipe. It denies full control to NETWORK logons and grants
        /// read/write to Users, World, Local, the domain Administrator account and Authenticated
        /// Users. The current user gets full control. Each rule sits in its own try block, so an
        /// identity that cannot be resolved is logged and skipped while the other rules still
        /// apply.
        /// </summary>
        private void EmulatePipeSecurityAccessEveryone(PipeSecurity pipeSecurity)
        {
            //deny access to network logons
            try
            {

                // Deny entries are placed ahead of allow entries in canonical order, so remote
                // logons stay refused even though World is granted read/write below.
                PipeAccessRule networkRule = new PipeAccessRule(@"NT AUTHORITY\NETWORK", //IdentityReference id,
                    PipeAccessRights.FullControl, //PipeAccessRights rights,
                    AccessControlType.Deny //AccessControlType type
                );
                pipeSecurity.AddAccessRule(networkRule);
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log(
                    "Exception when trying to deny pipe rights to AUTORITY NT NETWORK. " + e.Message);
            }

            //tray to give rights to BUILTIN USER
            try
            {
                var account = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                PipeAccessRule builtInUserRule = new PipeAccessRule(account, //IdentityReference id,
                    PipeAccessRights.ReadWrite, //PipeAccessRights rights,
                    AccessControlType.Allow //AccessControlType type
                );
                pipeSecurity.AddAccessRule(builtInUserRule);
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log(
                    "Exception when trying to give pipe rights to BuiltInUsersSid. " + e.Message);
            }

            //current user rule
            try
            {
                PipeAccessRule currentUserRule = new PipeAccessRule(UserIdentities.GetCurrentUserName(), //string user
                    PipeAccessRights.FullControl, //PipeAccessRights rights,
                    AccessControlType.Allow //AccessControlType type
                );
                pipeSecurity.AddAccessRule(currentUserRule);
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log(
                    "Exception when trying to give pipe rights to current user. " + e.Message);
            }

            //tray to give rights to WORLD
            try
            {
                var account = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

                PipeAccessRule worldSidRule = new PipeAccessRule(account, //IdentityReference id,
                    PipeAccessRights.ReadWrite, //PipeAccessRights rights,
                    AccessControlType.Allow //AccessControlType type
                );
                pipeSecurity.AddAccessRule(worldSidRule);
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log("Exception when trying to give rights to World. " + e.Message);
            }

            //tray to give rights to LOCAL
            try
            {
                var account = new SecurityIdentifier(WellKnownSidType.LocalSid, null);

                PipeAccessRule localSidRule = new PipeAccessRule(account //IdentityReference id,
                    , PipeAccessRights.ReadWrite //PipeAccessRights rights,
                    , AccessControlType.Allow //AccessControlType type
                );
                pipeSecurity.AddAccessRule(localSidRule);
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log("Exception when trying to give rights to Local. " + e.Message);
            }

            //role as per role that created the pipe = administrator role
            try
            {
                // AccountAdministratorSid needs a domain SID, taken here from the current
                // account's domain. If that SID cannot be built, the exception is logged and only
                // this rule is lost.
                var windowsIdentity = WindowsIdentity.GetCurrent();
                PipeAccessRule pipeAdministratorRule = new PipeAccessRule(
                    new SecurityIdentifier(WellKnownSidType.AccountAdministratorSid, windowsIdentity.User.AccountDomainSid)
                    , PipeAccessRights.ReadWrite //PipeAccessRights rights,
                    , AccessControlType.Allow //AccessControlType type
                );

                pipeSecurity.AddAccessRule(pipeAdministratorRule);
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log("Exception when trying to give rights to administrators. " + e.Message);
            }

            //role as per role that created the pipe = authenticated users
            try
            {
                PipeAccessRule pipeAuthenticatedUserRule = new PipeAccessRule(
                    new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null)
                    , PipeAccessRights.ReadWrite //PipeAccessRights rights,
                    , AccessControlType.Allow //AccessControlType type
                );

                pipeSecurity.AddAccessRule(pipeAuthenticatedUserRule);
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log("Exception when trying to give rights to authenticated users. " + e.Message);
            }
            //role as per role that created the pipe = authenticated users with domain
            try
            {
                // This repeats the Authenticated Users grant, this time passing the current user's
                // account domain SID.
                var windowsIdentity = WindowsIdentity.GetCurrent();
                PipeAccessRule pipeAuthenticatedUserCurrentDomainRule = new PipeAccessRule(
                    new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, windowsIdentity.User.AccountDomainSid)
                    , PipeAccessRights.ReadWrite //PipeAccessRights rights,
                    , AccessControlType.Allow //AccessControlType type
                );

                pipeSecurity.AddAccessRule(pipeAuthenticatedUserCurrentDomainRule);
            }
            catch (Exception e)
            {
                DebugLogger.Instance.Log("Exception when trying to give rights to authenticated users on current user domain. " + e.Message);
            }
        }

        /// <summary>
        /// Creates a fresh out-only client for the local machine; the Impersonation level lets the
        /// service act as this user. A timeout on the final attempt becomes a TimeoutException, and
        /// any other failure is wrapped in a SystemException. WriteMessage maps these two cases to
        /// the two ErrorReason values.
        /// </summary>
        public void ConnectWritePipe()
        {
            CloseWritePipe();

            _writePipe = new NamedPipeClientStream(".", PipeWriteName,
                    PipeDirection.Out, PipeOptions.None, TokenImpersonationLevel.Impersonation);

            // The UI culture is saved so the finally block can restore it even when connecting
            // throws.
            var currCulture = Thread.CurrentThread.CurrentUICulture;

            try
            {
                //for not to read resources as we are going to have exceptions on error
                Windows.Utils.SetCurrentThreadUICulture(null);

                int currAttempt = 0;
                // The post-increment means the first check compares 0 < 3 and then sets
                // currAttempt to 1. After the third timeout currAttempt is 3, which reaches the
                // limit and throws, so Connect runs at most three times.
                while (currAttempt++ < PipeWriteConnectMaxAttempts)
                {
                    try
                    {
                        _writePipe.Connect(TimeoutPipeWriteConnectMs);
                        break;
                    }
                    catch (TimeoutException e)
                    {
                        DebugLogger.Instance.Log(e);

                        if (currAttempt >= PipeWriteConnectMaxAttempts)
                        {
                            throw new TimeoutException(
                                "Cannot connect to BCWipe Task Manager service - tries exceeded.");
                        }
                    }
                    catch (Exception e)
                    {
                        throw new SystemException("Cannot connect to BCWipe Task Manager service.", e);
                    }
                }
            }
            finally
            {
                Windows.Utils.SetCurrentThreadUICulture(currCulture);
            }

            // This guards against leaving the loop without an open connection.
            if (!_writePipe.IsConnected)
            {
                throw new SystemException("Cannot connect to BCWipe Task Manager service.");
            }
        }

        /// <summary>
        /// Creates the server pipe, retrying on failure, and then starts the worker that serves
        /// client sessions. The pipe name holds the same SID string that WriteMessage writes into
        /// each outgoing header, and the postfix keeps several instances for one user apart.
        /// </summary>
        public void StartReadFromPipe()
        {
            var pipeSecurity = new PipeSecurity();
            EmulatePipeSecurityAccessEveryone(pipeSecurity);

            int currAttempt = 0;
            while (currAttempt < _pipeReadCreateMaxAttempts)
            {
                var currCulture = Thread.CurrentThread.CurrentUICulture;
                try
                {
                    //for not to read resources as we are going to have exceptions on error
                    Windows.Utils.SetCurrentThreadUICulture(null);

                    // Only one server instance is allowed, so a second live pipe with the same
                    // name fails with IOException, which is retried. Message mode is what makes
                    // IsMessageComplete meaningful in ReadMessage.
                    _readPipe = new NamedPipeServerStream("TMClient_" + UserIdentities.GetCurrentUserSID()
                        + _readPipeNamePostfix,
                        PipeDirection.In, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous,
                        1, 1, pipeSecurity);

                    break;
                }
                catch (UnauthorizedAccessException e)
                {
                    // Access denial is not retried and fails on the first attempt.
                    throw new SystemException("Cannot create server pipe. "
                        + e.Message + "\n\n", e);
                }
                catch (System.IO.IOException e)
                {
                    // With 3 attempts, failures at counts 0 and 1 sleep and retry, and the failure
                    // at count 2 rethrows. This IOException handler must come before the
                    // SystemException handler below, because IOException derives from
                    // SystemException.
                    if (currAttempt++ >= _pipeReadCreateMaxAttempts - 1)
                    {
                        throw e;
                    }
                }
                catch (SystemException e)
                {
                    if (currAttempt++ >= _pipeReadCreateMaxAttempts - 1)
                    {
                        throw new SystemException("Cannot create server pipe. "
                            + e.Message + "\n\n", e);
                    }
                }
                finally
                {
                    Windows.Utils.SetCurrentThreadUICulture(currCulture);
                }
                // The sleep is reached only after a failed attempt, because a successful creation
                // breaks out of the loop first.
                Thread.Sleep(_timeoutPipeReadCreateAttemptMs);
            }

            // Serves one client at a time: wait for a connection, read, disconnect, pause 500 ms
            // and repeat. ObjectDisposedException ends the loop.
            _bgWorker.DoWork += (sender, args) =>
            {
                bool isDisposingSession = false;

                while (true)
                {
                    try
                    {
                        // Blocks the worker thread until a client connects.
                        _readPipe.WaitForConnection();
                    }
                    catch (System.IO.IOException ex)
                    {
                        DebugLogger.Instance.Log(ex);

                        //see https://msdn.microsoft.com/en-us/library/system.io.pipes.namedpipeserverstream.waitforconnection(v=vs.110).aspx
                        try
                        {
                            // Disconnect resets the instance so it can wait again. If Disconnect
                            // itself throws InvalidOperationException, the pipe is treated as
                            // unusable and the loop ends.
                            _readPipe.Disconnect();
                        }
                        catch (InvalidOperationException e)
                        {
                            DebugLogger.Instance.Log($"Read pipe disconnected or disposed");
                            break;
                        }
                        continue;
                    }
                    catch (ObjectDisposedException e)
                    {
                        break;
                    }
                    catch (Exception e)
                    {
                        DebugLogger.Instance.Log(e);

                        // An unexpected failure is logged and retried after 3 seconds.
                        Thread.Sleep(TimeoutBetweenReadPipeConnectSessionsErrorMs);
                        continue;
                    }

                    try
                    {
                        if (_readPipe.IsConnected)
                        {
                            ReadMessage();
                        }
                    }
                    catch (ObjectDisposedException e)
                    {
                        break;
                    }
                    catch (Exception e)
                    {
                        DebugLogger.Instance.Log(e);
                    }
                    finally
                    {
                        try
                        {
                            // The pipe is disconnected after every session, whether or not the
                            // read succeeded, so the single instance can accept the next client.
                            // An ObjectDisposedException here means the pipe was closed, and the
                            // worker then returns.
                            _readPipe.Disconnect();
                        }
                        catch (ObjectDisposedException e)
                        {
                            isDisposingSession = true;
                        }
                    }

                    if (isDisposingSession)
                    {
                        return; 
                    }

                    Thread.Sleep(TimeoutBetweenReadPipeConnectSessionsMs);
                }
                return;
            };

            // The constructor returns while this loop runs on a thread-pool thread.
            _bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Sends one framed packet: a 4-byte total length, a 4-byte protocol value of 100, a 4-byte
        /// SID length, the SID, then the UTF-8 text. For example, a 46-character SID and the
        /// payload {} give membuf = 4 + 46 + 2 = 52 and a length field of 60. Connect failures go
        /// to PipeConnectError and return, while write errors reach the caller after the pipe is
        /// closed.
        /// </summary>
        public void WriteMessage(string str, bool isDebugMode = false)
        {
            try {
                try
                {
                    ConnectWritePipe();
                }
                catch (TimeoutException te)
                {
                    PipeConnectError.Invoke(
                        new PipeConnectErrorEventArgs(te.Message,
                            PipeConnectErrorEventArgs.ErrorReason.TriesExceeded));

                    return;
                }
                catch (Exception e)
                {
                    PipeConnectError.Invoke(new PipeConnectErrorEventArgs(e.Message)); 
                    return;
                }
                
                // The SID length is written as a character count. This matches the UTF-8 byte
                // count because SID strings contain only ASCII characters.
                var currUserSid = UserIdentities.GetCurrentUserSID();
                //username
                var sidHeaderBuff = _encoding.GetBytes(currUserSid);

                //username length
                var sidHeaderLengthBuff = ByteUtils.ToBytes(currUserSid.Length);

                var strBuff = _encoding.GetBytes(str);

                var membuf = new byte[sidHeaderLengthBuff.Length + sidHeaderBuff.Length + strBuff.Length];

                //copy username length - username - data
                sidHeaderLengthBuff.CopyTo(membuf, 0);
                sidHeaderBuff.CopyTo(membuf, sidHeaderLengthBuff.Length);
                strBuff.CopyTo(membuf, sidHeaderLengthBuff.Length + sidHeaderBuff.Length);

                // The declared length counts the 8 header bytes, as ReadMessage expects on the
                // receiving side.
                var dataLength = ByteUtils.ToBytes(membuf.Length + 8);

                var messageBuffer = new byte[8 + membuf.Length];
                dataLength.CopyTo(messageBuffer, 0);

                //protocol number
                var protBuf = ByteUtils.ToBytes(100); 
                // Debug mode sets the high bit of byte 7, the last byte of the protocol field.
                // Which bit of the integer that is depends on the byte order ByteUtils uses.
                protBuf.CopyTo(messageBuffer, 4);

                //debug mode flag
                if (isDebugMode)
                    messageBuffer[7] |= 128;

                //copy username length - username - data
                membuf.CopyTo(messageBuffer, 8);

                _writePipe.Write(messageBuffer, 0, messageBuffer.Length);
                _writePipe.Flush();

            }
            finally
            {
                // The pipe is closed after every message, so each WriteMessage call opens a new
                // connection.
                CloseWritePipe();
            }
        }
    }
}
