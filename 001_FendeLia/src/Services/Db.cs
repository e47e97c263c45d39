using System.Configuration;
using System.Data;
using System.Data.Common;

namespace FendeLia.Services
{
    /// <summary>Conexion a la base compartida, segun la cadena "Principal" del App.config.</summary>
    internal static class Db
    {
        public static IDbConnection Open()
        {
            var cs = ConfigurationManager.ConnectionStrings["Principal"];
            var cn = DbProviderFactories.GetFactory(cs.ProviderName).CreateConnection();
            cn.ConnectionString = cs.ConnectionString;
            cn.Open();
            return cn;
        }
    }
}
