using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace WebApplication1.Models
{
    /// <summary>
    /// Runs before each action: when the user's session is gone, does what the sign-out branch
    /// inside the actions does (expire EventChannel, clear the session, go to the login page).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class SessionCheckAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var http = context.HttpContext;
            if (string.IsNullOrEmpty(http.Session.GetString("User_FullName")))
            {
                http.Response.Cookies.Append("EventChannel", "", new CookieOptions { Expires = DateTime.Now.AddDays(-1) });
                http.Session.Clear();
                context.Result = new RedirectToActionResult("Login", "Home", null);
            }
        }
    }
}
