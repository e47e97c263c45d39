/*
 * Checks sign-in and the employee-record services against the per-test database folder that the
 * StandInDatabase base class sets up. SignInTests drives AuthService.Login and Logout and reads
 * the shared static TenantContext. A successful login fills that context and a refused one leaves
 * it untouched. LegajoTests signs in as the demo admin in its constructor, so every search, photo
 * and fingerprint call runs for that user's company. The fingerprint test also reads the
 * DONELegajoHuellas table directly to see the stored rows and their masks.
 */
using System.Linq;
using FendeLia.Models;
using FendeLia.Services;
using Xunit;

namespace Tests
{
    public class SignInTests : StandInDatabase
    {
        [Fact]
        public void DesktopUserSignsInAndFillsTheTenant()
        {
            var r = AuthService.Login(" admin@demo.local ", "Demo1234!");

            Assert.True(r.Ok, r.Error);
            Assert.Equal("u-admin", TenantContext.UserId);
            Assert.Equal("admin@demo.local", TenantContext.UserEmail);
            Assert.Equal("Laura Martinez Paz", TenantContext.UserNombre);
            Assert.Equal("Admin", TenantContext.UserRol);
            Assert.Equal(1, TenantContext.EmpresaId);
            Assert.Equal("Empresa Demo", TenantContext.EmpresaNombre);
            Assert.Equal("DEMO", TenantContext.EmpresaCodigo);

            AuthService.Logout();
            Assert.Null(TenantContext.UserId);
            Assert.Equal(0, TenantContext.EmpresaId);
        }

        [Fact]
        public void SuperAdminGetsInWithoutTheDesktopFlag()
        {
            Assert.True(AuthService.Login("super@demo.local", "Demo1234!").Ok);
            Assert.Equal("SuperAdmin", TenantContext.UserRol);
        }

        [Fact]
        public void FiveWrongPasswordsInARowLockTheAccount()
        {
            for (int i = 0; i < 4; i++) Assert.False(AuthService.Login("admin@demo.local", "otra").Ok);
            Assert.True(AuthService.Login("admin@demo.local", "Demo1234!").Ok);
            // After that success, five failures in a row each get only the generic message, even
            // the one that sets the lock. The correct password is then refused with the lock
            // message.
            for (int i = 0; i < 5; i++) Assert.Equal("Email o contrasena incorrectos.", AuthService.Login("admin@demo.local", "otra").Error);
            Assert.Equal("Cuenta bloqueada temporalmente. Intentalo mas tarde.", AuthService.Login("admin@demo.local", "Demo1234!").Error);
        }

        /// <summary>
        /// Each row pairs one refused input with its exact message. A whitespace-only password
        /// counts as missing, and an unknown email shares its message with a wrong password.
        /// </summary>
        [Theory]
        [InlineData("", "Demo1234!", "Email y contrasena son obligatorios.")]
        [InlineData("admin@demo.local", " ", "Email y contrasena son obligatorios.")]
        [InlineData("nadie@demo.local", "Demo1234!", "Email o contrasena incorrectos.")]
        [InlineData("admin@demo.local", "otra", "Email o contrasena incorrectos.")]
        [InlineData("inactivo@demo.local", "Demo1234!", "La cuenta esta desactivada.")]
        [InlineData("web@demo.local", "Demo1234!", "Este usuario no tiene acceso al Administrador desktop.")]
        [InlineData("bloqueado@demo.local", "Demo1234!", "Cuenta bloqueada temporalmente. Intentalo mas tarde.")]
        [InlineData("baja@demo.local", "Demo1234!", "La empresa esta desactivada.")]
        public void RefusalsGiveTheirMessageAndLeaveTheTenant(string email, string password, string error)
        {
            // Clearing the context and planting a name shows whether a refused login writes
            // anything: the planted name must survive and UserId must stay null.
            TenantContext.Clear();
            TenantContext.UserNombre = "anterior";

            var r = AuthService.Login(email, password);

            Assert.False(r.Ok);
            Assert.Equal(error, r.Error);
            Assert.Equal("anterior", TenantContext.UserNombre);
            Assert.Null(TenantContext.UserId);
        }
    }

    public class LegajoTests : StandInDatabase
    {
        public LegajoTests()
        {
            // xUnit builds a new instance for each test, so every test here starts signed in as
            // the admin of company 1.
            Assert.True(AuthService.Login("admin@demo.local", "Demo1234!").Ok);
        }

        [Fact]
        public void SearchFindsByEachFieldWithinTheCompanyOnly()
        {
            // An empty search returns all six legajos of the company in this order, which is not
            // numeric, so any change to the sort breaks this line.
            Assert.Equal(new[] { "1004", "1001", "1003", "1002", "1005", "1006" }, LegajoService.Buscar("").Select(l => l.NumeroLegajo));
            Assert.Equal("Gomez", LegajoService.Buscar("1001").Single().Apellido);
            Assert.Equal("1002", LegajoService.Buscar("pere").Single().NumeroLegajo);
            var maria = LegajoService.Buscar("Maria").Single();
            Assert.False(maria.IsActive);
            // "Ruiz", "2001" and ID 6 yield nothing for this company.
            Assert.Empty(LegajoService.Buscar("Ruiz"));
            Assert.Empty(LegajoService.Buscar("2001"));
            Assert.Null(LegajoService.Obtener(6));
        }

        [Fact]
        public void PhotoIsStoredReadBackAndCleared()
        {
            // The short byte array must come back byte for byte, and saving it must leave the
            // active flag as it was.
            var jpg = new byte[] { 0xFF, 0xD8, 1, 2, 3 };
            LegajoService.GuardarFoto(1, jpg);
            var legajo = LegajoService.Obtener(1);
            Assert.Equal(jpg, legajo.Foto);
            Assert.True(legajo.IsActive);

            // Passing null clears the stored photo.
            LegajoService.GuardarFoto(1, null);
            Assert.Null(LegajoService.Obtener(1).Foto);
        }

        [Fact]
        public void FingerIsStoredReplacedCountedAndDeleted()
        {
            // The mask sets bit 1 << finger: finger 0 gives 1 and finger 5 gives 32, for a total
            // of 33 (0b100001). Saving finger 5 a second time replaces its template.
            HuellaService.Guardar(1, 0, new byte[] { 1 });
            HuellaService.Guardar(1, 5, new byte[] { 2 });
            HuellaService.Guardar(1, 5, new byte[] { 3 });
            Assert.Equal(0b100001, HuellaService.ObtenerMascaraDedos(1));
            // The raw rows show that the replacement updated the existing row instead of adding
            // one. There are two rows, and finger 5 holds {3} with its own mask of 32.
            var huellas = Global.Datos.SQLServer.Ejecutar("SELECT nDedoID, bHuella, nFingerMask FROM DONELegajoHuellas WHERE nLegajoID = 1 ORDER BY nDedoID");
            Assert.Equal(2, huellas.Rows.Count);
            Assert.Equal(new byte[] { 3 }, (byte[])huellas.Rows[1]["bHuella"]);
            Assert.Equal(32, System.Convert.ToInt32(huellas.Rows[1]["nFingerMask"]));

            // Deleting finger 0 clears bit 1 and leaves only 32.
            HuellaService.Eliminar(1, 0);
            Assert.Equal(0b100000, HuellaService.ObtenerMascaraDedos(1));
        }
    }
}
