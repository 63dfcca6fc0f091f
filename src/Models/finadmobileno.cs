namespace WebApplication1.Models
{
    /// <summary>
    /// One entry of the reply to the ABHA search by mobile number: its transaction and the ABHA accounts found.
    /// </summary>
    public class finadmobileno
    {
        public string txnId { get; set; }
        public List<Account> ABHA { get; set; }

        public class Account
        {
            public string index { get; set; }
            public string ABHANumber { get; set; }
            public string name { get; set; }
            public string gender { get; set; }
        }
    }
}
