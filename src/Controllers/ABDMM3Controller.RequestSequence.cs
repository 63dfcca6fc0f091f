/*
 * Runs a fixed chain of awaited HTTP-sending helpers from the same partial controller class, one
 * after another, then returns an empty string. The first group passes the Requestmasteidkd
 * argument with literal labels and calls SendHttpRequestAsyncLastAPISend several times around the
 * other helpers. The second group passes locally declared strings.
 */
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace WebApplication1.Controllers
{
    public partial class ABDMM3Controller : Controller
    {
        /// <summary>
        /// Each await finishes before the next call starts, so the helpers run in the written
        /// order; an exception from any helper propagates and skips the remaining calls.
        /// </summary>
        public async Task<string> ss(string abhaaddress, string date1, string date2, string date3, string Requestmasteidkd, string consentRequestId)
        {
            {

                var Requestmasteidkdkdd = await SendHttpRequestAsyncLastAPISend(Requestmasteidkd, "Requestmasteidkd");

                var Requestmasteidkd2 = await SendHttpRequestAsyncconsentmasteridsendthirdrecod(Requestmasteidkd, consentRequestId);

                var Requestmasteidkd1 = await SendHttpRequestAsyncLastAPISend(Requestmasteidkd, "Requestmasteidkd");


                var Requestmasteidkd13 = await SendHttpRequestAsynccFincalychecikfeatch(Requestmasteidkd, "Requestmasteidkd"); ;

                var Requestmasteidkd133 = await SendHttpRequestAsyncLastAPISend(Requestmasteidkd, "Requestmasteidkd");

                var Requestmasteidkdkdd1 = await SendHttpRequestAsyncLastAPISend(Requestmasteidkd, "Requestmasteidkd");
            }

            {
                string Requestmasteidkd111 = "", conseedndid = "";

                {
                    var Requestmasteidkd21 = await Sendrequedstdetaisldwoerkdidkdsecondapirecord(conseedndid, "encryptiondsedd");

                }

                {

                    string kdkdkdkdkdkdkkd = "", patientReference1 = "";
                    var Requestmasteidkd21 = await SendHttpRequestAsyncconsentmasteridsendthirdrecod(kdkdkdkdkdkdkkd, Requestmasteidkd111);

                    var Requestmasteidkd213 = await SendHttpRequestAsynccFincalychecikfeatch(patientReference1, "Requestmasteidkd");

                    // The three date arguments reach only this last helper, in the order received.
                    var Requestmasteidkd134 = await SendHttpRequestAsyncHiuhealthinformationrequest(patientReference1, "consentmasteid", date1, date2, date3);

                }
            }

            return "";
        }
    }
}
