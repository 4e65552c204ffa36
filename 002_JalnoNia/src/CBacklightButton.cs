/*
 * Image button that, when pressed and not locked, sets the display backlight to BacklightPercent
 * and gives feedback for the press. A press first sets the brightness levels through CIpaqHelper
 * and then programs a PWM channel. Only if those PWM calls throw does it write the level through
 * the adsxtern driver instead. It then swaps to a copy of the image with a blue border and plays a
 * sound; release stops the sound and restores the plain image. A locked button opens a LockedForm
 * held on the shared WhiteBoard instead, and the WhiteBoard watchdog is refreshed before and after
 * each press and release.
 */
namespace JalnoNia {
    using System;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using IpaqHelper;

    public class CBacklightButton : PictureBox {
        /// <summary>
        /// Sound played on press when no SoundFile under the application folder exists.
        /// </summary>
        private const string FILE_NAME = "\\Windows\\hwandsw.wav";
        private string cName;
        private bool cLocked;
        private string cImg;
        private string cSoundFile;
        /// <summary>
        /// Plain image and a copy of it with a drawn border; the shown image is swapped between
        /// them by reference on press and release.
        /// </summary>
        private Bitmap Bild1, Bild1_Marked;
        private string AppPath;
        private bool knapp_nedtryckt;
        private WhiteBoard WB;
        private Sound Snd;
        /// <summary>
        /// Level handed to both backlight paths, and divided by 5 for the CIpaqHelper brightness
        /// levels; it starts at 100.
        /// </summary>
        private byte cBacklightPercent;

        [DllImport("utilities.dll")]
        private static extern bool PWMSetDutyCycle(uint index, ref uint dutyCycle);
        [DllImport("utilities.dll")]
        private static extern bool PWMSetPeriod(uint index, ref uint period);
        [DllImport("adsxtern.dll")]
        private static extern Int16 adsXOpenDriver();
        [DllImport("adsxtern.dll")]
        private static extern Int16 adsXCloseDriver();
        [DllImport("adsxtern.dll")]
        private static extern Int16 adsXRead(ref T_ADSXTERN_DATA pData);
        [DllImport("adsxtern.dll")]
        private static extern Int16 adsXWrite(ref T_ADSXTERN_DATA pData);
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool SetCursorPos(int X, int Y);

        public CBacklightButton() {
            try {
                WB = WhiteBoard.GetInstance();
                this.Locked = false;
                // Image and sound names are resolved against the folder of the executing
                // assembly's first module.
                AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                this.SizeMode = PictureBoxSizeMode.StretchImage;
                cName = "";
                this.Enabled = true;
                cBacklightPercent = 100;
                Snd = new Sound();
            }
            catch (Exception exc) {
                // WB is checked because GetInstance itself may be what threw.
                if (WB != null) {
                    WB.NotifyAboutError("BacklightButton ", exc.Message);
                }
            }
        }

        public bool Locked {
            get {
                return cLocked;
            }
            set {
                cLocked = value;
            }
        }

        public string BtnName {
            get {
                return this.cName;
            }
            set {
                this.cName = value;
            }
        }

        public string Img {
            get {
                return this.cImg;
            }
            set {
                try {
                    // Nothing changes when the file is missing, so the previous image and bitmaps
                    // stay in place.
                    if (WB.FileExists(AppPath + "\\" + value)) {
                        cImg = value;
                        Bild1 = new Bitmap(AppPath + "\\" + value);
                        this.Image = Bild1;
                        // The border is drawn on a clone so the plain Bild1 stays untouched for
                        // the released state.
                        Bild1_Marked = (Bitmap)Bild1.Clone();
                        Pen redPen = new Pen(Color.Blue, 8);
                        Graphics g = Graphics.FromImage(Bild1_Marked);
                        g.DrawRectangle(redPen, 0, 0, Bild1_Marked.Width, Bild1_Marked.Height);
                    }
                    else {
                        MessageBox.Show("Can not find image: " + value);
                    }
                }
                catch (Exception exc) {
                    WB.NotifyAboutError("Button.Img", exc.Message);
                }
            }
        }

        public string SoundFile {
            get {
                return cSoundFile;
            }
            set {
                try {
                    // A missing file clears the name, so a press falls back to the system sound.
                    if (WB.FileExists(AppPath + "\\" + value)) {
                        cSoundFile = value;
                    }
                    else {
                        cSoundFile = "";
                    }
                }
                catch (Exception exc) {
                    WB.NotifyAboutError("BacklightButton.SoundFile", exc.Message);
                }
            }
        }

        public byte BacklightPercent {
            get {
                return this.cBacklightPercent;
            }
            set {
                cBacklightPercent = value;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            try {
                WB.updateWatchdog();
                if (!Locked) {
                    CIpaqHelper IpaqHelper;
                    try {
                        IpaqHelper = new CIpaqHelper();
                        // Integer division maps the percent onto a smaller scale, for example 100
                        // gives 20 and 37 gives 7.
                        IpaqHelper.setOnBatteryBrightnessLevel(this.BacklightPercent / 5);
                        IpaqHelper.setOnPowerBrightnessLevel(this.BacklightPercent / 5);
                    }
                    catch (Exception) {
                    }

                    // With a period of 100, the duty cycle equals the percent, so 60 drives
                    // channel 1 on for 60 of every 100 units.
                    uint value = this.BacklightPercent;
                    uint period = 100;
                    try {
                        PWMSetPeriod(1, ref period);
                        PWMSetDutyCycle(1, ref value);
                    } catch (Exception) {
                        Int16 returnValue = 0;
                        try {
                            returnValue = adsXOpenDriver();
                            if (returnValue != 0) {
                                MessageBox.Show("Backlight OpenDriver error: " + returnValue);
                            }
                        }
                        catch {
                            MessageBox.Show("Exception, Backlight OpenDriver error, returns " + returnValue);
                        }
                        // Reset so the message in the catch below does not show the open call's
                        // result.
                        returnValue = 0;
                        try {
                            T_ADSXTERN_DATA t;
                            t = new T_ADSXTERN_DATA();
                            t.ulCmdCode = 0x0B;
                            t.btLength = 0x01;
                            // The percent travels as the single payload byte, matching btLength of
                            // 1.
                            t.byte1 = this.BacklightPercent;

                            returnValue = adsXWrite(ref t);
                            if (returnValue != 0) {
                                MessageBox.Show("Backlight Write error " + returnValue);
                            }
                            // The driver opened above is closed after the write, whether or not
                            // it failed.
                            returnValue = adsXCloseDriver();
                        }
                        catch {
                            MessageBox.Show("Exception, Backlight Write error, returns " + returnValue);
                        }
                    }

                    knapp_nedtryckt = true;
                    // The swap happens only while the plain image is shown, so a repeated press
                    // keeps the marked image.
                    if (this.Image == Bild1) {
                        this.Image = Bild1_Marked;
                    }
                    this.Refresh();

                    // The button's own sound is preferred; the fixed file in the Windows folder is
                    // used only when that one is not found.
                    if (WB.FileExists(AppPath + "\\" + cSoundFile)) {
                        Snd.Play(AppPath + "\\" + cSoundFile);
                    }
                    else if (WB.FileExists(FILE_NAME)) {
                        Snd.Play(FILE_NAME);
                    }
                }
                else {
                    // A new LockedForm is created and stored on the WhiteBoard on every locked
                    // press.
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                    WB.lockedForm.BringToFront();
                }
                WB.updateWatchdog();
                // Sleep(0) gives up the rest of the thread's time slice after the handler's work.
                Thread.Sleep(0);
            }
            catch (Exception exc) {
                WB.NotifyAboutError("BacklightButton.OnMouseDown", exc.Message);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            this.MouseUpFunction();
            Thread.Sleep(0);
        }

        /// <summary>
        /// Shared by OnMouseUp and releaseAllControlOnLeave so both reset the button the same way.
        /// </summary>
        private void MouseUpFunction() {
            try {
                WB.updateWatchdog();
                knapp_nedtryckt = false;
                Snd.Stop();
                // The image is restored only if the marked copy is showing, so a release without a
                // press leaves the image as it is.
                if (this.Image == Bild1_Marked) {
                    this.Image = Bild1;
                }
                this.Refresh();
                WB.updateWatchdog();
            }
            catch (Exception exc) {
                WB.NotifyAboutError("BacklightButton.OnMouseUp", exc.Message);
            }
        }

        /// <summary>
        /// Lets outside code force the released state, stopping the sound and restoring the image,
        /// without a real mouse-up.
        /// </summary>
        public void releaseAllControlOnLeave() {
            MouseUpFunction();
        }
    }
}
