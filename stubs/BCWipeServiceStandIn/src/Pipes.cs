// Stand-in for the BCWipe task manager service: the named-pipe side of it, framed as the clients
// (003 TaskManagerPipeWorker, 006 BCWipeTaskManagerPipeWorker) write and read it. Wipes nothing.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace BCWipeServiceStandIn
{
    static class Pipes
    {
        /// <summary>The pipe the clients write their requests to, one connection per message.</summary>
        public const string ListenPipeName = "ClassicClientListenPipe";
        /// <summary>The clients' own server pipe: this prefix, the user's SID and the program's postfix.</summary>
        public const string ClientPipePrefix = "TMClient_";
        public const int Protocol = 100;
        const int MaxFrameLength = 100 * 1024 * 1024;

        public static bool OnWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Same approach as the clients' own pipes: users and authenticated users may read and
        /// write, the local system and the account running this stand-in have full control.
        /// </summary>
        public static NamedPipeServerStream CreateListenPipe()
        {
            if (!OnWindows)
                return new NamedPipeServerStream(ListenPipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances);
            var security = new PipeSecurity();
            security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
            security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
            security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), PipeAccessRights.FullControl, AccessControlType.Allow));
            security.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().User, PipeAccessRights.FullControl, AccessControlType.Allow));
            return new NamedPipeServerStream(ListenPipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances,
                PipeTransmissionMode.Byte, PipeOptions.None, 0, 0, security);
        }

        /// <summary>
        /// Reads one request: [int32 length, counting the 8-byte header][int32 protocol 100, its top
        /// bit the client's debug flag][int32 SID length][SID][UTF-8 JSON], all little-endian.
        /// </summary>
        public static bool ReadRequest(Stream stream, out string sid, out string json)
        {
            sid = json = null;
            byte[] header = ReadExactly(stream, 8);
            if (header == null)
                return false;
            int length = BitConverter.ToInt32(header, 0);
            int protocol = BitConverter.ToInt32(header, 4) & int.MaxValue;
            if (protocol != Protocol || length < 12 || length > MaxFrameLength)
                return false;
            byte[] body = ReadExactly(stream, length - 8);
            int sidLength = body == null ? -1 : BitConverter.ToInt32(body, 0);
            if (sidLength < 0 || sidLength > body.Length - 4)
                return false;
            sid = Encoding.UTF8.GetString(body, 4, sidLength);
            json = Encoding.UTF8.GetString(body, 4 + sidLength, body.Length - 4 - sidLength);
            return true;
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) <= 0)
                    return null;
            return buffer;
        }

        /// <summary>A reply: [int32 length, counting the 8-byte header][int32 protocol][UTF-8 JSON].</summary>
        public static byte[] Frame(string json)
        {
            byte[] data = Encoding.UTF8.GetBytes(json);
            var frame = new byte[8 + data.Length];
            BitConverter.GetBytes(frame.Length).CopyTo(frame, 0);
            BitConverter.GetBytes(Protocol).CopyTo(frame, 4);
            data.CopyTo(frame, 8);
            return frame;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool WaitNamedPipe(string name, int timeoutMs);

        /// <summary>True unless Windows says no pipe of that name exists (error 2).</summary>
        public static bool Exists(string name)
        {
            if (!OnWindows)
                return true;
            return WaitNamedPipe(@"\\.\pipe\" + name, 1) || Marshal.GetLastWin32Error() != 2;
        }
    }

    /// <summary>
    /// Packets for one client pipe, written in order by one thread, each over its own connection:
    /// the client reads one message per connection and pauses between connections.
    /// </summary>
    sealed class Outbox
    {
        readonly string _pipeName;
        readonly BlockingCollection<string> _queue = new BlockingCollection<string>();
        volatile bool _busy;

        public Outbox(string pipeName)
        {
            _pipeName = pipeName;
            new Thread(Run) { IsBackground = true, Name = pipeName }.Start();
        }

        public bool IsIdle => _queue.Count == 0 && !_busy;

        public void Post(string json) => _queue.Add(json);

        void Run()
        {
            foreach (string json in _queue.GetConsumingEnumerable())
            {
                _busy = true;
                try
                {
                    using (var pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out))
                    {
                        pipe.Connect(5000);
                        byte[] frame = Pipes.Frame(json);
                        pipe.Write(frame, 0, frame.Length);
                        pipe.Flush();
                    }
                    Log.Write("-> " + _pipeName, json);
                }
                catch (Exception e) when (e is IOException || e is TimeoutException || e is UnauthorizedAccessException)
                {
                    Log.Write("cannot write to " + _pipeName + ": " + e.Message, json);
                }
                _busy = false;
            }
        }
    }

    static class Log
    {
        public static void Write(string what, string json = null)
        {
            if (json != null && json.Length > 400)
                json = json.Substring(0, 400) + "...";
            Console.WriteLine("{0:HH:mm:ss.fff} {1}{2}", DateTime.Now, what, json == null ? "" : " " + json);
        }
    }
}
