// Stand-in for the ABDM network and outside services: the ABHA service (enrolment, login, profile,
// card) and the PHR service. OTPs, Aadhaar and mobile numbers come encrypted with the network's
// public key; the stand-in cannot read them and takes them as they come. A login is for the account
// last created or looked up by ABHA address (or the built-in one), as the stand-in cannot tell whose
// encrypted number was sent.
namespace AbdmStandIn;

public sealed partial class AbdmServer
{
    private sealed class Account
    {
        public string Number = "", Address = "", First = "", Middle = "", Last = "", Gender = "", Mobile = "";
        public string Line = "", District = "", State = "", Pincode = "";
        public DateTime Dob;
        public string Name => string.Join(" ", new[] { First, Middle, Last }.Where(p => p != ""));
    }

    private readonly List<Account> accounts = new()
    {
        new Account
        {
            Number = "91-1234-5678-9012", Address = "ravi.kumar@abdm", First = "Ravi", Last = "Kumar", Gender = "M",
            Dob = new DateTime(1985, 4, 12), Mobile = "9000000001", Line = "12 Station Road", District = "Pune",
            State = "Maharashtra", Pincode = "411001",
        },
    };
    private readonly Dictionary<string, Account?> transactions = new();  // txnId -> account (null: enrolment not done yet)
    private readonly Dictionary<string, Account> tokens = new();         // user token -> account
    private Account? current;

    private Account Current => current ?? accounts[0];

    /// <summary>The user token given out last, as the hospital's verify step received it.</summary>
    public string LastUserToken { get; private set; } = "";

    /// <summary>The transaction id given out last, as the hospital's OTP request received it.</summary>
    public string LastTransaction { get; private set; } = "";

    private string NewTransaction(Account? account)
    {
        string txnId = Guid.NewGuid().ToString();
        transactions[txnId] = account;
        LastTransaction = txnId;
        return txnId;
    }

    private string NewUserToken(Account account)
    {
        string token = NewToken();
        tokens[token] = account;
        LastUserToken = token;
        return token;
    }

    private Account? AccountOfToken(HttpContext context, string header)
    {
        lock (gate) return tokens.GetValueOrDefault(BearerOf(context, header));
    }

    private static string Dob(Account a) => a.Dob.ToString("yyyy-MM-dd");

    private static string OtpSent(Account? a) => "OTP sent to mobile number ending with ******" + (a?.Mobile.Length >= 4 ? a.Mobile[^4..] : "0000");

    private static object AccountSummary(Account a) =>
        new { ABHANumber = a.Number, preferredAbhaAddress = a.Address, name = a.Name, gender = a.Gender, dob = Dob(a) };

    // Both spellings the callers read (ABHANumber/abhaNumber, pincode/pinCode...) are given.
    private static Dictionary<string, string> Profile(Account a) => new()
    {
        ["ABHANumber"] = a.Number, ["abhaNumber"] = a.Number, ["preferredAbhaAddress"] = a.Address, ["abhaAddress"] = a.Address,
        ["name"] = a.Name, ["fullName"] = a.Name, ["firstName"] = a.First, ["middleName"] = a.Middle, ["lastName"] = a.Last,
        ["yearOfBirth"] = a.Dob.ToString("yyyy"), ["monthOfBirth"] = a.Dob.ToString("MM"), ["dayOfBirth"] = a.Dob.ToString("dd"),
        ["dateOfBirth"] = Dob(a), ["gender"] = a.Gender, ["mobile"] = a.Mobile, ["address"] = a.Line, ["districtName"] = a.District,
        ["stateName"] = a.State, ["pincode"] = a.Pincode, ["pinCode"] = a.Pincode, ["profilePhoto"] = Photo, ["status"] = "ACTIVE",
        ["kycStatus"] = "VERIFIED",
    };

    private void MapAbha(WebApplication app)
    {
        const string abha = "/api/abha/v3";
        const string phr = "/phr/api/phr/app/v3";

        // Aadhaar OTP for a new enrolment, or (with the enrolment's txnId) a mobile OTP.
        app.MapPost(abha + "/enrollment/request/otp", (HttpContext context) =>
        {
            string given = Text(Body(context)?["txnId"]);
            lock (gate)
            {
                if (given != "" && !transactions.ContainsKey(given)) return Error(400, "Invalid transaction id");
                Account? account = given == "" ? null : transactions[given];
                return Json(new { txnId = NewTransaction(account), message = OtpSent(account) });
            }
        });

        // Enrolment by Aadhaar OTP: creates the account (or returns the one the txnId is for).
        app.MapPost(abha + "/enrollment/enrol/byAadhaar", (HttpContext context) =>
        {
            var otp = Body(context)?["authData"]?["otp"];
            string txnId = Text(otp?["txnId"]);
            lock (gate)
            {
                if (!transactions.TryGetValue(txnId, out Account? account)) return Error(400, "Invalid transaction id");
                bool isNew = account == null;
                if (account == null)
                {
                    int n = accounts.Count;
                    account = new Account
                    {
                        Number = $"91-{7000 + n:D4}-{Random.Shared.Next(10000):D4}-{Random.Shared.Next(10000):D4}",
                        First = "Asha", Last = "Verma", Gender = "F", Dob = new DateTime(1990, 6, 15).AddDays(n),
                        Mobile = Text(otp?["mobile"]) is { Length: > 0 } mobile ? mobile : "9000000000",
                        Line = "45 Lake View", District = "Jaipur", State = "Rajasthan", Pincode = "302001",
                    };
                    accounts.Add(account);
                    transactions[txnId] = account;
                }
                current = account;
                return Json(new
                {
                    message = "Account created successfully", txnId,
                    tokens = new { token = NewUserToken(account), expiresIn = 1800, refreshToken = NewToken(), refreshExpiresIn = 1296000 },
                    ABHAProfile = new
                    {
                        firstName = account.First, middleName = account.Middle, lastName = account.Last, dob = Dob(account),
                        gender = account.Gender, photo = Photo, mobile = account.Mobile, address = account.Line,
                        districtName = account.District, stateName = account.State, pinCode = account.Pincode,
                        abhaStatus = "ACTIVE", ABHANumber = account.Number,
                    },
                    isNew,
                });
            }
        });

        // Mobile OTP check during enrolment.
        app.MapPost(abha + "/enrollment/auth/byAbdm", (HttpContext context) =>
        {
            string txnId = Text(Body(context)?["authData"]?["otp"]?["txnId"]);
            lock (gate)
            {
                if (!transactions.TryGetValue(txnId, out Account? account) || account == null) return Error(400, "Invalid transaction id");
                return Json(new { txnId, message = "Mobile number is now successfully linked to your Account", accounts = new[] { new { ABHANumber = account.Number } } });
            }
        });

        app.MapGet(abha + "/enrollment/enrol/suggestion", (HttpContext context) =>
        {
            string txnId = context.Request.Headers["Transaction_Id"].ToString();
            lock (gate)
            {
                if (!transactions.TryGetValue(txnId, out Account? a) || a == null) return Error(400, "Invalid transaction id");
                string first = a.First.ToLowerInvariant(), last = a.Last.ToLowerInvariant();
                var list = new[] { $"{first}.{last}{accounts.IndexOf(a)}", $"{first}{last}{a.Dob:yyyy}", $"{first}_{last}{a.Dob:dd}" }
                    .Where(s => !accounts.Any(o => o.Address == s + "@abdm")).ToArray();
                return Json(new { txnId, abhaAddressList = list });
            }
        });

        // The address picked from the suggestions becomes the account's ABHA address.
        app.MapPost(abha + "/enrollment/enrol/abha-address", (HttpContext context) =>
        {
            var body = Body(context);
            string txnId = Text(body?["txnId"]), address = Text(body?["abhaAddress"]).Trim();
            if (address != "" && !address.Contains('@')) address += "@abdm";
            lock (gate)
            {
                if (!transactions.TryGetValue(txnId, out Account? account) || account == null) return Error(400, "Invalid transaction id");
                if (address == "") return Error(400, "ABHA address is required");
                if (accounts.Any(o => o != account && o.Address == address)) return Error(400, "ABHA address already exists");
                account.Address = address;
                return Json(new { txnId, healthIdNumber = account.Number, preferredAbhaAddress = address });
            }
        });

        // Login OTP by ABHA number, Aadhaar, mobile or (with a search txnId) the index of a found account.
        app.MapPost(abha + "/profile/login/request/otp", (HttpContext context) =>
        {
            string given = Text(Body(context)?["txnId"]);
            lock (gate)
            {
                Account account = given != "" && transactions.GetValueOrDefault(given) is { } found ? found : Current;
                return Json(new { txnId = NewTransaction(account), message = OtpSent(account) });
            }
        });

        app.MapPost(abha + "/profile/login/verify", (HttpContext context) =>
        {
            string txnId = Text(Body(context)?["authData"]?["otp"]?["txnId"]);
            lock (gate)
            {
                if (!transactions.TryGetValue(txnId, out Account? a) || a == null) return Error(400, "Invalid transaction id");
                return Json(new
                {
                    txnId, authResult = "success", message = "OTP verified successfully", token = NewUserToken(a),
                    expiresIn = 1800, refreshToken = NewToken(), accounts = new[] { AccountSummary(a) },
                });
            }
        });

        // Turns a mobile-login token (T-token) into a token for the chosen account.
        app.MapPost(abha + "/profile/login/verify/user", (HttpContext context) =>
        {
            Account? account = AccountOfToken(context, "T-token");
            if (account == null) return Error(401, "Invalid T-token");
            lock (gate) return Json(new { token = NewUserToken(account), expiresIn = 1800, refreshToken = NewToken() });
        });

        // Mobile search: the accounts found, each with an index to log in with.
        app.MapPost(abha + "/profile/account/abha/search", () =>
        {
            lock (gate)
            {
                Account a = Current;
                return Json(new[] { new { txnId = NewTransaction(a), ABHA = new[] { new { index = 1, ABHANumber = a.Number, name = a.Name, gender = a.Gender } } } });
            }
        });

        app.MapGet(abha + "/profile/account", (HttpContext context) =>
            AccountOfToken(context, "X-token") is { } a ? Json(Profile(a)) : Error(401, "Invalid X-token"));

        app.MapGet(abha + "/profile/account/abha-card", (HttpContext context) =>
            AccountOfToken(context, "X-token") is { } a ? Results.Bytes(Card(a), "image/png") : Error(401, "Invalid X-token"));

        // Mobile change on a logged-in account: OTP, then its check.
        app.MapPost(abha + "/profile/account/request/otp", (HttpContext context) =>
        {
            Account? account = AccountOfToken(context, "X-token");
            if (account == null) return Error(401, "Invalid X-token");
            lock (gate) return Json(new { txnId = NewTransaction(account), message = OtpSent(account) });
        });

        app.MapPost(abha + "/profile/account/verify", (HttpContext context) =>
        {
            string txnId = Text(Body(context)?["authData"]?["otp"]?["txnId"]);
            if (AccountOfToken(context, "X-token") == null) return Error(401, "Invalid X-token");
            lock (gate)
            {
                if (!transactions.TryGetValue(txnId, out Account? a) || a == null) return Error(400, "Invalid transaction id");
                return Json(new { txnId, message = "Mobile number is now successfully linked to your Account" });
            }
        });

        // PHR: look up an ABHA address (sent in plain text), then log in to it.
        app.MapPost("/api/phr/web/v3/login/abha/search", (HttpContext context) =>
        {
            string address = Text(Body(context)?["abhaAddress"]).Trim();
            lock (gate)
            {
                Account? a = accounts.FirstOrDefault(o => o.Address != "" && string.Equals(o.Address, address, StringComparison.OrdinalIgnoreCase));
                if (a == null) return Error(404, "ABHA address not found");
                current = a;
                return Json(new { healthIdNumber = a.Number, abhaAddress = a.Address, fullName = a.Name, authMethods = new[] { "MOBILE_OTP", "AADHAAR_OTP" } });
            }
        });

        app.MapPost(phr + "/login/abha/request/otp", () =>
        {
            lock (gate) return Json(new { txnId = NewTransaction(Current), message = OtpSent(Current) });
        });

        // An Aadhaar OTP's transaction names no account (the number came encrypted): the login is
        // for the account last looked up by ABHA address.
        app.MapPost(phr + "/login/abha/verify", (HttpContext context) =>
        {
            string txnId = Text(Body(context)?["authData"]?["otp"]?["txnId"]);
            lock (gate)
            {
                if (!transactions.TryGetValue(txnId, out Account? a)) return Error(400, "Invalid transaction id");
                a ??= Current;
                return Json(new
                {
                    txnId, message = "OTP verified successfully", token = NewUserToken(a),
                    users = new[] { new { abhaAddress = a.Address, fullName = a.Name, ABHANumber = a.Number, gender = a.Gender, dob = Dob(a) } },
                });
            }
        });

        app.MapGet(phr + "/phr/web/login/profile/abha-profile", (HttpContext context) =>
            AccountOfToken(context, "X-token") is { } a ? Json(Profile(a)) : Error(401, "Invalid X-token"));

        app.MapGet(phr + "/phr/web/login/profile/abha/phr-card", (HttpContext context) =>
            AccountOfToken(context, "X-token") is { } a ? Results.Bytes(Card(a), "image/png") : Error(401, "Invalid X-token"));
    }
}
