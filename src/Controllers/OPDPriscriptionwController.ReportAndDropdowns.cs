/*
 * Lists outpatient billing visits for a report page and builds option lists for prescription-form
 * dropdowns, reading SQL Server through the "DatabaseConnection" connection string from the
 * controller's configuration. The GET action loads today's visits. The POST action reruns the same
 * joined query filtered by the posted UHID number, else by phone number, else by today's date.
 * Both copy each row into a Priscription item and pass the list to the view in a fresh model's
 * usersinfo. Each private helper opens its own connection and turns master-table rows into
 * SelectListItem entries with the row id as Value.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Common;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionwController : Controller
    {
        /// <summary>
        /// Serves the report for the current day without any filter. The view is returned even when
        /// the query fails, and in that case usersinfo keeps the new model's default.
        /// </summary>
        public IActionResult PriscriptionReport()
        {
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            Priscription model = new Priscription();
            // Today's date loses its time part through the round trip via ToShortDateString and
            // Parse, both of which use the current culture. It is then written as a four-digit
            // year, month and day joined by hyphens, and that text is spliced into the query for
            // comparison with Currentdate.
            var datefrom = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            var timefrom = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                // Joins reception, reception detail and OPD billing, keeping detail rows with
                // status 2 whose remark is not 'IPD'. A NULL remark also fails that test in SQL,
                // so such rows are dropped. Grouping includes rep_detailid, so MAX(rep_detailid)
                // returns that row's own value, and each billing row yields its own line. Rows
                // sort by OPD number ascending, then bill number descending: bills 12 and 15 for
                // OPD 7 come out as 15, then 12. The aliases here are the names the reader loop
                // looks up.
                string query = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.Currentdate='" + datefrom + "' and t1.status=2  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                // Rows are collected here and attached to the model only after the read completes.
                List<Priscription> details = new List<Priscription>();
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = new SqlCommand(query, connection);
                    connection.Open();
                    // The reader is forward-only, so each row is visited once, in the query's sort
                    // order.
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        Priscription empList = new Priscription();
                        // Convert.ToInt32 throws on a DBNull value, so a NULL in un, opdnoipdno,
                        // billno, PatientID or id ends the loop. The catch below swallows the
                        // error, and the rows read so far never reach the model.
                        empList.Uhidautoid = Convert.ToInt32(dr["un"]);
                        // ToString on a DBNull gives an empty string, so NULL text columns arrive
                        // as "" rather than null.
                        empList.ComUhidno = dr["uh"].ToString();
                        empList.OPDOpdno = Convert.ToInt32(dr["opdnoipdno"]);
                        empList.OPDBillno = Convert.ToInt32(dr["billno"]);
                        // CONCAT turns a NULL first part into an empty string, so in that case the
                        // name begins with a single space.
                        empList.ComPatientName = dr["Patientname1"].ToString();
                        empList.Comfathername = dr["Fathername"].ToString();
                        empList.ComAdharcardno = dr["adharcard"].ToString();
                        empList.ComPhoneno = dr["phno"].ToString();
                        empList.OPDDoctorName = dr["dr"].ToString();
                        empList.ComAddress = dr["address"].ToString();
                        empList.Comsex = dr["Sex"].ToString();
                        empList.Patietnautoid = Convert.ToInt32(dr["PatientID"]);
                        empList.OPDbilautoid = Convert.ToInt32(dr["id"]);
                        // Due stays text and carries whatever string form the database value
                        // takes.
                        empList.OPDDue = dr["Due"].ToString();
                        details.Add(empList);
                    }
                    // Assigned only after every row has been read, so the view sees either the
                    // full list or nothing.
                    model.usersinfo = details;
                }
            }
            catch { }
            return View(model);
        }
        /// <summary>
        /// Searches the same report by UHID or phone number. The UHID wins when both are given. The
        /// phone is used only when no UHID is usable, and with neither the action falls back to
        /// today's visits, as the GET action does.
        /// </summary>
        [HttpPost]
        public ActionResult PriscriptionReport(Priscription model)
        {
            // Starts empty so that any failure below leaves the UHID search switched off.
            string uhid = "";
            try
            {
                // A ComUhidno of "0" counts as no UHID. A null ComUhidno makes ToString throw, and
                // the empty catch leaves uhid as "", so null and "0" behave the same.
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
            // Starts empty for the same reason: no usable phone means no phone search.
            string phoneno = "";
            try
            {
                // A null phone gives "". Any other value is used as given, so whitespace-only text
                // still selects the phone query.
                if (model.PhoneNumber == null)
                {
                    phoneno = "";
                }
                else
                {
                    phoneno = model.PhoneNumber.ToString();
                }
            }
            catch
            {
            }
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            Priscription details = new Priscription();
            var datefrom = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            var timefrom = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string query = "";
                // The checks run in order: a non-empty uhid selects the goudno match, else a
                // non-empty phone selects the phno match, else the date query runs.
                if (uhid != "")
                {
                    // Same columns, joins, grouping and order as the GET query, with the date test
                    // replaced by an equality on goudno bound to @uhid.
                    query = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.goudno=@uhid and t1.status=2  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                }
                else if (phoneno != "")
                {
                    // Matches reception rows whose phno equals @phoneno exactly. There is no
                    // partial match, so a stored number with extra spaces or a prefix is not
                    // found.
                    query = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t.phno=@phoneno and t1.status=2  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                }
                else
                {
                    // Identical to the GET query, so an empty search shows today's visits.
                    query = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.Currentdate='" + datefrom + "' and t1.status=2  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                }
                List<Priscription> model1 = new List<Priscription>();
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = new SqlCommand(query, connection);
                    // Both parameters are added whichever query was picked. SQL Server accepts
                    // declared parameters that the text never references, so the unused one has no
                    // effect on the result.
                    cmd.Parameters.AddWithValue("@uhid", uhid);
                    cmd.Parameters.AddWithValue("@phoneno", phoneno);
                    connection.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        Priscription empList = new Priscription();
                        // The field mapping matches the GET action one for one. Any change to the
                        // SELECT aliases has to be made in all four queries and in both loops.
                        empList.Uhidautoid = Convert.ToInt32(dr["un"]);
                        empList.ComUhidno = dr["uh"].ToString();
                        empList.OPDOpdno = Convert.ToInt32(dr["opdnoipdno"]);
                        empList.OPDBillno = Convert.ToInt32(dr["billno"]);
                        empList.ComPatientName = dr["Patientname1"].ToString();
                        empList.Comfathername = dr["Fathername"].ToString();
                        empList.ComAdharcardno = dr["adharcard"].ToString();
                        empList.ComPhoneno = dr["phno"].ToString();
                        empList.OPDDoctorName = dr["dr"].ToString();
                        empList.ComAddress = dr["address"].ToString();
                        empList.Comsex = dr["Sex"].ToString();
                        empList.Patietnautoid = Convert.ToInt32(dr["PatientID"]);
                        empList.OPDbilautoid = Convert.ToInt32(dr["id"]);
                        empList.OPDDue = dr["Due"].ToString();
                        model1.Add(empList);
                    }
                    details.usersinfo = model1;
                }
            }
            catch { }
            // A new Priscription is returned rather than the posted model, so only usersinfo is
            // filled. On failure, usersinfo keeps its default.
            return View(details);
        }
        /// <summary>
        /// Chief-complaint options from tblsymptionmaster, with the id as text in Value and the
        /// symptom name in Text. There is no try block here, so a database error reaches the
        /// caller.
        /// </summary>
        private List<SelectListItem> Chiefcomplaintfilldropdown()
        {
            List<SelectListItem> objUsingDataReader = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                // DISTINCT over id and name removes only rows that are identical in both columns.
                string query = "select distinct id,Symptiomname from tblsymptionmaster where Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        // One option is added per row, in the order SQL Server returns them. No
                        // ORDER BY is given, so that order is not fixed.
                        while (sdr.Read())
                        {
                            objUsingDataReader.Add(new SelectListItem
                            {
                                Text = sdr["Symptiomname"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    // Closes before the using ends; leaving the using block would dispose the
                    // connection anyway.
                    con.Close();
                }
            }
            return objUsingDataReader;
        }
        /// <summary>
        /// Provisional diagnoses, built the same way. Aliasing dignosis as Symptiomname lets the
        /// mapping read the same column name as the complaint list.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderdiagnosis()
        {
            List<SelectListItem> objUsingDataReader = new List<SelectListItem>();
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
                            objUsingDataReader.Add(new SelectListItem
                            {
                                Text = sdr["Symptiomname"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return objUsingDataReader;
        }
        /// <summary>
        /// Doctor findings, built the same way, with Doctorfind aliased to Symptiomname.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderFinding()
        {
            List<SelectListItem> objUsingDataReader = new List<SelectListItem>();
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
                            objUsingDataReader.Add(new SelectListItem
                            {
                                Text = sdr["Symptiomname"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return objUsingDataReader;
        }
        /// <summary>
        /// Checkup items from tblcheckup. The query returns Id while the mapping reads "id", which
        /// works because the SqlDataReader indexer falls back to a case-insensitive name match when
        /// there is no exact match.
        /// </summary>
        private List<SelectListItem> bindUsingDataReadervitalsd()
        {
            List<SelectListItem> objUsingDataReader = new List<SelectListItem>();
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
                            objUsingDataReader.Add(new SelectListItem
                            {
                                Text = sdr["Name"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return objUsingDataReader;
        }
        /// <summary>
        /// Investigation options: lab tests first, then radiology entries, appended to one list in
        /// that order. Each query has its own try with an empty catch, so an error is swallowed and
        /// the method returns whatever items were added before it.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderinvestigationdetaisld()
        {
            List<SelectListItem> objUsingDataReader = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    // Tests reach their group through groupid, and the inner join leaves out any
                    // test whose groupid has no matching tblgroup row.
                    string query = "select distinct t.Test_Id as 'id',t.Test_name as 'Name',t1.Groupname,t.remark as 'Rate' from test_master t inner join tblgroup t1 on(t.groupid=t1.id) where t.status=0  group by t1.Groupname,t.Test_name,t.Test_Id,t.remark";
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = con;
                        con.Open();
                        using (SqlDataReader sdr = cmd.ExecuteReader())
                        {
                            while (sdr.Read())
                            {
                                objUsingDataReader.Add(new SelectListItem
                                {
                                    Text = sdr["Name"].ToString(),
                                    Value = sdr["id"].ToString()
                                });
                            }
                        }
                        // Closing here is what lets the second block call Open again on the same
                        // connection object, because Open on an already open SqlConnection throws.
                        con.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    // Radiology items are filtered by Status '1'. CONCAT treats NULL parts as
                    // empty, so a missing Description yields a name like "A--B" with two hyphens
                    // together. Items whose Status1 has no matching type row are dropped by the
                    // inner join.
                    string query1 = "Select distinct t.Id as 'id',concat(t.Radiology,'-',t.Description,'-',t1.Radiologytypemaster) as 'Name',t.Rate from tblradiologymaster t inner join tblradiologytypemaster t1 on(t.Status1=t1.id) where t.Status='1'";
                    using (SqlCommand cmd = new SqlCommand(query1))
                    {
                        cmd.Connection = con;
                        con.Open();
                        using (SqlDataReader sdr = cmd.ExecuteReader())
                        {
                            while (sdr.Read())
                            {
                                objUsingDataReader.Add(new SelectListItem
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
               
            return objUsingDataReader;
        }
        /// <summary>
        /// Advice options from medicinelimit_master, labelled by the Doctorfind column with the id
        /// as Value.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderadvicesdetailsd()
        {
            List<SelectListItem> objUsingDataReader = new List<SelectListItem>();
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
                            objUsingDataReader.Add(new SelectListItem
                            {
                                Text = sdr["Doctorfind"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return objUsingDataReader;
        }

        /// <summary>
        /// Significant past-history entries, with Text taken from the dignosis column.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderPasthistorydetailsd()
        {
            List<SelectListItem> objUsingDataReader = new List<SelectListItem>();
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
                            objUsingDataReader.Add(new SelectListItem
                            {
                                Text = sdr["dignosis"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return objUsingDataReader;
        }
        /// <summary>
        /// Entries from tblHospitalization, listed by the dignosis column with the id as Value.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderFamilyAllergyhistorydetailsd()
        {
            List<SelectListItem> objUsingDataReader = new List<SelectListItem>();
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
                            objUsingDataReader.Add(new SelectListItem
                            {
                                Text = sdr["dignosis"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return objUsingDataReader;
        }
        /// <summary>
        /// Medicine names, limited by the inner join to medicines whose Remark matches a Feature_Id
        /// in medicinefeature_master. DISTINCT collapses the repeats that arise when several
        /// feature rows share that id.
        /// </summary>
        private List<SelectListItem> bindUsingDataReadermedicinename()
        {
            List<SelectListItem> objUsingDataReader = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select distinct t.id, t.Medicinename as 'Medicinename',t.Remark as 'FID' from medicinemaster t join medicinefeature_master t1 on (t.Remark=t1.Feature_Id)  where t.Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            objUsingDataReader.Add(new SelectListItem
                            {
                                Text = sdr["Medicinename"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return objUsingDataReader;
        }

        /// <summary>
        /// Dosage options from tbldosage, labelled by the Dosage text with the id as Value. Like
        /// the other single-query helpers, it lets a database error propagate to the caller.
        /// </summary>
        private List<SelectListItem> bindUsingDOSAGEmedicine()
        {
            List<SelectListItem> objUsingDataReader1 = new List<SelectListItem>();
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string query = "select id,Dosage,noofdosage,Status1,Status2,Status3,Status4 from tbldosage where status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            objUsingDataReader1.Add(new SelectListItem
                            {
                                Text = sdr["Dosage"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            }
            return objUsingDataReader1;
        }
    }
}
