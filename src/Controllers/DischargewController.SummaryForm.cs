/*
 * Builds the discharge summary page for one patient by filling a single Dischargeprocess model
 * from many queries and passing it to the view. The patient id read from session becomes the
 * @patientid parameter of every query except the heading list, which returns all matching rows
 * whatever the patient. The text sections are read twice: a first block keeps the last row of each
 * query, then a second block runs the same queries plus two more, passes each row through
 * DischargeController.AppendDischargeEntry, and its list replaces the first on the model. Vitals
 * and medicines each become a list of per-row models, and the dropdown sources come from the
 * class's fill methods.
 */
using Microsoft.AspNetCore.Mvc;
using System.Data;
using Microsoft.Data.SqlClient;
using WebApplication1.Models;

namespace WebApplication1.Controllers
{
    public partial class DischargewController : Controller
    {

           /// <summary>
           /// Builds the discharge view for the patient whose id is in the "AutoPatientDischarge"
           /// session value. Each section runs its own query inside its own try, so a failure only
           /// leaves that section's field or list unset (null or default) and the rest of the page
           /// still loads. A failure in the medicine list fails the request.
           /// </summary>
           public IActionResult DischargeProcess()
        {
            // The single view model that every section below writes into, either as a scalar field
            // or as a whole list property.
            Dischargeprocess n = new Dischargeprocess();
            string sqlCommand = "";
            string GetConnectionString = _configuration.GetConnectionString("DatabaseConnection");
            // This is null when the session has no "AutoPatientDischarge" entry, and every later
            // use guards or converts it.
            string sessionID = @HttpContext.Session.GetString("AutoPatientDischarge");

			// A second name for the same session value. Most of the query sections below bind it,
			// while the two discharge-row lookups bind sessionID directly.
			string Sqladmiid = sessionID;
			try
			{
				// The heading list has no patient filter, so it holds the same rows for every
				// patient, in ascending status order. Only rows with status1 = '0' and a Head
				// other than the literal '....' are included.
				sqlCommand = "select id,Head,status1,status,STATUS2,STATUS3,new6 from a100 where status1='0' and Head!='....' order by status asc";
				List<Dischargeprocess> a1 = new List<Dischargeprocess>();
				using (SqlConnection testConnection = new SqlConnection(GetConnectionString))
				{
					// A newly constructed SqlConnection starts Closed, so this check always opens
					// it. The same pattern repeats in every section below.
					if (testConnection.State == ConnectionState.Closed)
					{
						testConnection.Open();
					}
					SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection);
					// The reader is not in a using block. If Read or a conversion throws,
					// disposing the connection at the end of the using closes it.
					SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
					while (MyReader2.Read())
					{
						Dischargeprocess a2 = new Dischargeprocess();
						// Each heading row gets the session patient id. Convert.ToInt32 turns a
						// null string into 0, but a non-numeric value throws, and the catch then
						// leaves FillheadRecordipddischarge unset.
						a2.patientmasterid = Convert.ToInt32(sessionID);
						a2.statushead = MyReader2["status1"].ToString();
						a2.textheaddetails = MyReader2["Head"].ToString();
						a1.Add(a2);
					}
					MyReader2.Close();
					// The list is assigned only after every row has been read, so a failure part
					// way through leaves the property unset rather than partly filled.
					n.FillheadRecordipddischarge = a1;
				}
			}
			catch
			{ }
			
			// These four dropdown sources are filled outside any try, so an exception from one of
			// them ends the request before any later section runs.
			n.ComDrremedicinedropdown = fillmedicinenamedetailsd();
			n.ComDrredosagedropdown = filldosagenamedetailsd();
			n.ComDrrewayofuseddropdown = fillwayofuseddedetailsd();
			n.COmdropdownvitaldetailsd = fillvitaldetailsdnamedetailsd();


			// Starts at "U" and is set by the discharge-row lookups below: "N" when
			// tblpatientdischarge has no row for the patient, "U" when it has one.
			string status ="U";



            // First detail block. It builds one Dischargeprocess (a2) whose text fields each come
            // from a separate query. testConnection serves only the discharge-row lookup, and
            // every later query opens its own connection.
            using (SqlConnection testConnection = new SqlConnection(GetConnectionString))
            {
				List<Dischargeprocess> a8 = new List<Dischargeprocess>();
				Dischargeprocess a2 = new Dischargeprocess();
                try
                {
                    // The next appointment is formatted on the server as a string, so the column
                    // comes back as text, not a date.
                    sqlCommand = "select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patientid";
                    if (testConnection.State == ConnectionState.Closed)
                    {
                        testConnection.Open();
                    }
                    DataSet ds1 = new DataSet();
                    SqlCommand aa = new SqlCommand(sqlCommand, testConnection);
                    // A missing session value is sent as an empty string, so AddWithValue never
                    // receives null.
                    aa.Parameters.AddWithValue("@patientid", sessionID ?? "");
                    SqlDataAdapter adap = new SqlDataAdapter(aa);
                    adap.Fill(ds1);
                    // ds1 was just constructed and cannot be null here. After Fill of a single
                    // select, Tables[0] exists, so the row count alone decides between "N" and
                    // "U". If Fill throws, status keeps its previous value.
                    if (ds1 == null || ds1.Tables[0].Rows.Count == 0)
                    {
                        status = "N";
                    }
                    else
                    {
                        status = "U";


                    }
                }
                catch
                {

                }


				try
				{
					// The same patient id is bound the same way in every section of this block.
					// Only the query, the column read and the target field change.
					sqlCommand = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// Plain assignment replaces the field on every row, so a2.txtdiagnosis
							// ends with the last row read. The query has DISTINCT but no ORDER BY,
							// so it does not fix which row comes last.
							a2.txtdiagnosis = MyReader2["diagnosis"].ToString();

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					// Procedures come from joining the patient's rows to the procedure master by
					// id, skipping master rows whose text is empty.
					sqlCommand = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// As with diagnosis, the field ends with the text of the last row
							// returned. With zero rows, it keeps the default value of the new
							// model.
							a2.txtprocedure = MyReader2["text"].ToString();

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}


				try
				{
					// Presenting complaints are joined through the patientdiagnosis column, the
					// same column the procedure query joins on, but against the symptom master.
					sqlCommand = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							a2.txtpresentingcomplaints = MyReader2["Symptiomname"].ToString();

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					// Investigations join on investigationid, unlike the sections around them.
					sqlCommand = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							a2.txtinvestigation = MyReader2["investigation"].ToString();

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					// This query and the four that follow all read a column named
					// stattusofpatientcoursehospital, each from a different master table. The
					// target field, not the column name, tells the sections apart.
					sqlCommand = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							a2.txtcoursehospital = MyReader2["stattusofpatientcoursehospital"].ToString();

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					// Family history reads the same column name from its own master table and
					// stores it in TXTFAMILYHISTORY.
					sqlCommand = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							a2.TXTFAMILYHISTORY = MyReader2["stattusofpatientcoursehospital"].ToString();

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}


				try
				{
					// The summary-of-investigation section feeds txtsummaryofinvesti9.
					sqlCommand = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							a2.txtsummaryofinvesti9 = MyReader2["stattusofpatientcoursehospital"].ToString();

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					// The course-in-hospital details section feeds txtcoursehositaldetails10, a
					// different field from txtcoursehospital above.
					sqlCommand = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							a2.txtcoursehositaldetails10 = MyReader2["stattusofpatientcoursehospital"].ToString();

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}


				try
				{
					// The discharge details section feeds txtdischargesumary11. It is the last
					// text query of this block.
					sqlCommand = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							a2.txtdischargesumary11 = MyReader2["stattusofpatientcoursehospital"].ToString();

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

					// The list holds exactly one model, whether each section found rows, found
					// none, or failed.
					a8.Add(a2);


				


				// This assignment is replaced when the second block assigns a9 to the same
				// property, so the view sees a8 only if the second block throws before that point.
				n.Fillrecordpatientdischargedetails = a8;
			}

			try
			{


				List<Dischargeprocess> a3 = new List<Dischargeprocess>();
				// One vitals row per checkup with Status '0' recorded for the patient. Its id is
				// kept so the view can match it against the vitals dropdown.
				sqlCommand = "select distinct t2.id as 'Symptomid' ,t2.Name as 'SymptiomsName',t.resulat  from tbldischagetonexaminationdetails t join tblcheckup t2 on(t.checkup=t2.id)   where  t2.Status='0' and t.patientid=@patientid";
				using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
				{
					if (testConnection1.State == ConnectionState.Closed)
					{
						testConnection1.Open();
					}
					SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
					MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
					SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
					while (MyReader2.Read())
					{
						Dischargeprocess a2 = new Dischargeprocess();
						a2.txtvitalNamefinralvalues = MyReader2["SymptiomsName"].ToString();
						a2.txtvitalresultvalues = MyReader2["resulat"].ToString();
						// The id is converted through its string form. A non-numeric or null id
						// throws, and the catch leaves Fillvitalnamevalues unset even if earlier
						// rows were read.
						a2.dropdownvitaldetailsd = Convert.ToInt32(MyReader2["Symptomid"].ToString());
						a3.Add(a2);
					}
					MyReader2.Close();
					n.Fillvitalnamevalues = a3;
				}
			}
			catch
			{

			}

			// Second detail block. It repeats the discharge-row lookup and the text queries on a
			// fresh model, but gives each row to AppendDischargeEntry instead of overwriting. It
			// also adds the condition-on-discharge and final-diagnosis sections.
			using (SqlConnection testConnection12 = new SqlConnection(GetConnectionString))
			{

				List<Dischargeprocess> a9 = new List<Dischargeprocess>();
				Dischargeprocess a2 = new Dischargeprocess();

				try
				{
					// The same lookup as in the first block, run again, so status ends with the
					// result of this second call unless it throws.
					sqlCommand = "select patienthid,statusf1,statusf2,statusf3,FORMAT(nextappointment,'yyyy-M-dd') as 'nextappointment' from tblpatientdischarge where patienthid=@patientid";
					if (testConnection12.State == ConnectionState.Closed)
					{
						testConnection12.Open();
					}
					DataSet ds1 = new DataSet();
					SqlCommand aa = new SqlCommand(sqlCommand, testConnection12);
					aa.Parameters.AddWithValue("@patientid", sessionID ?? "");
					SqlDataAdapter adap = new SqlDataAdapter(aa);
					adap.Fill(ds1);
					if (ds1 == null || ds1.Tables[0].Rows.Count == 0)
					{
						status = "N";
					}
					else
					{
						status = "U";


					}
				}
				catch
				{

				}



				try
				{
					sqlCommand = "select distinct t1.dignosis as 'diagnosis' from tblDischargediagnosis t inner join tbldiagnosisprovisional t1 on(t.dignosisname=t1.id) where t.patientid=@patientid and t1.dignosis!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// Each row's text goes to DischargeController.AppendDischargeEntry
							// together with the field's current value, which starts as the new
							// model's default, and the field takes the returned value.
							a2.txtdiagnosis = DischargeController.AppendDischargeEntry(a2.txtdiagnosis, MyReader2["diagnosis"].ToString());

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					sqlCommand = "select Distinct t1.text from tbldischargesurgicalprocedure t inner join zzztblSURGICALPRO t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.text!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// Same accumulation for procedures. A query that returns no rows
							// leaves the field at its default.
							a2.txtprocedure = DischargeController.AppendDischargeEntry(a2.txtprocedure, MyReader2["text"].ToString());

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}


				try
				{
					sqlCommand = "select Distinct t1.Symptiomname from tbldischargefinaltablewithdoctorfindinP t inner join tblsymptionmaster t1 on(t.patientdiagnosis=t1.id) where t.patientid=@patientid and t1.Symptiomname!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// Presenting complaints accumulate in the same way, one call per row.
							a2.txtpresentingcomplaints = DischargeController.AppendDischargeEntry(a2.txtpresentingcomplaints, MyReader2["Symptiomname"].ToString());

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					sqlCommand = "select Distinct t1.investigation from a11atbldischargeinvestigation t inner join a1investigation t1 on(t.investigationid=t1.id) where t.patientid=@patientid and t1.investigation!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// Investigations accumulate row by row. If the query throws part way
							// through, the field keeps whatever was built before the failure.
							a2.txtinvestigation = DischargeController.AppendDischargeEntry(a2.txtinvestigation, MyReader2["investigation"].ToString());

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					sqlCommand = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltable t inner join statusofcourseinhospital t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// Course in hospital accumulates into txtcoursehospital.
							a2.txtcoursehospital = DischargeController.AppendDischargeEntry(a2.txtcoursehospital, MyReader2["stattusofpatientcoursehospital"].ToString());

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					// The master column is cast to varchar(max) both in the select list and in the
					// empty-string filter. The alias gives the cast expression a name; without it
					// the reader lookup by name would throw, and the catch would leave the field
					// unset.
					sqlCommand = "select Distinct cast (t1.conditiondischargemasted as Varchar(max)) as 'conditiondischargemasted' from a11atbldischargeconditionondischarge t inner join a11aconditionondischargemaster t1 on(t.conditionondischargeid=t1.id) where t.patientid=@patientid and cast (t1.conditiondischargemasted as Varchar(max))!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// txtconditionondischarge is set only in this block; the first block
							// never fills it.
							a2.txtconditionondischarge = DischargeController.AppendDischargeEntry(a2.txtconditionondischarge, MyReader2["conditiondischargemasted"].ToString());

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					sqlCommand = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablefamilyhistory t inner join tblfamilyhisory t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// Family history accumulates into the field the first block also
							// filled, now on the new model.
							a2.TXTFAMILYHISTORY = DischargeController.AppendDischargeEntry(a2.TXTFAMILYHISTORY, MyReader2["stattusofpatientcoursehospital"].ToString());

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}




				try
				{
					// As in the condition query, the cast column is aliased so the reader can find
					// it by that name. This section exists only in the second block.
					sqlCommand = "select Distinct  cast(t1.stattusofpatientcoursehospital as Varchar(max)) as 'Stattusofpatientcoursehospital' from tbldischargefinaltablefinaldiagnosisdetails t inner join tblfinaldiagnosisdetailsnew t1 on (t.coursesinthehospotal = t1.id) where t.patientid = @patientid and cast(t1.stattusofpatientcoursehospital as Varchar(max))!= ''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// TXTFINALDIAGNOSIS is filled only here.
							a2.TXTFINALDIAGNOSIS = DischargeController.AppendDischargeEntry(a2.TXTFINALDIAGNOSIS, MyReader2["Stattusofpatientcoursehospital"].ToString());

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					sqlCommand = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablesummaryofinvestigatinew9 t inner join tblsummaryofinvestiagan9new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// The summary of investigation accumulates the same way.
							a2.txtsummaryofinvesti9 = DischargeController.AppendDischargeEntry(a2.txtsummaryofinvesti9, MyReader2["stattusofpatientcoursehospital"].ToString());

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}

				try
				{
					sqlCommand = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltablecourseinthehosoptianew10 t inner join tblcourseinthehospiral10new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// Course-in-hospital details accumulate into
							// txtcoursehositaldetails10.
							a2.txtcoursehositaldetails10 = DischargeController.AppendDischargeEntry(a2.txtcoursehositaldetails10, MyReader2["stattusofpatientcoursehospital"].ToString());

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}


				try
				{
					sqlCommand = "select Distinct t1.stattusofpatientcoursehospital from tbldischargefinaltabledischargedetailsdnew11 t inner join tbldischargedetailsd11new t1 on(t.coursesinthehospotal=t1.id) where t.patientid=@patientid and t1.stattusofpatientcoursehospital!=''";

					using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
					{
						if (testConnection1.State == ConnectionState.Closed)
						{
							testConnection1.Open();
						}
						SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
						MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
						SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
						while (MyReader2.Read())
						{
							// Discharge details accumulate into txtdischargesumary11, the last
							// text field built in this block.
							a2.txtdischargesumary11 = DischargeController.AppendDischargeEntry(a2.txtdischargesumary11, MyReader2["stattusofpatientcoursehospital"].ToString());

						}
						MyReader2.Close();
					}

				}
				catch
				{

				}
				// Like a8, this list always holds one model, even when every section failed.
				a9.Add(a2);
				// This replaces the first block's list, so the view gets the accumulated fields
				// and the two extra sections.
				n.Fillrecordpatientdischargedetails = a9;
			}

			try
			{
				List<Dischargeprocess> a3 = new List<Dischargeprocess>();
				// The inner join to tbldosage drops medicine rows whose Disageid matches no
				// dosage, and DISTINCT removes repeated rows.
				sqlCommand = "select distinct t2.id,t2.Medicinename as 'SymptiomsName',t3.Dosage,t.Status7,t.Status5,t.Status6   from tbldischagetmedicicaldetails t join medicinemaster t2 on(t.medicineid=t2.id) inner join tbldosage t3 on (t.Disageid=t3.id) where t.patientid=@patientid";
				using (SqlConnection testConnection1 = new SqlConnection(GetConnectionString))
				{
					if (testConnection1.State == ConnectionState.Closed)
					{
						testConnection1.Open();
					}
					SqlCommand MyCommand2 = new SqlCommand(sqlCommand, testConnection1);
					MyCommand2.Parameters.AddWithValue("@patientid", Sqladmiid ?? "");
					SqlDataReader MyReader2 = MyCommand2.ExecuteReader();
					while (MyReader2.Read())
					{
						Dischargeprocess a2 = new Dischargeprocess();
						a2.txtmedicienmastename = MyReader2["SymptiomsName"].ToString();
						a2.txtdosagedetailsd = MyReader2["Dosage"].ToString();
						// Status7, Status5 and Status6 go to duration, route and frequency
						// respectively.
						a2.txtDurationdetailsd = MyReader2["Status7"].ToString();
						a2.txtroutedetails = MyReader2["Status5"].ToString();
						a2.txtfrequencydetailsd = MyReader2["Status6"].ToString();
						a3.Add(a2);
					}
					MyReader2.Close();
					// Like the other lists, this is assigned only after the loop completes. A
					// failed query fails the request.
					n.FillMedicinenamevalues = a3;
				}
			}
			catch
			{
				// Rethrowing keeps the original stack trace and sends the exception to the
				// framework instead of rendering the page.
				throw;
			}


			// Any other list whose query failed reaches the view as null, not empty.
			return View(n);
        }
    }
}
