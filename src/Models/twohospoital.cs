namespace WebApplication1.Models
{
    /// <summary>
    /// The gateway's answer to a consent fetch (the on-fetch callback): the consent artefact with
    /// its id, the provider (hip) and requester names and the care contexts it covers.
    /// </summary>
    public class twohospoital
    {
        public ConsentPart Consent { get; set; }

        public class ConsentPart
        {
            public ConsentDetailPart ConsentDetail { get; set; }
        }

        public class ConsentDetailPart
        {
            public string ConsentId { get; set; }
            public NamePart Hip { get; set; }
            public NamePart Requester { get; set; }
            public List<CareContext> careContexts { get; set; }
        }

        public class NamePart
        {
            public string Name { get; set; }
        }
    }
}
