// Stands in for the SQL Server plant databases (PMOne) and the order staging database (Odoo): one
// client connection speaking TDS 7.x as System.Data.SqlClient uses it. PRELOGIN is answered with
// "encryption not supported", LOGIN7 is accepted for any user and password, and SQL batches and
// sp_executesql calls run on the SQLite file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Each request is read as packets joined into one message, answered in full into one token
    /// buffer, and sent back cut to the packet size before the next request is read. A successful
    /// LOGIN7 sets loggedIn, which lets batches and RPCs through, and sets the packet size used
    /// from the next answer on. Unlike SQL Server, this stub checks no user, password or database
    /// name, has nothing to cancel when an attention arrives, and serves sp_executesql as its only
    /// procedure.
    /// </summary>
    internal class TdsSession
    {
        private const byte SqlBatchPacket = 0x01;
        private const byte RpcPacket = 0x03;
        private const byte ResponsePacket = 0x04;
        private const byte AttentionPacket = 0x06;
        private const byte Login7Packet = 0x10;
        private const byte PreLoginPacket = 0x12;

        private const ushort SpExecuteSqlProcId = 10;
        private const string ServerName = "SqlServerStandIn";
        private const int InitialPacketSize = 4096;

        private readonly Stream stream;
        private readonly ushort sessionId;
        private readonly SqliteStatements statements;
        private int packetSize = InitialPacketSize;
        private bool loggedIn;

        public TdsSession(Stream stream, ushort sessionId, SqliteStatements statements)
        {
            this.stream = stream;
            this.sessionId = sessionId;
            this.statements = statements;
        }

        /// <summary>
        /// Answers the client's messages until it disconnects.
        /// </summary>
        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] message = ReadMessage(out type);
                    if (message == null)
                        return;

                    TokenWriter answer = new TokenWriter();
                    switch (type)
                    {
                        case PreLoginPacket:
                            answer.Bytes(PreLoginAnswer());
                            break;
                        case Login7Packet:
                            Login(message, answer);
                            break;
                        case SqlBatchPacket:
                            if (RefuseBeforeLogin(answer))
                                break;
                            SqlBatch(message, answer);
                            break;
                        case RpcPacket:
                            if (RefuseBeforeLogin(answer))
                                break;
                            Rpc(message, answer);
                            break;
                        case AttentionPacket:
                            // Requests are answered whole before the next is read, so there is
                            // nothing left to cancel: only the acknowledgement is due.
                            answer.Done(TokenWriter.DoneToken, TokenWriter.DoneAttention, 0, 0);
                            break;
                        default:
                            answer.Error(40000, "The request type 0x" + type.ToString("X2") + " is not supported here.", ServerName);
                            answer.Done(TokenWriter.DoneToken, TokenWriter.DoneError, 0, 0);
                            break;
                    }
                    WriteMessage(answer.ToArray());
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                // A malformed request ends this connection only.
                Console.Error.WriteLine("SqlServerStandIn: connection closed after a malformed request: " + e.Message);
            }
        }

        private bool RefuseBeforeLogin(TokenWriter answer)
        {
            if (loggedIn)
                return false;
            answer.Error(18456, "Login is required before any request.", ServerName);
            answer.Done(TokenWriter.DoneToken, TokenWriter.DoneError, 0, 0);
            return true;
        }

        /// <summary>
        /// Reads packets up to the one marked end of message and returns their data joined, or null
        /// when the client has closed the connection.
        /// </summary>
        private byte[] ReadMessage(out byte type)
        {
            type = 0;
            MemoryStream data = new MemoryStream();
            byte[] header = new byte[8];
            while (true)
            {
                if (!ReadFully(header))
                    return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                if (length < 8)
                    throw new IOException("A packet shorter than its header.");
                byte[] body = new byte[length - 8];
                if (!ReadFully(body))
                    return null;
                data.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                    return data.ToArray();
            }
        }

        private bool ReadFully(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0)
                    return false;
                read += count;
            }
            return true;
        }

        /// <summary>
        /// Sends an answer as response packets no longer than the negotiated packet size.
        /// </summary>
        private void WriteMessage(byte[] data)
        {
            int chunk = packetSize - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int count = Math.Min(chunk, data.Length - offset);
                bool last = offset + count == data.Length;
                byte[] packet = new byte[count + 8];
                packet[0] = ResponsePacket;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[4] = (byte)(sessionId >> 8);
                packet[5] = (byte)sessionId;
                packet[6] = packetId++;
                packet[7] = 0;
                Array.Copy(data, offset, packet, 8, count);
                stream.Write(packet, 0, packet.Length);
                offset += count;
            }
            while (offset < data.Length);
            stream.Flush();
        }

        /// <summary>
        /// PRELOGIN answer: VERSION, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT = 0 (instance accepted),
        /// THREADID (empty), MARS = off, then the terminator.
        /// </summary>
        private static byte[] PreLoginAnswer()
        {
            // ENCRYPTION is always ENCRYPT_NOT_SUP here, whereas SQL Server offers encryption, so
            // a client that demands encryption cannot connect to this stub.
            byte[][] options = new byte[][]
            {
                new byte[] { 16, 0, 0x03, 0xE8, 0, 0 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                new byte[0],
                new byte[] { 0x00 }
            };
            byte[] tokens = new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04 };

            MemoryStream answer = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                answer.WriteByte(tokens[i]);
                answer.WriteByte((byte)(offset >> 8));
                answer.WriteByte((byte)offset);
                answer.WriteByte((byte)(options[i].Length >> 8));
                answer.WriteByte((byte)options[i].Length);
                offset += options[i].Length;
            }
            answer.WriteByte(0xFF);
            foreach (byte[] option in options)
                answer.Write(option, 0, option.Length);
            return answer.ToArray();
        }

        /// <summary>
        /// Accepts any LOGIN7: the database asked for becomes the current one, the collation is
        /// given, LOGINACK carries the client's TDS version, and the packet size asked for is taken.
        /// </summary>
        private void Login(byte[] message, TokenWriter answer)
        {
            PayloadReader login = new PayloadReader(message);
            login.Position = 4;
            uint tdsVersion = login.UInt32();
            int requestedPacketSize = (int)login.UInt32();

            login.Position = 68;
            int databaseOffset = login.UShort();
            int databaseLength = login.UShort();
            // The database name is taken without checking that it exists, whereas SQL Server fails
            // the login for a database it does not have; an empty name gives master here rather
            // than the login's default database.
            string database = databaseLength > 0 && databaseOffset + databaseLength * 2 <= message.Length
                ? Encoding.Unicode.GetString(message, databaseOffset, databaseLength * 2)
                : "master";

            int newPacketSize = requestedPacketSize >= 512 && requestedPacketSize <= 32767 ? requestedPacketSize : InitialPacketSize;

            answer.DatabaseChange(database);
            answer.CollationChange();
            answer.LanguageChange("us_english");
            answer.LoginAck(tdsVersion, ServerName);
            answer.PacketSizeChange(newPacketSize, InitialPacketSize);
            answer.Done(TokenWriter.DoneToken, TokenWriter.DoneFinal, 0, 0);

            loggedIn = true;
            // The new size applies from the message after the login answer; this answer is small
            // enough for either size.
            packetSize = newPacketSize;
        }

        /// <summary>
        /// A SQL batch: ALL_HEADERS, then the statement text in UTF-16.
        /// </summary>
        private void SqlBatch(byte[] message, TokenWriter answer)
        {
            PayloadReader batch = new PayloadReader(message);
            batch.SkipAllHeaders();
            string sql = Encoding.Unicode.GetString(message, batch.Position, message.Length - batch.Position);

            try
            {
                int changed = statements.Run(sql, new List<KeyValuePair<string, object>>(), answer, TokenWriter.DoneToken);
                if (changed >= 0)
                    answer.Done(TokenWriter.DoneToken, TokenWriter.DoneCount, 0, changed);
                else
                    answer.Done(TokenWriter.DoneToken, TokenWriter.DoneFinal, 0, 0);
            }
            catch (Exception e)
            {
                // Every failure, including SQLite's own messages, is reported as error 50000 here,
                // not as the numbered error SQL Server would raise for the same fault.
                answer.Error(50000, e.Message, ServerName);
                answer.Done(TokenWriter.DoneToken, TokenWriter.DoneError, 0, 0);
            }
        }

        /// <summary>
        /// An RPC request, of which sp_executesql is served: the statement, the declaration of its
        /// parameters (SQLite binds them by name, so it is not needed) and the parameter values.
        /// </summary>
        private void Rpc(byte[] message, TokenWriter answer)
        {
            try
            {
                PayloadReader rpc = new PayloadReader(message);
                rpc.SkipAllHeaders();

                int nameLength = rpc.UShort();
                string procedure;
                if (nameLength == 0xFFFF)
                {
                    int procId = rpc.UShort();
                    procedure = procId == SpExecuteSqlProcId ? "sp_executesql" : "procedure id " + procId;
                }
                else
                {
                    procedure = rpc.UnicodeString(nameLength);
                }
                // The option flags are read and ignored, so options SQL Server honours, such as
                // leaving out the column metadata, have no effect here.
                rpc.UShort();

                if (!string.Equals(procedure, "sp_executesql", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(procedure, "sys.sp_executesql", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException("Only sp_executesql is served here, not " + procedure + ".");

                List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
                while (rpc.Position < message.Length && message[rpc.Position] != 0xFF && message[rpc.Position] != 0xFE)
                {
                    string name = rpc.UnicodeString(rpc.Byte());
                    // The status byte is dropped, so an output parameter comes back with no
                    // RETURNVALUE token, unlike SQL Server, which returns its value.
                    rpc.Byte();
                    parameters.Add(new KeyValuePair<string, object>(name, rpc.TypedValue()));
                }
                // SQL Server accepts several RPC calls in one request, one after another; this
                // stub rejects any request that holds more than one call.
                if (rpc.Position < message.Length)
                    throw new NotSupportedException("Only one RPC call per request is served here.");
                if (parameters.Count == 0 || !(parameters[0].Value is string))
                    throw new InvalidOperationException("sp_executesql needs the statement as its first parameter.");

                string sql = (string)parameters[0].Value;
                // The first two are @stmt and @params; the rest are the statement's parameters.
                parameters.RemoveRange(0, Math.Min(2, parameters.Count));

                int changed = statements.Run(sql, parameters, answer, TokenWriter.DoneInProcToken);
                if (changed >= 0)
                    answer.Done(TokenWriter.DoneInProcToken, TokenWriter.DoneMore | TokenWriter.DoneCount, 0, changed);
                answer.ReturnStatus(0);
                answer.Done(TokenWriter.DoneProcToken, TokenWriter.DoneFinal, 0, 0);
            }
            catch (Exception e)
            {
                answer.Error(50000, e.Message, ServerName);
                answer.Done(TokenWriter.DoneProcToken, TokenWriter.DoneError, 0, 0);
            }
        }
    }

    /// <summary>
    /// Reads the little-endian fields of a request's data.
    /// </summary>
    internal class PayloadReader
    {
        private const byte IntNType = 0x26;
        private const byte BitNType = 0x68;
        private const byte DecimalNType = 0x6A;
        private const byte NumericNType = 0x6C;
        private const byte DateTimeNType = 0x6F;
        private const byte VarCharType = 0xA7;
        private const byte CharType = 0xAF;
        private const byte NVarCharType = 0xE7;
        private const byte NCharType = 0xEF;
        private const byte NTextType = 0x63;

        private static readonly Encoding VarCharEncoding;
        private readonly byte[] data;

        static PayloadReader()
        {
            // Varchar parameters come in the code page of the collation given at login (1252).
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            VarCharEncoding = Encoding.GetEncoding(1252);
        }

        public PayloadReader(byte[] data)
        {
            this.data = data;
        }

        public int Position { get; set; }

        private void Need(int count)
        {
            if (count < 0 || Position + count > data.Length)
                throw new InvalidDataException("The request ends before its fields do.");
        }

        public byte Byte()
        {
            Need(1);
            return data[Position++];
        }

        public int UShort()
        {
            Need(2);
            int value = data[Position] | (data[Position + 1] << 8);
            Position += 2;
            return value;
        }

        public uint UInt32()
        {
            Need(4);
            uint value = (uint)(data[Position] | (data[Position + 1] << 8) | (data[Position + 2] << 16) | (data[Position + 3] << 24));
            Position += 4;
            return value;
        }

        public ulong UInt64()
        {
            ulong low = UInt32();
            ulong high = UInt32();
            return low | (high << 32);
        }

        public byte[] Bytes(int count)
        {
            Need(count);
            byte[] value = new byte[count];
            Array.Copy(data, Position, value, 0, count);
            Position += count;
            return value;
        }

        public string UnicodeString(int characters)
        {
            return Encoding.Unicode.GetString(Bytes(characters * 2));
        }

        /// <summary>
        /// ALL_HEADERS starts with its own total length.
        /// </summary>
        public void SkipAllHeaders()
        {
            int start = Position;
            int total = (int)UInt32();
            Position = start;
            Need(total);
            Position = start + total;
        }

        /// <summary>
        /// A parameter's TYPE_INFO and value, for the types SqlClient sends for the callers'
        /// parameters: int (INTN), bit, decimal/numeric, datetime, varchar/char, nvarchar/nchar
        /// (nvarchar(max) as PLP) and ntext (a long statement text).
        /// </summary>
        public object TypedValue()
        {
            byte type = Byte();
            switch (type)
            {
                case IntNType:
                {
                    Byte();
                    int length = Byte();
                    switch (length)
                    {
                        case 0: return null;
                        case 1: return (long)Byte();
                        case 2: return (long)(short)UShort();
                        case 4: return (long)(int)UInt32();
                        case 8: return (long)UInt64();
                        default: throw new InvalidDataException("An integer of " + length + " bytes.");
                    }
                }
                case BitNType:
                {
                    Byte();
                    int length = Byte();
                    if (length == 0)
                        return null;
                    return Bytes(length)[0] != 0;
                }
                case DecimalNType:
                case NumericNType:
                {
                    Byte();
                    Byte();
                    int scale = Byte();
                    int length = Byte();
                    if (length == 0)
                        return null;
                    bool positive = Byte() == 1;
                    BigInteger magnitude = new BigInteger(Bytes(length - 1), true, false);
                    decimal value = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
                    return positive ? value : -value;
                }
                case DateTimeNType:
                {
                    Byte();
                    int length = Byte();
                    DateTime baseDate = new DateTime(1900, 1, 1);
                    if (length == 0)
                        return null;
                    if (length == 4)
                    {
                        int smallDays = UShort();
                        int minutes = UShort();
                        return baseDate.AddDays(smallDays).AddMinutes(minutes);
                    }
                    int days = (int)UInt32();
                    long ticks = UInt32();
                    return baseDate.AddDays(days).AddTicks((ticks * 100000 + 1) / 3);
                }
                case VarCharType:
                case CharType:
                {
                    int maxLength = UShort();
                    Bytes(5);
                    byte[] bytes = maxLength == 0xFFFF ? Plp() : ShortLengthBytes();
                    return bytes == null ? null : VarCharEncoding.GetString(bytes);
                }
                case NVarCharType:
                case NCharType:
                {
                    int maxLength = UShort();
                    Bytes(5);
                    byte[] bytes = maxLength == 0xFFFF ? Plp() : ShortLengthBytes();
                    return bytes == null ? null : Encoding.Unicode.GetString(bytes);
                }
                case NTextType:
                {
                    UInt32();
                    Bytes(5);
                    int length = (int)UInt32();
                    if (length == -1)
                        return null;
                    return Encoding.Unicode.GetString(Bytes(length));
                }
                default:
                    throw new NotSupportedException("The parameter type 0x" + type.ToString("X2") + " is not served here.");
            }
        }

        private byte[] ShortLengthBytes()
        {
            int length = UShort();
            return length == 0xFFFF ? null : Bytes(length);
        }

        /// <summary>
        /// A PLP value: the total length (all ones for null), then chunks up to a zero-length one.
        /// </summary>
        private byte[] Plp()
        {
            ulong total = UInt64();
            if (total == ulong.MaxValue)
                return null;
            MemoryStream value = new MemoryStream();
            while (true)
            {
                int chunk = (int)UInt32();
                if (chunk == 0)
                    return value.ToArray();
                byte[] bytes = Bytes(chunk);
                value.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
