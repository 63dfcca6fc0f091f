using System.Data;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// The front desk (ReceptionController): OPD register, registration and its bill, revisit,
    /// charges, patient edits, scan and share, and the ABHA steps against the outside-servers
    /// stand-in (built-in account ravi.kumar@abdm / 91-1234-5678-9012, mobile 9000000001).
    /// </summary>
    [Collection("app")]
    public class ReceptionControllerTests : IAsyncLifetime
    {
        private const string RaviNumber = "91-1234-5678-9012";
        private readonly AppFixture app;

        public ReceptionControllerTests(AppFixture app) => this.app = app;

        public Task InitializeAsync() => Task.CompletedTask;

        // Each test leaves the stand-in's next login on the built-in account, as the other tests expect.
        public Task DisposeAsync() => UseRavi();

        private static string Today => DateTime.Now.ToString("yyyy-MM-dd");

        private Task<HttpResponseMessage> PostJson(string url, object body) => app.Client.PostAsJsonAsync(url, body);

        private async Task<JsonElement> GetJson(string url) => JsonDocument.Parse(await app.Client.GetStringAsync(url)).RootElement;

        private async Task<string> Ajax(string action, string name, string email = "", HttpClient client = null) =>
            await (await (client ?? app.Client).PostAsync("/Reception/" + action, new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = name, ["email"] = email }))).Content.ReadAsStringAsync();

        private AbdmStandIn.ReceivedRequest LastTo(string pathEnd) => app.Abdm.Received.Last(r => r.Path.EndsWith(pathEnd));

        private DataRow Row(string sql, params (string, object)[] p) => app.Query(sql, p).Rows.Cast<DataRow>().Single();

        // Today's slot of Dr. Asha Rao (General Medicine, treatment 1) as the charge grid finds it.
        private async Task<string> AshaSlot() =>
            (await GetJson("/Reception/GetCitiesByDepartment?Patientid=1&Treatementmasteiddd=General%20Medicine"))[0].GetProperty("value").GetString();

        // The registration form's JSON: the patient and bill on every line, one line per charge.
        private static object[] Form(object patient, params object[] lines) =>
            lines.Select(l =>
            {
                var row = JsonSerializer.SerializeToNode(patient).AsObject();
                foreach (var kv in JsonSerializer.SerializeToNode(l).AsObject()) row[kv.Key] = kv.Value?.DeepClone();
                return (object)row;
            }).ToArray();

        private static object Patient(string first, string middle, string last, string mobile, double paid, string type = "N",
            int repid = 0, string uhid = "", int visit = 0, string abhaNumber = "", string abhaAddress = "") => new
        {
            patienttyperegularorno = type, Uhidautoid = repid, ComUhidno = uhid, Patietnautoid = visit,
            currentdinfaldatenew = Today, currentdinfaltimenew = "10:30",
            firstname = first, secondname = middle, lastname = last,
            ComPatientName = string.Join(" ", new[] { first, middle, last }.Where(s => s != "")),
            Gender = "Female", dateofbirthabhanew = "1990-03-20", PatientAge = "35 Yrs", Comfathername = "Ramesh",
            ComPhoneno = mobile, ComAddress = "7 Hill Road", stateNamekddk = "Maharashtra", districtNamekddk = "Pune", pinCodekddk = "411002",
            Documentid = "", comtxtcardnol = "", Comtxtpolicyno = "", ComAdharcardno = abhaNumber, ComABHAAdharcardAddress = abhaAddress,
            refrenceId = (int?)null, patienttypeId = (int?)null, companynameId = (int?)null, insurancecompanyId = (int?)null, tpanameId = (int?)null,
            Totalamount = paid, Totaldiscountamount = 0, Totalreceiveamount = paid, Totalreceiveamount2 = 0, Totalbalanceamount = 0, paymodename = "",
        };

        private static object Line(string department, string item, string rate, string id) =>
            new { Departmentfinalname = department, Name = item, Rate1 = rate, testmasterid = id };

        // Registers a new patient with a consultation of Dr. Asha Rao; returns (repid, rep_detailid, shown UHID).
        internal async Task<(int Repid, int Visit, string Uhid)> Register(string first, string last, string mobile, string abhaNumber = "", string abhaAddress = "")
        {
            var reply = await PostJson("/Reception/InsertCustomers",
                Form(Patient(first, "", last, mobile, 300, abhaNumber: abhaNumber, abhaAddress: abhaAddress), Line("General Medicine", "Dr. Asha Rao", "300", await AshaSlot())));
            Assert.True((await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("result").GetBoolean());
            var row = Row("select t.repid, t1.rep_detailid, t.[20newrecord5] as uhid from tblreception t inner join tblreception_detail t1 on t.repid=t1.repid where t.phno=@p", ("@p", mobile));
            return (Convert.ToInt32(row["repid"]), Convert.ToInt32(row["rep_detailid"]), row["uhid"].ToString());
        }

        private static string AntiforgeryToken(string page) => AppFixture.AntiforgeryToken(page);

        [Fact]
        public async Task Charge_lookups_list_the_items_of_a_department_and_their_rates()
        {
            var doctors = await GetJson("/Reception/GetCitiesByDepartment?Patientid=1&Treatementmasteiddd=General%20Medicine");
            Assert.Equal("Dr. Asha Rao", doctors.EnumerateArray().Single().GetProperty("text").GetString());
            string slot = doctors[0].GetProperty("value").GetString();
            Assert.Equal(((int)DateTime.Now.DayOfWeek + 6) % 7 + 1, int.Parse(slot));
            Assert.Equal("300", (await GetJson($"/Reception/Getratedetalofchargeno?Patientid={slot}&Treatementmasteiddd=General%20Medicine"))[0].GetProperty("value").GetString());
            Assert.Equal("Dr. Asha Rao-09:00-13:00", (await GetJson($"/Reception/GetCitiesByDepartment1?Patientid=1&Treatementmasteiddd=General%20Medicine"))[0].GetProperty("text").GetString());

            var tests = await GetJson("/Reception/GetCitiesByDepartment?Patientid=0&Treatementmasteiddd=Pathology");
            Assert.Contains(tests.EnumerateArray(), t => t.GetProperty("text").GetString() == "Haemoglobin" && t.GetProperty("value").GetString() == "1");
            Assert.Equal("150", (await GetJson("/Reception/FillCity1?state=1&Department=Pathology"))[0].GetProperty("value").GetString());
            var dayCare = await GetJson("/Reception/GetCitiesByDepartment?Patientid=0&Treatementmasteiddd=Day%20Care");
            Assert.Equal("Day care bed", dayCare[0].GetProperty("text").GetString());
            Assert.Equal("500", (await GetJson("/Reception/Getratedetalofchargeno?Patientid=3&Treatementmasteiddd=Day%20Care"))[0].GetProperty("value").GetString());
        }

        [Fact]
        public async Task Two_registrations_at_once_get_different_opd_numbers()
        {
            var visits = await Task.WhenAll(Register("Tara", "Iyer", "9811100051"), Register("Uday", "Kale", "9811100052"));
            Assert.Equal(2, visits.Select(v => Row("select opdnoipdno from tblreception_detail where rep_detailid=@v", ("@v", v.Visit))["opdnoipdno"].ToString()).Distinct().Count());
        }

        [Fact]
        public async Task Registering_a_new_patient_writes_the_patient_the_visit_the_bill_and_its_lines()
        {
            string page = await app.Client.GetStringAsync("/Reception/Index");
            Assert.Contains("General Medicine", page);
            Assert.Contains(">Pathology<", page);

            var reply = await PostJson("/Reception/InsertCustomers", Form(Patient("Meena", "Devi", "Joshi", "9811100001", 450),
                Line("General Medicine", "Dr. Asha Rao", "300", await AshaSlot()), Line("Pathology", "Haemoglobin", "150", "1")));
            Assert.True((await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("result").GetBoolean());

            var patient = Row("select repid, Patientname, sex, [20newrecord5] as uhid from tblreception where phno='9811100001'");
            Assert.Equal("Meena Devi Joshi", patient["Patientname"]);
            var visit = Row("select * from tblreception_detail where repid=@r", ("@r", patient["repid"]));
            Assert.Equal(visit["goudno"].ToString(), patient["uhid"].ToString());
            // The pathology line after the consultation leaves the visit's doctor in place.
            Assert.Equal("General Medicine", visit["20newrecord"]);
            Assert.Equal("Dr. Asha Rao", visit["20newrecord1"]);
            Assert.Equal("OPD", visit["remark"]);
            var bill = Row("select toalreceive, Paymod, id from tblopdbilling where patienthid=@v", ("@v", visit["rep_detailid"]));
            Assert.Equal(450m, Convert.ToDecimal(bill["toalreceive"]));
            Assert.Equal("Cash", bill["Paymod"]);
            var lines = app.Query("select type, status1n, testid from tblopdbillingdetails where opdmasteid=@b order by id", ("@b", bill["id"]));
            Assert.Equal(new[] { "C", "P" }, lines.Rows.Cast<DataRow>().Select(r => r["type"].ToString()));
            Assert.Equal("D1", Row("select doctorid from tblreceptiondetails where Recptid=@v", ("@v", visit["rep_detailid"]))["doctorid"]);
            Assert.Equal(1, Convert.ToInt32(Row("select testid from tblreceptiontestopddetails where Recptid=@v", ("@v", visit["rep_detailid"]))["testid"]));

            // No ABHA: one SMS notice with the patient's mobile, for the whole registration.
            var sms = app.Abdm.Received.Where(r => r.Path.EndsWith("/sms/notify2") && r.Body.Contains("9811100001")).ToList();
            Assert.Single(sms);
            Assert.Equal("YOUR_HIP_ID", JsonDocument.Parse(sms[0].Body).RootElement.GetProperty("notification").GetProperty("hip").GetProperty("id").GetString());

            Assert.Contains("Meena Devi Joshi", await app.Client.GetStringAsync("/Reception/Mainindex"));
            Assert.Equal("Cash", Row("select Status5 from tblpatienttypeofaccordingcompnayandtpaopd where receptionid=@v", ("@v", visit["rep_detailid"]))["Status5"]);

            // An insurance company alone makes the visit a company payer.
            await PostJson("/Reception/InsertCustomers", Form(Patient("Kavita", "", "Shah", "9811100021", 300),
                new { Departmentfinalname = "General Medicine", Name = "Dr. Asha Rao", Rate1 = "300", testmasterid = await AshaSlot(), insurancecompanyId = 1 }));
            Assert.Equal("Company", Row("select t2.Status5 from tblreception t inner join tblreception_detail t1 on t.repid=t1.repid inner join tblpatienttypeofaccordingcompnayandtpaopd t2 on t2.receptionid=t1.rep_detailid where t.phno='9811100021'")["Status5"]);
        }

        [Fact]
        public async Task Register_lists_today_and_finds_a_patient_by_the_shown_UHID_or_by_mobile()
        {
            string before = Global.uhidprifix;
            Global.uhidprifix = "CC-";
            (int Repid, int Visit, string Uhid) p;
            try { p = await Register("Kiran", "Patil", "9811100002"); }
            finally { Global.uhidprifix = before; }
            Assert.StartsWith("CC-", p.Uhid);

            string byUhid = await (await app.Post("/Reception/Mainindex", ("ComUhidno", p.Uhid), ("PhoneNumber", ""))).Content.ReadAsStringAsync();
            Assert.Contains("Kiran Patil", byUhid);
            Assert.Contains($"/Reception/Regular?data1={p.Visit}", byUhid);
            string byMobile = await (await app.Post("/Reception/Mainindex", ("ComUhidno", ""), ("PhoneNumber", "9811100002"))).Content.ReadAsStringAsync();
            Assert.Contains("Kiran Patil", byMobile);
            Assert.Contains("Kiran Patil", await app.Client.GetStringAsync("/Reception/Mainindex"));
            string unknown = await (await app.Post("/Reception/Mainindex", ("ComUhidno", "CC-99999"), ("PhoneNumber", ""))).Content.ReadAsStringAsync();
            Assert.DoesNotContain("Kiran Patil", unknown);
        }

        [Fact]
        public async Task A_revisit_adds_a_visit_of_the_same_patient_under_the_same_UHID()
        {
            var p = await Register("Sunil", "Gupta", "9811100003");
            var open = await app.Client.GetAsync($"/Reception/Regular?data1={p.Visit}");
            Assert.Equal("/Reception/Indexupdate", open.Headers.Location.OriginalString);
            string page = await app.Client.GetStringAsync("/Reception/Indexupdate");
            Assert.Contains("value=\"Sunil\"", page);
            Assert.Contains($"value=\"{p.Uhid}\"", page);

            var reply = await PostJson("/Reception/InsertCustomers", Form(Patient("Sunil", "", "Gupta", "9811100003", 400, "R", p.Repid, p.Uhid),
                Line("Orthopaedics", "Dr. Vikram Singh", "400",
                    (await GetJson("/Reception/GetCitiesByDepartment?Patientid=2&Treatementmasteiddd=Orthopaedics"))[0].GetProperty("value").GetString())));
            Assert.True((await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("result").GetBoolean());

            Assert.Single(app.Query("select repid from tblreception where phno='9811100003'").Rows);
            var visits = app.Query("select goudno, [20newrecord1] as dr from tblreception_detail where repid=@r order by rep_detailid", ("@r", p.Repid));
            Assert.Equal(2, visits.Rows.Count);
            Assert.Equal(p.Uhid, visits.Rows[1]["goudno"].ToString());
            Assert.Equal("Dr. Vikram Singh", visits.Rows[1]["dr"]);
        }

        [Fact]
        public async Task Charges_on_a_visit_are_billed_to_that_visit_and_its_care_context()
        {
            var first = await Register("Lata", "Shah", "9811100004");
            await Register("Omkar", "Naik", "9811100005");   // the last registration is another patient's

            Assert.Equal("/Reception/Indexupdatecharge", (await app.Client.GetAsync($"/Reception/Regularcharge?data1={first.Visit}")).Headers.Location.OriginalString);
            Assert.Contains("value=\"Lata\"", await app.Client.GetStringAsync("/Reception/Indexupdatecharge"));

            var reply = await PostJson("/Reception/InsertCustomerscharge", Form(Patient("Lata", "", "Shah", "9811100004", 800, "R", first.Repid, first.Uhid, first.Visit),
                Line("General Medicine", "Dr. Asha Rao", "300", await AshaSlot()), Line("Day Care", "Day care bed", "500", "3")));
            Assert.True((await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("success").GetBoolean());

            var bills = app.Query("select id, toalreceive from tblopdbilling where patienthid=@v order by id", ("@v", first.Visit));
            Assert.Equal(2, bills.Rows.Count);
            Assert.Equal(800m, Convert.ToDecimal(bills.Rows[1]["toalreceive"]));
            var lines = app.Query("select type, head2 from tblopdbillingdetails where opdmasteid=@b order by id", ("@b", bills.Rows[1]["id"]));
            Assert.Equal(new[] { "C", "S1" }, lines.Rows.Cast<DataRow>().Select(r => r["type"].ToString()));
            var care = app.Query("select patientautoid from [19abdmpriscriptiondetailsdfi] where patientmasterid=@v", ("@v", first.Visit));
            Assert.All(care.Rows.Cast<DataRow>(), r => Assert.Equal($"{first.Repid}{first.Visit}", r["patientautoid"]));
            Assert.Equal(2, care.Rows.Count);
        }

        [Fact]
        public async Task Editing_a_patient_saves_the_new_details()
        {
            var p = await Register("Nisha", "Kale", "9811100006");
            Assert.Contains($"/Reception/Regularopdupdatew?data1={p.Visit}", await (await app.Post("/Reception/Mainindexupdatew", ("ComUhidno", p.Uhid))).Content.ReadAsStringAsync());
            Assert.Equal("/Reception/IndexOPDupdatew", (await app.Client.GetAsync($"/Reception/Regularopdupdatew?data1={p.Visit}")).Headers.Location.OriginalString);
            Assert.Contains("value=\"Kale\"", await app.Client.GetStringAsync("/Reception/IndexOPDupdatew"));

            var reply = await PostJson("/Reception/InsertCustomersupdateopdw", new[] { new
            {
                firstname = "Nisha", secondname = "Anand", lastname = "Kale", ComPatientName = "Nisha Anand Kale", PatientAge = "36 Yrs", Gender = "Female",
                Comfathername = "Anand", ComPhoneno = "9811100016", ComAddress = "9 River Lane", stateNamekddk = "Maharashtra", districtNamekddk = "Nashik",
                pinCodekddk = "422001", Uhidautoid = p.Repid, ComAdharcardno = "", ComABHAAdharcardAddress = "",
            } });
            Assert.True((await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("message").GetBoolean());
            var row = Row("select Patientname, patinetage, phno, address, distincd, pincode, remark from tblreception where repid=@r", ("@r", p.Repid));
            Assert.Equal("Nisha Anand Kale", row["Patientname"]);
            Assert.Equal("9811100016", row["phno"]);
            Assert.Equal("9 River Lane", row["address"]);
            Assert.Equal("Nashik", row["distincd"]);
            Assert.Equal("Anand", row["remark"]);
        }

        [Fact]
        public async Task Editing_a_patient_with_an_ABHA_asks_the_link_token_with_the_birth_year_the_page_carries()
        {
            var p = await Register("Ravi", "Kumar", "9811100017", RaviNumber.Replace("-", ""), "ravi.kumar@abdm");
            await app.Client.GetAsync($"/Reception/Regularopdupdatew?data1={p.Visit}");
            string page = await app.Client.GetStringAsync("/Reception/IndexOPDupdatew");
            string born = Regex.Match(page, "id=\"dateofbirthabha\" value=\"([^\"]*)\"").Groups[1].Value;
            Assert.Equal("1990-03-20", born);

            await PostJson("/Reception/InsertCustomersupdateopdw", new[] { new
            {
                firstname = "Ravi", secondname = "Anand", lastname = "Kumar", ComPatientName = "Ravi Anand Kumar", PatientAge = "35 Yrs", Gender = "Male",
                Comfathername = "Ramesh", ComPhoneno = "9811100017", ComAddress = "7 Hill Road", stateNamekddk = "Maharashtra", districtNamekddk = "Pune",
                pinCodekddk = "411002", Uhidautoid = p.Repid, ComAdharcardno = RaviNumber.Replace("-", ""), ComABHAAdharcardAddress = "ravi.kumar@abdm", dateofbirthabha = born,
            } });

            var request = JsonDocument.Parse(LastTo("/token/generate-token").Body).RootElement;
            Assert.Equal("Ravi Anand Kumar", request.GetProperty("name").GetString());
            Assert.Equal("1990", request.GetProperty("yearOfBirth").GetString());
        }

        [Fact]
        public async Task Referred_by_starts_on_the_first_referring_doctor_whose_id_the_visit_keeps()
        {
            string page = await app.Client.GetStringAsync("/Reception/Index");
            string first = Regex.Match(page, "<select id=\"refrenceId\">\\s*<option value=\"([^\"]*)\">Self<").Groups[1].Value;
            Assert.Equal("1", first);

            var reply = await PostJson("/Reception/InsertCustomers", Form(Patient("Usha", "", "Pawar", "9811100018", 300),
                new { Departmentfinalname = "General Medicine", Name = "Dr. Asha Rao", Rate1 = "300", testmasterid = await AshaSlot(), refrenceId = int.Parse(first) }));
            Assert.True((await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("result").GetBoolean());
            Assert.Equal("1", Row("select t1.totalamount from tblreception t inner join tblreception_detail t1 on t.repid=t1.repid where t.phno='9811100018'")["totalamount"].ToString());
        }

        [Fact]
        public async Task A_registered_visit_with_an_ABHA_links_its_care_context_from_the_register()
        {
            await Register("Ravi", "Kumar", "9811100019", RaviNumber.Replace("-", ""), "ravi.kumar@abdm");
            string register = await (await app.Post("/Reception/Mainindex", ("ComUhidno", ""), ("PhoneNumber", "9811100019"))).Content.ReadAsStringAsync();
            var shown = Regex.Match(register, "onclick=\"link\\('([^']*)', '([^']*)'\\)\">Link care context");
            Assert.Equal(RaviNumber.Replace("-", ""), shown.Groups[1].Value);

            await app.Post("/Reception/LinkContextenctPriscription", ("abhanumber11", shown.Groups[1].Value), ("abhaaddress", WebUtility.HtmlDecode(shown.Groups[2].Value)));

            var link = JsonDocument.Parse(LastTo("/link/carecontext").Body).RootElement;
            Assert.Equal(RaviNumber.Replace("-", ""), link.GetProperty("abhaNumber").GetString());
            Assert.Equal("ravi.kumar@abdm", link.GetProperty("abhaAddress").GetString());
        }

        [Fact]
        public async Task SaveOPD_goes_back_to_the_home_page()
        {
            string page = await app.Client.GetStringAsync("/Reception/SaveOPD");
            var reply = await app.Post("/Reception/SaveOPD", ("__RequestVerificationToken", AntiforgeryToken(page)));
            Assert.Equal("/Home/MainOpd", reply.Headers.Location.OriginalString);
        }

        [Fact]
        public async Task The_front_desk_pages_need_a_login()
        {
            using var client = app.Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            var reply = await client.GetAsync("/Reception/Mainindex");
            Assert.Equal(HttpStatusCode.Redirect, reply.StatusCode);
            Assert.Equal("/", reply.Headers.Location.OriginalString);   // Home/Login, the default route
        }

        [Fact]
        public async Task A_registration_without_a_name_saves_nothing()
        {
            var reply = await PostJson("/Reception/InsertCustomers", Form(Patient("", "", "", "9811100099", 300), Line("General Medicine", "Dr. Asha Rao", "300", await AshaSlot())));
            Assert.False((await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("result").GetBoolean());
            Assert.Empty(app.Query("select repid from tblreception where phno='9811100099'").Rows);
        }

        // Makes the stand-in's next login the built-in account, as finding it by address would.
        private Task UseRavi() => new HttpClient().PostAsJsonAsync(app.Abdm.BaseUrl + "/api/phr/web/v3/login/abha/search", new { abhaAddress = "ravi.kumar@abdm" });

        // Enrols a new ABHA through the Aadhaar OTP and gives it the first suggested address, which
        // it returns; the stand-in's next login is that account.
        private async Task<string> Enrol()
        {
            Assert.StartsWith("OTP sent to mobile number", await Ajax("SaveRecord", "2345-6789-0123"));
            Assert.Equal("Account created successfully", await Ajax("SaveRecordOTP2", "654321"));
            var suggested = JsonDocument.Parse(await (await app.Client.PostAsync("/Reception/Verifyabhaaddresssuggestion", null)).Content.ReadAsStringAsync()).RootElement;
            return await Ajax("VerifyFinalabhaaddress", suggested[0].GetProperty("value").GetString());
        }

        [Fact]
        public async Task Registering_a_patient_with_an_ABHA_gets_a_link_token_once_and_keeps_it()
        {
            var p = await Register("Ravi", "Kumar", "9811100007", RaviNumber.Replace("-", ""), "ravi.kumar@abdm");

            var request = JsonDocument.Parse(LastTo("/token/generate-token").Body).RootElement;
            Assert.Equal("ravi.kumar@abdm", request.GetProperty("abhaAddress").GetString());
            Assert.Equal("Ravi Kumar", request.GetProperty("name").GetString());
            Assert.Equal("F", request.GetProperty("gender").GetString());
            Assert.Equal("1990", request.GetProperty("yearOfBirth").GetString());
            var stored = Row("select linktoken, abhanumber from a200abdmlinktoken where abhaaddress='ravi.kumar@abdm' and namepatient='Ravi Kumar'");
            Assert.Contains(stored["linktoken"].ToString(), Row("select EventData, status from Callbacks where status='1' and EventData like '%ravi.kumar@abdm%'")["EventData"].ToString());
            Assert.Equal(p.Visit, Convert.ToInt32(Row("select patientmasterid from [19abdmpriscriptiondetailsdfi] where abhanumber=@a", ("@a", RaviNumber.Replace("-", "")))["patientmasterid"]));

            // The same patient again: the stored token serves, no new request.
            int asked = app.Abdm.Received.Count(r => r.Path.EndsWith("/token/generate-token"));
            await Register("Ravi", "Kumar", "9811100008", RaviNumber.Replace("-", ""), "ravi.kumar@abdm");
            Assert.Equal(asked, app.Abdm.Received.Count(r => r.Path.EndsWith("/token/generate-token")));
        }

        [Fact]
        public async Task Updating_a_mobile_sends_an_OTP_on_the_ABHA_profile_and_saves_the_new_number()
        {
            var p = await Register("Ravi", "Kumar", "9811100009", RaviNumber.Replace("-", ""), "ravi.kumar@abdm");
            await UseRavi();
            await Ajax("verifySendabhaREQUESTOTP", RaviNumber);
            await Ajax("verifyadharcardrequestOTPVarify", "123456");
            string token = app.Abdm.LastUserToken;

            var open = await app.Client.GetAsync($"/Reception/Regularopdupdatemobileupdate?patientId={RaviNumber}&patientId111={token}");
            Assert.Equal("/Reception/IndexOPDupdate", open.Headers.Location.OriginalString);
            string page = await app.Client.GetStringAsync("/Reception/IndexOPDupdate");
            Assert.Contains("9811100009", page);

            Assert.Equal("OTP sent to mobile number ending with ******0001", await Ajax("AlternetsendOTP", "9822200009"));
            Assert.Equal("Bearer " + token, LastTo("/profile/account/request/otp").Headers["X-Token"]);
            Assert.Equal("Mobile number is now successfully linked to your Account", await Ajax("AlternetOTPverify", "123456"));

            var reply = await PostJson("/Reception/InsertCustomersupdateopd", new[] { new
            {
                ComPatientName = "Ravi Kumar", ComPhoneno = "9822200009", Uhidautoid = p.Repid, Gender = "Male",
                ComAdharcardno = RaviNumber.Replace("-", ""), ComABHAAdharcardAddress = "ravi.kumar@abdm", dateofbirthabha = "1985-04-12",
            } });
            Assert.True((await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("message").GetBoolean());
            Assert.Equal("9822200009", Row("select phno from tblreception where repid=@r", ("@r", p.Repid))["phno"]);
        }

        [Fact]
        public async Task A_shared_profile_waits_in_the_token_queue_and_registers_the_patient_from_it()
        {
            await Enrol();
            var share = await (await new HttpClient().PostAsJsonAsync(app.Abdm.BaseUrl + "/standin/profile-share", new { })).Content.ReadFromJsonAsync<JsonElement>();
            string token = share.GetProperty("tokenNumber").GetString(), number = share.GetProperty("abhaNumber").GetString();
            var row = Row("select f2, f3 from tblcallbackprofileshare where tokenno=@t and f1=@n", ("@t", token), ("@n", number));

            string queue = await app.Client.GetStringAsync("/Reception/MainindexAdvance");
            Assert.Contains("Asha Verma", queue);
            Assert.Contains($"data2={token}&amp;data3={number}", queue);
            string profile = await app.Client.GetStringAsync($"/Reception/AbhaDetailIndex?data2={token}&data3={number}");
            Assert.Contains("Asha Verma", profile);
            Assert.Contains("45 Lake View", profile);

            var fetched = (await GetJson($"/Reception/GetPatientInfothismelsavioferifybha?patientId={token}"))[0];
            Assert.Equal(number, fetched.GetProperty("abhaNumberkddk1").GetString());
            Assert.Equal("Jaipur", fetched.GetProperty("districtNamekddk").GetString());

            await app.Client.GetAsync("/Reception/Mainindex");
            var go = await app.Client.GetAsync($"/Reception/RegularAdvance?data1={row["f2"]}&data2={token}&data3={number}");
            Assert.Equal("/Reception/Index", go.Headers.Location.OriginalString);
            using var otherDesk = await app.LoggedInClient();
            await otherDesk.GetAsync("/Reception/Mainindex");
            Assert.DoesNotContain("value=\"Asha Verma\"", await otherDesk.GetStringAsync("/Reception/Index"));
            string form = await app.Client.GetStringAsync("/Reception/Index");
            Assert.Contains("value=\"Asha Verma\"", form);
            Assert.Contains("value=\"Jaipur\"", form);

            var reply = await PostJson("/Reception/InsertCustomers", Form(Patient("Asha", "", "Verma", "9811100010", 300, abhaNumber: number.Replace("-", ""), abhaAddress: row["f2"].ToString()),
                Line("General Medicine", "Dr. Asha Rao", "300", await AshaSlot())));
            Assert.True((await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("result").GetBoolean());
            Assert.Equal("1", Row("select status from tblcallbackprofileshare where tokenno=@t and f1=@n", ("@t", token), ("@n", number))["status"]);
            Assert.DoesNotContain($"data2={token}&amp;", await app.Client.GetStringAsync("/Reception/MainindexAdvance"));
        }

        [Fact]
        public async Task Continuing_with_a_verified_ABHA_opens_the_revisit_of_its_patient_or_a_new_registration()
        {
            await Register("Ravi", "Kumar", "9811100011", RaviNumber.Replace("-", ""), "ravi.kumar@abdm");
            var known = await app.Client.GetAsync($"/Reception/Indexfinalopdrecord?patientId={RaviNumber.Replace("-", "")}&patientId111=ravi.k@abdm");
            Assert.Equal("/Reception/Indexupdate", known.Headers.Location.OriginalString);
            using var otherDesk = await app.LoggedInClient();
            await otherDesk.GetAsync("/Reception/Indexfinalopdrecord?patientId=91000000000000&patientId111=nobody@abdm");
            string page = await app.Client.GetStringAsync("/Reception/Indexupdate");
            Assert.Contains("value=\"9811100011\"", page);
            Assert.Contains("value=\"ravi.k@abdm\"", page);   // the address chosen at verification

            var unknown = await app.Client.GetAsync("/Reception/Indexfinalopdrecord?patientId=91000000000000&patientId111=nobody@abdm");
            Assert.Equal("/Reception/Index", unknown.Headers.Location.OriginalString);
            await app.Client.GetAsync("/Reception/Mainindex");
        }

        [Fact]
        public async Task Verifying_an_existing_ABHA_by_OTP_shows_its_number_address_and_name()
        {
            await UseRavi();
            Assert.Equal("OTP sent to mobile number ending with ******0001", await Ajax("verifySendabhaREQUESTOTP", RaviNumber));
            var request = JsonDocument.Parse(LastTo("/profile/login/request/otp").Body).RootElement;
            Assert.Equal("abha-number", request.GetProperty("loginHint").GetString());
            Assert.Equal(512, Convert.FromBase64String(request.GetProperty("loginId").GetString()).Length);   // encrypted for the network
            Assert.Equal("OTP verified successfully", await Ajax("verifyadharcardrequestOTPVarify", "123456"));
            Assert.True(JsonDocument.Parse(LastTo("/profile/login/verify").Body).RootElement.GetProperty("authData").GetProperty("otp").TryGetProperty("otpValue", out _));

            var info = await GetJson("/Reception/GetPatientInfo");
            Assert.Equal("Ravi Kumar", info.GetProperty("patientName").GetString());
            Assert.Equal(RaviNumber, info.GetProperty("abhaNumber").GetString());
            Assert.Equal("ravi.kumar@abdm", info.GetProperty("preferredAbhaAddress").GetString());
            Assert.Equal("M", (await GetJson("/Reception/Takevaluefromabdvarification1")).GetProperty("usersinfo")[0].GetProperty("gender").GetString());
            using (var other = await app.LoggedInClient())
            {
                Assert.Equal("", JsonDocument.Parse(await other.GetStringAsync("/Reception/GetPatientInfo")).RootElement.GetProperty("abhaNumber").GetString());   // not another desk's patient
            }

            // The Aadhaar-OTP and mobile ways end in the same read-back.
            foreach (var (ask, check) in new[] { ("verifySendAADHARCARDREQUESTOTP1", "verifyaADHARCARDrequestOTPVarify1"), ("VerifyAbDMProcess", "VerifyAbDMProcessOTP"),
                ("sendabhamobilnosendotpforvarification", "sendabhamobilnoreceiveotpforvarification") })
            {
                await app.Client.GetAsync("/Reception/MainindexAdvance");   // clears the verified account
                await UseRavi();
                Assert.Equal("OTP sent to mobile number ending with ******0001", await Ajax(ask, ask.StartsWith("send") ? "9000000001" : RaviNumber));
                Assert.Equal("OTP verified successfully", await Ajax(check, "123456"));
                Assert.Equal(RaviNumber, (await GetJson("/Reception/GetPatientInfo")).GetProperty("abhaNumber").GetString());
            }
        }

        [Fact]
        public async Task Creating_an_ABHA_through_the_Aadhaar_OTP_enrols_the_account()
        {
            Assert.Equal("\"OTP sent to mobile number ending with ******0000\"", await Ajax("SendAadharOTP", "2345-6789-0124"));
            Assert.Equal("OTP sent to mobile number ending with ******0000", await Ajax("SaveRecord", "2345-6789-0124"));
            string txnId = app.Abdm.LastTransaction;
            using (var other = await app.LoggedInClient())
            {
                Assert.StartsWith("OTP sent", await Ajax("SaveRecord", "2345-6789-0127", client: other));   // another desk's enrolment meanwhile
            }
            Assert.Equal("Account created successfully", await Ajax("SaveRecordOTP2", "654321"));
            var enrol = JsonDocument.Parse(LastTo("/enrollment/enrol/byAadhaar").Body).RootElement;
            Assert.Equal(txnId, enrol.GetProperty("authData").GetProperty("otp").GetProperty("txnId").GetString());
            Assert.Equal("abha-enrollment", enrol.GetProperty("consent").GetProperty("code").GetString());
            Assert.Equal("Account created successfully", await Ajax("SaveRecordOTP", "654321"));
            Assert.Equal(txnId, JsonDocument.Parse(LastTo("/enrollment/enrol/byAadhaar").Body).RootElement.GetProperty("authData").GetProperty("otp").GetProperty("txnId").GetString());

            // The same through the form pages, which come back to the registration page with the message.
            var sent = await app.Post("/Reception/SendAadharOTPold", ("ABDMAadhaarno", "2345-6789-0125"),
                ("__RequestVerificationToken", AntiforgeryToken(await app.Client.GetStringAsync("/Reception/SendAadharOTP"))));
            Assert.Equal("/Reception/Index", sent.Headers.Location.OriginalString);
            Assert.Contains("OTP sent to mobile number ending with ******0000", await app.Client.GetStringAsync("/Reception/Index"));
            var verified = await app.Post("/Reception/AadharOTPVarify", ("ABDMAadhaarOTP", "654321"),
                ("__RequestVerificationToken", AntiforgeryToken(await app.Client.GetStringAsync("/Reception/AadharOTPVarify"))));
            Assert.Equal("/Reception/Index", verified.Headers.Location.OriginalString);
            Assert.Contains("Account created successfully", await app.Client.GetStringAsync("/Reception/Index"));
        }

        [Fact]
        public async Task An_OTP_to_another_mobile_during_enrolment_goes_with_the_enrolment_transaction()
        {
            await Enrol();
            string txnId = JsonDocument.Parse(LastTo("/enrollment/enrol/abha-address").Body).RootElement.GetProperty("txnId").GetString();
            Assert.Equal("OTP sent to mobile number ending with ******0000", await Ajax("AlternetsendOTPnew", "9833300001"));
            var body = JsonDocument.Parse(LastTo("/enrollment/request/otp").Body).RootElement;
            Assert.Equal(txnId, body.GetProperty("txnId").GetString());
            Assert.Equal("mobile", body.GetProperty("loginHint").GetString());

            // The form pages: send the OTP, then verify it; the registration page shows each answer.
            var sent = await app.Post("/Reception/AlternetMobilenoOTP", ("ABDMaltermobileno", "9833300001"),
                ("__RequestVerificationToken", AntiforgeryToken(await app.Client.GetStringAsync("/Reception/AlternetMobilenoOTP"))));
            Assert.Equal("/Reception/Index", sent.Headers.Location.OriginalString);
            Assert.Contains("OTP sent to mobile number ending with ******0000", await app.Client.GetStringAsync("/Reception/Index"));
            await app.Post("/Reception/VerifyAlternetMobilenoOTP", ("ABDMaltermobileOTP", "123456"),
                ("__RequestVerificationToken", AntiforgeryToken(await app.Client.GetStringAsync("/Reception/VerifyAlternetMobilenoOTP"))));
            Assert.Contains("Mobile number is now successfully linked to your Account", await app.Client.GetStringAsync("/Reception/Index"));
        }

        [Fact]
        public async Task A_new_ABHA_takes_one_of_the_suggested_addresses()
        {
            Assert.StartsWith("OTP sent to mobile number", await Ajax("SaveRecord", "2345-6789-0126"));
            Assert.Equal("Account created successfully", await Ajax("SaveRecordOTP2", "654321"));
            var suggested = JsonDocument.Parse(await (await app.Client.PostAsync("/Reception/Verifyabhaaddresssuggestion", null)).Content.ReadAsStringAsync()).RootElement;
            Assert.Equal(3, suggested.GetArrayLength());
            string chosen = suggested[1].GetProperty("value").GetString().Trim();
            Assert.Equal(chosen + "@abdm", await Ajax("VerifyFinalabhaaddress", chosen));
            Assert.Equal(chosen, JsonDocument.Parse(LastTo("/enrollment/enrol/abha-address").Body).RootElement.GetProperty("abhaAddress").GetString());
        }

        [Fact]
        public async Task The_ABHA_card_of_a_new_account_is_shown_and_downloaded()
        {
            await Enrol();
            var card = await GetJson("/Reception/SendHttpRequestAsyndownloadabhacarddetailsd");
            Assert.True(card.GetProperty("success").GetBoolean());
            byte[] image = Convert.FromBase64String(card.GetProperty("base64Image").GetString());
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, image.Take(4));
            Assert.Equal(image, await app.Client.GetByteArrayAsync("/Reception/DisplayImage"));
            var download = await app.Client.GetAsync("/Reception/DownloadImage");
            Assert.Equal("savedImage.jpg", download.Content.Headers.ContentDisposition.FileName);
            // The card is no public file, and another desk's login does not get it.
            Assert.Equal(HttpStatusCode.NotFound, (await app.Client.GetAsync("/pdfipd/savedImage.jpg")).StatusCode);
            using var other = await app.LoggedInClient();
            Assert.Equal(HttpStatusCode.NotFound, (await other.GetAsync("/Reception/DisplayImage")).StatusCode);
            Assert.Contains("src=\"/Reception/DisplayImage\"", await (await app.Client.PostAsync("/Reception/DownloadABDMCard", null)).Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task The_gateway_session_token_goes_with_the_ABHA_calls()
        {
            await Ajax("verifySendabhaREQUESTOTP", RaviNumber);
            Assert.Equal("Bearer " + Global.Sessionmastername, LastTo("/profile/login/request/otp").Headers["Authorization"]);
            Assert.Equal("client_credentials", JsonDocument.Parse(LastTo("/gateway/v3/sessions").Body).RootElement.GetProperty("grantType").GetString());
        }
    }
}
