/*
 * Global state for the whole web app lives here as public static fields and properties: user and
 * session strings, PDF header values and images, a menu list, outside service addresses,
 * identifiers and consent bookkeeping values. Because everything is static, there is one copy per
 * process, and every request and thread reads and writes that same copy. Whatever one flow stores
 * stays in place for the rest of the process until another flow overwrites it. Values that look
 * numeric are mostly kept as strings, so readers must parse them.
 */
using WebApplication1.Models;

namespace WebApplication1
{
    /// <summary>
    /// The class is static, so it cannot be created with new. Concurrent requests from different
    /// users share each member below, and a later write replaces the value for every reader.
    /// </summary>
    public static class Global
    {    
 
        /// <summary>
        /// These image fields are null until some code assigns them. System.Drawing.Image holds
        /// unmanaged resources, so an image that gets replaced is only freed when it is disposed or
        /// collected.
        /// </summary>
        public static System.Drawing.Image PDFimageworking;
        public static System.Drawing.Image PDFlogoimageworking;
        public static System.Drawing.Image PDFlogonabhimageworking; 
        /// <summary>
        /// The initializer gives an empty list at startup. The setter is public, though, so any
        /// caller can swap in another list or null, and every later reader sees that.
        /// </summary>
        public static List<Menuvalnelor> MenuList { get; set; } = new List<Menuvalnelor>();

        /// <summary>
        /// Session and user values are held as strings, even the ones that look numeric. The
        /// non-empty defaults apply until some code overwrites them.
        /// </summary>
        public static string abdmmobilenumberdetailsd = "";

        public static string logoimagebase64stringfinald = "";
        public static string checktabnamekd = "";
        public static string sessionstatusactiveandclose = "Ram";
        public static string abhanumberglobalvalues = "";
        public static string acountcheckornot = "";
        public static string User_FullName = "valnelor";
        public static string company = "";
        public static string companyaddress = "";
        public static string companycontactno = "";
        public static string companyemailid = "";
        /// <summary>
        /// This field and the id-like and counter-like ones below hold strings such as "0", "1" or
        /// "7". int.Parse on one of them throws if an empty or non-numeric string has been written
        /// there.
        /// </summary>
        public static string usermasterid = "0";
        public static string User_Psswd = "b";
        public static string Activesession = "7";
        public static string userdepartmentassigne = "ALL";
        public static string pathologysignaturematterofdoctoer = "";
        public static string goudnoddk = "1";
        public static string Automastepatientid = "1";
        public static string Automastepatientidopdbillingdetailsd = "1";
        public static string datewisefinalbilldishcarge = "0";
        public static string thischangestatusforadbmsendornot = "1";
        public static string goudidno = "1";
        public static string Opdnoo = "1";
        public static string Ipdnoo = "1";
        public static string THERMALUHID = "0";
        public static string Doctorid = "EMP2";
        public static string IPDDiscvhargeBillingPrifix = "";
        public static string AutRamkdetailishan = "1";
        public static string AutoPatientDischargeupdate = "1";
        public static string AutoPatientDischarge = "1";
        public static string uhidprifix = "";
        public static string pdfreprtornotmalrcrystal = "1";
        public static string pdfdepartmentheader = "";
        public static string pdfdepartmentheaderwithlabname = "";
        /// <summary>
        /// The two headings default to fixed English titles. The pdf fields after them start empty
        /// and hold one document's patient header at a time, so a renderer reads whatever the last
        /// writer stored.
        /// </summary>
        public static string PDFRunningHeadname = "IPD Running Bill Detail";
        public static string PDFIPDFinalHeadname = "IPD Final Bill";
        public static string pdfOPDBillno="";
        public static string pdfABHAAddressidABHA = "";
        public static string pdfUHID="";
        public static string pdfOPDNO="";
        public static string pdfPATIENTNAME="";
        public static string pdfDOCTORNAME="";
        public static string pdfGUARDIAN="";
        public static string pdfGUARDIANhead="";
        public static string pdfDEPARTMENT="";
        public static string pdfAGESEX="";
        public static string pdfBEDNO="";
        public static string pdfCONTACTNO="";
        public static string pdfDOA="";
        public static string pdfDOD="";
        public static string pdfDOOP="";
        public static string pdfDischargetyupe="";
        public static string pdfADDRESS="";
        public static string pdfReceiptno = "";
        public static string pdfFinalBillno = "";
        public static string pdfPATIENTTYPE = "";
        public static string GlobalfilenamepdfPATIENTTYPE = "";
        public static string Publicconsentmasteid = "";
        public static string publicipaddress = "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAstWB95C5pHLXiYW59qyO4Xb+59KYVm9Hywbo77qETZVAyc6VIsxU+UWhd/k/YtjZibCznB+HaXWX9TVTFs9Nwgv7LRGq5uLczpZQDrU7dnGkl/urRA8p0Jv/f8T0MZdFWQgks91uFffeBmJOb58u68ZRxSYGMPe4hb9XXKDVsgoSJaRNYviH7RgAI2QhTCwLEiMqIaUX3p1SAc178ZlN8qHXSSGXvhDR1GKM+y2DIyJqlzfik7lD14mDY/I4lcbftib8cv7llkybtjX1AayfZp4XpmIXKWv8nRM488/jOAF81Bi13paKgpjQUUuwq9tb5Qd/DChytYgBTBTJFe7irDFCmTIcqPr8+IMB7tXA3YXPp3z605Z6cGoYxezUm2Nz2o6oUmarDUntDhq/PnkNergmSeSvS8gD9DHBuJkJWZweG3xOPXiKQAUBr92mdFhJGm6fitO5jsBxgpmulxpG0oKDy9lAOLWSqK92JMcbMNHn4wRikdI9HSiXrrI7fLhJYTbyU3I4v5ESdEsayHXuiwO/1C8y56egzKSw44GAtEpbAkTNEEfK5H5R0QnVBIXOvfeF4tzGvmkfOO6nNXU3o/WAdOyV3xSQ9dqLY5MEL4sJCGY1iJBIAQ452s8v0ynJG5Yq+8hNhsCVnklCzAlsIzQpnSVDUVEzv17grVAw078CAwEAAQ==";




        /// <summary>
        /// Every endpoint below is stored as a full absolute URL rather than a path, so the host is
        /// fixed inside each field. This first one addresses the gateway's sessions route.
        /// </summary>
        public static string SMSapiworkglobal = "https://apis.abdm.gov.in/api/hiecm/gateway/v3/sessions";
        public static string requestotpapiworkglobal = "https://abha.abdm.gov.in/api/abha/v3/enrollment/request/otp";
        public static string enrolbyaadhaarapiworkglobal = "https://abha.abdm.gov.in/api/abha/v3/enrollment/enrol/byAadhaar";
        public static string enrollmentauthbyabdmapiworkglobal = "https://abha.abdm.gov.in/api/abha/v3/enrollment/auth/byAbdm";
        public static string enrollmentsuggestionpiworkglobal = "https://abha.abdm.gov.in/api/abha/v3/enrollment/enrol/suggestion";
         public static string enrollmentabhaaddressapiworkglobal = "https://abha.abdm.gov.in/api/abha/v3/enrollment/enrol/abha-address";
        public static string accountabhacardapiworkglobal = "https://abha.abdm.gov.in/api/abha/v3/profile/account/abha-card";
        public static string Verifyloginrequestotpworkglobal = "https://abha.abdm.gov.in/api/abha/v3/profile/login/request/otp";
        public static string searchmobilenumberfindabhanumber = "https://abha.abdm.gov.in/api/abha/v3/profile/account/abha/search";
        public static string Verifyloginotpworkglobal = "https://abha.abdm.gov.in/api/abha/v3/profile/login/verify";
         /// <summary>
         /// This field and the one two lines below hold the same URL, and so do the two verify
         /// fields between and after them. Changing one of them does not change its twin.
         /// </summary>
         public static string abhaaddressverifyusingaadharcardnootpapi = "https://apis.abdm.gov.in/phr/api/phr/app/v3/login/abha/request/otp";
        public static string verifyabhaaddressverifyusingaadharcardnootpapi = "https://apis.abdm.gov.in/phr/api/phr/app/v3/login/abha/verify";
         public static string aadjharnoabhaaddressverifyusingaadharcardnootpapi = "https://apis.abdm.gov.in/phr/api/phr/app/v3/login/abha/request/otp";
        public static string aadjharnoverifyabhaaddressverifyusingaadharcardnootpapi = "https://apis.abdm.gov.in/phr/api/phr/app/v3/login/abha/verify";

        /// <summary>
        /// The token, link and care-context routes sit on the apis host. The dev fields further
        /// down point the same kinds of routes at a separate dev host.
        /// </summary>
        public static string linktokengenerateapiworkglobal = "https://apis.abdm.gov.in/api/hiecm/v3/token/generate-token";
        public static string deeplinkrecordd = "https://apis.abdm.gov.in/api/hiecm/v3/link/patient/links/sms/notify2";
        public static string linkcarecontextapiworkglobal = "https://apis.abdm.gov.in/api/hiecm/hip/v3/link/carecontext";




        /// <summary>
        /// These are the consent notify, health-information request and data-flow notify routes,
        /// all on the same gateway host.
        /// </summary>
        public static string receiveconsentapiworkglobal = "https://apis.abdm.gov.in/api/hiecm/consent/v3/request/hip/on-notify";
        public static string receivehiponrequestapiworkglobal = "https://apis.abdm.gov.in/api/hiecm/data-flow/v3/health-information/hip/on-request";
        public static string Finalsendhipandhurndaleapiworkglobal = "https://apis.abdm.gov.in/api/hiecm/data-flow/v3/health-information/notify";
       public static string Firstapim3workistatus1 = "https://apis.abdm.gov.in/api/hiecm/consent/v3/request/init";

        /// <summary>
        /// Addresses the controllers used to write out in full, held here like the ones above so
        /// that the start can point every outside call at the servers named in the settings.
        /// </summary>
        public static string consentstatusapiworkglobal = "https://apis.abdm.gov.in/api/hiecm/consent/v3/request/status";
        /// <summary>
        /// The profile and PHR routes are spread across three hosts (abha, apis and phr), so moving
        /// to another environment means editing each field separately.
        /// </summary>
        public static string profileaccountapiworkglobal = "https://abha.abdm.gov.in/api/abha/v3/profile/account";
        public static string profileaccountrequestotpapiworkglobal = "https://abha.abdm.gov.in/api/abha/v3/profile/account/request/otp";
        public static string profileaccountverifyapiworkglobal = "https://abha.abdm.gov.in/api/abha/v3/profile/account/verify";
        public static string verifyloginuserapiworkglobal = "https://abha.abdm.gov.in/api/abha/v3/profile/login/verify/user";
        public static string phrabhasearchapiworkglobal = "https://phr.abdm.gov.in/api/phr/web/v3/login/abha/search";
        public static string phrabhaprofileapiworkglobal = "https://apis.abdm.gov.in/phr/api/phr/app/v3/phr/web/login/profile/abha-profile";
        public static string phrcardapiworkglobal = "https://apis.abdm.gov.in/phr/api/phr/app/v3/phr/web/login/profile/abha/phr-card";
        public static string devlinktokengenerateapiworkglobal = "https://dev.abdm.gov.in/api/hiecm/v3/token/generate-token";
        public static string devlinkcarecontextapiworkglobal = "https://dev.abdm.gov.in/api/hiecm/hip/v3/link/carecontext";
        public static string devondiscoverapiworkglobal = "https://dev.abdm.gov.in/api/hiecm/user-initiated-linking/v3/patient/care-context/on-discover";
        /// <summary>
        /// The URL ends in a query key with an empty value, so callers can append a search term
        /// straight onto the string, giving "...search?term=" plus the term.
        /// </summary>
        public static string terminologysearchapiworkglobal = "http://terminology-server.example:8080/csnoserv/api/search/search?term=";
        public static string callbacktestapiworkglobal = "https://127.0.0.1:62767/api/callback/callback";
        public static string ipdtokenrelayapiworkglobal = "https://webhook.site/your-webhook-id/v3/hip/token/on-generate-token";
        public static string opdtokenrelayapiworkglobal = "https://callback.example/v3/hip/token/on-generate-token";
        public static string opdwtokenrelayapiworkglobal = "https://webhook.site/00000000-0000-0000-0000-000000000000/v3/hip/token/on-generate-token";


        /// <summary>
        /// The consent and data-push bookkeeping strings start empty. Because they are static, a
        /// value stored during one exchange stays visible to every later exchange until it is
        /// overwritten.
        /// </summary>
        public static string receivephrbundaleapiworkglobal = "";


        public static string checkglobalstatusdoneornot = "";
        public static string receivetimestampafterworkingdatapush = "";


        public static string receivephrbundaleconsentrequestidsecomndmaste = "";
        public static string receivephrbundaleconsentrequestid = "";
        public static string receivephrbundaleReceivnrequesrtmasteid = "";

        public static string receivephrbundalereceiveconsentrefrencedetisld = "";
        public static string receivephrbundaleTransactionmaster = "";
        public static string receivephrbundaleReceivnnonceapiworkglobal = "";
        public static string receivephrbundalereceivepublkicapiworkglobal = "";

      


        /// <summary>
        /// This is the OAuth 2.0 client credentials grant type, under which a token is requested
        /// with a client id and secret and no user sign-in.
        /// </summary>
        public static string grantTypework = "client_credentials";
        /// <summary>
        /// This is the only int setting in the class, so unlike the numeric-looking strings it
        /// needs no parsing.
        /// </summary>
        public static int validmonthlinktoken = 6;
        /// <summary>
        /// Identifier values are kept as fixed literals here; editing one changes what every reader
        /// in the process gets.
        /// </summary>
        public static string xsmdidhipmasteid = "abdm";
        public static string xhipmasteid = "YOUR_HIP_ID";

        public static string xhiUmasteid = "YOUR_HIU_ID";
        public static string xsmdidhiuname = "valdenia hospital";

        /// <summary>
        /// Callback URL strings: some start empty and others hold a fixed address.
        /// </summary>
        public static string callbackurlstatiscsecondrecod = "";
        public static string callbackuprlwithuiiiididdi = "https://webhook.site/#!/view/YOUR_WEBHOOK_TOKEN/YOUR_REQUEST_ID/1";
        public static string callbackurlstatic = "";
        public static string callbackurlfinalhiushowrecordlink = "https://webhook.site/";


        public static string finalsendhiudatatrasnferid = "";


        /// <summary>
        /// Per-session and per-patient values start empty, but as statics they are shared by all
        /// sessions rather than kept per session.
        /// </summary>
        public static string Sessionmastername = "";
        public static string mobilenodetialsd = "";
        public static string finalabdpatientmasterid = "";

        public static string Sessionabdmfinalworkingevery19minute = "https://callback.hospital.example/webhook/callback";




        /// <summary>
        /// The PDF content strings start empty, and each one holds only the most recent value
        /// written to it.
        /// </summary>
        public static string pdfbyteforfinalpdfreportdischarge = "";


        public static string OPDwellnexxpdfbyteforsavetimepdffinlare = "";
        public static string pdfbyteforsavetimepdfopepriscriptionrecorfd = "";
        public static string OPDConsultPriscriptionrecorfd = "";
        public static string OPDwellnewssPriscriptionfinalrecord = "";







    }
}
