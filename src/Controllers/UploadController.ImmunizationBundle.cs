/*
 * Builds a FHIR document Bundle for one visit's vaccinations and leaves it encrypted in a
 * controller field. ImmunizationnewBundale reads the visit, patient and facility details and then
 * the vaccine billing rows over one SQL connection. It turns them into Patient, Practitioner,
 * Organization, Encounter and up to five Immunization resources, and attaches the visit's PDF
 * through a DocumentReference, generating and storing that PDF first when no row holds one. A
 * Composition pointing at these entries is put at the head of the Bundle, which is then serialized
 * to JSON and encrypted with a fresh key pair and nonce. Input and results pass only through
 * fields of the partial class, so those fields must be set before the call and read after it.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Serialization;
using System.Web;
using WebApplication1.Models;


namespace WebApplication1.Controllers
{
    public partial class UploadController : Controller
    {



        /// <summary>
        /// Takes no arguments and returns nothing: the visit key comes from
        /// finalpatientmasterautoiddeta and the receiver's values from two other fields, and the
        /// encrypted bundle, public key and nonce are written back to fields. Failures in the
        /// database steps are swallowed, but an exception from the date parse, the base64 decode or
        /// the key and encryption calls is not caught here and reaches the caller.
        /// </summary>
        public void ImmunizationnewBundale()
        {

            // Holds base64 PDF text: either the value stored on the last vaccine row or the
            // freshly generated one, decoded later into the DocumentReference attachment.
            string pdfbyte = "";

            // The using declaration disposes the connection when the method returns, so both
            // queries and the update below share this one connection.
            string connection = _configuration.GetConnectionString("DatabaseConnection");
           
            using SqlConnection connect = new SqlConnection(connection);
          
           
    DataSet ds = new DataSet();
    DataSet ds1 = new DataSet();
            string mentionfinding = "None";
            string diffidences = "None";
            string impressiones = "";
            string finaloutcomes = "FinalFinding";
            Guid newGuid = Guid.NewGuid();
            string Address;
            string bundleguid = "";
            string patientguid = "";
            string practitionerguid = "";
            string organsiationguid = "";
            string encounterguid = "";
            string DiagnosticReportguid = "";
            string file = "";
            string proceduretguid = "Prpocesuree";
            string familyhisstoryguid;
            string Statusoffindings = "None";
            string evedinces = "None";
            string allergiintolerenaces = "None";
            string id = "";
            string masteidformdat = "";
            string qutionmestid = "";
            string lainumber = "";
            string fathername = "";
            string filee = "";
            string typss = "";
            string sgs = "";
            string imaging = "";
            string organizationname = "";
            string namepatient = "";
            string sexpatient = "";
            string dateonly = "";

            string birthdayphrpatient = "";
            string mobophrpatientnumber = "";



            // Each resource gets its own new GUID string, which is both its Id and, behind
            // urn:uuid:, its FullUrl in the Bundle; references between entries use that FullUrl
            // form so they resolve inside the Bundle.
            newGuid = Guid.NewGuid();
            bundleguid = newGuid.ToString();

            newGuid = Guid.NewGuid();
            patientguid = newGuid.ToString();




            newGuid = Guid.NewGuid();
            organsiationguid = newGuid.ToString();


            newGuid = Guid.NewGuid();
            encounterguid = newGuid.ToString();
            newGuid = Guid.NewGuid();
            DiagnosticReportguid = newGuid.ToString();
            newGuid = Guid.NewGuid();
            proceduretguid = newGuid.ToString();

            newGuid = Guid.NewGuid();
            familyhisstoryguid = newGuid.ToString();
            newGuid = Guid.NewGuid();
            Statusoffindings = newGuid.ToString();
            newGuid = Guid.NewGuid();
            evedinces = newGuid.ToString();
            newGuid = Guid.NewGuid();
            allergiintolerenaces = newGuid.ToString();


            // The visit key comes from a controller field and is the @id value for both queries,
            // so that field must be set before this method runs.
            id = finalpatientmasterautoiddeta.ToString();
            masteidformdat = "";
            qutionmestid = "";
            typss = "";
            lainumber = "";
            fathername = "";
            filee = "";
            file = "";
            sgs = "";
            imaging = "";
            organizationname = "";
            namepatient = "";
            sexpatient = "";
            dateonly = "";

            birthdayphrpatient = "";
            mobophrpatientnumber = "";


            masteidformdat = "";

            string rt1cy = "";

            rt1cy = "";

            try

            {
                // Reads the visit's patient, date and lab details by joining reception, its detail
                // rows, OPD billing and lab profile, skipping detail rows whose remark is IPD.
                // Only the first returned row is used, so when the join matches several rows the
                // others are ignored.
                rt1cy = "select t1.[20newrecord1],  t3.Lab_name, FORMAT(t1.Currentdate,'yyyy-MM-dd') as 'date',FORMAT(t.checkdate,'yyyy-MM-dd') as 'birthday',t1.goudno as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  inner join tbllab_profile t3 on (t1.Statusdepartment=t3.Statusofdepartment)  where  (t1.remark!='IPD')  and t1.[20newrecord5]=@id";
                DataSet dms = new DataSet();

                // The connection is opened only when closed because the same connection serves
                // several commands in this method and may already be open here.
                if (connect.State == System.Data.ConnectionState.Closed)
                {
                    connect.Open();
                }
                SqlCommand cmd = new SqlCommand(rt1cy, connect);
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataAdapter ada = new SqlDataAdapter(cmd);
                ada.Fill(dms);
                if (dms != null)
                {
                    // With no matching row every value below stays an empty string; the visit date
                    // then has no day part and the exact parse further down throws.
                    if (dms.Tables[0].Rows.Count != 0)
                    {



                        // PatientID is the detail row key; it names the row whose stored PDF is
                        // updated later and is what the PDF generator receives.
                        masteidformdat = dms.Tables[0].Rows[0]["PatientID"].ToString();
                        qutionmestid = dms.Tables[0].Rows[0]["20newrecord1"].ToString();
                        lainumber = "";
                        organizationname = dms.Tables[0].Rows[0]["Lab_name"].ToString();
                        namepatient = dms.Tables[0].Rows[0]["Patientname1"].ToString();
                        sexpatient = dms.Tables[0].Rows[0]["Sex"].ToString();
                        // The date and birthday columns arrive as yyyy-MM-dd text formatted by
                        // SQL, the form the timestamp handling below relies on.
                        dateonly = dms.Tables[0].Rows[0]["date"].ToString();
                        birthdayphrpatient = dms.Tables[0].Rows[0]["birthday"].ToString();

                        mobophrpatientnumber = dms.Tables[0].Rows[0]["phno"].ToString();
                    }


                }
            }
            catch
            { }




            // Declared outside the try because the vaccine rows are read again long after this
            // block.
            DataSet dms11 = new DataSet();

            try
            {

                // Lists the vaccine charges billed on this visit: billing details of type SV
                // joined to the charge master for name, category and type columns, and to the
                // reception detail row for the stored PDF in vacinationbyte. Each returned row
                // becomes one Immunization below.
                rt1cy = "select t2.Subcategory,t2.chargname,t2.types,t2.secondstatus,t2.status5,t3.vacinationbyte,t1.status2n from tblopdbilling t inner join tblopdbillingdetails t1 on (t.id=t1.opdmasteid) inner join tblchargmaster t2 on (t1.testid=t2.id) inner join tblreception_detail t3 on (t1.patienthid=t3.rep_detailid) where t1.type='SV' and t3.[20newrecord5]=@id";
                if (connect.State == System.Data.ConnectionState.Closed)
                {
                    connect.Open();
                }
                SqlCommand cmd = new SqlCommand(rt1cy, connect);
                cmd.Parameters.AddWithValue("@id", id);
                SqlDataAdapter ada = new SqlDataAdapter(cmd);
                ada.Fill(dms11);




                if (dms11 != null)
                {
                    if (dms11.Tables[0].Rows.Count != 0)
                    {
                        int ju = dms11.Tables[0].Rows.Count;
                    }
                }
            }
            catch
            { }








            // A full UTC timestamp of the moment of building; it becomes the Composition date and
            // the attachment creation time.
            string date = "";
            DateTime jdatetime = DateTime.UtcNow;

            date = jdatetime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

            string Timeoto2 = "";
            DateTime jdatetimee = DateTime.UtcNow;

            // The visit date from SQL gains the current UTC time of day, so a yyyy-MM-dd value
            // followed by a THH:mm:ss.fffZ part gives text matching formatdayr exactly; the
            // Encounter start, each Immunization occurrence and the meta timestamps all come from
            // this combined value.
            Timeoto2 = jdatetimee.ToString("THH:mm:ss.fffZ");
            string dtenndate1 = dateonly + Timeoto2;
            dateonly = dtenndate1;



            DateTime jdatetimed = DateTime.UtcNow;

            // Today's UTC date in yyyy-MM-dd form, used as each Immunization's expiration date.
            string profilefhirdate = jdatetimed.ToString("yyyy-MM-dd");
            fathername = "";
            file = "";
            filee = "";
            typss = "";
            newGuid = Guid.NewGuid();
            // These variables are reset to fresh GUIDs here; fathername in particular becomes the
            // Practitioner id below, not a name read from the database.
            lainumber = newGuid.ToString();
            newGuid = Guid.NewGuid();
            fathername = newGuid.ToString();
            newGuid = Guid.NewGuid();
            file = newGuid.ToString();
            newGuid = Guid.NewGuid();
            filee = newGuid.ToString();
            newGuid = Guid.NewGuid();
            typss = newGuid.ToString();
            string gendderpat = sexpatient;
            AdministrativeGender administrativeGender;

            // Matching ignores case, so a Sex value of male or MALE maps to the Male member; when
            // no member name matches, TryParse returns false, the out value is left at the enum's
            // zero value, and that value still goes into the Patient.
            Enum.TryParse(gendderpat, true, out administrativeGender);

            string itemnstatus15 = "Completed";
            Hl7.Fhir.Model.RequestStatus itemstatus15;
            // Enum.Parse with ignoreCase resolves the constant text to the member of that name and
            // would throw only if no member matched.
            itemstatus15 = (Hl7.Fhir.Model.RequestStatus)Enum.Parse(typeof(Hl7.Fhir.Model.RequestStatus), itemnstatus15, true);

 
      
            string analysisdateeee = dateonly;

            string items15 = "OriginalOrder";
            Hl7.Fhir.Model.RequestIntent items45;
            items45 = (Hl7.Fhir.Model.RequestIntent)Enum.Parse(typeof(Hl7.Fhir.Model.RequestIntent), items15, true);


            // The exact layout the visit timestamp must have; T and Z are literal characters in
            // this pattern, so the trailing Z is matched, not read as an offset.
            string formatdayr = "yyyy-MM-ddTHH:mm:ss.fffZ";



                // A Document-type Bundle; its first entry must be the Composition, which is why
                // the Composition is built last and inserted at index zero.
                Bundle myBundle = new Bundle
            {
                Id = bundleguid.ToString(), // Generate a unique Bundle ID
                Type = Bundle.BundleType.Document,
              
            };
            myBundle.Meta = new()
            {
                Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentBundle" }
            };
            // Parses the combined visit timestamp with the invariant culture; text not matching
            // formatdayr throws FormatException, and nothing in this method catches it.
            DateTimeOffset oDateWithLastUpdated = DateTimeOffset.ParseExact(analysisdateeee, formatdayr, System.Globalization.CultureInfo.InvariantCulture);
            Resource resourceToAdd4;

            // The Patient carries only the name text, home phone, gender and the SQL-formatted
            // birth date from the first query, with the visit timestamp as LastUpdated.
            resourceToAdd4 = new Patient
            {
                Id = patientguid.ToString(),
                Meta = new()
                {
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Patient" },
                    LastUpdated = oDateWithLastUpdated
                },
                Name = new List<HumanName>
                {
                    new HumanName
                    {
                        
                        Text =namepatient.ToString()
                    }
                },
                Telecom = new List<ContactPoint>
                {
                    new ContactPoint(ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Home, mobophrpatientnumber.ToString())
                },
                Gender = administrativeGender,
                
                BirthDate = birthdayphrpatient.ToString(),

            };
            // Entries are added in this order: Patient, Practitioner, Organization, Encounter, the
            // Immunizations, then the DocumentReference; the Composition later goes in front of
            // all of them.
            myBundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = $"urn:uuid:{patientguid}",
                Resource = resourceToAdd4
            });

            // The Practitioner id is the GUID placed in fathername above, and the same value is
            // used by each Immunization performer and by the Composition author.
            string practitionerguidd = fathername.ToString();
            Resource resourceToAdd5;
            resourceToAdd5 = new Practitioner
            {
                Id = practitionerguidd, // Specify the unique ID
                Meta = new()
                {
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Practitioner" }
                },

                Name = new List<HumanName>
                {
                    new HumanName
                    {
                        
                        // The practitioner name text is the 20newrecord1 column of the first
                        // query.
                        Text = qutionmestid.ToString()
                    }
                }
            };
            myBundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = $"urn:uuid:{practitionerguidd}", // Reference the specific ID
                Resource = resourceToAdd5
            });

            string gjhh = organsiationguid.ToString();
            Resource resourceToAdd6;
            // The Organization name is the lab name from the first query, while both telecom
            // entries are fixed literals rather than database values.
            resourceToAdd6 = new Organization
            {
                Id = gjhh, // Specify the unique ID
                Meta = new()
                {
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Organization" }
                },

                Name = organizationname.ToString(),
                Telecom = new List<ContactPoint>
                {
                    new ContactPoint(ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Work, "+91 000 0000 0000"),
                    new ContactPoint(ContactPoint.ContactPointSystem.Email, ContactPoint.ContactPointUse.Work, "contact@facility.example")
                }
            };
            myBundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = $"urn:uuid:{gjhh}", // Reference the specific ID
                Resource = resourceToAdd6
            });
            // The Encounter gets its own GUID here; yguididocumentnote is the value the
            // Immunizations and the Composition reference as the encounter.
            newGuid = Guid.NewGuid();
            string yguididocumentnote = newGuid.ToString();
            Resource resourceToAdd7;
            // The Encounter is fixed as finished and ambulatory; its start is the combined visit
            // timestamp, while its LastUpdated keeps only the date part of the parsed value,
            // dropping the time of day.
            resourceToAdd7 = new Hl7.Fhir.Model.Encounter
            {
                Id = yguididocumentnote,
                Meta = new()
                {
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Encounter" },
                    LastUpdated = new DateTimeOffset(oDateWithLastUpdated.Date)

                },

                Status = Hl7.Fhir.Model.Encounter.EncounterStatus.Finished,
                Class = new Hl7.Fhir.Model.Coding("http://terminology.hl7.org/CodeSystem/v3-ActCode", "AMB", "Ambulatory-Walkable Outpatient Encounter"),

                Subject = new Hl7.Fhir.Model.ResourceReference($"urn:uuid:{patientguid}", "Patient"),
                Period = new Hl7.Fhir.Model.Period
                {

                    Start = dateonly
                },
            };
            myBundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = $"urn:uuid:{yguididocumentnote.ToString()}",
                Resource = resourceToAdd7
            });
            // References for the Composition's Immunizations section; the list starts empty and
            // stays empty unless the vaccine query returned one to five rows.
            List<Hl7.Fhir.Model.ResourceReference> GPconditions = new List<ResourceReference>();

            string typesresult = "";
            string uuid = "";
            string uuid1 = "";
            string uuid2 = "";
            string uuid3 = "";
            string uuid4 = "";
            int ccount = 0;
            string tt = "";
            string uu = "";
            string vv = "";
            string ww = "";
            string rtc = "";

            // The row count chooses how many references go into the Composition; if the vaccine
            // query failed before Fill added a table, Tables[0] does not exist and this line
            // throws.
            ccount = dms11.Tables[0].Rows.Count;
            Immunization aa = new Immunization();
            Immunization bb = new Immunization();
            Immunization cb = new Immunization();
            Immunization db = new Immunization();
            Immunization ee = new Immunization();
            // Five Immunization ids are made up front so the Composition's references can be built
            // before the resources; the loop gives row 0 uuid, row 1 uuid1 and so on, in the same
            // order the reference lists use.
            newGuid = Guid.NewGuid();
            uuid = newGuid.ToString();
            newGuid = Guid.NewGuid();
            uuid1 = newGuid.ToString();
            newGuid = Guid.NewGuid();
            uuid2 = newGuid.ToString();
            newGuid = Guid.NewGuid();
            uuid3 = newGuid.ToString();
            newGuid = Guid.NewGuid();
            uuid4 = newGuid.ToString();

            // Each branch lists exactly the first ccount ids; for example three rows give
            // references to uuid, uuid1 and uuid2, and the loop then creates aa, bb and cb with
            // those same ids. A count above five matches no branch and leaves the list empty.
            if (ccount==1)
            {
                GPconditions = new List<ResourceReference>
                {
                    new ResourceReference("urn:uuid:"+uuid.ToString())

                };

            }
            else if (ccount == 2)
            {
                GPconditions = new List<ResourceReference>
                {
                    new ResourceReference("urn:uuid:"+uuid.ToString()),
                    new ResourceReference("urn:uuid:"+uuid1.ToString())

                };

            }
            else if (ccount == 3)
            {
                GPconditions = new List<ResourceReference>
                {
                    new ResourceReference("urn:uuid:"+uuid.ToString()),
                    new ResourceReference("urn:uuid:"+uuid1.ToString()),
                    new ResourceReference("urn:uuid:"+uuid2.ToString())

                };

            }
            else if (ccount == 4)
            {
                GPconditions = new List<ResourceReference>
                {
                    new ResourceReference("urn:uuid:"+uuid.ToString()),
                    new ResourceReference("urn:uuid:"+uuid1.ToString()),
                    new ResourceReference("urn:uuid:"+uuid2.ToString()),

                     new ResourceReference("urn:uuid:"+uuid3.ToString())

                };

            }
            else if (ccount == 5)
            {
                GPconditions = new List<ResourceReference>
                {
                    new ResourceReference("urn:uuid:"+uuid.ToString()),
                    new ResourceReference("urn:uuid:"+uuid1.ToString()),
                    new ResourceReference("urn:uuid:"+uuid2.ToString()),

                     new ResourceReference("urn:uuid:"+uuid3.ToString()),
                     new ResourceReference("urn:uuid:"+uuid4.ToString())


                };

            }

            // Walks every vaccine row, but only indexes 0 to 4 have a branch below, so with six or
            // more rows the extra rows add no entry.
            for (int i = 0; i < dms11.Tables[0].Rows.Count; i++)
            {
                pdfbyte = dms11.Tables[0].Rows[i]["vacinationbyte"].ToString();
                tt = dms11.Tables[0].Rows[i]["Subcategory"].ToString();
                uu = dms11.Tables[0].Rows[i]["chargname"].ToString();
                vv = dms11.Tables[0].Rows[i]["types"].ToString();

                // status2n supplies the dose amount, the dose unit text and, as a whole number,
                // the dose number.
                ww = dms11.Tables[0].Rows[i]["status2n"].ToString();
                rtc = dms11.Tables[0].Rows[i]["status2n"].ToString();
                int jjnt = 0;
                decimal jjh = 0;
                // The decimal conversion runs first, so a value of 3 gives 3 for both, 2.5 gives a
                // decimal of 2.5 while ToInt32 throws and the dose number stays 0, and empty or
                // non-numeric text leaves both at 0; the exception is swallowed in each case.
                try
                {
                    jjh = System.Convert.ToDecimal(ww);
                    jjnt = System.Convert.ToInt32(ww);
                }
                catch
                {

                }
                // The five branches build the same Immunization and differ only in the id and the
                // variable that holds the resource; the branch for index 4 sets no Encounter.
                if(i==0)
                {
                    // Mapped per row: Subcategory to the vaccine text, chargname to the
                    // manufacturer display, types to the lot number, and status2n to dose quantity
                    // and dose number; patient, encounter and performer point at entries built
                    // above.
                    aa = new Immunization()
                    {
                        Id = uuid,
                        Status = Immunization.ImmunizationStatusCodes.Completed, // Specify the status of the immunization
                        VaccineCode = new CodeableConcept
                        {
                            Text = tt.ToString(),

                        },
                        Patient = new ResourceReference($"urn:uuid:{patientguid}"),
                         Encounter = new ResourceReference($"urn:uuid:{yguididocumentnote}"),
                        Occurrence = new FhirDateTime(dateonly),
                        PrimarySource = true,
                        LotNumber = vv.ToString(),
                        Manufacturer = new ResourceReference
                        {
                            Display = uu.ToString(),
                        },
                        ExpirationDate = profilefhirdate, // Specify the expiration date of the immunization
                        
                        DoseQuantity = new WebApplication1.Models.SimpleQuantity
                        {
                            Value = jjh, // Specify the quantity value
                            Unit = rtc.ToString(),     // Specify the unit of the quantity
                        },

                        Performer = new List<Immunization.PerformerComponent>
                        {
                            new Immunization.PerformerComponent
                            {
                                Actor = new ResourceReference($"urn:uuid:{practitionerguidd}"),
                        }
                        },
                        ProtocolApplied = new List<Immunization.ProtocolAppliedComponent>
                        {
                            new Immunization.ProtocolAppliedComponent
                            {
                                // PositiveInt wraps the whole-number dose parsed from status2n,
                                // which is 0 when that text did not parse as an integer.
                                DoseNumber = new PositiveInt(jjnt),
                                Series ="Routine Vaccination",

                            }
                        }
                    };
                    // The FullUrl uses the same uuid that GPconditions referenced for this
                    // position.
                    myBundle.Entry.Add(new Bundle.EntryComponent
                    {
                        FullUrl = $"urn:uuid:{uuid}", // Specify the unique ID
                        Resource = aa // Reference the specific ID
                    });

                }
                else if (i == 1)
                {
                    // Same mapping as the index 0 branch, with uuid1 as the id.
                    bb = new Immunization()
                    {
                        Id = uuid1,
                        Status = Immunization.ImmunizationStatusCodes.Completed, // Specify the status of the immunization
                        VaccineCode = new CodeableConcept
                        {
                            Text = tt.ToString(),

                        },
                        Patient = new ResourceReference($"urn:uuid:{patientguid}"),
                         Encounter = new ResourceReference($"urn:uuid:{yguididocumentnote}"),
                        Occurrence = new FhirDateTime(dateonly),
                        PrimarySource = true,
                        LotNumber = vv.ToString(),
                        Manufacturer = new ResourceReference
                        {
                            Display = uu.ToString(),
                        },
                        ExpirationDate = profilefhirdate, // Specify the expiration date of the immunization
                        
                        DoseQuantity = new WebApplication1.Models.SimpleQuantity
                        {
                            Value = jjh, // Specify the quantity value
                            Unit = rtc.ToString(),     // Specify the unit of the quantity
                        },

                        Performer = new List<Immunization.PerformerComponent>
                        {
                            new Immunization.PerformerComponent
                            {
                                Actor = new ResourceReference($"urn:uuid:{practitionerguidd}"),
                        }
                        },
                        ProtocolApplied = new List<Immunization.ProtocolAppliedComponent>
                        {
                            new Immunization.ProtocolAppliedComponent
                            {
                                DoseNumber = new PositiveInt(jjnt),
                                Series ="Routine Vaccination",

                            }
                        }
                    };
                    myBundle.Entry.Add(new Bundle.EntryComponent
                    {
                        FullUrl = $"urn:uuid:{uuid1}", // Specify the unique ID
                        Resource = bb // Reference the specific ID
                    });

                }
                else if (i == 2)
                {
                    // Same mapping as the index 0 branch, with uuid2 as the id.
                    cb = new Immunization()
                    {
                        Id = uuid2,
                        Status = Immunization.ImmunizationStatusCodes.Completed, // Specify the status of the immunization
                        VaccineCode = new CodeableConcept
                        {
                            Text = tt.ToString(),

                        },
                        Patient = new ResourceReference($"urn:uuid:{patientguid}"),
                         Encounter = new ResourceReference($"urn:uuid:{yguididocumentnote}"),
                        Occurrence = new FhirDateTime(dateonly),
                        PrimarySource = true,
                        LotNumber = vv.ToString(),
                        Manufacturer = new ResourceReference
                        {
                            Display = uu.ToString(),
                        },
                        ExpirationDate = profilefhirdate, // Specify the expiration date of the immunization
                        
                        DoseQuantity = new WebApplication1.Models.SimpleQuantity
                        {
                            Value = jjh, // Specify the quantity value
                            Unit = rtc.ToString(),     // Specify the unit of the quantity
                        },

                        Performer = new List<Immunization.PerformerComponent>
                        {
                            new Immunization.PerformerComponent
                            {
                                Actor = new ResourceReference($"urn:uuid:{practitionerguidd}"),
                        }
                        },
                        ProtocolApplied = new List<Immunization.ProtocolAppliedComponent>
                        {
                            new Immunization.ProtocolAppliedComponent
                            {
                                DoseNumber = new PositiveInt(jjnt),
                                Series ="Routine Vaccination",

                            }
                        }
                    };
                    myBundle.Entry.Add(new Bundle.EntryComponent
                    {
                        FullUrl = $"urn:uuid:{uuid2}", // Specify the unique ID
                        Resource = cb // Reference the specific ID
                    });

                }
                else if (i == 3)
                {
                    // Same mapping as the index 0 branch, with uuid3 as the id.
                    db = new Immunization()
                    {
                        Id = uuid3,
                        Status = Immunization.ImmunizationStatusCodes.Completed, // Specify the status of the immunization
                        VaccineCode = new CodeableConcept
                        {
                            Text = tt.ToString(),

                        },
                        Patient = new ResourceReference($"urn:uuid:{patientguid}"),
                         Encounter = new ResourceReference($"urn:uuid:{yguididocumentnote}"),
                        Occurrence = new FhirDateTime(dateonly),
                        PrimarySource = true,
                        LotNumber = vv.ToString(),
                        Manufacturer = new ResourceReference
                        {
                            Display = uu.ToString(),
                        },
                        ExpirationDate = profilefhirdate, // Specify the expiration date of the immunization
                        
                        DoseQuantity = new WebApplication1.Models.SimpleQuantity
                        {
                            Value = jjh, // Specify the quantity value
                            Unit = rtc.ToString(),     // Specify the unit of the quantity
                        },

                        Performer = new List<Immunization.PerformerComponent>
                        {
                            new Immunization.PerformerComponent
                            {
                                Actor = new ResourceReference($"urn:uuid:{practitionerguidd}"),
                        }
                        },
                        ProtocolApplied = new List<Immunization.ProtocolAppliedComponent>
                        {
                            new Immunization.ProtocolAppliedComponent
                            {
                                DoseNumber = new PositiveInt(jjnt),
                                Series ="Routine Vaccination",

                            }
                        }
                    };
                    myBundle.Entry.Add(new Bundle.EntryComponent
                    {
                        FullUrl = $"urn:uuid:{uuid3}", // Specify the unique ID
                        Resource = db // Reference the specific ID
                    });

                }
                else if (i == 4)
                {
                    // Same mapping as the index 0 branch, with uuid4 as the id.
                    ee = new Immunization()
                    {
                        Id = uuid4,
                        Status = Immunization.ImmunizationStatusCodes.Completed, // Specify the status of the immunization
                        VaccineCode = new CodeableConcept
                        {
                            Text = tt.ToString(),

                        },
                        Patient = new ResourceReference($"urn:uuid:{patientguid}"),
                        Occurrence = new FhirDateTime(dateonly),
                        PrimarySource = true,
                        LotNumber = vv.ToString(),
                        Manufacturer = new ResourceReference
                        {
                            Display = uu.ToString(),
                        },
                        ExpirationDate = profilefhirdate, // Specify the expiration date of the immunization
                        
                        DoseQuantity = new WebApplication1.Models.SimpleQuantity
                        {
                            Value = jjh, // Specify the quantity value
                            Unit = rtc.ToString(),     // Specify the unit of the quantity
                        },

                        Performer = new List<Immunization.PerformerComponent>
                        {
                            new Immunization.PerformerComponent
                            {
                                Actor = new ResourceReference($"urn:uuid:{practitionerguidd}"),
                        }
                        },
                        ProtocolApplied = new List<Immunization.ProtocolAppliedComponent>
                        {
                            new Immunization.ProtocolAppliedComponent
                            {
                                DoseNumber = new PositiveInt(jjnt),
                                Series ="Routine Vaccination",

                            }
                        }
                    };
                    myBundle.Entry.Add(new Bundle.EntryComponent
                    {
                        FullUrl = $"urn:uuid:{uuid4}", // Specify the unique ID
                        Resource = ee // Reference the specific ID
                    });

                }
            }
            // When no row carried a stored PDF, one is generated, read back from the field, and
            // written to the visit row so later calls reuse it. Only the value from the last
            // vaccine row decides this branch.
            if (pdfbyte == "" || pdfbyte == null)
            {


                // The field is cleared before generation so a failed generation does not
                // reuse bytes from an earlier visit in the update below.
                pdfbytefepriscriptionrecorfdFinalpdfonle = "";


                try
                {
                    // The generator reads the visit row id; its failure is swallowed, and the
                    // result is then taken from the field below.
                    OPDwellnesspdfbyteforsavintOPDImmunizationPriscription(masteidformdat);
                }
                catch
                { }







                // If generation failed, the field still holds the empty string set above, so
                // pdfbyte is empty and that empty value is what the update writes.
                pdfbyte = pdfbytefepriscriptionrecorfdFinalpdfonle;
                try
                {
                    // Stores the PDF text on the detail row found by the first query, so the next
                    // build for this visit takes the else branch instead of generating again.
                    string rsltp = "Update tblreception_detail set vacinationbyte=@vacinationbyte where rep_detailid=@rep_detailid";
                    SqlCommand cmd = new SqlCommand(rsltp, connect);
                    cmd.Parameters.AddWithValue("@vacinationbyte", pdfbyte ?? "");
                    cmd.Parameters.AddWithValue("@rep_detailid", masteidformdat);
                    if (connect.State == System.Data.ConnectionState.Closed)
                    {
                        connect.Open();
                    }
                    cmd.ExecuteNonQuery();
                    // Nothing after this point uses the connection, and the using declaration
                    // still disposes it when the method ends.
                    connect.Close();
                }
                catch
                { }
            }
            else
            {
                // The stored PDF is copied into the same field the generation path fills,
                // so code reading that field sees this visit's PDF either way.
                pdfbytefepriscriptionrecorfdFinalpdfonle = pdfbyte;

            }



                // The DocumentReference id is the GUID held in proceduretguid, which the
                // Composition's second section references.
                DocumentReference documentReference = new DocumentReference
                {
                    Id = proceduretguid,
                    Meta = new()
                    {
                        Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentReference" }
                    },
                    Status = DocumentReferenceStatus.Current,
                    Type = new CodeableConcept("http://snomed.info/sct", "371530004", "Immunization Record"),
                    Subject = new ResourceReference($"urn:uuid:{patientguid}", "Patient"), // Reference to the subject (e.g., Patient)
                    Content = new List<DocumentReference.ContentComponent>
                    {
                        new DocumentReference.ContentComponent
                        {
                            // pdfbyte must be base64 text: anything else makes FromBase64String
                            // throw FormatException and a null value throws ArgumentNullException,
                            // neither caught here, so no encrypted bundle is produced for the
                            // visit.
                            Attachment = new Attachment
                            {
                                ContentType = "application/pdf",
                                Language = "en-IN",
                                Data = Convert.FromBase64String(pdfbyte), // PDF data in base64
                                Title = "ImmunizationRecord", // Title of the PDF document
                                Creation = date.ToString()
                            }
                        }
                    }

                };
                myBundle.Entry.Add(new Bundle.EntryComponent
                {
                    FullUrl = $"urn:uuid:{proceduretguid.ToString()}",
                    Resource = documentReference
                });
                // The placeholder text is replaced at once by a new GUID, which becomes the
                // Composition id and FullUrl.
                string ddpct1 = "finaldiagnosticreport";
                newGuid = Guid.NewGuid();
                ddpct1 = newGuid.ToString();
                Resource resourceToAdd16;
                // The Composition ties the document together: author is the Practitioner,
                // custodian the Organization, subject the Patient and encounter the Encounter,
                // each with display text from the first query where one exists. Its first section
                // lists the Immunizations through GPconditions and its second the
                // DocumentReference.
                resourceToAdd16 = new Hl7.Fhir.Model.Composition
                {
                    Id = ddpct1,
                    Meta = new()
                    {
                        Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ImmunizationRecord" },
                        VersionId = "1",
                        LastUpdated = new DateTimeOffset(oDateWithLastUpdated.Date)

                    },


                    Status = Hl7.Fhir.Model.CompositionStatus.Final,
                    Title = "Immunization Record",
                    Date = date,

                    Author = new List<ResourceReference>
                    {
                        new ResourceReference($"urn:uuid:{practitionerguidd}",qutionmestid.ToString()) // Reference to the author entity (e.g., Practitioner)
                    },
                    Custodian = new ResourceReference($"urn:uuid:{gjhh}", organizationname.ToString()), // Reference to the custodian entity (e.g., Organization)
                    Type = new CodeableConcept("http://snomed.info/sct", "17021000", "Immunization record"), 
                    Subject = new ResourceReference($"urn:uuid:{patientguid}", namepatient.ToString()), // Reference to the patient entity
                    Encounter = new ResourceReference($"urn:uuid:{yguididocumentnote}", "Encounter"), // Reference to the encounter entity
                    Section = new List<Composition.SectionComponent>
                    {
                        new Composition.SectionComponent
                        {
                            Title = "Immunizations",
                            Code = new CodeableConcept("http://snomed.info/sct", "422843007", "Medical record"), 
                            
                            Entry = GPconditions
                        },
                         new Composition.SectionComponent
                        {
                            Title = "Document Reference",
                            Code = new CodeableConcept("http://snomed.info/sct", "371530004", "Clinical consultation report"),
                            Entry = new List<ResourceReference>
                            {

                                new ResourceReference($"urn:uuid:{proceduretguid.ToString()}", "DocumentReference")
                            }
                        }
                    }
                };

                // Insert at index zero rather than Add puts the Composition ahead of every entry
                // already added, as a document Bundle requires.
                myBundle.Entry.Insert(0, new Bundle.EntryComponent
                {

                    FullUrl = $"urn:uuid:{ddpct1}",
                    Resource = resourceToAdd16
                });


                // Serializes the finished Bundle, Composition first, to JSON text.
                FhirJsonSerializer lrggs = new FhirJsonSerializer();
                string jsonString64cuillaywew = lrggs.SerializeToString(myBundle);
                // The serialized bundle JSON is kept in a field and then read back as the plaintext
                // that gets encrypted.
                encryptionrecrodfrombundales = jsonString64cuillaywew;
                // reciverex is a base64 value later XORed with this run's nonce, and upplublic
                // goes to Encrypt as the other party's public key; both come from fields that must
                // be set before the call.
                string reciverex = receivephrbundaleReceivnnonceapiworkglobal;
                string upplublic = receivephrbundalereceivepublkicapiworkglobal;

                // A new key pair is made on every call, so each bundle is encrypted under a
                // different key and the published public key changes with it.
                AsymmetricCipherKeyPair key1 = GenerateKeyPair();

                string privateKeyBase64 = GetEncodedPrivateKeyAsBase64Str(key1.Private);
                string publicKeyBase64 = GetEncodedPublicKeyAsBase64Str(key1.Public);
                // The X.509-encoded public key is the form published below, while the base64
                // private key is what Encrypt receives.
                string x509PublicKeyBase64 = GetX509EncodedPublicKeyAsBase64Str(key1.Public);

                // The nonce is new on each call and serves both in the XOR below and as the
                // published nonce.
                string nonceBase64 = GenerateBase64Nonce();
                string datza = encryptionrecrodfrombundales;





                string base64Nonce = "";
                string verifierPrivateKey = "";

                base64Nonce = nonceBase64.ToString();
                verifierPrivateKey = privateKeyBase64.ToString();


                // The X.509 public key and nonce are published through fields so the response to
                // the network can carry them; the receiver needs both to derive the same shared
                // key and IV, so they must come from this same key pair and nonce.
                x5009publickeyusedforsendrecrodphr = x509PublicKeyBase64.ToString();
                noncepublickeyusedforsendrecrodphr = nonceBase64.ToString();

                // Both base64 values are decoded and XORed byte by byte into one array, from which
                // the two slices passed to Encrypt are cut.
                var byte2 = Utils.CalculateXorOfBytes(Utils.DecodeBase64ToBytes(base64Nonce), Utils.DecodeBase64ToBytes(reciverex));

                // vvf is the last 12 bytes and vvs the first 20; if the XOR result is 32 bytes
                // long, vvf covers bytes 20 to 31 and vvs bytes 0 to 19, so the slices do not
                // overlap.
                byte[] vvf = byte2.Skip(byte2.Length - 12).Take(12).ToArray();
                byte[] vvs = byte2.Take(20).ToArray();
                // The bundle is encrypted with this run's private key, the receiver's public key,
                // and the derived IV and salt; the result is left in a field for the caller.
                var final = Encrypt(vvf, vvs, verifierPrivateKey, upplublic, datza.ToString());
                // Callers read finalencryptionrecord together with the public key and nonce fields
                // set above; the plain JSON also remains in encryptionrecrodfrombundales.
                finalencryptionrecord = final;

        }


 
    }

}
