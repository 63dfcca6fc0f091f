/*
 * Holds one patient row of the IPD account report plus the report's date range, and a list of rows
 * of the same type so one instance can carry the whole report. Display attributes give the column
 * headers. The amounts are doubles, while the dates stay strings.
 */
using System.ComponentModel.DataAnnotations;

namespace WebApplication1.Models
{
    public class AccountReportdetails
    {
        [Display(Name = "UHID")]
        public string uhidno { get; set; }

    
        [Display(Name = "IPD No.")]
        public string ipdno { get; set; }

        [Display(Name = "Bill No.")]
        public string Billno { get; set; }

        [Display(Name = "Doctor Name")]
        public string Doctorname { get; set; }

        [Display(Name = "Patient Name")]
        public string PatientName { get; set; }


        [Display(Name = "Address")]
        public string PatientaddressName { get; set; }

        [Display(Name = "Contact No.")]
        public string PatientContactno { get; set; }

        [Display(Name = "Age")]
        public string Patientage { get; set; }

        [Display(Name = "Gender")]
        public string PatientGender { get; set; }

        /// <summary>
        /// The admission moment is kept twice, once with the time and once as a date only. Both are
        /// plain strings, so nothing here keeps them consistent with each other.
        /// </summary>
        [Display(Name = "Adm Date/Time")]
        public string admdateandtime { get; set; }

        [Display(Name = "Adm Date")]
        public string admdate { get; set; }

        [Display(Name = "Dis Date")]
        public string Disdate { get; set; }

        [Display(Name = "Patient Type")]
        public string PatientType { get; set; }

        /// <summary>
        /// Each amount is set on its own. Nothing in this class computes BalanceAmount from the
        /// total, discount, return or received amounts.
        /// </summary>
        [Display(Name = "Total Amount")]
        public double TotalAmount { get; set; }
        [Display(Name = "Dis Amount")]
        public double DisAmount { get; set; }
        [Display(Name = "Return Amount")]
        public double ReturnAmount { get; set; }

        [Display(Name = "Rec Amount")]
        public double RecAmount { get; set; }

        [Display(Name = "Balance Amount")]
        public double BalanceAmount { get; set; }

        /// <summary>
        /// The report range bounds are strings, so they are neither parsed nor checked against each
        /// other.
        /// </summary>
        public string FirstCurrentdate { get; set; }
        public string secondCurrentdate { get; set; }



        /// <summary>
        /// The row list has no initializer and is null until it is assigned.
        /// </summary>
        public List<AccountReportdetails> Fillrecordipdrecordpatientdetailsd { get; set; }


    }
}
