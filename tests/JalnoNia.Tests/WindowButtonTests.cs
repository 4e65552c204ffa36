/*
 * Drives a program built from an XML layout that the tests write: buttons are pressed by calling
 * their protected mouse handlers through reflection, node inputs are fed with setInData followed
 * by one input-poll call, and outputs are read back with getUtData. Small builders produce the XML
 * for buttons, output targets, LED statements, windows and alarm windows, and one shared Layout
 * holds most of them. Work on controls runs on the form's thread through host.Invoke. Presses that
 * open a modal dialog are sent with BeginInvoke, so the test thread can find the dialog in
 * Application.OpenForms and answer it. Filter and timer behaviour is checked by polling with
 * WaitFor or by sleeping past the configured time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// Windows, buttons and alarm windows, pressed through the buttons' own mouse
    /// handlers on windows built from a layout the test writes.
    /// </summary>
    public class WindowButtonTests
    {
        /// <summary>
        /// Lays buttons out four to a row, 110 px apart, in rows 50 px apart. For example, nr 6
        /// gives (6-1)%4 = 1 and so X = 120, and (6-1)/4 = 1 and so Y = 60. The extra XML goes in
        /// before the position elements.
        /// </summary>
        private static string Btn(int nr, string type, string extra = "")
        {
            return "<Btn><BtnNr>" + nr + "</BtnNr><BtnName>B" + nr + "</BtnName><Type>" + type + "</Type>" +
                   "<Img>btn.png</Img><Img2>btn_on.png</Img2><Text>B" + nr + "</Text>" + extra +
                   "<X>" + (10 + 110 * ((nr - 1) % 4)) + "</X><Y>" + (10 + 50 * ((nr - 1) / 4)) + "</Y><Width>100</Width><Height>40</Height></Btn>";
        }

        /// <summary>
        /// The press test shows the meaning of these fields: Out(1, 1, 5) on a B_CLICK button puts
        /// 5 on node 1, port 1 while it is held.
        /// </summary>
        private static string Out(int id, int port, int value)
        {
            return "<NedtrycktID>" + id + "</NedtrycktID><NedtrycktPort>" + port + "</NedtrycktPort><NedtrycktValue>" + value + "</NedtrycktValue>";
        }

        /// <summary>
        /// One LED row. In the LED test, AND rows form a group, and an OR row with node 0 starts
        /// the next group.
        /// </summary>
        private static string Stmt(string cond, int id, int port, string op, int value)
        {
            return "<Statement><Condition>" + cond + "</Condition><ID>" + id + "</ID><Port>" + port + "</Port><Operand>" + op + "</Operand><Value>" + value + "</Value></Statement>";
        }

        /// <summary>
        /// The blue channel takes the window id, so windows with different ids below 256 get
        /// different back colours.
        /// </summary>
        private static string Win(int id, string inner)
        {
            return "<Window><WinID>" + id + "</WinID><WinName>W" + id + "</WinName><BackColor><r>200</r><g>200</g><b>" + id + "</b></BackColor>" + inner + "</Window>";
        }

        /// <summary>
        /// Alarm window on node larmId and the given port, compared with trigg against value. Its
        /// button 1 is a B_BACK, which the back test clicks to send the window away.
        /// </summary>
        private static string Alarm(int id, int larmId, int port, string trigg, int value, string extra = "")
        {
            return Win(id, "<LarmID>" + larmId + "</LarmID><LarmPort>" + port + "</LarmPort><TriggVal>" + trigg + "</TriggVal><LarmValue>" + value + "</LarmValue>" +
                           "<LarmSound>larm.wav</LarmSound>" + extra + Btn(1, "B_BACK"));
        }

        /// <summary>
        /// Window 1 holds sixteen buttons. Window 2 asks for password 1234. Window 100 is empty.
        /// Windows 20 to 25 are alarm windows on nodes 5 and 6. The tests treat a flag written as
        /// -1 as on and 0 as off, for example Default_on, usePassword and useLarmTimer.
        /// </summary>
        private static readonly string Layout =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><Project><ProjectName>T</ProjectName><Startsida>1</Startsida>" +
            Win(1,
                Btn(1, "B_LINK", "<Link>2</Link>") +
                Btn(2, "B_LINK", "<Link>100</Link>") +
                Btn(3, "B_CLICK", Out(1, 1, 5)) +
                Btn(4, "B_FEEDBACK", "<Group>Ingen</Group>" + Out(1, 2, 1)) +
                Btn(5, "B_FEEDBACK", "<Group>Grupp1</Group>" + Out(1, 3, 1)) +
                Btn(6, "B_FEEDBACK", "<Group>Grupp1</Group>" + Out(1, 4, 1)) +
                Btn(7, "B_LED", Stmt("AND", 2, 1, "GREATER_THEN", 0) + Stmt("AND", 2, 2, "EQUALS", 1) + Stmt("OR", 0, 0, "EQUALS", 0) + Stmt("AND", 2, 3, "LESS_THEN", 3)) +
                Btn(8, "B_LED", Stmt("AND", 3, 1, "NOT_EQUAL_TO", 0) + "<FilterTimeMS>400</FilterTimeMS>") +
                Btn(9, "B_FEEDBACK", "<Group>Grupp2</Group>" + Out(4, 1, 7) + "<Default_on>-1</Default_on>") +
                Btn(10, "B_ANALYSE") +
                Btn(11, "B_PDF", "<PDFPath>open.sh</PDFPath>") +
                Btn(12, "B_PDF", "<PDFPath>missing.pdf</PDFPath>") +
                Btn(13, "B_SETTINGS") +
                Btn(14, "B_EXIT", "<ExitTimerInterval>400</ExitTimerInterval>") +
                Btn(15, "B_LINK", "<Link>20</Link>") +
                Btn(16, "B_LED", Stmt("AND", 2, 4, "EQUALS", 1) + Stmt("OR", 0, 0, "EQUALS", 0))) +
            Win(2, "<usePassword>-1</usePassword><Password>1234</Password>" + Btn(1, "B_BACK")) +
            Win(100, "") +
            Alarm(20, 5, 1, "GREATER_THEN", 100, "<useLarmTimer>-1</useLarmTimer><LarmIntervall>1</LarmIntervall>") +
            Alarm(21, 5, 2, "EQUALS", 7, "<useLarmTimer>0</useLarmTimer>") +
            Alarm(22, 5, 3, "LESS_THEN", 3, "<useLarmTimer>0</useLarmTimer>") +
            Alarm(23, 5, 4, "NOT_EQUAL_TO", 4, "<useLarmTimer>0</useLarmTimer>") +
            Alarm(24, 6, 1, "GREATER_THEN", 0, "<useLarmTimer>0</useLarmTimer><LarmFilterTime>400</LarmFilterTime>") +
            Alarm(25, 6, 2, "EQUALS", 1, "<useLarmTimer>0</useLarmTimer><AutomaticHide>-1</AutomaticHide><AutomaticHideTime>1</AutomaticHideTime>") +
            "</Project>";

        /// <summary>
        /// Every caller runs this inside host.Invoke, because it reads controls that belong to the
        /// form's thread.
        /// </summary>
        private static Buttons B(ProgramHost host, int nr, int win = 1)
        {
            return host.WB.P.getWindow(win).getBtn(nr);
        }

        /// <summary>
        /// Left button, one click, at (5,5) inside the 100x40 button.
        /// </summary>
        private static void Down(Buttons b) { ProgramHost.Call(b, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)); }
        private static void Up(Buttons b) { ProgramHost.Call(b, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)); }
        /// <summary>
        /// Goes only through the mouse handlers, not OnClick, so it is a tap of zero length.
        /// </summary>
        private static void Press(Buttons b) { Down(b); Up(b); }

        /// <summary>
        /// The tests count a button as on when its Image is the same object as its Bild2 field, and
        /// as off when it is Bild1.
        /// </summary>
        private static object Img(Buttons b, string field) { return ProgramHost.Field(b, field); }

        /// <summary>Window n is the visible window lying above every other window.</summary>
        private static bool OnTop(ProgramHost host, int n)
        {
            // A lower child index means nearer the front, so any other window in front of w fails
            // the check. Ids 1 to 100 cover every window in the layouts, and ids that getWindow
            // does not know return null and are skipped.
            return host.Invoke(() =>
            {
                Windows w = host.WB.P.getWindow(n);
                if (!w.Visible) return false;
                for (int i = 1; i <= 100; i++)
                {
                    Windows o = host.WB.P.getWindow(i);
                    if (o != null && o != w && host.Form.Controls.GetChildIndex(o) < host.Form.Controls.GetChildIndex(w)) return false;
                }
                return true;
            });
        }

        /// <summary>
        /// Polls for up to 10 s and returns null if no form matched, which is why every caller
        /// asserts NotNull.
        /// </summary>
        private static Form WaitForForm(Func<Form, bool> match)
        {
            Form found = null;
            ProgramHost.WaitFor(() =>
            {
                foreach (Form f in Application.OpenForms) if (match(f)) { found = f; return true; }
                return false;
            }, 10000);
            return found;
        }

        /// <summary>Presses a B_LINK whose window asks for a password and answers the dialog.</summary>
        private static void LinkWithPassword(ProgramHost host, Buttons link, string password, bool ok, bool expectWrong)
        {
            // BeginInvoke and not Invoke: the press opens a modal password dialog, and Invoke
            // would block the test thread until someone answered it.
            IAsyncResult press = host.Form.BeginInvoke(new Action(() => Press(link)));
            Form dialog = WaitForForm(f => f is ControlPasswordForm);
            Assert.NotNull(dialog);
            dialog.Invoke(new Action(() =>
            {
                ((ControlPasswordForm)dialog).PasswordText.Text = password;
                ((Button)ProgramHost.Field(dialog, ok ? "OkBtn" : "CancelBtn")).PerformClick();
            }));
            // A wrong password opens a message box that has its own modal loop, and the press
            // cannot return until that box is closed.
            if (expectWrong)
            {
                Form box = WaitForForm(f => f.Text == "Wrong password");
                Assert.NotNull(box);
                box.Invoke(new Action(() => box.Close()));
            }
            // Only after the dialogs are answered does the queued press finish, so waiting here
            // keeps any later check from running while the press is still going.
            Assert.True(press.AsyncWaitHandle.WaitOne(10000), "the press did not return");
        }

        /// <summary>
        /// The all-false array of 25 is passed to the input-changed handler, as the link's poll
        /// would, so buttons and alarms look at the new value.
        /// </summary>
        private static void SetIn(ProgramHost host, byte id, byte port, byte value)
        {
            host.Invoke(() =>
            {
                host.WB.setInData(id, port, value);
                host.WB.COM.OnInDataChanged(new bool[25]);
            });
        }

        /// <summary>The link goes online (its thread and watchdog stopped first by Stop, so no timeout overrides it).</summary>
        private static void GoOnline(ProgramHost host)
        {
            // Runs on the form's thread, and the status is asserted afterwards from the test
            // thread.
            host.Invoke(() =>
            {
                host.WB.COM.Stop();
                host.WB.COM.OnOnline(EventArgs.Empty);
            });
            Assert.Equal(E_ComStatus.E_Online, host.WB.COM.ComStatus);
        }

        /// <summary>Alarms check after the window's filter time (the timer's 100 ms when unset).</summary>
        private static void ComesOnTop(ProgramHost host, int n, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            // Polls for up to 3 s, long enough for the 400 ms filter windows and the 1 s alarm
            // repeat.
            Assert.True(ProgramHost.WaitFor(() => OnTop(host, n), 3000), "window " + n + " did not come on top (line " + line + "), link " + host.WB.COM.ComStatus);
        }

        /// <summary>
        /// 600 ms is longer than every filter time in Layout and the timer's 100 ms, so a popup
        /// that was going to come would already be on top.
        /// </summary>
        private static void StaysBelow(ProgramHost host, int n)
        {
            System.Threading.Thread.Sleep(600);
            Assert.False(OnTop(host, n), "window " + n + " came on top");
        }

        [Fact]
        public void LinkOpensWindowAskingForPasswordFirst()
        {
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                // Button 1 links to window 2, which has usePassword set.
                Buttons link = host.Invoke(() => B(host, 1));
                LinkWithPassword(host, link, "", false, false);      // Cancel does nothing
                Assert.True(OnTop(host, 1));
                LinkWithPassword(host, link, "999", true, true);     // wrong: message, stays
                Assert.True(OnTop(host, 1));
                LinkWithPassword(host, link, "1234", true, false);   // right: opens
                Assert.True(OnTop(host, 2));
                // Window 100, the last one, opens as well.
                host.Invoke(() => Press(B(host, 2)));
                // The press ran to its end inside Invoke, so the window is already on top and
                // needs no waiting.
                Assert.True(OnTop(host, 100));
            }
        }

        [Fact]
        public void BackSendsWindowBackAndRearmsItsAlarm_ExitPanelNeedsHold()
        {
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                // Alarms only pop up while the link is online.
                GoOnline(host);
                // 150 is above the 100 that window 20 triggers on.
                SetIn(host, 5, 1, 150);
                ComesOnTop(host, 20);
                // Window 20's button 1 is its B_BACK, clicked here through OnClick.
                host.Invoke(() => ProgramHost.Call(B(host, 1, 20), "OnClick", EventArgs.Empty));
                Assert.False(OnTop(host, 20));
                // Window 20 has useLarmTimer set, so sending it back leaves its repeat timer
                // running.
                Assert.True(host.Invoke(() => ((Timer)ProgramHost.Field(host.WB.P.getWindow(20), "LarmTimer")).Enabled));
                // LarmIntervall 1 s: the alarm still holds, so the window comes back.
                Assert.True(ProgramHost.WaitFor(() => OnTop(host, 20), 3000));
                SetIn(host, 5, 1, 0);                                 // the alarm clears, no more repeats

                // Button 14 is the B_EXIT with ExitTimerInterval 400.
                Buttons exit = host.Invoke(() => B(host, 14));
                // Child index 0 is the front, so this is true once Form1Panel has been brought in
                // front of every window.
                Func<bool> panelOnTop = () => host.Invoke(() => host.Form.Controls.GetChildIndex(host.Form.Form1Panel) == 0);
                host.Invoke(() => Press(exit));                       // a tap is not enough
                // 700 ms is well past the 400 ms interval, so a tap that was going to count would
                // have done so by now.
                System.Threading.Thread.Sleep(700);
                Assert.False(panelOnTop());
                host.Invoke(() => Down(exit));                        // held past 400 ms
                Assert.True(ProgramHost.WaitFor(panelOnTop, 3000));
                // Releases the button so that it is not left held when the host is disposed.
                host.Invoke(() => Up(exit));
            }
        }

        [Fact]
        public void ClickSendsValueWhileHeldAndZeroOnRelease()
        {
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                host.Invoke(() =>
                {
                    Buttons click = B(host, 3);
                    Down(click);
                    // The value is out as soon as the button goes down, before any release, and
                    // node 1 is marked active.
                    Assert.Equal(5, host.WB.getUtData(1, 1));
                    Assert.True(host.WB.getAktivaUt(1));
                    Up(click);
                    Assert.Equal(0, host.WB.getUtData(1, 1));
                });
            }
        }

        [Fact]
        public void FeedbackLatchesAndGroupActsAsRadio_IngenDoesNotLatch()
        {
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                host.Invoke(() =>
                {
                    // Button 4 is in group Ingen, buttons 5 and 6 share Grupp1, and button 9 is
                    // alone in Grupp2.
                    Buttons single = B(host, 4), a = B(host, 5), b = B(host, 6), latched = B(host, 9);
                    // Default_on pressed the Grupp2 button while loading.
                    Assert.Same(Img(latched, "Bild2"), latched.Image);
                    Assert.Equal(7, host.WB.getUtData(4, 1));

                    // Unlike B_CLICK, the output stays at 1 after the mouse-up.
                    Press(a);
                    Assert.Same(Img(a, "Bild2"), a.Image);
                    Assert.Equal(1, host.WB.getUtData(1, 3));
                    Press(b);                                      // releases a
                    Assert.Same(Img(a, "Bild1"), a.Image);
                    Assert.Equal(0, host.WB.getUtData(1, 3));
                    Assert.Same(Img(b, "Bild2"), b.Image);
                    Assert.Equal(1, host.WB.getUtData(1, 4));
                    Assert.Same(Img(latched, "Bild2"), latched.Image); // other group untouched
                    Press(b);                                      // the chosen one stays chosen
                    Assert.Same(Img(b, "Bild2"), b.Image);
                    Assert.Equal(1, host.WB.getUtData(1, 4));

                    // A B_FEEDBACK in group Ingen acts like a click: its output goes back to 0 on
                    // release and it shows Bild1.
                    Down(single);
                    Assert.Equal(1, host.WB.getUtData(1, 2));
                    Up(single);
                    Assert.Equal(0, host.WB.getUtData(1, 2));
                    Assert.Same(Img(single, "Bild1"), single.Image);
                });
            }
        }

        [Fact]
        public void LedFollowsItsStatementsAndFilterTime()
        {
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                // Button 7 has two AND groups split by an OR row. Button 16 has one AND row
                // followed by a closing OR row.
                Buttons led = host.Invoke(() => B(host, 7)), closingOr = host.Invoke(() => B(host, 16));
                // The image is compared on the form's thread, because the button's fields belong
                // to it.
                Func<Buttons, bool> on = x => host.Invoke(() => x.Image == Img(x, "Bild2"));
                SetIn(host, 2, 3, 5);                       // second group: 5 < 3 fails
                Assert.False(on(led));
                Assert.False(on(closingOr));                // its one group fails; the closing OR adds none
                SetIn(host, 2, 4, 1);
                Assert.True(on(closingOr));
                SetIn(host, 2, 1, 1);                       // first group: only one of two rows
                Assert.False(on(led));
                SetIn(host, 2, 2, 1);                       // both rows of the first group
                Assert.True(on(led));
                SetIn(host, 2, 1, 0);
                Assert.False(on(led));
                SetIn(host, 2, 3, 2);                       // the OR group alone
                Assert.True(on(led));

                // Button 8 lights when node 3, port 1 is not 0, but only after its 400 ms
                // FilterTimeMS.
                Buttons filtered = host.Invoke(() => B(host, 8));
                SetIn(host, 3, 1, 1);
                Assert.False(on(filtered));                 // not before FilterTimeMS
                // WaitFor polls for up to 2 s, which covers the 400 ms filter.
                Assert.True(ProgramHost.WaitFor(() => on(filtered), 2000));
                SetIn(host, 3, 1, 0);
                Assert.False(on(filtered));
                SetIn(host, 3, 1, 1);                       // a blip shorter than the filter
                SetIn(host, 3, 1, 0);
                // 800 ms is twice the filter time, so a blip that was going to light the LED would
                // have done so.
                System.Threading.Thread.Sleep(800);
                Assert.False(on(filtered));
            }
        }

        [Fact]
        public void AnalyseShowsNodeValues_PdfHandsExistingDocumentToProcessStart()
        {
            // Button 11's PDFPath names this script. The script writes its own path ($0) to the
            // marker file, which proves it was run and shows which path it was given.
            string doc = Path.Combine(ProgramHost.ExeDir, "open.sh");
            string marker = Path.Combine(ProgramHost.ExeDir, "opened.txt");
            File.WriteAllText(doc, "#!/bin/sh\necho \"$0\" > '" + marker + "'\n");
            // The script is made executable so that it can be started directly on a Unix host.
            Process.Start("chmod", "+x '" + doc + "'").WaitForExit();
            // A marker left over from an earlier run would make the missing-document check pass
            // for the wrong reason.
            if (File.Exists(marker)) File.Delete(marker);
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                // Button 10 is the B_ANALYSE, which opens Analys_fonster.
                host.Invoke(() => Press(B(host, 10)));
                Assert.True(host.Invoke(() => host.WB.Analys_fonster != null && host.WB.Analys_fonster.Visible));
                SetIn(host, 3, 2, 42);
                host.Invoke(() =>
                {
                    ListView list = (ListView)ProgramHost.Field(host.WB.Analys_fonster, "valueList");
                    Assert.Equal("42", list.Items[2].SubItems[2].Text);   // ID 3, port 2
                });

                host.Invoke(() => Press(B(host, 12)));      // missing document: nothing started
                // Gives a started process time to write the marker before the check that none was
                // started.
                System.Threading.Thread.Sleep(500);
                Assert.False(File.Exists(marker));
                host.Invoke(() => Press(B(host, 11)));
                Assert.True(ProgramHost.WaitFor(() => File.Exists(marker), 5000));
                // $0 is the path the script was started with, so the document's full path under
                // ExeDir was the one handed on.
                Assert.Equal(doc, File.ReadAllText(marker).Trim());
            }
            // Removed only after the host is disposed, so the program cannot still be running the
            // script.
            File.Delete(doc);
            File.Delete(marker);
        }

        [Fact]
        public void SettingsChangeTheLinkAndAreWrittenAtExit()
        {
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                host.Invoke(() =>
                {
                    // Button 13 is the B_SETTINGS that opens host.WB.Setting.
                    Press(B(host, 13));
                    Settings s = host.WB.Setting;
                    Assert.True(s.Visible);
                    TextBox port = (TextBox)ProgramHost.Field(s, "ComPortText");
                    // The port box starts out filled with the link's current port name.
                    Assert.Equal(host.WB.COM.PortName, port.Text);
                    port.Text = "COM9";
                    ((TextBox)ProgramHost.Field(s, "BaudText")).Text = "abc";
                });
                // A Baud that can't be read is told and rejects the whole OK.
                Settings form = host.WB.Setting;
                // BeginInvoke, because OK opens a modal message box that would block an Invoke
                // until it was answered.
                IAsyncResult ok = host.Form.BeginInvoke((Action)(() => ((Button)ProgramHost.Field(form, "OkBtn")).PerformClick()));
                Form box = null;
                // The message box is told apart from the settings form by reference, since both
                // are titled Settings.
                Assert.True(ProgramHost.WaitFor(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Text == "Settings" && f.Visible)) != null, 10000));
                // Dismissed with its first button.
                box.Invoke((Action)(() => box.Controls.OfType<Button>().First().PerformClick()));
                // The box's own message loop must have ended before exit runs: an exit run inside
                // it would end only that loop.
                Assert.True(ok.AsyncWaitHandle.WaitOne(10000));
                host.Invoke(() =>
                {
                    Settings s = host.WB.Setting;
                    // The rejected OK left the port at COM1, so the COM9 typed before it was not
                    // applied.
                    Assert.Equal("COM1", host.WB.COM.PortName);
                    // The settings form stays open for a second try.
                    Assert.True(s.Visible);
                    ((TextBox)ProgramHost.Field(s, "ComPortText")).Text = "COM7";
                    ((TextBox)ProgramHost.Field(s, "BaudText")).Text = "38400";
                    ((Button)ProgramHost.Field(s, "OkBtn")).PerformClick();
                    // A valid Baud lets the OK go through: the link takes COM7 and the form
                    // closes.
                    Assert.Equal("COM7", host.WB.COM.PortName);
                    Assert.False(s.Visible);
                });
                // The form's exit handler is called through reflection, as a click on its exit
                // button would.
                host.Invoke(() => ProgramHost.Call(host.Form, "ExitBtn_Click", host.Form, EventArgs.Empty));
                // Up to 20 s for the program to shut down and write its settings.
                Assert.True(ProgramHost.WaitFor(() => host.Exited, 20000));
            }
            // Ini.xml is read after the host is disposed, once the exit has written it.
            string ini = File.ReadAllText(Path.Combine(ProgramHost.ExeDir, "Ini.xml"));
            Assert.True(ini.Contains(">COM7</ComPort>"), ini);
        }

        [Fact]
        public void AlarmWindowPopsUpOnEachConditionOnlyOnlineAndOnRisingEdge()
        {
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                // Ports 3 and 4 are set to values outside their alarms first: 10 is not below 3,
                // and 4 is equal to 4. Only the port under test can then trip an alarm.
                SetIn(host, 5, 3, 10);
                SetIn(host, 5, 4, 4);
                SetIn(host, 5, 2, 7);                       // link not online: no alarm
                StaysBelow(host, 21);
                GoOnline(host);
                SetIn(host, 5, 2, 7);
                ComesOnTop(host, 21);                       // EQUALS 7
                // Window 1 is brought back to the front, so that a new popup of window 21 can be
                // seen.
                host.Invoke(() => host.WB.P.ShowWindow(1));
                SetIn(host, 5, 2, 7);                       // still in alarm: no new popup
                StaysBelow(host, 21);
                SetIn(host, 5, 2, 6);                       // clears
                StaysBelow(host, 21);
                SetIn(host, 5, 2, 7);                       // rises again
                ComesOnTop(host, 21);

                // 100 is not greater than 100, so there is no alarm at the limit itself.
                SetIn(host, 5, 1, 100);                     // GREATER_THEN 100
                StaysBelow(host, 20);
                SetIn(host, 5, 1, 101);
                ComesOnTop(host, 20);
                // Window 20 has useLarmTimer set, so its repeat timer starts when it pops up.
                Assert.True(host.Invoke(() => ((Timer)ProgramHost.Field(host.WB.P.getWindow(20), "LarmTimer")).Enabled));
                SetIn(host, 5, 3, 3);                       // LESS_THEN 3
                StaysBelow(host, 22);
                SetIn(host, 5, 3, 2);
                ComesOnTop(host, 22);
                // 5 is not equal to 4, so window 23 pops up as soon as the value changes.
                SetIn(host, 5, 4, 5);                       // NOT_EQUAL_TO 4
                ComesOnTop(host, 23);
            }
        }

        [Fact]
        public void AlarmWaitsForFilterTimeAndHidesItselfAutomatically()
        {
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                GoOnline(host);
                // Window 24 waits 400 ms before its alarm counts.
                SetIn(host, 6, 1, 1);                       // filter 400 ms
                // 150 ms stays well inside the 400 ms filter.
                System.Threading.Thread.Sleep(150);
                SetIn(host, 6, 1, 0);                       // dropped before the filter ran out
                StaysBelow(host, 24);
                SetIn(host, 6, 1, 1);
                // Checked right after the value rises, before the filter has run out.
                Assert.False(OnTop(host, 24));
                ComesOnTop(host, 24);

                // Window 25 has AutomaticHide set, with a time of 1 s.
                SetIn(host, 6, 2, 1);                       // AutomaticHideTime 1 s
                ComesOnTop(host, 25);
                // Polls for up to 3 s for window 25 to hide itself.
                Assert.True(ProgramHost.WaitFor(() => !host.Invoke(() => host.WB.P.getWindow(25).Visible), 3000));
            }
        }

        [Fact]
        public void LockedWindowsShowLockedFormAndChangeNothing()
        {
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                host.Invoke(() =>
                {
                    // While locked, a press shows lockedForm instead of setting the output.
                    host.WB.P.Locked = true;
                    Down(B(host, 3));
                    Assert.Equal(0, host.WB.getUtData(1, 1));
                    Assert.True(host.WB.lockedForm != null && host.WB.lockedForm.Visible);
                    Up(B(host, 3));
                    Press(B(host, 2));                      // links stay usable
                });
                // The link press ran inside the Invoke above, so window 100 is already on top.
                Assert.True(OnTop(host, 100));
                host.Invoke(() =>
                {
                    // The form is closed and the field set to null, so that the unlocked press can
                    // be shown to open no new locked form.
                    host.WB.lockedForm.Close();
                    host.WB.lockedForm = null;
                    host.WB.P.Locked = false;
                    Down(B(host, 3));
                    Assert.Equal(5, host.WB.getUtData(1, 1));
                    // An unlocked press sets the output and shows no locked form.
                    Assert.Null(host.WB.lockedForm);
                    Up(B(host, 3));
                });
            }
        }

        [Fact]
        public void ValdatorRunsRampInToItsEndAndAutoOffStopsItMidway()
        {
            // AUTO IN (24) and AUTO OFF (20) are console button codes on node 1 port 1.
            string layout = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Project><ProjectName>T</ProjectName><Startsida>1</Startsida>" +
                Win(1, Btn(1, "B_CLICK", Out(1, 1, 24)) + Btn(2, "B_CLICK", Out(1, 1, 20)) +
                       "<ValdatorAutoSettings><VALDATORNr>1</VALDATORNr></ValdatorAutoSettings>") + "</Project>";
            using (ProgramHost host = ProgramHost.Start(layout))
            {
                // Called from the test thread both directly and inside WaitFor.
                Func<byte, byte, byte> ut = (id, port) => host.WB.getUtData(id, port);
                // Held over one run of the link's input poll (called here, as SetIn does).
                Action<int> press = nr => host.Invoke(() =>
                {
                    // The output code is held over one call to the input handler, then released
                    // with another call, so the Valdator sees both the code and the 0 that
                    // follows.
                    Down(B(host, nr));
                    host.WB.COM.OnInDataChanged(new bool[25]);
                    Up(B(host, nr));
                    host.WB.COM.OnInDataChanged(new bool[25]);
                });
                SetIn(host, 21, 3, 20);                     // implement RAMP
                SetIn(host, 2, 2, 1);                       // ramp in for 1 s
                press(1);
                Assert.Equal(2, ut(5, 1));                  // step code: RAMP in
                // Step 1 raises the ramp and waits for the top position.
                Assert.True(ProgramHost.WaitFor(() => ut(5, 2) == 1 && ut(5, 4) == 1 && ut(6, 5) == 1, 2000));
                // The ramp reports its top position on node 19, port 5.
                SetIn(host, 19, 5, 1);
                Assert.True(ProgramHost.WaitFor(() => ut(5, 2) == 2 && ut(6, 2) == 1, 4000));   // after the 2 s filter
                Assert.Equal(0, ut(5, 4));
                // Once the last step has run, all the step outputs are back at 0 within 3 s.
                Assert.True(ProgramHost.WaitFor(() => ut(5, 1) == 0 && ut(5, 2) == 0 && ut(6, 2) == 0, 3000));
                // Nodes 5 and 6 stay marked active after the run.
                Assert.True(host.WB.getAktivaUt(5) && host.WB.getAktivaUt(6));

                // The top signal is cleared, so that the new run waits at step 1 again.
                SetIn(host, 19, 5, 0);
                press(1);
                Assert.True(ProgramHost.WaitFor(() => ut(5, 2) == 1 && ut(5, 4) == 1, 2000));
                // AUTO OFF is pressed while step 1 is waiting for the top position.
                press(2);
                // The stop takes effect at once: the step code and the ramp outputs are already 0
                // when the press returns.
                Assert.Equal(0, ut(5, 1));
                Assert.Equal(0, ut(5, 2));
                Assert.Equal(0, ut(5, 4));
                SetIn(host, 19, 5, 1);                      // the stopped sequence does not go on
                // 2600 ms is longer than the 2 s filter that moved the first run to step 2.
                System.Threading.Thread.Sleep(2600);
                Assert.Equal(0, ut(6, 2));
                Assert.Equal(0, ut(5, 1));

                // Ramp XL started with the ramp already at the top ends at step 1.
                SetIn(host, 21, 3, 160);
                // Node 19, port 5 is still 1, so the ramp is already at the top when this run
                // starts.
                press(1);
                // Gives the run 500 ms to go through step 1.
                System.Threading.Thread.Sleep(500);
                // The step code and the ramp output are both 0 again after the wait.
                Assert.Equal(0, ut(5, 1));
                Assert.Equal(0, ut(5, 4));
            }
        }
    }
}
