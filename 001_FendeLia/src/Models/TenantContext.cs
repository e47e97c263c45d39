namespace FendeLia.Models
{
    /// <summary>
    /// El operador que inicio sesion y su empresa. AuthService.Login lo llena, Logout lo limpia;
    /// MainForm y los servicios lo leen.
    /// </summary>
    internal static class TenantContext
    {
        public static string UserId { get; set; }
        public static string UserEmail { get; set; }
        public static string UserNombre { get; set; }
        public static string UserRol { get; set; }
        public static int EmpresaId { get; set; }
        public static string EmpresaNombre { get; set; }
        public static string EmpresaCodigo { get; set; }

        public static void Clear()
        {
            UserId = UserEmail = UserNombre = UserRol = EmpresaNombre = EmpresaCodigo = null;
            EmpresaId = 0;
        }
    }
}
