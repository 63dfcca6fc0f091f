/*
 * Saves the sections of a prescription form, each posted as a JSON list of Priscription items,
 * into SQL Server through ADO.NET. Three actions share one pattern. They take the patient and
 * doctor ids from the first item and delete that patient's existing rows in the section's detail
 * table. Then they insert one detail row per item, first turning a typed name into a master-table
 * id and adding the name to the master table when it is new. The fourth action records the visit
 * in tblopdtable, refreshes the stored report for the reception detail row and adds rows to
 * [19abdmpriscriptiondetailsdfi]. Each action uses one SqlConnection per request and reopens it
 * before each command, because earlier steps close it; each swallows errors step by step and
 * replies with a JSON Data flag.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.Sql;
using WebApplication1.Models;


namespace WebApplication1.Controllers
{

    public partial class IPDPrescriptionController : Controller
    {

        /// <summary>
        /// Turns a possibly null value into text for a SQL parameter: null becomes the empty
        /// string, anything else its ToString result. AddWithValue with a null value would leave
        /// the parameter unsent and make the command fail, so the static values from Global are
        /// routed through here before binding.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// Replaces the saved significant-history rows of one patient with the posted list. Rows
        /// are first deleted by Recptid, then one tblSignificantHistoryprocessdetailsd row is
        /// inserted per item. Only failures of those per-item inserts turn the returned Data flag
        /// false. Every lookup, master insert or delete that throws is ignored.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertpasthistory([FromBody] List<Priscription> user)
        {
            bool col = false;
            bool insertfailed = false;
            // Today's date as culture-formatted short text, parsed back to a midnight DateTime and
            // written as zero-padded year-month-day text. For example, day 5 of month 3 comes out
            // with 03 and 05 as its month and day parts. The text, not a DateTime, is what gets
            // bound to @Date.
            string datetime = DateTime.Parse(DateTime.Now.ToShortDateString()).ToString("yyyy-MM-dd");
            string treatmentid = "";
            string regid = "";
            string doctorid = "";
            try
            {
                // Header values come only from the first item; later items' treatmentid,
                // Patietnautoid and doctorid are not read. An empty list makes the index throw,
                // the catch swallows it and the value stays the empty string.
                treatmentid = user[0].treatmentid.ToString();
            }
            catch
            {
            }
            if (treatmentid == "" || treatmentid == null)
            {
                treatmentid = "";
            }

            try
            {
                // regid is the key for both the delete and every insert below, so an empty or
                // missing Patietnautoid makes the delete target Recptid '' and the new rows carry
                // '' too.
                regid = user[0].Patietnautoid.ToString();
            }
            catch
            {
            }
            if (regid == "" || regid == null)
            {
                regid = "";
            }

            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch
            {
            }
            if (doctorid == "" || doctorid == null)
            {
                doctorid = "";
            }

            // The using declaration disposes the connection when the method returns. That covers
            // the paths where an exception skips one of the explicit Close calls below.
            string conn = _configuration.GetConnectionString("DatabaseConnection");
           
            using SqlConnection connn = new SqlConnection(conn);
            SqlCommand cmdd;

            try
            {
                // Deleting all rows of this patient first gives replace-all behaviour: posting the
                // same list twice leaves one copy of each row, not two. The delete runs as its own
                // command with no transaction around it, so rows removed here stay removed even if
                // the inserts below fail.
                string Result = "delete from tblSignificantHistoryprocessdetailsd where Recptid=@Recptid ";
                cmdd = new SqlCommand(Result, connn);
                cmdd.Parameters.AddWithValue("@Recptid", regid);
                // The connection starts closed. Later steps also close it after each insert, so
                // every command checks the state and opens it again before running.
                if (connn.State == System.Data.ConnectionState.Closed)
                {
                    connn.Open();
                }

                cmdd.ExecuteNonQuery();

            }
            catch
            {

            }

            // With an empty list the loop does nothing, so the call only clears the patient's rows
            // and returns Data true.
            for (int j = 0; j < user.Count; j++)
            {
                string dignosisname = "";

                string dignosisnameid = "";
                try
                {
                    // Chiefcomplaintnameid carries the master id of the chosen entry. The value
                    // "0" marks a name typed by the user that still has to be matched or added in
                    // tblSignificantHistory.
                    dignosisnameid = user[j].Chiefcomplaintnameid.ToString();
                }
                catch
                {
                }
                // The posted id is the default value stored as provisionaldiagnosisid. Only the
                // "0" branch below replaces it.
                string dingosisname2 = dignosisnameid.ToString();

                try
                {
                    // Any id other than "0", including an empty one from a missing field, skips
                    // the lookup and is stored exactly as posted.
                    if (dignosisnameid == "0")
                    {
                        try
                        {
                            dignosisname = user[j].Chiefcomplaintname.ToString();
                        }
                        catch
                        {
                        }
                        if (dignosisname == "" || dignosisname == null)
                        {
                            dignosisname = "";
                        }

                        try
                        {
                            // Finds an active (Status '0') master row whose dignosis text equals
                            // the typed name. If several match, only the first row returned is
                            // used.
                            string typesql1 = "Select id from tblSignificantHistory where dignosis=@dignosis and Status='0'";

                            if (connn.State == System.Data.ConnectionState.Closed)
                            {
                                connn.Open();
                            }
                            cmdd = new SqlCommand(typesql1, connn);
                            cmdd.Parameters.AddWithValue("@dignosis", dignosisname);
                            DataSet typeds = new DataSet();
                            SqlDataAdapter typesda = new SqlDataAdapter(cmdd);
                            typesda.Fill(typeds);
                            // No match means the name is new: it is inserted with Status '0' and
                            // then selected again to read the id the database assigned. For
                            // example, a typed name with no master row is inserted, the re-select
                            // returns its new id, say 17, and "17" is stored instead of "0".
                            if (typeds == null || typeds.Tables[0].Rows.Count == 0)
                            {
                                try
                                {
                                    string insert = "insert into tblSignificantHistory(dignosis,Status) values(@dignosis,'0')";
                                    cmdd = new SqlCommand(insert, connn);
                                    cmdd.Parameters.AddWithValue("@dignosis", dignosisname);
                                    if (connn.State == System.Data.ConnectionState.Closed)
                                    {
                                        connn.Open();
                                    }
                                    cmdd.ExecuteNonQuery();
                                    // Closing here is why the re-select below has to reopen the
                                    // connection.
                                    connn.Close();
                                }

                                catch
                                {
                                }

                                try
                                {
                                    string sql = "Select id from tblSignificantHistory where dignosis=@dignosis and Status='0'";

                                    if (connn.State == System.Data.ConnectionState.Closed)
                                    {
                                        connn.Open();
                                    }
                                    cmdd = new SqlCommand(sql, connn);
                                    cmdd.Parameters.AddWithValue("@dignosis", dignosisname);

                                    DataSet ds = new DataSet();
                                    SqlDataAdapter sda = new SqlDataAdapter(cmdd);
                                    sda.Fill(ds);


                                    // If the re-select finds nothing, for instance because the
                                    // insert threw, dingosisname2 keeps "0" and the detail row is
                                    // still written with that value.
                                    if (ds != null && ds.Tables[0].Rows.Count != 0)
                                    {
                                        dingosisname2 = ds.Tables[0].Rows[0]["id"].ToString();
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
                                    // The name already exists, so its first matching id is reused
                                    // and no master row is added. If reading the id column throws,
                                    // the catch stores "1" instead.
                                    dingosisname2 = typeds.Tables[0].Rows[0]["id"].ToString();

                                }
                                catch
                                {
                                    dingosisname2 = "1";
                                }

                            }


                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }

                try
                {



                    // Writes one detail row per item. The type column is always the literal 'OPD',
                    // FinancialYear comes from Global.Activesession and Status1 from
                    // Global.usermasterid, both turned into text by SqlText.
                    string insert = "insert into tblSignificantHistoryprocessdetailsd (Recptid,provisionaldiagnosisid,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@provisionaldiagnosisid,@Date,@doctorid,@FinancialYear,'OPD',@Status1)";

                    {
                        cmdd = new SqlCommand(insert, connn);
                        cmdd.Parameters.AddWithValue("@Recptid", regid);
                        cmdd.Parameters.AddWithValue("@provisionaldiagnosisid", dingosisname2);
                        cmdd.Parameters.AddWithValue("@Date", datetime);
                        cmdd.Parameters.AddWithValue("@doctorid", doctorid);
                        cmdd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                        cmdd.Parameters.AddWithValue("@Status1", SqlText(Global.usermasterid));
                       
                        if (connn.State == System.Data.ConnectionState.Closed)
                        {
                            connn.Open();
                        }
                        cmdd.ExecuteNonQuery();
                        connn.Close();
                    }
                }

                catch
                {
                    // A failure does not stop the loop. Later items are still inserted, and the
                    // rows already written stay in place.
                    insertfailed = true;
                }

            }


            // Data is true only when every per-item detail insert succeeded. With three items
            // where the second insert throws, items one and three are saved and Data is false.
            col = !insertfailed;

            // The anonymous object is serialized to JSON, where the default ASP.NET Core settings
            // write the property name as data.
            return Json(new
            {
                Data = col,

            });




        }

        /// <summary>
        /// Follows Insertpasthistory step for step, but uses tblHospitalization as the name master
        /// and tblHospitalizationprocessdetailsd as the detail table. A change to the flow in one
        /// method usually needs the same change in the other.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertallergieshistory([FromBody] List<Priscription> user)
        {
            bool col = false;
            bool insertfailed = false;
            string datetime = DateTime.Parse(DateTime.Now.ToShortDateString()).ToString("yyyy-MM-dd");
            string treatmentid = "";
            string regid = "";
            string doctorid = "";
            try
            {
                // As in the other actions, header values come from the first item only, and an
                // empty list leaves each of them as the empty string.
                treatmentid = user[0].treatmentid.ToString();
            }
            catch
            {
            }
            if (treatmentid == "" || treatmentid == null)
            {
                treatmentid = "";
            }

            try
            {
                regid = user[0].Patietnautoid.ToString();
            }
            catch
            {
            }
            if (regid == "" || regid == null)
            {
                regid = "";
            }

            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch
            {
            }
            if (doctorid == "" || doctorid == null)
            {
                doctorid = "";
            }

            // One connection serves the whole request and is disposed at method exit. Steps that
            // close it in between force the reopen checks that follow.
            string conn = _configuration.GetConnectionString("DatabaseConnection");
            
            using SqlConnection connn = new SqlConnection(conn);
            SqlCommand cmdd;

            try
            {
                // Clears this patient's tblHospitalizationprocessdetailsd rows so the posted list
                // becomes the full new set. The delete is not undone when later inserts fail.
                string Result = "delete from tblHospitalizationprocessdetailsd where Recptid=@Recptid ";
                cmdd = new SqlCommand(Result, connn);
                cmdd.Parameters.AddWithValue("@Recptid", regid);
                if (connn.State == System.Data.ConnectionState.Closed)
                {
                    connn.Open();
                }

                cmdd.ExecuteNonQuery();

            }
            catch
            {

            }

            // Each item goes through a name-to-id step and then one detail insert. Each item is
            // independent, so one bad item does not block the rest.
            for (int j = 0; j < user.Count; j++)
            {
                string dignosisname = "";

                string dignosisnameid = "";
                try
                {
                    dignosisnameid = user[j].Chiefcomplaintnameid.ToString();
                }
                catch
                {
                }
                string dingosisname2 = dignosisnameid.ToString();

                try
                {
                    // "0" in Chiefcomplaintnameid marks a typed name to match or add in
                    // tblHospitalization. Any other value is stored directly as
                    // provisionaldiagnosisid.
                    if (dignosisnameid == "0")
                    {
                        try
                        {
                            dignosisname = user[j].Chiefcomplaintname.ToString();
                        }
                        catch
                        {
                        }
                        if (dignosisname == "" || dignosisname == null)
                        {
                            dignosisname = "";
                        }

                        try
                        {
                            // Looks up an active (Status '0') tblHospitalization row by exact
                            // name. When the name is missing, the row is inserted with Status '0'
                            // and then read back for its id.
                            string typesql1 = "Select id from tblHospitalization where dignosis=@dignosis and Status='0'";

                            if (connn.State == System.Data.ConnectionState.Closed)
                            {
                                connn.Open();
                            }
                            cmdd = new SqlCommand(typesql1, connn);
                            cmdd.Parameters.AddWithValue("@dignosis", dignosisname);
                            DataSet typeds = new DataSet();
                            SqlDataAdapter typesda = new SqlDataAdapter(cmdd);
                            typesda.Fill(typeds);
                            if (typeds == null || typeds.Tables[0].Rows.Count == 0)
                            {
                                try
                                {
                                    string insert = "insert into tblHospitalization(dignosis,Status) values(@dignosis,'0')";
                                    cmdd = new SqlCommand(insert, connn);
                                    cmdd.Parameters.AddWithValue("@dignosis", dignosisname);
                                    if (connn.State == System.Data.ConnectionState.Closed)
                                    {
                                        connn.Open();
                                    }
                                    cmdd.ExecuteNonQuery();
                                    // After this close, the re-select below reopens the connection
                                    // before it runs.
                                    connn.Close();
                                }

                                catch
                                {
                                }

                                try
                                {
                                    string sql = "Select id from tblHospitalization where dignosis=@dignosis and Status='0'";

                                    if (connn.State == System.Data.ConnectionState.Closed)
                                    {
                                        connn.Open();
                                    }
                                    cmdd = new SqlCommand(sql, connn);
                                    cmdd.Parameters.AddWithValue("@dignosis", dignosisname);

                                    DataSet ds = new DataSet();
                                    SqlDataAdapter sda = new SqlDataAdapter(cmdd);
                                    sda.Fill(ds);


                                    // An empty re-select leaves the id at "0", and that value is
                                    // what gets stored.
                                    if (ds != null && ds.Tables[0].Rows.Count != 0)
                                    {
                                        dingosisname2 = ds.Tables[0].Rows[0]["id"].ToString();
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
                                    // Reuses the existing master id for a known name, or "1" when
                                    // reading the id column throws.
                                    dingosisname2 = typeds.Tables[0].Rows[0]["id"].ToString();

                                }
                                catch
                                {
                                    dingosisname2 = "1";
                                }

                            }


                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }

                try
                {



                    // Same column binding as the significant-history detail insert, including the
                    // literal type 'OPD'. Only this insert sets the failure flag.
                    string insert = "insert into tblHospitalizationprocessdetailsd (Recptid,provisionaldiagnosisid,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@provisionaldiagnosisid,@Date,@doctorid,@FinancialYear,'OPD',@Status1)";

                    {
                        cmdd = new SqlCommand(insert, connn);
                        cmdd.Parameters.AddWithValue("@Recptid", regid);
                        cmdd.Parameters.AddWithValue("@provisionaldiagnosisid", dingosisname2);
                        cmdd.Parameters.AddWithValue("@Date", datetime);
                        cmdd.Parameters.AddWithValue("@doctorid", doctorid);
                        cmdd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                        cmdd.Parameters.AddWithValue("@Status1", SqlText(Global.usermasterid));
                      
                        if (connn.State == System.Data.ConnectionState.Closed)
                        {
                            connn.Open();
                        }
                        cmdd.ExecuteNonQuery();
                        connn.Close();
                    }
                }

                catch
                {
                    insertfailed = true;
                }

            }


            // Reports false if any item's detail insert threw. Lookups and master inserts that
            // fail leave it untouched.
            col = !insertfailed;

            return Json(new
            {
                Data = col,

            });




        }






        /// <summary>
        /// Replaces this patient's medicine lines. Rows are deleted from
        /// tblreceptionmedicineopddetails by Recptid and from tblsendmedicinerequestforopd by
        /// Patientid. Then, for each item, the medicine and way-of-use names are resolved to master
        /// ids, and two rows are written: a detail row and a matching request row. Data turns false
        /// if either insert throws for any item.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertmedicinedetailsworking([FromBody] List<Priscription> user)
        {
            bool col = false;
            bool insertfailed = false;
            string datetime = DateTime.Parse(DateTime.Now.ToShortDateString()).ToString("yyyy-MM-dd");
            // Current time as 12-hour text with an AM/PM marker from the current culture. A clock
            // reading of 14:05 becomes 02:05 PM.
            string time = DateTime.Parse(DateTime.Now.ToShortTimeString()).ToString("hh:mm tt");
            string treatmentid = "";
            string regid = "";
            string doctorid = "";
            string admissionnotrequired = "1";
            try
            {
                treatmentid = user[0].treatmentid.ToString();
            }
            catch
            {
            }
            if (treatmentid == "" || treatmentid == null)
            {
                treatmentid = "";
            }

            try
            {
                regid = user[0].Patietnautoid.ToString();
            }
            catch
            {
            }
            if (regid == "" || regid == null)
            {
                regid = "";
            }

            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch
            {
            }
            if (doctorid == "" || doctorid == null)
            {
                doctorid = "";
            }

            string conn = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection cons = new SqlConnection(conn);
            SqlCommand cmd;

            try
            {
                // Rows removed by this delete and the next one stay removed, whatever happens in
                // the per-item loop.
                string Result = "delete from tblreceptionmedicineopddetails where Recptid=@Recptid ";
                cmd = new SqlCommand(Result, cons);
                cmd.Parameters.AddWithValue("@Recptid", regid);
                if (cons.State == System.Data.ConnectionState.Closed)
                {
                    cons.Open();
                }

                cmd.ExecuteNonQuery();

            }
            catch
            {

            }

            try
            {
                // The request table is keyed by Patientid rather than Recptid, but the same regid
                // value clears it.
                string Result = "delete from tblsendmedicinerequestforopd where Patientid=@Patientid ";
                cmd = new SqlCommand(Result, cons);
                cmd.Parameters.AddWithValue("@Patientid", regid);
                if (cons.State == System.Data.ConnectionState.Closed)
                {
                    cons.Open();
                }

                cmd.ExecuteNonQuery();

            }
            catch
            {

            }

            for (int j = 0; j < user.Count; j++)
            {
                // dignosisname1 ends up as the medicine id. It starts at "1", so a missing
                // Chiefcomplaintname2 leaves "1" as the id, while the value "0" asks for the typed
                // name in Chiefcomplaintname to be added to medicinemaster.
                string dignosisname1 = "1";



                // freequency3 and frequec2 stay "1" for every item. They fill Status3, Status2,
                // Status7 and Status6 in the inserts below.
                string freequency3 = "1";
                string freequency4 = "";
                string typeid = "";
                string dosageid = "";
                try
                {
                    freequency4 = user[j].Chiefcomplaintname.ToString();
                }
                catch
                {
                }
                try
                {
                    dignosisname1 = user[j].Chiefcomplaintname2.ToString();
                }
                catch
                {
                }
                // A new medicine name is always inserted first and only then looked up. Unlike the
                // history actions, there is no existence check before this insert.
                if (dignosisname1 == "0")
                {
                    try
                    {
                        string insert = "insert into medicinemaster (Medicinename,Status1,Status2,Status3,Status4,Status6,Status7) values(@Medicinename,'1','1','1','1','1','1')";
                        cmd = new SqlCommand(insert, cons);
                        cmd.Parameters.AddWithValue("@Medicinename", freequency4.ToString());
                        if (cons.State == System.Data.ConnectionState.Closed)
                        {
                            cons.Open();
                        }
                        cmd.ExecuteNonQuery();
                        cons.Close();
                    }
                    catch
                    {

                    }

                    try
                    {
                        // Reads back the Id of an active medicinemaster row with the typed name.
                        // When nothing matches, dignosisname1 stays "0" and that value is stored
                        // as the medicine id.
                        string typesql1 = "select Id,Medicinename from medicinemaster where Status='0' and Medicinename=@Medicinename";
                        if (cons.State == System.Data.ConnectionState.Closed)
                        {
                            cons.Open();
                        }
                        cmd = new SqlCommand(typesql1, cons);
                        cmd.Parameters.AddWithValue("@Medicinename", freequency4.ToString());
                        DataSet mainacc = new DataSet();
                        SqlDataAdapter typesda = new SqlDataAdapter(cmd);
                        typesda.Fill(mainacc);
                        if (mainacc != null && mainacc.Tables[0].Rows.Count != 0)
                        {
                            dignosisname1 = mainacc.Tables[0].Rows[0]["id"].ToString();
                        }

                    }


                    catch
                    {

                    }
                }

                try
                {
                    // Chiefcomplaintnameid2 is bound both as Disageid and as Status7 of the detail
                    // row, and as combinefields of the request row.
                    dosageid = user[j].Chiefcomplaintnameid2.ToString();
                }
                catch
                {
                }


                try
                {
                    typeid = user[j].Chiefcomplaintnameid.ToString();
                }
                catch
                {
                }

                string treatmentfield3 = "";
                try
                {
                    // Chiefcomplaintname1 is written unchanged as field3 of the detail row and as
                    // Status5 of the request row.
                    treatmentfield3 = user[j].Chiefcomplaintname1.ToString();
                }
                catch
                {
                }


                string dignosisname4 = "";
                try
                {
                    // Chiefcomplaintnameid1 holds a name, not an id. Its matching Feature_Id
                    // becomes the wayofuse value.
                    dignosisname4 = user[j].Chiefcomplaintnameid1.ToString();
                }
                catch
                {
                }
                string frequec1 = "";
                try
                {
                    // This lookup runs for every item, even when the name is empty. An empty
                    // Feature_name is then matched or inserted like any other text.
                    string typesql1 = "select Feature_Id,Feature_name from medicinefeature_master where Status='0' and Feature_name=@Feature_name";
                    if (cons.State == System.Data.ConnectionState.Closed)
                    {
                        cons.Open();
                    }
                    cmd = new SqlCommand(typesql1, cons);
                    cmd.Parameters.AddWithValue("@Feature_name", dignosisname4);
                    DataSet mainacc = new DataSet();
                    SqlDataAdapter typesda = new SqlDataAdapter(cmd);
                    typesda.Fill(mainacc);
                    // An unknown feature name is inserted and read back for its Feature_Id. If the
                    // read-back finds nothing, frequec1 stays empty and wayofuse is stored as ''.
                    if (mainacc == null || mainacc.Tables[0].Rows.Count == 0)
                    {
                        try
                        {
                            string insert = "insert into medicinefeature_master (Feature_name) values(@Feature_name)";
                            cmd = new SqlCommand(insert, cons);
                            cmd.Parameters.AddWithValue("@Feature_name", dignosisname4);
                            if (cons.State == System.Data.ConnectionState.Closed)
                            {
                                cons.Open();
                            }
                            cmd.ExecuteNonQuery();
                            cons.Close();
                        }
                        catch
                        {

                        }

                        try
                        {
                            string typesql11 = "select Feature_Id,Feature_name from medicinefeature_master where Status='0' and Feature_name=@Feature_name";
                            if (cons.State == System.Data.ConnectionState.Closed)
                            {
                                cons.Open();
                            }
                            cmd = new SqlCommand(typesql11, cons);
                            cmd.Parameters.AddWithValue("@Feature_name", dignosisname4);
                            DataSet mainaccss = new DataSet();
                            SqlDataAdapter typesda1 = new SqlDataAdapter(cmd);
                            typesda1.Fill(mainaccss);
                            if (mainaccss != null && mainaccss.Tables[0].Rows.Count != 0)
                            {
                                frequec1 = mainaccss.Tables[0].Rows[0]["Feature_Id"].ToString();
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
                            // A known name reuses the first matching Feature_Id. If reading that
                            // column throws, "1" is used instead.
                            frequec1 = mainacc.Tables[0].Rows[0]["Feature_Id"].ToString();
                        }
                        catch
                        {
                            frequec1 = "1";
                        }
                    }


                }


                catch
                {

                }
                // The Morning, Afternoon, Evening, Night and Anytime columns are always written as
                // "0". No item field feeds them.
                string morning = "0";
                string after = "0";
                string evening = "0";
                string night = "0";
                string anytime = "0";
                string frequec2 = "1";

                try
                {
                    // The detail row binds the medicine id, dosage id, today's date, the
                    // way-of-use id, the doctor, the static financial year, field3 and the user id
                    // in Status1. The type column is the literal 'OPD'.
                    string insert = "insert into tblreceptionmedicineopddetails (Recptid,medicineid,Disageid,Morning,Afternoon,Evening,Night,Anytime,Date,wayofuse,doctorid,FinancialYear,type,field3,Status1,Status3,Status7,Status6) values(@Recptid,@medicineid,@Disageid,@Morning,@Afternoon,@Evening,@Night,@Anytime,@Date,@wayofuse,@doctorid,@FinancialYear,'OPD',@field3,@Status1,@Status3,@Status7,@Status6)";

                    {
                        cmd = new SqlCommand(insert, cons);
                        cmd.Parameters.AddWithValue("@Recptid", regid);
                        cmd.Parameters.AddWithValue("@medicineid", dignosisname1);
                        cmd.Parameters.AddWithValue("@Disageid", dosageid);
                        cmd.Parameters.AddWithValue("@Morning", morning);
                        cmd.Parameters.AddWithValue("@Afternoon", after);
                        cmd.Parameters.AddWithValue("@Evening", evening);
                        cmd.Parameters.AddWithValue("@Night", night);
                        cmd.Parameters.AddWithValue("@Anytime", anytime);
                        cmd.Parameters.AddWithValue("@Date", datetime);
                        cmd.Parameters.AddWithValue("@wayofuse", frequec1);
                        cmd.Parameters.AddWithValue("@doctorid", doctorid);
                        cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                        cmd.Parameters.AddWithValue("@field3", treatmentfield3);
                        cmd.Parameters.AddWithValue("@Status1", SqlText(Global.usermasterid));
                        cmd.Parameters.AddWithValue("@Status3", freequency3);
                        cmd.Parameters.AddWithValue("@Status7", dosageid);
                        cmd.Parameters.AddWithValue("@Status6", frequec2);
                      
                        if (cons.State == System.Data.ConnectionState.Closed)
                        {
                            cons.Open();
                        }
                        cmd.ExecuteNonQuery();
                        cons.Close();
                    }
                }

                catch
                {
                    // Setting the flag lets the loop go on to the request insert and to the next
                    // items.
                    insertfailed = true;
                }



                try
                {
                    // The request row puts the medicine id in MedicineName and the doctor id in
                    // Doctorname. Status1, Status3 and MedicineQuantity are fixed at '1', and time
                    // carries the 12-hour text computed above.
                    string insert = "insert into tblsendmedicinerequestforopd (MedicineName,Doctorname,combinefields,Patientid,FinancialYear,Status2,Status5,Status7,Date,Status1,Status6,Status3,time,MedicineQuantity) values(@MedicineName,@Doctorname,@combinefields,@Patientid,@FinancialYear,@Status2,@Status5,@Status7,@Date,'1',@Status6,'1',@time,'1')";

                    {
                        cmd = new SqlCommand(insert, cons);
                        cmd.Parameters.AddWithValue("@MedicineName", dignosisname1);
                        cmd.Parameters.AddWithValue("@Doctorname", doctorid);
                        cmd.Parameters.AddWithValue("@combinefields", dosageid);
                        cmd.Parameters.AddWithValue("@Patientid", regid);
                        cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                        cmd.Parameters.AddWithValue("@Status2", freequency3.ToString());
                        cmd.Parameters.AddWithValue("@Status5", treatmentfield3);
                        cmd.Parameters.AddWithValue("@Status7", freequency3.ToString());
                        cmd.Parameters.AddWithValue("@Date", datetime);
                        cmd.Parameters.AddWithValue("@Status6", frequec2);
                        cmd.Parameters.AddWithValue("@time", time);
                     
                        if (cons.State == System.Data.ConnectionState.Closed)
                        {
                            cons.Open();
                        }
                        cmd.ExecuteNonQuery();
                        cons.Close();
                    }
                }

                catch
                {
                    // Both inserts feed the same flag, so Data is false if either one failed for
                    // any item.
                    insertfailed = true;
                }


            }
            col = !insertfailed;

            return Json(new
            {
                Data = col,

            });




        }


        /// <summary>
        /// Marks the patient's visit for the current financial year and refreshes the saved report,
        /// then adds entries to [19abdmpriscriptiondetailsdfi] the first time a 'Prescription'
        /// entry is missing. Every step swallows its own errors, so the reply is always Data true.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertremarkandnextappointment([FromBody] List<Priscription> user)
        {
            bool col = false;
            string datetime = DateTime.Parse(DateTime.Now.ToShortDateString()).ToString("yyyy-MM-dd");
            string time = DateTime.Parse(DateTime.Now.ToShortTimeString()).ToString("hh:mm tt");
            string treatmentid = "";
            string regid = "";
            string doctorid = "";
            string admissionnotrequired = "1";
            try
            {
                treatmentid = user[0].treatmentid.ToString();
            }
            catch
            {
            }
            if (treatmentid == "" || treatmentid == null)
            {
                treatmentid = "";
            }

            try
            {
                regid = user[0].Patietnautoid.ToString();
            }
            catch
            {
            }
            if (regid == "" || regid == null)
            {
                regid = "";
            }

            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch
            {
            }
            if (doctorid == "" || doctorid == null)
            {
                doctorid = "";
            }

            string conn = _configuration.GetConnectionString("DatabaseConnection");
           
            using SqlConnection cons = new SqlConnection(conn);
            SqlCommand cmd;
            string insertaddress = "";
            try
            {
                // The first item's Chiefcomplaintnameid is what gets written to the Address column
                // of tblopdtable.
                insertaddress = user[0].Chiefcomplaintnameid.ToString();
            }
            catch
            {
            }
            if (insertaddress == "" || insertaddress == null)
            {
                insertaddress = "";
            }


            string search1 = "";

            try
            {
                string sql = "";
                search1 = sql.ToString();

            }
            catch
            {

            }
            if (search1 == "" || search1 == null)
            {
                search1 = "";
            }


            try
            {
                {
                    // One tblopdtable row per Patientid and FinancialYear: the select decides
                    // between inserting a new row and updating the existing one.
                    string ipdtablesql = "select Patientid from tblopdtable where   Patientid=@Patientid and FinancialYear=@FinancialYear";
                    if (cons.State == System.Data.ConnectionState.Closed)
                    {
                        cons.Open();
                    }
                    cmd = new SqlCommand(ipdtablesql, cons);
                    cmd.Parameters.AddWithValue("@Patientid", regid);
                    cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                    DataSet ipdtableds = new DataSet();
                    SqlDataAdapter ipdtablesda = new SqlDataAdapter(cmd);
                    ipdtablesda.Fill(ipdtableds);
                    if (ipdtableds == null || ipdtableds.Tables[0].Rows.Count == 0)
                    {
                        try
                        {

                            // A first visit inserts Currenttime as today's date text, Patientname
                            // 'Self' and Status1 '1'.
                            string ipdtableinsert = "insert into tblopdtable(Patientid, Currenttime, FinancialYear, Patientname, Status1, Address) values(@Patientid, @Currenttime, @FinancialYear, 'Self', '1', @Address)";
                            cmd = new SqlCommand(ipdtableinsert, cons);
                            cmd.Parameters.AddWithValue("@Patientid", regid);
                            cmd.Parameters.AddWithValue("@Currenttime", datetime);
                            cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                            cmd.Parameters.AddWithValue("@Address", insertaddress.ToString());
                            if (cons.State == System.Data.ConnectionState.Closed)
                            {
                                cons.Open();
                            }
                            cmd.ExecuteNonQuery();
                            cons.Close();



                        }


                        catch
                        {


                        }
                    }
                    else
                    {

                        try
                        {

                            // A repeat call keeps the row and sets Finaldate to today, Status to
                            // '1' and Address to the posted value. Every row matching the patient
                            // and year is updated.
                            string ipdtableinsert = "update tblopdtable set Finaldate = @Finaldate, Status = '1',Address=@Address Where Patientid = @Patientid and FinancialYear = @FinancialYear";
                            cmd = new SqlCommand(ipdtableinsert, cons);
                            cmd.Parameters.AddWithValue("@Finaldate", datetime);
                            cmd.Parameters.AddWithValue("@Address", insertaddress);
                            cmd.Parameters.AddWithValue("@Patientid", regid);
                            cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                            if (cons.State == System.Data.ConnectionState.Closed)
                            {
                                cons.Open();
                            }
                            cmd.ExecuteNonQuery();
                            cons.Close();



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


            // pdfbyte receives the [20newrecord5] value of the reception row. That value is used
            // as patientautoid further down; it is not the one written to the pdfbyte column.
            string pdfbyte = "";
           
                try
                {
                    // Selects the reception detail row whose rep_detailid equals regid, whose
                    // remark is 'IPD' and whose year is the current one, joined to tblreception
                    // for voteridcard and pancard. Everything after this runs only when such a row
                    // exists.
                    string profilepersonalname = "select t1.voteridcard,t1.pancard,t.[20newrecord5],t.remark from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@rep_detailid and t.remark='IPD' and t.FinancialYear=@FinancialYear";
                    if (cons.State == System.Data.ConnectionState.Closed)
                    {
                        cons.Open();
                    }
                    cmd = new SqlCommand(profilepersonalname, cons);
                    cmd.Parameters.AddWithValue("@rep_detailid", regid);
                    cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                    DataSet ds = new DataSet();
                    SqlDataAdapter sda = new SqlDataAdapter(cmd);
                    sda.Fill(ds);
                    if (ds != null && ds.Tables[0].Rows.Count != 0)
                    {
                        string abhaaddress = ds.Tables[0].Rows[0]["voteridcard"].ToString();
                        string abhanumber = ds.Tables[0].Rows[0]["pancard"].ToString();
                        pdfbyte = ds.Tables[0].Rows[0]["20newrecord5"].ToString();


                    try
                    {

                        // The report call must come before the update below, because that update
                        // writes pdfbyteforsavetimepdf, a member read only after this call
                        // returns. A throw here is swallowed, and the update then stores whatever
                        // value pdfbyteforsavetimepdf holds at that point.
                        IPDPrescriptionreportnewreportsavetime(regid);
                    }
                    catch
                    {

                    }

                    try
                    {

                        // Stores the report text in the reception detail row for this id and year;
                        // SqlText turns a null value into ''.
                        string updatepdf = "Update tblreception_detail set pdfbyte=@pdfbyte where rep_detailid=@rep_detailid and FinancialYear=@FinancialYear";
                        cmd = new SqlCommand(updatepdf, cons);
                        cmd.Parameters.AddWithValue("@pdfbyte", SqlText(pdfbyteforsavetimepdf));
                        cmd.Parameters.AddWithValue("@rep_detailid", regid);
                        cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                        if (cons.State == System.Data.ConnectionState.Closed)
                        {
                            cons.Open();
                        }
                        cmd.ExecuteNonQuery();
                        cons.Close();

                    }
                    catch
                    {

                    }



           
                            // Only the existence of a 'Prescription' entry for this patientautoid
                            // and patientmasterid is checked. If it exists, neither insert runs;
                            // if it is missing, both a 'Prescription' and an 'OPConsultation'
                            // entry are added, so a repeat call writes no further rows.
                            try
                        {
                            DataSet datasql = new DataSet();
                            profilepersonalname = "select abhanumber from [19abdmpriscriptiondetailsdfi] where patientautoid=@patientautoid and patientmasterid=@patientmasterid and prescriptiontype='Prescription'";
                            if (cons.State == System.Data.ConnectionState.Closed)
                            {
                                cons.Open();
                            }
                            cmd = new SqlCommand(profilepersonalname, cons);
                            cmd.Parameters.AddWithValue("@patientautoid", pdfbyte);
                            cmd.Parameters.AddWithValue("@patientmasterid", regid);
                            datasql = new DataSet();
                            SqlDataAdapter sdafordatasql = new SqlDataAdapter(cmd);
                            sdafordatasql.Fill(datasql);
                            if (datasql == null || datasql.Tables[0].Rows.Count == 0)
                            {
                                try
                                {
                                    string insertdatasql = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid) values('Prescription',@addressnew,@abhanumber,@patientautoid,@patientmasterid)";
                                    cmd = new SqlCommand(insertdatasql, cons);
                                    // voteridcard is bound as addressnew and pancard as
                                    // abhanumber, together with the [20newrecord5] value and regid
                                    // as the two patient keys.
                                    cmd.Parameters.AddWithValue("@addressnew", abhaaddress);
                                    cmd.Parameters.AddWithValue("@abhanumber", abhanumber);
                                    cmd.Parameters.AddWithValue("@patientautoid", pdfbyte);
                                    cmd.Parameters.AddWithValue("@patientmasterid", regid);
                                    if (cons.State == System.Data.ConnectionState.Closed)
                                    {
                                        cons.Open();
                                    }
                                    cmd.ExecuteNonQuery();
                                    cons.Close();
                                }
                                catch
                                {
                                }

                                try
                                {
                                    // The second insert runs even if the first one threw, so it
                                    // can leave an 'OPConsultation' entry without a 'Prescription'
                                    // entry. A later call then finds no 'Prescription' entry and
                                    // adds both again.
                                    string insertdatasql = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid) values('OPConsultation',@addressnew,@abhanumber,@patientautoid,@patientmasterid)";
                                    cmd = new SqlCommand(insertdatasql, cons);
                                    cmd.Parameters.AddWithValue("@addressnew", abhaaddress);
                                    cmd.Parameters.AddWithValue("@abhanumber", abhanumber);
                                    cmd.Parameters.AddWithValue("@patientautoid", pdfbyte);
                                    cmd.Parameters.AddWithValue("@patientmasterid", regid);
                                    if (cons.State == System.Data.ConnectionState.Closed)
                                    {
                                        cons.Open();
                                    }
                                    cmd.ExecuteNonQuery();
                                    cons.Close();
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
                catch
                {
                }


            
            // Data is set to true whatever happened above, so the client cannot tell from the
            // reply whether any step failed.
            col = true;

            return Json(new
            {
                Data = col,

            });




        }

    }
}
