using System.Data;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Microsoft.Data.SqlClient;

namespace WebApplication1.Controllers
{
    public partial class UploadController
    {
        /// <summary>
        /// Builds the discharge-summary document bundle for the visit matched by
        /// finalpatientmasterautoiddeta, with the discharge summary PDF, and encrypts it for the
        /// receiver as the other builders do.
        /// </summary>
        private void DischargeSummaryBundalesecond()
        {
            string encounterid = ReadBundlePatient(out Patient patient, out Practitioner practitioner, out Organization organization, out string date);
            pdfbytefepriscriptionrecorfdFinalpdfonle = "";
            try
            {
                IPDPriscriptionreportnewreportsavetime(encounterid);
            }
            catch
            {
            }
            string reportbyte = pdfbytefepriscriptionrecorfdFinalpdfonle;

            string uuiddocument = Guid.NewGuid().ToString();
            DocumentReference documentReference = new DocumentReference
            {
                Id = uuiddocument,
                Meta = new Meta { Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentReference" } },
                Status = DocumentReferenceStatus.Current,
                Type = new CodeableConcept("http://snomed.info/sct", "373942005", "Discharge summary", null),
                Subject = new ResourceReference("urn:uuid:" + patient.Id, "Patient"),
                Content = new List<DocumentReference.ContentComponent>()
                {
                    new DocumentReference.ContentComponent()
                    {
                        Attachment = new Attachment()
                        {
                            ContentType = "application/pdf",
                            Language = "en-IN",
                            Data = Convert.FromBase64String(reportbyte),
                            Title = "Discharge summary",
                            Creation = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
                        }
                    }
                }
            };
            FinishBundle("DischargeSummaryRecord", "Discharge summary", "373942005", "IMP", "inpatient encounter",
                patient, practitioner, organization, date, documentReference, "Document Reference");
        }

        /// <summary>
        /// Builds the diagnostic-report document bundle for the visit matched by
        /// finalpatientmasterautoiddeta, with the merged pathology report PDF, and encrypts it for
        /// the receiver as the other builders do.
        /// </summary>
        private void DiagnosisReportBundale()
        {
            string encounterid = ReadBundlePatient(out Patient patient, out Practitioner practitioner, out Organization organization, out string date);
            pdfbyteforfinalpdfreportdiagnosis = "";
            try
            {
                combinepdfmergeredkworffnaldpathology(encounterid);
            }
            catch
            {
            }
            string reportbyte = pdfbyteforfinalpdfreportdiagnosis;
            pdfbytefepriscriptionrecorfdFinalpdfonle = reportbyte;

            string uuidreport = Guid.NewGuid().ToString();
            DiagnosticReport diagnosticReport = new DiagnosticReport
            {
                Id = uuidreport,
                Meta = new Meta { Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DiagnosticReportLab" } },
                Status = DiagnosticReport.DiagnosticReportStatus.Final,
                Code = new CodeableConcept("http://snomed.info/sct", "721981007", "Diagnostic studies report", null),
                Subject = new ResourceReference("urn:uuid:" + patient.Id, "Patient"),
                Issued = DateTimeOffset.UtcNow,
                Performer = new List<ResourceReference>() { new ResourceReference("urn:uuid:" + organization.Id, organization.Name) },
                PresentedForm = new List<Attachment>()
                {
                    new Attachment()
                    {
                        ContentType = "application/pdf",
                        Language = "en-IN",
                        Data = Convert.FromBase64String(reportbyte),
                        Title = "Pathology report"
                    }
                }
            };
            FinishBundle("DiagnosticReportRecord", "Diagnostic Report", "721981007", "AMB", "ambulatory",
                patient, practitioner, organization, date, diagnosticReport, "Pathology report");
        }

        /// <summary>
        /// Reads the visit row (tblreception_detail.[20newrecord5] = finalpatientmasterautoiddeta)
        /// into Patient, Practitioner and Organization resources; returns its rep_detailid.
        /// </summary>
        private string ReadBundlePatient(out Patient patient, out Practitioner practitioner, out Organization organization, out string date)
        {
            string encounterid = "", practitionerid = "", facilityname = "", name = "", gender = "", birthday = "", phoneno = "";
            date = DateTime.UtcNow.ToString("yyyy-MM-dd");
            string query = "select t1.rep_detailid as 'PatientID',t1.[20newrecord1],t3.Lab_name,FORMAT(t1.Currentdate,'yyyy-MM-dd') as 'date',FORMAT(t.checkdate,'yyyy-MM-dd') as 'birthday',concat(t.fax,' ',t.Patientname) as 'Patientname1',t.phno,t.Sex from tblreception t inner join tblreception_detail t1 on (t.repid=t1.repid) inner join tbllab_profile t3 on (t1.Statusdepartment=t3.Statusofdepartment) where t1.[20newrecord5]=@uuidh order by t1.rep_detailid desc";
            using (SqlConnection con = new SqlConnection(_configuration.GetConnectionString("DatabaseConnection")))
            {
                SqlCommand select = new SqlCommand(query, con);
                select.Parameters.AddWithValue("@uuidh", finalpatientmasterautoiddeta ?? "");
                DataSet ds = new DataSet();
                new SqlDataAdapter(select).Fill(ds);
                if (ds.Tables[0].Rows.Count != 0)
                {
                    DataRow row = ds.Tables[0].Rows[0];
                    encounterid = row["PatientID"].ToString();
                    practitionerid = row["20newrecord1"].ToString();
                    facilityname = row["Lab_name"].ToString();
                    name = row["Patientname1"].ToString();
                    gender = row["Sex"].ToString();
                    birthday = row["birthday"].ToString();
                    phoneno = row["phno"].ToString();
                    date = row["date"].ToString();
                }
            }
            AdministrativeGender gendertype;
            Enum.TryParse<AdministrativeGender>(gender, true, out gendertype);
            patient = new Patient
            {
                Id = Guid.NewGuid().ToString(),
                Meta = new Meta { Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Patient" } },
                Name = new List<HumanName>() { new HumanName() { Text = name } },
                Telecom = new List<ContactPoint>() { new ContactPoint(ContactPoint.ContactPointSystem.Phone, ContactPoint.ContactPointUse.Home, phoneno) },
                Gender = gendertype,
                BirthDate = birthday
            };
            practitioner = new Practitioner
            {
                Id = Guid.NewGuid().ToString(),
                Meta = new Meta { Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Practitioner" } },
                Name = new List<HumanName>() { new HumanName() { Text = practitionerid } }
            };
            organization = new Organization
            {
                Id = Guid.NewGuid().ToString(),
                Meta = new Meta { Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Organization" } },
                Name = facilityname
            };
            return encounterid;
        }

        /// <summary>
        /// Puts the Composition of the given record type first, then the patient, practitioner,
        /// organization, encounter and the record's resource, serializes the document bundle and
        /// encrypts it (createencrypdetaldsd).
        /// </summary>
        private void FinishBundle(string profile, string title, string snomedcode, string encounterclass, string encounterclassname,
            Patient patient, Practitioner practitioner, Organization organization, string date, Resource record, string sectiontitle)
        {
            DateTimeOffset lastupdated = DateTimeOffset.UtcNow;
            Bundle bundle = new Bundle
            {
                Id = Guid.NewGuid().ToString(),
                Type = Bundle.BundleType.Document,
                Timestamp = lastupdated,
                Identifier = new Identifier("https://www.nrces.in/bundle", Guid.NewGuid().ToString()),
                Meta = new Meta
                {
                    VersionId = "1",
                    LastUpdated = lastupdated,
                    Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/DocumentBundle" },
                    Security = new List<Coding>() { new Coding("http://terminology.hl7.org/CodeSystem/v3-Confidentiality", "V", "very restricted") }
                }
            };
            Encounter encounter = new Encounter
            {
                Id = Guid.NewGuid().ToString(),
                Meta = new Meta { Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/Encounter" } },
                Status = Encounter.EncounterStatus.Finished,
                Class = new Coding("http://terminology.hl7.org/CodeSystem/v3-ActCode", encounterclass, encounterclassname),
                Subject = new ResourceReference("urn:uuid:" + patient.Id, "Patient"),
                Period = new Period() { Start = date }
            };
            Composition composition = new Composition
            {
                Id = Guid.NewGuid().ToString(),
                Meta = new Meta { Profile = new[] { "https://nrces.in/ndhm/fhir/r4/StructureDefinition/" + profile }, VersionId = "1", LastUpdated = lastupdated },
                Status = CompositionStatus.Final,
                Type = new CodeableConcept("http://snomed.info/sct", snomedcode, title, null),
                Title = title,
                Date = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                Subject = new ResourceReference("urn:uuid:" + patient.Id, "Patient"),
                Encounter = new ResourceReference("urn:uuid:" + encounter.Id, "Encounter"),
                Author = new List<ResourceReference>() { new ResourceReference("urn:uuid:" + practitioner.Id, practitioner.Name[0].Text) },
                Custodian = new ResourceReference("urn:uuid:" + organization.Id, organization.Name),
                Section = new List<Composition.SectionComponent>()
                {
                    new Composition.SectionComponent()
                    {
                        Title = sectiontitle,
                        Code = new CodeableConcept("http://snomed.info/sct", snomedcode, title, null),
                        Entry = new List<ResourceReference>() { new ResourceReference("urn:uuid:" + record.Id) }
                    }
                }
            };
            foreach (Resource resource in new Resource[] { composition, patient, practitioner, organization, encounter, record })
            {
                bundle.Entry.Add(new Bundle.EntryComponent { FullUrl = "urn:uuid:" + resource.Id, Resource = resource });
            }
            createencrypdetaldsd(new FhirJsonSerializer().SerializeToString(bundle, Hl7.Fhir.Rest.SummaryType.False));
        }
    }
}
