using System.Collections.Generic;
using System.Linq;
using Dapper;
using FendeLia.Models;

namespace FendeLia.Services
{
    /// <summary>Legajos de la empresa del operador (TenantContext.EmpresaId).</summary>
    internal static class LegajoService
    {
        public class LegajoItem
        {
            public int Id { get; set; }
            public string NumeroLegajo { get; set; }
            public string Apellido { get; set; }
            public string Nombre { get; set; }
            public bool IsActive { get; set; }
            public byte[] Foto { get; set; }
        }

        private const string Columnas =
            "nLegajoID AS Id, sNumeroLegajo AS NumeroLegajo, sApellido AS Apellido, sNombre AS Nombre, lActiva AS IsActive";

        /// <summary>Activos e inactivos cuyo numero, apellido o nombre contiene el texto; todos si esta vacio.</summary>
        public static List<LegajoItem> Buscar(string texto)
        {
            texto = (texto ?? "").Trim();
            using (var cn = Db.Open())
            {
                return cn.Query<LegajoItem>(
                    "SELECT " + Columnas + " FROM DONELegajos WHERE nEmpresaID = @EmpresaId AND (@Texto = '' " +
                    "OR sNumeroLegajo LIKE @Patron OR sApellido LIKE @Patron OR sNombre LIKE @Patron) " +
                    "ORDER BY sApellido, sNombre, sNumeroLegajo",
                    new { EmpresaId = TenantContext.EmpresaId, Texto = texto, Patron = "%" + texto + "%" }).ToList();
            }
        }

        public static LegajoItem Obtener(int id)
        {
            using (var cn = Db.Open())
            {
                return cn.QuerySingleOrDefault<LegajoItem>(
                    "SELECT " + Columnas + ", bFoto AS Foto FROM DONELegajos WHERE nLegajoID = @Id AND nEmpresaID = @EmpresaId",
                    new { Id = id, EmpresaId = TenantContext.EmpresaId });
            }
        }

        /// <summary>Guarda la foto (JPEG) del legajo; null la quita.</summary>
        public static void GuardarFoto(int id, byte[] jpg)
        {
            using (var cn = Db.Open())
            {
                cn.Execute("UPDATE DONELegajos SET bFoto = @Foto WHERE nLegajoID = @Id AND nEmpresaID = @EmpresaId",
                    new { Foto = jpg, Id = id, EmpresaId = TenantContext.EmpresaId });
            }
        }
    }
}
