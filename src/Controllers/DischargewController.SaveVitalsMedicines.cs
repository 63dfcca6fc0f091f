/*
 * Saves a patient's discharge examination results and discharge medicines to SQL Server from JSON
 * lists posted by the client, and serves medicine-name suggestions for an autocomplete box. Both
 * save actions replace rather than append: on the first list element they delete the patient's
 * existing rows in the target table, then insert one row per element, so a resubmission overwrites
 * the earlier set. The medicine save also resolves each medicine name and dosage text to ids in
 * medicinemaster and tbldosage, inserting a master row first when none matches. Each action
 * creates one connection from the "DatabaseConnection" string and reopens it as needed between
 * commands, with no transaction around the delete and the inserts. The active session and user id
 * come from the shared Global values and are stored with every inserted row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;
using ActionResult = Microsoft.AspNetCore.Mvc.ActionResult;
using Controller = Microsoft.AspNetCore.Mvc.Controller;
using WebApplication1;
using WebApplication1.Models;
using System.Net.Http;
using Microsoft.AspNetCore.DataProtection.KeyManagement;
using System.Text.Json.Nodes;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

using SelectListItem = Microsoft.AspNetCore.Mvc.Rendering.SelectListItem;
#nullable disable

namespace WebApplication1.Controllers
{
    public partial class DischargewController : Controller
    {
        /// <summary>
        /// Replaces the examination results of one patient: each element supplies a checkup id and
        /// a result. An empty list deletes nothing and returns an empty array, and in every case
        /// the posted list is echoed back as JSON unchanged.
        /// </summary>
        public async Task<Microsoft.AspNetCore.Mvc.JsonResult> Insertvitalname([FromBody] List<Dischargeprocess> customers)
        {

            string date12 = String.Format("{0:" + "yyyy-MM-dd" + "}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string time12 = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();

            string patientmasterid = "";
            string constr = _configuration.GetConnectionString("DatabaseConnection");
            SqlCommand cmd;
            SqlConnection con = new SqlConnection(constr);

            // This index never changes, so the patient id is always taken from the first element
            // and every row in one request is saved under that patient.
            int vvv = 0;

            // Declared outside the loop, so when reading an element's value throws, the value from
            // the previous element is kept rather than reset.
            string shnew12 = "";
            string shnew122 = "";
            for (int i = 0; i < customers.Count; i++)
            {
                
                // There is no try here: an element with a null checkup id throws and ends the
                // request, possibly after earlier rows were already deleted or inserted.
                string varvitalcheckupsid = customers[i].dropdownvitaldetailsd.ToString();
             
                try
                {
                    shnew12 = customers[i].txtvitalNamefinralvalues.ToString();
                }
                catch
                {
                }
                if (shnew12 == "")
                {
                    shnew12 = "";
                }
                try
                {
                    // A null result becomes "" through the null-conditional, so it is inserted as
                    // an empty result rather than skipped.
                    shnew122 = customers[i].txtvitalresultvalues?.ToString() ?? "";
                }
                catch
                {
                }
                if (shnew122 == "")
                {
                    shnew122 = "";
                }
                try
                {
                    patientmasterid = customers[vvv].patientmasterid.ToString();
                }
                catch
                {
                }


                if (patientmasterid == "")
                {
                    patientmasterid = "";
                }



                // Deleting once, before the first insert, is what turns the request into a full
                // replacement; a failed delete is swallowed and the inserts still run, leaving old
                // and new rows side by side.
                if (i == 0)

                {

                    try
                    {
                        string sel5 = "delete from tbldischagetonexaminationdetails where patientid=@patientid";
                        cmd = new SqlCommand(sel5, con);
                        cmd.Parameters.AddWithValue("@patientid", patientmasterid);
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd.ExecuteNonQuery();
                        con.Close();

                    }
                    catch
                    {
                    }
                }

                // Only a result of exactly "0" is not stored; for example results "37.2", "0" and
                // "" insert two rows, the empty one included.
                if (shnew122 != "0")
                {

                   
                    string query22 = "";
                    query22 = "insert into tbldischagetonexaminationdetails (checkup,resulat,patientid,FinancialYear,Status1) values(@checkup,@resulat,@patientid,@FinancialYear,@Status1)";
                    cmd = new SqlCommand(query22, con);
                    cmd.Parameters.AddWithValue("@checkup", varvitalcheckupsid);
                    cmd.Parameters.AddWithValue("@resulat", shnew122);
                    cmd.Parameters.AddWithValue("@patientid", patientmasterid);
                    // FinancialYear holds the active session and Status1 the id of the user who
                    // saved the row.
                    cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                    cmd.Parameters.AddWithValue("@Status1", Global.usermasterid + "");
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    // Unlike the delete, insert failures are not caught and propagate to the
                    // caller, leaving rows already inserted in place.
                    cmd.ExecuteNonQuery();

                    con.Close();


                }

            }

            return Json(customers);
        }


        /// <summary>
        /// Replaces a patient's discharge medicine list: each element names a medicine and a dosage
        /// by text, plus duration, route and frequency, which are stored as given. Unlike the
        /// vitals save, the patient id is read from each element, and if reading it fails the
        /// previous element's id is reused.
        /// </summary>
        public async Task<Microsoft.AspNetCore.Mvc.JsonResult> Insertmedicinedetailsffinal([FromBody] List<Dischargeprocess> customers)
        {
            string date12 = String.Format("{0:" + "yyyy-MM-dd" + "}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            string time12 = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            string patientmasterid = "";
            SqlCommand cmd;
            string constr = _configuration.GetConnectionString("DatabaseConnection");
            SqlConnection con = new SqlConnection(constr);

            for (int i = 0; i < customers.Count; i++)
            {
                string query22 = "";
                try
                {
                    patientmasterid = customers[i].patientmasterid.ToString();
                }
                catch
                {
                }
                if (patientmasterid == "")
                {
                    patientmasterid = "";
                }

                // The old medicine rows are removed once, before the first insert, and a failed
                // delete is ignored.
                if (i == 0)

                {

                    try
                    {
                        string sel5 = "delete from tbldischagetmedicicaldetails where patientid=@patientid";
                        cmd = new SqlCommand(sel5, con);
                        cmd.Parameters.AddWithValue("@patientid", patientmasterid);
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd.ExecuteNonQuery();
                        con.Close();

                    }
                    catch
                    {
                    }
                }









                // Any failure inside this block closes the connection and rethrows, so the
                // remaining elements are not saved while earlier inserts and the delete stay
                // committed.
                try
                {


                    string txtdurationnamemasterdetails = "";
                    string examinationnames = "";
                    try
                    {
                        examinationnames = customers[i].txtmedicienmastename.ToString();
                    }
                    catch
                    {
                    }

                    string examinationmasterid = "";
                    // Only master rows with Status '0' count as a match; the name comparison
                    // follows the column's collation.
                    query22 = "select id from medicinemaster where Medicinename=@Medicinename and Status='0'";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query22, con);
                    cmd.Parameters.AddWithValue("@Medicinename", examinationnames);
                    // The connection was opened before Fill, so Fill leaves it open; it stays open
                    // across the following lookups until the detail insert closes it.
                    DataSet dv = new DataSet();
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dv);
                    // Unknown medicine names are added to the master on the fly with Remark '1',
                    // which the autocomplete query below shows as 'None'.
                    if (dv == null || dv.Tables[0].Rows.Count == 0)
                    {

                        // Both the insert and the re-select swallow errors; if the new row cannot
                        // be found again, the medicine id stays "" and the detail row is still
                        // inserted with it.
                        try
                        {

                            query22 = "insert into medicinemaster (Medicinename,Remark,Status3) values(@Medicinename,'1','1')";
                            cmd = new SqlCommand(query22, con);
                            cmd.Parameters.AddWithValue("@Medicinename", examinationnames);
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd.ExecuteNonQuery();
                            con.Close();

                        }
                        catch
                        {
                        }
                        try
                        {
                            query22 = "select id from medicinemaster where Medicinename=@Medicinename and Status='0'";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            cmd = new SqlCommand(query22, con);
                            cmd.Parameters.AddWithValue("@Medicinename", examinationnames);
                            DataSet kv3 = new DataSet();
                            SqlDataAdapter kv3da = new SqlDataAdapter(cmd);
                            kv3da.Fill(kv3);
                            examinationmasterid = kv3.Tables[0].Rows[0]["id"].ToString();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        examinationmasterid = dv.Tables[0].Rows[0]["id"].ToString();
                    }
                    string txtnoofdosagess = "";
                    try
                    {
                        txtnoofdosagess = customers[i].txtdosagedetailsd.ToString();
                    }
                    catch
                    {
                    }



                    string examinationmasterid123 = "";

                    // Same find-or-create step for the dosage text, but without inner try blocks:
                    // a failure here, such as the re-select returning no row, goes to the outer
                    // catch and stops the request.
                    query22 = "select id,noofdosage,Status1,Status2,Status3,Status4 from tbldosage where status='0' and Dosage=@Dosage";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(query22, con);
                    cmd.Parameters.AddWithValue("@Dosage", txtnoofdosagess);
                    DataSet dv1 = new DataSet();
                    SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                    da1.Fill(dv1);

                    // New dosages get noofdosage and all four status columns set to '0'.
                    if (dv1 == null || dv1.Tables[0].Rows.Count == 0)
                    {

                        query22 = "insert into tbldosage (Dosage,noofdosage,Status1,Status2,Status3,Status4) values(@Dosage,'0','0','0','0','0')";
                        cmd = new SqlCommand(query22, con);
                        cmd.Parameters.AddWithValue("@Dosage", txtnoofdosagess);
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd.ExecuteNonQuery();
                        con.Close();
                        query22 = "select id from tbldosage where status='0' and Dosage=@Dosage";
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd = new SqlCommand(query22, con);
                        cmd.Parameters.AddWithValue("@Dosage", txtnoofdosagess);
                        DataSet kv31 = new DataSet();
                        SqlDataAdapter kv3da1 = new SqlDataAdapter(cmd);
                        kv3da1.Fill(kv31);
                        examinationmasterid123 = kv31.Tables[0].Rows[0]["id"].ToString();


                    }
                    else
                    {
                        examinationmasterid123 = dv1.Tables[0].Rows[0]["id"].ToString();
                    }



                    try
                    {

                        txtdurationnamemasterdetails = customers[i].txtDurationdetailsd.ToString();
                    }
                    catch
                    {
                    }



                    string examinationmasterid12 = "";
                    try
                    {
                        examinationmasterid12 = customers[i].txtroutedetails.ToString();
                    }
                    catch
                    {
                    }
                    string txtroutedetailsmasterdetails1 = "";
                    try
                    {
                        txtroutedetailsmasterdetails1 = customers[i].txtfrequencydetailsd.ToString();
                    }
                    catch
                    {
                    }

                    // Duration goes into Status7, route into Status5 and frequency into Status6;
                    // the medicine and dosage are stored by id, not by text.
                    query22 = "insert into tbldischagetmedicicaldetails (medicineid,Disageid,patientid,FinancialYear,Status7,Status1,Status5,Status6) values(@medicineid,@Disageid,@patientid,@FinancialYear,@Status7,@Status1,@Status5,@Status6)";
                    cmd = new SqlCommand(query22, con);
                    cmd.Parameters.AddWithValue("@medicineid", examinationmasterid);
                    cmd.Parameters.AddWithValue("@Disageid", examinationmasterid123);
                    cmd.Parameters.AddWithValue("@patientid", patientmasterid);
                    cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                    cmd.Parameters.AddWithValue("@Status7", txtdurationnamemasterdetails);
                    cmd.Parameters.AddWithValue("@Status1", Global.usermasterid + "");
                    cmd.Parameters.AddWithValue("@Status5", examinationmasterid12);
                    cmd.Parameters.AddWithValue("@Status6", txtroutedetailsmasterdetails1);
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd.ExecuteNonQuery();
                    con.Close();

                }
                catch
                {
                    // Closing before rethrowing releases the connection left open by the failed
                    // command; the exception still reaches the caller.
                    con.Close();
                    throw;
                }

            }

            return Json(customers);
        }
        /// <summary>
        /// Suggests medicine names starting with the typed prefix, for example "Para" matching
        /// "Paracetamol", as a JSON array.
        /// </summary>
        [HttpGet]
        public Microsoft.AspNetCore.Mvc.JsonResult AutoCompletemedicinefillrecord(string prefix, string prefix1)
        {
            List<SelectListItem> customers = new List<SelectListItem>();
            string constr = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(constr))
            {
                string query = "";

                // The inner join keeps only medicines whose Remark matches a Feature_Id in
                // medicinefeature_master, so a medicine whose Remark has no feature row never
                // appears. Characters such as % or _ in the prefix act as LIKE wildcards.
                query = "select distinct t.id,t.Medicinename as 'Medicinename',(Case When t.Remark='1' then 'None' else t1.Feature_name end) as  'Remark',t.Remark as 'FID','0' as 'ST' from medicinemaster t join medicinefeature_master t1 on (t.Remark=t1.Feature_Id) where t.Status='0'  and t.Medicinename like @prefix + '%'";




                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    // A null prefix becomes "", so the pattern is just '%' and every joined
                    // medicine with Status '0' is returned.
                    cmd.Parameters.AddWithValue("@prefix", prefix ?? "");
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {

                            // Only the name is used, as both text and value; DISTINCT also covers
                            // the id, so two ids with the same name give two identical entries.
                            customers.Add(new SelectListItem { Text = sdr["Medicinename"].ToString(), Value = sdr["Medicinename"].ToString() });
                        }
                    }
                    con.Close();
                }
            }
            // Projects to plain Text/Value pairs so the JSON carries just these two fields per
            // suggestion.
            var result = customers.Select(N => new { N.Text, N.Value }).ToList();
            return Json(result);
        }
    }


}
