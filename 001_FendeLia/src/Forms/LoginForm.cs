/*
 * Shows a borderless sign-in dialog that sends the trimmed email and the untrimmed password to
 * AuthService.Login on a worker thread. If the result reports success, the dialog closes with
 * DialogResult.OK; otherwise the returned error text is shown and the dialog stays open. After a
 * successful login with "remember" checked, the email and password are encrypted for the current
 * Windows user and written to a file under local application data. If the box is unchecked, that
 * file is deleted, and whatever is saved is read back into the fields each time the form is built.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using FendeLia.Controls;
using FendeLia.Services;

namespace FendeLia.Forms
{
    /// <summary>
    /// Login mínimo, centrado, tema oscuro con acento rojo.
    /// </summary>
    public class LoginForm : Form
    {
        /// <summary>
        /// WM_NCLBUTTONDOWN with HTCAPTION makes Windows treat a click as a press on the title bar,
        /// which is how the window without a native border can still be dragged.
        /// </summary>
        private const int WM_NCLBUTTONDOWN = 0x00A1;
        private const int HTCAPTION = 0x0002;
        [DllImport("user32.dll")] private static extern bool ReleaseCapture();
        [DllImport("user32.dll")] private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        private System.ComponentModel.IContainer components;
        private Panel headerDrag;
        private Label lblBrand, lblSub;
        private Panel card;
        private Label lblTitulo, lblSubtitulo;
        private Label lblEmail;
        private TextBox txtEmail;
        private Label lblPass;
        private TextBox txtPassword;
        private CheckBox chkRecordar;
        private RoundedButton btnLogin;
        private Label lblError;
        private Label lblFooter;
        private Button btnClose;

        public LoginForm()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it writes into txtEmail, txtPassword and
            // chkRecordar, which do not exist before then.
            CargarCredencialesGuardadas();
            AcceptButton = btnLogin;  // Enter submit
            // Escape to close
            KeyPreview = true;
            // KeyPreview above lets the form see Escape before the focused text box handles the
            // key.
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape) Close();
            };
        }
        /// <summary>
        /// Attached to the header panel and to both header labels, so dragging works anywhere in
        /// the header. Releasing the mouse capture first lets the synthetic caption press start the
        /// system move loop, which runs until the button is released.
        /// </summary>
        private void Header_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HTCAPTION, 0);
            }
        }

        private async void btnLogin_Click(object sender, EventArgs e)
        {
            await DoLoginAsync();
        }

        /// <summary>
        /// Disables the button while the call runs, so another click or Enter cannot start a second
        /// login. The finally block restores the button on every path, including the early return
        /// on failure and any exception.
        /// </summary>
        private async Task DoLoginAsync()
        {
            lblError.Visible = false;
            btnLogin.Enabled = false;
            btnLogin.Text = "Verificando...";

            var email = txtEmail.Text.Trim();
            var pass = txtPassword.Text;

            try
            {
                // Task.Run keeps the UI thread free during the call, and the await resumes on the
                // UI thread, so the controls can be touched again afterwards.
                var r = await Task.Run(() => AuthService.Login(email, pass));
                if (!r.Ok)
                {
                    lblError.Text = r.Error;
                    lblError.Visible = true;
                    return;
                }

                // Recordar credenciales si esta marcado
                if (chkRecordar.Checked)
                {
                    GuardarCredenciales(email, pass);
                }
                else
                {
                    BorrarCredenciales();
                }

                // Program checks for DialogResult.OK before it opens the main window.
                DialogResult = DialogResult.OK;
                Close();
            }
            finally
            {
                btnLogin.Enabled = true;
                btnLogin.Text = "Ingresar";
            }
        }

        /// <summary>
        /// Creates the folder on demand, so callers can read, write or test the returned path
        /// directly; the file is named .cred inside a FendeLia folder in local application data.
        /// </summary>
        private static string RutaCred()
        {
            var dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FendeLia");
            if (!System.IO.Directory.Exists(dir)) System.IO.Directory.CreateDirectory(dir);
            return System.IO.Path.Combine(dir, ".cred");
        }

        /// <summary>
        /// The stored form is "email|password" as UTF-8, protected with
        /// DataProtectionScope.CurrentUser, so only the same Windows user account can unprotect it.
        /// Any failure is swallowed, and the login that has just succeeded still goes ahead.
        /// </summary>
        private void GuardarCredenciales(string email, string pass)
        {
            try
            {
                var combo = email + "|" + pass;
                var bytes = System.Text.Encoding.UTF8.GetBytes(combo);
                var enc = System.Security.Cryptography.ProtectedData.Protect(bytes, null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
                System.IO.File.WriteAllBytes(RutaCred(), enc);
            }
            catch { }
        }

        private void BorrarCredenciales()
        {
            try
            {
                if (System.IO.File.Exists(RutaCred())) System.IO.File.Delete(RutaCred());
            }
            catch { }
        }

        private void CargarCredencialesGuardadas()
        {
            try
            {
                var ruta = RutaCred();
                if (!System.IO.File.Exists(ruta)) return;
                var enc = System.IO.File.ReadAllBytes(ruta);
                var dec = System.Security.Cryptography.ProtectedData.Unprotect(enc, null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
                var combo = System.Text.Encoding.UTF8.GetString(dec);
                var i = combo.IndexOf('|');
                if (i > 0)
                {
                    txtEmail.Text = combo.Substring(0, i);
                    txtPassword.Text = combo.Substring(i + 1);
                    chkRecordar.Checked = true;
                }
            }
            catch { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docked controls are laid out from the last added to the first. headerDrag is added last,
        /// so it takes the top 120 pixels before card fills the rest, and inside the header
        /// lblBrand sits above lblSub.
        /// </summary>
        private void InitializeComponent()
        {
            this.headerDrag = new Panel();
            this.lblBrand = new Label();
            this.lblSub = new Label();
            this.btnClose = new Button();
            this.card = new Panel();
            this.lblTitulo = new Label();
            this.lblSubtitulo = new Label();
            this.lblEmail = new Label();
            this.txtEmail = new TextBox();
            this.lblPass = new Label();
            this.txtPassword = new TextBox();
            this.chkRecordar = new CheckBox();
            this.btnLogin = new RoundedButton();
            this.lblError = new Label();
            this.lblFooter = new Label();

            this.Text = "FendeLia · Ingresar";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ClientSize = new Size(460, 560);
            this.BackColor = Theme.Bg0;
            this.ForeColor = Theme.TextD;
            if (Theme.AppIcon != null) this.Icon = Theme.AppIcon;

            // ---- Custom titlebar (sin borde nativo Windows) ----
            this.headerDrag.Dock = DockStyle.Top;
            this.headerDrag.Height = 120;
            this.headerDrag.BackColor = Theme.Titlebar;
            this.headerDrag.MouseDown += Header_MouseDown;

            this.lblBrand.Text = "BRIGHTLINE";
            this.lblBrand.Font = Theme.Sans(18f, FontStyle.Bold);
            this.lblBrand.ForeColor = Theme.Accent;
            this.lblBrand.AutoSize = false;
            this.lblBrand.TextAlign = ContentAlignment.MiddleCenter;
            this.lblBrand.Dock = DockStyle.Top;
            this.lblBrand.Height = 50;
            this.lblBrand.Padding = new Padding(0, 22, 0, 0);
            this.lblBrand.MouseDown += Header_MouseDown;

            this.lblSub.Text = "AGENT · Registro de huellas y fotos";
            this.lblSub.Font = Theme.Sans(9f);
            this.lblSub.ForeColor = Theme.TextD2;
            this.lblSub.AutoSize = false;
            this.lblSub.TextAlign = ContentAlignment.MiddleCenter;
            this.lblSub.Dock = DockStyle.Top;
            this.lblSub.Height = 20;
            this.lblSub.MouseDown += Header_MouseDown;

            this.btnClose.Text = "✕";
            this.btnClose.Font = new Font("Segoe UI", 10f);
            this.btnClose.ForeColor = Theme.TextD2;
            this.btnClose.BackColor = Theme.Titlebar;
            this.btnClose.FlatStyle = FlatStyle.Flat;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.Size = new Size(36, 28);
            this.btnClose.Location = new Point(420, 6);
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.Cursor = Cursors.Hand;
            this.btnClose.Click += (s, e) => { this.DialogResult = DialogResult.Cancel; Close(); };

            this.headerDrag.Controls.Add(this.lblSub);
            this.headerDrag.Controls.Add(this.lblBrand);
            this.headerDrag.Controls.Add(this.btnClose);

            // ---- Card principal ----
            this.card.Dock = DockStyle.Fill;
            this.card.Padding = new Padding(36, 24, 36, 24);
            this.card.BackColor = Theme.Bg0;

            this.lblTitulo.Text = "Ingresar";
            this.lblTitulo.Font = Theme.Sans(18f, FontStyle.Bold);
            this.lblTitulo.ForeColor = Theme.TextD;
            this.lblTitulo.AutoSize = false;
            this.lblTitulo.Height = 32;
            this.lblTitulo.Location = new Point(36, 20);
            this.lblTitulo.Size = new Size(388, 32);

            this.lblSubtitulo.Text = "Con tu cuenta del Portal Brightline.";
            this.lblSubtitulo.Font = Theme.Sans(9.5f);
            this.lblSubtitulo.ForeColor = Theme.TextD2;
            this.lblSubtitulo.AutoSize = false;
            this.lblSubtitulo.Height = 22;
            this.lblSubtitulo.Location = new Point(36, 52);
            this.lblSubtitulo.Size = new Size(388, 22);

            // Email
            this.lblEmail.Text = "EMAIL";
            this.lblEmail.Font = Theme.Sans(9f, FontStyle.Bold);
            this.lblEmail.ForeColor = Theme.TextD2;
            this.lblEmail.AutoSize = false;
            this.lblEmail.Location = new Point(36, 98);
            this.lblEmail.Size = new Size(100, 18);

            this.txtEmail.Font = Theme.Sans(11f);
            this.txtEmail.BackColor = Theme.InputBg;
            this.txtEmail.ForeColor = Theme.TextD;
            this.txtEmail.BorderStyle = BorderStyle.FixedSingle;
            this.txtEmail.Location = new Point(36, 118);
            this.txtEmail.Size = new Size(388, 28);
            this.txtEmail.TabIndex = 0;

            // Password
            this.lblPass.Text = "CONTRASEÑA";
            this.lblPass.Font = Theme.Sans(9f, FontStyle.Bold);
            this.lblPass.ForeColor = Theme.TextD2;
            this.lblPass.AutoSize = false;
            this.lblPass.Location = new Point(36, 162);
            this.lblPass.Size = new Size(160, 18);

            this.txtPassword.Font = Theme.Sans(11f);
            this.txtPassword.BackColor = Theme.InputBg;
            this.txtPassword.ForeColor = Theme.TextD;
            this.txtPassword.BorderStyle = BorderStyle.FixedSingle;
            this.txtPassword.PasswordChar = '•';
            this.txtPassword.Location = new Point(36, 182);
            this.txtPassword.Size = new Size(388, 28);
            this.txtPassword.TabIndex = 1;

            // Recordar
            this.chkRecordar.Text = "Recordar sesion";
            this.chkRecordar.Font = Theme.Sans(9.5f);
            this.chkRecordar.ForeColor = Theme.TextD2;
            this.chkRecordar.BackColor = Theme.Bg0;
            this.chkRecordar.AutoSize = false;
            this.chkRecordar.Location = new Point(36, 220);
            this.chkRecordar.Size = new Size(200, 24);
            this.chkRecordar.TabIndex = 2;

            // Boton ingresar (rojo redondeado)
            this.btnLogin.Text = "Ingresar";
            this.btnLogin.ButtonKind = RoundedButton.Kind.Primary;
            this.btnLogin.CornerRadius = 8;
            this.btnLogin.Font = Theme.Sans(11f, FontStyle.Bold);
            this.btnLogin.Location = new Point(36, 256);
            this.btnLogin.Size = new Size(388, 42);
            this.btnLogin.TabIndex = 3;
            this.btnLogin.Click += new EventHandler(this.btnLogin_Click);

            // Error
            this.lblError.Font = Theme.Sans(9.5f);
            this.lblError.ForeColor = Theme.Error;
            this.lblError.AutoSize = false;
            this.lblError.Location = new Point(36, 308);
            this.lblError.Size = new Size(388, 50);
            this.lblError.TextAlign = ContentAlignment.TopLeft;
            this.lblError.Visible = false;

            // Footer
            this.lblFooter.Text = "Nimbus Technology · nimbustech.example";
            this.lblFooter.Font = Theme.Sans(8.5f);
            this.lblFooter.ForeColor = Theme.TextD3;
            this.lblFooter.AutoSize = false;
            this.lblFooter.TextAlign = ContentAlignment.MiddleCenter;
            this.lblFooter.Dock = DockStyle.Bottom;
            this.lblFooter.Height = 30;

            this.card.Controls.Add(this.lblError);
            this.card.Controls.Add(this.btnLogin);
            this.card.Controls.Add(this.chkRecordar);
            this.card.Controls.Add(this.txtPassword);
            this.card.Controls.Add(this.lblPass);
            this.card.Controls.Add(this.txtEmail);
            this.card.Controls.Add(this.lblEmail);
            this.card.Controls.Add(this.lblSubtitulo);
            this.card.Controls.Add(this.lblTitulo);
            this.card.Controls.Add(this.lblFooter);

            this.Controls.Add(this.card);
            this.Controls.Add(this.headerDrag);
        }
    }
}
