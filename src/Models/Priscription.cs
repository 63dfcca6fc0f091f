/*
 * Holds the form, dropdown and report data for the application's MVC views in one large
 * Priscription model, with a few small record types beside it. Most members are independent
 * auto-properties. Validation and label attributes steer model validation and generated labels.
 * SelectListItem lists carry dropdown options, and lists of Priscription itself carry table rows.
 * The only computed members are the three age properties, which all derive from dateofbirthabha
 * through one private calculation against today's date. The classes at the end hold profile, token
 * and account data in shapes of their own.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace WebApplication1.Models
{
    /// <summary>
    /// One flat class serves many screens at once, so any single view fills only a few of its
    /// members and the rest keep their defaults: null for strings and lists, 0 for numbers, false
    /// for the bool. Adding a property here does not affect existing members. Renaming one changes
    /// the form field name that model binding matches and the label key that views read, so both
    /// sides must change together.
    /// </summary>
    public class Priscription
    {
        public string Description { get; set; }
        public string HospitalnameTestname { get; set; }
        public string HospitalnameTestnameusername { get; set; }
        public string Testnameid { get; set; }
        [Display(Name = "TestName")]
        public string Testname { get; set; }
        [Display(Name = "Receiptmasteidtest")]
        public string Receiptmasteidtest { get; set; }
        /// <summary>
        /// DisplayName comes from System.ComponentModel and Display(Name) from DataAnnotations. MVC
        /// label helpers read either one, so the mix of the two attributes in this class gives the
        /// same kind of label text.
        /// </summary>
        [DisplayName("Token No.")]
        public string TokenNO { get; set; }
        [DisplayName("Name")]
        public string TokenName { get; set; }
        [DisplayName("Gender")]
        public string TokenGender { get; set; }
        [DisplayName("Ph No.")]
        public string TokenPhno { get; set; }
        [DisplayName("Address")]
        public string TokenAddress { get; set; }
        [DisplayName("ABHA Address")]
        public string TokenAbhaaddress { get; set; }
        [DisplayName("ABHA No.")]
        public string TokenAbhano { get; set; }
        [Display(Name = "Agree to Terms")]
        public bool AgreeToTerms { get; set; }
        public string EncryptedData11 { get; set; }
        public string TxnId { get; set; }
        /// <summary>
        /// Null until code assigns a list. Views that loop over it need a null check or an
        /// initialised list.
        /// </summary>
        public List<string> AbhaAddressList { get; set; }
        /// <summary>
        /// Each SelectListItem list here is followed by a nullable int. Being nullable, that int
        /// can stay empty, which keeps "nothing chosen" apart from an id of 0.
        /// </summary>
        public List<SelectListItem> ComDrrefrencedropdown { get; set; }
        public int? refrenceId { get; set; }
        public List<SelectListItem> paytenttypelist { get; set; }
        public int? patienttypeId { get; set; }
        public List<SelectListItem> companynamelist { get; set; }
        public int? companynameId { get; set; }
        public List<SelectListItem> insurancecompanylist { get; set; }
        public int? insurancecompanyId { get; set; }
        public List<SelectListItem> tpanamelist { get; set; }
        public int? tpanameId { get; set; }
        public List<SelectListItem> Fruits { get; set; }
        public int? DesignationId { get; set; }
        public List<SelectListItem> Fruitsinvoicebilling { get; set; }
        public int? DesignationIdinvoicebilling { get; set; }
        public List<SelectListItem> Fruitschargename { get; set; }
        public int? chargemasteridId { get; set; }
        public string chargemasteridIdIPD { get; set; }
        public string doctorenamestringname { get; set; }
        public string departmentnamestringname { get; set; }
        public List<SelectListItem> Paymodedetailsdlist { get; set; }
        public List<SelectListItem> PatientGenderm { get; set; }
        /// <summary>
        /// Unlike the nullable ids around it, this is a plain int, so it reads 0 whenever no value
        /// is supplied and cannot express "not chosen".
        /// </summary>
        public int gendermasteridm { get; set; }
        public List<SelectListItem> Fruitsorganisation { get; set; }
        public int? DesignationIdorganisation { get; set; }
        public List<SelectListItem> PatientGender { get; set; }
        public int gendermasterid { get; set; }
        public string abdmvalueswokdidid { get; set; }
        public string Cardnumber { get; set; }
        public string Policynumber { get; set; }
        public string txtCustomer { get; set; }
        public string hfCustomer { get; set; }
        [DisplayName("DepartmentName")]
        public string Departmentfinalname { get; set; }
        [Display(Name = "Mode")]
        public string paymodename { get; set; }
        public int paymodenamemasterid { get; set; }
        /// <summary>
        /// Required makes model validation fail when Rate1 is missing. This is separate from the
        /// Rate property further down, which defaults to "0" and carries no validation.
        /// </summary>
        [Required]
        [Display(Name = "Rate")]
        public string Rate1 { get; set; }

        /// <summary>
        /// Required, as used here, rejects null, empty and whitespace-only strings, because
        /// AllowEmptyStrings is left false. ModelState is invalid until Name and each other
        /// Required member below are filled.
        /// </summary>
        [Required]
        public string Name { get; set; }
        public string abhaAddress { get; set; }
        public string fullName { get; set; }
        [Required(ErrorMessage = "Patienttype name is required.")]
        public string paymenttype { get; set; }
        /// <summary>
        /// Labels generated for PatientName read "Type", while its validation message refers to the
        /// patient name; the two attributes are independent.
        /// </summary>
        [Display(Name = "Type")]
        [Required(ErrorMessage = "Patientname is required.")]
        public string PatientName { get; set; }
        [Required(ErrorMessage = "Father Name is required.")]
        public string FatherName { get; set; }
        [Required(ErrorMessage = "Address Name is required.")]
        public string Address { get; set; }
        /// <summary>
        /// The pattern accepts ten digits grouped 3-3-4, with optional parentheses around the first
        /// group and an optional dash, dot or space between groups. For example, "(123) 456-7890",
        /// "123.456.7890" and "1234567890" match. A leading plus sign or country code makes the
        /// whole value fail, because the pattern is anchored at both ends.
        /// </summary>
        [Required(ErrorMessage = "Contact No. is required.")]
        [Display(Name = "Contact No.")]
        [DataType(DataType.PhoneNumber)]
        [RegularExpression(@"^\(?([0-9]{3})\)?[-. ]?([0-9]{3})[-. ]?([0-9]{4})$", ErrorMessage = "Not a valid phone number")]
        public string PhoneNumber { get; set; }
        [Required(ErrorMessage = "Patient Age is required.")]
        public string PatientAge { get; set; }
        [Required(ErrorMessage = "Gender is required.")]
        public string Gender { get; set; }
        [Required(ErrorMessage = "Emailid is required.")]
        public string Emailid { get; set; }
        public string Documentid { get; set; }
        /// <summary>
        /// The amount fields are doubles defaulting to 0, so a view that never sets them shows zero
        /// rather than an empty value.
        /// </summary>
        [Display(Name = "Total")]
        public double Totalamount { get; set; }
        [Display(Name = "Receive Amt")]
        public double Totalreceiveamount { get; set; }
        [Display(Name = "Receive")]
        public double Totalreceiveamount2 { get; set; }
        public double Totaldiscountamount { get; set; }
        [Display(Name = "Balance")]
        public double Totalbalanceamount { get; set; }
        public int status113 { get; set; }
        public double Totalreturnamount { get; set; }
        public double comsrno { get; set; }
        /// <summary>
        /// The lists typed as Priscription hold table rows, and each row is a whole Priscription in
        /// which only the columns that row needs are set. They stay null until filled, so loops
        /// over them need a null check.
        /// </summary>
        public List<Priscription> OPDBILLINGONLYDETAILSD { get; set; }
        public List<Priscription> OPDBILLINGONLYDETAILSD1 { get; set; }
        public string concatPatientname { get; set; }
        public string testmasterid { get; set; }
        public string Email { get; set; }
        public List<SelectListItem> Customers { get; set; }
        public string Chiefcomplaintname { get; set; }
        public string Chiefcomplaintnameid { get; set; }
        public string Chiefcomplaintname1 { get; set; }
        public string Chiefcomplaintnameid1 { get; set; }
        public string currentdinfaldatenew { get; set; }
        public string currentdinfaltimenew { get; set; }
        public string Chiefcomplaintname2 { get; set; }
        public string resioncodedurationwi1 { get; set; }

        public string Chiefcomplaintnameid2 { get; set; }
        public string Chiefcomplaintname3 { get; set; }
        public string Chiefcomplaintnameid3 { get; set; }
        public string Investgationtyupeofpriscritp { get; set; }
        public string medicinefinalname { get; set; }
        public string medicinedosagefinaname { get; set; }
        public string medicinewayofusedfinalname { get; set; }
        public string medicinesaltdetaisldusedfinalname { get; set; }
        public string priscriptnextappointmentdate { get; set; }
        public string priscriptremarkdetailsdfinal { get; set; }
        public List<Priscription> opdpatientduplicatereportlist { get; set; }
        public List<Priscription> usersinfo { get; set; }
        public List<Priscription> billingprovessinvoiceshowrecord { get; set; }
        public string FInaldateofpriscriptdetailsd { get; set; }
        public string treatementdetaimmasterid { get; set; }
        public string doctormdetailsmasterid { get; set; }
        public string Priscriptionchiefcomplaintsdfinal { get; set; }
        public string Priscriptionvitalsdfinal { get; set; }
        public string Priscriptionadvicedetailsd { get; set; }
        public List<Priscription> OPDINVESTIGATIONLISTVIEW { get; set; }
        public List<Priscription> OPDMEDICINELISTVIEW { get; set; }
        public List<Priscription> OPDADVICELISTVIEW { get; set; }
        [Display(Name = "UHID")]
        public string ComUhidno { get; set; }
        [Display(Name = "OPD No.")]
        public int OPDOpdno { get; set; }
        [Display(Name = "Bill no.")]
        public int OPDBillno { get; set; }
        [Display(Name = "Patient Name")]
        public string ComPatientName { get; set; }
        [Display(Name = "Guardian Name")]
        public string Comfathername { get; set; }
        [Display(Name = "Aadhaar No.")]
        public string ComAdharcardno { get; set; }
        [Display(Name = "ABHA Address")]
        public string ComABHAAdharcardAddress { get; set; }
        [Display(Name = "ABHA Address")]
        public string ComABHAAdharcardAddressnew { get; set; }
        /// <summary>
        /// The lookaheads reject a value that starts or ends with a dot or underscore, that has two
        /// dots or that has two underscores. The character class then allows only letters, digits,
        /// dot and underscore. For example, "ab.c_d1" passes, while "_ab", "a..b" and "a_b_c" fail.
        /// RegularExpression treats null or empty as valid, and there is no Required here, so a
        /// blank value passes.
        /// </summary>
        [RegularExpression(@"^(?![._])(?!.*[._]$)(?!.*\..*\.)(?!.*_.*_)[A-Za-z0-9._]+$",
        ErrorMessage = "Only letters, numbers, one dot, and one underscore allowed; cannot start or end with special characters.")]
        public string ComABHAAdharcardAddressnewRam { get; set; }
        [Display(Name = "Contact No.")]
        public string ComPhoneno { get; set; }
        [Display(Name = "Dr.Refrence")]
        public string OPDDrrefrence { get; set; }
        [Display(Name = "Address")]
        public string ComAddress { get; set; }
        [Display(Name = "Gender")]
        public string Comsex { get; set; }
        [Display(Name = "Doctor Name")]
        public string OPDDoctorName { get; set; }
        public string Comtxtpolicyno { get; set; }
        public string comtxtcardnol { get; set; }
        public int Uhidautoid { get; set; }
        public int Patietnautoid { get; set; }
        public int Patietnautoidsecond { get; set; }
        public string ABHAPatietnautoid { get; set; }
        public int OPDbilautoid { get; set; }
        [Display(Name = "Due. Amt")]
        public string OPDDue { get; set; }
        public string COMpatienttype { get; set; }
        [Display(Name = "Type")]
        public string COMpatientOPDIPDtype { get; set; }
        public string patienttyperegularorno { get; set; }
        /// <summary>
        /// A non-nullable DateTime that defaults to DateTime.MinValue when unset, in which case the
        /// age properties count from year 1.
        /// </summary>
        public DateTime dateofbirthabha { get; set; }
        public string dateofbirthabhanew { get; set; }
        /// <summary>
        /// Each age property calls CalculateAge afresh against DateTime.Today; nothing is cached
        /// between the three reads.
        /// </summary>
        public int AgeYears
        {
            get
            {
                return CalculateAge().Years;
            }
        }
        public int AgeMonths
        {
            get
            {
                return CalculateAge().Months;
            }
        }
        public int AgeDays
        {
            get
            {
                return CalculateAge().Days;
            }
        }
        /// <summary>
        /// Subtracts year, month and day separately, then borrows. For a birth on day 20 of month 3
        /// and today on day 5 of month 5 a year later: days = 5-20 = -15, plus the 31 days of month
        /// 3 gives 16, months = 2-1 = 1, years = 1. The days borrowed come from the birth month in
        /// the birth year, so a leap-year February birth adds 29. A birth date after today gives
        /// negative years.
        /// </summary>
        private (int Years, int Months, int Days) CalculateAge()
        {
            DateTime today = DateTime.Today;
            DateTime birthDate = dateofbirthabha;
            int years = today.Year - birthDate.Year;
            int months = today.Month - birthDate.Month;
            int days = today.Day - birthDate.Day;
            if (days < 0)
            {
                days += DateTime.DaysInMonth(birthDate.Year, birthDate.Month);
                months--;
            }
            // Covers a birthday not yet reached this year. For example, birth month 10 and today's
            // month 3 give months = -7, which becomes 5, and years drops by one.
            if (months < 0)
            {
                months += 12;
                years--;
            }
            return (years, months, days);
        }
        public string abhadetailsprofileimagephooto { get; set; }
        public string tokennofordownloadvalueskdd { get; set; }

        /// <summary>
        /// Holds Account records, the same type RootObject carries in its own Accounts list.
        /// </summary>
        public List<Account> Accounts { get; set; }
        public List<Priscription> Fillrecordopdcollectionreport { get; set; }
        public string FirstCurrentdate { get; set; }
        public string secondCurrentdate { get; set; }
        [Display(Name = "Date")]
        public string Curentdateforreportbilling { get; set; }
        //-----  Abdm Model Farm---------
        [Display(Name = "Aadhaar No.")]
        public string ABDMAadhaarno { get; set; }
        /// <summary>
        /// The numbered variants are separate, unrelated strings; nothing in this class joins or
        /// checks them against ABDMAadhaarno.
        /// </summary>
        public string ABDMAadhaarno1 { get; set; }
        public string ABDMAadhaarno2 { get; set; }
        public string ABDMAadhaarno3 { get; set; }
        [Display(Name = "Aadhaar OTP.")]
        public string ABDMAadhaarOTP { get; set; }
        public string ABDMAadhaarOTPabha { get; set; }
        [Display(Name = "ABHA No.")]
        public string ABDMABHAno { get; set; }
        public string ABDMABHAno1 { get; set; }
        public string ABDMABHAno2 { get; set; }
        public string ABDMABHAno3 { get; set; }
        [Display(Name = "ABHA OTP.")]
        public string ABDMABHAOTP { get; set; }

        public string ABDMaltermobileno { get; set; }
        public string ABDMaltermobileno1 { get; set; }
        public string ABDMaltermobileOTP { get; set; }
        public string ABDMobilenoverify { get; set; }
        public string ABDMobilenootpverify { get; set; }
        public string ABHACardImageUrl { get; set; }
        public string ABHACardImageBase64 { get; set; }
        [Display(Name = "ABHA Address.")]
        public string ABDMAddressno { get; set; }
        [Display(Name = "ABHA OTP.")]
        public string ABDMaddressABHAOTP { get; set; }
        [Display(Name = "ABHA Address.")]
        public string ABDMAddressaadharno { get; set; }
        [Display(Name = "Aadhar OTP.")]
        public string ABDMaddressaadharOTP { get; set; }
        //----------Ward List-------
        public List<SelectListItem> wardnumberfilllist { get; set; }
        public string categorywardnumberstringname { get; set; }
        public string roombednumberstringname { get; set; }
        public int? wardnumberautomasterid { get; set; }
        public List<SelectListItem> roomnumberfilllist { get; set; }
        public int? roomnumberautomasterid { get; set; }
        // ----------Ward List-------
        public string comnMLCfirno { get; set; }
        public string comonICD10code { get; set; }
        /// <summary>
        /// These names match members of Account, but nothing in this class copies values between
        /// the two types.
        /// </summary>
        public string ABHANumber { get; set; }
        public string PreferredAbhaAddress { get; set; }
        public string profilePhoto { get; set; }
        public string Dob { get; set; }
        public string VerifiedStatus { get; set; }
        public string VerificationType { get; set; }
        public string Status { get; set; }
        public string firstname { get; set; }
        public string secondname { get; set; }
        public string lastname { get; set; }
        public string dateofbirthdae { get; set; }
        public string addresdkddk { get; set; }
        public string stateNamekddk { get; set; }
        public string districtNamekddk { get; set; }
        public string messaekdkdkdk { get; set; }
        public string ABHAStatusdetaild { get; set; }
        public string abdmuhiddetaildcreateindex { get; set; }
        public string abdmabhadrressdetaildcreateindex { get; set; }
        public string pinCodekddk { get; set; }
        public string mobilekddk { get; set; }
        public string mobilekddk1 { get; set; }
        public string abhaNumberkddk1 { get; set; }
        public string abhaAddresskddk { get; set; }
        public string fullNamekddk { get; set; }
        public string genderfinald { get; set; }
        //----------Start IPD List-------
        public List<SelectListItem> COMCHIEFCOMPLAINT { get; set; }
        public string comtxtChiefComplaint { get; set; }
        public int? txtchiefcomplaintdetaild { get; set; }
        public List<SelectListItem> COMPROVISIONALDIAGNOSIS { get; set; }
        public string comtxtprovisioanldiagnosis { get; set; }
        public int? txtprovisiaonaldiagnosisdetaild { get; set; }
        public List<SelectListItem> COMPEXAMFINDINGDETAILSD { get; set; }
        public string comtxtexaminationfinading { get; set; }
        public int? txtexamifindinfdetaild { get; set; }
        public List<SelectListItem> COMVITALDETAILSD { get; set; }
        public string comtxtvitalnames { get; set; }
        public string comtxtvitalresutlnames { get; set; }
        public int? txtvitalnamedetaild { get; set; }
        public List<SelectListItem> COMINVESTIGATIONDETAILSD { get; set; }
        public List<SelectListItem> COMINVESTIGATIONDETAILSDold { get; set; }
        public string comtxtINVESTIGATIONnames { get; set; }
        public string comtxtinvestigationtypenames { get; set; }
        public int? txtinvestigationnamedetaild { get; set; }
        public int? txtinvestigationnamedetaildold { get; set; }
        public List<SelectListItem> COMADVICEDETAILSDIAGNOSIS { get; set; }
        public string comtxtADVIECEdiagnosis { get; set; }
        public int? txtadviceddetailsddetaild { get; set; }
        public List<SelectListItem> COMpasthistoryDETAILSDIAGNOSIS { get; set; }
        public string comtxtpasthistorydiagnosis { get; set; }
        public int? txtpasthistorydetailsddetaild { get; set; }
        public List<SelectListItem> COMfamiltyAllergyhisotyrDETAILSDIAGNOSIS { get; set; }
        public string comtxtfamiltyAllergyhisotyrdiagnosis { get; set; }
        public int? txtfamiltyAllergyhisotyrdetailsddetaild { get; set; }
        // medicine master

        public List<SelectListItem> COMmedicinemasternamedetailsd { get; set; }
        public int? txtmedicinemasterdetaild { get; set; }

        public List<SelectListItem> COMmedicinedosagenamedetailsd { get; set; }
        public int? txtmedicinedosagedetaild { get; set; }

        // medicine master
        public string wayofusewithmedince { get; set; }
        public string durationwithmedince { get; set; }
        public string resioncodedurationwithmedince { get; set; }
        public string txtFrom { get; set; }
        public string txtremark { get; set; }
        public int? treatmentid { get; set; }
        public string doctorid { get; set; }
        public List<SelectListItem> comboboxwayofusedworking { get; set; }
        public int? combowayofusedmasterid { get; set; }
        public List<Priscription> thiscodeforabdmfillreocrd { get; set; }
        public List<Priscription> Fillchiefcomplaintdetailsd { get; set; }
        public List<Priscription> Fillprovisioanldiagnosisdetailsd { get; set; }
        public List<Priscription> Fillfindingdetailsd { get; set; }
        public List<Priscription> Fillinvestigationdetailsd { get; set; }
        public List<Priscription> Fillvitaldetailsddetailsd { get; set; }
        public List<Priscription> Fillmedicinemasterdetailsd { get; set; }
        public List<Priscription> Filladviceseddetailsd { get; set; }
        public List<Priscription> Fillpasthistorydetailsd { get; set; }
        public List<Priscription> Fillfamilyallergeydetailsd { get; set; }
        //----------Done IPD List-------
        public int ABHAautoidName { get; set; }
        [Display(Name = "Name")]
        public string ABHAName { get; set; }
        [Display(Name = "ABHA Address")]
        public string ABHANumberabha { get; set; }
        [Display(Name = "Status")]
        public string ABHAStatus { get; set; }
        [Display(Name = "HIP")]
        public string ABHAHIP { get; set; }
        [Display(Name = "HIU")]
        public string ABHARequestby { get; set; }
        [Display(Name = "From")]
        public string ABHAExpiry { get; set; }
        [Display(Name = "To Date")]
        public string ABHAtodateExpiry { get; set; } 

        [Display(Name = "From")]
        public string ABHAFrom { get; set; }
        [Display(Name = "To")]
        public string ABHATo { get; set; }
        [Display(Name = "Consentid")]
        public string ABHAConsentid { get; set; }
        [Display(Name = "ID")]
        public string ABHAmasterid { get; set; }
        public string privatekey { get; set; }
        [Display(Name = "Hi Types")]
        public string ABHAhittypename { get; set; }
        [Display(Name = "Last Update")]
        public string Lastupdaetm3 { get; set; }
        [Display(Name = "checkbuttonstatus")]
        public string checkbuttonstatus { get; set; }
        public string todayfinaldatework { get; set; }
        /// <summary>
        /// A public field, not a property, initialised to an empty string rather than null. MVC
        /// model binding sets properties only, so this keeps its value unless code assigns it.
        /// </summary>
        public string checkstatuslkdd = "";
        /// <summary>
        /// Initialisers give Qty "1" and Rate and DoseNO "0", so a new instance already shows these
        /// values before anything is bound.
        /// </summary>
        public string Qty { get; set; } = "1";
        public string Rate { get; set; } = "0";
        public string DoseNO { get; set; } = "0";
        /// <summary>
        /// Nested inside Priscription, so outside code names it Priscription.ABHAProfileResponse.
        /// It groups a message and transaction id with a Tokens object and an ABHAProfile object,
        /// both null until assigned.
        /// </summary>
        public class ABHAProfileResponse
        {
            public string Message { get; set; }
            public string TxnId { get; set; }
            public Tokens Tokens { get; set; }
            public ABHAProfile ABHAProfile { get; set; }
        }
        /// <summary>
        /// Carries an access token and a refresh token, each with its own integer expiry.
        /// </summary>
        public class Tokens
        {
            public string Token { get; set; }
            public int ExpiresIn { get; set; }
            public string RefreshToken { get; set; }
            public int RefreshExpiresIn { get; set; }
        }
        /// <summary>
        /// All members are strings, including Dob and Photo, so no date or image parsing happens in
        /// this type.
        /// </summary>
        public class ABHAProfile
        {
            public string FirstName { get; set; }
            public string MiddleName { get; set; }
            public string LastName { get; set; }
            public string Dob { get; set; }
            public string Gender { get; set; }
            public string Photo { get; set; }
            public string Mobile { get; set; }
            public string Address { get; set; }
        }



    }

    /// <summary>
    /// A plain pair of reference number and display text, with no validation or behaviour.
    /// </summary>
    public class PatientCareContext
    {
        public string ReferenceNumber { get; set; }
        public string Display { get; set; }
    }
    /// <summary>
    /// The two flags are plain bools that default to false, so an Account whose verification flags
    /// were never set reads as unverified.
    /// </summary>
    public class Account
    {
        public string ABHANumber { get; set; }
        public string PreferredAbhaAddress { get; set; }
        public string Name { get; set; }
        public string Gender { get; set; }
        public string Dob { get; set; }
        public string VerifiedStatus { get; set; }
        public string VerificationType { get; set; }
        public string Status { get; set; }
        public string ProfilePhoto { get; set; }
        public bool KycVerified { get; set; }
        public bool MobileVerified { get; set; }
    }
    /// <summary>
    /// The top-level container holding transaction, auth and token values together with an Accounts
    /// list of Account and a single ABHA number and address. The list stays null unless assigned.
    /// </summary>
    public class RootObject
    {
        public string TxnId { get; set; }
        public string AuthResult { get; set; }
        public string Message { get; set; }
        public string Token { get; set; }
        public int ExpiresIn { get; set; }
        public List<Account> Accounts { get; set; }
        public string AbhaNumber { get; set; }
        public string AbhaAddress { get; set; }
    }

}
