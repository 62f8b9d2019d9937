// Stand-in for SQL Server: the part of TDS 7.4 that Mono's System.Data.SqlClient speaks
// (pre-login without encryption, login, SQL batch, RPC sp_executesql, transaction requests, attention).
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Serves one client connection over TDS: Read joins packets into one message, Run dispatches on
/// its type, batches and sp_executesql calls run through Database.ExecuteBatch, and replies are
/// built as tokens in a W buffer that Send cuts into packets of packetSize. The session's one
/// Database holds its transaction and current database, and it is disposed when the socket closes.
/// </summary>
class W
{
    readonly MemoryStream ms = new();
    readonly BinaryWriter w;
    public W() { w = new BinaryWriter(ms); }
    public long Length => ms.Length;
    public byte[] ToArray() => ms.ToArray();
    public W B(byte v) { w.Write(v); return this; }
    public W U16(int v) { w.Write((ushort)v); return this; }
    public W I32(int v) { w.Write(v); return this; }
    public W U32(uint v) { w.Write(v); return this; }
    public W I64(long v) { w.Write(v); return this; }
    public W Bytes(byte[] v) { w.Write(v); return this; }
    public W BVarChar(string s) { B((byte)s.Length); return Bytes(Encoding.Unicode.GetBytes(s)); }
    public W UsVarChar(string s) { U16(s.Length); return Bytes(Encoding.Unicode.GetBytes(s)); }
    public W BVarByte(byte[] b) { B((byte)b.Length); return Bytes(b); }
}

class Tds
{
    public const string VersionString = "11.0.2100.60";
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;

    readonly NetworkStream s;
    readonly int spid;
    int packetSize = 4096;
    Database db;
    string loginDb;
    long txCounter;
    byte[] txDesc = new byte[8];

    public Tds(TcpClient client, int spid) { s = client.GetStream(); this.spid = spid; }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, d) = Read();
                if (type == 0) return;
                if ((status & 0x08) != 0 && db != null) ResetConnection();
                var w = new W();
                switch (type)
                {
                    case 0x12: PreLogin(w); break;
                    case 0x10: if (!Login(d, w)) { Send(w); return; } break;
                    case 0x01:
                        int hl = BinaryPrimitives.ReadInt32LittleEndian(d);
                        WriteResults(w, db.ExecuteBatch(Encoding.Unicode.GetString(d, hl, d.Length - hl), new()), false);
                        break;
                    case 0x03: Rpc(d, w); break;
                    case 0x0E: TransactionRequest(d, w); break;
                    // Attention is answered at once: a batch runs to completion before the next
                    // message is read, so nothing is left to cancel.
                    case 0x06: Done(w, 0xFD, DoneAttn, 0, 0); break;
                    default: Error(w, 50000, $"TDS message type {type} is not supported by the stand-in."); Done(w, 0xFD, DoneError, 0, 0); break;
                }
                Send(w);
            }
        }
        catch (Exception e) when (e is IOException or SocketException or EndOfStreamException) { }
        catch (Exception e) { Console.Error.WriteLine("session error: " + e); }
        finally { db?.Dispose(); s.Dispose(); }
    }

    (byte type, byte status, byte[] data) Read()
    {
        var data = new MemoryStream();
        var h = new byte[8];
        byte type, status;
        do
        {
            if (!ReadFully(h)) return (0, 0, null);
            type = h[0]; status = h[1];
            var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(h.AsSpan(2)) - 8];
            if (!ReadFully(body)) return (0, 0, null);
            data.Write(body);
        } while ((status & 0x01) == 0);
        return (type, status, data.ToArray());
    }

    bool ReadFully(byte[] b)
    {
        for (int n = 0; n < b.Length;)
        {
            int r = s.Read(b, n, b.Length - n);
            if (r <= 0) return false;
            n += r;
        }
        return true;
    }

    void Send(W w)
    {
        var payload = w.ToArray();
        int max = packetSize - 8, id = 1;
        for (int off = 0; off == 0 || off < payload.Length; off += max)
        {
            int len = Math.Min(max, payload.Length - off);
            var p = new byte[len + 8];
            p[0] = 0x04; p[1] = (byte)(off + len >= payload.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(p.AsSpan(2), (ushort)(len + 8));
            BinaryPrimitives.WriteUInt16BigEndian(p.AsSpan(4), (ushort)spid);
            p[6] = (byte)id++;
            Array.Copy(payload, off, p, 8, len);
            s.Write(p);
            if (len == 0) break;
        }
    }

    static void PreLogin(W w)
    {
        // options: VERSION, ENCRYPTION = NOT_SUP, INSTOPT, MARS = off
        var data = new byte[] { 11, 0, 0x08, 0x34, 0, 0, /*enc*/ 2, /*inst*/ 0, /*mars*/ 0 };
        int off = 4 * 5 + 1;
        w.B(0).U16BE(off).U16BE(6).B(1).U16BE(off + 6).U16BE(1).B(2).U16BE(off + 7).U16BE(1).B(4).U16BE(off + 8).U16BE(1).B(0xFF).Bytes(data);
    }

    bool Login(byte[] d, W w)
    {
        string Str(int at) => Encoding.Unicode.GetString(d, BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(at)), BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(at + 2)) * 2);
        // Only the database name is read from the login; user name and password are never checked,
        // so any credentials connect, where SQL Server authenticates them.
        loginDb = Str(68);
        if (loginDb == "") loginDb = "master";
        try { db = new Database(loginDb); }
        catch (Exception e)
        {
            Error(w, 4060, $"Cannot open database \"{loginDb}\" requested by the login. {e.Message}");
            Done(w, 0xFD, DoneError, 0, 0);
            return false;
        }
        EnvStr(w, 1, loginDb, "master");
        w.B(0xE3).U16(3 + Collation.Length).B(7).BVarByte(Collation).B(0);
        EnvStr(w, 2, "us_english", "");
        var prog = "Microsoft SQL Server";
        w.B(0xAD).U16(1 + 4 + 1 + prog.Length * 2 + 4).B(1).Bytes(new byte[] { 0x74, 0, 0, 4 }).BVarChar(prog).Bytes(new byte[] { 11, 0, 0x08, 0x34 });
        // The packet size stays 4096 whatever the client asked for in its login, where SQL Server
        // agrees to the requested size.
        EnvStr(w, 4, packetSize.ToString(), packetSize.ToString());
        Done(w, 0xFD, 0, 0, 0);
        return true;
    }

    /// <summary>
    /// Only an open transaction is rolled back and the login database reopened, while SQL Server's
    /// connection reset also clears the rest of the session state.
    /// </summary>
    void ResetConnection()
    {
        if (db.InTransaction) db.Transaction("ROLLBACK");
        if (db.Name != loginDb) { db.Dispose(); db = new Database(loginDb); }
    }

    static void EnvStr(W w, byte type, string nv, string ov) => w.B(0xE3).U16(3 + 2 * (nv.Length + ov.Length)).B(type).BVarChar(nv).BVarChar(ov);
    static void EnvBin(W w, byte type, byte[] nv, byte[] ov) => w.B(0xE3).U16(3 + nv.Length + ov.Length).B(type).BVarByte(nv).BVarByte(ov);
    static void Done(W w, byte token, ushort status, byte curCmd, long count) => w.B(token).U16(status).U16(curCmd).I64(count);

    static void Error(W w, int number, string msg)
    {
        var server = "sqlserver-standin";
        w.B(0xAA).U16(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + server.Length * 2 + 1 + 4)
         .I32(number).B(1).B(16).UsVarChar(msg).BVarChar(server).BVarChar("").I32(1);
    }

    void WriteResults(W w, List<StmtResult> results, bool rpc)
    {
        byte token = rpc ? (byte)0xFF : (byte)0xFD;
        bool failed = false;
        for (int k = 0; k < results.Count; k++)
        {
            var r = results[k];
            ushort more = rpc || k < results.Count - 1 ? DoneMore : (ushort)0;
            if (r.NewDatabase != null) EnvStr(w, 1, r.NewDatabase, loginDb);
            if (r.Error != null) { failed = true; Error(w, r.ErrorNumber, r.Error); Done(w, token, (ushort)(DoneError | more), 0, 0); continue; }
            if (r.Set != null) WriteSet(w, r.Set);
            Done(w, token, (ushort)((r.Count != null ? DoneCount : 0) | more), r.CurCmd, r.Count ?? 0);
        }
        if (rpc) { w.B(0x79).I32(failed ? -6 : 0); Done(w, 0xFE, failed ? DoneError : (ushort)0, 0, 0); }
        else if (results.Count == 0) Done(w, 0xFD, 0, 0, 0);
    }

    static void WriteSet(W w, ResultSet set)
    {
        w.B(0x81).U16(set.Columns.Count);
        foreach (var c in set.Columns)
        {
            // Each column is marked nullable with user type 0, and decimals always claim precision
            // 38, where SQL Server reports the column's real nullability and precision.
            w.U32(0).U16(0x0001);
            switch (c.Type)
            {
                case ColType.Int: w.B(0x26).B(4); break;
                case ColType.BigInt: w.B(0x26).B(8); break;
                case ColType.Bit: w.B(0x68).B(1); break;
                case ColType.Float: w.B(0x6D).B(8); break;
                case ColType.Decimal: w.B(0x6A).B(17).B(38).B(c.Scale); break;
                case ColType.NVarChar: w.B(0xE7).U16(c.Max ? 0xFFFF : 8000).Bytes(Collation); break;
                case ColType.VarBinary: w.B(0xA5).U16(c.Max ? 0xFFFF : 8000); break;
                case ColType.DateTime: w.B(0x6F).B(8); break;
                case ColType.Guid: w.B(0x24).B(16); break;
            }
            w.BVarChar(c.Name);
        }
        foreach (var row in set.Rows)
        {
            w.B(0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                var c = set.Columns[i]; var v = row[i];
                if (c.Type is ColType.NVarChar or ColType.VarBinary)
                {
                    var b = v == null ? null : v is byte[] bb ? bb : Encoding.Unicode.GetBytes((string)v);
                    if (!c.Max) { if (b == null) w.U16(0xFFFF); else w.U16(b.Length).Bytes(b); }
                    else if (b == null) w.I64(-1);
                    else { w.I64(b.Length); if (b.Length > 0) w.U32((uint)b.Length).Bytes(b); w.U32(0); }
                    continue;
                }
                if (v == null) { w.B(0); continue; }
                switch (v)
                {
                    case int x: w.B(4).I32(x); break;
                    case long x: w.B(8).I64(x); break;
                    case bool x: w.B(1).B(x ? (byte)1 : (byte)0); break;
                    case double x: w.B(8).Bytes(BitConverter.GetBytes(x)); break;
                    case Guid x: w.B(16).Bytes(x.ToByteArray()); break;
                    case DateTime x:
                        int days = (x.Date - new DateTime(1900, 1, 1)).Days;
                        uint ticks = (uint)Math.Round(x.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                        if (ticks >= 300u * 86400) { days++; ticks = 0; }
                        w.B(8).I32(days).U32(ticks);
                        break;
                    case decimal x:
                        var mag = BigInteger.Parse(Math.Abs(decimal.Round(x, c.Scale)).ToString("F" + c.Scale, System.Globalization.CultureInfo.InvariantCulture).Replace(".", ""));
                        var bytes = new byte[16];
                        mag.TryWriteBytes(bytes, out _, isUnsigned: true);
                        w.B(17).B(x < 0 ? (byte)0 : (byte)1).Bytes(bytes);
                        break;
                }
            }
        }
    }

    void Rpc(byte[] d, W w)
    {
        int p = BinaryPrimitives.ReadInt32LittleEndian(d);
        int nameLen = U16(d, ref p);
        string proc = nameLen == 0xFFFF ? (U16(d, ref p) == 10 ? "sp_executesql" : "procedure id") : Ucs2(d, ref p, nameLen);
        p += 2; // option flags
        var prms = new List<KeyValuePair<string, object>>();
        string missing = null;
        try
        {
            while (p < d.Length && d[p] != 0x80 && d[p] != 0xFF)
            {
                string name = Ucs2(d, ref p, d[p++]);
                bool isDefault = (d[p++] & 0x02) != 0; // a SqlParameter whose Value is null is sent "default", i.e. not supplied
                prms.Add(new(name, ReadValue(d, ref p)));
                if (isDefault && missing == null) missing = name;
            }
        }
        catch (NotSupportedException e) { Error(w, 50000, e.Message); Done(w, 0xFD, DoneError, 0, 0); return; }
        // Only sp_executesql runs, by name or by procedure id 10; every other procedure, system
        // ones included, fails with error 2812.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && !proc.Equals("dbo.sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            Console.Error.WriteLine($"statement failed: exec {proc}\n  no stored procedures in the stand-in");
            Error(w, 2812, $"Could not find stored procedure '{proc}'.");
            Done(w, 0xFE, DoneError, 0, 0);
            return;
        }
        if (missing != null)
        {
            Console.Error.WriteLine($"statement failed: {prms[0].Value}\n  parameter {missing} was not supplied");
            Error(w, 8178, $"The parameterized query expects the parameter '{missing}', which was not supplied.");
            Done(w, 0xFE, DoneError, 0, 0);
            return;
        }
        WriteResults(w, db.ExecuteBatch((string)prms[0].Value, prms.Skip(2).ToList()), true);
    }

    static int U16(byte[] d, ref int p) { int v = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(p)); p += 2; return v; }
    static string Ucs2(byte[] d, ref int p, int chars) { var s = Encoding.Unicode.GetString(d, p, chars * 2); p += chars * 2; return s; }

    static object ReadValue(byte[] d, ref int p)
    {
        byte type = d[p++];
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: // INTN BITN FLTN DATETIMN GUID
            {
                p++; // max length
                int len = d[p++];
                var v = d.AsSpan(p, len); p += len;
                if (len == 0) return null;
                return type switch
                {
                    0x26 => len switch { 1 => (long)v[0], 2 => BinaryPrimitives.ReadInt16LittleEndian(v), 4 => BinaryPrimitives.ReadInt32LittleEndian(v), _ => BinaryPrimitives.ReadInt64LittleEndian(v) },
                    0x68 => (object)(v[0] != 0),
                    0x6D => len == 4 ? BinaryPrimitives.ReadSingleLittleEndian(v) : BinaryPrimitives.ReadDoubleLittleEndian(v),
                    0x6F => len == 4 ? new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadUInt16LittleEndian(v)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(v[2..]))
                                     : new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadInt32LittleEndian(v)).AddTicks((long)Math.Round(BinaryPrimitives.ReadUInt32LittleEndian(v[4..]) * (TimeSpan.TicksPerSecond / 300.0))),
                    _ => new Guid(v)
                };
            }
            case 0x6A: case 0x6C: // DECIMALN NUMERICN
            {
                p += 2; int scale = d[p++];
                int len = d[p++];
                if (len == 0) return null;
                bool positive = d[p] == 1;
                var mag = new BigInteger(d.AsSpan(p + 1, len - 1), isUnsigned: true);
                p += len;
                var digits = mag.ToString().PadLeft(scale + 1, '0');
                var m = decimal.Parse(scale == 0 ? digits : digits.Insert(digits.Length - scale, "."), System.Globalization.CultureInfo.InvariantCulture);
                return positive ? m : -m;
            }
            case 0x2A: case 0x28: // DATETIME2N DATEN
            {
                int scale = type == 0x2A ? d[p++] : 0;
                int len = d[p++];
                if (len == 0) return null;
                long time = 0;
                int tlen = len - 3;
                for (int k = tlen - 1; k >= 0; k--) time = time * 256 + d[p + k];
                int days = d[p + tlen] | d[p + tlen + 1] << 8 | d[p + tlen + 2] << 16;
                p += len;
                return new DateTime(1, 1, 1).AddDays(days).AddTicks(time * (long)Math.Pow(10, 7 - scale));
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: // (N)VARCHAR (N)CHAR VARBINARY BINARY
            {
                int max = U16(d, ref p);
                bool text = type is 0xE7 or 0xEF or 0xA7 or 0xAF;
                if (text) p += 5; // collation
                byte[] b;
                if (max == 0xFFFF)
                {
                    long total = BinaryPrimitives.ReadInt64LittleEndian(d.AsSpan(p)); p += 8;
                    if (total == -1) return null;
                    var ms = new MemoryStream();
                    for (int chunk; (chunk = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(p))) != 0; p += chunk) { p += 4; ms.Write(d, p, chunk); }
                    p += 4;
                    b = ms.ToArray();
                }
                else
                {
                    int len = U16(d, ref p);
                    if (len == 0xFFFF) return null;
                    b = d.AsSpan(p, len).ToArray(); p += len;
                }
                return !text ? b : type is 0xE7 or 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            }
            // Types not handled above, such as money, time or datetimeoffset, fail here, though
            // SQL Server accepts them as parameters.
            default: throw new NotSupportedException($"Parameter type 0x{type:X2} is not supported by the stand-in.");
        }
    }

    void TransactionRequest(byte[] d, W w)
    {
        int p = BinaryPrimitives.ReadInt32LittleEndian(d);
        int request = U16(d, ref p);
        // Save-point requests, which SQL Server supports, get error 50000 like any other request
        // not listed.
        string verb = request switch { 5 => "BEGIN", 7 => "COMMIT", 8 => "ROLLBACK", _ => null };
        if (verb == null) { Error(w, 50000, $"Transaction request {request} is not supported by the stand-in."); Done(w, 0xFD, DoneError, 0, 0); return; }
        if (request == 5) p++; // isolation level (SQLite transactions are serializable)
        p += 1 + 2 * d[p]; // transaction name
        bool beginAgain = request != 5 && p < d.Length && (d[p] & 1) != 0;
        string err = request == 8 && !db.InTransaction ? null : db.Transaction(verb);
        if (err != null) { Error(w, 50000, err); Done(w, 0xFD, DoneError, 0, 0); return; }
        if (request != 5) EnvBin(w, (byte)(request == 7 ? 9 : 10), Array.Empty<byte>(), txDesc);
        if (request == 5 || beginAgain)
        {
            if (beginAgain && db.Transaction("BEGIN") is string e2) { Error(w, 50000, e2); Done(w, 0xFD, DoneError, 0, 0); return; }
            txDesc = BitConverter.GetBytes(++txCounter + ((long)spid << 32));
            EnvBin(w, 8, txDesc, Array.Empty<byte>());
        }
        Done(w, 0xFD, 0, 0, 0);
    }
}

static class WExt
{
    public static W U16BE(this W w, int v) => w.B((byte)(v >> 8)).B((byte)v);
}
