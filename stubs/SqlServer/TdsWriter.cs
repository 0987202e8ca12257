// Stand-in for SQL Server (a TDS listener handing requests to PostgreSQL), written for this project.
// TdsWriter.cs: builds the server's token stream (MS-TDS 2.2.7) and sends it to the client in packets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Evtenia.Stubs.SqlServer
{
    /// <summary>A growing byte buffer with the little-endian writes of MS-TDS 2.2.5.1.</summary>
    sealed class TdsBuffer
    {
        readonly MemoryStream stream = new MemoryStream();

        public int Length => (int)stream.Length;
        public byte[] ToArray() => stream.ToArray();

        public void Byte(byte v) => stream.WriteByte(v);
        public void UInt16(int v)
        {
            stream.WriteByte((byte)v);
            stream.WriteByte((byte)(v >> 8));
        }
        public void Int32(int v) => Bytes(BitConverter.GetBytes(v));
        public void UInt32(uint v) => Bytes(BitConverter.GetBytes(v));
        public void Int64(long v) => Bytes(BitConverter.GetBytes(v));
        public void UInt64(ulong v) => Bytes(BitConverter.GetBytes(v));
        public void Bytes(byte[] v) => stream.Write(v, 0, v.Length);
        public void Bytes(byte[] v, int offset, int count) => stream.Write(v, offset, count);
        public void Unicode(string s) => Bytes(Encoding.Unicode.GetBytes(s ?? ""));

        /// <summary>B_VARCHAR: character count in a byte, then UCS-2.</summary>
        public void BVarChar(string s)
        {
            s ??= "";
            if (s.Length > 255)
                s = s.Substring(0, 255);
            Byte((byte)s.Length);
            Unicode(s);
        }

        /// <summary>US_VARCHAR: character count in a USHORT, then UCS-2.</summary>
        public void UsVarChar(string s)
        {
            s ??= "";
            if (s.Length > 65535)
                s = s.Substring(0, 65535);
            UInt16(s.Length);
            Unicode(s);
        }

        public void PatchUInt16(int offset, int v)
        {
            long keep = stream.Position;
            stream.Position = offset;
            UInt16(v);
            stream.Position = keep;
        }
    }

    /// <summary>DONE token status bits (MS-TDS 2.2.7.6).</summary>
    static class DoneStatus
    {
        public const int Final = 0x00;
        public const int More = 0x01;
        public const int Error = 0x02;
        public const int InXact = 0x04;
        public const int Count = 0x10;
        public const int Attention = 0x20;
    }

    /// <summary>
    /// The token stream of one response. DONE, DONEPROC and DONEINPROC are held back until the next token, so that
    /// every one but the last carries DONE_MORE and the last one is final.
    /// </summary>
    sealed class TdsResponse
    {
        public const byte TokenDone = 0xFD;
        public const byte TokenDoneProc = 0xFE;
        public const byte TokenDoneInProc = 0xFF;

        /// <summary>CurCmd values of the DONE tokens (the client counts rows affected only for non-SELECT ones).</summary>
        public const int CmdSelect = 0xC1;
        public const int CmdInsert = 0xC3;
        public const int CmdDelete = 0xC4;
        public const int CmdUpdate = 0xC5;

        readonly TdsBuffer buffer = new TdsBuffer();
        (byte token, int status, int curCmd, long count)? pendingDone;

        public bool HasError { get; private set; }

        void FlushPending(bool final)
        {
            if (pendingDone is not { } d)
                return;
            pendingDone = null;
            buffer.Byte(d.token);
            buffer.UInt16(final ? d.status : d.status | DoneStatus.More);
            buffer.UInt16(d.curCmd);
            buffer.Int64(d.count);
        }

        TdsBuffer Token(byte token)
        {
            FlushPending(false);
            buffer.Byte(token);
            return buffer;
        }

        public void Done(byte token, int status, int curCmd = 0, long count = 0)
        {
            FlushPending(false);
            pendingDone = (token, status, curCmd, count);
        }

        /// <summary>The bytes of the response; the last DONE is final (a DONE is added if there is none).</summary>
        public byte[] Finish()
        {
            if (pendingDone == null)
                Done(TokenDone, HasError ? DoneStatus.Error : DoneStatus.Final);
            FlushPending(true);
            return buffer.ToArray();
        }

        /// <summary>ENVCHANGE with B_VARCHAR values: 1 database, 2 language, 4 packet size.</summary>
        public void EnvChange(byte type, string newValue, string oldValue)
        {
            var b = Token(0xE3);
            b.UInt16(1 + 1 + 2 * (newValue ?? "").Length + 1 + 2 * (oldValue ?? "").Length);
            b.Byte(type);
            b.BVarChar(newValue);
            b.BVarChar(oldValue);
        }

        /// <summary>ENVCHANGE with B_VARBYTE values: 7 collation, 8 begin, 9 commit, 10 rollback, 18 reset ack.</summary>
        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            newValue ??= Array.Empty<byte>();
            oldValue ??= Array.Empty<byte>();
            var b = Token(0xE3);
            b.UInt16(1 + 1 + newValue.Length + 1 + oldValue.Length);
            b.Byte(type);
            b.Byte((byte)newValue.Length);
            b.Bytes(newValue);
            b.Byte((byte)oldValue.Length);
            b.Bytes(oldValue);
        }

        public void LoginAck(uint tdsVersion, string progName, byte major, byte minor, ushort build)
        {
            var b = Token(0xAD);
            b.UInt16(1 + 4 + 1 + 2 * progName.Length + 4);
            b.Byte(1); // SQL_TSQL
            b.Byte((byte)(tdsVersion >> 24));
            b.Byte((byte)(tdsVersion >> 16));
            b.Byte((byte)(tdsVersion >> 8));
            b.Byte((byte)tdsVersion);
            b.BVarChar(progName);
            b.Byte(major);
            b.Byte(minor);
            b.Byte((byte)(build >> 8));
            b.Byte((byte)build);
        }

        /// <summary>ERROR (0xAA) or, when info is true, INFO (0xAB).</summary>
        public void Error(int number, byte state, byte severity, string message, string server, string procedure,
            int line, bool info = false)
        {
            message ??= "";
            if (message.Length > 4000)
                message = message.Substring(0, 4000);
            var b = Token(info ? (byte)0xAB : (byte)0xAA);
            b.UInt16(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * Math.Min(255, (server ?? "").Length) + 1
                + 2 * Math.Min(255, (procedure ?? "").Length) + 4);
            b.Int32(number);
            b.Byte(state);
            b.Byte(severity);
            b.UsVarChar(message);
            b.BVarChar(server);
            b.BVarChar(procedure);
            b.Int32(line);
            if (!info && severity > 10)
                HasError = true;
        }

        public void ColMetadata(IReadOnlyList<string> names, IReadOnlyList<TdsTypeInfo> types)
        {
            var b = Token(0x81);
            b.UInt16(names.Count);
            for (int i = 0; i < names.Count; i++)
            {
                b.UInt32(0);     // UserType
                b.UInt16(0x0001 | 0x0008); // nullable, updateability unknown
                types[i].WriteTypeInfo(b);
                b.BVarChar(names[i]);
            }
        }

        public void Row(IReadOnlyList<TdsTypeInfo> types, object[] values)
        {
            var b = Token(0xD1);
            for (int i = 0; i < types.Count; i++)
                types[i].WriteValue(b, values[i]);
        }

        public void ReturnStatus(int status)
        {
            Token(0x79).Int32(status);
        }

        public void ReturnValue(int ordinal, string name, TdsTypeInfo type, object value)
        {
            var b = Token(0xAC);
            b.UInt16(ordinal);
            b.BVarChar(name);
            b.Byte(0x01);    // output parameter
            b.UInt32(0);     // UserType
            b.UInt16(0x0001); // nullable
            type.WriteTypeInfo(b);
            type.WriteValue(b, value);
        }
    }

    /// <summary>Sends a message to the client split into packets of the negotiated size (MS-TDS 2.2.3).</summary>
    sealed class TdsPacketWriter
    {
        readonly Stream stream;
        readonly int spid;
        byte packetId = 1;

        public TdsPacketWriter(Stream stream, int spid)
        {
            this.stream = stream;
            this.spid = spid;
        }

        public int PacketSize { get; set; } = 4096;

        public void Send(byte type, byte[] data)
        {
            int room = PacketSize - 8;
            int offset = 0;
            var packet = new byte[PacketSize];
            do
            {
                int n = Math.Min(room, data.Length - offset);
                bool last = offset + n >= data.Length;
                int length = n + 8;
                packet[0] = type;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(length >> 8);
                packet[3] = (byte)length;
                packet[4] = (byte)(spid >> 8);
                packet[5] = (byte)spid;
                packet[6] = packetId++;
                packet[7] = 0;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                stream.Write(packet, 0, length);
                offset += n;
            } while (offset < data.Length);
            stream.Flush();
        }
    }
}
