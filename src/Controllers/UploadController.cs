/*
 * Lists health records held in the [19abdmpriscriptiondetailsdfi] table and pushes a chosen one to
 * a health-record gateway by linking it as a care context to the patient's ABHA number and
 * address. UploadRecord reads the rows, with patient details and an upload status, for the view.
 * Uploadrecordabdm drives one upload: it marks the row status 1, clears waiting callbacks, selects
 * the row again, derives a counter and care-context reference, and calls
 * LinkContextenctPriscription. It then writes status 5 on success or 0 on failure and redirects to
 * the list. The link helpers first fetch a bearer token through GetAccessAsync and keep it in
 * Global.Sessionmastername, which the acknowledgement helper reuses; every helper returns a status
 * word or body, an empty string, or "Error: " plus the exception message instead of throwing.
 * Values pass between these steps through controller fields, so each row's fields must be set
 * before the link call that reads them.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Hosting;
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using WebApplication1.Models;
using System.Text;
using System.Drawing.Imaging;
using Microsoft.Extensions.Configuration;
using System.Net.Http;
using System.Text.Json;
using Org.BouncyCastle.Security;
using System.Net.Mail;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Linq;
using System.Net.Mime;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace WebApplication1.Controllers
{
    [SessionCheck]
    public partial class UploadController : Controller
    {


        /// <summary>
        /// Used here only to read the "DatabaseConnection" connection string for every query.
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Bearer token for the current request, copied from Global.Sessionmastername just before
        /// each gateway call.
        /// </summary>
        string Sessiontokevalues = "";
        string checkonebyoneornot = "0";
        string priscriptiontypeldld = "";
        string finalpatientmasterautoiddeta = "";
        string pdfbytefepriscriptionrecorfdFinalpdfonle = "";
        string Lastabdmfinalnoumnddd = "";
        string RamConsentid = "";
        string RamRequestid = "";
        string Ramcarecontextid = "";
        string belderenglobalcallbackid = "";
        string encryptionrecrodfrombundales = "";
        /// <summary>
        /// The care-context reference as finally sent.
        /// SendHttpRequestAsyncLinkContextenctPriscription writes it, and Uploadrecordabdm saves
        /// whatever it holds into patientautoidcomnile after the attempt.
        /// </summary>
        string finalabdpatientmasteridseocndvalues = "";
        /// <summary>
        /// The row's patientautoidcomnile value, the base to which the upload counter is appended
        /// when the reference is built.
        /// </summary>
        string finalabdpatientmasteridseocndvaluesnew = "";
        string finalencryptionrecord = "";
        string gendrfirst = "";
        string namefirst = "";
        string noncepublickeyusedforsendrecrodphr = "";
        string pdfbyteforfinalpdfreportdiagnosis = "";
        string prescriptionfinaltypeupload = "";
        /// <summary>
        /// Outcome of one link attempt as read by Uploadrecordabdm: "Yes" or "FinalYes" counts as
        /// uploaded, and any other value, including the "No" set before the call, counts as failed
        /// and is stored in typeb.
        /// </summary>
        string prescriptionfinaltypeuploadstatusdone = "";
        /// <summary>
        /// The row's upload counter as text; "0" means the base reference is sent without a suffix.
        /// </summary>
        string thisabdmnumbercheckactulacontextnodd = "";
        string x5009publickeyusedforsendrecrodphr = "";
        string yeardfirst = "";
        // The health-information request this upload answers (its transaction, consent, push
        // address and key material) and the care-context reference of the row being sent.
        string finalabdpatientmasterid = "";
        string receivephrbundaleapiworkglobal = "";
        string receivephrbundaleconsentrequestidsecomndmaste = "";
        string receivephrbundaleReceivnnonceapiworkglobal = "";
        string receivephrbundalereceiveconsentrefrencedetisld = "";
        string receivephrbundalereceivepublkicapiworkglobal = "";
        string receivephrbundaleTransactionmaster = "";
        string receivetimestampafterworkingdatapush = "";
        /// <summary>
        /// The configuration comes from dependency injection; nothing else is set up here, so every
        /// other field starts empty for each new controller instance.
        /// </summary>
        public UploadController(IConfiguration configuration)
        {  
            _configuration = configuration;   
        }



       
        /// <summary>
        /// Fills fruit.Fillrecordopdcollectionreport with one entry per row that has an ABHA number
        /// and a status no higher than 5, and returns the view with it.
        /// </summary>
        public IActionResult UploadRecord(Priscription fruit)
        {

            try
            {

                var startdate1 = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                string connectionString = _configuration.GetConnectionString("DatabaseConnection");

             // Status 0 shows as "Not Upload", 5 as "Upload", and any other value, such as the
             // in-progress 1, also as "Not Upload". The rows from the joins are made distinct
             // before they are returned.
             string query22 = "select distinct t.id,t.prescriptiontype, t.patientautoid,t.patientmasterid,t2.[20newrecord5] as 'goudno',t1.opdnoipdno,t1.remark,t2.Patientname,t1.abhaaddress as 'voteridcard',t1.abhanumber as 'pancard',(case when t.statustype='0' then 'Not Upload' when t.statustype='5' then 'Upload' else 'Not Upload' end ) as 'Status' from [19abdmpriscriptiondetailsdfi] t inner join tblreception_detail t1 on (t.patientmasterid=t1.rep_detailid) inner join tblreception t2 on (t1.repid=t2.repid) where t.statustype<='5'  and t1.abhanumber!=''";



                List<Priscription> bindingrecordzero = new List<Priscription>();
                using (SqlConnection conzero = new SqlConnection(connectionString))
                {
                    SqlCommand commandzero = new SqlCommand(query22, conzero);
                    conzero.Open();
                    SqlDataReader readzero = commandzero.ExecuteReader();
                    while (readzero.Read())
                    {
                        Priscription neww = new Priscription();
                        // Convert.ToInt32 throws on an empty or non-numeric id or patientmasterid;
                        // the empty catch below then skips the assignment after the loop, so the
                        // view gets fruit without a list.
                        neww.Patietnautoidsecond = Convert.ToInt32(readzero["id"].ToString());
                        neww.ABHAhittypename = readzero["prescriptiontype"].ToString();
                        neww.Patietnautoid = Convert.ToInt32(readzero["patientmasterid"].ToString());
                        neww.ABHAPatietnautoid = readzero["patientautoid"].ToString();
                        neww.ComUhidno = readzero["goudno"].ToString();
                        // An empty or non-numeric OPD/IPD number is read as 0 for that row.
                        int.TryParse(readzero["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        neww.OPDOpdno = opdnoipdnovalue;
                        neww.paymenttype = readzero["remark"].ToString();
                        neww.ComPatientName = readzero["Patientname"].ToString();
                        // The aliases are crossed: the column named pancard carries abhanumber and
                        // voteridcard carries abhaaddress, so ABHAName holds the number and
                        // ABHANumberabha the address.
                        neww.ABHAName = readzero["pancard"].ToString();
                        neww.ABHANumberabha = readzero["voteridcard"].ToString();
                        neww.ABHAStatus = readzero["Status"].ToString();
                        bindingrecordzero.Add(neww);

                    }

                    // The list is attached only after every row has been read without error.
                    fruit.Fillrecordopdcollectionreport = bindingrecordzero;
                }
            

            }
            catch { }

            // Reached on success and after any swallowed error alike, so the page always renders.
            return View(fruit);
        }

        /// <summary>
        /// Acknowledges a health-information request by posting its transaction id with session
        /// status ACKNOWLEDGED and echoing the request id. It uses the stored token and fetches
        /// none itself. Returns "OK" on HTTP 200, an empty string on any other status or when no
        /// token is stored, and "Error: " plus the message if the call throws.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkonrequestrecroddContextenct(string requestiddd, string trasactionmasteid)
        {
            string responcontddd = "";
            try
            {
                // With no stored token the request is skipped and the method returns an empty
                // string.
                if ((Global.Sessionmastername) != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string url = Global.receivehiponrequestapiworkglobal;

                    using (HttpClient client = new HttpClient())
                    {



                        // Produces
                        // {"hiRequest":{"transactionId":...,"sessionStatus":"ACKNOWLEDGED"},"response":{"requestId":...}}.
                        string jsonRequest = JsonConvert.SerializeObject(new
                        {

                            hiRequest = new
                            {
                                transactionId = trasactionmasteid,
                                sessionStatus = "ACKNOWLEDGED"
                            },
                            response = new
                            {
                                requestId = requestiddd
                            }

                        }); 

                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        // Each call sends a fresh GUID as its own REQUEST-ID, separate from the
                        // requestId echoed in the body.
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                      
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var content = new StringContent(jsonRequest, System.Text.Encoding.UTF8, "application/json");


                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls13;

                        HttpResponseMessage respons = await client.PostAsync(url, content);



                        // Only exactly 200 counts. The body is read but then replaced by the
                        // status name, so the caller receives "OK", not the response text.
                        if (respons.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            responcontddd = await respons.Content.ReadAsStringAsync();
                            responcontddd = (respons.StatusCode).ToString();
                        }
                        else
                        {
                            dictResp.Add("Error Code:", (respons.StatusCode).ToString());
                            dictResp.Add("Erro: ", respons.ReasonPhrase);

                        }

                    }
                }
            }

            catch (Exception ex)
            {

                // Network, TLS and serialization failures all end here, so callers must check for
                // the "Error: " prefix.
                return "Error: " + ex.Message;
            }

            return responcontddd;
        }



        /// <summary>
        /// Requests a gateway session token. On any 2xx it returns the raw response body, which the
        /// link helpers search for "accessToken" and "expiresIn". It returns an empty string on
        /// other statuses and "Error: " plus the message if the call throws.
        /// </summary>
        public async Task<string> GetAccessAsync()
        {
            string responcontddd = "";

            try
            {
                Dictionary<string, string> dictResp = new Dictionary<string, string>();
                string url = Global.SMSapiworkglobal;

                using (HttpClient client = new HttpClient())
                {



                    // The body carries requestId, requestPass and the grant type taken from
                    // Global.grantTypework.
                    string jsonRequest = JsonConvert.SerializeObject(new
                    {

                        requestId = "YOUR_CLIENT_ID",
                        requestPass = "YOUR_CLIENT_SECRET",
                        grantType = Global.grantTypework
                    });

                    // This call sends no Authorization header because it is the one that obtains
                    // the token.
                    client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                    // Like the other calls, this timestamp is sent in UTC with a literal Z.
                    client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());


                    var content = new StringContent(jsonRequest, System.Text.Encoding.UTF8, "application/json");


                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls13;

                    HttpResponseMessage respons = await client.PostAsync(url, content);

                    // Any 2xx counts here, unlike the exact-status checks in the other helpers.
                    if (respons.IsSuccessStatusCode)
                    {
                        responcontddd = await respons.Content.ReadAsStringAsync();

                    }
                    else
                    {
                        dictResp.Add("Error Code:", respons.StatusCode.ToString());
                        dictResp.Add("Erro: ", respons.ReasonPhrase);

                    }
                    return responcontddd;

                }
            }
            catch (Exception ex)
            {

                // Callers find no "accessToken" in this text, so the token already stored in
                // Global stays in use.
                return "Error: " + ex.Message;
            }

        }



        /// <summary>
        /// Asks the gateway for a link token for the patient's ABHA number, address, name, gender
        /// and year of birth. It refreshes the bearer token first, and returns "Accepted" on HTTP
        /// 202, an empty string on any other status, and "Error: " plus the message on exceptions.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenctlinktokengenrate(string abhanumber11,string abhaaddress, string patientname,string gender,string yeaderofdate)
        {
            string responcontddd = "";

            // The token call runs on a pool thread and Wait blocks this request's thread until it
            // finishes. The link request below therefore always sees the token from this attempt,
            // if one came back.
            var getcallfirst = Task.Run(async () =>
            {
                var result = await GetAccessAsync();
                return result;
            });

            getcallfirst.Wait();
            string responseBody = getcallfirst.Result;




            // This is a substring test, not a parse. When the text lacks "accessToken", for
            // example an empty string or "Error: ...", the previous Global.Sessionmastername is
            // kept and used below.
            if (responseBody.Contains("accessToken"))
            {

                JObject responseObject = JObject.Parse(responseBody);
                string accessToken = ((object)responseObject["accessToken"]).ToString();
                // Stored in Global as well, so later calls, including the acknowledgement helper,
                // reuse this token without fetching a new one.
                Global.Sessionmastername = accessToken;
                Sessiontokevalues = accessToken;
                string expiresIn = ((object)responseObject["expiresIn"]).ToString();
            }


            try
            {
                // Skipped entirely when no token has ever been stored, which returns an empty
                // string.
                if ((Global.Sessionmastername) != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string url = Global.linktokengenerateapiworkglobal;

                    using (HttpClient client = new HttpClient())
                    {

                        // abhaaddress.ToString() and gender.ToString() throw on null. The catch
                        // below turns that into an "Error: " result before any request is sent.
                        string jsonRequest = JsonConvert.SerializeObject(new

                        {

                            abhanumber = abhanumber11,
                            abhaaddress = abhaaddress.ToString(),
                            name = patientname,
                            gender = gender.ToString(),
                            yearOfBirth = yeaderofdate

                        });



                        // Unlike the token and acknowledgement calls, the link calls also identify
                        // the sending facility with X-HIP-ID.
                        client.DefaultRequestHeaders.Add("X-HIP-ID", Global.xhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        var content = new StringContent(jsonRequest, System.Text.Encoding.UTF8, "application/json");

                        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

                        HttpResponseMessage respons = await client.PostAsync(url, content);

                        // Only 202 Accepted counts as success, and the three assignments leave
                        // "Accepted" as the result.
                        if (respons.StatusCode == System.Net.HttpStatusCode.Accepted)
                        {
                            responcontddd = await respons.Content.ReadAsStringAsync();
                            responcontddd = (respons.StatusCode).ToString();
                            responcontddd = "Accepted";
                        }
                        else
                        {
                            dictResp.Add("Error Code:", (respons.StatusCode).ToString());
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
        /// Links one care context to the patient's ABHA identity. It refreshes the token, builds
        /// the reference from the counter fields set by Uploadrecordabdm, stores it in
        /// finalabdpatientmasteridseocndvalues, and posts the link. The result is the status name
        /// on 2xx and "Error: " plus the message otherwise.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncLinkContextenctPriscription(string abhanumber11, string abhaaddress,string othernumber,string priscriptiondetisldfinal)
        {


            string responcontddd = "";

            var getcallfirst = Task.Run(async () =>
            {
                var result = await GetAccessAsync();
                return result;
            });

            getcallfirst.Wait();
            string responseBody = getcallfirst.Result;




            if (responseBody.Contains("accessToken"))
            {

                JObject responseObject = JObject.Parse(responseBody);
                string accessToken = ((object)responseObject["accessToken"]).ToString();
                Global.Sessionmastername = accessToken;
                Sessiontokevalues = accessToken;
                string expiresIn = ((object)responseObject["expiresIn"]).ToString();
            }



            try
            {
                if ((Global.Sessionmastername) != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();
                  
                    string patientToKenHu = "";

                    // finalabdpatientmasterid must already hold the row's patientautoid; if it is
                    // still empty, the request carries an empty referenceNumber.
                    patientToKenHu = finalabdpatientmasterid.ToString();

                    // This copy is taken before the mapping below, so display, careContextDisplay
                    // and hiType all carry the value exactly as passed in.
                    string carecontext1 = priscriptiondetisldfinal.ToString();


                    if (priscriptiondetisldfinal== "ImmunizationRecord")
                    {

                        priscriptiondetisldfinal = "Immunization Record";

                    }

                    else if(priscriptiondetisldfinal == "Prescription")
                    {
                        
                        priscriptiondetisldfinal = "Prescription";

                    }




                    // The patient reference number is the patientautoid column, loaded into a field
                    // by the caller.
                    string patientcareId = patientToKenHu;
                    string careContextReference = "";

                    // Worked example: with base "PR" and counter "3" the reference is "PR3"; with
                    // counter "0" it is just "PR". Both inner branches give the base unchanged.
                    if (thisabdmnumbercheckactulacontextnodd == "0")
                    {
                        if (finalabdpatientmasteridseocndvalues == "")
                        {
                            careContextReference = finalabdpatientmasteridseocndvaluesnew.ToString();
                        }
                        else

                        {
                            careContextReference = finalabdpatientmasteridseocndvaluesnew.ToString();
                        }

                    }

                    else
                    {

                        careContextReference = finalabdpatientmasteridseocndvaluesnew + thisabdmnumbercheckactulacontextnodd.ToString();

                    }
                      

                   
                    // Kept in the field so the caller can save the reference that was actually
                    // built.
                    finalabdpatientmasteridseocndvalues = careContextReference;

                   
                    // A new REQUEST-ID is made for every link attempt.
                    string requestID = Guid.NewGuid().ToString();


                    using (HttpClient client = new HttpClient())
                    {
                        var requestMessage = new HttpRequestMessage(HttpMethod.Post, Global.linkcarecontextapiworkglobal);

                        requestMessage.Headers.Add("REQUEST-ID", requestID);
                        requestMessage.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        requestMessage.Headers.Add("X-HIP-ID", Global.xhipmasteid.ToString());
                        // The link token is read from the session key XtokenSessionmastername; if
                        // it is missing, an empty header value is sent rather than none.
                        requestMessage.Headers.Add("X-LINK-TOKEN", HttpContext.Session.GetString("XtokenSessionmastername") ?? "");
                        requestMessage.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                        requestMessage.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                        // Produces one patient entry with one care context and count 1, using the
                        // reference built above.
                        var requestBody = new
                        {

                            abhaNumber = abhanumber11,
                            abhaAddress = abhaaddress,
                            patient = new[]
                           {
                               new
                               {
                                   referenceNumber = patientcareId ,
                                   display = carecontext1,
                                   careContexts = new[]
                                   {
                                       new
                                       {
                                           careContextReference = careContextReference,
                                           careContextDisplay = carecontext1
                                          
                                     }
                                   },
                                   hiType =carecontext1,
                                   count = 1
                               }
                           }

                        };

                        string jsonrequestBody = JsonConvert.SerializeObject(requestBody);
                        requestMessage.Content = new StringContent(jsonrequestBody, System.Text.Encoding.UTF8, "application/json");

                        HttpResponseMessage response = await client.SendAsync(requestMessage);
                        // Any non-2xx status throws here and is returned by the catch as "Error: "
                        // plus the HTTP message.
                        response.EnsureSuccessStatusCode();

                        string result = await response.Content.ReadAsStringAsync();
                        responcontddd = result;
                        // The body is discarded in favour of the status name, for example "OK" or
                        // "Accepted".
                        responcontddd = (response.StatusCode).ToString();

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
        /// Runs one upload for the row whose id is uploadmasteautoid and whose patientmasterid is
        /// data1, then always returns to UploadRecord.
        /// </summary>
        public IActionResult Uploadrecordabdm(string data1, string date1, string uploadmasteautoid,string date3, int abhaautoid)
        {
            // data1 must not be null; this call runs before any try block, so a null escapes the
            // action.
            string startdate = data1.ToString();



            string connectionStringcheck = _configuration.GetConnectionString("DatabaseConnection");


            // Cleared so no value from an earlier use of this instance carries into this upload.
            prescriptionfinaltypeupload = "";



            try
            {



                // One connection serves every step below; later steps reopen it if it has been
                // closed.
                using (SqlConnection con = new SqlConnection(connectionStringcheck))
                {

                    con.Open();
                    // make query to get users FROM database
                    string com = "SELECT abhanumber, addressnew,patientautoid,  patientmasterid,bundaldetai,pdfbyte,statuswork   FROM [19abdmpriscriptiondetailsdfi]   WHERE statustype = @StatusType  AND patientmasterid = @PatientId and id = @uploadmasteautoid";




                    using (SqlCommand cmd = new SqlCommand(com, con))
                    {
                        cmd.Parameters.Add("@StatusType", SqlDbType.Int).Value = 0;

                        cmd.Parameters.Add("@PatientId", SqlDbType.VarChar).Value = startdate;

                        cmd.Parameters.Add("@uploadmasteautoid", SqlDbType.VarChar).Value = uploadmasteautoid;

                        using (SqlDataReader read = cmd.ExecuteReader())
                        {


                            while (read.Read())
                            {

                                string Patientid1 = Convert.ToString((read)["patientmasterid"]);
                              string hip = Convert.ToString((read)["addressnew"]);
                             string abhanumberget = Convert.ToString((read)["abhanumber"]);
                               
                               
                                string booldidddget = Convert.ToString((read)["bundaldetai"]);


                            }

                        }






                    }

                    // A failure in the status update or the callback delete is swallowed, and the
                    // selection below still runs.
                    try
                    {


                        // Status 1 marks the row as in progress. The selection below looks only at
                        // statustype 1, so this update must run before it. A row already uploaded
                        // (status 5) is left as it is and the list is shown again.
                        string query11 = "UPDATE [19abdmpriscriptiondetailsdfi]  SET statustype = @StatusType   WHERE statustype <> 5 and patientmasterid = @PatientId and id = @uploadmasteautoid";


                        using (SqlCommand cmd = new SqlCommand(query11, con))
                        {
                            cmd.Parameters.Add("@StatusType", SqlDbType.Int).Value = 1;

                            cmd.Parameters.Add("@PatientId", SqlDbType.VarChar).Value = startdate;

                            cmd.Parameters.Add("@uploadmasteautoid", SqlDbType.VarChar).Value = uploadmasteautoid;

                            // Zero rows affected also covers an id and patient pair that matches
                            // no row, not only a row already at status 5.
                            if (cmd.ExecuteNonQuery() == 0)
                            {
                                return RedirectToAction("UploadRecord");
                            }

                        }






                        // The callbacks this upload waits for are cleared before linking starts;
                        // those of other flows stay.
                        string query211 = "delete  from Callbacks  where (callname='on_carecontext' or callname='hip/notify' or callname='hip/healthinformationrequest')";
                        using (SqlCommand command211 = new SqlCommand(query211, con))
                        {

                            command211.ExecuteNonQuery();

                        }


                    }

                    catch { }


                    priscriptiontypeldld = "";

                    string Checksdzero = "";


                    int gettingcountforabdmfinalvalues = 0;

                    try
                    {
                        // Matches only on the row id, statustype 1 and count11 below 15. A row
                        // whose count11 has reached 15 is not selected, so it keeps status 1,
                        // nothing is sent and the list shows it as "Not Upload".
                        string query1 = "select distinct t2.count11, t2.secondid,t.Patientname,t.sex,FORMAT(t.checkdate,'yyyy') as 'year',t2.id,t2.abhanumber,t2.addressnew,t2.patientautoid,t2.patientmasterid,t2.prescriptiontype,t2.patientautoidcomnile from [19abdmpriscriptiondetailsdfi] t2 inner join tblreception_detail t1 on (t2.patientmasterid=t1.rep_detailid) inner join tblreception t on (t.repid=t1.repid) where t2.abhanumber!=''  and t2.statustype='1' and  t2.count11<15 and t2.id=@uploadmasteautoid";




                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();

                        }
                        SqlCommand comas = new SqlCommand(query1, con);
                        // A null id is sent as DBNull, which matches no row.
                        comas.Parameters.Add("@uploadmasteautoid", SqlDbType.VarChar).Value = (object)uploadmasteautoid ?? DBNull.Value;
                        SqlDataAdapter daas = new SqlDataAdapter(comas);
                        DataSet dsas = new DataSet();

                        daas.Fill(dsas);


                        // When no row qualifies, the loop is skipped and the row stays at the
                        // status 1 set above.
                        if (dsas != null && dsas.Tables[0].Rows.Count != 0)
                        {
                            belderenglobalcallbackid = "";
                            // Set to "2" whenever at least one row is selected.
                            checkonebyoneornot = "2";

                            string patientcheckmasterids = "";
                            for (int ixxx = 0; ixxx < dsas.Tables[0].Rows.Count; ixxx++)
                            {
                                // These fields are reset for each row so that the previous row's
                                // reference and counter cannot leak into the care context
                                // reference being built.
                                finalabdpatientmasteridseocndvaluesnew = "";
                                thisabdmnumbercheckactulacontextnodd = "";
                                finalabdpatientmasteridseocndvalues = "";
                                prescriptionfinaltypeupload = "";
                                // The record type is passed to the link call and becomes the
                                // display text and hiType.
                                priscriptiontypeldld = dsas.Tables[0].Rows[ixxx]["prescriptiontype"].ToString();

                             
                                Checksdzero = dsas.Tables[0].Rows[ixxx]["id"].ToString();
                                patientcheckmasterids = dsas.Tables[0].Rows[ixxx]["patientmasterid"].ToString();
                          
                                string bcdjj = dsas.Tables[0].Rows[ixxx]["addressnew"].ToString();
                                string abhanumber1 = dsas.Tables[0].Rows[ixxx]["abhanumber"].ToString();

                              

                                // Becomes the referenceNumber that
                                // SendHttpRequestAsyncLinkContextenctPriscription sends.
                                finalabdpatientmasterid = dsas.Tables[0].Rows[ixxx]["patientautoid"].ToString();
                           

                             

                                finalabdpatientmasteridseocndvaluesnew = dsas.Tables[0].Rows[ixxx]["patientautoidcomnile"].ToString();


                              
                                // The same patientautoid is also kept as the care-context id and
                                // the consent reference.
                                Ramcarecontextid = dsas.Tables[0].Rows[ixxx]["patientautoid"].ToString();
                              
                                receivephrbundalereceiveconsentrefrencedetisld = dsas.Tables[0].Rows[ixxx]["patientautoid"].ToString();



                                Lastabdmfinalnoumnddd = dsas.Tables[0].Rows[ixxx]["secondid"].ToString();
                               
                                // Name, sex and birth year are held in fields, not passed as
                                // arguments, so later steps in this request read them from here.
                                namefirst = dsas.Tables[0].Rows[ixxx]["Patientname"].ToString();
                             
                                gendrfirst = dsas.Tables[0].Rows[ixxx]["sex"].ToString();
                               
                                yeardfirst = dsas.Tables[0].Rows[ixxx]["year"].ToString();

                                // If count11 cannot be parsed, the counter keeps its previous
                                // value: 0 for the first row, or the prior row's counter.
                                try
                                {
                                    gettingcountforabdmfinalvalues = Convert.ToInt32(dsas.Tables[0].Rows[ixxx]["count11"].ToString());
                                }
                                catch { }
                                // Both branches add one: count11 0 gives 1, and 3 gives 4. The
                                // stored count therefore rises by one per attempt.
                                if (gettingcountforabdmfinalvalues == 0)
                                {
                                    gettingcountforabdmfinalvalues = 1;

                                }
                                else
                                {

                                    gettingcountforabdmfinalvalues = gettingcountforabdmfinalvalues + 1;
                                }


                                // In text form the counter is the suffix of the reference; for
                                // example, base "PR" with count11 0 gives "PR1".
                                thisabdmnumbercheckactulacontextnodd = Convert.ToString(gettingcountforabdmfinalvalues);

                               
                                // Reset so that only a value set during this call's attempt can
                                // count as success.
                                prescriptionfinaltypeuploadstatusdone = "No";

                                // The outcome is not returned; it is read back from
                                // prescriptionfinaltypeuploadstatusdone on the next line.
                                LinkContextenctPriscription(abhanumber1, bcdjj, priscriptiontypeldld);


                                // Only these two values mark the record as uploaded.
                                if (prescriptionfinaltypeuploadstatusdone == "Yes" || prescriptionfinaltypeuploadstatusdone == "FinalYes")
                                {
                                    try
                                    {

                                        if (con.State == ConnectionState.Closed)
                                        {
                                            con.Open();

                                        }

                                        // Status 5 hides the row from later uploads, since the
                                        // status-1 update skips rows at 5. The reference built for
                                        // this attempt is saved together with the new count.
                                        string query11 = "UPDATE [19abdmpriscriptiondetailsdfi]  SET patientautoidcomnile = @Spatientautoidcomnile ,statustype=@statustype ,count11=@count11  WHERE patientmasterid = @PId and id = @pmid";

                                        using (SqlCommand cmd = new SqlCommand(query11, con))
                                        {
                                            cmd.Parameters.Add("@Spatientautoidcomnile", SqlDbType.VarChar).Value = finalabdpatientmasteridseocndvalues;
                                            cmd.Parameters.Add("@statustype", SqlDbType.Int).Value = "5";
                                            cmd.Parameters.Add("@count11", SqlDbType.Int).Value = gettingcountforabdmfinalvalues;
                                            cmd.Parameters.Add("@PId", SqlDbType.VarChar).Value = patientcheckmasterids;
                                            cmd.Parameters.Add("@pmid", SqlDbType.Int).Value = Checksdzero;
                                            cmd.ExecuteNonQuery();


                                        }

                                        
                                    }

                                    catch { }
                                }

                                else
                                {
                                    // This branch has no try of its own, so an error here ends the
                                    // loop through the outer empty catch and still leads to the
                                    // redirect.
                                    if (con.State == ConnectionState.Closed)
                                    {
                                        con.Open();

                                    }

                                    // Status 0 lets the row be chosen again. The saved reference
                                    // becomes the next attempt's base, so base "PR" with count11 0
                                    // goes to "PR1" and the next try with count 2 sends "PR12".
                                    string query11 = "UPDATE [19abdmpriscriptiondetailsdfi]  SET patientautoidcomnile = @Spatientautoidcomnile ,statustype=@statustype ,count11=@count11,typeb=@typedsd  WHERE patientmasterid = @PId and id = @pmid";

                                    using (SqlCommand cmd = new SqlCommand(query11, con))
                                    {
                                        cmd.Parameters.Add("@Spatientautoidcomnile", SqlDbType.VarChar).Value = finalabdpatientmasteridseocndvalues;
                                        cmd.Parameters.Add("@statustype", SqlDbType.Int).Value = "0";
                                        cmd.Parameters.Add("@count11", SqlDbType.Int).Value = gettingcountforabdmfinalvalues;
                                        cmd.Parameters.Add("@typedsd", SqlDbType.VarChar).Value = prescriptionfinaltypeuploadstatusdone;
                                        cmd.Parameters.Add("@PId", SqlDbType.Int).Value = patientcheckmasterids;
                                        cmd.Parameters.Add("@pmid", SqlDbType.Int).Value = Checksdzero;
                                        cmd.ExecuteNonQuery();


                                    }

                                   
                                  

                                }
                      // After each row, only the on_carecontext and hip/notify callbacks are
                      // removed; hip/healthinformationrequest entries are kept, unlike in the
                      // delete before the loop.
                      try
                                {

                                    if (con.State == ConnectionState.Closed)

                                    {

                                        con.Open();

                                    }
                            
                                    string query211area = "delete from Callbacks where (callname='hip/notify' or callname='on_carecontext')";
                                    using (SqlCommand command211 = new SqlCommand(query211area, con))
                                    {
                                        command211.ExecuteNonQuery();
                                    }

                                }

                                catch { }
                            }
                        }
                    }
                    catch { }    
                }
            }


            catch (Exception ex)
            {
                // Errors reaching this catch are only written to the console.
                Console.WriteLine(ex.Message);
            }
            // The action always ends on the list, so the user sees the updated statuses.
            return RedirectToAction("UploadRecord");

        }


    }

}
