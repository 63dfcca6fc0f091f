/*
 * Gathers everything the discharge summary page shows for one patient and hands it to the view as
 * a single Dischargeprocess model. The patient id comes from session state and is shared by every
 * lookup. The action first loads the list of heading rows and the dropdown sources. It then reads
 * the saved discharge record and each summary section, in two passes over the same tables. The
 * examination results and the medicine list come last, and the filled model is returned through
 * View. Every step writes into the shared model r and reuses one query string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Data.SqlClient;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
        /// <summary>
        /// Represents the controller responsible for handling discharge-related operations.
        /// </summary>
        /// <remarks>This controller manages operations related to patient discharge, including retrieving
        /// discharge details, medication information, and vital signs. It ensures that the user session is valid before
        /// accessing discharge-related data.</remarks>
        public partial class DischargeController : Controller
        {
            /// <summary>
            /// Builds the discharge summary view model for the patient id held in the
            /// "AutoPatientDischarge" session key. Each lookup runs in its own try block with an
            /// empty catch, so a failing query leaves its part of the model unset and the page
            /// still renders with whatever the other lookups loaded. A failure in the medicine
            /// list fails the request.
            /// </summary>
            public IActionResult DischargeProcess()
            {
                // r is the single model that every step below writes into and that View receives
                // at the end. A step that fails or finds no rows leaves its property as the
                // Dischargeprocess constructor left it.
                Dischargeprocess r = new Dischargeprocess();
                // The text is reassigned before each command is built. A SqlCommand takes the text
                // at construction, so a later reassignment does not change a command that was
                // already made.
                String query = "";
                var connectionString = _configuration.GetConnectionString("DatabaseConnection");
                // GetString returns null when the session has no "AutoPatientDischarge" entry.
                // That null flows into the Convert call in the head loop and into the ?? ""
                // fallbacks on every query parameter.
                String pidsessionnodischargeprocess = HttpContext.Session.GetString("AutoPatientDischarge");
                // Holds the same string reference as the variable above. The discharge-record
                // lookups and the head rows use the first name, and the section, examination and
                // medicine queries use this one.
                String pidsessionnondischargevalue = pidsessionnodischargeprocess;
                try
                {
                    // The query has no parameters, so the same head rows come back for every
                    // patient. Only the patientmasterid set in the loop ties them to the session
                    // patient. Rows with status1 '0' are kept, except the one whose Head equals
                    // the four-dot literal.
                    query = @"select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' and Head!='....' order by status asc";

                    // Rows collect in this local list, which is assigned to the model only after
                    // the loop ends. A failure partway through therefore leaves
                    // FillheadRecordipddischarge unset rather than half filled.
                    List<Dischargeprocess> processdttablehead = new List<Dischargeprocess>();
                    using (SqlConnection conn = new SqlConnection(connectionString))
                    {
                        // A ConnectionState value of 0 is Closed. A newly constructed
                        // SqlConnection is closed, so Open runs every time. The same check recurs
                        // in each block below.
                        if (Convert.ToInt16(conn.State) == 0)
                        {
                            conn.Open();
                        }
                        SqlCommand com = new SqlCommand(query, conn);
                        // The reader is not in a using block and is closed explicitly below. If a
                        // row throws, disposing the connection at the end of the using block
                        // closes the reader with it.
                        SqlDataReader rd = com.ExecuteReader();
                        while (rd.Read())
                        {
                            Dischargeprocess obj = new Dischargeprocess();
                            // Convert.ToInt32 returns 0 for a null string, so a missing session
                            // entry gives every row patientmasterid 0. Non-numeric text throws
                            // FormatException on the first row, the empty catch swallows it, and
                            // no head rows reach the model. Text such as "42" becomes 42 on each
                            // row.
                            obj.patientmasterid = Convert.ToInt32(pidsessionnodischargeprocess);
                            // Under the WHERE filter, every row's status1 compares equal to '0',
                            // so this property carries that same value on each entry.
                            obj.statushead = rd["status1"].ToString();
                            obj.textheaddetails = rd["Head"].ToString();
                            processdttablehead.Add(obj);
                        }
                        rd.Close();
                        // This runs after the reader is closed but inside the using block, so the
                        // connection is still open when the list is assigned.
                        r.FillheadRecordipddischarge = processdttablehead;
                    }
                }
                catch
                {

                }
                // These five helper calls sit outside any try block. An exception from any of them
                // escapes the action and the page does not render. They run after the head rows
                // and before any discharge-record lookup.
                r.comboboxwayofusedworking = bindUsingwayofusedfinalmedicine();
                r.ComDrremedicinedropdown = fillmedicinenamedetailsd();
                r.ComDrredosagedropdown = filldosagenamedetailsd();
                r.ComDrrewayofuseddropdown = fillwayofuseddedetailsd();
                r.COmdropdownvitaldetailsd = fillvitaldetailsdnamedetailsd();
                // Starts as "U". Each tblpatientdischarge check below sets it to "N" when the
                // patient has no discharge row and to "U" when one exists. A check that throws
                // leaves the previous value in place.
                String status = "U";
                // Only the tblpatientdischarge query uses conni. Every section lookup in this
                // block opens its own connection, so conni stays open until this using block ends.
                using (SqlConnection conni = new SqlConnection(connectionString))
                {

                    // This list only ever holds one element, obj2, whose fields carry all the
                    // section texts.
                    List<Dischargeprocess> processdttablebinddischargerecordid = new List<Dischargeprocess>();
                    // The section loops below write into obj2. A section with no rows, or whose
                    // query throws, leaves its field at the value the constructor gave it.
                    Dischargeprocess obj2 = new Dischargeprocess();
                    try
                    {
                        // Only the number of rows returned is used below. The FORMAT pattern pads
                        // the day to two digits but leaves the month unpadded.
                        query = @"select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patienthid";
                        if (Convert.ToInt16(conni.State) == 0)
                        {
                            conni.Open();
                        }
                        DataSet ds = new DataSet();
                        SqlCommand cmd = new SqlCommand(query, conni);
                        // A null session value is replaced with an empty string. A parameter whose
                        // value is null is treated as not supplied, and the command would fail.
                        // With the empty string, the query runs and returns whatever matches it.
                        cmd.Parameters.AddWithValue("@patienthid", pidsessionnodischargeprocess ?? "");
                        SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                        // conni is already open, and SqlDataAdapter.Fill leaves an open connection
                        // open. The table it fills is reached as Tables[0] just below.
                        adapter.Fill(ds);
                        // Zero rows in tblpatientdischarge for this patient sets "N". One or more
                        // rows sets "U".
                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {
                            status = "N";
                        }
                        else
                        {
                            status = "U";
                        }

                    }
                    catch
                    {

                    }
                    try
                    {
                        // The join turns each stored dignosisname id into its text in
                        // tbldiagnosisprovisional. DISTINCT and the != '' filter drop repeated and
                        // blank diagnoses before they are read.
                        query = @"select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // The loop overwrites the field for every row. When a patient has
                                // several distinct diagnoses, only the last row the reader returns
                                // is kept, and SQL Server does not guarantee row order without
                                // ORDER BY. The same applies to each section loop below in this block.
                                obj2.txtdiagnosis = rd["diagnosis"].ToString();
                            }
                            // The reader is closed before the using block disposes the connection.
                            // Each section block below follows the same order.
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        // Procedure ids in tbldischargesurgicalprocedure are resolved to text
                        // through zzztblSURGICALPRO. Blank texts are excluded.
                        query = @"select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                obj2.txtprocedure = rd["text"].ToString();
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        // The patientdiagnosis column here holds symptom ids. Each id is resolved
                        // to its Symptiomname, which fills the presenting-complaints field.
                        query = @"select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                obj2.txtpresentingcomplaints = rd["Symptiomname"].ToString();
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        // investigationid is resolved to its investigation text through
                        // a1investigation. Blank entries are excluded.
                        query = @"select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                obj2.txtinvestigation = rd["investigation"].ToString();
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        // Several master tables share the column name
                        // stattusofpatientcoursehospital. The reader reads it by that name, so
                        // each block takes its text from whichever master table it joins.
                        query = @"select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                obj2.txtcoursehospital = rd["stattusofpatientcoursehospital"].ToString();
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        // This uses the same column name as the course block but a different pair
                        // of tables, tbldischargefinaltablefamilyhistory and tblfamilyhisory. Its
                        // value goes to TXTFAMILYHISTORY.
                        query = @"select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                obj2.TXTFAMILYHISTORY = rd["stattusofpatientcoursehospital"].ToString();
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        // This is the investigation-summary section, read from the tables suffixed
                        // 9 into txtsummaryofinvesti9.
                        query = @"select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                obj2.txtsummaryofinvesti9 = rd["stattusofpatientcoursehospital"].ToString();
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        // This is the hospital-course-details section, read from the tables
                        // suffixed 10 into txtcoursehositaldetails10.
                        query = @"select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                obj2.txtcoursehositaldetails10 = rd["stattusofpatientcoursehospital"].ToString();
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        // This is the discharge-details section, read from the tables suffixed 11
                        // into txtdischargesumary11.
                        query = @"select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                obj2.txtdischargesumary11 = rd["stattusofpatientcoursehospital"].ToString();
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    // obj2 is added once, even when every section query returned nothing, so the
                    // list always has one element at this point.
                    processdttablebinddischargerecordid.Add(obj2);
                    // The later block of the same shape assigns this property again. The view
                    // receives the list built there.
                    r.Fillrecordpatientdischargedetails = processdttablebinddischargerecordid;
                }
                // The examination lookup has its own try, so a failure here affects only
                // Fillvitalnamevalues.
                try
                {
                    List<Dischargeprocess> processdrecordME = new List<Dischargeprocess>();

                    // DISTINCT covers the id, the name and the result together. One checkup
                    // recorded with two different results therefore produces two rows. Only
                    // checkups whose tblcheckup Status is '0' are listed.
                    query = @"select distinct t2.id as 'Symptomid' ,t2.Name as 'SymptiomsName',t.resulat  from tbldischagetonexaminationdetails t join tblcheckup t2 on(t.checkup=t2.id)   where  t2.Status='0' and t.patientid=@patientid";
                    {
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                Dischargeprocess obj = new Dischargeprocess();
                                obj.txtvitalNamefinralvalues = rd["SymptiomsName"].ToString();
                                obj.txtvitalresultvalues = rd["resulat"].ToString();
                                // The id goes through ToString before Convert.ToInt32. For
                                // example, 7 becomes "7" and then 7. A DBNull id becomes "", which
                                // throws FormatException, and the catch then leaves
                                // Fillvitalnamevalues unset.
                                obj.dropdownvitaldetailsd = Convert.ToInt32(rd["Symptomid"].ToString());
                                processdrecordME.Add(obj);
                            }
                            rd.Close();
                            // The assignment follows the loop, so either every row is in the model
                            // or none is.
                            r.Fillvitalnamevalues = processdrecordME;
                        }
                    }
                }
                catch
                {

                }
                // This second pass runs the same tblpatientdischarge check and section queries
                // again. Here each row is accumulated through AppendDischargeEntry rather than
                // overwriting the field. It also reads two sections the first pass lacks:
                // condition on discharge and final diagnosis.
                using (SqlConnection conp = new SqlConnection(connectionString))
                {

                    List<Dischargeprocess> processdttablebinddischargerecordid = new List<Dischargeprocess>();
                    // obj is a new model, so nothing read into obj2 carries over. Every field
                    // starts from the constructor's value.
                    Dischargeprocess obj = new Dischargeprocess();
                    try
                    {
                        // The result of this query decides the final value of status. If it
                        // throws, status keeps whatever the earlier check set.
                        query = @"select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patienthid";
                        if (Convert.ToInt16(conp.State) == 0)
                        {
                            conp.Open();
                        }
                        DataSet ds = new DataSet();
                        SqlCommand cmd = new SqlCommand(query, conp);
                        cmd.Parameters.AddWithValue("@patienthid", pidsessionnodischargeprocess ?? "");
                        SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                        adapter.Fill(ds);
                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {
                            status = "N";
                        }
                        else
                        {
                            status = "U";
                        }

                    }
                    catch
                    {

                    }
                    try
                    {
                        query = @"select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // Each row passes the current field value and the row text to
                                // AppendDischargeEntry, and the return becomes the new value. With
                                // rows A then B, the field ends as
                                // AppendDischargeEntry(AppendDischargeEntry(start, A), B). The
                                // query has no ORDER BY, so entry order is not fixed.
                                obj.txtdiagnosis = AppendDischargeEntry(obj.txtdiagnosis, rd["diagnosis"].ToString());
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        query = @"select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // This follows the same accumulation as the diagnosis field. Every
                                // row's procedure text goes through AppendDischargeEntry in reader
                                // order.
                                obj.txtprocedure = AppendDischargeEntry(obj.txtprocedure, rd["text"].ToString());
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        query = @"select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // The symptom names accumulate into txtpresentingcomplaints one
                                // row at a time.
                                obj.txtpresentingcomplaints = AppendDischargeEntry(obj.txtpresentingcomplaints, rd["Symptiomname"].ToString());
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        query = @"select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // Each distinct investigation text is folded into
                                // txtinvestigation.
                                obj.txtinvestigation = AppendDischargeEntry(obj.txtinvestigation, rd["investigation"].ToString());
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        query = @"select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // The course-in-hospital texts accumulate into txtcoursehospital.
                                obj.txtcoursehospital = AppendDischargeEntry(obj.txtcoursehospital, rd["stattusofpatientcoursehospital"].ToString());
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        // The column is cast to varchar(max) in both the SELECT and the filter.
                        // That gives DISTINCT and the != '' comparison a comparable string type,
                        // and the alias keeps the name the reader uses.
                        query = @"select Distinct cast (t1.conditiondischargemasted as Varchar(max)) as 'conditiondischargemasted' from a11atbldischargeconditionondischarge t inner join a11aconditionondischargemaster t1 on(t.conditionondischargeid=t1.id) where t.patientid=@patientid and cast (t1.conditiondischargemasted as Varchar(max))!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // Condition on discharge is filled only in this second pass, into
                                // txtconditionondischarge.
                                obj.txtconditionondischarge = AppendDischargeEntry(obj.txtconditionondischarge, rd["conditiondischargemasted"].ToString());
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        query = @"select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // The family-history texts accumulate into TXTFAMILYHISTORY.
                                obj.TXTFAMILYHISTORY = AppendDischargeEntry(obj.TXTFAMILYHISTORY, rd["stattusofpatientcoursehospital"].ToString());
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        // Final diagnosis is also read only in this pass. It uses the same
                        // varchar(max) cast for DISTINCT and the blank filter. The alias is
                        // capitalised, and the reader below uses that same spelling.
                        query = @"select Distinct  cast(t1.stattusofpatientcoursehospital as Varchar(max)) as 'Stattusofpatientcoursehospital' from tbldischargefinaltablefinaldiagnosisdetails t inner join tblfinaldiagnosisdetailsnew t1 on (t.coursesinthehospotal = t1.id) where t.patientid = @patientid and cast(t1.stattusofpatientcoursehospital as Varchar(max))!= ''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // The final-diagnosis texts accumulate into TXTFINALDIAGNOSIS.
                                obj.TXTFINALDIAGNOSIS = AppendDischargeEntry(obj.TXTFINALDIAGNOSIS, rd["Stattusofpatientcoursehospital"].ToString());
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        query = @"select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // The investigation-summary texts from the tables suffixed 9
                                // accumulate into txtsummaryofinvesti9.
                                obj.txtsummaryofinvesti9 = AppendDischargeEntry(obj.txtsummaryofinvesti9, rd["stattusofpatientcoursehospital"].ToString());
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        query = @"select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // The hospital-course-detail texts from the tables suffixed 10
                                // accumulate into txtcoursehositaldetails10.
                                obj.txtcoursehositaldetails10 = AppendDischargeEntry(obj.txtcoursehositaldetails10, rd["stattusofpatientcoursehospital"].ToString());
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }
                    try
                    {
                        query = @"select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                // The discharge-detail texts from the tables suffixed 11
                                // accumulate into txtdischargesumary11.
                                obj.txtdischargesumary11 = AppendDischargeEntry(obj.txtdischargesumary11, rd["stattusofpatientcoursehospital"].ToString());
                            }
                            rd.Close();
                        }
                    }
                    catch
                    {

                    }

                    // This is again a one-element list. obj is added even when no section returned
                    // rows.
                    processdttablebinddischargerecordid.Add(obj);
                    // This assignment replaces the list stored by the first pass. From here on,
                    // Fillrecordpatientdischargedetails holds this block's accumulated values.
                    r.Fillrecordpatientdischargedetails = processdttablebinddischargerecordid;
                }
                try
                {
                    List<Dischargeprocess> processdrecordME = new List<Dischargeprocess>();

                    // The inner joins drop any medicine row whose medicineid or Disageid has no
                    // match in medicinemaster or tbldosage. DISTINCT over all six columns keeps
                    // repeated prescriptions that differ in any of them.
                    query = @"select distinct t2.id,t2.combinerecord as 'SymptiomsName',t3.Dosage,t.Status7,t.Status5,t.Status6   from tbldischagetmedicicaldetails t join medicinemaster t2 on(t.medicineid=t2.id) inner join tbldosage t3 on (t.Disageid=t3.id) where t.patientid=@patientid";
                    {
                        using (SqlConnection conn = new SqlConnection(connectionString))
                        {
                            if (Convert.ToInt16(conn.State) == 0)
                            {
                                conn.Open();
                            }
                            SqlCommand com = new SqlCommand(query, conn);
                            com.Parameters.AddWithValue("@patientid", pidsessionnondischargevalue ?? "");
                            SqlDataReader rd = com.ExecuteReader();
                            while (rd.Read())
                            {
                                Dischargeprocess obj = new Dischargeprocess();
                                obj.txtmedicienmastename = rd["SymptiomsName"].ToString();
                                obj.txtdosagedetailsd = rd["Dosage"].ToString();
                                // The Status columns are not mapped in order. Status7 holds the
                                // duration, Status5 the route and Status6 the frequency.
                                obj.txtDurationdetailsd = rd["Status7"].ToString();
                                obj.txtroutedetails = rd["Status5"].ToString();
                                obj.txtfrequencydetailsd = rd["Status6"].ToString();
                                processdrecordME.Add(obj);
                            }
                            rd.Close();
                            // The list is assigned only after every row has been read. An error
                            // partway through fails the request.
                            r.FillMedicinenamevalues = processdrecordME;
                        }
                    }
                }
                catch
                {
                    // A bare throw rethrows the same exception with its original stack trace. Any
                    // partly filled model is discarded along with the request.
                    throw;
                }
                // View uses the view named after this action. The model carries whichever
                // properties the steps above managed to set.
                return View(r);
            }
        }
}
