/*
 * Runs the ABHA login over HTTP. Each public action takes a value posted from the page, runs a
 * private sender that calls an ABDM gateway endpoint with a bearer token, and most return the
 * response's message or, failing that, the sender's raw text. A search step looks up an ABHA
 * address. Request steps ask for an OTP by mobile or Aadhaar, and verify steps send the typed OTP
 * with the txnId kept in session under oldtxtidSessionmastername. The search and OTP-request
 * senders fetch a fresh token into Global.Sessionmastername, while the verify senders reuse it
 * without fetching, so a verify call depends on a request call having run first.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using WebApplication1.Models;
using System.Net;

namespace WebApplication1.Controllers
{
    public partial class ABHADetailsController : Controller
    {
#region Verify OTP and VAriy token both condition Flow code is Working that flow have is Mobile else Same Flow is Aadhar card 
        /// <summary>
        /// Verifies the mobile OTP in the ABHA-number login; name carries the OTP the user typed.
        /// On a reply holding txnId it stores the whole JSON for the page, the new txnId and the
        /// token if present. It then sets checkstatusbothtop2ornot to "2", where the ABHA address
        /// verify paths below set "3".
        /// </summary>
        [HttpPost]
        public IActionResult sendabhamobilnoreceiveotpforvarification(string name, string email)
        {
            string aadhaarNo1 = name;
            string resultagin = "";
            string result1 = "";
            if (aadhaarNo1 != null)
            {
                // Runs the async sender on a pool thread and blocks on Wait until the gateway
                // answers, so the action stays synchronous. The sender turns its own exceptions
                // into "Error: ..." text rather than throwing.
                var task = Task.Run(async () =>
                {
                    var encryptedAadhaar = await SendHttpRequestAsyncsendabhamobilnoreceiveotpforvarification(aadhaarNo1, "encryptiondsedd");
                    return encryptedAadhaar;
                });

                task.Wait();
                resultagin = task.Result;


                // A plain substring test picks the success case. A failed call yields either an
                // empty string or "Error: ..." text, which normally lacks txnId, so those fall
                // through to the raw-text return below.
                if (resultagin.Contains("txnId"))
                {
                    HttpContext.Session.SetString("finalrecordvaluetakeintextbox", resultagin.ToString());
                    var jsonObject = JObject.Parse(resultagin);
                    // The returned txnId overwrites the one the OTP request stored, and later
                    // calls in the same session read this new value from
                    // oldtxtidSessionmastername.
                    string jwtToken = jsonObject["txnId"].ToString();


                    HttpContext.Session.SetString("oldtxtidSessionmastername", jwtToken);
                    // message is read without a guard, so a reply carrying txnId but no message
                    // field throws out of the action instead of reaching the raw-text fallback.
                    result1 = jsonObject["message"].ToString();

                    // token is optional. When the field is absent the indexer returns null and
                    // ToString throws; the empty catch swallows that, and any token already in
                    // abdmxTOKENFORFERIYABDM is left as it was.
                    try
                    {
                        string jwtTokenvalueforjsonweb = jsonObject["token"].ToString();
                        HttpContext.Session.SetString("abdmxTOKENFORFERIYABDM", jwtTokenvalueforjsonweb);
                    }
                    catch (Exception ex)
                    { }

                    HttpContext.Session.SetString("checkstatusbothtop2ornot", "2");
                }

            }

            // With no message extracted, the page receives the sender's raw output: the response
            // body, an empty string for a non-success status, or "Error: " followed by the
            // exception text.
            if (result1.ToString() == "")
            {
                result1 = resultagin.ToString();
            }
            return Content(result1.ToString());
        }

        /// <summary>
        /// Posts the OTP check for the ABHA-number mobile login to Global.Verifyloginotpworkglobal.
        /// It fetches no token itself. It proceeds only when Global.Sessionmastername is not empty,
        /// and otherwise returns an empty string without calling out.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncsendabhamobilnoreceiveotpforvarification(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";

            try
            {
                if (Global.Sessionmastername != "")
                {
                    string ippublicipaddress = Global.publicipaddress;
                    string clientip = aadhaarno.ToString();
                    // Copies the shared token into the controller field, so the Authorization
                    // header below uses the value current at this moment.
                    Sessiontokevalues = Global.Sessionmastername;

                    // The typed OTP goes through Valnelor together with the public IP address, and
                    // the string form of the result is sent as otpValue.
                    var aadarcardidencnoding = Valnelor(clientip, ippublicipaddress);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();

                    var apiurlccccgenerate = Global.Verifyloginotpworkglobal;
                    using (var client = new HttpClient())
                    {
                        // Pairs the OTP with the txnId the request step saved in session; when
                        // none was saved, an empty txnId is sent and the gateway decides the
                        // outcome. With txnId "t1" the body reads
                        // {"scope":["abha-login","mobile-verify"],"authData":{"authMethods":["otp"],"otp":{"txnId":"t1","otpValue":...}}}.
                        string requestBody = JsonConvert.SerializeObject(new
                        {

                            scope = new[] { "abha-login", "mobile-verify" },
                            authData = new { authMethods = new[] { "otp" }, otp = new { txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""), otpValue = aadarcardidencnoding.ToString() } }
                        });

                        // Each call builds a new HttpClient, so these default headers apply to
                        // this one request only. They carry X-CM-ID from Global.xsmdidhipmasteid,
                        // a new GUID as REQUEST-ID, and the current UTC time as TIMESTAMP in ISO
                        // 8601 form with milliseconds and a trailing Z.
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(requestBody, System.Text.Encoding.UTF8, "application/json");

                        System.Net.ServicePointManager.SecurityProtocol =
                        SecurityProtocolType.Tls |
                        SecurityProtocolType.Tls11 |
                        SecurityProtocolType.Tls12;

                        var response = await client.PostAsync(apiurlccccgenerate, content);

                        // On a non-success status the body is not read, and the method returns the
                        // empty string it started with.
                        if (response.IsSuccessStatusCode)
                        {
                            responcontddd = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            dictResp.Add("Error Code:", response.StatusCode.ToString());
                            dictResp.Add("Erro: ", response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a network failure, becomes a string starting with
                // "Error: ", which callers pass back to the page.
                return "Error: " + ex.Message;
            }
            return responcontddd;
        }

        /// <summary>
        /// Looks up an ABHA address before login and reports whether it is tied to an ABHA number.
        /// name is the handle without its domain, so "demo123" is searched as "demo123@abdm". The
        /// raw search reply is kept in the controller field fijalabhaaddressnoverifycode and in
        /// session under glocalabahdetailswokedd.
        /// </summary>
        [HttpPost]
        public IActionResult verifySendabhaREQUESTOTPaddressfirstshowcheckotptype(string name, string email)
        {
            string aadhaarNo1 = name + "@abdm";
            string resultagin = "";
            string result1 = "";
            // Clearing first means a failed lookup leaves this session entry empty instead of
            // holding an earlier address's details.
            HttpContext.Session.SetString("glocalabahdetailswokedd", "");
            string abhaidnumberofsccer = "";
            try
            {
                var task = Task.Run(async () =>
                {
                    var encryptedAadhaar = await Abhaaddresssurecrdsrecodkdworking(aadhaarNo1, "encryptiondsedd");
                    return encryptedAadhaar;
                });

                task.Wait();
                resultagin = task.Result;
                // The field is set before parsing. If the reply is not JSON, such as a reason
                // phrase or "Error: ..." text, the catch below leaves that text in place as the
                // page's reply, and the session entry stays empty.
                fijalabhaaddressnoverifycode = resultagin;
                var jsonObject = JObject.Parse(resultagin);
                // A missing healthIdNumber key makes ToString throw here, before the session
                // write, so the raw reply is returned and glocalabahdetailswokedd stays empty.
                abhaidnumberofsccer = jsonObject["healthIdNumber"].ToString();

                HttpContext.Session.SetString("glocalabahdetailswokedd", fijalabhaaddressnoverifycode);

                // A present but empty healthIdNumber marks a non-KYC address, and the page gets
                // this notice instead of the search result, while the session still holds the full
                // result stored above.
                if (abhaidnumberofsccer == "")
                {
                    fijalabhaaddressnoverifycode = "This is a non-KYC ABHA address. Please link your ABHA address to your ABHA number to enable download.";
                }
            }
            catch { }
            return Content(fijalabhaaddressnoverifycode.ToString());
        }

        /// <summary>
        /// Searches the address, then passes the healthIdNumber and abhaAddress from the result to
        /// verifySendabhaREQUESTOTP and discards its return value. The reply is the controller
        /// field finalresultofabdmworkinkdkd as it stands afterwards. Failures in the search, the
        /// parse or the call are swallowed, and the field's earlier value is returned. Unlike the
        /// other actions here it has no [HttpPost] attribute.
        /// </summary>
        public IActionResult verifySendabhaREQUESTOTPaddressfirst(string name, string email)
        {
            string aadhaarNo1 = name + "@abdm";
            string resultagin = "";
            string result1 = "";

            try
            {
                var task = Task.Run(async () =>
                {
                    var encryptedAadhaar = await Abhaaddresssurecrdsrecodkdworking(aadhaarNo1, "encryptiondsedd");
                    return encryptedAadhaar;
                });

                task.Wait();
                resultagin = task.Result;
                var jsonObject = JObject.Parse(resultagin);
                string healthIdNumber = jsonObject["healthIdNumber"].ToString();
                string abhaAddress = jsonObject["abhaAddress"].ToString();

                verifySendabhaREQUESTOTP(healthIdNumber, abhaAddress, email);
            }
            catch { }

            return Content(finalresultofabdmworkinkdkd.ToString());
        }

        /// <summary>
        /// Searches the ABHA address directory. It first fetches a fresh token through
        /// GetAccessAsync and shares it, then posts the address to
        /// Global.phrabhasearchapiworkglobal. It returns the body on success, the reason phrase on
        /// a non-success status, or "Error: ..." if the post throws.
        /// </summary>
        private async Task<string> Abhaaddresssurecrdsrecodkdworking(string aadhaarno, string encryptiondsedd)
        {
            string parsedText = "";

            //To Generate Session Code Working 
            var task = Task.Run(async () =>
            {
                var encryptedAadhaar = await GetAccessAsync();
                return encryptedAadhaar;
            });

            task.Wait();
            var result = task.Result;
            // A reply without accessToken leaves the previous shared token in place. The search
            // then runs with whatever token an earlier call stored, or is skipped when that value
            // is empty.
            if (result.Contains("accessToken"))
            {
                var jsonObject = JObject.Parse(result);
                string jwtToken = jsonObject["accessToken"].ToString();
                // Every sender in this class reads Global.Sessionmastername, so this write
                // replaces the token they all use next.
                Global.Sessionmastername = jwtToken;
                Sessiontokevalues = jwtToken;
                string Timeallowfortoken = jsonObject["expiresIn"].ToString();
            }

            try
            {
                if (Global.Sessionmastername != "")
                {
                    string ippublicipaddress = Global.publicipaddress;
                    string clientip = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;

                    var aadarcardidencnoding = Valnelor(clientip, ippublicipaddress);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();

                    var apiurlccccgenerate = Global.abhaaddressverifyusingaadharcardnootpapi;

                    var client = new HttpClient();
                    // This request targets the search endpoint and, unlike the other senders,
                    // carries no X-CM-ID header.
                    var requestss = new HttpRequestMessage(HttpMethod.Post, Global.phrabhasearchapiworkglobal);

                    requestss.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                    requestss.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    requestss.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);
                    // The body is built by hand. JsonConvert.ToString quotes and escapes the
                    // address, so "demo123@abdm" becomes {"abhaAddress": "demo123@abdm"}, and a
                    // quote inside the input cannot break the JSON.
                    var content = new StringContent("{\r\n    \"abhaAddress\": " + JsonConvert.ToString(clientip.ToString()) + "\r\n}\r\n", null, "application/json");
                    requestss.Content = content;
                    var response = await client.SendAsync(requestss);
                    // The body is read before the status check so it is set either way; on a
                    // non-success status it is then replaced by the reason phrase.
                    var responseBody1 = await response.Content.ReadAsStringAsync();
                    parsedText = responseBody1.ToString();

                    if (response.IsSuccessStatusCode)
                    {
                        parsedText = await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        dictResp.Add("Error Code:", response.StatusCode.ToString());
                        dictResp.Add("Erro: ", response.ReasonPhrase);
                        parsedText = response.ReasonPhrase;
                    }

                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }

            return parsedText;
        }

        /// <summary>
        /// Asks the gateway to send a mobile OTP for an ABHA address login. Like the search, it
        /// refreshes the shared token first. It then posts loginHint abha-address, the address
        /// passed through Valnelor as loginId, and otpSystem abdm to
        /// Global.abhaaddressverifyusingaadharcardnootpapi. It returns the body, the reason phrase
        /// on a non-success status, or "Error: ..." on an exception.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifySendabhaREQUESTOTPaddressfirst(string aadhaarno, string encryptiondsedd)
        {
            string parsedText = "";

            //To Generate Session Code Working 
            var task = Task.Run(async () =>
            {
                var encryptedAadhaar = await GetAccessAsync();
                return encryptedAadhaar;
            });

            task.Wait();
            var result = task.Result;
            if (result.Contains("accessToken"))
            {
                var jsonObject = JObject.Parse(result);
                string jwtToken = jsonObject["accessToken"].ToString();
                Global.Sessionmastername = jwtToken;
                Sessiontokevalues = jwtToken;
                string Timeallowfortoken = jsonObject["expiresIn"].ToString();
            }

            try
            {
                if (Global.Sessionmastername != "")
                {
                    string ippublicipaddress = Global.publicipaddress;
                    string clientip = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;

                    var aadarcardidencnoding = Valnelor(clientip, ippublicipaddress);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();

                    var apiurlccccgenerate = Global.abhaaddressverifyusingaadharcardnootpapi;

                    using (var client = new HttpClient())
                    {
                        string requestBody = JsonConvert.SerializeObject(new
                        {

                            scope = new[] { "abha-address-login", "mobile-verify" },
                            loginHint = "abha-address",
                            loginId = aadarcardidencnoding.ToString(),
                            otpSystem = "abdm"

                        });

                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(requestBody, System.Text.Encoding.UTF8, "application/json");

                        System.Net.ServicePointManager.SecurityProtocol =
                        SecurityProtocolType.Tls |
                        SecurityProtocolType.Tls11 |
                        SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(apiurlccccgenerate, content);

                        if (response.IsSuccessStatusCode)
                        {
                            parsedText = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            dictResp.Add("Error Code:", response.StatusCode.ToString());
                            dictResp.Add("Erro: ", response.ReasonPhrase);
                            parsedText = response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }

            return parsedText;
        }
#endregion

#region Verify aadhar OTP and VAriy token both condition Flow code is Working that flow have is Mobile else Same Flow is Aadhar card 
        /// <summary>
        /// Verifies an OTP in the ABHA address login, choosing the path from the session flag
        /// globalabhaaddressyesornot. "No" hands off to verifyadharcardrequestOTPVarify and ignores
        /// its return value. "Yes" sends name as a mobile or an Aadhaar OTP, depending on email.
        /// Either way the reply is the shared field finalresultofabdmworkinkdkd, which only the
        /// "Yes" path sets here.
        /// </summary>
        [HttpPost]
        public IActionResult verifyadharcardrequestOTPVarifysecondfirastdetailsd(string name, string email)
        {
            string aadhaarNo1 = name;
            string resultagin = "";
            string result1 = "";

            // The ?? "" makes a missing session key compare as empty, so it matches neither
            // branch, and the field's earlier value is returned untouched.
            if ((HttpContext.Session.GetString("globalabhaaddressyesornot") ?? "") == "No")
            {
                try
                {
                    verifyadharcardrequestOTPVarify(name, email).ToString();
                }
                catch { }
            }
            else if ((HttpContext.Session.GetString("globalabhaaddressyesornot") ?? "") == "Yes")
            {
                // Only the exact text "Mobile OTP" selects the mobile path; any other email value,
                // null included, goes to the Aadhaar path.
                if (email == "Mobile OTP")
                {
                    if (aadhaarNo1 != null)
                    {
                        var task = Task.Run(async () =>
                        {
                            var encryptedAadhaar = await SendHttpRequestAsyncverifyverifyverifyadharcardrequestOTPVarifysecondfirastdetailsd(aadhaarNo1, "encryptiondsedd");
                            return encryptedAadhaar;
                        });

                        task.Wait();
                        resultagin = task.Result;


                        // The mobile path treats any reply containing message as success, while
                        // the Aadhaar path below needs txnId. Neither path writes a new txnId to
                        // session.
                        if (resultagin.Contains("message"))
                        {
                            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", resultagin.ToString());
                            var jsonObject = JObject.Parse(resultagin);
                            result1 = jsonObject["message"].ToString();

                            try
                            {
                                string jwtTokenvalueforjsonweb = jsonObject["token"].ToString();
                                HttpContext.Session.SetString("abdmxTOKENFORFERIYABDM", jwtTokenvalueforjsonweb);
                            }
                            catch (Exception ex)
                            { }

                            // Marks the ABHA address verify as done with "3", the same value the
                            // Aadhaar branch sets below.
                            HttpContext.Session.SetString("checkstatusbothtop2ornot", "3");
                        }
                    }
                }
                else
                {
                    if (aadhaarNo1 != null)
                    {
                        var task = Task.Run(async () =>
                        {
                            var encryptedAadhaar = await SendHttpRequestAsyncverifyverifyaADHARCARDrequestOTPVarify1secondaadharnootp(aadhaarNo1, "encryptiondsedd");
                            return encryptedAadhaar;
                        });

                        task.Wait();
                        resultagin = task.Result;


                        if (resultagin.Contains("txnId"))
                        {
                            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", resultagin.ToString());
                            var jsonObject = JObject.Parse(resultagin);
                            result1 = jsonObject["message"].ToString();

                            try
                            {
                                string jwtTokenvalueforjsonweb = jsonObject["token"].ToString();
                                HttpContext.Session.SetString("abdmxTOKENFORFERIYABDM", jwtTokenvalueforjsonweb);
                            }
                            catch (Exception ex)
                            { }

                            HttpContext.Session.SetString("checkstatusbothtop2ornot", "3");
                        }
                    }
                }


                // With no message taken, the raw sender output, an empty string on a non-success
                // status, becomes the reply and is also kept in the shared field.
                if (result1.ToString() == "")
                {
                    result1 = resultagin.ToString();
                }
                finalresultofabdmworkinkdkd = result1.ToString();
            }

            return Content(finalresultofabdmworkinkdkd.ToString());
        }

        /// <summary>
        /// Posts the mobile OTP check for an ABHA address login to
        /// Global.verifyabhaaddressverifyusingaadharcardnootpapi, with scope abha-address-login and
        /// mobile-verify and the txnId from session. No token is fetched here. The call runs only
        /// if Global.Sessionmastername is not empty, and a non-success status returns an empty
        /// string.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifyverifyverifyadharcardrequestOTPVarifysecondfirastdetailsd(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";

            try
            {
                if (Global.Sessionmastername != "")
                {
                    string ippublicipaddress = Global.publicipaddress;
                    string clientip = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;

                    var aadarcardidencnoding = Valnelor(clientip, ippublicipaddress);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();

                    var apiurlccccgenerate = Global.verifyabhaaddressverifyusingaadharcardnootpapi;
                    using (var client = new HttpClient())
                    {
                        string requestBody = JsonConvert.SerializeObject(new
                        {

                            scope = new[] { "abha-address-login", "mobile-verify" },
                            authData = new { authMethods = new[] { "otp" }, otp = new { txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""), otpValue = aadarcardidencnoding.ToString() } }
                        });

                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(requestBody, System.Text.Encoding.UTF8, "application/json");

                        System.Net.ServicePointManager.SecurityProtocol =
                        SecurityProtocolType.Tls |
                        SecurityProtocolType.Tls11 |
                        SecurityProtocolType.Tls12;

                        var response = await client.PostAsync(apiurlccccgenerate, content);
                        if (response.IsSuccessStatusCode)
                        {
                            responcontddd = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            dictResp.Add("Error Code:", response.StatusCode.ToString());
                            dictResp.Add("Erro: ", response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
            return responcontddd;
        }

        [HttpPost]
        public IActionResult verifySendabhaREQUESTOTPaddresssecondde(string name, string email)
        {
            string aadhaarNo1 = name + "@abdm";
            string resultagin = "";
            string result1 = "";

            if (aadhaarNo1 != null)
            {
                var task = Task.Run(async () =>
                {
                    var encryptedAadhaar = await SendHttpRequestAsyncverifySendAADHARCARDREQUESTOTP1addresssecondde(aadhaarNo1, "encryptiondsedd");
                    return encryptedAadhaar;
                });

                task.Wait();
                resultagin = task.Result;


                if (resultagin.Contains("txnId"))
                {
                    var jsonObject = JObject.Parse(resultagin);
                    string jwtToken = jsonObject["txnId"].ToString();
                    // Overwrites any txnId from an earlier step, so a verify sent after this one
                    // refers to the new transaction.
                    HttpContext.Session.SetString("oldtxtidSessionmastername", jwtToken);
                    result1 = jsonObject["message"].ToString();
                }
            }
            if (result1.ToString() == "")
            {
                result1 = resultagin.ToString();
            }
            return Content(result1.ToString());
        }

        /// <summary>
        /// Refreshes the shared token, then posts loginHint abha-address, the address through
        /// Valnelor as loginId, and otpSystem aadhaar to
        /// Global.aadjharnoabhaaddressverifyusingaadharcardnootpapi. Unlike the verify senders, it
        /// returns the reason phrase rather than an empty string on a non-success status.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifySendAADHARCARDREQUESTOTP1addresssecondde(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";

            //To Generate Session Code Working 
            var task = Task.Run(async () =>
            {
                var encryptedAadhaar = await GetAccessAsync();
                return encryptedAadhaar;
            });

            task.Wait();
            var result = task.Result;
            if (result.Contains("accessToken"))
            {
                var jsonObject = JObject.Parse(result);
                string jwtToken = jsonObject["accessToken"].ToString();
                Global.Sessionmastername = jwtToken;
                Sessiontokevalues = jwtToken;
                string Timeallowfortoken = jsonObject["expiresIn"].ToString();
            }

            try
            {
                if (Global.Sessionmastername != "")
                {
                    string ippublicipaddress = Global.publicipaddress;
                    string clientip = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;

                    var aadarcardidencnoding = Valnelor(clientip, ippublicipaddress);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();

                    var apiurlccccgenerate = Global.aadjharnoabhaaddressverifyusingaadharcardnootpapi;
                    using (var client = new HttpClient())
                    {
                        string requestBody = JsonConvert.SerializeObject(new
                        {
                            scope = new[] { "abha-address-login", "aadhaar-verify" },
                            loginHint = "abha-address",
                            loginId = aadarcardidencnoding.ToString(),
                            otpSystem = "aadhaar"
                        });

                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(requestBody, System.Text.Encoding.UTF8, "application/json");

                        System.Net.ServicePointManager.SecurityProtocol =
                        SecurityProtocolType.Tls |
                        SecurityProtocolType.Tls11 |
                        SecurityProtocolType.Tls12;

                        var response = await client.PostAsync(apiurlccccgenerate, content);


                        if (response.IsSuccessStatusCode)
                        {
                            responcontddd = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            dictResp.Add("Error Code:", response.StatusCode.ToString());

                            responcontddd = response.ReasonPhrase.ToString();

                            dictResp.Add("Erro: ", response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
            return responcontddd;
        }

        /// <summary>
        /// Verifies an Aadhaar OTP for an ABHA address login; name is the OTP. On a reply
        /// containing txnId it stores the full JSON, replaces the session txnId with the returned
        /// one and sets checkstatusbothtop2ornot to "3". Otherwise it returns the raw sender
        /// output. Unlike the mobile verify paths, it stores no token.
        /// </summary>
        [HttpPost]
        public IActionResult verifyaADHARCARDrequestOTPVarify1secondaadharnootp(string name, string email)
        {
            string aadhaarNo1 = name;
            string resultagin = "";
            string result1 = "";

            if (aadhaarNo1 != null)
            {
                var task = Task.Run(async () =>
                {
                    var encryptedAadhaar = await SendHttpRequestAsyncverifyverifyaADHARCARDrequestOTPVarify1secondaadharnootp(aadhaarNo1, "encryptiondsedd");
                    return encryptedAadhaar;
                });

                task.Wait();
                resultagin = task.Result;


                if (resultagin.Contains("txnId"))
                {
                    HttpContext.Session.SetString("finalrecordvaluetakeintextbox", resultagin.ToString());
                    var jsonObject = JObject.Parse(resultagin);
                    string jwtToken = jsonObject["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", jwtToken);
                    HttpContext.Session.SetString("checkstatusbothtop2ornot", "3");
                    // message is read last, so a reply without it throws only after the session
                    // values above have been written.
                    result1 = jsonObject["message"].ToString();
                }
            }
            if (result1.ToString() == "")
            {
                result1 = resultagin.ToString();
            }
            return Content(result1.ToString());
        }

        /// <summary>
        /// Posts the Aadhaar OTP check to
        /// Global.aadjharnoverifyabhaaddressverifyusingaadharcardnootpapi, with scope
        /// abha-address-login and aadhaar-verify, the OTP through Valnelor as otpValue, and the
        /// txnId saved by the Aadhaar OTP request. It relies on the token that request fetched. An
        /// empty shared token or a non-success status yields an empty string, and an exception
        /// yields "Error: ...".
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifyverifyaADHARCARDrequestOTPVarify1secondaadharnootp(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";

            try
            {
                if (Global.Sessionmastername != "")
                {
                    string ippublicipaddress = Global.publicipaddress;
                    string clientip = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;

                    var aadarcardidencnoding = Valnelor(clientip, ippublicipaddress);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();

                    var apiurlccccgenerate = Global.aadjharnoverifyabhaaddressverifyusingaadharcardnootpapi;
                    using (var client = new HttpClient())
                    {
                        string requestBody = JsonConvert.SerializeObject(new
                        {

                            scope = new[] { "abha-address-login", "aadhaar-verify" },
                            authData = new { authMethods = new[] { "otp" }, otp = new { txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""), otpValue = aadarcardidencnoding.ToString() } }
                        });

                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(requestBody, System.Text.Encoding.UTF8, "application/json");

                        System.Net.ServicePointManager.SecurityProtocol =
                        SecurityProtocolType.Tls |
                        SecurityProtocolType.Tls11 |
                        SecurityProtocolType.Tls12;

                        var response = await client.PostAsync(apiurlccccgenerate, content);
                        if (response.IsSuccessStatusCode)
                        {
                            responcontddd = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            dictResp.Add("Error Code:", response.StatusCode.ToString());
                            dictResp.Add("Erro: ", response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
            return responcontddd;
        }
#endregion
    }
}
