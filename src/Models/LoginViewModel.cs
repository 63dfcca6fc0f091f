namespace WebApplication1.Models
{
    /// <summary>
    /// One menu permission row of the logged-in user, and the list of them for LoginAdmin/Index.
    /// </summary>
    public class LoginViewModel
    {
        public int Id { get; set; }
        public string MenuName { get; set; }
        public string submenu { get; set; }
        public string Tag { get; set; }
        public string PermissionStatus { get; set; }
        public List<LoginViewModel> tblmenutdetailsworekdid { get; set; } = new List<LoginViewModel>();
    }
}
