/*
 * Builds an invoice-record FHIR document bundle for one outpatient visit, serializes it to JSON
 * and encrypts that JSON for a receiving party, all inside the controller's InvoicerecordBundale
 * method. It reads patient, doctor and lab details, then billed amount and discount, from SQL
 * Server over one connection, keyed by the patient id held in finalpatientmasterautoiddeta. It
 * derives base rate and tax from the net amount and assembles Patient, Practitioner, Organization,
 * Medication, ChargeItem, Invoice, Encounter and Composition resources linked by urn:uuid
 * references. It then mixes a fresh nonce with the receiver's nonce to get key and IV bytes.
 * Results go to controller fields rather than a return value, so the receiver nonce and public key
 * fields must be set before the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Hosting;
using WebApplication1.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.AspNetCore.Http;
using System.Web;
using Microsoft.Extensions.Hosting;
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using Hl7.Fhir.Serialization;
using Org.BouncyCastle.Crypto;

namespace WebApplication1.Controllers
{
    public partial class UploadController : Controller
    {

        /// <summary>
        /// Builds the InvoiceRecord document bundle for the patient in
        /// finalpatientmasterautoiddeta, then encrypts its JSON for the receiver. The results go to
        /// encryptionrecrodfrombundales, finalencryptionrecord and the two
        /// key/nonce fields rather than being returned.
        /// </summary>
        public void InvoicerecordBundale()
        {
            // Sent as the ChargeItem quantity; no other code in this method changes it.
            int quantity = 1;
            // The connection is created once and shared by both queries below; the using
            // declaration disposes it when the method returns, including when ParseExact or
            // Encrypt throws.
            string conString = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection scon = new SqlConnection(conString);

            // These locals keep their defaults if the reception query returns no row or fails. The
            // "None" default for the visit date later makes ParseExact throw, so nothing is built
            // for an unknown patient.
            string Transactiondate12 = "None";
            string gender = "";
            string drpractitle = "";
            string drpractitle1 = "";
            string phonenumber = "";
            string getaddress = "";
            string dynamii = "";
            string Encountetr = "";
            string dynamii1 = "";

            // The same patient id string is bound to @patientid in both queries, so both look up
            // the visit by the [20newrecord5] column.
            dynamii1 = finalpatientmasterautoiddeta.ToString();
            string recept = "";
          

            try
            {
                
               // Joins reception, reception detail, OPD billing and lab profile rows and leaves
               // out rows whose detail remark is 'IPD'. Dates are formatted in SQL as yyyy-MM-dd
               // so they can later be joined with a time suffix and parsed.
               recept = "select t1.[20newrecord1],  t3.Lab_name, FORMAT(t1.Currentdate,'yyyy-MM-dd') as 'date',FORMAT(t.checkdate,'yyyy-MM-dd') as 'birthday',t1.goudno as 'uh',t1.opdnoipdno,t2.Departmentbillno as 'billno',concat(t.fax,' ',t.Patientname)'Patientname1',t.remark as 'Fathername',t.adharcard,t.phno,t1.[20newrecord1] as 'dr',t.address,t.Sex,t.repid as 'un',t1.rep_detailid as 'PatientID',t2.id,t2.totalbalance as 'Due' from tblreception t inner join tblreception_detail t1 on(t.repid=t1.repid)  inner join tblopdbilling t2 on (t1.rep_detailid=t2.patienthid)  inner join tbllab_profile t3 on (t1.Statusdepartment=t3.Statusofdepartment)    where  (t1.remark!='IPD') and t1.[20newrecord5]=@patientid";
               var outt = new DataSet();
                // Opens only when closed, so the second query can reuse the connection that this
                // block opened.
                if (scon.State == ConnectionState.Closed)
                {
                    scon.Open();
                }
                var command = new SqlCommand(recept, scon);
                // AddWithValue passes the id as a parameter instead of splicing it into the SQL
                // text.
                command.Parameters.AddWithValue("@patientid", dynamii1);
                var rdr = new SqlDataAdapter(command);
                // Fill opens and closes the connection itself only if it is closed; here it is
                // already open and stays open for the billing query.
                rdr.Fill(outt);

                // Only the first row is read. If the joins return several rows for the patient,
                // the rest are ignored.
                if (outt != null && outt.Tables[0].Rows.Count != 0)
                {
                  
                    // The [20newrecord1] column fills drpractitle, which becomes the Practitioner
                    // name and the Composition author display.
                    drpractitle = outt.Tables[0].Rows[0]["20newrecord1"].ToString();
                    drpractitle1 = outt.Tables[0].Rows[0]["Lab_name"].ToString();
                    // Patientname1 is the fax and Patientname columns joined by a space in the
                    // SQL; despite the variable's name it becomes the patient's display name.
                    getaddress = outt.Tables[0].Rows[0]["Patientname1"].ToString();
                    gender = outt.Tables[0].Rows[0]["Sex"].ToString();
                     // Holds only the yyyy-MM-dd visit date here; the time part is added after the
                     // query.
                     Transactiondate12 = outt.Tables[0].Rows[0]["date"].ToString();
                    // The birthday column is written as-is into Patient.BirthDate, so it must stay
                    // in yyyy-MM-dd form.
                    Encountetr = outt.Tables[0].Rows[0]["birthday"].ToString();
                    phonenumber = outt.Tables[0].Rows[0]["phno"].ToString();
                    
                    }

            }
            catch
            {

            }
            
           
            // Used as the Invoice and Composition date, so those carry the time of building rather
            // than the visit time.
            string currentTimestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            // Only the time-of-day part of the current UTC time, with a leading T and trailing Z,
            // such as "T09:15:30.123Z".
            dynamii = DateTime.UtcNow.ToString("THH:mm:ss.fffZ");
            // Appending that suffix to the yyyy-MM-dd visit date gives a full timestamp in the
            // format ParseExact expects. The same string also becomes the Encounter period start.
            string CurrentStatusdetails = Transactiondate12 + dynamii;
            Transactiondate12 = CurrentStatusdetails;
            // Date-only UTC value, used as the Medication batch expiration date.
            string currentTimestamp1 = DateTime.UtcNow.ToString("yyyy-MM-dd");
            string genderString = gender;
            // The parse ignores case, so "male" or "MALE" map to the Male member. If the Sex
            // column holds anything the enum cannot parse, TryParse returns false and genderEnum2
            // keeps the enum's default value.
            Enum.TryParse(genderString, true, out AdministrativeGender genderEnum2);

            string dateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
            // ParseExact requires the full "yyyy-MM-ddTHH:mm:ss.fffZ" shape. If the reception
            // query found no row, Transactiondate12 is still "None" plus the time suffix, and this
            // line throws, ending the method before anything is written to the fields.
            DateTimeOffset authoredOn2 = DateTimeOffset.ParseExact(Transactiondate12, dateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
            // A document-type bundle with a fixed id, so every call produces the same bundle id
            // while each resource inside gets a fresh GUID.
            Bundle bundle = new Bundle
            {
                Id = "InvoiceRecord-01",
                Type = Bundle.BundleType.Document,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentBundle" }
                }
            };

            // Create a Patient resource
           Guid patientGuid1 = Guid.NewGuid();
            // The GUID string is both the resource Id and the urn:uuid suffix of its FullUrl.
            // Later references must use the same urn:uuid form so they resolve within the bundle.
            string patientId1 = patientGuid1.ToString();
             Patient patient = new Patient
            {
                Id = patientId1,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Patient" },
                    LastUpdated = authoredOn2
                },
                Name = new List<HumanName>
                {
                    new HumanName
                    {
                        // ToString on a string returns the same text; an empty value leaves the
                        // name text empty but still present.
                        Text = getaddress.ToString() 
                    }
                }, 
                Telecom = new List<ContactPoint>
                {
                      new ContactPoint(ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Home, phonenumber.ToString()) // Indian phone number
                },
                Gender = genderEnum2,
                BirthDate = Encountetr // Date format: yyyy-MM-dd
            };
             // Entries are appended in the order the resources are built. The Composition is
             // inserted at the front later, once all the ids it refers to exist.
             bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + patientId1,
                Resource = patient
            });

            // Create a Practitioner resource
             Guid practitionerGuid1 = Guid.NewGuid();
            string practitionerId1 = practitionerGuid1.ToString();
            // Only a text name is set, taken from the reception query, so the practitioner carries
            // no identifier.
            Practitioner practitioner = new Practitioner
            {
                Id = practitionerId1,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Practitioner" }
                },
                Name = new List<HumanName>
                {
                    new HumanName
                    {
                        Text = drpractitle.ToString()
                    }
                }
            };
            bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + practitionerId1,
                Resource = practitioner
            });

            // Create an Organization resource
             Guid organizationGuid1 = Guid.NewGuid();
            string organizationId1 = organizationGuid1.ToString();
            // The organization name comes from the lab profile's Lab_name. Its phone and email are
            // fixed in the code and the same for every patient.
            Organization organization = new Organization
            {
                Id = organizationId1,
                Meta = new Meta
                {
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Organization" }
                },
                Name = drpractitle1.ToString(),
                Telecom = new List<ContactPoint>
                {
                      new ContactPoint(ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Work, "+91 200 0000 0000"), // Indian phone number
                      new ContactPoint(ContactPoint.ContactPointSystem.Email, ContactPoint.ContactPointUse.Work, "contact@facility.example")

                }
            };
               // This Organization entry is what the Composition's Custodian points to later.
               bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + organizationId1,
                Resource = organization
            });
           


            // Load the billed amount and discount
            string getperform = @"select t.androidstatus4,t1.Status1n,t.Discount from tblopdbilling t inner join tblopdbillingdetails t1 on (t.id=t1.opdmasteid) inner join tblreception_detail t2 on (t.patienthid=t2.rep_detailid) where t2.[20newrecord5]=@patientid";
            // These stay zero if the billing query returns no row or any conversion fails, so the
            // invoice is still built with all amounts at zero.
            decimal totalamount = 0;
             decimal discontamount = 0;
            decimal raemamontinempartials = 0;
            // Any exception in this block, such as a non-numeric amount column, is caught and
            // dropped. Whatever values were set before the failure are kept.
            try
            {
                var outt1 = new DataSet();
                // Normally already open from the reception query; this check covers the case where
                // that block failed before opening it.
                if (scon.State == ConnectionState.Closed)
                {
                scon.Open();
                }
            var command1 = new SqlCommand(getperform, scon);
            command1.Parameters.AddWithValue("@patientid", dynamii1);
            var rdr1 = new SqlDataAdapter(command1);
                rdr1.Fill(outt1);

            

                // As with the reception query, only the first row is used even though the join to
                // billing detail can return one row per detail line.
                if (outt1 != null && outt1.Tables[0].Rows.Count != 0)
                {
                    // Convert.ToDecimal on the column's string form uses the current culture's
                    // number format. An empty value throws and is caught below, leaving the
                    // amounts at zero.
                    totalamount = Convert.ToDecimal(outt1.Tables[0].Rows[0]["androidstatus4"].ToString());
                    discontamount = Convert.ToDecimal(outt1.Tables[0].Rows[0]["Discount"].ToString());
                    // The net amount after discount. It is treated as tax-inclusive and becomes
                    // both the base for the tax split and the invoice's TotalGross.
                    raemamontinempartials = totalamount - discontamount;
                   

            }
                }
                catch
            {

            }


            decimal rate = 0;

            // A combined 18% tax, split equally into the two 9% parts below.
            decimal gstFactor = 1.18m;
            // Calculate SGST amount (9%)
            decimal amount2 = 0;
            try
            {
                // Removes the 18% tax from the tax-inclusive net amount. For example, 1300 billed
                // less 120 discount gives 1180, and 1180 / 1.18 is 1000.00.
                rate = Math.Round(raemamontinempartials / gstFactor, 2);
               // This local holds the total tax, not the billing discount: 1180 - 1000.00 = 180.00
               // in the example.
               decimal discount = raemamontinempartials - rate;
                // Half the tax, rounded to two places, is used for both CGST and SGST: 180.00 / 2
                // = 90.00. Rounding each half can make the two halves differ from the total by a
                // paisa.
                amount2 = Math.Round(discount / 2, 2);

                
            }
            catch
            {

            }
            // Create a Medication resource
             Guid medicationGuid1 = Guid.NewGuid();
            string medicationId1 = medicationGuid1.ToString();
            // Describes a consultation as the billed product, with fixed SNOMED codes and lot
            // number. Its LastUpdated is midnight of the visit date; a Date value of unspecified
            // kind is taken at the local offset.
            Medication medication = new Medication
            {
                Id = medicationId1,
                Meta = new Meta
                {
                    VersionId = "1",
                    LastUpdated = new DateTimeOffset(authoredOn2.Date),
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Medication" }
                },
                
                Code = new CodeableConcept("http://snomed.info/sct", "330814003", "Consultation Service"),
                Form = new CodeableConcept("http://snomed.info/sct", "385122009", "Consultation"),
                Batch = new Medication.BatchComponent
                {
                    LotNumber = "22180426",
                    ExpirationDate = currentTimestamp1 // Date format: yyyy-MM-dd
                }
            };
            // The ChargeItem's Product reference below points at this entry's urn:uuid.
            bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + medicationId1,
                Resource = medication
            });

            // Create a ChargeItem resource
             Guid chargeItemGuid1 = Guid.NewGuid();
            string chargeItemId1 = chargeItemGuid1.ToString();
            // Links patient, practitioner and medication by their urn:uuid references, so each of
            // those ids must be created before this point.
            ChargeItem chargeItem = new ChargeItem
            {
                Id = chargeItemId1,
                Meta = new Meta
                {
                    VersionId = "1",
                    LastUpdated = new DateTimeOffset(authoredOn2.Date),
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/ChargeItem" }
                },
                Status = ChargeItem.ChargeItemStatus.Billed,
                 Code = new CodeableConcept("https://nrces.in/ndhm/fhir/r4/CodeSystem/ndhm-billing-codes", "05", "Medicines"),
                Subject = new ResourceReference("urn:uuid:" + patientId1,"Patient"),
                Performer = new List<ChargeItem.PerformerComponent>
                {
                    new ChargeItem.PerformerComponent
                    {
                        // The same practitioner reference is used again as the Invoice participant
                        // and, with a display name, as the Composition author.
                        Actor = new ResourceReference("urn:uuid:" + practitionerId1,"Practitioner")
                    }
                },
                Quantity = new Quantity
                {
                    Value = quantity,
                    Unit = "Consultation"
                },
                Product = new ResourceReference("urn:uuid:" + medicationId1,"Medication")
            };
            // The Invoice line item refers back to this entry through chargeItemId1.
            bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + chargeItemId1,
                Resource = chargeItem
            });

            // Create an Invoice resource
            Guid invoiceGuid1 = Guid.NewGuid();
            string invoiceId1 = invoiceGuid1.ToString();
            // One line item carries four price parts: the base rate, the billing discount, and
            // CGST and SGST both set to the same half-tax value. TotalNet is the pre-tax rate and
            // TotalGross is the tax-inclusive net amount, so in the example they are 1000.00 and
            // 1180.
            Invoice invoice = new Invoice
            {
                Id = invoiceId1,
                Meta = new Meta
                {
                    VersionId = "1",
                    LastUpdated = new DateTimeOffset(authoredOn2.Date),
                    
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Invoice" }
                },
                Status = Invoice.InvoiceStatus.Issued,
                Type = new CodeableConcept("https://nrces.in/ndhm/fhir/r4/CodeSystem/ndhm-billing-codes", "01", "Pharmacy"),

                Subject = new ResourceReference("urn:uuid:" + patientId1,"Patient"),
                Date = currentTimestamp,
                Participant = new List<Invoice.ParticipantComponent>
                {
                    new Invoice.ParticipantComponent
                    {
                        // The participant has an actor only and no role code.
                        Actor =  new ResourceReference("urn:uuid:" + practitionerId1,"Practitioner")
                    }
                },
                LineItem = new List<Invoice.LineItemComponent>
                {
                   new Invoice.LineItemComponent
                   {
                              // The sequence value is fixed and does not depend on how many line
                              // items there are; there is always exactly one.
                              Sequence = 4,
                              ChargeItem = new ResourceReference("urn:uuid:" + chargeItemId1,"ChargeItem"),
                              PriceComponent = new List<Invoice.PriceComponentComponent>
                              {
                                    new Invoice.PriceComponentComponent
                                    {
                                        // The Discount component below carries the discount from
                                        // the billing row, not the tax total held in the local
                                        // named discount.
                                        Type = InvoicePriceComponentType.Base,
                                        Code = new CodeableConcept
                                        {
                                            Text = "Rate",
                                            Coding = new List<Coding>
                                            {
                                                new Coding
                                                {
                                                    System = "https://nrces.in/ndhm/fhir/r4/CodeSystem/ndhm-price-components",
                                                    Code = "01",
                                                    Display = "Rate"
                                                }
                                            }
                                        },
                                        Amount = new Money
                                        {
                                             Value = rate,
                                             Currency = Money.Currencies.INR // Indian Rupee currency code
                                        }
                                    },
                                     new Invoice.PriceComponentComponent
                                    {
                                        Type = InvoicePriceComponentType.Discount,
                                        Code = new CodeableConcept
                                        {
                                            Text = "Discount",
                                            Coding = new List<Coding>
                                            {
                                                new Coding
                                                {
                                                    System = "https://nrces.in/ndhm/fhir/r4/CodeSystem/ndhm-price-components",
                                                    Code = "02",
                                                    Display =  "Discount"
                                                }
                                            }
                                        },
                                        Amount = new Money
                                        {
                                             Value = discontamount,
                                             Currency = Money.Currencies.INR // Indian Rupee currency code
                                        }
                                    },
                                      new Invoice.PriceComponentComponent
                                    {
                                        Type = InvoicePriceComponentType.Tax,
                                        Code = new CodeableConcept
                                        {
                                            Text = "CGST",
                                            Coding = new List<Coding>
                                            {
                                                new Coding
                                                {
                                                    System = "https://nrces.in/ndhm/fhir/r4/CodeSystem/ndhm-price-components",
                                                    Code = "03",
                                                    Display = "CGST"
                                                }
                                            }
                                        },
                                        Amount = new Money
                                        {
                                             Value = amount2,
                                             Currency = Money.Currencies.INR // Indian Rupee currency code
                                        }
                                    },
                                      new Invoice.PriceComponentComponent
                                    {
                                        Type = InvoicePriceComponentType.Tax,
                                        Code = new CodeableConcept
                                        {
                                            Text = "SGST",
                                            Coding = new List<Coding>
                                            {
                                                new Coding
                                                {
                                                    System = "https://nrces.in/ndhm/fhir/r4/CodeSystem/ndhm-price-components",
                                                    Code = "04",
                                                    Display =  "SGST"
                                                }
                                            }
                                        },
                                        Amount = new Money
                                        {
                                             Value = amount2,
                                             Currency = Money.Currencies.INR // Indian Rupee currency code
                                        }
                                    }

                              }
                   }
                },
                TotalNet = new Money
                {
                    Value = rate,
                    Currency = Money.Currencies.INR // Indian Rupee currency code  
                },
                TotalGross = new Money
                {
                    Value = raemamontinempartials,
                    Currency = Money.Currencies.INR // Indian Rupee currency code
                }
            };
            // The Invoice is the only resource listed in the Composition's section, so it is the
            // document's main content.
            bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + invoiceId1,
                Resource = invoice
            });




                 // Create an Encounter resource
             Guid Encountertrmc = Guid.NewGuid();
            string Encountertrids = Encountertrmc.ToString();
            // A finished ambulatory encounter whose start is the visit date plus the build-time
            // time of day. Its Start string is the same text that ParseExact accepted above.
            Encounter encountertryy = new Encounter
            {
                 Id = Encountertrids,
                Meta = new Meta
                {
                     Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Encounter" },
                     LastUpdated = new DateTimeOffset(authoredOn2.Date)
                },
                Status = Encounter.EncounterStatus.Finished,
                Class = new Coding("http://terminology.hl7.org/CodeSystem/v3-ActCode", "AMB", "Ambulatory-Walkable Outpatient Encounter"),
                Subject = new ResourceReference("urn:uuid:" + patientId1,"Patient"),
                Period = new Period
                {
                    Start = Transactiondate12
                }
              
           
            };
            // The Composition points to this entry through its Encounter reference.
            bundle.Entry.Add(new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + Encountertrids,
                Resource = encountertryy
            });



             // Create a Composition for InvoiceRecord
            Guid InvoiceRecoreyy = Guid.NewGuid();
            string combie = InvoiceRecoreyy.ToString();
            // Ties the document together: subject, encounter, custodian and author all refer to
            // entries built above, with the lab name and doctor name as display text.
            Composition InvoiceRecore = new Composition
            {
                Id = combie,
                Meta = new Meta
                {
                    VersionId = "1",
                    LastUpdated = new DateTimeOffset(authoredOn2.Date),
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/InvoiceRecord" }
                },
                Language = "en-IN", // Indian English language code
                Status = CompositionStatus.Final,
                Type = new CodeableConcept
                {

                    Text = "Invoice Record"
                },
                Subject = new ResourceReference("urn:uuid:" + patientId1,"Patient"),
                Date = currentTimestamp,
                Encounter = new ResourceReference("urn:uuid:" + Encountertrids,"Encounter"),
                Custodian = new ResourceReference("urn:uuid:" + organizationId1, drpractitle1.ToString()),
                Author = new List<ResourceReference>
                {
                    new ResourceReference("urn:uuid:" + practitionerId1, drpractitle.ToString())
                },
                Title = "Invoice Record",
                Section = new List<Composition.SectionComponent>
                {
                    new Composition.SectionComponent
                    {
                        // The section lists only the Invoice; the other resources are reached
                        // through the references of the Invoice, the ChargeItem and the
                        // Composition.
                        Title = "Invoice Details",
                        
                        Entry = new List<ResourceReference>
                        {
                               new ResourceReference("urn:uuid:" + invoiceId1,"Invoice")

                        }
                    }
                }


            };
           // FHIR document bundles require the Composition as the first entry, so it is inserted
           // at index 0 instead of appended.
           bundle.Entry.Insert(0, new Bundle.EntryComponent
            {
                FullUrl = "urn:uuid:" + combie,
                Resource = InvoiceRecore
            });




            // Create a FhirJsonSerializer instance for serializing the bundle.
            var F = new FhirJsonSerializer();

          

             // SummaryType.False serializes the full bundle, not a summary.
             string jsonString = F.SerializeToString(bundle, SummaryType.False, null);
            // The plain JSON is stored before encryption starts, so it stays set even if a later
            // step throws.
            encryptionrecrodfrombundales = jsonString;



            // Reads the receiver's nonce and public key from controller fields. They must hold
            // Base64 text for the key mixing and Encrypt calls to succeed.
            string nonceapiprivatekey = receivephrbundaleReceivnnonceapiworkglobal;
            string receivephrpublickey = receivephrbundalereceivepublkicapiworkglobal;

            // Generate key pair
            AsymmetricCipherKeyPair keyPair = GenerateKeyPair();

            // Each call makes a new key pair; its private key encrypts this record and is not
            // stored in any field.
            string encodedPrivateKey = GetEncodedPrivateKeyAsBase64Str(keyPair.Private);
            string encodedPublicKey = GetEncodedPublicKeyAsBase64Str(keyPair.Public);
            // The X.509 form of the new public key is the one kept in a field for sending,
            // alongside the nonce.
            string x509EncodedPublicKey = GetX509EncodedPublicKeyAsBase64Str(keyPair.Public);

            // Generate Base64-encoded nonce
            string uuid = GenerateBase64Nonce();

            // The text to encrypt is the serialized bundle, read back from the field set just
            // above.
            string data =  encryptionrecrodfrombundales ;
         

            string initial = "";
            string privatekey = "";
            initial = uuid;
            privatekey = encodedPrivateKey;
           
            // These two fields are written before encryption, so they hold the new key and nonce
            // even if Encrypt fails.
            x5009publickeyusedforsendrecrodphr = x509EncodedPublicKey;
            noncepublickeyusedforsendrecrodphr = uuid;

            // XORs the decoded bytes of this call's nonce with the decoded bytes of the receiver's
            // nonce; the result feeds both the key and the IV below.
            byte[] xorResult = Utils.CalculateXorOfBytes(Utils.DecodeBase64ToBytes(initial), Utils.DecodeBase64ToBytes(nonceapiprivatekey));
            // The key bytes are the last 12 bytes of the XOR result. With a 32-byte result,
            // Skip(20) leaves bytes 20 to 31.
            byte[] keyBytes1 = xorResult.Skip(xorResult.Length - 12).Take(12).ToArray();
            // The IV bytes are the first 20 bytes of the same XOR result, so for a 32-byte result
            // bytes 0 to 19 overlap none of the key bytes.
            byte[] ivBytes1 = xorResult.Take(20).ToArray();
            // Encrypts with this call's new private key and the receiver's public key taken from
            // the upload's fields. Both nonces must be valid Base64, or DecodeBase64ToBytes fails before this
            // point.
            string encReocrdFromPHR = Encrypt(keyBytes1, ivBytes1, privatekey, receivephrpublickey, data);
            // The ciphertext goes into a field rather than being returned, so callers read
            // finalencryptionrecord after this method completes.
            finalencryptionrecord = encReocrdFromPHR;


        }
    }
}
