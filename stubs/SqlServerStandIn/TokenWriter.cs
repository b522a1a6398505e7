// Stands in for the SQL Server plant databases (PMOne) and the order staging database (Odoo): the
// TDS tokens of the server's answers (login, results, row counts, errors), written as MS-TDS lays them out.
using System;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Builds the token stream of one answer; the session sends it in packets afterwards.
    /// </summary>
    internal class TokenWriter
    {
        public const byte ColMetadataToken = 0x81;
        public const byte RowToken = 0xD1;
        public const byte DoneToken = 0xFD;
        public const byte DoneProcToken = 0xFE;
        public const byte DoneInProcToken = 0xFF;

        public const ushort DoneFinal = 0x00;
        public const ushort DoneMore = 0x01;
        public const ushort DoneError = 0x02;
        public const ushort DoneCount = 0x10;
        public const ushort DoneAttention = 0x20;

        public const ushort SelectCommand = 0xC1;

        /// <summary>
        /// SQL_Latin1_General_CP1_CI_AS (LCID 0x0409, case/width/kana insensitive, sort id 52):
        /// code page 1252, in which SqlClient then encodes varchar parameters.
        /// </summary>
        public static readonly byte[] Collation = new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly MemoryStream buffer = new MemoryStream();

        public byte[] ToArray()
        {
            return buffer.ToArray();
        }

        public void Byte(byte value)
        {
            buffer.WriteByte(value);
        }

        public void Bytes(byte[] value)
        {
            buffer.Write(value, 0, value.Length);
        }

        public void UShort(int value)
        {
            buffer.WriteByte((byte)value);
            buffer.WriteByte((byte)(value >> 8));
        }

        public void Int(int value)
        {
            UShort(value & 0xFFFF);
            UShort((value >> 16) & 0xFFFF);
        }

        public void Long(long value)
        {
            Int((int)value);
            Int((int)(value >> 32));
        }

        /// <summary>
        /// A B_VARCHAR: a length in characters in one byte, then UTF-16.
        /// </summary>
        public void BVarChar(string value)
        {
            if (value.Length > 255)
                value = value.Substring(0, 255);
            Byte((byte)value.Length);
            Bytes(Encoding.Unicode.GetBytes(value));
        }

        /// <summary>
        /// A US_VARCHAR: a length in characters in two bytes, then UTF-16.
        /// </summary>
        public void USVarChar(string value)
        {
            if (value.Length > 65535)
                value = value.Substring(0, 65535);
            UShort(value.Length);
            Bytes(Encoding.Unicode.GetBytes(value));
        }

        private void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3);
            UShort(1 + newValue.Length + oldValue.Length);
            Byte(type);
            Bytes(newValue);
            Bytes(oldValue);
        }

        private static byte[] BVarCharBytes(string value)
        {
            TokenWriter writer = new TokenWriter();
            writer.BVarChar(value);
            return writer.ToArray();
        }

        public void DatabaseChange(string database)
        {
            EnvChange(1, BVarCharBytes(database), BVarCharBytes("master"));
        }

        public void LanguageChange(string language)
        {
            EnvChange(2, BVarCharBytes(language), BVarCharBytes(""));
        }

        public void PacketSizeChange(int packetSize, int oldPacketSize)
        {
            EnvChange(4, BVarCharBytes(packetSize.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                BVarCharBytes(oldPacketSize.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        public void CollationChange()
        {
            byte[] newValue = new byte[1 + Collation.Length];
            newValue[0] = (byte)Collation.Length;
            Array.Copy(Collation, 0, newValue, 1, Collation.Length);
            EnvChange(7, newValue, new byte[] { 0 });
        }

        /// <summary>
        /// LOGINACK with the TDS version the client asked for; the version goes out most significant
        /// byte first (7.4 is 74 00 00 04).
        /// </summary>
        public void LoginAck(uint tdsVersion, string serverName)
        {
            byte[] name = BVarCharBytes(serverName);
            Byte(0xAD);
            UShort(1 + 4 + name.Length + 4);
            Byte(1);
            Byte((byte)(tdsVersion >> 24));
            Byte((byte)(tdsVersion >> 16));
            Byte((byte)(tdsVersion >> 8));
            Byte((byte)tdsVersion);
            Bytes(name);
            Byte(16);
            Byte(0);
            Byte(0x03);
            Byte(0xE8);
        }

        public void Done(byte token, ushort status, ushort command, long rowCount)
        {
            Byte(token);
            UShort(status);
            UShort(command);
            Long(rowCount);
        }

        public void ReturnStatus(int value)
        {
            Byte(0x79);
            Int(value);
        }

        /// <summary>
        /// An ERROR token of severity 16, which SqlClient raises as a SqlException.
        /// </summary>
        public void Error(int number, string message, string serverName)
        {
            TokenWriter body = new TokenWriter();
            body.Int(number);
            body.Byte(1);
            body.Byte(16);
            body.USVarChar(message);
            body.BVarChar(serverName);
            body.BVarChar("");
            body.Int(1);
            byte[] bytes = body.ToArray();

            Byte(0xAA);
            UShort(bytes.Length);
            Bytes(bytes);
        }
    }
}
