/*
 * Builds an immunization record PDF for one patient visit, keyed by data1. A fixed series of SQL
 * queries runs on one connection: patient and ABHA details, treating doctor, facility profile,
 * active session, referral, then billed vaccine lines. Values from each query's first row are
 * copied into locals and concatenated, HTML-encoded, into a single HTML page. That page is passed
 * to HtmltoPDF.ValnelorPDF.GeneratePdfFromHtml, and the bytes go into the
 * pdfbytefepriscriptionrecorfdFinalpdfonle field instead of being returned, so callers read that
 * field after the call. The method also writes Global.logoimagebase64stringfinald and
 * Global.Activesession as side effects.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System;
using System.IO;
using System.Security.Policy;
using Org.BouncyCastle.Asn1.Pkcs;
using System.Linq.Expressions;
using System.Data;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using WebApplication1.Models;
using System.Drawing.Imaging;
using System.Security.AccessControl;
using System.Runtime.CompilerServices;
using System.Drawing.Printing;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Hosting;

namespace WebApplication1.Controllers
{
	public partial class UploadController : Controller
	{
		/// <summary>
		/// data1 is the one key bound to every parameterized query below, where it matches
		/// rep_detailid, Recptid, Patientid and patienthid in turn. A null data1 throws at the
		/// ToString call before any query runs.
		/// </summary>
		public void OPDwellnesspdfbyteforsavintOPDImmunizationPriscription(string data1)
		{
			string labreport = data1.ToString();
			string mysqlqry = "";

			var getconnectiion = _configuration.GetConnectionString("DatabaseConnection");
			using SqlConnection conn = new SqlConnection(getconnectiion);
			SqlCommand cmd = new SqlCommand();

			string MRDNO = "";
			string pname = "";
			string labno = "";
			string recordid = "";
			string phone = "";
			string gender = "";
			string agess = "";
			string addresss = "";

			DataSet Get_data = new DataSet();

			string Pancard = "";
			string voteridcard = "";

			try
			{
				// The aliases move data into differently named locals. 'goudno' becomes the UHID,
				// 'pancard' (abhanumber) and 'voteridcard' (abhaaddress) fill the two ABHA rows,
				// 'age1' holds sex for Gender, and 'age' holds checkdate as dd-MM-yyyy, printed as
				// BirthDate.
				mysqlqry = "select t.abhaaddress as 'voteridcard',t.abhanumber as 'pancard',t1.[20newrecord5] as 'goudno',FORMAT(t.Currentdate,'dd-MM-yyyy') as 'dated',t1.Patientname,t1.phno,t1.address,FORMAT(t1.checkdate,'dd-MM-yyyy') as 'age', t1.sex as 'age1' from tblreception_detail t inner join tblreception t1 on (t.repid=t1.repid)  where t.rep_detailid=@labreport";
				if (conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}
				cmd = new SqlCommand(mysqlqry, conn);
				cmd.Parameters.AddWithValue("@labreport", labreport);
				SqlDataAdapter sda = new SqlDataAdapter(cmd);
				sda.Fill(Get_data);
				// Only the first row is read. If any step in this block throws, the empty catch
				// leaves every patient local as an empty string, and the page still renders with
				// blank fields.
				if (Get_data != null && Get_data.Tables[0].Rows.Count != 0)
				{
					Pancard = Get_data.Tables[0].Rows[0]["pancard"].ToString();
					voteridcard = Get_data.Tables[0].Rows[0]["voteridcard"].ToString();
					MRDNO = Get_data.Tables[0].Rows[0]["goudno"].ToString();
					pname = Get_data.Tables[0].Rows[0]["Patientname"].ToString();
					recordid = Get_data.Tables[0].Rows[0]["dated"].ToString();
					phone = Get_data.Tables[0].Rows[0]["phno"].ToString();
					gender = Get_data.Tables[0].Rows[0]["age1"].ToString();
					agess = Get_data.Tables[0].Rows[0]["age"].ToString();
					addresss = Get_data.Tables[0].Rows[0]["address"].ToString();
				}
			}
			catch
			{
			}
			// Round-tripping today's short date string through DateTime.Parse under the current
			// culture gives today at midnight, formatted as yyyy-MM-dd. This is only a default,
			// which the referral query replaces when it finds a row.
			string adddate = string.Format("{0:yyyy-MM-dd}", DateTime.Parse(DateTime.Now.ToShortDateString())).ToString();

			string doctorbyname = "";
			string eduqua = "";
			string rggno = "";

			DataSet Get_users = new DataSet();
			try
			{
				// The first matching row supplies the doctor's name, qualification and
				// registration number. These appear both in the Practitioner Details row and in
				// the signature block near the end.
				mysqlqry = "select t1.Name,t1.Eduquali,t1.Registrationno from tblreceptiontreatmentdetails t inner join tblteacherreg t1 on (t.doctorid=t1.RegNO) where t.Recptid=@labreport";

				if (conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}
				cmd = new SqlCommand(mysqlqry, conn);
				cmd.Parameters.AddWithValue("@labreport", labreport);
				SqlDataAdapter sda = new SqlDataAdapter(cmd);
				sda.Fill(Get_users);
				if (Get_users != null && Get_users.Tables[0].Rows.Count != 0)
				{
					doctorbyname = Get_users.Tables[0].Rows[0]["Name"].ToString();
					eduqua = Get_users.Tables[0].Rows[0]["Eduquali"].ToString();
					rggno = Get_users.Tables[0].Rows[0]["Registrationno"].ToString();
				}
			}
			catch
			{
			}

			string Hospitalname = "";
			string Hospitalnorth = "";
			string address = "";
			string phoneno = "";
			string emailid = "";
			string website = "";

			DataSet Get_profile = new DataSet();
			try
			{
				// This query takes no parameter, so every patient gets the same facility, namely
				// the first profile row whose Statusofdepartment is 'ALL'. concat joins its parts
				// with no separator, so a street "Main Rd" and city "Pune" give "Main RdPune".
				mysqlqry = "SELECT t.logo_image, t.Lab_name,concat(t.street,t.city,t.state,t.pincode) as 'address',concat(t.Phone,t.Mobile) as 'phone',t.email as 'email',t.web_site, t.Statusofdepartment, t.Statusfi1, t.[20newrecord5], t.Hospitalregtationno, t.Panno, t.[20newrecord1], t.logo_image, t.nabhlogo FROM   tbllab_profile t where Statusofdepartment='ALL'";
				if (conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}
				cmd = new SqlCommand(mysqlqry, conn);
				SqlDataAdapter sda = new SqlDataAdapter(cmd);
				sda.Fill(Get_profile);
				if (Get_profile != null && Get_profile.Tables[0].Rows.Count != 0)
				{
					Hospitalname = Get_profile.Tables[0].Rows[0]["Lab_name"].ToString();
					Hospitalnorth = Get_profile.Tables[0].Rows[0]["statusfi1"].ToString();
					address = Get_profile.Tables[0].Rows[0]["address"].ToString();
					phoneno = Get_profile.Tables[0].Rows[0]["phone"].ToString();
					emailid = Get_profile.Tables[0].Rows[0]["email"].ToString();
					website = Get_profile.Tables[0].Rows[0]["web_site"].ToString();
					try
					{
						// The cast throws when logo_image is DBNull or not binary. The inner catch
						// then leaves the previous Global value in place. The page header below
						// takes its logo from a file, not from this data URI.
						byte[] logodata = (byte[])Get_profile.Tables[0].Rows[0]["logo_image"];
						Global.logoimagebase64stringfinald = "data:image/jpeg;base64," + Convert.ToBase64String(logodata);
					}
					catch
					{
					}
				}
				// The connection is closed here, and the later blocks reopen it through their
				// state checks. If the query above throws first, this line is skipped and the
				// connection stays open for the next block.
				conn.Close();
			}
			catch
			{
			}

			try
			{
				string currentsessionqry = "select sessionID from tblsessionmaster where status='1'";
				DataSet GT = new DataSet();
				if (conn.State == ConnectionState.Closed)
				{
					conn.Open();
				}
				cmd = new SqlCommand(currentsessionqry, conn);
				SqlDataAdapter sda89 = new SqlDataAdapter(cmd);
				sda89.Fill(GT);
				// Global.Activesession becomes "None" when no session has status '1', and
				// otherwise takes the first row's sessionID. If the query throws, the value from
				// an earlier call stays.
				if (GT == null || GT.Tables[0].Rows.Count == 0)
				{
					Global.Activesession = "None";
				}
				else
				{
					Global.Activesession = GT.Tables[0].Rows[0]["sessionID"].ToString();
				}
			}
			catch
			{
			}

			// Unlike the queries above, this one has no try/catch. A database error here
			// propagates to the caller and no PDF is generated.
			DataSet GetReferby = new DataSet();
            mysqlqry = "select Patientname,Status1,Format(Currenttime,'yyyy-MM-dd') as 'dateddd' from tblopdtable where Patientid=@labreport";
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }

            cmd = new SqlCommand(mysqlqry, conn);
            cmd.Parameters.AddWithValue("@labreport", labreport);
            SqlDataAdapter sda234 = new SqlDataAdapter(cmd);
            sda234.Fill(GetReferby);
            if (GetReferby != null && GetReferby.Tables[0].Rows.Count != 0)
			{
				// adddate is replaced by the date part of Currenttime from the patient's
				// tblopdtable row. This same DataSet is read again later to decide the referral
				// line.
				adddate = GetReferby.Tables[0].Rows[0]["dateddd"].ToString();
			}

			// The page is a single string built by concatenation. All content sits inside one
			// outer table's thead, which is closed at the very end.
			var htmlData = "<html xmlns='http://www.w3.org/1999/xhtml'><head id='Head1' runat='server'>    <title>Untitled Page</title>";

			htmlData = htmlData + "<link rel='stylesheet' href='Stylesheets/bootstrap.min.css'></link>";

			htmlData = htmlData + "<style type='text/css'> .normal   { font-variant: normal;  font-family:Arial; font-size: 12px; font-weight: normal; } .normal1 { font-variant: normal; font-family:Arial;  font-size: 15px; font-weight: bold;                } </style>";
			htmlData = htmlData + "</head>";
			htmlData = htmlData + "<body> <form id='form1' runat='server'>    <div>        <div class='container-fluid'>";

			htmlData = htmlData + "<div class='bluediv'>";
			htmlData = htmlData + "<table style='width:100%; margin-left: 3%'> <thead>";
			htmlData = htmlData + "<tr> <td id='commp'> <table id='print_heading'>";
			htmlData = htmlData + "<tbody> <tr> <td width='25%' id='COmpany1'>";

			// The image source is a file system path built from the process working directory, not
			// a URL. The logo therefore resolves only when the process runs from the folder that
			// contains wwwroot.
			var path3 = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "newlogo", "logo.png");

			htmlData = htmlData + "<img src='" + path3 + "' style='width:120px;height:120px;margin-top:10px;'></img>";

			htmlData = htmlData + "</td>";

			htmlData = htmlData + "<td colspan='2' id='COmpany2'>";
			htmlData = htmlData + "<table> <tbody> <tr id='company_name'> <td><font face='Arial' size='5'>&nbsp;</font></td> </tr>";

			htmlData = htmlData + "<tr><td colspan='2'>&nbsp;</td></tr>";
			htmlData = htmlData + "<tr><td> &nbsp; </td></tr>";
			htmlData = htmlData + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
			htmlData = htmlData + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";
			htmlData = htmlData + "<tr><td style='text-transform:capitalize;'> <b></b>&nbsp;</td></tr>";

			htmlData = htmlData + " </tbody> </table>";

			htmlData = htmlData + "</td></tr> <tr><td colspan='3' style='text-align:right;padding:3px;'></td></tr> </tbody></table></td></tr>";

			// Every database value goes through WebUtility.HtmlEncode, so markup characters in
			// names or addresses print as text. For example, "A & B" is emitted as "A &amp; B".
			htmlData = htmlData + " <tr><td colspan='3'><table style='width:100%;' border='0'><tbody><tr><td style='text-align:center;padding:6px;' colspan='4' ><span> Immunization Record</span></td></tr> <tr> <td style='width:16%' class='normal1'>UHID:</td><td style='text-align:left; width:40%'  class='normal'>" + System.Net.WebUtility.HtmlEncode(MRDNO) + "</td> <td style='width:18%'  class='normal1'>Gender:</td><td style='text-align:left; width:28%' class='normal'> " + System.Net.WebUtility.HtmlEncode(gender) + "</td></tr><tr> <td style='width:16%' class='normal1'>Patient Name:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(pname) + "</td><td style='width:18%' class='normal1'>Contact No:</td><td style='text-align:left; width:28%' class='normal'> " + System.Net.WebUtility.HtmlEncode(phone) + "</td></tr><tr> <td style='width:16%' class='normal1'>Address:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(addresss) + "</td><td style='width:18%' class='normal1'>BirthDate:</td><td style='text-align:left; width:28%' class='normal'> " + System.Net.WebUtility.HtmlEncode(agess) + "</td></tr>";

			htmlData = htmlData + "<tr> <td style='width:16%' class='normal1'>ABHA No.:</td><td style='text-align:left; width:40%' class='normal'>" + System.Net.WebUtility.HtmlEncode(Pancard) + "</td><td style='width:18%' class='normal1'>ABHA Address:</td><td style='text-align:left; width:28%' class='normal'> " + System.Net.WebUtility.HtmlEncode(voteridcard) + "</td></tr>";
			htmlData = htmlData + "<tr> <td style='width:16%' class='normal1' colspan='4'>Organization Details:</td></tr>";
			htmlData = htmlData + "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Facility : " + System.Net.WebUtility.HtmlEncode(Hospitalname) + "</td></tr>";
			htmlData = htmlData + "<tr> <td style='width:16%' class='normal1' colspan='4'>Practitioner Details:</td></tr>";
			htmlData = htmlData + "<tr> <td style='text-align:left; width:40%' class='normal' colspan='4'>Dr. " + System.Net.WebUtility.HtmlEncode(doctorbyname) + "</td></tr>";
			htmlData = htmlData + "<tr><td colspan='4' style='border-bottom:1px solid black;'></td></tr> </tbody></table></td></tr>";

			string mainer = "";
			string mainerccc = "";

			// The loop body runs exactly once, because t only takes the value 0. On that pass
			// mainer is "", so the inner table is opened and mainer is set to "1", which tells the
			// later block to close it.
			for (int t = 0; t < 1; t++)
			{
				if (mainer == "")
				{
					htmlData = htmlData + "<tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody>";
					mainer = "1";
				}

				string finaleeeeee = "";

				try
				{
					finaleeeeee = "ImmunizationRecord";
				}
				catch
				{
				}

				if (finaleeeeee == "ImmunizationRecord")
				{
					DataSet mydata = new DataSet();
					// Only billing detail lines of type 'SV' for this patient are listed.
					// Occurrence comes from the billing master's currentdate and the dose number
					// from Status2n. This query has no try/catch, so a database error here ends
					// the method before any PDF is made.
					mysqlqry = "select t2.Subcategory,t2.chargname,t2.types,t2.secondstatus,t2.status5,t3.vacinationbyte,FORMAT(t.currentdate,'dd-MM-yyyy') as 'occure',t1.Status2n as 'Doseno' from tblopdbilling t inner join tblopdbillingdetails t1 on (t.id=t1.opdmasteid) inner join tblchargmaster t2 on (t1.testid=t2.id) inner join tblreception_detail t3 on (t1.patienthid=t3.rep_detailid) where t1.type='SV' and t1.patienthid=@labreport";
					if (conn.State == ConnectionState.Closed)
					{
						conn.Open();
					}
					cmd = new SqlCommand(mysqlqry, conn);
					cmd.Parameters.AddWithValue("@labreport", labreport);
					SqlDataAdapter sda = new SqlDataAdapter(cmd);
					sda.Fill(mydata);
					if (mydata != null && mydata.Tables[0].Rows.Count != 0)
					{
						string phonetyped = "";
						for (int l = 0; l < mydata.Tables[0].Rows.Count; l++)
						{
							string vaccinename = mydata.Tables[0].Rows[l]["Subcategory"].ToString();
							string brand = mydata.Tables[0].Rows[l]["chargname"].ToString();
							string occure = mydata.Tables[0].Rows[l]["occure"].ToString();
							string lotno = mydata.Tables[0].Rows[l]["types"].ToString();
							string doseno = mydata.Tables[0].Rows[l]["Doseno"].ToString(); 
							
							// The section title and column headings are written only before the
							// first row. When the patient has no 'SV' lines, the inner table stays
							// empty with no headings.
							if (l == 0)
							{
								htmlData = htmlData + " <tr><td colspan='5' class='normal1'>" + finaleeeeee + "</td></tr>";

                                htmlData = htmlData + " <tr><td class='normal1'>Vaccine Name</td><td class='normal1'>Brand</td><td class='normal1'>Occurrence</td><td class='normal1'>LOT</td><td class='normal1'>Dose No.</td></tr>";
                            }
							htmlData = htmlData + " <tr><td class='normal1'>" + System.Net.WebUtility.HtmlEncode(vaccinename) + "</td><td class='normal1'>" + System.Net.WebUtility.HtmlEncode(brand) + "</td><td class='normal1'>" + System.Net.WebUtility.HtmlEncode(occure) + "</td><td class='normal1'>" + System.Net.WebUtility.HtmlEncode(lotno) + "</td><td class='normal1'>" + System.Net.WebUtility.HtmlEncode(doseno) + "</td></tr>";

                        }
                    }
				}
			}
			try
			{
				// The referral line is skipped when Patientname is exactly "Self", "SELF", "." or
				// empty. The checks are case-sensitive, so "self" still prints. A value "Dr Rao"
				// prints as "Refer To    Dr Rao". Any exception here is swallowed and simply omits
				// the line.
				if (GetReferby != null && GetReferby.Tables[0].Rows.Count != 0 && GetReferby.Tables[0].Rows[0]["Patientname"].ToString()!="Self" && GetReferby.Tables[0].Rows[0]["Patientname"].ToString() != "." && GetReferby.Tables[0].Rows[0]["Patientname"].ToString() != "" && GetReferby.Tables[0].Rows[0]["Patientname"].ToString() != "SELF")
				{
					string vaccinenameiiddde = "Refer To    " + GetReferby.Tables[0].Rows[0]["Patientname"].ToString();

					htmlData = htmlData + " <tr><td colspan='3' class='normal1'>" + System.Net.WebUtility.HtmlEncode(vaccinenameiiddde) + "</td></tr>";

                }
			}
			catch 
			{

			}

			// This closes the inner table opened in the loop. The referral row is appended before
			// this point so that it lands inside that same table.
			if (mainer == "1")
			{
				htmlData = htmlData + "</tbody></table></td></tr>";
			}
            htmlData = htmlData + "  <tr> <td colspan='3'><table style='width:100%;' border='0'><tbody> ";

            htmlData = htmlData + "<tr> <td style='text-align:right; ' colspan='3'><b>&nbsp;</b></td></tr>";

            // This is the right-aligned signature block, listing the doctor's name, qualification
            // and registration number on three rows. It stays blank when the doctor lookup found
            // nothing.
            htmlData = htmlData + "<tr> <td style='text-align:right; width:80%'  class='normal1'>" + System.Net.WebUtility.HtmlEncode(doctorbyname) + "</td><td width:10%>&nbsp;</td><td width:10%></td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + System.Net.WebUtility.HtmlEncode(eduqua) + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr><tr> <td style='text-align:right; width:80%' class='normal'>" + System.Net.WebUtility.HtmlEncode(rggno) + "</td><td width:10%>&nbsp;</td><td width:10%>&nbsp;</td></tr> </tbody> </table></td></tr>";

			mainerccc = "";

			htmlData = htmlData + "  <tr> <td colspan='3'> <table style='width:100%;' border='0'><tbody> <tr> <td> <div align='center'>  <img src='" + mainerccc + "'  alt='Paris' width='150px' height='150px' /></div> </td> </tr> </tbody></table></td></tr>";


			// These closing tags must mirror the openings at the top, namely the thead, outer
			// table, the three divs, form, body and html, in reverse order.
			htmlData = htmlData + " </thead></table>  </div></div>    </div>    </form></body></html>";

			try
			{
				// Generation errors are swallowed. If conversion fails, the byte field
				// keeps whatever value it held before.
				pdfbytefepriscriptionrecorfdFinalpdfonle = HtmltoPDF.ValnelorPDF.GeneratePdfFromHtml(htmlData.ToString(), "OPDImmunizationPriscription.pdf", null);
			}
			catch
			{
			}
		}
    }
}
