namespace WebApplication1.Models
{
    /// <summary>
    /// A gateway callback as stored in Callbacks.EventData, read by name (Newtonsoft, any case):
    /// the reply to a consent request (consentRequest.id, response.requestId) or a consent
    /// notification (notification.status, consentId and consentDetail).
    /// </summary>
    public class RootObjectCallback
    {
        public Notification notification { get; set; }
        public ConsentRequestPart ConsentRequest { get; set; }
        public ResponsePart Response { get; set; }

        public class Notification
        {
            public string status { get; set; }
            public string consentId { get; set; }
            public ConsentDetailPart consentDetail { get; set; }
        }

        public class ConsentDetailPart
        {
            public string consentId { get; set; }
            public HipPart hip { get; set; }
            public RequesterPart Requester { get; set; }
            public List<CareContext> careContexts { get; set; }
        }

        public class HipPart
        {
            public string name { get; set; }
        }

        public class RequesterPart
        {
            public string Name { get; set; }
        }

        public class ConsentRequestPart
        {
            public string Id { get; set; }
            public string Status { get; set; }
        }

        public class ResponsePart
        {
            public string RequestId { get; set; }
        }
    }
}
