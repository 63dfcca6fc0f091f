/*
 * Records an outpatient visit's charges from a list of prescription rows posted as JSON, and can
 * send an SMS-record notification to an external health endpoint. InsertCustomerscharge takes
 * patient, payer and payment details from the first row only. It works out the next department
 * bill number, inserts one billing header and reads back its id. It then walks every row, writing
 * department-specific records and one billing detail row per item. On the first row it calls
 * either SendHttpRequestsmsrecord or LinkContextenct. All database steps share one connection that
 * is reopened whenever a step finds it closed, and Global fields and session values carry state
 * between steps and requests.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json.Linq;
using System.Net.Http;

using WebApplication1.Models;

using System.Net;
using System.Data;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace WebApplication1.Controllers
{

    public partial class ReceptionController : Controller
    {
        //sms==============================
        private async Task<string> SendHttpRequestsmsrecord(string mobilenumer)
        {
                // Stays empty unless the POST answers 202 Accepted, so callers get "" for a
                // skipped request or any other status.
                string responcontddd = "";
                // Runs GetAccessAsync on the thread pool and blocks until it finishes, so the
                // token exists before the request below is built. This part sits outside the try,
                // so an exception thrown here reaches the caller rather than becoming an "Error: "
                // string.
                Task<System.String> backgroundTaskkkkk = Task.Run(async () =>
                {
                    var scanedqrresponse = await GetAccessAsync();
                    return scanedqrresponse;
                });
                backgroundTaskkkkk.Wait();
                System.String linkedscanedincomingcalls = backgroundTaskkkkk.Result;
                // The response is parsed only when its text contains "accessToken". Otherwise
                // Global.Sessionmastername keeps whatever token an earlier call stored, and that
                // token is used below.
                if (linkedscanedincomingcalls.Contains("accessToken"))
                {
                    JObject tempddc = JObject.Parse(linkedscanedincomingcalls);
                    string yes = tempddc["accessToken"].ToString();
                    // The token goes into the shared Global field, where later calls can reuse it,
                    // and into this controller's Sessiontokevalues, which becomes the bearer
                    // value.
                    Global.Sessionmastername = yes;
                    Sessiontokevalues = yes;
                    string expiresllin = tempddc["expiresIn"].ToString();
                }

                try
                {

                    // With an empty token no request is sent and the method returns "".
                    if (Global.Sessionmastername != "")
                    {
                        Sessiontokevalues = Global.Sessionmastername;
                        Dictionary<string, string> dictResp = new Dictionary<string, string>();
                        // The endpoint address comes from Global.deeplinkrecordd.
                        var url = Global.deeplinkrecordd;
                        using (HttpClient client = new HttpClient())
                        {
                            // The "o" format is the ISO 8601 round-trip form, with fractional
                            // seconds and a trailing Z for UTC.
                            string currentTime = DateTime.UtcNow.ToString("o");
                            // Body: a fresh requestId GUID, the timestamp, and a notification
                            // holding the phone number and the hip name and id taken from Global
                            // fields.
                            string data = Newtonsoft.Json.JsonConvert.SerializeObject(new { requestId = Guid.NewGuid().ToString(), timestamp = currentTime, notification = new { phoneNo = mobilenumer, hip = new { name = Global.xsmdidhiuname, id = Global.xhipmasteid } } });

                            // Header values: X-CM-ID from Global, a REQUEST-ID GUID generated
                            // separately from the body's requestId, and a millisecond UTC
                            // TIMESTAMP. The bearer token is set from Sessiontokevalues.
                            client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                            client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                            client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                            var content = new StringContent(data, Encoding.UTF8, "application/json");
                            // Sets the process-wide ServicePointManager protocol flags to TLS 1.2
                            // or 1.3 before posting.
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                            var respons = await client.PostAsync(url, content);

                            // Only 202 counts as success. The body is read, then replaced by the
                            // status name, so a successful call returns "Accepted".
                            if (respons.StatusCode == System.Net.HttpStatusCode.Accepted)
                            {

                            responcontddd = await respons.Content.ReadAsStringAsync();
                                responcontddd = respons.StatusCode.ToString();
                            }
                            else
                            {
                                // Any other status fills only the local dictionary, and the method
                                // still returns "".
                                dictResp.Add("Error Code:", respons.StatusCode.ToString());
                                dictResp.Add("Erro: ", respons.ReasonPhrase);
                            }

                        }
                    }

                }

                catch (Exception ex)
                {

                    // Network or serialization failures inside the try come back as "Error: " plus
                    // the exception message instead of being thrown.
                    return "Error: " + ex.Message;
                }
                return responcontddd;
        }

        /// <summary>
        /// Saves one visit's charges. Row 0 supplies the patient, payer and payment totals, and
        /// every row supplies one billed item. Returns { success } as JSON. For an empty list, the
        /// first unguarded customers[0] access throws inside the outer try, so nothing is written
        /// and success is false.
        /// </summary>
        public async Task<JsonResult> InsertCustomerscharge([FromBody] List<Priscription> customers)
        {
            // Holds numberinglock until the method returns, so calls on the same lock object run
            // one after another. That keeps the max-plus-one bill-number read, the header insert
            // and the header-id readback from interleaving between those calls.
            using var numbering = numberinglock.EnterScope();


            int i;
            var responsehc = false;
            // The UHID prefix comes from the session key "uhidprifix". It falls back to
            // Global.uhidprifix when the key is missing or empty, or when reading the session
            // throws.
            var Uhidprefixe="";
            try
            {
                Uhidprefixe = HttpContext.Session.GetString("uhidprifix");
            }
            catch
            {
            }
            if(Uhidprefixe == "" || Uhidprefixe == null)
            {
                Uhidprefixe = Global.uhidprifix;
            }
            try
            {
                // "N" is reused as a filter value in the radiology and doctor-timetable queries
                // and as patiype's first case.
                string yy = "N";
                SqlCommand another;
                // A single connection serves every command below. Some steps close it after
                // running, so each later step checks con.State and reopens it first.
                string constr = _configuration.GetConnectionString("DatabaseConnection");
                SqlConnection con = new SqlConnection(constr);
                // i is never changed from 0, so every header-level value below comes from the
                // first row.
                i = 0;
                string patienttypeqq = "N";
                try
                {
                    if (customers[i].patienttyperegularorno.ToString() != "")
                    {
                        patienttypeqq = customers[i].patienttyperegularorno.ToString();
                    }
                }
                catch
                {

                }
                string referncenamskksk = "Self";
                string patienttypenameffaa = "General";
                string companynameklkilj = "";
                string insurancecomklkjny = "";
                string tpamaster = "";
                string patiype = "";
                // Each id string defaults to "1" and takes the row's value when reading it
                // succeeds. An empty value becomes "0". If reading throws, for example on a null
                // property, the default "1" stays. Example: refrenceId "" gives "0".
                string sdsasfa = "1";
                try
                {
                    sdsasfa = customers[i].refrenceId.ToString();
                }
                catch
                {

                }
                if (sdsasfa == "")
                {
                    sdsasfa = "0";
                }
                string patitype = "1";
                try
                {
                    patitype = customers[i].patienttypeId.ToString();
                }
                catch
                {

                }
                if (patitype == "")
                {
                    patitype = "0";
                }
                string tpatype = "1";
                try
                {
                    tpatype = customers[i].companynameId.ToString();
                }
                catch
                {

                }
                if (tpatype == "")
                {
                    tpatype = "0";
                }
                string insutpatype = "1";
                try
                {
                    insutpatype = customers[i].insurancecompanyId.ToString();
                }
                catch
                {

                }
                if (insutpatype == "")
                {
                    insutpatype = "0";
                }
                string tpmastertypeasd = "1";
                try
                {
                    tpmastertypeasd = customers[i].tpanameId.ToString();
                }
                catch
                {

                }
                if (tpmastertypeasd == "")
                {
                    tpmastertypeasd = "0";
                }
                // Looks up display text in the dropdown lists by matching Value to the row's ids.
                // A failed lookup or an exception leaves the item null.
                SelectListItem referncenameidasd = null;
                try
                {
                    referncenameidasd = drrefrencedropdown().Find(p => p.Value == customers[i].refrenceId.ToString());
                }
                catch
                {
                }
                SelectListItem patienttypeneww = null;
                try
                {
                    patienttypeneww = Patienttypedropdown().Find(p => p.Value == customers[i].patienttypeId.ToString());
                }
                catch
                {
                }
                SelectListItem companypkkslsl = null;
                try
                {
                    companypkkslsl = companynamedropdown().Find(p => p.Value == customers[i].companynameId.ToString());
                }
                catch
                {
                }
                SelectListItem incommakaka = null;
                try
                {
                    incommakaka = insurancecompnaydropdown().Find(p => p.Value == customers[i].insurancecompanyId.ToString());
                }
                catch
                {
                }
                SelectListItem tpaneaww = null;
                try
                {
                    tpaneaww = tpamasterdropdown().Find(p => p.Value == customers[i].tpanameId.ToString());
                }
                catch
                {
                }
                // Company and insurance names are filled only when their id is non-empty and not
                // "0", and their Text access is guarded, so a null lookup leaves "". The TPA,
                // reference and patient-type reads below have no such guard: a missing match
                // throws, the outer catch ends the whole save, and success stays false.
                if (!string.IsNullOrEmpty(customers[i].companynameId.ToString()))
                {
                    if (tpatype == "0")
                    {
                        companynameklkilj = "";
                    }
                    else
                    {
                        try
                        {
                            companynameklkilj = companypkkslsl.Text;
                        }
                        catch
                        {
                        }
                    }
                }
                if (!string.IsNullOrEmpty(customers[i].insurancecompanyId.ToString()))
                {
                    if (insutpatype == "0")
                    {
                        insurancecomklkjny = "";
                    }
                    else
                    {
                        try
                        {
                            insurancecomklkjny = incommakaka.Text;
                        }
                        catch
                        {
                        }
                    }
                }
                if (!string.IsNullOrEmpty(customers[i].tpanameId.ToString()))
                {
                    if (tpmastertypeasd == "0")
                    {
                        tpamaster = "";
                    }
                    else
                    {
                        tpamaster = tpaneaww.Text;
                    }
                }
                if (!string.IsNullOrEmpty(customers[i].refrenceId.ToString()))
                {
                    referncenamskksk = referncenameidasd.Text;
                }
                if (!string.IsNullOrEmpty(customers[i].patienttypeId.ToString()))
                {
                    patienttypenameffaa = patienttypeneww.Text;
                }
                // Payer category: "N" when both the TPA and company names are empty, "Company"
                // when only the company name is set, otherwise "TPA". The insurance name plays no
                // part. Example: company "X" with TPA "" gives "Company".
                if (tpamaster == "" && companynameklkilj == "" && tpamaster == "") { patiype = yy; }
                else if (tpamaster == "" && tpamaster == "")
                {
                    patiype = "Company";
                }
                else
                {
                    patiype = "TPA";

                }

                string namejk = "";
                string middle = "";
                string last = "";
                // Name parts default to "" and take the row's value only when it is non-empty.
                if (!string.IsNullOrEmpty(customers[i].firstname))
                {
                    namejk = customers[i].firstname.ToString();

                }
                if (!string.IsNullOrEmpty(customers[i].secondname))
                {
                    middle = customers[i].secondname.ToString();

                }
                if (!string.IsNullOrEmpty(customers[i].lastname))
                {
                    last = customers[i].lastname.ToString();

                }

                string natiiiid = "";
                string dististt = "";
                string pincodeee = "";
                // State, district and pin code are copied only when present.
                if (!string.IsNullOrEmpty(customers[i].stateNamekddk))
                {
                    natiiiid = customers[i].stateNamekddk.ToString();
                }
                if (!string.IsNullOrEmpty(customers[i].districtNamekddk))
                {
                    dististt = customers[i].districtNamekddk.ToString();

                }
                if (!string.IsNullOrEmpty(customers[i].pinCodekddk))
                {
                    pincodeee = customers[i].pinCodekddk.ToString();

                }


                string fullna = "";
                // The full name is built only when ComPatientName is non-empty. Empty parts are
                // dropped and the rest joined with single spaces. The " " placed in middle trims
                // back to "" and is dropped too. Example: "A", "", "B" gives "A B".
                if (!string.IsNullOrEmpty(customers[i].ComPatientName))
                {
                    if (last != "" && middle == "")
                    {
                        middle = " ";
                    }
                    fullna = string.Join(" ", new[] { namejk.Trim(), middle.Trim(), last.Trim() }.Where(s => s != ""));

                }
                string cleaddress = "";
                // Optional fields are copied as they are. The phone number, gender, ABHA address
                // (ComABHAAdharcardAddress) and Aadhaar number are the ones used later, by the SMS
                // request, the gender code and the ABDM calls and insert.
                if (!string.IsNullOrEmpty(customers[i].ComAddress))
                {
                    cleaddress = customers[i].ComAddress.ToString();
                }
                string cleaphone = "";
                if (!string.IsNullOrEmpty(customers[i].ComPhoneno))
                {
                    cleaphone = customers[i].ComPhoneno.ToString();
                }
                string clegender = "";
                if (!string.IsNullOrEmpty(customers[i].Gender))
                {
                    clegender = customers[i].Gender.ToString();
                }
                string cleage = "";
                if (!string.IsNullOrEmpty(customers[i].PatientAge))
                {
                    cleage = customers[i].PatientAge.ToString();
                }
                string cleRela = "";
                if (!string.IsNullOrEmpty(customers[i].Comfathername))
                {
                    cleRela = customers[i].Comfathername.ToString();

                }
                string clerelation = "";
                if (!string.IsNullOrEmpty(customers[i].Documentid))
                {
                    clerelation = customers[i].Documentid.ToString();
                }
                string cleOtheridtype = "";
                if (!string.IsNullOrEmpty(customers[i].comtxtcardnol))
                {
                    cleOtheridtype = customers[i].comtxtcardnol.ToString();
                }
                string Othercardpol = "";
                if (!string.IsNullOrEmpty(customers[i].Comtxtpolicyno))
                {
                    Othercardpol = customers[i].Comtxtpolicyno.ToString();
                }
                string cleccardadreaa = "";
                if (!string.IsNullOrEmpty(customers[i].ComABHAAdharcardAddress))
                {
                    cleccardadreaa = customers[i].ComABHAAdharcardAddress.ToString();
                }
                string onlydate = "";
                string dateofbirthen = "";
                // If the birth date fails to convert, dateofbirthen becomes "0000-00-00" and
                // onlydate stays "". On success onlydate keeps the row's raw text for parsing
                // further down.
                try
                {
                    dateofbirthen = (Convert.ToDateTime(customers[i].dateofbirthabhanew)).ToString();
                }
                catch
                {

                }
                if (dateofbirthen == "") { dateofbirthen = "0000-00-00"; }
                else if (!string.IsNullOrEmpty((Convert.ToDateTime(customers[i].dateofbirthabhanew)).ToString()))
                {
                    onlydate = customers[i].dateofbirthabhanew.ToString();

                }
                string adharcardnumber = "";
                if (!string.IsNullOrEmpty(customers[i].ComAdharcardno))
                {
                    adharcardnumber = customers[i].ComAdharcardno.ToString();

                }
                string secondyearad = "";

                // All billing writes happen inside this block. If the full name came out empty,
                // nothing is saved and success stays false.
                if (fullna != "")


                {
                    string officedate = "";
                    string officetime = "";
                    // Visit date and time come from the row and stay "" when absent.
                    try
                    {
                        if (!string.IsNullOrEmpty(customers[i].currentdinfaldatenew))
                        {
                            officedate = customers[i].currentdinfaldatenew.ToString();
                        }
                    }
                    catch
                    {

                    }

                    try
                    {
                        if (!string.IsNullOrEmpty(customers[i].currentdinfaltimenew))
                        {
                            officetime = customers[i].currentdinfaltimenew.ToString();
                        }
                    }
                    catch
                    {

                    }

                    // DateTime.Parse throws on an empty or unparsable string, and the outer catch
                    // then ends the save, so currentdinfaldatenew and currentdinfaltimenew are
                    // needed. officetim uses a 12-hour clock, e.g. 14:30 becomes "02:30 PM".
                    string officeda = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(officedate)).ToString();
                    string officetim = string.Format("{0:hh:mm tt}", DateTime.Parse(officetime)).ToString();


                    // Parsing a bare time string yields today's date at that time, so these year,
                    // month and day formats give today's values.
                    string curryear1 = string.Format("{0:yyyy-MM}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string curryear12 = string.Format("{0:yyyy}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string curryear122 = string.Format("{0:dd}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();

                    string curryear = string.Format("{0:yyyy}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    var ffinaldatea = "";
                    // When the birth date is missing or unparsable, the visit date and the current
                    // year are used instead. secondyearad is the year later passed to
                    // LinkContextenct.
                    try
                    {
                        ffinaldatea = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(onlydate)).ToString();
                        secondyearad = string.Format("{0:yyyy}", DateTime.Parse(onlydate)).ToString();
                    }
                    catch
                    {
                        ffinaldatea = officeda;
                        secondyearad = curryear12;
                    }

                    string dateofbst = "0";
                    string spcialstatus = "0";
                    string oldused = "";
                    string spclemp = "";
                    int hoseouseid = 0;
                    string finalptststetus = "0";
                    string ccatpidds = "0";

                    // Patietnautoid is the patient id written into every insert below. The Global
                    // id joins prefix, Uhidautoid and Patietnautoid, e.g. "P", "12", "345" gives
                    // "P12345". It is stored in a Global field, so when Patietnautoid is empty a
                    // previously stored value remains.
                    if (!string.IsNullOrEmpty(customers[i].Patietnautoid.ToString()))
                    {
                        ccatpidds = customers[i].Patietnautoid.ToString();
                        Global.finalabdpatientmasterid = Uhidprefixe + customers[i].Uhidautoid + ccatpidds;
                    }
                    string currentookkfinal = "N";
                    try
                    {
                        string fetchnumberseas = "0";
                        // An empty ComUhidno leaves the flag at "N". Otherwise the flag holds the
                        // UHID number itself.
                        if (customers[i].ComUhidno.ToString() == "") { fetchnumberseas = "0"; currentookkfinal = "N"; }
                        else
                        {
                            fetchnumberseas = customers[i].ComUhidno.ToString();
                            currentookkfinal = fetchnumberseas;

                        }


                    }
                    catch
                    {

                    }

                    try
                    {
                        // The user id recorded on billing rows comes from Global.usermasterid.
                        oldused = Global.usermasterid;
                    }
                    catch
                    {

                    }


                    string specialcase = "";
                    string revisitstatus = "1";
                    // The short time string usually carries no seconds, so the seconds come out as
                    // "00". Example: 14:05:37 gives "14:05:00", and finalbothtiemseconddate
                    // becomes the visit date, a space, then that time.
                    string currenftimenew = string.Format("{0:HH:mm:ss}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string curedtee = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string finalbothtiemseconddate = officeda.ToString() + " " + currenftimenew.ToString();

                    ////help to get department  bill number
                    int departmentqq = 0;
                    // Payment-mode label stored in the header's Paymod column.
                    string finaldatesecondshow = "";

                    try
                    {
                        // Next department bill number: the largest Departmentbillno for this
                        // department and session, plus one, e.g. 41 gives 42. MAX over no rows
                        // returns a single NULL row, and converting that text throws, so both a
                        // first bill and any query failure end up as 1.
                        string tflcommand4jknj = "select max(Departmentbillno) as 'Departmentbillno' from tblopdbilling where Statusdepartment=@Statusdepartment and Activesession=@Activesession";
                        DataSet holsfrompatientdetailsaweeull = new DataSet();
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        another = new SqlCommand(tflcommand4jknj, con);
                        another.Parameters.AddWithValue("@Statusdepartment", $"{Global.userdepartmentassigne}");
                        another.Parameters.AddWithValue("@Activesession", $"{Global.Activesession}");
                        SqlDataAdapter adapter = new SqlDataAdapter(another);
                        adapter.Fill(holsfrompatientdetailsaweeull);
                        if (holsfrompatientdetailsaweeull == null || holsfrompatientdetailsaweeull.Tables[0].Rows.Count == 0)
                        {
                            departmentqq = 1;
                        }
                        else
                        {
                            departmentqq = Convert.ToInt32(holsfrompatientdetailsaweeull.Tables[0].Rows[0]["Departmentbillno"].ToString()) + 1;
                        }
                    }
                    catch
                    {
                        departmentqq = 1;
                    }
                    // Id of the inserted header row. It stays "0" if the insert or the readback
                    // fails, and the detail rows then reference "0".
                    string clemaid = "0";  
                    try {
                        
                        // Totals are read from row 0 and trimmed. A null property throws here, the
                        // catch below swallows it, and the header is then not inserted.
                        string dddiscCharges = customers[i].Totaldiscountamount.ToString().Trim();
                        string BalanceChargesaa = customers[i].Totalbalanceamount.ToString().Trim();
                        string totalcgjh = customers[i].Totalamount.ToString().Trim();
                        string clereceied2 = customers[i].Totalreceiveamount2.ToString().Trim();
                        string clereceied1 = customers[i].Totalreceiveamount.ToString().Trim();
                        string pymode =  "";
                        if (!string.IsNullOrEmpty(customers[i].paymodename.ToString()))
                        {
                            pymode = customers[i].paymodename.ToString();
                        }
                        try
                        {
                            // Compares the amount text with "0", so "0.00" counts as non-zero.
                            // Examples with pymode "UPI": 500 and 0 gives "Cash"; 0 and 200 gives
                            // "UPI"; 500 and 200 gives "Cash-UPI".
                            if (clereceied1 == "0" && clereceied2 == "0")
                            {
                                finaldatesecondshow = "Cash"; // Both are zero, set to "Cash"

                            }
                            else if (clereceied1 == "0")
                            {
                                finaldatesecondshow = $"{pymode}"; // Only clereceied1 is zero
                            }
                            else if (clereceied2 == "0")
                            {
                                finaldatesecondshow = "Cash"; // Only clereceied2 is zero
                            }
                            else
                            {
                                finaldatesecondshow = $"Cash-{pymode}";
                            }
                        }
                        catch
                        {
                        }
                         
                        string tireceied2 = "0";
                        string chequenumber2= "";
                        string chequedatee2 = "";
                        string bankname2 = "0";
                        string bankname3 = "0";
                        double tireceied1 = 0;
                        try
                        {
                            // The received total is the sum of both amounts, e.g. "500" and "200"
                            // give 700. A parse failure leaves 0.
                            tireceied1 = Convert.ToDouble(clereceied1) + Convert.ToDouble(clereceied2);
                        }
                        catch
                        {

                        }


                        try {
                            // Header row: the received total, balance, payment label, department
                            // bill number, discount, visit time and total amount (androidstatus4).
                            // The two received amounts go to head1 and head3 and the pay mode to
                            // head6. Status5 is the literal 'OPD' and head5 the literal 'Cash'.
                            string tflcommand22 = "insert into tblopdbilling (patienthid,Activesession,toaladvanced,toalreceive,totalbalance,Paymod,bankname,chequedate,chequeno,currentdate,userid,Status4,Status3,Status5,Previousamount,Statusdepartment,Departmentbillno,Discount,time,status112,androidstatus4,head1,head2,head3,head4,head5,head6) values(@patienthid,@Activesession,@toaladvanced,@toalreceive,@totalbalance,@Paymod,@bankname,@chequedate,@chequeno,@currentdate,@userid,@Status4,@Status3,'OPD',@Previousamount,@Statusdepartment,@Departmentbillno,@Discount,@time,'0',@androidstatus4,@head1,'',@head3,'Cash','',@head6)";
                            another = new SqlCommand(tflcommand22, con);
                            another.Parameters.AddWithValue("@patienthid", ccatpidds);
                            another.Parameters.AddWithValue("@Activesession", $"{Global.Activesession}");
                            another.Parameters.AddWithValue("@toaladvanced", tireceied2.ToString());
                            another.Parameters.AddWithValue("@toalreceive", tireceied1.ToString());
                            another.Parameters.AddWithValue("@totalbalance", BalanceChargesaa);
                            another.Parameters.AddWithValue("@Paymod", finaldatesecondshow);
                            another.Parameters.AddWithValue("@bankname", chequenumber2);
                            another.Parameters.AddWithValue("@chequedate", curedtee);
                            another.Parameters.AddWithValue("@chequeno", chequedatee2);
                            another.Parameters.AddWithValue("@currentdate", officeda);
                            another.Parameters.AddWithValue("@userid", oldused ?? "");
                            another.Parameters.AddWithValue("@Status4", bankname2);
                            another.Parameters.AddWithValue("@Status3", spclemp);
                            another.Parameters.AddWithValue("@Previousamount", bankname3);
                            another.Parameters.AddWithValue("@Statusdepartment", $"{Global.userdepartmentassigne}");
                            another.Parameters.AddWithValue("@Departmentbillno", departmentqq.ToString());
                            another.Parameters.AddWithValue("@Discount", dddiscCharges);
                            another.Parameters.AddWithValue("@time", finalbothtiemseconddate);
                            another.Parameters.AddWithValue("@androidstatus4", totalcgjh);
                            another.Parameters.AddWithValue("@head1", clereceied1);
                            another.Parameters.AddWithValue("@head3", clereceied2);
                            another.Parameters.AddWithValue("@head6", pymode.ToString());
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }

                            another.ExecuteNonQuery(); try
                            {
                                // The header id is read back as the largest id for this session
                                // and user. It matches the row just inserted only while no other
                                // row for the same session and user lands in between.
                                string tflcommand2 = "select max(id) as 'IDD',max(Departmentbillno)as 'department' from tblopdbilling where  Activesession=@Activesession and userid=@userid";
                                another = new SqlCommand(tflcommand2, con);
                                another.Parameters.AddWithValue("@Activesession", $"{Global.Activesession}");
                                another.Parameters.AddWithValue("@userid", oldused ?? "");
                                SqlDataAdapter adapter2 = new SqlDataAdapter(another);
                                DataSet adjeim2 = new DataSet();
                                adapter2.Fill(adjeim2);
                                if (adjeim2 != null && adjeim2.Tables[0].Rows.Count != 0)
                                {
                                    clemaid = Convert.ToInt32(adjeim2.Tables[0].Rows[0]["IDD"].ToString()).ToString();

                                }

                            }
                            catch
                            {
                            }
                        }
                        catch
                        {

                        }


                    }
                    catch
                    {
                    }
                    // Default doctor id for pathology rows. A consultation row replaces it with
                    // the doctor it finds, and because it is declared outside the loop, that value
                    // carries into the rows that follow.
                    string clespeDaybr = "EMP1";


                    // Every row, including row 0, becomes one billed item. Nothing runs in a
                    // transaction, so if one row throws past its local catches, the rows already
                    // written stay and the remaining rows are skipped.
                    for (int j = 0; j < customers.Count; j++)
                    {
                        // A null department, name, rate or test id throws on ToString, and the
                        // outer catch ends the save.
                        string Depnameea = customers[j].Departmentfinalname.ToString().Trim();
                        string testew = customers[j].Name.ToString().Trim();
                        string statusetw = "1";
                        string rateew = customers[j].Rate1.ToString().Trim();
                        string typenew = "C";
                        string test1ewe = customers[j].testmasterid.ToString();
                        //Lab
                        string codests = "";
                        string head1d = "";
                        string head3df = "";
                        string head4nf = "";
                        // Pathology items get type "P" and a test row with teststatus '3'. The
                        // connection is closed afterwards, and the next step reopens it.
                        if (Depnameea.ToString() == "Pathology")
                        {
                            typenew = "P";
                            codests = "Pathology";
                            head1d = testew;
                            head3df = "";
                            try
                            {

                                string tflcommand3_9 = "insert into tblreceptiontestopddetails (Recptid,testid,Date,doctorid,Time,FinancialYear,type,teststatus) values(@Recptid,@testid,@Date,@doctorid,@Time,@FinancialYear,'OPD','3')";
                                another = new SqlCommand(tflcommand3_9, con);
                                another.Parameters.AddWithValue("@Recptid", ccatpidds);
                                another.Parameters.AddWithValue("@testid", test1ewe);
                                another.Parameters.AddWithValue("@Date", officeda);
                                another.Parameters.AddWithValue("@doctorid", clespeDaybr);
                                another.Parameters.AddWithValue("@Time", officetim);
                                another.Parameters.AddWithValue("@FinancialYear", $"{Global.Activesession}");
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }

                                another.ExecuteNonQuery();
                                con.Close();

                            }

                            catch
                            {
                            }

                        }

                        //Imaging

                        else if (Depnameea == "Imaging")
                        {
                            // Imaging items get type "R". Their code is the radiology type name
                            // found by matching the test name with zipsastatus "N", or "0" when
                            // nothing matches. A failing query here is not caught locally.
                            typenew = "R";
                            head1d = testew;

                            if (con.State == ConnectionState.Closed) { con.Open(); }
                            string tflcommand2sd = "Select distinct t.status5 as 'codes', t.Id as 'id',t.Radiology as 'Name',t.Rate,t1.Radiologytypemaster as 'kk' from tblradiologymaster t inner join tblradiologytypemaster t1 on(t.Status1=t1.id) where t.Status='1' and t.Radiology=@Radiology and t.zipsastatus=@zipsastatus";
                            another = new SqlCommand(tflcommand2sd, con);
                            another.Parameters.AddWithValue("@Radiology", testew);
                            another.Parameters.AddWithValue("@zipsastatus", yy);
                            SqlDataAdapter adapt2atakk = new SqlDataAdapter(another);
                            DataSet ds2sdsents = new DataSet();
                            adapt2atakk.Fill(ds2sdsents);
                            string codestest = "0";
                            try
                            {
                                codestest = ds2sdsents.Tables[0].Rows[0]["kk"].ToString();

                            }
                            catch
                            {
                            }
                            codests = codestest;
                            head3df = "";
                        }
                        else if (Depnameea.ToString() == "Post Charge")
                        {
                            // Post charges use the item name as their code. The branches below map
                            // PhysioTherapy, Day Care and CGHS to fixed type codes and names.
                            typenew = "S";
                            codests = testew;
                            head1d = testew;
                            head3df = "";
                        }
                        else if (Depnameea.ToString() == "PhysioTherapy")
                        {
                            typenew = "PT";
                            codests = "PhysioTherapy";
                            head1d = testew;
                            head3df = "";
                        }
                        else if (Depnameea.ToString() == "Day Care")
                        {
                            typenew = "S1";
                            codests = "Day Care";
                            head1d = testew;
                            head3df = "";
                        }
                        else if (Depnameea.ToString() == "CGHS")
                        {
                            typenew = "OTH";
                            codests = "CGHS";
                            head1d = testew;
                            head3df = "";
                        }
                        else
                        {
                            // Any other department name is billed as a consultation. The
                            // department name is looked up as a treatment name to get the
                            // treatment id, which stays "1" when no row matches.
                            typenew = "C";
                            codests = "Consultation Charges";
                            head1d = "Consultation Charges";
                            string txtgetteacherid = "1";
                            string doctoreee = "";
                            try
                            {
                                string tflcommand22 = "select distinct Id 'ID',Treatmentname 'Name',Description 'Description'  from tbltreatmentmaster where status=0 and  Treatmentname=@Treatmentname  order by Treatmentname";
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                another = new SqlCommand(tflcommand22, con);
                                another.Parameters.AddWithValue("@Treatmentname", Depnameea);
                                SqlDataAdapter adapter = new SqlDataAdapter(another);
                                DataSet dsw = new DataSet();
                                adapter.Fill(dsw);
                                txtgetteacherid = dsw.Tables[0].Rows[0]["ID"].ToString();
                            }
                            catch
                            {
                            }

                            //doctor time gap
                            try
                            {
                                // Finds a doctor whose name equals the item name, who is mapped to
                                // the treatment, and who has a timetable entry for today's weekday
                                // name, e.g. "Monday", with Status2 '0' and Status6 "N". The first
                                // match supplies the doctor id and the timetable id, which is used
                                // as this item's test id. With no match the earlier values stay.
                                string datey = System.DateTime.Now.DayOfWeek.ToString();
                                DataSet dssw = new DataSet();
                                string hr = string.Format("{0:HH}", DateTime.Parse(DateTime.Now.ToShortTimeString().ToString())).ToString();
                                string tflcommand2sdsdsd = "select distinct t.doctorid,t2.doctortimetableid as 'id',t1.Name,concat(t1.Name,'-',t2.starttime,'-',t2.endtime) as 'Name',t2.Status3 as 'Rate',t2.Status4 as 'Revisit',t2.Status1 as 'RegDay',t2.Status7 as 'Emer' from tbltreatmentmapping t inner join  tblteacherreg t1  on (t.doctorid=t1.RegNO) inner join tbldoctortimetable t2  on(t.doctorid=t2.doctorid) where  t1.Name = @Name and t.treatmentid=@treatmentid  and t2.day=@day  and t2.Status2='0' and (t2.Status6=@Status6)";
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                another = new SqlCommand(tflcommand2sdsdsd, con);
                                another.Parameters.AddWithValue("@Name", testew);
                                another.Parameters.AddWithValue("@treatmentid", txtgetteacherid);
                                another.Parameters.AddWithValue("@day", datey);
                                another.Parameters.AddWithValue("@Status6", yy);
                                SqlDataAdapter adapterw = new SqlDataAdapter(another);
                                DataSet dsdsasaj = new DataSet();
                                adapterw.Fill(dsdsasaj);
                                doctoreee = dsdsasaj.Tables[0].Rows[0]["doctorid"].ToString();
                                clespeDaybr = dsdsasaj.Tables[0].Rows[0]["doctorid"].ToString();
                                test1ewe = dsdsasaj.Tables[0].Rows[0]["id"].ToString();
                                head3df = dsdsasaj.Tables[0].Rows[0]["Name"].ToString(); ;
                            }
                            catch
                            {
                            }
                            // The same values go into two reception tables. These inserts have no
                            // local catch, so a failure ends the save before this row's billing
                            // detail is written.
                            string tflcommand24 = "insert into tblreceptiondetails (Recptid,treatmentid,doctorid,date,FinancialYear,type,Status7) values(@Recptid,@treatmentid,@doctorid,@date,@FinancialYear,'OPD','1')";
                            another = new SqlCommand(tflcommand24, con);
                            another.Parameters.AddWithValue("@Recptid", ccatpidds);
                            another.Parameters.AddWithValue("@treatmentid", txtgetteacherid);
                            another.Parameters.AddWithValue("@doctorid", clespeDaybr);
                            another.Parameters.AddWithValue("@date", officeda);
                            another.Parameters.AddWithValue("@FinancialYear", $"{Global.Activesession}");
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }

                            another.ExecuteNonQuery();

                            tflcommand24 = "insert into tblreceptiontreatmentdetails (Recptid,treatmentid,doctorid,date,FinancialYear,type,Status7) values(@Recptid,@treatmentid,@doctorid,@date,@FinancialYear,'OPD','1')";
                            another = new SqlCommand(tflcommand24, con);
                            another.Parameters.AddWithValue("@Recptid", ccatpidds);
                            another.Parameters.AddWithValue("@treatmentid", txtgetteacherid);
                            another.Parameters.AddWithValue("@doctorid", clespeDaybr);
                            another.Parameters.AddWithValue("@date", officeda);
                            another.Parameters.AddWithValue("@FinancialYear", $"{Global.Activesession}");
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }

                            another.ExecuteNonQuery();
                        }
                        string statuttt4 = "0";
                        string statuttt5 = "0";
                        try
                        {
                            // Detail row linked to the header through opdmasteid. It carries the
                            // type code, rate (Status1n), department code (head1) and item name
                            // (head2). codes is always "" here. A failure is swallowed.
                            string tflcommand22 = "insert into tblopdbillingdetails (opdmasteid,patienthid,Activesession,testid,type,currentdate,Status5,userid,Status1,Status2,Status1n,Statusdepartment,time,codes,head1,head2) values(@opdmasteid,@patienthid,@Activesession,@testid,@type,@currentdate,@Status5,@userid,@Status1,@Status2,@Status1n,@Statusdepartment,@time,@codes,@head1,@head2)";
                            another = new SqlCommand(tflcommand22, con);
                            another.Parameters.AddWithValue("@opdmasteid", clemaid);
                            another.Parameters.AddWithValue("@patienthid", ccatpidds);
                            another.Parameters.AddWithValue("@Activesession", $"{Global.Activesession}");
                            another.Parameters.AddWithValue("@testid", test1ewe);
                            another.Parameters.AddWithValue("@type", typenew);
                            another.Parameters.AddWithValue("@currentdate", officeda);
                            another.Parameters.AddWithValue("@Status5", statuttt5);
                            another.Parameters.AddWithValue("@userid", oldused ?? "");
                            another.Parameters.AddWithValue("@Status1", statuttt4);
                            another.Parameters.AddWithValue("@Status2", statusetw);
                            another.Parameters.AddWithValue("@Status1n", rateew);
                            another.Parameters.AddWithValue("@Statusdepartment", $"{Global.userdepartmentassigne}");
                            another.Parameters.AddWithValue("@time", finalbothtiemseconddate);
                            another.Parameters.AddWithValue("@codes", head4nf);
                            another.Parameters.AddWithValue("@head1", codests);
                            another.Parameters.AddWithValue("@head2", head1d);
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }

                            another.ExecuteNonQuery();
                        }
                        catch
                        {

                        }
                        // Set after the detail insert's catch, so success becomes true as soon as
                        // any row gets this far, even if its detail insert failed.
                        responsehc = true;

                        string gender = "";
                        // Gender becomes "M" or "F". Any other value gives "".
                        if (clegender == "Male")
                        {
                            gender = "M";
                        }
                        else if (clegender == "Female")
                        {
                            gender = "F";
                        }
                        //abdm
                        if (j == 0 && (cleccardadreaa == "" || adharcardnumber == ""))
                        {
                            SendHttpRequestsmsrecord(cleaphone);
                        }
                        else if(j == 0 && Global.thischangestatusforadbmsendornot == "1")
                        {
                            try
                            {
                                LinkContextenct(adharcardnumber, cleccardadreaa, fullna, gender, secondyearad);
                            }
                            catch
                            {
                            }
                        }
                        // Each consultation row adds an 'Invoice' record whose compound id is the
                        // Global patient id plus "-9", e.g. "P12345-9". The connection is closed
                        // afterwards.
                        if (typenew == "C")
                        {
                            string actjul202411 = "";

                            try
                            {
                                actjul202411 = Global.finalabdpatientmasterid + "-9";
                                string secondidforprescription = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype,patientautoidcomnile,secondid) values('Invoice',@addressnew,@abhanumber,@patientautoid,@patientmasterid,'1',@patientautoidcomnile,'9')";
                                another = new SqlCommand(secondidforprescription, con);
                                another.Parameters.AddWithValue("@addressnew", cleccardadreaa);
                                another.Parameters.AddWithValue("@abhanumber", adharcardnumber);
                                another.Parameters.AddWithValue("@patientautoid", $"{Global.finalabdpatientmasterid}");
                                another.Parameters.AddWithValue("@patientmasterid", ccatpidds);
                                another.Parameters.AddWithValue("@patientautoidcomnile", actjul202411);
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                another.ExecuteNonQuery();
                                con.Close();
                            }
                            catch
                            {

                            }
                        }
                        // When the session marks a scanned-token flow, this marks the matching
                        // callback profile share as processed. The three session keys are then
                        // cleared, so later rows skip this step. If the update fails, the keys
                        // stay and the next row tries again.
                        if ((HttpContext.Session.GetString("TokenProcessDetailsd") ?? "") == "1")
                        {
                            try
                            {
                                string updateqrco = "";
                                updateqrco = "update tblcallbackprofileshare set status='1' where f2=@f2 and Tokenno=@Tokenno";
                                another = new SqlCommand(updateqrco, con);
                                another.Parameters.AddWithValue("@f2", cleccardadreaa);
                                another.Parameters.AddWithValue("@Tokenno", $"{HttpContext.Session.GetString("scaneandsaretokenno") ?? ""}");
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                another.ExecuteNonQuery();

                                HttpContext.Session.SetString("TokenProcessDetailsd", "");
                                HttpContext.Session.SetString("TokenProcessAbhaddress", "");
                                HttpContext.Session.SetString("scaneandsaretokenno", "");
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
            catch
            {

            }
            // Returns only the success flag. Every failure caught above shows up only as success
            // false, or as a partial save when it happened after some rows were written.
            return Json(new
            {
                success = responsehc
            });
        }
    }
}
