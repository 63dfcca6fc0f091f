/*
 * Builds the view model for one patient's discharge summary page by running a series of SQL Server
 * queries and copying the results into Dischargeprocess objects. The patient id comes from the
 * "AutoPatientDischarge" session value, and the connection string comes from configuration. A
 * value on Global is checked first; when it is empty or "Sam", the request goes to the login page
 * instead. Otherwise the queries load head rows, lookup dropdowns, text sections, examination rows
 * and the medicine list, and each result goes into a property of one Dischargeprocess instance
 * that the view receives. For each text section, the distinct non-empty values are joined into one
 * comma-separated string by AppendDischargeEntry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using WebApplication1.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Data.SqlClient;
using Font = System.Drawing.Font;
using System.Drawing;
using System.Drawing.Printing;

namespace WebApplication1.Controllers
{
    public partial class DischargeController : Controller
    {
        /// <summary>
        /// Builds the discharge summary page for the patient whose id is held in the
        /// "AutoPatientDischarge" session key. Every section is loaded in its own try block, so a
        /// failing query leaves only that section null or unset and the page still renders; a
        /// failure in the medicine list fails the request.
        /// </summary>
        public IActionResult DischargeIndex()
        {
           

            // This outer catch swallows anything rethrown from the logout branch below, so a
            // failure there does not stop the request; the method goes on to build the page.
            try
            {
                // Only the exact values "" and "Sam" take this branch. Because the branch itself
                // stores "Sam", later requests keep taking it until other code sets a different
                // value.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Sam")
                {
                    try
                    {
                        // Appending the cookie with an empty value and an expiry in the past tells
                        // the browser to delete its "EventChannel" cookie.
                        CookieOptions option = new CookieOptions();
                        option.Expires = (DateTime.Now.AddDays(-1));
                        Response.Cookies.Append("EventChannel", "", option);
                        // The flag is set before the session is cleared and the redirect is
                        // returned, so it is already "Sam" when the next check runs.
                        Global.sessionstatusactiveandclose = "Sam";
                        this.HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception Ex)
                    {
                        // The rethrow only reaches the empty outer catch, so the exception is
                        // dropped and control falls through to the page-building code.
                        throw;
                    }
                }
            }
            catch { }





            // This one model instance collects every section; each block below assigns one of its
            // properties and leaves the others untouched.
            var varDischarge = new Dischargeprocess();

            // The same variable holds every query in turn; each block assigns it right before
            // building its command.
            string querymyme = "";


            // Every block builds its own SqlConnection from this string rather than sharing one
            // open connection.
            string constr = _configuration.GetConnectionString("DatabaseConnection");
            // The session value is the patient id as a string. It is null when the key was never
            // set, which is why the parameters below fall back to "".
            string emailsession = HttpContext.Session.GetString("AutoPatientDischarge");
            var mypatientauto = emailsession;

            //Head - Start  
            try
            {
                // Only the status1 and Head columns are copied into the model. Rows whose Head is
                // exactly "...." are left out, and the rest come back sorted by the status column.
                querymyme = @"select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' and Head!='....' order by status asc";

                List<Dischargeprocess> empnew67 = new List<Dischargeprocess>();
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    // A newly constructed SqlConnection starts Closed, so in practice this check
                    // always leads to Open.
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    {
                        SqlCommand cmdnew3 = new SqlCommand(querymyme, conn);

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {
                            var rccus12 = new Dischargeprocess();
                            // Convert.ToInt32 returns 0 for a null string and throws
                            // FormatException for non-numeric text. The throw is caught below, and
                            // FillheadRecordipddischarge then stays unassigned.
                            rccus12.patientmasterid = Convert.ToInt32(emailsession);
                            rccus12.statushead = dr["status1"].ToString();
                            rccus12.textheaddetails = dr["Head"].ToString();

                            empnew67.Add(rccus12);
                        }
                        dr.Close();
                        // The list is assigned only after the reader finishes. Any exception
                        // inside the loop leaves the property unassigned, not partly filled.
                        varDischarge.FillheadRecordipddischarge = empnew67;
                    }
                }
            }
            //Catch Error - Start 
            catch
            //Catch Error - End 
            {
              
            }
            //Head - End  

            varDischarge.ComDrredosagedropdown = filldosagenamedetailsd();
            // These lookup helpers are called outside any try block, so an exception from one of
            // them fails the whole request.
            varDischarge.ComDrrewayofuseddropdown = fillwayofuseddedetailsd();
            varDischarge.COmdropdownvitaldetailsd = fillvitaldetailsdnamedetailsd();
           



            #region edit/Update Value - Start         

            // myCno becomes "N" when tblpatientdischarge has no row for the patient and "U" when
            // it has at least one. If the lookup throws, it keeps its previous value.
            string myCno = "U";
            // This outer connection serves only the tblpatientdischarge check. Each text section
            // below opens and disposes its own detailConn.
            using (SqlConnection conn = new SqlConnection(constr))
            {
                List<Dischargeprocess> empnew342 = new List<Dischargeprocess>();

                var rccuss31 = new Dischargeprocess();

                try
                {
                    // FORMAT with 'yyyy-M-dd' writes the month without a leading zero but pads the
                    // day to two digits.
                    querymyme = "select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patientid";

                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();

                    }

                    DataSet aaa = new DataSet();
                    SqlCommand cmd321 = new SqlCommand(querymyme, conn);
                    // The id is sent as a string parameter, and SQL Server converts it when it
                    // compares it with patienthid.
                    cmd321.Parameters.AddWithValue("@patientid", emailsession ?? "");
                    SqlDataAdapter adpr1 = new SqlDataAdapter(cmd321);
                    // Fill runs the query and puts the rows into a new table, so Tables[0] exists
                    // whenever Fill succeeds, even with zero rows.
                    adpr1.Fill(aaa);




                    // aaa is never null at this point; the check that matters is the row count.
                    if (aaa == null || aaa.Tables[0].Rows.Count == 0)
                    {
                        myCno = "N";
                    }
                    else
                    {
                        myCno = "U";
                    }
                }
                catch
                {
                }

                try
                {
                    // Each section has the same shape: link rows for the patient are joined by id
                    // to a master table, and only distinct, non-empty master texts are returned.
                    querymyme = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";
                    // The connection is disposed when its using block ends, even when the block
                    // exits through an exception. That closes any reader left open, and the next
                    // section starts on a fresh connection.
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        // The reader is closed explicitly only on the success path; on failure,
                        // disposing detailConn ends it.
                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {
                            // Each row is appended to the field, separated by commas. With
                            // DISTINCT and no ORDER BY, the server decides the order when a
                            // patient has several entries.
                            rccuss31.txtdiagnosis = AppendDischargeEntry(rccuss31.txtdiagnosis, dr["diagnosis"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {
                }

                try
                {
                    // The procedure texts come from zzztblSURGICALPRO, matched through the
                    // patientdiagnosis column of the link table.
                    querymyme = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            // AppendDischargeEntry starts the string on the first row and adds ",
                            // " before each later row.
                            rccuss31.txtprocedure = AppendDischargeEntry(rccuss31.txtprocedure, dr["text"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {
                }

                try
                {
                    // Presenting complaints are the symptom names from tblsymptionmaster, linked
                    // through patientdiagnosis.
                    querymyme = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {
                            rccuss31.txtpresentingcomplaints = AppendDischargeEntry(rccuss31.txtpresentingcomplaints, dr["Symptiomname"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {
                }
                try
                {
                    // The investigation link table joins on investigationid, unlike the sections
                    // that join on patientdiagnosis or coursesinthehospotal.
                    querymyme = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {
                            rccuss31.txtinvestigation = AppendDischargeEntry(rccuss31.txtinvestigation, dr["investigation"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {
                }
                try
                {
                    // This section and the family-history, summary, course and discharge-summary
                    // sections all read a column named stattusofpatientcoursehospital, each from
                    // its own master table.
                    querymyme = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            // The text accumulates on the single rccuss31 object shared by every
                            // section in this block.
                            rccuss31.txtcoursehospital = AppendDischargeEntry(rccuss31.txtcoursehospital, dr["stattusofpatientcoursehospital"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {
                }
                try
                {
                    // Family history uses the same column name as the course-in-hospital section,
                    // but it comes from tblfamilyhisory.
                    querymyme = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            // The field name is upper case here, but the pattern is the same: the
                            // text is appended to rccuss31.
                            rccuss31.TXTFAMILYHISTORY = AppendDischargeEntry(rccuss31.TXTFAMILYHISTORY, dr["stattusofpatientcoursehospital"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {
                }

                try
                {
                    // This is the summary-of-investigation text, accumulated in
                    // txtsummaryofinvesti9.
                    querymyme = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            rccuss31.txtsummaryofinvesti9 = AppendDischargeEntry(rccuss31.txtsummaryofinvesti9, dr["stattusofpatientcoursehospital"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {
                }
                try
                {
                    // This is the second course-in-hospital text, kept in
                    // txtcoursehositaldetails10 and separate from txtcoursehospital.
                    querymyme = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            rccuss31.txtcoursehositaldetails10 = AppendDischargeEntry(rccuss31.txtcoursehositaldetails10, dr["stattusofpatientcoursehospital"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {
                }
                try
                {
                    // Discharge summary entries go into txtdischargesumary11.
                    querymyme = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            rccuss31.txtdischargesumary11 = AppendDischargeEntry(rccuss31.txtdischargesumary11, dr["stattusofpatientcoursehospital"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {

                }

                // All the text sections live on this one object, so the list always holds exactly
                // one element, even when every query failed and every field is still null.
                empnew342.Add(rccuss31);

                // The second edit/update block below assigns this property again with a new list,
                // and that later assignment is what the view receives.
                varDischarge.Fillrecordpatientdischargedetails = empnew342;
            }
            #endregion

            #region vital - Start

            try
            {
                List<Dischargeprocess> empnew34vital = new List<Dischargeprocess>();

                // DISTINCT covers id, name and result together, so one checkup with two different
                // results produces two rows. Only checkups whose Status is '0' are included.
                querymyme = @"select distinct t2.id as 'Symptomid' ,t2.Name as 'SymptiomsName',t.resulat  from tbldischagetonexaminationdetails t join tblcheckup t2 on(t.checkup=t2.id)   where  t2.Status='0' and t.patientid=@patientid";


                // This section has its own connection and a single try, so a failure anywhere in
                // it leaves Fillvitalnamevalues unassigned.
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    SqlCommand cmdnew3 = new SqlCommand(querymyme, conn);
                    cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                    SqlDataReader dr = cmdnew3.ExecuteReader();
                    while (dr.Read())
                    {
                        var rccuss31 = new Dischargeprocess();

                        rccuss31.txtvitalNamefinralvalues = dr["SymptiomsName"].ToString();
                        rccuss31.txtvitalresultvalues = dr["resulat"].ToString();
                        // The id is converted through its string form. A value that is not an
                        // integer throws, ends the loop and skips the assignment below.
                        rccuss31.dropdownvitaldetailsd = Convert.ToInt32(dr["Symptomid"].ToString());
                        empnew34vital.Add(rccuss31);

                    }
                    dr.Close();
                    // The list is assigned inside the using block, after the reader is closed.
                    varDischarge.Fillvitalnamevalues = empnew34vital;
                }
            }
            catch
            #endregion
            { 
            }

            #region edit/Update Value - Start         


            // This block repeats the status check and the text sections of the block above, and
            // also loads condition on discharge and final diagnosis. Its result replaces the
            // earlier list.
            using (SqlConnection conn = new SqlConnection(constr))
            {
                List<Dischargeprocess> empnew342 = new List<Dischargeprocess>();

                var rccuss31 = new Dischargeprocess();

                try
                {
                    // The query and the "N"/"U" rule are the same as in the first block. myCno is
                    // recomputed from a fresh read.
                    querymyme = "select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patientid";

                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();

                    }

                    DataSet aaa = new DataSet();
                    SqlCommand cmd321 = new SqlCommand(querymyme, conn);
                    cmd321.Parameters.AddWithValue("@patientid", emailsession ?? "");
                    SqlDataAdapter adpr1 = new SqlDataAdapter(cmd321);
                    adpr1.Fill(aaa);




                    // If the lookup throws, myCno keeps the value set by the first block.
                    if (aaa == null || aaa.Tables[0].Rows.Count == 0)
                    {
                        myCno = "N";
                    }
                    else
                    {
                        myCno = "U";
                    }
                }
                catch
                {
                }
                // DIAGNOSIS - Start 
                try
                {
                    // txtdiagnosis starts as null on the new rccuss31, so the text is rebuilt from
                    // scratch, not added to the earlier object's text.
                    querymyme = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {
                            // The first row becomes the whole string, and each later row is added
                            // after ", ".
                            rccuss31.txtdiagnosis = AppendDischargeEntry(rccuss31.txtdiagnosis, dr["diagnosis"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // DIAGNOSIS - End
                // Procedure - Start
                try
                {
                    // The procedure query matches the first block's, so the same procedure texts
                    // are read again into the new object.
                    querymyme = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            rccuss31.txtprocedure = AppendDischargeEntry(rccuss31.txtprocedure, dr["text"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // Procedure - End
                // TblPresentingComplaints - Start
                try
                {
                    querymyme = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            // Each complaint name is appended; the filter in the query keeps empty
                            // names out.
                            rccuss31.txtpresentingcomplaints = AppendDischargeEntry(rccuss31.txtpresentingcomplaints, dr["Symptiomname"].ToString());



                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // TblPresentingComplaints - End
                // Investigation - Start
                try
                {
                    // The investigation texts are rebuilt on the new object in the same way.
                    querymyme = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {
                            rccuss31.txtinvestigation = AppendDischargeEntry(rccuss31.txtinvestigation, dr["investigation"].ToString());
                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // Investigation - End
                // COURSE IN HOSPITAL1 - Start
                try
                {
                    // Course in hospital is read from tbldischargefinaltable, the link table
                    // without a suffix.
                    querymyme = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            rccuss31.txtcoursehospital = AppendDischargeEntry(rccuss31.txtcoursehospital, dr["stattusofpatientcoursehospital"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // COURSE IN HOSPITAL1 - End
                try
                {
                    // Casting to varchar(max) lets DISTINCT and the comparison with '' run even if
                    // the stored column is a legacy large-object type that SQL Server cannot
                    // compare directly.
                    querymyme = "select Distinct cast (t1.conditiondischargemasted as Varchar(max)) as 'conditiondischargemasted' from a11atbldischargeconditionondischarge t inner join a11aconditionondischargemaster t1 on(t.conditionondischargeid=t1.id) where t.patientid=@patientid and cast (t1.conditiondischargemasted as Varchar(max))!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        // Only this second block fills txtconditionondischarge; the first block
                        // never sets it.
                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            // As in the other sections, every row read is appended.
                            rccuss31.txtconditionondischarge = AppendDischargeEntry(rccuss31.txtconditionondischarge, dr["conditiondischargemasted"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {

                }

                // family - Start
                try
                {
                    // Family history is read again for the new object, with the same query as in
                    // the first block.
                    querymyme = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            rccuss31.TXTFAMILYHISTORY = AppendDischargeEntry(rccuss31.TXTFAMILYHISTORY, dr["stattusofpatientcoursehospital"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // family - End

                try
                {
                    // The final diagnosis query uses the same cast pattern as the
                    // condition-on-discharge query. Its alias differs from the other sections'
                    // column only in the case of the first letter.
                    querymyme = "select Distinct  cast(t1.stattusofpatientcoursehospital as Varchar(max)) as 'Stattusofpatientcoursehospital' from tbldischargefinaltablefinaldiagnosisdetails t inner join tblfinaldiagnosisdetailsnew t1 on (t.coursesinthehospotal = t1.id) where t.patientid = @patientid and cast(t1.stattusofpatientcoursehospital as Varchar(max))!= ''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            // SqlDataReader's name lookup tries an exact match first and then a
                            // case-insensitive one, so this alias resolves either way.
                            rccuss31.TXTFINALDIAGNOSIS = AppendDischargeEntry(rccuss31.TXTFINALDIAGNOSIS, dr["Stattusofpatientcoursehospital"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // Summary - Start
                try
                {
                    // The summary-of-investigation query is the same as the first block's and
                    // fills the new object's field.
                    querymyme = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            rccuss31.txtsummaryofinvesti9 = AppendDischargeEntry(rccuss31.txtsummaryofinvesti9, dr["stattusofpatientcoursehospital"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // Summary - End

                // COURSE HOSPITAL 10 - Start
                try
                {
                    // The second course-in-hospital text is read again for the new object.
                    querymyme = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            rccuss31.txtcoursehositaldetails10 = AppendDischargeEntry(rccuss31.txtcoursehositaldetails10, dr["stattusofpatientcoursehospital"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // COURSE HOSPITAL 10 - End

                // Discharge Summary - Start
                try
                {
                    // Discharge summary text: every distinct non-empty entry for the patient
                    // is appended to txtdischargesumary11.
                    querymyme = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";
                    // This connection is private to the discharge-summary section, like every
                    // other detail section in this block.
                    using (SqlConnection detailConn = new SqlConnection(constr))
                    {
                        if (detailConn.State == System.Data.ConnectionState.Closed)
                        {
                            detailConn.Open();
                        }

                        SqlCommand cmdnew3 = new SqlCommand(querymyme, detailConn);
                        cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                        SqlDataReader dr = cmdnew3.ExecuteReader();
                        while (dr.Read())
                        {

                            rccuss31.txtdischargesumary11 = AppendDischargeEntry(rccuss31.txtdischargesumary11, dr["stattusofpatientcoursehospital"].ToString());

                        }
                        dr.Close();
                    }
                }
                catch
                {

                }
                // Discharge Summary - End


                empnew342.Add(rccuss31);

                // This assignment overwrites the list from the first block. The view sees only
                // this object, which also carries condition on discharge and final diagnosis.
                varDischarge.Fillrecordpatientdischargedetails = empnew342;
            }
            #endregion


            //Medicine - Start
            try
            {
                List<Dischargeprocess> empnew34vital = new List<Dischargeprocess>();

                // The inner join with tbldosage drops any medicine row whose Disageid has no
                // matching dosage. DISTINCT then merges rows that are identical across all six
                // columns.
                querymyme = "select distinct t2.id,t2.Medicinename as 'SymptiomsName',t3.Dosage,t.Status7,t.Status5,t.Status6   from tbldischagetmedicicaldetails t join medicinemaster t2 on(t.medicineid=t2.id) inner join tbldosage t3 on (t.Disageid=t3.id) where t.patientid=@patientid";

                // This section opens its own connection; it does not reuse one from an earlier
                // section.
                using (SqlConnection conn = new SqlConnection(constr))
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    SqlCommand cmdnew3 = new SqlCommand(querymyme, conn);
                    cmdnew3.Parameters.AddWithValue("@patientid", mypatientauto ?? "");

                    SqlDataReader dr = cmdnew3.ExecuteReader();
                    while (dr.Read())
                    {
                        var rccuss31 = new Dischargeprocess();

                        // The medicine name is read through the SymptiomsName alias, the same
                        // alias the vital query uses for checkup names.
                        rccuss31.txtmedicienmastename = dr["SymptiomsName"].ToString();
                        rccuss31.txtdosagedetailsd = dr["Dosage"].ToString();
                        // Status7 holds the duration, Status5 the route and Status6 the frequency;
                        // the view reads these three from the model properties set here.
                        rccuss31.txtDurationdetailsd = dr["Status7"].ToString();
                        rccuss31.txtroutedetails = dr["Status5"].ToString();
                        rccuss31.txtfrequencydetailsd = dr["Status6"].ToString();


                        empnew34vital.Add(rccuss31);
                    }
                    dr.Close();
                    // Not reached if any row fails to read; the error then fails the request.
                    varDischarge.FillMedicinenamevalues = empnew34vital;
                }
            }
            catch
            {
                // Unlike every other section, this catch rethrows, so a medicine-list failure ends
                // the request before the view is returned.
                throw;
            }
            //Medicine - End
            return View(varDischarge);
        }

        /// <summary>
        /// Joins discharge entries into one display string. Example: current null with next "Fever"
        /// returns "Fever"; then current "Fever" with next "Cough" returns "Fever, Cough".
        /// </summary>
        internal static string AppendDischargeEntry(string current, string next)
        {
            // An empty string counts as "nothing yet", the same as null. If next is empty and
            // current is not, the result ends with a trailing ", ".
            return string.IsNullOrEmpty(current) ? next : current + ", " + next;
        }
    }
}
