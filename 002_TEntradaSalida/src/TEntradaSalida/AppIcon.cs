using System.Drawing;
using System.Reflection;

namespace TEntradaSalida
{
    /// <summary>
    /// Provides the application icon (Icon) loaded from the embedded resource.
    /// </summary>
    internal static class AppIcon
    {
        /// <summary>
        /// Caches the loaded icon; a null value means not yet loaded or the last attempt failed, so
        /// every read after a failure retries the resource lookup.
        /// </summary>
        private static Icon _appIcon;

        /// <summary>
        /// Returns the application icon or null if loading fails.
        /// </summary>
        public static Icon Current
        {
            get
            {
                if (_appIcon != null) return _appIcon;
                try
                {
                    var asm = Assembly.GetExecutingAssembly();
                    var resourceName = "TEntradaSalida.Resources.app.ico";
                    // A missing resource yields a null stream rather than an exception, leaving
                    // the field null.
                    using (var stream = asm.GetManifestResourceStream(resourceName))
                    {
                        if (stream != null)
                        {
                            _appIcon = new Icon(stream);
                        }
                    }
                }
                catch { }
                return _appIcon;
            }
        }
    }
}
