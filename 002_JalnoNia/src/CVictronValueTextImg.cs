/*
 * Panel editor for one byte setting held in WB.Victron, with a decrement picture on the left,
 * three labels in the middle and an increment picture on the right. The byte, BitValue, is stepped
 * by BitStep within BitMin..BitMax, and the middle label shows it mapped linearly onto
 * ValueMin..ValueMax. Each write to BitValue is pushed to setMaxAmp or setShoreAmp according to
 * Type, and VictronDataChanged pulls the stored value back in. Holding a button repeats steps
 * through ClickTimer, first every TimerStep1 ms and then, once ChangeStepTimer fires after 1500
 * ms, every TimerStep2 ms. While Locked is set, presses open a LockedForm instead of changing the
 * value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace JalnoNia
{
    public class CVictronValueTextImg : Panel
    {

        /// <summary>
        /// When true, every press and click opens a LockedForm, and ClickTimer ticks leave the
        /// value unchanged.
        /// </summary>
        private bool cLocked = false;
        private Label cText1;
        private Label cText2;
        private Label cText3;

        /// <summary>
        /// Raw limits for cBitValue; together with cValueMin and cValueMax they set the scale used
        /// by DrawScaledValue.
        /// </summary>
        private Int32 cBitMin;
        private Int32 cBitMax;
        private Byte cBitValue;
        /// <summary>
        /// Amount added or subtracted per click or timer tick; the constructor sets it to 1.
        /// </summary>
        private Int32 cBitStep;
        private VitronSettingsType cType;

        private Int32 cValueMin;
        private Int32 cValueMax;

        private Panel P_left;
        private Panel P_center;
        private Panel P_right;

        private String cLeftImageStr;
        private String cRightImageStr;
        private PictureBox cInc;
        private PictureBox cDec;

        /// <summary>
        /// ClickTimer repeats a step while a button is held, and its interval starts at TimerStep1
        /// for each press. ChangeStepTimer switches that interval to TimerStep2 once.
        /// </summary>
        protected Timer ClickTimer;
        protected Timer ChangeStepTimer;

        /// <summary>
        /// Direction read by ClickTimer_Tick: true steps up and false steps down; the mouse-down
        /// and click handlers set it.
        /// </summary>
        public Boolean INC;
        public Boolean Pushed;

        private Int32 cTimerStep1;
        private Int32 cTimerStep2;


        public WhiteBoard WB;
        public CVictronValueTextImg()
        {
            InitializeComponent();

            WB = WhiteBoard.GetInstance();
            

            try
            {
                cLocked = false;

                ClickTimer = new Timer();
                ClickTimer.Enabled = false;
                ClickTimer.Tick += new EventHandler(ClickTimer_Tick);
                ChangeStepTimer = new Timer();
                ChangeStepTimer.Enabled = false;
                ChangeStepTimer.Interval = 1500;
                ChangeStepTimer.Tick += new EventHandler(ChangeStepTimer_Tick);


                // Defaults: 200 ms between repeated steps for the first 1500 ms of a hold, then 40
                // ms.
                TimerStep1 = 200;
                TimerStep2 = 40;

                P_left = new Panel();
                P_center = new Panel();
                P_right = new Panel();

                P_left.Parent = this;
                P_center.Parent = this;
                P_right.Parent = this;

                Controls.Add(P_left);
                Controls.Add(P_center);
                Controls.Add(P_right);

                BitStep = 1;

                cDec = new PictureBox();
                cInc = new PictureBox();

                // The left panel holds the decrement picture and the right panel the increment
                // picture; the image setters and ValueText_Resize depend on this pairing.
                P_left.Controls.Add(cDec);
                P_right.Controls.Add(cInc);

                cDec.SizeMode = PictureBoxSizeMode.CenterImage;
                cDec.MouseDown += new MouseEventHandler(cDec_MouseDown);
                cDec.MouseUp += new MouseEventHandler(cDec_MouseUp);
                cDec.Click += new EventHandler(cDec_Click);

                cInc.SizeMode = PictureBoxSizeMode.CenterImage;
                cInc.MouseDown += new MouseEventHandler(cInc_MouseDown);
                cInc.MouseUp += new MouseEventHandler(cInc_MouseUp);
                cInc.Click += new EventHandler(cInc_Click);


                cText1 = new Label();
                cText2 = new Label();
                cText3 = new Label();

                cText1.Parent = P_center;
                cText2.Parent = P_center;
                cText3.Parent = P_center;

                P_center.Controls.Add(cText1);
                P_center.Controls.Add(cText2);
                P_center.Controls.Add(cText3);

                // Each alignment matches the label's slot: Text1 fills the left half, the scaled
                // value the third quarter and Text3 the last quarter.
                cText1.TextAlign = ContentAlignment.TopLeft;
                cText2.TextAlign = ContentAlignment.TopCenter;
                cText3.TextAlign = ContentAlignment.TopRight;

                // Keeps BitValue in step with values that change elsewhere in WB.Victron.
                WB.Victron.VictronDataChanged += new EventVictronDataChanged(Victron_VictronDataChanged);

                // Lays out the children once at the starting size, because Resize only fires on
                // later size changes.
                ValueText_Resize(this, EventArgs.Empty);
                Resize += new EventHandler(ValueText_Resize);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueTextImg.CVictronValueTextImg", ex.Message);
            }
        }

        /// <summary>
        /// Reads the setting that matches Type and assigns it only when it differs. An unchanged
        /// value therefore is not written back through the BitValue setter and causes no redraw.
        /// Any other Type is ignored.
        /// </summary>
        private void Victron_VictronDataChanged()
        {
            if (cType == VitronSettingsType.MAX_CURRENT)
            {
                if (BitValue != WB.Victron.getMaxAmp())
                        BitValue = WB.Victron.getMaxAmp();
            }
            if (cType == VitronSettingsType.SHORE_CURRENT)
            {
                if (BitValue != WB.Victron.getShoreAmp())
                    BitValue = WB.Victron.getShoreAmp();
            }
        }

        public Boolean Locked
        {
            get { return cLocked; }
            set { cLocked = value; }
        }
        public String Text1
        {
            get { return cText1.Text; }
            set { cText1.Text = value; }
        }
        public String Text3
        {
            get { return cText3.Text; }
            set { cText3.Text = value; }
        }

        public Int32 BitMin
        {
            get { return cBitMin; }
            // Each of the four scale setters redraws at once, so the label is correct after the
            // last one is set, in any order.
            set
            {
                cBitMin = value;
                DrawScaledValue();
            }
        }
        public Int32 BitMax
        {
            get { return cBitMax; }
            set
            {
                cBitMax = value;
                DrawScaledValue();
            }
        }

        public Int32 BitStep
        {
            get { return cBitStep; }
            set { cBitStep = value; }
        }

        /// <summary>
        /// Storing a value also writes it to WB.Victron for MAX_CURRENT or SHORE_CURRENT, then
        /// redraws the middle label and redoes the layout. The setter itself does not clamp to
        /// BitMin..BitMax; the step handlers do that before assigning.
        /// </summary>
        public Byte BitValue
        {
            get { return cBitValue; }
            set
            {
                try
                {
                    if ((value <= 255) && (value >= 0))
                    {
                        cBitValue = value;
                        if (cType == VitronSettingsType.MAX_CURRENT)
                        {
                            WB.Victron.setMaxAmp(cBitValue);
                        }
                        if (cType == VitronSettingsType.SHORE_CURRENT) WB.Victron.setShoreAmp(cBitValue);

                        DrawScaledValue();
                        ValueText_Resize(this, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.BitValue", ex.Message);
                }
            }
        }

        /// <summary>
        /// Maps cBitValue linearly, with k as the value span per bit. With BitMin 0, BitMax 100,
        /// ValueMin 0, ValueMax 50 and cBitValue 37, k is 0.5 and the result 18.5 is rounded to
        /// even by Convert.ToInt32, giving 18. When BitMax equals BitMin, the label keeps its old
        /// text because k would need a division by zero.
        /// </summary>
        private void DrawScaledValue()
        {
            if (BitMax != BitMin)
            {
                // The float cast keeps the ratio fractional; in integer arithmetic a ratio such as
                // 50/100 would become 0.
                float k = (ValueMax - ValueMin) / ((float)(BitMax - BitMin));
                cText2.Text = Convert.ToString(Convert.ToInt32(k * (cBitValue - BitMin) + ValueMin));
            }
        }

        public Int32 ValueMin
        {
            get { return cValueMin; }
            set
            {
                cValueMin = value;
                DrawScaledValue();
            }
        }
        public Int32 ValueMax
        {
            get { return cValueMax; }
            set
            {
                cValueMax = value;
                DrawScaledValue();
            }
        }

        public VitronSettingsType Type
        {
            get { return cType; }
            set { cType = value; }
        }

        public String LeftImageStr
        {
            get { return cLeftImageStr; }
            // The file name is taken relative to the folder of this assembly's first module. If
            // the file is missing, a message box appears and the previous image and name stay.
            // After loading, the layout is redone so the left panel takes the new image's width.
            set
            {
                try
                {
                    string EntryAssemblyDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                    if (WB.FileExists(EntryAssemblyDir + @"\" + value))
                    {
                       
                        cLeftImageStr = value;
                        cDec.Image = new Bitmap(EntryAssemblyDir + @"\" + value);
                        ValueText_Resize(this, EventArgs.Empty);
                    }
                    else
                    {
                        MessageBox.Show("Can not find the image: " + value);
                    }
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.LeftImageStr", ex.Message);
                } 
            }
        }
        public String RightImageStr
        {
            get { return cRightImageStr; }
            // Works like LeftImageStr but loads the increment picture on the right.
            set
            {
                try
                {
                    string EntryAssemblyDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                    if (WB.FileExists(EntryAssemblyDir + @"\" + value))
                    {
                       
                        cRightImageStr = value;
                        cInc.Image = new Bitmap(EntryAssemblyDir + @"\" + value);
                        ValueText_Resize(this, EventArgs.Empty);
                    }
                    else
                    {
                        MessageBox.Show("Can not find the image: " + value);
                    }
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.RightImageStr", ex.Message);
                } 
            }
        }

        private Image ImgDec
        {
            get { return cDec.Image; }
            set { cDec.Image = value; }
        }

        private Image ImgInc
        {
            get { return cInc.Image; }
            set { cInc.Image = value; }
        }





        /// <summary>
        /// Copies the color to every child panel, label and picture so the control draws as one
        /// surface.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                try
                {
                    base.BackColor = value;
                    P_left.BackColor = value;
                    P_center.BackColor = value;
                    P_right.BackColor = value;

                    cText1.BackColor = value;
                    cText2.BackColor = value;
                    cText3.BackColor = value;
                    cInc.BackColor = value;
                    cDec.BackColor = value;

                    Invalidate();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.BackColor", ex.Message);
                }
            }
        }

        /// <summary>
        /// Passes the color to all child controls, the same way BackColor does.
        /// </summary>
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                try
                {
                    base.ForeColor = value;
                    P_left.ForeColor = value;
                    P_center.ForeColor = value;
                    P_right.ForeColor = value;

                    cText1.ForeColor = value;
                    cText2.ForeColor = value;
                    cText3.ForeColor = value;
                    cInc.ForeColor = value;
                    cDec.ForeColor = value;
                    Invalidate();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.ForeColor", ex.Message);
                }
            }
        }

        /// <summary>
        /// Each label gets its own new Font built only from the value's name, size and style. The
        /// getter returns the first label's font.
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
                    Invalidate();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.Font", ex.Message);
                }
            }
        }

        /// <summary>
        /// Forwards subscriptions to the picture's own Click. Outside handlers therefore run after
        /// cInc_Click, which the constructor attached first and which has already stepped the
        /// value.
        /// </summary>
        public event EventHandler IncClick
        {
          add { cInc.Click += value;}
          remove { cInc.Click -= value;}
        }

        public event EventHandler DecClick
        {
            add { cDec.Click += value; }
            remove { cDec.Click -= value; }
        }

        private void InitializeComponent()
        {

        }

        /// <summary>
        /// Lays out left to right: each side panel is as wide as its image, or 30 pixels without
        /// one, and the center panel takes the rest. The center is split into Text1 at 0-50%, the
        /// scaled value at 50-75% and Text3 at 75-100%. For example, Width 300 with two 40-pixel
        /// images leaves a 220-pixel center: Text1 is 110 wide, and the middle label starts at 110
        /// and Text3 at 165, each 55 wide.
        /// </summary>
        private void ValueText_Resize(object sender, EventArgs e)
        {
            try
            {
                P_left.Left = 0;
                if (cDec.Image != null)
                    P_left.Width = cDec.Image.Width;
                else P_left.Width = 30;

                P_left.Height = this.Height;

                if (cInc.Image != null)
                {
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

                P_center.Left = P_left.Width;
                P_center.Width = this.Width - P_left.Width - P_right.Width;
                P_center.Height = this.Height;

                cText1.Left = 0;
                cText1.Height = this.Height;
                cText1.Width = Convert.ToInt32((float)P_center.Width * 0.5);

                cText2.Left = Convert.ToInt32((float)P_center.Width * 0.5);
                cText2.Height = this.Height;
                cText2.Width = Convert.ToInt32((float)P_center.Width * 0.25);

                cText3.Left = Convert.ToInt32((float)P_center.Width * 0.75);
                cText3.Height = this.Height;
                cText3.Width = Convert.ToInt32((float)P_center.Width * 0.25);

                cInc.Height = P_right.Height;
                cDec.Height = P_left.Height;
                cDec.Width = P_left.Width;

                cInc.Width = P_right.Width;
            }
            catch (Exception ex)
            {

                WB.NotifyAboutError("CVictronValueTextImg.ValueText_Resize", ex.Message);
            }

        }

        public Int32 TimerStep1
        {
            get { return cTimerStep1; }
            set { cTimerStep1 = value; }
        }
        public Int32 TimerStep2
        {
            get { return cTimerStep2; }
            set { cTimerStep2 = value; }
        }

        /// <summary>
        /// Starts the repeat: ClickTimer ticks at TimerStep1, and ChangeStepTimer shortens that
        /// interval after 1500 ms. The first repeated step comes only after one full TimerStep1
        /// interval.
        /// </summary>
        protected void cInc_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                Pushed = true;
                if (!Locked)
                {
                        INC = true;
                        ClickTimer.Interval = TimerStep1;
                        ClickTimer.Enabled = true;
                        ChangeStepTimer.Enabled = true;
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cInc_MouseDown", ex.Message);
            }
        }
        /// <summary>
        /// Stops both timers and ends the repeat. A new press starts again at TimerStep1 because
        /// the mouse-down handlers reset the interval.
        /// </summary>
        protected void cInc_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                ClickTimer.Enabled = false;
                ChangeStepTimer.Enabled = false;
                Pushed = false;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cInc_MouseUp", ex.Message);
            }
        }
        /// <summary>
        /// WinForms raises Click after MouseUp, so each tap adds one step here on top of any steps
        /// ClickTimer made during the hold. Near the top the value clamps: with BitValue 31,
        /// BitStep 5 and BitMax 32, the sum 36 exceeds 32, so BitValue becomes 32. Convert.ToByte
        /// throws OverflowException for results outside 0-255, and the catch reports it.
        /// </summary>
        protected void cInc_Click(object sender, EventArgs e)
        {
            try
            {
                INC = true;
                Pushed = true;
                if (!Locked)
                {
                    if ((BitValue + BitStep) <= BitMax)
                        BitValue = Convert.ToByte(BitValue + BitStep);
                    else BitValue = Convert.ToByte(BitMax);
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cInc_Click", ex.Message);
            }
        }
        /// <summary>
        /// Same as cInc_MouseDown but steps downward, and it also refreshes the watchdog.
        /// </summary>
        protected void cDec_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                Pushed = true;
                if (!Locked)
                {
                        INC = false;
                        ClickTimer.Interval = TimerStep1;
                        ClickTimer.Enabled = true;
                        ChangeStepTimer.Enabled = true;
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cDec_MouseDown", ex.Message);
            }
        }
        protected void cDec_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                ClickTimer.Enabled = false;
                ChangeStepTimer.Enabled = false;
                Pushed = false;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cDec_MouseUp", ex.Message);
            }
        }
        /// <summary>
        /// A single tap steps down and stops at BitMin.
        /// </summary>
        protected void cDec_Click(object sender, EventArgs e)
        {
            try
            {
                Pushed = true;
                INC = false;
                if (!Locked)
                {
                    // The difference is computed as int, so it can drop below zero before the
                    // compare instead of wrapping. With BitValue 3, BitStep 5 and BitMin 0, the
                    // result -2 is below BitMin, so the value clamps to 0.
                    if ((BitValue - BitStep) >= BitMin)
                        BitValue = Convert.ToByte(BitValue - BitStep);
                    else BitValue = Convert.ToByte(BitMin);
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cDec_Click", ex.Message);
            }
        }
        /// <summary>
        /// Fires once, 1500 ms into a hold, switching ClickTimer to the faster TimerStep2 and
        /// disabling itself until the next mouse-down.
        /// </summary>
        private void ChangeStepTimer_Tick(Object sender, EventArgs e)
        {
            try
            {
                ClickTimer.Interval = TimerStep2;
                ChangeStepTimer.Enabled = false;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueTextImg.ChangeStepTimer_Tick", ex.Message);
            }
        }
        /// <summary>
        /// Makes one step per tick in the direction given by INC, clamped the same way as the click
        /// handlers. It refreshes the watchdog on every tick, and ticks while Locked leave the
        /// value unchanged.
        /// </summary>
        private void ClickTimer_Tick(Object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                if (!Locked)
                {
                    if (INC)
                    {
                        if ((BitValue + BitStep) <= BitMax)
                            BitValue = Convert.ToByte(BitValue + BitStep);
                        else BitValue = Convert.ToByte(BitMax);
                    }
                    else
                    {
                        if ((BitValue - BitStep) >= BitMin)
                            BitValue = Convert.ToByte(BitValue - BitStep);
                        else BitValue = Convert.ToByte(BitMin);
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueTextImg.ClickTimer_Tick", ex.Message);
            }
        }

    }

}
