// Stand-in for Microsoft SQL Server: TDS packet framing, and the byte-level reader and writer
// used for the messages of the Tabular Data Stream protocol (MS-TDS).
using System.Buffers.Binary;
using System.Text;

namespace SqlServerStandIn;

/// <summary>A whole client message: the packets of one request put together.</summary>
sealed record TdsMessage(byte Type, byte Status, byte[] Data);

static class PacketType
{
    public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, TransactionManager = 14, Login7 = 16, PreLogin = 18;
}

static class TdsPackets
{
    /// <summary>Reads packets until the end-of-message flag; null when the client has gone.</summary>
    public static async Task<TdsMessage> ReadMessageAsync(Stream s, CancellationToken ct)
    {
        var header = new byte[8];
        var data = new MemoryStream();
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            if (!await ReadExactlyAsync(s, header, ct)) return null;
            int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            if (length < 8) throw new InvalidDataException("bad TDS packet length");
            var body = new byte[length - 8];
            if (!await ReadExactlyAsync(s, body, ct)) return null;
            if (first) { type = header[0]; status = header[1]; }
            data.Write(body);
            if ((header[1] & 0x01) != 0) return new TdsMessage(type, status, data.ToArray());
        }
    }

    static async Task<bool> ReadExactlyAsync(Stream s, byte[] buf, CancellationToken ct)
    {
        for (int got = 0; got < buf.Length;)
        {
            int n = await s.ReadAsync(buf.AsMemory(got), ct);
            if (n == 0) return false;
            got += n;
        }
        return true;
    }
}

/// <summary>Reads the little-endian fields of a request.</summary>
sealed class TdsReader(byte[] data, int pos = 0)
{
    public int Pos = pos;
    public int Left => data.Length - Pos;
    public byte U8() => data[Pos++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(Pos)); Pos += 2; return v; }
    public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(Pos)); Pos += 4; return v; }
    public uint U32() => (uint)I32();
    public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var v = data.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
    public string Ucs2(int chars) { var v = Encoding.Unicode.GetString(data, Pos, chars * 2); Pos += chars * 2; return v; }
    public string BVarChar() => Ucs2(U8());
    public string UsVarChar() => Ucs2(U16());

    /// <summary>ALL_HEADERS (query notifications, transaction descriptor, trace): skipped.</summary>
    public void SkipAllHeaders()
    {
        int total = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(Pos));
        if (total >= 4 && total <= Left) Pos += total;
    }
}

/// <summary>Builds a server reply and sends it as TDS packets of the negotiated size.</summary>
sealed class TdsWriter(Stream stream)
{
    byte[] _buf = new byte[16384];
    int _len;
    byte _packetId = 1;
    public int PacketSize = 4096;
    public ushort Spid;

    public int Length => _len;

    Span<byte> Take(int n)
    {
        if (_len + n > _buf.Length) Array.Resize(ref _buf, Math.Max(_buf.Length * 2, _len + n));
        var span = _buf.AsSpan(_len, n);
        _len += n;
        return span;
    }

    public void U8(int v) => Take(1)[0] = (byte)v;
    public void U16(int v) => BinaryPrimitives.WriteUInt16LittleEndian(Take(2), (ushort)v);
    public void I32(int v) => BinaryPrimitives.WriteInt32LittleEndian(Take(4), v);
    public void U32(uint v) => BinaryPrimitives.WriteUInt32LittleEndian(Take(4), v);
    public void I64(long v) => BinaryPrimitives.WriteInt64LittleEndian(Take(8), v);
    public void U64(ulong v) => BinaryPrimitives.WriteUInt64LittleEndian(Take(8), v);
    public void Bytes(ReadOnlySpan<byte> b) => b.CopyTo(Take(b.Length));
    public void Ucs2(string s) => Encoding.Unicode.GetBytes(s, Take(s.Length * 2));
    public void BVarChar(string s) { s ??= ""; if (s.Length > 255) s = s[..255]; U8(s.Length); Ucs2(s); }
    public void UsVarChar(string s) { s ??= ""; if (s.Length > 65535) s = s[..65535]; U16(s.Length); Ucs2(s); }

    /// <summary>Starts a token with a USHORT length; EndToken fills the length in.</summary>
    public int BeginToken(byte token) { U8(token); U16(0); return _len; }
    public void EndToken(int start) => BinaryPrimitives.WriteUInt16LittleEndian(_buf.AsSpan(start - 2), (ushort)(_len - start));

    /// <summary>Sends the full packets built so far; with last, everything, the final packet flagged end-of-message.</summary>
    public async Task SendAsync(bool last, byte type = PacketType.Reply)
    {
        int max = PacketSize - 8, off = 0;
        var outBuf = new MemoryStream();
        while (true)
        {
            int rest = _len - off;
            if (!last && rest <= max) break;
            int n = Math.Min(rest, max);
            bool eom = last && n == rest;
            outBuf.Write([type, (byte)(eom ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(Spid >> 8), (byte)Spid, _packetId++, 0]);
            outBuf.Write(_buf, off, n);
            off += n;
            if (eom) break;
        }
        Buffer.BlockCopy(_buf, off, _buf, 0, _len - off);
        _len -= off;
        if (last) _packetId = 1;
        await stream.WriteAsync(outBuf.GetBuffer().AsMemory(0, (int)outBuf.Length));
        if (last) await stream.FlushAsync();
    }

    /// <summary>Sends what is built when it has grown large (long result sets).</summary>
    public Task SendIfLargeAsync() => _len > 256 * 1024 ? SendAsync(false) : Task.CompletedTask;

    /// <summary>Drops what was built after mark (a row that failed half-way).</summary>
    public void Truncate(int mark) => _len = Math.Min(_len, mark);
}
