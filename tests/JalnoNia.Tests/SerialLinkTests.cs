/*
 * Tests the program's serial link from end to end against the Python card process, which is
 * reached over a socat pty pair. Each test starts the card first, then a ProgramHost on the
 * shipped layout with an Ini.xml that names COM1, and checks both sides. Card collects the lines
 * the card prints, which show what the panel sent. Lines written to the card's input change a node
 * on it or switch its link on or off. Parallel test runs are turned off for the whole assembly, so
 * hosts that share the exe folder, its files and the singletons run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// The serial link (Com, ComFunc, CWatchDog, TimeOutForm) against the card stand-in
    /// stubs/card.py on a socat pty pair whose panel end is COM1 in the working directory, the
    /// port name Ini.xml gives. The test process needs LD_PRELOAD=ptyshim.so (see README).
    /// </summary>
    public class SerialLinkTests
    {
        /// <summary>
        /// Every test links on COM1, the name under which the card's pty link is made. Only the
        /// passkey, the priority and the charger rule change from test to test.
        /// </summary>
        private static string Ini(string passkey = "0", string priority = "CAN", string stopSend = "False")
        {
            return ProgramHost.Ini("COM1", passkey, priority, stopSend);
        }

        [Fact]
        public void CardValueReachesValueTextScaled()
        {
            // Card.Start returns only after the card has printed READY, so the pty is in place
            // before the program opens COM1.
            using (Card card = Card.Start())
            {
                // Sets node 3 port 2 on the card to 200, which the assertion below then reads back
                // through WB.getInData(3, 2).
                card.Send("3 2 200");
                using (ProgramHost host = ProgramHost.Start(null, Ini()))
                {
                    // The value text is bound to node 3 port 2 in the shipped layout. Its input of
                    // 200 maps to 200 * 100 / 250 = 80.
                    CValueText vt = host.WB.P.getWindow(21).getValueText(1);
                    // BitMin..BitMax 0..250 shown as ValueMin..ValueMax 0..100.
                    Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => ((Label)ProgramHost.Field(vt, "cText2")).Text) == "80", 5000));
                    Assert.Equal(200, host.WB.getInData(3, 2));
                    // The screen's periodic redraw can show the value before the watchdog has
                    // turned the link Online.
                    Assert.True(ProgramHost.WaitFor(() => host.WB.COM.ComStatus == E_ComStatus.E_Online, 5000));
                }
            }
        }

        [Fact]
        public void PanelButtonAndValueTextImageReachCard()
        {
            using (Card card = Card.Start())
            using (ProgramHost host = ProgramHost.Start(null, Ini()))
            {
                // In the shipped layout, button 3 of window 21 sets the first byte of node 7 while
                // it is held. The card prints each D frame it receives as the node followed by
                // eight bytes.
                Buttons btn = host.WB.P.getWindow(21).getBtn(3);
                host.Invoke(() => btn.MouseDownFunction(1));
                Assert.True(card.WaitLine("D 7 : 1 0 0 0 0 0 0 0", 3000));
                host.Invoke(() => btn.MouseUpFunction());
                // Clearing the lines means the wait below can only match a frame sent after the
                // release, not an all-zero frame from before the press.
                card.Clear();
                Assert.True(card.WaitLine("D 7 : 0 0 0 0 0 0 0 0", 3000));

                CValueTextImg vti = host.WB.P.getWindow(21).getValueTextImg(1);
                // The value text image sends its start value of 20 on node 8 as soon as the
                // program starts. One increment gives 25, so its step is 5.
                Assert.True(card.WaitLine("D 8 : 20 0 0 0 0 0 0 0", 3000));
                host.Invoke(() => ProgramHost.Call(vti, "cInc_Click", vti, EventArgs.Empty));
                Assert.True(card.WaitLine("D 8 : 25 0 0 0 0 0 0 0", 3000));
            }
        }

        [Fact]
        public void ConnectionScreenFollowsLinkWithReconnectAndRunOffline()
        {
            using (Card card = Card.Start())
            using (ProgramHost host = ProgramHost.Start(null, Ini()))
            {
                TimeOutForm tf = host.WB.TimeoutForm;
                // Both lambdas read the TimeOutForm on the UI thread, because WaitFor polls from
                // the test thread.
                Func<string> state = () => host.Invoke(() => tf.label1.Text);
                Func<bool> shown = () => host.Invoke(() => tf.Visible);
                // The card holds no node yet, so the link stays connecting.
                Assert.True(ProgramHost.WaitFor(() => state() == "CONNECTING", 3000));
                Assert.Equal(E_ComStatus.E_Connecting, host.WB.COM.ComStatus);

                card.Send("3 2 200");
                Assert.True(ProgramHost.WaitFor(() => state() == "CONNECTED", 3000));
                Assert.Equal(Color.Chartreuse, host.Invoke(() => ((Panel)ProgramHost.Field(tf, "panel1")).BackColor));
                Assert.True(ProgramHost.WaitFor(() => !shown(), 4000));

                // The card goes silent. The screen shows TIME OUT at once, but the link thread
                // stays alive and keeps trying.
                card.Send("off");
                Stopwatch silent = Stopwatch.StartNew();
                Assert.True(ProgramHost.WaitFor(() => state() == "TIME OUT" && shown(), 4000));
                Assert.True(host.WB.COM.comThread.IsAlive);

                Assert.True(ProgramHost.WaitFor(() => state() == "NO CONNECTION", 15000));
                // Ini() gives LongTimeout 10, so NO CONNECTION may come no sooner than 10 s after
                // the card went silent.
                Assert.True(silent.ElapsedMilliseconds >= 10000);
                Assert.True(ProgramHost.WaitFor(() => !host.WB.COM.comThread.IsAlive, 3000));
                Assert.Equal(E_ComStatus.E_Offline, host.WB.COM.ComStatus);
                // The watchdog's COM.Stop is queued behind the link's own Offline report; it ends
                // the watchdog. Reconnect after that, as a user would.
                Assert.True(ProgramHost.WaitFor(() => !((Thread)ProgramHost.Field(host.WB.COM.WatchDog, "WatchDogThread")).IsAlive, 3000));

                // The card answers again before Reconnect restarts the link, so the link can reach
                // CONNECTED within the 4 s wait.
                card.Send("on");
                host.Invoke(() => ProgramHost.Call(tf, "ReconnectBtn_Click", tf, EventArgs.Empty));
                Assert.True(ProgramHost.WaitFor(() => state() == "CONNECTED", 4000));
                Assert.True(host.WB.COM.comThread.IsAlive);

                card.Send("off");
                Assert.True(ProgramHost.WaitFor(() => state() == "TIME OUT" && shown(), 4000));
                // Choosing to run offline asks again in a RunOfflineForm. Confirming there hides
                // the connection screen and leaves window 1 on view.
                host.Invoke(() => ProgramHost.Call(tf, "OfflineBtn_Click", tf, EventArgs.Empty));
                RunOfflineForm ro = host.Invoke(() => Application.OpenForms.OfType<RunOfflineForm>().FirstOrDefault());
                Assert.NotNull(ro);
                host.Invoke(() => ProgramHost.Call(ro, "OfflineBtn_Click", ro, EventArgs.Empty));
                Assert.False(shown());
                Assert.True(host.Invoke(() => host.WB.P.getWindow(1).Visible));
            }
        }

        [Fact]
        public void SettingsPageReadsBlockFromCardAndWritesItBack()
        {
            using (Card card = Card.Start())
            using (ProgramHost host = ProgramHost.Start(null, Ini()))
            {
                // Loads block 105 into the card. Node 3 is also set so that the link goes online.
                card.Send("S 105 1 -2 3 4 5 6 7 8");
                card.Send("3 2 200");
                CValueTextImgSettings vts = host.WB.P.getWindow(22).getValueTextSettings(1);
                // The update button asks the card for block 105 (the R line) and fills Value1 to
                // Value8 from the answer, including the signed -2.
                host.Invoke(() => ProgramHost.Call(vts, "UpdateBtn_Click", vts, EventArgs.Empty));
                Assert.True(card.WaitLine("R 105", 3000));
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => vts.Value2) == -2 && host.Invoke(() => vts.Value8) == 8, 3000));
                Assert.Equal(1, host.Invoke(() => vts.Value1));

                card.Clear();
                // Row 1 holds the first value of the block. One increment takes it from 1 to 2,
                // and the whole block is written back in a single S line.
                object row1 = ((Array)ProgramHost.Field(vts, "VTimg")).GetValue(0);
                host.Invoke(() => ProgramHost.Call(row1, "cInc_Click", row1, EventArgs.Empty));
                Assert.True(card.WaitLine("S 105 : 2 -2 3 4 5 6 7 8", 3000));
            }
        }

        [Fact]
        public void PasskeyIsSentAtConnectAndCardAnswerKept()
        {
            // The card answers with its own passkey, 777, while the panel sends the passkey 1234
            // from Ini.xml when it connects.
            using (Card card = Card.Start(777))
            using (ProgramHost host = ProgramHost.Start(null, Ini(passkey: "1234")))
            {
                Assert.True(card.WaitLine("P 1234", 5000));
                Assert.True(ProgramHost.WaitFor(() => host.WB.InPasskey == 777, 3000));
            }
        }

        /// <summary>
        /// Node 8 is both sent by the panel and reported by the card. Priority in Ini.xml picks the
        /// in-data value: CAN keeps the card's 99 and BT keeps the panel's 20. The out-data stays
        /// 20 in both cases.
        /// </summary>
        [Theory]
        [InlineData("CAN", 99)]
        [InlineData("BT", 20)]
        public void PriorityDecidesWhoseValueWinsForNodesThePanelSends(string priority, int expected)
        {
            using (Card card = Card.Start())
            using (ProgramHost host = ProgramHost.Start(null, Ini(priority: priority)))
            {
                // Node 8 is sent by the panel (the ValueTextImage starts at 20); the card sends 99.
                Assert.True(host.WB.getAktivaUt(8));
                card.Send("8 1 99");
                card.Send("3 2 200");
                // Node 3 is set on the card after node 8. Once the 200 shows, the card's earlier
                // value for node 8 has had its chance to arrive.
                Assert.True(ProgramHost.WaitFor(() => host.WB.getInData(3, 2) == 200, 5000));
                Assert.Equal(expected, host.WB.getInData(8, 1));
                Assert.Equal(20, host.WB.getUtData(8, 1));
            }
        }

        [Fact]
        public void NothingIsSentWhileChargerDisconnectedWhenIniSaysSo()
        {
            // The charger is reported by the coredll stand-in from ACLineStatus.txt beside the exe.
            string acLine = Path.Combine(ProgramHost.ExeDir, "ACLineStatus.txt");
            // A 0 in this file reports the charger as disconnected before the program starts.
            // Together with StopSendWhenChargerDisconneced set to True, nothing may be sent.
            File.WriteAllText(acLine, "0");
            try
            {
                using (Card card = Card.Start())
                using (ProgramHost host = ProgramHost.Start(null, Ini(stopSend: "True")))
                {
                    Assert.True(ProgramHost.WaitFor(() => host.WB.COM.comThread != null && host.WB.COM.comThread.IsAlive, 3000));
                    // The link thread runs for a second with the charger off, which gives any P or
                    // D line time to appear in the card's output.
                    Thread.Sleep(1000);
                    Assert.False(host.WB.COM.isChargerConnected);
                    Assert.DoesNotContain(card.Lines(), l => l.StartsWith("P ") || l.StartsWith("D "));

                    // Once the charger is connected, the passkey (0 from Ini()) and node 8's
                    // out-data follow.
                    File.WriteAllText(acLine, "1");
                    Assert.True(card.WaitLine("P 0", 5000));
                    Assert.True(card.WaitLine("D 8 : 20 0 0 0 0 0 0 0", 3000));
                }
            }
            finally
            {
                // The file is removed even when an assertion fails, so later starts do not read
                // this charger state.
                File.Delete(acLine);
            }
        }

        [Fact]
        public void BadFramesAreDroppedAndSplitFrameIsJoined()
        {
            using (Card card = Card.Start())
            using (ProgramHost host = ProgramHost.Start(null, Ini()))
            {
                // Waits until the link is talking, so the bytes below reach a panel that is
                // already reading.
                Assert.True(card.WaitLine("P 0", 5000));
                byte[] bad = Frame('D', 4, 111);
                // Raising the checksum byte by one makes the 12 bytes sum to 1 mod 256 instead of
                // 0, so this node 4 frame must be rejected.
                bad[11]++;
                byte[] good = Frame('D', 3, 200);
                // Noise, a stray start byte, a frame with a wrong checksum, then a good frame in
                // two writes that reach the panel in two reads.
                card.Send("x " + Hex(new byte[] { 0x55, 0x02, 0xAA }) + Hex(bad) + Hex(good.Take(5).ToArray()));
                Thread.Sleep(300);
                // Only the first 5 bytes of the good frame have arrived, so nothing may be applied
                // yet.
                Assert.Equal(0, host.WB.getInData(3, 2));
                card.Send("x " + Hex(good.Skip(5).ToArray()));
                Assert.True(ProgramHost.WaitFor(() => host.WB.getInData(3, 2) == 200, 3000));
                // Node 4 stays at 0, which shows the frame with the bad checksum was dropped.
                Assert.Equal(0, host.WB.getInData(4, 1));
            }
        }

        /// <summary>
        /// Builds a 12-byte frame: start byte 2, the command, the node id, the port 2 value at
        /// index 4 and zeros elsewhere. The last byte makes all 12 bytes sum to 0 mod 256. For 'D',
        /// node 3 and 200: 2 + 68 + 3 + 200 = 273, 273 % 256 = 17, so the last byte is 239 and the
        /// total is 512. If the sum is already a multiple of 256, the 256 wraps to 0 in the byte
        /// cast.
        /// </summary>
        private static byte[] Frame(char cmd, byte id, byte port2)
        {
            byte[] f = new byte[12];
            f[0] = 2; f[1] = (byte)cmd; f[2] = id; f[4] = port2;
            int sum = 0;
            for (int i = 0; i < 11; i++) sum += f[i];
            f[11] = (byte)(256 - sum % 256);
            return f;
        }

        /// <summary>
        /// Writes each byte as two lowercase hex digits with no separators, so {0x55, 0x02, 0xAA}
        /// becomes 5502aa.
        /// </summary>
        private static string Hex(byte[] b)
        {
            return string.Concat(b.Select(x => x.ToString("x2")));
        }

        /// <summary>
        /// The card stand-in process (or another stand-in of stubs/ run the same way, the sign):
        /// lines to its input, lines it prints.
        /// </summary>
        internal sealed class Card : IDisposable
        {
            private Process p;
            /// <summary>
            /// Holds every line the process prints. The output reader thread appends to it, so it
            /// is read and cleared only under its lock.
            /// </summary>
            private readonly List<string> lines = new List<string>();

            /// <summary>
            /// Runs card.py on a link named COM1 in the working directory, which is the name the
            /// program opens. The given passkey is the one the card answers with.
            /// </summary>
            public static Card Start(int passkey = 0)
            {
                string link = Path.Combine(Directory.GetCurrentDirectory(), "COM1");
                return Run("card.py", "--link \"" + link + "\" --passkey " + passkey, "READY");
            }

            /// <summary>Starts stubs/SCRIPT with these arguments and waits until it prints ready.</summary>
            public static Card Run(string script, string args, string ready)
            {
                // The stubs folder is five levels above the exe folder.
                string path = Path.GetFullPath(Path.Combine(ProgramHost.ExeDir, "..", "..", "..", "..", "..", "stubs", script));
                Card c = new Card();
                c.p = new Process();
                c.p.StartInfo = new ProcessStartInfo("python3", "\"" + path + "\" " + args)
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                // Lines arrive on a reader thread once BeginOutputReadLine has been called. A null
                // Data marks the end of output and is skipped.
                c.p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (c.lines) c.lines.Add(e.Data); };
                c.p.Start();
                c.p.BeginOutputReadLine();
                Assert.True(c.WaitLine(ready, 5000), "the " + script + " stand-in did not start");
                return c;
            }

            public void Send(string line)
            {
                // Flushing hands the line to the process at once instead of waiting for the buffer
                // to fill.
                p.StandardInput.WriteLine(line);
                p.StandardInput.Flush();
            }

            public string[] Lines()
            {
                lock (lines) return lines.ToArray();
            }

            public void Clear()
            {
                lock (lines) lines.Clear();
            }

            public bool WaitLine(string line, int ms)
            {
                // Matches a whole printed line exactly, anywhere among the lines gathered since
                // the last Clear.
                return ProgramHost.WaitFor(() => Lines().Contains(line), ms);
            }

            public void Dispose()
            {
                try
                {
                    // SIGTERM, so the stand-in stops its socat and removes the links.
                    Process.Start("kill", p.Id.ToString()).WaitForExit();
                    // Waits up to 5 s for the process to exit. Any failure while stopping is
                    // swallowed, so it cannot replace the test's own outcome.
                    p.WaitForExit(5000);
                }
                catch (Exception) { }
            }
        }
    }
}
