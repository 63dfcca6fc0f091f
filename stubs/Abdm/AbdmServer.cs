// Stand-in for the ABDM network and outside services: one loopback HTTP server that answers the
// ABHA/PHR services, the health-information exchange gateway, the SNOMED CT terminology search and
// the hospital's callback inbox, keeping in memory what it issued. It writes the callback rows the
// hospital code reads into the database, as the real callback receiver would.
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Data.SqlClient;

namespace AbdmStandIn;

/// <summary>One request the hospital sent to the stand-in.</summary>
public sealed record ReceivedRequest(string Method, string Path, string Body, IReadOnlyDictionary<string, string> Headers);

public sealed partial class AbdmServer : IAsyncDisposable
{
    private static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private static readonly JsonNodeOptions JsonIn = new() { PropertyNameCaseInsensitive = true };

    private readonly WebApplication app;
    private readonly string connectionString;
    private readonly object gate = new();
    private readonly List<ReceivedRequest> received = new();

    /// <summary>http://127.0.0.1:port of the running stand-in.</summary>
    public string BaseUrl { get; private set; } = "";

    /// <summary>Everything the hospital sent so far: method, path with query, body, headers.</summary>
    public IReadOnlyList<ReceivedRequest> Received { get { lock (gate) return received.ToArray(); } }

    private AbdmServer(WebApplication app, string connectionString)
    {
        this.app = app;
        this.connectionString = connectionString ?? "";
    }

    /// <summary>Starts the stand-in on 127.0.0.1 (port 0: a free port). Callback rows go to the
    /// database of <paramref name="connectionString"/>; an empty one keeps them in memory only.</summary>
    public static async Task<AbdmServer> StartAsync(string connectionString, int port = 0)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseKestrel(options => options.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        var server = new AbdmServer(app, connectionString);
        app.Use(server.RecordAsync);
        server.MapAbha(app);
        server.MapGateway(app);
        server.MapTerminology(app);
        await app.StartAsync();
        server.BaseUrl = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return server;
    }

    internal Task WaitForShutdownAsync() => app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        await app.StopAsync();
        await app.DisposeAsync();
    }

    private async Task RecordAsync(HttpContext context, RequestDelegate next)
    {
        context.Request.EnableBuffering();
        string body = await new StreamReader(context.Request.Body, leaveOpen: true).ReadToEndAsync();
        context.Request.Body.Position = 0;
        context.Items["body"] = body;
        var headers = context.Request.Headers.ToDictionary(h => h.Key, h => h.Value.ToString(), StringComparer.OrdinalIgnoreCase);
        lock (gate) received.Add(new ReceivedRequest(context.Request.Method, context.Request.Path + context.Request.QueryString, body, headers));
        await next(context);
    }

    // The request body as JSON with case-insensitive names, or null when it is not JSON.
    private static JsonNode? Body(HttpContext context)
    {
        try { return JsonNode.Parse((string)context.Items["body"]!, JsonIn); }
        catch (JsonException) { return null; }
    }

    // Text of a JSON value ("" when absent).
    private static string Text(JsonNode? node) =>
        node is JsonValue value && value.TryGetValue(out string? text) ? text : node?.ToJsonString() ?? "";

    // The token in a "Bearer x" header ("" when absent).
    private static string BearerOf(HttpContext context, string header)
    {
        string value = context.Request.Headers[header].ToString();
        return value.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? value[7..].Trim() : value.Trim();
    }

    private static string NewToken() => Convert.ToBase64String(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static string Now() => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

    private static IResult Json(object value, int status = 200) =>
        Results.Text(JsonSerializer.Serialize(value, JsonOut), "application/json", statusCode: status);

    private static IResult Error(int status, string message) => Json(new { code = "ABDM-" + status, message }, status);

    // Runs one parameterised statement on the hospital database; a failure is reported, not thrown,
    // because the stand-in still answers the call as the network would.
    private void Execute(string sql, params (string Name, object Value)[] parameters)
    {
        if (connectionString == "") return;
        try
        {
            using var connection = new SqlConnection(connectionString);
            connection.Open();
            using var command = new SqlCommand(sql, connection);
            foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
            command.ExecuteNonQuery();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"ABDM stand-in: could not run \"{sql}\": {e.Message}");
        }
    }

    private object? ScalarOf(string sql, params (string Name, object Value)[] parameters)
    {
        if (connectionString == "") return null;
        try
        {
            using var connection = new SqlConnection(connectionString);
            connection.Open();
            using var command = new SqlCommand(sql, connection);
            foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
            return command.ExecuteScalar();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"ABDM stand-in: could not run \"{sql}\": {e.Message}");
            return null;
        }
    }
}
