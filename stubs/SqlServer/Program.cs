// Stand-in for SQL Server (TDS over SQLite) used to run the project here.
// Usage: SqlServerStandIn --port N --schema PATH --seed PATH --db PATH   (runs until Ctrl+C or SIGTERM)
namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        string schema = null, seed = null, db = "standin.db";
        int port = 1433;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--schema": schema = args[i + 1]; break;
                case "--seed": seed = args[i + 1]; break;
                case "--db": db = args[i + 1]; break;
                default: Console.Error.WriteLine($"unknown option {args[i]}"); return 2;
            }
        }
        if (schema == null)
        {
            Console.Error.WriteLine("usage: SqlServerStandIn --port N --schema PATH --seed PATH --db PATH");
            return 2;
        }

        using var server = StandInServer.Start(schema, seed, db, port);
        Console.WriteLine($"stand-in SQL Server listening on 127.0.0.1:{server.Port}");
        Console.WriteLine(server.ConnectionString);
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
        stop.Wait();
        return 0;
    }
}
