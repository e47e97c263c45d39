using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Acceso.Clases.Datos.RRHH;
using AForge.Video;
using AForge.Video.DirectShow;
using Global.Datos;
using TEntradaSalida;
using TEntradaSalida.Offline;

namespace Acceso
{
    /// <summary>
    /// Ventana del fichador: fichada por PIN, QR (camara) y huella (lector). Con el plan offline
    /// (DONEVariablesSistema 'FichadaModoOffline' = '1') pasa a modo emergencia sin servidor y
    /// ficha contra el cache local; sin el plan solo avisa que se perdio la conexion.
    /// </summary>
    public class FrmFichar : Form
    {
        internal static readonly Color Fondo = Color.FromArgb(0x11, 0x16, 0x20);
        internal static readonly Color Texto = Color.FromArgb(0xEA, 0xEA, 0xF0);
        internal static readonly Color Ok = Color.FromArgb(0x22, 0xC5, 0x5E);
        internal static readonly Color Error = Color.FromArgb(0xEF, 0x44, 0x44);

        private int _sucursalId;
        private volatile bool _sinConexion;
        private DPFP.Capture.Capture _lector;
        private static readonly DPFP.Verification.Verification Verificador = new DPFP.Verification.Verification();
        private VideoCaptureDevice _camara;
        private readonly ZXing.BarcodeReader _lectorQr = new ZXing.BarcodeReader();
        private int _frameOcupado;
        private string _qrVisto;

        // Ultima fichada, para ofrecer la correccion de su tipo.
        private RRHHFichadas _ultimaOnline;
        private long _ultimaLocalId;
        private string _ultimoTipo, _ultimoLegajo, _ultimoNombre;

        private PictureBox picLogo, picCamara, picHuella;
        private Label lblLegajos, lblHealth, lblAviso, lblPinTitulo, lblNroLegajo, lblPin, lblQr, lblEstado;
        private Label lblResTipo, lblResSaludo;
        private Panel pnlTop, pnlAviso, pnlResultado;
        private TextBox txtLegajo, txtPin;
        private Button btnFichar, btnCambiarPin, btnCorregir;
        private readonly System.Windows.Forms.Timer tmrResultado = new System.Windows.Forms.Timer();
        private readonly System.Windows.Forms.Timer tmrCorreccion = new System.Windows.Forms.Timer();

        public FrmFichar()
        {
            InitializeComponent();
            lblLegajos.Text = Program.ContarLegajos().ToString();
            tmrResultado.Tick += (s, e) => { tmrResultado.Stop(); pnlResultado.Visible = false; lblEstado.Text = Lang.T("estado.coloque_dedo"); };
            tmrCorreccion.Tick += (s, e) => { tmrCorreccion.Stop(); btnCorregir.Visible = false; };
            Load += (s, e) => Iniciar();
        }

        private void Iniciar()
        {
            bool planOffline;
            try
            {
                var terminal = SQLServer.Ejecutar("SELECT nSucursalID FROM DONETerminales WHERE nTerminalID = @Terminal AND nEmpresaID = @Empresa",
                    SQLServer.Parametro("@Terminal", SqlDbType.Int, TenantContext.TerminalId), SQLServer.Parametro("@Empresa", SqlDbType.Int, TenantContext.EmpresaId));
                if (terminal.Rows.Count > 0 && terminal.Rows[0][0] != DBNull.Value) _sucursalId = Convert.ToInt32(terminal.Rows[0][0]);
                planOffline = Variable("FichadaModoOffline") == "1";
            }
            catch
            {
                planOffline = false;
            }

            if (planOffline)
            {
                OfflineManager.ModeChanged += offline => EnUi(() => ActualizarAviso());
                ConnectionMonitor.HealthCheckStatus += (chequeando, legajos) => EnUi(() => ActualizarHealth(chequeando, legajos));
                OfflineManager.Initialize(Application.StartupPath);
            }
            else
            {
                ConnectionMonitor.StartHealthCheckOnly(() => EnUi(() => MostrarSinConexion(true)), () => EnUi(() => MostrarSinConexion(false)));
            }
            IniciarLector();
            IniciarCamara();
        }

        private void EnUi(Action accion)
        {
            try { if (IsHandleCreated && !IsDisposed) BeginInvoke(accion); } catch (ObjectDisposedException) { }
        }

        // ── Estado de la conexion ──

        private void ActualizarAviso()
        {
            pnlAviso.Visible = OfflineManager.IsOffline;
            pnlAviso.BackColor = Color.FromArgb(0xF5, 0x9E, 0x0B);
            lblAviso.Text = Lang.T("offline.modo_emergencia") + "   ·   " + Lang.T("offline.pendientes") + OfflineQueue.GetPendingCount();
        }

        private void ActualizarHealth(bool chequeando, int legajos)
        {
            if (chequeando)
            {
                lblHealth.Text = Lang.T("offline.health_checking");
                lblHealth.ForeColor = Texto;
                return;
            }
            var refresh = OfflineCache.GetLastRefresh();
            lblHealth.Text = "● " + legajos + (refresh.HasValue ? "  ·  " + refresh.Value.ToString("HH:mm") : "");
            lblHealth.ForeColor = OfflineManager.IsOffline ? Error : Ok;
        }

        private void MostrarSinConexion(bool perdida)
        {
            _sinConexion = perdida;
            pnlAviso.Visible = perdida;
            pnlAviso.BackColor = Error;
            lblAviso.Text = Lang.T("offline.sin_conexion_titulo") + "\n" + Lang.T("offline.sin_conexion_msg") + Lang.T("offline.migrar_plan");
        }

        // ── Fichada por PIN ──

        private void btnFichar_Click(object sender, EventArgs e)
        {
            string legajo = txtLegajo.Text.Trim(), pin = txtPin.Text;
            if (legajo.Length == 0) { MostrarError(Lang.T("pin.ingrese_legajo")); return; }
            if (pin.Length == 0) { MostrarError(Lang.T("pin.ingrese_pin")); return; }
            txtPin.Clear();
            txtLegajo.Clear();
            txtLegajo.Focus();

            int id;
            string sLegajo, nombre;
            if (OfflineManager.IsOffline)
            {
                bool hasPin, mustChange, expirado;
                if (!OfflineManager.CargarLegajoOffline(legajo, out id, out sLegajo, out nombre, out hasPin, out mustChange)) { MostrarError(Lang.T("legajo.no_encontrado")); return; }
                if (!hasPin) { MostrarError(Lang.T("legajo.sin_pin_offline")); return; }
                if (mustChange) { MostrarError(Lang.T("legajo.cambio_pin_offline")); return; }
                if (!OfflineManager.VerificarPinOffline(legajo, pin, out id, out sLegajo, out nombre, out expirado)) { MostrarError(Lang.T("legajo.pin_incorrecto")); return; }
                if (expirado) { MostrarError(Lang.T("legajo.pin_expirado_offline")); return; }
                FicharOffline(id, sLegajo, nombre, "PIN");
                return;
            }
            if (_sinConexion) { MostrarError(Lang.T("offline.sin_conexion_msg")); return; }
            string error;
            try { error = VerificarPin(legajo, pin, out id, out nombre); }
            catch { MostrarError(Lang.T("fichada.error")); return; }
            if (error == "legajo.sin_pin")
            {
                if (MessageBox.Show(this, Lang.T("legajo.sin_pin_crear"), Lang.T("pin.title"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    AbrirPin(new FrmPIN(id, null, "pin.msg_cambio_pin_title"), "legajo.pin_creado");
                return;
            }
            if (error == "legajo.admin_requiere_cambio" || error == "legajo.pin_expirado_cambiar")
            {
                AbrirPin(new FrmPIN(id, pin, error == "legajo.admin_requiere_cambio" ? error : "pin.msg_pin_expirado"), "legajo.pin_cambiado_re_ingrese");
                return;
            }
            if (error != null) { MostrarError(Lang.T(error)); return; }
            FicharOnline(id, legajo, nombre, "PIN");
        }

        private void btnCambiarPin_Click(object sender, EventArgs e)
        {
            if (OfflineManager.IsOffline || _sinConexion) { MostrarError(Lang.T("legajo.cambio_pin_offline")); return; }
            AbrirPin(new FrmPIN(), "pin.cambiado_ok");
        }

        /// <summary>Abre el alta o cambio de PIN y, si se guardo, muestra el aviso.</summary>
        private void AbrirPin(FrmPIN frm, string aviso)
        {
            using (frm)
                if (frm.ShowDialog(this) == DialogResult.OK) MostrarMensaje(Lang.T(aviso), Ok);
        }

        /// <summary>
        /// Verifica en el servidor el PIN del legajo activo de esta empresa, con la regla de
        /// OfflineManager. Devuelve la clave del texto del rechazo, o null si el PIN vale.
        /// </summary>
        internal static string VerificarPin(string numeroLegajo, string pin, out int nLegajoID, out string nombre)
        {
            nLegajoID = 0; nombre = "";
            var dt = SQLServer.Ejecutar(
                "SELECT l.nLegajoID, l.sApellido, l.sNombre, p.sPinHash, p.sPinSalt, p.lPinMustChange, p.dPinChangedAt " +
                "FROM DONELegajos l LEFT JOIN DONELegajoPines p ON p.nLegajoID = l.nLegajoID " +
                "WHERE l.nEmpresaID = @Empresa AND l.sNumeroLegajo = @Numero AND l.lActiva = 1",
                SQLServer.Parametro("@Empresa", SqlDbType.Int, TenantContext.EmpresaId), SQLServer.Parametro("@Numero", SqlDbType.VarChar, numeroLegajo));
            if (dt.Rows.Count == 0) return "legajo.no_encontrado";
            var r = dt.Rows[0];
            nLegajoID = Convert.ToInt32(r["nLegajoID"]);
            nombre = r["sApellido"] + ", " + r["sNombre"];
            string hash = r["sPinHash"] as string, salt = r["sPinSalt"] as string;
            if (string.IsNullOrEmpty(hash) || string.IsNullOrEmpty(salt)) return "legajo.sin_pin";
            if (OfflineManager.ComputeHash(pin, salt) != hash) return "legajo.pin_incorrecto";
            if (r["lPinMustChange"] != DBNull.Value && Convert.ToBoolean(r["lPinMustChange"])) return "legajo.admin_requiere_cambio";
            int dias;
            if (!int.TryParse(Variable("PinExpiraDias"), out dias)) dias = 90;
            if (r["dPinChangedAt"] != DBNull.Value && (DateTime.Now - Convert.ToDateTime(r["dPinChangedAt"])).TotalDays > dias)
                return "legajo.pin_expirado_cambiar";
            return null;
        }

        // ── Fichada por QR ──

        private void IniciarCamara()
        {
            try
            {
                var camaras = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                if (camaras.Count == 0) return;
                _camara = new VideoCaptureDevice(camaras[0].MonikerString);
                _camara.NewFrame += Camara_NewFrame;
                _camara.Start();
                picCamara.Visible = lblQr.Visible = true;
            }
            catch (Exception ex)
            {
                Acceso.uAreu.HuellaLog.Write("CAMARA: " + ex.Message);
            }
        }

        /// <summary>Llega en el hilo de la camara: decodifica aqui y muestra el cuadro en la UI.</summary>
        private void Camara_NewFrame(object sender, NewFrameEventArgs e)
        {
            if (Interlocked.Exchange(ref _frameOcupado, 1) != 0) return;
            try
            {
                var cuadro = (Bitmap)e.Frame.Clone();
                var token = _lectorQr.Decode(cuadro)?.Text;
                EnUi(() =>
                {
                    var anterior = picCamara.Image;
                    picCamara.Image = cuadro;
                    anterior?.Dispose();
                    ProcesarQr(token);
                });
            }
            catch { }
            finally { _frameOcupado = 0; }
        }

        /// <summary>Un QR frente a la camara ficha una vez: el mismo no vuelve a fichar hasta que se retira.</summary>
        private void ProcesarQr(string token)
        {
            if (token == null)
            {
                if (!pnlResultado.Visible) _qrVisto = null;
                return;
            }
            if (token == _qrVisto) return;
            _qrVisto = token;

            int id;
            string sLegajo, nombre;
            if (OfflineManager.IsOffline)
            {
                if (!OfflineManager.BuscarPorQrTokenOffline(token, out id, out sLegajo, out nombre)) { MostrarError(Lang.T("qr.no_reconocido")); return; }
                FicharOffline(id, sLegajo, nombre, "QR");
                return;
            }
            if (_sinConexion) { MostrarError(Lang.T("offline.sin_conexion_msg")); return; }
            try
            {
                var error = BuscarPorQrToken(token, out id, out sLegajo, out nombre);
                if (error != null) { MostrarError(Lang.T(error)); return; }
            }
            catch { MostrarError(Lang.T("fichada.error")); return; }
            FicharOnline(id, sLegajo, nombre, "QR");
        }

        /// <summary>
        /// El legajo activo con ese token (sin guiones ni mayusculas, como OfflineCache). Devuelve
        /// la clave del texto del rechazo, o null si es de esta empresa.
        /// </summary>
        internal static string BuscarPorQrToken(string token, out int nLegajoID, out string sLegajoID, out string nombre)
        {
            nLegajoID = 0; sLegajoID = ""; nombre = "";
            var dt = SQLServer.Ejecutar(
                "SELECT nLegajoID, sNumeroLegajo, sApellido, sNombre, nEmpresaID FROM DONELegajos " +
                "WHERE UPPER(REPLACE(sQrToken, '-', '')) = @Token AND lActiva = 1",
                SQLServer.Parametro("@Token", SqlDbType.VarChar, token.Replace("-", "").ToUpperInvariant()));
            if (dt.Rows.Count == 0) return "qr.no_reconocido";
            var r = dt.Rows[0];
            if (Convert.ToInt32(r["nEmpresaID"]) != TenantContext.EmpresaId) return "qr.no_empresa";
            nLegajoID = Convert.ToInt32(r["nLegajoID"]);
            sLegajoID = r["sNumeroLegajo"].ToString();
            nombre = r["sApellido"] + ", " + r["sNombre"];
            return null;
        }

        // ── Fichada por huella ──

        private void IniciarLector()
        {
            lblEstado.Text = Lang.T("estado.buscando_lector");
            try
            {
                _lector = new DPFP.Capture.Capture();
                _lector.OnReaderConnect += serie => lblEstado.Text = Lang.T("estado.lector_conectado");
                _lector.OnFingerTouch += serie => lblEstado.Text = Lang.T("estado.verificando");
                _lector.OnComplete += ProcesarHuella;
                _lector.StartCapture();
            }
            catch (Exception ex)
            {
                lblEstado.Text = Lang.T("estado.sin_lector");
                Acceso.uAreu.HuellaLog.Write("LECTOR: " + ex.Message);
            }
        }

        private void ProcesarHuella(DPFP.Sample huella)
        {
            DataRow fila;
            try
            {
                if (!OfflineManager.IsOffline && _sinConexion) { MostrarError(Lang.T("offline.sin_conexion_msg")); return; }
                fila = IdentificarHuella(huella, OfflineManager.IsOffline ? OfflineManager.TodasLasHuellasOffline() : HuellasOnline());
            }
            catch { MostrarError(Lang.T("fichada.error")); return; }
            if (fila == null)
            {
                MostrarError(Lang.T("fichada.huella_no_reconocida"));
                return;
            }
            lblEstado.Text = Lang.T("estado.registro_exitoso");
            int id = Convert.ToInt32(fila["nLegajoID"]);
            string sLegajo = fila["sLegajoID"].ToString(), nombre = fila["sLegajoNombre"].ToString();
            if (OfflineManager.IsOffline) FicharOffline(id, sLegajo, nombre, "HUELLA");
            else FicharOnline(id, sLegajo, nombre, "HUELLA");
        }

        /// <summary>Las huellas de los legajos activos de esta empresa, con las columnas de OfflineCache.GetAllHuellas.</summary>
        internal static DataTable HuellasOnline()
        {
            var dt = SQLServer.Ejecutar(
                "SELECT h.nLegajoID, l.sNumeroLegajo AS sLegajoID, h.nDedoID AS nDedo, h.bHuella AS iHuella, l.sApellido, l.sNombre " +
                "FROM DONELegajoHuellas h INNER JOIN DONELegajos l ON h.nLegajoID = l.nLegajoID " +
                "WHERE l.nEmpresaID = @Empresa AND l.lActiva = 1",
                SQLServer.Parametro("@Empresa", SqlDbType.Int, TenantContext.EmpresaId));
            dt.Columns.Add("sLegajoNombre");
            foreach (DataRow r in dt.Rows) r["sLegajoNombre"] = r["sApellido"] + ", " + r["sNombre"];
            return dt;
        }

        /// <summary>Verificacion 1:N: la fila de la huella que coincide, o null.</summary>
        internal static DataRow IdentificarHuella(DPFP.Sample huella, DataTable huellas)
        {
            foreach (DataRow r in huellas.Rows)
                if (r["iHuella"] is byte[] bytes && Verificador.Verify(huella, new DPFP.Template(bytes))) return r;
            return null;
        }

        // ── Registro y resultado ──

        private void FicharOnline(int id, string sLegajo, string nombre, string origen)
        {
            var fichada = new RRHHFichadas
            {
                nLegajoID = id, sLegajoID = sLegajo, dRegistro = DateTime.Now, sOrigen = origen,
                nTerminalId = TenantContext.TerminalId, nSucursalID = _sucursalId
            };
            if (!fichada.Actualizar()) { MostrarError(Lang.T("fichada.error")); return; }
            MostrarResultado(fichada.sEntraSale, nombre, sLegajo, fichada, 0);
        }

        private void FicharOffline(int id, string sLegajo, string nombre, string origen)
        {
            var r = OfflineManager.RegistrarFichadaOffline(id, sLegajo, nombre, origen, TenantContext.TerminalId, _sucursalId, TenantContext.EmpresaId);
            if (!r.Success) { MostrarError(Lang.T("fichada.error")); return; }
            MostrarResultado(r.EntraSale, nombre, sLegajo, null, r.FichadaLocalID);
            ActualizarAviso();
        }

        private void MostrarResultado(string tipo, string nombre, string sLegajo, RRHHFichadas online, long localId)
        {
            btnCorregir.Visible = false;
            tmrCorreccion.Stop();
            int segundos = 0;
            if (tipo == "DENEGADO")
            {
                lblResTipo.Text = Lang.T("fichada.denegado_sucursal");
                lblResTipo.ForeColor = Error;
                lblResSaludo.Text = Lang.T("fichada.denegado_detalle") + "\n" + nombre;
            }
            else
            {
                MostrarTipo(tipo, nombre);
                _ultimaOnline = online; _ultimaLocalId = localId; _ultimoTipo = tipo; _ultimoLegajo = sLegajo; _ultimoNombre = nombre;
                segundos = SegundosCorreccion();
                if (segundos > 0)
                {
                    btnCorregir.Text = Lang.T("correccion.cambiar_a") + " " + Lang.T(tipo == "E" ? "fichada.salida" : "fichada.entrada");
                    btnCorregir.Visible = true;
                    tmrCorreccion.Interval = segundos * 1000;
                    tmrCorreccion.Start();
                }
            }
            Mostrar(Math.Max(5, segundos));
        }

        private void MostrarTipo(string tipo, string nombre)
        {
            lblResTipo.Text = Lang.T(tipo == "E" ? "fichada.entrada" : "fichada.salida");
            lblResTipo.ForeColor = tipo == "E" ? Ok : Color.FromArgb(0x3B, 0x82, 0xF6);
            lblResSaludo.Text = Lang.T(tipo == "E" ? "fichada.bienvenido" : "fichada.hasta_luego") + "\n" + nombre;
        }

        private void MostrarError(string texto) => MostrarMensaje(texto, Error);

        private void MostrarMensaje(string texto, Color color)
        {
            btnCorregir.Visible = false;
            lblResTipo.Text = texto;
            lblResTipo.ForeColor = color;
            lblResSaludo.Text = "";
            Mostrar(4);
        }

        private void Mostrar(int segundos)
        {
            pnlResultado.Visible = true;
            lblResTipo.Height = Math.Max(60, TextRenderer.MeasureText(lblResTipo.Text, lblResTipo.Font, new Size(lblResTipo.Width, 0), TextFormatFlags.WordBreak).Height);
            tmrResultado.Stop();
            tmrResultado.Interval = segundos * 1000;
            tmrResultado.Start();
        }

        /// <summary>Los segundos en que se puede corregir el tipo de la fichada; 0 si ninguno.</summary>
        private static int SegundosCorreccion()
        {
            try
            {
                object valor = OfflineManager.IsOffline
                    ? OfflineCache.GetMetaValue("SegundosCorreccionES")
                    : SQLServer.Ejecutar("SELECT nSegundosCorreccionES FROM DONEEmpresas WHERE nEmpresaID = @Empresa",
                        SQLServer.Parametro("@Empresa", SqlDbType.Int, TenantContext.EmpresaId)).Rows[0][0];
                int segundos;
                return int.TryParse(Convert.ToString(valor), out segundos) ? segundos : 0;
            }
            catch { return 0; }
        }

        private void btnCorregir_Click(object sender, EventArgs e)
        {
            string nuevo = _ultimoTipo == "E" ? "S" : "E";
            bool ok = _ultimaOnline != null
                ? _ultimaOnline.CorregirTipo(nuevo, _ultimoLegajo)
                : OfflineQueue.CorregirTipo(_ultimaLocalId, nuevo, _ultimoLegajo);
            if (!ok) { MostrarError(Lang.T("fichada.error")); return; }
            _ultimoTipo = nuevo;
            btnCorregir.Visible = false;
            tmrCorreccion.Stop();
            MostrarTipo(nuevo, _ultimoNombre);
            Mostrar(5);
        }

        private static string Variable(string clave)
        {
            var dt = SQLServer.Ejecutar("SELECT sValor FROM DONEVariablesSistema WHERE nEmpresaID = @Empresa AND sClave = @Clave",
                SQLServer.Parametro("@Empresa", SqlDbType.Int, TenantContext.EmpresaId), SQLServer.Parametro("@Clave", SqlDbType.VarChar, clave));
            return dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : null;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            OfflineManager.Shutdown();
            _lector?.StopCapture();
            if (_camara != null)
            {
                _camara.NewFrame -= Camara_NewFrame;
                _camara.SignalToStop();
                _camara.WaitForStop();
            }
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            Text = "Fichador";
            Icon = AppIcon.Current ?? Icon;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(900, 600);
            BackColor = Fondo;
            ForeColor = Texto;
            Font = new Font("Segoe UI", 11f);

            pnlTop = new Panel { Dock = DockStyle.Top, Height = 70, BackColor = Color.FromArgb(0x0F, 0x12, 0x18), Width = 900 };
            picLogo = new PictureBox { Image = TEntradaSalida.Properties.Resources.Logo_Solo, SizeMode = PictureBoxSizeMode.Zoom, Location = new Point(16, 10), Size = new Size(50, 50) };
            lblLegajos = new Label { AutoSize = false, Location = new Point(80, 20), Size = new Size(200, 30), Font = new Font("Segoe UI", 12f, FontStyle.Bold) };
            lblHealth = new Label { AutoSize = false, Location = new Point(560, 20), Size = new Size(320, 30), TextAlign = ContentAlignment.MiddleRight, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            pnlTop.Controls.AddRange(new Control[] { picLogo, lblLegajos, lblHealth });

            pnlAviso = new Panel { Dock = DockStyle.Top, Height = 64, Visible = false };
            lblAviso = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White, Font = new Font("Segoe UI", 11f, FontStyle.Bold) };
            pnlAviso.Controls.Add(lblAviso);

            lblPinTitulo = new Label { Text = Lang.T("main.pin_title"), AutoSize = false, Location = new Point(40, 30), Size = new Size(380, 32), Font = new Font("Segoe UI", 14f, FontStyle.Bold) };
            lblNroLegajo = new Label { Text = Lang.T("main.nro_legajo"), AutoSize = false, Location = new Point(40, 80), Size = new Size(140, 28) };
            txtLegajo = new TextBox { Location = new Point(190, 78), Size = new Size(200, 28) };
            lblPin = new Label { Text = "PIN", AutoSize = false, Location = new Point(40, 124), Size = new Size(140, 28) };
            txtPin = new TextBox { Location = new Point(190, 122), Size = new Size(200, 28), PasswordChar = '•' };
            btnFichar = new Button { Text = Lang.T("main.btn_fichar"), Location = new Point(190, 170), Size = new Size(200, 40), FlatStyle = FlatStyle.Flat, BackColor = Color.FromArgb(0xE1, 0x1D, 0x2E), ForeColor = Color.White };
            btnFichar.Click += btnFichar_Click;
            AcceptButton = btnFichar;
            btnCambiarPin = new Button { Text = Lang.T("main.cambiar_pin"), Location = new Point(190, 216), Size = new Size(200, 30), FlatStyle = FlatStyle.Flat };
            btnCambiarPin.Click += btnCambiarPin_Click;

            picCamara = new PictureBox { Location = new Point(480, 30), Size = new Size(320, 200), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black, Visible = false };
            lblQr = new Label { Text = Lang.T("estado.presente_qr"), AutoSize = false, Location = new Point(480, 234), Size = new Size(380, 24), Visible = false };
            picHuella = new PictureBox { Image = TEntradaSalida.Properties.Resources.Huellaksk?.ToBitmap(), SizeMode = PictureBoxSizeMode.Zoom, Location = new Point(40, 250), Size = new Size(32, 32) };
            lblEstado = new Label { AutoSize = false, Location = new Point(80, 254), Size = new Size(380, 28) };

            pnlResultado = new Panel { Dock = DockStyle.Bottom, Height = 190, Visible = false, BackColor = Color.FromArgb(0x1A, 0x20, 0x2C), BackgroundImage = TEntradaSalida.Properties.Resources.Vidrio, BackgroundImageLayout = ImageLayout.Stretch };
            lblResTipo = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 60, TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Segoe UI", 24f, FontStyle.Bold), BackColor = Color.Transparent };
            lblResSaludo = new Label { AutoSize = false, Dock = DockStyle.Top, Height = 80, TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Segoe UI", 14f), BackColor = Color.Transparent };
            btnCorregir = new Button { Size = new Size(240, 36), Location = new Point(330, 145), FlatStyle = FlatStyle.Flat, Visible = false };
            btnCorregir.Click += btnCorregir_Click;
            pnlResultado.Controls.AddRange(new Control[] { btnCorregir, lblResSaludo, lblResTipo });

            var pnlCentro = new Panel { Dock = DockStyle.Fill };
            pnlCentro.Controls.AddRange(new Control[] { lblPinTitulo, lblNroLegajo, txtLegajo, lblPin, txtPin, btnFichar, btnCambiarPin, picCamara, lblQr, picHuella, lblEstado });
            Controls.Add(pnlCentro);
            Controls.Add(pnlResultado);
            Controls.Add(pnlAviso);
            Controls.Add(pnlTop);
        }
    }
}
