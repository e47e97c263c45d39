/*
 * Starts the Windows Forms app by reading the current company's sIdioma from DONEEmpresas for
 * TenantContext.EmpresaId, passing it to Lang.SetLanguage and to the main thread's cultures, then
 * running FrmFichar. ContarLegajos separately counts that company's DONELegajos rows.
 */
using System;
using System.Windows.Forms;
using Acceso.uAreu;
using Global.Datos;

namespace Acceso
{
    /// <summary>
    /// Punto de entrada de la aplicacion TEntradaSalida.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Punto de entrada principal de la aplicacion.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Any failure while reading the language is swallowed, so the form still opens with
            // the default culture.
            try
            {
                System.Data.DataTable iidDataTable = SQLServer.Ejecutar("SELECT sIdioma FROM DONEEmpresas WHERE nEmpresaID = " + TenantContext.EmpresaId);
                // A null table, no rows or a NULL sIdioma leaves both Lang and the thread cultures
                // unchanged.
                if (iidDataTable != null && iidDataTable.Rows.Count > 0 &&
                    iidDataTable.Rows[0][0] != DBNull.Value)
                {
                    string idioma = iidDataTable.Rows[0][0].ToString();
                    Lang.SetLanguage(idioma);
                    // Lang gets the value even when it is not a valid culture name, because the
                    // inner catch only skips setting the cultures.
                    try
                    {
                        var culture = new System.Globalization.CultureInfo(idioma);
                        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                        System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                    }
                    catch { }
                }
            }
            catch { }

            var frmFichar = new FrmFichar();
            Application.Run(frmFichar);
        }

        #region Métodos
        internal static int ContarLegajos()
        {
            try
            {
                System.Data.DataTable iidDataTable = SQLServer.Ejecutar("SELECT COUNT(*) FROM DONELegajos WHERE nEmpresaID = " + TenantContext.EmpresaId);
                if (iidDataTable.Rows.Count > 0)
                    return Convert.ToInt32(iidDataTable.Rows[0][0]);
            }
            catch { }
            // A failed query and an empty result both give 0.
            return 0;
        }
        #endregion
    }
}
