/*
 * Serves the reception screen's dropdown data and the ABHA address and card steps. Dropdown
 * helpers each open their own SQL connection, run one fixed query (a few filtered by the logged-in
 * user's department from Global.userdepartmentassigne) and turn rows into SelectListItem lists,
 * while FillCity1 returns one looked-up rate as JSON. The ABHA actions call remote endpoints with
 * a bearer token from Global.Sessionmastername, and they chain through the session key
 * "oldtxtidSessionmastername": each response's txnId is saved there and sent with the next
 * request. The card download stores image bytes under the session key "savedImage.jpg", which
 * DisplayImage and DownloadImage then read.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using System.Net;
using System.Net.Http;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;
using System.IO;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;

namespace WebApplication1.Controllers
{
    public partial class ReceptionController : Controller
    {
        /// <summary>
        /// Looks up the rate of one item, chosen by state as its id, in the table that matches
        /// Department, and returns it as a JSON list whose entries carry the rate as both Text and
        /// Value. For example, state 12 with "Imaging" reads tblradiologymaster row Id 12 with
        /// Status '1' and returns its Rate. If no row matches, the result is an empty JSON array.
        /// </summary>
        public JsonResult FillCity1(int state, string Department)
        {
            // Every branch except the doctor timetable one filters on zipsastatus, and this fixed
            // "N" is the only value it is ever compared with.
            string zipsaStatus = "N";
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            List<SelectListItem> rates = new List<SelectListItem>();
            string department = Department.ToString();
            // Read for each call, so the three Post Charge style branches only see charges whose
            // Statusdepartment equals the current user's department.
            string userDepartment = $"{Global.userdepartmentassigne}";
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "";
                // The department match is exact and case-sensitive. "Post Charge",
                // "PhysioTherapy", "Day Care" and "CGHS" all read tblchargmaster and differ only
                // in the Status1 code, which is 0, 2, 1 and 4 in that order.
                if (department == "Pathology")
                {
                    query = "select  t.status6  as 'codes',t.Test_Id as 'id',t.Test_name as 'Name',t.remark as 'Rate' from test_master t  where t.status=0 and t.Test_Id=@id  and t.zipsastatus=@zipsastatus  order by t.Test_ID asc";
                }
                else if (department == "Imaging")
                {
                    query = "Select distinct t.status5 as 'codes', t.Id as 'id',t.Radiology as 'Name',t.Rate,t1.Radiologytypemaster as 'kk' from tblradiologymaster t inner join tblradiologytypemaster t1 on(t.Status1=t1.id) where t.Status='1' and t.Id=@id  and t.zipsastatus=@zipsastatus";
                }
                else if (department == "Post Charge")
                {
                    query = "select distinct status5 as 'codes', id,Categoryname,Subcategory,chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='0' and id=@id  and Status6='1'  and Statusfi1!='0' and zipsastatus=@zipsastatus and Statusdepartment=@department";
                }
                else if (department == "PhysioTherapy")
                {
                    query = "select distinct status5 as 'codes', id,Categoryname,Subcategory,chargname,chargamount  as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='2' and id=@id   and Status6='1'  and Statusfi1!='0' and zipsastatus=@zipsastatus and Statusdepartment=@department";
                }
                else if (department == "Day Care")
                {
                    query = "select distinct status5 as 'codes', id,Categoryname,Subcategory,chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='1' and id=@id   and Status6='1'  and Statusfi1!='0' and zipsastatus=@zipsastatus and Statusdepartment=@department";
                }
                else if (department == "CGHS")
                {
                    query = "select distinct status5 as 'codes', id,Categoryname,Subcategory,chargname,chargamount as 'Rate',Status5 as 'code' from tblchargmaster where status='0' and Status1='4' and id=@id  and Status6='1'  and Statusfi1!='0' and zipsastatus=@zipsastatus and Statusdepartment=@department";
                }
                else
                {
                    // Any other department string, including an empty one, falls through to the
                    // doctor timetable lookup, where id is a doctortimetableid and the rate comes
                    // from t2.Status3.
                    query = "select distinct t2.doctortimetableid as 'id',concat(t1.Name,'-',t2.starttime,'-',t2.endtime) as 'Name',t2.Status3 as 'Rate',t2.Status4 as 'Revisit',t2.Status1 as 'RegDay',t2.Status7 as 'Emer' from tbltreatmentmapping t inner join  tblteacherreg t1  on (t.doctorid=t1.RegNO) inner join tbldoctortimetable t2  on(t.doctorid=t2.doctorid) where  t2.doctortimetableid=@id";
                }
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    // All three parameters are added whatever the branch, and SQL Server accepts
                    // parameters that a query never names. The id is sent as text, so state 7 is
                    // sent as "7".
                    cmd.Parameters.AddWithValue("@id", state.ToString());
                    cmd.Parameters.AddWithValue("@zipsastatus", zipsaStatus);
                    cmd.Parameters.AddWithValue("@department", userDepartment);
                    cmd.Connection = con;
                    con.Open();
                    SqlDataReader sdr = cmd.ExecuteReader();
                    // Each returned row adds one item, so a query that matches more than one row
                    // returns several rates in reader order.
                    while (sdr.Read())
                    {
                        rates.Add(new SelectListItem
                        {
                            Text = sdr["Rate"].ToString(),
                            Value = sdr["Rate"].ToString()
                        });
                    }
                    con.Close();
                }
            }
            return Json(rates);
        }

        /// <summary>
        /// Builds one list from two sources: active treatments of the user's department, ordered by
        /// name, followed by the a101 heads of that department whose STATUSCODE1 is not '2'. Both
        /// kinds use the row id as Value, so the two groups can share values.
        /// </summary>
        private List<SelectListItem> PopulateFruits()
        {
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            List<SelectListItem> items = new List<SelectListItem>();
            string userDepartment = $"{Global.userdepartmentassigne}";
            // Each query has its own empty catch. A failure in the first still lets the second
            // run, and a failure partway through reading keeps the items already added, so errors
            // show up only as a shorter list.
            try
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    string query = "select Id 'ID',Treatmentname ,Description 'Description'  from tbltreatmentmaster where status = 0 and Statusdepartment = @department  order by Treatmentname";
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Parameters.AddWithValue("@department", userDepartment);
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd.Connection = con;
                        using (SqlDataReader sdr = cmd.ExecuteReader())
                        {
                            while (sdr.Read())
                            {
                                items.Add(new SelectListItem
                                {
                                    Text = sdr["Treatmentname"].ToString(),
                                    Value = sdr["id"].ToString()
                                });
                            }
                        }
                        con.Close();
                    }
                }
            }
            catch
            {
            }
            // The second query opens a new connection because the first one was disposed when its
            // using block ended.
            try
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    string query = "select id, headname as 'Name' from a101 where status1 = '0' and status2 = '0'  and Statusdepartment = @department and STATUSCODE1!='2'";
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Parameters.AddWithValue("@department", userDepartment);
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd.Connection = con;
                        using (SqlDataReader sdr = cmd.ExecuteReader())
                        {
                            while (sdr.Read())
                            {
                                items.Add(new SelectListItem
                                {
                                    Text = sdr["Name"].ToString(),
                                    Value = sdr["id"].ToString()
                                });
                            }
                        }
                        con.Close();
                    }
                }
            }
            catch
            {
            }
            return items;
        }

        /// <summary>
        /// Returns only a placeholder item, "Select Doctor Name" with value "0", so a doctor
        /// dropdown starts with a choice the caller can treat as nothing selected.
        /// </summary>
        private List<SelectListItem> PopulateFruitsnew()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            try
            {
                items.Add(new SelectListItem
                {
                    Text = "Select Doctor Name".ToString(),
                    Value = "0".ToString()
                });
            }
            catch
            {
            }
            return items;
        }

        /// <summary>
        /// Lists insurance companies whose Status1 is '2', leaving out rows whose name is just ".".
        /// With no try/catch, a database error reaches the caller.
        /// </summary>
        private List<SelectListItem> insurancecompnaydropdown()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select distinct insurencerid,insurencecompnayname from insurencecompanydetails where Status1='2' and insurencecompnayname!='.'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem
                            {
                                Text = sdr["insurencecompnayname"].ToString(),
                                Value = sdr["insurencerid"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }

        /// <summary>
        /// Lists active TPA companies (Status '0') that are linked through companyandtypid to at
        /// least one insurance row with Status1 '2'. The join repeats a company once for each
        /// matching insurance row, and distinct collapses those repeats into one item.
        /// </summary>
        private List<SelectListItem> tpamasterdropdown()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select distinct t.id,t.Companyname from tbltpamaster t inner join insurencecompanydetails t1 on (t.id=t1.companyandtypid) where t.Status='0' and t1.Status1='2'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Companyname"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }

        /// <summary>
        /// Lists the active government schemes (status '0') as patient types, with the scheme name
        /// as Text and its id as Value.
        /// </summary>
        private List<SelectListItem> Patienttypedropdown()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = " select distinct id, scheam FROM a10govermentscheame where status = '0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem
                            {
                                Text = sdr["scheam"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }

        /// <summary>
        /// Lists the active TPA company master entries (Status '0'), with id as Value and
        /// Companyname as Text.
        /// </summary>
        private List<SelectListItem> companynamedropdown()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select distinct id,Companyname from tbltpacompanymaster where Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Companyname"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }

        /// <summary>
        /// Builds the gender list in code rather than from the database. The loop runs for i of 1
        /// and 2, giving "Male" with value "1" and "Female" with value "2".
        /// </summary>
        private static List<SelectListItem> PatientGenderdetailsd()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            try
            {
                for (int i = 1; i < 3; i++)
                {
                    if (i == 1)
                    {
                        items.Add(new SelectListItem { Text = "Male".ToString(), Value = "1".ToString() });
                    }
                    else if (i == 2)
                    {
                        items.Add(new SelectListItem { Text = "Female".ToString(), Value = "2".ToString() });
                    }
                    else if (i == 3)
                    {
                        items.Add(new SelectListItem { Text = "General".ToString(), Value = "3".ToString() });
                    }
                }
            }
            catch
            {
            }
            return items;
        }

        /// <summary>
        /// Lists the active referring doctors (status '1' and DoctorType 'Ref') for the referral
        /// dropdown, with Dr_id as Value.
        /// </summary>
        private List<SelectListItem> drrefrencedropdown()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select Dr_id,Dr_name from tbldr_profile where status='1' and DoctorType='Ref'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Dr_name"].ToString(),
                                Value = sdr["Dr_id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }

        /// <summary>
        /// Returns the card image that the card download action stored in the session, sent inline
        /// as JPEG. Until that action has run in the same session, it returns 404.
        /// </summary>
        public IActionResult DisplayImage()
        {
            if (HttpContext.Session.TryGetValue("savedImage.jpg", out byte[] imageBytes))
            {
                return File(imageBytes, "image/jpeg");
            }
            return NotFound();
        }

        /// <summary>
        /// Returns the same session bytes as DisplayImage, but as a generic binary type with a file
        /// name, so the browser saves "savedImage.jpg" instead of showing it.
        /// </summary>
        public IActionResult DownloadImage()
        {
            if (HttpContext.Session.TryGetValue("savedImage.jpg", out byte[] imageBytes))
            {
                return File(imageBytes, "application/octet-stream", "savedImage.jpg");
            }
            return NotFound();
        }

        /// <summary>
        /// Fetches the ABHA card image from the configured URL, keeps the bytes in the session for
        /// DisplayImage and DownloadImage, and also returns them as Base64 in JSON for direct
        /// display.
        /// </summary>
        [HttpGet]
        public async Task<JsonResult> SendHttpRequestAsyndownloadabhacarddetailsd(string accessddd)
        {
            HttpClient client = new HttpClient();
            string url = Global.accountabhacardapiworkglobal;
            // Two tokens are sent: the X-Token header carries the user token kept in the session
            // under "XtokenSessionmastername", and Authorization carries the shared token from
            // Global.Sessionmastername.
            client.DefaultRequestHeaders.Add("X-Token", "Bearer " + HttpContext.Session.GetString("XtokenSessionmastername"));
            client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
            // UTC time in ISO 8601 form with milliseconds and a trailing Z. REQUEST-ID is a new
            // GUID on every call.
            client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Global.Sessionmastername);
            // ServicePointManager is a static, process-wide setting, so this line changes it for
            // the whole application, not just for this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
            HttpResponseMessage response = await client.GetAsync(url);
            // A non-success status throws HttpRequestException here, which nothing in this method
            // catches, so the session image is left as it was.
            response.EnsureSuccessStatusCode();
            byte[] imageBytes = await response.Content.ReadAsByteArrayAsync();
            string base64Image = Convert.ToBase64String(imageBytes);
            // Stores the raw bytes rather than the Base64 text, because the two image actions
            // return those bytes as they are.
            HttpContext.Session.Set("savedImage.jpg", imageBytes);
            ViewBag.Base64Image = base64Image;
            return Json(new { success = true, base64Image = base64Image });
        }

        /// <summary>
        /// Asks the remote service for suggested ABHA addresses and returns them as dropdown items.
        /// An empty response gives an empty list, and a 401 gives the error text itself as JSON.
        /// </summary>
        [HttpPost]
        public IActionResult Verifyabhaaddresssuggestion(string name, string email)
        {
            string response = "";
            List<string> addresses = null;
            List<SelectListItem> items = new List<SelectListItem>();
            // Blocks on the async call with .Result. GetEnrollmentSuggestionAsync returns "" when
            // no global token is set, which skips all parsing below.
            response = GetEnrollmentSuggestionAsync().Result;
            if (response != "")
            {
                // Matches the exact text that GetEnrollmentSuggestionAsync builds from the
                // exception message of EnsureSuccessStatusCode for a 401 reply.
                if (response == "Error: Response status code does not indicate success: 401 (Unauthorized).")
                {
                    return Json(response);
                }
                JObject json = JObject.Parse(response);
                // The new txnId replaces the stored one, so the next enrollment call (here or in
                // SendHttpRequestAsyncVerifyFinalabhaaddress) carries this transaction.
                string txnId = json["txnId"].ToString();
                HttpContext.Session.SetString("oldtxtidSessionmastername", txnId);
                JObject addressJson = JObject.Parse(response);
                string addressList = addressJson["abhaAddressList"].ToString();
                List<string> list = JsonConvert.DeserializeObject<List<string>>(addressList);
                // Example: ["a@abdm","b@abdm"] joins to "a@abdm, b@abdm" and splits back to
                // "a@abdm" and " b@abdm". Each piece is used as it is, including the space that
                // followed the comma, as both Text and Value.
                string joined = string.Join(", ", list);
                addresses = joined.Split(',').ToList();
                for (int i = 0; i < addresses.Count; i++)
                {
                    items.Add(new SelectListItem
                    {
                        Text = addresses[i],
                        Value = addresses[i]
                    });
                }
            }
            return Json(items);
        }

        /// <summary>
        /// Calls the enrollment suggestion endpoint and returns its JSON body, re-indented. It
        /// returns "" when Global.Sessionmastername is empty, and "Error: " plus the message when
        /// the HTTP call fails.
        /// </summary>
        public async Task<string> GetEnrollmentSuggestionAsync()
        {
            string result = "";
            using (HttpClient client = new HttpClient())
            {
                // Copies the global token into Sessiontokevalues before the request is built.
                if (Global.Sessionmastername != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;
                    try
                    {
                        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, Global.enrollmentsuggestionpiworkglobal);
                        // Sends the txnId saved by the previous step, or an empty header value if
                        // none has been saved in this session.
                        request.Headers.Add("Transaction_Id", (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? "").ToString());
                        request.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        request.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        request.Headers.Add("Authorization", "Bearer " + Global.Sessionmastername);
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                        HttpResponseMessage response = await client.SendAsync(request);
                        response.EnsureSuccessStatusCode();
                        string content = await response.Content.ReadAsStringAsync();
                        // Parsing and then serializing again only changes the formatting. A body
                        // that is not valid JSON throws here, and the HttpRequestException catch
                        // does not handle that.
                        object parsed = JsonConvert.DeserializeObject(content);
                        result = JsonConvert.SerializeObject(parsed, Formatting.Indented);
                    }
                    catch (HttpRequestException ex)
                    {
                        // Only HttpRequestException is turned into text. Callers tell errors apart
                        // by this "Error: " prefix.
                        return "Error: " + ex.Message;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Submits the chosen ABHA address (the name form field) and returns the preferred address
        /// from the reply. If the reply has no txnId, the raw response text is returned instead.
        /// </summary>
        [HttpPost]
        public IActionResult VerifyFinalabhaaddress(string name, string email)
        {
            string abhaAddress = name;
            string response = "";
            string result = "";
            if (abhaAddress != null)
            {
                // Runs the async request on a thread pool thread and waits for it, so this
                // synchronous action gets the string result.
                Task<string> task = Task.Run<string>(async () =>
                {
                    string value = await SendHttpRequestAsyncVerifyFinalabhaaddress(abhaAddress, "encryptiondsedd");
                    return value;
                });
                task.Wait();
                response = task.Result;
                // A plain text check decides whether the reply is treated as JSON. Status names
                // such as "BadRequest" and "Error: ..." strings do not contain "txnId", so they go
                // to the fallback below.
                if (response.Contains("txnId"))
                {
                    JObject json = JObject.Parse(response);
                    string txnId = json["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", txnId);
                    result = json["preferredAbhaAddress"].ToString();
                }
            }
            // When nothing was parsed, the raw response is returned. With a null address, response
            // is still "", so the result is empty content.
            if (result.ToString() == "")
            {
                result = response.ToString();
            }
            return Content(result.ToString());
        }

        /// <summary>
        /// Posts the chosen address, the saved txnId and preferred "1" to the enrollment address
        /// endpoint. It returns the body on success, the status code name on failure, "" when no
        /// global token is set, and "Error: " plus the message on any exception.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncVerifyFinalabhaaddress(string aadhaarno, string encryptiondsedd)
        {
            string result = "";
            try
            {
                if (Global.Sessionmastername != "")
                {
                    string publicKey = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9Nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1AayfZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7irDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkNergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXuiwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3o/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAlsIzQpnSVDUVEzv17grVAw078CAwEAAQ==";
                    string abhaAddress = aadhaarno.ToString();
                    Sessiontokevalues = Global.Sessionmastername;
                    // Called with the address and the embedded public key before the request is
                    // built. The body below still sends the address as it was received.
                    Valnelor(abhaAddress, publicKey);
                    string url = Global.enrollmentabhaaddressapiworkglobal;
                    using (HttpClient client = new HttpClient())
                    {
                        // The txnId from the last step links this request to the earlier
                        // suggestion call, and preferred "1" asks for this address to be marked as
                        // preferred.
                        string body = JsonConvert.SerializeObject(new { txnId = (HttpContext.Session.GetString("oldtxtidSessionmastername") ?? ""), abhaAddress = abhaAddress, preferred = "1" });
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Global.Sessionmastername);
                        StringContent content = new StringContent(body, Encoding.UTF8, "application/json");
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                        HttpResponseMessage response = await client.PostAsync(url, content);
                        // A non-success reply does not throw here. For example, a 400 reply gives
                        // the text "BadRequest", and callers pass that on as it is.
                        if (response.IsSuccessStatusCode)
                        {
                            result = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            result = response.StatusCode.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch handles every exception type, unlike the one in
                // GetEnrollmentSuggestionAsync.
                return "Error: " + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Renders the card download view. The card bytes themselves come from
        /// SendHttpRequestAsyndownloadabhacarddetailsd.
        /// </summary>
        [HttpPost]
        public IActionResult DownloadABDMCard()
        {
            return View();
        }

        /// <summary>
        /// Same flow as VerifyFinalabhaaddress, but sends the address to the OTP request step. On
        /// success it returns the reply's "message" field and saves its txnId for the next step.
        /// </summary>
        [HttpPost]
        public IActionResult verifySendabhaREQUESTOTP(string name, string email)
        {
            string abhaAddress = name;
            string response = "";
            string result = "";
            if (abhaAddress != null)
            {
                Task<string> task = Task.Run<string>(async () =>
                {
                    string value = await SendHttpRequestAsyncverifySendabhaREQUESTOTP(abhaAddress, "encryptiondsedd");
                    return value;
                });
                task.Wait();
                response = task.Result;
                // A reply without "txnId" leaves result empty, so the raw response text is
                // returned below.
                if (response.Contains("txnId"))
                {
                    JObject json = JObject.Parse(response);
                    string txnId = json["txnId"].ToString();
                    HttpContext.Session.SetString("oldtxtidSessionmastername", txnId);
                    result = json["message"].ToString();
                }
            }
            // With a null address or an unrecognised reply, the caller gets response unchanged,
            // which is "" in the null case.
            if (result.ToString() == "")
            {
                result = response.ToString();
            }
            return Content(result.ToString());
        }
    }
}
