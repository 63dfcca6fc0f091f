using System.Text;
using System.Text.Json;
using UglyToad.PdfPig;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// The ABHA prescription page (ABHAprescriptionupload): today's billed OPD patients, their
    /// prescription PDF, the report page, and the provider's answer to a consent and its
    /// health-information request, against the ABDM stand-in.
    /// </summary>
    [Collection("app")]
    public class ABHAprescriptionuploadControllerTests
    {
        private readonly AppFixture app;
        private static readonly Random random = new Random();

        public ABHAprescriptionuploadControllerTests(AppFixture app) => this.app = app;

        private record Visit(int Id, string Uhid, string Name);

        /// <summary>A patient's billed OPD visit on the given day with Dr. Asha Rao and a chief complaint (Fever), as reception and the prescription page write them.</summary>
        private Visit BilledVisit(string name, DateTime day)
        {
            string date = day.ToString("yyyy-MM-dd"), uhid = "UH" + random.Next(100000, 999999);
            app.Query("insert into tblreception ([20newrecord5],fax,Patientname,Sex,remark,adharcard,phno,address,patinetage,FinancialYear) values (@uh,'Mr.',@name,'Male','Ramesh','123412341234','9000000002','Pune','40','7')",
                ("@uh", uhid), ("@name", name));
            int repid = Convert.ToInt32(app.Query("select max(repid) from tblreception").Rows[0][0]);
            app.Query("insert into tblreception_detail (repid,goudno,[20newrecord5],[20newrecord1],opdnoipdno,Currentdate,FinancialYear,remark,Status) values (@repid,@goudno,@uh,'Dr. Asha Rao',7,@date,'7','OPD',2)",
                ("@repid", repid), ("@goudno", uhid[2..]), ("@uh", uhid), ("@date", date));
            int id = Convert.ToInt32(app.Query("select max(rep_detailid) from tblreception_detail").Rows[0][0]);
            app.Query("insert into tblopdbilling (patienthid,Departmentbillno,totalbalance,currentdate,Activesession) values (@id,31,0,@date,'7')", ("@id", id), ("@date", date));
            app.Query("insert into tblreceptiontreatmentdetails (Recptid,doctorid,treatmentid,date,FinancialYear) values (@id,'D1',1,@date,'7')", ("@id", id), ("@date", date));
            app.Query("insert into tblreceptiondetails (Recptid,Symptomsid,date,FinancialYear,Stautus) values (@id,1,@date,'7',0)", ("@id", id), ("@date", date));
            return new Visit(id, uhid, name);
        }

        private static StringContent Json(object body) => new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");

        [Fact]
        public async Task The_list_shows_todays_billed_OPD_patients_with_their_links()
        {
            var today = BilledVisit("Gopal Krishnan", DateTime.Today);
            BilledVisit("Yesterday Patient", DateTime.Today.AddDays(-1));

            string page = await app.Client.GetStringAsync("/ABHAprescriptionupload/Index");

            Assert.Contains($"<td>{today.Uhid}</td><td>7</td><td>31</td><td>Mr. Gopal Krishnan</td>", page);
            Assert.Contains($"/ABHAprescriptionupload/OPDPrescription?data1={today.Id}", page);
            Assert.DoesNotContain("Yesterday Patient", page);
        }

        [Fact]
        public async Task The_prescription_PDF_prints_the_patient_the_complaints_and_the_doctor()
        {
            var visit = BilledVisit("Meera Pillai", DateTime.Today);

            var reply = await app.Client.GetAsync("/ABHAprescriptionupload/OPDPrescription?data1=" + visit.Id);

            Assert.Equal("application/pdf", reply.Content.Headers.ContentType.MediaType);
            using var pdf = PdfDocument.Open(await reply.Content.ReadAsByteArrayAsync());
            string text = string.Join(" ", pdf.GetPages().Select(p => p.Text));
            Assert.Contains("Meera Pillai", text);
            Assert.Contains(visit.Uhid[2..], text);
            Assert.Contains("Chief Complaints", text);
            Assert.Contains("Fever", text);
            Assert.Contains("Dr. Asha Rao", text);
        }

        [Fact]
        public async Task The_report_page_links_the_visits_prescription()
        {
            var visit = BilledVisit("Rohit Sen", DateTime.Today);

            string page = await app.Client.GetStringAsync("/ABHAprescriptionupload/OPDPriscriptionreportnewreport?data1=" + visit.Id);

            Assert.Contains("/ABHAprescriptionupload/OPDPrescription?data1=" + visit.Id, page);
        }

        [Fact]
        public async Task Answering_a_consent_acknowledges_it_and_its_health_information_request()
        {
            using var network = new HttpClient { BaseAddress = new Uri(app.Abdm.BaseUrl) };
            network.DefaultRequestHeaders.Add("X-HIP-ID", "YOUR_HIP_ID");
            // A care context linked for the patient; the patient grants a consent for it at once.
            await network.PostAsync("/api/hiecm/hip/v3/link/carecontext", Json(new
            {
                abhaAddress = "ravi.kumar@abdm",
                patient = new[] { new { referenceNumber = "UH1", display = "Ravi Kumar", careContexts = new[] { new { referenceNumber = "OPD-AP-1", display = "OPD visit" } }, hiType = "Prescription", count = 1 } },
            }));
            string consentId = JsonDocument.Parse(await network.GetStringAsync("/webhook/callback")).RootElement.GetProperty("notification").GetProperty("consentId").GetString();
            Assert.Contains("LinkContextenct", await app.Client.GetStringAsync("/ABHAprescriptionupload/IndexProcess?data1=1"));

            var reply = await app.Post("/ABHAprescriptionupload/LinkContextenct", ("name", ""), ("email", ""));

            Assert.Equal("Ready Record For Upload", await reply.Content.ReadAsStringAsync());
            var ack = JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/consent/v3/request/hip/on-notify")).Body).RootElement;
            Assert.Equal(consentId, ack.GetProperty("consent").GetProperty("consentId").GetString());
            string transactionId = JsonDocument.Parse(await network.GetStringAsync("/webhook/callback")).RootElement.GetProperty("transactionId").GetString();
            var onRequest = JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/health-information/hip/on-request")).Body).RootElement.GetProperty("hiStatusResponse");
            Assert.Equal((transactionId, "ACKNOWLEDGED"), (onRequest.GetProperty("transactionId").GetString(), onRequest.GetProperty("hiStatus").GetString()));
        }

        [Fact]
        public async Task Without_a_consent_in_the_inbox_nothing_is_acknowledged()
        {
            using var network = new HttpClient { BaseAddress = new Uri(app.Abdm.BaseUrl) };
            // The latest callback is a link token, not a consent.
            await network.PostAsync("/api/hiecm/v3/token/generate-token", Json(new { abhaAddress = "ravi.kumar@abdm" }));
            int acks = app.Abdm.Received.Count(r => r.Path.EndsWith("/hip/on-notify"));

            var reply = await app.Post("/ABHAprescriptionupload/LinkContextenct", ("name", ""), ("email", ""));

            Assert.Equal("Consent Not Receive Generated", await reply.Content.ReadAsStringAsync());
            Assert.Equal(acks, app.Abdm.Received.Count(r => r.Path.EndsWith("/hip/on-notify")));
        }
    }
}
