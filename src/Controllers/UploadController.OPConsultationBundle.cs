/*
 * Gathers one outpatient visit from SQL Server, turns it into a FHIR document Bundle, serialises
 * that to JSON and encrypts it for a receiver. The visit key comes from the field
 * finalpatientmasterautoiddeta, and each SELECT filters tblreception_detail.[20newrecord5] by it.
 * A stored PDF is reused, or regenerated through OPDconsultantsavetime and written back, before
 * the bundle is built. Resources point at each other through urn:uuid full URLs made from fresh
 * GUIDs, and the Composition that indexes them is inserted as the first entry. Results leave only
 * through controller fields: the bundle JSON, the ciphertext, and the new public key and nonce.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Org.BouncyCastle.Crypto;
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Globalization;
using System.Linq;
using WebApplication1.Models;
namespace WebApplication1.Controllers
{

    public partial class UploadController : Controller
    {
        /// <summary>
        /// Builds the outpatient consultation document bundle for the visit in
        /// finalpatientmasterautoiddeta, then serialises and encrypts it. Results go into
        /// fields, not a return value: the bundle JSON, the ciphertext, and the sender public key
        /// and nonce the receiver needs.
        /// </summary>
        public void OPConsultationReportBundale()
        {
            #region property declaration


            // One connection, opened lazily, serves every SELECT and the PDF update. The using
            // declaration disposes it when the method returns or throws, so no block needs its own
            // cleanup. A block that closes it early only forces later blocks to reopen it through
            // their State checks.
            string connection = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(connection);
            // Base64 text of the consultation PDF, filled from tblopdtable.pdfbyte when the visit
            // row has one and otherwise from the regenerated PDF. The DocumentReference below
            // decodes it with Convert.FromBase64String, which throws FormatException on text that
            // is not valid base64. That call sits outside any try, so such text ends the method
            // before the JSON, ciphertext, key and nonce fields are written.
            string base64String = "";
            // ds2 is created here rather than inside its try because the vital-sign loop reads it
            // from a separate try further down. If that query fails, ds2 has no tables, the loop
            // counter stays 0 and no vital-sign pass runs. ds1 and ds are assigned inside each
            // query block before they are read.
            System.Data.DataSet ds1, ds2 = new System.Data.DataSet(), ds;

            // Each of these collects one comma-joined list from its own query. The literal default
            // survives when the query finds no row or throws, and the matching Condition is still
            // added with that default as its display text. symptomsmaster feeds the
            // chief-complaint Condition, treatmentprovisional the Medical History one,
            // procedureodpmaster the allergy-record one, and drnotesfinding and Familyhistory one
            // Condition each.
            string symptomsmaster = "None", treatmentprovisional = "None", procedureodpmaster = "None", drnotesfinding = "None", Familyhistory = "Family History";
            // Mlc receives the doctor-finding names from tblopddoctorfindingdetails, and its
            // Condition is the one the Composition lists under Procedures. Its starting literal is
            // kept when that query returns no row.
            string Mlc = "Prpocesuree";
            // Receives the names of the tests ordered for the visit and becomes the display of the
            // Condition listed under Investigations.
            string investigationmaster = "None";
           // pattientid first holds the database rep_detailid of the visit, which keys the PDF
           // regeneration and the tblopdtable update. It is overwritten with the patientid GUID
           // before the resources are built, so the database key does not appear in the bundle.
           // patientname, sexname, birthday and phno are copied as text from the first visit row.
           string   pattientid = "", patientname = "", sexname = "", birthday = "", phno = "";
            // stockdetail5id holds the doctor column [20newrecord1] and is shown as the
            // Practitioner name, the MedicationRequest requester display and the Composition
            // author display. labname becomes the Organization name and the Composition custodian
            // display. Date starts as the visit date in yyyy-MM-dd and is later extended to a full
            // timestamp.
            string stockdetail5id = "", labname = "", Date = "";
            // Raw Status5 and Status6 texts from tblopdtable. They are parsed as yyyy-MM-dd hh:mm
            // tt and become the follow-up Appointment's start and end; when either is empty or
            // shaped differently, both fall back to the current time.
            string finalstdate="",finaledate="";
            // One SQL string reused by every query block; each block assigns its own statement
            // before building its command, so no text carries over from a previous block.
            string stockdetailsql = "";
            // Each GUID here becomes both a resource Id and the tail of that resource's urn:uuid
            // full URL. The names do not match their use: overalldocrefid2 identifies the
            // provisional-diagnosis Condition, patientalldatahere2 the Practitioner,
            // Encounterlineid the Organization, SavetimeerranewiD the DocumentReference and Risk1
            // the Condition shown as the allergy record.
            string overalldocrefid2 = Guid.NewGuid().ToString();
            string patientalldatahere2 = Guid.NewGuid().ToString();
            // Used as the Patient's Id and full URL, and copied into pattientid, so every Subject
            // reference and the DocumentReference subject point at the same Patient entry.
            string patientid = Guid.NewGuid().ToString();
            string Encounterlineid = Guid.NewGuid().ToString();
            // Id of the DocumentReference that carries the PDF; the Composition's Document
            // Reference section points back to it by the same GUID.
            string SavetimeerranewiD = Guid.NewGuid().ToString();
            // Id of the first MedicationRequest; the ids for the remaining prescription slots are
            // made next to the medication query.
            string medicationid1 = Guid.NewGuid().ToString();
            // The visit key from the controller field, passed as a parameter to every SELECT
            // below. AddWithValue infers NVarChar from a string value, and the key is never
            // concatenated into the SQL text.
            string finalpatientmasterid = finalpatientmasterautoiddeta.ToString();
            string Risk1 = Guid.NewGuid().ToString();
            try
            {
                
                 // Joins the reception header, visit detail, OPD billing, lab profile and
                 // tblopdtable to read one visit's demographics, doctor, facility name, stored PDF
                 // and follow-up date texts. IPD visits and detail rows whose status is not 2 are
                 // excluded. SQL FORMAT returns the dates as yyyy-MM-dd text, the shape FHIR
                 // expects for a birth date. Only the first returned row is read, so when the
                 // joins yield several rows the database's row order decides which one is used.
                 stockdetailsql = "select t4.Status5,t4.Status6,t4.Finaldate,t1.[20newrecord1],t4.pdfbyte, t3.Lab_name, FORMAT(t1.Currentdate,'yyyy-MM-dd') as 'date',FORMAT(t.checkdate,'yyyy-MM-dd') as 'birthday',t1.goudno as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  inner join tbllab_profile t3 on (t1.Statusdepartment=t3.Statusofdepartment) inner join tblopdtable t4 on (t1.rep_detailid=t4.Patientid)   where  (t1.remark!='IPD') and t1.[20newrecord5]=@finalpatientmasterid and t1.status=2";
                
                 // A fresh DataSet for this query, so its table never mixes with tables from an
                 // earlier fill.
                 ds1 = new System.Data.DataSet();

                // The State check recurs before every command because the PDF update path closes
                // the connection and later blocks must find it open.
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand cmd = new SqlCommand(stockdetailsql, con);
                cmd.Parameters.AddWithValue("@finalpatientmasterid", finalpatientmasterid);
                // SqlDataAdapter.Fill leaves an already open connection open, so the connection
                // opened just above stays available for the following blocks.
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                // If Fill throws, the empty catch leaves every demographic variable at its empty
                // default. The method then continues with no PDF, an empty patient id for
                // regeneration and an empty Date, and the later timestamp parse of that Date
                // throws.
                ad.Fill(ds1);
                // Tables[0] exists once Fill has run the SELECT, even with zero rows; with none,
                // every variable keeps its empty default and the regeneration path below runs with
                // an empty patient id.
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                {
                    // PatientID is the alias for rep_detailid; it is the key passed to
                    // OPDconsultantsavetime and used to match the tblopdtable row when the PDF is
                    // stored.
                    pattientid = ds1.Tables[0].Rows[0]["PatientID"].ToString();
                     stockdetail5id = ds1.Tables[0].Rows[0]["20newrecord1"].ToString();
                     // ToString on a DBNull cell yields an empty string, so a NULL pdfbyte column
                     // takes the regeneration path just like an empty one.
                     base64String = ds1.Tables[0].Rows[0]["pdfbyte"].ToString();
                    labname = ds1.Tables[0].Rows[0]["Lab_name"].ToString();
                    // Patientname1 is built in SQL as the fax column, a space, then Patientname;
                    // it is used as is for the Patient name text, the MedicationRequest subject
                    // display and the Composition subject display.
                    patientname = ds1.Tables[0].Rows[0]["Patientname1"].ToString();
                    sexname = ds1.Tables[0].Rows[0]["Sex"].ToString();
                     // The visit's Currentdate formatted by SQL as yyyy-MM-dd; the current UTC
                     // clock time is appended to it further down to make a full timestamp.
                     Date = ds1.Tables[0].Rows[0]["date"].ToString();
                    // birthday is yyyy-MM-dd text from the checkdate column and goes straight into
                    // Patient.BirthDate; empty when no row was read.
                    birthday = ds1.Tables[0].Rows[0]["birthday"].ToString();
                    phno = ds1.Tables[0].Rows[0]["phno"].ToString();
                    // Status5 and Status6 are read as plain text; their shape is only checked
                    // later by the exact parse, and a mismatch falls back to the current time.
                    finalstdate = ds1.Tables[0].Rows[0]["Status5"].ToString();
                    finaledate = ds1.Tables[0].Rows[0]["Status6"].ToString();
                }
            }
            catch
            {
            }
            // An empty or NULL stored PDF triggers regeneration and a write-back; otherwise the
            // stored text is reused and the database is not written to. A null value fails the
            // first comparison and is caught by the second.
            if(base64String=="" || base64String==null)
            {
                // Cleared first so a failed regeneration cannot leave the PDF of an earlier call
                // in the shared field; after a failure the field, and so the PDF, is empty.
                pdfbytefepriscriptionrecorfdFinalpdfonle = "";
                try
                {
                    // OPDconsultantsavetime is expected to leave the rendered PDF as base64 in
                    // pdfbytefepriscriptionrecorfdFinalpdfonle. Any exception is swallowed,
                    // and the field, cleared above, is then empty.
                    OPDconsultantsavetime(pattientid);
                }
                catch
                {
                }
               
                // Whatever the field holds after the call becomes the PDF; nothing checks here
                // that it is valid base64, and an invalid value surfaces only when the
                // DocumentReference decodes it.
                base64String = pdfbytefepriscriptionrecorfdFinalpdfonle;
               
                try
                {
                   // Stores the PDF so later bundles for this visit reuse it instead of
                   // regenerating. The row is matched by the database patient id together with the
                   // active financial year; a visit stored under another year is not updated.
                   string updatestockdetasql = "Update tblopdtable set pdfbyte=@pdfbyte where Patientid=@Patientid and FinancialYear=@FinancialYear";
                
                SqlCommand cmd3 = new SqlCommand(updatestockdetasql, con);
                // ?? "" stores an empty string when the field is null; since empty text counts as
                // missing above, the next call for this visit regenerates again.
                cmd3.Parameters.AddWithValue("@pdfbyte", base64String ?? "");
                cmd3.Parameters.AddWithValue("@Patientid", pattientid);
                // Concatenation with an empty string turns Global.Activesession into text whatever
                // its type, so it can be compared with the FinancialYear column.
                cmd3.Parameters.AddWithValue("@FinancialYear", "" + Global.Activesession);
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                // The affected-row count is ignored; if no row matches the id and year, nothing is
                // stored and no error is raised, and any exception is swallowed by the empty
                // catch.
                cmd3.ExecuteNonQuery();
                // Closing here is why every later block re-checks State before running its
                // command.
                con.Close();
                }
                catch
                {
                }
            }
            else
            {
                // The stored PDF is copied into the same field the regeneration path fills, so
                // later code sees one place in both cases.
                pdfbytefepriscriptionrecorfdFinalpdfonle = base64String;
            }


            //Symptoms master==Symptoms master==Symptoms master==Symptoms master==Symptoms master==Symptoms master==Symptoms master

            try
            {

                
                 // DISTINCT over the master id and name keeps a symptom recorded twice for the
                 // visit from repeating in the joined text. Only symptom master rows with Status
                 // '0' are taken.
                 stockdetailsql = "select distinct t2.id as 'Symptomid' ,t2.Symptiomname as 'SymptiomsName'  from tblreceptiondetails t join tblsymptionmaster t2 on (t.Symptomsid = t2.id) inner join tblreception_detail t1 on (t.Recptid=t1.rep_detailid) where t2.Status = '0' and t1.[20newrecord5] = @finalpatientmasterid";
                
                 ds = new System.Data.DataSet();

                // Reopens the connection when the PDF update closed it; when the stored PDF was
                // reused, it is still open from the first query and this is skipped.
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand cmd = new SqlCommand(stockdetailsql, con);
                cmd.Parameters.AddWithValue("@finalpatientmasterid", finalpatientmasterid);
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                ad.Fill(ds);
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    // Every returned row is joined in the order the query returned it; this query
                    // has no ORDER BY, so that order is whatever the database yields.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        // The first row replaces the default instead of appending to it, so the
                        // default never mixes with real names. Example: rows Fever and Cough give
                        // Fever,Cough, with no space after the comma.
                        if (i == 0)
                        {
                            symptomsmaster = ds.Tables[0].Rows[i]["SymptiomsName"].ToString();
                        }
                        else
                        {
                            symptomsmaster = symptomsmaster + "," + ds.Tables[0].Rows[i]["SymptiomsName"].ToString();
                        }
                    }
                }
            }
            catch
            {
            }

            //Treatment provisional==Treatment provisional==Treatment provisional==Treatment provisional==Treatment provisional==Treatment provisional==Treatment provisional==Treatment provisional==Treatment provisional

            try
            {

               

                 // Neither DISTINCT nor a status filter applies here: every provisional-diagnosis
                 // detail row for the visit is listed, so a diagnosis entered twice appears twice
                 // in the joined text.
                 stockdetailsql = "select t.provisionaldiagnosisid as 'treatmentid',t2.dignosis as 'Treatmentname' from tblreceptionprovisiondiagnosisdetails t join tbldiagnosisprovisional t2 on(t.provisionaldiagnosisid=t2.id) inner join tblreception_detail t1 on (t.Recptid=t1.rep_detailid)  where t1.[20newrecord5] = @finalpatientmasterid";
                
                 ds1 = new System.Data.DataSet();

                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand cmd = new SqlCommand(stockdetailsql, con);
                cmd.Parameters.AddWithValue("@finalpatientmasterid", finalpatientmasterid);
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                ad.Fill(ds1);
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                {
                    for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                    {
                        if (i == 0)
                        {
                            // Same joining as for symptoms; with no rows the default stays and the
                            // Medical History Condition displays it.
                            treatmentprovisional = ds1.Tables[0].Rows[i]["Treatmentname"].ToString();
                        }
                        else
                        {
                            treatmentprovisional = treatmentprovisional + "," + ds1.Tables[0].Rows[i]["Treatmentname"].ToString();
                        }
                    }
                }
            }
            catch
            {
            }
            ////Symptoms master-Mlc==Symptoms master-Mlc==Symptoms master-Mlc==Symptoms master-Mlc==Symptoms master-Mlc==Symptoms master-Mlc==Symptoms master-Mlc==Symptoms master-Mlc==Symptoms master-Mlc==Symptoms master-Mlc
            try
            {
                
                 // Reads tblHospitalization names linked to the visit whose detail Stautus is 0,
                 // ordered by recprovisionalsid. The joined text goes into procedureodpmaster,
                 // which becomes the display of the Condition the Composition lists under
                 // Allergies record.
                 stockdetailsql = "select t2.id,t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on (t.provisionaldiagnosisid = t2.id) inner join tblreception_detail t1 on (t.Recptid=t1.rep_detailid)  where  t.Stautus = 0  and t1.[20newrecord5] = @finalpatientmasterid order by t.recprovisionalsid asc";
               
                 ds1 = new System.Data.DataSet();

                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand cmd = new SqlCommand(stockdetailsql, con);
                cmd.Parameters.AddWithValue("@finalpatientmasterid", finalpatientmasterid);
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                ad.Fill(ds1);
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                {
                    for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                    {
                        if (i == 0)
                        {
                            // Joined in ascending recprovisionalsid order; the first name replaces
                            // the default.
                            procedureodpmaster = ds1.Tables[0].Rows[i]["Symptiomname"].ToString();
                        }
                        else
                        {
                            procedureodpmaster = procedureodpmaster + "," + ds1.Tables[0].Rows[i]["Symptiomname"].ToString();
                        }
                    }
                }
            }
            catch
            {
            }
            ////Symptoms master-DR-Notes-finding==Symptoms master-DR-Notes-finding==Symptoms master-DR-Notes-finding==Symptoms master-DR-Notes-finding==Symptoms master-DR-Notes-finding
            try
            {

                 // Reads the same tblSignificantHistory link as the family-history query further
                 // down, but keeps rows whose detail Stautus is 0 and orders them, while that
                 // query filters on the master Status and uses DISTINCT. The two joined texts can
                 // therefore differ for one visit.
                 stockdetailsql = "select t2.id,t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on (t.provisionaldiagnosisid = t2.id) inner join tblreception_detail t3 on (t.Recptid = t3.rep_detailid)  where t3.[20newrecord5] = @finalpatientmasterid  and t.Stautus = 0 order by t.recprovisionalsid asc";
                

                 ds1 = new System.Data.DataSet();

                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand cmd = new SqlCommand(stockdetailsql, con);
                cmd.Parameters.AddWithValue("@finalpatientmasterid", finalpatientmasterid);
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                ad.Fill(ds1);
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                {
                    for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                    {
                        if (i == 0)
                        {
                            // Joined in recprovisionalsid order into drnotesfinding, which becomes
                            // the display of its own Condition.
                            drnotesfinding = ds1.Tables[0].Rows[i]["Symptiomname"].ToString();
                        }
                        else
                        {
                            drnotesfinding = drnotesfinding + "," + ds1.Tables[0].Rows[i]["Symptiomname"].ToString();
                        }
                    }
                }
            }
            catch
            {
            }
            ////Investigation-Master==Investigation-Master==Investigation-Master==Investigation-Master==Investigation-Master==Investigation-Master==Investigation-Master==Investigation-Master
            try
            {
                
                 // DISTINCT covers the detail id rectestopdsid as well as the name, so a test
                 // ordered under two detail rows still appears twice. Only test_master rows with
                 // Status '0' are included.
                 stockdetailsql = "select distinct t.rectestopdsid,t1.Test_name from tblreceptiontestopddetails t inner join test_master t1 on (t.testid=t1.Test_Id)  inner join tblreception_detail t3 on (t.Recptid=t3.rep_detailid) where t3.[20newrecord5]=@finalpatientmasterid and t1.Status='0'";
                
                 ds1 = new System.Data.DataSet();

                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand cmd = new SqlCommand(stockdetailsql, con);
                cmd.Parameters.AddWithValue("@finalpatientmasterid", finalpatientmasterid);
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                ad.Fill(ds1);
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                {
                    for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                    {
                        if (i == 0)
                        {
                            // The joined test names replace the default and later display on the
                            // Investigations Condition.
                            investigationmaster = ds1.Tables[0].Rows[i]["Test_name"].ToString();
                        }
                        else
                        {
                            investigationmaster = investigationmaster + "," + ds1.Tables[0].Rows[i]["Test_name"].ToString();
                        }
                    }
                }
            }
            catch
            {
            }

            ////Doctor finding==Doctor finding==Doctor finding==Doctor finding==Doctor finding==Doctor finding==Doctor finding
            try
            {
                
                 // Unlike the other detail tables, tblopddoctorfindingdetails links to the visit
                 // through its Patientid column, joined to rep_detailid. DISTINCT covers the
                 // detail id too, so a finding recorded twice still appears twice; only master
                 // rows with Status '0' count.
                 stockdetailsql = "select distinct t.id,t1.Doctorfind from tblopddoctorfindingdetails t inner join tbldoctorfind t1 on(t.doctorfindid = t1.id)  inner join tblreception_detail t3 on(t.Patientid = t3.rep_detailid) where t3.[20newrecord5]=@finalpatientmasterid and t1.Status='0'";
                
                 ds1 = new System.Data.DataSet();

                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand cmd = new SqlCommand(stockdetailsql, con);
                cmd.Parameters.AddWithValue("@finalpatientmasterid", finalpatientmasterid);
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                ad.Fill(ds1);
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                {
                    for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                    {
                        if (i == 0)
                        {
                            // The joined findings replace Mlc's starting literal; with no rows the
                            // literal becomes the Procedures Condition's display.
                            Mlc = ds1.Tables[0].Rows[i]["Doctorfind"].ToString();
                        }
                        else
                        {
                            Mlc = Mlc + "," + ds1.Tables[0].Rows[i]["Doctorfind"].ToString();
                        }
                    }
                }
            }
            catch
            {
            }

           

            //To get Family History == To get Family History == To get Family History == To get Family History == To get Family History == To get Family History
            try
            {

                 // Filters on the master Status '0' rather than the detail Stautus, and DISTINCT
                 // includes recprovisionalsid, so each detail row contributes once even when two
                 // share a name.
                 stockdetailsql = "select distinct t.recprovisionalsid,t1.dignosis from tblSignificantHistoryprocessdetailsd t inner join tblSignificantHistory t1 on(t.provisionaldiagnosisid = t1.id)  inner join tblreception_detail t3 on(t.Recptid = t3.rep_detailid) where t3.[20newrecord5]=@finalpatientmasterid and t1.Status='0'";
               
                 ds1 = new System.Data.DataSet();

                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand cmd = new SqlCommand(stockdetailsql, con);
                cmd.Parameters.AddWithValue("@finalpatientmasterid", finalpatientmasterid);
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                ad.Fill(ds1);
                if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                {
                    for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                    {
                        if (i == 0)
                        {
                            // The first name replaces the Family History default; later names
                            // follow after commas.
                            Familyhistory = ds1.Tables[0].Rows[i]["dignosis"].ToString();
                        }
                        else
                        {
                            Familyhistory = Familyhistory + "," + ds1.Tables[0].Rows[i]["dignosis"].ToString();
                        }
                    }
                }
            }
            catch
            {
            }
            //Dates and date convertion == Dates and date convertion == Dates and date convertion == Dates and date convertion == Dates and date convertion == Dates and date convertion == Dates and date convertion

            DateTime currentDateTime1 = DateTime.UtcNow;
            // The current UTC instant with milliseconds; it is the fallback for the follow-up
            // dates, the attachment creation time and the Composition date.
            string currentDateTimeString1 = currentDateTime1.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            DateTime currentDateTime2 = DateTime.UtcNow;
            string currentDateTimeString2 = currentDateTime2.ToString("yyyy-MM-dd");

            string signatureid = Guid.NewGuid().ToString();

            string overalldocrefid = Guid.NewGuid().ToString();
             DateTime utcDateTime = DateTime.UtcNow;
            // T and Z are not format specifiers, so they are copied literally; the result is only
            // a time part such as T14:05:09.123Z, ready to follow a yyyy-MM-dd date.
            string desiredFormat = utcDateTime.ToString("THH:mm:ss.fffZ");
            // The visit date with the current clock time. With no visit row Date is empty, the
            // string starts with T, and the DateTimeOffset parse of it further down throws, which
            // nothing catches.
            string combinedString = Date + desiredFormat;
            // From here on Date is the full timestamp; observations, Conditions, the Encounter
            // start, MedicationRequest AuthoredOn and the Appointment's Created all use it.
            Date = combinedString;
            
            AdministrativeGender ggfdf;
            string optionValue = sexname;
             // A case-insensitive match of the stored Sex text against AdministrativeGender member
             // names, so male or MALE both map to Male. The boolean result is ignored: on no match
             // ggfdf holds the enum's zero value, and that value is written as the patient's
             // gender. Numeric text also parses.
             Enum.TryParse(optionValue,true, out  ggfdf);
            string requestStatusNotDone = "Completed";
            // Enum.Parse with ignoreCase matches the member named Completed; a name that is not a
            // member would throw here, outside any try.
            RequestStatus? requeststatus = (RequestStatus?)Enum.Parse(typeof(RequestStatus), requestStatusNotDone, true);
            string requestIntentOriginalOrder = "OriginalOrder";
            RequestIntent? requestintent = (RequestIntent?)Enum.Parse(typeof(RequestIntent), requestIntentOriginalOrder, true);
            // The exact shape shared by the three DateTimeOffset parses below; each input string
            // is produced in this same shape above.
            string customDateFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
            string Sicktleavedateconvertinto = "";
            string refdate = "";
            try
            {


                // hh is the 12-hour field and tt the AM/PM marker, read with invariant culture, so
                // text like 03:30 PM is accepted. Re-formatting with HH writes it as 15:30:00.000
                // in the ISO-style string.
                DateTime dateTime = DateTime.ParseExact(finalstdate, "yyyy-MM-dd hh:mm tt", CultureInfo.InvariantCulture);
                DateTime kjkhkk = dateTime;
                Sicktleavedateconvertinto = kjkhkk.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

              // Status6 is read the same way and becomes the appointment end.
              DateTime ggg = DateTime.ParseExact(finaledate, "yyyy-MM-dd hh:mm tt", CultureInfo.InvariantCulture);
           
                DateTime jhjj = ggg;
                refdate = jhjj.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            }
            catch
            {
                // Any failure in either parse, including an empty Status column, resets both
                // values to now, even when the start had already parsed; the appointment then
                // starts and ends at the same instant.
                Sicktleavedateconvertinto = currentDateTimeString1;
                refdate = currentDateTimeString1;
            }

            // Each string is parsed back with the same exact format into a DateTimeOffset; the
            // Appointment takes their DateTime parts for start and end.
            DateTimeOffset Sicktleavedatenew = DateTimeOffset.ParseExact(Sicktleavedateconvertinto, customDateFormat, CultureInfo.InvariantCulture);
            DateTimeOffset referdatenew = DateTimeOffset.ParseExact(refdate, customDateFormat, CultureInfo.InvariantCulture);
            // The bundle timestamp and lastUpdated come from this value. It throws when Date was
            // empty or not yyyy-MM-dd, ending the method before any output field is written.
            DateTimeOffset combinedStringnew = DateTimeOffset.ParseExact(combinedString, customDateFormat, CultureInfo.InvariantCulture);


            #endregion

            #region property declaration and Storing values in variables and converting into proper format
            // The bundle Id is a fixed literal, so every bundle produced carries the same one;
            // only the entries and timestamps differ.
            Bundle objPPRRec = new Bundle();
            objPPRRec.Id = "42";
            // A document bundle must start with a Composition entry; the Composition is built last
            // and inserted at index 0 for that reason.
            objPPRRec.Type = Bundle.BundleType.Document;
            objPPRRec.Timestamp = combinedStringnew;
            objPPRRec.Meta = new Meta();

            // VersionId is fixed at 1 for every bundle.
            objPPRRec.Meta.VersionId = "1";
            objPPRRec.Meta.LastUpdated = combinedStringnew;
            objPPRRec.Meta.Profile = new string[] {
            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentBundle"
            };
            // Code V in the HL7 v3 Confidentiality system marks the whole bundle as very
            // restricted.
            objPPRRec.Meta.Security = new List<Coding> {
                new Coding("http://terminology.hl7.org/CodeSystem/v3-Confidentiality", "V", "very restricted")
            };
            // Both the identifier system and value are fixed literals, so every bundle carries the
            // same identifier.
            objPPRRec.Identifier = new Identifier("http://hip.in", "305fecc2-4ba2-46cc-9ccd-efa755aff51d");
            // Entries are appended in build order: Patient, Practitioner, Organization, vital-sign
            // and body-measurement observations, Conditions, Encounter, DocumentReference,
            // MedicationRequests, Appointment; the Composition is put in front at the end.
            objPPRRec.Entry = new List<Bundle.EntryComponent>();
            #endregion
            #region FHIR ingredient and Entry Recomendedcomponents
            // From here pattientid no longer holds the database key. Every later Subject reference
            // is urn:uuid plus this GUID, which matches the Patient entry's full URL, so
            // references resolve inside the bundle.
            pattientid = patientid.ToString();
            Patient patientInfo = new Patient
            {
                Id = pattientid,
                Meta = new Meta()
                {
                    Profile = new string[] {
                        "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Patient"
                    },
                    LastUpdated = combinedStringnew
                },
                Identifier = new List<Identifier> {
                    new Identifier {
                        // The identifier value is a fixed literal, so every Patient resource
                        // carries the same one whatever the database row holds; its type uses code
                        // MR from the HL7 v2-0203 table.
                        System = "https://healthid.ndhm.gov.in",
                        Type = new CodeableConcept(
                            system: "http://terminology.hl7.org/CodeSystem/v2-0203",
                            code: "MR",
                            display: "Medical record number", text: null
                        ),
                        Value = "22-7225-4829-5255"
                    }
                },
                Name = new List<HumanName> {
                    new HumanName {
                        // Text holds the SQL-built name as one string; no family or given parts
                        // are split out.
                        Text = patientname.ToString()
                    }
                },
                Telecom = new List<ContactPoint> {
                    new ContactPoint(ContactPoint.ContactPointSystem.Phone,ContactPoint.ContactPointUse.Home, phno.ToString())
                },
                Gender = (AdministrativeGender?) ggfdf,
                BirthDate = birthday
            };
            // The full URL urn:uuid plus Id is what the urn:uuid references elsewhere in the
            // bundle resolve against; changing one without the other breaks the link.
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + pattientid,
                Resource = (Resource)patientInfo
            });


            // The Practitioner's Id; the vital-sign performer, body-measurement performer,
            // MedicationRequest requester, Composition author and Appointment participant all
            // point at it.
            string practitionerid1 = patientalldatahere2.ToString();
            Practitioner practitioner = new Practitioner
            {
                Id = practitionerid1,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Practitioner" }
                },
                Identifier = new List<Identifier> {
                      new Identifier {
                        // The licence identifier value is a fixed literal, so it is the same for
                        // every doctor; only the name text comes from the visit row.
                        System = "https://doctor.ndhm.gov.in",
                        Type = new CodeableConcept(
                            system: "http://terminology.hl7.org/CodeSystem/v2-0203",
                            code: "MD",
                            display: "Medical License number", text: null
                        ),
                        Value = "21-1521-3828-3227"
                    }
                },
                Name = new List<HumanName>
                {
                    new HumanName { Text = stockdetail5id.ToString() }
                }
            };
            // Added right after the Patient, so the Practitioner is the third entry once the
            // Composition is inserted in front.
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + practitionerid1,
                Resource = (Resource)practitioner
            });

            // The Organization's Id, taken from Encounterlineid; the Composition's custodian
            // points at it by the same GUID.
            string organizationId = Encounterlineid.ToString();
            // Define the ORG object
            var orgResource = new Organization
            {
                Id = organizationId,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Organization" }
                },
                Identifier = new List<Identifier> {
                     new Identifier {
                        // The provider number and the telecom entries are fixed literals; only the
                        // name varies, coming from the lab profile joined in the first query.
                        System = "https://facility.ndhm.gov.in",
                        Type = new CodeableConcept(
                            system: "http://terminology.hl7.org/CodeSystem/v2-0203",
                            code: "PRN",
                            display: "Provider number", text: null
                        ),
                        Value = "4567823"
                    } },
                Name = labname.ToString(),
                Telecom = new List<ContactPoint> {
                    new ContactPoint(ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Work, "+91 273 2139 3632"),
                    new ContactPoint(ContactPoint.ContactPointSystem.Email,ContactPoint.ContactPointUse.Work, "contact@facility.uvw.org")
                }



            };
            // The Organization entry is not referenced from the Patient or Practitioner, only from
            // the Composition's custodian.
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + organizationId,
                Resource = (Resource)orgResource
            });

            //Vital Signs==Vital Signs==Vital Signs==Vital Signs==Vital Signs==Vital Signs==Vital Signs
            List<ResourceReference> observationData = new List<ResourceReference>();
            // Holders for up to five vital-sign observations; each starts as an empty Observation
            // and is replaced by the loop only when its slot runs.
            Observation observation1 = new Observation();
            Observation observation2 = new Observation();
            Observation observation3 = new Observation();
            Observation observation4 = new Observation();
            Observation observation5 = new Observation();

            // Five GUIDs for the vital-sign slots, in slot order. The reference list built in the
            // first pass names the first N of them, and the resources built in the later passes
            // use the same ones, so references and entries line up.
            string observationid = Guid.NewGuid().ToString();
            string observationid1 = Guid.NewGuid().ToString();
            string observationid2 = Guid.NewGuid().ToString();
            string observationid3 = Guid.NewGuid().ToString();
            string observationid4 = Guid.NewGuid().ToString();

           
            // Number of loop passes over the vital-sign rows; it stays 0 when the query fails or
            // returns nothing, so the loop is skipped.
            int stockdetail1view = 0;
            //  Create DataSet and Fill it With Data
            try
            {
                
                 // Only checkup rows whose master Status7 is Vital Signs, ordered by the master
                 // id. That order decides which slot, and so which fixed LOINC code, each row
                 // gets.
                 stockdetailsql = "select t.Checkupid,t1.Name,t.Result,t1.Description,t1.Status6,t1.Status7 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id)  inner join tblreception_detail t3 on (t.Recptid=t3.rep_detailid)  where t3.[20newrecord5]=@finalpatientmasterid and t1.Status='0' and t1.Status7='Vital Signs' order by t1.id asc";
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand cmd = new SqlCommand(stockdetailsql, con);
                cmd.Parameters.AddWithValue("@finalpatientmasterid", finalpatientmasterid);
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                // Fills the DataSet created at the top of the method.
                ad.Fill(ds2);
                if (ds2 != null && ds2.Tables[0].Rows.Count != 0)
                {


                    // Up to 4 rows, each row is processed. From 5 rows on, one less than the row
                    // count: the last row is not processed on its own; at index 4 it is read as
                    // row i+1 for the second blood-pressure component. For example, 6 rows give
                    // indices 0–4, and index 4 pairs rows 4 and 5.
                    stockdetail1view = ds2.Tables[0].Rows.Count > 4 ? ds2.Tables[0].Rows.Count - 1 : ds2.Tables[0].Rows.Count;
                }
            }
            catch
            {

            }
            // One try wraps the whole loop: an exception in any pass stops the remaining passes,
            // while entries already added stay in the bundle.
            try
            {
                // Pass i handles row i; the pass with index 4 also reads the next row.
                for (int i = 0; i < stockdetail1view; i++)
                {

                    // Name becomes the display text, Result the value, and Status6 is used as both
                    // the unit and the UCUM code of the quantity.
                    string observationdata = ds2.Tables[0].Rows[i]["Name"].ToString();
                    string observationdata1 = ds2.Tables[0].Rows[i]["Result"].ToString();
                    string observationdata2 = ds2.Tables[0].Rows[i]["Status6"].ToString();
                    string observationdata3 = ds2.Tables[0].Rows[i]["Status7"].ToString();
                    decimal observationvalue2 = new decimal();
                    try
                    {
                        // Converted with the current culture, so 98.6 parses where a dot is the
                        // decimal separator. Text that is not a single number, such as 120/80,
                        // throws, the catch swallows it, and the value stays 0.
                        observationvalue2 = Convert.ToDecimal(observationdata1);
                    }
                    catch
                    {

                    }
                    // The reference list is built once, in the first pass, from the final counter,
                    // before any observation exists.
                    if (i == 0)
                    {
                        // Create a list of ResourceReference objects for observations
                         if (stockdetail1view == 1)
                            {
                                 // Counts 1 to 5 each have a branch that lists that many ids; a
                                 // count of 5 arises from 6 rows because of the cap above.
                                 observationData = new List<ResourceReference>
                                {
                                        new ResourceReference { Reference = "urn:uuid:" + observationid.ToString() }
                                    } ;
                            }
                            else if (stockdetail1view == 2)
                            {
                                observationData = new List<ResourceReference>
                                {
                                        new ResourceReference { Reference = "urn:uuid:" + observationid.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid1.ToString() }
                                    };
                            }
                            else if (stockdetail1view == 3)
                            {
                                observationData = new List<ResourceReference>
                                {
                                        new ResourceReference { Reference = "urn:uuid:" + observationid.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid1.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid2.ToString() }
                                    } ;
                            }
                            else if (stockdetail1view == 4)
                            {
                                observationData = new List<ResourceReference>
                                {
                                        new ResourceReference { Reference = "urn:uuid:" + observationid.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid1.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid2.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid3.ToString() }
                                    } ;
                            }
                            else if (stockdetail1view == 5)
                            {
                                observationData = new List<ResourceReference>
                                {
                                        new ResourceReference { Reference = "urn:uuid:" + observationid.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid1.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid2.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid3.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid4.ToString() }
                                    } ;
                            }
                    }

                    // Each slot builds one Observation with a fixed LOINC code; the display is the
                    // row's Name, so the label shown comes from the database while the code comes
                    // from the slot.
                    if (i == 0)
                    {
                        // Create the first vital sign observation resource
                        Observation observation0 = new Observation
                        {
                            Id = observationid,
                            Status = ObservationStatus.Final,
                            Meta = new Meta()
                            {
                                Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation",
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationVitalSigns"
                                                                    }
                            },
                            Category = new List<CodeableConcept> {
                                            new CodeableConcept(
                                                system: "http://terminology.hl7.org/CodeSystem/observation-category",
                                                code: "vital-signs",
                                                display: "Vital Signs", text: null
                                            )
                                        },
                            Code = new CodeableConcept(
                                system: "http://loinc.org",
                                code: "9279-1",
                                display: observationdata, text: null
                            ),
                            Subject = new ResourceReference
                            {
                                Reference = "urn:uuid:" + pattientid,
                                Display = "Patient"
                            },
                            Effective = new FhirDateTime(Date),
                            Value = new Quantity
                            {
                                Value = observationvalue2,
                                Unit = observationdata2,
                                System = "http://unitsofmeasure.org",
                                Code = observationdata2
                            }
                        };
                       // The new observation is copied into observation1 only so the entry below
                       // can name it; every slot repeats this pattern.
                       observation1 = observation0;

                        // Add the observation resource to the bundle
                        objPPRRec.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + observationid,
                            Resource = (Resource)observation1
                        });
                    }
                    else if (i == 1)
                    {
                        // Create the second vital sign observation resource
                        Observation observation11 = new Observation
                        {
                            Id = observationid1,
                            Status = ObservationStatus.Final,
                            Meta = new Meta()
                            {
                                Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation",
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationVitalSigns"
                                                                    }
                            },
                            Category = new List<CodeableConcept> {
                                            new CodeableConcept(
                                                system: "http://terminology.hl7.org/CodeSystem/observation-category",
                                                code: "vital-signs",
                                                display: "Vital Signs", text: null
                                            )
                                        },
                            Code = new CodeableConcept(
                                system: "http://loinc.org",
                                code: "8867-4",
                                display: observationdata, text: null
                            ),
                            Subject = new ResourceReference
                            {
                                Reference = "urn:uuid:" + pattientid,
                                Display = "Patient"
                            },
                            Effective = new FhirDateTime(Date),
                            Performer = new List<ResourceReference> {
                                            new ResourceReference { Reference = "urn:uuid:" + practitionerid1 }
                                        },
                            Value = new Quantity
                            {
                                Value = observationvalue2,
                                Unit = observationdata2,
                                System = "http://unitsofmeasure.org",
                                Code = observationdata2
                            }
                        };
                       // Slot 1 differs from slot 0 by its code and by naming the Practitioner as
                       // performer.
                       observation2 = observation11;

                        // Add the observation resource to the bundle
                        objPPRRec.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + observationid1,
                            Resource = (Resource)observation2
                        });
                    }
                    else if (i == 2)
                    {
                        // Create the third vital sign observation resource
                        Observation observation22 = new Observation
                        {
                            Id = observationid2,
                            Status = ObservationStatus.Final,
                            Meta = new Meta()
                            {
                                Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation",
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationVitalSigns"
                                                                    }
                            },
                            Category = new List<CodeableConcept> {
                                            new CodeableConcept(
                                                system: "http://terminology.hl7.org/CodeSystem/observation-category",
                                                code: "vital-signs",
                                                display: null, text: null
                                            )
                                        },
                            Code = new CodeableConcept(
                                system: "http://loinc.org",
                                code: "2708-6",
                                display: observationdata, text: null
                            ),
                            Subject = new ResourceReference
                            {
                                Reference = "urn:uuid:" + pattientid,
                                Display = "Patient"
                            },
                            Effective = new FhirDateTime(Date),
                            Value = new Quantity
                            {
                                Value = observationvalue2,
                                Unit = observationdata2,
                                System = "http://unitsofmeasure.org",
                                Code = observationdata2
                            },
                            Interpretation = new List<CodeableConcept> {
                                        new CodeableConcept(
                                            system: "http://terminology.hl7.org/CodeSystem/v3-ObservationInterpretation",
                                            code: "N",
                                            display: "Normal", text: null
                                        ) }
                        };
                        // Slots 2 and 3 add a fixed Normal interpretation whatever the measured
                        // value, and use a category coding without display text.
                        observation3 = observation22;

                        // Add the observation resource to the bundle
                        objPPRRec.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + observationid2,
                            Resource = (Resource)observation3
                        });
                    }
                    else if (i == 3)
                    {
                        // Create the fourth vital sign observation resource
                        Observation observation33 = new Observation
                        {
                            Id = observationid3,
                            Status = ObservationStatus.Final,
                            Meta = new Meta()
                            {
                                Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation",
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationVitalSigns"
                                                                    }
                            },
                            Category = new List<CodeableConcept> {
                                            new CodeableConcept(
                                                system: "http://terminology.hl7.org/CodeSystem/observation-category",
                                                code: "vital-signs",
                                                display: null, text: null
                                            )
                                        },
                            Code = new CodeableConcept(
                                system: "http://loinc.org",
                                code: "2708-6",
                                display: observationdata, text: null
                            ),
                            Subject = new ResourceReference
                            {
                                Reference = "urn:uuid:" + pattientid,
                                Display = "Patient"
                            },
                            Effective = new FhirDateTime(Date),
                            Value = new Quantity
                            {
                                Value = observationvalue2,
                                Unit = observationdata2,
                                System = "http://unitsofmeasure.org",
                                Code = observationdata2
                            },
                            Interpretation = new List<CodeableConcept> {
                            new CodeableConcept(
                                system: "http://terminology.hl7.org/CodeSystem/v3-ObservationInterpretation",
                                code: "N",
                                display: "Normal", text: null
                            )}
                        };
                        // Slot 3 repeats slot 2 field for field; the row's Name, value and unit
                        // are what set the two apart.
                        observation4 = observation33;
                        // Add the observation resource to the bundle
                        objPPRRec.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + observationid3,
                            Resource = (Resource)observation4
                        });
                    }
                    else if (i == 4)
                    {
                        // Diastolic values come from the following row
                        string observationdata4 = ds2.Tables[0].Rows[i + 1]["Name"].ToString();
                        // The second blood-pressure component comes from the row after row 4; the
                        // cap on the counter keeps index 5 inside the table.
                        string observationdata5 = ds2.Tables[0].Rows[i + 1]["Result"].ToString();
                        string observationdata6 = ds2.Tables[0].Rows[i + 1]["Status6"].ToString();
                        string observationdata7 = ds2.Tables[0].Rows[i + 1]["Status7"].ToString();
                        decimal observationvalue4 = new decimal();
                        try
                        {
                            // Parsed the same way as the first value; text that does not convert
                            // leaves 0.
                            observationvalue4 = Convert.ToDecimal(observationdata5);
                        }
                        catch
                        {

                        }
                        // Create the blood pressure observation resource
                        Observation observation44 = new Observation
                        {
                            Id = observationid4,
                            Status = ObservationStatus.Final,
                            Meta = new Meta()
                            {
                                Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation",
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationVitalSigns"
                                                                    }
                            },
                            Text = new Narrative
                            {
                                Status = Narrative.NarrativeStatus.Generated,
                                Div = "<div xmlns=\"http://www.w3.org/1999/xhtml\">Generated Observation Narrative</div>"
                            },
                            Category = new List<CodeableConcept> {
                                            new CodeableConcept(
                                                system: "http://terminology.hl7.org/CodeSystem/observation-category",
                                                code: "vital-signs",
                                                display: null, text: null
                                            )
                                        },
                            Code = new CodeableConcept(
                                system: "http://loinc.org",
                                code: "85354-9",
                                display: "Blood pressure panel with all children optional", text: null
                            ),
                            Subject = new ResourceReference(
                                reference: "urn:uuid:" + pattientid,
                                display: "Patient"
                            ),
                            Effective = new FhirDateTime("2020-09-29"),
                            Performer = new List<ResourceReference> {
                                            new ResourceReference(
                                                reference: "urn:uuid:" + patientalldatahere2,
                                                display: "Practitioner"
                                            )
                                        },
                            BodySite = new CodeableConcept(
                                system: "http://snomed.info/sct",
                                code: "368209003",
                                display: "Right arm", text: null
                            ),
                            Interpretation = new List<CodeableConcept> {
                                        new CodeableConcept(
                                            system: "http://terminology.hl7.org/CodeSystem/v3-ObservationInterpretation",
                                            code: "L",
                                            display: "Below low normal", text: null
                                        )
                                    },
                            Component = new List<Observation.ComponentComponent> {
                                        new Observation.ComponentComponent {
                                            // The first component takes row 4's name, value and
                                            // unit. Both components carry fixed interpretations,
                                            // Normal here and Below low normal on the second,
                                            // whatever the numbers are.
                                            Code = new CodeableConcept(
                                                system: "http://loinc.org",
                                                code: "8480-6",
                                                display: observationdata, text: null
                                            ),
                                            Value = new Quantity
                                            {
                                                Value = observationvalue2,
                                                Unit = observationdata2,
                                                System = "http://unitsofmeasure.org",
                                                Code = observationdata2
                                            },
                                            Interpretation = new List<CodeableConcept> {
                                                    new CodeableConcept(
                                                        system: "http://terminology.hl7.org/CodeSystem/v3-ObservationInterpretation",
                                                        code: "N",
                                                        display:"Normal", text: null
                                                    )
                                                }
                                        },
                                        new Observation.ComponentComponent {
                                            Code = new CodeableConcept(
                                                system: "http://loinc.org",
                                                code: "8462-4",
                                                display: observationdata4, text: null
                                            ),
                                            Value = new Quantity
                                            {
                                                Value = observationvalue4,
                                                Unit = observationdata6,
                                                System = "http://unitsofmeasure.org",
                                                Code = observationdata6
                                            },
                                            Interpretation = new List<CodeableConcept> {
                                                new CodeableConcept(
                                                    system: "http://terminology.hl7.org/CodeSystem/v3-ObservationInterpretation",
                                                    code: "L",
                                                    display: "Below low normal", text: null
                                                )
                                            }
                                        }
                                    }
                        };
                        // The blood-pressure panel, not rows 4 and 5 separately, becomes the fifth
                        // vital-sign entry under observationid4.
                        observation5 = observation44;

                        // Add the blood pressure observation resource to the bundle
                        objPPRRec.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + observationid4,
                            Resource = (Resource)observation5
                        });
                    }

                }
            }
            catch
            {

            }
            ///Body Measurement

            List<ResourceReference> observationData1 = new List<ResourceReference>();
            // Holders for the body-measurement slots, replaced only when a slot runs.
            Observation observation6 = new Observation();
            Observation observation7 = new Observation();
            Observation observation8 = new Observation();
            Observation observation9 = new Observation();
            Observation observation10 = new Observation();

             // New GUIDs for this section. The vital-sign resources have already copied the old
             // values into their Ids and full URLs, so reusing the variables does not clash.
             observationid = Guid.NewGuid().ToString();
             observationid1 = Guid.NewGuid().ToString();
             observationid2 = Guid.NewGuid().ToString();
             observationid3 = Guid.NewGuid().ToString();
             observationid4 = Guid.NewGuid().ToString();

            //  Create DataSet and Fill it With Data
            DataSet ds5 = new DataSet();
            try
            {
               
                 // The same query shape as for vital signs, restricted to rows whose Status7 is
                 // Body Measurement.
                 stockdetailsql = "select t.Checkupid,t1.Name,t.Result,t1.Description,t1.Status6,t1.Status7 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id)  inner join tblreception_detail t3 on (t.Recptid=t3.rep_detailid)  where t3.[20newrecord5]=@finalpatientmasterid and t1.Status='0' and t1.Status7='Body Measurement' order by t1.id asc";
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand cmd = new SqlCommand(stockdetailsql, con);
                cmd.Parameters.AddWithValue("@finalpatientmasterid", finalpatientmasterid);
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                ad.Fill(ds5);
                if (ds5 != null && ds5.Tables[0].Rows.Count != 0)
                {

                     // The counter is reassigned only when rows exist; otherwise it keeps the
                     // value from the vital-sign section.
                     stockdetail1view = ds5.Tables[0].Rows.Count;
                }
            }
            catch
            {

            }
            try
            {
                // Only indices 0 to 2 build resources; rows after the third are read and converted
                // but produce nothing.
                for (int i = 0; i < stockdetail1view; i++)
                {

                    string observationdata9 = ds5.Tables[0].Rows[i]["Name"].ToString();
                    string observationdata10 = ds5.Tables[0].Rows[i]["Result"].ToString();
                    string observationdata11 = ds5.Tables[0].Rows[i]["Status6"].ToString();
                    string observationdata12 = ds5.Tables[0].Rows[i]["Status7"].ToString();


                    decimal observationvalue3 = new decimal();
                    try
                    {
                        // Converted with the current culture; text that does not convert leaves 0.
                        observationvalue3 = Convert.ToDecimal(observationdata10);
                    }
                    catch
                    {

                    }

                    // Counts 1 to 3 each list that many ids; for any other count the Body
                    // Measurement section keeps the empty list made before the query.
                    if (i == 0)
                    {


                       // Create a list of ResourceReference objects for observations
                         if (stockdetail1view == 1)
                            {
                                 observationData1 = new List<ResourceReference>
                                {
                                        new ResourceReference { Reference = "urn:uuid:" + observationid.ToString() }
                                    } ;
                            }
                            else if (stockdetail1view == 2)
                            {
                                observationData1 = new List<ResourceReference>
                                {
                                        new ResourceReference { Reference = "urn:uuid:" + observationid.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid1.ToString() }
                                     };
                            }
                            else if (stockdetail1view == 3)
                            {
                                observationData1 = new List<ResourceReference>
                                {
                                        new ResourceReference { Reference = "urn:uuid:" + observationid.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid1.ToString() } ,
                                        new ResourceReference { Reference = "urn:uuid:" + observationid2.ToString() }
                                      } ;
                            }

                    }
                    // All three body-measurement slots use the same fixed LOINC code and the
                    // general-assessment profile; the row's Name is what tells them apart.
                    if (i == 0)
                    {
                        // Create the first body measurement observation resource
                        Observation observation0 = new Observation
                        {
                            Id = observationid,
                            Status = ObservationStatus.Final,
                            Meta = new Meta()
                            {
                                Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation",
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment"
                                                                    }
                            },
                            Code = new CodeableConcept(
                                system: "http://loinc.org",
                                code: "73708-0",
                                display: observationdata9, text: null
                            ),
                            Subject = new ResourceReference(
                                reference: "urn:uuid:" + pattientid,
                                display: "Patient"
                            ),
                            Effective = new FhirDateTime(Date),
                            Performer = new List<ResourceReference> {
                                            new ResourceReference(
                                                reference: "urn:uuid:" + patientalldatahere2
                                            )
                                        },
                            Value = new Quantity
                            {
                                Value = observationvalue3,
                                Unit = observationdata11,
                                System = "http://unitsofmeasure.org",
                                Code = observationdata11
                            }
                        };
                        // Added under the first body-measurement GUID, which the reference list
                        // above names first.
                        observation6 = observation0;

                        // Add the observation resource to the bundle
                        objPPRRec.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + observationid,
                            Resource = (Resource)observation6
                        });
                    }
                    else if (i == 1)
                    {
                        // Create the second body measurement observation resource
                        Observation observation11 = new Observation
                        {
                            Id = observationid1,
                            Status = ObservationStatus.Final,
                            Meta = new Meta()
                            {
                                Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation",
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment"
                                                                    }
                            },
                            Code = new CodeableConcept(
                                system: "http://loinc.org",
                                code: "73708-0",
                                display: observationdata9, text: null
                            ),
                            Subject = new ResourceReference(
                                reference: "urn:uuid:" + pattientid,
                                display: "Patient"
                            ),
                            Effective = new FhirDateTime(Date),
                            Performer = new List<ResourceReference> {
                                            new ResourceReference(
                                                reference: "urn:uuid:" + patientalldatahere2
                                            )
                                        },
                            Value = new Quantity
                            {
                                Value = observationvalue3,
                                Unit = observationdata11,
                                System = "http://unitsofmeasure.org",
                                Code = observationdata11
                            }
                        };
                        // Same construction as the first body-measurement slot, with the second
                        // GUID and the current row's values.
                        observation7 = observation11;

                        // Add the observation resource to the bundle
                        objPPRRec.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + observationid1,
                            Resource = (Resource)observation7
                        });
                    }
                    else if (i == 2)
                    {
                        // Create the third body measurement observation resource
                        Observation observation21 = new Observation
                        {
                            Id = observationid2,
                            Status = ObservationStatus.Final,
                            Meta = new Meta()
                            {
                                Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation",
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment"
                                                                    }
                            },
                            Code = new CodeableConcept(
                                system: "http://loinc.org",
                                code: "73708-0",
                                display: observationdata9, text: null
                            ),
                            Subject = new ResourceReference(
                                reference: "urn:uuid:" + pattientid,
                                display: "Patient"
                            ),
                            Effective = new FhirDateTime(Date),
                            Performer = new List<ResourceReference> {
                                            new ResourceReference(
                                                reference: "urn:uuid:" + patientalldatahere2
                                            )
                                        },
                            Value = new Quantity
                            {
                                Value = observationvalue3,
                                Unit = observationdata11,
                                System = "http://unitsofmeasure.org",
                                Code = observationdata11
                            }
                        };
                        // Same construction with the third GUID; after it, no further
                        // body-measurement entries are added.
                        observation8 = observation21;

                        // Add the observation resource to the bundle
                        objPPRRec.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + observationid2,
                            Resource = (Resource)observation8
                        });
                    }

                }
            }
            catch
            {

            }



            //Symptoms master==Symptoms master==Symptoms master==Symptoms master==Symptoms master==Symptoms master==Symptoms master
            string symptommasterid = Guid.NewGuid().ToString();
            // Each joined text becomes one Condition carrying the same fixed SNOMED code with that
            // text as its display, so the content lives in the display rather than the code. This
            // one holds the symptoms and is referenced by the Chief complaints section and the
            // Encounter.
            Condition conditionRecord1 = new Condition
            {
                Id = symptommasterid,
                Meta = new Meta()
                {
                    Profile = new List<string> {
                "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Condition"
                                            }
                },
                ClinicalStatus = new CodeableConcept(
                            "http://terminology.hl7.org/CodeSystem/condition-clinical",
                            "active",
                            "Active"),
                Code = new CodeableConcept(
                system: "http://snomed.info/sct",
                code: "297142003",
                display: symptomsmaster.ToString(), text: null
            ),
                Subject = new ResourceReference(
                reference: "urn:uuid:" + pattientid,
                display: "Patient"
            ),
                RecordedDateElement = new FhirDateTime(Date)
            };
            // Added under symptommasterid, the GUID the Chief complaints section and the first
            // Encounter diagnosis point to.
            Condition Conditionreport = conditionRecord1;
            // Add the condition resource to the bundle
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + symptommasterid,
                Resource = (Resource)Conditionreport
            });
            // Provisional==Provisional==Provisional==Provisional==Provisional==Provisional==Provisional

            string Provisionalid = overalldocrefid2.ToString();
            // Holds the provisional diagnoses and uses overalldocrefid2 as its Id; the Medical
            // History section and the Encounter point to it.
            Condition conditionRecord2 = new Condition
            {
                Id = Provisionalid,
                Meta = new Meta()
                {
                    Profile = new List<string> {
                "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Condition"
                                            }
                },
                ClinicalStatus = new CodeableConcept(
                            "http://terminology.hl7.org/CodeSystem/condition-clinical",
                            "active",
                            "Active"),
                Code = new CodeableConcept(
                system: "http://snomed.info/sct",
                code: "297142003",
                display: treatmentprovisional.ToString(), text: null
            ),
                Subject = new ResourceReference(
                reference: "urn:uuid:" + pattientid,
                display: "Patient"
            ),
                RecordedDateElement = new FhirDateTime(Date)
            };
           // Added under Provisionalid so the Encounter and the Medical History section resolve to
           // it.
           Condition Createprovisiondeangnosisreport = conditionRecord2;
            // Add the condition resource to the bundle
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + Provisionalid,
                Resource = (Resource)Createprovisiondeangnosisreport
            });


            // Investigation==Investigation==Investigation==Investigation
            string investigationid = Guid.NewGuid().ToString();
            // Holds the test names; the Investigations section points to it through
            // investigationid.
            Condition conditionRecord5 = new Condition
            {
                Id = investigationid,
                Meta = new Meta()
                {
                    Profile = new List<string> {
                "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Condition"
                                            }
                },
                ClinicalStatus = new CodeableConcept(
                            "http://terminology.hl7.org/CodeSystem/condition-clinical",
                            "active",
                            "Active"),
                Code = new CodeableConcept(
                system: "http://snomed.info/sct",
                code: "297142003",
                display: investigationmaster.ToString(), text: null
            ),
                Subject = new ResourceReference(
                reference: "urn:uuid:" + pattientid,
                display: "Patient"
            ),
                RecordedDateElement = new FhirDateTime(Date)
            };
            // Added under investigationid; note the distinct Investigationid just below belongs to
            // a different Condition.
            Condition Colonicalj = conditionRecord5;
            // Add the condition resource to the bundle
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + investigationid,
                Resource = (Resource)Colonicalj
            });
            // Doctor finding==Doctor finding==Doctor finding==Doctor finding
            string Investigationid = Guid.NewGuid().ToString();
            // Investigationid, capitalised, is the Id of the doctor-findings Condition built from
            // Mlc; the Procedures section points to it.
            Condition conditionRecord6 = new Condition
            {
                Id = Investigationid,
                Meta = new Meta()
                {
                    Profile = new List<string> {
                "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Condition"
                                            }
                },
                ClinicalStatus = new CodeableConcept(
                            "http://terminology.hl7.org/CodeSystem/condition-clinical",
                            "active",
                            "Active"),
                Code = new CodeableConcept(
                system: "http://snomed.info/sct",
                code: "297142003",
                display: Mlc.ToString(), text: null
            ),
                Subject = new ResourceReference(
                reference: "urn:uuid:" + pattientid,
                display: "Patient"
            ),
                RecordedDateElement = new FhirDateTime(Date)
            };
            // Added under Investigationid, the GUID the Procedures section names.
            Condition diagnosisobjedtname = conditionRecord6;
            // Add the condition resource to the bundle
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + Investigationid,
                Resource = (Resource)diagnosisobjedtname
            });
            //Symptoms master-DR-Notes-finding==Symptoms master-DR-Notes-finding==Symptoms master-DR-Notes-finding==Symptoms master-DR-Notes-finding
            string SymptomsDRNotes_finding = overalldocrefid.ToString();
            // Holds the significant-history names read first, with overalldocrefid as its Id.
            Condition conditionRecord4 = new Condition
            {
                Id = SymptomsDRNotes_finding,
                Meta = new Meta()
                {
                    Profile = new List<string> {
                "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Condition"
                                            }
                },
                ClinicalStatus = new CodeableConcept(
                            "http://terminology.hl7.org/CodeSystem/condition-clinical",
                            "active",
                            "Active"),
                Code = new CodeableConcept(
                system: "http://snomed.info/sct",
                code: "297142003",
                display: drnotesfinding.ToString(), text: null
            ),
                Subject = new ResourceReference(
                reference: "urn:uuid:" + pattientid,
                display: "Patient"
            ),
                RecordedDateElement = new FhirDateTime(Date)
            };
            // Added under overalldocrefid like the other Conditions.
            Condition Drnotecondition = conditionRecord4;
            // Add the condition resource to the bundle
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + SymptomsDRNotes_finding,
                Resource = (Resource)Drnotecondition
            });
            //FamilyHistoryid==FamilyHistoryid==FamilyHistoryid==FamilyHistoryid==FamilyHistoryid==FamilyHistoryid==FamilyHistoryid==FamilyHistoryid
            string FamilyHistoryid = Guid.NewGuid().ToString();
            // Holds the family-history text; the Family History section points to it through
            // FamilyHistoryid.
            Condition conditionRecord8 = new Condition
            {
                Id = FamilyHistoryid,
                Meta = new Meta()
                {
                    Profile = new List<string> {
                "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Condition"
                                            }
                },
                ClinicalStatus = new CodeableConcept(
                            "http://terminology.hl7.org/CodeSystem/condition-clinical",
                            "active",
                            "Active"),
                Code = new CodeableConcept(
                system: "http://snomed.info/sct",
                code: "297142003",
                display: Familyhistory.ToString(), text: null
            ),
                Subject = new ResourceReference(
                reference: "urn:uuid:" + pattientid,
                display: "Patient"
            ),
                RecordedDateElement = new FhirDateTime(Date)
            };
            // Added under FamilyHistoryid.
            Condition Familyhistorycondition = conditionRecord8;
            // Add the condition resource to the bundle
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + FamilyHistoryid,
                Resource = (Resource)Familyhistorycondition
            });
            //Allergy==Allergy==Allergy==Allergy==Allergy==Allergy==Allergy
            string symptommasterid1 = Risk1.ToString();
            // This Condition takes its status codings from the AllergyIntolerance code systems,
            // adds a confirmed verification status, and displays the hospitalisation-process text
            // in procedureodpmaster. Its Id comes from Risk1, and both the Allergies record
            // section and the Encounter point to it.
            Condition conditionRecord9 = new Condition
            {
                Id = symptommasterid1,
                Meta = new Meta()
                {
                    Profile = new List<string> {
                "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Condition"
                                            }
                },
                ClinicalStatus = new CodeableConcept(
                            "http://terminology.hl7.org/CodeSystem/allergyintolerance-clinical",
                            "active",
                            "Active"),
                VerificationStatus = new CodeableConcept(
                            "http://terminology.hl7.org/CodeSystem/allergyintolerance-verification",
                            "confirmed",
                            "Confirmed"),
                Code = new CodeableConcept(
                system: "http://snomed.info/sct",
                code: "716186003",
                display: procedureodpmaster.ToString(), text: null
            ),
                Subject = new ResourceReference(
                reference: "urn:uuid:" + pattientid,
                display: "Patient"
            ),
                RecordedDateElement = new FhirDateTime(Date)
            };
            // Added under symptommasterid1, the Risk1 GUID.
            Condition familyhistoryproject = conditionRecord9;
            // Add the condition resource to the bundle
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + symptommasterid1,
                Resource = (Resource)familyhistoryproject
            });



            // Create the Encounter object
            string encounterproideres = Guid.NewGuid().ToString();
            // One finished ambulatory Encounter for the visit; the Composition's encounter
            // reference points to it.
            var encounterResource = new Encounter
            {
                Id = encounterproideres.ToString(),
                Meta = new Meta()
                {
                    Profile = new List<string> {
                "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Encounter"
                                            },
                    LastUpdated = new DateTimeOffset(combinedStringnew.Date)
                },
                Identifier = new List<Identifier> {
                   new Identifier {
                       // The identifier value is a fixed literal, so every Encounter carries the
                       // same one.
                       System = "https://ndhm.in",
                       Value = "S100"
                   }
               },
                Status = Encounter.EncounterStatus.Finished,
                Class = new Coding(
                system: "http://terminology.hl7.org/CodeSystem/v3-ActCode",
                code: "AMB",
                display: "Ambulatory-Walkable Outpatient Encounter"
            ),
                Subject = new ResourceReference
                {
                    Reference = "urn:uuid:" +pattientid,
                    Display = "Patient"
                },
                Period = new Period
                {
                    Start = Date
                },
                Diagnosis = new List<Encounter.DiagnosisComponent> {
                       new Encounter.DiagnosisComponent {
                        // Three diagnoses are listed, the symptoms, provisional-diagnosis and
                        // allergy-record Conditions, all with the same fixed use code; the other
                        // Conditions are not listed here.
                        Condition = new ResourceReference { Reference = "urn:uuid:" + symptommasterid , Display = "Condition" },
                        Use = new CodeableConcept(
                            system: "http://snomed.info/sct",
                            code: "39154008",
                            display: "Clinical diagnosis", text: null)
                    }, new Encounter.DiagnosisComponent {
                        Condition = new ResourceReference { Reference = "urn:uuid:" + Provisionalid , Display = "Condition" },
                        Use = new CodeableConcept(
                            system: "http://snomed.info/sct",
                            code: "39154008",
                            display: "Clinical diagnosis", text: null)
                    }, new Encounter.DiagnosisComponent {
                        Condition = new ResourceReference { Reference = "urn:uuid:" + symptommasterid1 , Display = "Condition" },
                        Use = new CodeableConcept(
                            system: "http://snomed.info/sct",
                            code: "39154008",
                            display: "Clinical diagnosis", text: null)
                    }
                }
            };


            // Added after the Conditions it references, under encounterproideres.
            Encounter Encounterlineid222 = encounterResource;
            // Add the Encounter to the bundle as an entry
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + encounterproideres.ToString(),
                Resource = (Resource)Encounterlineid222
            });

            /// OPConsultation report OPConsultation report OPConsultation report OPConsultation report OPConsultation report OPConsultation report OPConsultation report OPConsultation report OPConsultation report 

            DocumentReference document1 = new DocumentReference
            {
                Id = SavetimeerranewiD,
                Meta = new Meta()
                {
                    Profile = new List<string> {
                                "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentReference"
                                                        }
                },
                Status = DocumentReferenceStatus.Current,
                Type = new CodeableConcept(
                    system: "http://snomed.info/sct",
                    code: "4241000179101",
                    display: "OPConsultation report", text: null
                ),
                Subject = new ResourceReference(
                reference: "urn:uuid:" + patientid,
                display: "Patient"
                ),
                Content = new List<DocumentReference.ContentComponent> {
                    new DocumentReference.ContentComponent
                    {
                        // The PDF text is decoded to bytes for Attachment.Data, and the JSON
                        // serializer later writes those bytes back out as base64. Creation is the
                        // current UTC timestamp, not the visit time.
                        Attachment = new Attachment
                        {
                            ContentType = "application/pdf",
                            Language = "en-IN",
                            Data = Convert.FromBase64String(base64String),
                            Title = "OPConsultation report",
                            Creation = currentDateTimeString1
                        }
                    }
                }
            };

            // Added under SavetimeerranewiD, the GUID the Composition's Document Reference section
            // names.
            DocumentReference Createdocrefence = document1;
            // Add the  reference to the bundle as an entry
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + SavetimeerranewiD,
                Resource = (Resource)Createdocrefence
            });
            // Medicinn-prescription||Medicinn-prescription||Medicinn-prescription||Medicinn-prescription||Medicinn-prescription||Medicinn-prescription||Medicinn-prescription||Medicinn-prescription

            List<ResourceReference> observationDatanew = new List<ResourceReference>();
            // Holders for up to twelve prescriptions; each is replaced only when its slot runs.
            MedicationRequest medicationRequest1 = new MedicationRequest();
            MedicationRequest medicationRequest2 = new MedicationRequest();
            MedicationRequest medicationRequest3 = new MedicationRequest();
            MedicationRequest medicationRequest4 = new MedicationRequest();
            MedicationRequest medicationRequest5 = new MedicationRequest();
            MedicationRequest medicationRequest6 = new MedicationRequest();

            MedicationRequest medicationRequest7 = new MedicationRequest();
            MedicationRequest medicationRequest8 = new MedicationRequest();
            MedicationRequest medicationRequest9 = new MedicationRequest();
            MedicationRequest medicationRequest10 = new MedicationRequest();
            MedicationRequest medicationRequest11 = new MedicationRequest();
            MedicationRequest medicationRequest12 = new MedicationRequest();


             // Ids for prescription slots two to twelve; with medicationid1 they give one GUID per
             // slot, named in the reference list and used by the matching resource.
             string medicationid2 = Guid.NewGuid().ToString();
             string medicationid3 = Guid.NewGuid().ToString();
             string medicationid4 = Guid.NewGuid().ToString();
             string medicationid5 = Guid.NewGuid().ToString();
             string medicationid6 = Guid.NewGuid().ToString();

             string medicationid7 = Guid.NewGuid().ToString();
             string medicationid8 = Guid.NewGuid().ToString();
             string medicationid9 = Guid.NewGuid().ToString();
             string medicationid10 = Guid.NewGuid().ToString();
             string medicationid11 = Guid.NewGuid().ToString();
             string medicationid12 = Guid.NewGuid().ToString();

            // Set to the prescription row count; it is not read again in this method.
            int medicineview = 0;

            
            // Created before the try so it exists even when the query throws.
            DataSet medicinedataset = new DataSet();
            try
            {


                medicinedataset = new DataSet();
                 // DISTINCT over many columns returns one row per distinct prescription line.
                 // Inner joins to the medicine, dosage, way-of-use, formula and visit tables drop
                 // any prescription whose lookup has no match, so it never reaches the bundle.
                 stockdetailsql = "select distinct t.a20newrecord5 as 'Morning', t.medicineid,t.Disageid,t2.Medicinename as 'MedicineName',t3.Dosage as 'Nooftimes',t.field3 as 'Nooftimes1',t4.Feature_name as 'WayOfUse',t.Status3,t5.MedicineFormulatext as 'salt',t4.Status5   from tblreceptionmedicineopddetails t inner join medicinemaster t2 on(t.medicineid=t2.id) inner join  tbldosage t3 on (t.Disageid=t3.id) inner join medicinefeature_master t4 on (t.wayofuse=t4.Feature_Id) inner join medicineformula t5 on(t2.Status3=t5.id)   inner join tblreception_detail t6 on (t.Recptid=t6.rep_detailid)    where t6.[20newrecord5]=@finalpatientmasterid";
                
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand cmd = new SqlCommand(stockdetailsql, con);
                cmd.Parameters.AddWithValue("@finalpatientmasterid", finalpatientmasterid);
                SqlDataAdapter ad = new SqlDataAdapter(cmd);
                ad.Fill(medicinedataset);
                // With no prescription rows, nothing is added and the Medications section keeps
                // the empty list made before the query.
                if (medicinedataset != null && medicinedataset.Tables[0].Rows.Count != 0)
                {
                    // The inner try stops at the first failing row; MedicationRequests already
                    // added stay in the bundle.
                    try
                    {

                        medicineview = medicinedataset.Tables[0].Rows.Count;
                        for (int i = 0; i < medicinedataset.Tables[0].Rows.Count; i++)
                        {
                            // MedicineName becomes the medication coding's display.
                            string medicinename = medicinedataset.Tables[0].Rows[i]["MedicineName"].ToString();
                            // WayOfUse with a Method: prefix becomes the dosage method display; a
                            // row with Oral gives Method:Oral.
                            string stockdate3 = "Method:" + medicinedataset.Tables[0].Rows[i]["WayOfUse"].ToString();
                            // Nooftimes from tbldosage, prefixed with Doses:, becomes the dosage
                            // text.
                            string stockdate6 = "Doses:" + medicinedataset.Tables[0].Rows[i]["Nooftimes"].ToString();
                            // field3 of the prescription row, aliased Nooftimes1 and prefixed with
                            // Route:, becomes the route display.
                            string stockdate9 = "Route:" + medicinedataset.Tables[0].Rows[i]["Nooftimes1"].ToString();
                            // The a20newrecord5 column, aliased Morning, becomes the reason-code
                            // display with no prefix.
                            string stockdate12 = medicinedataset.Tables[0].Rows[i]["Morning"].ToString();


                            if (i == 0)
                            {

                                // Counts 1 to 12 each have a branch listing that many ids; a count
                                // above twelve matches none of them, and the Medications section
                                // keeps its empty list.
                                if (medicinedataset.Tables[0].Rows.Count == 1)
                                 {
                                    observationDatanew = new List<ResourceReference>
                                {

                                       new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() }
                                   } ;
                                 }
                                else if (medicinedataset.Tables[0].Rows.Count == 2)
                                {
                                    observationDatanew = new List<ResourceReference>
                                  {

                                       new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid2.ToString() }
                                  };
                                }
                                else if (medicinedataset.Tables[0].Rows.Count == 3)
                                {
                                    observationDatanew = new List<ResourceReference>
                                {

                                       new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid2.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid3.ToString() }
                                  } ;
                                }
                                else if (medicinedataset.Tables[0].Rows.Count == 4)
                                {
                                    observationDatanew = new List<ResourceReference>
                                {

                                       new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid2.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid3.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid4.ToString() }
                                  } ;
                                }
                                else if (medicinedataset.Tables[0].Rows.Count == 5)
                                {
                                    observationDatanew = new List<ResourceReference>
                                {

                                       new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid2.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid3.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid4.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid5.ToString() }
                                  } ;
                                }
                                else if (medicinedataset.Tables[0].Rows.Count == 6)
                                {
                                    observationDatanew = new List<ResourceReference>
                                {

                                       new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid2.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid3.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid4.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid5.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid6.ToString() }
                                  } ;
                                }
                                else if (medicinedataset.Tables[0].Rows.Count == 7)
                                {
                                    observationDatanew = new List<ResourceReference>
                                      {

                                      new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() } ,
                                      new ResourceReference { Reference = "urn:uuid:" + medicationid2.ToString() } ,
                                      new ResourceReference { Reference = "urn:uuid:" + medicationid3.ToString() } ,
                                      new ResourceReference { Reference = "urn:uuid:" + medicationid4.ToString() } ,
                                      new ResourceReference { Reference = "urn:uuid:" + medicationid5.ToString() } ,
                                      new ResourceReference { Reference = "urn:uuid:" + medicationid6.ToString() } ,
                                      new ResourceReference { Reference = "urn:uuid:" + medicationid7.ToString() }
                                       } ;
                                }
                                else if (medicinedataset.Tables[0].Rows.Count == 8)
                                {
                                    observationDatanew = new List<ResourceReference>
                                  {
    
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid2.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid3.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid4.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid5.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid6.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid7.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid8.ToString() }
                                  } ;
                                }
                                else if (medicinedataset.Tables[0].Rows.Count == 9)
                                {
                                    observationDatanew = new List<ResourceReference>
                                  {

                                       new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid2.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid3.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid4.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid5.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid6.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid7.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid8.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid9.ToString() }
                                  } ;
                                }
                                else if (medicinedataset.Tables[0].Rows.Count == 10)
                                {
                                    observationDatanew = new List<ResourceReference>
                                  {

                                       new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid2.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid3.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid4.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid5.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid6.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid7.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid8.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid9.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid10.ToString() }
                                  } ;
                                }
                                else if (medicinedataset.Tables[0].Rows.Count == 11)
                                {
                                    observationDatanew = new List<ResourceReference>
                                  {

                                       new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid2.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid3.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid4.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid5.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid6.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid7.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid8.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid9.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid10.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid11.ToString() }
                                  } ;
                                }
                                else if (medicinedataset.Tables[0].Rows.Count == 12)
                                {
                                    observationDatanew = new List<ResourceReference>
                                  {

                                       new ResourceReference { Reference = "urn:uuid:" + medicationid1.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid2.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid3.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid4.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid5.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid6.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid7.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid8.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid9.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid10.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid11.ToString() } ,
                                       new ResourceReference { Reference = "urn:uuid:" + medicationid12.ToString() }
                                  } ;
                                }
                            }

                            // Slots 0 to 11 build one MedicationRequest each, the same way for
                            // every slot except the Id; rows past the twelfth produce no entry.
                            if (i == 0)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid1.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           // The SNOMED code is the same fixed value for every
                                           // medicine; the medicine name travels only in Display.
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       // The reason coding carries a fixed SNOMED code, and only
                                       // its display varies with the row.
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       // The dose text goes into Dosage.Text; no timing or
                                       // structured dose quantity is built.
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   // The route coding has a fixed code with the row's
                                                   // Route: text as its display.
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   // The method coding has a fixed code with the row's
                                                   // Method: text as its display.
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Added under medicationid1, the first id in the Medications
                                // reference list.
                                medicationRequest1 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid1,
                                    Resource = (Resource)medicationRequest1
                                });
                            }
                            else if (i == 1)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid2.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Slot two repeats slot one with medicationid2. Status is fixed as
                                // active and intent as order for every prescription, whatever its
                                // state in the database.
                                medicationRequest2 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid2,
                                    Resource = (Resource)medicationRequest2
                                });
                            }
                            else if (i == 2)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid3.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Slot three, under medicationid3. The Subject display is the
                                // patient's name here, while the observations and Conditions use
                                // the word Patient.
                                medicationRequest3 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid3,
                                    Resource = (Resource)medicationRequest3
                                });
                            }
                            else if (i == 3)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid4.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Slot four, under medicationid4; AuthoredOn is the visit date
                                // with the current clock time, the same for every prescription.
                                medicationRequest4 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid4,
                                    Resource = (Resource)medicationRequest4
                                });



                            }
                            else if (i == 4)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid5.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Slot five, under medicationid5; the requester is the single
                                // Practitioner entry, so every prescription names the same doctor.
                                medicationRequest5 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid5,
                                    Resource = (Resource)medicationRequest5
                                });
                            }
                            else if (i == 5)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid6.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Slot six, under medicationid6.
                                medicationRequest6 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid6,
                                    Resource = (Resource)medicationRequest6
                                });
                            }
                            else if (i == 6)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid7.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Slot seven, under medicationid7.
                                medicationRequest7 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid7,
                                    Resource = (Resource)medicationRequest7
                                });
                            }
                            else if (i == 7)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid8.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Slot eight, under medicationid8.
                                medicationRequest8 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid8,
                                    Resource = (Resource)medicationRequest8
                                });
                            }
                            else if (i == 8)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid9.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Slot nine, under medicationid9.
                                medicationRequest9 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid9,
                                    Resource = (Resource)medicationRequest9
                                });
                            }
                            else if (i == 9)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid10.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Slot ten, under medicationid10.
                                medicationRequest10 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid10,
                                    Resource = (Resource)medicationRequest10
                                });
                            }
                            else if (i == 10)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid11.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Slot eleven, under medicationid11.
                                medicationRequest11 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid11,
                                    Resource = (Resource)medicationRequest11
                                });
                            }
                            else if (i == 11)
                            {
                                // Create the medication request resource
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationid12.ToString(),
                                    Meta = new Meta()
                                    {
                                        Profile = new List<string> {
                            "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest"
                                                                                }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept
                                    {
                                        Coding = new List<Coding>
                                   {
                                       new Coding
                                       {
                                           System = "http://snomed.info/sct",
                                           Code = "765082007",
                                           Display = medicinename
                                       }
                                   }
                                    },
                                    Subject = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + pattientid,
                                        Display = patientname
                                    },
                                    AuthoredOn = Date,
                                    Requester = new ResourceReference
                                    {
                                        Reference = "urn:uuid:" + patientalldatahere2,
                                        Display = stockdetail5id
                                    },
                                    ReasonCode = new List<CodeableConcept>
                               {
                                   new CodeableConcept
                                   {
                                       Coding = new List<Coding>
                                       {
                                           new Coding
                                           {
                                               System = "http://snomed.info/sct",
                                               Code = "11840006",
                                               Display = stockdate12
                                           }
                                       }
                                   }
                               },
                                    DosageInstruction = new List<Dosage>
                               {
                                   new Dosage
                                   {
                                       Text = stockdate6,
                                       Route = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "26643006",
                                                   Display = stockdate9,
                                               }
                                           }
                                       },
                                       Method = new CodeableConcept
                                       {
                                           Coding = new List<Coding>
                                           {
                                               new Coding
                                               {
                                                   System = "http://snomed.info/sct",
                                                   Code = "421521009",
                                                   Display = stockdate3
                                               }
                                           }
                                       },
                                   }
                               }
                                };
                                // Slot twelve, the last; a thirteenth prescription row passes
                                // through the loop without adding anything.
                                medicationRequest12 = medicationRequest;
                                // Add the medication request resource to the bundle
                                objPPRRec.Entry.Add(new Bundle.EntryComponent

                                {
                                    FullUrl = "urn:uuid:" + medicationid12,
                                    Resource = (Resource)medicationRequest12
                                });
                            }

                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {

            }



            // Follow-up appointment==Follow-up appointment==Follow-up appointment==Follow-up appointment

            string followminid = Guid.NewGuid().ToString();
            // A booked follow-up Appointment whose start and end come from the parsed Status5 and
            // Status6 times, or both from the current time when parsing failed. Categories, type
            // and description are fixed values.
            Appointment appointment = new Appointment
            {
                Id = followminid,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Appointment" }
                },
                Text = new Narrative
                {
                    Status = Narrative.NarrativeStatus.Generated,
                    Div = "<div xmlns=\"http://www.w3.org/1999/xhtml\">Generated Appointment Narrative</div>"
                },
                Status = Appointment.AppointmentStatus.Booked,
                ServiceCategory = new List<CodeableConcept>
            {
                new CodeableConcept
                {
                    Coding = new List<Coding>
                    {
                        new Coding
                        {
                            System = "http://snomed.info/sct",
                            Code = "408443003",
                            Display = "General medical practice"
                        }
                    }
                }
            },
                ServiceType = new List<CodeableConcept>
            {
                new CodeableConcept
                {
                    Coding = new List<Coding>
                    {
                        new Coding
                        {
                            System = "http://snomed.info/sct",
                            Code = "11429006",
                            Display = "Consultation"
                        }
                    }
                }
            },
                AppointmentType = new CodeableConcept
                {
                    Coding = new List<Coding>
                    {
                        new Coding
                        {
                            System = "http://snomed.info/sct",
                            Code = "185389009",
                            Display = "Follow-up visit"
                        }
                    }
                },
                ReasonReference = new List<ResourceReference>
            {
                new ResourceReference
                {
                    // The reason reference is a fixed urn:uuid literal, the same in every bundle;
                    // no resource built in this method is given that GUID.
                    Reference = "urn:uuid:3dca8d88-8f3e-45b5-9aeb-9d0883bddb4e",
                    Display = "Condition"
                }
            },
                Description = "Your Visit is Compulsory at given date For Further treatment",
                Start = Sicktleavedatenew.DateTime,
                End = referdatenew.DateTime,
                Created = Date,
                BasedOn = new List<ResourceReference>
            {
                new ResourceReference
                {
                    // The based-on reference is also a fixed urn:uuid literal; no resource built
                    // in this method is given that GUID.
                    Reference = "urn:uuid:316db01d-f9be-4ec4-b7f9-9eded2cd72f7",
                    Display = "ServiceRequest"
                }
            },
                Participant = new List<Appointment.ParticipantComponent>
            {
                new Appointment.ParticipantComponent
                {
                    // Both the patient and the practitioner are listed as accepted participants,
                    // whatever the database holds.
                    Actor = new ResourceReference
                    {
                        Reference = "urn:uuid:" + pattientid,
                        Display = "Patient"
                    },
                    Status = ParticipationStatus.Accepted
                },
                new Appointment.ParticipantComponent
                {
                    Actor = new ResourceReference
                    {
                        Reference = "urn:uuid:" + practitionerid1,
                        Display = "Practitioner"
                    },
                    Status = ParticipationStatus.Accepted
                }
            }
            };
            
            // Added as the last entry before the Composition is inserted at the front.
            Appointment followappointment = appointment;
            objPPRRec.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + followminid,
                Resource = (Resource)followappointment
            });





            //Implementing code for composition==Implementing code for composition==Implementing code for composition==Implementing code for composition==Implementing code for composition
            string decompositionid = Guid.NewGuid().ToString();
            // The Composition indexes the document: each section lists urn:uuid references to
            // entries already added. It is built last so every GUID it names exists, and its Date
            // is the current UTC timestamp.
            Composition composition = new Composition
            {
                Id = decompositionid,
                Meta = new Meta()
                {
                    Profile = new List<string> {
                "https://nrces.in/ndhm/fhir/r4/StructureDefinition/OPConsultRecord"
                                            },
                    VersionId = "1",
                    LastUpdated = new DateTimeOffset(combinedStringnew.Date)
                },
                Status = CompositionStatus.Final,

                Title = "Consultation Report",
                Date = currentDateTimeString1,
                Author = new List<ResourceReference> {
                        new ResourceReference {
                            // The author is the single Practitioner entry, displayed with the
                            // doctor column read from the visit row.
                            Reference = "urn:uuid:" + patientalldatahere2,
                            Display = stockdetail5id
                        }
                    },
                Custodian = new ResourceReference {
                    Reference = "urn:uuid:" + Encounterlineid.ToString(),
                    Display = labname.ToString()
                },
                Type = new CodeableConcept {
                    Coding = new List<Coding> {
                            new Coding {
                                // The document type uses a fixed SNOMED code with the display
                                // OPConsultation.
                                System = "http://snomed.info/sct",
                                Code = "371530004",
                                Display = "OPConsultation"
                            }
                        }
                },
                Subject = new ResourceReference {
                    Reference = "urn:uuid:" + pattientid,
                    Display = patientname.ToString()
                },
                Encounter = new ResourceReference {
                    Reference = "urn:uuid:" + encounterproideres.ToString(),
                    Display = "Encounter"
                },
                Identifier = new Identifier {
                    System = "https://ndhm.in/phr",
                    Value = "645bb0c3-ff7e-4123-bef5-3852a4784813"
                },
                Section = new List<Composition.SectionComponent>
            {
                new Composition.SectionComponent
                {
                    // Chief complaints points to the symptoms Condition.
                    Title = "Chief complaints",
                    Code = new CodeableConcept
                    {
                        Coding = new List<Coding>
                        {
                            new Coding
                            {
                                System = "http://snomed.info/sct",
                                Code = "422843007",
                                Display = "Chief complaint section"
                            }
                        }
                    },
                    Entry = new List<ResourceReference>
                    {
                        new ResourceReference
                        {
                            Reference = "urn:uuid:" + symptommasterid,
                            Display = "Condition"
                        }
                    }
                },
                new Composition.SectionComponent
                {
                    Title = "Vital Signs",
                    Code = new CodeableConcept
                    {
                        Coding = new List<Coding>
                        {
                            new Coding
                            {
                                // The reference list from the first vital-sign pass; empty when no
                                // vital-sign row produced one. Several sections reuse the same
                                // section code and display as Chief complaints.
                                System = "http://snomed.info/sct",
                                Code = "422843007",
                                Display = "Chief complaint section"
                            }
                        }
                    },
                    Entry = observationData
                },
                new Composition.SectionComponent
                {
                    Title = "Body Measurement",
                    Code = new CodeableConcept
                    {
                        Coding = new List<Coding>
                        {
                            new Coding
                            {
                                // The reference list from the first body-measurement pass; empty
                                // when that list was never filled.
                                System = "http://snomed.info/sct",
                                Code = "422843007",
                                Display = "Chief complaint section"
                            }
                        }
                    },
                    Entry = observationData1
                },
                new Composition.SectionComponent
                {
                    Title = "Allergies record",
                    Code = new CodeableConcept
                    {
                        Coding = new List<Coding>
                        {
                            new Coding
                            {
                                // Points to the Condition built from the hospitalisation-process
                                // text and given the allergy codings.
                                System = "http://snomed.info/sct",
                                Code = "716186003",
                                Display = "Allergy record"
                            }
                        }
                    },
                    Entry = new List<ResourceReference>
                    {
                        new ResourceReference
                        {
                            Reference = "urn:uuid:" + symptommasterid1,
                            Display = "Condition"
                        }
                    }
                },
                new Composition.SectionComponent
                {

                    Title = "Medical History",
                    Code = new CodeableConcept
                    {
                        Coding = new List<Coding>
                        {
                            new Coding
                            {
                                // Points to the provisional-diagnosis Condition.
                                System = "http://snomed.info/sct",
                                Code = "422843007",
                                Display = "Chief complaint section"
                            }
                        }
                    },
                    Entry = new List<ResourceReference>
                    {
                        new ResourceReference
                        {
                            Reference = "urn:uuid:" + Provisionalid,
                            Display = "Condition"
                        }
                    }
                },
                new Composition.SectionComponent
                {

                    Title = "Investigations",
                    Code = new CodeableConcept
                    {
                        Coding = new List<Coding>
                        {
                            new Coding
                            {
                                System = "http://snomed.info/sct",
                                Code = "422843007",
                                Display = "Chief complaint section"
                            }
                        }
                    },
                    Entry = new List<ResourceReference>
                    {
                        new ResourceReference
                        {
                            // Points to the Condition holding the test names.
                            Reference = "urn:uuid:" + investigationid,
                            Display = "Condition"
                        }
                    }
                },
                new Composition.SectionComponent
                {

                    Title = "Procedures",
                    Code = new CodeableConcept
                    {
                        Coding = new List<Coding>
                        {
                            new Coding
                            {
                                System = "http://snomed.info/sct",
                                Code = "422843007",
                                Display = "Chief complaint section"
                            }
                        }
                    },
                    Entry = new List<ResourceReference>
                    {
                        new ResourceReference
                        {
                            // Points to the doctor-findings Condition built from Mlc.
                            Reference = "urn:uuid:" + Investigationid,
                            Display = "Condition"
                        }
                    }
                },
                new Composition.SectionComponent
                {
                    Title = "Medications",
                    Code = new CodeableConcept
                    {
                        Coding = new List<Coding>
                        {
                            new Coding
                            {
                                // The medication reference list from the first prescription pass;
                                // it stays empty with no rows or more than twelve.
                                System = "http://snomed.info/sct",
                                Code = "422843007",
                                Display = "Chief complaint section"
                            }
                        }
                    },
                    Entry = observationDatanew
                },
                new Composition.SectionComponent
                {
                    Title = "Family History",
                    Code = new CodeableConcept
                    {
                        Coding = new List<Coding>
                        {
                            new Coding
                            {
                                System = "http://snomed.info/sct",
                                Code = "422843007",
                                Display = "Chief complaint section"
                            }
                        }
                    },
                    Entry = new List<ResourceReference>
                    {
                        new ResourceReference
                        {
                            // Points to the family-history Condition.
                            Reference = "urn:uuid:" + FamilyHistoryid,
                            Display = "Condition"
                        }
                    }
                },
                new Composition.SectionComponent
                {
                    Title = "Appointment Details",
                    Code = new CodeableConcept
                    {
                        Coding = new List<Coding> {
                            new Coding {
                                // This section carries a LOINC problem-list coding while its title
                                // names the appointment.
                                System = "http://loinc.org",
                                Code = "11450-4",
                                Display = "Problem list"
                             }
                        }
                    },
                    Entry = new List<ResourceReference>
                    {
                        new ResourceReference {
                            // Points to the follow-up Appointment, with no display text.
                            Reference = "urn:uuid:" + followminid
                        }
                    }
                },
                new Composition.SectionComponent
                {
                    Title = "Document Reference",
                    Code = new CodeableConcept
                    {
                        Coding = new List<Coding>
                        {
                            new Coding
                            {
                                System = "http://snomed.info/sct",
                                Code = "371530004",
                                Display = "Clinical consultation report"
                             }
                        }
                    },
                    Entry = new List<ResourceReference>
                    {
                        new ResourceReference {
                            // Points to the DocumentReference holding the PDF.
                            Reference = "urn:uuid:" + SavetimeerranewiD,
                            Display = "DocumentReference"
                        }
                    }
                }
            }
            };
            Composition Com = composition;
            // Inserting at index 0 shifts every other entry down by one and meets the rule that a
            // document bundle starts with its Composition.
            objPPRRec.Entry.Insert(0, new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + decompositionid,
                Resource = (Resource)Com
            }); // Insert the composition at the beginning (index 0)
            #endregion
                   // Create the bundle JSON
            var serializerr = new FhirJsonSerializer();
            // Serialises the whole bundle, embedded PDF included, to one JSON string; this is the
            // plain text that gets encrypted.
            string settlementbundlesforsavevalueforownclaimphpsetcomemtioana = serializerr.SerializeToString(objPPRRec);
            // The plain JSON is kept in a field as the message to encrypt.
            encryptionrecrodfrombundales = settlementbundlesforsavevalueforownclaimphpsetcomemtioana;



            // NIC and X5009 are read here, not set, from controller fields holding the receiver's
            // nonce and public key; they must already be populated, since NIC is decoded from
            // base64 below.
            string NIC = receivephrbundaleReceivnnonceapiworkglobal;
            string X5009 = receivephrbundalereceivepublkicapiworkglobal;

            // A fresh key pair and nonce are made for every bundle. The public key and nonce are
            // published through fields for the receiver to decrypt.
            AsymmetricCipherKeyPair keyPair = GenerateKeyPair();
            // Private and public key in base64; the private half is handed to Encrypt and never
            // stored in a field.
            string privateKeyBase64 = GetEncodedPrivateKeyAsBase64Str(keyPair.Private);
            string publicKeyBase64 = GetEncodedPublicKeyAsBase64Str(keyPair.Public);
            // This encoding of the public key is the one published to the receiver through
            // x5009publickeyusedforsendrecrodphr.
            string publicccKey = GetX509EncodedPublicKeyAsBase64Str(keyPair.Public);
            // The sender nonce: published for the receiver and combined with the receiver nonce
            // below.
            string nonce = GenerateBase64Nonce();

            // The JSON kept in the field a few steps above is the plaintext.
            string message = encryptionrecrodfrombundales;

            // Encrypt the bundle for the receiver using its public key and nonce
            string nonce1 = "";
            string privateKey1 = "";
            nonce1 = nonce;
            privateKey1 = privateKeyBase64;
            // The public key and nonce are stored before encryption, so they are set even if
            // Encrypt then throws, while finalencryptionrecord is not.
            x5009publickeyusedforsendrecrodphr = publicccKey;
            noncepublickeyusedforsendrecrodphr = nonce;
            // Both base64 nonces are decoded to bytes and XORed, so each party can recompute the
            // same bytes from the two nonces it has.
            byte[] xorResult1 = Utils.CalculateXorOfBytes(Utils.DecodeBase64ToBytes(nonce1), Utils.DecodeBase64ToBytes(NIC));
            // The last 12 bytes of the XOR result; with a 32-byte result these are bytes 20 to 31.
            // When the result is shorter than 12 bytes, Skip receives a negative count and keeps
            // every byte.
            byte[] last12BytesAsByteArray = xorResult1.Skip(xorResult1.Length - 12).Take(12).ToArray();
            // The first 20 bytes of the XOR result; with a 32-byte result these are bytes 0 to 19,
            // so they and the 12 above cover it without overlap.
            byte[] first20BytesAsByteArray = xorResult1.Take(20).ToArray();
            // Encrypt receives the two byte slices, the sender's private key, the receiver's
            // public key and the bundle JSON, and returns the ciphertext as a string.
            string encryptedData1 = Encrypt(last12BytesAsByteArray, first20BytesAsByteArray, privateKey1, X5009, message);
            // The ciphertext is the method's last output; callers read it together with the
            // published public key and nonce.
            finalencryptionrecord = encryptedData1;

        }
    }
}
