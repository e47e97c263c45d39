using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Global.Datos
{
    /// <summary>
    /// Acceso al servidor, segun la cadena "Principal" del App.config y su proveedor. Los
    /// parametros se pasan al proveedor por nombre, tipo y valor.
    /// </summary>
    public static class SQLServer
    {
        private static DbConnection Abrir()
        {
            var cs = ConfigurationManager.ConnectionStrings["Principal"];
            var cn = DbProviderFactories.GetFactory(cs.ProviderName).CreateConnection();
            cn.ConnectionString = cs.ConnectionString;
            try { cn.Open(); }
            catch { cn.Dispose(); throw; }
            return cn;
        }

        private static DbCommand Comando(DbConnection cn, string sql, SqlParameter[] parms)
        {
            var cmd = cn.CreateCommand();
            cmd.CommandText = sql;
            foreach (var sp in parms ?? new SqlParameter[0])
            {
                var p = cmd.CreateParameter();
                p.ParameterName = sp.ParameterName;
                p.DbType = sp.DbType;
                p.Value = sp.Value ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        public static SqlParameter Parametro(string nombre, SqlDbType tipo, object valor)
            => new SqlParameter(nombre, tipo) { Value = valor };

        /// <summary>Ejecuta la consulta y devuelve sus filas; una falla del servidor se lanza.</summary>
        public static DataTable Ejecutar(string sql, params SqlParameter[] parms)
        {
            using (var cn = Abrir())
            using (var cmd = Comando(cn, sql, parms))
            using (var reader = cmd.ExecuteReader())
            {
                var dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        public static DataTable EjecutarParaSoloLectura(string sql) => Ejecutar(sql);

        /// <summary>Ejecuta la sentencia (un procedimiento si esSP); false si el servidor falla.</summary>
        public static bool EjecutarSPInsertUpdateBool(string sql, SqlParameter[] parms, bool esSP)
        {
            try
            {
                using (var cn = Abrir())
                using (var cmd = Comando(cn, sql, parms))
                {
                    if (esSP) cmd.CommandType = CommandType.StoredProcedure;
                    cmd.ExecuteNonQuery();
                    return true;
                }
            }
            catch { return false; }
        }

        /// <summary>True si el servidor responde.</summary>
        public static bool ChequearConexion()
        {
            try
            {
                using (var cn = Abrir())
                using (var cmd = Comando(cn, "SELECT 1", null))
                    cmd.ExecuteScalar();
                return true;
            }
            catch { return false; }
        }
    }
}
