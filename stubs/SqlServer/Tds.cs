// Stands in for SQL Server, speaking TDS in front of PostgreSQL: TDS byte reading/writing and response tokens (MS-TDS).
using System.Text;

class TdsReader
{
    readonly byte[] b; public int Pos;
    public TdsReader(byte[] data, int pos = 0) { b = data; Pos = pos; }
    public bool End => Pos >= b.Length;
    public byte Peek => b[Pos];
    public byte U8() => b[Pos++];
    public int U16() { int v = b[Pos] | (b[Pos + 1] << 8); Pos += 2; return v; }
    public short I16() => (short)U16();
    public int I32() { int v = BitConverter.ToInt32(b, Pos); Pos += 4; return v; }
    public ulong U64() { ulong v = BitConverter.ToUInt64(b, Pos); Pos += 8; return v; }
    public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, Pos, r, 0, n); Pos += n; return r; }
    public string Chars(int n) { var s = Encoding.Unicode.GetString(b, Pos, n * 2); Pos += n * 2; return s; }
    public string BVarChar() => Chars(U8());
    public string UsVarChar() => Chars(U16());
    public byte[] UsVarBytes() { int n = U16(); return n == 0xFFFF ? null : Bytes(n); }
    public byte[] Plp()
    {
        ulong total = U64();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int n = I32(); n != 0; n = I32()) ms.Write(Bytes(n));
        return ms.ToArray();
    }
    /// <summary>
    /// The headers, including any transaction descriptor the client sends, are skipped unread; SQL
    /// Server uses them to tie a request to its transaction.
    /// </summary>
    public void SkipAllHeaders() { int total = BitConverter.ToInt32(b, Pos); Pos += total; }
}

class TdsWriter
{
    readonly MemoryStream ms = new();
    public int Length => (int)ms.Length;
    public byte[] ToArray() => ms.ToArray();
    public void U8(byte v) => ms.WriteByte(v);
    public void U16(int v) { ms.WriteByte((byte)v); ms.WriteByte((byte)(v >> 8)); }
    public void U32(uint v) => ms.Write(BitConverter.GetBytes(v));
    public void I32(int v) => ms.Write(BitConverter.GetBytes(v));
    public void U64(ulong v) => ms.Write(BitConverter.GetBytes(v));
    public void Bytes(byte[] v) => ms.Write(v);
    public void BVarChar(string s) { s ??= ""; U8((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { s ??= ""; U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void BVarByte(byte[] v) { U8((byte)v.Length); Bytes(v); }

    // Token with a USHORT length prefix
    void Sized(byte token, Action<TdsWriter> body) { var t = new TdsWriter(); body(t); U8(token); U16(t.Length); Bytes(t.ToArray()); }

    public const int DONE_MORE = 1, DONE_ERROR = 2, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
    public const byte CMD_SELECT = 0xC1, CMD_INSERT = 0xC3, CMD_DELETE = 0xC4, CMD_UPDATE = 0xC5, CMD_EXEC = 0xE0, CMD_TRAN = 0xD4;

    public void Done(byte token, int status, byte curCmd, long count) { U8(token); U16(status); U16(curCmd); U64((ulong)count); }
    public void EnvChange(byte type, string newV, string oldV) => Sized(0xE3, t => { t.U8(type); t.BVarChar(newV); t.BVarChar(oldV); });
    public void EnvChangeBin(byte type, byte[] newV, byte[] oldV) => Sized(0xE3, t => { t.U8(type); t.BVarByte(newV); t.BVarByte(oldV); });
    public void LoginAck(byte[] tdsVersion, string prog, byte[] progVersion) =>
        Sized(0xAD, t => { t.U8(1); t.Bytes(tdsVersion); t.BVarChar(prog); t.Bytes(progVersion); });
    /// <summary>
    /// The state is always 1 and the line is 1 unless given, where SQL Server reports each error's
    /// own state and line.
    /// </summary>
    public void Message(bool error, int number, byte cls, string msg, string server, string proc = "", int line = 1) =>
        Sized(error ? (byte)0xAA : (byte)0xAB, t => { t.I32(number); t.U8(1); t.U8(cls); t.UsVarChar(msg); t.BVarChar(server); t.BVarChar(proc); t.I32(line); });
    public void ReturnStatus(int v) { U8(0x79); I32(v); }
    public void ReturnValue(int ordinal, string name, ColType type, object value)
    {
        U8(0xAC); U16(ordinal); BVarChar(name); U8(1); U32(0); U16(1);
        type.WriteTypeInfo(this); type.WriteValue(this, value);
    }
    public void ColMetadata(List<(string name, ColType type)> cols)
    {
        U8(0x81); U16(cols.Count);
        // Every column is sent with flags 1, marked nullable, where SQL Server reports each
        // column's real nullability.
        foreach (var (name, type) in cols) { U32(0); U16(1); type.WriteTypeInfo(this); BVarChar(name); }
    }
    public void Row(List<(string name, ColType type)> cols, object[] row)
    {
        U8(0xD1);
        for (int i = 0; i < cols.Count; i++) cols[i].type.WriteValue(this, row[i]);
    }
}
