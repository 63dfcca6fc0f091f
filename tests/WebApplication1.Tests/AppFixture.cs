using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using AbdmStandIn;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.SqlClient;
using SqlServerStandIn;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// Starts the stand-in SQL Server on a fresh database, the stand-in for the outside servers,
    /// and the application pointed at both, and logs in as the first user.
    /// </summary>
    public class AppFixture : IAsyncLifetime
    {
        public StandInServer Sql { get; private set; }
        public AbdmServer Abdm { get; private set; }
        public WebApplicationFactory<Program> Factory { get; private set; }
        public HttpClient Client { get; private set; }
        public string SourceRoot { get; private set; }

        public async Task InitializeAsync()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "WebApplication1.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            SourceRoot = Path.Combine(root, "src");
            // The code writes and reads its files relative to the working directory.
            Directory.SetCurrentDirectory(SourceRoot);
            Sql = StandInServer.Start(Path.Combine(SourceRoot, "Database", "schema.sql"),
                Path.Combine(SourceRoot, "Database", "seed.sql"), Path.Combine(Path.GetTempPath(), $"hospital-test-{Guid.NewGuid():N}.db"));
            Abdm = await AbdmServer.StartAsync(Sql.ConnectionString);
            Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b =>
            {
                b.UseContentRoot(SourceRoot);
                b.UseSetting("ConnectionStrings:DatabaseConnection", Sql.ConnectionString);
                b.UseSetting("Abdm:BaseUrl", Abdm.BaseUrl);
                b.UseSetting("Terminology:BaseUrl", Abdm.BaseUrl);
                b.UseSetting("Callbacks:BaseUrl", Abdm.BaseUrl);
            });
            Client = await LoggedInClient();
        }

        /// <summary>A new client with a login of its own: the fixture's Client, or a second desk.</summary>
        public async Task<HttpClient> LoggedInClient()
        {
            var client = Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            HttpResponseMessage login = await client.PostAsync("/Home/Login", new FormUrlEncodedContent(new Dictionary<string, string> { ["userammekkd"] = "admin", ["userpasswldammekkd"] = "admin123" }));
            Assert.Equal(HttpStatusCode.Redirect, login.StatusCode);
            return client;
        }

        /// <summary>The antiforgery token that a page's form carries.</summary>
        public static string AntiforgeryToken(string page) =>
            Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

        public Task<HttpResponseMessage> Post(string url, params (string Name, string Value)[] fields) =>
            Client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value))));

        /// <summary>Runs a query on the application's database and returns its rows.</summary>
        public DataTable Query(string sql, params (string Name, object Value)[] parameters)
        {
            using var con = new SqlConnection(Sql.ConnectionString);
            using var cmd = new SqlCommand(sql, con);
            foreach (var p in parameters)
            {
                cmd.Parameters.AddWithValue(p.Name, p.Value);
            }
            var table = new DataTable();
            new SqlDataAdapter(cmd).Fill(table);
            return table;
        }

        public async Task DisposeAsync()
        {
            Client?.Dispose();
            if (Factory != null) await Factory.DisposeAsync();
            if (Abdm != null) await Abdm.DisposeAsync();
            Sql?.Dispose();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
