/*
 * Runs a two-step OTP exchange with an external login service for the reception screens. Each send
 * action posts the value from the form field name and asks the service to send an OTP; the
 * matching verify action then posts the OTP together with the txnId from the send step. Each
 * action runs a private helper on a pool thread and blocks on it, reads txnId and message from the
 * JSON reply, keeps txnId in session under oldtxtidSessionmastername, and returns message as plain
 * text, or the raw helper string when no message was found. The send helpers first get a bearer
 * token from GetAccessAsync and store it in Global.Sessionmastername and Sessiontokevalues; the
 * verify helpers fetch no token and reuse the stored one, so a send call must come before its
 * verify. In the helpers here, the input is passed with an embedded key string through Valnelor
 * before it goes into the request body.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class ReceptionController : Controller
    {

        /// <summary>
        /// Requests an OTP with scope mobile-verify, loginHint "abha-number" and otpSystem "abdm".
        /// It refreshes the token first, then posts to Global.Verifyloginrequestotpworkglobal. It
        /// returns the response body on success, an "Error: ..." string when an exception occurs
        /// inside the try, and an empty string otherwise.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifySendabhaREQUESTOTP(string aadhaarno, string encryptiondsedd)
        {
            // Stays empty unless the POST succeeds, so an empty return means either the token
            // check skipped the call or the service answered with a non-success status.
            string responcontddd = "";
            // GetAccessAsync runs on a pool thread and is waited on synchronously, and its reply
            // is expected to be JSON with accessToken and expiresIn. This block sits outside the
            // try, so an exception from the token call or from parsing reaches the caller instead
            // of becoming an "Error: ..." string.
            var task = Task.Run(async () => {
                var temptocken = await GetAccessAsync();
                return temptocken;
            });
            task.Wait();
            var resultstoken = task.Result;
            // This is a substring test, not a parse. A reply without accessToken leaves the
            // earlier stored token in place, and the request below then uses whatever
            // Global.Sessionmastername already holds.
            if (resultstoken.Contains("accessToken"))
            {
                var resultup = JObject.Parse(resultstoken);
                string mastoken = resultup["accessToken"].ToString();
                // Storing the token on Global, not in HttpContext.Session, is what lets the verify
                // helpers, which fetch no token of their own, authorize their later call.
                Global.Sessionmastername = mastoken;
                Sessiontokevalues = mastoken;
                // expiresIn is read but not kept. If the key is missing, ToString on the null
                // token throws here, outside the try.
                string masexpire = resultup["expiresIn"].ToString();

            }

            try
            {
                // Only the exact empty string skips the request and leaves the result empty; a
                // null value passes this test.
                if (!(Global.Sessionmastername == string.Empty))
                {
                    // The key string goes to Valnelor along with the input. The same literal
                    // appears in every helper in this file, so a change has to be made in each of
                    // them.
                    string pulk = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9Nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1AayfZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7irDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkNergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXuiwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3o/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAlsIzQpnSVDUVEzv17grVAw078CAwEAAQ==";
                    var encryptedData = aadhaarno;
                    string aadhaarNo1 = encryptedData.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    // Valnelor's result, not the raw input, is sent as loginId. ToString is called
                    // on it when the body is built, so a null result throws, and the catch turns
                    // that into "Error: ...".
                    var encryptedData12 = Valnelor(aadhaarNo1, pulk);
                    
                    Dictionary<string, string> dictResp = new Dictionary<string, string>();


                    // The three send helpers share this endpoint; only scope, loginHint and
                    // otpSystem in the body tell them apart.
                    string apiUrl = Global.Verifyloginrequestotpworkglobal;
                    using (var client = new HttpClient())
                    {
                        // Create the request content
                        var content = JsonConvert.SerializeObject(new
                        {
                            scope = new[] { "abha-login", "mobile-verify" },
                            loginHint = "abha-number",
                            loginId = encryptedData12.ToString(),
                            otpSystem = "abdm"
                        });
                        // A new HttpClient is made for each call, so these default headers belong
                        // to this one request. X-CM-ID comes from Global.xsmdidhipmasteid.
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        // A fresh GUID is made on every call, so two calls never share a
                        // REQUEST-ID.
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        // UTC time with three fractional digits and a trailing Z. DateTime.UtcNow
                        // is used so that the Z suffix matches the clock value.
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        // Sessiontokevalues was just copied from Global.Sessionmastername, so the
                        // bearer value is the token stored above, or an older one if the refresh
                        // returned no accessToken.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var stringContent = new StringContent(content, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(apiUrl, stringContent);
                        // Send the POST request


                        if (response.IsSuccessStatusCode)
                        {
                            // On success the body is returned unparsed; the calling action looks
                            // for txnId and message in it.
                            var responseContent = await response.Content.ReadAsStringAsync();
                            responcontddd = responseContent;

                        }
                        else
                        {
                            // Status and reason go into dictResp, which is not returned, so the
                            // caller gets an empty string for a non-success status.
                            dictResp.Add("Error Code:", response.StatusCode.ToString());
                            dictResp.Add("Erro: ", response.ReasonPhrase);
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                // Network, serialization and Valnelor failures inside the try come back as text
                // starting with "Error: ". The action returns that text as is, unless the message
                // happens to contain txnId.
                return $"Error: {ex.Message}";
            }


            return   responcontddd ;

        }
        /// <summary>
        /// Second step of the mobile-verify flow. The form field name carries the OTP, which the
        /// helper posts with the txnId saved by an earlier send action in this session.
        /// </summary>
        [HttpPost]
        public IActionResult verifyadharcardrequestOTPVarify(string name, string email)
        {
            string aadhaarNo1 = name;
     

            string finalsenotpresponceisabha="";
            string finalsenotpresponmsg = "";

            // A missing name field skips the call, so empty content is returned. An empty string
            // is not null and still reaches the service.
            if (aadhaarNo1 != null)
            {
                // The helper runs on a pool thread while the request thread blocks until it
                // finishes. Its string is a response body, an "Error: ..." text or empty.
                var task = Task.Run(async () => {
                    var temptocken = await SendHttpRequestAsyncverifyverifyverifyadharcardrequestOTPVarify(aadhaarNo1, "encryptiondsedd");
                    return temptocken;
                });

                task.Wait();

                finalsenotpresponceisabha = task.Result;
                // Only text containing txnId is parsed, and it must then be valid JSON. If the
                // message property is missing, the ToString below throws out of the action.
                if (finalsenotpresponceisabha.Contains("txnId"))
                {

                    // The full verify reply is kept in session under
                    // finalrecordvaluetakeintextbox. The verify and receive actions store it; the
                    // two send actions do not.
                    HttpContext.Session.SetString("finalrecordvaluetakeintextbox", finalsenotpresponceisabha.ToString());

                    var xml = JObject.Parse(finalsenotpresponceisabha);

                    // The txnId from the verify reply replaces the one from the send step, so
                    // later calls in this session use the newest transaction id.
                    var oldtxtidss = xml["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", oldtxtidss);
                    finalsenotpresponmsg = xml["message"].ToString();

                }

            }
            // When no message was found, the raw helper string is returned instead. For example,
            // {"txnId":"t1","message":"ok"} returns ok, an empty message value returns the whole
            // JSON, an empty helper result returns empty content, and "Error: timeout" is returned
            // unchanged.
            if (finalsenotpresponmsg.ToString() == "")
            {
                finalsenotpresponmsg = finalsenotpresponceisabha.ToString();

            }
            // Content replies with status 200 and plain text in every case, so the client must
            // read the text to tell success from failure.
            return Content(finalsenotpresponmsg.ToString());
        }
        /// <summary>
        /// Posts the OTP for the mobile-verify scope to Global.Verifyloginotpworkglobal. It fetches
        /// no token, so it depends on a send helper having stored one in Global.Sessionmastername;
        /// while that value is empty it returns an empty string.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifyverifyverifyadharcardrequestOTPVarify(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";
            try
            {
                if (!(Global.Sessionmastername == string.Empty))
                {
                    string pulk = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9Nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1AayfZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7irDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkNergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXuiwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3o/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAlsIzQpnSVDUVEzv17grVAw078CAwEAAQ==";
                    var encryptedData = aadhaarno;
                    string aadhaarNo1 = encryptedData.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    // The OTP typed by the user goes through Valnelor with the same key used for
                    // the identifier in the send step, and the result is sent as otpValue.
                    var encryptedData12 = Valnelor(aadhaarNo1, pulk);
                    Dictionary<string, string> dictResp = new Dictionary<string, string>();


                    // The aadhaar-verify helper uses this same verify endpoint; the two bodies
                    // differ only in scope.
                    string apiUrl = Global.Verifyloginotpworkglobal;
                    // In the body built below, txnId is read from session key
                    // oldtxtidSessionmastername, which the last send or verify action in this
                    // session wrote. If neither has run, an empty string is sent.
                    using (var client = new HttpClient())
                    {
                        // Create the request content
                        var content = JsonConvert.SerializeObject(new
                        {
                            scope = new[] { "abha-login", "mobile-verify" },
                            authData = new
                            {
                                authMethods = new[] { "otp" },
                                otp = new
                                {
                                    txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""),
                                    otpValue = encryptedData12.ToString()
                                }
                            }

                        });
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var stringContent = new StringContent(content, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(apiUrl, stringContent);
                        // Send the POST request


                        if (response.IsSuccessStatusCode)
                        {
                            var responseContent = await response.Content.ReadAsStringAsync();
                            responcontddd = responseContent;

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
                return $"Error: {ex.Message}";
            }

            return responcontddd;


        }

        /// <summary>
        /// First step of the aadhaar-verify flow. It sends the identifier from name and stores the
        /// returned txnId in session, where the verify helpers read it.
        /// </summary>
        [HttpPost]
        public IActionResult verifySendAADHARCARDREQUESTOTP1(string name, string email)
        {
            string aadhaarNo1 = name;
  

            string finalsenotpresponceisabha = "";
            string finalsendmsg = "";

            if (aadhaarNo1 != null)
            {
                var task = Task.Run(async () => {
                    var temptocken = await SendHttpRequestAsyncverifySendAADHARCARDREQUESTOTP1(aadhaarNo1, "encryptiondsedd");
                    return temptocken;
                });

                task.Wait();

                finalsenotpresponceisabha = task.Result;
                // This is a substring check. A status name such as Unauthorized returned by the
                // helper contains no txnId, so it is not parsed and becomes the returned message.
                if (finalsenotpresponceisabha.Contains("txnId"))
                {
                    var xml = JObject.Parse(finalsenotpresponceisabha);

                    var oldtxtidss = xml["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", oldtxtidss);

                    finalsendmsg = xml["message"].ToString();

                }

            }
            if (finalsendmsg.ToString() == "")
            {
                finalsendmsg = finalsenotpresponceisabha.ToString();

            }
            return Content(finalsendmsg.ToString());
        }
        /// <summary>
        /// Requests an OTP with scope aadhaar-verify and otpSystem "aadhaar", still using loginHint
        /// "abha-number". Its token handling matches the other send helpers, but on a non-success
        /// status it returns the status code name instead of an empty string.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifySendAADHARCARDREQUESTOTP1(string aadhaarno, string encryptiondsedd)
        {

            string responcontddd = "";
            var task = Task.Run(async () => {
                var temptocken = await GetAccessAsync();
                return temptocken;
            });
            task.Wait();
            var resultstoken = task.Result;
            if (resultstoken.Contains("accessToken"))
            {
                var resultup = JObject.Parse(resultstoken);

                string mastoken = resultup["accessToken"].ToString();

                Global.Sessionmastername = mastoken;
                Sessiontokevalues = mastoken;

                string masexpire = resultup["expiresIn"].ToString();
            }

            try
            {
                if (!(Global.Sessionmastername == string.Empty))
                {
                    string pulk = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9Nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1AayfZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7irDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkNergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXuiwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3o/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAlsIzQpnSVDUVEzv17grVAw078CAwEAAQ==";
                    var encryptedData = aadhaarno;
                    string aadhaarNo1 = encryptedData.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    var encryptedData12 = Valnelor(aadhaarNo1, pulk);
                    Dictionary<string, string> dictResp = new Dictionary<string, string>();


                    // This is the same request endpoint the mobile-verify send helpers use; scope
                    // and otpSystem in the body select the aadhaar route.
                    string apiUrl = Global.Verifyloginrequestotpworkglobal;
                    using (var client = new HttpClient())
                    {
                        // Create the request content
                        var content = JsonConvert.SerializeObject(new
                        {
                            scope = new[] { "abha-login", "aadhaar-verify" },
                            loginHint = "abha-number",
                            loginId = encryptedData12.ToString(),
                            otpSystem = "aadhaar"
                        });
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var stringContent = new StringContent(content, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(apiUrl, stringContent);
                        // Send the POST request


                        if (response.IsSuccessStatusCode)
                        {
                            var responseContent = await response.Content.ReadAsStringAsync();
                            responcontddd = responseContent;

                        }
                        else
                        {
                            dictResp.Add("Error Code:", response.StatusCode.ToString());
                            // HttpStatusCode.ToString gives the enum member name, so a 401 reply
                            // yields "Unauthorized". A code with no named member yields its
                            // number, such as "499". The action returns this text to the client.
                            responcontddd = response.StatusCode.ToString();
                            dictResp.Add("Erro: ", response.ReasonPhrase);

                        }


                    }
                }
            }
            catch (Exception ex)
            {
                return $"Error: {ex.Message}";
            }


            return responcontddd;

        }
        /// <summary>
        /// Second step of the aadhaar-verify flow, with the OTP in name. Like the mobile verify
        /// action, it saves both the full reply and its txnId to session.
        /// </summary>
        [HttpPost]
        public IActionResult verifyaADHARCARDrequestOTPVarify1(string name, string email)
        {
            string aadhaarNo1 = name;


            string finalsenotpresponceisabha="";
            string finalsenotpresponmsg = "";
            if (aadhaarNo1 != null)
            {
                var task = Task.Run(async () => {
                    var temptocken = await SendHttpRequestAsyncverifyverifyaADHARCARDrequestOTPVarify1(aadhaarNo1, "encryptiondsedd");
                    return temptocken;
                });

                task.Wait();

                finalsenotpresponceisabha = task.Result;
                if (finalsenotpresponceisabha.Contains("txnId"))
                {

                    HttpContext.Session.SetString("finalrecordvaluetakeintextbox", finalsenotpresponceisabha.ToString());
                    var xml = JObject.Parse(finalsenotpresponceisabha);


                    var oldtxtidss = xml["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", oldtxtidss);

                    finalsenotpresponmsg = xml["message"].ToString();

                }

            }
            if (finalsenotpresponmsg.ToString() == "")
            {
                finalsenotpresponmsg = finalsenotpresponceisabha.ToString();

            }
            return Content(finalsenotpresponmsg.ToString());


        }
        /// <summary>
        /// Aadhaar-verify counterpart of the OTP post. It has the same endpoint, headers and body
        /// shape as the mobile verify helper, with scope aadhaar-verify, and it also relies on a
        /// token stored by an earlier send call.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifyverifyaADHARCARDrequestOTPVarify1(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";
            try
            {
                // If no send helper has stored a token yet and Global.Sessionmastername is empty,
                // no request is made and the result is empty.
                if (!(Global.Sessionmastername == string.Empty))
                {
                    string pulk = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9Nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1AayfZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7irDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkNergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXuiwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3o/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAlsIzQpnSVDUVEzv17grVAw078CAwEAAQ==";
                    var encryptedData = aadhaarno;
                    string aadhaarNo1 = encryptedData.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    var encryptedData12 = Valnelor(aadhaarNo1, pulk);
                    Dictionary<string, string> dictResp = new Dictionary<string, string>();


                    string apiUrl = Global.Verifyloginotpworkglobal;
                    using (var client = new HttpClient())
                    {
                        // Create the request content
                        var content = JsonConvert.SerializeObject(new
                        {
                            scope = new[] { "abha-login", "aadhaar-verify" },
                            authData = new
                            {
                                authMethods = new[] { "otp" },
                                otp = new
                                {
                                    txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""),
                                    otpValue = encryptedData12.ToString()
                                }
                            }

                        });
                        // txnId in the body comes from this session. Verifying in a different
                        // session from the send step therefore sends an empty txnId.
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var stringContent = new StringContent(content, Encoding.UTF8, "application/json");

                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(apiUrl, stringContent);
                        if (response.IsSuccessStatusCode)
                        {
                            var responseContent = await response.Content.ReadAsStringAsync();
                            responcontddd = responseContent;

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
                return $"Error: {ex.Message}";
            }

            return responcontddd;
        }
        /// <summary>
        /// Sends an OTP to a mobile number given in name, using loginHint "mobile" instead of an
        /// identifier. The txnId it saves in session is the one the verify helpers put in their
        /// body.
        /// </summary>
        [HttpPost]
        public IActionResult sendabhamobilnosendotpforvarification(string name, string email)
        {
            string aadhaarNo1 = name;


            string finalsenotpresponceisabha="";
            string finalmaxmsg = "";

            if (aadhaarNo1 != null)

            {
                var task = Task.Run(async () => {
                    var temptocken = await SendHttpRequestAsyncsendabhamobilnosendotpforvarification(aadhaarNo1, "encryptiondsedd");
                    return temptocken;
                });

                task.Wait();

                finalsenotpresponceisabha = task.Result;
                if (finalsenotpresponceisabha.Contains("txnId"))
                {
                    var xml = JObject.Parse(finalsenotpresponceisabha);


                    var oldtxtidss = xml["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", oldtxtidss);
                    finalmaxmsg = xml["message"].ToString();

                }




            }
            if (finalmaxmsg.ToString() == "")
            {
                finalmaxmsg = finalsenotpresponceisabha.ToString();

            }
            return Content(finalmaxmsg.ToString());


        }
        /// <summary>
        /// Mobile-number send helper. It does the same token fetch and uses the same headers as the
        /// other send helpers, with loginHint "mobile", scope mobile-verify and otpSystem "abdm". A
        /// non-success status yields an empty string.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncsendabhamobilnosendotpforvarification(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";
            var task = Task.Run(async () => {
                var temptocken = await GetAccessAsync();
                return temptocken;
            });
            task.Wait();
            var resultstoken = task.Result;
            // Every send call refreshes the token, so each one overwrites the
            // Global.Sessionmastername value that all later verify calls use.
            if (resultstoken.Contains("accessToken"))
            {
                var resultup = JObject.Parse(resultstoken);

                string mastoken = resultup["accessToken"].ToString();

                Global.Sessionmastername = mastoken;
                Sessiontokevalues = mastoken;
                string masexpire = resultup["expiresIn"].ToString();

            }

            try
            {
                // The stored token is tested here, not the refresh reply, so a failed refresh
                // still sends the request when an older token exists.
                if (!(Global.Sessionmastername == string.Empty))
                {
                    string pulk = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9Nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1AayfZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7irDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkNergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXuiwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3o/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAlsIzQpnSVDUVEzv17grVAw078CAwEAAQ==";
                    var encryptedData = (aadhaarno);
                    string aadhaarNo1 = encryptedData.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    var encryptedData12 = Valnelor(aadhaarNo1, pulk); 
                    Dictionary<string, string> dictResp = new Dictionary<string, string>();


                    string apiUrl = Global.Verifyloginrequestotpworkglobal;
                    using (HttpClient client = new HttpClient())
                    {
                        // Create the request content
                        var content = JsonConvert.SerializeObject(new
                        {
                            scope = new[] { "abha-login", "mobile-verify" },
                            loginHint = "mobile",
                            loginId = encryptedData12.ToString(),
                            otpSystem = "abdm"
                        });
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var stringContent = new StringContent(content, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var response = await client.PostAsync(apiUrl, stringContent);
                        // Send the POST request


                        if (response.IsSuccessStatusCode)
                        {
                            var responseContent = await response.Content.ReadAsStringAsync();
                            responcontddd = responseContent;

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
                return $"Error: {ex.Message}";
            }






            return responcontddd;


        }
        /// <summary>
        /// Second step after sendabhamobilnosendotpforvarification: name carries the OTP. The
        /// helper's reply is handled like the other verify actions, with the full reply and its
        /// txnId saved to session.
        /// </summary>
        [HttpPost]
        public IActionResult sendabhamobilnoreceiveotpforvarification(string name, string email)
        {
            string aadhaarNo1 = name;


            string finalsenotpresponceisabha="";
            string finalmaxmsg = "";

            if (aadhaarNo1 != null)

            {
                var task = Task.Run(async () => {
                    var temptocken = await SendHttpRequestAsyncsendabhamobilnoreceiveotpforvarification(aadhaarNo1, "encryptiondsedd");
                    return temptocken;
                });

                task.Wait();

                finalsenotpresponceisabha = task.Result;

                // As in the other actions, parsing happens only when the text txnId appears, and
                // the message property is then required.
                if (finalsenotpresponceisabha.Contains("txnId"))
                {

                    HttpContext.Session.SetString("finalrecordvaluetakeintextbox", finalsenotpresponceisabha.ToString());

                    var xml = JObject.Parse(finalsenotpresponceisabha);

                    var oldtxtidss = xml["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", oldtxtidss);

                    finalmaxmsg = xml["message"].ToString();

                }




            }
            if (finalmaxmsg.ToString() == "")
            {
                finalmaxmsg = finalsenotpresponceisabha.ToString();

            }
            return Content(finalmaxmsg.ToString());


        }
    }
}
