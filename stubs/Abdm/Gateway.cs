// Stand-in for the ABDM network and outside services: the health-information exchange gateway
// (sessions, link tokens, care-context linking, consents, data flow), the hospital's callback inbox
// and a health-information user that receives pushed data. Where the network would call the
// hospital back, the stand-in writes the row the hospital code reads (table Callbacks) before it
// answers, and keeps the callback as the latest one in the inbox; the data of the hospital's own
// consent requests is pushed, encrypted, to the hospital's receiver before the answer too. The patient's side (granting a consent,
// sharing a profile by scanning the hospital's QR code, looking for records from a PHR app) happens at once or through /standin/ paths.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;

namespace AbdmStandIn;

public sealed partial class AbdmServer
{
    /// <summary>Key pair of the stand-in health-information user (Curve25519 in Weierstrass form,
    /// public key as an uncompressed point, private key as a big-endian integer), made for this
    /// stand-in; with it a test can decrypt the data the hospital pushed.</summary>
    public const string HiuPublicKey = "BDdeti0jTrMfv3M/CXSSHvIpuVpTDsSSl1vvcuCOkagxVWnhBofu1AV4WgRsflYranV7m6UvIv9FseqoLMJ/V+E=";
    public const string HiuPrivateKey = "AzyuOWr4JcDO5q69I1Ac4/viJ8laTwI14slokvgQNIU=";

    private sealed record Consent(string HipId, string Patient, string[] CareContexts, string[] HiTypes);
    private sealed record ConsentRequest(string HiuId, JsonElement Request);
    private sealed record Artefact(string ConsentRequestId, ConsentRequest Request, string CareContext);

    private readonly Dictionary<string, Consent> consents = new();                // consent id -> consent given to a HIP
    private readonly Dictionary<string, ConsentRequest> consentRequests = new();  // the hospital's own requests as HIU
    private readonly Dictionary<string, Artefact> artefacts = new();               // consent artefact id -> the hospital's granted request
    private readonly HashSet<string> granted = new();
    private readonly HashSet<string> denying = new(StringComparer.OrdinalIgnoreCase);  // patients who deny the hospital's requests
    private readonly List<string> inbox = new();
    private readonly Dictionary<string, string> discoveries = new();              // request id -> transaction id of a discovery sent

    // A callback as the hospital's receiver stores it: a Callbacks row (status '0' = new) and the
    // latest entry of the inbox the code polls.
    private void Callback(string callname, string hospitalId, string eventType, object eventData)
    {
        string data = JsonSerializer.Serialize(eventData, JsonOut);
        lock (gate) inbox.Add(data);
        Execute("insert into Callbacks (EventType, EventData, ReceivedAt, status, callname, hospitalid) values (@EventType, @EventData, @ReceivedAt, '0', @callname, @hospitalid)",
            ("@EventType", eventType), ("@EventData", data), ("@ReceivedAt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
            ("@callname", callname), ("@hospitalid", hospitalId));
    }

    // The account a /standin/ body names by abhaAddress or abhaNumber, else the account last used.
    private Account? AccountOf(JsonNode? body)
    {
        string address = Text(body?["abhaAddress"]), number = Text(body?["abhaNumber"]);
        lock (gate)
            return address != "" || number != ""
                ? accounts.FirstOrDefault(o => (address != "" && string.Equals(o.Address, address, StringComparison.OrdinalIgnoreCase)) || (number != "" && o.Number.Replace("-", "") == number.Replace("-", "")))
                : Current;
    }

    private static object Permission(string from, string to, string eraseAt) => new
    {
        accessMode = "VIEW", dateRange = new { from, to }, dataEraseAt = eraseAt,
        frequency = new { unit = "HOUR", value = 1, repeats = 0 },
    };

    /// <summary>How the stand-in reaches the hospital's own addresses (the data push); null: over
    /// the network. A test sets the in-memory handler of the application it runs.</summary>
    public HttpMessageHandler? HospitalHandler { get; set; }

    private void MapGateway(WebApplication app)
    {
        const string cm = "/api/hiecm";

        app.MapPost(cm + "/gateway/v3/sessions", () =>
            Json(new { accessToken = NewToken(), expiresIn = 1200, refreshExpiresIn = 1800, refreshToken = NewToken(), tokenType = "bearer" }));

        // Link token: the token comes back as the on-generate-token callback.
        app.MapPost(cm + "/v3/token/generate-token", (HttpContext context) =>
        {
            string address = Text(Body(context)?["abhaAddress"]);
            string requestId = context.Request.Headers["REQUEST-ID"].ToString();
            Callback("hip/token/on-generate-token", context.Request.Headers["X-HIP-ID"].ToString(), requestId,
                new { abhaAddress = address, linkToken = NewToken(), response = new { requestId } });
            return Results.StatusCode(202);
        });

        // Care-context linking; the patient then grants a consent for them at once (hip/notify).
        app.MapPost(cm + "/hip/v3/link/carecontext", (HttpContext context) =>
        {
            var body = Body(context);
            string address = Text(body?["abhaAddress"]), hipId = context.Request.Headers["X-HIP-ID"].ToString();
            var patients = body?["patient"]?.AsArray() ?? new JsonArray();
            string[] references = patients.SelectMany(p => p?["careContexts"]?.AsArray() ?? new JsonArray())
                .Select(c => Text(c?["careContextReference"]) is { Length: > 0 } r ? r : Text(c?["referenceNumber"])).ToArray();
            string[] hiTypes = patients.Select(p => Text(p?["hiType"])).Distinct().ToArray();
            if (references.Length == 0) return Error(400, "No care context to link");

            string consentId = Guid.NewGuid().ToString(), requestId = Guid.NewGuid().ToString();
            lock (gate) consents[consentId] = new Consent(hipId, address, references, hiTypes);
            Callback("hip/notify", hipId, requestId, new
            {
                requestId, timestamp = Now(),
                notification = new
                {
                    status = "GRANTED", consentId,
                    consentDetail = new
                    {
                        consentId, createdAt = Now(), patient = new { id = address },
                        careContexts = references.Select(r => new { patientReference = Text(patients[0]?["referenceNumber"]), careContextReference = r }),
                        purpose = new { text = "Care Management", code = "CAREMGT" }, hip = new { id = hipId },
                        consentManager = new { id = "abdm" }, hiTypes,
                        permission = Permission(DateTime.UtcNow.AddYears(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), Now(), DateTime.UtcNow.AddMonths(1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ")),
                    },
                },
            });
            return Results.StatusCode(202);
        });

        // Consent acknowledged by the HIP; the health-information user then asks for the data.
        app.MapPost(cm + "/consent/v3/request/hip/on-notify", (HttpContext context) =>
        {
            var body = Body(context);
            string consentId = Text((body?["acknowledgement"] ?? body?["consent"])?["consentId"]);
            Consent? consent;
            lock (gate) consent = consents.GetValueOrDefault(consentId);
            if (consent == null) return Error(400, "Unknown consent id");

            string requestId = Guid.NewGuid().ToString();
            Callback("hip/healthinformationrequest", consent.HipId, requestId, new
            {
                requestId, timestamp = Now(), transactionId = Guid.NewGuid().ToString(),
                hiRequest = new
                {
                    consent = new { id = consentId },
                    dateRange = new { from = DateTime.UtcNow.AddYears(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), to = Now() },
                    dataPushUrl = BaseUrl + "/hiu/data/push",
                    keyMaterial = new
                    {
                        cryptoAlg = "ECDH", curve = "Curve25519",
                        dhPublicKey = new { expiry = DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), parameters = "Curve25519/32byte random key", keyValue = HiuPublicKey },
                        nonce = Convert.ToBase64String(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray()),
                    },
                },
            });
            return Results.StatusCode(202);
        });

        app.MapPost(cm + "/data-flow/v3/health-information/hip/on-request", () => Results.Ok());
        app.MapPost(cm + "/data-flow/v3/health-information/notify", () => Results.StatusCode(202));
        app.MapPost(cm + "/v3/link/patient/links/sms/notify2", () => Results.StatusCode(202));
        // The answer to a discovery the stand-in sent (/standin/discover) echoes its ids.
        app.MapPost(cm + "/user-initiated-linking/v3/patient/care-context/on-discover", (HttpContext context) =>
        {
            var body = Body(context);
            string requestId = Text(body?["response"]?["requestId"]), transactionId = Text(body?["transactionId"]);
            lock (gate)
                if (!discoveries.TryGetValue(requestId, out string? sent) || sent != transactionId) return Error(400, "Unknown discovery");
            return Results.StatusCode(202);
        });

        // The health-information user's push URL: what arrives is kept in Received.
        app.MapPost("/hiu/data/push", () => Results.Ok());

        // The hospital as health-information user: its consent request gets an id (on-init), and
        // when it asks for the status the patient has granted it (notify) and the data of the
        // stand-in's own clinic has arrived in the hospital's received-record table.
        app.MapPost(cm + "/consent/v3/request/init", (HttpContext context) =>
        {
            var body = Body(context);
            if (body?["consent"] == null) return Error(400, "consent is required");
            string id = Guid.NewGuid().ToString(), hiuId = Text(body["consent"]?["hiu"]?["id"]);
            using (var document = JsonDocument.Parse((string)context.Items["body"]!))
                lock (gate) consentRequests[id] = new ConsentRequest(hiuId, document.RootElement.GetProperty("consent").Clone());
            Callback("hiu/consent/request/on-init", hiuId,
                JsonSerializer.Serialize(new Dictionary<string, string> { ["Request-Id"] = Guid.NewGuid().ToString() }),
                new { consentRequest = new { id }, response = new { requestId = context.Request.Headers["REQUEST-ID"].ToString() } });
            return Results.StatusCode(202);
        });

        app.MapPost(cm + "/consent/v3/request/status", (HttpContext context) =>
        {
            string id = Text(Body(context)?["consentRequestId"]);
            ConsentRequest? request;
            bool first;
            lock (gate)
            {
                request = consentRequests.GetValueOrDefault(id);
                first = request != null && granted.Add(id);
            }
            if (request == null) return Error(400, "Unknown consent request id");
            if (first && denying.Contains(Field(request.Request, "patient", "id")))
                Callback("hiu/consent/request/notify", request.HiuId,
                    JsonSerializer.Serialize(new Dictionary<string, string> { ["Request-Id"] = Guid.NewGuid().ToString() }),
                    new { requestId = Guid.NewGuid().ToString(), timestamp = Now(), notification = new { consentRequestId = id, status = "DENIED" } });
            else if (first) Grant(id, request);
            return Results.StatusCode(202);
        });

        // The hospital as health-information user acknowledges the notification, fetches the
        // artefact (on-fetch) and asks for its health information: the clinic's record is pushed to
        // the dataPushUrl, encrypted for the key material sent, after the on-request callback.
        app.MapPost(cm + "/consent/v3/request/hiu/on-notify", () => Results.StatusCode(202));

        app.MapPost(cm + "/consent/v3/fetch", (HttpContext context) =>
        {
            string id = Text(Body(context)?["consentId"]);
            Artefact? artefact;
            lock (gate) artefact = artefacts.GetValueOrDefault(id);
            if (artefact == null) return Error(400, "Unknown consent id");
            var consent = artefact.Request.Request;
            Callback("hiu/consent/on-fetch", artefact.Request.HiuId,
                JsonSerializer.Serialize(new Dictionary<string, string> { ["Request-Id"] = Guid.NewGuid().ToString() }),
                new
                {
                    consent = new
                    {
                        status = "GRANTED",
                        consentDetail = new
                        {
                            schemaVersion = "v3", consentId = id, createdAt = Now(), patient = new { id = Field(consent, "patient", "id") },
                            careContexts = new[] { new { patientReference = "SC-PT-1", careContextReference = artefact.CareContext } },
                            purpose = new { text = Field(consent, "purpose", "text"), code = Field(consent, "purpose", "code") },
                            hip = new { id = "STANDIN-HIP", name = "Stand-in Clinic" }, hiu = new { id = artefact.Request.HiuId },
                            consentManager = new { id = "abdm" }, requester = new { name = Field(consent, "requester", "name") },
                            hiTypes = HiTypes(consent),
                            permission = Permission(Field(consent, "permission", "dateRange", "from"), Field(consent, "permission", "dateRange", "to"), Field(consent, "permission", "dataEraseAt")),
                        },
                        signature = "stand-in",
                    },
                    response = new { requestId = context.Request.Headers["REQUEST-ID"].ToString() },
                });
            return Results.StatusCode(202);
        });

        app.MapPost(cm + "/data-flow/v3/health-information/request", async (HttpContext context) =>
        {
            var hiRequest = Body(context)?["hiRequest"];
            Artefact? artefact;
            lock (gate) artefact = artefacts.GetValueOrDefault(Text(hiRequest?["consent"]?["id"]));
            var keyMaterial = hiRequest?["keyMaterial"];
            if (artefact == null) return Error(400, "Unknown consent id");
            if (Text(keyMaterial?["dhPublicKey"]?["keyValue"]) == "" || Text(keyMaterial?["nonce"]) == "") return Error(400, "keyMaterial is required");

            string transactionId = Guid.NewGuid().ToString();
            Callback("hiu/health-information/on-request", artefact.Request.HiuId,
                JsonSerializer.Serialize(new Dictionary<string, string> { ["Request-Id"] = Guid.NewGuid().ToString() }),
                new { hiRequest = new { transactionId, sessionStatus = "REQUESTED" }, response = new { requestId = context.Request.Headers["REQUEST-ID"].ToString() } });
            await PushAsync(Text(hiRequest?["dataPushUrl"]), transactionId, artefact, Text(keyMaterial?["dhPublicKey"]?["keyValue"]), Text(keyMaterial?["nonce"]));
            return Results.StatusCode(202);
        });

        // The hospital's callback inbox: the latest callback.
        app.MapGet("/webhook/callback", () =>
        {
            lock (gate) return inbox.Count == 0 ? Results.NotFound() : Results.Text(inbox[^1], "application/json");
        });
        app.MapPost("/api/callback/callback", () => Results.Ok("Callback received"));
        app.MapPost("/v3/hip/token/on-generate-token", () => Results.Ok());
        app.MapPost("/{relay}/v3/hip/token/on-generate-token", () => Results.Ok());

        // A patient who denies the hospital's consent requests from now on: body {"abhaAddress": "..."}.
        app.MapPost("/standin/consent-deny", (HttpContext context) =>
        {
            lock (gate) denying.Add(Text(Body(context)?["abhaAddress"]));
            return Results.Ok();
        });

        // A patient looks for their records at the hospital from a PHR app: body {"abhaAddress": "..."}
        // or {"abhaNumber": "..."}, else the account last used. The network's discovery request lands
        // in the callback inbox, with its requestId and transactionId at the top.
        app.MapPost("/standin/discover", (HttpContext context) =>
        {
            Account? a = AccountOf(Body(context));
            if (a == null) return Error(404, "No such ABHA account");
            string requestId = Guid.NewGuid().ToString(), transactionId = Guid.NewGuid().ToString(), hipId;
            lock (gate)
            {
                discoveries[requestId] = transactionId;
                hipId = received.LastOrDefault(r => r.Headers.ContainsKey("X-HIP-ID"))?.Headers["X-HIP-ID"] ?? "";
            }
            Callback("hip/patient/care-context/discover", hipId, requestId, new
            {
                requestId, timestamp = Now(), transactionId,
                patient = new
                {
                    id = a.Address, name = a.Name, gender = a.Gender, yearOfBirth = a.Dob.Year,
                    verifiedIdentifiers = new[] { new { type = "MOBILE", value = a.Mobile }, new { type = "ABHA_NUMBER", value = a.Number } },
                    unverifiedIdentifiers = Array.Empty<object>(),
                },
            });
            return Json(new { requestId, transactionId });
        });

        // A patient shares their ABHA profile with the hospital (scan and share): body
        // {"abhaAddress": "..."} or {"abhaNumber": "..."}, else the account last used. The profile
        // lands in tblcallbackprofileshare under the next token number of the day.
        app.MapPost("/standin/profile-share", (HttpContext context) =>
        {
            Account? a = AccountOf(Body(context));
            if (a == null) return Error(404, "No such ABHA account");

            string today = DateTime.Now.ToString("yyyy-MM-dd");
            string token = (Convert.ToInt32(ScalarOf("select count(*) from tblcallbackprofileshare where currenttoken=@today", ("@today", today)) ?? 0) + 1).ToString();
            Execute("insert into tblcallbackprofileshare (tokenno, f1, f2, f3, f4, f5, f6, f7, f8, f9, f10, status, currenttoken, seconddate) values (@tokenno, @f1, @f2, @f3, @f4, @f5, @f6, @f7, @f8, @f9, @f10, '0', @currenttoken, @seconddate)",
                ("@tokenno", token), ("@f1", a.Number), ("@f2", a.Address), ("@f3", a.Name), ("@f4", a.Gender == "M" ? "Male" : "Female"),
                ("@f5", Dob(a)), ("@f6", a.Mobile), ("@f7", a.Line), ("@f8", a.District), ("@f9", a.State), ("@f10", a.Pincode),
                ("@currenttoken", today), ("@seconddate", DateTime.Now.AddMinutes(30).ToString("yyyy-MM-dd HH:mm:ss")));
            return Json(new { tokenNumber = token, abhaNumber = a.Number, abhaAddress = a.Address, name = a.Name });
        });
    }

    // The patient grants the hospital's consent request for one care context of the stand-in's
    // clinic: the notification names the consent artefact, which the hospital then fetches.
    private void Grant(string consentRequestId, ConsentRequest request)
    {
        string artefactId = Guid.NewGuid().ToString();
        lock (gate) artefacts[artefactId] = new Artefact(consentRequestId, request, "SC-" + consentRequestId[..8]);
        Callback("hiu/consent/request/notify", request.HiuId,
            JsonSerializer.Serialize(new Dictionary<string, string> { ["Request-Id"] = Guid.NewGuid().ToString() }),
            new
            {
                requestId = Guid.NewGuid().ToString(), timestamp = Now(),
                notification = new { consentRequestId, status = "GRANTED", consentArtefacts = new[] { new { id = artefactId } } },
            });
    }

    // A string at path in a JSON object ("" when absent).
    private static string Field(JsonElement e, params string[] path)
    {
        foreach (string p in path)
            if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(p, out e)) return "";
        return e.ValueKind == JsonValueKind.String ? e.GetString()! : "";
    }

    private static string[] HiTypes(JsonElement consent) =>
        consent.TryGetProperty("hiTypes", out var types) && types.ValueKind == JsonValueKind.Array
            ? types.EnumerateArray().Select(t => t.ToString()).ToArray() : ["Prescription"];

    // Curve25519 in Weierstrass form (the network's curve; BouncyCastle 2 no longer names it).
    private static readonly X9ECParameters Curve25519 = MakeCurve25519();

    private static X9ECParameters MakeCurve25519()
    {
        BigInteger n = new("1000000000000000000000000000000014DEF9DEA2F79CD65812631A5CF5D3ED", 16);
        var curve = new FpCurve(new BigInteger("7FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFED", 16),
            new BigInteger("2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA984914A144", 16),
            new BigInteger("7B425ED097B425ED097B425ED097B425ED097B425ED097B4260B5E9C7710C864", 16), n, BigInteger.ValueOf(8));
        return new X9ECParameters(curve, new X9ECPoint(curve, Hex.Decode("04"
            + "2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAD245A"
            + "20AE19A1B8A086B4E01EDD2C7748D14C923D4D7E6D7C61B229E9C5A27ECED3D9")), n, BigInteger.ValueOf(8));
    }

    // The clinic pushes the prescription record of the artefact's care context to the hospital,
    // encrypted as the network does: ECDH on Curve25519 between a fresh key pair and the key the
    // hospital sent, HKDF-SHA256 over the shared secret with the first 20 bytes of the XOR of both
    // nonces as salt, AES-GCM with its last 12 bytes as IV (ciphertext followed by the tag).
    private async Task PushAsync(string url, string transactionId, Artefact artefact, string hiuPublicKey, string hiuNonce)
    {
        string patient = Field(artefact.Request.Request, "patient", "id");
        Account? account;
        lock (gate) account = accounts.FirstOrDefault(o => string.Equals(o.Address, patient, StringComparison.OrdinalIgnoreCase));
        byte[] record = Encoding.UTF8.GetBytes(PrescriptionBundle(account?.Name ?? patient, account?.Gender == "F" ? "female" : "male"));
        try
        {
            var curve = Curve25519;
            var domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H, curve.GetSeed());
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(domain, new SecureRandom()));
            var pair = generator.GenerateKeyPair();
            var agreement = new ECDHBasicAgreement();
            agreement.Init(pair.Private);
            byte[] secret = agreement.CalculateAgreement(new ECPublicKeyParameters(curve.Curve.DecodePoint(Convert.FromBase64String(hiuPublicKey)), domain)).ToByteArray();
            byte[] nonce = RandomNumberGenerator.GetBytes(32), theirs = Convert.FromBase64String(hiuNonce);
            byte[] xor = nonce.Zip(theirs, (a, b) => (byte)(a ^ b)).ToArray();
            byte[] key = HKDF.DeriveKey(HashAlgorithmName.SHA256, secret, 32, xor[..20]);
            byte[] sealedRecord = new byte[record.Length + 16];
            using (var aes = new AesGcm(key, 16))
                aes.Encrypt(xor[^12..], record, sealedRecord.AsSpan(0, record.Length), sealedRecord.AsSpan(record.Length));
            string body = JsonSerializer.Serialize(new
            {
                pageNumber = 1, pageCount = 1, transactionId,
                entries = new[] { new { content = Convert.ToBase64String(sealedRecord), media = "application/fhir+json", checksum = Convert.ToBase64String(MD5.HashData(record)), careContextReference = artefact.CareContext } },
                keyMaterial = new
                {
                    cryptoAlg = "ECDH", curve = "Curve25519",
                    dhPublicKey = new { expiry = DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), parameters = "Curve25519/32byte random key", keyValue = Convert.ToBase64String(((ECPublicKeyParameters)pair.Public).Q.GetEncoded(false)) },
                    nonce = Convert.ToBase64String(nonce),
                },
            }, JsonOut);
            using var client = HospitalHandler == null ? new HttpClient() : new HttpClient(HospitalHandler, disposeHandler: false);
            using var response = await client.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json"));
            if (!response.IsSuccessStatusCode)
                Console.Error.WriteLine($"ABDM stand-in: the push to {url} was answered {(int)response.StatusCode}: {await response.Content.ReadAsStringAsync()}");
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"ABDM stand-in: could not push to \"{url}\": {e.Message}");
        }
    }

    // A FHIR R4 prescription document: composition, patient, one medication request and the
    // prescription as a PDF (DocumentReference).
    private static string PrescriptionBundle(string patientName, string gender)
    {
        string composition = Guid.NewGuid().ToString(), patient = Guid.NewGuid().ToString(), medication = Guid.NewGuid().ToString(), document = Guid.NewGuid().ToString();
        return JsonSerializer.Serialize(new
        {
            resourceType = "Bundle", id = Guid.NewGuid().ToString(), type = "document", timestamp = Now(),
            entry = new object[]
            {
                new
                {
                    fullUrl = "urn:uuid:" + composition,
                    resource = new
                    {
                        resourceType = "Composition", id = composition, status = "final", date = Now(), title = "Prescription record",
                        type = new { coding = new[] { new { system = "http://snomed.info/sct", code = "440545006", display = "Prescription record" } } },
                        subject = new { reference = "urn:uuid:" + patient }, author = new[] { new { display = "Stand-in Clinic" } },
                        section = new[]
                        {
                            new { title = "Medications", entry = new[] { new { reference = "urn:uuid:" + medication } } },
                            new { title = "Document Reference", entry = new[] { new { reference = "urn:uuid:" + document } } },
                        },
                    },
                },
                new { fullUrl = "urn:uuid:" + patient, resource = new { resourceType = "Patient", id = patient, name = new[] { new { text = patientName } }, gender } },
                new
                {
                    fullUrl = "urn:uuid:" + medication,
                    resource = new
                    {
                        resourceType = "MedicationRequest", id = medication, status = "active", intent = "order", authoredOn = DateTime.UtcNow.ToString("yyyy-MM-dd"),
                        medicationCodeableConcept = new { coding = new[] { new { system = "http://snomed.info/sct", code = "322236009", display = "Paracetamol 500 mg oral tablet" } } },
                        subject = new { reference = "urn:uuid:" + patient },
                        dosageInstruction = new[] { new { text = "One tablet twice a day after food" } },
                    },
                },
                new
                {
                    fullUrl = "urn:uuid:" + document,
                    resource = new
                    {
                        resourceType = "DocumentReference", id = document, status = "current", type = new { text = "Prescription" },
                        subject = new { reference = "urn:uuid:" + patient },
                        content = new[] { new { attachment = new { contentType = "application/pdf", title = "Prescription", data = Convert.ToBase64String(Pdf("Prescription: Paracetamol 500 mg oral tablet")) } } },
                    },
                },
            },
        }, JsonOut);
    }

    // A one-page PDF showing one line of text.
    private static byte[] Pdf(string text)
    {
        string stream = "BT /F1 14 Tf 72 720 Td (" + text + ") Tj ET";
        string[] objects =
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            "<< /Length " + stream.Length + " >>\nstream\n" + stream + "\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        int xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (int offset in offsets) pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
