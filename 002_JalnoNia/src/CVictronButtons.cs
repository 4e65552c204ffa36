/*
 * Picture-box button that selects one E_VictronState on the shared WB.Victron object. A press sets
 * that object's state to ButtonType and plays a sound, but when Locked is set it shows a
 * LockedForm instead. Whenever WB.Victron reports a data change, the button shows Img2 if the
 * current state equals ButtonType and Img otherwise, using a blue-bordered copy of either image
 * while knapp_nedtryckt is set. Release clears the flag, stops the sound and swaps a bordered
 * image back to its plain one.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.IO;
using System.Reflection;


namespace JalnoNia
{
    #region VictronButtonsClass
    public class CVictronButtons : System.Windows.Forms.PictureBox
    {
        #region Variables
        /// <summary>
        /// Fallback sound, used when SoundFile does not name an existing file in the application
        /// directory.
        /// </summary>
        private const string FILE_NAME = @"\Windows\hwandsw.wav";
        private string cName;
        private E_VictronState cButtonType;
        private bool cLocked;
        private string cImg;
        private string cImg2;
        private string cSoundFile;
        /// <summary>
        /// Bild1 and Bild1_Marked come from Img, and Bild2 and Bild2_Marked from Img2; the marked
        /// copies carry the blue border shown while the button is held.
        /// </summary>
        private Bitmap Bild1;
        private Bitmap Bild2;
        private Bitmap Bild1_Marked;
        private Bitmap Bild2_Marked;
        private string AppPath;
        /// <summary>
        /// Set on press and cleared on release; it picks the marked or plain image when the state
        /// changes.
        /// </summary>
        private bool knapp_nedtryckt;
        private WhiteBoard WB;
        private Sound Snd;
        #endregion


        #region VictronButtons
        public CVictronButtons()
        {
            try
            {
                WB = WhiteBoard.GetInstance();
                Locked = false;
                // Images and sounds are looked up relative to the directory of the executing
                // assembly's first module.
                AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                WB.Victron.VictronDataChanged += new EventVictronDataChanged(Victron_VictronDataChanged);

                SizeMode = PictureBoxSizeMode.StretchImage;
                cName = "";
                cImg2 = "";
                Enabled = true;
                Snd = new Sound();

            }
            catch (Exception exc)
            {
                // The null check is needed because the exception may come from GetInstance itself,
                // before WB is assigned.
                if (WB != null)
                {
                    WB.NotifyAboutError("CVictronButtons.CVictronButtons", exc.Message);
                }
            }
        }
        /// <summary>
        /// Runs on each data change reported by WB.Victron and chooses among the four bitmaps;
        /// bitmaps not yet loaded are null, which leaves the box empty.
        /// </summary>
        private void Victron_VictronDataChanged()
        {
            if (WB.Victron.getState() == ButtonType) // Om CURRENT STATE är samma som knappens ID
            {
                if (knapp_nedtryckt)
                {
                    this.Image = Bild2_Marked;
                }
                else
                {
                    this.Image = Bild2;
                }
            }
            else
            {
                if (knapp_nedtryckt)
                {
                    this.Image = Bild1_Marked;
                }
                else
                {
                    this.Image = Bild1;
                }
            }
        }

        public bool Locked
        {
            set
            {
                cLocked = value;
            }
            get
            {
                return cLocked;
            }
        }

        public string BtnName
        {
            set
            {
                cName = value;
            }
            get
            {
                return cName;
            }
        }

        /// <summary>
        /// A missing file shows a message box and keeps the previous image and name. Unlike Img2, a
        /// loaded image is displayed at once.
        /// </summary>
        public string Img
        {
            set
            {
                try
                {
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        cImg = value;
                        Bild1 = new Bitmap(AppPath + "\\" + value);
                        this.Image = Bild1;

                        Bild1_Marked = (Bitmap)Bild1.Clone();

                        // The 8-pixel blue rectangle is drawn on the copy, so Bild1 itself stays
                        // unbordered.
                        Pen bgcolor = new Pen(Color.Blue, 8);        
                        Graphics g = Graphics.FromImage(Bild1_Marked);
                        g.DrawRectangle(bgcolor, 0, 0, Bild1_Marked.Width, Bild1_Marked.Height);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Can not find the image: " + value);
                    }
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("E_VictronState.Img", exc.Message);
                }
            }
            get
            {
                return cImg;
            }
        }

        /// <summary>
        /// Bild2 is not shown here; it appears only when Victron_VictronDataChanged finds that
        /// ButtonType is the current state.
        /// </summary>
        public string Img2
        {
            set
            {
                try
                {
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        cImg2 = value;
                        Bild2 = new Bitmap(AppPath + "\\" + value);
                        Bild2_Marked = (Bitmap)Bild2.Clone();

                        Pen bgcolor = new Pen(Color.Blue, 8);
                        Graphics g = Graphics.FromImage(Bild2_Marked);
                        g.DrawRectangle(bgcolor, 0, 0, Bild2_Marked.Width, Bild2_Marked.Height);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Can not find the image: " + value);
                    }
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("CVictronButtons.Img2", exc.Message);
                }
            }
            get
            {
                return cImg2;
            }
        }

        public E_VictronState ButtonType
        {
            set
            {
                try
                {
                    cButtonType = value;
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("CVictronButtons.ButtonType", exc.Message);
                }
            }
            get
            {
                return cButtonType;
            }
        }

        /// <summary>
        /// Unlike Img and Img2, a missing file gives no message box, and the name is stored as an
        /// empty string.
        /// </summary>
        public string SoundFile
        {
            set
            {
                try
                {
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        cSoundFile = value;
                    }
                    else
                        cSoundFile = "";
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("CVictronButtons.SoundFile", exc.Message);
                }
            }
            get
            {
                return cSoundFile;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                // Without a WB.Victron object the press is ignored.
                if (WB.Victron == null)
                {
                    return;
                }
                if (Locked == false)
                {

                    WB.Victron.setState(ButtonType);
                    // Only the flag is set here; the marked image appears when
                    // Victron_VictronDataChanged next runs.
                    knapp_nedtryckt = true;

                    // The configured sound is preferred, and FILE_NAME, an absolute path, is tried
                    // only when it is missing.
                    if (WB.FileExists(AppPath + "\\" + cSoundFile))
                    {
                        Snd.Play(AppPath + "\\" + cSoundFile);
                    }
                    else
                    {
                        if (WB.FileExists(FILE_NAME))
                        {
                            Snd.Play(FILE_NAME);
                        }
                    }
                }
                else
                {
                    // A locked button creates and shows a new LockedForm on each press and stores
                    // it in WB.lockedForm.
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                    WB.lockedForm.BringToFront();
                }
                // Thread.Sleep(0) gives up the rest of the time slice to other ready threads.
                Thread.Sleep(0);
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronButtons.OnMouseDown", exc.Message);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            MouseUpFunction();
            Thread.Sleep(0);
        }
        
        /// <summary>
        /// Image is compared by reference, so only a marked bitmap that is currently shown is
        /// replaced by its plain version; the watchdog is updated on every release.
        /// </summary>
        private void MouseUpFunction()
        {
            try
            {
                knapp_nedtryckt = false;

                Snd.Stop();

                if (Image == Bild1_Marked)
                {
                    Image = Bild1;
                }
                if (Image == Bild2_Marked)
                {
                    Image = Bild2;
                }
                this.Refresh();
                WB.updateWatchdog();

            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronButtons.OnMouseUp", exc.Message);
            }
        }

        /// <summary>
        /// Runs the same release steps as a mouse-up without a mouse event, so other code can clear
        /// a held button.
        /// </summary>
        public void releaseAllControlOnLeave()
        {
                MouseUpFunction();
        }
        #endregion

    }
    #endregion
}
