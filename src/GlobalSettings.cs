using System.Reflection;
using Microsoft.Extensions.Configuration;

namespace WebApplication1
{
    /// <summary>
    /// Points the outside addresses held in Global at the servers the settings name: Abdm:BaseUrl
    /// for every ABDM host (abha., apis., phr., dev. under abdm.gov.in), Terminology:BaseUrl for the
    /// SNOMED CT search, Callbacks:BaseUrl for the callback inboxes and relays. Each replaces the
    /// scheme and host of an address and keeps its path; an empty setting leaves the address as it is.
    /// </summary>
    public static class GlobalSettings
    {
        // The addresses as Global.cs gives them, so that applying settings again starts from these.
        private static readonly Dictionary<FieldInfo, string> Defaults = typeof(Global)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(string) && f.GetValue(null) is string s && (s.StartsWith("http://") || s.StartsWith("https://")))
            .ToDictionary(f => f, f => (string)f.GetValue(null)!);

        public static void Apply(IConfiguration configuration)
        {
            string abdm = (configuration["Abdm:BaseUrl"] ?? "").TrimEnd('/');
            string terminology = (configuration["Terminology:BaseUrl"] ?? "").TrimEnd('/');
            string callbacks = (configuration["Callbacks:BaseUrl"] ?? "").TrimEnd('/');
            foreach (var (field, url) in Defaults)
            {
                int hostStart = url.IndexOf("://") + 3;
                int pathStart = url.IndexOf('/', hostStart) is int slash and >= 0 ? slash : url.Length;
                string host = url[hostStart..pathStart];
                string baseUrl = host.EndsWith("abdm.gov.in") ? abdm : host.StartsWith("terminology-server.") ? terminology : callbacks;
                if (baseUrl != "") field.SetValue(null, baseUrl + url[pathStart..]);
            }
            // The inbox the code reads the latest ABDM callback from; Global.cs leaves it empty.
            if (callbacks != "") Global.callbackurlstatic = callbacks + "/webhook/callback";
            // Where providers push the health information the hospital asked for (HiuDataPushController).
            if (configuration["Hiu:DataPushUrl"] is { Length: > 0 } push) Global.callbackurlfinalhiushowrecordlink = push;
        }
    }
}
