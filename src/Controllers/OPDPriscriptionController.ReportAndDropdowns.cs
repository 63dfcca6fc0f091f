/*
 * Serves an outpatient prescription report and builds the pick lists used with it.
 * PriscriptionReport (GET) lists today's billed non-IPD visits. The POST overload runs the same
 * query filtered by UHID, then phone number, then today's date, in that order of preference. The
 * private helpers each read one master table into SelectListItem lists using the
 * DatabaseConnection string from _configuration. Chiefcomplaintfilldropdown11 and AutoComplete get
 * their items from SendHttpRequestAsyncalternetverifyopd, which calls a remote search over HTTP
 * and returns JSON that is deserialized into ConceptItem lists.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Numerics;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionController : Controller
    {
        public IActionResult PriscriptionReport()
        {
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            Priscription MOD = new Priscription();
            // Parsing the short date string gives midnight of today, and formatting it as
            // yyyy-MM-dd yields a value such as 2024-03-05 to compare with
            // tblreception_detail.Currentdate.
            string CurrentDate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string CurrentTime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            // Any exception here, including a failed Convert.ToInt32 on a row, is swallowed.
            // MOD.usersinfo then stays unassigned by this method, and the view renders MOD without
            // rows from this query.
            try
            {
                // Joins reception (t) to its detail rows (t1) and their OPD bills (t2). It keeps
                // rows with status 2 whose remark is not IPD and whose Currentdate is today. Rows
                // are sorted by OPD number, then by department bill number descending. Because
                // rep_detailid is itself a grouping column, each group is a single detail row and
                // Max returns that row's id.
                string sql = " select t.[20newrecord5] as  'uh'," +
                    "t1.opdnoipdno," +
                    "t2.Departmentbillno as 'billno'," +
                    "concat(t.fax,' ',t.Patientname)'Patientname1'," +
                    "t.remark as 'Fathername'," +
                    "t.adharcard,t.phno," +
                    "t1.[20newrecord1] as 'dr'," +
                    "t.address,t.Sex,t.repid as 'un'," +
                    "Max(t1.rep_detailid) as 'PatientID'," +
                    "t2.id," +
                    "t2.totalbalance as 'Due'," +
                    "t1.abhanumber," +
                    "t1.abhaaddress" +
                    " from tblreception t" +
                    " inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                    " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) " +
                    " where  (t1.remark!='IPD') and t1.Currentdate=@CurrentDate and t1.status=2 " +
                    " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.abhanumber,t1.abhaaddress" +
                    " order by t1.opdnoipdno,t2.Departmentbillno desc";
                List<Priscription> usersinfo = new List<Priscription>();
                using (SqlConnection db = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = new SqlCommand(sql, db);
                    // The date is bound as a parameter rather than concatenated into the SQL text.
                    cmd.Parameters.AddWithValue("@CurrentDate", CurrentDate);
                    db.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();

                    // Each result row becomes one Priscription, with column aliases mapped to
                    // model properties. The un, opdnoipdno, billno, PatientID and id columns go
                    // through Convert.ToInt32, so a non-numeric or NULL value there throws and
                    // ends the whole read.
                    while (rdr.Read())
                    {

                        Priscription userinfo = new Priscription();
                        userinfo.Uhidautoid = Convert.ToInt32(rdr["un"]);
                        userinfo.ComUhidno = rdr["uh"].ToString();
                        userinfo.OPDOpdno = Convert.ToInt32(rdr["opdnoipdno"]);
                        userinfo.OPDBillno = Convert.ToInt32(rdr["billno"]);
                        userinfo.ComPatientName = rdr["Patientname1"].ToString();
                        userinfo.Comfathername = rdr["Fathername"].ToString();
                        userinfo.ComAdharcardno = rdr["adharcard"].ToString();
                        userinfo.ComPhoneno = rdr["phno"].ToString();
                        userinfo.OPDDoctorName = rdr["dr"].ToString();
                        userinfo.ComAddress = rdr["address"].ToString();
                        userinfo.Comsex = rdr["Sex"].ToString();
                        userinfo.Patietnautoid = Convert.ToInt32(rdr["PatientID"]);
                        userinfo.OPDbilautoid = Convert.ToInt32(rdr["id"]);
                        userinfo.OPDDue = rdr["Due"].ToString();
                        userinfo.ABHANumber = rdr["abhanumber"].ToString();
                        userinfo.PreferredAbhaAddress = rdr["abhaaddress"].ToString();
                        usersinfo.Add(userinfo);
                    }
                    MOD.usersinfo = usersinfo;
                }
            }
            catch
            {

            }
            return View(MOD);
        }

        /// <summary>
        /// Search form handler. It builds one of three WHERE clauses from the posted model and
        /// returns the same view and model shape as the GET action.
        /// </summary>
        [HttpPost]
        public ActionResult PriscriptionReport(Priscription model)
        {
            string uhid = "";
            // A null ComUhidno throws on ToString, and the catch leaves uhid empty. The value "0"
            // is also treated as no UHID, so either case falls through to the phone or date
            // search.
            try
            {
                if (model.ComUhidno.ToString() == "0")
                {
                    uhid = "";
                }
                else
                {
                    uhid = model.ComUhidno.ToString();
                }
            }
            catch
            {

            }
            string phonenumber = "";
            // A null PhoneNumber yields an empty string, which means no phone filter.
            try
            {
                if (model.PhoneNumber == null)
                {
                    phonenumber = "";
                }
                else
                {
                    phonenumber = model.PhoneNumber.ToString();
                }
            }
            catch
            {

            }
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            Priscription MOD = new Priscription();
            string CurrentDate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string CurrentTime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string sql = "";
                // UHID wins over phone number. For example, uhid "123" with phone "98..." searches
                // only tblreception_detail.goudno = '123'. With no UHID and a phone, t.phno is
                // matched. With neither, the query is identical to the GET action's today-only
                // listing.
                if (uhid != "")
                {
                    sql = " select t.[20newrecord5] as  'uh'," +
                   "t1.opdnoipdno," +
                   "t2.Departmentbillno as 'billno'," +
                   "concat(t.fax,' ',t.Patientname)'Patientname1'," +
                   "t.remark as 'Fathername'," +
                   "t.adharcard,t.phno," +
                   "t1.[20newrecord1] as 'dr'," +
                   "t.address,t.Sex,t.repid as 'un'," +
                   "Max(t1.rep_detailid) as 'PatientID'," +
                   "t2.id," +
                   "t2.totalbalance as 'Due'," +
                   "t1.abhanumber," +
                   "t1.abhaaddress" +
                   " from tblreception t" +
                   " inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                   " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) " +
                   " where  (t1.remark!='IPD') and t1.goudno=@uhid and t1.status=2 " +
                   " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.abhanumber,t1.abhaaddress" +
                   " order by t1.opdnoipdno,t2.Departmentbillno desc";
                }
                else if (phonenumber != "")
                {
                    sql = " select t.[20newrecord5] as  'uh'," +
                   "t1.opdnoipdno," +
                   "t2.Departmentbillno as 'billno'," +
                   "concat(t.fax,' ',t.Patientname)'Patientname1'," +
                   "t.remark as 'Fathername'," +
                   "t.adharcard,t.phno," +
                   "t1.[20newrecord1] as 'dr'," +
                   "t.address,t.Sex,t.repid as 'un'," +
                   "Max(t1.rep_detailid) as 'PatientID'," +
                   "t2.id," +
                   "t2.totalbalance as 'Due'," +
                   "t1.abhanumber," +
                   "t1.abhaaddress" +
                   " from tblreception t" +
                   " inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                   " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) " +
                   " where  (t1.remark!='IPD') and t.phno=@phno and t1.status=2 " +
                   " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.abhanumber,t1.abhaaddress" +
                   " order by t1.opdnoipdno,t2.Departmentbillno desc";
                }
                else
                {
                    sql = " select t.[20newrecord5] as  'uh'," +
                   "t1.opdnoipdno," +
                   "t2.Departmentbillno as 'billno'," +
                   "concat(t.fax,' ',t.Patientname)'Patientname1'," +
                   "t.remark as 'Fathername'," +
                   "t.adharcard,t.phno," +
                   "t1.[20newrecord1] as 'dr'," +
                   "t.address,t.Sex,t.repid as 'un'," +
                   "Max(t1.rep_detailid) as 'PatientID'," +
                   "t2.id," +
                   "t2.totalbalance as 'Due'," +
                   "t1.abhanumber," +
                   "t1.abhaaddress" +
                   " from tblreception t" +
                   " inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                   " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) " +
                   " where  (t1.remark!='IPD') and t1.Currentdate=@CurrentDate and t1.status=2 " +
                   " group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance,t1.abhanumber,t1.abhaaddress" +
                   " order by t1.opdnoipdno,t2.Departmentbillno desc";
                }
                List<Priscription> usersinfo = new List<Priscription>();
                using (SqlConnection db = new SqlConnection(connectionString))
                {
                    // All three parameters are bound every time, so the same command setup works
                    // whichever SQL text was chosen. Each text references just one of them.
                    SqlCommand cmd = new SqlCommand(sql, db);
                    cmd.Parameters.AddWithValue("@uhid", uhid);
                    cmd.Parameters.AddWithValue("@phno", phonenumber);
                    cmd.Parameters.AddWithValue("@CurrentDate", CurrentDate);
                    db.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();

                    // Same row mapping as the GET action, including the Convert.ToInt32
                    // conversions that abort the read on unconvertible values.
                    while (rdr.Read())
                    {

                        Priscription userinfo = new Priscription();
                        userinfo.Uhidautoid = Convert.ToInt32(rdr["un"]);
                        userinfo.ComUhidno = rdr["uh"].ToString();
                        userinfo.OPDOpdno = Convert.ToInt32(rdr["opdnoipdno"]);
                        userinfo.OPDBillno = Convert.ToInt32(rdr["billno"]);
                        userinfo.ComPatientName = rdr["Patientname1"].ToString();
                        userinfo.Comfathername = rdr["Fathername"].ToString();
                        userinfo.ComAdharcardno = rdr["adharcard"].ToString();
                        userinfo.ComPhoneno = rdr["phno"].ToString();
                        userinfo.OPDDoctorName = rdr["dr"].ToString();
                        userinfo.ComAddress = rdr["address"].ToString();
                        userinfo.Comsex = rdr["Sex"].ToString();
                        userinfo.Patietnautoid = Convert.ToInt32(rdr["PatientID"]);
                        userinfo.OPDbilautoid = Convert.ToInt32(rdr["id"]);
                        userinfo.OPDDue = rdr["Due"].ToString();
                        userinfo.ABHANumber = rdr["abhanumber"].ToString();
                        userinfo.PreferredAbhaAddress = rdr["abhaaddress"].ToString();
                        usersinfo.Add(userinfo);
                    }
                    MOD.usersinfo = usersinfo;
                }
            }
            catch
            {

            }
            return View(MOD);
        }

        /// <summary>
        /// Reads symptoms with Status '0' from tblsymptionmaster and uses Symptiomname as the text
        /// and id as the value. Unlike the report actions, this has no try/catch, so database
        /// errors propagate to the caller.
        /// </summary>
        private List<SelectListItem> Chiefcomplaintfilldropdown()
        {
            List<SelectListItem> li = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select distinct id,Symptiomname from tblsymptionmaster where Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            li.Add(new SelectListItem
                            {
                                Text = sdr["Symptiomname"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return li;
        }
        /// <summary>
        /// Builds items from the remote search instead of the database. It passes an empty search
        /// term and the literal "encryptiondsedd" as the category, which matches no named branch
        /// and so uses the semantictag=all URL.
        /// </summary>
        private List<SelectListItem> Chiefcomplaintfilldropdown11()
        {
            string aadhaarNo = "";
            List<ConceptItem> conceptItems = new List<ConceptItem>();
            List<SelectListItem> medicineItems = new List<SelectListItem>();
            // Task.Run(...).Result blocks the calling thread until the HTTP call finishes, turning
            // the async request into a synchronous return value.
            var responseJson = Task.Run(async () =>

            {
                var ChiefReport = await SendHttpRequestAsyncalternetverifyopd(aadhaarNo, "encryptiondsedd");
                return ChiefReport;
            }).Result;
            // The ?? fallback gives an empty list when deserialization returns null. Each
            // ConceptItem then maps conceptId to Value and term to Text.
            conceptItems = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ConceptItem>>(responseJson) ?? new List<ConceptItem>();
            medicineItems = conceptItems.Select(c => new SelectListItem
            {
                Value = c.conceptId,
                Text = c.term
            }).ToList();
            return medicineItems;
        }

        /// <summary>
        /// AJAX lookup in which prefix is the search text and prefix1 is the category name passed
        /// to SendHttpRequestAsyncalternetverifyopd. prefix1 must be non-null, since ToString on
        /// null throws.
        /// </summary>
        [HttpGet]
        public JsonResult AutoComplete(string prefix, string prefix1)
        {
            string Departmentvaluesd = prefix1.ToString();
            List<ConceptItem> conceptItems = new List<ConceptItem>();
            List<SelectListItem> medicineItems = new List<SelectListItem>();
            // Only categories longer than three characters trigger a request. "Diagnosis" (9
            // characters) calls the remote search, while "abc" skips it and the action returns an
            // empty JSON array.
            if (Departmentvaluesd.Length > 3)
            {
                string headerKey = "";
                var responseJson = Task.Run(async () =>

                {
                    var ChiefReport = await SendHttpRequestAsyncalternetverifyopd(prefix, Departmentvaluesd);
                    return ChiefReport;
                }).Result;
                conceptItems = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ConceptItem>>(responseJson) ?? new List<ConceptItem>();
            }
            medicineItems = conceptItems.Select(c => new SelectListItem
            {
                Value = c.conceptId,
                Text = c.term
            }).ToList();
            // Each item becomes a bd built from "term-conceptId" as its first argument and
            // conceptId as its second. For example, term "Fever" with id "386661006" gives
            // ("Fever-386661006", "386661006").
            IList<bd<string, string>> result = medicineItems.Select(N => new bd<string, string>(N.Text + "-" + N.Value, N.Value)).ToList();
            return Json(result);
        }
        /// <summary>
        /// The second argument only selects URL query options, and the first is appended directly
        /// after Global.terminologysearchapiworkglobal as the search text. Every branch requests at
        /// most 10 results with groupbyconcept=false.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncalternetverifyopd(string aadhaarno, string encryptiondsedd)
        {
            var json = "";
            string url = "";
            // ChiefComplaints maps to semantictag=finding, Diagnosis to disorder, and Pathology to
            // procedure. Medicines maps to "clinical drug" restricted to active entries, and any
            // other value maps to all tags restricted to active entries. The comparison is
            // case-sensitive, so "diagnosis" falls into the last branch.
            if (encryptiondsedd == "ChiefComplaints")
            {
                url = Global.terminologysearchapiworkglobal + aadhaarno + "&semantictag=finding&acceptability=all&groupbyconcept=false&returnlimit=10";
            }
            else if (encryptiondsedd == "Diagnosis")
            {
                url = Global.terminologysearchapiworkglobal + aadhaarno + "&semantictag=disorder&acceptability=all&groupbyconcept=false&returnlimit=10";
            }
            else if (encryptiondsedd == "Pathology")
            {
                url = Global.terminologysearchapiworkglobal + aadhaarno + "&semantictag=procedure&acceptability=all&groupbyconcept=false&returnlimit=10";
            }
            else if (encryptiondsedd == "Medicines")
            {
                url = Global.terminologysearchapiworkglobal + aadhaarno + "&state=active&semantictag=clinical%20drug&acceptability=all&groupbyconcept=false&returnlimit=10";
            }
            else
            {
                url = Global.terminologysearchapiworkglobal + aadhaarno + "&state=active&semantictag=all&acceptability=all&groupbyconcept=false&returnlimit=10";
            }
            // The request asks for JSON. A non-success status leaves json as the empty string,
            // which callers receive instead of an exception.
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    json = await response.Content.ReadAsStringAsync();
                }
            }

            return json;
        }
        /// <summary>
        /// Provisional diagnoses with Status '0', aliased to Symptiomname so the reading loop
        /// matches the symptom helper's shape.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderdiagnosis()
        {
            List<SelectListItem> li = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select distinct id,dignosis as 'Symptiomname' from tbldiagnosisprovisional where Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            li.Add(new SelectListItem
                            {
                                Text = sdr["Symptiomname"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return li;
        }
        /// <summary>
        /// Doctor findings with Status '0' from tbldoctorfind, read with the same alias and loop as
        /// the diagnosis helper.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderFinding()
        {
            List<SelectListItem> li = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select distinct id,Doctorfind as 'Symptiomname' from tbldoctorfind where Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            li.Add(new SelectListItem
                            {
                                Text = sdr["Symptiomname"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return li;
        }
        /// <summary>
        /// Checkup entries with Status '0'. The query returns Id while the loop reads "id", and
        /// SqlDataReader's name lookup falls back to a case-insensitive match, so the column is
        /// found.
        /// </summary>
        private List<SelectListItem> bindUsingDataReadervitalsd()
        {
            List<SelectListItem> li = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select Id, Name from tblcheckup where Status = '0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            li.Add(new SelectListItem
                            {
                                Text = sdr["Name"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return li;
        }
        /// <summary>
        /// Combines two sources into one list on one connection: test_master rows with status 0
        /// (joined to their group), then radiology rows with Status '1'. Each query is in its own
        /// try, so a failure in one still lets the other's rows be returned.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderinvestigationdetaisld()
        {
            List<SelectListItem> li = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    string query = "select distinct t.Test_Id as 'id'," +
                        "t.Test_name as 'Name',t1.Groupname," +
                        "t.remark as 'Rate' from test_master t" +
                        " inner join tblgroup t1 on(t.groupid=t1.id)" +
                        " where t.status=0 " +
                        " group by t1.Groupname,t.Test_name,t.Test_Id,t.remark";
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = con;
                        // The connection is opened here and closed after the reader is disposed,
                        // so the second block can open it again.
                        con.Open();
                        using (SqlDataReader sdr = cmd.ExecuteReader())
                        {
                            while (sdr.Read())
                            {
                                li.Add(new SelectListItem
                                {
                                    Text = sdr["Name"].ToString(),
                                    Value = sdr["id"].ToString()
                                });
                            }
                        }
                        con.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    // The radiology text joins name, description and type with hyphens. For
                    // example, Radiology "X-Ray", Description "Chest" and type "Digital" give
                    // "X-Ray-Chest-Digital".
                    string query = "Select distinct t.Id as 'id'," +
                        "concat(t.Radiology,'-',t.Description,'-',t1.Radiologytypemaster) as 'Name'," +
                        "t.Rate" +
                        " from tblradiologymaster t" +
                        " inner join tblradiologytypemaster t1 on(t.Status1=t1.id)" +
                        " where t.Status='1'";
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = con;
                        con.Open();
                        using (SqlDataReader sdr = cmd.ExecuteReader())
                        {
                            while (sdr.Read())
                            {
                                li.Add(new SelectListItem
                                {
                                    Text = sdr["Name"].ToString(),
                                    Value = sdr["id"].ToString()
                                });
                            }
                        }
                        con.Close();
                    }
                }
                catch
                {

                }
            }
            return li;
        }
        /// <summary>
        /// Advice entries come from medicinelimit_master with Status '0', showing the Doctorfind
        /// column as the text and id as the value.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderadvicesdetailsd()
        {
            List<SelectListItem> li = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select t.id,t.Doctorfind,t.Font from medicinelimit_master t where t.Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            li.Add(new SelectListItem
                            {
                                Text = sdr["Doctorfind"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return li;
        }

        /// <summary>
        /// Significant history entries with Status '0', showing the dignosis column as the text.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderPasthistorydetailsd()
        {
            List<SelectListItem> li = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select id,dignosis from tblSignificantHistory where Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            li.Add(new SelectListItem
                            {
                                Text = sdr["dignosis"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return li;
        }

        /// <summary>
        /// Reads tblHospitalization rows with status '0', showing the dignosis column as the text
        /// and id as the value.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderFamilyAllergyhistorydetailsd()
        {
            List<SelectListItem> li = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select id,dignosis from tblHospitalization where status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            li.Add(new SelectListItem
                            {
                                Text = sdr["dignosis"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return li;
        }
    }
}
