using System.Net;
using System.Text;
using System.Text.Json;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// The ABHA pages against the outside-servers stand-in, whose built-in account is
    /// ravi.kumar@abdm / 91-1234-5678-9012 (mobile 9000000001, 12 Station Road, Pune 411001).
    /// </summary>
    [Collection("app")]
    public class ABHADetailsTests
    {
        private const string RaviNumber = "91-1234-5678-9012";
        private readonly AppFixture app;

        public ABHADetailsTests(AppFixture app) => this.app = app;

        private async Task<string> Ajax(string action, string name, string email = "", HttpClient client = null) =>
            await (await (client ?? app.Client).PostAsync("/ABHADetails/" + action, new FormUrlEncodedContent(new Dictionary<string, string> { ["name"] = name, ["email"] = email }))).Content.ReadAsStringAsync();

        private async Task<JsonElement> GetJson(string action) =>
            JsonDocument.Parse(await app.Client.GetStringAsync("/ABHADetails/" + action)).RootElement;

        private AbdmStandIn.ReceivedRequest LastTo(string pathEnd) => app.Abdm.Received.Last(r => r.Path.EndsWith(pathEnd));

        // Find ravi.kumar by address, request the mobile OTP and verify it.
        private async Task LoginByAddress()
        {
            await Ajax("verifySendabhaREQUESTOTPaddressfirst", "ravi.kumar", "Mobile OTP");
            Assert.Equal("OTP verified successfully", await Ajax("verifyadharcardrequestOTPVarifysecondfirastdetailsd", "123456", "Mobile OTP"));
        }

        // Enrol a new ABHA by Aadhaar OTP, at this desk or at another one.
        private async Task Enrol(HttpClient client = null)
        {
            await Ajax("verifySendAADHARCARDREQUESTOTP1", "2345-6789-0123", client: client);
            Assert.Equal("Account created successfully", await Ajax("verifyaADHARCARDrequestOTPVarify1", "654321", client: client));
        }

        [Fact]
        public async Task Address_search_shows_the_account_and_the_login_OTP_goes_to_its_ABHA_number()
        {
            string found = await Ajax("verifySendabhaREQUESTOTPaddressfirstshowcheckotptype", "ravi.kumar", "Mobile OTP");
            Assert.Contains(RaviNumber, found);

            Assert.Equal("OTP sent to mobile number ending with ******0001", await Ajax("verifySendabhaREQUESTOTPaddressfirst", "ravi.kumar", "Mobile OTP"));
            var body = JsonDocument.Parse(LastTo("/profile/login/request/otp").Body).RootElement;
            Assert.Equal("abha-number", body.GetProperty("loginHint").GetString());
            Assert.Equal("mobile-verify", body.GetProperty("scope")[1].GetString());
        }

        [Fact]
        public async Task Login_OTP_is_verified_against_the_transaction_of_the_request()
        {
            await Ajax("verifySendabhaREQUESTOTPaddressfirst", "ravi.kumar", "Aadhaar OTP");
            string txnId = app.Abdm.LastTransaction;
            using (var other = await app.LoggedInClient())
            {
                await Ajax("verifySendabhaREQUESTOTPaddressfirst", "ravi.kumar", "Aadhaar OTP", other);   // another desk's OTP meanwhile
            }
            Assert.Equal("OTP verified successfully", await Ajax("verifyadharcardrequestOTPVarifysecondfirastdetailsd", "123456", "Aadhaar OTP"));
            var verify = JsonDocument.Parse(LastTo("/profile/login/verify").Body).RootElement;
            Assert.Equal("aadhaar-verify", verify.GetProperty("scope")[1].GetString());
            Assert.Equal(txnId, verify.GetProperty("authData").GetProperty("otp").GetProperty("txnId").GetString());
        }

        [Fact]
        public async Task Mobile_search_lists_the_accounts_and_the_chosen_one_logs_in_with_its_profile()
        {
            Assert.Equal("Done", await Ajax("sendabhamobilnosendotpforvarificationshowmobile", "9000000001"));
            var account = (await GetJson("GetPatientInfoshowmobilenumberwork"))[0];
            Assert.Equal(RaviNumber, account.GetProperty("abhaNumberkddk1").GetString());
            Assert.Equal("Male", account.GetProperty("genderfinald").GetString());

            await Ajax("sendabhamobilnosendotpforvarificationsearch", account.GetProperty("districtNamekddk").GetString(), account.GetProperty("pinCodekddk").GetString());
            Assert.Equal("index", JsonDocument.Parse(LastTo("/profile/login/request/otp").Body).RootElement.GetProperty("loginHint").GetString());
            Assert.Equal("OTP verified successfully", await Ajax("sendabhamobilnoreceiveotpforvarification", "123456"));

            var profile = (await GetJson("GetPatientInfo"))[0];
            Assert.Equal("Ravi Kumar", profile.GetProperty("fullNamekddk").GetString());
            Assert.Equal(RaviNumber, profile.GetProperty("abhaNumberkddk1").GetString());
        }

        [Fact]
        public async Task Verified_profile_is_kept_and_the_detail_page_shows_it_and_refreshes_the_linked_registration()
        {
            app.Query("insert into tblreception ([20newrecord5], Patientname, pancard, phno, address, pincode) values ('AB-77', 'Ravi K', '91123456789012', '1', 'Old lane', '400000')");
            string repid = app.Query("select repid from tblreception where [20newrecord5]='AB-77'").Rows[0][0].ToString();
            app.Query("insert into tblreception_detail (repid, abhanumber, abhaaddress, goudno) values (@repid, '91123456789012', 'ravi.kumar@abdm', 77)", ("@repid", repid));
            await LoginByAddress();

            var profile = (await GetJson("GetPatientInfo"))[0];
            Assert.Equal("ravi.kumar@abdm", profile.GetProperty("abhaAddresskddk").GetString());
            Assert.Equal("1985-04-12", profile.GetProperty("dateofbirthabhanew").GetString());
            Assert.Equal("Ravi Kumar", app.Query("select fullNamekddk from [19abundaleabdmn]").Rows[0][0]);
            Assert.NotEmpty(app.Query("select abhaAddresskddk from ABDMRECORDSHOWONLINE where abhaNumberkddk1='91123456789012'").Rows);
            using (var other = await app.LoggedInClient())   // another desk enrols another patient meanwhile
            {
                await Enrol(other);
                Assert.Contains("Asha Verma", await other.GetStringAsync("/ABHADetails/GetPatientInfoaftercretede"));
            }

            string page = await app.Client.GetStringAsync("/ABHADetails/AbhaDetailIndex");
            Assert.Contains("Ravi Kumar", page);
            Assert.Contains("12 Station Road", page);
            Assert.Contains("Patient already linked with this UHID is AB-77", page);
            var row = app.Query("select Patientname, address, pincode, phno from tblreception where repid=@repid", ("@repid", repid)).Rows[0];
            Assert.Equal(new object[] { "Ravi Kumar", "12 Station Road", "411001", "9000000001" }, row.ItemArray);
        }

        [Fact]
        public async Task Detail_page_without_a_verified_profile_leaves_the_reception_rows_as_they_are()
        {
            var saved = app.Query("select * from [19abundaleabdmn]");
            app.Query("delete from [19abundaleabdmn]");
            await app.Client.GetStringAsync("/ABHADetails/AbhaDetailIndex");
            var row = app.Query("select phno, address, Patientname from tblreception where repid=902").Rows[0].ItemArray;

            var columns = saved.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName).Where(c => c != "id").ToArray();
            foreach (System.Data.DataRow r in saved.Rows)
            {
                app.Query($"insert into [19abundaleabdmn] ({string.Join(",", columns)}) values ({string.Join(",", columns.Select(c => "@" + c))})", columns.Select(c => ("@" + c, r[c])).ToArray());
            }
            Assert.Equal(new object[] { "9876500902", "Baner, Pune", "Meena Joshi" }, row);
        }

        [Fact]
        public async Task Aadhaar_enrolment_creates_an_ABHA_and_its_profile_is_fetched()
        {
            await Enrol();
            var request = JsonDocument.Parse(LastTo("/enrollment/request/otp").Body).RootElement;
            Assert.Equal("abha-enrol", request.GetProperty("scope")[0].GetString());

            var profile = (await GetJson("GetPatientInfoaftercretede"))[0];
            Assert.Equal("Asha Verma", profile.GetProperty("fullNamekddk").GetString());
            Assert.Equal("Female", profile.GetProperty("genderfinald").GetString());
            string number = profile.GetProperty("abhaNumberkddk1").GetString();
            Assert.NotEqual(RaviNumber.Replace("-", ""), number);
            Assert.Equal("Jaipur", app.Query("select districtNamekddk from [19abundaleabdmn] where abhaNumberkddk1=@n", ("@n", number)).Rows[0][0]);
        }

        [Fact]
        public async Task Enrolment_mobile_is_linked_by_OTP_unless_it_is_the_one_already_on_the_ABHA()
        {
            await Enrol();
            Assert.Equal("Same", await Ajax("AlternetsendOTP", "9000000000"));
            Assert.StartsWith("OTP sent", await Ajax("AlternetsendOTP", "9876543210"));
            Assert.Equal("New", await Ajax("AlternetOTPverify", "111111"));
            Assert.Equal("mobile-verify", JsonDocument.Parse(LastTo("/enrollment/auth/byAbdm").Body).RootElement.GetProperty("scope")[1].GetString());
        }

        [Fact]
        public async Task Enrolment_takes_a_suggested_ABHA_address_and_shows_the_new_ABHA()
        {
            await Enrol();
            string txnId = app.Abdm.LastTransaction;
            using (var other = await app.LoggedInClient())
            {
                await Enrol(other);   // another desk's enrolment meanwhile
            }
            var suggestions = await app.Post("/ABHADetails/Verifyabhaaddresssuggestion", ("name", ""), ("email", ""));
            string address = JsonDocument.Parse(await suggestions.Content.ReadAsStringAsync()).RootElement[0].GetProperty("value").GetString();
            Assert.StartsWith("asha", address);

            Assert.Equal("Done", await Ajax("VerifyFinalabhaaddress", address));
            Assert.Equal(txnId, JsonDocument.Parse(LastTo("/enrollment/enrol/abha-address").Body).RootElement.GetProperty("txnId").GetString());
            var created = (await GetJson("GetPatientInfothismelsaviocreateabha"))[0];
            Assert.Equal(address + "@abdm", created.GetProperty("abhaAddresskddk").GetString());
            Assert.Equal("Asha Verma", created.GetProperty("fullNamekddk").GetString());
            Assert.Equal(address + "@abdm", app.Query("select abhaAddresskddk from [19abundaleabdmncreate]").Rows[0][0]);
        }

        [Fact]
        public async Task ABHA_card_of_the_logged_in_account_is_shown_and_downloaded()
        {
            await LoginByAddress();
            await GetJson("GetPatientInfo");
            string base64 = (await GetJson("SendHttpRequestAsyndownloadabhacarddetailsd")).GetProperty("message").GetString();
            byte[] card = Convert.FromBase64String(base64);
            Assert.Contains(RaviNumber, Encoding.Latin1.GetString(card));

            var download = await app.Client.GetAsync("/ABHADetails/DownloadImage");
            Assert.Equal(card, await download.Content.ReadAsByteArrayAsync());

            // Another desk has neither this patient's token nor the card.
            using var other = await app.LoggedInClient();
            Assert.Equal("", JsonDocument.Parse(await other.GetStringAsync("/ABHADetails/SendHttpRequestAsyndownloadabhacarddetailsd")).RootElement.GetProperty("message").GetString());
            Assert.Equal(HttpStatusCode.NotFound, (await other.GetAsync("/ABHADetails/DownloadImage")).StatusCode);
        }

        [Fact]
        public async Task An_unknown_ABHA_address_is_reported_and_no_OTP_is_requested()
        {
            int before = app.Abdm.Received.Count(r => r.Path.EndsWith("/request/otp"));
            Assert.Equal("Not Found", await Ajax("verifySendabhaREQUESTOTPaddressfirstshowcheckotptype", "nobody.here", "Mobile OTP"));
            Assert.Equal("", await Ajax("verifySendabhaREQUESTOTPaddressfirst", "nobody.here", "Mobile OTP"));
            Assert.Equal(before, app.Abdm.Received.Count(r => r.Path.EndsWith("/request/otp")));
        }
    }
}
