namespace WebApplication1.Models
{
    public class Menuvalnelor
    {
        public string?  MenuName {get;set;}
        public string?  submenu {get;set;}
        public string?  username {get;set;}
        public string? Tag {get;set;}
        public string? MenuName1 {get;set;}
        public string? PermissionStatus {get;set;}

        /// <summary>
        /// Starts empty so child menus can be added without a null check, which builds a nested
        /// menu tree.
        /// </summary>
        public List<Menuvalnelor> SubMenus { get; set; } = new List<Menuvalnelor>();
    }
}
