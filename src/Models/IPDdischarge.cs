using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace WebApplication1.Models
{
    public class IPDdischarge
    {
        	/// <summary>
        	/// Accepts ten digits in groups of 3-3-4, with optional parentheses around the first
        	/// group and an optional "-", "." or space after each of the first two groups. For
        	/// example "(123) 456-7890" and "123.456.7890" pass.
        	/// </summary>
        	[Required(ErrorMessage = "Contact No. is required.")]
	[Display(Name = "Contact No.")]
	[DataType(DataType.PhoneNumber)]
	[RegularExpression(@"^\(?([0-9]{3})\)?[-. ]?([0-9]{3})[-. ]?([0-9]{4})$", ErrorMessage = "Not a valid phone number")]
        public string PhoneNumber { get; set; }
        
        /// <summary>
        /// Numeric UHID shown under the same label as the string UHID property.
        /// </summary>
        [Display(Name = "UHID")]
        public int ComUhidno { get; set; }
        public int PatientID { get; set; }
        public int RepmasterID { get; set; }
        [DisplayName("UHID")]
        public string UHID { get; set; }
        [DisplayName("IPD No.")]
        public string IPDNO { get; set; }
        [DisplayName("Patient Name")]
        public string PatientName { get; set; }
        [DisplayName("Guardian Name")]
        public string GuardianName { get; set; }
        [DisplayName("ABHA No.")]

        public string ABHAno { get; set; }
        [DisplayName("Contact No.")]

        public string ContactNo { get; set; }
        [DisplayName("Patient Type")]

        public string PatietnType { get; set; }
        [DisplayName("Room No.")]

        public string Bedno { get; set; }
        [DisplayName("Address")]

        public string Address { get; set; }
        [DisplayName("Sex")]

        public string sex { get; set; }
        /// <summary>
        /// Holds the rows for a list view of discharges, each row being this same model.
        /// </summary>
        public List<IPDdischarge> FillRecordipddischarge { get; set; }
        public string ABHANumber { get; set; }        
        public string PreferredAbhaAddress { get; set; }
    }
}
