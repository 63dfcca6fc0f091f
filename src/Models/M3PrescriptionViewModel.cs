namespace WebApplication1.Models
{
    /// <summary>
    /// Pairs the clinical record with its prescription for one view.
    /// </summary>
    public class M3PrescriptionViewModel
    {
        public M3fillrecord FillRecord { get; set; }
public Priscription Prescription { get; set; }
    }
}
