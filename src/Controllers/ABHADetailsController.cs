/*
 * Gathers a patient's ABHA details for display and pulls their ABHA card from a remote API.
 * AbhaDetailIndex reads the rows saved for the current session id, then looks up the newest
 * reception record with the same ABHA number, then writes the saved contact details into reception
 * rows whose pancard equals that number without dashes, and renders the result.
 * SendHttpRequestAsyndownloadanewverify gets an access token, fetches the card from one of two
 * configured endpoints, returns it as base64 and keeps the raw bytes in session. DownloadImage
 * serves those bytes, so it only finds a file after a download has run in the same session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    [SessionCheck]
    public partial class ABHADetailsController : Controller
    {

        /// <summary>
        /// Supplies the "DatabaseConnection" connection string used by the index page and the card
        /// download.
        /// </summary>
        private readonly IConfiguration _configuration;
        public ABHADetailsController(IConfiguration configuration)
        {
            _configuration = configuration;
        }
        /// <summary>
        /// Holds the access token taken in this request; the card download runs only when it is
        /// non-empty, and it starts empty for every new controller instance.
        /// </summary>
        string Sessiontokevalues = "";
        private string fijalabhaaddressnoverifycode = "";
        private string finalresultofabdmworkinkdkd = "";
        /// <summary>
        /// Runs three database steps in a fixed order on one connection; each sits in its own try
        /// with an empty catch, so a failing step leaves its values at their defaults and the view
        /// still renders.
        /// </summary>
        public IActionResult AbhaDetailIndex()
        {
            // The using declaration disposes the connection when the method returns; each step
            // reopens it only if it is closed.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd;
            string valueofpatientaddress = "";
            string valueofpatientcontant = "";
            string valueofpatientabhano = "";
            string vallueusernamepatient = "";
            string dsdssdk = "";
            string dsdsdsdd = "";
            string statenamewritekkdkd = "";
            string districtnamewrigtdkdkd = "";
            string pincodewritedddd = "";
            string imagewritedkdkd = "";
            string usernamewritekkd = "";
            // View model; its two lists stay null when a step fails before assigning them.
            Priscription hip = new Priscription();

            try
            {
                List<Priscription> pris2 = new List<Priscription>();
                // Rows are keyed by the current session id; with several rows each one is added to
                // the list, but the locals used later keep the last row's values.
                string finalsqlquerys = "SELECT messageboxdd, firstname, secondname, lastname, dateofbirthdae, addresdkddk, stateNamekddk, districtNamekddk, pinCodekddk, mobilekddk, abhaNumberkddk1, abhaAddresskddk, fullNamekddk, genderfinald, base64Image, tokennof  from [19abundaleabdmn] where sessionid=@sessionid";
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd = new SqlCommand(finalsqlquerys, con);
                cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                using SqlDataReader dss = cmd.ExecuteReader();
                while (dss.Read())
                {
                    Priscription subpris = new Priscription();
                    subpris.firstname = dss["firstname"].ToString(); dsdssdk = dss["firstname"].ToString();
                    subpris.secondname = dss["secondname"].ToString(); dsdsdsdd = dss["secondname"].ToString();
                    subpris.lastname = dss["lastname"].ToString(); usernamewritekkd = dss["lastname"].ToString();
                    subpris.dateofbirthabhanew = dss["dateofbirthdae"].ToString();
                    subpris.addresdkddk = dss["addresdkddk"].ToString(); valueofpatientaddress = dss["addresdkddk"].ToString();
                    subpris.stateNamekddk = dss["stateNamekddk"].ToString(); statenamewritekkdkd = dss["stateNamekddk"].ToString();
                    subpris.districtNamekddk = dss["districtNamekddk"].ToString(); districtnamewrigtdkdkd = dss["districtNamekddk"].ToString();
                    subpris.pinCodekddk = dss["pinCodekddk"].ToString(); pincodewritedddd = dss["pinCodekddk"].ToString();
                    subpris.mobilekddk = dss["mobilekddk"].ToString(); valueofpatientcontant = dss["mobilekddk"].ToString();
                    subpris.abhaNumberkddk1 = dss["abhaNumberkddk1"].ToString();
                    subpris.abhaAddresskddk = dss["abhaAddresskddk"].ToString();
                    valueofpatientabhano = dss["abhaNumberkddk1"].ToString();
                    subpris.fullNamekddk = dss["fullNamekddk"].ToString(); vallueusernamepatient = dss["fullNamekddk"].ToString();
                    subpris.genderfinald = dss["genderfinald"].ToString();
                    subpris.abhadetailsprofileimagephooto = dss["base64Image"].ToString();
                    // The image is written to session and read straight back, with null turned
                    // into "", so the later update uses this staged image even if the reception
                    // lookup replaces the session value.
                    HttpContext.Session.SetString("ABDMimageofpatientdetaisd", dss["base64Image"].ToString()); imagewritedkdkd = (HttpContext.Session.GetString("ABDMimageofpatientdetaisd") ?? "");
                    subpris.tokennofordownloadvalueskdd = dss["tokennof"].ToString();
                    subpris.messaekdkdkdk = dss["messageboxdd"].ToString();

                    pris2.Add(subpris);
                }
                // The same connection runs later commands, which needs this reader closed unless
                // multiple active result sets are enabled.
                dss.Close();
                hip.Fillchiefcomplaintdetailsd = pris2;
            }
            catch
            {

            }
            string valueabhano = "";
            try
            {
                List<Priscription> pris23 = new List<Priscription>();
                try
                {
                    // Dashes are removed so the number matches stored values, e.g.
                    // "12-3456-7890-1234" becomes "12345678901234".
                    valueabhano = valueofpatientabhano.Replace("-", string.Empty);
                }
                catch
                {

                }
                string tesingdata = "";
                // Without a staged ABHA number this lookup is skipped, valueabhano stays "", and
                // the update below is skipped too.
                if (valueofpatientabhano != "")
                {
                    // Ordering by rep_detailid descending with top 1 picks the newest detail row
                    // for that ABHA number; the goudno alias carries the reception UHID.
                    tesingdata = "select top 1 t.address,t.phno,t.state,t.distincd,t.pincode, t1.abhanumber,T1.abhaaddress,t.[20newrecord5] as 'goudno',t.photoimage from tblreception t " +
                      "inner join tblreception_detail t1 on (t.repid=t1.repid) where t1.abhanumber=@abhanumber order by t1.rep_detailid desc";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(tesingdata, con);
                    cmd.Parameters.AddWithValue("@abhanumber", valueabhano);
                    using SqlDataReader subpris = cmd.ExecuteReader();
                    while (subpris.Read())
                    {
                        Priscription valuesperfrom = new Priscription();
                        // Replaces the staged image under the same session key with the photo
                        // already on the reception record.
                        HttpContext.Session.SetString("ABDMimageofpatientdetaisd", subpris["photoimage"].ToString());
                        valuesperfrom.abhaAddresskddk = subpris["abhaaddress"].ToString();
                        valuesperfrom.addresdkddk = subpris["address"].ToString();
                        valuesperfrom.stateNamekddk = subpris["state"].ToString();
                        valuesperfrom.districtNamekddk = subpris["distincd"].ToString();
                        valuesperfrom.pinCodekddk = subpris["pincode"].ToString();
                        valuesperfrom.mobilekddk = subpris["phno"].ToString();
                        // Builds the notice shown to the user, e.g. "Patient already linked with
                        // this UHID is 1024" when goudno is 1024.
                        valuesperfrom.messaekdkdkdk = "Patient already linked with this UHID is " + subpris["goudno"].ToString();
                        pris23.Add(valuesperfrom);
                    }
                    subpris.Close();
                    hip.thiscodeforabdmfillreocrd = pris23;
                }
            }
            catch
            {

            }
            // Falls back to the full name when the staged row had no first name.
            if (dsdssdk == null || dsdssdk == "")
            {
                dsdssdk = vallueusernamepatient;
            }
            try
            {
                // Updates every reception row whose pancard equals the dashless ABHA number,
                // writing the staged contact fields, the full name and the staged image.
                string extracod = " update tblreception set phno=@phno,address=@address,Patientname=@patientname,state=@state,distincd=@distincd," +
                           "pincode=@pincode,photoimage=@photoimage where pancard=@pancard";
                cmd = new SqlCommand(extracod, con);
                cmd.Parameters.AddWithValue("@phno", valueofpatientcontant);
                cmd.Parameters.AddWithValue("@address", valueofpatientaddress);
                cmd.Parameters.AddWithValue("@patientname", vallueusernamepatient);
                cmd.Parameters.AddWithValue("@state", statenamewritekkdkd);
                cmd.Parameters.AddWithValue("@distincd", districtnamewrigtdkdkd);
                cmd.Parameters.AddWithValue("@pincode", pincodewritedddd);
                cmd.Parameters.AddWithValue("@photoimage", imagewritedkdkd);
                cmd.Parameters.AddWithValue("@pancard", valueabhano);
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                // Skipping an empty number keeps the update from matching rows with an empty
                // pancard.
                if (valueabhano != "")
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {

            }
            // The model is returned whatever happened above, so the view must cope with null
            // lists.
            return View(hip);
        }

        public IActionResult ABHAIndex()
        {
            return View();
        }


        /// <summary>
        /// Builds a one-item list carrying the hospital name and the signed-in user's full name
        /// from Global for the creation page.
        /// </summary>
        public IActionResult AbhacreateIndex()
        {
            Priscription hip = new Priscription();
            List<Priscription> pris = new List<Priscription>();
            Priscription subpris = new Priscription();
            subpris.HospitalnameTestname = Global.xsmdidhiuname;
            subpris.HospitalnameTestnameusername = Global.User_FullName;
            pris.Add(subpris);
            hip.Fillchiefcomplaintdetailsd = pris;
            return View(hip);
        }

        /// <summary>
        /// Returns 404 until SendHttpRequestAsyndownloadanewverify has stored card bytes in this
        /// session; each later download overwrites them.
        /// </summary>
        public IActionResult DownloadImage()
        {
            // The card this user's session downloaded last
            if (HttpContext.Session.TryGetValue("savedImage.jpg", out byte[] fileBytes))
            {

                // Return the file as a FileResult
                return File(fileBytes, "application/octet-stream", "savedImage.jpg");
            }

            // File not found
            return NotFound();
        }

        /// <summary>
        /// Gets a token, then the card bytes, and answers with JSON carrying true and a base64
        /// string, which is empty if no token was found or the download failed.
        /// </summary>
        [HttpGet]
        public async Task<JsonResult> SendHttpRequestAsyndownloadanewverify(string accessddd)
        {
            // GetAccessAsync runs on a thread-pool task and Wait blocks until it ends; a faulted
            // task throws an AggregateException here, before the try below.
            Task<string> apiResult = Task.Run(async () =>
            {
                var result = await GetAccessAsync();
                return result;
            });
            apiResult.Wait();
            var resultSetValue = apiResult.Result;

            // Parsing happens only when the text contains "accessToken"; otherwise the field stays
            // empty and no request is sent.
            if (resultSetValue.Contains("accessToken"))
            {
                JObject jsons = JObject.Parse(resultSetValue);
                string accessToken = jsons["accessToken"].ToString();
                // The token goes into Global.Sessionmastername, which is what the Authorization
                // header reads, and into the instance field that gates the download.
                Global.Sessionmastername = accessToken;
                Sessiontokevalues = accessToken;
                string expiresIn = jsons["expiresIn"].ToString();
            }

            string base64Image = "";
            try
            {
                if (Sessiontokevalues != "")
                {
                    string connectionString = _configuration.GetConnectionString("DatabaseConnection");
                    SqlConnection con = new SqlConnection(connectionString);

                    // A session value of "3" selects the phrcardapiworkglobal endpoint; any other
                    // value, or none (read as "0"), selects accountabhacardapiworkglobal. The two
                    // branches differ only in URL and in the X-token header's casing, and HTTP
                    // header names are case-insensitive.
                    if ((HttpContext.Session.GetString("checkstatusbothtop2ornot") ?? "0") == "3")
                    {
                        using (var client = new HttpClient())
                        {
                            var request1 = new HttpRequestMessage(HttpMethod.Get, Global.phrcardapiworkglobal);
                            // X-token carries this session's XtokenSessionmastername value,
                            // REQUEST-ID is a new GUID per call, and TIMESTAMP is UTC with
                            // milliseconds and a Z suffix.
                            request1.Headers.Add("X-token", "Bearer " + HttpContext.Session.GetString("XtokenSessionmastername"));
                            request1.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                            request1.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                            request1.Headers.Add("Authorization", "Bearer " + Global.Sessionmastername);

                            HttpResponseMessage responsepatientdownload = await client.SendAsync(request1);
                            // A non-success status throws here; the empty catch swallows it and
                            // the method returns an empty base64 string.
                            responsepatientdownload.EnsureSuccessStatusCode();
                            string responseContent = await responsepatientdownload.Content.ReadAsStringAsync();
                            // Convert the response content to a byte array            
                            byte[] buffer = await responsepatientdownload.Content.ReadAsByteArrayAsync();
                            byte[] bytedatafile = buffer;
                            // The client receives base64 text, while the session keeps the raw
                            // bytes for DownloadImage.
                            base64Image = Convert.ToBase64String(bytedatafile);
                            string base64 = base64Image = Convert.ToBase64String(bytedatafile);
                            byte[] bytefinalDocument = Convert.FromBase64String(base64);
                            // Stores the card under the session key "savedImage.jpg", the same key
                            // DownloadImage reads, replacing any earlier card.
                            HttpContext.Session.Set("savedImage.jpg", bytedatafile);
                            ViewBag.Base64Image = base64Image;
                            var buffers = System.Text.Encoding.UTF8.GetBytes(responseContent);
                            var jsonString = System.Text.Encoding.UTF8.GetString(buffers);
                            string bbddddddddddddd = jsonString;
                        }
                    }
                    else
                    {
                        using (var client = new HttpClient())
                        {
                            var request1 = new HttpRequestMessage(HttpMethod.Get, Global.accountabhacardapiworkglobal);
                            request1.Headers.Add("X-Token", "Bearer " + HttpContext.Session.GetString("XtokenSessionmastername"));
                            request1.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                            request1.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                            request1.Headers.Add("Authorization", "Bearer " + Global.Sessionmastername);

                            HttpResponseMessage responsepatientdownload = await client.SendAsync(request1);
                            // Same status check as the other branch: a failure leaves base64Image
                            // empty.
                            responsepatientdownload.EnsureSuccessStatusCode();
                            string responseContent = await responsepatientdownload.Content.ReadAsStringAsync();

                            // Convert the response content to a byte array            
                            byte[] buffer = await responsepatientdownload.Content.ReadAsByteArrayAsync();
                            byte[] bytedatafile = buffer;
                            base64Image = Convert.ToBase64String(bytedatafile);
                            string base64 = base64Image = Convert.ToBase64String(bytedatafile);
                            byte[] bytefinalDocument = Convert.FromBase64String(base64);
                            // Stores this endpoint's card under the same session key, so
                            // DownloadImage serves whichever branch ran last.
                            HttpContext.Session.Set("savedImage.jpg", bytedatafile);
                            ViewBag.Base64Image = base64Image;
                            var buffers = System.Text.Encoding.UTF8.GetBytes(responseContent);
                            var jsonString = System.Text.Encoding.UTF8.GetString(buffers);
                            string bbddddddddddddd = jsonString;
                        }
                    }
                }
            }
            catch
            {

            }

            // The first value is always true, so callers tell success from failure by whether the
            // base64 string is empty.
            return Json(new aj<bool, string>(true, base64Image));
        }
    }
}
