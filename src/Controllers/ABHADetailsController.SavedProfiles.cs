/*
 * Reads the ABHA profile rows stored under the current session id and returns them as JSON. It
 * also fetches the ABHA card image from a remote API. Three read actions query a profile table
 * keyed by HttpContext.Session.Id, map each row onto a Priscription and copy the profile image
 * into session. Two of them also search tblreception for a registration that already carries the
 * same ABHA number. The card action first gets an access token through GetAccessAsync, keeps it in
 * Global.Sessionmastername and Sessiontokevalues, then calls the card endpoint with that token and
 * the X-Token held in session. Most failures inside the query and HTTP blocks are caught and
 * swallowed, so callers get an empty or partial result instead of an error.
 */
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Timers;
using System;
using System.IO;
using System.Net.Mail;
using System.Linq;
using System.Xml.Serialization;
using System.Net;
using WebApplication1.Models;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Net.Http.Json;
using Microsoft.Extensions.Configuration;
using System.Net.Http.Headers;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WebApplication1.Controllers
{
    public partial class ABHADetailsController : Controller

    {
        /// <summary>
        /// Returns every row of [19abundaleabdmncreate] stored for the caller's session as a list
        /// of Priscription objects. Each row also reports whether an existing reception
        /// registration already holds its ABHA number.
        /// </summary>
        public async Task<JsonResult> GetPatientInfothismelsaviocreateabha(string accessddd)
        {
            {
                //////HOSPITAL CODE///////
                string connectionString = _configuration.GetConnectionString("DatabaseConnection");
                using SqlConnection connection = new SqlConnection(connectionString);
                SqlCommand cmd;
                string idfick = "";
                Priscription dbHelperr = new Priscription();
                // These three values are sent back with each row. The two flags stay "N" and the
                // phone stays empty when no registration matches.
                string abdmabhadrressdetaild = "N";
                string gouhhidettg = "N";
                string mobileemrjshkdskds = "";
                //////HOSPITAL CODE///////
                {
                    // The empty catch below absorbs any query or mapping exception, so the action
                    // still returns JSON built from whatever Fillchiefcomplaintdetailsd holds.
                    try
                    {
                        List<Priscription> chiefcomplaintdetails = new List<Priscription>();
                        String query = "select messagedd,statusd,firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image,tokennof from [19abundaleabdmncreate] where sessionid=@sessionid";
                        // The connection was just created, so it is closed here. The same check
                        // guards the second query, which reuses this connection.
                        if (connection.State == ConnectionState.Closed)
                        {
                            connection.Open();
                        }
                        cmd = new SqlCommand(query, connection);
                        // Rows are matched on the ASP.NET Core session id, so a browser only sees
                        // rows written under its own session.
                        cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            Priscription ret = new Priscription();
                            ret.firstname = dr["firstname"].ToString();
                            ret.secondname = dr["secondname"].ToString();
                            ret.lastname = dr["lastname"].ToString();
                            ret.dateofbirthabhanew = dr["dateofbirthdae"].ToString();
                            ret.addresdkddk = dr["addresdkddk"].ToString();
                            ret.stateNamekddk = dr["stateNamekddk"].ToString();
                            ret.districtNamekddk = dr["districtNamekddk"].ToString();
                            ret.pinCodekddk = dr["pinCodekddk"].ToString();
                            // Global is accessed through its type name, so this value is static
                            // and shared by all requests. When it is non-empty it replaces the
                            // stored mobile on every row.
                            if (Global.abdmmobilenumberdetailsd == "")
                            {
                                ret.mobilekddk = dr["mobilekddk"].ToString();
                            }
                            else
                            {
                                ret.mobilekddk = Global.abdmmobilenumberdetailsd.ToString();
                            }
                            // Reset for each row so that a registration match found for one row is
                            // not reported against the next row.
                            abdmabhadrressdetaild = "N";
                            gouhhidettg = "N";
                            mobileemrjshkdskds = "";
                            ret.abhaNumberkddk1 = dr["abhaNumberkddk1"].ToString();
                            ret.abhaAddresskddk = dr["abhaAddresskddk"].ToString();
                            idfick = dr["abhaNumberkddk1"].ToString();
                            // "N" marks a row with no ABHA number, and the lookup is skipped. An
                            // empty value is also skipped by the check below.
                            if (idfick != "N")
                            {
                                try
                                {
                                    string lastfourdigitsentertwo = "";
                                    try
                                    {
                                        // Holds the whole number with hyphens removed, not only
                                        // four digits. For example, "11-2222-3333-4444" becomes
                                        // "11222233334444", and the lookup compares against that
                                        // form.
                                        lastfourdigitsentertwo = idfick.Replace("-", string.Empty);
                                    }
                                    catch
                                    {
                                    }
                                    if (idfick != "")
                                    {
                                        // DISTINCT collapses identical joined rows. If several
                                        // registrations still match, the loop below keeps the
                                        // values from the last one read.
                                        string querylast = "select distinct t.phno, t1.abhanumber,t1.abhaaddress,t1.goudno from tblreception t inner join tblreception_detail t1 on (t.repid=t1.repid) where t1.abhanumber=@abhanumber";
                                        if (connection.State == ConnectionState.Closed)
                                        {
                                            connection.Open();
                                        }
                                        cmd = new SqlCommand(querylast, connection);
                                        cmd.Parameters.AddWithValue("@abhanumber", lastfourdigitsentertwo);
                                        // This reader opens while dr is still open on the same
                                        // connection. Any exception here is swallowed by the catch
                                        // below, leaving the row's flags at "N" and the phone
                                        // empty.
                                        SqlDataReader drv = cmd.ExecuteReader();
                                        while (drv.Read())
                                        {
                                            abdmabhadrressdetaild = drv["abhaaddress"].ToString();
                                            mobileemrjshkdskds = drv["phno"].ToString();
                                            // The message embeds goudno from the matched
                                            // registration. For example, goudno 1045 gives
                                            // "Patient already linked with this UHID is 1045".
                                            gouhhidettg = "Patient already linked with this UHID is " + drv["goudno"].ToString();
                                        }
                                        drv.Close();
                                    }
                                }
                                catch
                                {

                                }
                            }
                            ret.fullNamekddk = dr["fullNamekddk"].ToString();
                            ret.genderfinald = dr["genderfinald"].ToString();
                            ret.abhadetailsprofileimagephooto = dr["base64Image"].ToString();
                            // The session key is overwritten for each row, so after the loop it
                            // holds the image of the last row read.
                            HttpContext.Session.SetString("ABDMimageofpatientdetaisd", dr["base64Image"].ToString());
                            ret.tokennofordownloadvalueskdd = dr["tokennof"].ToString();
                            ret.ABHAStatusdetaild = dr["statusd"].ToString();
                            ret.messaekdkdkdk = dr["messagedd"].ToString();
                            // Phone number taken from the matched registration, or empty when
                            // nothing matched. It is returned alongside the stored mobile in
                            // mobilekddk.
                            ret.mobilekddk1 = mobileemrjshkdskds.ToString();
                            ret.abdmabhadrressdetaildcreateindex = abdmabhadrressdetaild.ToString();
                            ret.abdmuhiddetaildcreateindex = gouhhidettg.ToString();
                            chiefcomplaintdetails.Add(ret);
                        }
                        dr.Close();
                        // The list is assigned only after the loop finishes. An exception during
                        // the read therefore drops every row gathered so far.
                        dbHelperr.Fillchiefcomplaintdetailsd = chiefcomplaintdetails;
                    }
                    catch
                    {
                    }
                    // This sits outside the try, so a JSON result is always returned. When the
                    // session has no rows, the list is empty.
                    return Json(dbHelperr.Fillchiefcomplaintdetailsd);
                }
            }
        }
        /// <summary>
        /// Gets an access token, downloads the ABHA card image with it and returns the image as a
        /// base64 string in JSON.
        /// </summary>
        public async Task<JsonResult> verifiySendHttpRequestAsyndownloadabhacarddetailsd(string accessddd)
        {
            // GetAccessAsync runs on a thread-pool thread while the request thread blocks on Wait.
            // A failure there surfaces from Wait as an AggregateException outside the try below,
            // so it is not swallowed.
            var task = Task.Run(async () =>
            {
                string gsh = await GetAccessAsync();
                return gsh;
            });
            task.Wait();
            string b878878 = task.Result;
            // Only a response containing "accessToken" updates the token. Otherwise
            // Global.Sessionmastername and Sessiontokevalues keep whatever an earlier call stored.
            // JObject.Parse throws here if the text contains that word but is not valid JSON.
            if (b878878.Contains("accessToken"))
            {
                JObject asgs7d6tstdhyjikl = JObject.Parse(b878878);
                string asgs77 = asgs7d6tstdhyjikl["accessToken"].ToString();
                // A static value, so the most recent token is shared by every request from every
                // user.
                Global.Sessionmastername = asgs77;
                Sessiontokevalues = asgs77;
                string expiryIn = asgs7d6tstdhyjikl["expiresIn"].ToString();
            }
            string base64Image = "";
            try
            {
                // Skipped only when the token is an empty string. A token kept from an earlier
                // call still passes this check.
                if (Sessiontokevalues != "")
                {
                    string url = "";
                    HttpClient httpClient = new HttpClient();
                    // Create an HttpClient instance
                    HttpClient client = new HttpClient();

                    // Create an HTTP request message
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, Global.accountabhacardapiworkglobal);

                    // Add headers to the request
                    request.Headers.Add("X-Token", "Bearer " + (HttpContext.Session.GetString("abdmxTOKENFORFERIYABDM") ?? ""));
                    // Each call carries a fresh GUID as its request id and a UTC timestamp to the
                    // millisecond that ends in Z.
                    request.Headers.Add("REQUEST-ID", Guid.NewGuid().ToString());
                    request.Headers.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                    // The bearer token comes from the static Global.Sessionmastername set above,
                    // not from this user's session.
                    request.Headers.Add("Authorization", "Bearer " + Global.Sessionmastername);

                    // Send the request and get the response
                    HttpResponseMessage response = await client.SendAsync(request);

                    // Ensure the response is successful
                    response.EnsureSuccessStatusCode();

                    // Read the response content as a string
                    string responseContent = await response.Content.ReadAsStringAsync();


                    // Retrieve the image as a byte array
                    byte[] imageBytes = await response.Content.ReadAsByteArrayAsync();

                    // Convert the byte array to a base64 string
                    base64Image = Convert.ToBase64String(imageBytes);


                    // Convert base64 string to byte array
                    byte[] imageBytesvelibv = Convert.FromBase64String(base64Image);

                    // Keep the card in this user's session for DownloadImage
                    HttpContext.Session.Set("savedImage.jpg", imageBytes);



                    ViewBag.Base64Image = base64Image;
                    // Convert the string to a byte array using UTF-8 encoding
                    byte[] byteArray = Encoding.UTF8.GetBytes(responseContent);
                    // Convert the byte array back to a string
                    string asciiString = Encoding.UTF8.GetString(byteArray);
                    string serializedstring33 = asciiString;
                }
            }
            catch
            { }
            // success is true even when no token was available or the download failed. Callers
            // must check whether Templateis is empty.
            return Json(new
            {
                success = true,
                Templateis = base64Image
            }); ;
        }
        /// <summary>
        /// Performs the same session lookup as the create variant, but against [19abundaleabdmn].
        /// The mobile comes straight from the row, no linked phone is returned, and the row's
        /// tokennof is also copied into session.
        /// </summary>
        public async Task<JsonResult> GetPatientInfothismelsavioferifybha(string accessddd)
        {
            {
                //////HOSPITAL CODE///////
                string connectionString = _configuration.GetConnectionString("DatabaseConnection");
                using SqlConnection connection = new SqlConnection(connectionString);
                SqlCommand cmd;
                string idfick = "";
                Priscription dbHelperr = new Priscription();
                string abdmabhadrressdetaild = "N";
                string gouhhidettg = "N";
                //////HOSPITAL CODE///////
                {
                    try
                    {
                        List<Priscription> chiefcomplaintdetails = new List<Priscription>();
                        // messageboxdd is aliased as messagedd so the mapping below can read the
                        // same column name as the create variant.
                        String query = "select messageboxdd AS 'messagedd',statusd,firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image,tokennof from [19abundaleabdmn] where sessionid=@sessionid";
                        if (connection.State == ConnectionState.Closed)
                        {
                            connection.Open();
                        }
                        cmd = new SqlCommand(query, connection);
                        cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            Priscription ret = new Priscription();
                            ret.firstname = dr["firstname"].ToString();
                            ret.secondname = dr["secondname"].ToString();
                            ret.lastname = dr["lastname"].ToString();
                            ret.dateofbirthabhanew = dr["dateofbirthdae"].ToString();
                            ret.addresdkddk = dr["addresdkddk"].ToString();
                            ret.stateNamekddk = dr["stateNamekddk"].ToString();
                            ret.districtNamekddk = dr["districtNamekddk"].ToString();
                            ret.pinCodekddk = dr["pinCodekddk"].ToString();
                            // No override from the static mobile value applies here, unlike the
                            // create variant.
                            ret.mobilekddk = dr["mobilekddk"].ToString();
                            ret.abhaNumberkddk1 = dr["abhaNumberkddk1"].ToString();
                            ret.abhaAddresskddk = dr["abhaAddresskddk"].ToString();
                            abdmabhadrressdetaild = "N";
                            gouhhidettg = "N";
                            idfick = dr["abhaNumberkddk1"].ToString();
                            // "N" or an empty ABHA number skips the registration lookup, leaving
                            // both flags at "N".
                            if (idfick != "N")
                            {
                                try
                                {
                                    string lastfourdigitsentertwo = "";
                                    try
                                    {
                                        // Hyphens are stripped before the lookup, so
                                        // "11-2222-3333-4444" is searched as "11222233334444".
                                        lastfourdigitsentertwo = idfick.Replace("-", string.Empty);
                                    }
                                    catch
                                    {
                                    }
                                    if (idfick != "")
                                    {
                                        // The same registration lookup as the create variant, but
                                        // without phno because this action returns no linked
                                        // phone.
                                        string querylast = "select distinct t1.abhanumber,t1.abhaaddress,t1.goudno from tblreception t inner join tblreception_detail t1 on (t.repid=t1.repid) where t1.abhanumber=@abhanumber";
                                        if (connection.State == ConnectionState.Closed)
                                        {
                                            connection.Open();
                                        }
                                        cmd = new SqlCommand(querylast, connection);
                                        cmd.Parameters.AddWithValue("@abhanumber", lastfourdigitsentertwo);
                                        SqlDataReader drv = cmd.ExecuteReader();
                                        // When several registrations match, the last one read sets
                                        // the address and the message.
                                        while (drv.Read())
                                        {
                                            abdmabhadrressdetaild = drv["abhaaddress"].ToString();
                                            gouhhidettg = "Patient already linked with this UHID is " + drv["goudno"].ToString();
                                        }
                                        drv.Close();
                                    }
                                }
                                catch
                                {

                                }
                            }
                            ret.fullNamekddk = dr["fullNamekddk"].ToString();
                            ret.genderfinald = dr["genderfinald"].ToString();
                            ret.abhadetailsprofileimagephooto = dr["base64Image"].ToString();
                            HttpContext.Session.SetString("ABDMimageofpatientdetaisd", dr["base64Image"].ToString());
                            ret.tokennofordownloadvalueskdd = dr["tokennof"].ToString();
                            // The token is stored in session so other actions can read it. With
                            // several rows, the last row's token is the one kept.
                            HttpContext.Session.SetString("XtokenSessionmastername", dr["tokennof"].ToString());
                            ret.ABHAStatusdetaild = dr["statusd"].ToString();
                            ret.messaekdkdkdk = dr["messagedd"].ToString();
                            ret.abdmabhadrressdetaildcreateindex = abdmabhadrressdetaild.ToString();
                            ret.abdmuhiddetaildcreateindex = gouhhidettg.ToString();
                            chiefcomplaintdetails.Add(ret);
                        }
                        dr.Close();
                        // The list is assigned only once the loop completes, so a mid-read
                        // exception returns no rows.
                        dbHelperr.Fillchiefcomplaintdetailsd = chiefcomplaintdetails;
                    }
                    catch
                    {
                    }
                    return Json(dbHelperr.Fillchiefcomplaintdetailsd);
                }
            }
        }
        /// <summary>
        /// Reads the same session rows from [19abundaleabdmn] without status or a registration
        /// lookup. It reports messageboxdd as the linked UHID, and the list goes into
        /// thiscodeforabdmfillreocrd instead of Fillchiefcomplaintdetailsd.
        /// </summary>
        public async Task<JsonResult> GetPatientexistingrecord(string accessddd)
        {
            {
                //////HOSPITAL CODE///////
                string connectionString = _configuration.GetConnectionString("DatabaseConnection");
                using SqlConnection connection = new SqlConnection(connectionString);
                SqlCommand cmd;
                Priscription dbHelperr = new Priscription();
                //////HOSPITAL CODE///////
                {
                    try
                    {
                        List<Priscription> chiefcomplaintdetails = new List<Priscription>();
                        String query = "select messageboxdd,firstname,secondname,lastname,dateofbirthdae,addresdkddk,stateNamekddk,districtNamekddk,pinCodekddk,mobilekddk,abhaNumberkddk1,abhaAddresskddk,fullNamekddk,genderfinald,base64Image,tokennof from [19abundaleabdmn] where sessionid=@sessionid";
                        if (connection.State == ConnectionState.Closed)
                        {
                            connection.Open();
                        }
                        cmd = new SqlCommand(query, connection);
                        cmd.Parameters.AddWithValue("@sessionid", HttpContext.Session.Id);
                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            Priscription ret = new Priscription();
                            ret.firstname = dr["firstname"].ToString();
                            ret.secondname = dr["secondname"].ToString();
                            ret.lastname = dr["lastname"].ToString();
                            ret.dateofbirthabhanew = dr["dateofbirthdae"].ToString();
                            ret.addresdkddk = dr["addresdkddk"].ToString();
                            ret.stateNamekddk = dr["stateNamekddk"].ToString();
                            ret.districtNamekddk = dr["districtNamekddk"].ToString();
                            ret.pinCodekddk = dr["pinCodekddk"].ToString();
                            ret.mobilekddk = dr["mobilekddk"].ToString();
                            ret.abhaNumberkddk1 = dr["abhaNumberkddk1"].ToString();
                            ret.abhaAddresskddk = dr["abhaAddresskddk"].ToString();

                            ret.fullNamekddk = dr["fullNamekddk"].ToString();
                            ret.genderfinald = dr["genderfinald"].ToString();
                            ret.abhadetailsprofileimagephooto = dr["base64Image"].ToString();
                            // The session image key is overwritten for each row, so the last row
                            // read wins, as in the other read actions.
                            HttpContext.Session.SetString("ABDMimageofpatientdetaisd", dr["base64Image"].ToString());
                            ret.tokennofordownloadvalueskdd = dr["tokennof"].ToString();
                            // For example, messageboxdd "1045" gives "Patient already linked with
                            // this UHID is 1045". A NULL column converts to an empty string,
                            // leaving only the prefix.
                            ret.messaekdkdkdk = "Patient already linked with this UHID is " + dr["messageboxdd"].ToString();
                            chiefcomplaintdetails.Add(ret);
                        }
                        dr.Close();
                        // The list is assigned only after the whole read succeeds. An exception
                        // leaves this property as the Priscription constructor set it.
                        dbHelperr.thiscodeforabdmfillreocrd = chiefcomplaintdetails;
                    }
                    catch
                    {
                    }
                    // This sits outside the try, so the action always returns JSON. When no rows
                    // match the session id, the list is empty.
                    return Json(dbHelperr.thiscodeforabdmfillreocrd);
                }
            }
        }
    }
}
