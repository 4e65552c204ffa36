/*
 * Shows two minute-of-day values, each as HH:MM between a decrement and an increment picture
 * button, and uses them as the start and end of a night window. A press on a button changes the
 * value by Step once through Click. Holding the button repeats the step from a click timer, which
 * speeds up after a second timer fires once. Button, timer and Value changes go through the
 * BitValue1 or BitValue2 setter, which keeps the value within 0 to BitMax and rewrites the middle
 * label of that row. A one-second mode timer compares the clock with the window and, only when the
 * state flips, sends 1 or 0 through the WhiteBoard object under NedtrycktID and NedtrycktPort.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace JalnoNia
{
    /// <summary>
    /// Panel holding two rows, each made of a left, a center and a right sub-panel. Row 1 uses the
    /// controls ending in 1 and labels cText1 to cText3; row 2 uses those ending in 2 and labels
    /// cText4 to cText6.
    /// </summary>
    public class CValueTextTimeMode : Panel
    {

        #region Variables

        /// <summary>
        /// Upper bound in minutes, 60 * 24 = 1440, inclusive, so the largest value shown is 24:00,
        /// while BitMin = 0 shows 00:00.
        /// </summary>
        private const int BitMax = 60 * 24;
        private const int BitMin = 0;
        /// <summary>
        /// While true, the row 1 buttons change nothing and open a LockedForm instead; cLocked2
        /// does the same for row 2.
        /// </summary>
        private bool cLocked1 = false;
        private bool cLocked2 = false;

        private Label cText1;
        private Label cText2;
        private Label cText3;
        private Label cText4;
        private Label cText5;
        private Label cText6;

        /// <summary>
        /// ClickTimer1 repeats the row 1 step while a button is held, and ChangeStepTimer1 fires
        /// once, 1500 ms after the press, to shorten ClickTimer1's interval; the timers ending in 2
        /// do the same for row 2.
        /// </summary>
        protected System.Windows.Forms.Timer ClickTimer1;
        protected System.Windows.Forms.Timer ChangeStepTimer1;
        protected System.Windows.Forms.Timer ClickTimer2;
        protected System.Windows.Forms.Timer ChangeStepTimer2;
        /// <summary>
        /// Ticks every 1000 ms from the end of construction on and drives the night check.
        /// </summary>
        protected System.Windows.Forms.Timer ModeTimer;

        /// <summary>
        /// Direction of the current press: true steps up, false steps down. It is set on MouseDown
        /// and Click and read by the click timer tick.
        /// </summary>
        public bool INC1;
        public bool INC2;

        /// <summary>
        /// Set true on MouseDown and Click of a row's button, and back to false on MouseUp.
        /// </summary>
        public bool Pushed1;
        public bool Pushed2;
        /// <summary>
        /// Minutes added or removed per step; the constructor sets 1.
        /// </summary>
        private int cStep;
        /// <summary>
        /// Current minute values of the two rows; IsNight reads row 1 as the night start and row 2
        /// as the night end.
        /// </summary>
        private int cBitValue1;
        private int cBitValue2;
        /// <summary>
        /// Last state sent by ModeTimer_Tick, kept so a state is sent once per crossing and not on
        /// every tick.
        /// </summary>
        public bool NightMode;

        /// <summary>
        /// Passed as the first two arguments of WB.SetDataToSend when the night state changes.
        /// </summary>
        private byte cNedtrycktID;
        private byte cNedtrycktPort;

        /// <summary>
        /// Last value given through Value1 or Value2. The buttons and timers change only the
        /// BitValue fields, so these can differ from what is shown.
        /// </summary>
        private int cValue1;
        private int cValue2;

        /// <summary>
        /// Repeat intervals in ms: cTimerStep1 is used from the press on, cTimerStep2 once
        /// ChangeStepTimer has fired.
        /// </summary>
        private int cTimerStep1;
        private int cTimerStep2;

        /// <summary>
        /// The left panel holds the decrement button, the center panel the three labels, and the
        /// right panel the increment button; suffix 1 is the top row, 2 the row below.
        /// </summary>
        private Panel P_left1;
        private Panel P_left2;
        private Panel P_center1;
        private Panel P_center2;
        private Panel P_right1;
        private Panel P_right2;

        /// <summary>
        /// Image file names relative to the program folder, stored only after the image has loaded.
        /// </summary>
        private string cLeftImageStr1;
        private string cRightImageStr1;
        private string cLeftImageStr2;
        private string cRightImageStr2;

        /// <summary>
        /// Their images set the side panels' sizes in ValueTextTimeMode_Resize.
        /// </summary>
        private PictureBox cInc1;
        private PictureBox cDec1;
        private PictureBox cInc2;
        private PictureBox cDec2;

        /// <summary>
        /// Object from WhiteBoard.GetInstance(), used for error reports, the watchdog, the locked
        /// form and sending the night state.
        /// </summary>
        public WhiteBoard WB;

        #endregion Variables

        #region Initialize

        /// <summary>
        /// Constructor
        /// </summary>
        public CValueTextTimeMode()
            : base()
        {

            // InitializeComponent is empty; the rest of the constructor builds the timers, panels,
            // buttons and labels in code.
            InitializeComponent();
            // WB is set before the try block because its catch reports through WB.
            WB = WhiteBoard.GetInstance();

            // An exception anywhere in setup is reported through WB.NotifyAboutError, and the
            // steps after it are not done.
            try
            {
                #region	TimerSettings

                cLocked1 = false;
                ClickTimer1 = new System.Windows.Forms.Timer();
                this.ClickTimer1.Enabled = false;
                this.ClickTimer1.Tick += new System.EventHandler(this.ClickTimer1_Tick);
                ChangeStepTimer1 = new System.Windows.Forms.Timer();
                this.ChangeStepTimer1.Enabled = false;
                // The hold must last 1500 ms before the repeat speeds up.
                this.ChangeStepTimer1.Interval = 1500;
                this.ChangeStepTimer1.Tick += new System.EventHandler(this.ChangeStepTimer1_Tick);

                cLocked2 = false;
                ClickTimer2 = new System.Windows.Forms.Timer();
                this.ClickTimer2.Enabled = false;
                this.ClickTimer2.Tick += new System.EventHandler(this.ClickTimer2_Tick);
                ChangeStepTimer2 = new System.Windows.Forms.Timer();
                this.ChangeStepTimer2.Enabled = false;
                this.ChangeStepTimer2.Interval = 1500;
                this.ChangeStepTimer2.Tick += new System.EventHandler(this.ChangeStepTimer2_Tick);

                // Its interval and start come at the end of the constructor, once the parts it
                // reads exist.
                ModeTimer = new System.Windows.Forms.Timer();
                this.ModeTimer.Enabled = false;
                this.ModeTimer.Tick += new System.EventHandler(this.ModeTimer_Tick);


                // A hold first repeats every 200 ms and, after 1.5 s, every 40 ms.
                TimerStep1 = 200;
                TimerStep2 = 40;


                #endregion	TimerSettings

                #region Panels
                this.P_left1 = new Panel();
                this.P_left2 = new Panel();
                this.P_center1 = new Panel();
                this.P_center2 = new Panel();
                this.P_right1 = new Panel();
                this.P_right2 = new Panel();

                P_left1.Parent = this;
                P_left2.Parent = this;
                P_center1.Parent = this;
                P_center2.Parent = this;
                P_right1.Parent = this;
                P_right2.Parent = this;

                this.Controls.Add(this.P_left1);
                this.Controls.Add(this.P_left2);
                this.Controls.Add(this.P_center1);
                this.Controls.Add(this.P_center2);
                this.Controls.Add(this.P_right1);
                this.Controls.Add(this.P_right2);

                #endregion Panels

                #region PictureBox

                this.cDec1 = new System.Windows.Forms.PictureBox();
                this.cInc1 = new System.Windows.Forms.PictureBox();

                // Decrement buttons sit in the left panels and increment buttons in the right
                // ones.
                this.P_left1.Controls.Add(this.cDec1);
                this.P_right1.Controls.Add(this.cInc1);

                this.cDec2 = new System.Windows.Forms.PictureBox();
                this.cInc2 = new System.Windows.Forms.PictureBox();

                this.P_left2.Controls.Add(this.cDec2);
                this.P_right2.Controls.Add(this.cInc2);


                #endregion PictureBox

                this.cDec1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                // MouseDown and MouseUp start and stop the hold repeat. Click, which WinForms
                // raises after MouseUp, adds the single step of each press.
                this.cDec1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cDec1_MouseDown);
                this.cDec1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cDec1_MouseUp);
                this.cDec1.Click += new System.EventHandler(this.cDec1_Click);

                this.cInc1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.cInc1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cInc1_MouseDown);
                this.cInc1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cInc1_MouseUp);
                this.cInc1.Click += new System.EventHandler(this.cInc1_Click);




                this.cDec2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.cDec2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cDec2_MouseDown);
                this.cDec2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cDec2_MouseUp);
                this.cDec2.Click += new System.EventHandler(this.cDec2_Click);

                this.cInc2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.cInc2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cInc2_MouseDown);
                this.cInc2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cInc2_MouseUp);
                this.cInc2.Click += new System.EventHandler(this.cInc2_Click);


                #region Labels (Text)

                this.cText1 = new Label();
                this.cText2 = new Label();
                this.cText3 = new Label();
                this.cText4 = new Label();
                this.cText5 = new Label();
                this.cText6 = new Label();

                // Labels 1 to 3 share the top center panel and 4 to 6 the lower one; the middle
                // label of each row, cText2 or cText5, shows the time.
                this.cText1.Parent = this.P_center1;
                this.cText2.Parent = this.P_center1;
                this.cText3.Parent = this.P_center1;
                this.cText4.Parent = this.P_center2;
                this.cText5.Parent = this.P_center2;
                this.cText6.Parent = this.P_center2;

                this.P_center1.Controls.Add(this.cText1);
                this.P_center1.Controls.Add(this.cText2);
                this.P_center1.Controls.Add(this.cText3);
                this.P_center2.Controls.Add(this.cText4);
                this.P_center2.Controls.Add(this.cText5);
                this.P_center2.Controls.Add(this.cText6);

                this.cText1.TextAlign = System.Drawing.ContentAlignment.TopLeft;
                this.cText2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
                this.cText3.TextAlign = System.Drawing.ContentAlignment.TopRight;
                this.cText4.TextAlign = System.Drawing.ContentAlignment.TopLeft;
                this.cText5.TextAlign = System.Drawing.ContentAlignment.TopCenter;
                this.cText6.TextAlign = System.Drawing.ContentAlignment.TopRight;



                #endregion Labels (Text)





                // Lays out once with the current size before hooking Resize, so later size changes
                // lay out through the same method.
                ValueTextTimeMode_Resize(this, EventArgs.Empty);
                this.Resize += new System.EventHandler(this.ValueTextTimeMode_Resize);


                #region DefaultValues

                this.Step = 1;

                #endregion DefaultValues

                // The mode timer starts only after all the setup above.
                this.ModeTimer.Interval = 1000;
                this.ModeTimer.Enabled = true;


            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.ValueTextTimeMode", exc.Message);
            }

            // Sits outside the try, so it runs even when setup has failed.
            TouchPad.RegisterControls(this);

        }//ValueTextTimeMode
        #endregion Constructors & Destructor

        /// <summary>
        /// Writes minutes of the day as HH:MM into cText2, each part padded to two digits. For 754:
        /// h = (754 - 34) / 60 = 12 and m = 34, giving 12:34. For 65 it gives 01:05, and for BitMax
        /// it gives 24:00.
        /// </summary>
        public void WriteTime1(int hours_and_minutes)
        {
            int h = 0;
            int m = 0;

            // Subtracting the remainder first makes the division exact; for values of zero or more
            // it equals plain integer division.
            h = (hours_and_minutes - hours_and_minutes % 60) / 60;
            m = hours_and_minutes % 60;

            if (h < 10)
            {
                if (m < 10)
                {
                    this.cText2.Text = "0" + Convert.ToString(h) + ":0" + Convert.ToString(m);
                }
                else
                {
                    this.cText2.Text = "0" + Convert.ToString(h) + ":" + Convert.ToString(m);
                }
            }
            else
            {
                if (m < 10)
                {
                    this.cText2.Text = Convert.ToString(h) + ":0" + Convert.ToString(m);
                }
                else
                {
                    this.cText2.Text = Convert.ToString(h) + ":" + Convert.ToString(m);
                }
            }
        }
        /// <summary>
        /// Same formatting as WriteTime1, written to cText5 for row 2.
        /// </summary>
        public void WriteTime2(int hours_and_minutes)
        {
            int h = 0;
            int m = 0;

            h = (hours_and_minutes - hours_and_minutes % 60) / 60;
            m = hours_and_minutes % 60;

            if (h < 10)
            {
                if (m < 10)
                {
                    this.cText5.Text = "0" + Convert.ToString(h) + ":0" + Convert.ToString(m);
                }
                else
                {
                    this.cText5.Text = "0" + Convert.ToString(h) + ":" + Convert.ToString(m);
                }
            }
            else
            {
                if (m < 10)
                {
                    this.cText5.Text = Convert.ToString(h) + ":0" + Convert.ToString(m);
                }
                else
                {
                    this.cText5.Text = Convert.ToString(h) + ":" + Convert.ToString(m);
                }
            }
        }



        #region Properties

        #region Behavior


        /// <summary>
        /// Every row 1 button and timer handler reads this before changing the value.
        /// </summary>
        public bool Locked1
        {
            get { return cLocked1; }
            set { cLocked1 = value; }
        }

        public bool Locked2
        {
            get { return cLocked2; }
            set { cLocked2 = value; }
        }

        #endregion Behavior

        #region Labels

        /// <summary>
        /// Side labels of each row: left (Text1, Text4) and right (Text3, Text6). The middle labels
        /// are written only by WriteTime1 and WriteTime2.
        /// </summary>
        public string Text1
        {
            get { return this.cText1.Text; }
            set { this.cText1.Text = value; }
        }

        public string Text3
        {
            get { return this.cText3.Text; }
            set { this.cText3.Text = value; }
        }

        public string Text4
        {
            get { return this.cText4.Text; }
            set { this.cText4.Text = value; }
        }

        public string Text6
        {
            get { return this.cText6.Text; }
            set { this.cText6.Text = value; }
        }



        #endregion Labels

        #region Behavior

        /// <summary>
        /// Stores the value and then calls WB.setAktivaUt with it and true. Because the value is
        /// assigned first, it stays stored even if that call throws and the error is reported.
        /// </summary>
        public byte NedtrycktID
        {
            get { return this.cNedtrycktID; }
            set
            {
                try
                {
                    this.cNedtrycktID = value;
                    WB.setAktivaUt(this.cNedtrycktID, true);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTImg.NedtrycktID", exc.Message);
                }
            }
        }
        /// <summary>
        /// Plain store; ModeTimer_Tick reads it when sending.
        /// </summary>
        public byte NedtrycktPort
        {
            get { return this.cNedtrycktPort; }
            set
            {
                this.cNedtrycktPort = value;
            }
        }
        /// <summary>
        /// No range check. A Step of 0 makes the buttons do nothing. A Step above BitMax lets Click
        /// jump to a limit, while the timer ticks leave the value where it is.
        /// </summary>
        public int Step
        {
            get { return this.cStep; }
            set
            {
                this.cStep = value;
            }
        }

        /// <summary>
        /// Takes the value only when it is within 0 to BitMax; otherwise the stored value stays.
        /// Either way the label is redrawn from the stored value: setting 1500 while 600 is stored
        /// keeps 600 and shows 10:00.
        /// </summary>
        public int BitValue1
        {
            get { return this.cBitValue1; }
            set
            {
                try
                {
                    if (value <= BitMax && value >= 0)
                        this.cBitValue1 = value;
                    if (this.BitValue1 < BitMin)
                        this.WriteTime1(BitMin);
                    else if (this.BitValue1 > BitMax)
                        this.WriteTime1(BitMax);
                    else
                        this.WriteTime1(this.BitValue1);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTTM.BitValue1", exc.Message);
                }
            }
        }
        /// <summary>
        /// Same rules as BitValue1, for the row 2 value and cText5.
        /// </summary>
        public int BitValue2
        {
            get { return this.cBitValue2; }
            set
            {
                try
                {
                    if (value <= BitMax && value >= 0)
                        this.cBitValue2 = value;
                    if (this.BitValue2 < BitMin)
                        this.WriteTime2(BitMin);
                    else if (this.BitValue2 > BitMax)
                        this.WriteTime2(BitMax);
                    else
                        this.WriteTime2(this.BitValue2);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTTM.BitValue2", exc.Message);
                }
            }
        }

        /// <summary>
        /// Ignores values outside 0 to BitMax entirely. A value in range is stored here and also
        /// passed to BitValue1, which updates the display.
        /// </summary>
        public int Value1
        {
            get { return this.cValue1; }
            set
            {
                if (value <= BitMax && value >= 0)
                {
                    this.cValue1 = value;
                    this.BitValue1 = value;
                }
            }
        }
        /// <summary>
        /// Same as Value1, for row 2.
        /// </summary>
        public int Value2
        {
            get { return this.cValue2; }
            set
            {
                if (value <= BitMax && value >= 0)
                {
                    this.cValue2 = value;
                    this.BitValue2 = value;
                }
            }
        }
        #endregion Behavior

        #region Images

        /// <summary>
        /// Looks for the file in the folder of the executing assembly's first module, joined with a
        /// backslash. If WB.FileExists reports it, the bitmap becomes the row 1 decrement image,
        /// the name is stored, and the layout is redone so the panels take the image size.
        /// Otherwise a message box names the file, and the stored name stays.
        /// </summary>
        public string LeftImageStr1
        {
            get { return this.cLeftImageStr1; }
            set
            {
                try
                {
                    String fullPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if (WB.FileExists(fullPath + "\\" + value))
                    {
                        this.cLeftImageStr1 = value;
                        this.cDec1.Image = new Bitmap(fullPath + "\\" + value);
                        this.ValueTextTimeMode_Resize(this, EventArgs.Empty);
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTTM.LeftImageStr1", exc.Message);
                }
            }
        }

        /// <summary>
        /// Same steps as LeftImageStr1, for the row 1 increment button.
        /// </summary>
        public string RightImageStr1
        {
            get { return this.cRightImageStr1; }
            set
            {
                try
                {
                    String fullPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if (WB.FileExists(fullPath + "\\" + value))
                    {
                        this.cRightImageStr1 = value;
                        this.cInc1.Image = new Bitmap(fullPath + "\\" + value);
                        this.ValueTextTimeMode_Resize(this, EventArgs.Empty);
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTTM.RightImageStr1", exc.Message);
                }
            }
        }

        /// <summary>
        /// Same steps as LeftImageStr1, for the row 2 decrement button.
        /// </summary>
        public string LeftImageStr2
        {
            get { return this.cLeftImageStr2; }
            set
            {
                try
                {
                    String fullPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if (WB.FileExists(fullPath + "\\" + value))
                    {
                        this.cLeftImageStr2 = value;
                        this.cDec2.Image = new Bitmap(fullPath + "\\" + value);
                        this.ValueTextTimeMode_Resize(this, EventArgs.Empty);
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTTM.LeftImageStr2", exc.Message);
                }
            }
        }

        /// <summary>
        /// Same steps as LeftImageStr1, for the row 2 increment button.
        /// </summary>
        public string RightImageStr2
        {
            get { return this.cRightImageStr2; }
            set
            {
                try
                {
                    String fullPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if (WB.FileExists(fullPath + "\\" + value))
                    {
                        this.cRightImageStr2 = value;
                        this.cInc2.Image = new Bitmap(fullPath + "\\" + value);
                        this.ValueTextTimeMode_Resize(this, EventArgs.Empty);
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTTM.RightImageStr2", exc.Message);
                }
            }
        }


        /// <summary>
        /// Direct access to the button images, without the file lookup or the new layout done by
        /// the Str properties.
        /// </summary>
        private Image ImgDec1
        {
            get { return this.cDec1.Image; }
            set { this.cDec1.Image = value; }
        }

        private Image ImgInc1
        {
            get { return this.cInc1.Image; }
            set { this.cInc1.Image = value; }
        }

        private Image ImgDec2
        {
            get { return this.cDec2.Image; }
            set { this.cDec2.Image = value; }
        }

        private Image ImgInc2
        {
            get { return this.cInc2.Image; }
            set { this.cInc2.Image = value; }
        }

        #endregion Images

        #region Appearance

        /// <summary>
        /// Applies the colour to this panel and to every sub-panel, label and button, so the whole
        /// control shows one background.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                try
                {
                    base.BackColor = value;
                    this.P_left1.BackColor = value;
                    this.P_left2.BackColor = value;
                    this.P_center1.BackColor = value;
                    this.P_center2.BackColor = value;
                    this.P_right1.BackColor = value;
                    this.P_right2.BackColor = value;
                    this.cText1.BackColor = value;
                    this.cText2.BackColor = value;
                    this.cText3.BackColor = value;
                    this.cText4.BackColor = value;
                    this.cText5.BackColor = value;
                    this.cText6.BackColor = value;
                    this.cInc1.BackColor = value;
                    this.cDec1.BackColor = value;
                    this.cInc2.BackColor = value;
                    this.cDec2.BackColor = value;
                    this.Invalidate();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTTM.BackColor", exc.Message);
                }
            }
        }

        /// <summary>
        /// Passes the text colour to the same child controls as BackColor.
        /// </summary>
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                try
                {
                    base.ForeColor = value;
                    this.P_left1.ForeColor = value;
                    this.P_left2.ForeColor = value;
                    this.P_center1.ForeColor = value;
                    this.P_center2.ForeColor = value;
                    this.P_right1.ForeColor = value;
                    this.P_right2.ForeColor = value;
                    this.cText1.ForeColor = value;
                    this.cText2.ForeColor = value;
                    this.cText3.ForeColor = value;
                    this.cText4.ForeColor = value;
                    this.cText5.ForeColor = value;
                    this.cText6.ForeColor = value;
                    this.cInc1.ForeColor = value;
                    this.cDec1.ForeColor = value;
                    this.cInc2.ForeColor = value;
                    this.cDec2.ForeColor = value;
                    this.Invalidate();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTTM.ForeColor", exc.Message);
                }
            }
        }

        /// <summary>
        /// Gives each of the six labels its own new Font built from the name, size and style of the
        /// value, and the getter returns cText1's font. A null value throws inside the try and is
        /// reported.
        /// </summary>
        public Font FontSettings
        {
            get { return this.cText1.Font; }
            set
            {
                try
                {
                    this.cText1.Font = new Font(value.Name, value.Size, value.Style);
                    this.cText2.Font = new Font(value.Name, value.Size, value.Style);
                    this.cText3.Font = new Font(value.Name, value.Size, value.Style);
                    this.cText4.Font = new Font(value.Name, value.Size, value.Style);
                    this.cText5.Font = new Font(value.Name, value.Size, value.Style);
                    this.cText6.Font = new Font(value.Name, value.Size, value.Style);
                    this.Invalidate();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VTTM.Font", exc.Message);
                }
            }
        }


        #endregion Appearance

        #region Events
        /// <summary>
        /// Inc1 Event when choosen.
        /// </summary>
        public event System.EventHandler IncClick1
        {
            // Subscribers are added to the button's own Click after cInc1_Click, which the
            // constructor added, so they run once the value has already been stepped.
            add
            {
                cInc1.Click += value;
            }
            remove
            {
                cInc1.Click -= value;
            }
        }

        /// <summary>
        /// Dec1 Event when choosen.
        /// </summary>
        public event System.EventHandler DecClick1
        {
            // Forwards to cDec1.Click in the same way that IncClick1 forwards to cInc1.Click.
            add
            {
                cDec1.Click += value;
            }
            remove
            {
                cDec1.Click -= value;
            }
        }

        /// <summary>
        /// Inc2 Event when choosen.
        /// </summary>
        public event System.EventHandler IncClick2
        {
            // Forwards to cInc2.Click in the same way as IncClick1.
            add
            {
                cInc2.Click += value;
            }
            remove
            {
                cInc2.Click -= value;
            }
        }

        /// <summary>
        /// Dec2 Event when choosen.
        /// </summary>
        public event System.EventHandler DecClick2
        {
            // Forwards to cDec2.Click in the same way as IncClick1.
            add
            {
                cDec2.Click += value;
            }
            remove
            {
                cDec2.Click -= value;
            }
        }


        #endregion Events
        #endregion Properties
        #region Methods

        /// <summary>
        /// Empty; all child controls are created in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #region Paint

        /// <summary>
        /// Lays out both rows: the side panels take their size from the button images, the center
        /// panels fill the width left over, and the labels split each center panel 45 / 35 / 20
        /// percent. Runs at construction, on every resize and after each image loads; any exception
        /// is reported through WB.
        /// </summary>
        void ValueTextTimeMode_Resize(object sender, EventArgs e)
        {
            try
            {
                #region Left hand side
                this.P_left1.Left = 0;
                this.P_left2.Left = 0;
                // Row 2 sits directly under row 1, using the panel heights from the previous pass,
                // which are set further down.
                this.P_left2.Top = P_left1.Height;
                this.P_right2.Top = P_right1.Height;

                // Both left panels share one width: the row 1 decrement image's width, else the
                // row 2 image's width, else 30 pixels.
                if (this.cDec1.Image != null)
                {
                    this.P_left1.Width = this.cDec1.Image.Width;
                    this.P_left2.Width = this.cDec1.Image.Width;
                }
                else if (this.cDec2.Image != null)
                {
                    this.P_left1.Width = this.cDec2.Image.Width;
                    this.P_left2.Width = this.cDec2.Image.Width;
                }
                else
                {
                    this.P_left1.Width = 30;
                    this.P_left2.Width = 30;
                }

                // Each side panel's height follows its own button image.
                this.P_left1.Height = this.cDec1.Image.Height;
                this.P_left2.Height = this.cDec2.Image.Height;
                this.P_right1.Height = this.cInc1.Image.Height;
                this.P_right2.Height = this.cInc2.Image.Height;

                #endregion Left hand side

                #region Right hand side

                // The right panels are pinned to the right edge, with the width of the row 1
                // increment image, else the row 2 image, else 30 pixels. For example, a 400-wide
                // control with a 40-pixel image puts them at x = 360.
                if (this.cInc1.Image != null)
                {
                    this.P_right1.Left = this.Width - this.cInc1.Image.Width;
                    this.P_right2.Left = this.Width - this.cInc1.Image.Width;
                    this.P_right1.Width = this.cInc1.Image.Width;
                    this.P_right2.Width = this.cInc1.Image.Width;
                    this.P_right1.Height = this.cInc1.Image.Height;
                    this.P_right2.Height = this.cInc1.Image.Height;

                }
                else if (this.cInc2.Image != null)
                {
                    this.P_right1.Left = this.Width - this.cInc2.Image.Width;
                    this.P_right2.Left = this.Width - this.cInc2.Image.Width;
                    this.P_right1.Width = this.cInc2.Image.Width;
                    this.P_right2.Width = this.cInc2.Image.Width;
                    this.P_right1.Height = this.cInc2.Image.Height;
                    this.P_right2.Height = this.cInc2.Image.Height;
                }
                else
                {
                    this.P_right1.Left = this.Width - 30;
                    this.P_right2.Left = this.Width - 30;
                    this.P_right1.Width = 30;
                    this.P_right2.Width = 30;
                    this.P_right1.Height = 30;
                    this.P_right2.Height = 30;
                }
                #endregion Right hand side

                #region Center
                // The center panels start after the left column and take what the sides leave: 400
                // - 40 - 40 = 320 wide in the example above. The lower center panel starts at the
                // row 1 decrement image's height and takes the rest of the control's height.
                this.P_center1.Left = this.P_left1.Width;
                this.P_center2.Left = this.P_left1.Width;
                this.P_center2.Top = this.cDec1.Image.Height;
                this.P_center1.Width = this.Width - this.P_left1.Width - this.P_right1.Width;
                this.P_center2.Width = this.P_center1.Width;
                this.P_center1.Height = this.cDec1.Image.Height;
                this.P_center2.Height = this.Height - this.cDec1.Image.Height;
                #endregion Center

                #region Text/Labels

                // With a center width of 320, cText1 spans 0 to 144, cText2 spans 144 to 256 and
                // cText3 spans 256 to 320. Each label is as tall as the whole control and is cut
                // off by its center panel.
                this.cText1.Left = 0;
                this.cText1.Height = this.Height;
                this.cText1.Width = Convert.ToInt32(this.P_center1.Width * 0.45);
                this.cText2.Left = Convert.ToInt32(this.P_center1.Width * 0.45);
                this.cText2.Height = this.Height;
                this.cText2.Width = Convert.ToInt32(this.P_center1.Width * 0.35);
                this.cText3.Left = Convert.ToInt32(this.P_center1.Width * 0.8);
                this.cText3.Height = this.Height;
                this.cText3.Width = Convert.ToInt32(this.P_center1.Width * 0.2);

                // Row 2 labels use P_center1's width, which P_center2 was just given.
                this.cText4.Left = 0;
                this.cText4.Height = this.Height;
                this.cText4.Width = Convert.ToInt32(this.P_center1.Width * 0.45);
                this.cText5.Left = Convert.ToInt32(this.P_center1.Width * 0.45);
                this.cText5.Height = this.Height;
                this.cText5.Width = Convert.ToInt32(this.P_center1.Width * 0.35);
                this.cText6.Left = Convert.ToInt32(this.P_center1.Width * 0.8);
                this.cText6.Height = this.Height;
                this.cText6.Width = Convert.ToInt32(this.P_center1.Width * 0.2);
                #endregion Text/Labels

                #region Images
                // Each button fills its side panel, so the whole panel area takes the press.
                this.cInc1.Height = this.P_right1.Height;
                this.cDec1.Height = this.P_left1.Height;
                this.cDec1.Width = this.P_left1.Width;
                this.cInc1.Width = this.P_right1.Width;
                this.cInc2.Height = this.P_right2.Height;
                this.cDec2.Height = this.P_left2.Height;
                this.cDec2.Width = this.P_left2.Width;
                this.cInc2.Width = this.P_right2.Width;
                #endregion Images
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.ValueTextTimeMode_Resize", exc.Message);
            }
        }

        #region UpDown
        /// <summary>
        /// Repeat intervals in ms shared by both rows: TimerStep1 right after a press, TimerStep2
        /// once ChangeStepTimer has fired.
        /// </summary>
        public int TimerStep1
        {
            get { return this.cTimerStep1; }
            set { this.cTimerStep1 = value; }
        }
        public int TimerStep2
        {
            get { return this.cTimerStep2; }
            set { this.cTimerStep2 = value; }
        }

        /// <summary>
        /// Starts a hold on the row 1 increment button: sets the direction, sets the repeat to
        /// TimerStep1, and starts ChangeStepTimer1 for the later speed-up. The first repeated step
        /// comes one TimerStep1 after the press. When the row is locked, a LockedForm is shown
        /// instead.
        /// </summary>
        protected void cInc1_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.Pushed1 = true;
                if (!this.Locked1)
                {
                    this.INC1 = true;									// hold bool to determine the direction, change value as well as control the repeated ticks
                    // Setting the interval here undoes the speed-up left over from the previous
                    // hold.
                    this.ClickTimer1.Interval = TimerStep1;
                    this.ClickTimer1.Enabled = true;
                    this.ChangeStepTimer1.Enabled = true;
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cInc1_MouseDown", exc.Message);
            }
        }
        /// <summary>
        /// Stops both timers and so the repeat. A ChangeStepTimer1 that has not fired yet stops
        /// too, so the next press waits the full 1500 ms again.
        /// </summary>
        protected void cInc1_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.ClickTimer1.Enabled = false;
                this.ChangeStepTimer1.Enabled = false;
                this.Pushed1 = false;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cInc1_MouseUp", exc.Message);
            }
        }
        /// <summary>
        /// Adds one Step to row 1, clamped to BitMax: with Step 5 and a value of 1438 it sets 1440.
        /// Raised after MouseUp, so a held press gets this step on top of the repeated ones. A 100
        /// ms tap ends before the first 200 ms tick and changes the value only here.
        /// </summary>
        protected void cInc1_Click(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.INC1 = true;
                this.Pushed1 = true;

                if (!this.Locked1)
                    if (this.BitValue1 + this.Step <= BitMax)
                        this.BitValue1 = Convert.ToInt16(this.BitValue1 + this.Step);
                    else
                        this.BitValue1 = Convert.ToInt16(BitMax);
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cInc1_Click", exc.Message);
            }
        }
        /// <summary>
        /// Same as cInc1_MouseDown, with the direction set to down.
        /// </summary>
        protected void cDec1_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.Pushed1 = true;
                if (!this.Locked1)
                {
                    this.INC1 = false;									// hold bool to determine the direction, change value as well as control the repeated ticks
                    this.ClickTimer1.Interval = TimerStep1;
                    this.ClickTimer1.Enabled = true;
                    this.ChangeStepTimer1.Enabled = true;
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cDec1_MouseDown", exc.Message);
            }
        }
        /// <summary>
        /// Same as cInc1_MouseUp; ends a hold on the row 1 decrement button.
        /// </summary>
        protected void cDec1_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.ClickTimer1.Enabled = false;
                this.ChangeStepTimer1.Enabled = false;
                this.Pushed1 = false;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cDec1_MouseUp", exc.Message);
            }
        }
        /// <summary>
        /// Subtracts one Step from row 1, clamped at BitMin: with Step 5 and a value of 3 it sets
        /// 0.
        /// </summary>
        protected void cDec1_Click(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.Pushed1 = true;
                this.INC1 = false;

                if (!this.Locked1)
                    if (this.BitValue1 - this.Step >= BitMin)
                        this.BitValue1 = Convert.ToInt16(this.BitValue1 - this.Step);
                    else
                        this.BitValue1 = Convert.ToInt16(BitMin);
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cDec1_Click", exc.Message);
            }
        }

        /// <summary>
        /// Row 2 counterpart of cInc1_MouseDown; its first repeat interval is also TimerStep1.
        /// </summary>
        protected void cInc2_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.Pushed2 = true;
                if (!this.Locked2)
                {
                    this.INC2 = true;									// hold bool to determine the direction, change value as well as control the repeated ticks
                    this.ClickTimer2.Interval = TimerStep1;
                    this.ClickTimer2.Enabled = true;
                    this.ChangeStepTimer2.Enabled = true;
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cInc2_MouseDown", exc.Message);
            }
        }
        /// <summary>
        /// Row 2 counterpart of cInc1_MouseUp.
        /// </summary>
        protected void cInc2_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.ClickTimer2.Enabled = false;
                this.ChangeStepTimer2.Enabled = false;
                this.Pushed2 = false;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cInc2_MouseUp", exc.Message);
            }
        }
        /// <summary>
        /// Row 2 counterpart of cInc1_Click, clamped to BitMax.
        /// </summary>
        protected void cInc2_Click(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.INC2 = true;
                this.Pushed2 = true;

                if (!this.Locked2)
                    if (this.BitValue2 + this.Step <= BitMax)
                        this.BitValue2 = Convert.ToInt16(this.BitValue2 + this.Step);
                    else
                        this.BitValue2 = Convert.ToInt16(BitMax);
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cInc2_Click", exc.Message);
            }
        }
        /// <summary>
        /// Row 2 counterpart of cDec1_MouseDown.
        /// </summary>
        protected void cDec2_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.Pushed2 = true;
                if (!this.Locked2)
                {
                    this.INC2 = false;									// hold bool to determine the direction, change value as well as control the repeated ticks
                    this.ClickTimer2.Interval = TimerStep1;
                    this.ClickTimer2.Enabled = true;
                    this.ChangeStepTimer2.Enabled = true;
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cDec2_MouseDown", exc.Message);
            }
        }
        /// <summary>
        /// Row 2 counterpart of cDec1_MouseUp.
        /// </summary>
        protected void cDec2_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.ClickTimer2.Enabled = false;
                this.ChangeStepTimer2.Enabled = false;
                this.Pushed2 = false;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cDec2_MouseUp", exc.Message);
            }
        }
        /// <summary>
        /// Row 2 counterpart of cDec1_Click, clamped at BitMin.
        /// </summary>
        protected void cDec2_Click(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                this.Pushed2 = true;
                this.INC2 = false;

                if (!this.Locked2)
                    if (this.BitValue2 - this.Step >= BitMin)
                        this.BitValue2 = Convert.ToInt16(this.BitValue2 - this.Step);
                    else
                        this.BitValue2 = Convert.ToInt16(BitMin);
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.cDec2_Click", exc.Message);
            }
        }

        // timers for incrementing and decrementing the variable
        private void ChangeStepTimer1_Tick(object sender, EventArgs e)
        {
            // Fires once per hold, 1500 ms after the press: it switches the repeat to TimerStep2
            // and stops itself. A 3-second hold thus gives about 7 steps at 200 ms, then about 37
            // at 40 ms, plus the step from Click.
            try
            {
                WB.updateWatchdog();
                this.ClickTimer1.Interval = this.TimerStep2;
                this.ChangeStepTimer1.Enabled = false;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.ChangeStepTimer1_Tick", exc.Message);
            }
        }

        /// <summary>
        /// One repeated step of row 1 in the direction INC1 holds. Locked1 is checked on every
        /// tick, so locking during a hold stops the changes.
        /// </summary>
        private void ClickTimer1_Tick(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                if (!this.Locked1)
                    if (this.INC1)
                    {
                        // Unlike Click, a step that would pass a limit is skipped instead of
                        // clamped: with Step 5, a value of 1438 stays 1438.
                        if (this.BitValue1 + this.Step <= BitMax)
                            this.BitValue1 = Convert.ToInt16(this.BitValue1 + this.Step);
                    }
                    else
                        if (this.BitValue1 - this.Step >= BitMin)
                            this.BitValue1 = Convert.ToInt16(this.BitValue1 - this.Step);
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.ClickTimer1_Tick", exc.Message);
            }
        }
        private void ChangeStepTimer2_Tick(object sender, EventArgs e)
        {
            try
            {
                // Row 2 counterpart of ChangeStepTimer1_Tick.
                WB.updateWatchdog();
                this.ClickTimer2.Interval = this.TimerStep2;
                this.ChangeStepTimer2.Enabled = false;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.ChangeStepTimer2_Tick", exc.Message);
            }
        }

        private void ClickTimer2_Tick(object sender, EventArgs e)
        {
            try
            {
                // Row 2 counterpart of ClickTimer1_Tick, skipping steps that would pass a limit.
                WB.updateWatchdog();
                if (!this.Locked2)
                    if (this.INC2)
                    {
                        if (this.BitValue2 + this.Step <= BitMax)
                            this.BitValue2 = Convert.ToInt16(this.BitValue2 + this.Step);
                    }
                    else
                        if (this.BitValue2 - this.Step >= BitMin)
                            this.BitValue2 = Convert.ToInt16(this.BitValue2 - this.Step);
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.ClickTimer2_Tick", exc.Message);
            }
        }

        /// <summary>
        /// Runs once a second (Interval 1000, set in the constructor). NightMode remembers the last
        /// state sent, so SetDataToSend fires only when the clock crosses a limit. The state starts
        /// as false, so the first tick inside the night window sends 1.
        /// </summary>
        /// <summary>
        /// Whether minute of day value (0..1439) lies in the night from BitValue1 (start) to
        /// BitValue2 (end): across midnight when the start is not earlier than the end, else the
        /// span within the same day.
        /// </summary>
        public bool IsNight(int value)
        {
            // When start equals end, the first branch covers every minute. For example, with both
            // at 480, any value is either at least 480 or below it, so the whole day counts as
            // night.
            return BitValue1 >= BitValue2
                ? (value >= BitValue1 || value < BitValue2)
                : (value >= BitValue1 && value < BitValue2);
        }

        private void ModeTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                int value;
                WB.updateWatchdog();

                // Minute of the day from the local clock, in the same units as BitValue1 and
                // BitValue2; 14:05 gives 14 * 60 + 5 = 845.
                value = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
                bool inNight = IsNight(value);
                if (NightMode == false)
                {
                    // Night runs from BitValue1 (start) across midnight to BitValue2 (end). With
                    // start 1320 (22:00) and end 360 (06:00), 23:30 = 1410 and 02:00 = 120 both
                    // enter night. If the start is earlier than the end, e.g. start 360 and end
                    // 1320, night is the span within the same day from start to end.
                    if (inNight)
                    {
                        NightMode = true;
                        // On entering night, sends 1 to the target given by NedtrycktID and
                        // NedtrycktPort.
                        WB.SetDataToSend(this.NedtrycktID, this.NedtrycktPort, 1);
                    }
                }
                else
                {
                    if (!inNight)
                    {
                        // Leaving night sends 0 once, at the first tick outside the window.
                        NightMode = false;
                        //Normal mode
                        WB.SetDataToSend(this.NedtrycktID, this.NedtrycktPort, 0);
                    }
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VTTM.ModeTimer_Tick", exc.Message);
            }

        }
        #endregion UpDown

        #endregion Paint

        #endregion Methods

	}
}
