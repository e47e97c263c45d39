using System;
using System.Configuration;

namespace Global.Datos
{
    /// <summary>La empresa y la terminal de este fichador, del appSettings del App.config.</summary>
    public static class TenantContext
    {
        public static int EmpresaId => Convert.ToInt32(ConfigurationManager.AppSettings["EmpresaId"]);
        public static int TerminalId => Convert.ToInt32(ConfigurationManager.AppSettings["TerminalId"]);
    }
}
