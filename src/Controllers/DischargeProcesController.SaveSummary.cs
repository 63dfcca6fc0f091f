/*
 * Saves parts of a patient's discharge summary, posted as JSON lists of Priscription items, and
 * records the discharge period and next appointment. The first three actions follow one path. Each
 * takes the patient id from the first item and deletes that patient's rows in a per-patient table.
 * Then, for every item, it finds or creates a lookup row keyed by the item's full
 * Chiefcomplaintname text and inserts a per-patient row that points at that lookup id. Each action
 * uses one SqlConnection built from the DatabaseConnection string, reopening it whenever it is
 * found closed. Errors are caught step by step, so a request carries on after any single failed
 * statement.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;
using System.Data;

namespace WebApplication1.Controllers
{
    public partial class DischargeProcesController : Controller
    {
        /// <summary>
        /// Replaces the patient's rows in tbldischargefinaltablesummaryofinvestigatinew9 with one
        /// row per posted item, each referring to an id in tblsummaryofinvestiagan9new. The result
        /// wraps false if any per-patient insert threw, otherwise true. An empty list still runs
        /// the delete, with an empty patient id, and returns true.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> insertintoadvicepreventive([FromBody] List<Priscription> user)
        {
            bool d = false;
            // Today's date as yyyy-MM-dd, obtained by round-tripping the short date string through
            // the current culture. It is written to Status7 of every inserted row.
            string o1 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string o2 = "";
            string o3 = "";
            string o4 = "";

            try
            {
                // Header values come only from the first item. With an empty list, user[0] throws
                // and the catch leaves the value empty.
                o2 = user[0].treatmentid.ToString();
            }
            catch { }
            if (o2 == "" || o2 == "") { o2 = ""; }
            try
            {
                // o3 is the patient id used both for the delete and for every inserted row, so all
                // items are filed under the first item's patient.
                o3 = user[0].Patietnautoid.ToString();
            }
            catch { }
            if (o3 == "" || o3 == "") { o3 = ""; }
            try
            {
                o4 = user[0].doctorid.ToString();
            }
            catch { }
            if (o4 == "" || o4 == "") { o4 = ""; }

            // One connection serves every statement of the request and is disposed when the method
            // returns. Each step opens it only if it is closed.
            string str = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(str);
            SqlCommand cmd;
            // Shared across all iterations, so one failed item makes the whole response false even
            // though later items are still saved.
            bool insertfailed = false;

            try
            {
                // Deleting first makes each call a full replacement of the patient's set. If the
                // delete throws, the catch swallows it and the inserts below still run, adding to
                // the old rows.
                string q = "delete from tbldischargefinaltablesummaryofinvestigatinew9 where Patientid=@patientid ";
                cmd = new SqlCommand(q, conn);
                cmd.Parameters.AddWithValue("@patientid", o3);
                if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                cmd.ExecuteNonQuery();
            }
            catch { }

            for (int i = 0; i < user.Count; i++)
            {
                // ccd keeps the whole text as the lookup key; a and c receive its name and code
                // parts.
                string a = ""; string jjj = ""; string c = ""; string ccd = "";
                try { ccd = user[i].Chiefcomplaintname.ToString(); } catch { }
                // Splits on '-': "Fever-R50" gives a = "Fever" and c = "R50". With three parts the
                // third is dropped, so "A-B-C" gives a = "A" and c = "B".
                try { string[] arra1 = user[i].Chiefcomplaintname.ToString().Split(new[] { '-' }); a = arra1[0]; c = arra1.Length > 1 ? arra1[1] : ""; } catch { }
                // Without a code part, as in "Fever" or "Fever-", the name becomes the whole text.
                // So "Fever-" is stored with name "Fever-" and an empty code.
                if (c == "") { try { a = user[i].Chiefcomplaintname.ToString(); } catch { } }

                try
                {
                    try
                    {
                        // The match is on the full text, so "Fever-R50" and "Fever" get separate
                        // lookup rows.
                        string q = "select id,stattusofpatientcoursehospital from tblsummaryofinvestiagan9new where combinerecord =@combinerecord";
                        if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                        cmd = new SqlCommand(q, conn);
                        cmd.Parameters.AddWithValue("@combinerecord", ccd);
                        DataSet ds = new DataSet();
                        SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                        da1.Fill(ds);
                        // No match: insert name, code and key, then read the new row's id back by
                        // the same key.
                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {
                            string q1 = "insert into tblsummaryofinvestiagan9new(stattusofpatientcoursehospital,abdmstcode,combinerecord) values(@name,@code,@combinerecord)";
                            if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                            cmd = new SqlCommand(q1, conn);
                            cmd.Parameters.AddWithValue("@name", a);
                            cmd.Parameters.AddWithValue("@code", c);
                            cmd.Parameters.AddWithValue("@combinerecord", ccd);
                            cmd.ExecuteNonQuery();

                            string q2 = "select id,stattusofpatientcoursehospital from tblsummaryofinvestiagan9new where combinerecord =@combinerecord";
                            if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                            cmd = new SqlCommand(q2, conn);
                            cmd.Parameters.AddWithValue("@combinerecord", ccd);
                            ds = new DataSet();
                            da1 = new SqlDataAdapter(cmd);
                            da1.Fill(ds);
                            // If anything in this lookup throws, jjj stays empty and the
                            // per-patient row below is still inserted, with an empty course value.
                            jjj = ds.Tables[0].Rows[0]["id"].ToString();
                        }
                        else
                        {
                            // When several lookup rows share the key, the first row returned is
                            // used.
                            jjj = ds.Tables[0].Rows[0]["id"].ToString();
                        }
                    }
                    catch { }

                    {
                        // bedno is written as "1" for every row.
                        string hh1 = "1";
                        try
                        {
                            // Only a failure here sets insertfailed. The loop moves on to the next
                            // item either way.
                            string q3 = "insert into tbldischargefinaltablesummaryofinvestigatinew9(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@course,@patientid,@financialyear,@status7,@status1)";
                            if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                            cmd = new SqlCommand(q3, conn);
                            cmd.Parameters.AddWithValue("@bedno", hh1);
                            cmd.Parameters.AddWithValue("@course", jjj);
                            cmd.Parameters.AddWithValue("@patientid", o3);
                            // Global.Activesession and Global.usermasterid are read at insert
                            // time; concatenating with "" turns a null into an empty string.
                            cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                            cmd.Parameters.AddWithValue("@status7", o1);
                            cmd.Parameters.AddWithValue("@status1", "" + Global.usermasterid);
                            cmd.ExecuteNonQuery();
                        }
                        catch { insertfailed = true; }
                    }
                }
                catch { }
            }
            // Other failures above are swallowed; false when a summary row insert failed.
            d = !insertfailed;
            return Json(new be<bool>(d));
        }

        /// <summary>
        /// Same flow as insertintoadvicepreventive, writing to tbldischargefinaltablefamilyhistory
        /// with ids from tblfamilyhisory. The result wraps false if any per-patient insert threw.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertpasthistory([FromBody] List<Priscription> user)
        {
            bool d = false;
            string o1 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string o2 = "";
            string o3 = "";
            string o4 = "";

            try
            {
                o2 = user[0].treatmentid.ToString();
            }
            catch { }
            if (o2 == "" || o2 == "") { o2 = ""; }
            try
            {
                // The first item's Patietnautoid is the patient id for the delete and for every
                // row inserted below.
                o3 = user[0].Patietnautoid.ToString();
            }
            catch { }
            if (o3 == "" || o3 == "") { o3 = ""; }
            try
            {
                o4 = user[0].doctorid.ToString();
            }
            catch { }
            if (o4 == "" || o4 == "") { o4 = ""; }

            string str = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(str);
            SqlCommand cmd;
            bool insertfailed = false;

            try
            {
                // Clears the patient's earlier set before inserting, so a repeated call does not
                // duplicate rows unless this delete fails.
                string q = "delete from tbldischargefinaltablefamilyhistory where patientid=@patientid";
                if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                cmd = new SqlCommand(q, conn);
                cmd.Parameters.AddWithValue("@patientid", o3);
                cmd.ExecuteNonQuery();
            }
            catch { }

            for (int i = 0; i < user.Count; i++)
            {
                string a = ""; string c = ""; string ccd = "";
                try { ccd = user[i].Chiefcomplaintname.ToString(); } catch { }
                // Same split as the other actions: text before the first '-' becomes the name, and
                // text between the first and second '-' becomes the code.
                try { string[] arra1 = user[i].Chiefcomplaintname.ToString().Split(new[] { '-' }); a = arra1[0]; c = arra1.Length > 1 ? arra1[1] : ""; } catch { }
                if (c == "") { try { a = user[i].Chiefcomplaintname.ToString(); } catch { } }

                string jjj = "";
                try
                {
                    if (a == "") { a = ""; }
                    try
                    {
                        // Lookup keyed by the item's full text in tblfamilyhisory.
                        string q = "select id,stattusofpatientcoursehospital from tblfamilyhisory where combinerecord=@combinerecord";
                        if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                        cmd = new SqlCommand(q, conn);
                        cmd.Parameters.AddWithValue("@combinerecord", ccd);
                        DataSet ds = new DataSet();
                        SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                        da1.Fill(ds);
                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                        {
                            string q1 = "insert into tblfamilyhisory(stattusofpatientcoursehospital,abdmstcode,combinerecord) values(@name,@code,@combinerecord)";
                            if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                            cmd = new SqlCommand(q1, conn);
                            cmd.Parameters.AddWithValue("@name", a);
                            cmd.Parameters.AddWithValue("@code", c);
                            cmd.Parameters.AddWithValue("@combinerecord", ccd);
                            cmd.ExecuteNonQuery();

                            string q2 = "select id,stattusofpatientcoursehospital from tblfamilyhisory where combinerecord=@combinerecord";
                            if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                            cmd = new SqlCommand(q2, conn);
                            cmd.Parameters.AddWithValue("@combinerecord", ccd);
                            ds = new DataSet();
                            da1 = new SqlDataAdapter(cmd);
                            da1.Fill(ds);
                            // Unlike the other actions, the read-back is checked, so a missing new
                            // row leaves jjj empty without throwing.
                            if (ds != null && ds.Tables[0].Rows.Count != 0)
                            {
                                jjj = ds.Tables[0].Rows[0]["id"].ToString();
                            }
                        }
                        else
                        {
                            jjj = ds.Tables[0].Rows[0]["id"].ToString();
                        }
                    }
                    catch { }

                    {
                        string hh1 = "1";
                        try
                        {
                            // A failure here marks the whole response false but does not stop the
                            // remaining items.
                            string q3 = "insert into tbldischargefinaltablefamilyhistory(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@course,@patientid,@financialyear,@status7,@status1)";
                            if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                            cmd = new SqlCommand(q3, conn);
                            cmd.Parameters.AddWithValue("@bedno", hh1);
                            cmd.Parameters.AddWithValue("@course", jjj);
                            cmd.Parameters.AddWithValue("@patientid", o3);
                            cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                            cmd.Parameters.AddWithValue("@status7", o1);
                            cmd.Parameters.AddWithValue("@status1", "" + Global.usermasterid);
                            cmd.ExecuteNonQuery();
                        }
                        catch { insertfailed = true; }
                    }
                }
                catch { }
            }
            // False when a detail row insert failed.
            d = !insertfailed;
            return Json(new be<bool>(d));
        }

        /// <summary>
        /// Same flow, writing to tbldischargefinaltabledischargedetailsdnew11newtableaddother5 with
        /// ids from tbldischargedetailsnewtableadddother5. The difference is that the connection is
        /// closed after each per-patient insert, whether it succeeded or failed. The next item's
        /// lookup reopens it through the closed-state check.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertallergieshistory([FromBody] List<Priscription> user)
        {
            bool d = false;
            string o1 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string o2 = "";
            string o3 = "";
            string o4 = "";

            try
            {
                o2 = user[0].treatmentid.ToString();
            }
            catch { }
            if (o2 == "" || o2 == "") { o2 = ""; }
            try
            {
                o3 = user[0].Patietnautoid.ToString();
            }
            catch { }
            if (o3 == "" || o3 == "") { o3 = ""; }
            try
            {
                o4 = user[0].doctorid.ToString();
            }
            catch { }
            if (o4 == "" || o4 == "") { o4 = ""; }

            string str = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(str);
            SqlCommand cmd;
            bool insertfailed = false;

            try
            {
                // Removes the patient's earlier rows so the posted list becomes the complete set.
                string q = "delete from tbldischargefinaltabledischargedetailsdnew11newtableaddother5 where patientid=@patientid ";
                cmd = new SqlCommand(q, conn);
                cmd.Parameters.AddWithValue("@patientid", o3);
                if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                cmd.ExecuteNonQuery();
            }
            catch { }

            for (int i = 0; i < user.Count; i++)
            {
                string a = ""; string c = ""; string ccd = "";
                try { ccd = user[i].Chiefcomplaintname.ToString(); } catch { }
                // Name and code come from the item text: "Fever-R50" gives "Fever" and "R50".
                try { string[] arra1 = user[i].Chiefcomplaintname.ToString().Split(new[] { '-' }); a = arra1[0]; c = arra1.Length > 1 ? arra1[1] : ""; } catch { }
                if (c == "") { try { a = user[i].Chiefcomplaintname.ToString(); } catch { } }

                string jjj = "";
                try
                {
                    if (a == "") { a = ""; }
                    {
                        try
                        {
                            try
                            {
                                // Lookup by the item's full text. On a first sighting, the row is
                                // inserted and its id read back.
                                string q = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother5 where combinerecord=@combinerecord";
                                if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                                cmd = new SqlCommand(q, conn);
                                cmd.Parameters.AddWithValue("@combinerecord", ccd);
                                DataSet ds = new DataSet();
                                SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                                da1.Fill(ds);
                                if (ds == null || ds.Tables[0].Rows.Count == 0)
                                {
                                    string q1 = "insert into tbldischargedetailsnewtableadddother5(stattusofpatientcoursehospital,abdmstcode,combinerecord) values(@name,@code,@combinerecord)";
                                    if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                                    cmd = new SqlCommand(q1, conn);
                                    cmd.Parameters.AddWithValue("@name", a);
                                    cmd.Parameters.AddWithValue("@code", c);
                                    cmd.Parameters.AddWithValue("@combinerecord", ccd);
                                    cmd.ExecuteNonQuery();

                                    string q2 = "select id,stattusofpatientcoursehospital from tbldischargedetailsnewtableadddother5 where combinerecord=@combinerecord";
                                    if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                                    cmd = new SqlCommand(q2, conn);
                                    cmd.Parameters.AddWithValue("@combinerecord", ccd);
                                    ds = new DataSet();
                                    da1 = new SqlDataAdapter(cmd);
                                    da1.Fill(ds);
                                    jjj = ds.Tables[0].Rows[0]["id"].ToString();
                                }
                                else
                                {
                                    jjj = ds.Tables[0].Rows[0]["id"].ToString();
                                }
                            }
                            catch { }

                            {
                                string hh1 = "1";
                                try
                                {
                                    string q3 = "insert into tbldischargefinaltabledischargedetailsdnew11newtableaddother5(bedno,coursesinthehospotal,patientid,FinancialYear,Status7,Status1) values(@bedno,@course,@patientid,@financialyear,@status7,@status1)";
                                    cmd = new SqlCommand(q3, conn);
                                    cmd.Parameters.AddWithValue("@bedno", hh1);
                                    cmd.Parameters.AddWithValue("@course", jjj);
                                    cmd.Parameters.AddWithValue("@patientid", o3);
                                    cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                                    cmd.Parameters.AddWithValue("@status7", o1);
                                    cmd.Parameters.AddWithValue("@status1", "" + Global.usermasterid);
                                    // Opens only if closed; on success or failure the connection
                                    // is closed again after this statement.
                                    if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                                    cmd.ExecuteNonQuery();
                                    // Closing here makes the next item's lookup reopen the
                                    // connection, which works because of the closed-state checks.
                                    conn.Close();
                                }
                                catch { conn.Close(); insertfailed = true; }
                            }
                        }
                        catch { }
                    }
                }
                catch { }
            }
            // False when a detail row insert failed.
            d = !insertfailed;
            return Json(new be<bool>(d));
        }

        /// <summary>
        /// Records the discharge period and next appointment taken from the first item, then sets
        /// the reception record's Status to '6'. When Global.thischangestatusforadbmsendornot is
        /// "1", it also stores report bytes and queues a DischargeSummary row in
        /// [19abdmpriscriptiondetailsdfi]. The result always wraps true.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertremarkandnextappointment([FromBody] List<Priscription> user)
        {
            bool d = false;
            // Today's date as yyyy-MM-dd, compared below with the parsed start date.
            string o1 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string o2 = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            string o3 = "";
            string o4 = "";
            string o5 = "";
            string o6 = "1";

            try { o3 = user[0].treatmentid.ToString(); } catch { }
            if (o3 == "" || o3 == "") { o3 = ""; }
            // o4 is the patient id used by every statement in this action.
            try { o4 = user[0].Patietnautoid.ToString(); } catch { }
            if (o4 == "" || o4 == "") { o4 = ""; }
            try { o5 = user[0].doctorid.ToString(); } catch { }
            if (o5 == "" || o5 == "") { o5 = ""; }

            string str = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(str);
            SqlCommand cmd;

            string q1 = "";
            try { q1 = user[0].Chiefcomplaintnameid.ToString(); } catch { }
            if (q1 == "" || q1 == "") { q1 = ""; }

            string d1 = "";
            string d2 = "";
            string d3 = "";
            string d4 = "";
            string d5 = "";
            DateTime t1 = DateTime.MinValue;
            DateTime t2 = DateTime.MinValue;
            try
            {
                // Expects two timestamps joined by '-', each in the form MM/dd/yyyy hh:mm tt. The
                // slashes keep each date intact when splitting on '-', and Trim drops the spaces
                // around the dash.
                string kk = user[0].Chiefcomplaintname.ToString();
                string[] gg = kk.Split('-');
                d2 = gg[0].Trim();
                d4 = gg[1].Trim();
                // ParseExact with the invariant culture needs two-digit month, day and 12-hour
                // hour, plus AM or PM. If either parse or the second split part fails, d3 and d5
                // both stay empty, because they are set only after both parses succeed.
                t1 = DateTime.ParseExact(d2, "MM/dd/yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                t2 = DateTime.ParseExact(d4, "MM/dd/yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                // Both timestamps are reformatted as yyyy-MM-dd hh:mm tt for statusf1 and
                // statusf2.
                d3 = t1.ToString("yyyy-MM-dd hh:mm tt");
                d5 = t2.ToString("yyyy-MM-dd hh:mm tt");
            }
            catch { }
            try
            {
                // d1 is the start timestamp's date, set only when both timestamps parsed, so it
                // stays empty whenever parsing failed.
                if (d5 != "") { d1 = t1.ToString("yyyy-MM-dd"); }
                d1 = d1.ToString();
            }
            catch { }

            if (d1 == "" || d1 == "") { d1 = ""; }
            // The update is skipped when parsing failed or when the start date equals today's date
            // in o1.
            if (d1 != "" && o1 != d1)
            {
                string d22 = d1;
                try
                {
                    // Touches only the patient's rows marked statusf4='IPD' in the active session.
                    // nextappointment receives d1, the start date as yyyy-MM-dd.
                    string q13 = "update tblpatientdischarge set statusf1=@statusf1,statusf2=@statusf2, status1=@status1,nextappointment=@nextappointment where Financialyear=@financialyear and patienthid=@patientid  and statusf4='IPD'";
                    if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                    cmd = new SqlCommand(q13, conn);
                    cmd.Parameters.AddWithValue("@statusf1", d3);
                    cmd.Parameters.AddWithValue("@statusf2", d5);
                    cmd.Parameters.AddWithValue("@status1", "" + Global.usermasterid);
                    cmd.Parameters.AddWithValue("@nextappointment", d22.ToString());
                    cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    cmd.Parameters.AddWithValue("@patientid", o4);
                    cmd.ExecuteNonQuery();
                }
                catch { }
            }

            try
            {
                // Runs whatever happened above, matching rep_detailid to the posted patient id. It
                // closes the connection afterwards, and later steps reopen it.
                string q3 = "Update tblreception_detail set Status='6' where rep_detailid=@patientid ";
                cmd = new SqlCommand(q3, conn);
                cmd.Parameters.AddWithValue("@patientid", o4);
                if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            catch { }

            string d_5 = "";
            string d_6 = "";
            string d_7 = "";
            string d_8 = "";
            if (Global.thischangestatusforadbmsendornot == "1" || Global.thischangestatusforadbmsendornot == "1")
            {
                try
                {
                    DataSet ds1 = new DataSet();
                    // Reads the patient's IPD reception row in the active session. Only the first
                    // row's abhaaddress (aliased voteridcard), abhanumber (aliased pancard),
                    // [20newrecord5] and t3.id are kept.
                    string q11 = "select t4.abhaaddress as 'voteridcard',t4.abhanumber as 'pancard',t4.[20newrecord5], t.repid as 'Masterid',t4.goudno,t3.roomno,t3.id,t4.opdnoipdno,max(t4.rep_detailid) as 'repid',concat(t.fax,' ',t.Patientname) as 'Patientname',t.remark ,t.address,t.phno,t.patinetage,t.sex,t4.Currentdate from  tblreception_detail t4 inner join tblipddetailsforbad t2 on (t2.Patientid=t4.rep_detailid) inner join tblroomename t3 on (t2.roomno=t3.id) inner join tblreception  t on(t.repid=t4.repid  ) where t4.rep_detailid=@patientid and t4.remark='IPD'  and t4.FinancialYear=@financialyear  GROUP BY t.repid,t4.goudno,t3.roomno,t3.id,t4.opdnoipdno,t.Patientname,t.remark ,t.address,t.phno,t.patinetage,t.sex,t4.Currentdate,t.fax,t4.abhaaddress,t4.abhanumber,t4.[20newrecord5]";
                    if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                    cmd = new SqlCommand(q11, conn);
                    cmd.Parameters.AddWithValue("@patientid", o4);
                    cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    ds1 = new DataSet();
                    SqlDataAdapter da11 = new SqlDataAdapter(cmd);
                    da11.Fill(ds1);
                    // With no matching row, all four values stay empty. An empty d_5 turns off the
                    // report and queue steps below.
                    if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                    {
                        d_6 = ds1.Tables[0].Rows[0]["pancard"].ToString();
                        d_5 = ds1.Tables[0].Rows[0]["voteridcard"].ToString();
                        d_7 = ds1.Tables[0].Rows[0]["20newrecord5"].ToString();
                        d_8 = ds1.Tables[0].Rows[0]["id"].ToString();
                    }
                }
                catch { }

                if (d_5 != "")
                {
                    try
                    {
                        // A failure in the report call is swallowed, and the pdfbyte update still
                        // runs.
                        IPDPriscriptionreportnewreportsavetime(o4);
                    }
                    catch { }
                    try
                    {
                        // Runs after IPDPriscriptionreportnewreportsavetime and stores whatever
                        // pdfbyteforsavetimepdf holds at that point. A null is stored as an empty
                        // string.
                        string q12 = "Update tblreception_detail set pdfbyte=@pdfbyte where rep_detailid=@patientid and FinancialYear=@financialyear";
                        cmd = new SqlCommand(q12, conn);
                        cmd.Parameters.AddWithValue("@pdfbyte", pdfbyteforsavetimepdf ?? "");
                        cmd.Parameters.AddWithValue("@patientid", o4);
                        cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                        if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                        cmd.ExecuteNonQuery();
                        conn.Close();
                    }
                    catch { }
                }
            }
            // Only a patient with a sharing address (read above when the flag is on) is queued.
            if (d_5 != "") try
            {
                DataSet ds1 = new DataSet();
                // Looks for an existing DischargeSummary row for this patientautoid and patient,
                // so a repeated call inserts nothing new.
                string q11 = "select abhanumber from [19abdmpriscriptiondetailsdfi] where patientautoid=@patientautoid and patientmasterid=@patientid and prescriptiontype='DischargeSummary'";
                if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                cmd = new SqlCommand(q11, conn);
                cmd.Parameters.AddWithValue("@patientautoid", d_7);
                cmd.Parameters.AddWithValue("@patientid", o4);
                ds1 = new DataSet();
                SqlDataAdapter da11 = new SqlDataAdapter(cmd);
                da11.Fill(ds1);
                if (ds1 == null || ds1.Tables[0].Rows.Count == 0)
                {
                    string xx = "";
                    try
                    {
                        // The combined key is d_7 followed by "-8": a d_7 of 1234 gives "1234-8",
                        // which pairs with the fixed secondid '8'.
                        xx = d_7 + "-" + "8";
                        // New rows are written with prescriptiontype 'DischargeSummary' and
                        // statustype '1', together with the patient's values read earlier.
                        string q12 = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype,patientautoidcomnile,secondid) values('DischargeSummary',@addressnew,@abhanumber,@patientautoid,@patientid,'1',@combined,'8')";
                        cmd = new SqlCommand(q12, conn);
                        cmd.Parameters.AddWithValue("@addressnew", d_5);
                        cmd.Parameters.AddWithValue("@abhanumber", d_6);
                        cmd.Parameters.AddWithValue("@patientautoid", d_7);
                        cmd.Parameters.AddWithValue("@patientid", o4);
                        cmd.Parameters.AddWithValue("@combined", xx);
                        if (conn.State == System.Data.ConnectionState.Closed) { conn.Open(); }
                        cmd.ExecuteNonQuery();
                        conn.Close();
                    }
                    catch { }
                }
            }
            catch { }
            // True regardless of which steps above failed.
            d = true;
            return Json(new be<bool>(d));
        }
    }
}
