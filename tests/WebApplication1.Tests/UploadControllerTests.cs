using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using UglyToad.PdfPig;
using Xunit;

namespace WebApplication1.Tests
{
    [Collection("app")]
    public class UploadControllerTests
    {
        private readonly AppFixture app;

        public UploadControllerTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task Queue_lists_the_records_with_their_abha_and_links_only_those_not_uploaded()
        {
            app.Query("insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype, abhanumber, addressnew, patientautoid, patientmasterid, statustype, count11, patientautoidcomnile) values ('Prescription', '91-4444-3333-2222', 'arun.patil@sbx', 'UP9102', 9102, 0, 0, 'UP9102-2'), ('Invoice', '91-4444-3333-2222', 'arun.patil@sbx', 'UP9102', 9102, 5, 1, 'UP9102-91')");
            var ids = app.Query("select id from [19abdmpriscriptiondetailsdfi] where patientautoid='UP9102' and prescriptiontype in ('Prescription', 'Invoice') order by id").Rows;

            string page = await app.Client.GetStringAsync("/Upload/UploadRecord");
            Assert.Contains($"<td>{ids[0][0]}</td><td>Prescription</td><td>9102</td><td>UP9102</td><td>9102</td>", page);
            Assert.Contains("<td>Arun Patil</td><td>91-4444-3333-2222</td><td>arun.patil@sbx</td><td>Not Upload</td>", page);
            Assert.Contains($"/Upload/Uploadrecordabdm?data1=9102&uploadmasteautoid={ids[0][0]}&abhaautoid=0", page);
            Assert.Contains("<td>Arun Patil</td><td>91-4444-3333-2222</td><td>arun.patil@sbx</td><td>Upload</td>", page);
            Assert.DoesNotContain($"uploadmasteautoid={ids[1][0]}&", page);
        }

        [Fact]
        public async Task Queue_still_lists_the_records_when_a_visit_has_no_opd_number()
        {
            app.Query("update tblreception_detail set opdnoipdno=NULL where rep_detailid=9102");
            try
            {
                string page = await app.Client.GetStringAsync("/Upload/UploadRecord");
                Assert.Contains("<td>Arun Patil</td>", page);
                Assert.Contains("<td>Meena Joshi</td>", page);
            }
            finally
            {
                app.Query("update tblreception_detail set opdnoipdno=601 where rep_detailid=9102");
            }
        }

        [Fact]
        public async Task Upload_of_a_prescription_links_the_care_context_pushes_the_encrypted_bundle_and_marks_the_row_uploaded()
        {
            JsonElement bundle = await Upload(9101, 9101);

            var row = app.Query("select statustype, count11, patientautoidcomnile from [19abdmpriscriptiondetailsdfi] where id=9101").Rows[0];
            Assert.Equal(5, Convert.ToInt32(row["statustype"]));
            Assert.Equal("UP9101-21", row["patientautoidcomnile"]);

            // The link token the network sent back is the one the care context was linked with.
            string linkToken = JsonDocument.Parse(app.Query("select EventData from Callbacks where callname='hip/token/on-generate-token' order by id desc").Rows[0][0].ToString()).RootElement.GetProperty("linkToken").GetString();
            var link = app.Abdm.Received.Last(r => r.Path.EndsWith("/hip/v3/link/carecontext"));
            Assert.Equal(linkToken, link.Headers["X-LINK-TOKEN"]);
            Assert.Contains("\"careContextReference\":\"UP9101-21\"", link.Body);
            // The notify names the consent the data was pushed for.
            string consentId = JsonDocument.Parse(app.Abdm.Received.Last(r => r.Path.EndsWith("/request/hip/on-notify")).Body).RootElement.GetProperty("acknowledgement").GetProperty("consentId").GetString();
            Assert.Contains("\"consentId\":\"" + consentId + "\"", app.Abdm.Received.Last(r => r.Path.EndsWith("/health-information/notify")).Body);

            Assert.Equal("440545006", Resource(bundle, "Composition").GetProperty("type").GetProperty("coding")[0].GetProperty("code").GetString());
            Assert.Equal("Mrs. Meena Joshi", Resource(bundle, "Patient").GetProperty("name")[0].GetProperty("text").GetString());
            Assert.Equal("Paracetamol 500 mg", Resource(bundle, "MedicationRequest").GetProperty("medicationCodeableConcept").GetProperty("text").GetString());
            Assert.Contains("Paracetamol 500 mg", PdfText(Resource(bundle, "DocumentReference").GetProperty("content")[0].GetProperty("attachment")));
        }

        [Fact]
        public async Task Upload_of_an_op_consultation_sends_the_complaint_vitals_medicine_and_follow_up()
        {
            JsonElement bundle = await Upload(9102, 9101);
            Assert.Equal("Consultation Report", Resource(bundle, "Composition").GetProperty("title").GetString());
            Assert.Contains(Resources(bundle, "Condition"), c => c.GetProperty("code").GetProperty("coding")[0].GetProperty("display").GetString() == "Fever");
            Assert.Contains(Resources(bundle, "Observation"), o => o.GetProperty("valueQuantity").GetProperty("value").GetDecimal() == 58m);
            Assert.Contains(Resources(bundle, "Observation"), o => o.GetProperty("valueQuantity").GetProperty("value").GetDecimal() == 72m);   // the visit's one vital sign
            Assert.Equal("Paracetamol 500 mg", Resource(bundle, "MedicationRequest").GetProperty("medicationCodeableConcept").GetProperty("coding")[0].GetProperty("display").GetString());
            Assert.StartsWith("2026-01-17T10:30", Resource(bundle, "Appointment").GetProperty("start").GetString());
            Assert.Contains("Meena Joshi", PdfText(Resource(bundle, "DocumentReference").GetProperty("content")[0].GetProperty("attachment")));
            Assert.Equal(5, Convert.ToInt32(app.Query("select statustype from [19abdmpriscriptiondetailsdfi] where id=9102").Rows[0][0]));
            Assert.Equal(HttpStatusCode.NotFound, (await app.Client.GetAsync("/pdfipd/OPDConsultPriscription.pdf")).StatusCode);   // no public copy

            // Received back as a record, the bundle reads and shows its medicine and follow-up visit.
            app.Query("insert into abdmtblaccessuhidfinal (contenddetailsd, publickeyx509) values (@c, 'OPConsultation')", ("@c", bundle.GetRawText()));
            string record = await app.Client.GetStringAsync("/ABDMM3/ViewRecord/" + app.Query("select max(id) from abdmtblaccessuhidfinal").Rows[0][0]);
            Assert.Contains("<td>Paracetamol 500 mg</td>", record);
            Assert.Contains("<td>17-01-2026</td>", record);
        }

        [Fact]
        public async Task Upload_of_a_wellness_record_sends_the_measurements()
        {
            JsonElement bundle = await Upload(9103, 9101);
            Assert.Equal("225337009", Resource(bundle, "Composition").GetProperty("type").GetProperty("coding")[0].GetProperty("code").GetString());
            var weight = Resources(bundle, "Observation").Single(o => o.GetProperty("code").GetProperty("text").GetString() == "Weight");
            Assert.Equal(58m, weight.GetProperty("valueQuantity").GetProperty("value").GetDecimal());
            Assert.Equal("kg", weight.GetProperty("valueQuantity").GetProperty("unit").GetString());
            Assert.Contains("Meena Joshi", PdfText(Resource(bundle, "DocumentReference").GetProperty("content")[0].GetProperty("attachment")));
            Assert.Equal(5, Convert.ToInt32(app.Query("select statustype from [19abdmpriscriptiondetailsdfi] where id=9103").Rows[0][0]));
            Assert.Equal(HttpStatusCode.NotFound, (await app.Client.GetAsync("/pdfipd/OPDwellnewssPriscription.pdf")).StatusCode);   // no public copy
        }

        [Fact]
        public async Task Upload_of_an_immunization_record_sends_the_vaccine_billed_at_the_visit()
        {
            JsonElement bundle = await Upload(9105, 9101);
            var vaccine = Resource(bundle, "Immunization");
            Assert.Equal("Hepatitis B vaccine", vaccine.GetProperty("vaccineCode").GetProperty("text").GetString());
            Assert.Equal("LOT-HB-2026", vaccine.GetProperty("lotNumber").GetString());
            Assert.Equal("Serum Institute of India", vaccine.GetProperty("manufacturer").GetProperty("display").GetString());
            Assert.Equal(1, vaccine.GetProperty("protocolApplied")[0].GetProperty("doseNumberPositiveInt").GetInt32());
            Assert.Contains("Hepatitis B vaccine", PdfText(Resource(bundle, "DocumentReference").GetProperty("content")[0].GetProperty("attachment")));
        }

        [Fact]
        public async Task Upload_of_a_health_document_sends_the_scanned_pages_as_one_pdf()
        {
            byte[] png;
            using (var bitmap = new SkiaSharp.SKBitmap(40, 30))
            {
                bitmap.Erase(SkiaSharp.SKColors.Red);
                png = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray();
            }
            app.Query("insert into tblpatientdocumentuploadforamdb (patientid, patientautoid, Name, ContentType, Data, status, pdfbyte) values ('UP9101', 9101, 'scan.png', 'image/png', @data, '0', @pdfbyte)",
                ("@data", png), ("@pdfbyte", Convert.ToBase64String(png)));

            JsonElement bundle = await Upload(9106, 9101);
            Assert.Equal("Mrs. Meena Joshi", Resource(bundle, "Patient").GetProperty("name")[0].GetProperty("text").GetString());
            using var pdf = PdfDocument.Open(Convert.FromBase64String(Resource(bundle, "DocumentReference").GetProperty("content")[0].GetProperty("attachment").GetProperty("data").GetString()));
            Assert.NotEmpty(pdf.GetPage(1).GetImages());
        }

        [Fact]
        public async Task Upload_of_an_invoice_splits_the_bill_into_rate_and_gst()
        {
            JsonElement bundle = await Upload(9107, 9101);
            var invoice = Resource(bundle, "Invoice");
            Assert.Equal(1180m, invoice.GetProperty("totalGross").GetProperty("value").GetDecimal());
            var prices = invoice.GetProperty("lineItem")[0].GetProperty("priceComponent").EnumerateArray()
                .ToDictionary(p => p.GetProperty("code").GetProperty("text").GetString(), p => p.GetProperty("amount").GetProperty("value").GetDecimal());
            Assert.Equal(1000m, prices["Rate"]);
            Assert.Equal(90m, prices["CGST"]);
            Assert.Equal(90m, prices["SGST"]);
        }

        [Fact]
        public async Task Upload_of_a_discharge_summary_sends_the_summary_pdf_of_the_admission()
        {
            JsonElement bundle = await Upload(9108, 9102);
            Assert.Equal("373942005", Resource(bundle, "Composition").GetProperty("type").GetProperty("coding")[0].GetProperty("code").GetString());
            Assert.Equal("Mr. Arun Patil", Resource(bundle, "Patient").GetProperty("name")[0].GetProperty("text").GetString());
            Assert.Equal("Dr. Vikram Singh", Resource(bundle, "Practitioner").GetProperty("name")[0].GetProperty("text").GetString());
            string text = PdfText(Resource(bundle, "DocumentReference").GetProperty("content")[0].GetProperty("attachment"));
            Assert.Contains("Discharge Summary", text);
            Assert.Contains("Arun Patil", text);
            Assert.Equal(5, Convert.ToInt32(app.Query("select statustype from [19abdmpriscriptiondetailsdfi] where id=9108").Rows[0][0]));
        }

        [Fact]
        public async Task Upload_of_a_diagnostic_report_sends_the_pathology_report_with_its_result()
        {
            JsonElement bundle = await Upload(9104, 9101);
            var report = Resource(bundle, "DiagnosticReport");
            Assert.Equal("final", report.GetProperty("status").GetString());
            string text = PdfText(report.GetProperty("presentedForm")[0]);
            Assert.Contains("Haemoglobin", text);
            Assert.Contains("13.2", text);
            Assert.Equal(5, Convert.ToInt32(app.Query("select statustype from [19abdmpriscriptiondetailsdfi] where id=9104").Rows[0][0]));
        }

        [Fact]
        public async Task A_record_that_used_up_its_fifteen_attempts_is_not_sent_again()
        {
            app.Query("insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype, abhanumber, addressnew, patientautoid, patientmasterid, statustype, count11, patientautoidcomnile) values ('WellnessRecord', '91-4444-3333-2222', 'arun.patil@sbx', 'UP9102', 9102, 0, 15, 'UP9102-4')");
            string id = app.Query("select max(id) from [19abdmpriscriptiondetailsdfi]").Rows[0][0].ToString();
            int sent = app.Abdm.Received.Count;

            var response = await app.Client.GetAsync($"/Upload/Uploadrecordabdm?data1=9102&uploadmasteautoid={id}&abhaautoid=0");
            Assert.Equal("/Upload/UploadRecord", response.Headers.Location.OriginalString);
            Assert.Equal(sent, app.Abdm.Received.Count);
            Assert.Equal(15, Convert.ToInt32(app.Query("select count11 from [19abdmpriscriptiondetailsdfi] where id=@id", ("@id", id)).Rows[0][0]));
        }

        // Uploads one queued row and returns the FHIR bundle the health-information user received,
        // decrypted with its own key.
        private async Task<JsonElement> Upload(int rowId, int visitId)
        {
            int pushes = app.Abdm.Received.Count(r => r.Path == "/hiu/data/push");
            var response = await app.Client.GetAsync($"/Upload/Uploadrecordabdm?data1={visitId}&uploadmasteautoid={rowId}&abhaautoid=0");
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            var push = app.Abdm.Received.Where(r => r.Path == "/hiu/data/push").Skip(pushes).Single();
            using var hiRequest = JsonDocument.Parse(await new HttpClient().GetStringAsync(app.Abdm.BaseUrl + "/webhook/callback"));
            using var body = JsonDocument.Parse(push.Body);
            var keyMaterial = body.RootElement.GetProperty("keyMaterial");
            Assert.Equal(hiRequest.RootElement.GetProperty("transactionId").GetString(), body.RootElement.GetProperty("transactionId").GetString());
            string json = Decrypt(body.RootElement.GetProperty("entries")[0].GetProperty("content").GetString(),
                keyMaterial.GetProperty("dhPublicKey").GetProperty("keyValue").GetString(), keyMaterial.GetProperty("nonce").GetString(),
                hiRequest.RootElement.GetProperty("hiRequest").GetProperty("keyMaterial").GetProperty("nonce").GetString());
            return JsonDocument.Parse(json).RootElement.Clone();
        }

        // The health-information user's side: ECDH of its private key with the sender's X.509 key,
        // HKDF-SHA256 with the first 20 bytes of the nonces' XOR as salt, AES-GCM with the last 12 as IV.
        private static string Decrypt(string content, string senderKey, string senderNonce, string receiverNonce)
        {
            var senderPublic = (ECPublicKeyParameters)PublicKeyFactory.CreateKey(Convert.FromBase64String(senderKey));
            var receiverPrivate = new ECPrivateKeyParameters(new Org.BouncyCastle.Math.BigInteger(Convert.FromBase64String(AbdmStandIn.AbdmServer.HiuPrivateKey)), senderPublic.Parameters);
            var agreement = new ECDHBasicAgreement();
            agreement.Init(receiverPrivate);
            byte[] secret = agreement.CalculateAgreement(senderPublic).ToByteArray();
            byte[] a = Convert.FromBase64String(senderNonce), b = Convert.FromBase64String(receiverNonce);
            byte[] xor = a.Zip(b, (x, y) => (byte)(x ^ y)).ToArray();
            byte[] key = HKDF.DeriveKey(HashAlgorithmName.SHA256, secret, 32, xor[..20]);
            byte[] data = Convert.FromBase64String(content);
            byte[] plain = new byte[data.Length - 16];
            using var gcm = new AesGcm(key, 16);
            gcm.Decrypt(xor[^12..], data[..^16], data[^16..], plain);
            return Encoding.UTF8.GetString(plain);
        }

        private static JsonElement Resource(JsonElement bundle, string type) =>
            bundle.GetProperty("entry").EnumerateArray().Select(e => e.GetProperty("resource")).First(r => r.GetProperty("resourceType").GetString() == type);

        private static IEnumerable<JsonElement> Resources(JsonElement bundle, string type) =>
            bundle.GetProperty("entry").EnumerateArray().Select(e => e.GetProperty("resource")).Where(r => r.GetProperty("resourceType").GetString() == type);

        private static string PdfText(JsonElement attachment)
        {
            using var pdf = PdfDocument.Open(Convert.FromBase64String(attachment.GetProperty("data").GetString()));
            return string.Join(" ", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
        }
    }
}
