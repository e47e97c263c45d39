using System;
using System.Data;
using System.Drawing;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Global.Datos;
using TEntradaSalida;
using TEntradaSalida.Offline;

namespace Acceso
{
    /// <summary>
    /// Alta o cambio del PIN de un legajo. Voluntario: el empleado se identifica con su legajo y su
    /// PIN actual. Desde una fichada: el legajo ya identificado crea su primer PIN, o lo renueva
    /// porque vencio o el administrador lo exige. Cierra con OK cuando el PIN quedo guardado.
    /// </summary>
    public class FrmPIN : Form
    {
        private readonly bool _voluntario;
        private readonly int _nLegajoID;
        private readonly string _pinActual;

        private Label lblMensaje;
        private TextBox txtLegajo, txtActual, txtNuevo, txtConfirmar;
        private Button btnGuardar, btnCancelar;

        /// <summary>Cambio voluntario.</summary>
        public FrmPIN()
        {
            _voluntario = true;
            InitializeComponent(null);
        }

        /// <summary>Nuevo PIN del legajo; pinActual es null si aun no tiene, encabezado es la clave del texto que lo explica.</summary>
        public FrmPIN(int nLegajoID, string pinActual, string encabezado)
        {
            _nLegajoID = nLegajoID;
            _pinActual = pinActual;
            InitializeComponent(encabezado);
        }

        private void btnGuardar_Click(object sender, EventArgs e)
        {
            string error;
            try
            {
                error = _voluntario
                    ? CambiarPin(txtLegajo.Text.Trim(), txtActual.Text, txtNuevo.Text, txtConfirmar.Text)
                    : Guardar(_nLegajoID, _pinActual, txtNuevo.Text, txtConfirmar.Text, false);
            }
            catch { error = "pin.save_error"; }
            if (error != null) { lblMensaje.Text = Lang.T(error); return; }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Cambio voluntario: el PIN actual se verifica con la regla de la fichada. Devuelve la clave
        /// del texto del rechazo, o null si el nuevo PIN quedo guardado.
        /// </summary>
        internal static string CambiarPin(string numeroLegajo, string actual, string nuevo, string confirmar)
        {
            if (numeroLegajo.Length == 0) return "pin.ingrese_legajo";
            int id;
            string nombre;
            var error = FrmFichar.VerificarPin(numeroLegajo, actual, out id, out nombre);
            if (error == "legajo.no_encontrado") return error;
            if (actual.Length == 0) return "pin.ingrese_actual";
            if (error == "legajo.sin_pin" || error == "legajo.pin_incorrecto") return "pin.actual_incorrecto";
            return Guardar(id, actual, nuevo, confirmar, true);
        }

        /// <summary>
        /// Guarda el nuevo PIN (4 a 6 digitos, confirmado y distinto del actual) con una sal nueva y
        /// el hash de OfflineManager. Devuelve la clave del texto del rechazo, o null si quedo guardado.
        /// </summary>
        internal static string Guardar(int nLegajoID, string actual, string nuevo, string confirmar, bool voluntario)
        {
            if (!Regex.IsMatch(nuevo, "^[0-9]{4,6}$")) return voluntario ? "pin.nuevo_min_length" : "pin.min_length";
            if (nuevo != confirmar) return voluntario ? "pin.nuevos_no_match" : "pin.no_match";
            if (nuevo == actual) return "pin.debe_diferente";
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            string salt = Convert.ToBase64String(bytes);
            bool ok = SQLServer.EjecutarSPInsertUpdateBool(
                "UPDATE DONELegajoPines SET sPinHash = @Hash, sPinSalt = @Salt, lPinMustChange = 0, dPinChangedAt = @Fecha WHERE nLegajoID = @Legajo; " +
                "INSERT INTO DONELegajoPines (nLegajoID, sPinHash, sPinSalt, lPinMustChange, dPinChangedAt) SELECT @Legajo, @Hash, @Salt, 0, @Fecha " +
                "WHERE NOT EXISTS (SELECT 1 FROM DONELegajoPines WHERE nLegajoID = @Legajo)",
                new[]
                {
                    SQLServer.Parametro("@Hash", SqlDbType.VarChar, OfflineManager.ComputeHash(nuevo, salt)), SQLServer.Parametro("@Salt", SqlDbType.VarChar, salt),
                    SQLServer.Parametro("@Fecha", SqlDbType.DateTime, DateTime.Now), SQLServer.Parametro("@Legajo", SqlDbType.Int, nLegajoID)
                }, false);
            return ok ? null : "pin.save_error";
        }

        private void InitializeComponent(string encabezado)
        {
            Text = Lang.T(_voluntario ? "pin.vol_title" : "pin.title");
            Icon = AppIcon.Current ?? Icon;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            BackColor = FrmFichar.Fondo;
            ForeColor = FrmFichar.Texto;
            Font = new Font("Segoe UI", 11f);

            int y = 20;
            if (encabezado != null)
            {
                Controls.Add(new Label { Text = Lang.T(encabezado), AutoSize = false, Location = new Point(20, y), Size = new Size(400, 50), Font = new Font("Segoe UI", 11f, FontStyle.Bold) });
                y += 64;
            }
            if (_voluntario)
            {
                txtLegajo = Campo("pin.nro_legajo", ref y, false);
                txtActual = Campo("pin.actual", ref y, true);
            }
            txtNuevo = Campo("pin.nuevo", ref y, true);
            txtConfirmar = Campo(_voluntario ? "pin.confirmar" : "pin.confirmar_short", ref y, true);

            lblMensaje = new Label { AutoSize = false, Location = new Point(20, y), Size = new Size(400, 44), ForeColor = FrmFichar.Error };
            btnGuardar = new Button { Text = Lang.T("pin.guardar"), Location = new Point(20, y + 52), Size = new Size(190, 40), FlatStyle = FlatStyle.Flat, BackColor = Color.FromArgb(0xE1, 0x1D, 0x2E), ForeColor = Color.White };
            btnGuardar.Click += btnGuardar_Click;
            btnCancelar = new Button { Text = Lang.T("btn.cancelar"), Location = new Point(230, y + 52), Size = new Size(190, 40), FlatStyle = FlatStyle.Flat, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { lblMensaje, btnGuardar, btnCancelar });
            AcceptButton = btnGuardar;
            CancelButton = btnCancelar;
            ClientSize = new Size(440, y + 112);
        }

        /// <summary>Una fila de etiqueta y caja de texto en y; y pasa a la fila siguiente.</summary>
        private TextBox Campo(string texto, ref int y, bool oculto)
        {
            var txt = new TextBox { Location = new Point(220, y), Size = new Size(200, 28), PasswordChar = oculto ? '•' : '\0' };
            Controls.Add(new Label { Text = Lang.T(texto), AutoSize = false, Location = new Point(20, y + 2), Size = new Size(190, 28) });
            Controls.Add(txt);
            y += 44;
            return txt;
        }
    }
}
