/*
 * Pushes stored health-record bundles for a patient to a remote endpoint, and builds one merged
 * pathology report PDF for a reception detail id. Both methods work through fields of the partial
 * UploadController rather than return values. secondconferAsyncLinkContextenct selects record rows
 * and, for each row, gets a payload into finalencryptionrecord, either from a type-specific
 * builder or from createencrypdetaldsd with the stored bundle. It posts that payload with key
 * material taken from other fields, then writes newly built bundles back together with
 * pdfbytefepriscriptionrecorfdFinalpdfonle. combinepdfmergeredkworffnaldpathology loads
 * practitioner, lab and patient data, renders one HTML page per completed test, turns each page
 * into a file under wwwroot/pdfipd, and leaves the merged Base64 in
 * pdfbyteforfinalpdfreportdiagnosis. checkonebyoneornot, priscriptiontypeldld and the key fields
 * must already be set when the push method runs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System.IO;
using System.Text;
using System.Data;
using System.Net;
using System.Net.Http;
using HtmltoPDF;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;


namespace WebApplication1.Controllers
{
    public partial class UploadController : Controller
    {
        /// <summary>
        /// Returns the status text set by the last row it processes: the HTTP status name on
        /// success, "Record Not Upload" when a row yields no payload, "Error: " plus a message if
        /// preparing or sending the request throws, or "" when no row is processed.
        /// receivephrbundaleTransactionmaster is sent as transactionId, and carecontenxtesdd is the
        /// patient id used to filter the query.
        /// </summary>
        private async Task<string> secondconferAsyncLinkContextenct(string receivephrbundaleTransactionmaster, string carecontenxtesdd)
        {
            // Stays "" when the query fails or returns no rows, and that empty string is what the
            // caller gets.
            string responcontddd = "";
            // One connection serves both the select and the per-row updates further down.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmdnt;
            // Shared fields are reset so values from a previous call do not leak in.
            // finalpatientmasterautoiddeta starts as the passed patient id and is replaced by each
            // row's patientautoid.
            prescriptionfinaltypeupload = "";
            finalpatientmasterautoiddeta = carecontenxtesdd;
            String qdsl = "";
            var bundlasedetailsd = "";
            try
            {
                // With mode "1" and no type filter, every row for the combined patient id is
                // selected, whatever its type or status. Mode "2" selects only active rows
                // (statustype '1') of the single type held in priscriptiontypeldld, so one record
                // type is pushed at a time.
                if (checkonebyoneornot=="1")
                {
                    if (priscriptiontypeldld == "")
                    {
                        qdsl = "select id,prescriptiontype,bundaldetai,abhanumber,addressnew,patientautoid,patientmasterid,patientautoidcomnile from [19abdmpriscriptiondetailsdfi] where PATIENTAUTOIDCOMNILE=@patientautoid";
                    }
                }
                else if (checkonebyoneornot == "2")
                {
                    qdsl = "select id,prescriptiontype,bundaldetai,abhanumber,addressnew,patientautoid,patientmasterid,patientautoidcomnile from [19abdmpriscriptiondetailsdfi] where patientautoid=@patientautoid and prescriptiontype=@prescriptiontype  and statustype='1'";
                }
                // The connection is opened here so it stays open after Fill. Fill would otherwise
                // open and close it itself, and the updates later in the loop expect an open
                // connection.
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmdnt = new SqlCommand(qdsl, conn);
                // Both parameters are always bound, even though the mode "1" text uses only
                // @patientautoid. Null is mapped to "" because AddWithValue with null leaves the
                // parameter without a value and the command fails.
                cmdnt.Parameters.AddWithValue("@patientautoid", carecontenxtesdd ?? "");
                cmdnt.Parameters.AddWithValue("@prescriptiontype", priscriptiontypeldld ?? "");
                SqlDataAdapter dthp = new SqlDataAdapter(cmdnt);
                DataSet dsddfinls = new DataSet();
                // Fill reads the whole result into the DataSet before the loop starts. No reader
                // is left open, so the same connection can run the UPDATE inside the loop.
                dthp.Fill(dsddfinls);
                if (dsddfinls != null)
                {
                    // A result with zero rows skips everything below, and the method returns "".
                    if (dsddfinls.Tables[0].Rows.Count != 0)
                    {
                        // Declared outside the loop so the update, which runs after the inner try,
                        // can still see the current row's id.
                        string automandkrecordtableid = "";
                        for (int jg = 0; jg < dsddfinls.Tables[0].Rows.Count; jg++)
                        {
                            // Per-row state is cleared first so a payload from a previous row is
                            // never posted or saved for this row.
                            finalencryptionrecord = "";
                            bundlasedetailsd = "";
                            try
                            {
                                // The row's id, type, patient id and stored bundle are copied out.
                                // The type picks the branch below, and the ids are reused by the
                                // write-back UPDATE.
                                automandkrecordtableid= dsddfinls.Tables[0].Rows[jg]["id"].ToString();
                                prescriptionfinaltypeupload=dsddfinls.Tables[0].Rows[jg]["prescriptiontype"].ToString();
                                finalpatientmasterautoiddeta=dsddfinls.Tables[0].Rows[jg]["patientautoid"].ToString();
                                String patientautoidcomnile = dsddfinls.Tables[0].Rows[jg]["patientautoidcomnile"].ToString();
                                bundlasedetailsd = dsddfinls.Tables[0].Rows[jg]["bundaldetai"].ToString();
                                if (finalabdpatientmasteridseocndvalues== patientautoidcomnile)
                                {
                                    finalabdpatientmasteridseocndvalues =patientautoidcomnile;
                                }
                                // Every listed record type follows the same rule. With no stored
                                // bundle, its builder runs inside its own try, so a failure only
                                // leaves finalencryptionrecord empty. With a stored bundle,
                                // createencrypdetaldsd gets that text. A type not listed here
                                // leaves the payload empty, and the row is reported as not
                                // uploaded.
                                if (prescriptionfinaltypeupload == "Prescription")
                                {
                                    if (bundlasedetailsd == "" || bundlasedetailsd == null)
                                    {
                                        try
                                        {
                                        encryptphrbundle2();
                                        }
                                        catch
                                        {
                                            
                                        }
                                    }
                                    else
                                    {
                                        // For a row that already has a bundle, the write-back
                                        // UPDATE after the inner try is skipped, because its
                                        // condition requires an empty stored bundle.
                                        createencrypdetaldsd(bundlasedetailsd);
                                    }
                                }
                                else if (prescriptionfinaltypeupload == "DischargeSummary")
                                {
                                    if (bundlasedetailsd == "" || bundlasedetailsd == null)
                                    {
                                        try
                                        {
                                            DischargeSummaryBundalesecond();
                                        }
                                        catch
                                        {
                                           
                                        }
                                    }
                                    else
                                    {
                                        createencrypdetaldsd(bundlasedetailsd);
                                    }
                                }
                                else if (prescriptionfinaltypeupload == "DiagnosticReport")
                                {
                                    if (bundlasedetailsd == "" || bundlasedetailsd == null)
                                    {
                                        try
                                        {
                                            DiagnosisReportBundale();
                                        }
                                        catch
                                        {
                                           
                                        }
                                    }
                                    else
                                    {
                                        createencrypdetaldsd(bundlasedetailsd);
                                    }
                                }
                                else if (prescriptionfinaltypeupload == "OPConsultation")
                                {
                                    if (bundlasedetailsd == "" || bundlasedetailsd == null)
                                    {
                                        try
                                        {
                                            OPConsultationReportBundale();
                                        }
                                        catch
                                        {
                                           
                                        }
                                    }
                                    else
                                    {
                                        createencrypdetaldsd(bundlasedetailsd);
                                    }
                                }
                                else if (prescriptionfinaltypeupload == "WellnessRecord")
                                {
                                    if (bundlasedetailsd == "" || bundlasedetailsd == null)
                                    {
                                        try
                                        {
                                            WellnewBundale();
                                        }
                                        catch
                                        {
                                         
                                        }
                                    }
                                    else
                                    {
                                        createencrypdetaldsd(bundlasedetailsd);
                                    }
                                }
                                else if (prescriptionfinaltypeupload == "Invoice")
                                {
                                    if (bundlasedetailsd == "" || bundlasedetailsd == null)
                                    {
                                        try
                                        {
                                            InvoicerecordBundale();
                                        }
                                        catch
                                        {
                                           
                                        }
                                    }
                                    else
                                    {
                                        createencrypdetaldsd(bundlasedetailsd);
                                    }
                                }
                                else if (prescriptionfinaltypeupload == "HealthDocumentRecord")
                                {
                                    if (bundlasedetailsd == "" || bundlasedetailsd == null)
                                    {
                                        try
                                        {
                                            HealthDocumentRecordnewBundale();
                                        }
                                        catch
                                        {
                                         
                                        }
                                    }
                                    else
                                    {
                                        createencrypdetaldsd(bundlasedetailsd);
                                    }
                                }
                                else if (prescriptionfinaltypeupload == "ImmunizationRecord")
                                {
                                    if (bundlasedetailsd == "" || bundlasedetailsd == null)
                                    {
                                        try
                                        {
                                            ImmunizationnewBundale();
                                        }
                                        catch
                                        {
                                          
                                        }
                                    }
                                    else
                                    {
                                        createencrypdetaldsd(bundlasedetailsd);
                                    }
                                }
                                // The builders and createencrypdetaldsd are observed only through
                                // finalencryptionrecord. If it is still empty, nothing is posted
                                // and this row's result is "Record Not Upload", which a later row
                                // may overwrite.
                                if (finalencryptionrecord == "")
                                {
                                    responcontddd = "Record Not Upload";
                                }
                                else
                                {
                                    try
                                    {
                                        // The bearer token comes from Global.Sessionmastername.
                                        // When it is "", the post is skipped and responcontddd
                                        // keeps whatever an earlier row set.
                                        String resultstringdd = Global.Sessionmastername;
                                        if (resultstringdd != "")
                                        {

                                            Sessiontokevalues = Global.Sessionmastername;
                                            var dictResp1 = new Dictionary<string, string>();
                                            // The target URL is taken from the field
                                            // receivephrbundaleapiworkglobal for every row.
                                            string phronaurldd = receivephrbundaleapiworkglobal;
                                            using (var client1 = new HttpClient())
                                            {
                                                // This anonymous object is serialized by Json.NET
                                                // into the request body. It holds one entry with the
                                                // payload, media type application/fhir+json and
                                                // finalabdpatientmasteridseocndvalues as its care
                                                // context reference. It also holds ECDH Curve25519
                                                // key material whose expiry, public key value and
                                                // nonce come from fields set elsewhere in the class.
                                                var content = new
                                                {
                                                    requestId = 0,
                                                    x509KeyParameters = 1,
                                                    transactionId = receivephrbundaleTransactionmaster,
                                                    entries = new[]
                                                    {
                                                        new {
                                                            content = finalencryptionrecord,
                                                            media =  "application/fhir+json",
                                                            checksum =  "string",
                                                            careContextReference =  finalabdpatientmasteridseocndvalues
                                                        }
                                                    },
                                                    keyMaterial = new
                                                    {
                                                        cryptoAlg = "ECDH",
                                                        curve = "Curve25519",
                                                        dhPublicKey = new
                                                        {
                                                            expiry = receivetimestampafterworkingdatapush,
                                                            parameters = "Curve25519/32byte random key",
                                                            keyValue = x5009publickeyusedforsendrecrodphr
                                                        },
                                                        nonce = noncepublickeyusedforsendrecrodphr
                                                    }
                                                };

                                                // A new HttpClient is built for each row, so these
                                                // default headers belong to this one request.
                                                // REQUEST-ID is a fresh GUID every time, and
                                                // TIMESTAMP is the current UTC time with
                                                // milliseconds followed by a literal Z.
                                                client1.DefaultRequestHeaders.Add("X-CM-ID", Global.xsmdidhipmasteid.ToString());
                                                client1.DefaultRequestHeaders.Add("REQUEST-ID", Guid.NewGuid().ToString());
                                                client1.DefaultRequestHeaders.Add("TIMESTAMP", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                                                // The session token read above is sent as a Bearer
                                                // credential.
                                                client1.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Sessiontokevalues);

                                                var jsonContent = JsonConvert.SerializeObject(content);
                                                var httpContent = new StringContent(jsonContent, System.Text.Encoding.UTF8, "application/json");
                                                // This sets the TLS versions process-wide through
                                                // ServicePointManager, so it affects any other code
                                                // in the process that relies on that setting.
                                                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

                                                // Only status 200 counts as success. Any other code,
                                                // including other 2xx codes, takes the else branch
                                                // and marks the upload "No".
                                                HttpResponseMessage response12 = await client1.PostAsync(phronaurldd, httpContent);
                                                if (response12.StatusCode == System.Net.HttpStatusCode.OK)
                                                {
                                                    responcontddd = await response12.Content.ReadAsStringAsync();
                                                    // The body read just above is replaced, so the
                                                    // caller receives the status name (for example "OK")
                                                    // rather than the response text.
                                                    responcontddd = response12.StatusCode.ToString();

                                                    // prescriptionfinaltypeuploadstatusdone is
                                                    // overwritten for each posted row, so after the loop
                                                    // it reflects only the last post.
                                                    prescriptionfinaltypeuploadstatusdone = "Yes";
                                                }
                                                else
                                                {
                                                    dictResp1.Add("Error Code:", response12.StatusCode.ToString());
                                                    dictResp1.Add("Erro: ", response12.ReasonPhrase);
                                                    prescriptionfinaltypeuploadstatusdone = "No";
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception while building or sending the request
                                        // leaves the method here. The remaining rows and this
                                        // row's write-back are skipped, and the finally block
                                        // still disposes the connection.
                                        return "Error: " + ex.Message;
                                    }
                                }
                            }
                            catch
                            {
                               
                            }
                            // Only freshly built bundles are persisted, meaning the row had no
                            // stored bundle and a payload was produced. This sits outside the send
                            // block, so it runs whether the post returned 200 or not.
                            if((bundlasedetailsd == "" || bundlasedetailsd == null) && !string.IsNullOrEmpty(finalencryptionrecord))
                            {
                                try
                                {
                                    // The statuswork = '0' guard makes the write one-time. A row
                                    // already marked '1' is not touched again, so repeated runs
                                    // keep the first saved bundle and PDF.
                                    String asdf = "UPDATE [19abdmpriscriptiondetailsdfi] SET statuswork = @statuswork, bundaldetai = @bundaldetai, pdfbyte = @pdfbyte WHERE   id = @id        AND patientautoid = @patientautoid AND statuswork = '0'";
                                    if (conn.State == ConnectionState.Closed)
                                    {
                                        conn.Open();
                                    }
                                    using (SqlCommand updateCmd = new SqlCommand(asdf, conn))
                                    {
                                        updateCmd.Parameters.AddWithValue("@statuswork", "1");
                                        // encryptionrecrodfrombundales and
                                        // pdfbytefepriscriptionrecorfdFinalpdfonle are class
                                        // fields. This code stores whatever they hold once the
                                        // builder call has returned.
                                        updateCmd.Parameters.AddWithValue("@bundaldetai", encryptionrecrodfrombundales);
                                        updateCmd.Parameters.AddWithValue("@pdfbyte", pdfbytefepriscriptionrecorfdFinalpdfonle);
                                        // Matching on both id and patientautoid ties the update to
                                        // the exact row read in this iteration.
                                        updateCmd.Parameters.AddWithValue("@id", automandkrecordtableid);
                                        updateCmd.Parameters.AddWithValue("@patientautoid", finalpatientmasterautoiddeta);
                                        updateCmd.ExecuteNonQuery();
                                    }
                                }
                                catch (Exception)
                                {
                                    
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on every exit path, including the early return from the send catch.
                conn.Dispose();
            }
            // Whatever the last processed row set, so earlier rows' outcomes are not reported.
            return responcontddd;
        }
      
        
        /// <summary>
        /// Builds a pathology report for the reception detail id in data1: one PDF page per test
        /// with teststatus '4', merged into a single document. Each lookup sits in its own try, so
        /// a failed or empty lookup leaves its values as "" and the page is still rendered with
        /// blanks. The only output is the field pdfbyteforfinalpdfreportdiagnosis.
        /// </summary>
        public void combinepdfmergeredkworffnaldpathology(String data1)
        {
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(connectionString);
            int countpdfno = 0;
            // A 32-hex-digit GUID keeps file names unique per call, so concurrent calls writing
            // into wwwroot/pdfipd do not overwrite each other. Pages are named prefix plus index
            // (prefix0.pdf, prefix1.pdf, and so on), and the merged file is prefix.pdf.
            string pdfprefix = "PathologyReport" + Guid.NewGuid().ToString("N");
            // Holds the indexes of pages whose PDF call returned without throwing; only these
            // pages are merged.
            List<int> generatedpdfindexes = new List<int>();
            String sqlq4 = "";
            // Server local date in yyyy-MM-dd form, shown as the report Date in the page header.
            String todaydate = DateTime.Now.ToString("yyyy-MM-dd");
            SqlCommand cmd5;
            // Calling ToString on a null data1 throws here, before any try block.
            String recptid = data1.ToString();
            String cc = "";
            String pajob = "";
            String pk = "";
            String hospkemaild = "";
            String primc = "";
            String primd = "";
            String hpregid = "";
            String pubhidepurpose = "";
            String pubhidebehalf = "";
            String hpmobileno = "";
            String pubhidehid = "";
            String hppubhidediagno = "";
            String hppubhidedocadv = "";
            String pubhidemedseupport = "";
            String pubhidesurgicalsupport = "";
            String primnwe = "";
            String pubhidetellert = "";
            String prim8 = "";
            String primhid = "";
            String lbomcccbm = "";
            String hpyecodingforfiu = "";
            String hkhfbyecodingforfiu = "";
            String mkkmbyecodingforfiu = "";
            DataSet dss5 = new DataSet();
            try
            {
                // Practitioner and treatment for the visit. Only the first row is read, and only
                // its Name value (lbomcccbm) is printed, on the "Dr." line.
                sqlq4 = "select t1.Name,t1.Eduquali,t1.Registrationno,t2.Treatmentname from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) inner join tbltreatmentmaster t2 on (t.treatmentid=t2.Id) where t.Recptid=@recptid";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd5 = new SqlCommand(sqlq4, conn);
                cmd5.Parameters.AddWithValue("@recptid", recptid);
                SqlDataAdapter dthp5 = new SqlDataAdapter(cmd5);
                dthp5.Fill(dss5);
                // The row check avoids an index error on an empty result. With no rows, the
                // practitioner line prints "Dr. " with no name.
                if ((dss5 != null) && (dss5.Tables[0].Rows.Count != 0))
                {
                    lbomcccbm = dss5.Tables[0].Rows[0]["Name"].ToString();

                    hpyecodingforfiu = dss5.Tables[0].Rows[0]["Eduquali"].ToString();

                    hkhfbyecodingforfiu = dss5.Tables[0].Rows[0]["Registrationno"].ToString();

                    mkkmbyecodingforfiu = dss5.Tables[0].Rows[0]["Treatmentname"].ToString();
                }
            }
            catch
            {
            }
            String xxx = "";
            String yyy = "";
            String zzz = "";
            String sss = "";
            String ee = "";
            String bb = "";
            try
            {
                // Reads the first lab profile whose Statusofdepartment is 'ALL'. It supplies the
                // letterhead: lab name, a line from Statusfi1, address, phone, email and web site.
                // The SQL CONCAT joins parts with no separator, so street "Main Rd" and city
                // "Pune" become "Main RdPune".
                sqlq4 = "SELECT t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd5 = new SqlCommand(sqlq4, conn);
                SqlDataAdapter dthp5 = new SqlDataAdapter(cmd5);
                DataSet dss55 = new DataSet();
                dthp5.Fill(dss55);
                if ((dss55 != null) && (dss55.Tables[0].Rows.Count != 0))
                {
                    xxx = dss55.Tables[0].Rows[0]["Lab_name"].ToString();
                    yyy = dss55.Tables[0].Rows[0]["statusfi1"].ToString();
                    zzz = dss55.Tables[0].Rows[0]["address"].ToString();
                    sss = dss55.Tables[0].Rows[0]["phone"].ToString();
                    ee = dss55.Tables[0].Rows[0]["email"].ToString();
                    bb = dss55.Tables[0].Rows[0]["web_site"].ToString();
                }
                // The connection is closed here; the state check before the next query opens it
                // again.
                conn.Close();
            }
            catch
            {
            }
            String abcdom = "";
            String counthb = "";
            try
            {
                // Patient and visit details for the same id, taken from the first row. The aliases
                // rename columns: abhanumber comes back as pancard, abhaaddress as voteridcard,
                // t1.sex as age and [20newrecord5] as goudno. The page prints these under ABHA No,
                // ABHA Address, Age and UHID.
                sqlq4 = "select FORMAT(t1.checkdate,'dd-MM-yyyy') as 'DOB',t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',CONCAT(FORMAT(t.Currentdate,'dd-MM-yyyy'),' ',t.Time) as 'date',t.weight,t.statusn3,t.statusn4,t.statusn5,t.statusb1,statusn1,t1.adharcard,t.opdnoipdno,t.Status2,t1.remark,t1.[20newrecord5] as 'goudno',FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,t1.sex as 'age' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@recptid";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd5 = new SqlCommand(sqlq4, conn);
                cmd5.Parameters.AddWithValue("@recptid", recptid);
                SqlDataAdapter dthp5 = new SqlDataAdapter(cmd5);
                DataSet dss5v = new DataSet();
                dthp5.Fill(dss5v);
                if ((dss5v != null) && (dss5v.Tables[0].Rows.Count != 0))
                {
                    prim8 = dss5v.Tables[0].Rows[0]["pancard"].ToString();
                    primhid = dss5v.Tables[0].Rows[0]["voteridcard"].ToString();

                    cc = dss5v.Tables[0].Rows[0]["goudno"].ToString();
                    pajob = dss5v.Tables[0].Rows[0]["Patientname"].ToString();
                    // The header date is today's server date, not a date read from the visit.
                    pk = todaydate;
                    hospkemaild = dss5v.Tables[0].Rows[0]["phno"].ToString();
                    primc = dss5v.Tables[0].Rows[0]["age"].ToString();
                    primd = dss5v.Tables[0].Rows[0]["address"].ToString();
                    hpregid = dss5v.Tables[0].Rows[0]["opdnoipdno"].ToString();

                    pubhidepurpose = dss5v.Tables[0].Rows[0]["Status2"].ToString();
                    pubhidebehalf = dss5v.Tables[0].Rows[0]["remark"].ToString();

                    hpmobileno = dss5v.Tables[0].Rows[0]["statusn1"].ToString();

                    primnwe = dss5v.Tables[0].Rows[0]["adharcard"].ToString();
                    pubhidehid = dss5v.Tables[0].Rows[0]["weight"].ToString();

                    hppubhidediagno = dss5v.Tables[0].Rows[0]["statusn3"].ToString();
                    hppubhidedocadv = dss5v.Tables[0].Rows[0]["statusn4"].ToString();
                    pubhidemedseupport = dss5v.Tables[0].Rows[0]["statusn5"].ToString();
                    pubhidesurgicalsupport = dss5v.Tables[0].Rows[0]["statusb1"].ToString();
                    pubhidetellert = dss5v.Tables[0].Rows[0]["date"].ToString();
                    try
                    {
                        abcdom = dss5v.Tables[0].Rows[0]["DOB"].ToString();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            String adsomn = "";
            String ansjq = "";
            String nbsww = "";
            String anss = "";
            String dated = "";
            String bbas = "";
            DataSet dss5vf = new DataSet();
            String mmss = "";
            try
            {
                // Selects the tests with teststatus '4' for this id. Each returned row produces
                // one page, and the row count sets how many page indexes the merge step checks.
                String sjwkn = "select testid,rectestopdsid from tblreceptiontestopddetails where Recptid=@recptid  and teststatus='4'";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                DataSet ssw = new DataSet();
                SqlCommand cmdsp = new SqlCommand(sjwkn, conn);
                cmdsp.Parameters.AddWithValue("@recptid", recptid);
                SqlDataAdapter dtsp = new SqlDataAdapter(cmdsp);
                dtsp.Fill(ssw);
                if (ssw != null)
                {
                    if (ssw.Tables[0].Rows.Count != 0)
                    {
                        // countpdfno bounds the merge loop. With 3 rows, indexes 0 to 2 are
                        // checked, and only those recorded in generatedpdfindexes are merged.
                        countpdfno = ssw.Tables[0].Rows.Count;
                        for (int jss = 0; jss < ssw.Tables[0].Rows.Count; jss++)
                        {
                            String idss = "";
                            String sdwk = "";
                            try
                            {
                                // rectestopdsid links the test to its process rows
                                // (t5.receiptmasterid) and is the key for both per-test queries
                                // below.
                                idss = ssw.Tables[0].Rows[jss]["rectestopdsid"].ToString();
                                sdwk = ssw.Tables[0].Rows[jss]["testid"].ToString();
                            }
                            catch
                            {
                            }
                            try
                            {
                                // Header values for this test come from the first matching row:
                                // lab number, test name, group, collection time and report time.
                                // If this query fails or finds nothing, the variables keep the
                                // previous test's values, or "" for the first test.
                                sqlq4 = "select t5.f1,t5.f2,t5.f3,t5.f4,t5.f5, t5.testtype, t9.Status2 as 'head',t5.valuestatus, t8.Groupname, t4.Test_name,t7.Status2 as 'labno',Format(t3.Date,'dd-MM-yyyy') as 'Date',  t3.Time, format(t5.dated,'dd-MM-yyyy') as 'currentdate', t5.timedd, t3.status5, t6.Feature_name,t5.actualvalues,t6.unit,CONCAT(t6.Min_value,'-',t6.Max_value) as 'ref.no' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tblpathologyprocess t5 on (t3.rectestopdsid=t5.receiptmasterid and t1.rep_detailid=t5.patientid)   inner join tblfeaturename t6 on (t5.featureid=t6.Feature_id) inner join aaatbllabidforpathlab t7 on(t1.rep_detailid=t7.patinethid) inner join tblgroup t8 on (t4.groupid=t8.id) inner join tblfeaturename t9 on (t5.FeatureID=t9.Feature_id)   where t3.status='0' and  t1.rep_detailid=@recptid  and t3.teststatus='4'  and t5.receiptmasterid=@rectestopdsid";
                                if (conn.State == ConnectionState.Closed)
                                {
                                    conn.Open();
                                }
                                cmd5 = new SqlCommand(sqlq4, conn);
                                cmd5.Parameters.AddWithValue("@recptid", recptid);
                                cmd5.Parameters.AddWithValue("@rectestopdsid", idss);
                                SqlDataAdapter dthp5cvv = new SqlDataAdapter(cmd5);
                                dss5vf = new DataSet();
                                dthp5cvv.Fill(dss5vf);
                                if (dss5vf != null)
                                {
                                    if (dss5vf.Tables[0].Rows.Count != 0)
                                    {
                                        bbas = dss5vf.Tables[0].Rows[0]["testtype"].ToString();

                                        counthb = dss5vf.Tables[0].Rows[0]["labno"].ToString();
                                        nbsww = dss5vf.Tables[0].Rows[0]["status5"].ToString();
                                        String asl = nbsww;

                                        nbsww = asl;
                                        ansjq = dss5vf.Tables[0].Rows[0]["Test_Name"].ToString();

                                        anss = dss5vf.Tables[0].Rows[0]["Groupname"].ToString();

                                        // Collection time is the test detail's Date plus Time, and
                                        // report time is the process row's dated plus timedd. Each
                                        // date is formatted dd-MM-yyyy by SQL and joined to its
                                        // time with a space.
                                        mmss = dss5vf.Tables[0].Rows[0]["Date"].ToString() + " " + dss5vf.Tables[0].Rows[0]["Time"].ToString();
                                        dated = dss5vf.Tables[0].Rows[0]["currentdate"].ToString() + " " + dss5vf.Tables[0].Rows[0]["timedd"].ToString();
                                    }
                                }
                            }
                            catch
                            {
                            }
                            // Reset before the results query so the table is filled from this
                            // query's rows, not the header query's.
                            adsomn = "";
                            dss5vf = new DataSet();
                            // Result rows for the same test: feature name, value, unit, and a
                            // range built as Min-Max, so a min of 4 and a max of 11 give "4-11".
                            // This query is outside the inner try, so if it throws, the outer
                            // catch ends the loop for all remaining tests. Pages already written
                            // are still merged.
                            sqlq4 = "select t6.Feature_name,t5.actualvalues,t6.unit,CONCAT(t6.Min_value,'-',t6.Max_value) as 'ref.no' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblreceptiontestopddetails t3 on (t3.Recptid=t1.rep_detailid) inner join test_master t4  on (t4.Test_Id=t3.testid) inner join tblpathologyprocess t5 on (t3.rectestopdsid=t5.receiptmasterid and t1.rep_detailid=t5.patientid)  inner join tblfeaturename t6 on (t5.featureid=t6.Feature_id) where t3.status='0' and t1.rep_detailid=@recptid  and t3.teststatus='4'  and t5.receiptmasterid=@rectestopdsid";
                            if (conn.State == ConnectionState.Closed)
                            {
                                conn.Open();
                            }
                            cmd5 = new SqlCommand(sqlq4, conn);
                            cmd5.Parameters.AddWithValue("@recptid", recptid);
                            cmd5.Parameters.AddWithValue("@rectestopdsid", idss);
                            SqlDataAdapter dthp5cv = new SqlDataAdapter(cmd5);
                            dthp5cv.Fill(dss5vf);
                            // Each page is built as one HTML string from scratch inside the loop,
                            // so pages share no markup state.
                            adsomn = "<html xmlns='http://www.w3.org/1999/xhtml'>"+
                                "<head id='Head1' runat='server'>" +
                                    "    <title>Untitled Page</title>";
                            adsomn +="<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";
                            adsomn += "<style type='text/css'> " +
                            ".normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } " +
                            ".normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } " +
                            "</style>";
                            adsomn += "</head>"+
                                    "<body> "+
                                 "<form id='form1' runat='server'>    " +
                                "<div>        " +
                                "<div class='container-fluid'>";
                            adsomn += "<div class='bluediv'>";
                            adsomn += "<table style='width:100%; margin-left: 3%'> " +
                                        "<thead>";
                            adsomn += "<tr> "+
                                "<td colspan='4'> "+
                                        "<table  border='0' style='width:100%'>"+
                                        "<tbody> "+
                                        "<tr> "+
                                        "<td style='width:20%' rowspan='5'>";
                            // The logo src is an absolute file path under wwwroot/newlogo on the
                            // server, not a URL, so it resolves only for a renderer that reads the
                            // local file system.
                            string imgsss = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "newlogo", "logo.png");
                            adsomn += "<img src='" + imgsss + "' style='width:90px;height:90px;margin-top:5px;'></img>";
                            adsomn+="</td>"+
                                    "<td style='text-align:center; width:80%'>"+
                                    "<font face='Arial' size='6'><b>" + xxx + "</b></font></td></tr>"+
                                    "<tr>"+
                                    "<td style='text-align:center; width:80%'>"+
                                    "<font face='Arial' size='3'>" + yyy + "</font></td></tr>"+
                                    "<tr><td style='text-align:center; width:80%'>"+
                                    "<font face='Arial' size='3'>" + zzz + "</font></td></tr>"+
                                    "<tr><td style='text-align:center; width:80%'>"+
                                    "<font face='Arial' size='3'>" + sss + "</font></td></tr>"+
                                    "<tr><td style='text-align:center; width:80%'>"+
                                    "<font face='Arial' size='3'>" + ee + "</font></td></tr>"+
                                    "<tr><td style='text-align:center; width:80%'>"+
                                    "<font face='Arial' size='3'>" + bb + "</font></td></tr>";
                            adsomn +="  </tbody></table></td></tr>"+
                                    " <tr><td colspan='4'>"+
                                    "<table style='width:100%;' class='patient_details' border='0'>"+
                                    "<tbody>";
                            // Title row: the centred "Diagnostic Report" label, with today's date
                            // on the right.
                            adsomn += "<tr><td style='width:40%'></td>"+
                                "<td style='text-align:center;padding:6px;'colspan='2' ><span><b> Diagnostic Report</b></span></td><td style='width:30%'><b>Date:</b>" + pk + "</td></tr>";
                            adsomn += "<tr> " +
                                "<td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                            adsomn += "<tr><td colspan='6'> " +
                                "<div>";
                            adsomn += "<table style='width:100%;' border='0'>" +
                                "<tbody>";
                            // Patient block, in order: UHID, name with lab number, age with
                            // collection time, contact with report time, ABHA number and address,
                            // postal address, then facility and practitioner lines.
                            adsomn += "<tr> " +
                                "<td style='width:15%' class='normal1'>UHID:</td>" +
                                "<td style='text-align:left; width:40%' class='normal'>" + cc + "</td> " +
                                "<td style='width:15%' class='normal1'></td>" +
                                "<td style='text-align:left; width:26%' class='normal'></td></tr>";
                            adsomn += "<tr> " +
                                "<td style='width:15%' class='normal1'>Patient Name:</td>" +
                                "<td style='text-align:left; width:40%' class='normal'>" + pajob + "</td> " +
                                "<td style='width:15%' class='normal1'>Lab No. </td>" +
                                "<td style='text-align:left; width:26%' class='normal'> " + counthb + "</td></tr>";
                            adsomn += "<tr> " +
                                "<td style='width:15%' class='normal1'>Age:</td>" +
                                "<td style='text-align:left; width:40%' class='normal'>" + primc + "</td> " +
                                "<td style='width:15%' class='normal1'>Coll. Date: </td>" +
                                "<td style='text-align:left; width:26%' class='normal'>" + mmss + "</td></tr>";
                            adsomn += "<tr> " +
                                "<td style='width:15%' class='normal1'>Contact No:</td>" +
                                "<td style='text-align:left; width:40%' class='normal'>" + hospkemaild + "</td>" +
                                "<td style='width:15%' class='normal1'>Rep.Date:</td>" +
                                "<td style='text-align:left; width:26%' class='normal'> " + dated + "</td></tr>";
                            adsomn += "<tr> " +
                                "<td style='width:15%' class='normal1'>ABHA No:</td>" +
                                "<td style='text-align:left; width:40%' class='normal'>" + prim8 + "</td>" +
                                "<td style='width:15%' class='normal1'>ABHA Address:</td>" +
                                "<td style='text-align:left; width:26%' class='normal'> " + primhid + "</td></tr>";
                            adsomn += "<tr> " +
                                "<td style='width:15%' class='normal1'>Address:</td>" +
                                "<td style='text-align:left; width:80%' colspan='3' class='normal'>" + primd + "</td></tr>";
                            adsomn += "<tr> " +
                               "<td style='width:16%' class='normal1' colspan='4'>Organization Details:</td></tr>";
                            adsomn += "<tr> " +
                               "<td style='text-align:left; width:40%' class='normal' colspan='4'>Facility : " + xxx + "</td></tr>";
                            adsomn += "<tr> " +
                              "<td style='width:16%' class='normal1' colspan='4'>Practitioner Details:</td></tr>";
                            adsomn += "<tr> " +
                               "<td style='text-align:left; width:40%' class='normal' colspan='4'>Dr. " + lbomcccbm + "</td></tr>";
                            adsomn += "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> ";
                            adsomn += "</tbody></table></div></td></tr>";
                            adsomn += "<tr> " +
                                "<td colspan='4' style='border-bottom:1px solid black;'></td></tr>";
                            adsomn += "<tr>" +
                                "<td colspan='4'> " +
                                "<div>";
                            adsomn += "<table style='width:100%;' border='0'><tbody>";
                            adsomn += " <tr class='normal1'>" +
                                            "<td style='width:50%'><b>Description</b></td>" +
                                            "<td style='width:20%'><b>Result</b></td>" +
                                            "<td style='width:10%'><b >Unit</b></td>" +
                                            "<td style='width:15%'><b>Ref.Range</b></td>" +
                                            "<td style='width:5%'></td>" +
                                        "</tr>";
                            // Rule rows span 5 columns to line up with the five cells of the
                            // result table.
                            adsomn += " <tr><td colspan=5 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td></tr>";
                            if ((dss5vf != null))
                            {
                                if (dss5vf.Tables[0].Rows.Count != 0)
                                {
                                    // Adds one table row per result row of this test. With no
                                    // results, the header and rules still render and the page is
                                    // produced with an empty table.
                                    for (int cvcvv = 0; cvcvv < dss5vf.Tables[0].Rows.Count; cvcvv++)
                                    {
                                        adsomn += "<tr> " +
                                            "<td style='width:50%'>" + dss5vf.Tables[0].Rows[cvcvv]["Feature_name"].ToString() + "</td>" +
                                            "<td style='width:20%'>" + dss5vf.Tables[0].Rows[cvcvv]["actualvalues"].ToString()+ "</td>" +
                                            "<td  style=' width:10%'>" + dss5vf.Tables[0].Rows[cvcvv]["unit"].ToString() + "</td>" +
                                            "<td style='text-align:right; width:15%'>" + dss5vf.Tables[0].Rows[cvcvv]["ref.no"].ToString()+
                                                "</td>" +
                                            "<td style='width:5%'></td>" +
                                        "</tr>";
                                    }
                                }
                            }
                            adsomn += " <tr><td colspan=5 style='border-bottom:1px solid black; text-align:center; width:60px;'><b></b></td></tr>";
                            adsomn += " </tbody></table></div></td></tr>";
                            adsomn += "</tbody></table></td></tr>";
                            adsomn += "<tr><td colspan='4'><div>";
                            adsomn += "<table style='width:100%;' border='0'><tbody>";
                            adsomn += "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                            adsomn += "<tr><td style='text-align:left;' width='80%' colspan='5'><b>&nbsp;</b></td></tr>";
                            // The footer shows the preparer from Global.User_FullName on the left
                            // and the lab name on the right.
                            adsomn += "<tr><td style='text-align:left;' width='5%' class='normal1' colspan='2'>Prepare By:"+Global.User_FullName+"</td><td style='text-align:right;' width='60%' colspan='3' class='normal1'> For " + xxx.ToString() + "</td></tr>";
                            adsomn += "</tbody></table></div></td></tr>";
                            adsomn += " </thead></table>" +
                                "  </div></div>" +
                                "    </div>" +
                                "    </form></body></html>";

                            try
                            {
                                // The file name uses the loop index jss so the merge step can
                                // rebuild the same path from the index alone.
                                string filnamess = pdfprefix  + jss.ToString() + ".pdf";
                                string tempPathss = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "pdfipd", filnamess);
                                    
                                // pdfbytefepriscriptionrecorfdFinalpdfonle is overwritten for
                                // every page. After the loop it holds the value from the last page
                                // that returned, not the merged report.
                                pdfbytefepriscriptionrecorfdFinalpdfonle = ValnelorPDF.GeneratePdfFromHtml(adsomn.ToString(), filnamess, tempPathss);
                                // The index is recorded only after the call returns, so a page
                                // whose call threw is left out of the merge.
                                generatedpdfindexes.Add(jss);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // The connection is released before the file work below, which needs no database.
            conn.Dispose();

            using (MemoryStream memoryStream = new MemoryStream())
            {
                List<string> pdfFilePathsnew = new List<string>();
                string fileName121nbb = "";
                // Rebuilds the page paths in index order from the prefix. With count 3 and
                // recorded indexes {0, 2}, only prefix0.pdf and prefix2.pdf go to the merge.
                for (int jnn = 0; jnn < countpdfno; jnn++)
                {
                    string fileNamevcbj = pdfprefix  + jnn.ToString() + ".pdf";
                     string imgP121nbb = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "pdfipd", fileNamevcbj.ToString());
                    if (generatedpdfindexes.Contains(jnn))
                        pdfFilePathsnew.Add(imgP121nbb);
                }

                fileName121nbb =  pdfprefix + ".pdf";
                string tempPath111bb = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "pdfipd", fileName121nbb);
                // MergePdfFiles receives the page paths and the output path tempPath111bb. It
                // returns an object with Bytes and Base64, and only the Base64 text is kept in a
                // field.
                var pdfResult1 = ValnelorPDF.MergePdfFiles(pdfFilePathsnew, tempPath111bb);
                byte[] mergedPdfBytes11 = pdfResult1.Bytes;
                // Callers read the report from this field after the method returns.
                pdfbyteforfinalpdfreportdiagnosis = pdfResult1.Base64;
                string base64Stringss3 = pdfResult1.Base64;
                // All page files and the merged file are deleted afterwards, each in its own try
                // so one failed delete does not stop the rest. The report then survives only as
                // Base64 in the field.
                foreach (string generatedpdf in pdfFilePathsnew.Append(tempPath111bb)) { try { System.IO.File.Delete(generatedpdf); } catch { } }
            }
        }
    }
}
