// Stand-in for the game's ranking server: loopback TCP listeners, packet codec and in-memory rank records.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RankServer;

/// <summary>One player's best kept record (one per identity + name pair).</summary>
public sealed class Record
{
    public string Identity { get; internal set; }
    public string Name { get; internal set; }
    public uint Score { get; internal set; }
    public uint Level { get; internal set; }
    public uint Nation { get; internal set; }
    public string Country { get; internal set; }
    public DateTime Day { get; internal set; }
    internal long Seq { get; set; } // when this best was kept; earlier wins ties

    internal Record Copy() => (Record)MemberwiseClone();
}

public sealed class Server : IDisposable
{
    public const ushort WelcomeAck = 0, ConnectReq = 1, ConnectAck = 2, GameRecordReq = 3,
        GameRecordAck = 4, RankListReq = 5, RankListAck = 6;
    const int HeaderSize = 10, MaxListed = 100, PerPacket = 20, MaxNameChars = 60, MaxIdentityChars = 1000;

    readonly int[] _ports;
    readonly List<TcpListener> _listeners = new();
    readonly HashSet<TcpClient> _clients = new();
    readonly List<Record> _records = new();
    readonly object _lock = new();
    readonly CancellationTokenSource _cts = new();
    long _seq;
    bool _disposed;

    public Server(params int[] ports) { _ports = ports ?? Array.Empty<int>(); }

    /// <summary>Snapshot (copies) of the kept records, in the order they were first kept.</summary>
    public IReadOnlyList<Record> Records
    {
        get { lock (_lock) return _records.Select(r => r.Copy()).ToList(); }
    }

    public void Start()
    {
        foreach (int port in _ports)
        {
            Listen(new TcpListener(IPAddress.Loopback, port));
            try
            {
                var v6 = new TcpListener(IPAddress.IPv6Loopback, port);
                v6.Server.DualMode = false;
                Listen(v6);
            }
            catch (Exception e) when (e is SocketException || e is NotSupportedException)
            {
                Console.WriteLine($"rank-server: IPv6 loopback unavailable on port {port} ({e.Message}), IPv4 only");
            }
        }
    }

    void Listen(TcpListener listener)
    {
        listener.Start();
        lock (_lock) _listeners.Add(listener);
        _ = Task.Run(() => AcceptLoop(listener));
    }

    async Task AcceptLoop(TcpListener listener)
    {
        while (!_cts.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(_cts.Token); }
            catch (Exception) { return; } // stopped or cancelled
            lock (_lock)
            {
                if (_disposed) { client.Dispose(); return; }
                _clients.Add(client);
            }
            _ = Task.Run(() => HandleClient(client));
        }
    }

    async Task HandleClient(TcpClient client)
    {
        try
        {
            client.NoDelay = true;
            var stream = client.GetStream();
            byte k1 = (byte)Random.Shared.Next(1, 251), k2 = (byte)Random.Shared.Next(1, 251);
            var welcome = new PacketWriter(WelcomeAck).Byte(k1).Byte(k2);
            await stream.WriteAsync(welcome.Build(false, 0, 0), _cts.Token);

            var buf = new byte[8192];
            int have = 0;
            while (true)
            {
                if (have == buf.Length) Array.Resize(ref buf, buf.Length * 2);
                int n = await stream.ReadAsync(buf.AsMemory(have), _cts.Token);
                if (n <= 0) return;
                have += n;
                int used = 0;
                while (have - used >= HeaderSize)
                {
                    int total = HeaderSize + BitConverter.ToUInt16(buf, used);
                    if (have - used < total) break;
                    var packet = buf.AsSpan(used, total).ToArray();
                    used += total;
                    if (packet[2] == 1) Codec.Crypt(packet, k1, k2, decrypt: true);
                    foreach (var answer in Handle(packet))
                        await stream.WriteAsync(answer.Build(true, k1, k2), _cts.Token);
                }
                Buffer.BlockCopy(buf, used, buf, 0, have - used);
                have -= used;
            }
        }
        catch (Exception) { } // closed, broken, CONNECT_REQ kind 0 or stopping: just end this client
        finally
        {
            lock (_lock) _clients.Remove(client);
            client.Dispose();
        }
    }

    /// <summary>Decodes one decrypted packet and returns the answers; throws ConnectionClosed on CONNECT_REQ kind 0.</summary>
    List<PacketWriter> Handle(byte[] packet)
    {
        var answers = new List<PacketWriter>();
        var r = new PacketReader(packet, HeaderSize);
        ushort id = BitConverter.ToUInt16(packet, 3);
        try
        {
            switch (id)
            {
                case ConnectReq:
                {
                    byte kind = r.Byte();
                    string identity = r.String();
                    Console.WriteLine($"rank-server: CONNECT_REQ kind={kind} identity={identity}");
                    if (kind == 0) throw new ConnectionClosed();
                    answers.Add(new PacketWriter(ConnectAck).Byte(1).String(Cut(identity, MaxIdentityChars)));
                    break;
                }
                case GameRecordReq:
                {
                    byte register = r.Byte();
                    string identity = r.String(), name = r.String();
                    uint score = r.UInt(), level = r.UInt();
                    string country = r.String();
                    uint nation = r.UInt();
                    Console.WriteLine($"rank-server: GAMERECORD_REQ register={register} identity={identity} name={name} score={score} level={level} country={country} nation={nation}");
                    answers.Add(GameRecord(register == 1, identity, name, score, level, country, nation));
                    break;
                }
                case RankListReq:
                {
                    byte kind = r.Byte();
                    uint nation = r.UInt();
                    Console.WriteLine($"rank-server: RANKLIST_REQ kind={kind} nation={nation}");
                    answers.AddRange(RankList(kind, nation));
                    break;
                }
                default:
                    Console.WriteLine($"rank-server: ignored unknown message id {id}");
                    break;
            }
        }
        catch (IndexOutOfRangeException)
        {
            Console.WriteLine($"rank-server: ignored malformed message id {id}");
        }
        return answers;
    }

    PacketWriter GameRecord(bool register, string identity, string name, uint score, uint level, string country, uint nation)
    {
        lock (_lock)
        {
            var mine = _records.FirstOrDefault(x => x.Identity == identity && x.Name == name);
            if (register && (mine == null || score > mine.Score))
            {
                if (mine == null) { mine = new Record { Identity = identity, Name = name }; _records.Add(mine); }
                mine.Score = score; mine.Level = level; mine.Nation = nation; mine.Country = country;
                mine.Day = DateTime.UtcNow.Date; mine.Seq = ++_seq;
            }
            var ack = new PacketWriter(GameRecordAck).Byte(0);
            if (mine == null) return ack.UInt(0).UInt(0).UInt(0).UInt(0);
            uint world = 1 + (uint)_records.Count(x => x.Score > mine.Score);
            uint local = 1 + (uint)_records.Count(x => x.Nation == mine.Nation && x.Score > mine.Score);
            return ack.UInt(world).UInt(local).UInt(mine.Score).UInt(mine.Level);
        }
    }

    List<PacketWriter> RankList(byte kind, uint nation)
    {
        List<Record> list;
        lock (_lock)
        {
            var today = DateTime.UtcNow.Date;
            IEnumerable<Record> q = kind switch
            {
                1 => _records.Where(x => x.Nation == nation),
                2 => _records,
                3 => _records.Where(x => x.Day == today),
                _ => Enumerable.Empty<Record>(),
            };
            list = q.OrderByDescending(x => x.Score).ThenBy(x => x.Seq).Take(MaxListed).Select(x => x.Copy()).ToList();
        }
        var packets = new List<PacketWriter>();
        for (int start = 0; start == 0 || start < list.Count; start += PerPacket)
        {
            int count = Math.Min(PerPacket, list.Count - start);
            var p = new PacketWriter(RankListAck).Byte(kind).UInt(nation).UShort((ushort)list.Count).UShort((ushort)count);
            for (int i = start; i < start + count; i++)
                p.UInt((uint)(i + 1)).String(Cut(list[i].Name, MaxNameChars)).UInt(list[i].Score).UInt(list[i].Level).UInt(list[i].Nation);
            packets.Add(p);
        }
        return packets;
    }

    /// <summary>Shortens text so answers stay under the client's 4096-byte packet buffer.</summary>
    static string Cut(string s, int max)
    {
        if (s.Length <= max) return s;
        if (char.IsHighSurrogate(s[max - 1])) max--;
        return s.Substring(0, max);
    }

    public void Dispose()
    {
        List<TcpListener> listeners; List<TcpClient> clients;
        lock (_lock)
        {
            if (_disposed) return;
            _disposed = true;
            listeners = _listeners.ToList(); clients = _clients.ToList();
            _listeners.Clear(); _clients.Clear();
        }
        _cts.Cancel();
        foreach (var l in listeners) { try { l.Stop(); } catch (Exception) { } }
        foreach (var c in clients) { try { c.Dispose(); } catch (Exception) { } }
    }

    sealed class ConnectionClosed : Exception { }
}

/// <summary>The wire rule: bytes from offset 3 (id and body) shift by key, first key at odd offsets.</summary>
internal static class Codec
{
    public static void Crypt(byte[] packet, byte first, byte second, bool decrypt)
    {
        for (int i = 0; i < packet.Length - 3; i++)
        {
            byte key = ((i + 3) % 2 == 1) ? first : second;
            packet[3 + i] = (byte)(decrypt ? packet[3 + i] - key : packet[3 + i] + key);
        }
    }
}

internal sealed class PacketWriter
{
    readonly List<byte> _body = new();
    public ushort Id { get; }

    public PacketWriter(ushort id) { Id = id; }
    public PacketWriter Byte(byte v) { _body.Add(v); return this; }
    public PacketWriter UShort(ushort v) { _body.AddRange(BitConverter.GetBytes(v)); return this; }
    public PacketWriter UInt(uint v) { _body.AddRange(BitConverter.GetBytes(v)); return this; }
    public PacketWriter String(string s)
    {
        byte[] text = Encoding.Unicode.GetBytes(s ?? "");
        UShort((ushort)(text.Length + 2));
        _body.AddRange(text);
        _body.Add(0); _body.Add(0);
        return this;
    }

    public byte[] Build(bool encrypt, byte first, byte second)
    {
        var packet = new byte[10 + _body.Count];
        BitConverter.TryWriteBytes(packet.AsSpan(0), (ushort)_body.Count);
        packet[2] = (byte)(encrypt ? 1 : 0);
        BitConverter.TryWriteBytes(packet.AsSpan(3), Id);
        _body.CopyTo(packet, 10);
        if (encrypt) Codec.Crypt(packet, first, second, decrypt: false);
        return packet;
    }
}

internal sealed class PacketReader
{
    readonly byte[] _p;
    int _at;

    public PacketReader(byte[] packet, int start) { _p = packet; _at = start; }
    byte[] Take(int n)
    {
        if (n < 0 || _at + n > _p.Length) throw new IndexOutOfRangeException();
        var b = _p.AsSpan(_at, n).ToArray();
        _at += n;
        return b;
    }
    public byte Byte() => Take(1)[0];
    public uint UInt() => BitConverter.ToUInt32(Take(4));
    public string String()
    {
        int n = BitConverter.ToUInt16(Take(2));
        return Encoding.Unicode.GetString(Take(n)).Replace("\0", string.Empty);
    }
}
