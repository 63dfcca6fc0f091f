/*
 * Serves date-range account reports for inpatient and outpatient billing. Each report has a GET
 * action that only renders its view, and a POST action that does the work. The POST action turns
 * two submitted dates into a yyyy-MM-dd range, runs one parameterized SQL Server query over it,
 * and maps each row into a list on a fresh model for the view. Every action first runs the same
 * guard on Global.sessionstatusactiveandclose, which can expire a cookie, clear the session and
 * redirect to Home/Login instead. Date-parsing failures fall back to today, and query or
 * conversion failures are swallowed so the view still renders.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace WebApplication1.Controllers
{
    [Models.SessionCheck]

    public class AccountReportController : Controller
    {
        /// <summary>
        /// Supplies the "DatabaseConnection" connection string that every POST report reads when it
        /// opens its own connection.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly IWebHostEnvironment _webHostEnvironment;
        public AccountReportController(IWebHostEnvironment webHostEnvironment, IConfiguration configuration)
        {

            _webHostEnvironment = webHostEnvironment;
            _configuration = configuration;
        }
        /// <summary>
        /// Renders the admission report form with no model; the POST overload below builds the
        /// report. The guard runs first, so a request whose session status is empty or already
        /// closed is sent to the login page instead of the form.
        /// </summary>
        public IActionResult IPDAdmissionTypeIndex()
        {
            try
            {
                // Redirects when the status held on Global is an empty string or equals the marker
                // written below. A null status matches neither and passes through. The check reads
                // Global, not HttpContext.Session, so its outcome depends on whatever value was
                // last stored there.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        // An expiry date one day in the past makes the browser drop the
                        // EventChannel cookie; the empty value only fills the required argument.
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        // Storing the marker makes each later guard in this controller redirect as
                        // well, until other code changes the value; nothing in this controller
                        // resets it.
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        // The rethrow lands in the empty outer catch, so a failure while expiring
                        // the cookie or clearing the session skips the redirect and the action
                        // goes on to render the view.
                        throw;
                    }
                }
            }
            catch
            {
            }
            return View();
        }
        /// <summary>
        /// Builds the inpatient admission list for the submitted range in a fixed order: guard,
        /// start date, end date, query, then the view with the filled model.
        /// </summary>
        [HttpPost]
        public IActionResult IPDAdmissionTypeIndex(Models.AccountReportdetails model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }

            // Holds the range start as yyyy-MM-dd text; the text is parsed back into a DateTime
            // when it is bound to the SQL parameter.
            string dateonly = "";

            try
            {


                // Three cases all fall back to today's date: a missing start date, a start value
                // DateTime.Parse rejects, or a null model, since the member access throws inside
                // this try.
                if (model.FirstCurrentdate == null)
                {
                    // ToShortDateString followed by Parse strips the time of day, so today is sent
                    // as midnight; both steps use the current culture, so the round trip stays
                    // consistent.
                    dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    // The submitted value is turned to text and reparsed with the current culture.
                    // Its ToString output must be in a form that culture accepts, otherwise the
                    // catch substitutes today.
                    string datefirstr = model.FirstCurrentdate.ToString();
                    dateonly = $"{DateTime.Parse(datefirstr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }


            // The range end follows the same rules as the start. The two are never compared or
            // swapped, so an end before the start yields an empty report rather than an error.
            string datesecond = "";

            try
            {


                if (model.secondCurrentdate == null)
                {
                    datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datesecondr = model.secondCurrentdate.ToString();
                    datesecond = $"{DateTime.Parse(datesecondr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }

            // Fresh model handed to the view. If the query block fails, its list property keeps
            // whatever default the model type gives it.
            Models.AccountReportdetails cr = new Models.AccountReportdetails();

            try
            {


                string connectionString = _configuration.GetConnectionString("DatabaseConnection");

                // The inner join keeps only reception rows that have a detail row. remark='IPD'
                // limits the report to inpatient entries, and both ends of the range are
                // inclusive. The date is shown as dd-MM-yyyy followed by a space and the time
                // column, and rows sort by payment type, then by opdnoipdno.
                string querySql = " SELECT t1.Patientname, t1.address, t.remark, CONCAT(Format(t.Currentdate,'dd-MM-yyyy'),' ',t.time) as 'dated', t1.phno, t1.patinetage, t1.sex, t1.[20newrecord5] AS 'goudno', t.opdnoipdno, t.Time, t.paymenttype FROM   tblreception_detail t INNER JOIN tblreception t1 ON t.repid=t1.repid WHERE  t.remark='IPD' AND (t.Currentdate>=@dateonly AND t.Currentdate<=@datesecond) ORDER BY t.paymenttype, t.opdnoipdno";
                List<Models.AccountReportdetails> recordsQ = new List<Models.AccountReportdetails>();
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    SqlCommand command = new SqlCommand(querySql, sqlConnection);
                    // SqlDbType.Date sends only the calendar date, so the midnight time carried by
                    // the reparsed yyyy-MM-dd text plays no part in the comparison.
                    command.Parameters.Add("@dateonly", SqlDbType.Date).Value = DateTime.Parse(dateonly);
                    command.Parameters.Add("@datesecond", SqlDbType.Date).Value = DateTime.Parse(datesecond);
                    sqlConnection.Open();
                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        Models.AccountReportdetails obb = new Models.AccountReportdetails();

                        // Each column is read by name and turned to text. A database NULL becomes
                        // an empty string here, so none of these assignments can end the loop.
                        obb.ipdno = reader["opdnoipdno"].ToString();
                        obb.uhidno = reader["goudno"].ToString();
                        obb.PatientName = reader["Patientname"].ToString();
                        obb.admdateandtime = reader["dated"].ToString();
                        obb.PatientaddressName = reader["address"].ToString();
                        obb.PatientContactno = reader["phno"].ToString();
                        obb.Patientage = reader["patinetage"].ToString();
                        obb.PatientGender = reader["sex"].ToString();
                        obb.PatientType = reader["paymenttype"].ToString();

                        recordsQ.Add(obb);
                    }
                    // The list is attached only after the loop completes. A failure partway
                    // through therefore discards the rows already read, and the view gets none
                    // from this run.
                    cr.Fillrecordipdrecordpatientdetailsd = recordsQ;
                }


            }
            catch
            {
            }

            // Reached both on success and after a swallowed failure, so the view receives the same
            // kind of model whether the range was empty or the query failed.
            return View(cr);

        }

        /// <summary>
        /// Renders the inpatient pathology form without data, behind the same session guard as the
        /// other GET actions.
        /// </summary>
        public IActionResult IPDPathologyIndex()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }
            return View();
        }
        /// <summary>
        /// Lists inpatient pathology transactions in the submitted range. The guard and date
        /// handling match IPDAdmissionTypeIndex; the query and the amount mapping differ.
        /// </summary>
        [HttpPost]
        public IActionResult IPDPathologyIndex(Models.AccountReportdetails model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }

            // Start of range, defaulting to today when unset, unparsable or unreachable through a
            // null model.
            string dateonly = "";

            try
            {


                if (model.FirstCurrentdate == null)
                {
                    dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datefirstr = model.FirstCurrentdate.ToString();
                    dateonly = $"{DateTime.Parse(datefirstr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }


            // End of range, with the same today fallback; an end earlier than the start is passed
            // through unchanged.
            string datesecond = "";

            try
            {


                if (model.secondCurrentdate == null)
                {
                    datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datesecondr = model.secondCurrentdate.ToString();
                    datesecond = $"{DateTime.Parse(datesecondr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }

            Models.AccountReportdetails cr = new Models.AccountReportdetails();

            try
            {


                string connectionString = _configuration.GetConnectionString("DatabaseConnection");

                // DISTINCT collapses identical rows produced by the joins. Transactions must match
                // the detail row on both rep_detailid/Patient_id and FinancialYear. The range
                // applies to the transaction date t2.Date, detail rows need Status up to 6, and
                // only department code 'P' is kept. Rows sort by transactioid, then by
                // [20newrecord5].
                string querySql = "SELECT distinct t2.ReturnAMount,t.Patientname, t1.remark, t2.Amount,t1.opdnoipdno, t.[20newrecord5] as 'goudno',FORMAT(t2.Date,'dd-MM-yyyy') as 'currentdiscar' , t2.receiptmainid as 'dischargeid', FORMAT(t1.Currentdate,'dd-MM-yyyy') as 'Currentdate', t2.transactioid as 'id', t1.Status, t1.paymenttype, t2.Status3, t2.balanceamount, '' as 'Name', t2.typeofdepartment FROM   (tblreception t INNER JOIN tblreception_detail t1 ON t.repid=t1.repid) INNER JOIN tblpatienttransaction t2 ON (t1.rep_detailid=t2.Patient_id) AND (t1.FinancialYear=t2.FinancialYear)  WHERE  t1.remark='IPD' AND (t2.Date>=@dateonly AND t2.Date<=@datesecond) AND t1.Status<=6 AND t2.typeofdepartment='P' ORDER BY t2.transactioid, t.[20newrecord5]";
                List<Models.AccountReportdetails> recordsQ = new List<Models.AccountReportdetails>();
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    SqlCommand command = new SqlCommand(querySql, sqlConnection);
                    // Both bounds are typed as Date, so the database compares calendar days only
                    // and both ends are included.
                    command.Parameters.Add("@dateonly", SqlDbType.Date).Value = DateTime.Parse(dateonly);
                    command.Parameters.Add("@datesecond", SqlDbType.Date).Value = DateTime.Parse(datesecond);
                    sqlConnection.Open();
                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        Models.AccountReportdetails obb = new Models.AccountReportdetails();


                        obb.ipdno = reader["opdnoipdno"].ToString();
                        obb.uhidno = reader["goudno"].ToString();
                        // The receiptmainid value, aliased dischargeid in the query, is stored in
                        // the Doctorname field of each row.
                        obb.Doctorname = reader["dischargeid"].ToString();
                        obb.admdate = reader["Currentdate"].ToString();
                        obb.PatientName = reader["Patientname"].ToString();

                        obb.ReturnAmount = Convert.ToDouble(reader["ReturnAMount"].ToString());
                        obb.PatientType = reader["paymenttype"].ToString();
                        // The total is Status3 plus Amount plus balanceamount. For example,
                        // Status3 50, Amount 400 and balanceamount 150 give a TotalAmount of 600,
                        // with DisAmount 50, RecAmount 400 and BalanceAmount 150.
                        obb.TotalAmount = Convert.ToDouble(reader["Status3"].ToString()) + Convert.ToDouble(reader["Amount"].ToString()) + Convert.ToDouble(reader["balanceamount"].ToString());
                        obb.DisAmount = Convert.ToDouble(reader["Status3"].ToString());
                        obb.RecAmount = Convert.ToDouble(reader["Amount"].ToString());
                        obb.BalanceAmount = Convert.ToDouble(reader["balanceamount"].ToString());
                        recordsQ.Add(obb);
                    }
                    // Assigned only once every row has converted without error.
                    cr.Fillrecordipdrecordpatientdetailsd = recordsQ;
                }


            }
            catch
            {
            }

            return View(cr);

        }

        /// <summary>
        /// Shows the running inpatient report form; no query runs until the form is posted.
        /// </summary>
        public IActionResult IPDRunningIndex()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }
            return View();
        }
        /// <summary>
        /// Runs the same transaction query as IPDPathologyIndex. The difference is the department:
        /// it comes from Global.userdepartmentassigne instead of the fixed 'P'.
        /// </summary>
        [HttpPost]
        public IActionResult IPDRunningIndex(Models.AccountReportdetails model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }

            // Start date text, built exactly as in the other POST reports, with today as the
            // fallback.
            string dateonly = "";

            try
            {


                if (model.FirstCurrentdate == null)
                {
                    dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datefirstr = model.FirstCurrentdate.ToString();
                    dateonly = $"{DateTime.Parse(datefirstr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }


            // End date text; like the start, it falls back to today on any failure in this block.
            string datesecond = "";

            try
            {


                if (model.secondCurrentdate == null)
                {
                    datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datesecondr = model.secondCurrentdate.ToString();
                    datesecond = $"{DateTime.Parse(datesecondr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }

            Models.AccountReportdetails cr = new Models.AccountReportdetails();

            try
            {


                string connectionString = _configuration.GetConnectionString("DatabaseConnection");

                // Identical to the pathology query except that typeofdepartment is bound to
                // @department.
                string querySql = "SELECT distinct t2.ReturnAMount,t.Patientname, t1.remark, t2.Amount,t1.opdnoipdno, t.[20newrecord5] as 'goudno',FORMAT(t2.Date,'dd-MM-yyyy') as 'currentdiscar' , t2.receiptmainid as 'dischargeid', FORMAT(t1.Currentdate,'dd-MM-yyyy') as 'Currentdate', t2.transactioid as 'id', t1.Status, t1.paymenttype, t2.Status3, t2.balanceamount, '' as 'Name', t2.typeofdepartment FROM   (tblreception t INNER JOIN tblreception_detail t1 ON t.repid=t1.repid) INNER JOIN tblpatienttransaction t2 ON (t1.rep_detailid=t2.Patient_id) AND (t1.FinancialYear=t2.FinancialYear)  WHERE  t1.remark='IPD' AND (t2.Date>=@dateonly AND t2.Date<=@datesecond) AND t1.Status<=6 AND t2.typeofdepartment=@department ORDER BY t2.transactioid, t.[20newrecord5]";
                List<Models.AccountReportdetails> recordsQ = new List<Models.AccountReportdetails>();
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    SqlCommand command = new SqlCommand(querySql, sqlConnection);
                    command.Parameters.Add("@dateonly", SqlDbType.Date).Value = DateTime.Parse(dateonly);
                    command.Parameters.Add("@datesecond", SqlDbType.Date).Value = DateTime.Parse(datesecond);
                    // AddWithValue infers the parameter type from the string. Interpolation turns
                    // a null Global.userdepartmentassigne into an empty string, so then only rows
                    // whose typeofdepartment is empty would match, and no error is raised.
                    command.Parameters.AddWithValue("@department", $"{Global.userdepartmentassigne}");
                    sqlConnection.Open();
                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        Models.AccountReportdetails obb = new Models.AccountReportdetails();


                        obb.ipdno = reader["opdnoipdno"].ToString();
                        obb.uhidno = reader["goudno"].ToString();
                        obb.Doctorname = reader["dischargeid"].ToString();
                        obb.admdate = reader["Currentdate"].ToString();
                        obb.PatientName = reader["Patientname"].ToString();

                        // ReturnAmount is converted and stored on its own; it is not part of the
                        // total computed two lines below.
                        obb.ReturnAmount = Convert.ToDouble(reader["ReturnAMount"].ToString());
                        obb.PatientType = reader["paymenttype"].ToString();
                        // The total uses the same three-part sum as the pathology report: Status3
                        // 0, Amount 900 and balanceamount 100 give 1000.
                        obb.TotalAmount = Convert.ToDouble(reader["Status3"].ToString()) + Convert.ToDouble(reader["Amount"].ToString()) + Convert.ToDouble(reader["balanceamount"].ToString());
                        obb.DisAmount = Convert.ToDouble(reader["Status3"].ToString());
                        obb.RecAmount = Convert.ToDouble(reader["Amount"].ToString());
                        obb.BalanceAmount = Convert.ToDouble(reader["balanceamount"].ToString());
                        recordsQ.Add(obb);
                    }
                    // Skipped if any row fails conversion, leaving the model's default list.
                    cr.Fillrecordipdrecordpatientdetailsd = recordsQ;
                }


            }
            catch
            {
            }

            return View(cr);
        }

        /// <summary>
        /// Renders the discharge collection form; the POST overload supplies the data.
        /// </summary>
        public IActionResult IPDCollectionIndex()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }
            return View();
        }
        /// <summary>
        /// Lists inpatients discharged within the range for the current user's department, each
        /// with the doctor recorded for the discharge.
        /// </summary>
        [HttpPost]
        public IActionResult IPDCollectionIndex(Models.AccountReportdetails model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }

            // Range start; a missing or unreadable date means today.
            string dateonly = "";

            try
            {


                if (model.FirstCurrentdate == null)
                {
                    dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datefirstr = model.FirstCurrentdate.ToString();
                    dateonly = $"{DateTime.Parse(datefirstr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }


            // Range end; a missing or unreadable date means today.
            string datesecond = "";

            try
            {


                if (model.secondCurrentdate == null)
                {
                    datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datesecondr = model.secondCurrentdate.ToString();
                    datesecond = $"{DateTime.Parse(datesecondr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }

            Models.AccountReportdetails cr = new Models.AccountReportdetails();

            try
            {


                string connectionString = _configuration.GetConnectionString("DatabaseConnection");

                // Transactions link to discharges through Patient_id/patienthid, and doctors link
                // through dischargedoctorandtreatment.Recptid and tblteacherreg.RegNO. There is no
                // DISTINCT, so a discharge with two doctor rows appears twice. The range applies
                // to the discharge date currentdiscar, detail rows need Status exactly 6, and rows
                // sort by discharge id, then by t1.goudno.
                string querySql = "SELECT t.Patientname, t1.remark, t2.Amount, t.[20newrecord5] as 'goudno',FORMAT(t3.currentdiscar,'dd-MM-yyyy') as 'currentdiscar' , t3.dischargeid, FORMAT(t1.Currentdate,'dd-MM-yyyy') as 'Currentdate', t3.id, t1.Status, t1.paymenttype, t2.Status3, t2.balanceamount, t4.Name, t2.typeofdepartment FROM   (((tblreception t INNER JOIN tblreception_detail t1 ON t.repid=t1.repid) INNER JOIN tblpatienttransaction t2 ON (t1.rep_detailid=t2.Patient_id) AND (t1.FinancialYear=t2.FinancialYear)) INNER JOIN tblpatientdischarge t3 ON t2.Patient_id=t3.patienthid) INNER JOIN (tblteacherreg t4 INNER JOIN dischargedoctorandtreatment t5 ON t4.RegNO=t5.doctorid) ON t3.patienthid=t5.Recptid WHERE  t1.remark='IPD' AND (t3.currentdiscar>=@dateonly AND t3.currentdiscar<=@datesecond) AND t1.Status=6 AND t2.typeofdepartment=@department ORDER BY t3.id, t1.goudno";
                List<Models.AccountReportdetails> recordsQ = new List<Models.AccountReportdetails>();
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    SqlCommand command = new SqlCommand(querySql, sqlConnection);
                    command.Parameters.Add("@dateonly", SqlDbType.Date).Value = DateTime.Parse(dateonly);
                    command.Parameters.Add("@datesecond", SqlDbType.Date).Value = DateTime.Parse(datesecond);
                    // Same department binding as IPDRunningIndex, so a null department matches
                    // only rows with an empty code.
                    command.Parameters.AddWithValue("@department", $"{Global.userdepartmentassigne}");
                    sqlConnection.Open();
                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        Models.AccountReportdetails obb = new Models.AccountReportdetails();


                        // Here dischargeid becomes the bill number, whereas the running and
                        // pathology reports put their dischargeid alias into Doctorname.
                        obb.Billno = reader["dischargeid"].ToString();
                        obb.uhidno = reader["goudno"].ToString();
                        // The column is aliased Name. The reader's lookup by name falls back to a
                        // case-insensitive match, so "name" still finds it.
                        obb.Doctorname = reader["name"].ToString();
                        obb.admdate = reader["Currentdate"].ToString();
                        obb.PatientName = reader["Patientname"].ToString();
                        // The discharge date arrives already formatted as dd-MM-yyyy by the query.
                        obb.Disdate = reader["currentdiscar"].ToString();
                        obb.PatientType = reader["paymenttype"].ToString();
                        // A zero Status3, Amount 1200 and balanceamount 300 give a TotalAmount of
                        // 1500. A NULL in any of the three throws and ends the report.
                        obb.TotalAmount = Convert.ToDouble(reader["Status3"].ToString()) + Convert.ToDouble(reader["Amount"].ToString()) + Convert.ToDouble(reader["balanceamount"].ToString());
                        obb.DisAmount = Convert.ToDouble(reader["Status3"].ToString());
                        obb.RecAmount = Convert.ToDouble(reader["Amount"].ToString());
                        obb.BalanceAmount = Convert.ToDouble(reader["balanceamount"].ToString());
                        recordsQ.Add(obb);
                    }
                    cr.Fillrecordipdrecordpatientdetailsd = recordsQ;
                }


            }
            catch
            {
            }

            return View(cr);

        }

        /// <summary>
        /// Renders the Ayushman collection form without data.
        /// </summary>
        public IActionResult AyushmanCollectionIndex()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }
            return View();
        }
        /// <summary>
        /// Outpatient billing from tblopdbillingAyushman for the user's department. This report
        /// takes and returns Models.Priscription rather than AccountReportdetails, and fills
        /// Fillrecordopdcollectionreport.
        /// </summary>
        [HttpPost]
        public IActionResult AyushmanCollectionIndex(Models.Priscription model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }

            // Range start; an unset or unparsable date becomes today.
            string dateonly = "";

            try
            {


                if (model.FirstCurrentdate == null)
                {
                    dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datefirstr = model.FirstCurrentdate.ToString();
                    dateonly = $"{DateTime.Parse(datefirstr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }


            // Range end; an unset or unparsable date becomes today.
            string datesecond = "";

            try
            {


                if (model.secondCurrentdate == null)
                {
                    datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datesecondr = model.secondCurrentdate.ToString();
                    datesecond = $"{DateTime.Parse(datesecondr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }



            // Only Fillrecordopdcollectionreport is set on this model below.
            Models.Priscription cr = new Models.Priscription();

            try
            {


                string connectionString = _configuration.GetConnectionString("DatabaseConnection");

                // BETWEEN includes both ends. A billing row must match a detail row through
                // patienthid and a tbllab row through userid, so bills missing either link are
                // left out. Age and sex are joined as age/sex in one column. Rows sort by billing
                // date only, so bills from one day have no set order among themselves.
                string querySql = "select t1.rep_detailid,t2.Departmentbillno,t2.status113, t.[20newrecord5] as 'goudno',t1.opdnoipdno,t.Patientname,t.remark,t.address,t.phno,CONCAT(t.patinetage,'/',t.sex) as 'patinetage',t2.androidstatus4,t2.toalreceive,t2.Discount,t2.totalbalance,t2.Paymod,t1.paymenttype,t1.Status2,t1.[20newrecord],t1.[20newrecord1],FORMAT(t2.currentdate,'dd-MM-yyyy') as 'Currentdate',t3.UID,t.adharcard,t2.ReturnAmount from tblreception t inner join tblreception_detail t1 on (t.repid=t1.repid) inner join tblopdbillingAyushman t2 on (t1.rep_detailid=t2.patienthid) inner join tbllab t3 on (t2.userid=t3.id) where t2.currentdate between @dateonly and @datesecond  and t2.Statusdepartment=@department order by t2.currentdate asc";

                List<Models.Priscription> recordsQ = new List<Models.Priscription>();
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    SqlCommand command = new SqlCommand(querySql, sqlConnection);
                    command.Parameters.Add("@dateonly", SqlDbType.Date).Value = DateTime.Parse(dateonly);
                    command.Parameters.Add("@datesecond", SqlDbType.Date).Value = DateTime.Parse(datesecond);
                    command.Parameters.AddWithValue("@department", $"{Global.userdepartmentassigne}");
                    sqlConnection.Open();
                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        Models.Priscription obb = new Models.Priscription();
                        // Convert.ToInt32 on the raw value throws on NULL, while the next line
                        // converts text and throws on an empty string; either failure ends the
                        // report.
                        obb.Uhidautoid = Convert.ToInt32(reader["rep_detailid"]);
                        obb.OPDBillno = Convert.ToInt32(reader["Departmentbillno"].ToString());
                        obb.ComUhidno = reader["goudno"].ToString();
                        // TryParse leaves 0 when opdnoipdno is empty or not a whole number, so
                        // such bills show an opd number of 0 instead of stopping the report.
                        int.TryParse(reader["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        obb.OPDOpdno = opdnoipdnovalue;
                        obb.Curentdateforreportbilling = reader["Currentdate"].ToString();
                        obb.ComPatientName = reader["Patientname"].ToString();
                        obb.ComAddress = reader["address"].ToString();
                        obb.ComPhoneno = reader["phno"].ToString();
                        obb.PatientAge = reader["patinetage"].ToString();
                        // The total is amount received plus balance; the discount is kept
                        // separately and not added. For example, received 800, balance 200 and
                        // discount 100 give a Totalamount of 1000.
                        obb.Totalamount = Convert.ToDouble(reader["toalreceive"].ToString()) + Convert.ToDouble(reader["totalbalance"].ToString());
                        obb.status113 = Convert.ToInt32(reader["status113"].ToString());
                        obb.Totalreceiveamount = Convert.ToDouble(reader["toalreceive"].ToString());
                        obb.Totaldiscountamount = Convert.ToDouble(reader["Discount"].ToString());
                        obb.Totalbalanceamount = Convert.ToDouble(reader["totalbalance"].ToString());
                        obb.Totalreturnamount = Convert.ToDouble(reader["ReturnAmount"].ToString());
                        obb.paymodename = reader["Paymod"].ToString();
                        recordsQ.Add(obb);
                    }
                    // Set only when every bill in the range has converted without error.
                    cr.Fillrecordopdcollectionreport = recordsQ;
                }


            }
            catch
            {
            }

           return View(cr);
           
        }

        /// <summary>
        /// Renders the outpatient pathology collection form without data.
        /// </summary>
        public IActionResult OPDPathologyCollectionIndex()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }
            return View();
        }
        /// <summary>
        /// Uses the same mapping as AyushmanCollectionIndex, but reads tblopdbilling and fixes the
        /// department to 'P' instead of using the user's department.
        /// </summary>
        [HttpPost]
        public IActionResult OPDPathologyCollectionIndex(Models.Priscription model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }

            // Start date with the usual today fallback.
            string dateonly = "";

            try
            {


                if (model.FirstCurrentdate == null)
                {
                    dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datefirstr = model.FirstCurrentdate.ToString();
                    dateonly = $"{DateTime.Parse(datefirstr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }


            // End date with the usual today fallback.
            string datesecond = "";

            try
            {


                if (model.secondCurrentdate == null)
                {
                    datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datesecondr = model.secondCurrentdate.ToString();
                    datesecond = $"{DateTime.Parse(datesecondr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }



            Models.Priscription cr = new Models.Priscription();

            try
            {


                string connectionString = _configuration.GetConnectionString("DatabaseConnection");

                // Statusdepartment is the literal 'P', so this query has no @department parameter
                // to bind.
                string querySql = "select t1.rep_detailid,t2.Departmentbillno,t2.status113, t.[20newrecord5] as 'goudno',t1.opdnoipdno,t.Patientname,t.remark,t.address,t.phno,CONCAT(t.patinetage,'/',t.sex) as 'patinetage',t2.androidstatus4,t2.toalreceive,t2.Discount,t2.totalbalance,t2.Paymod,t1.paymenttype,t1.Status2,t1.[20newrecord],t1.[20newrecord1],FORMAT(t2.currentdate,'dd-MM-yyyy') as 'Currentdate',t3.UID,t.adharcard,t2.ReturnAmount from tblreception t inner join tblreception_detail t1 on (t.repid=t1.repid) inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) inner join tbllab t3 on (t2.userid=t3.id) where t2.currentdate between @dateonly and @datesecond  and t2.Statusdepartment='P' order by t2.currentdate asc";

                List<Models.Priscription> recordsQ = new List<Models.Priscription>();
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    SqlCommand command = new SqlCommand(querySql, sqlConnection);
                    command.Parameters.Add("@dateonly", SqlDbType.Date).Value = DateTime.Parse(dateonly);
                    command.Parameters.Add("@datesecond", SqlDbType.Date).Value = DateTime.Parse(datesecond);
                    sqlConnection.Open();
                    // Only the two date parameters are bound before the query executes.
                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        Models.Priscription obb = new Models.Priscription();
                        obb.Uhidautoid = Convert.ToInt32(reader["rep_detailid"]);
                        obb.OPDBillno = Convert.ToInt32(reader["Departmentbillno"].ToString());
                        obb.ComUhidno = reader["goudno"].ToString();
                        // A non-numeric or empty opdnoipdno becomes 0 here rather than aborting
                        // the list.
                        int.TryParse(reader["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        obb.OPDOpdno = opdnoipdnovalue;
                        obb.Curentdateforreportbilling = reader["Currentdate"].ToString();
                        obb.ComPatientName = reader["Patientname"].ToString();
                        obb.ComAddress = reader["address"].ToString();
                        obb.ComPhoneno = reader["phno"].ToString();
                        obb.PatientAge = reader["patinetage"].ToString();
                        // Received 300 with a balance of 0 gives a Totalamount of 300, whatever
                        // the discount.
                        obb.Totalamount = Convert.ToDouble(reader["toalreceive"].ToString()) + Convert.ToDouble(reader["totalbalance"].ToString());
                        obb.status113 = Convert.ToInt32(reader["status113"].ToString());
                        obb.Totalreceiveamount = Convert.ToDouble(reader["toalreceive"].ToString());
                        obb.Totaldiscountamount = Convert.ToDouble(reader["Discount"].ToString());
                        obb.Totalbalanceamount = Convert.ToDouble(reader["totalbalance"].ToString());
                        obb.Totalreturnamount = Convert.ToDouble(reader["ReturnAmount"].ToString());
                        obb.paymodename = reader["Paymod"].ToString();
                        recordsQ.Add(obb);
                    }
                    // Filled after the whole loop, so rows are all-or-nothing for this request.
                    cr.Fillrecordopdcollectionreport = recordsQ;
                }


            }
            catch
            {
            }

           return View(cr);
           
        }

        /// <summary>
        /// Renders the general outpatient collection form without data.
        /// </summary>
        public IActionResult OPDcollectionIndex()
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }
            return View();
        }
        /// <summary>
        /// General outpatient collection from tblopdbilling, filtered by
        /// Global.userdepartmentassigne. A user whose department is 'P' therefore sees the same
        /// rows as OPDPathologyCollectionIndex.
        /// </summary>
        [HttpPost]
        public IActionResult OPDcollectionIndex(Models.Priscription model)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions cookieOptions = new CookieOptions();
                        cookieOptions.Expires = DateTime.Now.AddDays(-1);
                        Response.Cookies.Append("EventChannel", "", cookieOptions);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();

                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {

                        throw;
                    }
                }
            }
            catch
            {
            }

            // Start date text; failures fall back to today.
            string dateonly = "";

            try
            {


                if (model.FirstCurrentdate == null)
                {
                    dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datefirstr = model.FirstCurrentdate.ToString();
                    dateonly = $"{DateTime.Parse(datefirstr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                dateonly = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }


            // End date text; failures fall back to today.
            string datesecond = "";

            try
            {


                if (model.secondCurrentdate == null)
                {
                    datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();
                }
                else
                {
                    string datesecondr = model.secondCurrentdate.ToString();
                    datesecond = $"{DateTime.Parse(datesecondr):yyyy-MM-dd}".ToString();

                }
            }
            catch
            {
                datesecond = $"{DateTime.Parse(DateTime.Now.ToShortDateString()):yyyy-MM-dd}".ToString();


            }



            Models.Priscription cr = new Models.Priscription();

            try
            {


                string connectionString = _configuration.GetConnectionString("DatabaseConnection");

                // Same query as the pathology collection, with the department bound to @department
                // instead of a literal.
                string querySql = "select t1.rep_detailid,t2.Departmentbillno,t2.status113, t.[20newrecord5] as 'goudno',t1.opdnoipdno,t.Patientname,t.remark,t.address,t.phno,CONCAT(t.patinetage,'/',t.sex) as 'patinetage',t2.androidstatus4,t2.toalreceive,t2.Discount,t2.totalbalance,t2.Paymod,t1.paymenttype,t1.Status2,t1.[20newrecord],t1.[20newrecord1],FORMAT(t2.currentdate,'dd-MM-yyyy') as 'Currentdate',t3.UID,t.adharcard,t2.ReturnAmount from tblreception t inner join tblreception_detail t1 on (t.repid=t1.repid) inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) inner join tbllab t3 on (t2.userid=t3.id) where t2.currentdate between @dateonly and @datesecond  and t2.Statusdepartment=@department order by t2.currentdate asc";
                List<Models.Priscription> recordsQ = new List<Models.Priscription>();
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    SqlCommand command = new SqlCommand(querySql, sqlConnection);
                    command.Parameters.Add("@dateonly", SqlDbType.Date).Value = DateTime.Parse(dateonly);
                    command.Parameters.Add("@datesecond", SqlDbType.Date).Value = DateTime.Parse(datesecond);
                    // An unset department interpolates to an empty string, which is sent as the
                    // filter value.
                    command.Parameters.AddWithValue("@department", $"{Global.userdepartmentassigne}");
                    sqlConnection.Open();
                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        Models.Priscription obb = new Models.Priscription();
                        obb.Uhidautoid = Convert.ToInt32(reader["rep_detailid"]);
                        // Departmentbillno is converted through its text form, so a NULL bill
                        // number throws and ends the report.
                        obb.OPDBillno = Convert.ToInt32(reader["Departmentbillno"].ToString());
                        obb.ComUhidno = reader["goudno"].ToString();
                        int.TryParse(reader["opdnoipdno"].ToString(), out int opdnoipdnovalue);
                        obb.OPDOpdno = opdnoipdnovalue;
                        obb.Curentdateforreportbilling = reader["Currentdate"].ToString();
                        obb.ComPatientName = reader["Patientname"].ToString();
                        obb.ComAddress = reader["address"].ToString();
                        obb.ComPhoneno = reader["phno"].ToString();
                        obb.PatientAge = reader["patinetage"].ToString();
                        // The total is amount received plus balance, as in the other outpatient
                        // reports; the return amount is stored separately below.
                        obb.Totalamount = Convert.ToDouble(reader["toalreceive"].ToString()) + Convert.ToDouble(reader["totalbalance"].ToString());
                        obb.status113 = Convert.ToInt32(reader["status113"].ToString());
                        obb.Totalreceiveamount = Convert.ToDouble(reader["toalreceive"].ToString());
                        obb.Totaldiscountamount = Convert.ToDouble(reader["Discount"].ToString());
                        obb.Totalbalanceamount = Convert.ToDouble(reader["totalbalance"].ToString());
                        obb.Totalreturnamount = Convert.ToDouble(reader["ReturnAmount"].ToString());
                        obb.paymodename = reader["Paymod"].ToString();
                        recordsQ.Add(obb);
                    }
                    // Attached only if every row converts, matching the other reports.
                    cr.Fillrecordopdcollectionreport = recordsQ;
                }


            }
            catch
            {
            }

           // Returns the model whether or not the query succeeded, so a failure shows as an empty
           // or default list.
           return View(cr);
           
        }
    }
}
