using System.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
        public partial class OPDPriscriptionwController : Controller
        {
                /// <summary>
                /// Replaces the symptom rows (tblreceptiondetails) of one reception visit inside a
                /// single transaction. The delete of the old rows, any new tblsymptionmaster names
                /// and the new detail rows either commit together or are all rolled back once ok
                /// turns false. Unlike the other actions here, a failed delete or detail insert
                /// stops the loop at once, because ok is part of the loop condition.
                /// </summary>
                [HttpPost]
                public async Task<JsonResult> Insertchiefcomplaint([FromBody] List<Priscription> user)
                {
                        // f only carries the outcome to the response; it is set from ok just
                        // before returning.
                        bool f = false;
                        // Today's date as yyyy-MM-dd text: a four-digit year, then two-digit month
                        // and day. The round trip through ToShortDateString and DateTime.Parse
                        // uses the server's current culture and drops the time part, so every row
                        // this call writes carries the same day string.
                        string tdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                        // The three visit values start empty and stay empty when the matching read
                        // below throws, for example when the list has no entries.
                        string treatmentid = "";
                        string Patietnautoid = "";
                        string doctorid = "";
                        try
                        {
                                // Visit-level values come from the first entry only; treatmentid,
                                // Patietnautoid and doctorid on later entries are never read. With
                                // an empty list user[0] throws, the catch swallows it, and all
                                // three values remain empty strings.
                                treatmentid = user[0].treatmentid.ToString();
                        }
                        catch
                        {
                        }
                        if (treatmentid == "")
                        {
                                treatmentid = "";
                        }
                        try
                        {
                                Patietnautoid = user[0].Patietnautoid.ToString();
                        }
                        catch
                        {
                        }
                        if (Patietnautoid == "")
                        {
                                Patietnautoid = "";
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


                        // Every action builds its own connection from the DatabaseConnection
                        // string; the using declaration disposes it when the method exits,
                        // whatever path is taken.
                        var connectionstring = _configuration.GetConnectionString("DatabaseConnection");
                        using var con = new SqlConnection(connectionstring);
                        string query, qry;
                        // ok is the single success flag for the whole call; it starts true and is
                        // only ever set to false.
                        bool ok = true;
                        // tran is created in the delete step below, and whenever the loop runs
                        // every later command on this connection is enlisted in it. It stays null
                        // only when opening the connection or starting the transaction throws, and
                        // ok is then already false.
                        SqlTransaction tran = null;

                        SqlCommand cmd1, cmd;
                        try
                        {
                                // The delete runs first so that the posted list becomes the
                                // complete set of symptom rows for this Recptid. As the first
                                // statement in the transaction, a later rollback restores the
                                // deleted rows.
                                string updquery1 = "delete from tblreceptiondetails where Recptid=@Recptid ";
                                cmd1 = new SqlCommand(updquery1, con);
                                cmd1.Parameters.AddWithValue("@Recptid", Patietnautoid);
                                // The connection must be open before BeginTransaction can start a
                                // local transaction on it.
                                if (con.State == System.Data.ConnectionState.Closed)
                                        con.Open();
                                tran = con.BeginTransaction();
                                // cmd1 was built before the transaction existed, so the
                                // transaction is attached here; SqlClient refuses to run a command
                                // without it while a local transaction is pending on the
                                // connection.
                                cmd1.Transaction = tran;
                                cmd1.ExecuteNonQuery();
                        }
                        catch
                        {
                                // Any failure while opening, starting the transaction or deleting
                                // sets ok false. That keeps the loop below from running and, if
                                // tran was created, leads to the rollback at the end.
                                ok = false;
                        }
                        // ok is tested before each entry, so the first failed detail insert ends
                        // the loop and later entries are not tried. With an empty list nothing is
                        // inserted and only the delete is committed. A null list gets past the
                        // catches above but throws at user.Count here, outside any try.
                        for (int i = 0; ok && i < user.Count; i++)
                        {
                                string cname = "";
                                string Status = "";
                                try
                                {
                                        // The posted id is read as text. "0" sends the entry
                                        // through the name lookup below, and any other value is
                                        // stored as Symptomsid exactly as posted. If the read
                                        // throws, Status stays empty and an empty id is inserted.
                                        Status = user[i].Chiefcomplaintnameid.ToString();
                                }
                                catch { }
                                // cnameid starts as the posted id and is replaced only when the
                                // master lookup yields a row. For example, a posted "12" is
                                // inserted as "12" without touching tblsymptionmaster, while "0"
                                // whose name is never found leaves "0" in the detail row.
                                string cnameid = Status.ToString();
                                try
                                {
                                        if (Status == "0")
                                        {
                                                try
                                                {
                                                        // The free-text name is used only on the "0" path;
                                                        // if reading it throws, an empty name is looked up
                                                        // and possibly inserted into the master.
                                                        cname = user[i].Chiefcomplaintname.ToString();
                                                }
                                                catch
                                                {
                                                }
                                                if (cname == "")
                                                {
                                                        cname = "";
                                                }
                                                //**** check exist or not and add to symption master
                                                try
                                                {
                                                        // Looks for an existing master row with exactly this
                                                        // name and Status '0'. The command carries tran
                                                        // because the connection has a pending transaction.
                                                        qry = "Select id from tblsymptionmaster where Symptiomname=@name and Status='0'";
                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                con.Open();
                                                        cmd = new SqlCommand(qry, con, tran);
                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                        DataSet ds = new DataSet();
                                                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                                                        // Fill adds one table for this single SELECT, so
                                                        // Tables[0] is its result, and zero rows means the
                                                        // name is not yet in the master.
                                                        da.Fill(ds);
                                                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                                                        {
                                                                try
                                                                {
                                                                        // The new master row sets only the name and status2
                                                                        // = '0', leaving Status to the column default. A
                                                                        // failed insert is swallowed and the re-select below
                                                                        // still runs.
                                                                        query = "insert into tblsymptionmaster(Symptiomname,status2) values(@name,'0')";
                                                                        cmd = new SqlCommand(query, con, tran);
                                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                                con.Open();
                                                                        cmd.ExecuteNonQuery();
                                                                        if (tran == null)
                                                                                con.Close();
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                        // Reads the id back by name, now requiring both
                                                                        // Status and status2 to be '0'. If no row matches,
                                                                        // cnameid keeps the posted "0". SELECT without ORDER
                                                                        // BY has no fixed row order, so with duplicate names
                                                                        // whichever row comes first is used.
                                                                        qry = "Select id from tblsymptionmaster where Symptiomname=@name  and Status='0' and status2='0'";
                                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                                con.Open();
                                                                        cmd = new SqlCommand(qry, con, tran);
                                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                                        DataSet dsd = new DataSet();
                                                                        SqlDataAdapter dad = new SqlDataAdapter(cmd);
                                                                        dad.Fill(dsd);
                                                                        if (dsd != null && dsd.Tables[0].Rows.Count != 0)
                                                                        {
                                                                                // The first returned id becomes the symptom id
                                                                                // written into the detail row.
                                                                                cnameid = dsd.Tables[0].Rows[0]["id"].ToString();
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
                                                                        // The name already exists, so its first matching id
                                                                        // is reused and nothing is added to the master.
                                                                        cnameid = ds.Tables[0].Rows[0]["id"].ToString();
                                                                }
                                                                catch
                                                                {
                                                                        // If reading that id throws, the fixed id "1" is
                                                                        // stored instead.
                                                                        cnameid = "1";
                                                                }
                                                        }
                                                }
                                                catch
                                                { }
                                        }
                                }
                                catch { }
                                try
                                {
                                        try
                                        {
                                                // One detail row per entry, typed 'OPD' and tied to
                                                // the visit's Recptid, treatmentid and doctorid,
                                                // with today's date. FinancialYear and Status1 come
                                                // from Global at the moment of each insert.
                                                cmd = new SqlCommand("insert into tblreceptiondetails (Recptid,treatmentid,doctorid,Symptomsid,date,FinancialYear,type,Status1) values(@Recptid,@treatmentid,@doctorid,@Symptomsid,@date,@FinancialYear,'OPD',@Status1)", con, tran);
                                                cmd.Parameters.AddWithValue("@Recptid", Patietnautoid);
                                                cmd.Parameters.AddWithValue("@treatmentid", treatmentid);
                                                cmd.Parameters.AddWithValue("@doctorid", doctorid);
                                                cmd.Parameters.AddWithValue("@Symptomsid", cnameid);
                                                cmd.Parameters.AddWithValue("@date", tdate);
                                                // Convert.ToString returns null for a null string
                                                // argument, and ?? then substitutes an empty string
                                                // so the parameter always has a value.
                                                cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                                                cmd.Parameters.AddWithValue("@Status1", Convert.ToString(Global.usermasterid) ?? "");
                                                if (con.State == System.Data.ConnectionState.Closed)
                                                        con.Open();
                                                cmd.ExecuteNonQuery();
                                                if (tran == null)
                                                        con.Close();
                                        }
                                        catch
                                        {
                                                // Only a failure of this insert changes the result:
                                                // ok turns false, which ends the loop and causes the
                                                // rollback below. Failures in the master lookup
                                                // above are swallowed, and the entry is still
                                                // inserted with whatever id was resolved by then.
                                                ok = false;
                                        }
                                }
                                catch
                                {
                                }
                        }
                        // When every step succeeded, the delete, the master inserts and the detail
                        // rows commit together. Otherwise they are all rolled back, and an
                        // exception from Rollback itself is ignored. When tran is null nothing was
                        // executed, because the delete never ran and ok kept the loop from
                        // starting.
                        if (tran != null)
                        {
                                if (ok)
                                        tran.Commit();
                                else
                                {
                                        try { tran.Rollback(); } catch { }
                                }
                        }
                        // true means the delete and every attempted detail insert succeeded and
                        // were committed.
                        f = ok;

                        return Json(new be<bool>(f));
                }
                /// <summary>
                /// Replaces the provisional-diagnosis rows of a visit
                /// (tblreceptionprovisiondiagnosisdetails), resolving new names through
                /// tbldiagnosisprovisional. There is no transaction, so the delete, each master
                /// insert and each detail insert commit on their own. A failing delete is swallowed
                /// and does not affect ok. A failed detail insert sets ok false, but the loop goes
                /// on, so rows inserted before and after it stay saved.
                /// </summary>
                [HttpPost]
                public async Task<JsonResult> Insertdiagnosisdetailsd([FromBody] List<Priscription> user)
                {
                        bool f = false;
                        // Same culture-based date text as in Insertchiefcomplaint; it is used as
                        // the Date column of every row inserted by this call.
                        string tdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                        string treatmentid = "";
                        string Patietnautoid = "";
                        string doctorid = "";
                        try
                        {
                                // As in the other actions, only the first entry supplies the visit
                                // values; with an empty list they stay empty, the delete targets
                                // Recptid '' and no row is inserted.
                                treatmentid = user[0].treatmentid.ToString();
                        }
                        catch
                        {
                        }
                        if (treatmentid == "")
                        {
                                treatmentid = "";
                        }
                        try
                        {
                                Patietnautoid = user[0].Patietnautoid.ToString();
                        }
                        catch
                        {
                        }
                        if (Patietnautoid == "")
                        {
                                Patietnautoid = "";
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
                        var connectionstring = _configuration.GetConnectionString("DatabaseConnection");
                        using var con = new SqlConnection(connectionstring);
                        string query, qry;
                        bool ok = true;

                        SqlCommand cmd1, cmd;
                        try
                        {
                                // Clears the diagnosis rows for this Recptid before the inserts.
                                // Any error is caught without touching ok, and the inserts below
                                // run regardless.
                                String updquery1 = "delete from tblreceptionprovisiondiagnosisdetails where Recptid=@Recptid ";
                                cmd1 = new SqlCommand(updquery1, con);
                                cmd1.Parameters.AddWithValue("@Recptid", Patietnautoid);
                                // The connection is opened lazily through these Closed-state
                                // checks, which recur before every statement because the inserts
                                // below close it again.
                                if (con.State == System.Data.ConnectionState.Closed)
                                        con.Open();
                                cmd1.ExecuteNonQuery();
                        }
                        catch
                        {
                        }
                        // There is no ok test in this loop, so every entry is attempted even after
                        // a failed insert. A null list throws at user.Count, outside any try.
                        for (int i = 0; i < user.Count; i++)
                        {
                                string cname = "";
                                string Status = "";
                                try
                                {
                                        // Same id rule as for symptoms: "0" resolves the name
                                        // through tbldiagnosisprovisional, and any other text is
                                        // stored as provisionaldiagnosisid as posted.
                                        Status = user[i].Chiefcomplaintnameid.ToString();
                                }
                                catch { }
                                // Example: a posted id of "7" goes straight into the detail row,
                                // while "0" is replaced only if the lookups below return a row.
                                string cnameid = Status.ToString();
                                try
                                {
                                        if (Status == "0")
                                        {
                                                try
                                                {
                                                        cname = user[i].Chiefcomplaintname.ToString();
                                                }
                                                catch
                                                {
                                                }
                                                if (cname == "")
                                                {
                                                        cname = "";
                                                }
                                                //**** check exist or not and add to daignosisalone master
                                                try
                                                {
                                                        // Exact-text match on the dignosis column with
                                                        // Status '0'. Without a transaction, this read sees
                                                        // only committed data plus this call's own earlier
                                                        // autocommitted inserts.
                                                        qry = "Select id from tbldiagnosisprovisional where dignosis=@name and Status='0'";
                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                con.Open();
                                                        cmd = new SqlCommand(qry, con);
                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                        DataSet ds = new DataSet();
                                                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                                                        da.Fill(ds);
                                                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                                                        {
                                                                try
                                                                {
                                                                        // New names are written with status '0', matching
                                                                        // the Status = '0' filter of the re-select below.
                                                                        // The insert commits immediately, so it stays in the
                                                                        // master even if the detail insert later fails.
                                                                        query = "insert into tbldiagnosisprovisional(dignosis,status) values(@name,'0')";
                                                                        cmd = new SqlCommand(query, con);
                                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                                con.Open();
                                                                        cmd.ExecuteNonQuery();
                                                                        // Closing here makes the re-select below reopen the
                                                                        // connection through its Closed-state check.
                                                                        con.Close();
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                        // Re-reads the id by name. If the insert failed and
                                                                        // no row matches, cnameid keeps "0" and the detail
                                                                        // row stores "0".
                                                                        qry = "Select id from tbldiagnosisprovisional where dignosis=@name  and Status='0'";
                                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                                con.Open();
                                                                        cmd = new SqlCommand(qry, con);
                                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                                        DataSet dsd = new DataSet();
                                                                        SqlDataAdapter dad = new SqlDataAdapter(cmd);
                                                                        dad.Fill(dsd);
                                                                        if (dsd != null && dsd.Tables[0].Rows.Count != 0)
                                                                        {
                                                                                cnameid = dsd.Tables[0].Rows[0]["id"].ToString();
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
                                                                        // An existing master row is reused; the first
                                                                        // returned id is taken.
                                                                        cnameid = ds.Tables[0].Rows[0]["id"].ToString();
                                                                }
                                                                catch
                                                                {
                                                                        // Fallback id "1" when the id cannot be read from an
                                                                        // existing row.
                                                                        cnameid = "1";
                                                                }
                                                        }
                                                }
                                                catch
                                                { }
                                        }
                                }
                                catch { }
                                try
                                {
                                        try
                                        {
                                                // One diagnosis row per entry with the resolved id,
                                                // today's date, doctorid and Recptid, typed 'OPD',
                                                // with FinancialYear and Status1 taken from Global.
                                                cmd = new SqlCommand("insert into tblreceptionprovisiondiagnosisdetails (Recptid,provisionaldiagnosisid,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@provisionaldiagnosisid,@Date,@doctorid,@FinancialYear,'OPD',@Status1)", con);
                                                cmd.Parameters.AddWithValue("@Recptid", Patietnautoid);
                                                cmd.Parameters.AddWithValue("@provisionaldiagnosisid", cnameid);
                                                cmd.Parameters.AddWithValue("@Date", tdate);
                                                cmd.Parameters.AddWithValue("@doctorid", doctorid);
                                                cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                                                cmd.Parameters.AddWithValue("@Status1", Convert.ToString(Global.usermasterid) ?? "");
                                                if (con.State == System.Data.ConnectionState.Closed)
                                                        con.Open();
                                                cmd.ExecuteNonQuery();
                                                // The connection is closed after every successful
                                                // insert and reopened by the next Closed-state
                                                // check. After a failed insert it stays open, and
                                                // the checks then skip reopening.
                                                con.Close();
                                        }
                                        catch
                                        {
                                                // A failed insert sets ok false, but rows already
                                                // inserted remain and the loop moves on to the next
                                                // entry.
                                                ok = false;
                                        }
                                }
                                catch
                                {
                                }
                        }
                        // true only if no detail insert threw; failures of the delete or of the
                        // master lookups are not reflected in the result.
                        f = ok;

                        return Json(new be<bool>(f));
                }
                /// <summary>
                /// Replaces the doctor-finding rows kept by Patientid in
                /// tblopddoctorfindingdetails, resolving new finding texts through tbldoctorfind.
                /// Flow and error handling match Insertdiagnosisdetailsd: no transaction, delete
                /// errors ignored, every entry attempted, and ok false after any failed detail
                /// insert.
                /// </summary>
                [HttpPost]
                public async Task<JsonResult> InsertExamfindigdetailsd([FromBody] List<Priscription> user)
                {
                        bool f = false;
                        // Date text for the date column of each finding row, built the same way as
                        // in the other actions.
                        string tdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                        string treatmentid = "";
                        string Patietnautoid = "";
                        string doctorid = "";
                        try
                        {
                                // treatmentid and doctorid are read here like elsewhere, but the
                                // finding row written below only takes the patient id, finding id,
                                // date and FinancialYear.
                                treatmentid = user[0].treatmentid.ToString();
                        }
                        catch
                        {
                        }
                        if (treatmentid == "")
                        {
                                treatmentid = "";
                        }
                        try
                        {
                                Patietnautoid = user[0].Patietnautoid.ToString();
                        }
                        catch
                        {
                        }
                        if (Patietnautoid == "")
                        {
                                Patietnautoid = "";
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
                        var connectionstring = _configuration.GetConnectionString("DatabaseConnection");
                        using var con = new SqlConnection(connectionstring);
                        string query, qry;
                        bool ok = true;

                        SqlCommand cmd1, cmd;
                        try
                        {
                                // Rows are removed by Patientid, which receives the same
                                // Patietnautoid value that the other actions pass as Recptid.
                                String updquery1 = "delete from tblopddoctorfindingdetails where Patientid=@Patientid ";
                                cmd1 = new SqlCommand(updquery1, con);
                                cmd1.Parameters.AddWithValue("@Patientid", Patietnautoid);
                                if (con.State == System.Data.ConnectionState.Closed)
                                        con.Open();
                                // A failed delete is swallowed; new rows are still inserted beside
                                // any rows that remained.
                                cmd1.ExecuteNonQuery();
                        }
                        catch
                        {
                        }
                        // All entries are tried in order; a null list throws at user.Count here.
                        for (int i = 0; i < user.Count; i++)
                        {
                                string cname = "";
                                string Status = "";
                                try
                                {
                                        // Posted finding id as text; "0" triggers the
                                        // tbldoctorfind lookup, and any other value is stored
                                        // directly as doctorfindid.
                                        Status = user[i].Chiefcomplaintnameid.ToString();
                                }
                                catch { }
                                string cnameid = Status.ToString();
                                try
                                {
                                        if (Status == "0")
                                        {
                                                try
                                                {
                                                        // Finding text used only for the name lookup; a
                                                        // throwing read leaves it empty, and the empty text
                                                        // is then looked up and possibly inserted.
                                                        cname = user[i].Chiefcomplaintname.ToString();
                                                }
                                                catch
                                                {
                                                }
                                                if (cname == "")
                                                {
                                                        cname = "";
                                                }
                                                //**** check exist or not and add to doctor finding master
                                                try
                                                {
                                                        // Doctorfind holds the finding text; the match is on
                                                        // exact text with Status '0'.
                                                        qry = "Select id from tbldoctorfind where Doctorfind=@name and Status='0'";
                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                con.Open();
                                                        cmd = new SqlCommand(qry, con);
                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                        DataSet ds = new DataSet();
                                                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                                                        da.Fill(ds);
                                                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                                                        {
                                                                try
                                                                {
                                                                        // A new finding text is added with status '0'. The
                                                                        // insert commits at once, and any exception is
                                                                        // swallowed before the re-select.
                                                                        query = "insert into tbldoctorfind(Doctorfind,status) values(@name,'0')";
                                                                        cmd = new SqlCommand(query, con);
                                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                                con.Open();
                                                                        cmd.ExecuteNonQuery();
                                                                        // Closed so the next statement reopens the
                                                                        // connection through its state check.
                                                                        con.Close();
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                        // Re-reads the id of the text just inserted. With no
                                                                        // match, cnameid stays "0" and that is what the
                                                                        // detail row stores.
                                                                        qry = "Select id from tbldoctorfind where Doctorfind=@name  and Status='0'";
                                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                                con.Open();
                                                                        cmd = new SqlCommand(qry, con);
                                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                                        DataSet dsd = new DataSet();
                                                                        SqlDataAdapter dad = new SqlDataAdapter(cmd);
                                                                        dad.Fill(dsd);
                                                                        if (dsd != null && dsd.Tables[0].Rows.Count != 0)
                                                                        {
                                                                                // For duplicate texts the first returned row wins,
                                                                                // and without ORDER BY that row is not fixed.
                                                                                cnameid = dsd.Tables[0].Rows[0]["id"].ToString();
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
                                                                        // Existing finding: its first id is reused.
                                                                        cnameid = ds.Tables[0].Rows[0]["id"].ToString();
                                                                }
                                                                catch
                                                                {
                                                                        // Fixed id "1" when reading the existing id throws.
                                                                        cnameid = "1";
                                                                }
                                                        }
                                                }
                                                catch
                                                { }
                                        }
                                }
                                catch { }
                                try
                                {
                                        try
                                        {
                                                // One finding row per entry. Font is always written
                                                // as an empty string, and the row has no doctorid,
                                                // type or Status1 column.
                                                cmd = new SqlCommand("insert into tblopddoctorfindingdetails (Patientid,doctorfindid,Font,date,FinancialYear) values(@Patientid,@doctorfindid,'',@date,@FinancialYear)", con);
                                                cmd.Parameters.AddWithValue("@Patientid", Patietnautoid);
                                                cmd.Parameters.AddWithValue("@doctorfindid", cnameid);
                                                cmd.Parameters.AddWithValue("@date", tdate);
                                                // FinancialYear comes from Global.Activesession,
                                                // with a null result replaced by an empty string.
                                                cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                                                if (con.State == System.Data.ConnectionState.Closed)
                                                        con.Open();
                                                cmd.ExecuteNonQuery();
                                                con.Close();
                                        }
                                        catch
                                        {
                                                // Failure marks the whole call as unsuccessful, but
                                                // earlier rows are kept and later entries are still
                                                // tried.
                                                ok = false;
                                        }
                                }
                                catch
                                {
                                }
                        }
                        // Reports only whether every detail insert succeeded.
                        f = ok;

                        return Json(new be<bool>(f));
                }
                /// <summary>
                /// Replaces the checkup rows of a visit in tblreceptioncheckupdetails. Unlike the
                /// other actions it has no master lookup: each entry's Chiefcomplaintnameid goes
                /// straight into Checkupid, even when it is "0", and the entry's
                /// comtxtvitalresutlnames text goes into Result. As in the sibling actions there is
                /// no transaction, delete errors are ignored, and ok turns false on any failed
                /// insert while the loop continues.
                /// </summary>
                [HttpPost]
                public async Task<JsonResult> InsertExamfindigdetailsdvital([FromBody] List<Priscription> user)
                {
                        bool f = false;
                        // Date text stored in the Date column of every checkup row from this call.
                        string tdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                        string treatmentid = "";
                        string Patietnautoid = "";
                        string doctorid = "";
                        try
                        {
                                // Visit values from the first entry; the checkup row below uses
                                // Patietnautoid and doctorid but not treatmentid.
                                treatmentid = user[0].treatmentid.ToString();
                        }
                        catch
                        {
                        }
                        if (treatmentid == "")
                        {
                                treatmentid = "";
                        }
                        try
                        {
                                Patietnautoid = user[0].Patietnautoid.ToString();
                        }
                        catch
                        {
                        }
                        if (Patietnautoid == "")
                        {
                                Patietnautoid = "";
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

                        var connectionstring = _configuration.GetConnectionString("DatabaseConnection");
                        using var con = new SqlConnection(connectionstring);
                        bool ok = true;

                        SqlCommand cmd1, cmd;
                        try
                        {
                                // Clears all checkup rows for this Recptid first; a failure is
                                // caught and the inserts still run.
                                string updquery1 = "delete from tblreceptioncheckupdetails where Recptid=@Recptid ";
                                cmd1 = new SqlCommand(updquery1, con);
                                cmd1.Parameters.AddWithValue("@Recptid", Patietnautoid);
                                if (con.State == System.Data.ConnectionState.Closed)
                                        con.Open();
                                cmd1.ExecuteNonQuery();
                        }
                        catch
                        {
                        }
                        // Every entry produces one insert attempt; an empty list leaves the
                        // section cleared and returns true.
                        for (int i = 0; i < user.Count; i++)
                        {
                                string cname = "";
                                string Status = "";
                                try
                                {
                                        // Posted checkup id as text; when the read throws, an
                                        // empty Checkupid is inserted.
                                        Status = user[i].Chiefcomplaintnameid.ToString();
                                }
                                catch { }
                                string cnameid = Status.ToString();
                                string res = "";
                                try
                                {
                                        // Result text for the checkup; empty when the read throws,
                                        // so a row is still written with an empty Result.
                                        res = user[i].comtxtvitalresutlnames.ToString();
                                }
                                catch
                                {
                                }
                                // checkupid is exactly the posted id, so a posted "3" is stored as
                                // Checkupid "3" and a posted "0" is stored as "0".
                                string checkupid = cnameid.ToString();

                                try
                                {
                                        try
                                        {
                                                // One checkup row per entry, typed 'OPD', with
                                                // today's date, the visit's doctorid, FinancialYear
                                                // from Global.Activesession and Status1 from
                                                // Global.usermasterid.
                                                cmd = new SqlCommand("insert into tblreceptioncheckupdetails (Recptid,Checkupid,Result,Date,doctorid,FinancialYear,type,Status1) values(@Recptid,@Checkupid,@Result,@Date,@doctorid,@FinancialYear,'OPD',@Status1)", con);
                                                cmd.Parameters.AddWithValue("@Recptid", Patietnautoid);
                                                cmd.Parameters.AddWithValue("@Checkupid", checkupid);
                                                cmd.Parameters.AddWithValue("@Result", res);
                                                cmd.Parameters.AddWithValue("@Date", tdate);
                                                cmd.Parameters.AddWithValue("@doctorid", doctorid);
                                                cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                                                cmd.Parameters.AddWithValue("@Status1", Convert.ToString(Global.usermasterid) ?? "");
                                                if (con.State == System.Data.ConnectionState.Closed)
                                                        con.Open();
                                                cmd.ExecuteNonQuery();
                                                // Closed after each successful insert; the next
                                                // iteration's state check reopens it.
                                                con.Close();
                                        }
                                        catch
                                        {
                                                // A failed insert sets ok false without stopping the
                                                // loop or removing rows already written.
                                                ok = false;
                                        }
                                }
                                catch
                                {
                                }
                        }
                        // The result is true only when every checkup insert succeeded.
                        f = ok;

                        return Json(new be<bool>(f));
                }
                /// <summary>
                /// Replaces a visit's test orders and radiology orders in one call. Both detail
                /// tables are cleared for the patient, then each entry is sorted into one of them
                /// by looking its name up first among active tests and then among radiology items.
                /// Entries with id "0" are first added to test_master as new tests. An entry found
                /// in neither place writes nothing and leaves ok unchanged.
                /// </summary>
                [HttpPost]
                public async Task<JsonResult> InsertInvestigatindetialsdworkind([FromBody] List<Priscription> user)
                {
                        bool f = false;
                        // Date text shared by every order row from this call.
                        string tdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                        // Current time as hh:mm tt, a 12-hour clock with an AM/PM designator; for
                        // example 14:05 becomes "02:05 PM". The designator text follows the
                        // current culture, and the round trip through ToShortTimeString drops the
                        // seconds.
                        string time = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                        string treatmentid = "";
                        string Patietnautoid = "";
                        string doctorid = "";
                        try
                        {
                                // Visit values from the first entry only; treatmentid is read but
                                // neither order row below includes it.
                                treatmentid = user[0].treatmentid.ToString();
                        }
                        catch
                        {
                        }
                        if (treatmentid == "")
                        {
                                treatmentid = "";
                        }
                        try
                        {
                                Patietnautoid = user[0].Patietnautoid.ToString();
                        }
                        catch
                        {
                        }
                        if (Patietnautoid == "")
                        {
                                Patietnautoid = "";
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
                        var connectionstring = _configuration.GetConnectionString("DatabaseConnection");
                        using var con = new SqlConnection(connectionstring);
                        string qry;
                        bool ok = true;
                        SqlCommand cmd1, cmd;
                        try
                        {
                                // Both deletes run before any insert, each in its own try, so a
                                // failure in one neither stops the other nor changes ok.
                                string updquery = "delete from tblreceptiontestopddetails where Recptid=@Recptid ";
                                cmd1 = new SqlCommand(updquery, con);
                                cmd1.Parameters.AddWithValue("@Recptid", Patietnautoid);
                                if (con.State == System.Data.ConnectionState.Closed)
                                        con.Open();
                                cmd1.ExecuteNonQuery();
                        }
                        catch
                        {
                        }
                        try
                        {
                                // Radiology orders are keyed by Patientid rather than Recptid, but
                                // both columns receive the same Patietnautoid value.
                                string updquery = "delete from tblopdrediologytable where Patientid=@Patientid ";
                                cmd1 = new SqlCommand(updquery, con);
                                cmd1.Parameters.AddWithValue("@Patientid", Patietnautoid);
                                if (con.State == System.Data.ConnectionState.Closed)
                                        con.Open();
                                cmd1.ExecuteNonQuery();
                        }
                        catch
                        {
                        }
                        // Each entry is classified and inserted independently; a null list throws
                        // at user.Count here.
                        for (int i = 0; i < user.Count; i++)
                        {
                                string Chiefcomplaintname = "";
                                try
                                {
                                        // The name drives both the possible test_master insert and
                                        // the classification below; a throwing read leaves it
                                        // empty.
                                        Chiefcomplaintname = user[i].Chiefcomplaintname.ToString();
                                }
                                catch { }
                                string Chiefcomplaintnameid = "";
                                try
                                {
                                        // Posted id as text; if reading it throws it stays empty,
                                        // the entry is not added to test_master, and an empty id
                                        // is later stored if the name classifies.
                                        Chiefcomplaintnameid = user[i].Chiefcomplaintnameid.ToString();
                                }
                                catch { }
                                string testnameid = "";
                                // With id "0" the name is inserted into test_master as a new test:
                                // remark '0', groupid '6', zipsastatus 'N' and empty text columns,
                                // with Status left to the column default. There is no check for an
                                // existing test of the same name first, so posting the same new
                                // name twice adds it twice.
                                if (Chiefcomplaintnameid == "0")
                                {
                                        try
                                        {
                                                string Add = "insert into test_master(Test_name, remark, groupid, Status6, zipsastatus, interpetation, commentsd)values(@name, '0', '6', '', 'N', '', '')";
                                                cmd = new SqlCommand(Add, con);
                                                cmd.Parameters.AddWithValue("@name", Chiefcomplaintname.ToString());
                                                if (con.State == System.Data.ConnectionState.Closed)
                                                        con.Open();
                                                cmd.ExecuteNonQuery();
                                                // The insert has already committed when the
                                                // connection is closed; a failure is swallowed and
                                                // the id lookup still runs.
                                                con.Close();
                                        }
                                        catch
                                        {
                                        }
                                        try
                                        {
                                                // Reads a Test_Id for the name with Status '0'. If
                                                // nothing matches, the id stays "0".
                                                qry = "select Test_Id,Test_name from test_master where Status='0' and Test_name=@name";
                                                if (con.State == System.Data.ConnectionState.Closed)
                                                        con.Open();
                                                cmd = new SqlCommand(qry, con);
                                                cmd.Parameters.AddWithValue("@name", Chiefcomplaintname.ToString());
                                                DataSet ds = new DataSet();
                                                SqlDataAdapter da = new SqlDataAdapter(cmd);
                                                da.Fill(ds);
                                                if (ds != null && ds.Tables[0].Rows.Count != 0)
                                                {
                                                        // With several tests of the same name, the first
                                                        // returned Test_Id is used, and without ORDER BY
                                                        // that row is not fixed.
                                                        Chiefcomplaintnameid = ds.Tables[0].Rows[0]["Test_Id"].ToString();
                                                }
                                        }
                                        catch
                                        {

                                        }
                                }
                                // testnameid is written as testid for type P and as
                                // RadilogyMasterid for type R. It always comes from the posted or
                                // just-resolved id, never from the rows the classification queries
                                // below return.
                                testnameid = Chiefcomplaintnameid.ToString();
                                string type = "";
                                try
                                {
                                        // First classification step: the name must match an active
                                        // test (status 0) that has a tblgroup row for its groupid,
                                        // because the inner join drops tests without one.
                                        qry = "select distinct t.Test_Id as 'id',t.Test_name as 'Name',t1.Groupname,t.remark as 'Rate' from test_master t inner join tblgroup t1 on(t.groupid=t1.id) where t.status=0 and t.Test_name=@name";
                                        if (con.State == System.Data.ConnectionState.Closed)
                                                con.Open();
                                        cmd = new SqlCommand(qry, con);
                                        cmd.Parameters.AddWithValue("@name", Chiefcomplaintname.ToString());
                                        DataSet dad = new DataSet();
                                        SqlDataAdapter ad = new SqlDataAdapter(cmd);
                                        ad.Fill(dad);
                                        // No test matched, so the name is tried against the
                                        // radiology master.
                                        if (dad == null || dad.Tables[0].Rows.Count == 0)
                                        {
                                                try
                                                {
                                                        // Radiology items match only on the text built as
                                                        // Radiology-Description-type name, with Status '1'.
                                                        // For example, Radiology "CT", Description "Head"
                                                        // and type "Plain" match only a posted name of
                                                        // exactly "CT-Head-Plain".
                                                        qry = "Select distinct t.Id as 'id',concat(t.Radiology,'-',t.Description,'-',t1.Radiologytypemaster) as 'Name',t.Rate from tblradiologymaster t inner join tblradiologytypemaster t1 on(t.Status1=t1.id) where t.Status='1' and concat(t.Radiology,'-',t.Description,'-',t1.Radiologytypemaster)=@name";
                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                con.Open();
                                                        cmd = new SqlCommand(qry, con);
                                                        cmd.Parameters.AddWithValue("@name", Chiefcomplaintname.ToString());
                                                        DataSet dag = new DataSet();
                                                        SqlDataAdapter dga = new SqlDataAdapter(cmd);
                                                        dga.Fill(dag);
                                                        if (dag != null && dag.Tables[0].Rows.Count != 0)
                                                        {
                                                                // "R" routes the entry to tblopdrediologytable.
                                                                type = "R";
                                                        }
                                                }
                                                catch
                                                {
                                                }
                                        }
                                        else
                                        {
                                                // A test match is checked first, so a name found in
                                                // both places is treated as a test.
                                                type = "P";
                                        }
                                }
                                catch
                                {
                                }
                                // type stays empty when neither query matched or both threw; the
                                // entry then writes nothing and ok is not changed.
                                if (type == "P")
                                {
                                        try
                                        {
                                                // Test order row: typed 'OPD', teststatus '3', with
                                                // this request's date and time and the visit's
                                                // doctorid.
                                                cmd = new SqlCommand("insert into tblreceptiontestopddetails (Recptid,testid,Date,doctorid,Time,FinancialYear,type,teststatus) values(@Recptid,@testid,@Date,@doctorid,@Time,@FinancialYear,'OPD','3')", con);
                                                cmd.Parameters.AddWithValue("@Recptid", Patietnautoid);
                                                cmd.Parameters.AddWithValue("@testid", testnameid);
                                                cmd.Parameters.AddWithValue("@Date", tdate);
                                                cmd.Parameters.AddWithValue("@doctorid", doctorid);
                                                cmd.Parameters.AddWithValue("@Time", time);
                                                // FinancialYear from Global.Activesession, or an
                                                // empty string when that yields null.
                                                cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                                                if (con.State == System.Data.ConnectionState.Closed)
                                                        con.Open();
                                                cmd.ExecuteNonQuery();
                                                con.Close();
                                        }
                                        catch
                                        {
                                                // A failed test insert sets ok false and the loop
                                                // continues with the next entry.
                                                ok = false;
                                        }
                                }
                                else if (type == "R")
                                {
                                        try
                                        {
                                                // Radiology order row with status '6', the same date
                                                // and time, and the doctor id in the Doctorid
                                                // column.
                                                cmd = new SqlCommand("insert into tblopdrediologytable (RadilogyMasterid,Patientid,Date,Doctorid,Time,FinancialYear,status) values(@RadilogyMasterid,@Patientid,@Date,@Doctorid,@Time,@FinancialYear,'6')", con);
                                                cmd.Parameters.AddWithValue("@RadilogyMasterid", testnameid);
                                                cmd.Parameters.AddWithValue("@Patientid", Patietnautoid);
                                                cmd.Parameters.AddWithValue("@Date", tdate);
                                                cmd.Parameters.AddWithValue("@Doctorid", doctorid);
                                                cmd.Parameters.AddWithValue("@Time", time);
                                                cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                                                if (con.State == System.Data.ConnectionState.Closed)
                                                        con.Open();
                                                cmd.ExecuteNonQuery();
                                                // Closed after each successful insert; the next
                                                // entry's checks reopen the connection.
                                                con.Close();
                                        }
                                        catch
                                        {
                                                // A failed radiology insert sets ok false just as a
                                                // failed test insert does.
                                                ok = false;
                                        }
                                }
                        }
                        // true means no order insert threw; skipped, unclassified entries do not
                        // count as failures.
                        f = ok;

                        return Json(new be<bool>(f));
                }
                /// <summary>
                /// Replaces the findings a patient has in tblopddoctorfindingdetailsfood, resolving
                /// new texts through medicinelimit_master, whose Doctorfind column holds the text.
                /// Structure and error handling follow InsertExamfindigdetailsd step by step, only
                /// with these two tables: no transaction, delete errors ignored, every entry tried,
                /// and ok false after any failed detail insert.
                /// </summary>
                [HttpPost]
                public async Task<JsonResult> insertintoadvicepreventive([FromBody] List<Priscription> user)
                {
                        bool f = false;
                        // Date text written to the date column of every row in this call.
                        string tdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                        string treatmentid = "";
                        string Patietnautoid = "";
                        string doctorid = "";
                        try
                        {
                                // Only the first entry's values are read; the rows below use
                                // Patietnautoid but neither treatmentid nor doctorid.
                                treatmentid = user[0].treatmentid.ToString();
                        }
                        catch
                        {
                        }
                        if (treatmentid == "")
                        {
                                treatmentid = "";
                        }
                        try
                        {
                                Patietnautoid = user[0].Patietnautoid.ToString();
                        }
                        catch
                        {
                        }
                        if (Patietnautoid == "")
                        {
                                Patietnautoid = "";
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

                        var connectionstring = _configuration.GetConnectionString("DatabaseConnection");
                        using var con = new SqlConnection(connectionstring);
                        string query, qry;
                        bool ok = true;

                        SqlCommand cmd1, cmd;
                        try
                        {
                                // Deletes the patient's existing rows by Patientid; an error is
                                // caught and the inserts still follow.
                                string updquery1 = "delete from tblopddoctorfindingdetailsfood where Patientid=@Patientid ";
                                cmd1 = new SqlCommand(updquery1, con);
                                cmd1.Parameters.AddWithValue("@Patientid", Patietnautoid);
                                if (con.State == System.Data.ConnectionState.Closed)
                                        con.Open();
                                cmd1.ExecuteNonQuery();
                        }
                        catch
                        {
                        }
                        // All entries are attempted in order; a null list throws at user.Count
                        // here.
                        for (int i = 0; i < user.Count; i++)
                        {
                                string cname = "";
                                string Status = "";
                                try
                                {
                                        // Posted id as text; "0" resolves the name through
                                        // medicinelimit_master, and any other value is stored as
                                        // doctorfindid unchanged.
                                        Status = user[i].Chiefcomplaintnameid.ToString();
                                }
                                catch { }
                                string cnameid = Status.ToString();
                                try
                                {
                                        if (Status == "0")
                                        {
                                                try
                                                {
                                                        // Free text used only on the "0" path; an empty
                                                        // value is looked up and possibly inserted like any
                                                        // other.
                                                        cname = user[i].Chiefcomplaintname.ToString();
                                                }
                                                catch
                                                {
                                                }
                                                if (cname == "")
                                                {
                                                        cname = "";
                                                }
                                                //**** check exist or not and add to advice master
                                                try
                                                {
                                                        // Exact-text match on Doctorfind with Status '0' in
                                                        // medicinelimit_master.
                                                        qry = "Select id from medicinelimit_master where Doctorfind =@name and Status='0'";
                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                con.Open();
                                                        cmd = new SqlCommand(qry, con);
                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                        DataSet ds = new DataSet();
                                                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                                                        da.Fill(ds);
                                                        if (ds == null || ds.Tables[0].Rows.Count == 0)
                                                        {
                                                                try
                                                                {
                                                                        // The new text is added with status '0' and commits
                                                                        // at once; a failure is swallowed before the
                                                                        // re-select.
                                                                        query = "insert into medicinelimit_master(Doctorfind,status) values(@name,'0')";
                                                                        cmd = new SqlCommand(query, con);
                                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                                con.Open();
                                                                        cmd.ExecuteNonQuery();
                                                                        // Closed so the following select reopens the
                                                                        // connection through its state check.
                                                                        con.Close();
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                        // Re-reads the id by text. With no match, cnameid
                                                                        // stays "0" and that value is stored in the detail
                                                                        // row.
                                                                        qry = "Select id from medicinelimit_master where Doctorfind=@name  and Status='0'";
                                                                        if (con.State == System.Data.ConnectionState.Closed)
                                                                                con.Open();
                                                                        cmd = new SqlCommand(qry, con);
                                                                        cmd.Parameters.AddWithValue("@name", cname);
                                                                        DataSet dsd = new DataSet();
                                                                        SqlDataAdapter dad = new SqlDataAdapter(cmd);
                                                                        dad.Fill(dsd);
                                                                        if (dsd != null && dsd.Tables[0].Rows.Count != 0)
                                                                        {
                                                                                // The first returned id is used when several rows
                                                                                // share the text.
                                                                                cnameid = dsd.Tables[0].Rows[0]["id"].ToString();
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
                                                                        // Existing text: its first matching id is reused.
                                                                        cnameid = ds.Tables[0].Rows[0]["id"].ToString();
                                                                }
                                                                catch
                                                                {
                                                                        // Fixed id "1" when reading the existing id throws.
                                                                        cnameid = "1";
                                                                }
                                                        }
                                                }
                                                catch
                                                { }
                                        }
                                }
                                catch { }
                                try
                                {
                                        try
                                        {
                                                // One row per entry with an empty Font, today's date
                                                // and FinancialYear; no doctor, type or Status1
                                                // values are written here.
                                                cmd = new SqlCommand("insert into tblopddoctorfindingdetailsfood (Patientid,doctorfindid,Font,date,FinancialYear) values(@Patientid,@doctorfindid,'',@date,@FinancialYear)", con);
                                                cmd.Parameters.AddWithValue("@Patientid", Patietnautoid);
                                                cmd.Parameters.AddWithValue("@doctorfindid", cnameid);
                                                cmd.Parameters.AddWithValue("@date", tdate);
                                                cmd.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                                                if (con.State == System.Data.ConnectionState.Closed)
                                                        con.Open();
                                                cmd.ExecuteNonQuery();
                                                con.Close();
                                        }
                                        catch
                                        {
                                                // A failed insert sets ok false; rows already
                                                // written stay and the next entry is still tried.
                                                ok = false;
                                        }
                                }
                                catch
                                {
                                }
                        }
                        // Reports whether every detail insert succeeded; delete and master
                        // failures are not reflected.
                        f = ok;

                        return Json(new be<bool>(f));
                }
        }
}
