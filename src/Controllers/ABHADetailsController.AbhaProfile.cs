/*
 * Fetches an ABHA profile from a remote endpoint picked by a session flag, stores it for the
 * current session and returns the stored rows as JSON. GetPatientInfo reads the login response
 * saved in session and gets a gateway access token through GetAccessAsync. It then calls a profile
 * endpoint with that token and the user token, replaces this session's rows in [19abundaleabdmn],
 * and adds the profile to ABDMRECORDSHOWONLINE if that number and address pair is not there yet.
 * GetPatientInfo and GetPatientInfothismelsavio both end by reading [19abundaleabdmn] back by
 * session id, so the second returns only what the first last stored. Most steps swallow their
 * failures, which reach the caller as blank fields or an empty list.
 */
using Microsoft.AspNetCore.Mvc;
using System.Data;
using Microsoft.Data.SqlClient;
using WebApplication1.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Configuration;

namespace WebApplication1.Controllers
{
    public partial class ABHADetailsController : Controller
    {
        private static SqlCommand CreateAbhaCommand(string query, SqlConnection connection, params string[] values)
        {
            SqlCommand command = new SqlCommand(query, connection);
            for (int index = 0; index < values.Length; index++)
            {
                command.Parameters.AddWithValue("@p" + index, values[index] ?? "");
            }
            return command;
        }

        /// <summary>
        /// The session value "checkstatusbothtop2ornot" picks the path: "2" takes the first branch,
        /// "1" and "4" fetch the account profile, "3" fetches the PHR profile, and any other value
        /// (a missing one reads as "0") fetches nothing. Every path ends by reading this session's
        /// staging rows back, so the JSON is the list of rows stored for this session id, possibly
        /// empty.
        /// </summary>
        public async Task<JsonResult> GetPatientInfo(string accessddd)
        {
            string con = _configuration.GetConnectionString("DatabaseConnection");
            SqlConnection conn = new SqlConnection(con);
            SqlCommand cmd;

            // The saved login response is expected to be JSON text. A missing value becomes "",
            // which in the non-"2" branch fails the "token" check, so no remote call is made.
            string ans = HttpContext.Session.GetString("finalrecordvaluetakeintextbox") ?? "";
            string abhaNumber = "", abhaAddress = "", fname = "", statename = "", districtname = "", pincode = "";
            string abhastatus = "", addressdetails = "", mobilenumber = "", datofofbirthyfinal = "";
            List<Priscription> modalypriscription = null;

            string responcont;
            string xtokenrkek = "";
            string responcontddd = "";
            string transcationId = "";
            // Branch "2" reads the token and txnId from the top level of the saved response and
            // stores txnId with the profile. The other branch looks for the token nested under
            // "tokens" first.
            if ((HttpContext.Session.GetString("checkstatusbothtop2ornot") ?? "0") == "2")
            {
                responcont = "0";
                JObject jsonObject = JObject.Parse(ans);
                string txtId = "";
                try
                {
                    // A missing key makes ToString throw on null. The empty catch then leaves the
                    // value as "", so an absent token is still sent as the bare header value
                    // "Bearer ".
                    xtokenrkek = jsonObject["token"].ToString();
                    txtId = jsonObject["txnId"].ToString();
                }
                catch { }
                // The user token is written to session before any remote call, so it is kept even
                // when the calls below fail.
                HttpContext.Session.SetString("XtokenSessionmastername", xtokenrkek ?? "");

                // GetAccessAsync runs on a thread-pool thread while this request thread blocks on
                // Wait until it finishes. Its result is a raw response string that is searched and
                // parsed below.
                var task = Task.Run(async () => {
                    var result = await GetAccessAsync();
                    return result;
                });
                task.Wait();
                var retVal = task.Result;

                // Only a reply containing the text "accessToken" replaces the shared token.
                // Otherwise Global.Sessionmastername keeps the value it held before this call and
                // that older value is used.
                if (retVal.Contains("accessToken") == true)
                {
                    JObject jsonObject22S = JObject.Parse(retVal);

                    string accessToken111 = jsonObject22S["accessToken"].ToString();

                    Global.Sessionmastername = accessToken111;

                }

                try
                {
                    // An empty shared token skips the profile call, leaving responcontddd empty.
                    if (Global.Sessionmastername != "")
                    {
                        // Sessiontokevalues is the member read when the Authorization headers
                        // below are built, so it is copied from the shared token first.
                        Sessiontokevalues = Global.Sessionmastername;
                        HttpContext.Session.SetString("XtokenSessionmastername", xtokenrkek ?? "");

                        try
                        {
                            // The user token goes in X-token and the gateway token in
                            // Authorization. REQUEST-ID is a fresh GUID and TIMESTAMP is the
                            // current UTC time in ISO 8601 with milliseconds. A non-success status
                            // throws from EnsureSuccessStatusCode, and the empty catch leaves
                            // responcontddd as "".
                            var client = new HttpClient();
                            var request = new HttpRequestMessage(HttpMethod.Get, Global.profileaccountapiworkglobal);
                            request.Headers.Add("X-token", "Bearer " + xtokenrkek);
                            request.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                            request.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                            request.Headers.Add("Authorization", "Bearer " + Sessiontokevalues + "");
                            var response = await client.SendAsync(request);
                            response.EnsureSuccessStatusCode();
                            responcontddd = await response.Content.ReadAsStringAsync();
                        }
                        catch { }

                    }
                }
                catch
                {

                }

                // The profile JSON is mapped onto AbhaProfile by property name, and its values are
                // copied into the locals that feed both inserts below.
                AbhaProfile Profiled = JsonConvert.DeserializeObject<AbhaProfile>(responcontddd);

                abhaNumber = Profiled.ABHANumber;
                abhaAddress = Profiled.preferredAbhaAddress;
                fname = Profiled.name;
                statename = Profiled.stateName;
                districtname = Profiled.districtName;
                pincode = Profiled.pincode;
                abhastatus = Profiled.status;
                addressdetails = Profiled.address;
                mobilenumber = Profiled.mobile;
                var genderfulldetanemal = "";
                // Only the codes "M" and "F" are expanded. Any other code, including an absent
                // one, is stored as an empty string.
                if (Profiled.gender == "M")
                {
                    genderfulldetanemal = "Male";
                }
                else if (Profiled.gender == "F")
                {
                    genderfulldetanemal = "Female";
                }
                else
                {
                    genderfulldetanemal = "";
                }
                // The parts are joined as year-month-day exactly as received, with no padding or
                // checking. For example, year 1990, month 5 and day 7 give "1990-5-7".
                datofofbirthyfinal = Profiled.yearOfBirth + "-" + Profiled.monthOfBirth + "-" + Profiled.dayOfBirth;
                string strimageof = "";

                try
                {
                    // A missing photo makes ToString throw on null, and the catch leaves the image
                    // as "".
                    strimageof = Profiled.profilePhoto.ToString();
                }
                catch { }


                try
                {
                    // Clearing this session's staging rows first means the insert below leaves one
                    // current row, which the read at the end returns. If the delete fails, older
                    // rows stay and are returned as well.
                    string deletedata = "delete from [19abundaleabdmn] where sessionid=@sessionid";
                    cmd = new SqlCommand(deletedata, conn);
                    cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);

                    // Each step opens the connection only when it is closed. A failing step jumps
                    // to its catch before Close and leaves the connection open, and calling Open
                    // on an open connection would throw.
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // ExecuteNonQuery runs the delete while the connection is open; Close follows
                    // at once so the next step finds it closed again.
                    cmd.ExecuteNonQuery();
                    conn.Close();

                }
                catch { }
                try
                {
                    // The fourteen positional values fill @p0 to @p13 in the listed column order,
                    // and @sessionid ties the row to this session. tokennof receives the user
                    // token and txtId the transaction id read earlier.
                    string totalqurely = "insert into [19abundaleabdmn] (addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,statusd,fullNamekddk, abhaNumberkddk1,abhaAddresskddk, genderfinald, dateofbirthdae,base64Image,tokennof,txtId,sessionid) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@sessionid)";
                    cmd = CreateAbhaCommand(totalqurely, conn, addressdetails, statename, districtname, pincode, mobilenumber, abhastatus, fname, abhaNumber, abhaAddress, genderfulldetanemal, datofofbirthyfinal, strimageof, xtokenrkek, txtId);
                    cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                    conn.Close();

                }
                catch { }

                try
                {
                    // Looks for a permanent record with the same ABHA number and address. A row is
                    // inserted only when none is found, so fetching the same profile again does
                    // not add it twice.
                    string totalqurelys = "select abhaAddresskddk from ABDMRECORDSHOWONLINE where abhaNumberkddk1=@p0 and abhaAddresskddk=@p1";
                    DataSet datad = new DataSet();


                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // The command is built after the connection is opened, and SqlDataAdapter.Fill
                    // leaves an already open connection open for the insert that may follow.
                    cmd = CreateAbhaCommand(totalqurelys, conn, abhaNumber, abhaAddress);
                    SqlDataAdapter oda = new SqlDataAdapter(cmd);
                    oda.Fill(datad);
                    if (datad == null || datad.Tables[0].Rows.Count == 0)
                    {
                        try
                        {
                            // Uses the same values in the same order as the staging insert but
                            // without the session id, so the permanent record is not tied to a
                            // session.
                            string updatequeryfinale = "insert into ABDMRECORDSHOWONLINE (addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,statusd,fullNamekddk, abhaNumberkddk1,abhaAddresskddk, genderfinald, dateofbirthdae,base64Image,tokennof,txtId) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13)";
                            cmd = CreateAbhaCommand(updatequeryfinale, conn, addressdetails, statename, districtname, pincode, mobilenumber, abhastatus, fname, abhaNumber, abhaAddress, genderfulldetanemal, datofofbirthyfinal, strimageof, xtokenrkek, txtId);

                            if (conn.State == ConnectionState.Closed)
                            {
                                conn.Open();
                            }
                            cmd.ExecuteNonQuery();
                            conn.Close();

                        }
                        catch
                        {


                        }
                    }



                }
                catch { }
            }
            else
            {
                // The response is parsed only when it contains the text "token" somewhere.
                // Otherwise no remote call is made, the steps below clear the staging rows, and
                // the method returns an empty list.
                if (ans.Contains("token") == true)
                {
                    try
                    {
                        JObject jsonObject = JObject.Parse(ans);

                        // The nested tokens.token is preferred. When "tokens" is absent, the
                        // null-conditional chain yields null and the top-level token is used. A
                        // "tokens" object without "token" throws here, and the outer catch then
                        // skips every remote call.
                        xtokenrkek = jsonObject["tokens"]?["token"].ToString();
                        if (xtokenrkek == null)
                        {
                            xtokenrkek = jsonObject["token"].ToString();
                        }
                        HttpContext.Session.SetString("XtokenSessionmastername", xtokenrkek ?? "");
                        // This is the same gateway token refresh as in the "2" branch: it blocks
                        // on GetAccessAsync and updates the shared token only when the reply
                        // contains "accessToken".
                        var task = Task.Run(async () => {
                            var result = await GetAccessAsync();
                            return result;
                        });
                        task.Wait();
                        var retVal = task.Result;

                        if (retVal.Contains("accessToken") == true)
                        {
                            JObject jsonObject22S = JObject.Parse(retVal);

                            string accessToken111 = jsonObject22S["accessToken"].ToString();

                            Global.Sessionmastername = accessToken111;


                        }

                        if (Global.Sessionmastername != "")
                        {
                            Sessiontokevalues = Global.Sessionmastername;
                            HttpClient client = new HttpClient();
                            // Mode "3" selects the PHR profile endpoint. Its reply goes through
                            // the same key lookups below as the account profile.
                            if ((HttpContext.Session.GetString("checkstatusbothtop2ornot") ?? "0") == "3")
                            {
                                try
                                {
                                    // Uses the same header set as the other profile calls. A
                                    // failed call leaves responcontddd as "", so the "address"
                                    // check below skips storing anything.
                                    var requestdata = new HttpRequestMessage(HttpMethod.Get, Global.phrabhaprofileapiworkglobal);

                                    requestdata.Headers.Add("X-token", "Bearer " + xtokenrkek + "");
                                    requestdata.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                                    requestdata.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                                    requestdata.Headers.Add("Authorization", "Bearer " + Sessiontokevalues + "");
                                    var response = await client.SendAsync(requestdata);
                                    response.EnsureSuccessStatusCode();
                                    responcontddd = await response.Content.ReadAsStringAsync();

                                }
                                catch { }
                            }
                            if ((HttpContext.Session.GetString("checkstatusbothtop2ornot") ?? "0") == "2")
                            {
                                string abhanumbercheck = "";
                                HttpRequestMessage requestdotxx;
                                StringContent contenetd22;
                                HttpResponseMessage responsedotxx;
                                JObject jsonObject22;
                                try
                                {
                                    transcationId = jsonObject["txnId"].ToString();
                                    if (ans.Contains("accounts") == true)
                                    {
                                        jsonObject22 = JObject.Parse(ans);
                                        abhanumbercheck = (string)jsonObject22["accounts"]?[0]?["ABHANumber"];
                                    }
                                }
                                catch { }
                                string responcontdotxx = "";

                                try
                                {
                                    requestdotxx = new HttpRequestMessage(HttpMethod.Post, Global.verifyloginuserapiworkglobal);
                                    requestdotxx.Headers.Add("T-token", "Bearer " + xtokenrkek + "");
                                    requestdotxx.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                                    requestdotxx.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                                    requestdotxx.Headers.Add("Authorization", "Bearer " + Sessiontokevalues + "");
                                    contenetd22 = new StringContent("{\r\n    \"ABHANumber\":\"" + abhanumbercheck.ToString() + "\",\r\n    \"txnId\":\"" + transcationId.ToString() + "\"\r\n}", null, "application/json");
                                    requestdotxx.Content = contenetd22;
                                    responsedotxx = await client.SendAsync(requestdotxx);

                                    responsedotxx.EnsureSuccessStatusCode();
                                    responcontdotxx = await responsedotxx.Content.ReadAsStringAsync();

                                }
                                catch { }

                                try
                                {
                                    if (responcontdotxx.Contains("token") == true)
                                    {
                                        JObject jObjectd22 = JObject.Parse(responcontdotxx);

                                        xtokenrkek = jObjectd22["token"].ToString();
                                    }
                                }
                                catch { }
                                requestdotxx = new HttpRequestMessage(HttpMethod.Get, Global.profileaccountapiworkglobal);
                                requestdotxx.Headers.Add("X-token", "Bearer " + xtokenrkek + "");
                                requestdotxx.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                                requestdotxx.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                                requestdotxx.Headers.Add("Authorization", "Bearer " + Sessiontokevalues + "");
                                var response22 = await client.SendAsync(requestdotxx);
                                responsedotxx = response22;
                                responsedotxx.EnsureSuccessStatusCode();
                                responcontddd = await responsedotxx.Content.ReadAsStringAsync();

                            }
                            // Modes "1" and "4" both fetch the account profile with the current
                            // user token. The session value is read again for each comparison, and
                            // a missing one defaults to "0" each time.
                            if ((HttpContext.Session.GetString("checkstatusbothtop2ornot") ?? "0") == "1" || (HttpContext.Session.GetString("checkstatusbothtop2ornot") ?? "0") == "4")
                            {
                                try
                                {
                                    var requestdataresponcontd = new HttpRequestMessage(HttpMethod.Get, Global.profileaccountapiworkglobal);
                                    requestdataresponcontd.Headers.Add("X-token", "Bearer " + xtokenrkek + "");
                                    requestdataresponcontd.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                                    requestdataresponcontd.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                                    requestdataresponcontd.Headers.Add("Authorization", "Bearer " + Sessiontokevalues + "");
                                    var response = await client.SendAsync(requestdataresponcontd);
                                    response.EnsureSuccessStatusCode();
                                    responcontddd = await response.Content.ReadAsStringAsync();


                                }
                                catch { }
                            }
                        }
                    }
                    catch { }
                }

                try
                {
                    // The staging rows are cleared even when no profile was fetched. A failed or
                    // skipped fetch therefore returns an empty list rather than an earlier
                    // profile.
                    string deletedata = "delete from [19abundaleabdmn] where sessionid=@sessionid";
                    cmd = new SqlCommand(deletedata, conn);
                    cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);

                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                    conn.Close();

                }
                catch { }

                try
                {
                    // Only a reply containing the text "address" is parsed and stored; an empty or
                    // error body fails this test and nothing is inserted. Each field below is read
                    // in its own try, so a missing key leaves that field as "" without stopping
                    // the others.
                    if (responcontddd.Contains("address") == true)
                    {
                        responcont = "0";
                        JObject jsonObjectresponsedd = JObject.Parse(responcontddd);

                        string firstName11 = "", middleName11 = "", lastName11 = "", dateOfBirth11 = "", address11 = "", stateName11 = "", districtName11 = "", pinCode11 = "";
                        string mobile11 = "", abhaNumberd11 = "", abhaAddressd11 = "", fullName11 = "", gender11 = "";
                        string base64Image11 = "";
                        string maskedmobileno = "", xrealmobilenumber = "";
                        try
                        {
                            // kycStatus ends up in the messageboxdd column. "PENDING" is replaced
                            // with a notice for the user, and any other status text is stored
                            // unchanged.
                            maskedmobileno = jsonObjectresponsedd["kycStatus"].ToString();

                        }
                        catch
                        {
                        }
                        if (maskedmobileno == "PENDING")
                        {
                            maskedmobileno = "This is a non-KYC ABHA address. Please link your ABHA address to your ABHA number to enable download.";
                        }
                        try
                        {
                            firstName11 = jsonObjectresponsedd["firstName"].ToString();

                        }
                        catch { }
                        try
                        {
                            middleName11 = jsonObjectresponsedd["middleName"].ToString();

                        }
                        catch { }
                        try
                        {
                            lastName11 = jsonObjectresponsedd["lastName"].ToString();

                        }
                        catch { }
                        try
                        {
                            // As in the "2" branch, only "M" and "F" are expanded and any other
                            // value is stored as "". A missing gender key throws and also leaves
                            // "".
                            if (jsonObjectresponsedd["gender"].ToString() == "M")
                            {
                                gender11 = "Male";
                            }
                            else if (jsonObjectresponsedd["gender"].ToString() == "F")
                            {
                                gender11 = "Female";
                            }
                            else
                            {
                                gender11 = "";
                            }
                        }
                        catch { }

                        // dateOfBirth11 is always "" at this point, so the separate year, month
                        // and day fields are tried first. All three must be present, or the
                        // assignment is skipped and the combined "dateOfBirth" field is tried
                        // next. For example, year 1985, month 12 and day 3 give "1985-12-3".
                        if (dateOfBirth11 == "")
                        {
                            dateOfBirth11 = "";
                            try
                            {
                                string yearofbirth123 = jsonObjectresponsedd["yearOfBirth"].ToString();
                                string dayofbirth123 = jsonObjectresponsedd["dayOfBirth"].ToString();
                                string monthofbirth123 = jsonObjectresponsedd["monthOfBirth"].ToString();
                                dateOfBirth11 = yearofbirth123 + "-" + monthofbirth123 + "-" + dayofbirth123;

                            }
                            catch { }
                        }
                        if (dateOfBirth11 == "")
                        {
                            try
                            {
                                dateOfBirth11 = jsonObjectresponsedd["dateOfBirth"].ToString();

                            }
                            catch { }
                        }
                        try
                        {
                            // The address is taken as a whole string. A JSON null value gives ""
                            // rather than throwing, while a missing key throws and also leaves "".
                            address11 = jsonObjectresponsedd["address"].ToString();

                        }
                        catch { }
                        try
                        {
                            stateName11 = jsonObjectresponsedd["stateName"].ToString();

                        }
                        catch { }
                        try
                        {
                            districtName11 = jsonObjectresponsedd["districtName"].ToString();

                        }
                        catch { }
                        try
                        {
                            // The "pinCode" spelling is read first. The "pincode" key is used only
                            // when that leaves the value missing or empty.
                            pinCode11 = jsonObjectresponsedd["pinCode"].ToString();

                        }
                        catch { }
                        try
                        {
                            if (pinCode11 == "")
                            {
                                pinCode11 = jsonObjectresponsedd["pincode"].ToString();

                            }
                        }
                        catch { }
                        try
                        {
                            mobile11 = jsonObjectresponsedd["mobile"].ToString();

                        }
                        catch { }
                        try
                        {
                            // Hyphens are removed, so "11-2222-3333-4444" is stored as
                            // "11222233334444". The "ABHANumber" key is tried only when
                            // "abhaNumber" gave nothing.
                            string xrealdash = jsonObjectresponsedd["abhaNumber"].ToString();
                            abhaNumberd11 = xrealdash.Replace("-", string.Empty);

                        }
                        catch { }

                        try
                        {
                            if (abhaNumberd11 == "")
                            {
                                string xrealdashreal = jsonObjectresponsedd["ABHANumber"].ToString();
                                abhaNumberd11 = xrealdashreal.Replace("-", string.Empty);
                            }
                        }
                        catch { }
                        try
                        {
                            // "abhaAddress" is read first, and "preferredAbhaAddress" is used only
                            // when it gave nothing.
                            abhaAddressd11 = jsonObjectresponsedd["abhaAddress"].ToString();

                        }
                        catch { }
                        try
                        {
                            if (abhaAddressd11 == "")
                            {
                                abhaAddressd11 = jsonObjectresponsedd["preferredAbhaAddress"].ToString();
                            }
                        }
                        catch { }
                        try
                        {
                            // In mode "1", an abhaAddress saved in session under
                            // "glocalabahdetailswokedd" replaces the one from the reply. A
                            // missing, unparsable or empty session value leaves the reply's
                            // address in place.
                            if ((HttpContext.Session.GetString("checkstatusbothtop2ornot") ?? "0") == "1")
                            {
                                string maskednumber = "";
                                try
                                {
                                    JObject jsonObjectmaskeddata = JObject.Parse((HttpContext.Session.GetString("glocalabahdetailswokedd") ?? ""));

                                    maskednumber = jsonObjectmaskeddata["abhaAddress"].ToString();
                                }
                                catch { }
                                if (maskednumber != "")
                                {
                                    abhaAddressd11 = maskednumber;
                                }
                            }
                        }
                        catch { }
                        try
                        {
                            fullName11 = jsonObjectresponsedd["fullName"].ToString();

                        }
                        catch { }
                        // This fallback is not inside its own try. A reply with neither "fullName"
                        // nor "name" throws to the outer catch, so neither insert below runs, even
                        // though the staging rows were already cleared.
                        if (fullName11 == "")
                        {
                            fullName11 = jsonObjectresponsedd["name"].ToString();
                        }
                        try
                        {
                            // The photo is copied as text; a missing key leaves "", which is what
                            // the final read then returns and writes to session.
                            base64Image11 = jsonObjectresponsedd["profilePhoto"].ToString();
                        }
                        catch { }
                        try
                        {
                            // Unlike the "2" branch, this row fills messageboxdd and the three
                            // name parts and leaves out statusd and txtId. Sixteen values bind @p0
                            // to @p15 in column order, and the user token goes to tokennof.
                            string totalqurely = "insert into [19abundaleabdmn] (messageboxdd,firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image,tokennof,sessionid) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@sessionid)";
                            cmd = CreateAbhaCommand(totalqurely, conn, maskedmobileno, firstName11, middleName11, lastName11, dateOfBirth11, address11, stateName11, districtName11, pinCode11, mobile11, abhaNumberd11, abhaAddressd11, fullName11, gender11, base64Image11, xtokenrkek);
                            cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);

                            if (conn.State == ConnectionState.Closed)
                            {
                                conn.Open();
                            }
                            cmd.ExecuteNonQuery();
                            conn.Close();
                        }
                        catch
                        {


                        }

                        try
                        {
                            // Same pair check as in the "2" branch, here on the hyphen-free number
                            // and the address that may have been replaced from session.
                            string totalqurelys = "select abhaAddresskddk from ABDMRECORDSHOWONLINE where abhaNumberkddk1=@p0 and abhaAddresskddk=@p1";
                            DataSet datad = new DataSet();


                            if (conn.State == ConnectionState.Closed)
                            {
                                conn.Open();
                            }
                            cmd = CreateAbhaCommand(totalqurelys, conn, abhaNumberd11, abhaAddressd11);
                            SqlDataAdapter oda = new SqlDataAdapter(cmd);
                            oda.Fill(datad);
                            if (datad == null || datad.Tables[0].Rows.Count == 0)
                            {
                                try
                                {
                                    // This permanent record keeps only the profile fields, without
                                    // the KYC message, the token or the session id.
                                    string updatequeryfinale = "insert into ABDMRECORDSHOWONLINE (firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13)";
                                    cmd = CreateAbhaCommand(updatequeryfinale, conn, firstName11, middleName11, lastName11, dateOfBirth11, address11, stateName11, districtName11, pinCode11, mobile11, abhaNumberd11, abhaAddressd11, fullName11, gender11, base64Image11);

                                    if (conn.State == ConnectionState.Closed)
                                    {
                                        conn.Open();
                                    }
                                    cmd.ExecuteNonQuery();
                                    conn.Close();

                                }
                                catch
                                {


                                }
                            }


                        }
                        catch { }
                    }
                }
                catch { }
            }

            // Builds the result from the staging rows that exist for this session id, whichever
            // branch ran above.
            Priscription cc = new Priscription();
            try
            {


                List<Priscription> chiefComplaintDetails = new List<Priscription>();
                // Reads messageboxdd and statusd too, so whichever of them the branch above filled
                // reaches the client; the other comes back as whatever the table holds for an
                // omitted column.
                string selectqurely = "select messageboxdd,statusd,firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image,tokennof from [19abundaleabdmn] where sessionid=@sessionid";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd = new SqlCommand(selectqurely, conn);
                cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                // Each row becomes one Priscription. The photo is also written to session under
                // "ABDMimageofpatientdetaisd", so when there are several rows the last one read
                // stays in session.
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {

                    Priscription cp = new Priscription();
                    cp.firstname = dr["firstname"].ToString();
                    cp.secondname = dr["secondname"].ToString();
                    cp.lastname = dr["lastname"].ToString();
                    cp.dateofbirthabhanew = dr["dateofbirthdae"].ToString();
                    cp.addresdkddk = dr["addresdkddk"].ToString();
                    cp.stateNamekddk = dr["stateNamekddk"].ToString();
                    cp.districtNamekddk = dr["districtNamekddk"].ToString();
                    cp.pinCodekddk = dr["pinCodekddk"].ToString();
                    cp.mobilekddk = dr["mobilekddk"].ToString();
                    cp.abhaNumberkddk1 = dr["abhaNumberkddk1"].ToString();
                    cp.abhaAddresskddk = dr["abhaAddresskddk"].ToString();
                    cp.fullNamekddk = dr["fullNamekddk"].ToString();
                    cp.genderfinald = dr["genderfinald"].ToString();
                    cp.abhadetailsprofileimagephooto = dr["base64Image"].ToString();
                    HttpContext.Session.SetString("ABDMimageofpatientdetaisd", dr["base64Image"].ToString());
                    cp.tokennofordownloadvalueskdd = dr["tokennof"].ToString();
                    cp.ABHAStatusdetaild = dr["statusd"].ToString();
                    cp.messaekdkdkdk = dr["messageboxdd"].ToString();
                    chiefComplaintDetails.Add(cp);


                }
                dr.Close();
                // The list is assigned only after every row has been read. If reading fails,
                // Fillchiefcomplaintdetailsd on cc is left as it was and that value is serialized.
                cc.Fillchiefcomplaintdetailsd = chiefComplaintDetails;

            }
            catch
            {


            }
            // Close sits outside the try, so it also runs when the read fails.
            conn.Close();
            return Json(cc.Fillchiefcomplaintdetailsd);
        }




        /// <summary>
        /// Returns this session's staged profile rows without fetching anything, so it shows
        /// whatever GetPatientInfo last stored under the same session id. Its query leaves out
        /// messageboxdd, so the KYC notice is not set on the returned items.
        /// </summary>
        public async Task<JsonResult> GetPatientInfothismelsavio(string accessddd)
        {
            string con = _configuration.GetConnectionString("DatabaseConnection");
            SqlConnection conn = new SqlConnection(con);
            SqlCommand cmd;



            Priscription cc = new Priscription();
            try
            {


                List<Priscription> chiefComplaintDetails = new List<Priscription>();
                // Uses the same filter and columns as the final read in GetPatientInfo, without
                // messageboxdd.
                string selectqurely = "select statusd,firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image,tokennof from [19abundaleabdmn] where sessionid=@sessionid";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd = new SqlCommand(selectqurely, conn);
                cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {

                    Priscription cp = new Priscription();
                    cp.firstname = dr["firstname"].ToString();
                    cp.secondname = dr["secondname"].ToString();
                    cp.lastname = dr["lastname"].ToString();
                    cp.dateofbirthabhanew = dr["dateofbirthdae"].ToString();
                    cp.addresdkddk = dr["addresdkddk"].ToString();
                    cp.stateNamekddk = dr["stateNamekddk"].ToString();
                    cp.districtNamekddk = dr["districtNamekddk"].ToString();
                    cp.pinCodekddk = dr["pinCodekddk"].ToString();
                    cp.mobilekddk = dr["mobilekddk"].ToString();
                    cp.abhaNumberkddk1 = dr["abhaNumberkddk1"].ToString();
                    cp.abhaAddresskddk = dr["abhaAddresskddk"].ToString();
                    cp.fullNamekddk = dr["fullNamekddk"].ToString();
                    cp.genderfinald = dr["genderfinald"].ToString();
                    cp.abhadetailsprofileimagephooto = dr["base64Image"].ToString();
                    // As in GetPatientInfo, each row overwrites the photo kept in session, so the
                    // last row read wins.
                    HttpContext.Session.SetString("ABDMimageofpatientdetaisd", dr["base64Image"].ToString());
                    cp.tokennofordownloadvalueskdd = dr["tokennof"].ToString();
                    cp.ABHAStatusdetaild = dr["statusd"].ToString();
                    chiefComplaintDetails.Add(cp);


                }
                dr.Close();
                // Assigned only after the loop; a failed read leaves the property on cc as it was
                // for the JSON below.
                cc.Fillchiefcomplaintdetailsd = chiefComplaintDetails;

            }
            catch
            {


            }
            conn.Close();
            return Json(cc.Fillchiefcomplaintdetailsd);
        }
        /// <summary>
        /// Returns the default view for this action without a model.
        /// </summary>
        public IActionResult ABHAFeatch()
        {

            return View();

        }
    }
}
