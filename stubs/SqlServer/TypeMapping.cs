// Stand-in for SQL Server (a TDS listener handing requests to PostgreSQL), written for this project.
// TypeMapping.cs: TDS data types (MS-TDS 2.2.5.4, 2.2.5.5) both ways: client parameter values to the values and
// NpgsqlDbType handed to PostgreSQL, and PostgreSQL column values to TDS columns, rows and output parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using NpgsqlTypes;

namespace Evtenia.Stubs.SqlServer
{
    /// <summary>TDS type codes.</summary>
    static class TdsType
    {
        public const byte NULLTYPE = 0x1F;
        public const byte INT1 = 0x30;
        public const byte BIT = 0x32;
        public const byte INT2 = 0x34;
        public const byte INT4 = 0x38;
        public const byte DATETIM4 = 0x3A;
        public const byte FLT4 = 0x3B;
        public const byte MONEY = 0x3C;
        public const byte DATETIME = 0x3D;
        public const byte FLT8 = 0x3E;
        public const byte MONEY4 = 0x7A;
        public const byte INT8 = 0x7F;
        public const byte GUIDN = 0x24;
        public const byte INTN = 0x26;
        public const byte DECIMAL = 0x37;
        public const byte NUMERIC = 0x3F;
        public const byte BITN = 0x68;
        public const byte DECIMALN = 0x6A;
        public const byte NUMERICN = 0x6C;
        public const byte FLTN = 0x6D;
        public const byte MONEYN = 0x6E;
        public const byte DATETIMN = 0x6F;
        public const byte DATEN = 0x28;
        public const byte TIMEN = 0x29;
        public const byte DATETIME2N = 0x2A;
        public const byte DATETIMEOFFSETN = 0x2B;
        public const byte BIGVARBIN = 0xA5;
        public const byte BIGVARCHR = 0xA7;
        public const byte BIGBINARY = 0xAD;
        public const byte BIGCHAR = 0xAF;
        public const byte NVARCHAR = 0xE7;
        public const byte NCHAR = 0xEF;
        public const byte XML = 0xF1;
        public const byte TEXT = 0x23;
        public const byte IMAGE = 0x22;
        public const byte NTEXT = 0x63;
    }

    /// <summary>How a value's length is written.</summary>
    enum LengthKind { Fixed, Byte, UShort, Long, Plp }

    /// <summary>A TYPE_INFO: the type code and its length, precision, scale and collation.</summary>
    sealed class TdsTypeInfo
    {
        /// <summary>LCID 1033, case-insensitive, sort id 52: SQL_Latin1_General_CP1_CI_AS.</summary>
        public static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        static readonly DateTime SqlBaseDate = new DateTime(1900, 1, 1);
        static readonly DateTime SqlMinDate = new DateTime(1753, 1, 1);
        static readonly DateTime SqlMaxDate = new DateTime(9999, 12, 31, 23, 59, 59, 997);
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public byte Type;
        public LengthKind Kind;
        public int MaxLength;
        public byte Precision;
        public byte Scale;
        public byte[] Collation;

        static TdsTypeInfo Make(byte type, LengthKind kind, int maxLength, byte precision = 0, byte scale = 0,
            byte[] collation = null)
            => new TdsTypeInfo
            {
                Type = type, Kind = kind, MaxLength = maxLength, Precision = precision, Scale = scale,
                Collation = collation
            };

        public static TdsTypeInfo IntN(int size) => Make(TdsType.INTN, LengthKind.Byte, size);
        public static TdsTypeInfo BitN() => Make(TdsType.BITN, LengthKind.Byte, 1);
        public static TdsTypeInfo FltN(int size) => Make(TdsType.FLTN, LengthKind.Byte, size);
        public static TdsTypeInfo GuidN() => Make(TdsType.GUIDN, LengthKind.Byte, 16);
        public static TdsTypeInfo DateTimeN() => Make(TdsType.DATETIMN, LengthKind.Byte, 8);
        public static TdsTypeInfo DateTime2N(byte scale) => Make(TdsType.DATETIME2N, LengthKind.Byte, 8, 0, scale);
        public static TdsTypeInfo TimeN(byte scale) => Make(TdsType.TIMEN, LengthKind.Byte, 5, 0, scale);
        public static TdsTypeInfo DecimalN(byte precision, byte scale)
            => Make(TdsType.DECIMALN, LengthKind.Byte, 17, precision, scale);
        public static TdsTypeInfo NVarChar(bool max)
            => Make(TdsType.NVARCHAR, max ? LengthKind.Plp : LengthKind.UShort, max ? 0xFFFF : 8000, 0, 0,
                DefaultCollation);
        public static TdsTypeInfo VarBinary(bool max)
            => Make(TdsType.BIGVARBIN, max ? LengthKind.Plp : LengthKind.UShort, max ? 0xFFFF : 8000);

        public bool IsUnicode => Type == TdsType.NVARCHAR || Type == TdsType.NCHAR || Type == TdsType.NTEXT;
        public bool IsAnsi => Type == TdsType.BIGVARCHR || Type == TdsType.BIGCHAR || Type == TdsType.TEXT;

        /// <summary>Reads a TYPE_INFO as sent with an RPC parameter.</summary>
        public static TdsTypeInfo Read(TdsCursor c)
        {
            var t = new TdsTypeInfo { Type = c.Byte() };
            switch (t.Type)
            {
                case TdsType.NULLTYPE:
                    t.Kind = LengthKind.Fixed;
                    break;
                case TdsType.INT1:
                case TdsType.BIT:
                    t.Kind = LengthKind.Fixed;
                    t.MaxLength = 1;
                    break;
                case TdsType.INT2:
                    t.Kind = LengthKind.Fixed;
                    t.MaxLength = 2;
                    break;
                case TdsType.INT4:
                case TdsType.DATETIM4:
                case TdsType.FLT4:
                case TdsType.MONEY4:
                    t.Kind = LengthKind.Fixed;
                    t.MaxLength = 4;
                    break;
                case TdsType.INT8:
                case TdsType.DATETIME:
                case TdsType.FLT8:
                case TdsType.MONEY:
                    t.Kind = LengthKind.Fixed;
                    t.MaxLength = 8;
                    break;
                case TdsType.GUIDN:
                case TdsType.INTN:
                case TdsType.BITN:
                case TdsType.FLTN:
                case TdsType.MONEYN:
                case TdsType.DATETIMN:
                    t.Kind = LengthKind.Byte;
                    t.MaxLength = c.Byte();
                    break;
                case TdsType.DECIMALN:
                case TdsType.NUMERICN:
                case TdsType.DECIMAL:
                case TdsType.NUMERIC:
                    t.Kind = LengthKind.Byte;
                    t.MaxLength = c.Byte();
                    t.Precision = c.Byte();
                    t.Scale = c.Byte();
                    break;
                case TdsType.DATEN:
                    t.Kind = LengthKind.Byte;
                    t.MaxLength = 3;
                    break;
                case TdsType.TIMEN:
                case TdsType.DATETIME2N:
                case TdsType.DATETIMEOFFSETN:
                    t.Kind = LengthKind.Byte;
                    t.Scale = c.Byte();
                    t.MaxLength = TimeLength(t.Scale) + (t.Type == TdsType.TIMEN ? 0 : t.Type == TdsType.DATETIME2N ? 3 : 5);
                    break;
                case TdsType.BIGVARBIN:
                case TdsType.BIGBINARY:
                    t.MaxLength = c.UInt16();
                    t.Kind = t.MaxLength == 0xFFFF ? LengthKind.Plp : LengthKind.UShort;
                    break;
                case TdsType.BIGVARCHR:
                case TdsType.BIGCHAR:
                case TdsType.NVARCHAR:
                case TdsType.NCHAR:
                    t.MaxLength = c.UInt16();
                    t.Collation = c.Bytes(5);
                    t.Kind = t.MaxLength == 0xFFFF ? LengthKind.Plp : LengthKind.UShort;
                    break;
                case TdsType.TEXT:
                case TdsType.NTEXT:
                    t.MaxLength = c.Int32();
                    t.Collation = c.Bytes(5);
                    t.Kind = LengthKind.Long;
                    break;
                case TdsType.IMAGE:
                    t.MaxLength = c.Int32();
                    t.Kind = LengthKind.Long;
                    break;
                case TdsType.XML:
                    // When the flag byte is nonzero, the three schema names of a typed XML
                    // parameter are read and dropped, so the value is never checked against a
                    // schema. SQL Server validates typed XML against its schema collection.
                    if (c.Byte() != 0)
                    {
                        c.BVarChar();
                        c.BVarChar();
                        c.UsVarChar();
                    }
                    t.Kind = LengthKind.Plp;
                    t.MaxLength = 0xFFFF;
                    break;
                // Any type code not listed here throws, including sql_variant, CLR user-defined
                // types and table-valued parameters. SQL Server accepts all of these as RPC
                // parameters.
                default:
                    throw new NotSupportedException(
                        "TDS type 0x" + t.Type.ToString("X2") + " is not supported by the SQL Server stand-in.");
            }
            return t;
        }

        /// <summary>Reads a parameter value of this type; null for a database NULL.</summary>
        public object ReadValue(TdsCursor c)
        {
            byte[] raw;
            switch (Kind)
            {
                case LengthKind.Fixed:
                    if (Type == TdsType.NULLTYPE)
                        return null;
                    raw = c.Bytes(MaxLength);
                    break;
                case LengthKind.Byte:
                {
                    int n = c.Byte();
                    if (n == 0)
                        return null;
                    raw = c.Bytes(n);
                    break;
                }
                case LengthKind.UShort:
                {
                    int n = c.UInt16();
                    if (n == 0xFFFF)
                        return null;
                    raw = c.Bytes(n);
                    break;
                }
                case LengthKind.Long:
                {
                    int n = c.Int32();
                    if (n == -1)
                        return null;
                    raw = c.Bytes(n);
                    break;
                }
                default:
                {
                    ulong total = c.UInt64();
                    if (total == ulong.MaxValue)
                        return null;
                    var chunks = new MemoryStream();
                    while (true)
                    {
                        int n = c.Int32();
                        if (n == 0)
                            break;
                        chunks.Write(c.Bytes(n), 0, n);
                    }
                    raw = chunks.ToArray();
                    break;
                }
            }
            return Decode(raw);
        }

        object Decode(byte[] raw)
        {
            switch (Type)
            {
                case TdsType.INT1:
                    return (short)raw[0];
                case TdsType.BIT:
                case TdsType.BITN:
                    return raw[0] != 0;
                case TdsType.INT2:
                case TdsType.INT4:
                case TdsType.INT8:
                case TdsType.INTN:
                    switch (raw.Length)
                    {
                        case 1: return (short)raw[0];
                        case 2: return BitConverter.ToInt16(raw, 0);
                        case 4: return BitConverter.ToInt32(raw, 0);
                        default: return BitConverter.ToInt64(raw, 0);
                    }
                case TdsType.FLT4:
                case TdsType.FLT8:
                case TdsType.FLTN:
                    return raw.Length == 4 ? BitConverter.ToSingle(raw, 0) : BitConverter.ToDouble(raw, 0);
                case TdsType.MONEY:
                case TdsType.MONEY4:
                case TdsType.MONEYN:
                    if (raw.Length == 4)
                        return BitConverter.ToInt32(raw, 0) / 10000m;
                    return ((long)BitConverter.ToInt32(raw, 0) << 32 | BitConverter.ToUInt32(raw, 4)) / 10000m;
                case TdsType.DATETIME:
                case TdsType.DATETIM4:
                case TdsType.DATETIMN:
                    if (raw.Length == 4)
                        return SqlBaseDate.AddDays(BitConverter.ToUInt16(raw, 0)).AddMinutes(BitConverter.ToUInt16(raw, 2));
                    {
                        int days = BitConverter.ToInt32(raw, 0);
                        uint time = BitConverter.ToUInt32(raw, 4);
                        long ms = (long)(time / 0.3 + 0.5);
                        return SqlBaseDate.AddDays(days).AddTicks(ms * TimeSpan.TicksPerMillisecond);
                    }
                case TdsType.GUIDN:
                    return new Guid(raw);
                case TdsType.DECIMALN:
                case TdsType.NUMERICN:
                case TdsType.DECIMAL:
                case TdsType.NUMERIC:
                    return DecodeDecimal(raw, Scale);
                case TdsType.DATEN:
                    return DateFromDays(raw, 0);
                case TdsType.TIMEN:
                    return new TimeSpan(TimeTicks(raw, 0, raw.Length, Scale));
                case TdsType.DATETIME2N:
                {
                    int timeLength = raw.Length - 3;
                    return DateFromDays(raw, timeLength).AddTicks(TimeTicks(raw, 0, timeLength, Scale));
                }
                case TdsType.DATETIMEOFFSETN:
                {
                    // The value is the UTC date and time only. The two trailing offset bytes are
                    // never read, so the client's time zone offset is lost. SQL Server keeps that
                    // offset as part of a datetimeoffset value.
                    int timeLength = raw.Length - 5;
                    var utc = DateFromDays(raw, timeLength).AddTicks(TimeTicks(raw, 0, timeLength, Scale));
                    return DateTime.SpecifyKind(utc, DateTimeKind.Utc);
                }
                case TdsType.NVARCHAR:
                case TdsType.NCHAR:
                case TdsType.NTEXT:
                    return Encoding.Unicode.GetString(raw);
                case TdsType.BIGVARCHR:
                case TdsType.BIGCHAR:
                case TdsType.TEXT:
                    // The collation read with the TYPE_INFO is ignored, and the bytes are always
                    // decoded as Latin-1. SQL Server instead interprets varchar and char bytes in
                    // the code page of the value's collation.
                    return Encoding.Latin1.GetString(raw);
                case TdsType.XML:
                    return Encoding.Unicode.GetString(raw).TrimStart('\uFEFF');
                default:
                    return raw;
            }
        }

        /// <summary>The PostgreSQL type a parameter of this TDS type is bound as; null leaves it to PostgreSQL.</summary>
        public NpgsqlDbType? NpgsqlType
        {
            get
            {
                switch (Type)
                {
                    case TdsType.INT1:
                    case TdsType.INT2:
                        return NpgsqlDbType.Smallint;
                    case TdsType.INT4:
                        return NpgsqlDbType.Integer;
                    case TdsType.INT8:
                        return NpgsqlDbType.Bigint;
                    case TdsType.INTN:
                        return MaxLength <= 2 ? NpgsqlDbType.Smallint
                            : MaxLength == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Bigint;
                    case TdsType.BIT:
                    case TdsType.BITN:
                        return NpgsqlDbType.Boolean;
                    case TdsType.FLT4:
                        return NpgsqlDbType.Real;
                    case TdsType.FLT8:
                        return NpgsqlDbType.Double;
                    case TdsType.FLTN:
                        return MaxLength == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double;
                    case TdsType.MONEY:
                    case TdsType.MONEY4:
                    case TdsType.MONEYN:
                    case TdsType.DECIMALN:
                    case TdsType.NUMERICN:
                    case TdsType.DECIMAL:
                    case TdsType.NUMERIC:
                        return NpgsqlDbType.Numeric;
                    case TdsType.DATETIME:
                    case TdsType.DATETIM4:
                    case TdsType.DATETIMN:
                    case TdsType.DATETIME2N:
                        return NpgsqlDbType.Timestamp;
                    case TdsType.DATEN:
                        return NpgsqlDbType.Date;
                    case TdsType.TIMEN:
                        return NpgsqlDbType.Time;
                    case TdsType.DATETIMEOFFSETN:
                        return NpgsqlDbType.TimestampTz;
                    case TdsType.GUIDN:
                        return NpgsqlDbType.Uuid;
                    case TdsType.NVARCHAR:
                    case TdsType.NCHAR:
                    case TdsType.NTEXT:
                    case TdsType.BIGVARCHR:
                    case TdsType.BIGCHAR:
                    case TdsType.TEXT:
                        return NpgsqlDbType.Text;
                    case TdsType.BIGVARBIN:
                    case TdsType.BIGBINARY:
                    case TdsType.IMAGE:
                        return NpgsqlDbType.Bytea;
                    case TdsType.XML:
                        return NpgsqlDbType.Xml;
                    default:
                        return null;
                }
            }
        }

        /// <summary>The nullable type to send a value of this type back in (fixed-length types cannot hold NULL).</summary>
        public TdsTypeInfo AsNullable()
        {
            switch (Type)
            {
                case TdsType.NULLTYPE: return IntN(4);
                case TdsType.INT1: return IntN(1);
                case TdsType.INT2: return IntN(2);
                case TdsType.INT4: return IntN(4);
                case TdsType.INT8: return IntN(8);
                case TdsType.BIT: return BitN();
                case TdsType.FLT4: return FltN(4);
                case TdsType.FLT8: return FltN(8);
                case TdsType.MONEY: return Make(TdsType.MONEYN, LengthKind.Byte, 8);
                case TdsType.MONEY4: return Make(TdsType.MONEYN, LengthKind.Byte, 4);
                case TdsType.DATETIME: return DateTimeN();
                case TdsType.DATETIM4: return Make(TdsType.DATETIMN, LengthKind.Byte, 4);
                case TdsType.DECIMAL: return Make(TdsType.DECIMALN, LengthKind.Byte, 17, Precision, Scale);
                case TdsType.NUMERIC: return Make(TdsType.NUMERICN, LengthKind.Byte, 17, Precision, Scale);
                case TdsType.NTEXT: return NVarChar(true);
                case TdsType.TEXT:
                    return Make(TdsType.BIGVARCHR, LengthKind.Plp, 0xFFFF, 0, 0, Collation ?? DefaultCollation);
                case TdsType.IMAGE: return VarBinary(true);
                default: return this;
            }
        }

        /// <summary>Writes this TYPE_INFO (in COLMETADATA and RETURNVALUE).</summary>
        public void WriteTypeInfo(TdsBuffer b)
        {
            b.Byte(Type);
            switch (Type)
            {
                case TdsType.GUIDN:
                case TdsType.INTN:
                case TdsType.BITN:
                case TdsType.FLTN:
                case TdsType.MONEYN:
                case TdsType.DATETIMN:
                    b.Byte((byte)MaxLength);
                    break;
                case TdsType.DECIMALN:
                case TdsType.NUMERICN:
                    b.Byte((byte)MaxLength);
                    b.Byte(Precision);
                    b.Byte(Scale);
                    break;
                case TdsType.TIMEN:
                case TdsType.DATETIME2N:
                case TdsType.DATETIMEOFFSETN:
                    b.Byte(Scale);
                    break;
                case TdsType.BIGVARBIN:
                case TdsType.BIGBINARY:
                    b.UInt16(Kind == LengthKind.Plp ? 0xFFFF : MaxLength);
                    break;
                case TdsType.BIGVARCHR:
                case TdsType.BIGCHAR:
                case TdsType.NVARCHAR:
                case TdsType.NCHAR:
                    b.UInt16(Kind == LengthKind.Plp ? 0xFFFF : MaxLength);
                    b.Bytes(Collation ?? DefaultCollation);
                    break;
                case TdsType.XML:
                    b.Byte(0);
                    break;
            }
        }

        /// <summary>Writes a value (converted to this type) in a ROW or RETURNVALUE; null or DBNull writes NULL.</summary>
        public void WriteValue(TdsBuffer b, object value)
        {
            if (value == null || value is DBNull)
            {
                switch (Kind)
                {
                    case LengthKind.Byte: b.Byte(0); return;
                    case LengthKind.UShort: b.UInt16(0xFFFF); return;
                    case LengthKind.Plp: b.UInt64(ulong.MaxValue); return;
                    case LengthKind.Long: b.Int32(-1); return;
                    default: throw new InvalidOperationException("A fixed-length TDS type cannot hold NULL.");
                }
            }
            switch (Type)
            {
                case TdsType.INTN:
                {
                    long v = ToInt64(value);
                    b.Byte((byte)MaxLength);
                    switch (MaxLength)
                    {
                        case 1: b.Byte(unchecked((byte)v)); break;
                        case 2: b.UInt16(unchecked((short)v)); break;
                        case 4: b.Int32(unchecked((int)v)); break;
                        default: b.Int64(v); break;
                    }
                    return;
                }
                case TdsType.BITN:
                    b.Byte(1);
                    b.Byte(ToBoolean(value) ? (byte)1 : (byte)0);
                    return;
                case TdsType.FLTN:
                    b.Byte((byte)MaxLength);
                    if (MaxLength == 4)
                        b.Bytes(BitConverter.GetBytes(Convert.ToSingle(value, Invariant)));
                    else
                        b.Bytes(BitConverter.GetBytes(Convert.ToDouble(value, Invariant)));
                    return;
                case TdsType.MONEYN:
                {
                    long units = (long)Math.Round(Convert.ToDecimal(value, Invariant) * 10000m);
                    b.Byte((byte)MaxLength);
                    if (MaxLength == 4)
                        b.Int32((int)units);
                    else
                    {
                        b.Int32((int)(units >> 32));
                        b.UInt32(unchecked((uint)units));
                    }
                    return;
                }
                case TdsType.DATETIMN:
                {
                    var d = ToDateTime(value);
                    // Dates outside the datetime range are clamped to its first or last value
                    // instead of being rejected. SQL Server raises an out-of-range conversion
                    // error when such a value is assigned to datetime.
                    if (d < SqlMinDate) d = SqlMinDate;
                    if (d > SqlMaxDate) d = SqlMaxDate;
                    b.Byte((byte)MaxLength);
                    if (MaxLength == 4)
                    {
                        var rounded = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0).AddMinutes(d.Second >= 30 ? 1 : 0);
                        b.UInt16((int)(rounded.Date - SqlBaseDate).TotalDays);
                        b.UInt16((int)rounded.TimeOfDay.TotalMinutes);
                        return;
                    }
                    int days = (int)((d.Date.Ticks - SqlBaseDate.Ticks) / TimeSpan.TicksPerDay);
                    long time = (d.TimeOfDay.Ticks * 3 + 50000) / 100000; // 1/300 s
                    if (time >= 300L * 86400)
                    {
                        days++;
                        time = 0;
                    }
                    b.Int32(days);
                    b.UInt32((uint)time);
                    return;
                }
                case TdsType.DATEN:
                    b.Byte(3);
                    WriteDays(b, ToDateTime(value));
                    return;
                case TdsType.TIMEN:
                {
                    int length = TimeLength(Scale);
                    b.Byte((byte)length);
                    WriteTime(b, ToTimeSpan(value).Ticks, length);
                    return;
                }
                case TdsType.DATETIME2N:
                case TdsType.DATETIMEOFFSETN:
                {
                    var d = ToDateTime(value);
                    if (Type == TdsType.DATETIMEOFFSETN && d.Kind == DateTimeKind.Local)
                        d = d.ToUniversalTime();
                    int length = TimeLength(Scale);
                    b.Byte((byte)(length + (Type == TdsType.DATETIME2N ? 3 : 5)));
                    WriteTime(b, d.TimeOfDay.Ticks, length);
                    WriteDays(b, d);
                    // The offset is always written as zero minutes, so every datetimeoffset goes
                    // back to the client as UTC with offset +00:00. SQL Server returns the offset
                    // that was stored with the value.
                    if (Type == TdsType.DATETIMEOFFSETN)
                        b.UInt16(0);
                    return;
                }
                case TdsType.GUIDN:
                    b.Byte(16);
                    b.Bytes(ToGuid(value).ToByteArray());
                    return;
                case TdsType.DECIMALN:
                case TdsType.NUMERICN:
                    WriteDecimal(b, Convert.ToDecimal(value, Invariant));
                    return;
                case TdsType.NVARCHAR:
                case TdsType.NCHAR:
                case TdsType.XML:
                    WriteVariable(b, Encoding.Unicode.GetBytes(ToText(value)), 2);
                    return;
                case TdsType.BIGVARCHR:
                case TdsType.BIGCHAR:
                    // Text is encoded as Latin-1 whatever the column's collation is. SQL Server
                    // encodes varchar and char data in the code page of the collation it reports.
                    WriteVariable(b, Encoding.Latin1.GetBytes(ToText(value)), 1);
                    return;
                case TdsType.BIGVARBIN:
                case TdsType.BIGBINARY:
                    WriteVariable(b, ToBytes(value), 1);
                    return;
                default:
                    throw new NotSupportedException("Cannot send TDS type 0x" + Type.ToString("X2") + ".");
            }
        }

        void WriteVariable(TdsBuffer b, byte[] bytes, int unit)
        {
            if (Kind == LengthKind.Plp)
            {
                b.UInt64((ulong)bytes.Length);
                if (bytes.Length > 0)
                {
                    b.Int32(bytes.Length);
                    b.Bytes(bytes);
                }
                b.Int32(0);
                return;
            }
            int length = Math.Min(bytes.Length, MaxLength - MaxLength % unit);
            b.UInt16(length);
            b.Bytes(bytes, 0, length);
        }

        void WriteDecimal(TdsBuffer b, decimal v)
        {
            if (Scale <= 28)
                v = Math.Round(v, Scale, MidpointRounding.AwayFromZero);
            int[] bits = decimal.GetBits(v);
            bool negative = bits[3] < 0;
            int scale = (bits[3] >> 16) & 0xFF;
            var magnitude = (BigInteger)(uint)bits[0] | (BigInteger)(uint)bits[1] << 32 | (BigInteger)(uint)bits[2] << 64;
            if (Scale > scale)
                magnitude *= BigInteger.Pow(10, Scale - scale);
            else if (Scale < scale)
                magnitude /= BigInteger.Pow(10, scale - Scale);
            int size = MaxLength >= 5 ? MaxLength : 17;
            byte[] m = magnitude.ToByteArray(isUnsigned: true, isBigEndian: false);
            if (m.Length > size - 1)
                throw new OverflowException("Value " + v + " does not fit decimal(" + Precision + "," + Scale + ").");
            b.Byte((byte)size);
            b.Byte(negative && !magnitude.IsZero ? (byte)0 : (byte)1);
            b.Bytes(m);
            for (int i = m.Length; i < size - 1; i++)
                b.Byte(0);
        }

        static object DecodeDecimal(byte[] raw, int scale)
        {
            bool negative = raw[0] == 0;
            var magnitude = new BigInteger(raw.AsSpan(1), isUnsigned: true, isBigEndian: false);
            if (scale <= 28 && magnitude < BigInteger.One << 96)
            {
                byte[] m = magnitude.ToByteArray(isUnsigned: true, isBigEndian: false);
                Array.Resize(ref m, 12);
                return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8),
                    negative, (byte)scale);
            }
            // Magnitudes beyond the .NET decimal range, or scales above 28, go through
            // decimal.Parse here, which throws OverflowException past that range. SQL Server's
            // decimal and numeric hold up to 38 digits, so some values it accepts fail in this
            // stub.
            return decimal.Parse((negative ? "-" : "") + magnitude.ToString(Invariant), Invariant)
                / (decimal)Math.Pow(10, scale);
        }

        static int TimeLength(int scale) => scale <= 2 ? 3 : scale <= 4 ? 4 : 5;

        static long TimeTicks(byte[] raw, int offset, int length, int scale)
        {
            long units = 0;
            for (int i = length - 1; i >= 0; i--)
                units = units << 8 | raw[offset + i];
            for (int i = scale; i < 7; i++)
                units *= 10;
            return units;
        }

        void WriteTime(TdsBuffer b, long ticks, int length)
        {
            long units = ticks;
            for (int i = Scale; i < 7; i++)
                units /= 10;
            for (int i = 0; i < length; i++)
            {
                b.Byte((byte)units);
                units >>= 8;
            }
        }

        static DateTime DateFromDays(byte[] raw, int offset)
            => DateTime.MinValue.AddDays(raw[offset] | raw[offset + 1] << 8 | raw[offset + 2] << 16);

        static void WriteDays(TdsBuffer b, DateTime d)
        {
            int days = (int)(d.Date.Ticks / TimeSpan.TicksPerDay);
            b.Byte((byte)days);
            b.Byte((byte)(days >> 8));
            b.Byte((byte)(days >> 16));
        }

        // ---- Conversions of PostgreSQL values to what a TDS type holds ----

        static long ToInt64(object v) => v switch
        {
            bool x => x ? 1 : 0,
            char x => x,
            _ => Convert.ToInt64(v, Invariant),
        };

        static bool ToBoolean(object v) => v switch
        {
            bool x => x,
            string s => s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase),
            _ => Convert.ToInt64(v, Invariant) != 0,
        };

        static DateTime ToDateTime(object v) => v switch
        {
            DateTime d => d,
            DateTimeOffset o => o.UtcDateTime,
            DateOnly d => d.ToDateTime(TimeOnly.MinValue),
            string s => DateTime.Parse(s, Invariant),
            _ => Convert.ToDateTime(v, Invariant),
        };

        static TimeSpan ToTimeSpan(object v) => v switch
        {
            TimeSpan t => t,
            TimeOnly t => t.ToTimeSpan(),
            DateTime d => d.TimeOfDay,
            string s => TimeSpan.Parse(s, Invariant),
            _ => throw new InvalidCastException("Cannot convert " + v.GetType().Name + " to time."),
        };

        static Guid ToGuid(object v) => v switch
        {
            Guid g => g,
            byte[] b when b.Length == 16 => new Guid(b),
            _ => Guid.Parse(Convert.ToString(v, Invariant)),
        };

        static byte[] ToBytes(object v) => v switch
        {
            byte[] b => b,
            Guid g => g.ToByteArray(),
            _ => Encoding.Unicode.GetBytes(ToText(v)),
        };

        public static string ToText(object v) => v switch
        {
            string s => s,
            char c => c.ToString(),
            bool x => x ? "1" : "0",
            DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", Invariant),
            byte[] b => "0x" + Convert.ToHexString(b),
            System.Collections.IEnumerable e => string.Join(",", e.Cast<object>().Select(x => x == null ? "NULL" : ToText(x))),
            IFormattable f => f.ToString(null, Invariant),
            _ => v.ToString(),
        };

        // ---- Result-set columns ----

        /// <summary>The TDS type for a result column of the given CLR type, given all of its values.</summary>
        public static TdsTypeInfo ForColumn(Type clrType, IReadOnlyList<object> values)
        {
            // The column type is inferred from the CLR type and from the values present in this
            // result. As a result, one query can report datetime or datetime2(7), nvarchar(4000)
            // or nvarchar(max), depending on the rows returned. SQL Server reports each column's
            // declared type, whatever the values.
            var present = values.Where(v => v != null && !(v is DBNull));
            if (clrType == typeof(bool))
                return BitN();
            if (clrType == typeof(byte) || clrType == typeof(sbyte) || clrType == typeof(short))
                return IntN(2);
            if (clrType == typeof(int) || clrType == typeof(ushort))
                return IntN(4);
            if (clrType == typeof(long) || clrType == typeof(uint))
                return IntN(8);
            if (clrType == typeof(float))
                return FltN(4);
            if (clrType == typeof(double))
                return FltN(8);
            if (clrType == typeof(decimal) || clrType == typeof(ulong) || clrType == typeof(BigInteger))
            {
                int scale = 0;
                foreach (var v in present)
                    scale = Math.Max(scale, (decimal.GetBits(Convert.ToDecimal(v, Invariant))[3] >> 16) & 0xFF);
                return DecimalN(38, (byte)scale);
            }
            if (clrType == typeof(Guid))
                return GuidN();
            if (clrType == typeof(DateTime) || clrType == typeof(DateTimeOffset) || clrType == typeof(DateOnly))
            {
                bool inRange = present.Select(ToDateTime).All(d => d >= SqlMinDate && d <= SqlMaxDate);
                return inRange ? DateTimeN() : DateTime2N(7);
            }
            if (clrType == typeof(TimeSpan) || clrType == typeof(TimeOnly))
            {
                bool inRange = present.Select(ToTimeSpan).All(t => t >= TimeSpan.Zero && t.Ticks < TimeSpan.TicksPerDay);
                if (inRange)
                    return TimeN(7);
            }
            if (clrType == typeof(byte[]))
                return VarBinary(present.Any(v => ((byte[])v).Length > 8000));
            return NVarChar(present.Any(v => ToText(v).Length > 4000));
        }
    }
}
