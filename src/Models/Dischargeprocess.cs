namespace WebApplication1.Models
{
    /// <summary>
    /// The discharge summary form of an admitted patient.
    /// </summary>
    public class Dischargeprocess
    {
    }
}
