/*
 * Saves the clinical notes of an OPD visit and builds two drop-down lists for the prescription
 * screen. Four POST endpoints each take a JSON list of Priscription items that share one visit.
 * Each endpoint deletes the visit's existing rows in its details table, then for each item finds
 * or creates a master row and inserts a detail row that points to it. Every item carries a
 * "name-code" string, which is split at its last hyphen into a display name and a code. All
 * database work for one request goes through a single SqlConnection that is opened when it is
 * found closed and closed after each insert, with no transaction around the steps.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Security.Claims;
using WebApplication1.Models;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using static System.Net.Mime.MediaTypeNames;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionController : Controller
    {
        /// <summary>
        /// Builds drop-down items from active medicines (Status '0'). Text is the medicine name and
        /// Value is its id.
        /// </summary>
        private List<SelectListItem> bindUsingDataReadermedicinename()
        {
            var items = new List<SelectListItem>();

            // The connection string is read from configuration under the key "DatabaseConnection",
            // as in every method here.
            var connection = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection cn = new SqlConnection(connection))
            {
                // The inner join keeps only medicines whose Remark matches a Feature_Id in
                // medicinefeature_master. DISTINCT collapses the repeated rows that appear when
                // several feature rows share that id.
                string query = "select distinct t.id, t.Medicinename as 'Medicinename',t.Remark as 'FID' from medicinemaster t join medicinefeature_master t1 on (t.Remark=t1.Feature_Id)  where t.Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = cn;
                    cn.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            // Items are added in the order the reader returns them, since the
                            // query has no ORDER BY.
                            items.Add(new SelectListItem
                            {
                                Text = sdr["Medicinename"].ToString(),
                                Value = sdr["id"].ToString()

                            });
                        }
                    }
                    cn.Close();
                }
            }
            return items;
        }
        /// <summary>
        /// Builds drop-down items from active dosage rows (status '0'). The Dosage text is shown
        /// and the row id is the value.
        /// </summary>
        private List<SelectListItem> bindUsingDOSAGEmedicine()
        {
            var items = new List<SelectListItem>();

            var connection = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection cn = new SqlConnection(connection))
            {
                // Only the id and Dosage columns are read into the list.
                string query = "select id,Dosage,noofdosage,Status1,Status2,Status3,Status4 from tbldosage where status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = cn;
                    cn.Open();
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
                    cn.Close();
                }
            }
            return items;
        }

        #region chief Complaint Details

        /// <summary>
        /// Replaces the chief complaints of one visit. Rows for the visit's Recptid are deleted
        /// from tblreceptiondetails, then one row is inserted per item. Returns JSON
        /// ChiefcomplaintGet true when every item is stored, or false as soon as one detail insert
        /// throws.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertchiefcomplaint([FromBody] List<Priscription> user)
        {
            bool objcheck = false;
            // Gives today's date as a yyyy-MM-dd string with no time part. It is taken once, so
            // every row from this request gets the same date.
            string date = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            string patientid = "";
            string Recptid = "";
            string doctorid = "";
            // The visit ids come only from the first item. An empty list or a null property leaves
            // the id as "", because the exception is caught.
            try { patientid = user[0].treatmentid.ToString(); }
            catch { }
            if (patientid == "") { patientid = ""; }
            try { Recptid = user[0].Patietnautoid.ToString(); }
            catch { }
            if (Recptid == "") { Recptid = ""; }
            try { doctorid = user[0].doctorid.ToString(); }
            catch { }
            if (doctorid == "") { doctorid = ""; }
            var connection = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection myConnection = new SqlConnection(connection);

            // Delete-then-insert makes the request replace the stored list instead of adding to
            // it. A failed delete is ignored, and the connection stays open for the lookups that
            // follow.
            try
            {
                string delTbl = "delete from tblreceptiondetails where Recptid=@Recptid ";
                SqlCommand del_cmd = new SqlCommand(delTbl, myConnection);
                del_cmd.Parameters.AddWithValue("@Recptid", Recptid);
                if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                del_cmd.ExecuteNonQuery();
            }
            catch { }
            // The items are handled in list order. A failure in a master lookup or insert is
            // swallowed, and the item is still written with whatever id was reached.
            for (int a = 0; a < user.Count; a++)
            {
                string AYId = "";
                string mstid = "0";
                string abdmcode = "";
                string Chiefcomplaintname = "";
                // The full "name-code" text is the key the master table is searched by, so the
                // same name with a different code counts as a new master entry.
                try { Chiefcomplaintname = user[a].Chiefcomplaintname.ToString(); }
                catch { }
                try
                {
                    // The pattern matches only the last hyphen. "Chest-pain-X12" splits into
                    // "Chest-pain" and "X12", and "Cough" with no hyphen gives one part and an
                    // empty code.
                    string[] Chiefcomplaintname2 = System.Text.RegularExpressions.Regex.Split(user[a].Chiefcomplaintname.ToString(), "-(?=[^-]*$)");
                    AYId = Chiefcomplaintname2[0];
                    abdmcode = (Chiefcomplaintname2.Length > 1) ? Chiefcomplaintname2[1] : "";
                }
                catch { }
                // With no code, the name becomes the whole text. For "Cough-" the split gives
                // "Cough" and "", so the stored name is "Cough-".
                if (abdmcode == "")
                {
                    try
                    {
                        AYId = user[a].Chiefcomplaintname.ToString();
                    }
                    catch { }
                }
                string typesource = "";

                if (mstid == "0" || mstid == "1")
                {
                    typesource = "N";
                    try
                    {
                        try
                        {
                            // Looks up an active symptom master row (Status and status2 both '0')
                            // by the full combined text.
                            string insertQuerry = "Select id from tblsymptionmaster where combinerecord=@combinerecord   and Status='0' and status2='0'";
                            if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                            SqlCommand cmd = new SqlCommand(insertQuerry, myConnection);
                            cmd.Parameters.AddWithValue("@combinerecord", Chiefcomplaintname);
                            DataSet ds = new DataSet();
                            SqlDataAdapter adpt = new SqlDataAdapter(cmd);
                            adpt.Fill(ds);
                            // No match, so the master row is created first and then read back to
                            // get its generated id.
                            if (ds == null || ds.Tables[0].Rows.Count == 0)
                            {
                                try
                                {
                                    // The new row is written with status2 '0' and no explicit
                                    // Status. The read-back below still requires Status '0'.
                                    string insertQuerry2 = "insert into tblsymptionmaster(Symptiomname,status2,abdmstcode,combinerecord) values(@Symptiomname,'0',@abdmstcode,@combinerecord)";
                                    cmd = new SqlCommand(insertQuerry2, myConnection);
                                    cmd.Parameters.AddWithValue("@Symptiomname", AYId);
                                    cmd.Parameters.AddWithValue("@abdmstcode", abdmcode);
                                    cmd.Parameters.AddWithValue("@combinerecord", Chiefcomplaintname);
                                    if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                                    cmd.ExecuteNonQuery();
                                    // Closing here makes the next step reopen the connection
                                    // through its state check.
                                    myConnection.Close();
                                }
                                catch { }

                                try
                                {
                                    // If this read-back finds nothing, mstid stays "0" and the
                                    // detail row is written with symptom id "0".
                                    string insertQuerry3 = "Select id from tblsymptionmaster where combinerecord=@combinerecord  and Status='0' and status2='0'";
                                    if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                                    cmd = new SqlCommand(insertQuerry3, myConnection);
                                    cmd.Parameters.AddWithValue("@combinerecord", Chiefcomplaintname);
                                    DataSet ds2 = new DataSet();
                                    SqlDataAdapter adpt2 = new SqlDataAdapter(cmd);
                                    adpt2.Fill(ds2);
                                    if (ds2 != null && ds2.Tables[0].Rows.Count != 0)
                                    {
                                        mstid = ds2.Tables[0].Rows[0]["id"].ToString();
                                    }
                                }
                                catch { }
                            }
                            else
                            {
                                try
                                {
                                    // When several master rows match, the first returned row's id
                                    // is used.
                                    mstid = ds.Tables[0].Rows[0]["id"].ToString();
                                }
                                catch { mstid = "1"; }
                            }
                            

                        }
                        catch { }
                    }
                    catch { }

                }
                else
                {
                    typesource = "O";
                    try
                    {
                        string insertQuerry3 = "Select id from tblsymptionmaster where combinerecord=@combinerecord   and Status='0' and status2='0'";
                        if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                        SqlCommand cmd = new SqlCommand(insertQuerry3, myConnection);
                        cmd.Parameters.AddWithValue("@combinerecord", Chiefcomplaintname);
                        DataSet ds2 = new DataSet();
                        SqlDataAdapter adpt2 = new SqlDataAdapter(cmd);
                        adpt2.Fill(ds2);
                        if (ds2 != null && ds2.Tables[0].Rows.Count != 0)
                        {
                            try { mstid = ds2.Tables[0].Rows[0]["id"].ToString(); }
                            catch { mstid = "1"; }
                        }
                    }
                    catch { }
                }
                // A failure here returns false at once. The earlier delete and the rows already
                // inserted for earlier items stay in the database.
                try
                {
                    // Links the visit (Recptid), treatment, doctor and symptom master id, tagged
                    // with type 'OPD'.
                    string insertQuerry = "insert into tblreceptiondetails (Recptid,treatmentid,doctorid,Symptomsid,date,FinancialYear,type,Status1) values(@Recptid,@treatmentid,@doctorid,@Symptomsid,@date,@FinancialYear,'OPD',@Status1)";
                    SqlCommand cmd = new SqlCommand(insertQuerry, myConnection);
                    cmd.Parameters.AddWithValue("@Recptid", Recptid);
                    cmd.Parameters.AddWithValue("@treatmentid", patientid);
                    cmd.Parameters.AddWithValue("@doctorid", doctorid);
                    cmd.Parameters.AddWithValue("@Symptomsid", mstid);
                    cmd.Parameters.AddWithValue("@date", date);
                    // FinancialYear and Status1 come from the shared Global values, so they
                    // reflect whatever session and user those hold at call time.
                    cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                    cmd.Parameters.AddWithValue("@Status1", Convert.ToString(Global.usermasterid) ?? "");
                    if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                    cmd.ExecuteNonQuery();
                    myConnection.Close();
                }
                catch { return Json(new { ChiefcomplaintGet = false }); }
            }
            // Reached only when every item's detail insert succeeded, or when the list was empty,
            // in which case only the delete ran.
            objcheck = true;
            return Json(new { ChiefcomplaintGet = objcheck });
        }



        #endregion

        #region Diagnosis Details

        /// <summary>
        /// Replaces the provisional diagnoses of one visit in
        /// tblreceptionprovisiondiagnosisdetails. Each item is resolved to a
        /// tbldiagnosisprovisional id, and the master row is created if missing. Returns JSON
        /// DiagnosisGet true when every item is stored.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertdiagnosisdetailsd([FromBody] List<Priscription> user)
        {
            bool objcheck = false;
            string date = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            string patientid = "";
            string Recptid = "";
            string doctorid = "";
            try { patientid = user[0].treatmentid.ToString(); }
            catch { }
            if (patientid == "") { patientid = ""; }
            try { Recptid = user[0].Patietnautoid.ToString(); }
            catch { }
            if (Recptid == "") { Recptid = ""; }
            try { doctorid = user[0].doctorid.ToString(); }
            catch { }
            if (doctorid == "") { doctorid = ""; }
            var connection = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection myConnection = new SqlConnection(connection);

            try
            {
                // Clears the visit's existing diagnosis rows so the posted list becomes the whole
                // set.
                string delTbl = "delete from tblreceptionprovisiondiagnosisdetails where Recptid=@Recptid ";
                SqlCommand del_cmd = new SqlCommand(delTbl, myConnection);
                del_cmd.Parameters.AddWithValue("@Recptid", Recptid);
                if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                del_cmd.ExecuteNonQuery();
            }
            catch { }
            for (int a = 0; a < user.Count; a++)
            {
                string AYId = "";
                string Dosage = "";
                string abdmcode = "";
                string diseaseid = "";

                // Despite the variable name, this holds the full "name-code" text and serves as
                // the master lookup key.
                try { Dosage = user[a].Chiefcomplaintname.ToString(); }
                catch { }
                try
                {
                    // Same last-hyphen split as for complaints: "Type 2 diabetes-E11" gives the
                    // name "Type 2 diabetes" and the code "E11".
                    string[] Chiefcomplaintname2 = System.Text.RegularExpressions.Regex.Split(user[a].Chiefcomplaintname.ToString(), "-(?=[^-]*$)");
                    AYId = Chiefcomplaintname2[0];
                    abdmcode = (Chiefcomplaintname2.Length > 1) ? Chiefcomplaintname2[1] : "";
                }
                catch { }
                if (abdmcode == "")
                {
                    try
                    {
                        AYId = user[a].Chiefcomplaintname.ToString();
                    }
                    catch { }
                }
                diseaseid = "";

                try
                {
                    try
                    {
                            // The diagnosis master is matched on the full combined text and on
                            // Status '0' only.
                            string insertQuerry = "Select id from tbldiagnosisprovisional where combinerecord=@combinerecord and Status='0'";
                            if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                            SqlCommand cmd = new SqlCommand(insertQuerry, myConnection);
                            cmd.Parameters.AddWithValue("@combinerecord", Dosage);
                            DataSet ds = new DataSet();
                            SqlDataAdapter adpt = new SqlDataAdapter(cmd);
                            adpt.Fill(ds);
                            if (ds == null || ds.Tables[0].Rows.Count == 0)
                            {
                                try
                                {
                                    // The new master row is written with status '0', so the
                                    // read-back below can find it.
                                    string insertQuerry2 = "insert into tbldiagnosisprovisional(dignosis,status,abdmstcode,combinerecord) values(@dignosis,'0',@abdmstcode,@combinerecord)";
                                    cmd = new SqlCommand(insertQuerry2, myConnection);
                                    cmd.Parameters.AddWithValue("@dignosis", AYId);
                                    cmd.Parameters.AddWithValue("@abdmstcode", abdmcode);
                                    cmd.Parameters.AddWithValue("@combinerecord", Dosage);
                                    if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                                    cmd.ExecuteNonQuery();
                                    myConnection.Close();
                                }
                                catch { }

                                try
                                {
                                    // Reads the new row's id back by the same combined key.
                                    string insertQuerry3 = "Select id from tbldiagnosisprovisional where combinerecord=@combinerecord  and Status='0'";
                                    if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                                    cmd = new SqlCommand(insertQuerry3, myConnection);
                                    cmd.Parameters.AddWithValue("@combinerecord", Dosage);
                                    DataSet ds2 = new DataSet();
                                    SqlDataAdapter adpt2 = new SqlDataAdapter(cmd);
                                    adpt2.Fill(ds2);
                                    if (ds2 != null && ds2.Tables[0].Rows.Count != 0)
                                    {
                                        diseaseid = ds2.Tables[0].Rows[0]["id"].ToString();
                                    }
                                }
                                catch { }
                            }
                            else
                            {
                                try
                                {
                                    // When the combined text already exists, its first matching id
                                    // is reused and no row is inserted.
                                    diseaseid = ds.Tables[0].Rows[0]["id"].ToString();
                                }
                                catch { diseaseid = "1"; }
                            }

                    }
                    catch { }

                }
                catch { }
                try
                {
                    // The detail row stores the visit, the diagnosis master id, the date and the
                    // doctor, with type 'OPD'.
                    string insertQuerry = "insert into tblreceptionprovisiondiagnosisdetails (Recptid,provisionaldiagnosisid,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@provisionaldiagnosisid,@Date,@doctorid,@FinancialYear,'OPD',@Status1)";
                    SqlCommand cmd = new SqlCommand(insertQuerry, myConnection);
                    cmd.Parameters.AddWithValue("@Recptid", Recptid);
                    cmd.Parameters.AddWithValue("@provisionaldiagnosisid", diseaseid);
                    cmd.Parameters.AddWithValue("@Date", date);
                    cmd.Parameters.AddWithValue("@doctorid", doctorid);
                    cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                    cmd.Parameters.AddWithValue("@Status1", Convert.ToString(Global.usermasterid) ?? "");
                    // An unresolved diagnosis id stops the request with false before this item is
                    // written. Items saved earlier in the loop remain.
                    if (diseaseid == "") { return Json(new { DiagnosisGet = false }); }
                    if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                    cmd.ExecuteNonQuery();
                    myConnection.Close();
                }
                catch { return Json(new { DiagnosisGet = false }); }
            }
            // All items were resolved and inserted.
            objcheck = true;
            return Json(new { DiagnosisGet = objcheck });
        }


        #endregion

        #region Examfidng Details

        /// <summary>
        /// Replaces the examination findings of one visit in tblopddoctorfindingdetails, resolving
        /// each item to a tbldoctorfind master id. It answers with the same JSON key, DiagnosisGet,
        /// as the diagnosis endpoint.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> InsertExamfindigdetailsd([FromBody] List<Priscription> user)
        {
            bool objcheck = false;
            string date = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            string patientid = "";
            string Recptid = "";
            string doctorid = "";
            try { patientid = user[0].treatmentid.ToString(); }
            catch { }
            if (patientid == "") { patientid = ""; }
            try { Recptid = user[0].Patietnautoid.ToString(); }
            catch { }
            if (Recptid == "") { Recptid = ""; }
            try { doctorid = user[0].doctorid.ToString(); }
            catch { }
            if (doctorid == "") { doctorid = ""; }
            var connection = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection myConnection = new SqlConnection(connection);

            try
            {
                // This table keys the visit by a Patientid column, but the value deleted and
                // inserted is the same Recptid taken from Patietnautoid.
                string delTbl = "delete from tblopddoctorfindingdetails where Patientid=@Patientid ";
                SqlCommand del_cmd = new SqlCommand(delTbl, myConnection);
                del_cmd.Parameters.AddWithValue("@Patientid", Recptid);
                if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                del_cmd.ExecuteNonQuery();
            }
            catch { }
            for (int a = 0; a < user.Count; a++)
            {
                string Dosage = "";
                string abdmcode = "";
                string fid = "";
                string comtxtvitalresutlnames = "";

                // The full combined text is the tbldoctorfind lookup key, and the split name is
                // stored as the finding text.
                try { comtxtvitalresutlnames = user[a].Chiefcomplaintname.ToString(); }
                catch { }
                try
                {
                    string[] Chiefcomplaintname2 = System.Text.RegularExpressions.Regex.Split(user[a].Chiefcomplaintname.ToString(), "-(?=[^-]*$)");
                    Dosage = Chiefcomplaintname2[0];
                    abdmcode = (Chiefcomplaintname2.Length > 1) ? Chiefcomplaintname2[1] : "";
                }
                catch { }
                if (abdmcode == "")
                {
                    try
                    {
                        Dosage = user[a].Chiefcomplaintname.ToString();
                    }
                    catch { }
                }
                fid = "";

                try
                {
                    try
                    {
                        // Matches an active finding master row (Status '0') by the combined text.
                        string insertQuerry = "Select id from tbldoctorfind where combinerecord=@combinerecord and Status='0'";
                        if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                        SqlCommand cmd = new SqlCommand(insertQuerry, myConnection);
                        cmd.Parameters.AddWithValue("@combinerecord", comtxtvitalresutlnames);
                        DataSet ds = new DataSet();
                        SqlDataAdapter adpt = new SqlDataAdapter(cmd);
                        adpt.Fill(ds);
                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {
                            try
                            {
                                // Creates the finding master row with status '0', its split name
                                // and its code.
                                string insertQuerry2 = "insert into tbldoctorfind(Doctorfind,status,abdmstcode,combinerecord) values(@Doctorfind,'0',@abdmstcode,@combinerecord)";
                                cmd = new SqlCommand(insertQuerry2, myConnection);
                                cmd.Parameters.AddWithValue("@Doctorfind", Dosage);
                                cmd.Parameters.AddWithValue("@abdmstcode", abdmcode);
                                cmd.Parameters.AddWithValue("@combinerecord", comtxtvitalresutlnames);
                                if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                                cmd.ExecuteNonQuery();
                                myConnection.Close();
                            }
                            catch { }

                            try
                            {
                                string insertQuerry3 = "Select id from tbldoctorfind where combinerecord=@combinerecord  and Status='0'";
                                if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                                cmd = new SqlCommand(insertQuerry3, myConnection);
                                cmd.Parameters.AddWithValue("@combinerecord", comtxtvitalresutlnames);
                                DataSet ds2 = new DataSet();
                                SqlDataAdapter adpt2 = new SqlDataAdapter(cmd);
                                adpt2.Fill(ds2);
                                if (ds2 != null && ds2.Tables[0].Rows.Count != 0)
                                {
                                    fid = ds2.Tables[0].Rows[0]["id"].ToString();
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            try
                            {
                                // An existing match reuses the first returned id.
                                fid = ds.Tables[0].Rows[0]["id"].ToString();
                            }
                            catch { fid = "1"; }
                        }

                    }
                    catch { }

                }
                catch { }
                try
                {
                    // There is no guard on an empty fid here, so an unresolved finding is still
                    // inserted with "" as its id. Font is always written as an empty string, and
                    // no doctor or user column is set.
                    string insertQuerry = "insert into tblopddoctorfindingdetails (Patientid,doctorfindid,Font,date,FinancialYear) values(@Patientid,@doctorfindid,'',@date,@FinancialYear)";
                    SqlCommand cmd = new SqlCommand(insertQuerry, myConnection);
                    cmd.Parameters.AddWithValue("@Patientid", Recptid);
                    cmd.Parameters.AddWithValue("@doctorfindid", fid);
                    cmd.Parameters.AddWithValue("@date", date);
                    cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                    if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                    cmd.ExecuteNonQuery();
                    myConnection.Close();
                }
                catch { return Json(new { DiagnosisGet = false }); }
            }
            // Success uses the DiagnosisGet key, so callers of this endpoint read that name.
            objcheck = true;
            return Json(new { DiagnosisGet = objcheck });
        }


        #endregion

        #region Examfindig Details Vital

        /// <summary>
        /// Replaces the vital or checkup results of one visit in tblreceptioncheckupdetails. Each
        /// item gives a checkup name, resolved to a tblcheckup id, and a result value. Items with
        /// an empty result are skipped.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> InsertExamfindigdetailsdvital([FromBody] List<Priscription> user)
        {
            bool objcheck = false;
            string date = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            string patientid = "";
            string Recptid = "";
            string doctorid = "";
            try { patientid = user[0].treatmentid.ToString(); }
            catch { }
            if (patientid == "") { patientid = ""; }
            try { Recptid = user[0].Patietnautoid.ToString(); }
            catch { }
            if (Recptid == "") { Recptid = ""; }
            try { doctorid = user[0].doctorid.ToString(); }
            catch { }
            if (doctorid == "") { doctorid = ""; }
            var connection = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection myConnection = new SqlConnection(connection);

            try
            {
                // Clears the visit's existing checkup rows before the posted ones are written.
                string delTbl = "delete from tblreceptioncheckupdetails where Recptid=@Recptid ";
                SqlCommand del_cmd = new SqlCommand(delTbl, myConnection);
                del_cmd.Parameters.AddWithValue("@Recptid", Recptid);
                if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                del_cmd.ExecuteNonQuery();
            }
            catch { }
            for (int a = 0; a < user.Count; a++)
            {
                string AYId = "";
                string Dosage = "";
                string abdmcode = "";
                string checkupid = "";
                string comtxtvitalresutlnames = "";
                // Here the full "name-code" text is kept in AYId and is stored only as the
                // master's combinerecord.
                try { AYId = user[a].Chiefcomplaintname.ToString(); }
                catch { }
                try
                {
                    string[] Chiefcomplaintname2 = System.Text.RegularExpressions.Regex.Split(user[a].Chiefcomplaintname.ToString(), "-(?=[^-]*$)");
                    Dosage = Chiefcomplaintname2[0];
                    abdmcode = (Chiefcomplaintname2.Length > 1) ? Chiefcomplaintname2[1] : "";
                }
                catch { }
                if (abdmcode == "")
                {
                    try
                    {
                        Dosage = user[a].Chiefcomplaintname.ToString();
                    }
                    catch { }
                }
                // The measured result comes from its own property. A null value leaves it "" and
                // the item is skipped below.
                try { comtxtvitalresutlnames = user[a].comtxtvitalresutlnames.ToString(); }
                catch { }
                checkupid = "";
                // Only items with a result produce a row, so a vital left blank on the form is
                // simply not stored.
                if (comtxtvitalresutlnames != "")
                {
                    try
                    {
                        // Unlike the other endpoints, the checkup master is matched by its Name
                        // (the split name), not by the combined text. "Pulse-A1" and "Pulse-B2"
                        // therefore resolve to the same row.
                        string insertQuerry = "Select id from tblcheckup where Name=@Name and Status='0'";
                        if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                        SqlCommand cmd = new SqlCommand(insertQuerry, myConnection);
                        cmd.Parameters.AddWithValue("@Name", Dosage);
                        DataSet ds = new DataSet();
                        SqlDataAdapter adpt = new SqlDataAdapter(cmd);
                        adpt.Fill(ds);
                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {
                            try
                            {
                                // A new checkup master keeps the split name, the code and the full
                                // combined text.
                                string insertQuerry2 = "insert into tblcheckup(Name,status,abdmstcode,combinerecord) values(@Name,'0',@abdmstcode,@combinerecord)";
                                cmd = new SqlCommand(insertQuerry2, myConnection);
                                cmd.Parameters.AddWithValue("@Name", Dosage);
                                cmd.Parameters.AddWithValue("@abdmstcode", abdmcode);
                                cmd.Parameters.AddWithValue("@combinerecord", AYId);
                                if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                                cmd.ExecuteNonQuery();
                                myConnection.Close();
                            }
                            catch { }

                            try
                            {
                                // The read-back uses the same Name key. If it finds nothing,
                                // checkupid stays "" and that is what gets inserted.
                                string insertQuerry3 = "Select id from tblcheckup where Name=@Name  and Status='0'";
                                if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                                cmd = new SqlCommand(insertQuerry3, myConnection);
                                cmd.Parameters.AddWithValue("@Name", Dosage);
                                DataSet ds2 = new DataSet();
                                SqlDataAdapter adpt2 = new SqlDataAdapter(cmd);
                                adpt2.Fill(ds2);
                                if (ds2 != null && ds2.Tables[0].Rows.Count != 0)
                                {
                                    checkupid = ds2.Tables[0].Rows[0]["id"].ToString();
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            try
                            {
                                checkupid = ds.Tables[0].Rows[0]["id"].ToString();
                            }
                            catch { checkupid = "1"; }
                        }

                    }
                    catch { }

                    try
                    {
                        try
                        {
                            // Stores the result text against the visit, checkup id, date and
                            // doctor, tagged 'OPD'. A failure returns false, and earlier items
                            // stay saved.
                            string insertQuerry = "insert into tblreceptioncheckupdetails (Recptid,Checkupid,Result,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@Checkupid,@Result,@Date,@doctorid,@FinancialYear,'OPD',@Status1)";
                            SqlCommand cmd = new SqlCommand(insertQuerry, myConnection);
                            cmd.Parameters.AddWithValue("@Recptid", Recptid);
                            cmd.Parameters.AddWithValue("@Checkupid", checkupid);
                            cmd.Parameters.AddWithValue("@Result", comtxtvitalresutlnames);
                            cmd.Parameters.AddWithValue("@Date", date);
                            cmd.Parameters.AddWithValue("@doctorid", doctorid);
                            cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                            cmd.Parameters.AddWithValue("@Status1", Convert.ToString(Global.usermasterid) ?? "");
                            if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                            cmd.ExecuteNonQuery();
                            myConnection.Close();
                        }
                        catch { return Json(new { DiagnosisGet = false }); }
                    }
                    catch { }
                }
            }
            // Returned after all items are processed, including when every item was skipped for an
            // empty result.
            objcheck = true;
            return Json(new { DiagnosisGet = objcheck });
        }


        #endregion




    }
}
