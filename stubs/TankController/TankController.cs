// STAND-IN for the milk-tank controller (a device). It is not the device's firmware: a plain
// console program that speaks the wire format of WinGraphConnection.Protocol on 127.0.0.1 and
// keeps its state in memory, read from the files of its data folder. Every feature lock and
// unlock code is refused: the licence check of the real device stays in force.
//
//   mono TankController.exe [--data DIR] [--port N] [--clock yyyy-MM-ddTHH:mm:ss]
//
// --clock sets the tank clock (UTC) at start; the sample logs are moved in time so that the
// state log ends at that moment.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CalraLor;
using WinGraphConnection;

namespace TankController
{
    public class TankStandIn
    {
        private const String timeFormat = "yyyy-MM-dd HH:mm";
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly Dictionary<String, String> settings = new Dictionary<String, String>();
        private Int32[] parameters;
        private readonly List<Byte[]> stateLog = new List<Byte[]>();
        private readonly List<Byte[]> eventLog = new List<Byte[]>();
        private readonly List<KeyValuePair<UInt32, String>> systemLog = new List<KeyValuePair<UInt32, String>>();
        private UInt32 clockStart;
        private readonly Stopwatch clockRun = Stopwatch.StartNew();
        private TcpListener listener;

        public static Int32 Main(String[] args)
        {
            String dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            Int32 port = NetworkProtocol.hostport;
            DateTime clock = DateTime.UtcNow;
            for (Int32 i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": dataDir = args[i + 1]; break;
                    case "--port": port = Int32.Parse(args[i + 1]); break;
                    case "--clock": clock = DateTime.Parse(args[i + 1], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            TankStandIn tank = new TankStandIn(dataDir, clock);
            Console.WriteLine("Tank controller stand-in on 127.0.0.1:" + tank.Listen(port) + ", clock " + clock.ToString("u"));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public TankStandIn(String dataDir, DateTime clock)
        {
            clockStart = (UInt32)(clock - epoch).TotalSeconds;
            foreach (String line in DataLines(dataDir, "tank.config"))
            {
                Int32 eq = line.IndexOf('=');
                settings[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
            parameters = DataLines(dataDir, "parameters.txt").Select(l => Int32.Parse(l.Substring(l.IndexOf('=') + 1))).ToArray();

            String[][] states = DataLines(dataDir, "statelog.csv").Select(l => l.Split(';')).ToArray();
            // The sample is moved in time so that the state log ends at the clock's start.
            Int64 shift = clockStart - Seconds(states[states.Length - 1][0]);
            foreach (String[] f in states)
            {
                MemoryStream entry = new MemoryStream();
                BinaryWriter w = new BinaryWriter(entry);
                w.Write((UInt32)(Seconds(f[0]) + shift));
                w.Write((Int16)Math.Round(Double.Parse(f[1], CultureInfo.InvariantCulture) * 10));
                w.Write(UInt16.Parse(f[2]));
                w.Write((UInt16)Math.Round(Double.Parse(f[3], CultureInfo.InvariantCulture) * 10));
                w.Write(Convert.ToUInt16(f[4], 16));
                w.Write(Convert.ToUInt32(f[5], 16));
                w.Write(Byte.Parse(f[6]));
                stateLog.Add(entry.ToArray());
            }
            foreach (String[] f in DataLines(dataDir, "eventlog.csv").Select(l => l.Split(';')))
            {
                Byte[] entry = new Byte[6];
                BitConverter.GetBytes((UInt32)(Seconds(f[0]) + shift)).CopyTo(entry, 0);
                entry[4] = Byte.Parse(f[1]);
                entry[5] = Convert.ToByte(f[2], f[2].StartsWith("0x") ? 16 : 10);
                eventLog.Add(entry);
            }
            foreach (String line in DataLines(dataDir, "systemlog.txt"))
            {
                UInt32 time = (UInt32)(Seconds(line) + Int32.Parse(line.Substring(17, 2)) + shift);
                systemLog.Add(new KeyValuePair<UInt32, String>(time, line.Substring(20)));
            }
        }

        private static IEnumerable<String> DataLines(String dataDir, String file)
        {
            return File.ReadAllLines(Path.Combine(dataDir, file)).Where(l => l.Trim() != "" && !l.StartsWith("#"));
        }

        private static Int64 Seconds(String time)
        {
            DateTime t = DateTime.ParseExact(time.Substring(0, timeFormat.Length), timeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            return (Int64)(t - epoch).TotalSeconds;
        }

        private UInt32 Clock
        {
            get { lock (this) { return clockStart + (UInt32)clockRun.Elapsed.TotalSeconds; } }
        }

        /// <summary>
        /// Starts listening on 127.0.0.1 (port 0: any free port) and returns the port.
        /// </summary>
        public Int32 Listen(Int32 port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve(TcpClient client)
        {
            try
            {
                Answer(client);
            }
            catch (Exception e)
            {
                // The program closed or dropped the link.
                Console.WriteLine("connection ended: " + e.Message);
            }
            finally
            {
                client.Close();
            }
        }

        private void Answer(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            Boolean loggedIn = false;
            UInt32 imageSize = 0;
            MemoryStream image = null;
            Byte[] header = new Byte[NetworkProtocol.headersize];
            while (ReadFully(stream, header))
            {
                Byte[] payload = new Byte[Protocol.PayloadLength(header)];
                if (!ReadFully(stream, payload))
                {
                    break;
                }
                NetworkProtocol.WinGraphPackets type = (NetworkProtocol.WinGraphPackets)header[0];
                if (type != NetworkProtocol.WinGraphPackets.BINARY || image == null)
                {
                    Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + type + " (" + payload.Length + " bytes)");
                }
                MemoryStream answer = new MemoryStream();
                BinaryWriter w = new BinaryWriter(answer, Encoding.UTF8);
                Boolean nack = false;

                if (!loggedIn && type != NetworkProtocol.WinGraphPackets.VERSION && type != NetworkProtocol.WinGraphPackets.LOGIN && type != NetworkProtocol.WinGraphPackets.PING)
                {
                    nack = true;
                }
                else switch (type)
                {
                    case NetworkProtocol.WinGraphPackets.VERSION:
                        nack = header[1] != NetworkProtocol.version;
                        w.Write(Encoding.UTF8.GetBytes(settings["version"]));
                        break;

                    case NetworkProtocol.WinGraphPackets.LOGIN:
                        loggedIn = payload.SequenceEqual(Protocol.PasswordHash(settings["password"]));
                        nack = !loggedIn;
                        break;

                    case NetworkProtocol.WinGraphPackets.MACHINEID:
                        w.Write(settings["serialNumber"]);
                        w.Write(settings["winMasterCode"]);
                        w.Write(settings["featureId"]);
                        w.Write(Clock);
                        w.Write((UInt32)0);
                        break;

                    case NetworkProtocol.WinGraphPackets.TIME_SYNC:
                        lock (this)
                        {
                            clockStart = BitConverter.ToUInt32(payload, 0);
                            clockRun.Restart();
                        }
                        Console.WriteLine("  clock set to " + epoch.AddSeconds(clockStart).ToString("u"));
                        break;

                    case NetworkProtocol.WinGraphPackets.PARAMETERLIST:
                        Int32[] received = new Int32[payload.Length / 4];
                        Buffer.BlockCopy(payload, 0, received, 0, received.Length * 4);
                        lock (this)
                        {
                            parameters = received;
                        }
                        goto case NetworkProtocol.WinGraphPackets.REQUEST_PARAMETER;

                    case NetworkProtocol.WinGraphPackets.REQUEST_PARAMETER:
                        lock (this)
                        {
                            Byte[] list = new Byte[parameters.Length * 4];
                            Buffer.BlockCopy(parameters, 0, list, 0, list.Length);
                            w.Write(list);
                        }
                        type = NetworkProtocol.WinGraphPackets.PARAMETERLIST;
                        break;

                    case NetworkProtocol.WinGraphPackets.REQUEST_LOG:
                        type = WriteLog(w, (NetworkProtocol.WinGraphLogTypes)payload[0], BitConverter.ToUInt32(payload, 1));
                        break;

                    case NetworkProtocol.WinGraphPackets.BINARY:
                        if (image == null)
                        {
                            imageSize = BitConverter.ToUInt32(payload, 0);
                            image = new MemoryStream();
                        }
                        else
                        {
                            image.Write(payload, 0, payload.Length);
                        }
                        if (image.Length < imageSize)
                        {
                            continue;
                        }
                        Console.WriteLine("  firmware image of " + image.Length + " bytes");
                        nack = imageSize == 0;
                        image = null;
                        break;

                    case NetworkProtocol.WinGraphPackets.LOCKFEATURE:
                    case NetworkProtocol.WinGraphPackets.UNLOCKFEATURE:
                        // No code is accepted: the features mask stays 0.
                        nack = true;
                        w.Write((UInt32)0);
                        break;

                    case NetworkProtocol.WinGraphPackets.PING:
                        type = NetworkProtocol.WinGraphPackets.PONG;
                        break;

                    default:
                        nack = true;
                        break;
                }
                Byte[] packet = Protocol.MakePacket(type, answer.ToArray());
                packet[0] |= nack ? Protocol.NACK : (Byte)0;
                stream.Write(packet, 0, packet.Length);
            }
        }

        /// <summary>
        /// Writes the entries of the log asked for, from days back on (0: the whole log).
        /// </summary>
        private NetworkProtocol.WinGraphPackets WriteLog(BinaryWriter w, NetworkProtocol.WinGraphLogTypes log, UInt32 days)
        {
            UInt32 from = days == 0 ? 0 : Clock - days * 86400;
            switch (log)
            {
                case NetworkProtocol.WinGraphLogTypes.LOGTYPE_STATELOG:
                    stateLog.Where(e => BitConverter.ToUInt32(e, 0) >= from).ToList().ForEach(w.Write);
                    return NetworkProtocol.WinGraphPackets.STATELOG;
                case NetworkProtocol.WinGraphLogTypes.LOGTYPE_EVENTLOG:
                    eventLog.Where(e => BitConverter.ToUInt32(e, 0) >= from).ToList().ForEach(w.Write);
                    return NetworkProtocol.WinGraphPackets.EVENTLOG;
                default:
                    foreach (KeyValuePair<UInt32, String> line in systemLog.Where(l => l.Key >= from))
                    {
                        w.Write(Encoding.UTF8.GetBytes(epoch.AddSeconds(line.Key).ToString("yyyy-MM-dd HH:mm:ss") + " " + line.Value + "\r\n"));
                    }
                    return NetworkProtocol.WinGraphPackets.SYSTEMLOG;
            }
        }

        private static Boolean ReadFully(NetworkStream stream, Byte[] buffer)
        {
            for (Int32 done = 0, n; done < buffer.Length; done += n)
            {
                n = stream.Read(buffer, done, buffer.Length - done);
                if (n == 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
