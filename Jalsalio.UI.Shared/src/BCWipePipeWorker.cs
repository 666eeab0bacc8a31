using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Pipes;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows;

namespace Jalsalio.UI.Shared
{
    public class PipeConnectErrorEventArgs
    {
        public string Message { get; set; }

        public PipeConnectErrorEventArgs(string str)
        {
            Message = str;
        }
    }

    public class PipeDataReceivedEventArgs
    {
        public string Data { get; set; }

        public PipeDataReceivedEventArgs (string str)
        {
            Data = str;
        }
    }

    /// <summary>
    /// Sends each request over a fresh client connection to the service pipe and receives replies
    /// on a per-user server pipe, which one background worker listens on for the object's lifetime.
    /// </summary>
    public class BCWipeTaskManagerPipeWorker
    {
        private const string WritePipeName = "ClassicClientListenPipe";
        private const string ReadPipePrefix = "TMClient_"; /* + userSID */

        private const int WritePipeConnectTimeoutMs = 1500;
        private const int WritePipeConnectTries = 5;
        
        private Encoding _encoding { get; set; }
        private BackgroundWorker _bgWorker { get; set; }
        private NamedPipeClientStream _writePipe { get; set; }
        private NamedPipeServerStream _readPipe { get; set; }
        private string _stringRead = string.Empty;

        public delegate void PipeConnectErrorDelegate(PipeConnectErrorEventArgs dataReceived);
        public event PipeConnectErrorDelegate PipeConnectError;

        public delegate void PipeDataReceivedDelegate(PipeDataReceivedEventArgs dataReceived);
        public event PipeDataReceivedDelegate PipeDataReceived;

        public BCWipeTaskManagerPipeWorker()
        {
            _encoding = new UTF8Encoding();
            _bgWorker = new BackgroundWorker();

            // Receivers are optional: a no-op handler keeps the invoke in ReadMessage from
            // throwing when nobody has subscribed. PipeConnectError gets no such default, so
            // WriteMessage throws on a connect failure if nothing is attached.
            PipeDataReceived = (PipeDataReceivedEventArgs data) => { return; };

            // The read pipe is created and listened on from the constructor, so building an
            // instance can block for up to about 9 seconds while creation is retried, and can
            // throw.
            StartReadFromPipe();
        }

        ~BCWipeTaskManagerPipeWorker()
        {
            CloseWritePipe();
            CloseReadPipe();
        }


        /// <summary>
        /// Always closes any previous client first, so each call leaves exactly one open handle for
        /// the caller to close.
        /// </summary>
        public void ConnectWritePipe()
        {
            // Just to ensure we don't leak pipe handle.
            CloseWritePipe();

            _writePipe = new NamedPipeClientStream(".", WritePipeName,
                                                    PipeDirection.Out, PipeOptions.None,
                                                    TokenImpersonationLevel.Impersonation);
            // In this try block the thread CurrentUICulture is reset to be an invariant 
            // culture to prevent WPF problems with float type parsing in different cultures.
            // Originally the thread CultureInfo is restored in the finally block but actually
            // it didn't work in the way it is supposed to (e.g. settings window has shrinked side menu).
            // Proposed to use the following solutions: 
            // 1) restore original culture only after the WPF windows is closed, 
            // 2) use WPF window closing event for it and
            // 3) use another thread in case we made sure there won't be any FormatExceptions 
            // because of threading errors.
            // Using the second solution does not work because somehow the local thread's culture 
            // generates (with high probability) the FormatExceptions anyway. The third solution is
            // workable but not tested.
            // That's why we use another CommonUtils.SetCurrentThreadUICulture() function to avoid 
            // resetting to CultureInfo.InvariantCulture until the application is running.
            var currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            try
            {
                Jalsalio.UI.Utils.CommonUtils.SetCurrentThreadUICulture(null);

                // Up to 5 attempts of 1.5 s each, so a service that never answers costs about 7.5
                // s before the IsConnected check below throws. Only timeouts are retried; any
                // other failure aborts at once.
                var tries = 0;
                while (tries++ < WritePipeConnectTries)
                {
                    try
                    {
                        _writePipe.Connect(WritePipeConnectTimeoutMs);
                        break;
                    }
                    catch (TimeoutException ex)
                    {
                        // This exception appear with a low probability for some reasons and we are going to pass it to the main service log
                        Logger.Instance.Log(ex, false);
                    }
                    catch (Exception ex)
                    {
                        throw new SystemException("Cannot connect to Task Manager service.", ex);
                    }
                }
            }
            finally
            {
                Jalsalio.UI.Utils.CommonUtils.SetCurrentThreadUICulture(currentCulture);
            }

            // Reached both after a successful break and after all retries time out, so this is
            // what turns exhausted retries into an error.
            if (!_writePipe.IsConnected)
            {
                throw new SystemException("Cannot connect to Task Manager service.");
            }
        }

        public bool IsConnectedWritePipe
        {
            get
            {
                // Reports true before any connect has been attempted, so a false result means a
                // client existed and lost its connection.
                return _writePipe != null ? _writePipe.IsConnected : true;
            }
        }

        public void StartReadFromPipe()
        {
            /*
             * CreateNewInstance - Enables creating a new pipe instance. Same as the Create value. 
             * When you specify this value, you should specify each of the other access rights.
             * There are two interesting options: FullControl and CreateNewInstance. CreateNewInstance is by far 
             * the more restricted, but should be sufficient. Unfortunately it is not documented. CreateNewInstance 
             * allows you to call pipe.WaitForConnection without exceptions.
             * 
             * Source: https://stackoverflow.com/a/20929439
             */

            var pipeSecurity = new PipeSecurity();
            // for the current user
            pipeSecurity.SetAccessRule(new PipeAccessRule(new SecurityIdentifier(UserUtils.GetCurrentUserSID()),
                 PipeAccessRights.ReadData | PipeAccessRights.WriteData | PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes |
                 PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes | PipeAccessRights.CreateNewInstance | PipeAccessRights.ReadPermissions,
                 System.Security.AccessControl.AccessControlType.Allow));
            // for the local system account
            pipeSecurity.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                    PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
            // for CREATOR OWNER
            pipeSecurity.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null),
                    PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

            // Creation is retried only on UnauthorizedAccessException, for example while another
            // instance still holds the name; the third failure throws. Any other exception
            // propagates at once.
            const int Tries = 3;
            int t;
            for (t = 0; t < Tries; )
            {
                try
                {
                    // The name is suffixed with the user's SID so each user's client gets its own
                    // reply pipe. One instance and message mode let ReadMessage rely on
                    // IsMessageComplete.
                    _readPipe = new NamedPipeServerStream(ReadPipePrefix + UserUtils.GetCurrentUserSID(), PipeDirection.In, 1,
                                                                PipeTransmissionMode.Message, PipeOptions.Asynchronous,
                                                                1, 1, pipeSecurity);
                    break;
                }
                catch (UnauthorizedAccessException e)
                {
                    if (t++ >= Tries - 1)
                    {
                        throw new SystemException("Cannot create server pipe. " + e.Message + "\n\n", e);
                    }
                }

                Thread.Sleep(3000);
            }

            _bgWorker.DoWork += (sender, args) =>
            {
                while (true)
                {
                    try
                    {
                        _readPipe.WaitForConnection();
                    }
                    catch (System.IO.IOException)
                    {
                        // An IOException here is treated as a leftover connection, so it is
                        // disconnected and waiting starts again.
                        _readPipe.Disconnect();
                        continue;
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Log(ex.ToString());
                        Thread.Sleep(3000);
                        continue;
                    }

                    try
                    {
                        if (_readPipe.IsConnected)
                        {
                            ReadMessage();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Instance.Log(ex.ToString());
                    }
                    finally
                    {
                        // Disconnects even when reading throws, so the single server instance can
                        // accept the next writer.
                        _readPipe.Disconnect();
                    }

                    Thread.Sleep(500);
                }
            };

            this._bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Frames one request and sends it over a connection opened for this call only; the
        /// connection is always closed afterwards.
        /// </summary>
        public void WriteMessage(string str, bool isDebugMode = false)
        {
            try
            {
                try
                {
                    ConnectWritePipe();
                }
                catch (SystemException e)
                {
                    // A connect failure is reported through the event rather than thrown. The
                    // second catch covers exceptions not derived from SystemException.
                    PipeConnectError((new PipeConnectErrorEventArgs(e.Message)));
                    return;
                }
                catch (Exception e)
                {
                    PipeConnectError((new PipeConnectErrorEventArgs(e.Message)));
                    return;
                }

                string currentUserId = UserUtils.GetCurrentUserSID();
                byte[] currentUserIdBytes = _encoding.GetBytes(currentUserId);
                // The prefix holds the SID's character count, not its byte count; the two agree
                // only because a SID string is ASCII.
                byte[] currentUserIdLengthBytes = ByteUtils.ToBytes(currentUserId.Length);

                byte[] strBytes = _encoding.GetBytes(str);
                // Body layout: [4-byte SID length][SID bytes][UTF-8 payload].
                byte[] msg1Bytes = new byte[currentUserIdLengthBytes.Length + currentUserIdBytes.Length + strBytes.Length];
                currentUserIdLengthBytes.CopyTo(msg1Bytes, 0);
                currentUserIdBytes.CopyTo(msg1Bytes, currentUserIdLengthBytes.Length);
                strBytes.CopyTo(msg1Bytes, currentUserIdLengthBytes.Length + currentUserIdBytes.Length);

                // The length field counts the whole frame including its 8-byte header. For
                // example, a 40-byte body gives a length of 48.
                byte[] msg1LengthBytes = ByteUtils.ToBytes(msg1Bytes.Length + 8);

                byte[] msg2Bytes = new byte[8 + msg1Bytes.Length];
                msg1LengthBytes.CopyTo(msg2Bytes, 0);
                (ByteUtils.ToBytes(100)).CopyTo(msg2Bytes, 4); // 100 => BCWipe message, see article 333045 in KB
                if (isDebugMode) // If message is in debug format set the last bit of the message type
                {
                    // Sets the top bit of byte 7, the last byte of the type field, to flag debug
                    // format. Which bit of the type value that is depends on the byte order used
                    // by ByteUtils.ToBytes.
                    msg2Bytes[7] |= 0x80;
                }

                msg1Bytes.CopyTo(msg2Bytes, 8);

                _writePipe.Write(msg2Bytes, 0, msg2Bytes.Length);

                _writePipe.Flush();
            }
            finally
            {
                CloseWritePipe();
            }
        }

        /// <summary>
        /// Reads framed messages ([4-byte total length][4-byte type][body]) until the pipe message
        /// ends, raising PipeDataReceived for each one.
        /// </summary>
        void ReadMessage()
        {
            byte[] str = null;
            int readBytesCount = 0, bytesCountToRead = 0;
            _stringRead = string.Empty;

            do
            {
                byte[] msgSizeBytes = new Byte[4];
                _readPipe.Read(msgSizeBytes, 0, 4);

                bytesCountToRead = ByteUtils.ToInt(msgSizeBytes);
                readBytesCount = 4;

                // A zero length ends the read without raising any event.
                if (bytesCountToRead == 0)
                {
                    return;
                }
                // Lengths that are negative or 100 MiB or more are rejected before any buffer is
                // allocated from them.
                if (bytesCountToRead < 0 || bytesCountToRead >= 100L*ByteUtils.BytesInMegabyte) // 100 MiB - max message length (TM<->CC)
                {
                    Logger.Instance.Log(string.Format("Message with bad size = {0} received from read pipe", bytesCountToRead));
                    return;
                }

                //still not using for classic client
                byte[] msgTypeBytes = new Byte[4];
                _readPipe.Read(msgTypeBytes, 0, 4);
                int msgType = ByteUtils.ToInt(msgTypeBytes);
                readBytesCount += 4;

                // readBytesCount already includes the 8 header bytes, which matches the length
                // field counting the header.
                while (readBytesCount < bytesCountToRead)
                {
                    if (_readPipe.IsMessageComplete)
                    {
                        Logger.Instance.Log("Read pipe contains no more data though in the message declared more");
                        return;
                    }

                    // The buffer is sized to the bytes remaining in the frame, so the read stops at
                    // the frame's end. Bytes after the last '}' or ']' are cut off.
                    str = new byte[bytesCountToRead - readBytesCount];
                    int chunkCount = _readPipe.Read(str, 0, str.Length);
                    readBytesCount += chunkCount;

                    string tmpStr = _encoding.GetString(str, 0, chunkCount);
                    int indexOfLastClosingBrace = Math.Max(tmpStr.LastIndexOf("}"), tmpStr.LastIndexOf("]"));
                    tmpStr = tmpStr.Substring(0, indexOfLastClosingBrace + 1);
                    _stringRead += tmpStr;
                }

                PipeDataReceived((new PipeDataReceivedEventArgs(_stringRead.TrimEnd(new [] {' ', '\n'}))));
                _stringRead = string.Empty;
            }
            while (!_readPipe.IsMessageComplete);
        }

        void CloseWritePipe()
        {
            if (_writePipe != null)
            {
                try
                {
                    _writePipe.Close();
                }
                finally
                {
                    _writePipe.Dispose();
                }
            }
        }

        void CloseReadPipe()
        {
            if (_readPipe != null)
            {
                if (_readPipe.IsConnected)
                {
                    _readPipe.Disconnect();
                }

                try
                {
                    _readPipe.Close();
                }
                finally
                {
                    _readPipe.Dispose();
                }
            }
        }
    }
}
