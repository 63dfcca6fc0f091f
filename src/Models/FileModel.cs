namespace WebApplication1.Models
{
    /// <summary>A document stored for a patient: its row id and file name.</summary>
    public class FileModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
