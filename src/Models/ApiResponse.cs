namespace WebApplication1.Models
{
    /// <summary>
    /// A gateway callback whose top-level consentRequest lists the consent artefacts granted for
    /// it (read by name, any case).
    /// </summary>
    public class ApiResponse
    {
        public ConsentRequestPart ConsentRequest { get; set; }

        public class ConsentRequestPart
        {
            public List<ConsentArtefact> ConsentArtefacts { get; set; }
        }

        public class ConsentArtefact
        {
            public string Id { get; set; }
        }
    }
}
