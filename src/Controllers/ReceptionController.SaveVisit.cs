/*
 * Registers an outpatient visit from one posted list and writes every related row on a single SQL
 * Server connection. The first list item carries the patient, payer, visit date and payment
 * totals. Every item, the first included, is also one billed service line. The order is fixed:
 * resolve payer names, allocate running numbers, find or create the patient row, insert the visit
 * row and read back its id, then write the payer row and the bill header. Each line item then adds
 * its service, bill detail, visit update and follow-up rows. Almost every step swallows its own
 * exception and keeps its default.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Hl7.Fhir.Specification;
using WebApplication1.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Session;
using static System.Runtime.InteropServices.JavaScript.JSType;
using Microsoft.Data.SqlClient;
using System.Data;
using Exception = System.Exception;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO.Compression;
using System;
using Newtonsoft.Json;
using System.Net.Http;
using System.Security.Policy;

namespace WebApplication1.Controllers
{
    public partial class ReceptionController : Controller
    {
        /// <summary>
        /// Takes a JSON array of Priscription items and returns { Result = change }. Result is true
        /// once at least one line item has finished its core writes. An empty list makes
        /// customers[0] throw inside the outer try, so the method returns false without writing
        /// anything. Fields a step cannot read fall back to the defaults set just before that step.
        /// All work runs on the request thread because the method contains no await.
        /// </summary>
        public async Task<JsonResult> InsertCustomers([FromBody] List<Priscription> customers)
        {
            // Holds numberinglock for the whole call through the scope's using. Concurrent calls
            // in this process therefore cannot interleave the max()+1 reads with the inserts that
            // use those numbers.
            using var numbering = numberinglock.EnterScope();
            int ik;
            bool change = false;
            string uhidprefixr = "";
            try
            {
                // Reading the session is wrapped in a try. A failure leaves the prefix empty, and
                // the next check then replaces it with the global value.
                uhidprefixr = HttpContext.Session.GetString("uhidprifix");
            }
            catch { }
            // The UHID prefix is taken from the session key "uhidprifix" when it holds a value,
            // and from Global.uhidprifix otherwise. Later it is prepended to repid, to up and to
            // detailid to form patient identifiers.
            if (uhidprefixr == "" || uhidprefixr == null)
            {
                uhidprefixr = Global.uhidprifix;
            }
            try
            {
                string zipsa = "N";
                SqlCommand cmd;
                // One connection serves every command below. Each command reopens it when it is
                // found closed, so the two places that call Close mid-loop are harmless to the
                // statements that follow.
                string connectionsstring1 = _configuration.GetConnectionString("DatabaseConnection");
                SqlConnection con1 = new SqlConnection(connectionsstring1);
                // ik stays 0 throughout. Every patient-level and payer-level value is read from
                // the first list item only, while the loop further down walks all items.
                ik = 0;
                string u1 = "N";
                try
                {
                    // u1 becomes "R" for a patient marked as regular, which later skips the
                    // patient lookup and insert. If the property is empty or its ToString throws,
                    // u1 stays "N".
                    if (customers[ik].patienttyperegularorno.ToString() != "")
                    {
                        u1 = customers[ik].patienttyperegularorno.ToString();
                    }
                }
                catch { }
                string selfortpa = "Self";
                string tpa = "General";
                string sraw = "";
                string daw = "";
                string lawaw = "";
                string paydw = "";
                // Each id below follows the same pattern. It starts at "1", is replaced by the
                // posted value, and becomes "0" when that value is an empty string. Worked case: a
                // refrenceId whose ToString throws leaves "1", an empty one gives "0", and "4"
                // stays "4".
                string refrenceid = "1";
                try
                {
                    refrenceid = customers[ik].refrenceId.ToString();
                }
                catch { }
                if (refrenceid == "")
                { refrenceid = "0"; }
                string tpaid = "1";
                try
                {
                    tpaid = customers[ik].patienttypeId.ToString();
                }
                catch { }
                if (tpaid == "") { tpaid = "0"; }
                string company1id = "1";
                try
                {
                    company1id = customers[ik].companynameId.ToString();
                }
                catch { }
                if (company1id == "") { company1id = "0"; }
                string compngcompnay1id = "1";
                try
                {
                    compngcompnay1id = customers[ik].insurancecompanyId.ToString();
                }
                catch { }
                if (compngcompnay1id == "")
                { compngcompnay1id = "0"; }
                // statuscash holds the posted tpanameId. It is later written as the visit's
                // companyid, the payer row's tpaid and the TPA name lookup key.
                string statuscash = "1";
                try
                {
                    statuscash = customers[ik].tpanameId.ToString();
                }
                catch { }
                if (statuscash == "") { statuscash = "0"; }
                // Looks up each posted id in the matching dropdown list by SelectListItem.Value to
                // get its display text. A failed lookup, or a list without a match, leaves the
                // variable null.
                SelectListItem varrefrence = null;
                try
                {
                    varrefrence = drrefrencedropdown().Find(delegate (SelectListItem p)
                    {
                        return p.Value == customers[ik].refrenceId.ToString();
                    });
                }
                catch { }
                SelectListItem varpatienttype = null;
                try
                {
                    varpatienttype = Patienttypedropdown().Find(delegate (SelectListItem p)
                    {
                        return p.Value == customers[ik].patienttypeId.ToString();
                    });
                }
                catch { }
                SelectListItem varcompany = null;
                try
                {
                    varcompany = companynamedropdown().Find(delegate (SelectListItem p)
                    {
                        return p.Value == customers[ik].companynameId.ToString();
                    });
                }
                catch { }
                SelectListItem varinsurnce = null;
                try
                {
                    varinsurnce = insurancecompnaydropdown().Find(delegate (SelectListItem p)
                    {
                        return p.Value == customers[ik].insurancecompanyId.ToString();
                    });
                }
                catch { }
                SelectListItem varpatientstate = null;
                try
                {
                    varpatientstate = tpamasterdropdown().Find(delegate (SelectListItem p)
                    {
                        return p.Value == customers[ik].tpanameId.ToString();
                    });
                }
                catch { }

                // Company and insurance names become empty when the id is "0". Otherwise they take
                // the dropdown text, and that read is wrapped so a null lookup just leaves them
                // empty. If ToString on the id itself throws here, only the outer catch handles it
                // and the method returns false.
                if (!string.IsNullOrEmpty(customers[ik].companynameId.ToString()))
                {
                    if (company1id == "0")
                    {
                        sraw = "";
                    }
                    else
                    {
                        try
                        {
                            sraw = varcompany.Text;
                        }
                        catch { }
                    }
                }
                if (!string.IsNullOrEmpty(customers[ik].insurancecompanyId.ToString()))
                {
                    if (compngcompnay1id == "0")
                    {
                        daw = "";
                    }
                    else
                    {
                        try
                        {
                            daw = varinsurnce.Text;
                        }
                        catch { }
                    }
                }
                // Unlike the two branches above, these reads of .Text are not wrapped. A TPA,
                // reference or patient type id that matches no dropdown entry therefore throws to
                // the outer catch, and the method returns false before any row is written.
                if (!string.IsNullOrEmpty(customers[ik].tpanameId.ToString()))
                {
                    if (statuscash == "0")
                    {
                        lawaw = "";
                    }
                    else
                    {
                        lawaw = varpatientstate.Text;
                    }
                }
                if (!string.IsNullOrEmpty(customers[ik].refrenceId.ToString()))
                {
                    selfortpa = varrefrence.Text;
                }
                if (!string.IsNullOrEmpty(customers[ik].patienttypeId.ToString()))
                {
                    tpa = varpatienttype.Text;
                }
                // paydw picks the payer kind for the payer row. It is "" when the TPA, company and
                // insurance names are all empty. It is "Company" when the TPA name is empty but a
                // company or insurance name is set. It is "TPA" whenever the TPA name is
                // non-empty. Example: sraw "X", daw "", lawaw "" gives "Company".
                if (lawaw == "" && sraw == "" && daw == "")
                {
                    paydw = "";
                }
                else
                if (lawaw == "" && lawaw == "")
                {
                    paydw = "Company";
                }
                else
                {
                    paydw = "TPA";
                }
                // name, tcs and tss hold the first, second and last name. They are stored
                // separately as fname, sname and lname, and are also joined into name1.
                string name = "";
                string tcs = "";
                string tss = "";
                if (!string.IsNullOrEmpty(customers[ik].firstname))
                {
                    name = customers[ik].firstname.ToString();
                }
                if (!string.IsNullOrEmpty(customers[ik].secondname))
                {
                    tcs = customers[ik].secondname.ToString();
                }
                if (!string.IsNullOrEmpty(customers[ik].lastname))
                {
                    tss = customers[ik].lastname.ToString();
                }
                // State, district and pin code are copied for both the new-patient insert and the
                // regular-patient address update.
                string sssfrr = "";
                string ssssc = "";
                string ssstt = "";
                if (!string.IsNullOrEmpty(customers[ik].stateNamekddk))
                {
                    sssfrr = customers[ik].stateNamekddk.ToString();
                }
                if (!string.IsNullOrEmpty(customers[ik].districtNamekddk))
                {
                    ssssc = customers[ik].districtNamekddk.ToString();
                }
                if (!string.IsNullOrEmpty(customers[ik].pinCodekddk))
                {
                    ssstt = customers[ik].pinCodekddk.ToString();
                }
                string name1 = "";
                // name1 is built only when ComPatientName is non-empty, but its text comes from
                // the three name parts rather than from ComPatientName. An empty name1 skips every
                // database step, so Result stays false.
                if (!string.IsNullOrEmpty(customers[ik].ComPatientName))
                {
                    if (tss != "")
                    {
                        if (tcs == "")
                        {
                            // With a last name and no second name, tcs becomes a single space. It
                            // trims away in the join, so name1 is unchanged, but the space is what
                            // gets stored as sname.
                            tcs = " ";
                        }
                    }
                    // Trims the parts, drops empty ones and joins the rest with single spaces.
                    // Example: "A", "", "C" becomes "A C", never "A  C".
                    name1 = string.Join(" ", new[] { name.Trim(), tcs.Trim(), tss.Trim() }.Where(s => s != ""));
                }
                string address = "";
                if (!string.IsNullOrEmpty(customers[ik].ComAddress))
                {
                    address = customers[ik].ComAddress.ToString();
                }
                string phoneno = "";
                if (!string.IsNullOrEmpty(customers[ik].ComPhoneno))
                {
                    phoneno = customers[ik].ComPhoneno.ToString();
                }
                string gender1 = "";
                if (!string.IsNullOrEmpty(customers[ik].Gender))
                {
                    gender1 = customers[ik].Gender.ToString();
                }
                string age = "";
                if (!string.IsNullOrEmpty(customers[ik].PatientAge))
                {
                    age = customers[ik].PatientAge.ToString();
                }
                string email1 = "";
                // email1 holds Comfathername. It is stored and matched as the tblreception remark
                // column, so it is part of the patient identity check below.
                if (!string.IsNullOrEmpty(customers[ik].Comfathername))
                {
                    email1 = customers[ik].Comfathername.ToString();
                }
                string title = "";
                // title holds Documentid and is written to the adharcard column. Likewise adharnp
                // goes to voteridcard and comAdharcardno goes to pancard on the patient row.
                if (!string.IsNullOrEmpty(customers[ik].Documentid))
                {
                    title = customers[ik].Documentid.ToString();
                }
                string cardno = "";
                if (!string.IsNullOrEmpty(customers[ik].comtxtcardnol))
                {
                    cardno = customers[ik].comtxtcardnol.ToString();
                }
                string comtxtpolicyno = "";
                if (!string.IsNullOrEmpty(customers[ik].Comtxtpolicyno))
                {
                    comtxtpolicyno = customers[ik].Comtxtpolicyno.ToString();
                }
                string adharnp = "";
                if (!string.IsNullOrEmpty(customers[ik].ComABHAAdharcardAddress))
                {
                    adharnp = customers[ik].ComABHAAdharcardAddress.ToString();
                }
                string birthdate = "";
                string birthdate12 = "";
                // birthdate is set only when dateofbirthabhanew converts to a DateTime. Otherwise
                // birthdate12 gets a placeholder string and birthdate stays empty, which makes the
                // parse further down fall back to the visit date.
                try
                {
                    birthdate12 = Convert.ToDateTime(customers[ik].dateofbirthabhanew).ToString();
                }
                catch { }
                if (birthdate12 == "")
                {
                    birthdate12 = "0000-00-00";
                }
                else
                {
                    if (!string.IsNullOrEmpty(Convert.ToDateTime(customers[ik].dateofbirthabhanew).ToString()))
                    {
                        birthdate = customers[ik].dateofbirthabhanew.ToString();
                    }
                }
                string comAdharcardno = "";
                if (!string.IsNullOrEmpty(customers[ik].ComAdharcardno))
                {
                    comAdharcardno = customers[ik].ComAdharcardno.ToString();
                }
                string abdm = "";
                if (name1 != "")
                {
                    string drname11 = "";
                    string drname12 = "";

                    try
                    {
                        if (!string.IsNullOrEmpty(customers[ik].currentdinfaldatenew))
                        {
                            drname11 = customers[ik].currentdinfaldatenew.ToString();
                        }
                    }
                    catch { }
                    try
                    {
                        if (!string.IsNullOrEmpty(customers[ik].currentdinfaltimenew))
                        {
                            drname12 = customers[ik].currentdinfaltimenew.ToString();
                        }
                    }
                    catch { }
                    // The posted visit date and time must parse. An empty or malformed value
                    // throws outside any inner try, and the outer catch returns false. fd has the
                    // form yyyy-MM-dd, and fd1 is 12-hour, for example "02:30 PM".
                    string fd = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(drname11)).ToString();
                    string fd1 = string.Format("{0:hh:mm tt}", DateTime.Parse(drname12)).ToString();
                    // Parsing a short time string yields today's date, so these values are the
                    // current year, month and day. Of them, only year12 is read again, as the
                    // fallback birth year.
                    string month = string.Format("{0:yyyy-MM}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string year = string.Format("{0:yyyy}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string day = string.Format("{0:dd}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string year12 = string.Format("{0:yyyy}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string fd2 = "";
                    // fd2 is the birth date stored as checkdate, and abdm is the birth year passed
                    // to LinkContextenct. Without a usable birth date, both fall back to the visit
                    // date and the current year.
                    try
                    {
                        fd2 = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(birthdate)).ToString();
                        abdm = string.Format("{0:yyyy}", DateTime.Parse(birthdate)).ToString();
                    }
                    catch
                    {
                        fd2 = fd;
                        abdm = year12;
                    }
                    // These defaults survive into the inserts whenever a step fails. repid stays
                    // "" and up stays "0" if their lookups never succeed. companyid is never
                    // reassigned, so the payer row always receives "0" for it.
                    string companyid = "0";
                    string receptionstatus1 = "0";
                    string repid = "";
                    string ddz = "";
                    string status2 = "";
                    int detailid = 0;
                    string tokemvalue = "0";
                    int maxid = 0;
                    string up = "0";

                    string zipass = "N";
                    // An empty posted UHID marks a new patient: tokemvalue becomes "0", zipass
                    // stays "N", and the goto skips straight to numbering. A non-empty UHID is
                    // kept in both variables for the split further down.
                    try
                    {
                        if (customers[ik].ComUhidno.ToString() == "")
                        {
                            tokemvalue = "0";
                            zipass = "N";
                            goto gg4;
                        }
                        else
                        {
                            tokemvalue = customers[ik].ComUhidno.ToString();
                            zipass = tokemvalue;
                        }
                    }
                    catch { }
                gg4:
                    try
                    {
                        string calid123 = "";
                        try
                        {

                            // Allocates the OPD/IPD number as the current maximum plus one. The
                            // maximum counts only rows in the active financial year and the user's
                            // department, with mopd '0' and remark other than 'IPD'. Example: a
                            // maximum of 57 gives 58.
                            calid123 = "select max(opdnoipdno) as 'opdnoipdno' from tblreception_detail where FinancialYear=@FinancialYear and Statusdepartment=@Statusdepartment  and mopd='0' and remark!='IPD'";
                            if (con1.State == ConnectionState.Closed) { con1.Open(); }
                            cmd = new SqlCommand(calid123, con1);
                            cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                            cmd.Parameters.AddWithValue("@Statusdepartment", SqlText(Global.userdepartmentassigne));
                            DataSet ss1111 = new DataSet();
                            SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                            da1.Fill(ss1111);
                            // MAX returns one row even for an empty table, holding NULL. The
                            // empty-table case therefore reaches the inner catch, because
                            // Convert.ToInt32 of "" throws, and seeds maxid from Global.Opdnoo.
                            if (ss1111 == null || ss1111.Tables[0].Rows.Count == 0)
                            {
                                maxid = Convert.ToInt32(Global.Opdnoo);
                                goto gg1;
                            }
                            else
                            {
                                try
                                {
                                    maxid = Convert.ToInt32(ss1111.Tables[0].Rows[0]["opdnoipdno"].ToString()) + 1;
                                    goto gg1;
                                }
                                catch
                                {
                                    maxid = Convert.ToInt32(Global.Opdnoo);
                                    goto gg1;
                                }
                            }
                        }
                        catch { }
                    }
                    catch { }
                gg1:

                    try
                    {
                        // For a new patient, the patient number is the maximum goudno over the
                        // whole table plus one, with no year or department filter. If there is
                        // none, it is Global.goudidno. The goto then skips the UHID parsing below.
                        if (tokemvalue == "0" || tokemvalue == "")
                        {
                            try
                            {
                                string calid123 = "select max(goudno) as 'goudno' from tblreception_detail ";
                                if (con1.State == ConnectionState.Closed) { con1.Open(); }
                                cmd = new SqlCommand(calid123, con1);
                                DataSet ss1111 = new DataSet();
                                SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                                da1.Fill(ss1111);
                                if (ss1111 == null || ss1111.Tables[0].Rows.Count == 0)
                                {
                                    detailid = Convert.ToInt32(Global.goudidno);
                                    goto gg2;
                                }
                                else
                                {
                                    zipass = "N";
                                    try
                                    {
                                        detailid = Convert.ToInt32(ss1111.Tables[0].Rows[0]["goudno"].ToString()) + 1;
                                        goto gg2;
                                    }
                                    catch
                                    {
                                        detailid = Convert.ToInt32(Global.goudidno);
                                        goto gg2;
                                    }
                                }

                            }
                            catch
                            {
                                goto gg2;
                            }
                        }

                        // For an existing UHID, the text after the first '-' is taken as the
                        // number. "P-123" gives tokemvalue "123", and "123" with no dash throws on
                        // sr1[1], which leaves aadd1 empty and keeps "123". A non-numeric
                        // remainder falls back to Global.goudidno.
                        string[] sr1 = tokemvalue.Split('-');
                        string aadd1 = "";
                        try
                        {
                            aadd1 = sr1[1];
                            tokemvalue = aadd1;
                        }
                        catch { }
                        if (aadd1 == "")
                        {
                            try
                            {
                                // zipass receives the parsed text, so it is no longer "N". That is
                                // what stops the patient-number update later in the loop for
                                // patients who came with a UHID.
                                zipass = tokemvalue;
                                detailid = Convert.ToInt32(tokemvalue);
                                goto gg2;
                            }
                            catch
                            {
                                detailid = Convert.ToInt32(Global.goudidno);
                                goto gg2;
                            }
                        }
                        else
                        {
                            try
                            {
                                zipass = tokemvalue;
                                detailid = Convert.ToInt32(tokemvalue);
                                goto gg2;
                            }
                            catch
                            {
                                detailid = Convert.ToInt32(Global.goudidno);
                                goto gg2;
                            }
                        }

                    }
                    catch { }
                gg2:
                    try
                    {
                        // ddz is the logged-in user id taken from Global. It is stored as
                        // firstfield, Status1, userid and the user filter for reading back the
                        // bill id.
                        ddz = Global.usermasterid;
                    }
                    catch { }
                    string companyid1 = "";
                    string statuscuh12 = "1";
                    try
                    {
                        // Computes a per-day counter for the department. It reads Status2 of the
                        // latest row on the visit date (highest rep_detailid, remark other than
                        // 'IPD') and adds one. Example: latest Status2 "7" gives "8". No rows, or
                        // an unparsable value, leaves "1".
                        string maxid3 = "select Status2 from tblreception_detail where Currentdate=@Currentdate and remark!='IPD'  and Statusdepartment=@Statusdepartment order by rep_detailid desc";

                        DataSet ss11 = new DataSet();
                        if (con1.State == ConnectionState.Closed) { con1.Open(); }
                        cmd = new SqlCommand(maxid3, con1);
                        cmd.Parameters.AddWithValue("@Currentdate", fd);
                        cmd.Parameters.AddWithValue("@Statusdepartment", SqlText(Global.userdepartmentassigne));
                        SqlDataAdapter da = new SqlDataAdapter(cmd);

                        da.Fill(ss11);
                        if (ss11 == null || ss11.Tables[0].Rows.Count == 0)
                        {
                            statuscuh12 = "1";
                            goto gg3;
                        }
                        else
                        {
                            try
                            {
                                statuscuh12 = (Convert.ToInt32(ss11.Tables[0].Rows[0]["Status2"].ToString()) + 1).ToString();

                                goto gg3;
                            }
                            catch { }
                        }
                    }
                    catch { }
                gg3:
                    if (u1 == "R")
                    {
                        repid = customers[ik].Uhidautoid.ToString();

                        try
                        {
                            string sqlquery = "Update tblreception set address=@address ,state=@state,distincd=@distincd,pincode=@pincode  where repid=@repid ";
                            cmd = new SqlCommand(sqlquery, con1);
                            cmd.Parameters.AddWithValue("@address", address);
                            cmd.Parameters.AddWithValue("@state", sssfrr);
                            cmd.Parameters.AddWithValue("@distincd", ssssc);
                            cmd.Parameters.AddWithValue("@pincode", ssstt);
                            cmd.Parameters.AddWithValue("@repid", repid);
                            if (con1.State == ConnectionState.Closed) { con1.Open(); }
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        goto gg5;
                    }

                    try
                    {
                        // A patient counts as already registered when name, address, phone, age,
                        // remark and sex all match exactly and paymenttype is empty. The highest
                        // matching repid is reused.
                        string sqlquery = "select distinct repid from tblreception where Patientname=@Patientname and address=@address and phno=@phno and patinetage=@patinetage and remark=@remark and paymenttype='' and sex=@sex order by repid desc";
                        if (con1.State == ConnectionState.Closed) { con1.Open(); }
                        cmd = new SqlCommand(sqlquery, con1);
                        cmd.Parameters.AddWithValue("@Patientname", name1);
                        cmd.Parameters.AddWithValue("@address", address);
                        cmd.Parameters.AddWithValue("@phno", phoneno);
                        cmd.Parameters.AddWithValue("@patinetage", age);
                        cmd.Parameters.AddWithValue("@remark", email1);
                        cmd.Parameters.AddWithValue("@sex", gender1);
                        DataSet ss1 = new DataSet();
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ss1);
                        if (ss1 == null || ss1.Tables[0].Rows.Count == 0)
                        {
                            try
                            {
                                // Inserts a new patient with fixed markers ('N', '.', 'card' and
                                // others) plus the posted fields. The photo comes from the session
                                // key "ABDMimageofpatientdetaisd", and SqlText turns a missing
                                // value into "".
                                sqlquery = @"insert into tblreception(Patienttype,Patientname,address,phno,TYPEOFCASE,Status1,patinetage,sex,Currentdate,Time,Previousamountstatus,FinancialYear,fax,remark,paymenttype,Status6,doctorref,checkdate,status5,adharcard,bankacountno,voteridcard,pancard,fname,sname,lname,state,distincd,pincode,photoimage) values('N',@Patientname,@address,@phno,'.',@Status1,@patinetage,@sex,@Currentdate,@Time,'0','1','',@remark,'','','',@checkdate,'',@adharcard,'card',@voteridcard,@pancard,@fname,@sname,@lname,@state,@distincd,@pincode,@photoimage)";
                                cmd = new SqlCommand(sqlquery, con1);
                                cmd.Parameters.AddWithValue("@Patientname", name1);
                                cmd.Parameters.AddWithValue("@address", address);
                                cmd.Parameters.AddWithValue("@phno", phoneno);
                                cmd.Parameters.AddWithValue("@Status1", receptionstatus1);
                                cmd.Parameters.AddWithValue("@patinetage", age);
                                cmd.Parameters.AddWithValue("@sex", gender1);
                                cmd.Parameters.AddWithValue("@Currentdate", fd);
                                cmd.Parameters.AddWithValue("@Time", fd1);
                                cmd.Parameters.AddWithValue("@remark", email1);
                                cmd.Parameters.AddWithValue("@checkdate", fd2);
                                cmd.Parameters.AddWithValue("@adharcard", title);
                                cmd.Parameters.AddWithValue("@voteridcard", adharnp);
                                cmd.Parameters.AddWithValue("@pancard", comAdharcardno);
                                cmd.Parameters.AddWithValue("@fname", name);
                                cmd.Parameters.AddWithValue("@sname", tcs);
                                cmd.Parameters.AddWithValue("@lname", tss);
                                cmd.Parameters.AddWithValue("@state", sssfrr);
                                cmd.Parameters.AddWithValue("@distincd", ssssc);
                                cmd.Parameters.AddWithValue("@pincode", ssstt);
                                cmd.Parameters.AddWithValue("@photoimage", SqlText((HttpContext.Session.GetString("ABDMimageofpatientdetaisd") ?? "")));
                                if (con1.State == ConnectionState.Closed) { con1.Open(); }
                                cmd.ExecuteNonQuery();

                            }
                            catch { }
                            // The new repid is found again by re-running the same match. If the
                            // insert failed and nothing matches, repid stays "" and the visit row
                            // is still inserted with it.
                            sqlquery = "select distinct repid from tblreception where Patientname=@Patientname and address=@address and phno=@phno and patinetage=@patinetage and remark=@remark and paymenttype='' and sex=@sex order by repid desc";
                            if (con1.State == ConnectionState.Closed) { con1.Open(); }
                            cmd = new SqlCommand(sqlquery, con1);
                            cmd.Parameters.AddWithValue("@Patientname", name1);
                            cmd.Parameters.AddWithValue("@address", address);
                            cmd.Parameters.AddWithValue("@phno", phoneno);
                            cmd.Parameters.AddWithValue("@patinetage", age);
                            cmd.Parameters.AddWithValue("@remark", email1);
                            cmd.Parameters.AddWithValue("@sex", gender1);
                            ss1 = new DataSet();
                            da = new SqlDataAdapter(cmd);
                            da.Fill(ss1);
                            if (ss1 == null || ss1.Tables[0].Rows.Count == 0)
                            {
                                goto gg5;
                            }
                            repid = ss1.Tables[0].Rows[0]["repid"].ToString();
                            goto gg5;
                        }
                        else
                        {
                            repid = ss1.Tables[0].Rows[0]["repid"].ToString();
                        }
                    }
                    catch { }
                gg5:

                    status2 = "";
                    try
                    {
                        // The visit row has two shapes, depending on whether an insurance company
                        // id was posted. Without one, paymenttype gets the patient type text. With
                        // one, companyid gets the TPA id, dod gets the insurance id, and
                        // paymenttype is stored empty.
                        if (compngcompnay1id == "" || compngcompnay1id == "0")
                        {
                            status2 = @"insert into tblreception_detail(repid,Patienttype,Currentdate,Time,remark,FinancialYear,Status2,firstfield,totalamount,weight,Status6,opdnoipdno,goudno,Statusn1,Statusdepartment,Statusn3,Statusn4,Statusn5,Statusn6,Statusb1,statusb2,statusanb1,paymenttype,statusanb5,zipsastatus,companysname,insurencecompanyname,tpanamede,[20newrecord],[20newrecord1],abhanumber,abhaaddress) values(@repid,'N',@Currentdate,@Time,'.',@FinancialYear,@Status2,@firstfield,@totalamount,'.','1',@opdnoipdno,@goudno,@Statusn1,@Statusdepartment,'.','.','.','EMP1','.',@statusb2,@statusanb1,@paymenttype,'',@zipsastatus,@companysname,@insurencecompanyname,@tpanamede,'','',@abhanumber, @abhaaddress)";
                        }
                        else
                        {
                            status2 = @"insert into tblreception_detail(repid,Patienttype,Currentdate,Time,remark,FinancialYear,Status2,firstfield,totalamount,weight,Status6,opdnoipdno,goudno,companyid,paymenttype,dod,Statusn1,Statusdepartment,Statusn3,Statusn4,Statusn5,Statusn6,Statusb1,statusb2,statusanb1,statusanb5,zipsastatus,companysname,insurencecompanyname,tpanamede,[20newrecord],[20newrecord1],abhanumber,abhaaddress) values(@repid,'N',@Currentdate,@Time,'.',@FinancialYear,@Status2,@firstfield,@totalamount,'.','1',@opdnoipdno,@goudno,@companyid,@paymenttype,@dod,@Statusn1,@Statusdepartment,'.','.','.','EMP1','.',@statusb2,@statusanb1,'',@zipsastatus,@companysname,@insurencecompanyname,@tpanamede,'','',@abhanumber, @abhaaddress)";
                        }
                        if (con1.State == ConnectionState.Closed) { con1.Open(); }
                        cmd = new SqlCommand(status2, con1);
                        cmd.Parameters.AddWithValue("@repid", repid);
                        cmd.Parameters.AddWithValue("@Currentdate", fd);
                        cmd.Parameters.AddWithValue("@Time", fd1);
                        cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                        cmd.Parameters.AddWithValue("@Status2", statuscuh12);
                        cmd.Parameters.AddWithValue("@firstfield", ddz);
                        // @totalamount carries the reference id and @Statusn1 carries the
                        // reference text. The company, insurance and TPA names are stored next to
                        // their ids.
                        cmd.Parameters.AddWithValue("@totalamount", refrenceid);
                        cmd.Parameters.AddWithValue("@opdnoipdno", maxid.ToString());
                        cmd.Parameters.AddWithValue("@goudno", detailid.ToString());
                        cmd.Parameters.AddWithValue("@companyid", statuscash.ToString());
                        cmd.Parameters.AddWithValue("@paymenttype", tpa.ToString());
                        cmd.Parameters.AddWithValue("@dod", compngcompnay1id);
                        cmd.Parameters.AddWithValue("@Statusn1", selfortpa.ToString());
                        cmd.Parameters.AddWithValue("@Statusdepartment", SqlText(Global.userdepartmentassigne));
                        cmd.Parameters.AddWithValue("@statusb2", cardno.ToString());
                        cmd.Parameters.AddWithValue("@statusanb1", companyid1);
                        cmd.Parameters.AddWithValue("@zipsastatus", zipsa);
                        cmd.Parameters.AddWithValue("@companysname", sraw.ToString());
                        cmd.Parameters.AddWithValue("@insurencecompanyname", daw.ToString());
                        cmd.Parameters.AddWithValue("@tpanamede", lawaw.ToString());
                        cmd.Parameters.AddWithValue("@abhanumber", comAdharcardno);
                        cmd.Parameters.AddWithValue("@abhaaddress", adharnp);
                        cmd.ExecuteNonQuery();
                    }
                    catch { }
                    try
                    {
                        // up becomes the highest rep_detailid for this patient, which is the visit
                        // just inserted while the lock is held. Every later row is keyed by up. If
                        // this read fails, up stays "0".
                        string sss = "select distinct max(rep_detailid)  as 'rep_detailid',max(goudno) as 'goudno' from tblreception_detail where repid=@repid order by  rep_detailid desc ";
                        if (con1.State == ConnectionState.Closed) { con1.Open(); }
                        cmd = new SqlCommand(sss, con1);
                        cmd.Parameters.AddWithValue("@repid", repid);
                        SqlDataAdapter da333 = new SqlDataAdapter(cmd);
                        DataSet ss4 = new DataSet();
                        da333.Fill(ss4);
                        up = ss4.Tables[0].Rows[0]["rep_detailid"].ToString();
                        // Global.THERMALUHID is set to the patient's highest goudno. The value is
                        // process-wide, so it reflects the most recent call.
                        Global.THERMALUHID = ss4.Tables[0].Rows[0]["goudno"].ToString();
                    }
                    catch { }
                    try
                    {
                        string sss2 = "";
                        // The payer row records Cash with zero company, TPA and package ids when
                        // no payer name was resolved. Otherwise it records paydw with the TPA id.
                        // Both shapes carry the card and policy numbers.
                        if (paydw == "")
                        {
                            sss2 = @"insert into tblpatienttypeofaccordingcompnayandtpaopd (companyid,tpaid,packageid,Financilayear,receptionid,Status5,Status3,Status1,Status6,statusn1) values('0','0','0',@Financilayear,@receptionid,'Cash','0',@Status1,@Status6,@statusn1)";
                            if (con1.State == ConnectionState.Closed) { con1.Open(); }
                            cmd = new SqlCommand(sss2, con1);
                            cmd.Parameters.AddWithValue("@Financilayear", SqlText(Global.Activesession));
                            cmd.Parameters.AddWithValue("@receptionid", up);
                            cmd.Parameters.AddWithValue("@Status1", ddz);
                            cmd.Parameters.AddWithValue("@Status6", cardno);
                            cmd.Parameters.AddWithValue("@statusn1", comtxtpolicyno);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            sss2 = @"insert into tblpatienttypeofaccordingcompnayandtpaopd (companyid,tpaid,packageid,Financilayear,receptionid,Status5,Status3,Status1,Status6,statusn1) values(@companyid,@tpaid,'0',@Financilayear,@receptionid,@Status5,'0',@Status1,@Status6,@statusn1)";
                            if (con1.State == ConnectionState.Closed) { con1.Open(); }
                            cmd = new SqlCommand(sss2, con1);
                            cmd.Parameters.AddWithValue("@companyid", companyid);
                            cmd.Parameters.AddWithValue("@tpaid", statuscash.ToString());
                            cmd.Parameters.AddWithValue("@Financilayear", SqlText(Global.Activesession));
                            cmd.Parameters.AddWithValue("@receptionid", up);
                            cmd.Parameters.AddWithValue("@Status5", paydw);
                            cmd.Parameters.AddWithValue("@Status1", ddz);
                            cmd.Parameters.AddWithValue("@Status6", cardno);
                            cmd.Parameters.AddWithValue("@statusn1", comtxtpolicyno);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch { }

                    // The time comes from a short time string, which has no seconds, so the result
                    // always ends in ":00", for example "14:35:00". date is today's date and is
                    // stored as the cheque date.
                    string time = string.Format("{0:HH:mm:ss}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    string date = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortTimeString())).ToString();
                    // currentdatetime23 pairs the posted visit date with the current clock time.
                    // It is used as the bill and bill-detail time.
                    string currentdatetime23 = fd.ToString() + " " + time.ToString();
                    int maxid34 = 0;
                    try
                    {
                        // Allocates the next department bill number within the active session, as
                        // the maximum plus one. The NULL maximum of an empty table throws during
                        // conversion, and the catch below sets 1.
                        string sqlquery5 = "select max(Departmentbillno) as 'Departmentbillno' from tblopdbilling where Statusdepartment=@Statusdepartment and Activesession=@Activesession";

                        DataSet calid5 = new DataSet();
                        if (con1.State == ConnectionState.Closed) { con1.Open(); }
                        cmd = new SqlCommand(sqlquery5, con1);
                        cmd.Parameters.AddWithValue("@Statusdepartment", SqlText(Global.userdepartmentassigne));
                        cmd.Parameters.AddWithValue("@Activesession", SqlText(Global.Activesession));
                        SqlDataAdapter da55 = new SqlDataAdapter(cmd);
                        da55.Fill(calid5);
                        if (calid5 == null || calid5.Tables[0].Rows.Count == 0)
                        {
                            maxid34 = 1;
                            goto gg6;
                        }
                        maxid34 = Convert.ToInt32(calid5.Tables[0].Rows[0]["Departmentbillno"].ToString()) + 1;
                        goto gg6;
                    }
                    catch (Exception e)
                    {
                        maxid34 = 1;
                    }
                gg6:
                    string finalbillgeneartdidd = "0";
                    try
                    {
                        // Reads the bill totals from the first item. A ToString that throws on any
                        // of them, including paymodename, skips the whole bill insert, and
                        // finalbillgeneartdidd stays "0".
                        string asdc = customers[ik].Totaldiscountamount.ToString().Trim();
                        string qwety = customers[ik].Totalbalanceamount.ToString().Trim();
                        string zxvc = customers[ik].Totalamount.ToString().Trim();
                        string anj1234 = customers[ik].Totalreceiveamount2.ToString().Trim();
                        string qaz = customers[ik].Totalreceiveamount.ToString().Trim();
                        string asdfgh = "";
                        if (!string.IsNullOrEmpty(customers[ik].paymodename.ToString()))
                        {
                            asdfgh = customers[ik].paymodename.ToString();
                        }
                        string asdfg = "";
                        try
                        {

                            // Chooses the payment mode from the two received amounts, compared as
                            // exact strings. Both "0" gives Cash. Only the first "0" gives the
                            // posted mode name. Only the second "0" gives Cash. Both non-zero
                            // gives "Cash-" plus the mode name, for example "Cash-Card". "0.00"
                            // does not count as "0".
                            if (qaz == "0" && anj1234 == "0")
                            {
                                asdfg = "Cash";
                            }
                            else
                            if (qaz == "0")
                            {
                                asdfg = asdfgh;
                            }
                            else
                            if (anj1234 == "0")
                            {
                                asdfg = "Cash";
                            }
                            else
                            {
                                asdfg = "Cash-" + asdfgh;
                            }
                        }
                        catch { }
                        string asdfg1 = "0";
                        string asdfg2 = "";
                        string asdfg3 = "";
                        string asdfg4 = "0";
                        string asdfg5 = "0";
                        double tt = 0;
                        try
                        {
                            // tt is the sum of the two received amounts, for example 300 + 200 =
                            // 500. If either value fails to convert, tt stays 0.
                            tt = Convert.ToDouble(qaz) + Convert.ToDouble(anj1234);
                        }
                        catch { }
                        try
                        {

                            // Writes the bill header. patienthid is the visit id up and Status3 is
                            // the patient id repid. Totals, discount, paid amounts and mode go
                            // into the head and status columns, with fixed 'OPD' and 'Cash'
                            // markers.
                            string sqlquery = "insert into tblopdbilling (patienthid,Activesession,toaladvanced,toalreceive,totalbalance,Paymod,bankname,chequedate,chequeno,currentdate,userid,Status4,Status3,Status5,Previousamount,Statusdepartment,Departmentbillno,Discount,time,status112,androidstatus4,head1,head2,head3,head4,head5,head6) values(@patienthid,@Activesession,@toaladvanced,@toalreceive,@totalbalance,@Paymod,@bankname,@chequedate,@chequeno,@currentdate,@userid,@Status4,@Status3,'OPD',@Previousamount,@Statusdepartment,@Departmentbillno,@Discount,@time,'0',@androidstatus4,@head1,'',@head3,'Cash','',@head6)";
                            cmd = new SqlCommand(sqlquery, con1);
                            cmd.Parameters.AddWithValue("@patienthid", up);
                            cmd.Parameters.AddWithValue("@Activesession", SqlText(Global.Activesession));
                            cmd.Parameters.AddWithValue("@toaladvanced", asdfg1.ToString());
                            cmd.Parameters.AddWithValue("@toalreceive", tt.ToString());
                            cmd.Parameters.AddWithValue("@totalbalance", qwety);
                            cmd.Parameters.AddWithValue("@Paymod", asdfg);
                            cmd.Parameters.AddWithValue("@bankname", asdfg2);
                            cmd.Parameters.AddWithValue("@chequedate", date);
                            cmd.Parameters.AddWithValue("@chequeno", asdfg3);
                            cmd.Parameters.AddWithValue("@currentdate", fd);
                            cmd.Parameters.AddWithValue("@userid", ddz);
                            cmd.Parameters.AddWithValue("@Status4", asdfg4);
                            cmd.Parameters.AddWithValue("@Status3", repid);
                            cmd.Parameters.AddWithValue("@Previousamount", asdfg5);
                            cmd.Parameters.AddWithValue("@Statusdepartment", SqlText(Global.userdepartmentassigne));
                            cmd.Parameters.AddWithValue("@Departmentbillno", maxid34.ToString());
                            cmd.Parameters.AddWithValue("@Discount", asdc);
                            cmd.Parameters.AddWithValue("@time", currentdatetime23);
                            cmd.Parameters.AddWithValue("@androidstatus4", zxvc);
                            cmd.Parameters.AddWithValue("@head1", qaz);
                            cmd.Parameters.AddWithValue("@head3", anj1234);
                            cmd.Parameters.AddWithValue("@head6", asdfgh.ToString());
                            if (con1.State == ConnectionState.Closed) { con1.Open(); }
                            cmd.ExecuteNonQuery();
                            try
                            {
                                // The bill id is read back as the highest id for this session and
                                // user, which is the row just inserted while the lock is held.
                                // Every detail line below references it.
                                string asfgh = "select max(id) as 'IDD',max(Departmentbillno)as 'department' from tblopdbilling where  Activesession=@Activesession and userid=@userid";
                                cmd = new SqlCommand(asfgh, con1);
                                cmd.Parameters.AddWithValue("@Activesession", SqlText(Global.Activesession));
                                cmd.Parameters.AddWithValue("@userid", ddz);
                                SqlDataAdapter da22 = new SqlDataAdapter(cmd);
                                DataSet ss2 = new DataSet();
                                da22.Fill(ss2);
                                if (ss2 != null && ss2.Tables[0].Rows.Count != 0)
                                {
                                    finalbillgeneartdidd = Convert.ToInt32(ss2.Tables[0].Rows[0]["IDD"].ToString()).ToString();
                                }
                                goto gg7;

                            }
                            catch
                            {
                                goto gg7;
                            }
                        }
                        catch { }
                    }
                    catch { }
                gg7:

                    string str2345 = "EMP1";
                    // Every item is one billed service, including the first. Departmentfinalname
                    // decides the type code, the head texts and any extra rows. Values set by
                    // earlier items, such as str2345, carry over to later ones.
                    for (int i = 0; i < customers.Count; i++)
                    {

                        // A ToString that throws on any of these fields jumps to the outer catch.
                        // That ends the loop and returns whatever change was at that point.
                        string department12 = customers[i].Departmentfinalname.ToString().Trim();
                        string consultcharges123 = customers[i].Name.ToString().Trim();
                        string quantity = "1";
                        string recievemou12 = customers[i].Rate1.ToString().Trim();
                        string type12345 = "C";
                        string qww = customers[i].testmasterid.ToString();
                        string head1 = "";
                        string head2 = "";
                        string code = "";
                        string codes1 = "";
                        // A Pathology item adds a test row keyed by visit id and test id, with the
                        // current doctor id. It then closes the connection, and later commands
                        // reopen it.
                        if (department12.ToString() == "Pathology")
                        {
                            type12345 = "P";
                            head1 = "Pathology";
                            head2 = consultcharges123;
                            codes1 = "";
                            try
                            {
                                string sqlquery = "insert into tblreceptiontestopddetails (Recptid,testid,Date,doctorid,Time,FinancialYear,type,teststatus) values(@Recptid,@testid,@Date,@doctorid,@Time,@FinancialYear,'OPD','3')";
                                cmd = new SqlCommand(sqlquery, con1);
                                cmd.Parameters.AddWithValue("@Recptid", up);
                                cmd.Parameters.AddWithValue("@testid", qww);
                                cmd.Parameters.AddWithValue("@Date", fd);
                                cmd.Parameters.AddWithValue("@doctorid", str2345);
                                cmd.Parameters.AddWithValue("@Time", fd1);
                                cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                                if(con1.State== ConnectionState.Closed) { con1.Open(); }
                                cmd.ExecuteNonQuery();
                                con1.Close();
                            }
                            catch { }

                        }
                        else if (department12 == "Imaging")
                        {
                            type12345 = "R";
                            head2 = consultcharges123;
                            if (con1.State == ConnectionState.Closed) { con1.Open(); }
                            // An Imaging item looks up the active radiology entry by its name and
                            // the "N" status, and uses the radiology type name as head1. No match
                            // leaves head1 at "0".
                            string sqlquery2 = "Select distinct t.status5 as 'codes', t.Id as 'id',t.Radiology as 'Name',t.Rate,t1.Radiologytypemaster as 'kk' from tblradiologymaster t inner join tblradiologytypemaster t1 on(t.Status1=t1.id) where t.Status='1' and t.Radiology=@Radiology and t.zipsastatus=@zipsastatus";
                            cmd = new SqlCommand(sqlquery2, con1);
                            cmd.Parameters.AddWithValue("@Radiology", consultcharges123);
                            cmd.Parameters.AddWithValue("@zipsastatus", zipsa);
                            SqlDataAdapter ssd1 = new SqlDataAdapter(cmd);
                            DataSet calid2 = new DataSet();
                            ssd1.Fill(calid2);
                            string s123 = "0";
                            try
                            {
                                s123 = calid2.Tables[0].Rows[0]["kk"].ToString();
                            }
                            catch { }
                            head1 = s123;
                            codes1 = "";
                        }
                        else if (department12.ToString() == "Post Charge")
                        {
                            // Post Charge, PhysioTherapy, Day Care and CGHS items only set the
                            // type code and heads. Post Charge uses the item name for both heads.
                            type12345 = "S";
                            head1 = consultcharges123;
                            head2 = consultcharges123;
                            codes1 = "";
                        }
                        else if (department12.ToString() == "PhysioTherapy")
                        {
                            type12345 = "PT";
                            head1 = "PhysioTherapy";
                            head2 = consultcharges123;
                            codes1 = "";
                        }
                        else if (department12.ToString() == "Day Care")
                        {
                            type12345 = "S1";
                            head1 = "Day Care";
                            head2 = consultcharges123;
                            codes1 = "";
                        }
                        else if (department12.ToString() == "CGHS")
                        {
                            type12345 = "OTH";
                            head1 = "CGHS";
                            head2 = consultcharges123;
                            codes1 = "";
                        }
                        else
                        {
                            // Any other department is treated as a consultation, with
                            // Departmentfinalname as the treatment name. The treatment id defaults
                            // to "1" when the lookup finds nothing.
                            type12345 = "C";
                            head1 = "Consultation Charges";
                            head2 = "Consultation Charges";
                            string sresz = "1";
                            string docterid = "";
                            try
                            {
                                string sqlquery1 = "select distinct Id 'ID',Treatmentname 'Name',Description 'Description'  from tbltreatmentmaster where status=0 and  Treatmentname=@Treatmentname  order by Treatmentname";
                                if (con1.State == ConnectionState.Closed) { con1.Open(); }
                                cmd = new SqlCommand(sqlquery1, con1);
                                cmd.Parameters.AddWithValue("@Treatmentname", department12);
                                SqlDataAdapter da1 = new SqlDataAdapter(cmd);
                                DataSet calid1 = new DataSet();
                                da1.Fill(calid1);
                                sresz = calid1.Tables[0].Rows[0]["ID"].ToString();
                            }
                            catch { }
                            try
                            {
                                // Finds the doctor by name among the doctors mapped to the
                                // treatment, using today's weekday timetable. It takes the first
                                // row's doctor id, timetable id and "name-start-end" text. No
                                // match keeps the earlier str2345 and the item's test id.
                                string dayofweek = DateTime.Now.DayOfWeek.ToString();
                                DataSet calid = new DataSet();
                                string hours = string.Format("{0:HH}", DateTime.Parse(DateTime.Now.ToShortTimeString().ToString())).ToString();
                                string sqlquery55222 = "select distinct t.doctorid,t2.doctortimetableid as 'id',t1.Name,concat(t1.Name,'-',t2.starttime,'-',t2.endtime) as 'Name',t2.Status3 as 'Rate',t2.Status4 as 'Revisit',t2.Status1 as 'RegDay',t2.Status7 as 'Emer' from tbltreatmentmapping t inner join  tblteacherreg t1  on (t.doctorid=t1.RegNO) inner join tbldoctortimetable t2  on(t.doctorid=t2.doctorid) where  t1.Name = @Name and t.treatmentid=@treatmentid  and t2.day=@day  and t2.Status2='0' and (t2.Status6=@Status6)";
                                if (con1.State == ConnectionState.Closed) { con1.Open(); }
                                cmd = new SqlCommand(sqlquery55222, con1);
                                cmd.Parameters.AddWithValue("@Name", consultcharges123);
                                cmd.Parameters.AddWithValue("@treatmentid", sresz);
                                cmd.Parameters.AddWithValue("@day", dayofweek);
                                cmd.Parameters.AddWithValue("@Status6", zipsa);
                                SqlDataAdapter da55555 = new SqlDataAdapter(cmd);
                                da55555.Fill(calid);
                                docterid = calid.Tables[0].Rows[0]["doctorid"].ToString();
                                // str2345 starts at "EMP1" and keeps the last consultation doctor
                                // found. Pathology rows and visit updates for later items reuse
                                // that value, so the order of the items affects which doctor id is
                                // written.
                                str2345 = calid.Tables[0].Rows[0]["doctorid"].ToString();
                                qww = calid.Tables[0].Rows[0]["id"].ToString();
                                codes1 = calid.Tables[0].Rows[0]["Name"].ToString();
                            }
                            catch { }
                            // These two consultation rows are not wrapped in a try. A failure here
                            // skips every remaining item through the outer catch, and Result
                            // reflects only the items already finished.
                            string sqlquery = "insert into tblreceptiondetails (Recptid,treatmentid,doctorid,date,FinancialYear,type,Status7) values (@Recptid,@treatmentid,@doctorid,@date,@FinancialYear,'OPD','1')";
                            cmd = new SqlCommand(sqlquery, con1);
                            cmd.Parameters.AddWithValue("@Recptid", up);
                            cmd.Parameters.AddWithValue("@treatmentid", sresz);
                            cmd.Parameters.AddWithValue("@doctorid", str2345);
                            cmd.Parameters.AddWithValue("@date", fd);
                            cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                            if (con1.State == ConnectionState.Closed) { con1.Open(); }
                            cmd.ExecuteNonQuery();
                            sqlquery = "insert into tblreceptiontreatmentdetails (Recptid,treatmentid,doctorid,date,FinancialYear,type,Status7) values (@Recptid,@treatmentid,@doctorid,@date,@FinancialYear,'OPD','1')";
                            cmd = new SqlCommand(sqlquery, con1);
                            cmd.Parameters.AddWithValue("@Recptid", up);
                            cmd.Parameters.AddWithValue("@treatmentid", sresz);
                            cmd.Parameters.AddWithValue("@doctorid", str2345);
                            cmd.Parameters.AddWithValue("@date", fd);
                            cmd.Parameters.AddWithValue("@FinancialYear", SqlText(Global.Activesession));
                            if (con1.State == ConnectionState.Closed) { con1.Open(); }
                            cmd.ExecuteNonQuery();
                        }

                        string refererfdetails1234 = "0";
                        string refererfdetails123 = "0";
                        try

                        {
                            // Writes one bill detail line under the bill id, with quantity "1",
                            // the item rate and the item's heads. For consultations, testid is the
                            // timetable id when a doctor was found.
                            string sqlquery = "insert into tblopdbillingdetails (opdmasteid,patienthid,Activesession,testid,type,currentdate,Status5,userid,Status1,Status2,Status1n,Statusdepartment,time,codes,head1,head2) values(@opdmasteid,@patienthid,@Activesession,@testid,@type,@currentdate,@Status5,@userid,@Status1,@Status2,@Status1n,@Statusdepartment,@time,@codes,@head1,@head2)";

                            cmd = new SqlCommand(sqlquery, con1);
                            cmd.Parameters.AddWithValue("@opdmasteid", finalbillgeneartdidd);
                            cmd.Parameters.AddWithValue("@patienthid", up);
                            cmd.Parameters.AddWithValue("@Activesession", SqlText(Global.Activesession));
                            cmd.Parameters.AddWithValue("@testid", qww);
                            cmd.Parameters.AddWithValue("@type", type12345);
                            cmd.Parameters.AddWithValue("@currentdate", fd);
                            cmd.Parameters.AddWithValue("@Status5", refererfdetails123);
                            cmd.Parameters.AddWithValue("@userid", ddz);
                            cmd.Parameters.AddWithValue("@Status1", refererfdetails1234);
                            cmd.Parameters.AddWithValue("@Status2", quantity);
                            cmd.Parameters.AddWithValue("@Status1n", recievemou12);
                            cmd.Parameters.AddWithValue("@Statusdepartment", SqlText(Global.userdepartmentassigne));
                            cmd.Parameters.AddWithValue("@time", currentdatetime23);
                            cmd.Parameters.AddWithValue("@codes", code);
                            cmd.Parameters.AddWithValue("@head1", head1);
                            cmd.Parameters.AddWithValue("@head2", head2);
                            if (con1.State == ConnectionState.Closed)
                            { con1.Open(); }
                            cmd.ExecuteNonQuery();
                        }
                        catch { }
                        // The visit row is updated for the first item and for every consultation.
                        // A later consultation therefore overwrites the department, doctor and
                        // slot text written by earlier items.
                        if (i == 0 || type12345 == "C")
                        try
                        {
                            // The patient master id is prefix, repid and up joined with no
                            // separator. Example: "H", "12", "340" gives "H12340". It is kept in
                            // Global for use by code outside this method.
                            Global.finalabdpatientmasterid = uhidprefixr + repid + up;
                            string asdzxc = "";
                            // Consultations mark the visit remark as 'OPD'. Other first items mark
                            // it '.'.
                            if (type12345 == "C")
                            {
                                asdzxc = "update tblreception_detail set [20newrecord5]=@newrecord5,ReturnAmount='1', status6=@status6, [20newrecord]=@newrecord ,[20newrecord1]=@newrecord1,remark='OPD',colldate=@colldate,colltime=@colltime where rep_detailid=@rep_detailid";
                            }
                            else
                            {
                                asdzxc = "update tblreception_detail set [20newrecord5]=@newrecord5,ReturnAmount='1', status6=@status6, [20newrecord]=@newrecord ,[20newrecord1]=@newrecord1,remark='.',colldate=@colldate,colltime=@colltime where rep_detailid=@rep_detailid";
                            }
                            cmd = new SqlCommand(asdzxc, con1);
                            cmd.Parameters.AddWithValue("@newrecord5", SqlText(Global.finalabdpatientmasterid));
                            cmd.Parameters.AddWithValue("@status6", str2345.ToString());
                            cmd.Parameters.AddWithValue("@newrecord", department12.ToString());
                            cmd.Parameters.AddWithValue("@newrecord1", codes1);
                            cmd.Parameters.AddWithValue("@colldate", fd.ToString());
                            cmd.Parameters.AddWithValue("@colltime", fd1.ToString());
                            cmd.Parameters.AddWithValue("@rep_detailid", up);
                            if (con1.State == ConnectionState.Closed) { con1.Open(); }
                            cmd.ExecuteNonQuery();
                        }
                        catch { }

                        // A new patient gets a stored number of prefix plus detailid, for example
                        // "H1001". The "is null" condition keeps an existing value, so repeating
                        // this for each item changes nothing after the first write.
                        if (zipass == "N")
                        {
                            string asqn12 = uhidprefixr + detailid.ToString();
                            try
                            {
                                string asdzxcqw12 = "update tblreception set [20newrecord5]=@newrecord5  where repid=@repid and [20newrecord5] is null";
                                cmd = new SqlCommand(asdzxcqw12, con1);
                                cmd.Parameters.AddWithValue("@newrecord5", asqn12);
                                cmd.Parameters.AddWithValue("@repid", repid);
                                if (con1.State == ConnectionState.Closed) { con1.Open(); }
                                cmd.ExecuteNonQuery();
                            }
                            catch { }

                        }

                        // Result becomes true after the first item reaches this point, even if its
                        // guarded inserts failed.
                        change = true;
                        string gender12 = "";
                        // Only "Male" and "Female" are mapped, to "M" and "F". Any other value
                        // passes an empty gender to LinkContextenct.
                        if (gender1 == "Male")
                        {
                            gender12 = "M";
                        }
                        else if (gender1 == "Female")
                        {
                            gender12 = "F";
                        }

                        // This runs for the first item only. If either adharnp or comAdharcardno
                        // is empty, a request is sent for the phone number. Otherwise, when the
                        // global flag is "1", LinkContextenct receives both numbers, the name, the
                        // gender letter and the birth year.
                        if (i == 0 && (adharnp == "" || comAdharcardno == ""))
                        {
                            SendHttpRequestsmsrecord(phoneno);
                        }
                        else
                        {
                            if (i == 0 && Global.thischangestatusforadbmsendornot == "1")
                            {
                                try
                                {

                                    LinkContextenct(comAdharcardno, adharnp, name1, gender12, abdm);
                                }
                                catch { }
                            }
                        }
                        // Each consultation adds an 'Invoice' row keyed by the patient master id
                        // with "-9" appended, for example "H12340-9". The connection is closed
                        // afterwards.
                        if (type12345 == "C")
                        {
                            string finalstatusnumed = "";
                            try
                            {
                                finalstatusnumed = Global.finalabdpatientmasterid + "-9";
                                string sqlquery1 = "insert into [19abdmpriscriptiondetailsdfi] (prescriptiontype,addressnew,abhanumber,patientautoid,patientmasterid,statustype,patientautoidcomnile,secondid) values ('Invoice',@addressnew,@abhanumber,@patientautoid,@patientmasterid,'1',@patientautoidcomnile,'9')";
                                cmd = new SqlCommand(sqlquery1, con1);
                                cmd.Parameters.AddWithValue("@addressnew", adharnp);
                                cmd.Parameters.AddWithValue("@abhanumber", comAdharcardno);
                                cmd.Parameters.AddWithValue("@patientautoid", SqlText(Global.finalabdpatientmasterid));
                                cmd.Parameters.AddWithValue("@patientmasterid", up);
                                cmd.Parameters.AddWithValue("@patientautoidcomnile", finalstatusnumed);
                                if (con1.State == ConnectionState.Closed) { con1.Open(); }
                                cmd.ExecuteNonQuery();
                                con1.Close();
                            }
                            catch { }
                        }
                        // When the session flag "TokenProcessDetailsd" is "1", the matching
                        // callback row is marked done. The match uses adharnp and the session
                        // token. The three session keys are then cleared, so this runs for at most
                        // one item per call.
                        if ((HttpContext.Session.GetString("TokenProcessDetailsd") ?? "") == "1")
                        {
                            try
                            {
                                string asdzxcqw123 = "";
                                asdzxcqw123 = "update tblcallbackprofileshare set status='1' where f2=@f2 and Tokenno=@Tokenno";
                                cmd = new SqlCommand(asdzxcqw123, con1);
                                cmd.Parameters.AddWithValue("@f2", adharnp);
                                cmd.Parameters.AddWithValue("@Tokenno", SqlText(HttpContext.Session.GetString("scaneandsaretokenno") ?? ""));
                                if (con1.State == ConnectionState.Closed) { con1.Open(); }
                                cmd.ExecuteNonQuery();
                                HttpContext.Session.SetString("TokenProcessDetailsd", "");
                                HttpContext.Session.SetString("TokenProcessAbhaddress", "");
                                HttpContext.Session.SetString("scaneandsaretokenno", "");

                            }
                            catch { }
                        }

                    }

                }
            }
            catch { }
            // Every failure inside the method ends here. The client sees only whether at least one
            // item got through, not which steps succeeded.
            return Json(new { Result = change });
        }

        /// <summary>
        /// Turns a possibly null value into a string for a parameter: null becomes "" and anything
        /// else becomes its ToString text. It is applied to Global values and session strings.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString();
        }
    }
}
