-- Rows the jobs need before anyone types: the open session, the masters the drop-downs and look-ups read,
-- the hospital header, and the menu of the login user. Keep small: a few rows per master.
-- The financial year everywhere is the open session's id ('7', as Global.Activesession); the department is 'ALL'
-- (Global.userdepartmentassigne); masters count as live with Status '0'; prices are whole rupees.

-- Session: Global.Activesession = select sessionID from tblsessionmaster where status='1'
INSERT INTO [tblsessionmaster] ([sessionID], [status]) VALUES ('6', '0'), ('7', '1');

-- Menu of the login user (LoginAdmin/Index reads it by Session User_FullName).
INSERT INTO [tblmenutonoine] ([id], [MenuName], [submenu], [username], [Tag], [MenuName1], [PermissionStatus], [Foldername], [tag1]) VALUES
 (1, 'Reception', 'OPD Registration', 'admin', 'Reception/Mainindex', 'Reception', '1', '1', '1'),
 (2, 'OPD', 'OPD Prescription', 'admin', 'OPDPriscription/Index', 'OPD', '1', '2', '1'),
 (3, 'Pathology', 'Result Entry', 'admin', 'Pathology/Mainindex', 'Pathology', '1', '3', '1'),
 (4, 'Imaging', 'Report Entry', 'admin', 'Imaging/Mainindex', 'Imaging', '1', '4', '1'),
 (5, 'Discharge', 'Discharge Summary', 'admin', 'DischargeProces/Index', 'Discharge', '1', '5', '1'),
 (6, 'Reports', 'OPD Collection', 'admin', 'AccountReport/OPDcollectionIndex', 'Reports', '1', '6', '1');

-- Hospital header printed on every PDF (read where Statusofdepartment='ALL' or = the visit's department).
INSERT INTO [tbllab_profile] ([Lab_name], [Statusfi1], [street], [city], [state], [pincode], [Phone], [Mobile], [email], [web_site], [Statusofdepartment], [Hospitalregtationno], [Panno], [20newrecord1], [20newrecord5], [nabhlogo]) VALUES
 ('City Care Hospital', 'Multi Speciality Hospital', '12 MG Road, ', 'Pune, ', 'Maharashtra - ', '411001', '020-24456789', ' / 9876543210', 'info@citycare.example', 'www.citycare.example', 'ALL', 'REG-2021-0457', 'AAACC1234F', '', '', '');

-- Users of the bills (tblopdbilling.userid = Global.usermasterid joins tbllab.id in the collection reports).
INSERT INTO [tbllab] ([id], [UID]) VALUES (0, 'admin'), (1, 'admin');

-- Departments (treatments): the Reception department list and the Master page.
SET IDENTITY_INSERT [tbltreatmentmaster] ON;
INSERT INTO [tbltreatmentmaster] ([Id], [Treatmentname], [Description], [Status], [status1], [Statusdepartment], [zipsastatus]) VALUES
 (1, 'General Medicine', 'General physician consultation', 0, '0', 'ALL', 'N'),
 (2, 'Orthopaedics', 'Bone and joint consultation', 0, '0', 'ALL', 'N'),
 (3, 'Paediatrics', 'Child consultation', 0, '0', 'ALL', 'N');
SET IDENTITY_INSERT [tbltreatmentmaster] OFF;

-- Charge heads listed after the departments; the code tests these exact names.
INSERT INTO [a101] ([id], [headname], [status1], [status2], [Statusdepartment], [STATUSCODE1]) VALUES
 (1, 'Pathology', '0', '0', 'ALL', '0'),
 (2, 'Imaging', '0', '0', 'ALL', '0'),
 (3, 'Post Charge', '0', '0', 'ALL', '0'),
 (4, 'PhysioTherapy', '0', '0', 'ALL', '0'),
 (5, 'Day Care', '0', '0', 'ALL', '0'),
 (6, 'CGHS', '0', '0', 'ALL', '0');

-- Doctors (RegNO = doctorid), their departments (type 'O' = outpatient) and weekly slots.
-- A slot: day = DayOfWeek name, Status2 '0' = open, Status6 'N' (the zipsa flag), Status3 = fee, Status4 = revisit fee,
-- Status1 = registration-day fee, Status7 = emergency fee.
INSERT INTO [tblteacherreg] ([RegNO], [Name], [Eduquali], [Registrationno]) VALUES
 ('D1', 'Dr. Asha Rao', 'MBBS, MD (Medicine)', 'MMC-2010-1001'),
 ('D2', 'Dr. Vikram Singh', 'MBBS, MS (Ortho)', 'MMC-2012-2002');
INSERT INTO [tbltreatmentmapping] ([doctorid], [treatmentid], [type]) VALUES
 ('D1', '1', 'O'), ('D1', '3', 'O'), ('D2', '2', 'O');
INSERT INTO [tbldoctortimetable] ([doctortimetableid], [doctorid], [day], [starttime], [endtime], [Status1], [Status2], [Status3], [Status4], [Status6], [Status7]) VALUES
 (1, 'D1', 'Monday', '09:00', '13:00', '300', '0', '300', '200', 'N', '500'),
 (2, 'D1', 'Tuesday', '09:00', '13:00', '300', '0', '300', '200', 'N', '500'),
 (3, 'D1', 'Wednesday', '09:00', '13:00', '300', '0', '300', '200', 'N', '500'),
 (4, 'D1', 'Thursday', '09:00', '13:00', '300', '0', '300', '200', 'N', '500'),
 (5, 'D1', 'Friday', '09:00', '13:00', '300', '0', '300', '200', 'N', '500'),
 (6, 'D1', 'Saturday', '09:00', '13:00', '300', '0', '300', '200', 'N', '500'),
 (7, 'D1', 'Sunday', '09:00', '13:00', '300', '0', '300', '200', 'N', '500'),
 (8, 'D2', 'Monday', '14:00', '18:00', '400', '0', '400', '250', 'N', '600'),
 (9, 'D2', 'Tuesday', '14:00', '18:00', '400', '0', '400', '250', 'N', '600'),
 (10, 'D2', 'Wednesday', '14:00', '18:00', '400', '0', '400', '250', 'N', '600'),
 (11, 'D2', 'Thursday', '14:00', '18:00', '400', '0', '400', '250', 'N', '600'),
 (12, 'D2', 'Friday', '14:00', '18:00', '400', '0', '400', '250', 'N', '600'),
 (13, 'D2', 'Saturday', '14:00', '18:00', '400', '0', '400', '250', 'N', '600'),
 (14, 'D2', 'Sunday', '14:00', '18:00', '400', '0', '400', '250', 'N', '600');

-- Referring doctors (Dr_id '1' is the reference the registration takes when none is picked).
INSERT INTO [tbldr_profile] ([Dr_id], [Dr_name], [DoctorType], [status]) VALUES
 ('1', 'Self', 'Ref', '1'),
 ('2', 'Dr. R. Mehta', 'Ref', '1');

-- Patient types, companies, insurers and TPAs of the registration form.
INSERT INTO [a10govermentscheame] ([id], [scheam], [status]) VALUES (1, 'General', '0'), (2, 'Ayushman Bharat', '0');
INSERT INTO [tbltpacompanymaster] ([id], [Companyname], [Status]) VALUES (1, 'Pune Motors Ltd', '0');
INSERT INTO [tbltpamaster] ([id], [Companyname], [Status]) VALUES (1, 'Medi Assist TPA', '0');
INSERT INTO [insurencecompanydetails] ([insurencerid], [insurencecompnayname], [Status1], [companyandtypid]) VALUES ('1', 'Star Health Insurance', '2', 1);

-- Payment modes.
INSERT INTO [a100paymode] ([id], [HEAD], [type]) VALUES (1, 'Cash', 'B'), (2, 'UPI', 'B'), (3, 'Card', 'B');

-- Other charges. Status1 picks the head: 0 Post Charge, 1 Day Care, 2 PhysioTherapy, 4 CGHS; Subcategory is the
-- name shown, chargamount the rate, status5 the code.
INSERT INTO [tblchargmaster] ([id], [Categoryname], [Subcategory], [chargname], [chargamount], [status], [Status1], [status5], [Status6], [Statusfi1], [zipsastatus], [Statusdepartment], [secondstatus], [types]) VALUES
 (1, 'Procedure', 'Dressing', 'Dressing', '100', '0', '0', 'PC01', '1', '1', 'N', 'ALL', '', ''),
 (2, 'Procedure', 'Injection', 'Injection', '50', '0', '0', 'PC02', '1', '1', 'N', 'ALL', '', ''),
 (3, 'Day Care', 'Day care bed', 'Day care bed', '500', '0', '1', 'DC01', '1', '1', 'N', 'ALL', '', ''),
 (4, 'PhysioTherapy', 'Physiotherapy session', 'Physiotherapy session', '300', '0', '2', 'PT01', '1', '1', 'N', 'ALL', '', ''),
 (5, 'CGHS', 'CGHS consultation', 'CGHS consultation', '150', '0', '4', 'CG01', '1', '1', 'N', 'ALL', '', '');

-- Pathology: groups (id 6 takes the tests typed in new), tests (remark = rate, Status6 = code,
-- create_date/RATE '0' = plain, not widal), and their parameters per sex (sex '0' male, '1' female, '2' child;
-- status '1' = in use, Status1 = order, Status2 '1' would make the row a heading).
INSERT INTO [tblgroup] ([Id], [Groupname]) VALUES (1, 'Haematology'), (2, 'Biochemistry'), (6, 'Other Tests');
SET IDENTITY_INSERT [test_master] ON;
INSERT INTO [test_master] ([Test_Id], [Test_name], [groupid], [remark], [status], [Status6], [zipsastatus], [create_date], [RATE], [interpetation], [commentsd], [combinerecord], [abdmstcode]) VALUES
 (1, 'Haemoglobin', 1, '150', 0, '718-7', 'N', '0', '0', '', '', 'Haemoglobin-718-7', '718-7'),
 (2, 'Blood Sugar Fasting', 2, '100', 0, '1558-6', 'N', '0', '0', '', '', 'Blood Sugar Fasting-1558-6', '1558-6');
SET IDENTITY_INSERT [test_master] OFF;
INSERT INTO [tblfeaturename] ([Feature_id], [Test_id], [Feature_name], [Min_value], [Max_value], [unit], [sex], [status], [Status1], [Status2], [Status3], [Status5], [Duration], [firstvarlue], [secondvalure], [thirdvaluesd]) VALUES
 ('1', 1, 'Haemoglobin', '13', '17', 'g/dL', '0', '1', '1', '0', '0', '', '', '', '', ''),
 ('2', 1, 'Haemoglobin', '12', '15', 'g/dL', '1', '1', '1', '0', '0', '', '', '', '', ''),
 ('3', 1, 'Haemoglobin', '11', '14', 'g/dL', '2', '1', '1', '0', '0', '', '', '', '', ''),
 ('4', 2, 'Glucose Fasting', '70', '100', 'mg/dL', '0', '1', '1', '0', '0', '', '', '', '', ''),
 ('5', 2, 'Glucose Fasting', '70', '100', 'mg/dL', '1', '1', '1', '0', '0', '', '', '', '', ''),
 ('6', 2, 'Glucose Fasting', '60', '100', 'mg/dL', '2', '1', '1', '0', '0', '', '', '', '', '');

-- Radiology (Status '1' = in use; Status1 = type; status5 = code).
INSERT INTO [tblradiologytypemaster] ([id], [Radiologytypemaster]) VALUES (1, 'X-Ray'), (2, 'Ultrasound');
INSERT INTO [tblradiologymaster] ([Id], [Radiology], [Description], [Rate], [Status], [Status1], [status5], [Subsession], [zipsastatus]) VALUES
 (1, 'Chest X-Ray PA View', 'Chest radiograph', '400', '1', 1, '399208008', '', 'N'),
 (2, 'USG Whole Abdomen', 'Abdominal ultrasound', '900', '1', 2, '45036003', '', 'N');

-- Prescription sections (OPD/IPD PDFs): HEAD as the code tests it, Status3 the printed title, status1 the order.
INSERT INTO [a100opdpriscriptionopddetails] ([HEAD], [Status3], [status], [status1]) VALUES
 ('Chief Complaints', 'Chief Complaints', '0', '01'),
 ('Past History', 'Past History', '0', '02'),
 ('Allergies History', 'Allergies History', '0', '03'),
 ('Vitals', 'Vitals', '0', '04'),
 ('Examination', 'Examination', '0', '05'),
 ('Diagnosis', 'Diagnosis', '0', '06'),
 ('Investigation', 'Investigation', '0', '07'),
 ('Medication', 'Medication', '0', '08'),
 ('Final Advice', 'Final Advice', '0', '09'),
 ('Preventive Strategies', 'Preventive Strategies', '0', '10'),
 ('Vaccination', 'Vaccination', '0', '11');

-- Discharge-summary sections: Discharge picks the section by status (1-11) and prints Head as its title; the '....'
-- row is the examination block titled by STATUS2; DischargeProces picks sections by these Head names.
INSERT INTO [a100] ([id], [Head], [status], [status1], [STATUS2], [STATUS3], [new6]) VALUES
 (1, '....', 0, '0', 'KEY FINDING ON PHYSICAL EXAMINATION', '', ''),
 (2, 'DIAGNOSIS', 1, '0', '', '', ''),
 (3, 'PROCEDURES', 2, '0', '', '', ''),
 (4, 'CHIEF COMPLAINT', 3, '0', '', '', ''),
 (5, 'INVESTIGATION', 4, '0', '', '', ''),
 (6, 'STATUS OF COURSE IN HOSPITAL', 5, '0', '', '', ''),
 (7, 'CONDITION ON DISCHARGE', 6, '0', '', '', ''),
 (8, 'FAMILY HISTORY', 7, '0', '', '', ''),
 (9, 'FINAL DIAGNOSIS', 8, '0', '', '', ''),
 (10, 'SUMMARY OF INVESTIGATION', 9, '0', '', '', ''),
 (11, 'COURSE IN THE HOSPITAL', 10, '0', '', '', ''),
 (12, 'DISCHARGE DETAILS', 11, '0', '', '', ''),
 (13, 'VITALS', 12, '0', '', '', ''),
 (14, 'MEDICAL HISTORY', 13, '0', '', '', ''),
 (15, 'ALLERGIES', 14, '0', '', '', '');

-- Clinical masters the prescription and discharge pages list (combinerecord = 'name-code', abdmstcode = code).
SET IDENTITY_INSERT [tblsymptionmaster] ON;
INSERT INTO [tblsymptionmaster] ([id], [Symptiomname], [Status], [status2], [combinerecord], [abdmstcode]) VALUES
 (1, 'Fever', '0', '0', 'Fever-386661006', '386661006'),
 (2, 'Cough', '0', '0', 'Cough-49727002', '49727002'),
 (3, 'Headache', '0', '0', 'Headache-25064002', '25064002');
SET IDENTITY_INSERT [tblsymptionmaster] OFF;
SET IDENTITY_INSERT [tbldiagnosisprovisional] ON;
INSERT INTO [tbldiagnosisprovisional] ([id], [dignosis], [Status], [combinerecord], [abdmstcode]) VALUES
 (1, 'Viral fever', '0', 'Viral fever-34014006', '34014006'),
 (2, 'Essential hypertension', '0', 'Essential hypertension-59621000', '59621000');
SET IDENTITY_INSERT [tbldiagnosisprovisional] OFF;
SET IDENTITY_INSERT [tblSignificantHistory] ON;
INSERT INTO [tblSignificantHistory] ([id], [dignosis], [Status], [combinerecord], [abdmstcode]) VALUES
 (1, 'Diabetes mellitus type 2', '0', 'Diabetes mellitus type 2-44054006', '44054006'),
 (2, 'Asthma', '0', 'Asthma-195967001', '195967001');
SET IDENTITY_INSERT [tblSignificantHistory] OFF;
SET IDENTITY_INSERT [tblHospitalization] ON;
INSERT INTO [tblHospitalization] ([id], [dignosis], [Status], [combinerecord], [abdmstcode]) VALUES
 (1, 'Allergy to penicillin', '0', 'Allergy to penicillin-91936005', '91936005'),
 (2, 'No known allergies', '0', 'No known allergies-716186003', '716186003');
SET IDENTITY_INSERT [tblHospitalization] OFF;
SET IDENTITY_INSERT [tbldoctorfind] ON;
INSERT INTO [tbldoctorfind] ([id], [Doctorfind], [Font], [Status], [combinerecord], [abdmstcode]) VALUES
 (1, 'Chest clear', '', '0', 'Chest clear-48348007', '48348007'),
 (2, 'Abdomen soft', '', '0', 'Abdomen soft-249543005', '249543005');
SET IDENTITY_INSERT [tbldoctorfind] OFF;
SET IDENTITY_INSERT [medicinelimit_master] ON;
INSERT INTO [medicinelimit_master] ([id], [Doctorfind], [Font], [Status], [combinerecord], [abdmstcode]) VALUES
 (1, 'Low salt diet', '', '0', 'Low salt diet-437421000124105', '437421000124105'),
 (2, 'Regular exercise', '', '0', 'Regular exercise-229065009', '229065009');
SET IDENTITY_INSERT [medicinelimit_master] OFF;
SET IDENTITY_INSERT [tblcheckup] ON;
INSERT INTO [tblcheckup] ([Id], [Name], [Description], [Status], [status2], [Status6], [Status7], [combinerecord], [abdmstcode]) VALUES
 (1, 'Pulse', 'Pulse rate', '0', '', 'bpm', 'Vital Signs', 'Pulse-8867-4', '8867-4'),
 (2, 'Blood Pressure', 'Systolic/diastolic', '0', '', 'mmHg', 'Vital Signs', 'Blood Pressure-85354-9', '85354-9'),
 (3, 'Temperature', 'Body temperature', '0', '', 'F', 'Vital Signs', 'Temperature-8310-5', '8310-5'),
 (4, 'Weight', 'Body weight', '0', '', 'kg', 'Body Measurement', 'Weight-29463-7', '29463-7'),
 (5, 'Height', 'Body height', '0', '', 'cm', 'Body Measurement', 'Height-8302-2', '8302-2');
SET IDENTITY_INSERT [tblcheckup] OFF;
SET IDENTITY_INSERT [a1investigation] ON;
INSERT INTO [a1investigation] ([id], [investigation], [Status], [combinerecord], [abdmstcode]) VALUES
 (1, 'Complete blood count', '0', 'Complete blood count-26604007', '26604007'),
 (2, 'Chest X-ray', '0', 'Chest X-ray-399208008', '399208008');
SET IDENTITY_INSERT [a1investigation] OFF;
SET IDENTITY_INSERT [zzztblSURGICALPRO] ON;
INSERT INTO [zzztblSURGICALPRO] ([id], [text], [Status], [combinerecord], [abdmstcode]) VALUES
 (1, 'Appendicectomy', '0', 'Appendicectomy-80146002', '80146002');
SET IDENTITY_INSERT [zzztblSURGICALPRO] OFF;
SET IDENTITY_INSERT [a11aconditionondischargemaster] ON;
INSERT INTO [a11aconditionondischargemaster] ([id], [conditiondischargemasted], [Status]) VALUES
 (1, 'Stable', '0'), (2, 'Improved', '0');
SET IDENTITY_INSERT [a11aconditionondischargemaster] OFF;
INSERT INTO [tblvaccinationmaster] ([Id], [vaccination]) VALUES (1, 'BCG'), (2, 'OPV'), (3, 'Hepatitis B');
INSERT INTO [tbloperationname] ([id], [operationname]) VALUES (1, 'Plenty of oral fluids'), (2, 'Review after 5 days');

-- Medicines: way of use (Feature_Id 1 is the one new medicines get), formula (id 1 likewise), dosage patterns
-- (noofdosage/Status1/Status2/Status3 = morning/afternoon/evening/night; 'None' = free text), medicines.
SET IDENTITY_INSERT [medicinefeature_master] ON;
INSERT INTO [medicinefeature_master] ([Feature_Id], [Feature_name], [Status], [Status5]) VALUES
 (1, 'After food', '0', ''), (2, 'Before food', '0', '');
SET IDENTITY_INSERT [medicinefeature_master] OFF;
INSERT INTO [medicineformula] ([id], [MedicineFormulatext]) VALUES (1, 'Tablet'), (2, 'Syrup');
SET IDENTITY_INSERT [tbldosage] ON;
INSERT INTO [tbldosage] ([id], [Dosage], [noofdosage], [Status1], [Status2], [Status3], [Status4], [status]) VALUES
 (1, 'None', '0', '0', '0', '0', '0', '0'),
 (2, '1-0-1', '1', '0', '0', '1', '0', '0'),
 (3, '1-1-1', '1', '1', '0', '1', '0', '0'),
 (4, '0-0-1', '0', '0', '0', '1', '0', '0');
SET IDENTITY_INSERT [tbldosage] OFF;
SET IDENTITY_INSERT [medicinemaster] ON;
INSERT INTO [medicinemaster] ([id], [Medicinename], [Remark], [Status], [Status1], [Status2], [Status3], [Status4], [Status6], [Status7], [combinerecord], [abdmstcode]) VALUES
 (1, 'Paracetamol 500 mg', 1, '0', '1', '1', 1, '1', '1', '1', 'Paracetamol 500 mg-322236009', '322236009'),
 (2, 'Amoxicillin 500 mg', 1, '0', '1', '1', 1, '1', '1', '1', 'Amoxicillin 500 mg-323509004', '323509004');
SET IDENTITY_INSERT [medicinemaster] OFF;

-- IPD wards/beds (tblipddetailsforbad.roomno joins tblroomename.id).
INSERT INTO [tblroomename] ([id], [roomno]) VALUES (1, 'General Ward - Bed 1'), (2, 'General Ward - Bed 2');

-- Pathology
-- A widal-type test (create_date and RATE '1': each parameter takes five dilution readings), with the
-- interpretation the lab keeps in RTF (the entry page shows it as HTML and the report prints it).
INSERT INTO [tblgroup] ([Id], [Groupname]) VALUES (3, 'Serology');
SET IDENTITY_INSERT [test_master] ON;
INSERT INTO [test_master] ([Test_Id], [Test_name], [groupid], [remark], [status], [Status6], [zipsastatus], [create_date], [RATE], [interpetation], [commentsd], [combinerecord], [abdmstcode]) VALUES
 (3, 'Widal Test', 3, '200', 0, '', 'N', '1', '1', '{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 A titre of 1/80 or more suggests enteric fever.\par}', '', 'Widal Test', '');
SET IDENTITY_INSERT [test_master] OFF;
INSERT INTO [tblfeaturename] ([Feature_id], [Test_id], [Feature_name], [Min_value], [Max_value], [unit], [sex], [status], [Status1], [Status2], [Status3], [Status5], [Duration], [firstvarlue], [secondvalure], [thirdvaluesd]) VALUES
 ('7', 3, 'Salmonella Typhi O', '', '', '', '0', '1', '1', '0', '0', '', '', '', '', ''),
 ('8', 3, 'Salmonella Typhi H', '', '', '', '0', '1', '2', '0', '0', '', '', '', '', ''),
 ('9', 3, 'Salmonella Typhi O', '', '', '', '1', '1', '1', '0', '0', '', '', '', '', ''),
 ('10', 3, 'Salmonella Typhi H', '', '', '', '1', '1', '2', '0', '0', '', '', '', '', ''),
 ('11', 3, 'Salmonella Typhi O', '', '', '', '2', '1', '1', '0', '0', '', '', '', '', ''),
 ('12', 3, 'Salmonella Typhi H', '', '', '', '2', '1', '2', '0', '0', '', '', '', '', '');

-- DischargeController / DischargewController
-- Two inpatients (tblreception_detail remark 'IPD', FinancialYear the open session): 901 admitted (Status 1) in bed 1,
-- 902 discharged (Status 6) from bed 2. A bed row with Status '2' (held), the patient-type row with Status '0', the
-- treating doctor, and the tblpatientdischarge row (no code inserts it; the summary save updates it).
-- ABHA no./address are kept in tblreception (pancard/voteridcard) and tblreception_detail (abhanumber/abhaaddress).
SET IDENTITY_INSERT [tblreception] ON;
INSERT INTO [tblreception] ([repid], [fax], [Patientname], [remark], [adharcard], [phno], [address], [Sex], [patinetage], [pancard], [voteridcard], [checkdate], [FinancialYear]) VALUES
 (901, 'Mr.', 'Ravi Kulkarni', 'Suresh Kulkarni', '91-1111-2222-3333', '9876500901', 'Kothrud, Pune', 'Male', '45', '91-1111-2222-3333', 'ravi.k@sbx', '1980-03-05', '7'),
 (902, 'Mrs.', 'Meena Joshi', 'Anil Joshi', '', '9876500902', 'Baner, Pune', 'Female', '38', '', '', '1987-07-21', '7');
SET IDENTITY_INSERT [tblreception] OFF;
SET IDENTITY_INSERT [tblreception_detail] ON;
INSERT INTO [tblreception_detail] ([rep_detailid], [repid], [goudno], [opdnoipdno], [remark], [Status], [FinancialYear], [Currentdate], [Time], [20newrecord5], [abhanumber], [abhaaddress], [weight]) VALUES
 (901, 901, 901, 501, 'IPD', 1, '7', '2025-01-10', '10:00 AM', '9001', '91-1111-2222-3333', 'ravi.k@sbx', '70'),
 (902, 902, 902, 502, 'IPD', 6, '7', '2025-01-08', '09:30 AM', '9002', '', '', '60');
SET IDENTITY_INSERT [tblreception_detail] OFF;
INSERT INTO [tblipddetailsforbad] ([Patientid], [RoomCategoryid], [roomno], [Status]) VALUES (901, '1', 1, '2'), (902, '1', 2, '2');
INSERT INTO [tblpatienttypeofaccordingcompnayandtpa] ([receptionid], [Status], [Status3], [Status5], [tpaid]) VALUES (901, '0', '', '', ''), (902, '0', '', '', '');
INSERT INTO [tblreceptiontreatmentdetails] ([Recptid], [doctorid], [treatmentid], [type], [FinancialYear], [date]) VALUES (901, 'D1', 1, 'IPD', '7', '2025-01-10'), (902, 'D1', 1, 'IPD', '7', '2025-01-08');
INSERT INTO [tblpatientdischarge] ([patienthid], [currentdiscar], [Time], [Status4], [dateofoperation], [statusf1], [statusf2], [statusf3], [statusf4], [Financialyear], [dischargeid]) VALUES
 (901, '2025-01-15', '11:00 AM', 'Normal', '', '', '', '', 'IPD', '7', '1'),
 (902, '2025-01-12', '12:00 PM', 'Normal', '', '', '', '', 'IPD', '7', '2');

-- IPDPrescriptionController
-- An admitted patient of its own (911, Status 1: in the ward), apart from the discharge pages' patients: the
-- admitted list joins dischargedoctorandtreatment; the prescription page takes the department and doctor from
-- tblreceptiontreatmentdetails (type 'IPD'). ABHA no./address in tblreception pancard/voteridcard.
SET IDENTITY_INSERT [tblreception] ON;
INSERT INTO [tblreception] ([repid], [fax], [Patientname], [remark], [adharcard], [phno], [address], [Sex], [patinetage], [pancard], [voteridcard], [checkdate], [FinancialYear]) VALUES
 (911, 'Mr.', 'Kiran Patil', 'Mohan Patil', '', '9876500911', 'Aundh, Pune', 'Male', '52', '91-4444-5555-6666', 'kiran.p@sbx', '1973-02-11', '7');
SET IDENTITY_INSERT [tblreception] OFF;
SET IDENTITY_INSERT [tblreception_detail] ON;
INSERT INTO [tblreception_detail] ([rep_detailid], [repid], [goudno], [opdnoipdno], [remark], [Status], [FinancialYear], [Currentdate], [Time], [20newrecord1], [20newrecord5], [abhanumber], [abhaaddress]) VALUES
 (911, 911, 911, 511, 'IPD', 1, '7', '2025-01-11', '11:00 AM', 'Dr. Asha Rao', '9011', '91-4444-5555-6666', 'kiran.p@sbx');
SET IDENTITY_INSERT [tblreception_detail] OFF;
INSERT INTO [dischargedoctorandtreatment] ([doctorid], [Recptid]) VALUES ('D1', 911);
INSERT INTO [tblreceptiontreatmentdetails] ([Recptid], [doctorid], [treatmentid], [type], [FinancialYear], [date]) VALUES (911, 'D1', 1, 'IPD', '7', '2025-01-11');

-- DischargeProcesController
-- Inpatients of its own, apart from the other pages' patients: 921, 923 and 924 admitted (Status 5: awaiting the
-- summary), 925 discharged (Status 6); 924 has no ABHA. 922 is 921's last OPD visit, whose chief complaint the
-- new summary starts from. Each has a bed, the patient-type row with Status '0', the IPD treatment row and the
-- tblpatientdischarge row the finalise updates.
SET IDENTITY_INSERT [tblreception] ON;
INSERT INTO [tblreception] ([repid], [fax], [Patientname], [remark], [adharcard], [phno], [address], [Sex], [patinetage], [pancard], [voteridcard], [checkdate], [FinancialYear]) VALUES
 (921, 'Mr.', 'Sunil Pawar', 'Ramesh Pawar', '91-2222-3333-4444', '9876500921', 'Wakad, Pune', 'Male', '61', '', '', '1964-05-01', '7'),
 (923, 'Mrs.', 'Asha Kale', 'Prakash Kale', '', '9876500923', 'Kharadi, Pune', 'Female', '47', '', '', '1978-09-12', '7'),
 (924, 'Mr.', 'Nitin Jadhav', 'Arun Jadhav', '', '9876500924', 'Warje, Pune', 'Male', '35', '', '', '1990-01-20', '7'),
 (925, 'Ms.', 'Pooja Shinde', 'Dilip Shinde', '', '9876500925', 'Pimpri, Pune', 'Female', '30', '', '', '1995-06-30', '7');
SET IDENTITY_INSERT [tblreception] OFF;
SET IDENTITY_INSERT [tblreception_detail] ON;
INSERT INTO [tblreception_detail] ([rep_detailid], [repid], [goudno], [opdnoipdno], [remark], [Status], [FinancialYear], [Currentdate], [Time], [20newrecord5], [abhanumber], [abhaaddress]) VALUES
 (921, 921, 921, 521, 'IPD', 5, '7', '2025-01-12', '09:00 AM', '9021', '91-2222-3333-4444', 'sunil.p@sbx'),
 (922, 921, 921, 21, 'OPD', 2, '7', '2025-01-11', '10:00 AM', '9022', '', ''),
 (923, 923, 923, 523, 'IPD', 5, '7', '2025-01-12', '10:00 AM', '9023', '91-5555-6666-7777', 'asha.k@sbx'),
 (924, 924, 924, 524, 'IPD', 5, '7', '2025-01-12', '11:00 AM', '9024', '', ''),
 (925, 925, 925, 525, 'IPD', 6, '7', '2025-01-05', '08:00 AM', '9025', '91-8888-9999-0000', 'pooja.s@sbx');
SET IDENTITY_INSERT [tblreception_detail] OFF;
INSERT INTO [tblipddetailsforbad] ([Patientid], [RoomCategoryid], [roomno], [Status]) VALUES (921, '1', 1, '2'), (923, '1', 2, '2'), (924, '1', 1, '2'), (925, '1', 2, '2');
INSERT INTO [tblpatienttypeofaccordingcompnayandtpa] ([receptionid], [Status], [Status3], [Status5], [tpaid]) VALUES (921, '0', '', '', ''), (923, '0', '', '', ''), (924, '0', '', '', ''), (925, '0', '', '', '');
INSERT INTO [tblreceptiontreatmentdetails] ([Recptid], [doctorid], [treatmentid], [type], [FinancialYear], [date]) VALUES
 (921, 'D1', 1, 'IPD', '7', '2025-01-12'), (922, 'D1', 1, 'OPD', '7', '2025-01-11'), (923, 'D1', 1, 'IPD', '7', '2025-01-12'),
 (924, 'D2', 2, 'IPD', '7', '2025-01-12'), (925, 'D1', 1, 'IPD', '7', '2025-01-05');
INSERT INTO [tblreceptiondetails] ([Recptid], [treatmentid], [doctorid], [Symptomsid], [date], [FinancialYear], [type], [Status1]) VALUES (922, 1, 'D1', 2, '2025-01-11', '7', 'OPD', '0');
INSERT INTO [tblpatientdischarge] ([patienthid], [currentdiscar], [Time], [Status4], [dateofoperation], [statusf1], [statusf2], [statusf3], [statusf4], [Financialyear], [dischargeid]) VALUES
 (921, '2025-01-20', '11:00 AM', 'Normal', '', '', '', '', 'IPD', '7', '21'),
 (923, '2025-01-20', '11:00 AM', 'Normal', '', '', '', '', 'IPD', '7', '23'),
 (924, '2025-01-20', '11:00 AM', 'Normal', '', '', '', '', 'IPD', '7', '24'),
 (925, '2025-01-09', '10:00 AM', 'Normal', '', '', '', '', 'IPD', '7', '25');
INSERT INTO [tblreceptioncheckupdetails] ([Recptid], [Checkupid], [Result], [Date], [doctorid], [FinancialYear], [type]) VALUES (922, 1, '92', '2025-01-11', 'D1', '7', 'OPD');

-- UploadController
-- The ABDM upload queue: one OPD visit (rep_detailid 9101) with a record of each OPD type waiting, and one IPD
-- visit (9102) with its discharge summary waiting. patientautoid = the visit's [20newrecord5], patientmasterid =
-- rep_detailid, statustype 0 = not uploaded yet; patientautoidcomnile is the care-context reference base.
SET IDENTITY_INSERT [tblreception] ON;
INSERT INTO [tblreception] ([repid], [20newrecord5], [Patientname], [fax], [Sex], [checkdate], [phno], [address], [remark], [FinancialYear]) VALUES
 (9101, '9101', 'Meena Joshi', 'Mrs.', 'Female', '1985-03-12', '9822000001', 'Kothrud, Pune', 'W/o Suresh Joshi', '7'),
 (9102, '9102', 'Arun Patil', 'Mr.', 'Male', '1970-08-20', '9822000002', 'Aundh, Pune', 'S/o Ramesh Patil', '7');
SET IDENTITY_INSERT [tblreception] OFF;
SET IDENTITY_INSERT [tblreception_detail] ON;
INSERT INTO [tblreception_detail] ([rep_detailid], [repid], [20newrecord5], [20newrecord1], [abhaaddress], [abhanumber], [Currentdate], [Time], [FinancialYear], [goudno], [opdnoipdno], [remark], [Status], [Statusdepartment]) VALUES
 (9101, 9101, 'UP9101', 'Dr. Asha Rao', 'meena.joshi@sbx', '91-5555-6666-7777', '2026-01-10', '10:30 AM', '7', 9101, 501, 'OPD', 2, 'ALL'),
 (9102, 9102, 'UP9102', 'Dr. Vikram Singh', 'arun.patil@sbx', '91-4444-3333-2222', '2026-01-05', '09:00 AM', '7', 9102, 601, 'IPD', 2, 'ALL');
SET IDENTITY_INSERT [tblreception_detail] OFF;
SET IDENTITY_INSERT [tblopdbilling] ON;
INSERT INTO [tblopdbilling] ([id], [patienthid], [Departmentbillno], [currentdate], [androidstatus4], [Discount], [totalbalance], [Activesession], [Statusdepartment]) VALUES
 (9101, 9101, 701, '2026-01-10', 1180, 0, 0, '7', 'ALL');
SET IDENTITY_INSERT [tblopdbilling] OFF;
-- The vaccine given at the visit (billed as type 'SV'): Subcategory = vaccine, chargname = maker, types = lot, status2n = dose.
INSERT INTO [tblchargmaster] ([id], [Categoryname], [Subcategory], [chargname], [chargamount], [status], [Status1], [status5], [Status6], [Statusfi1], [zipsastatus], [Statusdepartment], [secondstatus], [types]) VALUES
 (91, 'Vaccination', 'Hepatitis B vaccine', 'Serum Institute of India', '250', '0', '5', 'HBV01', '1', '1', 'N', 'ALL', '', 'LOT-HB-2026');
INSERT INTO [tblopdbillingdetails] ([opdmasteid], [patienthid], [testid], [type], [status1n], [status2n], [currentdate], [Activesession]) VALUES
 (9101, 9101, 91, 'SV', 1, '1', '2026-01-10', '7');
-- What the doctor wrote: complaint, vitals, body measurement, one medicine, one test with its result, the follow-up.
INSERT INTO [tblreceptiondetails] ([Recptid], [Symptomsid], [doctorid], [FinancialYear]) VALUES (9101, 1, 'D1', '7');
INSERT INTO [tblreceptioncheckupdetails] ([Recptid], [Checkupid], [Result], [FinancialYear]) VALUES (9101, 1, '72', '7'), (9101, 4, '58', '7');
INSERT INTO [tblreceptionmedicineopddetails] ([Recptid], [medicineid], [Disageid], [wayofuse], [a20newrecord5], [field3], [FinancialYear]) VALUES
 (9101, 1, 2, 1, 'For fever', 'Oral', '7');
INSERT INTO [tblreceptiontreatmentdetails] ([Recptid], [doctorid], [treatmentid], [FinancialYear]) VALUES (9101, 'D1', 1, '7'), (9102, 'D2', 2, '7');
INSERT INTO [tblopdtable] ([Patientid], [Patientname], [Finaldate], [Status5], [Status6], [FinancialYear]) VALUES
 (9101, 'Meena Joshi', '2026-01-10', '2026-01-17 10:30 AM', '2026-01-17 11:00 AM', '7');
SET IDENTITY_INSERT [tblreceptiontestopddetails] ON;
INSERT INTO [tblreceptiontestopddetails] ([rectestopdsid], [Recptid], [testid], [teststatus], [status], [Date], [Time], [status5], [FinancialYear]) VALUES
 (9101, 9101, 1, '4', '0', '2026-01-10', '10:45 AM', '', '7');
SET IDENTITY_INSERT [tblreceptiontestopddetails] OFF;
INSERT INTO [tblpathologyprocess] ([receiptmasterid], [patientid], [testid], [featureid], [actualvalues], [dated], [timedd], [testtype], [valuestatus]) VALUES
 (9101, 9101, 1, '2', '13.2', '2026-01-10', '11:30 AM', '', '');
INSERT INTO [aaatbllabidforpathlab] ([patinethid], [Status2]) VALUES (9101, 1);
SET IDENTITY_INSERT [19abdmpriscriptiondetailsdfi] ON;
INSERT INTO [19abdmpriscriptiondetailsdfi] ([id], [prescriptiontype], [abhanumber], [addressnew], [patientautoid], [patientmasterid], [statustype], [count11], [patientautoidcomnile], [secondid]) VALUES
 (9101, 'Prescription', '91-5555-6666-7777', 'meena.joshi@sbx', 'UP9101', 9101, 0, 0, 'UP9101-2', '2'),
 (9102, 'OPConsultation', '91-5555-6666-7777', 'meena.joshi@sbx', 'UP9101', 9101, 0, 0, 'UP9101-3', '3'),
 (9103, 'WellnessRecord', '91-5555-6666-7777', 'meena.joshi@sbx', 'UP9101', 9101, 0, 0, 'UP9101-4', '4'),
 (9104, 'DiagnosticReport', '91-5555-6666-7777', 'meena.joshi@sbx', 'UP9101', 9101, 0, 0, 'UP9101-5', '5'),
 (9105, 'ImmunizationRecord', '91-5555-6666-7777', 'meena.joshi@sbx', 'UP9101', 9101, 0, 0, 'UP9101-6', '6'),
 (9106, 'HealthDocumentRecord', '91-5555-6666-7777', 'meena.joshi@sbx', 'UP9101', 9101, 0, 0, 'UP9101-7', '7'),
 (9107, 'Invoice', '91-5555-6666-7777', 'meena.joshi@sbx', 'UP9101', 9101, 0, 0, 'UP9101-9', '9'),
 (9108, 'DischargeSummary', '91-4444-3333-2222', 'arun.patil@sbx', 'UP9102', 9102, 0, 0, 'UP9102-8', '8');
SET IDENTITY_INSERT [19abdmpriscriptiondetailsdfi] OFF;

-- AccountReportController
-- The collections that the IPD and Ayushman billing of the larger program write (nothing here writes them), shown
-- for 2025-01-01 to 2025-01-31: 901's pathology bill (typeofdepartment 'P') and ward advance (the user's department),
-- 902's final bill at discharge with its treating doctor, and for 921's OPD visit 922 an Ayushman bill and a
-- pathology bill (Statusdepartment 'P'). Status3 = discount, userid joins tbllab.
INSERT INTO [tblpatienttransaction] ([transactioid], [Patient_id], [FinancialYear], [Date], [receiptmainid], [typeofdepartment], [Amount], [Status3], [balanceamount], [ReturnAMount]) VALUES
 ('1', 901, '7', '2025-01-11', 'R-1', 'P', 250, 0, 0, 0),
 ('2', 901, '7', '2025-01-10', 'R-2', 'ALL', 5000, 0, 0, 0),
 ('3', 902, '7', '2025-01-12', 'R-3', 'ALL', 18000, 500, 1500, 0);
INSERT INTO [dischargedoctorandtreatment] ([doctorid], [Recptid]) VALUES ('D1', 902);
INSERT INTO [tblopdbillingAyushman] ([patienthid], [Departmentbillno], [currentdate], [androidstatus4], [toalreceive], [Discount], [totalbalance], [ReturnAmount], [status113], [Paymod], [Statusdepartment], [userid]) VALUES
 (922, 1, '2025-01-11', '300', 300, 0, 0, 0, 0, 'Cash', 'ALL', 1);
SET IDENTITY_INSERT [tblopdbilling] ON;
INSERT INTO [tblopdbilling] ([id], [patienthid], [Departmentbillno], [currentdate], [androidstatus4], [toalreceive], [Discount], [totalbalance], [ReturnAmount], [status113], [Paymod], [Activesession], [Statusdepartment], [userid]) VALUES
 (922, 922, 1, '2025-01-11', 250, 250, 0, 0, 0, 0, 'Cash', '7', 'P', 1);
SET IDENTITY_INSERT [tblopdbilling] OFF;
