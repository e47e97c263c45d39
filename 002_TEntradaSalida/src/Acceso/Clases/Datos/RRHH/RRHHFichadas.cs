using System;
using System.Data;
using System.Data.SqlClient;
using Global.Datos;

namespace Acceso.Clases.Datos.RRHH
{
    /// <summary>Una fichada que se registra en el servidor (DONEFichadas).</summary>
    public class RRHHFichadas
    {
        public int nLegajoID;
        public string sLegajoID;
        public DateTime dRegistro;
        public string sOrigen;
        public int nTerminalId;
        public int nSucursalID;
        /// <summary>"E" o "S" segun la fichada anterior del mismo dia, o "DENEGADO".</summary>
        public string sEntraSale;
        /// <summary>La fila registrada por Actualizar.</summary>
        public int nFichadaID;

        /// <summary>
        /// Registra la fichada de la empresa de la terminal. Denegada por los permisos del legajo en
        /// la sucursal no registra nada. False si el servidor falla.
        /// </summary>
        public bool Actualizar()
        {
            try
            {
                int empresaId = TenantContext.EmpresaId;
                if (!PermiteOrigen())
                {
                    sEntraSale = "DENEGADO";
                    return true;
                }
                var ultima = SQLServer.Ejecutar(
                    "SELECT TOP 1 sTipo FROM DONEFichadas WHERE nLegajoID = @Legajo AND nEmpresaID = @Empresa " +
                    "AND dFechaHora >= @Desde AND dFechaHora < @Hasta ORDER BY dFechaHora DESC, nFichadaID DESC",
                    SQLServer.Parametro("@Legajo", SqlDbType.Int, nLegajoID), SQLServer.Parametro("@Empresa", SqlDbType.Int, empresaId),
                    SQLServer.Parametro("@Desde", SqlDbType.DateTime, dRegistro.Date), SQLServer.Parametro("@Hasta", SqlDbType.DateTime, dRegistro.Date.AddDays(1)));
                string tipo = ultima.Rows.Count == 0 || ultima.Rows[0][0].ToString() == "S" ? "E" : "S";

                if (!SQLServer.EjecutarSPInsertUpdateBool(
                    "INSERT INTO DONEFichadas (nEmpresaID, nLegajoID, dFechaHora, sTipo, sOrigen, nTerminalID, nSucursalID) " +
                    "VALUES (@Empresa, @Legajo, @Fecha, @Tipo, @Origen, @Terminal, @Sucursal)",
                    new[]
                    {
                        SQLServer.Parametro("@Empresa", SqlDbType.Int, empresaId), SQLServer.Parametro("@Legajo", SqlDbType.Int, nLegajoID),
                        SQLServer.Parametro("@Fecha", SqlDbType.DateTime, dRegistro), SQLServer.Parametro("@Tipo", SqlDbType.Char, tipo),
                        SQLServer.Parametro("@Origen", SqlDbType.VarChar, sOrigen), SQLServer.Parametro("@Terminal", SqlDbType.Int, nTerminalId),
                        SQLServer.Parametro("@Sucursal", SqlDbType.Int, nSucursalID)
                    }, false))
                    return false;
                sEntraSale = tipo;
                nFichadaID = Convert.ToInt32(SQLServer.Ejecutar(
                    "SELECT TOP 1 nFichadaID FROM DONEFichadas WHERE nLegajoID = @Legajo AND nEmpresaID = @Empresa ORDER BY dFechaHora DESC, nFichadaID DESC",
                    SQLServer.Parametro("@Legajo", SqlDbType.Int, nLegajoID), SQLServer.Parametro("@Empresa", SqlDbType.Int, empresaId)).Rows[0][0]);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Cambia el tipo de esta fichada ya registrada y anota quien lo cambio.</summary>
        public bool CorregirTipo(string tipoNuevo, string modificadoPor)
        {
            var ok = SQLServer.EjecutarSPInsertUpdateBool(
                "UPDATE DONEFichadas SET sTipo = @Tipo, sModificadoPor = @Modif, dModificadoAt = SYSUTCDATETIME() WHERE nFichadaID = @Id",
                new[]
                {
                    SQLServer.Parametro("@Tipo", SqlDbType.Char, tipoNuevo), SQLServer.Parametro("@Modif", SqlDbType.VarChar, modificadoPor),
                    SQLServer.Parametro("@Id", SqlDbType.Int, nFichadaID)
                }, false);
            if (ok) sEntraSale = tipoNuevo;
            return ok;
        }

        /// <summary>
        /// Como OfflineCache.CheckPermission: solo niega una fila de permisos de esa sucursal con el
        /// permiso del origen en 0.
        /// </summary>
        private bool PermiteOrigen()
        {
            if (nSucursalID <= 0) return true;
            var dt = SQLServer.Ejecutar(
                "SELECT lPermiteHuella, lPermitePin, lPermiteQr FROM DONELegajoSucursales WHERE nLegajoID = @Legajo AND nSucursalID = @Sucursal",
                SQLServer.Parametro("@Legajo", SqlDbType.Int, nLegajoID), SQLServer.Parametro("@Sucursal", SqlDbType.Int, nSucursalID));
            if (dt.Rows.Count == 0 || string.IsNullOrEmpty(sOrigen)) return true;
            switch (sOrigen.ToUpperInvariant())
            {
                case "HUELLA": return Convert.ToBoolean(dt.Rows[0]["lPermiteHuella"]);
                case "PIN": return Convert.ToBoolean(dt.Rows[0]["lPermitePin"]);
                case "QR": return Convert.ToBoolean(dt.Rows[0]["lPermiteQr"]);
                default: return true;
            }
        }
    }
}
