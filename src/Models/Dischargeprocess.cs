using Microsoft.AspNetCore.Mvc.Rendering;

namespace WebApplication1.Models
{
    /// <summary>
    /// The discharge summary form of an admitted patient.
    /// </summary>
    public class Dischargeprocess
    {
        public int patientmasterid { get; set; }
        public string statushead { get; set; }
        public string textheaddetails { get; set; }
        public List<SelectListItem> ComDrremedicinedropdown { get; set; }
        public List<SelectListItem> ComDrredosagedropdown { get; set; }
        public List<SelectListItem> ComDrrewayofuseddropdown { get; set; }
        public List<SelectListItem> COmdropdownvitaldetailsd { get; set; }
        public List<SelectListItem> comboboxwayofusedworking { get; set; }
        public List<Dischargeprocess> FillheadRecordipddischarge { get; set; }
        public List<Dischargeprocess> Fillrecordpatientdischargedetails { get; set; }
        public List<Dischargeprocess> Fillvitalnamevalues { get; set; }
        public List<Dischargeprocess> FillMedicinenamevalues { get; set; }
        public string txtdiagnosis { get; set; }
        public string txtprocedure { get; set; }
        public string txtpresentingcomplaints { get; set; }
        public string txtinvestigation { get; set; }
        public string txtcoursehospital { get; set; }
        public string TXTFAMILYHISTORY { get; set; }
        public string txtsummaryofinvesti9 { get; set; }
        public string txtcoursehositaldetails10 { get; set; }
        public string txtdischargesumary11 { get; set; }
        public string txtconditionondischarge { get; set; }
        public string TXTFINALDIAGNOSIS { get; set; }
        public int dropdownvitaldetailsd { get; set; }
        public string txtvitalNamefinralvalues { get; set; }
        public string txtvitalresultvalues { get; set; }
        public string txtmedicienmastename { get; set; }
        public string txtdosagedetailsd { get; set; }
        public string txtDurationdetailsd { get; set; }
        public string txtroutedetails { get; set; }
        public string txtfrequencydetailsd { get; set; }
        public string txtDate { get; set; }
    }
}
