/*
 * Checks each kind of value control by starting the program on a one-window layout written for the
 * test. Node values are pushed in with Feed, then the test reads back the labels, sizes, pixels or
 * out-data the control produces. Feed runs on the UI thread and raises InDataChanged before Invoke
 * returns, so a control that updates on that event can be checked right away. Throttled, averaged
 * and timer-driven controls are polled with WaitFor instead. No card is started, so node values
 * come only from Feed or setInData. Controls are found in window 1's arrays by their number,
 * counted from 1.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// Value controls built by LoadWindows from a layout, fed through the
    /// WhiteBoard the way the link does it, and read back from what they show and send.
    /// </summary>
    public class ValueControlTests
    {
        /// <summary>One start page (window 1) holding the given control elements.</summary>
        static string Layout(string controls)
        {
            // Gives only ProjectName, Startsida 1 and window 1, which holds the controls passed
            // in, and leaves every other layout element out.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><Project><ProjectName>t</ProjectName><Startsida>1</Startsida>" +
                   "<Window><WinID>1</WinID><WinName>Start</WinName>" + controls + "</Window></Project>";
        }

        /// <summary>Sets a node value and raises InDataChanged as the GUI timer does for new data.</summary>
        static void Feed(ProgramHost host, byte id, byte port, byte v)
        {
            host.Invoke(() =>
            {
                host.WB.setInData(id, port, v);
                // nyIndataID is indexed from 0, so node 10 is slot 9.
                host.WB.COM.nyIndataID[id - 1] = true;
                host.WB.COM.NyIndataFinns = true;
                // Sets the per-node flag and NyIndataFinns, then raises the event, so handlers see
                // the same state they would after real new data.
                host.WB.COM.OnInDataChanged(host.WB.COM.nyIndataID);
            });
        }

        static object Ctl(ProgramHost host, string arrayField, int nr)
        {
            // Control numbers start at 1, so number 1 is array element 0.
            return ((Array)ProgramHost.Field(host.WB.P.getWindow(1), arrayField)).GetValue(nr - 1);
        }

        static string Text(ProgramHost host, object control, string label)
        {
            return host.Invoke(() => ((Label)ProgramHost.Field(control, label)).Text);
        }

        /// <summary>
        /// Maps bits 0 to 200 onto 0 to 1000, five per bit, so an input of 100 shows 500.
        /// </summary>
        const string Scaled = "<BitMin>0</BitMin><BitMax>200</BitMax><ValueMin>0</ValueMin><ValueMax>1000</ValueMax>";

        [Fact]
        public void ValueTextShowsScaledClampedAndAveragedInput()
        {
            string xml = Layout(
                "<ValueText><VTNr>1</VTNr><Text1>Speed</Text1><Text2>rpm</Text2>" + Scaled + "<IndataID>10</IndataID><IndataPort>1</IndataPort></ValueText>" +
                // Reversed limits: BitMin 200 -> ValueMin 0, BitMax 50 -> ValueMax 300.
                "<ValueText><VTNr>2</VTNr><BitMin>200</BitMin><BitMax>50</BitMax><ValueMin>0</ValueMin><ValueMax>300</ValueMax><IndataID>10</IndataID><IndataPort>2</IndataPort></ValueText>" +
                "<ValueText><VTNr>3</VTNr>" + Scaled + "<IndataID>10</IndataID><IndataPort>1</IndataPort><MeanValueOf>500</MeanValueOf></ValueText>" +
                "<ValueText><VTNr>4</VTNr>" + Scaled + "<IndataID>10</IndataID><IndataPort>1</IndataPort><ProhibitUpdateMs>1500</ProhibitUpdateMs></ValueText>" +
                // Averaged: bits 100..200 -> 0..100, and the reversed limits of VT 2.
                "<ValueText><VTNr>5</VTNr><BitMin>100</BitMin><BitMax>200</BitMax><ValueMin>0</ValueMin><ValueMax>100</ValueMax><IndataID>10</IndataID><IndataPort>3</IndataPort><MeanValueOf>500</MeanValueOf></ValueText>" +
                "<ValueText><VTNr>6</VTNr><BitMin>200</BitMin><BitMax>50</BitMax><ValueMin>0</ValueMin><ValueMax>300</ValueMax><IndataID>10</IndataID><IndataPort>2</IndataPort><MeanValueOf>500</MeanValueOf></ValueText>");
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                object vt1 = Ctl(host, "VT", 1), vt2 = Ctl(host, "VT", 2), vt3 = Ctl(host, "VT", 3), vt4 = Ctl(host, "VT", 4);
                Assert.Equal("Speed", Text(host, vt1, "cText1"));
                Assert.Equal("rpm", Text(host, vt1, "cText3"));
                Feed(host, 10, 1, 100);
                // 100 * 5 = 500 is shown at once, because VT 1 has neither throttle nor mean.
                Assert.Equal("500", Text(host, vt1, "cText2"));
                // Throttled: the new value waits for the next ProhibitUpdateMs tick.
                Assert.Equal("0", Text(host, vt4, "cText2"));
                // VT 4 is throttled to 1500 ms, so 4 s covers its next tick with room to spare.
                Assert.True(ProgramHost.WaitFor(() => Text(host, vt4, "cText2") == "500", 4000));
                // The mean of the last 5 samples (100 ms apart) settles on the input.
                Assert.True(ProgramHost.WaitFor(() => Text(host, vt3, "cText2") == "500", 3000));
                Feed(host, 10, 1, 250);
                // 250 is above BitMax 200 and clamps to ValueMax 1000.
                Assert.Equal("1000", Text(host, vt1, "cText2"));   // above BitMax: ValueMax
                Feed(host, 10, 2, 100);
                // VT 2's reversed limits give 300 / (200 - 50) = 2 per bit, counted down from 50.
                Assert.Equal("200", Text(host, vt2, "cText2"));    // 300 - 2 * (100 - 50)
                Feed(host, 10, 2, 10);
                Assert.Equal("300", Text(host, vt2, "cText2"));    // below BitMax clamps to it
                object vt5 = Ctl(host, "VT", 5), vt6 = Ctl(host, "VT", 6);
                Feed(host, 10, 3, 150);
                // For VT 5, (150 - 100) of a 100-bit span over 0 to 100 gives 50, reached once the
                // mean has filled with the new sample.
                Assert.True(ProgramHost.WaitFor(() => Text(host, vt5, "cText2") == "50", 3000));
                Feed(host, 10, 2, 100);
                // VT 6 has VT 2's reversed limits, so 100 averages to 200.
                Assert.True(ProgramHost.WaitFor(() => Text(host, vt6, "cText2") == "200", 3000));

                // A handler that fails once does not stop the screen's refresh: the full redraw
                // (about every 360 ms, offline too) shows a new input.
                bool thrown = false;
                // Throws only on its first call. The program raises InDataChanged by itself, so
                // WaitFor below waits for that first raise.
                EventInDataChanged once = ids => { if (!thrown) { thrown = true; throw new InvalidOperationException("once"); } };
                // The handler is added on the UI thread, where the event is raised.
                host.Invoke(() => host.WB.COM.InDataChanged += once);
                Assert.True(ProgramHost.WaitFor(() => thrown, 3000));
                // Only the whiteboard is changed here, with no flags and no event, so the 750 (150
                // * 5) can only come from the full redraw.
                host.Invoke(() => host.WB.setInData(10, 1, 150));
                Assert.True(ProgramHost.WaitFor(() => Text(host, vt1, "cText2") == "750", 3000));
            }
        }

        [Fact]
        public void ValueLabelAndLabelShowScaledValueAndStaticText()
        {
            string xml = Layout(
                "<ValueLabel><Nr>1</Nr><IndataID>10</IndataID><IndataPort>2</IndataPort><BitMin>0</BitMin><BitMax>255</BitMax><ValueMin>0</ValueMin><ValueMax>100</ValueMax><Alignment>Höger</Alignment></ValueLabel>" +
                // A MeanValueOf under 100 ms keeps no samples: the label shows the input itself.
                "<ValueLabel><Nr>2</Nr><IndataID>10</IndataID><IndataPort>2</IndataPort><BitMin>0</BitMin><BitMax>255</BitMax><ValueMin>0</ValueMin><ValueMax>100</ValueMax><MeanValueOf>50</MeanValueOf></ValueLabel>" +
                "<Label><LabelNr>1</LabelNr><Text>Hello</Text><FontSize>12</FontSize><BackColor><r>1</r><g>2</g><b>3</b></BackColor><FontColor><r>4</r><g>5</g><b>6</b></FontColor><Alignment>Centrerad</Alignment><X>5</X><Y>6</Y><Width>70</Width><Height>20</Height></Label>");
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                object vl = Ctl(host, "VL", 1);
                Feed(host, 10, 2, 51);
                // 51 of 0 to 255 maps to 51 * 100 / 255 = 20. VL 2 shows the same 20 without
                // averaging.
                Assert.Equal("20", Text(host, vl, "cText2"));
                Assert.Equal("20", Text(host, Ctl(host, "VL", 2), "cText2"));
                Feed(host, 10, 2, 255);
                // 255 is BitMax, so the label shows ValueMax 100.
                Assert.Equal("100", Text(host, vl, "cText2"));
                host.Invoke(() =>
                {
                    // Höger sets TopRight and Centrerad sets TopCenter.
                    Assert.Equal(ContentAlignment.TopRight, ((CValueLabel)vl).cText2.TextAlign);
                    Label l = (Label)Ctl(host, "Labels", 1);
                    Assert.Same(host.WB.P.getWindow(1), l.Parent);
                    Assert.Equal("Hello", l.Text);
                    Assert.Equal(12f, l.Font.Size);
                    // The label's colours are built from its r, g and b elements, and its bounds
                    // from X, Y, Width and Height.
                    Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), l.BackColor.ToArgb());
                    Assert.Equal(Color.FromArgb(4, 5, 6).ToArgb(), l.ForeColor.ToArgb());
                    Assert.Equal(ContentAlignment.TopCenter, l.TextAlign);
                    Assert.Equal(new Rectangle(5, 6, 70, 20), l.Bounds);
                });
            }
        }

        [Fact]
        public void MessageBoxShowsTheMessageAtTheInputPosition()
        {
            string xml = Layout("<MessageBox><Nr>1</Nr><IndataID>10</IndataID><IndataPort>3</IndataPort>" +
                                "<Messages><M>Stopped</M><M>Running</M><M>Alarm</M></Messages></MessageBox>");
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                CMessageBox mb = (CMessageBox)Ctl(host, "MessageBox", 1);
                Assert.Equal("Stopped", host.Invoke(() => mb.Text));
                // The input picks a message by its 0-based position in Messages, so 2 selects the
                // third message, Alarm, and 0 returns to the first.
                Feed(host, 10, 3, 2);
                Assert.Equal("Alarm", host.Invoke(() => mb.Text));
                Feed(host, 10, 3, 1);
                Assert.Equal("Running", host.Invoke(() => mb.Text));
                Feed(host, 10, 3, 0);
                Assert.Equal("Stopped", host.Invoke(() => mb.Text));
            }
        }

        [Fact]
        public void BarGraphLengthAndGaugeNeedleFollowInputGaugeShowsAlarmBackground()
        {
            string xml = Layout(
                "<BarGraph><Nr>1</Nr><IndataID>10</IndataID><IndataPort>4</IndataPort><BitMin>0</BitMin><BitMax>255</BitMax><IncreasDirection>RIGHT</IncreasDirection><X>10</X><Y>60</Y><Width>200</Width><Height>30</Height><Img>vc_bar.png</Img></BarGraph>" +
                "<BarGraph><Nr>2</Nr><IndataID>10</IndataID><IndataPort>4</IndataPort><BitMin>0</BitMin><BitMax>255</BitMax><IncreasDirection>UP</IncreasDirection><X>300</X><Y>100</Y><Width>30</Width><Height>200</Height><Img>vc_bar.png</Img></BarGraph>" +
                "<BarGraph><Nr>3</Nr><IndataID>10</IndataID><IndataPort>4</IndataPort><BitMin>0</BitMin><BitMax>200</BitMax><IncreasDirection>LEFT</IncreasDirection><X>10</X><Y>20</Y><Width>200</Width><Height>30</Height><Img>vc_bar.png</Img></BarGraph>" +
                "<Gauge><Nr>1</Nr><ID>10</ID><Port>5</Port><LarmID>10</LarmID><LarmPort>5</LarmPort><TriggVal>GREATER_THEN</TriggVal><LarmValue>200</LarmValue>" +
                "<Origo_X>75</Origo_X><Origo_Y>75</Origo_Y><RotationMedurs>-1</RotationMedurs><BitMin>0</BitMin><BitMax>255</BitMax><MinVinkel>225</MinVinkel><MaxVinkel>315</MaxVinkel>" +
                "<NeedleLength>60</NeedleLength><NeedleThickness>3</NeedleThickness><X>10</X><Y>100</Y><Width>150</Width><Height>150</Height></Gauge>");
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                CBarGraph right = (CBarGraph)Ctl(host, "BG", 1), up = (CBarGraph)Ctl(host, "BG", 2), left = (CBarGraph)Ctl(host, "BG", 3);
                Cgauge g = (Cgauge)Ctl(host, "Gauge", 1);
                // Under Mono a late X configure event of an earlier size can undo a new one; the
                // program's full redraw (about every 360 ms) sets it again, so the sizes are awaited.
                Func<Func<bool>, bool> shows = c => ProgramHost.WaitFor(() => host.Invoke(c), 2000);
                Feed(host, 10, 4, 128);
                // Up grows upward from the bottom edge at 300, left leftward from the right edge at 210.
                Assert.True(shows(() => right.Width == 100 && up.Height == 100 && up.Top == 200 && left.Width == 128 && left.Left == 82));
                Feed(host, 10, 4, 255);
                // 255 fills the right and up bars. Left clamps at its BitMax of 200 to the full
                // 200 px, starting from x 10.
                Assert.True(shows(() => right.Width == 200 && up.Top == 100 && left.Width == 200 && left.Left == 10));
                Feed(host, 10, 4, 0);
                // An input of 0 empties the right bar completely.
                Assert.True(shows(() => right.Width == 0));

                // Under Mono the gauge's own new Bitmap(AppPath + "\\" + name) fails (libgdiplus gets the
                // backslash path unmapped by MONO_IOMAP), so the
                // two backgrounds are handed to it here, loaded from the same placeholder files.
                host.Invoke(() =>
                {
                    // Background 1 is the normal one and background 2 the alarm one, as the corner
                    // pixel checks below show.
                    foreach (string f in new[] { "1", "2" })
                        typeof(Cgauge).GetField("c_background" + f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .SetValue(g, new PictureBox { Image = new Bitmap(Path.Combine(ProgramHost.ExeDir, "vc_gauge" + f + ".png")) });
                });
                // Reads a pixel of the gauge's composed background in its own coordinates, with
                // the centre at 75,75 from Origo_X and Origo_Y.
                Func<int, int, Color> px = (x, y) => host.Invoke(() => ((Bitmap)((PictureBox)ProgramHost.Field(g, "OnScreenBackground")).Image).GetPixel(x, y));
                Feed(host, 10, 5, 1);
                // 1 is under the alarm level of 200, so the corner shows background 1's white.
                Assert.Equal(Color.White.ToArgb(), px(2, 2).ToArgb());
                Feed(host, 10, 5, 0);
                Assert.Equal(Color.Black.ToArgb(), px(75 - 28, 75 + 28).ToArgb());   // MinVinkel: lower left
                Feed(host, 10, 5, 255);
                Assert.Equal(Color.FromArgb(255, 120, 120).ToArgb(), px(2, 2).ToArgb()); // 255 > LarmValue 200
                Assert.Equal(Color.Black.ToArgb(), px(75 + 28, 75 + 28).ToArgb());   // full sweep: lower right
                // At 255 the needle has left the lower-left position it had at 0.
                Assert.NotEqual(Color.Black.ToArgb(), px(75 - 28, 75 + 28).ToArgb());
                Feed(host, 10, 5, 200);
                Assert.Equal(Color.White.ToArgb(), px(2, 2).ToArgb());                 // not greater: normal
            }
        }

        [Fact]
        public void ValueTextImageStepsSendsAndRepeatsWhileHeldDecimalSendsStepCode()
        {
            string xml = Layout(
                "<ValueTextImage><VTNr>1</VTNr><Text2>%</Text2><BitMin>0</BitMin><BitMax>100</BitMax><ValueMin>0</ValueMin><ValueMax>100</ValueMax>" +
                "<NedtrycktID>11</NedtrycktID><NedtrycktPort>1</NedtrycktPort><BitStart>90</BitStart><Step>5</Step></ValueTextImage>" +
                "<ValueTextImage><VTNr>2</VTNr><ValueMin>5</ValueMin><ValueMax>30</ValueMax><NedtrycktID>11</NedtrycktID><NedtrycktPort>2</NedtrycktPort>" +
                "<StepID>11</StepID><StepPort>3</StepPort><Decimal>Ja</Decimal><DecimalStep>0.5</DecimalStep><Step>1</Step></ValueTextImage>");
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                CValueTextImg v = (CValueTextImg)Ctl(host, "VTImg", 1), d = (CValueTextImg)Ctl(host, "VTImg", 2);
                Assert.True(host.WB.getAktivaUt(11));
                // Node 11 is among the sent nodes, and VTImg 1's port starts at BitStart 90.
                Assert.Equal(90, host.WB.getUtData(11, 1));
                host.Invoke(() => ProgramHost.Call(v, "cInc_Click", v, EventArgs.Empty));
                // One click adds Step 5, both in the out-data and in the text.
                Assert.Equal(95, host.WB.getUtData(11, 1));
                Assert.Equal("95", Text(host, v, "cText2"));
                host.Invoke(() => { ProgramHost.Call(v, "cInc_Click", v, EventArgs.Empty); ProgramHost.Call(v, "cInc_Click", v, EventArgs.Empty); });
                // 95 + 5 = 100. The next click would give 105, so it is held at BitMax 100.
                Assert.Equal(100, host.WB.getUtData(11, 1));   // stops at BitMax
                host.Invoke(() => ProgramHost.Call(v, "cDec_MouseDown", v, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)));
                // While the button is held, the decrement repeats. Reaching 85 or less means at
                // least three steps of 5 from 100.
                Assert.True(ProgramHost.WaitFor(() => host.WB.getUtData(11, 1) <= 85, 3000));   // repeats while held
                host.Invoke(() => ProgramHost.Call(v, "cDec_MouseUp", v, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)));
                byte held = host.WB.getUtData(11, 1);
                System.Threading.Thread.Sleep(600);
                // No further step may land in the 600 ms after the release.
                Assert.Equal(held, host.WB.getUtData(11, 1));   // and stops on release

                // Decimal 0.5: step code 5, bit range 10..60 (x2), shown as value * 0.5.
                Assert.Equal(5, host.WB.getUtData(11, 3));
                // ValueMin 5 and ValueMax 30 at steps of 0.5 give bits 5 / 0.5 = 10 to 30 / 0.5 =
                // 60. The step code 5 on port 3 is what the panel sends for a 0.5 step.
                Assert.Equal(10, host.Invoke(() => d.BitMin));
                Assert.Equal(60, host.Invoke(() => d.BitMax));
                host.Invoke(() => ProgramHost.Call(d, "cInc_Click", d, EventArgs.Empty));
                Assert.Equal(11, host.WB.getUtData(11, 2));
                // One increment from 10 gives 11, shown as 11 * 0.5 = 5.5. The expected text is
                // formatted the same way, so it uses the current culture's decimal mark.
                Assert.Equal((11 * 0.5f).ToString(), Text(host, d, "cText2"));
            }
        }

        [Fact]
        public void RemoteValueTextStepsWhileItsRemoteInputMeetsTheCondition()
        {
            string xml = Layout(
                "<RemoteValueText><RVTNr>1</RVTNr><BitMin>0</BitMin><BitMax>100</BitMax><ValueMin>0</ValueMin><ValueMax>100</ValueMax>" +
                "<NedtrycktID>11</NedtrycktID><NedtrycktPort>4</NedtrycktPort><BitStart>50</BitStart><Step>1</Step><Overflow>0</Overflow>" +
                "<RemoteINC_ID>10</RemoteINC_ID><RemoteINC_Port>6</RemoteINC_Port><RemoteINC_TriggVal>EQUALS</RemoteINC_TriggVal><RemoteINC_TriggValue>1</RemoteINC_TriggValue>" +
                "<RemoteDEC_ID>10</RemoteDEC_ID><RemoteDEC_Port>7</RemoteDEC_Port><RemoteDEC_TriggVal>GREATER_THEN</RemoteDEC_TriggVal><RemoteDEC_TriggValue>5</RemoteDEC_TriggValue></RemoteValueText>");
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                // The port starts at BitStart 50 and is sent from the start.
                Assert.Equal(50, host.WB.getUtData(11, 4));
                Feed(host, 10, 6, 2);                       // not EQUALS 1: no stepping
                System.Threading.Thread.Sleep(500);
                Assert.Equal(50, host.WB.getUtData(11, 4));
                Feed(host, 10, 6, 1);
                // EQUALS 1 now holds, so the remote increment keeps stepping by 1. Reaching 53 or
                // more means at least three steps.
                Assert.True(ProgramHost.WaitFor(() => host.WB.getUtData(11, 4) >= 53, 3000));
                Feed(host, 10, 6, 0);
                // 0 ends the increment condition, so the value read here must then stay unchanged.
                byte up = host.WB.getUtData(11, 4);
                System.Threading.Thread.Sleep(500);
                Assert.Equal(up, host.WB.getUtData(11, 4));
                Feed(host, 10, 7, 5);                       // 5 is not GREATER_THEN 5
                System.Threading.Thread.Sleep(500);
                Assert.Equal(up, host.WB.getUtData(11, 4));
                Feed(host, 10, 7, 6);
                // 6 > 5 holds, so the remote decrement steps at least three times.
                Assert.True(ProgramHost.WaitFor(() => host.WB.getUtData(11, 4) <= up - 3, 3000));
            }
        }

        [Fact]
        public void JoyStickDragSendsXAndYReturnsToCenterFreeClickGatesBackground()
        {
            string xml = Layout(
                "<JoyStick><Nr>1</Nr><X_BitMin>0</X_BitMin><X_BitMax>150</X_BitMax><X_NedtrycktID>12</X_NedtrycktID><X_NedtrycktPort>1</X_NedtrycktPort>" +
                "<Y_BitMin>0</Y_BitMin><Y_BitMax>150</Y_BitMax><Y_NedtrycktID>12</Y_NedtrycktID><Y_NedtrycktPort>2</Y_NedtrycktPort>" +
                "<ReturnToCenter>-1</ReturnToCenter><FreeClick>-1</FreeClick><X>10</X><Y>10</Y><Width>150</Width><Height>150</Height></JoyStick>");
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                CJoyStick j = (CJoyStick)Ctl(host, "J", 1);
                // The loader starts both axes at half the span plus 0.5, rounded to even: 75.5 -> 76.
                Assert.Equal(76, host.WB.getUtData(12, 1));
                Assert.Equal(76, host.WB.getUtData(12, 2));
                // Calls the private background mouse handlers with a left-button event at x,y in
                // the joystick's own coordinates.
                Action<string, int, int> mouse = (h, x, y) => host.Invoke(() => ProgramHost.Call(j, h, j, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)));
                mouse("cBackground_MouseDown", 30, 10);
                mouse("cBackground_MouseMove", 120, 30);
                // X spans 0 to 150 over 150 px, so x 120 sends 120.
                Assert.Equal(120, host.WB.getUtData(12, 1));
                // y 30 is 30 px below the top, so Y = 150 - 30 = 120.
                Assert.Equal(120, host.WB.getUtData(12, 2));   // Y counts up toward the top
                mouse("cBackground_MouseMove", 500, -20);       // outside: clamped to the limits
                Assert.Equal(150, host.WB.getUtData(12, 1));
                Assert.Equal(150, host.WB.getUtData(12, 2));
                mouse("cBackground_MouseUp", 500, -20);
                // ReturnToCenter sets both axes to 150 / 2 = 75 on release, not to the loader's
                // 76.
                Assert.Equal(75, host.WB.getUtData(12, 1));
                Assert.Equal(75, host.WB.getUtData(12, 2));
                host.Invoke(() => j.FreeClick = false);
                mouse("cBackground_MouseMove", 10, 10);
                // With FreeClick off, this move leaves X at 75.
                Assert.Equal(75, host.WB.getUtData(12, 1));
            }
        }

        [Fact]
        public void ValueTextTimeModeSendsOneInsideTheNightIntervalAndZeroOutside()
        {
            // Counts minutes since midnight. m wraps any offset into 0 to 1439, so at now = 1,
            // m(now - 2) = 1439.
            int now = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
            Func<int, int> m = x => (x + 1440) % 1440;
            // VTTM nr sends on node 12 port 2 + nr, so VTTM 1 uses port 3 and VTTM 2 uses port 4.
            // Each Dec or Inc moves its time by Step, 10 minutes.
            Func<int, int, int, string> vttm = (nr, v1, v2) =>
                "<ValueTextTimeMode><VTTMNr>" + nr + "</VTTMNr><Value1>" + v1 + "</Value1><Value2>" + v2 + "</Value2><Step>10</Step>" +
                "<NedtrycktID>12</NedtrycktID><NedtrycktPort>" + (2 + nr) + "</NedtrycktPort></ValueTextTimeMode>";
            // 1: night from 2 min ago to 2 min ahead; 2: night from 2 to 12 min ahead.
            string xml = Layout(vttm(1, m(now - 2), m(now + 2)) + vttm(2, m(now + 2), m(now + 12)));
            // The 2-minute margins keep VTTM 1 inside its night and VTTM 2 outside it, even if the
            // clock moves on a minute during start.
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                CValueTextTimeMode t2 = (CValueTextTimeMode)Ctl(host, "VTTM", 2);
                Assert.Equal(1, host.WB.getUtData(12, 3));
                Assert.Equal(0, host.WB.getUtData(12, 4));
                // cText2 shows VTTM 2's start time as hh:mm.
                Assert.Equal(string.Format("{0:00}:{1:00}", m(now + 2) / 60, m(now + 2) % 60), Text(host, t2, "cText2"));
                // Moving the start back by one Step (10 min) takes now into the night; the mode timer sends it.
                host.Invoke(() => ProgramHost.Call(t2, "cDec1_Click", t2, EventArgs.Empty));
                // now + 2 - 10 = now - 8, so now falls inside the interval now - 8 to now + 12.
                Assert.Equal(m(now - 8), host.Invoke(() => t2.BitValue1));
                Assert.True(ProgramHost.WaitFor(() => host.WB.getUtData(12, 4) == 1, 3000));
            }
        }

        [Fact]
        public void DecimalStepCodesAndBitRangesFollowTheStepAndTheOrderOfTheElements()
        {
            // Each element sends its value on node 13 port nr and its step code on node 14 port
            // nr. With before empty, Decimal comes ahead of DecimalStep. When limits are given,
            // Decimal is added after DecimalStep by the Replace below.
            Func<int, string, string, string> vti = (nr, before, step) =>
                "<ValueTextImage><VTNr>" + nr + "</VTNr>" + before + "<ValueMin>2</ValueMin><ValueMax>10</ValueMax><NedtrycktID>13</NedtrycktID><NedtrycktPort>" + nr + "</NedtrycktPort>" +
                "<StepID>14</StepID><StepPort>" + nr + "</StepPort>" + (before == "" ? "<Decimal>Ja</Decimal>" : "") + "<DecimalStep>" + step + "</DecimalStep></ValueTextImage>";
            string xml = Layout(vti(1, "", "0.1") + vti(2, "", "0.2") + vti(3, "", "0.3") +
                                // DecimalStep before Decimal is ignored: plain steps over BitMin..BitMax.
                                vti(4, "<BitMin>0</BitMin><BitMax>50</BitMax>", "0.1").Replace("</DecimalStep>", "</DecimalStep><Decimal>Ja</Decimal>") +
                                "<RemoteValueText><RVTNr>1</RVTNr><BitMin>0</BitMin><BitMax>3</BitMax><ValueMin>0</ValueMin><ValueMax>3</ValueMax><NedtrycktID>13</NedtrycktID><NedtrycktPort>8</NedtrycktPort>" +
                                "<BitStart>3</BitStart><Step>1</Step><Overflow>-1</Overflow><RemoteINC_ID>10</RemoteINC_ID><RemoteINC_Port>8</RemoteINC_Port><RemoteINC_TriggVal>LESS_THEN</RemoteINC_TriggVal><RemoteINC_TriggValue>1</RemoteINC_TriggValue>" +
                                "<RemoteDEC_ID>0</RemoteDEC_ID><RemoteDEC_Port>0</RemoteDEC_Port><RemoteDEC_TriggValue>0</RemoteDEC_TriggValue></RemoteValueText>");
            using (ProgramHost host = ProgramHost.Start(xml))
            {
                Func<int, CValueTextImg> v = nr => (CValueTextImg)Ctl(host, "VTImg", nr);
                // DecimalStep 0.1 gives code 1, and ValueMin 2 to ValueMax 10 times 10 gives 20 to
                // 100.
                Assert.Equal(1, host.WB.getUtData(14, 1));
                Assert.Equal(new[] { 20, 100 }, host.Invoke(() => new[] { v(1).BitMin, v(1).BitMax }));   // x10
                // DecimalStep 0.2 gives code 2, and 2 to 10 times 5 gives 10 to 50.
                Assert.Equal(2, host.WB.getUtData(14, 2));
                Assert.Equal(new[] { 10, 50 }, host.Invoke(() => new[] { v(2).BitMin, v(2).BitMax }));    // x5
                Assert.Equal(0, host.WB.getUtData(14, 3));                                                // unknown step: no code
                Assert.Equal(0, host.Invoke(() => v(3).BitMax));                                         // and no range
                Assert.Equal(0, host.WB.getUtData(14, 4));
                Assert.Equal(new[] { 0, 50 }, host.Invoke(() => new[] { v(4).BitMin, v(4).BitMax }));
                host.Invoke(() => ProgramHost.Call(v(4), "cInc_Click", v(4), EventArgs.Empty));
                // VT 4 keeps its plain 0 to 50 range, and one click takes its value to 1.
                Assert.Equal(1, host.WB.getUtData(13, 4));

                // Overflow: a step past BitMax wraps to BitMin (the stepper's own tick, from BitMax).
                CRemoteValueTextImg rvt = (CRemoteValueTextImg)Ctl(host, "RVTImg", 1);
                // BitValue is set to BitMax 3 and one tick is run, so with Overflow -1 the step
                // wraps. Only < 3 is checked, because node 10 port 8 holds 0, which meets
                // LESS_THEN 1, so the click timer can go on stepping from there.
                host.Invoke(() =>
                {
                    rvt.BitValue = 3;
                    ProgramHost.Call(rvt, "ClickTimerINC_Tick", rvt, EventArgs.Empty);
                });
                Assert.True(host.WB.getUtData(13, 8) < 3);
            }
        }
    }
}
