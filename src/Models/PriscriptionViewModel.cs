/*
 * Wraps a single Priscription as a nested property, null until assigned.
 */
namespace WebApplication1.Models
{
    public class PriscriptionViewModel
    {
        public Priscription Priscription { get; set; }
    }
}
