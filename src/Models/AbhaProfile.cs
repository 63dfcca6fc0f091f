/*
 * Holds one person's ABHA profile: nullable strings for the identity, contact and address fields,
 * plus a bool for whether the mobile number has been verified.
 */
namespace WebApplication1.Models
{
    public class AbhaProfile
    {
 
 
        public string? ABHANumber { get; set; }
        public string? preferredAbhaAddress { get; set; }
        public string? mobile { get; set; }
        /// <summary>
        /// As a non-nullable bool, this property is false unless it is set.
        /// </summary>
        public bool mobileVerified { get; set; }
        public string? firstName { get; set; }
        public string? middleName { get; set; }
        public string? lastName { get; set; }
        public string? name { get; set; }
        /// <summary>
        /// The birth date is split into three separate strings, and nothing here checks that they
        /// form a valid date.
        /// </summary>
        public string? yearOfBirth { get; set; }
        public string? dayOfBirth { get; set; }
        public string? monthOfBirth { get; set; }
        public string? gender { get; set; }
        public string? profilePhoto { get; set; }
        public string? status { get; set; }
        public string? pincode { get; set; }
        public string? stateName { get; set; }
        public string? address { get; set; }
        public string? districtName { get; set; }
        public string? townName { get; set; }
    }
}
