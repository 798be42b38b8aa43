// Stands in for SQL Server, speaking TDS in front of PostgreSQL: TDS data types (column metadata, values, RPC parameters).
using System.Globalization;
using System.Numerics;
using System.Text;
using NpgsqlTypes;

enum TK { Int, Bit, Float, Decimal, Guid, NVarChar, VarBinary, DateTime2, Date, Time, DateTime }

class ColType
{
    public TK Kind; public int Len; public byte Prec = 38, Scale; public bool Plp;
    public ColType(TK k, int len = 0) { Kind = k; Len = len; }

    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General CI_AS, code page 1252
    public static byte[] DefaultCollation => Collation;

    public void WriteTypeInfo(TdsWriter w)
    {
        switch (Kind)
        {
            case TK.Int: w.U8(0x26); w.U8((byte)Len); break;
            case TK.Bit: w.U8(0x68); w.U8(1); break;
            case TK.Float: w.U8(0x6D); w.U8((byte)Len); break;
            case TK.Decimal: w.U8(0x6A); w.U8(17); w.U8(Prec); w.U8(Scale); break;
            case TK.Guid: w.U8(0x24); w.U8(16); break;
            case TK.NVarChar: w.U8(0xE7); w.U16(Plp ? 0xFFFF : 8000); w.Bytes(Collation); break;
            case TK.VarBinary: w.U8(0xA5); w.U16(Plp ? 0xFFFF : 8000); break;
            case TK.DateTime2: w.U8(0x2A); w.U8(7); break;
            case TK.Date: w.U8(0x28); break;
            case TK.Time: w.U8(0x29); w.U8(7); break;
            case TK.DateTime: w.U8(0x6F); w.U8(8); break;
        }
    }

    public void WriteValue(TdsWriter w, object v)
    {
        bool isNull = v == null || v is DBNull;
        if (Kind == TK.NVarChar || Kind == TK.VarBinary)
        {
            byte[] b = isNull ? null : Kind == TK.NVarChar ? Encoding.Unicode.GetBytes(Text(v)) : Binary(v);
            if (Plp)
            {
                if (b == null) { w.U64(ulong.MaxValue); return; }
                w.U64((ulong)b.Length);
                if (b.Length > 0) { w.U32((uint)b.Length); w.Bytes(b); }
                w.U32(0);
            }
            else if (b == null) w.U16(0xFFFF);
            else { w.U16(b.Length); w.Bytes(b); }
            return;
        }
        if (isNull) { w.U8(0); return; }
        switch (Kind)
        {
            case TK.Int:
                long l = v is string s0 ? long.Parse(s0, CultureInfo.InvariantCulture) : Convert.ToInt64(v, CultureInfo.InvariantCulture);
                w.U8((byte)Len);
                for (int i = 0; i < Len; i++) w.U8((byte)(l >> (8 * i)));
                break;
            case TK.Bit: w.U8(1); w.U8(Convert.ToBoolean(v) ? (byte)1 : (byte)0); break;
            case TK.Float:
                double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                w.U8((byte)Len);
                w.Bytes(Len == 4 ? BitConverter.GetBytes((float)d) : BitConverter.GetBytes(d));
                break;
            case TK.Decimal:
                {
                    decimal m = Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                    int[] bits = decimal.GetBits(m);
                    int sc = (bits[3] >> 16) & 0xFF;
                    var mant = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
                    if (Scale > sc) mant *= BigInteger.Pow(10, Scale - sc); else if (Scale < sc) mant /= BigInteger.Pow(10, sc - Scale);
                    w.U8(17); w.U8(m < 0 ? (byte)0 : (byte)1);
                    var mb = mant.ToByteArray();
                    for (int i = 0; i < 16; i++) w.U8(i < mb.Length ? mb[i] : (byte)0);
                    break;
                }
            case TK.Guid: w.U8(16); w.Bytes((v is Guid g ? g : Guid.Parse(v.ToString())).ToByteArray()); break;
            case TK.DateTime2: { var t = Date(v); w.U8(8); WriteTime(w, t.TimeOfDay.Ticks); WriteDays(w, t); break; }
            case TK.Date: w.U8(3); WriteDays(w, Date(v)); break;
            case TK.Time: w.U8(5); WriteTime(w, v is TimeSpan ts ? ts.Ticks : v is TimeOnly to ? to.Ticks : Date(v).TimeOfDay.Ticks); break;
            case TK.DateTime:
                {
                    var t = Date(v);
                    w.U8(8); w.I32((t.Date - new DateTime(1900, 1, 1)).Days);
                    w.U32((uint)Math.Round(t.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    break;
                }
        }
    }

    static void WriteTime(TdsWriter w, long ticks) { for (int i = 0; i < 5; i++) w.U8((byte)(ticks >> (8 * i))); }
    static void WriteDays(TdsWriter w, DateTime t) { int days = (t.Date - DateTime.MinValue).Days; w.U8((byte)days); w.U8((byte)(days >> 8)); w.U8((byte)(days >> 16)); }
    static DateTime Date(object v) => v switch
    {
        DateTime d => d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d,
        DateTimeOffset o => o.LocalDateTime,
        DateOnly d => d.ToDateTime(TimeOnly.MinValue),
        _ => DateTime.Parse(v.ToString(), CultureInfo.InvariantCulture)
    };
    static byte[] Binary(object v) => v is byte[] b ? b : Encoding.UTF8.GetBytes(v.ToString());

    public static string Text(object v) => v switch
    {
        string s => s,
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture).TrimEnd('.'),
        bool b => b ? "1" : "0",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        Array a => "{" + string.Join(",", a.Cast<object>().Select(Text)) + "}",
        _ => v.ToString()
    };

    // The TDS type a PostgreSQL result column goes out as.
    public static ColType ForPg(string pgType, string colName, Catalog cat, List<object[]> rows, int idx)
    {
        switch (System.Text.RegularExpressions.Regex.Replace(pgType, @"\(.*?\)", ""))
        {
            case "integer": return new ColType(TK.Int, 4);
            case "smallint": return new ColType(TK.Int, 2);
            // COUNT/SUM give bigint in PostgreSQL but int in SQL Server; only a real bigint column stays bigint
            case "bigint": return new ColType(TK.Int, cat != null && cat.BigintCols.Contains(colName) ? 8 : 4);
            case "boolean": return new ColType(TK.Bit);
            case "real": return new ColType(TK.Float, 4);
            case "double precision": return new ColType(TK.Float, 8);
            case "numeric": case "money":
                {
                    int sc = 0;
                    foreach (var r in rows) if (r[idx] is decimal m) sc = Math.Max(sc, (decimal.GetBits(m)[3] >> 16) & 0xFF);
                    // Numeric and money columns both go out as decimal with precision 38. The
                    // scale is the largest scale among the returned values, capped at 28. SQL
                    // Server instead reports a column's declared precision and scale, and sends
                    // money as its own money type.
                    return new ColType(TK.Decimal) { Scale = (byte)Math.Min(sc, 28) };
                }
            case "uuid": return new ColType(TK.Guid);
            case "bytea": return new ColType(TK.VarBinary) { Plp = rows.Any(r => r[idx] is byte[] b && b.Length > 8000) };
            case "timestamp without time zone": case "timestamp with time zone": return new ColType(TK.DateTime2);
            case "date": return new ColType(TK.Date);
            case "time without time zone": return new ColType(TK.Time);
            default: return new ColType(TK.NVarChar) { Plp = rows.Any(r => r[idx] != null && !(r[idx] is DBNull) && Text(r[idx]).Length > 4000) };
        }
    }
}

// One RPC parameter as the client sent it.
class RpcParam
{
    public string Name; public bool Output; public object Value; public NpgsqlDbType PgType; public ColType Type;
}

static class ParamReader
{
    public static RpcParam Read(TdsReader r)
    {
        var p = new RpcParam { Name = r.BVarChar() };
        p.Output = (r.U8() & 1) != 0;
        byte t = r.U8();
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: // INTN BITN FLTN MONEYN DATETIMN GUIDN
                {
                    byte max = r.U8(); int len = r.U8(); byte[] b = r.Bytes(len);
                    Fixed(p, t, max, len == 0 ? null : b);
                    break;
                }
            case 0x30: Fixed(p, 0x26, 1, r.Bytes(1)); break;
            case 0x32: Fixed(p, 0x68, 1, r.Bytes(1)); break;
            case 0x34: Fixed(p, 0x26, 2, r.Bytes(2)); break;
            case 0x38: Fixed(p, 0x26, 4, r.Bytes(4)); break;
            case 0x7F: Fixed(p, 0x26, 8, r.Bytes(8)); break;
            case 0x3B: Fixed(p, 0x6D, 4, r.Bytes(4)); break;
            case 0x3E: Fixed(p, 0x6D, 8, r.Bytes(8)); break;
            case 0x3D: Fixed(p, 0x6F, 8, r.Bytes(8)); break;
            case 0x3A: Fixed(p, 0x6F, 4, r.Bytes(4)); break;
            case 0x3C: Fixed(p, 0x6E, 8, r.Bytes(8)); break;
            case 0x7A: Fixed(p, 0x6E, 4, r.Bytes(4)); break;
            case 0x1F: p.Type = new ColType(TK.NVarChar); p.PgType = NpgsqlDbType.Text; break;
            case 0x6A: case 0x6C:
                {
                    r.U8(); byte prec = r.U8(), scale = r.U8(); int len = r.U8();
                    p.Type = new ColType(TK.Decimal) { Prec = prec, Scale = scale }; p.PgType = NpgsqlDbType.Numeric;
                    if (len > 0)
                    {
                        bool pos = r.U8() == 1; var mag = new BigInteger(r.Bytes(len - 1), isUnsigned: true);
                        decimal d = (decimal)mag / DecPow(scale);
                        p.Value = pos ? d : -d;
                    }
                    break;
                }
            case 0x28: { int len = r.U8(); p.Type = new ColType(TK.Date); p.PgType = NpgsqlDbType.Date; if (len > 0) p.Value = Days(r.Bytes(3)); break; }
            case 0x29: case 0x2A: case 0x2B:
                {
                    byte scale = r.U8(); int len = r.U8();
                    p.Type = new ColType(t == 0x29 ? TK.Time : TK.DateTime2);
                    p.PgType = t == 0x29 ? NpgsqlDbType.Time : NpgsqlDbType.Timestamp;
                    if (len == 0) break;
                    int tl = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    byte[] tb = r.Bytes(tl); long units = 0;
                    for (int i = tl - 1; i >= 0; i--) units = (units << 8) | tb[i];
                    long ticks = units * (long)Math.Pow(10, 7 - scale);
                    if (t == 0x29) { p.Value = new TimeSpan(ticks); break; }
                    var dt = Days(r.Bytes(3)).AddTicks(ticks);
                    // For datetimeoffset, this stub adds the offset minutes to the UTC date and
                    // time and keeps a plain DateTime, so the offset itself is dropped. SQL Server
                    // keeps the value together with its offset.
                    if (t == 0x2B) dt = dt.AddMinutes(r.I16());
                    p.Value = dt;
                    break;
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = r.U16(); bool text = t != 0xA5 && t != 0xAD;
                    // The five collation bytes are skipped unread. Varchar and char text is then
                    // decoded as Latin1 whatever code page the collation names, unlike SQL Server,
                    // which decodes by the collation.
                    if (text) r.Bytes(5);
                    byte[] b = max == 0xFFFF ? r.Plp() : r.UsVarBytes();
                    p.Type = new ColType(text ? TK.NVarChar : TK.VarBinary) { Plp = max == 0xFFFF };
                    p.PgType = text ? NpgsqlDbType.Text : NpgsqlDbType.Bytea;
                    if (b != null) p.Value = !text ? b : (t == 0xE7 || t == 0xEF) ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                    break;
                }
            case 0x23: case 0x63: case 0x22: // TEXT NTEXT IMAGE
                {
                    r.I32(); if (t != 0x22) r.Bytes(5);
                    int len = r.I32(); byte[] b = len < 0 ? null : r.Bytes(len);
                    p.Type = new ColType(t == 0x22 ? TK.VarBinary : TK.NVarChar) { Plp = true };
                    p.PgType = t == 0x22 ? NpgsqlDbType.Bytea : NpgsqlDbType.Text;
                    if (b != null) p.Value = t == 0x22 ? b : t == 0x63 ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                    break;
                }
            case 0xF1: // XML
                {
                    if (r.U8() != 0) { r.BVarChar(); r.BVarChar(); r.UsVarChar(); }
                    byte[] b = r.Plp();
                    p.Type = new ColType(TK.NVarChar) { Plp = true }; p.PgType = NpgsqlDbType.Text;
                    if (b != null) p.Value = Encoding.Unicode.GetString(b);
                    break;
                }
            // Any other type, such as sql_variant or a table-valued parameter, throws here, while
            // SQL Server accepts both as RPC parameters.
            default: throw new NotSupportedException($"parameter type 0x{t:X2} of {p.Name}");
        }
        return p;
    }

    static decimal DecPow(int n) { decimal d = 1; for (int i = 0; i < n; i++) d *= 10; return d; }
    static DateTime Days(byte[] b) => DateTime.MinValue.AddDays(b[0] | (b[1] << 8) | (b[2] << 16));

    static void Fixed(RpcParam p, byte t, int len, byte[] b)
    {
        switch (t)
        {
            case 0x26:
                p.Type = new ColType(TK.Int, len);
                p.PgType = len == 8 ? NpgsqlDbType.Bigint : len == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Smallint;
                if (b != null) { long v = 0; for (int i = b.Length - 1; i >= 0; i--) v = (v << 8) | b[i]; if (b.Length < 8 && len > 1) v = (v << (64 - 8 * b.Length)) >> (64 - 8 * b.Length); p.Value = len == 8 ? v : len == 4 ? (int)v : (object)(short)v; }
                break;
            case 0x68: p.Type = new ColType(TK.Bit); p.PgType = NpgsqlDbType.Boolean; if (b != null) p.Value = b[0] != 0; break;
            case 0x6D:
                p.Type = new ColType(TK.Float, len); p.PgType = len == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double;
                if (b != null) p.Value = b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                break;
            case 0x6E:
                p.Type = new ColType(TK.Decimal) { Scale = 4 }; p.PgType = NpgsqlDbType.Numeric;
                if (b != null) p.Value = (b.Length == 4 ? BitConverter.ToInt32(b) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                break;
            case 0x6F:
                p.Type = new ColType(TK.DateTime); p.PgType = NpgsqlDbType.Timestamp;
                if (b != null) p.Value = b.Length == 4
                    ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * (TimeSpan.TicksPerSecond / 300.0) / TimeSpan.TicksPerMillisecond) * TimeSpan.TicksPerMillisecond);
                break;
            case 0x24: p.Type = new ColType(TK.Guid); p.PgType = NpgsqlDbType.Uuid; if (b != null) p.Value = new Guid(b); break;
        }
    }
}
