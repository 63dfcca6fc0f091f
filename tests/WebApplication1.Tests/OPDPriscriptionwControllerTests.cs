using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>The OPD prescription entered through the master lists (OPDPriscriptionwController), as its pages use it.</summary>
    [Collection("app")]
    public class OPDPriscriptionwControllerTests
    {
        private readonly AppFixture app;

        public OPDPriscriptionwControllerTests(AppFixture app) => this.app = app;

        private Task<string> Save(string action, params Dictionary<string, string>[] rows) => OpdVisit.Post(app, "/OPDPriscriptionw/" + action, rows);

        // A row picked from a list (its master id) or typed in (id "0").
        private static Dictionary<string, string> Term(OpdVisit.Visit v, string id, string name) =>
            OpdVisit.Row(v, ("Chiefcomplaintnameid", id), ("Chiefcomplaintname", name));

        private static Dictionary<string, string> Medicine(OpdVisit.Visit v, string id, string name, string dosageId, string days, string way) =>
            OpdVisit.Row(v, ("Chiefcomplaintname", name), ("Chiefcomplaintname2", id), ("Chiefcomplaintnameid2", dosageId), ("Chiefcomplaintname1", days), ("Chiefcomplaintnameid1", way));

        private Task<string> Finish(OpdVisit.Visit v, string remark, DateTime next) =>
            Save("Insertremarkandnextappointment", OpdVisit.Row(v, ("Chiefcomplaintnameid", remark), ("Chiefcomplaintname", next.ToString("yyyy-MM-dd"))));

        [Fact]
        public async Task Todays_billed_visit_is_listed_found_by_UHID_and_opened_for_a_new_prescription()
        {
            var p = await new ReceptionControllerTests(app).Register("Tara", "Bhosale", "9822200002");

            Assert.Contains($"Regular?data1={p.Visit}", await app.Client.GetStringAsync("/OPDPriscriptionw/Index"));
            string found = await (await app.Post("/OPDPriscriptionw/Index", ("ComUhidno", p.Uhid))).Content.ReadAsStringAsync();
            Assert.Contains("Tara Bhosale", found);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(found, "Regular\\?data1="));

            var open = await app.Client.GetAsync($"/OPDPriscriptionw/Regular?data1={p.Visit}");
            Assert.Equal("/OPDPriscriptionw/OPDPriscription", open.Headers.Location?.OriginalString);
        }

        [Fact]
        public async Task New_prescription_page_offers_the_master_lists_for_the_visit()
        {
            var v = OpdVisit.Create(app, "Omkar Jadhav");
            await app.Client.GetAsync($"/OPDPriscriptionw/Regular?data1={v.Id}");

            string page = await app.Client.GetStringAsync("/OPDPriscriptionw/OPDPriscription");

            Assert.Contains($"Patietnautoid: '{v.Id}'", page);
            Assert.Contains("<option data-id=\"1\" value=\"Fever\">", page);
            Assert.Contains("<option data-id=\"1\" value=\"Paracetamol 500 mg\">", page);
            Assert.Contains("<tr data-id=\"1\"><td>Pulse</td>", page);
            Assert.Contains("<option value=\"2\">1-0-1</option>", page);
        }

        [Fact]
        public async Task Sections_are_saved_against_the_picked_or_new_master_rows()
        {
            var v = OpdVisit.Create(app, "Pooja Shinde");

            await Save("Insertchiefcomplaint", Term(v, "2", "Cough"), Term(v, "0", "Ear pain"));
            await Save("InsertInvestigatindetialsdworkind", Term(v, "1", "Haemoglobin"), Term(v, "1", "Chest X-Ray PA View-Chest radiograph-X-Ray"));
            await Save("InsertExamfindigdetailsdvital", OpdVisit.Row(v, ("Chiefcomplaintnameid", "3"), ("comtxtvitalresutlnames", "100.2")));
            Assert.Contains("true", await Save("Insertmedicinedetailsworking", Medicine(v, "0", "Cetirizine 10 mg", "4", "5 days", "Before food")));

            var complaints = app.Query("select m.Symptiomname from tblreceptiondetails t join tblsymptionmaster m on t.Symptomsid=m.id where t.Recptid=@id order by t.recdetailsid", ("@id", v.Id));
            Assert.Equal(new[] { "Cough", "Ear pain" }, complaints.Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
            Assert.Equal("1", OpdVisit.Value(app, "select testid from tblreceptiontestopddetails where Recptid=@id", ("@id", v.Id)).ToString());
            Assert.Equal("1", OpdVisit.Value(app, "select RadilogyMasterid from tblopdrediologytable where Patientid=@id", ("@id", v.Id)).ToString());
            Assert.Equal("100.2", OpdVisit.Value(app, "select Result from tblreceptioncheckupdetails where Recptid=@id and Checkupid=3", ("@id", v.Id)));
            var medicine = app.Query("select m.Medicinename, t.field3, f.Feature_name from tblreceptionmedicineopddetails t join medicinemaster m on t.medicineid=m.id join medicinefeature_master f on t.wayofuse=f.Feature_Id where t.Recptid=@id", ("@id", v.Id)).Rows[0];
            Assert.Equal("Cetirizine 10 mg|5 days|Before food", string.Join("|", medicine.ItemArray));
        }

        [Fact]
        public async Task A_failed_chief_complaint_save_keeps_the_saved_complaints()
        {
            var v = OpdVisit.Create(app, "Asha Kulkarni");
            await Save("Insertchiefcomplaint", Term(v, "0", "Headache"));

            string reply = await Save("Insertchiefcomplaint", Term(v, "x", "Headache"));

            Assert.False(JsonDocument.Parse(reply).RootElement.GetProperty("data").GetBoolean());
            Assert.Equal(1, app.Query("select Symptomsid from tblreceptiondetails where Recptid=@id", ("@id", v.Id)).Rows.Count);
        }

        [Fact]
        public async Task Finishing_closes_the_visit_stores_the_prescription_and_queues_it_for_ABDM()
        {
            var v = OpdVisit.Create(app, "Gauri Deshmukh");
            app.Query("insert into Callbacks (callname, EventData, status) values ('hip/token/on-generate-token', '{\"waiting\":\"Gauri\"}', '0')");
            await Save("Insertmedicinedetailsworking", Medicine(v, "2", "Amoxicillin 500 mg", "2", "5 days", "After food"));
            DateTime next = DateTime.Today.AddDays(5);

            Assert.Contains("true", await Finish(v, "Drink warm fluids", next));

            Assert.Equal(next, Convert.ToDateTime(OpdVisit.Value(app, "select date1 from zzzzzzzzzsendopdsms where patientid=@id", ("@id", v.Id.ToString()))));
            var opd = app.Query("select Address, Finaldate from tblopdtable where Patientid=@id", ("@id", v.Id)).Rows[0];
            Assert.Equal(("Drink warm fluids", next), (opd["Address"].ToString(), Convert.ToDateTime(opd["Finaldate"])));
            Assert.Equal(2, Convert.ToInt32(OpdVisit.Value(app, "select Status from tblreception_detail where rep_detailid=@id", ("@id", v.Id))));
            string prescription = OpdVisit.PdfText(Convert.FromBase64String(OpdVisit.Value(app, "select pdfbyte from tblreception_detail where rep_detailid=@id", ("@id", v.Id)).ToString()));
            Assert.Contains("OPD Prescription", prescription);
            Assert.Contains("Amoxicillin 500 mg", prescription);
            var queued = app.Query("select prescriptiontype from [19abdmpriscriptiondetailsdfi] where patientmasterid=@id order by id", ("@id", v.Id));
            Assert.Equal(new[] { "Prescription", "OPConsultation", "WellnessRecord" }, queued.Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
            Assert.Equal(1, app.Query("select id from Callbacks where EventData like '%Gauri%'").Rows.Count);   // other callbacks stay
        }

        [Fact]
        public async Task Finished_prescription_is_found_and_opens_with_its_saved_rows()
        {
            var v = OpdVisit.Create(app, "Ravi Gokhale");
            await Save("Insertchiefcomplaint", Term(v, "3", "Headache"));
            await Finish(v, "Sleep well", DateTime.Today.AddDays(2));

            string found = await (await app.Post("/OPDPriscriptionw/Indexupdate", ("ComUhidno", v.Uhid.ToString()))).Content.ReadAsStringAsync();
            Assert.Contains($"Regularupdate?data1={v.Id}", found);
            await app.Client.GetAsync($"/OPDPriscriptionw/Regularupdate?data1={v.Id}");
            string page = await app.Client.GetStringAsync("/OPDPriscriptionw/OPDPriscriptionUpdate");

            Assert.Contains("rows=\"3\" cols=\"70\">Headache</textarea>", page);
            Assert.Contains("value=\"Sleep well\"", page);
        }

        [Fact]
        public async Task Printed_records_show_the_saved_sections_for_their_kind()
        {
            var v = OpdVisit.Create(app, "Snehal Pawar");
            await Save("Insertchiefcomplaint", Term(v, "1", "Fever"));
            await Save("InsertExamfindigdetailsdvital", OpdVisit.Row(v, ("Chiefcomplaintnameid", "1"), ("comtxtvitalresutlnames", "96")));
            await Save("Insertmedicinedetailsworking", Medicine(v, "1", "Paracetamol 500 mg", "3", "3 days", "After food"));
            DateTime next = DateTime.Today.AddDays(4);
            await Finish(v, "", next);

            string prescription = await OpdVisit.GetPdfText(app, $"/OPDPriscriptionw/OPDPriscriptionreportnewreport?data1={v.Id}");
            Assert.Contains("Paracetamol 500 mg", prescription);
            Assert.Contains("Next Appointment Date : " + next.ToString("d-M-yyyy"), prescription);
            Assert.Equal(HttpStatusCode.NotFound, (await app.Client.GetAsync("/pdfipd/OPDPriscription.pdf")).StatusCode);   // no public copy
            string consultation = await OpdVisit.GetPdfText(app, $"/OPDPriscriptionw/OPDconsultantsavetime?data1={v.Id}");
            Assert.Contains("Chief Complaints Fever", consultation);
            Assert.DoesNotContain("Paracetamol", consultation);
            string wellness = await OpdVisit.GetPdfText(app, $"/OPDPriscriptionw/OPDwellnesspdfbyteforsavint?data1={v.Id}");
            Assert.Contains("Pulse-96", wellness);
            Assert.Equal(HttpStatusCode.NotFound, (await app.Client.GetAsync("/pdfipd/OPDwellnewssPriscription.pdf")).StatusCode);
            Assert.DoesNotContain("Fever", wellness);
        }

        [Fact]
        public async Task Report_lists_the_finished_visits_of_a_phone_number()
        {
            var done = OpdVisit.Create(app, "Kiran Patwardhan", status: 2);

            string report = await (await app.Post("/OPDPriscriptionw/PriscriptionReport", ("PhoneNumber", done.Phone))).Content.ReadAsStringAsync();

            Assert.Contains("Mrs. Kiran Patwardhan", report);
            Assert.Contains($"OPDconsultantsavetime?data1={done.Id}", report);
        }

        [Fact]
        public async Task Link_token_request_names_the_patient_by_ABHA_number_and_address()
        {
            app.Query("delete from a200abdmlinktoken where abhaaddress='testpatient@sbx'");

            Assert.Equal("Link Token Generated Successfully", await (await app.Post("/OPDPriscriptionw/LinkContextenct")).Content.ReadAsStringAsync());

            var body = JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/v3/token/generate-token")).Body).RootElement;
            Assert.Equal("12345678901234", body.GetProperty("id").GetString());
            Assert.Equal("testpatient@sbx", body.GetProperty("referenceNumber").GetString());
            Assert.Equal(1, app.Query("select linktoken from a200abdmlinktoken where abhaaddress='testpatient@sbx'").Rows.Count);
        }

        [Fact]
        public async Task Prescription_care_context_is_linked_from_the_visits_page_with_the_stored_link_token()
        {
            await app.Post("/OPDPriscriptionw/LinkContextenct");
            string token = OpdVisit.Value(app, "select linktoken from a200abdmlinktoken where abhaaddress='testpatient@sbx'").ToString();
            Global.finalabdpatientmasterid = "PAT-88";
            var v = OpdVisit.Create(app, "Test Patient", "12345678901234", "testpatient@sbx");
            await app.Client.GetAsync($"/OPDPriscriptionw/Regular?data1={v.Id}");

            await OpdVisit.LinkCareContext(app, "OPDPriscriptionw", await app.Client.GetStringAsync("/OPDPriscriptionw/OPDPriscription"));

            var link = app.Abdm.Received.Last(r => r.Path.EndsWith("/link/carecontext"));
            Assert.Equal(token, link.Headers["X-LINK-TOKEN"]);
            Assert.Equal("testpatient@sbx", JsonDocument.Parse(link.Body).RootElement.GetProperty("abhaAddress").GetString());
            Assert.Equal("PAT-88", JsonDocument.Parse(link.Body).RootElement.GetProperty("patient")[0].GetProperty("referenceNumber").GetString());
        }

        [Fact]
        public async Task Discovery_is_answered_with_the_consultation_care_context()
        {
            var discovery = await OpdVisit.Discover(app, "ravi.kumar@abdm");

            Assert.Equal("Accepted", await (await app.Post("/OPDPriscriptionw/LinkContextenctPriscriptionondiscover")).Content.ReadAsStringAsync());

            var answer = JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/care-context/on-discover")).Body).RootElement;
            Assert.Equal(discovery.TransactionId, answer.GetProperty("transactionId").GetString());
            Assert.Equal("OPConsultation", answer.GetProperty("patient")[0].GetProperty("hiType").GetString());
        }
    }
}
