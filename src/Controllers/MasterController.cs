/*
 * Lists, adds, renames and deletes rows of tbltreatmentmaster, which the code treats as
 * departments, using plain ADO.NET commands built from the "DatabaseConnection" connection string.
 * Each action opens its own SqlConnection, and the only state the actions share is the injected
 * configuration. GET actions fill model.departmentinfo with rows whose Status is '0' and
 * Statusdepartment is 'ALL', then render a view. The three POST actions write to the table and
 * redirect to the GET index. Edit and delete receive an encrypted id, which
 * UrlEncryptionValnelorHelper decrypts and Convert.ToInt32 turns into the row key.
 */
using System.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    [SessionCheck]
    public class MasterController : Controller
    {
        #region configuration

        /// <summary>
        /// Injected once per controller instance and read on every action to fetch the connection
        /// string.
        /// </summary>
        private readonly IConfiguration _configuration;
        public MasterController(IConfiguration configuration)
        {
            _configuration = configuration;
        }
        #endregion
        #region DepartmentList-List
        /// <summary>
        /// Builds a list of active 'ALL' rows (id and name only) for the DepartmentList view. If
        /// any step throws, the catch returns the view with departmentinfo left at the model's
        /// default.
        /// </summary>
        public ActionResult DepartmentList()
        {
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            tbltreatmentmaster model = new tbltreatmentmaster();
            try
            {
                string query = @"SELECT id,Treatmentname FROM tbltreatmentmaster where Status='0' and Statusdepartment='ALL'";
                List<tbltreatmentmaster> departmentinfo = new List<tbltreatmentmaster>();
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = new SqlCommand(query, con);
                    con.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {

                        tbltreatmentmaster departmentinfoobj = new tbltreatmentmaster();

                        // The id is converted through its string form, so a DBNull value becomes
                        // "" and Convert.ToInt32 throws, which ends the loop and lands in the
                        // catch.
                        departmentinfoobj.Id = Convert.ToInt32(dr["id"].ToString());
                        departmentinfoobj.Treatmentname = dr["Treatmentname"].ToString();
                        departmentinfo.Add(departmentinfoobj);
                    }
                    model.departmentinfo = departmentinfo;
                }
            }
            catch
            {
            }
            return View(model);
        }
        #endregion
        #region Add department-Add
        /// <summary>
        /// Same filter as DepartmentList, plus a running serial number for display on the add page.
        /// </summary>
        public IActionResult index()
        {
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            tbltreatmentmaster model = new tbltreatmentmaster();
            try
            {
                // ROW_NUMBER over (SELECT 1) numbers rows in whatever order the server returns
                // them, so SrNo is a display position and not the key: ids 7, 12 and 15 would get
                // SrNo 1, 2 and 3.
                string query = @"SELECT ROW_NUMBER() OVER(ORDER BY (SELECT 1)) AS 'SrNo',id,Treatmentname FROM tbltreatmentmaster where Status='0' and Statusdepartment='ALL'";
                List<tbltreatmentmaster> departmentinfo = new List<tbltreatmentmaster>();
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = new SqlCommand(query, con);
                    con.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        tbltreatmentmaster departmentinfoobj = new tbltreatmentmaster();
                        departmentinfoobj.srnoId = Convert.ToInt32(dr["SrNo"].ToString());
                        departmentinfoobj.Id = Convert.ToInt32(dr["id"].ToString());
                        departmentinfoobj.Treatmentname = dr["Treatmentname"].ToString();
                        departmentinfo.Add(departmentinfoobj);
                    }
                    model.departmentinfo = departmentinfo;
                }
            }
            catch
            {
            }
            return View(model);
        }
        /// <summary>
        /// Inserts a new name only when no active 'ALL' row already has exactly that name. When a
        /// match exists, the request does nothing and just redirects, so a resubmitted name never
        /// creates a second 'ALL' row.
        /// </summary>
        [HttpPost]
        public ActionResult index(tbltreatmentmaster model)
        {
            try
            {
                string connectionString = _configuration.GetConnectionString("DatabaseConnection");
                using SqlConnection connection = new SqlConnection(connectionString);
                string selectQuery = @"SELECT id,Treatmentname FROM tbltreatmentmaster where Status='0' and Statusdepartment='ALL' and Treatmentname=@Treatmentname";
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                SqlCommand cmd = new SqlCommand(selectQuery, connection);
                // A null name is sent as an empty string, so the lookup and the insert compare and
                // store "" instead of DBNull.
                cmd.Parameters.AddWithValue("@Treatmentname", model.Treatmentname ?? "");
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                da.Fill(ds);
                // The DataSet is always constructed above, so the decision rests on the row count
                // of the first table the adapter filled.
                if (ds == null || ds.Tables[0].Rows.Count == 0)
                {
                    try
                    {
                        // The new row gets Status '0', the value both list queries filter on. It
                        // appears in those lists only if its Statusdepartment is also 'ALL'.
                        string query = "insert into tbltreatmentmaster (Treatmentname,Status,status1,zipsastatus,Statusdepartment) values(@Treatmentname,'0','0','N',@Statusdepartment)";
                        cmd = new SqlCommand(query, connection);
                        cmd.Parameters.AddWithValue("@Treatmentname", model.Treatmentname ?? "");
                        // Statusdepartment comes from Global.userdepartmentassigne, and a null
                        // value becomes "". With "" the new row does not match the 'ALL' filter of
                        // the list queries.
                        cmd.Parameters.AddWithValue("@Statusdepartment", (object)Global.userdepartmentassigne?.ToString() ?? "");
                        // The connection was opened before the lookup, so this check normally
                        // finds it open and skips a second Open.
                        if (connection.State == ConnectionState.Closed)
                        {
                            connection.Open();
                        }
                        cmd.ExecuteNonQuery();
                        connection.Close();
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
            // Redirecting to the GET index reloads the list, so a browser refresh does not repost
            // the form.
            return RedirectToAction("index");
        }
        #endregion
        #region Edit department master
        /// <summary>
        /// Decryption and conversion happen outside the try, so a non-numeric decrypted id throws
        /// straight out of the action. A valid id that isn't an active 'ALL' row yields an empty
        /// list.
        /// </summary>
        public IActionResult EditDepartment(string id)
        {
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            int intid = Convert.ToInt32(UrlEncryptionValnelorHelper.Decrypt(id));
            tbltreatmentmaster model = new tbltreatmentmaster();
            try
            {
                string query = @"SELECT ROW_NUMBER() OVER(ORDER BY (SELECT 1)) AS 'SrNo',id,Treatmentname FROM tbltreatmentmaster where Status='0' and Statusdepartment='ALL' and id='" + intid.ToString() + "'";
                List<tbltreatmentmaster> departmentinfo = new List<tbltreatmentmaster>();
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = new SqlCommand(query, con);
                    con.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        tbltreatmentmaster departmentinfoobj = new tbltreatmentmaster();
                        departmentinfoobj.srnoId = Convert.ToInt32(dr["SrNo"].ToString());
                        departmentinfoobj.Id = Convert.ToInt32(dr["id"].ToString());
                        departmentinfoobj.Treatmentname = dr["Treatmentname"].ToString();
                        departmentinfo.Add(departmentinfoobj);
                    }
                    model.departmentinfo = departmentinfo;
                }
            }
            catch
            {
            }
            return View(model);
        }

        /// <summary>
        /// The new name is read from element 0 of model.departmentinfo, so the edit form must post
        /// that list. A missing or empty list throws, and the rethrow passes the exception to the
        /// caller.
        /// </summary>
        [HttpPost]
        public ActionResult EditDepartment(string id, tbltreatmentmaster model)
        {
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            int intid = Convert.ToInt32(UrlEncryptionValnelorHelper.Decrypt(id));
            using SqlConnection connection = new SqlConnection(connectionString);
            try
            {
                // Unlike the GET query, this update has no Status or Statusdepartment filter, so
                // it renames whatever row has this id.
                string query = @"update tbltreatmentmaster set Treatmentname=@Treatmentname where Id='" + intid.ToString() + "'";
                SqlCommand cmd = new SqlCommand(query, connection);
                cmd.Parameters.AddWithValue("@Treatmentname", model.departmentinfo[0].Treatmentname ?? "");
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                cmd.ExecuteNonQuery();
                connection.Close();
            }
            catch
            {
                throw;
            }
            return RedirectToAction("index");
        }
        #endregion
        #region DeleteDepartmentnew
        /// <summary>
        /// Loads the single active 'ALL' row for the decrypted id to show on a confirmation view.
        /// The actual delete happens only in the POST action below.
        /// </summary>
        public IActionResult DeleteDepartmentnew(string id)
        {
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            int intid = Convert.ToInt32(UrlEncryptionValnelorHelper.Decrypt(id));
            tbltreatmentmaster model = new tbltreatmentmaster();
            try
            {
                string query = @"SELECT ROW_NUMBER() OVER(ORDER BY (SELECT 1)) AS 'SrNo',id,Treatmentname FROM tbltreatmentmaster where Status='0' and Statusdepartment='ALL' and id='" + intid.ToString () + "'";
                List<tbltreatmentmaster> departmentinfo = new List<tbltreatmentmaster>();
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = new SqlCommand(query, con);
                    con.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        tbltreatmentmaster departmentinfoobj = new tbltreatmentmaster();
                        departmentinfoobj.srnoId = Convert.ToInt32(dr["SrNo"].ToString());
                        departmentinfoobj.Id = Convert.ToInt32(dr["id"].ToString());
                        departmentinfoobj.Treatmentname = dr["Treatmentname"].ToString();
                        departmentinfo.Add(departmentinfoobj);
                    }
                    model.departmentinfo = departmentinfo;
                }
            }
            catch
            {
            }
            return View(model);
        }
        #endregion
        #region DeleteDepartment
        /// <summary>
        /// Requires a posted antiforgery token. It deletes by id alone, whatever the row's Status,
        /// and still redirects when no row matched.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult DeleteDepartment(string id)
        {
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            int intid = Convert.ToInt32(UrlEncryptionValnelorHelper.Decrypt(id));
            using SqlConnection connection = new SqlConnection(connectionString);
            try
            {
                string query = @"delete from tbltreatmentmaster where Id='" + intid.ToString() + "'";
                SqlCommand cmd = new SqlCommand(query, connection);
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                cmd.ExecuteNonQuery();
                // Close is explicit, and the using declaration also disposes the connection when
                // the method exits, including on the rethrow path.
                connection.Close();
            }
            catch
            {
                throw;
            }
            return RedirectToAction("index");
        }
        #endregion
    }
}
