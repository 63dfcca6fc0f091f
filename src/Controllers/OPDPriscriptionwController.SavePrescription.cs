/*
 * Saves the sections of an OPD prescription, each posted as a JSON list of Priscription items:
 * significant history, hospitalization entries, medicines, and the closing remark with the next
 * appointment. Each action opens its own SqlConnection from the DatabaseConnection string. The
 * list-saving actions first delete the patient's existing detail rows and then insert one row per
 * posted item, so a post replaces the earlier list instead of adding to it. Names that arrive with
 * id "0" are turned into master-table ids, and the name is inserted when no row matches.
 * Global.Activesession and Global.usermasterid are stored on the rows. Every statement has its own
 * try/catch and no transaction wraps them; the list-saving actions reply with whether any detail
 * insert failed, and the remark action always replies true.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using System.Drawing.Drawing2D;
using System;
using System.IO.Pipes;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Html;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using WebApplication1.Models;
using System.Text.Encodings.Web;
using System.Net.Mail;
using System.Reflection.PortableExecutable;
using Microsoft.AspNetCore.Mvc.ModelBinding;

using System.Threading.Tasks;
using System.Text.Json;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionwController : Controller
    {

        /// <summary>
        /// Replaces the significant-history rows of one patient. Patient auto id and doctor id come
        /// only from the first list item. Each item then adds one
        /// tblSignificantHistoryprocessdetailsd row. Its diagnosis id is the item's
        /// Chiefcomplaintnameid, or, when that is "0", an id found or created from
        /// Chiefcomplaintname. The reply is { data = true } unless a detail insert threw.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertpasthistory([FromBody] List<Priscription> user)
        {
            // Only assigned at the end from insertfailed; the initial false is never returned.
            bool responseString = false;

            // Today's date as yyyy-MM-dd. ToShortDateString followed by Parse drops the time of
            // day, and the value is computed once, so every row written by one call gets the same
            // date string.
            string pdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string addnazalspray = "";
            string TAMAKE = "";
            string Doctor = "";

            try
            {
                // user[0] is read inside a try. An empty list, or a null property, leaves the
                // value as an empty string and does not throw. With an empty list the delete below
                // runs with an empty Recptid, the loop does nothing, and the reply is true.
                addnazalspray = user[0].treatmentid.ToString();
            }
            catch
            {

            }
            if (addnazalspray == "")
            {
                addnazalspray = "";
            }
            try
            {
                // Patietnautoid is used as the Recptid key for both the delete and every insert,
                // so it ties all rows of this post to one patient visit.
                TAMAKE = user[0].Patietnautoid.ToString();
            }
            catch
            {

            }
            if (TAMAKE == "")
            {
                TAMAKE = "";
            }
            try
            {
                // The doctor id is taken once from the first item and is stamped on every detail
                // row, even if later items carry a different doctorid.
                Doctor = user[0].doctorid.ToString();
            }
            catch
            {

            }
            if (Doctor == "")
            {
                Doctor = "";
            }

            // The using declaration disposes cnn when the method returns. Until then, each insert
            // closes the connection and the State checks reopen it before the next statement.
            string connetionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection cnn = new SqlConnection(connetionString);
            SqlCommand cmd;
            // Only a failed detail insert sets this flag. Failures of the delete or of the lookups
            // leave it unchanged, so they never turn the reply false.
            bool insertfailed = false;

            try
            {
                // Deleting the patient's existing rows first makes the post a full replacement.
                // Saving the same three-item list twice leaves three rows, not six. If this delete
                // fails silently, the new rows are added next to the old ones.
                string queryString = "delete from tblSignificantHistoryprocessdetailsd where Recptid=@Recptid ";
                cmd = new SqlCommand(queryString, cnn);
                cmd.Parameters.AddWithValue("@Recptid", TAMAKE);
                // State 0 is ConnectionState.Closed. This guard appears before every command
                // because the inserts close the connection, and the next statement must reopen it.
                if (cnn.State == 0)
                {
                    cnn.Open();
                }
                cmd.ExecuteNonQuery();
            }
            catch
            {

            }
    
            // Each item is handled on its own. A failure on one item marks the reply false, but
            // the loop continues, and rows already inserted stay in the table because no
            // transaction wraps them.
            for (int row = 0; row < user.Count; row++)
            {
                string queryString2 = "";

                string Complaintname1 = "";
                try
                {
                    // Free-text diagnosis name. It is used only when the id below is "0"; a null
                    // name leaves an empty string, which is then looked up and inserted like any
                    // other name.
                    Complaintname1 = user[row].Chiefcomplaintname.ToString();
                }
                catch
                {

                }
                if (Complaintname1 == "")
                {
                    Complaintname1 = "";
                }
                string Complaintnameid = "";
                try
                {
                    // A null id leaves an empty string. An empty string is not "0", so it skips
                    // the lookup and is stored as an empty provisionaldiagnosisid.
                    Complaintnameid = user[row].Chiefcomplaintnameid.ToString();
                }
                catch
                {

                }
                // Starts as the posted id; only the "0" branch below replaces it with an id from
                // tblSignificantHistory.
                string id1 = Complaintnameid.ToString();
                // "0" marks a diagnosis typed as free text. Example: id "0" with a name not yet in
                // tblSignificantHistory goes through insert-then-reselect, and id1 becomes the new
                // row's id. Id "0" with a name already present takes the existing id and inserts
                // nothing. Any other id, such as "12", is stored unchanged.
                if (Complaintnameid == "0")
                {
                    try
                    {


                        // Only rows whose Status is '0' count as a match for the name.
                        queryString2 = "Select id from tblSignificantHistory where dignosis=@dignosis and Status='0'";
                        if (cnn.State == 0)
                        {
                            cnn.Open();
                        }
                        cmd = new SqlCommand(queryString2, cnn);
                        cmd.Parameters.AddWithValue("@dignosis", Complaintname1);

                        DataSet ds3 = new DataSet();
                        SqlDataAdapter acda3 = new SqlDataAdapter(cmd);
                        acda3.Fill(ds3);
                        // No matching row means the name is new and must be added before an id can
                        // be read.
                        if (ds3 == null || ds3.Tables[0].Rows.Count == 0)
                        {

                            try
                            {
                                // Status is written as '0' so that the reselect below, which
                                // filters on Status '0', finds this row.
                                queryString2 = "insert into tblSignificantHistory(dignosis,Status) values(@dignosis,'0')";
                                cmd = new SqlCommand(queryString2, cnn);
                                cmd.Parameters.AddWithValue("@dignosis", Complaintname1);
                                if (cnn.State == 0)
                                {
                                    cnn.Open();
                                }
                                cmd.ExecuteNonQuery();

                                // The connection is closed here, so the State check in the next
                                // try reopens it before the reselect.
                                cnn.Close();
                            }
                            catch
                            {

                            }

                            try
                            {
                                // The new id is found by searching again by name; the insert does
                                // not return it. If this search finds nothing or throws, id1 keeps
                                // "0" and the detail row is stored with diagnosis id "0".
                                queryString2 = "Select id from tblSignificantHistory where dignosis=@dignosis and Status='0'";
                                if (cnn.State == 0)
                                {
                                    cnn.Open();
                                }
                                cmd = new SqlCommand(queryString2, cnn);
                                cmd.Parameters.AddWithValue("@dignosis", Complaintname1);

                                DataSet ds = new DataSet();
                                SqlDataAdapter acda = new SqlDataAdapter(cmd);
                                acda.Fill(ds);
                                if (ds != null && ds.Tables[0].Rows.Count != 0)
                                {

                                    // When several Status '0' rows share the name, the first row
                                    // returned is used.
                                    id1 = ds.Tables[0].Rows[0]["id"].ToString();
                                }


                            }
                            catch
                            {

                            }

                        }
                        else
                        {
                            try
                            {



                                // A match already exists, so its id is reused and no duplicate
                                // master row is created.
                                id1 = ds3.Tables[0].Rows[0]["id"].ToString();

                            }
                            catch
                            {
                                // Fallback id used when the id of the matched row cannot be read.
                                id1 = "1";
                            }


                        }
                    }
                    catch
                    {

                    }
                }

                try
                {
                    // The type column is fixed to 'OPD', and Date is the pdate computed once at
                    // the start.
                    queryString2 = "insert into tblSignificantHistoryprocessdetailsd (Recptid,provisionaldiagnosisid,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@provisionaldiagnosisid,@Date,@doctorid,@FinancialYear,'OPD',@Status1)";
                    cmd = new SqlCommand(queryString2, cnn);
                    cmd.Parameters.AddWithValue("@Recptid", TAMAKE);
                    cmd.Parameters.AddWithValue("@provisionaldiagnosisid", id1);
                    cmd.Parameters.AddWithValue("@Date", pdate);
                    cmd.Parameters.AddWithValue("@doctorid", Doctor);
                    // Appending an empty string turns the Global values into strings; a null value
                    // becomes an empty string instead of throwing.
                    cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                    cmd.Parameters.AddWithValue("@Status1", Global.usermasterid + "");
                    if (cnn.State == 0)
                    {
                        cnn.Open();
                    }
                    cmd.ExecuteNonQuery();

                    // The connection is closed after each row's insert, so the next item's
                    // statements reopen it through the State checks.
                    cnn.Close();
                }
                catch
                {
                    // Only this insert decides the reply. A failed lookup above only leaves id1 at
                    // its earlier value.
                    insertfailed = true;
                }
            }
            // true when every detail insert succeeded, which includes an empty list.
            responseString = !insertfailed;
            return Json(new { data = responseString });
        }


        /// <summary>
        /// Replaces the tblHospitalizationprocessdetailsd rows of one patient in the same way as
        /// Insertpasthistory. The first item supplies patient auto id and doctor id. Each item adds
        /// one row, and a Chiefcomplaintnameid of "0" makes the method find or insert the name in
        /// tblHospitalization to get its id. The reply is { data = true } unless a detail insert
        /// failed.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertallergieshistory([FromBody] List<Priscription> user)
        {
            bool responseString = false;

            // yyyy-MM-dd date with the time removed; all rows from this call share it.
            string pdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string addnazalspray = "";
            string TAMAKE = "";
            string Doctor = "";

            try
            {
                // An empty list or a null property leaves these strings empty instead of throwing.
                addnazalspray = user[0].treatmentid.ToString();
            }
            catch
            {

            }
            if (addnazalspray == "")
            {
                addnazalspray = "";
            }
            try
            {
                TAMAKE = user[0].Patietnautoid.ToString();
            }
            catch
            {

            }
            if (TAMAKE == "")
            {
                TAMAKE = "";
            }
            try
            {
                Doctor = user[0].doctorid.ToString();
            }
            catch
            {

            }
            if (Doctor == "")
            {
                Doctor = "";
            }

            // Disposed at method end by the using declaration; the inserts close it and the State
            // guards reopen it.
            string connetionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection cnn = new SqlConnection(connetionString);
            SqlCommand cmd;
            bool insertfailed = false;

            try
            {
                // Deleting the patient's existing rows makes this post a full replacement. A
                // silent failure here leaves old rows in place next to the new ones.
                string queryString = "delete from tblHospitalizationprocessdetailsd where Recptid=@Recptid ";
                cmd = new SqlCommand(queryString, cnn);
                cmd.Parameters.AddWithValue("@Recptid", TAMAKE);
                if (cnn.State == 0)
                {
                    cnn.Open();
                }
                cmd.ExecuteNonQuery();
            }
            catch
            {

            }

            // Each item is handled on its own, with no transaction; a failed item makes the reply
            // false but does not undo rows already inserted.
            for (int row = 0; row < user.Count; row++)
            {
                string Complaintname = "";
                try
                {
                    Complaintname = user[row].Chiefcomplaintname.ToString();
                }
                catch
                {

                }
                if (Complaintname == "")
                {
                    Complaintname = "";
                }
                string Complaintnameid = "";
                try
                {
                    Complaintnameid = user[row].Chiefcomplaintnameid.ToString();
                }
                catch
                {

                }
                // Starts as the posted id; only the "0" branch below replaces it.
                string id = Complaintnameid.ToString();
                // "0" means the name is free text. Example: "0" with an unknown name inserts it
                // into tblHospitalization and uses the new id. "0" with a known name reuses its
                // id. Any other value is stored as given.
                if (Complaintnameid == "0")
                {
                    try
                    {
                        string queryString1 = "Select id from tblHospitalization where dignosis=@dignosis and Status='0'";
                        if (cnn.State == 0)
                        {
                            cnn.Open();
                        }
                        cmd = new SqlCommand(queryString1, cnn);
                        cmd.Parameters.AddWithValue("@dignosis", Complaintname);

                        DataSet ds3 = new DataSet();
                        SqlDataAdapter acda3 = new SqlDataAdapter(cmd);
                        acda3.Fill(ds3);
                        // No Status '0' row with this name, so the name is added before its id can
                        // be read.
                        if (ds3 == null || ds3.Tables[0].Rows.Count == 0)
                        {
                        
                            try
                            {

                                // Status '0' lets the reselect below, which filters on Status '0',
                                // find the new row.
                                queryString1 = "insert into tblHospitalization(dignosis,Status) values(@dignosis,'0')";
                                cmd = new SqlCommand(queryString1, cnn);
                                cmd.Parameters.AddWithValue("@dignosis", Complaintname);
                                if (cnn.State == 0)
                                {
                                    cnn.Open();
                                }
                                cmd.ExecuteNonQuery();

                                cnn.Close();
                            }
                            catch
                            {

                            }

                            try
                            {


                                // The id is found again by name. If nothing is found, id keeps "0"
                                // and that value is stored.
                                queryString1 = "Select id from tblHospitalization where dignosis=@dignosis and Status='0'";
                                if (cnn.State == 0)
                                {
                                    cnn.Open();
                                }
                                cmd = new SqlCommand(queryString1, cnn);
                                cmd.Parameters.AddWithValue("@dignosis", Complaintname);

                                DataSet ds = new DataSet();
                                SqlDataAdapter acda = new SqlDataAdapter(cmd);
                                acda.Fill(ds);
                                if (ds != null && ds.Tables[0].Rows.Count != 0)
                                {

                                    // When names repeat, the first row returned is used.
                                    id = ds.Tables[0].Rows[0]["id"].ToString();
                                }


                            }
                            catch
                            {

                            }

                        }
                        else
                        {
                            try
                            {



                                // The existing master row is reused, so an already known name is
                                // not inserted twice.
                                id = ds3.Tables[0].Rows[0]["id"].ToString();

                            }
                            catch
                            {
                                // Fallback id used when the matched row's id cannot be read.
                                id = "1";
                            }


                        }
                    }
                    catch
                    {

                    }
                }

                try
                {
                    // Same column layout as the significant-history insert, with type fixed to
                    // 'OPD' and the shared date, doctor, financial year and user values.
                    string queryString2 = "insert into tblHospitalizationprocessdetailsd (Recptid,provisionaldiagnosisid,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@provisionaldiagnosisid,@Date,@doctorid,@FinancialYear,'OPD',@Status1)";
                    cmd = new SqlCommand(queryString2, cnn);
                    cmd.Parameters.AddWithValue("@Recptid", TAMAKE);
                    cmd.Parameters.AddWithValue("@provisionaldiagnosisid", id);
                    cmd.Parameters.AddWithValue("@Date", pdate);
                    cmd.Parameters.AddWithValue("@doctorid", Doctor);
                    cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                    cmd.Parameters.AddWithValue("@Status1", Global.usermasterid + "");
                    if (cnn.State == 0)
                    {
                        cnn.Open();
                    }
                    cmd.ExecuteNonQuery();

                    cnn.Close();
                }
                catch
                {
                    // Only this insert affects the reply; lookup failures are absorbed above.
                    insertfailed = true;
                }
            }
            // true when all detail inserts succeeded, including for an empty list.
            responseString = !insertfailed;
            return Json(new { data = responseString });
        }



        /// <summary>
        /// Replaces the medicine lines of one patient. It clears tblreceptionmedicineopddetails and
        /// tblsendmedicinerequestforopd for the patient. For each item it then resolves a medicine
        /// id and a wayofuse id and writes one row into each table. Timing columns, units and
        /// frequency are written as fixed constants. The reply is false if any of these per-item
        /// inserts threw.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertmedicinedetailsworking([FromBody] List<Priscription> user)
        {
            bool responseString = false;

            // Date as yyyy-MM-dd with the time removed; it is shared by every row this call
            // writes.
            string pdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            // Current time in 12-hour form with AM/PM after ToShortTimeString has dropped the
            // seconds. In an English culture, 14:05 becomes "02:05 PM". It is used only in the
            // request table's time column.
            string ptime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();



            string TAMAKE = "";
            string TAMAKE1 = "";
            string Doctor = "";
            // units stays "1" for every item; it feeds Status3 of the detail row and Status2 and
            // Status7 of the request row.
            string units = "1";

            try
            {
                TAMAKE = user[0].treatmentid.ToString();
            }
            catch
            {

            }
            if (TAMAKE == "")
            {
                TAMAKE = "";
            }
            try
            {
                // Patietnautoid keys both deletes and every insert: Recptid in the detail table
                // and Patientid in the request table.
                TAMAKE1 = user[0].Patietnautoid.ToString();
            }
            catch
            {

            }
            if (TAMAKE1 == "")
            {
                TAMAKE1 = "";
            }
            try
            {
                // Taken from the first item only and used as doctorid and Doctorname on every row.
                Doctor = user[0].doctorid.ToString();
            }
            catch
            {

            }
            if (Doctor == "")
            {
                Doctor = "";
            }

            string connetionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection cnn = new SqlConnection(connetionString);
            SqlCommand cmd;
            bool insertfailed = false;

            try
            {
                // The first of two deletes that make this post replace the patient's earlier
                // medicine list in both tables.
                string queryString = "delete from tblreceptionmedicineopddetails where Recptid=@Recptid ";
                cmd = new SqlCommand(queryString, cnn);
                cmd.Parameters.AddWithValue("@Recptid", TAMAKE1);
                if (cnn.State == 0)
                {
                    cnn.Open();
                }
                cmd.ExecuteNonQuery();
            }
            catch
            {

            }

            try
            {
                string queryString = "";

                // The request table is cleared by Patientid with the same value used as Recptid
                // above, so both tables are rebuilt together.
                queryString = "delete from tblsendmedicinerequestforopd where Patientid=@Patientid ";
                cmd = new SqlCommand(queryString, cnn);
                cmd.Parameters.AddWithValue("@Patientid", TAMAKE1);
                if (cnn.State == 0)
                {
                    cnn.Open();
                }
                cmd.ExecuteNonQuery();
            }
            catch
            {

            }


            // Each item gives two inserts, with no transaction. Either insert failing makes the
            // reply false, the loop goes on, and rows already written remain.
            for (int row = 0; row < user.Count; row++)
            {
                // Default medicine id, used when Chiefcomplaintname2 is null.
                string medicines = "1";
                string Complaintname = "";

                try
                {
                    // Medicine name text, used only when the medicine id below is "0".
                    Complaintname = user[row].Chiefcomplaintname.ToString();
                }
                catch
                {

                }
                try
                {
                    // Chiefcomplaintname2 carries the medicine id for this item.
                    medicines = user[row].Chiefcomplaintname2.ToString();
                }
                catch
                {

                }
                // "0" marks a medicine typed by name. A medicinemaster row with that name is
                // inserted every time this branch runs, before the lookup, so a name that was
                // posted before is inserted again.
                if (medicines == "0")
                {
                    try
                    {
                        // The Status1–Status7 columns listed here are all set to '1'.
                        string queryStringnew101 = "insert into medicinemaster (Medicinename,Status1,Status2,Status3,Status4,Status6,Status7) values(@Medicinename,'1','1','1','1','1','1')";
                        cmd = new SqlCommand(queryStringnew101, cnn);
                        cmd.Parameters.AddWithValue("@Medicinename", Complaintname.ToString());
                        if (cnn.State == 0)
                        {
                            cnn.Open();
                        }
                        cmd.ExecuteNonQuery();

                        cnn.Close();
                    }
                    catch
                    {

                    }

                    try
                    {


                        // The lookup filters on Status '0'. If no row matches or the query throws,
                        // medicines stays "0", and that value is stored as medicineid and
                        // MedicineName.
                        string queryString1 = "select Id,Medicinename from medicinemaster where Status='0' and Medicinename=@Medicinename";
                        if (cnn.State == 0)
                        {
                            cnn.Open();
                        }
                        cmd = new SqlCommand(queryString1, cnn);
                        cmd.Parameters.AddWithValue("@Medicinename", Complaintname.ToString());

                        DataSet ds = new DataSet();
                        SqlDataAdapter acda = new SqlDataAdapter(cmd);
                        acda.Fill(ds);
                        if (ds != null && ds.Tables[0].Rows.Count != 0)
                        {

                            // With several matching rows, the first row returned gives the id.
                            medicines = ds.Tables[0].Rows[0]["id"].ToString();
                        }


                    }
                    catch
                    {

                    }
                }

                string mgvaccines = "";
                try
                {
                    // Chiefcomplaintnameid2 is copied into Disageid and Status7 of the detail row
                    // and combinefields of the request row.
                    mgvaccines = user[row].Chiefcomplaintnameid2.ToString();
                }
                catch
                {

                }
                string Complaintnameid = "";
                try
                {
                    Complaintnameid = user[row].Chiefcomplaintnameid.ToString();
                }
                catch
                {

                }


                string addnazalspray = "";
                try
                {
                    // Chiefcomplaintname1 is stored as field3 of the detail row and Status5 of the
                    // request row.
                    addnazalspray = user[row].Chiefcomplaintname1.ToString();
                }
                catch
                {

                }

                string addalergin = "";
                try
                {
                    // Chiefcomplaintnameid1 holds a feature name, not an id; it is converted to a
                    // Feature_Id below.
                    addalergin = user[row].Chiefcomplaintnameid1.ToString();
                }
                catch
                {

                }

                string addalerginid = "";
                // The find-or-insert below turns addalergin into
                // medicinefeature_master.Feature_Id, which is stored as wayofuse. If every step
                // fails it stays empty.
                try
                {
                    // Matches only feature rows with Status '0'. An empty addalergin is looked up,
                    // and inserted if missing, like any other name.
                    string queryString1 = "select Feature_Id,Feature_name from medicinefeature_master where Status='0' and Feature_name=@Feature_name";

                    if (cnn.State == 0)
                    {
                        cnn.Open();
                    }
                    cmd = new SqlCommand(queryString1, cnn);
                    cmd.Parameters.AddWithValue("@Feature_name", addalergin);

                    DataSet ds = new DataSet();
                    SqlDataAdapter acda = new SqlDataAdapter(cmd);
                    acda.Fill(ds);
                    // No matching feature, so the name is added first and its id is read back by
                    // name.
                    if (ds == null || ds.Tables[0].Rows.Count == 0)
                    {
                        try
                        {

                            // Only Feature_name is written. The reselect filters on Status '0', so
                            // whether it finds this row depends on the Status value the table
                            // gives the new row.
                            string queryString = "insert into medicinefeature_master (Feature_name) values(@Feature_name)";
                            cmd = new SqlCommand(queryString, cnn);
                            cmd.Parameters.AddWithValue("@Feature_name", addalergin);
                            if (cnn.State == 0)
                            {
                                cnn.Open();
                            }
                            cmd.ExecuteNonQuery();

                            cnn.Close();
                        }
                        catch
                        {

                        }

                        try
                        {
                            // Same lookup as above, run again after the insert to read the new
                            // Feature_Id.
                            queryString1 = "select Feature_Id,Feature_name from medicinefeature_master where Status='0' and Feature_name=@Feature_name";

                            if (cnn.State == 0)
                            {
                                cnn.Open();
                            }
                            cmd = new SqlCommand(queryString1, cnn);
                            cmd.Parameters.AddWithValue("@Feature_name", addalergin);

                            DataSet ds2 = new DataSet();
                            SqlDataAdapter acda2 = new SqlDataAdapter(cmd);
                            acda2.Fill(ds2);
                            if (ds2 != null && ds2.Tables[0].Rows.Count != 0)
                            {

                                // The first matching row supplies the id when names repeat.
                                addalerginid = ds2.Tables[0].Rows[0]["Feature_Id"].ToString();
                            }
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        try
                        {
                            addalerginid = ds.Tables[0].Rows[0]["Feature_Id"].ToString();
                        }
                        catch
                        {
                            // Fallback id used when the existing row's Feature_Id cannot be read.
                            addalerginid = "1";
                        }
                    }
                }
                catch
                {

                }


                // a1 is the same value as mgvaccines; it is stored as Disageid and combinefields.
                string a1 = mgvaccines;

                // Morning, afternoon, evening, night and anytime are always written as "0" for
                // every item.
                string morning88 = "0";
                string afternoon88 = "0";
                string evening88 = "0";
                string night88 = "0";
                string medtime88 = "0";
                // Frequency "1" goes into Status6 of both rows.
                string frequency1 = "1";

                try
                {
                    // Detail row: medicine id, the Chiefcomplaintnameid2 value, the wayofuse
                    // feature id, the fixed timing and units values, today's date, and type 'OPD'.
                    string queryString1 = "insert into tblreceptionmedicineopddetails (Recptid,medicineid,Disageid,Morning,Afternoon,Evening,Night,Anytime,Date,wayofuse,doctorid,FinancialYear,type,field3,Status1,Status3,Status7,Status6) values(@Recptid,@medicineid,@Disageid,@Morning,@Afternoon,@Evening,@Night,@Anytime,@Date,@wayofuse,@doctorid,@FinancialYear,'OPD',@field3,@Status1,@Status3,@Status7,@Status6)";
                    cmd = new SqlCommand(queryString1, cnn);
                    cmd.Parameters.AddWithValue("@Recptid", TAMAKE1);
                    cmd.Parameters.AddWithValue("@medicineid", medicines);
                    cmd.Parameters.AddWithValue("@Disageid", a1);
                    cmd.Parameters.AddWithValue("@Morning", morning88);
                    cmd.Parameters.AddWithValue("@Afternoon", afternoon88);
                    cmd.Parameters.AddWithValue("@Evening", evening88);
                    cmd.Parameters.AddWithValue("@Night", night88);
                    cmd.Parameters.AddWithValue("@Anytime", medtime88);
                    cmd.Parameters.AddWithValue("@Date", pdate);
                    cmd.Parameters.AddWithValue("@wayofuse", addalerginid);
                    cmd.Parameters.AddWithValue("@doctorid", Doctor);
                    cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                    cmd.Parameters.AddWithValue("@field3", addnazalspray);
                    cmd.Parameters.AddWithValue("@Status1", Global.usermasterid + "");
                    cmd.Parameters.AddWithValue("@Status3", units);
                    cmd.Parameters.AddWithValue("@Status7", mgvaccines);
                    cmd.Parameters.AddWithValue("@Status6", frequency1);
                    if (cnn.State == 0)
                    {
                        cnn.Open();
                    }
                    cmd.ExecuteNonQuery();

                    // The connection is closed after this insert, and the request insert below
                    // reopens it through its State check.
                    cnn.Close();
                }
                catch
                {
                    // Marks the reply false, but the request insert for this item is still tried.
                    insertfailed = true;
                }



                try
                {
                    // Request row for the same item. Status1, Status3 and MedicineQuantity are
                    // literal '1', and the time column uses ptime.
                    string queryString2 = "insert into tblsendmedicinerequestforopd (MedicineName,Doctorname,combinefields,Patientid,FinancialYear,Status2,Status5,Status7,Date,Status1,Status6,Status3,time,MedicineQuantity) values(@MedicineName,@Doctorname,@combinefields,@Patientid,@FinancialYear,@Status2,@Status5,@Status7,@Date,'1',@Status6,'1',@time,'1')";
                    cmd = new SqlCommand(queryString2, cnn);
                    // The resolved medicine id, not the name, is stored in the MedicineName
                    // column.
                    cmd.Parameters.AddWithValue("@MedicineName", medicines);
                    cmd.Parameters.AddWithValue("@Doctorname", Doctor);
                    cmd.Parameters.AddWithValue("@combinefields", a1);
                    cmd.Parameters.AddWithValue("@Patientid", TAMAKE1);
                    cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                    cmd.Parameters.AddWithValue("@Status2", units.ToString());
                    cmd.Parameters.AddWithValue("@Status5", addnazalspray);
                    cmd.Parameters.AddWithValue("@Status7", units.ToString());
                    cmd.Parameters.AddWithValue("@Date", pdate);
                    cmd.Parameters.AddWithValue("@Status6", frequency1);
                    cmd.Parameters.AddWithValue("@time", ptime);
                    if (cnn.State == 0)
                    {
                        cnn.Open();
                    }
                    cmd.ExecuteNonQuery();

                    cnn.Close();
                }
                catch
                {
                    // A failed request insert also turns the reply false.
                    insertfailed = true;
                }



            }
            // true only when every detail insert and every request insert succeeded; an empty list
            // gives true.
            responseString = !insertfailed;
            return Json(new { data = responseString });
        }

        /// <summary>
        /// Closes an OPD visit. Using the first list item, it creates or updates the patient's
        /// tblopdtable row and records a next-appointment date when one is given. It then sets the
        /// reception detail Status to '2'. When Global.thischangestatusforadbmsendornot is "1", it
        /// also generates and stores PDF data and seeds the [19abdmpriscriptiondetailsdfi] rows.
        /// Every step swallows its own errors, and the reply is always { data = true }.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertremarkandnextappointment([FromBody] List<Priscription> user)
        {
            bool responseString = false;

            // yyyy-MM-dd date without time; it is used as the visit date and is compared with the
            // appointment date.
            string pdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string ptime = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();



            string TAMAKE = "";
            string TAMAKE1 = "";
            string Doctor = "";
            string units = "1";

            try
            {
                // treatmentid becomes TAMAKE, which is later stored in the departmen column of the
                // appointment row.
                TAMAKE = user[0].treatmentid.ToString();
            }
            catch
            {

            }
            if (TAMAKE == "")
            {
                TAMAKE = "";
            }
            try
            {
                // Patietnautoid keys every statement in this method, both as Patientid and as
                // rep_detailid.
                TAMAKE1 = user[0].Patietnautoid.ToString();
            }
            catch
            {

            }
            if (TAMAKE1 == "")
            {
                TAMAKE1 = "";
            }
            try
            {
                Doctor = user[0].doctorid.ToString();
            }
            catch
            {

            }
            if (Doctor == "")
            {
                Doctor = "";
            }

            string connetionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection cnn = new SqlConnection(connetionString);
            SqlCommand cmd;

            string addnazalspray = "";
            try
            {
                // Chiefcomplaintnameid of the first item is stored in tblopdtable.Address.
                addnazalspray = user[0].Chiefcomplaintnameid.ToString();
            }
            catch
            {

            }
            if (addnazalspray == "")
            {
                addnazalspray = "";
            }
            string addr11new = "";
            try
            {

                string addr1 = "";
                try
                {
                    // Chiefcomplaintname of the first item holds the next appointment date. Any
                    // text that DateTime.Parse accepts is normalised to yyyy-MM-dd. Text that does
                    // not parse, or a null value, leaves addr1 empty, and then the appointment
                    // block below is skipped.
                    addr1 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(user[0].Chiefcomplaintname.ToString())).ToString();
                }
                catch
                {

                }
                addr11new = addr1.ToString();
            }
            catch
            {

            }
            if (addr11new == "")
            {
                addr11new = "";
            }


            try
            {
                // Looks for the patient's row in the active financial year to decide between
                // insert and update.
                string queryString = "select Patientid from tblopdtable where   Patientid=@Patientid and FinancialYear=@FinancialYear";
                if (cnn.State == 0)
                {
                    cnn.Open();
                }
                cmd = new SqlCommand(queryString, cnn);
                cmd.Parameters.AddWithValue("@Patientid", TAMAKE1);
                cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                DataSet ds = new DataSet();
                SqlDataAdapter acda = new SqlDataAdapter(cmd);
                acda.Fill(ds);
                // No row yet: a new row is created with today as Currenttime, Patientname 'Self'
                // and Status1 '1'.
                if (ds == null || ds.Tables[0].Rows.Count == 0)
                {
                    try
                    {
                        queryString = "insert into tblopdtable(Patientid, Currenttime, FinancialYear, Patientname, Status1, Address) values(@Patientid, @Currenttime, @FinancialYear, 'Self', '1', @Address)";
                        cmd = new SqlCommand(queryString, cnn);
                        cmd.Parameters.AddWithValue("@Patientid", TAMAKE1);
                        cmd.Parameters.AddWithValue("@Currenttime", pdate);
                        cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                        cmd.Parameters.AddWithValue("@Address", addnazalspray.ToString());
                        if (cnn.State == 0)
                        {
                            cnn.Open();
                        }
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                    }
                    catch
                    {

                    }
                }
                else
                {
                    try
                    {
                        // Existing row: Finaldate is set to today, Status to '1', and Address is
                        // refreshed. The appointment block may later overwrite Finaldate.
                        queryString = "update tblopdtable set Finaldate = @Finaldate, Status = '1',Address=@Address Where Patientid = @Patientid and FinancialYear = @FinancialYear";
                        cmd = new SqlCommand(queryString, cnn);
                        cmd.Parameters.AddWithValue("@Finaldate", pdate);
                        cmd.Parameters.AddWithValue("@Address", addnazalspray);
                        cmd.Parameters.AddWithValue("@Patientid", TAMAKE1);
                        cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                        if (cnn.State == 0)
                        {
                            cnn.Open();
                        }
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                    }
                    catch
                    {


                    }
                }
            }
            catch
            {

            }

            // Skipped when no appointment date parsed.
            if (addr11new != "")
            {
                // Both values are yyyy-MM-dd strings, so an appointment set for today counts as no
                // appointment and writes nothing.
                if (pdate != addr11new)
                {
                    string dn11date = addr11new.ToString();

                    try
                    {
                        // Removes the patient's earlier appointment rows so that only the new date
                        // remains after the insert below.
                        string queryString = "delete from zzzzzzzzzsendopdsms where patientid=@patientid";
                        cmd = new SqlCommand(queryString, cnn);
                        cmd.Parameters.AddWithValue("@patientid", TAMAKE1);
                        if (cnn.State == 0)
                        {
                            cnn.Open();
                        }
                        cmd.ExecuteNonQuery();

                        cnn.Close();
                    }
                    catch
                    {

                    }
                    string a12 = "";
                    try
                    {
                        // doctorid comes from the first item, departmen holds TAMAKE, and
                        // doctorname is written as an empty string.
                        string queryString = "insert into zzzzzzzzzsendopdsms (patientid,date1,doctorid,departmen,doctorname) values(@patientid,@date1,@doctorid,@departmen,@doctorname)";
                        cmd = new SqlCommand(queryString, cnn);
                        cmd.Parameters.AddWithValue("@patientid", TAMAKE1);
                        cmd.Parameters.AddWithValue("@date1", dn11date);
                        cmd.Parameters.AddWithValue("@doctorid", Doctor);
                        cmd.Parameters.AddWithValue("@departmen", TAMAKE);
                        cmd.Parameters.AddWithValue("@doctorname", a12);
                        if (cnn.State == 0)
                        {
                            cnn.Open();
                        }
                        cmd.ExecuteNonQuery();

                        cnn.Close();
                    }
                    catch
                    {

                    }

                    try
                    {
                        // Overwrites the Finaldate set to today by the upsert above with the
                        // appointment date. It only changes a row when the upsert above created or
                        // found one.
                        string queryString = "update tblopdtable set Finaldate = @Finaldate, Status = '1',Address=@Address Where Patientid = @Patientid and FinancialYear = @FinancialYear";
                        cmd = new SqlCommand(queryString, cnn);
                        cmd.Parameters.AddWithValue("@Finaldate", dn11date);
                        cmd.Parameters.AddWithValue("@Address", addnazalspray);
                        cmd.Parameters.AddWithValue("@Patientid", TAMAKE1);
                        cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                        if (cnn.State == 0)
                        {
                            cnn.Open();
                        }
                        cmd.ExecuteNonQuery();
                        cnn.Close();
                    }
                    catch
                    {


                    }
                }

            }


            try
            {
                // Runs whatever happened above, setting Status '2' on the reception detail whose
                // rep_detailid equals the patient auto id in the active financial year.
                string queryStringdn11aziz = "Update tblreception_detail set Status='2' where rep_detailid=@rep_detailid and FinancialYear=@FinancialYear";
                cmd = new SqlCommand(queryStringdn11aziz, cnn);
                cmd.Parameters.AddWithValue("@rep_detailid", TAMAKE1);
                cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                if (cnn.State == 0)
                {
                    cnn.Open();
                }
                cmd.ExecuteNonQuery();
                cnn.Close();
            }
            catch
            {

            }

            // The whole block runs only when this global flag is exactly the string "1".
            if (Global.thischangestatusforadbmsendornot == "1")
            {
                string uqidnumber = "";

                try
                {
                    // Joins the reception detail with its reception header and keeps only rows
                    // with remark 'OPD' in the active year; with no such row nothing below runs.
                    // The column name 20newrecord5 starts with a digit, so it needs brackets.
                    string queryString = "select t1.voteridcard,t1.pancard,t.[20newrecord5],t.remark from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@rep_detailid and t.remark='OPD' and t.FinancialYear=@FinancialYear";
                    if (cnn.State == 0)
                    {
                        cnn.Open();
                    }
                    cmd = new SqlCommand(queryString, cnn);
                    cmd.Parameters.AddWithValue("@rep_detailid", TAMAKE1);
                    cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");

                    DataSet ds = new DataSet();
                    SqlDataAdapter acda = new SqlDataAdapter(cmd);
                    acda.Fill(ds);
                    if (ds != null && ds.Tables[0].Rows.Count != 0)
                    {
                        // Column pancard is read into Abhaotpcode and voteridcard into addressnew;
                        // both are later stored as abhanumber and addressnew.
                        string Abhaotpcode = ds.Tables[0].Rows[0]["pancard"].ToString();
                        string addressnew = ds.Tables[0].Rows[0]["voteridcard"].ToString();
                        // The 20newrecord5 value becomes patientautoid in
                        // [19abdmpriscriptiondetailsdfi], alongside TAMAKE1 as patientmasterid.
                        uqidnumber = ds.Tables[0].Rows[0]["20newrecord5"].ToString();

                        if (Abhaotpcode != "" || Abhaotpcode != null || addressnew != "" || addressnew != null)
                        {
                            try
                            {
                                // Errors from this helper are swallowed. The update below runs
                                // afterwards and stores whatever pdfbyteforsavetimepdf holds at
                                // that point, or an empty string when it is null.
                                OPDPriscriptionreportnewreportsavetime(TAMAKE1);
                            }
                            catch
                            {

                            }

                            try
                            {
                                // Stores that value on the same reception detail row that was set
                                // to Status '2' above.
                                string queryStringdn11aziz12 = "Update tblreception_detail set pdfbyte=@pdfbyte where rep_detailid=@rep_detailid and FinancialYear=@FinancialYear";
                                cmd = new SqlCommand(queryStringdn11aziz12, cnn);
                                cmd.Parameters.AddWithValue("@pdfbyte", pdfbyteforsavetimepdf ?? "");
                                cmd.Parameters.AddWithValue("@rep_detailid", TAMAKE1);
                                cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                                if (cnn.State == 0)
                                {
                                    cnn.Open();
                                }
                                cmd.ExecuteNonQuery();
                                cnn.Close();
                            }
                            catch
                            {

                            }

                            try
                            {
                                // These two helpers run before the tblopdtable update, so that
                                // update reads OPDconsultpdfbyteforsavetimepdf and
                                // OPDwellnexxpdfbyteforsavetimepdf as they are after both calls; a
                                // failing helper is skipped silently.
                                OPDconsultantsavetime(TAMAKE1);
                            }
                            catch
                            {

                            }

                            try
                            {
                                OPDwellnesspdfbyteforsavint(TAMAKE1);
                            }
                            catch
                            {

                            }

                            try
                            {
                                // Both values go onto the patient's tblopdtable row for the active
                                // year; a null value is stored as an empty string.
                                string queryStringdn11aziz12 = "Update tblopdtable set pdfbyte=@pdfbyte,wellnestpdfbyte=@wellnestpdfbyte where Patientid=@Patientid  and FinancialYear=@FinancialYear";
                                cmd = new SqlCommand(queryStringdn11aziz12, cnn);
                                cmd.Parameters.AddWithValue("@pdfbyte", OPDconsultpdfbyteforsavetimepdf ?? "");
                                cmd.Parameters.AddWithValue("@wellnestpdfbyte", OPDwellnexxpdfbyteforsavetimepdf ?? "");
                                cmd.Parameters.AddWithValue("@Patientid", TAMAKE1);
                                cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                                if (cnn.State == 0)
                                {
                                    cnn.Open();
                                }
                                cmd.ExecuteNonQuery();
                                cnn.Close();
                            }
                            catch
                            {

                            }

                            try
                            {
                                DataSet ds1 = new DataSet();
                                // Only the 'Prescription' row is checked. If it exists, none of
                                // the three rows is added again, so repeated saves for the same
                                // patientautoid and patientmasterid pair do not duplicate them.
                                queryString = "select abhanumber from [19abdmpriscriptiondetailsdfi] where patientautoid=@patientautoid and patientmasterid=@patientmasterid and prescriptiontype='Prescription'";
                                if (cnn.State == 0)
                                {
                                    cnn.Open();
                                }
                                cmd = new SqlCommand(queryString, cnn);
                                cmd.Parameters.AddWithValue("@patientautoid", uqidnumber);
                                cmd.Parameters.AddWithValue("@patientmasterid", TAMAKE1);

                                ds1 = new DataSet();
                                SqlDataAdapter acda1 = new SqlDataAdapter(cmd);
                                acda1.Fill(ds1);
                                // First save for this pair: three rows are inserted, one each for
                                // 'Prescription', 'OPConsultation' and 'WellnessRecord', all with
                                // statustype '1'.
                                if (ds1 == null || ds1.Tables[0].Rows.Count == 0)
                                {
                                    try
                                    {
                                        // Each of the three inserts has its own try, so one
                                        // failing does not stop the others.
                                        string queryString11 = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype) values('Prescription',@addressnew,@abhanumber,@patientautoid,@patientmasterid,'1')";
                                        cmd = new SqlCommand(queryString11, cnn);
                                        cmd.Parameters.AddWithValue("@addressnew", addressnew);
                                        cmd.Parameters.AddWithValue("@abhanumber", Abhaotpcode);
                                        cmd.Parameters.AddWithValue("@patientautoid", uqidnumber);
                                        cmd.Parameters.AddWithValue("@patientmasterid", TAMAKE1);
                                        if (cnn.State == 0)
                                        {
                                            cnn.Open();
                                        }
                                        cmd.ExecuteNonQuery();
                                        cnn.Close();
                                    }
                                    catch
                                    {

                                    }

                                    try
                                    {
                                        // Second of the three rows, with the same values and
                                        // prescriptiontype 'OPConsultation'.
                                        string queryString11 = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype) values('OPConsultation',@addressnew,@abhanumber,@patientautoid,@patientmasterid,'1')";
                                        cmd = new SqlCommand(queryString11, cnn);
                                        cmd.Parameters.AddWithValue("@addressnew", addressnew);
                                        cmd.Parameters.AddWithValue("@abhanumber", Abhaotpcode);
                                        cmd.Parameters.AddWithValue("@patientautoid", uqidnumber);
                                        cmd.Parameters.AddWithValue("@patientmasterid", TAMAKE1);
                                        if (cnn.State == 0)
                                        {
                                            cnn.Open();
                                        }
                                        cmd.ExecuteNonQuery();
                                        cnn.Close();
                                    }
                                    catch
                                    {

                                    }

                                    try
                                    {
                                        // Third row, prescriptiontype 'WellnessRecord'.
                                        string queryString11 = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype) values('WellnessRecord',@addressnew,@abhanumber,@patientautoid,@patientmasterid,'1')";
                                        cmd = new SqlCommand(queryString11, cnn);
                                        cmd.Parameters.AddWithValue("@addressnew", addressnew);
                                        cmd.Parameters.AddWithValue("@abhanumber", Abhaotpcode);
                                        cmd.Parameters.AddWithValue("@patientautoid", uqidnumber);
                                        cmd.Parameters.AddWithValue("@patientmasterid", TAMAKE1);
                                        if (cnn.State == 0)
                                        {
                                            cnn.Open();
                                        }
                                        cmd.ExecuteNonQuery();
                                        cnn.Close();
                                    }
                                    catch
                                    {

                                    }

                                    try
                                    {
                                        // Runs only after the three inserts above. The statement
                                        // has no patient filter, so it removes every Callbacks row
                                        // with any of these three callname values. The connection
                                        // is left open here and is disposed when the method
                                        // returns.
                                        string queryString11 = "delete from Callbacks where (callname='on_carecontext' or callname='hip/notify' or callname='hip/healthinformationrequest')";
                                        if (cnn.State == 0)
                                        {
                                            cnn.Open();
                                        }
                                        cmd = new SqlCommand(queryString11, cnn);
                                        cmd.ExecuteNonQuery();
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
                    }
                }
                catch
                {

                }
            }
            // Set to true no matter which statements above failed, so callers cannot detect a
            // failure from this reply.
            responseString = true;
            return Json(new { data = responseString });
        }
    }
}
