// Stands in for the MongoDB server that WebOrd, Output and WELTEZO reach through MongoDB.Driver: runs
// the commands the driver sends (the hello handshake, insert, find with getMore and killCursors, update,
// delete, ping and endSessions) on documents kept in memory per database and collection.
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;

namespace MongoStandIn
{
    /// <summary>
    /// The server's state and its commands. It answers as a standalone server (no replica set, no
    /// topologyVersion, so the driver polls with hello instead of streaming). Each collection is a
    /// list of documents in insertion order, which is the order find returns them in when no sort is
    /// given. One lock covers every collection and cursor, so each command sees and leaves a whole
    /// state.
    /// </summary>
    internal sealed class CommandHandler
    {
        public const int MaxBsonObjectSize = 16 * 1024 * 1024;
        public const int MaxMessageSizeBytes = 48000000;
        private const int MaxWriteBatchSize = 100000;
        private const int MaxWireVersion = 21;
        // Room left in a reply for everything around a batch of documents.
        private const int BatchOverhead = 16 * 1024;

        private readonly object gate = new object();
        private readonly Dictionary<string, List<BsonDocument>> collections = new Dictionary<string, List<BsonDocument>>(StringComparer.Ordinal);
        /// <summary>
        /// Cursors leave this table only when they are drained or killed. MongoDB closes idle
        /// cursors after ten minutes by default, but none time out here.
        /// </summary>
        private readonly Dictionary<long, Cursor> cursors = new Dictionary<long, Cursor>();
        private long lastCursorId;

        private sealed class Cursor
        {
            public string Namespace;
            public List<BsonDocument> Documents;
            public int Position;
        }

        public static bool IsHello(string commandName)
        {
            return commandName == "hello" || commandName == "isMaster" || commandName == "ismaster";
        }

        public BsonDocument Execute(BsonDocument command, string database, int connectionId)
        {
            try
            {
                if (command.ElementCount == 0)
                    throw new CommandException(9, "FailedToParse", "Empty command document");

                string name = command.GetElement(0).Name;
                if (IsHello(name))
                    return Hello(command, name, connectionId);

                // Fields such as lsid, txnNumber, readConcern and writeConcern are never read by
                // any command here. Sessions, transactions and write concerns therefore have no
                // effect, unlike on MongoDB.
                switch (name)
                {
                    case "ping":
                    case "endSessions":
                        // Sessions carry no state here: every command stands alone.
                        return new BsonDocument("ok", 1.0);
                    case "insert":
                        return Insert(command, database);
                    case "find":
                        return Find(command, database);
                    case "getMore":
                        return GetMore(command, database);
                    case "killCursors":
                        return KillCursors(command, database);
                    case "update":
                        return Update(command, database);
                    case "delete":
                        return Delete(command, database);
                    default:
                        throw new CommandException(59, "CommandNotFound", "no such command: '" + name + "'");
                }
            }
            catch (CommandException exception)
            {
                return Error(exception.Code, exception.CodeName, exception.Message);
            }
            catch (Exception exception)
            {
                return Error(1, "InternalError", exception.Message);
            }
        }

        public static BsonDocument Error(int code, string codeName, string message)
        {
            return new BsonDocument
            {
                { "ok", 0.0 },
                { "errmsg", message },
                { "code", code },
                { "codeName", codeName }
            };
        }

        /// <summary>
        /// hello and its legacy name isMaster. The legacy form reports "ismaster", the new one
        /// "isWritablePrimary"; helloOk tells a driver that asked that it may use hello from then on.
        /// </summary>
        private static BsonDocument Hello(BsonDocument command, string name, int connectionId)
        {
            BsonDocument reply = new BsonDocument();
            if (command.Contains("helloOk"))
                reply.Add("helloOk", true);
            reply.Add(name == "hello" ? "isWritablePrimary" : "ismaster", true);
            reply.Add("maxBsonObjectSize", MaxBsonObjectSize);
            reply.Add("maxMessageSizeBytes", MaxMessageSizeBytes);
            reply.Add("maxWriteBatchSize", MaxWriteBatchSize);
            reply.Add("localTime", new BsonDateTime(DateTime.UtcNow));
            reply.Add("logicalSessionTimeoutMinutes", 30);
            reply.Add("connectionId", connectionId);
            reply.Add("minWireVersion", 0);
            reply.Add("maxWireVersion", MaxWireVersion);
            reply.Add("readOnly", false);
            reply.Add("ok", 1.0);
            return reply;
        }

        /// <summary>
        /// insert: each document is stored as received, with an ObjectId _id added in front when it
        /// has none (WELTEZO's items carry no id of their own) and an existing _id moved to the front.
        /// A second document with the same _id is a duplicate key write error; an ordered insert
        /// stops there.
        /// </summary>
        private BsonDocument Insert(BsonDocument command, string database)
        {
            string ns = Namespace(command, "insert", database);
            BsonArray documents = RequiredArray(command, "documents");
            bool ordered = command.GetValue("ordered", true).ToBoolean();
            BsonArray writeErrors = new BsonArray();
            int inserted = 0;

            lock (gate)
            {
                List<BsonDocument> collection;
                if (!collections.TryGetValue(ns, out collection))
                {
                    collection = new List<BsonDocument>();
                    collections.Add(ns, collection);
                }

                for (int index = 0; index < documents.Count; index++)
                {
                    if (!documents[index].IsBsonDocument)
                        throw new CommandException(14, "TypeMismatch", "insert documents must be objects");
                    BsonDocument document = WithIdFirst(documents[index].AsBsonDocument);
                    BsonValue id = document["_id"];
                    if (collection.Any(x => Query.Equal(x["_id"], id)))
                    {
                        writeErrors.Add(WriteError(index, 11000, "E11000 duplicate key error collection: " + ns + " index: _id_ dup key: { _id: " + id + " }"));
                        if (ordered)
                            break;
                        continue;
                    }
                    collection.Add(document);
                    inserted++;
                }
            }

            BsonDocument reply = new BsonDocument("n", inserted);
            if (writeErrors.Count > 0)
                reply.Add("writeErrors", writeErrors);
            reply.Add("ok", 1.0);
            return reply;
        }

        private static BsonDocument WithIdFirst(BsonDocument document)
        {
            BsonDocument stored = new BsonDocument();
            BsonValue id;
            if (document.TryGetValue("_id", out id))
            {
                if (id.IsBsonArray)
                    throw new CommandException(2, "BadValue", "can't use an array for _id");
                stored.Add("_id", id);
            }
            else
            {
                stored.Add("_id", ObjectId.GenerateNewId());
            }
            foreach (BsonElement element in document)
            {
                if (element.Name != "_id")
                    stored.Add(element);
            }
            return stored;
        }

        /// <summary>
        /// find with filter, sort, limit, batchSize and singleBatch. The matching documents are copied
        /// when the command runs; what does not fit the first batch stays in a cursor for getMore.
        /// </summary>
        private BsonDocument Find(BsonDocument command, string database)
        {
            string ns = Namespace(command, "find", database);
            RejectOptions(command, "projection", "skip", "collation", "hint", "min", "max", "tailable", "awaitData");
            BsonDocument filter = OptionalDocument(command, "filter");
            BsonDocument sort = OptionalDocument(command, "sort");
            long limit = OptionalCount(command, "limit");
            // Without batchSize the first batch takes every document that fits in a reply.
            // MongoDB's first batch stops at 101 documents by default, so a getMore follows a find
            // here less often.
            long batchSize = command.Contains("batchSize") ? OptionalCount(command, "batchSize") : -1;
            bool singleBatch = command.GetValue("singleBatch", false).ToBoolean();

            List<BsonDocument> found;
            lock (gate)
            {
                List<BsonDocument> collection;
                if (collections.TryGetValue(ns, out collection))
                    found = collection.Where(x => Query.Matches(x, filter)).Select(x => x.DeepClone().AsBsonDocument).ToList();
                else
                    found = new List<BsonDocument>();
            }
            if (sort.ElementCount > 0)
                found = Query.Sort(found, sort);
            if (limit > 0 && found.Count > limit)
                found = found.GetRange(0, (int)limit);

            Cursor cursor = new Cursor { Namespace = ns, Documents = found };
            BsonArray firstBatch = TakeBatch(cursor, batchSize);
            long cursorId = 0;
            if (!singleBatch && cursor.Position < cursor.Documents.Count)
            {
                lock (gate)
                {
                    cursorId = ++lastCursorId;
                    cursors.Add(cursorId, cursor);
                }
            }
            return CursorReply("firstBatch", firstBatch, cursorId, ns);
        }

        private BsonDocument GetMore(BsonDocument command, string database)
        {
            if (!command["getMore"].IsInt64 && !command["getMore"].IsInt32)
                throw new CommandException(14, "TypeMismatch", "getMore cursor id must be a long");
            long cursorId = command["getMore"].ToInt64();
            if (!command.Contains("collection") || !command["collection"].IsString)
                throw new CommandException(14, "TypeMismatch", "getMore collection must be a string");
            string ns = database + "." + command["collection"].AsString;
            long batchSize = command.Contains("batchSize") ? OptionalCount(command, "batchSize") : -1;

            Cursor cursor;
            BsonArray nextBatch;
            lock (gate)
            {
                if (!cursors.TryGetValue(cursorId, out cursor) || cursor.Namespace != ns)
                    throw new CommandException(43, "CursorNotFound", "cursor id " + cursorId + " not found");
                nextBatch = TakeBatch(cursor, batchSize);
                if (cursor.Position >= cursor.Documents.Count)
                {
                    cursors.Remove(cursorId);
                    cursorId = 0;
                }
            }
            return CursorReply("nextBatch", nextBatch, cursorId, ns);
        }

        private BsonDocument KillCursors(BsonDocument command, string database)
        {
            string ns = Namespace(command, "killCursors", database);
            BsonArray killed = new BsonArray();
            BsonArray notFound = new BsonArray();
            lock (gate)
            {
                foreach (BsonValue value in RequiredArray(command, "cursors"))
                {
                    long cursorId = value.ToInt64();
                    Cursor cursor;
                    if (cursors.TryGetValue(cursorId, out cursor) && cursor.Namespace == ns)
                    {
                        cursors.Remove(cursorId);
                        killed.Add(cursorId);
                    }
                    else
                    {
                        notFound.Add(cursorId);
                    }
                }
            }
            return new BsonDocument
            {
                { "cursorsKilled", killed },
                { "cursorsNotFound", notFound },
                { "cursorsAlive", new BsonArray() },
                { "cursorsUnknown", new BsonArray() },
                { "ok", 1.0 }
            };
        }

        /// <summary>
        /// Takes the next documents of a cursor: batchSize of them when it is given (-1 when not),
        /// and never more than a reply can carry. At least one document goes in a batch that may
        /// hold any.
        /// </summary>
        private static BsonArray TakeBatch(Cursor cursor, long batchSize)
        {
            BsonArray batch = new BsonArray();
            long bytes = 0;
            while (cursor.Position < cursor.Documents.Count && (batchSize < 0 || batch.Count < batchSize))
            {
                BsonDocument document = cursor.Documents[cursor.Position];
                int size = document.ToBson().Length;
                if (batch.Count > 0 && bytes + size > MaxBsonObjectSize - BatchOverhead)
                    break;
                batch.Add(document);
                bytes += size;
                cursor.Position++;
            }
            return batch;
        }

        private static BsonDocument CursorReply(string batchName, BsonArray batch, long cursorId, string ns)
        {
            BsonDocument cursor = new BsonDocument
            {
                { batchName, batch },
                { "id", new BsonInt64(cursorId) },
                { "ns", ns }
            };
            return new BsonDocument
            {
                { "cursor", cursor },
                { "ok", 1.0 }
            };
        }

        /// <summary>
        /// update with $set (the one operator WebOrd's UpdateOne sends), one document per statement
        /// or every matching one when multi is set. n counts the matched documents, nModified those
        /// whose content changed. A statement that can't be run is a write error; an ordered update
        /// stops there.
        /// </summary>
        private BsonDocument Update(BsonDocument command, string database)
        {
            string ns = Namespace(command, "update", database);
            BsonArray statements = RequiredArray(command, "updates");
            bool ordered = command.GetValue("ordered", true).ToBoolean();
            BsonArray writeErrors = new BsonArray();
            int matched = 0;
            int modified = 0;

            lock (gate)
            {
                List<BsonDocument> collection;
                if (!collections.TryGetValue(ns, out collection))
                    collection = new List<BsonDocument>();

                for (int index = 0; index < statements.Count; index++)
                {
                    try
                    {
                        BsonDocument statement = StatementDocument(statements[index]);
                        RejectOptions(statement, "collation", "hint", "arrayFilters");
                        // An upsert is refused here, whereas MongoDB inserts a document when
                        // nothing matches.
                        if (statement.GetValue("upsert", false).ToBoolean())
                            throw new CommandException(2, "BadValue", "upsert is not supported by this stand-in");
                        BsonDocument filter = OptionalDocument(statement, "q");
                        BsonDocument set = SetOperand(statement.GetValue("u", BsonNull.Value));
                        bool multi = statement.GetValue("multi", false).ToBoolean();

                        for (int position = 0; position < collection.Count; position++)
                        {
                            if (!Query.Matches(collection[position], filter))
                                continue;
                            BsonDocument updated = ApplySet(collection[position], set);
                            matched++;
                            if (!updated.Equals(collection[position]))
                            {
                                collection[position] = updated;
                                modified++;
                            }
                            if (!multi)
                                break;
                        }
                    }
                    catch (CommandException exception)
                    {
                        writeErrors.Add(WriteError(index, exception.Code, exception.Message));
                        if (ordered)
                            break;
                    }
                }
            }

            BsonDocument reply = new BsonDocument
            {
                { "n", matched },
                { "nModified", modified }
            };
            if (writeErrors.Count > 0)
                reply.Add("writeErrors", writeErrors);
            reply.Add("ok", 1.0);
            return reply;
        }

        /// <summary>
        /// Only $set on top-level fields is accepted. MongoDB also takes other operators such as
        /// $inc and $unset, as well as replacement documents, all of which fail here as write
        /// errors.
        /// </summary>
        private static BsonDocument SetOperand(BsonValue update)
        {
            if (!update.IsBsonDocument)
                throw new CommandException(9, "FailedToParse", "only an update document with $set is supported by this stand-in");
            BsonDocument operators = update.AsBsonDocument;
            if (operators.ElementCount == 0 || operators.Names.Any(x => !x.StartsWith("$", StringComparison.Ordinal)))
                throw new CommandException(9, "FailedToParse", "replacement documents are not supported by this stand-in; use $set");
            foreach (BsonElement element in operators)
            {
                if (element.Name != "$set")
                    throw new CommandException(9, "FailedToParse", "Unknown modifier: " + element.Name + " (this stand-in supports $set)");
                if (!element.Value.IsBsonDocument || element.Value.AsBsonDocument.ElementCount == 0)
                    throw new CommandException(9, "FailedToParse", "Modifiers operate on fields but we found no field for $set");
            }
            return operators["$set"].AsBsonDocument;
        }

        /// <summary>
        /// $set on top-level fields: a field that exists keeps its place and takes the new value, a
        /// new field goes at the end. _id may only be set to the value it has.
        /// </summary>
        private static BsonDocument ApplySet(BsonDocument document, BsonDocument set)
        {
            BsonDocument updated = document.DeepClone().AsBsonDocument;
            foreach (BsonElement element in set)
            {
                Query.CheckFieldName(element.Name);
                if (element.Name == "_id" && !element.Value.Equals(document["_id"]))
                    throw new CommandException(66, "ImmutableField", "Performing an update on the path '_id' would modify the immutable field '_id'");
                updated[element.Name] = element.Value.DeepClone();
            }
            return updated;
        }

        /// <summary>
        /// delete: limit 1 removes the first matching document (DeleteOne), limit 0 every one.
        /// </summary>
        private BsonDocument Delete(BsonDocument command, string database)
        {
            string ns = Namespace(command, "delete", database);
            BsonArray statements = RequiredArray(command, "deletes");
            bool ordered = command.GetValue("ordered", true).ToBoolean();
            BsonArray writeErrors = new BsonArray();
            int deleted = 0;

            lock (gate)
            {
                List<BsonDocument> collection;
                if (!collections.TryGetValue(ns, out collection))
                    collection = new List<BsonDocument>();

                for (int index = 0; index < statements.Count; index++)
                {
                    try
                    {
                        BsonDocument statement = StatementDocument(statements[index]);
                        RejectOptions(statement, "collation", "hint");
                        BsonDocument filter = OptionalDocument(statement, "q");
                        if (!statement.Contains("limit") || !statement["limit"].IsNumeric)
                            throw new CommandException(9, "FailedToParse", "delete statements need a numeric limit");
                        double limit = statement["limit"].ToDouble();
                        if (limit != 0 && limit != 1)
                            throw new CommandException(9, "FailedToParse", "The limit field in delete objects must be 0 or 1. Got " + statement["limit"]);

                        for (int position = 0; position < collection.Count; position++)
                        {
                            if (!Query.Matches(collection[position], filter))
                                continue;
                            collection.RemoveAt(position);
                            position--;
                            deleted++;
                            if (limit == 1)
                                break;
                        }
                    }
                    catch (CommandException exception)
                    {
                        writeErrors.Add(WriteError(index, exception.Code, exception.Message));
                        if (ordered)
                            break;
                    }
                }
            }

            BsonDocument reply = new BsonDocument("n", deleted);
            if (writeErrors.Count > 0)
                reply.Add("writeErrors", writeErrors);
            reply.Add("ok", 1.0);
            return reply;
        }

        private static BsonDocument WriteError(int index, int code, string message)
        {
            return new BsonDocument
            {
                { "index", index },
                { "code", code },
                { "errmsg", message }
            };
        }

        private static string Namespace(BsonDocument command, string commandName, string database)
        {
            BsonValue collection = command[commandName];
            if (!collection.IsString || collection.AsString.Length == 0)
                throw new CommandException(73, "InvalidNamespace", "collection name has invalid type " + collection.BsonType);
            return database + "." + collection.AsString;
        }

        private static BsonArray RequiredArray(BsonDocument command, string name)
        {
            BsonValue value;
            if (!command.TryGetValue(name, out value) || !value.IsBsonArray)
                throw new CommandException(40414, "Location40414", "BSON field '" + name + "' is missing or is not an array");
            return value.AsBsonArray;
        }

        private static BsonDocument StatementDocument(BsonValue statement)
        {
            if (!statement.IsBsonDocument)
                throw new CommandException(14, "TypeMismatch", "write statements must be objects");
            return statement.AsBsonDocument;
        }

        private static BsonDocument OptionalDocument(BsonDocument command, string name)
        {
            BsonValue value;
            if (!command.TryGetValue(name, out value) || value.IsBsonNull)
                return new BsonDocument();
            if (!value.IsBsonDocument)
                throw new CommandException(14, "TypeMismatch", "BSON field '" + name + "' is the wrong type '" + value.BsonType + "', expected type 'object'");
            return value.AsBsonDocument;
        }

        private static long OptionalCount(BsonDocument command, string name)
        {
            BsonValue value;
            if (!command.TryGetValue(name, out value))
                return 0;
            if (!value.IsNumeric)
                throw new CommandException(14, "TypeMismatch", "BSON field '" + name + "' must be a number");
            long count = value.ToInt64();
            if (count < 0)
                throw new CommandException(51024, "Location51024", "BSON field '" + name + "' value must be >= 0, actual value '" + count + "'");
            return count;
        }

        /// <summary>
        /// Options the callers never send and this stand-in does not carry out are refused rather
        /// than ignored, so a change in a caller shows up as an error instead of a wrong answer.
        /// </summary>
        private static void RejectOptions(BsonDocument command, params string[] names)
        {
            foreach (string name in names)
            {
                BsonValue value;
                if (command.TryGetValue(name, out value) && !value.IsBsonNull && !(value.IsBoolean && !value.AsBoolean))
                    throw new CommandException(2, "BadValue", "option '" + name + "' is not supported by this stand-in");
            }
        }
    }

    internal sealed class CommandException : Exception
    {
        public CommandException(int code, string codeName, string message)
            : base(message)
        {
            Code = code;
            CodeName = codeName;
        }

        public int Code { get; private set; }

        public string CodeName { get; private set; }
    }
}
