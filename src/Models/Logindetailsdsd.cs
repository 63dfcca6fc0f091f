namespace WebApplication1.Models
{
    /// <summary>
    /// Carries login fields, dashboard totals and menu permission entries in one model.
    /// </summary>
    public class Logindetailsdsd
    {
        public int id {get;set;}
        public string? userammekkd {get;set;}
        public string? userpasswldammekkd {get;set;}
        public string? userpaswwtypedsd {get;set;}
        /// <summary>
        /// Dashboard figures are held as strings, not numbers.
        /// </summary>
        public string? Totalopdpatient {get;set;}
        public string? Totalcollectionopd {get;set;}
        public string? Totalipdpatient {get;set;}
         public List<Logindetailsdsd> usersinfoindexcollection { get; set; }
         public string? MenuName {get;set;}
        public string? submenu {get;set;}
        public string? username {get;set;}
        public string? Tag {get;set;}
        public string? MenuName1 {get;set;}
        public string? PermissionStatus {get;set;}

        /// <summary>
        /// Starts empty so child entries can be appended when building nested menus.
        /// </summary>
        public List<Logindetailsdsd> SubMenus { get; set; } = new List<Logindetailsdsd>();
    }
}
