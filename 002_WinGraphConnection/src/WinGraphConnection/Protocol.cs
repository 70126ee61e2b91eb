/*
 * Turns each request of the shared state into packets on an IConnectionInterface and decodes the
 * answers back into that state. A request method sends one packet and leaves WaitForRead set; the
 * caller then runs Read, which takes the next packet and decodes it into SharedData. Throughout,
 * CurrentRequest names the request still waiting. Finish is the common exit: it clears that state
 * and reports a NetworkResult at progress 100, while status texts go out at progress 0. Log
 * requests chain: each decoded log advances LogCount, so the next GetLog asks for the following
 * log type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CalraLor;

namespace WinGraphConnection
{
    /// <summary>
    /// Carries out the requests of Connection on the link to the tank.
    ///
    /// Every packet is a 5-byte header and a payload:
    ///   byte 0     packet type (NetworkProtocol.WinGraphPackets); the tank sets the high bit to
    ///              refuse (NACK) the request of that type
    ///   byte 1     protocol version (NetworkProtocol.version)
    ///   bytes 2-4  payload length, 24 bits, least significant byte first
    /// Numbers in payloads are little-endian; strings are length-prefixed UTF-8 (BinaryWriter).
    ///
    /// A request method sends its packet and sets WaitForRead; Read takes the answer and ends the
    /// request. Open, Abort and SendPing need no answer.
    /// </summary>
    public static class Protocol
    {
        /// <summary>
        /// A refused answer keeps its packet type in the low seven bits, so the type is header[0]
        /// &amp; 0x7F.
        /// </summary>
        public const Byte NACK = 0x80;
        /// <summary>
        /// Bytes of image per BINARY packet of a firmware upgrade.
        /// </summary>
        private const Int32 binaryPiece = 1024;
        /// <summary>
        /// Tank times are seconds since this UTC instant; ToDateTime turns them into local time for
        /// display.
        /// </summary>
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static Byte[] MakePacket(NetworkProtocol.WinGraphPackets type, Byte[] payload)
        {
            Byte[] packet = new Byte[NetworkProtocol.headersize + payload.Length];
            packet[0] = (Byte)type;
            packet[1] = NetworkProtocol.version;
            // The length goes out least significant byte first in three bytes. For a 1300-byte
            // payload (0x000514) the bytes are 0x14, 0x05, 0x00. Bits above the 24th are not sent.
            packet[2] = (Byte)payload.Length;
            packet[3] = (Byte)(payload.Length >> 8);
            packet[4] = (Byte)(payload.Length >> 16);
            payload.CopyTo(packet, NetworkProtocol.headersize);
            return packet;
        }

        /// <summary>
        /// The payload length that a header announces.
        /// </summary>
        public static Int32 PayloadLength(Byte[] header)
        {
            // Reverses MakePacket: 0x14 | 0x05 << 8 | 0x00 << 16 gives 1300.
            return header[2] | (header[3] << 8) | (header[4] << 16);
        }

        /// <summary>
        /// Reads one whole packet; false when the link failed on the way.
        /// </summary>
        private static Boolean ReadPacket(IConnectionInterface ifc, out Byte[] header, out Byte[] payload)
        {
            header = new Byte[NetworkProtocol.headersize];
            payload = null;
            if (!ReadFully(ifc, header))
            {
                return false;
            }
            // The payload buffer is sized from the header just read, so a zero length gives an
            // empty payload and ReadFully returns true without reading.
            payload = new Byte[PayloadLength(header)];
            return ReadFully(ifc, payload);
        }

        private static Boolean ReadFully(IConnectionInterface ifc, Byte[] buffer)
        {
            // Read may return fewer bytes than asked. The loop keeps reading into the rest of the
            // buffer until it is full, and a 0 from the link (failure or timeout) ends it with
            // false.
            for (Int32 done = 0, n; done < buffer.Length; done += n)
            {
                n = ifc.Read(buffer, done, buffer.Length - done);
                if (n <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        public static Byte[] PasswordHash(String password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // The login sends this 32-byte SHA-256 digest of the UTF-8 password, not the
                // password itself.
                return sha.ComputeHash(Encoding.UTF8.GetBytes(password));
            }
        }

        private static DateTime ToDateTime(UInt32 unixTime)
        {
            return epoch.AddSeconds(unixTime).ToLocalTime();
        }

        /// <summary>
        /// Ends the current request: the worker is free again before the caller hears of it.
        /// </summary>
        private static void Finish(BackgroundWorker worker, SharedData data, NetworkResult result)
        {
            data.CurrentRequest = NetworkRequest.REQUEST_NONE;
            data.WaitForRead = false;
            worker.ReportProgress(100, result);
        }

        private static void Send(BackgroundWorker worker, IConnectionInterface ifc, SharedData data, NetworkProtocol.WinGraphPackets type, Byte[] payload)
        {
            Byte[] packet = MakePacket(type, payload);
            // WaitForRead is set only after a successful write, so Read never waits for the answer
            // to a packet that did not go out.
            if (ifc.Write(packet, packet.Length))
            {
                data.WaitForRead = true;
            }
            else
            {
                // A failed write ends the request at once, reported under the code that was
                // pending.
                Finish(worker, data, new NetworkResult(data.CurrentRequest) { error = true });
            }
        }

        public static void Open(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            worker.ReportProgress(0, "Connecting to " + data.Param.Host + ":" + data.Param.Port);
            // Open reports its end straight away because no packet is sent, and error is the
            // negation of the link's result.
            Finish(worker, data, new NetworkResult(NetworkRequest.REQUEST_OPEN) { error = !ifc.Open(data.Param) });
        }

        public static void CheckVersion(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            worker.ReportProgress(0, "Checking the tank version");
            Send(worker, ifc, data, NetworkProtocol.WinGraphPackets.VERSION, new Byte[0]);
        }

        public static void Connect(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            worker.ReportProgress(0, "Logging in");
            Send(worker, ifc, data, NetworkProtocol.WinGraphPackets.LOGIN, PasswordHash(data.Password));
        }

        public static void GetInfo(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            worker.ReportProgress(0, "Reading the tank info");
            Send(worker, ifc, data, NetworkProtocol.WinGraphPackets.MACHINEID, new Byte[0]);
        }

        public static void SyncTime(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            worker.ReportProgress(0, "Setting the tank clock");
            // BitConverter writes NewTime in the machine's byte order; the protocol asks for
            // little-endian.
            Send(worker, ifc, data, NetworkProtocol.WinGraphPackets.TIME_SYNC, BitConverter.GetBytes(data.NewTime));
        }

        public static void GetParams(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            worker.ReportProgress(0, "Reading the parameters");
            Send(worker, ifc, data, NetworkProtocol.WinGraphPackets.REQUEST_PARAMETER, new Byte[0]);
        }

        public static void SetParams(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            worker.ReportProgress(0, "Writing the parameters");
            Int32[] paramList;
            data.GetParams(out paramList);
            Byte[] payload = new Byte[paramList.Length * 4];
            // BlockCopy lays the Int32 values out as raw bytes, four per parameter, so 3
            // parameters make a 12-byte payload.
            Buffer.BlockCopy(paramList, 0, payload, 0, payload.Length);
            Send(worker, ifc, data, NetworkProtocol.WinGraphPackets.PARAMETERLIST, payload);
        }

        /// <summary>
        /// LogCount picks the log in WinGraphLogTypes order; LogTime is the days back (0: all).
        /// </summary>
        public static void GetLog(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            // The state log request starts a fresh Tank. The later log answers fill that object,
            // and the event log answer saves it.
            if (data.LogCount == (Byte)NetworkProtocol.WinGraphLogTypes.LOGTYPE_STATELOG)
            {
                data.CurrentTank = new Tank();
            }
            worker.ReportProgress(0, "Reading log " + (NetworkProtocol.WinGraphLogTypes)data.LogCount);
            Byte[] payload = new Byte[5];
            payload[0] = data.LogCount;
            // Byte 0 carries the log type and the bytes from offset 1 carry LogTime, so LogTime
            // must fit in the four bytes left.
            BitConverter.GetBytes(data.LogTime).CopyTo(payload, 1);
            Send(worker, ifc, data, NetworkProtocol.WinGraphPackets.REQUEST_LOG, payload);
        }

        /// <summary>
        /// Announces the image size, then sends the image in pieces; the tank answers once it has
        /// all of it.
        /// </summary>
        public static void UpgradeFirmware(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            Byte[] image;
            try
            {
                // A file that cannot be read ends the request with internalError and sends
                // nothing.
                image = File.ReadAllBytes(data.Filename);
            }
            catch (Exception e)
            {
                Finish(worker, data, new NetworkResult(NetworkRequest.REQUEST_DOWNLOAD) { internalError = e.Message });
                return;
            }
            worker.ReportProgress(0, "Sending " + Path.GetFileName(data.Filename));
            // The first BINARY packet carries only the image length as a UInt32, which lets the
            // receiver tell when the pieces that follow are complete.
            Byte[] packet = MakePacket(NetworkProtocol.WinGraphPackets.BINARY, BitConverter.GetBytes((UInt32)image.Length));
            Boolean ok = ifc.Write(packet, packet.Length);
            for (Int32 sent = 0; ok && sent < image.Length; sent += binaryPiece)
            {
                // The last piece is shorter. A 2500-byte image goes as 1024, 1024 and 452 bytes,
                // with progress 40, 81 and 100.
                Byte[] piece = new Byte[Math.Min(binaryPiece, image.Length - sent)];
                Array.Copy(image, sent, piece, 0, piece.Length);
                packet = MakePacket(NetworkProtocol.WinGraphPackets.BINARY, piece);
                ok = ifc.Write(packet, packet.Length);
                // The 100L product is done in 64 bits, so the multiplication cannot overflow Int32
                // for large images.
                worker.ReportProgress((Int32)(100L * (sent + piece.Length) / image.Length));
            }
            if (ok)
            {
                // Only after every piece is written does the request wait for the tank's single
                // answer.
                data.WaitForRead = true;
            }
            else
            {
                Finish(worker, data, new NetworkResult(NetworkRequest.REQUEST_DOWNLOAD) { error = true });
            }
        }

        /// <summary>
        /// The code travels in the Password field (see Connection.RequestFeatureLock).
        /// </summary>
        public static void LockFeature(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            worker.ReportProgress(0, "Locking feature " + data.Feature);
            Send(worker, ifc, data, NetworkProtocol.WinGraphPackets.LOCKFEATURE, FeaturePayload(data));
        }

        public static void UnlockFeature(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            worker.ReportProgress(0, "Unlocking feature " + data.Feature);
            Send(worker, ifc, data, NetworkProtocol.WinGraphPackets.UNLOCKFEATURE, FeaturePayload(data));
        }

        private static Byte[] FeaturePayload(SharedData data)
        {
            // The feature code travels as raw UTF-8 after the feature byte, with no length prefix,
            // so the receiver takes the rest of the payload as the code.
            Byte[] code = Encoding.UTF8.GetBytes(data.Password);
            Byte[] payload = new Byte[code.Length + 1];
            payload[0] = data.Feature;
            code.CopyTo(payload, 1);
            return payload;
        }

        public static void SendPing(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            Byte[] packet = MakePacket(NetworkProtocol.WinGraphPackets.PING, new Byte[0]);
            // A ping leaves CurrentRequest and WaitForRead untouched. Only a failed write is
            // reported, under REQUEST_NONE, so a pending request keeps waiting.
            if (!ifc.Write(packet, packet.Length))
            {
                worker.ReportProgress(100, new NetworkResult(NetworkRequest.REQUEST_NONE) { error = true });
            }
        }

        public static void Abort(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            // Finish clears WaitForRead, so a Read that later returns with the link closed finds
            // REQUEST_ABORT and ends quietly instead of reporting an error.
            Finish(worker, data, new NetworkResult(NetworkRequest.REQUEST_ABORT) { abort = true });
        }

        /// <summary>
        /// Takes the answer to the current request. A PONG, or a packet while no request waits,
        /// is passed over.
        /// </summary>
        public static void Read(BackgroundWorker worker, IConnectionInterface ifc, SharedData data)
        {
            // The pending code is captured before the blocking read, so the result names the
            // request that was waiting when the read began.
            Byte request = data.CurrentRequest;
            Byte[] header, payload;
            if (!ReadPacket(ifc, out header, out payload))
            {
                // An abort closes the link under a waiting read; Abort reports it.
                if (data.CurrentRequest == NetworkRequest.REQUEST_ABORT)
                {
                    data.WaitForRead = false;
                }
                else
                {
                    Finish(worker, data, new NetworkResult(request) { error = true });
                }
                return;
            }
            // A packet skipped here leaves CurrentRequest and WaitForRead as they were, so the
            // next Read still waits for the real answer.
            if (header[0] == (Byte)NetworkProtocol.WinGraphPackets.PONG || !data.WaitForRead || request >= NetworkRequest.REQUEST_ACTIONS)
            {
                return;
            }

            NetworkResult result = new NetworkResult(request);
            // The high bit marks a refusal; a refused answer skips normal decoding.
            result.nack = (header[0] & NACK) != 0;
            try
            {
                if (!result.nack)
                {
                    TakeAnswer(data, request, payload, result);
                }
                else if (request == NetworkRequest.REQUEST_LOCK_FEATURE || request == NetworkRequest.REQUEST_FEATURE)
                {
                    // A refused feature request still carries the current feature mask, so
                    // Features stays in step with the tank.
                    data.Features = BitConverter.ToUInt32(payload, 0);
                }
            }
            catch (Exception e)
            {
                // Any decoding failure, such as a payload too short for the fields read, is
                // reported in internalError, and the request still ends through Finish below.
                result.internalError = e.Message;
            }
            Finish(worker, data, result);
        }

        private static void TakeAnswer(SharedData data, Byte request, Byte[] payload, NetworkResult result)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(payload), Encoding.UTF8);
            switch (request)
            {
                case NetworkRequest.REQUEST_VERSION_CHECK:
                    // The version answer is the whole payload read as UTF-8 text, with no length
                    // prefix, unlike the strings of the info answer.
                    data.Version = Encoding.UTF8.GetString(payload);
                    break;

                case NetworkRequest.REQUEST_INFO:
                    TankInfo info;
                    // BinaryReader reads length-prefixed UTF-8, matching BinaryWriter. The order
                    // must be serial number, code, feature id, clock and then the feature mask.
                    info.serialNumber = reader.ReadString();
                    info.winMasterCode = reader.ReadString();
                    info.featureId = reader.ReadString();
                    info.unixDateTime = reader.ReadUInt32();
                    data.Info = info;
                    data.Features = reader.ReadUInt32();
                    break;

                case NetworkRequest.REQUEST_GET_PARAMS:
                case NetworkRequest.REQUEST_SET_PARAMS:
                    // Trailing bytes beyond a multiple of four are dropped: a 10-byte payload
                    // gives 2 parameters. A set request is answered with the resulting list as
                    // well.
                    Int32[] paramList = new Int32[payload.Length / 4];
                    Buffer.BlockCopy(payload, 0, paramList, 0, paramList.Length * 4);
                    data.SetParams(ref paramList);
                    break;

                case NetworkRequest.REQUEST_LOCK_FEATURE:
                case NetworkRequest.REQUEST_FEATURE:
                    data.Features = reader.ReadUInt32();
                    break;

                case NetworkRequest.REQUEST_LOGS:
                    TakeLog(data, reader, payload, result);
                    break;
            }
        }

        /// <summary>
        /// State log entries are 17 bytes: time (UInt32), temperature (Int16, 0.1 degrees C),
        /// volume (UInt16), conductivity (UInt16, 0.1 mS), input bits (UInt16), relay bits
        /// (UInt32), state (byte). Event log entries are 6 bytes: time, code, payload. The system
        /// log is text.
        /// </summary>
        private static void TakeLog(SharedData data, BinaryReader reader, Byte[] payload, NetworkResult result)
        {
            Tank tank = data.CurrentTank;
            switch ((NetworkProtocol.WinGraphLogTypes)data.LogCount)
            {
                case NetworkProtocol.WinGraphLogTypes.LOGTYPE_STATELOG:
                    List<DishwashLogEntry> states = new List<DishwashLogEntry>();
                    // Entries are read until the payload is used up; a trailing partial entry
                    // throws EndOfStreamException, which Read reports as internalError.
                    while (reader.BaseStream.Position < payload.Length)
                    {
                        // Temperature and conductivity arrive in tenths: a raw 215 gives 21.5.
                        states.Add(new DishwashLogEntry(ToDateTime(reader.ReadUInt32()), reader.ReadInt16() / 10.0, reader.ReadUInt16(),
                            reader.ReadUInt16() / 10.0, reader.ReadUInt16(), reader.ReadUInt32(), reader.ReadByte()));
                    }
                    tank.DishwashLog = states;
                    break;

                case NetworkProtocol.WinGraphLogTypes.LOGTYPE_EVENTLOG:
                    List<EventLogEntry> events = new List<EventLogEntry>();
                    while (reader.BaseStream.Position < payload.Length)
                    {
                        // Each event entry is 6 bytes: the time as a UInt32, then the code byte
                        // and the payload byte.
                        events.Add(new EventLogEntry(ToDateTime(reader.ReadUInt32()), reader.ReadByte(), reader.ReadByte()));
                    }
                    tank.EventLog = events;
                    // The event log answer completes the tank from the info and parameters already
                    // held in SharedData, so those requests must have run before for the saved
                    // file to carry them.
                    TankInfo info = data.Info;
                    tank.SerialNumber = info.serialNumber;
                    tank.WinMasterCode = info.winMasterCode;
                    tank.FeatureId = info.featureId;
                    Int32[] parameters;
                    data.GetParams(out parameters);
                    tank.Parameters = parameters;
                    tank.Features = data.Features;
                    if (!Tank.SaveTank(tank, data.Filename))
                    {
                        result.internalError = "Could not write " + data.Filename;
                    }
                    break;

                case NetworkProtocol.WinGraphLogTypes.LOGTYPE_SYSTEMLOG:
                    // The system log text is written to the file as it arrived, without decoding.
                    File.WriteAllBytes(data.Filename, payload);
                    break;
            }
            // LogCount advances after each decoded log, even when saving failed, so the next
            // GetLog asks for the next type. A decoding exception skips this step.
            data.LogCount++;
        }
    }
}
