/*
 * Supplies the discharge process with dropdown lists read from master tables, runs a remote term
 * search for autocomplete, and saves a patient's chief complaints. Each list builder opens its own
 * connection from the "DatabaseConnection" string, reads every row its query returns, and maps one
 * column to the item text and an id column to the value. AutoComplete passes a typed prefix and a
 * category to SendHttpRequestAsyncalternetverifyopd, which builds the search URL, and returns the
 * results as JSON pairs in "term-code" form. Insertchiefcomplaint splits names of that same
 * "term-code" shape and finds or creates a matching tblsymptionmaster row for each one. It then
 * rewrites the patient's rows in tbldischargefinaltablewithdoctorfindinP inside one transaction.
 */
using WebApplication1.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Security.Cryptography;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
namespace WebApplication1.Controllers

{
    public partial class DischargeProcesController : Controller
    {
        /// <summary>
        /// Builds the chief complaint list from tblsymptionmaster rows with Status '0'. If no rows
        /// match, the result is an empty list. A database error is not caught here and reaches the
        /// caller.
        /// </summary>
        List<SelectListItem> Chiefcomplaintfilldropdown()
        {
            List<SelectListItem> catitem = new List<SelectListItem>();
            var Connection = _configuration.GetConnectionString("DatabaseConnection");

            // The using blocks close the reader and dispose the connection even if reading throws
            // partway through.
            using (SqlConnection connection = new SqlConnection(Connection))
            {
                // The distinct applies to the id and name pair together, so two rows with the same
                // name but different ids both appear.
                string sqlquery = "select distinct id,Symptiomname from tblsymptionmaster where Status='0'";
                using (SqlCommand command = new SqlCommand(sqlquery))
                {
                    command.Connection = connection;
                    connection.Open();
                    using (SqlDataReader datareader = command.ExecuteReader())
                    {
                        while (datareader.Read())
                        {
                            catitem.Add(new SelectListItem
                            {
                                Text = datareader["Symptiomname"].ToString(),
                                Value = datareader["id"].ToString()
                            });
                        }
                    }
                    connection.Close();

                }

            }
            return catitem;
        }
        /// <summary>
        /// prefix is the typed search text and prefix1 is the category name that selects the search
        /// filter in the helper below.
        /// </summary>
        [HttpGet]
        public JsonResult AutoComplete(string prefix, string prefix1)
        {


            string Departmentvaluesd = prefix1.ToString();
            List<OPDPriscriptionController.ConceptItem> users = new List<OPDPriscriptionController.ConceptItem>();
            List<SelectListItem> users2 = new List<SelectListItem>();
            // Only a category string longer than three characters triggers the remote search; a
            // shorter one returns an empty JSON array without any request. Each of the four named
            // categories passes this test.
            if (Departmentvaluesd.Length > 3)
            {

                // Running the async call on the thread pool and waiting on it keeps this action
                // synchronous; the request thread blocks until the search returns. An exception
                // from the helper surfaces wrapped in an AggregateException.
                Task<string> task = Task.Run(async () => await SendHttpRequestAsyncalternetverifyopd(prefix, Departmentvaluesd));
                task.Wait();
                var responseContent = task.Result;

                // When deserialization gives null, the ?? keeps the empty list, so the client
                // receives an empty array instead of an error.
                users = JsonConvert.DeserializeObject<List<OPDPriscriptionController.ConceptItem>>(responseContent) ?? users;



            }
            // Each concept's conceptId becomes the item value and its term becomes the text.
            users2 = users.Select(c => new SelectListItem
            {

                Value = c.conceptId,
                Text = c.term

            }).ToList();

            // ItemName joins text and value with a dash. For example, term "Fever" with conceptId
            // "123" gives ItemName "Fever-123" and id "123". Insertchiefcomplaint splits names of
            // this shape on '-'.
            var firmNames = users2.Select(N => new { ItemName = N.Text + "-" + N.Value, id = N.Value }).ToList();
            return Json(firmNames);
        }
        /// <summary>
        /// Builds the search URL by appending the escaped first argument to
        /// Global.terminologysearchapiworkglobal and choosing a semantictag from the second
        /// argument. It returns the response body on a success status and an empty string
        /// otherwise. Network failures throw and are not caught here.
        /// </summary>
        private async Task<string> SendHttpRequestAsyncalternetverifyopd(string aadhaarno, string encryptiondsedd)
        {
            //Define the API endpoint URL  
            string json = "";
            string apiUrl = "";
            // Escaping stops spaces and reserved characters in the typed text from breaking the
            // query string; "chest pain" becomes "chest%20pain", and a null term becomes empty.
            string term = Uri.EscapeDataString(aadhaarno ?? "");
            
             // Matching is exact and case-sensitive, so "diagnosis" in lower case falls through to
             // the final branch with semantictag=all.
             if (encryptiondsedd == "ChiefComplaints")
            {

                // The branches differ only in semantictag and in whether state=active is sent; the
                // other options, including returnlimit=10, are the same in all five.
                apiUrl = Global.terminologysearchapiworkglobal + term + "&semantictag=finding&acceptability=all&groupbyconcept=false&returnlimit=10";

            }
            
            else if (encryptiondsedd == "Diagnosis")
            {

                apiUrl = Global.terminologysearchapiworkglobal + term + "&semantictag=disorder&acceptability=all&groupbyconcept=false&returnlimit=10";

            }


            else if (encryptiondsedd == "Pathology")
            {

                apiUrl = Global.terminologysearchapiworkglobal + term + "&semantictag=procedure&acceptability=all&groupbyconcept=false&returnlimit=10";

            }


            else if (encryptiondsedd == "Medicines")
            {

                // Medicines also send state=active, and the tag value already has its space
                // encoded as %20 because the term escaping above does not cover this part of the
                // URL.
                apiUrl = Global.terminologysearchapiworkglobal + term + "&state=active&semantictag=clinical%20drug&acceptability=all&groupbyconcept=false&returnlimit=10";

            }

            else
            {


                // Any other category, including an unknown one, searches with semantictag=all and
                // state=active.
                apiUrl = Global.terminologysearchapiworkglobal + term + "&state=active&semantictag=all&acceptability=all&groupbyconcept=false&returnlimit=10";

            }

            // Create an HttpClient instance
            using (var client = new HttpClient())
            {
                // Set request headers if needed
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                // A new HttpClient is created and disposed on each call, and the response is
                // disposed once its body has been read.
                using (var response = await client.GetAsync(apiUrl))
                {

                    // On a non-success status the body is ignored and json stays empty, which
                    // AutoComplete turns into an empty result.
                    if (response.IsSuccessStatusCode)
                    {

                        json = await response.Content.ReadAsStringAsync();

                    }
                }
            }

            return json;
        }
        /// <summary>
        /// Medicine feature list from medicinefeature_master with status '0', using Feature_name as
        /// text and Feature_id as value.
        /// </summary>
        List<SelectListItem> bindUsingwayofusedfinalmedicine()
        {
            List<SelectListItem> catitem = new List<SelectListItem>();
            var Connection = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection connection = new SqlConnection(Connection))
            {
                string sqlquery = "select distinct Feature_id,Feature_name,Status5 from medicinefeature_master where status = '0'";
                using (SqlCommand command = new SqlCommand(sqlquery))
                {
                    command.Connection = connection;
                    connection.Open();
                    using (SqlDataReader datareader = command.ExecuteReader())
                    {
                        while (datareader.Read())
                        {
                            catitem.Add(new SelectListItem
                            {
                                Text = datareader["Feature_name"].ToString(),
                                Value = datareader["Feature_id"].ToString()
                            });
                        }
                    }
                    connection.Close();

                }

            }
            return catitem;
        }
        /// <summary>
        /// Diagnosis list from tbldiagnosisprovisional. The dignosis column is aliased to
        /// Symptiomname, so the reader code is the same as in the chief complaint list.
        /// </summary>
        List<SelectListItem> bindUsingDataReaderdiagnosis()
        {
            List<SelectListItem> catitem = new List<SelectListItem>();
            var Connection = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection connection = new SqlConnection(Connection))
            {
                string sqlquery = "select distinct id,dignosis as 'Symptiomname' from tbldiagnosisprovisional where Status='0'";
                using (SqlCommand command = new SqlCommand(sqlquery))
                {
                    command.Connection = connection;
                    connection.Open();
                    using (SqlDataReader datareader = command.ExecuteReader())
                    {
                        while (datareader.Read())
                        {
                            catitem.Add(new SelectListItem
                            {
                                Text = datareader["Symptiomname"].ToString(),
                                Value = datareader["id"].ToString()
                            });
                        }
                    }
                    connection.Close();

                }

            }
            return catitem;
        }
        /// <summary>
        /// Findings list from tbldoctorfind, with Doctorfind aliased to Symptiomname in the same
        /// way.
        /// </summary>
        List<SelectListItem> bindUsingDataReaderFinding()
        {
            List<SelectListItem> catitem = new List<SelectListItem>();
            var Connection = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection connection = new SqlConnection(Connection))
            {
                string sqlquery = "select distinct id,Doctorfind as 'Symptiomname' from tbldoctorfind where Status='0'";
                using (SqlCommand command = new SqlCommand(sqlquery))
                {
                    command.Connection = connection;
                    connection.Open();
                    using (SqlDataReader datareader = command.ExecuteReader())
                    {
                        while (datareader.Read())
                        {
                            catitem.Add(new SelectListItem
                            {
                                Text = datareader["Symptiomname"].ToString(),
                                Value = datareader["id"].ToString()
                            });
                        }
                    }
                    connection.Close();

                }

            }
            return catitem;
        }
        /// <summary>
        /// Checkup names from tblcheckup with Status '0'. There is no distinct, so duplicate rows
        /// stay. The reader is indexed with "id" while the query selects Id; SqlDataReader's name
        /// lookup falls back to a case-insensitive match, so the column is still found.
        /// </summary>
        List<SelectListItem> bindUsingDataReadervitalsd()
        {
            List<SelectListItem> catitem = new List<SelectListItem>();
            var Connection = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection connection = new SqlConnection(Connection))
            {
                string sqlquery = "select Id, Name from tblcheckup where Status = '0'";
                using (SqlCommand command = new SqlCommand(sqlquery))
                {
                    command.Connection = connection;
                    connection.Open();
                    using (SqlDataReader datareader = command.ExecuteReader())
                    {
                        while (datareader.Read())
                        {
                            catitem.Add(new SelectListItem
                            {
                                Text = datareader["Name"].ToString(),
                                Value = datareader["id"].ToString()
                            });
                        }
                    }
                    connection.Close();

                }

            }
            return catitem;
        }
        /// <summary>
        /// Builds one combined list with lab tests first and radiology entries appended after them,
        /// both read on the same connection object.
        /// </summary>
        List<SelectListItem> bindUsingDataReaderinvestigationdetaisld()
        {
            List<SelectListItem> catitem = new List<SelectListItem>();
            var Connection = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection connection = new SqlConnection(Connection))
            {
                // Each query has its own try with an empty catch. An error in either one is
                // swallowed, and the method returns whatever rows were already added, possibly
                // none.
                try
                {
                    // Tests with status 0 are joined to their tblgroup row, so a test whose
                    // groupid matches no group is left out. Only Name and id reach the item.
                    string sqlquery = " select distinct t.Test_Id as 'id',t.Test_name as 'Name',t1.Groupname,t.remark as 'Rate' from test_master t inner join tblgroup t1 on(t.groupid=t1.id) where t.status=0  group by t1.Groupname,t.Test_name,t.Test_Id,t.remark";
                    using (SqlCommand command = new SqlCommand(sqlquery))
                    {
                        command.Connection = connection;
                        connection.Open();
                        using (SqlDataReader datareader = command.ExecuteReader())
                        {
                            while (datareader.Read())
                            {
                                catitem.Add(new SelectListItem
                                {
                                    Text = datareader["Name"].ToString(),
                                    Value = datareader["id"].ToString()
                                });
                            }
                        }
                        // Closing here lets the radiology query below call Open again on the same
                        // connection.
                        connection.Close();

                    }
                }
                catch
                {
                }
                // adding radiology master

                try
                {
                    // Radiology rows are filtered on Status '1'. The text joins Radiology,
                    // Description and the type name with dashes, e.g. "A", "B" and "C" give
                    // "A-B-C". Values come from tblradiologymaster.Id, so a test id and a
                    // radiology id can be equal in the merged list.
                    string sqlquery = "Select distinct t.Id as 'id',concat(t.Radiology,'-',t.Description,'-',t1.Radiologytypemaster) as 'Name',t.Rate from tblradiologymaster t inner join tblradiologytypemaster t1 on(t.Status1=t1.id) where t.Status='1'";
                    using (SqlCommand command = new SqlCommand(sqlquery))
                    {
                        command.Connection = connection;
                        connection.Open();
                        using (SqlDataReader datareader = command.ExecuteReader())
                        {
                            while (datareader.Read())
                            {
                                catitem.Add(new SelectListItem
                                {
                                    Text = datareader["Name"].ToString(),
                                    Value = datareader["id"].ToString()
                                });
                            }
                        }
                        connection.Close();

                    }
                }
                catch
                {
                }
            }
            return catitem;
        }
        /// <summary>
        /// Advice list from medicinelimit_master with Status '0', using Doctorfind as text and id
        /// as value.
        /// </summary>
        List<SelectListItem> bindUsingDataReaderadvicesdetailsd()
        {
            List<SelectListItem> catitem = new List<SelectListItem>();
            var Connection = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection connection = new SqlConnection(Connection))
            {
                string sqlquery = "select t.id,t.Doctorfind,t.Font from medicinelimit_master t where t.Status='0'";
                using (SqlCommand command = new SqlCommand(sqlquery))
                {
                    command.Connection = connection;
                    connection.Open();
                    using (SqlDataReader datareader = command.ExecuteReader())
                    {
                        while (datareader.Read())
                        {
                            catitem.Add(new SelectListItem
                            {
                                Text = datareader["Doctorfind"].ToString(),
                                Value = datareader["id"].ToString()
                            });
                        }
                    }
                    connection.Close();

                }

            }
            return catitem;
        }
        /// <summary>
        /// Past history list from tblSignificantHistory rows with Status '0', using dignosis as
        /// text.
        /// </summary>
        List<SelectListItem> bindUsingDataReaderPasthistorydetailsd()
        {
            List<SelectListItem> catitem = new List<SelectListItem>();
            var Connection = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection connection = new SqlConnection(Connection))
            {

                string sqlquery = "select id,dignosis from tblSignificantHistory where Status='0'";
                using (SqlCommand command = new SqlCommand(sqlquery))
                {
                    command.Connection = connection;
                    connection.Open();
                    using (SqlDataReader datareader = command.ExecuteReader())
                    {
                        while (datareader.Read())
                        {
                            catitem.Add(new SelectListItem
                            {
                                Text = datareader["dignosis"].ToString(),
                                Value = datareader["id"].ToString()
                            });
                        }
                    }
                    connection.Close();

                }


            }
            return catitem;
        }
        /// <summary>
        /// Reads tblHospitalization rows with status '0', using dignosis as text and id as value.
        /// </summary>
        List<SelectListItem> bindUsingDataReaderFamilyAllergyhistorydetailsd()
        {
            List<SelectListItem> catitem = new List<SelectListItem>();
            var Connection = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection connection = new SqlConnection(Connection))
            {
                string sqlquery = "select id,dignosis from tblHospitalization where status='0'";
                using (SqlCommand command = new SqlCommand(sqlquery))
                {
                    command.Connection = connection;
                    connection.Open();
                    using (SqlDataReader datareader = command.ExecuteReader())
                    {
                        while (datareader.Read())
                        {
                            catitem.Add(new SelectListItem
                            {
                                Text = datareader["dignosis"].ToString(),
                                Value = datareader["id"].ToString()
                            });
                        }
                    }
                    connection.Close();

                }

            }
            return catitem;
        }
        /// <summary>
        /// Medicine names from medicinemaster with Status '0'. The inner join on Remark =
        /// Feature_Id drops any medicine whose Remark matches no feature row.
        /// </summary>
        List<SelectListItem> bindUsingDataReadermedicinename()
        {
            List<SelectListItem> catitem = new List<SelectListItem>();
            var Connection = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection connection = new SqlConnection(Connection))
            {
                string sqlquery = "select distinct t.id, t.Medicinename as 'Medicinename',t.Remark as 'FID' from medicinemaster t join medicinefeature_master t1 on (t.Remark=t1.Feature_Id)  where t.Status='0'";
                using (SqlCommand command = new SqlCommand(sqlquery))
                {
                    command.Connection = connection;
                    connection.Open();
                    using (SqlDataReader datareader = command.ExecuteReader())
                    {
                        while (datareader.Read())
                        {
                            catitem.Add(new SelectListItem
                            {
                                Text = datareader["Medicinename"].ToString(),
                                Value = datareader["id"].ToString()
                            });
                        }
                    }
                    connection.Close();

                }

            }
            return catitem;
        }
        /// <summary>
        /// Dosage list from tbldosage with status '0', using Dosage as text and id as value.
        /// </summary>
        List<SelectListItem> bindUsingDOSAGEmedicine()
        {
            List<SelectListItem> catitem = new List<SelectListItem>();
            var Connection = _configuration.GetConnectionString("DatabaseConnection");

            using (SqlConnection connection = new SqlConnection(Connection))
            {
                string sqlquery = "select id,Dosage,noofdosage,Status1,Status2,Status3,Status4 from tbldosage where status='0'";
                using (SqlCommand command = new SqlCommand(sqlquery))
                {
                    command.Connection = connection;
                    connection.Open();
                    using (SqlDataReader datareader = command.ExecuteReader())
                    {
                        while (datareader.Read())
                        {
                            catitem.Add(new SelectListItem
                            {
                                Text = datareader["Dosage"].ToString(),
                                Value = datareader["id"].ToString()
                            });
                        }
                    }
                    connection.Close();

                }

            }
            return catitem;
        }

        /// <summary>
        /// Replaces the patient's discharge complaint rows with one row per list entry, each
        /// pointing to a tblsymptionmaster id. It returns success false only when an insert into
        /// tbldischargefinaltablewithdoctorfindinP threw.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertchiefcomplaint([FromBody] List<Priscription> user)
        {

            bool check = false;
            string Patienttreatmentid = "";
            string Patientid = "";
            string userid = "";

            // The ids come from the first entry only. An empty list makes user[0] throw, which is
            // caught and leaves the id empty.
            try
            {
                Patienttreatmentid = user[0].treatmentid.ToString();
            }
            catch
            {
            }
            if (Patienttreatmentid == "")
            {
                Patienttreatmentid = "";
            }

            try
            {
                // With an empty list, the delete below runs against an empty patient id, the loop
                // inserts nothing, the transaction commits and the response reports success true.
                Patientid = user[0].Patietnautoid.ToString();
            }
            catch
            {
            }
            if (Patientid == "")
            {
                Patientid = "";
            }

            try
            {
                userid = user[0].doctorid.ToString();
            }
            catch
            {
            }
            if (userid == "")
            {
                userid = "";
            }




            // The using declaration disposes the connection when the method returns, after the
            // transaction has been committed or rolled back.
            var Connection = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(Connection);
            SqlCommand cmd;
            bool insertfailed = false;
            // The earlier rows are deleted and the new ones inserted in one transaction, so a
            // failed insert leaves the earlier complaints in place.
            SqlTransaction tx = null;


            try
            {
                // Deleting first means that sending the same list again replaces the patient's
                // rows instead of duplicating them.
                string sqlvalues = "delete from tbldischargefinaltablewithdoctorfindinP WHERE patientid=@patientid";
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                // Opening the connection and starting the transaction share this try. If either
                // throws, tx stays null, later commands run without a transaction, and the ?.
                // calls at the end do nothing.
                tx = con.BeginTransaction();
                cmd = new SqlCommand(sqlvalues, con, tx);
                cmd.Parameters.AddWithValue("@patientid", Patientid);
                cmd.ExecuteNonQuery();





            }
            catch
            {
            }
            // Each entry is handled on its own. Errors while finding or creating the master row
            // are swallowed and leave symptioid at its current value; only the final insert marks
            // a failure.
            for (int i = 0; i < user.Count; i++)
            {
                string UserInsert = "";
                string symptioncode = "";
                string symptioid = "0";
                string previouscode = "";
                string Chiefcomplaintnamedignosie = "";
                try
                {
                    // Chiefcomplaintnamedignosie keeps the full name with its dash and code, and
                    // serves as the combinerecord key for finding the master row.
                    Chiefcomplaintnamedignosie = user[i].Chiefcomplaintname.ToString();

                }
                catch
                {
                }

                try
                {
                    // The name is split on every dash: "Fever-123" gives name "Fever" and code
                    // "123", while "Pain-left-arm-123" gives "Pain" and "left", because only the
                    // first two pieces are read.
                    string[] substringresult = user[i].Chiefcomplaintname.ToString().Split('-');
                    UserInsert = substringresult[0];
                    previouscode = substringresult.Length > 1 ? substringresult[1] : "";
                }

                catch
                {
                }

                // Without a code, the whole text becomes the symptom name. "Fever-" splits into
                // "Fever" and an empty code, so UserInsert becomes "Fever-".
                if (previouscode == "")
                {
                    try
                    {
                        UserInsert = user[i].Chiefcomplaintname.ToString();


                    }
                    catch
                    {
                    }
                }

                string source = "";

                if (symptioid == "0" || symptioid == "1")
                {
                    source = "N";
                    try
                    {
                        try
                        {
                            // Looks up an active master row by the full combined name before
                            // inserting, so a name already stored reuses its id instead of adding
                            // another row.
                            string checkgettable = "Select id from tblsymptionmaster where combinerecord=@combinerecord   and Status='0' and status2='0'";
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            // Every command passes tx because SqlClient requires a command on a
                            // connection with a pending local transaction to be enlisted in that
                            // transaction.
                            cmd = new SqlCommand(checkgettable, con, tx);
                            cmd.Parameters.AddWithValue("@combinerecord", Chiefcomplaintnamedignosie);
                            DataSet ds1 = new DataSet();
                            SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                            da1.Fill(ds1);
                            if (ds1 == null || ds1.Tables[0].Rows.Count == 0)
                            {

                                try
                                {

                                    // The new master row stores the split name, the code as
                                    // abdmstcode and the full name as combinerecord, with status2
                                    // '0'. Status is not set by this statement.
                                    string codingmedicinesql = "insert into tblsymptionmaster(Symptiomname,status2,abdmstcode,combinerecord) values(@Symptiomname,'0',@abdmstcode,@combinerecord)";


                                    cmd = new SqlCommand(codingmedicinesql, con, tx);
                                    cmd.Parameters.AddWithValue("@Symptiomname", UserInsert);
                                    cmd.Parameters.AddWithValue("@abdmstcode", previouscode);
                                    cmd.Parameters.AddWithValue("@combinerecord", Chiefcomplaintnamedignosie);

                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    cmd.ExecuteNonQuery();
                                    // Closing the connection would end the open transaction, so it
                                    // is closed only when no transaction exists.
                                    if (tx == null) con.Close();



                                }
                                catch
                                {
                                }
                                try
                                {

                                    // The id is read back with the same filter as the first
                                    // lookup. If nothing matches, symptioid keeps "0", and that
                                    // value is what gets stored.
                                    string sqlvaluesgetk = "Select id from tblsymptionmaster where combinerecord=@combinerecord  and Status='0' and status2='0'";
                                    if (con.State == System.Data.ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    cmd = new SqlCommand(sqlvaluesgetk, con, tx);
                                    cmd.Parameters.AddWithValue("@combinerecord", Chiefcomplaintnamedignosie);
                                    DataSet ds2 = new DataSet();
                                    SqlDataAdapter da2 = new SqlDataAdapter(cmd);
                                    da2.Fill(ds2);
                                    if (ds2 != null && ds2.Tables[0].Rows.Count != 0)
                                    {
                                        symptioid = ds2.Tables[0].Rows[0]["id"].ToString();
                                    }
                                }
                                catch
                                {

                                }
                            }

                            else
                            {
                                try
                                {
                                    // A found row supplies its id; if reading that id throws, "1"
                                    // is stored instead.
                                    symptioid = ds1.Tables[0].Rows[0]["id"].ToString();
                                }


                                catch
                                {
                                    symptioid = "1";
                                }
                            }








                        }

                        catch
                        {

                        }


                    }


                    catch
                    {
                    }
                }

                else
                {
                    source = "O";
                    try
                    {
                        string checkgettable = "Select id from tblsymptionmaster where combinerecord=@combinerecord   and Status='0' and status2='0'";
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        cmd = new SqlCommand(checkgettable, con, tx);
                        cmd.Parameters.AddWithValue("@combinerecord", Chiefcomplaintnamedignosie);
                        DataSet ds1 = new DataSet();
                        SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                        da1.Fill(ds1);
                        if (ds1 != null && ds1.Tables[0].Rows.Count != 0)
                        {
                            try
                            {
                                symptioid = ds1.Tables[0].Rows[0]["id"].ToString();
                            }

                            catch
                            {
                                symptioid = "1";
                            }


                        }


                    }
                    catch
                    {
                    }
                }
                try
                {
                    // Writes one discharge row per entry. patientdiagnosis holds the master id as
                    // text, FinancialYear holds the active session converted to a string, and
                    // Status1 holds the current user master id.
                    string sqlvalues = "insert into tbldischargefinaltablewithdoctorfindinP (patientdiagnosis,patientid,FinancialYear,Status1) values(@patientdiagnosis,@patientid,@FinancialYear,@Status1)";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    cmd = new SqlCommand(sqlvalues, con, tx);
                    cmd.Parameters.AddWithValue("@patientdiagnosis", symptioid);
                    cmd.Parameters.AddWithValue("@patientid", Patientid);
                    cmd.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                    cmd.Parameters.AddWithValue("@Status1", Global.usermasterid.ToString());
                    cmd.ExecuteNonQuery();

                }
                catch
                {
                    // The loop goes on after a failure so that every entry is still attempted, but
                    // this flag makes the whole batch roll back.
                    insertfailed = true;
                }
            }
            // A rollback also undoes any tblsymptionmaster rows the loop added, together with the
            // other inserts. With no transaction, neither call runs and every statement that
            // succeeded stays.
            if (insertfailed) tx?.Rollback(); else tx?.Commit();
            check = !insertfailed;
            // The response body is a single object whose success field mirrors the commit
            // decision.
            return Json(new { success = check });



        }

    }
}
