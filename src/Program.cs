using Microsoft.EntityFrameworkCore;
using WebApplication1.Models;

// RtfPipe (pathology interpretations) reads the RTF code pages, which .NET Core loads only through this provider.
System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllersWithViews();
builder.Services.AddDistributedMemoryCache();
builder.Services.AddSession();
builder.Services.AddHttpClient();
builder.Services.AddDbContext<AppDbContext>(options =>
    options.UseSqlServer(builder.Configuration.GetConnectionString("DatabaseConnection")));
builder.Services.AddScoped<IUserService, UserService>();

WebApplication1.GlobalSettings.Apply(builder.Configuration);
HtmltoPDF.ValnelorPDF.ChromiumPath = builder.Configuration["Pdf:ChromiumPath"];

var app = builder.Build();

// The first user, from settings, when nobody can log in yet.
using (var scope = app.Services.CreateScope())
{
    var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
    if (!await db.Users.AnyAsync())
    {
        await scope.ServiceProvider.GetRequiredService<IUserService>().CreateUserAsync(
            app.Configuration["InitialUser:UserName"], app.Configuration["InitialUser:Password"]);
    }
}

app.UseStaticFiles();
app.UseRouting();
app.UseSession();
app.MapControllerRoute(
    name: "default",
    pattern: "{controller=Home}/{action=Login}/{id?}");

app.Run();

public partial class Program { }
