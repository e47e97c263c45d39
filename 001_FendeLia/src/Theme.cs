/*
 * Holds the shared colors, the font factories and the embedded application icon used by the forms.
 * Colors built with four arguments take alpha first, so the line and input-border colors are
 * translucent white that picks up the tone behind them. The icon is loaded from the assembly's
 * manifest resources on first access and then kept.
 */
using System.Drawing;

namespace FendeLia
{
    /// <summary>
    /// Tema oscuro - paleta de la marca.
    /// </summary>
    internal static class Theme
    {
        // Fondos
        public static readonly Color Bg0       = Color.FromArgb(0x0A, 0x0D, 0x12);
        public static readonly Color Bg1       = Color.FromArgb(0x11, 0x16, 0x20);
        public static readonly Color Bg2       = Color.FromArgb(0x1A, 0x20, 0x2C);
        public static readonly Color Card      = Color.FromArgb(0x14, 0x1A, 0x24);
        public static readonly Color Titlebar  = Color.FromArgb(0x0F, 0x12, 0x18);

        // Lineas
        public static readonly Color LineD     = Color.FromArgb(0x10, 0xFF, 0xFF, 0xFF);
        /// <summary>
        /// Alpha 0x1E is 30 of 255, about 12% opacity, a little stronger than LineD at 0x10 (16,
        /// about 6%).
        /// </summary>
        public static readonly Color LineD2    = Color.FromArgb(0x1E, 0xFF, 0xFF, 0xFF);

        // Texto
        public static readonly Color TextD     = Color.FromArgb(0xEA, 0xEA, 0xF0);
        public static readonly Color TextD2    = Color.FromArgb(0x99, 0x9B, 0xA5);
        public static readonly Color TextD3    = Color.FromArgb(0x61, 0x63, 0x6D);

        // Acento (rojo)
        public static readonly Color Accent    = Color.FromArgb(0xE1, 0x1D, 0x2E);
        public static readonly Color Accent2   = Color.FromArgb(0xF2, 0x42, 0x4F);

        // Estados
        public static readonly Color Ok        = Color.FromArgb(0x22, 0xC5, 0x5E);
        public static readonly Color Warn      = Color.FromArgb(0xF5, 0x9E, 0x0B);
        public static readonly Color Error     = Color.FromArgb(0xEF, 0x44, 0x44);

        // Inputs
        public static readonly Color InputBg   = Color.FromArgb(0x17, 0x1C, 0x28);
        public static readonly Color InputBorder = Color.FromArgb(0x28, 0xFF, 0xFF, 0xFF);

        // Fuentes
        public static readonly string FontFamily = "Segoe UI";
        public static readonly string FontMono   = "Consolas";

        /// <summary>
        /// Each call creates a separate Font object; nothing in this class caches or disposes the
        /// fonts it returns.
        /// </summary>
        public static Font Sans(float size, FontStyle style = FontStyle.Regular)
            => new Font(FontFamily, size, style);

        public static Font Mono(float size, FontStyle style = FontStyle.Regular)
            => new Font(FontMono, size, style);

        // Icono de la app embebido
        private static Icon _appIcon;
        /// <summary>
        /// Only a successfully loaded icon is cached. If the resource is missing or cannot be read,
        /// _appIcon stays null and the next access tries again, so callers such as LoginForm check
        /// for null.
        /// </summary>
        public static Icon AppIcon
        {
            get
            {
                if (_appIcon != null) return _appIcon;
                try
                {
                    // GetManifestResourceStream returns null when no embedded resource has exactly
                    // this name, and the null check below leaves the icon unset in that case.
                    using (var s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("FendeLia.Resources.app.ico"))
                    {
                        if (s != null) _appIcon = new Icon(s);
                    }
                }
                catch { }
                return _appIcon;
            }
        }
    }
}
