/*
 * Builds dropdown option lists from database lookup tables and provides three actions that store a
 * posted value in session and then redirect. Each of the four private helpers opens its own
 * connection using the "DatabaseConnection" connection string, runs a fixed query filtered on
 * status '0', and turns each row into a SelectListItem whose Value is the row id. The three public
 * actions first check the static Global.sessionstatusactiveandclose flag, which is shared by every
 * request because it is accessed through the type. When the flag is empty or "Ram", the action
 * expires the EventChannel cookie, sets the flag to "Ram", clears the session and sends the user
 * to Home/Login. Otherwise it stores data1 under a session key and redirects to a discharge
 * action.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

using WebApplication1.Models;
namespace WebApplication1.Controllers
{
    public partial class DischargewController : Controller
    {
        /// <summary>
        /// Returns one item per distinct row of tblcheckup with Status '0', using the vital name as
        /// text and the id as value, so an empty table gives an empty list rather than null.
        /// </summary>
        private List<SelectListItem> fillvitaldetailsdnamedetailsd()
        {
            List<SelectListItem> fillingtreatmentdetailscomboboxfilling = new List<SelectListItem>();

            string connString = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection conn = new SqlConnection(connString))
            {

                string query = "select distinct t1.id, t1.Name as 'VitalName','' as 'Result' from tblcheckup t1 where t1.Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = conn;
                    // The connection is opened only after the command is bound to it; the
                    // enclosing using blocks dispose the reader and the connection even if Read
                    // throws partway through.
                    conn.Open();

                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            // Rows are added in the order the reader returns them, and the query
                            // has no ORDER BY. A NULL name becomes an empty string because
                            // DBNull.ToString() yields "".
                            fillingtreatmentdetailscomboboxfilling.Add(new SelectListItem
                            {
                                Text = sdr["VitalName"].ToString(),
                                Value = sdr["id"].ToString()
                            });

                        }
                    }
                    conn.Close();
                }

            }

            return fillingtreatmentdetailscomboboxfilling;
        }


        /// <summary>
        /// Of the columns selected, only Dosage and id reach the list, so each option shows the
        /// dosage text and carries the tbldosage id.
        /// </summary>
        private List<SelectListItem> filldosagenamedetailsd()
        {
            List<SelectListItem> fillingtreatmentdetailscomboboxfilling = new List<SelectListItem>();

            string connString = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection conn = new SqlConnection(connString))
            {

                string query = "select id,Dosage,noofdosage,Status1,Status2,Status3,Status4 from tbldosage where status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = conn;
                    conn.Open();

                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            fillingtreatmentdetailscomboboxfilling.Add(new SelectListItem
                            {
                                Text = sdr["Dosage"].ToString(),
                                Value = sdr["id"].ToString()
                            });

                        }
                    }
                    conn.Close();
                }

            }

            return fillingtreatmentdetailscomboboxfilling;
        }

        private List<SelectListItem> fillmedicinenamedetailsd()
        {
            List<SelectListItem> fillingtreatmentdetailscomboboxfilling = new List<SelectListItem>();

            string connString = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection conn = new SqlConnection(connString))
            {

                // The inner join keeps only medicines whose Remark matches a Feature_Id. For
                // example, a medicine with Remark '7' and no feature row with id 7 is left out.
                // The CASE expression and the extra columns do not affect the list, which takes
                // only Medicinename and id.
                string query = "select distinct t.id,t.Medicinename as 'Medicinename',(Case When t.Remark='1' then 'None' else t1.Feature_name end) as  'Remark',t.Remark as 'FID','0' as 'ST' from medicinemaster t join medicinefeature_master t1 on (t.Remark=t1.Feature_Id) where t.Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = conn;
                    conn.Open();

                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            fillingtreatmentdetailscomboboxfilling.Add(new SelectListItem
                            {
                                Text = sdr["Medicinename"].ToString(),
                                Value = sdr["id"].ToString()
                            });

                        }
                    }
                    conn.Close();
                }

            }

            return fillingtreatmentdetailscomboboxfilling;
        }

        /// <summary>
        /// Lists the same medicinefeature_master table the medicine query joins on, keyed by
        /// Feature_Id with Feature_name as text, limited to Status '0'.
        /// </summary>
        private List<SelectListItem> fillwayofuseddedetailsd()
        {
            List<SelectListItem> fillingtreatmentdetailscomboboxfilling = new List<SelectListItem>();

            string connString = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection conn = new SqlConnection(connString))
            {

                string query = "select Feature_Id,Feature_name from medicinefeature_master where Status='0'";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = conn;
                    conn.Open();

                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            fillingtreatmentdetailscomboboxfilling.Add(new SelectListItem
                            {
                                Text = sdr["Feature_name"].ToString(),
                                Value = sdr["Feature_Id"].ToString()
                            });

                        }
                    }
                    conn.Close();
                }

            }

            return fillingtreatmentdetailscomboboxfilling;
        }







        /// <summary>
        /// Stores data1 under "AutoPatientDischargeupdate" and redirects to DischargeUpdateProcess,
        /// unless the shared flag sends the user to log in.
        /// </summary>
        public IActionResult ProcessdetailsdUpdate(string data1)
        {
            try
            {
                // Because the flag is a static member and not per-user session state, setting it
                // to "Ram" here affects the check in every later request, not only this user's.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions options = new CookieOptions();
                        // Set the expiration date to yesterday to delete the cookie immediately
                        options.Expires = DateTime.Now.AddDays(-1);
                        // Delete the cookie by appending it to the response with the modified options
                        Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception ex)
                    {
                        // The rethrow only reaches the empty outer catch, so a failure while
                        // logging out falls through and the action goes on to store data1 instead.
                        throw;
                    }
                }
            }
            catch
            {

            }
            try
            {
                // Any exception from writing the session value becomes a 400 response, and no
                // redirect happens.
                HttpContext.Session.SetString("AutoPatientDischargeupdate", data1);
            }
            catch
            {
                return BadRequest();
            }
            return RedirectToAction("DischargeUpdateProcess");
        }

        /// <summary>
        /// Uses the same "AutoPatientDischarge" key as Processdetailsd but redirects to
        /// DischargeIndex, so whichever of the two ran last decides the stored value.
        /// </summary>
        public IActionResult ProcessdetailsdM(string data1)
        {
            try
            {
                // Same logout check as the other actions: an empty or "Ram" flag expires the
                // cookie, clears the session and ends at Home/Login.
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions options = new CookieOptions();
                        // Set the expiration date to yesterday to delete the cookie immediately
                        options.Expires = DateTime.Now.AddDays(-1);
                        // Delete the cookie by appending it to the response with the modified options
                        Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception ex)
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
                // Overwrites any earlier value under this key in the current session.
                HttpContext.Session.SetString("AutoPatientDischarge", data1);
            }
            catch
            {
                return BadRequest();
            }
            return RedirectToAction("DischargeIndex");
        }

        /// <summary>
        /// Stores data1 under "AutoPatientDischarge" and redirects to DischargeProcess, following
        /// the same gate-then-store order as the two actions above.
        /// </summary>
        public IActionResult Processdetailsd(string data1)
        {
            try
            {
                if (Global.sessionstatusactiveandclose == "" || Global.sessionstatusactiveandclose == "Ram")
                {
                    try
                    {
                        CookieOptions options = new CookieOptions();
                        // Set the expiration date to yesterday to delete the cookie immediately
                        options.Expires = DateTime.Now.AddDays(-1);
                        // Delete the cookie by appending it to the response with the modified options
                        Response.Cookies.Append("EventChannel", "", options);
                        Global.sessionstatusactiveandclose = "Ram";
                        // The session is cleared after the flag is set, so a later call still
                        // finds "Ram" and takes the login path again.
                        HttpContext.Session.Clear();
                        return RedirectToAction("Login", "Home");
                    }
                    catch (Exception ex)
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
                // Returning BadRequest here skips the redirect, so DischargeProcess is reached
                // only after the value has been stored.
                return BadRequest();
            }
            return RedirectToAction("DischargeProcess");
        }
    }
}
