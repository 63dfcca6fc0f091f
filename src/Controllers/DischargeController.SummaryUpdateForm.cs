/*
 * Builds the view model for one patient's discharge summary update page and returns it to the
 * view. The patient id comes from the session. Work runs in fixed stages onto a single
 * Dischargeprocess model: a heading list from a100, four dropdown lists from helper methods, a
 * first pass of per-section summary text, the examination rows, a second summary pass that folds
 * every row through AppendDischargeEntry, and finally the medicine rows. Each stage runs its own
 * SQL on connections built from the DatabaseConnection string. Every stage but the medicine one
 * swallows its own exceptions, so a failed query leaves only its part of the model unset. Both
 * summary passes write the same model property, and the second runs later, so its list is the one
 * the view receives.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Data;
using WebApplication1.Models;
namespace WebApplication1.Controllers
{
    public partial class DischargeController : Controller
    {
        // Method to handle the Discharge Update process
        public IActionResult DischargeUpdateProcess()
        {
            // _Medical is the one model this method fills; each stage below attaches its results
            // to its own property, except the two summary passes, which share
            // Fillrecordpatientdischargedetails.
            Dischargeprocess _Medical = new Dischargeprocess();
            // sqlStatement is reused for every query in turn; each stage overwrites it just before
            // building its command, so at any point it holds the last query prepared.
            string sqlStatement = "";

            // Retrieve database connection string from configuration
            string databaseConnection = _configuration.GetConnectionString("DatabaseConnection");
            // The patient id is read as a string from session key AutoPatientDischargeupdate, and
            // nothing here checks it. If the key is missing the value is null, and every
            // parameterized query below then binds DBNull. Because an equality test against NULL
            // is never true, those stages return no rows rather than failing.
            string patientMasterid = HttpContext.Session.GetString("AutoPatientDischargeupdate");  
            // patienttransferid holds the same string as patientMasterid. The section and list
            // queries bind it, while the tblpatientdischarge lookups bind patientMasterid, so both
            // parameters always carry one value.
            string patienttransferid = patientMasterid;
            // Any failure in the heading stage, from the connection, the query or an id that does
            // not parse, is swallowed by the empty catch below, and the method goes on to the
            // dropdowns.
            try
            {
                // Heading query: keeps only rows whose status1 is '0' and whose Head is not the
                // literal '....', ordered by status so the headings reach the view in that
                // sequence. It has no parameter, so every patient gets the same headings.
                sqlStatement = "select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' and Head!='....' order by status asc";
                List<Dischargeprocess> Patientheaddetailsv3 = new List<Dischargeprocess>();
                using (SqlConnection con = new SqlConnection(databaseConnection))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sqlStatement, con);

                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        Dischargeprocess empp2 = new Dischargeprocess();
                        // Every heading row is stamped with the session patient id, so "57" gives
                        // 57 on each row. Convert.ToInt32 turns a null string into 0, but a
                        // non-numeric id throws FormatException here. The empty catch swallows
                        // that before the list is attached, leaving FillheadRecordipddischarge
                        // unassigned.
                        empp2.patientmasterid = Convert.ToInt32(patientMasterid);
                        // The WHERE clause limits status1 to '0', so statushead carries that value
                        // on every row; Head supplies the visible heading text. A NULL database
                        // value would become an empty string through ToString on DBNull.
                        empp2.statushead = dr["status1"].ToString();
                        empp2.textheaddetails = dr["Head"].ToString();


                        Patientheaddetailsv3.Add(empp2);

                    }
                    dr.Close();
                    // The list is attached only after every row has been read, so a failure
                    // partway through the loop leaves the property without even the rows read so
                    // far.
                    _Medical.FillheadRecordipddischarge = Patientheaddetailsv3;
                }

            }
            catch
            {

            }
            // The four dropdown helpers run outside any try here, so an exception from one of them
            // ends the action before any later stage runs.
            _Medical.ComDrremedicinedropdown = fillmedicinenamedetailsd();
            _Medical.ComDrredosagedropdown = filldosagenamedetailsd();
            _Medical.ComDrrewayofuseddropdown = fillwayofuseddedetailsd();
            _Medical.COmdropdownvitaldetailsd = fillvitaldetailsdnamedetailsd();
            // statusupdate records whether a tblpatientdischarge row exists for the patient: "N"
            // when the lookup returns no rows, "U" when it returns at least one. It starts as "U",
            // so it stays "U" if the lookup throws.
            string statusupdate = "U";
            // First summary pass: builds a single Dischargeprocess, emp, with one text value per
            // section and wraps it in a one-item list. The outer con serves only the
            // tblpatientdischarge lookup. Each section opens its own connection in a nested using,
            // so a failed section's connection is disposed before the next section starts.
            using (SqlConnection con = new SqlConnection(databaseConnection))
            {
                List<Dischargeprocess> Dischargeprocesss = new List<Dischargeprocess>();
 
                // emp is shared by every section of this pass, but each section's try writes only
                // its own field. A failed section therefore leaves its field at whatever a new
                // Dischargeprocess starts with, and the other fields are not affected.
                Dischargeprocess emp = new Dischargeprocess();
                try
                {
                    sqlStatement = "select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patientid";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    DataSet ds = new DataSet();
                    SqlCommand cmd = new SqlCommand(sqlStatement, con);
                    // The cast to object lets ?? choose DBNull.Value when the session id is null.
                    // AddWithValue infers the parameter type from the value, so a string id is
                    // sent as an nvarchar parameter.
                    cmd.Parameters.AddWithValue("@patientid", (object)patientMasterid ?? DBNull.Value);
                    SqlDataAdapter sda = new SqlDataAdapter(cmd);
                    // Fill loads the result into the DataSet's first table, and that table is
                    // created even when no rows match. The adapter leaves con open because it was
                    // already open.
                    sda.Fill(ds);
                    // Only the row count is compared against zero. For example, a patient with two
                    // discharge records still gets "U", and a patient with none gets "N".
                    if ((ds == null) || (ds.Tables[0].Rows.Count == 0))
                    {
                        statusupdate = "N";
                      
                    }
                    else
                    {
                     
                        statusupdate = "U";
                    }


                }
                catch
                {

                }
                try
                {
                    // Diagnosis section: joins the patient's discharge diagnosis links to
                    // tbldiagnosisprovisional by id and keeps non-empty texts, with DISTINCT
                    // removing repeats before the loop. The != '' filter also drops NULL texts,
                    // because a comparison with NULL is never true.
                    sqlStatement = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";

                    // Each section uses a fresh connection rather than con. A reader left open by
                    // a section that throws before dr.Close therefore never blocks the next
                    // section's command.
                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            // Each row overwrites the previous value, so only the last row read is
                            // kept. The query has no ORDER BY, so which distinct value ends up
                            // last is not fixed by the query. The same holds for every
                            // single-value section below in this block.
                            emp.txtdiagnosis = dr["diagnosis"].ToString();
                           
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    // Surgical procedure section: texts from zzztblSURGICALPRO matched through the
                    // discharge row's patientdiagnosis column, stored into txtprocedure.
                    sqlStatement = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            emp.txtprocedure = dr["text"].ToString();
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    // Presenting complaints section: symptom names from tblsymptionmaster matched
                    // through the patientdiagnosis column of the doctor-findings table.
                    sqlStatement = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            emp.txtpresentingcomplaints = dr["Symptiomname"].ToString();
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    // Investigation section: unlike the sections around it, this one joins on
                    // investigationid, and it feeds txtinvestigation.
                    sqlStatement = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            emp.txtinvestigation = dr["investigation"].ToString();
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    // Course-in-hospital section. This and the sections that follow it all read a
                    // column named stattusofpatientcoursehospital from different master tables,
                    // each joined through coursesinthehospotal, so only the table pair tells them
                    // apart when one is edited.
                    sqlStatement = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            emp.txtcoursehospital = dr["stattusofpatientcoursehospital"].ToString();
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
              
                try
                {
                    // Family history section, same shape as the one above, stored into
                    // TXTFAMILYHISTORY.
                    sqlStatement = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            emp.TXTFAMILYHISTORY = dr["stattusofpatientcoursehospital"].ToString();
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    // Summary-of-investigations section, same shape, stored into
                    // txtsummaryofinvesti9.
                    sqlStatement = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            emp.txtsummaryofinvesti9 = dr["stattusofpatientcoursehospital"].ToString();
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    // Detailed course-in-hospital section, same shape, stored into
                    // txtcoursehositaldetails10.
                    sqlStatement = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            emp.txtcoursehositaldetails10 = dr["stattusofpatientcoursehospital"].ToString();
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    // Discharge details section, stored into txtdischargesumary11. This pass has
                    // no condition-on-discharge or final-diagnosis section; those appear only in
                    // the second pass.
                    sqlStatement = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            emp.txtdischargesumary11 = dr["stattusofpatientcoursehospital"].ToString();
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // emp is added once, after all sections, so the list always holds exactly one
                // item, even when every section failed or found nothing.
                Dischargeprocesss.Add(emp);
                // The second pass assigns this same property again later in the method, so this
                // list is replaced before the view is returned.
                _Medical.Fillrecordpatientdischargedetails = Dischargeprocesss;
            }
            // Examination stage: produces one model row per distinct combination of checkup id,
            // checkup name and result for the patient, limited to checkups whose Status is '0'.
            try
            {
                List<Dischargeprocess> vitalnamevaluesv3 = new List<Dischargeprocess>();

                sqlStatement = "select distinct t2.id as 'Symptomid' ,t2.Name as 'SymptiomsName',t.resulat  from tbldischagetonexaminationdetails t join tblcheckup t2 on(t.checkup=t2.id)   where  t2.Status='0' and t.patientid=@patientid";
                using (SqlConnection con = new SqlConnection(databaseConnection))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sqlStatement, con);
                    cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        Dischargeprocess dis = new Dischargeprocess();
                        dis.txtvitalNamefinralvalues = dr["SymptiomsName"].ToString();
                        dis.txtvitalresultvalues = dr["resulat"].ToString();
                        // The checkup id is converted through its string form, so 12 becomes "12"
                        // and then 12. A value that does not parse would throw, and through the
                        // empty catch Fillvitalnamevalues would be left unassigned, including any
                        // rows already read.
                        dis.dropdownvitaldetailsd = Convert.ToInt32(dr["Symptomid"].ToString());
                        vitalnamevaluesv3.Add(dis);
                    }
                    dr.Close();
                    _Medical.Fillvitalnamevalues = vitalnamevaluesv3;
                }
            }
            catch
            {

            }
            //filpresenting complaints details
            using (SqlConnection con = new SqlConnection(databaseConnection))
            {
                // Second summary pass, with the same structure as the first. Each section here
                // folds every row into its field through AppendDischargeEntry instead of keeping
                // only the last row. This pass also adds the condition-on-discharge and
                // final-diagnosis sections.
                List<Dischargeprocess> ppc = new List<Dischargeprocess>();
                // empppc starts fresh, so nothing written to emp in the first pass carries over.
                // On the first row, each field's starting value is whatever a new Dischargeprocess
                // holds.
                Dischargeprocess empppc = new Dischargeprocess();
                try
                {
                    // The existence check runs again and sets statusupdate by the same rule,
                    // overwriting the value from the first pass.
                    sqlStatement = "select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patientid";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    DataSet ds = new DataSet();
                    SqlCommand cmd = new SqlCommand(sqlStatement, con);
                    cmd.Parameters.AddWithValue("@patientid", (object)patientMasterid ?? DBNull.Value);
                    SqlDataAdapter sda = new SqlDataAdapter(cmd);
                    sda.Fill(ds);
                    if ((ds == null) || (ds.Tables[0].Rows.Count == 0))
                    {
                        statusupdate = "N";

                    }
                    else
                    {
                        statusupdate = "U";
                    }


                }
                catch
                {

                }
                try
                {
                    // The query still has no ORDER BY, so the order in which distinct diagnoses
                    // are combined is not fixed and can differ between runs.
                    sqlStatement = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            // Each row's text is passed with the field's current value to
                            // AppendDischargeEntry, and the result is stored back. After the loop
                            // the field holds every distinct row folded in reader order: rows A
                            // then B give AppendDischargeEntry(AppendDischargeEntry(start, A), B).
                            empppc.txtdiagnosis = AppendDischargeEntry(empppc.txtdiagnosis, dr["diagnosis"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    sqlStatement = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            empppc.txtprocedure = AppendDischargeEntry(empppc.txtprocedure, dr["text"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    sqlStatement = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            empppc.txtpresentingcomplaints = AppendDischargeEntry(empppc.txtpresentingcomplaints, dr["Symptiomname"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    sqlStatement = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            empppc.txtinvestigation = AppendDischargeEntry(empppc.txtinvestigation, dr["investigation"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    sqlStatement = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            empppc.txtcoursehospital = AppendDischargeEntry(empppc.txtcoursehospital, dr["stattusofpatientcoursehospital"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    // Condition-on-discharge section, present only in this pass. The column is
                    // cast to varchar(max) both in the DISTINCT list and in the != '' test; if it
                    // is a legacy text or ntext column, SQL Server rejects DISTINCT and comparison
                    // on it uncast. The alias fixes the name the reader looks up.
                    sqlStatement = "select Distinct cast (t1.conditiondischargemasted as Varchar(max)) as 'conditiondischargemasted' from a11atbldischargeconditionondischarge t inner join a11aconditionondischargemaster t1 on(t.conditionondischargeid=t1.id) where t.patientid=@patientid and cast (t1.conditiondischargemasted as Varchar(max))!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            empppc.txtconditionondischarge = AppendDischargeEntry(empppc.txtconditionondischarge, dr["conditiondischargemasted"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    sqlStatement = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            empppc.TXTFAMILYHISTORY = AppendDischargeEntry(empppc.TXTFAMILYHISTORY, dr["stattusofpatientcoursehospital"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    // Final-diagnosis section, also only in this pass, using the same varchar(max)
                    // cast on both the selected column and the filter. The alias
                    // Stattusofpatientcoursehospital is the name read below.
                    sqlStatement = "select Distinct  cast(t1.stattusofpatientcoursehospital as Varchar(max)) as 'Stattusofpatientcoursehospital' from tbldischargefinaltablefinaldiagnosisdetails t inner join tblfinaldiagnosisdetailsnew t1 on (t.coursesinthehospotal = t1.id) where t.patientid = @patientid and cast(t1.stattusofpatientcoursehospital as Varchar(max))!= ''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            // In every section of both passes, each row is stored into its field
                            // as soon as it is read. A failure mid-loop therefore keeps the rows
                            // already combined, unlike the list stages, which attach their list
                            // only after their loop ends.
                            empppc.TXTFINALDIAGNOSIS = AppendDischargeEntry(empppc.TXTFINALDIAGNOSIS, dr["Stattusofpatientcoursehospital"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    sqlStatement = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            empppc.txtsummaryofinvesti9 = AppendDischargeEntry(empppc.txtsummaryofinvesti9, dr["stattusofpatientcoursehospital"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    sqlStatement = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            empppc.txtcoursehositaldetails10 = AppendDischargeEntry(empppc.txtcoursehositaldetails10, dr["stattusofpatientcoursehospital"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                try
                {
                    sqlStatement = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

                    using (SqlConnection conn = new SqlConnection(databaseConnection))
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                        cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);

                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            empppc.txtdischargesumary11 = AppendDischargeEntry(empppc.txtdischargesumary11, dr["stattusofpatientcoursehospital"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // Like emp, empppc is added once after all sections, so this list always has
                // exactly one item.
                ppc.Add(empppc);
                // This replaces the first pass's list on the same property, so the view receives
                // the folded AppendDischargeEntry results.
                _Medical.Fillrecordpatientdischargedetails = ppc;

            }
            // Medicine stage: the only stage whose catch passes the exception on instead of
            // swallowing it.
            try
            {
                List<Dischargeprocess> medicinenamevaluesv3 = new List<Dischargeprocess>();

                // The inner joins to medicinemaster and tbldosage leave out any prescription row
                // whose medicine or dosage id has no match. DISTINCT covers the whole selected
                // tuple: two identical entries for one medicine show once, while entries that
                // differ in duration, route or frequency both remain.
                sqlStatement = "select distinct t2.id,t2.combinerecord as 'SymptiomsName',t3.Dosage,t.Status7,t.Status5,t.Status6   from tbldischagetmedicicaldetails t join medicinemaster t2 on(t.medicineid=t2.id) inner join tbldosage t3 on (t.Disageid=t3.id) where t.patientid=@patientid";
                using (SqlConnection conna = new SqlConnection(databaseConnection))
                {
                    if (conna.State == ConnectionState.Closed)
                    {
                        conna.Open();
                    }
                    SqlCommand cmd = new SqlCommand(sqlStatement, conna);
                    cmd.Parameters.AddWithValue("@patientid", (object)patienttransferid ?? DBNull.Value);
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        Dischargeprocess dis = new Dischargeprocess();
                        // combinerecord is aliased SymptiomsName in the SQL, so the reader must be
                        // indexed by that alias, not by the source column name.
                        dis.txtmedicienmastename = dr["SymptiomsName"].ToString();
                        dis.txtdosagedetailsd = dr["Dosage"].ToString();
                        // Status7, Status5 and Status6 of the prescription row map to duration,
                        // route and frequency respectively. A NULL in any of them reaches the view
                        // as an empty string, because DBNull converts that way through ToString.
                        dis.txtDurationdetailsd = dr["Status7"].ToString();
                        dis.txtroutedetails = dr["Status5"].ToString();
                        dis.txtfrequencydetailsd = dr["Status6"].ToString();
                        medicinenamevaluesv3.Add(dis);
                    }
                    dr.Close();
                    // The list is attached only after all rows are read, and any failure rethrows,
                    // so the model never carries a partial medicine list.
                    _Medical.FillMedicinenamevalues = medicinenamevaluesv3;
                }
            }
            catch
            {
                // throw with no operand rethrows the caught exception with its original stack
                // trace intact.
                throw;
            }
            // The view is returned unless the medicine list fails to load; any other section that
            // failed shows as empty rather than as an error.
            return View(_Medical);
        }
    }
}
