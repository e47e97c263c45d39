/*
 * Shows the login dialog modally and starts the main window only if the dialog returned OK;
 * closing it any other way ends the process. Before any form is created, handlers are installed
 * that report unhandled exceptions in a message box.
 */
using System;
using System.Windows.Forms;
using FendeLia.Forms;

namespace FendeLia
{
    /// <summary>Punto de entrada WinForms.</summary>
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            // Handler global de excepciones (evitar crashes silenciosos)
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            // Because the exception mode is set to CatchException, UI-thread exceptions come here
            // instead of ending the application. That mode has to be set before any window is
            // created.
            Application.ThreadException += (s, e) =>
            {
                try { MessageBox.Show($"Error no manejado: {e.Exception.Message}", "FendeLia", MessageBoxButtons.OK, MessageBoxIcon.Error); } catch { }
            };
            // Covers exceptions on other threads; the message is shown, but the process still
            // terminates afterwards.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                try { MessageBox.Show($"Error critico: {e.ExceptionObject?.ToString() ?? "?"}", "FendeLia", MessageBoxButtons.OK, MessageBoxIcon.Error); } catch { }
            };

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Login primero
            using (var loginForm = new LoginForm())
            {
                // The using block disposes the login form before the main message loop starts.
                if (loginForm.ShowDialog() != DialogResult.OK)
                    return;
            }

            Application.Run(new MainForm());
        }
    }
}
