// Stand-in for SQL Server (a TDS listener handing requests to PostgreSQL), written for this project.
// TdsReader.cs: reads the client's TDS packets into whole messages and parses their fields (MS-TDS 2.2.3, 2.2.5).
using System;
using System.IO;
using System.Text;

namespace Evtenia.Stubs.SqlServer
{
    /// <summary>TDS packet types (MS-TDS 2.2.3.1.1).</summary>
    static class PacketType
    {
        public const byte SqlBatch = 1;
        public const byte Rpc = 3;
        public const byte TabularResult = 4;
        public const byte Attention = 6;
        public const byte BulkLoad = 7;
        public const byte TransactionManager = 14;
        public const byte Login7 = 16;
        public const byte PreLogin = 18;
    }

    /// <summary>One client message: the payloads of its packets up to the one marked END OF MESSAGE.</summary>
    sealed class TdsMessage
    {
        public byte Type;
        public byte FirstStatus;
        public bool Ignore;
        public byte[] Data;

        /// <summary>RESETCONNECTION (0x08): reset the session, rolling back any transaction.</summary>
        public bool ResetConnection => (FirstStatus & 0x08) != 0;

        /// <summary>RESETCONNECTIONSKIPTRAN (0x10): reset the session but keep the transaction.</summary>
        public bool ResetConnectionSkipTran => (FirstStatus & 0x10) != 0;

        /// <summary>Reads one message; null when the client closed the connection.</summary>
        public static TdsMessage Read(Stream stream)
        {
            var header = new byte[8];
            TdsMessage message = null;
            var body = new MemoryStream();
            while (true)
            {
                if (!ReadExactly(stream, header, 8))
                    return null;
                int length = (header[2] << 8) | header[3];
                if (length < 8)
                    throw new InvalidDataException("TDS packet length " + length + " is too small.");
                var payload = new byte[length - 8];
                if (!ReadExactly(stream, payload, payload.Length))
                    return null;
                if (message == null)
                    message = new TdsMessage { Type = header[0], FirstStatus = header[1] };
                body.Write(payload, 0, payload.Length);
                if ((header[1] & 0x02) != 0)
                    message.Ignore = true;
                if ((header[1] & 0x01) != 0)
                    break;
            }
            message.Data = body.ToArray();
            return message;
        }

        static bool ReadExactly(Stream stream, byte[] buffer, int count)
        {
            int done = 0;
            while (done < count)
            {
                int n = stream.Read(buffer, done, count - done);
                if (n <= 0)
                    return false;
                done += n;
            }
            return true;
        }
    }

    /// <summary>A read position in a message payload; all integers little-endian (MS-TDS 2.2.5.1).</summary>
    sealed class TdsCursor
    {
        readonly byte[] data;
        int position;

        public TdsCursor(byte[] data, int position = 0)
        {
            this.data = data;
            this.position = position;
        }

        public int Position => position;
        public int Remaining => data.Length - position;
        public byte[] Data => data;

        void Need(int count)
        {
            if (count < 0 || position + count > data.Length)
                throw new InvalidDataException("TDS message ends early (need " + count + " bytes at offset " + position + ").");
        }

        public byte Peek()
        {
            Need(1);
            return data[position];
        }

        public void Skip(int count)
        {
            Need(count);
            position += count;
        }

        public byte Byte()
        {
            Need(1);
            return data[position++];
        }

        public ushort UInt16()
        {
            Need(2);
            ushort v = (ushort)(data[position] | (data[position + 1] << 8));
            position += 2;
            return v;
        }

        public int Int32()
        {
            Need(4);
            int v = BitConverter.ToInt32(data, position);
            position += 4;
            return v;
        }

        public uint UInt32() => unchecked((uint)Int32());

        public long Int64()
        {
            Need(8);
            long v = BitConverter.ToInt64(data, position);
            position += 8;
            return v;
        }

        public ulong UInt64() => unchecked((ulong)Int64());

        public byte[] Bytes(int count)
        {
            Need(count);
            var result = new byte[count];
            Buffer.BlockCopy(data, position, result, 0, count);
            position += count;
            return result;
        }

        /// <summary>UCS-2 text of the given number of characters.</summary>
        public string Unicode(int chars)
        {
            Need(chars * 2);
            string s = Encoding.Unicode.GetString(data, position, chars * 2);
            position += chars * 2;
            return s;
        }

        /// <summary>B_VARCHAR: a byte holding the number of characters, then UCS-2.</summary>
        public string BVarChar() => Unicode(Byte());

        /// <summary>US_VARCHAR: a USHORT holding the number of characters, then UCS-2.</summary>
        public string UsVarChar() => Unicode(UInt16());

        /// <summary>B_VARBYTE holding UCS-2 text: a byte holding the number of bytes.</summary>
        public string BVarByteUnicode()
        {
            int bytes = Byte();
            string s = Unicode(bytes / 2);
            if (bytes % 2 != 0)
                Skip(1);
            return s;
        }

        /// <summary>Skips ALL_HEADERS (MS-TDS 2.2.5.3), present in requests of TDS 7.2 and later.</summary>
        public void SkipAllHeaders()
        {
            if (Remaining < 4)
                return;
            int total = BitConverter.ToInt32(data, position);
            if (total < 4 || total > Remaining)
                throw new InvalidDataException("Bad ALL_HEADERS length " + total + ".");
            position += total;
        }
    }
}
