using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// Jobs 9-15 of issue 6: counters, run-time clocks, the non-visual counter and regulator,
    /// products and chambers, the clock and the interval log, each built by LoadWindows from a
    /// layout the test writes and driven through node values the way the link threads set them.
    /// </summary>
    public class CounterControlTests
    {
        private static string Layout(string windows)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><Project><ProjectName>Counters test</ProjectName><Startsida>1</Startsida>"
                + "<Window><WinID>1</WinID><WinName>Start</WinName></Window>" + windows
                + "<Window><WinID>18</WinID><WinName>Count alarm</WinName></Window>"
                + "<Window><WinID>19</WinID><WinName>Time alarm</WinName></Window></Project>";
        }

        private static string Win(int id, string body)
        {
            return "<Window><WinID>" + id + "</WinID><WinName>W" + id + "</WinName>" + body + "</Window>";
        }

        /// <summary>Sets node values and raises the input event as the GUI timer does with new data.</summary>
        private static void Feed(ProgramHost host, byte id, params byte[] portValues)
        {
            for (int i = 0; i + 1 < portValues.Length; i += 2) host.WB.setInData(id, portValues[i], portValues[i + 1]);
            bool[] flags = new bool[25];
            flags[id - 1] = true;
            host.WB.COM.OnInDataChanged(flags);
        }

        private static int Z(ProgramHost host, int win)
        {
            return host.Form.Controls.GetChildIndex(host.WB.P.getWindow(win));
        }

        private static string Shown(object control, string label)
        {
            return ((Label)ProgramHost.Field(control, label)).Text;
        }

        private static MouseEventArgs Tap()
        {
            return new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
        }

        // Job 9
        [Fact]
        public void ValueCountResetCountsRisingEdgesByStepAndResetsAndOpensAlarmPage()
        {
            string xml = Layout(Win(15,
                "<ValueCountReset><VCRNr>1</VCRNr><Reset>-1</Reset><Text>Pulses</Text><ResetValue>3</ResetValue><Step>2</Step>"
                + "<Img>reset.png</Img><IndataID>20</IndataID><IndataPort>1</IndataPort><TriggValue>5</TriggValue>"
                + "<TriggValueLarmSida>6</TriggValueLarmSida><ReuccuringLarm>-1</ReuccuringLarm><LarmIntervall>1</LarmIntervall>"
                + "<LarmSida>18</LarmSida><X>10</X><Y>70</Y><Width>300</Width><Height>40</Height></ValueCountReset>"));
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                CValueCountReset vcr = host.Invoke(() => host.WB.P.getWindow(15).getVCR(1));
                Assert.NotNull(vcr);
                host.Invoke(() =>
                {
                    host.WB.P.ShowWindow(15);
                    Assert.Same(host.WB.P.getWindow(15), vcr.Parent);
                    Assert.Equal("Pulses", vcr.Text);
                    Feed(host, 20, 1, 4);           // below TriggValue: no count
                    Assert.Equal(0, vcr.Antal);
                    Feed(host, 20, 1, 5);           // rising edge: +Step
                    Assert.Equal(2, vcr.Antal);
                    Feed(host, 20, 1, 9);           // still high: counted once
                    Assert.Equal(2, vcr.Antal);
                    Feed(host, 20, 1, 0);
                    Feed(host, 20, 1, 5);
                    Assert.Equal(4, vcr.Antal);
                    Assert.True(Z(host, 15) < Z(host, 18), "alarm page opened below the trigger level");
                    Feed(host, 20, 1, 0);
                    Feed(host, 20, 1, 5);           // 6 reaches TriggValueLarmSida
                    Assert.Equal(6, vcr.Antal);
                    Assert.Equal("6", Shown(vcr, "cText2"));
                    Assert.True(Z(host, 18) < Z(host, 15), "alarm page not opened");
                    host.WB.P.ShowWindow(15);       // operator leaves the alarm page
                });
                // ReuccuringLarm brings it back every LarmIntervall seconds while above the level.
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => Z(host, 18) < Z(host, 15)), 3000), "alarm page not shown again");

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
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => vcr.Antal == 3), 3500), "hold did not reset");
                host.Invoke(() =>
                {
                    ProgramHost.Call(vcr, "cResetImg_MouseUp", img, Tap());
                    Assert.Equal(3, vcr.Antal);     // the release after a reset does not subtract
                    Assert.Equal("3", Shown(vcr, "cText2"));
                });
            }
        }

        // Job 10
        [Fact]
        public void ValueTextTimeRunsWhileInputAtTriggerCountsUpOrDownResetsAndOpensAlarmPage()
        {
            string xml = Layout(Win(15,
                "<ValueTextTime><VTTNr>1</VTTNr><Reset>-1</Reset><Text>Up</Text><StartTid>2</StartTid><IncCount>-1</IncCount>"
                + "<Img>reset.png</Img><IndataID>20</IndataID><IndataPort>2</IndataPort><TriggValue>3</TriggValue>"
                + "<TriggvalueTimmar>0</TriggvalueTimmar><TriggvalueMinuter>0</TriggvalueMinuter><TriggvalueSekunder>1</TriggvalueSekunder>"
                + "<Larmsida>19</Larmsida><X>10</X><Y>70</Y><Width>300</Width><Height>40</Height></ValueTextTime>"
                + "<ValueTextTime><VTTNr>2</VTTNr><Reset>-1</Reset><Text>Down</Text><StartTid>1</StartTid><IncCount>0</IncCount>"
                + "<IndataID>20</IndataID><IndataPort>2</IndataPort><TriggValue>3</TriggValue>"
                + "<X>10</X><Y>120</Y><Width>300</Width><Height>40</Height></ValueTextTime>"));
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                CValueTextTime up = host.Invoke(() => host.WB.P.getWindow(15).getVTT(1));
                CValueTextTime down = host.Invoke(() => host.WB.P.getWindow(15).getVTT(2));
                host.Invoke(() =>
                {
                    host.WB.P.ShowWindow(15);
                    Assert.Equal("0:0:0", Shown(up, "cText2"));
                    // Reset loads StartTid hours.
                    ProgramHost.Call(down, "cResetImg_Click", null, EventArgs.Empty);
                    Assert.Equal("1:0:0", Shown(down, "cText2"));
                    Feed(host, 20, 2, 2);           // below TriggValue: not running
                    Assert.False(((System.Windows.Forms.Timer)ProgramHost.Field(up, "SekundTimer")).Enabled);
                    Feed(host, 20, 2, 3);           // at TriggValue: runs
                    Assert.True(((System.Windows.Forms.Timer)ProgramHost.Field(up, "SekundTimer")).Enabled);
                });
                Assert.True(ProgramHost.WaitFor(() => host.Invoke(() => up.TotalTidTicks >= TimeSpan.TicksPerSecond), 3000), "run time not counted");
                host.Invoke(() =>
                {
                    Assert.Equal("0:0:1", Shown(up, "cText2"));
                    Assert.True(down.TotalTidTicks < TimeSpan.TicksPerHour, "count-down did not count down");
                    Assert.StartsWith("0:59:5", Shown(down, "cText2"));
                    // Sekunder trigger reached: Larmsida opened.
                    Assert.True(Z(host, 19) < Z(host, 15), "alarm page not opened");
                    Feed(host, 20, 2, 0);           // input low: stops
                    Assert.False(((System.Windows.Forms.Timer)ProgramHost.Field(up, "SekundTimer")).Enabled);
                    ProgramHost.Call(up, "cResetImg_Click", null, EventArgs.Empty);
                    Assert.Equal("2:0:0", Shown(up, "cText2"));
                });
            }
        }
    }
}
