using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    /// <summary>
    /// Value control with decrease/increase images
    /// </summary>
    public class CValueTextImg : Panel
    {
        #region Variables
        /// <summary>
        /// Represents whether the control is locked against input (default is unlocked)
        /// </summary>
        private bool cLocked;
        /// <summary>
        /// Left text of the control, default as "" (empty)
        /// </summary>
        private Label cText1;
        /// <summary>
        /// Center text of the control, empty as default
        /// </summary>
        private Label cText2;
        /// <summary>
        /// Right text of the control, empty as default
        /// </summary>
        private Label cText3;
        //Decimal values
        private bool cDecimal;
        /// <summary>
        /// Selects the decimal step (0.1, 0.2 or 0.5) used when Decimal is true.
        /// </summary>
        private TDecimalSteg cDecimalSteg;

        /// <summary>
        /// Smallest bitvalue (default 0)
        /// </summary>
        private int cBitMin;
        /// <summary>
        /// Largest bitvalue (default 100)
        /// </summary>
        private int cBitMax;
        /// <summary>
        /// Bitvalue of the Control, between Minvalue and Maxvalue, default 0
        /// </summary>
        private byte cBitValue;
        /// <summary>
        /// Bitvalue of the Control's step size (default 1)
        /// </summary>
        private int cBitStep;
        /// <summary>
        /// Overflow flag (default false)
        /// </summary>
        private bool cOverflow;
        /// <summary>
        /// Lowest value (default 0)
        /// </summary>
        private int cValueMin;
        /// <summary>
        /// Highest value (default 10)
        /// </summary>
        private int cValueMax;
        // Panels
        /// <summary>
        /// Left panel, contains Dec image
        /// </summary>
        private Panel P_left;
        /// <summary>
        /// Center panel, contains the text fields
        /// </summary>
        private Panel P_center;
        /// <summary>
        /// Right panel, contains Inc image
        /// </summary>
        private Panel P_right;
        /// <summary>
        /// Filename for left image (minus sign icon)
        /// </summary>
        private string cLeftImageStr;
        /// <summary>
        /// Filename for the right image (plus sign icon)
        /// </summary>
        private string cRightImageStr;
        /// <summary>
        /// Right picture (Inc)
        /// </summary>
        private PictureBox cInc;
        /// <summary>
        /// Left picture (Dec)
        /// </summary>
        private PictureBox cDec;
        /// <summary>
        /// Timer for repeatedly pushing the buttons (while being pressed)
        /// </summary>
        protected Timer ClickTimer;
        /// <summary>
        /// Timer for changing the speed of the repetition (while pushing buttons)
        /// </summary>
        protected Timer ChangeStepTimer;
 
        #region New in XP
        /// <summary>
        /// Is true when Inc is pushed
        /// </summary>
        public bool INC;
        /// <summary>
        /// Is true when button Inc or Dec is pushed
        /// </summary>
        public bool Pushed;
        #endregion

        private byte cNedtrycktID;
        private byte cNedtrycktPort;
        private byte cStepID;
        private byte cStepPort;
        private int cTimerStep1;
        private int cTimerStep2;
        public WhiteBoard WB;
        #endregion

        /// <summary>
        /// Triggers when the bitvalue has been set
        /// </summary>
        public event ChangedEventHandler DataUpdated;

        /// <summary>
        /// Raises the DataUpdated event
        /// </summary>
        /// <param name="e">Event arguments</param>
        public virtual void OnDataUpdated(EventArgs e)
        {
            // Raised after every BitValue assignment, including assignments outside BitMin..BitMax
            // that were not stored.
            if (DataUpdated != null)
                DataUpdated(this, e);
        }

        /// <summary>
        /// Draws / Redraw the entire control
        /// </summary>
        public CValueTextImg()
        {
            InitializeComponent();
            WB = WhiteBoard.GetInstance();
            try
            {
                cLocked = false;
                // Initialize Timers
                ClickTimer = new Timer();
                ClickTimer.Enabled = false;
                ClickTimer.Tick += new EventHandler(ClickTimer_Tick);
                ChangeStepTimer = new Timer();
                ChangeStepTimer.Enabled = false;
                // After a button has been held for 1500 ms, repetition switches from TimerStep1 to
                // TimerStep2. With the defaults, that is every 200 ms (5 steps per second) and
                // then every 40 ms (25 steps per second).
                ChangeStepTimer.Interval = 1500;
                ChangeStepTimer.Tick += new EventHandler(ChangeStepTimer_Tick);
                TimerStep1 = 200;
                TimerStep2 = 40;

                // Initialize panels
                P_left = new Panel();
                P_center = new Panel();
                P_right = new Panel();
                P_left.Parent = this;
                P_center.Parent = this;
                P_right.Parent = this;
                Controls.Add(P_left);
                Controls.Add(P_center);
                Controls.Add(P_right);


                // The step must be at least 1 for the buttons to change the value; this sets that
                // default before any input.
                BitStep = 1;
                Overflow = false;

                // Initialize decimal
                cDec = new PictureBox();
                cInc = new PictureBox();
                P_left.Controls.Add(cDec);
                P_right.Controls.Add(cInc);

                cDec.SizeMode = PictureBoxSizeMode.CenterImage;
                cDec.MouseDown += new MouseEventHandler(cDec_MouseDown);
                cDec.MouseUp += new MouseEventHandler(cDec_MouseUp);
                // On a tap, Click gives the single step. MouseDown has already started ClickTimer,
                // so only a hold longer than TimerStep1 adds repeated steps.
                cDec.Click += new EventHandler(cDec_Click);

                cInc.SizeMode = PictureBoxSizeMode.CenterImage;
                cInc.MouseDown += new MouseEventHandler(cInc_MouseDown);
                cInc.MouseUp += new MouseEventHandler(cInc_MouseUp);
                cInc.Click += new EventHandler(cInc_Click);

                // Initialize text-elements
                cText1 = new Label();
                cText2 = new Label();
                cText3 = new Label();
                cText1.Parent = P_center;
                cText2.Parent = P_center;
                cText3.Parent = P_center;
                P_center.Controls.Add(cText1);
                P_center.Controls.Add(cText2);
                P_center.Controls.Add(cText3);
                cText1.TextAlign = ContentAlignment.TopLeft;
                cText2.TextAlign = ContentAlignment.TopCenter;
                cText3.TextAlign = ContentAlignment.TopRight;
               

                // Lays out the inner panels once for the initial size. Afterwards, Resize keeps
                // the layout in step with the control.
                ValueText_Resize(this, EventArgs.Empty);
                this.Resize += new EventHandler(ValueText_Resize);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTImg.ValueTextImage", ex.Message);
            }
            // Registration comes after the try block, so it happens even if building the children
            // failed.
            TouchPad.RegisterControls(this);
        }

        #region Properties
        /// <summary>
        /// Getting/Setting whether the control is locked against input
        /// </summary>
        public bool Locked
        {
            get { return cLocked; }
            set { cLocked = value; }
        }
        /// <summary>
        /// Gettings/Setting the lefthand text of the control
        /// </summary>
        public string Text1
        {
            get { return cText1.Text; }
            set { cText1.Text = value; }
        }

        /// <summary>
        /// Getting/Setting the righthand text of the control
        /// </summary>
        public string Text3
        {
            get { return cText3.Text; }
            set { cText3.Text = value; }
        }

        /// <summary>
        /// Getting/Setting the setting ID of the control (the setting that is sent)
        /// </summary>
        public byte NedtrycktID
        {
            get
            {
                return cNedtrycktID;
            }
            set
            {
                try
                {
                    cNedtrycktID = value;
                    // The ID is passed to WB.setAktivaUt as soon as it is assigned, before any
                    // value is sent with it.
                    WB.setAktivaUt(cNedtrycktID, true);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTImg.NedtrycktID", ex.Message);
                }
            }
        }

        /// <summary>
        /// Getting/Setting the setting port of the control (the port the settings is sent through)
        /// </summary>
        public byte NedtrycktPort
        {
            get
            {
                return cNedtrycktPort;
            }
            set
            {
                cNedtrycktPort = value;
            }
        }

        /// <summary>
        /// Getting/Setting overflow property of the control (default false)
        /// </summary>
        public bool Overflow
        {
            get
            {
                return cOverflow;
            }
            set
            {
                cOverflow = value;
            }
        }

        /// <summary>
        /// Getting/Setting the step (for example '0.5v') ID of the control (the setting that is sent)
        /// </summary>
        public byte StepID
        {
            get
            {
                return cStepID;
            }
            set
            {
                try
                {
                    cStepID = value;
                    // The step ID is registered with WB.setAktivaUt in the same way as
                    // NedtrycktID.
                    WB.setAktivaUt(cStepID, true);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTImg.StepID", ex.Message);
                }
            }
        }

        /// <summary>
        /// Getting/Setting the step port of the control (the port the settings is sent through)
        /// </summary>
        public byte StepPort
        {
            get
            {
                return cStepPort;
            }
            set
            {
                cStepPort = value;
            }
        }

        /// <summary>
        /// Getting/Setting if control should show decimal values (default false)
        /// </summary>
        public bool Decimal
        {
            get
            {
                return cDecimal;
            }
            set
            {
                try
                {
                    cDecimal = value;
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("ValueText.Decimal", ex.Message);
                }
            }
        }

        /// <summary>
        /// Getting/Setting the enum corresponding to the decimal value of the control
        /// </summary>
        public TDecimalSteg DecimalSteg
        {
            get
            {
                return cDecimalSteg;
            }
            set
            {
                try
                {
                    // Only the three known steps are stored; any other value keeps the previous
                    // one. The currently stored step is sent in every case, so StepID and StepPort
                    // must be set before this property.
                    if (value == TDecimalSteg.TKommaEtt || value == TDecimalSteg.TKommaTva || value == TDecimalSteg.TKommaFem)
                    {
                        cDecimalSteg = value;
                    }
                    // Step codes sent on the bus are 1, 2 and 5 for the 0.1, 0.2 and 0.5 steps.
                    // Anything else sends 0.
                    switch (cDecimalSteg)
                    {
                        case TDecimalSteg.TKommaEtt:
                            WB.SetDataToSend(StepID, StepPort, 1);
                            break;
                        case TDecimalSteg.TKommaTva:
                            WB.SetDataToSend(StepID, StepPort, 2);
                            break;
                        case TDecimalSteg.TKommaFem:
                            WB.SetDataToSend(StepID, StepPort, 5);
                            break;
                        default:
                            WB.SetDataToSend(StepID, StepPort, 0);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("ValueText.DecimalSteg", ex.Message);
                }
            }
        }

        /// <summary>
        /// Getting/Setting BitMin value (default 0)
        /// </summary>
        public int BitMin
        {
            get
            {
                return cBitMin;
            }
            set
            {
                cBitMin = value;
            }
        }

        /// <summary>
        /// Getting/Setting BitMax value (default 100)
        /// </summary>
        public int BitMax
        {
            get
            {
                return cBitMax;
            }
            set
            {
                cBitMax = value;
            }
        }

        /// <summary>
        /// Getting/Setting BitStep bitvalue (default 1)
        /// </summary>
        public int BitStep
        {
            get
            {
                return cBitStep;
            }
            set
            {
                cBitStep = value;
            }
        }

        /// <summary>
        /// Getting/Setting the Bitvalue of the control (default 0)
        /// </summary>
        public byte BitValue
        {
            get
            {
                return cBitValue;
            }
            set
            {
                try
                {
                    // Set value
                    if (value <= BitMax && value >= BitMin)
                    {
                        // A value outside BitMin..BitMax is neither stored nor sent. The text
                        // below is still recomputed from the old value, and DataUpdated still
                        // fires.
                        cBitValue = value;
                        // The value is sent immediately on every accepted change, so holding a
                        // button sends one message per ClickTimer tick.
                        WB.SetDataToSend(NedtrycktID, NedtrycktPort, cBitValue);
                    }
                    // Corresponding decimal value
                    if (BitMax != BitMin)
                    {
                        // When BitMin equals BitMax, the text is never updated, because the
                        // mapping below would divide by zero.
                        float range = 0;
                        if (!Decimal)
                        {
                            // Linear map from the bit range to the value range. For example,
                            // values 0..10 over bits 0..100 give range 0.1, so bit 57 shows 6,
                            // because 5.7 is rounded to a whole number.
                            range = (float)(ValueMax - ValueMin) / (float)(BitMax - BitMin);
                            cText2.Text = Convert.ToString(Convert.ToInt32((range * (cBitValue - BitMin)) + ValueMin));
                        }
                        else
                        {
                            // Decimal mode ignores ValueMin and ValueMax and shows BitValue times
                            // the step. For example, bit 25 with the 0.5 step shows 12.5. With no
                            // step selected, range stays 0 and the text shows 0.
                            switch (DecimalSteg)
                            {
                                case TDecimalSteg.TKommaEtt:
                                    range = 0.1f;
                                    break;
                                case TDecimalSteg.TKommaTva:
                                    range = 0.2f;
                                    break;
                                case TDecimalSteg.TKommaFem:
                                    range = 0.5f;
                                    break;
                            }
                            // Pulls a value that lies outside the limits, for instance after
                            // BitMin or BitMax changed, back to the nearest limit. The clamped
                            // value is not sent.
                            if (BitValue < BitMin)
                            {
                                cBitValue = (byte)BitMin;
                                cText2.Text = Convert.ToString((BitValue) * range);
                            }
                            else if (BitValue > BitMax)
                            {
                                cBitValue = (byte)BitMax;
                                cText2.Text = Convert.ToString((BitValue) * range);
                            }
                            else
                                cText2.Text = Convert.ToString((BitValue) * range);
                        }
                    }
                    // Listeners are told after the text is updated, so they see the new display.
                    OnDataUpdated(EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTImg.BitValue", ex.Message);
                }
            }

        }

        /// <summary>
        /// Getting/Setting the value (default 0)
        /// </summary>
        public int ValueMin
        {
            get
            {
                return cValueMin;
            }
            set
            {
                cValueMin = value;
            }
        }

        /// <summary>
        /// Getting/Setting the value (default 10)
        /// </summary>
        public int ValueMax
        {
            get
            {
                return cValueMax;
            }
            set
            {
                cValueMax = value;
            }
        }

        /// <summary>
        /// Getting/Setting the lefthand image filename (minus sign, default empty)
        /// </summary>
        public string LeftImageStr
        {
            get
            {
                return cLeftImageStr;
            }
            set
            {
                try
                {
                    // Image file names are resolved relative to the folder of the executing
                    // assembly.
                    string appPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if (WB.FileExists(appPath + "\\" + value))
                    {
                        cLeftImageStr = value;
                        // The image is loaded before the layout is redone, because the side panel
                        // widths follow the image widths.
                        cDec.Image = new Bitmap(appPath + "\\" + value);
                        ValueText_Resize(this, EventArgs.Empty);
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);

                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTImg.LeftImageStr", ex.Message);
                }
            }
        }

        /// <summary>
        /// Getting/Setting the righthand image filename (plus sign, default empty)
        /// </summary>
        public string RightImageStr
        {
            get
            {
                return cRightImageStr;
            }
            set
            {
                try
                {
                    string appPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if (WB.FileExists(appPath + "\\" + value))
                    {
                        cRightImageStr = value;
                        cInc.Image = new Bitmap(appPath + "\\" + value);
                        ValueText_Resize(this, EventArgs.Empty);
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTImg.RightImageStr", ex.Message);
                }
            }
        }


        /// <summary>
        /// Getting/Setting the left (Dec panel) image
        /// </summary>
        Image ImgDec
        {
            get
            {
                return cDec.Image;
            }
            set
            {
                cDec.Image = value;
            }
        }

        /// <summary>
        /// Getting/Setting the right (Inc panel) image
        /// </summary>
        Image ImgInc
        {
            get
            {
                return cInc.Image;
            }
            set
            {
                cInc.Image = value;
            }
        }

        /// <summary>
        /// Getting/Setting the background color of the control
        /// </summary>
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
                    // Change color on all inner panels
                    P_left.BackColor = value;
                    P_center.BackColor = value;
                    P_right.BackColor = value;
                    cText1.BackColor = value;
                    cText2.BackColor = value;
                    cText3.BackColor = value;
                    cInc.BackColor = value;
                    cDec.BackColor = value;
                    this.Invalidate();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTImg.BackColor", ex.Message);
                }
            }
        }

        /// <summary>
        /// Getting/Setting the foreground color of the control
        /// </summary>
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
                    // Change color on all inner panels
                    P_left.ForeColor = value;
                    P_center.ForeColor = value;
                    P_right.ForeColor = value;
                    cText1.ForeColor = value;
                    cText2.ForeColor = value;
                    cText3.ForeColor = value;
                    cInc.ForeColor = value;
                    cDec.ForeColor = value;
                    this.Invalidate();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTImg.ForeColor", ex.Message);
                }
            }
        }

        /// <summary>
        /// Getting/Setting the font of the control
        /// </summary>
        public Font FontSettings
        {
            get { return cText1.Font; }
            set
            {
                try
                {
                    cText1.Font = new Font(value.Name, value.Size, value.Style);
                    cText2.Font = new Font(value.Name, value.Size, value.Style);
                    cText3.Font = new Font(value.Name, value.Size, value.Style);
                    this.Invalidate();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTImg.Font", ex.Message);
                }
            }
        }

        #endregion


        /// <summary>
        /// Event that triggers on the picturebox.Click event of the increasing button (Inc)
        /// </summary>
        public event EventHandler IncClick
        {
            // Outside handlers are added next to the internal cInc_Click, which has already been
            // subscribed, so the value changes before they run.
            add { cInc.Click += new EventHandler(value); }
            remove { cInc.Click -= new EventHandler(value); }
        }

        /// <summary>
        /// Event that triggers on the picturebox.Click event of the decreasing button (Dec)
        /// </summary>
        public event EventHandler DecClick
        {
            // Works like IncClick for the minus button.
            add { cDec.Click += new EventHandler(value); }
            remove { cDec.Click -= new EventHandler(value); }
        }


        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Redraws the control to fit a resized control
        /// Is invoked on resizeevent
        /// </summary>
        /// <param name="sender">Sender of the resize event (This)</param>
        /// <param name="e">Arguments of the Event</param>
        void ValueText_Resize(object sender, EventArgs e)
        {
            try
            {
                // Position left panel
                P_left.Left = 0;
                // Without an image, the side panel is 30 px wide.
                if (cDec.Image != null)
                    P_left.Width = cDec.Image.Width;
                else
                    P_left.Width = 30;
                P_left.Height = this.Height;
                // Position right panel
                if (cInc.Image != null)
                {
                    // The right panel is anchored to the right edge, and the center panel takes
                    // whatever width is left between the two side panels.
                    P_right.Left = this.Width - cInc.Image.Width;
                    P_right.Width = cInc.Image.Width;
                    P_right.Height = this.Height;
                }
                else
                {
                    P_right.Left = this.Width - 30;
                    P_right.Width = 30;
                    P_right.Height = this.Height;
                }

                // Position center panel
                P_center.Left = P_left.Width;
                P_center.Width = this.Width - P_left.Width - P_right.Width;
                P_center.Height = this.Height;

                // Position the text items
                cText1.Left = 0;
                cText1.Height = this.Height;
                // The center area is split 50/25/25 among left text, value and right text. For
                // example, 200 px gives 100, 50 and 50 px.
                cText1.Width = Convert.ToInt32(P_center.Width * 0.50);

                cText2.Left = Convert.ToInt32(P_center.Width * 0.50);
                cText2.Height = this.Height;
                cText2.Width = Convert.ToInt32(P_center.Width * 0.25);
                
                cText3.Left = Convert.ToInt32(P_center.Width * 0.75);
                cText3.Height = this.Height;
                cText3.Width = Convert.ToInt32(P_center.Width * 0.25);
                // Position images
                cInc.Height = P_right.Height;
                cDec.Height = P_left.Height;

                cDec.Width = P_left.Width;
                cInc.Width = P_right.Width;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTImg.ValueText_Resize", ex.Message);
            }
        }

        #region Properties
        /// <summary>
        /// Getting/Setting timer step 1 (default 200)
        /// </summary>
        public int TimerStep1
        {
            get
            {
                return cTimerStep1;
            }
            set
            {
                cTimerStep1 = value;
            }
        }

        /// <summary>
        /// Getting/Setting timer step 2 (default 40)
        /// </summary>
        public int TimerStep2
        {
            get
            {
                return cTimerStep2;
            }
            set
            {
                cTimerStep2 = value;
            }
        }
        #endregion



        #region PB-Events

        /// <summary>
        /// Inc panel clicked
        /// </summary>
        /// <param name="sender">Sender of the push event (Inc panel)</param>
        /// <param name="e">Arguments of the mouseclick</param>
        protected void cInc_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                // Pushed is set even when the control is locked. Only the timers depend on Locked.
                Pushed = true;
                if (!Locked)
                {
                    INC = true;
                    // Start up the click timer, which is responsible for increasing and decreasing value
                    // while pushing the buttons
                    ClickTimer.Interval = TimerStep1;
                    // The first repeat comes TimerStep1 ms after the press. ChangeStepTimer later
                    // switches to the faster TimerStep2.
                    ClickTimer.Enabled = true;
                    ChangeStepTimer.Enabled = true;
                }
                // Else throw open the lockedform
                else
                {
                    // A locked control opens a new LockedForm on every press instead of changing
                    // the value.
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTImg.cInc_MouseDown", ex.Message);
            }
        }

        /// <summary>
        /// Inc panel released
        /// </summary>
        /// <param name="sender">Sender of the release event (Inc panel)</param>
        /// <param name="e">Arguments of the mouseclick</param>
        protected void cInc_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                // Disable timers, whenever mouse is released
                ClickTimer.Enabled = false;
                ChangeStepTimer.Enabled = false;
                // Both timers stop on release, so the next press starts again at the slow rate.
                Pushed = false;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTImg.cInc_MouseUp", ex.Message);
            }
        }
        /// <summary>
        /// Inc panel clicked quickly
        /// </summary>
        /// <param name="sender">Sender of the inc event (Inc panel)</param>
        /// <param name="e">Arguments of the mouseclick</param>
        protected void cInc_Click(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                INC = true;
                Pushed = true;
                // With Overflow, stepping past BitMax wraps to BitMin. Without it, the value is
                // clamped to BitMax. For example, with BitMax 100, step 3 and value 99, the result
                // is BitMin with wrap and 100 without it.
                if (!Locked)
                    if (Overflow)
                        // Boundaries
                        if ((BitValue + BitStep) > BitMax)
                            BitValue = Convert.ToByte(BitMin);
                        else
                            BitValue = Convert.ToByte(BitValue + BitStep);
                    else if ((BitValue + BitStep) <= BitMax)
                        BitValue = Convert.ToByte(BitValue + BitStep);
                    else
                        BitValue = Convert.ToByte(BitMax);
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTImg.cInc_Click", ex.Message);
            }
        }

        /// <summary>
        /// Dec panel clicked
        /// </summary>
        /// <param name="sender">Sender of the mousedown event (Dec panel)</param>
        /// <param name="e">Arguments of the mouseclick</param>
        protected void cDec_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                // Works like cInc_MouseDown, except that INC is cleared so timer ticks count down.
                Pushed = true;
                if (!Locked)
                {
                    INC = false;
                    // Start up the click timer, which is responsible for increasing and decreasing value
                    // while pushing the buttons
                    ClickTimer.Interval = TimerStep1;
                    ClickTimer.Enabled = true;
                    ChangeStepTimer.Enabled = true;
                }
                // Else throw open the lockedform
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTImg.cDec_MouseDown", ex.Message);
            }
        }

        /// <summary>
        /// Dec panel released
        /// </summary>
        /// <param name="sender">Sender of the release event (Dec panel)</param>
        /// <param name="e">Arguments of the mouseclick</param>
        protected void cDec_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                // Disable timers, whenever mouse is released
                ClickTimer.Enabled = false;
                ChangeStepTimer.Enabled = false;
                // Like cInc_MouseUp, this ends repetition and the fast rate.
                Pushed = false;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTImg.cDec_MouseUp", ex.Message);
            }
        }
        /// <summary>
        /// Dec panel clicked
        /// </summary>
        /// <param name="sender">Sender of the dec click event (Dec panel)</param>
        /// <param name="e">Arguments of the mouseclick</param>
        protected void cDec_Click(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                Pushed = true;
                INC = false;
                // BitValue - BitStep is computed as int, so it can drop below zero for the
                // comparison. Only in-range results reach Convert.ToByte when BitMin is 0 or more.
                // Wrap goes to BitMax, and clamping goes to BitMin.
                if (!Locked)
                    if (Overflow)
                        // Boundaries
                        if (BitValue - BitStep < BitMin)
                            BitValue = Convert.ToByte(BitMax);
                        else
                            BitValue = Convert.ToByte(BitValue - BitStep);
                    else if ((BitValue - BitStep) >= BitMin)
                        BitValue = Convert.ToByte(BitValue - BitStep);
                    else
                        BitValue = Convert.ToByte(BitMin);
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTImg.cDec_Click", ex.Message);
            }
        }
        #endregion

        #region Timer-Events
        /// <summary>
        /// Responsible for updating the spead of the inc/dec button
        /// Timer event
        /// </summary>
        /// <param name="sender">Timer calling the event</param>
        /// <param name="e">Event arguments</param>
        void ChangeStepTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog(); // Update watchdog
                // One-shot: after the rate switches, this timer stops itself. It runs again only
                // on the next MouseDown.
                ClickTimer.Interval = TimerStep2;
                ChangeStepTimer.Enabled = false;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTImg.ChangeStepTimer_Tick", ex.Message);
            }
        }

        /// <summary>
        /// Responsible for increasing/decreasing value while button is pressed
        /// Timer event
        /// </summary>
        /// <param name="sender">Timer calling the event</param>
        /// <param name="e">Event arguments</param>
        void ClickTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog(); // Update watchdog
                // On held repeats without Overflow, the value stops one step short of a limit it
                // would pass, unlike the click handlers, which clamp onto the limit. With
                // Overflow, it wraps the same way as the clicks.
                if (!Locked)
                    if (Overflow)
                        // Boundaries
                        if (INC)
                            if ((BitValue + BitStep) > BitMax)
                                BitValue = Convert.ToByte(BitMin);
                            else
                                BitValue = Convert.ToByte(BitValue + BitStep);
                        else if ((BitValue - BitStep) < BitMin)
                            BitValue = Convert.ToByte(BitMax);
                        else
                            BitValue = Convert.ToByte(BitValue - BitStep);
                    else if (INC)
                    {
                        // For example, with BitMax 100, step 3 and value 99, holding Inc leaves
                        // the value at 99.
                        if ((BitValue + BitStep) <= BitMax)
                            BitValue = Convert.ToByte(BitValue + BitStep);
                    }
                    else if ((BitValue - BitStep) >= BitMin)
                        BitValue = Convert.ToByte(BitValue - BitStep);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTImg.ClickTimer_Tick", ex.Message);
            }
        }
        #endregion

    }
} // namespace
