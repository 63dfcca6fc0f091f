using System.Data;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using UglyToad.PdfPig;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// IPD prescription: the admitted patient 911 of the seed, and an OPD visit of today (made here; its ids come from the identity columns) for the
    /// lists of today's prescriptions.
    /// </summary>
    [Collection("app")]
    public class IPDPrescriptionControllerTests
    {
        private readonly AppFixture app;

        public IPDPrescriptionControllerTests(AppFixture app) => this.app = app;

        private static object Row(string patient, object fields) =>
            new Dictionary<string, object>(((IEnumerable<KeyValuePair<string, object>>)new Dictionary<string, object> { ["treatmentid"] = 1, ["Patietnautoid"] = int.Parse(patient), ["doctorid"] = "D1" })
                .Concat(fields.GetType().GetProperties().Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(fields)))));

        private async Task<string> Save(string action, params object[] rows)
        {
            var reply = await app.Client.PostAsJsonAsync("/IPDPrescription/" + action, rows);
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            return await reply.Content.ReadAsStringAsync();
        }

        private static string PdfText(byte[] pdf)
        {
            using var doc = PdfDocument.Open(pdf);
            return string.Join(" ", doc.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
        }

        /// <summary>An OPD visit of today, billed (status 2), with its department and doctor; returns its rep_detailid.</summary>
        private int OpdVisitOfToday()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            var found = app.Query("select t1.rep_detailid from tblreception t inner join tblreception_detail t1 on (t.repid=t1.repid) where t.phno='9876500931'");
            if (found.Rows.Count > 0) return Convert.ToInt32(found.Rows[0][0]);
            app.Query("insert into tblreception (fax,Patientname,remark,adharcard,phno,address,Sex,patinetage,pancard,voteridcard,FinancialYear) values ('Ms.','Leela Deshmukh','Vijay Deshmukh','','9876500931','Hadapsar, Pune','Female','29','','','7')");
            int repid = Convert.ToInt32(app.Query("select repid from tblreception where phno='9876500931'").Rows[0][0]);
            app.Query("insert into tblreception_detail (repid,goudno,opdnoipdno,remark,Status,FinancialYear,Currentdate,[20newrecord1],[20newrecord5]) values (@r,@r,31,'OPD',2,'7',@d,'Dr. Vikram Singh','9031')", ("@r", repid), ("@d", today));
            int visit = Convert.ToInt32(app.Query("select rep_detailid from tblreception_detail where repid=@r", ("@r", repid)).Rows[0][0]);
            app.Query("insert into tblopdbilling (patienthid,Departmentbillno,totalbalance,currentdate,Activesession) values (@v,41,0,@d,'7')", ("@v", visit), ("@d", today));
            app.Query("insert into tblreceptiontreatmentdetails (Recptid,doctorid,treatmentid,type,FinancialYear,date) values (@v,'D2',2,'OPD','7',@d)", ("@v", visit), ("@d", today));
            return visit;
        }

        [Fact]
        public async Task Admitted_patients_list_shows_the_inpatient_and_finds_it_by_uhid_or_phone()
        {
            string list = await app.Client.GetStringAsync("/IPDPrescription/Index");
            Assert.Contains("Kiran Patil", list);
            Assert.Contains("/IPDPrescription/Regular?data1=911", list);

            string byUhid = await (await app.Post("/IPDPrescription/Index", ("ComUhidno", "911"), ("PhoneNumber", ""))).Content.ReadAsStringAsync();
            Assert.Contains("Kiran Patil", byUhid);
            string byPhone = await (await app.Post("/IPDPrescription/Index", ("ComUhidno", "0"), ("PhoneNumber", "9876500911"))).Content.ReadAsStringAsync();
            Assert.Contains("Kiran Patil", byPhone);
            string none = await (await app.Post("/IPDPrescription/Index", ("ComUhidno", "0"), ("PhoneNumber", "1111111111"))).Content.ReadAsStringAsync();
            Assert.DoesNotContain("Kiran Patil", none);
        }

        [Fact]
        public async Task Picking_an_admitted_patient_opens_the_prescription_page_with_its_department_doctor_and_masters()
        {
            var pick = await app.Client.GetAsync("/IPDPrescription/Regular?data1=911");
            Assert.Equal("/IPDPrescription/IPDPrescription", pick.Headers.Location.OriginalString);
            string page = await app.Client.GetStringAsync("/IPDPrescription/IPDPrescription");
            // The department and doctor come from the patient's IPD treatment row.
            Assert.Contains("Patient no. 911 | Department 1 | Doctor D1", page);
            Assert.Contains(">Fever</option>", page);
            Assert.Contains(">Paracetamol 500 mg</option>", page);
            Assert.Contains(">Pulse</td>", page);

            string ways = await app.Client.GetStringAsync("/IPDPrescription/AutoCompletemedicineComplaint2?prefix=Aft&prefix1=");
            Assert.Equal("[{\"label\":\"After food\",\"val\":\"After food\"}]", ways);
        }

        [Fact]
        public async Task Saving_the_sections_writes_the_patients_rows_and_a_new_name_into_its_master()
        {
            Assert.Equal("{\"success\":true}", await Save("Insertchiefcomplaint",
                Row("911", new { Chiefcomplaintnameid = "1", Chiefcomplaintname = "Fever" }), Row("911", new { Chiefcomplaintnameid = "0", Chiefcomplaintname = "Giddiness" })));
            string giddiness = app.Query("select id from tblsymptionmaster where Symptiomname='Giddiness'").Rows[0][0].ToString();
            var complaints = app.Query("select Symptomsid, doctorid, FinancialYear from tblreceptiondetails where Recptid=911 order by Symptomsid");
            Assert.Equal(new[] { "1", giddiness }, complaints.Rows.Cast<DataRow>().Select(r => r[0].ToString()).OrderBy(x => x.Length).ThenBy(x => x));
            Assert.Equal("D1", complaints.Rows[0]["doctorid"].ToString());
            Assert.Equal("7", complaints.Rows[0]["FinancialYear"].ToString());

            await Save("Insertdiagnosisdetailsd", Row("911", new { Chiefcomplaintnameid = "2", Chiefcomplaintname = "Essential hypertension" }));
            Assert.Equal("2", app.Query("select provisionaldiagnosisid from tblreceptionprovisiondiagnosisdetails where Recptid=911").Rows[0][0].ToString());

            await Save("InsertExamfindigdetailsdvital", Row("911", new { Chiefcomplaintnameid = "1", comtxtvitalresutlnames = "88" }));
            Assert.Equal("88", app.Query("select Result from tblreceptioncheckupdetails where Recptid=911 and Checkupid=1").Rows[0][0].ToString());

            // A test found in the pathology master is a pathology row; a radiology name is a radiology row.
            await Save("InsertInvestigatindetialsdworkind", Row("911", new { Chiefcomplaintnameid = "1", Chiefcomplaintname = "Haemoglobin" }),
                Row("911", new { Chiefcomplaintnameid = "1", Chiefcomplaintname = "Chest X-Ray PA View-Chest radiograph-X-Ray" }));
            Assert.Equal("1", app.Query("select testid from tblreceptiontestopddetails where Recptid=911").Rows[0][0].ToString());
            Assert.Equal("1", app.Query("select RadilogyMasterid from tblopdrediologytable where Patientid=911").Rows[0][0].ToString());

            Assert.Equal("{\"data\":true}", await Save("Insertmedicinedetailsworking",
                Row("911", new { Chiefcomplaintname2 = "1", Chiefcomplaintname = "Paracetamol 500 mg", Chiefcomplaintnameid2 = "2", Chiefcomplaintname1 = "5 days", Chiefcomplaintnameid1 = "Before food" })));
            var med = app.Query("select medicineid, Disageid, field3, wayofuse from tblreceptionmedicineopddetails where Recptid=911").Rows[0];
            Assert.Equal(new[] { "1", "2", "5 days", "2" }, med.ItemArray.Select(v => v.ToString()));
            Assert.Single(app.Query("select Patientid from tblsendmedicinerequestforopd where Patientid=911").Rows);

            // Saving a section again replaces the patient's rows.
            await Save("Insertchiefcomplaint", Row("911", new { Chiefcomplaintnameid = "2", Chiefcomplaintname = "Cough" }));
            Assert.Equal("2", app.Query("select Symptomsid from tblreceptiondetails where Recptid=911").Rows.Cast<DataRow>().Single()[0].ToString());
        }

        [Fact]
        public async Task A_failed_diagnosis_row_is_reported_and_the_rows_after_it_are_still_saved()
        {
            Assert.Equal("{\"success\":false}", await Save("Insertdiagnosisdetailsd",
                Row("911", new { Chiefcomplaintnameid = "x", Chiefcomplaintname = "bad" }), Row("911", new { Chiefcomplaintnameid = "2", Chiefcomplaintname = "Essential hypertension" })));
            Assert.Equal("2", app.Query("select provisionaldiagnosisid from tblreceptionprovisiondiagnosisdetails where Recptid=911").Rows.Cast<DataRow>().Single()[0].ToString());
        }

        [Fact]
        public async Task An_investigation_in_neither_master_is_not_saved_as_a_radiology_order()
        {
            await Save("InsertInvestigatindetialsdworkind", Row("911", new { Chiefcomplaintnameid = "1", Chiefcomplaintname = "Thyroid profile" }));
            Assert.Empty(app.Query("select RadilogyMasterid from tblopdrediologytable where Patientid=911").Rows);
        }

        [Fact]
        public async Task Reopening_ticks_only_the_saved_investigation_and_keeps_a_medicine_entered_as_new()
        {
            string visit = OpdVisitOfToday().ToString();
            // Haemoglobin (test 1) is saved; Chest X-Ray (radiology 1) has the same id and is not.
            await Save("InsertInvestigatindetialsdworkind", Row(visit, new { Chiefcomplaintnameid = "1", Chiefcomplaintname = "Haemoglobin" }));
            await Save("Insertmedicinedetailsworking", Row(visit, new { Chiefcomplaintname2 = "0", Chiefcomplaintname = "Zincovit syrup", Chiefcomplaintnameid2 = "1", Chiefcomplaintname1 = "10 days", Chiefcomplaintnameid1 = "After food" }));
            string zincovit = app.Query("select id from medicinemaster where Medicinename='Zincovit syrup'").Rows[0][0].ToString();

            await app.Client.GetAsync("/IPDPrescription/Regularupdate?data1=" + visit);
            string page = await app.Client.GetStringAsync("/IPDPrescription/IPDPrescriptionUpdate");

            Assert.Contains("<option value=\"1\" selected=\"selected\">Haemoglobin</option>", page);
            Assert.Contains("<option value=\"1\">Chest X-Ray PA View-Chest radiograph-X-Ray</option>", page);
            // Not in the drop-down, so the page adds it to the row by its saved id and name.
            Assert.DoesNotContain($"<option value=\"{zincovit}\">", System.Text.RegularExpressions.Regex.Match(page, "<select id=\"medicines\" hidden>.*?</select>").Value);
            Assert.Contains($"{{\"id\":{zincovit},\"name\":\"Zincovit syrup\"", page);

            // Saved the other way round, the radiology is ticked and the test is not.
            await Save("InsertInvestigatindetialsdworkind", Row(visit, new { Chiefcomplaintnameid = "1", Chiefcomplaintname = "Chest X-Ray PA View-Chest radiograph-X-Ray" }));
            page = await app.Client.GetStringAsync("/IPDPrescription/IPDPrescriptionUpdate");
            Assert.Contains("<option value=\"1\">Haemoglobin</option>", page);
            Assert.Contains("<option value=\"1\" selected=\"selected\">Chest X-Ray PA View-Chest radiograph-X-Ray</option>", page);
        }

        [Fact]
        public async Task The_admitted_patients_care_context_is_linked_from_the_prescription_page()
        {
            await app.Client.GetAsync("/IPDPrescription/Regular?data1=911");

            await OpdVisit.LinkCareContext(app, "IPDPrescription", await app.Client.GetStringAsync("/IPDPrescription/IPDPrescription"));

            var link = JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/link/carecontext")).Body).RootElement;
            Assert.Equal("91-4444-5555-6666", link.GetProperty("abhaNumber").GetString());
            Assert.Equal("kiran.p@sbx", link.GetProperty("abhaAddress").GetString());
        }

        [Fact]
        public async Task A_discovery_from_a_PHR_app_is_answered_with_its_ids()
        {
            var discovery = await OpdVisit.Discover(app, "ravi.kumar@abdm");

            Assert.Equal("Accepted", await (await app.Post("/IPDPrescription/LinkContextenctPriscriptionondiscover")).Content.ReadAsStringAsync());

            var answer = JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/care-context/on-discover")).Body).RootElement;
            Assert.Equal(discovery.TransactionId, answer.GetProperty("transactionId").GetString());
            Assert.Equal(discovery.RequestId, answer.GetProperty("response").GetProperty("requestId").GetString());
        }

        [Fact]
        public async Task Finalising_keeps_the_remark_stores_the_prescription_pdf_and_queues_it_for_abdm()
        {
            await Save("Insertchiefcomplaint", Row("911", new { Chiefcomplaintnameid = "3", Chiefcomplaintname = "Headache" }));
            Assert.Equal("{\"data\":true}", await Save("Insertremarkandnextappointment", Row("911", new { Chiefcomplaintnameid = "Review after two days" })));

            // The remark goes where the edit page and the PDF read it.
            Assert.Equal("Review after two days", app.Query("select Address from tblopdtable where Patientid=911").Rows[0][0].ToString());
            string pdf = app.Query("select pdfbyte from tblreception_detail where rep_detailid=911").Rows[0][0].ToString();
            string text = PdfText(Convert.FromBase64String(pdf));
            Assert.Contains("Kiran", text);
            Assert.Contains("Headache", text);

            var queue = app.Query("select prescriptiontype, addressnew, abhanumber, patientautoid from [19abdmpriscriptiondetailsdfi] where patientmasterid=911 order by prescriptiontype");
            Assert.Equal(new[] { "OPConsultation", "Prescription" }, queue.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            Assert.Equal("kiran.p@sbx", queue.Rows[0]["addressnew"].ToString());
            Assert.Equal("9011", queue.Rows[0]["patientautoid"].ToString());

            // Finalising again updates the remark and queues nothing new.
            await Save("Insertremarkandnextappointment", Row("911", new { Chiefcomplaintnameid = "Review after a week" }));
            Assert.Equal("Review after a week", app.Query("select Address from tblopdtable where Patientid=911").Rows.Cast<DataRow>().Single()[0].ToString());
            Assert.Equal(2, app.Query("select id from [19abdmpriscriptiondetailsdfi] where patientmasterid=911").Rows.Count);
        }

        [Fact]
        public async Task Todays_prescriptions_list_the_billed_visit_and_its_edit_page_shows_what_was_saved()
        {
            int visit = OpdVisitOfToday();
            string list = await app.Client.GetStringAsync("/IPDPrescription/Indexupdate");
            Assert.Contains("Leela Deshmukh", list);
            Assert.Contains("/IPDPrescription/Regularupdate?data1=" + visit, list);
            string byPhone = await (await app.Post("/IPDPrescription/Indexupdate", ("ComUhidno", "0"), ("PhoneNumber", "9876500931"))).Content.ReadAsStringAsync();
            Assert.Contains("Leela Deshmukh", byPhone);

            await Save("Insertchiefcomplaint", new Dictionary<string, object> { ["treatmentid"] = 2, ["Patietnautoid"] = visit, ["doctorid"] = "D2", ["Chiefcomplaintnameid"] = "2", ["Chiefcomplaintname"] = "Cough" });
            await Save("Insertremarkandnextappointment", new Dictionary<string, object> { ["treatmentid"] = 2, ["Patietnautoid"] = visit, ["doctorid"] = "D2", ["Chiefcomplaintnameid"] = "Steam inhalation" });

            var pick = await app.Client.GetAsync("/IPDPrescription/Regularupdate?data1=" + visit);
            Assert.Equal("/IPDPrescription/IPDPrescriptionUpdate", pick.Headers.Location.OriginalString);
            string page = await app.Client.GetStringAsync("/IPDPrescription/IPDPrescriptionUpdate");
            Assert.Contains($"Patient no. {visit} | Department 2 | Doctor D2", page);
            Assert.Contains("<option value=\"2\" selected=\"selected\">Cough</option>", page);
            Assert.Contains("value=\"Steam inhalation\"", page);
        }

        [Fact]
        public async Task Prescription_report_lists_the_visit_and_prints_its_pdf()
        {
            int visit = OpdVisitOfToday();
            await Save("Insertdiagnosisdetailsd", new Dictionary<string, object> { ["treatmentid"] = 2, ["Patietnautoid"] = visit, ["doctorid"] = "D2", ["Chiefcomplaintnameid"] = "1", ["Chiefcomplaintname"] = "Viral fever" });
            Assert.Contains("Leela Deshmukh", await app.Client.GetStringAsync("/IPDPrescription/PriscriptionReport"));
            string byUhid = await (await app.Post("/IPDPrescription/PriscriptionReport", ("ComUhidno", app.Query("select goudno from tblreception_detail where rep_detailid=@v", ("@v", visit)).Rows[0][0].ToString()), ("PhoneNumber", ""))).Content.ReadAsStringAsync();
            Assert.Contains("/IPDPrescription/IPDPrescriptionreportnewreport?data1=" + visit, byUhid);

            var reply = await app.Client.GetAsync("/IPDPrescription/IPDPrescriptionreportnewreport?data1=" + visit);
            Assert.Equal("application/pdf", reply.Content.Headers.ContentType.MediaType);
            string text = PdfText(await reply.Content.ReadAsByteArrayAsync());
            Assert.Contains("Leela", text);
            Assert.Contains("Viral fever", text);
            Assert.Contains("Vikram", text);
        }

        [Fact]
        public async Task Link_token_is_asked_of_the_network_once_and_then_taken_from_the_table()
        {
            app.Query("delete from a200abdmlinktoken where abhaaddress='testpatient@sbx'");
            int before = app.Abdm.Received.Count(r => r.Path.EndsWith("/v3/token/generate-token"));

            var first = await app.Post("/IPDPrescription/LinkContextenct", ("name", "Test Patient"), ("email", ""));
            Assert.Equal("Link Token Generated Successfully", await first.Content.ReadAsStringAsync());
            Assert.Equal(before + 1, app.Abdm.Received.Count(r => r.Path.EndsWith("/v3/token/generate-token")));
            var token = app.Query("select linktoken, abhanumber, validmonth from a200abdmlinktoken where abhaaddress='testpatient@sbx'").Rows.Cast<DataRow>().Single();
            Assert.NotEqual("", token["linktoken"].ToString());

            var second = await app.Post("/IPDPrescription/LinkContextenct", ("name", "Test Patient"), ("email", ""));
            Assert.Equal("Link Token Generated Successfully", await second.Content.ReadAsStringAsync());
            Assert.Equal(before + 1, app.Abdm.Received.Count(r => r.Path.EndsWith("/v3/token/generate-token")));
        }
    }
}
