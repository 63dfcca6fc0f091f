/*
 * Runs one patient's care-context link and record transfer from a single blocking controller call,
 * then leaves the outcome in controller and Global fields. A link token for the ABHA address is
 * reused from a200abdmlinktoken while its validmonth has not passed; otherwise a new one is
 * requested, read back from the callback endpoint, stored, stamped with a new validity and put in
 * the session. After the link request is accepted, the method polls the Callbacks table for a
 * health-information request, and if none arrives it first answers the newest notify callback and
 * waits again. The consent id, transaction id, push URL and key material from the matched callback
 * go into controller fields, which the async senders read instead of taking them as arguments.
 * Each sender reports its outcome as a status string rather than throwing, and the final result
 * lands in prescriptionfinaltypeuploadstatusdone.
 */
#pragma warning disable

using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using Newtonsoft.Json;
using WebApplication1.Models;
using System.Text.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using System.Net;
namespace WebApplication1.Controllers
{
    public partial class UploadController : Controller
    {
		/// <summary>
		/// Returns nothing; the outcome is written to prescriptionfinaltypeuploadstatusdone and to
		/// several controller and Global fields. Every remote call is run through Task.Run and
		/// Wait, so the calling request thread stays blocked through the polling: the first wait
		/// alone lasts up to about 35 seconds, and the fallback can add up to 60 more, plus HTTP
		/// time. Most database and JSON failures are swallowed by empty catch blocks, so the method
		/// carries on with whatever fields were already set.
		/// </summary>
		public void LinkContextenctPriscription(string abhanumber11, string abhaaddress, string Priscriptiontypedetaikls)
		{
            string replce = "1";
            SqlCommand cmd;
            // One connection is opened here and shared by every select, insert, update and delete
            // below; the using block closes it on every exit path, including the return inside the
            // try.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using (SqlConnection callbackconsset = new SqlConnection(connectionString))
            {
                callbackconsset.Open();
                string getcurrentdate = "{0:yyyy-MM-dd}";
                DateTime currentdatetime = DateTime.Now;
                // ToShortTimeString keeps only the time of day, and DateTime.Parse of a time-only
                // string fills in today's date, so currentdate is today's date as yyyy-MM-dd.
                // Because the select uses >=, a token whose validmonth equals today still counts
                // as valid.
                string currentdate = String.Format(getcurrentdate, DateTime.Parse(currentdatetime.ToShortTimeString())).ToString();
                try
                {
                    // Matches on address and number together, while the later read-back and update
                    // key only on the address; a row for this address with a different number is
                    // not reused here, but it can still be the newest row read back below.
                    string queryToToken = "select linktoken from a200abdmlinktoken where abhaaddress=@abhaaddress and abhanumber=@abhanumber  and validmonth>=@validmonth";
                    // State 0 is ConnectionState.Closed. The connection was opened just above, so
                    // this and the later reopen checks only matter if it has closed in between.
                    if (callbackconsset.State == 0)
                    {
                        callbackconsset.Open();
                    }
                    cmd = new SqlCommand(queryToToken, callbackconsset);
                    cmd.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                    cmd.Parameters.AddWithValue("@abhanumber", abhanumber11.ToString());
                    cmd.Parameters.AddWithValue("@validmonth", currentdate);
                    SqlDataAdapter ab = new SqlDataAdapter(cmd);
                    DataSet rt = new DataSet();
                    ab.Fill(rt);
                    // No stored token still valid today triggers a new one: the patient details in
                    // the controller's fields are sent, and the newest stored token for this address is
                    // read back afterwards.
                    if (rt == null || rt.Tables[0].Rows.Count == 0)
                    {
                        replce= "0";
                        string gendernameisd = "";
                        // Any value other than exactly "Male" is sent as "F", including null,
                        // empty or a different casing. The gender, name and year are read from
                        // controller fields, so those fields must hold this patient's details when
                        // the method runs.
                        if (gendrfirst== "Male")
                        {
                            gendernameisd = "M";
                        }
                        else
                        {
                            gendernameisd = "F";
                        }
                        string abdmaddress= abhaaddress;

                        try
                        {
                            try
                            {
                                System.Threading.Tasks.Task<string> task111 = System.Threading.Tasks.Task.Run(async () => await SendHttpRequestAsyncLinkContextenctlinktokengenrate(abhanumber11, abdmaddress, namefirst, gendernameisd, yeardfirst));
                                task111.Wait();
                                string statusdd = task111.Result;
                                // An empty result is treated the same as "Accepted", so the
                                // callback inbox and the table are still read when the sender
                                // returned no status.
                                if (statusdd == "Accepted" || statusdd=="")
                                {
                                    // The link token comes back in the on-generate-token callback, the
                                    // latest one in the callback inbox; it is stored for the select below.
                                    try
                                    {
                                        JObject tokencallback = JObject.Parse(new HttpClient().GetStringAsync(Global.callbackurlstatic).Result);
                                        // The callback is stored only if it has a linkToken and
                                        // its abhaAddress equals this address exactly, so a token
                                        // for another patient that is sitting in the inbox is
                                        // ignored.
                                        if (tokencallback["linkToken"] != null && tokencallback["abhaAddress"]?.ToString() == abhaaddress)
                                        {
                                            // The insert leaves validmonth unset; the update below
                                            // stamps it once the row has been read back.
                                            cmd = new SqlCommand("insert into a200abdmlinktoken (linktoken,abhaaddress,abhanumber) values(@linktoken,@abhaaddress,@abhanumber)", callbackconsset);
                                            cmd.Parameters.AddWithValue("@linktoken", tokencallback["linkToken"].ToString());
                                            cmd.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                                            cmd.Parameters.AddWithValue("@abhanumber", abhanumber11.ToString());
                                            cmd.ExecuteNonQuery();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    // Reads every token row for the address, newest first, and
                                    // uses row 0, so a token that was just inserted wins. If the
                                    // insert was skipped, an older row for the address is picked
                                    // up instead, even one whose validmonth has passed.
                                    string queryToToken1 = "select linktoken from a200abdmlinktoken where abhaaddress=@abhaaddress  order by id desc";
                                    string gettokendetails = "";
                                    cmd = new SqlCommand(queryToToken1, callbackconsset);
                                    cmd.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                                    if (callbackconsset.State == 0)
                                    {
                                        callbackconsset.Open();
                                    }
                                    SqlDataAdapter rtv = new SqlDataAdapter(cmd);
                                    DataSet abv = new DataSet();
                                    rtv.Fill(abv);
                                    if (abv != null && abv.Tables[0].Rows.Count != 0)
                                    {
                                        string valueslinktoken = abv.Tables[0].Rows[0]["linktoken"].ToString();
                                        // validmonthlinktoken is a count of months added to now.
                                        // For example, with 6 the validmonth written below is
                                        // today plus six months as yyyy-MM-dd, and the select at
                                        // the top keeps reusing this token up to and including
                                        // that date.
                                        var validityminutes = Global.validmonthlinktoken;
                                        getcurrentdate = "{0:yyyy-MM-dd}";
                                        DateTime dateTime1 = DateTime.Now;
                                        dateTime1 = dateTime1.AddMonths(validityminutes);
                                        string validmonths = String.Format(getcurrentdate, DateTime.Parse(dateTime1.ToShortDateString())).ToString();

                                        // Later requests of this user read the token from the
                                        // session.
                                        HttpContext.Session.SetString("XtokenSessionmastername", valueslinktoken.ToString());

                                        try
                                        {
                                            // There is no id in the where clause, so every row for
                                            // this address, older tokens included, gets the new
                                            // validity, number and patient details. Afterwards the
                                            // select at the top can match several rows and takes
                                            // whichever comes first, since it has no order by.
                                            string updatedetails = "update a200abdmlinktoken set abhanumber=@abhanumber,validmonth=@validmonth,namepatient=@namepatient,gendername=@gendername,years=@years where abhaaddress=@abhaaddress";
                                            cmd = new SqlCommand(updatedetails, callbackconsset);
                                            cmd.Parameters.AddWithValue("@abhanumber", abhanumber11.ToString());
                                            cmd.Parameters.AddWithValue("@validmonth", validmonths);
                                            cmd.Parameters.AddWithValue("@namepatient", Convert.ToString(namefirst) ?? "");
                                            cmd.Parameters.AddWithValue("@gendername", gendernameisd);
                                            cmd.Parameters.AddWithValue("@years", Convert.ToString(yeardfirst) ?? "");
                                            cmd.Parameters.AddWithValue("@abhaaddress", abhaaddress.ToString());
                                            if (callbackconsset.State == 0)
                                            {
                                                callbackconsset.Open();
                                            }
                                            cmd.ExecuteNonQuery();
                                        }
                                        catch
                                        {

                                        }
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
                    else
                    {
                        // Reuse path: the first row that matches address, number and validity goes
                        // into the session. The query has no order by, so when several rows are
                        // valid the database decides which one is used.
                        HttpContext.Session.SetString("XtokenSessionmastername", rt.Tables[0].Rows[0]["linktoken"].ToString());
                    }
                }
                catch
                {

                }

				string status = "";
				string finaltypes = "", Xfinaltypes="", xfinaltprescription = "", heathrecrodrequestapi = "", Yesnodoneinvoice = "No";

                    try
                    {
                        // The link request is sent even when the token step above failed, because
                        // all of that step's errors are caught. It carries the controller field
                        // thisabdmnumbercheckactulacontextnodd together with the prescription type
                        // passed in.
                        System.Threading.Tasks.Task<string> task = System.Threading.Tasks.Task.Run(async () => await SendHttpRequestAsyncLinkContextenctPriscription(abhanumber11, abhaaddress, thisabdmnumbercheckactulacontextnodd.ToString(), Priscriptiontypedetaikls));
                        task.Wait();
                        status = task.Result;
                        // Contains is used rather than equality, so any result string holding
                        // "Accepted" counts. Any other result, including an "Error: ..." text, is
                        // replaced by the fixed 400 message at the end.
                        if (status.Contains("Accepted"))
                        {
                            string recordstatus = "No";
                            DateTime starttime = DateTime.Now;
                            int count = 0;
                            // The loop waits 3 seconds and then queries, for as long as less than
                            // 35 seconds have passed. The time check comes before the sleep, so
                            // passes start at about 0, 3, ..., 33 seconds and the last query runs
                            // near 36 seconds. That gives about twelve looks at the table, the
                            // first one only after 3 seconds.
                            while ((DateTime.Now - starttime).TotalSeconds < 35)
                            {

                                Thread.Sleep(3000);

                                count++;

                                string EventTypeids = "";
                                string EventDataids = "";

                                try
                                {
                                    // Reads every unprocessed (status '0')
                                    // health-information-request callback for this hospital id,
                                    // newest first. Rows are neither marked nor removed here, so
                                    // the same rows come back on each pass until the delete
                                    // further down.
                                    string queryToToken = "select EventType,EventData,ReceivedAt from Callbacks where status='0' and callname='hip/healthinformationrequest' and hospitalid=@hospitalid  order by id desc";
                                    cmd = new SqlCommand(queryToToken, callbackconsset);
                                    cmd.Parameters.AddWithValue("@hospitalid", Convert.ToString(Global.xhipmasteid) ?? "");
                                    if (callbackconsset.State == 0)
                                    {
                                        callbackconsset.Open();
                                    }
                                    SqlDataAdapter sdih = new SqlDataAdapter(cmd);
                                    DataSet dtdd = new DataSet();
                                    sdih.Fill(dtdd);
                                    if (dtdd == null || dtdd.Tables[0].Rows.Count == 0)
                                    {
                                        recordstatus = "No";
                                    }
                                    else
                                    {
                                        for (int j = 0; j < dtdd.Tables[0].Rows.Count; j++)
                                        {
                                            try
                                            {
                                                EventTypeids = dtdd.Tables[0].Rows[j]["EventType"].ToString().Trim();
                                                // The consent-request field is set from each row
                                                // before that row's JSON is checked, so a row that
                                                // fails is overwritten by the next one. After the
                                                // break it holds the EventType of the row that was
                                                // used.
                                                receivephrbundaleconsentrequestidsecomndmaste = EventTypeids;
                                                EventDataids = dtdd.Tables[0].Rows[j]["EventData"].ToString().Trim();
                                                try
                                                {
                                                    JObject jsonObject = JObject.Parse(EventDataids);

                                                    // Indexing a missing key yields null, and ToString
                                                    // on that null reference throws. A row lacking
                                                    // transactionId, or any of the hiRequest paths
                                                    // below, is therefore skipped by the inner catch and
                                                    // the next, older row is tried. A row that fails
                                                    // partway may already have set the transaction or
                                                    // consent field; the next row overwrites it.
                                                    var Transactionidids = ((object)jsonObject["transactionId"]).ToString();

                                                    if (Transactionidids != null)
                                                    {
                                                        receivephrbundaleTransactionmaster = Transactionidids;
                                                        var dataPushUrliids = ((object)jsonObject["hiRequest"]["consent"]["id"]).ToString();
                                                        RamConsentid = dataPushUrliids;
                                                        var dataPushUrliid = ((object)jsonObject["hiRequest"]["dataPushUrl"]).ToString();
                                                        var keyValueids = ((object)jsonObject["hiRequest"]["keyMaterial"]["dhPublicKey"]["keyValue"]).ToString();
                                                        var nonceids = ((object)jsonObject["hiRequest"]["keyMaterial"]["nonce"]).ToString();
                                                        string expiryids = ((object)jsonObject["hiRequest"]["keyMaterial"]["dhPublicKey"]["expiry"]).ToString();
                                                        // The key expiry is parsed and rewritten in the
                                                        // yyyy-MM-ddTHH:mm:ss.fffZ layout. An expiry that
                                                        // does not parse skips the row, the same as a
                                                        // missing key.
                                                        string formattedTimestampids = String.Format("{0:yyyy-MM-ddTHH:mm:ss.fffZ}", DateTime.Parse(expiryids.ToString())).ToString();

                                                        // Only these controller fields, together with the
                                                        // transaction, consent and request-id fields set
                                                        // above, outlive the loop; the locals are discarded
                                                        // on each pass.
                                                        receivetimestampafterworkingdatapush = formattedTimestampids;
                                                        receivephrbundaleapiworkglobal = dataPushUrliid;
                                                        receivephrbundalereceivepublkicapiworkglobal = keyValueids;
                                                        receivephrbundaleReceivnnonceapiworkglobal = nonceids;

                                                        recordstatus = "Receive FHIR Bundale Record";
                                                        // This break leaves only the row loop; the
                                                        // recordstatus check after the loop is what ends the
                                                        // polling.
                                                        break;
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
                                    }
                                }
                                catch
                                {

                                }


                                if (recordstatus == "Receive FHIR Bundale Record")
                                {
                                    break;
                                }

                            }
                            if (recordstatus == "Receive FHIR Bundale Record")
                            {
                                // The matched row's EventType and transactionId are passed on, and
                                // only a result containing "OK" leads any further.
                                System.Threading.Tasks.Task<string> task33 = System.Threading.Tasks.Task.Run(async () => await SendHttpRequestAsyncLinkonrequestrecroddContextenct(receivephrbundaleconsentrequestidsecomndmaste, receivephrbundaleTransactionmaster));

                                task33.Wait();
                                string test2 = task33.Result;
                                if (test2.Contains("OK"))
                                {
                                    // The value is stored in a Global field, so this "Yes" is
                                    // visible to every request in the process, not only this
                                    // patient's.
                                    Global.checkglobalstatusdoneornot = "Yes";

                                    // The consent reference comes from the field
                                    // receivephrbundalereceiveconsentrefrencedetisld, which this
                                    // method never sets. The final sender returns "Record Not
                                    // Upload" when that field is empty.
                                    System.Threading.Tasks.Task<string> task34 = System.Threading.Tasks.Task.Run(async () => await secondconferAsyncLinkContextenct(receivephrbundaleTransactionmaster, receivephrbundalereceiveconsentrefrencedetisld));

                                    task34.Wait();
                                    string test3 = task34.Result;

                                    if (test3.Contains("OK"))
                                    {
                                        // Runs the transfer report twice; the second pass
                                        // overwrites finaltypes with "Ready Record For Upload"
                                        // whatever the first pass returned, so only
                                        // prescriptionfinaltypeuploadstatusdone keeps the
                                        // success mark.
                                        for (int i = 0; i < 2; i++)
                                        {
                                            // Each pass posts a TRANSFERRED notification with a
                                            // fresh REQUEST-ID, so the report is sent twice, and
                                            // the second pass runs after the delete below. The
                                            // sender does not read its first argument.
                                            System.Threading.Tasks.Task<string> task11 = System.Threading.Tasks.Task.Run(async () => await FInalsendasynclinkcontextenctrecrod(Global.receivephrbundaleReceivnrequesrtmasteid, receivephrbundaleTransactionmaster));

                                            task11.Wait();
                                            string test1 = task11.Result;
                                            if (test1.Contains("Accepted"))
                                            {
                                                finaltypes = "Record UPload Successfully";
                                                prescriptionfinaltypeuploadstatusdone = "FinalYes";
                                            }
                                            finaltypes = "Ready Record For Upload";
                                            try
                                            {
                                                // The delete has no hospital or status filter, so it
                                                // clears these three callback kinds for every
                                                // hospital. It runs on both passes, and its failures
                                                // are ignored.
                                                using (SqlCommand commands = new SqlCommand("delete  from Callbacks  where (callname='on_carecontext' or callname='hip/notify' or callname='hip/healthinformationrequest')", callbackconsset))
                                                {
                                                    commands.ExecuteNonQuery();
                                                }
                                            }
                                            catch
                                            {

                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // This is the fallback when no health-information request arrived
                                // within the first wait: the newest notify callback is answered
                                // first, then a longer wait for the request follows.
                                string status111 = "";
                                string cinformationids = "";
                                // Uses the same hospital and status filter as the poll above, but
                                // is read only once, with no waiting.
                                string queryToToken = "select EventType,EventData,ReceivedAt from Callbacks where status='0' and callname='hip/notify' and hospitalid=@hospitalid order by id desc";
                                cmd = new SqlCommand(queryToToken, callbackconsset);
                                cmd.Parameters.AddWithValue("@hospitalid", Convert.ToString(Global.xhipmasteid) ?? "");
                                if (callbackconsset.State == 0)
                                {
                                    callbackconsset.Open();
                                }
                                SqlDataAdapter sdih = new SqlDataAdapter(cmd);
                                DataSet dtdd = new DataSet();
                                sdih.Fill(dtdd);
                                if (dtdd == null || dtdd.Tables[0].Rows.Count == 0)
                                {
                                    // With no notify row, the method reaches the return without
                                    // any upload and leaves prescriptionfinaltypeuploadstatusdone
                                    // unchanged.
                                    recordstatus = "No";
                                }
                                else
                                {
                                    // Only the newest notify row is used; GetProperty throws if
                                    // "notification" or "consentId" is missing, and because this
                                    // part is outside an inner try, the outer catch ends the whole
                                    // upload and records the error as the status.
                                    string EventType = dtdd.Tables[0].Rows[0]["EventType"].ToString().Trim();
                                    string EventData = dtdd.Tables[0].Rows[0]["EventData"].ToString().Trim();
                                    // Parse the outer JSON
                                    JsonDocument doc = JsonDocument.Parse(EventData);
                                    // Access the "notification" object
                                    var consentId = doc.RootElement.GetProperty("notification").GetProperty("consentId").GetString();

                                    // The notify row's EventType is sent as the request id of the
                                    // acknowledgement.
                                    RamRequestid = EventType;
                                    RamConsentid = consentId;
                                    try
                                    {
                                        // Ramcarecontextid is passed as the third argument, but
                                        // the acknowledgement body built by this sender uses only
                                        // the request id and the consent id. The sender also
                                        // refreshes the access token first, and any exception from
                                        // that refresh is swallowed by the empty catch below.
                                        System.Threading.Tasks.Task<string> taskss = System.Threading.Tasks.Task.Run(async () => await SendHttpRequestAsyncLinkContextenct(RamRequestid, RamConsentid,Ramcarecontextid));

                                        taskss.Wait();
                                        status111 = taskss.Result;
                                        // This is an exact match, unlike the Contains checks
                                        // elsewhere. The sender returns the literal "Accepted"
                                        // only on a 202 reply.
                                        if (status111 == "Accepted")
                                        {
                                            DateTime starttimeids = DateTime.Now;
                                            int countids = 0;
                                            // Same loop shape as the first poll, but bounded at 60
                                            // seconds: about twenty queries, the first one 3
                                            // seconds after the acknowledgement.
                                            while ((DateTime.Now - starttimeids).TotalSeconds < 60)
                                            {

                                                Thread.Sleep(3000);

                                                countids++;

                                                cinformationids = "";
                                                queryToToken = "select EventType,EventData,ReceivedAt from Callbacks where status='0' and callname='hip/healthinformationrequest' and hospitalid=@hospitalid order by id desc";
                                                cmd = new SqlCommand(queryToToken, callbackconsset);
                                                cmd.Parameters.AddWithValue("@hospitalid", Convert.ToString(Global.xhipmasteid) ?? "");
                                                if (callbackconsset.State == 0)
                                                {
                                                    callbackconsset.Open();
                                                }
                                                sdih = new SqlDataAdapter(cmd);
                                                dtdd = new DataSet();
                                                sdih.Fill(dtdd);
                                                if (dtdd == null || dtdd.Tables[0].Rows.Count == 0)
                                                {
                                                    recordstatus = "No";
                                                }
                                                else
                                                {
                                                    for (int j = 0; j < dtdd.Tables[0].Rows.Count; j++)
                                                    {
                                                        try
                                                        {
                                                            // EventType is reused for the request row here,
                                                            // overwriting the notify row's value; RamRequestid
                                                            // still keeps the notify value.
                                                            EventType = dtdd.Tables[0].Rows[j]["EventType"].ToString().Trim();
                                                            receivephrbundaleconsentrequestidsecomndmaste = EventType;
                                                            string EventDataids = dtdd.Tables[0].Rows[j]["EventData"].ToString().Trim();
                                                            try
                                                            {
                                                                JObject jsonObject = JObject.Parse(EventDataids);

                                                                var Transactionidids = ((object)jsonObject["transactionId"]).ToString();

                                                                if (Transactionidids != null)
                                                                {
                                                                    receivephrbundaleTransactionmaster = Transactionidids;
                                                                    var dataPushUrliids = ((object)jsonObject["hiRequest"]["consent"]["id"]).ToString();
                                                                    // RamConsentid is replaced by the request row's
                                                                    // consent id, which is the consent id the final
                                                                    // sender puts into its notification.
                                                                    RamConsentid = dataPushUrliids;
                                                                    var dataPushUrliid = ((object)jsonObject["hiRequest"]["dataPushUrl"]).ToString();
                                                                    var keyValueids = ((object)jsonObject["hiRequest"]["keyMaterial"]["dhPublicKey"]["keyValue"]).ToString();
                                                                    var nonceids = ((object)jsonObject["hiRequest"]["keyMaterial"]["nonce"]).ToString();
                                                                    string expiryids = ((object)jsonObject["hiRequest"]["keyMaterial"]["dhPublicKey"]["expiry"]).ToString();
                                                                    string formattedTimestampids = String.Format("{0:yyyy-MM-ddTHH:mm:ss.fffZ}", DateTime.Parse(expiryids.ToString())).ToString();

                                                                    receivetimestampafterworkingdatapush = formattedTimestampids;
                                                                    receivephrbundaleapiworkglobal = dataPushUrliid;
                                                                    receivephrbundalereceivepublkicapiworkglobal = keyValueids;
                                                                    receivephrbundaleReceivnnonceapiworkglobal = nonceids;

                                                                    recordstatus = "Receive FHIR Bundale Record";
                                                                    break;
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
                                                }


                                                if (recordstatus == "Receive FHIR Bundale Record")
                                                {
                                                    break;
                                                }

                                            }

                                        }
                                    }
                                    catch
                                    {

                                    }

                                    // This check sits outside the catch around the
                                    // acknowledgement. If that step threw, recordstatus still
                                    // holds its value from the first wait, so no upload follows.
                                    if (recordstatus == "Receive FHIR Bundale Record")
                                    {
                                        System.Threading.Tasks.Task<string> task33 = System.Threading.Tasks.Task.Run(async () => await SendHttpRequestAsyncLinkonrequestrecroddContextenct(receivephrbundaleconsentrequestidsecomndmaste, receivephrbundaleTransactionmaster));

                                        task33.Wait();
                                        string test2 = task33.Result;
                                        if (test2.Contains("OK"))
                                        {
                                            Global.checkglobalstatusdoneornot = "Yes";

                                            System.Threading.Tasks.Task<string> task34 = System.Threading.Tasks.Task.Run(async () => await secondconferAsyncLinkContextenct(receivephrbundaleTransactionmaster, receivephrbundalereceiveconsentrefrencedetisld));

                                            task34.Wait();
                                            string test3 = task34.Result;

                                            if (test3.Contains("OK"))
                                            {
                                                // Same two-pass report as the first branch;
                                                // finaltypes always ends as "Ready Record For
                                                // Upload", and only the flag field carries the
                                                // "FinalYes" outcome.
                                                for (int i = 0; i < 2; i++)
                                                {
                                                    // Same arguments as the first branch's passes; the
                                                    // transaction field now comes from the request row
                                                    // found in the second wait.
                                                    System.Threading.Tasks.Task<string> task11 = System.Threading.Tasks.Task.Run(async () => await FInalsendasynclinkcontextenctrecrod(Global.receivephrbundaleReceivnrequesrtmasteid, receivephrbundaleTransactionmaster));

                                                    task11.Wait();
                                                    string test1 = task11.Result;
                                                    if (test1.Contains("Accepted"))
                                                    {
                                                        finaltypes = "Record UPload Successfully";
                                                        prescriptionfinaltypeuploadstatusdone = "FinalYes";
                                                    }
                                                    finaltypes = "Ready Record For Upload";
                                                    try
                                                    {
                                                        using (SqlCommand commands = new SqlCommand("delete  from Callbacks  where (callname='on_carecontext' or callname='hip/notify' or callname='hip/healthinformationrequest')", callbackconsset))
                                                        {
                                                            commands.ExecuteNonQuery();
                                                        }
                                                    }
                                                    catch
                                                    {

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A link result without "Accepted" is stored as this fixed 400 text,
                            // whatever the sender actually returned.
                            prescriptionfinaltypeuploadstatusdone = "Error: Response status code does not indicate success: 400 (Bad Request).";
                        }
                      
                        // Returning inside the try ends the method right after one attempt;
                        // exceptions from any step above are caught below and recorded as the
                        // status.
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Failures inside the Task.Run lambdas reach this catch wrapped in
                        // AggregateException by Wait, so the stored text is that wrapper's
                        // message.
                        prescriptionfinaltypeuploadstatusdone = "Error: " + ex.Message;
                    }
            }
		}


        
        #region sendfinalreconcrsd check
        /// <summary>
        /// Posts one TRANSFERRED health-information notification for the current consent and
        /// transaction, and returns "Accepted" on a 202 reply. It returns "Record Not Upload" when
        /// the consent-reference field is exactly empty, "" when Global.Sessionmastername is empty
        /// or the reply has any other status, and "Error: " plus the message when the send throws.
        /// The first parameter is never read. The consent id comes from RamConsentid and the bearer
        /// token from Global.Sessionmastername, so both must already be set.
        /// </summary>
        private  async Task<string> FInalsendasynclinkcontextenctrecrod(string carecontenxtesdd,string receivephrbundaleTransactionmaster)
        {
            string responcontddd = "";
            // Only an empty string takes this branch; a null reference field goes on to the send.
            if(receivephrbundalereceiveconsentrefrencedetisld=="")
            {
                responcontddd = "Record Not Upload";
            }
            else
            {
                try
                {
                    // Only "" is excluded, so a null token also passes this test.
                    if (Global.Sessionmastername != "")
                    {
                        Sessiontokevalues = Global.Sessionmastername;
                        Dictionary<string, string> dictResp = new Dictionary<string, string>();
                        string url = Global.Finalsendhipandhurndaleapiworkglobal;
                        using (HttpClient client = new HttpClient())
                        {
                            var cordics = new[] {
                             new {
                        // Reports a single care context as DELIVERED, using the patient reference
                        // kept in the controller's field.
                        careContextReference = finalabdpatientmasteridseocndvalues,
                        hiStatus = "DELIVERED",
                        description = "care context DELIVERED"
                            }
                        };

                            // The notification marks the session TRANSFERRED for the Global HIP id
                            // and lists the single DELIVERED entry above as its status. doneAt is
                            // UTC time with a literal Z.
                            var dataTokenS = new
                            {
                                notification = new
                                {
                                    consentId = RamConsentid,
                                    transactionId = receivephrbundaleTransactionmaster,
                                    doneAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                                    notifier = new
                                    {
                                        type = "HIP",
                                        id = Global.xhipmasteid
                                    },
                                    statusNotification = new
                                    {
                                        sessionStatus = "TRANSFERRED",
                                        hipId = Global.xhipmasteid,
                                        statusResponses = cordics
                                    }
                                }

                            };

                            // Set the headers
                            client.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                            // A new GUID is made on every call, so the caller's two passes send
                            // different request ids.
                            client.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                            client.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                            var jsonMessageToken = Newtonsoft.Json.JsonConvert.SerializeObject(dataTokenS);

                            var contentToken = new StringContent(jsonMessageToken, Encoding.UTF8, "application/json");
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            var responToken = await client.PostAsync(url, contentToken);
                            // Only 202 counts as success. A 200 or any other code leaves the
                            // result empty, and the caller's Contains("Accepted") check then
                            // fails.
                            if (responToken.StatusCode == HttpStatusCode.Accepted)
                            {
                                string resultToken = await responToken.Content.ReadAsStringAsync();
                                // HttpStatusCode.Accepted.ToString() is "Accepted", which is the
                                // text the caller looks for.
                                responcontddd = responToken.StatusCode.ToString();
                            }
                            else
                            {
                                dictResp.Add("Error Code:", responToken.StatusCode.ToString());
                                dictResp.Add("Erro: ", responToken.ReasonPhrase);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    return "Error: " + ex.Message;
                }
            }
            return  responcontddd ;
        }

		/// <summary>
		/// Refreshes the access token, then posts an acknowledgement holding the consent id and the
		/// given request id to Global.receiveconsentapiworkglobal. It returns "Accepted" on a 202
		/// reply, "" on any other reply or when no token is known, and "Error: " plus the message
		/// when building or sending throws. The third parameter is not used in the body.
		/// </summary>
		private async Task<string> SendHttpRequestAsyncLinkContextenct(string requestiddd,string consendtidid,string carecontenxtesdd)
		{
			string responcontddd = "";
            // The token call is waited on before the try below, so an exception from it reaches
            // the caller wrapped in AggregateException instead of becoming an "Error: " return.
            Task<string> task = Task.Run(async () => await GetAccessAsync());
            task.Wait();
            string test = task.Result;
            // This is a plain substring test on the raw response text. When it fails, the token
            // already in Global.Sessionmastername from an earlier call is used unchanged.
            if (test.Contains("accessToken"))
            {
                // Parse the JSON data
                JObject getkeysvalues = JObject.Parse(test);
                // Retrieve the required values
                string valueslinktoken = ((object)getkeysvalues["accessToken"]).ToString();
                // The token is kept in a Global field, so every later request in the process
                // shares it until the next refresh.
                Global.Sessionmastername = valueslinktoken;
                Sessiontokevalues = valueslinktoken;
                string validityminutes = ((object)getkeysvalues["expiresIn"]).ToString();
            }

            try
			{
				if (Global.Sessionmastername != "")
				{
					Sessiontokevalues = Global.Sessionmastername;
					
					Dictionary<string, string> dictResp = new Dictionary<string, string>();
                    string url = Global.receiveconsentapiworkglobal;

                    HttpClient client = new HttpClient();
                    var data = new
                    {
                        acknowledgement = new
                        {
                            status = "ok",
                            consentId = consendtidid
                        },
                        resp = new
                        {
                            requestId = requestiddd
                        }
                    };

                    var jsonMessage = JsonConvert.SerializeObject(data);
                    var request = new HttpRequestMessage(HttpMethod.Post, url);
                    // The headers go on the request message itself, which lets GenerateCurlCommand
                    // below see them; the final sender sets its headers as client defaults
                    // instead.
                    request.Headers.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                    request.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                    request.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Sessiontokevalues);
                    request.Content = new StringContent(jsonMessage, Encoding.UTF8, "application/json");

                    // Reading the StringContent to build the curl text does not consume it, so
                    // SendAsync still sends the full body.
                    string curlss = await GenerateCurlCommand(request);

                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var respons = await client.SendAsync(request);
                    if (respons.StatusCode == HttpStatusCode.Accepted)
                    {
                        string result = await respons.Content.ReadAsStringAsync();
                        responcontddd = respons.StatusCode.ToString();
						// Overwrites the status name with the same literal "Accepted", which the
						// caller compares with ==.
						responcontddd = "Accepted";
                    }
                    else
                    {
                        dictResp.Add("Error Code:", respons.StatusCode.ToString());
                        dictResp.Add("Erro: ", respons.ReasonPhrase);
                    }
                }
			}
			catch (Exception ex)
			{
				return "Error: " + ex.Message;
			}
			return responcontddd;
		}
        #endregion

        #region gettokendetails
        /// <summary>
        /// Builds a one-line curl command from a request: the method, the quoted URI, then request
        /// headers and content headers as -H options, with each value of a multi-valued header
        /// getting its own -H, and finally the body as -d. Double quotes in the body are
        /// backslash-escaped so it fits in the quoted -d argument; no other characters are escaped.
        /// A null, empty or whitespace-only body is left out. For example, the body {"status":"ok"}
        /// becomes -d "{\"status\":\"ok\"}".
        /// </summary>
        public static async Task<string> GenerateCurlCommand(HttpRequestMessage request)
        {
            var curl = new StringBuilder();
            curl.Append("curl");
            curl.Append($" -X {request.Method}");
            curl.Append($" \"{request.RequestUri}\"");

            // headers
            foreach (var header in request.Headers)
                foreach (var value in header.Value)
                    curl.Append($" -H \"{header.Key}: {value}\"");

            // Content headers such as Content-Type belong to request.Content rather than
            // request.Headers, so they need this second loop. For the StringContent built above,
            // it adds Content-Type: application/json; charset=utf-8.
            if (request.Content != null)
            {
                // content‑level headers
                foreach (var header in request.Content.Headers)
                    foreach (var value in header.Value)
                        curl.Append($" -H \"{header.Key}: {value}\"");

                string body = await request.Content.ReadAsStringAsync();
                if (!string.IsNullOrWhiteSpace(body))
                {
                    body = body.Replace("\"", "\\\"");
                    curl.Append($" -d \"{body}\"");
                }
            }

            return curl.ToString();
        }

		#endregion
	}
}
