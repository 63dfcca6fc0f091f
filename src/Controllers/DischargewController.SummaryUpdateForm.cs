/*
 * Assembles the discharge update form for the patient whose id is kept in session, reading every
 * value from SQL Server through one connection string from configuration. Control runs top to
 * bottom through independent blocks: a header list, four dropdown helpers, two passes of
 * per-section text lookups, a vitals list and a medicine list. Each block writes its own
 * properties on the one shared Dischargeprocess model, which is then handed to the view. Every
 * query in this method except the header query filters by the session id, passed as a parameter.
 * An earlier request must have stored that id in session; otherwise the patient queries run with
 * an empty id.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System.Data;
using System.Net.Mail;
using System.Text;
using WebApplication1.Models;


namespace WebApplication1.Controllers
{
    public partial class DischargewController : Controller
    {
        /// <summary>
        /// Builds the single view model for the discharge update form. Each section below is loaded
        /// on its own, and a failure in one section leaves only that section unset; a failure in
        /// the medicine list fails the request.
        /// </summary>
        public IActionResult DischargeUpdateProcess()
        {
            // The one model shared by every block below and passed to the view at the end. A block
            // sets only its own properties, so blocks can be reordered without affecting each
            // other's data.
            Dischargeprocess bind = new Dischargeprocess();
            // Reused as the SQL text holder by every block, so each block sets it immediately
            // before building its command.
            string squery = "";
            // Each block opens its own SqlConnection from this string and disposes it at the end
            // of its using, so no connection stays open from one block to the next.
            string cs = _configuration.GetConnectionString("DatabaseConnection");
            // Session.GetString returns null when the key is absent. In that case haid and
            // patientid both stay null, and the parameters below fall back to an empty string.
            string haid = HttpContext.Session.GetString("AutoPatientDischargeupdate");
            // Holds the same value as haid. Both names are used for the patient id parameter
            // below, so a change to one of them must be made to the other.
            string patientid = haid;
            try
            {
                // The header rows do not depend on the patient. Only a100 rows with status1 equal
                // to '0' and a Head other than the literal shown are read, sorted by status
                // ascending.
                squery = "select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' and Head!='....' order by status asc";
                List<Dischargeprocess> list = new List<Dischargeprocess>();
                using (SqlConnection cn = new SqlConnection(cs))
                {
                    if (cn.State == System.Data.ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    SqlCommand cmd = new SqlCommand(squery, cn);
                    SqlDataReader sdr = cmd.ExecuteReader();

                    // One header item is built per row, in the query's status order, and the view
                    // receives that order.
                    while (sdr.Read())
                    {
                        Dischargeprocess addlist = new Dischargeprocess();
                        // Convert.ToInt32 turns a null string into 0. A non-numeric session value
                        // throws FormatException, which the catch below absorbs, so the header
                        // list is left unassigned. The conversion runs once per row, so with no
                        // rows it never runs.
                        addlist.patientmasterid = Convert.ToInt32(haid);
                        // statushead takes status1, which the WHERE clause limits to values equal
                        // to '0'.
                        addlist.statushead = sdr["status1"].ToString();
                        addlist.textheaddetails = sdr["Head"].ToString();
                        list.Add(addlist);
                    }
                    sdr.Close();
                    // Assigned only after the loop finishes, so a failure while reading never
                    // leaves a partial header list on the model.
                    bind.FillheadRecordipddischarge = list;
                }
            }
            catch (Exception ex)
            {

            }
            // These four calls are not inside any try block in this method. Any exception they
            // raise is not caught here and ends the request.
            bind.ComDrremedicinedropdown = fillmedicinenamedetailsd();
            bind.ComDrredosagedropdown = filldosagenamedetailsd();
            bind.ComDrrewayofuseddropdown = fillwayofuseddedetailsd();
            bind.COmdropdownvitaldetailsd = fillvitaldetailsdnamedetailsd();
            string value = "U";
            using (SqlConnection cn = new SqlConnection(cs))
            {
                // list and hidegetvalues belong to this pass only. Every section below writes into
                // the same hidegetvalues object.
                List<Dischargeprocess> list = new List<Dischargeprocess>();
                Dischargeprocess hidegetvalues = new Dischargeprocess();
                try
                {
                    // FORMAT with 'yyyy-M-dd' writes the month without a leading zero and the day
                    // with two digits.
                    squery = "select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patientid";
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    DataSet dsrass = new DataSet();
                    SqlCommand cmdfiillmalasd = new SqlCommand(squery, cn);
                    // AddWithValue infers the parameter type from the .NET value. The id is
                    // therefore always sent as a string, and a missing session id becomes an empty
                    // string rather than a null parameter.
                    cmdfiillmalasd.Parameters.AddWithValue("@patientid", haid ?? "");
                    SqlDataAdapter daoasda = new SqlDataAdapter(cmdfiillmalasd);
                    daoasda.Fill(dsrass);
                    if (dsrass == null || dsrass.Tables[0].Rows.Count == 0)
                    {
                        value = "N";
                    }
                    else
                    {
                        value = "U";
                    }
                }
                catch { }
                // Each section has its own try. If one table or join fails, only its field is left
                // unset and the remaining sections still run.
                try
                {
                    // This section sets the pattern the later ones follow. A fresh connection runs
                    // a DISTINCT query that joins the patient's discharge rows to a master table
                    // for their text, and SQL drops rows with empty text.
                    squery = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";
                    {
                        // The section opens its own connection instead of reusing cn. A failure
                        // here therefore leaves cn untouched, and the next section starts with a
                        // new connection of its own.
                        using (SqlConnection cs1= new SqlConnection(cs))
                        {
                            if (cs1.State== ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read()) 
                            {
                                // Each row overwrites the field, so after the loop it holds only
                                // the last row's text. DISTINCT without ORDER BY leaves the row
                                // order to the server: for diagnoses "A" and "B", the field ends
                                // as one of them, not both.
                                hidegetvalues.txtdiagnosis= sd["diagnosis"].ToString();
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    // Procedures link through the patientdiagnosis column of
                    // tbldischargesurgicalprocedure to the text column of the procedure master.
                    squery = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // Follows the same last-row rule as the diagnosis section, so only
                                // one procedure is kept even when several are linked to the
                                // patient.
                                hidegetvalues.txtprocedure = sd["text"].ToString();
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    // Presenting complaints join patientdiagnosis to the symptom master and read
                    // Symptiomname, which must match the reader key below exactly as spelled.
                    squery = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                hidegetvalues.txtpresentingcomplaints= sd["Symptiomname"].ToString();
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    // Investigations join on investigationid, unlike the neighbouring sections,
                    // which join on patientdiagnosis or coursesinthehospotal.
                    squery = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                hidegetvalues.txtinvestigation = sd["investigation"].ToString();
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    // This section and the next three all read a column named
                    // stattusofpatientcoursehospital. Only the table pair in each query decides
                    // which model field receives the text.
                    squery = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                hidegetvalues.txtcoursehospital = sd["stattusofpatientcoursehospital"].ToString();
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    // Family history is read through the same column names as course in hospital,
                    // but from its own discharge and master tables.
                    squery = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                hidegetvalues.TXTFAMILYHISTORY= sd["stattusofpatientcoursehospital"].ToString();
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    // Summary of investigations has its own pair of tables. Its master column
                    // shares the name used in the two sections above.
                    squery = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                hidegetvalues.txtsummaryofinvesti9 = sd["stattusofpatientcoursehospital"].ToString();
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    // Course in hospital details are read from tables separate from the
                    // course-in-hospital section above, into a different field.
                    squery = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                hidegetvalues.txtcoursehositaldetails10 = sd["stattusofpatientcoursehospital"].ToString();
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    // The discharge details section writes txtdischargesumary11 and is the last
                    // section in this pass.
                    squery = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                hidegetvalues.txtdischargesumary11 = sd["stattusofpatientcoursehospital"].ToString();
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                // All sections end up on one object, which is wrapped in a one-element list for
                // the view.
                list.Add(hidegetvalues);
                bind.Fillrecordpatientdischargedetails = list;
            }
            try
            {
                List<Dischargeprocess> list1 = new List<Dischargeprocess>();
                // DISTINCT covers id, name and result together, so one checkup recorded with two
                // different results yields two items. Only checkups whose master Status is '0' are
                // listed.
                squery = "select distinct t2.id as 'Symptomid' ,t2.Name as 'SymptiomsName',t.resulat  from tbldischagetonexaminationdetails t join tblcheckup t2 on(t.checkup=t2.id)   where  t2.Status='0' and t.patientid=@patientid";
                    using (SqlConnection cn = new SqlConnection(cs))
                    {
                        if (cn.State == System.Data.ConnectionState.Closed)
                        {
                            cn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(squery, cn);
                        // This is the same patient id parameter as in the text sections, so vitals
                        // come from the same patient as the rest of the form.
                        cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                        SqlDataReader sdr = cmd.ExecuteReader();

                        while (sdr.Read())
                        {
                        Dischargeprocess addlist = new Dischargeprocess();
                        addlist.txtvitalNamefinralvalues = sdr["SymptiomsName"].ToString();
                        addlist.txtvitalresultvalues = sdr["resulat"].ToString();
                        // The id is converted through its string form: a column value of 7 becomes
                        // "7" and then 7. A non-numeric string throws FormatException, which the
                        // catch below absorbs, leaving the vitals list unassigned.
                        addlist.dropdownvitaldetailsd = Convert.ToInt32(sdr["Symptomid"].ToString());
                        list1.Add(addlist);
                    }
                        sdr.Close();
                    // This assignment sits inside the using and after the loop, so it runs only
                    // when the whole read succeeds.
                    bind.Fillvitalnamevalues = list1;
                    }
            }
            catch (Exception ex)
            {

            }
            // This second pass runs the status check and text sections again, but each field now
            // collects every row instead of keeping the last one. It also adds sections for
            // condition on discharge and final diagnosis.
            using (SqlConnection cn = new SqlConnection(cs))
            {
                List<Dischargeprocess> list = new List<Dischargeprocess>();
                // A new model object, so nothing gathered in the earlier pass carries over. Each
                // field starts at the model's default before its first append.
                Dischargeprocess hidegetvalues = new Dischargeprocess();
                try
                {
                    squery = "select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patientid";
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    DataSet dsrass = new DataSet();
                    SqlCommand cmdfiillmalasd = new SqlCommand(squery, cn);
                    cmdfiillmalasd.Parameters.AddWithValue("@patientid", haid ?? "");
                    SqlDataAdapter daoasda = new SqlDataAdapter(cmdfiillmalasd);
                    daoasda.Fill(dsrass);
                    if (dsrass == null || dsrass.Tables[0].Rows.Count == 0)
                    {
                        value = "N";
                    }
                    else
                    {
                        value = "U";
                    }
                }
                catch { }
                // This pass keeps the per-section try blocks, so a failing section still leaves
                // its field at its default while the others fill.
                try
                {
                    squery = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // AppendDischargeEntry receives the text built from earlier rows
                                // together with the current row, so every diagnosis row passes
                                // through it. How the entries are joined is decided inside that
                                // method.
                                hidegetvalues.txtdiagnosis = DischargeController.AppendDischargeEntry(hidegetvalues.txtdiagnosis, sd["diagnosis"].ToString());
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    squery = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // Procedures accumulate the same way, one AppendDischargeEntry
                                // call per distinct procedure text.
                                hidegetvalues.txtprocedure = DischargeController.AppendDischargeEntry(hidegetvalues.txtprocedure, sd["text"].ToString());
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    squery = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // Presenting complaints accumulate through the same helper,
                                // starting from the fresh object's default value.
                                hidegetvalues.txtpresentingcomplaints = DischargeController.AppendDischargeEntry(hidegetvalues.txtpresentingcomplaints, sd["Symptiomname"].ToString());
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    squery = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // With three investigations, the helper is called three times, and
                                // each call receives the result of the previous one.
                                hidegetvalues.txtinvestigation = DischargeController.AppendDischargeEntry(hidegetvalues.txtinvestigation, sd["investigation"].ToString());
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    squery = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // Course in hospital accumulates here, while the earlier pass kept
                                // only one row for the same field.
                                hidegetvalues.txtcoursehospital = DischargeController.AppendDischargeEntry(hidegetvalues.txtcoursehospital, sd["stattusofpatientcoursehospital"].ToString());
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    // Casting to varchar(max) gives DISTINCT and the != '' test an ordinary string
                    // type, because SQL Server rejects both on legacy text and ntext columns. The
                    // alias is the key the reader uses below.
                    squery = "select Distinct cast (t1.conditiondischargemasted as Varchar(max)) as 'conditiondischargemasted' from a11atbldischargeconditionondischarge t inner join a11aconditionondischargemaster t1 on(t.conditionondischargeid=t1.id) where t.patientid=@patientid and cast (t1.conditiondischargemasted as Varchar(max))!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // Condition on discharge is filled only in this pass.
                                hidegetvalues.txtconditionondischarge = DischargeController.AppendDischargeEntry(hidegetvalues.txtconditionondischarge, sd["conditiondischargemasted"].ToString());
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    squery = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // Family history accumulates across every distinct master text
                                // linked to the patient.
                                hidegetvalues.TXTFAMILYHISTORY = DischargeController.AppendDischargeEntry(hidegetvalues.TXTFAMILYHISTORY, sd["stattusofpatientcoursehospital"].ToString());
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    // The same cast is used here, aliased so the append below can read the column
                    // by that exact name.
                    squery = "select Distinct  cast(t1.stattusofpatientcoursehospital as Varchar(max)) as 'Stattusofpatientcoursehospital' from tbldischargefinaltablefinaldiagnosisdetails t inner join tblfinaldiagnosisdetailsnew t1 on (t.coursesinthehospotal = t1.id) where t.patientid = @patientid and cast(t1.stattusofpatientcoursehospital as Varchar(max))!= ''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // Final diagnosis is filled only in this pass.
                                hidegetvalues.TXTFINALDIAGNOSIS = DischargeController.AppendDischargeEntry(hidegetvalues.TXTFINALDIAGNOSIS, sd["Stattusofpatientcoursehospital"].ToString());
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    squery = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // Summary of investigations accumulates one entry per distinct
                                // text.
                                hidegetvalues.txtsummaryofinvesti9 = DischargeController.AppendDischargeEntry(hidegetvalues.txtsummaryofinvesti9, sd["stattusofpatientcoursehospital"].ToString());
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    squery = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // Course in hospital details accumulate here in the same way.
                                hidegetvalues.txtcoursehositaldetails10 = DischargeController.AppendDischargeEntry(hidegetvalues.txtcoursehositaldetails10, sd["stattusofpatientcoursehospital"].ToString());
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                try
                {
                    squery = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    {
                        using (SqlConnection cs1 = new SqlConnection(cs))
                        {
                            if (cs1.State == ConnectionState.Closed)
                            {
                                cs1.Open();
                            }
                            SqlCommand cmd = new SqlCommand(squery, cs1);
                            cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                            SqlDataReader sd = cmd.ExecuteReader();
                            while (sd.Read())
                            {
                                // Discharge details are the last accumulated section before the
                                // object is placed in the list.
                                hidegetvalues.txtdischargesumary11 = DischargeController.AppendDischargeEntry(hidegetvalues.txtdischargesumary11, sd["stattusofpatientcoursehospital"].ToString());
                            }
                            sd.Close();
                        }
                    }
                }
                catch { }
                // This assignment follows the one in the earlier pass, so the list the view
                // receives is this accumulated one.
                list.Add(hidegetvalues);
                bind.Fillrecordpatientdischargedetails = list;
            }
            try
            {
                {
                    List<Dischargeprocess> list2 = new List<Dischargeprocess>();
                    // The inner join to tbldosage keeps only medicine rows whose Disageid matches
                    // a dosage. DISTINCT includes the medicine id, so two rows for one medicine
                    // that differ in dosage, duration, route or frequency both appear.
                    squery = "select distinct t2.id,t2.Medicinename as 'SymptiomsName',t3.Dosage,t.Status7,t.Status5,t.Status6   from tbldischagetmedicicaldetails t join medicinemaster t2 on(t.medicineid=t2.id) inner join tbldosage t3 on (t.Disageid=t3.id) where t.patientid=@patientid";
                    using (SqlConnection cn = new SqlConnection(cs))
                    {
                        if (cn.State == System.Data.ConnectionState.Closed)
                        {
                            cn.Open();
                        }
                        SqlCommand cmd = new SqlCommand(squery, cn);
                        cmd.Parameters.AddWithValue("@patientid", patientid ?? "");
                        SqlDataReader sdr = cmd.ExecuteReader();

                        // Each medicine row becomes its own model item, unlike the text sections,
                        // which write into a single object.
                        while (sdr.Read())
                        {
                            Dischargeprocess addlist = new Dischargeprocess();
                            // SymptiomsName here is the alias given to Medicinename in the query,
                            // not a symptom field.
                            addlist.txtmedicienmastename = sdr["SymptiomsName"].ToString();
                            addlist.txtdosagedetailsd = sdr["Dosage"].ToString();
                            // Status7 maps to duration, Status5 to route and Status6 to frequency,
                            // so a change to the query's column list must keep these keys.
                            addlist.txtDurationdetailsd = sdr["Status7"].ToString();
                            addlist.txtroutedetails = sdr["Status5"].ToString();
                            addlist.txtfrequencydetailsd = sdr["Status6"].ToString();
                            list2.Add(addlist);
                        }
                        sdr.Close();
                        // As with vitals, the medicine list is assigned only after every row has
                        // been read. A failure mid-read fails the request.
                        bind.FillMedicinenamevalues = list2;
                    }
                }
            }
            catch (Exception ex)
            {
                // throw without an argument rethrows the same exception with its original stack
                // trace, so the request ends before View(bind) runs.
                throw;
            }
            // The model is returned unless the medicine list fails; any other section that
            // failed reaches the view as a null list or empty field.
            return View(bind);
       
        }

      
    }
    }
