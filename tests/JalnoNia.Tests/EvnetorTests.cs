using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// The Evnetor sign: CEvnetor, made by an EvnetorSettings element in a window, against the
    /// sign stand-in stubs/sign.py on a socat pty pair whose panel end is COM1 in the working
    /// directory, the port CEvnetor opens. The link runs on CAN1 (COM1 is the sign's), on a UDP
    /// port of its own with no card on it. The test process needs LD_PRELOAD=ptyshim.so (see README).
    /// </summary>
    public class EvnetorTests
    {
        const string SignCode = "<RemoteValueText><RVTNr>1</RVTNr><BitMin>0</BitMin><BitMax>12</BitMax><ValueMin>0</ValueMin><ValueMax>12</ValueMax>" +
                                "<NedtrycktID>2</NedtrycktID><NedtrycktPort>1</NedtrycktPort><BitStart>0</BitStart><Step>1</Step></RemoteValueText>";

        static string Layout(string controls)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><Project><Startsida>1</Startsida><Window><WinID>1</WinID><WinName>Sign</WinName>" +
                   "<EvnetorSettings><EvnetorNr>1</EvnetorNr></EvnetorSettings>" + controls + "</Window></Project>";
        }

        /// <summary>Runs body with the sign stand-in and the program; CEvnetor's thread is stopped before the sign goes.</summary>
        static void Run(string layout, Action<ProgramHost, SerialLinkTests.Card> body)
        {
            Environment.SetEnvironmentVariable("JALNONIA_CAN_PORT", "47190");
            string com1 = Path.Combine(Directory.GetCurrentDirectory(), "COM1");
            using (SerialLinkTests.Card sign = SerialLinkTests.Card.Run("sign.py", "\"" + com1 + "\"", "sign stand-in on " + com1))
            {
                ProgramHost host = ProgramHost.Start(layout, ProgramHost.Ini("CAN1"));
                try { body(host, sign); }
                finally
                {
                    host.Dispose();
                    CEvnetor ev = ((CEvnetor[])ProgramHost.Field(host.WB.P.getWindow(1), "Evnetor"))[0];
                    ev.STOP();
                    Assert.True(((Thread)ProgramHost.Field(ev, "EvnetorThread")).Join(5000));
                }
            }
        }

        [Fact]
        public void WithoutTheSignItsThreadSaysSoAndEndsAndTheProgramRunsOn()
        {
            Environment.SetEnvironmentVariable("JALNONIA_CAN_PORT", "47190");
            File.Delete(Path.Combine(Directory.GetCurrentDirectory(), "COM1"));
            using (ProgramHost host = ProgramHost.Start(Layout(SignCode), ProgramHost.Ini("CAN1")))
            {
                Form box = null;
                Assert.True(ProgramHost.WaitFor(() => { foreach (Form f in Application.OpenForms) if (f.GetType().Name == "MessageBoxForm") box = f; return box != null; }, 5000), "no box");
                box.Invoke(new Action(box.Close));
                CEvnetor ev = ((CEvnetor[])ProgramHost.Field(host.WB.P.getWindow(1), "Evnetor"))[0];
                Assert.True(((Thread)ProgramHost.Field(ev, "EvnetorThread")).Join(5000));
                Assert.False(host.Exited);
            }
        }

        [Fact]
        public void AskedCodeIsShownOnTheSignAndItsAnswerSentOnNode2Port2()
        {
            Run(Layout(SignCode), (host, sign) =>
            {
                object code = host.WB.P.getWindow(1).getRemoteValueTextImg(1);
                host.Invoke(() => ProgramHost.Call(code, "cInc_Click", code, EventArgs.Empty));
                Assert.True(sign.WaitLine("SHOW 1", 5000));
                Assert.True(ProgramHost.WaitFor(() => host.WB.getUtData(2, 2) == 1, 3000));

                // The sign shows another code: the panel reports it, then asks for code 1 again.
                sign.Clear();
                sign.Send("3");
                Assert.True(ProgramHost.WaitFor(() => host.WB.getUtData(2, 2) == 3, 3000));
                Assert.True(sign.WaitLine("SHOW 1", 5000));
                Assert.True(ProgramHost.WaitFor(() => host.WB.getUtData(2, 2) == 1, 3000));
            });
        }

        [Fact]
        public void ACodeCountsAfterFiveEqualBytesAndTheLastInAReadWins()
        {
            // No code asked, so the panel leaves the sign as it is.
            Run(Layout(""), (host, sign) =>
            {
                sign.Send("x 7f7f7f7f");
                Thread.Sleep(1500);
                Assert.Equal(0, host.WB.getUtData(2, 2));
                // The fifth byte comes in a later read; the four before it were kept.
                sign.Send("x 7f");
                Assert.True(ProgramHost.WaitFor(() => host.WB.getUtData(2, 2) == 1, 3000));
                sign.Send("x 3f3f3f3f7f");
                Thread.Sleep(1500);
                Assert.Equal(1, host.WB.getUtData(2, 2));
                // Five of code 4, then five of code 2, in one write.
                sign.Send("x 1f1f1f1f1f3f3f3f3f3f");
                Assert.True(ProgramHost.WaitFor(() => host.WB.getUtData(2, 2) == 2, 3000));
            });
        }
    }
}
