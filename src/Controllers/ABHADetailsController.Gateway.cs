using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApplication1.Controllers
{
    /// <summary>
    /// The gateway session, the encryption of the values sent to the network, the login OTP request of
    /// the ABHA-address search and the enrolment by Aadhaar OTP, which the other pieces call
    /// (as ReceptionController's GetAccessAsync, Valnelor and Belderen do).
    /// </summary>
    public partial class ABHADetailsController : Controller
    {
        /// <summary>Opens a gateway session, as the front desk does; returns the reply (accessToken, expiresIn), or "" / "Error: ...".</summary>
        private Task<string> GetAccessAsync() => new ReceptionController(_configuration).GetAccessAsync();

        /// <summary>Encrypts a value for the network with its public key, as the front desk does.</summary>
        private static string Valnelor(string str, string secondstr) => ReceptionController.Valnelor(str, secondstr);

        /// <summary>
        /// Requests the login OTP for an ABHA address found by the search: through its ABHA number when it has one
        /// (globalabhaaddressyesornot "No"), else as a PHR address login ("Yes"); otpType "Mobile OTP" or Aadhaar OTP.
        /// Keeps the txnId and leaves the message (or the raw reply) in finalresultofabdmworkinkdkd.
        /// </summary>
        private void verifySendabhaREQUESTOTP(string abhaNumber, string abhaAddress, string otpType)
        {
            bool mobile = otpType == "Mobile OTP";
            HttpContext.Session.SetString("globalabhaaddressyesornot", abhaNumber != "" ? "No" : "Yes");
            string reply = Task.Run(() => abhaNumber != ""
                ? (mobile ? SendHttpRequestAsyncverifySendabhaREQUESTOTP(abhaNumber, "encryptiondsedd") : SendHttpRequestAsyncverifySendAADHARCARDREQUESTOTP1abha(abhaNumber, "encryptiondsedd"))
                : (mobile ? SendHttpRequestAsyncverifySendabhaREQUESTOTPaddressfirst(abhaAddress, "encryptiondsedd") : SendHttpRequestAsyncverifySendAADHARCARDREQUESTOTP1addresssecondde(abhaAddress, "encryptiondsedd"))).Result;
            finalresultofabdmworkinkdkd = reply;
            if (reply.Contains("txnId"))
            {
                JObject json = JObject.Parse(reply);
                HttpContext.Session.SetString("oldtxtidSessionmastername", json["txnId"].ToString());
                finalresultofabdmworkinkdkd = json["message"]?.ToString() ?? "";
            }
        }

        /// <summary>Enrols by Aadhaar OTP (the txnId of the Aadhaar OTP request); returns the reply, or its status code / "Error: ...".</summary>
        private async Task<string> Belderensecond(string aadhaarno, string encryptiondsedd)
        {
            try
            {
                if (Global.Sessionmastername == "")
                {
                    return "";
                }
                var body = new
                {
                    authData = new
                    {
                        authMethods = new[] { "otp" },
                        otp = new
                        {
                            timeStamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                            txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""),
                            otpValue = Valnelor(aadhaarno, Global.publicipaddress),
                            mobile = "9000000000"
                        }
                    },
                    consent = new { code = "abha-enrollment", version = "1.4" }
                };
                using var client = new HttpClient();
                client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid);
                client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Global.Sessionmastername);
                var response = await client.PostAsync(Global.enrolbyaadhaarapiworkglobal, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : response.StatusCode.ToString();
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
        }
    }
}
