/*
 * Models the consent rows shown for ABHA records. ABDMfinal carries one row's fields and can also
 * act as the container, holding lists of further ABDMfinal rows. The Display attributes supply the
 * column labels a view shows.
 */
using System.ComponentModel.DataAnnotations;

namespace WebApplication1.Models
{
    public class ABDMfinal
    {
        /// <summary>
        /// These self-typed lists have no initializer, so they stay null until assigned, and a view
        /// that loops over them needs them set first.
        /// </summary>
        public List<ABDMfinal> Fillrequestabdm { get; set; }
        public List<ABDMfinal> Fillgrandedabdm { get; set; }

        public string H1 { get; set; }
        public string H2 { get; set; }
        public string H3 { get; set; }
        public string H4 { get; set; }
        public string H5 { get; set; }

        public string ABDMrequestedby { get; set; }
        public string REVOKEDtimeandkdk { get; set; }

        public string denimestatuskd { get; set; }
        public string denimedtimeandkdk { get; set; }


        public string Hospitalnameconsentdetailsd { get; set; }
        public List<ABDMfinal> ABDMFinallwokdkdkdkdk { get; set; }

        public string abhaAddresskddk { get; set; }
         
        /// <summary>
        /// Display(Name) supplies the label that DisplayNameFor and the label tag helpers show in
        /// place of the property name.
        /// </summary>
        [Display(Name = "Name")]
        public string? ABHAName { get; set; } 

        [Display(Name = "ABHA Address")]
        public string? ABHANumberabha { get; set; }  

        [Display(Name = "Status")]
        public string? ABHAStatus { get; set; }  

        [Display(Name = "HIP")]
        public string? ABHAHIP { get; set; }  

        [Display(Name = "HIU")]
        public string? ABHARequestby { get; set; }  
        /// <summary>
        /// ABHAExpiry and ABHAFrom both carry the label "From", so on screen their headings look
        /// the same.
        /// </summary>
        [Display(Name = "From")]
        public string? ABHAExpiry { get; set; }
        [Display(Name = "To Date")]
        public string? ABHAtodateExpiry { get; set; }

        [Display(Name = "From")]
        public string? ABHAFrom { get; set; }
        [Display(Name = "To")]
        public string? ABHATo { get; set; }

        [Display(Name = "Consentid")]
        public string? ABHAConsentid { get; set; }
    }

    /// <summary>
    /// This class declares no members.
    /// </summary>
    public class abdmuploadfilae
    {
       
    }
}
