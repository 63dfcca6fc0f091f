using System.Data;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using UglyToad.PdfPig;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// Discharge-summary entry, with the seed's inpatients: 921 (admitted, last OPD visit 922), 923 (admitted, ABHA),
    /// 924 (admitted, no ABHA), 925 (discharged).
    /// </summary>
    [Collection("app")]
    public class DischargeProcesControllerTests
    {
        private readonly AppFixture app;

        public DischargeProcesControllerTests(AppFixture app) => this.app = app;

        private static Dictionary<string, object> Row(int patient, object fields)
        {
            var row = new Dictionary<string, object> { ["treatmentid"] = 1, ["Patietnautoid"] = patient, ["doctorid"] = "D1" };
            foreach (var p in fields.GetType().GetProperties()) row[p.Name] = p.GetValue(fields);
            return row;
        }

        private async Task<string> Save(string action, params object[] rows)
        {
            var reply = await app.Client.PostAsJsonAsync("/DischargeProces/" + action, rows);
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            return await reply.Content.ReadAsStringAsync();
        }

        // The page posts {"Patientid": "<id>"}; the action reads that exact name.
        private Task<HttpResponseMessage> Vitals(string action, string patient) =>
            app.Client.PostAsync("/DischargeProces/" + action, new StringContent("{\"Patientid\":\"" + patient + "\"}", System.Text.Encoding.UTF8, "application/json"));

        private string One(string sql) => app.Query(sql).Rows[0][0].ToString();

        private static string PdfText(byte[] pdf)
        {
            using var doc = PdfDocument.Open(pdf);
            return string.Join(" ", doc.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
        }

        [Fact]
        public async Task Admitted_list_shows_the_patients_awaiting_a_summary_and_finds_one_by_uhid_or_phone()
        {
            string list = await app.Client.GetStringAsync("/DischargeProces/Index");
            Assert.Contains("Sunil Pawar", list);
            Assert.Contains("/DischargeProces/Processdetailsd?data1=921", list);
            Assert.DoesNotContain("Pooja Shinde", list);

            string byUhid = await (await app.Post("/DischargeProces/Index", ("ComUhidno", "921"), ("PhoneNumber", ""))).Content.ReadAsStringAsync();
            Assert.Contains("Sunil Pawar", byUhid);
            Assert.DoesNotContain("Asha Kale", byUhid);
            string byPhone = await (await app.Post("/DischargeProces/Index", ("ComUhidno", "0"), ("PhoneNumber", "9876500921"))).Content.ReadAsStringAsync();
            Assert.Contains("sunil.p@sbx", byPhone);
        }

        [Fact]
        public async Task Opening_a_patient_starts_the_summary_from_the_last_opd_visit_and_searches_snomed()
        {
            var pick = await app.Client.GetAsync("/DischargeProces/Processdetailsd?data1=921");
            Assert.Equal("/DischargeProces/DischargeProcess", pick.Headers.Location.OriginalString);
            string page = await app.Client.GetStringAsync("/DischargeProces/DischargeProcess");
            Assert.Contains("Patient no. 921 | Department 1 | Doctor D1", page);
            // The chief complaint and the vitals of OPD visit 922.
            Assert.Contains(">Cough-49727002</textarea>", page);
            Assert.Contains("{ Patientid: '922' }", page);
            var vitals = await Vitals("GetCitiesByDepartment", "922");
            var pulse = JsonDocument.Parse(await vitals.Content.ReadAsStringAsync()).RootElement.GetProperty("data")[0];
            Assert.Equal("Pulse", pulse.GetProperty("Feature_name").GetString());
            Assert.Equal("92", pulse.GetProperty("Actual_value").GetString());

            string found = await app.Client.GetStringAsync("/DischargeProces/AutoComplete?prefix=fev&prefix1=ChiefComplaints");
            Assert.Equal("[{\"itemName\":\"Fever-386661006\",\"id\":\"386661006\"}]", found);
            Assert.Contains(app.Abdm.Received, r => r.Path.StartsWith("/csnoserv/api/search/search?term=fev&semantictag=finding"));
        }

        [Fact]
        public async Task Search_answers_an_empty_list_when_the_terminology_server_fails()
        {
            string url = Global.terminologysearchapiworkglobal;
            Global.terminologysearchapiworkglobal = app.Abdm.BaseUrl + "/csnoserv/api/missing?term=";
            try
            {
                var reply = await app.Client.GetAsync("/DischargeProces/AutoComplete?prefix=fev&prefix1=ChiefComplaints");
                Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
                Assert.Equal("[]", await reply.Content.ReadAsStringAsync());
            }
            finally
            {
                Global.terminologysearchapiworkglobal = url;
            }
        }

        [Fact]
        public async Task Saving_the_sections_writes_the_summary_rows_and_new_terms_into_the_masters()
        {
            Assert.Equal("{\"success\":true}", await Save("Insertchiefcomplaint", Row(923, new { Chiefcomplaintname = "Fever-386661006" }), Row(923, new { Chiefcomplaintname = "Dyspnea-267036007" })));
            string dyspnea = One("select id from tblsymptionmaster where combinerecord='Dyspnea-267036007' and abdmstcode='267036007' and Symptiomname='Dyspnea'");
            Assert.Equal(new[] { "1", dyspnea }, app.Query("select patientdiagnosis from tbldischargefinaltablewithdoctorfindinP where patientid='923' order by patientdiagnosis").Rows.Cast<DataRow>().Select(r => r[0].ToString()));

            Assert.Equal("{\"data\":true}", await Save("Insertdiagnosisdetailsd", Row(923, new { Chiefcomplaintname = "Pneumonia-233604007" })));
            Assert.Equal(One("select id from tbldiagnosisprovisional where combinerecord='Pneumonia-233604007'"), One("select dignosisname from tblDischargediagnosis where patientid='923'"));

            await Save("InsertExamfindigdetailsd", Row(923, new { Chiefcomplaintname = "Appendicectomy-80146002" }));
            Assert.Equal("1", One("select patientdiagnosis from tbldischargesurgicalprocedure where patientid='923'"));

            await Save("InsertExamfindigdetailsdvital", Row(923, new { Chiefcomplaintname = "Pulse", comtxtvitalresutlnames = "84" }));
            Assert.Equal("84", One("select resulat from tbldischagetonexaminationdetails where patientid='923' and checkup=1"));

            await Save("InsertInvestigatindetialsdworkind", Row(923, new { Chiefcomplaintname = "Complete blood count-26604007" }));
            Assert.Equal("1", One("select investigationid from a11atbldischargeinvestigation where patientid='923'"));

            await Save("Insertmedicinedetailsworking", Row(923, new { Chiefcomplaintname = "Paracetamol 500 mg-322236009", Chiefcomplaintname2 = "0", Chiefcomplaintnameid2 = "2", Chiefcomplaintname1 = "5 days", Chiefcomplaintnameid1 = "After food", resioncodedurationwi1 = "if fever" }));
            var med = app.Query("select medicineid, Disageid, field3, wayofuse, a20newrecord5 from tbldischagetmedicicaldetails1dishcarge where Recptid='923'").Rows[0];
            Assert.Equal(new[] { "1", "2", "5 days", "1", "if fever" }, med.ItemArray.Select(v => v.ToString()));

            await Save("insertintoadvicepreventive", Row(923, new { Chiefcomplaintname = "Soft diet" }));
            Assert.Equal(One("select id from tblsummaryofinvestiagan9new where combinerecord='Soft diet'"), One("select coursesinthehospotal from tbldischargefinaltablesummaryofinvestigatinew9 where patientid='923'"));
            await Save("Insertpasthistory", Row(923, new { Chiefcomplaintname = "Asthma-195967001" }));
            Assert.Equal(One("select id from tblfamilyhisory where combinerecord='Asthma-195967001'"), One("select coursesinthehospotal from tbldischargefinaltablefamilyhistory where patientid='923'"));
            await Save("Insertallergieshistory", Row(923, new { Chiefcomplaintname = "Penicillin allergy-91936005" }));
            Assert.Equal(One("select id from tbldischargedetailsnewtableadddother5 where combinerecord='Penicillin allergy-91936005'"), One("select coursesinthehospotal from tbldischargefinaltabledischargedetailsdnew11newtableaddother5 where patientid='923'"));

            // Saving a section again replaces the patient's rows.
            await Save("Insertchiefcomplaint", Row(923, new { Chiefcomplaintname = "Cough-49727002" }));
            Assert.Equal("2", app.Query("select patientdiagnosis from tbldischargefinaltablewithdoctorfindinP where patientid='923'").Rows.Cast<DataRow>().Single()[0].ToString());
        }

        [Fact]
        public async Task Finalising_discharges_the_patient_keeps_the_next_appointment_stores_the_pdf_and_queues_it()
        {
            await Save("Insertchiefcomplaint", Row(923, new { Chiefcomplaintname = "Headache-25064002" }));
            string next = DateTime.Today.AddDays(7).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal("{\"data\":true}", await Save("Insertremarkandnextappointment", Row(923, new { Chiefcomplaintname = next + " 10:00 AM - " + next + " 11:00 AM" })));

            Assert.Equal("6", One("select Status from tblreception_detail where rep_detailid=923"));
            var discharge = app.Query("select nextappointment, statusf1 from tblpatientdischarge where patienthid=923").Rows[0];
            Assert.Equal(DateTime.Today.AddDays(7), Convert.ToDateTime(discharge["nextappointment"]));
            Assert.Equal(DateTime.Today.AddDays(7).ToString("yyyy-MM-dd") + " 10:00 AM", discharge["statusf1"].ToString());

            string text = PdfText(Convert.FromBase64String(One("select pdfbyte from tblreception_detail where rep_detailid=923")));
            Assert.Contains("Asha", text);
            Assert.Contains("Headache", text);
            // Without a patient the report fails instead of giving an empty PDF.
            Assert.Equal(HttpStatusCode.InternalServerError, (await app.Client.GetAsync("/DischargeProces/IPDPriscriptionreportnewreportsavetime")).StatusCode);

            var queue = app.Query("select addressnew, abhanumber, patientautoid, patientautoidcomnile from [19abdmpriscriptiondetailsdfi] where patientmasterid=923 and prescriptiontype='DischargeSummary'").Rows.Cast<DataRow>().Single();
            Assert.Equal(new[] { "asha.k@sbx", "91-5555-6666-7777", "9023", "9023-8" }, queue.ItemArray.Select(v => v.ToString()));
            Assert.DoesNotContain("Asha Kale", await app.Client.GetStringAsync("/DischargeProces/Index"));
        }

        [Fact]
        public async Task Finalising_a_patient_without_abha_discharges_but_queues_nothing()
        {
            await Save("Insertremarkandnextappointment", Row(924, new { Chiefcomplaintname = "" }));
            Assert.Equal("6", One("select Status from tblreception_detail where rep_detailid=924"));
            Assert.Empty(app.Query("select id from [19abdmpriscriptiondetailsdfi] where patientmasterid=924").Rows);
            Assert.Equal("", One("select coalesce(statusf1,'') from tblpatientdischarge where patienthid=924"));
        }

        [Fact]
        public async Task Discharged_list_shows_the_discharged_patient_and_opens_its_saved_summary_for_editing()
        {
            await Save("Insertdiagnosisdetailsd", Row(925, new { Chiefcomplaintname = "Sinusitis-36971009" }));
            await Save("InsertExamfindigdetailsdvital", Row(925, new { Chiefcomplaintname = "Temperature", comtxtvitalresutlnames = "99.1" }));

            string list = await app.Client.GetStringAsync("/DischargeProces/IndexUpdate");
            Assert.Contains("Pooja Shinde", list);
            Assert.Contains("/DischargeProces/ProcessdetailsdUpdate?data1=925", list);
            Assert.DoesNotContain("Sunil Pawar", list);
            string byUhid = await (await app.Post("/DischargeProces/IndexUpdate", ("ComUhidno", "925"), ("PhoneNumber", ""))).Content.ReadAsStringAsync();
            Assert.Contains("/DischargeProces/Reportprocessdetiasd?data1=925", byUhid);

            var pick = await app.Client.GetAsync("/DischargeProces/ProcessdetailsdUpdate?data1=925");
            Assert.Equal("/DischargeProces/DischargeProcessUpdate", pick.Headers.Location.OriginalString);
            string page = await app.Client.GetStringAsync("/DischargeProces/DischargeProcessUpdate");
            Assert.Contains("Patient no. 925", page);
            Assert.Contains(">Sinusitis-36971009</textarea>", page);
            var vitals = await Vitals("GetCitiesByDepartmentupdate", "925");
            var temperature = JsonDocument.Parse(await vitals.Content.ReadAsStringAsync()).RootElement.GetProperty("data")[0];
            Assert.Equal("Temperature", temperature.GetProperty("Feature_name").GetString());
            Assert.Equal("99.1", temperature.GetProperty("Actual_value").GetString());
        }

        [Fact]
        public async Task Printing_gives_the_discharge_summary_pdf_with_the_patient_and_its_sections()
        {
            await Save("Insertchiefcomplaint", Row(925, new { Chiefcomplaintname = "Abdominal pain-21522001" }));
            await Save("Insertallergieshistory", Row(925, new { Chiefcomplaintname = "Latex allergy-300916003" }));
            var reply = await app.Client.GetAsync("/DischargeProces/Reportprocessdetiasd?data1=925");
            Assert.Equal("application/pdf", reply.Content.Headers.ContentType.MediaType);
            string text = PdfText(await reply.Content.ReadAsByteArrayAsync());
            Assert.Contains("Pooja", text);
            Assert.Contains("Abdominal pain", text);
            Assert.Contains("Latex allergy", text);
            Assert.Contains("City Care Hospital", text);
        }
    }
}
