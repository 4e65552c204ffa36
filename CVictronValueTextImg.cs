/*
 * Shows one Victron setting as a raw byte mapped onto a display range, with a decrease image on
 * the left, three labels in the middle and an increase image on the right. A tap on an image steps
 * BitValue once by BitStep within BitMin..BitMax through the Click handler, while holding it
 * starts ClickTimer, which ChangeStepTimer speeds up once. Each BitValue change redraws the middle
 * label through DrawScaledValue and re-lays out the children; for the MAX_CURRENT and
 * SHORE_CURRENT types it also writes the value into the shared WhiteBoard's Victron object, whose
 * change event flows back through Victron_VictronDataChanged. While Locked is true, presses and
 * clicks open a LockedForm instead of changing the value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;

namespace JalnoNia
{
    /// <summary>
    /// Summary description for VictronValuText.
    /// </summary>
    public class CVictronValueTextImg : Panel
    {
        /// <summary>
        /// While true, clicks and timer ticks leave BitValue alone, and presses and clicks show a
        /// LockedForm.
        /// </summary>
        private bool cLocked;

        /// <summary>
        /// cText1 and cText3 hold the caller's Text1 and Text3, and cText2 shows the scaled value
        /// written by DrawScaledValue.
        /// </summary>
        private System.Windows.Forms.Label cText1;
        private System.Windows.Forms.Label cText2;
        private System.Windows.Forms.Label cText3;

        /// <summary>
        /// Raw range for BitValue: the click and timer handlers clamp to it, and DrawScaledValue
        /// uses it as the source range of its linear mapping.
        /// </summary>
        private int cBitMin;
        private int cBitMax;
        private byte cBitValue;

        /// <summary>
        /// Added or subtracted on each tap or timer tick; the constructor sets it to 1.
        /// </summary>
        private int cBitStep;

        /// <summary>
        /// Decides whether BitValue writes are forwarded to WB.Victron and which Victron value is
        /// mirrored back; other types only display the value.
        /// </summary>
        private VitronSettingsType cType;
        /// <summary>
        /// Display range that BitMin..BitMax is mapped onto for cText2.
        /// </summary>
        private int cValueMin;
        private int cValueMax;

        /// <summary>
        /// Placed side by side by ValueText_Resize: the image panels at the edges and the labels in
        /// between.
        /// </summary>
        private System.Windows.Forms.Panel P_left;
        private System.Windows.Forms.Panel P_center;
        private System.Windows.Forms.Panel P_right;

        /// <summary>
        /// Names, relative to the assembly folder, of the images that were last loaded; a failed
        /// load leaves them unchanged.
        /// </summary>
        private string cLeftImageStr;
        private string cRightImageStr;
        /// <summary>
        /// cInc sits in the right panel and steps up, and cDec sits in the left panel and steps
        /// down.
        /// </summary>
        private System.Windows.Forms.PictureBox cInc;
        private System.Windows.Forms.PictureBox cDec;
        /// <summary>
        /// ClickTimer repeats steps while a button is held; ChangeStepTimer fires once per press to
        /// switch ClickTimer to the fast interval.
        /// </summary>
        protected System.Windows.Forms.Timer ClickTimer;
        protected System.Windows.Forms.Timer ChangeStepTimer;

        /// <summary>
        /// INC is the repeat direction, set on MouseDown and read by ClickTimer_Tick. Pushed is set
        /// on press and click and cleared on MouseUp, but this class never reads it.
        /// </summary>
        public bool INC;
        public bool Pushed;
        /// <summary>
        /// Repeat intervals in milliseconds: TimerStep1 is used first and TimerStep2 after
        /// ChangeStepTimer fires. The constructor sets them to 200 and 40.
        /// </summary>
        private int cTimerStep1;
        private int cTimerStep2;

        /// <summary>
        /// Shared instance used for Victron data, error reporting, the watchdog and the locked
        /// form.
        /// </summary>
        public WhiteBoard WB;

        public CVictronValueTextImg()
        {
            InitializeComponent();

            WB = WhiteBoard.GetInstance();

            // If setup throws, the error goes to WB.NotifyAboutError and the rest of setup is
            // skipped, but TouchPad.RegisterControls below still runs.
            try
            {
                cLocked = false;

                // Setup the timer
                ClickTimer = new System.Windows.Forms.Timer();
                // Both timers start disabled and are only enabled from the MouseDown handlers;
                // ClickTimer gets its interval there on each press.
                ClickTimer.Enabled = false;
                ClickTimer.Tick +=  new EventHandler(ClickTimer_Tick); 

                ChangeStepTimer = new System.Windows.Forms.Timer();
               ChangeStepTimer.Enabled = false;
                ChangeStepTimer.Interval = 1500;
                ChangeStepTimer.Tick += new EventHandler(ChangeStepTimer_Tick);
                TimerStep1 = 200;
                TimerStep2 = 40;


                // The panels and picture boxes must exist before ValueText_Resize or the colour
                // overrides run, because those touch every child without null checks.
                P_left = new Panel();
                P_center = new Panel();
                P_right = new Panel();
                P_left.Parent = this;
                P_center.Parent = this;
                P_right.Parent = this;

                this.Controls.Add(P_left);
                this.Controls.Add(P_center);
                this.Controls.Add(P_right);

                BitStep = 1;


                cDec = new PictureBox();
                cInc = new PictureBox();

                P_left.Controls.Add(cDec);
                P_right.Controls.Add(cInc); 

                // The image is drawn at its own size, centred; ValueText_Resize sizes each side
                // panel to its image's width.
                cDec.SizeMode = PictureBoxSizeMode.CenterImage; 
                // Each button gets MouseDown, MouseUp and Click, so one tap both arms the timers
                // and makes one step through Click.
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

                cText1.TextAlign = ContentAlignment.TopLeft;
                cText2.TextAlign = ContentAlignment.TopCenter;
                cText3.TextAlign = ContentAlignment.TopRight;

                // Keeps the shown value in step with the shared Victron data when it changes from
                // elsewhere, for the two setting types handled here.
                WB.Victron.VictronDataChanged += new EventVictronDataChanged(Victron_VictronDataChanged);

                // Lays out the children once at the current size before the Resize handler is
                // attached.
                ValueText_Resize(this, EventArgs.Empty);
                this.Resize += new EventHandler(ValueText_Resize);

            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronValueTextImg.CVictronValueTextImg", exc.Message);
            }
            TouchPad.RegisterControls(this);
        }

       
        /// <summary>
        /// The comparison stops the value from being written back when it already matches, because
        /// the BitValue setter pushes the value into WB.Victron again.
        /// </summary>
        private void Victron_VictronDataChanged()
        {
            // Only the source that matches cType is mirrored; for any other type this handler
            // leaves the value alone.
            if (cType == VitronSettingsType.MAX_CURRENT && BitValue != WB.Victron.getMaxAmp()) 
                BitValue = WB.Victron.getMaxAmp(); 
            if (cType == VitronSettingsType.SHORE_CURRENT && BitValue != WB.Victron.getShoreAmp()) 
                BitValue = WB.Victron.getShoreAmp();
        }

        public bool Locked
        {
           get {return cLocked;}
            set{cLocked = value;}
        }

        public string Text1
        {
           get {return cText1.Text;}
            set{cText1.Text = value;}
        }

        public string Text3
        {
           get {return cText3.Text;}
            set{cText3.Text = value;}
        }

        /// <summary>
        /// Changing a limit redraws the label but does not clamp the current BitValue; the new
        /// limit takes effect on the next step.
        /// </summary>
        public int BitMin
        {
            get{return cBitMin;}
            set
            {
                cBitMin = value;       
                DrawScaledValue();
            }
        }

        public int BitMax
        {
            get{return cBitMax;}
            set
            {
                cBitMax = value;       
                DrawScaledValue();
            }
        }


        /// <summary>
        /// Not range-checked; with a step of 0, presses and ticks leave the value unchanged.
        /// </summary>
        public int BitStep
        {
            get{return cBitStep;}
            set{cBitStep = value;}
        }

        /// <summary>
        /// When Type is MAXC_3A or SHORE_CURRENT, setting this writes to WB.Victron, so
        /// programmatic assignments also change the device setting.
        /// </summary>
        public byte BitValue
        {
            get{return cBitValue;}
            set
            {
                try
                {       
                    // A byte is always within 0..255, so this check always passes; the real range
                    // limits are applied in the click and timer handlers.
                    if (value <=255 && value >=0)
                    {
                        this.cBitValue = value;
                        
                        // The write runs on every assignment, including those from the click and
                        // timer handlers, so each step is sent to WB.Victron at once.
                        if (cType == VitronSettingsType.MAX_CURRENT) 
                            WB.Victron.setMaxAmp(cBitValue);

                        if (cType == VitronSettingsType.SHORE_CURRENT) 
                            WB.Victron.setShoreAmp(cBitValue);

                        // A full re-layout follows every value change, not only the label text
                        // update.
                        DrawScaledValue();
                        ValueText_Resize(this, EventArgs.Empty);
                    }
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.BitValue", exc.Message);
                }
            }
        }


        /// <summary>
        /// Maps the byte linearly onto ValueMin..ValueMax. For example, BitMin 0, BitMax 100,
        /// ValueMin 0 and ValueMax 50 give a scale of 0.5, so a byte of 37 shows as 18.5, which
        /// rounds to 18 (Convert.ToInt32 rounds half to even). When BitMin equals BitMax the label
        /// is left unchanged, which avoids dividing by zero.
        /// </summary>
        private void DrawScaledValue()
        {
            if(BitMax != BitMin)
            {
                // Both differences are cast to float so the ratio is not truncated: a value range
                // of 5 over a bit range of 10 gives 0.5 and not 0. If ValueMax is below ValueMin
                // the scale is negative and the shown value falls as the byte rises.
                float scale = (float)(ValueMax -ValueMin)/((float)(BitMax -BitMin));
                this.cText2.Text = Convert.ToString(Convert.ToInt32(scale*(cBitValue - BitMin) + ValueMin ));
            }
        }

        public int ValueMin
        {
            get{return cValueMin;}
            set
            {
                this.cValueMin = value;       
                DrawScaledValue();
            }
        }

        public int ValueMax
        {
            get{return cValueMax;}
            set
            {
                this.cValueMax = value;       
                DrawScaledValue();
            }
        }

        /// <summary>
        /// Changing the type neither redraws nor syncs; it takes effect on the next BitValue
        /// assignment or VictronDataChanged event.
        /// </summary>
        public VitronSettingsType Type
        {
            get{return cType;}
            set
            {
                cType = value;
            }
        }

        public string LeftImageStr
        {
            get{return cLeftImageStr;}
            set
            {
                try
                {
                    // Image names are resolved relative to the folder of the running assembly. A
                    // missing file leaves the previous image and name in place.
                    string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    // The image and stored name change only when the file is found; otherwise a
                    // message box names the missing file.
                    if(WB.FileExists(path + "\\" + value))
                    {
                        cLeftImageStr = value;  
                        cDec.Image = new System.Drawing.Bitmap(path + "\\" + value);
                        // Re-layout is needed because the left panel's width follows the image
                        // width.
                        ValueText_Resize(this, EventArgs.Empty); 
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.LeftImageStr", exc.Message);
                }
            }
        }

        public string RightImageStr
        {
            get{return cRightImageStr;}
            set
            {
                try
                {
                    // Same lookup as LeftImageStr: relative to the folder of the running assembly,
                    // with the old image kept if the file is missing.
                    string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if(WB.FileExists(path + "\\" + value))
                    {
                        cRightImageStr = value;  
                        cInc.Image = new System.Drawing.Bitmap(path + "\\" + value);
                        // Re-layout moves the right panel, since its Left and Width follow the new
                        // image's width.
                        ValueText_Resize(this, EventArgs.Empty); 
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.RightImageStr", exc.Message);
                }
            }
        }

        private System.Drawing.Image ImgDec
        {
            get{return cDec.Image;}
            set{cDec.Image = value;}
        }

        private System.Drawing.Image ImgInc
        {
            get{return cInc.Image;}
            set{cInc.Image = value;}
        }
        
       /// <summary>
       /// The colour is copied to every panel, label and picture box so the whole control shows one
       /// background.
       /// </summary>
       public override System.Drawing.Color BackColor
        {
            get{return base.BackColor;}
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
                    
                    this.Invalidate();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.BackColor", exc.Message);
                }
            }
        }

        public override System.Drawing.Color ForeColor
        {
            get{return base.ForeColor;}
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
                    this.Invalidate();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.ForeColor", exc.Message);
                }
            }
        }
        /// <summary>
        /// Each label gets a new Font built only from the name, size and style of the given one;
        /// the getter returns cText1's font.
        /// </summary>
        public Font FontSettings
        {
            get{return cText1.Font;}
            set
            {
                try
                {
                    cText1.Font = new Font(value.Name,value.Size, value.Style);
                    cText2.Font = new Font(value.Name,value.Size,  value.Style);
                    cText3.Font = new Font(value.Name,value.Size,  value.Style);
                    this.Invalidate();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("CVictronValueTextImg.Font", exc.Message);
                }
            }
        }
        /// <summary>
        /// Subscribers are attached to cInc.Click directly, so they run on each tap, next to
        /// cInc_Click, whether or not the control is locked.
        /// </summary>
        public event EventHandler IncClick
        {
            add
            {
                this.cInc.Click += value;
            }
            remove
            {
                this.cInc.Click -= value;
            }
        }

        public event EventHandler DecClick
        {
            add
            {
                this.cDec.Click += value;
            }
            remove
            {
                this.cDec.Click -= value;
            }
        }

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Side panels take the width of their image, or 30 pixels when no image is set, and the
        /// centre panel takes what is left. Inside the centre panel the labels get 50%, 25% and 25%
        /// of its width.
        /// </summary>
        private void ValueText_Resize(object sender, EventArgs e)
        {
            try
            {
                // Example: Width 200, a 40-pixel left image and no right image give P_left 0..40,
                // P_right at 170 with width 30, and P_center at 40 with width 130. The labels get
                // widths 65, 32 and 32 at 0, 65 and 98, because Convert.ToInt32 rounds 32.5 to 32
                // and 97.5 to 98.
                P_left.Left = 0;
                if(cDec.Image != null)
                    P_left.Width = cDec.Image.Width;
                else
                    P_left.Width = 30;

                P_left.Height = this.Height;
                if(cInc.Image != null)
                {
                    P_right.Left = this.Width -  cInc.Image.Width;	
                    P_right.Width = cInc.Image.Width;
                    P_right.Height = this.Height;
                }
                else
                {
                    P_right.Left = this.Width -  30;	
                    P_right.Width = 30;
                    P_right.Height = this.Height;
                }
                P_center.Left = P_left.Width;
                P_center.Width = this.Width - P_left.Width - P_right.Width;
                P_center.Height = this.Height;

                cText1.Left = 0;
                cText1.Height = this.Height;
                cText1.Width = Convert.ToInt32(P_center.Width*0.5);	
                cText2.Left = Convert.ToInt32(P_center.Width*0.5);	
                cText2.Height = this.Height;
                cText2.Width = Convert.ToInt32(P_center.Width*0.25);
                cText3.Left = Convert.ToInt32(P_center.Width*0.75);	
                cText3.Height = this.Height;
                cText3.Width =Convert.ToInt32(P_center.Width*0.25);	

                // The picture boxes fill their panels, so the whole side strip responds to
                // presses.
                cInc.Height = P_right.Height;
                cDec.Height = P_left.Height;

                cDec.Width = P_left.Width;
                cInc.Width = P_right.Width;  
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronValueTextImg.ValueText_Resize", exc.Message);
            }
        }

        public int TimerStep1
        {
            get{return cTimerStep1;}
            set{cTimerStep1 = value;}
        }

        public int TimerStep2
        {
            get{return cTimerStep2;}
            set{cTimerStep2 = value;}
        }


        /// <summary>
        /// Holding a button repeats the step every TimerStep1 ms. After ChangeStepTimer's 1500 ms
        /// it speeds up to TimerStep2 ms. MouseUp stops both timers.
        /// </summary>
        protected void cInc_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            try
            {
               
                // Pushed is set even when locked, and MouseUp clears it again.
                this.Pushed = true;
                if(!this.Locked)
                {
                    this.INC = true;			    
                    // The interval goes back to the slow rate on every press, because
                    // ChangeStepTimer_Tick left it at the fast rate after the last long press.
                    ClickTimer.Interval = TimerStep1;
                    ClickTimer.Enabled = true;
                    ChangeStepTimer.Enabled = true;
                }
                else
                {
                    // Each locked press creates and shows a new LockedForm and stores it in
                    // WB.lockedForm.
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cInc_MouseDown", exc.Message);
            }
        }

        protected void cInc_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                
                // MouseUp stops both timers whether or not the control is locked, so a press that
                // started unlocked never keeps repeating.
                this.ClickTimer.Enabled = false;
                ChangeStepTimer.Enabled = false;
                this.Pushed = false;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cInc_MouseUp", exc.Message);
            }
        }

        /// <summary>
        /// A tap raises Click as well as MouseDown and MouseUp, so one tap makes one step here. If
        /// the press is held long enough for ClickTimer to tick, that press makes extra steps.
        /// </summary>
        protected void cInc_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.INC = true;		
                this.Pushed = true;
                // The value is capped at BitMax when going up and at BitMin when going down.
                if(!Locked)
                    if(this.BitValue + this.BitStep <= this.BitMax)
                        this.BitValue = Convert.ToByte(this.BitValue + this.BitStep);
                    else
                        this.BitValue = Convert.ToByte(this.BitMax);
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cInc_Click", exc.Message);
            }
 
        }

        protected void cDec_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Each decrease press reports activity to the watchdog, as each ClickTimer tick
                // does.
                WB.updateWatchdog();
                this.Pushed = true;
                if(!Locked)
                {
                    INC = false;
                    // As with the increase button, every press starts at the slow interval.
                    ClickTimer.Interval = TimerStep1;;
                    ClickTimer.Enabled = true;
                    ChangeStepTimer.Enabled = true;
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cDec_MouseDown", exc.Message);
            }
       }

        protected void cDec_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                ClickTimer.Enabled = false;
                ChangeStepTimer.Enabled = false;
                Pushed = false;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cDec_MouseUp", exc.Message);
            }
        }

        protected void cDec_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.Pushed = true;
                this.INC = false;		
                if(!Locked)
                    if(this.BitValue - this.BitStep >= this.BitMin)
                        this.BitValue = Convert.ToByte(BitValue - this.BitStep);
                    else
                        this.BitValue = Convert.ToByte(this.BitMin);
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronValueTextImg.cDec_Click", exc.Message);
            }
        }
        
        /// <summary>
        /// Fires once per press: it switches the repeat to the fast interval and then disables
        /// itself.
        /// </summary>
        private void ChangeStepTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                ClickTimer.Interval = TimerStep2; // ändra oxå inställningen i kanalsidan om ni ändrar här
                // Disabling itself makes the speed-up happen once per press; the next MouseDown
                // enables it again.
                ChangeStepTimer.Enabled = false;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronValueTextImg.ChangeStepTimer_Tick", exc.Message);
            }
        }
        /// <summary>
        /// Repeats the same step and clamp logic as the click handlers, in the direction set by INC
        /// on MouseDown.
        /// </summary>
        private void ClickTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Each repeat tick reports activity to the watchdog, so a held button counts as
                // activity the whole time.
                WB.updateWatchdog();
                // If Locked turns true during a hold, ticks keep firing but change nothing until
                // MouseUp stops the timer.
                if(!Locked)
                    if(INC)
                    {
                        if(this.BitValue + this.BitStep <= this.BitMax)
                            this.BitValue = Convert.ToByte(this.BitValue + this.BitStep);
                        else
                            this.BitValue = Convert.ToByte(this.BitMax);
                    }
                    else
                    {
                        if(this.BitValue - this.BitStep >= this.BitMin)
                            this.BitValue = Convert.ToByte(this.BitValue - this.BitStep);
                        else
                            this.BitValue = Convert.ToByte(this.BitMin);
                    }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("CVictronValueTextImg.ClickTimer_Tick", exc.Message);
            }
        }

    }
}
