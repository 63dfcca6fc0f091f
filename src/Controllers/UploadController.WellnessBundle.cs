/*
 * Builds a FHIR document Bundle that holds one patient's wellness record from SQL Server rows,
 * then serializes it to JSON and encrypts it for sending. The single method first reads the
 * patient key from finalpatientmasterautoiddeta and loads a header row. It makes sure a stored PDF
 * exists, rebuilding and saving it through OPDwellnesspdfbyteforsavint when it is empty. Six
 * category queries each turn rows into Observation entries plus a matching reference list, and a
 * Composition listing those lists is inserted first in the bundle. The JSON and the encryption
 * outputs end up in fields shared with the rest of the partial class, and the peer nonce and
 * public key fields must be set before the call.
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

namespace WebApplication1.Controllers
{
    public partial class UploadController : Controller
    {
        /// <summary>
        /// Takes no arguments and returns nothing, so all input and output goes through fields of
        /// the partial class. It reads finalpatientmasterautoiddeta, the peer nonce and peer public
        /// key fields, and Global.Activesession. It writes
        /// pdfbytefepriscriptionrecorfdFinalpdfonle, encryptionrecrodfrombundales,
        /// x5009publickeyusedforsendrecrodphr, noncepublickeyusedforsendrecrodphr and
        /// finalencryptionrecord. Database errors inside the query blocks are swallowed. A
        /// timestamp that does not parse, or a PDF string that is not Base64, throws out of the
        /// method before the encryption fields are written.
        /// </summary>
        public void WellnewBundale()
        {
            // The connection is opened before a query only when it is closed, and it is explicitly
            // closed once, after the PDF update. The using declaration on the next line disposes
            // it when the method leaves, whether it returns normally or throws.
            string connectionString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(connectionString);
            // Holds the PDF as a Base64 string. It ends up in Convert.FromBase64String for the
            // DocumentReference attachment, so whatever is stored here by the time the bundle is
            // built must be valid Base64.
            string pdfbyte = "";
            DataSet dsRecord = new DataSet();
            string UserPermission = "None";
            string Editpermission = "None";
            string encounterid = "";
            string condition = "FinalFinding";
            string categorychid = "";
            string Deviceid = "Prpocesuree";
            string observationRecordid = "";
            string SendingReport = "None";
            string SendingPDFReport = "None";
            string Sendingnationalproofmedia = "None";
            string patientrecordid = "";
            string organizationid = "";
            string observationwellnewssrecrod = "";
            string documentreferenceid = "";
            string practitionerrecordid = "";
            // Each Guid.NewGuid call gives a fresh random id. The same Guid variable is reused and
            // turned into a string after each call, so each of these id strings is different and
            // none of them is repeated between calls of this method.
            var observationdiagnosticsid = Guid.NewGuid();
            // practitionerrecordid becomes the Practitioner's Id. Through
            // _Sendingwellnewspractitionerid it is also the target of every Performer reference
            // and of the Composition's Author, so all of them resolve to the same bundle entry.
            practitionerrecordid = observationdiagnosticsid.ToString();

            observationdiagnosticsid = Guid.NewGuid();
            // patientrecordid is copied into Patientid1. That becomes the Patient's Id and
            // FullUrl, and the Subject of every Observation, the Encounter, the DocumentReference
            // and the Composition.
            patientrecordid = observationdiagnosticsid.ToString();

            observationdiagnosticsid = Guid.NewGuid();
            // organizationid is the Organization's Id and FullUrl. The Composition's Custodian
            // reference is built from the same string.
            organizationid = observationdiagnosticsid.ToString();

            observationdiagnosticsid = Guid.NewGuid();
            encounterid = observationdiagnosticsid.ToString();

            observationdiagnosticsid = Guid.NewGuid();
            observationRecordid = observationdiagnosticsid.ToString();

            observationdiagnosticsid = Guid.NewGuid();
            categorychid = observationdiagnosticsid.ToString();

            observationdiagnosticsid = Guid.NewGuid();
            observationwellnewssrecrod = observationdiagnosticsid.ToString();

            observationdiagnosticsid = Guid.NewGuid();
            // documentreferenceid is used both as the DocumentReference Id and in the urn:uuid
            // reference of the Composition's last section, so that section resolves to this entry.
            documentreferenceid = observationdiagnosticsid.ToString();

            // finalpatientmasterautoiddeta is a field of the partial class set before this method
            // runs. Its string form is matched against column [20newrecord5] in the header query
            // and in all six category queries.
            var PatientID = finalpatientmasterautoiddeta.ToString();
            string quso = "";

            // These locals start empty and are filled only from the first header row. If the query
            // fails or finds nothing they stay empty and flow into the resources as empty text. An
            // empty Ageday also makes the timestamp parse further down throw.
            string Patientid = "", Patientname = "", Ageday = "", Sex = "", Hipname = "", Age = "", phno = "", Doctorid = "";
            SqlCommand cmdgard;

            try
            {
                // Joins reception, reception detail, OPD billing, lab profile and the OPD table on
                // their keys. It keeps rows whose detail remark is not 'IPD' and whose status is
                // 2, and it formats both dates as yyyy-MM-dd so that later code can append a time
                // part. Because every join is an inner join, a patient absent from any of the five
                // tables yields no row.
                quso = "select t1.[20newrecord1], t4.wellnestpdfbyte, " +
                                          "t3.Lab_name, FORMAT(t1.Currentdate,'yyyy-MM-dd') as 'date',FORMAT(t.checkdate,'yyyy-MM-dd') as 'birthday',t1.goudno as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1'," +
                                          "t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t " +
                                          "inner join tblreception_detail t1 on(t.repid=t1.repid) " +
                                          " inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid) " +
                                           " inner join tbllab_profile t3 on (t1.Statusdepartment=t3.Statusofdepartment)" +
                                           " inner join tblopdtable t4 on (t1.rep_detailid=t4.Patientid) " +
                                          "  where  (t1.remark!='IPD') and t1.[20newrecord5]=@PatientID and t1.status=2";

                // Created fresh so that a failed Fill leaves an empty DataSet rather than one
                // holding data from elsewhere. The row check after Fill reads Tables[0], which
                // throws if the Fill failed; the catch below absorbs that.
                DataSet dsgerden = new DataSet();
                // The connection may already be open from an earlier step, so Open is called only
                // when it is closed. SqlConnection.Open on a connection that is already open
                // throws InvalidOperationException.
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmdgard = new SqlCommand(quso, conn);
                // The patient key is sent as a command parameter rather than being joined into the
                // SQL text. The six category queries follow the same pattern.
                cmdgard.Parameters.AddWithValue("@PatientID", PatientID);
                SqlDataAdapter daGard = new SqlDataAdapter(cmdgard);
                // DataAdapter.Fill opens and closes the connection itself only when it finds it
                // closed. Here it is already open, so it stays open for the PDF update that
                // follows.
                daGard.Fill(dsgerden);
                // Only row 0 is read. If the joins return several rows for the patient, the others
                // are ignored, and which row comes first is not fixed because the query has no
                // ORDER BY.
                if (dsgerden != null && dsgerden.Tables[0].Rows.Count != 0)
                {
                    // Patientid here is rep_detailid, the key of the reception detail row, not the
                    // PatientID key used in the WHERE clause. The PDF rebuild and the tblopdtable
                    // update are both keyed on this value.
                    Patientid = dsgerden.Tables[0].Rows[0]["PatientID"].ToString();
                    // Doctorid takes column [20newrecord1] as it stands. It is later written as
                    // the Practitioner's name text and as the display of the Composition's Author
                    // reference.
                    Doctorid = dsgerden.Tables[0].Rows[0]["20newrecord1"].ToString();
                    // The stored Base64 PDF for this visit. An empty value sends control into the
                    // rebuild branch below.
                    pdfbyte = dsgerden.Tables[0].Rows[0]["wellnestpdfbyte"].ToString();
                    Hipname = dsgerden.Tables[0].Rows[0]["Lab_name"].ToString();
                    // Patientname1 is the fax column and the Patientname column joined by a space,
                    // as built by CONCAT in the query, so the patient name text carries both
                    // parts.
                    Patientname = dsgerden.Tables[0].Rows[0]["Patientname1"].ToString();
                    Sex = dsgerden.Tables[0].Rows[0]["Sex"].ToString();
                    // Ageday takes the visit date column, Currentdate, formatted as yyyy-MM-dd. A
                    // UTC time part is appended further down before the string is parsed.
                    Ageday = dsgerden.Tables[0].Rows[0]["date"].ToString();
                    // Age holds the checkdate column formatted as yyyy-MM-dd. It is used as the
                    // Patient's BirthDate string, not as an age in years.
                    Age = dsgerden.Tables[0].Rows[0]["birthday"].ToString();
                    phno = dsgerden.Tables[0].Rows[0]["phno"].ToString();

                }

            }
            catch { }
            // When the stored PDF is missing, it is rebuilt and saved.
            // OPDwellnesspdfbyteforsavint leaves the result in
            // pdfbytefepriscriptionrecorfdFinalpdfonle, cleared first and read right after
            // it, so a failed rebuild leaves it empty.
            if (pdfbyte == "" || pdfbyte == null)
            {
                pdfbytefepriscriptionrecorfdFinalpdfonle = "";
                try
                {
                    // Called with the rep_detailid value. Any exception from it is swallowed, so
                    // the bundle is still built with whatever the shared field holds afterwards.
                    OPDwellnesspdfbyteforsavint(Patientid);

                }
                catch { }
                // Reading the field straight after the call is what carries the rebuilt PDF into
                // this method, because OPDwellnesspdfbyteforsavint returns nothing.
                pdfbyte = pdfbytefepriscriptionrecorfdFinalpdfonle;
                // The rebuilt PDF is written back so that later calls find it stored. An empty
                // result is written too, which leaves the column empty, so the next call takes the
                // rebuild branch again.
                try
                {
                    // The update is keyed on both Patientid and the active financial year. If no
                    // tblopdtable row matches that pair, ExecuteNonQuery changes nothing and
                    // raises no error.
                    string FM = "Update tblopdtable set wellnestpdfbyte=@wellnestpdfbyte where Patientid=@Patientid and FinancialYear=@FinancialYear";

                    cmdgard = new SqlCommand(FM, conn);
                    // The ?? turns a null PDF string into an empty one, so the column receives an
                    // empty string rather than a parameter with no value.
                    cmdgard.Parameters.AddWithValue("@wellnestpdfbyte", pdfbyte ?? "");
                    cmdgard.Parameters.AddWithValue("@Patientid", Patientid);
                    // Global.Activesession picks which financial year's row is updated, so a
                    // session pointing at another year leaves the current row untouched.
                    cmdgard.Parameters.AddWithValue("@FinancialYear", Convert.ToString(Global.Activesession) ?? "");
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmdgard.ExecuteNonQuery();
                    // The connection is closed here. Each later query block reopens it through its
                    // own closed-state check, which is why every block repeats that check.
                    conn.Close();

                }
                catch
                {

                }
            }
            else
            {
                // Both branches leave the PDF in the same field. Other code reading that field
                // sees the current patient's report either way.
                pdfbytefepriscriptionrecorfdFinalpdfonle = pdfbyte;
            }



            // Declared outside the try block so that the loop in the next try block can read it.
            // If the fill fails, it holds no table.
            DataSet dsvitalsinggeneralinformation = new DataSet();

            // date4 is the current UTC time in ISO form with milliseconds and a literal Z. It
            // becomes the Composition date and the PDF attachment's creation time, so those two
            // fields show when the bundle was made rather than the visit time.
            var date4 = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            // In a custom date format the leading T and the trailing Z are not specifiers, so they
            // are copied literally. The result is the current UTC time of day shaped like
            // THH:mm:ss.fffZ.
            string time = DateTime.UtcNow.ToString("THH:mm:ss.fffZ");
            // Appending makes Ageday a full timestamp: the visit day from the query followed by
            // the current UTC time of day, which is the shape the ParseExact pattern below
            // expects. When Ageday was empty, the string starts with T and the parse fails.
            Ageday = Ageday + time;

            string visitdate = DateTime.UtcNow.ToString("yyyy-MM-dd");
            var practitionerid = Guid.NewGuid();
            string PractitionerROIDCID = practitionerid.ToString();
            practitionerid = Guid.NewGuid();
            string _wellnews = practitionerid.ToString();
            string genderType = Sex;
            AdministrativeGender parsedGender;
            // TryParse ignores case, so male or MALE both match the enum name, and numeric text is
            // accepted as the underlying number. On any other text, including an empty Sex, it
            // returns false and sets the enum's default value. The return value is not checked, so
            // that default is still written to the Patient.
            Enum.TryParse(genderType, true, out parsedGender);
            string Completed = "Completed";
            RequestStatus? _requestStatus = (RequestStatus?)Enum.Parse(typeof(RequestStatus), Completed, true);

            string OriginalOrder = "OriginalOrder";
            RequestIntent? _requestIntent = (RequestIntent?)Enum.Parse(typeof(RequestIntent), OriginalOrder, true);

            // Pattern for DateTimeOffset.ParseExact. Ageday must match it exactly, which needs the
            // query's yyyy-MM-dd date followed by the appended time part. The parse is outside any
            // try, so a mismatch throws out of the method.
            var dateTimeStr = "yyyy-MM-ddTHH:mm:ss.fffZ";

            // Parse the string with the specified format
            DateTimeOffset parsedTime = DateTimeOffset.ParseExact(Ageday, dateTimeStr, CultureInfo.InvariantCulture);

           
            // The bundle type is document, and under FHIR rules the first entry of a document
            // bundle must be a Composition. That is why the Composition is built last but inserted
            // at index 0. Id and Identifier are fixed literals, so every bundle produced carries
            // the same values there, while Timestamp and LastUpdated use the parsed visit
            // timestamp.
            Bundle _ObservationBundle = new Bundle
            {
                Id = "WellnessRecord-example-01",
                Type = Bundle.BundleType.Document,
                Timestamp = parsedTime,
                Meta = new Meta
                {
                    VersionId = "1",
                    LastUpdated = parsedTime,
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentBundle" },
                    Security = new List<Coding> { new Coding("http://terminology.hl7.org/CodeSystem/v3-Confidentiality", "V", "very restricted") },

                },

                Identifier = new Identifier("http://hip.in", "305fecc2-4ba2-46cc-9ccd-efa755aff51d"),
                Entry = new List<Bundle.EntryComponent>()


            };


            // Every reference to the patient is built as urn:uuid: followed by this string,
            // matching the Patient entry's FullUrl so that the references resolve inside the
            // bundle.
            var Patientid1 = patientrecordid.ToString();
            // Name, phone, gender and birth date come from the header row. The identifier's
            // system, type and value are fixed literals and do not change with the patient.
            var patient = new Patient
            {
                Id = Patientid1,
                Meta = new Meta()
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Patient" },
                    LastUpdated = parsedTime,
                },
                Identifier = new List<Identifier>
                    {
                       new Identifier
                        {
                            // The Type coding is MR from the v2-0203 table, and the Type's text is
                            // left null. Only the identifier's literal value makes this block
                            // differ from one written for another facility.
                            System = "https://healthid.ndhm.gov.in",
                            Type = new CodeableConcept("http://terminology.hl7.org/CodeSystem/v2-0203", code: "MR", display: "Medical record number", text: null),
                            Value = "22-7225-4829-5255"
                        },

                    },
                Name = new List<HumanName>
                    {
                        new HumanName
                        {
                            // Patientname holds the fax and name columns joined together. When the
                            // header query found no row, this name text is an empty string.
                            Text = Patientname.ToString()
                        }
                    },
                Telecom = new List<ContactPoint>
                    {
                        new ContactPoint(ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Home, phno.ToString())
                    },
                Gender = parsedGender,
                BirthDate = Age,

            };


            // Entries are appended in build order: patient, practitioner, organization, then
            // observations by category, with the encounter placed between General Assessment and
            // Women Health, and the document reference last. The Composition is inserted ahead of
            // all of them at the end.
            _ObservationBundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + Patientid1,
                Resource = patient
            });


            // This is the string that every Performer reference and the Composition's Author
            // reference use, so the practitioner entry must keep this FullUrl.
            string _Sendingwellnewspractitionerid = practitionerrecordid.ToString();


            // Only the name text varies with the data: it is Doctorid from the header row. The
            // license identifier's type code MD and its value are fixed literals.
            var practitioner = new Practitioner
            {
                Id = _Sendingwellnewspractitionerid,
                Meta = new Meta()
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Practitioner" },


                },
                Identifier = new List<Identifier>
                    {
                        new Identifier
                        {
                            System = "https://doctor.ndhm.gov.in",
                            Type = new CodeableConcept("http://terminology.hl7.org/CodeSystem/v2-0203", code: "MD", display: "Medical License number", text: null),
                            Value = "21-1521-3828-3227"
                        }
                    },
                Name = new List<HumanName>
                    {
                        new HumanName
                        {

                            Text = Doctorid.ToString()
                        }
                    }
            };

            // The FullUrl repeats the practitioner id in urn:uuid form, the same form used by the
            // observations' Performer references.
            _ObservationBundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + _Sendingwellnewspractitionerid,
                Resource = practitioner
            });


            string _UHIDROOMIDReceipVias = organizationid.ToString();


            // The name comes from the lab profile's Lab_name through Hipname. The identifier and
            // both contact points are fixed literals, so only the name reflects the database.
            var organization = new Organization
            {
                Id = _UHIDROOMIDReceipVias,

                Meta = new Meta()
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Organization" },

                },
                Identifier = new List<Identifier>
                    {
                        new Identifier
                        {
                            // The identifier type is PRN from the v2-0203 table, and the value
                            // beside it is a literal that does not change between patients.
                            System = "https://facility.ndhm.gov.in",
                            Type = new CodeableConcept("http://terminology.hl7.org/CodeSystem/v2-0203", code: "PRN", display: "Provider number", text: null),
                            Value = "4567823"
                        }
                    },

                Name = Hipname.ToString(),

                Telecom = new List<ContactPoint>
                    {
                new ContactPoint(ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Work, "+91 273 2139 3632"),
              new ContactPoint(ContactPoint.ContactPointSystem.Email, ContactPoint.ContactPointUse.Work, "contact@facility.uvw.org"),
                    }

            };


            // The Composition's Custodian reference is built from the same id, so it resolves to
            // this entry.
            _ObservationBundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + _UHIDROOMIDReceipVias,
                Resource = organization
            });

           
           

            string _SendingvisitObservationRoomId = observationwellnewssrecrod.ToString();
            // observationList becomes the entry list of the Vital Signs section in the
            // Composition. It stays empty unless the i == 0 pass below finds a count it handles.
            var observationList = new List<ResourceReference>();
            // These Observation placeholders are replaced inside the loop. The bundle entry holds
            // the object that was added, so reassigning the variable later does not change an
            // entry that is already in the bundle.
            var observationsendingvisit = new Observation();
          
          
         
            // Five ids are made up front, one per vital-sign slot. The same id serves as an
            // Observation's Id, as its FullUrl and as its entry in observationList, so a section
            // reference resolves only when the list and the observation use the same slot id.
            var ObservationvisitId = Guid.NewGuid();
            string _ObservationvisitCategoryId = ObservationvisitId.ToString();

            ObservationvisitId = Guid.NewGuid();
            string _ObservationvisitSystolicId = ObservationvisitId.ToString();

            ObservationvisitId = Guid.NewGuid();
            string _ObservationvisitDiastolicid = ObservationvisitId.ToString();

            ObservationvisitId = Guid.NewGuid();
            string _ObservationvisitClinicalInfoId = ObservationvisitId.ToString();
            ObservationvisitId = Guid.NewGuid();
            string _ObservationvisitvisitvitaltoId = ObservationvisitId.ToString();
            // countersending is shared by all six category loops and is overwritten only when a
            // query returns rows. The comments in each later section describe what a count left
            // over from the previous section does.
            int countersending = 0;
            // These variables are reused later by the Physical Activity slots 1 and 2. The
            // vital-sign entries keep their own objects, so the reuse does not alter them.
            var observationSendingvisitdiastolic = new Observation();
            var observationSendingvisitOxygen = new Observation();
            var observationSendingbody = new Observation();
            var observationsendinginterpretation = new Observation();
         
            try
            {
                string generalvitalsignreocrd = "";
                // Selects checkup results whose checkup has Status7 'Vital Signs' and Status '0'
                // for this patient, ordered by checkup id. The row position therefore decides
                // which slot, and which LOINC code, a result gets.
                generalvitalsignreocrd = "select t.Checkupid,t1.Name,t.Result,t1.Description,t1.Status6,t1.Status7 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) " +
                    " inner join tblreception_detail t3 on (t.Recptid=t3.rep_detailid) " +
                    " where t3.[20newrecord5]=@PatientID and t1.Status='0' and t1.Status7='Vital Signs' order by t1.id asc";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                SqlCommand cmdgard1 = new SqlCommand(generalvitalsignreocrd, conn);
                cmdgard1.Parameters.AddWithValue("@PatientID", PatientID);
                SqlDataAdapter daGard1 = new SqlDataAdapter(cmdgard1);
                // If Fill throws, the catch below leaves countersending at its initial 0, so the
                // vital-sign loop does not run and the section stays empty.
                daGard1.Fill(dsvitalsinggeneralinformation);
                if (dsvitalsinggeneralinformation != null && dsvitalsinggeneralinformation.Tables[0].Rows.Count != 0)
                {
                    // The count is one less than the row count because slot 4 consumes two rows.
                    // With six rows, countersending is 5, the loop runs i = 0 to 4, and i == 4
                    // reads rows 4 and 5. With five rows the count is 4 and row 4 is never read;
                    // with a single row the count is 0 and nothing is emitted.
                    countersending = dsvitalsinggeneralinformation.Tables[0].Rows.Count - 1;
                }

            }
            catch { }
            try
            {
                // Each pass reads one row and builds the Observation for its slot through the
                // chain of i checks. Passes with i above 4 match no branch and add nothing.
                for (int i = 0; i < countersending; i++)
                {
                    // Name is the checkup name and becomes the display text of the observation's
                    // code. Status6 supplies both the UCUM unit text and the unit code, so the
                    // unit must be stored in UCUM form for the code to be valid.
                    string observationSendingageCategory = dsvitalsinggeneralinformation.Tables[0].Rows[i]["Name"].ToString();
                    string observationSendingweight = dsvitalsinggeneralinformation.Tables[0].Rows[i]["Result"].ToString();
                    string observationSendingscheme = dsvitalsinggeneralinformation.Tables[0].Rows[i]["Status6"].ToString();
                    string observationSendingfhirweight = dsvitalsinggeneralinformation.Tables[0].Rows[i]["Status7"].ToString();
                    decimal vweight = 0;
                    try
                    {
                        // Convert.ToDecimal parses with the current culture, so the decimal
                        // separator it accepts depends on the server's culture settings. A Result
                        // that is empty or not numeric throws, the catch leaves vweight at 0, and
                        // the observation is still emitted with a value of 0 rather than skipped.
                        vweight = Convert.ToDecimal(observationSendingweight);
                    }
                    catch
                    {
                    }
                  
                    // The reference list is built only on the first pass, from countersending, and
                    // holds the ids of the first N slots. For a count above 5 no branch matches
                    // and observationList stays empty, even though observations are still added to
                    // the bundle.
                    if (i == 0)
                    {

                        // Example: with countersending 3, the list holds the slot 0, 1 and 2 ids,
                        // matching the three observations the loop adds for i = 0, 1 and 2.
                        if (countersending == 1)
                        {
                            observationList = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationvisitCategoryId.ToString())
                                                  };
                        }
                        else if (countersending == 2)
                        {
                            observationList = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationvisitCategoryId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationvisitSystolicId.ToString()),
                                                  };
                        }
                        else if (countersending == 3)
                        {
                            observationList = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationvisitCategoryId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationvisitSystolicId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationvisitDiastolicid.ToString()),
                                                  };
                        }
                        else if (countersending == 4)
                        {
                            observationList = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationvisitCategoryId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationvisitSystolicId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationvisitDiastolicid.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationvisitClinicalInfoId.ToString()),
                                                  };
                        }
                        else if (countersending == 5)
                        {
                            // With a count of 5, the fifth reference points at the combined
                            // observation built at i == 4 from two rows.
                            observationList = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationvisitCategoryId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationvisitSystolicId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationvisitDiastolicid.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationvisitClinicalInfoId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationvisitvisitvitaltoId.ToString()),
                                                  };
                        }
                    }
                 
                  
                   
                    // This second i == 0 test is separate from the list-building one above it, so
                    // slot 0 is always emitted when the loop runs at all, whatever the count.
                    if (i == 0)
                    { 
                        // Slot 0 uses LOINC code 9279-1 with the row's Name as display, its value
                        // and unit taken from Result and Status6, and Effective built from the
                        // Ageday string. Unlike slot 1 it has no Performer.
                        observationsendingvisit = new Observation
                          {
                              Id = _ObservationvisitCategoryId.ToString(),
                              Status = ObservationStatus.Final,
                              Category = new List<CodeableConcept> { new CodeableConcept("http://terminology.hl7.org/CodeSystem/observation-category", "vital-signs", "Vital Signs") },
                              Code = new CodeableConcept("http://loinc.org", "9279-1", observationSendingageCategory),
                              Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                              Effective = new FhirDateTime(Ageday),
                              Value = new Quantity
                              {
                                  Value = vweight,
                                  Unit = observationSendingscheme.ToString(),
                                  System = "http://unitsofmeasure.org",
                                  Code = observationSendingscheme.ToString(),
                              },
                              Meta = new Meta
                              {
                                  Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationVitalSigns" }
                              }
                             
                          };
                        

                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationvisitCategoryId.ToString(),
                            Resource = observationsendingvisit
                        });
                    }

                    else if (i == 1)
                    {

                        //BP systolic
                        observationSendingvisitdiastolic = new Observation
                        {
                            Id = _ObservationvisitSystolicId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationVitalSigns" }
                            
                            },
                            Category = new List<CodeableConcept> { new CodeableConcept("http://terminology.hl7.org/CodeSystem/observation-category", "vital-signs", "Vital Signs") },
                            Code = new CodeableConcept("http://loinc.org", "8867-4", observationSendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                          
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = observationSendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = observationSendingscheme.ToString(),
                            },


                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationvisitSystolicId.ToString(),
                            Resource = observationSendingvisitdiastolic
                        });

                    }
                    else if (i == 2)
                    {

                        //BP Diastolic
                        observationSendingvisitOxygen = new Observation
                        {
                            Id = _ObservationvisitDiastolicid.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationVitalSigns" }
                            },
                            Category = new List<CodeableConcept> { new CodeableConcept("http://terminology.hl7.org/CodeSystem/observation-category", "vital-signs", null) },
                            Code = new CodeableConcept("http://loinc.org", "2708-6", observationSendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                           
                            
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = observationSendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = observationSendingscheme.ToString(),
                            },
                            Interpretation = new List<CodeableConcept> { new CodeableConcept("http://terminology.hl7.org/CodeSystem/v3-ObservationInterpretation", "N", "Normal") }

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationvisitDiastolicid.ToString(),
                            Resource = observationSendingvisitOxygen
                        });

                    }
                    else if (i == 3)
                    {
                        //clinical information
                        observationSendingbody = new Observation
                        {
                            Id = _ObservationvisitClinicalInfoId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationVitalSigns" }
                            },
                            Category = new List<CodeableConcept> { new CodeableConcept("http://terminology.hl7.org/CodeSystem/observation-category", "vital-signs", null) },
                            Code = new CodeableConcept("http://loinc.org", "2708-6", observationSendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                          
                           
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = observationSendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = observationSendingscheme.ToString(),
                            },
                            Interpretation = new List<CodeableConcept> { new CodeableConcept("http://terminology.hl7.org/CodeSystem/v3-ObservationInterpretation", "N", "Normal") }

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationvisitClinicalInfoId.ToString(),
                            Resource = observationSendingbody
                        });

                    }
                    else if (i == 4)
                    {
                        // Slot 4 also reads the next row through Rows[i + 1]. Because
                        // countersending is the row count minus one, and i == 4 runs only when
                        // countersending is at least 5, that row always exists.
                        string observationSendingageCategory1 = dsvitalsinggeneralinformation.Tables[0].Rows[i+1]["Name"].ToString();
                        string observationSendingweight1 = dsvitalsinggeneralinformation.Tables[0].Rows[i + 1]["Result"].ToString();
                        string observationSendingscheme1 = dsvitalsinggeneralinformation.Tables[0].Rows[i + 1]["Status6"].ToString();
                        string observationSendingfhirweight1 = dsvitalsinggeneralinformation.Tables[0].Rows[i + 1]["Status7"].ToString();
                        decimal vweight1 = 0;
                        try
                        {
                            // Parsed the same way as vweight: with the current culture, and
                            // falling back to 0 on failure.
                            vweight1 = Convert.ToDecimal(observationSendingweight1);
                        }
                        catch
                        {
                        }
                        //un interpretation
                        observationsendinginterpretation = new Observation
                        {
                            Id = _ObservationvisitvisitvitaltoId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationVitalSigns" }
                            },
                            Text = new Narrative
                            {
                                Status = Narrative.NarrativeStatus.Generated,
                                Div = "<div xmlns=\"http://www.w3.org/1999/xhtml\">Generated Observation Narrative</div>"
                            },
                            Category = new List<CodeableConcept> { new CodeableConcept("http://terminology.hl7.org/CodeSystem/observation-category", "vital-signs", null) },
                            Code = new CodeableConcept("http://loinc.org", "85354-9", "Blood pressure panel with all children optional"),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime("2020-09-29"),
                            Performer = new List<ResourceReference>{
                                                 new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString(), "Practitioner")
                                                },
                        
                            BodySite = new CodeableConcept("http://snomed.info/sct", code: "368209003", display: "Right arm", text: null),
                            Interpretation = new List<CodeableConcept> { new CodeableConcept("http://terminology.hl7.org/CodeSystem/v3-ObservationInterpretation", "L", "Below low normal") },
                            Component = new List<Observation.ComponentComponent>
                   {
                     new Observation.ComponentComponent
                       {
                           // The first component carries row 4's value in vweight, and the second
                           // carries row 5's value in vweight1, each with its own Status6 unit.
                           // The panel has no value of its own. Its date is a fixed literal,
                           // unlike the other vital-sign slots, which use Ageday.
                           Code = new CodeableConcept("http://loinc.org", "8480-6", observationSendingageCategory),
                           Value = new Quantity
                           {
                               Value = vweight,
                              Unit = observationSendingscheme.ToString(),
                              System = "http://unitsofmeasure.org",
                              Code = observationSendingscheme.ToString(),
                          },
                           Interpretation = new List<CodeableConcept> { new CodeableConcept("http://terminology.hl7.org/CodeSystem/v3-ObservationInterpretation", "N", "Normal") }
                        },
                        new Observation.ComponentComponent
                        {
                            Code = new CodeableConcept("http://loinc.org", "8462-4", observationSendingageCategory1),
                           Value = new Quantity
                           {
                               Value = vweight1,
                        Unit = observationSendingscheme1.ToString(),
                        System = "http://unitsofmeasure.org",
                        Code = observationSendingscheme1.ToString(),
                    },
                            Interpretation = new List<CodeableConcept> { new CodeableConcept("http://terminology.hl7.org/CodeSystem/v3-ObservationInterpretation", "L", "Below low normal") }
                   }
               },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationvisitvisitvitaltoId.ToString(),
                            Resource = observationsendinginterpretation
                        });

                    }

                }
            }
            catch
            {

            }
            // observationList1 becomes the Body Measurement section's entry list, with its own ids
            // and its own query. Only three slots are handled here.
            var observationList1 = new List<ResourceReference>();
            var observationSendingbody1 = new Observation();
            var observationSendingbodyBMI = new Observation();
            var observationSendingbodyWasit = new Observation();

            var observationSendingbodyHipWaistRatio = new Observation();
          
            // Five ids are generated here, but the list and the observations below go only as far
            // as the third slot.
            var ObservationbodyId = Guid.NewGuid();
            string _ObservationbodyCategoryId = ObservationbodyId.ToString();
            ObservationbodyId = Guid.NewGuid();
            string _ObservationbodySystolicId = ObservationbodyId.ToString();

            ObservationbodyId = Guid.NewGuid();
            string _ObservationbodyDiastolicid = ObservationbodyId.ToString();

            ObservationbodyId = Guid.NewGuid();
            string _ObservationbodyClinicalInfoId = ObservationbodyId.ToString();
            ObservationbodyId = Guid.NewGuid();
            string _ObservationbodyvisitvitaltoId = ObservationbodyId.ToString();
            DataSet dsbodyMeasirnegeneralinformation = new DataSet();
            try
            {
                string generalbodymeasurementreocrd = "";
               

                // Same query shape as the vital-sign query, filtered on Status7 'Body
                // Measurement'.
                generalbodymeasurementreocrd = "select t.Checkupid,t1.Name,t.Result,t1.Description,t1.Status6,t1.Status7 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) " +
                    " inner join tblreception_detail t3 on (t.Recptid=t3.rep_detailid) " +
                    " where t3.[20newrecord5]=@PatientID and t1.Status='0' and t1.Status7='Body Measurement' order by t1.id asc";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmdgard = new SqlCommand(generalbodymeasurementreocrd, conn);
                cmdgard.Parameters.AddWithValue("@PatientID", PatientID);
                SqlDataAdapter daGard = new SqlDataAdapter(cmdgard);
                daGard.Fill(dsbodyMeasirnegeneralinformation);
                if (dsbodyMeasirnegeneralinformation != null && dsbodyMeasirnegeneralinformation.Tables[0].Rows.Count != 0)
                {
                    // Here the count is the full row count, because no slot reads two rows. If
                    // this query returns no rows, countersending keeps the previous section's
                    // count. The loop then reads Rows[0] of an empty table, throws, and the catch
                    // leaves this section with no entries.
                    countersending = dsbodyMeasirnegeneralinformation.Tables[0].Rows.Count;
                }

            }
            catch { }
            try
            {
                // Rows past index 2 are read but match no slot, so they add nothing to the bundle.
                for (int i = 0; i < countersending; i++)
                {
                    string obserbodyMeasirneageCategory = dsbodyMeasirnegeneralinformation.Tables[0].Rows[i]["Name"].ToString();
                    string obserbodyMeasirneweight = dsbodyMeasirnegeneralinformation.Tables[0].Rows[i]["Result"].ToString();
                    string obserbodyMeasirnescheme = dsbodyMeasirnegeneralinformation.Tables[0].Rows[i]["Status6"].ToString();
                    string obserbodyMeasirnefhirweight = dsbodyMeasirnegeneralinformation.Tables[0].Rows[i]["Status7"].ToString();
                    decimal vweight = 0;
                    try
                    {
                        // As in the vital-sign loop, a Result that does not parse leaves the value
                        // at 0 and the observation is still added.
                        vweight = Convert.ToDecimal(obserbodyMeasirneweight);
                    }
                    catch
                    {
                    }
                   
                    if (i == 0)
                    {

                        // Counts 1 to 3 get a list of the first N slot ids. With four or more rows
                        // the list stays empty, yet slots 0 to 2 are still added to the bundle.
                        if (countersending == 1)
                        {
                            observationList1 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationbodyCategoryId.ToString())
                                                  };
                        }
                        else if (countersending == 2)
                        {
                            observationList1 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationbodyCategoryId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationbodySystolicId.ToString()),
                                                  };
                        }
                        else if (countersending == 3)
                        {
                            observationList1 = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _ObservationbodyCategoryId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationbodySystolicId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationbodyDiastolicid.ToString()),
                                                  };
                        }

                    }
        
                    //body Measurement

                    if (i == 0)
                    {

                        // All three body-measurement slots use LOINC 73708-0 with the row's Name
                        // as display, so they differ only in row content and id. Each one names
                        // the practitioner as Performer.
                        observationSendingbody1 = new Observation
                        {
                            Id = _ObservationbodyCategoryId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserbodyMeasirneageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),

                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },

                            Value = new Quantity
                            {
                              
                                Value = vweight,
                                Unit = obserbodyMeasirnescheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserbodyMeasirnescheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationbodyCategoryId.ToString(),
                            Resource = observationSendingbody1
                        });
                    }
                    else if (i == 1)
                    {
                        // Slot 1 reuses the vital-sign slot naming for its id variable,
                        // _ObservationbodySystolicId. The value is still this row's Result and
                        // unit.
                        observationSendingbodyBMI = new Observation
                        {
                            Id = _ObservationbodySystolicId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserbodyMeasirneageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = obserbodyMeasirnescheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserbodyMeasirnescheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationbodySystolicId.ToString(),
                            Resource = observationSendingbodyBMI
                        });

                    }
                    else if (i == 2)
                    {
                        // Slot 2 is the last slot handled in this section, and its id is the last
                        // one that observationList1 can hold.
                        observationSendingbodyWasit = new Observation
                        {
                            Id = _ObservationbodyDiastolicid.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserbodyMeasirneageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = obserbodyMeasirnescheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserbodyMeasirnescheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationbodyDiastolicid.ToString(),
                            Resource = observationSendingbodyWasit
                        });

                    }
                }
            }
            catch
            {

            }

            // observationList2 becomes the Physical Activity section's entry list. Three slots are
            // handled here.
            var observationList2 = new List<ResourceReference>();
            var observationSendingPhysical = new Observation();
          
            var ObservationPhysicalsendingId = Guid.NewGuid();
            string _ObservationPhysicalCategorysendindId = ObservationPhysicalsendingId.ToString();
            ObservationPhysicalsendingId = Guid.NewGuid();
            string _ObservationPhysicalsendingSystolicId = ObservationPhysicalsendingId.ToString();

            ObservationPhysicalsendingId = Guid.NewGuid();
            string _ObservationPhysicalDiastolicendingid = ObservationPhysicalsendingId.ToString();
          
            DataSet dsPhysicalsendinggeneralinformation = new DataSet();
            try
            {
                string generalPhysicalsendingreocrd = "";
              
                // Same query shape as before, filtered on Status7 'Physical Activity'.
                generalPhysicalsendingreocrd = "select t.Checkupid,t1.Name,t.Result,t1.Description,t1.Status6,t1.Status7 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) " +
                    " inner join tblreception_detail t3 on (t.Recptid=t3.rep_detailid) " +
                    " where t3.[20newrecord5]=@PatientID and t1.Status='0' and t1.Status7='Physical Activity' order by t1.id asc";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                SqlCommand cmdgardPhysicalsending = new SqlCommand(generalPhysicalsendingreocrd, conn);
                cmdgardPhysicalsending.Parameters.AddWithValue("@PatientID", PatientID);
                SqlDataAdapter daGardPhysicalsending = new SqlDataAdapter(cmdgardPhysicalsending);
                daGardPhysicalsending.Fill(dsPhysicalsendinggeneralinformation);
                if (dsPhysicalsendinggeneralinformation != null && dsPhysicalsendinggeneralinformation.Tables[0].Rows.Count != 0)
                {
                    // Full row count again. An empty result keeps the previous section's count, so
                    // the loop throws on Rows[0] and the catch leaves this section empty.
                    countersending = dsPhysicalsendinggeneralinformation.Tables[0].Rows.Count;
                }

            }
            catch { }
            try
            {
                // With more than three rows the list stays empty, and rows past index 2 add
                // nothing.
                for (int i = 0; i < countersending; i++)
                {
                    string obserPhysicalsendingageCategory = dsPhysicalsendinggeneralinformation.Tables[0].Rows[i]["Name"].ToString();
                    string obserPhysicalsendingweight = dsPhysicalsendinggeneralinformation.Tables[0].Rows[i]["Result"].ToString();
                    string obserPhysicalsendingscheme = dsPhysicalsendinggeneralinformation.Tables[0].Rows[i]["Status6"].ToString();
                    string obserPhysicalsendingfhirweight = dsPhysicalsendinggeneralinformation.Tables[0].Rows[i]["Status7"].ToString();
                    decimal vweight = 0;
                    try
                    {
                        // A Result that is not numeric for the current culture gives a value of 0.
                        vweight = Convert.ToDecimal(obserPhysicalsendingweight);
                    }
                    catch
                    {
                    }
                   
                    if (i == 0)
                    {

                        // A count of 1 lists only the slot 0 id, 2 adds slot 1 and 3 adds slot 2.
                        // This matches the observations added for the same count.
                        if (countersending == 1)
                        {
                            observationList2 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationPhysicalCategorysendindId.ToString())
                                                  };
                        }
                        else if (countersending == 2)
                        {
                            observationList2 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationPhysicalCategorysendindId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationPhysicalsendingSystolicId.ToString()),
                                                  };
                        }
                        else if (countersending == 3)
                        {
                            observationList2 = new List<ResourceReference>{
                                                      new ResourceReference("urn:uuid:" + _ObservationPhysicalCategorysendindId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationPhysicalsendingSystolicId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationPhysicalDiastolicendingid.ToString()),
                                                  };
                        }

                    }

                    if (i == 0)
                    {

                        // Slot 0 has the same shape as the body-measurement slots: LOINC 73708-0,
                        // a Quantity value with UCUM units, the visit timestamp and a practitioner
                        // Performer.
                        observationSendingPhysical = new Observation
                        {
                            Id = _ObservationPhysicalCategorysendindId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserPhysicalsendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),

                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },

                            Value = new Quantity
                            {

                                Value = vweight,
                                Unit = obserPhysicalsendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserPhysicalsendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationPhysicalCategorysendindId.ToString(),
                            Resource = observationSendingPhysical
                        });
                    }
                    else if (i == 1)
                    {
                        // observationSendingvisitdiastolic, first used by vital-sign slot 1, is
                        // reassigned here. The vital-sign entry already in the bundle keeps its
                        // own object, so only the variable changes.
                        observationSendingvisitdiastolic = new Observation
                        {
                            Id = _ObservationPhysicalsendingSystolicId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserPhysicalsendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = obserPhysicalsendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserPhysicalsendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationPhysicalsendingSystolicId.ToString(),
                            Resource = observationSendingvisitdiastolic
                        });

                    }
                    else if (i == 2)
                    {
                        // observationSendingvisitOxygen from the vital-sign section is reused in
                        // the same way. The entry added below holds this new object.
                        observationSendingvisitOxygen = new Observation
                        {
                            Id = _ObservationPhysicalDiastolicendingid.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserPhysicalsendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = obserPhysicalsendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserPhysicalsendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationPhysicalDiastolicendingid.ToString(),
                            Resource = observationSendingvisitOxygen
                        });

                    }

                }
            }
            catch
            {

            }


            // observationList3 becomes the General Assessment section's entry list, with four
            // slots handled.
            var observationList3 = new List<ResourceReference>();
            var observationSendingGeneralassementObservation = new Observation();
            var observationSendingGeneralassementObservation1 = new Observation();
            var observationSendingGeneralassementObservation2 = new Observation();
            var observationSendingGeneralassementObservation3 = new Observation();
            var observationSendingGeneralassementObservation4 = new Observation();
            // Five ids are generated. The list and the observations below cover the first four:
            // the category, systolic, diastolic and visitvitalto ids.
            var ObservationGeneralassementsendingId = Guid.NewGuid();
            string _ObservationGeneralassementCategorysendindId = ObservationGeneralassementsendingId.ToString();
            ObservationGeneralassementsendingId = Guid.NewGuid();
            string _ObservationGeneralassementsendingSystolicId = ObservationGeneralassementsendingId.ToString();

            ObservationGeneralassementsendingId = Guid.NewGuid();
            string _ObservationGeneralassementDiastolicendingid = ObservationGeneralassementsendingId.ToString();

            ObservationGeneralassementsendingId = Guid.NewGuid();
            string _ObservationGeneralassementvisitvitaltoId = ObservationGeneralassementsendingId.ToString();

            ObservationGeneralassementsendingId = Guid.NewGuid();
            string _ObservationGeneralassementClinicalInfoId = ObservationGeneralassementsendingId.ToString();
            DataSet dsGeneralassementsendinggeneralinformation = new DataSet();
            try
            {
                string generalGeneralassementsendingreocrd = "";
               

                // Same query shape as before, filtered on Status7 'General Assessment'.
                generalGeneralassementsendingreocrd = "select t.Checkupid,t1.Name,t.Result,t1.Description,t1.Status6,t1.Status7 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) " +
                    " inner join tblreception_detail t3 on (t.Recptid=t3.rep_detailid) " +
                    " where t3.[20newrecord5]=@PatientID and t1.Status='0' and t1.Status7='General Assessment' order by t1.id asc";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                SqlCommand cmdgardGeneralassementsending = new SqlCommand(generalGeneralassementsendingreocrd, conn);
                cmdgardGeneralassementsending.Parameters.AddWithValue("@PatientID", PatientID);
                SqlDataAdapter daGardGeneralassementsending = new SqlDataAdapter(cmdgardGeneralassementsending);
                daGardGeneralassementsending.Fill(dsGeneralassementsendinggeneralinformation);
                if (dsGeneralassementsendinggeneralinformation != null && dsGeneralassementsendinggeneralinformation.Tables[0].Rows.Count != 0)
                {
                    // Full row count. An empty result keeps the previous count, which makes the
                    // loop throw on Rows[0] and leaves this section empty.
                    countersending = dsGeneralassementsendinggeneralinformation.Tables[0].Rows.Count;
                }

            }
            catch { }
            try
            {
                // Rows past index 3 are read but add nothing.
                for (int i = 0; i < countersending; i++)
                {
                    string obserGeneralassementsendingageCategory = dsGeneralassementsendinggeneralinformation.Tables[0].Rows[i]["Name"].ToString();
                    string observationSendingGeneralassementCategory = dsGeneralassementsendinggeneralinformation.Tables[0].Rows[i]["Result"].ToString();
                    string obserGeneralassementsendingscheme = dsGeneralassementsendinggeneralinformation.Tables[0].Rows[i]["Status6"].ToString();
                    string obserGeneralassementsendingfhirweight = dsGeneralassementsendinggeneralinformation.Tables[0].Rows[i]["Status7"].ToString();
                    decimal vweight = 0;
                    try
                    {
                        // The Result column is parsed into vweight here, even though its variable
                        // name suggests a category. On failure the value is 0.
                        vweight = Convert.ToDecimal(observationSendingGeneralassementCategory);
                    }
                    catch
                    {
                    }
                  
                    if (i == 0)
                    {

                        // Counts 1 to 4 get a list of the first N slot ids. Above 4 the list stays
                        // empty, while slots 0 to 3 are still added.
                        if (countersending == 1)
                        {
                            observationList3 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationGeneralassementCategorysendindId.ToString())
                                                  };
                        }
                        else if (countersending == 2)
                        {
                            observationList3 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationGeneralassementCategorysendindId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationGeneralassementsendingSystolicId.ToString()),
                                                  };
                        }
                        else if (countersending == 3)
                        {
                            observationList3 = new List<ResourceReference>{
                                                      new ResourceReference("urn:uuid:" + _ObservationGeneralassementCategorysendindId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationGeneralassementsendingSystolicId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationGeneralassementDiastolicendingid.ToString()),
                                                  };
                        }
                        else if (countersending == 4)
                        {
                            observationList3 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationGeneralassementCategorysendindId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationGeneralassementsendingSystolicId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationGeneralassementDiastolicendingid.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationGeneralassementvisitvitaltoId.ToString()),
                                                  };
                        }

                    }
                  
                    if (i == 0)
                    {

                        // Every general-assessment slot uses LOINC 73708-0 and a numeric Quantity,
                        // with the row's Name as the display text.
                        observationSendingGeneralassementObservation = new Observation
                        {
                            Id = _ObservationGeneralassementCategorysendindId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserGeneralassementsendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),

                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },

                            Value = new Quantity
                            {

                                Value = vweight,
                                Unit = obserGeneralassementsendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserGeneralassementsendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationGeneralassementCategorysendindId.ToString(),
                            Resource = observationSendingGeneralassementObservation
                        });
                    }
                    else if (i == 1)
                    {
                        observationSendingGeneralassementObservation1 = new Observation
                        {
                            Id = _ObservationGeneralassementsendingSystolicId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserGeneralassementsendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = obserGeneralassementsendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserGeneralassementsendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationGeneralassementsendingSystolicId.ToString(),
                            Resource = observationSendingGeneralassementObservation1
                        });

                    }
                    else if (i == 2)
                    {
                        observationSendingGeneralassementObservation2 = new Observation
                        {
                            Id = _ObservationGeneralassementDiastolicendingid.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserGeneralassementsendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = obserGeneralassementsendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserGeneralassementsendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationGeneralassementDiastolicendingid.ToString(),
                            Resource = observationSendingGeneralassementObservation2
                        });

                    }
                    else if (i == 3)
                    {

                        // Slot 3 uses _ObservationGeneralassementvisitvitaltoId, the fourth id in
                        // the count-4 list, so that list and this entry line up.
                        observationSendingGeneralassementObservation3 = new Observation
                        {
                            Id = _ObservationGeneralassementvisitvitaltoId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserGeneralassementsendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),

                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },

                            Value = new Quantity
                            {

                                Value = vweight,
                                Unit = obserGeneralassementsendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserGeneralassementsendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationGeneralassementvisitvitaltoId.ToString(),
                            Resource = observationSendingGeneralassementObservation3
                        });
                    }
                  
                  
                }
            }
            catch
            {

            }

                // The Encounter gets a new id here rather than using encounterid from the top. The
                // women-health slot 1 and lifestyle slots 0 and 1, as well as the Composition,
                // point at this one.
                observationdiagnosticsid = Guid.NewGuid();
                string encounterclinicalid = observationdiagnosticsid.ToString();

                // LastUpdated uses only the date part of the visit timestamp. That DateTime has an
                // unspecified kind, so the DateTimeOffset constructor applies the server's local
                // offset, giving local midnight of that day. Period.Start is the full Ageday
                // string, and the status is Finished with the AMB class.
                var encounter1 = new Encounter
                {
                    Id = encounterclinicalid.ToString(),
                    Meta = new Meta()
                    {
                        Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Encounter" },
                        LastUpdated = new DateTimeOffset(parsedTime.Date),
                    },

                    Identifier = new List<Identifier> { new Identifier("https://ndhm.in", "S100") },
                    Status = Encounter.EncounterStatus.Finished,
                    Class = new Coding("http://terminology.hl7.org/CodeSystem/v3-ActCode", "AMB", "Ambulatory-Walkable Outpatient Encounter"),
                    Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                    Period = new Period
                    {
                        Start = Ageday,
                    }

                };
                // Appended after the general-assessment entries, so in the bundle it sits between
                // that section's observations and the women-health ones.
                _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                {
                    FullUrl = "urn:uuid:" + encounterclinicalid.ToString(),
                    Resource = encounter1
                });

            // observationList4 becomes the Women Health section's entry list, with four slots
            // handled.
            var observationList4 = new List<ResourceReference>();
            var observationSendingwomenObservation = new Observation();
            var observationSendingwomenObservation1 = new Observation();
            var observationSendingwomenObservation2 = new Observation();
            var observationSendingwomenObservation3 = new Observation();
          
            var ObservationwomensendingId = Guid.NewGuid();
            string _ObservationwomenCategorysendindId = ObservationwomensendingId.ToString();
            ObservationwomensendingId = Guid.NewGuid();
            string _ObservationwomensendingSystolicId = ObservationwomensendingId.ToString();

            ObservationwomensendingId = Guid.NewGuid();
            string _ObservationwomenDiastolicendingid = ObservationwomensendingId.ToString();

            ObservationwomensendingId = Guid.NewGuid();
            string _ObservationwomenvisitvitaltoId = ObservationwomensendingId.ToString();
          
            DataSet dswomensendinggeneralinformation = new DataSet();
            try
            {
                string womensignreocrd = "";
               

                // Same query shape as before, filtered on Status7 'Women Health'.
                womensignreocrd = "select t.Checkupid,t1.Name,t.Result,t1.Description,t1.Status6,t1.Status7 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) " +
                    " inner join tblreception_detail t3 on (t.Recptid=t3.rep_detailid) " +
                    " where t3.[20newrecord5]=@PatientID and t1.Status='0' and t1.Status7='Women Health' order by t1.id asc";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                SqlCommand cmdgardwomensending = new SqlCommand(womensignreocrd, conn);
                cmdgardwomensending.Parameters.AddWithValue("@PatientID", PatientID);
                SqlDataAdapter daGardwomensending = new SqlDataAdapter(cmdgardwomensending);
                daGardwomensending.Fill(dswomensendinggeneralinformation);
                if (dswomensendinggeneralinformation != null && dswomensendinggeneralinformation.Tables[0].Rows.Count != 0)
                {
                    // Full row count. An empty result keeps the previous count, so the loop throws
                    // on Rows[0] and this section stays empty.
                    countersending = dswomensendinggeneralinformation.Tables[0].Rows.Count;
                }

            }
            catch { }
            try
            {
                // Rows past index 3 add nothing. With more than four rows, observationList4 stays
                // empty.
                for (int i = 0; i < countersending; i++)
                {
                    string obserwomensendingageCategory = dswomensendinggeneralinformation.Tables[0].Rows[i]["Name"].ToString();
                    string observationSendingwomenCategory = dswomensendinggeneralinformation.Tables[0].Rows[i]["Result"].ToString();
                    string obserwomensendingscheme = dswomensendinggeneralinformation.Tables[0].Rows[i]["Status6"].ToString();
                    string obserwomensendingfhirweight = dswomensendinggeneralinformation.Tables[0].Rows[i]["Status7"].ToString();
                    decimal vweight = 0;
                    try
                    {
                        // Parsed into vweight for the numeric slots. Slot 1 ignores this value and
                        // uses the raw Result text instead.
                        vweight = Convert.ToDecimal(observationSendingwomenCategory);
                    }
                    catch
                    {
                    }
                   
                    if (i == 0)
                    {

                        if (countersending == 1)
                        {
                            observationList4 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationwomenCategorysendindId.ToString())
                                                  };
                        }
                        else if (countersending == 2)
                        {
                            observationList4 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationwomenCategorysendindId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationwomensendingSystolicId.ToString()),
                                                  };
                        }
                        else if (countersending == 3)
                        {
                            observationList4 = new List<ResourceReference>{
                                                       new ResourceReference("urn:uuid:" + _ObservationwomenCategorysendindId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationwomensendingSystolicId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationwomenDiastolicendingid.ToString()),
                                                  };
                        }
                        else if (countersending == 4)
                        {
                            // A count of 4 lists all four slot ids, matching slots 0 to 3 below.
                            observationList4 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationwomenCategorysendindId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationwomensendingSystolicId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationwomenDiastolicendingid.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationwomenvisitvitaltoId.ToString()),
                                                  };
                        }

                    }
                  
                    if (i == 0)
                    {

                        // Slot 0 is numeric: LOINC 73708-0, a Quantity from Result and Status6,
                        // the visit timestamp and a practitioner Performer.
                        observationSendingwomenObservation = new Observation
                        {
                            Id = _ObservationwomenCategorysendindId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserwomensendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),

                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },

                            Value = new Quantity
                            {

                                Value = vweight,
                                Unit = obserwomensendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserwomensendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationwomenCategorysendindId.ToString(),
                            Resource = observationSendingwomenObservation
                        });
                    }
                    else if (i == 1)
                    {
                        // Slot 1 differs from the other slots. Its code and value are SNOMED
                        // CodeableConcepts with fixed codes, the row's Result text becomes the
                        // value's display, and vweight is not used. It references the Encounter,
                        // has no Performer, and its Subject reference carries no type. Its date is
                        // a fixed literal.
                        observationSendingwomenObservation1 = new Observation
                        {
                            Id = _ObservationwomensendingSystolicId.ToString(),
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Status = ObservationStatus.Final,
                            Code = new CodeableConcept("http://snomed.info/sct", "365981007", obserwomensendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString()),
                            Encounter = new ResourceReference("urn:uuid:" + encounterclinicalid.ToString()),
                            Effective = new FhirDateTime("2020-09-29"),

                            Value = new CodeableConcept("http://snomed.info/sct", "266919005", observationSendingwomenCategory),

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationwomensendingSystolicId.ToString(),
                            Resource = observationSendingwomenObservation1
                        });

                    }
                    else if (i == 2)
                    {
                        // Slot 2 goes back to the numeric form, with the visit timestamp and the
                        // practitioner as Performer.
                        observationSendingwomenObservation2 = new Observation
                        {
                            Id = _ObservationwomenDiastolicendingid.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserwomensendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = obserwomensendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserwomensendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationwomenDiastolicendingid.ToString(),
                            Resource = observationSendingwomenObservation2
                        });

                    }
                    else if (i == 3)
                    {

                        // Slot 3 uses the fourth id from the count-4 list, so a list built for
                        // four rows resolves to this entry.
                        observationSendingwomenObservation3 = new Observation
                        {
                            Id = _ObservationwomenvisitvitaltoId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserwomensendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),

                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference> {
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },

                            Value = new Quantity
                            {

                                Value = vweight,
                                Unit = obserwomensendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserwomensendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationwomenvisitvitaltoId.ToString(),
                            Resource = observationSendingwomenObservation3
                        });
                    }
                }
            }
            catch
            {

            }

            // observationList5 becomes the Lifestyle section's entry list. Slots 0 and 1 use the
            // coded form here, and slots 2 and 3 the numeric form.
            var observationList5 = new List<ResourceReference>();
            var observationSendinghomeObservation = new Observation();
            var observationSendinghomeObservation1 = new Observation();
            var observationSendinghomeObservation2 = new Observation();
            var observationSendinghomeObservation3 = new Observation();
            var ObservationhomesendingId = Guid.NewGuid();
            string _ObservationhomeCategorysendindId = ObservationhomesendingId.ToString();
            ObservationhomesendingId = Guid.NewGuid();
            string _ObservationhomesendingSystolicId = ObservationhomesendingId.ToString();

            ObservationhomesendingId = Guid.NewGuid();
            string _ObservationhomeDiastolicendingid = ObservationhomesendingId.ToString();

            ObservationhomesendingId = Guid.NewGuid();
            string _ObservationhomevisitvitaltoId = ObservationhomesendingId.ToString();

            DataSet dshomesendinggeneralinformation = new DataSet();
            try
            {
                string homeignreocrd = "";
             

                // Same query shape as before, filtered on Status7 'Lifestyle'.
                homeignreocrd = "select t.Checkupid,t1.Name,t.Result,t1.Description,t1.Status6,t1.Status7 from tblreceptioncheckupdetails t inner join tblcheckup t1 on (t.Checkupid=t1.Id) " +
                    " inner join tblreception_detail t3 on (t.Recptid=t3.rep_detailid) " +
                    " where t3.[20newrecord5]=@PatientID and t1.Status='0' and t1.Status7='Lifestyle' order by t1.id asc";
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                SqlCommand cmdgardhomesending = new SqlCommand(homeignreocrd, conn);
                cmdgardhomesending.Parameters.AddWithValue("@PatientID", PatientID);
                SqlDataAdapter daGardhomesending = new SqlDataAdapter(cmdgardhomesending);
                daGardhomesending.Fill(dshomesendinggeneralinformation);
                if (dshomesendinggeneralinformation != null && dshomesendinggeneralinformation.Tables[0].Rows.Count != 0)
                {
                    // Full row count. An empty result keeps the previous section's count, so the
                    // loop throws on Rows[0] and the catch leaves this section empty.
                    countersending = dshomesendinggeneralinformation.Tables[0].Rows.Count;
                }

            }
            catch { }
            try
            {
                // Rows past index 3 add nothing. With more than four rows, observationList5 stays
                // empty while slots 0 to 3 are added.
                for (int i = 0; i < countersending; i++)
                {
                    string obserhomesendingageCategory = dshomesendinggeneralinformation.Tables[0].Rows[i]["Name"].ToString();
                    string observationSendinghomeCategory = dshomesendinggeneralinformation.Tables[0].Rows[i]["Result"].ToString();
                    string obserhomesendingscheme = dshomesendinggeneralinformation.Tables[0].Rows[i]["Status6"].ToString();
                    string obserhomesendingfhirweight = dshomesendinggeneralinformation.Tables[0].Rows[i]["Status7"].ToString();
                    decimal vweight = 0;
                    try
                    {
                        // Only slots 2 and 3 use this parsed value. Slots 0 and 1 put the raw
                        // Result text into a coded value instead.
                        vweight = Convert.ToDecimal(observationSendinghomeCategory);
                    }
                    catch
                    {
                    }
                  
                    if (i == 0)
                    {

                        if (countersending == 1)
                        {
                            observationList5 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationhomeCategorysendindId.ToString())
                                                  };
                        }
                        else if (countersending == 2)
                        {
                            observationList5 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationhomeCategorysendindId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationhomesendingSystolicId.ToString()),
                                                  };
                        }
                        else if (countersending == 3)
                        {
                            observationList5 = new List<ResourceReference>{
                                                        new ResourceReference("urn:uuid:" + _ObservationhomeCategorysendindId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationhomesendingSystolicId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationhomeDiastolicendingid.ToString()),
                                                  };
                        }
                        else if (countersending == 4)
                        {
                            // A count of 4 lists all four slot ids, in the same order the loop
                            // adds them.
                            observationList5 = new List<ResourceReference>{
                                                    new ResourceReference("urn:uuid:" + _ObservationhomeCategorysendindId.ToString()),
                                                     new ResourceReference("urn:uuid:" + _ObservationhomesendingSystolicId.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationhomeDiastolicendingid.ToString()),
                                                    new ResourceReference("urn:uuid:" + _ObservationhomevisitvitaltoId.ToString()),
                                                  };
                        }

                    }
                   
                    if (i == 0)
                    {

                        // Slot 0 puts the row's Result text as the display of a fixed SNOMED value
                        // code and links the Encounter. It has no Performer, and its date is a
                        // fixed literal rather than Ageday.
                        observationSendinghomeObservation = new Observation
                        {
                            Id = _ObservationhomeCategorysendindId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://snomed.info/sct", "365981007", obserhomesendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString()),
                            Encounter = new ResourceReference("urn:uuid:" + encounterclinicalid.ToString()),
                            Effective = new FhirDateTime("2020-09-29"),
                          
                            Value = new CodeableConcept("http://snomed.info/sct", "266919005", observationSendinghomeCategory),

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationhomeCategorysendindId.ToString(),
                            Resource = observationSendinghomeObservation
                        });
                    }
                    else if (i == 1)
                    {
                        // Slot 1 has the same coded shape as slot 0; only its row and its id
                        // differ.
                        observationSendinghomeObservation1 = new Observation
                        {
                            Id = _ObservationhomesendingSystolicId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }

                            },
                            Code = new CodeableConcept("http://snomed.info/sct", "365981007", obserhomesendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString()),
                            Encounter = new ResourceReference("urn:uuid:" + encounterclinicalid.ToString()),
                            Effective = new FhirDateTime("2020-09-29"),

                            Value = new CodeableConcept("http://snomed.info/sct", "266919005", observationSendinghomeCategory),

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationhomesendingSystolicId.ToString(),
                            Resource = observationSendinghomeObservation1
                        });

                    }
                    else if (i == 2)
                    {
                        // Slots 2 and 3 return to the numeric Quantity form, with the visit
                        // timestamp and the practitioner as Performer.
                        observationSendinghomeObservation2 = new Observation
                        {
                            Id = _ObservationhomeDiastolicendingid.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserhomesendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = obserhomesendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserhomesendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationhomeDiastolicendingid.ToString(),
                            Resource = observationSendinghomeObservation2
                        });

                    }
                    else if (i == 3)
                    {
                        // Slot 3 is the last lifestyle slot, and its id is the fourth entry in a
                        // count-4 list.
                        observationSendinghomeObservation3 = new Observation
                        {
                            Id = _ObservationhomevisitvitaltoId.ToString(),
                            Status = ObservationStatus.Final,
                            Meta = new Meta
                            {
                                Profile = new List<string> { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Observation", "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ObservationGeneralAssessment" }
                            },
                            Code = new CodeableConcept("http://loinc.org", "73708-0", obserhomesendingageCategory),
                            Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),
                            Effective = new FhirDateTime(Ageday),
                            Performer = new List<ResourceReference>{
                                                  new ResourceReference("urn:uuid:" + _Sendingwellnewspractitionerid.ToString())
                                                },
                            Value = new Quantity
                            {
                                Value = vweight,
                                Unit = obserhomesendingscheme.ToString(),
                                System = "http://unitsofmeasure.org",
                                Code = obserhomesendingscheme.ToString(),
                            },

                        };


                        // Add the Observation resource to the bundle
                        _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                        {
                            FullUrl = "urn:uuid:" + _ObservationhomevisitvitaltoId.ToString(),
                            Resource = observationSendinghomeObservation3
                        });
                    }
                  
                }
            }
            catch
            {

            }

                //document reference
                var document = new DocumentReference
                {
                    Id = documentreferenceid,
                    Meta = new Meta()
                    {
                        Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentReference" },

                    },
                    Status = DocumentReferenceStatus.Current,
                    Type = new CodeableConcept("http://snomed.info/sct", "4241000179101", "WellnessRecord report", null),
                    Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), "Patient"),

                    Content = new List<DocumentReference.ContentComponent>
  {
    new DocumentReference.ContentComponent
    {
      // Convert.FromBase64String throws FormatException on text that is not valid Base64. This is
      // outside any try, so such a PDF string ends the method before the bundle is serialized and
      // encrypted, leaving the output fields as they were. The attachment's creation time is
      // date4, not the visit time.
      Attachment = new Attachment()
      {
        ContentType = "application/pdf",
        Language = "en-IN",
        Data = Convert.FromBase64String(pdfbyte.ToString()),
        Title = "WellnessRecord report",
        Creation = date4.ToString()
      }
    }
  },
                };

                // The FullUrl uses documentreferenceid, matching the reference in the
                // Composition's Document Reference section.
                _ObservationBundle.Entry.Add(new Bundle.EntryComponent
                {
                    FullUrl = "urn:uuid:" + documentreferenceid,
                    Resource = document
                });


                observationdiagnosticsid = Guid.NewGuid();
                // The Composition gets a fresh id, while the bundle's own Id stays the fixed
                // literal.
                string compositionidunid = observationdiagnosticsid.ToString();


                // The Composition ties the document together. Its author is the practitioner,
                // shown with Doctorid as display; its custodian is the organization, shown with
                // Hipname; its subject is the patient, shown with Patientname; and its encounter
                // is the one built above. Each section's entry list is whatever the matching loop
                // left, which may be empty.
                var composition = new Composition
                {
                    Id = compositionidunid,
                    Meta = new Meta
                    {
                        Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/WellnessRecord" },

                        VersionId = "1",
                        LastUpdated = new DateTimeOffset(parsedTime.Date)
                    },

                    Status = CompositionStatus.Final,
                    Title = "Wellness Record",
                    Date = date4,


                    Author = new List<ResourceReference>{
       new ResourceReference("urn:uuid:"+_Sendingwellnewspractitionerid.ToString(), Doctorid.ToString()),

     },
                    Custodian = new ResourceReference("urn:uuid:" + _UHIDROOMIDReceipVias.ToString(), Hipname.ToString()),
                    Type = new CodeableConcept("http://snomed.info/sct", "225337009", "Wellness record", "Wellness Record"),

                    Subject = new ResourceReference("urn:uuid:" + Patientid1.ToString(), Patientname.ToString()),
                    Encounter = new ResourceReference("urn:uuid:" + encounterclinicalid.ToString(), "Encounter"),


                    Section = new List<Composition.SectionComponent>
    {
                                    new Composition.SectionComponent
{
                // The six category sections share one SNOMED code and display and differ only in
                // title and entry list. A list left empty because the row count fell outside its
                // handled range gives a section with no entries, even though that section's
                // observations are in the bundle.
                Title = "Vital Signs",
                Code = new CodeableConcept("http://snomed.info/sct", "422843007", "Chief complaint section"),
                Entry = observationList
            },
               new Composition.SectionComponent
        {
    Title = "Body Measurement",
            Code = new CodeableConcept("http://snomed.info/sct", "422843007", "Chief complaint section"),
            Entry = observationList1
        },
          new Composition.SectionComponent
         {
    Title = "Physical Activity",
             Code = new CodeableConcept("http://snomed.info/sct", "422843007", "Chief complaint section"),
             Entry = observationList2
         },
           new Composition.SectionComponent
         {
    Title = "General Assessment",
             Code = new CodeableConcept("http://snomed.info/sct", "422843007", "Chief complaint section"),
             Entry = observationList3
         },

           new Composition.SectionComponent
        {
    Title = "Women Health",
            Code = new CodeableConcept("http://snomed.info/sct", "422843007", "Chief complaint section"),
            Entry = observationList4
        },
           new Composition.SectionComponent
    {
    Title = "Lifestyle",
            Code = new CodeableConcept("http://snomed.info/sct", "422843007", "Chief complaint section"),
            Entry = observationList5
        },

    new Composition.SectionComponent
    {
       Title = "Document Reference",
      Code = new CodeableConcept("http://snomed.info/sct", "371530004", "Clinical consultation report"),
      Entry = new List<ResourceReference> { new ResourceReference("urn:uuid:"+documentreferenceid, "DocumentReference") }
    }
                  }
                  

                };
            

                // Insert at index 0 rather than Add: a document bundle's first entry must be the
                // Composition, and every other entry was appended earlier.
                _ObservationBundle.Entry.Insert(0, new Bundle.EntryComponent
                {
                    FullUrl = "urn:uuid:" + compositionidunid,
                    Resource = composition
                });
            

            // The JSON made here is both stored in encryptionrecrodfrombundales and read
            // back as the plaintext to encrypt. Changing the bundle after this line has no effect
            // on what is sent.
            var serializer = new FhirJsonSerializer();
            // Serialization runs after the Composition insert, so the JSON entry array begins with
            // the Composition, followed by the resources in the order they were added.
            string hipreguestbundal = serializer.SerializeToString(_ObservationBundle);

            encryptionrecrodfrombundales = hipreguestbundal;

            // The other party's nonce and public key must already be in the upload's fields before this
            // method runs. If either is not valid Base64, decoding fails before the record is
            // encrypted.
            string responseBongleanoncewellnes = receivephrbundaleReceivnnonceapiworkglobal;
            // pubkeywellenss is passed to Encrypt as it stands. This method does not decode it
            // itself.
            string pubkeywellenss = receivephrbundalereceivepublkicapiworkglobal;
            // Generate a key pair.
            AsymmetricCipherKeyPair keyPair = GenerateKeyPair();
            // Get the private key in base64 encoded string form.
            string privateKey = GetEncodedPrivateKeyAsBase64Str(keyPair.Private);
            // Get the public key in base64 encoded string form.
            string myPublicKey = GetEncodedPublicKeyAsBase64Str(keyPair.Public);
            // Get X.509 encoded public key in base64 encoded string form. For external sharing.
            string myX509PublicKey = GetX509EncodedPublicKeyAsBase64Str(keyPair.Public);
            // Base64 nonce
            string base64Nonce = GenerateBase64Nonce();
            // Data that needs to be encrypted
            string data = encryptionrecrodfrombundales;
            // These start empty and are set just below from the nonce and private key generated in
            // this method. In this call the sender is this method itself.
            string senderNonceTrial = "";
            string senderPrivateKeyTrial = "";

            //Base64-encoded sender Nonce string
            senderNonceTrial = base64Nonce;
            //Base64-encoded sender private key string
            senderPrivateKeyTrial = privateKey;

            // The X.509 public key and the nonce stay in fields after this method returns. They
            // belong to the key pair and nonce used for this one encryption, so they go out
            // together with finalencryptionrecord.
            x5009publickeyusedforsendrecrodphr = myX509PublicKey;
            // noncepublickeyusedforsendrecrodphr keeps the Base64 form of the nonce, the same text
            // that is decoded on the next line for the XOR.
            noncepublickeyusedforsendrecrodphr = base64Nonce;
            // Convert Base64-encoded strings to bytes
            byte[] receiverNonceBytesTrial = Utils.DecodeBase64ToBytes(senderNonceTrial);
            // The other party's nonce comes from the upload's field, not from this method. Our own nonce was
            // decoded on the line above, into the variable named receiverNonceBytesTrial. Both
            // nonces feed the XOR, so swapping them or taking either from elsewhere changes the IV
            // and the AAD.
            byte[] senderNonceBytesTrial = Utils.DecodeBase64ToBytes(responseBongleanoncewellnes);
            // XOR the two nonces
            byte[] xoredResult = Utils.CalculateXorOfBytes(receiverNonceBytesTrial, senderNonceBytesTrial);
            // IV: last 12 bytes of the XOR result
            byte[] iv = xoredResult.Skip(xoredResult.Length - 12).Take(12).ToArray();
            // AAD: first 20 bytes of the XOR result
            byte[] aadBytesTrial = xoredResult.Take(20).ToArray();
            // Worked example: for a 32-byte XOR result, the IV is bytes 20 to 31 and the AAD is
            // bytes 0 to 19, so the two do not overlap. If the result were shorter than 12 bytes,
            // Skip would get a negative count, skip nothing, and the IV would be the whole result.
            string encryptedData;
           
            // Encrypt takes our freshly generated private key and the other party's public key
            // from the upload's field, along with the IV and AAD derived above. A new key pair and nonce are
            // made on every call, so every call gives different ciphertext for the same bundle.
            encryptedData = Encrypt(iv, aadBytesTrial, senderPrivateKeyTrial, pubkeywellenss, data);
            //write the encrypted record in a field
            finalencryptionrecord = encryptedData;
        }
     
    }
}
