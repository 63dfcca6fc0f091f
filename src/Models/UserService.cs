using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Identity;
using System.Security.Cryptography;
using System.Text;

namespace WebApplication1.Models
{
    public class UserService : IUserService
    {
        private readonly AppDbContext _db;
        private readonly IDataProtector _protector;
        private readonly PasswordHasher<ApplicationUser> _pwHasher = new();

        public UserService(AppDbContext db, IDataProtectionProvider dpProvider)
        {
            _db = db;
            // Keep this purpose string unchanged, or stored protected usernames can no longer be
            // unprotected.
            _protector = dpProvider.CreateProtector("WebApplication1.UserProtector");
        }

        public string ProtectUsername(string username) => _protector.Protect(username);
        public string UnprotectUsername(string protectedValue) => _protector.Unprotect(protectedValue);

        /// <summary>
        /// Users are matched on the SHA-256 name hash, not the protected name. Data Protection
        /// output differs on each call, so it cannot serve as a lookup key.
        /// </summary>
        public async Task<ApplicationUser?> FindByUsernameAsync(string username)
        {
            // Compute hash for lookup
            var protectedUsername = ProtectUsername(username);
            var nameHash = ComputeSha256(username);
            var user = await _db.Users.FirstOrDefaultAsync(u => u.UserNameHash == nameHash);
            return user;
        }

        /// <summary>
        /// Lowercases and trims first, so " Admin" and "admin" give the same hash. The result is 64
        /// uppercase hex characters.
        /// </summary>
        private static string ComputeSha256(string s)
        {
            using var sha = SHA256.Create();
            var bytes = Encoding.UTF8.GetBytes(s.ToLowerInvariant().Trim());
            var hash = sha.ComputeHash(bytes);
            return Convert.ToHexString(hash);
        }

        public async Task<ApplicationUser> CreateUserAsync(string username, string password)
        {
            // Both forms must come from the same username so later hash lookups find this row.
            var user = new ApplicationUser
            {
                UserNameProtected = ProtectUsername(username),
                UserNameHash = ComputeSha256(username)
            };
            user.PasswordHash = _pwHasher.HashPassword(user, password);
            _db.Users.Add(user);
            await _db.SaveChangesAsync();
            return user;
        }

        public Task<bool> VerifyPasswordAsync(ApplicationUser user, string password)
        {
            var result = _pwHasher.VerifyHashedPassword(user, user.PasswordHash, password);
            // A hash needing rehash still counts as a match. The stored hash is not updated here.
            return Task.FromResult(result == PasswordVerificationResult.Success || result == PasswordVerificationResult.SuccessRehashNeeded);
        }
    }
}
