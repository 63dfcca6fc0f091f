using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using UglyToad.PdfPig;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// The hospital as health-information user (ABDMM3): consent requests to a patient's ABHA
    /// address, the outcome, and the records the provider pushes, against the ABDM stand-in
    /// (which grants at once and pushes its clinic's prescription record).
    /// </summary>
    [Collection("app")]
    public class ABDMM3ControllerTests
    {
        private readonly AppFixture app;

        public ABDMM3ControllerTests(AppFixture app)
        {
            this.app = app;
            // The stand-in pushes the records to the application under test.
            app.Abdm.HospitalHandler ??= app.Factory.Server.CreateHandler();
        }

        private static string Today => DateTime.Today.ToString("yyyy-MM-dd");

        /// <summary>Sends a consent request as the new-request page does; returns the reply and the consent request id.</summary>
        private async Task<(string Reply, string ConsentId)> SendRequest(string patient, string address, string hiTypes, string eraseDate)
        {
            var reply = await app.Post("/ABDMM3/sendrequestPatientname", ("abhaaddress", address), ("name", Today), ("email", "00:00:00"),
                ("name1", Today), ("email1", "23:00:00"), ("name2", eraseDate), ("email2", "23:00:00"), ("namefirst", patient),
                ("filaceckeckd", hiTypes), ("typeofconsee", "Care Management"));
            var row = app.Query("select consentid from a19abhanumberconsentrequest where patientname=@p", ("@p", patient));
            return (await reply.Content.ReadAsStringAsync(), row.Rows.Count == 0 ? null : row.Rows[0][0].ToString());
        }

        /// <summary>Follows the consent's "Check status" link of the list page.</summary>
        private async Task<HttpResponseMessage> CheckStatus(string consentId)
        {
            string list = await app.Client.GetStringAsync("/ABDMM3/Index");
            string link = WebUtility.HtmlDecode(Regex.Match(list, "href=\"(/ABDMM3/ReceivedRequest\\?data1=" + consentId + "[^\"]*)\"").Groups[1].Value);
            Assert.NotEqual("", link);
            return await app.Client.GetAsync(link);
        }

        /// <summary>A consent request granted by the stand-in, whose record has been pushed and stored.</summary>
        private async Task<string> GrantedConsent(string patient)
        {
            var (reply, consentId) = await SendRequest(patient, "ravi.kumar", "Prescription,OPConsultation", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            Assert.Equal("Request Send Successfully", reply);
            Assert.Equal(HttpStatusCode.Redirect, (await CheckStatus(consentId)).StatusCode);
            return consentId;
        }

        [Fact]
        public async Task Consent_list_shows_the_requests_of_the_range_and_expires_those_past_their_erase_date()
        {
            var (_, live) = await SendRequest("Lata Iyer", "ravi.kumar", "Prescription", DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"));
            var (_, old) = await SendRequest("Mohan Das", "ravi.kumar", "Prescription", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));

            string list = await app.Client.GetStringAsync("/ABDMM3/Index");
            Assert.Contains("<td>Lata Iyer</td><td>ravi.kumar@abdm</td><td>Requested</td>", list);
            Assert.Contains("<td>Mohan Das</td><td>ravi.kumar@abdm</td><td>Expired</td>", list);
            Assert.Equal("8", app.Query("select status from a19abhanumberconsentrequest where consentid=@c", ("@c", old)).Rows[0][0]);
            Assert.Equal("0", app.Query("select status from a19abhanumberconsentrequest where consentid=@c", ("@c", live)).Rows[0][0]);

            string otherRange = await app.Client.GetStringAsync("/ABDMM3/Index?FirstCurrentdate=2001-01-01&secondCurrentdate=2001-01-31");
            Assert.DoesNotContain("Lata Iyer", otherRange);
        }

        [Fact]
        public async Task New_request_finds_the_patient_by_ABHA_address_and_OTP_and_sends_the_consent_request()
        {
            string page = await app.Client.GetStringAsync("/ABDMM3/SendRequestIndex");
            Assert.Contains("<option value=\"Care Management\">Care Management</option>", page);

            var found = JsonDocument.Parse(await (await app.Post("/ABDMM3/verifySendabhaREQUESTOTPaddressfirst", ("name", "ravi.kumar"), ("email", ""))).Content.ReadAsStringAsync());
            Assert.Equal("Ravi Kumar", found.RootElement.GetProperty("contentformessage").GetString());
            Assert.StartsWith("OTP sent", await (await app.Post("/ABDMM3/SearchPatientname1", ("name", "123456789012"), ("email", ""))).Content.ReadAsStringAsync());
            Assert.NotEqual("", JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/enrollment/request/otp")).Body).RootElement.GetProperty("loginId").GetString());
            Assert.Equal("OTP verified successfully", await (await app.Post("/ABDMM3/verifyadharcardrequestOTPVarifysecondfirastdetailsd", ("name", "123456"), ("email", ""))).Content.ReadAsStringAsync());
            var patient = JsonDocument.Parse(await app.Client.GetStringAsync("/ABDMM3/GetPatientInfo?patientId=0")).RootElement;
            Assert.Equal("Ravi Kumar", patient.GetProperty("name").GetString());
            Assert.Equal("ravi.kumar@abdm", patient.GetProperty("abha").GetString());

            var (reply, consentId) = await SendRequest("Ravi Kumar (request)", "ravi.kumar", "Prescription,DiagnosticReport", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            Assert.Equal("Request Send Successfully", reply);
            var init = JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/consent/v3/request/init")).Body).RootElement.GetProperty("consent");
            Assert.Equal("ravi.kumar@abdm", init.GetProperty("patient").GetProperty("id").GetString());
            Assert.Equal("CAREMGT", init.GetProperty("purpose").GetProperty("code").GetString());
            Assert.Equal(new[] { "Prescription", "DiagnosticReport" }, init.GetProperty("hiTypes").EnumerateArray().Select(t => t.GetString()));
            var request = app.Query("select abhaaddress, statusd, contentrec from a19abhanumberconsentrequest where consentid=@c", ("@c", consentId)).Rows[0];
            Assert.Equal(("ravi.kumar@abdm", "Requested", "Prescription,DiagnosticReport"), (request[0], request[1], request[2]));
            Assert.Equal(new[] { "DiagnosticReport", "Prescription" },
                app.Query("select contentrec from a19abhanumberconsentrequestfirst where consentid=@c order by contentrec", ("@c", consentId)).Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
        }

        [Fact]
        public async Task Checking_the_status_stores_the_granted_consent_and_asks_for_its_health_information()
        {
            string consentId = await GrantedConsent("Sunita Rao");

            var request = app.Query("select statusd, hip from a19abhanumberconsentrequest where consentid=@c", ("@c", consentId)).Rows[0];
            Assert.Equal(("Granted", "Stand-in Clinic"), (request[0], request[1]));
            var granted = app.Query("select contentrec, hip, abhaaddress from a19abhanumberconsentrequestsecond where consentid=@c order by contentrec", ("@c", consentId));
            Assert.Equal(new[] { "OPConsultation", "Prescription" }, granted.Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
            Assert.All(granted.Rows.Cast<System.Data.DataRow>(), r => Assert.Equal(("Stand-in Clinic", "ravi.kumar@abdm"), (r[1], r[2])));
            string artefact = app.Query("select first1 from abdmtblaccessuhid where consentid=@c", ("@c", consentId)).Rows[0][0].ToString();

            Assert.Contains(artefact, app.Abdm.Received.Last(r => r.Path.EndsWith("/consent/v3/request/hiu/on-notify")).Body);
            Assert.Contains(artefact, app.Abdm.Received.Last(r => r.Path.EndsWith("/consent/v3/fetch")).Body);
            var hiRequest = JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/health-information/request")).Body).RootElement.GetProperty("hiRequest");
            Assert.Equal(artefact, hiRequest.GetProperty("consent").GetProperty("id").GetString());
            Assert.EndsWith("/hiu/data/push", hiRequest.GetProperty("dataPushUrl").GetString());
            Assert.Equal(88, hiRequest.GetProperty("keyMaterial").GetProperty("dhPublicKey").GetProperty("keyValue").GetString().Length);
        }

        [Fact]
        public async Task Consent_details_show_what_was_requested_and_what_was_granted()
        {
            string consentId = await GrantedConsent("Arjun Mehta");

            var requested = JsonDocument.Parse(await app.Client.GetStringAsync("/ABDMM3/ViewConsentDetails?abhaautoid=" + consentId)).RootElement.GetProperty("list");
            Assert.Equal(new[] { "OPConsultation", "Prescription" }, requested.EnumerateArray().Select(r => r.GetProperty("Hospitalnameconsentdetailsd").GetString()).OrderBy(s => s));
            Assert.All(requested.EnumerateArray(), r => Assert.Equal("Requested", r.GetProperty("ABHAStatus").GetString()));

            var answered = JsonDocument.Parse(await app.Client.GetStringAsync("/ABDMM3/ViewConsentDetails1?abhaautoid=" + consentId + "&statuskkkww=Granted")).RootElement.GetProperty("list");
            Assert.Equal(2, answered.GetArrayLength());
            Assert.All(answered.EnumerateArray(), r => Assert.Equal(("Granted", "Stand-in Clinic"), (r.GetProperty("ABHAStatus").GetString(), r.GetProperty("ABHAHIP").GetString())));
        }

        [Fact]
        public async Task Records_received_for_a_consent_are_listed_by_provider()
        {
            string consentId = await GrantedConsent("Kavita Nair");

            var toList = await app.Client.GetAsync($"/ABDMM3/ReceivedViewrecord?abhaautoid={consentId}&curentdate={Today}");
            Assert.Equal("/ABDMM3/IndexAll", toList.Headers.Location.OriginalString);
            Assert.Contains("<option>Stand-in Clinic</option>", await app.Client.GetStringAsync("/ABDMM3/IndexAll"));

            var reply = await app.Client.PostAsync("/ABDMM3/GetCitiesByDepartmentm3record",
                new StringContent("{\"Treatementmasteiddd\":\"Stand-in Clinic\"}", Encoding.UTF8, "application/json"));
            var record = JsonDocument.Parse(await reply.Content.ReadAsStringAsync()).RootElement.GetProperty("Productlist").EnumerateArray().Single();
            Assert.Equal(("Kavita Nair", "ravi.kumar@abdm", "Stand-in Clinic"),
                (record.GetProperty("Actual_value").GetString(), record.GetProperty("Feature_name").GetString(), record.GetProperty("Max_value").GetString()));

            string id = record.GetProperty("Test_id").GetString();
            Assert.Equal("/ABDMM3/ViewRecord/" + id, (await app.Client.GetAsync("/ABDMM3/ReceivedViewrecordAll?abhaautoid=" + id)).Headers.Location.OriginalString);
        }

        [Fact]
        public async Task A_received_record_shows_its_medicines_and_opens_its_attached_PDF()
        {
            string consentId = await GrantedConsent("Imran Shaikh");
            string id = app.Query("select t2.id from abdmtblaccessuhid t1 join abdmtblaccessuhidfinal t2 on (t1.masterid=t2.masterid) where t1.consentid=@c", ("@c", consentId)).Rows[0][0].ToString();

            string record = await app.Client.GetStringAsync("/ABDMM3/ViewRecord/" + id);
            Assert.Contains("<td>Paracetamol 500 mg oral tablet</td>", record);
            Assert.Contains("One tablet twice a day after food", record);

            string pdfLink = WebUtility.HtmlDecode(Regex.Match(record, "href=\"(/ABDMM3/ViewPdf\\?id=[^\"]+)\"").Groups[1].Value);
            var pdf = await app.Client.GetAsync(pdfLink);
            Assert.Equal("application/pdf", pdf.Content.Headers.ContentType.MediaType);
            using (var document = PdfDocument.Open(await pdf.Content.ReadAsByteArrayAsync()))
            {
                Assert.Contains("Paracetamol 500 mg", string.Join(" ", document.GetPages().Select(p => p.Text)));
            }

            string entries = await app.Client.GetStringAsync("/ABDMM3/ViewRecordAll");
            Assert.Contains("<td>MedicationRequest</td>", entries);
            Assert.Contains("<td>DocumentReference</td>", entries);
        }

        [Fact]
        public async Task An_invoice_record_shows_its_totals_once()
        {
            const string bundle = """
                {"resourceType":"Bundle","type":"document","entry":[
                 {"resource":{"resourceType":"Composition","status":"final","type":{"text":"Invoice"},"date":"2025-01-10","author":[{"display":"Dr. Asha Rao"}],"title":"Invoice","section":[{"title":"Invoice Details","entry":[{"reference":"Invoice/i1"}]}]}},
                 {"resource":{"resourceType":"Invoice","id":"i1","status":"issued","lineItem":[
                  {"chargeItemCodeableConcept":{"text":"Consultation"},"priceComponent":[{"type":"base","code":{"text":"Consultation"},"amount":{"value":60,"currency":"INR"}}]},
                  {"chargeItemCodeableConcept":{"text":"Dressing"},"priceComponent":[{"type":"base","code":{"text":"Dressing"},"amount":{"value":40,"currency":"INR"}}]}],
                  "totalNet":{"value":100,"currency":"INR"},"totalGross":{"value":118,"currency":"INR"}}}]}
                """;
            app.Query("insert into abdmtblaccessuhidfinal (masterid, contenddetailsd, publickeyx509) values ('invoice-test', @b, 'Invoice')", ("@b", bundle));
            string id = app.Query("select max(id) from abdmtblaccessuhidfinal where masterid='invoice-test'").Rows[0][0].ToString();

            string record = await app.Client.GetStringAsync("/ABDMM3/ViewRecord/" + id);
            Assert.Contains("<td>Dressing</td>", record);
            Assert.Single(Regex.Matches(record, "TotalNet"));
            Assert.Single(Regex.Matches(record, "TotalGross"));
        }

        [Fact]
        public async Task Pushed_health_information_is_decrypted_and_stored_for_the_care_context()
        {
            string consentId = await GrantedConsent("Neha Joshi");

            var careContext = app.Query("select masterid, status from abdmtblaccessuhid where consentid=@c", ("@c", consentId)).Rows[0];
            Assert.Equal("4", careContext["status"]);
            var stored = app.Query("select contenddetailsd, publickeyx509 from abdmtblaccessuhidfinal where masterid=@m and publickeys=@c", ("@m", careContext["masterid"]), ("@c", consentId)).Rows[0];
            Assert.Equal("Prescription", stored["publickeyx509"]);
            var bundle = JsonDocument.Parse(stored["contenddetailsd"].ToString()).RootElement;
            Assert.Equal("Bundle", bundle.GetProperty("resourceType").GetString());
            Assert.Contains("Paracetamol 500 mg oral tablet", stored["contenddetailsd"].ToString());
            Assert.Equal("1", app.Query("select status from a19abhanumberconsentrequest where consentid=@c", ("@c", consentId)).Rows[0][0]);
        }

        [Fact]
        public async Task Test_callback_reaches_the_callback_receiver()
        {
            Assert.Equal("Status: OK, Response: \"Callback received\"", await app.Client.GetStringAsync("/ABDMM3/SendCallback"));
            Assert.Contains("test_event", app.Abdm.Received.Last(r => r.Path == "/api/callback/callback").Body);
        }

        [Fact]
        public async Task A_denied_consent_is_recorded_as_denied_and_nothing_is_fetched()
        {
            using var network = new HttpClient { BaseAddress = new Uri(app.Abdm.BaseUrl) };
            await network.PostAsync("/standin/consent-deny", new StringContent("{\"abhaAddress\":\"deny.test@abdm\"}", Encoding.UTF8, "application/json"));
            var (reply, consentId) = await SendRequest("Deepak Verma", "deny.test", "Prescription", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            Assert.Equal("Request Send Successfully", reply);
            int fetches = app.Abdm.Received.Count(r => r.Path.EndsWith("/consent/v3/fetch"));

            await CheckStatus(consentId);

            var request = app.Query("select status, statusd from a19abhanumberconsentrequest where consentid=@c", ("@c", consentId)).Rows[0];
            Assert.Equal(("2", "DENIED"), (request[0], request[1]));
            Assert.Equal("1", app.Query("select deniedstatu from a19abhanumberconsentrequestfirst where consentid=@c", ("@c", consentId)).Rows[0][0]);
            Assert.Equal(fetches, app.Abdm.Received.Count(r => r.Path.EndsWith("/consent/v3/fetch")));
            Assert.Empty(app.Query("select id from abdmtblaccessuhid where consentid=@c", ("@c", consentId)).Rows);
            var details = JsonDocument.Parse(await app.Client.GetStringAsync("/ABDMM3/ViewConsentDetails1?abhaautoid=" + consentId + "&statuskkkww=DENIED")).RootElement.GetProperty("list");
            Assert.Equal("DENIED", details[0].GetProperty("ABHAStatus").GetString());
        }

        [Fact]
        public async Task The_push_receiver_needs_no_login_but_rejects_an_unknown_transaction_and_an_entry_it_cannot_decrypt()
        {
            await GrantedConsent("Farah Khan");
            string transactionId = JsonDocument.Parse(app.Query("select EventData from Callbacks where callname='hiu/health-information/on-request' order by id desc").Rows[0][0].ToString())
                .RootElement.GetProperty("hiRequest").GetProperty("transactionId").GetString();
            int stored = app.Query("select id from abdmtblaccessuhidfinal").Rows.Count;
            using var network = app.Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

            string Push(string transaction) => JsonSerializer.Serialize(new
            {
                pageNumber = 1, pageCount = 1, transactionId = transaction,
                entries = new[] { new { content = Convert.ToBase64String(new byte[64]), media = "application/fhir+json", checksum = "", careContextReference = "x" } },
                keyMaterial = new { cryptoAlg = "ECDH", curve = "Curve25519", dhPublicKey = new { expiry = "", parameters = "", keyValue = AbdmStandIn.AbdmServer.HiuPublicKey }, nonce = Convert.ToBase64String(new byte[32]) },
            });
            var unknown = await network.PostAsync("/hiu/data/push", new StringContent(Push(Guid.NewGuid().ToString()), Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
            var forged = await network.PostAsync("/hiu/data/push", new StringContent(Push(transactionId), Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.BadRequest, forged.StatusCode);
            Assert.Equal("Entry could not be decrypted", await forged.Content.ReadAsStringAsync());
            Assert.Equal(stored, app.Query("select id from abdmtblaccessuhidfinal").Rows.Count);
        }
    }
}
