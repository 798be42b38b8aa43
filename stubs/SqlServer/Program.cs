// Stands in for SQL Server, speaking TDS in front of PostgreSQL: start-up, settings and the listener.
using System.Net;
using System.Net.Sockets;

class Config
{
    public string Host = "127.0.0.1", PgHost = Environment.GetEnvironmentVariable("PGHOST") ?? "127.0.0.1", LogPath;
    public int Port = 1433, PgPort = int.TryParse(Environment.GetEnvironmentVariable("PGPORT"), out var p) ? p : 5432;
    public bool Trace;
    readonly object logLock = new();

    public void Log(string msg)
    {
        string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {msg}";
        lock (logLock)
        {
            Console.Error.WriteLine(line);
            if (LogPath != null) File.AppendAllText(LogPath, line + Environment.NewLine);
        }
    }
}

static class Program
{
    static int Main(string[] args)
    {
        var cfg = new Config();
        for (int i = 0; i < args.Length; i++)
        {
            string v = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--port": cfg.Port = int.Parse(v); i++; break;
                case "--host": cfg.Host = v; i++; break;
                case "--pg-host": cfg.PgHost = v; i++; break;
                case "--pg-port": cfg.PgPort = int.Parse(v); i++; break;
                case "--log": cfg.LogPath = v; i++; break;
                case "--trace": cfg.Trace = true; break;
                default:
                    if (int.TryParse(args[i], out int port)) { cfg.Port = port; break; }
                    Console.Error.WriteLine("usage: SqlServer [--port 1433] [--host 127.0.0.1] [--pg-host 127.0.0.1] [--pg-port 5432] [--log file] [--trace]");
                    return 2;
            }
        }
        // Only TCP is served, on one address and port; nothing answers SQL Server Browser queries
        // on UDP 1434, so clients must give the port rather than an instance name.
        var listener = new TcpListener(IPAddress.Parse(cfg.Host), cfg.Port);
        listener.Start();
        cfg.Log($"SQL Server stand-in listening on {cfg.Host}:{cfg.Port}, PostgreSQL at {cfg.PgHost}:{cfg.PgPort}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            new Thread(() =>
            {
                var c = new Connection(client, cfg);
                try { c.Serve(); }
                catch (Exception e) when (e is IOException or SocketException) { }
                catch (Exception e) { cfg.Log($"connection error: {e}"); }
                finally { c.Session.Dispose(); client.Dispose(); }
            }) { IsBackground = true }.Start();
        }
    }
}
