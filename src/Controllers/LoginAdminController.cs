/*
 * Renders the admin start page with the menu entries stored for the signed-in user. The user name
 * is read from session under User_FullName, and the rows from tblmenutonoine become LoginViewModel
 * items, ordered by Foldername and tag1, on the page model.
 */
using Microsoft.AspNetCore.Mvc;
using WebApplication1.Models;
using System.Data;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace WebApplication1.Controllers
{
    public class LoginAdminController : Controller
    {
        private readonly IConfiguration _configuration;

        public LoginAdminController(IConfiguration configuration)
        {
            _configuration = configuration;
        }
        public IActionResult Index()
        {
            var connectionString = _configuration.GetConnectionString("DatabaseConnection");
            // Without a session value the query matches rows whose Username is empty.
            string RoleID = HttpContext.Session.GetString("User_FullName");

            LoginViewModel csm = new LoginViewModel();
            try
            {

                string DentistDetails = "select id,MenuName,submenu,username,Tag,MenuName1,PermissionStatus from tblmenutonoine where  Username=@Username order by Foldername,tag1 asc";
                List<LoginViewModel> tblmenuotnehiearcy = new List<LoginViewModel>();

                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = new SqlCommand(DentistDetails, con);
                    cmd.Parameters.AddWithValue("@Username", RoleID ?? "");
                    con.Open();
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        LoginViewModel tblmo = new LoginViewModel();

                        // Convert.ToInt16 throws for an id above 32767. The catch then leaves the
                        // model's menu list unset.
                        tblmo.Id = Convert.ToInt16(reader["id"].ToString());
                        tblmo.MenuName = reader["MenuName"].ToString();

                        tblmo.submenu = reader["submenu"].ToString();
                        tblmo.Tag = reader["Tag"].ToString();
                        tblmo.PermissionStatus = reader["PermissionStatus"].ToString();
                        tblmenuotnehiearcy.Add(tblmo);

                    }
                    csm.tblmenutdetailsworekdid = tblmenuotnehiearcy;

                }
            }
            catch
            {

            }
            return View(csm);
        }
    }

}
