/*
 * Tests for the counter, run-time, circular-counter, regulator, product, chamber, clock and
 * interval-log controls, run against a live host. Each test builds a project layout with Layout
 * and Win, starts a ProgramHost on it, and fetches the controls through the window getters. Input
 * arrives through Feed, which writes port values for one node and raises the input-changed event
 * with only that node's flag set. Control access and assertions run inside host.Invoke. Timed
 * behaviour is awaited with ProgramHost.WaitFor outside Invoke, and each poll enters Invoke only
 * for its check. Z compares window stacking order to tell which page is in front.
 */
using System;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// Counters, run-time clocks, the non-visual counter and regulator,
    /// products and chambers, the clock and the interval log, each built by LoadWindows from a
    /// layout the test writes and driven through node values the way the link threads set them.
    /// </summary>
    public class CounterControlTests
    {
        /// <summary>
        /// Puts the test's windows between start page 1, which Startsida names, and windows 18 and
        /// 19, which the tests use as alarm pages through LarmSida and Larmsida.
        /// </summary>
        private static string Layout(string windows)
        {
            // Windows 18 and 19 are always present, so an alarm page named by a control resolves
            // even though the test's own windows do not define it.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><Project><ProjectName>Counters test</ProjectName><Startsida>1</Startsida>"
                + "<Window><WinID>1</WinID><WinName>Start</WinName></Window>" + windows
                + "<Window><WinID>18</WinID><WinName>Count alarm</WinName></Window>"
                + "<Window><WinID>19</WinID><WinName>Time alarm</WinName></Window></Project>";
        }

        /// <summary>
        /// Builds one Window element whose name is "W" followed by the id, for example W15, and
        /// whose body holds the controls' XML.
        /// </summary>
        private static string Win(int id, string body)
        {
            return "<Window><WinID>" + id + "</WinID><WinName>W" + id + "</WinName>" + body + "</Window>";
        }

        /// <summary>Sets node values and raises the input event as the GUI timer does with new data.</summary>
        private static void Feed(ProgramHost host, byte id, params byte[] portValues)
        {
            // Arguments are read as port and value pairs, so Feed(host, 22, 1, 40, 2, 95) sets
            // port 1 to 40 and port 2 to 95. A trailing odd value is ignored because the loop
            // needs i + 1 < Length. With no pairs, Feed only raises the event, which the regulator
            // test uses after writing node 23 directly.
            for (int i = 0; i + 1 < portValues.Length; i += 2) host.WB.setInData(id, portValues[i], portValues[i + 1]);
            // There are 25 flags and node id n maps to index n - 1, so node 20 sets flags[19]. Ids
            // 0 or above 25 throw IndexOutOfRangeException.
            bool[] flags = new bool[25];
            flags[id - 1] = true;
            // Only this node's flag is true, as when a single node delivers new data.
            host.WB.COM.OnInDataChanged(flags);
        }

        /// <summary>
        /// In WinForms a lower child index is nearer the front, so Z(host, 18) &lt; Z(host, 15)
        /// means alarm window 18 lies above window 15.
        /// </summary>
        private static int Z(ProgramHost host, int win)
        {
            return host.Form.Controls.GetChildIndex(host.WB.P.getWindow(win));
        }

        /// <summary>
        /// Returns the text of the label the control holds under the given name. The tests read
        /// cText2 for a counter's value and cText1 for the clock.
        /// </summary>
        private static string Shown(object control, string label)
        {
            return ((Label)ProgramHost.Field(control, label)).Text;
        }

        /// <summary>
        /// A single left click at (5, 5) with no wheel delta, passed to the mouse handlers the
        /// tests call directly.
        /// </summary>
        private static MouseEventArgs Tap()
        {
            return new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
        }

        [Fact]
        public void ValueCountResetCountsRisingEdgesByStepAndResetsAndOpensAlarmPage()
        {
            // Counts by Step 2 each time port 1 of node 20 rises to TriggValue 5. The alarm level
            // is 6, a hold loads ResetValue 3, and window 18 opens again every LarmIntervall
            // second while the count stays at or above the level.
            string xml = Layout(Win(15,
                "<ValueCountReset><VCRNr>1</VCRNr><Reset>-1</Reset><Text>Pulses</Text><ResetValue>3</ResetValue><Step>2</Step>"
                + "<Img>reset.png</Img><IndataID>20</IndataID><IndataPort>1</IndataPort><TriggValue>5</TriggValue>"
                + "<TriggValueLarmSida>6</TriggValueLarmSida><ReuccuringLarm>-1</ReuccuringLarm><LarmIntervall>1</LarmIntervall>"
                + "<LarmSida>18</LarmSida><X>10</X><Y>70</Y><Width>300</Width><Height>40</Height></ValueCountReset>"));
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                // The control is fetched inside Invoke and reused outside, where it is only passed
                // back into later Invoke calls.
                CValueCountReset vcr = host.Invoke(() => host.WB.P.getWindow(15).getVCR(1));
                Assert.NotNull(vcr);
                host.Invoke(() =>
                {
                    // Showing window 15 gives the counter its parent and puts 15 in front, so the
                    // alarm checks below start from 15 on top.
                    host.WB.P.ShowWindow(15);
                    Assert.Same(host.WB.P.getWindow(15), vcr.Parent);
                    Assert.Equal("Pulses", vcr.Text);
                    // The trace runs 4 → no count, 5 → 2, 9 while still high → 2, 0 then 5 → 4,
                    // and 0 then 5 → 6.
                    Feed(host, 20, 1, 4);           // below TriggValue: no count
                    Assert.Equal(0, vcr.Antal);
                    Feed(host, 20, 1, 5);           // rising edge: +Step
                    Assert.Equal(2, vcr.Antal);
                    Feed(host, 20, 1, 9);           // still high: counted once
                    Assert.Equal(2, vcr.Antal);
                    Feed(host, 20, 1, 0);
                    Feed(host, 20, 1, 5);
                    Assert.Equal(4, vcr.Antal);
                    // At 4 the count is below TriggValueLarmSida 6, so window 18 must still lie
                    // behind window 15.
                    Assert.True(Z(host, 15) < Z(host, 18), "alarm page opened below the trigger level");
                    Feed(host, 20, 1, 0);
                    Feed(host, 20, 1, 5);           // 6 reaches TriggValueLarmSida
                    Assert.Equal(6, vcr.Antal);
                    Assert.Equal("6", Shown(vcr, "cText2"));
                    Assert.True(Z(host, 18) < Z(host, 15), "alarm page not opened");
                    // Bringing 15 to the front again means the later wait only passes if the
                    // recurring alarm raises 18 a second time.
                    host.WB.P.ShowWindow(15);       // operator leaves the alarm page
                });
                // ReuccuringLarm brings it back every LarmIntervall seconds while above the level.
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => Z(host, 18) < Z(host, 15)), 3000), "alarm page not shown again");

                // Read once here; the MouseDown/MouseUp calls below pass it as the sender.
                PictureBox img = (PictureBox)ProgramHost.Field(vcr, "cResetImg");
                host.Invoke(() =>
                {
                    Assert.NotNull(img.Image);
                    // A short tap subtracts one, which drops below the alarm level and stops the repeat.
                    ProgramHost.Call(vcr, "cResetImg_MouseDown", img, Tap());
                    ProgramHost.Call(vcr, "cResetImg_MouseUp", img, Tap());
                    Assert.Equal(5, vcr.Antal);
                    Assert.False(((System.Windows.Forms.Timer)ProgramHost.Field(vcr, "LarmTimer")).Enabled);
                    // A hold of 2 s loads ResetValue.
                    ProgramHost.Call(vcr, "cResetImg_MouseDown", img, Tap());
                });
                // The press began in the previous Invoke and the release comes only after this
                // wait. The host thread is therefore free for the 2 s hold to elapse and load 3,
                // and 3.5 s leaves room for timer delay.
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => vcr.Antal == 3), 3500), "hold did not reset");
                host.Invoke(() =>
                {
                    ProgramHost.Call(vcr, "cResetImg_MouseUp", img, Tap());
                    Assert.Equal(3, vcr.Antal);     // the release after a reset does not subtract
                    Assert.Equal("3", Shown(vcr, "cText2"));
                    // Locked, a tap changes nothing.
                    host.WB.P.Locked = true;
                    ProgramHost.Call(vcr, "cResetImg_MouseDown", img, Tap());
                    ProgramHost.Call(vcr, "cResetImg_MouseUp", img, Tap());
                    Assert.Equal(3, vcr.Antal);
                    // Locking leaves host.WB.lockedForm set, and the test closes it before the
                    // host is disposed.
                    host.WB.lockedForm.Close();
                });
            }
        }

        [Fact]
        public void ValueTextTimeRunsWhileInputAtTriggerCountsUpOrDownResetsAndOpensAlarmPage()
        {
            // Both clocks run while node 20 port 2 is at least TriggValue 3. "Up" counts upward
            // (IncCount -1), starts at StartTid 2 hours on reset and opens window 19 at 0:0:1.
            // "Down" counts downward (IncCount 0), starts at 1 hour, and reopens window 18 every
            // second while under 1:0:30.
            string xml = Layout(Win(15,
                "<ValueTextTime><VTTNr>1</VTTNr><Reset>-1</Reset><Text>Up</Text><StartTid>2</StartTid><IncCount>-1</IncCount>"
                + "<Img>reset.png</Img><IndataID>20</IndataID><IndataPort>2</IndataPort><TriggValue>3</TriggValue>"
                + "<TriggvalueTimmar>0</TriggvalueTimmar><TriggvalueMinuter>0</TriggvalueMinuter><TriggvalueSekunder>1</TriggvalueSekunder>"
                + "<Larmsida>19</Larmsida><X>10</X><Y>70</Y><Width>300</Width><Height>40</Height></ValueTextTime>"
                + "<ValueTextTime><VTTNr>2</VTTNr><Reset>-1</Reset><Text>Down</Text><StartTid>1</StartTid><IncCount>0</IncCount>"
                + "<IndataID>20</IndataID><IndataPort>2</IndataPort><TriggValue>3</TriggValue>"
                + "<TriggvalueTimmar>1</TriggvalueTimmar><TriggvalueMinuter>0</TriggvalueMinuter><TriggvalueSekunder>30</TriggvalueSekunder>"
                + "<ReuccuringLarm>-1</ReuccuringLarm><LarmIntervall>1</LarmIntervall><Larmsida>18</Larmsida><X>10</X><Y>120</Y><Width>300</Width><Height>40</Height></ValueTextTime>"));
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                CValueTextTime up = host.Invoke(() => host.WB.P.getWindow(15).getVTT(1));
                CValueTextTime down = host.Invoke(() => host.WB.P.getWindow(15).getVTT(2));
                host.Invoke(() =>
                {
                    host.WB.P.ShowWindow(15);
                    // Time is shown as hours:minutes:seconds without zero padding, so zero shows
                    // as 0:0:0.
                    Assert.Equal("0:0:0", Shown(up, "cText2"));
                    // Reset loads StartTid hours.
                    ProgramHost.Call(down, "cResetImg_Click", null, EventArgs.Empty);
                    Assert.Equal("1:0:0", Shown(down, "cText2"));
                    // Both clocks read the same port, so the value 2 leaves both stopped and 3
                    // starts both.
                    Feed(host, 20, 2, 2);           // below TriggValue: not running
                    Assert.False(((System.Windows.Forms.Timer)ProgramHost.Field(up, "SekundTimer")).Enabled);
                    Feed(host, 20, 2, 3);           // at TriggValue: runs
                    Assert.True(((System.Windows.Forms.Timer)ProgramHost.Field(up, "SekundTimer")).Enabled);
                });
                // Waiting outside Invoke lets the clocks' SekundTimer ticks run on the host thread
                // between polls.
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => up.TotalTidTicks >= TimeSpan.TicksPerSecond), 3000), "run time not counted");
                // Counting down, 0:59:5x is under the trigger 1:0:30 taken as one time: the page comes back every LarmIntervall.
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => Z(host, 18) < Z(host, 15)), 3000), "count-down alarm page not shown again");
                host.Invoke(() =>
                {
                    // After about one second "up" shows 0:0:1, which is exactly its seconds
                    // trigger. That is why window 19 is checked as open below.
                    Assert.Equal("0:0:1", Shown(up, "cText2"));
                    Assert.True(down.TotalTidTicks < TimeSpan.TicksPerHour, "count-down did not count down");
                    // Starting from 1:0:0 and counting down for a few seconds gives 0:59:5x, which
                    // is under 1:0:30 and keeps the recurring alarm on window 18 firing.
                    Assert.StartsWith("0:59:5", Shown(down, "cText2"));
                    // Sekunder trigger reached: Larmsida opened.
                    Assert.True(Z(host, 19) < Z(host, 15), "alarm page not opened");
                    // Value 0 is below TriggValue 3, so SekundTimer stops.
                    Feed(host, 20, 2, 0);           // input low: stops
                    Assert.False(((System.Windows.Forms.Timer)ProgramHost.Field(up, "SekundTimer")).Enabled);
                    // Reset loads StartTid even on the up-counting clock, so it shows "2:0:0"
                    // instead of zero.
                    ProgramHost.Call(up, "cResetImg_Click", null, EventArgs.Empty);
                    Assert.Equal("2:0:0", Shown(up, "cText2"));
                });
            }
        }

        [Fact]
        public void ValueTextTimePortResetSendsElapsedTimeAndResetsFromItsResetPort()
        {
            // "Seconds" starts at 0:05, counts up while node 20 port 3 is at least 1, and sends
            // elapsed time in seconds to node 21 port 1. "Minutes" starts at 2:00, uses port 5 and
            // sends in minutes to node 21 port 2. Both reload their start time when node 20 port 4
            // rises above ResetValue 10.
            string xml = Layout(Win(15,
                "<ValueTextTimePortReset><VTTPortResetNr>1</VTTPortResetNr><Reset>-1</Reset><Text>Seconds</Text>"
                + "<StartTidMinuter>0</StartTidMinuter><StartTidSekunder>5</StartTidSekunder><IncCount>-1</IncCount>"
                + "<IndataID>20</IndataID><IndataPort>3</IndataPort><TriggValue>1</TriggValue>"
                + "<ClockOutID>21</ClockOutID><ClockOutPort>1</ClockOutPort><TidsenhetUt>Sekunder</TidsenhetUt>"
                + "<ResetID>20</ResetID><ResetPort>4</ResetPort><ResetValue>10</ResetValue>"
                + "<X>10</X><Y>70</Y><Width>300</Width><Height>40</Height></ValueTextTimePortReset>"
                + "<ValueTextTimePortReset><VTTPortResetNr>2</VTTPortResetNr><Reset>0</Reset><Text>Minutes</Text>"
                + "<StartTidMinuter>2</StartTidMinuter><StartTidSekunder>0</StartTidSekunder>"
                + "<IndataID>20</IndataID><IndataPort>5</IndataPort><TriggValue>1</TriggValue>"
                + "<ClockOutID>21</ClockOutID><ClockOutPort>2</ClockOutPort><TidsenhetUt>Minuter</TidsenhetUt>"
                + "<ResetID>20</ResetID><ResetPort>4</ResetPort><ResetValue>10</ResetValue>"
                + "<X>10</X><Y>120</Y><Width>300</Width><Height>40</Height></ValueTextTimePortReset>"));
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                CValueTextTimePortReset sec = host.Invoke(() => host.WB.P.getWindow(15).getVTTPortReset(1));
                CValueTextTimePortReset min = host.Invoke(() => host.WB.P.getWindow(15).getVTTPortReset(2));
                Assert.NotNull(sec);
                Assert.NotNull(min);
                // Node 21 is already marked active as an output right after start, before any
                // input.
                Assert.True(host.WB.getAktivaUt(21));
                host.Invoke(() => Feed(host, 20, 3, 1));        // trigger reached: runs
                // The value sent equals whole elapsed seconds, so ≥ 1 means at least one second
                // has been counted and sent.
                Assert.True(ProgramHost.WaitFor(() => host.WB.getUtData(21, 1) >= 1, 3000), "elapsed seconds not sent");
                host.Invoke(() =>
                {
                    // The sent value matches the displayed seconds. For example, a sent 2 shows as
                    // "0:0:2".
                    Assert.Equal("0:0:" + host.WB.getUtData(21, 1), Shown(sec, "cText2"));
                    // 10 equals ResetValue, and only a value above it resets, so the elapsed count
                    // is kept.
                    Feed(host, 20, 4, 10);                      // not above ResetValue: no reset
                    Assert.NotEqual(5, host.WB.getUtData(21, 1));
                    // 11 is above 10. Seconds reloads 5 s and sends 5; minutes shows 2:00 and
                    // sends 2, its start time in minutes.
                    Feed(host, 20, 4, 11);                      // above ResetValue: start time loaded and sent
                    Assert.Equal(5, host.WB.getUtData(21, 1));
                    Assert.Equal("0:0:5", Shown(sec, "cText2"));
                    Assert.Equal(2, host.WB.getUtData(21, 2));  // minutes unit
                    Assert.Equal("0:2:0", Shown(min, "cText2"));
                    // Two pairs in one call clear the reset port and drop the run input to 0.
                    Feed(host, 20, 4, 0, 3, 0);                 // input low: stops
                    Assert.False(((System.Windows.Forms.Timer)ProgramHost.Field(sec, "SekundTimer")).Enabled);
                    Assert.False(((System.Windows.Forms.Timer)ProgramHost.Field(min, "SekundTimer")).Enabled);
                    // The link comes online with min's input at its trigger: it runs from now on.
                    host.WB.setInData(20, 5, 1);
                    ProgramHost.Call(min, "WB_Online", null, EventArgs.Empty);
                });
                // The run time starts at exactly 2 minutes, so any change shows the clock has
                // begun.
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => min.TotalTidTicks) != 2 * TimeSpan.TicksPerMinute, 3000));
                // The change stays within 10 s of the 2-minute start, so the clock ran only
                // briefly from where it started.
                Assert.True(Math.Abs(host.Invoke(() => min.TotalTidTicks) - 2 * TimeSpan.TicksPerMinute) < 10 * TimeSpan.TicksPerSecond);
            }
        }

        [Fact]
        public void CircularCounterCountsWrapsAndResetsAndRegulatorSwitchesHeater()
        {
            // Counter 1 adds Step 2 on each rising edge of node 20 port 5, starts at 1, wraps at
            // ResetAt 6, resets from port 6 and sends to node 21 port 2. Counter 2 subtracts 1 on
            // port 7, starts at 4, wraps below ResetAt 2 and sends to port 3. The regulator reads
            // node 22 ports 1–8 and node 23 ports 1–2, and drives the heater on node 21 port 4.
            string xml = Layout(Win(15,
                "<CircularCounter><CCNr>1</CCNr><IndataID>20</IndataID><IndataPort>5</IndataPort><TriggValue>1</TriggValue>"
                + "<UtdataID>21</UtdataID><UtdataPort>2</UtdataPort><Step>2</Step><INCDEC>INC</INCDEC>"
                + "<ResetID>20</ResetID><ResetPort>6</ResetPort><ResetTriggValue>1</ResetTriggValue><StartValue>1</StartValue><ResetAt>6</ResetAt></CircularCounter>"
                + "<CircularCounter><CCNr>2</CCNr><IndataID>20</IndataID><IndataPort>7</IndataPort><TriggValue>1</TriggValue>"
                + "<UtdataID>21</UtdataID><UtdataPort>3</UtdataPort><Step>1</Step><INCDEC>DEC</INCDEC>"
                + "<StartValue>4</StartValue><ResetAt>2</ResetAt></CircularCounter>"
                + "<Regulator><RNr>1</RNr><Name>Heater</Name><Temp_Tollerans>2</Temp_Tollerans>"
                + "<InBOILERdataID>22</InBOILERdataID><InBOILERdataPort>1</InBOILERdataPort><InBOILERmintemp>30</InBOILERmintemp>"
                + "<InCURRENT_TEMPdataID>22</InCURRENT_TEMPdataID><InCURRENT_TEMPdataPort>2</InCURRENT_TEMPdataPort>"
                + "<InDAY_TEMPdataID>22</InDAY_TEMPdataID><InDAY_TEMPdataPort>3</InDAY_TEMPdataPort>"
                + "<InDAY_TEMP_STEPdataID>22</InDAY_TEMP_STEPdataID><InDAY_TEMP_STEPdataPort>4</InDAY_TEMP_STEPdataPort>"
                + "<InNIGHT_TEMPdataID>22</InNIGHT_TEMPdataID><InNIGHT_TEMPdataPort>5</InNIGHT_TEMPdataPort>"
                + "<InNIGHT_TEMP_STEPdataID>22</InNIGHT_TEMP_STEPdataID><InNIGHT_TEMP_STEPdataPort>6</InNIGHT_TEMP_STEPdataPort>"
                + "<InNIGHT_INTERVALLdataID>22</InNIGHT_INTERVALLdataID><InNIGHT_INTERVALLdataPort>7</InNIGHT_INTERVALLdataPort>"
                + "<InNIGHT_MODEdataID>22</InNIGHT_MODEdataID><InNIGHT_MODEdataPort>8</InNIGHT_MODEdataPort>"
                + "<InDAY_MODEdataID>23</InDAY_MODEdataID><InDAY_MODEdataPort>1</InDAY_MODEdataPort>"
                + "<InAUTO_MODEdataID>23</InAUTO_MODEdataID><InAUTO_MODEdataPort>2</InAUTO_MODEdataPort>"
                + "<UtHEATERdataID>21</UtHEATERdataID><UtHEATERdataPort>4</UtHEATERdataPort></Regulator>"));
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                Assert.NotNull(host.Invoke(() => host.WB.P.getWindow(15).getCircularCounter(1)));
                Assert.NotNull(host.Invoke(() => host.WB.P.getWindow(15).getRegulator(1)));
                host.Invoke(() =>
                {
                    // Counter: StartValue is sent at load, each rising edge adds Step, ResetAt wraps.
                    Assert.Equal(1, host.WB.getUtData(21, 2));
                    // Trace of counter 1: 1 + 2 = 3, held high stays 3, next edge 5, then 7 is not
                    // below 6 so it returns to StartValue 1, then 3.
                    Feed(host, 20, 5, 1);
                    Assert.Equal(3, host.WB.getUtData(21, 2));
                    Feed(host, 20, 5, 1);                       // held: no count
                    Assert.Equal(3, host.WB.getUtData(21, 2));
                    Feed(host, 20, 5, 0); Feed(host, 20, 5, 1);
                    Assert.Equal(5, host.WB.getUtData(21, 2));
                    Feed(host, 20, 5, 0); Feed(host, 20, 5, 1); // 7 is not below ResetAt 6: StartValue
                    Assert.Equal(1, host.WB.getUtData(21, 2));
                    Feed(host, 20, 5, 0); Feed(host, 20, 5, 1);
                    Assert.Equal(3, host.WB.getUtData(21, 2));
                    // A high reset input forces StartValue 1 regardless of the count.
                    Feed(host, 20, 6, 1);                       // reset input
                    Assert.Equal(1, host.WB.getUtData(21, 2));
                    Feed(host, 20, 6, 0);
                    // Counting down wraps below ResetAt.
                    Assert.Equal(4, host.WB.getUtData(21, 3));
                    // Two falling-rising pairs count 4 → 3 → 2. Two equals ResetAt and is kept,
                    // because wrapping happens only below it.
                    Feed(host, 20, 7, 1); Feed(host, 20, 7, 0);
                    Feed(host, 20, 7, 1); Feed(host, 20, 7, 0);
                    Assert.Equal(2, host.WB.getUtData(21, 3));
                    // The next edge would give 1, which is below 2, so the counter wraps back to
                    // StartValue 4.
                    Feed(host, 20, 7, 1);
                    Assert.Equal(4, host.WB.getUtData(21, 3));

                    // Regulator, auto mode by day: target day 100, tolerance 2*5.12 = 10, boiler minimum 30.
                    Assert.True(host.WB.getAktivaUt(21));
                    Assert.Equal(0, host.WB.getUtData(21, 4));
                    // Sets boiler 40 (minimum 30), current 95, day 100, night 50 and night
                    // interval 0. The switch-on point is 100 − 10 = 90, and 95 is above it, so the
                    // heater stays off.
                    Feed(host, 22, 1, 40, 2, 95, 3, 100, 5, 50, 7, 0);
                    Assert.Equal(0, host.WB.getUtData(21, 4));  // within tolerance: stays off
                    // 90 equals setpoint minus tolerance, so the switch-on test includes equality.
                    Feed(host, 22, 2, 90);
                    Assert.Equal(1, host.WB.getUtData(21, 4));  // at setpoint - tolerance: on
                    Feed(host, 22, 2, 99);
                    Assert.Equal(1, host.WB.getUtData(21, 4));  // hysteresis: stays on
                    Feed(host, 22, 2, 100);
                    Assert.Equal(0, host.WB.getUtData(21, 4));  // setpoint reached: off
                    // Current 85 is under 90, but boiler 20 is under the minimum 30, so the heater
                    // stays off.
                    Feed(host, 22, 1, 20, 2, 85);
                    Assert.Equal(0, host.WB.getUtData(21, 4));  // boiler below minimum: never starts
                    // With only the boiler raised back to 40 and current still 85, the heater
                    // turns on.
                    Feed(host, 22, 1, 40);
                    Assert.Equal(1, host.WB.getUtData(21, 4));
                    Feed(host, 22, 1, 20);
                    Assert.Equal(0, host.WB.getUtData(21, 4));  // boiler fell below minimum: off
                    // Night interval in auto mode: target night 50.
                    Feed(host, 22, 1, 40, 2, 45, 7, 1);
                    Assert.Equal(0, host.WB.getUtData(21, 4));
                    Feed(host, 22, 2, 40);
                    Assert.Equal(1, host.WB.getUtData(21, 4));
                    Feed(host, 22, 2, 80);
                    Assert.Equal(0, host.WB.getUtData(21, 4));
                    // Day mode input overrides the night interval and stays after the input drops.
                    host.WB.setInData(23, 1, 1); Feed(host, 22);
                    Assert.Equal(1, host.WB.getUtData(21, 4));
                    host.WB.setInData(23, 1, 0); Feed(host, 22);
                    Assert.Equal(1, host.WB.getUtData(21, 4));
                    // Night mode on port 8 brings the target back to 50, and current 80 is above
                    // it.
                    Feed(host, 22, 8, 1);                       // night mode: target 50, current 80: off
                    Assert.Equal(0, host.WB.getUtData(21, 4));
                    // Step code 5 scales the raw day setpoint: 40 * 0.5 * 5.12 = 102.
                    host.WB.setInData(23, 2, 1);                // auto wins over night mode
                    // Night interval off, raw day 40, step code 5, current 92. The target becomes
                    // 102 and the switch-on point 92, so 92 turns the heater on.
                    Feed(host, 22, 7, 0, 3, 40, 4, 5, 2, 92);
                    Assert.Equal(1, host.WB.getUtData(21, 4));
                    // With step code 0 the raw 40 is the target, and current 92 is above it, so
                    // the heater turns off.
                    Feed(host, 22, 4, 0);                       // raw 40: reached
                    Assert.Equal(0, host.WB.getUtData(21, 4));
                });
            }
        }

        /// <summary>
        /// Box Nr 2 is type B on node 21 port 5 and box Nr 1 is type A on port 6. Each lists option
        /// codes with display messages at the same index. Chamber 1 takes type B products and sends
        /// 9 on port 7; chamber 2 is type A and sends 4 on port 8. The chamber text follows type A,
        /// and every chamber and the text share Type Chamber1.
        /// </summary>
        private const string Products =
            "<ComboBox><Nr>2</Nr><Name>ProductB</Name><Type>TypeB</Type><Maker>Maker1</Maker><UtdataID>21</UtdataID><UtdataPort>5</UtdataPort>"
            + "<Options><Option>W1</Option><Option>B2</Option><Option>O3</Option></Options>"
            + "<Messages><Message>Wheat</Message><Message>Barley</Message><Message>Oats</Message></Messages>"
            + "<X>10</X><Y>70</Y><Width>140</Width><Height>30</Height></ComboBox>"
            + "<ComboBox><Nr>1</Nr><Name>ProductA</Name><Type>TypeA</Type><Maker>Maker1</Maker><UtdataID>21</UtdataID><UtdataPort>6</UtdataPort>"
            + "<Options><Option>W1</Option><Option>B2</Option><Option>O3</Option></Options>"
            + "<Messages><Message>Wheat</Message><Message>Barley</Message><Message>Oats</Message></Messages>"
            + "<X>170</X><Y>70</Y><Width>140</Width><Height>30</Height></ComboBox>"
            + "<Chamber><Nr>1</Nr><ChamberName>FillB</ChamberName><ChamberType>TypeB</ChamberType><Type>Chamber1</Type>"
            + "<UtdataID>21</UtdataID><UtdataPort>7</UtdataPort><UtdataValue>9</UtdataValue>"
            + "<X>10</X><Y>120</Y><Width>80</Width><Height>80</Height><Img>chamber_off.png</Img><Img2>chamber_on.png</Img2></Chamber>"
            + "<Chamber><Nr>2</Nr><ChamberName>ChamberA</ChamberName><ChamberType>TypeA</ChamberType><Type>Chamber1</Type>"
            + "<UtdataID>21</UtdataID><UtdataPort>8</UtdataPort><UtdataValue>4</UtdataValue>"
            + "<X>170</X><Y>120</Y><Width>80</Width><Height>80</Height><Img>chamber_off.png</Img><Img2>chamber_on.png</Img2></Chamber>"
            + "<ChamberText><Nr>1</Nr><Name>Text1</Name><ChamberType>TypeA</ChamberType><Type>Chamber1</Type>"
            + "<X>10</X><Y>210</Y><Width>240</Width><Height>30</Height></ChamberText>";

        [Fact]
        public void ChosenProductIsSentTakenByChamberButtonShownByChamberTextAndRestoredAtStart()
        {
            string xml = Layout(Win(16, Products));
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                Windows w = host.Invoke(() => host.WB.P.getWindow(16));
                CComboBox boxA = host.Invoke(() => w.getComboBox(1));
                CComboBox boxB = host.Invoke(() => w.getComboBox(2));
                CChamber fillB = host.Invoke(() => w.getChamber(1));
                CChamber chamberA = host.Invoke(() => w.getChamber(2));
                CChamberText text = host.Invoke(() => w.getChamberText(1));
                host.Invoke(() =>
                {
                    host.WB.P.ShowWindow(16);
                    Assert.Same(w, fillB.Parent);
                    Assert.NotNull(fillB.Image);
                    Assert.False(fillB.getAktiv());
                    // No product has been taken into a chamber yet, so the text holds
                    // host.WB.Empty.
                    Assert.Equal(host.WB.Empty, text.Text);
                    Assert.Equal(3, boxB.Items.Count);

                    // Index 1 stores the option code "B2" as the chosen B product and sends the
                    // index itself, 1, to node 21 port 5.
                    boxB.SelectedIndex = 1;                     // Barley
                    Assert.Equal("B2", host.WB.Product_Chosen_B);
                    Assert.Equal(1, host.WB.getUtData(21, 5));
                    Assert.True(host.WB.getAktivaUt(21));
                    // Only the chamber whose ChamberType matches the chosen product's type becomes
                    // active; chamber A stays off.
                    Assert.True(fillB.getAktiv());              // a B product is chosen
                    Assert.False(chamberA.getAktiv());

                    // Pressing FillB sends its UtdataValue 9 on port 7 and records B2 as
                    // Chamber1_Product. The type-A chamber and the chamber text share Type
                    // Chamber1, so both show B2.
                    ProgramHost.Call(fillB, "CChamber_MouseDown", fillB, Tap());
                    Assert.Equal(9, host.WB.getUtData(21, 7));
                    Assert.Equal("B2", host.WB.Chamber1_Product);
                    Assert.Equal("B2", chamberA.getProduct());
                    Assert.Equal("B2", text.Text);
                    // Release sends 0 on the same port, so the 9 lasts only while the press is
                    // held.
                    ProgramHost.Call(fillB, "CChamber_MouseUp", fillB, Tap());
                    Assert.Equal(0, host.WB.getUtData(21, 7));

                    // Box A choosing B2, the product now in Chamber1, is what activates chamberA.
                    boxA.SelectedIndex = 1;                     // A chooses the product chamber 1 holds
                    Assert.Equal("B2", host.WB.Product_Chosen_A);
                    Assert.Equal(1, host.WB.getUtData(21, 6));
                    Assert.True(chamberA.getAktiv());
                    ProgramHost.Call(chamberA, "CChamber_MouseDown", chamberA, Tap());
                    Assert.Equal(4, host.WB.getUtData(21, 8));
                });
            }

            // At start the stored choice comes back to its box, the chambers and the chamber text,
            // also when the box before it (type A) has no stored choice.
            ProgramHost.WriteFiles(xml, null, false);
            // Stores an empty A choice, O3 as the B choice and O3 in Chamber1, for the second host
            // to read at start.
            File.WriteAllText(Path.Combine(ProgramHost.ExeDir, "Values.xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><Root><Chamber123><Product_Chosen_A></Product_Chosen_A>"
                + "<Product_Chosen_B>O3</Product_Chosen_B><Chamber1>O3</Chamber1></Chamber123></Root>");
            using (ProgramHost host = ProgramHost.Start(xml, null, true))
            {
                host.Invoke(() =>
                {
                    Windows w = host.WB.P.getWindow(16);
                    // The empty stored A choice leaves box 1 with no selection, so its text is "".
                    Assert.Equal("", w.getComboBox(1).Text);
                    // Stored code O3 is option index 2, shown as its message "Oats".
                    Assert.Equal("Oats", w.getComboBox(2).Text);
                    Assert.True(w.getChamber(1).getAktiv());
                    Assert.Equal("O3", w.getChamber(2).getProduct());
                    // Chamber A holds O3 but is inactive because box A has no restored choice.
                    Assert.False(w.getChamber(2).getAktiv());
                    Assert.Equal("O3", w.getChamberText(1).Text);
                });
            }
        }

        [Fact]
        public void SetTimeShowsClockWithOrWithoutSecondsAndTapOpensSetDateTime()
        {
            // Clock 1 shows seconds (VisaSekunder Yes) at font size 14; clock 2 omits them and has
            // no FontSize.
            string xml = Layout(Win(17,
                "<SetTime><STNr>1</STNr><Name>Clock</Name><X>10</X><Y>70</Y><Width>200</Width><Height>40</Height><FontSize>14</FontSize><VisaSekunder>Yes</VisaSekunder></SetTime>"
                + "<SetTime><STNr>2</STNr><Name>Short</Name><X>10</X><Y>120</Y><Width>200</Width><Height>40</Height><VisaSekunder>No</VisaSekunder></SetTime>"));
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                SetTime withSec = host.Invoke(() => host.WB.P.getWindow(17).getSetTime(1));
                SetTime noSec = host.Invoke(() => host.WB.P.getWindow(17).getSetTime(2));
                // The label starts empty; waiting for text means the clock has ticked at least
                // once.
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => Shown(withSec, "cText1") != ""), 2000));
                host.Invoke(() =>
                {
                    string now = DateTime.Now.ToString("HH:mm");
                    Assert.Matches(@"^\d\d:\d\d:\d\d$", Shown(withSec, "cText1"));
                    Assert.Matches(@"^\d\d:\d\d$", Shown(noSec, "cText1"));
                    // Only the two-digit hour is compared with the current time.
                    Assert.StartsWith(Shown(noSec, "cText1").Substring(0, 2), now);
                    Assert.Null(host.WB.SetTimeForm);
                    // A tap on the clock label creates host.WB.SetTimeForm as a visible
                    // SetDateTime, and the test closes it afterwards.
                    ProgramHost.Call(withSec, "cText1_MouseDown", null, Tap());
                    Assert.IsType<SetDateTime>(host.WB.SetTimeForm);
                    Assert.True(host.WB.SetTimeForm.Visible);
                    host.WB.SetTimeForm.Close();
                });
            }
        }

        [Fact]
        public void IntervalLogWritesActiveRowsEachIntervalUntilMaxLogTimeAndTogglesOnTap()
        {
            // The file is deleted first so the line counts below cover only this test's runs.
            string file = Path.Combine(ProgramHost.ExeDir, "test_interval.xls");
            if (File.Exists(file)) File.Delete(file);
            // Log 1 writes every 100 ms for at most 1 s and lets the user change both values. Only
            // rows 1 and 3 are active (node 20 port 1, node 21 port 3). Log 2 is not user
            // controlled and asks for a 50 ms interval.
            string xml = Layout(Win(17,
                "<IntervalLog><Nr>1</Nr><StartImage>log_start.png</StartImage><StopImage>log_stop.png</StopImage>"
                + "<Interval>100</Interval><MaxLogTime>1</MaxLogTime><Filename>test_interval.xls</Filename>"
                + "<UserControlled>-1</UserControlled><GenerateFilename>0</GenerateFilename>"
                + "<Log><Row1><Aktiv>-1</Aktiv><ID>20</ID><Port>1</Port><Comment>A</Comment></Row1>"
                + "<Row2><Aktiv>0</Aktiv><ID>20</ID><Port>2</Port><Comment>B</Comment></Row2>"
                + "<Row3><Aktiv>-1</Aktiv><ID>21</ID><Port>3</Port><Comment>C</Comment></Row3></Log>"
                + "<X>10</X><Y>70</Y><Width>200</Width><Height>160</Height></IntervalLog>"
                + "<IntervalLog><Nr>2</Nr><Interval>50</Interval><MaxLogTime>5</MaxLogTime><Filename>other.xls</Filename>"
                + "<UserControlled>0</UserControlled><X>220</X><Y>70</Y><Width>200</Width><Height>160</Height></IntervalLog>"));
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                CIntervalLog log = host.Invoke(() => host.WB.P.getWindow(17).getIntervalLog(1));
                CIntervalLog fixedLog = host.Invoke(() => host.WB.P.getWindow(17).getIntervalLog(2));
                PictureBox pic = (PictureBox)ProgramHost.Field(log, "pictureBox1");
                Image startImg = (Image)ProgramHost.Field(log, "cStartImage");
                host.Invoke(() =>
                {
                    host.WB.P.ShowWindow(17);
                    // The configured name resolves into the executable's directory; slashes are
                    // normalised so either separator compares equal.
                    Assert.Equal(file.Replace('/', '\\'), log.Filename.Replace('/', '\\'));
                    Assert.Same(startImg, pic.Image);
                    // Values are set before the start, so every logged row holds 7 and 9.
                    host.WB.setInData(20, 1, 7);
                    host.WB.setInData(21, 3, 9);
                    ProgramHost.Call(log, "pictureBox1_Click", pic, EventArgs.Empty);
                    Assert.True((bool)ProgramHost.Field(log, "running"));
                    Assert.Same(ProgramHost.Field(log, "cStopImage"), pic.Image);
                });
                // MaxLogTime 1 s ends the run by itself.
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => !(bool)ProgramHost.Field(log, "running")), 4000), "log did not stop");
                string[] lines = File.ReadAllLines(file);
                // The three header lines hold an empty first cell, then one cell per active row:
                // ID, port and comment. Inactive row 2 is left out.
                Assert.Equal("\tID20\tID21", lines[0]);
                Assert.Equal("\tPort1\tPort3", lines[1]);
                Assert.Equal("\tA\tC", lines[2]);
                // One second at 100 ms gives about 10 rows; 5 to 11 allows for timer delay.
                Assert.InRange(lines.Length - 3, 5, 11);        // one row each 100 ms for 1 s
                for (int i = 3; i < lines.Length; i++)
                {
                    string[] cells = lines[i].Split('\t');
                    Assert.Equal(3, cells.Length);
                    // The first cell is a timestamp. Everything before its last ':' must parse and
                    // lie within 30 s of now.
                    Assert.True(DateTime.Now - DateTime.Parse(cells[0].Substring(0, cells[0].LastIndexOf(':'))) < TimeSpan.FromSeconds(30));
                    Assert.Equal("7", cells[1]);
                    Assert.Equal("9", cells[2]);
                }
                host.Invoke(() =>
                {
                    Assert.Same(startImg, pic.Image);
                    // A second tap pair starts and stops at once; the new block is appended.
                    ProgramHost.Call(log, "pictureBox1_Click", pic, EventArgs.Empty);
                    ProgramHost.Call(log, "pictureBox1_Click", pic, EventArgs.Empty);
                    Assert.False((bool)ProgramHost.Field(log, "running"));
                    // UserControlled shows the interval and time fields; the interval never goes below 100 ms.
                    NumericUpDown interval = (NumericUpDown)ProgramHost.Field(log, "IntervalUpDown");
                    NumericUpDown maxTime = (NumericUpDown)ProgramHost.Field(log, "MaxLogTimeUpDown");
                    Assert.True(interval.Visible);
                    Assert.True(((Control)ProgramHost.Field(log, "panel3")).Visible);
                    // Changing the field updates both the Inteval property and LogTimer.Interval.
                    interval.Value = 250;
                    Assert.Equal(250, log.Inteval);
                    Assert.Equal(250, ((System.Windows.Forms.Timer)ProgramHost.Field(log, "LogTimer")).Interval);
                    // 20 ms is raised to the 100 ms floor on the timer.
                    interval.Value = 20;
                    Assert.Equal(100, ((System.Windows.Forms.Timer)ProgramHost.Field(log, "LogTimer")).Interval);
                    maxTime.Value = 7;
                    Assert.Equal(7, log.MaxLogTime);
                    Assert.False(((Control)ProgramHost.Field(fixedLog, "IntervalUpDown")).Visible);
                    // The 50 ms from the layout is also raised to 100, so the floor applies to
                    // configured intervals as well.
                    Assert.Equal(100, ((System.Windows.Forms.Timer)ProgramHost.Field(fixedLog, "LogTimer")).Interval);
                });
                // The second run added only its three header lines and no data rows, because it
                // stopped before the first tick.
                Assert.Equal(lines.Length + 3, File.ReadAllLines(file).Length);
            }
        }
    }
}
