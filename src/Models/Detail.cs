namespace WebApplication1.Models
{
    /// <summary>
    /// The imaging report page: the patient's pending radiology tests and the visit
    /// (Patietnautoid, Patiettypedetailsd), and, as posted back, the report text
    /// (Departmentfinalname) of one radiology test (radiologyid).
    /// </summary>
    public class Detail
    {
        public List<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> COMINVESTIGATIONDETAILSD { get; set; }
        public List<Detail> OPDBILLINGONLYDETAILSD { get; set; }
        public int Patietnautoid { get; set; }
        public string Patiettypedetailsd { get; set; }
        public string Departmentfinalname { get; set; }
        public string radiologyid { get; set; }
    }
}
