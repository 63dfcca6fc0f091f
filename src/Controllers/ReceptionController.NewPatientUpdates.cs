/*
 * Handles the reception screen for an outpatient. A GET action builds the registration form model
 * and may prefill one patient, and two POST actions write edited details back to tblreception.
 * Index first checks a field on Global, and when it is empty or "Ram" it expires a cookie, clears
 * the session and redirects to login. Otherwise session keys pick where a patient is prefilled
 * from: finalverifycheckrecord selects the local ABHA table, and TokenProcessDetailsd set to "1"
 * selects the callback share table. Both POST actions read only the first list entry, swallow
 * exceptions, and then call an SMS or link method chosen by another Global field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Net.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Security.Policy;
using Microsoft.AspNetCore.Http;
using System.Net.NetworkInformation;
using WebApplication1.Models;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;
namespace WebApplication1.Controllers
{
    public partial class ReceptionController : Controller
    {
        /// <summary>
        /// Returns the registration view, or a login redirect when the Global session field marks
        /// the session as closed. When the view is returned, the model carries the dropdown lists
        /// and today's date. Patient prefill and the gender list depend on which session keys are
        /// set. Database failures in either prefill path are swallowed, so the form still renders
        /// with whatever was filled before the error.
        /// </summary>
        public IActionResult Index()
        {
            try
            {
                // An empty value and the marker "Ram" both count as logged out. This branch sets
                // the marker itself, so every later call redirects again for as long as the field
                // keeps that value.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose=="Ram")
                {
                    try
                    {
                        

                        // Appending EventChannel with an empty value and an expiry one day in the
                        // past tells the browser to drop that cookie.
                        var options = new Microsoft.AspNetCore.Http.CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";

                        // Clearing the session removes every key, including
                        // finalverifycheckrecord, TokenProcessDetailsd and TokenProcessAbhaddress,
                        // which the prefill logic below reads.
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception ex)
                    {
                       
                        // The rethrow lands in the empty outer catch. A failure while logging out
                        // therefore falls through and renders the normal form instead of
                        // redirecting.
                        throw;
                    }
                    

                
                
                
                }
            }
            catch { }


            // Formatting DateTime.Now through its short date string drops the time, and yyyy-MM-dd
            // gives a fixed text form. The same string is parsed back below as the end point of
            // each age calculation.
            string currentdate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            WebApplication1.Models.Priscription modelmm = new Models.Priscription();
            // These helper calls sit outside any try block, so an exception from one of them
            // leaves the action unhandled instead of being swallowed like the prefill errors.
            modelmm.ComDrrefrencedropdown = drrefrencedropdown();
            modelmm.paytenttypelist = Patienttypedropdown();
            modelmm.companynamelist = companynamedropdown();
            modelmm.insurancecompanylist = insurancecompnaydropdown();
            modelmm.tpanamelist = tpamasterdropdown();
            modelmm.Fruits = PopulateFruits();
            modelmm.Fruitschargename = PopulateFruitsnew();
            modelmm.Paymodedetailsdlist = Paymodefunctionferdated();
            // FirstCurrentdate carries the same yyyy-MM-dd text to the view.
            modelmm.FirstCurrentdate = currentdate;


            /* data from abdmn */
            List<Models.Priscription> userslistofabhaaddress = new List<Models.Priscription>();


            // A stored finalverifycheckrecord value takes priority and sends control to the local
            // table lookup in the else branch. The callback share table is considered only when
            // that key is missing or empty.
            if ((HttpContext.Session.GetString("finalverifycheckrecord") ?? "") == "")
            {
                // Only the exact value "1" selects the callback share table. Any other value,
                // including a missing key, loads the default gender list and leaves usersinfo
                // unset.
                if((HttpContext.Session.GetString("TokenProcessDetailsd") ?? "")=="1")
                {
                    try
                    {
                        SqlCommand cmd;
                        string connectiongetpat = _configuration.GetConnectionString("DatabaseConnection");
                        using SqlConnection conGetpat = new SqlConnection(connectiongetpat);

                        // Reads only rows with status '0' for the ABHA address in f2. f5 is
                        // formatted in SQL so the age code receives yyyy-MM-dd text, and only the
                        // first returned row is used later.
                        string patienthhh = "select tokenno,f3,f4,Format(f5,'yyyy-MM-dd') as 'f5',f6,f7,f8,f9,f10,f2,f1 from tblcallbackprofileshare where status='0' and f2=@abhaaddress";
                        if (conGetpat.State == System.Data.ConnectionState.Closed)
                        {
                            conGetpat.Open();
                        }
                        cmd = new SqlCommand(patienthhh, conGetpat);
                        // A missing TokenProcessAbhaddress key is sent as an empty string, which
                        // matches only rows whose f2 is empty.
                        cmd.Parameters.AddWithValue("@abhaaddress", HttpContext.Session.GetString("TokenProcessAbhaddress") ?? "");

                        SqlDataAdapter daGetpat = new SqlDataAdapter(cmd);
                        DataSet dsGetpat = new DataSet();
                        // Fill creates table index 0 even when no rows come back, so the row-count
                        // check below is what guards an empty result.
                        daGetpat.Fill(dsGetpat);

                        if (dsGetpat != null && dsGetpat.Tables[0].Rows.Count != 0)
                            {
                            
                                // A callback row supplies a single name column, so f3 goes into
                                // firstname and the other two name parts are blanked.
                                Models.Priscription userslistabdmn = new Models.Priscription();

                                userslistabdmn.firstname = dsGetpat.Tables[0].Rows[0]["f3"].ToString();
                                userslistabdmn.secondname = "";
                                userslistabdmn.lastname = "";

                                // f1 has its hyphens stripped before it is stored as
                                // ComAdharcardno; for example "12-34-56" would become "123456".
                                string abhaaddresss = dsGetpat.Tables[0].Rows[0]["f1"].ToString();
                                string _chars = abhaaddresss.Replace("-", string.Empty);
                                userslistabdmn.dateofbirthabhanew = dsGetpat.Tables[0].Rows[0]["f5"].ToString();


                            string dateofbirthsagea = dsGetpat.Tables[0].Rows[0]["f5"].ToString();
                            // The columns are not mapped in order: f9 feeds the state and f8 feeds
                            // the district, while f7, f10 and f6 give address, pin code and
                            // mobile.
                            userslistabdmn.addresdkddk = dsGetpat.Tables[0].Rows[0]["f7"].ToString();
                            userslistabdmn.stateNamekddk = dsGetpat.Tables[0].Rows[0]["f9"].ToString();
                            userslistabdmn.districtNamekddk = dsGetpat.Tables[0].Rows[0]["f8"].ToString();
                            userslistabdmn.pinCodekddk = dsGetpat.Tables[0].Rows[0]["f10"].ToString();
                            userslistabdmn.mobilekddk = dsGetpat.Tables[0].Rows[0]["f6"].ToString();



                            userslistabdmn.ComAdharcardno = _chars.ToString();


                               userslistabdmn.ComABHAAdharcardAddress = dsGetpat.Tables[0].Rows[0]["f2"].ToString();

                            // ComPatientName repeats f3, the value already placed in firstname.
                            userslistabdmn.ComPatientName = dsGetpat.Tables[0].Rows[0]["f3"].ToString();

                            string agetoshow = "";
                            List<SelectListItem> gender = new List<SelectListItem>();


                            // Age text comes from adding the elapsed span to DateTime.MinValue and
                            // reading each calendar part minus one. For 63 elapsed days that lands
                            // on month 3, day 5 of year 1, which gives year 0, month 2, day 4 and
                            // the text "2 Months/4 Days". Because the span is laid over year 1
                            // rather than the birth year, month and day counts can differ slightly
                            // from calendar-exact ones.
                            try
                            {
                                // DateTime.Parse throws on an empty or unreadable f5. A birth date
                                // later than today makes the addition fall below MinValue, which
                                // also throws. In both cases the empty catch leaves agetoshow as
                                // "" and the prefill continues.
                                System.DateTime time1 = System.DateTime.Parse(dateofbirthsagea.ToString());
                                System.DateTime time2 = System.DateTime.Parse(currentdate.ToString());

                                System.TimeSpan elapsed = time2.Subtract(time1);
                                System.DateTime bday = System.DateTime.MinValue + elapsed;
                                // For 400 elapsed days the sum lands on month 2, day 5 of year 2.
                                // The parts are then 1, 1 and 4, and the text becomes "1 Yrs/1
                                // Months/4 Days".
                                int year = bday.Year - 1;
                                int month = bday.Month - 1;
                                int day = bday.Day - 1;

                                if (year != 0)
                                {
                                    agetoshow = year.ToString() + " Yrs";
                                }
                                // A part is prefixed with a slash only when earlier text exists,
                                // so a zero year or zero month is left out entirely.
                                if (month != 0)
                                {
                                    if (agetoshow == "")
                                    {
                                        agetoshow = month.ToString() + " Months";
                                    }
                                    else
                                    {
                                        agetoshow = agetoshow + "/" + month.ToString() + " Months";
                                    }

                                }
                                if (day != 0)
                                {
                                    if (agetoshow == "")
                                    {
                                        agetoshow = day.ToString() + " Days";
                                    }
                                    else
                                    {
                                        agetoshow = agetoshow + "/" + day.ToString() + " Days";
                                    }
                                }
                                else
                                {
                                    // When day is zero this branch still appends it. A span ending
                                    // exactly on a month boundary yields text such as "1 Yrs/2
                                    // Months/0 Days", and a zero span gives "0 Days".
                                    if (agetoshow == "")
                                    {
                                        agetoshow = day.ToString() + " Days";
                                    }
                                    else
                                    {
                                        agetoshow = agetoshow + "/" + day.ToString() + " Days";
                                    }
                                }
                            }
                            catch
                            {

                            }
                            userslistabdmn.PatientAge = agetoshow.ToString();

                            gender = new List<SelectListItem>();
                            // Only the exact text "Male" maps to option value 1. Any other value,
                            // including an empty or differently cased one, becomes Female with
                            // value 2, and the list holds just that one option.
                            if (dsGetpat.Tables[0].Rows[0]["f4"].ToString() == "Male")
                                {
                                    gender.Add(new SelectListItem
                                    {
                                        Text = "Male".ToString(),
                                        Value = "1".ToString()
                                    });
                                }
                                else
                                {
                                    gender.Add(new SelectListItem
                                    {
                                        Text = "Female".ToString(),
                                        Value = "2".ToString()
                                    });
                                }
                            modelmm.PatientGender = gender;


                            // At most one patient is added, since only Rows[0] is read.
                            userslistofabhaaddress.Add(userslistabdmn);
                            }

                            // usersinfo is set even when no row matched, leaving an empty list. In
                            // that case PatientGender stays unset because it is assigned only
                            // inside the row branch.
                            modelmm.usersinfo = userslistofabhaaddress;
                            /* get data from abdmn*/
                        }
                    catch
                    {

                    }
                }
                else
                {
                    // Without the token flag, the full gender list from PatientGenderdetailsd is
                    // used and no patient is prefilled.
                    modelmm.PatientGender = PatientGenderdetailsd();
                }
                

            }
            else
            {
                /*get data from local database*/
                try
                {
                    SqlCommand cmd;
                    string connection = _configuration.GetConnectionString("DatabaseConnection");
                    using SqlConnection con = new SqlConnection(connection);
                    // Searches the local table by matching abhaNumberkddk1 to session key
                    // finalverifycheckrecord. Unlike the callback path, this table holds separate
                    // name parts and a full name; only the first row is used.
                    string patient = "SELECT [id],[firstname],[secondname],[lastname],[dateofbirthdae],[addresdkddk],[stateNamekddk],[districtNamekddk],[pinCodekddk],[mobilekddk],[abhaNumberkddk1],[abhaAddresskddk],[fullNamekddk],[genderfinald],[base64Image]  FROM [19abundaleabdmn]   where [abhaNumberkddk1]=@abhanumber";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(patient, con);
                    // A missing session value cannot reach this query, because the outer check
                    // already sent that case to the callback branch.
                    cmd.Parameters.AddWithValue("@abhanumber", HttpContext.Session.GetString("finalverifycheckrecord") ?? "");

                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    da.Fill(ds);



                    if (ds != null && ds.Tables[0].Rows.Count != 0)
                    {

                        Models.Priscription userslistabdmn = new Models.Priscription();

                        // The three name parts are copied as stored, whereas the callback path
                        // fills only firstname.
                        userslistabdmn.firstname = ds.Tables[0].Rows[0]["firstname"].ToString();
                        userslistabdmn.secondname = ds.Tables[0].Rows[0]["secondname"].ToString();
                        userslistabdmn.lastname = ds.Tables[0].Rows[0]["lastname"].ToString();


                        DateTime date;
                        date = default(DateTime);
                        string datefinalresult = "";

                        try
                        {
                            if (DateTime.TryParse(ds.Tables[0].Rows[0]["dateofbirthdae"].ToString(), out date))
                            {
                                datefinalresult= date.ToString("yyyy-MM-dd");
                            }
                            else
                            {
                                datefinalresult= "Invalid Date";
                            }

                        }
                        catch
                        {

                        }
                        // The stored birth date is passed to the model and the age code as
                        // whatever text the column converts to. It gets no yyyy-MM-dd formatting
                        // in SQL as the callback path does.
                        userslistabdmn.dateofbirthabhanew = ds.Tables[0].Rows[0]["dateofbirthdae"].ToString();
                        string dateofbirthsagea = ds.Tables[0].Rows[0]["dateofbirthdae"].ToString();
                        userslistabdmn.addresdkddk = ds.Tables[0].Rows[0]["addresdkddk"].ToString();
                        userslistabdmn.stateNamekddk = ds.Tables[0].Rows[0]["stateNamekddk"].ToString();
                        userslistabdmn.districtNamekddk = ds.Tables[0].Rows[0]["districtNamekddk"].ToString();
                        userslistabdmn.pinCodekddk = ds.Tables[0].Rows[0]["pinCodekddk"].ToString();
                        userslistabdmn.mobilekddk = ds.Tables[0].Rows[0]["mobilekddk"].ToString();



                        // The ABHA number is stored unchanged here, while the callback path strips
                        // hyphens from f1.
                        userslistabdmn.ComAdharcardno = ds.Tables[0].Rows[0]["abhaNumberkddk1"].ToString();


                        userslistabdmn.ComABHAAdharcardAddress = ds.Tables[0].Rows[0]["abhaAddresskddk"].ToString();

                        userslistabdmn.ComPatientName = ds.Tables[0].Rows[0]["fullNamekddk"].ToString();

                        string agetoshow = "";
                        List<SelectListItem> gender = new List<SelectListItem>();

                        try
                        {
                            // Uses the same age algorithm as the callback branch. DateTime.Parse
                            // must read whatever text the stored birth date produced, and a
                            // failure or a future date leaves the age empty.
                            System.DateTime time1 = System.DateTime.Parse(dateofbirthsagea.ToString());
                            System.DateTime time2 = System.DateTime.Parse(currentdate.ToString());

                            

                            System.TimeSpan elapsed = time2.Subtract(time1);
                            System.DateTime bday = System.DateTime.MinValue + elapsed;
                            int year = bday.Year - 1;
                            int month = bday.Month - 1;
                            int day = bday.Day - 1;


                            if (year != 0)
                            {
                                agetoshow = year.ToString() + " Yrs";
                            }
                            if (month != 0)
                            {
                                if (agetoshow == "")
                                {
                                    agetoshow = month.ToString() + " Months";
                                }
                                else
                                {
                                    agetoshow = agetoshow + "/" + month.ToString() + " Months";
                                }

                            }
                            if (day != 0)
                            {
                                if (agetoshow == "")
                                {
                                    agetoshow = day.ToString() + " Days";
                                }
                                else
                                {
                                    agetoshow = agetoshow + "/" + day.ToString() + " Days";
                                }
                            }
                            else
                            {
                                if (agetoshow == "")
                                {
                                    agetoshow = day.ToString() + " Days";
                                }
                                else
                                {
                                    agetoshow = agetoshow + "/" + day.ToString() + " Days";
                                }
                            }
                        }
                        catch
                        {

                        }
                        userslistabdmn.PatientAge = agetoshow.ToString();

                        gender = new List<SelectListItem>();
                        // Gender maps as in the callback branch: the exact text "Male" gives value
                        // 1, and anything else gives Female with value 2.
                        if (ds.Tables[0].Rows[0]["genderfinald"].ToString() == "Male")
                        {
                            gender.Add(new SelectListItem
                            {
                                Text = "Male".ToString(),
                                Value = "1".ToString()
                            });
                        }
                        else
                        {
                            gender.Add(new SelectListItem
                            {
                                Text = "Female".ToString(),
                                Value = "2".ToString()
                            });
                        }
                        modelmm.PatientGender = gender;

                        userslistofabhaaddress.Add(userslistabdmn);



                    }



                    // usersinfo is assigned whether or not a row matched; PatientGender is set
                    // only when one did.
                    modelmm.usersinfo = userslistofabhaaddress;

                    /* get data from local database*/

                }
                catch
                {

                }

            }

            // Also reached after any swallowed error in either prefill path, so the model can
            // carry a null usersinfo or a null PatientGender.
            return View(modelmm);

        }

        /// <summary>
        /// Updates only the phone number of one tblreception row identified by Uhidautoid, then
        /// triggers an SMS or an ABHA link call. message stays false unless a non-empty patient
        /// name reaches the point after the update attempt. Any exception before that point yields
        /// false; one raised after it leaves true.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> InsertCustomersupdateopd([FromBody] List<Models.Priscription> customers)
        {

            bool flahes = false;
            try
            {
                // settingpatients is the label used when neither a company nor a TPA name is
                // resolved.
                string settingpatients = "N";
                SqlCommand Cmd;

                string connection = _configuration.GetConnectionString("DatabaseConnection");
                using SqlConnection sql = new SqlConnection(connection);

                int j;
                // The loop runs once with j = 0, so only the first customer is handled. An empty
                // list throws on customers[0] and a null list throws as well; both end in the
                // outer catch with message false.
                for (j = 0; j <= 0; j++)
                {

                    string patienttyperegularornocolor = "N";

                    try
                    {
                        // patienttyperegularorno replaces the "N" default only when it has text.
                        // If reading it throws, the catch keeps "N".
                        if (customers[j].patienttyperegularorno.ToString() == "")
                        {


                        }
                        else
                        {
                            patienttyperegularornocolor = customers[j].patienttyperegularorno.ToString();
                        }

                    }
                    catch
                    {

                    }


                    // These are the defaults used when an id is empty: reference "Self" and
                    // patient type "General".
                    string refrencelist = "Self";

                    string patienttyeplist = "General";
                    string compnaylist = "";
                    string insurancelist = "";
                    string tpalist = "";

                    string settingteddydf = "";

                    // Each id follows the same pattern: start at "1", take the posted value as
                    // text, keep "1" if that read throws, and turn an empty string into "0". Later
                    // checks treat "0" as nothing selected.
                    string comdrrefrencedropdown = "1";

                    try
                    {
                        comdrrefrencedropdown = customers[j].refrenceId.ToString();
                    }
                    catch
                    {


                    }

                    if (comdrrefrencedropdown == "")
                    {
                        comdrrefrencedropdown = "0";
                    }

                    string comdpatienttypedropdown = "1";


                    try
                    {
                        comdpatienttypedropdown = customers[j].patienttypeId.ToString();
                    }
                    catch
                    {

                    }

                    if (comdpatienttypedropdown == "")
                    {
                        comdpatienttypedropdown = "0";
                    }


                    string comdCompannydropdown = "1";


                    try
                    {
                        comdCompannydropdown = customers[j].companynameId.ToString();
                    }
                    catch
                    {

                    }

                    if (comdCompannydropdown == "")
                    {
                        comdCompannydropdown = "0";
                    }

                    string comdinsurancedropdown = "1";


                    try
                    {
                        comdinsurancedropdown = customers[j].insurancecompanyId.ToString();
                    }
                    catch
                    {

                    }


                    if (comdinsurancedropdown == "")
                    {
                        comdinsurancedropdown = "0";
                    }



                    string comdtpadropdown = "1";

                    try
                    {
                        comdtpadropdown = customers[j].tpanameId.ToString();
                    }
                    catch
                    {

                    }

                    if (comdtpadropdown == "")
                    {
                        comdtpadropdown = "0";
                    }

                    // Each lookup finds the option whose Value equals the posted id, and Find
                    // returns null when none matches. A null id makes the lambda throw as soon as
                    // the list has items. These lines have no inner try, so that exception ends in
                    // the outer catch.
                    var chdrrefrencedropdown = drrefrencedropdown().Find(p => p.Value == customers[j].refrenceId.ToString());
                    var chpatienttypedropdowns = Patienttypedropdown().Find(p => p.Value == customers[j].patienttypeId.ToString());
                    var chcompanydropdown = companynamedropdown().Find(p => p.Value == customers[j].companynameId.ToString());
                    var chinsurancedropdown = insurancecompnaydropdown().Find(p => p.Value == customers[j].insurancecompanyId.ToString());
                    var chtpadropdown = tpamasterdropdown().Find(p => p.Value == customers[j].tpanameId.ToString());



                    // A company name is resolved only for a non-empty id other than "0". If no
                    // option matched, reading .Text throws and the inner catch leaves the name
                    // empty.
                    if (!string.IsNullOrEmpty(customers[j].companynameId.ToString()))
                    {
                        if(comdCompannydropdown=="0")
                        {
                            compnaylist = "";
                        }
                        else
                        {
                            try
                            {
                                compnaylist = chcompanydropdown.Text;
                            }
                            catch
                            {

                            }
                        }
                        
                    }

                    // Insurance follows the same rule as company: "0" clears it, and an unmatched
                    // id is caught and leaves it empty.
                    if (!string.IsNullOrEmpty(customers[j].insurancecompanyId.ToString()))
                    {
                        if (comdinsurancedropdown == "0")
                        {
                            insurancelist = "";
                        }
                        else
                        {
                            try
                            {
                                insurancelist = chinsurancedropdown.Text;
                            }
                            catch
                            {

                            }
                        }
                        
                    }

                    // The TPA lookup has no inner try. A non-zero id that matches no option throws
                    // on .Text, and the request ends in the outer catch with message false.
                    if (!string.IsNullOrEmpty(customers[j].tpanameId.ToString()))
                    {
                        if (comdtpadropdown == "0")
                        {
                            tpalist = "";
                        }
                        else
                        {
                            tpalist = chtpadropdown.Text;
                        }
                    }

                    // Reference and patient type have no "0" check and no inner try. An empty id
                    // keeps the defaults, and any id with no matching option throws on .Text,
                    // which returns false.
                    if (!string.IsNullOrEmpty(customers[j].refrenceId.ToString()))
                        refrencelist = chdrrefrencedropdown.Text;

                    if (!string.IsNullOrEmpty(customers[j].patienttypeId.ToString()))
                        patienttyeplist = chpatienttypedropdowns.Text;

                    if (tpalist == "" && compnaylist == "" && tpalist == "")
                    {
                        settingteddydf = settingpatients;
                    }
                    else if (tpalist == "" && tpalist == "")
                    {
                        settingteddydf = "Company";
                    }
                    else
                    {
                        settingteddydf = "TPA";
                    }

                    // Each text field is copied only when non-empty, so null inputs become empty
                    // strings before they are used.
                    string PatientName = "";
                    if (!string.IsNullOrEmpty(customers[j].ComPatientName))
                        PatientName = customers[j].ComPatientName.ToString();


                    string DocumentAddress = "";
                    if (!string.IsNullOrEmpty(customers[j].ComAddress))
                        DocumentAddress = customers[j].ComAddress.ToString();

                    string phoneno = "";
                    if (!string.IsNullOrEmpty(customers[j].ComPhoneno))
                        phoneno = customers[j].ComPhoneno.ToString();

                    string sex = "";
                    if (!string.IsNullOrEmpty(customers[j].Gender))
                        sex = customers[j].Gender.ToString();

                    string Age = "";
                    if (!string.IsNullOrEmpty(customers[j].PatientAge))
                        Age = customers[j].PatientAge.ToString();

                    string remarkrefrence = "";
                    if (!string.IsNullOrEmpty(customers[j].Comfathername))
                        remarkrefrence = customers[j].Comfathername.ToString();


                    string documenentkyc = "";
                    if (!string.IsNullOrEmpty(customers[j].Documentid))
                        documenentkyc = customers[j].Documentid.ToString();


                    string Documetnnumberkyc = "";
                    if (!string.IsNullOrEmpty(customers[j].comtxtcardnol))
                        Documetnnumberkyc = customers[j].comtxtcardnol.ToString();

                    string PaymentMode = "";
                    if (!string.IsNullOrEmpty(customers[j].Comtxtpolicyno))
                        PaymentMode = customers[j].Comtxtpolicyno.ToString();


                    string AbhaAddress = "";
                    if (!string.IsNullOrEmpty(customers[j].ComABHAAdharcardAddress))
                        AbhaAddress = customers[j].ComABHAAdharcardAddress.ToString();


                    string dateofbirtsfinal = "";
                    // Convert.ToDateTime runs outside any inner try, so a birth date value it
                    // cannot convert throws here and the request returns false. On success, the
                    // original text is kept rather than the converted value.
                    if (!string.IsNullOrEmpty((Convert.ToDateTime(customers[j].dateofbirthabha).ToString())))
                    {
                        dateofbirtsfinal = customers[j].dateofbirthabha.ToString();
                    }


                    string abhanumberdfinalm = "";
                    if (!string.IsNullOrEmpty(customers[j].ComAdharcardno))
                        abhanumberdfinalm = customers[j].ComAdharcardno.ToString();

                    string dobyeartinsert = "";
                    // The time-based strings parse DateTime.Now's short time string.
                    // DateTime.Parse places that time on today's date, so the year, month and day
                    // parts still reflect the current day.
                    string Todaydate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                    string currenttime = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string currentmonthyear = String.Format("{0:yyyy-MM}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string currentyear = String.Format("{0:yyyy}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string currendate = String.Format("{0:dd}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string currentyearyhhh = String.Format("{0:yyyy}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string dateofbirthformat = "";

                    // Writing and notifying happen only when ComPatientName was non-empty;
                    // otherwise message stays false.
                    if (PatientName != "")
                    {
                        try
                        {
                            // If the birth date text cannot be parsed, today's date and the
                            // current year are used instead.
                            dateofbirthformat = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(dateofbirtsfinal)).ToString();
                            dobyeartinsert = String.Format("{0:yyyy}", DateTime.Parse(dateofbirtsfinal)).ToString();
                        }
                        catch
                        {
                            dateofbirthformat = Todaydate;
                            dobyeartinsert = currentyear;
                        }

                        string uhidautoid = "0";

                       

                        try
                        {
                            // An empty Uhidautoid, or one that throws when read, leaves repid at
                            // "0".
                            if (customers[j].Uhidautoid.ToString()=="")
                            {
                                uhidautoid = "0";
                            }
                            else
                            {
                                uhidautoid= customers[j].Uhidautoid.ToString();
                            }

                        }
                        catch { }

                        try
                        {

                            // Changes only the phone number of the tblreception row whose repid
                            // matches. With repid "0" or an unknown id, no row matches and nothing
                            // reports it.
                            string updatequotid = "update tblreception set phno=@phno where repid=@repid";
                            Cmd = new SqlCommand(updatequotid, sql);
                            Cmd.Parameters.AddWithValue("@phno", phoneno);
                            Cmd.Parameters.AddWithValue("@repid", uhidautoid);
                            // The connection is opened just before the first command that needs it
                            // and is disposed when the using scope of the method ends.
                            if (sql.State == System.Data.ConnectionState.Closed)
                            {
                                sql.Open();
                            }
                            Cmd.ExecuteNonQuery();
                        }
                        catch
                        {
                        }

                        // flahes is set after the update whether it changed a row, matched nothing
                        // or threw. true means the name check passed, not that the phone was
                        // saved.
                        flahes = true;
                        string dsgdsgdsf = "";
                        // Gender text maps to the single letter passed to LinkContextenct: "Male"
                        // to M, "Female" to F, anything else to empty.
                        if (sex == "Male")
                        {
                            dsgdsgdsf = "M";
                        }
                        else if (sex == "Female")
                        {
                            dsgdsgdsf = "F";
                        }





                        // The Global field acts as a switch. "2" skips all notification, and "1"
                        // allows linking when both ABHA values exist. Any value other than "2"
                        // still sends the SMS when either ABHA value is missing.
                        if (Global.thischangestatusforadbmsendornot=="2")
                        {
                            
                        }
                        else
                        {
                            if (AbhaAddress == "" || abhanumberdfinalm == "")
                            {
                                // When the ABHA address or number is missing, the phone number
                                // goes to SendHttpRequestsmsrecord instead of linking.
                                SendHttpRequestsmsrecord(phoneno);
                            }
                            else
                            {
                                if (Global.thischangestatusforadbmsendornot == "1")
                                {
                                    // LinkContextenct receives the ABHA number, the ABHA address,
                                    // the posted name, the one-letter gender and the birth year
                                    // text computed above.
                                    LinkContextenct(abhanumberdfinalm, AbhaAddress, PatientName, dsgdsgdsf, dobyeartinsert);
                                }
                            }
                        }                        

                    }
                    else
                    {
                    }

                }
            }
            catch
            {
            }
            // The anonymous object serialises to a JSON body with a single boolean message
            // property.
            return Json(new { message = flahes});
        }


        /// <summary>
        /// Takes the same input as InsertCustomersupdateopd and handles it the same way. It writes
        /// the full details of the matching tblreception row (name, age, sex, remark, phone,
        /// address, state, district and pin code) rather than just the phone, and it rebuilds the
        /// patient name from its parts.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> InsertCustomersupdateopdw([FromBody] List<Models.Priscription> customers)
        {



            bool flahes = false;
            try
            {
                string settingpatients = "N";
                SqlCommand Cmd;

                string connection = _configuration.GetConnectionString("DatabaseConnection");
                using SqlConnection sql = new SqlConnection(connection);

                int j;
                // Only customers[0] is processed; an empty or null list ends in the outer catch
                // and returns false.
                for (j = 0; j <= 0; j++)
                {

                    string patienttyperegularornocolor = "N";

                    try
                    {
                        if (customers[j].patienttyperegularorno.ToString() == "")
                        {


                        }
                        else
                        {
                            patienttyperegularornocolor = customers[j].patienttyperegularorno.ToString();
                        }

                    }
                    catch
                    {

                    }


                    string refrencelist = "Self";

                    string patienttyeplist = "General";
                    string compnaylist = "";
                    string insurancelist = "";
                    string tpalist = "";

                    string settingteddydf = "";

                    // Ids default to "1", keep that value if reading throws, and become "0" when
                    // empty, the same as in the phone-only action.
                    string comdrrefrencedropdown = "1";

                    try
                    {
                        comdrrefrencedropdown = customers[j].refrenceId.ToString();
                    }
                    catch
                    {


                    }

                    if (comdrrefrencedropdown == "")
                    {
                        comdrrefrencedropdown = "0";
                    }

                    string comdpatienttypedropdown = "1";


                    try
                    {
                        comdpatienttypedropdown = customers[j].patienttypeId.ToString();
                    }
                    catch
                    {

                    }

                    if (comdpatienttypedropdown == "")
                    {
                        comdpatienttypedropdown = "0";
                    }


                    string comdCompannydropdown = "1";


                    try
                    {
                        comdCompannydropdown = customers[j].companynameId.ToString();
                    }
                    catch
                    {

                    }

                    if (comdCompannydropdown == "")
                    {
                        comdCompannydropdown = "0";
                    }

                    string comdinsurancedropdown = "1";


                    try
                    {
                        comdinsurancedropdown = customers[j].insurancecompanyId.ToString();
                    }
                    catch
                    {

                    }


                    if (comdinsurancedropdown == "")
                    {
                        comdinsurancedropdown = "0";
                    }



                    string comdtpadropdown = "1";

                    try
                    {
                        comdtpadropdown = customers[j].tpanameId.ToString();
                    }
                    catch
                    {

                    }

                    if (comdtpadropdown == "")
                    {
                        comdtpadropdown = "0";
                    }

                    // Lookups match on option Value. A null id makes the lambda throw, and with no
                    // inner try here the request ends with message false.
                    var chdrrefrencedropdown = drrefrencedropdown().Find(p => p.Value == customers[j].refrenceId.ToString());
                    var chpatienttypedropdowns = Patienttypedropdown().Find(p => p.Value == customers[j].patienttypeId.ToString());
                    var chcompanydropdown = companynamedropdown().Find(p => p.Value == customers[j].companynameId.ToString());
                    var chinsurancedropdown = insurancecompnaydropdown().Find(p => p.Value == customers[j].insurancecompanyId.ToString());
                    var chtpadropdown = tpamasterdropdown().Find(p => p.Value == customers[j].tpanameId.ToString());



                    if (!string.IsNullOrEmpty(customers[j].companynameId.ToString()))
                    {
                        if (comdCompannydropdown == "0")
                        {
                            compnaylist = "";
                        }
                        else
                        {
                            try
                            {
                                compnaylist = chcompanydropdown.Text;
                            }
                            catch
                            {

                            }
                        }

                    }

                    if (!string.IsNullOrEmpty(customers[j].insurancecompanyId.ToString()))
                    {
                        if (comdinsurancedropdown == "0")
                        {
                            insurancelist = "";
                        }
                        else
                        {
                            try
                            {
                                insurancelist = chinsurancedropdown.Text;
                            }
                            catch
                            {

                            }
                        }

                    }

                    // No inner try guards the TPA text, so an unmatched non-zero TPA id returns
                    // false before any update runs.
                    if (!string.IsNullOrEmpty(customers[j].tpanameId.ToString()))
                    {
                        if (comdtpadropdown == "0")
                        {
                            tpalist = "";
                        }
                        else
                        {
                            tpalist = chtpadropdown.Text;
                        }
                    }

                    if (!string.IsNullOrEmpty(customers[j].refrenceId.ToString()))
                        refrencelist = chdrrefrencedropdown.Text;

                    if (!string.IsNullOrEmpty(customers[j].patienttypeId.ToString()))
                        patienttyeplist = chpatienttypedropdowns.Text;

                    if (tpalist == "" && compnaylist == "" && tpalist == "")
                    {
                        settingteddydf = settingpatients;
                    }
                    else if (tpalist == "" && tpalist == "")
                    {
                        settingteddydf = "Company";
                    }
                    else
                    {
                        settingteddydf = "TPA";
                    }

                    string PatientName = "";
                    if (!string.IsNullOrEmpty(customers[j].ComPatientName))
                        PatientName = customers[j].ComPatientName.ToString();


                    string DocumentAddress = "";
                    if (!string.IsNullOrEmpty(customers[j].ComAddress))
                        DocumentAddress = customers[j].ComAddress.ToString();

                    string phoneno = "";
                    if (!string.IsNullOrEmpty(customers[j].ComPhoneno))
                        phoneno = customers[j].ComPhoneno.ToString();

                    string sex = "";
                    if (!string.IsNullOrEmpty(customers[j].Gender))
                        sex = customers[j].Gender.ToString();

                    string Age = "";
                    if (!string.IsNullOrEmpty(customers[j].PatientAge))
                        Age = customers[j].PatientAge.ToString();

                    // Comfathername is the value that gets written to the remark column.
                    string remarkrefrence = "";
                    if (!string.IsNullOrEmpty(customers[j].Comfathername))
                        remarkrefrence = customers[j].Comfathername.ToString();


                    string documenentkyc = "";
                    if (!string.IsNullOrEmpty(customers[j].Documentid))
                        documenentkyc = customers[j].Documentid.ToString();


                    string Documetnnumberkyc = "";
                    if (!string.IsNullOrEmpty(customers[j].comtxtcardnol))
                        Documetnnumberkyc = customers[j].comtxtcardnol.ToString();

                    string PaymentMode = "";
                    if (!string.IsNullOrEmpty(customers[j].Comtxtpolicyno))
                        PaymentMode = customers[j].Comtxtpolicyno.ToString();


                    string AbhaAddress = "";
                    if (!string.IsNullOrEmpty(customers[j].ComABHAAdharcardAddress))
                        AbhaAddress = customers[j].ComABHAAdharcardAddress.ToString();


                    string dateofbirtsfinal = "";
                    // An unconvertible birth date throws here, outside any inner try, so nothing
                    // is updated and message is false.
                    if (!string.IsNullOrEmpty((Convert.ToDateTime(customers[j].dateofbirthabha).ToString())))
                    {
                        dateofbirtsfinal = customers[j].dateofbirthabha.ToString();
                    }


                    string abhanumberdfinalm = "";
                    if (!string.IsNullOrEmpty(customers[j].ComAdharcardno))
                        abhanumberdfinalm = customers[j].ComAdharcardno.ToString();

                    string dobyeartinsert = "";
                    string Todaydate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                    string currenttime = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string currentmonthyear = String.Format("{0:yyyy-MM}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string currentyear = String.Format("{0:yyyy}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string currendate = String.Format("{0:dd}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string currentyearyhhh = String.Format("{0:yyyy}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();

                    if (PatientName != "")
                    {
                        // Only the birth year is needed here, as the last argument to
                        // LinkContextenct; a parse failure uses the current year.
                        try { dobyeartinsert = String.Format("{0:yyyy}", DateTime.Parse(dateofbirtsfinal)).ToString(); } catch { dobyeartinsert = currentyear; }
                        string uhidautoid = "0";

                        try
                        {
                            // repid falls back to "0" when Uhidautoid is empty or cannot be read.
                            if (customers[j].Uhidautoid.ToString() == "")
                            {
                                uhidautoid = "0";
                            }
                            else
                            {
                                uhidautoid = customers[j].Uhidautoid.ToString();
                            }

                        }
                        catch { }



                        string ddlfirstnamehhh = "";
                        string ddlfirstnamehhh1 = "";
                        string ddlfirstnamehhh2 = "";
                        // Null name parts, state, district and pin code become empty strings, so
                        // the update writes "" rather than null.
                        if (!string.IsNullOrEmpty(customers[j].firstname))
                        {
                            ddlfirstnamehhh = customers[j].firstname.ToString();
                        }

                        if (!string.IsNullOrEmpty(customers[j].secondname))
                        {
                            ddlfirstnamehhh1 = customers[j].secondname.ToString();
                        }
                        if (!string.IsNullOrEmpty(customers[j].lastname))
                        {
                            ddlfirstnamehhh2 = customers[j].lastname.ToString();
                        }


                        string cmbstatenamedf = "";
                        string cmdistrictnamedf = "";
                        string txtpincodedf = "";


                        if (!string.IsNullOrEmpty(customers[j].stateNamekddk))
                        {
                            cmbstatenamedf = customers[j].stateNamekddk.ToString();
                        }
                        if (!string.IsNullOrEmpty(customers[j].districtNamekddk))
                        {
                            cmdistrictnamedf = customers[j].districtNamekddk.ToString();
                        }
                        if (!string.IsNullOrEmpty(customers[j].pinCodekddk))
                        {
                            txtpincodedf = customers[j].pinCodekddk.ToString();
                        }



                        // The stored name is rebuilt from the parts, trimmed and joined with
                        // single spaces, with empty parts dropped; first "A", empty middle and
                        // last "B" give "A B". If all three parts are empty, the result is "" and
                        // an empty name is written, even though ComPatientName had text.
                        if (!string.IsNullOrEmpty(customers[j].ComPatientName))
                        {
                            if (ddlfirstnamehhh2 != "")
                            {
                                // The single space given to an empty middle part is trimmed and
                                // then filtered out by the join, so it does not change the result.
                                if (ddlfirstnamehhh1 == "")
                                {
                                    ddlfirstnamehhh1 = " ";
                                }
                            }
                            PatientName = string.Join(" ", new[] { ddlfirstnamehhh.Trim(), ddlfirstnamehhh1.Trim(), ddlfirstnamehhh2.Trim() }.Where(s => s != ""));

                        }

                        try
                        {
                            // Every listed column is overwritten for the row whose repid matches,
                            // so a field left empty in the form clears the stored value. Age is
                            // written as the posted text.
                            string updatequotid = "update tblreception set Patientname=@patientname,patinetage=@age,sex=@sex,remark=@remark,phno=@phno,address=@address ,state=@state,distincd=@district,pincode=@pincode where repid=@repid";
                            Cmd = new SqlCommand(updatequotid, sql);
                            Cmd.Parameters.AddWithValue("@patientname", PatientName);
                            Cmd.Parameters.AddWithValue("@age", Age);
                            Cmd.Parameters.AddWithValue("@sex", sex);
                            Cmd.Parameters.AddWithValue("@remark", remarkrefrence);
                            Cmd.Parameters.AddWithValue("@phno", phoneno);
                            Cmd.Parameters.AddWithValue("@address", DocumentAddress);
                            Cmd.Parameters.AddWithValue("@state", cmbstatenamedf);
                            Cmd.Parameters.AddWithValue("@district", cmdistrictnamedf);
                            Cmd.Parameters.AddWithValue("@pincode", txtpincodedf);
                            Cmd.Parameters.AddWithValue("@repid", uhidautoid);
                            if (sql.State == System.Data.ConnectionState.Closed)
                            {
                                sql.Open();
                            }
                            Cmd.ExecuteNonQuery();


                            // The identical statement runs again with identical parameters. It
                            // sets the same values on the same row, so the row ends in the same
                            // state as after the first run.
                            Cmd = new SqlCommand(updatequotid, sql);
                            Cmd.Parameters.AddWithValue("@patientname", PatientName);
                            Cmd.Parameters.AddWithValue("@age", Age);
                            Cmd.Parameters.AddWithValue("@sex", sex);
                            Cmd.Parameters.AddWithValue("@remark", remarkrefrence);
                            Cmd.Parameters.AddWithValue("@phno", phoneno);
                            Cmd.Parameters.AddWithValue("@address", DocumentAddress);
                            Cmd.Parameters.AddWithValue("@state", cmbstatenamedf);
                            Cmd.Parameters.AddWithValue("@district", cmdistrictnamedf);
                            Cmd.Parameters.AddWithValue("@pincode", txtpincodedf);
                            Cmd.Parameters.AddWithValue("@repid", uhidautoid);
                            if (sql.State == System.Data.ConnectionState.Closed)
                            {
                                sql.Open();
                            }
                            Cmd.ExecuteNonQuery();
                        }
                        catch
                        {
                        }

                        // As in the phone-only action, true here means the name check passed, not
                        // that the update succeeded.
                        flahes = true;
                        string dsgdsgdsf = "";
                        // Produces M, F or empty from the exact texts "Male" and "Female".
                        if (sex == "Male")
                        {
                            dsgdsgdsf = "M";
                        }
                        else if (sex == "Female")
                        {
                            dsgdsgdsf = "F";
                        }




                        // Uses the same notification switch as the phone-only action. Here
                        // LinkContextenct receives the rebuilt name rather than ComPatientName.
                        if (Global.thischangestatusforadbmsendornot == "2")
                        {
                        }
                        else
                        {
                            if (AbhaAddress == "" || abhanumberdfinalm == "")
                            {
                                SendHttpRequestsmsrecord(phoneno);
                            }
                            else
                            {
                                if (Global.thischangestatusforadbmsendornot == "1")
                                {
                                    LinkContextenct(abhanumberdfinalm, AbhaAddress, PatientName, dsgdsgdsf, dobyeartinsert);
                                }
                            }
                        }

                    }
                    else
                    {
                    }

                }
            }
            catch
            {
            }

            // The JSON body carries only the boolean, with no row count or error detail.
            return Json(new { message = flahes});
        }

        

    }
    
}
