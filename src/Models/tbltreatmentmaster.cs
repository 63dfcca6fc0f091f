namespace WebApplication1.Models
{
    /// <summary>
    /// A department (treatment) of the department master, and the list of them.
    /// </summary>
    public class tbltreatmentmaster
    {
        public int Id { get; set; }
        public int srnoId { get; set; }
        public string Treatmentname { get; set; }
        public List<tbltreatmentmaster> departmentinfo { get; set; } = new List<tbltreatmentmaster>();
    }
}
