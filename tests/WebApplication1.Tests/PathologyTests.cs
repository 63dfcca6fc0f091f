using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.Data.SqlClient;
using UglyToad.PdfPig;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// Pathology (result entry, edit, reports), imaging reports and patient documents, through HTTP as the
    /// pages use them. Each test registers its own visit for today, as the reception and prescription pages do.
    /// </summary>
    [Collection("app")]
    public class PathologyTests
    {
        private readonly AppFixture app;
        private static readonly Random random = new Random();

        public PathologyTests(AppFixture app) => this.app = app;

        private static string Today => DateTime.Today.ToString("yyyy-MM-dd");

        private record Visit(int Id, int Uhid, string Name, string Phone);

        private object Scalar(string sql, params (string Name, object Value)[] parameters)
        {
            var rows = app.Query(sql, parameters);
            return rows.Rows.Count == 0 ? null : rows.Rows[0][0];
        }

        /// <summary>A patient and an OPD visit of today (as the reception writes them), with the treating doctor.</summary>
        private Visit NewVisit(string name, string sex, string abha = "")
        {
            int uhid = random.Next(100000, 999999);
            string phone = "9" + random.Next(100000000, 999999999);
            app.Query("insert into tblreception ([20newrecord5],fax,Patientname,Sex,remark,adharcard,phno,address,patinetage,checkdate,FinancialYear) values (@uh,@title,@name,@sex,'Ramesh',@aadhaar,@phno,'Pune','40',@today,'7')",
                ("@uh", "UH" + uhid), ("@title", sex == "Male" ? "Mr." : "Ms."), ("@name", name), ("@sex", sex), ("@aadhaar", "1234" + uhid), ("@phno", phone), ("@today", Today));
            int repid = Convert.ToInt32(Scalar("select max(repid) from tblreception"));
            app.Query("insert into tblreception_detail (repid,goudno,[20newrecord5],opdnoipdno,Currentdate,Time,FinancialYear,remark,[20newrecord1],totalamount,abhanumber,abhaaddress,Status2) values (@repid,@goudno,@uh,1,@today,'10:00 AM','7','OPD','Dr. Asha Rao','1',@abha,@abhaaddr,0)",
                ("@repid", repid), ("@goudno", uhid), ("@uh", "UH" + uhid), ("@today", Today), ("@abha", abha), ("@abhaaddr", abha == "" ? "" : "patient@abdm"));
            int id = Convert.ToInt32(Scalar("select max(rep_detailid) from tblreception_detail"));
            app.Query("insert into tblreceptiontreatmentdetails (Recptid,doctorid,treatmentid,date,FinancialYear) values (@id,'D1',1,@today,'7')", ("@id", id), ("@today", Today));
            return new Visit(id, uhid, name, phone);
        }

        /// <summary>A pathology test booked on the visit, pending its sample (teststatus '3'); returns rectestopdsid.</summary>
        private int BookTest(Visit v, int testId)
        {
            app.Query("insert into tblreceptiontestopddetails (Recptid,testid,Date,doctorid,Time,FinancialYear,type,teststatus) values (@id,@test,@today,'D1','10:05 AM','7','OPD','3')",
                ("@id", v.Id), ("@test", testId), ("@today", Today));
            return Convert.ToInt32(Scalar("select max(rectestopdsid) from tblreceptiontestopddetails"));
        }

        private Task<HttpResponseMessage> PostJson(string url, object body) =>
            app.Client.PostAsync(url, new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"));

        private async Task<JsonElement> Features(string url, int rectestopdsid)
        {
            var r = await PostJson(url, new { Patientid = rectestopdsid.ToString() });
            return JsonDocument.Parse(await r.Content.ReadAsStringAsync()).RootElement.GetProperty("Data");
        }

        /// <summary>The rows the entry page posts back: the grid rows with the values typed in.</summary>
        private static List<object> Rows(JsonElement features, params string[] values) =>
            features.EnumerateArray().Select((f, i) => (object)new
            {
                Recptid = f.GetProperty("Recptid").GetString(),
                Rectestopdsid = f.GetProperty("rectestopdsid").GetString(),
                TestId = f.GetProperty("Test_id").GetString(),
                FeatureId = f.GetProperty("Feature_id").GetString(),
                ActualValue = values[i],
                Duration = "Normal",
                FeatureName = f.GetProperty("Feature_name").GetString(),
                MinValue = f.GetProperty("Min_value").GetString(),
                MaxValue = f.GetProperty("Max_value").GetString(),
                Unit = f.GetProperty("unit").GetString(),
                Descriptioncomment = f.GetProperty("Descriptioncomment").GetString(),
                widalreprot = 0
            }).ToList();

        /// <summary>Enters results for one booked test as the entry page does; returns the save reply.</summary>
        private async Task<HttpResponseMessage> EnterResults(Visit v, string sex, int rectestopdsid, params string[] values)
        {
            await app.Client.GetAsync($"/Pathology/Regularpath?data1={v.Id}&data2={sex}&ptype=OPD");
            var features = await Features("/Pathology/GetCitiesByDepartment", rectestopdsid);
            return await PostJson("/Pathology/SaveProductValues", Rows(features, values));
        }

        internal static string PdfText(byte[] pdf)
        {
            using var doc = PdfDocument.Open(pdf);
            return string.Join(" ", doc.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        }

        private string SavedPdf(string name) => Path.Combine(app.SourceRoot, "wwwroot", "pdfipd", name);

        [Fact]
        public async Task Pending_samples_list_shows_the_visit_with_a_booked_test_and_finds_it_by_uhid_and_phone()
        {
            var v = NewVisit("Kiran Patil", "Male");
            BookTest(v, 1);
            string list = await app.Client.GetStringAsync("/Pathology/Mainindex");
            Assert.Contains("Mr. Kiran Patil", list);
            Assert.Contains($"/Pathology/Regularpath?data1={v.Id}&data2=Male&ptype=OPD", list);

            string byUhid = await (await app.Post("/Pathology/Mainindex", ("ComUhidno", v.Uhid.ToString()))).Content.ReadAsStringAsync();
            Assert.Contains("Mr. Kiran Patil", byUhid);
            string byPhone = await (await app.Post("/Pathology/Mainindex", ("PhoneNumber", v.Phone))).Content.ReadAsStringAsync();
            Assert.Contains("Mr. Kiran Patil", byPhone);
        }

        [Fact]
        public async Task Entering_results_saves_each_value_numbers_the_lab_report_and_queues_the_report_for_abdm()
        {
            var v = NewVisit("Meena Joshi", "Female", abha: "91-1111-2222-3333");
            int rid = BookTest(v, 1);

            await app.Client.GetAsync($"/Pathology/Regularpath?data1={v.Id}&data2=Female&ptype=OPD");
            string page = await app.Client.GetStringAsync("/Pathology/PathologyIndex");
            Assert.Contains($"<option value=\"{rid}\">Haemoglobin - {DateTime.Today:dd-MM-yyyy}</option>", page);
            var features = await Features("/Pathology/GetCitiesByDepartment", rid);
            var hb = Assert.Single(features.EnumerateArray());
            Assert.Equal("2", hb.GetProperty("Feature_id").GetString());  // the female row of the test
            Assert.Equal("12", hb.GetProperty("Min_value").GetString());

            var reply = await PostJson("/Pathology/SaveProductValues", Rows(features, "11.4"));
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            Assert.Contains("\"mutipleRowsAffected\":true", await reply.Content.ReadAsStringAsync());

            var saved = app.Query("select featureid,actualvalues,valuestatus,testid from tblpathologyprocess where patientid=@id and receiptmasterid=@rid", ("@id", v.Id), ("@rid", rid));
            var row = Assert.Single(saved.Rows.Cast<System.Data.DataRow>());
            Assert.Equal("2", row["featureid"].ToString());
            Assert.Equal("11.4", row["actualvalues"].ToString());
            Assert.Equal("Normal", row["valuestatus"].ToString());
            Assert.Equal("4", Scalar("select teststatus from tblreceptiontestopddetails where rectestopdsid=@rid", ("@rid", rid)).ToString());
            Assert.NotNull(Scalar("select Status2 from aaatbllabidforpathlab where patinethid=@id", ("@id", v.Id)));

            // Nothing left pending and the patient has an ABHA number: the visit's report is kept for the network.
            string pdf = Scalar("select pdfbyte from tblreceptiontestopddetails where rectestopdsid=@rid", ("@rid", rid)).ToString();
            Assert.Contains("11.4", PdfText(Convert.FromBase64String(pdf)));
            var abdm = app.Query("select abhanumber,secondid,patientautoidcomnile from [19abdmpriscriptiondetailsdfi] where patientmasterid=@id and prescriptiontype='DiagnosticReport'", ("@id", v.Id));
            var queued = Assert.Single(abdm.Rows.Cast<System.Data.DataRow>());
            Assert.Equal("91-1111-2222-3333", queued["abhanumber"].ToString());
            Assert.Equal("5", queued["secondid"].ToString());
            Assert.Equal($"UH{v.Uhid}-5", queued["patientautoidcomnile"].ToString());
        }

        [Fact]
        public async Task Editing_results_changes_the_saved_values_and_the_sample_and_report_dates()
        {
            var v = NewVisit("Suresh Kale", "Male");
            int rid = BookTest(v, 2);
            Assert.Equal(HttpStatusCode.OK, (await EnterResults(v, "Male", rid, "92")).StatusCode);

            string list = await app.Client.GetStringAsync("/Pathology/MainindexUpdateIndex");
            Assert.Contains($"/Pathology/Regularpathupdate?data1={v.Id}&data2=Male&ptype=OPD", list);
            await app.Client.GetAsync($"/Pathology/Regularpathupdate?data1={v.Id}&data2=Male&ptype=OPD");
            Assert.Contains($"<option value=\"{rid}\">Blood Sugar Fasting", await app.Client.GetStringAsync("/Pathology/PathologyUpdateIndex"));
            var features = await Features("/Pathology/GetCitiesByDepartmentupdate", rid);
            Assert.Equal("92", Assert.Single(features.EnumerateArray()).GetProperty("Actual_value").GetString());

            var reply = await PostJson("/Pathology/SaveProductValuesupdate", Rows(features, "131"));
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            Assert.Equal("131", Scalar("select actualvalues from tblpathologyprocess where patientid=@id and receiptmasterid=@rid", ("@id", v.Id), ("@rid", rid)).ToString());

            reply = await PostJson("/Pathology/SaveProductValuesupdatecollandreporting",
                new[] { new { TokenPhno = v.Id.ToString(), Testnameid = rid.ToString(), Testname = "2025-01-10", TokenNO = "2025-01-11" } });
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            Assert.Equal(new DateTime(2025, 1, 10), Convert.ToDateTime(Scalar("select Date from tblreceptiontestopddetails where rectestopdsid=@rid", ("@rid", rid))));
            Assert.Equal(new DateTime(2025, 1, 11), Convert.ToDateTime(Scalar("select dated from tblpathologyprocess where receiptmasterid=@rid", ("@rid", rid))));
        }

        [Fact]
        public async Task Printing_one_test_gives_a_pdf_with_the_patient_and_the_results()
        {
            var v = NewVisit("Anita Deshmukh", "Female");
            int rid = BookTest(v, 1);
            await EnterResults(v, "Female", rid, "12.9");

            Assert.Contains($"/Pathology/Regularpathreport?data1={v.Id}", await app.Client.GetStringAsync("/Pathology/MainindexReport"));
            await app.Client.GetAsync($"/Pathology/Regularpathreport?data1={v.Id}&data2=Female");
            string reports = await app.Client.GetStringAsync("/Pathology/PathologyReportIndex");
            string link = $"/Pathology/PathologyReportIndexsecond?data1={v.Id}&data2=1&data3={rid}&data4=1";
            Assert.Contains(link, reports);

            var print = await app.Client.GetAsync(link);
            Assert.Equal("/Pathology/PrintPathlab", print.Headers.Location.OriginalString);
            // A second desk prints another patient's report in between.
            var other = NewVisit("Bhavna Kale", "Female");
            using var desk = await app.LoggedInClient();
            await desk.GetAsync($"/Pathology/PathologyReportIndexsecond?data1={other.Id}&data2=1&data3=0&data4=1");
            string text = await OPDReportsTests.Shown(app.Client, "/Pathology/PrintPathlab");
            Assert.DoesNotContain("Bhavna", text);
            Assert.Contains("Bhavna", await OPDReportsTests.Shown(desk, "/Pathology/PrintPathlab"));
            Assert.Contains("Anita", text);
            Assert.Contains("Haemoglobin", text);
            Assert.Contains("12.9", text);
            Assert.Contains("City Care Hospital", text);
        }

        [Fact]
        public async Task Combined_report_of_a_visit_has_one_page_per_test_with_its_results()
        {
            var v = NewVisit("Prakash More", "Male");
            int hb = BookTest(v, 1);
            int sugar = BookTest(v, 2);
            await EnterResults(v, "Male", hb, "15.1");
            await EnterResults(v, "Male", sugar, "88");

            var reply = await app.Client.GetAsync($"/Pathology/combinepdfmergeredkworffnaldpathology?data1={v.Id}");
            Assert.Equal("application/pdf", reply.Content.Headers.ContentType.MediaType);
            byte[] pdf = await reply.Content.ReadAsByteArrayAsync();
            using var doc = PdfDocument.Open(pdf);
            Assert.Equal(2, doc.NumberOfPages);
            string text = PdfText(pdf);
            Assert.Contains("15.1", text);
            Assert.Contains("88", text);
            Assert.Contains("Glucose", text);
        }

        [Fact]
        public async Task Test_feature_page_lists_the_parameters_of_the_chosen_booked_test()
        {
            var v = NewVisit("Latika Rane", "Female");
            int rid = BookTest(v, 2);
            await app.Client.GetAsync($"/Pathology/Regularpath?data1={v.Id}&data2=Female&ptype=OPD");
            Assert.Contains("Blood Sugar Fasting", await app.Client.GetStringAsync("/Pathology/PIndex"));

            var reply = await app.Post("/Pathology/GetProductsByCategory", ("Patientid", "2"), ("Treatementmasteiddd", rid.ToString()));
            var data = JsonDocument.Parse(await reply.Content.ReadAsStringAsync()).RootElement.GetProperty("Data");
            Assert.Equal("Glucose Fasting", Assert.Single(data.EnumerateArray()).GetProperty("Feature_name").GetString());
        }

        [Fact]
        public async Task Widal_test_takes_five_readings_per_row_and_shows_the_rtf_interpretation_as_html()
        {
            var v = NewVisit("Rohan Gupta", "Male");
            int rid = BookTest(v, 3);
            await app.Client.GetAsync($"/Pathology/Regularpath?data1={v.Id}&data2=Male&ptype=OPD");
            var features = await Features("/Pathology/GetCitiesByDepartment", rid);
            Assert.Equal(2, features.GetArrayLength());
            var first = features[0];
            Assert.Equal("1", first.GetProperty("widalreprot").GetString());
            Assert.Contains("<p", first.GetProperty("Descriptioncomment").GetString());
            Assert.Contains("enteric fever", first.GetProperty("Descriptioncomment").GetString());

            var rows = features.EnumerateArray().Select(f => new
            {
                Recptid = f.GetProperty("Recptid").GetString(), Rectestopdsid = f.GetProperty("rectestopdsid").GetString(),
                TestId = 3, FeatureId = f.GetProperty("Feature_id").GetString(),
                FeatureName = "1/20+", MinValue = "1/40+", MaxValue = "1/80+", Unit = "1/160-", Duration = "1/320-",
                Descriptioncomment = f.GetProperty("Descriptioncomment").GetString(), widalreprot = 1
            });
            Assert.Equal(HttpStatusCode.OK, (await PostJson("/Pathology/SaveProductValues", rows)).StatusCode);
            var saved = app.Query("select f1,f2,f3,f4,f5,testtype from tblpathologyprocess where receiptmasterid=@rid", ("@rid", rid));
            Assert.Equal(2, saved.Rows.Count);
            Assert.Equal(new object[] { "1/20+", "1/40+", "1/80+", "1/160-", "1/320-", "1" }, saved.Rows[0].ItemArray.Select(o => o.ToString()).ToArray());
            Assert.Contains("enteric fever", Scalar("select status5 from tblreceptiontestopddetails where rectestopdsid=@rid", ("@rid", rid)).ToString());
        }

        [Fact]
        public async Task Saving_edited_results_rolls_back_every_row_when_one_row_matches_nothing_and_keeps_the_abdm_callbacks()
        {
            app.Query("insert into Callbacks (EventType,EventData,ReceivedAt,status) values ('{}','{\"requestId\":\"keep-me\"}','now','1')");
            var v = NewVisit("Sunita Pawar", "Female", "91-4444-5555-6666");
            int hb = BookTest(v, 1);
            BookTest(v, 2);  // still pending, so the entry queues nothing for the network and the edit does
            await EnterResults(v, "Female", hb, "10.5");
            await app.Client.GetAsync($"/Pathology/Regularpathupdate?data1={v.Id}&data2=Female&ptype=OPD");
            var features = await Features("/Pathology/GetCitiesByDepartmentupdate", hb);

            var rows = Rows(features, "13.0");
            rows.Add(new { Recptid = v.Id.ToString(), Rectestopdsid = hb.ToString(), TestId = 1, FeatureId = "999", ActualValue = "1", Duration = "", widalreprot = 0 });
            var reply = await PostJson("/Pathology/SaveProductValuesupdate", rows);
            Assert.Equal(HttpStatusCode.BadRequest, reply.StatusCode);
            Assert.Contains("No record found", await reply.Content.ReadAsStringAsync());
            Assert.Equal("10.5", Scalar("select actualvalues from tblpathologyprocess where receiptmasterid=@rid", ("@rid", hb)).ToString());

            Assert.Equal(HttpStatusCode.OK, (await PostJson("/Pathology/SaveProductValuesupdate", Rows(features, "13.0"))).StatusCode);
            Assert.Equal("13.0", Scalar("select actualvalues from tblpathologyprocess where receiptmasterid=@rid", ("@rid", hb)).ToString());
            Assert.NotNull(Scalar("select id from [19abdmpriscriptiondetailsdfi] where patientmasterid=@id and prescriptiontype='DiagnosticReport'", ("@id", v.Id)));
            Assert.NotNull(Scalar("select id from Callbacks where EventData like '%keep-me%'"));
        }

        [Fact]
        public async Task A_failed_result_save_reports_the_failure_and_keeps_the_earlier_results()
        {
            var v = NewVisit("Nitin Deshmukh", "Male");
            int rid = BookTest(v, 2);
            Assert.Equal(HttpStatusCode.OK, (await EnterResults(v, "Male", rid, "92")).StatusCode);

            var reply = await PostJson("/Pathology/SaveProductValues",
                new[] { new { Recptid = v.Id.ToString(), Rectestopdsid = rid.ToString(), TestId = 2, FeatureId = (string)null, ActualValue = "1", Duration = "", widalreprot = 0 } });
            Assert.Equal(HttpStatusCode.BadRequest, reply.StatusCode);
            Assert.Equal("92", Scalar("select actualvalues from tblpathologyprocess where patientid=@id and receiptmasterid=@rid", ("@id", v.Id), ("@rid", rid))?.ToString());
        }

        /// <summary>A radiology test booked on the visit today, pending its report (status '6').</summary>
        private void BookImaging(Visit v, int radiologyId) =>
            app.Query("insert into tblopdrediologytable (RadilogyMasterid,Patientid,Date,Doctorid,Time,FinancialYear,status) values (@r,@id,@today,'D1','10:10 AM','7','6')",
                ("@r", radiologyId), ("@id", v.Id), ("@today", Today));

        private Task<HttpResponseMessage> SaveImagingReport(string action, Visit v, int radiologyId, string report) =>
            PostJson("/Imaging/" + action, new[] { new { Departmentfinalname = report, radiologyid = radiologyId.ToString(), Patietnautoid = v.Id, Patiettypedetailsd = "OPD" } });

        [Fact]
        public async Task Entering_an_imaging_report_stores_it_and_marks_the_test_reported()
        {
            var v = NewVisit("Vijay Shinde", "Male");
            BookImaging(v, 1);
            Assert.Contains($"/Imaging/Regularimaging?data1={v.Id}&data2=OPD", await app.Client.GetStringAsync("/Imaging/Mainindex"));
            await app.Client.GetAsync($"/Imaging/Regularimaging?data1={v.Id}&data2=OPD");
            string page = await app.Client.GetStringAsync("/Imaging/imagingIndex");
            Assert.Contains("<option value=\"1\">Chest X-Ray PA View</option>", page);
            Assert.Contains($"id=\"Patietnautoid\" value=\"{v.Id}\"", page);

            var reply = await SaveImagingReport("InsertCustomers", v, 1, "<p>Lungs are clear.</p>");
            Assert.Equal("{\"data\":true}", await reply.Content.ReadAsStringAsync());
            var row = Assert.Single(app.Query("select status7,typecase,FinancialYear from tblradiologyheadinganddetailswmapped where patientid=@id", ("@id", v.Id.ToString())).Rows.Cast<System.Data.DataRow>());
            Assert.Equal("<p>Lungs are clear.</p>", row["status7"].ToString());
            Assert.Equal("OPD", row["typecase"].ToString());
            Assert.Equal("2", Scalar("select status from tblopdrediologytable where Patientid=@id", ("@id", v.Id)).ToString());
            Assert.DoesNotContain($"data1={v.Id}&", await app.Client.GetStringAsync("/Imaging/Mainindex"));
        }

        [Fact]
        public async Task Editing_an_imaging_report_shows_the_saved_text_and_replaces_it()
        {
            var v = NewVisit("Neha Kulkarni", "Female");
            BookImaging(v, 2);
            await app.Client.GetAsync($"/Imaging/Regularimaging?data1={v.Id}&data2=OPD");
            await SaveImagingReport("InsertCustomers", v, 2, "<p>Liver normal.</p>");

            Assert.Contains($"/Imaging/Regularimagingupdate?data1={v.Id}&data2=OPD", await app.Client.GetStringAsync("/Imaging/MainindexUpdateIndex"));
            await app.Client.GetAsync($"/Imaging/Regularimagingupdate?data1={v.Id}&data2=OPD");
            Assert.Contains("<option value=\"2\">USG Whole Abdomen</option>", await app.Client.GetStringAsync("/Imaging/ImagingIndexupdate"));
            var saved = JsonDocument.Parse(await app.Client.GetStringAsync($"/Imaging/Getratedetalofchargeno?pid={v.Id}&ptype=OPD&radiologymasteid=2&Treatementmasteiddd=2")).RootElement;
            Assert.Equal("<p>Liver normal.</p>", saved[0].GetProperty("text").GetString());

            await SaveImagingReport("InsertCustomersupdate", v, 2, "<p>Liver mildly enlarged.</p>");
            Assert.Equal("<p>Liver mildly enlarged.</p>", Scalar("select status7 from tblradiologyheadinganddetailswmapped where patientid=@id", ("@id", v.Id.ToString())).ToString());
        }

        [Fact]
        public async Task Printing_imaging_reports_gives_a_pdf_with_the_report_and_the_uhid_search_finds_the_patient()
        {
            var v = NewVisit("Ajay Wagh", "Male");
            BookImaging(v, 1);
            BookImaging(v, 2);
            await app.Client.GetAsync($"/Imaging/Regularimaging?data1={v.Id}&data2=OPD");
            await SaveImagingReport("InsertCustomers", v, 1, "<p>Chest film unremarkable.</p>");
            await SaveImagingReport("InsertCustomers", v, 2, "<p>Kidneys normal in size.</p>");

            string found = await (await app.Post("/Imaging/MainindexReport", ("ComUhidno", v.Uhid.ToString()))).Content.ReadAsStringAsync();
            Assert.Contains($"/Imaging/Regularimagingreport?data1={v.Id}", found);
            await app.Client.GetAsync($"/Imaging/Regularimagingreport?data1={v.Id}&data2=OPD");
            Assert.Contains($"/Imaging/ImagingReportIndexsecond?data1={v.Id}&data4=1", await app.Client.GetStringAsync("/Imaging/imagingReportIndex"));

            var print = await app.Client.GetAsync($"/Imaging/ImagingReportIndexsecond?data1={v.Id}&data4=1");
            Assert.Equal("/Imaging/Printimglab", print.Headers.Location.OriginalString);
            Assert.Contains("/Imaging/ImagingReportPdf", await app.Client.GetStringAsync("/Imaging/Printimglab"));
            string one = PdfText(await app.Client.GetByteArrayAsync("/Imaging/ImagingReportPdf"));
            Assert.Contains("Ajay", one);
            Assert.Contains("unremarkable", one);
            Assert.DoesNotContain("Kidneys", one);

            await app.Post("/Imaging/Regularpathreport", ("data1", v.Id.ToString()));
            string all = PdfText(await app.Client.GetByteArrayAsync("/Imaging/ImagingReportPdf"));
            Assert.Contains("unremarkable", all);
            Assert.Contains("Kidneys", all);
            Assert.False(File.Exists(SavedPdf("ImagingReport.pdf")));   // no public copy
            using var other = await app.LoggedInClient();
            Assert.Equal(HttpStatusCode.NotFound, (await other.GetAsync("/Imaging/ImagingReportPdf")).StatusCode);   // not another desk's report
        }

        /// <summary>An OPD visit of today with its bill, as the documents page lists them.</summary>
        private Visit BilledVisit(string name, string abha = "")
        {
            var v = NewVisit(name, "Female", abha);
            app.Query("insert into tblopdbilling (patienthid,currentdate,toalreceive,Activesession,Departmentbillno) values (@id,@today,300,'7',@id)", ("@id", v.Id), ("@today", Today));
            return v;
        }

        private static MultipartFormDataContent FileForm(string name, string contentType, byte[] data)
        {
            var file = new ByteArrayContent(data);
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
            return new MultipartFormDataContent { { file, "imageFile", name } };
        }

        [Fact]
        public async Task Documents_page_lists_todays_opd_patients_and_finds_one_by_uhid()
        {
            var v = BilledVisit("Pooja Naik");
            string list = await app.Client.GetStringAsync("/documentupload/Index");
            Assert.Contains($"/documentupload/RegularProcess?data1={v.Id}&data2=UH{v.Uhid}", list);
            string found = await (await app.Post("/documentupload/Index", ("ComUhidno", v.Uhid.ToString()))).Content.ReadAsStringAsync();
            Assert.Contains("Ms. Pooja Naik", found);
            Assert.Contains($"data1={v.Id}&", found);
        }

        [Fact]
        public async Task A_patient_document_is_uploaded_downloaded_and_deleted()
        {
            var v = BilledVisit("Shalini Bhosale", "91-7777-8888-9999");
            await app.Client.GetAsync($"/documentupload/RegularProcess?data1={v.Id}&data2=UH{v.Uhid}");
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

            var upload = await app.Client.PostAsync("/documentupload/Upload", FileForm("xray-report.png", "image/png", png));
            Assert.Equal("/documentupload/ProcessDocument", upload.Headers.Location.OriginalString);
            var stored = Assert.Single(app.Query("select Id,patientid,Data,pdfbyte,status from tblpatientdocumentuploadforamdb where patientautoid=@id", ("@id", v.Id)).Rows.Cast<System.Data.DataRow>());
            Assert.Equal($"UH{v.Uhid}", stored["patientid"].ToString());
            Assert.Equal(png, (byte[])stored["Data"]);
            Assert.Equal(Convert.ToBase64String(png), stored["pdfbyte"].ToString());
            Assert.Equal("7", Scalar("select secondid from [19abdmpriscriptiondetailsdfi] where patientmasterid=@id and prescriptiontype='HealthDocumentRecord'", ("@id", v.Id)).ToString());
            int fileId = Convert.ToInt32(stored["Id"]);
            Assert.Contains("xray-report.png", await app.Client.GetStringAsync("/documentupload/ProcessDocument"));

            var download = await app.Post("/documentupload/DownloadFile", ("fileId", fileId.ToString()));
            Assert.Equal("image/png", download.Content.Headers.ContentType.MediaType);
            Assert.Equal(png, await download.Content.ReadAsByteArrayAsync());

            await app.Post("/documentupload/DeleteFile", ("fileId", fileId.ToString()));
            Assert.Empty(app.Query("select Id from tblpatientdocumentuploadforamdb where Id=@id", ("@id", fileId)).Rows);
            Assert.DoesNotContain("xray-report.png", await app.Client.GetStringAsync("/documentupload/ProcessDocument"));
        }

        [Fact]
        public async Task Upload_refuses_a_file_that_is_not_an_image_or_pdf()
        {
            var v = BilledVisit("Kavita Jadhav");
            await app.Client.GetAsync($"/documentupload/RegularProcess?data1={v.Id}&data2=UH{v.Uhid}");
            var reply = await app.Client.PostAsync("/documentupload/Upload", FileForm("notes.txt", "text/plain", Encoding.UTF8.GetBytes("hello")));
            Assert.Equal(HttpStatusCode.BadRequest, reply.StatusCode);
            reply = await app.Client.PostAsync("/documentupload/Upload", FileForm("fake.png", "text/html", Encoding.UTF8.GetBytes("<b>x</b>")));
            Assert.Equal(HttpStatusCode.BadRequest, reply.StatusCode);
            Assert.Empty(app.Query("select Id from tblpatientdocumentuploadforamdb where patientautoid=@id", ("@id", v.Id)).Rows);
        }
    }
}
