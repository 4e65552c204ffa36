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
        private static string NoStartPage(string startsida)
        {
            string xml = File.ReadAllText(ProgramHost.ShippedXml);
            return xml.Replace("<Startsida>1</Startsida>", startsida);
        }

        /// <summary>Finds the open message box (a form of its own) and presses the button with this text.</summary>
        private static void Answer(string button)
        {
            Form box = null;
            Assert.True(ProgramHost.WaitFor(() => (box = Application.OpenForms.Cast<Form>()
                .FirstOrDefault(f => f.Text == "Startpage missing")) != null, 10000), "no question was asked");
            box.Invoke((Action)(() =>
            {
                Button b = Descendants(box).OfType<Button>().First(x => x.Text.Replace("&", "") == button);
                b.PerformClick();
            }));
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in Descendants(child)) yield return d;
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
                    Assert.Equal(0, host.Form.Controls.GetChildIndex(host.WB.TimeoutForm));
                    Assert.NotNull(host.WB.P.getWindow(1).getBtn(1).Image);
                });
                // Ini.xml is created when missing, and the link was started from it.
                Assert.True(File.Exists(Path.Combine(ProgramHost.ExeDir, "Ini.xml")));
                Assert.NotNull(host.WB.COM.comThread);
            }
        }

        [Fact]
        public void NoStartPageAsksAndYesOpensTheLowestWindow()
        {
            using (ProgramHost host = ProgramHost.Start(NoStartPage("<Startsida>0</Startsida>")))
            {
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
                Assert.True(ProgramHost.WaitFor(() => host.Exited, 15000), "the program did not close");
            }
        }

        [Fact]
        public void ExitPanelBackAndExitProgram()
        {
            using (ProgramHost host = ProgramHost.Start())
            {
                Buttons exit = host.Invoke(() => host.WB.P.getWindow(1).getBtn(2));
                Panel form1Panel = host.Form.Form1Panel;
                // B_EXIT shows the back/exit panel over the start page.
                host.Invoke(() =>
                {
                    host.WB.TimeoutForm.Hide();
                    ProgramHost.Call(exit, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    ProgramHost.Call(exit, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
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
                host.Form.BeginInvoke((Action)(() => ProgramHost.Call(host.Form, "ExitBtn_Click", host.Form, EventArgs.Empty)));
                Assert.True(ProgramHost.WaitFor(() => host.Exited, 20000), "the program did not end");
                Assert.False(comThread.IsAlive);
                Assert.False((bool)ProgramHost.Field(host.Form, "StartChargeDetectingRunning"));
                Assert.False(((System.Threading.Thread)ProgramHost.Field(host.Form, "detectChargerChangeingThread")).IsAlive);
                Assert.False(((System.Threading.Thread)ProgramHost.Field(saver, "m_WorkerThread")).IsAlive);
                Assert.Null(host.WB.P);
                System.Xml.XmlDocument ini = new System.Xml.XmlDocument();
                ini.Load(Path.Combine(ProgramHost.ExeDir, "Ini.xml"));
                Assert.Equal("9600", ini.GetElementsByTagName("Baud")[0].InnerText);
            }
        }
    }
}
