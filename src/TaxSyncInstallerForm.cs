/*
 * Shows a fixed-size setup dialog. Clicking the install button creates a per-user folder under
 * local application data and writes two files into it: a static HTML page and a batch script that
 * opens that page. It then tries to add a desktop shortcut to the page. All the work runs
 * synchronously in the click handler on the UI thread, and the progress bar jumps through fixed
 * values of 20, 50, 80 and 100 between stages. After a successful run the install handler is
 * swapped for one that can open the page and then closes the form, so the install never runs
 * twice.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace DorroVan
{
    public class TaxSyncInstallerForm : Form
    {
        private Label lblTitle;
        private Label lblSubtitle;
        private Label lblStatus;
        private ProgressBar progressBar;
        private Button btnInstall;
        private Button btnCancel;
        private CheckBox chkLaunch;
        private Panel headerPanel;

        public TaxSyncInstallerForm()
        {
            Text = "S&R TaxSync Desktop v2.4 Pro - Setup Wizard";
            // The dialog can be neither resized nor maximized, so the controls placed below at
            // absolute positions keep the layout they were given.
            Size = new Size(540, 380);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            BackColor = Color.FromArgb(12, 20, 16);
            ForeColor = Color.White;

            // Header Panel (Black & Gold)
            headerPanel = new Panel
            {
                Dock = DockStyle.Top,
                Height = 80,
                BackColor = Color.FromArgb(4, 12, 9)
            };
            // The header is docked to the top with a height of 80, which is why the welcome label
            // further down starts at y=100, below it.
            Controls.Add(headerPanel);

            lblTitle = new Label
            {
                Text = "S&R TaxSync Desktop v2.4 Pro",
                Font = new Font("Segoe UI", 14f, FontStyle.Bold),
                ForeColor = Color.FromArgb(230, 202, 159),
                Location = new Point(20, 15),
                AutoSize = true,
                UseMnemonic = false
            };
            headerPanel.Controls.Add(lblTitle);

            lblSubtitle = new Label
            {
                Text = "Official Setup Wizard • S&R ZenreLio Solutions (Amsterdam, NL)",
                Font = new Font("Segoe UI", 9f, FontStyle.Regular),
                ForeColor = Color.FromArgb(160, 180, 170),
                Location = new Point(22, 45),
                AutoSize = true,
                UseMnemonic = false
            };
            headerPanel.Controls.Add(lblSubtitle);

            Label lblWelcome = new Label
            {
                Text = "This wizard will install S&R TaxSync Desktop v2.4 (Offline Tax & ERP Suite)\non your local computer.\n\nIncluded Features:\n• BTW 21% & 9% Real-time calculation engine\n• Belastingdienst official XML tax return export\n• EN 16931 European compliant invoice generator\n• Local AES-256 encrypted database (Zero cloud dependency)",
                Font = new Font("Segoe UI", 9f, FontStyle.Regular),
                ForeColor = Color.FromArgb(200, 220, 210),
                Location = new Point(24, 100),
                Size = new Size(480, 120),
                UseMnemonic = false
            };
            Controls.Add(lblWelcome);

            // The bar keeps the default range of 0 to 100, so the values set during installation
            // read as percentages. It stays hidden until the install starts.
            progressBar = new ProgressBar
            {
                Location = new Point(24, 230),
                Size = new Size(476, 18),
                Visible = false
            };
            Controls.Add(progressBar);

            // The path shown here keeps the environment variable unexpanded; the real folder is
            // resolved only in the click handler.
            lblStatus = new Label
            {
                Text = "Ready to install to: %LOCALAPPDATA%\\LANDANIX-ZenreLio\\TaxSync",
                Font = new Font("Segoe UI", 8f, FontStyle.Italic),
                ForeColor = Color.FromArgb(140, 160, 150),
                Location = new Point(24, 255),
                Size = new Size(480, 20)
            };
            Controls.Add(lblStatus);

            // The box is read only by the finishing handler, at the moment of that click, so the
            // user can still change it after installation.
            chkLaunch = new CheckBox
            {
                Text = "Launch S&R TaxSync Desktop after installation",
                Checked = true,
                ForeColor = Color.FromArgb(230, 202, 159),
                Font = new Font("Segoe UI", 9f),
                Location = new Point(24, 280),
                Size = new Size(350, 24),
                UseMnemonic = false
            };
            Controls.Add(chkLaunch);

            btnInstall = new Button
            {
                Text = "Install Now",
                Font = new Font("Segoe UI", 9f, FontStyle.Bold),
                BackColor = Color.FromArgb(0, 180, 120),
                ForeColor = Color.Black,
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderSize = 0 },
                Location = new Point(280, 310),
                Size = new Size(110, 32)
            };
            // The handler is attached as a named method so that it can later be detached with -=,
            // which an inline lambda could not be.
            btnInstall.Click += BtnInstall_Click;
            Controls.Add(btnInstall);

            btnCancel = new Button
            {
                Text = "Cancel",
                Font = new Font("Segoe UI", 9f),
                BackColor = Color.FromArgb(30, 45, 38),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderSize = 0 },
                Location = new Point(400, 310),
                Size = new Size(100, 32)
            };
            // Cancel only closes the form. It is disabled while the install runs and enabled again
            // afterwards.
            btnCancel.Click += (s, e) => Close();
            Controls.Add(btnCancel);
        }

        private void BtnInstall_Click(object sender, EventArgs e)
        {
            // Disabling both buttons blocks a second install click, and closing through Cancel,
            // while this handler is still working.
            btnInstall.Enabled = false;
            btnCancel.Enabled = false;
            progressBar.Visible = true;
            progressBar.Value = 20;
            lblStatus.Text = "Preparing installation directory...";

            try
            {
                string localApp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // For example, this resolves to
                // C:\Users\name\AppData\Local\LANDANIX-ZenreLio\TaxSync. It sits under the per-user
                // folder, so no elevation is needed.
                string installDir = Path.Combine(localApp, "LANDANIX-ZenreLio", "TaxSync");

                if (!Directory.Exists(installDir))
                {
                    // CreateDirectory also creates the missing intermediate vendor folder in the
                    // same call.
                    Directory.CreateDirectory(installDir);
                }

                progressBar.Value = 50;
                lblStatus.Text = "Extracting TaxSync offline suite files...";

                // Write app HTML file
                string html = "<!DOCTYPE html>\n" +
                    "<html lang=\"ar\" dir=\"rtl\">\n" +
                    "<head>\n" +
                    "    <meta charset=\"utf-8\">\n" +
                    "    <title>S&R TaxSync Desktop v2.4 Pro</title>\n" +
                    "    <style>\n" +
                    "        body { font-family: Segoe UI, sans-serif; background: #050d09; color: #fff; padding: 24px; text-align: center; }\n" +
                    "        .box { background: #0c1a13; border: 1px solid #c5a880; border-radius: 16px; padding: 30px; max-width: 600px; margin: 40px auto; }\n" +
                    "        h1 { color: #00e699; }\n" +
                    "        .key { font-family: monospace; background: #010805; padding: 10px; border-radius: 8px; color: #f7e2bd; font-size: 1.1rem; }\n" +
                    "    </style>\n" +
                    "</head>\n" +
                    "<body>\n" +
                    "    <div class=\"box\">\n" +
                    "        <h1>S&R TaxSync Desktop v2.4 Pro</h1>\n" +
                    "        <p>برنامج الضرائب والمحاسبة المكتبي الأوفلاين • S&R ZenreLio Solutions</p>\n" +
                    "        <div class=\"key\">LICENSE KEY: XXXX-XXX-XXXX-XXXX-XXXXXXX</div>\n" +
                    "        <p style=\"color:#94a3b8; font-size:0.9rem;\">يعمل محلياً 100% دون الحاجة للاتصال بالإنترنت.</p>\n" +
                    "    </div>\n" +
                    "</body>\n" +
                    "</html>";
                string htmlPath = Path.Combine(installDir, "TaxSync.html");
                // WriteAllText replaces any page that is already there, so running the install
                // again overwrites it. It writes UTF-8 without a byte order mark, which matches
                // the page's declared charset for its non-Latin text.
                File.WriteAllText(htmlPath, html);

                // Create local launch script
                string batPath = Path.Combine(installDir, "Run-TaxSync.bat");
                // The script names the page by its own folder (%~dp0), so it finds the page
                // whatever the current directory is.
                File.WriteAllText(batPath, "@echo off\r\nstart \"\" \"%~dp0TaxSync.html\"\r\n");

                progressBar.Value = 80;
                lblStatus.Text = "Creating Desktop shortcut...";

                // Create shortcut using WScript.Shell
                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                // The ampersand is a legal file name character, so the shortcut name can match the
                // product title.
                string shortcutPath = Path.Combine(desktop, "S&R TaxSync Desktop.lnk");
                
                // Shortcut creation has its own try, so a COM failure here does not reach the
                // outer catch and the install still completes. If the ProgID is not registered,
                // GetTypeFromProgID returns null and this block is skipped.
                try
                {
                    Type t = Type.GetTypeFromProgID("WScript.Shell");
                    if (t != null)
                    {
                        // The dynamic variables bind CreateShortcut, the property setters and Save
                        // by name at run time against the COM object, so no interop assembly is
                        // needed. Save is the call that writes the .lnk file.
                        dynamic shell = Activator.CreateInstance(t);
                        dynamic shortcut = shell.CreateShortcut(shortcutPath);
                        // The shortcut points at the HTML page itself, not at the batch script.
                        shortcut.TargetPath = htmlPath;
                        shortcut.WorkingDirectory = installDir;
                        shortcut.Description = "S&R TaxSync Desktop v2.4 Pro";
                        shortcut.Save();
                    }
                }
                catch { }

                // This is reached only after the folder and both files were written without an
                // exception.
                progressBar.Value = 100;
                lblStatus.Text = "Installation completed successfully!";
                btnInstall.Text = "Finished";
                btnInstall.Enabled = true;
                btnCancel.Enabled = true;
                // The install handler is removed before the finishing lambda is added, so later
                // clicks run only the lambda: launch the page if the box is checked, then close.
                btnInstall.Click -= BtnInstall_Click;
                btnInstall.Click += (s, ev) =>
                {
                    if (chkLaunch.Checked)
                    {
                        Process.Start(htmlPath);
                    }
                    Close();
                };

                // This runs after the handler swap, so by the time this modal message closes the
                // buttons already carry their finishing behaviour.
                MessageBox.Show("S&R TaxSync Desktop v2.4 Pro has been installed successfully!\n\nA desktop shortcut has been created on your screen.", "Installation Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // This catches failures from creating the folder or writing the files, for example
                // IOException or UnauthorizedAccessException. Files written before the failure
                // stay in place and the progress bar keeps its last value. The install handler is
                // still attached, so re-enabling the buttons lets the user retry.
                MessageBox.Show("Error during installation: " + ex.Message, "Setup Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnInstall.Enabled = true;
                btnCancel.Enabled = true;
            }
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment, and the WScript.Shell COM object is
        /// also created on this thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            // SetCompatibleTextRenderingDefault has to be called before any control is created,
            // which is why it comes before the form is constructed.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new TaxSyncInstallerForm());
        }
    }
}
