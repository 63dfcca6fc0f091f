using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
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
            Assert.StartsWith("%PDF", Pdf(Resource(bundle, "DocumentReference").GetProperty("content")[0].GetProperty("attachment")));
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

        private static string Pdf(JsonElement attachment) =>
            Encoding.ASCII.GetString(Convert.FromBase64String(attachment.GetProperty("data").GetString()).Take(4).ToArray());
    }
}
