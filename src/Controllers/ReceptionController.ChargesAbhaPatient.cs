/*
 * Handles two steps of the ABHA-linked reception flow for the charges screen: linking an incoming
 * ABHA number to a patient record, and loading that record for display. Indexfinalopdrecord puts
 * the incoming ABHA number and address into session. When the session flag
 * "checkstatusbothtop2ornot" is "2", it first runs mobileverifyrecordwlfidkkkddd. That method gets
 * an access token and verifies the user with the stored txnId and token. It then fetches the
 * profile and rewrites this session's rows in [19abundaleabdmn]. Indexfinalopdrecord then stores
 * the latest matching rep_detailid under "Autopatientregularpatient", the same session keys
 * Indexupdatecharge reads to build its view model.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Threading.Tasks;
using WebApplication1.Models;


namespace WebApplication1.Controllers
{
    public partial class ReceptionController : Controller
    {
        /// <summary>
        /// Builds the Priscription view model for the update-charge page from the reception row
        /// whose rep_detailid is in session, adding a computed age text and a single-entry gender
        /// list.
        /// </summary>
        public IActionResult Indexupdatecharge()
        {
            try
            {
                // When the shared status is empty or "Ram", the user is logged out and sent to
                // Home/Login. If clearing the cookie or session throws, the rethrow below lands in
                // the outer empty catch and the page is built anyway.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        // Appending an empty value with an expiry one day in the past makes the
                        // browser drop the EventChannel cookie.
                        Response.Cookies.Append("EventChannel", "", new CookieOptions()
                        {
                            Expires = DateTime.Now.AddDays(-1)
                        });
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            catch
            {

            }
            // Round-tripping through ToShortDateString drops the time of day, so the age below is
            // measured from midnight of today. The result is then formatted as yyyy-MM-dd.
            var firstdarte2kdsddkk99 = DateTime.Parse(DateTime.Now.ToShortDateString());
            string firstcurrentreportdateinformat999 = string.Format("{0:yyyy-MM-dd}", firstdarte2kdsddkk99).ToString();
            Priscription model = new Priscription();
            model.ComDrrefrencedropdown = drrefrencedropdown();
            model.paytenttypelist = Patienttypedropdown();
            model.companynamelist = companynamedropdown();
            model.insurancecompanylist = insurancecompnaydropdown();
            model.tpanamelist = tpamasterdropdown();
            model.Fruits = PopulateFruits();
            model.Fruitschargename = PopulateFruitsnew();
            model.Paymodedetailsdlist = Paymodefunctionferdated();
            // This list is replaced per row further down, so it only survives when the query
            // returns no rows.
            model.PatientGender = PatientGenderdetailsd();
            model.FirstCurrentdate = firstcurrentreportdateinformat999;
            string Connectionstringkddk = _configuration.GetConnectionString("DatabaseConnection");
            // Holds the rep_detailid that Indexfinalopdrecord stores. When it is absent, the
            // parameter becomes an empty string and the query returns no rows, leaving usersinfo
            // unset.
            string dddatehdkdjjjd = HttpContext.Session.GetString("Autopatientregularpatient");
            string ddccccqpqkds = dddatehdkdjjjd;
            // Any exception in the query or the row loop is swallowed by the empty catch below.
            // Because usersinfo is only assigned after the loop finishes, a failure leaves it
            // unset while the view still renders.
            try
            {

                // Filters on a single rep_detailid, so the grouping yields at most one row per
                // distinct reception value. Max(rep_detailid) is just that id. The ABHA address
                // and number are also returned under the aliases voteridcard and pancard, but only
                // the original column names are read below.
                string querydd = "select t1.abhanumber,t1.abhaaddress,t.patinetage,t.[20newrecord5] as 'uh',t1.opdnoipdno,t.Patientname as 'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,'' as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhaaddress as 'voteridcard',t1.abhanumber as 'pancard',t.fname,t.sname,t.lname,t.state,t.distincd,t.pincode,Format(t.checkdate,'yyyy-MM-dd') as 'dateofbirthdae' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  where  t1.rep_detailid=@repdetailid  group by t.patinetage,t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t1.abhaaddress,t1.abhanumber,t.fname,t.sname,t.lname,t.state,t.distincd,t.pincode,t.checkdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";
                List<Priscription> ListData = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(Connectionstringkddk))
                {
                    SqlCommand cmd = new SqlCommand(querydd, con);
                    cmd.Parameters.AddWithValue("@repdetailid", ddccccqpqkds ?? "");
                    con.Open();
                    SqlDataReader rdkdrrev = cmd.ExecuteReader();
                    while (rdkdrrev.Read())
                    {
                        Priscription obj = new Priscription();
                        obj.firstname = rdkdrrev["fname"].ToString();
                        obj.secondname = rdkdrrev["sname"].ToString();
                        obj.lastname = rdkdrrev["lname"].ToString();
                        obj.dateofbirthabhanew = rdkdrrev["dateofbirthdae"].ToString();
                        string abddd = rdkdrrev["dateofbirthdae"].ToString();
                        obj.stateNamekddk = rdkdrrev["state"].ToString();
                        obj.districtNamekddk = rdkdrrev["distincd"].ToString();
                        obj.pinCodekddk = rdkdrrev["pincode"].ToString();
                        // Convert.ToInt32 throws on a NULL repid, opdnoipdno or rep_detailid, and
                        // the outer catch then ends the whole load.
                        obj.Uhidautoid = Convert.ToInt32(rdkdrrev["un"]);
                        obj.ComUhidno = rdkdrrev["uh"].ToString();
                        obj.OPDOpdno = Convert.ToInt32(rdkdrrev["opdnoipdno"]);
                        obj.ComPatientName = rdkdrrev["Patientname1"].ToString();
                        obj.Comfathername = rdkdrrev["Fathername"].ToString();
                        obj.ComAdharcardno = rdkdrrev["adharcard"].ToString();
                        obj.mobilekddk = rdkdrrev["phno"].ToString();
                        obj.OPDDoctorName = rdkdrrev["dr"].ToString();
                        obj.addresdkddk = rdkdrrev["address"].ToString();
                        obj.Comsex = rdkdrrev["Sex"].ToString();
                        // The variable that carried the rep_detailid is reused to hold the Sex
                        // value for the gender list built after the age.
                        ddccccqpqkds = rdkdrrev["Sex"].ToString();
                        obj.Patietnautoid = Convert.ToInt32(rdkdrrev["PatientID"]);
                        obj.patienttyperegularorno = "R";
                        // Overwrites the Aadhaar value read a few lines up, so ComAdharcardno ends
                        // up holding the ABHA number.
                        obj.ComAdharcardno = rdkdrrev["abhanumber"].ToString();
                        // ABHA address precedence is as follows. A non-empty
                        // "TokenProcessAbhaddress" wins and is cleared. Otherwise a non-empty
                        // "pdfABHAAddressid" wins and is cleared. Otherwise the database value is
                        // used. Clearing makes each session override apply to one page load only.
                        if ((HttpContext.Session.GetString("TokenProcessAbhaddress") ?? "") == "")
                        {
                            // When the session value equals the database value, either could be
                            // shown; the database one is used and the session key is still
                            // cleared.
                            if (rdkdrrev["abhaaddress"].ToString() == (HttpContext.Session.GetString("pdfABHAAddressid") ?? ""))
                            {
                                obj.ComABHAAdharcardAddress = rdkdrrev["abhaaddress"].ToString();
                                HttpContext.Session.SetString("pdfABHAAddressid", "");
                            }
                            else
                            {
                                if ((HttpContext.Session.GetString("pdfABHAAddressid") ?? "") == "")
                                {
                                    obj.ComABHAAdharcardAddress = rdkdrrev["abhaaddress"].ToString();
                                }
                                else
                                {
                                    obj.ComABHAAdharcardAddress = (HttpContext.Session.GetString("pdfABHAAddressid") ?? "");
                                    HttpContext.Session.SetString("pdfABHAAddressid", "");
                                }
                            }
                        }
                        else
                        {
                            obj.ComABHAAdharcardAddress = (HttpContext.Session.GetString("TokenProcessAbhaddress") ?? "");
                            HttpContext.Session.SetString("TokenProcessAbhaddress", "");
                        }
                        string firstyerasdskll = "";

                        try
                        {
                            // An empty or unparseable date of birth throws here. The empty catch
                            // then leaves the age text as "".
                            var date1dsdskkldll = DateTime.Parse(abddd.ToString());
                            var date2dsdskkldll = DateTime.Parse(firstcurrentreportdateinformat999.ToString());
                            var yWrocnfgdf = date2dsdskkldll.Subtract(date1dsdskkldll);
                            // Adding the span to DateTime.MinValue turns it into calendar parts
                            // counted from year 1. For example, a span of 400 days lands on year
                            // 2, February 5th. Subtracting 1 from each part gives 1 year, 1 month
                            // and 4 days, which prints as "1 Yrs/1 Months/4 Days".
                            DateTime bdsdsdswe = (DateTime.MinValue + yWrocnfgdf);

                            int yearddd = bdsdsdswe.Year - 1;
                            int monthsddd = bdsdsdswe.Month - 1;
                            int daysdddd = bdsdsdswe.Day - 1;

                            if (yearddd != 0)
                            {
                                firstyerasdskll = yearddd.ToString() + " Yrs";
                            }
                            if (monthsddd != 0)
                            {
                                if (firstyerasdskll == "")
                                {
                                    firstyerasdskll = monthsddd.ToString() + " Months";
                                }
                                else
                                {
                                    firstyerasdskll = firstyerasdskll + "/" + monthsddd.ToString() + " Months";
                                }
                            }
                            // Years and months are only printed when non-zero, but days are always
                            // printed. A span of 365 days gives "1 Yrs/0 Days", and a span of zero
                            // gives "0 Days".
                            if (daysdddd != 0)
                            {
                                if (firstyerasdskll == "")
                                {
                                    firstyerasdskll = daysdddd.ToString() + " Days";
                                }
                                else
                                {
                                    firstyerasdskll = firstyerasdskll + "/" + daysdddd.ToString() + " Days";
                                }
                            }
                            else
                            {
                                if (firstyerasdskll == "")
                                {
                                    firstyerasdskll = daysdddd.ToString() + " Days";
                                }
                                else
                                {
                                    firstyerasdskll = firstyerasdskll + "/" + daysdddd.ToString() + " Days";
                                }
                            }
                        }
                        catch
                        {

                        }

                        obj.PatientAge = firstyerasdskll.ToString(); ;
                        List<SelectListItem> sexupadted = new List<SelectListItem>();

                        // Any Sex value other than exactly "Male", including empty, produces the
                        // Female entry with value "2".
                        if (ddccccqpqkds.ToString() == "Male")
                        {
                            sexupadted.Add(new SelectListItem
                            {
                                Text = "Male".ToString(),
                                Value = "1".ToString()
                            });
                        }
                        else
                        {
                            sexupadted.Add(new SelectListItem
                            {
                                Text = "Female".ToString(),
                                Value = "2".ToString()
                            });
                        }
                        // The list is reassigned on every row, so the last row read decides the
                        // gender shown.
                        model.PatientGender = sexupadted;
                        ListData.Add(obj);
                    }
                    model.usersinfo = ListData;
                }
            }
            catch
            {
            }

            return View(model);
        }



        /// <summary>
        /// Verifies the ABHA holder against an external API and stores the returned profile in
        /// [19abundaleabdmn] for the current session id. It gets an access token, reads the txnId
        /// and token saved earlier for this ABHA number and session, posts the verify request, and
        /// then fetches the profile. Every failure is swallowed. The returned string is never
        /// assigned, so callers only get the side effects: Global.Sessionmastername,
        /// Sessiontokevalues, the "finalverifycheckrecord" session key, and the table rows.
        /// </summary>
        private async Task<string> mobileverifyrecordwlfidkkkddd(string accessddd)
        {

            string kdkkdkd = "";

            string Connectionstring = _configuration.GetConnectionString("DatabaseConnection");

            using SqlConnection conn = new SqlConnection(Connectionstring);
            try
            {
                string responcontddd = "";


                string xtxnIdrkek = "";
                string xtokenrkek = "";
                // GetAccessAsync is awaited on a thread-pool task and blocked on with Wait. The
                // token is taken only when the raw response text contains "accessToken". Otherwise
                // whatever Global.Sessionmastername already holds is used.
                var chcekloginyy = Task.Run(async () => await GetAccessAsync());
                chcekloginyy.Wait();
                string resultcheknbbb = chcekloginyy.Result;
                if (resultcheknbbb.Contains("accessToken"))
                {
                    var resultcheknbbbuyxxyy = JObject.Parse(resultcheknbbb);
                    var resultcheknbbbhiyhcxx = resultcheknbbbuyxxyy["accessToken"];
                    Global.Sessionmastername = resultcheknbbbhiyhcxx.ToString();
                }
                // Both API calls run only with a non-empty access token. Without one,
                // responcontddd stays empty and the table is left untouched.
                if (Global.Sessionmastername != "")
                {
                    Sessiontokevalues = Global.Sessionmastername;
                    HttpClient client = new HttpClient();

                    string aaabbvnbjuqiiphh = "";
                    try
                    {
                        // Loads the txnId and token saved for this ABHA number in the current
                        // session; only the first row is used. With no row, both stay empty and
                        // the verify request is still sent with empty values.
                        string querygr = "select firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image,tokennof,txtId from [19abundaleabdmn] where abhaNumberkddk1=@abhanumber and sessionid=@sessionid";

                        DataSet ds02 = new DataSet();
                        if (conn.State == System.Data.ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmds = new SqlCommand(querygr, conn);
                        cmds.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                        cmds.Parameters.AddWithValue("@abhanumber", accessddd ?? "");
                        SqlDataAdapter adptr = new SqlDataAdapter(cmds);
                        adptr.Fill(ds02);
                        if (ds02 != null)
                        {
                            if (ds02.Tables[0].Rows.Count != 0)
                            {
                                xtxnIdrkek = ds02.Tables[0].Rows[0]["txtId"].ToString();
                                aaabbvnbjuqiiphh = ds02.Tables[0].Rows[0]["abhaNumberkddk1"].ToString();
                                xtokenrkek = ds02.Tables[0].Rows[0]["tokennof"].ToString();
                            }
                        }
                    }
                    catch
                    {
                    }
                    string checkfinaluserverifydetisldf = "";
                    try
                    {
                        // The verify call sends the stored token in T-token and a new GUID as
                        // REQUEST-ID. It also sends the current UTC time to the millisecond in ISO
                        // form and the access token as the bearer. A non-success status throws
                        // inside this try, which leaves the response text empty.
                        var request1 = new HttpRequestMessage(HttpMethod.Post, Global.verifyloginuserapiworkglobal);
                        request1.Headers.Add("T-token", "Bearer " + xtokenrkek);
                        request1.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        request1.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        request1.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);
                        // The JSON body is built by concatenation, so the ABHA number and txnId
                        // are inserted into the string without escaping.
                        var content1 = new StringContent("{\r\n    \"ABHANumber\":\"" + aaabbvnbjuqiiphh.ToString() + "\",\r\n    \"txnId\":\"" + xtxnIdrkek.ToString() + "\"\r\n}" + "", null, "application/json");
                        request1.Content = content1;
                        var response1 = await client.SendAsync(request1);
                        //ensure the API responded success
                        response1.EnsureSuccessStatusCode();
                        checkfinaluserverifydetisldf = await response1.Content.ReadAsStringAsync();
                    }
                    catch
                    {
                    }

                    // A "token" in the verify response replaces the stored one for the profile
                    // call. If the response has none, or fails to parse, the token read from the
                    // table is used instead.
                    if (checkfinaluserverifydetisldf.Contains("token"))
                    {
                        try
                        {
                            var chcekloginyy33dsd = JObject.Parse(checkfinaluserverifydetisldf);
                            var chcekloginyy33dsdddkd = chcekloginyy33dsd["token"];
                            xtokenrkek = chcekloginyy33dsdddkd.ToString();
                        }
                        catch
                        {
                        }
                    }
                    try
                    {
                        // The profile request carries the user token in X-token, unlike the verify
                        // call, which uses T-token.
                        var request2 = new HttpRequestMessage(HttpMethod.Get, Global.profileaccountapiworkglobal);
                        request2.Headers.Add("X-token", "Bearer " + xtokenrkek);
                        request2.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        request2.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        request2.Headers.Add("Authorization", "Bearer " + Sessiontokevalues);
                        var response2 = await client.SendAsync(request2);
                        //ensure the API responded success
                        response2.EnsureSuccessStatusCode();

                        responcontddd = await response2.Content.ReadAsStringAsync();
                    }
                    catch
                    {
                    }
                }

                try
                {
                    // The table is rewritten only when the profile text contains "address". All
                    // rows for this session id are deleted first, including the one that supplied
                    // the txnId and token. The new row is then inserted without those two columns.
                    if (responcontddd.Contains("address"))
                    {
                        try
                        {
                            string querysdjkddd = "delete from [19abundaleabdmn] where sessionid=@sessionid";
                            SqlCommand cmd = new SqlCommand(querysdjkddd, conn);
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
                        // Parsing happens outside an inner try, so a malformed profile reaches the
                        // outer catch and nothing is inserted after the delete.
                        var resultcheknbbbuyxxyy = JObject.Parse(responcontddd);

                        string firstname = "";
                        string middlename = "";
                        string lastname = "";
                        string dateofbirth = "";
                        string addres = "";
                        string stateName = "";
                        string districtName = "";
                        string pinCode = "";
                        string mobile = "";
                        string abhaNumber = "";
                        string abhaAddress = "";
                        string fullName = "";
                        string genderfinal = "";
                        string base64Image = "";


                        // Each field has its own try because the JObject indexer returns null for
                        // a missing property, and ToString on that throws. A missing field
                        // therefore just stays "".
                        try
                        {
                            firstname = resultcheknbbbuyxxyy["firstName"].ToString();
                        }
                        catch
                        {
                        }
                        try
                        {
                            middlename = resultcheknbbbuyxxyy["middleName"].ToString();

                        }
                        catch
                        {
                        }

                        try
                        {
                            lastname = resultcheknbbbuyxxyy["lastName"].ToString();
                        }
                        catch
                        {
                        }
                        try
                        {
                            // Only "M" and "F" are mapped. Any other gender code stores an empty
                            // gender.
                            if (resultcheknbbbuyxxyy["gender"].ToString() == "M")
                            {
                                genderfinal = "Male";
                            }
                            else if (resultcheknbbbuyxxyy["gender"].ToString() == "F")
                            {
                                genderfinal = "Female";
                            }
                            else
                            {
                                genderfinal = "";
                            }

                        }
                        catch
                        {
                        }
                        // dateofbirth is always empty at this point, so the date is first composed
                        // as year-month-day from the separate parts, without zero padding. If any
                        // part is missing, the exception leaves it empty and the whole dateOfBirth
                        // field is tried next.
                        if (dateofbirth == "")
                        {
                            dateofbirth = "";
                            try
                            {
                                string yearfinal = resultcheknbbbuyxxyy["yearOfBirth"].ToString();
                                string dayfinal = resultcheknbbbuyxxyy["dayOfBirth"].ToString();
                                string monthfinal = resultcheknbbbuyxxyy["monthOfBirth"].ToString();
                                dateofbirth = yearfinal + "-" + monthfinal + "-" + dayfinal;
                            }
                            catch
                            {

                            }
                        }
                        if (dateofbirth == "")
                        {
                            try
                            {
                                dateofbirth = resultcheknbbbuyxxyy["dateOfBirth"].ToString();
                            }
                            catch
                            {
                            }
                        }



                        try
                        {
                            addres = resultcheknbbbuyxxyy["address"].ToString();
                        }
                        catch
                        {
                        }
                        try
                        {
                            stateName = resultcheknbbbuyxxyy["stateName"].ToString();
                        }
                        catch
                        {
                        }
                        try
                        {
                            districtName = resultcheknbbbuyxxyy["districtName"].ToString();
                        }
                        catch
                        {
                        }
                        try
                        {
                            pinCode = resultcheknbbbuyxxyy["pincode"].ToString();

                        }
                        catch
                        {
                        }
                        // The repeated read runs outside any inner try. If pincode is absent from
                        // the profile, the exception reaches the outer catch and no row is
                        // inserted. The same pattern applies to ABHANumber, preferredAbhaAddress
                        // and name below.
                        if (pinCode == "")
                        {
                            pinCode = resultcheknbbbuyxxyy["pincode"].ToString();
                        }
                        try
                        {
                            mobile = resultcheknbbbuyxxyy["mobile"].ToString();

                        }
                        catch
                        {
                        }


                        try
                        {
                            string reco = resultcheknbbbuyxxyy["ABHANumber"].ToString();
                            // Dashes are stripped, so a value such as "12-3456" is stored as
                            // "123456".
                            abhaNumber = reco.Replace("-", string.Empty);
                        }
                        catch
                        {
                        }
                        if (abhaNumber == "")
                        {
                            string reco222 = resultcheknbbbuyxxyy["ABHANumber"].ToString();
                            abhaNumber = reco222.Replace("-", string.Empty);

                        }
                        // Replaces the raw ABHA number that Indexfinalopdrecord put in this key
                        // with the dash-free form from the profile.
                        HttpContext.Session.SetString("finalverifycheckrecord", abhaNumber ?? "");
                        try
                        {
                            abhaAddress = resultcheknbbbuyxxyy["preferredAbhaAddress"].ToString();

                        }
                        catch
                        {
                        }
                        if (abhaAddress == "")
                        {
                            abhaAddress = resultcheknbbbuyxxyy["preferredAbhaAddress"].ToString();

                        }
                        try
                        {
                            fullName = resultcheknbbbuyxxyy["name"].ToString();

                        }
                        catch
                        {
                        }
                        if (fullName == "")
                        {
                            fullName = resultcheknbbbuyxxyy["name"].ToString();

                        }


                        try
                        {
                            base64Image = resultcheknbbbuyxxyy["profilePhoto"].ToString();

                        }
                        catch
                        {
                        }
                        try
                        {
                            // Inserts the profile under the current session id so later steps in
                            // the same session can read it back by sessionid.
                            string querydd = "insert into [19abundaleabdmn] (firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image,sessionid) values(@firstname,@secondname,@lastname,@dateofbirth,@address,@statename,@districtname,@pincode,@mobile,@abhanumber,@abhaaddress,@fullname,@gender,@base64image,@sessionid)";

                            SqlCommand cmd3ss = new SqlCommand(querydd, conn);
                            cmd3ss.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                            cmd3ss.Parameters.AddWithValue("@firstname", firstname);
                            cmd3ss.Parameters.AddWithValue("@secondname", middlename);
                            cmd3ss.Parameters.AddWithValue("@lastname", lastname);
                            cmd3ss.Parameters.AddWithValue("@dateofbirth", dateofbirth);
                            cmd3ss.Parameters.AddWithValue("@address", addres);
                            cmd3ss.Parameters.AddWithValue("@statename", stateName);
                            cmd3ss.Parameters.AddWithValue("@districtname", districtName);
                            cmd3ss.Parameters.AddWithValue("@pincode", pinCode);
                            cmd3ss.Parameters.AddWithValue("@mobile", mobile);
                            cmd3ss.Parameters.AddWithValue("@abhanumber", abhaNumber);
                            cmd3ss.Parameters.AddWithValue("@abhaaddress", abhaAddress);
                            cmd3ss.Parameters.AddWithValue("@fullname", fullName);
                            cmd3ss.Parameters.AddWithValue("@gender", genderfinal);
                            cmd3ss.Parameters.AddWithValue("@base64image", base64Image);
                            if (conn.State == System.Data.ConnectionState.Closed)
                            {
                                conn.Open();
                            }
                            cmd3ss.ExecuteNonQuery();
                            // The connection is closed explicitly here and disposed again by the
                            // using declaration at the end of the method.
                            conn.Close();
                        }
                        catch
                        {
                        }
                    }




                }
                catch
                {

                }



            }
            catch
            {

            }
            return kdkkdkd;

        }

        /// <summary>
        /// patientId is the ABHA number and patientId111 the ABHA address. The method stores both
        /// in session, optionally refreshes the profile, and then redirects. It goes to Indexupdate
        /// when a reception record matches the number, and to Index otherwise.
        /// </summary>
        public IActionResult Indexfinalopdrecord(string patientId, string patientId111)
        {
            HttpContext.Session.SetString("finalverifycheckrecord", patientId ?? "");
            HttpContext.Session.SetString("pdfABHAAddressid", patientId111 ?? "");
            // A missing flag defaults to "0", so the external verification runs only when the flag
            // is exactly "2". The call is blocked on with Wait, and its result is ignored.
            if ((HttpContext.Session.GetString("checkstatusbothtop2ornot") ?? "0") == "2")
            {
                var smaekdskkkdyCchyyda = Task.Run(async () => await mobileverifyrecordwlfidkkkddd(patientId));
                smaekdskkkdyCchyyda.Wait();
                string resultcyyda = smaekdskkkdyCchyyda.Result;
            }
            string accsmdkkdkd = "1";
            try
            {
                string Connectionstringsdkdkds = _configuration.GetConnectionString("DatabaseConnection");

                using SqlConnection conn = new SqlConnection(Connectionstringsdkdkds);
                // Picks the newest reception detail, by highest rep_detailid, whose pancard column
                // equals the ABHA number passed in.
                string querysdkdkd = "select top 1 t.repid,t1.rep_detailid from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) where pancard=@pancard order by t1.rep_detailid desc";
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }
                SqlCommand cmd45sdkkd = new SqlCommand(querysdkdkd, conn);
                cmd45sdkkd.Parameters.AddWithValue("@pancard", patientId ?? "");
                SqlDataAdapter adptrsdkdkds = new SqlDataAdapter(cmd45sdkkd);
                DataSet ds22sdss = new DataSet();
                adptrsdkdkds.Fill(ds22sdss);
                if (ds22sdss != null)
                {
                    if (ds22sdss.Tables[0].Rows.Count != 0)
                    {
                        string sd1iiidd = ds22sdss.Tables[0].Rows[0]["rep_detailid"].ToString();
                        // "2" marks a match and leads to Indexupdate. "1" covers both no match and
                        // any exception from the lookup, which leads to Index.
                        accsmdkkdkd = "2";
                        try
                        {
                            // This rep_detailid is the key Indexupdatecharge reads to load the
                            // patient row.
                            this.HttpContext.Session.SetString("Autopatientregularpatient", sd1iiidd);
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        accsmdkkdkd = "1";
                    }
                }
            }
            catch
            {
            }
            // Redirects to Index, the new-patient path, when no reception record matched or the
            // lookup failed.
            if (accsmdkkdkd == "1")
            {

                return RedirectToAction("Index");
            }
            else
            {
                return RedirectToAction("Indexupdate");
            }
        }
    }
}
