// Stand-in for the devices PelroLia updates: their COM and USB links. A COM device is a pty
// whose slave appears as $WIN32STUB_COMDIR/COMn and in the registry's serial device map under
// $MONO_REGISTRY_PATH; a USB device is a SOCK_SEQPACKET socket $WIN32STUB_HIDDIR/<n>.sock with
// <n>.id ("vid pid serial"), one message a 65-byte HID report. These are what the kernel32, hid
// and setupapi stand-ins in stubs/win32 open. A moment after its answer to RESET a USB device
// detaches and comes back, and says so on the FIFO $WIN32STUB_NOTIFY.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    static class Links
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int ptsname_r(int fd, byte[] buffer, IntPtr length);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);

        const int O_RDWR = 2, O_WRONLY = 1, O_NOCTTY = 0x100, O_NONBLOCK = 0x800;

        /// <summary>
        /// Frames are taken out of a byte stream as they complete: 48 6A, length, command, data.
        /// </summary>
        sealed class FrameReader
        {
            readonly List<byte> _bytes = new List<byte>();

            public IEnumerable<(byte cmd, byte[] data)> Add(byte[] bytes, int count)
            {
                _bytes.AddRange(bytes.Take(count));
                while (true)
                {
                    var start = _bytes.FindIndex(x => x == 0x48);
                    if (start < 0) { _bytes.Clear(); yield break; }
                    _bytes.RemoveRange(0, start);
                    if (_bytes.Count < 4) yield break;
                    if (_bytes[1] != 0x6A) { _bytes.RemoveAt(0); continue; }
                    var length = _bytes[2] | (_bytes[3] << 8);
                    if (_bytes.Count < length + 4) yield break;
                    var frame = _bytes.Take(length + 4).ToArray();
                    _bytes.RemoveRange(0, length + 4);
                    yield return (frame[4], frame.Skip(5).ToArray());
                }
            }
        }

        public static void Start(List<SimDevice> devices)
        {
            var comDir = Environment.GetEnvironmentVariable("WIN32STUB_COMDIR");
            var hidDir = Environment.GetEnvironmentVariable("WIN32STUB_HIDDIR");
            var coms = devices.Where(x => x.Has("com")).ToList();
            if (comDir != null && coms.Count > 0)
            {
                Directory.CreateDirectory(comDir);
                foreach (var d in coms) StartCom(d, comDir);
                WriteSerialMap(coms);
            }
            if (hidDir != null)
            {
                Directory.CreateDirectory(hidDir);
                var index = 0;
                foreach (var d in devices.Where(x => x.Has("usb"))) StartUsb(d, hidDir, ++index);
            }
        }

        static void StartCom(SimDevice d, string comDir)
        {
            var master = posix_openpt(O_RDWR | O_NOCTTY);
            grantpt(master);
            unlockpt(master);
            var name = new byte[128];
            ptsname_r(master, name, (IntPtr)name.Length);
            var slavePath = Encoding.ASCII.GetString(name).TrimEnd('\0');
            // The stand-in keeps the slave open in raw mode, so the line stays when the tool
            // closes its end.
            var slave = open(slavePath, O_RDWR | O_NOCTTY);
            var termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            var link = Path.Combine(comDir, "COM" + d.ComPort);
            File.Delete(link);
            File.CreateSymbolicLink(link, slavePath);
            new Thread(() =>
            {
                var reader = new FrameReader();
                var buffer = new byte[4096];
                while (true)
                {
                    var n = (int)read(master, buffer, (IntPtr)buffer.Length);
                    if (n <= 0 || d.Mute) { Thread.Sleep(10); continue; }
                    foreach (var (cmd, data) in reader.Add(buffer, n))
                    {
                        foreach (var (answer, payload) in BootProtocol.Handle(d, "com", cmd, data))
                        {
                            var frame = BootProtocol.Frame(answer, payload);
                            write(master, frame, (IntPtr)frame.Length);
                        }
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// HKLM\HARDWARE\DEVICEMAP\SERIALCOMM as Mono keeps it, so the tool lists the ports.
        /// </summary>
        static void WriteSerialMap(List<SimDevice> coms)
        {
            var registry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            if (registry == null) return;
            var dir = Path.Combine(registry, "LocalMachine", "hardware", "devicemap", "serialcomm");
            Directory.CreateDirectory(dir);
            var values = coms.Select(d => $"<value name=\"\\Device\\StandIn{d.ComPort}\" type=\"string\">COM{d.ComPort}</value>");
            File.WriteAllText(Path.Combine(dir, "values.xml"), "<values>\n" + string.Join("\n", values) + "\n</values>\n");
        }

        static void StartUsb(SimDevice d, string hidDir, int index)
        {
            var path = $"\\\\?\\hid#vid_266e&pid_{d.Pid:x4}#sim&0&{index}#{{4d1e55b2-f16f-11cf-88cb-001111000030}}";
            var id = Path.Combine(hidDir, index + ".id");
            var socketPath = Path.Combine(hidDir, index + ".sock");
            File.Delete(socketPath);
            var listener = new Socket(AddressFamily.Unix, SocketType.Seqpacket, ProtocolType.Unspecified);
            listener.Bind(new UnixDomainSocketEndPoint(socketPath));
            listener.Listen(8);
            void WriteId() => File.WriteAllText(id, $"266e {d.Pid:x4} {d.Serial}\n");
            WriteId();
            // As a real unit, it leaves the bus only after the tool has taken its answer and ended
            // the operation, so the tool is waiting for the removal when it comes.
            d.OnReset = () => new Thread(() =>
            {
                Thread.Sleep(200);
                File.Delete(id);
                Notify("remove " + path);
                Thread.Sleep(300);
                WriteId();
                Notify("arrive " + path);
            }) { IsBackground = true }.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var connection = listener.Accept();
                    new Thread(() => ServeUsb(d, connection, WriteId)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void ServeUsb(SimDevice d, Socket connection, Action writeId)
        {
            var reader = new FrameReader();
            var report = new byte[65];
            try
            {
                while (true)
                {
                    var n = connection.Receive(report);
                    if (n <= 0) break;
                    foreach (var (cmd, data) in reader.Add(report.Skip(1).ToArray(), n - 1).ToList())
                    {
                        foreach (var (answer, payload) in BootProtocol.Handle(d, "usb", cmd, data))
                        {
                            var frame = BootProtocol.Frame(answer, payload);
                            for (int offset = 0; offset < frame.Length; offset += 64)
                            {
                                var output = new byte[65];
                                Array.Copy(frame, offset, output, 1, Math.Min(64, frame.Length - offset));
                                connection.Send(output);
                            }
                        }
                        if (cmd == 0x0A) writeId();
                    }
                }
            }
            catch (SocketException)
            {
            }
            connection.Close();
        }

        /// <summary>
        /// One line to the user32 stand-in, when the tool runs and listens.
        /// </summary>
        static void Notify(string line)
        {
            var fifo = Environment.GetEnvironmentVariable("WIN32STUB_NOTIFY");
            if (fifo == null) return;
            var fd = open(fifo, O_WRONLY | O_NONBLOCK);
            if (fd < 0) return;
            var bytes = Encoding.ASCII.GetBytes(line + "\n");
            write(fd, bytes, (IntPtr)bytes.Length);
            close(fd);
        }
    }
}
