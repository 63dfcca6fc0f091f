/*
 * Handles HTTP POST requests that each carry a JSON list of Priscription items and rewrite one
 * patient's clinical-note rows in a single database table: chief complaints, provisional
 * diagnoses, examination findings, vital checkups, investigations and preventive advice. Each
 * action reads the treatment, patient and doctor ids from the first list item and deletes that
 * patient's existing rows in its target table. It then inserts one row per item. In most actions
 * an item whose id is "0" is resolved by name against a master table, and the name is added there
 * first when absent. Each action opens its own connection from the "DatabaseConnection" string and
 * answers with JSON whose Success flag is false only when a per-item insert threw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;
using System.Data;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class IPDPrescriptionController : Controller
    {
        /// <summary>
        /// Rewrites the patient's rows in tblreceptiondetails, one per submitted complaint, and
        /// resolves free-text complaints through tblsymptionmaster. Only a failed row insert turns
        /// Success false. The delete, the id reads and the master lookups each have their own empty
        /// catch, so their failures do not change the response.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertchiefcomplaint([FromBody] List<Priscription> user)
        {
            bool success = false;
            bool insertfailed = false;
            // The round trip through ToShortDateString and DateTime.Parse drops the time of day,
            // and the format gives a four-digit year, two-digit month and two-digit day joined by
            // hyphens. The result is placed directly into the insert text rather than bound as a
            // parameter.
            string todate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string treatmid = "";
            string Patientid = "";
            string doctorid = "";
            // The ids are read from the first item only. An empty or null list makes the indexer
            // throw, and a null property makes ToString throw. In both cases the catch leaves the
            // variable as "", so later statements run with empty ids.
            try
            {
                treatmid = user[0].treatmentid.ToString();
            }
            catch
            {
            }

            if (treatmid == "")
            {
                treatmid = "";
            }
            try
            {
                Patientid = user[0].Patietnautoid.ToString();
            }
            catch
            {
            }

            if (Patientid == "")
            {
                Patientid = "";
            }
            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch
            {
            }

            if (doctorid == "")
            {
                doctorid = "";
            }
           
            // The connection string comes from the controller's _configuration. The using
            // declaration disposes this connection when the action returns, whatever path the code
            // takes.
            string connection = ConfigurationExtensions.GetConnectionString(_configuration, "DatabaseConnection");
       
            using SqlConnection con = new SqlConnection(connection);
            // A single command variable is reassigned for every statement. Each SqlCommand is
            // built with its own parameters, so no parameter carries over between statements.
            SqlCommand cmd;
            try
            {
                
                // Clears all existing complaint rows for this patient before the loop, so a
                // resubmitted list replaces the earlier one instead of adding to it. The patient
                // id is bound to the Recptid column. If the delete throws, the loop still runs and
                // the new rows sit beside the old ones.
                string removepre = "delete from tblreceptiondetails where Recptid=@Recptid ";
                cmd = new SqlCommand(removepre, con);
                cmd.Parameters.AddWithValue("@Recptid", Patientid);
                // Every step checks for a closed connection and reopens it, because the inserts
                // below close it after each row.
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                cmd.ExecuteNonQuery();

            }
            catch
            {
            }
              
            // With an empty list the loop never runs and the action still reports Success true.
            // The delete above has already run with an empty patient id by then.
            for (int i = 0; i < user.Count; i++)
            {
                string txtsymption = "";
                
                string symptomid = "";
                try
                {
                    // The submitted id is stored as given, except for the value "0". That value
                    // makes the code look up the item's typed name instead.
                    symptomid = user[i].Chiefcomplaintnameid.ToString();

                }
                catch
                {
                }
                // sympin starts as the submitted id and is replaced only when a master id is read
                // back. If every lookup fails for a "0" item, the row is inserted with "0" as its
                // symptom id.
                string sympin = symptomid.ToString(); 
                try
                {
                    if (symptomid == "0")
                    {
                       
                        try
                        {
                            txtsymption = user[i].Chiefcomplaintname.ToString();
                        }
                        catch
                        {
                        }

                        if (txtsymption == "")
                        {
                            txtsymption = "";
                        }
                        try
                        {

                            // Looks up a master symptom with the same name and Status '0', so the
                            // same free text reuses one existing id instead of creating a new
                            // entry.
                            string searchsubst = "Select id from tblsymptionmaster where Symptiomname=@name and Status='0'";
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd = new SqlCommand(searchsubst, con);
                            cmd.Parameters.AddWithValue("@name", txtsymption);
                            DataSet supplierdetsl1 = new DataSet();
                            SqlDataAdapter adapter1 = new SqlDataAdapter(cmd);

                            adapter1.Fill(supplierdetsl1);
                            // No matching row means the name is new to the master table, so it is
                            // inserted and then read back.
                            if (supplierdetsl1 == null || supplierdetsl1.Tables[0].Rows.Count == 0)
                            {
                                try
                                {
                                    // The new master row sets only the name and status2. The
                                    // read-back below also filters on Status='0', so it finds this
                                    // row only when Status reads '0' for it.
                                    string inssubstance = "insert into tblsymptionmaster(Symptiomname,status2) values(@name,'0')";
                                    cmd = new SqlCommand(inssubstance, con);
                                    cmd.Parameters.AddWithValue("@name", txtsymption);
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }

                                    cmd.ExecuteNonQuery();
                                    // The connection is closed after the insert, and the read-back
                                    // reopens it through the closed-state check.
                                    con.Close();
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // Reads back the id of the name just inserted. When several
                                    // rows match, the first row returned is used.
                                    string searchsubst1 = "Select id from tblsymptionmaster where Symptiomname=@name  and Status='0' and status2='0'";
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    cmd = new SqlCommand(searchsubst1, con);
                                    cmd.Parameters.AddWithValue("@name", txtsymption);
                                    DataSet supplierdetsl11 = new DataSet();
                                    SqlDataAdapter adapter11 = new SqlDataAdapter(cmd);

                                    adapter11.Fill(supplierdetsl11);
                                    if (supplierdetsl11 != null && supplierdetsl11.Tables[0].Rows.Count != 0)
                                    {
                                        sympin = supplierdetsl11.Tables[0].Rows[0]["id"].ToString();
                                    }
                                }
                                catch
                                {
                                }

                            }
                            else
                            {
                                // Reuses the id of the first existing master row that matched the
                                // name.
                                try
                                {
                                    sympin = supplierdetsl1.Tables[0].Rows[0]["id"].ToString();
                                }
                                catch
                                {
                                    // If the id cannot be read, the fallback id "1" is stored for
                                    // this item.
                                    sympin = "1";
                                }
                            }

                        }
                        catch
                        {
                        }
                    }




                    try
                    {
                        // Inserts one complaint row for this item. The date, Global.Activesession
                        // and Global.usermasterid are concatenated into the text, type is fixed to
                        // 'OPD', and Status1 receives Global.usermasterid. Patient, treatment,
                        // doctor and symptom ids are bound as parameters.
                        string insqu = "insert into tblreceptiondetails (Recptid,treatmentid,doctorid,Symptomsid,date,FinancialYear,type,Status1) values(@Recptid,@treatmentid,@doctorid,@Symptomsid,'" + todate + "','"+Global.Activesession+"','OPD','"+Global.usermasterid+"')";
                        cmd = new SqlCommand(insqu, con);
                        cmd.Parameters.AddWithValue("@Recptid", Patientid);
                        cmd.Parameters.AddWithValue("@treatmentid", treatmid);
                        cmd.Parameters.AddWithValue("@doctorid", doctorid);
                        cmd.Parameters.AddWithValue("@Symptomsid", sympin);
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }

                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                    catch
                    {
                        // Closing here lets the next item reopen the connection. The flag marks
                        // the whole request as failed, but later items are still inserted.
                        con.Close();
                        insertfailed = true;
                    }
                }
                catch
                {
                }
            }
            // Success reflects only the row inserts, so a list whose lookups all failed can still
            // report true.
            success = !insertfailed;
            return Json(new { Success = success });
        }

        /// <summary>
        /// Follows the same delete-then-insert pattern as the complaint action, here for
        /// tblreceptionprovisiondiagnosisdetails. Free text is resolved against
        /// tbldiagnosisprovisional. The item's Chiefcomplaintnameid and Chiefcomplaintname fields
        /// carry the diagnosis id and text.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertdiagnosisdetailsd([FromBody] List<Priscription> user)
        {
            bool success = false;
            bool insertfailed = false;
            // Same date-only yyyy-MM-dd string as in the complaint action, concatenated into the
            // insert below.
            string todate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string treatmid = "";
            string Patientid = "";
            string doctorid = "";
            // As before, only the first item supplies the ids, and a missing item or property
            // leaves the value "".
            try
            {
                treatmid = user[0].treatmentid.ToString();
            }
            catch
            {
            }

            if (treatmid == "")
            {
                treatmid = "";
            }
            try
            {
                Patientid = user[0].Patietnautoid.ToString();
            }
            catch
            {
            }

            if (Patientid == "")
            {
                Patientid = "";
            }
            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch
            {
            }

            if (doctorid == "")
            {
                doctorid = "";
            }
           
            string connection = ConfigurationExtensions.GetConnectionString(_configuration, "DatabaseConnection");
          
            using SqlConnection con = new SqlConnection(connection);
            SqlCommand cmd;
            try
            {
               
                // Removes all provisional-diagnosis rows for this patient, matched on Recptid,
                // before the new list is inserted.
                string removepre = "delete from tblreceptionprovisiondiagnosisdetails where Recptid=@Recptid ";
                cmd = new SqlCommand(removepre, con);
                cmd.Parameters.AddWithValue("@Recptid", Patientid);
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                cmd.ExecuteNonQuery();

            }
            catch
            {
            }
            for (int i = 0; i < user.Count; i++)
            {
                string txtsymption = "";
               
                string symptomid = "";
                try
                {
                    // An id of "0" triggers the lookup by name below; any other id is inserted
                    // unchanged.
                    symptomid = user[i].Chiefcomplaintnameid.ToString();

                }
                catch
                {
                }
                string sympin = symptomid.ToString(); 
                try
                {
                    if (symptomid == "0")
                    {
                       
                        try
                        {
                            txtsymption = user[i].Chiefcomplaintname.ToString();
                        }
                        catch
                        {
                        }

                        if (txtsymption == "")
                        {
                            txtsymption = "";
                        }
                        try
                        {

                            // Searches the diagnosis master by its dignosis column, limited to
                            // rows with Status '0'.
                            string searchsubst = "Select id from tbldiagnosisprovisional where dignosis=@name and Status='0'";
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd = new SqlCommand(searchsubst, con);
                            cmd.Parameters.AddWithValue("@name", txtsymption);
                            DataSet supplierdetsl1 = new DataSet();
                            SqlDataAdapter adapter1 = new SqlDataAdapter(cmd);

                            adapter1.Fill(supplierdetsl1);
                            if (supplierdetsl1 == null || supplierdetsl1.Tables[0].Rows.Count == 0)
                            {
                                try
                                {
                                    // Unlike the symptom master, this insert sets status to '0'
                                    // itself. The read-back below filters only on Status='0'.
                                    string inssubstance = "insert into tbldiagnosisprovisional(dignosis,status) values(@name,'0')";
                                    cmd = new SqlCommand(inssubstance, con);
                                    cmd.Parameters.AddWithValue("@name", txtsymption);
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }

                                    cmd.ExecuteNonQuery();
                                    con.Close();
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // Reads back the id of the newly added diagnosis. The first
                                    // matching row is used when names repeat.
                                    string searchsubst1 = "Select id from tbldiagnosisprovisional where dignosis=@name  and Status='0'";
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    cmd = new SqlCommand(searchsubst1, con);
                                    cmd.Parameters.AddWithValue("@name", txtsymption);
                                    DataSet supplierdetsl11 = new DataSet();
                                    SqlDataAdapter adapter11 = new SqlDataAdapter(cmd);

                                    adapter11.Fill(supplierdetsl11);
                                    if (supplierdetsl11 != null && supplierdetsl11.Tables[0].Rows.Count != 0)
                                    {
                                        sympin = supplierdetsl11.Tables[0].Rows[0]["id"].ToString();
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
                                    sympin = supplierdetsl1.Tables[0].Rows[0]["id"].ToString();
                                }
                                catch
                                {
                                    // Falls back to "1" when the matched row's id cannot be read.
                                    sympin = "1";
                                }
                            }

                        }
                        catch
                        {
                        }
                    }




                    try
                    {
                        // treatmentid is read from the request but not stored by this insert. Date
                        // sits between Recptid and doctorid in the column list, which matches the
                        // order of the values.
                        string insqu = "insert into tblreceptionprovisiondiagnosisdetails (Recptid,provisionaldiagnosisid,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@diagnosisid,'" + todate + "',@doctorid,'"+Global.Activesession+"','OPD','"+Global.usermasterid+"')";
                        cmd = new SqlCommand(insqu, con);
                        cmd.Parameters.AddWithValue("@Recptid", Patientid);
                        cmd.Parameters.AddWithValue("@diagnosisid", sympin);
                        cmd.Parameters.AddWithValue("@doctorid", doctorid);
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }

                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                    catch
                    {
                        // Closes the connection and marks the request failed, while the loop goes
                        // on with the next diagnosis.
                        con.Close();
                        insertfailed = true;
                    }
                }
                catch
                {
                }
            }
            success = !insertfailed;
            return Json(new { Success = success });
        }
        /// <summary>
        /// Rewrites examination findings in tblopddoctorfindingdetails, keyed by its Patientid
        /// column, and resolves free-text findings against tbldoctorfind. Doctor and treatment ids
        /// are read but not written to the detail rows.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> InsertExamfindigdetailsd([FromBody] List<Priscription> user)
        {
            bool success = false;
            bool insertfailed = false;
            // Same date-only string as the other actions, used in the insert text.
            string todate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string treatmid = "";
            string Patientid = "";
            string doctorid = "";
            try
            {
                treatmid = user[0].treatmentid.ToString();
            }
            catch
            {
            }

            if (treatmid == "")
            {
                treatmid = "";
            }
            try
            {
                Patientid = user[0].Patietnautoid.ToString();
            }
            catch
            {
            }

            if (Patientid == "")
            {
                Patientid = "";
            }
            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch
            {
            }

            if (doctorid == "")
            {
                doctorid = "";
            }
           
            string connection = ConfigurationExtensions.GetConnectionString(_configuration, "DatabaseConnection");
         
            using SqlConnection con = new SqlConnection(connection);
            SqlCommand cmd;
            try
            {
               
                // Removes the patient's existing finding rows. This table names its key Patientid
                // rather than Recptid.
                string removepre = "delete from tblopddoctorfindingdetails where Patientid=@Patientid ";
                cmd = new SqlCommand(removepre, con);
                cmd.Parameters.AddWithValue("@Patientid", Patientid);
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                cmd.ExecuteNonQuery();

            }
            catch
            {
            }
            for (int i = 0; i < user.Count; i++)
            {
                string txtsymption = "";
               
                string symptomid = "";
                try
                {
                    symptomid = user[i].Chiefcomplaintnameid.ToString();

                }
                catch
                {
                }
                string sympin = symptomid.ToString(); 
                try
                {
                    // "0" again marks free text that must be resolved to a tbldoctorfind id before
                    // insertion.
                    if (symptomid == "0")
                    {
                       
                        try
                        {
                            txtsymption = user[i].Chiefcomplaintname.ToString();
                        }
                        catch
                        {
                        }

                        if (txtsymption == "")
                        {
                            txtsymption = "";
                        }
                        try
                        {

                            // Looks up an active finding by its Doctorfind text so that a repeated
                            // finding reuses one id.
                            string searchsubst = "Select id from tbldoctorfind where Doctorfind=@name and Status='0'";
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd = new SqlCommand(searchsubst, con);
                            cmd.Parameters.AddWithValue("@name", txtsymption);
                            DataSet supplierdetsl1 = new DataSet();
                            SqlDataAdapter adapter1 = new SqlDataAdapter(cmd);

                            adapter1.Fill(supplierdetsl1);
                            if (supplierdetsl1 == null || supplierdetsl1.Tables[0].Rows.Count == 0)
                            {
                                try
                                {
                                    // Adds the new finding with status '0', which the read-back's
                                    // Status='0' filter then matches.
                                    string inssubstance = "insert into tbldoctorfind(Doctorfind,status) values(@name,'0')";
                                    cmd = new SqlCommand(inssubstance, con);
                                    cmd.Parameters.AddWithValue("@name", txtsymption);
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }

                                    cmd.ExecuteNonQuery();
                                    con.Close();
                                }
                                catch
                                {
                                }
                                try
                                {
                                    string searchsubst1 = "Select id from tbldoctorfind where Doctorfind=@name  and Status='0'";
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    cmd = new SqlCommand(searchsubst1, con);
                                    cmd.Parameters.AddWithValue("@name", txtsymption);
                                    DataSet supplierdetsl11 = new DataSet();
                                    SqlDataAdapter adapter11 = new SqlDataAdapter(cmd);

                                    adapter11.Fill(supplierdetsl11);
                                    if (supplierdetsl11 != null && supplierdetsl11.Tables[0].Rows.Count != 0)
                                    {
                                        sympin = supplierdetsl11.Tables[0].Rows[0]["id"].ToString();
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
                                    sympin = supplierdetsl1.Tables[0].Rows[0]["id"].ToString();
                                }
                                catch
                                {
                                    // Uses "1" when the id of the matched finding cannot be read.
                                    sympin = "1";
                                }
                            }

                        }
                        catch
                        {
                        }
                    }




                    try
                    {
                        // Stores the patient, the finding id, an empty Font value, today's date
                        // and Global.Activesession. No doctor, type or user column is written
                        // here.
                        string insqu = "insert into tblopddoctorfindingdetails (Patientid,doctorfindid,Font,date,FinancialYear) values(@Patientid,@doctorfindid,'','" + todate + "','" + Global.Activesession + "')";
                        cmd = new SqlCommand(insqu, con);
                        cmd.Parameters.AddWithValue("@Patientid", Patientid);
                        cmd.Parameters.AddWithValue("@doctorfindid", sympin);
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }

                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                    catch
                    {
                        // This catch does not close the connection. The closed-state checks on
                        // later items then reuse it if it is still open.
                        insertfailed = true;
                    }
                }
                catch
                {
                }
            }
            success = !insertfailed;
            return Json(new { Success = success });
        }
        /// <summary>
        /// Rewrites vital-sign results in tblreceptioncheckupdetails for the patient. There is no
        /// master lookup: each item's Chiefcomplaintnameid is stored directly as the checkup id,
        /// including "0", and comtxtvitalresutlnames as its result text.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> InsertExamfindigdetailsdvital([FromBody] List<Priscription> user)
        {
            bool success = false;
            bool insertfailed = false;
            string todate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string treatmid = "";
            string Patientid = "";
            string doctorid = "";
            try
            {
                treatmid = user[0].treatmentid.ToString();
            }
            catch
            {
            }

            if (treatmid == "")
            {
                treatmid = "";
            }
            try
            {
                Patientid = user[0].Patietnautoid.ToString();
            }
            catch
            {
            }

            if (Patientid == "")
            {
                Patientid = "";
            }
            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch
            {
            }

            if (doctorid == "")
            {
                doctorid = "";
            }
            
            string connection = ConfigurationExtensions.GetConnectionString(_configuration, "DatabaseConnection");
            using SqlConnection con = new SqlConnection(connection);
            SqlCommand cmd;
            try
            {
               
                // Clears the patient's existing checkup rows, matched on Recptid, before the new
                // readings are inserted.
                string removepre = "delete from tblreceptioncheckupdetails where Recptid=@Recptid ";
                cmd = new SqlCommand(removepre, con);
                cmd.Parameters.AddWithValue("@Recptid", Patientid);
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                cmd.ExecuteNonQuery();

            }
            catch
            {
            }
           
            for (int i = 0; i < user.Count; i++)
            {
                string values = "";

                string names = "";
                try
                {
                    names = user[i].Chiefcomplaintnameid.ToString();

                }
                catch
                {
                }
                try
                {
                    // A missing result text leaves values as "", so the row is still inserted with
                    // an empty Result.
                    values = user[i].comtxtvitalresutlnames.ToString();
                }
                catch
                {

                }
                string dsfs = names.ToString(); 
                try
                {
                    try
                    {
                       
                        // One row per reading, with checkup id, result and doctor bound as
                        // parameters. The date, session and user id are concatenated into the
                        // text, and type is 'OPD'.
                        string dsf12 = "insert into tblreceptioncheckupdetails (Recptid,Checkupid,Result,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@Checkupid,@Result,'" + todate + "',@doctorid,'" + Global.Activesession + "','OPD','" + Global.usermasterid + "')";
                        cmd = new SqlCommand(dsf12, con);
                        cmd.Parameters.AddWithValue("@Recptid", Patientid);
                        cmd.Parameters.AddWithValue("@Checkupid", dsfs);
                        cmd.Parameters.AddWithValue("@Result", values);
                        cmd.Parameters.AddWithValue("@doctorid", doctorid);
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }

                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                    catch
                    {
                        // Marks the request failed without closing the connection, and the next
                        // reading reuses it if it is open.
                        insertfailed = true;
                    }
                }
                catch
                {
                }
            }
            success = !insertfailed;
            return Json(new { Success = success });
        }
        /// <summary>
        /// Rewrites the patient's ordered investigations across two tables. Each item's name
        /// decides whether it is a lab test, inserted into tblreceptiontestopddetails, or a
        /// radiology study, inserted into tblopdrediologytable. Items that match neither table are
        /// skipped without marking the request failed.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> InsertInvestigatindetialsdworkind([FromBody] List<Priscription> user)
        {
            bool success = false;
            bool insertfailed = false;
            string todate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            // Current time in 12-hour form with an AM/PM designator. It is concatenated into both
            // insert statements below.
            string time = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            string treatmid = "";
            string Patientid = "";
            string doctorid = "";
            try
            {
                treatmid = user[0].treatmentid.ToString();
            }
            catch
            {
            }

            if (treatmid == "")
            {
                treatmid = "";
            }
            try
            {
                Patientid = user[0].Patietnautoid.ToString();
            }
            catch
            {
            }

            if (Patientid == "")
            {
                Patientid = "";
            }
            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch
            {
            }

            if (doctorid == "")
            {
                doctorid = "";
            }
          
            string connection = ConfigurationExtensions.GetConnectionString(_configuration, "DatabaseConnection");
           
            using SqlConnection con = new SqlConnection(connection);
            SqlCommand cmd;
            try
            {
               
                // Clears the patient's lab-test rows, matched on Recptid.
                string removepre = "delete from tblreceptiontestopddetails where Recptid=@Recptid ";
                cmd = new SqlCommand(removepre, con);
                cmd.Parameters.AddWithValue("@Recptid", Patientid);
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                cmd.ExecuteNonQuery();

            }
            catch
            {
            }
            try
            {
               
                // Clears the patient's radiology rows as well, matched on Patientid. Both tables
                // are emptied so that items can move between them on resubmission.
                string removepre = "delete from tblopdrediologytable where Patientid=@Patientid ";
                cmd = new SqlCommand(removepre, con);
                cmd.Parameters.AddWithValue("@Patientid", Patientid);
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                cmd.ExecuteNonQuery();

            }
            catch
            {
            }
            
            for (int i = 0; i < user.Count; i++)
            {
                string Test = "";
                
                try
                {
                    Test = user[i].Chiefcomplaintname.ToString();

                }
                catch
                {
                }
                string testis = "";
                try
                {
                    testis = user[i].Chiefcomplaintnameid.ToString();
                }
                catch
                {

                }
                // For an id of "0" the typed name is added to test_master with remark '0' and
                // groupid '6'. No existence check comes first, so every such item inserts another
                // test_master row.
                if (testis == "0")
                {
                    try
                    {
                        string insertquery1 = "insert into test_master(Test_name, remark, groupid, Status6, zipsastatus, interpetation, commentsd)values(@testname, '0', '6', '', 'N', '', '')";
                        cmd = new SqlCommand(insertquery1, con);
                        cmd.Parameters.AddWithValue("@testname", Test.ToString());
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }

                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                    catch
                    {
                    }
                    try
                    {
                        // Reads back a Test_Id for the name among rows with Status '0'. The first
                        // returned row is used, and a failed read leaves testis at "0".
                        string fetchquery = "select Test_Id,Test_name from test_master where Status='0' and Test_name=@testname";
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd = new SqlCommand(fetchquery, con);
                        cmd.Parameters.AddWithValue("@testname", Test.ToString());
                        DataSet values1 = new DataSet();
                        SqlDataAdapter adapter = new SqlDataAdapter(cmd);

                        adapter.Fill(values1);
                        if (values1 != null && values1.Tables[0].Rows.Count != 0)
                        {
                            testis = values1.Tables[0].Rows[0]["Test_Id"].ToString();
                        }
                    }
                    catch
                    {
                    }
                }

                string ids = testis.ToString();
                string test = "";
                try
                {
                
                    // Classifies the item by name. A match in test_master with status 0, joined to
                    // its tblgroup row, marks it "P". Only when that returns no rows is the
                    // radiology master checked.
                    string fetchquery = "select distinct t.Test_Id as 'id',t.Test_name as 'Name',t1.Groupname,t.remark as 'Rate' from test_master t inner join tblgroup t1 on(t.groupid=t1.id) where t.status=0 and t.Test_name=@testname";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(fetchquery, con);
                    cmd.Parameters.AddWithValue("@testname", Test.ToString());
                    DataSet values1 = new DataSet();
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);

                    adapter.Fill(values1);
                    if (values1 == null || values1.Tables[0].Rows.Count == 0)
                    {
                        // Radiology names are compared as Radiology, Description and type name
                        // joined with hyphens. For example, a row with parts A, B and C matches
                        // the text "A-B-C", and a match marks the item "R".
                        string fetchquery1 = "Select distinct t.Id as 'id',concat(t.Radiology,'-',t.Description,'-',t1.Radiologytypemaster) as 'Name',t.Rate from tblradiologymaster t inner join tblradiologytypemaster t1 on(t.Status1=t1.id) where t.Status='1' and concat(t.Radiology,'-',t.Description,'-',t1.Radiologytypemaster)=@testname";
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd = new SqlCommand(fetchquery1, con);
                        cmd.Parameters.AddWithValue("@testname", Test.ToString());
                        DataSet values11 = new DataSet();
                        SqlDataAdapter adapter1 = new SqlDataAdapter(cmd);

                        adapter1.Fill(values11);
                        if (values11 != null && values11.Tables[0].Rows.Count != 0)
                        {
                            test = "R";
                        }
                    }
                    else
                    {
                        test = "P";
                    }

                    }
                catch
                {

                }


                // The stored id is always ids, which is the submitted or resolved id, not the id
                // returned by the classification queries.
                if (test == "P")
                {
                    try
                    {
                        // Lab-test row with date and time, type 'OPD' and teststatus '3'. Recptid
                        // receives the patient id.
                        string inset = "insert into tblreceptiontestopddetails (Recptid,testid,Date,doctorid,Time,FinancialYear,type,teststatus) values(@Recptid,@testid,'" + todate + "',@doctorid,'" + time + "','" + Global.Activesession + "','OPD','3')";
                        cmd = new SqlCommand(inset, con);
                        cmd.Parameters.AddWithValue("@Recptid", Patientid);
                        cmd.Parameters.AddWithValue("@testid", ids);
                        cmd.Parameters.AddWithValue("@doctorid", doctorid);
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }

                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                    catch
                    {
                        insertfailed = true;
                    }
                }
                else if (test == "R")
                {
                    try
                    {
                        // Radiology row with the item's id as RadilogyMasterid and status '6'. Its
                        // date and time are concatenated into the text in the same way.
                        string insqu = "insert into tblopdrediologytable (RadilogyMasterid,Patientid,Date,Doctorid,Time,FinancialYear,status) values(@RadilogyMasterid,@Patientid,'" + todate + "',@Doctorid,'" + time + "','" + Global.Activesession + "','6')";
                        cmd = new SqlCommand(insqu, con);
                        cmd.Parameters.AddWithValue("@RadilogyMasterid", ids);
                        cmd.Parameters.AddWithValue("@Patientid", Patientid);
                        cmd.Parameters.AddWithValue("@Doctorid", doctorid);
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }

                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                    catch
                    {
                        insertfailed = true;
                    }
                }
            }
            // Items left unclassified, where test is still "", do not affect Success.
            success = !insertfailed;
            return Json(new { Success = success });
        }

        /// <summary>
        /// Rewrites preventive-advice rows in tblopddoctorfindingdetailsfood for the patient,
        /// following the same steps as the examination-findings action. Free text is resolved
        /// against medicinelimit_master through its Doctorfind column.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> insertintoadvicepreventive([FromBody] List<Priscription> user)
        {
            bool success = false;
            bool insertfailed = false;
            string todate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string treatmid = "";
            string Patientid = "";
            string doctorid = "";
            try
            {
                treatmid = user[0].treatmentid.ToString();
            }
            catch
            {
            }

            if (treatmid == "")
            {
                treatmid = "";
            }
            try
            {
                Patientid = user[0].Patietnautoid.ToString();
            }
            catch
            {
            }

            if (Patientid == "")
            {
                Patientid = "";
            }
            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch
            {
            }

            if (doctorid == "")
            {
                doctorid = "";
            }

            string connection = ConfigurationExtensions.GetConnectionString(_configuration, "DatabaseConnection");
          
            using SqlConnection con = new SqlConnection(connection);
            SqlCommand cmd;
            try
            {
                
                // Removes the patient's existing advice rows, matched on Patientid, before the new
                // list is inserted.
                string removepre = "delete from tblopddoctorfindingdetailsfood where Patientid=@Patientid ";
                cmd = new SqlCommand(removepre, con);
                cmd.Parameters.AddWithValue("@Patientid", Patientid);
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }

                cmd.ExecuteNonQuery();

            }
            catch
            {
            }
            for (int i = 0; i < user.Count; i++)
            {
                string txtsymption = "";
                
                string symptomid = "";
                try
                {
                    symptomid = user[i].Chiefcomplaintnameid.ToString();

                }
                catch
                {
                }
                string sympin = symptomid.ToString(); 
                try
                {
                    if (symptomid == "0")
                    {
                      
                        try
                        {
                            txtsymption = user[i].Chiefcomplaintname.ToString();
                        }
                        catch
                        {
                        }

                        if (txtsymption == "")
                        {
                            txtsymption = "";
                        }
                        try
                        {

                            // Finds an existing advice entry with the same Doctorfind text and
                            // Status '0', so repeated advice reuses one id.
                            string searchsubst = "Select id from medicinelimit_master where Doctorfind =@name and Status='0'";
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd = new SqlCommand(searchsubst, con);
                            cmd.Parameters.AddWithValue("@name", txtsymption);
                            DataSet supplierdetsl1 = new DataSet();
                            SqlDataAdapter adapter1 = new SqlDataAdapter(cmd);

                            adapter1.Fill(supplierdetsl1);
                            if (supplierdetsl1 == null || supplierdetsl1.Tables[0].Rows.Count == 0)
                            {
                                try
                                {
                                    // Adds the new advice text with status '0', so the Status
                                    // filter in the read-back can match it.
                                    string inssubstance = "insert into medicinelimit_master(Doctorfind,status) values(@name,'0')";
                                    cmd = new SqlCommand(inssubstance, con);
                                    cmd.Parameters.AddWithValue("@name", txtsymption);
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }

                                    cmd.ExecuteNonQuery();
                                    con.Close();
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // Reads back the new entry's id. When names repeat, the first
                                    // matching row is taken.
                                    string searchsubst1 = "Select id from medicinelimit_master where Doctorfind=@name  and Status='0'";
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    cmd = new SqlCommand(searchsubst1, con);
                                    cmd.Parameters.AddWithValue("@name", txtsymption);
                                    DataSet supplierdetsl11 = new DataSet();
                                    SqlDataAdapter adapter11 = new SqlDataAdapter(cmd);

                                    adapter11.Fill(supplierdetsl11);
                                    if (supplierdetsl11 != null && supplierdetsl11.Tables[0].Rows.Count != 0)
                                    {
                                        sympin = supplierdetsl11.Tables[0].Rows[0]["id"].ToString();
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
                                    sympin = supplierdetsl1.Tables[0].Rows[0]["id"].ToString();
                                }
                                catch
                                {
                                    // Uses "1" as the advice id when the matched row's id cannot
                                    // be read.
                                    sympin = "1";
                                }
                            }

                        }
                        catch
                        {
                        }
                    }




                    try
                    {
                        // Stores the patient, the advice id, an empty Font value, the date and
                        // Global.Activesession. The doctor id is read from the request but not
                        // written.
                        string insqu = "insert into tblopddoctorfindingdetailsfood (Patientid,doctorfindid,Font,date,FinancialYear) values(@Patientid,@doctorfindid,'','" + todate + "','" + Global.Activesession + "')";
                        cmd = new SqlCommand(insqu, con);
                        cmd.Parameters.AddWithValue("@Patientid", Patientid);
                        cmd.Parameters.AddWithValue("@doctorfindid", sympin);
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }

                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                    catch
                    {
                        // Marks the request failed while later advice items continue to insert
                        // over the same open or reopened connection.
                        insertfailed = true;
                    }
                }
                catch
                {
                }
            }
            // Success is the inverse of the failure flag, so an empty list or one whose rows all
            // inserted gives true.
            success = !insertfailed;
            return Json(new { Success = success });
        }
    }
}
