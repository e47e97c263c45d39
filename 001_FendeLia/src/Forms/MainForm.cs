/*
 * Drives the one-window screen for looking up personnel records ("legajos") and attaching
 * fingerprints and a photo to the selected one. A debounced search fills the list, and selecting a
 * row loads that record through a sequence counter so only the newest request wins.
 * `_legajoActual` then gates every fingerprint and photo action. Enrolled DPFP templates wait in a
 * ten-slot memory array until the operator saves them. The AForge camera delivers frames on its
 * own thread and hands them to the UI thread one at a time. Captured or uploaded pictures live in
 * `_ultimoFrameBmp`, and each handler that replaces the preview image disposes the old one at most
 * once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AForge.Video;
using AForge.Video.DirectShow;
using FendeLia.Models;
using FendeLia.Services;
using DPFP;
using DPFP.Capture;
using DPFP.Gui;
using DPFP.Gui.Enrollment;

namespace FendeLia.Forms
{
    public class MainForm : Form
    {
        [DllImport("user32.dll")] private static extern bool ReleaseCapture();
        [DllImport("user32.dll")] private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        /// <summary>
        /// Unicode overload used to send the cue-banner text to the search box; the string is
        /// marshalled as a wide-character pointer.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, string lParam);

        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HTCAPTION = 0x2;
        /// <summary>
        /// Edit-control message that sets the grey placeholder text shown while the box is empty.
        /// </summary>
        private const int EM_SETCUEBANNER = 0x1501;

        /// <summary>
        /// Rows from the most recent search, in the same order as the ListView items built from
        /// them.
        /// </summary>
        private List<LegajoService.LegajoItem> _resultados = new List<LegajoService.LegajoItem>();
        /// <summary>
        /// Id of the record currently loaded, 0 before any load succeeds; used to skip reloading
        /// the same row.
        /// </summary>
        private int _legajoSeleccionadoId = 0;
        /// <summary>
        /// Incremented on every load request so a response can tell whether it is still the newest
        /// one.
        /// </summary>
        private int _cargaLegajoSeq = 0;
        /// <summary>
        /// Record shown in the middle and right cards; null until a load succeeds, and every
        /// enroll, save and photo action checks it first.
        /// </summary>
        private LegajoService.LegajoItem _legajoActual = null;
        /// <summary>
        /// Slot i holds the unsaved template for finger number i+1 (fingers 1..10); null means
        /// nothing pending for that finger.
        /// </summary>
        private readonly Template[] _templatesEnMemoria = new Template[10];
        /// <summary>
        /// Stays null if creating the enrollment control threw, which is why later code null-checks
        /// it and the save button.
        /// </summary>
        private EnrollmentControl _enrollCtrl;
        private Button _btnGuardarHuellas;
        /// <summary>
        /// Null until the camera enumeration runs, and still null if it threw.
        /// </summary>
        private AForge.Video.DirectShow.FilterInfoCollection? _videoDevices;
        /// <summary>
        /// Non-null only while a camera has been started; set back to null by DetenerCamara.
        /// </summary>
        private AForge.Video.DirectShow.VideoCaptureDevice? _videoSource;
        /// <summary>
        /// Bitmap taken from the live feed or loaded from a file, owned by this form; it is usually
        /// also the image shown in picFotoPreview, so disposals compare references first.
        /// </summary>
        private Bitmap? _ultimoFrameBmp;
        /// <summary>
        /// Created lazily on the first keystroke and then reused for every later one.
        /// </summary>
        private System.Windows.Forms.Timer? _searchTimer;
        private System.Windows.Forms.Timer? _selectTimer;
        /// <summary>
        /// 0 when no camera frame is in flight to the UI thread, 1 while one is; toggled from both
        /// the capture thread and the UI thread.
        /// </summary>
        private int _frameBusy;

        private System.ComponentModel.IContainer components;
        private Panel topStrip;
        private PictureBox picLogo;
        private Label lblCrumb;
        private Label lblAvatarIniciales;
        private Label lblOperador;
        private Label lblOperadorEmpresa;
        private Button btnCerrarSesion;
        private FendeLia.Controls.RoundedPanel cardLista;
        private Label lblCardListaTitulo;
        private Panel panelFiltroBox;
        private TextBox txtSearch;
        private ListView lstLegajos;
        private Label lblListaStatus;
        private FendeLia.Controls.RoundedPanel cardHuellas;
        private Panel cardHuellasHeader;
        private Label lblLegajoNumero;
        private Label lblLegajoNombre;
        private Label lblLegajoBadge;
        private Label lblHuellasStatus;
        private Panel panelHuellasSDK;
        private FendeLia.Controls.RoundedPanel cardCamara;
        private Label lblCardCamaraTitle;
        private ComboBox cmbCamara;
        private Label lblSinCamara;
        private PictureBox picCamPreview;
        private TableLayoutPanel panelBotonesCam;
        private Button btnOnOffCam;
        private Button btnCapturar;
        private Button btnSubirFoto;
        private Button btnQuitarFoto;
        private Button btnGuardarFoto;
        private Label lblFotoActualTitle;
        private PictureBox picFotoPreview;
        private Panel bottomBar;
        private Label lblStatus;
        private Label lblBrandEmpresa;
        private TableLayoutPanel mainGrid;

        public MainForm()
        {
            // Must run first, since every later step reads or writes the controls it creates.
            InitializeComponent();
            CargarLogo();
            // Fingerprint and camera setup each catch their own failures, so a missing reader or
            // webcam leaves the rest of the form usable.
            InicializarDPFP();
            InicializarCamara();
            ActualizarOperadorLabel();
            // SendMessage(EM_SETCUEBANNER) requiere un handle de ventana VALIDO.
            // Lo hacemos recien cuando el handle ya fue creado por WinForms.
            this.HandleCreated += (s, e) =>
            {
                // A wParam of 1 keeps the placeholder visible even while the box has focus.
                SendMessage(txtSearch.Handle, EM_SETCUEBANNER, (IntPtr)1, "Buscar por legajo, apellido o nombre...");
            };
            Shown += async (s, e) =>
            {
                // The initial list load waits until the window is visible, so the "Cargando..."
                // text is actually seen; the focus call follows so typing starts at once.
                await BuscarAsync();
                txtSearch.Focus();
            };
        }

        private void CargarLogo()
        {
            try
            {
                // The resource name must match the assembly's embedded resource exactly;
                // GetManifestResourceStream returns null when it does not, and the logo is then
                // simply left empty.
                using var stream = typeof(MainForm).Assembly.GetManifestResourceStream("FendeLia.Resources.logo-d1.png");
                if (stream != null)
                    picLogo.Image = Image.FromStream(stream);
            }
            catch { }
        }

        private void ActualizarOperadorLabel()
        {
            // Reads the session values from TenantContext, so it expects login to have filled them
            // before the form is created.
            lblOperador.Text = TenantContext.UserNombre;
            lblOperadorEmpresa.Text = TenantContext.EmpresaNombre + " · " + TenantContext.UserRol;
            lblBrandEmpresa.Text = TenantContext.EmpresaNombre;
            // Iniciales: toma la primera letra de las dos primeras palabras
            string iniciales = "";
            if (!string.IsNullOrEmpty(TenantContext.UserNombre))
            {
                // Splitting on single spaces means leading or doubled spaces yield empty parts;
                // for example "juan perez" gives "JP", "juan" gives "J" and " juan" gives "".
                var partes = TenantContext.UserNombre.Split(' ');
                iniciales = ((partes[0].Length > 0 ? partes[0][0].ToString() : "")
                           + (partes.Length > 1 && partes[1].Length > 0 ? partes[1][0].ToString() : "")).ToUpper();
            }
            lblAvatarIniciales.Text = iniciales;
        }

        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            // A WinForms timer fires on the UI thread, so the search it triggers can touch
            // controls directly.
            if (_searchTimer == null)
            {
                _searchTimer = new System.Windows.Forms.Timer { Interval = 300 };
                _searchTimer.Tick += async (s, ev) =>
                {
                    // The timer repeats by default; stopping it first makes each burst of typing
                    // produce exactly one search.
                    _searchTimer.Stop();
                    await BuscarAsync();
                };
            }
            // Restarting on every keystroke pushes the search 300 ms past the last key, so typing
            // "gomez" quickly runs a single query instead of five.
            _searchTimer.Stop();
            _searchTimer.Start();
        }

        private async Task BuscarAsync()
        {
            // The text is captured before awaiting so the staleness check below can compare it
            // with what the box holds when the results arrive.
            string texto = txtSearch.Text ?? "";
            lblListaStatus.Text = "Cargando...";
            try
            {
                // The query runs on a pool thread to keep the UI responsive; execution resumes on
                // the UI thread after the await.
                _resultados = await Task.Run(() => LegajoService.Buscar(texto));
                // The text changed while this search ran: the newer search fills the list.
                if (texto != txtSearch.Text) return;
                // BeginUpdate/EndUpdate suppress repainting while the list is rebuilt, avoiding
                // flicker on long result sets.
                lstLegajos.BeginUpdate();
                lstLegajos.Items.Clear();
                foreach (var r in _resultados)
                {
                    var li = new ListViewItem(r.NumeroLegajo);
                    li.SubItems.Add(r.Apellido + ", " + r.Nombre);
                    // The record id is stored in Tag and read back as an int by
                    // SeleccionarItemActualAsync.
                    li.Tag = r.Id;
                    // Inactive records stay in the list but are drawn in the dimmer text colour.
                    if (!r.IsActive)
                        li.ForeColor = Theme.TextD3;
                    lstLegajos.Items.Add(li);
                }
                lstLegajos.EndUpdate();
                lblListaStatus.Text = _resultados.Count + " legajo(s)";
            }
            catch (Exception ex)
            {
                // Any failure in the query or the list rebuild is reported both under the list and
                // in the bottom status bar.
                lblListaStatus.Text = "Error: " + ex.Message;
                MostrarStatus("Error buscando: " + ex.Message, Theme.Error);
            }
        }

        // Eventos de seleccion: doble-click o Enter -> carga legajo.
        // SelectedIndexChanged con debounce de 120ms por si navega con flechas.
        private async void lstLegajos_ItemActivate(object sender, EventArgs e)
        {
            // Double-click or Enter loads immediately, without waiting for the selection debounce.
            await SeleccionarItemActualAsync();
        }

        private void lstLegajos_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_selectTimer == null)
            {
                // 120 ms is short enough to feel immediate but lets a run of arrow-key presses
                // settle on one row before any load starts.
                _selectTimer = new System.Windows.Forms.Timer { Interval = 120 };
                _selectTimer.Tick += async (s, ev) =>
                {
                    _selectTimer.Stop();
                    await SeleccionarItemActualAsync();
                };
            }
            _selectTimer.Stop();
            _selectTimer.Start();
        }

        // Flecha abajo en el textbox: pasa foco a la lista.
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Only acts when the list has rows; otherwise the key is left to the text box.
            if (e.KeyCode == Keys.Down && lstLegajos.Items.Count > 0)
            {
                // Selects the first row if none is selected, which also starts the selection
                // debounce.
                if (lstLegajos.SelectedIndices.Count == 0)
                    lstLegajos.Items[0].Selected = true;
                lstLegajos.Focus();
                // Marking the key handled and suppressed stops the text box from also processing
                // the Down arrow.
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private async Task SeleccionarItemActualAsync()
        {
            // Selection changes also fire when an item is deselected, leaving nothing selected;
            // that case is ignored.
            if (lstLegajos.SelectedItems.Count == 0) return;
            int id = (int)lstLegajos.SelectedItems[0].Tag;
            // Prevents a reload when activation and the debounced selection both fire for the same
            // row.
            if (id == _legajoSeleccionadoId) return;
            await CargarLegajoAsync(id);
        }

        private async Task CargarLegajoAsync(int id)
        {
            try
            {
                MostrarStatus("Cargando legajo...", Theme.TextD3);
                // Example: clicking record A (seq 1) and then B (seq 2) means that when A's slower
                // response arrives, 1 != 2, so it is dropped and B stays shown.
                int seq = ++_cargaLegajoSeq;
                var legajo = await Task.Run(() => LegajoService.Obtener(id));
                // Only the last load asked for is shown, so an earlier one that ends later does
                // not become the current record.
                if (seq != _cargaLegajoSeq) return;
                // A null result leaves the previously loaded record and its pending templates
                // untouched.
                if (legajo == null)
                {
                    MostrarStatus("Legajo no encontrado.", Theme.Warn);
                    return;
                }
                _legajoSeleccionadoId = id;
                _legajoActual = legajo;
                // Pending templates belong to the previous record; clearing them keeps them from
                // being saved under the newly loaded one.
                Array.Clear(_templatesEnMemoria, 0, _templatesEnMemoria.Length);
                if (_btnGuardarHuellas != null) _btnGuardarHuellas.Enabled = false;
                lblLegajoNumero.Text = "#" + legajo.NumeroLegajo;
                lblLegajoNombre.Text = legajo.Apellido + ", " + legajo.Nombre;
                // The badge is shown only for active records; inactive ones simply have no badge.
                lblLegajoBadge.Visible = legajo.IsActive;
                // Preview de la foto si existe (NULL si nunca se capturó una)
                var oldS = picFotoPreview.Image;
                if (legajo.Foto != null && legajo.Foto.Length > 0)
                {
                    // Image.FromStream needs its stream open for the image's lifetime, so the
                    // MemoryStream is left to the image.
                    picFotoPreview.Image = Image.FromStream(new MemoryStream(legajo.Foto));
                }
                else
                {
                    picFotoPreview.Image = null;
                }
                // The previous preview and the last capture or uploaded file are released.
                if (oldS != null && !ReferenceEquals(oldS, _ultimoFrameBmp)) oldS.Dispose();
                _ultimoFrameBmp?.Dispose();
                _ultimoFrameBmp = null;
                // Refreshes the reader control's finger mask and the "n de 10" text from the
                // database for the new record.
                ActualizarEstadoHuellas();
                // Enrollment stays disabled until a record is loaded.
                ActualizarDisponibilidadEnroll();
                MostrarStatus("Legajo " + legajo.NumeroLegajo + " cargado.", Theme.Ok);
            }
            catch (Exception ex)
            {
                MostrarStatus("Error cargando legajo: " + ex.Message, Theme.Error);
            }
        }

        private void InicializarDPFP()
        {
            try
            {
                _enrollCtrl = new EnrollmentControl();
                _enrollCtrl.Dock = DockStyle.Fill;
                _enrollCtrl.OnEnroll += EnrollCtrl_OnEnroll;
                _enrollCtrl.OnDelete += EnrollCtrl_OnDelete;
                // Reader events arrive off the UI thread, so status updates are marshalled with
                // BeginInvoke.
                _enrollCtrl.OnReaderConnect += (ctrl, sn, finger) =>
                    this.BeginInvoke(new Action(() => MostrarStatus("Lector conectado.", Theme.Ok)));
                _enrollCtrl.OnReaderDisconnect += (ctrl, sn, finger) =>
                    this.BeginInvoke(new Action(() => MostrarStatus("Lector desconectado.", Theme.Warn)));
                _enrollCtrl.OnFingerTouch += (ctrl, sn, finger) =>
                    this.BeginInvoke(new Action(() => MostrarStatus("Dedo detectado. Mantenga presion firme y quieta.", Theme.TextD2)));
                _enrollCtrl.OnSampleQuality += EnrollCtrl_OnSampleQuality;

                // Starts disabled; OnEnroll enables it once at least one template is pending.
                _btnGuardarHuellas = new Button
                {
                    Text = "GUARDAR HUELLAS",
                    Dock = DockStyle.Bottom,
                    Height = 40,
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Theme.Ok,
                    ForeColor = Color.White,
                    Font = new Font("Segoe UI", 10F, FontStyle.Bold),
                    Enabled = false,
                    Cursor = Cursors.Hand,
                };
                _btnGuardarHuellas.FlatAppearance.BorderSize = 0;
                _btnGuardarHuellas.Click += BtnGuardarHuellas_Click;

                // Docking is resolved in reverse order of addition, so the Bottom button is added
                // before the Fill control to keep it from being covered.
                panelHuellasSDK.Controls.Add(_btnGuardarHuellas);
                panelHuellasSDK.Controls.Add(_enrollCtrl);
            }
            catch (Exception ex)
            {
                // If construction fails, the panel stays empty and the fields remain null; the
                // status label explains why.
                lblHuellasStatus.Text = "Lector DPFP no detectado: " + ex.Message;
                lblHuellasStatus.ForeColor = Theme.Error;
            }
        }

        private void ActualizarDisponibilidadEnroll()
        {
            if (_enrollCtrl == null) return;
            _enrollCtrl.Enabled = _legajoActual != null;
        }

        /// <summary>
        /// Called by the enrollment control when a finger finishes enrolling; the Status written
        /// back tells the control whether to mark that finger as enrolled.
        /// </summary>
        private void EnrollCtrl_OnEnroll(object Control, int Finger, Template Template, ref EventHandlerStatus Status)
        {
            try
            {
                // Returning Failure without a record stops the control from marking the finger as
                // done.
                if (_legajoActual == null)
                {
                    MostrarStatus("Seleccione un legajo primero.", Theme.Warn);
                    Status = EventHandlerStatus.Failure;
                    return;
                }
                // The control numbers fingers 1..10, while the array uses 0..9; finger 3, for
                // example, goes to slot 2.
                int fedIndex = Finger - 1;
                if (fedIndex < 0 || fedIndex > 9)
                {
                    MostrarStatus($"Dedo fuera de rango: {Finger}", Theme.Error);
                    Status = EventHandlerStatus.Failure;
                    return;
                }
                // NO escribimos a la BD aca: el operador termina de "quemar" las huellas
                // (puede repetir dedos, borrar errores) antes de hacer click en Guardar.
                _templatesEnMemoria[fedIndex] = Template;
                if (_btnGuardarHuellas != null) _btnGuardarHuellas.Enabled = true;
                Status = EventHandlerStatus.Success;
                MostrarStatus($"Dedo {Finger} enrolado en memoria. Presione GUARDAR al terminar.", Theme.Ok);
            }
            catch (Exception ex)
            {
                Status = EventHandlerStatus.Failure;
                MostrarStatus("Error procesando huella: " + ex.Message, Theme.Error);
            }
        }

        /// <summary>
        /// Writes every pending template in slot order, passing the slot index (finger number minus
        /// 1) as the finger key.
        /// </summary>
        private void BtnGuardarHuellas_Click(object sender, EventArgs e)
        {
            if (_legajoActual == null)
            {
                MostrarStatus("Seleccione un legajo primero.", Theme.Warn);
                return;
            }
            int guardadas = 0;
            try
            {
                for (int i = 0; i < _templatesEnMemoria.Length; i++)
                {
                    // Empty slots are fingers not enrolled since the last save or load.
                    if (_templatesEnMemoria[i] == null) continue;
                    byte[] blob = _templatesEnMemoria[i].Bytes;
                    // Each finger is written separately; if one write throws, the loop stops and
                    // the catch reports it, while the slots stay filled.
                    HuellaService.Guardar(_legajoActual.Id, i, blob);
                    guardadas++;
                }
                if (guardadas == 0)
                {
                    MessageBox.Show(this,
                        "No hay huellas nuevas para guardar.\n\nEnrole al menos un dedo antes de presionar GUARDAR.",
                        "Sin cambios", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    MostrarStatus("No hay huellas nuevas para guardar.", Theme.Warn);
                    return;
                }
                // Clearing only happens once every write has succeeded, so a failed save can be
                // retried with the same templates.
                Array.Clear(_templatesEnMemoria, 0, _templatesEnMemoria.Length);
                _btnGuardarHuellas.Enabled = false;
                // Re-reads the mask from the database so the control and the counter reflect what
                // was just stored.
                ActualizarEstadoHuellas();
                MostrarStatus($"{guardadas} huella(s) guardada(s) en BD.", Theme.Ok);
                // Confirmacion final inconfundible (modal).
                var titulo = guardadas == 1 ? "Huella registrada" : "Huellas registradas";
                // Builds singular or plural Spanish wording from the count; for guardadas = 1 this
                // gives "Se registro 1 huella ...", and for 3 it gives "Se registraron 3 huellas
                // ...".
                var msg = $"Se {(guardadas == 1 ? "registro" : "registraron")} {guardadas} huella{(guardadas == 1 ? "" : "s")} " +
                          $"del legajo {_legajoActual.NumeroLegajo} ({_legajoActual.Apellido}, {_legajoActual.Nombre}) en la base de datos.\n\n" +
                          $"Ya puede usar esta{(guardadas == 1 ? "" : "s")} huella{(guardadas == 1 ? "" : "s")} en el Fichador.";
                MessageBox.Show(this, msg, titulo, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MostrarStatus("Error guardando huellas: " + ex.Message, Theme.Error);
            }
        }

        /// <summary>
        /// Turns the reader's per-sample feedback into an operator instruction; only a Good sample
        /// is shown in the OK colour and everything else is shown as a warning.
        /// </summary>
        private void EnrollCtrl_OnSampleQuality(object Control, string ReaderSerialNumber, int Finger, CaptureFeedback CaptureFeedback)
        {
            string msg;
            bool ok = false;
            switch (CaptureFeedback)
            {
                case CaptureFeedback.Good: msg = "Sample BUENO - aparte el dedo y vuelva a apoyar"; ok = true; break;
                case CaptureFeedback.None: msg = "Procesando..."; break;

                // Area de contacto
                case CaptureFeedback.NoCentralRegion: msg = "Dedo descentrado - apoye el centro del dedo"; break;
                case CaptureFeedback.TooRight: msg = "Dedo muy a la derecha - izquierda"; break;
                case CaptureFeedback.TooLeft: msg = "Dedo muy a la izquierda - derecha"; break;
                case CaptureFeedback.TooLow: msg = "Dedo muy abajo - subalo"; break;
                case CaptureFeedback.TooHigh: msg = "Dedo muy arriba - bajelo"; break;
                case CaptureFeedback.NoFinger: msg = "No se detecto dedo"; break;

                // Calidad / contaminacion
                case CaptureFeedback.TooLight: msg = "Presion muy liviana - apriete mas firme"; break;
                case CaptureFeedback.TooDark: msg = "Presion excesiva - afloje un poco"; break;
                case CaptureFeedback.TooNoisy: msg = "Interferencia - dedo/vidrio sucio o con humedad irregular"; break;
                case CaptureFeedback.LowContrast: msg = "Bajo contraste - humedezca levemente el dedo (soplarle sirve)"; break;
                case CaptureFeedback.NotEnoughFtrs: msg = "Pocos puntos visibles - centre el dedo y apoye pleno"; break;

                // Movimiento / alineacion
                case CaptureFeedback.TooFast: msg = "Movio el dedo - mantenga quieto"; break;
                case CaptureFeedback.TooShort: msg = "Toque mas extendido - apoye todo el pulpejo"; break;
                case CaptureFeedback.TooSkewed: msg = "Dedo rotado - alinee con la marca del lector"; break;

                // Feedback values not listed above fall back to the enum name, so new values still
                // show something.
                default: msg = CaptureFeedback.ToString(); break;
            }
            // Raised on the reader's thread, so the label update is posted to the UI thread.
            this.BeginInvoke(new Action(() =>
            {
                MostrarStatus(msg, ok ? Theme.Ok : Theme.Warn);
            }));
        }

        /// <summary>
        /// Unlike enrollment, a deletion takes effect in the database at once, and also drops any
        /// pending template for that finger.
        /// </summary>
        private void EnrollCtrl_OnDelete(object Control, int Finger, ref EventHandlerStatus Status)
        {
            try
            {
                // Same record and 1..10 finger checks as OnEnroll; Failure keeps the finger marked
                // in the control.
                if (_legajoActual == null) { Status = EventHandlerStatus.Failure; return; }
                int fedIndex = Finger - 1;
                if (fedIndex < 0 || fedIndex > 9) { Status = EventHandlerStatus.Failure; return; }
                _templatesEnMemoria[fedIndex] = null;
                HuellaService.Eliminar(_legajoActual.Id, fedIndex);
                Status = EventHandlerStatus.Success;
                ActualizarEstadoHuellas();
                MostrarStatus($"Huella del dedo {Finger} eliminada.", Theme.Warn);
            }
            catch (Exception ex)
            {
                Status = EventHandlerStatus.Failure;
                MostrarStatus("Error eliminando huella: " + ex.Message, Theme.Error);
            }
        }

        private void ActualizarEstadoHuellas()
        {
            // Without a loaded record there is no mask to read, and the labels keep their current
            // text.
            if (_legajoActual == null) return;
            try
            {
                int mask = HuellaService.ObtenerMascaraDedos(_legajoActual.Id);
                if (_enrollCtrl != null)
                    _enrollCtrl.EnrolledFingerMask = mask;
                int cantidad = 0;
                // Counts the set bits by shifting right one bit at a time; for example, mask 11
                // (binary 1011) adds 1+1+0+1 = 3.
                for (int m = mask; m != 0; m >>= 1) cantidad += m & 1;
                lblHuellasStatus.Text = $"{cantidad} de 10 dedos registrados";
            }
            catch (Exception ex)
            {
                lblHuellasStatus.Text = "Error cargando huellas: " + ex.Message;
            }
        }
        private void InicializarCamara()
        {
            try
            {
                // Enumerates DirectShow video input devices; the combo box entries are added in
                // the same order, so the selected index also indexes _videoDevices.
                _videoDevices = new AForge.Video.DirectShow.FilterInfoCollection(AForge.Video.DirectShow.FilterCategory.VideoInputDevice);
                cmbCamara.Items.Clear();
                foreach (AForge.Video.DirectShow.FilterInfo dev in _videoDevices)
                {
                    cmbCamara.Items.Add(dev.Name);
                }
                // With no devices, the camera controls are hidden and disabled, and photos can
                // still come from a file through Subir.
                if (cmbCamara.Items.Count == 0)
                {
                    cmbCamara.Visible = false;
                    picCamPreview.Visible = false;
                    lblSinCamara.Visible = true;
                    lblSinCamara.Text = "Sin camara detectada. Usa 'Subir' para cargar una foto.";
                    btnCapturar.Enabled = false;
                    btnOnOffCam.Enabled = false;
                    return;
                }
                // Selecting the first entry raises cmbCamara_SelectedIndexChanged, which does
                // nothing here because _videoSource is still null, so the camera stays off.
                cmbCamara.SelectedIndex = 0;
                // Camara arranca APAGADA. El operador presiona ENCENDER cuando le conviene
                btnCapturar.Enabled = false;
                ActualizarBotonOnOff();
            }
            catch (Exception ex)
            {
                cmbCamara.Visible = false;
                picCamPreview.Visible = false;
                lblSinCamara.Visible = true;
                lblSinCamara.Text = "Error listando camaras. Usa 'Subir' para cargar una foto.";
                btnCapturar.Enabled = false;
                btnOnOffCam.Enabled = false;
                MostrarStatus("Camara no disponible: " + ex.Message, Theme.Warn);
            }
        }
        private void cmbCamara_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // Si estaba encendida, reinicia con la nueva camara. Si estaba apagada, no toca nada.
            if (_videoSource != null) IniciarCamara();
        }
        // --- Helpers para el boton single-click ---
        private bool CamaraEncendida => _videoSource != null && _videoSource.IsRunning;

        private void btnOnOffCam_Click(object? sender, EventArgs e)
        {
            if (CamaraEncendida)
            {
                DetenerCamara();
                MostrarStatus("Camara apagada.", Theme.TextD3);
            }
            else
            {
                IniciarCamara();
                MostrarStatus("Camara encendida.", Theme.Ok);
            }
            // Button text, colour and the Capturar state are recomputed from the actual device
            // state after the toggle.
            ActualizarBotonOnOff();
        }

        private void ActualizarBotonOnOff()
        {
            // Capturar is enabled only while frames can arrive, because it copies the live preview
            // image.
            if (CamaraEncendida)
            {
                btnOnOffCam.Text = "Apagar";
                btnOnOffCam.BackColor = Theme.Accent;
                btnCapturar.Enabled = true;
            }
            else
            {
                btnOnOffCam.Text = "Encender";
                btnOnOffCam.BackColor = Theme.Ok;
                btnCapturar.Enabled = false;
            }
        }

        private void IniciarCamara()
        {
            // Stops and releases any previous device first, so switching cameras never leaves two
            // captures running.
            DetenerCamara();
            // Without a valid selection or any devices there is nothing to start, and the camera
            // simply stays off.
            if (cmbCamara.SelectedIndex < 0 || _videoDevices == null || _videoDevices.Count == 0) return;
            try
            {
                _videoSource = new AForge.Video.DirectShow.VideoCaptureDevice(_videoDevices[cmbCamara.SelectedIndex].MonikerString);
                _videoSource.NewFrame += VideoSource_NewFrame;
                // The error handler is a lambda that is never unsubscribed; it ends with the
                // device object when _videoSource is cleared.
                _videoSource.VideoSourceError += (s, ev) =>
                {
                    // El error llega en el hilo de captura. Si la ventana ya esta muriendo,
                    // BeginInvoke tiraria ObjectDisposedException. Lo capturamos y silenciamos.
                    try
                    {
                        if (this.IsHandleCreated)
                            this.BeginInvoke(new Action(() => MostrarStatus("Error de video: " + ev.Description, Theme.Warn)));
                    }
                    catch { }
                };
                // Start is non-blocking; frames then arrive on the device's own thread through
                // VideoSource_NewFrame.
                _videoSource.Start();
            }
            catch (Exception ex)
            {
                MostrarStatus("No se pudo iniciar la camara: " + ex.Message, Theme.Warn);
            }
        }
        /// <summary>
        /// Runs on the capture thread for each frame; the frame belongs to the video source and is
        /// only valid during this call, hence the clone.
        /// </summary>
        private void VideoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            // Drop frame si aun estamos procesando el anterior. Evita acumular
            // clones de bitmap en la cola y el cuelgue de la ventana al cerrar.
            if (Interlocked.Exchange(ref _frameBusy, 1) != 0) return;

            Bitmap? bmp = null;
            try
            {
                bmp = (Bitmap)eventArgs.Frame.Clone();
            }
            catch
            {
                // The flag must be released on every exit path, or no later frame would ever be
                // shown.
                _frameBusy = 0;
                return;
            }

            try
            {
                // A closing window cannot take BeginInvoke, so the clone is freed here rather than
                // posted.
                if (this.IsDisposed || this.Disposing || !this.IsHandleCreated)
                {
                    bmp.Dispose();
                    _frameBusy = 0;
                    return;
                }
                // Ownership of bmp passes to the posted delegate, which either shows it or
                // disposes it.
                this.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // The form can be disposed between posting and running, so the check is
                        // repeated on the UI thread.
                        if (this.IsDisposed || this.Disposing)
                        {
                            bmp.Dispose();
                            return;
                        }
                        var old = picCamPreview.Image;
                        picCamPreview.Image = bmp;
                        // The previous frame is disposed only after the PictureBox points at the
                        // new one, so it is never drawn after disposal.
                        old?.Dispose();
                    }
                    catch
                    {
                        bmp?.Dispose();
                    }
                    finally
                    {
                        // Releasing the flag here, on the UI thread after the frame is shown,
                        // keeps at most one cloned frame waiting in the message queue.
                        _frameBusy = 0;
                    }
                }));
            }
            catch
            {
                bmp?.Dispose();
                _frameBusy = 0;
            }
        }
        /// <summary>
        /// Safe to call with the camera already off; it also clears the live preview.
        /// </summary>
        private void DetenerCamara()
        {
            if (_videoSource == null) return;
            try
            {
                // Unsubscribing first stops further frames from being posted while the device
                // shuts down.
                _videoSource.NewFrame -= VideoSource_NewFrame;
                if (_videoSource.IsRunning) _videoSource.SignalToStop();
                // Blocks until the capture thread has ended, so the device is free before another
                // one starts or the app exits.
                _videoSource.WaitForStop();
            }
            catch { }
            // Cleared even if stopping threw, so CamaraEncendida reports off and the next start
            // begins fresh.
            _videoSource = null;
            try
            {
                var img = picCamPreview.Image;
                picCamPreview.Image = null;
                img?.Dispose();
            }
            catch { }
        }
        private void btnCapturar_Click(object sender, EventArgs e)
        {
            // The live preview is null whenever the camera is off or no frame has arrived yet.
            if (picCamPreview.Image == null)
            {
                MessageBox.Show("No hay feed de camara disponible.", "Capturar foto", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // Cachear el frame ACTUAL de la camara sin apagarla. El operador
                // puede seguir tomando fotos y corrigiendo el encuadre; picCamPreview
                // mantiene el live feed mientras picFotoPreview muestra la captura.
                _ultimoFrameBmp?.Dispose();
                // Copies the frame into a new bitmap because the live image is disposed when the
                // next frame replaces it.
                _ultimoFrameBmp = new Bitmap(picCamPreview.Image);
                var old = picFotoPreview.Image;
                picFotoPreview.Image = _ultimoFrameBmp;
                // Disposes the previous photo preview unless it is the capture just made; the
                // earlier capture has already been freed above.
                if (old != null && !ReferenceEquals(old, _ultimoFrameBmp)) old.Dispose();
                MostrarStatus("Foto capturada. Hace clic en Guardar para persistir.", Theme.Ok);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error capturando: " + ex.Message, "Capturar foto", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void btnSubirFoto_Click(object sender, EventArgs e)
        {
            using var dlg = new OpenFileDialog { Filter = "Imagenes|*.jpg;*.jpeg;*.png;*.bmp" };
            // Cancelling the dialog leaves the current photo and capture unchanged.
            if (dlg.ShowDialog() != DialogResult.OK) return;
            try
            {
                _ultimoFrameBmp?.Dispose();
                // Same ownership scheme as a capture: the loaded bitmap becomes both
                // _ultimoFrameBmp and the preview image.
                _ultimoFrameBmp = new Bitmap(dlg.FileName);
                var old = picFotoPreview.Image;
                picFotoPreview.Image = _ultimoFrameBmp;
                if (old != null && !ReferenceEquals(old, _ultimoFrameBmp)) old.Dispose();
                MostrarStatus("Foto cargada desde archivo. Hace clic en Guardar para persistir.", Theme.Ok);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error cargando archivo: " + ex.Message, "Subir foto", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void btnGuardarFoto_Click(object sender, EventArgs e)
        {
            if (_legajoActual == null)
            {
                MessageBox.Show("Seleccione un legajo primero.", "Guardar foto", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Whatever the preview shows is saved, whether it is a new capture, an uploaded file
            // or the record's existing photo.
            if (picFotoPreview.Image == null)
            {
                MessageBox.Show("No hay foto para guardar. Capture desde la camara o suba un archivo.", "Guardar foto", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                byte[] jpg;
                using (var ms = new MemoryStream())
                {
                    // Always re-encoded as JPEG, regardless of the source format (PNG, BMP and so
                    // on).
                    picFotoPreview.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    jpg = ms.ToArray();
                }
                // Saves the photo to the current record; the in-memory record object is not
                // updated with the new bytes.
                LegajoService.GuardarFoto(_legajoActual.Id, jpg);
                MostrarStatus("Foto guardada en el legajo.", Theme.Ok);
                MessageBox.Show(
                    $"Foto guardada correctamente para {_legajoActual.Apellido}, {_legajoActual.Nombre} (#{_legajoActual.NumeroLegajo}).",
                    "Foto guardada", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MostrarStatus("Error guardando foto: " + ex.Message, Theme.Error);
                MessageBox.Show("No se pudo guardar la foto.\n\nDetalle: " + ex.Message,
                    "Error al guardar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnQuitarFoto_Click(object sender, EventArgs e)
        {
            // Without a record there is nothing stored, so only local images are released and no
            // confirmation is asked.
            if (_legajoActual == null)
            {
                // Sin legajo cargado: solo limpia el preview
                var oldS = picFotoPreview.Image;
                picFotoPreview.Image = null;
                if (oldS != null && !ReferenceEquals(oldS, _ultimoFrameBmp)) oldS.Dispose();
                _ultimoFrameBmp?.Dispose();
                _ultimoFrameBmp = null;
                return;
            }

            // Con legajo: borra la foto persistida en la BD (SetNull).
            if (MessageBox.Show(
                $"Desea quitar la foto actual de {_legajoActual.Apellido}, {_legajoActual.Nombre}?\n\nSe elimina del legajo en forma permanente.",
                "Quitar foto", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            try
            {
                // Passing null clears the stored photo; the preview is only cleared after this
                // call succeeds.
                LegajoService.GuardarFoto(_legajoActual.Id, null);
                var oldS = picFotoPreview.Image;
                picFotoPreview.Image = null;
                // Same once-only disposal pattern as in CargarLegajoAsync: the preview is freed
                // unless it is the capture, and the capture is freed separately.
                if (oldS != null && !ReferenceEquals(oldS, _ultimoFrameBmp)) oldS.Dispose();
                _ultimoFrameBmp?.Dispose();
                _ultimoFrameBmp = null;
                MostrarStatus("Foto eliminada del legajo.", Theme.Warn);
                MessageBox.Show("Foto eliminada.", "Quitar foto", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("No se pudo eliminar la foto.\n\nDetalle: " + ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Single place for bottom-bar messages; it touches controls, so callers on other threads
        /// go through BeginInvoke.
        /// </summary>
        private void MostrarStatus(string texto, Color color)
        {
            lblStatus.Text = texto;
            lblStatus.ForeColor = color;
        }
        private void btnCerrarSesion_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("¿Cerrar sesion?", "Confirmar",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // Order matters: the session is ended and the camera released before the restart
            // starts a new instance of the app.
            AuthService.Logout();
            DetenerCamara();
            Application.Restart();
            // Ends this process immediately after the restart is requested, without running
            // further shutdown code.
            Environment.Exit(0);
        }
        // ============== Controles de la ventana ==============
        private void btnMinimizar_Click(object sender, EventArgs e) => WindowState = FormWindowState.Minimized;
        /// <summary>
        /// Toggles between maximized and normal on each click.
        /// </summary>
        private void btnMaximizar_Click(object sender, EventArgs e) => WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
        private void btnCerrar_Click(object sender, EventArgs e) => Close();

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The camera is stopped before the form tears down, so the capture thread does not
            // post frames to a closing window; any error is ignored so closing proceeds.
            try { DetenerCamara(); } catch { }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        // ============== Layout — 3 columnas en una sola vista ==============
        // + topStrip con branding, altura 58
        // + Grid TableLayoutPanel 3 columnas: lista / huellas / camara
        // + bottomBar con status + empresa

        private void InitializeComponent()
        {
            this.Text = "FendeLia";
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(1260, 760);
            this.MinimumSize = new Size(1100, 640);
            this.BackColor = Theme.Bg0;
            this.ForeColor = Theme.TextD;
            this.Font = Theme.Sans(9.5f, FontStyle.Regular);
            if (Theme.AppIcon != null) this.Icon = Theme.AppIcon;

            // ============ TOP STRIP (58px, marca + breadcrumb + operador) ============
            topStrip = new Panel
            {
                Dock = DockStyle.Top,
                Width = this.ClientSize.Width,
                Height = 58,
                BackColor = Theme.Bg1,
                Padding = new Padding(20, 12, 20, 12),
            };

            // Logo a la izquierda (sin bloque rojo, sin texto FENDELIA)
            picLogo = new PictureBox
            {
                Dock = DockStyle.Left,
                Width = 42,
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.Transparent,
                Margin = new Padding(0, 0, 8, 0),
            };

            // Breadcrumb
            lblCrumb = new Label
            {
                Text = "NORVELA · AGENTE",
                Font = Theme.Sans(9f, FontStyle.Bold),
                ForeColor = Theme.Accent,
                AutoSize = false,
                Dock = DockStyle.Left,
                Width = 220,
                Padding = new Padding(8, 0, 0, 0),
                TextAlign = ContentAlignment.MiddleLeft,
            };

            // Avatar con iniciales del operador (derecha arriba)
            lblAvatarIniciales = new Label
            {
                Text = "—",
                Font = Theme.Sans(10f, FontStyle.Bold),
                ForeColor = Color.White,
                BackColor = Theme.Accent,
                AutoSize = false,
                Size = new Size(34, 34),
                TextAlign = ContentAlignment.MiddleCenter,
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Location = new Point(980, 12),
            };
            lblOperador = new Label
            {
                Text = "Operador",
                Font = Theme.Sans(9.5f, FontStyle.Bold),
                ForeColor = Theme.TextD,
                AutoSize = false,
                Size = new Size(180, 16),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Location = new Point(1020, 12),
                TextAlign = ContentAlignment.MiddleLeft,
            };
            lblOperadorEmpresa = new Label
            {
                Text = "",
                Font = Theme.Sans(8f, FontStyle.Regular),
                ForeColor = Theme.TextD3,
                AutoSize = false,
                Size = new Size(180, 14),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Location = new Point(1020, 28),
                TextAlign = ContentAlignment.MiddleLeft,
            };
            btnCerrarSesion = new Button
            {
                Text = "Salir",
                Font = Theme.Sans(9f, FontStyle.Regular),
                ForeColor = Theme.TextD2,
                BackColor = Theme.Bg1,
                FlatStyle = FlatStyle.Flat,
                UseVisualStyleBackColor = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Size = new Size(60, 28),
                Location = new Point(1205, 14),
                Cursor = Cursors.Hand,
            };
            btnCerrarSesion.FlatAppearance.BorderSize = 0;
            btnCerrarSesion.Click += btnCerrarSesion_Click;

            topStrip.Controls.Add(btnCerrarSesion);
            topStrip.Controls.Add(lblOperadorEmpresa);
            topStrip.Controls.Add(lblOperador);
            topStrip.Controls.Add(lblAvatarIniciales);
            topStrip.Controls.Add(lblCrumb);
            topStrip.Controls.Add(picLogo);

            // ============ BOTTOM STATUS ============
            bottomBar = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 28,
                BackColor = Theme.Bg1,
                Padding = new Padding(20, 6, 20, 6),
            };
            lblStatus = new Label
            {
                Text = "Listo. Seleccione un legajo para registrar huellas o foto.",
                Font = Theme.Sans(9f, FontStyle.Regular),
                ForeColor = Theme.TextD3,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
            };
            lblBrandEmpresa = new Label
            {
                Text = "—",
                Font = Theme.Sans(9f, FontStyle.Bold),
                ForeColor = Theme.TextD2,
                AutoSize = false,
                Dock = DockStyle.Right,
                Size = new Size(300, 28),
                Padding = new Padding(0, 0, 20, 0),
                TextAlign = ContentAlignment.MiddleRight,
            };
            bottomBar.Controls.Add(lblStatus);
            bottomBar.Controls.Add(lblBrandEmpresa);

            // ============ MAIN GRID (3 columnas) ============
            // 300 lista + fill (huellas) + 380 camara
            mainGrid = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 3,
                RowCount = 1,
                Padding = new Padding(20, 12, 20, 16),
                BackColor = Theme.Bg0,
            };
            mainGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 300f));
            mainGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            mainGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 380f));
            mainGrid.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));

            // ============ CARD 1: LEGAJOS ============
            cardLista = new FendeLia.Controls.RoundedPanel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(12, 12, 12, 12),
                Margin = new Padding(0, 0, 10, 0),
                CornerRadius = 14,
                BackColor = Theme.Card,
                BorderColor = Theme.LineD,
            };
            lblCardListaTitulo = new Label
            {
                Text = "LEGAJOS",
                Font = Theme.Sans(10f, FontStyle.Bold),
                ForeColor = Theme.TextD,
                AutoSize = false,
                Dock = DockStyle.Top,
                Height = 28,
                TextAlign = ContentAlignment.MiddleLeft,
            };
            panelFiltroBox = new Panel
            {
                BackColor = Color.FromArgb(35, 42, 58),
                Dock = DockStyle.Top,
                Height = 36,
                BorderStyle = BorderStyle.FixedSingle,
                Margin = new Padding(0, 0, 0, 8),
            };
            txtSearch = new TextBox
            {
                BorderStyle = BorderStyle.None,
                Font = Theme.Sans(10f, FontStyle.Regular),
                BackColor = Color.FromArgb(35, 42, 58),
                ForeColor = Theme.TextD,
                Location = new Point(10, 10),
                Size = new Size(260, 22),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            };
            // Nota: HandleCreated se suscribe DESPUES del new (ver constructor)
            // porque SendMessage requiere un Handle valido.
            txtSearch.TextChanged += txtSearch_TextChanged;
            txtSearch.KeyDown += txtSearch_KeyDown;
            panelFiltroBox.Controls.Add(txtSearch);

            lblListaStatus = new Label
            {
                Text = "Cargando...",
                Font = Theme.Sans(8.5f, FontStyle.Regular),
                ForeColor = Theme.TextD3,
                AutoSize = false,
                Dock = DockStyle.Bottom,
                Height = 18,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(4, 0, 0, 0),
            };

            lstLegajos = new ListView
            {
                View = View.Details,
                FullRowSelect = true,
                HeaderStyle = ColumnHeaderStyle.Nonclickable,
                GridLines = false,
                BackColor = Theme.Bg2,
                ForeColor = Theme.TextD,
                Font = Theme.Sans(9.5f, FontStyle.Regular),
                BorderStyle = BorderStyle.None,
                Dock = DockStyle.Fill,
                MultiSelect = false,
            };
            // Headers sin sort indicator para que se vean limpios
            lstLegajos.Columns.Add("#", 60);
            lstLegajos.Columns.Add("APELLIDO Y NOMBRE", 210);
            lstLegajos.ItemActivate += lstLegajos_ItemActivate;
            lstLegajos.SelectedIndexChanged += lstLegajos_SelectedIndexChanged;

            cardLista.Controls.Add(lstLegajos);
            cardLista.Controls.Add(lblListaStatus);
            cardLista.Controls.Add(panelFiltroBox);
            cardLista.Controls.Add(lblCardListaTitulo);

            // ============ CARD 2: HUELLAS ============
            cardHuellas = new FendeLia.Controls.RoundedPanel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(14, 12, 14, 12),
                Margin = new Padding(0, 0, 10, 0),
                CornerRadius = 14,
                BackColor = Theme.Card,
                BorderColor = Theme.LineD,
            };

            // Header (titulo + numero + nombre) sin TableLayoutPanel, simple Panel + Labels Absolute
            cardHuellasHeader = new Panel
            {
                Dock = DockStyle.Top,
                Height = 48,
                BackColor = Color.Transparent,
            };
            // Titulo arriba; numero y nombre en la segunda fila
            var lblHuellasTitulo = new Label
            {
                Text = "HUELLAS DIGITALES",
                Font = Theme.Sans(10f, FontStyle.Bold),
                ForeColor = Theme.TextD,
                AutoSize = false,
                Location = new Point(0, 0),
                Size = new Size(180, 22),
                TextAlign = ContentAlignment.MiddleLeft,
            };
            lblLegajoNumero = new Label
            {
                Text = "—",
                Font = Theme.Mono(10f, FontStyle.Bold),
                ForeColor = Theme.Accent,
                AutoSize = false,
                Location = new Point(0, 24),
                Size = new Size(70, 20),
                TextAlign = ContentAlignment.MiddleLeft,
            };
            lblLegajoNombre = new Label
            {
                Text = "Seleccione un legajo",
                Font = Theme.Sans(11f, FontStyle.Bold),
                ForeColor = Theme.TextD,
                AutoSize = false,
                Location = new Point(75, 24),
                Size = new Size(400, 20),
                TextAlign = ContentAlignment.MiddleLeft,
            };
            lblLegajoBadge = new Label
            {
                Text = "ACTIVO",
                Font = Theme.Sans(8f, FontStyle.Bold),
                ForeColor = Theme.Ok,
                BackColor = Color.FromArgb(40, 34, 197, 94),
                AutoSize = false,
                Size = new Size(60, 18),
                Location = new Point(480, 25),
                TextAlign = ContentAlignment.MiddleCenter,
                Visible = false,
            };
            cardHuellasHeader.Controls.Add(lblLegajoBadge);
            cardHuellasHeader.Controls.Add(lblLegajoNombre);
            cardHuellasHeader.Controls.Add(lblLegajoNumero);
            cardHuellasHeader.Controls.Add(lblHuellasTitulo);

            lblHuellasStatus = new Label
            {
                Text = "Sin legajo seleccionado",
                Font = Theme.Sans(9f, FontStyle.Regular),
                ForeColor = Theme.TextD3,
                AutoSize = false,
                Dock = DockStyle.Bottom,
                Height = 22,
                TextAlign = ContentAlignment.MiddleLeft,
            };

            // SDK DPFP — contenedor; los controles internos se inicializan en InicializarDPFP()
            panelHuellasSDK = new Panel
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(243, 244, 246),
                BorderStyle = BorderStyle.FixedSingle,
                Padding = new Padding(8),
            };

            cardHuellas.Controls.Add(panelHuellasSDK);
            cardHuellas.Controls.Add(lblHuellasStatus);
            cardHuellas.Controls.Add(cardHuellasHeader);

            // ============ CARD 3: CAMARA + FOTO ============
            cardCamara = new FendeLia.Controls.RoundedPanel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(14, 12, 14, 12),
                CornerRadius = 14,
                BackColor = Theme.Card,
                BorderColor = Theme.LineD,
            };
            lblCardCamaraTitle = new Label
            {
                Text = "CAMARA · FOTO DEL LEGAJO",
                Font = Theme.Sans(10f, FontStyle.Bold),
                ForeColor = Theme.TextD,
                AutoSize = false,
                Dock = DockStyle.Top,
                Height = 28,
                TextAlign = ContentAlignment.MiddleLeft,
            };
            cmbCamara = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = Theme.Sans(9.5f, FontStyle.Regular),
                BackColor = Theme.InputBg,
                ForeColor = Theme.TextD,
                FlatStyle = FlatStyle.Flat,
                Dock = DockStyle.Top,
                Height = 26,
                Margin = new Padding(0, 0, 0, 6),
            };
            cmbCamara.SelectedIndexChanged += cmbCamara_SelectedIndexChanged;
            lblSinCamara = new Label
            {
                Text = "Sin camara detectada",
                Font = Theme.Sans(9f, FontStyle.Italic),
                ForeColor = Theme.TextD3,
                BackColor = Theme.Bg2,
                Dock = DockStyle.Top,
                Height = 26,
                TextAlign = ContentAlignment.MiddleCenter,
                Visible = false,
            };
            picCamPreview = new PictureBox
            {
                Dock = DockStyle.Top,
                Height = 200,
                BackColor = Color.Black,
                SizeMode = PictureBoxSizeMode.Zoom,
                Margin = new Padding(0, 6, 0, 6),
            };

            // Botones camara alineados en UNA SOLA FILA (5 botones, 20% por columna)
            panelBotonesCam = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                Height = 44,
                BackColor = Color.Transparent,
                Padding = new Padding(0, 8, 0, 4),
                ColumnCount = 5,
                RowCount = 1,
            };
            for (int i = 0; i < 5; i++) panelBotonesCam.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
            panelBotonesCam.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));

            // Margen comun de los botones
            Padding b = new Padding(2, 0, 2, 0);

            btnOnOffCam = new Button
            {
                Text = "Encender",
                Font = new Font("Segoe UI", 9.5f, FontStyle.Bold),
                BackColor = Color.FromArgb(34, 197, 94),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                UseVisualStyleBackColor = false,
                Dock = DockStyle.Fill,
                Margin = b,
                Cursor = Cursors.Hand,
            };
            btnOnOffCam.FlatAppearance.BorderSize = 0;
            btnOnOffCam.Click += btnOnOffCam_Click;

            btnCapturar = new Button
            {
                Text = "Capturar",
                Font = new Font("Segoe UI", 9.5f, FontStyle.Bold),
                BackColor = Color.FromArgb(225, 29, 46),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                UseVisualStyleBackColor = false,
                Dock = DockStyle.Fill,
                Margin = b,
                Cursor = Cursors.Hand,
            };
            btnCapturar.FlatAppearance.BorderSize = 0;
            btnCapturar.Click += btnCapturar_Click;

            btnSubirFoto = new Button
            {
                Text = "Subir",
                Font = new Font("Segoe UI", 9.5f, FontStyle.Regular),
                BackColor = Color.FromArgb(26, 32, 44),
                ForeColor = Color.FromArgb(234, 234, 240),
                FlatStyle = FlatStyle.Flat,
                UseVisualStyleBackColor = false,
                Dock = DockStyle.Fill,
                Margin = b,
                Cursor = Cursors.Hand,
            };
            btnSubirFoto.FlatAppearance.BorderSize = 1;
            btnSubirFoto.FlatAppearance.BorderColor = Color.FromArgb(60, 60, 66);
            btnSubirFoto.Click += btnSubirFoto_Click;

            btnQuitarFoto = new Button
            {
                Text = "Quitar",
                Font = new Font("Segoe UI", 9.5f, FontStyle.Regular),
                BackColor = Color.FromArgb(26, 32, 44),
                ForeColor = Color.FromArgb(234, 234, 240),
                FlatStyle = FlatStyle.Flat,
                UseVisualStyleBackColor = false,
                Dock = DockStyle.Fill,
                Margin = b,
                Cursor = Cursors.Hand,
            };
            btnQuitarFoto.FlatAppearance.BorderSize = 1;
            btnQuitarFoto.FlatAppearance.BorderColor = Color.FromArgb(60, 60, 66);
            btnQuitarFoto.Click += btnQuitarFoto_Click;

            btnGuardarFoto = new Button
            {
                Text = "Guardar",
                Font = new Font("Segoe UI", 9.5f, FontStyle.Bold),
                BackColor = Color.FromArgb(225, 29, 46),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                UseVisualStyleBackColor = false,
                Dock = DockStyle.Fill,
                Margin = b,
                Cursor = Cursors.Hand,
            };
            btnGuardarFoto.FlatAppearance.BorderSize = 0;
            btnGuardarFoto.Click += btnGuardarFoto_Click;

            // TableLayoutPanel se anchea explicitamente en columnas iguales.
            // RowStyle 100% para que los controles Dock=Fill se expandan a toda la fila.
            panelBotonesCam.Controls.Add(btnOnOffCam, 0, 0);
            panelBotonesCam.Controls.Add(btnCapturar, 1, 0);
            panelBotonesCam.Controls.Add(btnSubirFoto, 2, 0);
            panelBotonesCam.Controls.Add(btnQuitarFoto, 3, 0);
            panelBotonesCam.Controls.Add(btnGuardarFoto, 4, 0);
            lblFotoActualTitle = new Label
            {
                Text = "FOTO ACTUAL DEL LEGAJO",
                Font = Theme.Sans(8.5f, FontStyle.Bold),
                ForeColor = Theme.TextD3,
                Dock = DockStyle.Top,
                Height = 22,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(0, 8, 0, 0),
            };

            // PictureBox SIEMPRE Fill en CardCamara: se expande con la ventana y
            // ocupa el espacio que dejan los controles Dock=Top de arriba.
            picFotoPreview = new PictureBox
            {
                Dock = DockStyle.Fill,
                BackColor = Theme.Bg2,
                SizeMode = PictureBoxSizeMode.Zoom,
            };

            cardCamara.Controls.Add(picFotoPreview);
            cardCamara.Controls.Add(lblFotoActualTitle);
            cardCamara.Controls.Add(panelBotonesCam);
            cardCamara.Controls.Add(picCamPreview);
            cardCamara.Controls.Add(lblSinCamara);
            cardCamara.Controls.Add(cmbCamara);
            cardCamara.Controls.Add(lblCardCamaraTitle);

            // ============ ENSAMBLE GRID ============
            mainGrid.Controls.Add(cardLista, 0, 0);
            mainGrid.Controls.Add(cardHuellas, 1, 0);
            mainGrid.Controls.Add(cardCamara, 2, 0);

            this.Controls.Add(mainGrid);
            this.Controls.Add(bottomBar);
            this.Controls.Add(topStrip);
        }
    }
}
