using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PuppeteerSharp;
using PuppeteerSharp.Media;

namespace HtmltoPDF
{
    /// <summary>
    /// The program's HTML-to-PDF library. Pages are printed by a headless Chromium (found at
    /// ChromiumPath, set by the start from Pdf:ChromiumPath); merging is done with PDFsharp.
    /// The page is loaded from a file, so an img src holding an absolute server path is found.
    /// </summary>
    public static class ValnelorPDF
    {
        public static string ChromiumPath { get; set; } = "/usr/bin/chromium";

        private static readonly SemaphoreSlim browserLock = new SemaphoreSlim(1, 1);
        private static IBrowser browser;
        private static string userDataDir;

        /// <summary>Renders the HTML, writes the PDF to outputPath (no file when it is null) and returns it.</summary>
        public static PdfResult GeneratePdf(string html, string fileName, string outputPath)
        {
            byte[] bytes = Render(html, "");
            WriteFile(outputPath, bytes);
            return new PdfResult(bytes);
        }

        /// <summary>Renders the HTML, writes the PDF to outputPath and returns it as base64.</summary>
        public static string GeneratePdfFromHtml(string html, string fileName, string outputPath)
        {
            return GeneratePdf(html, fileName, outputPath).Base64;
        }

        /// <summary>Renders the HTML with the logo (a data URI or a file path; "" for none) at the top of each page.</summary>
        public static byte[] GeneratePdfwithlogo(string html, string logo)
        {
            return Render(html, LogoSource(logo));
        }

        /// <summary>Puts the pages of the PDF files, in order, into one PDF written to outputPath.</summary>
        public static PdfResult MergePdfFiles(List<string> inputPaths, string outputPath)
        {
            byte[] bytes;
            using (PdfDocument merged = new PdfDocument())
            {
                foreach (string path in inputPaths)
                {
                    using (PdfDocument input = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                    {
                        foreach (PdfPage page in input.Pages)
                        {
                            merged.AddPage(page);
                        }
                    }
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    merged.Save(ms, false);
                    bytes = ms.ToArray();
                }
            }
            WriteFile(outputPath, bytes);
            return new PdfResult(bytes);
        }

        /// <summary>Turns an image (the PNG of the patient's combined uploads) into a PDF.</summary>
        public static PdfResult ConvertValnelorImage(byte[] image)
        {
            string html = "<html><body style='margin:0'><img src='data:image/png;base64," + Convert.ToBase64String(image)
                + "' style='max-width:100%'></body></html>";
            return new PdfResult(Render(html, ""));
        }

        private static void WriteFile(string outputPath, byte[] bytes)
        {
            if (outputPath == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(outputPath)));
            File.WriteAllBytes(outputPath, bytes);
        }

        private static string LogoSource(string logo)
        {
            if (string.IsNullOrEmpty(logo) || logo.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
            {
                return logo ?? "";
            }
            if (!File.Exists(logo))
            {
                return "";
            }
            string ext = Path.GetExtension(logo).TrimStart('.').ToLowerInvariant();
            string mime = ext == "png" ? "image/png" : ext == "gif" ? "image/gif" : ext == "svg" ? "image/svg+xml" : "image/jpeg";
            return "data:" + mime + ";base64," + Convert.ToBase64String(File.ReadAllBytes(logo));
        }

        // The callers are synchronous; the work below never needs the caller's context.
        private static byte[] Render(string html, string logo)
        {
            return RenderAsync(html ?? "", logo).GetAwaiter().GetResult();
        }

        private static async Task<byte[]> RenderAsync(string html, string logo)
        {
            string dir = Path.Combine(Path.GetTempPath(), "valnelorpdf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "page.html");
            // UTF-8 with a byte order mark, so Chromium reads the page as UTF-8.
            File.WriteAllText(file, html, new UTF8Encoding(true));
            IPage page = null;
            try
            {
                IBrowser b = await GetBrowserAsync().ConfigureAwait(false);
                page = await b.NewPageAsync().ConfigureAwait(false);
                await page.GoToAsync(new Uri(file).AbsoluteUri, WaitUntilNavigation.Load).ConfigureAwait(false);
                PdfOptions options = new PdfOptions
                {
                    Format = PaperFormat.A4,
                    PrintBackground = true,
                    MarginOptions = new MarginOptions { Top = "10mm", Bottom = "10mm", Left = "10mm", Right = "10mm" }
                };
                if (logo != "")
                {
                    options.DisplayHeaderFooter = true;
                    options.HeaderTemplate = "<div style='width:100%; padding:0 10mm;'><img src='" + logo + "' style='max-height:20mm; max-width:60mm;'></div>";
                    options.FooterTemplate = "<div></div>";
                    options.MarginOptions.Top = "28mm";
                }
                return await page.PdfDataAsync(options).ConfigureAwait(false);
            }
            finally
            {
                if (page != null)
                {
                    try { await page.CloseAsync().ConfigureAwait(false); } catch { }
                }
                try { Directory.Delete(dir, true); } catch { }
            }
        }

        // One browser for all calls, launched on first use and again if it has gone away.
        private static async Task<IBrowser> GetBrowserAsync()
        {
            IBrowser b = browser;
            if (b != null && b.IsConnected)
            {
                return b;
            }
            await browserLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (browser != null && browser.IsConnected)
                {
                    return browser;
                }
                CloseBrowser();
                userDataDir = Path.Combine(Path.GetTempPath(), "valnelorpdf-profile-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(userDataDir);
                browser = await Puppeteer.LaunchAsync(new LaunchOptions
                {
                    ExecutablePath = ChromiumPath,
                    Headless = true,
                    UserDataDir = userDataDir,
                    Args = new[]
                    {
                        "--headless", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run",
                        "--disable-background-networking", "--disable-component-update", "--disable-sync"
                    }
                }).ConfigureAwait(false);
                if (!processExitHooked)
                {
                    processExitHooked = true;
                    AppDomain.CurrentDomain.ProcessExit += (s, e) => CloseBrowser();
                }
                return browser;
            }
            finally
            {
                browserLock.Release();
            }
        }

        private static bool processExitHooked;

        private static void CloseBrowser()
        {
            IBrowser b = browser;
            browser = null;
            if (b != null)
            {
                try { b.CloseAsync().Wait(TimeSpan.FromSeconds(10)); } catch { }
                try { if (b.Process != null && !b.Process.HasExited) b.Process.Kill(true); } catch { }
            }
            if (userDataDir != null)
            {
                try { Directory.Delete(userDataDir, true); } catch { }
                userDataDir = null;
            }
        }
    }
}
