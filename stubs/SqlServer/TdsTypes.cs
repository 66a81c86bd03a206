// Stand-in for Microsoft SQL Server: TDS data types (TYPE_INFO and values) as SqlClient sends and reads
// them, and the choice of a SQL Server type for each MariaDB result column.
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn;

/// <summary>The TYPE_INFO of a column, parameter or return value; reads and writes its values.</summary>
sealed class TdsType
{
    public const byte Image = 0x22, Text = 0x23, Guid = 0x24, IntN = 0x26, DateN = 0x28, TimeN = 0x29,
        DateTime2N = 0x2A, DateTimeOffsetN = 0x2B, NText = 0x63, BitN = 0x68, DecimalN = 0x6A, NumericN = 0x6C,
        FltN = 0x6D, MoneyN = 0x6E, DateTimeN = 0x6F, BigVarBinary = 0xA5, BigVarChar = 0xA7, BigBinary = 0xAD,
        BigChar = 0xAF, NVarChar = 0xE7, NChar = 0xEF, Xml = 0xF1;

    /// <summary>SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, case/kana/width-insensitive, sort id 52 (code page 1252).</summary>
    public static readonly byte[] DefaultCollation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    static readonly Encoding Ansi;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly DateTime Epoch1900 = new(1900, 1, 1);

    static TdsType()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Ansi = Encoding.GetEncoding(1252);
    }

    public byte Type;
    public int Length;      // fixed length (INTN 1/2/4/8 ...) or maximum length in bytes; 0xFFFF = (MAX), sent as PLP
    public byte Precision, Scale;
    public byte[] Collation;

    bool IsVar => Type is BigVarBinary or BigVarChar or BigBinary or BigChar or NVarChar or NChar;
    bool IsLob => Type is Image or Text or NText;
    bool IsPlp => (IsVar && Length == 0xFFFF) || Type == Xml;
    bool HasCollation => Type is BigVarChar or BigChar or NVarChar or NChar or Text or NText;
    bool IsUnicode => Type is NVarChar or NChar or NText or Xml;
    bool IsAnsi => Type is BigVarChar or BigChar or Text;

    public static TdsType Of(byte type, int length = 0, byte precision = 0, byte scale = 0) =>
        new() { Type = type, Length = length, Precision = precision, Scale = scale };

    public override string ToString() => $"0x{Type:X2}({Length},{Precision},{Scale})";

    public static TdsType Read(TdsReader r)
    {
        var t = new TdsType { Type = r.U8() };
        switch (t.Type)
        {
            case IntN or BitN or FltN or MoneyN or DateTimeN or Guid: t.Length = r.U8(); break;
            case DecimalN or NumericN: t.Length = r.U8(); t.Precision = r.U8(); t.Scale = r.U8(); break;
            case DateN: break;
            case TimeN or DateTime2N or DateTimeOffsetN: t.Scale = r.U8(); break;
            case Image or Text or NText: t.Length = r.I32(); break;
            // A schema-bound XML type info makes this stub throw, unlike SQL Server, which accepts
            // XML parameters typed by an XML schema collection.
            case Xml: if (r.U8() != 0) throw new NotSupportedException("typed XML is not supported by the stand-in"); break;   // untyped: no schema
            default:
                // Any type outside the cases above, such as sql_variant, the fixed-length integer
                // types or table-valued parameters, makes this stub throw, while SQL Server
                // accepts them.
                if (!t.IsVar) throw new NotSupportedException($"TDS data type 0x{t.Type:X2} is not supported by the stand-in");
                t.Length = r.U16();
                break;
        }
        if (t.HasCollation) t.Collation = r.Bytes(5);
        return t;
    }

    public void Write(TdsWriter w)
    {
        w.U8(Type);
        switch (Type)
        {
            case IntN or BitN or FltN or MoneyN or DateTimeN or Guid: w.U8(Length); break;
            // The declared length is always written as 17 here, whatever the precision or the
            // Length field. SQL Server instead sizes a decimal column by its precision, for
            // example 9 bytes for decimal(10,2).
            case DecimalN or NumericN: w.U8(17); w.U8(Precision); w.U8(Scale); break;
            case DateN: break;
            case TimeN or DateTime2N or DateTimeOffsetN: w.U8(Scale); break;
            case Image or Text or NText: w.I32(Length); break;
            default: w.U16(Length); break;
        }
        if (HasCollation) w.Bytes(Collation ?? DefaultCollation);
    }

    // ---- values sent by the client (RPC parameters) ----

    public object ReadValue(TdsReader r)
    {
        if (IsPlp)
        {
            if (r.U64() == ulong.MaxValue) return DBNull.Value;
            var ms = new MemoryStream();
            for (int n; (n = r.I32()) != 0;) ms.Write(r.Bytes(n));
            return Decode(ms.ToArray());
        }
        if (IsVar) { int n = r.U16(); return n == 0xFFFF ? DBNull.Value : Decode(r.Bytes(n)); }
        if (IsLob) { int n = r.I32(); return n < 0 ? DBNull.Value : Decode(r.Bytes(n)); }

        int len = r.U8();
        if (len == 0) return DBNull.Value;
        var b = r.Bytes(len);
        switch (Type)
        {
            case IntN: return len switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => (object)BitConverter.ToInt64(b) };
            case BitN: return b[0] != 0;
            case FltN: return len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
            case MoneyN:
                long money = len == 4 ? BitConverter.ToInt32(b) : ((long)BitConverter.ToInt32(b) << 32) | BitConverter.ToUInt32(b, 4);
                return money / 10000m;
            case DateTimeN:
                if (len == 4) return Epoch1900.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2));
                return Epoch1900.AddDays(BitConverter.ToInt32(b)).AddMilliseconds((int)(BitConverter.ToUInt32(b, 4) / 0.3 + 0.5));
            case DateN: return DateTime.MinValue.AddDays(UIntN(b, 0, 3));
            case TimeN: return TimeSpan.FromTicks(UnitsToTicks(UIntN(b, 0, len)));
            case DateTime2N: return DateTime.MinValue.AddDays(UIntN(b, len - 3, 3)).AddTicks(UnitsToTicks(UIntN(b, 0, len - 3)));
            case DateTimeOffsetN:
                var utc = DateTime.MinValue.AddDays(UIntN(b, len - 5, 3)).AddTicks(UnitsToTicks(UIntN(b, 0, len - 5)));
                var offset = TimeSpan.FromMinutes(BitConverter.ToInt16(b, len - 2));
                return new DateTimeOffset(utc + offset, offset);
            case DecimalN or NumericN:
                var bits = new int[4];
                Buffer.BlockCopy(b, 1, bits, 0, len - 1);
                return new SqlDecimal(Precision, Scale, b[0] == 1, bits).Value;
            case Guid: return new System.Guid(b);
        }
        throw new NotSupportedException($"TDS data type 0x{Type:X2}");
    }

    object Decode(byte[] b) => IsUnicode ? Encoding.Unicode.GetString(b) : IsAnsi ? Ansi.GetString(b) : b;

    static long UIntN(byte[] b, int at, int n)
    {
        long v = 0;
        for (int i = n - 1; i >= 0; i--) v = (v << 8) | b[at + i];
        return v;
    }

    long UnitsToTicks(long units) => units * (long)Math.Pow(10, 7 - Scale);
    long TicksToUnits(long ticks) => ticks / (long)Math.Pow(10, 7 - Scale);
    int TimeBytes => Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;

    // ---- values sent to the client (rows and output parameters) ----

    public void WriteValue(TdsWriter w, object v)
    {
        bool isNull = v is null or DBNull;
        if (IsPlp)
        {
            if (isNull) { w.U64(ulong.MaxValue); return; }
            var b = Encode(v);
            w.U64((ulong)b.Length);
            if (b.Length > 0) { w.I32(b.Length); w.Bytes(b); }
            w.I32(0);
            return;
        }
        if (IsVar)
        {
            if (isNull) { w.U16(0xFFFF); return; }
            var b = Encode(v);
            if (b.Length >= 0xFFFF) throw new InvalidOperationException("value too long for its column type");
            w.U16(b.Length);
            w.Bytes(b);
            return;
        }
        if (isNull) { w.U8(0); return; }
        switch (Type)
        {
            case IntN:
                long x = ToLong(v);
                if (Length == 1 && (x < 0 || x > 255)) throw new OverflowException($"value {x} does not fit a tinyint");
                w.U8(Length);
                for (int i = 0; i < Length; i++, x >>= 8) w.U8((byte)x);
                break;
            case BitN: w.U8(1); w.U8(ToBool(v) ? 1 : 0); break;
            case FltN:
                w.U8(Length);
                double d = Convert.ToDouble(v is byte[] fb ? Encoding.UTF8.GetString(fb) : v, Inv);
                w.Bytes(Length == 4 ? BitConverter.GetBytes((float)d) : BitConverter.GetBytes(d));
                break;
            case MoneyN:
                long m = (long)decimal.Round(ToDecimal(v) * 10000m);
                w.U8(Length);
                if (Length == 4) w.I32((int)m); else { w.I32((int)(m >> 32)); w.U32((uint)m); }
                break;
            case DateTimeN:
                var dt = ToDateTime(v);
                int days = (dt.Date - Epoch1900).Days;
                w.U8(Length);
                if (Length == 4) { w.U16(days); w.U16((int)Math.Round(dt.TimeOfDay.TotalMinutes)); break; }
                int t300 = (int)(dt.TimeOfDay.TotalMilliseconds * 0.3 + 0.5);
                if (t300 >= 300 * 86400) { days++; t300 = 0; }
                w.I32(days); w.I32(t300);
                break;
            case DateN: w.U8(3); WriteDays(w, ToDateTime(v)); break;
            case TimeN: w.U8(TimeBytes); WriteTime(w, ToTimeSpan(v).Ticks); break;
            case DateTime2N:
                var d2 = ToDateTime(v);
                w.U8(TimeBytes + 3); WriteTime(w, d2.TimeOfDay.Ticks); WriteDays(w, d2);
                break;
            case DateTimeOffsetN:
                var dto = v is DateTimeOffset o ? o : new DateTimeOffset(DateTime.SpecifyKind(ToDateTime(v), DateTimeKind.Utc));
                var u = dto.UtcDateTime;
                w.U8(TimeBytes + 5); WriteTime(w, u.TimeOfDay.Ticks); WriteDays(w, u); w.U16((short)dto.Offset.TotalMinutes);
                break;
            case DecimalN or NumericN:
                var sd = new SqlDecimal(ToDecimal(v));
                sd = SqlDecimal.AdjustScale(sd, Scale - sd.Scale, true);
                // Every decimal value is sent as the full 17 bytes: a sign byte and four 32-bit
                // words. SQL Server sends only as many bytes as the precision needs.
                w.U8(17); w.U8(sd.IsPositive ? 1 : 0);
                foreach (int part in sd.Data) w.I32(part);
                break;
            case Guid:
                w.U8(16);
                w.Bytes((v is System.Guid g ? g : v is byte[] gb && gb.Length == 16 ? new System.Guid(gb) : System.Guid.Parse(ToStr(v))).ToByteArray());
                break;
            default: throw new NotSupportedException($"cannot send TDS data type 0x{Type:X2}");
        }
    }

    void WriteTime(TdsWriter w, long ticks)
    {
        long units = TicksToUnits(ticks);
        for (int i = 0; i < TimeBytes; i++, units >>= 8) w.U8((byte)units);
    }

    static void WriteDays(TdsWriter w, DateTime d)
    {
        int days = (d.Date - DateTime.MinValue).Days;
        w.U8(days); w.U8(days >> 8); w.U8(days >> 16);
    }

    byte[] Encode(object v) =>
        IsUnicode ? Encoding.Unicode.GetBytes(ToStr(v)) :
        IsAnsi ? Ansi.GetBytes(ToStr(v)) :
        v switch { byte[] b => b, System.Guid g => g.ToByteArray(), _ => Encoding.UTF8.GetBytes(ToStr(v)) };

    // Conversions of MariaDB values (also user variables, which come back as BIGINT, DECIMAL, DOUBLE or text).
    static string ToStr(object v) => v switch
    {
        string s => s,
        byte[] b => Encoding.UTF8.GetString(b),
        bool b => b ? "1" : "0",
        DateTime d => d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.FFFFFFF", Inv),
        IFormattable f => f.ToString(null, Inv),
        _ => v.ToString(),
    };

    static long ToLong(object v) => v switch
    {
        bool b => b ? 1 : 0,
        string or byte[] => long.Parse(ToStr(v), Inv),
        _ => Convert.ToInt64(v, Inv),
    };

    static decimal ToDecimal(object v) => v is string or byte[] ? decimal.Parse(ToStr(v), NumberStyles.Float, Inv) : Convert.ToDecimal(v, Inv);

    static bool ToBool(object v) => v switch
    {
        bool b => b,
        string or byte[] => ToStr(v) is var s && (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)),
        _ => Convert.ToDecimal(v, Inv) != 0,
    };

    static DateTime ToDateTime(object v) => v switch
    {
        DateTime d => d,
        DateTimeOffset o => o.DateTime,
        string or byte[] => DateTime.Parse(ToStr(v), Inv),
        _ => Convert.ToDateTime(v, Inv),
    };

    static TimeSpan ToTimeSpan(object v) => v switch
    {
        TimeSpan t => t,
        DateTime d => d.TimeOfDay,
        _ => TimeSpan.Parse(ToStr(v), Inv),
    };

    // ---- MariaDB result columns ----

    /// <summary>The SQL Server type a MariaDB result column is sent as.</summary>
    public static TdsType ForColumn(DbColumn c)
    {
        var provider = (c as MySqlDbColumn)?.ProviderType;
        int size = c.ColumnSize ?? int.MaxValue;
        var t = c.DataType;
        if (t == typeof(bool) || (provider == MySqlDbType.Bit && size == 1)) return Of(BitN, 1);
        if (t == typeof(sbyte) || t == typeof(byte)) return Of(IntN, 1);
        if (t == typeof(short)) return Of(IntN, 2);
        if (t == typeof(ushort) || t == typeof(int)) return Of(IntN, 4);
        if (t == typeof(uint) || t == typeof(long) || t == typeof(ulong)) return Of(IntN, 8);
        if (t == typeof(float)) return Of(FltN, 4);
        if (t == typeof(double)) return Of(FltN, 8);
        if (t == typeof(decimal))
        {
            byte precision = (byte)Math.Clamp(c.NumericPrecision ?? 38, 1, 38);
            return Of(DecimalN, 17, precision, (byte)Math.Min(c.NumericScale ?? 0, precision));
        }
        if (t == typeof(DateTime))
            return provider is MySqlDbType.Date or MySqlDbType.Newdate ? Of(DateN) : Of(DateTime2N, scale: 7);
        if (t == typeof(TimeSpan)) return Of(TimeN, scale: 7);
        if (t == typeof(System.Guid)) return Of(Guid, 16);
        if (t == typeof(byte[])) return Of(BigVarBinary, size <= 8000 ? 8000 : 0xFFFF);
        return Of(NVarChar, size <= 4000 ? 8000 : 0xFFFF);   // strings, and anything else as text
    }
}
