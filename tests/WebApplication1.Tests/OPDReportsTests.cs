using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace WebApplication1.Tests
{
    /// <summary>
    /// OPD reprints (card and bill as PDF), the OPD collection, the OPD registers and the account
    /// reports, over patients registered at the front desk.
    /// </summary>
    [Collection("app")]
    public class OPDReportsTests
    {
        private readonly AppFixture app;

        public OPDReportsTests(AppFixture app) => this.app = app;

        private static string Today => DateTime.Now.ToString("yyyy-MM-dd");

        private Task<(int Repid, int Visit, string Uhid)> Register(string first, string last, string mobile, string abhaNumber = "", string abhaAddress = "") =>
            new ReceptionControllerTests(app).Register(first, last, mobile, abhaNumber, abhaAddress);

        private async Task<string> Report(string url) =>
            await (await app.Post(url, ("FirstCurrentdate", Today), ("secondCurrentdate", Today))).Content.ReadAsStringAsync();

        // The text of the PDF that a print page shows to this desk.
        internal static async Task<string> Shown(HttpClient desk, string page) =>
            PathologyTests.PdfText(await desk.GetByteArrayAsync(Regex.Match(await desk.GetStringAsync(page), "src=\"([^\"]+)\"").Groups[1].Value));

        [Fact]
        public async Task OPD_collection_lists_todays_bills_with_their_amounts()
        {
            var p = await Register("Kavya", "Menon", "9000000071");
            string page = await Report("/OPD/Index");
            Assert.Contains("Kavya Menon", page);
            Assert.Contains(p.Uhid, page);
            Assert.Contains("<td>300</td>", page);
            Assert.Contains("Kavya Menon", await Report("/AccountReport/OPDcollectionIndex"));
        }

        [Fact]
        public async Task OPD_card_reprint_makes_a_pdf_of_the_visit()
        {
            var p = await Register("Rohan", "Das", "9000000072");
            Assert.Contains("Rohan Das", await app.Client.GetStringAsync("/OPD/IndexDuplicateCard"));
            var reply = await app.Client.GetAsync($"/OPD/Reportprocessdetiasd?data1={p.Visit}");
            Assert.Equal("/OPD/Printcard", reply.Headers.Location.OriginalString);
            // A second desk prints another patient's card in between.
            var other = await Register("Sneha", "Das", "9000000079");
            using var desk = await app.LoggedInClient();
            await desk.GetAsync($"/OPD/Reportprocessdetiasd?data1={other.Visit}");
            string card = await Shown(app.Client, "/OPD/Printcard");
            Assert.Contains("Rohan", card);
            Assert.Contains("Asha", card);
            Assert.Contains("Sneha", await Shown(desk, "/OPD/Printcard"));
        }

        [Fact]
        public async Task OPD_bill_reprint_makes_a_pdf_of_the_bill_lines()
        {
            var p = await Register("Ishaan", "Roy", "9000000073");
            string search = await (await app.Post("/OPD/IndexDuplicatebill", ("ComUhidno", p.Uhid), ("PhoneNumber", ""))).Content.ReadAsStringAsync();
            Assert.Contains("Ishaan Roy", search);
            string bill = app.Query("select id from tblopdbilling where patienthid=@v", ("@v", p.Visit)).Rows[0]["id"].ToString();
            var reply = await app.Client.GetAsync($"/OPD/ReportBillprocessdetiasd?data1={p.Visit}&data2={bill}");
            Assert.Equal("/OPD/PrintPdf", reply.Headers.Location.OriginalString);
            var other = await Register("Vivek", "Roy", "9000000078");
            using var desk = await app.LoggedInClient();
            await desk.GetAsync($"/OPD/ReportBillprocessdetiasd?data1={other.Visit}&data2={app.Query("select id from tblopdbilling where patienthid=@v", ("@v", other.Visit)).Rows[0]["id"]}");
            string text = await Shown(app.Client, "/OPD/PrintPdf");
            Assert.DoesNotContain("Vivek", text);
            Assert.Contains("Vivek", await Shown(desk, "/OPD/PrintPdf"));
            Assert.Contains("Ishaan", text);
            Assert.Contains("300", text);
        }

        [Fact]
        public async Task OPD_registers_list_the_visits_and_the_ABHA_list_only_those_with_an_ABHA()
        {
            await Register("Nisha", "Pal", "9000000074", "91-5555-6666-7777", "nisha.pal@abdm");
            await Register("Arjun", "Sen", "9000000075");
            string abha = await Report("/OPDReport/Index");
            Assert.Contains("nisha.pal@abdm", abha);
            Assert.DoesNotContain("Arjun Sen", abha);
            string register = await Report("/OPDReport/Indexrreport");
            Assert.Contains("Nisha Pal", register);
            Assert.Contains("Arjun Sen", register);
            // The wa list is the same register without the ABHA filter.
            Assert.Contains("Arjun Sen", await Report("/OPDReportwa/Index"));
            Assert.Contains("Arjun Sen", await Report("/OPDReportwa/Indexrreport"));
        }

        [Fact]
        public async Task A_report_of_another_day_leaves_out_todays_visits()
        {
            await Register("Tara", "Bose", "9000000076");
            string page = await (await app.Post("/OPD/Index", ("FirstCurrentdate", "2020-01-01"), ("secondCurrentdate", "2020-01-02"))).Content.ReadAsStringAsync();
            Assert.DoesNotContain("Tara Bose", page);
        }

        [Fact]
        public async Task IPD_admission_register_lists_the_admissions_of_the_range()
        {
            async Task<string> Register(string from, string to) =>
                await (await app.Post("/AccountReport/IPDAdmissionTypeIndex", ("FirstCurrentdate", from), ("secondCurrentdate", to))).Content.ReadAsStringAsync();
            string january = await Register("2025-01-01", "2025-01-31");
            Assert.Contains("Ravi Kulkarni", january);
            Assert.Contains("Meena Joshi", january);
            Assert.DoesNotContain("Ravi Kulkarni", await Register("2025-02-01", "2025-02-28"));
        }

        [Fact]
        public async Task IPD_pathology_collection_totals_discount_received_and_balance()
        {
            app.Query("insert into tblpatienttransaction (Amount,balanceamount,Date,FinancialYear,Patient_id,receiptmainid,ReturnAMount,Status3,transactioid,typeofdepartment) values (400,100,'2025-03-03','7',901,'R-77',0,50,'77','P')");
            string page = await (await app.Post("/AccountReport/IPDPathologyIndex", ("FirstCurrentdate", "2025-03-01"), ("secondCurrentdate", "2025-03-31"))).Content.ReadAsStringAsync();
            Assert.Contains("Ravi Kulkarni", page);
            Assert.Contains("<td>550</td>", page);
        }

        [Fact]
        public async Task IPD_running_collection_lists_the_transactions_of_the_users_department()
        {
            app.Query("insert into tblpatienttransaction (Amount,balanceamount,Date,FinancialYear,Patient_id,receiptmainid,ReturnAMount,Status3,transactioid,typeofdepartment) values (200,0,'2025-04-04','7',901,'R-78',0,0,'78','ALL')");
            string page = await (await app.Post("/AccountReport/IPDRunningIndex", ("FirstCurrentdate", "2025-04-01"), ("secondCurrentdate", "2025-04-30"))).Content.ReadAsStringAsync();
            Assert.Contains("Ravi Kulkarni", page);
            Assert.Contains("<td>200</td>", page);
        }

        [Fact]
        public async Task Ayushman_and_OPD_pathology_collections_list_their_own_bills()
        {
            var p = await Register("Vikram", "Rao", "9000000077");
            app.Query("insert into tblopdbillingAyushman (androidstatus4,currentdate,Departmentbillno,Discount,patienthid,Paymod,ReturnAmount,status113,Statusdepartment,toalreceive,totalbalance,userid) values ('0',@d,1,0,@v,'Cash',0,0,'ALL',450,0,1)", ("@d", Today), ("@v", p.Visit));
            app.Query("update tblopdbilling set Statusdepartment='P' where patienthid=@v", ("@v", p.Visit));
            Assert.Contains("Vikram Rao", await Report("/AccountReport/AyushmanCollectionIndex"));
            Assert.Contains("Vikram Rao", await Report("/AccountReport/OPDPathologyCollectionIndex"));
            Assert.DoesNotContain("Vikram Rao", await Report("/AccountReport/OPDcollectionIndex"));
        }

        [Fact]
        public async Task IPD_discharge_collection_lists_the_discharges_of_the_range_with_their_doctor()
        {
            app.Query("insert into tblpatienttransaction (Amount,balanceamount,Date,FinancialYear,Patient_id,receiptmainid,ReturnAMount,Status3,transactioid,typeofdepartment) values (1000,0,'2025-01-12','7',902,'R-79',0,0,'79','ALL')");
            string page = await (await app.Post("/AccountReport/IPDCollectionIndex", ("FirstCurrentdate", "2025-01-01"), ("secondCurrentdate", "2025-01-31"))).Content.ReadAsStringAsync();
            Assert.Contains("Meena Joshi", page);
            Assert.Contains("Dr. Asha Rao", page);
            Assert.Contains("<td>1000</td>", page);
        }

        [Fact]
        public async Task Account_reports_list_the_seeded_collections_of_January_2025()
        {
            async Task<string> Report(string action) =>
                await (await app.Post("/AccountReport/" + action, ("FirstCurrentdate", "2025-01-01"), ("secondCurrentdate", "2025-01-31"))).Content.ReadAsStringAsync();
            foreach (var (action, name, total) in new[] { ("IPDPathologyIndex", "Ravi Kulkarni", "250"), ("IPDRunningIndex", "Ravi Kulkarni", "5000"),
                ("IPDCollectionIndex", "Meena Joshi", "20000"), ("AyushmanCollectionIndex", "Sunil Pawar", "300"), ("OPDPathologyCollectionIndex", "Sunil Pawar", "250") })
            {
                string page = await Report(action);
                Assert.Contains($"<td>{name}</td>", page);
                Assert.Contains($"<td>{total}</td>", page);
            }
        }
    }
}
