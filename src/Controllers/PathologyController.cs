/*
 * Runs the pathology lab screens. It lists patients whose tests are pending (teststatus '3') or
 * completed ('4'), returns a test's feature rows as JSON for entry or editing, saves results into
 * tblpathologyprocess inside a transaction, and renders reports as PDF. The selected patient, the
 * sex text and the patient type pass between actions through session keys written by Regularpath,
 * Regularpathupdate and Regularpathreport. After a save commits, follow-up steps mark the test '4'
 * and assign a lab number; for non-IPD patients they merge the reports into a PDF whose Base64
 * reaches pdfbyte through pdfbyteforsavetimepdf. Report PDFs wait in session under
 * "PathologyReport.pdf" for PrintPathlab and PathologyReportPdf.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.Json;
using WebApplication1.Models;
using HtmltoPDF;
using Microsoft.AspNetCore.Hosting;
using static WebApplication1.Controllers.HomeController;
using DataSet = System.Data.DataSet;
using RtfPipe;

namespace WebApplication1.Controllers
{
    /// <summary>
    /// MVC creates a new controller instance for each request, so instance fields such as
    /// pdfbyteforsavetimepdf hold values only for the request that set them. The SessionCheck
    /// attribute on the class applies to every action in it.
    /// </summary>
    [SessionCheck]
    public class PathologyController : Controller
    {
        /// <summary>
        /// Supplies the "DatabaseConnection" connection string. Each action opens its own
        /// SqlConnection from it rather than sharing one across actions.
        /// </summary>
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Used for WebRootPath, from which the report builders form the file-system path of the
        /// logo image placed in the report HTML.
        /// </summary>
        private readonly IWebHostEnvironment _webHostEnvironment;
        /// <summary>
        /// Holds the Base64 of the last merged PDF. It is written at the end of
        /// combinepdfmergeredkworffnaldpathology and read right after that call by both save
        /// actions to fill tblreceptiontestopddetails.pdfbyte. If the merge throws, the try around
        /// the call in each save action skips the pdfbyte update entirely.
        /// </summary>
        string pdfbyteforsavetimepdf = "";
        public PathologyController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {
            // Both services come from dependency injection and are stored for later use by the
            // actions.
            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;
        }

        /// <summary>
        /// HTML-encodes a value so it appears as text in the report markup, turning null into "".
        /// For example, "Hb &lt;12" becomes "Hb &amp;lt;12". The report builders pass database text
        /// through it before concatenating it into their HTML strings.
        /// </summary>
        private static string HtmlText(string value)
        {
            return System.Net.WebUtility.HtmlEncode(value ?? "");
        }

        /// <summary>
        /// Saves first-time results for one test. It reads header values from the first update,
        /// deletes earlier rows for that patient, test, receipt row and layout flag, inserts one
        /// tblpathologyprocess row per update, and commits. Afterwards, outside the transaction, it
        /// assigns a lab number if the patient has none and marks the test row teststatus '4' with
        /// the remark in status5. For non-IPD patients with no pending tests left, it builds the
        /// PDF and the ABDM record. It returns 200 with mutipleRowsAffected true only when that
        /// last branch ran.
        /// </summary>
        [HttpPost]
        public IActionResult SaveProductValues([FromBody] List<WebApplication1.Models.ProductValueUpdate> updates)
        {
            // Gives today as "yyyy-MM-dd" and the time as 12-hour "hh:mm tt"; for example, 14:05
            // becomes "02:05 PM". Both strings are stored as text in dated and timedd, and the
            // AM/PM designator follows the server's current culture.
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();

            string recepmasterautoid = "";
            string receptmasterdetailsautoid = "";
            string patientautoid = "";
            int testId = 0;
            int broudfeaturesvalue = 0;
            bool checkforconsulteddate = false;
            string remarkmain = "";
            // This key is written by Regularpath or Regularpathupdate. The value "IPD" skips the
            // PDF and ABDM steps after saving. A missing key reads as null, which counts as
            // non-IPD.
            string ptyperegular = HttpContext.Session.GetString("ptypeRegularpath");
            // Each endpoint re-reads the connection string. A missing or empty one ends the
            // request with 400 before any input is read.
            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            if (string.IsNullOrEmpty(connectionString))
            {
                return BadRequest(new { success = false, message = "Database connection string not configured" });
            }

            try
            {
                // This block only copies header values out of the request; no database call
                // happens inside it.
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    // The loop body runs once, taking the remark, patient id, receipt row id, test
                    // id and layout flag from updates[0]. A null or empty list throws here. The
                    // empty catch swallows it, so the defaults ("" and 0) flow into the delete
                    // below.
                    for (int i = 0; i < 1; i++)
                    {
                        remarkmain = updates[i].Descriptioncomment;
                        patientautoid = updates[i].Recptid;
                        recepmasterautoid = updates[i].Rectestopdsid;
                        testId = updates[i].TestId;
                        // The widalreprot value from the first item decides the column layout for
                        // every row inserted below, whatever later items carry, because
                        // broudfeaturesvalue is not reassigned inside the insert loop.
                        broudfeaturesvalue = updates[i].widalreprot;
                    }
                }
            }
            catch
            {

            }

            try
            {
                string werty = "0";

                // A second connection is opened for the real work. The delete and all the inserts
                // share one transaction, so a failure part way leaves the earlier results of the
                // test untouched.
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    using (SqlTransaction transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            // Removing earlier rows first makes a repeat save replace the test's
                            // results rather than duplicate them. The filter also includes
                            // testtype, so rows saved earlier under the other layout flag are not
                            // deleted.
                            string sql = "delete from tblpathologyprocess  where patientid=@patientid and testid=@testid and receiptmasterid=@receiptmasterid and testtype=@testtype";
                            SqlCommand cmddelete = new SqlCommand(sql, connection, transaction);
                            // The delete uses the header values taken from updates[0], while the
                            // inserts take ids from each item.
                            cmddelete.Parameters.AddWithValue("@patientid", patientautoid ?? "");
                            cmddelete.Parameters.AddWithValue("@testid", testId.ToString());
                            cmddelete.Parameters.AddWithValue("@receiptmasterid", recepmasterautoid ?? "");
                            cmddelete.Parameters.AddWithValue("@testtype", broudfeaturesvalue.ToString());
                            cmddelete.ExecuteNonQuery();
                            // patientautoid, recepmasterautoid and testId are overwritten for each
                            // item, so every statement after the loop uses the values of the last
                            // update in the list.
                            foreach (var update in updates)
                            {
                                patientautoid = update.Recptid;
                                recepmasterautoid = update.Rectestopdsid;
                                testId = update.TestId;
                                string stringforresult = "";
                                try
                                {
                                    List<SqlParameter> parameters = new List<SqlParameter>();
                                    // Layout flag 1 stores five text fields in f1..f5:
                                    // FeatureName, MinValue, MaxValue, Unit and Duration, in that
                                    // order. GetCitiesByDepartmentupdate maps them back into the
                                    // same model fields, and the single-test report prints them as
                                    // five columns. Any other flag stores ActualValue in
                                    // actualvalues and Duration in valuestatus.
                                    if (broudfeaturesvalue == 1)
                                    {
                                        string actualvalues = update.FeatureName;
                                        string minvalues = update.MinValue;
                                        string maxvalues = update.MaxValue;
                                        string units = update.Unit;
                                        string valuestatusQ = update.Duration;
                                        stringforresult = "insert into tblpathologyprocess (patientid,testid,featureid,f1,f2,f3,f4,f5,dated,timedd,receiptmasterid,remark,testtype) values(@patientid,@testid,@featureid,@f1,@f2,@f3,@f4,@f5,@dated,@timedd,@receiptmasterid,@remark,@testtype)";
                                        // Calling ToString on a null field throws
                                        // NullReferenceException. The catch below rethrows it, and
                                        // the handler around the transaction rolls everything back
                                        // and returns 400 with the exception message.
                                        parameters.Add(new SqlParameter("@patientid", patientautoid.ToString()));
                                        parameters.Add(new SqlParameter("@testid", update.TestId.ToString()));
                                        parameters.Add(new SqlParameter("@featureid", update.FeatureId.ToString()));
                                        parameters.Add(new SqlParameter("@f1", actualvalues.ToString()));
                                        parameters.Add(new SqlParameter("@f2", minvalues.ToString()));
                                        parameters.Add(new SqlParameter("@f3", maxvalues.ToString()));
                                        parameters.Add(new SqlParameter("@f4", units.ToString()));
                                        parameters.Add(new SqlParameter("@f5", valuestatusQ.ToString()));
                                        // The date and time strings computed at the top are shared
                                        // by every row in the batch, so all features of one save
                                        // carry the same dated and timedd.
                                        parameters.Add(new SqlParameter("@dated", strsavedate.ToString()));
                                        parameters.Add(new SqlParameter("@timedd", strr.ToString()));
                                        parameters.Add(new SqlParameter("@receiptmasterid", recepmasterautoid.ToString()));
                                        // receptmasterdetailsautoid is assigned "" at the top and
                                        // not changed in this method, so remark is stored as an
                                        // empty string.
                                        parameters.Add(new SqlParameter("@remark", receptmasterdetailsautoid.ToString()));
                                        parameters.Add(new SqlParameter("@testtype", broudfeaturesvalue.ToString()));
                                    }
                                    else
                                    {
                                        stringforresult = "insert into tblpathologyprocess (patientid,testid,featureid,actualvalues,valuestatus,dated,timedd,receiptmasterid,remark,testtype) values(@patientid,@testid,@featureid,@actualvalues,@valuestatus,@dated,@timedd,@receiptmasterid,@remark,@testtype)";
                                        parameters.Add(new SqlParameter("@patientid", patientautoid.ToString()));
                                        parameters.Add(new SqlParameter("@testid", update.TestId.ToString()));
                                        parameters.Add(new SqlParameter("@featureid", update.FeatureId.ToString()));
                                        parameters.Add(new SqlParameter("@actualvalues", update.ActualValue.ToString()));
                                        parameters.Add(new SqlParameter("@valuestatus", update.Duration.ToString()));
                                        parameters.Add(new SqlParameter("@dated", strsavedate.ToString()));
                                        parameters.Add(new SqlParameter("@timedd", strr.ToString()));
                                        parameters.Add(new SqlParameter("@receiptmasterid", recepmasterautoid.ToString()));
                                        parameters.Add(new SqlParameter("@remark", receptmasterdetailsautoid.ToString()));
                                        parameters.Add(new SqlParameter("@testtype", broudfeaturesvalue.ToString()));
                                    }
                                    using (SqlCommand command = new SqlCommand(stringforresult, connection, transaction))
                                    {
                                        // Each item gets its own command built from the list
                                        // prepared in its branch. Parameter names must match the
                                        // placeholders of the chosen INSERT text.
                                        command.Parameters.AddRange(parameters.ToArray());
                                        int affectedRows = command.ExecuteNonQuery();
                                        // A zero row count rolls back the whole batch, including
                                        // the delete, and stops with 400 naming the test and
                                        // feature that were being written.
                                        if (affectedRows == 0)
                                        {
                                            transaction.Rollback();
                                            return BadRequest(new { success = false, message = $"No record found for TestId: {update.TestId}, FeatureId: {update.FeatureId}" });
                                        }
                                    }
                                }
                                catch
                                {
                                    // The exception is rethrown unchanged so that the catch around
                                    // the transaction performs the rollback and builds the error
                                    // response.
                                    throw;
                                }
                            }
                            // Results become durable here. Everything after runs on the same
                            // connection without the transaction, and those steps catch their own
                            // failures, so a failed follow-up does not undo the saved results.
                            transaction.Commit();

                            // A lab number is assigned only if aaatbllabidforpathlab has no row
                            // for this patinethid, so a patient keeps the same number across later
                            // saves.
                            string reportnumberandstatus = "0";
                            try
                            {
                                string akajson1 = "select id from aaatbllabidforpathlab where patinethid=@patinethid";
                                // The connection is still open after the commit, but each later
                                // step checks the state because an earlier step may have closed
                                // it.
                                if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                DataSet dxcx = new DataSet();
                                SqlCommand dfdfc1 = new SqlCommand(akajson1, connection);
                                dfdfc1.Parameters.AddWithValue("@patinethid", patientautoid ?? "");
                                SqlDataAdapter akajson11 = new SqlDataAdapter(dfdfc1);
                                akajson11.Fill(dxcx);
                                // A non-empty result means the patient already has a lab number,
                                // and nothing is inserted.
                                if (dxcx == null || dxcx.Tables[0].Rows.Count == 0)
                                {

                                    try
                                    {
                                        // The next number is MAX(Status2)+1; for example, a
                                        // maximum of 41 gives "42". On an empty table MAX still
                                        // returns one row holding NULL, so the branch below is not
                                        // taken. Convert.ToInt32("") then throws, the catch leaves
                                        // 0, and the number becomes "1".
                                        string akajson = "select max(Status2) as 'Status2' from aaatbllabidforpathlab";
                                        if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                        DataSet dxc = new DataSet();
                                        SqlCommand dfdfc = new SqlCommand(akajson, connection);
                                        SqlDataAdapter akajson12 = new SqlDataAdapter(dfdfc);
                                        akajson12.Fill(dxc);
                                        if (dxc == null || dxc.Tables[0].Rows.Count == 0)
                                        {
                                            reportnumberandstatus = "1";
                                        }
                                        else
                                        {

                                            int finalidentifidervalue = 0;
                                            try
                                            {
                                                // A non-numeric Status2 also lands in the empty
                                                // catch and yields "1" as the next number.
                                                finalidentifidervalue = Convert.ToInt32(dxc.Tables[0].Rows[0]["Status2"].ToString());

                                            }
                                            catch
                                            {

                                            }
                                            reportnumberandstatus = (finalidentifidervalue + 1).ToString();

                                        }

                                    }
                                    catch { }
                                    try
                                    {
                                        // The new number is inserted even when the MAX lookup
                                        // failed, in which case reportnumberandstatus is still
                                        // "0".
                                        string sqlr = "insert into aaatbllabidforpathlab (patinethid,status2) values(@patinethid,@status2)";
                                        dfdfc1 = new SqlCommand(sqlr, connection);
                                        dfdfc1.Parameters.AddWithValue("@patinethid", patientautoid ?? "");
                                        dfdfc1.Parameters.AddWithValue("@status2", reportnumberandstatus.ToString());
                                        if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                        dfdfc1.ExecuteNonQuery();
                                        // Closing here forces the next step to reopen, which is
                                        // why each later step checks State before it runs.
                                        connection.Close();
                                    }
                                    catch
                                    { }

                                }

                            }
                            catch
                            {

                            }


                            try
                            {
                                // Marks the test row completed (teststatus '4'), which moves it
                                // out of the entry lists (filtered on '3') into the update and
                                // report lists. It also stores the first item's Descriptioncomment
                                // in status5, the Comment text on the single-test report.
                                string sqlr = "update tblreceptiontestopddetails set teststatus='4',status5=@status5 where Recptid=@recptid and testid=@testid and rectestopdsid=@rectestopdsid";
                                SqlCommand cmd = new SqlCommand(sqlr, connection);
                                cmd.Parameters.AddWithValue("@status5", remarkmain ?? "");
                                cmd.Parameters.AddWithValue("@recptid", patientautoid ?? "");
                                cmd.Parameters.AddWithValue("@testid", testId.ToString());
                                cmd.Parameters.AddWithValue("@rectestopdsid", recepmasterautoid ?? "");
                                // This update runs whether or not the lab number step succeeded.
                                // Its own failure is ignored, so the test can stay at '3' while
                                // its results are saved.
                                if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                cmd.ExecuteNonQuery();
                                connection.Close();
                            }
                            catch
                            {

                            }
                             // Patients of type "IPD" stop here. For them the response flag stays
                             // false.
                             if (ptyperegular!="IPD")
                            {
                            try
                            {
                                // Looks for tests of this patient still at teststatus '3'. Only
                                // when none remain does the PDF and ABDM work run and the response
                                // flag turn true. If tests are still pending, the save ends after
                                // the status update.
                                string chkred = "select teststatus from tblreceptiontestopddetails  where Recptid=@recptid  and teststatus='3'";
                                if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                DataSet x1 = new DataSet();
                                SqlCommand cmdsd = new SqlCommand(chkred, connection);
                                cmdsd.Parameters.AddWithValue("@recptid", patientautoid ?? "");
                                SqlDataAdapter dsa = new SqlDataAdapter(cmdsd);
                                dsa.Fill(x1);
                                if (x1 == null || x1.Tables[0].Rows.Count == 0)
                                {
                                    checkforconsulteddate = true;
                                    string abhanumbermain = "";
                                    try
                                    {
                                        // Loads ABHA details for the patient within the financial
                                        // year held in Global.Activesession. The aliases rename
                                        // abhaaddress to 'voteridcard' and abhanumber to
                                        // 'pancard', and [20newrecord5] becomes abhanumbermain,
                                        // the key used in the ABDM table.
                                        string sqlrx = "select t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',t.[20newrecord5],t.remark from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@repdetailid  and t.FinancialYear=@financialyear";

                                        if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                        cmdsd = new SqlCommand(sqlrx, connection);
                                        cmdsd.Parameters.AddWithValue("@repdetailid", patientautoid ?? "");
                                        cmdsd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                                        DataSet ds5x = new DataSet();
                                        SqlDataAdapter dfds5x = new SqlDataAdapter(cmdsd);
                                        dfds5x.Fill(ds5x);
                                        // With no matching row, neither the PDF nor the ABDM
                                        // insert happens, but the response flag is already true.
                                        if (ds5x != null && ds5x.Tables[0].Rows.Count != 0)
                                        {
                                            string abhad = ds5x.Tables[0].Rows[0]["pancard"].ToString();
                                            string abhaa = ds5x.Tables[0].Rows[0]["voteridcard"].ToString();

                                            abhanumbermain = ds5x.Tables[0].Rows[0]["20newrecord5"].ToString();
                                            // The merged PDF is built only when an ABHA number is
                                            // present.
                                            if (abhad != "")
                                            {
                                                // combinepdfmergeredkworffnaldpathology is called as
                                                // a plain method. Its returned file is discarded,
                                                // and what matters are its side effects: the session
                                                // PDF and pdfbyteforsavetimepdf.
                                                combinepdfmergeredkworffnaldpathology(patientautoid);
                                                try
                                                {
                                                    // Stores the merged Base64 on the row of the test
                                                    // just saved, although the PDF merges pages for the
                                                    // patient's completed tests.
                                                    string sqlssd = "Update tblreceptiontestopddetails set pdfbyte=@pdfbyte where Recptid=@recptid and testid=@testid and rectestopdsid=@rectestopdsid";
                                                    cmdsd = new SqlCommand(sqlssd, connection);
                                                    cmdsd.Parameters.AddWithValue("@pdfbyte", pdfbyteforsavetimepdf ?? "");
                                                    cmdsd.Parameters.AddWithValue("@recptid", patientautoid ?? "");
                                                    cmdsd.Parameters.AddWithValue("@testid", testId.ToString());
                                                    cmdsd.Parameters.AddWithValue("@rectestopdsid", recepmasterautoid ?? "");
                                                    if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                                    cmdsd.ExecuteNonQuery();
                                                    connection.Close();
                                                }
                                                catch
                                                {

                                                }
                                            }
                                            // This lookup and insert run whether or not the ABHA
                                            // number was empty, as long as the reception row was
                                            // found.
                                            try
                                            {
                                                DataSet ds511 = new DataSet();
                                                // There is one DiagnosticReport row per
                                                // abhanumbermain and patient. The insert happens
                                                // only if this lookup finds none, so repeat saves do
                                                // not add another.
                                                string sqlh2ss = "select abhanumber from [19abdmpriscriptiondetailsdfi] where patientautoid=@patientautoid and patientmasterid=@patientmasterid and prescriptiontype='DiagnosticReport'";
                                                if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                                cmdsd = new SqlCommand(sqlh2ss, connection);
                                                cmdsd.Parameters.AddWithValue("@patientautoid", abhanumbermain);
                                                cmdsd.Parameters.AddWithValue("@patientmasterid", patientautoid ?? "");

                                                ds511 = new DataSet();
                                                SqlDataAdapter sd2s11 = new SqlDataAdapter(cmdsd);
                                                sd2s11.Fill(ds511);
                                                if (ds511 == null || ds511.Tables[0].Rows.Count == 0)
                                                {
                                                    string secondidfinal = "";
                                                    try
                                                    {
                                                        // patientautoidcomnile is abhanumbermain with "-5"
                                                        // appended; for example, "1234" becomes "1234-5".
                                                        // This insert also sets secondid to '5', which the
                                                        // insert in SaveProductValuesupdate does not.
                                                        secondidfinal = abhanumbermain + "-5";
                                                        string sqlrxxx = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype,patientautoidcomnile,secondid) values('DiagnosticReport',@addressnew,@abhanumber,@patientautoid,@patientmasterid,'1',@patientautoidcomnile,'5')";
                                                        cmdsd = new SqlCommand(sqlrxxx, connection);
                                                        cmdsd.Parameters.AddWithValue("@addressnew", abhaa);
                                                        cmdsd.Parameters.AddWithValue("@abhanumber", abhad);
                                                        cmdsd.Parameters.AddWithValue("@patientautoid", abhanumbermain);
                                                        cmdsd.Parameters.AddWithValue("@patientmasterid", patientautoid ?? "");
                                                        cmdsd.Parameters.AddWithValue("@patientautoidcomnile", secondidfinal);
                                                        if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                                        cmdsd.ExecuteNonQuery();
                                                        // Closing after the insert leaves the connection
                                                        // closed for the using block to dispose.
                                                        connection.Close();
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


                                }



                            }
                            catch
                            {

                            }
                            }

                            // This line is reached even if follow-up steps failed, because they
                            // swallow their errors. A 200 therefore means the results were
                            // committed, not that the lab number, status or PDF steps succeeded.
                            return Ok(new { success = true, mutipleRowsAffected = checkforconsulteddate });
                        }
                        catch (Exception ex)
                        {

                            // This handler is reached when the delete or an insert fails before
                            // the commit. The rollback leaves the previous rows for the test in
                            // place.
                            transaction.Rollback();
                            return BadRequest(new { success = false, message = ex.Message });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures that happen while opening the connection or starting the
                // transaction.
                return BadRequest(new { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Edits two dates for one receipt row using only updates[0]. TokenPhno is the patient id
        /// and Testnameid the receipt row id (rectestopdsid). TokenNO is a new result date for
        /// tblpathologyprocess.dated, and Testname is a new date for
        /// tblreceptiontestopddetails.Date. Both updates share one transaction, and either may be
        /// skipped.
        /// </summary>
        public IActionResult SaveProductValuesupdatecollandreporting([FromBody] List<WebApplication1.Models.Priscription> updates)
        {
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();

            int teststatusindex = 0;
            int detailindex=0;
             string ptyperegular = HttpContext.Session.GetString("ptypeRegularpath");

            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            if (string.IsNullOrEmpty(connectionString))
            {
                return BadRequest(new { success = false, message = "Database connection string not configured" });
            }
            string patientid ="";
            // Each field is read defensively: a null list, a missing element or a null field
            // leaves "" and then "0". For the two dates, "0" means that update is skipped.
            try { patientid = updates[0].TokenPhno.ToString(); } catch { }
            if (patientid == ""){ patientid = "0"; }
            string testindex = "";
            try { testindex = updates[0].Testnameid.ToString(); } catch { }
            if (testindex == ""){ testindex = "0"; }
            string date = "";
            try { date = updates[0].Testname.ToString(); } catch { }
            if (date == "") { date = "0"; }
            string consulteddate = "";
            try{consulteddate = updates[0].TokenNO.ToString();} catch{}
            if (consulteddate == ""){consulteddate = "0";}

            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    using (SqlTransaction transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            // A supplied result date that matches no rows rolls back and returns
                            // 400. An unknown patient or receipt row therefore produces no change.
                            if (consulteddate != "0")
                            {
                                try
                                {

                                    string stringforresult = "update tblpathologyprocess set dated=@dated where patientid=@patientid and receiptmasterid=@receiptmasterid";
                                    using (SqlCommand command = new SqlCommand(stringforresult, connection, transaction))
                                    {
                                        // The date string is passed exactly as received. No
                                        // parsing or format check happens here, so the database
                                        // column's conversion rules decide what is accepted.
                                        command.Parameters.AddWithValue("@dated", consulteddate);
                                        command.Parameters.AddWithValue("@patientid", patientid);
                                        command.Parameters.AddWithValue("@receiptmasterid", testindex);
                                        int affectedRows = command.ExecuteNonQuery();
                                        if (affectedRows == 0)
                                        {
                                            transaction.Rollback();
                                            return BadRequest(new { success = false, message = $"No record found for TestId:" });
                                        }
                                    }
                                }
                                catch
                                {
                                    throw;
                                }
                            }
                            // This update runs after the first one, inside the same transaction.
                            // If it finds no row, the rollback also undoes the dated change above.
                            if (date != "0")
                            {
                                try
                                {
                                    string stringforresult = "update tblreceptiontestopddetails set Date =@date where Recptid=@recptid and rectestopdsid=@rectestopdsid";
                                    using (SqlCommand command = new SqlCommand(stringforresult, connection, transaction))
                                    {
                                        command.Parameters.AddWithValue("@date", date);
                                        command.Parameters.AddWithValue("@recptid", patientid);
                                        command.Parameters.AddWithValue("@rectestopdsid", testindex);
                                        int affectedRows = command.ExecuteNonQuery();
                                        if (affectedRows == 0)
                                        {
                                            transaction.Rollback();
                                            return BadRequest(new { success = false, message = $"No record found for TestId:" });
                                        }
                                    }
                                }
                                catch
                                {
                                    throw;
                                }
                            }
                            // Both date changes become visible together here. Nothing else is
                            // updated by this action.
                            transaction.Commit();

                            return Ok(new { success = true });
                        }
                        catch (Exception ex)
                        {
                            // Any exception inside the transaction, including one rethrown from
                            // the blocks above, rolls back both updates and returns its message as
                            // 400.
                            transaction.Rollback();
                            return BadRequest(new { success = false, message = ex.Message });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return BadRequest(new { success = false, message = ex.Message });
            }
        }
      

        /// <summary>
        /// Edits saved results in place. Each update changes one tblpathologyprocess row matched by
        /// patient, test, feature and receipt row, so each feature must already have a row from
        /// SaveProductValues or the batch rolls back. Unlike the first save, the layout flag,
        /// remark and ids come from each item. The last item's values feed the follow-up steps: lab
        /// number, status '4' with remark, and for non-IPD patients a fresh merged PDF plus the
        /// ABDM record.
        /// </summary>
        public IActionResult SaveProductValuesupdate([FromBody] List<WebApplication1.Models.ProductValueUpdate> updates)
        {
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();

            string recepmasterautoid = "";
            string receptmasterdetailsautoid = "";
            string patientautoid = "";
            int testId = 0;
            int broudfeaturesvalue = 0;
            string remarkmain = "";
            string ptyperegular = HttpContext.Session.GetString("ptypeRegularpath");
            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            if (string.IsNullOrEmpty(connectionString))
            {
                return BadRequest(new { success = false, message = "Database connection string not configured" });
            }


            try
            {
                string reportnumberandstatus = "0";

                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    using (SqlTransaction transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            // For every item the ids, remark and flag are reassigned, so the
                            // follow-up steps after the loop see the values of the last item.
                            foreach (var update in updates)
                            {
                                patientautoid = update.Recptid;
                                recepmasterautoid = update.Rectestopdsid;
                                testId = update.TestId;
                                remarkmain = update.Descriptioncomment;
                                broudfeaturesvalue = update.widalreprot;
                                string stringforresult = "";
                                List<SqlParameter> parameters = new List<SqlParameter>();
                                // The flag is read per item here, so items in one batch can update
                                // different column sets.
                                if (broudfeaturesvalue == 1)
                                {
                                    string actualvalues = update.FeatureName;
                                    string minvalues = update.MinValue;
                                    string maxvalues = update.MaxValue;
                                    string units = update.Unit;
                                    string valuestatusQ = update.Duration;
                                    // Flag 1 rewrites f1..f5 in the same order SaveProductValues
                                    // used: FeatureName, MinValue, MaxValue, Unit, Duration. The
                                    // dated and timedd values are left as first saved.
                                    stringforresult = "update tblpathologyprocess set f1=@f1,f2=@f2,f3=@f3,f4=@f4,f5=@f5 where patientid=@patientid and testid=@testid and featureid=@featureid and receiptmasterid=@receiptmasterid";
                                    parameters.Add(new SqlParameter("@f1", actualvalues.ToString()));
                                    parameters.Add(new SqlParameter("@f2", minvalues.ToString()));
                                    parameters.Add(new SqlParameter("@f3", maxvalues.ToString()));
                                    parameters.Add(new SqlParameter("@f4", units.ToString()));
                                    parameters.Add(new SqlParameter("@f5", valuestatusQ.ToString()));
                                    parameters.Add(new SqlParameter("@patientid", patientautoid.ToString()));
                                    parameters.Add(new SqlParameter("@testid", update.TestId.ToString()));
                                    parameters.Add(new SqlParameter("@featureid", update.FeatureId.ToString()));
                                    parameters.Add(new SqlParameter("@receiptmasterid", recepmasterautoid.ToString()));
                                }
                                else
                                {
                                    // The standard layout rewrites only actualvalues and
                                    // valuestatus. The feature's master range and unit are not
                                    // stored here.
                                    stringforresult = "update tblpathologyprocess set actualvalues=@actualvalues,valuestatus=@valuestatus where patientid=@patientid and testid=@testid and featureid=@featureid and receiptmasterid=@receiptmasterid";
                                    parameters.Add(new SqlParameter("@actualvalues", update.ActualValue.ToString()));
                                    parameters.Add(new SqlParameter("@valuestatus", update.Duration.ToString()));
                                    parameters.Add(new SqlParameter("@patientid", patientautoid.ToString()));
                                    parameters.Add(new SqlParameter("@testid", update.TestId.ToString()));
                                    parameters.Add(new SqlParameter("@featureid", update.FeatureId.ToString()));
                                    parameters.Add(new SqlParameter("@receiptmasterid", recepmasterautoid.ToString()));
                                }
                                using (SqlCommand command = new SqlCommand(stringforresult, connection, transaction))
                                {
                                    // Parameters are bound by name, so the order in which they
                                    // were added does not have to match the placeholder order.
                                    command.Parameters.AddRange(parameters.ToArray());
                                    int affectedRows = command.ExecuteNonQuery();
                                    // An UPDATE matching nothing (a feature never saved, or
                                    // changed ids) rolls back the earlier edits in the batch and
                                    // returns 400.
                                    if (affectedRows == 0)
                                    {
                                        transaction.Rollback();
                                        return BadRequest(new { success = false, message = $"No record found for TestId: {update.TestId}, FeatureId: {update.FeatureId}" });
                                    }
                                }
                            }
                            // The edited values become durable here. The steps below run outside
                            // the transaction and swallow their own failures.
                            transaction.Commit();

                            // The next lab number is computed before checking whether the patient
                            // already has one. It is used only if the insert below runs.
                            reportnumberandstatus = "0";
                            try
                            {
                                string akajson = "select max(Status2) as 'Status2' from aaatbllabidforpathlab";
                                if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                DataSet dxc = new DataSet();
                                SqlCommand dfdfc = new SqlCommand(akajson, connection);
                                SqlDataAdapter akajson1 = new SqlDataAdapter(dfdfc);
                                akajson1.Fill(dxc);
                                // MAX returns one row even on an empty table, so this branch is
                                // not taken then. The conversion of the NULL result fails and the
                                // number becomes "1".
                                if (dxc == null || dxc.Tables[0].Rows.Count == 0)
                                {
                                    reportnumberandstatus = "1";
                                }
                                else
                                {

                                    int finalidentifidervalue = 0;
                                    try
                                    {
                                        finalidentifidervalue = Convert.ToInt32(dxc.Tables[0].Rows[0]["Status2"].ToString());

                                    }
                                    catch
                                    {

                                    }
                                    reportnumberandstatus = (finalidentifidervalue + 1).ToString();

                                }

                            }
                            catch
                            {

                            }
                            // A lab number row is inserted only when the patient has none, so
                            // editing keeps the original number.
                            try
                            {
                                string akajson = "select id from aaatbllabidforpathlab where patinethid=@patinethid";
                                if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                DataSet dxc = new DataSet();
                                SqlCommand dfdfc = new SqlCommand(akajson, connection);
                                dfdfc.Parameters.AddWithValue("@patinethid", patientautoid ?? "");
                                SqlDataAdapter akajson1 = new SqlDataAdapter(dfdfc);
                                akajson1.Fill(dxc);
                                if (dxc == null || dxc.Tables[0].Rows.Count == 0)
                                {

                                    try
                                    {
                                        string sqlr = "insert into aaatbllabidforpathlab (patinethid,status2) values(@patinethid,@status2)";
                                        dfdfc = new SqlCommand(sqlr, connection);
                                        dfdfc.Parameters.AddWithValue("@patinethid", patientautoid ?? "");
                                        dfdfc.Parameters.AddWithValue("@status2", reportnumberandstatus.ToString());
                                        if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                        dfdfc.ExecuteNonQuery();
                                        connection.Close();
                                    }
                                    catch
                                    { }

                                }

                            }
                            catch
                            {

                            }
                            try
                            {
                                // Rewrites status5 with the last item's Descriptioncomment. Rows
                                // reached through the update screens are already at teststatus
                                // '4'.
                                string sqlr = "update tblreceptiontestopddetails set teststatus='4',status5=@status5 where Recptid=@recptid and testid=@testid and rectestopdsid=@rectestopdsid";
                                SqlCommand cmd = new SqlCommand(sqlr, connection);
                                cmd.Parameters.AddWithValue("@status5", remarkmain ?? "");
                                cmd.Parameters.AddWithValue("@recptid", patientautoid ?? "");
                                cmd.Parameters.AddWithValue("@testid", testId.ToString());
                                cmd.Parameters.AddWithValue("@rectestopdsid", recepmasterautoid ?? "");
                                if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                cmd.ExecuteNonQuery();
                                connection.Close();
                            }
                            catch
                            {

                            }
                            // Patients of type "IPD" skip the PDF and ABDM steps.
                            if (ptyperegular!="IPD")
                            {
                                try
                                {
                                    // Unlike SaveProductValues, the PDF is regenerated on each
                                    // non-IPD edit without checking for an ABHA number or for
                                    // pending tests. Its Base64 is then stored on the edited test
                                    // row.
                                    combinepdfmergeredkworffnaldpathology(patientautoid);
                                    try
                                    {
                                        string sqlssd = "Update tblreceptiontestopddetails set pdfbyte=@pdfbyte where Recptid=@recptid and testid=@testid and rectestopdsid=@rectestopdsid";
                                        SqlCommand cmdsd = new SqlCommand(sqlssd, connection);
                                        cmdsd.Parameters.AddWithValue("@pdfbyte", pdfbyteforsavetimepdf ?? "");
                                        cmdsd.Parameters.AddWithValue("@recptid", patientautoid ?? "");
                                        cmdsd.Parameters.AddWithValue("@testid", testId.ToString());
                                        cmdsd.Parameters.AddWithValue("@rectestopdsid", recepmasterautoid ?? "");
                                        if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                        cmdsd.ExecuteNonQuery();
                                        connection.Close();
                                    }
                                    catch
                                    {

                                    }
                                    // The ABDM step runs after the pdfbyte update and needs the
                                    // reception row in the active financial year.
                                    string abhanumbermain = "";
                                    try
                                    {
                                        string sqlrx = "select t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',t.[20newrecord5],t.remark from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@repdetailid  and t.FinancialYear=@financialyear";

                                        if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                        SqlCommand cmdsd = new SqlCommand(sqlrx, connection);
                                        cmdsd.Parameters.AddWithValue("@repdetailid", patientautoid ?? "");
                                        cmdsd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                                        DataSet ds5x = new DataSet();
                                        SqlDataAdapter dfds5x = new SqlDataAdapter(cmdsd);
                                        dfds5x.Fill(ds5x);
                                        if (ds5x != null && ds5x.Tables[0].Rows.Count != 0)
                                        {
                                            string abhad = ds5x.Tables[0].Rows[0]["pancard"].ToString();
                                            string abhaa = ds5x.Tables[0].Rows[0]["voteridcard"].ToString();

                                            abhanumbermain = ds5x.Tables[0].Rows[0]["20newrecord5"].ToString();
                                            try
                                            {
                                                DataSet ds511 = new DataSet();
                                                string sqlh2ss = "select abhanumber from [19abdmpriscriptiondetailsdfi] where patientautoid=@patientautoid and patientmasterid=@patientmasterid and prescriptiontype='DiagnosticReport'";
                                                if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                                cmdsd = new SqlCommand(sqlh2ss, connection);
                                                // The lookup key is [20newrecord5] of the patient's
                                                // reception row, paired with the patient's
                                                // rep_detailid.
                                                cmdsd.Parameters.AddWithValue("@patientautoid", abhanumbermain);
                                                cmdsd.Parameters.AddWithValue("@patientmasterid", patientautoid ?? "");

                                                ds511 = new DataSet();
                                                SqlDataAdapter sd2s11 = new SqlDataAdapter(cmdsd);
                                                sd2s11.Fill(ds511);
                                                // The insert happens only when no DiagnosticReport
                                                // row exists yet for that pair.
                                                if (ds511 == null || ds511.Tables[0].Rows.Count == 0)
                                                {
                                                    string secondidfinal = "";
                                                    try
                                                    {
                                                        secondidfinal = abhanumbermain + "-5";
                                                        // This is the same one-time DiagnosticReport insert
                                                        // as in SaveProductValues, but without the secondid
                                                        // column.
                                                        string sqlrxxx = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype,patientautoidcomnile) values('DiagnosticReport',@addressnew,@abhanumber,@patientautoid,@patientmasterid,'1',@patientautoidcomnile)";
                                                        cmdsd = new SqlCommand(sqlrxxx, connection);
                                                        cmdsd.Parameters.AddWithValue("@addressnew", abhaa);
                                                        cmdsd.Parameters.AddWithValue("@abhanumber", abhad);
                                                        cmdsd.Parameters.AddWithValue("@patientautoid", abhanumbermain);
                                                        cmdsd.Parameters.AddWithValue("@patientmasterid", patientautoid ?? "");
                                                        cmdsd.Parameters.AddWithValue("@patientautoidcomnile", secondidfinal);
                                                        if (connection.State == ConnectionState.Closed) { connection.Open(); }
                                                        cmdsd.ExecuteNonQuery();
                                                        connection.Close();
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

                                }
                                catch
                                {

                                }
                            }
                            // Success is returned without the mutipleRowsAffected flag that
                            // SaveProductValues adds.
                            return Ok(new { success = true });
                        }
                        catch (Exception ex)
                        {
                            // Reached when an update fails before the commit; the rollback
                            // restores the edited rows.
                            transaction.Rollback();
                            return BadRequest(new { success = false, message = ex.Message });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return BadRequest(new { success = false, message = ex.Message });
            }
        }

        /// <summary>
        /// Builds one report page per completed test of a patient and merges them; data1 is the
        /// rep_detailid used for the patient, doctor and test lookups. Header data comes from three
        /// queries whose failures are ignored, leaving empty strings. Then each teststatus '4' row
        /// becomes an HTML page, rendered to a temporary PDF in wwwroot/pdfipd. The merged bytes go
        /// to session, the Base64 to pdfbyteforsavetimepdf, and the temporary files are deleted. A
        /// null data1 throws at ToString before any try.
        /// </summary>
        public IActionResult combinepdfmergeredkworffnaldpathology(string data1)
        {

            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            int totalreports = 0;
            // The "N" format gives 32 hex digits without hyphens, so concurrent requests write to
            // different file names, such as prefix + "0.pdf" and prefix + "1.pdf".
            string pdfprefix = "PathologyReport" + Guid.NewGuid().ToString("N");
            // Records the loop indexes whose PDF call returned. When the loop stops early, the
            // merge takes only the pages that were rendered.
            List<int> generatedpdfindexes = new List<int>();
            SqlConnection con = new SqlConnection(connectionString);
            DataSet ds4;
            // The report's printed Date is the current day in yyyy-MM-dd, not a date stored with
            // the results.
            string currrentdate1 = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            DataSet ds6 = new DataSet();
            SqlCommand cmd;
            DataSet ds3 = new DataSet();
            string patientautoid = data1.ToString();
            string goudno = "";
            string patientname = "";
            string pdate = "";
            string mobileno = "";
            string sexagemain = "";
            string addressmain = "";
            string uhidno = "";
            string pstatus = "";
            string remarkmain = "";
            string ProceduresDoneBy = "";
            string NurseAssistant = "";
            string AnaesthesiaDoneBy = "";
            string weight = "";
            string codr = "";
            string aadhar = "";
            string SurgeonName = "";
            string AnestheticsType = "";
            string Diagnosis = "";
            string diastol = "";
            string dis = "";
            string broudfortast1 = "";
            try
            {
                // Patient header query. The aliases map abhanumber to 'pancard', abhaaddress to
                // 'voteridcard' and tblreception.[20newrecord5] to goudno, which is printed as
                // UHID. Only the first row is read.
                broudfortast1 = "select FORMAT(t1.checkdate,'dd-MM-yyyy') as 'DOB',t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',CONCAT(FORMAT(t.Currentdate,'dd-MM-yyyy'),' ',t.Time) as 'date',t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t1.[20newrecord5] as 'goudno',FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@repdetailid";

                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(broudfortast1, con);
                cmd.Parameters.AddWithValue("@repdetailid", patientautoid);
                SqlDataAdapter ff447 = new SqlDataAdapter(cmd);
                ff447.Fill(ds3);
                // With no row, the fields keep "", and the page prints empty header cells rather
                // than failing.
                if (ds3 != null && ds3.Tables[0].Rows.Count != 0)
                {
                    aadhar = ds3.Tables[0].Rows[0]["pancard"].ToString();
                    codr = ds3.Tables[0].Rows[0]["voteridcard"].ToString();
                    goudno = ds3.Tables[0].Rows[0]["goudno"].ToString();
                    patientname = ds3.Tables[0].Rows[0]["Patientname"].ToString();
                    pdate = currrentdate1;
                    mobileno = ds3.Tables[0].Rows[0]["phno"].ToString();
                    sexagemain = ds3.Tables[0].Rows[0]["age"].ToString();
                    addressmain = ds3.Tables[0].Rows[0]["address"].ToString();
                    uhidno = ds3.Tables[0].Rows[0]["opdnoipdno"].ToString();
                    pstatus = ds3.Tables[0].Rows[0]["Status2"].ToString();
                    remarkmain = ds3.Tables[0].Rows[0]["remark"].ToString();
                    ProceduresDoneBy = ds3.Tables[0].Rows[0]["statusn1"].ToString();
                    diastol = ds3.Tables[0].Rows[0]["adharcard"].ToString();
                    weight = ds3.Tables[0].Rows[0]["weight"].ToString();
                    NurseAssistant = ds3.Tables[0].Rows[0]["statusn3"].ToString();
                    AnaesthesiaDoneBy = ds3.Tables[0].Rows[0]["statusn4"].ToString();
                    SurgeonName = ds3.Tables[0].Rows[0]["statusn5"].ToString();
                    AnestheticsType = ds3.Tables[0].Rows[0]["statusb1"].ToString();
                    Diagnosis = ds3.Tables[0].Rows[0]["date"].ToString();
                    try
                    {
                        dis = ds3.Tables[0].Rows[0]["DOB"].ToString();
                    }
                    catch { }

                }

            }
            catch
            {

            }
            string Drname = "";
            string Qual = "";
            string Regno = "";
            string Consultaion = "";
            try
            {
                // Doctor lookup through tblreceptiontreatmentdetails. Only the first row's Name
                // reaches the page, on the "Dr." line.
                broudfortast1 = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@recptid";

                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(broudfortast1, con);
                cmd.Parameters.AddWithValue("@recptid", patientautoid);
                DataSet ff447 = new DataSet();
                SqlDataAdapter ff4471 = new SqlDataAdapter(cmd);
                ff4471.Fill(ff447);
                if (ff447 != null && ff447.Tables[0].Rows.Count != 0)
                {
                    Drname = ff447.Tables[0].Rows[0]["Name"].ToString();
                    Qual = ff447.Tables[0].Rows[0]["Eduquali"].ToString();
                    Regno = ff447.Tables[0].Rows[0]["Registrationno"].ToString();
                    Consultaion = ff447.Tables[0].Rows[0]["Treatmentname"].ToString();
                }

            }
            catch
            {

            }
            string nametag = "";
            string namelabs = "";
            string namenaddress = "";
            string namephone = "";
            string nameemail = "";
            string Namewebsite = "";
            try
            {
                // Lab letterhead comes from the profile whose Statusofdepartment is 'ALL'.
                // PathologyReportIndexsecond instead filters by the user's department.
                broudfortast1 = "SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";

                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(broudfortast1, con);
                SqlDataAdapter ds444a = new SqlDataAdapter(cmd);
                ds444a.Fill(ds6);
                // Only the first profile row is used, giving the name, tagline (statusfi1),
                // address, phone, email and website lines of the letterhead.
                if (ds6 != null && ds6.Tables[0].Rows.Count != 0)
                {
                    namelabs = ds6.Tables[0].Rows[0]["Lab_name"].ToString();
                    nametag = ds6.Tables[0].Rows[0]["statusfi1"].ToString();
                    namenaddress = ds6.Tables[0].Rows[0]["address"].ToString();
                    namephone = ds6.Tables[0].Rows[0]["phone"].ToString();
                    nameemail = ds6.Tables[0].Rows[0]["email"].ToString();
                    Namewebsite = ds6.Tables[0].Rows[0]["web_site"].ToString();
                  
                }
                con.Close();
            }
            catch
            {

            }

            try
            {
                // One page per completed test. The row count sets totalreports, and the loop index
                // names each temporary file.
                string sqltests = "select testid,rectestopdsid from tblreceptiontestopddetails where Recptid=@recptid  and teststatus='4'";
                if (con.State == ConnectionState.Closed) { con.Open(); }
                DataSet dstests = new DataSet();
                SqlCommand cmdtests = new SqlCommand(sqltests, con);
                cmdtests.Parameters.AddWithValue("@recptid", data1);
                SqlDataAdapter datests = new SqlDataAdapter(cmdtests);
                datests.Fill(dstests);
                // With no completed tests, totalreports stays 0 and the merge step below receives
                // an empty list.
                if (dstests != null && dstests.Tables[0].Rows.Count != 0)
                {
                    totalreports = dstests.Tables[0].Rows.Count;
                    for (int i = 0; i < dstests.Tables[0].Rows.Count; i++)
                    {
                        string rectestopdsid = "";
                        string testid = "";
                        try
                        {
                            rectestopdsid = dstests.Tables[0].Rows[i]["rectestopdsid"].ToString();
                            testid = dstests.Tables[0].Rows[i]["testid"].ToString();
                        }
                        catch { }
                        // A fresh DataSet per query keeps rows of the previous test from leaking
                        // into this page.
                        ds4 = new DataSet();
                        string testname = "";
                        string labtechniciandigitalsignatures = "";
                        string group = "";
                        string colldate = "";
                        string date123 = "";
                        string labno = "";
                        string testtype = "";
                        try
                        {
                            // Per-test header query. The inner join to aaatbllabidforpathlab means
                            // a patient without a lab number returns no rows, which leaves labno,
                            // colldate and date123 empty on the page. Coll. Date is the receipt
                            // row's Date and Time; Rep.Date is the saved result's dated and
                            // timedd.
                            broudfortast1 = "select t5.f1,t5.f2,t5.f3,t5.f4,t5.f5, t5.testtype, t9.Status2 as 'head',t5.valuestatus, t8.Groupname, t4.Test_name,t7.Status2 as 'labno',Format(t3.Date,'dd-MM-yyyy') as 'Date',  t3.Time, format(t5.dated,'dd-MM-yyyy') as 'currentdate', t5.timedd, t3.status5, t6.Feature_name,t5.actualvalues,t6.unit,CONCAT(t6.Min_value,'-',t6.Max_value) as 'ref.no' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tblpathologyprocess t5 on (t3.rectestopdsid=t5.receiptmasterid and t1.rep_detailid=t5.patientid)   inner join tblfeaturename t6 on (t5.featureid=t6.Feature_id) inner join aaatbllabidforpathlab t7 on(t1.rep_detailid=t7.patinethid) inner join tblgroup t8 on (t4.groupid=t8.id) inner join tblfeaturename t9 on (t5.FeatureID=t9.Feature_id)   where t3.status='0' and t3.FinancialYear=@financialyear and t1.rep_detailid=@repdetailid  and t3.teststatus='4'  and t5.receiptmasterid=@receiptmasterid";

                            if (con.State == ConnectionState.Closed) { con.Open(); }
                            cmd = new SqlCommand(broudfortast1, con);
                            cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                            cmd.Parameters.AddWithValue("@repdetailid", patientautoid);
                            cmd.Parameters.AddWithValue("@receiptmasterid", rectestopdsid);
                            SqlDataAdapter ff4471 = new SqlDataAdapter(cmd);
                            ff4471.Fill(ds4);
                            if (ds4 != null && ds4.Tables[0].Rows.Count != 0)
                            {
                                // Only labno, colldate and date123 from this row reach this
                                // method's HTML.
                                testtype = ds4.Tables[0].Rows[0]["testtype"].ToString();
                                labno = ds4.Tables[0].Rows[0]["labno"].ToString();
                                labtechniciandigitalsignatures = ds4.Tables[0].Rows[0]["status5"].ToString();
                                testname = ds4.Tables[0].Rows[0]["Test_Name"].ToString();
                                group = ds4.Tables[0].Rows[0]["Groupname"].ToString();
                                colldate = ds4.Tables[0].Rows[0]["Date"].ToString() + " " + ds4.Tables[0].Rows[0]["Time"].ToString();
                                date123 = ds4.Tables[0].Rows[0]["currentdate"].ToString() + " " + ds4.Tables[0].Rows[0]["timedd"].ToString();
                            }

                        }
                        catch
                        {

                        }
                        string htmlstaf = "";
                        ds4 = new DataSet();
                        // Feature rows for the page. This query is outside a try, so a failure
                        // jumps to the outer catch and ends the loop, leaving later tests
                        // unrendered.
                        broudfortast1 = "select t6.Feature_name,t5.actualvalues,t6.unit,CONCAT(t6.Min_value,'-',t6.Max_value) as 'ref.no' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tblpathologyprocess t5 on (t3.rectestopdsid=t5.receiptmasterid and t1.rep_detailid=t5.patientid)  inner join tblfeaturename t6 on (t5.featureid=t6.Feature_id) where t3.status='0' and t3.FinancialYear=@financialyear and t1.rep_detailid=@repdetailid  and t3.teststatus='4'  and t5.receiptmasterid=@receiptmasterid";
                        if (con.State == ConnectionState.Closed) { con.Open(); }
                        cmd = new SqlCommand(broudfortast1, con);
                        cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                        cmd.Parameters.AddWithValue("@repdetailid", patientautoid);
                        cmd.Parameters.AddWithValue("@receiptmasterid", rectestopdsid);
                        SqlDataAdapter ff4472 = new SqlDataAdapter(cmd);
                        ff4472.Fill(ds4);

                        // The page is assembled by string concatenation. The database values pass
                        // through HtmlText, while pdate and the logo path are inserted as built.
                        htmlstaf = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";
                        htmlstaf = htmlstaf + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
                        htmlstaf = htmlstaf + "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
                        htmlstaf = htmlstaf + "</head>";
                        htmlstaf = htmlstaf + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
                        htmlstaf = htmlstaf + "<div class='bluediv'>";
                        htmlstaf = htmlstaf + "<table style='width:100%; margin-left: 3%'> <thead>";
                        htmlstaf = htmlstaf + "<tr> <td colspan='4'> <table  border='0' style='width:100%'>";
                        htmlstaf = htmlstaf + "<tbody> <tr> <td style='width:20%' rowspan='5'>";
                        // The logo is referenced by its file-system path under WebRootPath, not by
                        // a URL.
                        string path1 = _webHostEnvironment.WebRootPath;
                        string imagePath = Path.Combine(path1, "newlogo", "logo.png");
                        htmlstaf += "<img src='" + imagePath + "' style='width:90px;height:90px;margin-top:5px;'></img>";
                        htmlstaf = htmlstaf + "</td><td style='text-align:center; width:80%'><font face='Arial' size='6'><b>" + HtmlText(namelabs) + "</b></font></td></tr>";
                        htmlstaf = htmlstaf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(nametag) + "</font></td></tr>";
                        htmlstaf = htmlstaf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(namenaddress) + "</font></td></tr>";
                        htmlstaf = htmlstaf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(namephone) + "</font></td></tr>";
                        htmlstaf = htmlstaf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(nameemail) + "</font></td></tr>";
                        htmlstaf = htmlstaf + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(Namewebsite) + "</font></td></tr>";
                        htmlstaf = htmlstaf + "  </tbody></table></td></tr>";
                        htmlstaf = htmlstaf + " <tr><td colspan='4'><table style='width:100%;' class='patient_details' border='0'><tbody>";
                        htmlstaf = htmlstaf + "<tr><td style='width:40%'></td><td style='text-align:center;padding:6px;'colspan='2' ><span><b> Diagnostic Report</b></span></td><td style='width:30%'><b>Date:</b>" + pdate + "</td></tr>";
                        htmlstaf = htmlstaf + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                        htmlstaf = htmlstaf + "<tr><td colspan='6'> <div>";
                        htmlstaf = htmlstaf + "<table style='width:100%;' border='0'><tbody>";
                        htmlstaf = htmlstaf + "<tr> <td style='width:15%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(goudno) + "</td> <td style='width:15%' class='normal1'></td><td style='text-align:left; width:26%' class='normal'></td></tr>";
                        htmlstaf = htmlstaf + "<tr> <td style='width:15%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(patientname) + "</td> <td style='width:15%' class='normal1'>Lab No. </td><td style='text-align:left; width:26%' class='normal'> " + HtmlText(labno) + "</td></tr>";
                        htmlstaf = htmlstaf + "<tr> <td style='width:15%' class='normal1'>Gender:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(sexagemain) + "</td> <td style='width:15%' class='normal1'>Coll. Date: </td><td style='text-align:left; width:26%' class='normal'>" + HtmlText(colldate) + "</td></tr>";
                        htmlstaf = htmlstaf + "<tr> <td style='width:15%' class='normal1'>Contact No:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(mobileno) + "</td><td style='width:15%' class='normal1'>Rep.Date:</td><td style='text-align:left; width:26%' class='normal'> " + HtmlText(date123) + "</td></tr>";
                        htmlstaf = htmlstaf + "<tr> <td style='width:15%' class='normal1'>ABHA No:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(aadhar) + "</td><td style='width:15%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:26%' class='normal'> " + HtmlText(codr) + "</td></tr>";
                        htmlstaf = htmlstaf + "<tr> <td style='width:15%' class='normal1'>Address:</td><td style='text-align:left; width:80%' colspan='3' class='normal'>" + HtmlText(addressmain) + "</td></tr>";
                        htmlstaf = htmlstaf + "<tr> <td style='width:16%' class='normal1' colspan='4'>Organization Details:</td></tr>";
                        // Global.company fills the Facility line and is encoded like the database
                        // values.
                        htmlstaf = htmlstaf + "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Facility : " + HtmlText("" + Global.company) + "</td></tr>";
                        htmlstaf = htmlstaf + "<tr> <td style='width:16%' class='normal1' colspan='4'>Practitioner Details:</td></tr>";
                        htmlstaf = htmlstaf + "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Dr. " + HtmlText(Drname) + "</td></tr>";
                        htmlstaf = htmlstaf + "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> ";
                        htmlstaf = htmlstaf + "</tbody></table></div></td></tr>";
                        htmlstaf = htmlstaf + "<tr> <td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                        htmlstaf = htmlstaf + "<tr><td colspan='4'> <div>";
                        htmlstaf = htmlstaf + "<table style='width:100%;' border='0'><tbody>";
                        htmlstaf = htmlstaf + " <tr class='normal1'><td style='width:50%'><b>Description</b></td><td style='width:20%'><b>Result</b></td><td style='width:10%'><b >Unit</b></td><td style='width:15%'><b>Ref.Range</b></td><td style='width:5%'></td></tr>";
                        htmlstaf = htmlstaf + " <tr><td colspan=5 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td></tr>";
                        // Each feature row prints Feature_name, actualvalues, unit and the master
                        // range joined as "min-max"; for example, Min 4 and Max 11 give "4-11".
                        if (ds4 != null && ds4.Tables[0].Rows.Count != 0)
                        {
                            for (int j = 0; j < ds4.Tables[0].Rows.Count; j++)
                            {
                                htmlstaf += "<tr> <td style='width:50%'>" + HtmlText(ds4.Tables[0].Rows[j]["Feature_name"].ToString()) + "</td><td style='width:20%'>" + HtmlText(ds4.Tables[0].Rows[j]["actualvalues"].ToString()) + "</td><td  style=' width:10%'>" + HtmlText(ds4.Tables[0].Rows[j]["unit"].ToString()) + "</td><td style='text-align:right; width:15%'>" + HtmlText(ds4.Tables[0].Rows[j]["ref.no"].ToString()) + "</td><td style='width:5%'></td></tr>";
                            }
                        }
                        htmlstaf = htmlstaf + " <tr><td colspan=5 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td></tr>";
                        htmlstaf = htmlstaf + " </tbody></table></div></td></tr>";
                        htmlstaf = htmlstaf + "</tbody></table></td></tr>";
                        htmlstaf = htmlstaf + "<tr><td colspan='4'><div><table style='width:100%;' border='0'><tbody>";
                        htmlstaf = htmlstaf + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                        htmlstaf = htmlstaf + "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                        // The preparer's name comes from Global.User_FullName, and the right-hand
                        // cell repeats the lab name from the letterhead.
                        htmlstaf = htmlstaf + "<tr><td style='text-align:left;' width='5%' class='normal1' colspan='2'>Prepare By:" + HtmlText("" + Global.User_FullName) + "</td><td style='text-align:right;' width='60%' colspan='3' class='normal1'> For " + HtmlText(namelabs.ToString()) + "</td></tr>";
                        htmlstaf = htmlstaf + "</tbody></table></div></td></tr>";
                        htmlstaf = htmlstaf + " </thead></table>  </div></div>    </div>    </form></body></html>";

                        // The file name is the prefix plus the index, for example prefix +
                        // "0.pdf". The merge step rebuilds the same name from the index, so both
                        // expressions must stay in step.
                        string fileName1 = pdfprefix + i.ToString() + ".pdf";
                        // The folder is built from the process's current directory plus
                        // "wwwroot/pdfipd", not from WebRootPath, and the same expression is
                        // repeated for the merge.
                        string filePath1 = Path.Combine(System.IO.Directory.GetCurrentDirectory(), "wwwroot", "pdfipd", fileName1);

                        // result1 is not inspected. The index is recorded once the call returns
                        // without throwing.
                        var result1 = HtmltoPDF.ValnelorPDF.GeneratePdfFromHtml(htmlstaf.ToString(), fileName1, filePath1);
                        generatedpdfindexes.Add(i);
                    }
                }
            }
            catch
            {

            }

            // Disposing here closes the connection whatever state the loop left it in.
            con.Dispose();
            List<string> pdffiles = new List<string>();
            // Walks every expected index in order and keeps only those generated, so the merged
            // file follows the order of the test query.
            for (int i = 0; i < totalreports; i++)
            {
                string pdfname = pdfprefix + i.ToString() + ".pdf";
                string pdfpath = Path.Combine(System.IO.Directory.GetCurrentDirectory(), "wwwroot", "pdfipd", pdfname);
                if (generatedpdfindexes.Contains(i))
                    pdffiles.Add(pdfpath);
            }
            // MergePdfFiles receives the list and no output path; both its Bytes and its Base64
            // are used below.
            var mergedresult = HtmltoPDF.ValnelorPDF.MergePdfFiles(pdffiles, null);
            byte[] pdfbytes = mergedresult.Bytes;
            // Kept in this user's session for PathologyReportPdf
            HttpContext.Session.Set("PathologyReport.pdf", pdfbytes);
            pdfbyteforsavetimepdf = mergedresult.Base64;
            // The temporary pages are removed after merging. A failed delete is ignored and leaves
            // that file in pdfipd.
            foreach (string generatedpdf in pdffiles) { try { System.IO.File.Delete(generatedpdf); } catch { } }
            // Callers inside this controller ignore this result. Invoked as an action, it
            // downloads as PathologyReport.pdf.
            return File(pdfbytes.ToArray(), "application/pdf", "PathologyReport.pdf");
        }

        /// <summary>
        /// Builds a test dropdown for the session patient ("Regularpath"), limited to today's
        /// pending ('3') tests in the active financial year. Nothing here is caught, so a
        /// connection failure, or a Test_Id column that is not an int for the cast below, throws
        /// out of the action.
        /// </summary>
        public IActionResult PIndex()
        {
            string conn = _configuration.GetConnectionString("DatabaseConnection");
            string TId = HttpContext.Session.GetString("Regularpath");
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();

            var categoryList = new List<Category>();
            using (SqlConnection connection = new SqlConnection(conn))
            {
                // DISTINCT on name and id collapses several receipt rows of the same test into one
                // option.
                String query = "select distinct t4.Test_name,t4.Test_Id from tblreception_detail t1 inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid)  where t3.status='0' and t3.FinancialYear=@financialyear and t3.Date=@date  and t3.teststatus='3' and t3.Recptid=@recptid";
                SqlCommand cmd = new SqlCommand(query, connection);
                cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                cmd.Parameters.AddWithValue("@date", strsavedate);
                cmd.Parameters.AddWithValue("@recptid", TId ?? "");
                connection.Open();
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    categoryList.Add(new Category { CategoryId = (int)reader["Test_Id"], CategoryName = reader["Test_name"].ToString() });
                }
            }
            // SelectList reads Category's properties by these name strings, so renaming the
            // properties breaks the dropdown.
            ViewBag.Categories = new SelectList(categoryList, "CategoryId", "CategoryName");
            return View();
        }

        /// <summary>
        /// Returns the feature names of one pending receipt row for the session patient, as
        /// {Data:[...]} JSON. Despite its name, Patientid carries the test id and
        /// Treatementmasteiddd the receipt row id (rectestopdsid). Only Test_id and Feature_name
        /// are copied into the models.
        /// </summary>
        [HttpPost]
        public JsonResult GetProductsByCategory(int Patientid, string Treatementmasteiddd)
        {
            string pkid = HttpContext.Session.GetString("Regularpath");
            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
           
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();


            List<ProductModel> models = new List<ProductModel>();

            try
            {

                string g = HttpContext.Session.GetString("Regularpathsex");
                // Computes the sex code matched against tblfeaturename.sex. "Baby", "Babyof" and
                // "Master" give "2", "Male" gives "0", and anything else, including a missing
                // value, gives "1"; for example, "Female" selects the "1" ranges.
                string pgdr = (g == "Baby" || g == "Babyof" || g == "Master") ? "2" : g == "Male" ? "0" : "1";
                string recoid = Treatementmasteiddd;
                // Rows are ordered by Status1 and then Feature_id, the same ordering the other
                // feature queries use, so the client sees features in the same sequence.
                string sql = "select distinct t.testid as 'Test_id',t1.Feature_id, '' as 'Actual_value',t1.Feature_name, t1.Min_value,t1.Max_value,t1.unit,t1.Status2,t1.Status3,t1.Status1,t1.Status5 as 'Formula',t1.Duration,'' as 'remark' from tblreceptiontestopddetails t inner join tblfeaturename t1 on(t.testid =t1.Test_id) where t.Recptid=@recptid and t.testid=@testid and t.rectestopdsid=@rectestopdsid  and t.status='0' and t1.sex=@sex and t1.status='1' order by t1.Status1 ,t1.Feature_id";

                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    if (connection.State == ConnectionState.Closed) { connection.Open(); }

                    SqlCommand command = new SqlCommand(sql, connection);
                    command.Parameters.AddWithValue("@recptid", pkid ?? "");
                    command.Parameters.AddWithValue("@testid", Patientid.ToString());
                    command.Parameters.AddWithValue("@rectestopdsid", recoid);
                    command.Parameters.AddWithValue("@sex", pgdr);
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        models.Add(new ProductModel
                        {
                            Test_id = reader["Test_id"].ToString(),
                            Feature_name = reader["Feature_name"].ToString(),
                        });
                    }
                    reader.Close();
                }
            }
            catch
            { }
            // Passing new options replaces MVC's camelCase naming policy, so the JSON names keep
            // their C# casing ("Data", "Test_id"). PropertyNameCaseInsensitive affects only
            // reading. Any failure above still returns 200 with whatever rows were collected,
            // possibly none.
            return Json(new { Data = models }, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        }







        /// <summary>
        /// Entry screen for a pending test. It fills the model's dropdown with the session
        /// patient's pending tests after the login gate passes.
        /// </summary>
        public IActionResult PathologyIndex()
        {
            try
            {
                // Global.sessionstatusactiveandclose is static and shared by all requests. When it
                // is "" or "Ram", the action expires the EventChannel cookie, clears this user's
                // session, sets the value to "Ram" and redirects to Home/Login.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                { try { CookieOptions cookieOptions = new CookieOptions(); cookieOptions.Expires = DateTimeOffset.Now.AddDays(-1); Response.Cookies.Append("EventChannel", "", cookieOptions); Global.sessionstatusactiveandclose = "Ram"; HttpContext.Session.Clear(); return RedirectToAction("Login", "Home"); } catch (Exception de) { throw; } }
            }
            catch { }
            var conn = _configuration.GetConnectionString("DatabaseConnection");
            string TId = HttpContext.Session.GetString("Regularpath");
            var temp = new Priscription();
            // The dropdown comes from bindpathologytestname, which lists pending tests of any date
            // in the active financial year.
            temp.COMINVESTIGATIONDETAILSD = bindpathologytestname();
            return View(temp);
        }

        /// <summary>
        /// Lists the completed ('4') tests of the patient stored in "Regularpath1" by
        /// Regularpathreport, for picking a report. The join to tbldr_profile on totalamount drops
        /// rows whose value matches no doctor profile. A read or conversion failure leaves
        /// usersinfo unset on the model.
        /// </summary>
        public IActionResult PathologyReportIndex()
        {
          // The report flow uses its own session keys, so it does not overwrite the patient
          // selected for result entry.
          string receptionid1 = HttpContext.Session.GetString("Regularpath1");
            string gender = HttpContext.Session.GetString("Regularpathsex1");
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                { try { CookieOptions cookieOptions = new CookieOptions(); cookieOptions.Expires = DateTimeOffset.Now.AddDays(-1); Response.Cookies.Append("EventChannel", "", cookieOptions); Global.sessionstatusactiveandclose = "Ram"; HttpContext.Session.Clear(); return RedirectToAction("Login", "Home"); } catch (Exception de) { throw; } }
            }
            catch { }
            var conn = _configuration.GetConnectionString("DatabaseConnection");
            var temp = new Priscription();
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                // No date filter: every completed test of the patient in the active financial year
                // is listed, with its date formatted dd-MM-yyyy.
                string sql4eqw = "select t4.Test_Id,t4.Test_name,t3.rectestopdsid,t.Sex,t1.rep_detailid as 'PatientID',FORMAT(t3.date,'dd-MM-yyyy') as 'dated' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id)  where t3.status='0' and t3.FinancialYear=@financialyear and t1.rep_detailid=@repdetailid  and t3.teststatus='4'";

                List<Priscription> usersinfo = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(conn))
                {
                    SqlCommand dscmd = new SqlCommand(sql4eqw, con);
                    dscmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    dscmd.Parameters.AddWithValue("@repdetailid", receptionid1 ?? "");
                    con.Open();
                    SqlDataReader sdr = dscmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription info = new Priscription();
                        info.Testnameid = sdr["Test_Id"].ToString();
                        info.Testname = sdr["Test_name"].ToString();
                        info.Receiptmasteidtest = sdr["rectestopdsid"].ToString();
                        info.currentdinfaldatenew = sdr["dated"].ToString();
                        // Convert.ToInt32 throws on a NULL or non-numeric PatientID. The empty
                        // catch then skips the assignment of usersinfo to the model.
                        info.Patietnautoid = Convert.ToInt32((sdr["PatientID"]));
                        usersinfo.Add(info);
                    }
                    temp.usersinfo = usersinfo;
                }
            }
            catch
            { }

            return View(temp);
        }
        /// <summary>
        /// Loads saved results of a completed test for editing. The body is a JSON object whose
        /// string "Patientid" holds the receipt row id; a missing or non-string value gives "". A
        /// first query finds the test id, the layout flag and the interpretation text. A second
        /// joins tblfeaturename with the saved tblpathologyprocess rows and returns them as
        /// {Data:[...]}.
        /// </summary>
        [HttpPost]
        public JsonResult GetCitiesByDepartmentupdate([FromBody] dynamic request)
        {

            string pkid = HttpContext.Session.GetString("Regularpath");

            // [FromBody] dynamic is bound by System.Text.Json as a JsonElement, so TryGetProperty
            // is JsonElement's method called through dynamic. A body that is not a JSON object
            // throws here, before any try.
            request.TryGetProperty("Patientid", out JsonElement patientidd);
            string items = patientidd.ValueKind == JsonValueKind.String ? patientidd.GetString() : "";
            var gender = HttpContext.Session.GetString("Regularpathsex");
            string sdrffe = "";
            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            // The sex code mapping is the same as in GetProductsByCategory, read from the
            // "Regularpathsex" key.
            if (gender == "Baby" || gender=="Babyof" || gender == "Master")
            {
                sdrffe = "2";
            }
            else if (gender == "Male")
            {
                sdrffe = "0";
            }
            else
            {
                sdrffe = "1";
            }

            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            string mmmmm = "";
            string comments = "";
            string broudfeaturesvalue = "0";
            DataSet ds3 = new DataSet();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                try
                {
                    // Only the first row is used. It supplies the confirmed rectestopdsid,
                    // replaces items with the test id, and gives the interpretation RTF. The
                    // teststatus '4' filter restricts this to tests already saved.
                    string sql = "select DISTINCT CAST(t1.interpetation AS nvarchar(max)) as 'interpetation', format(t.Date,'dd-MM-yyyy') as 'Date',format(t.Date,'yyyy-MM-dd') as 'Date1',t.rectestopdsid,t.testid as 'Test_id',t1.Test_name,t.Recptid as 'receptionid',(case when (t1.create_date='1') then '1' when (t1.create_date='2') then '2'  when (t1.create_date='3') then '3' when (t1.create_date='5') then '5' when (t1.create_date='6') then '6'  when (t1.create_date='7') then '7'   when (t1.create_date='8') then '8'  else '0' end ) as 'Test_Type',t1.create_date,T1.RATE from tblreceptiontestopddetails t inner join test_master t1 on (t.testid=t1.Test_Id) inner join tblfeaturename t3 on (t.testid=t3.Test_id)  where  t.Recptid=@recptid and t.rectestopdsid=@rectestopdsid  and t3.sex=@sex AND t.teststatus='4' and t3.status='1'";


                    if (connection.State == ConnectionState.Closed) { connection.Open(); }
                    SqlCommand cmd = new SqlCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@recptid", pkid ?? "");
                    cmd.Parameters.AddWithValue("@rectestopdsid", items ?? "");
                    cmd.Parameters.AddWithValue("@sex", sdrffe);
                    SqlDataAdapter akajson1 = new SqlDataAdapter(cmd);
                    akajson1.Fill(ds3);
                    // With no header row, mmmmm stays "" and items still holds the receipt row id,
                    // so the feature query below runs with those values.
                    if (ds3 != null && ds3.Tables[0].Rows.Count != 0)
                    {
                        mmmmm = ds3.Tables[0].Rows[0]["rectestopdsid"].ToString();
                        items = ds3.Tables[0].Rows[0]["Test_id"].ToString();
                        try
                        {
                            // Layout flag "1" (five f-columns) requires both create_date and RATE
                            // to equal "1". Anything else keeps "0".
                            if (ds3.Tables[0].Rows[0]["create_date"].ToString() == "1" && ds3.Tables[0].Rows[0]["Rate"].ToString() == "1")
                            {
                                broudfeaturesvalue = "1";
                            }
                        }
                        catch
                        {

                        }
                        var labtechniciandigitalsignatures = ds3.Tables[0].Rows[0]["interpetation"].ToString();
                        // RtfPipe converts the stored RTF interpretation to HTML. If conversion
                        // throws, the catch below leaves comments empty, but the ids and flag set
                        // above stand, so the feature query still runs.
                        var rtfToHtmlUsingDefaults = Rtf.ToHtml(labtechniciandigitalsignatures);
                        comments = rtfToHtmlUsingDefaults;
                    }




                }
                catch
                {

                }
            }
            List<ProductModel> models = new List<ProductModel>();

            try
            {

                // The inner join to tblpathologyprocess returns only features that already have a
                // saved row. A feature added to the master after the first save does not appear in
                // this list.
                string sql = "select distinct t.rectestopdsid,t.Recptid, t.testid as 'Test_id',t1.Feature_id, t2.actualvalues as 'Actual_value',t1.Feature_name, t1.Min_value,t1.Max_value,t1.unit,t1.Status2,t1.Status3,t1.Status1,t1.Status5 as 'Formula',t2.valuestatus as 'Duration','' as 'remark',t1.firstvarlue,t1.secondvalure,t1.thirdvaluesd,t2.f1,t2.f2,t2.f3,t2.f4,t2.f5 from tblreceptiontestopddetails t inner join tblfeaturename t1 on(t.testid =t1.Test_id) inner join tblpathologyprocess t2 on (t.Recptid=t2.patientid and t.testid=t2.testid and t.rectestopdsid=t2.receiptmasterid and t1.Feature_id=t2.featureid)  where t.Recptid=@recptid and t.testid=@testid and t.rectestopdsid=@rectestopdsid  and t.status='0' and t1.sex=@sex and t1.status='1' order by t1.Status1 ,t1.Feature_id";

                using (SqlConnection con = new SqlConnection(connectionString))
                {

                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.Parameters.AddWithValue("@recptid", pkid ?? "");
                    cmd.Parameters.AddWithValue("@testid", items ?? "");
                    cmd.Parameters.AddWithValue("@rectestopdsid", mmmmm);
                    cmd.Parameters.AddWithValue("@sex", sdrffe);
                    SqlDataReader sdr = cmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        // Flag "1" maps f1..f5 back into Actual_value, Min_value, Max_value, unit
                        // and Duration, mirroring how SaveProductValues stored them. Otherwise the
                        // saved actualvalues and valuestatus go out with the master's range and
                        // unit. widalreprot leaves as a string here and comes back as
                        // ProductValueUpdate.widalreprot, which the save actions compare with the
                        // integer 1.
                        if (broudfeaturesvalue == "1")
                        {
                            models.Add(new ProductModel
                            {
                                Test_id = sdr["Test_id"].ToString(),
                                Feature_id = sdr["Feature_id"].ToString(),
                                Feature_name = sdr["Feature_name"].ToString(),
                                Actual_value = sdr["f1"].ToString(),
                                Min_value = sdr["f2"].ToString(),
                                Max_value = sdr["f3"].ToString(),
                                unit = sdr["f4"].ToString(),
                                Status2 = sdr["Status2"].ToString(),
                                Status3 = sdr["Status3"].ToString(),
                                Status1 = sdr["Status1"].ToString(),
                                Formula = sdr["Formula"].ToString(),
                                Duration = sdr["f5"].ToString(),
                                remark = sdr["remark"].ToString(),
                                rectestopdsid = sdr["rectestopdsid"].ToString(),
                                Recptid = sdr["Recptid"].ToString(),
                                firstvarlue = sdr["firstvarlue"].ToString(),
                                secondvalure = sdr["secondvalure"].ToString(),
                                thirdvaluesd = sdr["thirdvaluesd"].ToString(),
                                Descriptioncomment = comments.ToString(),
                                widalreprot = broudfeaturesvalue

                            });
                        }
                        else
                        {
                            // Standard layout: Actual_value and Duration carry the saved
                            // actualvalues and valuestatus, and the range and unit come from
                            // tblfeaturename.
                            models.Add(new ProductModel
                            {
                                Test_id = sdr["Test_id"].ToString(),
                                Feature_id = sdr["Feature_id"].ToString(),
                                Actual_value = sdr["Actual_value"].ToString(),
                                Feature_name = sdr["Feature_name"].ToString(),
                                Min_value = sdr["Min_value"].ToString(),
                                Max_value = sdr["Max_value"].ToString(),
                                unit = sdr["unit"].ToString(),
                                Status2 = sdr["Status2"].ToString(),
                                Status3 = sdr["Status3"].ToString(),
                                Status1 = sdr["Status1"].ToString(),
                                Formula = sdr["Formula"].ToString(),
                                Duration = sdr["Duration"].ToString(),
                                remark = sdr["remark"].ToString(),
                                rectestopdsid = sdr["rectestopdsid"].ToString(),
                                Recptid = sdr["Recptid"].ToString(),
                                firstvarlue = sdr["firstvarlue"].ToString(),
                                secondvalure = sdr["secondvalure"].ToString(),
                                thirdvaluesd = sdr["thirdvaluesd"].ToString(),
                                Descriptioncomment = comments.ToString(),
                                widalreprot = broudfeaturesvalue
                            });
                        }
                    }
                    sdr.Close();
                }


            }
            catch
            { }
            // Same response shape and casing as GetProductsByCategory. A failure in either query
            // still yields 200 with the rows gathered so far.
            return Json(new { Data = models }, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        }
        /// <summary>
        /// Entry counterpart of GetCitiesByDepartmentupdate for a pending ('3') test. It takes the
        /// same body format and runs the same header query, but the features come from
        /// tblfeaturename alone, with an empty Actual_value.
        /// </summary>
        public JsonResult GetCitiesByDepartment([FromBody] dynamic request)
        {

            string pkid = HttpContext.Session.GetString("Regularpath");
           
            request.TryGetProperty("Patientid", out JsonElement patientidd);
            // A number or missing "Patientid" leaves items empty, which matches no receipt row and
            // ends with an empty Data list.
            string items = patientidd.ValueKind == JsonValueKind.String ? patientidd.GetString() : "";
            var gender = HttpContext.Session.GetString("Regularpathsex");
            string sdrffe = "";
            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            if (gender == "Baby" || gender == "Babyof" || gender == "Master")
            {
                sdrffe = "2";
            }
            else if (gender == "Male")
            {
                sdrffe = "0";
            }
            else
            {
                sdrffe = "1";
            }

            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();

            string mmmmm = "";
            string comments = "";
            string broudfeaturesvalue = "0";
            DataSet ds3= new DataSet();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                try
                {
                    // Same header lookup as the update variant, except teststatus '3'. A test
                    // already saved therefore returns no row here.
                    string sql = "select DISTINCT CAST(t1.interpetation AS nvarchar(max)) as 'interpetation',format(t.Date,'dd-MM-yyyy') as 'Date',format(t.Date,'yyyy-MM-dd') as 'Date1',t.rectestopdsid,t.testid as 'Test_id',t1.Test_name,t.Recptid as 'receptionid',(case when (t1.create_date='1') then '1' when (t1.create_date='2') then '2'  when (t1.create_date='3') then '3' when (t1.create_date='5') then '5' when (t1.create_date='6') then '6'  when (t1.create_date='7') then '7'   when (t1.create_date='8') then '8'  else '0' end ) as 'Test_Type',t1.create_date,T1.RATE from tblreceptiontestopddetails t inner join test_master t1 on (t.testid=t1.Test_Id) inner join tblfeaturename t3 on (t.testid=t3.Test_id)  where  t.Recptid=@recptid and t.rectestopdsid=@rectestopdsid  and t3.sex=@sex AND t.teststatus='3' and t3.status='1'";


                    if (connection.State == ConnectionState.Closed) { connection.Open(); }
                    SqlCommand cmd = new SqlCommand(sql, connection);
                    cmd.Parameters.AddWithValue("@recptid", pkid ?? "");
                    cmd.Parameters.AddWithValue("@rectestopdsid", items ?? "");
                    cmd.Parameters.AddWithValue("@sex", sdrffe);
                    SqlDataAdapter akajson1 = new SqlDataAdapter(cmd);
                    akajson1.Fill(ds3);
                    if (ds3 != null && ds3.Tables[0].Rows.Count != 0)
                    { 
                        mmmmm = ds3.Tables[0].Rows[0]["rectestopdsid"].ToString();
                        items = ds3.Tables[0].Rows[0]["Test_id"].ToString();
                        try
                        {
                            // Same rule as the update variant: both create_date and RATE must be
                            // "1" for the five-column layout.
                            if (ds3.Tables[0].Rows[0]["create_date"].ToString()== "1" && ds3.Tables[0].Rows[0]["Rate"].ToString()== "1")
                            {
                                broudfeaturesvalue = "1";
                            }
                        }
                        catch 
                        { 
                        
                        }
                        var labtechniciandigitalsignatures = ds3.Tables[0].Rows[0]["interpetation"].ToString();
                        // The converted interpretation is copied into every returned model as
                        // Descriptioncomment, so a later save writes it to status5 from the first
                        // item.
                        var rtfToHtmlUsingDefaults = Rtf.ToHtml(labtechniciandigitalsignatures);
                        comments = rtfToHtmlUsingDefaults;
                    }




                }
                catch
                {

                }
            }
            List<ProductModel> models = new List<ProductModel>();

            try
            {

                // There is no join to saved results, so every active feature of the test for the
                // patient's sex code is returned with blank values.
                string sql = "select distinct t.rectestopdsid,t.Recptid, t.testid as 'Test_id',t1.Feature_id, '' as 'Actual_value',t1.Feature_name, t1.Min_value,t1.Max_value,t1.unit,t1.Status2,t1.Status3,t1.Status1,t1.Status5 as 'Formula',t1.Duration,'' as 'remark',t1.firstvarlue,t1.secondvalure,t1.thirdvaluesd from tblreceptiontestopddetails t inner join tblfeaturename t1 on(t.testid =t1.Test_id) where t.Recptid=@recptid and t.testid=@testid and t.rectestopdsid=@rectestopdsid  and t.status='0' and t1.sex=@sex and t1.status='1' order by t1.Status1 ,t1.Feature_id";
              
                using (SqlConnection con = new SqlConnection(connectionString))
                {

                    if (con.State == ConnectionState.Closed) { con.Open(); }
                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.Parameters.AddWithValue("@recptid", pkid ?? "");
                    cmd.Parameters.AddWithValue("@testid", items ?? "");
                    cmd.Parameters.AddWithValue("@rectestopdsid", mmmmm);
                    cmd.Parameters.AddWithValue("@sex", sdrffe);
                    SqlDataReader sdr = cmd.ExecuteReader();
                    string stringvalue = "";
                    while (sdr.Read())
                    {
                        // Flag "1" sends "#" as placeholder text in the five value fields instead
                        // of the master defaults.
                        if (broudfeaturesvalue=="1")
                        {
                            models.Add(new ProductModel
                            {
                                Test_id = sdr["Test_id"].ToString(),
                                Feature_id = sdr["Feature_id"].ToString(),
                                Actual_value = "#".ToString(),
                                Feature_name = sdr["Feature_name"].ToString(),
                                Min_value = "#".ToString(),
                                Max_value = "#".ToString(),
                                unit = "#".ToString(),
                                Status2 = sdr["Status2"].ToString(),
                                Status3 = sdr["Status3"].ToString(),
                                Status1 = sdr["Status1"].ToString(),
                                Formula = sdr["Formula"].ToString(),
                                Duration = "#".ToString(),
                                remark = sdr["remark"].ToString(),
                                rectestopdsid = sdr["rectestopdsid"].ToString(),
                                Recptid = sdr["Recptid"].ToString(),
                                firstvarlue= sdr["firstvarlue"].ToString(),
                                secondvalure= sdr["secondvalure"].ToString(),
                                thirdvaluesd= sdr["thirdvaluesd"].ToString(),
                                Descriptioncomment=comments.ToString(),
                                widalreprot= broudfeaturesvalue

                            });
                        }
                        else
                        {
                            // The standard layout sends the master range, unit and Duration as the
                            // starting values, with Actual_value empty.
                            models.Add(new ProductModel
                            {
                                Test_id = sdr["Test_id"].ToString(),
                                Feature_id = sdr["Feature_id"].ToString(),
                                Actual_value = sdr["Actual_value"].ToString(),
                                Feature_name = sdr["Feature_name"].ToString(),
                                Min_value = sdr["Min_value"].ToString(),
                                Max_value = sdr["Max_value"].ToString(),
                                unit = sdr["unit"].ToString(),
                                Status2 = sdr["Status2"].ToString(),
                                Status3 = sdr["Status3"].ToString(),
                                Status1 = sdr["Status1"].ToString(),
                                Formula = sdr["Formula"].ToString(),
                                Duration = sdr["Duration"].ToString(),
                                remark = sdr["remark"].ToString(),
                                rectestopdsid = sdr["rectestopdsid"].ToString(),
                                Recptid = sdr["Recptid"].ToString(),
                                firstvarlue = sdr["firstvarlue"].ToString(),
                                secondvalure = sdr["secondvalure"].ToString(),
                                thirdvaluesd = sdr["thirdvaluesd"].ToString(),
                                Descriptioncomment = comments.ToString(),
                                widalreprot = broudfeaturesvalue
                            });
                        }
                    }
                    sdr.Close();
                }


            }
            catch
            { }
            return Json(new { Data = models }, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        }
        /// <summary>
        /// Same dropdown source as bindpathologytestnameuupdate, but limited to today's date. The
        /// text is "test name - dd-MM-yyyy" and the value is rectestopdsid.
        /// </summary>
        List<SelectListItem> bindpathologytestnameold()
        {
            string TId = HttpContext.Session.GetString("Regularpath");
            List<SelectListItem> SupList = new List<SelectListItem>();
            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string sql = "select distinct CONCAT(t4.Test_name,' - ',FORMAT(t3.date,'dd-MM-yyyy')) as 'Test_name',t4.Test_Id,T3.rectestopdsid from tblreception_detail t1 inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid)  where t3.status='0' and t3.FinancialYear=@financialyear and t3.Date=@date  and t3.teststatus='4' and t3.Recptid=@recptid";
                using (SqlCommand cmd = new SqlCommand(sql))
                {
                    cmd.Connection = con;
                    cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    cmd.Parameters.AddWithValue("@date", strsavedate);
                    cmd.Parameters.AddWithValue("@recptid", TId ?? "");
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            // The option value is the receipt row id, not the test id, so two
                            // receipts of the same test appear as separate options.
                            SupList.Add(new SelectListItem { Text = sdr["Test_name"].ToString(), Value = sdr["rectestopdsid"].ToString() });
                        }
                    }
                    con.Close();
                }
            }
            return SupList;
        }

        /// <summary>
        /// Dropdown of the session patient's pending ('3') tests in the active financial year, for
        /// any date. The value is rectestopdsid, the same id GetCitiesByDepartment matches its
        /// "Patientid" against.
        /// </summary>
        List<SelectListItem> bindpathologytestname()
        {
            string TId = HttpContext.Session.GetString("Regularpath");
            List<SelectListItem> SupList = new List<SelectListItem>();
            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string sql = "select distinct CONCAT(t4.Test_name,' - ',FORMAT(t3.date,'dd-MM-yyyy')) as 'Test_name',t4.Test_Id,T3.rectestopdsid from tblreception_detail t1 inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid)  where t3.status='0' and t3.FinancialYear=@financialyear   and t3.teststatus='3' and t3.Recptid=@recptid";
                using (SqlCommand cmd = new SqlCommand(sql))
                {
                    cmd.Connection = con;
                    cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    cmd.Parameters.AddWithValue("@recptid", TId ?? "");
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            SupList.Add(new SelectListItem { Text = sdr["Test_name"].ToString(), Value = sdr["rectestopdsid"].ToString() });
                        }
                    }
                    con.Close();
                }
            }
            return SupList;
        }

        /// <summary>
        /// Stores the selected patient (data1), the sex text (data2) and the patient type in
        /// session, then opens the update screen. A failure storing data1 returns 400. Failures on
        /// the other two are ignored, leaving any value an earlier request stored under those keys.
        /// </summary>
        public IActionResult Regularpathupdate(string data1, string data2,string ptype)
        {
            try
            {
                HttpContext.Session.SetString("Regularpath", data1);
            }
            catch { return BadRequest(); }
            try
            {
                HttpContext.Session.SetString("ptypeRegularpath", ptype);
            }
            catch { }
            try
            {
                HttpContext.Session.SetString("Regularpathsex", data2);
            }
            catch { }

            // The redirect makes PathologyUpdateIndex read the values just stored.
            return RedirectToAction("PathologyUpdateIndex");
        }

        /// <summary>
        /// Update screen for a completed test. It requires "Regularpath" to hold a numeric patient
        /// id.
        /// </summary>
        public IActionResult PathologyUpdateIndex()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                { try { CookieOptions cookieOptions = new CookieOptions(); cookieOptions.Expires = DateTimeOffset.Now.AddDays(-1); Response.Cookies.Append("EventChannel", "", cookieOptions); Global.sessionstatusactiveandclose = "Ram"; HttpContext.Session.Clear(); return RedirectToAction("Login", "Home"); } catch (Exception de) { throw; } }
            }
            catch { }
            var conn = _configuration.GetConnectionString("DatabaseConnection");
            string TId = HttpContext.Session.GetString("Regularpath");
            var temp = new Priscription();

            temp.COMINVESTIGATIONDETAILSD = bindpathologytestnameuupdate();
            // Convert.ToInt32 needs "Regularpath" to hold a numeric string. A missing (null) or
            // non-numeric value throws here, outside any try.
            temp.Uhidautoid = Convert.ToInt32(TId.ToString());
            return View(temp);
        }
        /// <summary>
        /// Dropdown of the session patient's completed ('4') tests in the active financial year,
        /// for any date. The value is rectestopdsid, matched by GetCitiesByDepartmentupdate.
        /// </summary>
        List<SelectListItem> bindpathologytestnameuupdate()
        {
            string TId = HttpContext.Session.GetString("Regularpath");
            List<SelectListItem> SupList = new List<SelectListItem>();
            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                string sql = "select distinct CONCAT(t4.Test_name,' - ',FORMAT(t3.date,'dd-MM-yyyy')) as 'Test_name',t4.Test_Id,T3.rectestopdsid from tblreception_detail t1 inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid)  where t3.status='0' and t3.FinancialYear=@financialyear  and t3.teststatus='4' and t3.Recptid=@recptid";

                using (SqlCommand cmd = new SqlCommand(sql))
                {
                    cmd.Connection = con;
                    cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    cmd.Parameters.AddWithValue("@recptid", TId ?? "");
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            SupList.Add(new SelectListItem { Text = sdr["Test_name"].ToString(), Value = sdr["rectestopdsid"].ToString() });
                        }
                    }
                    con.Close();
                }
            }
            return SupList;
        }
        /// <summary>
        /// Entry-flow counterpart of Regularpathupdate. It stores the same three keys, then opens
        /// PathologyIndex.
        /// </summary>
        public IActionResult Regularpath(string data1, string data2, string ptype)
        {
            try
            {
                HttpContext.Session.SetString("Regularpath", data1);
                // A missing ptype is stored as "", which replaces an earlier value such as "IPD".
                HttpContext.Session.SetString("ptypeRegularpath", ptype ?? "");
            }
            catch { return BadRequest(); }
            try
            {
                HttpContext.Session.SetString("Regularpathsex", data2);
            }
            catch { }

            return RedirectToAction("PathologyIndex");
        }




        /// <summary>
        /// Writes separate keys ("Regularpath1", "Regularpathsex1") so choosing a report does not
        /// disturb the patient selected for entry or update.
        /// </summary>
        public IActionResult Regularpathreport(string data1, string data2)
        {
            try
            {
                HttpContext.Session.SetString("Regularpath1", data1);
            }
            catch { return BadRequest(); }
            try
            {
                HttpContext.Session.SetString("Regularpathsex1", data2);
            }
            catch { }

            return RedirectToAction("PathologyReportIndex");
        }


        /// <summary>
        /// Renders one test's report to PDF and redirects to PrintPathlab. data1 is the patient
        /// rep_detailid, and data3 is matched against tblpathologyprocess.receiptmasterid. The
        /// testtype of the first result row picks the layout: "1" gives the five-column dilution
        /// grid, anything else the standard results table. A null data1, data3 or data4 throws at
        /// ToString before any query.
        /// </summary>
        public ActionResult PathologyReportIndexsecond(string data1, string data2, string data3,string data4)
        {
            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            string abhanumble = "";
            DataSet ds5 = new DataSet();
            string patientautoid = data1.ToString();
            string rectestopdsid1 = data4.ToString();
            string testidnew = data3.ToString();
            String currrentdate1 = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            SqlConnection con = new SqlConnection(connectionString);
            DataSet ds = new DataSet();
            SqlCommand cmd;
            DataSet ds1 = new DataSet();
            string goudno = "";
            string patientname = "";
            string pdate = "";
            string mobileno = "";
            string sexage = "";
            string address = "";
            string uhidno = "";
            string pstatus = "";
            string remarkmain = "";
            string ProceduresDoneBy = "";
            string NurseAssistant = "";
            string AnaesthesiaDoneBy = "";
            string weight = "";
            string diastol = "";
            string aadhar = "";
            string SurgeonName = "";
            string AnestheticsType = "";
            string Diagnosis = "";
            string codr = "";
            string sqlg = "";
            try
            {
                // Unlike the merged report, the UHID here comes from tblreception_detail.goudno,
                // and the name is prefixed with tblreception.fax.
                sqlg = "select t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',CONCAT(FORMAT(t.Currentdate,'dd-MM-yyyy'),' ',t.Time) as 'date',t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t.goudno,FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',concat(t1.fax ,' ',t1.Patientname) as 'Patientname',t1.phno,t1.address,CONCAT(t1.patinetage,'/',t1.sex) as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@repdetailid";

                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(sqlg, con);
                cmd.Parameters.AddWithValue("@repdetailid", patientautoid);
                SqlDataAdapter ff447 = new SqlDataAdapter(cmd);
                ff447.Fill(ds1);
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                {
                    aadhar = ds1.Tables[0].Rows[0]["pancard"].ToString();
                    codr = ds1.Tables[0].Rows[0]["voteridcard"].ToString();
                    goudno = ds1.Tables[0].Rows[0]["goudno"].ToString();
                    patientname = ds1.Tables[0].Rows[0]["Patientname"].ToString();
                    pdate = currrentdate1;
                    mobileno = ds1.Tables[0].Rows[0]["phno"].ToString();
                    sexage = ds1.Tables[0].Rows[0]["age"].ToString();
                    address = ds1.Tables[0].Rows[0]["address"].ToString();
                    uhidno = ds1.Tables[0].Rows[0]["opdnoipdno"].ToString();
                    pstatus = ds1.Tables[0].Rows[0]["Status2"].ToString();
                    remarkmain = ds1.Tables[0].Rows[0]["remark"].ToString();
                    ProceduresDoneBy = ds1.Tables[0].Rows[0]["statusn1"].ToString();
                    diastol = ds1.Tables[0].Rows[0]["adharcard"].ToString();
                    weight = ds1.Tables[0].Rows[0]["weight"].ToString();
                    NurseAssistant = ds1.Tables[0].Rows[0]["statusn3"].ToString();
                    AnaesthesiaDoneBy = ds1.Tables[0].Rows[0]["statusn4"].ToString();
                    SurgeonName = ds1.Tables[0].Rows[0]["statusn5"].ToString();
                    AnestheticsType = ds1.Tables[0].Rows[0]["statusb1"].ToString();
                    Diagnosis = ds1.Tables[0].Rows[0]["date"].ToString();
                }
            }
            catch
            {

            }
            string Drname = "";
            string Qual = "";
            string Regno = "";
            string Consultaion = "";
            try
            {
                sqlg = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@recptid";

                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(sqlg, con);
                cmd.Parameters.AddWithValue("@recptid", patientautoid);
                DataSet ff447 = new DataSet();
                SqlDataAdapter ff4471 = new SqlDataAdapter(cmd);
                ff4471.Fill(ff447);
                if (ff447 != null && ff447.Tables[0].Rows.Count != 0)
                {
                    Drname = ff447.Tables[0].Rows[0]["Name"].ToString();
                    Qual = ff447.Tables[0].Rows[0]["Eduquali"].ToString();
                    Regno = ff447.Tables[0].Rows[0]["Registrationno"].ToString();
                    Consultaion = ff447.Tables[0].Rows[0]["Treatmentname"].ToString();
                }
            }
            catch
            {

            }
            string Lab_name = "";
            string pathlabstatusfile = "";
            string address123 = "";
            string phonetag = "";
            string email = "";
            string web = "";
            try
            {
                // The letterhead is chosen by a Statusofdepartment equal to
                // Global.userdepartmentassigne, where the merged report uses 'ALL'.
                sqlg = "SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email , t.web_site,t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment=@department";

                if (con.State == ConnectionState.Closed) { con.Open(); }
                cmd = new SqlCommand(sqlg, con);
                cmd.Parameters.AddWithValue("@department", "" + Global.userdepartmentassigne);
                SqlDataAdapter ds444a = new SqlDataAdapter(cmd);
                ds444a.Fill(ds);
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    Lab_name = ds.Tables[0].Rows[0]["Lab_name"].ToString();
                    pathlabstatusfile = ds.Tables[0].Rows[0]["statusfi1"].ToString();
                    address123 = ds.Tables[0].Rows[0]["address"].ToString();
                    phonetag = ds.Tables[0].Rows[0]["phone"].ToString();
                    email = ds.Tables[0].Rows[0]["email"].ToString();
                    web = ds.Tables[0].Rows[0]["web_site"].ToString();
                    try
                    {
                        byte[] bytes = new byte[0];
                    }
                    catch
                    {

                    }
                }
                // Closing after the three header queries means the per-test query below reopens
                // the connection.
                con.Close();
            }
            catch
            {

            }
            string date123 = "";
            string labtechniciandigitalsignatures = "";
            string colldate = "";
            string testname = "";
            string group = "";
            string labno = "";
            string broudfortast = "";
            DataSet dsfg = new DataSet();
            // Same per-test query as the merged report.
            sqlg = "select t5.f1,t5.f2,t5.f3,t5.f4,t5.f5, t5.testtype, t9.Status2 as 'head',t5.valuestatus, t8.Groupname, t4.Test_name,t7.Status2 as 'labno',Format(t3.Date,'dd-MM-yyyy') as 'Date',  t3.Time, format(t5.dated,'dd-MM-yyyy') as 'currentdate', t5.timedd, t3.status5, t6.Feature_name,t5.actualvalues,t6.unit,CONCAT(t6.Min_value,'-',t6.Max_value) as 'ref.no' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tblpathologyprocess t5 on (t3.rectestopdsid=t5.receiptmasterid and t1.rep_detailid=t5.patientid)   inner join tblfeaturename t6 on (t5.featureid=t6.Feature_id) inner join aaatbllabidforpathlab t7 on(t1.rep_detailid=t7.patinethid) inner join tblgroup t8 on (t4.groupid=t8.id) inner join tblfeaturename t9 on (t5.FeatureID=t9.Feature_id)   where t3.status='0' and t3.FinancialYear=@financialyear and t1.rep_detailid=@repdetailid  and t3.teststatus='4'  and t5.receiptmasterid=@receiptmasterid";

            if (con.State == ConnectionState.Closed) { con.Open(); }
            cmd = new SqlCommand(sqlg, con);
            cmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
            cmd.Parameters.AddWithValue("@repdetailid", patientautoid);
            cmd.Parameters.AddWithValue("@receiptmasterid", testidnew);
            SqlDataAdapter ff4472 = new SqlDataAdapter(cmd);
            try
            {
                ff4472.Fill(dsfg);
            }
            finally
            {
                // The Fill is not caught: a failure disposes the connection in finally and
                // propagates out of the action.
                con.Dispose();
            }
            // All header fields come from the first row. With no rows (for example, no lab number
            // row, because of the inner join), broudfortast stays "" and the standard layout is
            // used with an empty table.
            if (dsfg != null && dsfg.Tables[0].Rows.Count != 0)
            {
                broudfortast = dsfg.Tables[0].Rows[0]["testtype"].ToString();
                labno = dsfg.Tables[0].Rows[0]["labno"].ToString();
                labtechniciandigitalsignatures = dsfg.Tables[0].Rows[0]["status5"].ToString();
                testname = dsfg.Tables[0].Rows[0]["Test_Name"].ToString();
                group = dsfg.Tables[0].Rows[0]["Groupname"].ToString();
                colldate = dsfg.Tables[0].Rows[0]["Date"].ToString() + " " + dsfg.Tables[0].Rows[0]["Time"].ToString();
                date123= dsfg.Tables[0].Rows[0]["currentdate"].ToString() + " " + dsfg.Tables[0].Rows[0]["timedd"].ToString();
            }
            // Layout for flag 1: each feature row shows Feature_name followed by f1..f5 under the
            // 1/20, 1/40, 1/80, 1/160 and 1/320 headers, in that order.
            if (broudfortast=="1")
            {
                Diagnosis = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";

                Diagnosis = Diagnosis + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
                Diagnosis = Diagnosis + "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 13px; font-weight: regular; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 13px; font-weight: bold;                } .normalh { font-variant: normal; font-family:Arial;  font-size: 13px; font-weight: regular;                } </style>";
                Diagnosis = Diagnosis + "</head>";
                Diagnosis = Diagnosis + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";
                Diagnosis = Diagnosis + "<div class='bluediv'>";
                Diagnosis = Diagnosis + "<table style='width:100%; margin-left: 3%'> <thead>";
                Diagnosis = Diagnosis + "<tr> <td colspan='6'> <table  border='0' style='width:100%'>";

                Diagnosis = Diagnosis + "<tbody>";
                Diagnosis = Diagnosis + "<tr> <td style='width:20%' rowspan='5'>";
                string path1 = _webHostEnvironment.WebRootPath.ToString();
                string imagePath = Path.Combine(path1, "newlogo", "logo.png");
                Diagnosis += "<img src='" + imagePath + "' style='width:90px;height:90px;margin-top:5px;'></img>";

                Diagnosis = Diagnosis + "</td><td style='text-align:center; width:80%'><font face='Arial' size='6'><b>" + HtmlText(Lab_name) + "</b></font></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(pathlabstatusfile) + "</font></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(address123) + "</font></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(phonetag) + "</font></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(email) + "</font></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(web) + "</font></td></tr>";
                Diagnosis = Diagnosis + "  </tbody></table></td></tr>";

                Diagnosis = Diagnosis + " <tr><td colspan='6'><table style='width:100%;' class='patient_details' border='0'><tbody>";
                Diagnosis = Diagnosis + "<tr><td style='width:40%'></td><td style='text-align:center;padding:6px;'colspan='4' ><span><b> Diagnostic Report</b></span></td><td style='width:30%' class='normal1'><b>Date:</b>" + pdate.ToString() + "</td></tr>";
                Diagnosis = Diagnosis + "<tr> <td colspan='6' style='border-bottom:1px solid black;'></td></tr>";
                Diagnosis = Diagnosis + "<tr><td colspan='6'> <div>";
                Diagnosis = Diagnosis + "<table style='width:100%;' border='0'><tbody>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(goudno) + "</td> <td style='width:15%' class='normal1'></td><td style='text-align:left; width:26%' class='normal'></td></tr>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(patientname) + "</td> <td style='width:15%' class='normal1'>Lab No. </td><td style='text-align:left; width:26%' class='normal'> " + HtmlText(labno) + "</td></tr>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>Gender:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(sexage) + "</td> <td style='width:15%' class='normal1'>Coll. Date: </td><td style='text-align:left; width:26%' class='normal'>" + HtmlText(colldate) + "</td></tr>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>Contact No:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(mobileno) + "</td><td style='width:15%' class='normal1'>Rep.Date:</td><td style='text-align:left; width:26%' class='normal'> " + HtmlText(date123) + "</td></tr>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>ABHA No:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(aadhar) + "</td><td style='width:15%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:26%' class='normal'> " + HtmlText(codr) + "</td></tr>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>Address:</td><td style='text-align:left; width:80%' colspan='3' class='normal'>" + HtmlText(address) + "</td></tr>";
                Diagnosis = Diagnosis + "</tbody></table></div></td></tr>";

                Diagnosis = Diagnosis + "<tr><td colspan='7'> <div>";
                Diagnosis = Diagnosis + "<table style='width:100%;' border='1' cellspacing='0'><tbody>";
                // The group name from tblgroup heads the table, and the test name follows after
                // the dilution headers.
                Diagnosis = Diagnosis + " <tr class='normalh'><td colspan=7 style='text-align:center; width:100%'><b>" + HtmlText(group) + "</b></td></tr>";
                Diagnosis = Diagnosis + " <tr><td colspan=7 style='border-bottom:1px solid black; text-align:center; width:100px;'><b></b></td></tr>";

                Diagnosis = Diagnosis + " <tr class='normalh'><td style='width:75%' colspan='2'><b></b></td><td style='width:5%'><b>1/20</b></td><td style='width:5%'><b >1/40</b></td><td style='width:5%' colspan='1'><b >1/80</b></td><td style='width:5%' colspan='1'><b >1/160</b></td><td style='width:5%' colspan='1'><b >1/320</b></td></tr>";
                Diagnosis = Diagnosis + " <tr><td colspan=7 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td></tr>";
                Diagnosis = Diagnosis + " <tr class='normalh'><td colspan=7 style=' text-align:center; width:100%'><b>" + HtmlText(testname) + "</b></td></tr>";
                if (dsfg != null && dsfg.Tables[0].Rows.Count != 0)
                {
                    for (int i = 0; i < dsfg.Tables[0].Rows.Count; i++)
                    {
                        Diagnosis += "<tr  class='normalh'> <td style='width:75%' colspan='2'>" + HtmlText(dsfg.Tables[0].Rows[i]["Feature_name"].ToString()) + "</td><td style='width:5%'>" + HtmlText(dsfg.Tables[0].Rows[i]["f1"].ToString()) + "</td><td  style=' width:5%'>" + HtmlText(dsfg.Tables[0].Rows[i]["f2"].ToString()) + "</td><td style='width:5%'  colspan='1'>" + HtmlText(dsfg.Tables[0].Rows[i]["f3"].ToString()) + "</td><td style='width:5%'  colspan='1'>" + HtmlText(dsfg.Tables[0].Rows[i]["f4"].ToString()) + "</td><td style='width:5%'  colspan='1'>" + HtmlText(dsfg.Tables[0].Rows[i]["f5"].ToString()) + "</td></tr>";
                    }
                }



                Diagnosis = Diagnosis + " </tbody></table></div></td></tr>";
                Diagnosis = Diagnosis + "</tbody></table></td></tr>";

                Diagnosis = Diagnosis + "<tr><td style='text-align:left;' width='90%' colspan='6' class='normalh'><b>Comment:</b></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:left;' width='90%' colspan='6' class='normalh'>" + labtechniciandigitalsignatures + "</td></tr>";
                Diagnosis = Diagnosis + " <tr class='normalh'><td colspan=6 style='text-align:center; width:100%'><b>&nbsp;</b></td></tr>";


                Diagnosis = Diagnosis + " <tr class='normalh'><td colspan=6 style='text-align:center; width:100%'><b>&nbsp;</b></td></tr>";
                Diagnosis = Diagnosis + " <tr class='normalh'><td colspan=6 style='text-align:center; width:90%'><b>***** End of The Report *****</b></td></tr>";
                Diagnosis = Diagnosis + " <tr><td colspan=6 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td></tr>";
                Diagnosis = Diagnosis + " </thead></table>  </div></div>    </div>    </form></body></html>";

            }
            else
            {
                Diagnosis = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";

                Diagnosis = Diagnosis + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
                Diagnosis = Diagnosis + "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 13px; font-weight: regular; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 13px; font-weight: bold;                } .normalh { font-variant: normal; font-family:Times New Roman;  font-size: 13px; font-weight: regular;                }.normalhs { font-variant: normal; font-family:Times New Roman;  font-size: 19px; font-weight: bold;                } </style>";
                Diagnosis = Diagnosis + "</head>";
                Diagnosis = Diagnosis + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";

                Diagnosis = Diagnosis + "<div class='bluediv'>";
                Diagnosis = Diagnosis + "<table style='width:100%; margin-left: 3%'> <thead>";

                Diagnosis = Diagnosis + "<tr> <td colspan='6'> <table  border='0' style='width:100%'>";
                Diagnosis = Diagnosis + "<tbody>";
                Diagnosis = Diagnosis + "<tr> <td style='width:20%' rowspan='6'>";
                string path1 = _webHostEnvironment.WebRootPath.ToString();
                string imagePath = Path.Combine(path1, "newlogo", "logo.png");
                Diagnosis += "<img src='" + imagePath + "' style='width:90px;height:90px;margin-top:5px;'></img>";

                Diagnosis = Diagnosis + "</td><td style='text-align:center; width:80%'><font face='Arial' size='6'><b>" + HtmlText(Lab_name) + "</b></font></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(pathlabstatusfile) + "</font></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(address123) + "</font></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(phonetag) + "</font></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(email) + "</font></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:center; width:80%'><font face='Arial' size='3'>" + HtmlText(web) + "</font></td></tr>";
                Diagnosis = Diagnosis + "  </tbody></table></td></tr>";

                Diagnosis = Diagnosis + " <tr><td colspan='6'><table style='width:100%;' class='patient_details' border='0'><tbody>";
                Diagnosis = Diagnosis + "<tr><td style='width:40%'></td><td style='text-align:center;padding:6px;'colspan='4' ><span><b> Diagnostic Report</b></span></td><td style='width:30%' class='normal1'><b>Date:</b>" + pdate.ToString() + "</td></tr>";
                Diagnosis = Diagnosis + "<tr> <td colspan='6' style='border-bottom:1px solid black;'></td></tr>";
                Diagnosis = Diagnosis + "<tr><td colspan='6'> <div>";
                Diagnosis = Diagnosis + "<table style='width:100%;' border='0'><tbody>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>UHID:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(goudno) + "</td> <td style='width:15%' class='normal1'></td><td style='text-align:left; width:26%' class='normal'></td></tr>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(patientname) + "</td> <td style='width:15%' class='normal1'>Lab No. </td><td style='text-align:left; width:26%' class='normal'> " + HtmlText(labno) + "</td></tr>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>Gender:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(sexage) + "</td> <td style='width:15%' class='normal1'>Coll. Date: </td><td style='text-align:left; width:26%' class='normal'>" + HtmlText(colldate) + "</td></tr>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>Contact No:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(mobileno) + "</td><td style='width:15%' class='normal1'>Rep.Date:</td><td style='text-align:left; width:26%' class='normal'> " + HtmlText(date123) + "</td></tr>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>ABHA No:</td><td style='text-align:left; width:40%' class='normal'>" + HtmlText(aadhar) + "</td><td style='width:15%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:26%' class='normal'> " + HtmlText(codr) + "</td></tr>";
                Diagnosis = Diagnosis + "<tr> <td style='width:15%' class='normal1'>Address:</td><td style='text-align:left; width:80%' colspan='3' class='normal'>" + HtmlText(address) + "</td></tr>";
                Diagnosis = Diagnosis + "</tbody></table></div></td></tr>";
                Diagnosis = Diagnosis + "<tr> <td colspan='6' style='border-bottom:1px solid black;'></td></tr>";
                Diagnosis = Diagnosis + "<tr><td colspan='6'> <div>";
                Diagnosis = Diagnosis + "<table style='width:100%;' border='0' cellspacing='9'><tbody>";
                Diagnosis = Diagnosis + " <tr class='normalh'><td colspan=6 style='text-align:center; width:100%'><b>" + HtmlText(group) + "</b></td></tr>";
                Diagnosis = Diagnosis + " <tr><td colspan=6 style='border-bottom:1px solid black; text-align:center; width:100px;'><b></b></td></tr>";

                Diagnosis = Diagnosis + " <tr class='normalh'><td style='width:60%' colspan='3'><b>Description</b></td><td style='width:10%'><b>Result</b></td><td style='width:10%'><b >Unit</b></td><td style='width:10%' colspan='1'><b >Ref.Range</b></td></tr>";
                Diagnosis = Diagnosis + " <tr><td colspan=6 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td></tr>";
                Diagnosis = Diagnosis + " <tr class='normalh'><td colspan=6 style=' text-align:center; width:100%'><b>" + HtmlText(testname) + "</b></td></tr>";
                if (dsfg != null && dsfg.Tables[0].Rows.Count != 0)
                {
                    for (int i = 0; i < dsfg.Tables[0].Rows.Count; i++)
                    {
                        // A feature whose master Status2 (aliased 'head') is "1" prints as a bold
                        // section heading with no value, unit or range.
                        if (dsfg.Tables[0].Rows[i]["head"].ToString() == "1")
                        {
                            Diagnosis += " <tr class='normalh'><td colspan=6 style=' text-align:Left; width:60%'><b>" + HtmlText(dsfg.Tables[0].Rows[i]["Feature_name"].ToString()) + "</b></td></tr>";
                        }
                        else
                        {
                            // Values print plain when valuestatus is "." or "Normal". Any other
                            // status, for example "High", prints the result in bold.
                            if (dsfg.Tables[0].Rows[i]["valuestatus"].ToString() == "." || dsfg.Tables[0].Rows[i]["valuestatus"].ToString() == "Normal")
                            {
                                Diagnosis += "<tr  class='normalh'> <td style='width:60%' colspan='3'>" + HtmlText(dsfg.Tables[0].Rows[i]["Feature_name"].ToString()) + "</td><td style='width:10%'>" + HtmlText(dsfg.Tables[0].Rows[i]["actualvalues"].ToString()) + "</td><td  style=' width:10%'>" + HtmlText(dsfg.Tables[0].Rows[i]["unit"].ToString()) + "</td><td style='width:10%'  colspan='1'>" + HtmlText(dsfg.Tables[0].Rows[i]["ref.no"].ToString()) + "</td></tr>";
                            }
                            else
                            {
                                Diagnosis += "<tr  class='normalh'> <td style='width:60%' colspan='3'>" + HtmlText(dsfg.Tables[0].Rows[i]["Feature_name"].ToString()) + "</td><td style='width:10%'><b>" + HtmlText(dsfg.Tables[0].Rows[i]["actualvalues"].ToString()) + "</b></td><td  style=' width:10%'>" + HtmlText(dsfg.Tables[0].Rows[i]["unit"].ToString()) + "</td><td style='width:10%'  colspan='1'>" + HtmlText(dsfg.Tables[0].Rows[i]["ref.no"].ToString()) + "</td></tr>";
                            }

                        }
                    }


                }
                Diagnosis = Diagnosis + " <tr><td colspan=6 style='border-bottom:1px solid black; text-align:center; width:100px;'><b></b></td></tr>";
                Diagnosis = Diagnosis + "<tr> <td colspan='6' style='border-bottom:1px solid black;'></td></tr>";


                Diagnosis = Diagnosis + " </tbody></table></div></td></tr>";
                Diagnosis = Diagnosis + "</tbody></table></td></tr>";

                Diagnosis = Diagnosis + "<tr><td style='text-align:left;' width='90%' colspan='6' class='normalh'><b>Comment:</b></td></tr>";
                Diagnosis = Diagnosis + "<tr><td style='text-align:left;' width='90%' colspan='6' class='normalh'>" + labtechniciandigitalsignatures + "</td></tr>";
                Diagnosis = Diagnosis + " <tr class='normalh'><td colspan=6 style='text-align:center; width:100%'><b>&nbsp;</b></td></tr>";


                Diagnosis = Diagnosis + " <tr class='normalh'><td colspan=6 style='text-align:center; width:100%'><b>&nbsp;</b></td></tr>";
                Diagnosis = Diagnosis + " <tr class='normalh'><td colspan=6 style='text-align:center; width:90%'><b>***** End of The Report *****</b></td></tr>";
                Diagnosis = Diagnosis + " <tr><td colspan=6 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td></tr>";

                // The signature block text comes from Global.pathologysignaturematterofdoctoer and
                // is inserted as-is. Only the standard layout has it.
                Diagnosis = Diagnosis + "<tr><td style='text-align:right;' width='90%' colspan='6' class='normalhs'>" + Global.pathologysignaturematterofdoctoer + "</td></tr>";
                Diagnosis = Diagnosis + " </thead></table>  </div></div>    </div>    </form></body></html>";
            }
            
            string fileName1 = "PathologyReport.pdf";
            // No file path is passed here, unlike the GeneratePdfFromHtml call in the merged
            // report, and only result1.Bytes is used.
            var result1 = HtmltoPDF.ValnelorPDF.GeneratePdf(Diagnosis.ToString(), fileName1, null);
            // Kept in this user's session for PathologyReportPdf
            HttpContext.Session.Set("PathologyReport.pdf", result1.Bytes);

            // The redirect comes after the PDF is stored, so PrintPathlab finds it in session.
            return RedirectToAction("PrintPathlab");
        }



        /// <summary>
        /// Shows the print view only when a report PDF is in session, otherwise 404. The PDF stays
        /// in session, so a later visit shows the last report generated in this session.
        /// </summary>
        public IActionResult PrintPathlab()
        {
            if (HttpContext.Session.TryGetValue("PathologyReport.pdf", out _))
            {
                return View("PrintPathlab");
            }
            else
            {
                return NotFound();
            }
        }
        public IActionResult PathologyReportPdf()
        {
            // Serves the session PDF inline. With no download name, no attachment
            // Content-Disposition is sent.
            byte[] pdf = HttpContext.Session.Get("PathologyReport.pdf");
            return pdf == null ? NotFound() : File(pdf, "application/pdf");
        }



        /// <summary>
        /// Option type for PIndex's dropdown. Its property names are referenced there as strings.
        /// </summary>
        public class Category
        {
            public int CategoryId { get; set; }
            public string CategoryName { get; set; }
        }

        /// <summary>
        /// Holds the same two values that GetProductsByCategory takes as separate parameters.
        /// </summary>
        public class PatientData
        {
            public string Patientid { get; set; }
            public string Treatementmasteiddd { get; set; }
        }






        /// <summary>
        /// Patient list for result entry: rows with a pending ('3') test in the active financial
        /// year, newest rep_detailid first, with no date limit. It clears
        /// "finalrecordvaluetakeintextbox" before the session gate runs. The filter checks
        /// test_master.status rather than the receipt row's status.
        /// </summary>
        public IActionResult Mainindex()
        {
            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", "");
            string conn = _configuration.GetConnectionString("DatabaseConnection");
            var temp = new Priscription();
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                { try { CookieOptions cookieOptions = new CookieOptions(); cookieOptions.Expires = DateTimeOffset.Now.AddDays(-1); Response.Cookies.Append("EventChannel", "", cookieOptions); Global.sessionstatusactiveandclose = "Ram"; HttpContext.Session.Clear(); return RedirectToAction("Login", "Home"); } catch (Exception de) { throw; } }
            }
            catch { }
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                // DISTINCT over the patient columns still returns one row per rep_detailid,
                // because PatientID is selected.
                string sql4eqw = "select distinct t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID',t1.remark,FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid)   where t4.status='0' and t3.FinancialYear=@financialyear  and t3.teststatus='3' order by t1.rep_detailid desc";
                List<Priscription> usersinfo = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(conn))
                {
                    SqlCommand dscmd = new SqlCommand(sql4eqw, con);
                    dscmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    con.Open();
                    SqlDataReader sdr = dscmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription info = new Priscription();
                        // Uhidautoid takes tblreception.repid, and Patietnautoid takes
                        // rep_detailid. A NULL in either makes Convert.ToInt32 throw, and the
                        // catch leaves usersinfo unset. A non-numeric opdnoipdno becomes 0 through
                        // TryParse.
                        info.Uhidautoid = Convert.ToInt32((sdr["un"]));
                        info.ComUhidno = sdr["uh"].ToString();
                        int.TryParse(sdr["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        info.OPDOpdno = opdnoipdnovalue;
                        info.ComPatientName = sdr["Patientname1"].ToString();
                        info.Comfathername = sdr["Fathername"].ToString();
                        info.ComAdharcardno = sdr["adharcard"].ToString();
                        info.ComPhoneno = sdr["phno"].ToString();
                        info.OPDDoctorName = sdr["dr"].ToString();
                        info.ComAddress = sdr["address"].ToString();
                        info.Comsex = sdr["Sex"].ToString();
                        info.Patietnautoid = Convert.ToInt32((sdr["PatientID"]));
                        info.COMpatientOPDIPDtype = sdr["remark"].ToString();
                        info.currentdinfaldatenew = sdr["date"].ToString();
                        info.ABHANumber = sdr["abhanumber"].ToString();
                        info.PreferredAbhaAddress = sdr["abhaaddress"].ToString();
                        usersinfo.Add(info);
                    }
                    temp.usersinfo = usersinfo;
                }
            }
            catch
            { }

            return View(temp);
        }






        /// <summary>
        /// Search on the entry list. A UHID other than "0" matches tblreception_detail.goudno
        /// across any date; otherwise a phone number matches tblreception.phno. Each of these
        /// returns only the newest record (top 1). With neither, the action falls back to today's
        /// pending rows.
        /// </summary>
        [HttpPost]
        public ActionResult Mainindex(Priscription model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                { try { CookieOptions cookieOptions = new CookieOptions(); cookieOptions.Expires = DateTimeOffset.Now.AddDays(-1); Response.Cookies.Append("EventChannel", "", cookieOptions); Global.sessionstatusactiveandclose = "Ram"; HttpContext.Session.Clear(); return RedirectToAction("Login", "Home"); } catch (Exception de) { throw; } }
            }
            catch { }
            string uhdi = "";
            try
            {
                // A null ComUhidno throws on ToString. The catch leaves uhdi empty, which is
                // treated the same as "0".
                if (model.ComUhidno.ToString() == "0") { uhdi = ""; } else { uhdi = model.ComUhidno.ToString(); }
            }
            catch { }
            string mobiledi = "";
            try
            {
                if (model.PhoneNumber == null) { mobiledi = ""; } else { mobiledi = model.PhoneNumber.ToString(); }
            }
            catch { }

            var conn = _configuration.GetConnectionString("DatabaseConnection");
            var temp = new Priscription();
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string sql4eqw = "";
                string namennn = "N";
                if (uhdi != "")
                {
                    sql4eqw = "select distinct top 1 t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID',t1.remark,FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid)   where t1.goudno=@goudno and  t4.status='0' and t3.FinancialYear=@financialyear  and t3.teststatus='3' order by t1.rep_detailid desc";
                    namennn = "R";

                }
                else if (mobiledi != "")
                {
                    sql4eqw = "select distinct top 1 t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID',t1.remark,FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid)   where t.phno=@phno and  t4.status='0' and t3.FinancialYear=@financialyear  and t3.teststatus='3' order by t1.rep_detailid desc";
                    namennn = "R";
                }
                else
                {
                    sql4eqw = "select distinct t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID',t1.remark,FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid)   where  t3.Date=@date and   t4.status='0' and t3.FinancialYear=@financialyear  and t3.teststatus='3' order by t1.rep_detailid desc";

                }
                List<Priscription> usersinfo = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(conn))
                {
                    // All four parameters are attached whatever text was chosen. SQL Server
                    // accepts declared parameters that the statement does not reference.
                    SqlCommand dscmd = new SqlCommand(sql4eqw, con);
                    dscmd.Parameters.AddWithValue("@goudno", uhdi);
                    dscmd.Parameters.AddWithValue("@phno", mobiledi);
                    dscmd.Parameters.AddWithValue("@date", strsavedate);
                    dscmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    con.Open();
                    SqlDataReader sdr = dscmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription info = new Priscription();
                        info.Uhidautoid = Convert.ToInt32((sdr["un"]));
                        info.ComUhidno = sdr["uh"].ToString();
                        int.TryParse(sdr["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        info.OPDOpdno = opdnoipdnovalue;
                        info.ComPatientName = sdr["Patientname1"].ToString();
                        info.Comfathername = sdr["Fathername"].ToString();
                        info.ComAdharcardno = sdr["adharcard"].ToString();
                        info.ComPhoneno = sdr["phno"].ToString();
                        info.OPDDoctorName = sdr["dr"].ToString();
                        info.ComAddress = sdr["address"].ToString();
                        info.Comsex = sdr["Sex"].ToString();
                        info.Patietnautoid = Convert.ToInt32((sdr["PatientID"]));
                        info.COMpatientOPDIPDtype = sdr["remark"].ToString();
                        info.currentdinfaldatenew = sdr["date"].ToString();
                        info.ABHANumber = sdr["abhanumber"].ToString();
                        info.PreferredAbhaAddress = sdr["abhaaddress"].ToString();
                        usersinfo.Add(info);
                    }
                    temp.usersinfo = usersinfo;
                }
            }
            catch
            { }

            return View(temp);
        }









        /// <summary>
        /// List for editing: today's rows with completed ('4') tests. Grouping includes
        /// rep_detailid, so Max(rep_detailid) equals the row's own id, and each detail record
        /// appears once. The join on totalamount = Dr_id keeps only rows linked to a doctor
        /// profile, and remark is copied into paymenttype.
        /// </summary>
        public IActionResult MainindexUpdateIndex()
        {
            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", "");
            string conn = _configuration.GetConnectionString("DatabaseConnection");
            var temp = new Priscription();
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                { try { CookieOptions cookieOptions = new CookieOptions(); cookieOptions.Expires = DateTimeOffset.Now.AddDays(-1); Response.Cookies.Append("EventChannel", "", cookieOptions); Global.sessionstatusactiveandclose = "Ram"; HttpContext.Session.Clear(); return RedirectToAction("Login", "Home"); } catch (Exception de) { throw; } }
            }
            catch { }
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string sql4eqw = "select t1.remark,t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id)  where t3.status='0' and t3.FinancialYear=@financialyear and t3.Date=@date  and t3.teststatus='4'  group by t1.remark,t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.currentdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";
                List<Priscription> usersinfo = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(conn))
                {
                    SqlCommand dscmd = new SqlCommand(sql4eqw, con);
                    dscmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    dscmd.Parameters.AddWithValue("@date", strsavedate);
                    con.Open();
                    SqlDataReader sdr = dscmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription info = new Priscription();
                        info.Uhidautoid = Convert.ToInt32((sdr["un"]));
                        info.ComUhidno = sdr["uh"].ToString();
                        int.TryParse(sdr["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        info.OPDOpdno = opdnoipdnovalue;
                        info.paymenttype = sdr["remark"].ToString();
                        info.ComPatientName = sdr["Patientname1"].ToString();
                        info.Comfathername = sdr["Fathername"].ToString();
                        info.ComAdharcardno = sdr["adharcard"].ToString();
                        info.ComPhoneno = sdr["phno"].ToString();
                        info.OPDDoctorName = sdr["dr"].ToString();
                        info.ComAddress = sdr["address"].ToString();
                        info.Comsex = sdr["Sex"].ToString();
                        info.Patietnautoid = Convert.ToInt32((sdr["PatientID"]));
                        info.currentdinfaldatenew = sdr["date"].ToString();
                        info.ABHANumber = sdr["abhanumber"].ToString();
                        info.PreferredAbhaAddress = sdr["abhaaddress"].ToString();
                        usersinfo.Add(info);
                    }
                    temp.usersinfo = usersinfo;
                }
            }
            catch
            { }

            return View(temp);
        }

        /// <summary>
        /// The UHID search spans any date, while the phone search and the default list are limited
        /// to today. Both searches return at most one row.
        /// </summary>
        [HttpPost]
        public ActionResult MainindexUpdateIndex(Priscription model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                { try { CookieOptions cookieOptions = new CookieOptions(); cookieOptions.Expires = DateTimeOffset.Now.AddDays(-1); Response.Cookies.Append("EventChannel", "", cookieOptions); Global.sessionstatusactiveandclose = "Ram"; HttpContext.Session.Clear(); return RedirectToAction("Login", "Home"); } catch (Exception de) { throw; } }
            }
            catch { }
            string uhdi = "";
            try
            {
                if (model.ComUhidno.ToString() == "0") { uhdi = ""; } else { uhdi = model.ComUhidno.ToString(); }
            }
            catch { }
            string mobiledi = "";
            try
            {
                if (model.PhoneNumber == null) { mobiledi = ""; } else { mobiledi = model.PhoneNumber.ToString(); }
            }
            catch { }
            var conn = _configuration.GetConnectionString("DatabaseConnection");
            var temp = new Priscription();
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string sql4eqw = "";
                string namenn = "N";
                if (uhdi != "")
                {
                    sql4eqw = "select distinct top 1 t1.remark,t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id)  where t1.goudno=@goudno and t3.status='0' and t3.FinancialYear=@financialyear   and t3.teststatus='4'  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.currentdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";
                    namenn = "R";

                }
                else if (mobiledi != "")
                {
                    sql4eqw = "select distinct top 1 t1.remark,t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id)  where t.phno=@phno and t3.status='0' and t3.FinancialYear=@financialyear and t3.Date=@date  and t3.teststatus='4'  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.currentdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";
                    namenn = "R";
                }
                else
                {
                    sql4eqw = "select t1.remark,t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id)  where t3.status='0' and t3.FinancialYear=@financialyear and t3.Date=@date  and t3.teststatus='4'  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.currentdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";

                }
                List<Priscription> usersinfo = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(conn))
                {
                    SqlCommand dscmd = new SqlCommand(sql4eqw, con);
                    dscmd.Parameters.AddWithValue("@goudno", uhdi);
                    dscmd.Parameters.AddWithValue("@phno", mobiledi);
                    dscmd.Parameters.AddWithValue("@date", strsavedate);
                    dscmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    con.Open();
                    SqlDataReader sdr = dscmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription info = new Priscription();
                        info.Uhidautoid = Convert.ToInt32((sdr["un"]));
                        info.ComUhidno = sdr["uh"].ToString();
                        int.TryParse(sdr["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        info.OPDOpdno = opdnoipdnovalue;
                        info.paymenttype = sdr["remark"].ToString();
                        info.ComPatientName = sdr["Patientname1"].ToString();
                        info.Comfathername = sdr["Fathername"].ToString();
                        info.ComAdharcardno = sdr["adharcard"].ToString();
                        info.ComPhoneno = sdr["phno"].ToString();
                        info.OPDDoctorName = sdr["dr"].ToString();
                        info.ComAddress = sdr["address"].ToString();
                        info.Comsex = sdr["Sex"].ToString();
                        info.Patietnautoid = Convert.ToInt32((sdr["PatientID"]));
                        info.currentdinfaldatenew = sdr["date"].ToString();
                        info.ABHANumber = sdr["abhanumber"].ToString();
                        info.PreferredAbhaAddress = sdr["abhaaddress"].ToString();
                        usersinfo.Add(info);
                    }
                    temp.usersinfo = usersinfo;
                }
            }
            catch
            { }

            return View(temp);
        }




        /// <summary>
        /// Report list: the same list of today's completed tests as MainindexUpdateIndex, without
        /// the remark column.
        /// </summary>
        public IActionResult MainindexReport()
        {
            HttpContext.Session.SetString("finalrecordvaluetakeintextbox", "");
            string conn = _configuration.GetConnectionString("DatabaseConnection");
            var temp = new Priscription();
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                { try { CookieOptions cookieOptions = new CookieOptions(); cookieOptions.Expires = DateTimeOffset.Now.AddDays(-1); Response.Cookies.Append("EventChannel", "", cookieOptions); Global.sessionstatusactiveandclose = "Ram"; HttpContext.Session.Clear(); return RedirectToAction("Login", "Home"); } catch (Exception de) { throw; } }
            }
            catch { }
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string sql4eqw = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id)  where t3.status='0' and t3.FinancialYear=@financialyear and t3.Date=@date  and t3.teststatus='4'  group by t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.currentdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";
                List<Priscription> usersinfo = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(conn))
                {
                    SqlCommand dscmd = new SqlCommand(sql4eqw, con);
                    dscmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    dscmd.Parameters.AddWithValue("@date", strsavedate);
                    con.Open();
                    SqlDataReader sdr = dscmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription info = new Priscription();
                        info.Uhidautoid = Convert.ToInt32((sdr["un"]));
                        info.ComUhidno = sdr["uh"].ToString();
                        int.TryParse(sdr["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        info.OPDOpdno = opdnoipdnovalue;
                        info.ComPatientName = sdr["Patientname1"].ToString();
                        info.Comfathername = sdr["Fathername"].ToString();
                        info.ComAdharcardno = sdr["adharcard"].ToString();
                        info.ComPhoneno = sdr["phno"].ToString();
                        info.OPDDoctorName = sdr["dr"].ToString();
                        info.ComAddress = sdr["address"].ToString();
                        info.Comsex = sdr["Sex"].ToString();
                        info.Patietnautoid = Convert.ToInt32((sdr["PatientID"]));
                        info.currentdinfaldatenew = sdr["date"].ToString();
                        info.ABHANumber = sdr["abhanumber"].ToString();
                        info.PreferredAbhaAddress = sdr["abhaaddress"].ToString();
                        usersinfo.Add(info);
                    }
                    temp.usersinfo = usersinfo;
                }
            }
            catch
            { }
            return View(temp);
        }
        /// <summary>
        /// Report search. The phone and default searches stay on today's date.
        /// </summary>
        [HttpPost]
        public ActionResult MainindexReport(Priscription model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                { try { CookieOptions cookieOptions = new CookieOptions(); cookieOptions.Expires = DateTimeOffset.Now.AddDays(-1); Response.Cookies.Append("EventChannel", "", cookieOptions); Global.sessionstatusactiveandclose = "Ram"; HttpContext.Session.Clear(); return RedirectToAction("Login", "Home"); } catch (Exception de) { throw; } }
            }
            catch { }
            string uhdi = "";
            try
            {
                if (model.ComUhidno.ToString() == "0") { uhdi = ""; } else { uhdi = model.ComUhidno.ToString(); }
            }
            catch { }
            string mobiledi = "";
            try
            {
                if (model.PhoneNumber == null) { mobiledi = ""; } else { mobiledi = model.PhoneNumber.ToString(); }
            }
            catch { }
            var conn = _configuration.GetConnectionString("DatabaseConnection");
            var temp = new Priscription();
            String strsavedate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(System.DateTime.Now.ToShortDateString())).ToString();
            String strr = String.Format("{0:hh:mm tt}", DateTime.Parse(System.DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string sql4eqw = "";
                string nameq = "N";
                if (uhdi != "")
                {
                    // This UHID branch has no top 1. It returns every completed record for that
                    // UHID across dates and shows t1.goudno as the UHID, where the other branches
                    // show tblreception.[20newrecord5].
                    sql4eqw = "select t1.goudno as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id)  where t1.goudno=@goudno and t3.status='0' and t3.FinancialYear=@financialyear   and t3.teststatus='4'  group by t1.goudno,t1.rep_detailid,t1.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.currentdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";
                    nameq = "R";

                }
                else if (mobiledi != "")
                {
                    sql4eqw = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id)  where t.phno=@phno and t3.status='0' and t3.FinancialYear=@financialyear and t3.Date=@date  and t3.teststatus='4'  group by t1.goudno,t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.currentdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";
                    nameq = "R";
                }
                else
                {
                    sql4eqw = "select t.[20newrecord5] as 'uh',t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',Max(t1.rep_detailid) as 'PatientID',FORMAT(t1.currentdate,'dd-MM-yyyy') as 'date',t1.abhanumber,t1.abhaaddress from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tbldr_profile t5 on (t1.totalamount=t5.Dr_id)  where t3.status='0' and t3.FinancialYear=@financialyear and t3.Date=@date  and t3.teststatus='4'  group by t1.goudno,t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark,t1.currentdate,t1.abhanumber,t1.abhaaddress order by t1.opdnoipdno desc";

                }
                List<Priscription> usersinfo = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(conn))
                {
                    SqlCommand dscmd = new SqlCommand(sql4eqw, con);
                    dscmd.Parameters.AddWithValue("@goudno", uhdi);
                    dscmd.Parameters.AddWithValue("@phno", mobiledi);
                    dscmd.Parameters.AddWithValue("@date", strsavedate);
                    dscmd.Parameters.AddWithValue("@financialyear", "" + Global.Activesession);
                    con.Open();
                    SqlDataReader sdr = dscmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription info = new Priscription();
                        info.Uhidautoid = Convert.ToInt32((sdr["un"]));
                        info.ComUhidno = sdr["uh"].ToString();
                        int.TryParse(sdr["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        info.OPDOpdno = opdnoipdnovalue;
                        info.ComPatientName = sdr["Patientname1"].ToString();
                        info.Comfathername = sdr["Fathername"].ToString();
                        info.ComAdharcardno = sdr["adharcard"].ToString();
                        info.ComPhoneno = sdr["phno"].ToString();
                        info.OPDDoctorName = sdr["dr"].ToString();
                        info.ComAddress = sdr["address"].ToString();
                        info.Comsex = sdr["Sex"].ToString();
                        info.Patietnautoid = Convert.ToInt32((sdr["PatientID"]));
                        info.currentdinfaldatenew = sdr["date"].ToString();
                        info.ABHANumber = sdr["abhanumber"].ToString();
                        info.PreferredAbhaAddress = sdr["abhaaddress"].ToString();
                        usersinfo.Add(info);
                    }
                    temp.usersinfo = usersinfo;
                }
            }
            catch
            { }

            return View(temp);
        }
    }
}
