/*
 * A two-row time picker panel: each row has a decrease picture box on the left, three labels in
 * the middle and an increase picture box on the right. Each row edits a minute-of-day value from 0
 * to 1440, shown as HH:MM in its middle label. A click moves the value by Step; holding a button
 * starts a repeat timer that steps every TimerStep1 ms and, after 1.5 seconds, every TimerStep2 ms
 * until release. Every value change goes through the BitValue setters, which enforce the range and
 * rewrite the label. A one-second timer compares the wall clock with the window from BitValue1 to
 * BitValue2 and, on each change of NightMode, sends 1 or 0 through the WhiteBoard object, which
 * also receives watchdog updates and error reports from the handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace JalnoNia
{
	public class CValueTextTimeMode : Panel
	{
		/// <summary>
		/// Upper bound in minutes of the day. 1440 is included, so 24:00 is a valid value alongside
		/// 00:00.
		/// </summary>
		private const int BitMax = 1440;
		private const int BitMin = 0;
		/// <summary>
		/// When true, row 1's buttons change nothing and open a LockedForm instead; cLocked2 does
		/// the same for row 2.
		/// </summary>
		private bool cLocked1;
		private bool cLocked2;
		/// <summary>
		/// Row 1 labels cText1..3 sit left, center and right in P_center1, and WriteTime1 writes
		/// cText2. Row 2 uses cText4..6 in P_center2, and WriteTime2 writes cText5.
		/// </summary>
		private Label cText1;
		private Label cText2;
		private Label cText3;
		private Label cText4;
		private Label cText5;
		private Label cText6;
		/// <summary>
		/// Amount added or subtracted per click or repeat tick. Both rows share it, and the
		/// constructor sets it to 1.
		/// </summary>
		private int cStep = 0;
		/// <summary>
		/// Current minute-of-day for row 1, used as the start of the night window. The buttons and
		/// timers change it, and its setter keeps it within 0..1440; cBitValue2 is the row 2 value
		/// and the window's end.
		/// </summary>
		private int cBitValue1;
		private int cBitValue2;
		/// <summary>
		/// True while the clock is inside the window. ModeTimer_Tick flips it and sends output only
		/// on a flip; because it is public, setting it from outside changes which test the next
		/// tick makes.
		/// </summary>
		public bool NightMode;
		/// <summary>
		/// Last value set through Value1. The buttons change only cBitValue1, so this keeps the
		/// externally set value while the display follows the user.
		/// </summary>
		private int cValue1;
		private int cValue2;
		private Panel P_left1;
		private Panel P_left2;
		private Panel P_center1;
		private Panel P_center2;
		private Panel P_right1;
		private Panel P_right2;
		private string cLeftImageStr1;
		private string cRightImageStr1;
		private string cLeftImageStr2;
		private string cRightImageStr2;
		private PictureBox cInc1;
		private PictureBox cDec1;
		private PictureBox cInc2;
		private PictureBox cDec2;
		/// <summary>
		/// Repeat timer for a held row 1 button; each tick moves BitValue1 one Step in the
		/// direction given by INC1.
		/// </summary>
		protected System.Windows.Forms.Timer ClickTimer1;
		/// <summary>
		/// One-shot timer that, 1500 ms after a press, switches ClickTimer1 to the faster
		/// TimerStep2 interval.
		/// </summary>
		protected System.Windows.Forms.Timer ChangeStepTimer1;
		protected System.Windows.Forms.Timer ClickTimer2;
		protected System.Windows.Forms.Timer ChangeStepTimer2;
        /// <summary>
        /// Checks the clock once a second, with the interval set in the constructor, to switch
        /// NightMode.
        /// </summary>
        protected System.Windows.Forms.Timer ModeTimer;
		/// <summary>
		/// Direction for the repeat timers: true steps up, false steps down. Whichever button of
		/// the row was pressed or clicked last sets it.
		/// </summary>
		public bool INC1 = false;
		public bool INC2 = false;
		/// <summary>
		/// Set on press and on click, cleared on mouse up.
		/// </summary>
		public bool Pushed1 = false;
		public bool Pushed2 = false;
		/// <summary>
		/// Output address and port passed to WB.SetDataToSend when NightMode changes.
		/// </summary>
		private byte cNedtrycktID;
		private byte cNedtrycktPort;
		/// <summary>
		/// Repeat intervals in milliseconds: TimerStep1 for the first 1.5 seconds of a hold,
		/// TimerStep2 after that. The constructor sets 200 and 40, and both rows use these same two
		/// values.
		/// </summary>
		private int cTimerStep1;
		private int cTimerStep2;
		/// <summary>
		/// Object from WhiteBoard.GetInstance(), used for watchdog updates, error reports, the lock
		/// form and sending outputs.
		/// </summary>
		public WhiteBoard WB;

		public CValueTextTimeMode() : base()
		{
			InitializeComponent(); // Needed by .NET Compact Framework

			// WB is fetched before the try block so the catch below can report errors through it.
			WB = WhiteBoard.GetInstance();

			// Any failure during setup is reported through WB under the tag VTTM.ValueTextTimeMode
			// instead of reaching the caller.
			try
			{
				cLocked1 = false;
				ClickTimer1 = new System.Windows.Forms.Timer();
				ClickTimer1.Enabled = false;
				ClickTimer1.Tick += new EventHandler(ClickTimer1_Tick);
				ChangeStepTimer1 = new System.Windows.Forms.Timer();
				ChangeStepTimer1.Enabled = false;
				ChangeStepTimer1.Interval = 1500;
				ChangeStepTimer1.Tick += new EventHandler(ChangeStepTimer1_Tick);
				cLocked2 = false;
				ClickTimer2 = new System.Windows.Forms.Timer();
				ClickTimer2.Enabled = false;
				ClickTimer2.Tick += new EventHandler(ClickTimer2_Tick);
				ChangeStepTimer2 = new System.Windows.Forms.Timer();
				ChangeStepTimer2.Enabled = false;
				ChangeStepTimer2.Interval = 1500;
				ChangeStepTimer2.Tick += new EventHandler(ChangeStepTimer2_Tick);
				ModeTimer = new System.Windows.Forms.Timer();
				ModeTimer.Enabled = false;
				ModeTimer.Tick += new EventHandler(ModeTimer_Tick);
				// Repeat speeds: 200 ms between steps at first, then 40 ms once a hold passes 1500
				// ms.
				TimerStep1 = 200;
				TimerStep2 = 40;
				// Layout is six sub-panels, a left, center and right one for each of the two rows;
				// each left panel holds a decrease picture box and each right panel an increase
				// picture box.
				P_left1 = new Panel();
				P_left2 = new Panel();
				P_center1 = new Panel();
				P_center2 = new Panel();
				P_right1 = new Panel();
				P_right2 = new Panel();
				P_left1.Parent = this;
				P_left2.Parent = this;
				P_center1.Parent = this;
				P_center2.Parent = this;
				P_right1.Parent = this;
				P_right2.Parent = this;
				Controls.Add(P_left1);
				Controls.Add(P_left2);
				Controls.Add(P_center1);
				Controls.Add(P_center2);
				Controls.Add(P_right1);
				Controls.Add(P_right2);
				cDec1 = new PictureBox();
				cInc1 = new PictureBox();
				P_left1.Controls.Add(cDec1);
				P_right1.Controls.Add(cInc1);
				cDec2 = new PictureBox();
				cInc2 = new PictureBox();
				P_left2.Controls.Add(cDec2);
				P_right2.Controls.Add(cInc2);
				cDec1.SizeMode = PictureBoxSizeMode.CenterImage;
				// Each button gets MouseDown, MouseUp and Click: Click makes a single step, while
				// MouseDown and MouseUp start and stop the repeat timers.
				cDec1.MouseDown += new MouseEventHandler(cDec1_MouseDown);
				cDec1.MouseUp += new MouseEventHandler(cDec1_MouseUp);
				cDec1.Click += new EventHandler(cDec1_Click);
				cInc1.SizeMode = PictureBoxSizeMode.CenterImage;
				cInc1.MouseDown += new MouseEventHandler(cInc1_MouseDown);
				cInc1.MouseUp += new MouseEventHandler(cInc1_MouseUp);
				cInc1.Click += new EventHandler(cInc1_Click);
				cDec2.SizeMode = PictureBoxSizeMode.CenterImage;
				cDec2.MouseDown += new MouseEventHandler(cDec2_MouseDown);
				cDec2.MouseUp += new MouseEventHandler(cDec2_MouseUp);
				cDec2.Click += new EventHandler(cDec2_Click);
				cInc2.SizeMode = PictureBoxSizeMode.CenterImage;
				cInc2.MouseDown += new MouseEventHandler(cInc2_MouseDown);
				cInc2.MouseUp += new MouseEventHandler(cInc2_MouseUp);
				cInc2.Click += new EventHandler(cInc2_Click);
				cText1 = new Label();
				cText2 = new Label();
				cText3 = new Label();
				cText4 = new Label();
				cText5 = new Label();
				cText6 = new Label();
				cText1.Parent = P_center1;
				cText2.Parent = P_center1;
				cText3.Parent = P_center1;
				cText4.Parent = P_center2;
				cText5.Parent = P_center2;
				cText6.Parent = P_center2;
				P_center1.Controls.Add(cText1);
				P_center1.Controls.Add(cText2);
				P_center1.Controls.Add(cText3);
				P_center2.Controls.Add(cText4);
				P_center2.Controls.Add(cText5);
				P_center2.Controls.Add(cText6);
				// Within each center panel the three labels are aligned left, center and right;
				// the resize handler later gives them 45, 35 and 20 percent of the width.
				cText1.TextAlign = ContentAlignment.TopLeft;
				cText2.TextAlign = ContentAlignment.TopCenter;
				cText3.TextAlign = ContentAlignment.TopRight;
				cText4.TextAlign = ContentAlignment.TopLeft;
				cText5.TextAlign = ContentAlignment.TopCenter;
				cText6.TextAlign = ContentAlignment.TopRight;
				// Lays out once now, then subscribes so that later size changes redo the layout.
				ValueTextTimeMode_Resize(this, EventArgs.Empty);
				Resize += new EventHandler(ValueTextTimeMode_Resize);
				Step = 1;
				// ModeTimer is started last, after Step and the layout are set, and stays running
				// for the life of the control.
				ModeTimer.Interval = 1000;
				ModeTimer.Enabled = true;
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.ValueTextTimeMode", excep.Message);
			}
		}

		/// <summary>
		/// Shows a minute count as HH:MM in cText2 by splitting off whole hours and padding each
		/// part to two digits. Examples: 65 gives 01:05, 1320 gives 22:00 and 1440 gives 24:00.
		/// </summary>
		public void WriteTime1(int hours_and_minutes)
		{
			int hours   = 0;
			int minutes = 0;
			// Subtracting the remainder first makes the division exact; for 1325 this is (1325 -
			// 5) / 60 = 22, with minutes 5.
			hours   = (hours_and_minutes - hours_and_minutes % 60) / 60;
			minutes =  hours_and_minutes % 60;
			if (hours < 10)
			{
				if (minutes < 10)
				{
					cText2.Text = "0" + Convert.ToString(hours) + ":0" + Convert.ToString(minutes);
				}
				else
				{
					cText2.Text = "0" + Convert.ToString(hours) + ":" + Convert.ToString(minutes);
				}
			}
			else
			{
				if (minutes < 10)
				{
					cText2.Text = Convert.ToString(hours) + ":0" + Convert.ToString(minutes);
				}
				else
				{
					cText2.Text = Convert.ToString(hours) + ":" + Convert.ToString(minutes);
				}
			}
		}

		/// <summary>
		/// Same formatting as WriteTime1, written to the row 2 center label cText5; for 360 it
		/// shows 06:00.
		/// </summary>
		public void WriteTime2(int hours_and_minutes)
		{
			int hours   = 0;
			int minutes = 0;
			hours   = (hours_and_minutes - hours_and_minutes % 60) / 60;
			minutes =  hours_and_minutes % 60;
			if (hours < 10)
			{
				if (minutes < 10)
				{
					cText5.Text = "0" + Convert.ToString(hours) + ":0" + Convert.ToString(minutes);
				}
				else
				{
					cText5.Text = "0" + Convert.ToString(hours) + ":" + Convert.ToString(minutes);
				}
			}
			else
			{
				if (minutes < 10)
				{
					cText5.Text = Convert.ToString(hours) + ":0" + Convert.ToString(minutes);
				}
				else
				{
					cText5.Text = Convert.ToString(hours) + ":" + Convert.ToString(minutes);
				}
			}
		}

		public bool Locked1
		{
			get {return cLocked1;}
			set {cLocked1 = value;}
		}

		public bool Locked2
		{
			get {return cLocked2;}
			set {cLocked2 = value;}
		}

		public string Text1
		{
			get {return cText1.Text;}
			set {cText1.Text = value;}
		}

		public string Text3
		{
			get {return cText3.Text;}
			set {cText3.Text = value;}
		}

		public string Text4
		{
			get {return cText4.Text;}
			set {cText4.Text = value;}
		}
		
		public string Text6
		{
			get {return cText6.Text;}
			set {cText6.Text = value;}
		}

		/// <summary>
		/// Setting the ID also calls WB.setAktivaUt with the ID and true; an exception from that
		/// call is reported, not thrown.
		/// </summary>
		public byte NedtrycktID
		{
			get {return cNedtrycktID;}
			set
			{
				try
				{
					cNedtrycktID = value;
					WB.setAktivaUt(cNedtrycktID, true);
				}
				catch (Exception excep)
				{
					WB.NotifyAboutError("VTImg.NedtrycktID", excep.Message);
				}
			}
		}

		public byte NedtrycktPort
		{
			get {return cNedtrycktPort;}
			set {cNedtrycktPort = value;}
		}

		/// <summary>
		/// Step is not range-checked here; the click and tick handlers keep the resulting value
		/// within 0..1440.
		/// </summary>
		public int Step
		{
			get {return cStep;}
			set {cStep = value;}
		}

		/// <summary>
		/// Values outside 0..1440 are ignored and the label is redrawn with the value already
		/// stored, so setting 1500 when 1320 is stored leaves 22:00 on screen. Every change from
		/// the buttons and timers passes through this setter.
		/// </summary>
		public int BitValue1
		{
			get {return cBitValue1;}

			set
			{
				try
				{
					if (value <= BitMax & value >= BitMin)
						cBitValue1 = value;

					if (BitValue1 < 0)
					{
						WriteTime1(0);
					}
					else if (BitValue1 > 1440)
					{
						WriteTime1(1440);
					}
					else
					{
						WriteTime1(BitValue1);
					}
				}
				catch (Exception excep)
				{
					WB.NotifyAboutError("VTTM.BitValue1", excep.Message);
				}
			}
		}

		/// <summary>
		/// Same rule as BitValue1 for row 2, which is the end of the night window and is shown in
		/// cText5.
		/// </summary>
		public int BitValue2
		{
			get {return cBitValue2;}

			set
			{
				try
				{
					if (value <= BitMax & value >= BitMin)
						cBitValue2 = value;
			
					if (BitValue2 < 0)
						WriteTime2(0);
					else if (BitValue2 > 1440)
						WriteTime2(1440);
					else
						WriteTime2(BitValue2);
				}
				catch (Exception excep)
				{
					WB.NotifyAboutError("VTTM.BitValue2", excep.Message);
				}
			}
		}

		/// <summary>
		/// An in-range value updates both the kept external value and BitValue1, which also redraws
		/// the label; an out-of-range value changes neither.
		/// </summary>
		public int Value1
		{
			get {return cValue1;}

			set
			{
				if (value <= BitMax & value >= BitMin)
				{
					cValue1 = value;
					BitValue1 = value;
				}
			}
		}
		
		/// <summary>
		/// Same as Value1 for row 2.
		/// </summary>
		public int Value2
		{
			get {return cValue2;}

			set
			{
				if (value <= BitMax & value >= BitMin)
				{
					cValue2 = value;
					BitValue2 = value;
				}
			}
		}

		/// <summary>
		/// Loads the row 1 decrease image from a file name relative to the folder of the running
		/// assembly's first module. If the file is missing, a message box names it and the old
		/// image and name stay; on success the layout is rerun so the columns fit the new image.
		/// </summary>
		public string LeftImageStr1
		{
			get {return cLeftImageStr1;}
			set
			{
				try
				{
					string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if (WB.FileExists(filePath + "\\" + value))
					{
						cLeftImageStr1 = value;
						cDec1.Image = new Bitmap(filePath + "\\" + value);
						ValueTextTimeMode_Resize(this, EventArgs.Empty);
					}
					else
					{
						MessageBox.Show("Can not find the image: " + value);
					}
				}
				catch (Exception excep)
				{
					WB.NotifyAboutError("VTTM.LeftImageStr1", excep.Message);
				}
			}
		}

		/// <summary>
		/// Same as LeftImageStr1 for the row 1 increase button; this image's width, when present,
		/// sets the right column width for both rows.
		/// </summary>
		public string RightImageStr1
		{
			get {return cRightImageStr1;}
			set
			{
				try
				{
					string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if (WB.FileExists(filePath + "\\" + value))
					{
						cRightImageStr1 = value;
						cInc1.Image = new Bitmap(filePath + "\\" + value);
						ValueTextTimeMode_Resize(this, EventArgs.Empty);
					}
					else
					{
						MessageBox.Show("Can not find the image: " + value);
					}
				}
				catch (Exception excep)
				{
					WB.NotifyAboutError("VTTM.RightImageStr1", excep.Message);
				}
			}
		}

		/// <summary>
		/// Same loading for the row 2 decrease button; its width sets the left column only when row
		/// 1's decrease button has no image.
		/// </summary>
		public string LeftImageStr2
		{
			get {return cLeftImageStr2;}
			set
			{
				try
				{
					string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if (WB.FileExists(filePath + "\\" + value))
					{
						cLeftImageStr2 = value;
						cDec2.Image = new Bitmap(filePath + "\\" + value);
						ValueTextTimeMode_Resize(this, EventArgs.Empty);
					}
					else
					{
						MessageBox.Show("Can not find the image: " + value);
					}
				}
				catch (Exception excep)
				{
					WB.NotifyAboutError("VTTM.LeftImageStr2", excep.Message);
				}
			}
		}

		/// <summary>
		/// Same loading for the row 2 increase button; its width sets the right column only when
		/// row 1's increase button has no image.
		/// </summary>
		public string RightImageStr2
		{
			get {return cRightImageStr2;}
			set
			{
				try
				{
					string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if (WB.FileExists(filePath + "\\" + value))
					{
						cRightImageStr2 = value;
						cInc2.Image = new Bitmap(filePath + "\\" + value);
						ValueTextTimeMode_Resize(this, EventArgs.Empty);
					}
					else
					{
						MessageBox.Show("Can not find the image: " + value);
					}
				}
				catch (Exception excep)
				{
					WB.NotifyAboutError("VTTM.RightImageStr2", excep.Message);
				}
			}
		}


		private Image ImgDec1
		{
			get {return cDec1.Image;}
			set {cDec1.Image = value;}
		}

		private Image ImgInc1
		{
			get {return cInc1.Image;}
			set {cInc1.Image = value;}
		}

		private Image ImgDec2
		{
			get {return cDec2.Image;}
			set {cDec2.Image = value;}
		}

		private Image ImgInc2
		{
			get {return cInc2.Image;}
			set {cInc2.Image = value;}
		}


		/// <summary>
		/// Pushes the color to every sub-panel, label and picture box so the whole control shows
		/// one background, then repaints.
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
					P_left1.BackColor = value;
					P_left2.BackColor = value;
					P_center1.BackColor = value;
					P_center2.BackColor = value;
					P_right1.BackColor = value;
					P_right2.BackColor = value;
					cText1.BackColor = value;
					cText2.BackColor = value;
					cText3.BackColor = value;
					cText4.BackColor = value;
					cText5.BackColor = value;
					cText6.BackColor = value;
					cInc1.BackColor = value;
					cDec1.BackColor = value;
					cInc2.BackColor = value;
					cDec2.BackColor = value;
					Invalidate();
				}
				catch (Exception excep)
				{
					WB.NotifyAboutError("VTTM.BackColor", excep.Message);
				}
			}
		}
		
		/// <summary>
		/// Pushes the text color to every sub-panel, label and picture box, then repaints.
		/// </summary>
		public override Color ForeColor
		{
			get {return base.ForeColor;}
			set 
			{
				try
				{
					base.ForeColor = value;
					P_left1.ForeColor = value;
					P_left2.ForeColor = value;
					P_center1.ForeColor = value;
					P_center2.ForeColor = value;
					P_right1.ForeColor = value;
					P_right2.ForeColor = value;
					cText1.ForeColor = value;
					cText2.ForeColor = value;
					cText3.ForeColor = value;
					cText4.ForeColor = value;
					cText5.ForeColor = value;
					cText6.ForeColor = value;
					cInc1.ForeColor = value;
					cDec1.ForeColor = value;
					cInc2.ForeColor = value;
					cDec2.ForeColor = value;
					Invalidate();
				}
				catch (Exception excep)
				{
					WB.NotifyAboutError("VTTM.ForeColor", excep.Message);
				}
			}

		}

		/// <summary>
		/// Gives each of the six labels its own Font built from the name, size and style of the
		/// given one; the getter returns cText1's font. A null value throws inside the try and is
		/// reported through WB.
		/// </summary>
		public Font FontSettings
		{
			get {return cText1.Font;}
			set 
			{
				try
				{
					cText1.Font = new Font(value.Name, value.Size, value.Style);
					cText2.Font = new Font(value.Name, value.Size, value.Style);
					cText3.Font = new Font(value.Name, value.Size, value.Style);
					cText4.Font = new Font(value.Name, value.Size, value.Style);
					cText5.Font = new Font(value.Name, value.Size, value.Style);
					cText6.Font = new Font(value.Name, value.Size, value.Style);
					Invalidate();
				}
				catch (Exception excep)
				{
					WB.NotifyAboutError("VTTM.Font", excep.Message);
				}
			}
		}

		/// <summary>
		/// EventHandler Handles when right-side is clicked
		/// </summary>
		public event EventHandler IncClick1
		{
			// Handlers attach straight to the picture box Click, so they run after cInc1_Click,
			// which the constructor attached first, and see BitValue1 already changed.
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
		/// EventHandler Handles when left-side is clicked
		/// </summary>
		public event EventHandler DecClick1
		{
			// Same forwarding for the row 1 decrease button; subscribers run after cDec1_Click.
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
		/// Same forwarding for the row 2 increase button; subscribers run after cInc2_Click.
		/// </summary>
		public event EventHandler IncClick2
		{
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
		/// Same forwarding for the row 2 decrease button; subscribers run after cDec2_Click.
		/// </summary>
		public event EventHandler DecClick2
		{
			add	
			{
				cDec2.Click += value;
			}
			remove
			{
				cDec2.Click -= value;
			}
		}

		/// <summary>
		/// Required method for Designer support 
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Places the two rows: the left column at x 0, the right column against the right edge,
		/// and the center column filling the gap, with row 2 below row 1. Column widths come from
		/// the button images: the left from cDec1 or else cDec2, the right from cInc1 or else
		/// cInc2, or 30 pixels when neither has an image. An exception here is reported through WB,
		/// and the steps done before it stay applied.
		/// </summary>
		private void ValueTextTimeMode_Resize(object sender, System.EventArgs e)
		{
			try
			{
				P_left1.Left = 0;
				P_left2.Left = 0;
				P_left2.Top = P_left1.Height;
				P_right2.Top = P_right1.Height;
				if (cDec1.Image != null)
				{
					P_left1.Width  = cDec1.Image.Width;
					P_left2.Width  = cDec1.Image.Width;
				}
				else if (cDec2.Image != null)
				{
					P_left1.Width = cDec2.Image.Width;
					P_left2.Width = cDec2.Image.Width;
				}
				else
				{
					P_left1.Width  = 30;
					P_left2.Width  = 30;
				}
				// The right heights set here are replaced below by the height of the image chosen
				// for the right column.
				P_left1.Height = cDec1.Image.Height;
				P_left2.Height = cDec2.Image.Height;
				P_right1.Height = cInc1.Image.Height;
				P_right2.Height = cInc2.Image.Height;
				if (cInc1.Image != null)
				{
					P_right1.Left  = this.Width - cInc1.Image.Width;
					P_right2.Left  = this.Width - cInc1.Image.Width;
					P_right1.Width = cInc1.Image.Width;
					P_right2.Width = cInc1.Image.Width;
					P_right1.Height = cInc1.Image.Height;
					P_right2.Height = cInc1.Image.Height;
				}
				else if (cInc2.Image != null)
				{
					P_right1.Left  = this.Width - cInc2.Image.Width;
					P_right2.Left  = this.Width - cInc2.Image.Width;
					P_right1.Width = cInc2.Image.Width;
					P_right2.Width = cInc2.Image.Width;
					P_right1.Height = cInc2.Image.Height;
					P_right2.Height = cInc2.Image.Height;
				}
				else
				{
					P_right1.Left  = this.Width - 30;
					P_right2.Left  = this.Width - 30;
					P_right1.Width = 30;
					P_right2.Width = 30;
					P_right1.Height = 30;
					P_right2.Height = 30;
				}
				P_center1.Left   = P_left1.Width;
				P_center2.Left   = P_left1.Width;
				P_center2.Top    = cDec1.Image.Height;
				// Worked example: a width of 300 with 40-pixel images on both sides gives a center
				// width of 300 - 40 - 40 = 220.
				P_center1.Width  = this.Width - P_left1.Width - P_right1.Width;
				P_center2.Width  = P_center1.Width;
				P_center1.Height = cDec1.Image.Height;
				P_center2.Height = this.Height - cDec1.Image.Height;
				cText1.Left   = 0;
				cText1.Height = this.Height;
				// With a center width of 220, the labels get widths 99, 77 and 44 at lefts 0, 99
				// and 176. Each label is as tall as the whole control.
				cText1.Width  = Convert.ToInt32(P_center1.Width * 0.45);
				cText2.Left   = Convert.ToInt32(P_center1.Width * 0.45);
				cText2.Height = this.Height;
				cText2.Width  = Convert.ToInt32(P_center1.Width * 0.35);
				cText3.Left   = Convert.ToInt32(P_center1.Width * 0.8);
				cText3.Height = this.Height;
				cText3.Width  = Convert.ToInt32(P_center1.Width * 0.2);
				cText4.Left   = 0;
				cText4.Height = this.Height;
				cText4.Width  = Convert.ToInt32(P_center1.Width * 0.45);
				cText5.Left   = Convert.ToInt32(P_center1.Width * 0.45);
				cText5.Height = this.Height;
				cText5.Width  = Convert.ToInt32(P_center1.Width * 0.35);
				cText6.Left   = Convert.ToInt32(P_center1.Width * 0.8);
				cText6.Height = this.Height;
				cText6.Width  = Convert.ToInt32(P_center1.Width * 0.2);
				// Each picture box takes the size of its column panel, and CenterImage keeps the
				// image centered inside it.
				cInc1.Height = P_right1.Height;
				cDec1.Height = P_left1.Height;			
				cDec1.Width  = P_left1.Width;			
				cInc1.Width  = P_right1.Width;				
				cInc2.Height = P_right2.Height;
				cDec2.Height = P_left2.Height;			
				cDec2.Width  = P_left2.Width;			
				cInc2.Width  = P_right2.Width;				
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.ValueTextTimeMode_Resize", excep.Message);
			}
		}

		public int TimerStep1
		{
			get {return cTimerStep1;}
			set {cTimerStep1 = value;}
		}
		public int TimerStep2
		{
			get {return cTimerStep2;}
			set {cTimerStep2 = value;}
		}

		/// <summary>
		/// Starts an upward hold on row 1: sets INC1, starts repeating at TimerStep1 and arms
		/// ChangeStepTimer1 to speed up after 1500 ms. The first repeat step comes one interval
		/// after the press. When locked, no timer starts and a new LockedForm is stored in WB and
		/// shown.
		/// </summary>
		protected void cInc1_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				Pushed1 = true;				
				if (Locked1 == false)
				{
					INC1 = true;
					ClickTimer1.Interval = TimerStep1;
					ClickTimer1.Enabled = true;
					ChangeStepTimer1.Enabled = true;
				}
				else
				{
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
				}
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cInc1_MouseDown", excep.Message);
			}
		}

		/// <summary>
		/// Stops both row 1 timers, so the next press starts again at the slow TimerStep1 rate.
		/// </summary>
		protected void cInc1_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				ClickTimer1.Enabled = false;
				ChangeStepTimer1.Enabled = false;
				Pushed1 = false;				
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cInc1_MouseUp", excep.Message);
			}
		}

		/// <summary>
		/// Single step up, clamped at 1440: with Step 7 at 1436 the value becomes 1440. The Int16
		/// conversion cannot overflow, since the result is at most 1440.
		/// </summary>
		protected void cInc1_Click(object sender, System.EventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				INC1 = true;
				Pushed1 = true;				
				if (Locked1 == false)
				{
					if (BitValue1 + Step <= BitMax)
						BitValue1 = Convert.ToInt16(BitValue1 + Step);
					else
						BitValue1 = Convert.ToInt16(BitMax);
				}
				else
				{
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
				}
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cInc1_Click", excep.Message);
			}		
		}

		/// <summary>
		/// Same as cInc1_MouseDown but clears INC1, so the repeat timer steps down.
		/// </summary>
		protected void cDec1_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				Pushed1 = true;				
				if (Locked1 == false)
				{
					INC1 = false;
					ClickTimer1.Interval = TimerStep1;
					ClickTimer1.Enabled = true;
					ChangeStepTimer1.Enabled = true;
				}
				else
				{
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
				}
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cDec1_MouseDown", excep.Message);
			}
		}

		/// <summary>
		/// Same release handling as cInc1_MouseUp; both row 1 buttons share the same two timers.
		/// </summary>
		protected void cDec1_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				ClickTimer1.Enabled = false;
				ChangeStepTimer1.Enabled = false;
				Pushed1 = false;				
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cDec1_MouseUp", excep.Message);
			}
		}

		/// <summary>
		/// Single step down, clamped at 0: with Step 7 at 3 the value becomes 0.
		/// </summary>
		protected void cDec1_Click(object sender, System.EventArgs e)
		{
			try
			{
				WB.updateWatchdog();				
				Pushed1 = true;
				INC1 = false;				
				if (Locked1 == false)
				{
					if (BitValue1 - Step >= 0)
						BitValue1 = Convert.ToInt16(BitValue1 - Step);
					else
						BitValue1 = Convert.ToInt16(0);
				}
				else
				{
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
				}
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cDec1_Click", excep.Message);
			}
		}

		/// <summary>
		/// Starts a hold on row 2; it also uses TimerStep1, so both rows repeat at the same speeds.
		/// </summary>
		protected void cInc2_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				WB.updateWatchdog();				
				Pushed2 = true;
				if (Locked2 == false)
				{
					INC2 = true;
					ClickTimer2.Interval = TimerStep1;
					ClickTimer2.Enabled = true;
					ChangeStepTimer2.Enabled = true;
				}
				else
				{
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
				}
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cInc2_MouseDown", excep.Message);
			}
		}

		/// <summary>
		/// Stops both row 2 timers, so the next hold starts slow again.
		/// </summary>
		protected void cInc2_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				ClickTimer2.Enabled = false;
				ChangeStepTimer2.Enabled = false;
				Pushed2 = false;			
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cInc2_MouseUp", excep.Message);
			}
		}

		/// <summary>
		/// Single step up on row 2, clamped at 1440 in the same way as cInc1_Click.
		/// </summary>
		protected void cInc2_Click(object sender, System.EventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				INC2 = true;
				Pushed2 = true;				
				if (Locked2 == false)
				{
					if (BitValue2 + Step <= BitMax)
						BitValue2 = Convert.ToInt16(BitValue2 + Step);
					else
						BitValue2 = Convert.ToInt16(BitMax);

				}
				else
				{
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
				}
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cInc2_Click", excep.Message);
			}
		}

		/// <summary>
		/// Downward hold on row 2: clears INC2 and starts the row 2 timers.
		/// </summary>
		protected void cDec2_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				Pushed2 = true;
				if (Locked2 == false)
				{
					INC2 = false;
					ClickTimer2.Interval = TimerStep1;
					ClickTimer2.Enabled = true;
					ChangeStepTimer2.Enabled = true;
				}
				else
				{
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
				}
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cDec2_MouseDown", excep.Message);
			}
		}

		/// <summary>
		/// Same release handling for the row 2 decrease button.
		/// </summary>
		protected void cDec2_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				ClickTimer2.Enabled = false;
				ChangeStepTimer2.Enabled = false;
				Pushed2 = false;			
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cDec2_MouseUp", excep.Message);
			}
		}

		/// <summary>
		/// Single step down on row 2, clamped at 0.
		/// </summary>
		protected void cDec2_Click(object sender, System.EventArgs e)
		{
			try
			{
				WB.updateWatchdog();				
				Pushed2 = true;
				INC2 = false;				
				if (Locked2 == false)
				{
					if (BitValue2 - Step >= 0)
						BitValue2 = Convert.ToInt16(BitValue2 - Step);
					else
						BitValue2 = Convert.ToInt16(0);
				}
				else
				{
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
				}
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.cDec2_Click", excep.Message);
			}
		}

		/// <summary>
		/// Fires once per hold, because it switches ClickTimer1 to TimerStep2 and then disables
		/// itself; MouseUp disables it first if the button is released sooner. With the defaults, a
		/// hold steps about every 200 ms for 1.5 seconds, then about every 40 ms.
		/// </summary>
		private void ChangeStepTimer1_Tick(object sender, EventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				ClickTimer1.Interval = TimerStep2;
				ChangeStepTimer1.Enabled = false;
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.ChangeStepTimer1_Tick", excep.Message);
			}
		}

		/// <summary>
		/// Repeat step for row 1 in the INC1 direction. Unlike a click it does not clamp: a step
		/// that would pass a bound is skipped, so with Step 7 at 1436 the value stays at 1436.
		/// Locked1 is checked again because it can change while the button is held.
		/// </summary>
		private void ClickTimer1_Tick(object sender, EventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				if (Locked1 == false)
				{
					if(INC1 == true)
					{
						if( (BitValue1+Step) <= BitMax )
						{
							BitValue1 = Convert.ToInt16(BitValue1+Step);
						}
					}
					else
					{
						if( (BitValue1-Step) >= BitMin )
						{
							BitValue1 = Convert.ToInt16(BitValue1-Step);
						}
					}
				}
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.ClickTimer1_Tick", excep.Message);
			}
		}

		/// <summary>
		/// Speed-up for row 2, working like ChangeStepTimer1_Tick.
		/// </summary>
		private void ChangeStepTimer2_Tick(object sender, EventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				ClickTimer2.Interval = TimerStep2;
				ChangeStepTimer2.Enabled = false;
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.ChangeStepTimer2_Tick", excep.Message);
			}
		}

		/// <summary>
		/// Repeat step for row 2 in the INC2 direction, skipping any step that would leave 0..1440.
		/// </summary>
		private void ClickTimer2_Tick(object sender, EventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				if (Locked2 == false)
				{
					if(INC2 == true)
					{
						if( (BitValue2+Step) <= BitMax )
						{
							BitValue2 = Convert.ToInt16(BitValue2+Step);
						}
					}
					else
					{
						if( (BitValue2-Step) >= BitMin )
						{
							BitValue2 = Convert.ToInt16(BitValue2-Step);
						}
					}
				}
			}
			catch (Exception excep)
			{
				WB.NotifyAboutError("VTTM.ClickTimer2_Tick", excep.Message);
			}
        }

        /// <summary>
        /// Runs once a second on the UI thread, like every Windows Forms timer, so it does not
        /// overlap the button handlers. NightMode starts false: if the control starts inside the
        /// window, the first tick turns it on and sends 1, while starting outside sends nothing
        /// until the window begins.
        /// </summary>
        private void ModeTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Int32 time;
                WB.updateWatchdog();
                // Minutes since midnight on the same scale as BitValue1 and BitValue2; for
                // example, 13:45 gives 825.
                time = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
                // If BitValue1 equals BitValue2, the wrap test below is true at every minute and
                // the off test is never true, so night mode turns on at the first tick and stays
                // on.
                if (!NightMode)
                {
                    // Night mode turns on when the clock is at or after the start (BitValue1) or
                    // before the end (BitValue2), so the window may wrap past midnight. Example:
                    // start 1320 (22:00) and end 360 (06:00) give night from 22:00 to 05:59. If
                    // start is less than end, night is the plain range from start up to end.
                    if (BitValue1 < BitValue2 ? (time >= BitValue1 && time < BitValue2) : (time >= BitValue1 || time < BitValue2))
                    {
                        NightMode = true;
                        WB.SetDataToSend(NedtrycktID, NedtrycktPort, 1);
                    }
                }
                else
                {
                    // Night mode turns off only outside the night window, in the day window. With
                    // start 1320 and end 360, that is 06:00 to 21:59. The output is sent only when
                    // the state flips, not on every tick.
                    if (BitValue1 < BitValue2 ? (time < BitValue1 || time >= BitValue2) : (time >= BitValue2 && time < BitValue1))
                    {
                        NightMode = false;
                        WB.SetDataToSend(NedtrycktID, NedtrycktPort, 0);
                    }
                }
            }
            catch (Exception excep)
            {
                WB.NotifyAboutError("VTTM.ModeTimer_Tick", excep.Message);
            }
        }
    }

}
