/*
 * Holds one row of values as public, settable string properties, with no parsing, defaults or
 * validation inside the type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WebApplication1.Models
{
    /// <summary>
    /// As a record, two instances are equal when every property matches, so changing any public
    /// setter also changes equality and hash code.
    /// </summary>
    public record ProductModel
    {
        public string Descriptioncomment { get; set; }
        public string widalreprot { get; set; }
        public string Test_id { get; set; }
        public string Feature_id { get; set; }
        public string Actual_value { get; set; }
        public string Feature_name { get; set; }
        /// <summary>
        /// The limits are held as text, so comparing them directly follows string order, where "10"
        /// sorts before "9".
        /// </summary>
        public string Min_value { get; set; }
        public string Max_value { get; set; }
        public string unit {get;set;} 
        public string Status2 {get;set;}
        public string Status3 {get;set;}
        public string Status1 {get;set;}
        public string Formula { get;set;}
        public string Duration { get;set;} 
        public string remark { get;set;}
        public string rectestopdsid { get;set;} 
        public string Recptid { get;set;} 
        public string firstvarlue { get;set;} 
        public string secondvalure { get;set;} 
        public string thirdvaluesd { get;set;} 
    }
}
