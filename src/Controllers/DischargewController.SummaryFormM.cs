/*
 * Builds the view model for the discharge summary page of the patient whose id is stored in the
 * session under "AutoPatientDischarge". Before touching the database it checks a shared static
 * status value; when that value is empty or "Ram", it expires a cookie, clears the session and
 * redirects to login. Otherwise it runs a series of parameterized SQL Server queries, each on its
 * own connection, and fills one Dischargeprocess object. That object receives section headings,
 * dropdown lists, a per-patient text record (assigned by two similar blocks, the later one last),
 * examination results and medicines. Most blocks swallow exceptions, so a failed query leaves its
 * property unset while the page still renders; the medicine query is the one that rethrows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class DischargewController : Controller
    {
        /// <summary>
        /// Returns the discharge view with a Dischargeprocess model, or a redirect to Home/Login
        /// when the status check below triggers. Property assignments happen in a fixed order, so
        /// when two blocks set the same property, the later assignment is what the view receives.
        /// </summary>
        public IActionResult DischargeIndex()
        {
            // This outer empty catch also absorbs the rethrow from the inner catch. If expiring
            // the cookie, clearing the session or building the redirect throws, execution falls
            // through and the page is built anyway.
            try
            {
                // The test reads a static member shared across all requests, not per-user session
                // data. An empty value or "Ram" both lead to the logout path, and the path itself
                // sets the value to "Ram", so it keeps matching on later calls until other code
                // changes it.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        // Appending the cookie with an empty value and an expiry one day in the
                        // past makes the browser delete its "EventChannel" cookie.
                        Response.Cookies.Append("EventChannel", "", new CookieOptions { Expires = DateTime.Now.AddDays(-1) });
                        Global.sessionstatusactiveandclose = "Ram";
                        // Clearing the session removes every key for this user, including
                        // "AutoPatientDischarge", before the redirect.
                        HttpContext.Session.Clear();
                        // Returning here skips all database work for this request.
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception)
                    {
                        // The rethrow only reaches the outer empty catch, so the exception does
                        // not leave the method.
                        throw;
                    }
                }
            }
            catch { }

            // This single object is the model handed to the view; each block below fills one or
            // more of its list properties.
            Dischargeprocess dischargeprocess = new Dischargeprocess();
            string queryString = "";
            // The connection string comes from the "DatabaseConnection" entry in configuration,
            // and every connection in this method uses it.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            // The session holds the patient id as a string; it is null when the key was never set.
            string patientidmaster = HttpContext.Session.GetString("AutoPatientDischarge");
            // pid substitutes an empty string for a missing id, so the parameterized queries send
            // '' and match no rows instead of failing on a null parameter value.
            string pid = patientidmaster ?? "";
            try
            {
                // Reads the heading rows of table a100 whose status1 is '0', leaves out the
                // placeholder head '....', and orders them by status so the view shows them in
                // that order.
                queryString = "select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' and Head!='....' order by status asc";
                var head = new List<Dischargeprocess>();
                // The using block disposes the connection at the end of the block, even when a
                // read throws and the catch below swallows the error.
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    // A freshly constructed SqlConnection is always Closed, so this check always
                    // opens it; the same pattern repeats for every connection in the method.
                    if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                    SqlCommand comm = new SqlCommand(queryString, conn);
                    // The reader walks the result set forward once, and each heading row becomes
                    // its own Dischargeprocess entry in the list.
                    SqlDataReader reader = comm.ExecuteReader();
                    while (reader.Read())
                    {
                        Dischargeprocess model = new Dischargeprocess();
                        // Convert.ToInt32 returns 0 for a null string, so a missing session id
                        // gives 0 on every row. A non-numeric id throws a FormatException, the
                        // catch below swallows it, and FillheadRecordipddischarge stays
                        // unassigned.
                        model.patientmasterid = Convert.ToInt32(patientidmaster);
                        // statushead takes status1, which the WHERE clause has already fixed to
                        // '0' for every row returned.
                        model.statushead = reader["status1"].ToString();
                        model.textheaddetails = reader["Head"].ToString();
                        head.Add(model);
                    }
                    // The list is assigned only after the loop finishes, so an exception during
                    // reading leaves the property without a partial list.
                    reader.Close();
                    dischargeprocess.FillheadRecordipddischarge = head;
                }
            }
            catch { }
            // The three dropdown sources come from helper methods on this controller; their
            // results are stored without further processing.
            dischargeprocess.ComDrredosagedropdown = filldosagenamedetailsd();
            dischargeprocess.ComDrrewayofuseddropdown = fillwayofuseddedetailsd();
            dischargeprocess.COmdropdownvitaldetailsd = fillvitaldetailsdnamedetailsd();
            // statuschange starts at "U" and is later set to "N" when the patient has no row in
            // tblpatientdischarge, or "U" when a row exists.
            string statuschange = "U";
            // The connection opened in this block serves only the tblpatientdischarge check; each
            // section query below opens its own nested connection.
            using (SqlConnection connectiona = new SqlConnection(connectionString))
            {
                var data1 = new List<Dischargeprocess>();
                // One model collects the text of every section for this patient; it is wrapped in
                // a one-item list at the end of the block.
                Dischargeprocess model = new Dischargeprocess();
                try
                {
                    // FORMAT with 'yyyy-M-dd' writes the month without a leading zero and the day
                    // with two digits; the formatted value is not read in this block.
                    queryString = "select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patientid";
                    if (connectiona.State == System.Data.ConnectionState.Closed) { connectiona.Open(); }
                    DataSet ds = new DataSet();
                    SqlCommand comm = new SqlCommand(queryString, connectiona);
                    // AddWithValue sends pid as a string parameter, so the id is never
                    // concatenated into the SQL text.
                    comm.Parameters.AddWithValue("@patientid", pid);
                    SqlDataAdapter da = new SqlDataAdapter(comm);
                    // Fill runs the query and loads the result into ds.Tables[0], opening and
                    // closing nothing itself because the connection is already open.
                    da.Fill(ds);
                    // When there are no rows the patient has no discharge record yet, which gives
                    // "N". If Fill throws, the catch leaves statuschange at its prior value.
                    if (ds is null || ds.Tables[0].Rows.Count == 0)
                    {
                        statuschange = "N";
                    }
                    else
                    {
                        statuschange = "U";
                    }
                }
                catch { }
                
                try
                {
                    // Joins the patient's diagnosis rows to their master text by id, drops empty
                    // texts, and de-duplicates them with DISTINCT.
                    queryString = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";
                    // Each section query gets its own connection, so a failure in one section
                    // cannot leave an open reader blocking the next.
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Each row overwrites the field, so after the loop it holds only the
                            // last row returned; two diagnoses leave just the second one.
                            model.txtdiagnosis = reader["diagnosis"].ToString();
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    // The procedure text comes from zzztblSURGICALPRO, matched on the
                    // patientdiagnosis column of the link table.
                    queryString = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            model.txtprocedure = reader["text"].ToString();
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    // Presenting complaints are symptom names from tblsymptionmaster, linked
                    // through the doctor-findings table by id.
                    queryString = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            model.txtpresentingcomplaints = reader["Symptiomname"].ToString();
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    // Investigation names from a1investigation are joined on investigationid for
                    // this patient, with empty names excluded.
                    queryString = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            model.txtinvestigation = reader["investigation"].ToString();
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    // This query and the ones after it share one pattern: a per-patient link table
                    // whose coursesinthehospotal column points at a master table holding the text
                    // in stattusofpatientcoursehospital.
                    queryString = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            model.txtcoursehospital = reader["stattusofpatientcoursehospital"].ToString();
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    // Family history uses the same column names as course in hospital but reads
                    // from the family-history pair of tables.
                    queryString = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            model.TXTFAMILYHISTORY = reader["stattusofpatientcoursehospital"].ToString();
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    // Fills the summary-of-investigation text from its own pair of tables; the
                    // column names are the same as in the previous sections.
                    queryString = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            model.txtsummaryofinvesti9 = reader["stattusofpatientcoursehospital"].ToString();
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    // Fills the course-in-hospital details text from the tables carrying the "10"
                    // suffix.
                    queryString = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            model.txtcoursehositaldetails10 = reader["stattusofpatientcoursehospital"].ToString();
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    // Fills the discharge summary text from the tables carrying the "11" suffix.
                    queryString = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            model.txtdischargesumary11 = reader["stattusofpatientcoursehospital"].ToString();
                        }
                        reader.Close();
                    }
                }
                catch { }
                // The list holds exactly one model, even when every section query failed or
                // returned no rows.
                data1.Add(model);
                dischargeprocess.Fillrecordpatientdischargedetails = data1;
            }
            try
            {
                var data = new List<Dischargeprocess>();
                // Joins the patient's examination results to tblcheckup and keeps only checkups
                // whose Status is '0'. The checkup id is aliased Symptomid and the name
                // SymptiomsName, and the code below reads those aliases.
                queryString = "select distinct t2.id as 'Symptomid' ,t2.Name as 'SymptiomsName',t.resulat  from tbldischagetonexaminationdetails t join tblcheckup t2 on(t.checkup=t2.id)   where  t2.Status='0' and t.patientid=@patientid";
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                    SqlCommand comm = new SqlCommand(queryString, conn);
                    comm.Parameters.AddWithValue("@patientid", pid);
                    SqlDataReader reader = comm.ExecuteReader();
                    while (reader.Read())
                    {
                        // Unlike the section text, each examination row becomes its own list
                        // entry, so the view receives one item per checkup result.
                        Dischargeprocess model = new Dischargeprocess();
                        model.txtvitalNamefinralvalues = reader["SymptiomsName"].ToString();
                        model.txtvitalresultvalues = reader["resulat"].ToString();
                        // A NULL id turns into an empty string, and Convert.ToInt32 throws on it;
                        // the catch below then leaves Fillvitalnamevalues unassigned for the whole
                        // request.
                        model.dropdownvitaldetailsd = Convert.ToInt32(reader["Symptomid"].ToString());
                        data.Add(model);
                    }
                    reader.Close();
                    // Assigned only after every row converts successfully.
                    dischargeprocess.Fillvitalnamevalues = data;
                }
            }
            catch { }
            // This block rebuilds the per-patient text record with the same queries plus condition
            // on discharge and final diagnosis. Its assignment at the end replaces the one-item
            // list set by the earlier block.
            using (SqlConnection connectionb = new SqlConnection(connectionString))
            {
                var data = new List<Dischargeprocess>();
                // Each field of this model starts with its default value, and the first
                // AppendDischargeEntry call for that field receives it.
                Dischargeprocess model = new Dischargeprocess();
                try
                {
                    // Same existence check as before; it recomputes statuschange from
                    // tblpatientdischarge for this connection.
                    queryString = "select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patientid";
                    if (connectionb.State == System.Data.ConnectionState.Closed) { connectionb.Open(); }
                    DataSet ds = new DataSet();
                    SqlCommand comm = new SqlCommand(queryString, connectionb);
                    comm.Parameters.AddWithValue("@patientid", pid);
                    SqlDataAdapter da = new SqlDataAdapter(comm);
                    da.Fill(ds);
                    // The outcome matches the earlier check unless the table changed between the
                    // two queries.
                    if (ds is null || ds.Tables[0].Rows.Count == 0)
                    {
                        statuschange = "N";
                    }
                    else
                    {
                        statuschange = "U";
                    }
                }
                catch { }
                try
                {
                    // Same diagnosis query as earlier; this time every returned row goes into the
                    // field instead of only the last one.
                    queryString = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // For each row, the field's current value and the new text go to
                            // DischargeController.AppendDischargeEntry, and its result is stored
                            // back. With two diagnoses, the helper runs twice: first with the
                            // initial value and the first text, then with that result and the
                            // second text.
                            model.txtdiagnosis = DischargeController.AppendDischargeEntry(model.txtdiagnosis, reader["diagnosis"].ToString());
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    queryString = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Procedure texts accumulate through the same helper, one call per
                            // distinct row.
                            model.txtprocedure = DischargeController.AppendDischargeEntry(model.txtprocedure, reader["text"].ToString());
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    queryString = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Presenting complaints accumulate row by row in the order the reader
                            // returns them; the query sets no ORDER BY.
                            model.txtpresentingcomplaints = DischargeController.AppendDischargeEntry(model.txtpresentingcomplaints, reader["Symptiomname"].ToString());
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    queryString = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Investigation names accumulate the same way; a section with no rows
                            // leaves the field at its initial value.
                            model.txtinvestigation = DischargeController.AppendDischargeEntry(model.txtinvestigation, reader["investigation"].ToString());
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    queryString = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Course-in-hospital texts accumulate through the helper, one call per
                            // row.
                            model.txtcoursehospital = DischargeController.AppendDischargeEntry(model.txtcoursehospital, reader["stattusofpatientcoursehospital"].ToString());
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    // The master column is cast to varchar(max) in both the select list and the
                    // filter, so DISTINCT and the != '' test compare it as varchar(max) text. The
                    // alias keeps the column name the reader looks up below.
                    queryString = "select Distinct cast (t1.conditiondischargemasted as Varchar(max)) as 'conditiondischargemasted' from a11atbldischargeconditionondischarge t inner join a11aconditionondischargemaster t1 on(t.conditionondischargeid=t1.id) where t.patientid=@patientid and cast (t1.conditiondischargemasted as Varchar(max))!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Condition on discharge is filled only in this block, so it is empty
                            // in the list built by the earlier block.
                            model.txtconditionondischarge = DischargeController.AppendDischargeEntry(model.txtconditionondischarge, reader["conditiondischargemasted"].ToString());
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    queryString = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Family history accumulates the same way as the other sections.
                            model.TXTFAMILYHISTORY = DischargeController.AppendDischargeEntry(model.TXTFAMILYHISTORY, reader["stattusofpatientcoursehospital"].ToString());
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    // Final diagnosis uses the same cast pattern as condition on discharge, and
                    // its alias starts with a capital S. SqlDataReader column lookup tries a
                    // case-sensitive match first and then a case-insensitive one, so the name used
                    // below matches either way.
                    queryString = "select Distinct  cast(t1.stattusofpatientcoursehospital as Varchar(max)) as 'Stattusofpatientcoursehospital' from tbldischargefinaltablefinaldiagnosisdetails t inner join tblfinaldiagnosisdetailsnew t1 on (t.coursesinthehospotal = t1.id) where t.patientid = @patientid and cast(t1.stattusofpatientcoursehospital as Varchar(max))!= ''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Final diagnosis also appears only in this second block.
                            model.TXTFINALDIAGNOSIS = DischargeController.AppendDischargeEntry(model.TXTFINALDIAGNOSIS, reader["Stattusofpatientcoursehospital"].ToString());
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    queryString = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Summary-of-investigation texts accumulate one call per row.
                            model.txtsummaryofinvesti9 = DischargeController.AppendDischargeEntry(model.txtsummaryofinvesti9, reader["stattusofpatientcoursehospital"].ToString());
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    queryString = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Course-in-hospital detail texts accumulate the same way.
                            model.txtcoursehositaldetails10 = DischargeController.AppendDischargeEntry(model.txtcoursehositaldetails10, reader["stattusofpatientcoursehospital"].ToString());
                        }
                        reader.Close();
                    }
                }
                catch { }
                try
                {
                    queryString = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed) { connection.Open(); }
                        SqlCommand command = new SqlCommand(queryString, connection);
                        command.Parameters.AddWithValue("@patientid", pid);
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Discharge summary texts accumulate the same way; this is the last
                            // section before the model is stored.
                            model.txtdischargesumary11 = DischargeController.AppendDischargeEntry(model.txtdischargesumary11, reader["stattusofpatientcoursehospital"].ToString());
                        }
                        reader.Close();
                    }
                }
                catch { }
                // As before, the list holds exactly one model regardless of how many sections
                // succeeded.
                data.Add(model);
                // This assignment comes after the earlier block's, so the view receives the
                // accumulated version of the record.
                dischargeprocess.Fillrecordpatientdischargedetails = data;
            }
            try
            {
                var data = new List<Dischargeprocess>();
                // Each medicine row joins medicinemaster for the name (aliased SymptiomsName) and
                // tbldosage for the dosage text. The inner joins drop any medicine whose medicine
                // id or dosage id has no match.
                queryString = "select distinct t2.id,t2.Medicinename as 'SymptiomsName',t3.Dosage,t.Status7,t.Status5,t.Status6   from tbldischagetmedicicaldetails t join medicinemaster t2 on(t.medicineid=t2.id) inner join tbldosage t3 on (t.Disageid=t3.id) where t.patientid=@patientid";
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                    SqlCommand comm = new SqlCommand(queryString, conn);
                    comm.Parameters.AddWithValue("@patientid", pid);
                    SqlDataReader reader = comm.ExecuteReader();
                    while (reader.Read())
                    {
                        // One list entry per medicine row, so the view can show them as a table.
                        Dischargeprocess model = new Dischargeprocess();
                        model.txtmedicienmastename = reader["SymptiomsName"].ToString();
                        model.txtdosagedetailsd = reader["Dosage"].ToString();
                        // Duration, route and frequency come from the Status7, Status5 and Status6
                        // columns, in that mapping.
                        model.txtDurationdetailsd = reader["Status7"].ToString();
                        model.txtroutedetails = reader["Status5"].ToString();
                        model.txtfrequencydetailsd = reader["Status6"].ToString();
                        data.Add(model);
                    }
                    reader.Close();
                    // Assigned after all rows are read, so a read error leaves the property unset.
                    dischargeprocess.FillMedicinenamevalues = data;
                }
            }
            catch { throw; }
            // The view receives whatever properties were filled; any block whose query failed
            // leaves its property at the default of Dischargeprocess.
            return View(dischargeprocess);
        }
    }
}
