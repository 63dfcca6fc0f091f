/*
 * Declares asynchronous lookup, creation and password checking of ApplicationUser objects, plus
 * synchronous string conversions for usernames; implementations supply all the behaviour.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.DataProtection;
using System.Security.Cryptography;

namespace WebApplication1.Models
{
    public interface IUserService
    {
        Task<ApplicationUser?> FindByUsernameAsync(string username);
        /// <summary>
        /// Unlike the lookup, this returns a non-nullable user.
        /// </summary>
        Task<ApplicationUser> CreateUserAsync(string username, string password);
        Task<bool> VerifyPasswordAsync(ApplicationUser user, string password);
        string ProtectUsername(string username);
        string UnprotectUsername(string protectedValue);
    }
}
