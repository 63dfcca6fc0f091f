namespace HtmltoPDF
{
    /// <summary>A PDF made by ValnelorPDF: the bytes and the same bytes as base64.</summary>
    public class PdfResult
    {
        public byte[] Bytes { get; set; }
        public string Base64 { get; set; }

        public PdfResult(byte[] bytes)
        {
            Bytes = bytes;
            Base64 = Convert.ToBase64String(bytes);
        }
    }
}
