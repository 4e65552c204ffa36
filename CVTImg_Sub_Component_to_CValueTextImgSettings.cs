/*
 * Shows a signed byte value between a decrement image button on the left and an increment image
 * button on the right, with two caller-set labels beside it, and lets the user step the value by
 * clicking or holding a button. A press starts ClickTimer, which steps BitValue in the direction
 * held in INC. It also starts ChangeStepTimer, which after 1.5 s shortens the repeat interval from
 * TimerStep1 to TimerStep2; release stops both timers. Every write to BitValue refreshes the
 * middle label and raises DataUpdated. While Locked is true no step happens and a LockedForm is
 * shown instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace JalnoNia
{
    /// <summary>
    /// Summary description for CVTImg_Sub
    /// </summary>
    public class CVTImg_Sub_Component_to_CValueTextImgSettings : Panel
    {
        /// <summary>
        /// When true, presses and clicks show a LockedForm instead of changing the value, and timer
        /// ticks do nothing.
        /// </summary>
        bool cLocked;
        /// <summary>
        /// Left, middle and right labels inside P_center; cText2 always shows BitValue, while
        /// cText1 and cText3 are set through Text1 and Text3.
        /// </summary>
        Label cText1;
        Label cText2;
        Label cText3;
        int cBitMin;
        int cBitMax;
        /// <summary>
        /// Current value; the step handlers keep it within -127..127, so Convert.ToSByte never
        /// receives an out-of-range sum.
        /// </summary>
        SByte cBitValue;
        /// <summary>
        /// Amount added or subtracted per click or timer tick; the constructor sets it to 1.
        /// </summary>
        int cBitStep;
        int cValueMin;
        int cValueMax;
        /// <summary>
        /// Three-column layout: P_left holds cDec, P_right holds cInc, and P_center holds the
        /// labels; ValueText_Resize sets their sizes.
        /// </summary>
        Panel P_left;
        Panel P_center;
        Panel P_right;
        string cLeftImageStr;
        string cRightImageStr;
        /// <summary>
        /// cInc steps up and cDec steps down; RightImageStr sets cInc's picture and LeftImageStr
        /// sets cDec's.
        /// </summary>
        PictureBox cInc;
        PictureBox cDec;
        /// <summary>
        /// Repeats steps while a button is held; each press resets its interval to TimerStep1.
        /// </summary>
        protected System.Windows.Forms.Timer ClickTimer;
        /// <summary>
        /// One-shot timer that switches ClickTimer to the faster TimerStep2 after 1500 ms of
        /// holding, then disables itself.
        /// </summary>
        protected System.Windows.Forms.Timer ChangeStepTimer;

        /// <summary>
        /// Direction for ClickTimer ticks: true steps up, false steps down; the MouseDown and Click
        /// handlers set it.
        /// </summary>
        public bool INC;
        /// <summary>
        /// Set true by MouseDown and Click and false by MouseUp.
        /// </summary>
        public bool Pushed;
        /// <summary>
        /// Repeat intervals in milliseconds: TimerStep1 while a hold is under 1.5 s, TimerStep2
        /// after that.
        /// </summary>
        int cTimerStep1;
        int cTimerStep2;
        /// <summary>
        /// Shared singleton used for error reporting and for holding the current LockedForm.
        /// </summary>
        public WhiteBoard WB;
        /// <summary>
        /// Raised on every BitValue write, even when the new value equals the old one.
        /// </summary>
        public event ChangedEventHandler DataUpdated;



        public CVTImg_Sub_Component_to_CValueTextImgSettings()
            : base()
        {
            InitializeComponent();
            WB = WhiteBoard.GetInstance();

            try
            {
                
                cLocked = false;
                // ClickTimer has no interval set here because each MouseDown assigns one.
                ClickTimer = new  System.Windows.Forms.Timer();
                ClickTimer.Enabled = false;
                ClickTimer.Tick += new EventHandler(ClickTimer_Tick);
                ChangeStepTimer = new System.Windows.Forms.Timer();
                ChangeStepTimer.Enabled = false;
                ChangeStepTimer.Interval = 1500;
                ChangeStepTimer.Tick += new EventHandler(ChangeStepTimer_Tick);

                // Example: a press held for 2 s gives about seven steps at 200 ms during the first
                // 1500 ms and then about twelve at 40 ms. The Click raised on release adds one
                // more step.
                TimerStep1 = 200;
                TimerStep2 = 40;

               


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

                cText1.TextAlign = ContentAlignment.TopLeft;
                cText2.TextAlign = ContentAlignment.TopCenter;
                cText3.TextAlign = ContentAlignment.TopRight;

                // Applies the layout once for the current size before Resize is hooked, so the
                // children are placed even if the panel is never resized.
                ValueText_Resize(this, EventArgs.Empty);
                this.Resize += new EventHandler(ValueText_Resize);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.CVTImg_Sub_Component_to_CValueTextImgSettings", ex.Message);
            }
			// Sits outside the try, so registration happens even if the setup above failed.
			TouchPad.RegisterControls(this);
        }

        /// <summary>
        /// Invokes DataUpdated with this panel as sender; with no subscribers nothing happens.
        /// </summary>
        public virtual void OnDataUpdated(System.EventArgs e)
        {
            if (DataUpdated != null)
                DataUpdated(this, e);
        }
        


        public bool Locked
        {
            get { return cLocked; }
            set { cLocked = value; }
        }

        public string Text1 
        {
            get { return cText1.Text; }
            set { cText1.Text = value; }
        }

        public string Text3
        {
            get { return cText3.Text; }
            set { cText3.Text = value; }
        }

        public int BitStep 
        {
            get { return cBitStep; }
            set { cBitStep = value; }
        }
        public SByte BitValue
        {
            get { return cBitValue; }
            set 
            {
                try
                {
                    cBitValue = value;
                    cText2.Text = cBitValue.ToString();
					// Refresh and Update repaint the label at once instead of waiting for the
					// message loop.
					cText2.Refresh();
					cText2.Update();
                    // Raised after the label text changes, so handlers see the new text.
                    OnDataUpdated(EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTImg.BitValue", ex.Message);
            }
                        
            }
        }
        public string LeftImageStr
        {
            get { return cLeftImageStr; }
            set
            {
                try
                {
                    // Image names are relative to the directory of the executing assembly's first
                    // module and are joined to it with a backslash.
                    string currentPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    // If the file is missing, a message box is shown and both cLeftImageStr and
                    // the current image stay unchanged.
                    if (WB.FileExists(currentPath + @"\" + value))
                    {
                        cLeftImageStr = value;
                        cDec.Image = new Bitmap(currentPath + "\\" + value);
                    }
                    else
                    {
                        MessageBox.Show("Can not find the image: " + value);
                    }
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.LeftImageStr", ex.Message);
                }
            }
        }

        public string RightImageStr 
        {
            get { return cRightImageStr; }
            set
            {
                try
                {
                    string currentPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    // Same lookup as LeftImageStr, but the loaded image goes to the increment
                    // button cInc.
                    if (WB.FileExists(currentPath + @"\" + value))
                    {
                        cRightImageStr = value;
                        cInc.Image = new Bitmap(currentPath + "\\" + value);
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.RightImageStr", ex.Message);
                }
            }
        }

        /// <summary>
        /// ImgDec and ImgInc read and write the button images directly, without the file lookup.
        /// </summary>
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
        //Attribute Overrides
        public override Color BackColor
        {
            get { return base.BackColor; }
            set 
            {
                try
                {
                    // Copies the colour to every side panel, label and button so that the whole
                    // strip shares one background.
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
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.BackColor", ex.Message);
                }
            }
        }

        public override Color ForeColor 
        {
            get { return base.ForeColor; }
	        set 
            {
                try
                {
                    // Same propagation as BackColor, applied to the foreground colour.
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
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.ForeColor", ex.Message);
                }
            }
        }           

	    /// <summary>
	    /// The getter returns only cText1's font. The setter gives each label its own new Font
	    /// built from the value's name, size and style. A null value throws inside the try and is
	    /// reported through WB.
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
                    WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.Font", ex.Message);
                }
            }
	    }

        /// <summary>
        /// Handlers are attached straight to cInc's Click, after the internal cInc_Click added in
        /// the constructor. They therefore run after the step and, when not locked, see the new
        /// BitValue.
        /// </summary>
        public event EventHandler IncClick
        {
            add { this.cInc.Click += value; }
            remove { this.cInc.Click -= value; }
        } //End of Custom Event IncButtonClick

        /// <summary>
        /// Same forwarding as IncClick, attached to cDec's Click after the internal cDec_Click.
        /// </summary>
        public event EventHandler DecClick
        {
            add { this.cDec.Click += value; }
            remove { this.cDec.Click -= value; }
        }


        private void InitializeComponent()
        {
 
        }

        

        /// <summary>
        /// The side columns are fixed at 25 pixels and the centre takes the rest, which is split
        /// 50/25/25 among the labels. Example: a width of 250 gives a P_center of 200 pixels, with
        /// cText1 at 0..100, cText2 at 100..150, cText3 at 150..200, and P_right at 225.
        /// </summary>
        private void ValueText_Resize(object sender, EventArgs e)
        {
            try
            {
                P_left.Left = 0;
                P_left.Width = 25;
                P_left.Height = this.Height;
                P_center.Left = 25;
                P_center.Width = this.Width - 50;
                P_center.Height = this.Height;
                P_right.Left = this.Width - 25;
                P_right.Width = 25;
                P_right.Height = this.Height;

                cText1.Left = 0;
                cText1.Height = this.Height;
                cText1.Width = Convert.ToInt32(P_center.Width * 0.5);
                cText2.Left = Convert.ToInt32(P_center.Width * 0.5);
                cText2.Height = this.Height;
                cText2.Width = Convert.ToInt32(P_center.Width * 0.25);
                cText3.Left = Convert.ToInt32(P_center.Width * 0.75);
                cText3.Height = this.Height;
                cText3.Width = Convert.ToInt32(P_center.Width * 0.25);

                // The button boxes fill their 25-pixel columns; CenterImage draws each picture
                // centred at its own size.
                cInc.Height = P_right.Height;
                cDec.Height = P_left.Height;
                cDec.Width = 25;
                cInc.Width = 25;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.ValueText_Resize", ex.Message);
            }
        }


        public int TimerStep1
        {
            get { return cTimerStep1; }
            set { cTimerStep1 = value; }
        }
        public int TimerStep2
        {
            get { return cTimerStep2; }
            set { cTimerStep2 = value; }
        }
        //END Attribute Overrides

        //IncButton handling

        protected void cInc_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // The press only arms the timers; no step happens until the first tick or the
                // Click.
                Pushed = true;
                if (!Locked)
                {
                    INC = true;
                    // Resetting to TimerStep1 undoes the faster interval left over from a previous
                    // long press.
                    ClickTimer.Interval = TimerStep1;
                    ClickTimer.Enabled = true;
                    ChangeStepTimer.Enabled = true;
                }
                else
                {
                    // Each locked attempt creates a new LockedForm, stores it on WB and shows it.
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.cInc_MouseDown", ex.Message);
            }
        }

        protected void cInc_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // Stops both timers on release, which ends the hold whichever direction it was
                // going.
                ClickTimer.Enabled = false;
                ChangeStepTimer.Enabled = false;
                Pushed = false;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.cInc_MouseUp", ex.Message);
            }
        }

        protected void cInc_Click(object sender, EventArgs e)
        {
            try
            {
                INC = true;
                Pushed = true;
                if (!Locked)
                {
                    // The sum is checked as an int before conversion, so a step that would pass
                    // 127 is skipped rather than clamped. With a value of 125 and a BitStep of 5,
                    // nothing changes.
                    if (BitValue + BitStep <= 127)
                        BitValue = Convert.ToSByte(BitValue + BitStep);
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.cInc_Click", ex.Message);
            }
        }

        protected void cDec_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                Pushed = true;
                if(!Locked)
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
                WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.cDec_MouseDown", ex.Message);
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
                WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.cDec_MouseUp", ex.Message);
            }
        }

        protected void cDec_Click(object sender, EventArgs e)
        {
            try
            {
                Pushed = true;
                INC = false;
                if (!Locked)
                {
                    // The lower bound is -127, not -128. With a value of -125 and a BitStep of 5,
                    // the step is skipped.
                    if (BitValue - BitStep >= -127)
                        BitValue = Convert.ToSByte(BitValue - BitStep);
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.cDec_Click", ex.Message);
            }
        }

        /// <summary>
        /// Fires once per hold: it switches ClickTimer to the fast interval and disables itself.
        /// </summary>
        void ChangeStepTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                ClickTimer.Interval = TimerStep2;
                ChangeStepTimer.Enabled = false;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.ChangeStepTimer_Tick", ex.Message);
            }
        }

        void ClickTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Locked is checked again on each tick, so locking during a hold stops further
                // steps even though the timer keeps running.
                if (!Locked)
                {
                    // Applies the same bounded step as the Click handlers, in the direction given
                    // by INC.
                    if (INC)
                    {
                        if (BitValue + BitStep <= 127)
                            BitValue = Convert.ToSByte(BitValue + BitStep);
                    }
                    else
                    {
                        if (BitValue - BitStep >= -127)
                            BitValue = Convert.ToSByte(BitValue - BitStep);
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVTImg_Sub_Component_to_CValueTextImgSettings.ClickTimer_Tick", ex.Message);
            }
        }

    }
}
