namespace WebApplication1
{
    /// <summary>
    /// Replies of the AJAX actions: one value (be, j), a label/value pair for the autocomplete
    /// lists (bd), and a status with its payload (aj).
    /// </summary>
    public class be<T>
    {
        public be(T data) { this.data = data; }
        public T data { get; set; }
    }

    public class j<T>
    {
        public j(T data) { this.data = data; }
        public T data { get; set; }
    }

    public class bd<T1, T2>
    {
        public bd(T1 label, T2 val) { this.label = label; this.val = val; }
        public T1 label { get; set; }
        public T2 val { get; set; }
    }

    public class aj<T1, T2>
    {
        public aj(T1 status, T2 data) { this.status = status; this.data = data; }
        public T1 status { get; set; }
        public T2 data { get; set; }
    }

    /// <summary>
    /// Body of the network's on-generate-token callback, passed on as it came.
    /// </summary>
    public class TokenRequest
    {
        public string abhaAddress { get; set; }
        public string linkToken { get; set; }
        public System.Text.Json.JsonElement? response { get; set; }
        public System.Text.Json.JsonElement? error { get; set; }
    }
}
