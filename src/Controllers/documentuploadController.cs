/*
 * Manages document uploads for outpatient visits. The two Index actions list today's non-IPD
 * reception entries, or find a single visit by UHID or phone number. RegularProcess stores the
 * chosen visit's two identifiers in the session. GetFiles and Upload read those session keys, so
 * RegularProcess must run first for a patient's files to be listed and tagged correctly;
 * DownloadFile and DeleteFile act on a file Id alone. Upload also adds one 'HealthDocumentRecord'
 * row to [19abdmpriscriptiondetailsdfi] the first time it finds the visit in the active financial
 * year. Every database action opens its own SqlConnection from the DatabaseConnection connection
 * string.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using WebApplication1.Models;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Data.Common;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
namespace WebApplication1.Controllers
{
    /// <summary>
    /// Only the two Index actions test Global.sessionstatusactiveandclose themselves. The document
    /// actions depend on the session keys written by RegularProcess.
    /// </summary>
    [SessionCheck]
    public class documentuploadController : Controller
    {
        /// <summary>
        /// Used by each action that touches the database, solely to read the DatabaseConnection
        /// connection string.
        /// </summary>
        private readonly IConfiguration _configuration;
        public documentuploadController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Shows today's outpatient visits, after the same session test that the POST Index uses.
        /// </summary>
        public IActionResult Index()
        {

            // The inner catch rethrows, but the outer empty catch swallows it. Any failure in the
            // session test therefore falls through and loads the list as if the session were open.
            try
            {
                // An empty or "Ram" value in the static Global flag counts as a closed session.
                // The EventChannel cookie is expired by re-sending it with yesterday's expiry. The
                // flag is set to "Ram" so later requests also redirect, and the session is cleared
                // before going to Home/Login.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions options = new CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1);
                        this.Response.Cookies.Append("EventChannel", "", options);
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
            catch { }


            string constr;
            constr = this._configuration.GetConnectionString("DatabaseConnection");
            Priscription defaultdata = new Priscription();
            // The current date is parsed back from its short date string so only the day part is
            // kept. It is then written as year-month-day text to compare with t1.Currentdate.
            string currentdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string TImessgae = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                // Picks today's visits that are not IPD and have at least one OPD billing row. The
                // join to tblopdbilling can repeat a visit once per bill; grouping on every
                // selected column collapses those repeats. The newest OPD number comes first.
                string sqlQuery = "select  t1.[20newrecord5],t.[20newrecord5] as 'uh',t1.opdnoipdno,t1.remark,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.Currentdate=@currentdate  group by t1.[20newrecord5],t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark order by t1.opdnoipdno desc";
                List<Priscription> getuhidautoid = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(constr))
                {
                    SqlCommand cmd = new SqlCommand(sqlQuery, con);
                    cmd.Parameters.AddWithValue("@currentdate", currentdate);
                    con.Open();

                    SqlDataReader sdr = cmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription UDD = new Priscription();
                        // Convert.ToInt32 throws on a DBNull or non-numeric value. That aborts the
                        // whole read, and because usersinfo is assigned only after the loop, the
                        // view then gets no rows at all.
                        UDD.Uhidautoid = System.Convert.ToInt32(sdr["un"]);
                        UDD.ComUhidno = sdr["uh"].ToString();
                        UDD.OPDOpdno = System.Convert.ToInt32(sdr["opdnoipdno"]);
                        // paymenttype comes from the detail row's remark, while Comfathername
                        // below comes from the reception row's remark. The displayed name joins
                        // t.fax and Patientname with a space.
                        UDD.paymenttype = (sdr["remark"]).ToString();
                        UDD.ComPatientName = sdr["Patientname1"].ToString();
                        UDD.Comfathername = sdr["Fathername"].ToString();
                        UDD.ComAdharcardno = sdr["adharcard"].ToString();
                        UDD.ComPhoneno = sdr["phno"].ToString();
                        UDD.OPDDoctorName = sdr["dr"].ToString();
                        UDD.ComAddress = sdr["address"].ToString();
                        UDD.Comsex = sdr["Sex"].ToString();
                        UDD.Patietnautoid = System.Convert.ToInt32(sdr["PatientID"]);
                        UDD.OPDDue = sdr["20newrecord5"].ToString();
                        getuhidautoid.Add(UDD);
                    }
                    defaultdata.usersinfo = getuhidautoid;
                }
            }
            catch
            {
            }
            // On any database error the empty catch leaves defaultdata as a new Priscription, so
            // the view still renders.
            return View(defaultdata);

        }

        /// <summary>
        /// Searches by UHID first, then by phone number, and falls back to today's list when
        /// neither is supplied.
        /// </summary>
        [HttpPost]
        public ActionResult Index(Priscription model)
        {
            #region Session Maintain
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions options = new CookieOptions();
                        options.Expires = DateTime.Now.AddDays(-1);
                        this.Response.Cookies.Append("EventChannel", "", options);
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
            catch { }
            #endregion

            string UhidDate = "";
            try
            {
                // A ComUhidno of "0" means no UHID. A null ComUhidno makes ToString throw, and the
                // empty catch turns that into the same empty value.
                if (model.ComUhidno.ToString() == "0")
                {
                    UhidDate = "";
                }
                else
                {
                    UhidDate = model.ComUhidno.ToString();
                }
            }
            catch
            {
            }
            string phonenumber = "";
            try
            {
                // A missing phone number becomes an empty string, which means no phone search
                // below.
                if (model.PhoneNumber == null)
                {
                    phonenumber = "";
                }
                else
                {
                    phonenumber = model.PhoneNumber.ToString();
                }
            }
            catch
            {

            }
            string constr;
            constr = this._configuration.GetConnectionString("DatabaseConnection");
            Priscription defaultdata = new Priscription();
            string currentdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string TImessgae = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            try
            {
                string sqlQuery = "";
                string UHIDBUTTON = "N";
                // UHID wins over phone: with both supplied, only goudno is matched. Both lookups
                // use TOP 1 with ORDER BY opdnoipdno DESC, so only the highest OPD number is
                // returned. For example, visits 12 and 40 on the same phone yield just 40.
                if (UhidDate != "")
                {
                    sqlQuery = "select distinct top 1 t1.[20newrecord5],t.[20newrecord5] as 'uh',t1.remark,t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.goudno=@uhid  group by t1.[20newrecord5],t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark order by t1.opdnoipdno desc";
                    UHIDBUTTON = "R";
                }
                else if (phonenumber != "")
                {
                    sqlQuery = "select distinct top 1 t1.[20newrecord5],t.[20newrecord5] as 'uh',t1.remark,t1.opdnoipdno,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t.phno=@phno  group by t1.[20newrecord5],t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark order by t1.opdnoipdno desc";
                    UHIDBUTTON = "R";
                }
                else
                {
                    // Same selection as the GET list for today's date, with DISTINCT added.
                    sqlQuery = "select distinct  t1.[20newrecord5],t.[20newrecord5] as 'uh',t1.opdnoipdno,t1.remark,concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  where  (t1.remark!='IPD') and t1.Currentdate=@currentdate  group by t1.[20newrecord5],t1.rep_detailid,t.[20newrecord5],t.repid,t1.opdnoipdno,t1.Status2,t.fax,t.Sex,t.Patientname,t.adharcard,t.address,t.phno,t1.[20newrecord1],t1.remark,t.patinetage,t.remark order by t1.opdnoipdno desc";
                }
                List<Priscription> getuhidautoid = new List<Priscription>();
                using (SqlConnection con = new SqlConnection(constr))
                {
                    SqlCommand cmd = new SqlCommand(sqlQuery, con);
                    // All three parameters are bound whichever query was chosen, so one command
                    // serves every branch. Each query text refers to only one of them.
                    cmd.Parameters.AddWithValue("@uhid", UhidDate);
                    cmd.Parameters.AddWithValue("@phno", phonenumber);
                    cmd.Parameters.AddWithValue("@currentdate", currentdate);
                    con.Open();
                    SqlDataReader sdr = cmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        Priscription UDD = new Priscription();
                        // Mapping is identical to the GET action, so the same DBNull rule applies:
                        // a bad numeric column empties the whole result.
                        UDD.Uhidautoid = System.Convert.ToInt32(sdr["un"]);
                        UDD.ComUhidno = sdr["uh"].ToString();
                        UDD.OPDOpdno = System.Convert.ToInt32(sdr["opdnoipdno"]);
                        UDD.paymenttype = (sdr["remark"]).ToString();
                        UDD.ComPatientName = sdr["Patientname1"].ToString();
                        UDD.Comfathername = sdr["Fathername"].ToString();
                        UDD.ComAdharcardno = sdr["adharcard"].ToString();
                        UDD.ComPhoneno = sdr["phno"].ToString();
                        UDD.OPDDoctorName = sdr["dr"].ToString();
                        UDD.ComAddress = sdr["address"].ToString();
                        UDD.Comsex = sdr["Sex"].ToString();
                        UDD.Patietnautoid = System.Convert.ToInt32(sdr["PatientID"]);
                        UDD.OPDDue = sdr["20newrecord5"].ToString();
                        getuhidautoid.Add(UDD);
                    }
                    defaultdata.usersinfo = getuhidautoid;
                }

            }
            catch
            {
            }
            // Errors again leave an empty model instead of failing the request.
            return View(defaultdata);
        }

        /// <summary>
        /// Stores data1 under AutopatientregularDocument and data2 under Secondabdmpatientid.
        /// GetFiles and Upload use these as patientautoid and patientid. If storing data1 throws,
        /// the request ends with 400 before data2 is touched. A failure storing data2 is ignored,
        /// leaving any earlier value under that key.
        /// </summary>
        public IActionResult RegularProcess(string data1, string data2)
        {
            try
            {
                HttpContext.Session.SetString("AutopatientregularDocument", data1);
            }
            catch
            {
                return BadRequest();
            }
            try
            {
                HttpContext.Session.SetString("Secondabdmpatientid", data2);
            }
            catch
            {
            }
            return RedirectToAction("ProcessDocument");
        }
        /// <summary>
        /// Missing session keys become empty strings rather than nulls, so the query still runs and
        /// matches only rows saved with empty ids. Only Id and Name are read here; the file bytes
        /// are fetched later by DownloadFile.
        /// </summary>
        private List<FileModel> GetFiles()
        {
            string hfbdm = HttpContext.Session.GetString("AutopatientregularDocument");
            string secondid = HttpContext.Session.GetString("Secondabdmpatientid");
            List<FileModel> files = new List<FileModel>();
            string constr = this._configuration.GetConnectionString("DatabaseConnection");
            string query = "SELECT Id, Name FROM tblpatientdocumentuploadforamdb where patientid=@patientid and patientautoid=@patientautoid";
            using (SqlConnection con = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Parameters.AddWithValue("@patientid", secondid ?? "");
                    cmd.Parameters.AddWithValue("@patientautoid", hfbdm ?? "");
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            files.Add(new FileModel { Id = Convert.ToInt32(sdr["Id"]), Name = sdr["Name"].ToString() });
                        }
                    }
                    con.Close();
                }
            }
            return files;
        }
        /// <summary>
        /// Lists the current session patient's files using the ids set by RegularProcess.
        /// </summary>
        public IActionResult ProcessDocument()
        {
            return View(GetFiles());
        }
        /// <summary>
        /// Validates the file, stores it, then tags the visit in the ABDM table. The request still
        /// finishes even if the tagging step fails.
        /// </summary>
        [HttpPost]
        public IActionResult Upload(IFormFile imageFile)
        {
            // The extension and the declared content type are checked separately. The extension
            // must be one of these four, and the content type one of three, since .jpg and .jpeg
            // share image/jpeg.
            string[] allowedExtensions = [".jpg", ".jpeg", ".png", ".pdf"];
            // Uploaded file validation Start
            var extegroup = Path.GetExtension(imageFile.FileName).ToLowerInvariant();
            if (string.IsNullOrEmpty(extegroup) || !allowedExtensions.Contains(extegroup))
            {
                return BadRequest("Invalid file type.");
            }
            if (imageFile.ContentType != "image/jpeg" && imageFile.ContentType != "application/pdf" && imageFile.ContentType != "image/png")
            {
                return BadRequest("Invalid MIME type.");
            }
            // Uploaded file validation End
            string hfbdm = HttpContext.Session.GetString("AutopatientregularDocument");
            string secondid = HttpContext.Session.GetString("Secondabdmpatientid");
            string constr = this._configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(constr);
            // Path.GetFileName drops any directory part sent by the client. For example,
            // "scans/report.pdf" is stored as "report.pdf".
            string fileName = Path.GetFileName(imageFile.FileName);
            string contentType = imageFile.ContentType;
            byte[] pdfBytes;
            using (var ms = new MemoryStream())
            {
                // The whole file is buffered in memory and stored twice: as raw bytes in Data, and
                // as Base64 text in the last column. Base64 is about four thirds the size, so 300
                // bytes become 400 characters.
                imageFile.CopyTo(ms);
                // Convert MemoryStream to a byte array
                pdfBytes = ms.ToArray();
                string base64String = Convert.ToBase64String(pdfBytes);
                // No column list is given, so the values fill the table's columns by position.
                // This order must match the table's column order.
                string query = "INSERT INTO tblpatientdocumentuploadforamdb VALUES (@patientid, @patientautoid, @Name, @ContentType, @Data, @status,@pdfbyte)";
                using (SqlCommand cmd = new SqlCommand(query, con))
                {
                    cmd.Parameters.AddWithValue("@patientid", secondid);
                    cmd.Parameters.AddWithValue("@patientautoid", hfbdm);
                    cmd.Parameters.AddWithValue("@Name", fileName);
                    cmd.Parameters.AddWithValue("@ContentType", contentType);
                    cmd.Parameters.AddWithValue("@Data", pdfBytes);
                    // Every new upload starts with status "0".
                    cmd.Parameters.AddWithValue("@status", "0");
                    cmd.Parameters.AddWithValue("@pdfbyte", base64String.ToString());
                    con.Open();
                    cmd.ExecuteNonQuery();
                    // The connection is closed here; each later step reopens it when it finds the
                    // state Closed.
                    con.Close();
                }
            }

            string Abdmtype = "";
            try
            {
                // Finds the non-IPD visit whose rep_detailid is the session's
                // AutopatientregularDocument value, limited to the financial year in
                // Global.Activesession. abhanumber and abhaaddress are read under the aliases
                // pancard and voteridcard.
                string querytag = "select t.abhanumber as 'pancard',t.abhaaddress as 'voteridcard',t.[20newrecord5],t.remark from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@repdetailid and t.remark!='IPD' and t.FinancialYear=@financialyear";
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand Querytag = new SqlCommand(querytag, con);
                Querytag.Parameters.AddWithValue("@repdetailid", hfbdm ?? "");
                Querytag.Parameters.AddWithValue("@financialyear", Convert.ToString(Global.Activesession) ?? "");
                DataSet Trigger = new DataSet();
                SqlDataAdapter Data = new SqlDataAdapter(Querytag);
                // Fill runs on the already open connection and leaves it open for the next
                // command.
                Data.Fill(Trigger);
                // Only the first matching visit row is used.
                if (Trigger != null && Trigger.Tables[0].Rows.Count != 0)
                {
                    string panacardno = Trigger.Tables[0].Rows[0]["pancard"].ToString();
                    string voteridcard = Trigger.Tables[0].Rows[0]["voteridcard"].ToString();
                    // The visit's 20newrecord5 value becomes the patientautoid key in the ABDM
                    // table.
                    Abdmtype = Trigger.Tables[0].Rows[0]["20newrecord5"].ToString();
                    try
                    {
                        DataSet Details = new DataSet();
                        string Tyoeabdm = "select abhanumber from [19abdmpriscriptiondetailsdfi] where patientautoid=@patientautoid and patientmasterid=@patientmasterid and prescriptiontype='HealthDocumentRecord'";
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        Querytag = new SqlCommand(Tyoeabdm, con);
                        Querytag.Parameters.AddWithValue("@patientautoid", Abdmtype);
                        Querytag.Parameters.AddWithValue("@patientmasterid", hfbdm ?? "");
                        Details = new DataSet();
                        SqlDataAdapter data = new SqlDataAdapter(Querytag);
                        data.Fill(Details);
                        // A record is inserted only when none exists yet for this patientautoid
                        // and patientmasterid pair. Later uploads for the same visit add files but
                        // no second HealthDocumentRecord row.
                        if (Details == null || Details.Tables[0].Rows.Count == 0)
                        {
                            string Abdmtypes = "";
                            try
                            {
                                // The composite id is the visit value plus "-7"; for example,
                                // "A15" becomes "A15-7". The literal '7' is also written to
                                // secondid, and statustype is fixed at '1'.
                                Abdmtypes = Abdmtype + "-7";
                                string InsertQuery = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype,patientautoidcomnile,secondid) values('HealthDocumentRecord',@addressnew,@abhanumber,@patientautoid,@patientmasterid,'1',@patientautoidcomnile,'7')";
                                Querytag = new SqlCommand(InsertQuery, con);
                                Querytag.Parameters.AddWithValue("@addressnew", voteridcard);
                                Querytag.Parameters.AddWithValue("@abhanumber", panacardno);
                                Querytag.Parameters.AddWithValue("@patientautoid", Abdmtype);
                                Querytag.Parameters.AddWithValue("@patientmasterid", hfbdm ?? "");
                                Querytag.Parameters.AddWithValue("@patientautoidcomnile", Abdmtypes);
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                // The insert reuses the open connection, which is then closed. The
                                // using declaration above disposes it when the method returns.
                                Querytag.ExecuteNonQuery();
                                con.Close();
                            }
                            catch { }

                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch { }
            // Errors in the tagging step are all swallowed. Once the file row is written, the user
            // always returns to the document list.
            return RedirectToAction("ProcessDocument");
        }
        /// <summary>
        /// Returns the stored bytes with their saved name and content type, so the browser receives
        /// a download. If no row has this Id, Read returns false, and reading Data throws because
        /// the reader has no current row.
        /// </summary>
        [HttpPost]
        public IActionResult DownloadFile(int fileId)
        {
            byte[] bytes;
            string fileName, contentType;
            string constr = this._configuration.GetConnectionString("DatabaseConnection");
            string query = "SELECT Name, Data, ContentType FROM tblpatientdocumentuploadforamdb WHERE Id=@Id";
            using (SqlConnection con = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Parameters.AddWithValue("@Id", fileId);
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        sdr.Read();
                        // The Data column is cast straight to a byte array, as written by Upload
                        // from the buffered stream.
                        bytes = (byte[])sdr["Data"];
                        contentType = sdr["ContentType"].ToString();
                        fileName = sdr["Name"].ToString();
                    }
                    con.Close();
                }
            }
            return File(bytes, contentType, fileName);
        }
        /// <summary>
        /// Deletes by Id alone; an Id with no matching row deletes nothing and still redirects. The
        /// HealthDocumentRecord row that Upload added for the visit stays in place.
        /// </summary>
        [HttpPost]
        public IActionResult DeleteFile(int fileId)
        {
            string constr = this._configuration.GetConnectionString("DatabaseConnection");
            string query = "delete FROM tblpatientdocumentuploadforamdb WHERE Id=@Id";
            using (SqlConnection con = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Parameters.AddWithValue("@Id", fileId);
                    cmd.Connection = con;
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();
                }
            }
            return RedirectToAction("ProcessDocument");
        }
    }
}
