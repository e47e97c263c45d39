using System;
using Dapper;
using FendeLia.Models;

namespace FendeLia.Services
{
    /// <summary>
    /// Autentica contra AspNetUsers (misma tabla que el SaaS web) y rellena TenantContext.
    /// Solo permite entrar a usuarios con acceso al Admin desktop (rol SuperAdmin o flag AccesoAdminDesktop).
    /// </summary>
    internal static class AuthService
    {
        private const int MaxIntentosFallidos = 5;
        private const int MinutosBloqueo = 5;

        public class LoginResult
        {
            public bool Ok;
            public string Error;
        }

        public static LoginResult Login(string email, string password)
        {
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(password))
                return new LoginResult { Ok = false, Error = "Email y contrasena son obligatorios." };

            // NormalizedEmail is stored in upper case, so the email is trimmed and upper-cased
            // with invariant culture before the lookup.
            string email_norm = email.Trim().ToUpperInvariant();

            try
            {
                // AspNetUsers usa la convención general de Identity: NormalizedEmail/NormalizedUserName
                // en mayúsculas. La búsqueda debe hacerse con el email normalizado.
                const string sql = @"
SELECT TOP 1
    u.Id, u.PasswordHash, u.NombreCompleto, u.IsActive, u.EmpresaId,
    u.AccesoAdminDesktop, u.LockoutEnd, u.AccessFailedCount,
    (SELECT TOP 1 r.Name FROM AspNetUserRoles ur
       INNER JOIN AspNetRoles r ON ur.RoleId = r.Id
       WHERE ur.UserId = u.Id) AS Rol,
    (SELECT sDescripcion FROM DONEEmpresas WHERE nEmpresaID = u.EmpresaId) AS EmpresaNombre,
    (SELECT sCodigo FROM DONEEmpresas WHERE nEmpresaID = u.EmpresaId) AS EmpresaCodigo,
    (SELECT lActiva FROM DONEEmpresas WHERE nEmpresaID = u.EmpresaId) AS EmpresaActiva
FROM AspNetUsers u
WHERE u.NormalizedEmail = @Email";

                using (var cn = Db.Open())
                {
                    var u = cn.QuerySingleOrDefault(sql, new { Email = email_norm });
                    // An unknown email gets the same message as a wrong password, so the reply
                    // does not show whether the account exists.
                    if (u == null) return new LoginResult { Ok = false, Error = "Email o contrasena incorrectos." };
                    if (!(u.IsActive != null && (bool)u.IsActive)) return new LoginResult { Ok = false, Error = "La cuenta esta desactivada." };

                    bool accesoDesktop = u.AccesoAdminDesktop != null && (bool)u.AccesoAdminDesktop;
                    // Only one role name is read, so a user with several roles is treated as
                    // SuperAdmin only if that role is the one returned.
                    string rol = u.Rol as string ?? "";
                    if (!accesoDesktop && rol != "SuperAdmin")
                        return new LoginResult { Ok = false, Error = "Este usuario no tiene acceso al Administrador desktop." };

                    // LockoutEnd is compared with UtcNow, so an end time already in the past no
                    // longer blocks the account; a null value means the account is not locked.
                    if (u.LockoutEnd != null && (DateTimeOffset)u.LockoutEnd > DateTimeOffset.UtcNow)
                        return new LoginResult { Ok = false, Error = "Cuenta bloqueada temporalmente. Intentalo mas tarde." };

                    // The password is checked only after the active, access and lockout checks, so
                    // an inactive, unauthorised or locked account is refused without its password
                    // being tested.
                    // Each wrong password counts; the fifth in a row locks the account for five
                    // minutes and starts the count again, as the portal's Identity does. A right
                    // password starts the count again too.
                    if (!IdentityPasswordVerifier.VerifyPassword(u.PasswordHash as string, password))
                    {
                        int fallos = Convert.ToInt32(u.AccessFailedCount) + 1;
                        bool bloquear = fallos >= MaxIntentosFallidos;
                        cn.Execute("UPDATE AspNetUsers SET AccessFailedCount = @Fallos, LockoutEnd = @Hasta WHERE Id = @Id",
                            new { Fallos = bloquear ? 0 : fallos, Hasta = bloquear ? DateTimeOffset.Now.AddMinutes(MinutosBloqueo) : (DateTimeOffset?)null, Id = (string)u.Id });
                        return new LoginResult { Ok = false, Error = "Email o contrasena incorrectos." };
                    }
                    cn.Execute("UPDATE AspNetUsers SET AccessFailedCount = 0 WHERE Id = @Id", new { Id = (string)u.Id });

                    // A null EmpresaActiva, which includes a user whose EmpresaId matches no row
                    // in DONEEmpresas, counts as an inactive company.
                    if (u.EmpresaActiva == null || !(bool)u.EmpresaActiva)
                        return new LoginResult { Ok = false, Error = "La empresa esta desactivada." };

                    // TenantContext is filled only after every check passes; a failed login leaves
                    // it untouched.
                    TenantContext.UserId      = u.Id as string;
                    TenantContext.UserEmail   = email.Trim();
                    TenantContext.UserNombre  = u.NombreCompleto as string ?? email.Trim();
                    TenantContext.UserRol     = rol;
                    TenantContext.EmpresaId   = Convert.ToInt32(u.EmpresaId);
                    TenantContext.EmpresaNombre = u.EmpresaNombre as string ?? "";
                    TenantContext.EmpresaCodigo = u.EmpresaCodigo as string ?? "";

                    return new LoginResult { Ok = true };
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failure inside the password check, is reported as a
                // connection error with its message.
                return new LoginResult { Ok = false, Error = "Error de conexion: " + ex.Message };
            }
        }

        public static void Logout() => TenantContext.Clear();
    }
}
