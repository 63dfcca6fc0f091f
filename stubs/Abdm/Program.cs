// Stand-in for the ABDM network and outside services, run as a program:
//   dotnet run --project stubs/Abdm -- --port 5100 --connection "<hospital database connection string>"
// It serves the ABHA/PHR services, the gateway, the terminology search and the callback inbox on
// http://127.0.0.1:<port> until stopped (Ctrl+C or SIGTERM).
namespace AbdmStandIn;

internal static class Program
{
    private static async Task Main(string[] args)
    {
        int port = 0;
        string connection = "";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--connection") connection = args[i + 1];
        }
        await using var server = await AbdmServer.StartAsync(connection, port);
        Console.WriteLine($"ABDM stand-in listening on {server.BaseUrl}");
        await server.WaitForShutdownAsync();
    }
}
