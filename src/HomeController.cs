/*
 * Checks the login form against the user service and, on success, records the active financial
 * session, sets the user globals and session keys, and redirects to the OPD dashboard. The
 * dashboard is guarded by the SessionCheck filter and shows today's OPD and IPD registration
 * counts and the day's OPD collection.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using WebApplication1.Models;
using static System.Formats.Asn1.AsnWriter;
using static WebApplication1.Controllers.HomeController;
using System.Net.NetworkInformation;
using System.Net.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Asn1.X509;
using System.Net.Http.Headers;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.AspNetCore.Http.HttpResults;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Diagnostics.Metrics;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using System.Formats.Asn1;
using System.Data.Common;
using Microsoft.Extensions.Hosting;
using System.Net.Mail;
using Microsoft.AspNetCore.Routing;
using Microsoft.VisualBasic;
using static System.Text.RegularExpressions.Regex;
using static System.Net.WebRequestMethods;
using System.Net.Sockets;
using System.Reflection.PortableExecutable;
using Microsoft.AspNetCore.Cors;
using Org.BouncyCastle.Utilities.Encoders;
using Microsoft.AspNetCore.Hosting;
using System.Security;
using System.Reflection.Metadata;
using Org.BouncyCastle.Utilities;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Text.Json;
using WebApplication1.Controllers;

namespace WebApplication1.Controllers
{
    /// <summary>
    /// Login and the home page. A good login sets what the other pages read: the session user,
    /// the user's globals and the active financial session.
    /// </summary>
    public class HomeController : Controller
    {
        private readonly IConfiguration _configuration;
        private readonly IUserService _userService;

        public HomeController(IConfiguration configuration, IUserService userService)
        {
            _configuration = configuration;
            _userService = userService;
        }

        public IActionResult Login()
        {
            return View(new Logindetailsdsd());
        }

        /// <summary>
        /// A failed check puts the same view back with a message. Only after a good check does it
        /// read the database, set state and redirect.
        /// </summary>
        [HttpPost]
        public async System.Threading.Tasks.Task<IActionResult> Login(Logindetailsdsd model)
        {
            // A null user name becomes "" and surrounding spaces are removed, so " admin " is
            // looked up as "admin". The trimmed form is also what is stored as the full name.
            string userName = (model.userammekkd ?? "").Trim();
            var user = await _userService.FindByUsernameAsync(userName);
            // The password is checked only when the user exists. The view is filled again with the
            // typed user name only, so the password field comes back empty.
            if (user == null || !await _userService.VerifyPasswordAsync(user, model.userpasswldammekkd ?? ""))
            {
                ViewBag.Message = "Wrong user name or password.";
                return View(new Logindetailsdsd { userammekkd = model.userammekkd });
            }
            using (SqlConnection con = new SqlConnection(_configuration.GetConnectionString("DatabaseConnection")))
            {
                con.Open();
                // ExecuteScalar gives the first column of the first row whose status is '1'. With
                // no such row it returns null, and the previous Global.Activesession is kept.
                object session = new SqlCommand("select sessionID from tblsessionmaster where status='1'", con).ExecuteScalar();
                Global.Activesession = session?.ToString() ?? Global.Activesession;
            }
            // These globals are read by the other pages. The session keys hold the user name and
            // the UHID prefix for this browser session.
            Global.User_FullName = userName;
            Global.usermasterid = user.Id.ToString();
            Global.sessionstatusactiveandclose = "Active";
            HttpContext.Session.SetString("User_FullName", userName);
            HttpContext.Session.SetString("uhidprifix", Global.uhidprifix);
            return RedirectToAction("MainOpd", "Home");
        }

        /// <summary>
        /// Builds the dashboard figures for today with one query of three subqueries.
        /// </summary>
        [SessionCheck]
        public IActionResult MainOpd()
        {
            Logindetailsdsd model = new Logindetailsdsd();
            using (SqlConnection con = new SqlConnection(_configuration.GetConnectionString("DatabaseConnection")))
            {
                con.Open();
                // The OPD count takes rows whose remark is not 'IPD', and the IPD count takes rows
                // whose remark is 'IPD'. Rows with a NULL remark meet neither test. isnull turns a
                // day with no bills into 0 instead of NULL.
                SqlCommand cmd = new SqlCommand("select (select count(*) from tblreception_detail where remark<>'IPD' and Currentdate=@today) as opd, (select count(*) from tblreception_detail where remark='IPD' and Currentdate=@today) as ipd, (select isnull(sum(toalreceive),0) from tblopdbilling where currentdate=@today) as collection", con);
                // Sent as a Date parameter, so only today's calendar date is compared, not the
                // time of day.
                cmd.Parameters.Add("@today", System.Data.SqlDbType.Date).Value = DateTime.Today;
                using SqlDataReader dr = cmd.ExecuteReader();
                // The query always returns exactly one row. The three figures are kept as text in
                // the model.
                if (dr.Read())
                {
                    model.Totalopdpatient = dr["opd"].ToString();
                    model.Totalipdpatient = dr["ipd"].ToString();
                    model.Totalcollectionopd = dr["collection"].ToString();
                }
            }
            return View(model);
        }
    }
}
