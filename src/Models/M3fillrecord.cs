using Hl7.Fhir.Model;


namespace WebApplication1.Models
{
    /// <summary>
    /// Generic record row with a heading and up to five text columns. Each list below holds the
    /// rows for one clinical section.
    /// </summary>
    public class M3fillrecord
    {
        public string? Headingname { get; set; }
        public string? Firstrecord { get; set; }
        public string? secondrecord { get; set; }
        public string? thirdtrecord { get; set; }
        public string? fourthrecord { get; set; }
        public string? fiverecord { get; set; }
        public List<M3fillrecord> usersinfo { get; set; }
        public List<M3fillrecord> medicine1 { get; set; }

        /// <summary>
        /// The three vital lists are separate sections that share the same row shape.
        /// </summary>
        public List<M3fillrecord> vital1 { get; set; }
                public List<M3fillrecord> vital2 { get; set; }
                        public List<M3fillrecord> vital3 { get; set; }

        public List<M3fillrecord> allerg1 { get; set; }

        public List<M3fillrecord> proce1 { get; set; }
        public List<M3fillrecord> test1 { get; set; }
        public List<M3fillrecord> test2 { get; set; }

        public List<M3fillrecord> familyhistory1 { get; set; }
        public List<M3fillrecord> medicalhistory1 { get; set; }
        public List<M3fillrecord> chiefcomplainthistory1 { get; set; }
        public List<M3fillrecord> advanapoint1 { get; set; }
        public List<M3fillrecord> immunization1 { get; set; }
        public List<M3fillrecord> invoicerecord1 { get; set; }

        /// <summary>
        /// Hl7.Fhir R4 Bundle carried alongside the display rows for the same record.
        /// </summary>
        public Bundle Bundle { get; set; }
    }
}
