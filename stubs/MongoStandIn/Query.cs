// Stands in for the MongoDB server that WebOrd, Output and WELTEZO reach through MongoDB.Driver: the
// query language the callers' filters and sorts use, on top-level fields: equality (a null value also
// matching a missing field), $eq, $gte, $and, $or, and sorts ascending or descending, all with
// MongoDB's comparison order across BSON types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MongoDB.Bson;

namespace MongoStandIn
{
    internal static class Query
    {
        /// <summary>
        /// True when the document satisfies every element of the filter. An element is a top-level
        /// operator ($and, $or), a field with an operator document ({ f: { $gte: v } }) or a field
        /// with a value to equal ({ f: v }). Any other operator is refused as the server refuses an
        /// unknown one.
        /// </summary>
        public static bool Matches(BsonDocument document, BsonDocument filter)
        {
            foreach (BsonElement element in filter)
            {
                if (element.Name.StartsWith("$", StringComparison.Ordinal))
                {
                    if (!MatchesLogical(document, element))
                        return false;
                    continue;
                }

                BsonValue actual = FieldValue(document, element.Name);
                if (IsOperatorDocument(element.Value))
                {
                    foreach (BsonElement condition in element.Value.AsBsonDocument)
                    {
                        if (!MatchesCondition(actual, condition))
                            return false;
                    }
                }
                else if (!Equal(actual, element.Value))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool MatchesLogical(BsonDocument document, BsonElement element)
        {
            if (element.Name != "$and" && element.Name != "$or")
                throw new CommandException(2, "BadValue", "unknown top level operator: " + element.Name + " (this stand-in supports $and and $or)");
            if (!element.Value.IsBsonArray || element.Value.AsBsonArray.Count == 0 || element.Value.AsBsonArray.Any(x => !x.IsBsonDocument))
                throw new CommandException(2, "BadValue", element.Name + " must be a nonempty array of objects");

            IEnumerable<BsonDocument> clauses = element.Value.AsBsonArray.Select(x => x.AsBsonDocument);
            if (element.Name == "$and")
                return clauses.All(x => Matches(document, x));
            return clauses.Any(x => Matches(document, x));
        }

        private static bool MatchesCondition(BsonValue actual, BsonElement condition)
        {
            switch (condition.Name)
            {
                case "$eq":
                    return Equal(actual, condition.Value);
                case "$gte":
                    return GreaterOrEqual(actual, condition.Value);
                default:
                    throw new CommandException(2, "BadValue", "unknown operator: " + condition.Name + " (this stand-in supports $eq and $gte)");
            }
        }

        private static bool IsOperatorDocument(BsonValue value)
        {
            return value.IsBsonDocument
                && value.AsBsonDocument.ElementCount > 0
                && value.AsBsonDocument.GetElement(0).Name.StartsWith("$", StringComparison.Ordinal);
        }

        /// <summary>
        /// The value of a top-level field, or null when the document has no such field.
        /// </summary>
        private static BsonValue FieldValue(BsonDocument document, string name)
        {
            CheckFieldName(name);
            BsonValue value;
            return document.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// The callers name top-level fields only; a dotted path is refused rather than read wrongly.
        /// </summary>
        public static void CheckFieldName(string name)
        {
            if (name.Length == 0 || name.Contains('.') || name.StartsWith("$", StringComparison.Ordinal))
                throw new CommandException(2, "BadValue", "field path '" + name + "' is not supported by this stand-in (top-level fields only)");
        }

        /// <summary>
        /// Equality as a query means it: null (or a missing field, passed as null) equals null; other
        /// values are equal when they are of one comparison class and compare equal, so 1 equals 1.0.
        /// </summary>
        public static bool Equal(BsonValue actual, BsonValue expected)
        {
            if (expected.IsBsonNull)
                return actual == null || actual.IsBsonNull || actual.IsBsonUndefined;
            if (actual == null)
                return false;
            return TypeOrder(actual) == TypeOrder(expected) && Compare(actual, expected) == 0;
        }

        /// <summary>
        /// $gte compares within one comparison class only: a date bound matches dates, never a null
        /// or missing field.
        /// </summary>
        private static bool GreaterOrEqual(BsonValue actual, BsonValue bound)
        {
            if (bound.IsBsonNull)
                return Equal(actual, bound);
            if (actual == null)
                return false;
            return TypeOrder(actual) == TypeOrder(bound) && Compare(actual, bound) >= 0;
        }

        /// <summary>
        /// Sorts by the sort document's fields in order, 1 ascending and -1 descending, a missing field
        /// sorting as null. Documents that compare equal keep their stored order.
        /// </summary>
        public static List<BsonDocument> Sort(List<BsonDocument> documents, BsonDocument sort)
        {
            List<KeyValuePair<string, int>> keys = new List<KeyValuePair<string, int>>();
            foreach (BsonElement element in sort)
            {
                CheckFieldName(element.Name);
                double direction = element.Value.IsNumeric ? element.Value.ToDouble() : 0;
                if (direction != 1 && direction != -1)
                    throw new CommandException(15974, "Location15974", "sort order for '" + element.Name + "' must be 1 or -1 in this stand-in");
                keys.Add(new KeyValuePair<string, int>(element.Name, (int)direction));
            }

            return documents.OrderBy(x => x, Comparer<BsonDocument>.Create((left, right) =>
            {
                foreach (KeyValuePair<string, int> key in keys)
                {
                    int result = Compare(FieldValue(left, key.Key) ?? BsonNull.Value, FieldValue(right, key.Key) ?? BsonNull.Value);
                    if (result != 0)
                        return result * key.Value;
                }
                return 0;
            })).ToList();
        }

        /// <summary>
        /// MongoDB's order of comparison classes: MinKey, null, numbers, strings, objects, arrays,
        /// binary data, ObjectId, booleans, dates, timestamps, regular expressions, MaxKey.
        /// </summary>
        private static int TypeOrder(BsonValue value)
        {
            switch (value.BsonType)
            {
                case BsonType.MinKey:
                    return 1;
                case BsonType.Null:
                case BsonType.Undefined:
                    return 2;
                case BsonType.Int32:
                case BsonType.Int64:
                case BsonType.Double:
                case BsonType.Decimal128:
                    return 3;
                case BsonType.String:
                case BsonType.Symbol:
                    return 4;
                case BsonType.Document:
                    return 5;
                case BsonType.Array:
                    return 6;
                case BsonType.Binary:
                    return 7;
                case BsonType.ObjectId:
                    return 8;
                case BsonType.Boolean:
                    return 9;
                case BsonType.DateTime:
                    return 10;
                case BsonType.Timestamp:
                    return 11;
                case BsonType.RegularExpression:
                    return 12;
                case BsonType.MaxKey:
                    return 14;
                default:
                    return 13;
            }
        }

        public static int Compare(BsonValue left, BsonValue right)
        {
            int order = TypeOrder(left).CompareTo(TypeOrder(right));
            if (order != 0)
                return order;

            switch (TypeOrder(left))
            {
                case 3:
                    return CompareNumbers(left, right);
                case 4:
                    return CompareUtf8(StringOf(left), StringOf(right));
                case 5:
                    return CompareDocuments(left.AsBsonDocument, right.AsBsonDocument);
                case 6:
                    return CompareArrays(left.AsBsonArray, right.AsBsonArray);
                case 7:
                    return CompareBinary(left.AsBsonBinaryData, right.AsBsonBinaryData);
                case 8:
                    return left.AsObjectId.CompareTo(right.AsObjectId);
                case 9:
                    return left.AsBoolean.CompareTo(right.AsBoolean);
                case 10:
                    return left.AsBsonDateTime.MillisecondsSinceEpoch.CompareTo(right.AsBsonDateTime.MillisecondsSinceEpoch);
                case 11:
                    return ((ulong)left.AsBsonTimestamp.Value).CompareTo((ulong)right.AsBsonTimestamp.Value);
                case 1:
                case 2:
                case 14:
                    return 0;
                default:
                    return string.CompareOrdinal(left.ToString(), right.ToString());
            }
        }

        private static int CompareNumbers(BsonValue left, BsonValue right)
        {
            if ((left.IsInt32 || left.IsInt64) && (right.IsInt32 || right.IsInt64))
                return left.ToInt64().CompareTo(right.ToInt64());
            if (left.IsDecimal128 || right.IsDecimal128)
            {
                try
                {
                    return left.ToDecimal().CompareTo(right.ToDecimal());
                }
                catch (OverflowException)
                {
                }
            }
            // double.CompareTo puts NaN below every number and equal to itself, as the server does.
            return left.ToDouble().CompareTo(right.ToDouble());
        }

        private static string StringOf(BsonValue value)
        {
            return value.IsBsonSymbol ? value.AsBsonSymbol.Name : value.AsString;
        }

        private static int CompareUtf8(string left, string right)
        {
            byte[] leftBytes = Encoding.UTF8.GetBytes(left);
            byte[] rightBytes = Encoding.UTF8.GetBytes(right);
            return leftBytes.AsSpan().SequenceCompareTo(rightBytes);
        }

        private static int CompareDocuments(BsonDocument left, BsonDocument right)
        {
            int count = Math.Min(left.ElementCount, right.ElementCount);
            for (int index = 0; index < count; index++)
            {
                BsonElement leftElement = left.GetElement(index);
                BsonElement rightElement = right.GetElement(index);
                int result = TypeOrder(leftElement.Value).CompareTo(TypeOrder(rightElement.Value));
                if (result == 0)
                    result = CompareUtf8(leftElement.Name, rightElement.Name);
                if (result == 0)
                    result = Compare(leftElement.Value, rightElement.Value);
                if (result != 0)
                    return result;
            }
            return left.ElementCount.CompareTo(right.ElementCount);
        }

        private static int CompareArrays(BsonArray left, BsonArray right)
        {
            int count = Math.Min(left.Count, right.Count);
            for (int index = 0; index < count; index++)
            {
                int result = Compare(left[index], right[index]);
                if (result != 0)
                    return result;
            }
            return left.Count.CompareTo(right.Count);
        }

        private static int CompareBinary(BsonBinaryData left, BsonBinaryData right)
        {
            int result = left.Bytes.Length.CompareTo(right.Bytes.Length);
            if (result == 0)
                result = ((byte)left.SubType).CompareTo((byte)right.SubType);
            if (result == 0)
                result = left.Bytes.AsSpan().SequenceCompareTo(right.Bytes);
            return result;
        }
    }
}
