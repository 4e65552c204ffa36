/*
 * Checks how the program starts and how it ends. On a normal start it looks for the start page
 * with the connection overlay in front. With no usable start page it checks the question the
 * program asks and what each answer does. On exit it follows the path from the back/exit panel to
 * a closed program, with its threads stopped and its settings saved. Message boxes are found among
 * Application.OpenForms and answered by clicking a button. The closing notice is checked by
 * reading a pixel from the screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Replaces the shipped start page element with the given text. An empty string removes the
        /// element, and Startsida 0 names no window.
        /// </summary>
        private static string NoStartPage(string startsida)
        {
            string xml = File.ReadAllText(ProgramHost.ShippedXml);
            return xml.Replace("<Startsida>1</Startsida>", startsida);
        }

        /// <summary>Finds the open message box (a form of its own) and presses the button with this text.</summary>
        private static void Answer(string button)
        {
            Form box = null;
            // Polls from the test thread, while the click itself runs on the box's thread through
            // Invoke.
            Assert.True(ProgramHost.WaitFor(() => (box = Application.OpenForms.Cast<Form>()
                .FirstOrDefault(f => f.Text == "Startpage missing")) != null, 10000), "no question was asked");
            box.Invoke((Action)(() =>
            {
                // Ampersands are stripped so that a caption with a mnemonic, such as &Yes, still
                // matches Yes.
                Button b = Descendants(box).OfType<Button>().First(x => x.Text.Replace("&", "") == button);
                b.PerformClick();
            }));
        }

        /// <summary>
        /// Walks the tree depth first, each control before its children, so buttons nested inside
        /// the box's panels are found too.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in Descendants(child)) yield return d;
            }
        }

        /// <summary>
        /// Copies one screen pixel into a 1x1 bitmap, so the test reads what is actually on screen
        /// rather than a control's property.
        /// </summary>
        private static System.Drawing.Color ScreenPixel(int x, int y)
        {
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(1, 1))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
                    g.CopyFromScreen(x, y, 0, 0, new System.Drawing.Size(1, 1));
                return b.GetPixel(0, 0);
            }
        }

        [Fact]
        public void StartOpensStartPageWithConnectionOverlay()
        {
            using (ProgramHost host = ProgramHost.Start())
            {
                host.Invoke(() =>
                {
                    Assert.Equal(1, host.WB.P.Startsida);
                    Assert.True(host.WB.P.getWindow(1).Visible);
                    // The start page lies over every other window; only the overlay is above it.
                    Assert.Equal(1, host.Form.Controls.GetChildIndex(host.WB.P.getWindow(1)));
                    Assert.True(host.Form.Controls.GetChildIndex(host.WB.P.getWindow(2)) > 1);
                    Assert.NotNull(host.WB.TimeoutForm);
                    Assert.Same(host.Form, host.WB.TimeoutForm.Parent);
                    // Child index 0 is the front of the z-order, so the connection overlay sits in
                    // front of every window.
                    Assert.Equal(0, host.Form.Controls.GetChildIndex(host.WB.TimeoutForm));
                    Assert.NotNull(host.WB.P.getWindow(1).getBtn(1).Image);
                });
                // Ini.xml is created when missing, and the link was started from it.
                Assert.True(File.Exists(Path.Combine(ProgramHost.ExeDir, "Ini.xml")));
                // Start was given no ini, so it deleted Ini.xml. The file existing now means the
                // program wrote it.
                Assert.NotNull(host.WB.COM.comThread);
            }
        }

        [Fact]
        public void NoStartPageAsksAndYesOpensTheLowestWindow()
        {
            using (ProgramHost host = ProgramHost.Start(NoStartPage("<Startsida>0</Startsida>")))
            {
                // Yes brings window 1, the lowest window in the shipped layout, to the front, and
                // the program keeps running.
                Answer("Yes");
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() =>
                    host.Form.Controls.GetChildIndex(host.WB.P.getWindow(1)) == 0), 5000));
                Assert.False(host.Exited);
            }
        }

        [Fact]
        public void MissingStartPageAnsweredNoClosesTheProgram()
        {
            using (ProgramHost host = ProgramHost.Start(NoStartPage("")))
            {
                Answer("No");
                // Answering No ends the UI thread within 15 s. Exited reports whether that thread
                // is still alive.
                Assert.True(ProgramHost.WaitFor(() => host.Exited, 15000), "the program did not close");
                // The charger poll and the saver, foreground threads, end with the form.
                object saver = ProgramHost.SaverType.GetMethod("GetInstance").Invoke(null, null);
                Assert.False(((System.Threading.Thread)ProgramHost.Field(host.Form, "detectChargerChangeingThread")).IsAlive);
                Assert.True(ProgramHost.WaitFor(() => !((System.Threading.Thread)ProgramHost.Field(saver, "m_WorkerThread")).IsAlive, 2000));
            }
        }

        [Fact]
        public void ExitPanelBackAndExitProgram()
        {
            using (SerialLinkTests.Card card = SerialLinkTests.Card.Start())
            using (ProgramHost host = ProgramHost.Start(null, ProgramHost.Ini()))
            {
                // The link is up, so stopping it at exit reports Offline.
                card.Send("3 2 200");
                // Allows 8 s for the first node value to make the watchdog report Online.
                Assert.True(ProgramHost.WaitFor(() => host.WB.COM.ComStatus == E_ComStatus.E_Online, 8000));
                Buttons exit = host.Invoke(() => host.WB.P.getWindow(1).getBtn(2));
                Panel form1Panel = host.Form.Form1Panel;
                // B_EXIT shows the back/exit panel over the start page.
                host.Invoke(() =>
                {
                    host.WB.TimeoutForm.Hide();
                    // Calls the button's mouse handlers directly, with a left click at 5,5, in
                    // place of a tap.
                    ProgramHost.Call(exit, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    ProgramHost.Call(exit, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    // A lower child index means nearer the front, so the exit panel now covers the
                    // start page.
                    Assert.True(host.Form.Controls.GetChildIndex(form1Panel) < host.Form.Controls.GetChildIndex(host.WB.P.getWindow(1)));
                    // BACK returns to the start page.
                    ProgramHost.Call(host.Form, "BackBtn_Click", host.Form, EventArgs.Empty);
                    Assert.True(host.Form.Controls.GetChildIndex(host.WB.P.getWindow(1)) < host.Form.Controls.GetChildIndex(form1Panel));
                    ProgramHost.Call(exit, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    ProgramHost.Call(exit, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    // A setting changed while running is saved at exit.
                    host.WB.COM.BaudRate = 9600;
                });
                object saver = ProgramHost.SaverType.GetMethod("GetInstance").Invoke(null, null);
                System.Threading.Thread comThread = host.WB.COM.comThread;
                // BeginInvoke is used because the exit handler occupies the UI thread while the
                // link stops, and the test must sample the screen during that time.
                host.Form.BeginInvoke((Action)(() => ProgramHost.Call(host.Form, "ExitBtn_Click", host.Form, EventArgs.Empty)));
                // The closing notice is on screen while exit stops the link (whose Offline report
                // shows the main form again) and waits in the Closing handler.
                DateTime start = DateTime.Now;
                System.Drawing.Rectangle screen = Screen.PrimaryScreen.Bounds;
                // After 0.5 s, and then every 100 ms until 3 s have passed, the point halfway
                // across and a quarter down the screen must be LightCoral.
                for (System.Threading.Thread.Sleep(500); DateTime.Now < start.AddSeconds(3); System.Threading.Thread.Sleep(100))
                    Assert.Equal(System.Drawing.Color.LightCoral.ToArgb(), ScreenPixel(screen.Width / 2, screen.Height / 4).ToArgb());
                Assert.True(ProgramHost.WaitFor(() => host.Exited, 20000), "the program did not end");
                Assert.True(ProgramHost.WaitFor(() => !Application.OpenForms.OfType<IsClosingForm>().Any(), 5000), "the notice stayed");
                Assert.False(comThread.IsAlive);
                Assert.False((bool)ProgramHost.Field(host.Form, "StartChargeDetectingRunning"));
                Assert.False(((System.Threading.Thread)ProgramHost.Field(host.Form, "detectChargerChangeingThread")).IsAlive);
                Assert.False(((System.Threading.Thread)ProgramHost.Field(saver, "m_WorkerThread")).IsAlive);
                // The exit path clears P, the whiteboard's project.
                Assert.Null(host.WB.P);
                System.Xml.XmlDocument ini = new System.Xml.XmlDocument();
                ini.Load(Path.Combine(ProgramHost.ExeDir, "Ini.xml"));
                // The 9600 set while running replaces the 38400 from Ini(), which shows exit wrote
                // the settings file.
                Assert.Equal("9600", ini.GetElementsByTagName("Baud")[0].InnerText);
            }
        }
    }
}
