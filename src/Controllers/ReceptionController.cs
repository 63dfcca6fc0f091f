/*
 * Handles the reception screens that tie patients to ABHA (Ayushman Bharat Health Account) details
 * and list the day's visits. AbhaDetailIndex finds the latest reception visit for an ABHA number
 * and the profile-share row for a token, fills a Priscription model for the view, and writes the
 * profile fields back onto matching tblreception rows. AlternetsendOTP uses
 * SendHttpRequestAsyncalternetopd, which gets an access token from GetAccessAsync and posts a
 * mobile OTP request; the returned txnId is kept in session. The listing actions first check
 * Global.sessionstatusactiveandclose and send the user to login when it is empty or "Ram";
 * otherwise each queries the database through its own SqlConnection. Most database and parsing
 * errors fall into empty catch blocks, so the view then gets an empty or partly filled model
 * instead of an error.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Data.SqlClient;
using WebApplication1.Models;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace WebApplication1.Controllers


{
    [SessionCheck]

    public partial class ReceptionController : Controller
    {


        /// <summary>
        /// Supplies the "DatabaseConnection" connection string that each action reads when it runs.
        /// </summary>
        private readonly IConfiguration _configuration;

        private string linktokenvaluesfocontextsession = "";
        /// <summary>
        /// Holds the access token taken from the last GetAccessAsync response and sent as the
        /// Authorization bearer value. ASP.NET Core builds a new controller for each request, so
        /// this field starts empty on every request.
        /// </summary>
        private string Sessiontokevalues = "";
        // New OPD, UHID and bill numbers are the highest stored number plus one, so the saves that
        // take them run one at a time.
        private static readonly System.Threading.Lock numberinglock = new System.Threading.Lock();

        /// <summary>
        /// IConfiguration comes from dependency injection, and the constructor only stores it.
        /// </summary>
        public ReceptionController(IConfiguration configuration)
        {
            _configuration = configuration;

        }



        /// <summary>
        /// data3 is the ABHA number as typed and data2 is the profile-share token number; data1 is
        /// not read. Two lookups fill two lists on the model, and a matching profile row then
        /// drives an update of tblreception.
        /// </summary>
        public IActionResult AbhaDetailIndex(string data1, string data2, string data3)
        {
            // The connection is disposed when the method returns. All three commands below share
            // it, and each reopens it only if it is closed.
            String connectioString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectioString);
            SqlCommand cmd;

            string vsdg = HttpContext.Session.GetString("finalrecordvaluetakeintextbox") ?? "";


            string PhoneNumber = "";
            Priscription model1 = new Priscription();

            string AbhaAddress = "";
            string ABDMFullName = "";
            // Cleared up front so a photo from an earlier patient is not left in session when this
            // ABHA number has no stored visit.
            HttpContext.Session.SetString("ABDMimageofpatientdetaisd", "");
            string abdmPhoto = "";
            string PreferredAbhaAddress = "";

            string Register_Mobile = "";
            string vss = "";
            string page = "";

            string tm2 = "";

            List<Priscription> Searchlist2 = null;
            string qqd = "";

            string llll = "";
            string gg = "";
            string bgf = "";


            try
            {


                // If data3 is null, ToString throws and the empty catch leaves gg and bgf as "",
                // so the first lookup is skipped. With hyphens removed, "11-22-33" becomes
                // "112233", the form stored in abhanumber and pancard.
                bgf = data3.ToString();
                gg = bgf.Replace("-", string.Empty);




            }
            catch
            {

            }





            string ytw = "";
            string rc1cv1 = "";


            try
            {
                List<Priscription> Searchlist = new List<Priscription>();
                // An empty number skips the first lookup, and thiscodeforabdmfillreocrd is then
                // never set.
                if (gg != "")
                {



              // Picks only the newest visit (highest rep_detailid) linked to this ABHA number, so
              // at most one row comes back. It includes the UHID column 20newrecord5, aliased
              // goudno, and the stored photo.
              string  vfd = "select top 1 t.address,t.phno,t.state,t.distincd,t.pincode, t1.abhanumber,T1.abhaaddress,t.[20newrecord5] as 'goudno',t.photoimage from tblreception t inner join tblreception_detail t1 on (t.repid=t1.repid) where t1.abhanumber=@abhanumber order by t1.rep_detailid desc";
                  

                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }

                    cmd = new SqlCommand(vfd, con);
                    cmd.Parameters.AddWithValue("@abhanumber", gg);
                    // Closed at the end of the loop, because the next command on this connection
                    // cannot run while a reader is still open.
                    SqlDataReader dr62 = cmd.ExecuteReader();
                    while (dr62.Read())
                    {

                        Priscription UserModel = new Priscription();


                        ytw = "Yes";
                        // abdmPhoto keeps the photo for the profile row built in the second
                        // lookup, which has no photo column of its own.
                        abdmPhoto = dr62["photoimage"].ToString();
                        HttpContext.Session.SetString("ABDMimageofpatientdetaisd", abdmPhoto);
                        UserModel.abhaAddresskddk = dr62["abhaaddress"].ToString();
                        UserModel.addresdkddk = dr62["address"].ToString();
                        UserModel.stateNamekddk = dr62["state"].ToString();
                        UserModel.districtNamekddk = dr62["distincd"].ToString();
                        UserModel.pinCodekddk = dr62["pincode"].ToString();
                        UserModel.mobilekddk = dr62["phno"].ToString();
                        // Tells the view which UHID already carries this ABHA number.
                        UserModel.messaekdkdkdk = "Patient already linked with this UHID is " + dr62["goudno"].ToString();


                        Searchlist.Add(UserModel);

                    }
                    dr62.Close();

                    // The list holds one item when a visit was found and none otherwise.
                    model1.thiscodeforabdmfillreocrd = Searchlist;



                }


            }
            catch
            {                
            }




            // new fill start


            rc1cv1 = "";
            // Reset before the second lookup, so the update below only ever uses values read from
            // a profile row.
            AbhaAddress = "";
            ABDMFullName = "";
            PreferredAbhaAddress = "";

            Register_Mobile = "";
            qqd = "";
            page = "";
            llll = "";
            tm2 = "";
            vss = "";
            try
            {


                List<Priscription> Searchlist = new List<Priscription>();

                // Matches on the token number and on the ABHA number with its hyphens (bgf, not
                // gg). The date of birth comes back as yyyy-MM-dd text and the f columns are
                // aliased to the model's property names.
                string bnc = "select FORMAT(f5,'yyyy-MM-dd') as 'dateofbirthdae',f7 as 'addresdkddk',f9 as 'stateNamekddk',f8 as 'districtNamekddk',f10 as 'pinCodekddk',f6 as 'mobilekddk',f1 as 'abhaNumberkddk1',f2 as 'abhaAddresskddk',f3 as 'fullNamekddk',f4 as 'genderfinald',tokenno from tblcallbackprofileshare where tokenno=@tokenno and f1=@f1";

                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(bnc, con);
                // If data2 is null, ToString throws, the catch swallows it and
                // Fillchiefcomplaintdetailsd stays unset.
                cmd.Parameters.AddWithValue("@tokenno", data2.ToString());
                cmd.Parameters.AddWithValue("@f1", bgf.ToString());
                SqlDataReader dr1 = cmd.ExecuteReader();
                while (dr1.Read())
                {
                    Priscription UserModel = new Priscription();

                    UserModel.dateofbirthabhanew = dr1["dateofbirthdae"].ToString();
                    UserModel.addresdkddk = dr1["addresdkddk"].ToString();
                    // The locals keep the last row's values for the update below. AbhaAddress
                    // holds the address, Register_Mobile the state, llll the district, qqd the
                    // pincode, tm2 the mobile, ABDMFullName the ABHA number and PhoneNumber the
                    // full name.
                    AbhaAddress = dr1["addresdkddk"].ToString();

                    UserModel.stateNamekddk = dr1["stateNamekddk"].ToString();
                    Register_Mobile = dr1["stateNamekddk"].ToString();

                    UserModel.districtNamekddk = dr1["districtNamekddk"].ToString();

                    llll = dr1["districtNamekddk"].ToString();


                    UserModel.pinCodekddk = dr1["pinCodekddk"].ToString();
                    qqd = dr1["pinCodekddk"].ToString();

                    UserModel.mobilekddk = dr1["mobilekddk"].ToString();
                    tm2 = dr1["mobilekddk"].ToString();


                    UserModel.abhaNumberkddk1 = dr1["abhaNumberkddk1"].ToString();
                    vsdg = dr1["abhaNumberkddk1"].ToString();


                    UserModel.abhaAddresskddk = dr1["abhaAddresskddk"].ToString();
                    ABDMFullName = dr1["abhaNumberkddk1"].ToString();


                    UserModel.fullNamekddk = dr1["fullNamekddk"].ToString();
                    PhoneNumber = dr1["fullNamekddk"].ToString();


                    UserModel.genderfinald = dr1["genderfinald"].ToString();

                    UserModel.tokennofordownloadvalueskdd = dr1["tokenno"].ToString();

                    // The photo comes only from the first lookup. When that found nothing, the
                    // profile item gets a null photo and rc1cv1 stays "".
                    if (abdmPhoto == "")
                    {


                        UserModel.abhadetailsprofileimagephooto = null;
                    }
                    else
                    {

                        UserModel.abhadetailsprofileimagephooto = abdmPhoto;
                        rc1cv1 = abdmPhoto;

                    }
                    Searchlist.Add(UserModel);

                }

                dr1.Close();
                // Set only if the loop ends without an exception; a failed conversion or read
                // leaves this property unset.
                model1.Fillchiefcomplaintdetailsd = Searchlist;



            }
            catch
            {

            }

            // ABDMFullName is filled only by a profile row, so the update runs only when the
            // second lookup matched. The if guards the whole try block.
            if (ABDMFullName != "")
            try
            {



                // Overwrites every tblreception row whose pancard equals the hyphen-free ABHA
                // number, not just the newest visit. Phone, address, name, state, district,
                // pincode and photo are all replaced.
                string bnccv = " update tblreception set phno=@phno,address=@address,Patientname=@Patientname,state=@state,distincd=@distincd,pincode=@pincode,photoimage=@photoimage where pancard=@pancard";


                cmd = new SqlCommand(bnccv, con);
                cmd.Parameters.AddWithValue("@phno", tm2);
                cmd.Parameters.AddWithValue("@address", AbhaAddress);
                cmd.Parameters.AddWithValue("@Patientname", PhoneNumber);
                cmd.Parameters.AddWithValue("@state", Register_Mobile);
                cmd.Parameters.AddWithValue("@distincd", llll);
                cmd.Parameters.AddWithValue("@pincode", qqd);
                // rc1cv1 is "" when the first lookup found no photo, so the photoimage column is
                // then set to an empty string.
                cmd.Parameters.AddWithValue("@photoimage", rc1cv1);
                cmd.Parameters.AddWithValue("@pancard", gg);
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd.ExecuteNonQuery();

            }
            catch
            {

            }



            // new fill end



            return View(model1);




        }



        // OTP Alternet send api calling start

        [HttpPost]

        public IActionResult AlternetsendOTP(string name,string email)
        {



            #region GetAbhoNo

            // name carries the mobile number, and email is not read. The method returns plain
            // text: "Same", the API's message, or the raw response or error text.
            string aadhaarNo1 = name;
            string op = "";
            string returnResult = "";
            // A number equal to the one already held in session under abdmcheckmobilenumber
            // returns "Same" without calling the API. A missing session value counts as "".
            if ((HttpContext.Session.GetString("abdmcheckmobilenumber") ?? "") == aadhaarNo1)
            {


                returnResult = "Same";
            }
            else if (aadhaarNo1 != null)
            {
                // The request thread waits for the async call to finish, and Result then holds its
                // string.
                Task<string> result = Task.Run(async () =>
                {
                    string ram1 = await SendHttpRequestAsyncalternetopd(aadhaarNo1, "encryptiondsedd");
                    return ram1;
                });
                result.Wait();


                op = result.Result;

                // Only a reply containing txnId is parsed. Error text, a reason phrase or an
                // "Error: ..." string skips this block and is returned unchanged below.
                if(op.Contains("txnId"))
                {
                JObject json1 = JObject.Parse(op);

                string shs1 = json1["txnId"].ToString();
                // The transaction id from the OTP request is kept in session under
                // oldtxtidSessionmastername.
                HttpContext.Session.SetString("oldtxtidSessionmastername", shs1);

                returnResult = json1["message"].ToString();
                }

            }

            // An empty result here means the API reply had no usable message, so whatever op holds
            // is sent back, possibly "".
            if (returnResult.ToString()=="")
            {

                returnResult = op.ToString();
            }


            return Content(returnResult.ToString());

            #endregion

        }

        /// <summary>
        /// Gets a token, then posts an OTP request for the mobile number. The second parameter is
        /// not read. It returns the response body on success, the reason phrase on an HTTP error,
        /// "Error: " plus the message on an exception, and "" when no token is available.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncalternetopd(string aadhaarno, string encryptiondsedd)
        {
            string responses = "";

            // Blocks until GetAccessAsync returns its raw response text.
            Task<string> result = Task.Run(async () =>
            {
                string ssv1 = await GetAccessAsync();
                return ssv1;
            });
            result.Wait();

            var token = result.Result;

            // A response without accessToken leaves Global.Sessionmastername as it was, and that
            // value is used below. If it is empty, no request is sent.
            if(token.Contains("accessToken"))
            {
            JObject json = JObject.Parse(token);

            string skskk = json["accessToken"].ToString();

            Global.Sessionmastername = skskk;
            Sessiontokevalues = skskk;
            string uuuu1 = json["expiresIn"].ToString();

            }

            try
            {

                if (Global.Sessionmastername != "")
                {

                    string ippadd = Global.publicipaddress;

                    string divdfsss = aadhaarno.ToString();
                    // Sessiontokevalues is set from Global.Sessionmastername here, so the
                    // Authorization header always carries the token that passed the check above.
                    Sessiontokevalues = Global.Sessionmastername;
                    // The result of Valnelor for the number and the public IP address is what goes
                    // into the mobile field of the request body.
                    string results = Valnelor(divdfsss, ippadd);

                    Dictionary<string, string> dictResp = new Dictionary<string, string>();


                    string backendurl = Global.profileaccountrequestotpapiworkglobal;

                    using (HttpClient client = new HttpClient())
                    {

                        // Asks for a mobile login hint with the profile and mobile-verify object
                        // types under the abdm scope.
                        var data = new
                        {
                            objectType = new[] { "abha-profile", "mobile-verify" },
                            loginHint = "mobile",
                            mobile = results.ToString(),

                            scope = "abdm"
                        };

                        string jsonData = JsonConvert.SerializeObject(data);
                        // If the session has no XtokenSessionmastername value, the header is just
                        // "Bearer ". REQUEST-ID is a new GUID on every call, and TIMESTAMP is UTC
                        // with milliseconds and a trailing Z.
                        client.DefaultRequestHeaders.Add("X-Token", "Bearer " + HttpContext.Session.GetString("XtokenSessionmastername"));
                        client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                        client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                        var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

                        // The HttpClient is disposed when the using block ends, so each call opens
                        // a fresh client.
                        HttpResponseMessage response = await client.PostAsync(backendurl, content);


                        if (response.IsSuccessStatusCode)
                        {
                            // Handle successful response
                            string responseContent = await response.Content.ReadAsStringAsync();
                            responses = responseContent;
                        }
                        else
                        {
                            // Handle error response
                            dictResp.Add("Error Code:", response.StatusCode.ToString());
                            dictResp.Add("Erro: ", response.ReasonPhrase);

                            // Only the reason phrase is returned on an HTTP error; the status code
                            // goes into dictResp.
                            responses = response.ReasonPhrase;
                        }

                    }



                }


            }
            catch (Exception ex)
            {
                // The exception text contains no txnId, so AlternetsendOTP returns this string to
                // the caller as it is.
                return "Error: " + ex.Message;
            }



            return responses;

        }


        // OTP Alternet send api calling end


        //------------------------------------------------------------------------------------------------

        public IActionResult MainindexAdvance()
        {


            // Cleared on every visit, including the visit that ends in a redirect to login.
            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", "");



            try
            {

                // An empty or "Ram" flag ends the session: the EventChannel cookie is expired by a
                // past date, the flag is set to "Ram" and the session is cleared before the
                // redirect. Setting "Ram" keeps this condition true until something sets another
                // value.
                string wss = Global.sessionstatusactiveandclose;

                if (wss == "" || wss == "Ram")
                {


                    try
                    {
                        CookieOptions options = new CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1);

                        // Pass the option to your response object.
                        this.Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";

                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch
                    {
                        // The rethrow lands in the outer empty catch, so a failure in these logout
                        // steps falls through and the page data loads anyway.
                        throw;
                    }


                }
            }
            catch
            {
            }



            String connectioString = _configuration.GetConnectionString("DatabaseConnection");
            Priscription pharmacymodel = new Priscription();


            // Today's date as yyyy-MM-dd, matched against currenttoken below. The short date text
            // is parsed back with the current culture before formatting.
            string currentdate1 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

            // A sortable timestamp, compared with seconddate by both statements below.
            string currentdatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");


            string currenttime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();

      

            try
            {
                SqlConnection con = new SqlConnection(connectioString);


                // Marks status '1' on every open profile-share row whose seconddate has already
                // passed, so the query below no longer lists those rows.
                string sq1as = "update tblcallbackprofileshare set status='1' where seconddate<=@seconddate and status='0'"; SqlCommand cmd99 = new SqlCommand(sq1as, con);
                cmd99.Parameters.AddWithValue("@seconddate", currentdatetime);

                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                cmd99.ExecuteNonQuery();


                con.Close();
            }
            catch
            {


            }



            try
            {
                // Lists rows still at status '0', tagged with today's date, whose seconddate is
                // still ahead. The f columns map as in AbhaDetailIndex: f1 ABHA number, f2 ABHA
                // address, f3 name, f4 gender, f6 phone, f7 address.
                string uyt = "select tokenno,f3,f4,f5,f6,f7,f8,f2,f1 from tblcallbackprofileshare where status='0'  and currenttoken=@currenttoken and seconddate>=@seconddate";

                List<Priscription> Searchlist = new List<Priscription>();



                using (SqlConnection con5 = new SqlConnection(connectioString))
                {


                    SqlCommand cmd = new SqlCommand(uyt, con5);
                    cmd.Parameters.AddWithValue("@currenttoken", currentdate1);
                    cmd.Parameters.AddWithValue("@seconddate", currentdatetime);
                    con5.Open();
                    SqlDataReader dr5 = cmd.ExecuteReader();
                    while (dr5.Read())
                    {
                        Priscription UserModel = new Priscription();

                        UserModel.TokenNO = dr5["tokenno"].ToString();

                        UserModel.TokenName = dr5["f3"].ToString();
                        UserModel.TokenGender = dr5["f4"].ToString();
                        UserModel.TokenPhno = dr5["f6"].ToString();
                        UserModel.TokenAddress = dr5["f7"].ToString();
                        UserModel.TokenAbhaaddress = dr5["f2"].ToString();

                        UserModel.TokenAbhano = dr5["f1"].ToString();

                        Searchlist.Add(UserModel);
                    }


                    // Left unset if the query fails, so the view then gets no list.
                    pharmacymodel.usersinfo = Searchlist;
                }





            }
            catch
            {
            }







            return View(pharmacymodel);





        }









        public IActionResult Mainindex()
        {


            // Also clears the verify and token-process session keys, which the other listing
            // actions leave as they are.
            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", "");
            HttpContext.Session.SetString("finalverifycheckrecord", "");
            HttpContext.Session.SetString("TokenProcessDetailsd", "");



            try
            {

                string wss = Global.sessionstatusactiveandclose;

                if (wss == "" || wss == "Ram")
                {


                    try
                    {
                        CookieOptions options = new CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1);

                        // Pass the option to your response object.
                        this.Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";

                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch
                    {
                        throw;
                    }


                }
            }
            catch
            {
            }



            String connectioString = _configuration.GetConnectionString("DatabaseConnection");
            Priscription pharmacymodel = new Priscription();


            string currentdate1 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

            string currenttime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();



            try
            {
                // Returns today's visits whose detail remark is not 'IPD'; rows with a NULL remark
                // also fail that test. rep_detailid is in the GROUP BY, so Max gives each detail
                // row its own id and every visit is a separate row, ordered by repid and then OPD
                // number from highest down. The name shown is fax, a space and Patientname.
                string sql1 = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where  (t1.remark!='IPD') and t1.Currentdate=@currentdate  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc ";

                List<Priscription> Searchlist = new List<Priscription>();



                using (SqlConnection con5 = new SqlConnection(connectioString))
                {


                    SqlCommand cmd = new SqlCommand(sql1, con5);
                    cmd.Parameters.AddWithValue("@currentdate", currentdate1);
                    con5.Open();
                    SqlDataReader dr5 = cmd.ExecuteReader();
                    while (dr5.Read())
                    {
                        Priscription UserModel = new Priscription();


                        // Convert.ToInt32 throws on a NULL id or OPD number. The catch then drops
                        // every row, because usersinfo is set only after the loop ends.
                        UserModel.Uhidautoid = Convert.ToInt32(dr5["un"]);
                        UserModel.ComUhidno = dr5["uh"].ToString();
                        UserModel.OPDOpdno = Convert.ToInt32(dr5["opdnoipdno"]);

                        UserModel.ComPatientName = dr5["Patientname1"].ToString();

                        UserModel.Comfathername = dr5["Fathername"].ToString();

                        UserModel.ComAdharcardno = dr5["adharcard"].ToString();
                        UserModel.ComPhoneno = dr5["phno"].ToString();

                        UserModel.OPDDoctorName = dr5["dr"].ToString();
                        UserModel.ComAddress = dr5["address"].ToString();
                        UserModel.Comsex = dr5["Sex"].ToString();
                        UserModel.ABHANumber = dr5["abhanumber"].ToString();
                        UserModel.PreferredAbhaAddress = dr5["abhaaddress"].ToString();
                        UserModel.Patietnautoid = Convert.ToInt32(dr5["PatientID"]);


                        Searchlist.Add(UserModel);
                    }


                    pharmacymodel.usersinfo = Searchlist;
                }





            }
            catch
            {
            }







            return View(pharmacymodel);





        }



        public IActionResult Mainindexupdate()
        {


            // Same login check and visit query as Mainindex, but only the text-box session key is
            // cleared.
            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", "");



            try
            {

                string wss = Global.sessionstatusactiveandclose;

                if (wss == "" || wss == "Ram")
                {


                    try
                    {
                        CookieOptions options = new CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1);

                        // Pass the option to your response object.
                        this.Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";

                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch
                    {
                        throw;
                    }


                }
            }
            catch
            {
            }



            String connectioString = _configuration.GetConnectionString("DatabaseConnection");
            Priscription pharmacymodel = new Priscription();


            string currentdate1 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

            string currenttime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();



            try
            {
                // Same query as Mainindex, so the same remark and grouping rules apply.
                string sql1 = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where  (t1.remark!='IPD') and t1.Currentdate=@currentdate  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc ";

                List<Priscription> Searchlist = new List<Priscription>();



                using (SqlConnection con5 = new SqlConnection(connectioString))
                {


                    SqlCommand cmd = new SqlCommand(sql1, con5);
                    cmd.Parameters.AddWithValue("@currentdate", currentdate1);
                    con5.Open();
                    SqlDataReader dr5 = cmd.ExecuteReader();
                    while (dr5.Read())
                    {
                        Priscription UserModel = new Priscription();


                        UserModel.Uhidautoid = Convert.ToInt32(dr5["un"]);
                        UserModel.ComUhidno = dr5["uh"].ToString();
                        UserModel.OPDOpdno = Convert.ToInt32(dr5["opdnoipdno"]);

                        UserModel.ComPatientName = dr5["Patientname1"].ToString();

                        UserModel.Comfathername = dr5["Fathername"].ToString();

                        UserModel.ComAdharcardno = dr5["adharcard"].ToString();
                        UserModel.ComPhoneno = dr5["phno"].ToString();

                        UserModel.OPDDoctorName = dr5["dr"].ToString();
                        UserModel.ComAddress = dr5["address"].ToString();
                        UserModel.Comsex = dr5["Sex"].ToString();
                        UserModel.ABHANumber = dr5["abhanumber"].ToString();
                        UserModel.PreferredAbhaAddress = dr5["abhaaddress"].ToString();
                        UserModel.Patietnautoid = Convert.ToInt32(dr5["PatientID"]);


                        Searchlist.Add(UserModel);
                    }


                    pharmacymodel.usersinfo = Searchlist;
                }





            }
            catch
            {
            }







            return View(pharmacymodel);





        }




        public IActionResult Mainindexupdatew()
        {


            // Same login check and visit query as Mainindex, but only the text-box session key is
            // cleared.
            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", "");



            try
            {

                string wss = Global.sessionstatusactiveandclose;

                if (wss == "" || wss == "Ram")
                {


                    try
                    {
                        CookieOptions options = new CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1);

                        // Pass the option to your response object.
                        this.Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";

                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch
                    {
                        throw;
                    }


                }
            }
            catch
            {
            }



            String connectioString = _configuration.GetConnectionString("DatabaseConnection");
            Priscription pharmacymodel = new Priscription();


            string currentdate1 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

            string currenttime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();



            try
            {
                // Same query as Mainindex; a NULL id or OPD number again empties the whole list
                // through the catch.
                string sql1 = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where  (t1.remark!='IPD') and t1.Currentdate=@currentdate  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc ";

                List<Priscription> Searchlist = new List<Priscription>();



                using (SqlConnection con5 = new SqlConnection(connectioString))
                {


                    SqlCommand cmd = new SqlCommand(sql1, con5);
                    cmd.Parameters.AddWithValue("@currentdate", currentdate1);
                    con5.Open();
                    SqlDataReader dr5 = cmd.ExecuteReader();
                    while (dr5.Read())
                    {
                        Priscription UserModel = new Priscription();


                        UserModel.Uhidautoid = Convert.ToInt32(dr5["un"]);
                        UserModel.ComUhidno = dr5["uh"].ToString();
                        UserModel.OPDOpdno = Convert.ToInt32(dr5["opdnoipdno"]);

                        UserModel.ComPatientName = dr5["Patientname1"].ToString();

                        UserModel.Comfathername = dr5["Fathername"].ToString();

                        UserModel.ComAdharcardno = dr5["adharcard"].ToString();
                        UserModel.ComPhoneno = dr5["phno"].ToString();

                        UserModel.OPDDoctorName = dr5["dr"].ToString();
                        UserModel.ComAddress = dr5["address"].ToString();
                        UserModel.Comsex = dr5["Sex"].ToString();
                        UserModel.ABHANumber = dr5["abhanumber"].ToString();
                        UserModel.PreferredAbhaAddress = dr5["abhaaddress"].ToString();
                        UserModel.Patietnautoid = Convert.ToInt32(dr5["PatientID"]);


                        Searchlist.Add(UserModel);
                    }


                    pharmacymodel.usersinfo = Searchlist;
                }





            }
            catch
            {
            }







            return View(pharmacymodel);





        }







    }
}
