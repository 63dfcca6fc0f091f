using System.Data;
using System.Net;
using System.Text;
using System.Text.Json;
using UglyToad.PdfPig;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// The rows an admitted inpatient has before the discharge summary (as the admission writes them: the patient,
    /// the IPD registration, the held bed, the patient type, the treating doctor and the discharge row), and the
    /// requests the summary editor sends. Shared by the Discharge and Dischargew tests.
    /// </summary>
    internal static class DischargeData
    {
        private static readonly Random random = new Random();

        public record Patient(int Id, int Uhid, string Name, string Phone, string AutoId);

        public static object Scalar(this AppFixture app, string sql, params (string Name, object Value)[] parameters)
        {
            var rows = app.Query(sql, parameters);
            return rows.Rows.Count == 0 ? null : rows.Rows[0][0];
        }

        public static Patient Admit(this AppFixture app, string name, string abha = "")
        {
            int uhid = random.Next(100000, 999999);
            string phone = "9" + random.Next(100000000, 999999999), autoId = "PA" + uhid;
            app.Query("insert into tblreception (fax,Patientname,remark,adharcard,phno,address,Sex,patinetage,pancard,voteridcard,checkdate,FinancialYear) values ('Mr.',@name,'Ramesh',@abha,@phno,'Pune','Male','40',@abha,@addr,'1985-04-02','7')",
                ("@name", name), ("@abha", abha), ("@phno", phone), ("@addr", abha == "" ? "" : "patient@sbx"));
            int repid = Convert.ToInt32(app.Scalar("select max(repid) from tblreception"));
            app.Query("insert into tblreception_detail (repid,goudno,opdnoipdno,remark,Status,FinancialYear,Currentdate,Time,[20newrecord5],abhanumber,abhaaddress) values (@repid,@uhid,@uhid,'IPD',1,'7','2025-01-10','10:00 AM',@auto,@abha,@addr)",
                ("@repid", repid), ("@uhid", uhid), ("@auto", autoId), ("@abha", abha), ("@addr", abha == "" ? "" : "patient@sbx"));
            int id = Convert.ToInt32(app.Scalar("select max(rep_detailid) from tblreception_detail"));
            app.Query("insert into tblipddetailsforbad (Patientid,RoomCategoryid,roomno,Status) values (@id,'1',1,'2')", ("@id", id));
            app.Query("insert into tblpatienttypeofaccordingcompnayandtpa (receptionid,Status,Status3,Status5,tpaid) values (@id,'0','','','')", ("@id", id));
            app.Query("insert into tblreceptiontreatmentdetails (Recptid,doctorid,treatmentid,type,FinancialYear,date) values (@id,'D1',1,'IPD','7','2025-01-10')", ("@id", id));
            app.Query("insert into tblpatientdischarge (patienthid,currentdiscar,Time,Status4,statusf4,Financialyear) values (@id,'2025-01-15','11:00 AM','Normal','IPD','7')", ("@id", id));
            return new Patient(id, uhid, name, phone, autoId);
        }

        public static Task<HttpResponseMessage> PostJson(this AppFixture app, string url, object body) =>
            app.Client.PostAsync(url, new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"));

        public static object Finding(int pid, int checkupId, string result) =>
            new { patientmasterid = pid, dropdownvitaldetailsd = checkupId, txtvitalNamefinralvalues = "", txtvitalresultvalues = result };

        public static object Medicine(int pid, string name, string dosage, string days, string route, string frequency) =>
            new { patientmasterid = pid, txtmedicienmastename = name, txtdosagedetailsd = dosage, txtDurationdetailsd = days, txtroutedetails = route, txtfrequencydetailsd = frequency };

        /// <summary>The summary as the editor posts it: every section text and the next appointment.</summary>
        public static object[] Summary(int pid, string diagnosis, string date = "2025-01-22") => new object[]
        {
            new
            {
                patientmasterid = pid, txtdiagnosis = diagnosis, txtprocedure = "", txtpresentingcomplaints = "High fever",
                txtinvestigation = "", txtcoursehospital = "", TXTFAMILYHISTORY = "", TXTFINALDIAGNOSIS = "", txtsummaryofinvesti9 = "",
                txtcoursehositaldetails10 = "IV fluids for three days", txtdischargesumary11 = "", txtconditionondischarge = "Stable", txtDate = date
            }
        };

        public static string PdfText(byte[] pdf)
        {
            using var doc = PdfDocument.Open(pdf);
            return string.Join(" ", doc.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        }

        public static IEnumerable<DataRow> Rows(this DataTable table) => table.Rows.Cast<DataRow>();
    }

    /// <summary>The discharge summary through DischargeController, as its pages use it.</summary>
    [Collection("app")]
    public class DischargeControllerTests
    {
        private readonly AppFixture app;

        public DischargeControllerTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task Admitted_list_shows_admitted_inpatients_and_finds_one_by_uhid_or_phone()
        {
            var p = app.Admit("Ganesh Pawar");
            string list = await app.Client.GetStringAsync("/Discharge/Index");
            Assert.Contains("Mr. Ganesh Pawar", list);
            Assert.Contains($"/Discharge/Processdetailsd?data1={p.Id}", list);
            Assert.DoesNotContain("Meena Joshi", list);  // seeded as discharged

            string byUhid = await (await app.Post("/Discharge/Index", ("ComUhidno", p.Uhid.ToString()), ("PhoneNumber", ""))).Content.ReadAsStringAsync();
            Assert.Contains("Mr. Ganesh Pawar", byUhid);
            Assert.DoesNotContain("Ravi Kulkarni", byUhid);
            string byPhone = await (await app.Post("/Discharge/Index", ("ComUhidno", ""), ("PhoneNumber", p.Phone))).Content.ReadAsStringAsync();
            Assert.Contains("Mr. Ganesh Pawar", byPhone);
            Assert.DoesNotContain("Ravi Kulkarni", byPhone);
        }

        [Fact]
        public async Task M_list_links_each_admitted_inpatient_to_the_M_editor()
        {
            var p = app.Admit("Sunil Jadhav");
            string list = await app.Client.GetStringAsync("/Discharge/IndexM");
            Assert.Contains($"/Discharge/ProcessdetailsdM?data1={p.Id}", list);
            string byUhid = await (await app.Post("/Discharge/IndexM", ("ComUhidno", p.Uhid.ToString()))).Content.ReadAsStringAsync();
            Assert.Contains("Mr. Sunil Jadhav", byUhid);
            Assert.DoesNotContain("Ravi Kulkarni", byUhid);
        }

        [Fact]
        public async Task Discharged_list_shows_discharged_inpatients_with_edit_and_print_links()
        {
            var p = app.Admit("Ajay Shinde");
            string list = await app.Client.GetStringAsync("/Discharge/IndexUpdate");
            Assert.Contains("Mrs. Meena Joshi", list);
            Assert.Contains("/Discharge/ProcessdetailsdUpdate?data1=902", list);
            Assert.Contains("/Discharge/Reportprocessdetiasd?data1=902", list);
            Assert.DoesNotContain("Ajay Shinde", list);
            string byUhid = await (await app.Post("/Discharge/IndexUpdate", ("ComUhidno", "902"), ("PhoneNumber", ""))).Content.ReadAsStringAsync();
            Assert.Contains("Mrs. Meena Joshi", byUhid);
        }

        [Fact]
        public async Task Editor_opens_for_the_chosen_patient_with_the_section_heads_and_medicines_by_their_coded_name()
        {
            var p = app.Admit("Rohit Gaikwad");
            app.Query("insert into tbldischagetmedicicaldetails (medicineid,Disageid,patientid,FinancialYear,Status7,Status5,Status6) values (1,2,@id,'7','5','After food','Daily')", ("@id", p.Id.ToString()));
            var open = await app.Client.GetAsync($"/Discharge/Processdetailsd?data1={p.Id}");
            Assert.Equal("/Discharge/DischargeProcess", open.Headers.Location.OriginalString);
            string page = await app.Client.GetStringAsync("/Discharge/DischargeProcess");
            Assert.Contains($"Patient {p.Id}", page);
            Assert.Contains("DIAGNOSIS", page);
            Assert.Contains("DISCHARGE DETAILS", page);
            Assert.Contains("value=\"Paracetamol 500 mg-322236009\"", page);
            Assert.Contains("<option value=\"1\">After food</option>", page);
        }

        [Fact]
        public async Task M_editor_shows_the_patients_findings_and_medicines_by_name()
        {
            var p = app.Admit("Vijay Salunkhe");
            await app.PostJson("/Discharge/Insertvitalname", new[] { DischargeData.Finding(p.Id, 1, "84/min") });
            await app.PostJson("/Discharge/Insertmedicinedetailsffinal", new[] { DischargeData.Medicine(p.Id, "Paracetamol 500 mg-322236009", "1-0-1", "5", "After food", "Daily") });
            Assert.Equal("/Discharge/DischargeIndex", (await app.Client.GetAsync($"/Discharge/ProcessdetailsdM?data1={p.Id}")).Headers.Location.OriginalString);
            string page = await app.Client.GetStringAsync("/Discharge/DischargeIndex");
            Assert.Contains($"Patient {p.Id}", page);
            Assert.Contains("value=\"84/min\"", page);
            Assert.Contains("value=\"Paracetamol 500 mg\"", page);
        }

        [Fact]
        public async Task Update_editor_shows_the_saved_summary_of_a_discharged_patient()
        {
            var p = app.Admit("Nitin Kale");
            await app.PostJson("/Discharge/Insertremarkandnextappointment", DischargeData.Summary(p.Id, "Viral fever"));
            Assert.Contains($"/Discharge/ProcessdetailsdUpdate?data1={p.Id}", await app.Client.GetStringAsync("/Discharge/IndexUpdate"));
            await app.Client.GetAsync($"/Discharge/ProcessdetailsdUpdate?data1={p.Id}");
            string page = await app.Client.GetStringAsync("/Discharge/DischargeUpdateProcess");
            Assert.Contains($"Patient {p.Id}", page);
            Assert.Contains(">Viral fever</textarea>", page);
            Assert.Contains(">IV fluids for three days</textarea>", page);
            Assert.Contains(">Stable</textarea>", page);
        }

        [Fact]
        public async Task Saving_findings_replaces_the_patients_earlier_findings()
        {
            var p = app.Admit("Manoj Bhosale");
            await app.PostJson("/Discharge/Insertvitalname", new[] { DischargeData.Finding(p.Id, 1, "90/min") });
            var reply = await app.PostJson("/Discharge/Insertvitalname", new[] { DischargeData.Finding(p.Id, 2, "120/80"), DischargeData.Finding(p.Id, 3, "99 F") });
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            var rows = app.Query("select checkup,resulat,FinancialYear from tbldischagetonexaminationdetails where patientid=@id order by checkup", ("@id", p.Id.ToString())).Rows().ToList();
            Assert.Equal(new[] { "2:120/80:7", "3:99 F:7" }, rows.Select(r => $"{r["checkup"]}:{r["resulat"]}:{r["FinancialYear"]}"));
        }

        [Fact]
        public async Task Saving_medicines_stores_the_name_and_snomed_code_of_a_picked_term_and_the_dosage_by_its_text()
        {
            var p = app.Admit("Deepak Mane");
            var reply = await app.PostJson("/Discharge/Insertmedicinedetailsffinal", new[] { DischargeData.Medicine(p.Id, "Ibuprofen 400 mg oral tablet-317896006", "1-1-1", "3", "After food", "TDS") });
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            var master = app.Query("select id,abdmstcode,combinerecord from medicinemaster where Medicinename='Ibuprofen 400 mg oral tablet'").Rows().Single();
            Assert.Equal("317896006", master["abdmstcode"].ToString());
            Assert.Equal("Ibuprofen 400 mg oral tablet-317896006", master["combinerecord"].ToString());
            var row = app.Query("select medicineid,Disageid,Status7,Status5,Status6 from tbldischagetmedicicaldetails where patientid=@id", ("@id", p.Id.ToString())).Rows().Single();
            Assert.Equal(master["id"].ToString(), row["medicineid"].ToString());
            Assert.Equal("3", row["Disageid"].ToString());  // '1-1-1'
            Assert.Equal("3|After food|TDS", $"{row["Status7"]}|{row["Status5"]}|{row["Status6"]}");
        }

        [Fact]
        public async Task Saving_the_summary_discharges_the_patient_and_queues_its_pdf_for_abdm()
        {
            var p = app.Admit("Rajesh Patil", abha: "91-5555-6666-7777");
            await app.PostJson("/Discharge/Insertvitalname", new[] { DischargeData.Finding(p.Id, 1, "88/min") });
            await app.PostJson("/Discharge/Insertmedicinedetailsffinal", new[] { DischargeData.Medicine(p.Id, "Paracetamol 500 mg-322236009", "1-0-1", "5", "After food", "Daily") });
            var reply = await app.PostJson("/Discharge/Insertremarkandnextappointment", DischargeData.Summary(p.Id, "Dengue fever", "2025-01-25"));
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);

            Assert.Equal("Dengue fever", app.Scalar("select t1.dignosis from tblDischargediagnosis t join tbldiagnosisprovisional t1 on t.dignosisname=t1.id where t.patientid=@id", ("@id", p.Id.ToString())));
            Assert.Equal("Stable", app.Scalar("select t1.conditiondischargemasted from a11atbldischargeconditionondischarge t join a11aconditionondischargemaster t1 on t.conditionondischargeid=t1.id where t.patientid=@id", ("@id", p.Id.ToString())));
            Assert.Equal("6", app.Scalar("select Status from tblreception_detail where rep_detailid=@id", ("@id", p.Id)).ToString());
            Assert.Equal(new DateTime(2025, 1, 25), Convert.ToDateTime(app.Scalar("select nextappointment from tblpatientdischarge where patienthid=@id", ("@id", p.Id))));

            var queued = app.Query("select abhanumber,addressnew,patientautoid,statustype,patientautoidcomnile from [19abdmpriscriptiondetailsdfi] where patientmasterid=@id and prescriptiontype='DischargeSummary'", ("@id", p.Id)).Rows().Single();
            Assert.Equal("91-5555-6666-7777|patient@sbx|1", $"{queued["abhanumber"]}|{queued["addressnew"]}|{queued["statustype"]}");
            Assert.Equal(p.AutoId + "-8", queued["patientautoidcomnile"].ToString());
            string pdf = DischargeData.PdfText(Convert.FromBase64String(app.Scalar("select pdfbyte from tblreception_detail where rep_detailid=@id", ("@id", p.Id)).ToString()));
            Assert.Contains("Rajesh Patil", pdf);
            Assert.Contains("Dengue fever", pdf);
            Assert.Contains("Pulse 88/min", pdf);
            Assert.Contains("Paracetamol 500 mg", pdf);
            Assert.Contains("25-01-2025", pdf);
        }

        [Fact]
        public async Task Every_summary_page_shows_all_final_diagnoses_of_the_patient()
        {
            var p = app.Admit("Prakash Wagh");
            foreach (string name in new[] { "Anaemia", "Dengue fever" })
            {
                app.Query("insert into tblfinaldiagnosisdetailsnew (stattusofpatientcoursehospital) values (@name)", ("@name", name));
                app.Query("insert into tbldischargefinaltablefinaldiagnosisdetails (patientid,coursesinthehospotal) values (@id,(select max(id) from tblfinaldiagnosisdetailsnew))", ("@id", p.Id.ToString()));
            }
            foreach (string open in new[] { "Processdetailsd", "ProcessdetailsdM", "ProcessdetailsdUpdate" })
            {
                var page = (await app.Client.GetAsync($"/Discharge/{open}?data1={p.Id}")).Headers.Location.OriginalString;
                Assert.Matches(">(Anaemia, Dengue fever|Dengue fever, Anaemia)</textarea>", await app.Client.GetStringAsync(page));
            }
        }

        [Fact]
        public async Task Saving_the_summary_again_keeps_the_bed_and_queues_the_pdf_once()
        {
            var p = app.Admit("Sanjay Gore", abha: "91-4444-5555-6666");
            await app.PostJson("/Discharge/Insertremarkandnextappointment", DischargeData.Summary(p.Id, "Jaundice"));
            await app.PostJson("/Discharge/Insertremarkandnextappointment", DischargeData.Summary(p.Id, "Jaundice"));
            Assert.NotEqual("", app.Scalar("select field3 from tblDischargediagnosis where patientid=@id", ("@id", p.Id.ToString())).ToString());
            var queued = app.Query("select patientautoid from [19abdmpriscriptiondetailsdfi] where patientmasterid=@id and prescriptiontype='DischargeSummary'", ("@id", p.Id)).Rows().Single();
            Assert.Equal(p.AutoId, queued["patientautoid"].ToString());
        }

        [Fact]
        public async Task Medicine_search_offers_snomed_terms_from_four_letters_and_names_from_the_medicine_master()
        {
            string terms = await app.Client.GetStringAsync("/Discharge/AutoComplete?prefix=ibuprofen&prefix1=ibuprofen");
            Assert.Equal("[{\"ph\":\"Ibuprofen 400 mg oral tablet-317896006\",\"mm\":\"317896006\"}]", terms);
            Assert.Contains(app.Abdm.Received, r => r.Path.StartsWith("/csnoserv/api/search/search?term=ibuprofen&"));
            Assert.Equal("[]", await app.Client.GetStringAsync("/Discharge/AutoComplete?prefix=ibu&prefix1=ibu"));
            Assert.Equal("[{\"ph\":\"Amoxicillin 500 mg\",\"mm\":\"Amoxicillin 500 mg\"}]",
                await app.Client.GetStringAsync("/Discharge/AutoCompletemedicinefillrecord?prefix=Amox&prefix1=Amox"));
        }

        [Fact]
        public async Task Print_gives_the_discharge_summary_pdf_of_a_discharged_patient()
        {
            var p = app.Admit("Sachin Kadam");
            await app.PostJson("/Discharge/Insertremarkandnextappointment", DischargeData.Summary(p.Id, "Malaria"));
            var reply = await app.Client.GetAsync($"/Discharge/Reportprocessdetiasd?data1={p.Id}");
            Assert.Equal("application/pdf", reply.Content.Headers.ContentType.MediaType);
            string text = DischargeData.PdfText(await reply.Content.ReadAsByteArrayAsync());
            Assert.Contains("Sachin Kadam", text);
            Assert.Contains("Dr. Asha Rao", text);
            Assert.Contains("15-01-2025-11:00", text);  // discharge date and time
            Assert.Contains("Malaria", text);
            Assert.Contains("IV fluids for three days", text);
        }

        [Fact]
        public async Task Save_time_pdf_prints_the_birthdate_the_abha_of_the_admission_and_the_examination_findings()
        {
            var p = app.Admit("Kunal Deshpande", abha: "91-8888-9999-0000");
            await app.PostJson("/Discharge/Insertvitalname", new[] { DischargeData.Finding(p.Id, 3, "101 F") });
            var reply = await app.Client.GetAsync($"/Discharge/IPDPriscriptionreportnewreportsavetime?data1={p.Id}");
            Assert.Equal("application/pdf", reply.Content.Headers.ContentType.MediaType);
            string text = DischargeData.PdfText(await reply.Content.ReadAsByteArrayAsync());
            Assert.Contains("Kunal Deshpande", text);
            Assert.Contains("02-04-1985", text);
            Assert.Contains("91-8888-9999-0000", text);
            Assert.Contains("Temperature 101 F", text);
            Assert.Equal(HttpStatusCode.NotFound, (await app.Client.GetAsync("/pdfipd/DischargeSummary.pdf")).StatusCode);   // no public copy
        }
    }
}
