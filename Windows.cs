/*
 * A panel that holds up to 32 controls of each kind in fixed slots, and that pops itself up as an
 * alarm when one configured input meets a condition. Setup code fills the slots through the add
 * methods and sets the alarm fields and timer properties. The constructor hooks the panel to the
 * data-changed and online events of WB.COM. Each data change runs KontrolleraLarm, either directly
 * or, when a filter time is set, through LarmFilterTimer. On a rising edge ShowLarm shows the
 * panel through WB.P, plays LarmSound, and arms LarmTimer for repeats and HideTimer for auto-hide.
 * LarmNivå and WindowsWasAutoPopUp carry the alarm state between these handlers, and
 * MakeWindowsLookOffline and MakeWindowsLookOnline switch the panel to red and back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace JalnoNia
{
    /// <summary>
    /// Each instance is one screen of the program. Child controls live in zero-based arrays of 32
    /// slots, while the public add and get methods take 1-based positions, so position 1 is index 0
    /// and position 32 is index 31. Leaving the panel hides it or sends it back rather than
    /// destroying it, so its slots, timers and alarm state carry over to the next time it is shown.
    /// </summary>
    public class Windows : System.Windows.Forms.Panel
    {
        // klassvariabler
        private string c_name;									// Fönstrets unika namn i systemet, Manchester1
        private string c_rubrik;								// rubriken som skall visas ovanför knapparna, Styrning aktiv och reglering
        private string c_storbild;								// bild som skall visas i huvudmenyn, bild1.bmp
        private string c_litenbild;								// 64x64 bild som skall visas i huvudmenyn, bild2.bmp
        /// <summary>
        /// Backing field for Password. The constructor sets usePassword to false, so a new panel
        /// starts with the password switched off, whatever Password holds.
        /// </summary>
        private string c_Password;
        private bool c_usePassword;
        /// <summary>
        /// Null until Background is given a file that exists. OnResize, the offline and online
        /// methods and every add method test it before use, so a panel without a background skips
        /// all image work.
        /// </summary>
        private PictureBox c_Background = null;
        /// <summary>
        /// Clone of the background image, made on the first offline call. It stays set afterwards,
        /// and MakeWindowsLookOnline puts it back each time the link returns.
        /// </summary>
        private Bitmap c_BackgroundTemp;
        /// <summary>
        /// Name given to Background, or an empty string when that file was not found.
        /// </summary>
        private string c_BackgroundString;

        public byte LarmID;										// 125, funkar som larm-id som kollas
				                                                // larm-id måste finnas ovan (i $ID) och vara unikt.
				                                                // larmID som används i de flesta installationer = 125;
		public byte LarmPort;									// 1
		/// <summary>
		/// Selects which of four comparisons the alarm checks apply between the input value and
		/// LarmValue. A value other than EQUALS, GREATER_THEN, LESS_THEN or NOT_EQUAL_TO matches no
		/// case, so the alarm never rises.
		/// </summary>
		public ETriggVal LarmVillkor;							// EQUALS					0
        public byte LarmValue;                              // 0
		public byte LarmPrioritet;								// 1
		public string LarmSound;								// filnamn för ljudfil
        public byte AntalKnappar;

        /// <summary>
        /// Repeat timer: while the alarm holds, each tick re-checks the condition and calls
        /// ShowLarm again. Its interval is set in seconds through LarmIntervall. Until then it
        /// keeps the Windows Forms default of 100 ms, which LarmIntervall reads back as 0.
        /// </summary>
        private System.Windows.Forms.Timer LarmTimer = new System.Windows.Forms.Timer();        //laddas från systemdata
        /// <summary>
        /// Debounce timer for the filtered alarm path, with its interval in milliseconds. Left
        /// unset, it keeps the 100 ms default, LarmFiltertid then reads 100, and WB_InChanged takes
        /// the filtered path.
        /// </summary>
        private System.Windows.Forms.Timer LarmFilterTimer = new System.Windows.Forms.Timer();   //laddas från systemdata
        private bool c_LarmFilterOff = false;                   // true = filtertid 0, larmet kontrolleras utan filter
        private bool LarmNivå;                                  // true = fönstret är i larmtillstånd, false = fönstret är i normaltillstånd
        private bool WindowsWasAutoPopUp;                       // True om fönstret visas som en automatisk popup, annars false
        /// <summary>
        /// When false, ShowLarm, Close and the back button never start LarmTimer. A held alarm then
        /// pops up and sounds once per rising edge instead of repeating.
        /// </summary>
        public bool useLarmTimer = true;
        /// <summary>
        /// When true, an alarm popup hides itself again, either after HideTimeInSec or when the
        /// condition clears. Both hide paths start from ShowLarm, so a window the operator opened
        /// by hand and that never alarmed is not hidden.
        /// </summary>
        public bool AutomaticHide;
        /// <summary>
        /// Color.Empty means no colour has been saved yet. MakeWindowsLookOffline fills it once,
        /// and MakeWindowsLookOnline restores only when it holds a colour.
        /// </summary>
        private Color BackColorTemp = Color.Empty;

        // Klassvariabler för fönster som kan dölja fönstret automatiskt om inget larm
        private Timer HideTimer = new Timer();
        /// <summary>
        /// Hide delay in seconds, exactly as last given to HideTimeInSec, including zero or
        /// negative values. ShowLarm reads this value, not the timer interval, to decide whether to
        /// arm HideTimer.
        /// </summary>
        private int AutomaticHideTime;

        /// <summary>
        /// Set once in the constructor. Background and ShowLarm build file paths by appending a
        /// backslash and a relative name to it.
        /// </summary>
        private string AppPath;
        private WindowType c_windowtype;

        WhiteBoard WB;                                      // refererar till whiteboard en klass som innehåller alla dataenheter

        // fönstrets knappar
		private Buttons[] Btn = new Buttons[32];
		// fönstrets Setknappar
		private SetTime[] SetTimes = new SetTime[32];                                        
        // fönstrets texter
        private CValueText[] VT = new CValueText[32];                                
        private CValueTextImg[] VTImg = new CValueTextImg[32]; 
        private CValueTextTimeMode[] VTTM = new CValueTextTimeMode[32];                          
        private CRemoteValueTextImg[] RVTImg = new CRemoteValueTextImg[32]; 
        private CValueCountReset[] VCR = new CValueCountReset[32];                        
        private CValueTextTime[] VTT = new CValueTextTime[32];
        private CValueTextTimePortReset[] VTTPortReset = new CValueTextTimePortReset[32]; 
        private CJoyStick[] J = new CJoyStick[32];
        // fönstrets labels
        private System.Windows.Forms.Label[] Labels = new System.Windows.Forms.Label[32];
        // fönstrets gaugear
        private Cgauge[] Gauge = new Cgauge[32];
        // fönstrets meddelanden
        private CMessageBox[] MessageBox = new CMessageBox[32];
        private CIntervalLog[] IntervalLog = new CIntervalLog[32];
        private CValueLabel[] VL = new CValueLabel[32];
        private CBarGraph[] BG = new CBarGraph[32];
        /// <summary>
        /// CC and R hold objects that are stored but never placed on the panel. The VTS slots, in
        /// contrast, are added to Controls by their adder.
        /// </summary>
        private CCircularCounter[] CC = new CCircularCounter[32];
        private CRegulator[] R = new CRegulator[32];
        private CValueTextImgSettings[] VTS = new CValueTextImgSettings[32];
		LinkEventHandler linkedWindowHandler;									// används för att kalla på dplinkvalue.
        /// <summary>
        /// Filled by addVideoCE. stopAllVideoCEStreams and startAllVideoCEStreams walk all 32 slots
        /// of this array.
        /// </summary>
        private CVideoCE[] VideoCE = new CVideoCE[32];
        private CBacklightButton[] BacklightButton = new CBacklightButton[32];
        private CComboBox[] ComboBox = new CComboBox[32];
        // Ny kammartyp. Kammare kan konfigureras via XML
        private CChamber[] Chamber = new CChamber[32];
        private CChamberText[] ChamberText = new CChamberText[32];

		/// <summary>
		/// One-element arrays. Their adders range-check pos against 1..32 but always write index 0,
		/// so the last call wins.
		/// </summary>
		private CValdatorAutomatik[] ValdatorAutomatik = new CValdatorAutomatik[1];
		private CEvnetor[] Evnetor = new CEvnetor[1];

        private CVictronLed[] VictronLed = new CVictronLed[32];
        private CVictronButtons[] VictronButton = new CVictronButtons[32];
        private CVictronValueTextImg[] VictronValueText = new CVictronValueTextImg[32];
        private CVictronValueLabel[] VictronValueLabel = new CVictronValueLabel[32];

        //LinkedWindow kallas när systemdata resolveras.
        public event LinkEventHandler LinkedWindow
		{
			// Synchronized on an instance accessor takes a lock on the panel object itself, which
			// serialises adds and removes of LinkedWindow handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				linkedWindowHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				linkedWindowHandler -= value;
			}
		}
		/// <summary>
		/// Raises LinkedWindow with this panel as sender and passes e on unchanged. With no
		/// subscriber the call does nothing. Because it is virtual, a subclass can override how the
		/// event is raised.
		/// </summary>
		protected virtual void OnLinkedWindow(MyEventArgs e)
		{
			if (linkedWindowHandler != null) 
				linkedWindowHandler(this, e);	
		}

		// variabler för videokamera
		private VideoComponent.VideoPanel[] Video = new VideoComponent.VideoPanel[32];

		//publika funktioner
		
        //konstruktor  
        public Windows()
        {    
            // Subscribes to shared data and link events and derives the directory for relative
            // file paths from the executing assembly. Errors are reported, and touch registration
            // still runs afterwards.
            try
            {
                // WB is set first because the catch block below, and every later handler, report
                // errors through it.
                WB = WhiteBoard.GetInstance();

                // Each panel subscribes on its own. One data change therefore runs WB_InChanged
                // once per constructed panel, and each panel checks only its own alarm input.
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                // A return to online restores the colour and image saved by
                // MakeWindowsLookOffline.
                WB.COM.Online += new EventOnline(WB_Online);
                // The three timers are wired once here. Later code only enables and disables them,
                // so no tick handler is added twice.
                HideTimer.Tick += new EventHandler(HideTimer_Tick);
                LarmTimer.Tick += new EventHandler(LarmTimer_Tick);
                LarmFilterTimer.Tick += new EventHandler(LarmFilterTimer_Tick);

                this.usePassword = false;

                // Directory of the first module of the executing assembly, without a trailing
                // separator.
                this.AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                // Fill docking sizes the panel to its parent. This raises OnResize, which
                // stretches any background PictureBox.
                this.Dock = DockStyle.Fill;
                // Focus is the trigger for refreshing combo box marks from the chosen products.
                this.GotFocus += new EventHandler(Windows_GotFocus);
            }
            catch (Exception x)
            {
                WB.NotifyAboutError("Windows.Windows", x.Message);
            }
            TouchPad.RegisterControls(this);
        }

        /// <summary>
        /// Runs on every GotFocus and recomputes the mark of each of the 32 combo box slots from
        /// WB.Product_Chosen_A and WB.Product_Chosen_B. The marks therefore follow the product
        /// choices whenever the panel regains focus.
        /// </summary>
        private void Windows_GotFocus(object sender, EventArgs e)
        {
            try
            {
                // Urvattningsmängderna in sexgradersventilen, till sexgradersventilen ska markeras om de är synliga.
                for (int i = 1; i < 33; i++) if (getComboBox(i) != null)
                    {
                        // Worked example: a TypeA box with Product_Chosen_A among its 256 codes is
                        // marked. A TypeB box is tested against Product_Chosen_B instead. A box of
                        // any other type, or any box while the matching product string is empty,
                        // is unmarked.
                        bool marked = false;
                        // All 256 code positions are tested even after a match, so the result does
                        // not depend on where the code sits.
                        for (int j = 0; j < 256; j++)
                            if (getComboBox(i).ChamberType == ChamberType.TypeA && getComboBox(i).getCode(j) == WB.Product_Chosen_A && WB.Product_Chosen_A != "") marked = true;
                            else if (getComboBox(i).ChamberType == ChamberType.TypeB && getComboBox(i).getCode(j) == WB.Product_Chosen_B && WB.Product_Chosen_B != "") marked = true;
                        // getComboBox(i) is fetched on each pass through the loops. The marked
                        // flag is only ever set to true, so one matching code is enough to mark
                        // the box.
                        if (marked) getComboBox(i).Mark(e); else getComboBox(i).Unmark(e);
                    }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.Windows_GotFocus", ex.Message);
            }
        }

        /// <summary>
        /// Turns the panel red. BackColor becomes red, and when a background image is shown, that
        /// image is replaced by a solid red bitmap the size of the panel. Without that replacement,
        /// the panel-sized PictureBox would cover the red back colour.
        /// </summary>
        public void MakeWindowsLookOffline()
        {
            try
            {
                // The normal colour is saved only once. Repeated offline calls would otherwise
                // overwrite it with red.
                if (BackColorTemp == Color.Empty) BackColorTemp = BackColor;
                
                // Red is set before any image work, so a failure in the bitmap step below still
                // leaves a red panel.
                BackColor = Color.Red;
                
                // Color filter for the Red Offline Color
                if (c_Background != null && c_Background.Image != null)
                {
                    // The original background image is cloned on the first offline call and kept.
                    // Later calls only replace the displayed image with a new solid red bitmap the
                    // size of the panel.
                    if (c_BackgroundTemp == null) c_BackgroundTemp = (Bitmap)c_Background.Image.Clone();

                    Brush myBrush = new SolidBrush(Color.Red);

                    // A panel with zero width or height makes the Bitmap constructor throw. The
                    // error is then reported with BackColor already red and the original image
                    // already saved.
                    Bitmap ColoredImage = new Bitmap(this.Width, this.Height);

                    Rectangle R = new Rectangle(0, 0, this.Width, this.Height);

                    Region myRegion = new Region(R);

                    Graphics graph = Graphics.FromImage(ColoredImage);
                    graph.FillRegion(myBrush, myRegion);
                    c_Background.Image = ColoredImage;
                }
                
                // Refresh repaints the panel and its children at once instead of waiting for the
                // next paint message.
                this.Refresh();
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Windows.MakeWindowsLookOffline", ex.Message);
            }
        }

        /// <summary>
        /// Both saved values are kept after restoring. Every later return to online therefore
        /// restores the colour and image captured at the first offline call, even if BackColor was
        /// changed in between. Before any offline call nothing is saved, and this method only
        /// repaints.
        /// </summary>
        public void MakeWindowsLookOnline()
        {
            try
            {
                if (BackColorTemp != Color.Empty) BackColor = BackColorTemp;

                // The saved original image is restored only when one was captured by
                // MakeWindowsLookOffline.
                if (c_Background != null && c_Background.Image != null && c_BackgroundTemp != null) c_Background.Image = c_BackgroundTemp;
                this.Refresh();
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Windows.MakeWindowsLookOnline", ex.Message);
            }
        }

        /// <summary>
        /// Forwards to Panel.BackColor unchanged. The offline and online methods read and write
        /// colours through it.
        /// </summary>
        public override Color BackColor
        {
            set
            {
                base.BackColor = value;
            }
            get
            {
                return base.BackColor;
            }
        }

        protected override void OnResize(EventArgs eventargs)
        {
            // The base call runs first, so Resize subscribers see the new size before the
            // background is stretched.
            base.OnResize(eventargs);

            // The Background setter gives its PictureBox no size, so this is where the box takes
            // the full panel size. It keeps that size until the next resize.
            if (c_Background != null)
            {
                c_Background.Width = this.Width;
                c_Background.Height = this.Height;
            }
        }

        private void WB_Online(object sender, EventArgs e)
        {
            MakeWindowsLookOnline();
        }

        /// <summary>
        /// Hides the panel without disposing it, so its controls, timers and alarm state stay as
        /// they are.
        /// </summary>
        public void Close()
        {
            try
            {
                // Hide sets Visible to false. The panel stays in its parent's Controls.
                this.Hide();
                
                // Closing a panel that is still in alarm re-arms the repeat timer, so the alarm
                // pops up again after LarmIntervall seconds. The same ID and port ranges apply as
                // in KontrolleraLarm.
                if (useLarmTimer && LarmNivå && (this.LarmID > 0 && this.LarmID < 26) && (this.LarmPort > 0 && this.LarmPort < 9)) LarmTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Windows.Close.", ex.Message);
            }
        }

        public void Lock()
        {
            try
            {
                // Only six kinds of controls are locked here: buttons, value-text images,
                // count-reset controls, value-text times, joysticks and interval logs. Labels,
                // gauges, combo boxes and the other kinds keep working while the panel is locked.
                for (int i = 0; i < 32; i++)
                {
                    // Back, exit and link buttons stay usable while the panel is locked, so the
                    // operator can still leave it. UnLock clears all buttons, without exception.
                    if (this.Btn[i] != null && this.Btn[i].ButtonType != BtnType.B_BACK && this.Btn[i].ButtonType != BtnType.B_EXIT && this.Btn[i].ButtonType != BtnType.B_LINK) this.Btn[i].Locked = true;
                    if (this.VTImg[i] != null) this.VTImg[i].Locked = true;
                    if (this.VCR[i] != null) this.VCR[i].Locked = true;
                    if (this.VTT[i] != null) this.VTT[i].Locked = true;
                    if (this.J[i] != null) this.J[i].Locked = true;
                    if (this.IntervalLog[i] != null) this.IntervalLog[i].Locked = true;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Lock", ex.Message);
            }
        }

        /// <summary>
        /// Walks the same six arrays as Lock and sets Locked to false on every filled slot. On a
        /// panel that was never locked it only writes false again.
        /// </summary>
        public void UnLock()
        {
            try
            {
                for (int i = 0; i < 32; i++)
                {
                    if (this.Btn[i] != null) this.Btn[i].Locked = false;
                    if (this.VTImg[i] != null) this.VTImg[i].Locked = false;
                    if (this.VCR[i] != null) this.VCR[i].Locked = false;
                    if (this.VTT[i] != null) this.VTT[i].Locked = false;
                    if (this.J[i] != null) this.J[i].Locked = false;
                    if (this.IntervalLog[i] != null) this.IntervalLog[i].Locked = false;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("UnLock", ex.Message);
            }
        }

        public string WinName
        {
            set
            {
                c_name = value;
            }
            get
            {
                return c_name;
            }
        }

        public string Password
        {
            set
            {
                c_Password = value;
            }

            get
            {
                return c_Password;
            }
        }
        
        public bool usePassword
        {
            set
            {
                c_usePassword = value;
            }

            get
            {
                return c_usePassword;
            }
        }

        public string Rubrik
        {
            set
            {
                c_rubrik = value;
            }
            get
            {
                return c_rubrik;
            }
        }

        public string Storbild
        {
            set
            {
                c_storbild = value;
            }
            get
            {
                return this.c_storbild;
            }
        }
        
        public string LitenBild
        {
            set
            {
                c_litenbild = value;
            }
            get
            {
                return c_litenbild;
            }
        }

		public string Background
		{
			set
			{
                try
                {
                    // An existing file adds a new PictureBox, stretched by OnResize and kept
                    // behind every other control. A missing file clears the name and removes any
                    // earlier background.
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        // The name is stored only after the existence check. The getter therefore
                        // returns either a file name that existed when it was set, or an empty
                        // string.
                        c_BackgroundString = value;
                        // Every accepted name creates a new PictureBox. An earlier one is not
                        // removed from Controls; only c_Background moves to the new box.
                        c_Background = new PictureBox();
                        // A Bitmap built from a file path keeps that file open for as long as the
                        // image exists.
                        c_Background.Image = new Bitmap(AppPath + "\\" + value);
                        c_Background.Top = 0;
                        c_Background.Left = 0;
                        // Normal mode draws the image at its own size from the top-left corner. A
                        // larger image is clipped at the panel's edges, and a smaller one leaves
                        // the back colour visible around it.
                        c_Background.SizeMode = PictureBoxSizeMode.Normal;

                        this.Controls.Add(c_Background);
                        // Controls added before the background stay in front because of this call.
                        c_Background.SendToBack();
                    }
                    else
                    {
                        c_BackgroundString = "";
                        // With no earlier background there is nothing to remove, and only the name
                        // is cleared.
                        if (c_Background != null)
                        {
                            this.Controls.Remove(c_Background);
                            c_Background.Dispose();
                        }
                    }

                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("Background (set)", ex.Message);
                }
			}
			get
			{
				return c_BackgroundString;
			}
		}

        public int LarmIntervall
        {
            // Zero or a negative number makes the Timer setter throw, since its interval must be
            // at least 1 ms. There is no handler here, so the exception reaches the caller. Values
            // above 2147483 overflow the int multiplication.
            set
            {
                // The interval is set in seconds and stored in milliseconds. For example, 5
                // becomes 5000 ms. The getter divides back, so 2500 ms reads as 2.
                LarmTimer.Interval = value * 1000;
            }
            get
            {
                return LarmTimer.Interval / 1000;
            }
        }

        public int LarmFiltertid
        {
            set
            {
                // Unlike LarmIntervall, the filter time is given directly in milliseconds. The
                // timer takes no 0, so 0 (no filter) is kept apart.
                c_LarmFilterOff = (value == 0);
                // A negative value reaches the Timer setter and throws there, after
                // c_LarmFilterOff has already been set to false.
                if (value != 0)
                    LarmFilterTimer.Interval = value;
            }
            get
            {
                return c_LarmFilterOff ? 0 : LarmFilterTimer.Interval;
            }
        }
        
        //fönstertyp
        public WindowType WinType
        {
            set
            {
                c_windowtype = value;
            }
            get
            {
                return c_windowtype;
            }
        }
        
		public int HideTimeInSec
		{
            set 
            {
                // For example, 10 gives HideTimer an interval of 10000 ms.
                AutomaticHideTime = value;
                // A value of zero or less keeps the previous interval. ShowLarm then never arms
                // the hide timer.
                if (value > 0) HideTimer.Interval = AutomaticHideTime * 1000;
            }

            get 
            {
                return AutomaticHideTime;
            }
		}
        
        /// <summary>
        /// Every add method takes a 1-based position, 1..32, and ignores positions outside that
        /// range. Each added control is brought to the front and the background is then sent back,
        /// so the background image never covers a control.
        /// </summary>
        public void addBtn(int pos, Buttons B)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    // Adding at a filled position overwrites the slot only. The earlier control
                    // stays in Controls and keeps its click handler.
                    Btn[pos - 1] = B;
                    this.Controls.Add(Btn[pos - 1]);
                    // Click events from all panel buttons share onBtn_Click. There, only B_BACK
                    // has an effect.
                    Btn[pos - 1].Click += new EventHandler(onBtn_Click); 
                    Btn[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addBtn", ex.Message);
            }
        }

        /// <summary>
        /// Positions outside 1..32 return null, just as an empty slot does, so callers cannot tell
        /// a bad position from a free one.
        /// </summary>
        public Buttons getBtn(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return Btn[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getBtn", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// SetTime controls are only placed and stacked. Unlike buttons, they get no click handler
        /// from the panel.
        /// </summary>
        public void addSetTime(int pos, SetTime B)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    SetTimes[pos - 1] = B;
                    this.Controls.Add(SetTimes[pos - 1]);
                    SetTimes[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addSetTime", ex.Message);
            }
        }

        public SetTime getSetTime(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return SetTimes[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getSetTime", ex.Message);
                return null;
            }
        }

        public void addBacklightBtn(int pos, CBacklightButton B)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    BacklightButton[pos - 1] = B;
                    this.Controls.Add(BacklightButton[pos - 1]);
                    // Backlight buttons share onBtn_Click with ordinary buttons. That handler
                    // reads every sender as a Buttons to get its ButtonType.
                    BacklightButton[pos - 1].Click += new EventHandler(onBtn_Click);
                    BacklightButton[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addBacklightBtn", ex.Message);
            }
        }

        public CBacklightButton getBackLightButtonBtn(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return BacklightButton[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getBacklightButton", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Takes a plain Windows Forms Label. The panel only places and stacks it and never updates
        /// its text here.
        /// </summary>
        public void addLabel(int pos, Label L)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    Labels[pos - 1] = L;
                    this.Controls.Add(Labels[pos - 1]);
                    Labels[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addLabel", ex.Message);
            }
        }

        public Label getLabel(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return Labels[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getLabel", ex.Message);
                return null;
            }
        }

        public void addValueText(int pos, CValueText ValueT)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    VT[pos - 1] = ValueT;
                    // Unlike the button, label and gauge adders, this one checks the stored value,
                    // so passing null empties the slot without touching Controls. A control that
                    // filled the slot before stays on the panel.
                    if (VT[pos - 1] != null)
                    {
                        this.Controls.Add(VT[pos - 1]);
                        VT[pos - 1].BringToFront();
                        if (c_Background != null) c_Background.SendToBack();
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addValueText", ex.Message);
            }
        }

        public CValueText getValueText(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return VT[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getValueText", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Value-text images added here are among the controls that Lock and UnLock switch.
        /// </summary>
        public void addValueTextImg(int pos, CValueTextImg ValueT)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    VTImg[pos - 1] = ValueT;
                    if (VTImg[pos - 1] != null)
                    {
                        this.Controls.Add(VTImg[pos - 1]);
                        VTImg[pos - 1].BringToFront();
                        if (c_Background != null) c_Background.SendToBack();
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addValueTextImg", ex.Message);
            }
        }

        public CValueTextImg getValueTextImg(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return VTImg[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getValueTextImg", ex.Message);
                return null;
            }
        }


        public void addValueTextTimeMode(int pos, CValueTextTimeMode ValueT)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    VTTM[pos - 1] = ValueT;
                    if (VTTM[pos - 1] != null)
                    {
                        this.Controls.Add(VTTM[pos - 1]);
                        VTTM[pos - 1].BringToFront();
                        if (c_Background != null) c_Background.SendToBack();
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addValueTextTimeMode", ex.Message);
            }
        }

        public CValueTextTimeMode getValueTextTimeMode(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return VTTM[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getValueTextTimeMode", ex.Message);
                return null;
            }
        }

        public void addRemoteValueTextImg(int pos, CRemoteValueTextImg ValueT)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    RVTImg[pos - 1] = ValueT;
                    if (RVTImg[pos - 1] != null)
                    {
                        this.Controls.Add(RVTImg[pos - 1]);
                        RVTImg[pos - 1].BringToFront();
                        if (c_Background != null) c_Background.SendToBack();
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addValueTextImg", ex.Message);
            }
        }

        public CRemoteValueTextImg getRemoteValueTextImg(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return RVTImg[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getRemoteValueTextImg", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Count-reset controls added here are switched by Lock and UnLock as well.
        /// </summary>
        public void addVCR(int pos, CValueCountReset newVCR)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    VCR[pos - 1] = newVCR;
                    if (VCR[pos - 1] != null)
                    {
                        this.Controls.Add(VCR[pos - 1]);
                        VCR[pos - 1].BringToFront();
                        if (c_Background != null) c_Background.SendToBack();
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addVCR", ex.Message);
            }
        }

        public CValueCountReset getVCR(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return VCR[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getVCR", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Value-text time controls are switched by Lock and UnLock, while the port-reset variant
        /// below is not.
        /// </summary>
        public void addVTT(int pos, CValueTextTime newVTT)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    VTT[pos - 1] = newVTT;
                    if (VTT[pos - 1] != null)
                    {
                        this.Controls.Add(VTT[pos - 1]);
                        VTT[pos - 1].BringToFront();
                        if (c_Background != null) c_Background.SendToBack();
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addVTT", ex.Message);
            }
        }

        public CValueTextTime getVTT(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return VTT[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getVTT", ex.Message);
                return null;
            }
        }

        public void addVTTPortReset(int pos, CValueTextTimePortReset newVTTPortReset)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    VTTPortReset[pos - 1] = newVTTPortReset;
                    if (VTTPortReset[pos - 1] != null)
                    {
                        this.Controls.Add(VTTPortReset[pos - 1]);
                        VTTPortReset[pos - 1].BringToFront();
                        if (c_Background != null) c_Background.SendToBack();
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addVTTPortReset", ex.Message);
            }
        }

        public CValueTextTimePortReset getVTTPortReset(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return VTTPortReset[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getVTTPortReset", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Joysticks are switched by Lock and UnLock too.
        /// </summary>
        public void addJoyStick(int pos, CJoyStick JS)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    J[pos - 1] = JS;
                    if (J[pos - 1] != null)
                    {
                        this.Controls.Add(J[pos - 1]);
                        J[pos - 1].BringToFront();
                        if (c_Background != null) c_Background.SendToBack();
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addJoyStick", ex.Message);
            }
        }

        public CJoyStick getJoyStick(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return J[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getJoyStick", ex.Message);
                return null;
            }
        }

        public void addGauge(int pos, Cgauge G)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    Gauge[pos - 1] = G;
                    this.Controls.Add(Gauge[pos - 1]);
                    Gauge[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addGauge", ex.Message);
            }
        }

        public Cgauge getGauge(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return Gauge[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getGauge", ex.Message);
                return null;
            }
        }

        public void addMessageBox(int pos, CMessageBox M)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    MessageBox[pos - 1] = M;
                    this.Controls.Add(MessageBox[pos - 1]);
                    MessageBox[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addMessageBox.", ex.Message);
            }
        }


        public CMessageBox getMessageBox(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return MessageBox[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getMessageBox", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Combo boxes stored here are the ones Windows_GotFocus marks, and the back button
        /// unmarks, on this window and on every other window.
        /// </summary>
        public void addComboBox(int pos, CComboBox M)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    ComboBox[pos - 1] = M;
                    Controls.Add(ComboBox[pos - 1]);
                    ComboBox[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addComboBox.", ex.Message);
            }
        }


        public CComboBox getComboBox(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return ComboBox[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getComboBox", ex.Message);
                return null;
            }
        }


        // Ny kammartyp. Kammare kan konfigureras via XML
        public void addChamber(int pos, CChamber M)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    Chamber[pos - 1] = M;
                    this.Controls.Add(Chamber[pos - 1]);
                    Chamber[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addChamber", ex.Message);
            }
        }


        public CChamber getChamber(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return Chamber[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getChamber", ex.Message);
                return null;
            }
        }


        public void addChamberText(int pos, CChamberText M)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    ChamberText[pos - 1] = M;
                    Controls.Add(ChamberText[pos - 1]);
                    ChamberText[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addChamberText", ex.Message);
            }
        }


        public CChamberText getChamberText(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return ChamberText[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getChamberText", ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Interval logs are the last of the six kinds that Lock and UnLock switch.
        /// </summary>
        public void addIntervalLog(int pos, CIntervalLog IL)
        {
            try 
            {
                if (pos >= 1 && pos <= 32)
                {
                    IntervalLog[pos - 1] = IL;
                    this.Controls.Add(IntervalLog[pos - 1]);
                    IntervalLog[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addIntervalLog", ex.Message);
            }
        }

        public CIntervalLog getIntervalLog(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return IntervalLog[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getIntervalLog", ex.Message);
                return null;
            }
        }

        public void addValueLabel(int pos, CValueLabel L)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    VL[pos - 1] = L;
                    this.Controls.Add(VL[pos - 1]);
                    VL[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addValueLabel", ex.Message);
            }
        }

        public CValueLabel getValueLabel(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return VL[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getValueLabel", ex.Message);
                return null;
            }
        }

        public void addBarGraph(int pos, CBarGraph B)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    BG[pos - 1] = B;
                    this.Controls.Add(BG[pos - 1]);
                    BG[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addBarGraph", ex.Message);
            }
        }

        public CBarGraph getBarGraph(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return BG[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getBarGraph", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Circular counters, regulators and the single-slot settings objects below are stored
        /// only. They are never added to Controls.
        /// </summary>
        public void addCircularCounter(int pos, CCircularCounter B)
        {
            try
            {
                if (pos >= 1 && pos <= 32) 
                {
                    CC[pos - 1] = B;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addCircularCounter", ex.Message);
            }
        }

        public CCircularCounter getCircularCounter(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return CC[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getCircularCounter", ex.Message);
                return null;
            }
        }

        public void addRegulator(int pos, CRegulator B)
        {
            try
            {
                if (pos >= 1 && pos <= 32) 
                {
                    R[pos - 1] = B;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addRegulator", ex.Message);
            }
        }

        public CRegulator getRegulator(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return R[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getRegulator", ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Unlike the counters and regulators above, these settings controls are added to Controls
        /// and stacked. The inner handler catches every exception, so the outer one runs only if
        /// reporting itself throws.
        /// </summary>
        public void addValueTextImgSettings(int pos, CValueTextImgSettings B)
        {
            try
            {
                try
                {
                    if (pos >= 1 && pos <= 32)
                    {
                        VTS[pos - 1] = B;
                        if (VTS[pos - 1] != null)
                        {
                            this.Controls.Add(VTS[pos - 1]);
                            VTS[pos - 1].BringToFront();
                            if (c_Background != null) c_Background.SendToBack();
                        }
                    }
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("addValueTextImgSettings", ex.Message);
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addValueTextImgSettings", ex.Message);
            }
        }

        public CValueTextImgSettings getValueTextSettings(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return VTS[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getValueTextImgSettings", ex.Message);
                return null;
            }
        }

		public void addValdatorAuoSettings(int pos, CValdatorAutomatik R)
		{
            try
            {
                // pos is only range-checked. The object always goes into the single slot,
                // replacing any earlier one.
                if (pos >= 1 && pos <= 32) ValdatorAutomatik[0] = R;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addValdatorAuoSettings", ex.Message);
            }
		}
		

		/// <summary>
		/// Same one-slot rule as addValdatorAuoSettings: any valid pos replaces the single stored
		/// object.
		/// </summary>
		public void addEvnetorSettings(int pos, CEvnetor B)
		{
            try
            {
                if (pos >= 1 && pos <= 32) Evnetor[0] = B;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addEvnetorSettings", ex.Message);
            }
		}
		
        /// <summary>
        /// Errors here go to the console with the full exception text, rather than to
        /// WB.NotifyAboutError.
        /// </summary>
        public void addVideoCE(int pos, CVideoCE V)
        {
			try 
			{
				if (pos >= 1 && pos <= 32) 
				{
					VideoCE[pos - 1] = V;
					this.Controls.Add(VideoCE[pos - 1]);
					VideoCE[pos - 1].BringToFront();
					VideoCE[pos - 1].Show();
					// The video control is shown as soon as it is added.
					VideoCE[pos - 1].handleExists = true;
					if (c_Background != null) c_Background.SendToBack();
				}
			}
			catch (Exception x) 
			{
				Console.WriteLine("{0} Error in addVideoCE().", x);
			}
        }

        public CVideoCE getVideoCE(int pos)
        {
			try 
			{
				if (pos >= 1 && pos <= 32)
				{
					return VideoCE[pos - 1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception x) 
			{
				Console.WriteLine("{0} Error in getVideoCE().", x);
				return null;
			}
        }

        /// <summary>
        /// The Victron adders place and stack their controls without a null check. None of these
        /// kinds is switched by Lock or UnLock.
        /// </summary>
        public void addVictronLed(int pos, CVictronLed VL)
        {
            try 
            {
                if (pos >= 1 && pos <= 32) 
                {
                    VictronLed[pos - 1] = VL;
                    this.Controls.Add(VictronLed[pos - 1]);
                    VictronLed[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addVictronLed", ex.Message);
            }
        }

        public CVictronLed getVictronLed(int pos)
        {
            try 
            {
                if (pos >= 1 && pos <= 32)
                {
                    return VictronLed[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getVictronLed", ex.Message);
                return null;
            }
        }

        public void addVictronButton(int pos, CVictronButtons VL)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    VictronButton[pos - 1] = VL;
                    this.Controls.Add(VictronButton[pos - 1]);
                    VictronButton[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addVictronButton", ex.Message);
            }
        }

        public CVictronButtons getVictronButton(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return VictronButton[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getVictronButton", ex.Message);
                return null;
            }
        }

        public void addVictronValueText(int pos, CVictronValueTextImg VL)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    VictronValueText[pos - 1] = VL;
                    this.Controls.Add(VictronValueText[pos - 1]);
                    VictronValueText[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addVictronVictronValueText", ex.Message);
            }
        }

        public CVictronValueTextImg getVictronValueText(int pos)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    return VictronValueText[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("getVictronValueText", ex.Message);
                return null;
            }
        }

        public void addVictronValueLabel(int pos, CVictronValueLabel VL)
        {
            try
            {
                if (pos >= 1 && pos <= 32)
                {
                    VictronValueLabel[pos - 1] = VL;
                    this.Controls.Add(VictronValueLabel[pos - 1]);
                    VictronValueLabel[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("addVictronValueLabel", ex.Message);
            }
        }

        /// <summary>
        /// Unlike addVideoCE, this method does not show or flag the video panel; it only places and
        /// stacks it. Errors go to the console.
        /// </summary>
        public void addVideoPanel(int pos, VideoComponent.VideoPanel V)
        {
            try 
            {
                if (pos >= 1 && pos <= 32) 
                {
                    Video[pos - 1] = V;
                    this.Controls.Add(Video[pos - 1]);
                    Video[pos - 1].BringToFront();
                    if (c_Background != null) c_Background.SendToBack();
                }
            }
            catch (Exception x) 
            {
                Console.WriteLine("{0} Fel i addVideoPanel().", x);
            }
        }
        
        /// <summary>
        /// Errors go to the console, as in addVideoPanel.
        /// </summary>
        public VideoComponent.VideoPanel getVideoPanel(int pos)
        {
            try 
            { 
                if (pos >= 1 && pos <= 32)
                {
                    return Video[pos - 1];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception x) 
            {
                Console.WriteLine("{0} Fel i getVideoPanel().", x);
                return null;
            }
        }

        // privata funktioner
        // klickhändelse för knappen
        private void onBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // i walks window indexes and j walks combo box positions in the back-button sweep
                // below.
                int i, j; 

                BtnType b;
                // The cast expects every subscribed sender to be a Buttons. Any other sender
                // throws, and the handler reports it.
                b = ((Buttons)sender).ButtonType;
                
                if (b == BtnType.B_BACK)	//knapp för att backa tillbaka till mainwindow
                {
                    // Same re-arm as in Close. Leaving the panel while in alarm restarts the
                    // repeat countdown.
                    if (useLarmTimer && LarmNivå && (this.LarmID > 0 && this.LarmID < 26) && (this.LarmPort > 0 && this.LarmPort < 9)) LarmTimer.Enabled = true; 
                    // SendToBack puts the panel behind its siblings in the parent instead of
                    // hiding it, so Visible stays true.
                    this.SendToBack();
                    // Clears the combo box marks on every registered window, scanning window
                    // indexes 1..100 and combo box slots 1..32.
                    for (i = 1; i < 101; i++) if (WB.P.getWindow(i) != null) for (j = 1; j < 33; j++) if (WB.P.getWindow(i).getComboBox(j) != null) WB.P.getWindow(i).getComboBox(j).Unmark(e);
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("onBtn_Click()", ex.Message);
            }
        }

        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                // The StopWatch named Windows brackets the alarm check, once per panel and per
                // data change.
                StopWatch sw = new StopWatch("Windows");
                sw.Start();
                // While not online no check runs. LarmNivå, WindowsWasAutoPopUp and the timers
                // keep the state they had when the link went down.
                if (WB.COM.ComStatus == E_ComStatus.E_Online)
                {
                    // A positive filter time routes the check through LarmFilterTimer, so the
                    // condition must hold for that many milliseconds before ShowLarm runs. A
                    // filter time of zero evaluates the condition directly on every change.
                    if (this.LarmFiltertid > 0) KontrolleraLarmFilter(); else KontrolleraLarm();
                }
                sw.Stop();
                sw = null;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("WB_InChanged", ex.Message);
            }
        }

        //kontrollfunktion för att kolla om fönstret skall öppnas i normalt larm
        private void KontrolleraLarm()
        {
            try
            {
                // larm records whether the condition holds now. It alone decides the clear path
                // below, whether or not ShowLarm ran on this call.
                bool larm = false;

                // The alarm is evaluated only for LarmID 1..25 and LarmPort 1..8. With any other
                // value, larm stays false and the window is treated as out of alarm on every
                // change.
                if ((this.LarmID > 0 && this.LarmID < 26) && (this.LarmPort > 0 && this.LarmPort < 9))
                {
                    // Worked example: with GREATER_THEN and LarmValue 10, an input of 12 raises
                    // the alarm and an input of 10 does not. LESS_THEN works the other way round,
                    // and with NOT_EQUAL_TO and LarmValue 0, any nonzero input counts.
                    switch (LarmVillkor)
                    {
                        case ETriggVal.EQUALS:
                            // The input is read with the panel's own ID and port and compared with
                            // LarmValue as it is, without scaling.
                            if (WB.getInData(this.LarmID, this.LarmPort) == this.LarmValue)
                            {
                                // ShowLarm runs only on the rising edge. While LarmNivå is already
                                // true, repeated data changes leave the sound, the popup and the
                                // timers untouched.
                                if (!this.LarmNivå) this.ShowLarm();
                                larm = true;
                            }
                            break;
                        case ETriggVal.GREATER_THEN:
                            if (WB.getInData(this.LarmID, this.LarmPort) > this.LarmValue)
                            {
                                if (!this.LarmNivå) this.ShowLarm();
                                larm = true;
                            }
                            break;
                        case ETriggVal.LESS_THEN:
                            if (WB.getInData(this.LarmID, this.LarmPort) < this.LarmValue)
                            {
                                if (!this.LarmNivå) this.ShowLarm();
                                larm = true;
                            }
                            break;
                        case ETriggVal.NOT_EQUAL_TO:
                            if (WB.getInData(this.LarmID, this.LarmPort) != this.LarmValue)
                            {
                                if (!this.LarmNivå) this.ShowLarm();
                                larm = true;
                            }
                            break;
                    }
                }


                // Once the condition clears, the repeat timer stops and the alarm level resets.
                // The panel hides again only if it was shown by an alarm popup and AutomaticHide
                // is set. A window the operator opened by hand stays visible.
                if (!larm)
                {
                    // This path stops only the repeat timer. LarmFilterTimer, if running, is left
                    // to KontrolleraLarmFilter.
                    LarmTimer.Enabled = false;
                    this.LarmNivå = false;

                    if (this.AutomaticHide && this.WindowsWasAutoPopUp)
                    {
                        // The flag is cleared before hiding, so a second clear in a row does
                        // nothing further.
                        WindowsWasAutoPopUp = false;
                        HideTimer.Enabled = false;
                        this.Hide();
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("KontrolleraLarm", ex.Message);
            }
        }
        //kontrollfunktion för att kolla om ett filterlarm skall indikeras
        private void KontrolleraLarmFilter()
        {
            try
            {
                // The filtered path never calls ShowLarm itself. It only starts LarmFilterTimer,
                // whose tick runs KontrolleraLarm, and ShowLarm fires if the condition still holds
                // then. Example with LarmFiltertid 500: a condition true from t=0 raises the alarm
                // at the tick near 500 ms. A condition that clears at 300 ms is stopped by that
                // change before the tick.
                bool larm = false;

                // Same ID and port limits as KontrolleraLarm. Outside them, the clear path below
                // runs on every change.
                if ((this.LarmID > 0 && this.LarmID < 26) && (this.LarmPort > 0 && this.LarmPort < 9))
                {
                    switch (LarmVillkor)
                    {
                        case ETriggVal.EQUALS:
                            if (WB.getInData(this.LarmID, this.LarmPort) == this.LarmValue)
                            {
                                // Enabling an already running Windows.Forms timer does not restart
                                // its interval. Repeated changes while the condition stays true
                                // therefore do not push the filter deadline forward.
                                if (!this.LarmNivå) this.LarmFilterTimer.Enabled = true;
                                larm = true;
                            }
                            break;
                        case ETriggVal.GREATER_THEN:
                            if (WB.getInData(this.LarmID, this.LarmPort) > this.LarmValue)
                            {
                                if (!this.LarmNivå) this.LarmFilterTimer.Enabled = true;
                                larm = true;
                            }
                            break;
                        case ETriggVal.LESS_THEN:
                            if (WB.getInData(this.LarmID, this.LarmPort) < this.LarmValue)
                            {
                                if (!this.LarmNivå) this.LarmFilterTimer.Enabled = true;
                                larm = true;
                            }
                            break;
                        case ETriggVal.NOT_EQUAL_TO:
                            if (WB.getInData(this.LarmID, this.LarmPort) != this.LarmValue)
                            {
                                if (!this.LarmNivå) this.LarmFilterTimer.Enabled = true;
                                larm = true;
                            }
                            break;
                    }
                }

                if (!larm)
                {
                    // Both the filter timer and the repeat timer stop here, so no filter tick is
                    // left pending once the condition is gone.
                    this.LarmFilterTimer.Enabled = false;
                    this.LarmTimer.Enabled = false;
                    this.LarmNivå = false;

                    if (this.AutomaticHide && this.WindowsWasAutoPopUp)
                    {
                        WindowsWasAutoPopUp = false;
                        HideTimer.Enabled = false;
                        this.Hide();
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("KontrolleraLarmFilter", ex.Message);
            }
        }
        public void ShowLarm()
        {
            try
            {
                // f is the zero-based index of this panel in WB.P.W, or -1 when the panel is not
                // found.
                int f = -1;
                // LarmNivå is set before anything that can fail. Even if showing the window
                // throws, later data changes treat the alarm as already raised.
                this.LarmNivå = true;

                // The search scans the whole list without stopping early. ShowWindow takes a
                // 1-based index, so a panel stored at W[4] is shown with ShowWindow(5). If the
                // panel is not in the list, f stays -1 and no window is shown, but the timers are
                // still armed.
                for (int i = 0; i < WB.P.W.Length; i++) if (WB.P.W[i] == this) f = i;

                if (f > -1) WB.P.ShowWindow(f + 1);

                // Set even when the panel was already visible. With AutomaticHide, a clear
                // therefore also hides a panel the operator had open before the alarm.
                WindowsWasAutoPopUp = true;

                // ShowLarm also runs from LarmTimer_Tick, so each repeat shows the window again,
                // replays the sound and re-enables HideTimer. Enabling an already running
                // HideTimer does not restart its countdown.
                if (useLarmTimer) LarmTimer.Enabled = true;
                // A HideTimeInSec of zero or less never arms the hide timer. In that case the
                // panel only hides again when the condition clears.
                if (AutomaticHide && AutomaticHideTime > 0) HideTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ShowLarm 1", ex.Message);
            }

			try
			{
				// LarmSound is resolved relative to the assembly directory. An empty LarmSound
				// yields only the directory path followed by a backslash.
				WB.PlaySound(AppPath + "\\" + this.LarmSound);
			}
			catch (Exception ex)
			{
				WB.NotifyAboutError("ShowLarm 2", ex.Message);
			}
        }

        private void LarmTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is disabled during the check and re-enabled afterwards, even on error.
                // As a result the repeat keeps running until KontrolleraLarm stops it after the
                // condition clears.
                LarmTimer.Enabled = false;

                // The tick repeats the ID and port limits. A panel whose LarmID or LarmPort is out
                // of range when the tick fires only re-arms, without showing.
                if ((this.LarmID > 0 && this.LarmID < 26) && (this.LarmPort > 0 && this.LarmPort < 9))
                {
                    switch (LarmVillkor)
                    {
                        case ETriggVal.EQUALS:
                            // Online status is part of each condition here because this tick is
                            // not gated by WB_InChanged. While offline, the tick only re-arms.
                            if (WB.getInData(this.LarmID, this.LarmPort) == this.LarmValue &&
                                WB.COM.ComStatus == E_ComStatus.E_Online) ShowLarm();
                            break;
                        case ETriggVal.GREATER_THEN:
                            if (WB.getInData(this.LarmID, this.LarmPort) > this.LarmValue &&
                                WB.COM.ComStatus == E_ComStatus.E_Online) ShowLarm();
                            break;
                        case ETriggVal.LESS_THEN:
                            if (WB.getInData(this.LarmID, this.LarmPort) < this.LarmValue &&
                                WB.COM.ComStatus == E_ComStatus.E_Online) ShowLarm();
                            break;
                        case ETriggVal.NOT_EQUAL_TO:
                            if (WB.getInData(this.LarmID, this.LarmPort) != this.LarmValue &&
                                WB.COM.ComStatus == E_ComStatus.E_Online) ShowLarm();
                            break;
                    }
                }
                // Disabling and re-enabling restarts the countdown, so the next tick comes a full
                // LarmIntervall after this one. Example: with LarmIntervall 30 and the condition
                // held, the popup and sound repeat about every 30 s. Once running, the timer keeps
                // re-arming even if useLarmTimer was cleared in the meantime.
                LarmTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("LarmTimer_Tick", ex.Message);
                LarmTimer.Enabled = true;
            }
        }

        private void LarmFilterTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // This timer is never disabled here; only the clear path in KontrolleraLarmFilter
                // stops it. While the condition stays true, it keeps ticking and re-runs
                // KontrolleraLarm, which will not call ShowLarm again because LarmNivå is already
                // true.
                if (WB.COM.ComStatus == E_ComStatus.E_Online) this.KontrolleraLarm();
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("LarmFilterTimer_Tick", ex.Message);
            }
        }

        /// <summary>
        /// The auto-hide timeout releases held controls before hiding. This keeps a button pressed
        /// on the popup from staying active once the panel disappears.
        /// </summary>
        private void HideTimer_Tick(object sender, EventArgs e)
        {
            // Clearing WindowsWasAutoPopUp means the clear path will not hide the panel again
            // later. LarmNivå stays true, so until the condition clears, only LarmTimer can pop
            // the panel up again.
            HideTimer.Enabled = false;
            this.WindowsWasAutoPopUp = false;
            this.releaseAllControlOnLeaveWindow();
            this.Hide();
        }

        public void releaseAllControlOnLeaveWindow()
        {
            // Only the button slots are released; the other control kinds are not visited.
            for (byte x = 0; x < 32; x++)
            {
                if (Btn[x] != null)
                    Btn[x].releaseAllControlOnLeave();
            }
        }

        public void stopAllVideoCEStreams()
        {
            try
            {
                // An exception from one camera ends the loop, so cameras in later slots are not
                // stopped, and the message appears in a modal dialog.
                for (byte x = 0; x < 32; x++)
                {
                    if (VideoCE[x] != null)
                    {
                        VideoCE[x].Stop();
                    }
                }
            }
            catch (Exception ex)
            {
                // The field named MessageBox hides the Windows Forms class of that name inside
                // this class, so the dialog is reached through its full name.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        public void startAllVideoCEStreams()
        {
            try
            {
                for (byte x = 0; x < 32; x++)
                {
                    if (VideoCE[x] != null)
                    {
                        // Only cameras that are not running are started, so calling this
                        // repeatedly does not start a stream twice.
                        if (VideoCE[x].isCameraRunning() == false)
                        {
                            VideoCE[x].Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in stopAllVideoCEStreams, an error ends the loop and is shown in a dialog.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
    }
}
