/*
 * Saves the investigation, advice, past history and hospitalization/allergy lists of an OPD
 * prescription through four POST actions, each taking a JSON array of Priscription items. Each
 * action reads the patient and doctor ids from the first item and deletes that patient's existing
 * detail rows. It then splits each item's Chiefcomplaintname at its last hyphen into a name and a
 * code. It finds or creates a master row keyed by the full unsplit text, then inserts a detail row
 * that links the patient to that master id, so the master step must finish before the detail
 * insert. One SqlConnection per request is shared by every step and is opened and closed
 * repeatedly, which is why each step checks its state first. Each action returns be<bool> as JSON:
 * true once the loop ends, and false as soon as a detail insert throws, with earlier items already
 * saved.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionController : Controller
    {

        //-------------------------------Investigation--------------------------------------


        [HttpPost]
        public async Task<JsonResult> InsertInvestigatindetialsdworkind([FromBody] List<Priscription> user)
        {
            // result stays false until the loop finishes, so every early return below sends false.
            bool result = false;
            // Round-tripping through the short date string drops the time of day; the same
            // yyyy-MM-dd text is written on every row saved by this request.
            var date = DateTime.Parse(DateTime.Now.ToShortDateString()).ToString("yyyy-MM-dd");
            // Twelve-hour clock text with an AM/PM marker, such as 03:45 PM; the short time string
            // has already dropped the seconds.
            var time = DateTime.Parse(DateTime.Now.ToShortTimeString()).ToString("hh:mm tt");
            // All three ids come from the first item only, so values on later items are ignored.
            // An empty list or a null property leaves an id as an empty string instead of
            // throwing. With an empty list, the deletes still run with an empty patient id and the
            // action returns true.
            string treatmentid = "", pationtautoid = "", doctorautoid = "";
            try { treatmentid = user[0].treatmentid.ToString(); } catch { }
            if (treatmentid == "") { treatmentid = ""; }
            try { pationtautoid = user[0].Patietnautoid.ToString(); } catch { }
            if (pationtautoid == "") { pationtautoid = ""; }
            try { doctorautoid = user[0].doctorid.ToString(); } catch { }
            if (doctorautoid == "") { doctorautoid = ""; }
            // The using declaration on the connection disposes it when the action returns,
            // including on the early false returns inside the loop.
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection myconnection = new SqlConnection(connectionstring);
            // One command variable is reused; every step assigns a new SqlCommand to it before
            // adding parameters.
            SqlCommand mycommand;
            try
            {
                // Both investigation tables are cleared for this patient before the loop, because
                // an item can end up in either one depending on the radiology lookup, so saving
                // replaces the whole list. A failure here is swallowed and the inserts still run.
                string removequery = "delete from tblreceptiontestopddetails where Recptid=@Recptid ";
                mycommand = new SqlCommand(removequery, myconnection);
                mycommand.Parameters.AddWithValue("@Recptid", pationtautoid);
                // Open only when closed: Open on an already open SqlConnection throws, and the
                // insert steps close the connection after each row.
                if (myconnection.State == ConnectionState.Closed)
                    myconnection.Open();
                mycommand.ExecuteNonQuery();
            }
            catch { }
            try
            {
                // The radiology detail rows are keyed by Patientid rather than Recptid, but both
                // deletes use the same patient id taken from the first item.
                string removequery2 = "delete from tblopdrediologytable where Patientid=@Patientid ";
                mycommand = new SqlCommand(removequery2, myconnection);
                mycommand.Parameters.AddWithValue("@Patientid", pationtautoid);
                if (myconnection.State == ConnectionState.Closed)
                    myconnection.Open();
                mycommand.ExecuteNonQuery();

            }
            catch { }
            #region Investigation
            // Items are processed in order, and each one is resolved to a master id and then
            // written as one detail row.
            for (int p = 0; p < user.Count; p++)
            {
                #region Test
                // Crecords ends up holding the name part that is used if a new test_master row
                // must be created.
                string Crecords = "";

                try
                {
                    Crecords = user[p].Chiefcomplaintname.ToString();
                }
                catch { }
                // testid receives either the radiology master Id or the test_master Test_Id,
                // depending on which table matched.
                string testid = "";
                string combinecode = "";
                string combinerecord = "";
                try
                {
                    // combinerecord keeps the full unsplit text and is the key for both master
                    // lookups, so the same name sent with two different codes matches or creates
                    // two different master rows.
                    combinerecord = user[p].Chiefcomplaintname.ToString();

                }
                catch { }
                try
                {
                    // The pattern matches only a hyphen that has no further hyphen after it, so
                    // the split happens at the last hyphen: 'Blood Sugar-Fasting-123' gives 'Blood
                    // Sugar-Fasting' and '123'.
                    string[] split = System.Text.RegularExpressions.Regex.Split(user[p].Chiefcomplaintname.ToString(), "-(?=[^-]*$)");
                    Crecords = split[0];
                    // Text without a hyphen yields a single element, so the code stays empty.
                    combinecode = split.Length > 1 ? split[1] : "";
                }
                catch { }
                // With no code, the full text becomes the name. For 'Lipid Profile-', the split
                // gives 'Lipid Profile' and an empty code, and this branch restores the name to
                // 'Lipid Profile-'.
                if (combinecode == "")
                {
                    try
                    {
                        Crecords = user[p].Chiefcomplaintname.ToString();
                    }
                    catch { }

                }
                // A radiology name, as the update form lists the saved ones, goes back to the radiology table
                string type = "P";
                // Active radiology entries have Status '1' and are matched on the full text. Fill
                // opens and closes the connection itself when it is closed. A match switches the
                // item to type R and takes the first row's Id; any error leaves the item as type
                // P.
                try
                {
                    mycommand = new SqlCommand("select Id from tblradiologymaster where Status='1' and Radiology=@Radiology", myconnection);
                    mycommand.Parameters.AddWithValue("@Radiology", combinerecord);
                    DataSet dsr = new DataSet();
                    new SqlDataAdapter(mycommand).Fill(dsr);
                    if (dsr.Tables[0].Rows.Count != 0)
                    {
                        type = "R";
                        testid = dsr.Tables[0].Rows[0]["Id"].ToString();
                    }
                }
                catch { }
                // Only items not found in the radiology master are resolved against test_master;
                // the try statement is the body of this if.
                if (type == "P")
                try
                {
                    // Active tests have Status '0', unlike the radiology master's '1', and are
                    // matched on the same full text.
                    string query1 = "select Test_Id,Test_name from test_master where Status='0' and combinerecord=@combinerecord";
                    if (myconnection.State == ConnectionState.Closed)
                    {
                        myconnection.Open();
                    }
                    mycommand = new SqlCommand(query1, myconnection);
                    mycommand.Parameters.AddWithValue("@combinerecord", combinerecord.ToString());
                    DataSet dss = new DataSet();
                    SqlDataAdapter sda1 = new SqlDataAdapter(mycommand);
                    sda1.Fill(dss);
                    // When no test matches, one is created from the split name and code, with
                    // fixed remark '0', groupid '6' and zipsastatus 'N', and with the full text
                    // stored as combinerecord.
                    if (dss == null || dss.Tables[0].Rows.Count == 0)
                    {
                        try
                        {
                            string query = "insert into test_master(Test_name, remark, groupid, Status6, zipsastatus, interpetation, commentsd,abdmstcode,combinerecord)values(@Test_name, '0', '6', '', 'N', '', '',@abdmstcode,@combinerecord)";
                            mycommand = new SqlCommand(query, myconnection);
                            mycommand.Parameters.AddWithValue("@Test_name", Crecords.ToString());
                            mycommand.Parameters.AddWithValue("@abdmstcode", combinecode);
                            mycommand.Parameters.AddWithValue("@combinerecord", combinerecord);
                            if (myconnection.State == ConnectionState.Closed)
                            {
                                myconnection.Open();
                            }
                            mycommand.ExecuteNonQuery();
                            // Closing here is why the following select and the detail insert each
                            // reopen the connection when it is closed.
                            myconnection.Close();
                        }
                        catch { }
                        try
                        {
                            // The insert returns no key, so the new Test_Id is read back by the
                            // same full-text key; when several rows match, the first is used.
                            string query2 = "select Test_Id,Test_name from test_master where Status='0' and combinerecord=@combinerecord";
                            if (myconnection.State == ConnectionState.Closed)
                            {
                                myconnection.Open();
                            }
                            mycommand = new SqlCommand(query2, myconnection);
                            mycommand.Parameters.AddWithValue("@combinerecord", combinerecord.ToString());
                            DataSet ds = new DataSet();
                            SqlDataAdapter sda = new SqlDataAdapter(mycommand);
                            sda.Fill(ds);
                            if (ds != null && ds.Tables[0].Rows.Count != 0)
                            {
                                testid = ds.Tables[0].Rows[0]["Test_Id"].ToString();
                            }

                        }
                        catch { }
                    }
                    else
                    {
                        // An existing test reuses the first matching row's Test_Id without
                        // inserting anything.
                        testid = dss.Tables[0].Rows[0]["Test_Id"].ToString();
                    }
                }
                catch { }

                // testautoid is empty if the lookups and the insert all failed, and the detail
                // insert below still runs with it.
                string testautoid = testid.ToString();
                #endregion


                #region Histroy Table



                #region MedicineInsert
                // Type P items become OPD test rows with teststatus '3'. Type R items become
                // radiology rows with status '6'. Both store the date, time, doctor id and the
                // FinancialYear from Global.Activesession.
                if (type == "P")
                {

                    try
                    {
                        string medquery = "insert into tblreceptiontestopddetails (Recptid,testid,Date,doctorid,Time,FinancialYear,type,teststatus) values(@Recptid,@testid,@Date,@doctorid,@Time,@FinancialYear,'OPD','3')";
                        mycommand = new SqlCommand(medquery, myconnection);
                        mycommand.Parameters.AddWithValue("@Recptid", pationtautoid);
                        mycommand.Parameters.AddWithValue("@testid", testautoid);
                        mycommand.Parameters.AddWithValue("@Date", date);
                        mycommand.Parameters.AddWithValue("@doctorid", doctorautoid);
                        mycommand.Parameters.AddWithValue("@Time", time);
                        mycommand.Parameters.AddWithValue("@FinancialYear", $"{Global.Activesession}");
                        if (myconnection.State == ConnectionState.Closed)
                            myconnection.Open();
                        // If this insert throws, the action returns false at once: later items are
                        // not saved, and rows inserted for earlier items stay in place.
                        mycommand.ExecuteNonQuery();
                        myconnection.Close();
                    }
                    catch { return Json(new be<bool>(result)); }
                }
                else
                {
                    try
                    {
                        // RadilogyMasterid receives the tblradiologymaster Id found by the lookup,
                        // and the patient goes into Patientid, the column the earlier delete
                        // targets.
                        String querys = "insert into tblopdrediologytable (RadilogyMasterid,Patientid,Date,Doctorid,Time,FinancialYear,status) values(@RadilogyMasterid,@Patientid,@Date,@Doctorid,@Time,@FinancialYear,'6')";
                        mycommand = new SqlCommand(querys, myconnection);
                        mycommand.Parameters.AddWithValue("@RadilogyMasterid", testautoid);
                        mycommand.Parameters.AddWithValue("@Patientid", pationtautoid);
                        mycommand.Parameters.AddWithValue("@Date", date);
                        mycommand.Parameters.AddWithValue("@Doctorid", doctorautoid);
                        mycommand.Parameters.AddWithValue("@Time", time);
                        mycommand.Parameters.AddWithValue("@FinancialYear", $"{Global.Activesession}");
                        if (myconnection.State == ConnectionState.Closed)
                            myconnection.Open();
                        // A failure here returns false immediately, as in the test branch.
                        mycommand.ExecuteNonQuery();
                        myconnection.Close();
                    }
                    catch { return Json(new be<bool>(result)); }
                }
                #endregion

                #endregion

            }
            #endregion
            // Reached once the loop ends without a detail insert throwing. Swallowed errors in the
            // deletes or master lookups do not change this result.
            result = true;
            return Json(new be<bool>(result));
        }


        /// <summary>
        /// Replaces the patient's advice findings. It clears tblopddoctorfindingdetailsfood for the
        /// patient, then finds or creates a medicinelimit_master row for each item and links it
        /// with a new detail row. Unlike the other actions, a failed master insert also ends the
        /// action with false, and the detail row stores no doctor id or time.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> insertintoadvicepreventive([FromBody] List<Priscription> user)
        {
            

            bool result = false;
            // Only a date is written here, in the same yyyy-MM-dd text form; no time column is
            // filled.
            var date = DateTime.Parse(DateTime.Now.ToShortDateString()).ToString("yyyy-MM-dd");

            string treatmentid = "", pationtautoid = "", doctorautoid = "";
            try { treatmentid = user[0].treatmentid.ToString(); } catch { }
            if (treatmentid == "") { treatmentid = ""; }
            // The patient id keys both the delete and every detail row; an empty list or null
            // property leaves it empty.
            try { pationtautoid = user[0].Patietnautoid.ToString(); } catch { }
            if (pationtautoid == "") { pationtautoid = ""; }
            try { doctorautoid = user[0].doctorid.ToString(); } catch { }
            if (doctorautoid == "") { doctorautoid = ""; }
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection myconnection = new SqlConnection(connectionstring);
            SqlCommand mycommand;

            #region doctorpriscription Query
            try
            {
                // Deleting first makes the save replace the patient's whole findings list; a
                // failure is swallowed and the loop still runs.
                string removequery = "delete from tblopddoctorfindingdetailsfood where Patientid=@Patientid ";
                mycommand = new SqlCommand(removequery, myconnection);
                mycommand.Parameters.AddWithValue("@Patientid", pationtautoid);
                if (myconnection.State == ConnectionState.Closed)
                    myconnection.Open();
                mycommand.ExecuteNonQuery();

            }
            catch { }
            #endregion
            // Each item is resolved to a finding id and then written as one detail row, in list
            // order.
            for (int i = 0; i < user.Count; i++)
            {

                string fidnings = "";
                string drfid = "";
                string abdmstcode = "";
                string newcode = "";
                try
                {
                    // newcode keeps the full unsplit text and serves as the combinerecord key,
                    // while fidnings gets the name part and abdmstcode the text after the last
                    // hyphen.
                    newcode = user[i].Chiefcomplaintname.ToString();
                }
                catch { }
                try
                {
                    // Same last-hyphen split as for investigations: 'Vitamin D-Weekly-7' gives
                    // 'Vitamin D-Weekly' and '7'.
                    string[] split = System.Text.RegularExpressions.Regex.Split(user[i].Chiefcomplaintname.ToString(), "-(?=[^-]*$)");
                    fidnings = split[0];
                    abdmstcode = split.Length > 1 ? split[1] : "";
                }
                catch { }
                // With no code after the last hyphen, the full text becomes the finding name, so a
                // trailing hyphen is kept in the name.
                if (abdmstcode == "")
                {
                    try
                    {
                        fidnings = user[i].Chiefcomplaintname.ToString();
                    }
                    catch { }



                }


                #region Doctorfindings 

                try
                {
                    try
                    {

                        // Active findings have Status '0' and are matched on the full text, so the
                        // same name with a different code is a separate finding.
                        string myquery1 = "Select id from medicinelimit_master where combinerecord =@combinerecord and Status='0'";
                        if (myconnection.State == ConnectionState.Closed)
                        {
                            myconnection.Open();
                        }
                        mycommand = new SqlCommand(myquery1, myconnection);
                        mycommand.Parameters.AddWithValue("@combinerecord", newcode);
                        DataSet dss = new DataSet();
                        SqlDataAdapter sda1 = new SqlDataAdapter(mycommand);
                        sda1.Fill(dss);
                        // No match inserts a new finding with status '0', the split name and code,
                        // and the full text as combinerecord.
                        if (dss == null || dss.Tables[0].Rows.Count == 0)
                        {
                            try
                            {

                                string query = "insert into medicinelimit_master(Doctorfind,status,abdmstcode,combinerecord) values(@Doctorfind,'0',@abdmstcode,@combinerecord)";
                                mycommand = new SqlCommand(query, myconnection);
                                mycommand.Parameters.AddWithValue("@Doctorfind", fidnings);
                                mycommand.Parameters.AddWithValue("@abdmstcode", abdmstcode);
                                mycommand.Parameters.AddWithValue("@combinerecord", newcode);
                                if (myconnection.State == ConnectionState.Closed)
                                {
                                    myconnection.Open();
                                }
                                mycommand.ExecuteNonQuery();
                                // If this insert throws, the catch returns false for the whole
                                // action, unlike the other actions, which continue after a failed
                                // master insert.
                                myconnection.Close();

                            }
                            catch { return Json(new be<bool>(result)); }
                            try
                            {

                                // Reads the new row's id back by the same full-text key, taking
                                // the first match.
                                string query2 = "Select id from medicinelimit_master where combinerecord=@combinerecord  and Status='0'";
                                if (myconnection.State == ConnectionState.Closed)
                                {
                                    myconnection.Open();
                                }
                                mycommand = new SqlCommand(query2, myconnection);
                                mycommand.Parameters.AddWithValue("@combinerecord", newcode);
                                DataSet ds = new DataSet();
                                SqlDataAdapter sda = new SqlDataAdapter(mycommand);
                                sda.Fill(ds);
                                if (ds != null && ds.Tables[0].Rows.Count != 0)
                                {
                                    drfid = ds.Tables[0].Rows[0]["id"].ToString();
                                }

                            }
                            catch { }
                        }
                        else
                        {
                            try
                            {

                                // An existing finding reuses the first matching row's id; if
                                // reading that value throws, drfid falls back to "1".
                                drfid = dss.Tables[0].Rows[0]["id"].ToString();
                            }
                            catch
                            {
                                drfid = "1";
                            }
                        }
                    }
                    catch { }

                    try
                    {
                        // Font is always stored empty, and doctorfindid is empty if the lookup and
                        // the read-back both found nothing.
                        string medquery = "insert into tblopddoctorfindingdetailsfood (Patientid,doctorfindid,Font,date,FinancialYear) values(@Patientid,@doctorfindid,'',@date,@FinancialYear)";
                        mycommand = new SqlCommand(medquery, myconnection);
                        mycommand.Parameters.AddWithValue("@Patientid", pationtautoid);
                        mycommand.Parameters.AddWithValue("@doctorfindid", drfid);
                        mycommand.Parameters.AddWithValue("@date", date);
                        mycommand.Parameters.AddWithValue("@FinancialYear", $"{Global.Activesession}");
                        if (myconnection.State == ConnectionState.Closed)
                            myconnection.Open();
                        // A failed detail insert returns false, leaving earlier items' rows saved.
                        mycommand.ExecuteNonQuery();
                        myconnection.Close();
                    }
                    catch { return Json(new be<bool>(result)); }
                }
                catch { }
                #endregion

            }

            // True once all items have been written, including when the list was empty.
            result = true;
            return Json(new be<bool>(result));
        }


        //------------------------------Past History------------------------


        [HttpPost]
        public async Task<JsonResult> Insertpasthistory([FromBody] List<Priscription> user)
        {
            // Replaces the patient's past significant history with one
            // tblSignificantHistoryprocessdetailsd row per item. Each row points at a
            // tblSignificantHistory master row that is matched, or created, by the item's full
            // text.
            bool result = false;
            var date = DateTime.Parse(DateTime.Now.ToShortDateString()).ToString("yyyy-MM-dd");
            // The ids come from the first item only; an empty list leaves them empty, the delete
            // runs anyway, and the action returns true.
            string treatmentid = "", pationtautoid = "", doctorautoid = "";
            try { treatmentid = user[0].treatmentid.ToString(); } catch { }
            if (treatmentid == "") { treatmentid = ""; }
            try { pationtautoid = user[0].Patietnautoid.ToString(); } catch { }
            if (pationtautoid == "") { pationtautoid = ""; }
            try { doctorautoid = user[0].doctorid.ToString(); } catch { }
            if (doctorautoid == "") { doctorautoid = ""; }
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection myconnection = new SqlConnection(connectionstring);
            SqlCommand mycommand;
            try
            {
                // Clearing the patient's detail rows first means the posted list replaces whatever
                // was saved before; a failure is swallowed.
                string removequery = "delete from tblSignificantHistoryprocessdetailsd where Recptid=@Recptid ";
                mycommand = new SqlCommand(removequery, myconnection);
                mycommand.Parameters.AddWithValue("@Recptid", pationtautoid);
                if (myconnection.State == ConnectionState.Closed)
                    myconnection.Open();
                mycommand.ExecuteNonQuery();

            }
            catch { }

            // For each item the master id is resolved first, because the detail row stores it.
            for (int i = 0; i < user.Count; i++)
            {



                string dignosis = "";
                string disid = "";
                string abdmstcode = "";
                string combinerecord = "";
                try
                {
                    // combinerecord holds the full text and is the only key used to match master
                    // rows.
                    combinerecord = user[i].Chiefcomplaintname.ToString();

                }
                catch { }
                try
                {
                    // Splits at the last hyphen, so 'Asthma-Childhood-45' gives the name
                    // 'Asthma-Childhood' and the code '45'.
                    string[] split = System.Text.RegularExpressions.Regex.Split(user[i].Chiefcomplaintname.ToString(), "-(?=[^-]*$)");
                    dignosis = split[0];
                    abdmstcode = split.Length > 1 ? split[1] : "";
                }
                catch { }
                // With no code, the whole text is kept as the name.
                if (abdmstcode == "")
                {
                    try
                    {
                        dignosis = user[i].Chiefcomplaintname.ToString();
                    }
                    catch { }

                }

                #region Diagnosis Masters
                try
                {
                    if (dignosis == "")
                    {
                        dignosis = "";
                    }
                    try
                    {



                        // Active history entries have Status '0'; the lookup uses the full text,
                        // not the split name.
                        string myquery1 = "Select id from tblSignificantHistory where combinerecord=@combinerecord and Status='0'";
                        if (myconnection.State == ConnectionState.Closed)
                        {
                            myconnection.Open();
                        }
                        mycommand = new SqlCommand(myquery1, myconnection);
                        mycommand.Parameters.AddWithValue("@combinerecord", combinerecord);
                        DataSet dss = new DataSet();
                        SqlDataAdapter sda1 = new SqlDataAdapter(mycommand);
                        sda1.Fill(dss);
                        if (dss == null || dss.Tables[0].Rows.Count == 0)
                        {
                            try
                            {


                                // New entries store the name part in dignosis and the code in
                                // abdmstcode. A failed insert is swallowed, so the read-back finds
                                // nothing and disid stays empty.
                                string query = "insert into tblSignificantHistory(dignosis,Status,abdmstcode,combinerecord) values(@dignosis,'0',@abdmstcode,@combinerecord)";
                                mycommand = new SqlCommand(query, myconnection);
                                mycommand.Parameters.AddWithValue("@dignosis", dignosis);
                                mycommand.Parameters.AddWithValue("@abdmstcode", abdmstcode);
                                mycommand.Parameters.AddWithValue("@combinerecord", combinerecord);
                                if (myconnection.State == ConnectionState.Closed)
                                {
                                    myconnection.Open();
                                }
                                mycommand.ExecuteNonQuery();
                                myconnection.Close();

                            }
                            catch { }
                            try
                            {

                                // The insert returns no key, so the new id is read back by the
                                // same full-text key, first row first.
                                string query2 = "Select id from tblSignificantHistory where combinerecord=@combinerecord and Status='0'";
                                if (myconnection.State == ConnectionState.Closed)
                                {
                                    myconnection.Open();
                                }
                                mycommand = new SqlCommand(query2, myconnection);
                                mycommand.Parameters.AddWithValue("@combinerecord", combinerecord);
                                DataSet ds = new DataSet();
                                SqlDataAdapter sda = new SqlDataAdapter(mycommand);
                                sda.Fill(ds);
                                if (ds != null && ds.Tables[0].Rows.Count != 0)
                                {
                                    disid = ds.Tables[0].Rows[0]["id"].ToString();
                                }

                            }
                            catch { }
                        }
                        else
                        {
                            try
                            {
                                // An existing entry reuses the first matching id; if reading it
                                // throws, disid falls back to "1".
                                disid = dss.Tables[0].Rows[0]["id"].ToString();

                            }
                            catch
                            {
                                disid = "1";
                            }


                        }
                    }
                    catch { }


                    #endregion

                    #region Query to Insert SignificantHistory
                    try
                    {
                        // Each detail row stores the master id as provisionaldiagnosisid, the
                        // fixed type 'OPD', the FinancialYear from Global.Activesession, and
                        // Global.usermasterid in Status1.
                        string medquery = "insert into tblSignificantHistoryprocessdetailsd (Recptid,provisionaldiagnosisid,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@provisionaldiagnosisid,@Date,@doctorid,@FinancialYear,'OPD',@Status1)";
                        mycommand = new SqlCommand(medquery, myconnection);
                        mycommand.Parameters.AddWithValue("@Recptid", pationtautoid);
                        mycommand.Parameters.AddWithValue("@provisionaldiagnosisid", disid);
                        mycommand.Parameters.AddWithValue("@Date", date);
                        mycommand.Parameters.AddWithValue("@doctorid", doctorautoid);
                        mycommand.Parameters.AddWithValue("@FinancialYear", $"{Global.Activesession}");
                        mycommand.Parameters.AddWithValue("@Status1", $"{Global.usermasterid}");
                        if (myconnection.State == ConnectionState.Closed)
                            myconnection.Open();
                        // On failure the catch closes the connection before returning false, so
                        // earlier items stay saved and later ones are skipped.
                        mycommand.ExecuteNonQuery();
                        myconnection.Close();
                    }
                    catch { myconnection.Close(); return Json(new be<bool>(result)); }
                    #endregion
                }
                catch { }
            }
            // True once every item has been written, including when the list was empty.
            result = true;
            return Json(new be<bool>(result));
        }

        //------------------------Hospitalsation/Allergies and Adverse Drug Reactions-----


        [HttpPost]
        public async Task<JsonResult> Insertallergieshistory([FromBody] List<Priscription> user)
        {
            // Follows the past-history flow, but uses tblHospitalization as the master table and
            // tblHospitalizationprocessdetailsd as the detail table. On a failed detail insert it
            // returns false without closing the connection itself, leaving disposal to the using
            // declaration.
            bool result = false;
            var date = DateTime.Parse(DateTime.Now.ToShortDateString()).ToString("yyyy-MM-dd");
            // The ids come from the first item only; empty or null values become empty strings
            // instead of errors.
            string treatmentid = "", pationtautoid = "", doctorautoid = "";
            try { treatmentid = user[0].treatmentid.ToString(); } catch { }
            if (treatmentid == "") { treatmentid = ""; }
            try { pationtautoid = user[0].Patietnautoid.ToString(); } catch { }
            if (pationtautoid == "") { pationtautoid = ""; }
            try { doctorautoid = user[0].doctorid.ToString(); } catch { }
            if (doctorautoid == "") { doctorautoid = ""; }
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection myconnection = new SqlConnection(connectionstring);
            SqlCommand mycommand;
            try
            {
                // Clears the patient's hospitalization detail rows so that the posted list
                // replaces them; a failure is swallowed.
                string removequery = "delete from tblHospitalizationprocessdetailsd where Recptid=@Recptid ";
                mycommand = new SqlCommand(removequery, myconnection);
                mycommand.Parameters.AddWithValue("@Recptid", pationtautoid);
                if (myconnection.State == ConnectionState.Closed)
                    myconnection.Open();
                mycommand.ExecuteNonQuery();

            }
            catch { }

            // For each item the master id is resolved first, because the detail row stores it.
            for (int i = 0; i < user.Count; i++)
            {



                string dignosis = "";
                string disid = "";
                string abdmstcode = "";
                string combinerecord = "";
                try
                {
                    // combinerecord keeps the full text as the master key, so entries that differ
                    // only in their code stay separate.
                    combinerecord = user[i].Chiefcomplaintname.ToString();

                }
                catch { }
                try
                {
                    // Splits at the last hyphen only; text without a hyphen gives one element and
                    // an empty code.
                    string[] split = System.Text.RegularExpressions.Regex.Split(user[i].Chiefcomplaintname.ToString(), "-(?=[^-]*$)");
                    dignosis = split[0];
                    abdmstcode = split.Length > 1 ? split[1] : "";
                }
                catch { }
                // With no code, the full text, including any trailing hyphen, becomes the stored
                // name.
                if (abdmstcode == "")
                {
                    try
                    {
                        dignosis = user[i].Chiefcomplaintname.ToString();
                    }
                    catch { }


                }
                #region Diagnosis Masters
                try
                {
                    if (dignosis == "")
                    {
                        dignosis = "";
                    }
                    try
                    {



                        // Active hospitalization entries have Status '0' and are matched on the
                        // full text.
                        string myquery1 = "Select id from tblHospitalization where combinerecord=@combinerecord and Status='0'";
                        if (myconnection.State == ConnectionState.Closed)
                        {
                            myconnection.Open();
                        }
                        mycommand = new SqlCommand(myquery1, myconnection);
                        mycommand.Parameters.AddWithValue("@combinerecord", combinerecord);
                        DataSet dss = new DataSet();
                        SqlDataAdapter sda1 = new SqlDataAdapter(mycommand);
                        sda1.Fill(dss);
                        if (dss == null || dss.Tables[0].Rows.Count == 0)
                        {
                            try
                            {


                                // New entries get Status '0', the name in dignosis, the code in
                                // abdmstcode and the full text as combinerecord; an insert failure
                                // is swallowed.
                                string query = "insert into tblHospitalization(dignosis,Status,abdmstcode,combinerecord) values(@dignosis,'0',@abdmstcode,@combinerecord)";
                                mycommand = new SqlCommand(query, myconnection);
                                mycommand.Parameters.AddWithValue("@dignosis", dignosis);
                                mycommand.Parameters.AddWithValue("@abdmstcode", abdmstcode);
                                mycommand.Parameters.AddWithValue("@combinerecord", combinerecord);
                                if (myconnection.State == ConnectionState.Closed)
                                {
                                    myconnection.Open();
                                }
                                mycommand.ExecuteNonQuery();
                                myconnection.Close();

                            }
                            catch { }
                            try
                            {

                                // The new row's id is read back by the same key, because the
                                // insert does not return it.
                                string query2 = "Select id from tblHospitalization where combinerecord=@combinerecord and Status='0'";
                                if (myconnection.State == ConnectionState.Closed)
                                {
                                    myconnection.Open();
                                }
                                mycommand = new SqlCommand(query2, myconnection);
                                mycommand.Parameters.AddWithValue("@combinerecord", combinerecord);
                                DataSet ds = new DataSet();
                                SqlDataAdapter sda = new SqlDataAdapter(mycommand);
                                sda.Fill(ds);
                                if (ds != null && ds.Tables[0].Rows.Count != 0)
                                {
                                    disid = ds.Tables[0].Rows[0]["id"].ToString();
                                }

                            }
                            catch { }
                        }
                        else
                        {
                            try
                            {
                                // An existing entry reuses the first matching id, with "1" as the
                                // fallback if reading it throws.
                                disid = dss.Tables[0].Rows[0]["id"].ToString();

                            }
                            catch
                            {
                                disid = "1";
                            }


                        }
                    }
                    catch { }


                    #endregion

                    #region Query to Insert Hospitalization
                    try
                    {
                        // Each detail row stores the master id as provisionaldiagnosisid, the
                        // fixed type 'OPD', and Global.usermasterid in Status1.
                        string medquery = "insert into tblHospitalizationprocessdetailsd (Recptid,provisionaldiagnosisid,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@provisionaldiagnosisid,@Date,@doctorid,@FinancialYear,'OPD',@Status1)";
                        mycommand = new SqlCommand(medquery, myconnection);
                        mycommand.Parameters.AddWithValue("@Recptid", pationtautoid);
                        mycommand.Parameters.AddWithValue("@provisionaldiagnosisid", disid);
                        mycommand.Parameters.AddWithValue("@Date", date);
                        mycommand.Parameters.AddWithValue("@doctorid", doctorautoid);
                        mycommand.Parameters.AddWithValue("@FinancialYear", $"{Global.Activesession}");
                        mycommand.Parameters.AddWithValue("@Status1", $"{Global.usermasterid}");
                        if (myconnection.State == ConnectionState.Closed)
                            myconnection.Open();
                        // If this insert throws, the action returns false immediately, and items
                        // already inserted stay saved.
                        mycommand.ExecuteNonQuery();
                        myconnection.Close();
                    }
                    catch { return Json(new be<bool>(result)); }
                    #endregion
                }
                catch { }
            }


            // True once the loop ends without a detail insert throwing.
            result = true;
            return Json(new be<bool>(result));
        }







    }
}
