/*
 * Tests drive the program's Victron inverter link against a Python process that plays the inverter
 * on a pty, checking both directions: frames the program sends, read back as lines that process
 * prints, and values the program shows from frames it receives. Inverter keeps one such process
 * for the whole run, gathers its output lines and matches them forward from a cursor. Each test
 * calls Ensure, then Start, which resets the process before launching the program so earlier
 * tests' output and LED or DC state do not carry over. Window 20's controls are reached through
 * small helpers, and private handlers and fields are reached by name through ProgramHost on the UI
 * thread via Invoke.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// The test side of the inverter stand-in (stubs/inverter.py): one stand-in per test run on
    /// a socat pty pair linked as COM5 beside the exe, the port of window 20 in the shipped
    /// layout. The program can only open a pty with stubs/ptyshim.so preloaded, so dotnet test
    /// must run with LD_PRELOAD set to it (it reaches the mono testhost).
    /// </summary>
    public sealed class Inverter
    {
        /// <summary>
        /// One process shared by every test; it is replaced only once it has exited.
        /// </summary>
        private static Inverter shared;
        private readonly Process p;
        /// <summary>
        /// Every output line of the process, appended on the output reader's thread, so each read
        /// or write takes this lock.
        /// </summary>
        private readonly List<string> lines = new List<string>();
        /// <summary>
        /// Cursor into lines: WaitLine searches from here and moves it past a match, so a line is
        /// matched at most once; Reset moves it to the end.
        /// </summary>
        private int seen;

        public static Inverter Ensure()
        {
            if (shared != null && !shared.p.HasExited) return shared;
            string preload = Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "";
            // Fails fast with a usable message instead of letting the program time out on a port
            // it cannot open.
            if (!preload.Contains("ptyshim"))
                throw new InvalidOperationException("run dotnet test with LD_PRELOAD=<test bin>/ptyshim.so: the shipped layout opens the Victron port COM5 on a pty");
            // The link path is where the program looks for the COM5 port, beside the exe.
            shared = new Inverter(Path.Combine(ProgramHost.ExeDir, "COM5"));
            return shared;
        }

        private Inverter(string link)
        {
            // Climbs parent directories from the exe directory until one holds stubs/inverter.py.
            string dir = ProgramHost.ExeDir;
            while (!File.Exists(Path.Combine(dir, "stubs", "inverter.py"))) dir = Path.GetDirectoryName(dir);
            p = new Process();
            p.StartInfo.FileName = "python3";
            // The -u flag keeps Python from buffering stdout, so each line arrives when printed
            // and the timeouts below measure the process, not a buffer.
            p.StartInfo.Arguments = "-u \"" + Path.Combine(dir, "stubs", "inverter.py") + "\" \"" + link + "\"";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            // Data is null when the stream ends; only real lines are kept.
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            p.Start();
            // BeginOutputReadLine must follow Start; from here lines come in on another thread.
            p.BeginOutputReadLine();
            // Closing its input ends the stand-in and its socat pair.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { p.StandardInput.Close(); } catch (Exception) { } };
            // Waits for the banner so no command is typed before the process reads its input.
            Assert.NotNull(WaitLine(l => l.StartsWith("inverter stand-in"), 10000));
        }

        /// <summary>Types a line into the stand-in and waits until it took it.</summary>
        public void Send(string line)
        {
            // The process echoes "OK " plus the command once it has taken it.
            p.StandardInput.WriteLine(line);
            p.StandardInput.Flush();
            // Matching the echo moves the cursor past it, so unmatched lines printed before the
            // command are skipped by later waits.
            Assert.NotNull(WaitLine(l => l == "OK " + line, 5000));
        }

        /// <summary>Back to an inverter with nothing lit and no DC values; earlier output is skipped.</summary>
        public void Reset()
        {
            // Unmute, all LEDs off, DC all zero: the baseline every test starts from.
            Send("unmute");
            Send("led 0 0");
            Send("dc 0 0 0");
            // Anything already printed is skipped, so later waits see only output after the reset.
            lock (lines) seen = lines.Count;
        }

        /// <summary>The first line printed since the last match (or Reset) that fits cond.</summary>
        public string WaitLine(Func<string, bool> cond, int ms)
        {
            // Stays null if nothing fits within ms, which the callers' Assert.NotNull turns into a
            // failure.
            string found = null;
            ProgramHost.WaitFor(() =>
            {
                lock (lines)
                    for (int i = seen; i < lines.Count; i++)
                        if (cond(lines[i])) { found = lines[i]; seen = i + 1; return true; }
                return false;
            }, ms);
            return found;
        }
    }

    public class VictronTests
    {
        /// <summary>
        /// Buttons, value fields and LEDs are fetched by their number in window 20.
        /// </summary>
        private static CVictronButtons Button(ProgramHost host, int nr) { return host.WB.P.getWindow(20).getVictronButton(nr); }
        private static CVictronValueTextImg ValueText(ProgramHost host, int nr) { return host.WB.P.getWindow(20).getVictronValueText(nr); }
        private static CVictronLed Led(ProgramHost host, int nr) { return host.WB.P.getWindow(20).getVictronLed(nr); }
        // The labels of window 20 in layout order: DC voltage, current used, current from charger.
        private static CVictronValueLabel DcLabel(ProgramHost host, int nr) { return host.WB.P.getWindow(20).Controls.OfType<CVictronValueLabel>().Reverse().ElementAt(nr - 1); }

        /// <summary>
        /// Reset comes before the launch so the program's first frames are compared against a clean
        /// process state.
        /// </summary>
        private static ProgramHost Start(Inverter inv, bool keepValues = false)
        {
            inv.Reset();
            // keepValues lets a second start read the Values.xml left by the one before.
            ProgramHost host = ProgramHost.Start(null, null, keepValues);
            // Victron is set only when the program has its inverter link, so a missing port fails
            // here.
            Assert.NotNull(host.WB.Victron);
            return host;
        }

        [Fact]
        public void ButtonsSendTheirStateAndThePressedOneShowsIt()
        {
            Inverter inv = Inverter.Ensure();
            using (ProgramHost host = Start(inv))
            {
                // The shipped layout leaves the unit Off until a button is pressed.
                Assert.NotNull(inv.WaitLine(l => l.StartsWith("SET state=4 (OFF)"), 5000));
                // Presses buttons 1 to 4 in turn; the space after the number in the match keeps
                // one state from matching a longer one.
                for (int nr = 1; nr <= 4; nr++)
                {
                    host.Invoke(() =>
                    {
                        // Down then up, as a real left click delivers it.
                        ProgramHost.Call(Button(host, nr), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                        ProgramHost.Call(Button(host, nr), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    });
                    // E_VictronState: 1 charger only, 2 inverter only, 3 on, 4 off, in the button order.
                    Assert.NotNull(inv.WaitLine(l => l.StartsWith("SET state=" + nr + " "), 5000));
                    host.Invoke(() =>
                    {
                        // Only the pressed button shows Bild2; all others fall back to Bild1.
                        for (int other = 1; other <= 4; other++)
                            Assert.Same(ProgramHost.Field(Button(host, other), other == nr ? "Bild2" : "Bild1"), Button(host, other).Image);
                    });
                }
            }
        }

        [Fact]
        public void PlusAndMinusStepMaxAndShoreCurrentIntoTheSetStateFrame()
        {
            Inverter inv = Inverter.Ensure();
            using (ProgramHost host = Start(inv))
            {
                // Shipped start values: max 16 A, shore 10 A, so shore byte 10 / 16 * 255 = 159.
                Assert.NotNull(inv.WaitLine(l => l.Contains("shore=159 max=16"), 5000));
                host.Invoke(() =>
                {
                    // Field 1 is the max current (16 to 17), field 2 the shore current (10 to 8
                    // after two minus clicks).
                    ProgramHost.Call(ValueText(host, 1), "cInc_Click", ValueText(host, 1), EventArgs.Empty);
                    ProgramHost.Call(ValueText(host, 2), "cDec_Click", ValueText(host, 2), EventArgs.Empty);
                    ProgramHost.Call(ValueText(host, 2), "cDec_Click", ValueText(host, 2), EventArgs.Empty);
                    Assert.Equal("17", ((Label)ProgramHost.Field(ValueText(host, 1), "cText2")).Text);
                    Assert.Equal("8", ((Label)ProgramHost.Field(ValueText(host, 2), "cText2")).Text);
                });
                // 8 / 17 * 255 = 120
                Assert.NotNull(inv.WaitLine(l => l.Contains("shore=120 max=17"), 5000));
                // Minus stops at 0 and plus at BitMax (50).
                host.Invoke(() =>
                {
                    // Ten minus clicks from 8 stop at 0; forty plus clicks from 17 would reach 57
                    // but stop at 50, so the shore byte becomes 0 / 50 * 255 = 0.
                    for (int i = 0; i < 10; i++) ProgramHost.Call(ValueText(host, 2), "cDec_Click", ValueText(host, 2), EventArgs.Empty);
                    for (int i = 0; i < 40; i++) ProgramHost.Call(ValueText(host, 1), "cInc_Click", ValueText(host, 1), EventArgs.Empty);
                });
                Assert.NotNull(inv.WaitLine(l => l.Contains("shore=0 max=50"), 5000));
            }
        }

        [Fact]
        public void LedsFollowTheLedFrameAndGoOffWhenFramesStop()
        {
            Inverter inv = Inverter.Ensure();
            using (ProgramHost host = Start(inv))
            {
                // Bits: 0 mains, 1 absorption, 2 bulk, 3 float, 4 inverter, 5 overload, 6 low battery, 7 temperature.
                inv.Send("led 0xA5 0x0C");
                // 0xA5 is binary 10100101, so bits 0, 2, 5 and 7 are on; 0x0C marks bits 2 and 3
                // as blinking, so bit 2 (on, blinking) starts in the on phase and bit 3 (off,
                // blinking) in the off phase.
                E_LED_status[] want = { E_LED_status.LED_ON, E_LED_status.LED_OFF, E_LED_status.LED_BLINK_FASE, E_LED_status.LED_BLINK_OFF_FASE,
                                        E_LED_status.LED_OFF, E_LED_status.LED_ON, E_LED_status.LED_OFF, E_LED_status.LED_ON };
                // Polls on the UI thread until all eight LEDs hold the expected status or 5 s
                // pass.
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => Enumerable.Range(1, 8).All(nr => (E_LED_status)ProgramHost.Field(Led(host, nr), "LedStatus") == want[nr - 1])), 5000));
                host.Invoke(() =>
                {
                    for (int nr = 1; nr <= 8; nr++)
                    {
                        bool blinking = nr == 3 || nr == 4;
                        // Only the two blinking LEDs run their toggle timer; the steady ones show
                        // a fixed image.
                        Assert.Equal(blinking, ((Timer)ProgramHost.Field(Led(host, nr), "LedToggleTimer")).Enabled);
                        if (!blinking)
                            Assert.Same(ProgramHost.Field(Led(host, nr), want[nr - 1] == E_LED_status.LED_ON ? "Bild2" : "Bild1"), Led(host, nr).Image);
                    }
                });
                // The two blinking lamps alternate against each other.
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => Led(host, 3).Image != Led(host, 4).Image), 2000));

                // With frames muted, every LED must drop to off and show Bild1 within 5 s.
                inv.Send("mute");
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => Enumerable.Range(1, 8).All(nr =>
                    (E_LED_status)ProgramHost.Field(Led(host, nr), "LedStatus") == E_LED_status.LED_OFF
                    && Led(host, nr).Image == ProgramHost.Field(Led(host, nr), "Bild1"))), 5000));
            }
        }

        [Fact]
        public void PollingGoesOnAfterATickWhoseWriteFailed()
        {
            Inverter inv = Inverter.Ensure();
            using (ProgramHost host = Start(inv))
            {
                Assert.NotNull(inv.WaitLine(l => l.StartsWith("SET state=4 (OFF)"), 5000));
                // The program's own serial port, taken by field name so it can be closed under it.
                System.IO.Ports.SerialPort port = (System.IO.Ports.SerialPort)ProgramHost.Field(host.WB.Victron, "serialPort1");
                // While the port is closed each tick's write throws.
                host.Invoke(() => port.Close());
                // Gives the polling ticks time to run while the port is closed.
                System.Threading.Thread.Sleep(500);
                // The reset skips frames sent before the close, so the match below must come from
                // a tick after the reopen.
                inv.Reset();
                host.Invoke(() => port.Open());
                Assert.NotNull(inv.WaitLine(l => l.StartsWith("SET state=4 (OFF)"), 5000));
            }
        }

        [Fact]
        public void DcLabelsShowTheDcFrame()
        {
            Inverter inv = Inverter.Ensure();
            using (ProgramHost host = Start(inv))
            {
                inv.Send("dc 13.62 4.3 1.5");
                // Built with ToString so the expected text uses the same decimal separator as the
                // labels; the label rounds 13.62 to one decimal.
                string[] want = { (13.6m).ToString(), (4.3m).ToString(), (1.5m).ToString() };
                // On timeout the message lists what the labels actually show.
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => Enumerable.Range(1, 3).All(nr => DcLabel(host, nr).cText2.Text == want[nr - 1])), 5000),
                            "DC labels show " + host.Invoke(() => string.Join(" ", Enumerable.Range(1, 3).Select(nr => DcLabel(host, nr).cText2.Text))));
                // The getter keeps the full two-decimal voltage that the label rounds.
                host.Invoke(() => Assert.Equal(13.62m, host.WB.Victron.getDcVolage()));
            }
        }

        [Fact]
        public void ExitSendsTheStopFrameAndARestartSendsTheSavedCurrents()
        {
            Inverter inv = Inverter.Ensure();
            using (ProgramHost host = Start(inv))
            {
                host.Invoke(() =>
                {
                    // Max 16 + 4 = 20, shore 10 - 5 = 5; a mouse down on button 3 sets state 3
                    // (on).
                    for (int i = 0; i < 4; i++) ProgramHost.Call(ValueText(host, 1), "cInc_Click", ValueText(host, 1), EventArgs.Empty);
                    for (int i = 0; i < 5; i++) ProgramHost.Call(ValueText(host, 2), "cDec_Click", ValueText(host, 2), EventArgs.Empty);
                    ProgramHost.Call(Button(host, 3), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                });
                // The settings saver writes Values.xml every 5 s.
                string values = Path.Combine(ProgramHost.ExeDir, "Values.xml");
                // Waits for the save, up to 12 s, so the restart below reads the changed currents.
                Assert.True(ProgramHost.WaitFor(() => File.ReadAllText(values).Contains("<BitValue>20</BitValue>"), 12000));
                host.Invoke(() => host.Form.Close());
                Assert.True(ProgramHost.WaitFor(() => host.Exited, 20000));
                // Stop sends one last frame (end byte 16) with the state and currents (5 / 20 * 255 = 63.75 -> 64).
                Assert.NotNull(inv.WaitLine(l => l == "SET state=3 (ON) shore=64 max=20 end=16", 5000));
                // The Victron link is cleared once the program has exited.
                Assert.Null(host.WB.Victron);
            }
            // keepValues keeps the Values.xml just saved, so this start loads 20 and 5.
            using (ProgramHost host = Start(inv, keepValues: true))
            {
                host.Invoke(() =>
                {
                    Assert.Equal(20, ValueText(host, 1).BitValue);
                    Assert.Equal(5, ValueText(host, 2).BitValue);
                });
                // The state is not saved: the unit starts Off again with the saved currents.
                Assert.NotNull(inv.WaitLine(l => l == "SET state=4 (OFF) shore=64 max=20 end=01", 5000));
            }
        }

        [Fact]
        public void FrameParsingNeedsTheWholeFrameAndItsChecksum()
        {
            Inverter inv = Inverter.Ensure();
            using (ProgramHost host = Start(inv))
            {
                inv.Send("mute");
                host.Invoke(() =>
                {
                    CVictron v = host.WB.Victron;
                    // Replaces the receive buffer L and parses it directly; the mute above keeps
                    // real frames from landing in between.
                    Action<byte[]> feed = bytes => { v.L.Clear(); v.L.AddRange(bytes); ProgramHost.Call(v, "parseIncomingData"); };
                    // Appends a byte that makes the frame sum to 0 mod 256; for 05 FF 4C 01 00 00
                    // the sum is 337, 337 % 256 = 81, so the byte is 256 - 81 = 175 and the total
                    // is 512.
                    Func<byte[], byte[]> chk = f => f.Concat(new[] { (byte)((256 - f.Sum(b => b) % 256) % 256) }).ToArray();

                    // LED frame with mask 0x01 at byte 3: mains on, bulk off.
                    feed(chk(new byte[] { 0x05, 0xFF, 0x4C, 0x01, 0x00, 0x00 }));
                    Assert.Equal(E_LED_status.LED_ON, v.getLed(E_LedType.LED_MAINS));
                    Assert.Equal(E_LED_status.LED_OFF, v.getLed(E_LedType.LED_BULK));

                    // A wrong checksum drops the frame.
                    byte[] bad = chk(new byte[] { 0x05, 0xFF, 0x4C, 0x04, 0x00, 0x00 });
                    // Any change to the checksum byte makes the sum nonzero, so the bulk bit from
                    // this frame must not show.
                    bad[6]++;
                    feed(bad);
                    Assert.Equal(E_LED_status.LED_OFF, v.getLed(E_LedType.LED_BULK));

                    // A frame cut short is not parsed.
                    feed(chk(new byte[] { 0x05, 0xFF, 0x4C, 0x04, 0x00, 0x00 }).Take(6).ToArray());
                    // Six of seven bytes: the checksum is missing, so bulk stays off.
                    Assert.Equal(E_LED_status.LED_OFF, v.getLed(E_LedType.LED_BULK));

                    // A whole frame after noise is found.
                    feed(new byte[] { 0x11, 0x05, 0xFF }.Concat(chk(new byte[] { 0x05, 0xFF, 0x4C, 0x04, 0x00, 0x00 })).ToArray());
                    // The parser skips 11 05 FF and finds the frame; its mask 0x04 turns bulk on
                    // and mains off.
                    Assert.Equal(E_LED_status.LED_ON, v.getLed(E_LedType.LED_BULK));
                    Assert.Equal(E_LED_status.LED_OFF, v.getLed(E_LedType.LED_MAINS));

                    // The short (0x04) and long (0x0a, blink mask at 7) LED frames fill the buffer alone.
                    feed(chk(new byte[] { 0x04, 0xFF, 0x4C, 0x08, 0x00 }));
                    Assert.Equal(E_LED_status.LED_ON, v.getLed(E_LedType.LED_FLOAT));
                    // On mask 0x10 at byte 3 and blink mask 0x10 at byte 7: inverter (bit 4) is on
                    // and blinking, so it starts in the on phase.
                    feed(chk(new byte[] { 0x0A, 0xFF, 0x4C, 0x10, 0, 0, 0, 0x10, 0, 0, 0 }));
                    Assert.Equal(E_LED_status.LED_BLINK_FASE, v.getLed(E_LedType.LED_INVERTER));

                    // DC frame: voltage 16 bit at 7..8, currents 24 bit at 9..11 and 12..14, in hundredths.
                    byte[] dc = chk(new byte[] { 0x0F, 0x20, 0, 0, 0, 0, 0, 0x52, 0x05, 0xA9, 0x01, 0x00, 0x96, 0x00, 0x00, 0x00 });
                    // Without its last byte the DC frame is not parsed, so the voltage stays at
                    // the 0 left by the reset.
                    feed(dc.Take(16).ToArray());
                    Assert.Equal(0m, v.getDcVolage());
                    // A bumped checksum is refused; the next line puts it back.
                    dc[16]++;
                    feed(dc);
                    Assert.Equal(0m, v.getDcVolage());
                    dc[16]--;
                    feed(dc);
                    // Voltage 05 52 is 0x0552 = 1362 hundredths = 13.62; current used A9 01 00 is
                    // 0x01A9 = 425 = 4.25; charger current 96 00 00 is 150 = 1.5.
                    Assert.Equal(13.62m, v.getDcVolage());
                    Assert.Equal(4.25m, v.getDcCurrentUsed());
                    Assert.Equal(1.5m, v.getDcCurrentFromCharger());
                });
            }
        }
    }
}
