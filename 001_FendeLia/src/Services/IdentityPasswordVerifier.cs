using Microsoft.AspNetCore.Identity;

namespace FendeLia.Services
{
    /// <summary>Verifica contrasenas contra el hash de ASP.NET Core Identity (AspNetUsers.PasswordHash).</summary>
    internal static class IdentityPasswordVerifier
    {
        public static bool VerifyPassword(string hash, string password)
        {
            if (string.IsNullOrEmpty(hash)) return false;
            var result = new PasswordHasher<object>().VerifyHashedPassword(null, hash, password ?? "");
            return result != PasswordVerificationResult.Failed;
        }
    }
}
