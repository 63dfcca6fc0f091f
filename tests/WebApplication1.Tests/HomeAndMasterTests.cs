using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace WebApplication1.Tests
{
    [Collection("app")]
    public class HomeAndMasterTests
    {
        private readonly AppFixture app;

        public HomeAndMasterTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task Login_with_the_right_password_lands_on_the_home_page_and_a_wrong_one_shows_the_form_again()
        {
            using var client = app.Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            var wrong = await client.PostAsync("/Home/Login", new FormUrlEncodedContent(new Dictionary<string, string> { ["userammekkd"] = "admin", ["userpasswldammekkd"] = "nope" }));
            Assert.Equal(HttpStatusCode.OK, wrong.StatusCode);
            Assert.Contains("Wrong user name or password", await wrong.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync("/Home/MainOpd")).StatusCode);

            var good = await client.PostAsync("/Home/Login", new FormUrlEncodedContent(new Dictionary<string, string> { ["userammekkd"] = "admin", ["userpasswldammekkd"] = "admin123" }));
            Assert.Equal("/Home/MainOpd", good.Headers.Location.OriginalString);
            var home = await client.GetAsync("/Home/MainOpd");
            Assert.Equal(HttpStatusCode.OK, home.StatusCode);
            Assert.Contains("Welcome admin", await home.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Menu_permission_list_shows_the_logged_in_users_rows()
        {
            var rows = app.Query("select MenuName from tblmenutonoine where username='admin'");
            Assert.NotEmpty(rows.Rows);
            string page = await app.Client.GetStringAsync("/LoginAdmin/Index");
            foreach (System.Data.DataRow row in rows.Rows)
            {
                Assert.Contains(row["MenuName"].ToString(), page);
            }
        }

        [Fact]
        public async Task Department_master_adds_edits_and_deletes_a_department()
        {
            await app.Post("/Master/index", ("Treatmentname", "Nephrology"));
            string list = await app.Client.GetStringAsync("/Master/index");
            Assert.Contains("Nephrology", list);
            Assert.Contains("Nephrology", await app.Client.GetStringAsync("/Master/DepartmentList"));

            // Adding the same name again adds no second row.
            await app.Post("/Master/index", ("Treatmentname", "Nephrology"));
            Assert.Single(app.Query("select id from tbltreatmentmaster where Treatmentname='Nephrology'").Rows);

            string editLink = Regex.Match(list, "Nephrology</td>\\s*<td><a href=\"(/Master/EditDepartment/[^\"]+)\"").Groups[1].Value;
            await app.Post(editLink, ("departmentinfo[0].Treatmentname", "Nephrology Unit"));
            list = await app.Client.GetStringAsync("/Master/index");
            Assert.Contains("Nephrology Unit", list);

            string deletePage = await app.Client.GetStringAsync(editLink.Replace("EditDepartment", "DeleteDepartmentnew"));
            string deleteLink = Regex.Match(deletePage, "action=\"(/Master/DeleteDepartment/[^\"]+)\"").Groups[1].Value;
            // A plain link, or a visitor without a login, deletes nothing.
            await app.Client.GetAsync(deleteLink);
            using var visitor = app.Factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            Assert.Equal(HttpStatusCode.Redirect, (await visitor.GetAsync("/Master/index")).StatusCode);
            Assert.Single(app.Query("select id from tbltreatmentmaster where Treatmentname like 'Nephrology%'").Rows);
            await app.Post(deleteLink, ("__RequestVerificationToken", AppFixture.AntiforgeryToken(deletePage)));
            Assert.Empty(app.Query("select id from tbltreatmentmaster where Treatmentname like 'Nephrology%'").Rows);
        }
    }
}
