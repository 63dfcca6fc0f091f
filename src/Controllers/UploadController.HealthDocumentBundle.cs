/*
 * Builds a FHIR document bundle for one patient's uploaded health document and encrypts it for
 * sending. The method reads patient and lab details by the patient key in the
 * finalpatientmasterautoiddeta field. It stitches that patient's uploaded images side by side with
 * CombineImagesFromBytes, turns the result into a PDF and embeds it as base64 in a
 * DocumentReference. Patient, Practitioner, Organization, Encounter and DocumentReference entries
 * are linked by fresh urn:uuid references from a Composition placed first. The serialized JSON is
 * then encrypted using a new key pair and the peer's nonce and public key, which must already be
 * in the receive fields; results land in instance fields, not a return value.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using Hl7.Fhir.Serialization;
using Hl7.Fhir.Specification;
using HtmltoPDF;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using System;
using System.Collections.Generic;
using System.Data;
using SkiaSharp;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Policy;
using WebApplication1.Models;
using static WebApplication1.Controllers.HomeController;
using Patient = Hl7.Fhir.Model.Patient;
namespace WebApplication1.Controllers
{
    public partial class UploadController : Controller
    {
        /// <summary>
        /// Works only by side effect: it leaves the serialized bundle in
        /// encryptionrecrodfrombundales, the key and nonce to send in the two send fields, and the
        /// ciphertext in finalencryptionrecord. Database failures are swallowed, so missing data
        /// shows up as empty strings in the resources rather than as an error. Failures from the
        /// date parse onward are not caught and propagate to the caller.
        /// </summary>
        public void HealthDocumentRecordnewBundale()
        {
          
            string wellnessdocumentfilebay = "";
            string connectionstring = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection conn = new SqlConnection(connectionstring);
            DataSet ds = new DataSet();
            DataSet organizationds = new DataSet();
            string contactnumberfordoctor = "None";
            string emailfordoctor = "None";
            string practioncordidph = "";
            string compositionSectionTitle = "FinalFinding";
            string practitionerID = "";
            string prctioncordname = "Prpocesuree";
            string practitionerName = "";
            string organizationcontanc1 = "None";
            string organizationcontanc2 = "None";
            string organizationcontanc3 = "None";
            string organizationID = "";
            string organizationTelecomEmail2 = "";
            string organizationName = "";
            string organizationTelecom1 = "";
            string organizationTelecom2 = "";
            string organizationTelecom3 = "";
            string labname = "";
            string patientName = "";
            string patientGender = "";
            string Issuedate = "";
            string patientbirthday = "";
            string phonopdbilling = "";
            string abhaaddrestopatientregistration = "";
            string laborenotnameandnumberwithpdf = "";
            string patineyName = "";
            string birthdayofpatirnt = "";
            string patientphnonenumber = "";


            // Each call draws new random GUIDs for the resource ids, so two bundles built for the
            // same patient share no resource ids.
            Guid mynewguidffrompatientmasterauto = Guid.NewGuid();
            string encountIdUuid3 = mynewguidffrompatientmasterauto.ToString();
            Guid mynewguidffrompatientmasterautoo = Guid.NewGuid();
            string patientIdUuid = mynewguidffrompatientmasterautoo.ToString();
            Guid mynewguidffrompatientmasterautoo1 = Guid.NewGuid();
            string organizationID1 = mynewguidffrompatientmasterautoo1.ToString();
            Guid mynewguidffrompatientmasterautoo2 = Guid.NewGuid();
            string compositionSectionCode1 = mynewguidffrompatientmasterautoo2.ToString();
            Guid mynewguidffrompatientmasterautoo3 = Guid.NewGuid();
            string practitionerID1 = mynewguidffrompatientmasterautoo3.ToString();
            Guid mynewguidffrompatientmasterautoo4 = Guid.NewGuid();
            string compositionId1 = mynewguidffrompatientmasterautoo4.ToString();
            Guid mynewguidffrompatientmasterautoo5 = Guid.NewGuid();
            string documentFile = mynewguidffrompatientmasterautoo5.ToString();
            Guid mynewguidffrompatientmasterautoo6 = Guid.NewGuid();
            string documentreferenceidfornew1 = mynewguidffrompatientmasterautoo6.ToString();
            Guid mynewguidffrompatientmasterautoo56 = Guid.NewGuid();
            string documentreferenceidfornew = mynewguidffrompatientmasterautoo56.ToString();
            Guid mynewguidffrompatientmasterautoo7 = Guid.NewGuid();
            string patientacountidfornew = mynewguidffrompatientmasterautoo7.ToString();
            // The patient key comes from the finalpatientmasterautoiddeta field, which must be set
            // before the call; both queries filter on it.
            string patitnetregistrationid1 = this.finalpatientmasterautoiddeta.ToString();
            string wellnesspdfbytr1 = "";
            try
            {


                DataSet fullname2 = new DataSet();
                string ptcountrecord2 = "";
                // Joins reception, its detail, OPD billing, lab profile and uploaded documents,
                // and excludes detail rows whose remark is IPD. Dates come back as yyyy-MM-dd
                // strings, the form the issue date and birth date handling below relies on.
                ptcountrecord2 = "select  t1.[20newrecord1],t4.pdfbyte, t4.Data as 'wellnestpdfbyte', t3.Lab_name, FORMAT(t1.Currentdate,'yyyy-MM-dd') as 'date',FORMAT(t.checkdate,'yyyy-MM-dd') as 'birthday',t1.goudno as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID',t2.id,t2.totalbalance as 'Due' " +

                                   "from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)   " +
 "inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  inner join tbllab_profile t3 on (t1.Statusdepartment=t3.Statusofdepartment)  inner join tblpatientdocumentuploadforamdb t4 on (t1.rep_detailid=t4.patientautoid)   " +
 "where  (t1.remark!='IPD') and t1.[20newrecord5]=@patientid";



                // The connection is opened here and stays open for both queries and the reader;
                // the using declaration closes it when the method exits.
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();

                }

                SqlCommand cmd2 = new SqlCommand(ptcountrecord2, conn);
                cmd2.Parameters.AddWithValue("@patientid", patitnetregistrationid1);
                SqlDataAdapter da2 = new SqlDataAdapter(cmd2);
                da2.Fill(fullname2);

                if (fullname2 != null)
                {
                    // Only the first row is read, so extra matches from the join are ignored; with
                    // no rows every field keeps its empty default.
                    if (fullname2.Tables[0].Rows.Count > 0)
                    {


                        // The inner catch discards a missing column or conversion error, so fields
                        // read before the failure keep their values and later ones stay empty.
                        try
                        {
                            abhaaddrestopatientregistration = fullname2.Tables[0].Rows[0]["20newrecord1"].ToString();
                            // pdfbyte is a fallback for the PDF data: it is replaced when the
                            // image-to-PDF step below succeeds and kept when that step throws.
                            wellnesspdfbytr1 = fullname2.Tables[0].Rows[0]["pdfbyte"].ToString();
                            laborenotnameandnumberwithpdf = fullname2.Tables[0].Rows[0]["Lab_name"].ToString();
                            patineyName = fullname2.Tables[0].Rows[0]["Patientname1"].ToString();

                            patientGender = fullname2.Tables[0].Rows[0]["Sex"].ToString();

                            // Holds only the date; the current UTC time of day is appended later
                            // before it is parsed as the bundle timestamp.
                            Issuedate = fullname2.Tables[0].Rows[0]["date"].ToString();
                            birthdayofpatirnt = fullname2.Tables[0].Rows[0]["birthday"].ToString();
                            patientphnonenumber = fullname2.Tables[0].Rows[0]["phno"].ToString();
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
            // Collects the raw upload bytes in the order the reader returns them, which is the
            // left-to-right order in the stitched image.
            List<byte[]> imageBytesList = new List<byte[]>();
            try
            {
                DataSet fullname3 = new DataSet();
                // Selects every upload row for the same patient key, but only the Data column is
                // used.
                var ptcountrecord3 = "select Data,ContentType,Name from [tblpatientdocumentuploadforamdb] " + "where patientid=@patientid";
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();

                }
                SqlCommand cmd3 = new SqlCommand(ptcountrecord3, conn);
                cmd3.Parameters.AddWithValue("@patientid", patitnetregistrationid1);
                SqlDataAdapter da3 = new SqlDataAdapter(cmd3);
                da3.Fill(fullname3);
                if (fullname3 != null)
                {
                    // The fill only shows that rows exist; the same command is then run a second
                    // time as a reader to pull the byte arrays, which works because the connection
                    // is still open.
                    if (fullname3.Tables[0].Rows.Count > 0)
                    {
                        using (SqlDataReader reader = cmd3.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A NULL Data value makes this cast throw, and the catch below
                                // then skips the rest of the PDF step.
                                byte[] imageBytes = (byte[])reader["Data"];
                                imageBytesList.Add(imageBytes);
                            }
                        }                     
                    }
                }

                // vertical is left at false, so images are laid side by side. A null or empty
                // entry, or a list with no decodable image, makes this throw, and the catch keeps
                // wellnesspdfbytr1 as read from the first query.
                byte[] combinedImageBytes = CombineImagesFromBytes(imageBytesList);
                PdfResult pdfResult = ValnelorPDF.ConvertValnelorImage(combinedImageBytes);
                byte[] pdfcreate = pdfResult.Bytes;
                // The PDF is kept as base64 because the attachment below decodes it from that
                // form.
                wellnesspdfbytr1 = Convert.ToBase64String(pdfcreate);

            }
            catch
            {

            }
            // currentTimeUtc becomes the attachment creation time and the composition date.
            DateTime currentTime = DateTime.UtcNow;
            string currentTimeUtc = currentTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            currentTime = DateTime.UtcNow;
            // Issuedate becomes the stored date followed by the current UTC time, so a stored date
            // D turns into D plus a suffix such as T14:05:09.123Z.
            string onlytime1 = currentTime.ToString("THH:mm:ss.fffZ");
            string onlytime123456 = $"{Issuedate}{onlytime1}";
            Issuedate = onlytime123456;
            currentTime = DateTime.UtcNow;
            string date3456788 = currentTime.ToString("yyyy-MM-dd");
            Guid mynewguidffrompatientmasterauto2 = Guid.NewGuid();
            string compositionSectionCode = mynewguidffrompatientmasterauto2.ToString();
            Guid mynewguidffrompatientmasterautoo22 = Guid.NewGuid();
            string organizationIdUuid = mynewguidffrompatientmasterautoo22.ToString();
            string gender23456 = patientGender;
            // Matches the stored Sex text to the FHIR gender names without regard to case; text
            // that does not match leaves the gender at the enum's default value instead of
            // failing.
            Enum.TryParse(gender23456, true, out AdministrativeGender gender23456456788988);
            string enumString = "Completed";
            RequestStatus enumValue = (RequestStatus)Enum.Parse(typeof(RequestStatus), enumString, true);
            string enumString2 = "OriginalOrder";
            RequestIntent enumValue1 = (RequestIntent)Enum.Parse(typeof(RequestIntent), enumString2, true);
            string dateString = "yyyy-MM-ddTHH:mm:ss.fffZ";
            // The format matches the string built above exactly, so a missing date part (no row
            // from the first query) makes ParseExact throw, and nothing here catches it.
            DateTimeOffset timestamp = DateTimeOffset.ParseExact(Issuedate, dateString, CultureInfo.InvariantCulture);

            // A Document bundle must start with a Composition, which is why the Composition is
            // inserted at index 0 at the end. The parsed timestamp also serves as meta
            // LastUpdated, and the security label marks the bundle as very restricted.
            var bundle = new Bundle
            {
                Id = "Jordanblake",
                Type = Bundle.BundleType.Document,
                Timestamp = timestamp,
                Meta = new Meta
                {
                    VersionId = "1",
                    LastUpdated = timestamp,
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentBundle" },
                    Security = new List<Coding>
                    {
                        new Coding("http://terminology.hl7.org/CodeSystem/v3-Confidentiality", "V", "very restricted")
                    }
                },
                Entry = new List<Bundle.EntryComponent>()
            };

            // Name, phone, gender and birth date all come from the first query; the birth date is
            // already a yyyy-MM-dd string, the form a FHIR date takes.
            string patientUuid = patientIdUuid.ToString();
            var patientResource = new Hl7.Fhir.Model.Patient
            {
                Id = patientUuid,
                Meta = new Meta
                {
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Patient" },
                    LastUpdated = timestamp
                },
                Name = new List<HumanName>
        {
            new HumanName { Text = patineyName.ToString() }
        },
                Telecom = new List<ContactPoint>
        {
            new ContactPoint(Hl7.Fhir.Model.ContactPoint.ContactPointSystem.Phone, Hl7.Fhir.Model.ContactPoint.ContactPointUse.Home, patientphnonenumber.ToString()),
        },
                Gender = gender23456456788988,
                BirthDate = birthdayofpatirnt,

            };
            // Each entry's FullUrl is urn:uuid plus the resource Id, the same form the Encounter,
            // DocumentReference and Composition references use to point at it.
            bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + patientUuid,
                Resource = patientResource,
            });
            // The practitioner is named from the 20newrecord1 column, the same value the
            // Composition shows as author display.
            string practionerIddoc = practitionerID1.ToString();
            var practitioner = new Practitioner
            {
                Id = practionerIddoc,
                Meta = new Meta
                {
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Practitioner" }
                },
                Name = new List<HumanName>
        {
            new HumanName { Text = abhaaddrestopatientregistration.ToString() }
        },


            };
            bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + practionerIddoc,
                Resource = practitioner
            });
            // The organization is named from the lab profile's Lab_name; its phone and email are
            // fixed literals.
            string organizationUuid = organizationID1.ToString();
            var organization = new Organization
            {
                Id = organizationUuid,
                Meta = new Meta
                {
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Organization" }
                },
                Name = laborenotnameandnumberwithpdf.ToString(),
                Telecom = new List<ContactPoint>
        {
            new ContactPoint(Hl7.Fhir.Model.ContactPoint.ContactPointSystem.Phone, Hl7.Fhir.Model.ContactPoint.ContactPointUse.Work, "+91 273 2139 3632"),
            new ContactPoint(Hl7.Fhir.Model.ContactPoint.ContactPointSystem.Email, Hl7.Fhir.Model.ContactPoint.ContactPointUse.Work, "contact@facility.uvw.org"),



        },

            };
            bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + organizationUuid,
                Resource = organization
            });
            Guid mynewguidffrompatientmasterautoo78 = Guid.NewGuid();
            string encounterUuid = mynewguidffrompatientmasterautoo78.ToString();
            Guid mynewguidffrompatientmasterautoo89 = Guid.NewGuid();
        string encountIdUuid = mynewguidffrompatientmasterautoo89.ToString();
            // A finished ambulatory encounter for the patient. Start is the combined issue date
            // and time, while LastUpdated takes only the date part of the timestamp, at midnight.
            var encounter = new Encounter
            {
                Id = encountIdUuid,
                Meta = new Meta
                {
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Encounter" },
                    LastUpdated = new DateTimeOffset(timestamp.Date)
                },
                Status = Encounter.EncounterStatus.Finished,
                Class = new Coding("http://terminology.hl7.org/CodeSystem/v3-ActCode", "AMB", "Ambulatory-Walkable Outpatient Encounter"),

                Subject = new ResourceReference($"urn:uuid:{patientUuid}", "Patient"),
                Period = new Period
                {
                    Start = Issuedate,
                }
            };
            bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + encountIdUuid,
                Resource = encounter
            });
            // The Composition section points to this DocumentReference; its Id is also used in the
            // FullUrl and the section reference, so all three must stay the same value.
            var documentReferenceforpdf = new DocumentReference
            {
                Id = patientacountidfornew,
                Meta = new Meta
                {
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentReference" }
                },
                Status = DocumentReferenceStatus.Current,

                Type = new Hl7.Fhir.Model.CodeableConcept("http://snomed.info/sct", "4241000179101", "HealthDocumentRecord report"),
                Subject = new ResourceReference($"urn:uuid:{patientIdUuid}", "Patient"),
                Content = new List<DocumentReference.ContentComponent>
                {
                    new DocumentReference.ContentComponent
                    {

                        // Data is decoded from wellnesspdfbytr1, so that string must be valid
                        // base64; otherwise FromBase64String throws here and the method stops.
                        Attachment = new Hl7.Fhir.Model.Attachment
                        {

                            ContentType = "application/pdf",
                            Language = "en-IN",
                            Data = System.Convert.FromBase64String( wellnesspdfbytr1),
                            Title = "HealthDocumentRecord report",
                            Creation = currentTimeUtc.ToString()
                        },

                    }
                }
            };
            bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + patientacountidfornew,
                Resource = documentReferenceforpdf
            });
            var documentReference = new DocumentReference
            {
                Id = "53a3a14f-7e81-4840-bccd-4fa26c3fad18",
                Meta = new Meta
                {
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentReference" }
                },
                Status = DocumentReferenceStatus.Current,
                DocStatus = CompositionStatus.Final,
                Type = new Hl7.Fhir.Model.CodeableConcept { Text = "Wellness Record" },
                Subject = new ResourceReference($"urn:uuid:{patientResource.Id}"),
                Content = new List<DocumentReference.ContentComponent>
                    {
                        new DocumentReference.ContentComponent
                        {

                            Attachment = new Hl7.Fhir.Model.Attachment
                            {

                                ContentType = "application/pdf",
                                Language = "en-IN",
                                Title =  "Laboratory report",
                                Creation = currentTimeUtc.ToString(),
                                Data = System.Convert.FromBase64String( wellnesspdfbytr1)
                            },

                        }
                    }
            };
            Guid mynewguidffrompatientmasterautoo54 = Guid.NewGuid();
        string compositionUuid = mynewguidffrompatientmasterautoo54.ToString();
            // Ties the document together. The author, custodian, subject and encounter references
            // reuse the urn:uuid ids of the entries above, and its single section lists the PDF
            // DocumentReference.
            var composition = new Composition

            {
                Id = compositionUuid,
                Meta = new Meta
                {
                    Profile = new string[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/HealthDocumentRecord" },
                    VersionId = "1",
                    LastUpdated = new DateTimeOffset(timestamp.Date)
                },
                Status = CompositionStatus.Final,
                Title = "HealthDocumentReport",
                Date = currentTimeUtc,
                Author = new List<ResourceReference>
                    {
                        new ResourceReference($"urn:uuid:{practitionerID1}", $"{abhaaddrestopatientregistration.ToString()}")
                    },
                Custodian = new ResourceReference($"urn:uuid:{organizationUuid}", $"{laborenotnameandnumberwithpdf.ToString()}")  ,        Type = new Hl7.Fhir.Model.CodeableConcept("http://snomed.info/sct", "4241000179101", "HealthDocumentRecord report"),
                Subject = new ResourceReference($"urn:uuid:{patientUuid}", $"{patineyName.ToString()}"),
                Encounter = new ResourceReference($"urn:uuid:{encountIdUuid}", "Encounter"),
                Section = new List<Composition.SectionComponent>
                {
                    new Composition.SectionComponent
                    {
                        // The section's only entry is the DocumentReference added above,
                        // referenced through the same patientacountidfornew id as its FullUrl.
                        Title = "Document Reference" ,
                        Code = new Hl7.Fhir.Model.CodeableConcept("http://snomed.info/sct", "371530004", "HealthDocument Record"),
                        Entry = new List<Hl7.Fhir.Model.ResourceReference>
                        {
                            new Hl7.Fhir.Model.ResourceReference($"urn:uuid:{patientacountidfornew}", "DocumentReference")
                        }

                    }
                }
            };
            // Inserted last but at index 0, so the Composition ends up first as a document bundle
            // requires; using Add here would put it at the end.
            bundle.Entry.Insert(0, new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + compositionUuid,
                Resource = composition
            });
            var bundleSerializer = new FhirJsonSerializer();
            // SummaryType.False serializes every element, including the embedded base64 PDF data.
            var rformatstartingpart111232333 = bundleSerializer.SerializeToString(bundle, SummaryType.False);

            // The serialized bundle passes through a field before encryption, so it is the
            // last call's bundle that gets encrypted and stored.
            encryptionrecrodfrombundales = rformatstartingpart111232333;
        
            // The peer's nonce and public key come from fields set before this call; they must be
            // base64, because the nonce is decoded below.
            var receivenonceapivalueqw234yy1 = receivephrbundaleReceivnnonceapiworkglobal;
            var receivepublickeyapppiqw234yy1 = receivephrbundalereceivepublkicapiworkglobal;

            // A new key pair is made on each call; its private key goes to Encrypt and its
            // X.509-encoded public key is what gets sent.
            AsymmetricCipherKeyPair keyPair = GenerateKeyPair();
            string privateKeyBase64 = GetEncodedPrivateKeyAsBase64Str(keyPair.Private);
            string publicKeyBase64 = GetEncodedPublicKeyAsBase64Str(keyPair.Public);
            string x509PublicKeyBase64 = GetX509EncodedPublicKeyAsBase64Str(keyPair.Public);
            string novcebase64234234 = GenerateBase64Nonce();
            var rformatstartingpart111 = encryptionrecrodfrombundales;
            string nacefir = "";
            string prkeyfit = "";
            nacefir = novcebase64234234;
            prkeyfit = privateKeyBase64;

            // The X.509 public key and our nonce are stored in fields so the peer can be sent what
            // it needs to derive the same IV, associated data and shared key.
            x5009publickeyusedforsendrecrodphr = x509PublicKeyBase64;
            noncepublickeyusedforsendrecrodphr = novcebase64234234;


            // Our nonce and the peer's nonce are combined byte by byte through
            // Utils.CalculateXorOfBytes; the IV and associated data are both cut from this one
            // array.
            byte[] xorOfBytes = Utils.CalculateXorOfBytes(Utils.DecodeBase64ToBytes(nacefir), Utils.DecodeBase64ToBytes(receivenonceapivalueqw234yy1));

            // The IV is the last 12 bytes, so for a 32-byte result it is bytes 20 to 31. With
            // fewer than 12 bytes, Skip gets a negative count, skips nothing, and the whole array
            // is taken.
            byte[] iv1gcmfororgianl4 = xorOfBytes.Skip(xorOfBytes.Length - 12).Take(12).ToArray();

            // The associated data is the first 20 bytes, bytes 0 to 19 of a 32-byte result, so at
            // that length the IV and associated data do not overlap.
            byte[] AD = xorOfBytes.Take(20).ToArray();
            // Encrypt receives our private key and the peer's public key as base64 strings,
            // together with the serialized bundle read back from the field.
            string encryptionrecrod = Encrypt(iv1gcmfororgianl4, AD, prkeyfit, receivepublickeyapppiqw234yy1, rformatstartingpart111);
            finalencryptionrecord = encryptionrecrod;
        }
        /// <summary>
        /// Stitches images into one PNG, side by side by default or stacked when vertical is true.
        /// Entries that fail to decode are skipped, but a null or empty entry ends the whole call
        /// with an exception. Sizes: a 100x50 and a 200x80 image give 300x80 side by side and
        /// 200x130 stacked.
        /// </summary>
        public static byte[] CombineImagesFromBytes(List<byte[]> imageBytesList, bool vertical = false)
        {
            // Holds the decoded bitmaps; the finally block disposes them whether the call returns
            // or throws.
            List<SKBitmap> imagesToCombine = new List<SKBitmap>();

            try
            {
                // Load images from byte arrays
                for (int i = 0; i < imageBytesList.Count; i++)
                {
                    byte[] imageBytes = imageBytesList[i];

                    // This check sits outside the inner try, so unlike a bad image it is not
                    // skipped: it ends the call.
                    if (imageBytes == null || imageBytes.Length == 0)
                        throw new Exception($"Image at index {i} is empty.");

                    try
                    {
                        using (MemoryStream ms = new MemoryStream(imageBytes))
                        {
                            // Corrupt data fails here rather than when the image is drawn; the
                            // decoded bitmap stays usable after the stream is disposed.
                            imagesToCombine.Add(SKBitmap.Decode(ms) ?? throw new ArgumentException("Not an image."));
                        }
                    }
                    catch
                    {
                        // Undecodable bytes are dropped, so the output can hold fewer images than
                        // the input list.
                        continue;
                    }
                }

                int totalWidth = 0;
                int totalHeight = 0;

                // Stacked output is as wide as the widest image and as tall as all heights added;
                // side-by-side output swaps the two rules.
                if (vertical)
                {
                    foreach (var img in imagesToCombine)
                    {
                        totalWidth = Math.Max(totalWidth, img.Width);
                        totalHeight += img.Height;
                    }
                }
                else
                {
                    foreach (var img in imagesToCombine)
                    {
                        totalWidth += img.Width;
                        totalHeight = Math.Max(totalHeight, img.Height);
                    }
                }

                // If no image decoded, both sizes are zero and the PNG encoding throws.
                using (SKBitmap combined = new SKBitmap(totalWidth, totalHeight))
                using (SKCanvas g = new SKCanvas(combined))
                {
                    // The white fill shows wherever an image is shorter (side by side) or narrower
                    // (stacked) than the canvas.
                    g.Clear(SKColors.White);

                    int x = 0, y = 0;

                    foreach (var img in imagesToCombine)
                    {
                        // Each image is drawn at the running offset, which then moves on by that
                        // image's width or height, so images touch with no spacing.
                        g.DrawBitmap(img, x, y);

                        if (vertical)
                            y += img.Height;
                        else
                            x += img.Width;
                    }

                    using (MemoryStream output = new MemoryStream())
                    {
                        // A false result from Encode becomes an exception. On success ToArray
                        // copies the bytes out, so they survive disposal of the stream and of the
                        // combined bitmap.
                        if (!combined.Encode(output, SKEncodedImageFormat.Png, 100)) throw new ArgumentException("No image to combine.");
                        return output.ToArray();
                    }
                }
            }
            finally
            {
                // Frees every decoded bitmap, including on the exception paths.
                foreach (var img in imagesToCombine)
                {
                    img.Dispose();
                }
            }
        }
    }
}
