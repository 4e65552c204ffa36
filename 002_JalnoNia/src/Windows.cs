/*
 * Turns a full-size panel into one screen of the program: it holds up to 32 controls of each kind
 * in fixed 1-based slots, and it can raise itself as an alarm window. Every instance subscribes to
 * the shared WhiteBoard's COM events. Each input change goes through WB_InChanged to
 * KontrolleraLarm, or to KontrolleraLarmFilter when a filter delay is set. Those compare one input
 * value against LarmValue and call ShowLarm on a rising edge. ShowLarm, LarmTimer, LarmFilterTimer
 * and HideTimer share the LarmNivå and WindowsWasAutoPopUp flags, which decide when the window
 * re-shows, repeats or hides itself. MakeWindowsLookOffline and MakeWindowsLookOnline swap the
 * colours and background image out and back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace JalnoNia
{
	/// <summary>
	/// Only stored and returned through WinType; nothing in this class branches on the value.
	/// </summary>
	public enum WindowType
	{
		HOME,
		CAN_MENU,
		NORMAL,
		MENU,
		EDIT,
		ALARM_LARGE,
		ALARM_SMALL,
		CONTROL_MENU
	}

	/// <summary>
	/// Summary description for Windows.
	/// </summary>
	public class Windows : System.Windows.Forms.Panel
	{
		private String c_name;
		private String c_rubrik;
		private String c_storbild;
		private String c_litenbild;
		private String c_Password;
		private bool c_usePassword;

		/// <summary>
		/// Picture box kept behind every other control; it exists only after Background was set to
		/// a file that exists.
		/// </summary>
		private PictureBox	c_Background = null;
		/// <summary>
		/// Copy of the real background image, taken the first time the window is painted red by
		/// MakeWindowsLookOffline and restored by MakeWindowsLookOnline.
		/// </summary>
		private Bitmap		c_BackgroundTemp = null;
		/// <summary>
		/// File name relative to AppPath, or "" when the last Background assignment named a missing
		/// file.
		/// </summary>
		private String		c_BackgroundString;

		/// <summary>
		/// LarmID and LarmPort select the value read through WB.getInData. Every alarm check
		/// requires LarmID in 1..25 and LarmPort in 1..8; any other pair disables the alarm
		/// entirely.
		/// </summary>
		public byte			LarmID;
		public byte			LarmPort;
		/// <summary>
		/// Comparison applied as input &lt;op&gt; LarmValue; only EQUALS, GREATER_THEN, LESS_THEN
		/// and NOT_EQUAL_TO are handled, and any other value never triggers.
		/// </summary>
		public ETriggVal	LarmVillkor;
		public byte			LarmValue;
		public byte			LarmPrioritet;
		/// <summary>
		/// Sound file relative to AppPath, played by ShowLarm when it is non-empty and the file
		/// exists.
		/// </summary>
		public String		LarmSound;
		/// <summary>
		/// True from ShowLarm until a check finds the condition false; while true, input changes do
		/// not call ShowLarm again, so the window pops up once per alarm rather than on every
		/// change.
		/// </summary>
		private bool		LarmNivå = false;
		/// <summary>
		/// Set only by ShowLarm, so the automatic hide affects windows that raised themselves and
		/// not ones the user opened.
		/// </summary>
		private bool		WindowsWasAutoPopUp = false;
		public bool         AutomaticHide = false;
		private int			AutomaticHideTime;
		public byte			AntalKnappar;
		/// <summary>
		/// When false, neither ShowLarm, Close nor the back button starts the repeat timer.
		/// </summary>
		public bool useLarmTimer = true;
		/// <summary>
		/// Repeat timer: each tick shows the window again while the condition still holds. Its
		/// interval is set in seconds through LarmIntervall.
		/// </summary>
		private System.Windows.Forms.Timer LarmTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Delay timer used when LarmFiltertid is above zero: the condition must still hold when it
		/// ticks before the window is shown.
		/// </summary>
		private System.Windows.Forms.Timer LarmFilterTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Records that LarmFiltertid was set to 0, because a Windows Forms timer cannot take an
		/// interval of 0.
		/// </summary>
		private bool c_LarmFilterOff = false;

		/// <summary>
		/// Color.Empty means the real back colour has not been saved yet; see
		/// MakeWindowsLookOffline.
		/// </summary>
		private Color		BackColorTemp = Color.Empty;
		private String		AppPath;
		private WindowType	c_windowtype;
		/// <summary>
		/// One-shot timer that hides an auto-popped window after HideTimeInSec seconds.
		/// </summary>
		private System.Windows.Forms.Timer HideTimer = new System.Windows.Forms.Timer();

		private WhiteBoard WB;

		//Controlls inside this window
		private Buttons				[] Btn						= new Buttons				[32];
		/// <summary>
		/// Like Btn, every array here is indexed by slot position minus one, so the public add/get
		/// methods take positions 1..32 and silently ignore others.
		/// </summary>
		private SetTime				[] SetTimes					= new SetTime				[32];
		private CValueText			[] VT						= new CValueText			[32];
		private CValueTextImg		[] VTImg					= new CValueTextImg			[32];
		private CValueTextTimeMode  [] VTTM						= new CValueTextTimeMode	[32];
		private CRemoteValueTextImg	[] RVTImg					= new CRemoteValueTextImg	[32];
		private CValueCountReset	[] VCR						= new CValueCountReset		[32];
		private CValueTextTime		[] VTT						= new CValueTextTime		[32];
		private CValueTextTimePortReset [] VTTPortReset			= new CValueTextTimePortReset [32];
		private CJoyStick			[] J						= new CJoyStick				[32];
		private Label				[] Labels					= new Label					[32];
		private Cgauge				[] Gauge					= new Cgauge				[32];
		private CMessageBox			[] MessageBox				= new CMessageBox			[32];
		private CIntervalLog		[] IntervalLog				= new CIntervalLog			[32];
		private CValueLabel			[] VL						= new CValueLabel			[32]; 
		private CBarGraph			[] BG						= new CBarGraph				[32];
		private CCircularCounter	[] CC						= new CCircularCounter		[32];
		private CRegulator			[] R						= new CRegulator			[32];
		private CValueTextImgSettings [] VTS					= new CValueTextImgSettings [32]; 
		private CVideoCE			[] VideoCE					= new CVideoCE				[32];
		private CBacklightButton	[] BacklightButton			= new CBacklightButton		[32];
		private CComboBox			[] ComboBox					= new CComboBox				[32];
		private CChamber			[] Chamber					= new CChamber				[32];
		private CChamberText		[] ChamberText				= new CChamberText			[32];
		/// <summary>
		/// Single-element arrays: their add methods write to index 0 whatever position in 1..32 is
		/// passed.
		/// </summary>
		private CValdatorAutomatik		[] ValdatorAutomatik			= new CValdatorAutomatik		[1];
		private CEvnetor             [] Evnetor					= new CEvnetor                [1];
		private CVictronLed			[] VictronLed				= new CVictronLed			[32];
		private CVictronButtons		[] VictronButton			= new CVictronButtons		[32];
		private CVictronValueTextImg[] VictronValueText			= new CVictronValueTextImg		[32];

		public event LinkEventHandler	LinkedWindow;
		/// <summary>
		/// The null test matters because raising an event that has no subscribers throws
		/// NullReferenceException.
		/// </summary>
		protected virtual void OnLinkedWindow(MyEventArgs e)
		{
			if (LinkedWindow != null)
				LinkedWindow(this,e);
		}

		/// <summary>
		/// Subscribing here means every window, visible or not, evaluates its own alarm on each
		/// input change and restores itself when the connection comes online.
		/// </summary>
		public Windows()
		{
			try
			{
				WB = WhiteBoard.GetInstance();
				WB.COM.InDataChanged+=new EventInDataChanged(WB_InChanged);
				WB.COM.Online+=new EventOnline(this.WB_Online);

				this.HideTimer.Tick+=new EventHandler(this.HideTimer_Tick);
				this.LarmTimer.Tick+=new EventHandler(this.LarmTimer_Tick);
				this.LarmFilterTimer.Tick+=new EventHandler(this.LarmFilterTimer_Tick);
			
				usePassword = false;

				// AppPath is the folder of the executing assembly's first module; Background and
				// LarmSound are resolved against it with a backslash separator.
				AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName); 
				this.Dock = DockStyle.Fill;
				// Focus is when combo box marks are refreshed to match the current product choice.
				this.GotFocus +=new EventHandler(Windows_GotFocus);
			}
			catch(Exception exc)
			{
				WB.NotifyAboutError("Windows.Windows",exc.Message);
			}
		}

		/// <summary>
		/// For each combo box slot 1..32, all 256 codes are scanned. The box is marked when any
		/// code equals the chosen product for its chamber type; otherwise it is unmarked. Example:
		/// a TypeA box whose getCode(5) returns the same string as WB.Product_Chosen_A is marked. A
		/// TypeB box is compared with Product_Chosen_B instead.
		/// </summary>
		private void Windows_GotFocus(Object sender, EventArgs e)
		{
			try
			{
				for(int i=1;i<33;i++)
				{
					if(this.getComboBox(i)!=null)
					{
						bool markedOnce = false;
						for(int j=0;j<256;j++)
						{
							// The non-empty check stops an unused code from matching an unset
							// product choice and marking every box.
							if(this.getComboBox(i).ChamberType == ChamberType.TypeA && this.getComboBox(i).getCode (j) == WB.Product_Chosen_A && WB.Product_Chosen_A != "")					//determine if the product chosen should be marked
								markedOnce = true;
							else if(this.getComboBox(i).ChamberType == ChamberType.TypeB && this.getComboBox(i).getCode (j) == WB.Product_Chosen_B && WB.Product_Chosen_B != "")
								markedOnce = true;
						}
						if(markedOnce==true)
							this.getComboBox(i).Mark(e);
						else
							this.getComboBox(i).Unmark (e);
						
					}
				}
			}
			catch (Exception x)
			{
				WB.NotifyAboutError("ComboBox.Windows_GotFocus",x.Message);
			}
		}

		/// <summary>
		/// Paints the panel red and replaces the background image with a full-size red bitmap,
		/// keeping the originals so MakeWindowsLookOnline can put them back.
		/// </summary>
		public void MakeWindowsLookOffline()
		{
			try
			{
				// Saving only while the sentinel is Empty means a second offline call does not
				// overwrite the stored colour with red.
				if (BackColorTemp == Color.Empty)
				{
					BackColorTemp = BackColor;
				}
				BackColor = Color.Red;

				if (c_Background != null && c_Background.Image != null)
				{
					// The clone is taken once for the same reason, so repeated calls keep the
					// first real image.
					if (c_BackgroundTemp == null)
					{
						c_BackgroundTemp = (Bitmap)c_Background.Image.Clone();
					}
					Brush aBrush = new SolidBrush(Color.Red);
					// The red bitmap is sized to the panel at call time; a later resize stretches
					// the picture box, not this bitmap.
					Bitmap aTestBitmap =new Bitmap(this.Width, this.Height);
					
					Rectangle aTempRectangle = new Rectangle(0,0, this.Width, this.Height);
					Region aTempRegion = new Region(aTempRectangle);

					Graphics g = Graphics.FromImage(aTestBitmap);

					g.FillRegion(aBrush, aTempRegion);
					c_Background.Image = aTestBitmap;
				}
				
				this.Refresh();
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("Windows.MakeWindowsLookOffline", exc.Message);
			}
		}

		/// <summary>
		/// Restores colour and image only when something was saved; if MakeWindowsLookOffline never
		/// ran, this just refreshes.
		/// </summary>
		public void MakeWindowsLookOnline()
		{
			try
			{
				if (BackColorTemp != Color.Empty)
				{
					BackColor = BackColorTemp;
				}
			
				if (c_Background != null && c_Background.Image != null && c_BackgroundTemp != null)
				{
					c_Background.Image = c_BackgroundTemp;
				}
				this.Refresh();
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("Windows.MakeWindowsLookOnline", exc.Message);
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
				base.BackColor = value;
			}
		}

		/// <summary>
		/// Keeps the background picture box covering the whole panel after every resize.
		/// </summary>
		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize (eventargs);
			if(c_Background != null)
			{
				c_Background.Width = this.Width;
				c_Background.Height = this.Height;
			}
		}


		#region Events

		private void WB_Online(object sender, EventArgs e)
		{
			MakeWindowsLookOnline();
		}

		#endregion

		/// <summary>
		/// Hides the window but, if an alarm is still active and the repeat timer is in use,
		/// restarts LarmTimer so the window comes back after LarmIntervall seconds while the
		/// condition holds.
		/// </summary>
		public void Close()
		{
			try
			{
				this.Hide();
				if (useLarmTimer && (LarmNivå == true && LarmID>0 && LarmID<26 && LarmPort>0 && LarmPort<9))
				{
					LarmTimer.Enabled = true;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("Windows.Close.",exc.Message);
			}
		}

		/// <summary>
		/// Locks buttons other than back, exit and link, so the user can still leave the screen. It
		/// also locks the value/image, count-reset, value-time, J and interval-log controls. Other
		/// control kinds are left unchanged.
		/// </summary>
		public void Lock()
		{
			try
			{
				for (int i = 0; i<32; i++)
				{
					if (Btn[i] != null && Btn[i].ButtonType != BtnType.B_BACK && Btn[i].ButtonType != BtnType.B_EXIT && Btn[i].ButtonType != BtnType.B_LINK) 
					{
						Btn[i].Locked = true;
					}
					if (VTImg[i] != null) 
					{
						VTImg[i].Locked = true;
					}
					if (VCR[i] != null) 
					{
						VCR[i].Locked = true;
					}
					if (VTT[i] != null) 
					{
						VTT[i].Locked = true;
					}
					if (J[i] != null) 
					{
						J[i].Locked = true;
					}
					if (IntervalLog[i] != null) 
					{
						IntervalLog[i].Locked = true;
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("Lock",exc.Message);
			}
		}
		/// <summary>
		/// Unlocks the same control kinds as Lock, and unlocks navigation buttons too.
		/// </summary>
		public void UnLock()
		{
			try
			{
				for (int i = 0; i<32; i++)
				{
					if (Btn[i] != null) 
					{
						Btn[i].Locked = false;
					}
					if (VTImg[i] != null) 
					{
						VTImg[i].Locked = false;
					}
					if (VCR[i] != null) 
					{
						VCR[i].Locked = false;
					}
					if (VTT[i] != null) 
					{
						VTT[i].Locked = false;
					}
					if (J[i] != null) 
					{
						J[i].Locked = false;
					}
					if (IntervalLog[i] != null) 
					{
						IntervalLog[i].Locked = false;
					}
				}
			}
			catch(Exception exc)
			{
				WB.NotifyAboutError("UnLock",exc.Message);
			}
		}

		public String WinName
		{
			get
			{
				return c_name;
			}
			set
			{
				c_name = value;
			}
		}

		public String Password
		{
			get
			{
				return c_Password;
			}
			set
			{
				c_Password = value;
			}
		}

		public bool usePassword
		{
			get
			{
				return c_usePassword;
			}
			set
			{
				c_usePassword = value;
			}
		}

		public String Rubrik
		{
			get
			{
				return c_rubrik;
			}
			set
			{
				c_rubrik = value;
			}
		}

		public String Storbild
		{
			get
			{
				return c_storbild;
			}
			set
			{
				c_storbild = value;
			}
		}

		public String LitenBild
		{
			get
			{
				return c_litenbild;
			}
			set
			{
				c_litenbild = value;
			}
		}

		/// <summary>
		/// Setting a name whose file exists under AppPath loads it into a new picture box behind
		/// all controls. Any other name clears the stored name and removes and disposes the current
		/// box. A load error is reported and leaves the state reached so far.
		/// </summary>
		public String Background
		{
			get
			{
				return c_BackgroundString;
			}
			set
			{
				try
				{
					// The existence check comes first so a missing file clears the background
					// instead of throwing from the Bitmap constructor.
					if (WB.FileExists(AppPath + "\\" + value))
					{
						c_BackgroundString = value;
						c_Background = new PictureBox();
						c_Background.Image = new Bitmap(AppPath + "\\" + value);
						c_Background.Top = 0;
						c_Background.Left = 0;
						c_Background.SizeMode = PictureBoxSizeMode.Normal;
						this.Controls.Add(c_Background); 
						c_Background.SendToBack();
					}
					else
					{
						c_BackgroundString = "";
						if (c_Background != null)
						{
							this.Controls.Remove(c_Background); 
							c_Background.Dispose();
						}
					}
				}
				catch (Exception exc)
				{
					WB.NotifyAboutError("Background (set)", exc.Message);
				}
			}
		}

		/// <summary>
		/// Seconds on the outside and milliseconds on the timer. Example: setting 5 gives Interval
		/// 5000; an interval of 1500 reads back as 1, because the division is integer.
		/// </summary>
		public int LarmIntervall
		{
			get
			{
				return Convert.ToInt32(LarmTimer.Interval/1000);
			}
			set
			{
				LarmTimer.Interval =value*1000;
			}
		}

		/// <summary>
		/// Milliseconds, passed straight to the timer. Setting 0 turns filtering off and leaves the
		/// timer's interval as it was. The getter then returns 0, which makes WB_InChanged use the
		/// unfiltered check.
		/// </summary>
		public int LarmFiltertid
		{
			get
			{
				return c_LarmFilterOff ? 0 : Convert.ToInt32(LarmFilterTimer.Interval);
			}
			set
			{
				c_LarmFilterOff = (value == 0);
				if (value != 0)
					LarmFilterTimer.Interval =value;
			}
		}

		public WindowType WinType
		{
			get
			{
				return c_windowtype;
			}
			set
			{
				c_windowtype = value;
			}
		}

		/// <summary>
		/// Values of 0 or less are stored but never reach the timer, and ShowLarm only starts
		/// HideTimer when the stored time is above zero. Example: 10 gives a 10000 ms interval.
		/// </summary>
		public int HideTimeInSec
		{
			get
			{
				return AutomaticHideTime;
			}
			set
			{
				AutomaticHideTime = value;
				if (value>0)
					HideTimer.Interval = AutomaticHideTime*1000;
			}
		}

		/// <summary>
		/// Positions 1..32 map to index pos-1. Out-of-range positions do nothing. The button gets
		/// the shared click handler, and the background is pushed back behind it again.
		/// </summary>
		public void addBtn(int pos, Buttons B)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					Btn[pos-1] = B; 
					this.Controls.Add(Btn[pos-1]); 
					Btn[pos-1].Click += new EventHandler(this.onBtn_Click);
					Btn[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addBtn",exc.Message);
			}
		}
		
		/// <summary>
		/// Returns null both for an out-of-range position and for an empty slot.
		/// </summary>
		public Buttons getBtn(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return Btn[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getBtn",exc.Message);
				return null;
			}
		}
		/// <summary>
		/// Stored and displayed like a button, but without the click handler.
		/// </summary>
		public void addSetTime(int pos, SetTime B)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					SetTimes[pos-1] = B; 
					this.Controls.Add(SetTimes[pos-1]); 
					SetTimes[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addSetTime",exc.Message);
			}
		}
		
		public SetTime getSetTime(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return SetTimes[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getSetTime",exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Shares onBtn_Click with ordinary buttons, so its ButtonType decides whether a click acts
		/// as back.
		/// </summary>
		public void addBacklightBtn(int pos, CBacklightButton B)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					BacklightButton[pos-1] = B; 
					this.Controls.Add(BacklightButton[pos-1]); 
					BacklightButton[pos-1].Click += new EventHandler(this.onBtn_Click);
					BacklightButton[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addBacklightBtn",exc.Message);
			}
		}

		public CBacklightButton getBackLightButtonBtn(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return BacklightButton[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getBacklightButton",exc.Message);
				return null;
			}
		}


		/// <summary>
		/// Same slot rules as addBtn; the label is only displayed and stacked above the background.
		/// </summary>
		public void addLabel(int pos, Label L)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					Labels[pos-1] = L; 
					this.Controls.Add(Labels[pos-1]);
					Labels[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addLabel",exc.Message);
			}
		}

		public Label getLabel(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return Labels[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getLabel",exc.Message);
				return null;
			}
		}


		/// <summary>
		/// Passing null clears the slot without touching Controls; this null check also appears in
		/// the other value-text, count-reset, value-time, J and settings adders.
		/// </summary>
		public void addValueText(int pos, CValueText ValueT)
		{	//For preservation of old cards.
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VT[pos-1] = ValueT; 
					if (VT[pos-1] != null)
					{
						this.Controls.Add(VT[pos-1]); 
						VT[pos-1].BringToFront();
						if (c_Background != null)
						{
							c_Background.SendToBack();
						}
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addValueText",exc.Message);
			}
		}
		
		public CValueText getValueText(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VT[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getValueText",exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Same pattern as addValueText; this slot is also one of those Lock and UnLock switch.
		/// </summary>
		public void addValueTextImg(int pos, CValueTextImg ValueT)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VTImg[pos-1] = ValueT;
					if (VTImg[pos-1] != null)
					{
						this.Controls.Add(VTImg[pos-1]); 
						VTImg[pos-1].BringToFront();
						if (c_Background != null)
						{
							c_Background.SendToBack();
						}
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addValueTextImg",exc.Message);
			}
		}
		
		public CValueTextImg getValueTextImg(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VTImg[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getValueTextImg",exc.Message);
				return null;
			}
		}

		public void addValueTextTimeMode(int pos, CValueTextTimeMode ValueT)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VTTM[pos-1] = ValueT;
					if (VTTM[pos-1] != null)
					{
						this.Controls.Add(VTTM[pos-1]); 
						VTTM[pos-1].BringToFront();
						if (c_Background != null)
						{
							c_Background.SendToBack();
						}
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addValueTextTimeMode",exc.Message);
			}
		}
		
		public CValueTextTimeMode getValueTextTimeMode(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VTTM[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getValueTextTimeMode",exc.Message);
				return null;
			}
		}

		public void addRemoteValueTextImg(int pos, CRemoteValueTextImg ValueT)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					RVTImg[pos-1] = ValueT;
					if (RVTImg[pos-1] != null)
					{
						this.Controls.Add(RVTImg[pos-1]); 
						RVTImg[pos-1].BringToFront();
						if (c_Background != null)
						{
							c_Background.SendToBack();
						}
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addValueTextImg",exc.Message);
			}
		}
		
		public CRemoteValueTextImg getRemoteValueTextImg(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return RVTImg[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getRemoteValueTextImg",exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Stored controls here are also locked and unlocked by Lock/UnLock.
		/// </summary>
		public void addVCR(int pos, CValueCountReset newVCR)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VCR[pos-1] = newVCR;
					if (VCR[pos-1] != null)
					{
						this.Controls.Add(VCR[pos-1]); 
						VCR[pos-1].BringToFront();
						if (c_Background != null)
						{
							c_Background.SendToBack();
						}
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addVCR",exc.Message);
			}
		}
		
		public CValueCountReset getVCR(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VCR[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getVCR",exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Value-time controls in this array are likewise covered by Lock/UnLock.
		/// </summary>
		public void addVTT(int pos, CValueTextTime newVTT)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VTT[pos-1] = newVTT;
					if (VTT[pos-1] != null)
					{
						this.Controls.Add(VTT[pos-1]); 
						VTT[pos-1].BringToFront();
						if (c_Background != null)
						{
							c_Background.SendToBack();
						}
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addVTT",exc.Message);
			}
		}
		
		public CValueTextTime getVTT(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VTT[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getVTT",exc.Message);
				return null;
			}
		}


		public void addVTTPortReset(int pos, CValueTextTimePortReset newVTTPortReset)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VTTPortReset[pos-1] = newVTTPortReset;
					if (VTTPortReset[pos-1] != null)
					{
						this.Controls.Add(VTTPortReset[pos-1]); 
						VTTPortReset[pos-1].BringToFront();
						if (c_Background != null)
						{
							c_Background.SendToBack();
						}
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addVTTPortReset",exc.Message);
			}
		}
		
		public CValueTextTimePortReset getVTTPortReset(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VTTPortReset[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getVTTPortReset",exc.Message);
				return null;
			}
		}

		/// <summary>
		/// J slots are covered by Lock/UnLock as well.
		/// </summary>
		public void addJoyStick(int pos, CJoyStick JS)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					J[pos-1] = JS;
					if (J[pos-1] != null)
					{
						this.Controls.Add(J[pos-1]); 
						J[pos-1].BringToFront();
						if (c_Background != null)
						{
							c_Background.SendToBack();
						}
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addJoyStick",exc.Message);
			}
		}
		
		public CJoyStick getJoyStick(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return J[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getJoyStick",exc.Message);
				return null;
			}
		}

		public void addGauge(int pos, Cgauge G)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					Gauge[pos-1] = G; 
					this.Controls.Add(Gauge[pos-1]); 
					Gauge[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addGauge",exc.Message);
			}
		}
		
		public Cgauge getGauge(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return Gauge[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getGauge",exc.Message);
				return null;
			}
		}
		
		public void addMessageBox(int pos, CMessageBox M)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					MessageBox[pos-1] = M; 
					this.Controls.Add(MessageBox[pos-1]); 
					MessageBox[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addMessageBox.",exc.Message);
			}
		}
		
		public CMessageBox getMessageBox(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return MessageBox[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getMessageBox",exc.Message);
				return null;
			}
		}

		/// <summary>
		/// These combo boxes are the ones Windows_GotFocus marks and the back button unmarks across
		/// all windows.
		/// </summary>
		public void addComboBox(int pos, CComboBox M)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					ComboBox[pos-1] = M; 
					this.Controls.Add(ComboBox[pos-1]); 
					ComboBox[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addComboBox.",exc.Message);
			}
		}
		
		public CComboBox getComboBox(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return ComboBox[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getComboBox",exc.Message);
				return null;
			}
		}

		public void addChamber(int pos, CChamber M)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					Chamber[pos-1] = M; 
					this.Controls.Add(Chamber[pos-1]); 
					Chamber[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addChamber",exc.Message);
			}
		}
		
		public CChamber getChamber(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return Chamber[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getChamber",exc.Message);
				return null;
			}
		}

		public void addChamberText(int pos, CChamberText M)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					ChamberText[pos-1] = M; 
					this.Controls.Add(ChamberText[pos-1]); 
					ChamberText[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addChamberText",exc.Message);
			}
		}
		
		public CChamberText getChamberText(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return ChamberText[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getChamberText",exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Interval logs are also locked by Lock and unlocked by UnLock.
		/// </summary>
		public void addIntervalLog(int pos, CIntervalLog IL)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					IntervalLog[pos-1] = IL; 
					this.Controls.Add(IntervalLog[pos-1]); 
					IntervalLog[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addIntervalLog",exc.Message);
			}
		}
		
		public CIntervalLog getIntervalLog(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return IntervalLog[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getIntervalLog",exc.Message);
				return null;
			}
		}

		public void addValueLabel(int pos, CValueLabel L)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VL[pos-1] = L; 
					this.Controls.Add(VL[pos-1]); 
					VL[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addValueLabel",exc.Message);
			}
		}
		
		public CValueLabel getValueLabel(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VL[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getValueLabel",exc.Message);
				return null;
			}
		}

		public void addBarGraph(int pos, CBarGraph B)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					BG[pos-1] = B; 
					this.Controls.Add(BG[pos-1]); 
					BG[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addBarGraph",exc.Message);
			}
		}
		
		public CBarGraph getBarGraph(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return BG[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getBarGraph",exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Only stored in the slot, never added to Controls, so this panel does not display it.
		/// </summary>
		public void addCircularCounter(int pos, CCircularCounter B)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					CC[pos-1] = B; 
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addCircularCounter",exc.Message);
			}
		}
		
		public CCircularCounter getCircularCounter(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return CC[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getCircularCounter",exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Like the circular counter, kept in the slot without being added to the panel's controls.
		/// </summary>
		public void addRegulator(int pos, CRegulator B)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					R[pos-1] = B; 
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addRegulator",exc.Message);
			}
		}
		
		public CRegulator getRegulator(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return R[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getRegulator",exc.Message);
				return null;
			}
		}

		public void addValueTextImgSettings(int pos, CValueTextImgSettings B)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VTS[pos-1] = B;
					if (VTS[pos-1] != null)
					{
						this.Controls.Add(VTS[pos-1]); 
						VTS[pos-1].BringToFront();
						if (c_Background != null)
						{
							c_Background.SendToBack();
						}
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addValueTextImgSettings",exc.Message);
			}
		}
		
		public CValueTextImgSettings getValueTextSettings (int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VTS[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getValueTextImgSettings",exc.Message);
				return null;
			}
		}

		/// <summary>
		/// The position only has to be in range; the object always lands in the single slot 0,
		/// replacing any earlier one.
		/// </summary>
		public void addValdatorAuoSettings(int pos, CValdatorAutomatik R)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					ValdatorAutomatik[0] = R; 
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addValdatorAuoSettings",exc.Message);
			}
		}

		public void addEvnetorSettings(int pos, CEvnetor B)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					Evnetor[0] = B;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addEvnetorSettings", exc.Message);
			}
		}

		/// <summary>
		/// The video control is shown right away and has handleExits set. Errors go to the console
		/// rather than through WB.NotifyAboutError.
		/// </summary>
		public void addVideoCE (int pos, CVideoCE V)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VideoCE[pos-1] = V; 
					this.Controls.Add(VideoCE[pos-1]); 
					VideoCE[pos-1].BringToFront();
					VideoCE[pos-1].Show();
					
					VideoCE[pos-1].handleExits = true;
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("{0} Error in addVideoCE().", e);
			}
		}

		public CVideoCE getVideoCE(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VideoCE[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("{0} Error in getVideoCE().", e);
				return null;
			}
		}

		public void addVictronLed(int pos, CVictronLed VL)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VictronLed[pos-1] = VL;
					this.Controls.Add(VictronLed[pos-1]);
					VictronLed[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addVictronLed",exc.Message);
			}
		}

		public CVictronLed getVictronLed(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VictronLed[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getVictronLed",exc.Message);
				return null;
			}
		}


		public void addVictronButton(int pos, CVictronButtons VL)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VictronButton[pos-1] = VL;
					this.Controls.Add(VictronButton[pos-1]);
					VictronButton[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addVictronButton",exc.Message);
			}
		}

		public CVictronButtons getVictronButton(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VictronButton[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getVictronButton",exc.Message);
				return null;
			}
		}


		public void addVictronValueText(int pos, CVictronValueTextImg VL)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					VictronValueText[pos-1] = VL;
					this.Controls.Add(VictronValueText[pos-1]);
					VictronValueText[pos-1].BringToFront();
					if (c_Background != null)
					{
						c_Background.SendToBack();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("addVictronVictronValueText",exc.Message);
			}
		}
		public CVictronValueTextImg getVictronValueText(int pos)
		{
			try
			{
				if (pos >= 1 && pos <= 32)
				{
					return VictronValueText[pos-1];
				}
				else
				{
					return null;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("getVictronValueText",exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Only B_BACK clicks do anything. The window moves behind its siblings instead of hiding,
		/// the repeat timer restarts under the same conditions as Close, and then every combo box
		/// on every window is unmarked.
		/// </summary>
		private void onBtn_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The sender is cast to Buttons; a sender of any other type throws here and is
				// reported through the catch.
				BtnType ButtonType = ((Buttons)sender).ButtonType;
				switch(ButtonType)
				{
					case BtnType.B_BACK: 
												if (useLarmTimer && (LarmNivå == true && LarmID>0 && LarmID<26 && LarmPort>0 && LarmPort<9))
												{
													LarmTimer.Enabled = true;
												}
                                               
												this.SendToBack();


												//Find all open Windows for both PDAs and clear all TextBoxes for product selection
												for (int k=1; k<101; k++)
												{
													if (WB.P.getWindow(k)!=null)
													{
														for(int j=1; j<33; j++)
														{
															if (WB.P.getWindow(k).getComboBox(j)!=null)
															{
															WB.P.getWindow(k).getComboBox(j).Unmark(e);
															}
														}
													}
												}
					
												break;
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("onBtn_Click()",exc.Message);
			}
		}

		#region Events
		/// <summary>
		/// The flags array is not consulted; every change re-evaluates this window's one input, and
		/// only while ComStatus is OK. The choice between the filtered and direct check follows
		/// LarmFiltertid, which reads 0 when filtering is off.
		/// </summary>
		private void WB_InChanged(bool[] nyIndataID)
		{
			try
			{
				StopWatch myClassTimer = new StopWatch("Windows");
				myClassTimer.Start();
				if ((int)WB.COM.ComStatus == (int)EComStatus.OK)
				{
					if (LarmFiltertid>0)
					{
						KontrolleraLarmFilter();
					}
					else
					{
						KontrolleraLarm();
					}
				}
				myClassTimer.Stop();
				myClassTimer = null;
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("WB_InChanged",exc.Message);
			}
		}

		/// <summary>
		/// Reads the input once per case and compares it with LarmValue. ShowLarm runs only on the
		/// transition into the alarm state. Example: with GREATER_THEN and LarmValue 50, input 60
		/// pops the window once, and later values such as 70 do not pop it again. Input 40 then
		/// clears the alarm.
		/// </summary>
		private void KontrolleraLarm()
		{
			try
			{
				bool activeLarm = false;
				if (LarmID>0 && LarmID<26 && LarmPort>0 && LarmPort<9)
				{
					switch(LarmVillkor)
					{
						case ETriggVal.EQUALS:
						{
							if (WB.getInData(LarmID,LarmPort)==LarmValue)
							{
								if (!LarmNivå)
								{
									ShowLarm();
								}
								activeLarm = true;
							}
							break;
						}
						case ETriggVal.GREATER_THEN:
						{
							if (WB.getInData(LarmID,LarmPort)>LarmValue)
							{
								if (!LarmNivå)
								{
									ShowLarm();
								}
								activeLarm = true;
							}
							break;
						}
						case ETriggVal.LESS_THEN:
						{
							if (WB.getInData(LarmID,LarmPort)<LarmValue)
							{
								if (!LarmNivå)
								{
									ShowLarm();
								}
								activeLarm = true;
							}
							break;
						}
						case ETriggVal.NOT_EQUAL_TO:
						{
							if (WB.getInData(LarmID,LarmPort)!=LarmValue)
							{
								if (!LarmNivå)
								{
									ShowLarm();
								}
								activeLarm = true;
							}
							break;
						}
					}
				}
				// On a cleared condition, the repeat timer stops and the level resets. The window
				// hides only if it raised itself and automatic hide is on; a window the user
				// opened stays up.
				if (!activeLarm)
				{
					LarmTimer.Enabled = false;
					LarmNivå = false;
					if (AutomaticHide && WindowsWasAutoPopUp && !LarmNivå)
					{
						WindowsWasAutoPopUp = false;
						HideTimer.Enabled = false;
						this.Hide();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("KontrolleraLarm",exc.Message);
			}
		}
		
		/// <summary>
		/// Mirrors KontrolleraLarm, but a newly true condition only starts LarmFilterTimer. The
		/// window appears when that timer's tick re-checks the input and still finds the condition
		/// true. A false condition before the tick disables the filter timer, so short spikes never
		/// show the window.
		/// </summary>
		private void KontrolleraLarmFilter()
		{
			try
			{
				bool activeLarm = false;
				if (LarmID>0 && LarmID<26 && LarmPort>0 && LarmPort<9)
				{
					switch(LarmVillkor)
					{
						case ETriggVal.EQUALS:
						{
							if (WB.getInData(LarmID,LarmPort)==LarmValue)
							{
								if (!LarmNivå)
								{
									LarmFilterTimer.Enabled = true;
								}
								activeLarm = true;
							}
							break;
						}
						case ETriggVal.GREATER_THEN:
						{
							if (WB.getInData(LarmID,LarmPort)>LarmValue)
							{
								if (!LarmNivå)
								{
									LarmFilterTimer.Enabled = true;
								}
								activeLarm = true;
							}
							break;
						}
						case ETriggVal.LESS_THEN:
						{
							if (WB.getInData(LarmID,LarmPort)<LarmValue)
							{
								if (!LarmNivå)
								{
									LarmFilterTimer.Enabled = true;
								}
								activeLarm = true;
							}
							break;
						}
						case ETriggVal.NOT_EQUAL_TO:
						{
							if (WB.getInData(LarmID,LarmPort)!=LarmValue)
							{
								if (!LarmNivå)
								{
									LarmFilterTimer.Enabled = true;
								}
								activeLarm = true;
							}
							break;
						}
					}
				}
				// Clearing also stops the filter timer. It is not stopped by its own tick, so
				// until this point it keeps re-running KontrolleraLarm each interval.
				if (!activeLarm)
				{
					LarmFilterTimer.Enabled = false;
					LarmTimer.Enabled = false;
					LarmNivå = false;
					if (AutomaticHide && WindowsWasAutoPopUp && !LarmNivå)
					{
						WindowsWasAutoPopUp = false;
						HideTimer.Enabled = false;
						this.Hide();
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("KontrolleraLarmFilter",exc.Message);
			}
		}
		
		/// <summary>
		/// Sets the alarm level before anything else so that a failure later in this method still
		/// suppresses repeated pop-ups. The window is located in WB.P.W by reference and its
		/// 1-based position is passed to WB.P.ShowWindow. If it is not found, nothing is shown, but
		/// the timers and flags are still set.
		/// </summary>
		public void ShowLarm()
		{
			try
			{
				int x = -1;
				LarmNivå = true;
				// Scans the whole array without stopping, so if the same window appears twice the
				// last index wins.
				for (int i = 0; i<WB.P.W.Length;i++)
				{
					if (WB.P.W[i]==this)
					{
						x=i;
					}
				}
				if (x>-1)
				{
					WB.P.ShowWindow(x+1);
				}
				WindowsWasAutoPopUp = true; 
				if (useLarmTimer)
				{
					LarmTimer.Enabled = true;
				}
				if (AutomaticHide)
				{
					if (AutomaticHideTime > 0) 
					{
						HideTimer.Enabled = true;
					}
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("ShowLarm 1",exc.Message);
			}

			// Sound is in its own try so a failure showing the window does not stop the sound, and
			// a sound failure is reported separately.
			try
			{
				Sound LarmBio = new Sound();
				if (LarmSound != "" && WB.FileExists(AppPath + "\\" + LarmSound))
				{
					LarmBio.Play(AppPath + "\\" + LarmSound);
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("ShowLarm 2",exc.Message);
			}
		}

		/// <summary>
		/// Re-shows the window on every tick while the condition holds and ComStatus is OK,
		/// regardless of LarmNivå, which makes the alarm repeat. The timer is switched off during
		/// the check and always switched back on afterwards, even after an error. It therefore
		/// keeps running until KontrolleraLarm or KontrolleraLarmFilter disables it on a cleared
		/// condition.
		/// </summary>
		private void LarmTimer_Tick(object sender, System.EventArgs e)
		{
			try
			{
				LarmTimer.Enabled = false;
				if (LarmID>0 && LarmID<26 && LarmPort>0 && LarmPort<9)
				{
					switch(LarmVillkor)
					{
						case ETriggVal.EQUALS:
						{
							if (WB.getInData(LarmID,LarmPort)==LarmValue && (int)WB.COM.ComStatus == (int)EComStatus.OK)
							{
								ShowLarm();
							}
							break;
						}
						case ETriggVal.GREATER_THEN:
						{
							if (WB.getInData(LarmID,LarmPort)>LarmValue && (int)WB.COM.ComStatus == (int)EComStatus.OK)
							{
								ShowLarm();
							}
							break;
						}
						case ETriggVal.LESS_THEN:
						{
							if (WB.getInData(LarmID,LarmPort)<LarmValue && (int)WB.COM.ComStatus == (int)EComStatus.OK)
							{
								ShowLarm();
							}
							break;
						}
						case ETriggVal.NOT_EQUAL_TO:
						{
							if (WB.getInData(LarmID,LarmPort)!=LarmValue && (int)WB.COM.ComStatus == (int)EComStatus.OK)
							{
								ShowLarm();
							}
							break;
						}
					}
				}
				LarmTimer.Enabled = true;
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("LarmTimer_Tick",exc.Message);
				LarmTimer.Enabled = true;
			}
		}
		
		/// <summary>
		/// After the filter delay, runs the direct check, which shows the window if the condition
		/// still holds and LarmNivå is false.
		/// </summary>
		private void LarmFilterTimer_Tick(object sender, System.EventArgs e)
		{
			try
			{
				if ((int)WB.COM.ComStatus == (int)EComStatus.OK)
				{
					KontrolleraLarm();
				}
			}
			catch (Exception exc)
			{
				WB.NotifyAboutError("LarmFilterTimer_Tick",exc.Message);
			}
		}

		/// <summary>
		/// One-shot: the timer is disabled first. The auto-pop flag is cleared so a later cleared
		/// condition does not try to hide again, and buttons release their controls before the
		/// window hides.
		/// </summary>
		private void HideTimer_Tick(object sender, System.EventArgs e)
		{
			HideTimer.Enabled=false;
			WindowsWasAutoPopUp = false;
			this.releaseAllControlOnLeaveWindow();
			this.Hide();
		}

		/// <summary>
		/// Only button slots are visited; every other control kind keeps its state.
		/// </summary>
		public void releaseAllControlOnLeaveWindow()
		{
			for(byte i=0; i<32; i++)
			{
				if(Btn[i]!=null)
				{
					Btn[i].releaseAllControlOnLeave();
				}
			}
		}

		/// <summary>
		/// Stops every video slot in order. An exception ends the loop, so later slots stay
		/// running, and the message is shown in a message box.
		/// </summary>
		public void stopAllVideoCEStreams()
		{
			try
			{
				for(byte i=0; i<32; i++)
				{
					if(VideoCE[i]!=null)
					{
						VideoCE[i].Stop();
					}
				}
			}
			catch (Exception exc1) 
			{
				System.Windows.Forms.MessageBox.Show(exc1.Message);
			}
		}

		/// <summary>
		/// Starts only cameras that report they are not running, so calling this twice does not
		/// restart a running stream. Errors end the loop the same way as in stopAllVideoCEStreams.
		/// </summary>
		public void startAllVideoCEStreams()
		{
			try
			{
				for(byte i=0; i<32; i++)
				{
					if(VideoCE[i]!=null && !VideoCE[i].isCameraRunning())
					{
						VideoCE[i].Start();
					}
				}
			}
			catch (Exception exc1) 
			{
				System.Windows.Forms.MessageBox.Show(exc1.Message);
			}
		}
		#endregion
	}
}
