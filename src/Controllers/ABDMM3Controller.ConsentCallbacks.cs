/*
 * Polls the Callbacks table for callbacks about one consent request and writes the outcome to the
 * consent-request and access tables. ReceivedRequest makes up to 120 passes. Each pass first takes
 * permission dates and hiTypes from the newest matching notification. It then walks the
 * unprocessed callbacks through one of three paths: a granted notification with care contexts, a
 * consentRequestId notification that drives blocking gateway calls and a nested poll for the
 * consent callback, or a DENIED status. The flags int1, int2 and checkm end the loops, and a
 * fallback exchange may run before the action redirects to Index.
 */
using Microsoft.AspNetCore.Mvc;
using HtmltoPDF;
using System;
using WebApplication1.Models;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace WebApplication1.Controllers
{
    public partial class ABDMM3Controller : Controller
    {
        /// <summary>
        /// data1 is the consent request id. Each callback's EventData is matched against it with a
        /// substring test, and it is the consentid key for the a19abhanumberconsentrequest and
        /// a19abhanumberconsentrequestfirst updates and for the abdmtblaccessuhid rows. date1,
        /// date2 and date3 are copied onto every helper controller the method creates. abhaautoid
        /// is written, as text, only by the granted-notification insert. The action blocks the
        /// request thread on every gateway call and every database poll until a flag or a loop
        /// bound ends it.
        /// </summary>
        public IActionResult ReceivedRequest(string data1, string date1, string date2, string date3, int abhaautoid)
        {
            // callquavirixservice is a separate instance of this controller that carries
            // request-level values: date1 to date3, abhaaddress, consentRequestId and
            // Requestmasteidkd. It receives the PostResponseByGatewaysdiyd, ...iydff and ...iydf
            // calls in the fallback after the polling loop, so these fields must be filled before
            // that point. The session lookup further down reads HttpContext from the instance
            // handling the request, not from this helper.
            ABDMM3Controller callquavirixservice = new ABDMM3Controller();
            callquavirixservice.date1 = date1;
            callquavirixservice.date2 = date2;
            callquavirixservice.date3 = date3;
            // requestid holds the same text as data1 and is used throughout. It is the substring
            // every callback row must contain to be handled, the @consentid key when
            // a19abhanumberconsentrequest and its ...first table are updated, and the consentid
            // written to abdmtblaccessuhid. A null data1 throws here, before any try block, so the
            // action fails before it opens a connection or runs any query.
            string requestid = data1.ToString();
            // The int parameter is turned into text once, here, for the @abhaautoid parameter of
            // the granted-notification insert into abdmtblaccessuhid. No other statement in the
            // method reads it.
            string abhaautoidd = abhaautoid.ToString();
            // Requestmasteidkd is set only when a granted notification's care contexts are read,
            // and the fallback after the loop runs only when it is not empty. Starting from ""
            // keeps the fallback off unless that path got at least as far as the consentDetail id.
            // The helper's consentRequestId is overwritten from the Request-Id of every scanned
            // row.
            callquavirixservice.Requestmasteidkd = "";
            callquavirixservice.consentRequestId = "";
            // sqlcmd is reassigned before every statement, and each parameter set is added to the
            // fresh command, so no parameters carry over from an earlier statement. Every command
            // runs on abhaconn except the two selects in the fallback, which use abhaconn1.
            SqlCommand sqlcmd;
            // One connection is opened on first use and reused for every command in the loop. It
            // is disposed when the action returns.
            string conn = _configuration.GetConnectionString("DatabaseConnection");
            // patientm receives notification.status from a granted notification and is written as
            // statusd on a19abhanumberconsentrequest. It is declared outside every loop, so it
            // keeps its last value across rows and passes.
            string patientm = "";
            // This local consentRequestId gets notification.consentId from a granted notification
            // and becomes requestmid in abdmtblaccessuhid. It is separate from
            // callquavirixservice.consentRequestId, which takes the EventType Request-Id instead.
            string consentRequestId = "";
            // checkm moves from "0" to "1" once a care-context insert has been attempted, and to
            // "2" once the granted path has reached its request update. Only "2" stops the outer
            // loop, and it does not block the fallback, which looks only at int1 and int2.
            string checkm = "0";
            // nconsentid holds the Request-Id read from a callback's EventType JSON. It is
            // assigned before the requestid filter, so after a skipped row it holds that row's
            // value until a later row overwrites it. The granted path writes it to the nconsentid
            // column.
            string nconsentid = "";

            using SqlConnection abhaconn = new SqlConnection(conn);

            // contentrec holds the hiTypes as one comma-separated string. It is joined with ", "
            // when it comes from the notification and with "," when it comes from the fallback
            // table. The per-hiType insert splits on ',' and trims each piece, so both forms give
            // the same items: "X, Y" splits into "X" and " Y", and the trim turns the second into
            // "Y". If contentrec is still "", the split gives one empty item and a single insert
            // is attempted with an empty hiType.
            string contentrec = "";
            // patientname is not assigned again anywhere in this method, so every
            // a19abhanumberconsentrequestsecond row written here gets an empty patientname.
            string patientname = "";
            // fromdate, todated and expiredatef hold "yyyy-MM-dd HH:mm:ss" text. In both artefact
            // branches an empty fromdate is the signal to reload the dates from
            // a19abhanumberconsentrequestfirst. They are declared outside the loop, so once a pass
            // sets them later passes keep using them unless the first scan finds a matching
            // notification again and overwrites them.
            string fromdate = "";
            string todated = "";
            string expiredatef = "";
            // abhaaddress starts empty. It is filled from the notification's patient id, or from
            // a19abhanumberconsentrequestfirst in the date fallback, and it is cleared again just
            // before PostResponseByGatewaysdabha is called.
            callquavirixservice.abhaaddress = "";
            // int1 and int2 are completion flags whose only meaningful value is "Belderendone".
            // int1 marks a finished artefact exchange and int2 a recorded denial. Either one ends
            // every loop on the way out and also keeps the fallback exchange after the loop from
            // running.
            string int1 = "0";
            string int2 = "0";



            int xz;
            // Up to 120 passes, run back to back with no wait of their own. The spacing between
            // polls comes only from the time the queries and gateway calls take. A pass ends the
            // loop early when checkm is "2" or either completion flag is set.
            for (xz = 0; xz < 120; xz++)
            {
                // The try encloses the whole first scan, not each row. JObject.Parse throws on an
                // EventData that is not JSON, and a missing hip object or hiTypes array throws
                // further down. Either one abandons the scan for this pass. This query does not
                // filter on status, so a malformed matching row newer than a good one stops the
                // scan at the same point on every pass.
                try
                {
                    // First pass over every callback whose EventData contains "notification",
                    // newest first. It takes the patient id, the permission dates and the hiTypes
                    // from the first row whose JSON has notification.consentDetail.createdAt.
                    // These values feed the per-hiType inserts later on. Only a row that names
                    // this consent request (requestid) is taken, so a callback belonging to a
                    // different request cannot supply them.
                    string bmghj = "select id, EventType,EventData,ReceivedAt from Callbacks where EventData like '%notification%'  order by id desc";
                    sqlcmd = new SqlCommand(bmghj, abhaconn);

                    // State is checked before each use, and Open is called only when the
                    // connection is Closed. After the first Open the connection stays open for the
                    // rest of the action, so later checks normally do nothing.
                    if (abhaconn.State == System.Data.ConnectionState.Closed)
                    {
                        abhaconn.Open();
                    }
                    SqlDataAdapter sqlda1add = new SqlDataAdapter(sqlcmd);
                    DataSet sqlds1add = new DataSet();
                    // Fill runs on the already open connection and leaves it open. The whole
                    // result set is loaded into memory before any row is parsed, so rows that
                    // arrive after this point are seen only on the next pass.
                    sqlda1add.Fill(sqlds1add);
                    if (sqlds1add != null && sqlds1add.Tables[0].Rows.Count != 0)
                    {
                        for (int i = 0; i < sqlds1add.Tables[0].Rows.Count; i++)
                        {
                            // Trim removes surrounding whitespace before parsing. A NULL EventData
                            // becomes "" through DBNull's ToString, and parsing "" throws, which
                            // ends this scan in the same way as any other malformed row.
                            String datadetails = sqlds1add.Tables[0].Rows[i]["EventData"].ToString().Trim();
                            var jsondd = JObject.Parse(datadetails);
                            // The null-conditional chain yields null when notification,
                            // consentDetail or createdAt is absent, so rows without that nesting
                            // are passed over without throwing.
                            var notificationtype = jsondd["notification"]?["consentDetail"]?["createdAt"];
                            // Both tests must hold: createdAt is present and the raw text contains
                            // requestid. The requestid test is a plain substring search over the
                            // whole JSON, so the id may match anywhere in the text, not only in a
                            // particular field.
                            if (notificationtype != null && datadetails.Contains(requestid))
                            {
                                var json = JObject.Parse(datadetails);

                                string status = (string)json["notification"]["status"];

                                string noticeId = (string)json["notification"]["consentId"];

                                // Access createdAt directly from consentDetail
                                string createdAt = (string)json["notification"]["consentDetail"]["createdAt"];
                                // abhaaddress is set before the dates are parsed, so it keeps the
                                // patient id even when a later Parse throws. These indexers are
                                // not null-conditional, so a missing patient object throws and
                                // abandons the scan.
                                callquavirixservice.abhaaddress = (string)json["notification"]["consentDetail"]["patient"]["id"];

                                string patientId = (string)json["notification"]["consentDetail"]["purpose"]["text"];


                                // Dynamically extract dateRange, dataEraseAt
                                var permission = json["notification"]?["consentDetail"]?["permission"];

                                // permission and its parts are read with ?., so a missing
                                // dateRange or dataEraseAt gives null instead of throwing here.
                                // The throw comes at DateTime.Parse, which rejects null. Values
                                // assigned before that point stay: with no "to" value, fromdate is
                                // already set and todated keeps whatever it held before.
                                string fromDate = (string)permission?["dateRange"]?["from"];
                                string toDate = (string)permission?["dateRange"]?["to"];
                                string eraseAt = (string)permission?["dataEraseAt"];
                                // DateTime.Parse adjusts text that carries a UTC designator or an
                                // offset to the server's local time, and the result is formatted
                                // without any zone marker. The stored text therefore depends on
                                // the server's time zone, and the per-hiType insert later shifts
                                // it again by fixed amounts.
                                DateTime values1date = DateTime.Parse(fromDate);
                                fromdate = values1date.ToString("yyyy-MM-dd HH:mm:ss");
                                values1date = DateTime.Parse(toDate);
                                todated = values1date.ToString("yyyy-MM-dd HH:mm:ss");
                                values1date = DateTime.Parse(eraseAt);
                                expiredatef = values1date.ToString("yyyy-MM-dd HH:mm:ss");

                                // Dynamically extract hip info
                                string hipId = (string)json["notification"]["consentDetail"]["hip"]["id"];
                                string hipName = (string)json["notification"]["consentDetail"]["hip"]["name"];
                                string hipType = (string)json["notification"]["consentDetail"]["hip"]["type"];

                                // Extract hiTypes as a List<string>
                                var hiTypes = json["notification"]["consentDetail"]["hiTypes"].Select(x => (string)x).ToList();

                                // Convert hiTypes List<string> into a comma-separated string
                                contentrec = string.Join(", ", hiTypes);

                                // Rows are ordered by id descending, so the break keeps the newest
                                // matching notification, and older ones are not looked at on this
                                // pass.
                                break;
                            }

                        }
                    }
                }
                catch
                {

                }
                // bhgf holds the id of the callback being processed. Every "update Callbacks ...
                // where id=@id" marks that row as handled, so it must be set from
                // the current row before any such update.
                string bhgf = "";



                // Main scan: unprocessed callbacks (status '0') that mention "notification",
                // newest first. Each row is handled by one of three paths: a granted notification
                // carrying "hip", a consentRequestId notification that starts the artefact
                // exchange, or a status-only row checked for DENIED. Rows of other consent
                // requests are skipped.
                string sqlStatementc = "select id, EventType,EventData,ReceivedAt from Callbacks where status='0' and EventData like '%notification%' order by id desc";
                // Unlike the first scan, this query and its Fill are not inside a try. A database
                // error here therefore propagates out of the action instead of being skipped.
                sqlcmd = new SqlCommand(sqlStatementc, abhaconn);
                if (abhaconn.State == System.Data.ConnectionState.Closed)
                {
                    abhaconn.Open();
                }
                SqlDataAdapter sqlda11 = new SqlDataAdapter(sqlcmd);
                DataSet sqlds1 = new DataSet();
                sqlda11.Fill(sqlds1);
                if (sqlds1 != null && sqlds1.Tables[0].Rows.Count != 0)
                {
                    // carections, json2object and notificationtype live outside the row loop.
                    // notificationtype is reset for each matching row. carections is read only
                    // after the same row has set notificationtype to "Yes", so a value left over
                    // from an earlier row is not used.
                    List<CareContext> carections = null;
                    RootObjectCallback json2object = null;
                    string notificationtype = "No";

                    for (int j = 0; j < sqlds1.Tables[0].Rows.Count; j++)
                    {
                        string result = "";
                        // Each row is handled inside its own try, so an exception that escapes the
                        // inner blocks drops the rest of that row, and the loop moves on to the
                        // next one.
                        try
                        {
                            // receivedRequest is a fresh helper for this row. It keeps the row's
                            // Request-Id (Requestmasteidkd111) and, on the consentRequestId path,
                            // conseedndid. Both are read later inside the nested loops,
                            // conseedndid also by the date fallback and the per-hiType inserts.
                            ABDMM3Controller receivedRequest = new ABDMM3Controller();

                            receivedRequest.date1 = date1;
                            receivedRequest.date2 = date2;
                            receivedRequest.date3 = date3;
                            // bhgf takes this row's id before the requestid filter below. A row
                            // that is then skipped still leaves its id in bhgf until another row
                            // replaces it.
                            bhgf = sqlds1.Tables[0].Rows[j]["id"].ToString().Trim();
                            string eventtype = sqlds1.Tables[0].Rows[j]["EventType"].ToString().Trim();
                            // EventType holds JSON text here. JObject.Parse throws on anything
                            // else, and the row catch then skips the row. Request-Id is read with
                            // ?., so an absent key gives null instead of an exception.
                            var jsonObj = JObject.Parse(eventtype);
                            receivedRequest.Requestmasteidkd111 = jsonObj["Request-Id"]?.ToString();
                            nconsentid = receivedRequest.Requestmasteidkd111;
                            // The helper's consentRequestId and nconsentid are overwritten from
                            // every scanned row, whether it matches or not. After the loop they
                            // hold the values of the last row read.
                            callquavirixservice.consentRequestId = receivedRequest.Requestmasteidkd111;
                            string data = sqlds1.Tables[0].Rows[j]["EventData"].ToString().Trim();
                            // A row that does not contain requestid anywhere in its EventData is
                            // left untouched at status '0', so it is read again on every later
                            // pass.
                            if (!data.Contains(requestid)) continue;
                            // Newtonsoft maps the text onto RootObjectCallback for the typed
                            // reads. The JObject form of the same text is used for the
                            // consentRequestId lookup below.
                            json2object = JsonConvert.DeserializeObject<RootObjectCallback>(data);
                            var jsondata1 = JObject.Parse(data);
                            notificationtype = "No";

                            try
                            {
                                // Contains("hip") is a substring test on the raw JSON. Those three
                                // letters anywhere, even inside a longer word or value, select the
                                // granted-notification branch, so only text without them can reach
                                // the consentRequestId branch.
                                if (data.Contains("hip"))
                                {
                                    if (json2object.notification != null)
                                    {
                                        try
                                        {
                                            // careContexts[0] is read first, so a missing or empty
                                            // careContexts list throws before "Yes" is set. If a
                                            // later line in this block throws, notificationtype is
                                            // left holding the care-context reference, which is
                                            // neither "Yes" nor "No", and the row falls through to
                                            // the status check below.
                                            notificationtype = json2object.notification.consentDetail.careContexts[0].careContextReference;
                                            carections = json2object?.notification?.consentDetail?.careContexts;
                                            consentRequestId = json2object.notification.consentId.ToString();
                                            // Requestmasteidkd gets consentDetail.consentId here.
                                            // This is the only place the method sets it, and it is
                                            // what later lets the fallback exchange run.
                                            callquavirixservice.Requestmasteidkd = json2object.notification.consentDetail.consentId;
                                            notificationtype = "Yes";

                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    // A notification without "hip" is examined for
                                    // notification.consentRequestId. When that key is missing,
                                    // nothing in this try acts, and the row goes on to the status
                                    // check.
                                    var consentRequestIdd = jsondata1["notification"]?["consentRequestId"];

                                    // Check if 'consentRequestId' exists at the notification level
                                    if (consentRequestIdd != null)
                                    {
                                        // conseedndid is the consent request the notification is
                                        // for. It is later used as the consent id when reading from
                                        // a19abhanumberconsentrequestfirst and when inserting into
                                        // a19abhanumberconsentrequestsecond.
                                        receivedRequest.conseedndid = consentRequestIdd.ToString();
                                        // Task.Run runs the call on a pool thread, and Wait blocks
                                        // this request until it finishes. A faulted task makes
                                        // Wait throw an AggregateException, which the try around
                                        // this branch absorbs, and the row then goes straight to
                                        // the status check below. result keeps the returned
                                        // string, and only "Accepted" lets the artefact steps run.
                                        var consentmastid = Task.Run(receivedRequest.PostResponseByGatewaysd);
                                        consentmastid.Wait();
                                        result = consentmastid.Result;
                                        // Up to 80 polls for the consent-artefact notification
                                        // that follows the call above. An artefact notification is
                                        // marked handled only by the exchange that completes it. A
                                        // poll after an incomplete exchange therefore sees the
                                        // same row again and repeats its gateway calls.
                                        for (int xd = 0; xd < 80; xd++)
                                        {
                                            try
                                            {
                                                // bhgf is cleared so that a pass which finds no rows
                                                // cannot reuse an older id in a later callback
                                                // update.
                                                bhgf = "";
                                                // This query has no "notification" filter, so every
                                                // unprocessed callback, of any event kind, is read.
                                                // Only rows whose EventData contains requestid go
                                                // further.
                                                string sqlStatement = "select id, EventType,EventData,ReceivedAt from Callbacks where status='0' order by id desc";
                                                sqlcmd = new SqlCommand(sqlStatement, abhaconn);
                                                if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                {
                                                    abhaconn.Open();
                                                }
                                                SqlDataAdapter sqlda1 = new SqlDataAdapter(sqlcmd);
                                                DataSet sqlds = new DataSet();
                                                sqlda1.Fill(sqlds);

                                                if (sqlds != null && sqlds.Tables[0].Rows.Count != 0)
                                                {
                                                    for (int p = 0; p < sqlds.Tables[0].Rows.Count; p++)
                                                    {
                                                        try
                                                        {
                                                            // receivedRequest1 is a new helper for each callback
                                                            // row. It collects the artefact ids
                                                            // (patientReference1) and the joined status text
                                                            // (kdkdkdkdkdkdkkd), and it receives every gateway
                                                            // call in this branch.
                                                            ABDMM3Controller receivedRequest1 = new ABDMM3Controller { date1 = date1, date2 = date2, date3 = date3 };
                                                            bhgf = sqlds.Tables[0].Rows[p]["id"].ToString().Trim();
                                                            // EventType is parsed again. A row whose EventType
                                                            // is not JSON throws here, and the row catch skips
                                                            // it.
                                                            eventtype = sqlds.Tables[0].Rows[p]["EventType"].ToString().Trim();
                                                            jsonObj = JObject.Parse(eventtype);
                                                            // nconsentid and the helper's consentRequestId are
                                                            // set to the Request-Id of the consentRequestId
                                                            // notification (receivedRequest), not to this row's.
                                                            nconsentid = receivedRequest.Requestmasteidkd111;
                                                            callquavirixservice.consentRequestId = receivedRequest.Requestmasteidkd111;

                                                            data = sqlds.Tables[0].Rows[p]["EventData"].ToString().Trim();
                                                            if (!data.Contains(requestid)) continue;

                                                            RootObjectCallback json2object12 = JsonConvert.DeserializeObject<RootObjectCallback>(data);


                                                            // The same text is also mapped onto ApiResponse. A
                                                            // null ConsentRequest selects the dynamic branch,
                                                            // which reads notification.consentArtefacts.
                                                            // Otherwise the typed
                                                            // ConsentRequest.ConsentArtefacts list is used. Both
                                                            // branches build the same status text and follow the
                                                            // same call sequence, apart from which gateway
                                                            // methods they call.
                                                            WebApplication1.Models.ApiResponse jsonData = JsonConvert.DeserializeObject<WebApplication1.Models.ApiResponse>(data);
                                                            // Both fields are cleared for each row, so ids from
                                                            // a previous row cannot leak into this row's status
                                                            // text or gateway calls.
                                                            receivedRequest1.kdkdkdkdkdkdkkd = "";
                                                            receivedRequest1.patientReference1 = "";
                                                            if (jsonData.ConsentRequest == null)
                                                            {
                                                                try
                                                                {
                                                                    var consentArtefacts = JObject.Parse(data);

                                                                    // Access the 'notification' section and then 'consentArtefacts'
                                                                    var artefactsnotification = consentArtefacts["notification"]?["consentArtefacts"];


                                                                    // When the row has no consentArtefacts, nothing
                                                                    // happens and the p loop goes on to the next row.
                                                                    // When it has them, the break after this block ends
                                                                    // the p loop whatever the outcome.
                                                                    if (artefactsnotification != null)
                                                                    {
                                                                        // Iterate over each artefact in the array
                                                                        foreach (var artefact in artefactsnotification)
                                                                        {
                                                                            string consentId = artefact["id"]?.ToString();
                                                                            try
                                                                            {


                                                                                receivedRequest1.patientReference1 = consentId;
                                                                                // kdkdkdkdkdkdkkd gathers one {"status": "Ok",
                                                                                // "consentId": ...} fragment per artefact,
                                                                                // comma-separated, with no surrounding brackets.
                                                                                // Example: artefacts a1 and a2 give the a1 fragment,
                                                                                // then "," and the a2 fragment. patientReference1
                                                                                // ends as the last artefact's id. An artefact
                                                                                // without an id still adds a fragment, with an empty
                                                                                // consentId, because concatenating a null string
                                                                                // yields "".
                                                                                if (receivedRequest1.kdkdkdkdkdkdkkd == "")
                                                                                {
                                                                                    receivedRequest1.kdkdkdkdkdkdkkd = "\r\n        {\r\n            \"status\": \"Ok\",\r\n            \"consentId\": \"" + receivedRequest1.patientReference1 + "\"\r\n        }\r\n ";
                                                                                }
                                                                                else
                                                                                {
                                                                                    receivedRequest1.kdkdkdkdkdkdkkd = receivedRequest1.kdkdkdkdkdkdkkd + ",\r\n        {\r\n            \"status\": \"Ok\",\r\n            \"consentId\": \"" + receivedRequest1.patientReference1 + "\"\r\n        }\r\n ";
                                                                                }
                                                                            }
                                                                            catch { }
                                                                        }

                                                                        // On the first poll, result is the reply of
                                                                        // PostResponseByGatewaysd. It is shared across
                                                                        // polls, though, so on a later poll it may hold the
                                                                        // last reply of PostResponseByGatewaysds or
                                                                        // PostResponseByGatewaysdnotify instead. Only
                                                                        // "Accepted" lets the artefact steps run.
                                                                        if (result == "Accepted")
                                                                        {
                                                                            try
                                                                            {
                                                                                string resultd = "";
                                                                                // Calls PostResponseByGatewaysdhiType up to 50 times
                                                                                // back to back and stops at the first "Accepted".
                                                                                // resultd holds the last reply, so after 50 other
                                                                                // replies the per-artefact calls are skipped for
                                                                                // this poll.
                                                                                for (int ll = 0; ll < 50; ll++)
                                                                                {
                                                                                    var hiitype = Task.Run(receivedRequest1.PostResponseByGatewaysdhiType);
                                                                                    hiitype.Wait();
                                                                                    resultd = hiitype.Result;
                                                                                    if (resultd == "Accepted")
                                                                                    {
                                                                                        break;
                                                                                    }
                                                                                }
                                                                                if (resultd == "Accepted")
                                                                                {
                                                                                    // A second walk over the same artefacts.
                                                                                    // patientReference1 is set to each id in turn before
                                                                                    // PostResponseByGatewaysds is called, while
                                                                                    // kdkdkdkdkdkdkkd still holds every id from the
                                                                                    // first walk.
                                                                                    foreach (var artefact in artefactsnotification)
                                                                                    {
                                                                                        try
                                                                                        {
                                                                                            string consentId = artefact["id"]?.ToString();


                                                                                            // consentId.ToString() throws when the artefact has
                                                                                            // no id. The catch then leaves patientReference1 at
                                                                                            // the previous artefact's id, and the call below
                                                                                            // still runs.
                                                                                            receivedRequest1.patientReference1 = consentId.ToString();

                                                                                        }
                                                                                        catch { }

                                                                                        // Each artefact gets its own call. A reply other
                                                                                        // than "Accepted" skips the consent-callback poll
                                                                                        // for this artefact only, and the foreach goes on to
                                                                                        // the next one.
                                                                                        var consentmastidd = Task.Run(receivedRequest1.PostResponseByGatewaysds);
                                                                                        consentmastidd.Wait();
                                                                                        result = consentmastidd.Result;
                                                                                        if (result == "Accepted")
                                                                                        {
                                                                                            // Up to 200 polls for the consent callback. Unlike
                                                                                            // the scans above, these rows are not tested for
                                                                                            // requestid. The first row, newest first, that
                                                                                            // yields a Consent object with a ConsentId, hip and
                                                                                            // requester is processed.
                                                                                            for (int com = 0; com < 200; com++)
                                                                                            {
                                                                                                string sqlStatement1q = "select id, EventType,EventData,ReceivedAt from Callbacks where status='0' order by id desc";
                                                                                                sqlcmd = new SqlCommand(sqlStatement1q, abhaconn);
                                                                                                if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                {
                                                                                                    abhaconn.Open();
                                                                                                }
                                                                                                SqlDataAdapter sqlda2 = new SqlDataAdapter(sqlcmd);
                                                                                                DataSet sqlds2 = new DataSet();
                                                                                                sqlda2.Fill(sqlds2);
                                                                                                if (sqlds2 != null && sqlds2.Tables[0].Rows.Count != 0)
                                                                                                {
                                                                                                    for (int g = 0; g < sqlds2.Tables[0].Rows.Count; g++)
                                                                                                    {
                                                                                                        try
                                                                                                        {
                                                                                                            bhgf = sqlds2.Tables[0].Rows[g]["id"].ToString().Trim();
                                                                                                            data = sqlds2.Tables[0].Rows[g]["EventData"].ToString().Trim();
                                                                                                            // twohospoital is the shape of a consent callback.
                                                                                                            // Rows of other shapes come back with Consent null
                                                                                                            // and are passed over. Text that is not JSON throws,
                                                                                                            // and this row's catch skips it.
                                                                                                            twohospoital consentdata = JsonConvert.DeserializeObject<twohospoital>(data);
                                                                                                            if (consentdata != null && consentdata.Consent != null)
                                                                                                            {
                                                                                                                // A consent callback without a ConsentId ends this
                                                                                                                // poll's row loop at once, so older rows are not
                                                                                                                // examined on this poll. The next poll starts again
                                                                                                                // from the newest row.
                                                                                                                if (consentdata.Consent.ConsentDetail.ConsentId == null)
                                                                                                                {
                                                                                                                    break;
                                                                                                                }
                                                                                                                // ConsentId, Hip.Name and Requester.Name are turned
                                                                                                                // into text with ToString, so a missing hip or
                                                                                                                // requester throws. The catch skips the row, and the
                                                                                                                // loop goes on to older rows.
                                                                                                                string consentid = consentdata.Consent.ConsentDetail.ConsentId.ToString();
                                                                                                                string hipname = consentdata.Consent.ConsentDetail.Hip.Name.ToString();
                                                                                                                string requestedby = consentdata.Consent.ConsentDetail.Requester.Name.ToString();
                                                                                                                string typerequest = "No";
                                                                                                                // String == is an ordinal comparison, so any
                                                                                                                // difference in case or spacing counts as different
                                                                                                                // names. When the names match, one "same" row per
                                                                                                                // care context is written. Otherwise a single row
                                                                                                                // keyed by the current artefact id is written.
                                                                                                                if (hipname == requestedby)
                                                                                                                {
                                                                                                                    // masterid and patientautoid both receive the
                                                                                                                    // care-context reference, consentid receives
                                                                                                                    // requestid, and first1 receives the callback's
                                                                                                                    // ConsentId. typerequest becomes "same" as soon as
                                                                                                                    // one reference is read, even if that insert then
                                                                                                                    // fails. A null careContexts list throws at the
                                                                                                                    // foreach, and the row catch drops the whole row.
                                                                                                                    foreach (var careContext in consentdata.Consent.ConsentDetail.careContexts)
                                                                                                                    {
                                                                                                                        string masterid = "";
                                                                                                                        try
                                                                                                                        {
                                                                                                                            masterid = careContext.careContextReference.ToString();
                                                                                                                            typerequest = "same";
                                                                                                                            try
                                                                                                                            {
                                                                                                                                string sqlinsertsame = "insert into abdmtblaccessuhid(masterid,status,consentid,automasteid,first1,second2,third3,typerequest,patientautoid) values(@masterid,'1',@consentid,'3',@first1,@second2,@third3,@typerequest,@patientautoid)";
                                                                                                                                if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                                {
                                                                                                                                    abhaconn.Open();
                                                                                                                                }
                                                                                                                                sqlcmd = new SqlCommand(sqlinsertsame, abhaconn);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@masterid", masterid);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@first1", consentid);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@second2", hipname);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@third3", requestedby);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@typerequest", typerequest);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@patientautoid", masterid);
                                                                                                                                sqlcmd.ExecuteNonQuery();
                                                                                                                            }
                                                                                                                            catch { }
                                                                                                                        }
                                                                                                                        catch { }
                                                                                                                        try
                                                                                                                        {
                                                                                                                            // Runs once per care context, but it targets the
                                                                                                                            // same callback id (bhgf) every time. Repeated
                                                                                                                            // iterations set the same row to '1' again. The
                                                                                                                            // update further down also marks the notification
                                                                                                                            // rows that started this flow.
                                                                                                                            string sqlcallbackdone = "update Callbacks set status='1' where id=@id";
                                                                                                                            if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                            {
                                                                                                                                abhaconn.Open();
                                                                                                                            }
                                                                                                                            sqlcmd = new SqlCommand(sqlcallbackdone, abhaconn);
                                                                                                                            sqlcmd.Parameters.AddWithValue("@id", bhgf);
                                                                                                                            sqlcmd.ExecuteNonQuery();
                                                                                                                        }
                                                                                                                        catch { }
                                                                                                                    }
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    try
                                                                                                                    {
                                                                                                                        string sqlinsertother = "insert into abdmtblaccessuhid(masterid,status,consentid,automasteid,first1,second2,third3,typerequest) values(@masterid,'1',@consentid,'3',@first1,@second2,@third3,@typerequest)";
                                                                                                                        if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                        {
                                                                                                                            abhaconn.Open();
                                                                                                                        }
                                                                                                                        sqlcmd = new SqlCommand(sqlinsertother, abhaconn);
                                                                                                                        // patientReference1 is the artefact id from the
                                                                                                                        // current step of the outer foreach, so the row is
                                                                                                                        // keyed by the artefact rather than by a care
                                                                                                                        // context. The cast to object lets ?? send "" when
                                                                                                                        // the id is null.
                                                                                                                        sqlcmd.Parameters.AddWithValue("@masterid", (object)receivedRequest1.patientReference1 ?? "");
                                                                                                                        sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                                                                                                        sqlcmd.Parameters.AddWithValue("@first1", consentid);
                                                                                                                        sqlcmd.Parameters.AddWithValue("@second2", hipname);
                                                                                                                        sqlcmd.Parameters.AddWithValue("@third3", requestedby);
                                                                                                                        sqlcmd.Parameters.AddWithValue("@typerequest", typerequest);
                                                                                                                        sqlcmd.ExecuteNonQuery();
                                                                                                                    }
                                                                                                                    catch { }
                                                                                                                }
                                                                                                                // DateTime.Now is local server time. In this custom
                                                                                                                // format the unquoted T and Z are copied as literal
                                                                                                                // characters, so the trailing Z is only text and no
                                                                                                                // conversion to UTC takes place.
                                                                                                                string grantedtime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffZ").ToString();
                                                                                                                try
                                                                                                                {
                                                                                                                    // The request row keyed by requestid becomes
                                                                                                                    // 'Granted', with this time and the hip and
                                                                                                                    // requester names from the consent callback. This
                                                                                                                    // happens whichever branch, same or different names,
                                                                                                                    // ran above.
                                                                                                                    string sqlupdaterequest = "update a19abhanumberconsentrequest set  times=@times,statusd='Granted',hip=@hip,requestedby=@requestedby where consentid=@consentid";
                                                                                                                    if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                    {
                                                                                                                        abhaconn.Open();
                                                                                                                    }
                                                                                                                    sqlcmd = new SqlCommand(sqlupdaterequest, abhaconn);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@times", grantedtime);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@hip", hipname);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@requestedby", requestedby);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                                                                                                    sqlcmd.ExecuteNonQuery();
                                                                                                                }
                                                                                                                catch { }
                                                                                                                try
                                                                                                                {
                                                                                                                    // Only requestedby is copied to
                                                                                                                    // a19abhanumberconsentrequestfirst. The dates in
                                                                                                                    // that table are read, not written, by the fallback
                                                                                                                    // below.
                                                                                                                    string sqlupdatefirst = "update a19abhanumberconsentrequestfirst set requestedby=@requestedby where consentid=@consentid";
                                                                                                                    if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                    {
                                                                                                                        abhaconn.Open();
                                                                                                                    }
                                                                                                                    sqlcmd = new SqlCommand(sqlupdatefirst, abhaconn);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@requestedby", requestedby);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                                                                                                    sqlcmd.ExecuteNonQuery();
                                                                                                                }
                                                                                                                catch { }
                                                                                                                // If the first query found no notification with
                                                                                                                // createdAt, fromdate is still "". In that case the
                                                                                                                // dates, hiTypes and ABHA address are loaded from
                                                                                                                // a19abhanumberconsentrequestfirst by conseedndid.
                                                                                                                // TRY_CONVERT style 127 reads ISO 8601 text, and
                                                                                                                // style 120 turns it back into "yyyy-MM-dd
                                                                                                                // HH:mm:ss". A value that fails to parse comes back
                                                                                                                // as DBNull, which ToString turns into "". If no row
                                                                                                                // is found, all three dates stay "", and the later
                                                                                                                // Convert.ToDateTime calls throw inside their own
                                                                                                                // catch.
                                                                                                                if (fromdate == "")
                                                                                                                {
                                                                                                                    try
                                                                                                                    {
                                                                                                                        string sqlselectfirst = "select abhaaddress,statusd,hip,consentid,CONVERT(varchar(19), TRY_CONVERT(datetime, fromdate, 127), 120)  as 'fromdate',CONVERT(varchar(19), TRY_CONVERT(datetime, todated, 127), 120)  as 'todated',CONVERT(varchar(19), TRY_CONVERT(datetime, expiredatef, 127), 120)  as 'expiredatef',contentrec,CONVERT(varchar(19), times, 120) as 'times' from a19abhanumberconsentrequestfirst where consentid=@consentid";
                                                                                                                        sqlcmd = new SqlCommand(sqlselectfirst, abhaconn);
                                                                                                                        sqlcmd.Parameters.AddWithValue("@consentid", (object)receivedRequest.conseedndid ?? "");
                                                                                                                        if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                        {
                                                                                                                            abhaconn.Open();
                                                                                                                        }
                                                                                                                        SqlDataAdapter sqldafirst = new SqlDataAdapter(sqlcmd);
                                                                                                                        DataSet sqldsfirst = new DataSet();
                                                                                                                        sqldafirst.Fill(sqldsfirst);
                                                                                                                        if (sqldsfirst == null || sqldsfirst.Tables[0].Rows.Count == 0)
                                                                                                                        {
                                                                                                                            fromdate = "";
                                                                                                                            todated = "";
                                                                                                                            expiredatef = "";
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            fromdate = sqldsfirst.Tables[0].Rows[0]["fromdate"].ToString().Trim();
                                                                                                                            todated = sqldsfirst.Tables[0].Rows[0]["todated"].ToString().Trim();
                                                                                                                            expiredatef = sqldsfirst.Tables[0].Rows[0]["expiredatef"].ToString().Trim();
                                                                                                                            // contentrec joins the contentrec column of every
                                                                                                                            // returned row with ",", while the dates and
                                                                                                                            // abhaaddress come from the first row only. Example:
                                                                                                                            // two rows holding "X" and "Y, Z" give "X,Y, Z",
                                                                                                                            // which the split and trim below turn into X, Y and
                                                                                                                            // Z.
                                                                                                                            contentrec = string.Join(",", sqldsfirst.Tables[0].AsEnumerable().Select(r => r["contentrec"].ToString()));
                                                                                                                            callquavirixservice.abhaaddress = sqldsfirst.Tables[0].Rows[0]["abhaaddress"].ToString();
                                                                                                                        }
                                                                                                                    }
                                                                                                                    catch { }
                                                                                                                }
                                                                                                                try
                                                                                                                {
                                                                                                                    // ToShortDateString and DateTime.Parse both use the
                                                                                                                    // current culture, so the round trip gives today's
                                                                                                                    // date at midnight, and the format keeps only
                                                                                                                    // "yyyy-MM-dd".
                                                                                                                    string finaltoday = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                                                                                                                    List<string> hitypelist = contentrec.Split(',').ToList();
                                                                                                                    foreach (string hitype in hitypelist)
                                                                                                                    {
                                                                                                                        try
                                                                                                                        {
                                                                                                                            // Worked example with times from one day: an
                                                                                                                            // expiredatef of 10:00:00 becomes 15:30:00.000Z, a
                                                                                                                            // fromdate of 10:00:00 becomes 04:30:00.000Z, and a
                                                                                                                            // todated of 10:00:00 becomes 15:35:00.000Z.
                                                                                                                            // SpecifyKind only labels the value as UTC and does
                                                                                                                            // not move it; the shifts come from the Add calls. A
                                                                                                                            // fromdate earlier than 05:30 rolls back to the
                                                                                                                            // previous day.
                                                                                                                            string expiredate = DateTime.SpecifyKind(Convert.ToDateTime(expiredatef), DateTimeKind.Utc).AddHours(5).AddMinutes(30).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
                                                                                                                            string fromdatez = DateTime.SpecifyKind(Convert.ToDateTime(fromdate), DateTimeKind.Utc).AddHours(-5).AddMinutes(-30).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
                                                                                                                            string todatez = DateTime.SpecifyKind(Convert.ToDateTime(todated), DateTimeKind.Utc).AddHours(5).AddMinutes(35).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
                                                                                                                            try
                                                                                                                            {
                                                                                                                                // Inserts one a19abhanumberconsentrequestsecond row
                                                                                                                                // per hiType, always with statusd 'Granted'.
                                                                                                                                // consentid comes from receivedRequest.conseedndid,
                                                                                                                                // the consent request the notification is for.
                                                                                                                                // requestid holds the
                                                                                                                                // consentDetail id from this callback. Nothing
                                                                                                                                // checks for an existing row, so processing the same
                                                                                                                                // consent again adds duplicates.
                                                                                                                                string sqlinsertsecond = "insert into a19abhanumberconsentrequestsecond (patientname,abhaaddress,statusd,hip,requestedby,consentid,fromdate,todated,expiredatef,finaltoday,contentrec,abhanumber,linktoken,requestid) values(@patientname,@abhaaddress,'Granted',@hip,@requestedby,@consentid,@fromdate,@todated,@expiredatef,@finaltoday,@contentrec,@abhanumber,@linktoken,@requestid)";
                                                                                                                                sqlcmd = new SqlCommand(sqlinsertsecond, abhaconn);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@patientname", patientname);
                                                                                                                                // The cast to object lets ?? send "" when
                                                                                                                                // abhaaddress is null. The value depends on which
                                                                                                                                // step last set it: the notification's patient id,
                                                                                                                                // the fallback row, or the clearing before
                                                                                                                                // PostResponseByGatewaysdabha on an earlier row.
                                                                                                                                sqlcmd.Parameters.AddWithValue("@abhaaddress", (object)callquavirixservice.abhaaddress ?? "");
                                                                                                                                sqlcmd.Parameters.AddWithValue("@hip", hipname);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@requestedby", requestedby);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@consentid", (object)receivedRequest.conseedndid ?? "");
                                                                                                                                sqlcmd.Parameters.AddWithValue("@fromdate", fromdatez);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@todated", todatez);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@expiredatef", expiredate);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@finaltoday", finaltoday);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@contentrec", hitype.Trim());
                                                                                                                                // The abha number is read from the static Global
                                                                                                                                // member each time a row is inserted. The link token
                                                                                                                                // comes from this action's session under the key
                                                                                                                                // XtokenSessionmastername. If session state is not
                                                                                                                                // configured, reading HttpContext.Session throws,
                                                                                                                                // and the catch skips this insert.
                                                                                                                                sqlcmd.Parameters.AddWithValue("@abhanumber", (object)Global.abhanumberglobalvalues ?? "");
                                                                                                                                sqlcmd.Parameters.AddWithValue("@linktoken", (object)HttpContext.Session.GetString("XtokenSessionmastername") ?? "");
                                                                                                                                // Here requestid receives the consent callback's
                                                                                                                                // ConsentId and consentid receives conseedndid. In
                                                                                                                                // abdmtblaccessuhid it is the other way round:
                                                                                                                                // consentid is requestid and first1 is the
                                                                                                                                // callback's ConsentId.
                                                                                                                                sqlcmd.Parameters.AddWithValue("@requestid", consentid);
                                                                                                                                if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                                {
                                                                                                                                    abhaconn.Open();
                                                                                                                                }
                                                                                                                                sqlcmd.ExecuteNonQuery();
                                                                                                                            }
                                                                                                                            catch { }
                                                                                                                        }
                                                                                                                        catch { }
                                                                                                                    }
                                                                                                                }
                                                                                                                catch { }
                                                                                                                try
                                                                                                                {
                                                                                                                    // Marks this consent callback, the consent-artefact
                                                                                                                    // notification and the consentRequestId notification
                                                                                                                    // that started this flow as handled.
                                                                                                                    // bhgf must hold the id of the row that was just
                                                                                                                    // processed when this runs.
                                                                                                                    string sqlcallbacksdone = "update Callbacks set status='1' where id=@id or id=@id1 or id=@id2";
                                                                                                                    if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                    {
                                                                                                                        abhaconn.Open();
                                                                                                                    }
                                                                                                                    sqlcmd = new SqlCommand(sqlcallbacksdone, abhaconn);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@id", bhgf);
                                                                                                                    // id1 is the consentRequestId notification from the
                                                                                                                    // outer scan (row j), and id2 is the artefact
                                                                                                                    // notification from the current poll (row p). sqlds
                                                                                                                    // and p are still in scope because this code sits
                                                                                                                    // inside that p loop.
                                                                                                                    sqlcmd.Parameters.AddWithValue("@id1", sqlds1.Tables[0].Rows[j]["id"].ToString().Trim());
                                                                                                                    sqlcmd.Parameters.AddWithValue("@id2", sqlds.Tables[0].Rows[p]["id"].ToString().Trim());
                                                                                                                    sqlcmd.ExecuteNonQuery();
                                                                                                                }
                                                                                                                catch { }
                                                                                                                // When at least one "same" row was written, the
                                                                                                                // exchange is finished here. int1 is set and the g
                                                                                                                // loop ends, so neither PostResponseByGatewaysdabha
                                                                                                                // nor PostResponseByGatewaysdnotify is called on
                                                                                                                // this path.
                                                                                                                if (typerequest == "same")
                                                                                                                {
                                                                                                                    int1 = "Belderendone";
                                                                                                                    break;
                                                                                                                }
                                                                                                                // With matching names, this is reached only when no
                                                                                                                // care-context reference was read, so typerequest
                                                                                                                // stayed "No". abhanumber11 and the helper's
                                                                                                                // abhaaddress are cleared first, and the reply of
                                                                                                                // PostResponseByGatewaysdabha is not inspected.
                                                                                                                if (hipname == requestedby)
                                                                                                                {
                                                                                                                    receivedRequest1.abhanumber11 = "";
                                                                                                                    callquavirixservice.abhaaddress = "";
                                                                                                                    var abharesult = Task.Run(receivedRequest1.PostResponseByGatewaysdabha);
                                                                                                                    abharesult.Wait();
                                                                                                                }
                                                                                                                // Reached for different names, and for matching
                                                                                                                // names without care contexts. Only an "Accepted"
                                                                                                                // reply finishes the exchange. Any other reply lets
                                                                                                                // the g loop go on to older rows and later polls,
                                                                                                                // and the three callback rows have already been set
                                                                                                                // to status '1' by the update above.
                                                                                                                var notifyresult = Task.Run(receivedRequest1.PostResponseByGatewaysdnotify);
                                                                                                                notifyresult.Wait();
                                                                                                                result = notifyresult.Result;
                                                                                                                if (result == "Accepted")
                                                                                                                {
                                                                                                                    int1 = "Belderendone";
                                                                                                                    break;
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                        catch { }
                                                                                                    }
                                                                                                }
                                                                                                // Setting int1 inside the g loop ends only that
                                                                                                // loop. This check ends the polling loop as well,
                                                                                                // and the artefact foreach then carries on with any
                                                                                                // artefact still left.
                                                                                                if (int1 == "Belderendone")
                                                                                                {
                                                                                                    break;
                                                                                                }
                                                                                            }

                                                                                        }
                                                                                    }
                                                                                }
                                                                            }

                                                                            catch { }
                                                                        }

                                                                        // Once a row carrying consentArtefacts has been
                                                                        // handled, the p loop stops whatever the outcome.
                                                                        // The xd loop then either ends on int1 or polls
                                                                        // again.
                                                                        break;
                                                                    }

                                                                }
                                                                catch { }

                                                            }
                                                            else
                                                            {
                                                                // Typed counterpart of the branch above, used when
                                                                // the row deserializes with a ConsentRequest object.
                                                                // It builds the same status text and follows the
                                                                // same sequence, but calls PostResponseByGatewaysdha
                                                                // and PostResponseByGatewaysdh instead of ...hiType
                                                                // and ...ds.
                                                                var consentArtefacts = jsonData.ConsentRequest.ConsentArtefacts;
                                                                if (consentArtefacts != null)
                                                                {
                                                                    foreach (var consentArtefact in consentArtefacts)
                                                                    {
                                                                        try
                                                                        {
                                                                            // consentArtefact.Id.ToString() throws when Id is
                                                                            // null. The catch then leaves patientReference1 and
                                                                            // the status text unchanged, so that artefact adds
                                                                            // no fragment. The dynamic branch instead adds a
                                                                            // fragment with an empty id.
                                                                            receivedRequest1.patientReference1 = consentArtefact.Id.ToString();
                                                                            if (receivedRequest1.kdkdkdkdkdkdkkd == "")
                                                                            {
                                                                                receivedRequest1.kdkdkdkdkdkdkkd = "\r\n        {\r\n            \"status\": \"Ok\",\r\n            \"consentId\": \"" + receivedRequest1.patientReference1 + "\"\r\n        }\r\n ";
                                                                            }
                                                                            else
                                                                            {
                                                                                receivedRequest1.kdkdkdkdkdkdkkd = receivedRequest1.kdkdkdkdkdkdkkd + ",\r\n        {\r\n            \"status\": \"Ok\",\r\n            \"consentId\": \"" + receivedRequest1.patientReference1 + "\"\r\n        }\r\n ";
                                                                            }
                                                                        }
                                                                        catch { }
                                                                    }
                                                                    // The same gate as in the dynamic branch: result
                                                                    // must be "Accepted", either from
                                                                    // PostResponseByGatewaysd or as the last reply left
                                                                    // from a previous poll.
                                                                    if (result == "Accepted")
                                                                    {
                                                                        try
                                                                        {


                                                                            string resultdss = "";
                                                                            // Up to 200 back-to-back attempts, four times the
                                                                            // bound of the dynamic branch. resultdss holds the
                                                                            // last reply, and only "Accepted" lets the
                                                                            // per-artefact calls run.
                                                                            for (int rt = 0; rt < 200; rt++)
                                                                            {
                                                                                var hiitype = Task.Run(receivedRequest1.PostResponseByGatewaysdha);
                                                                                hiitype.Wait();
                                                                                resultdss = hiitype.Result;
                                                                                if (resultdss == "Accepted")
                                                                                {
                                                                                    break;
                                                                                }
                                                                            }
                                                                            if (resultdss == "Accepted")
                                                                            {


                                                                                foreach (var consentArtefact in consentArtefacts)
                                                                                {
                                                                                    try
                                                                                    {
                                                                                        // Each artefact id is set on patientReference1
                                                                                        // before PostResponseByGatewaysdh is called. A
                                                                                        // missing Id leaves the previous artefact's id in
                                                                                        // place, and the call still runs.
                                                                                        receivedRequest1.patientReference1 = consentArtefact.Id.ToString();
                                                                                    }
                                                                                    catch { }

                                                                                    var consentmastidd = Task.Run(receivedRequest1.PostResponseByGatewaysdh);
                                                                                    consentmastidd.Wait();
                                                                                    result = consentmastidd.Result;
                                                                                    if (result == "Accepted")
                                                                                    {
                                                                                        // From here the polling and processing mirror the
                                                                                        // dynamic branch. The newest status '0' row with a
                                                                                        // Consent object is taken without a requestid test,
                                                                                        // and a null ConsentId ends the row loop for this
                                                                                        // poll.
                                                                                        for (int com = 0; com < 200; com++)
                                                                                        {
                                                                                            string sqlStatement1q = "select id, EventType,EventData,ReceivedAt from Callbacks where status='0' order by id desc";
                                                                                            sqlcmd = new SqlCommand(sqlStatement1q, abhaconn);
                                                                                            if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                            {
                                                                                                abhaconn.Open();
                                                                                            }
                                                                                            SqlDataAdapter sqlda2 = new SqlDataAdapter(sqlcmd);
                                                                                            DataSet sqlds2 = new DataSet();
                                                                                            sqlda2.Fill(sqlds2);
                                                                                            if (sqlds2 != null && sqlds2.Tables[0].Rows.Count != 0)
                                                                                            {
                                                                                                for (int g = 0; g < sqlds2.Tables[0].Rows.Count; g++)
                                                                                                {
                                                                                                    try
                                                                                                    {
                                                                                                        bhgf = sqlds2.Tables[0].Rows[g]["id"].ToString().Trim();
                                                                                                        data = sqlds2.Tables[0].Rows[g]["EventData"].ToString().Trim();
                                                                                                        twohospoital consentdata = JsonConvert.DeserializeObject<twohospoital>(data);
                                                                                                        if (consentdata != null && consentdata.Consent != null)
                                                                                                        {
                                                                                                            if (consentdata.Consent.ConsentDetail.ConsentId == null)
                                                                                                            {
                                                                                                                break;
                                                                                                            }
                                                                                                            // A missing hip or requester makes these ToString
                                                                                                            // calls throw. The row catch skips that row, and
                                                                                                            // older rows are tried.
                                                                                                            string consentid = consentdata.Consent.ConsentDetail.ConsentId.ToString();
                                                                                                            string hipname = consentdata.Consent.ConsentDetail.Hip.Name.ToString();
                                                                                                            string requestedby = consentdata.Consent.ConsentDetail.Requester.Name.ToString();
                                                                                                            string typerequest = "No";
                                                                                                            // The "same" test here is the same as in the first
                                                                                                            // artefact branch. Unlike that branch, the
                                                                                                            // per-context loop does not mark the callback row on
                                                                                                            // its own. It relies on the update below.
                                                                                                            if (hipname == requestedby)
                                                                                                            {
                                                                                                                // The same per-context insert as in the dynamic
                                                                                                                // branch. masterid and patientautoid get the
                                                                                                                // reference, and typerequest turns "same" once one
                                                                                                                // reference is read, before the insert is tried. A
                                                                                                                // null careContexts list throws at the foreach, and
                                                                                                                // the catch drops the whole row.
                                                                                                                foreach (var careContext in consentdata.Consent.ConsentDetail.careContexts)
                                                                                                                {
                                                                                                                    string masterid = "";
                                                                                                                    try
                                                                                                                    {
                                                                                                                        masterid = careContext.careContextReference.ToString();
                                                                                                                        typerequest = "same";
                                                                                                                        try
                                                                                                                        {
                                                                                                                            string sqlinsertsame = "insert into abdmtblaccessuhid(masterid,status,consentid,automasteid,first1,second2,third3,typerequest,patientautoid) values(@masterid,'1',@consentid,'3',@first1,@second2,@third3,@typerequest,@patientautoid)";
                                                                                                                            if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                            {
                                                                                                                                abhaconn.Open();
                                                                                                                            }
                                                                                                                            sqlcmd = new SqlCommand(sqlinsertsame, abhaconn);
                                                                                                                            sqlcmd.Parameters.AddWithValue("@masterid", masterid);
                                                                                                                            sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                                                                                                            sqlcmd.Parameters.AddWithValue("@first1", consentid);
                                                                                                                            sqlcmd.Parameters.AddWithValue("@second2", hipname);
                                                                                                                            sqlcmd.Parameters.AddWithValue("@third3", requestedby);
                                                                                                                            sqlcmd.Parameters.AddWithValue("@typerequest", typerequest);
                                                                                                                            sqlcmd.Parameters.AddWithValue("@patientautoid", masterid);
                                                                                                                            sqlcmd.ExecuteNonQuery();
                                                                                                                        }
                                                                                                                        catch { }
                                                                                                                    }
                                                                                                                    catch { }
                                                                                                                }
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                try
                                                                                                                {
                                                                                                                    string sqlinsertother = "insert into abdmtblaccessuhid(masterid,status,consentid,automasteid,first1,second2,third3,typerequest) values(@masterid,'1',@consentid,'3',@first1,@second2,@third3,@typerequest)";
                                                                                                                    if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                    {
                                                                                                                        abhaconn.Open();
                                                                                                                    }
                                                                                                                    sqlcmd = new SqlCommand(sqlinsertother, abhaconn);
                                                                                                                    // Different names: one row keyed by the artefact id
                                                                                                                    // currently set on patientReference1, with
                                                                                                                    // typerequest "No" and a null id sent as "".
                                                                                                                    sqlcmd.Parameters.AddWithValue("@masterid", (object)receivedRequest1.patientReference1 ?? "");
                                                                                                                    sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@first1", consentid);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@second2", hipname);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@third3", requestedby);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@typerequest", typerequest);
                                                                                                                    sqlcmd.ExecuteNonQuery();
                                                                                                                }
                                                                                                                catch { }
                                                                                                            }
                                                                                                            try
                                                                                                            {
                                                                                                                // Local server time with literal T and Z characters,
                                                                                                                // as in the dynamic branch.
                                                                                                                string grantedtime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffZ").ToString();
                                                                                                                try
                                                                                                                {
                                                                                                                    // The request row becomes 'Granted' with the names
                                                                                                                    // from this consent callback. requestid, not the
                                                                                                                    // callback's ConsentId, selects the row.
                                                                                                                    string sqlupdaterequest = "update a19abhanumberconsentrequest set  times=@times,statusd='Granted',hip=@hip,requestedby=@requestedby where consentid=@consentid";
                                                                                                                    if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                    {
                                                                                                                        abhaconn.Open();
                                                                                                                    }
                                                                                                                    sqlcmd = new SqlCommand(sqlupdaterequest, abhaconn);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@times", grantedtime);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@hip", hipname);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@requestedby", requestedby);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                                                                                                    sqlcmd.ExecuteNonQuery();
                                                                                                                }
                                                                                                                catch { }
                                                                                                                try
                                                                                                                {
                                                                                                                    string sqlupdatefirst = "update a19abhanumberconsentrequestfirst set requestedby=@requestedby where consentid=@consentid";
                                                                                                                    if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                    {
                                                                                                                        abhaconn.Open();
                                                                                                                    }
                                                                                                                    sqlcmd = new SqlCommand(sqlupdatefirst, abhaconn);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@requestedby", requestedby);
                                                                                                                    sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                                                                                                    sqlcmd.ExecuteNonQuery();
                                                                                                                }
                                                                                                                catch { }
                                                                                                                // Same fallback as in the first artefact branch.
                                                                                                                // When the notification query gave no dates, they
                                                                                                                // (and the hiTypes and ABHA address) are read from a19abhanumberconsentrequestfirst by
                                                                                                                // conseedndid and converted with style 127, then
                                                                                                                // 120. Missing or unparsable values end as "", and
                                                                                                                // the per-hiType insert below then fails inside its
                                                                                                                // catch.
                                                                                                                if (fromdate == "")
                                                                                                                {
                                                                                                                    try
                                                                                                                    {
                                                                                                                        string sqlselectfirst = "select abhaaddress,statusd,hip,consentid,CONVERT(varchar(19), TRY_CONVERT(datetime, fromdate, 127), 120)  as 'fromdate',CONVERT(varchar(19), TRY_CONVERT(datetime, todated, 127), 120)  as 'todated',CONVERT(varchar(19), TRY_CONVERT(datetime, expiredatef, 127), 120)  as 'expiredatef',contentrec,CONVERT(varchar(19), times, 120) as 'times' from a19abhanumberconsentrequestfirst where consentid=@consentid";
                                                                                                                        sqlcmd = new SqlCommand(sqlselectfirst, abhaconn);
                                                                                                                        sqlcmd.Parameters.AddWithValue("@consentid", (object)receivedRequest.conseedndid ?? "");
                                                                                                                        if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                        {
                                                                                                                            abhaconn.Open();
                                                                                                                        }
                                                                                                                        SqlDataAdapter sqldafirst = new SqlDataAdapter(sqlcmd);
                                                                                                                        DataSet sqldsfirst = new DataSet();
                                                                                                                        sqldafirst.Fill(sqldsfirst);
                                                                                                                        if (sqldsfirst == null || sqldsfirst.Tables[0].Rows.Count == 0)
                                                                                                                        {
                                                                                                                            fromdate = "";
                                                                                                                            todated = "";
                                                                                                                            expiredatef = "";
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            fromdate = sqldsfirst.Tables[0].Rows[0]["fromdate"].ToString().Trim();
                                                                                                                            todated = sqldsfirst.Tables[0].Rows[0]["todated"].ToString().Trim();
                                                                                                                            expiredatef = sqldsfirst.Tables[0].Rows[0]["expiredatef"].ToString().Trim();
                                                                                                                            // The hiTypes of every returned row are joined with
                                                                                                                            // ",", while the dates and ABHA address come from
                                                                                                                            // the first row only, exactly as in the dynamic
                                                                                                                            // branch.
                                                                                                                            contentrec = string.Join(",", sqldsfirst.Tables[0].AsEnumerable().Select(r => r["contentrec"].ToString()));
                                                                                                                            callquavirixservice.abhaaddress = sqldsfirst.Tables[0].Rows[0]["abhaaddress"].ToString();
                                                                                                                        }
                                                                                                                    }
                                                                                                                    catch { }
                                                                                                                }
                                                                                                                try
                                                                                                                {
                                                                                                                    string finaltoday = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
                                                                                                                    List<string> hitypelist = contentrec.Split(',').ToList();
                                                                                                                    foreach (string hitype in hitypelist)
                                                                                                                    {
                                                                                                                        try
                                                                                                                        {
                                                                                                                            // The same shifts as in the dynamic branch: expiry
                                                                                                                            // +5:30, start −5:30 and end +5:35, with SpecifyKind
                                                                                                                            // only relabelling the value. For example, an end
                                                                                                                            // time of 23:00:00 becomes 04:35:00.000Z on the next
                                                                                                                            // day.
                                                                                                                            string expiredate = DateTime.SpecifyKind(Convert.ToDateTime(expiredatef), DateTimeKind.Utc).AddHours(5).AddMinutes(30).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
                                                                                                                            string fromdatez = DateTime.SpecifyKind(Convert.ToDateTime(fromdate), DateTimeKind.Utc).AddHours(-5).AddMinutes(-30).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
                                                                                                                            string todatez = DateTime.SpecifyKind(Convert.ToDateTime(todated), DateTimeKind.Utc).AddHours(5).AddMinutes(35).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
                                                                                                                            try
                                                                                                                            {
                                                                                                                                string sqlinsertsecond = "insert into a19abhanumberconsentrequestsecond (patientname,abhaaddress,statusd,hip,requestedby,consentid,fromdate,todated,expiredatef,finaltoday,contentrec,abhanumber,linktoken,requestid) values(@patientname,@abhaaddress,'Granted',@hip,@requestedby,@consentid,@fromdate,@todated,@expiredatef,@finaltoday,@contentrec,@abhanumber,@linktoken,@requestid)";
                                                                                                                                sqlcmd = new SqlCommand(sqlinsertsecond, abhaconn);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@patientname", patientname);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@abhaaddress", (object)callquavirixservice.abhaaddress ?? "");
                                                                                                                                sqlcmd.Parameters.AddWithValue("@hip", hipname);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@requestedby", requestedby);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@consentid", (object)receivedRequest.conseedndid ?? "");
                                                                                                                                sqlcmd.Parameters.AddWithValue("@fromdate", fromdatez);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@todated", todatez);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@expiredatef", expiredate);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@finaltoday", finaltoday);
                                                                                                                                sqlcmd.Parameters.AddWithValue("@contentrec", hitype.Trim());
                                                                                                                                // One row is inserted per trimmed hiType, with the
                                                                                                                                // same columns as in the dynamic branch. The abha
                                                                                                                                // number and the session link token are read again
                                                                                                                                // for every insert.
                                                                                                                                sqlcmd.Parameters.AddWithValue("@abhanumber", (object)Global.abhanumberglobalvalues ?? "");
                                                                                                                                sqlcmd.Parameters.AddWithValue("@linktoken", (object)HttpContext.Session.GetString("XtokenSessionmastername") ?? "");
                                                                                                                                sqlcmd.Parameters.AddWithValue("@requestid", consentid);
                                                                                                                                if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                                {
                                                                                                                                    abhaconn.Open();
                                                                                                                                }
                                                                                                                                sqlcmd.ExecuteNonQuery();
                                                                                                                            }
                                                                                                                            catch { }
                                                                                                                        }
                                                                                                                        catch { }
                                                                                                                    }
                                                                                                                }
                                                                                                                catch { }
                                                                                                            }
                                                                                                            catch { }
                                                                                                            try
                                                                                                            {
                                                                                                                // Same update as in the first artefact branch: this
                                                                                                                // consent callback and the two notification rows
                                                                                                                // that started this flow are set to status '1'.
                                                                                                                string sqlcallbacksdone = "update Callbacks set status='1' where id=@id or id=@id1 or id=@id2";
                                                                                                                if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                                                                {
                                                                                                                    abhaconn.Open();
                                                                                                                }
                                                                                                                sqlcmd = new SqlCommand(sqlcallbacksdone, abhaconn);
                                                                                                                sqlcmd.Parameters.AddWithValue("@id", bhgf);
                                                                                                                sqlcmd.Parameters.AddWithValue("@id1", sqlds1.Tables[0].Rows[j]["id"].ToString().Trim());
                                                                                                                sqlcmd.Parameters.AddWithValue("@id2", sqlds.Tables[0].Rows[p]["id"].ToString().Trim());
                                                                                                                sqlcmd.ExecuteNonQuery();
                                                                                                            }
                                                                                                            catch { }
                                                                                                            // Written care-context rows mean the exchange is
                                                                                                            // done, as in the dynamic branch. int1 is set and
                                                                                                            // the g loop ends before any gateway call is made.
                                                                                                            if (typerequest == "same")
                                                                                                            {
                                                                                                                int1 = "Belderendone";
                                                                                                                break;
                                                                                                            }
                                                                                                            // With matching names but no care contexts,
                                                                                                            // PostResponseByGatewaysdabha is called first and
                                                                                                            // its reply is ignored. Every remaining case then
                                                                                                            // calls PostResponseByGatewaysdnotify, and only its
                                                                                                            // "Accepted" reply completes the exchange.
                                                                                                            if (hipname == requestedby)
                                                                                                            {
                                                                                                                receivedRequest1.abhanumber11 = "";
                                                                                                                callquavirixservice.abhaaddress = "";
                                                                                                                var abharesult = Task.Run(receivedRequest1.PostResponseByGatewaysdabha);
                                                                                                                abharesult.Wait();
                                                                                                            }
                                                                                                            var notifyresult = Task.Run(receivedRequest1.PostResponseByGatewaysdnotify);
                                                                                                            notifyresult.Wait();
                                                                                                            result = notifyresult.Result;
                                                                                                            if (result == "Accepted")
                                                                                                            {
                                                                                                                int1 = "Belderendone";
                                                                                                                break;
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                    catch { }
                                                                                                }
                                                                                            }
                                                                                            // Passes int1 from the row loop up to the polling
                                                                                            // loop. The foreach over artefacts still continues
                                                                                            // afterwards.
                                                                                            if (int1 == "Belderendone")
                                                                                            {
                                                                                                break;
                                                                                            }
                                                                                        }

                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                        catch { }
                                                                    }

                                                                    // As in the dynamic branch, the p loop ends after a
                                                                    // ConsentRequest row has been handled, however the
                                                                    // exchange went.
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        catch { }
                                                        // An exception thrown while handling a row drops
                                                        // only that row. int1 is checked after the catch, so
                                                        // a completed exchange still ends the p loop.
                                                        if (int1 == "Belderendone")
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }

                                            }
                                            catch { }
                                            // Ends the xd loop once the exchange is complete.
                                            // Otherwise the loop polls again, up to 80 times, even
                                            // when no new row has arrived.
                                            if (int1 == "Belderendone")
                                            {
                                                break;
                                            }

                                        }

                                    }
                                }
                            }
                            catch { }

                            // Granted-notification path. It is reached only when the hip branch
                            // above read a care-context reference, the consentId and
                            // consentDetail.consentId without throwing.
                            if (notificationtype == "Yes")
                            {
                                // patientm takes the notification status text as it is, and the
                                // request update below writes it to statusd unchanged. A null
                                // status is written as "".
                                patientm = json2object.notification.status;
                                if (carections != null)
                                {
                                    // One abdmtblaccessuhid row is written per care context, with
                                    // automasteid '1', today's date in cdate, and the two consent
                                    // ids from this row: nconsentid from the EventType Request-Id
                                    // and requestmid from notification.consentId. If the ToString
                                    // fails, masterid stays "" and the row is still inserted.
                                    foreach (var careContext in carections)
                                    {
                                        string masterid = "";
                                        try
                                        {
                                            masterid = careContext.careContextReference.ToString();

                                        }
                                        catch
                                        {

                                        }
                                        DateTime values1date = DateTime.Now;
                                        // Formats today's date as "yyyy-MM-dd" by parsing the
                                        // long-date text back through the current culture. The
                                        // time part is dropped.
                                        string values1dates = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(values1date.ToLongDateString().ToString())).ToString();
                                        try
                                        {


                                            string sqlcommandtext = "insert into abdmtblaccessuhid(automasteid,masterid,cdate,status,consentid,nconsentid,requestmid,abhaautoid,patientautoid) values('1',@masterid,@cdate,'1',@consentid,@nconsentid,@requestmid,@abhaautoid,@patientautoid)";
                                            if (abhaconn.State == System.Data.ConnectionState.Closed)
                                            {
                                                abhaconn.Open();
                                            }
                                            sqlcmd = new SqlCommand(sqlcommandtext, abhaconn);
                                            sqlcmd.Parameters.AddWithValue("@masterid", masterid);
                                            sqlcmd.Parameters.AddWithValue("@cdate", values1dates.ToString());
                                            sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                            sqlcmd.Parameters.AddWithValue("@nconsentid", nconsentid ?? "");
                                            sqlcmd.Parameters.AddWithValue("@requestmid", consentRequestId ?? "");
                                            sqlcmd.Parameters.AddWithValue("@abhaautoid", abhaautoidd);
                                            sqlcmd.Parameters.AddWithValue("@patientautoid", masterid);
                                            sqlcmd.ExecuteNonQuery();

                                        }
                                        catch
                                        {

                                        }

                                        // checkm becomes "1" after every care context, whether or
                                        // not the insert succeeded. It does not stop any loop.
                                        checkm = "1";



                                    }
                                }
                                try
                                {
                                    if (notificationtype == "Yes")
                                    {
                                        // hip.name is read without null checks, so a notification
                                        // without a hip name throws here. The catch skips the
                                        // update, checkm stays below "2", and the outer loops go
                                        // on to further rows and passes.
                                        string hip = json2object.notification.consentDetail.hip.name.ToString();
                                        string requestedby = "";
                                        try
                                        {
                                            // The requester is optional. A missing name leaves
                                            // requestedby as "", and the update still runs.
                                            requestedby = json2object.notification.consentDetail.Requester.Name.ToString();
                                        }
                                        catch
                                        {

                                        }
                                        try
                                        {
                                            // Unlike the artefact branches, this sets statusd to
                                            // the notification status rather than a fixed
                                            // 'Granted', and it leaves times untouched.
                                            string sqlStatementev11 = "update a19abhanumberconsentrequest set statusd=@statusd,hip=@hip,requestedby=@requestedby where consentid=@consentid";
                                            if (abhaconn.State == System.Data.ConnectionState.Closed)
                                            {
                                                abhaconn.Open();
                                            }
                                            sqlcmd = new SqlCommand(sqlStatementev11, abhaconn);
                                            sqlcmd.Parameters.AddWithValue("@statusd", patientm ?? "");
                                            sqlcmd.Parameters.AddWithValue("@hip", hip);
                                            sqlcmd.Parameters.AddWithValue("@requestedby", requestedby);
                                            sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                            sqlcmd.ExecuteNonQuery();
                                        }
                                        catch { }

                                        try
                                        {


                                            // checkm "2" and the break end the row loop even when
                                            // the update above failed, because that exception is
                                            // caught separately. The check after the row loop then
                                            // ends the outer loop. The fallback runs next, since
                                            // neither int1 nor int2 is set and Requestmasteidkd
                                            // was set on this path.
                                            checkm = "2";

                                            break;
                                        }
                                        catch { }
                                    }
                                }
                                catch { }
                            }
                            else
                            {
                                // Status-only path, for rows that neither completed the granted
                                // branch nor ended with a finished artefact exchange.
                                string notificationstatus = "";

                                try
                                {
                                    // ConsentRequest.Status is tried first. When ConsentRequest is
                                    // null, the access throws and the catch leaves
                                    // notificationstatus as "". A ConsentRequest whose Status is
                                    // null sets notificationstatus to null instead, which skips
                                    // both the notification.status fallback and the DENIED test.
                                    notificationstatus = json2object.ConsentRequest.Status;
                                }
                                catch { }
                                if (notificationstatus == "")
                                {
                                    try
                                    {

                                        notificationstatus = json2object.notification.status;
                                    }
                                    catch { }
                                }
                                if (notificationstatus != "")
                                {
                                    // A case-sensitive match on "DENIED". In this branch any other
                                    // status leaves the row at status '0', so it is read again on
                                    // later passes.
                                    if (notificationstatus == "DENIED")
                                    {
                                        DateTime values1dated = DateTime.Now;
                                        // Local time as "yyyy-MM-dd HH:mm:ss". It is stored as
                                        // deniedtime on the request's
                                        // a19abhanumberconsentrequestfirst row, next to
                                        // deniedstatu '1'.
                                        string values1datesd = values1dated.ToString("yyyy-MM-dd HH:mm:ss").ToString();
                                        try
                                        {


                                            string sqlStatementev1d11 = "update a19abhanumberconsentrequestfirst set deniedstatu='1',deniedtime=@deniedtime where consentid=@consentid";
                                            if (abhaconn.State == System.Data.ConnectionState.Closed)
                                            {
                                                abhaconn.Open();
                                            }
                                            sqlcmd = new SqlCommand(sqlStatementev1d11, abhaconn);
                                            sqlcmd.Parameters.AddWithValue("@deniedtime", values1datesd);
                                            sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                            sqlcmd.ExecuteNonQuery();
                                        }
                                        catch { }
                                        try
                                        {
                                            // The denial path marks only the current callback as
                                            // handled.
                                            string sqlStatementev1d = "update Callbacks set status='1' where id=@id";
                                            if (abhaconn.State == System.Data.ConnectionState.Closed)
                                            {
                                                abhaconn.Open();
                                            }
                                            sqlcmd = new SqlCommand(sqlStatementev1d, abhaconn);
                                            sqlcmd.Parameters.AddWithValue("@id", bhgf);
                                            sqlcmd.ExecuteNonQuery();

                                        }
                                        catch { }
                                        try
                                        {
                                            // The received status text and status '2' are written
                                            // to the request row. int2 and the break follow the
                                            // update inside the same try, so if the update throws
                                            // the flag stays unset and scanning continues.
                                            string sqlStatementev1 = "update a19abhanumberconsentrequest set  statusd=@statusd,status='2' where consentid=@consentid";
                                            if (abhaconn.State == System.Data.ConnectionState.Closed)
                                            {
                                                abhaconn.Open();
                                            }
                                            sqlcmd = new SqlCommand(sqlStatementev1, abhaconn);
                                            sqlcmd.Parameters.AddWithValue("@statusd", notificationstatus);
                                            sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                            sqlcmd.ExecuteNonQuery();
                                            int2 = "Belderendone";
                                            break;

                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                        catch { }
                        // Stops the row loop as soon as an artefact exchange has completed for
                        // this request.
                        if (int1 == "Belderendone")
                        {
                            break;
                        }
                    }
                }

                // checkm "2" ends polling but still lets the fallback below run. int1 or int2 ends
                // polling and also keeps the fallback from running.
                if (checkm == "2" || int1 == "Belderendone" || int2 == "Belderendone")
                {
                    break;
                }
            }
            // Runs when no artefact exchange completed and no denial was recorded, whether the
            // loop ended through checkm "2" or ran all 120 passes.
            if (int1 != "Belderendone" && int2 != "Belderendone")
            {


                string conf = "";
                // The fallback needs Requestmasteidkd, which only the granted-notification branch
                // sets. Without it nothing more happens, and the action just redirects.
                if (callquavirixservice.Requestmasteidkd != "")
                {

                    try
                    {

                        // Fallback exchange over every abdmtblaccessuhid row with status '1' of
                        // this request. The first row (dj == 0) runs the full ...iyd, ...iydff and
                        // polling sequence. Each later row sends only ...iydf5, and then ...iydff
                        // on "Accepted".
                        string aaf = "select id,masterid,nconsentid,requestmid,consentid from [abdmtblaccessuhid] where status='1' and consentid=@consentid";
                        // The fallback uses a second connection, abhaconn1, declared with using
                        // inside this try, so it is disposed when the try block ends. Its delete
                        // and insert statements still run on abhaconn.
                        DataSet sqlds1d1 = new DataSet();
                        using SqlConnection abhaconn1 = new SqlConnection(conn);
                        if (abhaconn1.State == System.Data.ConnectionState.Closed)
                        {
                            abhaconn1.Open();
                        }
                        sqlcmd = new SqlCommand(aaf, abhaconn1);
                        sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                        SqlDataAdapter sqlda111 = new SqlDataAdapter(sqlcmd);
                        sqlda111.Fill(sqlds1d1);
                        // Each abdmtblaccessuhid row with status '1' for this request drives one
                        // exchange. The query has no ORDER BY, so the rows come in whatever order
                        // the database returns, and that order decides which row counts as the
                        // first.
                        if (sqlds1d1 != null && sqlds1d1.Tables[0].Rows.Count != 0)
                        {
                            for (int dj = 0; dj < sqlds1d1.Tables[0].Rows.Count; dj++)
                            {
                                ABDMM3Controller abdmcontroller = new ABDMM3Controller();
                                abdmcontroller.patientmasteid = sqlds1d1.Tables[0].Rows[dj]["masterid"].ToString();
                                // patientmasteid and consentmasteid are set on a fresh controller
                                // for each row. Only the gateway calls made on abdmcontroller see
                                // these per-row values. Calls on callquavirixservice use the
                                // request-level fields set at the top.
                                abdmcontroller.consentmasteid = sqlds1d1.Tables[0].Rows[dj]["consentid"].ToString();

                                // The first row's ...iyd and ...iydff calls are made on
                                // callquavirixservice. The ...iyf call in the poll below goes
                                // through abdmcontroller, which carries this row's patientmasteid
                                // and consentmasteid.
                                if (dj == 0)
                                {


                                    try
                                    {
                                        var kdkd = Task.Run(callquavirixservice.PostResponseByGatewaysdiyd);
                                        kdkd.Wait();
                                        conf = kdkd.Result;
                                        // Contains is a case-sensitive substring test. Any reply
                                        // that contains "OK" passes here, and only a later reply
                                        // that contains "Accepted" goes on to the poll.
                                        if (conf.Contains("OK"))
                                        {
                                            var dkdkd = Task.Run(callquavirixservice.PostResponseByGatewaysdiydff);
                                            dkdkd.Wait();
                                            conf = dkdkd.Result;
                                            if (conf.Contains("Accepted"))
                                            {




                                                // yesnonow becomes "yes" only after a same-name
                                                // insert has executed, and that ends the poll. A
                                                // different-name result never sets it, so that case
                                                // repeats up to 5 times, calling ...iyf, and ...iydf
                                                // on "Accepted", on every pass that finds a consent
                                                // row.
                                                string yesnonow = "n";
                                                for (int jj = 0; jj < 5; jj++)
                                                {
                                                    string hipd = "";
                                                    string requestedby = "";

                                                    string por = "";
                                                    string id = "";
                                                    // Nothing in this poll marks a callback as handled,
                                                    // so each pass finds the same newest consent row
                                                    // again.
                                                    string sqlStatement12 = "select id, EventType,EventData,ReceivedAt from Callbacks where status='0' order by id desc";
                                                    sqlcmd = new SqlCommand(sqlStatement12, abhaconn1);
                                                    if (abhaconn1.State == System.Data.ConnectionState.Closed)
                                                    {
                                                        abhaconn1.Open();
                                                    }
                                                    SqlDataAdapter sqlda11d11 = new SqlDataAdapter(sqlcmd);
                                                    DataSet sqlds11d11 = new DataSet();
                                                    sqlda11d11.Fill(sqlds11d11);
                                                    if (sqlds11d11 != null && sqlds11d11.Tables[0].Rows.Count != 0)
                                                    {

                                                        for (int i = 0; i < sqlds11d11.Tables[0].Rows.Count; i++)
                                                        {
                                                            try
                                                            {
                                                                // The first row, newest first, that yields a Consent
                                                                // object supplies hipd and requestedby, with no
                                                                // requestid test. A missing ConsentId or hip throws
                                                                // before hipd is set. A missing requester throws
                                                                // after it, which leaves that row's hip name in hipd
                                                                // if no later row succeeds.
                                                                id = sqlds11d11.Tables[0].Rows[i]["id"].ToString().Trim();
                                                                por = sqlds11d11.Tables[0].Rows[i]["EventData"].ToString().Trim();
                                                                var json = JsonConvert.DeserializeObject<twohospoital>(por);
                                                                if (json != null && json.Consent != null)
                                                                {

                                                                    var patientN = json.Consent.ConsentDetail.ConsentId.ToString();
                                                                    hipd = json.Consent.ConsentDetail.Hip.Name.ToString();
                                                                    requestedby = json.Consent.ConsentDetail.Requester.Name.ToString();
                                                                    break;
                                                                }
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                    // An empty hipd means that no consent callback was
                                                    // found on this pass, and the pass ends without any
                                                    // write or gateway call.
                                                    if (hipd != "")
                                                    {
                                                        if (hipd == requestedby)
                                                        {

                                                            // When the scan above broke on a match, por still
                                                            // holds that row's EventData. It is parsed again
                                                            // here to reach careContexts.
                                                            var json = JsonConvert.DeserializeObject<twohospoital>(por);
                                                            if (json != null)
                                                            {
                                                                string notificationsame = "No";
                                                                // A null careContexts list makes the foreach throw.
                                                                // The catch around the whole first-row block then
                                                                // ends the fallback's work for that row.
                                                                var carections = json.Consent.ConsentDetail.careContexts;
                                                                foreach (var careContext in carections)
                                                                {
                                                                    string masterid = "";
                                                                    try
                                                                    {
                                                                        masterid = careContext.careContextReference.ToString();
                                                                        notificationsame = "same";
                                                                        try
                                                                        {

                                                                            // Before re-inserting, the abdmtblaccessuhid rows
                                                                            // with this masterid that belong to this request
                                                                            // are deleted. The new row then leaves
                                                                            // first1 empty and sets typerequest to "same".
                                                                            string sqlStatement = "delete from abdmtblaccessuhid where masterid=@masterid and consentid=@consentid";
                                                                            if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                            {
                                                                                abhaconn.Open();
                                                                            }
                                                                            sqlcmd = new SqlCommand(sqlStatement, abhaconn);
                                                                            sqlcmd.Parameters.AddWithValue("@masterid", masterid);
                                                                            sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                                                            sqlcmd.ExecuteNonQuery();

                                                                        }
                                                                        catch { }

                                                                        try
                                                                        {
                                                                            string sqlcommandtest = "insert into abdmtblaccessuhid(masterid,status,consentid,automasteid,first1,second2,third3,typerequest,patientautoid) values(@masterid,'1',@consentid,'3','',@second2,@third3,@typerequest,@patientautoid)";
                                                                            if (abhaconn.State == System.Data.ConnectionState.Closed)
                                                                            {
                                                                                abhaconn.Open();
                                                                            }
                                                                            sqlcmd = new SqlCommand(sqlcommandtest, abhaconn);
                                                                            sqlcmd.Parameters.AddWithValue("@masterid", masterid);
                                                                            sqlcmd.Parameters.AddWithValue("@consentid", requestid);
                                                                            sqlcmd.Parameters.AddWithValue("@second2", hipd);
                                                                            sqlcmd.Parameters.AddWithValue("@third3", requestedby);
                                                                            sqlcmd.Parameters.AddWithValue("@typerequest", notificationsame);
                                                                            sqlcmd.Parameters.AddWithValue("@patientautoid", masterid);
                                                                            sqlcmd.ExecuteNonQuery();
                                                                            // The flag is set only after ExecuteNonQuery
                                                                            // returns, so a failed insert lets the poll try
                                                                            // again on the next pass.
                                                                            yesnonow = "yes";



                                                                        }
                                                                        catch { }
                                                                    }
                                                                    catch
                                                                    {

                                                                    }

                                                                }

                                                            }

                                                        }
                                                        else
                                                        {
                                                            // Different names: the per-row helper sends ...iyf,
                                                            // and only an "Accepted" reply leads to ...iydf on
                                                            // the request-level helper.
                                                            var kdkdf = Task.Run(abdmcontroller.PostResponseByGatewaysdiyf);
                                                            kdkdf.Wait();
                                                            conf = kdkdf.Result;
                                                            if (conf.Contains("Accepted"))
                                                            {
                                                                var dkdkdd = Task.Run(callquavirixservice.PostResponseByGatewaysdiydf);
                                                                dkdkdd.Wait();
                                                                conf = dkdkdd.Result;
                                                            }
                                                        }
                                                    }
                                                    if (yesnonow == "yes")
                                                    {
                                                        break;
                                                    }

                                                }



                                            }



                                        }
                                    }
                                    catch { }
                                }
                                else
                                {
                                    // Each row after the first sends ...iydf5 through its own
                                    // helper and, on a reply containing "Accepted", sends ...iydff
                                    // through callquavirixservice. These rows trigger no polling
                                    // and no database writes.
                                    try
                                    {

                                        var kdkdf = Task.Run(abdmcontroller.PostResponseByGatewaysdiydf5);
                                        kdkdf.Wait();
                                        conf = kdkdf.Result;
                                        if (conf.Contains("Accepted"))
                                        {
                                            var dkdkdk = Task.Run(callquavirixservice.PostResponseByGatewaysdiydff);
                                            dkdkdk.Wait();
                                            conf = dkdkdk.Result;
                                        }
                                    }
                                    catch { }
                                }

                            }
                        }
                    }
                    catch
                    {

                    }


                }


            }
            // Every path that reaches the end of the method redirects to the Index action: a
            // denial, a completed exchange, the fallback, or 120 passes with no result. Exceptions
            // from a null data1 or from the unguarded main-scan query leave the method before this
            // point.
            return RedirectToAction("Index");
        }

    }
}
