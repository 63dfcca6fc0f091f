// Stand-in for SQL Server (TDS over SQLite) used to run the project here.
// Listens on loopback, loads schema.sql and seed.sql into a new SQLite file, serves each client on its own thread.
using System.Net;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public sealed class StandInServer : IDisposable
{
    readonly Catalog _catalog = new();
    readonly string _databaseFile;
    readonly TcpListener _listener;
    readonly List<TcpClient> _clients = new();
    volatile bool _stopped;

    public int Port { get; }
    public string ConnectionString =>
        $"Server=127.0.0.1,{Port};Database=hospital;User Id=sa;Password=standin;Encrypt=False;TrustServerCertificate=True";

    StandInServer(string databaseFile, int port)
    {
        _databaseFile = Path.GetFullPath(databaseFile);
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
    }

    /// <summary>Creates a new database file from the schema and seed scripts and starts listening on 127.0.0.1.</summary>
    public static StandInServer Start(string schemaSqlPath, string seedSqlPath, string databaseFile, int port = 0)
    {
        string file = Path.GetFullPath(databaseFile);
        foreach (var f in new[] { file, file + "-wal", file + "-shm", file + "-journal" })
            if (File.Exists(f)) File.Delete(f);
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);

        var server = new StandInServer(file, port);
        try
        {
            using (var init = new Session(server._catalog, file))
            {
                using (var cmd = new SqliteConnection($"Data Source={file};Pooling=False"))
                {
                    cmd.Open();
                    using var c = cmd.CreateCommand();
                    c.CommandText = "PRAGMA journal_mode=WAL; PRAGMA synchronous=OFF;";
                    c.ExecuteNonQuery();
                }
                init.RunScript(File.ReadAllText(schemaSqlPath), Path.GetFileName(schemaSqlPath));
                if (seedSqlPath != null && File.Exists(seedSqlPath))
                    init.RunScript(File.ReadAllText(seedSqlPath), Path.GetFileName(seedSqlPath));
            }
        }
        catch
        {
            server.Dispose();
            throw;
        }
        new Thread(server.AcceptLoop) { IsBackground = true, Name = "standin-accept" }.Start();
        return server;
    }

    void AcceptLoop()
    {
        while (!_stopped)
        {
            TcpClient client;
            try { client = _listener.AcceptTcpClient(); }
            catch (SocketException) { break; }
            catch (ObjectDisposedException) { break; }
            lock (_clients) _clients.Add(client);
            new Thread(() =>
            {
                try
                {
                    using var session = new Session(_catalog, _databaseFile);
                    session.Serve(client);
                }
                catch (Exception e) when (!_stopped)
                {
                    Console.Error.WriteLine("stand-in SQL Server: connection ended: " + e.Message);
                }
                catch { }
                finally
                {
                    lock (_clients) _clients.Remove(client);
                    client.Dispose();
                }
            }) { IsBackground = true, Name = "standin-session" }.Start();
        }
    }

    public void Dispose()
    {
        if (_stopped) return;
        _stopped = true;
        try { _listener.Stop(); } catch { }
        lock (_clients)
        {
            foreach (var c in _clients) { try { c.Close(); } catch { } }
            _clients.Clear();
        }
    }
}
