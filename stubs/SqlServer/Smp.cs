// Stands in for SQL Server, speaking TDS in front of PostgreSQL: TDS packets on the socket and MARS sessions (MC-SMP).
using System.Net.Sockets;

// One TDS message stream: the bare socket, or one SMP session on it when MARS is on.
class Channel
{
    public readonly Connection Conn; public readonly int Sid; // Sid < 0: no SMP
    public uint SendSeq, RecvSeq;
    MemoryStream msg = new(); byte msgStatus; bool started;
    public Channel(Connection c, int sid) { Conn = c; Sid = sid; }

    public void OnPacket(byte[] p)
    {
        if (!started) { msgStatus = p[1]; started = true; }
        msg.Write(p, 8, p.Length - 8);
        if ((p[1] & 1) == 0) return; // not end of message yet
        var data = msg.ToArray(); msg = new MemoryStream(); started = false;
        Conn.Dispatch(this, p[0], msgStatus, data);
    }

    public void Send(byte[] data, byte type = 4)
    {
        int max = Conn.PacketSize - 8, off = 0; byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - off);
            var p = new byte[n + 8];
            p[0] = type; p[1] = (byte)(off + n >= data.Length ? 1 : 0);
            // The SPID bytes of each packet header are left 0, where SQL Server puts the session's
            // process id there.
            p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = id++;
            Array.Copy(data, off, p, 8, n);
            Conn.Write(this, p);
            off += n;
        } while (off < data.Length);
    }
}

class Connection
{
    const byte SMID = 0x53, SYN = 1, ACK = 2, FIN = 4, DATA = 8;
    readonly NetworkStream net; readonly object wlock = new();
    readonly Dictionary<int, Channel> smp = new();
    public int PacketSize = 4096;
    public readonly Session Session;
    readonly System.Collections.Concurrent.BlockingCollection<Action> work = new();
    public Connection(TcpClient c, Config cfg) { net = c.GetStream(); Session = new Session(this, cfg); }

    // Requests run one at a time on a worker, so an attention can cancel the running statement
    public void Dispatch(Channel ch, byte type, byte status, byte[] data)
    {
        // An attention from any SMP session cancels whatever statement is running on the shared
        // PostgreSQL connection, where SQL Server cancels only the request of the session that
        // sent it.
        if (type == 6) Session.Cancel();
        work.Add(() => Session.Handle(ch, type, status, data));
    }

    public void Serve()
    {
        var worker = new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) try { a(); } catch (IOException) { } });
        worker.Start();
        try { Run(); }
        finally { work.CompleteAdding(); worker.Join(); }
    }

    bool ReadExact(byte[] b, int off, int n)
    {
        while (n > 0) { int k = net.Read(b, off, n); if (k <= 0) return false; off += k; n -= k; }
        return true;
    }

    public void Run()
    {
        var plain = new Channel(this, -1);
        var h = new byte[16];
        while (ReadExact(h, 0, 8))
        {
            if (h[0] == SMID)
            {
                if (!ReadExact(h, 8, 8)) break;
                int sid = BitConverter.ToUInt16(h, 2); int len = BitConverter.ToInt32(h, 4); uint seq = BitConverter.ToUInt32(h, 8);
                var payload = new byte[len - 16];
                if (!ReadExact(payload, 0, payload.Length)) break;
                switch (h[1])
                {
                    case SYN: smp[sid] = new Channel(this, sid); break;
                    case FIN: if (smp.Remove(sid, out var fc)) WriteSmp(fc, FIN, null); break;
                    case DATA:
                        if (!smp.TryGetValue(sid, out var ch)) smp[sid] = ch = new Channel(this, sid);
                        ch.RecvSeq = seq;
                        WriteSmp(ch, ACK, null); // open the client's send window
                        ch.OnPacket(payload);
                        break;
                }
            }
            else
            {
                int len = (h[2] << 8) | h[3];
                var p = new byte[len]; Array.Copy(h, p, 8);
                if (!ReadExact(p, 8, len - 8)) break;
                plain.OnPacket(p);
            }
        }
    }

    public void Write(Channel ch, byte[] packet)
    {
        if (ch.Sid < 0) lock (wlock) net.Write(packet);
        else WriteSmp(ch, DATA, packet);
    }

    void WriteSmp(Channel ch, byte flags, byte[] payload)
    {
        int len = 16 + (payload?.Length ?? 0);
        var b = new byte[len];
        b[0] = SMID; b[1] = flags;
        BitConverter.TryWriteBytes(b.AsSpan(2), (ushort)ch.Sid);
        BitConverter.TryWriteBytes(b.AsSpan(4), len);
        if (flags == DATA) ch.SendSeq++;
        BitConverter.TryWriteBytes(b.AsSpan(8), ch.SendSeq);
        BitConverter.TryWriteBytes(b.AsSpan(12), ch.RecvSeq + 4);
        payload?.CopyTo(b, 16);
        lock (wlock) net.Write(b);
    }
}
