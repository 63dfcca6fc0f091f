/*
 * Turns a session-held login result into a stored patient profile and returns it as JSON. The
 * method pulls a user token out of the session JSON, gets an access token from GetAccessAsync, and
 * calls the profile endpoint in Global.profileaccountapiworkglobal with both tokens. It then
 * clears this session's rows from [19abundaleabdmn] and maps the profile's JSON fields into
 * fourteen local strings. Those strings are written to three tables: a per-session row, a shared
 * ABDMRECORDSHOWONLINE row, and a tblreception update. The session rows are read back into
 * Priscription objects, so the response reflects what was stored, not the raw API reply.
 */
using Microsoft.AspNetCore.Mvc;
using WebApplication1.Models;
using Microsoft.Extensions.Configuration;
using System.Net;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace WebApplication1.Controllers
{
    public partial class ABHADetailsController : Controller
    {
        /// <summary>
        /// GET action. Every stage sits in its own try with an empty catch, so a failed stage
        /// leaves its result empty and the method still returns JSON.
        /// </summary>
        [HttpGet]
        public async Task<JsonResult> GetPatientInfoaftercretede(string accessddd)
        {           
            string DatabaseConnection = _configuration!.GetConnectionString("DatabaseConnection")!;
            using SqlConnection conn = new SqlConnection(DatabaseConnection);
            SqlCommand cmd;


            // Expected to hold the JSON login result saved earlier in the session; a missing key
            // becomes "" and skips the whole fetch.
            string check = HttpContext.Session.GetString("finalrecordvaluetakeintextbox") ?? "";

            string tokenencoded = "";
            string responseContent = "";
            // A plain substring test, so any text containing "token" reaches JObject.Parse. Parse
            // errors fall into the empty catch and leave responseContent as "".
            if (check.Contains("token"))
            {
                try
                {


                    JObject json = JObject.Parse(check);

                    // The token is read from the nested "tokens" object when present. If "tokens"
                    // is absent, the conditional access yields null and the top-level "token" is
                    // used instead.
                    tokenencoded = json["tokens"]?["token"]!.ToString();

                    if (tokenencoded == null)
                    {
                        tokenencoded = json["token"]!.ToString();


                    }



                    HttpContext.Session.SetString("XtokenSessionmastername", tokenencoded ?? "");




                    // GetAccessAsync runs on the thread pool, and Wait blocks this request until
                    // it finishes, so responsest3 is complete before it is inspected.
                    var t3 = Task<string>.Run(async () =>
                    {

                        string val = await GetAccessAsync();
                        return val;
                    });
                    t3.Wait();

                    string responsest3 = t3.Result;

                    // Global.Sessionmastername is replaced only when the reply contains
                    // "accessToken"; otherwise whatever value it already holds is used below.
                    if (responsest3.Contains("accessToken"))
                    {
                        JObject jdsoman = JObject.Parse(responsest3);

                        string access = jdsoman["accessToken"]!.ToString();
                        Global.Sessionmastername = access;
                    }

                    if (Global.Sessionmastername != "")
                    {
                        Sessiontokevalues = Global.Sessionmastername;

                        var client5 = new HttpClient();
                        var requestchanhes = new HttpRequestMessage(HttpMethod.Get, Global.profileaccountapiworkglobal);
                        // X-token carries the user token from the session. Authorization carries
                        // the access token. REQUEST-ID is a fresh GUID per call, and TIMESTAMP is
                        // UTC with millisecond precision.
                        requestchanhes.Headers.Add("X-token", "Bearer " + tokenencoded);
                        requestchanhes.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        requestchanhes.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        requestchanhes.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);
                        HttpResponseMessage rc;
                        var responsessd = await client5.SendAsync(requestchanhes);

                        rc = responsessd;
                        // A non-success status throws here, which skips ReadAsStringAsync and
                        // leaves responseContent empty, so no profile is stored.
                        rc.EnsureSuccessStatusCode();
                        responseContent = await rc.Content.ReadAsStringAsync();

                    }


                }
                catch
                {
                }

            }


            try
            {


                // Clears this session's earlier profile rows before any insert, so the read-back
                // at the end returns at most the rows written by this call. If the fetch failed,
                // that read-back returns an empty list.
                string tsql = "delete from [19abundaleabdmn] where sessionid=@sessionid";
                cmd = new SqlCommand(tsql, conn);
                cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                if (conn.State == System.Data.ConnectionState.Closed)
                    conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            catch
            {




            }
            try
            {
                // Substring test; only a reply containing "address" is parsed and stored.
                if (responseContent.Contains("address"))
                {
                    JObject jdsomerrs = JObject.Parse(responseContent);
                    string as1 = "";
                    string as2 = "";
                    string as3 = "";
                    string as4 = "";
                    string as5 = "";
                    string as6 = "";
                    string as7 = "";
                    string as8 = "";
                    string as9 = "";
                    string as10 = "";
                    string as11 = "";
                    string as12 = "";
                    string as13 = "";
                    string as14 = "";

                    // The local function captures the as variables themselves, not their current
                    // values. Calling it after all fields are read therefore binds the final
                    // values. It adds every parameter, including @dateofbirth and @gender,
                    // whichever statement it is given.
                    void AddProfileParameters(SqlCommand command)
                    {
                        command.Parameters.AddWithValue("@firstname", as1);
                        command.Parameters.AddWithValue("@secondname", as2);
                        command.Parameters.AddWithValue("@lastname", as3);
                        command.Parameters.AddWithValue("@dateofbirth", as4);
                        command.Parameters.AddWithValue("@address", as5);
                        command.Parameters.AddWithValue("@statename", as6);
                        command.Parameters.AddWithValue("@districtname", as7);
                        command.Parameters.AddWithValue("@pincode", as8);
                        command.Parameters.AddWithValue("@mobile", as9);
                        command.Parameters.AddWithValue("@abhanumber", as10);
                        command.Parameters.AddWithValue("@abhaaddress", as11);
                        command.Parameters.AddWithValue("@fullname", as12);
                        command.Parameters.AddWithValue("@gender", as14);
                        command.Parameters.AddWithValue("@photo", as13);
                    }

                    try
                    {
                        as1 = jdsomerrs["firstName"]!.ToString();

                    }
                    catch { }
                    try
                    {
                        as2 = jdsomerrs["middleName"]!.ToString();

                    }
                    catch { }
                    try
                    {

                        as3 = jdsomerrs["lastName"]!.ToString();

                    }
                    catch { }

                    try
                    {

                        // Maps "M" to "Male" and "F" to "Female". Any other code leaves the gender
                        // empty, and a missing gender key is caught, also leaving it "".
                        if (jdsomerrs["gender"]!.ToString() == "M")
                        {
                            as14 = "Male";

                        }
                        else if (jdsomerrs["gender"]!.ToString() == "F")
                        {
                            as14 = "Female";
                        }
                        else
                        {
                            as14 = "";
                        }

                    }
                    catch { }
                    try
                    {
                        as4 = jdsomerrs["dateOfBirth"]!.ToString();

                    }
                    catch { }
                    // Fallback when dateOfBirth is absent or empty. For yearOfBirth 1990,
                    // monthOfBirth 7 and dayOfBirth 4 the result is "1990-7-4", with no zero
                    // padding. These lookups are outside any inner try, so a missing key jumps to
                    // the outer catch and skips all three writes below.
                    if (as4 == "")
                    {
                        as4 = "";
                        string yr = jdsomerrs["yearOfBirth"]!.ToString();
                        string dt = jdsomerrs["dayOfBirth"]!.ToString();
                        string mt = jdsomerrs["monthOfBirth"]!.ToString();

                        as4 = yr + "-" + mt + "-" + dt;

                    }

                    try
                    {
                        as5 = jdsomerrs["address"]!.ToString();

                    }
                    catch { }
                    try
                    {
                        as6 = jdsomerrs["stateName"]!.ToString();

                    }
                    catch { }
                    try
                    {
                        as7 = jdsomerrs["districtName"]!.ToString();

                    }
                    catch { }
                    try
                    {
                        as8 = jdsomerrs["pinCode"]!.ToString();

                    }
                    catch { }
                    // Accepts either "pinCode" or "pincode". The second lookup is unguarded, so
                    // when both keys are missing the outer catch ends the storing stage.
                    if (as8 == "")
                    {
                        as8 = jdsomerrs["pincode"]!.ToString();

                    }
                    try
                    {
                        as9 = jdsomerrs["mobile"]!.ToString();

                    }
                    catch { }

                    try
                    {
                        string sdop = jdsomerrs["abhaNumber"]!.ToString();
                        // Hyphens are removed before storing and matching. For example,
                        // "12-3456-7890-1234" becomes "12345678901234".
                        as10 = sdop.Replace("-", string.Empty);

                    }
                    catch { }
                    // Same fallback pattern for the upper-case "ABHANumber" key. The lookup is
                    // unguarded, so a missing key ends the storing stage.
                    if (as10 == "")
                    {
                        string sdop = jdsomerrs["ABHANumber"]!.ToString();
                        as10 = sdop.Replace("-", string.Empty);

                    }
                    try
                    {
                        as11 = jdsomerrs["abhaAddress"]!.ToString();

                    }
                    catch { }
                    // Falls back to "preferredAbhaAddress" when "abhaAddress" gives nothing.
                    if (as11 == "")
                    {

                        as11 = jdsomerrs["preferredAbhaAddress"]!.ToString();

                    }
                    try
                    {
                        as12 = jdsomerrs["fullName"]!.ToString();

                    }
                    catch { }
                    // Falls back to "name" when "fullName" gives nothing.
                    if (as12 == "")
                    {

                        as12 = jdsomerrs["name"]!.ToString();

                    }
                    try
                    {
                        as13 = jdsomerrs["profilePhoto"]!.ToString();

                    }
                    catch { }





                    try
                    {


                        // The per-session copy is keyed by Session.Id, which is the key the final
                        // read-back filters on. A failure here is swallowed, leaving nothing to
                        // read back.
                        string sqlcreatetable = "insert into [19abundaleabdmn] (firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image,sessionid) values(@firstname,@secondname,@lastname,@dateofbirth,@address,@statename,@districtname,@pincode,@mobile,@abhanumber,@abhaaddress,@fullname,@gender,@photo,@sessionid)";
                        cmd = new SqlCommand(sqlcreatetable, conn);
                        cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                        AddProfileParameters(cmd);
                        if (conn.State == System.Data.ConnectionState.Closed)
                            conn.Open();
                        cmd.ExecuteNonQuery();
                        conn.Close();
                    }

                    catch { }
                    try
                    {

                        // Checks for an existing shared record with the same number and address.
                        // The insert below runs only when none is found, so repeated calls for one
                        // profile add a single row.
                        string V_SQLbb = "select abhaAddresskddk from ABDMRECORDSHOWONLINE where abhaNumberkddk1=@abhanumber and abhaAddresskddk=@abhaaddress";

                        SqlDataAdapter da = new SqlDataAdapter();
                        DataSet ds = new DataSet();
                        if (conn.State == System.Data.ConnectionState.Closed)
                            conn.Open();
                        cmd = new SqlCommand(V_SQLbb, conn);
                        cmd.Parameters.AddWithValue("@abhanumber", as10);
                        cmd.Parameters.AddWithValue("@abhaaddress", as11);
                        da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        // After Fill with a SELECT, Tables[0] exists even when no rows match, so
                        // the row count decides the insert.
                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {
                            try
                            {

                                string sqlcreatetable = "insert into ABDMRECORDSHOWONLINE (firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image) values(@firstname,@secondname,@lastname,@dateofbirth,@address,@statename,@districtname,@pincode,@mobile,@abhanumber,@abhaaddress,@fullname,@gender,@photo)";
                                cmd = new SqlCommand(sqlcreatetable, conn);
                                AddProfileParameters(cmd);
                                if (conn.State == System.Data.ConnectionState.Closed)
                                    conn.Open();
                                cmd.ExecuteNonQuery();
                                conn.Close();
                            }

                            catch { }

                        }





                    }
                    catch { } try
                    {


                        // Updates reception records whose pancard column holds the hyphen-free
                        // ABHA number. Date of birth and gender are not changed here.
                        string sqlcreateupadatedasre = " update tblreception set phno=@mobile, fname=@firstname,sname=@secondname,lname=@lastname, address=@address,Patientname=@fullname,state=@statename,distincd=@districtname,pincode=@pincode,photoimage=@photo where pancard=@abhanumber";

                        cmd = new SqlCommand(sqlcreateupadatedasre, conn);
                        AddProfileParameters(cmd);
                        if (conn.State == System.Data.ConnectionState.Closed)
                            conn.Open();
                        // Runs only with a non-empty number, so an empty value never matches rows
                        // with an empty pancard. The connection may stay open afterward; the
                        // read-back checks its state.
                        if (as10 != "")
                            cmd.ExecuteNonQuery();

                    }

                    catch { }







                }
            }
            catch
            {
            }


            Priscription allpatintasss = new Priscription();


            try

            {

                List<Priscription> chiefcomplaints = new List<Priscription>();




                // Reads back the row or rows stored for this session, so the result depends on the
                // delete and insert above having run in that order.
                string Sqlww = "select firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image from [19abundaleabdmn] where sessionid=@sessionid";
               
                if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                
                cmd = new SqlCommand(Sqlww, conn);
                cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                using SqlDataReader mt = cmd.ExecuteReader();
               

                while (mt.Read())
                {
                    Priscription cc = new Priscription();
                    cc.firstname = mt["firstname"].ToString();
                    cc.secondname = mt["secondname"].ToString();
                    cc.lastname = mt["lastname"].ToString();
                    cc.dateofbirthdae = mt["dateofbirthdae"].ToString();
                    cc.addresdkddk = mt["addresdkddk"].ToString();
                    cc.stateNamekddk = mt["stateNamekddk"].ToString();
                    cc.districtNamekddk = mt["districtNamekddk"].ToString();
                    cc.pinCodekddk = mt["pinCodekddk"].ToString();
                    cc.mobilekddk = mt["mobilekddk"].ToString();
                    cc.abhaNumberkddk1 = mt["abhaNumberkddk1"].ToString();
                    cc.abhaAddresskddk = mt["abhaAddresskddk"].ToString();
                    cc.fullNamekddk = mt["fullNamekddk"].ToString();
                    cc.genderfinald = mt["genderfinald"].ToString();
                    cc.abhadetailsprofileimagephooto = mt["base64Image"].ToString();
                    // Overwritten on each row, so the session ends up holding the photo of the
                    // last row read.
                    HttpContext.Session.SetString("ABDMimageofpatientdetaisd", mt["base64Image"].ToString());

                    chiefcomplaints.Add(cc);



                }






                mt.Close();
                // The list is assigned only after the reader loop completes; an exception while
                // reading skips this assignment.
                allpatintasss.Fillchiefcomplaintdetailsd = chiefcomplaints;
            }
            catch { }






            // Returns the list as JSON. When no profile was fetched or stored, the list is empty.
            return Json(allpatintasss.Fillchiefcomplaintdetailsd);
        }
    }
}
