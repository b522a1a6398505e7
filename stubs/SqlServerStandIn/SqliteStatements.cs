// Stands in for the SQL Server plant databases (PMOne) and the order staging database (Odoo): runs the
// statements SqlClient sends on a SQLite database file and writes their results as TDS result sets, with
// each column reported as the SQL Server type its declared SQLite type names.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Numerics;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Runs statements on the SQLite file, one at a time, each on a connection of its own so that
    /// nothing holds the file between statements.
    /// </summary>
    internal class SqliteStatements
    {
        private readonly string connectionString;
        private readonly object gate = new object();

        public SqliteStatements(string databasePath)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = databasePath;
            builder.Pooling = false;
            connectionString = builder.ToString();
        }

        /// <summary>
        /// Runs the statements as written, with the parameters bound by name, and writes each result
        /// set (COLMETADATA, ROWs, then doneToken with the row count). Returns the number of rows
        /// the statements changed, or -1 when none changes rows. A failure throws; the result sets
        /// already written stay and the caller adds the error.
        /// </summary>
        public int Run(string sql, IList<KeyValuePair<string, object>> parameters, TokenWriter tokens, byte doneToken)
        {
            lock (gate)
            {
                using (SqliteConnection connection = new SqliteConnection(connectionString))
                {
                    connection.Open();
                    using (SqliteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        foreach (KeyValuePair<string, object> parameter in parameters)
                            command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);

                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount == 0)
                                    continue;

                                ResultColumn[] columns = new ResultColumn[reader.FieldCount];
                                DataTable schema = reader.GetSchemaTable();
                                for (int i = 0; i < columns.Length; i++)
                                    columns[i] = ResultColumn.Describe(reader.GetName(i), DeclaredType(connection, reader, schema, i));

                                tokens.Byte(TokenWriter.ColMetadataToken);
                                tokens.UShort(columns.Length);
                                foreach (ResultColumn column in columns)
                                    column.WriteMetadata(tokens);

                                long rowCount = 0;
                                while (reader.Read())
                                {
                                    // A row is built apart first, so a value that fails to convert
                                    // leaves no half-written row in the answer.
                                    TokenWriter row = new TokenWriter();
                                    row.Byte(TokenWriter.RowToken);
                                    for (int i = 0; i < columns.Length; i++)
                                        columns[i].WriteValue(row, reader, i);
                                    tokens.Bytes(row.ToArray());
                                    rowCount++;
                                }
                                tokens.Done(doneToken, TokenWriter.DoneMore | TokenWriter.DoneCount, TokenWriter.SelectCommand, rowCount);
                            }
                            while (reader.NextResult());

                            return reader.RecordsAffected;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The type a result column was declared with, in full (DECIMAL(18,4), VARCHAR(50)): looked up
        /// in the table it comes from, since the reader gives the type without its arguments. A
        /// column computed in the statement has the reader's type of its value.
        /// </summary>
        private static string DeclaredType(SqliteConnection connection, SqliteDataReader reader, DataTable schema, int ordinal)
        {
            DataRow column = schema.Rows[ordinal];
            string database = column["BaseCatalogName"] as string;
            string table = column["BaseTableName"] as string;
            string name = column["BaseColumnName"] as string;
            if (!string.IsNullOrEmpty(database) && !string.IsNullOrEmpty(table) && !string.IsNullOrEmpty(name))
            {
                using (SqliteCommand lookup = connection.CreateCommand())
                {
                    lookup.CommandText = "SELECT type FROM pragma_table_info($table, $database) WHERE name = $name COLLATE NOCASE";
                    lookup.Parameters.AddWithValue("$table", table);
                    lookup.Parameters.AddWithValue("$database", database);
                    lookup.Parameters.AddWithValue("$name", name);
                    string declared = lookup.ExecuteScalar() as string;
                    if (!string.IsNullOrEmpty(declared))
                        return declared;
                }
            }
            return reader.GetDataTypeName(ordinal);
        }
    }

    /// <summary>
    /// One result column: the SQL Server type reported for its declared SQLite type, and how its
    /// values are written. INT/INTEGER give int, BIGINT bigint, SMALLINT smallint, TINYINT tinyint,
    /// BIT/BOOLEAN bit, DECIMAL(p,s)/NUMERIC(p,s) decimal(p,s), DATE/DATETIME/... datetime,
    /// REAL/FLOAT/DOUBLE float, CHAR(n)/VARCHAR(n)/NVARCHAR(n) up to 4000 nvarchar(n), and any other
    /// type (TEXT, VARCHAR(MAX), none) nvarchar(max).
    /// </summary>
    internal class ResultColumn
    {
        private enum Kind
        {
            Integer,
            Bit,
            Decimal,
            Float,
            DateTime,
            Text
        }

        private const byte IntNType = 0x26;
        private const byte BitNType = 0x68;
        private const byte DecimalNType = 0x6A;
        private const byte FloatNType = 0x6D;
        private const byte DateTimeNType = 0x6F;
        private const byte NVarCharType = 0xE7;

        private static readonly DateTime DateTimeBase = new DateTime(1900, 1, 1);

        private readonly string name;
        private Kind kind;
        private int size;
        private byte precision;
        private byte scale;

        private ResultColumn(string name)
        {
            this.name = name;
        }

        public static ResultColumn Describe(string name, string declaredType)
        {
            ResultColumn column = new ResultColumn(name);
            string declared = (declaredType ?? "").Trim().ToUpperInvariant();
            int[] arguments = TypeArguments(declared);

            if (declared.Contains("INT"))
            {
                column.kind = Kind.Integer;
                if (declared.Contains("BIGINT"))
                    column.size = 8;
                else if (declared.Contains("SMALLINT"))
                    column.size = 2;
                else if (declared.Contains("TINYINT"))
                    column.size = 1;
                else
                    column.size = 4;
            }
            else if (declared.StartsWith("BIT") || declared.StartsWith("BOOL"))
            {
                column.kind = Kind.Bit;
                column.size = 1;
            }
            else if (declared.StartsWith("DEC") || declared.StartsWith("NUMERIC"))
            {
                column.kind = Kind.Decimal;
                column.precision = (byte)(arguments.Length > 0 && arguments[0] >= 1 && arguments[0] <= 38 ? arguments[0] : 18);
                column.scale = (byte)(arguments.Length > 1 && arguments[1] >= 0 && arguments[1] <= column.precision ? arguments[1] : 0);
                column.size = column.precision <= 9 ? 5 : column.precision <= 19 ? 9 : column.precision <= 28 ? 13 : 17;
            }
            else if (declared.Contains("DATE") || declared.Contains("TIME"))
            {
                column.kind = Kind.DateTime;
                column.size = 8;
            }
            else if (declared.StartsWith("REAL") || declared.StartsWith("FLOA") || declared.StartsWith("DOUB"))
            {
                column.kind = Kind.Float;
                column.size = 8;
            }
            else
            {
                column.kind = Kind.Text;
                // 0 stands for nvarchar(max).
                column.size = arguments.Length > 0 && arguments[0] >= 1 && arguments[0] <= 4000 ? arguments[0] : 0;
            }
            return column;
        }

        /// <summary>
        /// The numbers in parentheses of a declared type, e.g. 18 and 2 in DECIMAL(18,2).
        /// </summary>
        private static int[] TypeArguments(string declared)
        {
            int open = declared.IndexOf('(');
            int close = declared.IndexOf(')');
            if (open < 0 || close < open)
                return new int[0];

            string[] parts = declared.Substring(open + 1, close - open - 1).Split(',');
            List<int> numbers = new List<int>();
            foreach (string part in parts)
            {
                int number;
                if (!int.TryParse(part.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out number))
                    return new int[0];
                numbers.Add(number);
            }
            return numbers.ToArray();
        }

        /// <summary>
        /// COLMETADATA column data: user type, flags (nullable), TYPE_INFO and the column name.
        /// </summary>
        public void WriteMetadata(TokenWriter tokens)
        {
            tokens.Int(0);
            tokens.UShort(0x0001);
            switch (kind)
            {
                case Kind.Integer:
                    tokens.Byte(IntNType);
                    tokens.Byte((byte)size);
                    break;
                case Kind.Bit:
                    tokens.Byte(BitNType);
                    tokens.Byte(1);
                    break;
                case Kind.Decimal:
                    tokens.Byte(DecimalNType);
                    tokens.Byte((byte)size);
                    tokens.Byte(precision);
                    tokens.Byte(scale);
                    break;
                case Kind.Float:
                    tokens.Byte(FloatNType);
                    tokens.Byte(8);
                    break;
                case Kind.DateTime:
                    tokens.Byte(DateTimeNType);
                    tokens.Byte(8);
                    break;
                default:
                    tokens.Byte(NVarCharType);
                    tokens.UShort(size == 0 ? 0xFFFF : size * 2);
                    tokens.Bytes(TokenWriter.Collation);
                    break;
            }
            tokens.BVarChar(name);
        }

        /// <summary>
        /// The column's value in the current row, converted by the reader as the column's type asks.
        /// </summary>
        public void WriteValue(TokenWriter row, SqliteDataReader reader, int ordinal)
        {
            bool isNull = reader.IsDBNull(ordinal);
            switch (kind)
            {
                case Kind.Integer:
                    if (isNull)
                    {
                        row.Byte(0);
                        break;
                    }
                    row.Byte((byte)size);
                    if (size == 1)
                        row.Byte(reader.GetByte(ordinal));
                    else if (size == 2)
                        row.UShort(reader.GetInt16(ordinal));
                    else if (size == 4)
                        row.Int(reader.GetInt32(ordinal));
                    else
                        row.Long(reader.GetInt64(ordinal));
                    break;
                case Kind.Bit:
                    if (isNull)
                    {
                        row.Byte(0);
                        break;
                    }
                    row.Byte(1);
                    row.Byte((byte)(reader.GetBoolean(ordinal) ? 1 : 0));
                    break;
                case Kind.Decimal:
                    if (isNull)
                    {
                        row.Byte(0);
                        break;
                    }
                    WriteDecimal(row, reader.GetDecimal(ordinal));
                    break;
                case Kind.Float:
                    if (isNull)
                    {
                        row.Byte(0);
                        break;
                    }
                    row.Byte(8);
                    row.Long(BitConverter.DoubleToInt64Bits(reader.GetDouble(ordinal)));
                    break;
                case Kind.DateTime:
                    if (isNull)
                    {
                        row.Byte(0);
                        break;
                    }
                    WriteDateTime(row, reader.GetDateTime(ordinal));
                    break;
                default:
                    WriteText(row, isNull ? null : reader.GetString(ordinal));
                    break;
            }
        }

        /// <summary>
        /// A decimal as length, sign (1 positive) and the value times 10^scale, little-endian.
        /// </summary>
        private void WriteDecimal(TokenWriter row, decimal value)
        {
            decimal rounded = Math.Round(value, scale, MidpointRounding.AwayFromZero);
            int[] bits = decimal.GetBits(rounded);
            int valueScale = (bits[3] >> 16) & 0xFF;
            BigInteger magnitude = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
            magnitude *= BigInteger.Pow(10, scale - valueScale);

            byte[] magnitudeBytes = magnitude.ToByteArray(true, false);
            if (magnitudeBytes.Length > size - 1 || magnitude >= BigInteger.Pow(10, precision))
                throw new OverflowException("The value " + value.ToString(CultureInfo.InvariantCulture) + " of column " + name + " does not fit decimal(" + precision + "," + scale + ").");

            row.Byte((byte)size);
            row.Byte((byte)(rounded < 0 ? 0 : 1));
            byte[] padded = new byte[size - 1];
            Array.Copy(magnitudeBytes, padded, magnitudeBytes.Length);
            row.Bytes(padded);
        }

        /// <summary>
        /// A datetime as days since 1900-01-01 and the time of day in 1/300 seconds.
        /// </summary>
        private static void WriteDateTime(TokenWriter row, DateTime value)
        {
            int days = (value.Date - DateTimeBase).Days;
            long ticks = (value.TimeOfDay.Ticks * 3 + 50000) / 100000;
            if (ticks >= 300L * 86400)
            {
                days++;
                ticks -= 300L * 86400;
            }
            row.Byte(8);
            row.Int(days);
            row.Int((int)ticks);
        }

        private void WriteText(TokenWriter row, string value)
        {
            if (size != 0)
            {
                if (value == null)
                {
                    row.UShort(0xFFFF);
                    return;
                }
                if (value.Length > 4000)
                    throw new InvalidOperationException("Column " + name + " holds " + value.Length + " characters, more than the nvarchar(" + size + ") its declared type gives.");
                row.UShort(value.Length * 2);
                row.Bytes(Encoding.Unicode.GetBytes(value));
                return;
            }

            // nvarchar(max) goes as PLP: the total length, one chunk, and a zero-length terminator.
            if (value == null)
            {
                row.Long(-1);
                return;
            }
            byte[] bytes = Encoding.Unicode.GetBytes(value);
            row.Long(bytes.Length);
            if (bytes.Length > 0)
            {
                row.Int(bytes.Length);
                row.Bytes(bytes);
            }
            row.Int(0);
        }
    }
}
