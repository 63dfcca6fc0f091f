/*
 * Shows one stored FHIR document as a page: ViewRecord reads a row by id from
 * abdmtblaccessuhidfinal, parses its contenddetailsd JSON into a FHIR Bundle, and flattens the
 * bundle's resources into lists of M3fillrecord rows that the view shows under headings. The
 * publickeyx509 column acts as a record-type switch (Invoice, WellnessRecord, ImmunizationRecord,
 * DischargeSummary, OPConsultation, DiagnosticReport, Prescription) that decides which extraction
 * passes run and which lists get filled. Composition section entries are tied to bundle resources
 * by exact string equality between the entry reference and each bundle entry's FullUrl. Many
 * passes read structured data first, by resource type or category, and fall back to walking
 * composition sections by title when that yields nothing. An exception during the lookup returns a
 * 500; an exception after it is swallowed, and the view gets a model holding whatever rows were
 * gathered up to that point.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using System.Text.Json;
using Hl7.Fhir.Serialization;
using Microsoft.Data.SqlClient;
using Hl7.Fhir.Model; // Ensure this is imported for FHIR classes
using Org.BouncyCastle.Asn1.Ocsp;
using System.Security.Cryptography;
using Hl7.Fhir.Utility;
using WebApplication1.Controllers;
using Microsoft.AspNetCore.Mvc.Rendering;
using WebApplication1.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.DataProtection;

namespace WebApplication1.Controllers
{
    public partial class ABDMM3Controller : Controller
    {
        /// <summary>
        /// Action that renders one stored record, with id matched against the id column of
        /// abdmtblaccessuhidfinal. It returns a bare 500 status only when the database query or
        /// adapter fill throws. Every other outcome, including a missing row or a failure while
        /// parsing or extracting, still returns the view with an M3fillrecord model whose lists may
        /// be partly or wholly empty. The model's Bundle property receives the class-level bundle
        /// member that the parse step assigns, not a local variable.
        /// </summary>
        public IActionResult ViewRecord(string id)
        {
            // r3 is the view model. The lists are built on their own and only attached to r3 after
            // the outer try/catch, so rows gathered before an exception still reach the view.
            M3fillrecord r3 = new M3fillrecord();
            // Where each list ends up on r3: l3 usersinfo (patient information, generic
            // observation rows, the invoice heading row), l4 invoicerecord1, l5 medicine1, l6
            // chief complaints, l8 and l22 the two vital slots, l20 medical history, l21 family
            // history, l23 test1, l24 test2, l26 procedures, l27 allergies, l28 next visit, l29
            // immunizations, l30 vital3 (section-grouped observations).
            List<M3fillrecord> l3 = new List<M3fillrecord>();
            List<M3fillrecord> l4 = new List<M3fillrecord>();
            List<M3fillrecord> l5 = new List<M3fillrecord>();
            List<M3fillrecord> l6 = new List<M3fillrecord>();
            List<M3fillrecord> l8 = new List<M3fillrecord>();
            List<M3fillrecord> l20 = new List<M3fillrecord>();
            List<M3fillrecord> l21 = new List<M3fillrecord>();
            List<M3fillrecord> l22 = new List<M3fillrecord>();
            List<M3fillrecord> l23 = new List<M3fillrecord>();
            List<M3fillrecord> l24 = new List<M3fillrecord>();
            List<M3fillrecord> l26 = new List<M3fillrecord>();
            List<M3fillrecord> l27 = new List<M3fillrecord>();
            List<M3fillrecord> l28 = new List<M3fillrecord>();
            List<M3fillrecord> l29 = new List<M3fillrecord>();
            List<M3fillrecord> l30 = new List<M3fillrecord>();
            // Both are read from the matched row's privatekey and publickeyx509 columns.
            // publickkey is the value every later branch compares against record-type names, and
            // it stays empty when no row matches.
            string privatekey = "";
            string publickkey = "";
            try
            {
                // Holds the bundle JSON from the contenddetailsd column and stays empty when no
                // row matches. The same variable is reused further down as a 0/1 marker in the
                // second medication pass, after its JSON has already been parsed.
                string supportlnsupport = "";
                // The connection string is looked up under the name DatabaseConnection in
                // configuration and used for both connections below.
                string connectionString = _configuration.GetConnectionString("DatabaseConnection");
                using SqlConnection con = new SqlConnection(connectionString);
                // The requested id is written to session under this key before any lookup, with a
                // null id stored as an empty string, so the value is kept even when the record is
                // missing or extraction fails.
                HttpContext.Session.SetString("automasteidviewrecordworkig", id ?? "");
                // This connection is opened inside the outer try only, so a failure to open it
                // lands in the final empty catch and yields an empty model rather than a 500. The
                // record itself is read through con1 below.
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                // Only this inner try turns an exception into a 500 response. It covers the query
                // and the adapter fill, not the FHIR parsing and extraction that follow.
                try
                {
                    // The query can return several rows for one id; only the first row is read
                    // below and the rest are ignored.
                    string query = "select id,masterid,contenddetailsd,uploadid,privatekey,publickeyx509 from [abdmtblaccessuhidfinal] where id=@id ";
                    DataSet ds = new DataSet();
                    using SqlConnection con1 = new SqlConnection(connectionString);
                    if (con1.State == ConnectionState.Closed)
                    {
                        con1.Open();
                    }
                    SqlCommand cmd = new SqlCommand(query, con1);
                    // A null id is sent as DBNull. Under SQL's null comparison rules id = NULL is
                    // not true for any row, so the result set is simply empty rather than the
                    // query failing.
                    cmd.Parameters.AddWithValue("@id", (object)id ?? DBNull.Value);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    // Fill creates Tables[0] for a select even when no rows come back, so the
                    // Rows.Count test is what keeps the column reads below from indexing a missing
                    // row.
                    da.Fill(ds);
                    if (ds != null && ds.Tables[0].Rows.Count != 0)
                    {
                        // Each column is read with ToString, so a database NULL becomes an empty
                        // string. In this method publickeyx509 is only ever compared with
                        // record-type names such as Invoice or DischargeSummary.
                        privatekey = ds.Tables[0].Rows[0]["privatekey"].ToString();
                        publickkey = ds.Tables[0].Rows[0]["publickeyx509"].ToString();
                        supportlnsupport = ds.Tables[0].Rows[0]["contenddetailsd"].ToString();
                    }
                }
                catch (Exception ex)
                {
                    // The exception message is written to the console and the response is a
                    // status-only 500 with no view.
                    Console.WriteLine("Error loading record: " + ex.Message);
                    return StatusCode(500);
                }
                // When the lookup found no row this is the empty string. If parsing throws, every
                // extraction step below is skipped through the outer catch and all lists stay
                // empty.
                string jo = supportlnsupport;
                var parser = new FhirJsonParser();
                // The parsed Bundle is assigned to the class-level bundle member rather than a
                // local; that member is what r3.Bundle hands to the view at the end, and it is not
                // reassigned when Parse throws.
                bundle = parser.Parse<Bundle>(jo);
                // Only the first Composition in the bundle is taken here. The same composition is
                // walked later by the Condition fallbacks for chief complaints, histories,
                // investigations, procedures and allergies, so when the bundle has no Composition
                // those fallbacks throw into the outer catch once they are reached.
                var composition = bundle.Entry.Select(e => e.Resource).OfType<Composition>().FirstOrDefault();
                if (composition != null && composition.Section != null)
                {
                    Console.WriteLine("\nComposition sections linking to Conditions:");
                    // This section loop serves two cases: for Invoice records it lists invoices,
                    // and for every other type it lists medications or patient-information
                    // Conditions. Sections whose Entry list is null are skipped entirely, whatever
                    // their title.
                    foreach (var sectionB in composition.Section)
                    {
                        if (sectionB.Entry != null)
                        {
                            // The invoice listing is driven by the bundle's Invoice resources, not
                            // by the entries the section references. The section title only
                            // decides whether the listing runs, and it runs once for every section
                            // with one of the three accepted titles.
                            if(publickkey == "Invoice")
                            {
                                if (sectionB.Title == "Invoice Details" || sectionB.Title == "Pharmacy Invoice Record" || sectionB.Title == "Consultation Invoice Details")
                                {
                                    foreach (var entry in bundle.Entry)
                                    {
                                        // should is declared inside the entry loop, so it resets
                                        // for each bundle entry and every Invoice resource gets
                                        // its own heading row in l3.
                                        string should = "";
                                        var resource = entry.Resource;
                                        if (resource is Invoice invoice)
                                        {
                                            // The totals are nullable decimals; calling ToString
                                            // on an absent nullable value gives an empty string,
                                            // so a missing TotalNet or TotalGross still produces
                                            // its row, just with an empty amount.
                                            var va1 = invoice.TotalNet?.Value;
                                            var va2 = invoice.TotalGross?.Value;
                                            foreach (var lineItem in invoice.LineItem)
                                            {
                                                // Each price component of each line item becomes one
                                                // detail row in l4, in line-item order, holding the
                                                // component's code text, amount and currency.
                                                foreach (var priceComponent in lineItem.PriceComponent)
                                                {
                                                    var priceType = priceComponent.Type;
                                                    var name= priceComponent.Code?.Text;
                                                    var va = priceComponent.Amount?.Value;
                                                    var currency = priceComponent.Amount?.Currency;
                                                    M3fillrecord mr1 = new M3fillrecord();
                                                    mr1.Firstrecord = name;
                                                    // The first price component of an invoice also
                                                    // produces a heading row in l3 with Headingname
                                                    // InvoiceRecord and the fixed Firstrecord
                                                    // Consultation, replacing the name set just above.
                                                    // The component's own data still goes to l4 like any
                                                    // other. Example: an invoice with two line items of
                                                    // one component each gives one l3 row and four l4
                                                    // rows: two components, then TotalNet, then
                                                    // TotalGross.
                                                    if (should == "")
                                                    {
                                                        mr1.Headingname = "InvoiceRecord";
                                                        should = "InvoiceRecord";
                                                        mr1.Firstrecord = "Consultation";
                                                        l3.Add(mr1);
                                                        M3fillrecord mr12 = new M3fillrecord();
                                                        mr12.Headingname = "";
                                                        mr12.Firstrecord = name;
                                                        mr12.secondrecord = va.ToString();
                                                        mr12.thirdtrecord = currency.ToString();
                                                        l4.Add(mr12);
                                                    }
                                                    else
                                                    {
                                                        // Every later component only adds a detail row; mr1
                                                        // built above is dropped without being added
                                                        // anywhere.
                                                        M3fillrecord mr123 = new M3fillrecord();
                                                        mr123.Headingname = "";
                                                        mr123.Firstrecord = name;
                                                        mr123.secondrecord = va.ToString();
                                                        mr123.thirdtrecord = currency.ToString();
                                                        l4.Add(mr123);
                                                    }
                                                }
                                            }
                                            // The two total rows are appended after all components
                                            // of the same invoice, with their label in
                                            // Firstrecord, the amount in secondrecord and no
                                            // currency column.
                                            M3fillrecord mr1234 = new M3fillrecord();
                                            mr1234.Headingname = "";
                                            mr1234.Firstrecord = "TotalNet";
                                            mr1234.secondrecord = va1.ToString();
                                            l4.Add(mr1234);
                                            M3fillrecord mr12345 = new M3fillrecord();
                                            mr12345.Headingname = "";
                                            mr12345.Firstrecord = "TotalGross";
                                            mr12345.secondrecord = va2.ToString();
                                            l4.Add(mr12345);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For non-invoice records, a section titled Medications or
                                // Medicine Name triggers a listing of every MedicationRequest in
                                // the bundle into l5, whichever entries that section actually
                                // references. The later medication pass near the end also appends
                                // to l5 for record types other than OPConsultation,
                                // DischargeSummary and Prescription.
                                if (sectionB.Title == "Medications" || sectionB.Title == "Medicine Name")
                                {
                                    var medications = bundle.Entry.Select(e => e.Resource).OfType<MedicationRequest>().ToList();
                                    string ytd = "0";
                                    // The empty catch stops this medication listing at the first
                                    // exception, keeps rows already added, and lets the section
                                    // loop carry on.
                                    try
                                    {
                                        foreach (var medicationRequest in medications)
                                        {
                                            M3fillrecord mr1 = new M3fillrecord();
                                            string ddg = "";

                                            // Check if the Medication is CodeableConcept
                                            if (medicationRequest.Medication is CodeableConcept medicationCodeable)
                                            {
                                                var displayValue = medicationCodeable.Coding?.FirstOrDefault()?.Code;
                                                var displayValueee = medicationCodeable.Coding?.FirstOrDefault()?.Display;

                                                // The reason is the Display of the first Coding
                                                // across all reason codes in order. If that is null
                                                // or empty, the Text of the first reason code is
                                                // used instead. Example: a single reason code with
                                                // no codings and text fever gives fever.
                                                var displayValues = medicationRequest.ReasonCode?.SelectMany(rc => rc.Coding ?? new List<Coding>()
                                                                ).FirstOrDefault()?.Display; // Get the first display value

                                                if (string.IsNullOrEmpty(displayValues))
                                                {
                                                    displayValues = medicationRequest.ReasonCode?.FirstOrDefault()?.Text; // Fallback to text
                                                }
                                                ddg = displayValues; // Display the value

                                                // The name is the first coding's Display, falling
                                                // back to the concept's Text only when Display is
                                                // null; an empty Display string is kept as it is.
                                                if (displayValueee == null)
                                                {
                                                    mr1.Firstrecord = medicationCodeable.Text;
                                                }
                                                else
                                                {
                                                    mr1.Firstrecord = displayValueee;
                                                }
                                                mr1.Headingname = "Medicine Name";
                                                ytd = "1";
                                            }
                                            mr1.fiverecord = ddg;

                                            // Dosage text, route display and method display all
                                            // come from the first DosageInstruction only; later
                                            // instructions are not shown, and any missing piece
                                            // leaves its column null.
                                            mr1.secondrecord = medicationRequest.DosageInstruction?.FirstOrDefault()?.Text;
                                            mr1.thirdtrecord = medicationRequest.DosageInstruction?.FirstOrDefault()?.Route?.Coding?.FirstOrDefault()?.Display;
                                            mr1.fourthrecord = medicationRequest.DosageInstruction?.FirstOrDefault()?.Method?.Coding?.FirstOrDefault()?.Display;
                                            l5.Add(mr1);
                                        }
                                    }
                                    catch { }
                                }
                                else if (sectionB.Title == "Patient Information")
                                {
                                    // A Patient Information section adds one l3 row per referenced
                                    // Condition, showing the Condition's first coding Display
                                    // under the section title. Entries that do not resolve to a
                                    // Condition are skipped.
                                    foreach (var sectionEntry in sectionB.Entry)
                                    {
                                        M3fillrecord mr = new M3fillrecord();

                                        // Find the corresponding entry in the bundle
                                        var refUrl = sectionEntry.Reference;
                                        // Resolution is exact string equality between the section
                                        // reference and FullUrl, so a reference written in another
                                        // form than the FullUrl, such as a relative resource path
                                        // against a urn-style FullUrl, finds nothing.
                                        var condition = bundle.Entry
                                            .Where(e => e.FullUrl == refUrl)
                                            .Select(e => e.Resource)
                                            .OfType<Condition>()
                                            .FirstOrDefault();

                                        // Process the Condition resource
                                        if (condition != null && sectionB.Title != "" && sectionB.Title != null)
                                        {
                                            mr.Headingname = sectionB.Title;
                                            mr.Firstrecord = condition.Code?.Coding?.FirstOrDefault()?.Display;
                                            l3.Add(mr);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The wellness pass walks every Composition in the bundle, not only the first, and
                // adds each section's observations to l30 with the section title as heading, or
                // N/A when the title is missing.
                if (publickkey == "WellnessRecord")
                {
                    foreach (var entry in bundle.Entry)
                    {
                        var resource = entry.Resource;

                        if (resource is Composition composition2)
                        {

                            foreach (var section in composition2.Section)
                            {
                                var sectionTitle = section.Title ?? "N/A";

                                // Sections without entries are skipped before any reference
                                // lookup.
                                if (section.Entry == null) continue;

                                foreach (var sectionEntry in section.Entry)
                                {
                                    // The section reference is resolved by exact FullUrl match; an
                                    // unresolved reference leaves entryResource null.
                                    var entryResource = bundle.Entry.FirstOrDefault(e => e.FullUrl == sectionEntry.Reference)?.Resource;

                                    // A resolved resource that is not a DiagnosticReport with
                                    // results is tried as an Observation directly; anything else,
                                    // such as an unresolved reference, a Condition or a report
                                    // with no results, adds nothing. The continue ensures the
                                    // result loop below runs only for reports, which is also what
                                    // lets report be used there.
                                    if (!(entryResource is DiagnosticReport report) || report.Result == null)
                                    {
                                        var observation = entryResource as Observation;
                                        if (observation != null)
                                        {
                                            // The test label is Code.Text, else the first coding's
                                            // code, else an empty string.
                                            var codeText = observation.Code?.Text ?? observation.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                            // Quantity values give their number, CodeableConcept
                                            // values give Text or else the first coding's code,
                                            // any other value type uses its ToString, and a
                                            // missing value gives an empty string. Example: a
                                            // Quantity of 72 with unit beats/min yields
                                            // secondrecord 72 and thirdtrecord beats/min.
                                            var valueText = observation.Value is Quantity vq ? vq.Value?.ToString() ?? "" :
                                                            observation.Value is CodeableConcept vcv ? vcv.Text ?? vcv.Coding?.FirstOrDefault()?.Code ?? "" :
                                                            observation.Value?.ToString() ?? "";
                                            // The unit column is filled only for Quantity values;
                                            // for all other value types it is empty.
                                            var unit = (observation.Value as Quantity)?.Unit ?? "";

                                            l30.Add(new M3fillrecord
                                            {
                                                Headingname = sectionTitle,
                                                Firstrecord = codeText,
                                                secondrecord = valueText,
                                                thirdtrecord = unit
                                            });
                                        }
                                        continue;
                                    }
                                    // Inside Composition section
                                    foreach (var obsRef in report.Result)
                                    {
                                        var obsEntry = bundle.Entry.FirstOrDefault(e => e.FullUrl == obsRef.Reference)?.Resource;
                                        var obs = obsEntry as Observation;
                                        if (obs != null)
                                        {
                                            var testName = obs.Code?.Text ?? obs.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                            var resultText = obs.Value is Quantity qVal
                                                ? qVal.Value?.ToString() ?? ""
                                                : obs.Value is CodeableConcept cVal
                                                    ? cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? ""
                                                    : obs.Value?.ToString() ?? "";

                                            var resultUnit = (obs.Value as Quantity)?.Unit ?? "";

                                            l30.Add(new M3fillrecord
                                            {
                                                Headingname = sectionTitle,
                                                Firstrecord = testName,
                                                secondrecord = resultText,
                                                thirdtrecord = resultUnit
                                            });
                                        }
                                    }
                                }
                            }

                        }
                    }
                }

                // Immunization records get one l29 row per Immunization in bundle order, with
                // vaccine in Firstrecord, manufacturer in secondrecord, date in thirdtrecord, lot
                // number in fourthrecord and dose number in fiverecord.
                if (publickkey == "ImmunizationRecord")
                {
                    var immunizations = bundle.Entry.Select(e => e.Resource).OfType<Immunization>().ToList();
                    // An exception inside this try is logged and ends the immunization listing,
                    // keeping rows already added; the later passes still run.
                    try
                    {
                        foreach (var immunization in immunizations)
                        {
                            M3fillrecord mr = new M3fillrecord();
                            var manufacturer = immunization.Manufacturer?.Display;
                            var lotNumber = immunization.LotNumber;
                            var vaccineName = immunization.VaccineCode?.Text;
                            // A fixed offset of five hours thirty minutes is passed to
                            // ToDateTimeOffset before the date is formatted as dd-MM-yyyy.
                            var indiaOffset = new TimeSpan(5, 30, 0);
                            // Only an occurrence given as a FhirDateTime is shown; an occurrence
                            // in string form leaves the date column empty.
                            var occurrence = immunization.Occurrence as FhirDateTime;
                            var occurrenceDate = occurrence?.ToDateTimeOffset(indiaOffset).ToString("dd-MM-yyyy") ?? "";
                            var doseNumber = "";
                            // The dose number comes from the first ProtocolApplied only.
                            // DoseNumber can be a positive integer or a string; any other form, or
                            // no protocol at all, leaves the column empty.
                            if (immunization.ProtocolApplied != null && immunization.ProtocolApplied.Count > 0)
                            {
                                var protocol = immunization.ProtocolApplied.First();
                                if (protocol.DoseNumber is PositiveInt positiveDose)
                                {
                                    doseNumber = positiveDose.Value.ToString();
                                }
                                else if (protocol.DoseNumber is FhirString stringDose)
                                {
                                    doseNumber = stringDose.Value;
                                }
                            }

                            // When the vaccine has no Text, the row falls back to the first
                            // coding's Display and, failing that, to the Display of every coding
                            // in every ImmunizationRecommendation, joined with a comma and space.
                            // Example: recommendations coded with displays A and B give A, B; with
                            // none the result is an empty string.
                            if (vaccineName == null)
                            {
                                // Fall back to the vaccine coding, then to the recommended vaccines in the bundle
                                var recommendedVaccines = bundle.Entry
                                    .Where(e => e.Resource is ImmunizationRecommendation)
                                    .SelectMany(e => ((ImmunizationRecommendation)e.Resource).Recommendation)
                                    .SelectMany(r => r.VaccineCode.SelectMany(vc => vc.Coding.Select(c => new { c.Code, c.Display, c.System })))
                                    .ToList();
                                mr.Firstrecord = immunization.VaccineCode?.Coding?.FirstOrDefault()?.Display ?? string.Join(", ", recommendedVaccines.Select(v => v.Display));
                            }
                            else
                            {
                                // With Text present, it is used as the vaccine name without
                                // looking at the codings.
                                mr.Firstrecord = immunization.VaccineCode?.Text;
                            }
                            mr.secondrecord = manufacturer;
                            mr.thirdtrecord = occurrenceDate;
                            mr.fourthrecord = lotNumber;
                            mr.fiverecord = doseNumber;
                            l29.Add(mr);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error processing immunizations: " + ex.Message);
                    }
                }

                // These flags let only the first Observation row of the generic observation pass
                // carry a heading; every later row has a null Headingname.
                string headingflag = "";
                string investigationflag = "";

                // Discharge summaries fill l6, l20 and l21 from the bundle's Condition resources,
                // each list choosing Conditions by the text of their category.
                if (publickkey == "DischargeSummary")
                {
                    var ConditionList = bundle.Entry.Where(e => e.Resource is Condition)
                        .Select(e => e.Resource as Condition)
                        .ToList();

                    // A Condition qualifies when any category Text equals Chief Complaint ignoring
                    // case; category codings are not consulted. Each row shows Code.Text and the
                    // text of the first note, with the third column set to an empty string.
                    l6 = ConditionList
                    .Where(c => c.Category?.Any(cat => string.Equals(cat.Text, "Chief Complaint", StringComparison.OrdinalIgnoreCase)) == true)
                    .Select(c => new M3fillrecord
                    {
                        Headingname = "Chief Complaint",
                        Firstrecord = c.Code.Text,
                        secondrecord = c.Note?.FirstOrDefault()?.Text,
                        thirdtrecord = ""
                    })
                    .ToList();

                    // Fallback when no category matched: walk the first Composition's sections
                    // and, for a section titled exactly Chief complaints, add each referenced
                    // Condition's first coding Display. The title test is case-sensitive, unlike
                    // the category test above.
                    if (l6 == null || l6.Count == 0)
                    {
                        foreach (var sect in composition.Section)
                        {
                            if (sect.Entry != null)
                            {
                                foreach (var sectionEntry in sect.Entry)
                                {
                                    M3fillrecord mr = new M3fillrecord();

                                    // Find the corresponding entry in the bundle
                                    var refUrl = sectionEntry.Reference;
                                    var condition = bundle.Entry
                                        .Where(e => e.FullUrl == refUrl)
                                        .Select(e => e.Resource)
                                        .OfType<Condition>()
                                        .FirstOrDefault();

                                    // Process the Condition resource
                                    if (condition != null && sect.Title == "Chief complaints" && sect.Title != null && sect.Title != "")
                                    {
                                        mr.Headingname = sect.Title;
                                        mr.Firstrecord = condition.Code?.Coding?.FirstOrDefault()?.Display;
                                        l6.Add(mr);
                                    }
                                }
                            }
                        }
                    }


                    // Same selection for Medical History categories, again case-insensitive on
                    // category Text only.
                    l20 = ConditionList
                    .Where(c => c.Category?.Any(cat => string.Equals(cat.Text, "Medical History", StringComparison.OrdinalIgnoreCase)) == true)
                    .Select(c => new M3fillrecord
                    {
                        Headingname = "Medical History",
                        Firstrecord = c.Code.Text,
                        secondrecord = c.Note?.FirstOrDefault()?.Text,
                        thirdtrecord = ""
                    })
                    .ToList();

                    // Fallback for medical history uses Conditions referenced from a section
                    // titled exactly Medical History.
                    if (l20 == null || l20.Count == 0)
                    {
                        foreach (var sect in composition.Section)
                        {
                            if (sect.Entry != null)
                            {
                                foreach (var sectionEntry in sect.Entry)
                                {
                                    M3fillrecord mr = new M3fillrecord();

                                    // Find the corresponding entry in the bundle
                                    var refUrl = sectionEntry.Reference;
                                    var condition = bundle.Entry
                                        .Where(e => e.FullUrl == refUrl)
                                        .Select(e => e.Resource)
                                        .OfType<Condition>()
                                        .FirstOrDefault();

                                    // Process the Condition resource
                                    if (condition != null && sect.Title == "Medical History" && sect.Title != null && sect.Title != "")
                                    {
                                        mr.Headingname = sect.Title;
                                        mr.Firstrecord = condition.Code?.Coding?.FirstOrDefault()?.Display;
                                        l20.Add(mr);
                                    }
                                }
                            }
                        }
                    }

                    // Same selection for Family History categories.
                    l21 = ConditionList
                    .Where(c => c.Category?.Any(cat => string.Equals(cat.Text, "Family History", StringComparison.OrdinalIgnoreCase)) == true)
                    .Select(c => new M3fillrecord
                    {
                        Headingname = "Family History",
                        Firstrecord = c.Code.Text,
                        secondrecord = c.Note?.FirstOrDefault()?.Text,
                        thirdtrecord = ""
                    })
                    .ToList();

                    // Fallback for family history uses Conditions referenced from a section titled
                    // exactly Family History.
                    if (l21 == null || l21.Count == 0)
                    {
                        foreach (var sect in composition.Section)
                        {
                            if (sect.Entry != null)
                            {
                                foreach (var sectionEntry in sect.Entry)
                                {
                                    M3fillrecord mr = new M3fillrecord();

                                    // Find the corresponding entry in the bundle
                                    var refUrl = sectionEntry.Reference;
                                    var condition = bundle.Entry
                                        .Where(e => e.FullUrl == refUrl)
                                        .Select(e => e.Resource)
                                        .OfType<Condition>()
                                        .FirstOrDefault();

                                    // Process the Condition resource
                                    if (condition != null && sect.Title == "Family History" && sect.Title != null && sect.Title != "")
                                    {
                                        mr.Headingname = sect.Title;
                                        mr.Firstrecord = condition.Code?.Coding?.FirstOrDefault()?.Display;
                                        l21.Add(mr);
                                    }
                                }
                            }
                        }
                    }
                   

                    // Extract all Observations capturing vital signs
                    var observations = bundle.Entry.Where(e => e.Resource is Observation)
                        .Select(e => e.Resource as Observation)
                        .ToList();
                   
                }
                // Second discharge-summary pass: observations from sections titled Vital Signs,
                // Physical Examination or Body Measurement go to l30, each row headed by its
                // section title.
                if (publickkey == "DischargeSummary")
                {
                    // Iterate through the bundle to find the Composition resource


                    foreach (var entry in bundle.Entry)
                    {
                        var resource = entry.Resource;

                        if (resource is Composition composition3)
                        {

                            foreach (var section in composition3.Section)
                            {
                                var sectionTitle = section.Title ?? "N/A";

                                // Check if the section title is 'Vital Signs' or 'Physical Examination'
                                if (sectionTitle == "Vital Signs" || sectionTitle == "Physical Examination")
                                {
                                    // Find the Observation resources referenced in this section
                                    if (section.Entry != null)
                                    {
                                        foreach (var sectionEntry in section.Entry)
                                        {
                                            // Find the corresponding entry in the bundle
                                            var refUrl = sectionEntry.Reference;
                                            // The section entry is resolved by exact FullUrl match
                                            // before its type is checked.
                                            var entryResource = bundle.Entry.FirstOrDefault(e => e.FullUrl == refUrl)?.Resource;

                                            // A DiagnosticReport with results is expanded into its
                                            // referenced Observations; any other resolved resource
                                            // is tried as a direct Observation, and one that is
                                            // neither adds nothing.
                                            if (entryResource is DiagnosticReport diagnosticReport && diagnosticReport.Result != null)
                                            {
                                                foreach (var obsRef in diagnosticReport.Result)
                                                {
                                                    // A result reference that does not resolve, or
                                                    // resolves to something other than an Observation,
                                                    // is skipped.
                                                    var obsEntry = bundle.Entry.FirstOrDefault(e => e.FullUrl == obsRef.Reference)?.Resource;
                                                    var observation = obsEntry as Observation;

                                                    if (observation != null)
                                                    {
                                                        var tests = observation.Code?.Text ?? observation.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                                        var testreslue = observation.Value is Quantity qVal
                                                            ? qVal.Value?.ToString() ?? ""
                                                            : observation.Value is CodeableConcept cVal
                                                                ? cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? ""
                                                                : observation.Value?.ToString() ?? "";

                                                        // As in the wellness pass, the unit is read only
                                                        // from a Quantity value.
                                                        var testunite = (observation.Value as Quantity)?.Unit ?? "";
                                                        l30.Add(new M3fillrecord
                                                        {
                                                            Headingname = sectionTitle,
                                                            Firstrecord = tests,
                                                            secondrecord = testreslue,
                                                            thirdtrecord = testunite
                                                        });
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // fallback: direct observation reference
                                                var observation = entryResource as Observation;
                                                if (observation != null)
                                                {

                                                    var tests = observation.Code?.Text ?? observation.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                                    var testreslue = observation.Value is Quantity qVal
                                                        ? qVal.Value?.ToString() ?? ""
                                                        : observation.Value is CodeableConcept cVal
                                                            ? cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? ""
                                                            : observation.Value?.ToString() ?? "";

                                                    var testunite = (observation.Value as Quantity)?.Unit ?? "";
                                                    l30.Add(new M3fillrecord
                                                    {
                                                        Headingname = sectionTitle,
                                                        Firstrecord = tests,
                                                        secondrecord = testreslue,
                                                        thirdtrecord = testunite
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }

                                else if (sectionTitle == "Body Measurement")
                                {
                                    // Find the Observation resources referenced in this section
                                    if (section.Entry != null)
                                    {
                                        // Body Measurement sections are handled the same way as
                                        // the two titles above, and their rows go to the same l30
                                        // list under the Body Measurement heading.
                                        foreach (var sectionEntry in section.Entry)
                                        {
                                            // Find the corresponding entry in the bundle
                                            var refUrl = sectionEntry.Reference;
                                            var entryResource = bundle.Entry.FirstOrDefault(e => e.FullUrl == refUrl)?.Resource;

                                            if (entryResource is DiagnosticReport diagnosticReport && diagnosticReport.Result != null)
                                            {
                                                foreach (var obsRef in diagnosticReport.Result)
                                                {
                                                    var obsEntry = bundle.Entry.FirstOrDefault(e => e.FullUrl == obsRef.Reference)?.Resource;
                                                    var observation = obsEntry as Observation;

                                                    if (observation != null)
                                                    {
                                                        var testNames = observation.Code?.Text ?? observation.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                                        var testreslues = observation.Value is Quantity qVal
                                                            ? qVal.Value?.ToString() ?? ""
                                                            : observation.Value is CodeableConcept cVal
                                                                ? cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? ""
                                                                : observation.Value?.ToString() ?? "";

                                                        var testunites = (observation.Value as Quantity)?.Unit ?? "";
                                                        l30.Add(new M3fillrecord
                                                        {
                                                            Headingname = sectionTitle,
                                                            Firstrecord = testNames,
                                                            secondrecord = testreslues,
                                                            thirdtrecord = testunites
                                                        });
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // fallback: direct observation reference
                                                var observation = entryResource as Observation;
                                                if (observation != null)
                                                {
                                                    var testNames = observation.Code?.Text ?? observation.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                                    var testreslues = observation.Value is Quantity qVal
                                                        ? qVal.Value?.ToString() ?? ""
                                                        : observation.Value is CodeableConcept cVal
                                                            ? cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? ""
                                                            : observation.Value?.ToString() ?? "";

                                                    var testunites = (observation.Value as Quantity)?.Unit ?? "";
                                                    l30.Add(new M3fillrecord
                                                    {
                                                        Headingname = sectionTitle,
                                                        Firstrecord = testNames,
                                                        secondrecord = testreslues,
                                                        thirdtrecord = testunites
                                                    });
                                                }
                                            }



                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Third discharge-summary pass: every section except the three vital-type titles
                // sends its observations to l23 as test rows. Sections that reference only
                // Conditions or medications add nothing here, since only Observations are read.
                // Because the branches below are chained with else, the OPConsultation pass and
                // the final fallback run only for records that are not discharge summaries.
                if (publickkey == "DischargeSummary")
                {
                    foreach (var entry in bundle.Entry)
                    {
                        var resource = entry.Resource;

                        if (resource is Composition composition3)
                        {

                            foreach (var section in composition3.Section)
                            {
                                var sectionTitle = section.Title ?? "N/A";

                                // Skip the vital sign, physical examination and body measurement sections
                                if (sectionTitle != "Vital Signs" && sectionTitle != "Physical Examination" && sectionTitle != "Body Measurement")
                                {
                                    // Find the Observation resources referenced in this section
                                    if (section.Entry != null)
                                    {
                                        foreach (var sectionEntry in section.Entry)
                                        {
                                            // Find the corresponding entry in the bundle
                                            var refUrl = sectionEntry.Reference;
                                            // The section entry is resolved by FullUrl, then
                                            // expanded as a report or read as a direct
                                            // Observation, the same rule as in the vital-type
                                            // pass.
                                            var entryResource = bundle.Entry.FirstOrDefault(e => e.FullUrl == refUrl)?.Resource;

                                            if (entryResource is DiagnosticReport diagnosticReport && diagnosticReport.Result != null)
                                            {
                                                foreach (var obsRef in diagnosticReport.Result)
                                                {
                                                    var obsEntry = bundle.Entry.FirstOrDefault(e => e.FullUrl == obsRef.Reference)?.Resource;
                                                    var observation = obsEntry as Observation;

                                                    if (observation != null)
                                                    {
                                                        var labtests = observation.Code?.Text ?? observation.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                                        var labtestvalues = observation.Value is Quantity qVal
                                                            ? qVal.Value?.ToString() ?? ""
                                                            : observation.Value is CodeableConcept cVal
                                                                ? cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? ""
                                                                : observation.Value?.ToString() ?? "";

                                                        var labtestvalues1 = (observation.Value as Quantity)?.Unit ?? "";
                                                        // Lab rows carry the section title, test label,
                                                        // value and unit, so the view can group test rows by
                                                        // the section they came from.
                                                        l23.Add(new M3fillrecord
                                                        {
                                                            Headingname = sectionTitle,
                                                            Firstrecord = labtests,
                                                            secondrecord = labtestvalues,
                                                            thirdtrecord = labtestvalues1
                                                        });
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // fallback: direct observation reference
                                                var observation = entryResource as Observation;
                                                if (observation != null)
                                                {
                                                    var labtests = observation.Code?.Text ?? observation.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                                    var labtestvalues = observation.Value is Quantity qVal
                                                        ? qVal.Value?.ToString() ?? ""
                                                        : observation.Value is CodeableConcept cVal
                                                            ? cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? ""
                                                            : observation.Value?.ToString() ?? "";

                                                    var labtestvalues1 = (observation.Value as Quantity)?.Unit ?? "";
                                                    l23.Add(new M3fillrecord
                                                    {
                                                        Headingname = sectionTitle,
                                                        Firstrecord = labtests,
                                                        secondrecord = labtestvalues,
                                                        thirdtrecord = labtestvalues1
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                else if (publickkey == "OPConsultation")
                {
                    // Consultation records fill l6, l20 and l21 with the same category-text
                    // selection and section fallbacks as discharge summaries, then add vitals and
                    // lab lists.
                    var ConditionList = bundle.Entry.Where(e => e.Resource is Condition)
                        .Select(e => e.Resource as Condition)
                        .ToList();

                    l6 = ConditionList
                    .Where(c => c.Category?.Any(cat => string.Equals(cat.Text, "Chief Complaint", StringComparison.OrdinalIgnoreCase)) == true)
                    .Select(c => new M3fillrecord
                    {
                        Headingname = "Chief Complaint",
                        Firstrecord = c.Code.Text,
                        secondrecord = c.Note?.FirstOrDefault()?.Text,
                        thirdtrecord = ""
                    })
                    .ToList();

                    // Fallback to Conditions referenced from a section titled exactly Chief
                    // complaints, walking the first Composition.
                    if (l6 == null || l6.Count == 0)
                    {
                        foreach (var sect in composition.Section)
                        {
                            if (sect.Entry != null)
                            {
                                foreach (var sectionEntry in sect.Entry)
                                {
                                    M3fillrecord mr = new M3fillrecord();

                                    // Find the corresponding entry in the bundle
                                    var refUrl = sectionEntry.Reference;
                                    var condition = bundle.Entry
                                        .Where(e => e.FullUrl == refUrl)
                                        .Select(e => e.Resource)
                                        .OfType<Condition>()
                                        .FirstOrDefault();

                                    // Process the Condition resource
                                    if (condition != null && sect.Title == "Chief complaints" && sect.Title != null && sect.Title != "")
                                    {
                                        mr.Headingname = sect.Title;
                                        mr.Firstrecord = condition.Code?.Coding?.FirstOrDefault()?.Display;
                                        l6.Add(mr);
                                    }
                                }
                            }
                        }
                    }


                    l20 = ConditionList
                    .Where(c => c.Category?.Any(cat => string.Equals(cat.Text, "Medical History", StringComparison.OrdinalIgnoreCase)) == true)
                    .Select(c => new M3fillrecord
                    {
                        Headingname = "Medical History",
                        Firstrecord = c.Code.Text,
                        secondrecord = c.Note?.FirstOrDefault()?.Text,
                        thirdtrecord = ""
                    })
                    .ToList();

                    // Fallback to Conditions referenced from a section titled exactly Medical
                    // History.
                    if (l20 == null || l20.Count == 0)
                    {
                        foreach (var sect in composition.Section)
                        {
                            if (sect.Entry != null)
                            {
                                foreach (var sectionEntry in sect.Entry)
                                {
                                    M3fillrecord mr = new M3fillrecord();

                                    // Find the corresponding entry in the bundle
                                    var refUrl = sectionEntry.Reference;
                                    var condition = bundle.Entry
                                        .Where(e => e.FullUrl == refUrl)
                                        .Select(e => e.Resource)
                                        .OfType<Condition>()
                                        .FirstOrDefault();

                                    // Process the Condition resource
                                    if (condition != null && sect.Title == "Medical History" && sect.Title != null && sect.Title != "")
                                    {
                                        mr.Headingname = sect.Title;
                                        mr.Firstrecord = condition.Code?.Coding?.FirstOrDefault()?.Display;
                                        l20.Add(mr);
                                    }
                                }
                            }
                        }
                    }

                    l21 = ConditionList
                    .Where(c => c.Category?.Any(cat => string.Equals(cat.Text, "Family History", StringComparison.OrdinalIgnoreCase)) == true)
                    .Select(c => new M3fillrecord
                    {
                        Headingname = "Family History",
                        Firstrecord = c.Code.Text,
                        secondrecord = c.Note?.FirstOrDefault()?.Text,
                        thirdtrecord = ""
                    })
                    .ToList();

                    // Fallback to Conditions referenced from a section titled exactly Family
                    // History.
                    if (l21 == null || l21.Count == 0)
                    {
                        foreach (var sect in composition.Section)
                        {
                            if (sect.Entry != null)
                            {
                                foreach (var sectionEntry in sect.Entry)
                                {
                                    M3fillrecord mr = new M3fillrecord();

                                    // Find the corresponding entry in the bundle
                                    var refUrl = sectionEntry.Reference;
                                    var condition = bundle.Entry
                                        .Where(e => e.FullUrl == refUrl)
                                        .Select(e => e.Resource)
                                        .OfType<Condition>()
                                        .FirstOrDefault();

                                    // Process the Condition resource
                                    if (condition != null && sect.Title == "Family History" && sect.Title != null && sect.Title != "")

                                    {
                                        mr.Headingname = sect.Title;
                                        mr.Firstrecord = condition.Code?.Coding?.FirstOrDefault()?.Display;
                                        l21.Add(mr);
                                    }
                                }
                            }
                        }
                    }
                    

                    // Extract all Observations capturing vital signs
                    var observations = bundle.Entry.Where(e => e.Resource is Observation)
                        .Select(e => e.Resource as Observation)
                        .ToList();
                    // l22 takes every Observation with a category coding code of vital-signs and
                    // emits one row for the observation plus one per component. Example: a
                    // blood-pressure Observation with no value and components 120 mmHg and 80 mmHg
                    // gives three rows: the observation label with empty value and unit, then 120
                    // with mmHg, then 80 with mmHg.
                    l22 = bundle.Entry
                    .Where(e => e.Resource is Observation)
                    .Select(e => e.Resource as Observation)
                    .Where(o =>
                        o.Category?.Any(c => c.Coding?.Any(code => code.Code == "vital-signs") == true) == true
                    )
                    .SelectMany(obs =>
                    {
                        List<M3fillrecord> results = new List<M3fillrecord>();

                        var codeText =
                            obs.Code?.Text ??
                            obs.Code?.Coding?.FirstOrDefault()?.Code ??
                            "";

                        var valueText = "";
                        var unit = "";

                        // A null Value matches the default case and gives an empty value text.
                        switch (obs.Value)
                        {
                            case Quantity qVal:
                                valueText = qVal.Value?.ToString() ?? "";
                                unit = qVal.Unit ?? "";
                                break;

                            case CodeableConcept cVal:
                                valueText =
                                    cVal.Text ??
                                    cVal.Coding?.FirstOrDefault()?.Code ??
                                    "";
                                break;

                            default:
                                valueText = obs.Value?.ToString() ?? "";
                                break;
                        }

                        results.Add(new M3fillrecord
                        {
                            Firstrecord = codeText,
                            secondrecord = valueText,
                            thirdtrecord = unit
                        });

                        // Handle component observations (e.g., BP systolic/diastolic)
                        if (obs.Component != null)
                        {
                            foreach (var comp in obs.Component)
                            {
                                var compCode =
                                    comp.Code?.Text ??
                                    comp.Code?.Coding?.FirstOrDefault()?.Code ??
                                    "";

                                var compValue = "";
                                var compUnit = "";

                                if (comp.Value is Quantity cqv)
                                {
                                    compValue = cqv.Value?.ToString() ?? "";
                                    compUnit = cqv.Unit ?? "";
                                }
                                else if (comp.Value is CodeableConcept ccv)
                                {
                                    compValue =
                                        ccv.Text ??
                                        ccv.Coding?.FirstOrDefault()?.Code ??
                                        "";
                                }
                                else
                                {
                                    compValue = comp.Value?.ToString() ?? "";
                                }

                                results.Add(new M3fillrecord
                                {
                                    Firstrecord = compCode,
                                    secondrecord = compValue,
                                    thirdtrecord = compUnit
                                });
                            }
                        }

                        return results;
                    })
                    .ToList();
                    // l8 uses the same vital-signs filter as l22 but gives exactly one row per
                    // observation and ignores components, so with the blood-pressure example above
                    // it has a single row.
                    l8 = observations
                    .Where(o =>
                        o.Category?.Any(c => c.Coding?.Any(code => code.Code == "vital-signs") == true) == true
                    )
                    .Select(obs =>
                    {
                        var codeText =
                            obs.Code?.Text ??
                            obs.Code?.Coding?.FirstOrDefault()?.Code ??
                            "";

                        var valueText = "";
                        var unit = "";

                        switch (obs.Value)
                        {
                            case Quantity qVal:
                                valueText = qVal.Value?.ToString() ?? "";
                                unit = qVal.Unit ?? "";
                                break;
                            case CodeableConcept cVal:
                                valueText = cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? "";
                                break;
                            default:
                                valueText = obs.Value?.ToString() ?? "";
                                break;
                        }

                        return new M3fillrecord
                        {
                            Firstrecord = codeText,
                            secondrecord = valueText,
                            thirdtrecord = unit
                        };
                    })
                    .ToList();
                    // When the bundle has no vital-signs observations, every observation
                    // referenced from any section of any Composition goes to l30 under its section
                    // title, or an empty heading when the title is missing.
                    if (l8 == null || l8.Count == 0)
                    {
                        // Fall back to the observations referenced by the composition sections
                        foreach (var entry in bundle.Entry)
                        {
                            var resource = entry.Resource;

                            if (resource is Composition composition4)
                            {
                                foreach (var section in composition4.Section)
                                {
                                    var sectionTitle = section.Title ?? "";

                                    if (section.Entry != null)
                                    {
                                        foreach (var sectionEntry in section.Entry)
                                        {
                                            // Same resolution as the other section passes: exact
                                            // FullUrl match, then expansion of a report's results
                                            // or a direct Observation.
                                            var entryResource = bundle.Entry
                                                .FirstOrDefault(e => e.FullUrl == sectionEntry.Reference)?.Resource;

                                            if (entryResource is DiagnosticReport report && report.Result != null)
                                            {
                                                foreach (var obsRef in report.Result)
                                                {
                                                    var obs = bundle.Entry
                                                        .FirstOrDefault(e => e.FullUrl == obsRef.Reference)?.Resource as Observation;
                                                    if (obs != null)
                                                    {
                                                        var testName = obs.Code?.Text ?? obs.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                                        var resultText =
                                                            obs.Value is Quantity qVal ? qVal.Value?.ToString() ?? "" :
                                                            obs.Value is CodeableConcept cVal ? cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? "" :
                                                            obs.Value?.ToString() ?? "";

                                                        var resultUnit = (obs.Value as Quantity)?.Unit ?? "";

                                                        l30.Add(new M3fillrecord
                                                        {
                                                            Headingname = sectionTitle,
                                                            Firstrecord = testName,
                                                            secondrecord = resultText,
                                                            thirdtrecord = resultUnit
                                                        });
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // fallback: directly referencing Observation
                                                var obs = entryResource as Observation;
                                                if (obs != null)
                                                {
                                                    var testName = obs.Code?.Text ?? obs.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                                    var resultText =
                                                        obs.Value is Quantity qVal ? qVal.Value?.ToString() ?? "" :
                                                        obs.Value is CodeableConcept cVal ? cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? "" :
                                                        obs.Value?.ToString() ?? "";

                                                    var resultUnit = (obs.Value as Quantity)?.Unit ?? "";

                                                    l30.Add(new M3fillrecord
                                                    {
                                                        Headingname = sectionTitle,
                                                        Firstrecord = testName,
                                                        secondrecord = resultText,
                                                        thirdtrecord = resultUnit
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Observations with a category coding code of laboratory become l24 rows that
                    // hold only Code.Text, with no value or unit.
                    l24 = observations
                    .Where(o =>
                        o.Category?.Any(c => c.Coding?.Any(code => code.Code == "laboratory") == true) == true
                    )
                    .Select(o => new M3fillrecord
                    {
                        Firstrecord = o.Code.Text
                    })
                    .ToList();
                    // Fallback when no laboratory observation exists: Conditions referenced from a
                    // section titled exactly Investigations, shown by their first coding Display.
                    if (l24 == null || l24.Count == 0)
                    {
                        foreach (var sect in composition.Section)
                        {
                            if (sect.Entry != null)
                            {
                                foreach (var sectionEntry in sect.Entry)
                                {
                                    M3fillrecord mr = new M3fillrecord();

                                    // Find the corresponding entry in the bundle
                                    var refUrl = sectionEntry.Reference;
                                    var condition = bundle.Entry
                                        .Where(e => e.FullUrl == refUrl)
                                        .Select(e => e.Resource)
                                        .OfType<Condition>()
                                        .FirstOrDefault();

                                    // Process the Condition resource
                                    if (condition != null && sect.Title == "Investigations" && sect.Title != null && sect.Title != "")
                                    {
                                        mr.Headingname = sect.Title;
                                        mr.Firstrecord = condition.Code?.Coding?.FirstOrDefault()?.Display;
                                        l24.Add(mr);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // DiagnosticReport records send every observation referenced from any
                    // Composition section to l23, headed by the section title or an empty string
                    // when it is missing.
                    if (publickkey == "DiagnosticReport")
                    {
                        foreach (var entry in bundle.Entry)
                        {
                            var resource = entry.Resource;

                            if (resource is Composition composition22)
                            {

                                foreach (var section in composition22.Section)
                                {
                                    var sectionTitle = section.Title ?? "";


                                    if (section.Entry != null)
                                    {
                                        foreach (var sectionEntry in section.Entry)
                                        {
                                            // Get referenced object
                                            var entryResource = bundle.Entry
                                                .FirstOrDefault(e => e.FullUrl == sectionEntry.Reference)?.Resource;

                                            // If referenced object is a DiagnosticReport
                                            if (entryResource is DiagnosticReport report && report.Result != null)
                                            {
                                                // Result references are followed in report order;
                                                // unresolved results and non-Observation results are
                                                // skipped.
                                                foreach (var obsRef in report.Result)
                                                {
                                                    var obsEntry = bundle.Entry
                                                        .FirstOrDefault(e => e.FullUrl == obsRef.Reference)?.Resource;

                                                    var obs = obsEntry as Observation;
                                                    if (obs != null)
                                                    {
                                                        var testName = obs.Code?.Text ?? obs.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                                        var resultText =
                                                            obs.Value is Quantity qVal ? qVal.Value?.ToString() ?? "" :
                                                            obs.Value is CodeableConcept cVal ? cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? "" :
                                                            obs.Value?.ToString() ?? "";

                                                        var resultUnit = (obs.Value as Quantity)?.Unit ?? "";

                                                        l23.Add(new M3fillrecord
                                                        {
                                                            Headingname = sectionTitle,
                                                            Firstrecord = testName,
                                                            secondrecord = resultText,
                                                            thirdtrecord = resultUnit
                                                        });
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // fallback: directly referencing Observation
                                                var obs = entryResource as Observation;
                                                if (obs != null)
                                                {
                                                    var testName = obs.Code?.Text ?? obs.Code?.Coding?.FirstOrDefault()?.Code ?? "";
                                                    var resultText =
                                                        obs.Value is Quantity qVal ? qVal.Value?.ToString() ?? "" :
                                                        obs.Value is CodeableConcept cVal ? cVal.Text ?? cVal.Coding?.FirstOrDefault()?.Code ?? "" :
                                                        obs.Value?.ToString() ?? "";

                                                    var resultUnit = (obs.Value as Quantity)?.Unit ?? "";

                                                    l23.Add(new M3fillrecord
                                                    {
                                                        Headingname = sectionTitle,
                                                        Firstrecord = testName,
                                                        secondrecord = resultText,
                                                        thirdtrecord = resultUnit
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        // For all remaining record types except WellnessRecord, every Observation
                        // in the bundle, in bundle order, becomes one l3 row whether or not a
                        // section references it.
                        if (publickkey != "WellnessRecord")
                        {
                            foreach (var entry in bundle.Entry)
                            {
                                var resource = entry.Resource;

                                if (resource is Observation observation)
                                {
                                    M3fillrecord mr = new M3fillrecord();
                                    // Only the first Observation row gets a heading: Investigation
                                    // for Prescription records, and Vital for other record types
                                    // that reach this branch.
                                    if (headingflag == "")
                                    {
                                        if (publickkey == "Prescription")
                                        {
                                            mr.Headingname = "Investigation";
                                        }
                                        else if (publickkey == "DiagnosticReport")
                                        {
                                            mr.Headingname = "Investigation";
                                        }
                                        else
                                        {
                                            mr.Headingname = "Vital";
                                        }
                                        headingflag = "kk";
                                    }
                                    if (publickkey == "OPConsultation" && investigationflag == "")
                                    {
                                        resource = entry.Resource;
                                        if (resource is Observation observation44)
                                        {
                                            if (observation44.Meta?.Profile?.Any(p => p.Contains("InvestigationRecord")) == true)
                                            {
                                                mr.Headingname = "Investigation";
                                                investigationflag = "kk";
                                            }
                                        }
                                    }
                                    var codee = observation.Code?.Coding?.FirstOrDefault()?.Code;
                                    // The value text comes from GetObservationValueText; the unit
                                    // is not filled for these rows.
                                    var value = GetObservationValueText(observation);
                                    var unit = "";

                                    // Firstrecord is Code.Text, a space, and the value text
                                    // joined; a null Code.Text concatenates as an empty string, so
                                    // the row then starts with the space.
                                    mr.Firstrecord = observation.Code?.Text + " " + value;
                                    l3.Add(mr);
                                }
                            }
                        }

                    }

                // Second medication pass. It is inside the final else, so it only runs for records
                // that are neither DischargeSummary nor OPConsultation, and the condition also
                // leaves out Prescription. Its rows use the same name, reason and dosage rules as
                // the section-driven listing, and they are appended to the same l5 list.
                if (publickkey != "OPConsultation" && publickkey != "Prescription" && publickkey != "DischargeSummary")
                    {

                        var medications = bundle.Entry.Select(e => e.Resource).OfType<MedicationRequest>().ToList();
                         supportlnsupport = "0";
                        // The empty catch ends this listing at the first exception while keeping
                        // rows added so far.
                        try
                        {
                            foreach (var medicationRequest in medications)
                            {
                                M3fillrecord mr1 = new M3fillrecord();
                                string ddg = "";

                                // Check if the Medication is CodeableConcept
                                if (medicationRequest.Medication is CodeableConcept medicationCodeable)
                                {
                                    var displayValue = medicationCodeable.Coding?.FirstOrDefault()?.Code;
                                    var displayValueee = medicationCodeable.Coding?.FirstOrDefault()?.Display;

                                    // Reason text is the first reason coding's Display across all
                                    // reason codes, with the first reason code's Text as the
                                    // fallback when that is null or empty.
                                    var displayValues = medicationRequest.ReasonCode?.SelectMany(rc => rc.Coding ?? new List<Coding>()
                                                    ).FirstOrDefault()?.Display; // Get the first display value

                                    if (string.IsNullOrEmpty(displayValues))
                                    {
                                        displayValues = medicationRequest.ReasonCode?.FirstOrDefault()?.Text; // Fallback to text
                                    }
                                    ddg = displayValues; // Display the value
                                    ddg = displayValues; // Display the value

                                    // The medicine name is the first coding's Display, or the
                                    // concept's Text when that Display is null.
                                    if (displayValueee == null)
                                    {
                                        mr1.Firstrecord = medicationCodeable.Text;
                                    }
                                    else
                                    {
                                        mr1.Firstrecord = displayValueee;
                                    }
                                    mr1.Headingname = "Medicine Name";
                                    supportlnsupport = "1";
                                }
                                mr1.fiverecord = ddg;

                                // Dosage columns again come from the first DosageInstruction
                                // alone.
                                mr1.secondrecord = medicationRequest.DosageInstruction?.FirstOrDefault()?.Text;
                                mr1.thirdtrecord = medicationRequest.DosageInstruction?.FirstOrDefault()?.Route?.Coding?.FirstOrDefault()?.Display;
                                mr1.fourthrecord = medicationRequest.DosageInstruction?.FirstOrDefault()?.Method?.Coding?.FirstOrDefault()?.Display;
                                l5.Add(mr1);
                            }
                        }
                        catch { }
                    }
                }
              
                // Procedures are listed for every record type: each Procedure contributes its
                // Code.Text to l26, and a Procedure without code text still adds a row with a null
                // name.
                var procedures = bundle.Entry.Select(e => e.Resource).OfType<Procedure>().ToList();
                foreach (var procedure in procedures)
                {
                    // Extract relevant information
                    string procedureId = procedure.Id;
                    var status = procedure.Status;
                    var procedureCode = procedure.Code?.Text;

                    M3fillrecord wet3 = new M3fillrecord();
                    wet3.Firstrecord = procedureCode;
                    l26.Add(wet3);
                }
                // Fallback when the bundle has no Procedure resources: Conditions referenced from
                // a section titled exactly Procedures, walking the first Composition.
                if (l26 == null || l26.Count == 0)
                {
                    foreach (var sect in composition.Section)
                    {
                        if (sect.Entry != null)
                        {
                            foreach (var sectionEntry in sect.Entry)
                            {
                                M3fillrecord mr = new M3fillrecord();

                                // Find the corresponding entry in the bundle
                                var refUrl = sectionEntry.Reference;
                                var condition = bundle.Entry
                                    .Where(e => e.FullUrl == refUrl)
                                    .Select(e => e.Resource)
                                    .OfType<Condition>()
                                    .FirstOrDefault();

                                // Process the Condition resource
                                if (condition != null && sect.Title == "Procedures" && sect.Title != null && sect.Title != "")
                                {
                                    mr.Headingname = sect.Title;
                                    mr.Firstrecord = condition.Code?.Coding?.FirstOrDefault()?.Display;
                                    l26.Add(mr);
                                }
                            }
                        }
                    }
                }



                // Allergies are listed for every record type: each AllergyIntolerance contributes
                // its Code.Text to l27; status and criticality are read but not shown.
                var allergies = bundle.Entry.Select(e => e.Resource).OfType<AllergyIntolerance>().ToList();

                foreach (var allergy in allergies)
                {
                    // Extract relevant information
                    string allergyId = allergy.Id;
                    var clinicalStatus = allergy.ClinicalStatus?.Coding?.FirstOrDefault()?.Code;
                    var verificationStatus = allergy.VerificationStatus?.Coding?.FirstOrDefault()?.Code;
                    var allergyCode = allergy.Code?.Text;
                    var criticality = allergy.Criticality;

                    M3fillrecord l333 = new M3fillrecord();
                    l333.Firstrecord = allergyCode;
                    l27.Add(l333);
                }

                // Fallback when no AllergyIntolerance exists: Conditions referenced from a section
                // titled exactly Allergies record.
                if (l27 == null || l27.Count == 0)
                {
                    foreach (var sect in composition.Section)
                    {
                        if (sect.Entry != null)
                        {
                            foreach (var sectionEntry in sect.Entry)
                            {
                                M3fillrecord mr = new M3fillrecord();

                                // Find the corresponding entry in the bundle
                                var refUrl = sectionEntry.Reference;
                                var condition = bundle.Entry
                                    .Where(e => e.FullUrl == refUrl)
                                    .Select(e => e.Resource)
                                    .OfType<Condition>()
                                    .FirstOrDefault();

                                // Process the Condition resource
                                if (condition != null && sect.Title == "Allergies record" && sect.Title != null && sect.Title != "")
                                {
                                    mr.Headingname = sect.Title;
                                    mr.Firstrecord = condition.Code?.Coding?.FirstOrDefault()?.Display;
                                    l27.Add(mr);
                                }
                            }
                        }
                    }
                }
                // Consultation records always get one Next Visit row built from the first
                // Appointment in the bundle: the start date as dd-MM-yyyy, then start and end
                // times joined by To. Example: a start of 09:30 and an end of 10:00 give 09:30 To
                // 10:00. Without an appointment the date is null and the time column reads only
                // the word To with its surrounding spaces.
                if (publickkey == "OPConsultation")
                {
                    var appointment = bundle.Entry
                    .Select(e => e.Resource)
                    .OfType<Appointment>()
                    .FirstOrDefault();

                    // Access properties safely
                    var startTime = appointment?.Start;
                    var endTime = appointment?.End;
                    var startString = appointment?.Start?.ToString("dd-MM-yyyy HH:mm");
                    var endString = appointment?.End?.ToString("dd-MM-yyyy HH:mm");
                    M3fillrecord mrr = new M3fillrecord();
                    var startString1 = appointment?.Start?.ToString("dd-MM-yyyy");
                    var startString2 = appointment?.Start?.ToString("HH:mm");
                    var endString2 = appointment?.End?.ToString("HH:mm");
                    mrr.Firstrecord = "Next Visit";
                    mrr.secondrecord = startString1;
                    mrr.thirdtrecord = startString2 + " To " + endString2;
                    l28.Add(mrr);
                }
                // Discharge summaries get the same Next Visit row from the first Appointment, with
                // the same formatting and the same output when no Appointment exists.
                if (publickkey == "DischargeSummary")
                {
                    var appointment = bundle.Entry
                    .Select(e => e.Resource)
                    .OfType<Appointment>()
                    .FirstOrDefault();

                    // Access properties safely
                    var startTime = appointment?.Start;
                    var endTime = appointment?.End;
                    var startString = appointment?.Start?.ToString("dd-MM-yyyy HH:mm");
                    var endString = appointment?.End?.ToString("dd-MM-yyyy HH:mm");
                    var startString1 = appointment?.Start?.ToString("dd-MM-yyyy");
                    var startString2 = appointment?.Start?.ToString("HH:mm");
                    var endString2 = appointment?.End?.ToString("HH:mm");
                    M3fillrecord mrr = new M3fillrecord();
                    mrr.Firstrecord = "Next Visit";
                    mrr.secondrecord = startString1;
                    mrr.thirdtrecord = startString2 + " To " + endString2;
                    l28.Add(mrr);
                }
            }
            catch { }
            // The lists are attached here, after the outer catch, so this assembly runs even when
            // extraction stopped early, and each slot then holds whatever rows were added before
            // the exception.
            r3.usersinfo = l3;
            r3.medicine1 = l5;
            r3.proce1 = l26;
            r3.advanapoint1 = l28;
            r3.allerg1 = l27;
            r3.test1 = l23;
            r3.test2 = l24;
            r3.immunization1 = l29;
            // For wellness records the component-expanded list l22 goes to vital1 and the
            // one-row-per-observation list l8 to vital2. Both lists are only filled in the
            // consultation branch, so for wellness records they are empty.
            if(publickkey == "WellnessRecord")
            {
                r3.vital1 = l22;
                r3.vital2 = l8;
            }
            else
            {
                // l22 and l8 use the same vital-signs filter and l22 has at least as many rows as
                // l8, so when l8 is empty l22 is empty too, and both slots simply receive the
                // empty list.
                if (l8.Count == 0 || l8 == null)
                {
                    r3.vital1 = l8;
                    r3.vital2 = l8;
                }
                else
                {
                    r3.vital1 = l22;
                    r3.vital2 = l8;
                }
            }
            // vital3 carries the section-grouped observation rows in l30, which are filled by the
            // wellness pass, the discharge vital-type pass and the consultation fallback.
            r3.vital3 = l30;
            r3.medicalhistory1 = l20;
            r3.familyhistory1 = l21;
            // Chief complaints, medical history and family history come only from the
            // discharge-summary and consultation passes; for other record types these slots stay
            // empty.
            r3.chiefcomplainthistory1 = l6;
            r3.invoicerecord1 = l4;
            // The model also carries the parsed Bundle itself alongside the flattened lists.
            r3.Bundle = bundle;
            return View(r3);
        }

       
    }
}
