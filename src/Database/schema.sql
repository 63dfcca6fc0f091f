-- Schema of every table the code names (T-SQL; the shape the stand-in SQL Server loads, see the brief's DDL contract).
-- Names and spellings are the code's own. Column types follow what the code does with each column:
-- numbers it compares, sums or numbers by MAX()+1 are numeric; FORMAT()ed columns are dates; payloads are NVARCHAR(MAX).
-- Defaults: the inserts leave out Status/Stautus and a few counters that the reads then filter on, so those
-- default to '0' / 0 (and the consent request times to the current time).

-- Login users (EF Core, AppDbContext.Users / ApplicationUser).
CREATE TABLE [dbo].[Users] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserNameProtected] NVARCHAR(MAX) NULL,
    [UserNameHash] NVARCHAR(64) NULL,
    [PasswordHash] NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[19abdmpriscriptiondetailsdfi] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abhanumber] NVARCHAR(500) NULL,
    [addressnew] NVARCHAR(4000) NULL,
    [bundaldetai] NVARCHAR(MAX) NULL,
    [count11] INT NULL DEFAULT (0),
    [patientautoid] NVARCHAR(500) NULL,
    [patientautoidcomnile] NVARCHAR(500) NULL,
    [patientmasterid] INT NULL,
    [pdfbyte] NVARCHAR(MAX) NULL,
    [prescriptiontype] NVARCHAR(500) NULL,
    [secondid] NVARCHAR(500) NULL,
    [statustype] INT NULL,
    [statuswork] NVARCHAR(500) NULL DEFAULT ('0'),
    [typeb] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[19abundaleabdmn] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abhaAddresskddk] NVARCHAR(4000) NULL,
    [abhaNumberkddk1] NVARCHAR(500) NULL,
    [addresdkddk] NVARCHAR(500) NULL,
    [base64Image] NVARCHAR(MAX) NULL,
    [dateofbirthdae] NVARCHAR(500) NULL,
    [districtNamekddk] NVARCHAR(500) NULL,
    [firstname] NVARCHAR(500) NULL,
    [fullNamekddk] NVARCHAR(500) NULL,
    [genderfinald] NVARCHAR(500) NULL,
    [lastname] NVARCHAR(500) NULL,
    [messageboxdd] NVARCHAR(500) NULL,
    [mobilekddk] NVARCHAR(500) NULL,
    [pinCodekddk] NVARCHAR(500) NULL,
    [secondname] NVARCHAR(500) NULL,
    [sessionid] NVARCHAR(100) NULL,
    [stateNamekddk] NVARCHAR(500) NULL,
    [statusd] NVARCHAR(500) NULL,
    [tokennof] NVARCHAR(MAX) NULL,
    [txtId] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[19abundaleabdmncreate] (
    [abhaAddresskddk] NVARCHAR(4000) NULL,
    [abhaNumberkddk1] NVARCHAR(500) NULL,
    [addresdkddk] NVARCHAR(500) NULL,
    [base64Image] NVARCHAR(MAX) NULL,
    [dateofbirthdae] NVARCHAR(500) NULL,
    [districtNamekddk] NVARCHAR(500) NULL,
    [firstname] NVARCHAR(500) NULL,
    [fullNamekddk] NVARCHAR(500) NULL,
    [genderfinald] NVARCHAR(500) NULL,
    [lastname] NVARCHAR(500) NULL,
    [messagedd] NVARCHAR(500) NULL,
    [mobilekddk] NVARCHAR(500) NULL,
    [pinCodekddk] NVARCHAR(500) NULL,
    [secondname] NVARCHAR(500) NULL,
    [sessionid] NVARCHAR(100) NULL,
    [stateNamekddk] NVARCHAR(500) NULL,
    [statusd] NVARCHAR(500) NULL,
    [tokennof] NVARCHAR(MAX) NULL,
    [txtId] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[a100] (
    [id] INT NOT NULL PRIMARY KEY,
    [Head] NVARCHAR(500) NULL,
    [new6] NVARCHAR(500) NULL,
    [status] INT NULL,
    [status1] NVARCHAR(500) NULL,
    [STATUS2] NVARCHAR(500) NULL,
    [STATUS3] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[a100opdpriscriptionopddetails] (
    [HEAD] NVARCHAR(500) NULL,
    [status] NVARCHAR(500) NULL,
    [status1] NVARCHAR(500) NULL,
    [Status3] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[a100paymode] (
    [id] INT NOT NULL PRIMARY KEY,
    [HEAD] NVARCHAR(500) NULL,
    [type] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[a101] (
    [id] INT NOT NULL PRIMARY KEY,
    [headname] NVARCHAR(500) NULL,
    [status1] NVARCHAR(500) NULL,
    [status2] NVARCHAR(500) NULL,
    [STATUSCODE1] NVARCHAR(500) NULL,
    [Statusdepartment] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[a10govermentscheame] (
    [id] INT NOT NULL PRIMARY KEY,
    [scheam] NVARCHAR(500) NULL,
    [status] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[a11aconditionondischargemaster] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [conditiondischargemasted] NVARCHAR(MAX) NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0')
);

CREATE TABLE [dbo].[a11atbldischargeconditionondischarge] (
    [conditionondischargeid] INT NULL,
    [Finaalyear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[a11atbldischargeinvestigation] (
    [Finaalyear] NVARCHAR(500) NULL,
    [investigationid] INT NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[a19abhanumberconsentrequest] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abhaaddress] NVARCHAR(4000) NULL,
    [abhanumber] NVARCHAR(500) NULL,
    [artifact] NVARCHAR(MAX) NULL,
    [checkbutton] NVARCHAR(500) NULL,
    [consentid] NVARCHAR(500) NULL,
    [contentrec] NVARCHAR(MAX) NULL,
    [expiredatef] NVARCHAR(100) NULL,
    [expirydate] NVARCHAR(500) NULL,
    [finaltoday] NVARCHAR(100) NULL,
    [fromdate] NVARCHAR(100) NULL,
    [hip] NVARCHAR(500) NULL,
    [linktoken] NVARCHAR(MAX) NULL,
    [patientname] NVARCHAR(500) NULL,
    [requestedby] NVARCHAR(500) NULL,
    [status] NVARCHAR(500) NULL DEFAULT ('0'),
    [statusd] NVARCHAR(500) NULL,
    [times] DATETIME NULL DEFAULT (GETDATE()),
    [todated] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[a19abhanumberconsentrequestfirst] (
    [abhaaddress] NVARCHAR(4000) NULL,
    [abhanumber] NVARCHAR(500) NULL,
    [consentid] NVARCHAR(500) NULL,
    [contentrec] NVARCHAR(MAX) NULL,
    [deniedstatu] NVARCHAR(500) NULL,
    [deniedtime] NVARCHAR(100) NULL,
    [expiredatef] NVARCHAR(100) NULL,
    [finaltoday] NVARCHAR(100) NULL,
    [fromdate] NVARCHAR(100) NULL,
    [hip] NVARCHAR(500) NULL,
    [linktoken] NVARCHAR(MAX) NULL,
    [patientname] NVARCHAR(500) NULL,
    [ramid] NVARCHAR(500) NULL,
    [requestedby] NVARCHAR(500) NULL,
    [statusd] NVARCHAR(500) NULL,
    [times] DATETIME NULL DEFAULT (GETDATE()),
    [todated] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[a19abhanumberconsentrequestsecond] (
    [abhaaddress] NVARCHAR(4000) NULL,
    [abhanumber] NVARCHAR(500) NULL,
    [consentid] NVARCHAR(500) NULL,
    [contentrec] NVARCHAR(MAX) NULL,
    [deniedtime] NVARCHAR(500) NULL,
    [expiredatef] NVARCHAR(100) NULL,
    [finaltoday] NVARCHAR(100) NULL,
    [fromdate] NVARCHAR(100) NULL,
    [hip] NVARCHAR(500) NULL,
    [linktoken] NVARCHAR(MAX) NULL,
    [patientname] NVARCHAR(500) NULL,
    [requestedby] NVARCHAR(500) NULL,
    [requestid] NVARCHAR(500) NULL,
    [statusd] NVARCHAR(500) NULL,
    [times] DATETIME NULL DEFAULT (GETDATE()),
    [todated] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[a1investigation] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [investigation] NVARCHAR(4000) NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0')
);

CREATE TABLE [dbo].[a200abdmlinktoken] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abhaaddress] NVARCHAR(4000) NULL,
    [abhanumber] NVARCHAR(500) NULL,
    [gendername] NVARCHAR(500) NULL,
    [linktoken] NVARCHAR(MAX) NULL,
    [namepatient] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [typeofpatien] NVARCHAR(500) NULL,
    [validmonth] NVARCHAR(100) NULL,
    [years] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[aaatbllabidforpathlab] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [patinethid] INT NULL,
    [Status2] INT NULL
);

CREATE TABLE [dbo].[aatbladviceforpatient] (
    [advicename] INT NULL,
    [Date1] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[ABDMRECORDSHOWONLINE] (
    [abhaAddresskddk] NVARCHAR(4000) NULL,
    [abhaNumberkddk1] NVARCHAR(500) NULL,
    [addresdkddk] NVARCHAR(500) NULL,
    [base64Image] NVARCHAR(MAX) NULL,
    [dateofbirthdae] NVARCHAR(500) NULL,
    [districtNamekddk] NVARCHAR(500) NULL,
    [firstname] NVARCHAR(500) NULL,
    [fullNamekddk] NVARCHAR(500) NULL,
    [genderfinald] NVARCHAR(500) NULL,
    [lastname] NVARCHAR(500) NULL,
    [messagedd] NVARCHAR(500) NULL,
    [mobilekddk] NVARCHAR(500) NULL,
    [pinCodekddk] NVARCHAR(500) NULL,
    [secondname] NVARCHAR(500) NULL,
    [stateNamekddk] NVARCHAR(500) NULL,
    [statusd] NVARCHAR(500) NULL,
    [tokennof] NVARCHAR(MAX) NULL,
    [txtId] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[abdmtblaccessuhid] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abhaautoid] NVARCHAR(500) NULL,
    [automasteid] NVARCHAR(500) NULL,
    [cdate] NVARCHAR(500) NULL,
    [consentid] NVARCHAR(500) NULL,
    [first1] NVARCHAR(500) NULL,
    [masterid] NVARCHAR(500) NULL,
    [nconsentid] NVARCHAR(500) NULL,
    [patientautoid] NVARCHAR(500) NULL,
    [requestmid] NVARCHAR(500) NULL,
    [second2] NVARCHAR(500) NULL,
    [status] NVARCHAR(500) NULL,
    [third3] NVARCHAR(500) NULL,
    [typerequest] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[abdmtblaccessuhidfinal] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [contenddetailsd] NVARCHAR(MAX) NULL,
    [masterid] NVARCHAR(500) NULL,
    [privatekey] NVARCHAR(MAX) NULL,
    [publickeys] NVARCHAR(MAX) NULL,
    [publickeyx509] NVARCHAR(MAX) NULL,
    [uploadid] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[Callbacks] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [callname] NVARCHAR(500) NULL,
    [EventData] NVARCHAR(MAX) NULL,
    [EventType] NVARCHAR(500) NULL,
    [hospitalid] NVARCHAR(500) NULL,
    [ReceivedAt] NVARCHAR(500) NULL,
    [status] NVARCHAR(500) NULL DEFAULT ('0')
);

CREATE TABLE [dbo].[dischargedoctorandtreatment] (
    [doctorid] NVARCHAR(500) NULL,
    [Recptid] INT NULL
);

CREATE TABLE [dbo].[insurencecompanydetails] (
    [companyandtypid] INT NULL,
    [insurencecompnayname] NVARCHAR(500) NULL,
    [insurencerid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[medicinefeature_master] (
    [Feature_Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Feature_name] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0'),
    [Status5] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[medicineformula] (
    [id] INT NOT NULL PRIMARY KEY,
    [MedicineFormulatext] NVARCHAR(4000) NULL
);

CREATE TABLE [dbo].[medicinelimit_master] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [Doctorfind] NVARCHAR(500) NULL,
    [Font] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0')
);

CREATE TABLE [dbo].[medicinemaster] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [Medicinename] NVARCHAR(500) NULL,
    [Remark] INT NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0'),
    [Status1] NVARCHAR(500) NULL,
    [Status2] NVARCHAR(500) NULL,
    [Status3] INT NULL,
    [Status4] NVARCHAR(500) NULL,
    [Status6] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[statusofcourseinhospital] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [stattusofpatientcoursehospital] NVARCHAR(4000) NULL
);

CREATE TABLE [dbo].[tblcallbackprofileshare] (
    [currenttoken] NVARCHAR(100) NULL,
    [f1] NVARCHAR(500) NULL,
    [f10] NVARCHAR(500) NULL,
    [f2] NVARCHAR(500) NULL,
    [f3] NVARCHAR(500) NULL,
    [f4] NVARCHAR(500) NULL,
    [f5] DATE NULL,
    [f6] NVARCHAR(500) NULL,
    [f7] NVARCHAR(500) NULL,
    [f8] NVARCHAR(500) NULL,
    [f9] NVARCHAR(500) NULL,
    [seconddate] DATETIME NULL,
    [status] NVARCHAR(500) NULL DEFAULT ('0'),
    [tokenno] NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[tblchargmaster] (
    [id] INT NOT NULL PRIMARY KEY,
    [Categoryname] NVARCHAR(500) NULL,
    [chargamount] NVARCHAR(500) NULL,
    [chargname] NVARCHAR(500) NULL,
    [secondstatus] NVARCHAR(500) NULL,
    [status] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [status5] NVARCHAR(500) NULL,
    [Status6] NVARCHAR(500) NULL,
    [Statusdepartment] NVARCHAR(500) NULL,
    [Statusfi1] NVARCHAR(500) NULL,
    [Subcategory] NVARCHAR(500) NULL,
    [types] NVARCHAR(500) NULL,
    [zipsastatus] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblcheckup] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [Description] NVARCHAR(4000) NULL,
    [Name] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0'),
    [status2] NVARCHAR(500) NULL,
    [Status6] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblcourseinthehospiral10new] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [stattusofpatientcoursehospital] NVARCHAR(4000) NULL
);

CREATE TABLE [dbo].[tbldiagnosisprovisional] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [dignosis] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0')
);

CREATE TABLE [dbo].[tbldischagetmedicicaldetails] (
    [madicinedetaislid] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Disageid] INT NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [medicineid] INT NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status5] NVARCHAR(500) NULL,
    [Status6] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbldischagetmedicicaldetails1dishcarge] (
    [recmedicineopdsid] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [a20newrecord5] NVARCHAR(500) NULL,
    [Afternoon] NVARCHAR(500) NULL,
    [Anytime] NVARCHAR(500) NULL,
    [Date] NVARCHAR(500) NULL,
    [Disageid] INT NULL,
    [doctorid] NVARCHAR(500) NULL,
    [Evening] NVARCHAR(500) NULL,
    [field3] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [medicineid] INT NULL,
    [Morning] NVARCHAR(500) NULL,
    [Night] NVARCHAR(500) NULL,
    [Recptid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status3] NVARCHAR(500) NULL,
    [Status6] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(500) NULL,
    [type] NVARCHAR(500) NULL,
    [wayofuse] INT NULL
);

CREATE TABLE [dbo].[tbldischagetonexaminationdetails] (
    [checkup] INT NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [resulat] NVARCHAR(500) NULL,
    [status] INT NULL DEFAULT (0),
    [Status1] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbldischargedetailsd11new] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [stattusofpatientcoursehospital] NVARCHAR(4000) NULL
);

CREATE TABLE [dbo].[tbldischargedetailsnewtableaddd] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [stattusofpatientcoursehospital] NVARCHAR(4000) NULL
);

CREATE TABLE [dbo].[tbldischargedetailsnewtableadddother1] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [stattusofpatientcoursehospital] NVARCHAR(4000) NULL
);

CREATE TABLE [dbo].[tbldischargedetailsnewtableadddother2] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [stattusofpatientcoursehospital] NVARCHAR(4000) NULL
);

CREATE TABLE [dbo].[tbldischargedetailsnewtableadddother3] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [stattusofpatientcoursehospital] NVARCHAR(4000) NULL
);

CREATE TABLE [dbo].[tbldischargedetailsnewtableadddother4] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [stattusofpatientcoursehospital] NVARCHAR(4000) NULL
);

CREATE TABLE [dbo].[tbldischargedetailsnewtableadddother5] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [stattusofpatientcoursehospital] NVARCHAR(4000) NULL,
    [status] INT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[tblDischargediagnosis] (
    [Date1] NVARCHAR(100) NULL,
    [dignosisname] INT NULL,
    [field3] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltable] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] INT NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltablecourseinthehosoptianew10] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] INT NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltabledischargedetailsdnew11] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] INT NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltabledischargedetailsdnew11newtableadd] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] NVARCHAR(4000) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltabledischargedetailsdnew11newtableaddother1] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] NVARCHAR(4000) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltabledischargedetailsdnew11newtableaddother2] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] NVARCHAR(4000) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltabledischargedetailsdnew11newtableaddother3] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] NVARCHAR(4000) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltabledischargedetailsdnew11newtableaddother4] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] NVARCHAR(4000) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltabledischargedetailsdnew11newtableaddother5] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] INT NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltablefamilyhistory] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] INT NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltablefinaldiagnosisdetails] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] INT NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltablesummaryofinvestigatinew9] (
    [bedno] NVARCHAR(500) NULL,
    [coursesinthehospotal] INT NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tbldischargefinaltablewithdoctorfindinP] (
    [FinancialYear] NVARCHAR(500) NULL,
    [patientdiagnosis] INT NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbldischargesurgicalprocedure] (
    [dischargid] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientdiagnosis] INT NULL,
    [patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbldoctorfind] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [Doctorfind] NVARCHAR(500) NULL,
    [Font] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0')
);

CREATE TABLE [dbo].[tbldoctortimetable] (
    [day] NVARCHAR(100) NULL,
    [doctorid] NVARCHAR(500) NULL,
    [doctortimetableid] INT NULL,
    [endtime] NVARCHAR(500) NULL,
    [starttime] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status2] NVARCHAR(500) NULL,
    [Status3] NVARCHAR(500) NULL,
    [Status4] NVARCHAR(500) NULL,
    [Status6] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbldosage] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Dosage] NVARCHAR(500) NULL,
    [noofdosage] NVARCHAR(500) NULL,
    [status] NVARCHAR(500) NULL DEFAULT ('0'),
    [Status1] NVARCHAR(500) NULL,
    [Status2] NVARCHAR(500) NULL,
    [Status3] NVARCHAR(500) NULL,
    [Status4] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbldr_profile] (
    [DoctorType] NVARCHAR(500) NULL,
    [Dr_id] NVARCHAR(500) NULL,
    [Dr_name] NVARCHAR(500) NULL,
    [status] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblfamilyhisory] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [stattusofpatientcoursehospital] NVARCHAR(4000) NULL,
    [status] INT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[tblfeaturename] (
    [Duration] NVARCHAR(500) NULL,
    [Feature_id] NVARCHAR(500) NULL,
    [Feature_name] NVARCHAR(500) NULL,
    [firstvarlue] NVARCHAR(500) NULL,
    [Max_value] NVARCHAR(500) NULL,
    [Min_value] NVARCHAR(500) NULL,
    [secondvalure] NVARCHAR(500) NULL,
    [sex] NVARCHAR(500) NULL,
    [status] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status2] NVARCHAR(500) NULL,
    [Status3] NVARCHAR(500) NULL,
    [Status5] NVARCHAR(500) NULL,
    [Test_id] INT NULL,
    [thirdvaluesd] NVARCHAR(500) NULL,
    [unit] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblfinaldiagnosisdetailsnew] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [stattusofpatientcoursehospital] NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[tblgroup] (
    [Id] INT NOT NULL PRIMARY KEY,
    [Groupname] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblHospitalization] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [dignosis] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0')
);

CREATE TABLE [dbo].[tblHospitalizationprocessdetailsd] (
    [recprovisionalsid] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [date] NVARCHAR(100) NULL,
    [doctorid] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [provisionaldiagnosisid] INT NULL,
    [Recptid] INT NULL,
    [Status1] NVARCHAR(500) NULL,
    [Stautus] INT NULL DEFAULT (0),
    [type] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblipddetailsforbad] (
    [Patientid] INT NULL,
    [RoomCategoryid] NVARCHAR(500) NULL,
    [roomno] INT NULL,
    [Status] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblipdrediologytable] (
    [Date] NVARCHAR(100) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [Patientid] NVARCHAR(500) NULL,
    [RadilogyMasterid] INT NULL,
    [Status] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblipdtable] (
    [Address] NVARCHAR(4000) NULL,
    [Currenttime] NVARCHAR(100) NULL,
    [Finaldate] NVARCHAR(100) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [Patientid] NVARCHAR(500) NULL,
    [Patientname] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbllab] (
    [id] INT NOT NULL PRIMARY KEY,
    [UID] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbllab_profile] (
    [20newrecord1] NVARCHAR(500) NULL,
    [20newrecord5] NVARCHAR(500) NULL,
    [city] NVARCHAR(500) NULL,
    [email] NVARCHAR(500) NULL,
    [Hospitalregtationno] NVARCHAR(500) NULL,
    [Lab_name] NVARCHAR(500) NULL,
    [logo_image] VARBINARY(MAX) NULL,
    [Mobile] NVARCHAR(500) NULL,
    [nabhlogo] NVARCHAR(500) NULL,
    [Panno] NVARCHAR(500) NULL,
    [Phone] NVARCHAR(500) NULL,
    [pincode] NVARCHAR(500) NULL,
    [state] NVARCHAR(500) NULL,
    [Statusfi1] NVARCHAR(500) NULL,
    [Statusofdepartment] NVARCHAR(500) NULL,
    [street] NVARCHAR(500) NULL,
    [web_site] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblmenutonoine] (
    [id] INT NOT NULL PRIMARY KEY,
    [Foldername] NVARCHAR(500) NULL,
    [MenuName] NVARCHAR(500) NULL,
    [MenuName1] NVARCHAR(500) NULL,
    [PermissionStatus] NVARCHAR(500) NULL,
    [submenu] NVARCHAR(500) NULL,
    [Tag] NVARCHAR(500) NULL,
    [tag1] NVARCHAR(500) NULL,
    [username] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblopdbilling] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Activesession] NVARCHAR(500) NULL,
    [androidstatus4] DECIMAL(18,2) NULL,
    [bankname] NVARCHAR(500) NULL,
    [chequedate] NVARCHAR(100) NULL,
    [chequeno] NVARCHAR(500) NULL,
    [currentdate] DATE NULL,
    [Departmentbillno] INT NULL,
    [Discount] DECIMAL(18,2) NULL,
    [head1] NVARCHAR(500) NULL,
    [head2] NVARCHAR(500) NULL,
    [head3] NVARCHAR(500) NULL,
    [head4] NVARCHAR(500) NULL,
    [head5] NVARCHAR(500) NULL,
    [head6] NVARCHAR(500) NULL,
    [patienthid] INT NULL,
    [Paymod] NVARCHAR(500) NULL,
    [Previousamount] NVARCHAR(500) NULL,
    [ReturnAmount] DECIMAL(18,2) NULL DEFAULT (0),
    [status112] NVARCHAR(500) NULL,
    [status113] INT NULL DEFAULT (0),
    [Status3] NVARCHAR(500) NULL,
    [Status4] NVARCHAR(500) NULL,
    [Status5] NVARCHAR(500) NULL,
    [Statusdepartment] NVARCHAR(500) NULL,
    [time] NVARCHAR(500) NULL,
    [toaladvanced] NVARCHAR(500) NULL,
    [toalreceive] DECIMAL(18,2) NULL,
    [totalbalance] DECIMAL(18,2) NULL,
    [userid] INT NULL
);

CREATE TABLE [dbo].[tblopdbillingAyushman] (
    [androidstatus4] NVARCHAR(500) NULL,
    [currentdate] DATE NULL,
    [Departmentbillno] INT NULL,
    [Discount] DECIMAL(18,2) NULL,
    [patienthid] INT NULL,
    [Paymod] NVARCHAR(500) NULL,
    [ReturnAmount] DECIMAL(18,2) NULL,
    [status113] INT NULL,
    [Statusdepartment] NVARCHAR(500) NULL,
    [toalreceive] DECIMAL(18,2) NULL,
    [totalbalance] DECIMAL(18,2) NULL,
    [userid] INT NULL
);

CREATE TABLE [dbo].[tblopdbillingdetails] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Activesession] NVARCHAR(500) NULL,
    [codes] NVARCHAR(500) NULL,
    [currentdate] DATE NULL,
    [head1] NVARCHAR(500) NULL,
    [head2] NVARCHAR(500) NULL,
    [opdmasteid] INT NULL,
    [patienthid] INT NULL,
    [Status1] INT NULL,
    [status1n] INT NULL,
    [status2] NVARCHAR(500) NULL,
    [status2n] NVARCHAR(500) NULL,
    [Status5] NVARCHAR(500) NULL,
    [Statusdepartment] NVARCHAR(500) NULL,
    [testid] INT NULL,
    [time] NVARCHAR(500) NULL,
    [type] NVARCHAR(500) NULL,
    [userid] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblopddoctorfindingdetails] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [date] NVARCHAR(100) NULL,
    [doctorfindid] INT NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [Font] NVARCHAR(500) NULL,
    [Patientid] INT NULL,
    [status] INT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[tblopddoctorfindingdetailsfood] (
    [date] NVARCHAR(100) NULL,
    [doctorfindid] INT NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [Font] NVARCHAR(500) NULL,
    [Patientid] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblopddoctorfindingdetailsfoodvaccination] (
    [date] NVARCHAR(500) NULL,
    [doctorfindid] INT NULL,
    [Patientid] NVARCHAR(500) NULL,
    [Status2] NVARCHAR(500) NULL,
    [Status7] DATE NULL
);

CREATE TABLE [dbo].[tblopdrediologytable] (
    [radiologydetailsid] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] NVARCHAR(100) NULL,
    [Doctorid] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [goudno] NVARCHAR(500) NULL,
    [Patientid] INT NULL,
    [RadilogyMasterid] INT NULL,
    [status] NVARCHAR(500) NULL,
    [Time] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tblopdtable] (
    [Address] NVARCHAR(4000) NULL,
    [Currenttime] DATE NULL,
    [Finaldate] DATE NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [Patientid] INT NULL,
    [Patientname] NVARCHAR(500) NULL,
    [pdfbyte] NVARCHAR(MAX) NULL,
    [Status] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [status5] NVARCHAR(100) NULL,
    [status6] NVARCHAR(100) NULL,
    [wellnestpdfbyte] NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[tbloperationname] (
    [id] INT NOT NULL PRIMARY KEY,
    [operationname] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblpathologyprocess] (
    [actualvalues] NVARCHAR(500) NULL,
    [dated] DATE NULL,
    [f1] NVARCHAR(500) NULL,
    [f2] NVARCHAR(500) NULL,
    [f3] NVARCHAR(500) NULL,
    [f4] NVARCHAR(500) NULL,
    [f5] NVARCHAR(500) NULL,
    [featureid] NVARCHAR(500) NULL,
    [patientid] INT NULL,
    [receiptmasterid] INT NULL,
    [remark] NVARCHAR(4000) NULL,
    [testid] INT NULL,
    [testtype] NVARCHAR(500) NULL,
    [timedd] NVARCHAR(500) NULL,
    [valuestatus] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblpatientdischarge] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [currentdiscar] DATE NULL,
    [dateofoperation] NVARCHAR(500) NULL,
    [dischargeid] NVARCHAR(500) NULL,
    [Financialyear] NVARCHAR(500) NULL,
    [nextappointment] DATE NULL,
    [patienthid] INT NULL,
    [status1] NVARCHAR(500) NULL,
    [Status4] NVARCHAR(500) NULL,
    [statusf1] NVARCHAR(100) NULL,
    [statusf2] NVARCHAR(100) NULL,
    [statusf3] NVARCHAR(500) NULL,
    [statusf4] NVARCHAR(500) NULL,
    [Time] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblpatientdocumentuploadforamdb] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [patientid] NVARCHAR(500) NULL,
    [patientautoid] INT NULL,
    [Name] NVARCHAR(500) NULL,
    [ContentType] NVARCHAR(500) NULL,
    [Data] VARBINARY(MAX) NULL,
    [status] NVARCHAR(500) NULL,
    [pdfbyte] NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[tblpatienttransaction] (
    [Amount] DECIMAL(18,2) NULL,
    [balanceamount] DECIMAL(18,2) NULL,
    [Date] DATE NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [Patient_id] INT NULL,
    [receiptmainid] NVARCHAR(500) NULL,
    [ReturnAMount] DECIMAL(18,2) NULL,
    [Status3] DECIMAL(18,2) NULL,
    [transactioid] NVARCHAR(500) NULL,
    [typeofdepartment] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblpatienttypeofaccordingcompnayandtpa] (
    [receptionid] INT NULL,
    [Status] NVARCHAR(500) NULL,
    [Status3] NVARCHAR(500) NULL,
    [Status5] NVARCHAR(500) NULL,
    [tpaid] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblpatienttypeofaccordingcompnayandtpaopd] (
    [companyid] NVARCHAR(500) NULL,
    [Financilayear] NVARCHAR(500) NULL,
    [packageid] NVARCHAR(500) NULL,
    [receptionid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status3] NVARCHAR(500) NULL,
    [Status5] NVARCHAR(500) NULL,
    [Status6] NVARCHAR(500) NULL,
    [statusn1] NVARCHAR(500) NULL,
    [tpaid] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblradiologyheadinganddetailswmapped] (
    [date] NVARCHAR(100) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL,
    [radiologyid] NVARCHAR(500) NULL,
    [status7] NVARCHAR(MAX) NULL,
    [typecase] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblradiologymaster] (
    [Id] INT NOT NULL PRIMARY KEY,
    [Description] NVARCHAR(4000) NULL,
    [Radiology] NVARCHAR(500) NULL,
    [Rate] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL,
    [Status1] INT NULL,
    [status5] NVARCHAR(500) NULL,
    [Subsession] NVARCHAR(500) NULL,
    [zipsastatus] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblradiologytypemaster] (
    [id] INT NOT NULL PRIMARY KEY,
    [Radiologytypemaster] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblreception] (
    [repid] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [20newrecord5] NVARCHAR(500) NULL,
    [address] NVARCHAR(4000) NULL,
    [adharcard] NVARCHAR(500) NULL,
    [bankacountno] NVARCHAR(500) NULL,
    [checkdate] DATE NULL,
    [Currentdate] NVARCHAR(100) NULL,
    [distincd] NVARCHAR(500) NULL,
    [doctorref] NVARCHAR(500) NULL,
    [fax] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [fname] NVARCHAR(500) NULL,
    [lname] NVARCHAR(500) NULL,
    [pancard] NVARCHAR(500) NULL,
    [Patientname] NVARCHAR(500) NULL,
    [Patienttype] NVARCHAR(500) NULL,
    [patinetage] NVARCHAR(500) NULL,
    [paymenttype] NVARCHAR(500) NULL,
    [phno] NVARCHAR(500) NULL,
    [photoimage] NVARCHAR(MAX) NULL,
    [pincode] NVARCHAR(500) NULL,
    [Previousamountstatus] NVARCHAR(500) NULL,
    [remark] NVARCHAR(4000) NULL,
    [Sex] NVARCHAR(500) NULL,
    [sname] NVARCHAR(500) NULL,
    [state] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [status5] NVARCHAR(500) NULL,
    [Status6] NVARCHAR(500) NULL,
    [Time] NVARCHAR(100) NULL,
    [TYPEOFCASE] NVARCHAR(500) NULL,
    [voteridcard] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblreception_detail] (
    [rep_detailid] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [20newrecord] NVARCHAR(500) NULL,
    [20newrecord1] NVARCHAR(500) NULL,
    [20newrecord5] NVARCHAR(500) NULL,
    [abhaaddress] NVARCHAR(4000) NULL,
    [abhanumber] NVARCHAR(500) NULL,
    [colldate] NVARCHAR(500) NULL,
    [colltime] NVARCHAR(500) NULL,
    [companyid] NVARCHAR(500) NULL,
    [companysname] NVARCHAR(500) NULL,
    [Currentdate] DATE NULL,
    [dod] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [firstfield] NVARCHAR(500) NULL,
    [goudno] INT NULL,
    [insurencecompanyname] NVARCHAR(500) NULL,
    [mopd] NVARCHAR(500) NULL DEFAULT ('0'),
    [opdnoipdno] INT NULL,
    [Patienttype] NVARCHAR(500) NULL,
    [paymenttype] NVARCHAR(500) NULL,
    [pdfbyte] NVARCHAR(MAX) NULL,
    [remark] NVARCHAR(4000) NULL,
    [repid] INT NULL,
    [ReturnAmount] NVARCHAR(500) NULL,
    [Status] INT NULL DEFAULT (0),
    [Status2] INT NULL,
    [Status6] NVARCHAR(500) NULL,
    [statusanb1] NVARCHAR(500) NULL,
    [statusanb5] NVARCHAR(500) NULL,
    [statusb1] NVARCHAR(500) NULL,
    [statusb2] NVARCHAR(500) NULL,
    [Statusdepartment] NVARCHAR(500) NULL,
    [statusn1] NVARCHAR(500) NULL,
    [statusn3] NVARCHAR(500) NULL,
    [statusn4] NVARCHAR(500) NULL,
    [statusn5] NVARCHAR(500) NULL,
    [Statusn6] NVARCHAR(500) NULL,
    [Time] NVARCHAR(100) NULL,
    [totalamount] NVARCHAR(500) NULL,
    [tpanamede] NVARCHAR(500) NULL,
    [vacinationbyte] NVARCHAR(MAX) NULL,
    [weight] NVARCHAR(500) NULL,
    [zipsastatus] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblreceptioncheckupdetails] (
    [Checkupid] INT NULL,
    [Date] NVARCHAR(100) NULL,
    [doctorid] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [Recptid] INT NULL,
    [Result] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Stautus] INT NULL DEFAULT (0),
    [type] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblreceptiondetails] (
    [recdetailsid] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [date] NVARCHAR(100) NULL,
    [doctorid] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [Recptid] INT NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(500) NULL,
    [Stautus] INT NULL DEFAULT (0),
    [Symptomsid] INT NULL,
    [treatmentid] INT NULL,
    [type] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblreceptionmedicineopddetails] (
    [recmedicineopdsid] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [a20newrecord5] NVARCHAR(500) NULL,
    [Afternoon] NVARCHAR(500) NULL,
    [Anytime] NVARCHAR(500) NULL,
    [Date] NVARCHAR(100) NULL,
    [Disageid] INT NULL,
    [doctorid] NVARCHAR(500) NULL,
    [Evening] NVARCHAR(500) NULL,
    [field3] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [medicineid] INT NULL,
    [Morning] NVARCHAR(500) NULL,
    [Night] NVARCHAR(500) NULL,
    [Recptid] INT NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status3] NVARCHAR(500) NULL,
    [Status6] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(500) NULL,
    [type] NVARCHAR(500) NULL,
    [wayofuse] INT NULL
);

CREATE TABLE [dbo].[tblreceptionprovisiondiagnosisdetails] (
    [date] NVARCHAR(100) NULL,
    [doctorid] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [provisionaldiagnosisid] INT NULL,
    [Recptid] INT NULL,
    [Status1] NVARCHAR(500) NULL,
    [Stautus] INT NULL DEFAULT (0),
    [type] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblreceptiontestopddetails] (
    [rectestopdsid] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] DATE NULL,
    [doctorid] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [pdfbyte] NVARCHAR(MAX) NULL,
    [Recptid] INT NULL,
    [status] NVARCHAR(500) NULL DEFAULT ('0'),
    [status5] NVARCHAR(MAX) NULL,
    [Stautus] INT NULL DEFAULT (0),
    [testid] INT NULL,
    [teststatus] NVARCHAR(500) NULL,
    [Time] NVARCHAR(100) NULL,
    [type] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblreceptiontreatmentdetails] (
    [date] NVARCHAR(100) NULL,
    [doctorid] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [Recptid] INT NULL,
    [Status7] NVARCHAR(500) NULL,
    [treatmentid] INT NULL,
    [type] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblroomename] (
    [id] INT NOT NULL PRIMARY KEY,
    [roomno] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblsendmedicinerequestforopd] (
    [combinefields] NVARCHAR(500) NULL,
    [Date] NVARCHAR(100) NULL,
    [Doctorname] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [MedicineName] NVARCHAR(500) NULL,
    [MedicineQuantity] NVARCHAR(500) NULL,
    [Patientid] NVARCHAR(500) NULL,
    [Status1] NVARCHAR(500) NULL,
    [Status2] NVARCHAR(500) NULL,
    [Status3] NVARCHAR(500) NULL,
    [Status5] NVARCHAR(500) NULL,
    [Status6] NVARCHAR(500) NULL,
    [Status7] NVARCHAR(500) NULL,
    [time] NVARCHAR(100) NULL
);

CREATE TABLE [dbo].[tblsessionmaster] (
    [sessionID] NVARCHAR(500) NULL,
    [status] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblSignificantHistory] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [dignosis] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0')
);

CREATE TABLE [dbo].[tblSignificantHistoryprocessdetailsd] (
    [recprovisionalsid] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [date] NVARCHAR(100) NULL,
    [doctorid] NVARCHAR(500) NULL,
    [FinancialYear] NVARCHAR(500) NULL,
    [provisionaldiagnosisid] INT NULL,
    [Recptid] INT NULL,
    [Status1] NVARCHAR(500) NULL,
    [Stautus] INT NULL DEFAULT (0),
    [type] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblsummaryofinvestiagan9new] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [stattusofpatientcoursehospital] NVARCHAR(4000) NULL
);

CREATE TABLE [dbo].[tblsymptionmaster] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0'),
    [status2] NVARCHAR(500) NULL DEFAULT ('0'),
    [Symptiomname] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblteacherreg] (
    [Eduquali] NVARCHAR(500) NULL,
    [Name] NVARCHAR(500) NULL,
    [Registrationno] NVARCHAR(500) NULL,
    [RegNO] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbltpacompanymaster] (
    [id] INT NOT NULL PRIMARY KEY,
    [Companyname] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbltpamaster] (
    [id] INT NOT NULL PRIMARY KEY,
    [Companyname] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbltreatmentmapping] (
    [doctorid] NVARCHAR(500) NULL,
    [treatmentid] NVARCHAR(500) NULL,
    [type] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tbltreatmentmaster] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Description] NVARCHAR(4000) NULL,
    [Status] INT NULL DEFAULT (0),
    [status1] NVARCHAR(500) NULL,
    [Statusdepartment] NVARCHAR(500) NULL,
    [Treatmentname] NVARCHAR(500) NULL,
    [zipsastatus] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[tblvaccinationmaster] (
    [Id] INT NOT NULL PRIMARY KEY,
    [vaccination] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[test_master] (
    [Test_Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [commentsd] NVARCHAR(500) NULL,
    [create_date] NVARCHAR(500) NULL,
    [groupid] INT NULL,
    [interpetation] NVARCHAR(MAX) NULL,
    [RATE] NVARCHAR(500) NULL,
    [remark] NVARCHAR(4000) NULL,
    [status] INT NULL DEFAULT (0),
    [Status6] NVARCHAR(500) NULL,
    [Test_name] NVARCHAR(500) NULL,
    [zipsastatus] NVARCHAR(500) NULL
);

CREATE TABLE [dbo].[zzztblSURGICALPRO] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [abdmstcode] NVARCHAR(500) NULL,
    [combinerecord] NVARCHAR(500) NULL,
    [Status] NVARCHAR(500) NULL DEFAULT ('0'),
    [text] NVARCHAR(4000) NULL
);

CREATE TABLE [dbo].[zzzzzzzzzsendopdsms] (
    [date1] DATE NULL,
    [departmen] NVARCHAR(500) NULL,
    [doctorid] NVARCHAR(500) NULL,
    [doctorname] NVARCHAR(500) NULL,
    [patientid] NVARCHAR(500) NULL
);
