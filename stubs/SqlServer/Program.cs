// Stand-in for Microsoft SQL Server: a TDS listener for System.Data.SqlClient (Mono's included) that hands
// every request on to MariaDB through MySqlConnector. See README.md for its arguments and environment.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

static class Config
{
    static string Env(string name, string fallback) =>
        Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;

    public static readonly string ListenAddress = Env("SQLSERVER_LISTEN", "127.0.0.1");
    public static readonly string MariaHost = Env("MARIADB_HOST", "127.0.0.1");
    public static readonly string MariaPort = Env("MARIADB_PORT", "3306");
    public static readonly string MariaSocket = Env("MARIADB_SOCKET", "");
    public static readonly string SqlMode = Env("MARIADB_SQL_MODE", "MSSQL,STRICT_TRANS_TABLES,NO_BACKSLASH_ESCAPES");
    public static readonly bool Trace = Env("SQLSERVER_TRACE", "0") != "0";

    public static void Log(string text)
    {
        if (Trace) Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {text}");
    }
}

static class Program
{
    static async Task<int> Main(string[] args)
    {
        // Unlike SQL Server, which takes its port from its own configuration, this stub reads it
        // from the first argument or SQLSERVER_PORT, and falls back to the usual 1433 when neither
        // parses.
        string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SQLSERVER_PORT");
        int port = int.TryParse(portText, out var p) ? p : 1433;

        var listener = new TcpListener(IPAddress.Parse(Config.ListenAddress), port);
        listener.Start();
        string backend = Config.MariaSocket != "" ? Config.MariaSocket : $"{Config.MariaHost}:{Config.MariaPort}";
        Console.WriteLine($"SQL Server stand-in listening on {Config.ListenAddress}:{port}, MariaDB at {backend}");

        int nextId = 0;
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            client.NoDelay = true;
            int id = Interlocked.Increment(ref nextId);
            _ = Task.Run(async () =>
            {
                try { await new Session(client, id).RunAsync(); }
                catch (Exception e) { Config.Log($"[{id}] session ended: {e.GetType().Name}: {e.Message}"); }
                finally { client.Dispose(); }
            });
        }
    }
}
