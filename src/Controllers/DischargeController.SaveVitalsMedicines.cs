/*
 * Saves a patient's discharge examination vitals and discharge medicines, and serves two
 * autocomplete lookups for the discharge form. Each of the two save actions takes a JSON list of
 * Dischargeprocess rows. While handling the first item it deletes the patient's existing rows in
 * its table, then inserts one row per item, so a call replaces the saved set rather than adding to
 * it. The medicine save also turns each medicine and dosage text into an id from its master table,
 * adding a master row first when none matches. AutoComplete queries an external terminology search
 * service, while AutoCompletemedicinefillrecord searches the local medicine master by name prefix.
 */
using System.Data;
using HtmltoPDF;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class DischargeController : Controller
    {
        /// <summary>
        /// Replaces the discharge examination rows for a patient with the posted list. Each item
        /// supplies a checkup name in dropdownvitaldetailsd and a result in txtvitalresultvalues.
        /// An empty list runs no SQL at all, so existing rows are kept, and the empty list is
        /// echoed back.
        /// </summary>
        public async Task<JsonResult> Insertvitalname([FromBody] List<Dischargeprocess> customers)
        {

            string Entrydate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString(); ;
            string Entrytime = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            string patientid = "";


            // One connection is shared by every command in the loop. It is reopened before each
            // statement and closed after it, so it never stays open between items.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            SqlCommand cmdnew;
            SqlConnection connsnew = new SqlConnection(connectionString);
            int i = 0;
            var txtvitalNamefinralvalues = "";
            var txtvitalresultvalues = "";
            {


                // The loop index k drives both the per-item values and the first-item delete
                // below, so the delete happens once per call, before any insert.
                for (int k = 0; k < customers.Count; k++)
                {


                    string dropdownvitaldetailsd = customers[k].dropdownvitaldetailsd.ToString();

                    try
                    {
                        txtvitalNamefinralvalues = customers[k].txtvitalNamefinralvalues.ToString();
                    }
                    catch
                    {

                    }
                    if (txtvitalNamefinralvalues == "")
                    {
                        txtvitalNamefinralvalues = "";
                    }

                    try
                    {
                        // A null result becomes an empty string, and an empty result is still
                        // inserted. Only the literal "0" is filtered out below.
                        txtvitalresultvalues = customers[k].txtvitalresultvalues?.ToString() ?? "";
                    }
                    catch
                    {

                    }
                    if (txtvitalresultvalues == "")
                    { txtvitalresultvalues = ""; }



                    try
                    {
                        patientid = customers[i].patientmasterid.ToString();
                    }


                    catch
                    {

                    }
                    if (patientid == "")
                    {
                        patientid = "";
                    }

                    // Runs only for the first item, clearing all rows for the patient before the
                    // inserts. A failure here is swallowed, so the inserts still run and could add
                    // to the old rows.
                    if (k == 0)
                    {
                        try
                        {

                            var strdialysisConsentsdelete = "delete from tbldischagetonexaminationdetails where patientid=@patientid";
                            cmdnew = new SqlCommand(strdialysisConsentsdelete, connsnew);
                            cmdnew.Parameters.AddWithValue("@patientid", patientid);

                            // State 0 is ConnectionState.Closed, so Open is called only when the
                            // connection is not already open. Calling Open on an open
                            // SqlConnection would throw.
                            if (connsnew.State == 0)
                            {
                                connsnew.Open();
                            }
                            cmdnew.ExecuteNonQuery();
                            connsnew.Close();

                        }
                        catch
                        {

                        }
                    }
                    // A result of exactly "0" means that vital is not saved. For example, three
                    // items with results "72", "0" and "" produce two rows, for "72" and "".
                    if (txtvitalresultvalues != "0")
                    {
                        {



                            var strdialysisConsents1 = "insert into tbldischagetonexaminationdetails (checkup,resulat,patientid,FinancialYear,Status1) values(@checkup,@resulat,@patientid,@FinancialYear,@Status1)";
                            cmdnew = new SqlCommand(strdialysisConsents1, connsnew);
                            cmdnew.Parameters.AddWithValue("@checkup", dropdownvitaldetailsd);
                            cmdnew.Parameters.AddWithValue("@resulat", txtvitalresultvalues);
                            cmdnew.Parameters.AddWithValue("@patientid", patientid);
                            // FinancialYear and Status1 come from process-wide Global values, the
                            // active session and the current user id, not from the request. Every
                            // row inserted in one call gets the same pair.
                            cmdnew.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                            cmdnew.Parameters.AddWithValue("@Status1", Convert.ToString(Global.usermasterid) ?? "");


                            if (connsnew.State == 0)
                            {
                                connsnew.Open();
                            }
                            cmdnew.ExecuteNonQuery();
                            connsnew.Close();

                        }

                    }





                }


            }

            // Returns the posted list unchanged. The caller gets no ids or row counts back.
            return Json(customers);

        }
        /// <summary>
        /// Replaces the discharge medicine rows for a patient. For each posted item it resolves a
        /// medicine id and a dosage id, adding master rows when needed, then inserts one
        /// tbldischagetmedicicaldetails row. The delete happens only while handling the first item,
        /// so an empty list changes nothing.
        /// </summary>
        public async Task<JsonResult> Insertmedicinedetailsffinal([FromBody] List<Dischargeprocess> customers)
        {
            string Entrydate = String.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString(); ;
            string Entrytime = String.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            string patientid = "";
            var selectquery = "";
            SqlCommand cmdnew = null;
            string connectionString1 = _configuration.GetConnectionString("DatabaseConnection");
            SqlConnection connsnew = new SqlConnection(connectionString1);

            int i = 0;

            {


                for (int k = 0; k < customers.Count; k++)
                {
                    try
                    {
                        // The patient id is read per item, but only the value from the first item
                        // is used for the delete.
                        patientid = customers[k].patientmasterid.ToString();
                    }
                    catch
                    {

                    }
                    if (patientid == "")
                    {
                        patientid = "";
                    }

                    if (k == 0)
                    {
                        try
                        {
                            selectquery = "delete from tbldischagetmedicicaldetails where patientid=@patientid";
                            cmdnew = new SqlCommand(selectquery, connsnew);
                            cmdnew.Parameters.AddWithValue("@patientid", patientid);
                            if (connsnew.State == 0)
                            {
                                connsnew.Open();
                            }
                            cmdnew.ExecuteNonQuery();
                            connsnew.Close();
                        }
                        catch
                        {

                        }
                    }
                    try
                    {
                        var txtDurationdetailsd = "";
                        var medicinename = "";
                        var medicinecode = "";
                        var medicinecombination = "";
                        try
                        {
                            // The full text, dash included, is kept as the combinerecord. The
                            // master lookup matches on both this and the split-out name.
                            medicinecombination = customers[k].txtmedicienmastename.ToString();
                        }
                        catch
                        {

                        }
                        try
                        {
                            // Splits "name-code" text on '-'. For example, "Paracetamol-123" gives
                            // name "Paracetamol" and code "123". For "A-B-C" the name is "A" and
                            // the code "B", and the rest is dropped. This is the same "term-id"
                            // shape that AutoComplete returns in ph.
                            string[] medicineparts = customers[k].txtmedicienmastename.ToString().Split('-');
                            medicinename = medicineparts[0];
                            medicinecode = medicineparts.Length > 1 ? medicineparts[1] : "";
                        }
                        catch
                        {

                        }
                        // With no dash there is no code, so the whole text becomes the medicine
                        // name. Then "Paracetamol" gives name "Paracetamol", code "" and
                        // combination "Paracetamol".
                        if (medicinecode == "")
                        {
                            try
                            {
                                medicinename = customers[k].txtmedicienmastename.ToString();
                            }
                            catch
                            {

                            }
                        }
                        var medicineid = "";
                        // Only active masters (Status '0') with the same name and combination
                        // count as a match. SqlDataAdapter.Fill leaves an already open connection
                        // open, so the next statements can reuse it.
                        selectquery = "select id from medicinemaster where Medicinename=@Medicinename and Status='0'  and combinerecord=@combinerecord";
                        if (connsnew.State == 0)
                        { connsnew.Open(); }
                        cmdnew = new SqlCommand(selectquery, connsnew);
                        cmdnew.Parameters.AddWithValue("@Medicinename", medicinename);
                        cmdnew.Parameters.AddWithValue("@combinerecord", medicinecombination);
                        DataSet dsforrequestdcns = new DataSet();
                        SqlDataAdapter adpreqdr = new SqlDataAdapter(cmdnew);
                        adpreqdr.Fill(dsforrequestdcns);
                        // No match, so a master row is added with Remark '1' and Status3 '1', and
                        // with the split code stored in abdmstcode. Any error in the insert is
                        // swallowed and the re-select below still runs.
                        if (dsforrequestdcns == null || dsforrequestdcns.Tables[0].Rows.Count == 0)
                        {
                            try
                            {
                                selectquery = "insert into medicinemaster (Medicinename,Remark,Status3,abdmstcode,combinerecord) values(@Medicinename,'1','1',@abdmstcode,@combinerecord)";
                                cmdnew = new SqlCommand(selectquery, connsnew);
                                cmdnew.Parameters.AddWithValue("@Medicinename", medicinename);
                                cmdnew.Parameters.AddWithValue("@abdmstcode", medicinecode);
                                cmdnew.Parameters.AddWithValue("@combinerecord", medicinecombination);
                                if (connsnew.State == 0)
                                { connsnew.Open(); }
                                cmdnew.ExecuteNonQuery();
                                connsnew.Close();
                            }
                            catch
                            {

                            }
                            try
                            {

                                // Reads the id back with the same filter. If no active row
                                // matches, for example because the new row did not get Status '0',
                                // the exception is swallowed and medicineid stays "".
                                selectquery = "select id from medicinemaster where Medicinename=@Medicinename and Status='0'   and combinerecord=@combinerecord";
                                if (connsnew.State == 0)
                                { connsnew.Open(); }
                                cmdnew = new SqlCommand(selectquery, connsnew);
                                cmdnew.Parameters.AddWithValue("@Medicinename", medicinename);
                                cmdnew.Parameters.AddWithValue("@combinerecord", medicinecombination);
                                DataSet dsforrequestdcns1 = new DataSet();
                                SqlDataAdapter adpreqdr1 = new SqlDataAdapter(cmdnew);
                                adpreqdr1.Fill(dsforrequestdcns1);
                                medicineid = dsforrequestdcns1.Tables[0].Rows[0]["id"].ToString();


                            }
                            catch
                            {

                            }
                        }
                        else
                        {
                            // When several active masters match, the first row returned is used.
                            medicineid = dsforrequestdcns.Tables[0].Rows[0]["id"].ToString();

                        }


                        var txtdosagedetailsd = "";
                        try
                        {
                            txtdosagedetailsd = customers[k].txtdosagedetailsd.ToString();
                        }
                        catch
                        {

                        }
                        var disady = "";
                        {
                            // Dosage text is resolved to a tbldosage id the same way. This block
                            // has no local try, so a failure here goes to the outer catch and
                            // stops the whole request.
                            selectquery = "select id,noofdosage,Status1,Status2,Status3,Status4 from tbldosage where status='0' and Dosage=@Dosage";
                            if (connsnew.State == 0)
                            { connsnew.Open(); }
                            cmdnew = new SqlCommand(selectquery, connsnew);
                            cmdnew.Parameters.AddWithValue("@Dosage", txtdosagedetailsd);
                            DataSet dsforrequestdcnsdosage = new DataSet();
                            SqlDataAdapter adpreqdrdosage = new SqlDataAdapter(cmdnew);
                            adpreqdrdosage.Fill(dsforrequestdcnsdosage);
                            // A new dosage is inserted with noofdosage and Status1 to Status4 all
                            // set to '0', then read back by the same Dosage text to get its id.
                            if (dsforrequestdcnsdosage == null || dsforrequestdcnsdosage.Tables[0].Rows.Count == 0)
                            {
                                selectquery = "insert into tbldosage (Dosage,noofdosage,Status1,Status2,Status3,Status4) values(@Dosage,'0','0','0','0','0')";
                                cmdnew = new SqlCommand(selectquery, connsnew);
                                cmdnew.Parameters.AddWithValue("@Dosage", txtdosagedetailsd);
                                if (connsnew.State == 0)
                                {
                                    connsnew.Open();
                                }
                                cmdnew.ExecuteNonQuery();
                                connsnew.Close();
                                selectquery = "select id from tbldosage where status='0' and Dosage=@Dosage";
                                if (connsnew.State == 0)
                                { connsnew.Open(); }
                                cmdnew = new SqlCommand(selectquery, connsnew);
                                cmdnew.Parameters.AddWithValue("@Dosage", txtdosagedetailsd);
                                DataSet dsforrequestdcnsiii = new DataSet();
                                SqlDataAdapter adpreqdriii = new SqlDataAdapter(cmdnew);
                                adpreqdriii.Fill(dsforrequestdcnsiii);
                                disady = dsforrequestdcnsiii.Tables[0].Rows[0]["id"].ToString();
                            }
                            else
                            {
                                disady = dsforrequestdcnsdosage.Tables[0].Rows[0]["id"].ToString();
                            }
                        }
                        // Duration, route and frequency are optional. A missing value leaves the
                        // field as "", which is what gets stored.
                        try
                        {
                            txtDurationdetailsd = customers[k].txtDurationdetailsd.ToString();
                        }
                        catch
                        {

                        }
                        var txtroutedetails = "";
                        try
                        {
                            txtroutedetails = customers[k].txtroutedetails.ToString();
                        }
                        catch
                        {
                        }

                        var txtfrequencydetailsd = "";
                        try
                        {
                            txtfrequencydetailsd = customers[k].txtfrequencydetailsd.ToString();
                        }
                        catch
                        {
                        }


                        // Duration is stored in Status7, route in Status5 and frequency in
                        // Status6, while Status1 holds the current user id. Readers of this table
                        // must use the same column mapping.
                        selectquery = "insert into tbldischagetmedicicaldetails (medicineid,Disageid,patientid,FinancialYear,Status7,Status1,Status5,Status6) values(@medicineid,@Disageid,@patientid,@FinancialYear,@Status7,@Status1,@Status5,@Status6)";
                        cmdnew = new SqlCommand(selectquery, connsnew);
                        cmdnew.Parameters.AddWithValue("@medicineid", medicineid);
                        cmdnew.Parameters.AddWithValue("@Disageid", disady);
                        cmdnew.Parameters.AddWithValue("@patientid", patientid);
                        cmdnew.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                        cmdnew.Parameters.AddWithValue("@Status7", txtDurationdetailsd);
                        cmdnew.Parameters.AddWithValue("@Status1", Convert.ToString(Global.usermasterid) ?? "");
                        cmdnew.Parameters.AddWithValue("@Status5", txtroutedetails);
                        cmdnew.Parameters.AddWithValue("@Status6", txtfrequencydetailsd);


                        if (connsnew.State == 0)
                        {
                            connsnew.Open();
                        }
                        cmdnew.ExecuteNonQuery();
                        connsnew.Close();

                    }
                    catch
                    {
                        connsnew.Close();
                        throw;
                    }

                }


            }

            return Json(customers);

        }

        /// <summary>
        /// Search-as-you-type for clinical terms. The remote service is called only when prefix1 is
        /// longer than three characters. Otherwise an empty list is returned, so short input makes
        /// no network call.
        /// </summary>
        [HttpGet]
        public JsonResult AutoComplete(string prefix, string prefix1)
        {
            string TIMEINSECOND = prefix1.ToString();

            List<OPDPriscriptionController.ConceptItem> conceptItems = new List<OPDPriscriptionController.ConceptItem>();
            List<SelectListItem> stateList = new List<SelectListItem>();


            // The length check is on prefix1, but the search text sent to the service is prefix.
            if (TIMEINSECOND.Length > 3)
            {
                string response = "";
                // Runs the async HTTP call on the thread pool and blocks this synchronous action
                // until it returns.
                Task<string> task = Task.Run(async () =>
                {
                    string result = await SendHttpRequestAsyncalternetverifyopd(prefix, "encryptiondsedd");
                    return result;
                });

                // Wait for the task to complete and retrieve the result
                task.Wait();
                response = task.Result;
                // A non-success response leaves the string empty, and deserializing it yields
                // null. It then falls back to an empty list instead of failing.
                conceptItems = JsonConvert.DeserializeObject<List<OPDPriscriptionController.ConceptItem>>(response) ?? new List<OPDPriscriptionController.ConceptItem>();

            }
            // Each concept becomes a list item with its term as text and its conceptId as value.
            stateList = conceptItems.Select(c => new SelectListItem
            {
                Value = c.conceptId,
                Text = c.term
            }).ToList();
            // The display string joins term and id with a dash. For example, term "Fever" with id
            // "123" gives ph "Fever-123" and mm "123". Insertmedicinedetailsffinal later splits
            // this text back on '-'.
            var Particularss = stateList.Select(N => new
            {
                ph = N.Text + "-" + N.Value,
                mm = N.Value
            }).ToList();
            return Json(Particularss);

        }
        /// <summary>
        /// Sends one GET to the terminology search service and returns the raw JSON body, or ""
        /// when the status is not a success.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncalternetverifyopd(string aadhaarno, string encryptiondsedd)
        {

            string json = "";
            // The search text is URL-escaped, with null treated as "", and appended to the
            // configured base address. The fixed query options ask for active concepts and at most
            // 10 results.
            var url = Global.terminologysearchapiworkglobal + Uri.EscapeDataString(aadhaarno ?? "") + "&state=active&semantictag=all&acceptability=all&groupbyconcept=false&returnlimit=10";

            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                HttpResponseMessage httpresponseData = await client.GetAsync(url);

                if (httpresponseData.IsSuccessStatusCode)
                {
                    json = await httpresponseData.Content.ReadAsStringAsync();
                }
            }

            return json;
        }
        /// <summary>
        /// Suggests medicine names from the local medicinemaster whose name starts with prefix.
        /// prefix1 is not used.
        /// </summary>
        [HttpGet]
        public JsonResult AutoCompletemedicinefillrecord(string prefix, string prefix1)
        {

            List<SelectListItem> stateList = new List<SelectListItem>();

            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                var query = "";

                {
                    // The inner join returns only medicines whose Remark matches a Feature_Id, and
                    // DISTINCT applies to the whole selected row. So two master rows with the same
                    // name but different ids are both returned.
                    query = "select distinct t.id,t.Medicinename as 'Medicinename',(Case When t.Remark='1' then 'None' else t1.Feature_name end) as  'Remark',t.Remark as 'FID','0' as 'ST' from medicinemaster t join medicinefeature_master t1 on (t.Remark=t1.Feature_Id) where t.Status='0'  and t.Medicinename like @prefix + '%'";
                }



                using (SqlCommand cmd = new SqlCommand(query))
                {

                    cmd.Connection = con;
                    // A null prefix becomes "", so the pattern is just '%' and every active
                    // medicine that passes the join is returned.
                    cmd.Parameters.AddWithValue("@prefix", prefix ?? "");
                    if (con.State == 0)
                    {
                        con.Open();
                    }
                    using (SqlDataReader sdr = cmd.ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            // Text and Value are both the medicine name, so the client gets the
                            // name and never the id.
                            stateList.Add(new SelectListItem { Text = sdr["Medicinename"].ToString(), Value = sdr["Medicinename"].ToString() });
                        }
                    }
                    con.Close();
                }
            }
            // Shapes the result like AutoComplete's, with ph and mm fields, but here both fields
            // carry the same name.
            var files = stateList.Select(N => new
            {
                ph = N.Text,
                mm = N.Value
            }).ToList();
            return Json(files);

        }
    }

}
