/*
 * Drives a step-by-step OTP exchange with a remote identity service for reception staff:
 * requesting and verifying OTPs, enrolling, and verifying a profile mobile number. Each public
 * action takes its input from the `name` argument or a `Priscription` form field. It runs a
 * private async helper on the thread pool and blocks until the helper returns the response text.
 * If that text contains "txnId", the action parses it as JSON and shows its "message"; otherwise
 * it passes the raw text on. Steps share state through the session keys
 * "oldtxtidSessionmastername" (transaction id) and "XtokenSessionmastername" (enrolment token),
 * plus `Global.Sessionmastername` (access token). Because of that shared state, an OTP request
 * must run before the call that verifies it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class ReceptionController : Controller
    {

        #region
        /// <summary>
        /// Posts an OTP check with scopes "abha-login" and "mobile-verify" to
        /// `Global.Verifyloginotpworkglobal`. It returns the response body on a success status. It
        /// returns "" on a non-success status or when no access token is stored. On an exception it
        /// returns "Error: " followed by the exception message.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncsendabhamobilnoreceiveotpforvarification(string aadhaarno, string encryptiondsedd)
        {

            // Stays "" unless a successful response body replaces it, so callers cannot tell a
            // rejected request from a skipped one.
            string responcontddd = "";
            try
            {
                // With no access token in `Global.Sessionmastername`, no request is sent and the
                // method returns "".
                if (Global.Sessionmastername != "")
                {

                    // This fixed string is passed with the caller's input to `Valnelor`; the
                    // result, not the raw input, is what goes into the request body.
                    string userData = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9Nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1AayfZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7irDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkNergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXuiwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3o/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAlsIzQpnSVDUVEzv17grVAw078CAwEAAQ==";
                    string aadharkey = aadhaarno.ToString();
                    // `Sessiontokevalues` is a member of the controller and is overwritten by
                    // several helpers; this call ends up sending whatever
                    // `Global.Sessionmastername` holds right now.
                    Sessiontokevalues = Global.Sessionmastername;

                    // `uid` is sent as `otpValue` below.
                    string uid = Valnelor(aadharkey, userData);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();


                    // The endpoint comes from configuration held on `Global`, so the same body
                    // shape goes to whichever URL is stored there.
                    string apiEndpoint = Global.Verifyloginotpworkglobal;


                    // A new `HttpClient` is created for this single request and disposed when the
                    // using block ends.
                    using (HttpClient client = new HttpClient())
                    {



                        // The transaction id comes from the session value saved by an earlier OTP
                        // request step; if none was saved, an empty `txnId` is sent.
                        var JsonSTR = JsonConvert.SerializeObject(
                                new
                                {

                                    scope = new string[]
                                                {
                                                    "abha-login",
                                                    "mobile-verify"
                                                },
                                    authData = new
                                    {

                                        authMethods = new string[]
                                                {
                                                 "otp"
                                                },
                                        otp = new
                                        {
                                            txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""),
                                            otpValue = uid.ToString()
                                        }
                                    }
                                });



                        // `X-CM-ID` comes from `Global.xsmdidhipmasteid`; it must be set before
                        // the request, because default headers are only read when the request is
                        // sent.
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        // Every call gets a fresh GUID, so no two requests share a REQUEST-ID.
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        // UTC time in ISO form with milliseconds; `T` and `Z` are copied literally
                        // by the format string.
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        // Sends the access token copied from `Global.Sessionmastername` above as a
                        // bearer token.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);


                        // The serialized anonymous object is posted as UTF-8 JSON.
                        var content = new StringContent(JsonSTR, System.Text.Encoding.UTF8, "application/json");


                        // Allow TLS 1.0 through 1.2
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                        // The request runs asynchronously; any network failure or timeout lands in
                        // the catch below.
                        HttpResponseMessage response = await client.PostAsync(apiEndpoint, content);


                        // Only 2xx statuses read the body; other statuses leave `responcontddd`
                        // empty.
                        if (response.IsSuccessStatusCode)
                        {

                            responcontddd = await response.Content.ReadAsStringAsync();



                        }
                        else
                        {
                            // The status and reason are kept only in this local dictionary and are
                            // not returned.
                            dictResp.Add("Error Code:", response.StatusCode.ToString());
                            dictResp.Add("Erro: ", response.ReasonPhrase);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Prefixing "Error: " lets callers see the failure as text; because the text has
                // no "txnId", the action shows it as is.
                return "Error: " + ex.Message;
            }
            return responcontddd;

        }

        /// <summary>
        /// POST action whose `name` argument carries the value to verify; `email` is not read. The
        /// value goes through `SendHttpRequestAsyncalternetverifyopd`, and the action returns
        /// either the service's "message" or the raw helper output.
        /// </summary>
        [HttpPost]
        public IActionResult AlternetOTPverify(string name, string email)
        {

            // A null `name` skips the call, and the action returns empty content.
            string aadhaarNo1 = name;

            // Holds the helper's raw output so it can be both parsed and used as a fallback reply.
            string response_VFY_ABDMOTP_RESPONSE = "";
            // Filled only from the parsed "message"; if it stays empty, the raw output is returned
            // instead.
            string response = "";



            // Only a non-null input triggers the remote call.
            if (aadhaarNo1 != null)
            {
                // Runs the async helper on a thread-pool thread; the request thread blocks on
                // `Wait` until it finishes.
                var task = Task.Run(async () =>
                {
                    string result = await SendHttpRequestAsyncalternetverifyopd(aadhaarNo1, "encryptiondsedd");
                    return result;
                });
                // `Wait` makes the action behave synchronously, so the result is read straight
                // from `task.Result`.
                task.Wait();
                // The helper returns "", a response body, or an "Error: …" string; it never
                // returns null.
                response_VFY_ABDMOTP_RESPONSE = task.Result;

                // A plain substring test decides whether the text is treated as JSON with a
                // transaction id.
                if (response_VFY_ABDMOTP_RESPONSE.Contains("txnId"))
                {

                    // Parsed only after the substring test, so error strings without "txnId" never
                    // reach the JSON parser.
                    JObject jsonResponse = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                    // Extracting values
                    string txnId = jsonResponse["txnId"].ToString();


                    // The service's "message" field becomes the reply shown to the caller.
                    response = jsonResponse["message"].ToString();

                }




            }

            // Example: the helper returns "Error: timeout", which has no "txnId", so `response`
            // stays "" and "Error: timeout" is returned.
            if (response.ToString() == "")
            {
                response = response_VFY_ABDMOTP_RESPONSE.ToString();
            }
            // Returned as plain text content for the calling page script.
            return Content(response.ToString());

        }

        /// <summary>
        /// Same shape as the mobile OTP check, with four differences. The scope is "abha-profile".
        /// The fixed input comes from `Global.publicipaddress`. The endpoint is
        /// `Global.profileaccountverifyapiworkglobal`. An `X-Token` header replaces `X-CM-ID`.
        /// Results follow the same rules: body on success, "" otherwise, "Error: …" on an
        /// exception.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncalternetverifyopd(string aadhaarno, string encryptiondsedd)
        {

            string responcontddd = "";
            try
            {
                // Returns "" without calling out when no access token is stored.
                if (Global.Sessionmastername != "")
                {

                    // Unlike the other helpers, the second argument to `Valnelor` here is read
                    // from `Global`.
                    string userData = Global.publicipaddress;
                    string aadharkey = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;

                    // `uid` becomes `otpValue` in the body.
                    string uid = Valnelor(aadharkey, userData);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();


                    // Profile verification goes to a separate configured endpoint.
                    string apiEndpoint = Global.profileaccountverifyapiworkglobal;


                    using (HttpClient client = new HttpClient())
                    {



                        // The `txnId` again comes from the session transaction id left by the
                        // latest step that stored one.
                        var JsonSTR = JsonConvert.SerializeObject(
                                new
                                {

                                    scope = new string[]
                                                {
                                                    "abha-profile",
                                                    "mobile-verify"
                                                },
                                    authData = new
                                    {

                                        authMethods = new string[]
                                                {
                                                 "otp"
                                                },
                                        otp = new
                                        {
                                            txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? "").ToString(),
                                            otpValue = uid.ToString()
                                        }
                                    }
                                });



                        // The token comes from the session value set by `SaveRecordOTP2` after
                        // enrolment; if it is missing, the header is just "Bearer " with nothing
                        // after it.
                        client.DefaultRequestHeaders.Add("X-Token", "Bearer " + HttpContext.Session.GetString("XtokenSessionmastername"));
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        // The access token is still sent as the standard Authorization header
                        // alongside `X-Token`.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);


                        var content = new StringContent(JsonSTR, System.Text.Encoding.UTF8, "application/json");


                        // Allow TLS 1.0 through 1.2
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                        HttpResponseMessage response = await client.PostAsync(apiEndpoint, content);


                        // Non-success statuses fall through and return "".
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
                // Same error-string convention as the other helpers.
                return "Error: " + ex.Message;
            }
            return responcontddd;

        }
        #endregion
        #region Verify ABHA


        /// <summary>
        /// First step of the verification flow: fetches an access token, requests an OTP for the
        /// given number, and stores the returned transaction id in the session for
        /// `VerifyAbDMProcessOTP`.
        /// </summary>
        public IActionResult VerifyAbDMProcess(string name, string email)
        {

            // `name` carries the number to send; `email` is not used.
            string aadhaarNo1 = name;

            string response_VFY_ABDMOTP_RESPONSE = "";
            string response = "";



            // A null input skips both the token fetch and the OTP request.
            if (aadhaarNo1 != null)
            {
                // Blocks on the async helper, as the other actions do.
                var task = Task.Run(async () =>
                {
                    string result = await ABDMVerificationprocess(aadhaarNo1, "encryptiondsedd");
                    return result;
                });
                task.Wait();
                response_VFY_ABDMOTP_RESPONSE = task.Result;

                // Only a response with "txnId" updates the session, so a failed request leaves the
                // previous transaction id in place.
                if (response_VFY_ABDMOTP_RESPONSE.Contains("txnId"))
                {

                    JObject jsonResponse = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                    // Extracting values
                    string txnId = jsonResponse["txnId"].ToString();


                    // The service's message is what the page displays.
                    response = jsonResponse["message"].ToString();
                    // Later steps read this key to build their `txnId` field, so this must run
                    // before the OTP verification call.
                    HttpContext.Session.SetString("oldtxtidSessionmastername", txnId.ToString());

                }




            }

            // Falls back to the raw helper output, such as an error body or exception text.
            if (response.ToString() == "")
            {
                response = response_VFY_ABDMOTP_RESPONSE.ToString();
            }
            return Content(response.ToString());

        }
        /// <summary>
        /// Refreshes the access token through `GetAccessAsync`, then posts an OTP request to
        /// `Global.Verifyloginrequestotpworkglobal` with login hint "abha-number" and OTP system
        /// "aadhaar". The response body is returned for both success and error statuses.
        /// </summary>
        private async Task<string> ABDMVerificationprocess(string aadhaarno, string encryptiondsedd)
        {

            // Unlike the earlier helpers, this holds the body even for error statuses.
            string responcontddd = "";






            // The token fetch runs on the thread pool and is waited on synchronously before the
            // OTP request starts.
            var task = Task.Run(async () =>
            {
                string result = await GetAccessAsync();
                return result;
            });
            task.Wait();
            // Expected to be JSON containing "accessToken" when the fetch succeeds.
            string response_VFY_ABDMOTP_RESPONSE2 = task.Result;

            // Without "accessToken" in the reply, the token is not refreshed and the previously
            // stored value is used below.
            if (response_VFY_ABDMOTP_RESPONSE2.Contains("accessToken"))
            {

                JObject jsonResponse = JObject.Parse(response_VFY_ABDMOTP_RESPONSE2);

                // Extracting values
                string accessToken = jsonResponse["accessToken"].ToString();
                // Stored on `Global` so the other helpers, which read `Global.Sessionmastername`,
                // pick up the new token.
                Global.Sessionmastername = accessToken;
                // Also copied to the controller member used for the Authorization header.
                Sessiontokevalues = accessToken;

                string response2 = jsonResponse["expiresIn"].ToString();

            }

            try
            {

                string userData = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9Nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1AayfZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7irDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkNergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXuiwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3o/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAlsIzQpnSVDUVEzv17grVAw078CAwEAAQ==";
                string aadharkey = aadhaarno.ToString();
                // Reads back the token just stored, or the older one if the refresh was skipped.
                Sessiontokevalues = Global.Sessionmastername;

                // `uid` is sent as `loginId`.
                string uid = Valnelor(aadharkey, userData);



                // Headers are set on this client's defaults, so they apply to the single post made
                // with it.
                HttpClient client = new HttpClient();


                // Set up the HttpClient and add necessary headers
                client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);



                // Define the JSON payload as a string
                string jsonPayload = $@"
        {{
            ""scope"": [
                ""abha-login"",
                ""aadhaar-verify""
            ],
            ""loginHint"": ""abha-number"",
            ""loginId"": ""{uid}"",
            ""otpSystem"": ""aadhaar""
        }}";

                // Posted as UTF-8 JSON like the serialized bodies elsewhere.
                var content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");



                // The inner try turns failures of the post itself into plain message text, without
                // the "Error: " prefix.
                try
                {

                    // Sends the OTP request; the service's reply is expected to carry the "txnId"
                    // that the calling action stores.
                    HttpResponseMessage response1 = await client.PostAsync(Global.Verifyloginrequestotpworkglobal, content);

                    // Both branches return the body, so the caller can show the service's own
                    // error JSON.
                    if (response1.IsSuccessStatusCode)
                    {

                        responcontddd = await response1.Content.ReadAsStringAsync();



                        var jsonResponse = await response1.Content.ReadAsStringAsync();
                        // The content is buffered, so each read returns the same text and
                        // `responcontddd` ends up holding the body.
                        responcontddd = await response1.Content.ReadAsStringAsync();

                    }
                    else
                    {
                        // Error bodies are returned as well; if one contains "txnId", the caller
                        // treats it like a success.
                        responcontddd = await response1.Content.ReadAsStringAsync();
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is kept, for example the text of a timeout.
                    responcontddd = ex.Message;
                }
            }
            catch { }
            return responcontddd;

        }


        /// <summary>
        /// Second step of the verification flow. It posts the OTP value with the session
        /// transaction id to `Global.Verifyloginotpworkglobal` under scopes "abha-login" and
        /// "aadhaar-verify". It uses the token already in `Global.Sessionmastername` without
        /// refreshing it.
        /// </summary>
        private async Task<string> ABDMVerificationprocessOTP(string aadhaarno, string encryptiondsedd)
        {

            string responcontddd = "";

            try
            {

                // Same fixed string as in the request step, combined with the OTP typed by the
                // user.
                string userData = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9Nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1AayfZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7irDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkNergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXuiwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3o/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAlsIzQpnSVDUVEzv17grVAw078CAwEAAQ==";
                string aadharkey = aadhaarno.ToString();
                // Relies on the token stored by `ABDMVerificationprocess` in the previous step.
                Sessiontokevalues = Global.Sessionmastername;

                // `uid` becomes `otpValue` in the body below.
                string uid = Valnelor(aadharkey, userData);



                HttpClient client = new HttpClient();


                // Set up the HttpClient and add necessary headers
                client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);



                // Define the JSON payload as a string
                string jsonPayload = $@"
        {{
            ""scope"": [
                ""abha-login"",
                ""aadhaar-verify""
            ],
            ""authData"": {{
                ""authMethods"": [
""otp""],
               ""otp"":{{
""txnId"": ""{(HttpContext.Session.GetString("oldtxtidSessionmastername") ?? "")}"",
            
         ""otpValue"": ""{uid}""
                    
        }} }} }}";

                var content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");



                try
                {

                    // Posts to the same configured endpoint as the mobile OTP check near the top
                    // of this file.
                    HttpResponseMessage response1 = await client.PostAsync(Global.Verifyloginotpworkglobal, content);

                    // As in the request step, the body is returned whether or not the status is a
                    // success.
                    if (response1.IsSuccessStatusCode)
                    {

                        responcontddd = await response1.Content.ReadAsStringAsync();



                        var jsonResponse = await response1.Content.ReadAsStringAsync();
                        responcontddd = await response1.Content.ReadAsStringAsync();

                    }
                    else
                    {
                        responcontddd = await response1.Content.ReadAsStringAsync();
                    }
                }
                catch (Exception ex)
                {
                    // Failures of the post are reported as bare exception text.
                    responcontddd = ex.Message;
                }
            }
            catch { }
            // The caller searches this text for "txnId" to decide how to handle it.
            return responcontddd;

        }

        /// <summary>
        /// Runs the OTP check and, when the reply holds "txnId", stores both the new transaction id
        /// and the full reply in the session.
        /// </summary>
        public IActionResult VerifyAbDMProcessOTP(string name, string email)
        {

            string aadhaarNo1 = name;

            string response_VFY_ABDMOTP_RESPONSE = "";
            string response = "";



            // A null input returns empty content without calling the service.
            if (aadhaarNo1 != null)
            {
                // Blocks until the verification helper finishes.
                var task = Task.Run(async () =>
                {
                    string result = await ABDMVerificationprocessOTP(aadhaarNo1, "encryptiondsedd");
                    return result;
                });
                task.Wait();
                response_VFY_ABDMOTP_RESPONSE = task.Result;

                // Session values are written only when the reply contains "txnId".
                if (response_VFY_ABDMOTP_RESPONSE.Contains("txnId"))
                {

                    JObject jsonResponse = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                    // Extracting values
                    string txnId = jsonResponse["txnId"].ToString();


                    // The message shown to the user comes from the reply.
                    response = jsonResponse["message"].ToString();
                    // Replaces the transaction id, so the next step sends the id issued by this
                    // verification.
                    HttpContext.Session.SetString("oldtxtidSessionmastername", txnId);
                    // Keeps the whole JSON reply under "finalrecordvaluetakeintextbox" for code
                    // that reads it back from the session.
                    HttpContext.Session.SetString("finalrecordvaluetakeintextbox", response_VFY_ABDMOTP_RESPONSE ?? "");

                }




            }

            if (response.ToString() == "")
            {
                response = response_VFY_ABDMOTP_RESPONSE.ToString();
            }
            // Returns either the message or the raw reply text.
            return Content(response.ToString());

        }


        #endregion

        #region

        /// <summary>
        /// Enrols using the OTP and the session transaction id. It posts to
        /// `Global.enrolbyaadhaarapiworkglobal` with consent code "abha-enrollment" version "1.4".
        /// It returns the body on success, the status code name on failure, "" when no access token
        /// is stored, and "Error: …" on an exception.
        /// </summary>
        private async Task<string> Belderen(string aadhaarno, string encryptiondsedd)
        {
            // Holds the value returned from inside the using block.
            string response = "";
            // The token is kept in a local variable here rather than in the controller member.
            string xsmdtoken = "";

            try
            {
                // Without a stored access token, the method skips to the final return "".
                if (Global.Sessionmastername != "")
                {

                    string userData = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9Nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1AayfZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7irDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkNergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXuiwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3o/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAlsIzQpnSVDUVEzv17grVAw078CAwEAAQ==";
                    string aadharkey = aadhaarno.ToString();
                    xsmdtoken = Global.Sessionmastername;

                    // `uid` is sent as the OTP value in the enrolment body.
                    string uid = Valnelor(aadharkey, userData);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();


                    // Enrolment goes to its own configured endpoint.
                    string apiEndpoint = Global.enrolbyaadhaarapiworkglobal;





                    using (HttpClient client = new HttpClient())
                    {


                        // The OTP block carries its own timestamp, the session transaction id, the
                        // OTP value and a fixed mobile value.
                        var dataObject = new
                        {
                            authData = new
                            {

                                authMethods = new[]
                                {
                                                           "otp",
                                                           },
                                otp = new
                                {
                                    timeStamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                                    txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? "").ToString(),
                                    otpValue = uid.ToString(),
                                    mobile = "9000000000"
                                }

                            },
                            consent = new
                            {
                                code = "abha-enrollment",
                                version = "1.4"
                            },



                        };


                        // Serialized by Json.NET, so property names appear exactly as written in
                        // the anonymous object.
                        var JsonSTR = JsonConvert.SerializeObject(dataObject);


                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

                        // Uses the token captured at the start of the method.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", xsmdtoken);



                        var content = new StringContent(JsonSTR, System.Text.Encoding.UTF8, "application/json");


                        // Allow TLS 1.0 through 1.2
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                        // The enrolment reply is expected to include "txnId", "message" and, when
                        // present, a "tokens" object.
                        HttpResponseMessage Mainresponse = await client.PostAsync(apiEndpoint, content);


                        // On success the body is returned at once.
                        if (Mainresponse.IsSuccessStatusCode)
                        {
                            string TestData = await Mainresponse.Content.ReadAsStringAsync();

                            response = TestData;

                            return response;
                        }
                        else
                        {
                            dictResp.Add("Error Code:", Mainresponse.StatusCode.ToString());

                            // The status enum name is returned; for example, a 400 reply becomes
                            // "BadRequest".
                            response = Mainresponse.StatusCode.ToString();

                            dictResp.Add("Erro: ", Mainresponse.ReasonPhrase);

                            // The reason phrase stays in the local dictionary; only the status
                            // name leaves the method.
                            return response;
                        }

                    }
                }

                // Reached only when no access token was stored.
                return "";
            }
            catch (Exception ex)
            {
                // Catches failures from building the body and from the post.
                return "Error: " + ex.Message;
            }
        }







        /// <summary>
        /// Runs enrolment through `Belderen`. When the reply has "txnId", it returns the reply's
        /// "message". When the reply also has "tokens", it saves `tokens.token` in the session for
        /// the `X-Token` header used by `SendHttpRequestAsyncalternetverifyopd`.
        /// </summary>
        [HttpPost]
        public IActionResult SaveRecordOTP2(string name, string email)
        {

            string aadhaarNo1 = name;

            string response_VFY_ABDMOTP_RESPONSE = "";
            string response = "";



            // A null input returns empty content.
            if (aadhaarNo1 != null)
            {
                // Blocks on the enrolment helper.
                var task = Task.Run(async () =>
                {
                    string result = await Belderen(aadhaarNo1, "encryptiondsedd");
                    return result;
                });
                task.Wait();
                response_VFY_ABDMOTP_RESPONSE = task.Result;

                // A status-name reply such as "BadRequest" has no "txnId", so it is returned as
                // is.
                if (response_VFY_ABDMOTP_RESPONSE.Contains("txnId"))
                {

                    JObject jsonResponse = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                    // Extracting values
                    string txnId = jsonResponse["txnId"].ToString();


                    // The message is the reply; the transaction id read above is not written to
                    // the session here.
                    response = jsonResponse["message"].ToString();
                    // The token is only looked for when the reply text mentions "tokens".
                    if (response_VFY_ABDMOTP_RESPONSE.Contains("tokens"))
                    {

                        JObject json = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                        JObject data = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                        // Null-conditional access yields null when "tokens" or "token" is absent,
                        // rather than throwing.
                        string token = data["tokens"]?["token"]?.ToString();
                        string refreshToken = data["tokens"]?["refreshToken"]?.ToString();
                        // A missing token is stored as "", which later produces an `X-Token`
                        // header of just "Bearer ".
                        HttpContext.Session.SetString("XtokenSessionmastername", token ?? "");


                    }

                }




            }

            if (response.ToString() == "")
            {
                response = response_VFY_ABDMOTP_RESPONSE.ToString();
            }
            // Returns the message, or the raw reply when nothing was parsed.
            return Content(response.ToString());

        }

        #endregion
        #region Aadhar OTP

        /// <summary>
        /// Sends the value through `SendHttpRequestAsyncverifyaadharopd` and returns the reply's
        /// "message" when it has "txnId", or the raw output otherwise; the session is not changed.
        /// </summary>
        [HttpPost]
        public IActionResult SaveRecordOTP(string name, string email)
        {

            string aadhaarNo1 = name;

            string response_VFY_ABDMOTP_RESPONSE = "";
            string response = "";



            // A null input leads to empty content.
            if (aadhaarNo1 != null)
            {
                var task = Task.Run(async () =>
                {
                    string result = await SendHttpRequestAsyncverifyaadharopd(aadhaarNo1, "encryptiondsedd");
                    return result;
                });
                task.Wait();
                response_VFY_ABDMOTP_RESPONSE = task.Result;

                if (response_VFY_ABDMOTP_RESPONSE.Contains("txnId"))
                {

                    JObject jsonResponse = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                    // Extracting values
                    string txnId = jsonResponse["txnId"].ToString();


                    // Only the message is used; the transaction id read here is discarded.
                    response = jsonResponse["message"].ToString();

                }




            }

            if (response.ToString() == "")
            {
                response = response_VFY_ABDMOTP_RESPONSE.ToString();
            }
            return Content(response.ToString());

        }



        /// <summary>
        /// Requests an OTP through `SendHttpRequestAsyncsendopd`. On a reply with "txnId", it saves
        /// the transaction id in the session and the message in TempData. It returns message text
        /// to the caller in every case.
        /// </summary>
        [HttpPost]
        public IActionResult SaveRecord(string name, string email)
        {

            string aadhaarNo1 = name;

            // This, not `response`, is what the action returns.
            string messaage = "";
            string response_VFY_ABDMOTP_RESPONSE = "";
            string response = "";



            if (aadhaarNo1 != null)
            {
                var task = Task.Run(async () =>
                {
                    string result = await SendHttpRequestAsyncsendopd(aadhaarNo1, "encryptiondsedd");
                    return result;
                });
                task.Wait();
                response_VFY_ABDMOTP_RESPONSE = task.Result;

                if (response_VFY_ABDMOTP_RESPONSE.Contains("txnId"))
                {

                    // Parsed only after confirming the text contains "txnId".
                    JObject jsonResponse = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                    // Extracting values
                    string txnId = jsonResponse["txnId"].ToString();

                    // `response` is set to "Done" here, but the returned text comes from
                    // `messaage`.
                    response = "Done";
                    messaage = jsonResponse["message"].ToString();
                    // Use the values as needed
                    HttpContext.Session.SetString("oldtxtidSessionmastername", txnId.ToString());

                    // TempData keeps the message for the next request that reads it.
                    TempData["Messageotp"] = messaage.ToString();

                }
                else
                {
                    // Example: a helper result of "BadRequest" or "Not" returns "Aadhaar Number is
                    // Not valid" instead of the raw text.
                    if (response_VFY_ABDMOTP_RESPONSE.ToString() == "BadRequest" || response_VFY_ABDMOTP_RESPONSE.ToString() == "Not")
                    {
                        messaage = "Aadhaar Number is Not valid";
                        response = "Not";
                    }
                    else
                    {
                        // Any other reply without "txnId", such as an "Error: …" string, is shown
                        // as is.
                        messaage = response_VFY_ABDMOTP_RESPONSE.ToString();
                    }

                }







            }

            // With a null input both strings are empty, so the action returns empty content.
            if (messaage.ToString() == "")
            {
                messaage = response_VFY_ABDMOTP_RESPONSE.ToString();
            }
            return Content(messaage.ToString());

        }



        /// <summary>
        /// Same OTP request as `SaveRecord`, but it returns the TempData message as JSON. When the
        /// reply lacks "txnId", TempData is not set here, so the JSON carries whatever "Messageotp"
        /// already holds, or null.
        /// </summary>
        [HttpPost]
        public IActionResult SendAadharOTP(string name, string email)
        {
            string aadhaarNo1 = name;


            if (aadhaarNo1 != null)
            {
                var task = Task.Run(async () =>
                {
                    string result = await SendHttpRequestAsyncsendopd(aadhaarNo1, "encryptiondsedd");
                    return result;
                });
                // Blocks until the helper's text is available.
                task.Wait();
                string response_VFY_ABDMOTP_RESPONSE = task.Result;

                if (response_VFY_ABDMOTP_RESPONSE.Contains("txnId"))
                {

                    JObject jsonResponse = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                    // Extracting values
                    string txnId = jsonResponse["txnId"].ToString();
                    string message = jsonResponse["message"].ToString();
                    // Use the values as needed
                    HttpContext.Session.SetString("oldtxtidSessionmastername", txnId.ToString());
                    TempData["Messageotp"] = message.ToString();
                }



            }
            // Reading TempData here marks the entry as read, so it does not carry over to a later
            // request.
            return Json(TempData["Messageotp"]);
        }



        /// <summary>
        /// GET counterpart that only renders the page.
        /// </summary>
        public IActionResult SendAadharOTP()
        {
            return View();
        }
        #endregion

        #region Alernet moble OTP
        public IActionResult VerifyAlternetMobilenoOTP()
        {
            return View();
        }
        /// <summary>
        /// POST form handler guarded by an anti-forgery token. It sends the form's
        /// `ABDMaltermobileOTP` value through `SendHttpRequestAsyncverifyAlternetmobileno`, puts
        /// the reply message in TempData when the reply has "txnId", and redirects to Index.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult VerifyAlternetMobilenoOTP(Priscription model)
        {

            string aadhaarNo1 = model.ABDMaltermobileOTP;



            // A null form value skips the call but still redirects.
            if (aadhaarNo1 != null)
            {
                var task = Task.Run(async () =>
                {
                    string result = await SendHttpRequestAsyncverifyAlternetmobileno(aadhaarNo1, "encryptiondsedd");
                    return result;
                });
                task.Wait();
                string response_VFY_ABDMOTP_RESPONSE = task.Result;

                // Without "txnId", no message is set and the page shows nothing new.
                if (response_VFY_ABDMOTP_RESPONSE.Contains("txnId"))
                {

                    JObject jsonResponse = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                    // Extracting values
                    string txnId = jsonResponse["txnId"].ToString();
                    string message = jsonResponse["message"].ToString();
                    // TempData carries the message across the redirect to Index.
                    TempData["Messageotp"] = message.ToString();
                }



            }
            // Redirects on every path that does not throw.
            return RedirectToAction("Index");
        }


        public IActionResult AlternetMobilenoOTP()
        {
            return View();
        }
        /// <summary>
        /// POST form handler that sends `ABDMaltermobileno` through
        /// `SendHttpRequestAsyncAlternetmobileno`. On a reply with "txnId" it keeps the message in
        /// TempData, then redirects to Index.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult AlternetMobilenoOTP(Priscription model)
        {

            string aadhaarNo1 = model.ABDMaltermobileno;



            // A null form value skips the call.
            if (aadhaarNo1 != null)
            {
                var task = Task.Run(async () =>
                {
                    string result = await SendHttpRequestAsyncAlternetmobileno(aadhaarNo1, "encryptiondsedd");
                    return result;
                });
                task.Wait();
                string response_VFY_ABDMOTP_RESPONSE = task.Result;

                if (response_VFY_ABDMOTP_RESPONSE.Contains("txnId"))
                {

                    JObject jsonResponse = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                    // Extracting values
                    string txnId = jsonResponse["txnId"].ToString();
                    string message = jsonResponse["message"].ToString();
                    // Only the message is kept; the transaction id is not saved to the session
                    // here.
                    TempData["Messageotp"] = message.ToString();
                }



            }
            return RedirectToAction("Index");
        }

        #endregion
        #region Aadhar Varify
        public IActionResult AadharOTPVarify()
        {
            return View();
        }
        /// <summary>
        /// POST form handler that sends `ABDMAadhaarOTP` through the same helper as
        /// `SaveRecordOTP`. It reports the reply message through TempData and redirects to Index.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult AadharOTPVarify(Priscription model)
        {

            string aadhaarNo1 = model.ABDMAadhaarOTP;



            // The null check and the call both read the same model field.
            if (aadhaarNo1 != null)
            {
                var task = Task.Run(async () =>
                {
                    string result = await SendHttpRequestAsyncverifyaadharopd(model.ABDMAadhaarOTP, "encryptiondsedd");
                    return result;
                });
                task.Wait();
                string response_VFY_ABDMOTP_RESPONSE = task.Result;

                if (response_VFY_ABDMOTP_RESPONSE.Contains("txnId"))
                {

                    JObject jsonResponse = JObject.Parse(response_VFY_ABDMOTP_RESPONSE);

                    // Extracting values
                    string txnId = jsonResponse["txnId"].ToString();
                    string message = jsonResponse["message"].ToString();
                    // The message survives the redirect through TempData; the session transaction
                    // id is not changed.
                    TempData["Messageotp"] = message.ToString();
                }



            }
            // Redirects whether or not the reply contained "txnId".
            return RedirectToAction("Index");
        }

        #endregion
    }
}
