/*
 * Starts the real program in a ProgramHost and checks device services through files and streams
 * that the native libraries beside the exe read or write. A status file drives charger detection,
 * and a result file records the clock the program asks to set. A private SoundPlayer's location
 * shows that the button sound started, and redirected stderr captures the backlight duty cycle.
 * Each test starts and disposes its own host, and clears the status, clock and stderr files before
 * or after use so that the next start sees a known state.
 */
using System;
using System.IO;
using System.Media;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// Device services through the coredll stand-in (libcoredll.so beside the exe) and the ALSA
    /// null sink: charger detection, setting the clock, a button sound; the backlight through the
    /// utilities stand-in (libutilities.so).
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// The test writes "0" or "1" here to unplug or plug the charger, and the program notices
        /// the change while it runs, as the waits below show.
        /// </summary>
        private static readonly string AcLineFile = Path.Combine(ProgramHost.ExeDir, "ACLineStatus.txt");

        [Fact]
        public void ChargerChangeRaisesComEventsOnTheGuiThread()
        {
            // Written before the start so that the first reading sees the charger out, whatever an
            // earlier run left in the file.
            File.WriteAllText(AcLineFile, "0");
            try
            {
                using (ProgramHost host = ProgramHost.Start())
                {
                    string connectedOn = null, disconnectedOn = null;
                    host.WB.COM.ChargerConnected += (s, e) => connectedOn = Thread.CurrentThread.Name;
                    host.WB.COM.ChargerDisconnected += (s, e) => disconnectedOn = Thread.CurrentThread.Name;
                    // Gives the program time to read the unchanged status, so a disconnect event
                    // here would mean an event was raised without a change.
                    Thread.Sleep(1500);
                    // A steady "out" raises nothing.
                    Assert.Null(disconnectedOn);
                    Assert.False(host.WB.COM.isChargerConnected);

                    File.WriteAllText(AcLineFile, "1");
                    Assert.True(ProgramHost.WaitFor(() => connectedOn != null, 5000), "no ChargerConnected");
                    // The handlers record the current thread's name, so "Main" shows that the
                    // event ran on the GUI thread.
                    Assert.Equal("Main", connectedOn);
                    Assert.True(host.WB.COM.isChargerConnected);

                    File.WriteAllText(AcLineFile, "0");
                    Assert.True(ProgramHost.WaitFor(() => disconnectedOn != null, 5000), "no ChargerDisconnected");
                    Assert.Equal("Main", disconnectedOn);
                    Assert.False(host.WB.COM.isChargerConnected);
                }
            }
            finally
            {
                // Deleted even when an assert fails, so that later starts do not read a stale
                // status.
                File.Delete(AcLineFile);
            }
        }

        [Fact]
        public void TappingTheClockAndOkSetsTheChosenTime()
        {
            // SetLocalTime writes the requested time here, and the year check at the end shows the
            // process clock is not changed. Deleting the file first means the read below can only
            // see this test's call.
            string told = Path.Combine(ProgramHost.ExeDir, "SetLocalTime.txt");
            if (File.Exists(told)) File.Delete(told);
            using (ProgramHost host = ProgramHost.Start())
            {
                // The window, the clock control and the dialog are forms, so they are touched on
                // the GUI thread.
                host.Invoke(() =>
                {
                    host.WB.P.ShowWindow(23);
                    SetTime clock = host.WB.P.getWindow(23).getSetTime(1);
                    // Calls the private mouse-down handler directly with a left click at (5,5),
                    // which shows the shared SetDateTime dialog held in host.WB.SetTimeForm.
                    ProgramHost.Call(clock, "cText1_MouseDown", ProgramHost.Field(clock, "cText1"), new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    SetDateTime dialog = host.WB.SetTimeForm;
                    Assert.True(dialog.Visible);
                    ((DateTimePicker)ProgramHost.Field(dialog, "DatePicker")).Value = new DateTime(2031, 2, 3, 23, 59, 59);
                    ((DateTimePicker)ProgramHost.Field(dialog, "TimePicker")).Value = new DateTime(2000, 1, 1, 4, 5, 6);
                    // OK joins the two pickers. The date picker's own 23:59:59 is dropped, so the
                    // recorded value takes 2031-02-03 from one picker and 04:05:06 from the other.
                    ProgramHost.Call(dialog, "OkBtn_Click", dialog, EventArgs.Empty);
                    Assert.False(dialog.Visible);
                });
                // Date from the date picker, time of day from the time picker.
                Assert.Equal("2031-02-03 04:05:06.000", File.ReadAllText(told).Trim());
                Assert.NotEqual(2031, DateTime.Now.Year);
            }
        }

        [Fact]
        public void ButtonSoundPlaysTheWavBesideTheExe()
        {
            using (ProgramHost host = ProgramHost.Start())
            {
                Buttons button = null;
                host.Invoke(() =>
                {
                    host.WB.P.ShowWindow(23);
                    button = host.WB.P.getWindow(23).getBtn(2);
                    // The layout's name is kept only because the file is found beside the exe.
                    Assert.Equal("silence.wav", button.SoundFile);
                    // The sound starts on another thread, so the check below polls the player
                    // instead of asserting at once.
                    button.MouseDownFunction(1);
                });
                // Reads the private static player by reflection, because its SoundLocation is the
                // only sign of which file was started.
                SoundPlayer player = (SoundPlayer)typeof(WhiteBoard.Sound).GetField("SndPlayer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // Built the way the program builds the path, with AppPath, a backslash and the
                // name, so the comparison below is an exact string match.
                string wav = ProgramHost.Field(button, "AppPath") + "\\silence.wav";
                Assert.True(ProgramHost.WaitFor(() => player.SoundLocation == wav, 5000), "the sound was not started");
                host.Invoke(() => button.MouseUpFunction());
                // The same call the sound thread made: true when the file loads and the device plays it.
                Assert.True(WhiteBoard.Sound.Play(wav));
            }
        }

        /// <summary>
        /// These libc calls point descriptor 2 (stderr) at a file for one press and put it back
        /// afterwards.
        /// </summary>
        [DllImport("libc")] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int dup2(int fd, int fd2);
        [DllImport("libc")] private static extern int open(string path, int flags, int mode);
        [DllImport("libc")] private static extern int close(int fd);

        [Fact]
        public void BacklightPressSetsItsPercentAsTheDutyCycle()
        {
            string layout = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Project><ProjectName>T</ProjectName><Startsida>1</Startsida>" +
                "<Window><WinID>1</WinID><WinName>W1</WinName><BacklightBtn><BacklightBtnNr>1</BacklightBtnNr><BtnName>Dim</BtnName>" +
                "<Img>button.png</Img><BacklightPercent>30</BacklightPercent><X>10</X><Y>10</Y><Width>100</Width><Height>40</Height>" +
                "</BacklightBtn></Window></Project>";
            string told = Path.Combine(ProgramHost.ExeDir, "stderr.txt");
            using (ProgramHost host = ProgramHost.Start(layout))
            {
                // Invoke hands back the control found on the GUI thread, so the later calls can go
                // to it.
                CBacklightButton button = host.Invoke(() => host.WB.P.getWindow(1).getBackLightButtonBtn(1));
                MouseEventArgs at = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
                // The stand-in tells the duty cycle on stderr: the process's stderr goes to a file
                // for the press (O_WRONLY | O_CREAT | O_TRUNC, mode 0644).
                int saved = dup(2), file = open(told, 577, 420);
                // dup2 makes descriptor 2 refer to the file, and closing the extra descriptor
                // leaves the file open only through stderr.
                dup2(file, 2);
                close(file);
                try
                {
                    // Only the press is captured, because stderr is restored right after it.
                    host.Invoke(() => ProgramHost.Call(button, "OnMouseDown", at));
                }
                finally
                {
                    // Restored in finally so that a failing press does not leave the whole test
                    // process writing its stderr into the file.
                    dup2(saved, 2);
                    close(saved);
                }
                host.Invoke(() => ProgramHost.Call(button, "OnMouseUp", at));
                // The 30 is the layout's BacklightPercent, and with a period of 100 the duty cycle
                // equals the percent.
                Assert.Contains("utilities stand-in: PWM 1 duty cycle 30 of period 100", File.ReadAllText(told));
            }
            // Deleted only after the host is disposed.
            File.Delete(told);
        }
    }
}
