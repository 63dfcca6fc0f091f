/*
 * Runs a multi-step OTP exchange with a remote health-ID API. POST actions take a number or an OTP
 * in `name`, run a private async helper, wait for it, and return plain text. The request helpers
 * first fetch an access token through GetAccessAsync and store it in Global.Sessionmastername and
 * the Sessiontokevalues field. They then pass the input and Global.publicipaddress through
 * Valnelor and POST JSON with a bearer token, a fresh REQUEST-ID and a UTC TIMESTAMP. A request
 * action saves the returned txnId in session key "oldtxtidSessionmastername", and the verify
 * helpers read it back, so the request step must run before its verify step in the same session.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net.Http.Headers;
using System.Runtime.Intrinsics.Arm;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Web;
using HtmltoPDF;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Org.BouncyCastle.Bcpg;
using static System.Net.WebRequestMethods;
using System.Net;
using System.Net.Http;
using P = System.Net.WebRequestMethods.File;
using DateTime = System.DateTime;
using System.Net.Mail;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Data.SqlClient;
using WebApplication1.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using System.Data.SqlClient;
using System.Net.Http;
using System.Threading.Tasks;


namespace WebApplication1.Controllers
{
    public partial class ABHADetailsController : Controller
    {

        /// <summary>
        /// Fetches a token, then sends one of two request-OTP payloads, chosen by encryptiondsedd.
        /// An empty string sends an abha-address login to
        /// Global.abhaaddressverifyusingaadharcardnootpapi. Any other value sends an abha-number
        /// login to Global.Verifyloginrequestotpworkglobal. It returns the response body on
        /// success, the reason phrase on an HTTP failure, "Error: " plus the message on an
        /// exception in the try block, and "" when no token is held.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifySendabhaREQUESTOTP(string aadhaarno, string encryptiondsedd)
        {
            // Stays "" unless a successful response body is read, so an empty token check makes
            // the method return "".
            string contddd = "";
            // The token fetch runs on the thread pool and is waited on synchronously, so the rest
            // of the method only starts once the token text is available.
            Task<string> publicipTask = Task.Run(async () =>
            {
                var publicip = await GetAccessAsync();
                return publicip;
            });

            publicipTask.Wait();
            string result = publicipTask.Result;
            // A substring test guards the parse. When the text lacks "accessToken", the token
            // already on Global is kept and used by the request below.
            if (result.Contains("accessToken"))
            {
                // These lines sit outside the try block, so invalid JSON or a missing expiresIn
                // throws to the caller instead of becoming an "Error: " string.
                var Messagetwo = JObject.Parse(result);
                string Sessionmastername = Messagetwo["accessToken"].ToString();
                // Writing the token to Global lets the verify helpers reuse it without fetching
                // one themselves.
                Global.Sessionmastername = Sessionmastername;
                Sessiontokevalues = Sessionmastername;

                string Expirytetin = Messagetwo["expiresIn"].ToString();
            }
            try
            {
                // An empty shared token skips the request entirely; the method then falls through
                // and returns "".
                if (Global.Sessionmastername != "")
                {
                    String publicip = Global.publicipaddress;
                    string aadhaargivenno = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    // Valnelor's output is sent as loginId exactly as returned; the raw input
                    // never goes into the payload.
                    string aadharcardrequ = Valnelor(aadhaargivenno, publicip);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();

                    // Only the exact empty string selects the abha-address branch; every other
                    // value, including whitespace, takes the abha-number branch.
                    if (encryptiondsedd == "")
                    {
                        string url = Global.abhaaddressverifyusingaadharcardnootpapi;

                        using (var client = new HttpClient())
                        {
                            // Asks for an OTP with the abha-address login hint and the
                            // mobile-verify scope, using "abdm" as the OTP system.
                            String json = JsonConvert.SerializeObject(new { scope = new List<string> { "abha-address-login", "mobile-verify" }, loginHint = "abha-address", loginId = aadharcardrequ.ToString(), otpSystem = "abdm" });

                            // Every request carries the X-CM-ID from Global.xsmdidhipmasteid and a
                            // new GUID as REQUEST-ID, so no two calls share an ID.
                            client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                            client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                            // The timestamp comes from UtcNow, so the literal Z suffix matches the
                            // actual offset; it is written with millisecond precision.
                            client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                            // The bearer value is the shared token read back from Global just
                            // above.
                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                            var content = new StringContent(json, Encoding.UTF8, "application/json");
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            var response = await client.PostAsync(url, content);
                            HttpResponseMessage respons = response;
                            if (respons.IsSuccessStatusCode)
                            {
                                string Reponerresult = await respons.Content.ReadAsStringAsync();
                                contddd = Reponerresult;
                            }
                            else
                            {
                                // On a non-success status the method returns the server's reason
                                // phrase, for example "Bad Request" for a 400, rather than a JSON
                                // body.
                                dictResp.Add("Error Code:", respons.StatusCode.ToString());
                                dictResp.Add("Erro: ", respons.ReasonPhrase);
                                contddd = "";
                                return respons.ReasonPhrase;
                            }

                        }
                    }
                    else
                    {
                        // Non-empty encryptiondsedd takes this branch and posts to the abha-number
                        // request endpoint instead.
                        string url = Global.Verifyloginrequestotpworkglobal;

                        using (var client = new HttpClient())
                        {
                            // Same shape as the first branch, but with the abha-number login hint
                            // and the abha-login scope.
                            String json = JsonConvert.SerializeObject(new { scope = new List<string> { "abha-login", "mobile-verify" }, loginHint = "abha-number", loginId = aadharcardrequ.ToString(), otpSystem = "abdm" });

                            client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                            client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                            client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                            var content = new StringContent(json, Encoding.UTF8, "application/json");
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            var response = await client.PostAsync(url, content);

                            HttpResponseMessage respons = response;
                            if (respons.IsSuccessStatusCode)
                            {
                                string Reponerresult = await respons.Content.ReadAsStringAsync();
                                contddd = Reponerresult;
                            }
                            else
                            {
                                // As in the first branch, a failure returns only the reason phrase
                                // to the caller.
                                dictResp.Add("Error Code:", respons.StatusCode.ToString());
                                dictResp.Add("Erro: ", respons.ReasonPhrase);
                                contddd = "";
                                return respons.ReasonPhrase;
                            }

                        }
                    }
                }


            }
            catch (Exception ex)
            {

                // Only exceptions thrown inside the try block are turned into text; the caller
                // sees a string that starts with "Error: ".
                return "Error: " + ex.Message;
            }
            return contddd;

        }



        /// <summary>
        /// Verifies an OTP sent in `name`, using `email` as a selector. The exact text "Mobile OTP"
        /// uses the mobile-verify helper, and any other value uses the aadhaar-verify helper. A
        /// reply containing txnId updates several session keys, and the action returns the reply's
        /// message, or the raw reply when there is no message.
        /// </summary>
        [HttpPost]
        public IActionResult verifyadharcardrequestOTPVarify(string name, string email)
        {

            string aadhaarNo1 = name;
            string responsedata = "";
            string printingresult = "";
            if (email == "Mobile OTP")
            {

                // A null `name` skips the call, so responsedata stays "" and the action returns an
                // empty body.
                if (aadhaarNo1 != null)
                {
                    // The async helper runs on the thread pool and the action blocks on it; Result
                    // then holds the helper's text, whether success or error.
                    Task<string> task = Task.Run(async () =>
                    {

                        var result = await SendHttpRequestAsyncverifyverifyverifyadharcardrequestOTPVarify(aadhaarNo1, "encryptiondsedd");

                        return result;
                    });


                    task.Wait();
                    responsedata = task.Result;
                    // A plain substring test decides success. Any text containing "txnId" is
                    // parsed as a JSON object, and "message" must then exist, or ToString on null
                    // throws out of the action.
                    if (responsedata.Contains("txnId"))
                    {
                        // Stores the whole verify reply for later steps, which read it from
                        // "finalrecordvaluetakeintextbox".
                        HttpContext.Session.SetString("finalrecordvaluetakeintextbox", responsedata.ToString());
                        var Message = JObject.Parse(responsedata);
                        string Sessionmastername = Message["txnId"].ToString();
                        // Replaces the txnId saved by the request step with the one from this
                        // reply, so the next call in the flow uses the newer transaction.
                        HttpContext.Session.SetString("oldtxtidSessionmastername", Sessionmastername);

                        printingresult = Message["message"].ToString();
                        // A reply without "token" makes ToString throw on null. The empty catch
                        // then leaves "abdmxTOKENFORFERIYABDM" as it was and the flow goes on.
                        try
                        {
                            string Sessiontoken = Message["token"].ToString();
                            HttpContext.Session.SetString("abdmxTOKENFORFERIYABDM", Sessiontoken);


                        }
                        catch (Exception e)
                        {

                        }

                        // Flag value "1" marks a completed verify through this action;
                        // verifyaADHARCARDrequestOTPVarify1 writes "4" instead.
                        HttpContext.Session.SetString("checkstatusbothtop2ornot", "1");
                    }
                }
            }
            else
            {


                // Any `email` other than "Mobile OTP", including null, lands here and verifies
                // through the aadhaar-verify helper.
                if (aadhaarNo1 != null)
                {
                    Task<string> task = Task.Run(async () =>
                    {

                        var result = await SendHttpRequestAsyncverifyverifyaADHARCARDrequestOTPVarify1(aadhaarNo1, "encryptiondsedd");

                        return result;
                    });


                    task.Wait();
                    responsedata = task.Result;
                    if (responsedata.Contains("txnId"))
                    {
                        HttpContext.Session.SetString("finalrecordvaluetakeintextbox", responsedata.ToString());
                        var Message = JObject.Parse(responsedata);
                        string Sessionmastername = Message["txnId"].ToString();
                        HttpContext.Session.SetString("oldtxtidSessionmastername", Sessionmastername);
                        try
                        {
                            string Sessiontoken = Message["token"].ToString();
                            HttpContext.Session.SetString("abdmxTOKENFORFERIYABDM", Sessiontoken);


                        }
                        catch (Exception e)
                        {

                        }


                        // The message is read after the token attempt, so a missing token never
                        // stops the message from being returned.
                        printingresult = Message["message"].ToString();
                        HttpContext.Session.SetString("checkstatusbothtop2ornot", "1");

                    }
                }
            }

            // The verify helpers return "" on an HTTP failure. In that case both values are empty
            // and the client gets an empty body, while "Error: ..." texts pass through unchanged.
            if (printingresult.ToString() == "")
            {
                printingresult = responsedata.ToString();
            }
            // The returned text is also kept in the finalresultofabdmworkinkdkd field.
            finalresultofabdmworkinkdkd = printingresult.ToString();
            return Content(printingresult.ToString());
        }



        /// <summary>
        /// Posts the OTP for the mobile-verify login without fetching a token. It relies on
        /// Global.Sessionmastername having been set by an earlier request helper, and returns the
        /// body on success and "" on an HTTP failure.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifyverifyverifyadharcardrequestOTPVarify(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";

            try
            {
                // If no request helper has stored a token yet, nothing is sent and "" is returned.
                if (Global.Sessionmastername != "")
                {
                    String publicip = Global.publicipaddress;
                    string aadhaargivenno = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    // The caller's `name` (the OTP) goes through Valnelor, and the result becomes
                    // otpValue below.
                    string aadharcardrequ = Valnelor(aadhaargivenno, publicip);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string url = Global.Verifyloginotpworkglobal;

                    using (var client = new HttpClient())
                    {
                        // The otp block pairs the transformed OTP with the txnId saved by the
                        // request step. If the session has none, an empty txnId is sent.
                        string json = JsonConvert.SerializeObject(new
                        {
                            scope = new[] { "abha-login", "mobile-verify" },
                            authData = new
                            {
                                authMethods = new[] { "otp" },
                                otp = new
                                {
                                    txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""),
                                    otpValue = aadharcardrequ.ToString()
                                }
                            }
                        });

                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(url, content);

                        HttpResponseMessage respons = response;
                        if (respons.IsSuccessStatusCode)
                        {

                            string Reponerresult = await respons.Content.ReadAsStringAsync();
                            responcontddd = Reponerresult;


                        }
                        else
                        {
                            // Unlike the request helpers, a failure here does not return the
                            // reason phrase; responcontddd stays "" and that is what the caller
                            // receives.
                            dictResp.Add("Error Code:", respons.StatusCode.ToString());
                            dictResp.Add("Erro: ", respons.ReasonPhrase);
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
        /// Requests an enrolment OTP for the number in `name` with its hyphens removed, so
        /// "1234-5678-9012" is sent on as "123456789012". It returns the reply's message on
        /// success, a fixed invalid-number text for the failure words listed below, and otherwise
        /// the helper's raw text.
        /// </summary>
        [HttpPost]
        public IActionResult verifySendAADHARCARDREQUESTOTP1(string name, string email)
        {

            string aadhaarNo1 = name?.Replace("-","");
            string responsedata = "";
            string printingresult = "";
            string messageisneede="";
            // `name?.Replace` yields null for a null `name`; the call is then skipped and the
            // action returns "".
            if (aadhaarNo1 != null)
            {
                Task<string> task = Task.Run(async () =>
                {

                    var result = await SendHttpRequestAsyncverifySendAADHARCARDREQUESTOTP1(aadhaarNo1, "encryptiondsedd");

                    return result;
                });


                task.Wait();
                responsedata = task.Result;
                if (responsedata.Contains("txnId"))
                {

                    var Message = JObject.Parse(responsedata);
                    string Sessionmastername = Message["txnId"].ToString();
                    printingresult = "Done";
                    messageisneede = Message["message"].ToString();
                    // Saves the new txnId; the verify helpers later send it in their otp block.
                    HttpContext.Session.SetString("oldtxtidSessionmastername", Sessionmastername);


                    // The message is also kept in TempData["Messageotp"] for a later request to
                    // read.
                    TempData["Messageotp"] = messageisneede.ToString();

                }
            }



            // An empty message means no txnId reply arrived, so the helper's text is mapped for
            // display.
            if (messageisneede.ToString() == "")
            {
                // The helper returns the reason phrase on failure. A 400 with the standard phrase
                // "Bad Request" therefore maps to "Aadhaar Number is Not valid", and the
                // "BadRequest" and "Not" spellings are accepted too.
                if(responsedata.ToString()=="BadRequest" || responsedata.ToString()== "Bad Request" || responsedata.ToString() == "Not")
                {
                    messageisneede = "Aadhaar Number is Not valid";
                    printingresult = "Not";
                }
                else
                {
                    messageisneede = responsedata.ToString();
                }
               
            }
            return Content(messageisneede.ToString());
        }



        /// <summary>
        /// Fetches a token, then asks for an OTP under the abha-enrol scope, using the Aadhaar
        /// number as login hint and OTP system. On a non-success status it returns the reason
        /// phrase.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifySendAADHARCARDREQUESTOTP1(string aadhaarno, string encryptiondsedd)

        {
            string contddd = "";
            Task<string> publicipTask = Task.Run(async () =>
            {
                var publicip = await GetAccessAsync();
                return publicip;
            });

            publicipTask.Wait();
            string result = publicipTask.Result;
            // As in the other request helpers, a fetch result without "accessToken" leaves the
            // earlier shared token in use.
            if (result.Contains("accessToken"))
            {
                var Messagetwo = JObject.Parse(result);
                string Sessionmastername = Messagetwo["accessToken"].ToString();
                Global.Sessionmastername = Sessionmastername;
                Sessiontokevalues = Sessionmastername;

                string Expirytetin = Messagetwo["expiresIn"].ToString();
            }
            try
            {
                if (Global.Sessionmastername != "")
                {
                    String publicip = Global.publicipaddress;
                    string aadhaargivenno = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    string aadharcardrequ = Valnelor(aadhaargivenno, publicip);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string url = Global.requestotpapiworkglobal;

                    using (var client = new HttpClient())
                    {
                        // loginId is the Valnelor output for the hyphen-free number passed in by
                        // verifySendAADHARCARDREQUESTOTP1.
                        String json = JsonConvert.SerializeObject(new { scope = new List<string> { "abha-enrol" }, loginHint = "aadhaar", loginId = aadharcardrequ.ToString(), otpSystem = "aadhaar" });

                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(url, content);

                        HttpResponseMessage respons = response;
                        if (respons.IsSuccessStatusCode)
                        {

                            string Reponerresult = await respons.Content.ReadAsStringAsync();
                            contddd = Reponerresult;


                        }
                        else
                        {
                            dictResp.Add("Error Code:", respons.StatusCode.ToString());
                            contddd = respons.ReasonPhrase.ToString();
                            dictResp.Add("Erro: ", respons.ReasonPhrase);
                            // This reason phrase is the text the calling action compares against
                            // "Bad Request".
                            return respons.ReasonPhrase;
                        }


                    }

                }


            }
            catch (Exception ex)
            {

                return "Error: " + ex.Message;
            }
            return contddd;

        }

        /// <summary>
        /// Fetches a token, then requests an OTP for an ABHA number, with "aadhaar-verify" in its
        /// scope and "aadhaar" as the OTP system, at Global.Verifyloginrequestotpworkglobal. It
        /// returns the body on success, the reason phrase on an HTTP failure and "Error: " plus the
        /// message on an exception.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifySendAADHARCARDREQUESTOTP1abha(string aadhaarno, string encryptiondsedd)

        {
            string contddd = "";
            Task<string> publicipTask = Task.Run(async () =>
            {
                var publicip = await GetAccessAsync();
                return publicip;
            });

            publicipTask.Wait();
            string result = publicipTask.Result;
            if (result.Contains("accessToken"))
            {
                var Messagetwo = JObject.Parse(result);
                string Sessionmastername = Messagetwo["accessToken"].ToString();
                Global.Sessionmastername = Sessionmastername;
                Sessiontokevalues = Sessionmastername;

                string Expirytetin = Messagetwo["expiresIn"].ToString();
            }
            try
            {
                if (Global.Sessionmastername != "")
                {
                    String publicip = Global.publicipaddress;
                    string aadhaargivenno = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    string aadharcardrequ = Valnelor(aadhaargivenno, publicip);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string url = Global.Verifyloginrequestotpworkglobal;

                    using (var client = new HttpClient())
                    {
                        // Differs from the abha-number branch of
                        // SendHttpRequestAsyncverifySendabhaREQUESTOTP only in scope and OTP
                        // system.
                        String json = JsonConvert.SerializeObject(new { scope = new List<string> { "abha-login", "aadhaar-verify" }, loginHint = "abha-number", loginId = aadharcardrequ.ToString(), otpSystem = "aadhaar" });

                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(url, content);

                        HttpResponseMessage respons = response;
                        if (respons.IsSuccessStatusCode)
                        {

                            string Reponerresult = await respons.Content.ReadAsStringAsync();
                            contddd = Reponerresult;


                        }
                        else
                        {
                            dictResp.Add("Error Code:", respons.StatusCode.ToString());
                            contddd = respons.ReasonPhrase.ToString();
                            dictResp.Add("Erro: ", respons.ReasonPhrase);
                            return respons.ReasonPhrase;
                        }


                    }

                }


            }
            catch (Exception ex)
            {

                return "Error: " + ex.Message;
            }
            return contddd;

        }


        /// <summary>
        /// Verifies an OTP through Belderensecond and treats its text like the other verify
        /// replies. When the reply also contains "token", the action records that the login
        /// completed, whether the ABHA is new, the profile mobile and the token in session; it
        /// returns the reply's message or the raw text.
        /// </summary>
        [HttpPost]
        public IActionResult verifyaADHARCARDrequestOTPVarify1(string name, string email)
        {

            string aadhaarNo1 = name;
            string responsedata = "";
            string printingresult = "";
            if (aadhaarNo1 != null)
            {
                Task<string> task = Task.Run(async () =>
                {

                    var result = await Belderensecond(aadhaarNo1, "encryptiondsedd");

                    return result;
                });


                task.Wait();
                responsedata = task.Result;
                if (responsedata.Contains("txnId"))
                {
                    // A txnId reply is stored even when no token follows, so a later step can
                    // still read it.
                    HttpContext.Session.SetString("finalrecordvaluetakeintextbox", responsedata ?? "");
                    var Message = JObject.Parse(responsedata);
                    string Sessionmastername = Message["txnId"].ToString();
                    printingresult = Message["message"].ToString();
                    // A case-sensitive substring test, so a reply with only "refreshToken" and no
                    // lowercase "token" does not enter this block.
                    if (responsedata.Contains("token"))
                    {
                        HttpContext.Session.SetString("finalrecordvaluetakeintextbox", responsedata.ToString());
                        // Flag "4" separates a completed login through this action from the "1"
                        // written by verifyadharcardrequestOTPVarify.
                        HttpContext.Session.SetString("checkstatusbothtop2ornot", "4");
                        var Messageremionaldata = JObject.Parse(responsedata);
                        // The bool? cast gives null for a missing isNew, and null or false both
                        // store "Old"; only an explicit true stores "New".
                        HttpContext.Session.SetString("abhanumberpresentornot", (bool?)Messageremionaldata["isNew"] == true ? "New" : "Old");
                        // The null-conditional lookup yields null when ABHAProfile or mobile is
                        // absent, and the coalesce stores "" instead.
                        HttpContext.Session.SetString("abdmcheckmobilenumber", (string)Messageremionaldata["ABHAProfile"]?["mobile"] ?? "");
                        var Messagetwo = JObject.Parse(responsedata);
                        try
                        {
                            // A missing "token" throws here and the catch skips both token keys.
                            // When present, the same token goes to "abdmxTOKENFORFERIYABDM" and
                            // "XtokenSessionmastername".
                            string Sessiontoken = Messagetwo["token"].ToString();
                            HttpContext.Session.SetString("abdmxTOKENFORFERIYABDM", Sessiontoken);
                            string Sessiontokenss = Messagetwo["refreshToken"]?.ToString();
                            HttpContext.Session.SetString("XtokenSessionmastername", Sessiontoken ?? "");
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }
            }

            // An empty message falls back to the raw reply, so error texts reach the client
            // unchanged.
            if (printingresult.ToString() == "")
            {
                printingresult = responsedata.ToString();
            }
            return Content(printingresult.ToString());
        }



        /// <summary>
        /// Works like the mobile-verify helper but sends the aadhaar-verify scope. It also reuses
        /// the shared token from Global and returns "" on an HTTP failure.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifyverifyaADHARCARDrequestOTPVarify1(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";

            try
            {
                if (Global.Sessionmastername != "")
                {
                    String publicip = Global.publicipaddress;
                    string aadhaargivenno = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    string aadharcardrequ = Valnelor(aadhaargivenno, publicip);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string url = Global.Verifyloginotpworkglobal;

                    using (var client = new HttpClient())
                    {

                        string json = JsonConvert.SerializeObject(new
                        {
                            scope = new[] { "abha-login", "aadhaar-verify" },
                            authData = new
                            {
                                authMethods = new[] { "otp" },
                                otp = new
                                {
                                    txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""),
                                    otpValue = aadharcardrequ.ToString()
                                }
                            }
                        });

                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(url, content);


                        HttpResponseMessage respons = response;
                        if (respons.IsSuccessStatusCode)
                        {

                            string Reponerresult = await respons.Content.ReadAsStringAsync();
                            responcontddd = Reponerresult;


                        }
                        else
                        {
                            // Failure details stay local, so the caller receives "" and falls back
                            // to an empty body.
                            dictResp.Add("Error Code:", respons.StatusCode.ToString());
                            dictResp.Add("Erro: ", respons.ReasonPhrase);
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
        /// Searches for ABHA records by the value in `name` and keeps the full reply in session for
        /// GetPatientInfoshowmobilenumberwork. It returns "Done" on a txnId reply, and otherwise
        /// the helper's text.
        /// </summary>
        [HttpPost]
        public IActionResult sendabhamobilnosendotpforvarificationshowmobile(string name, string email)
        {
            // The stored search reply is cleared first, so a failed search leaves no earlier
            // results for the listing method to show.
            HttpContext.Session.SetString("globalmobilesearchdetailsd", "");
            string aadhaarNo1 = name;
            string responsedata = "";
            string printingresult = "";
            if (aadhaarNo1 != null)
            {
                Task<string> task = Task.Run(async () =>
                {

                    var result = await SendHttpRequestAsyncsendabhamobilnosendotpforvarificationshowmobile(aadhaarNo1, "encryptiondsedd");

                    return result;
                });


                task.Wait();
                responsedata = task.Result;
                if (responsedata.Contains("txnId"))
                {
                    // Stores the whole reply text; only the listing method parses it.
                    HttpContext.Session.SetString("globalmobilesearchdetailsd", responsedata.ToString());
                    printingresult = "Done";
                }
            }



            if (printingresult.ToString() == "")
            {
                // On failure the helper returns the status code name, for example "BadRequest",
                // and that text is what the client receives.
                printingresult = responsedata.ToString();
            }
            return Content(printingresult.ToString());
        }




        /// <summary>
        /// Builds a list from the search reply kept in session by
        /// sendabhamobilnosendotpforvarificationshowmobile and returns it as JSON; patientId plays
        /// no part. Any exception during parsing is swallowed, and the returned value is whatever
        /// Fillchiefcomplaintdetailsd held at that point.
        /// </summary>
        public JsonResult GetPatientInfoshowmobilenumberwork(int patientId)
        {
            string responsedata = (HttpContext.Session.GetString("globalmobilesearchdetailsd") ?? "");
            string abhanumber = "";
            string Fullname = "";
            string Gendre = "";
            string gendwerrrr = "";
            string DistrictName = "";


            Priscription patienttt = new Priscription();
            try
            {
                // Without a stored reply containing "txnId", nothing is parsed and the initial
                // value of Fillchiefcomplaintdetailsd is serialized.
                if (responsedata.Contains("txnId"))
                {

                    // Expects a top-level JSON array of finadmobileno entries. A single JSON
                    // object fails to deserialize and ends in the empty catch.
                    var Messagetwoww = JsonConvert.DeserializeObject<List<finadmobileno>>(responsedata);

                    foreach (var item in Messagetwoww)
                    {
                        // A new list is made for each outer item, and each inner ABHA entry
                        // becomes one Priscription row.
                        List<Priscription> families = new List<Priscription>();
                        string coutndata = item.txnId;
                        foreach (var pets in item.ABHA)
                        {
                            Priscription detials = new Priscription();
                            // A null index, ABHANumber, name or gender makes ToString throw. The
                            // catch then ends the whole mapping, keeping only the lists assigned
                            // before that.
                            DistrictName = pets.index.ToString();
                            detials.districtNamekddk = DistrictName.ToString();
                            detials.abhaNumberkddk1 = pets.ABHANumber.ToString();
                             Fullname = pets.name.ToString();
                              abhanumber = pets.ABHANumber.ToString();
                            detials.fullNamekddk = Fullname.ToString();
                            Gendre = pets.gender.ToString();
                            string gendwerr = "";
                            // Only the exact value "M" maps to "Male"; every other value,
                            // including an empty one, maps to "Female".
                            if (Gendre.ToString() == "M")
                            {
                                gendwerr = "Male";

                            }
                            else
                            {
                                gendwerr = "Female";
                            }
                            gendwerrrr = gendwerr.ToString();
                            detials.genderfinald = gendwerrrr.ToString();
                            // Each row's pinCodekddk holds the outer item's txnId, not a postal
                            // value.
                            detials.pinCodekddk = coutndata.ToString();

                            families.Add(detials);

                        }
                        // The assignment sits inside the outer loop, so with two outer items the
                        // second item's list replaces the first.
                        patienttt.Fillchiefcomplaintdetailsd = families;
                    }

                }
            }
            catch
            {

            }
            return Json(patienttt.Fillchiefcomplaintdetailsd);
        }



        /// <summary>
        /// Fetches a token and posts a search to Global.searchmobilenumberfindabhanumber, using the
        /// Valnelor output as loginId. This request sends no X-CM-ID header. It returns the body on
        /// success and the status code name on an HTTP failure.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncsendabhamobilnosendotpforvarificationshowmobile(string aadhaarno, string encryptiondsedd)
        {
            string contddd = "";
            Task<string> publicipTask = Task.Run(async () =>
            {
                var publicip = await GetAccessAsync();
                return publicip;
            });

            publicipTask.Wait();
            string result = publicipTask.Result;
            if (result.Contains("accessToken"))
            {
                var Messagetwo = JObject.Parse(result);
                string Sessionmastername = Messagetwo["accessToken"].ToString();
                Global.Sessionmastername = Sessionmastername;
                Sessiontokevalues = Sessionmastername;

                string Expirytetin = Messagetwo["expiresIn"].ToString();
            }
            try
            {
                if (Global.Sessionmastername != "")
                {
                    String publicip = Global.publicipaddress;
                    string aadhaargivenno = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    string aadharcardrequ = Valnelor(aadhaargivenno, publicip);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string url = Global.searchmobilenumberfindabhanumber;

                    using (var client = new HttpClient())
                    {
                        // The list goes under the "boundary" key with a single "search-abha"
                        // entry.
                        String json = JsonConvert.SerializeObject(new { boundary = new[] { "search-abha" }, loginId = aadharcardrequ.ToString() });

                        client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(url, content);

                        HttpResponseMessage respons = response;
                        // The body is read before the status check, and a non-success status then
                        // overwrites it with the status name.
                        string Reponerresult = await respons.Content.ReadAsStringAsync();
                        contddd = Reponerresult;
                        if (respons.IsSuccessStatusCode)
                        {

                            string Reponeresult = await respons.Content.ReadAsStringAsync();
                            contddd = Reponeresult;


                        }
                        else
                        {
                            dictResp.Add("Error Code:", respons.StatusCode.ToString());
                            // The status code's enum name is returned, so a 404 becomes
                            // "NotFound"; that text contains no "txnId", so the caller returns it
                            // as-is.
                            contddd = respons.StatusCode.ToString();
                            dictResp.Add("Erro: ", respons.ReasonPhrase);
                        }


                    }

                }


            }
            catch (Exception ex)
            {

                return "Error: " + ex.Message;
            }
            return contddd;

        }




        /// <summary>
        /// Requests an OTP for the search result identified by `name` and passes `email` through as
        /// the txnId of the earlier search. On a txnId reply it saves the new txnId for the verify
        /// step and returns the reply's message.
        /// </summary>
        [HttpPost]
        public IActionResult sendabhamobilnosendotpforvarificationsearch(string name, string email)
        {

            string aadhaarNo1 = name;
            string responsedata = "";
            string printingresult = "";
            if (aadhaarNo1 != null)
            {
                Task<string> task = Task.Run(async () =>
                {

                    // `email` reaches the helper as encryptiondsedd and is sent as txnId. A null
                    // value makes ToString throw inside the helper's try, which returns "Error:
                    // ...".
                    var result = await SendHttpRequestAsyncsendabhamobilnosendotpforvarificationsearch(aadhaarNo1, email);

                    return result;
                });


                task.Wait();
                responsedata = task.Result;
                if (responsedata.Contains("txnId"))
                {

                    var Message = JObject.Parse(responsedata);
                    string Sessionmastername = Message["txnId"].ToString();
                    // The txnId from this reply replaces the search's txnId in session, so the
                    // following verify call sends the OTP transaction.
                    HttpContext.Session.SetString("oldtxtidSessionmastername", Sessionmastername);
                    printingresult = Message["message"].ToString();

                }
            }



            if (printingresult.ToString() == "")
            {
                printingresult = responsedata.ToString();
            }
            return Content(printingresult.ToString());
        }



        /// <summary>
        /// Fetches a token and requests an OTP using "index" as the login hint, with scopes
        /// abha-login, search-abha and mobile-verify. The search transaction's txnId goes in
        /// encryptiondsedd. It returns the body on success and the status code name on an HTTP
        /// failure.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncsendabhamobilnosendotpforvarificationsearch(string aadhaarno, string encryptiondsedd)
        {
            string contddd = "";
            Task<string> publicipTask = Task.Run(async () =>
            {
                var publicip = await GetAccessAsync();
                return publicip;
            });

            publicipTask.Wait();
            string result = publicipTask.Result;
            if (result.Contains("accessToken"))
            {
                var Messagetwo = JObject.Parse(result);
                string Sessionmastername = Messagetwo["accessToken"].ToString();
                Global.Sessionmastername = Sessionmastername;
                Sessiontokevalues = Sessionmastername;

                string Expirytetin = Messagetwo["expiresIn"].ToString();
            }
            try
            {
                if (Global.Sessionmastername != "")
                {
                    String publicip = Global.publicipaddress;
                    string aadhaargivenno = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    string aadharcardrequ = Valnelor(aadhaargivenno, publicip);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string url = Global.Verifyloginrequestotpworkglobal;

                    using (var client = new HttpClient())
                    {
                        // loginId is the Valnelor output for the caller's `name`, and txnId links
                        // this request to the earlier search.
                        String json = JsonConvert.SerializeObject(new { scope = new List<string> { "abha-login", "search-abha", "mobile-verify" }, loginHint = "index", loginId = aadharcardrequ.ToString(), otpSystem = "abdm", txnId = encryptiondsedd.ToString() });

                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(json, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(url, content);

                        HttpResponseMessage respons = response;
                        if (respons.IsSuccessStatusCode)
                        {

                            string Reponerresult = await respons.Content.ReadAsStringAsync();
                            contddd = Reponerresult;


                        }
                        else
                        {
                            dictResp.Add("Error Code:", respons.StatusCode.ToString());
                            // As in the search helper, a failure returns the enum name, for
                            // example "BadRequest", which the calling action returns unchanged.
                            contddd = respons.StatusCode.ToString();
                            dictResp.Add("Erro: ", respons.ReasonPhrase);
                        }


                    }

                }


            }
            catch (Exception ex)
            {

                return "Error: " + ex.Message;
            }
            return contddd;

        }

    }



}
