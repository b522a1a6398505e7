// Stands in for the MongoDB server that WebOrd, Output and WELTEZO reach through MongoDB.Driver: the
// listener that accepts the driver's connections on 127.0.0.1 and reads and writes its wire messages
// (OP_MSG, and the legacy OP_QUERY/OP_REPLY pair that carries the driver's first hello).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoStandIn
{
    /// <summary>
    /// A MongoDB wire protocol listener on 127.0.0.1 that keeps its documents in memory until it is
    /// disposed. A test can start it in its own process: new Server(0), Start(), then connect the
    /// driver to mongodb://127.0.0.1:Port.
    /// </summary>
    public class Server : IDisposable
    {
        private const int OpReply = 1;
        private const int OpQuery = 2004;
        private const int OpMsg = 2013;
        private const uint ChecksumPresent = 1;
        private const uint MoreToCome = 2;
        private const int HeaderLength = 16;

        private readonly int requestedPort;
        private readonly CommandHandler commands = new CommandHandler();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;
        private int nextConnectionId;
        private int nextRequestId;
        private bool disposed;

        public Server(int port)
        {
            requestedPort = port;
        }

        /// <summary>
        /// The port listened on; known once Start has run.
        /// </summary>
        public int Port { get; private set; }

        public void Start()
        {
            if (listener != null)
                throw new InvalidOperationException("The server is already started.");

            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;

            Thread acceptThread = new Thread(AcceptLoop);
            acceptThread.IsBackground = true;
            acceptThread.Name = "MongoStandIn accept";
            acceptThread.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                lock (clients)
                {
                    if (disposed)
                    {
                        client.Dispose();
                        return;
                    }
                    clients.Add(client);
                }

                client.NoDelay = true;
                int connectionId = Interlocked.Increment(ref nextConnectionId);
                Thread connectionThread = new Thread(() =>
                {
                    try
                    {
                        Serve(client.GetStream(), connectionId);
                    }
                    catch (Exception)
                    {
                        // A closed socket or a message that can't be read ends this connection only.
                    }
                    finally
                    {
                        lock (clients)
                        {
                            clients.Remove(client);
                        }
                        client.Dispose();
                    }
                });
                connectionThread.IsBackground = true;
                connectionThread.Name = "MongoStandIn connection " + connectionId;
                connectionThread.Start();
            }
        }

        /// <summary>
        /// Answers one message at a time until the driver closes the connection. A message of any
        /// other kind (OP_COMPRESSED is never offered) ends the connection, as it would on a server
        /// that can't read it.
        /// </summary>
        private void Serve(NetworkStream stream, int connectionId)
        {
            byte[] header = new byte[HeaderLength];
            while (true)
            {
                try
                {
                    stream.ReadExactly(header, 0, HeaderLength);
                }
                catch (EndOfStreamException)
                {
                    return;
                }

                int length = BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(0));
                int requestId = BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(4));
                int opCode = BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(12));
                if (length < HeaderLength || length > CommandHandler.MaxMessageSizeBytes)
                    return;

                byte[] body = new byte[length - HeaderLength];
                stream.ReadExactly(body, 0, body.Length);

                byte[] reply;
                if (opCode == OpMsg)
                    reply = AnswerMessage(body, requestId, connectionId);
                else if (opCode == OpQuery)
                    reply = AnswerQuery(body, requestId, connectionId);
                else
                    return;

                if (reply != null)
                    stream.Write(reply, 0, reply.Length);
            }
        }

        /// <summary>
        /// OP_MSG: flag bits, then sections. Section kind 0 is the command document; each kind 1
        /// section is a document sequence (the driver sends insert's documents, update's updates and
        /// delete's deletes this way) that becomes an array field of the command under its identifier.
        /// With moreToCome set the driver waits for no answer.
        /// </summary>
        private byte[] AnswerMessage(byte[] body, int requestId, int connectionId)
        {
            uint flags = BinaryPrimitives.ReadUInt32LittleEndian(body.AsSpan(0));
            int end = body.Length - ((flags & ChecksumPresent) != 0 ? 4 : 0);
            int position = 4;
            BsonDocument command = null;
            List<BsonElement> sequences = new List<BsonElement>();
            while (position < end)
            {
                byte kind = body[position++];
                int size = BinaryPrimitives.ReadInt32LittleEndian(body.AsSpan(position));
                if (kind == 0)
                {
                    command = ReadDocument(body, position, size);
                    position += size;
                }
                else if (kind == 1)
                {
                    int sectionEnd = position + size;
                    position += 4;
                    string identifier = ReadCString(body, ref position);
                    BsonArray documents = new BsonArray();
                    while (position < sectionEnd)
                    {
                        int documentSize = BinaryPrimitives.ReadInt32LittleEndian(body.AsSpan(position));
                        documents.Add(ReadDocument(body, position, documentSize));
                        position += documentSize;
                    }
                    sequences.Add(new BsonElement(identifier, documents));
                }
                else
                {
                    throw new IOException("Unknown OP_MSG section kind " + kind + ".");
                }
            }
            if (command == null)
                throw new IOException("OP_MSG without a body section.");
            foreach (BsonElement sequence in sequences)
                command[sequence.Name] = sequence.Value;

            BsonDocument answer;
            if (command.Contains("$db") && command["$db"].IsString)
                answer = commands.Execute(command, command["$db"].AsString, connectionId);
            else
                answer = CommandHandler.Error(40571, "Location40571", "OP_MSG requests require a $db argument");

            if ((flags & MoreToCome) != 0)
                return null;

            byte[] document = answer.ToBson();
            byte[] reply = new byte[HeaderLength + 4 + 1 + document.Length];
            WriteHeader(reply, requestId, OpMsg);
            reply[HeaderLength + 4] = 0;
            Buffer.BlockCopy(document, 0, reply, HeaderLength + 5, document.Length);
            return reply;
        }

        /// <summary>
        /// OP_QUERY: the driver opens each connection with a legacy isMaster on admin.$cmd (the
        /// command may be wrapped in $query with a $readPreference beside it). Only that handshake is
        /// answered this way, as on a server that has dropped the legacy opcodes; the answer is an
        /// OP_REPLY with one document.
        /// </summary>
        private byte[] AnswerQuery(byte[] body, int requestId, int connectionId)
        {
            int position = 4;
            string fullCollectionName = ReadCString(body, ref position);
            position += 8;
            int size = BinaryPrimitives.ReadInt32LittleEndian(body.AsSpan(position));
            BsonDocument query = ReadDocument(body, position, size);
            if (query.Contains("$query") && query["$query"].IsBsonDocument)
                query = query["$query"].AsBsonDocument;

            BsonDocument answer;
            string commandName = query.ElementCount > 0 ? query.GetElement(0).Name : string.Empty;
            if (fullCollectionName.EndsWith(".$cmd", StringComparison.Ordinal) && CommandHandler.IsHello(commandName))
            {
                string database = fullCollectionName.Substring(0, fullCollectionName.Length - ".$cmd".Length);
                answer = commands.Execute(query, database, connectionId);
            }
            else
            {
                answer = CommandHandler.Error(5739101, "Location5739101", "OP_QUERY is no longer supported except for the hello handshake");
            }

            byte[] document = answer.ToBson();
            byte[] reply = new byte[HeaderLength + 20 + document.Length];
            WriteHeader(reply, requestId, OpReply);
            // responseFlags 0, cursorID 0, startingFrom 0, numberReturned 1.
            BinaryPrimitives.WriteInt32LittleEndian(reply.AsSpan(HeaderLength + 16), 1);
            Buffer.BlockCopy(document, 0, reply, HeaderLength + 20, document.Length);
            return reply;
        }

        private void WriteHeader(byte[] message, int responseTo, int opCode)
        {
            BinaryPrimitives.WriteInt32LittleEndian(message.AsSpan(0), message.Length);
            BinaryPrimitives.WriteInt32LittleEndian(message.AsSpan(4), Interlocked.Increment(ref nextRequestId));
            BinaryPrimitives.WriteInt32LittleEndian(message.AsSpan(8), responseTo);
            BinaryPrimitives.WriteInt32LittleEndian(message.AsSpan(12), opCode);
        }

        private static BsonDocument ReadDocument(byte[] buffer, int offset, int size)
        {
            if (size < 5 || offset + size > buffer.Length)
                throw new IOException("A BSON document runs past the end of its message.");
            byte[] bytes = new byte[size];
            Buffer.BlockCopy(buffer, offset, bytes, 0, size);
            return BsonSerializer.Deserialize<BsonDocument>(bytes);
        }

        private static string ReadCString(byte[] buffer, ref int position)
        {
            int start = position;
            int terminator = Array.IndexOf(buffer, (byte)0, start);
            if (terminator < 0)
                throw new IOException("A C string runs past the end of its message.");
            position = terminator + 1;
            return Encoding.UTF8.GetString(buffer, start, terminator - start);
        }

        public void Dispose()
        {
            lock (clients)
            {
                if (disposed)
                    return;
                disposed = true;
                foreach (TcpClient client in clients)
                    client.Dispose();
                clients.Clear();
            }
            if (listener != null)
                listener.Stop();
        }
    }
}
