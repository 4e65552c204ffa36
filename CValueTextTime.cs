/*
 * A WinForms panel that shows a running time as hours:minutes:seconds beside a caption label,
 * optionally with a clickable reset image on the right. Input events from WB.COM start or stop a
 * one-second timer, depending on whether the watched input byte reaches TriggValue. Each tick adds
 * or subtracts the real elapsed time in TotalTid, redraws it through PrintTime and checks the
 * alarm threshold. When the threshold is crossed, the configured page is shown once, and LarmTimer
 * can keep reshowing it at a fixed interval. CanReset rebuilds every child control, so it must be
 * set before text, fonts, colours and the image.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace JalnoNia
{
    public class CValueTextTime : Panel
    {
        /// <summary>
        /// When true, clicking the reset image opens a LockedForm instead of resetting the time.
        /// </summary>
        private bool cLocked = false;

        /// <summary>
        /// Shows the formatted time written by PrintTime and sits in the left half of the text
        /// area.
        /// </summary>
        private Label cText2;
        /// <summary>
        /// Caption label behind the Text property; it sits in the right half and is right-aligned.
        /// </summary>
        private Label cText;
        /// <summary>
        /// P_left, P_right and cResetImg exist only after CanReset has been set to true, and code
        /// that touches them checks CanReset first.
        /// </summary>
        private Panel P_left;
        private Panel P_right;
        private PictureBox cResetImg;
        private bool cCanReset;
        private long cResetTid;                                 // föregående tid för program start
        private long StartaKlockanTicks = 0;                    // senaste systemklocka (DateTime.Now.Ticks)
        private TimeSpan TotalTid = new TimeSpan(0);               // Nuvarande tid som bilden räknar med

       
        private bool cIncCount;                                 // Går loppet framåt eller bakåt
        /// <summary>
        /// Drives counting and is switched by Start and Stop. Its 1000 ms interval only paces
        /// updates, because each tick measures the ticks that actually passed.
        /// </summary>
        private System.Windows.Forms.Timer SekundTimer;
        private string cImgStr;
        private byte cIndataID;
        private byte cIndataPort;
        private byte cTriggValue;

        /// <summary>
        /// The alarm threshold is split into hours, minutes and seconds. TriggTicks adds them into
        /// one tick count, so values outside 0–59 still add up; for example, 90 minutes equals 1
        /// hour 30.
        /// </summary>
        private long cTriggvalueTimmar;
        private long cTriggvalueMinuter;
        private long cTriggvalueSekunder;
        /// <summary>
        /// With a positive LarmIntervall, LarmTimer keeps reshowing the alarm page while the
        /// threshold stays met.
        /// </summary>
        private bool cReuccuringLarm;
        /// <summary>
        /// Held in milliseconds; the LarmIntervall setter converts from seconds.
        /// </summary>
        private int cLarmIntervall;
        /// <summary>
        /// Index of the page shown on alarm. A negative value turns the alarm checks off.
        /// </summary>
        private int cLarmsida;
        /// <summary>
        /// Latches after the alarm page has been shown, so later ticks above the threshold don't
        /// reopen it. It is cleared when the time falls back below the threshold.
        /// </summary>
        private bool isTriggerd = false;
        private System.Windows.Forms.Timer LarmTimer;
        /// <summary>
        /// Shared instance from WhiteBoard.GetInstance. It supplies input data, error reporting,
        /// pages, the watchdog and the scale factor.
        /// </summary>
        private WhiteBoard WB;
        
        /// <summary>
        /// The reset argument chooses the layout with or without the reset image; see CanReset.
        /// </summary>
        public CValueTextTime(bool reset)
        {
            InitializeComponent();
            WB = WhiteBoard.GetInstance();
            try
            {
                // CanReset comes first because it creates the labels that the following IncCount
                // and TotalTidTicks setters print into through PrintTime. The seconds timer stays
                // disabled here; counting begins only when Start runs, either directly or from the
                // input handlers.
                CanReset = reset;
                IncCount = true;
                StartTid = 0;
                TotalTid = new TimeSpan(0);
                TotalTidTicks = 0;
                StartaKlockanTicks = 0;

                // The layout is recomputed on every resize, and CanReset also runs it once
                // directly.
                this.Resize += new EventHandler(ValueCountReset_Resize);
                SekundTimer = new System.Windows.Forms.Timer();
                SekundTimer.Tick += new EventHandler(SekundTimer_Tick);
                SekundTimer.Interval = 1000;

                LarmTimer = new System.Windows.Forms.Timer();
                LarmTimer.Tick += new EventHandler(LarmTimer_Tick);
                // Each instance subscribes its own handlers to the shared COM object, so several
                // controls react to the same events.
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                WB.COM.TimeOut += new EventTimeOut(WB_TimeOut);
                WB.COM.Online += new EventOnline(WB_Online);
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTT.ValueCountReset", exc.Message);
            }
            TouchPad.RegisterControls(this);
        }

        /// <summary>
        /// On connecting, the running state follows the current input level. The clock runs when
        /// the byte at IndataID/IndataPort is at least TriggValue and stops otherwise. With the
        /// default TriggValue of 0 every byte passes, so the clock then runs whenever online.
        /// </summary>
        private void WB_Online(object sender, EventArgs e)
        {
            try
            {
                byte indata = WB.getInData(IndataID, IndataPort);
                if (indata >= TriggValue)
                {
                    Start();
                }
                else
                {
                    Stop();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTT.WB_Connected", exc.Message);
            }
        }

        /// <summary>
        /// Losing the connection pauses counting, and the accumulated time is kept.
        /// </summary>
        private void WB_TimeOut(object sender, EventArgs e)
        {
            try
            {
                Stop();
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTT.WB_TimeOut", exc.Message);
            }
        }

        /// <summary>
        /// The array of changed inputs isn't read. Instead, the watched byte is read again and
        /// compared with TriggValue.
        /// </summary>
        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                byte indata = WB.getInData(IndataID, IndataPort);
                if (indata >= TriggValue)
                {
                    // Start is skipped while the timer is already running. Start moves the
                    // reference point to now, which would drop the time elapsed since the last
                    // tick.
                    if (!SekundTimer.Enabled)
                    {
                        Start();
                    }
                }
                else
                {
                    Stop();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTT.WB_InChanged", exc.Message);
            }
        }

        public bool Locked
        {
            get { return cLocked; }
            set { cLocked = value; }
        }

        public byte IndataID
        {
            get { return cIndataID; }
            set { cIndataID = value; }
        }

        public byte IndataPort
        {
            get { return cIndataPort; }
            set { cIndataPort = value; }
        }

        public byte TriggValue
        {
            get { return cTriggValue; }
            set { cTriggValue = value; }
        }


        /// <summary>
        /// Maps to the caption label, not the panel's own text. The value is lost when CanReset
        /// rebuilds the labels.
        /// </summary>
        public override string Text
        {
            get { return cText.Text; }
            set { cText.Text = value; }
        }

        /// <summary>
        /// Read by the reset click as a whole number of hours; it is cast to int there.
        /// </summary>
        public long StartTid
        {
            get { return cResetTid; }
            set { cResetTid = value; }
        }

        public bool IncCount
        {
            get { return cIncCount; }
            set
            {
                try
                {
                    cIncCount = value;
                    // Changing direction redraws at once, because count-up and count-down format
                    // the same time differently.
                    PrintTime();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTT.IncCount", exc.Message);
                }
            }
        }

        /// <summary>
        /// Every set tears down the existing labels, panels and image and builds new ones. Text,
        /// fonts, colours and an image set earlier are lost, so set CanReset before those.
        /// </summary>
        public bool CanReset
        {
            get { return cCanReset; }
            set
            {
                try
                {
                    if (cText2 != null)
                        cText2.Dispose();
                    if (cText != null)
                        cText.Dispose();
                    if (P_left != null)
                        P_left.Dispose();
                    if (P_right != null)
                        P_right.Dispose();
                    if (cResetImg != null)
                        cResetImg.Dispose();

                    cCanReset = value;
                    cText2 = new Label();
                    cText = new Label();
                    // With reset, the labels sit in P_left and the picture box in P_right. Without
                    // it, the labels go straight onto this panel and no picture box exists, so
                    // ImgStr and the image layout can't be used.
                    if (cCanReset == true)
                    {
                        P_left = new Panel();
                        P_right = new Panel();
                        P_left.Parent = this;
                        P_right.Parent = this;
                        this.Controls.Add(P_left);
                        this.Controls.Add(P_right);

                        cText2.Parent = P_left;
                        cText.Parent = P_left;
                        P_left.Controls.Add(cText2);
                        P_left.Controls.Add(cText);

                        cResetImg = new PictureBox();
                        P_right.Controls.Add(cResetImg);
                        cResetImg.SizeMode = PictureBoxSizeMode.CenterImage;
                        cResetImg.Click += new EventHandler(cResetImg_Click);
                    }
                    else
                    {
                        this.Controls.Add(cText2);
                        this.Controls.Add(cText);
                        cText2.Parent = this;
                        cText.Parent = this;
                    }
                    // Positions the new controls immediately instead of waiting for a resize.
                    ValueCountReset_Resize(this, new EventArgs());
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTT.CanReset", exc.Message);
                }
            }
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                try
                {
                    base.BackColor = value;
                    // The side panels exist only with CanReset, so they are coloured only then.
                    if (CanReset == true)
                    {
                        P_left.BackColor = value;
                        P_right.BackColor = value;
                    }
                    cText2.BackColor = value;
                    cText.BackColor = value;
                    this.Invalidate();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTT.BackColor", exc.Message);
                }
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                try
                {
                    base.ForeColor = value;
                    if (CanReset == true)
                    {
                        P_left.ForeColor = value;
                        P_right.ForeColor = value;
                    }
                    cText2.ForeColor = value;
                    cText.ForeColor = value;
                    this.Invalidate();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTT.ForeColor", exc.Message);
                }
            }
        }

        /// <summary>
        /// Takes now as the reference for the next tick, so time spent stopped isn't counted. For
        /// example, stopping at 0:10:00 and starting an hour later continues from 0:10:00.
        /// </summary>
        public void Start()
        {
            StartaKlockanTicks = DateTime.Now.Ticks;
            SekundTimer.Enabled = true;
        }

        /// <summary>
        /// Only disables the timer. TotalTid is kept, and the part of a second since the last tick
        /// is not added.
        /// </summary>
        public void Stop()
        {
            SekundTimer.Enabled = false;
        }



        public long TriggvalueTimmar
        {
            get { return cTriggvalueTimmar; }
            set { cTriggvalueTimmar = value; }
        }
        public long TriggvalueMinuter
        {
            get { return cTriggvalueMinuter; }
            set { cTriggvalueMinuter = value; }
        }
        public long TriggvalueSekunder
        {
            get { return cTriggvalueSekunder; }
            set { cTriggvalueSekunder = value; }
        }
        public bool ReuccuringLarm
        {
            get { return cReuccuringLarm; }
            set { cReuccuringLarm = value; }
        }
        public int LarmIntervall
        {
            get
            {
                return cLarmIntervall;
            }
            set
            {
                // The value is given in seconds but stored and returned in milliseconds; for
                // example, setting 5 reads back as 5000. Zero or negative values are ignored and
                // the previous interval stays.
                if (value > 0)
                {
                    cLarmIntervall = value * 1000;
                    LarmTimer.Interval = value * 1000;
                }
            }
        }
        public int Larmsida
        {
            get { return cLarmsida; }
            set { cLarmsida = value; }
        }





        /// <summary>
        /// Raw access to the shown time in ticks; setting it redraws straight away.
        /// </summary>
        public long TotalTidTicks
        {
            get { return TotalTid.Ticks; }
            set
            {
                try
                {
                    TotalTid = new TimeSpan(value);
                    PrintTime();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTT.TotalTidTicks", exc.Message);
                }
            }
        }

        public void PrintTime()
        {
            try
            {
                // When counting up, a time above 100 hours or below -100 shows only the floored
                // hours with an H. Otherwise it shows hours:minutes:seconds without zero padding;
                // for example, 1 h 5 min 3 s gives 1:5:3.
                if (IncCount == true)
                {
                    if (TotalTid.TotalHours > 100 || TotalTid.TotalHours < -100)
                        cText2.Text = Math.Floor(TotalTid.TotalHours).ToString() + "H";
                    else
                        cText2.Text = Math.Floor(TotalTid.TotalHours).ToString() + ":" + TotalTid.Minutes.ToString() + ":" + TotalTid.Seconds.ToString();
                }
                else
                {
                    // When counting down, the large-hours case rounds instead of flooring; for
                    // example, 100.6 hours gives 101H. A negative time prints a minus sign and
                    // absolute parts, because flooring a negative TotalHours goes one too far; for
                    // example, -1 h 30 min gives -1:30:0 rather than -2.
                    if (TotalTid.TotalHours > 100 || TotalTid.TotalHours < -100)
                        cText2.Text = Convert.ToInt32(TotalTid.TotalHours).ToString() + "H";
                    else if (TotalTid.Hours >= 0 && TotalTid.Minutes >= 0 && TotalTid.Seconds >= 0)
                        cText2.Text = Math.Floor(TotalTid.TotalHours).ToString() + ":" +
                            TotalTid.Minutes.ToString() + ":" +
                            TotalTid.Seconds.ToString();
                    else
                        cText2.Text = "-" + Math.Floor(Math.Abs(TotalTid.TotalHours)).ToString() + ":" +
                            Math.Abs(TotalTid.Minutes).ToString() + ":" +
                            Math.Abs(TotalTid.Seconds).ToString();
                }
                // Repaints invalidated areas right away instead of waiting for the next paint
                // message.
                this.Update();
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTT.PrintTime", exc.Message);
            }
        }


        public string ImgStr
        {
            get { return cImgStr; }
            set
            {
                try
                {
                    // The file name is resolved against the folder of the running assembly's first
                    // module, joined with a backslash.
                    string App_Path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    // A missing file shows a message box and leaves the previous image and ImgStr
                    // unchanged.
                    if (WB.FileExists(App_Path + "\\" + value) == true)
                    {
                        cImgStr = value;
                        // Needs CanReset to be true, since cResetImg exists only then. The layout
                        // runs again afterwards so the picture box fits the new image.
                        cResetImg.Image = new Bitmap(App_Path + "\\" + value);
                        ValueCountReset_Resize(this, new EventArgs());
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTT.ImgStr", exc.Message);
                }
            }
        }

        /// <summary>
        /// The layout uses this to test whether an image has been loaded.
        /// </summary>
        Image ResetImg
        {
            get { return cResetImg.Image; }
            set
            {
                try
                {
                    cResetImg.Image = value;
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTT.ResetImg", exc.Message);
                }
            }
        }

        public Font FontSettings
        {
            get { return cText.Font; }
            set
            {
                try
                {
                    // Each label gets its own Font built from the given name, size and style.
                    // Positions aren't recomputed here, so the font-based vertical offset changes
                    // only on the next resize.
                    cText2.Font = new Font(value.Name, value.Size, value.Style);
                    cText.Font = new Font(value.Name, value.Size, value.Style);
                    this.Invalidate();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTT.Font", exc.Message);
                }
            }
        }

        /// <summary>
        /// Refreshes the watchdog first, then sets the time to StartTid whole hours; for example,
        /// StartTid 8 gives 8:0:0. It neither starts nor stops the timer.
        /// </summary>
        protected void cResetImg_Click(Object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                if (Locked == false)
                {
                    TotalTid = new TimeSpan((int)StartTid, 0, 0);
                    PrintTime();
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTT.cResetImg_Click", exc.Message);
            }
        }

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Splits the width between the text area and a right-hand strip for the reset image, which
        /// is 60 pixels wide when no image is loaded. The two labels share the text area half and
        /// half. For example, a width of 300 without an image puts the strip at 240, leaving a
        /// 240-pixel text area and 120 pixels per label.
        /// </summary>
        private void ValueCountReset_Resize(Object sender, EventArgs e)
        {
            try
            {
                if (cCanReset == true)
                {
                    if (ResetImg != null)
                    {
                        P_right.Left = Convert.ToInt32(this.Width - ResetImg.Width);
                        P_right.Width = cResetImg.Width;
                    }
                    else
                    {
                        P_right.Left = Convert.ToInt32(this.Width - 60);
                        P_right.Width = 60;
                    }
                    P_right.Height = this.Height;

                    // Left panel contents
                    P_left.Left = 0;
                    P_left.Width = Convert.ToInt32(this.Width - P_right.Width);
                    P_left.Height = this.Height;

                    cText2.Left = 0;
                    cText2.Width = Convert.ToInt32(P_left.Width * 0.5);
                    // The vertical offset is a third of the height left after the font size,
                    // scaled back by ScaleFactor. For example, height 60, font size 12 and factor
                    // 1 give a top of 16 and a label height of 44.
                    cText2.Top = Convert.ToInt32((P_left.Height - Convert.ToInt32((cText2.Font.Size * (1f / WB.ScaleFactor)))) / 3);
                    cText2.Height = this.Height - cText2.Top;
                    cText2.TextAlign = ContentAlignment.TopCenter;

                    cText.Left = Convert.ToInt32(P_left.Width * 0.5);
                    cText.Width = Convert.ToInt32(P_left.Width * 0.5);
                    cText.Top = Convert.ToInt32((P_left.Height - Convert.ToInt32((cText.Font.Size * (1f / WB.ScaleFactor)))) / 3);
                    cText.Height = this.Height - cText.Top;
                    cText.TextAlign = ContentAlignment.TopRight;

                    // Right panel contents
                    if (cResetImg.Image != null)
                    {
                        // The picture box takes the image width and the full strip height, and
                        // CenterImage centres the image in it.
                        cResetImg.Width = cResetImg.Image.Width;
                        cResetImg.Height = P_right.Height;
                    }

                }
                else
                {
                    // Same label layout spread over the whole panel when there is no reset strip.
                    cText2.Left = 0;
                    cText2.Width = Convert.ToInt32(this.Width * 0.5);
                    cText2.Top = Convert.ToInt32((this.Height - Convert.ToInt32((cText2.Font.Size * (1f / WB.ScaleFactor)))) / 3);
                    cText2.Height = this.Height - cText2.Top;
                    cText2.TextAlign = ContentAlignment.TopCenter;

                    cText.Left = Convert.ToInt32(this.Width * 0.5);
                    cText.Width = Convert.ToInt32(this.Width * 0.5);
                    cText.Top = Convert.ToInt32((this.Height - Convert.ToInt32((cText.Font.Size * (1f / WB.ScaleFactor)))) / 3);
                    cText.Height = this.Height - cText.Top;
                    cText.TextAlign = ContentAlignment.TopRight;
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTT.ValueCountReset_Resize", exc.Message);
            }
        }

        // Räknar upp tiden bilden visar
        public void SekundTimer_Tick(Object sender, System.EventArgs e)
        {
            try
            {
                // Uses the real time since the previous tick or Start rather than the 1000 ms
                // interval, so timer delays don't accumulate. A zero reference gives a zero step.
                // For example, Start at T followed by a tick at T+1.02 s adds 1.02 s.
                long NyTid = DateTime.Now.Ticks;
                long Diff = 0;
                if (StartaKlockanTicks > 0)
                    Diff = NyTid - StartaKlockanTicks;
                StartaKlockanTicks = NyTid;

                TimeSpan span = new TimeSpan(Diff);
                if (IncCount == true)
                {
                    TotalTid += span;
                }
                else
                {
                    // Counting down subtracts only when the result stays non-negative; otherwise
                    // TotalTid is left as it is. For example, with 0.5 s left and a 1.0 s step,
                    // 0.5 s remains and displays as 0:0:0.
                    if (TotalTid.Ticks - Diff >= 0)
                        TotalTid -= span;
                }
                PrintTime();
                // The alarm is checked on every tick, after the display update.
                ChechIfLarmPageShouldTrigger();
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTT.SekundTimer_Tick", exc.Message);
            }
        }

        /// <summary>
        /// For example, 1 hour 30 minutes gives 36,000,000,000 + 18,000,000,000 = 54,000,000,000
        /// ticks.
        /// </summary>
        private long TriggTicks()
        {
            return TriggvalueTimmar * TimeSpan.TicksPerHour +
                TriggvalueMinuter * TimeSpan.TicksPerMinute +
                TriggvalueSekunder * TimeSpan.TicksPerSecond;
        }

        /// <summary>
        /// Shows the alarm page once when the threshold is reached and arms LarmTimer for repeats.
        /// Nothing happens unless Larmsida is non-negative and names an existing window. Falling
        /// back below the threshold clears the latch and stops LarmTimer, so the next crossing
        /// alarms again.
        /// </summary>
        public void ChechIfLarmPageShouldTrigger()
        {
            try
            {
                if (Larmsida >= 0 && WB.P.getWindow(Larmsida) != null)
                {
                    if (IncCount == true)
                    {
                        // The trigger is compared as one total duration, e.g. trigger 1:30:00 is
                        // met at 2:10:00, and hours beyond 24 are included.
                        if (TotalTid.Ticks >= TriggTicks())
                        {
                            if (Larmsida >= 0 && WB.P.getWindow(Larmsida) != null && isTriggerd == false)
                                WB.P.ShowWindow(Larmsida);
                            // Repeats need ReuccuringLarm and a positive LarmIntervall, and
                            // LarmIntervall stays 0 until it is set.
                            if (ReuccuringLarm == true && LarmIntervall > 0 && LarmTimer.Enabled == false)
                                LarmTimer.Enabled = true;
                            isTriggerd = true;
                        }
                        else
                        {
                            isTriggerd = false;
                            LarmTimer.Enabled = false;
                        }
                    }

                    if (IncCount == false)
                    {
                        // Whole seconds, as shown: counting down stops short of zero.
                        if (TriggTicks() / TimeSpan.TicksPerSecond >= (long)TotalTid.TotalSeconds)
                        {
                            if (Larmsida >= 0 && WB.P.getWindow(Larmsida) != null && isTriggerd == false)
                                WB.P.ShowWindow(Larmsida);
                            if (ReuccuringLarm == true && LarmIntervall > 0 && LarmTimer.Enabled == false)
                                LarmTimer.Enabled = true;
                            isTriggerd = true;
                        }
                        else
                        {
                            isTriggerd = false;
                            LarmTimer.Enabled = false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTT.ChechIfLarmPageShouldTrigger", exc.Message);
            }
        }
        /// <summary>
        /// Repeats the alarm on each interval while the threshold holds, and turns itself off once
        /// the time falls back below it.
        /// </summary>
        private void LarmTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (Larmsida >= 0)
                {
                    if (IncCount == true)
                    {
                        if (TotalTid.Ticks >= TriggTicks())
                        {
                            // Unlike ChechIfLarmPageShouldTrigger, the timer ignores isTriggerd so
                            // the page reopens on each interval.
                            if (Larmsida >= 0 && WB.P.getWindow(Larmsida) != null)
                                WB.P.ShowWindow(Larmsida);
                            isTriggerd = true;
                        }
                        else
                        {
                            isTriggerd = false;
                            LarmTimer.Enabled = false;
                        }
                    }

                    if (IncCount == false)
                    {
                        // For example, a trigger of 0:01:00 is 60 seconds. At 60.4 s left, the
                        // truncated 60 meets it and the page reappears on each interval.
                        if (TriggTicks() / TimeSpan.TicksPerSecond >= (long)TotalTid.TotalSeconds)
                        {
                            if (Larmsida >= 0 && WB.P.getWindow(Larmsida) != null)
                                WB.P.ShowWindow(Larmsida);
                            isTriggerd = true;
                        }
                        else
                        {
                            isTriggerd = false;
                            LarmTimer.Enabled = false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTT.ChechIfLarmPageShouldTrigger", exc.Message);
            }
        }
    }

}
