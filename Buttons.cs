/*
 * Implements a touch-panel button as a PictureBox that shows one of two images, sends a configured
 * ID, port and value through the WhiteBoard singleton when pressed, and switches images when
 * remote inputs change. Presses come in through OnMouseDown and OnMouseUp or the public
 * MouseDownFunction and MouseUpFunction. These set the data to send, add or remove a blue pressed
 * frame, and run the action for the button type: open a window, a PDF, the analysis or settings
 * form, or return to the main panel. FEEDBACK buttons in Ingen and LED buttons listen to
 * WB.COM.InDataChanged and test AND/OR condition rows against WB.getInData to choose Img or Img2,
 * optionally after a filter delay and with a notification sound. Buttons in a group other than
 * Ingen find their peers through the windows in WB.P and release them like radio buttons.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;

namespace JalnoNia
{
    public class Buttons : PictureBox
    {
        /// <summary>
        /// Constant path passed as the second argument to WB.PlaySound together with the click
        /// sound in MouseDownFunction.
        /// </summary>
        private const String FILE_NAME = "\\Windows\\hwandsw.wav";

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool SetCursorPos(int X, int Y);

        private string cName;
        private BtnType cT;
        private bool cLocked;
        private GroupType cGroup;
        private string cImg;
        private string cImg2;
        private Label cKnappText;
        private bool cVisaText;
        private string cSoundFile;
        private string cNotificationSound;
        private bool cLoopNotification;
        private int cLoopNotificationInterval;
        /// <summary>
        /// Window number opened by a LINK button. The constructor sets -1, and MouseDownFunction
        /// only acts on values from 1 to 101.
        /// </summary>
        private int cLink;

        /// <summary>
        /// Output target of a press. MouseDownFunction sends cNedtrycktValue to this ID and port
        /// for CLICK and FEEDBACK buttons, and MouseUpFunction sends 0 to the same ID and port.
        /// </summary>
        private byte cNedtrycktID;
        private byte cNedtrycktPort;
        private byte cNedtrycktValue;

        private byte cIndataID;
        private byte cIndataPort;
        private ETriggVal cTriggVal;
        private byte cTriggValue;

        /// <summary>
        /// Condition rows, read in list order by ShouldItTrigger. An empty list never triggers.
        /// </summary>
        private List<TVillkor> cVillkor = new List<TVillkor>();
        /// <summary>
        /// Set once the notification sound has played for the current triggered state, so the sound
        /// plays once per rising edge. It is cleared when the conditions stop holding.
        /// </summary>
        private bool isTriggered;

        private int cExitTimerInterval;
        private bool cIndataVisaVidAktiv;
        private bool cVisaRam;
        private string cPDFPath;
        /// <summary>
        /// Bild1 holds Img and Bild2 holds Img2; the _Marked copies carry the blue pressed frame.
        /// Several methods decide the button's state by comparing Image by reference against these
        /// four bitmaps.
        /// </summary>
        private Bitmap Bild1, Bild2;
        private Bitmap Bild1_Marked, Bild2_Marked;
        private Timer ExitTimer;
        private Timer NotificationTimer;
        private string AppPath;
        /// <summary>
        /// True from a press until its release. Input-driven image changes use it to pick the
        /// framed copy while the button is held.
        /// </summary>
        private Boolean knapp_nedtryckt = false;
        private WhiteBoard WB;

        private int cTriggFilterTidMS;
        /// <summary>
        /// One-shot delay used when TriggFilterTidMS is above 0. A trigger only changes the image
        /// if the conditions still hold when the timer ticks.
        /// </summary>
        private Timer TriggFilterTimer = new Timer();
       


        public Buttons()
        {
            try
            {
                // WB has to be fetched first because every later step and every catch block uses
                // it.
                WB = WhiteBoard.GetInstance();
                Locked = false;
                // Directory of the running module. Image, sound and PDF names are all resolved
                // relative to it with a backslash separator.
                AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                // Every button starts out subscribed. The ButtonType setter removes the handler
                // again for types other than FEEDBACK and LED.
                WB.COM.InDataChanged += WB_InChanged;
                WB.COM.Online += COM_Online;
                cKnappText = new Label();
                cKnappText.BackColor = Color.Transparent;
                cKnappText.Text = "test";
                // The label is sized and placed from this control's bounds at construction time,
                // with a 5-pixel margin on each side.
                cKnappText.Width = this.Width - 10;
                cKnappText.Height = this.Height - 10;
                cKnappText.Top = this.Top + 5;
                cKnappText.Left = this.Left + 5;
                cKnappText.TextAlign = ContentAlignment.TopCenter;
                cKnappText.BringToFront();
                cVisaText = true;
                this.SizeMode = PictureBoxSizeMode.StretchImage;
                cName = "";
                cImg2 = "";
                cLink = -1;
                this.Enabled = true;


                cNedtrycktID = 0;
                cNedtrycktPort = 0;
                cNedtrycktValue = 0;

                cTriggVal = ETriggVal.GREATER_THEN;
                cIndataID = 0;
                cIndataPort = 0;

                cIndataVisaVidAktiv = true;
                cVisaRam = true;
                knapp_nedtryckt = false;

                // The timer defaults to 2000 ms, but cExitTimerInterval starts at 0, so an EXIT
                // button acts at once until ExitTimerInterval is set above 0.
                ExitTimer = new Timer();
                ExitTimer.Interval = 2000;
                ExitTimer.Tick += ExitTimer_Tick;

                // This 2000 ms repeat interval stays in place until LoopNotificationInterval is
                // given a positive value.
                NotificationTimer = new Timer();
                NotificationTimer.Interval = 2000;
                NotificationTimer.Tick += NotificationTimer_Tick;

                TriggFilterTimer.Tick += TriggFilterTimer_Tick;


            }
            catch (Exception error)
            {
                // WB can be null here if GetInstance itself failed, so the error is only reported
                // when WB exists.
                if (WB != null)
                    WB.NotifyAboutError("Button.Button", error.Message);
            }
            // This runs outside the try block, so the button is registered with TouchPad even if
            // the setup above failed.
            TouchPad.RegisterControls(this);

        }

        /// <summary>
        /// Builds a 25-entry array of true values and calls WB_InChanged directly. Input-driven
        /// buttons then re-read their conditions as soon as the connection comes up, without
        /// waiting for an input change.
        /// </summary>
        private void COM_Online(Object sender, EventArgs e)
        {
            bool[] INDATA = new bool[25];
            for (byte i = 0; i < 25; i++)
                INDATA[i] = true;
            WB_InChanged(INDATA);

        }

        /// <summary>
        /// Repeats the notification sound while LoopNotification keeps this timer running.
        /// Disabling the timer around PlaySound and enabling it again restarts the countdown, so
        /// the next tick comes a full interval after this call returns.
        /// </summary>
        private void NotificationTimer_Tick(Object sender, EventArgs e)
        {
            try
            {
                NotificationTimer.Enabled = false;
                WB.PlaySound(AppPath + "\\" + NotificationSound);
                NotificationTimer.Enabled = true;
            }
            catch (Exception error) { WB.NotifyAboutError("Buttons.NotificationTimer_Tick", error.Message); }
        }
        



        public bool Locked
        {
            get
            {
                return this.cLocked;
            }
            set
            {
                this.cLocked = value;
            }
        }

        public string BtnName
        {
            get { return this.cName; }
            set { this.cName = value; }
        }

        /// <summary>
        /// Loads the normal image and shows it at once, then builds the framed copy by drawing an
        /// 8-pixel blue rectangle on a clone. If the file does not exist under AppPath, a message
        /// box is shown and cImg, Bild1 and the displayed image are left unchanged.
        /// </summary>
        public string Img
        {
            get
            {
                return this.cImg;
            }
            set
            {
                try
                {
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        this.cImg = value;
                        Bild1 = new Bitmap(AppPath + "\\" + value);
                        this.Image = Bild1;

                        Bild1_Marked = (Bitmap)Bild1.Clone();
                        Pen pen = new Pen(Color.Blue, 8);
                        Graphics frameGraphics = Graphics.FromImage(Bild1_Marked);
                        frameGraphics.DrawRectangle(pen, 0, 0, Bild1_Marked.Width, Bild1_Marked.Height);
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
                catch (Exception error) { WB.NotifyAboutError("Button.Img", error.Message); }
            }
        }

        /// <summary>
        /// Works like Img for the alternate image, except that Image is not changed. Img2 only
        /// appears when inputs trigger or a FEEDBACK button latches.
        /// </summary>
        public string Img2
        {
            get
            {
                return this.cImg2;
            }
            set
            {
                try
                {
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        this.cImg2 = value;
                        Bild2 = new Bitmap(AppPath + "\\" + value);

                        Bild2_Marked = (Bitmap)Bild2.Clone();
                        Pen pen = new Pen(Color.Blue, 8);
                        Graphics frameGraphics = Graphics.FromImage(Bild2_Marked);
                        frameGraphics.DrawRectangle(pen, 0, 0, Bild2_Marked.Width, Bild2_Marked.Height);
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
                catch (Exception error) { WB.NotifyAboutError("Buttons.Img2", error.Message); }
            }
        }

        public string KnappText
        {
            get { return cKnappText.Text; }
            set { cKnappText.Text = value; }
        }

        public BtnType ButtonType
        {
            get
            {
                return this.cT;
            }
            set
            {
                try
                {
                    this.cT = value;
                    // Removing the handler first keeps InDataChanged from holding it twice when
                    // this setter runs again, as it does from NedtrycktID. Only the FEEDBACK and
                    // LED cases add it back.
                    WB.COM.InDataChanged -= WB_InChanged;
                    // setAktivaUt gets true for CLICK and FEEDBACK, the two types whose press
                    // sends data, and false for the other listed types. A type not listed here
                    // leaves the button unsubscribed and makes no setAktivaUt call.
                    switch (cT)
                    {
                        case BtnType.B_ANALYSE: WB.setAktivaUt(cNedtrycktID, false); break;
                        case BtnType.B_CLICK: WB.setAktivaUt(cNedtrycktID, true); break;
                        case BtnType.B_EXIT: WB.setAktivaUt(cNedtrycktID, false); break;
                        case BtnType.B_FEEDBACK: WB.COM.InDataChanged += WB_InChanged; WB.setAktivaUt(cNedtrycktID, true); break;
                        case BtnType.B_LED: WB.COM.InDataChanged += WB_InChanged; WB.setAktivaUt(cNedtrycktID, false); break;
                        case BtnType.B_LINK: WB.setAktivaUt(cNedtrycktID, false); break;
                        case BtnType.B_PDF: WB.setAktivaUt(cNedtrycktID, false); break;
                        case BtnType.B_SETTINGS: WB.setAktivaUt(cNedtrycktID, false); break;
                    }

                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("Buttons.ButtonType", error.Message);
                }

            }
        }

        public GroupType Group
        {
            get
            {
                return this.cGroup;
            }
            set
            {
                try
                {
                    cGroup = value;
                }
                catch (Exception error) { WB.NotifyAboutError("Buttons.Group", error.Message); }
            }
        }

        public bool VisaText
        {
            get
            {
                return this.cVisaText;
            }
            set
            {
                this.cVisaText = value;
            }
        }

        public int Link
        {
            get { return this.cLink; }
            set { this.cLink = value; }
        }

        public string PDFPath
        {
            get { return cPDFPath; }
            set { cPDFPath = value; }
        }

        public string SoundFile
        {
            get { return cSoundFile; }
            set
            {
                try
                {
                    // A name with no matching file under AppPath is stored as an empty string.
                    if (WB.FileExists(AppPath + "\\" + value))
                        cSoundFile = value;
                    else
                    {
                        cSoundFile = "";
                    }
                }
                catch (Exception error) { WB.NotifyAboutError("Buttons.SoundFile", error.Message); }
            }
        }

        public string NotificationSound
        {
            get { return cNotificationSound; }
            set
            {
                try
                {
                    // An empty string turns the notification off in both EvaluateNotificationSound
                    // and TriggFilterTimer_Tick.
                    if (WB.FileExists(AppPath + "\\" + value))
                        cNotificationSound = value;
                    else
                        cNotificationSound = "";
                }
                catch (Exception error) { WB.NotifyAboutError("Buttons.NotificationSound", error.Message); }
            }
        }

        public bool LoopNotification
        {
            get { return cLoopNotification; }
            set
            {
                cLoopNotification = value;
                // Re-evaluating right away lets a change of this flag start or stop the repeat
                // timer without waiting for the next input change.
                EvaluateNotificationSound();
            }
        }

        public int LoopNotificationInterval
        {
            get { return cLoopNotificationInterval; }
            set
            {
                try
                {
                    // The value is in seconds, so 3 sets the timer to 3000 ms. Zero or negative
                    // values are ignored and the previous interval stays.
                    if (value > 0)
                    {
                        cLoopNotificationInterval = value;
                        NotificationTimer.Interval = value * 1000;
                    }
                }
                catch (Exception error) { WB.NotifyAboutError("Buttons.LoopNotificationInterval", error.Message); }
            }
        }

        public byte NedtrycktID
        {
            get { return cNedtrycktID; }
            set
            {
                cNedtrycktID = value;
                // Re-running the ButtonType setter registers the active-output flag for the new ID
                // through setAktivaUt. The result is therefore the same whichever of ButtonType
                // and NedtrycktID is set first.
                ButtonType = cT;
            }
        }
        public byte NedtrycktPort { get { return cNedtrycktPort; } set { cNedtrycktPort = value; } }
        public byte NedtrycktValue { get { return cNedtrycktValue; } set { cNedtrycktValue = value; } }

        public byte IndataID { get { return cIndataID; } set { cIndataID = value; } }
        public byte IndataPort { get { return cIndataPort; } set { cIndataPort = value; } }
        public ETriggVal TriggVal { get { return cTriggVal; } set { cTriggVal = value; } }
        public byte TriggValue { get { return cTriggValue; } set { cTriggValue = value; } }
        public bool IndataVisaVidAktiv { get { return cIndataVisaVidAktiv; } set { cIndataVisaVidAktiv = value; } }

        public bool VisaRam { get { return cVisaRam; } set { cVisaRam = value; } }


        public int ExitTimerInterval
        {
            get { return cExitTimerInterval; }
            set
            {
                cExitTimerInterval = value;
                // The value is in milliseconds and is stored even when it is 0 or below;
                // MouseDownFunction reads that as "act at once". The timer itself keeps its last
                // positive interval.
                if (cExitTimerInterval > 0)
                    ExitTimer.Interval = cExitTimerInterval;
            }
        }

        public List<TVillkor> Villkor
        {
            get { return cVillkor; }
            set { cVillkor = value; }

        }

        

        public int TriggFilterTidMS
        {
            get { return cTriggFilterTidMS; }
            set
            {

                cTriggFilterTidMS = value;

                // Time in milliseconds a trigger must persist. At 0 the filter is off, and
                // WB_InChanged and EvaluateNotificationSound act immediately. Values of 0 or below
                // leave the timer interval unchanged.
                if (cTriggFilterTidMS > 0)
                    TriggFilterTimer.Interval = cTriggFilterTidMS;

            }
        }

        /// <summary>
        /// Reacts to input changes only for FEEDBACK buttons in group Ingen and for LED buttons.
        /// The argument is not read; conditions are read again from WB.
        /// </summary>
        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                // Times this handler from Start until the Stop call below.
                StopWatch TID = new StopWatch("Button");
                TID.Start();
                if (((ButtonType == BtnType.B_FEEDBACK && Group == GroupType.Ingen) || ButtonType == BtnType.B_LED))
                {

                    if (Villkor.Count > 0 && ShouldItTrigger())
                    {
                        // With a filter, only the one-shot timer is started here.
                        // TriggFilterTimer_Tick rechecks the conditions and makes the image change
                        // and plays the sound itself.
                        if (TriggFilterTidMS > 0)
                            TriggFilterTimer.Enabled = true;
                        else
                        {
                            // A pressed button switches to the framed copy so the frame stays
                            // visible while held. With no Img2 loaded, the button hides itself
                            // while triggered.
                            if (Bild2 != null)
                            {
                                if (this.Image != Bild2)
                                {
                                    if (knapp_nedtryckt)
                                        this.Image = Bild2_Marked;
                                    else
                                        this.Image = Bild2;

                                    this.Refresh();
                                }
                                this.Show();
                            }
                            else if (Bild2 == null)
                                this.Hide();
                        }
                    }
                    else
                    {
                        // Stopping the filter timer cancels a pending trigger whose conditions
                        // cleared before it ticked.
                        TriggFilterTimer.Enabled = false;
                        if (Bild1 != null)
                        {
                            if (this.Image != Bild1)
                            {
                                if (knapp_nedtryckt)
                                    this.Image = Bild1_Marked;
                                else
                                    this.Image = Bild1;

                                this.Refresh();
                                // These are reset only when the image actually goes back to Img.
                                // EvaluateNotificationSound below resets them as well when a
                                // notification sound is set and no filter is used.
                                isTriggered = false;
                                NotificationTimer.Enabled = false;
                            }
                            this.Show();
                        }
                        else
                            this.Hide();
                    }
                    // Runs after either branch. With a filter active it changes nothing, and the
                    // tick handler deals with the sound.
                    EvaluateNotificationSound();
                }

                TID.Stop();
                TID = null;



            }
            catch (Exception error)
            {
                WB.NotifyAboutError("Buttons.WB_InChanged", error.Message);
            }
        }

        /// <summary>
        /// Treats the rows as AND groups separated by E_ELLER rows. E_OCH rows are ANDed into bOK;
        /// an E_ELLER row's own ID, port and value are not evaluated, it only closes the current
        /// group. Example: [OCH a true, OCH b false, ELLER, OCH c true] fails the first group at b,
        /// starts over at ELLER, and returns true after c.
        /// </summary>
        private Boolean ShouldItTrigger()
        {
            if (Villkor.Count == 0)
                return false;
            Boolean bOK = true;
            Boolean bAndOperand = false;
            try
            {
                foreach (TVillkor V in cVillkor)
                {
                    switch (V.Villkor)
                    {
                        case EVillkor.E_OCH:
                            if (!EvaluateRow(V)) bOK = false;
                            bAndOperand = true;
                            break;
                        case EVillkor.E_ELLER:
                            // A failed group starts over here. When the group so far holds, the
                            // result is decided at once: true if it had an E_OCH row, or false if
                            // it was empty, as happens with a leading E_ELLER or two E_ELLER rows
                            // in a row.
                            if (!bOK)
                            {
                                bOK = true;
                                bAndOperand = false;
                            }
                            else
                                if (bAndOperand)
                                    return bOK;
                                else
                                    return false;
                            break;
                    }
                }
                // After the last row, the final group decides. A list that ends in E_ELLER returns
                // false. Row kinds not in the switch are skipped.
                if (bAndOperand)
                    return bOK;
                else
                    return false;
            }
            catch (Exception error)
            {
                WB.NotifyAboutError("Buttons.ShouldItTrigger3", error.Message); return false;
            }
        }

        /// <summary>
        /// A row only counts when its ID is 1 to 25 and its port is 1 to 8. Outside that range, or
        /// with an operand not in the switch, it is false. Example: ID 3, port 2, GREATER_THEN and
        /// Value 10 is true when WB.getInData(3, 2) returns a value above 10.
        /// </summary>
        private Boolean EvaluateRow(TVillkor V)
        {
            Boolean bOK = false;
            if (V.ID > 0 && V.ID < 26 && V.Port > 0 && V.Port < 9)
            {
                switch (V.Operand)
                {
                    case ETriggVal.EQUALS: bOK = (WB.getInData(V.ID, V.Port) == V.Value); break;
                    case ETriggVal.GREATER_THEN: bOK = (WB.getInData(V.ID, V.Port) > V.Value); break;
                    case ETriggVal.LESS_THEN: bOK = (WB.getInData(V.ID, V.Port) < V.Value); break;
                    case ETriggVal.NOT_EQUAL_TO: bOK = (WB.getInData(V.ID, V.Port) != V.Value); break;
                }
            }
            return bOK;

        }

        /// <summary>
        /// Plays the notification once when the conditions become true, by checking isTriggered
        /// before setting it, and keeps the repeat timer running only while LoopNotification is
        /// set. Nothing changes when no sound is set, when a trigger filter is active
        /// (TriggFilterTimer_Tick handles the sound then), or for types other than FEEDBACK and
        /// LED.
        /// </summary>
        private void EvaluateNotificationSound()
        {
            try
            {
                if (NotificationSound != "" && TriggFilterTidMS == 0)
                    if (ButtonType == BtnType.B_FEEDBACK || ButtonType == BtnType.B_LED)
                        if (ShouldItTrigger())
                        {
                            if (!isTriggered)
                                WB.PlaySound(AppPath + "\\" + NotificationSound);
                            isTriggered = true;

                            if (LoopNotification)
                                NotificationTimer.Enabled = true;
                            else
                                NotificationTimer.Enabled = false;
                        }
                        else
                        {
                            isTriggered = false;
                            NotificationTimer.Enabled = false;
                        }
            }
            catch (Exception error)
            {
                WB.NotifyAboutError("Buttons.EvaluateNotificationSound", error.Message);
            }
        }



        /// <summary>
        /// One-shot handler: the timer is disabled first, so each start gives exactly one recheck.
        /// If the conditions still hold, it makes the same image choice as WB_InChanged. Otherwise
        /// it restores Img and always resets isTriggered and the repeat timer, whether or not the
        /// image changed.
        /// </summary>
        private void TriggFilterTimer_Tick(Object sender, EventArgs e)
        {

            TriggFilterTimer.Enabled = false;
            if (ShouldItTrigger())
            {
                if (Bild2 != null)
                {
                    if (this.Image != Bild2)
                    {
                        if (knapp_nedtryckt)
                            this.Image = Bild2_Marked;
                        else
                            this.Image = Bild2;

                        this.Refresh();
                    }
                    this.Show();
                }
                else if (Bild2 == null)
                    this.Hide();


                // No TriggFilterTidMS check is made here because this path only runs when the
                // filter is in use.
                if (NotificationSound != "" && (ButtonType == BtnType.B_FEEDBACK || ButtonType == BtnType.B_LED))
                {
                    if (!isTriggered)
                        WB.PlaySound(AppPath + "\\" + NotificationSound);
                    isTriggered = true;

                    if (LoopNotification)
                        NotificationTimer.Enabled = true;
                    else
                        NotificationTimer.Enabled = false;
                }
            }
            else
            {
                if (Bild1 != null)
                {
                    if (this.Image != Bild1)
                    {
                        if (knapp_nedtryckt)
                            this.Image = Bild1_Marked;
                        else
                            this.Image = Bild1;

                        this.Refresh();
                    }
                    this.Show();
                }
                else
                    this.Hide();

                isTriggered = false;
                NotificationTimer.Enabled = false;
            }
        }


        

 
        /// <summary>
        /// touch is 1 for a real touch and 0 when another button in the same group releases this one.
        /// The value 0 keeps an Img2 button from being re-marked and stops the release from
        /// spreading further.
        /// </summary>
        public void MouseDownFunction(int touch)
        {
            try
            {
                // The watchdog is refreshed both at the start and at the end of the handler.
                WB.updateWatchdog();
                if (!Locked)
                {
                    // Only CLICK and FEEDBACK send their pressed value. MouseUpFunction later
                    // sends 0, or leaves the value in place for a FEEDBACK button that latches.
                    if((ButtonType == BtnType.B_CLICK) || (ButtonType == BtnType.B_FEEDBACK))
                        WB.SetDataToSend(cNedtrycktID, cNedtrycktPort, cNedtrycktValue);

                    knapp_nedtryckt = true;
                    // LED buttons get no frame, sound or peer release, but knapp_nedtryckt is
                    // still set, so input-driven image changes pick the framed copies until
                    // release.
                    if (ButtonType != BtnType.B_LED)
                    {
                        // In Ingen the button just shows the pressed frame. In other groups,
                        // pressing a button that shows Img releases every other button of the same
                        // group that shows Img2, which gives radio-button behaviour.
                        if (Group == GroupType.Ingen)
                        {
                            if (this.Image == Bild1)
                                this.Image = Bild1_Marked;
                            if (this.Image == Bild2)
                                this.Image = Bild2_Marked;
                        }
                        else
                        {
                            // From Img2, a real touch (touch 1) leaves the image unframed.
                            // MouseUpFunction then finds neither framed image, so a latched
                            // FEEDBACK button stays latched and keeps its output; only a peer's
                            // press can return it to Img.
                            if (this.Image == Bild1)
                                this.Image = Bild1_Marked;
                            else if (this.Image == Bild2 && touch == 0)
                                this.Image = Bild2_Marked;
                            // Only a press that started from Img releases peers. Windows 1 to 100
                            // are scanned with buttons 1 to 32 in each, and only peers in the same
                            // group showing Img2, framed or not, are released.
                            if (this.Image == Bild1_Marked)
                            {
                                for (Int16 winCounter = 1; winCounter < 101; winCounter++)
                                {
                                    if (WB.P.getWindow(winCounter) != null)
                                    {
                                        for (Int16 count = 1; count < 33; count++)
                                        {
                                            if (WB.P.getWindow(winCounter).getBtn(count) != null)
                                            {
                                                if (WB.P.getWindow(winCounter).getBtn(count).Group == Group)
                                                    if (WB.P.getWindow(winCounter).getBtn(count) != this)
                                                        if ((WB.P.getWindow(winCounter).getBtn(count).Image == WB.P.getWindow(winCounter).getBtn(count).Bild2) ||
                                                            (WB.P.getWindow(winCounter).getBtn(count).Image == WB.P.getWindow(winCounter).getBtn(count).Bild2_Marked))
                                                                if (touch != 0)
                                                                {
                                                                    // Down with touch = 0 followed by Up toggles the peer
                                                                    // from Img2 back to Img and sends 0 to its output.
                                                                    WB.P.getWindow(winCounter).getBtn(count).MouseDownFunction(0);
                                                                    WB.P.getWindow(winCounter).getBtn(count).MouseUpFunction();
                                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        this.Refresh();

                        // Peers are released before this point, so their MouseUpFunction calls to
                        // StopSound run before this button's click sound starts.
                        WB.PlaySound(AppPath + "\\" + cSoundFile, FILE_NAME);
                    }

                    // The PDF is launched as a process with its full path, and only if the file
                    // exists under AppPath; a missing file does nothing.
                    if (ButtonType == BtnType.B_PDF)
                    {
                        if (WB.FileExists(AppPath + "\\" + PDFPath))
                        {
                            Process myProcess = new Process();
                            myProcess.StartInfo.FileName = AppPath + "\\" + PDFPath;
                            myProcess.Start();
                        }
                    }

                    if (ButtonType == BtnType.B_EXIT)
                    {
                        // With a positive ExitTimerInterval the button has to be held.
                        // ExitTimer_Tick brings the main panel forward, and MouseUpFunction stops
                        // the timer, so releasing early cancels. Example: 3000 means a
                        // three-second hold.
                        if (ExitTimerInterval > 0)
                            ExitTimer.Enabled = true;
                        else
                            WB.GrundForm.Form1Panel.BringToFront();
                    }
                    if (ButtonType == BtnType.B_ANALYSE)
                    {
                        // The analysis form is created once and then reused on later presses.
                        if (WB.Analys_fonster == null)
                            WB.Analys_fonster = new Analys();
                        WB.Analys_fonster.Show();
                        WB.Analys_fonster.BringToFront();
                    }
                    if (ButtonType == BtnType.B_LINK)
                    {
                        try
                        {
                            // A window that asks for a password opens only when the dialog returns
                            // OK and the typed text matches exactly. A cancelled dialog does
                            // nothing.
                            if (Link > 0 && Link <= 101)
                            {
                                if (WB.P.getWindow(Link) != null)
                                {
                                    if (WB.P.getWindow(Link).usePassword)
                                    {
                                        ControlPasswordForm passForm = new ControlPasswordForm();
                                        if (passForm.ShowDialog() == DialogResult.OK)
                                        {
                                            if (passForm.PasswordText.Text == WB.P.getWindow(Link).Password)
                                                WB.P.ShowWindow(Link);
                                            else
                                            {
                                                MessageBox.Show("Wrong password", "Wrong password", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                                            }
                                        }
                                    }
                                    else
                                        WB.P.ShowWindow(Link);
                                }
                            }
                        }
                        catch (Exception error) { WB.NotifyAboutError("Buttons.Link_Click", error.Message); }
                    }
                    // These types remove their frame right after acting instead of waiting for
                    // release.
                    if (ButtonType == BtnType.B_LINK || ButtonType == BtnType.B_EXIT || ButtonType == BtnType.B_PDF)
                    {
                        if (this.Image == Bild1_Marked)
                            this.Image = Bild1;
                        if (this.Image == Bild2_Marked)
                            this.Image = Bild2;
                        this.Refresh();
                    }
                    try
                    {
                        if (ButtonType == BtnType.B_SETTINGS)
                        {
                            // The settings form is created once, but Settings_Load is called on
                            // every press, not only when the form is first created.
                            if (WB.Setting == null)
                                WB.Setting = new Settings();
                            WB.Setting.Show();
                            WB.Setting.BringToFront();
                            WB.Setting.Settings_Load(this, new EventArgs());
                        }
                    }
                    catch (Exception error) { WB.NotifyAboutError("Buttons.OnMouseDown-Settings", error.Message); }

                }
                else
                {
                    // A locked button runs no action and shows a new LockedForm instead.
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                    WB.lockedForm.BringToFront();
                }
                WB.updateWatchdog();
                // Sleep(0) gives up the rest of the thread's time slice.
                System.Threading.Thread.Sleep(0);
            }
            catch (Exception error)
            {
                WB.NotifyAboutError("Buttons.OnMouseDown", error.Message);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Mouse input always counts as a real touch.
            MouseDownFunction(1);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            MouseUpFunction();
            System.Threading.Thread.Sleep(0);
        }

        /// <summary>
        /// Release handler. Stops the click sound, removes the pressed frame and resets the output
        /// to 0. A FEEDBACK button outside Ingen instead toggles: released from Img it latches
        /// on Img2 and keeps its output, and released from Img2 it returns to Img and sends 0.
        /// </summary>
        public void MouseUpFunction()
        {
            try
            {
                WB.updateWatchdog();

                // The click sound stops on every release, whatever the button type.
                WB.StopSound();
                if (ButtonType == BtnType.B_FEEDBACK)
                {
                    knapp_nedtryckt = false;

                    if (Group == GroupType.Ingen)
                    {
                        if (this.Image == Bild1_Marked)
                            this.Image = Bild1;
                        if (this.Image == Bild2_Marked)
                            this.Image = Bild2;
                        WB.SetDataToSend(cNedtrycktID, cNedtrycktPort, 0);
                    }
                    else
                    {
                        // The first check sets Bild2, not Bild2_Marked, so the second check cannot
                        // undo the latch in the same call.
                        if (this.Image == Bild1_Marked)
                            this.Image = Bild2;
                        if (this.Image == Bild2_Marked)
                        {
                            this.Image = Bild1;
                            WB.SetDataToSend(cNedtrycktID, cNedtrycktPort, 0);
                        }
                    }
                }
                else
                {
                    knapp_nedtryckt = false;

                    // Every type except FEEDBACK sends 0 on release, including the types that sent
                    // nothing on press.
                    WB.SetDataToSend(cNedtrycktID, cNedtrycktPort, 0);
                    if (this.Image == Bild1_Marked)
                        this.Image = Bild1;
                    if (this.Image == Bild2_Marked)
                        this.Image = Bild2;
                }
                // Stopping the timer here is what cancels an EXIT hold that is released before
                // ExitTimerInterval.
                if (ButtonType == BtnType.B_EXIT)
                    ExitTimer.Enabled = false;
                this.Refresh();

                WB.updateWatchdog();
            }
            catch (Exception error)
            {
                WB.NotifyAboutError("Buttons.OnMouseUp", error.Message);
            }
        }

        /// <summary>
        /// Fires once after a full hold. The null check covers the case where the main form does
        /// not exist yet.
        /// </summary>
        private void ExitTimer_Tick(Object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                if (WB.GrundForm != null)
                    WB.GrundForm.Form1Panel.BringToFront();
                ExitTimer.Enabled = false;
            }
            catch (Exception error)
            {
                WB.NotifyAboutError("Buttons.ExitTimer_Tick", error.Message);
            }
        }

        /// <summary>
        /// Runs the normal release path, so a held button is released as if the finger were lifted,
        /// and a FEEDBACK button outside Ingen latches exactly as it would on mouse up.
        /// </summary>
        public void releaseAllControlOnLeave()
        {
            MouseUpFunction();
        }
    }

}
