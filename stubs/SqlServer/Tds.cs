// Stand-in for SQL Server (TDS over SQLite) used to run the project here.
// TDS 7.4 framing, the tokens the server sends and the parameter values SqlClient sends.
using System.Buffers.Binary;
using System.Data.SqlTypes;
using System.Text;

namespace SqlServerStandIn;

sealed record Message(byte Type, byte Status, byte[] Data);

/// <summary>Reads and writes TDS packets on one client connection.</summary>
sealed class TdsStream
{
    readonly Stream _s;
    public int PacketSize = 4096;
    public ushort Spid;

    public TdsStream(Stream s) { _s = s; }

    bool ReadExact(byte[] buf, int count)
    {
        int got = 0;
        while (got < count)
        {
            int n = _s.Read(buf, got, count - got);
            if (n <= 0) return false;
            got += n;
        }
        return true;
    }

    /// <summary>Next whole message (all packets up to end-of-message); null when the client has gone.</summary>
    public Message Read()
    {
        var header = new byte[8];
        using var ms = new MemoryStream();
        byte type = 0, status = 0;
        bool first = true;
        while (true)
        {
            if (!ReadExact(header, 8)) return null;
            int len = (header[2] << 8) | header[3];
            var body = new byte[len - 8];
            if (!ReadExact(body, body.Length)) return null;
            if (first) { type = header[0]; status = header[1]; first = false; }
            ms.Write(body);
            if ((header[1] & 0x01) != 0) break;
        }
        return new Message(type, status, ms.ToArray());
    }

    public void Write(byte type, byte[] data)
    {
        int max = PacketSize - 8, pos = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - pos);
            var packet = new byte[n + 8];
            packet[0] = type;
            packet[1] = (byte)(pos + n >= data.Length ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)(n + 8));
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(4), Spid);
            packet[6] = id++;
            Buffer.BlockCopy(data, pos, packet, 8, n);
            _s.Write(packet);
            pos += n;
        } while (pos < data.Length);
        _s.Flush();
    }
}

/// <summary>Builds the token stream of one response.</summary>
sealed class TokenWriter
{
    readonly MemoryStream _ms = new();
    readonly BinaryWriter _w;
    int _lastDone = -1;
    public int PacketData = 4088;   // packet size less the 8-byte header
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS

    public TokenWriter() { _w = new BinaryWriter(_ms, Encoding.Unicode); }

    public byte[] ToArray() => _ms.ToArray();
    public bool Empty => _ms.Length == 0;

    void BVarChar(BinaryWriter w, string s) { s ??= ""; w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
    void UsVarChar(BinaryWriter w, string s) { s ??= ""; w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

    void Token(byte token, Action<BinaryWriter> body)
    {
        using var ms = new MemoryStream();
        using var w = new BinaryWriter(ms, Encoding.Unicode);
        body(w);
        w.Flush();
        _w.Write(token);
        _w.Write((ushort)ms.Length);
        _w.Write(ms.ToArray());
    }

    public void EnvChange(byte type, string newValue, string oldValue) =>
        Token(0xE3, w => { w.Write(type); BVarChar(w, newValue); BVarChar(w, oldValue); });

    public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue) =>
        Token(0xE3, w =>
        {
            w.Write(type);
            w.Write((byte)(newValue?.Length ?? 0)); if (newValue != null) w.Write(newValue);
            w.Write((byte)(oldValue?.Length ?? 0)); if (oldValue != null) w.Write(oldValue);
        });

    public void LoginAck() => Token(0xAD, w =>
    {
        w.Write((byte)1);                                  // SQL_TSQL
        w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });     // TDS 7.4
        BVarChar(w, "Microsoft SQL Server");
        w.Write(new byte[] { 16, 0, 0x03, 0xE8 });          // 16.0.1000
    });

    public void Info(int number, string message) => Message(0xAB, number, 0, message);
    public void Error(int number, string message) => Message(0xAA, number, 16, message);

    void Message(byte token, int number, byte cls, string message) => Token(token, w =>
    {
        w.Write(number);
        w.Write((byte)1);
        w.Write(cls);
        UsVarChar(w, message);
        BVarChar(w, "standin");
        BVarChar(w, "");
        w.Write(1);
    });

    public const ushort DoneMore = 0x01, DoneError = 0x02, DoneInXact = 0x04, DoneCount = 0x10, DoneAttn = 0x20;

    /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).</summary>
    public void Done(byte token, ushort status, ushort curCmd, long count)
    {
        _w.Write(token);
        _lastDone = (int)_ms.Position;
        _w.Write(status);
        _w.Write(curCmd);
        _w.Write(count);
    }

    /// <summary>Clears the MORE bit of the last DONE written (the end of a batch).</summary>
    public void FinishBatch()
    {
        if (_lastDone < 0) { Done(0xFD, 0, 0, 0); return; }
        _w.Flush();
        var buf = _ms.GetBuffer();
        buf[_lastDone] = (byte)(buf[_lastDone] & ~DoneMore);
    }

    public void ReturnStatus(int value) { _w.Write((byte)0x79); _w.Write(value); }

    // ---------- result sets ----------
    public void ColMetadata(IList<string> names, IList<Wire> types)
    {
        _w.Write((byte)0x81);
        _w.Write((ushort)names.Count);
        for (int i = 0; i < names.Count; i++)
        {
            _w.Write((uint)0);            // user type
            _w.Write((ushort)0x0001);     // nullable
            var t = types[i];
            _w.Write(t.Token);
            switch (t.Token)
            {
                case 0x26 or 0x68 or 0x6D or 0x6F or 0x24: _w.Write(t.Len); break;
                case 0x6A: _w.Write(t.Len); _w.Write(t.Precision); _w.Write(t.Scale); break;
                case 0x28: break;
                case 0x29 or 0x2A: _w.Write((byte)7); break;
                case 0xE7: _w.Write(t.Max ? (ushort)0xFFFF : (ushort)8000); _w.Write(Collation); break;
                case 0xA5: _w.Write((ushort)0xFFFF); break;
            }
            BVarChar(_w, names[i]);
        }
    }

    public void Row(object[] values, IList<Wire> types)
    {
        _w.Write((byte)0xD1);
        for (int i = 0; i < values.Length; i++) Value(values[i], types[i]);
    }

    static readonly DateTime Base1900 = new(1900, 1, 1);

    void Value(object v, Wire t)
    {
        bool isNull = v == null;
        switch (t.Token)
        {
            case 0x26:
                if (isNull) { _w.Write((byte)0); return; }
                _w.Write(t.Len);
                switch (t.Len)
                {
                    case 1: _w.Write(Convert.ToByte(v)); break;
                    case 2: _w.Write(Convert.ToInt16(v)); break;
                    case 4: _w.Write(Convert.ToInt32(v)); break;
                    default: _w.Write(Convert.ToInt64(v)); break;
                }
                return;
            case 0x68:
                if (isNull) { _w.Write((byte)0); return; }
                _w.Write((byte)1); _w.Write((bool)v ? (byte)1 : (byte)0); return;
            case 0x6D:
                if (isNull) { _w.Write((byte)0); return; }
                _w.Write((byte)8); _w.Write(Convert.ToDouble(v)); return;
            case 0x6A:
            {
                if (isNull) { _w.Write((byte)0); return; }
                var sd = Conv.ToSqlDecimal((decimal)v, t.Precision, t.Scale);
                _w.Write(t.Len);
                _w.Write(sd.IsPositive ? (byte)1 : (byte)0);
                var data = sd.Data;
                for (int k = 0; k < (t.Len - 1) / 4; k++) _w.Write(data[k]);
                return;
            }
            case 0x28:
            {
                if (isNull) { _w.Write((byte)0); return; }
                int days = (((DateTime)v).Date - DateTime.MinValue).Days;
                _w.Write((byte)3); _w.Write((byte)days); _w.Write((byte)(days >> 8)); _w.Write((byte)(days >> 16));
                return;
            }
            case 0x6F:
            {
                if (isNull) { _w.Write((byte)0); return; }
                var d = (DateTime)v;
                int days = (d.Date - Base1900).Days;
                uint ticks = (uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                _w.Write((byte)8); _w.Write(days); _w.Write(ticks);
                return;
            }
            case 0x29 or 0x2A:
            {
                if (isNull) { _w.Write((byte)0); return; }
                var d = (DateTime)v;
                long ticks = d.TimeOfDay.Ticks;
                _w.Write((byte)(t.Token == 0x29 ? 5 : 8));
                for (int k = 0; k < 5; k++) _w.Write((byte)(ticks >> (8 * k)));
                if (t.Token == 0x2A)
                {
                    int days = (d.Date - DateTime.MinValue).Days;
                    _w.Write((byte)days); _w.Write((byte)(days >> 8)); _w.Write((byte)(days >> 16));
                }
                return;
            }
            case 0x24:
                if (isNull) { _w.Write((byte)0); return; }
                _w.Write((byte)16); _w.Write(((Guid)v).ToByteArray()); return;
            case 0xE7:
            {
                byte[] bytes = isNull ? null : Encoding.Unicode.GetBytes((string)v);
                if (t.Max) Plp(bytes);
                else if (bytes == null) _w.Write((ushort)0xFFFF);
                else { _w.Write((ushort)bytes.Length); _w.Write(bytes); }
                return;
            }
            case 0xA5: Plp(isNull ? null : (byte[])v); return;
        }
    }

    void Plp(byte[] bytes)
    {
        if (bytes == null) { _w.Write(ulong.MaxValue); return; }
        _w.Write((ulong)bytes.Length);
        // each chunk ends where its packet ends: SqlClient reads a chunk's chars without heeding packet headers
        for (int pos = 0, n; pos < bytes.Length; pos += n)
        {
            n = Math.Min(bytes.Length - pos, PacketData - (int)((_ms.Position + 4) % PacketData));
            _w.Write((uint)n); _w.Write(bytes, pos, n);
        }
        _w.Write((uint)0);
    }
}

/// <summary>How a result column goes on the wire.</summary>
sealed class Wire
{
    public byte Token, Len, Precision, Scale; public bool Max;

    public static Wire For(SqlType t, bool max) => t.Kind switch
    {
        Kind.Int => new Wire { Token = 0x26, Len = 4 },
        Kind.BigInt => new Wire { Token = 0x26, Len = 8 },
        Kind.SmallInt => new Wire { Token = 0x26, Len = 2 },
        Kind.TinyInt => new Wire { Token = 0x26, Len = 1 },
        Kind.Bit => new Wire { Token = 0x68, Len = 1 },
        Kind.Float or Kind.Real => new Wire { Token = 0x6D, Len = 8 },
        Kind.Decimal => new Wire
        {
            Token = 0x6A, Precision = t.Precision, Scale = t.Scale,
            Len = (byte)(t.Precision <= 9 ? 5 : t.Precision <= 19 ? 9 : t.Precision <= 28 ? 13 : 17)
        },
        Kind.Date => new Wire { Token = 0x28 },
        Kind.DateTime => new Wire { Token = 0x6F, Len = 8 },
        Kind.DateTime2 => new Wire { Token = 0x2A },
        Kind.Time => new Wire { Token = 0x29 },
        Kind.Guid => new Wire { Token = 0x24, Len = 16 },
        Kind.VarBinary => new Wire { Token = 0xA5, Max = true },
        _ => new Wire { Token = 0xE7, Max = max }
    };
}

/// <summary>Reads the pieces of a client request.</summary>
sealed class TdsReader
{
    readonly byte[] _b;
    public int Pos;
    public TdsReader(byte[] b, int pos = 0) { _b = b; Pos = pos; }
    public bool More => Pos < _b.Length;
    public byte Peek => _b[Pos];
    public byte U8() => _b[Pos++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(_b.AsSpan(Pos)); Pos += 2; return v; }
    public uint U32() { var v = BinaryPrimitives.ReadUInt32LittleEndian(_b.AsSpan(Pos)); Pos += 4; return v; }
    public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(_b.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var v = _b.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
    public string Ucs2(int chars) { var s = Encoding.Unicode.GetString(_b, Pos, chars * 2); Pos += chars * 2; return s; }
    public string BVarChar() => Ucs2(U8());

    public void SkipAllHeaders()
    {
        if (_b.Length - Pos < 4) return;
        uint total = BinaryPrimitives.ReadUInt32LittleEndian(_b.AsSpan(Pos));
        Pos += (int)total;
    }

    /// <summary>One RPC parameter value with the T-SQL type its TYPE_INFO tells.</summary>
    public (object Value, SqlType Type) ParamValue()
    {
        byte tok = U8();
        int len = 0; byte prec = 0, scale = 0; bool plp = false; byte[] coll = null;
        switch (tok)
        {
            case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24: len = U8(); break;
            case 0x6A or 0x6C or 0x37 or 0x3F: len = U8(); prec = U8(); scale = U8(); break;
            case 0x28: break;
            case 0x29 or 0x2A or 0x2B: scale = U8(); break;
            case 0xE7 or 0xA7 or 0xEF or 0xAF: len = U16(); coll = Bytes(5); plp = len == 0xFFFF; break;
            case 0xA5 or 0xAD: len = U16(); plp = len == 0xFFFF; break;
            case 0xF1: if (U8() != 0) { BVarChar(); BVarChar(); Ucs2(U16()); } plp = true; break;
            case 0x30 or 0x32: len = 1; break;
            case 0x34: len = 2; break;
            case 0x38 or 0x3B or 0x3A or 0x7A: len = 4; break;
            case 0x7F or 0x3E or 0x3D or 0x3C: len = 8; break;
            case 0x1F: len = 0; break;
            default: throw new SqlError(8009, $"The stand-in does not read parameters of TDS type 0x{tok:X2}.");
        }
        // the value
        byte[] data;
        bool fixedLen = tok is 0x30 or 0x32 or 0x34 or 0x38 or 0x3B or 0x3A or 0x7A or 0x7F or 0x3E or 0x3D or 0x3C or 0x1F;
        if (plp)
        {
            ulong total = U64();
            if (total == ulong.MaxValue) data = null;
            else
            {
                using var ms = new MemoryStream();
                while (true) { uint chunk = U32(); if (chunk == 0) break; ms.Write(Bytes((int)chunk)); }
                data = ms.ToArray();
            }
        }
        else if (fixedLen) data = Bytes(len);
        else if (tok is 0xE7 or 0xA7 or 0xEF or 0xAF or 0xA5 or 0xAD)
        {
            ushort n = U16();
            data = n == 0xFFFF ? null : Bytes(n);
        }
        else
        {
            byte n = U8();
            data = n == 0 ? null : Bytes(n);
        }
        SqlType type = tok switch
        {
            0x26 or 0x30 or 0x34 or 0x38 or 0x7F => len switch { 1 => new SqlType(Kind.TinyInt), 2 => new SqlType(Kind.SmallInt), 8 => SqlType.BigInt, _ => SqlType.Int },
            0x68 or 0x32 => SqlType.Bit,
            0x6D or 0x3B or 0x3E => SqlType.Float,
            0x6E or 0x3C or 0x7A => new SqlType(Kind.Decimal, 0, 19, 4),
            0x6A or 0x6C or 0x37 or 0x3F => new SqlType(Kind.Decimal, 0, prec, scale),
            0x6F or 0x3D or 0x3A => SqlType.DateTime,
            0x28 => SqlType.Date,
            0x29 => new SqlType(Kind.Time),
            0x2A or 0x2B => SqlType.DateTime2,
            0x24 => SqlType.Guid,
            0xE7 or 0xEF or 0xA7 or 0xAF or 0xF1 => plp ? SqlType.NVarCharMax : new SqlType(Kind.NVarChar, tok is 0xE7 or 0xEF ? len / 2 : len),
            0xA5 or 0xAD => SqlType.VarBinaryMax,
            _ => SqlType.Unknown
        };
        if (data == null) return (null, type);
        object v = tok switch
        {
            0x26 or 0x30 or 0x34 or 0x38 or 0x7F => data.Length switch
            {
                1 => (long)data[0], 2 => (long)BitConverter.ToInt16(data), 4 => (long)BitConverter.ToInt32(data), _ => BitConverter.ToInt64(data)
            },
            0x68 or 0x32 => data[0] != 0,
            0x6D or 0x3B or 0x3E => data.Length == 4 ? BitConverter.ToSingle(data) : BitConverter.ToDouble(data),
            0x6E or 0x3C or 0x7A => data.Length == 4 ? BitConverter.ToInt32(data) / 10000m
                : (((long)BitConverter.ToInt32(data, 0) << 32) | BitConverter.ToUInt32(data, 4)) / 10000m,
            0x6A or 0x6C or 0x37 or 0x3F => Decimal(data, prec, scale),
            0x6F or 0x3D or 0x3A => data.Length == 4
                ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(data, 0)).AddMinutes(BitConverter.ToUInt16(data, 2))
                : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(data, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(data, 4) / 0.3)),
            0x28 => DateTime.MinValue.AddDays(data[0] | (data[1] << 8) | (data[2] << 16)),
            0x29 => new DateTime(1900, 1, 1) + TimeOf(data, data.Length, scale),
            0x2A => DateOf(data, data.Length - 3) + TimeOf(data, data.Length - 3, scale),
            0x2B => (DateOf(data, data.Length - 5) + TimeOf(data, data.Length - 5, scale)).AddMinutes(BitConverter.ToInt16(data, data.Length - 2)),
            0x24 => new Guid(data),
            0xE7 or 0xEF or 0xF1 => Encoding.Unicode.GetString(data),
            0xA7 or 0xAF => ((coll?[3] ?? 0) & 0x04) != 0 ? Encoding.UTF8.GetString(data) : Encoding.Latin1.GetString(data),
            0xA5 or 0xAD => data,
            _ => null
        };
        return (v, type);
    }

    static decimal Decimal(byte[] d, byte prec, byte scale)
    {
        var ints = new int[4];
        for (int k = 0; k < 4 && 1 + k * 4 < d.Length; k++) ints[k] = BitConverter.ToInt32(d, 1 + k * 4);
        return new SqlDecimal(prec, scale, d[0] == 1, ints).Value;
    }

    static TimeSpan TimeOf(byte[] d, int len, byte scale)
    {
        long v = 0;
        for (int k = len - 1; k >= 0; k--) v = (v << 8) | d[k];
        for (int k = scale; k < 7; k++) v *= 10;
        return new TimeSpan(v);
    }

    static DateTime DateOf(byte[] d, int at) => DateTime.MinValue.AddDays(d[at] | (d[at + 1] << 8) | (d[at + 2] << 16));
}
