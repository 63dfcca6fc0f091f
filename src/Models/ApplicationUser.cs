namespace WebApplication1.Models
{
    /// <summary>
    /// A user who can log in; UserService fills and checks it.
    /// </summary>
    public class ApplicationUser
    {
        public int Id { get; set; }
        public string UserNameProtected { get; set; }
        public string UserNameHash { get; set; }
        public string PasswordHash { get; set; }
    }
}
