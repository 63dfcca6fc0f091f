using System.Net;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// The discharge summary through DischargewController, the second copy of DischargeController: the same pages,
    /// with plain medicine names, its own autocomplete reply, and the ABDM hand-off only under the global switch.
    /// </summary>
    [Collection("app")]
    public class DischargewControllerTests
    {
        private readonly AppFixture app;

        public DischargewControllerTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task Admitted_list_shows_admitted_inpatients_and_finds_one_by_phone()
        {
            var p = app.Admit("Omkar Thorat");
            string list = await app.Client.GetStringAsync("/Dischargew/Index");
            Assert.Contains($"/Dischargew/Processdetailsd?data1={p.Id}", list);
            Assert.DoesNotContain("Meena Joshi", list);
            string byPhone = await (await app.Post("/Dischargew/Index", ("ComUhidno", ""), ("PhoneNumber", p.Phone))).Content.ReadAsStringAsync();
            Assert.Contains("Mr. Omkar Thorat", byPhone);
            Assert.DoesNotContain("Ravi Kulkarni", byPhone);
        }

        [Fact]
        public async Task M_list_finds_an_admitted_inpatient_by_uhid_and_links_the_M_editor()
        {
            var p = app.Admit("Pravin Chavan");
            string byUhid = await (await app.Post("/Dischargew/IndexM", ("ComUhidno", p.Uhid.ToString()))).Content.ReadAsStringAsync();
            Assert.Contains($"/Dischargew/ProcessdetailsdM?data1={p.Id}", byUhid);
            Assert.DoesNotContain("Ravi Kulkarni", byUhid);
        }

        [Fact]
        public async Task Discharged_list_shows_discharged_inpatients_with_edit_and_print_links()
        {
            string list = await app.Client.GetStringAsync("/Dischargew/IndexUpdate");
            Assert.Contains("/Dischargew/ProcessdetailsdUpdate?data1=902", list);
            Assert.Contains("/Dischargew/Reportprocessdetiasd?data1=902", list);
        }

        [Fact]
        public async Task Editor_shows_the_patients_medicines_by_plain_name()
        {
            var p = app.Admit("Yogesh Pande");
            app.Query("insert into tbldischagetmedicicaldetails (medicineid,Disageid,patientid,FinancialYear,Status7,Status5,Status6) values (1,2,@id,'7','5','After food','Daily')", ("@id", p.Id.ToString()));
            Assert.Equal("/Dischargew/DischargeProcess", (await app.Client.GetAsync($"/Dischargew/Processdetailsd?data1={p.Id}")).Headers.Location.OriginalString);
            string page = await app.Client.GetStringAsync("/Dischargew/DischargeProcess");
            Assert.Contains($"Patient {p.Id}", page);
            Assert.Contains("name=\"txtmedicienmastename\" value=\"Paracetamol 500 mg\"", page);
            Assert.Contains("DIAGNOSIS", page);
        }

        [Fact]
        public async Task M_editor_shows_the_patients_findings()
        {
            var p = app.Admit("Harish Mali");
            await app.PostJson("/Dischargew/Insertvitalname", new[] { DischargeData.Finding(p.Id, 2, "130/85") });
            await app.Client.GetAsync($"/Dischargew/ProcessdetailsdM?data1={p.Id}");
            string page = await app.Client.GetStringAsync("/Dischargew/DischargeIndex");
            Assert.Contains("value=\"Blood Pressure\"", page);
            Assert.Contains("value=\"130/85\"", page);
        }

        [Fact]
        public async Task Update_editor_shows_the_saved_summary_of_a_discharged_patient()
        {
            var p = app.Admit("Amit Kulkarni");
            await app.PostJson("/Dischargew/Insertremarkandnextappointment", DischargeData.Summary(p.Id, "Gastroenteritis"));
            Assert.Equal("/Dischargew/DischargeUpdateProcess", (await app.Client.GetAsync($"/Dischargew/ProcessdetailsdUpdate?data1={p.Id}")).Headers.Location.OriginalString);
            string page = await app.Client.GetStringAsync("/Dischargew/DischargeUpdateProcess");
            Assert.Contains(">Gastroenteritis</textarea>", page);
            Assert.Contains(">High fever</textarea>", page);
        }

        [Fact]
        public async Task Saving_findings_replaces_the_patients_earlier_findings()
        {
            var p = app.Admit("Tushar Bhoir");
            await app.PostJson("/Dischargew/Insertvitalname", new[] { DischargeData.Finding(p.Id, 1, "72/min") });
            await app.PostJson("/Dischargew/Insertvitalname", new[] { DischargeData.Finding(p.Id, 4, "68 kg") });
            var row = app.Query("select checkup,resulat from tbldischagetonexaminationdetails where patientid=@id", ("@id", p.Id.ToString())).Rows().Single();
            Assert.Equal("4:68 kg", $"{row["checkup"]}:{row["resulat"]}");
        }

        [Fact]
        public async Task Saving_medicines_keeps_plain_names_and_adds_an_unknown_one_to_the_master()
        {
            var p = app.Admit("Mahesh Kamble");
            var reply = await app.PostJson("/Dischargew/Insertmedicinedetailsffinal", new[]
            {
                DischargeData.Medicine(p.Id, "Amoxicillin 500 mg", "1-0-1", "5", "After food", "BD"),
                DischargeData.Medicine(p.Id, "Pantoprazole 40 mg", "None", "7", "Before food", "OD"),
            });
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            var added = app.Query("select id,Remark,combinerecord from medicinemaster where Medicinename='Pantoprazole 40 mg'").Rows().Single();
            Assert.Equal("1", added["Remark"].ToString());
            Assert.Equal(DBNull.Value, added["combinerecord"]);
            var rows = app.Query("select medicineid,Disageid,Status5 from tbldischagetmedicicaldetails where patientid=@id order by madicinedetaislid", ("@id", p.Id.ToString())).Rows().ToList();
            Assert.Equal(new[] { "2:2:After food", $"{added["id"]}:1:Before food" }, rows.Select(r => $"{r["medicineid"]}:{r["Disageid"]}:{r["Status5"]}"));
        }

        [Fact]
        public async Task Saving_the_summary_discharges_the_patient_and_queues_the_discharge_reports_pdf_for_abdm()
        {
            var p = app.Admit("Swapnil Naik", abha: "91-2222-3333-4444");
            await app.PostJson("/Dischargew/Insertvitalname", new[] { DischargeData.Finding(p.Id, 1, "76/min") });
            await app.PostJson("/Dischargew/Insertmedicinedetailsffinal", new[] { DischargeData.Medicine(p.Id, "Paracetamol 500 mg", "1-0-1", "5", "After food", "Daily") });
            var reply = await app.PostJson("/Dischargew/Insertremarkandnextappointment", DischargeData.Summary(p.Id, "Typhoid fever"));
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);

            Assert.Equal("Typhoid fever", app.Scalar("select t1.dignosis from tblDischargediagnosis t join tbldiagnosisprovisional t1 on t.dignosisname=t1.id where t.patientid=@id", ("@id", p.Id.ToString())));
            Assert.Equal("6", app.Scalar("select Status from tblreception_detail where rep_detailid=@id", ("@id", p.Id)).ToString());
            var queued = app.Query("select abhanumber,patientautoid,patientautoidcomnile from [19abdmpriscriptiondetailsdfi] where patientmasterid=@id and prescriptiontype='DischargeSummary'", ("@id", p.Id)).Rows().Single();
            Assert.Equal($"91-2222-3333-4444|{p.AutoId}", $"{queued["abhanumber"]}|{queued["patientautoid"]}");
            Assert.Equal(DBNull.Value, queued["patientautoidcomnile"]);
            string pdf = DischargeData.PdfText(Convert.FromBase64String(app.Scalar("select pdfbyte from tblreception_detail where rep_detailid=@id", ("@id", p.Id)).ToString()));
            Assert.Contains("Swapnil Naik", pdf);
            Assert.Contains("Typhoid fever", pdf);
            Assert.Contains("Pulse 76/min", pdf);
        }

        [Fact]
        public async Task With_the_abdm_switch_off_the_summary_save_writes_no_pdf_and_queues_nothing()
        {
            var p = app.Admit("Kiran Lokhande", abha: "91-3333-4444-5555");
            try
            {
                Global.thischangestatusforadbmsendornot = "0";
                await app.PostJson("/Dischargew/Insertremarkandnextappointment", DischargeData.Summary(p.Id, "Cellulitis"));
            }
            finally
            {
                Global.thischangestatusforadbmsendornot = "1";
            }
            Assert.Equal("6", app.Scalar("select Status from tblreception_detail where rep_detailid=@id", ("@id", p.Id)).ToString());
            Assert.Equal(DBNull.Value, app.Scalar("select pdfbyte from tblreception_detail where rep_detailid=@id", ("@id", p.Id)));
            Assert.Empty(app.Query("select id from [19abdmpriscriptiondetailsdfi] where patientmasterid=@id", ("@id", p.Id)).Rows);
        }

        [Fact]
        public async Task Every_summary_page_shows_all_final_diagnoses_of_the_patient()
        {
            var p = app.Admit("Ashok Pawar");
            foreach (string name in new[] { "Anaemia", "Dengue fever" })
            {
                app.Query("insert into tblfinaldiagnosisdetailsnew (stattusofpatientcoursehospital) values (@name)", ("@name", name));
                app.Query("insert into tbldischargefinaltablefinaldiagnosisdetails (patientid,coursesinthehospotal) values (@id,(select max(id) from tblfinaldiagnosisdetailsnew))", ("@id", p.Id.ToString()));
            }
            foreach (string open in new[] { "Processdetailsd", "ProcessdetailsdM", "ProcessdetailsdUpdate" })
            {
                var page = (await app.Client.GetAsync($"/Dischargew/{open}?data1={p.Id}")).Headers.Location.OriginalString;
                Assert.Matches(">(Anaemia, Dengue fever|Dengue fever, Anaemia)</textarea>", await app.Client.GetStringAsync(page));
            }
        }

        [Fact]
        public async Task Saving_the_summary_again_keeps_the_bed_and_queues_the_pdf_once()
        {
            var p = app.Admit("Vinod Shelar", abha: "91-6666-7777-8888");
            await app.PostJson("/Dischargew/Insertremarkandnextappointment", DischargeData.Summary(p.Id, "Jaundice"));
            await app.PostJson("/Dischargew/Insertremarkandnextappointment", DischargeData.Summary(p.Id, "Jaundice"));
            Assert.NotEqual("", app.Scalar("select field3 from tblDischargediagnosis where patientid=@id", ("@id", p.Id.ToString())).ToString());
            var queued = app.Query("select patientautoid from [19abdmpriscriptiondetailsdfi] where patientmasterid=@id and prescriptiontype='DischargeSummary'", ("@id", p.Id)).Rows().Single();
            Assert.Equal(p.AutoId, queued["patientautoid"].ToString());
        }

        [Fact]
        public async Task Medicine_autocomplete_gives_text_and_value_from_the_medicine_master()
        {
            Assert.Equal("[{\"text\":\"Paracetamol 500 mg\",\"value\":\"Paracetamol 500 mg\"}]",
                await app.Client.GetStringAsync("/Dischargew/AutoCompletemedicinefillrecord?prefix=Parac&prefix1=Parac"));
        }

        [Fact]
        public async Task Print_gives_the_discharge_summary_pdf_of_a_discharged_patient()
        {
            var p = app.Admit("Rahul Sawant");
            await app.PostJson("/Dischargew/Insertvitalname", new[] { DischargeData.Finding(p.Id, 5, "172 cm") });
            await app.PostJson("/Dischargew/Insertremarkandnextappointment", DischargeData.Summary(p.Id, "Asthma"));
            var reply = await app.Client.GetAsync($"/Dischargew/Reportprocessdetiasd?data1={p.Id}");
            Assert.Equal("application/pdf", reply.Content.Headers.ContentType.MediaType);
            string text = DischargeData.PdfText(await reply.Content.ReadAsByteArrayAsync());
            Assert.Contains("Rahul Sawant", text);
            Assert.Contains("Asthma", text);
            Assert.Contains("Height 172 cm", text);
            Assert.Contains("22-01-2025", text);  // next appointment
        }
    }
}
