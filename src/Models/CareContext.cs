namespace WebApplication1.Models
{
    /// <summary>
    /// One care context of a consent in a gateway callback (consentDetail.careContexts[]).
    /// </summary>
    public class CareContext
    {
        public string careContextReference { get; set; }
    }
}
