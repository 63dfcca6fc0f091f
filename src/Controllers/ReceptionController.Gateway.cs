/*
 * Runs the Aadhaar-number OTP steps of an ABHA enrolment flow against remote HTTP endpoints, and
 * returns patient profile data to the reception screen. The flow starts in SendAadharOTPold. It
 * calls SendHttpRequestAsyncsendopd, which first gets a bearer token through GetAccessAsync and
 * stores it in Global.Sessionmastername. It then RSA-encrypts the number through Valnelor and
 * Encrypt and posts an OTP request, and the caller keeps the returned txnId in session under
 * oldtxtidSessionmastername. The three other request methods read that token and txnId, and send
 * nothing while the token is empty. Every request method turns failures into strings instead of
 * throwing. The JSON actions read either account JSON kept in session or callback profile rows
 * from SQL Server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebApplication1.Models;


namespace WebApplication1.Controllers

{
    public partial class ReceptionController : Controller
    {
        /// <summary>
        /// Encrypts aadhaarno into otpValue and posts it with the stored txnId to
        /// Global.enrolbyaadhaarapiworkglobal. It returns the response body on success, or the
        /// status-code name such as "BadRequest" on a non-success reply. It returns "" when no
        /// token is held, and "Error: " plus the message if anything throws.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifyaadharopd(string aadhaarno, string encryptiondsedd)
        {

            string responcontddd = "";
            try
            {

                // With an empty token nothing is sent, and the initial "" is returned.
                if (Global.Sessionmastername != "")
                {
                    // Base64 DER public key that Encrypt imports. The \r\n breaks are whitespace,
                    // which Convert.FromBase64String skips. The same literal is repeated in all
                    // four request methods, so a key change must touch each of them.
                    string publickkey = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO\r\n4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9N\r\nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u\r\n68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN\r\n8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1Aayf\r\nZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7i\r\nrDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkN\r\nergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG\r\n0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXu\r\niwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3\r\no/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAls\r\nIzQpnSVDUVEzv17grVAw078CAwEAAQ==";

                    string datavalue = aadhaarno.ToString();

                    // Copies the shared token into the controller field that the Authorization
                    // header below reads.
                    Sessiontokevalues = Global.Sessionmastername;
                    // Base64 RSA-OAEP ciphertext. The random padding makes it differ on every
                    // call, even for the same input.
                    string encryptedResult = Valnelor(datavalue, publickkey);

                    Dictionary<string, String> dictResp = new Dictionary<string, string>();
                    string requestUrl = Global.enrolbyaadhaarapiworkglobal;


                    using (HttpClient client = new HttpClient())
                    {
                        // The body is built by string concatenation, not a serializer. The base64
                        // ciphertext contains only characters that need no JSON escaping. The
                        // txnId is inserted exactly as stored in session, and an absent session
                        // value becomes an empty string. A null encoding makes StringContent use
                        // UTF-8.
                        StringContent content = new StringContent("{\n    \"authData\": {\n        \"authMethods\": [\n            \"otp\"\n        ],\n        \"otp\": {\n            \"timeStamp\": \"" + System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + "\",\n    \"txnId\": \"" + (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? "").ToString() + "\",\n            \"otpValue\": \"" + encryptedResult + "\",\n            \"mobile\": \"9000000000\"\n        }\n    },\n    \"consent\": {\n        \"code\": \"abha-enrollment\",\n        \"version\": \"1.4\"\n    }\n}", null,"application/json");



                        // These headers go on this client's defaults; because the client is
                        // created per call, they apply only to this request. REQUEST-ID is a new
                        // GUID every time.
                        client.DefaultRequestHeaders.Add("TIMESTAMP", System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        // ServicePointManager.SecurityProtocol is static, so this assignment is
                        // process-wide. Each request method here repeats it before posting.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        HttpResponseMessage response = await client.PostAsync(requestUrl, content);

                        if (response.IsSuccessStatusCode)
                        {

                            string Responseresultcont = await response.Content.ReadAsStringAsync();
                            responcontddd = Responseresultcont;
                        }
                        else
                        {
                            dictResp.Add("Error Code:", response.StatusCode.ToString());
                            dictResp.Add("Erro: ", response.ReasonPhrase);
                            // Only the enum name is returned, for example "Unauthorized" for 401,
                            // so callers must inspect the text to tell it from a response body.
                            responcontddd = response.StatusCode.ToString();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception becomes a string starting with "Error: " instead of propagating,
                // including a key import or encryption failure inside Valnelor.
                return "Error: " + ex.Message;
            }

            return responcontddd;
        }
        /// <summary>
        /// Posts the encrypted value with the stored txnId to Global.requestotpapiworkglobal,
        /// adding the X-CM-ID header from Global.xsmdidhipmasteid. A non-success reply leaves
        /// responcontddd untouched, so the caller gets "", the same as when no token is held.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncAlternetmobileno(string aadhaarno, string encryptiondsedd)
        {

            string responcontddd = "";
            try
            {

                if (Global.Sessionmastername != "")
                {



                    string publickkey = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO\r\n4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9N\r\nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u\r\n68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN\r\n8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1Aayf\r\nZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7i\r\nrDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkN\r\nergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG\r\n0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXu\r\niwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3\r\no/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAls\r\nIzQpnSVDUVEzv17grVAw078CAwEAAQ==";

                    string datavalue = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    string encryptedResult = Valnelor(datavalue, publickkey);
                    Dictionary<string, String> dictResp = new Dictionary<string, string>();
                    string requestUrl = Global.requestotpapiworkglobal;


                    using (HttpClient client = new HttpClient())
                    {

                        // Newtonsoft keeps anonymous member names unchanged by default, so the
                        // JSON keys are exactly authMethods, timestamp, txnid, value and
                        // requester.
                        string jsonData = JsonConvert.SerializeObject(new { authMethods = new[] { "otp" }, timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), txnid = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? "").ToString(), value = encryptedResult.ToString(), requester = "abdm" });
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());

                        client.DefaultRequestHeaders.Add("TIMESTAMP", System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");



                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        HttpResponseMessage response = await client.PostAsync(requestUrl, content);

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
        /// <summary>
        /// Posts an OTP verification with scope abha-login and mobile-verify to
        /// Global.enrollmentauthbyabdmapiworkglobal. Its results match
        /// SendHttpRequestAsyncAlternetmobileno: the body on success, "" on a non-success status or
        /// with no token, and "Error: ..." on an exception.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncverifyAlternetmobileno(string aadhaarno, string encryptiondsedd)
        {

            string responcontddd = "";
            try
            {

                if (Global.Sessionmastername != "")
                {

                    string publickkey = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO\r\n4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9N\r\nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u\r\n68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN\r\n8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1Aayf\r\nZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7i\r\nrDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkN\r\nergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG\r\n0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXu\r\niwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3\r\no/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAls\r\nIzQpnSVDUVEzv17grVAw078CAwEAAQ==";

                    string datavalue = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    string encryptedResult = Valnelor(datavalue, publickkey);
                    Dictionary<string, String> dictResp = new Dictionary<string, string>();
                    string requestUrl = Global.enrollmentauthbyabdmapiworkglobal;


                    using (HttpClient client = new HttpClient())
                    {

                        // The OTP sits under authData.otp, giving {scope:[...],
                        // authData:{authMethods:["otp"], otp:{timeStamp, txnid, value}}}. Key
                        // casing follows the anonymous member names.
                        string jsonData = JsonConvert.SerializeObject(new { scope = new[] { "abha-login", "mobile-verify" }, authData = new { authMethods = new[] { "otp" }, otp = new { timeStamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), txnid = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? "").ToString(), value = encryptedResult.ToString() } } });
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());

                        client.DefaultRequestHeaders.Add("TIMESTAMP", System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");



                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        HttpResponseMessage response = await client.PostAsync(requestUrl, content);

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
        /// <summary>
        /// Form-post entry point that starts the OTP flow. With a null ABDMAadhaarno it only
        /// redirects. Otherwise it waits for SendHttpRequestAsyncsendopd. When the reply contains
        /// "txnId", it saves that txnId for the later verify calls and puts the server message in
        /// TempData. Results such as "Not", "TooManyRequests" or "" redirect with nothing stored.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SendAadharOTPold(Priscription model) {
            string aadhaarNo =  model.ABDMAadhaarno;
            if (aadhaarNo != null)
            {

                // Task.Run plus Wait blocks this request thread until the whole token-and-OTP
                // chain finishes. Exceptions thrown before the try block of
                // SendHttpRequestAsyncsendopd surface here, wrapped in an AggregateException.
                Task<String> response = Task.Run(async () =>
                {
                    string responce = await SendHttpRequestAsyncsendopd(model.ABDMAadhaarno, "encryptiondsedd");
                    return responce;
                });
                response.Wait();
                string result = response.Result;
                // This is a substring test on the raw text, so it also passes when "txnId" appears
                // nested or inside a value. The indexers below then need top-level txnId and
                // message properties; without them ToString is called on null and throws.
                if (result.Contains("txnId"))
                {
                    JObject apiResponse = JObject.Parse(result);
                    string txnId = apiResponse["txnId"].ToString();
                    string message= apiResponse["message"].ToString();
                    // This session value links the steps: the other three request methods send it
                    // back as the txnId, or "" when it is absent.
                    HttpContext.Session.SetString("oldtxtidSessionmastername", txnId);
                    TempData["Messageotp"] = message.ToString();
                  
                }
            }
            // Every path ends in this redirect. TempData carries a message only when a txnId was
            // found.
            return RedirectToAction("Index");
        }

        /// <summary>
        /// Requests an access token by posting client credentials and Global.grantTypework to
        /// Global.SMSapiworkglobal. No Authorization header is sent on this call. It returns the
        /// raw body on success, "" on a non-success status, or "Error: " plus the message.
        /// SendHttpRequestAsyncsendopd parses accessToken from that text.
        /// </summary>
        public async Task<String> GetAccessAsync()
        {
            string responcontddd = "";
            try
            {
                Dictionary<string, String> dictResp = new Dictionary<string, string>();
                string requestUrldd = Global.SMSapiworkglobal;


                using (HttpClient client = new HttpClient())
                {

                    string jsonDataarra = JsonConvert.SerializeObject(new { clientId = "YOUR_CLIENT_ID", clientSecret = "YOUR_CLIENT_SECRET", grantType = Global.grantTypework });
                    client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                    client.DefaultRequestHeaders.Add("TIMESTAMP", System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                    StringContent content = new StringContent(jsonDataarra, Encoding.UTF8, "application/json");
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    HttpResponseMessage response = await client.PostAsync(requestUrldd, content);

                    if (response.IsSuccessStatusCode)
                    {
                        responcontddd = await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        dictResp.Add("Error Code:", response.StatusCode.ToString());
                        dictResp.Add("Erro: ", response.ReasonPhrase);
                    }
                    return responcontddd;
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
        }
        /// <summary>
        /// Fetches a fresh token, then requests an OTP for the encrypted number at
        /// Global.requestotpapiworkglobal. It returns the body on success, "TooManyRequests" for
        /// HTTP 429, "Not" for any other failed status, "" when no token is held, and "Error: ..."
        /// if the request step throws.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncsendopd(string aadhaarno, string encryptiondsedd)
        {
            string resresultdkdk = "";
            // The token call is waited on synchronously, and it lies outside the try block below,
            // so its exceptions are not turned into "Error: ..." here.
            Task<string> respontask = Task.Run(async () =>
            {
                string responce = await GetAccessAsync();
                return responce;
            });
            respontask.Wait();

            string result12 = respontask.Result;
            // Only a reply containing "accessToken" replaces the token. An "" or "Error: ..."
            // reply keeps whatever Global.Sessionmastername held before, and the check below then
            // decides whether the OTP request is sent. The new token goes to both
            // Global.Sessionmastername and Sessiontokevalues.
            if (result12.Contains("accessToken"))
            {
                JObject apiResponseddd = JObject.Parse(result12);
                string accessTokendkdkd = apiResponseddd["accessToken"].ToString();
                Global.Sessionmastername = accessTokendkdkd;
                Sessiontokevalues = accessTokendkdkd;
                string expiresInwork = apiResponseddd["expiresIn"].ToString();
            }


            try
            {

                if (Global.Sessionmastername != "")
                {


                    string publickkey = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO\r\n4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9N\r\nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u\r\n68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN\r\n8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1Aayf\r\nZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7i\r\nrDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkN\r\nergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG\r\n0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXu\r\niwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3\r\no/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAls\r\nIzQpnSVDUVEzv17grVAw078CAwEAAQ==";
                   string datavalue = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    string encryptedResult = Valnelor(datavalue, publickkey);

                    Dictionary<string, String> dictResp = new Dictionary<string, string>();
                    string requestUrl = Global.requestotpapiworkglobal;


                    using (HttpClient client = new HttpClient())
                    {

                        // Unlike the other three bodies, this one carries no txnId.
                        // SendAadharOTPold takes the txnId from the reply to this request.
                        string jsonData = JsonConvert.SerializeObject(new { authMethods = new[] { "abha-enrol" }, requestType = "aadhaar", value = encryptedResult.ToString(), requester = "aadhaar" });
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", System.Guid.NewGuid().ToString());
                       
                        client.DefaultRequestHeaders.Add("TIMESTAMP", System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        // Uses the token just fetched, or the earlier one if the fetch returned no
                        // accessToken.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");



                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        HttpResponseMessage response = await client.PostAsync(requestUrl, content);

                        if (response.IsSuccessStatusCode)
                        {
                            string Responseresultcont = await response.Content.ReadAsStringAsync();
                          
                            resresultdkdk = Responseresultcont;
                        }
                        else
                        {
                            // Maps a failed status to a short code. HttpStatusCode.TooManyRequests
                            // (429) keeps its enum name "TooManyRequests", so rate limiting stays
                            // recognisable. Others, such as 401 "Unauthorized" or 500
                            // "InternalServerError", collapse to "Not".
                            resresultdkdk=response.StatusCode.ToString();
                            if(resresultdkdk != "TooManyRequests")
                            {
                                resresultdkdk= "Not";
                            }
                           
                        }
                        // This return is inside the using block, so the client is disposed only
                        // after the result is chosen.
                        return resresultdkdk;
                    }
                }
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
            // Reached only when the token is empty, returning the initial "".
            return resresultdkdk;
        }
        /// <summary>
        /// Encrypts str with the public key passed in secondstr through Encrypt, and returns the
        /// ciphertext as base64 text, the form the request bodies carry. Exceptions from Encrypt
        /// pass straight through; the request methods here call it inside their try blocks.
        /// </summary>
        public static string Valnelor(string str, string secondstr)
        {
            string publicKey = secondstr;
            byte[] syyyym = Encrypt(str, publicKey);

            return Convert.ToBase64String(syyyym).ToString();
        }
        /// <summary>
        /// Imports a base64 DER SubjectPublicKeyInfo key and encrypts the UTF-8 bytes of data with
        /// RSA OAEP using SHA-1. The output length equals the key modulus size in bytes. Plaintext
        /// may be at most the modulus size minus 42 bytes (two 20-byte SHA-1 hashes plus 2), so a
        /// 12-digit number, 12 bytes, fits easily. Invalid base64 throws FormatException, while a
        /// bad key or an over-long input throws CryptographicException.
        /// </summary>
        public static byte[] Encrypt(string data, string publicKey)
        {
            using (var rsa = RSA.Create())
            {
                int bytesReadred;
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out bytesReadred);
                byte[] encryptedBytes = rsa.Encrypt(Encoding.UTF8.GetBytes(data), RSAEncryptionPadding.OaepSHA1);
                return encryptedBytes;
            }
        }
        /// <summary>
        /// Returns the first account from the JSON kept in session under
        /// finalrecordvaluetakeintextbox, as a Priscription whose usersinfo list holds one entry
        /// with Name, PreferredAbhaAddress, ABHANumber and Gender. The list is empty when that
        /// session value is absent, has no "accounts" text, holds an empty or null array, or fails
        /// to parse, because the catch swallows exceptions.
        /// </summary>
        [HttpGet]
        public JsonResult Takevaluefromabdvarification1(string name1,string email)
        {
            string datavalues = HttpContext.Session.GetString("finalrecordvaluetakeintextbox") ?? "";
            Priscription chiefcomplaintdetailssd = new Priscription();
            List<Priscription> returndatsaverecordsd = new List<Priscription>();
            string ABHANumberenter = "";
            string PreferredAbhaAddressenter = "";
            string Nameenter="";
            string Genderenter = "";
            string Dobenter = "";
            try
            {
                // This is a substring test. Text containing "accounts" without a top-level
                // accounts property makes the indexer return null and ToString throw, and the
                // empty catch absorbs that.
                if (datavalues.Contains("accounts"))
                {
                    JObject jsonObjectdata = JObject.Parse(datavalues);
                    string accounts = jsonObjectdata["accounts"].ToString();
                    // Newtonsoft matches JSON names to Priscription properties case-insensitively
                    // and ignores unmatched fields, so a key such as abhaNumber would fill
                    // ABHANumber.
                    List<Priscription> accountsListsd = JsonConvert.DeserializeObject<List<Priscription>>(accounts);
                    if(accountsListsd != null && accountsListsd.Count>0)
                    {
                        // Only the first account is used, even when several are present.
                        Priscription clickarray = accountsListsd[0];
                        ABHANumberenter =  clickarray.ABHANumber;
                        PreferredAbhaAddressenter = clickarray.PreferredAbhaAddress;
                        Nameenter = clickarray.Name;
                        Genderenter = clickarray.Gender;
                        Dobenter = clickarray.Dob;
                        Priscription namedetailssd = new Priscription();
                        namedetailssd.Name = Nameenter;
                        namedetailssd.PreferredAbhaAddress = PreferredAbhaAddressenter;
                        namedetailssd.ABHANumber = ABHANumberenter;
                        namedetailssd.Gender= Genderenter;

                        returndatsaverecordsd.Add(namedetailssd);
                    }
                   

                }

            }
            catch (Exception ex)
            {
                 
            }
            // usersinfo is set on every path, so the JSON holds a list, possibly empty, rather
            // than null.
            chiefcomplaintdetailssd.usersinfo = returndatsaverecordsd;
            return Json(chiefcomplaintdetailssd);
        }



        /// <summary>
        /// Parses the same session JSON as Takevaluefromabdvarification1 but returns a flat object
        /// with patientName, ABHANumber and PreferredAbhaAddress. success is true on every path, so
        /// when no account is found or parsing fails the fields come back empty and callers must
        /// test them.
        /// </summary>
        public JsonResult GetPatientInfo(int patientId)
        {
            string datavalues = HttpContext.Session.GetString("finalrecordvaluetakeintextbox") ?? "";
            string ABHANumberenter = "";
            string PreferredAbhaAddressenter = "";
            string Nameenter = "";
            string Genderenter = "";
            string Dobenter = "";
            try
            {
                if (datavalues.Contains("accounts"))
                {
                    JObject jsonObjectdata = JObject.Parse(datavalues);
                    string accounts = jsonObjectdata["accounts"].ToString();
                    List<Priscription> accountsListsd = JsonConvert.DeserializeObject<List<Priscription>>(accounts);
                    if (accountsListsd != null && accountsListsd.Count > 0)
                    {
                        Priscription clickarray = accountsListsd[0];
                        ABHANumberenter = clickarray.ABHANumber;
                        PreferredAbhaAddressenter = clickarray.PreferredAbhaAddress;
                        Nameenter = clickarray.Name;
                        Genderenter = clickarray.Gender;
                        Dobenter = clickarray.Dob;
                      
                    }


                }

            }
            catch
            {

            }
            return Json(new { success = true, patientName = Nameenter, ABHANumber = ABHANumberenter, PreferredAbhaAddress = PreferredAbhaAddressenter });
        }


        /// <summary>
        /// Reads callback profile rows whose tokenno equals patientId and whose status is '0' from
        /// tblcallbackprofileshare. It returns them as a JSON array of Priscription objects. It
        /// clears the session value ABDMimageofpatientdetaisd on each call before querying.
        /// </summary>
        public async Task<JsonResult> GetPatientInfothismelsavioferifybha(string patientId)
        {
          
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand command;
            string ABHANumberenter1 = "";
            string PreferredAbhaAddressenter="";
            HttpContext.Session.SetString("ABDMimageofpatientdetaisd", "");
            string abdmPhoto = "";
            string Nameenter = "";
            string Genderenter = "";
            string Dobenter = "";
            string ProfilePhotoseter = "";
            List<Priscription> returndatsaverecordsd = null;
            string abhavalues = "";
          
            string profileimagefullcontent = "";
            string mobilenumber = "";
            string stateName = "";
            Priscription clickarray = new Priscription();
            try
            {
                List<Priscription> singleclick = new List<Priscription>();
                // Columns f1 to f10 are aliased to the names read below. FORMAT(f5,'yyyy-MM-dd')
                // turns the date into text such as 1990-04-07 in SQL. tokenno is bound as a
                // parameter, not concatenated.
                string query = "select FORMAT(f5,'yyyy-MM-dd') as 'dateofbirthdae',f7 as 'addresdkddk',f9 as 'stateNamekddk',f8 as 'districtNamekddk',f10 as 'pinCodekddk',f6 as 'mobilekddk',f1 as 'abhaNumberkddk1',f2 as 'abhaAddresskddk',f3 as 'fullNamekddk',f4 as 'genderfinald',tokenno from tblcallbackprofileshare where tokenno=@tokenno  AND status='0'";
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }
                command = new SqlCommand(query, conn);
                command.Parameters.AddWithValue("@tokenno", patientId.ToString());
                SqlDataReader reader = command.ExecuteReader();
                // Each matching row becomes one Priscription, so duplicate callback rows for one
                // token give duplicate entries.
                while (reader.Read())
                {
                    Priscription prisecription = new Priscription();
                    prisecription.dateofbirthabhanew = reader["dateofbirthdae"].ToString();
                    prisecription.addresdkddk= reader["addresdkddk"].ToString();
                    prisecription.stateNamekddk= reader["stateNamekddk"].ToString();
                    prisecription.districtNamekddk= reader["districtNamekddk"].ToString();
                    prisecription.pinCodekddk= reader["pinCodekddk"].ToString();
                    prisecription.mobilekddk = reader["mobilekddk"].ToString();
                    prisecription.abhaNumberkddk1 =reader["abhaNumberkddk1"].ToString();
                    prisecription.abhaAddresskddk= reader["abhaAddresskddk"].ToString();
                    abhavalues = reader["abhaNumberkddk1"].ToString();
                    prisecription.fullNamekddk = reader["fullNamekddk"].ToString();
                    prisecription.genderfinald = reader["genderfinald"].ToString();
                    prisecription.tokennofordownloadvalueskdd = reader["tokenno"].ToString();
                  
                    if(abdmPhoto=="")
                    {
                        prisecription.abhadetailsprofileimagephooto = null;
                    }
                    else
                    {
                        prisecription.abhadetailsprofileimagephooto = abdmPhoto;
                    }

                    
                    
                    singleclick.Add((prisecription));
                }
                reader.Close();
                // The list is assigned only after reading ends. If opening, querying or reading
                // throws, the empty catch leaves Fillchiefcomplaintdetailsd as a fresh
                // Priscription has it, and that value is serialized.
                clickarray.Fillchiefcomplaintdetailsd = singleclick;
                
            }
            catch
            {

            }
            return Json(clickarray.Fillchiefcomplaintdetailsd);
        }
    }

    /// <summary>
    /// These classes mirror the nesting of the hand-built body in
    /// SendHttpRequestAsyncverifyaadharopd: authData holding authMethods and otp, and consent
    /// holding code and version. With default Newtonsoft settings their names would serialize in
    /// PascalCase, unlike that camelCase text.
    /// </summary>
    public class AuthData
    {
        public List<string> AuthMethods { get; set; }
        public OTP OTP { get; set; }
    }

    /// <summary>
    /// Carries the four otp fields of that body: timeStamp, txnId, otpValue and mobile.
    /// </summary>
    public class OTP
    {
        public string TimeStamp { get; set; }
        public string TxnId { get; set; }
        public string OtpValue { get; set; }
        public string Mobile { get; set; }
    }

    public class Consent
    {
        public string Code { get; set; }
        public string Version { get; set; }
    }

    /// <summary>
    /// Top-level body that pairs AuthData with Consent.
    /// </summary>
    public class ApiRequest
    {
        public AuthData AuthData { get; set; }
        public Consent Consent { get; set; }
    }
}
