using System.Data;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using UglyToad.PdfPig;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// An OPD visit of today as the registration leaves it (patient, visit, bill, department and doctor),
    /// and the requests the prescription pages send. Shared by the OPDPriscription and OPDPriscriptionw tests.
    /// </summary>
    internal static class OpdVisit
    {
        private static readonly Random random = new Random();

        public record Visit(int Id, int Uhid, string Name, string Phone);

        public static string Today => DateTime.Now.ToString("yyyy-MM-dd");

        public static Visit Create(AppFixture app, string name, string abhaNumber = "", string abhaAddress = "", int status = 0)
        {
            int uhid = random.Next(100000, 999999);
            string phone = "8" + random.Next(100000000, 999999999);
            app.Query("insert into tblreception ([20newrecord5],fax,Patientname,remark,adharcard,phno,address,Sex,patinetage,checkdate,pancard,voteridcard,FinancialYear) values (@uhid,'Mrs.',@name,'Ramesh',@phno,@phno,'12 Station Road, Pune','Female','34','1990-04-12',@abha,@addr,'7')",
                ("@uhid", uhid.ToString()), ("@name", name), ("@phno", phone), ("@abha", abhaNumber), ("@addr", abhaAddress));
            int repid = Convert.ToInt32(Value(app, "select max(repid) from tblreception"));
            app.Query("insert into tblreception_detail (repid,[20newrecord1],[20newrecord5],opdnoipdno,goudno,Currentdate,remark,Status,FinancialYear,abhanumber,abhaaddress) values (@repid,'Dr. Asha Rao',@uhid,@uhid,@uhid,@today,'OPD',@status,'7',@abha,@addr)",
                ("@repid", repid), ("@uhid", uhid), ("@today", Today), ("@status", status), ("@abha", abhaNumber), ("@addr", abhaAddress));
            int id = Convert.ToInt32(Value(app, "select max(rep_detailid) from tblreception_detail"));
            app.Query("insert into tblopdbilling (patienthid,Departmentbillno,totalbalance,currentdate,Activesession) values (@id,@id,0,@today,'7')", ("@id", id), ("@today", Today));
            app.Query("insert into tblreceptiontreatmentdetails (Recptid,treatmentid,doctorid,date,FinancialYear,type,Status7) values (@id,1,'D1',@today,'7','OPD','1')", ("@id", id), ("@today", Today));
            return new Visit(id, uhid, name, phone);
        }

        public static object Value(AppFixture app, string sql, params (string Name, object Value)[] parameters)
        {
            var rows = app.Query(sql, parameters);
            return rows.Rows.Count == 0 ? null : rows.Rows[0][0];
        }

        /// <summary>One row of a section as the page posts it: the visit's header plus the row's fields.</summary>
        public static Dictionary<string, string> Row(Visit v, params (string Name, string Value)[] fields)
        {
            var row = new Dictionary<string, string> { ["treatmentid"] = "1", ["Patietnautoid"] = v.Id.ToString(), ["doctorid"] = "D1" };
            foreach (var f in fields) row[f.Name] = f.Value;
            return row;
        }

        public static async Task<string> Post(AppFixture app, string url, params Dictionary<string, string>[] rows)
        {
            var reply = await app.Client.PostAsync(url, new StringContent(JsonSerializer.Serialize(rows), Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            return await reply.Content.ReadAsStringAsync();
        }

        /// <summary>Posts what a prescription page's "Link care context" button posts: the open visit's ABHA number and address.</summary>
        public static async Task LinkCareContext(AppFixture app, string controller, string page)
        {
            var shown = Regex.Match(page, "abhanumber11: '([^']*)', abhaaddress: '([^']*)'");
            Assert.True(shown.Success);
            var reply = await app.Post($"/{controller}/LinkContextenctPriscription",
                ("abhanumber11", WebUtility.HtmlDecode(shown.Groups[1].Value)), ("abhaaddress", WebUtility.HtmlDecode(shown.Groups[2].Value)));
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
        }

        /// <summary>A patient looks for their records from a PHR app: the stand-in sends the network's discovery; returns its ids.</summary>
        public static async Task<(string RequestId, string TransactionId)> Discover(AppFixture app, string abhaAddress)
        {
            var sent = JsonDocument.Parse(await (await new HttpClient().PostAsync(app.Abdm.BaseUrl + "/standin/discover",
                new StringContent(JsonSerializer.Serialize(new { abhaAddress }), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync()).RootElement;
            return (sent.GetProperty("requestId").GetString(), sent.GetProperty("transactionId").GetString());
        }

        public static string PdfText(byte[] pdf)
        {
            using var doc = PdfDocument.Open(pdf);
            return string.Join(" ", doc.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        }

        public static async Task<string> GetPdfText(AppFixture app, string url)
        {
            var reply = await app.Client.GetAsync(url);
            Assert.Equal("application/pdf", reply.Content.Headers.ContentType?.MediaType);
            return PdfText(await reply.Content.ReadAsByteArrayAsync());
        }
    }

    /// <summary>The SNOMED-coded OPD prescription (OPDPriscriptionController), as its pages use it.</summary>
    [Collection("app")]
    public class OPDPriscriptionControllerTests
    {
        private readonly AppFixture app;

        public OPDPriscriptionControllerTests(AppFixture app) => this.app = app;

        private Task<string> Save(string action, params Dictionary<string, string>[] rows) => OpdVisit.Post(app, "/OPDPriscription/" + action, rows);

        private Task<string> Finish(OpdVisit.Visit v, string remark, string next) =>
            Save("Insertremarkandnextappointment", OpdVisit.Row(v, ("Chiefcomplaintnameid", remark), ("Chiefcomplaintname", next)));

        private static string NextRange(DateTime day) =>
            day.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 10:00 AM - " + day.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 10:30 AM";

        [Fact]
        public async Task Todays_registered_visit_waiting_for_a_prescription_is_listed_with_its_ABHA()
        {
            var p = await new ReceptionControllerTests(app).Register("Kavya", "Joshi", "9822200001", "91-1111-2222-3333", "kavya@abdm");

            string page = await app.Client.GetStringAsync("/OPDPriscription/Index");

            Assert.Contains("Kavya Joshi", page);
            Assert.Contains("kavya@abdm", page);
            Assert.Contains($"/OPDPriscription/Regularupdate?data1={p.Visit}", page);
        }

        [Fact]
        public async Task Finished_visit_is_found_by_UHID_and_opens_on_the_prescription_page()
        {
            var v = OpdVisit.Create(app, "Meera Nair", status: 2);

            string found = await (await app.Post("/OPDPriscription/Indexupdate", ("ComUhidno", v.Uhid.ToString()))).Content.ReadAsStringAsync();
            Assert.Contains("Mrs. Meera Nair", found);
            Assert.Contains($"Regularupdate?data1={v.Id}", found);

            var open = await app.Client.GetAsync($"/OPDPriscription/Regularupdate?data1={v.Id}");
            Assert.Equal("/OPDPriscription/OPDPriscriptionUpdate", open.Headers.Location?.OriginalString);
            string page = await app.Client.GetStringAsync("/OPDPriscription/OPDPriscriptionUpdate");
            Assert.Contains($"UHID: {v.Uhid} | Patient: Meera Nair | Age: 34 | Gender: Female", page);
        }

        [Fact]
        public async Task The_page_looks_up_SNOMED_terms_and_the_vitals_to_fill_in()
        {
            var v = OpdVisit.Create(app, "Rohan Das");

            var terms = JsonDocument.Parse(await app.Client.GetStringAsync("/OPDPriscription/AutoComplete?prefix=fev&prefix1=ChiefComplaints")).RootElement;
            Assert.Equal("Fever-386661006", terms[0].GetProperty("label").GetString());
            var search = app.Abdm.Received.Last(r => r.Path.StartsWith("/csnoserv/api/search/search"));
            Assert.Contains("term=fev&semantictag=finding", search.Path);

            var vitals = await (await app.Client.PostAsync("/OPDPriscription/GetCitiesByDepartment",
                new StringContent($"{{\"Patientid\":\"{v.Id}\"}}", Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
            var pulse = JsonDocument.Parse(vitals).RootElement.GetProperty("data").EnumerateArray().First(x => x.GetProperty("Feature_name").GetString() == "Pulse");
            Assert.Equal("bpm", pulse.GetProperty("Duration").GetString());
            Assert.Equal(v.Id.ToString(), pulse.GetProperty("Recptid").GetString());
        }

        [Fact]
        public async Task Sections_are_saved_with_the_name_and_code_of_each_term()
        {
            var v = OpdVisit.Create(app, "Sunil Rao");

            Assert.Contains("true", await Save("Insertchiefcomplaint", OpdVisit.Row(v, ("Chiefcomplaintname", "Nausea-422587007"))));
            // The visit's radiology row from the other prescription page is listed on the update page and kept by the save.
            app.Query("insert into tblopdrediologytable (RadilogyMasterid,Patientid,status) values (1,@id,'6')", ("@id", v.Id));
            await app.Client.GetAsync($"/OPDPriscription/Regularupdate?data1={v.Id}");
            Assert.Contains("Chest X-Ray PA View", await app.Client.GetStringAsync("/OPDPriscription/OPDPriscriptionUpdate"));
            await Save("InsertInvestigatindetialsdworkind", OpdVisit.Row(v, ("Chiefcomplaintname", "Plain chest X-ray-168537006")), OpdVisit.Row(v, ("Chiefcomplaintname", "Chest X-Ray PA View")));
            Assert.Equal(1, Convert.ToInt32(OpdVisit.Value(app, "select RadilogyMasterid from tblopdrediologytable where Patientid=@id", ("@id", v.Id))));
            await Save("InsertExamfindigdetailsdvital", OpdVisit.Row(v, ("Chiefcomplaintname", "Pulse"), ("comtxtvitalresutlnames", "92")),
                OpdVisit.Row(v, ("Chiefcomplaintname", "Weight"), ("comtxtvitalresutlnames", "")));
            await Save("Insertmedicinedetailsworking", OpdVisit.Row(v, ("Chiefcomplaintname", "Ibuprofen 400 mg oral tablet-317896006"), ("Chiefcomplaintname2", "0"),
                ("Chiefcomplaintnameid2", "2"), ("Chiefcomplaintname1", "3 days"), ("Chiefcomplaintnameid1", "After food"), ("Chiefcomplaintnameid", "6"), ("resioncodedurationwi1", "for pain")));

            Assert.Equal("422587007", OpdVisit.Value(app, "select m.abdmstcode from tblreceptiondetails t join tblsymptionmaster m on t.Symptomsid=m.id where t.Recptid=@id", ("@id", v.Id)));
            var test = app.Query("select m.Test_name, m.abdmstcode from tblreceptiontestopddetails t join test_master m on t.testid=m.Test_Id where t.Recptid=@id", ("@id", v.Id)).Rows.Cast<DataRow>().Single();
            Assert.Equal(("Plain chest X-ray", "168537006"), (test[0].ToString(), test[1].ToString()));
            Assert.Equal(1, app.Query("select Result from tblreceptioncheckupdetails where Recptid=@id", ("@id", v.Id)).Rows.Count);
            var medicine = app.Query("select m.Medicinename, t.Status3, t.a20newrecord5, t.field3 from tblreceptionmedicineopddetails t join medicinemaster m on t.medicineid=m.id where t.Recptid=@id", ("@id", v.Id)).Rows[0];
            Assert.Equal("Ibuprofen 400 mg oral tablet|6|for pain|3 days", string.Join("|", medicine.ItemArray));
            Assert.Equal(1, app.Query("select MedicineName from tblsendmedicinerequestforopd where Patientid=@id", ("@id", v.Id.ToString())).Rows.Count);

            // The stored vitals come back to the page.
            var saved = await (await app.Client.PostAsync("/OPDPriscription/GetCitiesByDepartmentupdate",
                new StringContent($"{{\"Patientid\":\"{v.Id}\"}}", Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
            Assert.Equal("92", JsonDocument.Parse(saved).RootElement.GetProperty("data")[0].GetProperty("Actual_value").GetString());
        }

        [Fact]
        public async Task A_failed_medicine_save_keeps_the_saved_medicine()
        {
            var v = OpdVisit.Create(app, "Nitin Kale");
            var row = OpdVisit.Row(v, ("Chiefcomplaintname", "Ibuprofen 400 mg oral tablet-317896006"), ("Chiefcomplaintname2", "0"),
                ("Chiefcomplaintnameid2", "2"), ("Chiefcomplaintname1", "3 days"), ("Chiefcomplaintnameid1", "After food"), ("Chiefcomplaintnameid", "6"));
            await Save("Insertmedicinedetailsworking", row);

            row["Chiefcomplaintnameid2"] = "x";
            Assert.Contains("false", await Save("Insertmedicinedetailsworking", row));

            Assert.Equal(1, app.Query("select medicineid from tblreceptionmedicineopddetails where Recptid=@id", ("@id", v.Id)).Rows.Count);
        }

        [Fact]
        public async Task Finishing_closes_the_visit_stores_its_records_and_queues_them_for_ABDM()
        {
            var v = OpdVisit.Create(app, "Leela Menon", "91-4444-5555-6666", "leela@abdm");
            await Save("Insertmedicinedetailsworking", OpdVisit.Row(v, ("Chiefcomplaintname", "Paracetamol 500 mg-322236009"), ("Chiefcomplaintname2", "0"),
                ("Chiefcomplaintnameid2", "2"), ("Chiefcomplaintname1", "5 days"), ("Chiefcomplaintnameid1", "After food"), ("Chiefcomplaintnameid", "10")));
            DateTime next = DateTime.Today.AddDays(7);

            await Finish(v, "Review with reports", NextRange(next));

            var opd = app.Query("select Address, status5, pdfbyte from tblopdtable where Patientid=@id", ("@id", v.Id)).Rows[0];
            Assert.Equal("Review with reports", opd["Address"]);
            Assert.Equal(next.ToString("yyyy-MM-dd") + " 10:00 AM", opd["status5"]);
            Assert.Equal(next, Convert.ToDateTime(OpdVisit.Value(app, "select date1 from zzzzzzzzzsendopdsms where patientid=@id", ("@id", v.Id.ToString()))));
            Assert.Contains("OPConsultation", OpdVisit.PdfText(Convert.FromBase64String(opd["pdfbyte"].ToString())));
            string wellness = OpdVisit.Value(app, "select wellnestpdfbyte from tblopdtable where Patientid=@id", ("@id", v.Id)).ToString();
            Assert.Contains("Wellness Record Summary", OpdVisit.PdfText(Convert.FromBase64String(wellness)));

            var detail = app.Query("select Status, pdfbyte from tblreception_detail where rep_detailid=@id", ("@id", v.Id)).Rows[0];
            Assert.Equal(2, Convert.ToInt32(detail["Status"]));
            string prescription = OpdVisit.PdfText(Convert.FromBase64String(detail["pdfbyte"].ToString()));
            Assert.Contains("Prescription Record Summary", prescription);
            Assert.Contains("Paracetamol 500 mg", prescription);

            var queued = app.Query("select prescriptiontype, patientautoidcomnile, abhanumber from [19abdmpriscriptiondetailsdfi] where patientmasterid=@id order by id", ("@id", v.Id));
            Assert.Equal(new[] { $"Prescription {v.Uhid}-2", $"OPConsultation {v.Uhid}-3", $"WellnessRecord {v.Uhid}-4" },
                queued.Rows.Cast<System.Data.DataRow>().Select(r => r[0] + " " + r[1]));
            Assert.Equal("91-4444-5555-6666", queued.Rows[0]["abhanumber"]);
        }

        [Fact]
        public async Task Printed_records_show_the_saved_sections_and_the_next_appointment()
        {
            var v = OpdVisit.Create(app, "Arjun Pillai");
            await Save("Insertchiefcomplaint", OpdVisit.Row(v, ("Chiefcomplaintname", "Cough-49727002")));
            await Save("InsertExamfindigdetailsdvital", OpdVisit.Row(v, ("Chiefcomplaintname", "Pulse"), ("comtxtvitalresutlnames", "84")));
            DateTime next = DateTime.Today.AddDays(3);
            await Finish(v, "", NextRange(next));

            string prescription = await OpdVisit.GetPdfText(app, $"/OPDPriscription/OPDPriscriptionreportnewreport?data1={v.Id}");
            Assert.Contains("Chief Complaints Cough", prescription);
            Assert.Contains("Next Appointment Date : " + next.ToString("d-M-yyyy"), prescription);
            string consultation = await OpdVisit.GetPdfText(app, $"/OPDPriscription/OPDconsultantsavetime?data1={v.Id}");
            Assert.Contains("Pulse 84 bpm", consultation);
            Assert.Contains(next.ToString("yyyy-MM-dd") + " 10:00 AM", consultation);
            string wellness = await OpdVisit.GetPdfText(app, $"/OPDPriscription/OPDwellnesspdfbyteforsavint?data1={v.Id}");
            Assert.Contains("Pulse 84 bpm", wellness);
            Assert.DoesNotContain("Cough", wellness);
        }

        [Fact]
        public async Task Report_lists_the_finished_visits_of_a_phone_number()
        {
            var done = OpdVisit.Create(app, "Nisha Kulkarni", status: 2);
            var waiting = OpdVisit.Create(app, "Nitin Kulkarni");

            string report = await (await app.Post("/OPDPriscription/PriscriptionReport", ("PhoneNumber", done.Phone))).Content.ReadAsStringAsync();

            Assert.Contains($"OPDPriscriptionreportnewreport?data1={done.Id}", report);
            Assert.DoesNotContain("Nitin Kulkarni", report);
        }

        [Fact]
        public async Task Link_token_is_asked_of_the_gateway_once_and_then_reused()
        {
            app.Query("delete from a200abdmlinktoken where abhaaddress='testpatient01@sbx'");
            int before = app.Abdm.Received.Count(r => r.Path.EndsWith("/v3/token/generate-token"));

            Assert.Equal("Link Token Generated Successfully", await (await app.Post("/OPDPriscription/LinkContextenct")).Content.ReadAsStringAsync());
            Assert.Equal("Link Token Generated Successfully", await (await app.Post("/OPDPriscription/LinkContextenct")).Content.ReadAsStringAsync());

            var ask = Assert.Single(app.Abdm.Received.Where(r => r.Path.EndsWith("/v3/token/generate-token")).Skip(before));
            var body = JsonDocument.Parse(ask.Body).RootElement;
            Assert.Equal("testpatient01@sbx", body.GetProperty("abhaAddress").GetString());
            Assert.Equal("12345678901234", body.GetProperty("abhaNumber").GetString());
            Assert.Equal(1, app.Query("select linktoken from a200abdmlinktoken where abhaaddress='testpatient01@sbx'").Rows.Count);
        }

        [Fact]
        public async Task Prescription_care_context_is_linked_from_the_visits_page_with_the_stored_link_token()
        {
            await app.Post("/OPDPriscription/LinkContextenct");
            string token = OpdVisit.Value(app, "select linktoken from a200abdmlinktoken where abhaaddress='testpatient01@sbx'").ToString();
            Global.finalabdpatientmasterid = "PAT-77";
            var v = OpdVisit.Create(app, "Test Patient", "12345678901234", "testpatient01@sbx");
            await app.Client.GetAsync($"/OPDPriscription/Regularupdate?data1={v.Id}");

            await OpdVisit.LinkCareContext(app, "OPDPriscription", await app.Client.GetStringAsync("/OPDPriscription/OPDPriscriptionUpdate"));

            var link = app.Abdm.Received.Last(r => r.Path.EndsWith("/link/carecontext"));
            Assert.Equal(token, link.Headers["X-LINK-TOKEN"]);
            Assert.Equal("12345678901234", JsonDocument.Parse(link.Body).RootElement.GetProperty("abhaNumber").GetString());
            Assert.Equal("testpatient01@sbx", JsonDocument.Parse(link.Body).RootElement.GetProperty("abhaAddress").GetString());
            var patient = JsonDocument.Parse(link.Body).RootElement.GetProperty("patient")[0];
            Assert.Equal("PAT-77", patient.GetProperty("referenceNumber").GetString());
            Assert.Equal("Prescription", patient.GetProperty("hiType").GetString());

            // A patient without a stored link token is not linked with the token of the one before.
            var other = OpdVisit.Create(app, "Neha Joshi", "98765432109876", "neha.j@sbx");
            await app.Client.GetAsync($"/OPDPriscription/Regularupdate?data1={other.Id}");
            await OpdVisit.LinkCareContext(app, "OPDPriscription", await app.Client.GetStringAsync("/OPDPriscription/OPDPriscriptionUpdate"));
            Assert.Equal("", app.Abdm.Received.Last(r => r.Path.EndsWith("/link/carecontext")).Headers.GetValueOrDefault("X-LINK-TOKEN", ""));
        }

        [Fact]
        public async Task Discovery_is_answered_with_the_consultation_care_context()
        {
            var discovery = await OpdVisit.Discover(app, "ravi.kumar@abdm");

            string reply = await (await app.Post("/OPDPriscription/LinkContextenctPriscriptionondiscover")).Content.ReadAsStringAsync();

            Assert.Equal("Accepted", reply);
            var answer = JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/care-context/on-discover")).Body).RootElement;
            Assert.Equal(discovery.TransactionId, answer.GetProperty("transactionId").GetString());
            Assert.Equal(discovery.RequestId, answer.GetProperty("response").GetProperty("requestId").GetString());
            Assert.Equal("OPConsultation", answer.GetProperty("patient")[0].GetProperty("hiType").GetString());
            Assert.Equal("MR", answer.GetProperty("matchedBy")[0].GetString());
        }

        [Fact]
        public async Task Token_callback_is_relayed_as_it_came()
        {
            var reply = await app.Client.PostAsync("/callback_url/v3/hip/token/on-generate-token",
                new StringContent("{\"abhaAddress\":\"kavya@abdm\",\"linkToken\":\"LT-42\",\"response\":{\"requestId\":\"r-1\"}}", Encoding.UTF8, "application/json"));

            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            var relayed = JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/v3/hip/token/on-generate-token")).Body).RootElement;
            Assert.Equal("LT-42", relayed.GetProperty("linkToken").GetString());
            Assert.Equal("r-1", relayed.GetProperty("response").GetProperty("requestId").GetString());
        }

        [Fact]
        public async Task A_visit_without_ABHA_is_closed_without_stored_records_but_still_queued()
        {
            var v = OpdVisit.Create(app, "Farah Khan");

            await Finish(v, "", "");

            var detail = app.Query("select Status, pdfbyte from tblreception_detail where rep_detailid=@id", ("@id", v.Id)).Rows[0];
            Assert.Equal(2, Convert.ToInt32(detail["Status"]));
            Assert.True(string.IsNullOrEmpty(detail["pdfbyte"] as string));
            Assert.Equal(3, app.Query("select id from [19abdmpriscriptiondetailsdfi] where patientmasterid=@id", ("@id", v.Id)).Rows.Count);
            Assert.Equal(0, app.Query("select patientid from zzzzzzzzzsendopdsms where patientid=@id", ("@id", v.Id.ToString())).Rows.Count);
        }

        [Fact]
        public async Task Term_search_needs_a_known_category_name()
        {
            int before = app.Abdm.Received.Count;

            string reply = await app.Client.GetStringAsync("/OPDPriscription/AutoComplete?prefix=fev&prefix1=abc");

            Assert.Equal("[]", reply);
            Assert.Equal(before, app.Abdm.Received.Count);
        }

        [Fact]
        public async Task Without_a_signed_in_session_the_pages_go_to_the_login()
        {
            using var client = app.Factory.CreateClient(new Microsoft.AspNetCore.Mvc.Testing.WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

            var reply = await client.GetAsync("/OPDPriscription/Index");

            Assert.Equal(HttpStatusCode.Redirect, reply.StatusCode);
            Assert.Equal("/", reply.Headers.Location?.OriginalString); // Home/Login, the default route
        }
    }
}
