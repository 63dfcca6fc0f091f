/*
 * Builds dropdown option lists from lookup tables, and handles three patient-pick actions that put
 * a posted value in session before redirecting to a discharge page. Each list builder opens its
 * own connection from the "DatabaseConnection" string, runs one fixed query, and maps two columns
 * of each row to the option's text and value. The three actions share one gate on
 * Global.sessionstatusactiveandclose. When that value is empty or "Ram", the caller is logged out
 * and sent to Home/Login. Otherwise data1 is stored in session before the redirect, so it is there
 * when the redirected request arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using WebApplication1.Models;
using System.Net.Mail;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
namespace WebApplication1.Controllers
{
    public partial class DischargeController : Controller
    {
        /// <summary>
        /// Reads medicinefeature_master rows whose status is '0'. DISTINCT covers all three
        /// selected columns, including Status5, so rows that differ only in Status5 still give
        /// separate options with the same text and value.
        /// </summary>
        private List<SelectListItem> bindUsingwayofusedfinalmedicine()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            string co = this._configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(co))
            {
                string Sqlquery2 = "select distinct Feature_id,Feature_name,Status5 from medicinefeature_master where status = '0'";
                using (SqlCommand cmd = new SqlCommand(Sqlquery2))
                {
                    cmd.Connection = con;
                    // The command is bound to the connection before it is opened, and
                    // ExecuteReader needs an open connection.
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            // For example, a row with Feature_id 4 and Feature_name 'A' becomes an
                            // option that shows 'A' and posts '4'. With no ORDER BY, options
                            // follow the order the server returns.
                            items.Add(new SelectListItem()
                            {
                                Text = sdr["Feature_name"].ToString(),
                                Value = sdr["Feature_id"].ToString(),
                            });
                        }
                    }
                    // The using block would close the connection on dispose anyway. By this point
                    // the reader has already been disposed.
                    con.Close();
                }
            }
            return items;
        }
        /// <summary>
        /// Lists tblcheckup rows with Status '0'. The query also selects an empty Result column,
        /// but only VitalName and id reach the option.
        /// </summary>
        private List<SelectListItem> fillvitaldetailsdnamedetailsd()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            string co = this._configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(co))
            {
                // DISTINCT here spans id, VitalName and the constant Result, so in practice it
                // collapses only rows that repeat the same id and name.
                string Sqlquery2 = "select distinct t1.id, t1.Name as 'VitalName','' as 'Result' from tblcheckup t1 where t1.Status='0'";

                using (SqlCommand cmd = new SqlCommand(Sqlquery2))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem()
                            {
                                Text = sdr["VitalName"].ToString(),
                                Value = sdr["id"].ToString(),

                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }
        /// <summary>
        /// Each tbldosage row with status '0' becomes one option, with no DISTINCT. Of the selected
        /// columns, only Dosage and id are mapped.
        /// </summary>
        private List<SelectListItem> filldosagenamedetailsd()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            string co = this._configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(co))
            {
                string Sqlquery2 = "select id,Dosage,noofdosage,Status1,Status2,Status3,Status4 from tbldosage where status='0'";
                using (SqlCommand cmd = new SqlCommand(Sqlquery2))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem()
                            {
                                Text = sdr["Dosage"].ToString(),
                                Value = sdr["id"].ToString(),

                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }
        /// <summary>
        /// Builds medicine options from medicinemaster rows with Status '0', joined to their
        /// feature row.
        /// </summary>
        private List<SelectListItem> fillmedicinenamedetailsd()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            string co = this._configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(co))
            {
                // The inner join drops any medicine whose Remark matches no Feature_Id. So a
                // medicine with Remark '1' appears only if a feature row with Feature_Id '1'
                // exists. The CASE text 'None' goes into the Remark column, which is never copied
                // into the option.
                string Sqlquery2 = "select distinct t.id,t.Medicinename as 'Medicinename',(Case When t.Remark='1' then 'None' else t1.Feature_name end) as  'Remark',t.Remark as 'FID','0' as 'ST' from medicinemaster t join medicinefeature_master t1 on (t.Remark=t1.Feature_Id) where t.Status='0'";
                using (SqlCommand cmd = new SqlCommand(Sqlquery2))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem()
                            {

                                Text = sdr["Medicinename"].ToString(),
                                Value = sdr["id"].ToString(),

                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }
        /// <summary>
        /// Reads the same table and filter as bindUsingwayofusedfinalmedicine, but without
        /// DISTINCT, so repeated rows stay as repeated options.
        /// </summary>
        private List<SelectListItem> fillwayofuseddedetailsd()
        {
            List<SelectListItem> items = new List<SelectListItem>();
            string co = this._configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(co))
            {
                string Sqlquery2 = "select Feature_Id,Feature_name from medicinefeature_master where Status='0'";
                using (SqlCommand cmd = new SqlCommand(Sqlquery2))
                {
                    cmd.Connection = con;
                    con.Open();
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            items.Add(new SelectListItem()
                            {
                                Text = sdr["Feature_name"].ToString(),
                                Value = sdr["Feature_Id"].ToString(),

                            });
                        }
                    }
                    con.Close();
                }
            }
            return items;
        }
        /// <summary>
        /// Stores data1 under "AutoPatientDischargeupdate" and redirects to DischargeUpdateProcess,
        /// once the logout gate lets the call through.
        /// </summary>
        public IActionResult ProcessdetailsdUpdate(string data1)
        {
            try
            {
                // The gate reads Global.sessionstatusactiveandclose, not anything in the request,
                // so the result depends on whatever value was last assigned there.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        // A cookie whose expiry is one day in the past makes the browser delete
                        // EventChannel.
                        var options = new CookieOptions
                        {
                            Expires = DateTime.Now.AddDays(-1),
                        };
                        Response.Cookies.Append("EventChannel", "", options);

                        // Setting "Ram" makes this same gate send later calls to login until some
                        // other value is assigned.
                        Global.sessionstatusactiveandclose = "Ram";
                        // Clearing the session also removes any AutoPatientDischarge or
                        // AutoPatientDischargeupdate value stored earlier.
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");

                    }
                    catch (Exception)
                    {
                        // The rethrow is caught by the outer empty catch. So if logging out
                        // throws, the login redirect is skipped and execution falls through to
                        // storing data1.
                        throw;
                    }
                }
            }
            catch
            {

            }
            try
            {
                // If SetString throws, for example because session is unavailable, the action
                // answers 400 instead of redirecting.
                HttpContext.Session.SetString("AutoPatientDischargeupdate", data1);

            }
            catch
            {
                return BadRequest();
            }
            return RedirectToAction("DischargeUpdateProcess");
        }

        /// <summary>
        /// Uses the same gate and store as ProcessdetailsdUpdate, but writes the
        /// "AutoPatientDischarge" key and redirects to DischargeIndex.
        /// </summary>
        public IActionResult ProcessdetailsdM(string data1)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        var options = new CookieOptions
                        {
                            Expires = DateTime.Now.AddDays(-1),
                        };
                        Response.Cookies.Append("EventChannel", "", options);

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
            try
            {
                HttpContext.Session.SetString("AutoPatientDischarge", data1);

            }
            catch
            {
                return BadRequest();
            }
            return RedirectToAction("DischargeIndex");
        }
        /// <summary>
        /// Writes the same "AutoPatientDischarge" key as ProcessdetailsdM, so whichever of the two
        /// ran last decides the stored value. Only the redirect target, DischargeProcess, differs.
        /// </summary>
        public IActionResult Processdetailsd(string data1)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        var options = new CookieOptions
                        {
                            Expires = DateTime.Now.AddDays(-1),
                        };
                        Response.Cookies.Append("EventChannel", "", options);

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
            try
            {
                // This overwrites any earlier value under the key. It is only reached when the
                // gate did not redirect to login.
                HttpContext.Session.SetString("AutoPatientDischarge", data1);

            }
            catch
            {
                return BadRequest();
            }
            return RedirectToAction("DischargeProcess");
        }
    }
}
