/*
 * Runs a session-scoped sequence of calls to an external health-ID API. The sequence covers
 * sending and verifying a mobile OTP, fetching address suggestions, choosing a preferred address
 * and downloading a card image. Most steps read a transaction id from session key
 * "oldtxtidSessionmastername", and several steps store the new id returned, so the actions have to
 * be called in the order the remote flow expects. The bearer token lives in
 * Global.Sessionmastername and is copied into Sessiontokevalues. Some paths refresh it through
 * GetAccessAsync first. After a preferred address is accepted, the profile kept in session is
 * written to a per-session table and, if that number and address pair is new, to a shared table.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Xml.Linq;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApplication1.Controllers
{
    public partial class ABHADetailsController : Controller
    {
        /// <summary>
        /// Column names in the exact order callers pass values to AddAbhaRecordParameters. Each
        /// name, prefixed with "@", is also the SQL parameter name used by both insert statements
        /// below. There are 15 entries, so every call must supply 15 values in this order.
        /// </summary>
        private static readonly string[] AbhaRecordColumns =
        {
            "messagedd", "addresdkddk", "stateNamekddk", "districtNamekddk", "pinCodekddk", "mobilekddk", "statusd", "fullNamekddk",
            "abhaNumberkddk1", "abhaAddresskddk", "genderfinald", "dateofbirthdae", "base64Image", "tokennof", "txtId"
        };

        /// <summary>
        /// Binds values by position: values[i] goes to "@" + AbhaRecordColumns[i]. If fewer than 15
        /// values are passed, indexing throws IndexOutOfRangeException. Any extra values are
        /// ignored.
        /// </summary>
        private static void AddAbhaRecordParameters(SqlCommand command, params string[] values)
        {
            for (int i = 0; i < AbhaRecordColumns.Length; i++)
            {
                // The cast to object gives the null-coalescing expression a single type. A null
                // value is therefore stored as an empty string, not as SQL NULL.
                command.Parameters.AddWithValue("@" + AbhaRecordColumns[i], (object)values[i] ?? "");
            }
        }

        /// <summary>
        /// Refreshes the token and downloads the card body as raw bytes. It returns those bytes
        /// base64-encoded in the JSON "message" field. Any failure inside the try returns success =
        /// true with an empty message, so callers have to treat an empty message as failure.
        /// </summary>
        public async Task<JsonResult> SendHttpRequestAsyndownloadabhacarddetailsd(string accessddd)
        {
            // Runs the token request on a thread-pool task and blocks on Wait until it completes.
            // The downloads below therefore always see the result of this refresh.
            var newValuesacessToken = Task.Run(async () =>
            {
                string aadhaarNo = await GetAccessAsync();
                return aadhaarNo;
            });
            newValuesacessToken.Wait();
            string responcontdddgg = newValuesacessToken.Result;
            // Parses the token response only when its text contains "accessToken". Otherwise the
            // previous token stays in both Global.Sessionmastername and Sessiontokevalues.
            if (responcontdddgg.Contains("accessToken"))
            {
                JObject responsePropertiesssd = JObject.Parse(responcontdddgg);
                string accessToken11 = responsePropertiesssd["accessToken"].ToString();
                // Global.Sessionmastername is the token the other actions in this controller read,
                // so this refresh affects them too.
                Global.Sessionmastername = accessToken11;
                Sessiontokevalues = accessToken11;
                string expiresIn11 = responsePropertiesssd["expiresIn"].ToString();
            }
            string base64Image = "";
            try
            {
                // With no token set, nothing is downloaded and the method returns an empty
                // message.
                if (Sessiontokevalues != "")
                {
                    string Apibaseurlpatient = "";

                    using (var client = new HttpClient())
                    {
                        // A session flag of exactly "3" selects the PHR card endpoint with a
                        // per-request message. Any other value, or a missing flag (treated as
                        // "0"), selects the account card endpoint. Both paths send the same four
                        // headers.
                        if ((HttpContext.Session.GetString("checkstatusbothtop2ornot") ?? "0") == "3")
                        {
                            var client1 = new HttpClient();
                            var request = new HttpRequestMessage(HttpMethod.Get, Global.phrcardapiworkglobal);
                            // The X-token value comes from session key "XtokenSessionmastername".
                            // If that key is missing, the header is just "Bearer ".
                            request.Headers.Add("X-token", "Bearer " + HttpContext.Session.GetString("XtokenSessionmastername"));
                            request.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                            // UTC time in ISO-8601 form with milliseconds and a literal Z suffix.
                            // The same format is used for every TIMESTAMP header in this
                            // controller.
                            request.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                            request.Headers.Add("Authorization", "Bearer " + Global.Sessionmastername);
                            // This sets a static, process-wide protocol flag, not a per-request
                            // option.
                            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                            var response = await client1.SendAsync(request);
                            // A non-success status throws HttpRequestException. The empty catch
                            // below absorbs it, so base64Image stays empty.
                            response.EnsureSuccessStatusCode();
                            var responseContent = await response.Content.ReadAsStringAsync();
                            // The same body is read a second time as bytes, and these bytes are
                            // what become the image.
                            var imageBytes = await response.Content.ReadAsByteArrayAsync();
                            var imageBytes11 = imageBytes;
                            // base64Image is assigned the same encoding again inside the next
                            // statement. The decoded array equals imageBytes.
                            base64Image = Convert.ToBase64String(imageBytes11);
                            var imageBytes111 = Convert.FromBase64String(base64Image = Convert.ToBase64String(imageBytes11));
                            // Stores the raw bytes in session under the key "savedImage.jpg", in
                            // addition to returning them as base64.
                            HttpContext.Session.Set("savedImage.jpg", imageBytes);
                            ViewBag.Base64Image = base64Image;


                            byte[] utf8Bytes = Encoding.UTF8.GetBytes(responseContent);
                            String convertedString = Encoding.UTF8.GetString(utf8Bytes);
                            var RegardingDescriptionhtml2 = convertedString;
                        }
                        else
                        {

                            // The account endpoint is used only on this branch, so
                            // Apibaseurlpatient stays empty on the other path.
                            Apibaseurlpatient = Global.accountabhacardapiworkglobal;
                            // Headers go on the disposable client's defaults, so they apply only
                            // to this one GetAsync call.
                            client.DefaultRequestHeaders.Add("X-Token", "Bearer " + HttpContext.Session.GetString("XtokenSessionmastername"));
                            client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                            client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Global.Sessionmastername);
                            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                            var response = await client.GetAsync(Apibaseurlpatient);
                            response.EnsureSuccessStatusCode();

                            var responseContent = await response.Content.ReadAsStringAsync();

                            var imageBytes = await response.Content.ReadAsByteArrayAsync();

                            var imageBytesa = imageBytes;

                            base64Image = Convert.ToBase64String(imageBytesa);

                            var imageBytes11fgf = Convert.FromBase64String(base64Image = Convert.ToBase64String(imageBytesa));
                            HttpContext.Session.Set("savedImage.jpg", imageBytesa);
                            ViewBag.Base64Image = base64Image;

                            byte[] utf8Bytes = Encoding.UTF8.GetBytes(responseContent);
                            String convertedString = Encoding.UTF8.GetString(utf8Bytes);
                            var RegardingDescriptionhtml22 = convertedString;

                        }
                    }
                }
            }
            catch
            {

            }
            // success is true on every path. Only an empty or non-empty message tells the two
            // outcomes apart.
            return Json(new { success = true, message = base64Image });
        }

        /// <summary>
        /// Returns the suggested addresses as a JSON array of SelectListItem, with Text and Value
        /// both holding the trimmed address. It also replaces the session transaction id with the
        /// one in the suggestion response.
        /// </summary>
        [HttpPost]
        public IActionResult Verifyabhaaddresssuggestion(string name, string email)
        {
            string checkotpvalue = "";
            List<string> namesList = null;
            List<SelectListItem> selectListItems1 = new List<SelectListItem>();
            // Blocks on the async call through .Result.
            checkotpvalue = GetEnrollmentSuggestionAsync().Result;
          
            // Retries exactly once when the result is empty or equals that exact host-resolution
            // error text. A second failure falls through to the checks below.
            if (checkotpvalue == "Error: No such host is known. (abhasbx.abdm.gov.in:443)" || checkotpvalue == "")
            {
                checkotpvalue = GetEnrollmentSuggestionAsync().Result;
            }

            if (checkotpvalue != "")
            {

                // The 401 error text is returned to the client as a JSON string instead of a list.
                // Any other "Error: ..." text is not JSON, so JObject.Parse below throws and the
                // action fails.
                if (checkotpvalue == "Error: Response status code does not indicate success: 401 (Unauthorized).")
                {
                    return Json(checkotpvalue);
                }
                JObject responseProperties33v = JObject.Parse(checkotpvalue);
                string message11dg1v = responseProperties33v["txnId"].ToString();
                // Overwrites the stored transaction id so the next step, VerifyFinalabhaaddress,
                // sends the id from this response.
                HttpContext.Session.SetString("oldtxtidSessionmastername", message11dg1v);


                JObject jsonObject11v = JObject.Parse(checkotpvalue);
                // The JSON array is joined with ", " and then split on ','. For ["a@x","b@x"],
                // joining gives "a@x, b@x", and splitting gives "a@x" and " b@x", which Trim
                // cleans below. An address that itself contains a comma would come out as two
                // items.
                string abhaAddressList11v = jsonObject11v["abhaAddressList"].ToString();
                List<string> abhaAddressesList11v = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(abhaAddressList11v);
                string namesString11v = string.Join(", ", abhaAddressesList11v);
                namesList = namesString11v.Split(',').ToList();


                // If the list was empty, or the result was empty after the retry, the response is
                // an empty JSON array.
                for (int v = 0; v < namesList.Count; v++)
                {
                    selectListItems1.Add(new SelectListItem
                    {
                        Text = namesList[v].Trim().ToString(),
                        Value = namesList[v].Trim().ToString()
                    });
                }
            }


            return Json(selectListItems1);


        }

        /// <summary>
        /// Sends a GET carrying the session transaction id in a Transaction_Id header. It returns
        /// the body re-serialized as indented JSON. It returns "" when no token is set, and "Error:
        /// " plus the message for an HttpRequestException, which includes non-success status codes
        /// through EnsureSuccessStatusCode. Other exceptions, such as a body that is not JSON,
        /// propagate to the caller.
        /// </summary>
        public async Task<string> GetEnrollmentSuggestionAsync()
        {
            string message = "";
            using (var client = new HttpClient())
            {
                if (Global.Sessionmastername != "")
                {

                    Sessiontokevalues = Global.Sessionmastername;

                    try
                    {

                        var requestdfv = new HttpRequestMessage(HttpMethod.Get, Global.enrollmentsuggestionpiworkglobal);

                        // A missing session id is sent as an empty header value, not left out.
                        requestdfv.Headers.Add("Transaction_Id", (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? "").ToString());
                        requestdfv.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        requestdfv.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        requestdfv.Headers.Add("Authorization", "Bearer " + Global.Sessionmastername);

                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                        var responsedd = await client.SendAsync(requestdfv);
                        responsedd.EnsureSuccessStatusCode();

                        string responseContent = await responsedd.Content.ReadAsStringAsync();

                        // Parsing and re-serializing keeps the same JSON data and only changes
                        // whitespace. Callers parse the string again with JObject.
                        var parsedJsondfg = JsonConvert.DeserializeObject(responseContent);
                        message = JsonConvert.SerializeObject(parsedJsondfg, Formatting.Indented);

                    }
                    catch (HttpRequestException ex)
                    {
                        return "Error: " + ex.Message;
                    }
                }
            }

            return message;
        }

        /// <summary>
        /// "name" carries the address the user chose. On a response that contains "txnId", the
        /// action saves the new transaction id, replies "Done" and then persists the profile.
        /// Otherwise it replies with the raw helper result: response text, a status code name, an
        /// "Error: " string, or "" when name is null.
        /// </summary>
        [HttpPost]
        public IActionResult VerifyFinalabhaaddress(string name, string email)
        {
            string aadhaarNo1 = name;
            string checkotpvalue = "";
            string checkotpvalue1 = "";
            if (aadhaarNo1 != null)
            {
                // Runs the async helper on a thread-pool task and waits, so the controller action
                // stays synchronous.
                var newValues = Task.Run(async () =>
                {
                    string aadhaarNo = await SendHttpRequestAsyncVerifyFinalabhaaddress(aadhaarNo1, "encryptiondsedd");
                    return aadhaarNo;
                });
                newValues.Wait();
                checkotpvalue = newValues.Result;
                // This is a plain substring test on the raw text. The JSON is parsed only after
                // the test passes.
                if (checkotpvalue.Contains("txnId"))
                {
                    JObject responsePropertiesssd = JObject.Parse(checkotpvalue);
                    string txnId1 = responsePropertiesssd["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", txnId1);
                    // If the response has no preferredAbhaAddress, the indexer yields null and
                    // ToString throws. That happens before the try below, so the action itself
                    // fails.
                    checkotpvalue1 = responsePropertiesssd["preferredAbhaAddress"].ToString();
                    string preferredAbhaAddress = responsePropertiesssd["preferredAbhaAddress"].ToString();

                    // The reply is fixed at "Done" before any database work. Every database step
                    // below swallows its own failure, so the client still gets "Done" if nothing
                    // is stored.
                    checkotpvalue1 = "Done";

                    try
                    {
                        // Reads the profile JSON that some other action stored in session. It must
                        // hold a "message" field and an "ABHAProfile" object. If the key is
                        // missing or either part is absent, the parse or indexing throws and the
                        // outer empty catch skips all writes.
                        JObject obj = JObject.Parse(HttpContext.Session.GetString("finalrecordvaluetakeintextbox"));
                        // Despite the variable name, this holds the profile's "message" field, and
                        // that value is stored in the messagedd column.
                        string txnId = (string)obj["message"];
                        string pinCode = (string)obj["ABHAProfile"]["pinCode"];
                        string districtName = (string)obj["ABHAProfile"]["districtName"];
                        string stateName = (string)obj["ABHAProfile"]["stateName"];
                        string address = (string)obj["ABHAProfile"]["address"];
                        string abhaStatus = (string)obj["ABHAProfile"]["abhaStatus"];
                        string mobile = (string)obj["ABHAProfile"]["mobile"];
                        string gender = (string)obj["ABHAProfile"]["gender"];
                        string dob = (string)obj["ABHAProfile"]["dob"];
                        string firstName = (string)obj["ABHAProfile"]["firstName"];
                        string lastName = (string)obj["ABHAProfile"]["lastName"];
                        // Null names concatenate as empty strings. A first name "A" with a null
                        // last name gives "A ", with a trailing space.
                        string fullName = firstName + " " + lastName;

                        string photo = (string)obj["ABHAProfile"]["photo"];
                        // The stored address is the preferred one returned by the server, not the
                        // value the client sent.
                        string abhaAddress = preferredAbhaAddress;
                        string abhaNumber = (string)obj["ABHAProfile"]["ABHANumber"];
                        string abhaNumberg = abhaNumber;
                        string abhaAddressg = abhaAddress;
                        string fullNameg = fullName;
                        string stateNameg = stateName;
                        string districtNameg = districtName;
                        string pinCodeg = pinCode;
                        // Status is "1" only for an exact, case-sensitive "ACTIVE". Any other
                        // value, including null, stores "2".
                        string status = "2";
                        if (abhaStatus == "ACTIVE")
                        {
                            status = "1";
                        }

                        string addressg = address;
                        string mobileg = mobile;
                        string genderg = "";
                        // Only "M" and "F" map to words. Every other code, and null, is stored as
                        // an empty string.
                        if (gender == "M")
                        {
                            genderg = "Male";
                        }
                        else if (gender == "F")
                        {
                            genderg = "Female";
                        }
                        else
                        {
                            genderg = "";
                        }
                        string dateofbirthgg = dob;
                        string base64Imagegfff = "";
                        try
                        {
                            // A null photo makes ToString throw. The catch leaves the image column
                            // empty instead of aborting the save.
                            base64Imagegfff = photo.ToString();
                        }
                        catch
                        {
                        }
                        // The tokennof and txtId columns are always written as empty strings on
                        // this path.
                        string tokennofg = "";
                        string txtId1kk = "";

                        string connectionString1 = _configuration.GetConnectionString("DatabaseConnection");
                        // One connection object serves all three database steps. Each step opens
                        // it only if it is closed and closes it again afterwards.
                        SqlConnection cnn11 = new SqlConnection(connectionString1);

                        try
                        {

                            // Deletes this session's existing rows first, so repeating the action
                            // replaces the session's row instead of adding another. If the delete
                            // fails, the insert is still attempted.
                            string queryvv = "delete from [19abundaleabdmncreate] where sessionid=@sessionid";
                            SqlCommand command = new SqlCommand(queryvv, cnn11);
                            command.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);

                            if (cnn11.State == System.Data.ConnectionState.Closed)
                            {
                                cnn11.Open();
                            }
                            command.ExecuteNonQuery();
                            cnn11.Close();

                        }
                        catch
                        {

                        }
                        try
                        {
                            // There are 16 columns: the 15 from AbhaRecordColumns plus sessionid,
                            // which is bound separately.
                            string queryvv = "insert into [19abundaleabdmncreate] (messagedd,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,statusd,fullNamekddk, abhaNumberkddk1,abhaAddresskddk, genderfinald, dateofbirthdae,base64Image,tokennof,txtId,sessionid) values(@messagedd,@addresdkddk,@stateNamekddk,@districtNamekddk,@pinCodekddk,@mobilekddk,@statusd,@fullNamekddk,@abhaNumberkddk1,@abhaAddresskddk,@genderfinald,@dateofbirthdae,@base64Image,@tokennof,@txtId,@sessionid)";
                            SqlCommand command = new SqlCommand(queryvv, cnn11);
                            command.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                            // Values follow the AbhaRecordColumns order: the message goes first
                            // into messagedd, and the last two values are the empty token and
                            // txtId. A null message makes txnId.ToString() throw, and the insert
                            // is skipped.
                            AddAbhaRecordParameters(command, txnId.ToString(), addressg, stateNameg, districtNameg, pinCodeg, mobileg, status, fullNameg, abhaNumberg, abhaAddressg, genderg, dateofbirthgg, base64Imagegfff, tokennofg, txtId1kk);

                            if (cnn11.State == System.Data.ConnectionState.Closed)
                            {
                                cnn11.Open();
                            }
                            command.ExecuteNonQuery();
                            cnn11.Close();
                        }
                        catch
                        {

                        }
                        try
                        {
                            // The shared table is keyed in practice by the number and address
                            // pair. A row is added only when no row with both values exists, so
                            // repeating this action does not duplicate it.
                            string queryve = "select abhaAddresskddk from ABDMRECORDSHOWONLINE where abhaNumberkddk1=@abhaNumberkddk1 and abhaAddresskddk=@abhaAddresskddk";

                            DataSet dataSetvv = new DataSet();
                            if (cnn11.State == System.Data.ConnectionState.Closed)
                            {
                                cnn11.Open();
                            }
                            SqlCommand command = new SqlCommand(queryve, cnn11);
                            command.Parameters.AddWithValue("@abhaNumberkddk1", (object)abhaNumberg ?? "");
                            command.Parameters.AddWithValue("@abhaAddresskddk", (object)abhaAddressg ?? "");
                            SqlDataAdapter adpterve = new SqlDataAdapter(command);
                            adpterve.Fill(dataSetvv);
                            // Tables[0] holds the select result. Zero rows means the pair is new.
                            if (dataSetvv == null || dataSetvv.Tables[0].Rows.Count == 0)
                            {
                                try
                                {
                                    // Same column list as the per-session insert, minus sessionid,
                                    // so this table is not tied to one session.
                                    string queryvv = "insert into ABDMRECORDSHOWONLINE (messagedd,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,statusd,fullNamekddk, abhaNumberkddk1,abhaAddresskddk, genderfinald, dateofbirthdae,base64Image,tokennof,txtId) values(@messagedd,@addresdkddk,@stateNamekddk,@districtNamekddk,@pinCodekddk,@mobilekddk,@statusd,@fullNamekddk,@abhaNumberkddk1,@abhaAddresskddk,@genderfinald,@dateofbirthdae,@base64Image,@tokennof,@txtId)";
                                    SqlCommand command1q = new SqlCommand(queryvv, cnn11);
                                    AddAbhaRecordParameters(command1q, txnId.ToString(), addressg, stateNameg, districtNameg, pinCodeg, mobileg, status, fullNameg, abhaNumberg, abhaAddressg, genderg, dateofbirthgg, base64Imagegfff, tokennofg, txtId1kk);

                                    if (cnn11.State == System.Data.ConnectionState.Closed)
                                    {
                                        cnn11.Open();
                                    }
                                    command1q.ExecuteNonQuery();
                                    cnn11.Close();
                                }
                                catch
                                {

                                }
                            }
                            cnn11.Close();

                        }
                        catch
                        {

                        }
                    }
                    catch
                    {

                    }
                }
            }
            // An empty reply means name was null or the response lacked "txnId". In that case the
            // raw helper result is returned as is.
            if (checkotpvalue1.ToString() == "")
            {
                checkotpvalue1 = checkotpvalue.ToString();
            }

            return Content(checkotpvalue1.ToString());


        }
        /// <summary>
        /// Fetches a token only if none is set. It then POSTs the session transaction id with the
        /// chosen address marked preferred ("1"). On success it returns the body. On a non-success
        /// status it returns the status code name, for example "BadRequest" for 400. Any exception
        /// returns "Error: " plus the message.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncVerifyFinalabhaaddress(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";
            try
            {


                if (Global.Sessionmastername == "")
                {

                    var newValuesacessToken = Task.Run(async () =>
                    {
                        string aadhaarNo = await GetAccessAsync();
                        return aadhaarNo;
                    });
                    newValuesacessToken.Wait();
                    string responcontdddgg = newValuesacessToken.Result;
                    // If the token response lacks "accessToken", the empty global token is kept
                    // and the request below is sent with an empty bearer value.
                    if (responcontdddgg.Contains("accessToken"))
                    {
                        JObject responsePropertiesssd = JObject.Parse(responcontdddgg);
                        string accessToken11 = responsePropertiesssd["accessToken"].ToString();
                        Global.Sessionmastername = accessToken11;
                        Sessiontokevalues = accessToken11;
                        string expiresIn11 = responsePropertiesssd["expiresIn"].ToString();
                    }
                }

                var ip = Global.publicipaddress;
                string aadhaar1 = aadhaarno.ToString();
                Sessiontokevalues = Global.Sessionmastername;
                string nvjtmjfg = Valnelor(aadhaar1, ip);
                Dictionary<string, string> dictResp = new Dictionary<string, string>();
                var Apibaseurlpatient = Global.enrollmentabhaaddressapiworkglobal;

                using (var client = new HttpClient())
                {
                    var requestBody = new
                    {
                        txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""),
                        abhaAddress = aadhaar1,
                        preferred = "1"
                    };

                    var jsonContent = Newtonsoft.Json.JsonConvert.SerializeObject(requestBody);
                    // The X-CM-ID header value comes from Global.xsmdidhipmasteid. The same header
                    // is used on every POST in this controller.
                    client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                    client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                    client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Global.Sessionmastername);
                    var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                    var response = await client.PostAsync(Apibaseurlpatient, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responsePropertiesssdfff = await response.Content.ReadAsStringAsync();
                        responcontddd = responsePropertiesssdfff;
                    }
                    else
                    {
                        dictResp.Add("Error Code:", response.StatusCode.ToString());
                        // Only the enum name is returned, never the body. It contains no "txnId",
                        // so the calling action passes it to the client unchanged.
                        responcontddd = response.StatusCode.ToString();
                        dictResp.Add("Erro: ", response.ReasonPhrase);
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
        /// "name" carries the OTP the user typed. The helper sends it through Valnelor and posts it
        /// for verification. A response containing "txnId" yields its "message". Unlike the send
        /// step, this action does not overwrite the session transaction id.
        /// </summary>
        [HttpPost]
        public IActionResult AlternetOTPverify(string name, string email)
        {
            string aadhaarNo1 = name;
            string checkotpvalue = "";
            string checkotpvalue1 = "";
            if (aadhaarNo1 != null)
            {
                var newValues = Task.Run(async () =>
                {
                    string aadhaarNo = await SendHttpRequestAsyncalternetverifyopd(aadhaarNo1, "encryptiondsedd");
                    return aadhaarNo;
                });
                newValues.Wait();
                checkotpvalue = newValues.Result;
                // A response without "txnId" leaves checkotpvalue1 empty, so the raw helper text
                // is returned below.
                if (checkotpvalue.Contains("txnId"))
                {
                    JObject responseProperties3 = JObject.Parse(checkotpvalue);
                    string message = responseProperties3["txnId"].ToString();
                    checkotpvalue1 = responseProperties3["message"].ToString();

                }
            }

            // This is an exact text match. Only the linked-success message is turned into "New" or
            // "Old", and every other message passes through unchanged.
            if (checkotpvalue1 == "Mobile number is now successfully linked to your Account")
            {
                // A missing "abhanumberpresentornot" flag counts as not "New", so the reply is
                // "Old".
                if ((HttpContext.Session.GetString("abhanumberpresentornot") ?? "") == "New")
                {
                    checkotpvalue1 = "New";
                }
                else
                {
                    checkotpvalue1 = "Old";
                }
            }
            if (checkotpvalue1.ToString() == "")
            {
                checkotpvalue1 = checkotpvalue.ToString();
            }

            return Content(checkotpvalue1.ToString());


        }

        /// <summary>
        /// Does nothing and returns "" when no token is set. Otherwise it posts an OTP
        /// authentication request with the mobile-verify scope, using the session transaction id
        /// from the send step. A non-success status also returns "", so callers cannot tell it
        /// apart from having no token.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncalternetverifyopd(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";
            try
            {


                if (Global.Sessionmastername != "")
                {


                    var ip = Global.publicipaddress;
                    string aadhaar1 = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    // The entered value is passed through Valnelor together with
                    // Global.publicipaddress, and the result is what is sent as otpValue.
                    string nvjtmjfg = Valnelor(aadhaar1, ip);
                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    var Apibaseurlpatient = Global.enrollmentauthbyabdmapiworkglobal;




                    using (var client = new HttpClient())
                    {
                        var requestBody = new
                        {

                            scope = new[] {
        "abha-enrol",
        "mobile-verify"
    },


                            authData = new
                            {
                                authMethods = new[] {
            "otp"
        },
                                otp = new
                                {
                                    timeStamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                                    txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? "").ToString(),
                                    otpValue = nvjtmjfg.ToString()
                                }
                            }


                        };
                        var jsonContent = Newtonsoft.Json.JsonConvert.SerializeObject(requestBody);
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        // Uses Sessiontokevalues, which was set from the global token a few lines
                        // above, so both hold the same value here.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                        var response = await client.PostAsync(Apibaseurlpatient, content);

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
        /// "name" carries the mobile number. If it matches the number already in session under
        /// "abdmcheckmobilenumber", the reply is "Same" and no OTP is requested. When name is null,
        /// neither branch runs: the missing session value becomes "", which never equals null, so
        /// the reply is "".
        /// </summary>
        [HttpPost]
        public IActionResult AlternetsendOTP(string name, string email)
        {
            string aadhaarNo1 = name;
            string checkotpvalue = "";
            string checkotpvalue1 = "";
            if ((HttpContext.Session.GetString("abdmcheckmobilenumber") ?? "") == aadhaarNo1)
            {
                checkotpvalue1 = "Same";
            }
            else if (aadhaarNo1 != null)
            {
                var newValues = Task.Run(async () =>
                {
                    string aadhaarNo = await SendHttpRequestAsyncalternetopd(aadhaarNo1, "encryptiondsedd");
                    return aadhaarNo;
                });
                newValues.Wait();
                checkotpvalue = newValues.Result;
                // On success the response carries a new transaction id. That id is saved so
                // AlternetOTPverify sends it with the OTP.
                if (checkotpvalue.Contains("txnId"))
                {
                    JObject responseProperties3 = JObject.Parse(checkotpvalue);
                    string message = responseProperties3["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", message);
                    checkotpvalue1 = responseProperties3["message"].ToString();

                }
            }

            if (checkotpvalue1.ToString() == "")
            {
                checkotpvalue1 = checkotpvalue.ToString();
            }

            return Content(checkotpvalue1.ToString());


        }

        /// <summary>
        /// Always refreshes the token first, then posts an OTP request with a mobile login hint. It
        /// returns the body on success, the reason phrase on a non-success status, and "Error: "
        /// plus the message for exceptions inside the try.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncalternetopd(string aadhaarno, string encryptiondsedd)
        {
            string responcontddd = "";

            // The token fetch sits outside the try. An exception from it surfaces from Wait as an
            // AggregateException and propagates out, instead of becoming an "Error: " string.
            var newValuesacessToken = Task.Run(async () =>
            {
                string aadhaarNo = await GetAccessAsync();
                return aadhaarNo;
            });
            newValuesacessToken.Wait();
            string responcontdddgg = newValuesacessToken.Result;
            if (responcontdddgg.Contains("accessToken"))
            {
                JObject responsePropertiesssd = JObject.Parse(responcontdddgg);
                string accessToken11 = responsePropertiesssd["accessToken"].ToString();
                Global.Sessionmastername = accessToken11;
                Sessiontokevalues = accessToken11;
                string expiresIn11 = responsePropertiesssd["expiresIn"].ToString();
            }
            try
            {
                if (Global.Sessionmastername != "")
                {
                    var ip = Global.publicipaddress;
                    string aadhaar1 = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    // The mobile number is passed through Valnelor with Global.publicipaddress,
                    // and the result is sent as loginId.
                    string nvjtmjfg = Valnelor(aadhaar1, ip);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    var Apibaseurlpatient = Global.requestotpapiworkglobal;
                    using (var client = new HttpClient())
                    {
                        var requestBody = new
                        {
                            txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? "").ToString(),
                            scope = new[] { "abha-enrol", "mobile-verify" },
                            loginHint = "mobile",
                            loginId = nvjtmjfg.ToString(),
                            otpSystem = "abdm"
                        };

                        var jsonContent = Newtonsoft.Json.JsonConvert.SerializeObject(requestBody);
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                        var response = await client.PostAsync(Apibaseurlpatient, content);

                        if (response.IsSuccessStatusCode)
                        {
                            responcontddd = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            dictResp.Add("Error Code:", response.StatusCode.ToString());
                            dictResp.Add("Erro: ", response.ReasonPhrase);
                            // The reason phrase, for example "Bad Request", contains no "txnId".
                            // AlternetsendOTP therefore returns it to the client unchanged.
                            responcontddd = response.ReasonPhrase;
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



    }

}
