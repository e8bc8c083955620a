/*
 * Drives the TaxSync install wizard through its buttons and checks the files it writes, the
 * captions of the message boxes it raises and the state of its controls afterwards. The
 * constructor gives each test a fresh data folder and starts the closing timer before showing the
 * wizard, so a modal box opened by a click gets dismissed and the click returns. The tests cover a
 * successful install, a failure followed by a retry, finishing without launching, and cancelling
 * before installing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace DorroVan.Tests
{
    // Each test shows the real wizard under a display and clicks its buttons. A timer closes every
    // message box a click opens and records its caption. XDG_DATA_HOME points the per-user local
    // data folder at a new temporary folder.
    public class TaxSyncInstallerFormTests : IDisposable
    {
        /// <summary>
        /// A random name keeps each test instance's folder apart from every other run.
        /// </summary>
        private readonly string dataHome = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly List<string> captions = new List<string>();
        private readonly TaxSyncInstallerForm wizard;
        private readonly Timer closer = new Timer { Interval = 50 };

        public TaxSyncInstallerFormTests()
        {
            Directory.CreateDirectory(dataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            wizard = new TaxSyncInstallerForm();
            closer.Tick += (s, e) =>
            {
                // ToList takes a snapshot first, because closing a form changes
                // Application.OpenForms while it is being enumerated.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != wizard).ToList())
                {
                    captions.Add(box.Text);
                    box.Close();
                }
            };
            closer.Start();
            wizard.Show();
        }

        public void Dispose()
        {
            closer.Dispose();
            wizard.Dispose();
            // The recursive delete also removes the installed files under the folder.
            Directory.Delete(dataHome, true);
        }

        private string InstallDir => Path.Combine(dataHome, "LANDANIX-ZenreLio", "TaxSync");

        /// <summary>
        /// Single throws unless exactly one button carries the text, so a missing or duplicated
        /// button fails the test.
        /// </summary>
        private Button Find(string text) => wizard.Controls.OfType<Button>().Single(b => b.Text == text);

        [Fact]
        public void InstallWritesPageAndScriptAndReportsSuccess()
        {
            Find("Install Now").PerformClick();

            byte[] page = File.ReadAllBytes(Path.Combine(InstallDir, "TaxSync.html"));
            string text = Encoding.UTF8.GetString(page);
            Assert.StartsWith("<!DOCTYPE html>", text);
            Assert.Contains("يعمل محلياً 100% دون الحاجة للاتصال بالإنترنت.", text);
            Assert.Equal("@echo off\r\nstart \"\" \"%~dp0TaxSync.html\"\r\n", File.ReadAllText(Path.Combine(InstallDir, "Run-TaxSync.bat")));
            // An exact match shows that the click raised exactly one box.
            Assert.Equal(new[] { "Installation Complete" }, captions);
            Assert.Single(wizard.Controls.OfType<Label>(), l => l.Text == "Installation completed successfully!");
            Assert.Equal(100, wizard.Controls.OfType<ProgressBar>().Single().Value);
            Assert.True(Find("Finished").Enabled);
            Assert.True(Find("Cancel").Enabled);
        }

        [Fact]
        public void FailedStepShowsErrorAndReenablesButtonsForRetry()
        {
            // A plain file at the vendor folder's path stops that folder from being created, so
            // the install step fails.
            string blocker = Path.Combine(dataHome, "LANDANIX-ZenreLio");
            File.WriteAllText(blocker, "");

            Find("Install Now").PerformClick();

            Assert.Equal(new[] { "Setup Error" }, captions);
            Assert.True(Find("Install Now").Enabled);
            Assert.True(Find("Cancel").Enabled);

            File.Delete(blocker);
            Find("Install Now").PerformClick();

            Assert.Equal(new[] { "Setup Error", "Installation Complete" }, captions);
            Assert.True(File.Exists(Path.Combine(InstallDir, "TaxSync.html")));
        }

        [Fact]
        public void FinishedWithLaunchUntickedClosesWithoutInstallingAgain()
        {
            Find("Install Now").PerformClick();
            string page = Path.Combine(InstallDir, "TaxSync.html");
            // The page is deleted so that, if Finished ran the install again, the file would
            // reappear.
            File.Delete(page);
            wizard.Controls.OfType<CheckBox>().Single().Checked = false;

            Find("Finished").PerformClick();

            Assert.True(wizard.IsDisposed);
            Assert.False(File.Exists(page));
            Assert.Equal(new[] { "Installation Complete" }, captions);
        }

        [Fact]
        public void CancelBeforeInstallingClosesAndWritesNothing()
        {
            Find("Cancel").PerformClick();

            Assert.True(wizard.IsDisposed);
            // Not even the vendor folder may exist.
            Assert.Empty(Directory.GetFileSystemEntries(dataHome));
        }
    }
}
