/*
 * Serves the reception screens that search outpatient visits and load one visit for editing. The
 * two POST search actions first check the Global.sessionstatusactiveandclose flag. They then turn
 * the posted UHID or phone number into a lookup key and pick one of three SQL queries over
 * tblreception joined to tblreception_detail, rendering the non-IPD rows they return. The
 * Regularopdupdate actions store a tblreception_detail id in the session key
 * Autopatientregularpatient and redirect. IndexOPDupdate reads that key back, loads the row,
 * formats an age and a gender list, and fills its dropdowns, so the key must be set before that
 * page can show a patient.
 */
using Microsoft.AspNetCore.Mvc;
using WebApplication1.Models;
using System.Data;
using System;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.SqlClient;

namespace WebApplication1.Controllers
{
    public partial class ReceptionController : Controller
    {
        #region
        /// <summary>
        /// Searches visits for the "w" variant of the update screen; apart from a null check on
        /// ComUhidno it matches Mainindexupdate.
        /// </summary>
        [HttpPost]
        public ActionResult Mainindexupdatew(Priscription model)
        {
            try
            {
                // An empty or "Ram" flag sends the user to login: the EventChannel cookie is
                // expired, the flag is set to "Ram" and the session is cleared. Any other value
                // lets the search run.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        var removeCookieOptions = new CookieOptions
                        {
                            Expires = DateTime.Now.AddDays(-1) // Set an expired date to remove the cookie
                        };
                        // Appending the cookie with an empty value and a past expiry makes the
                        // browser delete it.
                        Response.Cookies.Append("EventChannel", "", removeCookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";

                        this.HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (System.Exception)
                    {
                        // An exception here is rethrown only to reach the outer catch, which
                        // swallows it, so a failed logout falls through and the search still runs.
                        throw;
                    }
                }
            }
            catch
            {

            }

            // Lookup key taken from the posted UHID; it stays empty when ComUhidno is null or "0",
            // which moves the search on to the phone number.
            string uhidnonew = "";
            try
            {
                if (model.ComUhidno != null)
                {
                    if (model.ComUhidno.ToString() == "0")
                    {
                        uhidnonew = "";
                    }
                    else
                    {
                        // Only the text after the last hyphen is kept, so "OPD-15" splits into
                        // "OPD" and "15" and gives "15"; a value with no hyphen is used whole.
                        uhidnonew = model.ComUhidno.ToString().Split('-').Last();
                    }
                }
            }
            catch
            {
            }
            // Phone key; empty means no phone filter was posted.
            string mobilenewe = "";
            try
            {
                if (model.PhoneNumber == null)
                {
                    mobilenewe = "";
                }
                else
                {
                    mobilenewe = model.PhoneNumber.ToString();
                }

            }
            catch
            {
            }

            string connectionString = _configuration.GetConnectionString("DatabaseConnection");

            Priscription obj = new Priscription();
            // The round trip through the short date string drops the time of day and yields a
            // yyyy-MM-dd string that matches t1.Currentdate in the fallback query.
            var currentdate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            var currenttime11 = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                // Query choice in priority order: UHID first, then phone, and otherwise every
                // non-IPD visit dated today.
                string selectquery = "";
                // "R" marks rows found by UHID or phone and "N" marks the date-based listing; the
                // value is copied onto every row for the view.
                string patienypedf = "N";
                if (uhidnonew != "")
                {
                    // TOP 1 with this ORDER BY returns the row with the lowest repid and, within
                    // it, the highest opdnoipdno.
                    selectquery = "select top 1  t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where  (t1.remark!='IPD') and t1.goudno=@uhidno  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc ";
                    patienypedf = "R";
                }
                else if (mobilenewe != "")
                {
                    // Phone search returns every non-IPD visit recorded against that number, not
                    // just the latest.
                    selectquery = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where  (t1.remark!='IPD') and t.phno=@mobile  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc ";
                    patienypedf = "R";
                }
                else { selectquery = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where  (t1.remark!='IPD') and t1.Currentdate=@currentdate  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc "; }

                List<Priscription> list11 = new List<Priscription>();
                using (SqlConnection conn11 = new SqlConnection(connectionString)) //Creating SqlConnection object.  
                {
                    SqlCommand cmd = new SqlCommand(selectquery, conn11);
                    // All three parameters are added whatever the branch, so one command setup
                    // serves every query text; only the one the chosen text references affects the
                    // result.
                    cmd.Parameters.AddWithValue("@uhidno", uhidnonew);
                    cmd.Parameters.AddWithValue("@mobile", mobilenewe);
                    cmd.Parameters.AddWithValue("@currentdate", currentdate);
                    conn11.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription emp = new Priscription();
                        // Convert.ToInt32 throws on a NULL column, which ends the loop and drops
                        // into the outer catch.
                        emp.Uhidautoid = Convert.ToInt32(rdr["un"]);
                        emp.ComUhidno = rdr["uh"].ToString();
                        emp.OPDOpdno = Convert.ToInt32(rdr["opdnoipdno"]);
                        emp.ComPatientName = rdr["Patientname1"].ToString();
                        emp.Comfathername = rdr["Fathername"].ToString();
                        emp.ComAdharcardno = rdr["adharcard"].ToString();
                        emp.ComPhoneno = rdr["phno"].ToString();
                        emp.OPDDoctorName = rdr["dr"].ToString();
                        emp.ComAddress = rdr["address"].ToString();
                        emp.Comsex = rdr["Sex"].ToString();
                        emp.ABHANumber = rdr["abhanumber"].ToString();
                        emp.PreferredAbhaAddress = rdr["abhaaddress"].ToString();
                        emp.Patietnautoid = Convert.ToInt32(rdr["PatientID"]);
                        // Every row gets the same flag, chosen by which branch built the query.
                        emp.patienttyperegularorno = patienypedf;
                        list11.Add(emp);

                    }
                    // The list is attached only after the reader finishes. A failure during
                    // reading therefore leaves obj.usersinfo unassigned and the view gets no rows
                    // at all.
                    obj.usersinfo = list11;
                }
            }
            catch
            {
            }
            // Renders the view named after this action with whatever rows were collected.
            return View(obj);
        }




        /// <summary>
        /// POST search for the standard update screen, following the same steps as
        /// Mainindexupdatew.
        /// </summary>
        [HttpPost]
        public ActionResult Mainindexupdate(Priscription model)
        {
            try
            {
                // Same login redirect as in Mainindexupdatew: an empty or "Ram" flag expires the
                // cookie, clears the session and sends the user to Home/Login.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        var removeCookieOptions = new CookieOptions
                        {
                            Expires = DateTime.Now.AddDays(-1) // Set an expired date to remove the cookie
                        };
                        Response.Cookies.Append("EventChannel", "", removeCookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";

                        this.HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (System.Exception)
                    {
                        // A rethrown exception is swallowed by the outer catch, and the search
                        // continues.
                        throw;
                    }
                }
            }
            catch
            {

            }

            string uhidnonew = "";
            try
            {
                // A null ComUhidno throws here and is swallowed, so uhidnonew stays empty and the
                // phone or date query is used.
                if (model.ComUhidno.ToString() == "0")
                {
                    uhidnonew = "";
                }
                else
                {
                    // "OPD-15" becomes "15"; the trailing segment is matched against t1.goudno.
                    uhidnonew = model.ComUhidno.ToString().Split('-').Last();
                }

            }
            catch
            {
            }
            // Phone key for the second-priority query.
            string mobilenewe = "";
            try
            {
                if (model.PhoneNumber == null)
                {
                    mobilenewe = "";
                }
                else
                {
                    mobilenewe = model.PhoneNumber.ToString();
                }

            }
            catch
            {
            }

            string connectionString = _configuration.GetConnectionString("DatabaseConnection");

            Priscription obj = new Priscription();
            // Today as yyyy-MM-dd with the time dropped, used only by the date-based fallback
            // query.
            var currentdate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            var currenttime11 = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string selectquery = "";
                string patienypedf = "N";
                // UHID wins over phone; with neither, today's non-IPD visits are listed and
                // flagged "N".
                if (uhidnonew != "")
                {
                    // TOP 1 keeps a single match: the lowest repid, then its highest opdnoipdno.
                    selectquery = "select top 1  t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where  (t1.remark!='IPD') and t1.goudno=@uhidno  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc ";
                    patienypedf = "R";
                }
                else if (mobilenewe != "")
                {
                    selectquery = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where  (t1.remark!='IPD') and t.phno=@mobile  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc ";
                    patienypedf = "R";
                }
                else { selectquery = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   where  (t1.remark!='IPD') and t1.Currentdate=@currentdate  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.abhanumber,t1.abhaaddress order by t.repid, t1.opdnoipdno desc "; }

                List<Priscription> list11 = new List<Priscription>();
                using (SqlConnection conn11 = new SqlConnection(connectionString)) //Creating SqlConnection object.  
                {
                    SqlCommand cmd = new SqlCommand(selectquery, conn11);
                    // Every parameter is supplied in every case so the same command code works for
                    // all three query texts.
                    cmd.Parameters.AddWithValue("@uhidno", uhidnonew);
                    cmd.Parameters.AddWithValue("@mobile", mobilenewe);
                    cmd.Parameters.AddWithValue("@currentdate", currentdate);
                    conn11.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription emp = new Priscription();
                        // A NULL in any column read with Convert.ToInt32 aborts the read and
                        // leaves obj.usersinfo unset.
                        emp.Uhidautoid = Convert.ToInt32(rdr["un"]);
                        emp.ComUhidno = rdr["uh"].ToString();
                        emp.OPDOpdno = Convert.ToInt32(rdr["opdnoipdno"]);
                        emp.ComPatientName = rdr["Patientname1"].ToString();
                        emp.Comfathername = rdr["Fathername"].ToString();
                        emp.ComAdharcardno = rdr["adharcard"].ToString();
                        emp.ComPhoneno = rdr["phno"].ToString();
                        emp.OPDDoctorName = rdr["dr"].ToString();
                        emp.ComAddress = rdr["address"].ToString();
                        emp.Comsex = rdr["Sex"].ToString();
                        emp.ABHANumber = rdr["abhanumber"].ToString();
                        emp.PreferredAbhaAddress = rdr["abhaaddress"].ToString();
                        emp.Patietnautoid = Convert.ToInt32(rdr["PatientID"]);
                        emp.patienttyperegularorno = patienypedf;
                        list11.Add(emp);

                    }
                    // Attached after the full read, so the view gets either all rows or none.
                    obj.usersinfo = list11;
                }
            }
            catch
            {
            }
            return View(obj);
        }



        /// <summary>
        /// Looks up the latest visit for a patient id and hands it to IndexOPDupdate through the
        /// session.
        /// </summary>
        public IActionResult Regularopdupdatemobileupdate(string patientId, string patientId111)
        {
            string patinetidnew = "";
            try
            {
                // Hyphens are removed before matching pancard, so "12-34-56" is searched as
                // "123456"; a null patientId throws here and leaves the key empty.
                patinetidnew = patientId.Replace("-", "");
            }
            catch
            {
            }
            try
            {
                var connectionStringUat = _configuration.GetConnectionString("DatabaseConnection");
                SqlCommand cmd;
                string connectionString = connectionStringUat;
                using SqlConnection connection1 = new SqlConnection(connectionString);
                // TOP 1 with ORDER BY rep_detailid DESC picks the newest detail row for that
                // value.
                string sqlStatement = "select top 1 t.repid,t1.rep_detailid from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) where pancard=@pancard order by t1.rep_detailid desc";
                // The connection is freshly created, so this check always opens it; the using
                // declaration closes it when the method ends.
                if (connection1.State == ConnectionState.Closed)
                    connection1.Open();
                cmd = new SqlCommand(sqlStatement, connection1);
                cmd.Parameters.AddWithValue("@pancard", patinetidnew.ToString());
                SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                DataSet myDataSet11 = new DataSet();
                da1.Fill(myDataSet11);
                // With no matching row the session is left as it was, and IndexOPDupdate shows
                // whatever id it already held.
                if (myDataSet11 != null && myDataSet11.Tables[0].Rows.Count > 0)
                {
                    var booknameuhidcheck1 = myDataSet11.Tables[0].Rows[0]["rep_detailid"].ToString();
                    try
                    {
                        // The key IndexOPDupdate reads to decide which visit to load.
                        HttpContext.Session.SetString("Autopatientregularpatient", booknameuhidcheck1);
                    }
                    catch
                    {
                    }
                    // Only a non-empty second argument is stored under XtokenSessionmastername; a
                    // null one throws on ToString, and the outer catch absorbs that after the
                    // visit id has been saved.
                    if (patientId111 != "")
                    {
                        HttpContext.Session.SetString("XtokenSessionmastername", patientId111.ToString());
                    }
                }
            }
            catch
            {

            }

            // Always redirects, whether or not a match was found or an error occurred.
            return RedirectToAction("IndexOPDupdate");


        }

        /// <summary>
        /// Stores the given detail id directly, skipping any lookup, then opens the standard update
        /// page.
        /// </summary>
        public IActionResult Regularopdupdate(string data1)
        {
            try
            {
                HttpContext.Session.SetString("Autopatientregularpatient", data1);
            }
            catch
            {
                // If the session write fails, a 400 is returned instead of the redirect.
                return BadRequest();
            }
            return RedirectToAction("IndexOPDupdate");

        }

        /// <summary>
        /// Same as Regularopdupdate but redirects to the "w" variant of the update page.
        /// </summary>
        public IActionResult Regularopdupdatew(string data1)
        {
            try
            {
                HttpContext.Session.SetString("Autopatientregularpatient", data1);
            }
            catch
            {
                return BadRequest();
            }
            return RedirectToAction("IndexOPDupdatew");

        }

        /// <summary>
        /// Loads one visit, chosen by the session key Autopatientregularpatient, into the update
        /// form together with its dropdown lists.
        /// </summary>
        public IActionResult IndexOPDupdate()
        {
            try
            {
                // Same login gate as the search actions: an empty or "Ram" flag clears the session
                // and redirects to login.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        var removeCookieOptions = new CookieOptions
                        {
                            Expires = DateTime.Now.AddDays(-1) // Set an expired date to remove the cookie
                        };
                        HttpContext.Response.Cookies.Append("EventChannel", "", removeCookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";

                        this.HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }
                }
            }
            catch
            {

            }
            Priscription obj = new Priscription();
            // The dropdowns are filled before the visit lookup, so the form still has its lists
            // when no visit is found or the query fails.
            obj.ComDrrefrencedropdown = drrefrencedropdown();
            obj.paytenttypelist = Patienttypedropdown();
            obj.companynamelist = companynamedropdown();
            obj.insurancecompanylist = insurancecompnaydropdown();
            obj.tpanamelist = tpamasterdropdown();
            obj.Fruits = PopulateFruits();
            obj.Fruitschargename = PopulateFruitsnew();
            obj.Paymodedetailsdlist = Paymodefunctionferdated();
            obj.PatientGender = PatientGenderdetailsd();

            string patienttypeidonlyregular = "";





            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            // Set by Regularopdupdate or Regularopdupdatemobileupdate; a missing key is sent as an
            // empty string and matches no row.
            string Autopatientregularpatient = HttpContext.Session.GetString("Autopatientregularpatient");
            var remark22111 = Autopatientregularpatient;
            // Today with the time dropped, used as the end point of the age calculation.
            var date1new22655 = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string sex1221 = "";
            try
            {
                // Besides the visit columns, this reads the name parts, state, district, pincode
                // and the birth date formatted as yyyy-MM-dd for the age calculation.
                string selectquery = "select t1.abhanumber,t1.abhaaddress,t.patinetage,t.[20newrecord5] as 'uh',t1.opdnoipdno,t.Patientname as 'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,'' as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t1.abhaaddress as 'voteridcard',t1.abhanumber as 'pancard',t.fname,t.sname,t.lname,t.state,t.distincd,t.pincode,Format(t.checkdate,'yyyy-MM-dd') as 'dateofbirthdae' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  where  t1.rep_detailid=@repdetailid  group by t.patinetage,t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.remark,t.patinetage,t.remark,t1.abhaaddress ,t1.abhanumber,t.fname,t.sname,t.lname,t.state,t.distincd,t.pincode,t.checkdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";
                List<Priscription> ObjCategory11 = new List<Priscription>();
                using (SqlConnection conn11 = new SqlConnection(connectionString)) //Creating SqlConnection object.  
                {
                    SqlCommand cmd = new SqlCommand(selectquery, conn11);
                    // Null falls back to "" because AddWithValue needs a value; the query then
                    // returns no rows and usersinfo becomes an empty list.
                    cmd.Parameters.AddWithValue("@repdetailid", remark22111 ?? "");
                    conn11.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        Priscription emp = new Priscription();
                        emp.firstname = rdr["fname"].ToString();
                        emp.secondname = rdr["sname"].ToString();
                        emp.lastname = rdr["lname"].ToString();
                        emp.dateofbirthabhanew = rdr["dateofbirthdae"].ToString();
                        var dob19 = rdr["dateofbirthdae"].ToString();
                        emp.stateNamekddk = rdr["state"].ToString();
                        emp.districtNamekddk = rdr["distincd"].ToString();
                        emp.pinCodekddk = rdr["pincode"].ToString();
                        emp.Uhidautoid = Convert.ToInt32(rdr["un"]);
                        emp.ComUhidno = rdr["uh"].ToString();
                        emp.OPDOpdno = Convert.ToInt32(rdr["opdnoipdno"]);
                        emp.ComPatientName = rdr["Patientname1"].ToString();
                        emp.Comfathername = rdr["Fathername"].ToString();
                        emp.ComAdharcardno = rdr["adharcard"].ToString();
                        // Phone and address go into the *kddk fields of the edit form, not the
                        // Com* fields the search results use.
                        emp.mobilekddk = rdr["phno"].ToString();
                        emp.OPDDoctorName = rdr["dr"].ToString();
                        emp.addresdkddk = rdr["address"].ToString();
                        emp.Comsex = rdr["Sex"].ToString();
                        sex1221 = rdr["Sex"].ToString();
                        emp.Patietnautoid = Convert.ToInt32(rdr["PatientID"]);
                        emp.patienttyperegularorno = "R";
                        // This overwrites the adharcard value assigned above, so ComAdharcardno
                        // ends up holding the ABHA number.
                        emp.ComAdharcardno = rdr["abhanumber"].ToString();
                        emp.ComABHAAdharcardAddress = rdr["abhaaddress"].ToString();

                        string year1 = "";
                        try
                        {
                            // An empty or unparsable birth date throws here, and PatientAge is set
                            // to an empty string.
                            System.DateTime date1 = System.DateTime.Parse(dob19.ToString());
                            System.DateTime date2 = System.DateTime.Parse(date1new22655.ToString());
                            System.TimeSpan diff1 = date2.Subtract(date1);
                            // Adding the elapsed time to DateTime.MinValue turns it into calendar
                            // parts. For example, 400 days lands in year 2, month 2, day 5, which
                            // gives 1 year, 1 month and 4 days.
                            System.DateTime age1 = System.DateTime.MinValue + diff1;
                            int years1 = age1.Year - 1;
                            int months1 = age1.Month - 1;
                            int days1 = age1.Day - 1;
                            // Parts are joined with "/" and zero years or months are left out, so
                            // 400 days reads "1 Yrs/1 Months/4 Days".
                            if (years1 != 0)
                            {
                                year1 = years1.ToString() + " Yrs";
                            }
                            if (months1 != 0)
                            {
                                if (year1 == "")
                                {
                                    year1 = months1.ToString() + " Months";
                                }
                                else
                                {
                                    year1 = year1 + "/" + months1.ToString() + " Months";
                                }

                            }
                            // Days are appended in both branches, so a zero count still shows:
                            // exactly 365 days gives "1 Yrs/0 Days" and a birth date of today
                            // gives "0 Days".
                            if (days1 != 0)
                            {
                                if (year1 == "")
                                {
                                    year1 = days1.ToString() + " Days";
                                }
                                else
                                {
                                    year1 = year1 + "/" + days1.ToString() + " Days";
                                }
                            }
                            else
                            {
                                if (year1 == "")
                                {
                                    year1 = days1.ToString() + " Days";
                                }
                                else
                                {
                                    year1 = year1 + "/" + days1.ToString() + " Days";
                                }

                            }
                        }
                        catch
                        {
                        }
                        emp.PatientAge = year1.ToString();

                        // The gender list is rebuilt from the row and offers only the patient's
                        // own sex; any value other than exactly "Male" yields Female with value
                        // "2".
                        var pers1 = new List<SelectListItem>();
                        if (sex1221.ToString() == "Male")
                        {
                            pers1.Add(new SelectListItem { Text = "Male".ToString(), Value = "1".ToString() });
                        }
                        else
                        {
                            pers1.Add(new SelectListItem { Text = "Female".ToString(), Value = "2".ToString() });
                        }
                        // This replaces the list from PatientGenderdetailsd, but only when a row
                        // is read; otherwise the full list set above remains.
                        obj.PatientGender = pers1;
                        ObjCategory11.Add(emp);
                    }
                    // With the single-id filter this normally holds at most one visit; if reading
                    // throws it is never assigned.
                    obj.usersinfo = ObjCategory11;
                }
            }
            catch
            {
            }




            // Returns the form whether or not a visit was loaded; an empty usersinfo means the
            // session id matched nothing.
            return View(obj);

        }







        #endregion
    }
}
