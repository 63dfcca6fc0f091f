/*
 * Two POST actions save an outpatient visit's prescription and follow-up details; each reads the
 * patient, doctor and treatment ids from the first posted row. Insertmedicinedetailsworking runs
 * inside a TransactionScope. It deletes the patient's existing medicine lines, then for each
 * posted row resolves or creates master entries for the medicine and its way of use, and writes
 * one detail row and one pharmacy request row. It commits only if none of the steps that clear its
 * saved flag failed. Insertremarkandnextappointment has no transaction and swallows every failure.
 * It upserts the visit row in tblopdtable with the remark and next-appointment range, marks the
 * reception detail with Status '2', and, when Global.thischangestatusforadbmsendornot is "1",
 * stores report bytes and seeds prescription-record rows. Both methods share one connection per
 * request, closing and reopening it between commands, and use Global.Activesession as the
 * financial year on every keyed read and write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;
using System.Collections.Immutable;
using System.Reflection.Metadata.Ecma335;

using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

using System.Security.Claims;


namespace WebApplication1.Controllers
{
    public partial class OPDPriscriptionController : Controller
    {
        /// <summary>
        /// Receives the full prescription as a list, one element per medicine line, and replaces
        /// whatever lines the patient already had. The response is JSON {Message}, true only when
        /// the transaction was committed.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertmedicinedetailsworking([FromBody] List<Priscription> user)
        {
            Boolean Message = false;
            // Today's date as yyyy-MM-dd. The short date string is parsed back with the current
            // culture, so only the date part survives the round trip.
            var strdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            // Current time in 12-hour form with an AM/PM marker, for example "03:45 PM". It is
            // stored as text in the request table's time column.
            var strtime12hours = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            var treatmentid = "";
            var Patietnautoid = "";
            var doctorid = "";
            // The header ids come only from element 0. If the list is empty or a property is null,
            // the exception is swallowed and the id stays an empty string, which is then bound
            // as-is in every later query.
            try
            {
                treatmentid = user[0].treatmentid.ToString();
            }
            catch { }

            if (treatmentid == "")
            {
                treatmentid = "";
            } 
            try
            {
                Patietnautoid = user[0].Patietnautoid.ToString();
            }
            catch { }

            if (Patietnautoid == "")
            {
                Patietnautoid = "";
            }
            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch { }

            if (doctorid == "")
            {
                doctorid = "";
            }          
            // The scope is created before the connection, so when con.Open runs the connection
            // enlists in this ambient ReadCommitted transaction. With AsyncFlowOption.Enabled the
            // transaction stays ambient across awaits. Because disposal runs in reverse
            // declaration order, the connection is disposed first and the scope last, which rolls
            // back unless Complete was called.
            string Connectionstr = _configuration.GetConnectionString("DatabaseConnection");
            Boolean saved = true;
            using var scope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required, new System.Transactions.TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted }, System.Transactions.TransactionScopeAsyncFlowOption.Enabled);
            using SqlConnection con = new SqlConnection(Connectionstr);

            // A single command variable is reassigned for every statement in the method. Each new
            // SqlCommand gets its own parameters, so nothing carries over between statements.
            SqlCommand oda;

            // The two deletes clear this patient's previous medicine details and pharmacy
            // requests, so the posted list fully replaces them rather than adding to them. Their
            // failures are swallowed and do not clear saved. Both deletes key on Patietnautoid, as
            // Recptid in one table and Patientid in the other.
            try
            {
                
                string qu = "delete from tblreceptionmedicineopddetails where Recptid=@Recptid ";
                oda = new SqlCommand(qu, con);
                oda.Parameters.AddWithValue("@Recptid", Patietnautoid);
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                oda.ExecuteNonQuery();
            }
            catch { }
            try
            {
                
                string qu = "delete from tblsendmedicinerequestforopd where Patientid=@Patientid ";
                oda = new SqlCommand(qu, con);
                oda.Parameters.AddWithValue("@Patientid", Patietnautoid);
                if (con.State == System.Data.ConnectionState.Closed)
                {
                    con.Open();
                }
                oda.ExecuteNonQuery();
            }
            catch { }

            

            // Each posted row becomes exactly one tblreceptionmedicineopddetails row and one
            // tblsendmedicinerequestforopd row, whether or not the medicine and feature lookups
            // succeed.
            for (int i = 0; i < user.Count; i++)
            {
                // The default is "1", so a row whose Chiefcomplaintname2 is missing falls into the
                // medicine lookup below, the same as an explicit "0" or "1".
                string medicinename = "1";
                string status3 = "1";
                string status1 = "";
                string scname = "";
                string combinecode = "";
                string newtime = "";
                try
                {
                    // newtime holds the complete medicine text. It is used as the combinerecord
                    // key for both the medicinemaster lookup and the insert.
                    newtime = user[i].Chiefcomplaintname.ToString();
                }
                catch { }

                try
                {
                    // The pattern matches only the last hyphen, because the lookahead requires no
                    // further hyphen before the end. For example, "Syrup A-500-XY1" splits into
                    // "Syrup A-500" and "XY1". Text with no hyphen gives a single part, so
                    // combinecode stays empty.
                    string[] parts = System.Text.RegularExpressions.Regex.Split(user[i].Chiefcomplaintname.ToString(), "-(?=[^-]*$)");
                    status1 = parts[0];
                    combinecode = parts.Length > 1 ? parts[1] : "";
                }
                catch { }
                // Without a code part, the name used for a new medicinemaster row is the whole
                // text.
                if (combinecode == "")
                {
                    try
                    {
                        status1 = user[i].Chiefcomplaintname.ToString();
                    }
                    catch { }
                }
                try
                {
                    medicinename = user[i].Chiefcomplaintname2.ToString();
                }
                catch { }
                string reasonduration = "";
                try
                {
                    reasonduration = user[i].resioncodedurationwi1.ToString();
                }
                catch { }


                


                // The medicine id is resolved from medicinemaster only when the client sent the
                // placeholder "0" or "1". Any other value of Chiefcomplaintname2 is taken as the
                // medicine id and written unchanged.
                if (medicinename == "0" || medicinename == "1")
                {
                    try
                    {
                       
                        string medicinenotfound = "";
                        try
                        {
                            // The match is on the full text stored in combinerecord, not on
                            // Medicinename, and only rows with Status '0' count.
                            string q1 = "select Id,Medicinename from medicinemaster where Status='0' and combinerecord=@combinerecord";
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            oda = new SqlCommand(q1, con);
                            oda.Parameters.AddWithValue("@combinerecord", newtime.ToString());
                            DataSet dt1 = new DataSet();
                            SqlDataAdapter adk = new SqlDataAdapter(oda);
                            adk.Fill(dt1);
                            if ((dt1 == null) || (dt1.Tables[0].Rows.Count == 0))
                            {
                                medicinenotfound = "N";
                            }
                            else
                            {
                                // The first matching row wins if several share the same
                                // combinerecord.
                                medicinename = dt1.Tables[0].Rows[0]["id"].ToString();
                            }
                        }
                        catch
                        {
                            // A failed lookup leaves medicinenotfound empty, so no insert is
                            // attempted. It also clears saved, so the whole transaction is rolled
                            // back.
                            saved = false;
                        }
                        if (medicinenotfound == "N")
                        {
                            try
                            {

                                // The new medicine stores the part before the last hyphen as
                                // Medicinename, the part after it as abdmstcode, and the full text
                                // as combinerecord. The insert does not set Status, so the
                                // re-select below finds the row only if its stored Status is '0'.
                                string q = "insert into medicinemaster (Medicinename,Status1,Status2,Status3,Status4,Status6,Status7,abdmstcode,combinerecord) values(@Medicinename,'1','1','1','1','1','1',@abdmstcode,@combinerecord)";
                                oda = new SqlCommand(q, con);
                                oda.Parameters.AddWithValue("@Medicinename", status1.ToString());
                                oda.Parameters.AddWithValue("@abdmstcode", combinecode);
                                oda.Parameters.AddWithValue("@combinerecord", newtime);
                                if (con.State == System.Data.ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                oda.ExecuteNonQuery();
                                con.Close();
                            }
                            catch { saved = false; }
                            try
                            {
                                
                                string q1 = "select Id,Medicinename from medicinemaster where Status='0' and combinerecord=@combinerecord";
                                if (con.State == System.Data.ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                oda = new SqlCommand(q1, con);
                                oda.Parameters.AddWithValue("@combinerecord", newtime.ToString());
                                DataSet dt1 = new DataSet();
                                SqlDataAdapter adk = new SqlDataAdapter(oda);
                                adk.Fill(dt1);
                                // If the re-select still finds nothing, medicinename keeps the
                                // placeholder "0" or "1", and that value is written as the
                                // medicine id.
                                if ((dt1 != null) && (dt1.Tables[0].Rows.Count > 0))
                                {
                                    medicinename = dt1.Tables[0].Rows[0]["id"].ToString();
                                }
                            }
                            catch { saved = false; }
                        }
                    }
                    catch { }
                }
                try
                {   
                    // scname is written to three places: Disageid and Status7 of the detail row,
                    // and combinefields of the request row.
                    scname = user[i].Chiefcomplaintnameid2.ToString();
                }
                catch { }                               
                try
                {
                    // status3 defaults to "1" when Chiefcomplaintnameid is absent. It is written
                    // to Status3 of the detail row and to both Status2 and Status7 of the request
                    // row.
                    status3 = user[i].Chiefcomplaintnameid.ToString();
                }
                catch { }
                string counnt = "";
                try
                {
                    // counnt goes to field3 in the detail row and to Status5 in the request row.
                    counnt = user[i].Chiefcomplaintname1.ToString();
                }
                catch { }
                string wayofuse = "";
                try
                {
                    wayofuse = user[i].Chiefcomplaintnameid1.ToString();
                }
                catch
                {

                }
                string wayofuse1 = "";
                // Converts the way-of-use text into a Feature_Id, creating the feature the first
                // time a name is seen. No failure in this block clears saved. If everything fails,
                // wayofuse1 stays empty. It becomes "1" only when a matching row is found but its
                // Feature_Id cannot be read.
                try
                {
                    string q1 = "select Feature_Id,Feature_name from medicinefeature_master where Status='0' and Feature_name=@Feature_name";
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    oda = new SqlCommand(q1, con);
                    oda.Parameters.AddWithValue("@Feature_name", wayofuse);
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adk = new SqlDataAdapter(oda);
                    adk.Fill(dt1);
                    if ((dt1 == null) || (dt1.Tables[0].Rows.Count == 0))
                    {

                        try
                        {
                            // Only Feature_name is inserted. As with medicines, the re-select
                            // finds the new feature only if its Status ends up as '0'.
                            string q = "insert into medicinefeature_master (Feature_name) values(@Feature_name)";
                            oda = new SqlCommand(q, con);
                            oda.Parameters.AddWithValue("@Feature_name", wayofuse);
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            oda.ExecuteNonQuery();
                            con.Close();
                           
                        }
                        catch { }
                        try
                        {
                            
                            string q2 = "select Feature_Id,Feature_name from medicinefeature_master where Status='0' and Feature_name=@Feature_name";
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            oda = new SqlCommand(q2, con);
                            oda.Parameters.AddWithValue("@Feature_name", wayofuse);
                            DataSet dt12 = new DataSet();
                            SqlDataAdapter adk12 = new SqlDataAdapter(oda);
                            adk12.Fill(dt12);
                            if ((dt12 != null) && (dt12.Tables[0].Rows.Count > 0))
                            {

                                wayofuse1 = dt12.Tables[0].Rows[0]["Feature_Id"].ToString();
                            }
                        }
                        catch { }


                    }
                    else
                    {
                        try
                        {

                            wayofuse1 = dt1.Tables[0].Rows[0]["Feature_Id"].ToString();
                        }
                        catch
                        {
                            wayofuse1 = "1";
                        }
                    }
                  
                }
                catch { }
                
                // The dosage id written to Disageid is the same value as scname.
                string oldtime = scname;
                // The four timing slots and anytime are always written as "0", and pharmacy is
                // always "1". Per-slot timing is therefore not taken from the posted rows.
                string morning = "0";
                string after = "0";
                string evening = "0";
                string night = "0";
                string anytime = "0";
                string pharmacy = "1";
                try
                {
                    
                    // The type column is fixed to 'OPD'. Concatenating Global.Activesession and
                    // Global.usermasterid with "" turns a null into an empty string rather than a
                    // DBNull parameter.
                    string q = "insert into tblreceptionmedicineopddetails (Recptid,medicineid,Disageid,Morning,Afternoon,Evening,Night,Anytime,Date,wayofuse,doctorid,FinancialYear,type,field3,Status1,Status3,Status7,Status6,a20newrecord5) values(@Recptid,@medicineid,@Disageid,@Morning,@Afternoon,@Evening,@Night,@Anytime,@Date,@wayofuse,@doctorid,@FinancialYear,'OPD',@field3,@Status1,@Status3,@Status7,@Status6,@a20newrecord5)";
                    oda = new SqlCommand(q, con);
                    oda.Parameters.AddWithValue("@Recptid", Patietnautoid);
                    oda.Parameters.AddWithValue("@medicineid", medicinename);
                    oda.Parameters.AddWithValue("@Disageid", oldtime);
                    oda.Parameters.AddWithValue("@Morning", morning);
                    oda.Parameters.AddWithValue("@Afternoon", after);
                    oda.Parameters.AddWithValue("@Evening", evening);
                    oda.Parameters.AddWithValue("@Night", night);
                    oda.Parameters.AddWithValue("@Anytime", anytime);
                    oda.Parameters.AddWithValue("@Date", strdate);
                    oda.Parameters.AddWithValue("@wayofuse", wayofuse1);
                    oda.Parameters.AddWithValue("@doctorid", doctorid);
                    oda.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                    oda.Parameters.AddWithValue("@field3", counnt);
                    oda.Parameters.AddWithValue("@Status1", Global.usermasterid + "");
                    oda.Parameters.AddWithValue("@Status3", status3);
                    oda.Parameters.AddWithValue("@Status7", scname);
                    oda.Parameters.AddWithValue("@Status6", pharmacy);
                    oda.Parameters.AddWithValue("@a20newrecord5", reasonduration);
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    oda.ExecuteNonQuery();
                    con.Close();

                }
                catch { saved = false; }
                    try
                {
                    
                        // At this point medicinename holds the resolved medicine id, so the
                        // request row's MedicineName column receives an id, not a name. Status1,
                        // Status3 and MedicineQuantity are fixed to '1'.
                        String dwstr1 = "insert into tblsendmedicinerequestforopd (MedicineName,Doctorname,combinefields,Patientid,FinancialYear,Status2,Status5,Status7,Date,Status1,Status6,Status3,time,MedicineQuantity) values(@MedicineName,@Doctorname,@combinefields,@Patientid,@FinancialYear,@Status2,@Status5,@Status7,@Date,'1',@Status6,'1',@time,'1')";
                        oda = new SqlCommand(dwstr1, con);
                        oda.Parameters.AddWithValue("@MedicineName", medicinename);
                        oda.Parameters.AddWithValue("@Doctorname", doctorid);
                        oda.Parameters.AddWithValue("@combinefields", oldtime);
                        oda.Parameters.AddWithValue("@Patientid", Patietnautoid);
                        oda.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                        oda.Parameters.AddWithValue("@Status2", status3.ToString());
                        oda.Parameters.AddWithValue("@Status5", counnt);
                        oda.Parameters.AddWithValue("@Status7", status3.ToString());
                        oda.Parameters.AddWithValue("@Date", strdate);
                        oda.Parameters.AddWithValue("@Status6", pharmacy);
                        oda.Parameters.AddWithValue("@time", strtime12hours);
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        oda.ExecuteNonQuery();
                        con.Close();
               
                }
                catch { saved = false; }
            }

            // Commit happens only when every step that clears saved succeeded: the medicine lookup
            // and insert and the two per-row inserts. Without Complete, disposing the scope undoes
            // the deletes as well as the inserts.
            if (saved)
            {
                scope.Complete();
            }
            Message = saved;

            return Json(new
            {
                Message
            });


        }




        /// <summary>
        /// Saves the visit remark and next-appointment window from the first posted row and closes
        /// the reception entry. When the Global flag is "1", it also stores generated report bytes
        /// and seeds prescription-record rows. Every step is independent and swallows its own
        /// errors, and the action always answers {Message: true}.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> Insertremarkandnextappointment([FromBody] List<Priscription> user)
        {
            Boolean Message = false;
            var strdate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();
            var strtime12hours = string.Format("{0:hh:mm tt}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
            var treatmentid = "";
            var Patietnautoid = "";
            var doctorid = "";
            try
            {
                treatmentid = user[0].treatmentid.ToString();
            }
            catch { }

            if (treatmentid == "")
            {
                treatmentid  = "";
            } 
            try
            {
                Patietnautoid = user[0].Patietnautoid.ToString();
            }
            catch { }

            if (Patietnautoid == "")
            {
                Patietnautoid = "";
            }
            try
            {
                doctorid = user[0].doctorid.ToString();
            }
            catch { }

            if (doctorid == "")
            {
                doctorid = "";
            }
            string Connectionstr = _configuration.GetConnectionString("DatabaseConnection");
            using SqlConnection con = new SqlConnection(Connectionstr);
            SqlCommand oda;
            string remark = "";
            try
            {
                // The remark comes from Chiefcomplaintnameid and is stored in tblopdtable's
                // Address column.
                remark = user[0].Chiefcomplaintnameid.ToString();
            }
            catch { }
            if (remark == "")
            {
                remark = "";
            }
            string remark1 = "";
            string nextappdate = "";
            string nexttodate = "";
            string datetimeopdnextappointment = "";
            string datetimeopdnextappointment1 = "";
         
            System.DateTime nextfromtimes = System.DateTime.MinValue;
            System.DateTime nexttotimes = System.DateTime.MinValue;
            // Chiefcomplaintname is expected as "MM/dd/yyyy hh:mm tt - MM/dd/yyyy hh:mm tt".
            // Splitting on every hyphen takes the first two parts as the start and end of the
            // window. Each part is parsed with the invariant culture and reformatted as
            // "yyyy-MM-dd hh:mm tt" for status5 and status6. Missing parts or a different format
            // throw here and leave the later values empty.
            try
            {
                string zone = user[0].Chiefcomplaintname.ToString();
                string[] parts = zone.Split('-');
                nextappdate = parts[0].Trim();
                nexttodate = parts[1].Trim();
                 nextfromtimes = DateTime.ParseExact(nextappdate, "MM/dd/yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                 nexttotimes = DateTime.ParseExact(nexttodate, "MM/dd/yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                datetimeopdnextappointment=nextfromtimes.ToString("yyyy-MM-dd hh:mm tt");
                datetimeopdnextappointment1 = nexttotimes.ToString("yyyy-MM-dd hh:mm tt");
            }
            catch { }

            try
            {
                string testdate4 = "";
                // When there was no second part, the whole text is parsed as a single date using
                // the current culture. Otherwise the start of the window gives the day. Either
                // way, remark1 becomes the next-appointment day as yyyy-MM-dd, or stays empty.
                if (nexttodate == "")
                {
                    try
                    {
                        
                        testdate4 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(user[0].Chiefcomplaintname.ToString())).ToString();
                    }
                    catch { }

                }
                else
                {

                    testdate4 = nextfromtimes.ToString("yyyy-MM-dd");
                }
                remark1 = testdate4.ToString();


            }
            catch { }
            if (remark1 == "")
            {
                remark1 = "";
            }
            {
                try
                {
                    // One tblopdtable row per patient and financial year. It is inserted with
                    // Patientname 'Self' when absent, or updated with today as Finaldate when
                    // present. Both paths store the remark and the formatted window.
                    String q = "select Patientid from tblopdtable where   Patientid=@Patientid and FinancialYear=@FinancialYear";

                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    oda = new SqlCommand(q, con);
                    oda.Parameters.AddWithValue("@Patientid", Patietnautoid);
                    oda.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                    DataSet dt = new DataSet();
                    SqlDataAdapter ad = new SqlDataAdapter(oda);
                    ad.Fill(dt);
                    if ((dt == null) || (dt.Tables[0].Rows.Count == 0))
                    {
                        try
                        {
                            String otww = "insert into tblopdtable(Patientid, Currenttime, FinancialYear, Patientname, Status1, Address,status5,status6) values(@Patientid, @Currenttime, @FinancialYear, 'Self', '1', @Address,@status5,@status6)";
                            oda = new SqlCommand(otww, con);
                            oda.Parameters.AddWithValue("@Patientid", Patietnautoid);
                            oda.Parameters.AddWithValue("@Currenttime", strdate);
                            oda.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                            oda.Parameters.AddWithValue("@Address", remark.ToString());
                            oda.Parameters.AddWithValue("@status5", datetimeopdnextappointment);
                            oda.Parameters.AddWithValue("@status6", datetimeopdnextappointment1);
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            oda.ExecuteNonQuery();
                            con.Close();
                        }
                        catch
                        {

                        }

                    }
                    else
                    {
                        try
                        {
                            String fds = "update tblopdtable set status5=@status5,status6=@status6,Finaldate = @Finaldate, Status = '1',Address=@Address Where Patientid = @Patientid and FinancialYear = @FinancialYear";
                            oda = new SqlCommand(fds, con);
                            oda.Parameters.AddWithValue("@status5", datetimeopdnextappointment);
                            oda.Parameters.AddWithValue("@status6", datetimeopdnextappointment1);
                            oda.Parameters.AddWithValue("@Finaldate", strdate);
                            oda.Parameters.AddWithValue("@Address", remark);
                            oda.Parameters.AddWithValue("@Patientid", Patietnautoid);
                            oda.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            oda.ExecuteNonQuery();
                            con.Close();
                       
                        }
                        catch
                        {

                        }

                    }
                }
                catch
                {
                }
                // Runs only when a next-appointment day exists and differs from today. It
                // overwrites Finaldate with that day, so after this block Finaldate holds the next
                // visit rather than today.
                if (!((remark1 == "") || (strdate == remark1)))
                {
                    String opdchangetype = "update tblopdtable set status5=@status5,status6=@status6, Finaldate = @Finaldate, Status = '1',Address=@Address Where Patientid = @Patientid and FinancialYear = @FinancialYear";
                    try
                    {

                        oda = new SqlCommand(opdchangetype, con);
                        oda.Parameters.AddWithValue("@status5", datetimeopdnextappointment);
                        oda.Parameters.AddWithValue("@status6", datetimeopdnextappointment1);
                        oda.Parameters.AddWithValue("@Finaldate", remark1);
                        oda.Parameters.AddWithValue("@Address", remark);
                        oda.Parameters.AddWithValue("@Patientid", Patietnautoid);
                        oda.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }
                        oda.ExecuteNonQuery();
                        // The printed prescription reads the next appointment from zzzzzzzzzsendopdsms.
                        oda = new SqlCommand("delete from zzzzzzzzzsendopdsms where patientid=@patientid; insert into zzzzzzzzzsendopdsms (patientid,date1,doctorid,departmen,doctorname) values(@patientid,@date1,@doctorid,@departmen,'')", con);
                        oda.Parameters.AddWithValue("@patientid", Patietnautoid);
                        oda.Parameters.AddWithValue("@date1", remark1);
                        oda.Parameters.AddWithValue("@doctorid", doctorid);
                        oda.Parameters.AddWithValue("@departmen", treatmentid);
                        oda.ExecuteNonQuery();
                        con.Close();
                    }
                    catch
                    {

                    }
                }

            }
            try
            {
                // Marks the reception detail whose rep_detailid equals the patient id with Status
                // '2' for the active financial year. This runs whether or not the earlier steps
                // succeeded.
                string Customr1 = "Update tblreception_detail set Status='2' where rep_detailid=@rep_detailid and FinancialYear=@FinancialYear";
                oda = new SqlCommand(Customr1, con);
                oda.Parameters.AddWithValue("@rep_detailid", Patietnautoid);
                oda.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                oda.ExecuteNonQuery();
                con.Close();
            }
            catch
            {

            }
            // Everything in this block depends on Global.thischangestatusforadbmsendornot being
            // "1". Otherwise the action ends after the status update.
            if (Global.thischangestatusforadbmsendornot == "1")
            {
                string pactindnumber = "";
                try
                {
                    // The aliases pancard and voteridcard are the abhanumber and abhaaddress
                    // columns. Only entries whose remark is 'OPD' are read. The 20newrecord5 value
                    // becomes pactindnumber, which keys the prescription-record rows below.
                    string sgstr1 = "select t.abhanumber as 'pancard' ,t.abhaaddress as 'voteridcard',t.[20newrecord5],t.remark from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid) where t.rep_detailid=@rep_detailid and t.remark='OPD' and t.FinancialYear=@FinancialYear";
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    oda = new SqlCommand(sgstr1, con);
                    oda.Parameters.AddWithValue("@rep_detailid", Patietnautoid);
                    oda.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                    DataSet dt1 = new DataSet();
                    SqlDataAdapter adk = new SqlDataAdapter(oda);
                    adk.Fill(dt1);
                    if (dt1 != null && dt1.Tables[0].Rows.Count > 0)

                    {
                        string abhanumberopd = dt1.Tables[0].Rows[0]["pancard"].ToString();
                        string addressopd = dt1.Tables[0].Rows[0]["voteridcard"].ToString();
                        pactindnumber = dt1.Tables[0].Rows[0]["20newrecord5"].ToString();

                        // Reports are built and stored only when the ABHA number or the ABHA
                        // address is non-empty. The record seeding below runs for any matching
                        // reception row.
                        if (abhanumberopd != "" || addressopd != "")
                        {
                            try
                            {
                                OPDPriscriptionreportnewreportsavetime(Patietnautoid);
                            }
                            catch
                            {

                            }
                            try
                            {
                                // Stores whatever pdfbyteforsavetimepdf holds after the call
                                // above, or an empty string if it is null. A failure in the call
                                // does not stop this update.
                                string Customr456 = "Update tblreception_detail set pdfbyte=@pdfbyte where rep_detailid=@rep_detailid and FinancialYear=@FinancialYear";
                                oda = new SqlCommand(Customr456, con);
                                oda.Parameters.AddWithValue("@pdfbyte", pdfbyteforsavetimepdf ?? "");
                                oda.Parameters.AddWithValue("@rep_detailid", Patietnautoid);
                                oda.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                oda.ExecuteNonQuery();
                                con.Close();
                            }
                            catch
                            {

                            }
                            try
                            {
                                OPDconsultantsavetime(Patietnautoid);
                            }
                            catch
                            {

                            }
                            try
                            {
                                OPDwellnesspdfbyteforsavint(Patietnautoid);
                            }
                            catch
                            {

                            }
                            try
                            {
                                // Writes the consultation and wellness report values held after
                                // the two calls above, using empty strings for nulls, onto the
                                // patient's tblopdtable row.
                                string Customr456 = "Update tblopdtable set pdfbyte=@pdfbyte,wellnestpdfbyte=@wellnestpdfbyte where Patientid=@Patientid and FinancialYear=@FinancialYear";
                                oda = new SqlCommand(Customr456, con);
                                oda.Parameters.AddWithValue("@pdfbyte", OPDconsultpdfbyteforsavetimepdf ?? "");
                                oda.Parameters.AddWithValue("@wellnestpdfbyte", OPDwellnexxpdfbyteforsavetimepdf ?? "");
                                oda.Parameters.AddWithValue("@Patientid", Patietnautoid);
                                oda.Parameters.AddWithValue("@FinancialYear", Global.Activesession + "");
                                if (con.State == ConnectionState.Closed)
                                {
                                    con.Open();
                                }
                                oda.ExecuteNonQuery();
                                con.Close();
                            }
                            catch
                            {

                            }
                        }
                        String p1 = "";

                        try
                        {
                            DataSet dt12 = new DataSet();
                            // The existence check covers only the 'Prescription' row. If that row
                            // is present, none of the three rows is inserted again. If it is
                            // absent, all three are attempted, even if some of them already exist.
                            sgstr1 = "select abhanumber from [19abdmpriscriptiondetailsdfi] where patientautoid=@patientautoid and patientmasterid=@patientmasterid and prescriptiontype='Prescription'";
                            if (con.State == ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            oda = new SqlCommand(sgstr1, con);
                            oda.Parameters.AddWithValue("@patientautoid", pactindnumber);
                            oda.Parameters.AddWithValue("@patientmasterid", Patietnautoid);
                            dt12 = new DataSet();
                            SqlDataAdapter adk123 = new SqlDataAdapter(oda);
                            adk123.Fill(dt12);
                            if ((dt12 == null) || (dt12.Tables[0].Rows.Count == 0))
                            {
                                try
                                {
                                    // Each record gets a combined id made from pactindnumber and
                                    // its secondid. For example, "77" gives "77-2" for
                                    // Prescription, "77-3" for OPConsultation and "77-4" for
                                    // WellnessRecord.
                                    p1 = pactindnumber + "-2";
                                    String aa1w = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype,patientautoidcomnile,secondid) values('Prescription',@addressnew,@abhanumber,@patientautoid,@patientmasterid,'1',@patientautoidcomnile,'2')";
                                    oda = new SqlCommand(aa1w, con);
                                    oda.Parameters.AddWithValue("@addressnew", addressopd);
                                    oda.Parameters.AddWithValue("@abhanumber", abhanumberopd);
                                    oda.Parameters.AddWithValue("@patientautoid", pactindnumber);
                                    oda.Parameters.AddWithValue("@patientmasterid", Patietnautoid);
                                    oda.Parameters.AddWithValue("@patientautoidcomnile", p1);
                                    if (con.State == ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    oda.ExecuteNonQuery();
                                    con.Close();
                                }
                                catch
                                {

                                }
                                try
                                {
                                    p1 = pactindnumber + "-3";
                                    String aa1 = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype,patientautoidcomnile,secondid) values('OPConsultation',@addressnew,@abhanumber,@patientautoid,@patientmasterid,'1',@patientautoidcomnile,'3')";
                                    oda = new SqlCommand(aa1, con);
                                    oda.Parameters.AddWithValue("@addressnew", addressopd);
                                    oda.Parameters.AddWithValue("@abhanumber", abhanumberopd);
                                    oda.Parameters.AddWithValue("@patientautoid", pactindnumber);
                                    oda.Parameters.AddWithValue("@patientmasterid", Patietnautoid);
                                    oda.Parameters.AddWithValue("@patientautoidcomnile", p1);
                                    if (con.State == ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    oda.ExecuteNonQuery();
                                    con.Close();
                                }
                                catch
                                {

                                }
                                try
                                {
                                    p1 = pactindnumber + "-4";
                                    String aa1w1 = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype,patientautoidcomnile,secondid) values('WellnessRecord',@addressnew,@abhanumber,@patientautoid,@patientmasterid,'1',@patientautoidcomnile,'4')";
                                    oda = new SqlCommand(aa1w1, con);
                                    oda.Parameters.AddWithValue("@addressnew", addressopd);
                                    oda.Parameters.AddWithValue("@abhanumber", abhanumberopd);
                                    oda.Parameters.AddWithValue("@patientautoid", pactindnumber);
                                    oda.Parameters.AddWithValue("@patientmasterid", Patietnautoid);
                                    oda.Parameters.AddWithValue("@patientautoidcomnile", p1);
                                    if (con.State == ConnectionState.Closed)
                                    {
                                        con.Open();
                                    }
                                    oda.ExecuteNonQuery();
                                    con.Close();
                                }
                                catch
                                {

                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                catch
                {

                }
            }

            // Set unconditionally, so the client cannot tell from the response whether any step
            // failed.
            Message = true;

            return Json(new
            {
                Message
            });


        }

       

    }

}
