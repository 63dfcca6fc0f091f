/*
 * Builds a FHIR document bundle for one outpatient visit, serializes it to JSON and encrypts the
 * JSON for a receiver. The method reads the visit, its stored prescription PDF and its medicines
 * from SQL Server through one connection, keyed by finalpatientmasterautoiddeta. It regenerates
 * and saves the PDF when none is stored. It then assembles Patient, Practitioner, Organization,
 * Encounter, DocumentReference and MedicationRequest entries, with a Composition placed first.
 * Results pass through instance fields rather than return values: the PDF through
 * pdfbytefepriscriptionrecorfdFinalpdfonle, and the JSON, sender public key, nonce and ciphertext
 * through the fields set near the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Microsoft.AspNetCore.Mvc;
using WebApplication1.Models;
namespace WebApplication1.Controllers
{
    public partial class UploadController : Controller
    {
        /// <summary>
        /// This builds the prescription document bundle for the visit matched by
        /// finalpatientmasterautoiddeta. It encrypts the bundle with a fresh key pair and the
        /// receiver's public key and nonce, taken from the upload's fields, which must be set before the call.
        /// </summary>
        public void encryptphrbundle2()
        {
            // Holds the PDF as base64 text, because it is later decoded with
            // Convert.FromBase64String into the attachment bytes.
            string reportbyte = "";
            DataSet dscheckrest = new DataSet();
            // These five summaries keep "None" when their query returns no rows or throws, because
            // every catch below is empty.
            String findings = "None";
            String treatment = "None";
            string Symptom = "None";
            string TreatmentG = "None";
            string CheckupResult = "None";
            string uuidpatient = "";
            string uuidh = "";
            string id = "";
            string facilityname = "";
            string practitionerid = "";
            string gender = "";
            string date = "";
            string birthday = "";
            string phoneno = "";
            string uuidp = "";
            string uuiddocument = "";
            string medicationrequestid = "";
            string uuidr = "";
            string encounterid = "";
            // Fresh GUIDs are drawn on every call, so resource ids and fullUrls differ each time,
            // even for the same visit.
            Guid guid1 = Guid.NewGuid();
            uuidr = guid1.ToString();
            Guid guid2 = Guid.NewGuid();
            uuidpatient = guid2.ToString();
            Guid guid3 = Guid.NewGuid();
            uuidp = guid3.ToString();
            Guid guid4 = Guid.NewGuid();
            uuiddocument = guid4.ToString();
            Guid guid5 = Guid.NewGuid();
            medicationrequestid = guid5.ToString();
            // The visit key is compared, as a string, against tblreception_detail.[20newrecord5]
            // in every query below.
            uuidh = finalpatientmasterautoiddeta.ToString();

            string constring = Microsoft.Extensions.Configuration.ConfigurationExtensions.GetConnectionString(_configuration, "DatabaseConnection");
            using SqlConnection con = new SqlConnection(constring);
            string query = "";
            try
            {
                // Joins reception, reception detail, OPD billing and lab profile for the visit. It
                // excludes rows whose remark is 'IPD' and keeps only status 2. Several columns are
                // selected but never read.
                query = "select t1.[20newrecord1], t3.Lab_name, FORMAT(t1.Currentdate,'yyyy-MM-dd') as 'date',FORMAT(t.checkdate,'yyyy-MM-dd') as 'birthday',t1.goudno as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID',t2.id,t2.totalbalance as 'Due',t1.pdfbyte from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  inner join tbllab_profile t3 on (t1.Statusdepartment=t3.Statusofdepartment)  where  (t1.remark!='IPD') and t1.[20newrecord5]=@uuidh and t1.status=2";
                DataSet ds = new DataSet();
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand select = new SqlCommand(query, con);
                select.Parameters.AddWithValue("@uuidh", uuidh);
                SqlDataAdapter da = new SqlDataAdapter(select);
                da.Fill(ds);
                // With no matching row, every field keeps its empty-string default, and
                // encounterid stays empty for the report call and the update.
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    // rep_detailid drives both the report regeneration and the WHERE clause of the
                    // pdfbyte update. Only row 0 is read when the joins return several rows.
                    encounterid = ds.Tables[0].Rows[0]["PatientID"].ToString();
                    practitionerid = ds.Tables[0].Rows[0]["20newrecord1"].ToString();

                    reportbyte = ds.Tables[0].Rows[0]["pdfbyte"].ToString();
                    facilityname = ds.Tables[0].Rows[0]["Lab_name"].ToString();
                    id = ds.Tables[0].Rows[0]["Patientname1"].ToString();
                    gender = ds.Tables[0].Rows[0]["Sex"].ToString();
                    date = ds.Tables[0].Rows[0]["date"].ToString();
                    birthday = ds.Tables[0].Rows[0]["birthday"].ToString();
                    phoneno = ds.Tables[0].Rows[0]["phno"].ToString();
                }
            }
            catch
            {

            }
            // When no stored PDF exists, the prescription report is regenerated into
            // pdfbytefepriscriptionrecorfdFinalpdfonle. It is then written back to
            // tblreception_detail, so later calls reuse the stored copy instead of rebuilding it.
            if (reportbyte == "" || reportbyte == null)
            {
                // The field is cleared before the report call, so a value left from an
                // earlier request is not picked up if generation fails.
                pdfbytefepriscriptionrecorfdFinalpdfonle = "";
                try
                {
                    // The report call runs inside its own try block. If it fails, reportbyte takes
                    // whatever the field holds and the code carries on.
                    OPDPriscriptionreportnewreportsavetime(encounterid);
                }
                catch
                {
                }
                // The field is read even when the report call threw, so reportbyte is whatever was
                // left there, which can be the empty string set just above.
                reportbyte = pdfbytefepriscriptionrecorfdFinalpdfonle;
                try
                {
                    // The row is matched on both rep_detailid and the financial year taken from
                    // Global.Activesession, so a detail row from another year is not overwritten.
                    string QRNOgenerationnn = "Update tblreception_detail set pdfbyte=@pdfbyte where rep_detailid=@repdetailid and FinancialYear=@financialyear";
                    SqlCommand selectn1 = new SqlCommand(QRNOgenerationnn, con);
                    // A null field is stored as an empty string. An empty value leads the next
                    // call back into this regeneration branch.
                    selectn1.Parameters.AddWithValue("@pdfbyte", reportbyte ?? "");
                    selectn1.Parameters.AddWithValue("@repdetailid", encounterid);
                    selectn1.Parameters.AddWithValue("@financialyear", Global.Activesession + "");
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    selectn1.ExecuteNonQuery();
                    // Closing here is the reason every later query block opens the connection
                    // again when it finds it closed.
                    con.Close();
                }
                catch
                {

                }
            }
            else
            {

                // A stored PDF is copied into the field, so code reading that field sees the same
                // bytes as the bundle.
                pdfbytefepriscriptionrecorfdFinalpdfonle = reportbyte;
            }
            //symptom
            try
            {
                // Distinct active symptoms (Status '0') for the visit. Their names are joined into
                // findings.
                query = "select distinct t2.id as 'Symptomid' ,t2.Symptiomname as 'SymptiomsName'  from tblreceptiondetails t join tblsymptionmaster t2 on (t.Symptomsid = t2.id) inner join tblreception_detail t1 on (t.Recptid=t1.rep_detailid) where t2.Status = '0' and t1.[20newrecord5] = @uuidh";
                DataSet ds = new DataSet();
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand select = new SqlCommand(query, con);
                select.Parameters.AddWithValue("@uuidh", uuidh);
                SqlDataAdapter da = new SqlDataAdapter(select);
                da.Fill(ds);
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    // Comma-join loop: with rows A and B, findings becomes "A" after row 0 and
                    // then "A,B". With no rows, it stays "None".
                    for (int a = 0; a < ds.Tables[0].Rows.Count; a++)
                    {
                        if (a == 0)
                        {
                            findings = ds.Tables[0].Rows[a]["SymptiomsName"].ToString();
                        }
                        else
                        {
                            findings = findings + "," + ds.Tables[0].Rows[a]["SymptiomsName"].ToString();
                        }
                    }
                }
            }
            catch
            {

            }

            //------------------Provisional
            try
            {
                // Provisional diagnosis names for the visit are joined into treatment with the
                // same first-row/append pattern.
                query = "select t.provisionaldiagnosisid as 'treatmentid',t2.dignosis as 'Treatmentname' from tblreceptionprovisiondiagnosisdetails t join tbldiagnosisprovisional t2 on(t.provisionaldiagnosisid=t2.id) inner join tblreception_detail t1 on (t.Recptid=t1.rep_detailid)  where t1.[20newrecord5] = @uuidh";
                DataSet ds = new DataSet();
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand select = new SqlCommand(query, con);
                select.Parameters.AddWithValue("@uuidh", uuidh);
                SqlDataAdapter da = new SqlDataAdapter(select);
                da.Fill(ds);
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    for (int a = 0; a < ds.Tables[0].Rows.Count; a++)
                    {
                        if (a == 0)
                        {
                            treatment = ds.Tables[0].Rows[a]["Treatmentname"].ToString();
                        }
                        else
                        {
                            treatment = treatment + "," + ds.Tables[0].Rows[a]["Treatmentname"].ToString();
                        }
                    }
                }
            }
            catch
            {

            }
            //------------------Hospitalization diagnosis
            try
            {
                // Hospitalization entries with Stautus 0 are ordered by recprovisionalsid, so
                // Symptom lists them in that order, for example "X,Y".
                query = "select t2.id,t2.dignosis as 'Symptiomname' from tblHospitalizationprocessdetailsd t join tblHospitalization t2 on (t.provisionaldiagnosisid = t2.id) inner join tblreception_detail t1 on (t.Recptid=t1.rep_detailid)  where  t.Stautus = 0  and t1.[20newrecord5] = @uuidh order by t.recprovisionalsid asc";
                DataSet ds = new DataSet();
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand select = new SqlCommand(query, con);
                select.Parameters.AddWithValue("@uuidh", uuidh);
                SqlDataAdapter da = new SqlDataAdapter(select);
                da.Fill(ds);
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    for (int a = 0; a < ds.Tables[0].Rows.Count; a++)
                    {
                        if (a == 0)
                        {
                            Symptom = ds.Tables[0].Rows[a]["Symptiomname"].ToString();
                        }
                        else
                        {
                            Symptom = Symptom + "," + ds.Tables[0].Rows[a]["Symptiomname"].ToString();
                        }
                    }
                }
            }
            catch
            {

            }
            //------------------Significant history
            try
            {
                // Significant-history entries go into TreatmentG, ordered and filtered the same
                // way as the hospitalization query.
                query = "select t2.id,t2.dignosis as 'Symptiomname' from tblSignificantHistoryprocessdetailsd t join tblSignificantHistory t2 on (t.provisionaldiagnosisid = t2.id) inner join tblreception_detail t3 on (t.Recptid = t3.rep_detailid)  where t3.[20newrecord5] = @uuidh  and t.Stautus = 0 order by t.recprovisionalsid asc";
                DataSet ds = new DataSet();
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand select = new SqlCommand(query, con);
                select.Parameters.AddWithValue("@uuidh", uuidh);
                SqlDataAdapter da = new SqlDataAdapter(select);
                da.Fill(ds);
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    for (int a = 0; a < ds.Tables[0].Rows.Count; a++)
                    {
                        if (a == 0)
                        {
                            TreatmentG = ds.Tables[0].Rows[a]["Symptiomname"].ToString();
                        }
                        else
                        {
                            TreatmentG = TreatmentG + "," + ds.Tables[0].Rows[a]["Symptiomname"].ToString();
                        }
                    }
                }
            }
            catch
            {

            }
            //------------------Checkup
            try
            {
                // Each active checkup becomes a Name=Result pair. Rows (X,1) and (Y,2) give
                // CheckupResult "X=1,Y=2".
                query = "select distinct t.Checkupid,t1.Name,t.Result from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id)  inner join tblreception_detail t3 on (t.Recptid=t3.rep_detailid)  where t3.[20newrecord5]=@uuidh and t1.Status='0'";
                DataSet ds = new DataSet();
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand select = new SqlCommand(query, con);
                select.Parameters.AddWithValue("@uuidh", uuidh);
                SqlDataAdapter da = new SqlDataAdapter(select);
                da.Fill(ds);
                if (ds != null && ds.Tables[0].Rows.Count != 0)
                {
                    for (int a = 0; a < ds.Tables[0].Rows.Count; a++)
                    {
                        if (a == 0)
                        {
                            CheckupResult = ds.Tables[0].Rows[a]["Name"].ToString() + "=" + ds.Tables[0].Rows[a]["Result"].ToString();
                        }
                        else
                        {
                            CheckupResult = CheckupResult + "," + ds.Tables[0].Rows[a]["Name"].ToString() + "=" + ds.Tables[0].Rows[a]["Result"].ToString();
                        }
                    }
                }
            }
            catch
            {

            }

            // currentdate is the full UTC timestamp used for the attachment creation and
            // composition date. currenttime is only the time part with a leading T, so it can be
            // appended to a yyyy-MM-dd date.
            string currentdate = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            string currenttime = DateTime.UtcNow.ToString("THH:mm:ss.fffZ");
            // The visit date in yyyy-MM-dd form plus "THH:mm:ss.fffZ" gives exactly the dateformat
            // pattern below: the visit day at the current UTC time of day.
            date = date + currenttime;
            AdministrativeGender gendertype;
            // The parse ignores case, so "male" or "MALE" both match. If Sex matches no enum name,
            // gendertype is left at the enum's default value.
            Enum.TryParse<AdministrativeGender>(gender, true, out gendertype);
            string dateformat = "yyyy-MM-ddTHH:mm:ss.fffZ";
            // Precondition: date must start with a yyyy-MM-dd value from the visit query. If no
            // row was found, date holds only the time part, ParseExact throws, and this sits
            // outside any try block.
            DateTimeOffset lastupdated = DateTimeOffset.ParseExact(date, dateformat, CultureInfo.InvariantCulture);

            // The bundle is a document bundle: its timestamp and meta.lastUpdated both use the
            // visit date combined with the current time. The security label is the confidentiality
            // code "V" (very restricted).
            Bundle bundle2 = new Bundle
            {
                Id = "SampleBundle",
                Type = Bundle.BundleType.Document,
                Timestamp = lastupdated,
                Meta = new Meta
                {
                    VersionId = "1",
                    LastUpdated = lastupdated,
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentBundle" },
                    Security = new List<Coding>() { new Coding("http://terminology.hl7.org/CodeSystem/v3-Confidentiality", "V", "very restricted") }
                }
            };

            // Name text is the concatenation of fax and Patientname from the visit query. Phone
            // and birth date (formatted yyyy-MM-dd in SQL) come from the same row.
            Patient patient = new Patient
            {
                Id = uuidpatient,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Patient" },
                    LastUpdated = lastupdated
                },
                Name = new List<HumanName>() { new HumanName() { Text = id.ToString() } },
                Telecom = new List<ContactPoint>() { new ContactPoint(ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Home, phoneno.ToString()) },
                Gender = gendertype,
                BirthDate = birthday
            };
            // Every entry uses "urn:uuid:" plus the resource id as its fullUrl. References built
            // later use the same strings so they resolve inside the bundle.
            bundle2.Entry.Add(new Bundle.EntryComponent { FullUrl = "urn:uuid:" + uuidpatient, Resource = patient });

            // The display name is the raw [20newrecord1] value from the visit row, not a separate
            // practitioner lookup.
            Practitioner practitioner = new Practitioner
            {
                Id = uuidr,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Practitioner" }
                },
                Name = new List<HumanName>() { new HumanName() { Text = practitionerid.ToString() } }
            };
            bundle2.Entry.Add(new Bundle.EntryComponent { FullUrl = "urn:uuid:" + uuidr, Resource = practitioner });

            // The organization is named from the lab profile's Lab_name. Its phone and email are
            // fixed literals, the same for every visit.
            Organization organization = new Organization
            {
                Id = uuidp,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Organization" }
                },
                Name = facilityname.ToString(),
                Telecom = new List<ContactPoint>()
                {
                    new ContactPoint(ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Work, "+91 200 0000 0000"),
                    new ContactPoint(ContactPoint.ContactPointSystem.Email, ContactPoint.ContactPointUse.Work, "contact@clinic.example")
                }
            };
            bundle2.Entry.Add(new Bundle.EntryComponent { FullUrl = "urn:uuid:" + uuidp, Resource = organization });

            Guid guid6 = Guid.NewGuid();
            string inoutuuid = guid6.ToString();
            // The encounter gets its own new GUID. It is marked finished and ambulatory, and its
            // period start is the combined visit date and time string.
            Encounter encounter = new Encounter
            {
                Id = inoutuuid,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Encounter" },
                    LastUpdated = lastupdated
                },
                Status = Encounter.EncounterStatus.Finished,
                Class = new Coding("http://terminology.hl7.org/CodeSystem/v3-ActCode", "AMB", "Ambulatory-Walkable Outpatient Encounter"),
                Subject = new ResourceReference("urn:uuid:" + uuidpatient, "Patient"),
                Period = new Period() { Start = date }
            };
            bundle2.Entry.Add(new Bundle.EntryComponent { FullUrl = "urn:uuid:" + inoutuuid, Resource = encounter });

            // Wraps the prescription PDF as a DocumentReference. The Composition points to it by
            // uuiddocument in its second section.
            DocumentReference documentReference = new DocumentReference
            {
                Id = uuiddocument,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentReference" }
                },
                Status = DocumentReferenceStatus.Current,
                Type = new CodeableConcept("http://snomed.info/sct", "371530004", "Prescription report"),
                Subject = new ResourceReference("urn:uuid:" + uuidpatient, "Patient"),
                Content = new List<DocumentReference.ContentComponent>()
                {
                    new DocumentReference.ContentComponent()
                    {
                        // Convert.FromBase64String throws when reportbyte is not valid base64; an
                        // empty string gives an empty byte array. A throw here is not caught
                        // inside this method.
                        Attachment = new Attachment()
                        {
                            ContentType = "application/pdf",
                            Language = "en-IN",
                            Data = Convert.FromBase64String(reportbyte),
                            Title = "Prescription report",
                            Creation = currentdate.ToString()
                        }
                    }
                }
            };
            bundle2.Entry.Add(new Bundle.EntryComponent { FullUrl = "urn:uuid:" + uuiddocument, Resource = documentReference });

            //---------------medicine
            List<ResourceReference> medicationreferences = new List<ResourceReference>();
            // Together with medicationrequestid these give twelve ids, so at most twelve medicine
            // rows become MedicationRequest entries.
            string medicationrequestid1 = Guid.NewGuid().ToString();
            string medicationrequestid2 = Guid.NewGuid().ToString();
            string medicationrequestid3 = Guid.NewGuid().ToString();
            string medicationrequestid4 = Guid.NewGuid().ToString();
            string medicationrequestid5 = Guid.NewGuid().ToString();
            string medicationrequestid6 = Guid.NewGuid().ToString();
            string medicationrequestid7 = Guid.NewGuid().ToString();
            string medicationrequestid8 = Guid.NewGuid().ToString();
            string medicationrequestid9 = Guid.NewGuid().ToString();
            string medicationrequestid10 = Guid.NewGuid().ToString();
            string medicationrequestid11 = Guid.NewGuid().ToString();
            // Index a of this array is the id for medicine row a, both for the entry and for the
            // Composition reference.
            string[] medicationrequestids =
            {
                medicationrequestid, medicationrequestid1, medicationrequestid2, medicationrequestid3,
                medicationrequestid4, medicationrequestid5, medicationrequestid6, medicationrequestid7,
                medicationrequestid8, medicationrequestid9, medicationrequestid10, medicationrequestid11
            };

            //Medicine Details with MedicineID
            try
            {
                // Pulls every medicine line for the visit, with its name, dosage, field3, way of
                // use and formula joins. The result lands in dscheckrest, declared at the top of
                // the method.
                query = "select distinct t.a20newrecord5 as 'Morning', t.medicineid,t.Disageid,t2.Medicinename as 'MedicineName',t3.Dosage as 'Nooftimes',t.field3 as 'Nooftimes1',t4.Feature_name as 'WayOfUse',t.Status3,t5.MedicineFormulatext as 'salt',t4.Status5   from tblreceptionmedicineopddetails t inner join medicinemaster t2 on(t.medicineid=t2.id) inner join  tbldosage t3 on (t.Disageid=t3.id) inner join medicinefeature_master t4 on (t.wayofuse=t4.Feature_Id) inner join medicineformula t5 on(t2.Status3=t5.id)   inner join tblreception_detail t6 on (t.Recptid=t6.rep_detailid)    where t6.[20newrecord5]=@uuidh";
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                SqlCommand select = new SqlCommand(query, con);
                select.Parameters.AddWithValue("@uuidh", uuidh);
                SqlDataAdapter da = new SqlDataAdapter(select);
                da.Fill(dscheckrest);
                if (dscheckrest != null && dscheckrest.Tables[0].Rows.Count != 0)
                {
                    try
                    {
                        int medicinecount = dscheckrest.Tables[0].Rows.Count;
                        for (var a = 0; a < dscheckrest.Tables[0].Rows.Count; a++)
                        {
                            string medicinename = dscheckrest.Tables[0].Rows[a]["MedicineName"].ToString();
                            string method = "Method:" + dscheckrest.Tables[0].Rows[a]["WayOfUse"].ToString();
                            string dose = "Doses:" + dscheckrest.Tables[0].Rows[a]["Nooftimes"].ToString();
                            string route = "Route:" + dscheckrest.Tables[0].Rows[a]["Nooftimes1"].ToString();
                            var morning = dscheckrest.Tables[0].Rows[a]["Morning"].ToString();

                            // The reference list is built once, on the first row. It takes the
                            // first medicinecount ids: with 3 rows, it references the first three
                            // ids, matching the entries added below. With more than twelve rows,
                            // the list stays empty.
                            if (a == 0 && medicinecount <= medicationrequestids.Length)
                            {
                                medicationreferences = medicationrequestids.Take(medicinecount).Select(x => new ResourceReference("urn:uuid:" + x.ToString())).ToList();
                            }
                            // Rows past the twelfth are skipped, because there is no id left for
                            // them.
                            if (a < medicationrequestids.Length)
                            {
                                MedicationRequest medicationRequest = new MedicationRequest
                                {
                                    Id = medicationrequestids[a].ToString(),
                                    Meta = new Meta
                                    {
                                        Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/MedicationRequest" }
                                    },
                                    Status = MedicationRequest.MedicationrequestStatus.Active,
                                    Intent = MedicationRequest.MedicationRequestIntent.Order,
                                    Medication = new CodeableConcept("http://snomed.info/sct", "765082007", medicinename.ToString()),
                                    Subject = new ResourceReference("urn:uuid:" + uuidpatient, id.ToString()),
                                    AuthoredOn = date,
                                    Requester = new ResourceReference("urn:uuid:" + uuidr, practitionerid.ToString()),
                                    ReasonCode = new List<CodeableConcept>()
                                    {
                                        new CodeableConcept("http://snomed.info/sct", "11840006", morning.ToString())
                                    },
                                    DosageInstruction = new List<Dosage>()
                                    {
                                        new Dosage
                                        {
                                            // Each dosage part is free text with a label prefix,
                                            // for example "Doses:" plus the tbldosage value. Route
                                            // carries the field3 column and method carries the
                                            // way-of-use feature name.
                                            Text = dose,
                                            Route = new CodeableConcept("http://snomed.info/sct", "26643006", route),
                                            Method = new CodeableConcept("http://snomed.info/sct", "421521009", method),
                                        },
                                    }
                                };
                                // The fullUrl uses the same id as the reference built from
                                // medicationrequestids, so the Composition's medicine section
                                // resolves to this entry.
                                bundle2.Entry.Add(new Bundle.EntryComponent { FullUrl = "urn:uuid:" + medicationrequestids[a], Resource = medicationRequest });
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

            Guid guid7 = Guid.NewGuid();
            string documnetcontentid = guid7.ToString();
            {
                // The composition's meta.lastUpdated uses only the date part of lastupdated, so
                // its time of day is dropped, unlike the bundle and patient meta.
                Composition compostion = new Composition
                {
                    Id = documnetcontentid,
                    Meta = new Meta
                    {
                        Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/PrescriptionRecord" },
                        VersionId = "1",
                        LastUpdated = new DateTimeOffset(lastupdated.Date)
                    }
                };
                compostion.Status = CompositionStatus.Final;
                compostion.Title = "Prescription record";
                // The composition date is the generation time (currentdate), not the visit date
                // used by the encounter and medication requests.
                compostion.Date = currentdate;
                compostion.Author = new List<ResourceReference>()
                {
                    new ResourceReference("urn:uuid:" + uuidr, practitionerid.ToString())
                };
                compostion.Custodian = new ResourceReference("urn:uuid:" + uuidp, facilityname.ToString());
                compostion.Type = new CodeableConcept("http://snomed.info/sct", "440545006", "Prescription consultation record");
                compostion.Subject = new ResourceReference("urn:uuid:" + uuidpatient, id.ToString());
                // Author, custodian, subject and encounter all reuse the GUIDs of entries already
                // added, so each reference points inside this bundle.
                compostion.Encounter = new ResourceReference("urn:uuid:" + inoutuuid, "Encounter");

                // The first section lists the medication request references built in the loop. The
                // second points at the PDF DocumentReference.
                compostion.Section = new List<Composition.SectionComponent>
                {
                    new Composition.SectionComponent()
                    {
                        Title = "Medicine Name",
                        Code = new CodeableConcept("http://snomed.info/sct", "422843007", "Medical record"),
                        Entry = medicationreferences
                    },
                    new Composition.SectionComponent()
                    {
                        Title = "Document Reference",
                        Code = new CodeableConcept("http://snomed.info/sct", "371530004", "Prescription Record"),
                        Entry = new List<ResourceReference>()
                        {
                            new ResourceReference("urn:uuid:" + uuiddocument, "Prescription PDF")
                        }
                    }
                };
                // A FHIR document bundle needs the Composition as its first entry. It is built
                // last because it references everything above, then inserted at index 0.
                bundle2.Entry.Insert(0, new Bundle.EntryComponent { FullUrl = "urn:uuid:" + documnetcontentid, Resource = compostion });

                // SummaryType.False serializes the whole bundle rather than a summary subset.
                var serializer11 = new FhirJsonSerializer();

                // Serialize the FHIR resource to a JSON string
                string jsonString = serializer11.SerializeToString(bundle2, Hl7.Fhir.Rest.SummaryType.False);

                // The plaintext is kept in a field and read back from there for encryption, so both
                // hold the same JSON.
                encryptionrecrodfrombundales = jsonString;
                //========================================encryption of senderprivatekey
                string recevienonworking = receivephrbundaleReceivnnonceapiworkglobal;
                // The receiver's nonce and public key are read from fields. The nonce must be
                // base64, because it is decoded for the XOR below.
                string publickeyworking = receivephrbundalereceivepublkicapiworkglobal;
                // A new sender key pair is made on every call, so the ciphertext can only be
                // opened with the public key and nonce published with this call.
                var P521Bytes = GenerateKeyPair();
                string senderprivatekey = GetEncodedPrivateKeyAsBase64Str(P521Bytes.Private);
                string Senderpublickey = GetEncodedPublicKeyAsBase64Str(P521Bytes.Public);
                // The X.509 form of the public key is the one exported through a field. The other
                // encoded form is computed alongside it.
                string publickeyx509 = GetX509EncodedPublicKeyAsBase64Str(P521Bytes.Public);
                string Nonce = GenerateBase64Nonce();
                string plaintext = encryptionrecrodfrombundales;
                string Senderping = "";
                string direction = "";
                // Senderping and direction are aliases: the sender nonce and the sender private
                // key passed into Encrypt.
                Senderping = Nonce;
                direction = senderprivatekey;

                // The X.509-encoded public key and the nonce go into fields, so they can travel
                // with the ciphertext. The receiver needs both to derive the shared secret and the
                // XOR key, and a new key pair is generated on every call.
                x5009publickeyusedforsendrecrodphr = publickeyx509;
                noncepublickeyusedforsendrecrodphr = Nonce;


                // The key is the byte-wise XOR of the decoded sender and receiver nonces; for
                // example, bytes 0x0F and 0xF0 give 0xFF.
                var key = Utils.CalculateXorOfBytes(Utils.DecodeBase64ToBytes(Senderping), Utils.DecodeBase64ToBytes(recevienonworking));
                // The IV is the last 12 bytes of the XOR key and the AAD is its first 20. For a
                // 32-byte key, that is bytes 20 to 31 for the IV and bytes 0 to 19 for the AAD.
                var iv = key.Skip(key.Length - 12).Take(12).ToArray();
                var aad = key.Take(20).ToArray();
                // The result is kept in a field and nothing is returned. Callers read
                // finalencryptionrecord after this method finishes.
                string result = Encrypt(iv, aad,
                    direction, publickeyworking,
                    plaintext);
                finalencryptionrecord = result;
            }

        }
    }
}
