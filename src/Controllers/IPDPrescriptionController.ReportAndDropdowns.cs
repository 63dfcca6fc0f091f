/*
 * Loads OPD reception records joined to their OPD bills and shows them in a view, and builds the
 * lookup lists for the controller's dropdowns. The GET report is limited to today's date. The POST
 * report filters by the posted ComUhidno, or else by PhoneNumber, or else by today's date. Each
 * report row becomes a Priscription, and the list is put on a fresh model's usersinfo. Each
 * private helper opens its own connection from the "DatabaseConnection" connection string, runs
 * fixed query text and returns SelectListItem entries, with the row id as Value and a name column
 * as Text. The only state these methods share is _configuration.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class IPDPrescriptionController : Controller
    {
        /// <summary>
        /// Builds the default report for the current day. If anything in the try block throws, the
        /// empty catch swallows it, and the view gets a model whose usersinfo is left as a new
        /// Priscription has it.
        /// </summary>
        public IActionResult PriscriptionReport()
        {
            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            Priscription model = new Priscription();
            // Parsing the short date string and formatting it again drops the time of day. The
            // result is a four-digit year, month and day joined by hyphens, which the query
            // compares as text with t1.Currentdate.
            string dateString = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string time = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {

                // Joins tblreception (t) to tblreception_detail (t1) on repid, and t1 to
                // tblopdbilling (t2) on rep_detailid = patienthid. It keeps detail rows whose
                // remark is not 'IPD' and whose status is 2. t.fax and t.Patientname are joined
                // with a space to form Patientname1. t1.rep_detailid, t2.id and the other listed
                // columns are all in the GROUP BY, so Max(t1.rep_detailid) is each group's own
                // rep_detailid, and each detail-and-bill pair gives one row. Rows are sorted by
                // opdnoipdno ascending, then Departmentbillno descending.
                string query = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno'," +
                    "concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                    " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) " +
                    " where " +
                    " (t1.remark!='IPD') " +
                    "and t1.Currentdate='" + dateString + "' and t1.status=2 " +
                    " group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";

                List<Priscription> users = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(sqlDataSource))
                {
                    SqlCommand cmd = new SqlCommand(query, con);
                    con.Open();
                    // Rows are read in the order the ORDER BY produces, and each row is mapped to
                    // a new Priscription.
                    SqlDataReader sdr = cmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription user = new Priscription();

                        // Convert.ToInt32 throws on a database null in un, opdnoipdno, billno,
                        // PatientID or id. That sends control to the empty catch before usersinfo
                        // is set, so the view gets no list, not even the rows already read.
                        user.Uhidautoid = Convert.ToInt32(sdr["un"]);
                        user.ComUhidno = sdr["uh"].ToString();
                        user.OPDOpdno = Convert.ToInt32(sdr["opdnoipdno"]);
                        user.OPDBillno = Convert.ToInt32(sdr["billno"]);
                        user.ComPatientName = sdr["Patientname1"].ToString();
                        user.Comfathername = sdr["Fathername"].ToString();
                        user.ComAdharcardno = sdr["adharcard"].ToString();
                        user.ComPhoneno = sdr["phno"].ToString();
                        user.OPDDoctorName = sdr["dr"].ToString();
                        user.ComAddress = sdr["address"].ToString();
                        user.Comsex = sdr["Sex"].ToString();
                        user.Patietnautoid = Convert.ToInt32(sdr["PatientID"]);
                        user.OPDbilautoid = Convert.ToInt32(sdr["id"]);
                        // Due is kept as text without conversion. A database null becomes an empty
                        // string, because DBNull converts to an empty string.
                        user.OPDDue = sdr["Due"].ToString();


                        users.Add(user);
                    }
                    // The list is attached only after the reader is exhausted, so the model never
                    // holds a partial list.
                    model.usersinfo = users;
                }
            }
            catch
            {

            }

            return View(model);
        }
        /// <summary>
        /// Handles the search form. Its filter priority is ComUhidno, then PhoneNumber, then
        /// today's date. The same SELECT list, joins, grouping and ordering as the GET report are
        /// used in every case.
        /// </summary>
        [HttpPost]
        public ActionResult PriscriptionReport(Priscription model)
        {
            string Uhidno = "";
            try
            {
                // A null ComUhidno makes ToString throw. The empty catch then leaves Uhidno as "",
                // so null, "0" and "" all mean no number filter.
                if (model.ComUhidno.ToString() == "0")
                {
                    Uhidno = "";
                }
                else
                {
                    Uhidno = model.ComUhidno.ToString();
                }
            }
            catch { }

            string phone = "";
            try
            {
                // A null PhoneNumber becomes "", which later selects the date query unless a
                // number filter is set.
                if (model.PhoneNumber == null)
                {
                    phone = "";
                }
                else
                {
                    phone = model.PhoneNumber.ToString();
                }
            }
            catch { }

            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            Priscription model1 = new Priscription();
            string dateString = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string time = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {


                string query = "";

                // The number filter wins. For example, ComUhidno "15" with a phone also filled in
                // runs the goudno query, and the phone is ignored.
                if (Uhidno != "")
                {
                    // Filters by t1.goudno = @goudno in place of the date, so matching visits from
                    // any day are returned.
                    query = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno'," +
                    "concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                    " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) " +
                    " where " +
                    " (t1.remark!='IPD') " +
                    "and t1.goudno=@goudno and t1.status=2 " +
                    " group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";
                }
                else
                {
                    if (phone != "")
                    {
                        // Matches t.phno exactly against @phno, again with no date limit.
                        query = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno'," +
                   "concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                   " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) " +
                   " where " +
                   " (t1.remark!='IPD') " +
                   "and t.phno=@phno and t1.status=2 " +
                   " group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";

                    }
                    else
                    {
                        // Falls back to the same today-only filter as the GET action when neither
                        // a number nor a phone was given.
                        query = "select t1.[20newrecord5] as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno'," +
                    "concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                    " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) " +
                    " where " +
                    " (t1.remark!='IPD') " +
                    "and t1.Currentdate='" + dateString + "' and t1.status=2 " +
                    " group by t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t2.Departmentbillno,t2.id,t2.totalbalance order by t1.opdnoipdno,t2.Departmentbillno desc";

                    }

                }

                List<Priscription> users = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(sqlDataSource))
                {
                    SqlCommand cmd = new SqlCommand(query, con);
                    // Both parameters are added whichever query was chosen. Each query text refers
                    // to at most one of them, and the other is sent but not referenced.
                    // AddWithValue types both from their string values.
                    cmd.Parameters.AddWithValue("@goudno", Uhidno);
                    cmd.Parameters.AddWithValue("@phno", phone);
                    con.Open();
                    SqlDataReader sdr = cmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription user = new Priscription();

                        // Keep this column mapping the same as the GET action's, since both
                        // actions read the same column aliases.
                        user.Uhidautoid = Convert.ToInt32(sdr["un"]);
                        user.ComUhidno = sdr["uh"].ToString();
                        user.OPDOpdno = Convert.ToInt32(sdr["opdnoipdno"]);
                        user.OPDBillno = Convert.ToInt32(sdr["billno"]);
                        user.ComPatientName = sdr["Patientname1"].ToString();
                        user.Comfathername = sdr["Fathername"].ToString();
                        user.ComAdharcardno = sdr["adharcard"].ToString();
                        user.ComPhoneno = sdr["phno"].ToString();
                        user.OPDDoctorName = sdr["dr"].ToString();
                        user.ComAddress = sdr["address"].ToString();
                        user.Comsex = sdr["Sex"].ToString();
                        user.Patietnautoid = Convert.ToInt32(sdr["PatientID"]);
                        user.OPDbilautoid = Convert.ToInt32(sdr["id"]);
                        user.OPDDue = sdr["Due"].ToString();


                        users.Add(user);
                    }
                    // Attached only after every row has been read. An exception while reading
                    // leaves usersinfo unset on model1.
                    model1.usersinfo = users;

                }
            }
            catch
            {

            }

            // The view receives model1, which carries only the result list and not the posted
            // filter values.
            return View(model1);

        }




        /// <summary>
        /// Lists rows from tblsymptionmaster with Status '0'. DISTINCT works on the id and name
        /// pair. There is no try/catch, so a connection or query error reaches the caller.
        /// </summary>
        private List<SelectListItem> Chiefcomplaintfilldropdown()
        {

            List<SelectListItem> items = new List<SelectListItem>();

            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(sqlDataSource))
            {
                string query = "select distinct id,Symptiomname from tblsymptionmaster where Status='0'";




                // The command is created without a connection. It is attached on the next line,
                // and the connection is opened before ExecuteReader, which needs an open
                // connection.
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Symptiomname"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    // Closes the connection explicitly. The enclosing using also disposes it when
                    // the block ends.
                    con.Close();
                }
            };
            return items;
        }



        /// <summary>
        /// Builds the diagnosis list from tbldiagnosisprovisional rows with Status '0'.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderdiagnosis()
        {

            List<SelectListItem> items = new List<SelectListItem>();

            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(sqlDataSource))
            {
                // dignosis is aliased as 'Symptiomname', so the reading loop uses the same column
                // name as the chief complaint helper.
                string query = "select distinct id,dignosis as 'Symptiomname' from tbldiagnosisprovisional where Status='0'";




                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Symptiomname"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            };
            return items;
        }

        /// <summary>
        /// Builds the findings list from tbldoctorfind rows with Status '0'. Doctorfind is aliased
        /// to 'Symptiomname' for the shared loop shape.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderFinding()
        {

            List<SelectListItem> items = new List<SelectListItem>();

            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(sqlDataSource))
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
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Symptiomname"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            };
            return items;
        }
        /// <summary>
        /// Lists tblcheckup rows with Status '0' and no DISTINCT, so duplicate rows give duplicate
        /// entries.
        /// </summary>
        private List<SelectListItem> bindUsingDataReadervitalsd()
        {

            List<SelectListItem> items = new List<SelectListItem>();

            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(sqlDataSource))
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
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Name"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            };
            return items;
        }

        /// <summary>
        /// Combines lab tests and radiology items into one list, tests first. The two queries run
        /// in separate try blocks with empty catches, so if one query fails, the other query's
        /// entries are still returned.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderinvestigationdetaisld()
        {

            List<SelectListItem> items = new List<SelectListItem>();

            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(sqlDataSource))
            {
                try
                {
                    // Joins test_master to tblgroup on groupid and keeps tests with status 0. The
                    // GROUP BY removes duplicates the same way DISTINCT does. Groupname and the
                    // remark aliased as Rate are selected, but only Name and id go into the list.
                    string query = "select distinct t.Test_Id as 'id',t.Test_name as 'Name',t1.Groupname,t.remark as 'Rate' from test_master t" +
                    " inner join tblgroup t1 on(t.groupid=t1.id)" +
                    " where t.status=0 " +
                    " group by t1.Groupname,t.Test_name,t.Test_Id,t.remark";
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = con;
                        con.Open();
                        using (SqlDataReader sdr = cmd.ExecuteReader())
                        {
                            while (sdr.Read())
                            {
                                items.Add(new SelectListItem
                                {
                                    Text = sdr["Name"].ToString(),
                                    Value = sdr["id"].ToString()
                                });
                            }
                        }
                        // Closing here lets the same connection object be opened again for the
                        // radiology query below. Open on a connection that is already open would
                        // throw.
                        con.Close();
                    }
                }
                catch
                {
                }

                try
                {
                    // Text is Radiology, Description and the type name from tblradiologytypemaster
                    // joined with hyphens. The type row is matched through t.Status1 = t1.id. This
                    // query keeps Status '1', whereas the other lists use '0'. Rate is selected
                    // but not used.
                    string query1 = "Select distinct t.Id as 'id',concat(t.Radiology,'-',t.Description,'-',t1.Radiologytypemaster) as 'Name',t.Rate from tblradiologymaster t " +
                                    "inner join tblradiologytypemaster t1 on(t.Status1=t1.id) where t.Status='1'";
                    using (SqlCommand cmd = new SqlCommand(query1))
                    {
                        cmd.Connection = con;
                        con.Open();
                        using (SqlDataReader sdr = cmd.ExecuteReader())
                        {
                            while (sdr.Read())
                            {
                                items.Add(new SelectListItem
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


            return items;
        }
        /// <summary>
        /// Lists medicinelimit_master rows with Status '0', using Doctorfind as Text. Font is read
        /// by the query but not placed in the list.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderadvicesdetailsd()
        {

            List<SelectListItem> items = new List<SelectListItem>();

            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(sqlDataSource))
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
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Doctorfind"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            };


            return items;
        }

        /// <summary>
        /// Lists tblSignificantHistory rows with Status '0', using the dignosis column as Text.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderPasthistorydetailsd()
        {

            List<SelectListItem> items = new List<SelectListItem>();

            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(sqlDataSource))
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
                            items.Add(new SelectListItem
                            {
                                Text = sdr["dignosis"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            };


            return items;
        }
        /// <summary>
        /// Lists tblHospitalization rows whose status is '0', using dignosis as Text.
        /// </summary>
        private List<SelectListItem> bindUsingDataReaderFamilyAllergyhistorydetailsd()
        {

            List<SelectListItem> items = new List<SelectListItem>();

            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(sqlDataSource))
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
                            items.Add(new SelectListItem
                            {
                                Text = sdr["dignosis"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            };


            return items;
        }

        /// <summary>
        /// Lists medicines with Status '0' that have a matching row in medicinefeature_master.
        /// </summary>
        private List<SelectListItem> bindUsingDataReadermedicinename()
        {

            List<SelectListItem> items = new List<SelectListItem>();

            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(sqlDataSource))
            {
                // The inner join on t.Remark = t1.Feature_Id drops medicines without a matching
                // feature row. DISTINCT removes repeats caused by several matching feature rows.
                // FID is selected but not used.
                string query = "select distinct t.id, t.Medicinename as 'Medicinename',t.Remark as 'FID' from medicinemaster t join medicinefeature_master t1 on (t.Remark=t1.Feature_Id)  where t.Status='0'";





                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Medicinename"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            };
            return items;
        }


        /// <summary>
        /// Lists tbldosage rows with status '0', using Dosage as Text.
        /// </summary>
        private List<SelectListItem> bindUsingDOSAGEmedicine()
        {

            List<SelectListItem> items = new List<SelectListItem>();

            string sqlDataSource = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(sqlDataSource))
            {
                // noofdosage and Status1 to Status4 are fetched, but only Dosage and id are copied
                // into each item.
                string query = "select id,Dosage,noofdosage,Status1,Status2,Status3,Status4 from tbldosage where status='0'";




                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Dosage"].ToString(),
                                Value = sdr["id"].ToString()
                            });
                        }
                    }
                    con.Close();
                }
            };


            return items;
        }



    }
}
