/*
 * Counts pulses from one input byte of the shared WhiteBoard and shows the total beside a caption,
 * with an optional reset image on the right. Setting TriggValue subscribes WB_InChanged to
 * WB.COM.InDataChanged. When a reading rises to TriggValue or above, it calls Inc, which adds Step
 * to Antal. Every Antal write refreshes the count label and runs ChechIfLarmPageShouldTrigger,
 * which opens window Larmsida and can start LarmTimer to reopen it. Holding the reset image for
 * the 2000 ms ResetTimer loads ResetValue into Antal, while a shorter press subtracts one. Set
 * CanReset before fonts, colours or Text, because it replaces the labels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using JalnoNia;

namespace JalnoNia
{
	public class CValueCountReset : System.Windows.Forms.Panel
	{
		private bool cLocked = false;
		private System.Windows.Forms.Label cText2;
		private System.Windows.Forms.Label cText;
		private System.Windows.Forms.Panel P_left;
		private System.Windows.Forms.Panel P_right;
		/// <summary>
		/// Runs only while the reset image is held down; its single tick after 2000 ms performs the
		/// reset.
		/// </summary>
		private System.Windows.Forms.Timer ResetTimer = new System.Windows.Forms.Timer();
		private string cImgStr;
		private System.Windows.Forms.PictureBox cResetImg;

		private bool cCanReset;
		private long cAntal;
		private long cResetValue;
		private uint cStep;
		/// <summary>
		/// Edge latch: true once a pulse has been counted, cleared only when the reading drops
		/// below TriggValue, so a reading held high counts once.
		/// </summary>
		private bool WaitForNull = false;
		private WhiteBoard WB;
		private byte cIndataID;
		private byte cIndataPort;
		private byte cTriggValue;
		/// <summary>
		/// Set by ResetTimer_Tick so that the MouseUp ending the same long press does not also
		/// subtract one.
		/// </summary>
		private bool ResetToZero = false;
		
		// Ny funktionalitet
		private long cTriggvalueLarmSida; // Utlöser larm sidan vid valt nivå
		private bool cReuccuringLarm;	// Timer som kontrollerar om larmet ska bli aktivt igen
		private int cLarmIntervall;	// Hur ofta larm sidan ska kontrolleras
		private int cLarmsida;		// Vilken sida som ska larmas
		/// <summary>
		/// True while Antal is at or above the alarm level, so ChechIfLarmPageShouldTrigger opens
		/// the alarm window only on the crossing and not on every later count.
		/// </summary>
		private bool isTriggerd = false;		
		private System.Windows.Forms.Timer LarmTimer;

		public CValueCountReset(bool reset)
		{
			//
			// Required for Windows Form Designer support
			//
			try
			{
				// WB is fetched first because every catch block, including the one in the CanReset
				// setter, reports through it.
				WB = WhiteBoard.GetInstance();
				InitializeComponent();

				this.Locked = false;
				// Builds the labels and optional panels; Text, fonts and colours need these to
				// exist.
				this.CanReset = reset;
				this.Resize += new EventHandler(ValueCountReset_Resize);

				ResetTimer.Interval = 2000;			// Skall vara 2000 ms
				ResetTimer.Enabled = false;
				ResetTimer.Tick += new EventHandler(ResetTimer_Tick);

				LarmTimer = new System.Windows.Forms.Timer();
				LarmTimer.Tick += new EventHandler(LarmTimer_Tick);
			}
			catch(Exception ex)
			{
				MessageBox.Show("VCR.VCR", ex.Message);
				WB.NotifyAboutError("VCR.VCR",ex.Message);
			}

			// Runs outside the try, so it happens even if the setup above failed.
			TouchPad.RegisterControls(this);
		}

		#region Event


		private void WB_InChanged(bool[] nyIndataID)
		{					
			try
			{
                StopWatch sw = new StopWatch("VCR");
                sw.Start();
				byte pulse = WB.getInData(IndataID, IndataPort);				
				// Example with TriggValue 1 and readings 0, 1, 1, 0, 1: the first 1 and the last 1
				// are counted, two in all. With TriggValue 0 no byte is below it, so the latch
				// never clears and only the first event counts.
				if ((WaitForNull)&&(pulse < this.cTriggValue))
					WaitForNull = false;
				
				if ((!WaitForNull)&&(pulse >= this.cTriggValue))
				{					
					Inc();					
					WaitForNull = true;
				}
                sw.Stop();
                sw = null;
			}
			catch (Exception e)
			{
				WB.NotifyAboutError("VCR.WB_InChanged", e.Message);
			}
		}

		#endregion
		
		public bool Locked
		{
			get{return cLocked;}
			set{cLocked = value;}
		}

		public void Inc()
		{
			try
			{
				// Step is unsigned and widened to long; with Step 0 pulses are detected but the
				// count stays the same. Going through the Antal setter also runs the alarm check.
				Antal = Antal + cStep;				
				cText2.Text = Convert.ToString(Antal);
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("VCR.Inc", e.Message);
			}
		}

		/// <summary>
		/// Maps the control's Text to the caption label, not to the count label.
		/// </summary>
		public override string Text
		{
			get{return cText.Text;}
			set{cText.Text = value;}
		}
		
		public byte IndataID
		{
			get{return cIndataID;}
			set{cIndataID = value;}
		}
		
		public byte IndataPort
		{
			get{return cIndataPort;}
			set{cIndataPort = value;}
		}
		
		public byte TriggValue
		{
			get{return cTriggValue;}
			set{
				try
				{
					// Event subscription happens only here, so counting starts only after
					// TriggValue has been set at least once.
					cTriggValue = value;
					// The previous subscription is dropped first, so there is only ever one.
					WB.COM.InDataChanged -= new EventInDataChanged(WB_InChanged);
					WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
				}
				catch(Exception e)
				{
					WB.NotifyAboutError("VCR.TriggValue", e.Message);
				}
			}
		}

		public long ResetValue
		{
			get{return cResetValue;}
			set{
				try
				{
					// Only the displayed number changes here; Antal keeps its value until a long
					// reset press copies ResetValue into it.
					cResetValue = value;	
					cText2.Text = Convert.ToString(cResetValue);
				}
				catch(Exception e)
				{
					WB.NotifyAboutError("VCR.ResetValue", e.Message);
				}
			}
		}
		public long Antal
		{
			get{return cAntal;}
			set{
				try
				{
					cAntal = value;
					cText2.Text = Convert.ToString(cAntal);					
					// Kolla om larm ska skickas
					ChechIfLarmPageShouldTrigger();					
				}
				catch(Exception e)
				{
					WB.NotifyAboutError("VCR.Antal", e.Message);
				}
			}
		}
		public uint Step
		{
			get{return cStep;}
			set{cStep = value;}
		}

		public bool CanReset
		{
			get{return cCanReset;}
			set{
				try
				{
					// The old child controls are disposed and replaced on each set, so text, fonts
					// and colours applied earlier are lost and must be set again afterwards.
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
					

					// With reset, the count and caption go in P_left and the reset PictureBox in
					// P_right. Without it, both labels sit directly on this panel, and P_left,
					// P_right and cResetImg stay unset or disposed.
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
						cResetImg.Parent = P_right;
						cResetImg.SizeMode = PictureBoxSizeMode.CenterImage;
					}
					else
					{
						this.Controls.Add(cText2);
						this.Controls.Add(cText);
						cText2.Parent = this;
						cText.Parent = this;
					}

					ValueCountReset_Resize(this, EventArgs.Empty);
				}
				catch(Exception e)
				{
					WB.NotifyAboutError("VCR.CanReset", e.Message);
				}
			}
		}

		public override Color BackColor
		{
			get{
				return base.BackColor;
			}
			set{
				try
				{					
					base.BackColor = value;				
					// The panels exist only when CanReset is true, so they are only recoloured
					// then.
					if (CanReset)
					{
						P_left.BackColor = value;
						P_right.BackColor = value;
					}
					cText2.BackColor = value;
					cText.BackColor = value;
					this.Invalidate();					
				}
				catch(Exception e)
				{
					WB.NotifyAboutError("VCR.BackColor", e.Message);
				}
			}
		}

		public override Color ForeColor
		{
			get{
				return base.ForeColor;
			}
			set{
				try
				{
					base.ForeColor = value;
					if (CanReset)
					{
						P_left.ForeColor = value;
						P_right.ForeColor = value;
					}					
					cText2.ForeColor = value;
					cText.ForeColor = value;

					this.Invalidate();
				}
				catch(Exception e)
				{
					WB.NotifyAboutError("VCR.ForeColor", e.Message);
				}

			}
		}
		public string ImgStr
		{
			get
			{
				return this.cImgStr;
			}
			set
			{
				try
				{
					// Resolves the file name against the directory of the running assembly's first
					// module.
					string myPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					// Needs CanReset set to true, since cResetImg is only created then. A missing
					// file leaves cImgStr and the image unchanged.
					if (WB.FileExists(myPath+"\\"+value))
					{
						this.cImgStr = value;
						this.cResetImg.Image = new Bitmap(myPath +"\\"+ value);
						this.cResetImg.MouseDown+=new MouseEventHandler(cResetImg_MouseDown);
						this.cResetImg.MouseUp+=new MouseEventHandler(cResetImg_MouseUp);
						// Lays the control out again so the right column follows the loaded image.
						ValueCountReset_Resize(this, EventArgs.Empty);
					}	
					else
						MessageBox.Show("Can not find the image: " + value);
				}
				catch(Exception e)
				{
					WB.NotifyAboutError("VCR.ImgStr", e.Message);
				}
			}
		}

		private Image ResetImg
		{
			get{return this.cResetImg.Image;}
			set{
				try
				{
					this.cResetImg.Image = value;
				}
				catch(Exception e)
				{
					WB.NotifyAboutError("VCR.ResetImg", e.Message);
				}
			}
		}
		public Font FontSettings
		{
			get{return cText.Font;}
			set
			{
				try
				{					
					// Each label gets its own Font built from the given name, size and style; the
					// getter reads the caption label's font.
					cText2.Font = new Font(value.Name,value.Size, value.Style);
					cText.Font = new Font(value.Name,value.Size, value.Style);				
					this.Invalidate();
				}
				catch(Exception e)
				{
					WB.NotifyAboutError("VCR.Font", e.Message);
				}

			}
		}

		public long TriggvalueLarmSida
		{
			get{return cTriggvalueLarmSida;}
			set{cTriggvalueLarmSida = value;}
		}
		public bool ReuccuringLarm 
		{
			get{return cReuccuringLarm;}
			set{cReuccuringLarm = value;}
		}
		/// <summary>
		/// Given in seconds, stored and returned in milliseconds: 5 gives 5000. Zero or negative
		/// values are ignored and the timer interval stays as it was.
		/// </summary>
		public int LarmIntervall
		{
			get{return cLarmIntervall;}
			set
			{
				if (value > 0)
				{
					cLarmIntervall = value * 1000;
					LarmTimer.Interval = value * 1000;
				}
			}
		}
		public int Larmsida
		{
			get{return cLarmsida;}
			set{cLarmsida = value;}
		}
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Unsubscribing means the COM event no longer calls WB_InChanged on this disposed
				// control.
				if (WB != null)
					WB.COM.InDataChanged -= new EventInDataChanged(WB_InChanged);
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("VCR.Dispose", e.Message);
			}
			base.Dispose(disposing);
		}

		#region Code generated using code wizard
		private void InitializeComponent()
		{
		}
		#endregion


		/// <summary>
		/// Example without reset, Width 200, Height 60, font size 12, ScaleFactor 1: the count
		/// label is 60 wide at 0, and the caption starts at 60 and is 140 wide. Both have Top (60 -
		/// 12) / 3 = 16 and height 44.
		/// </summary>
		private void ValueCountReset_Resize(object sender, EventArgs e)
		{
			try
			{
				if (cCanReset)
				{
					if (cResetImg != null)
					{
						this.P_right.Left = Convert.ToInt32(this.Width - cResetImg.Width);
						this.P_right.Width = cResetImg.Width;
					}
					else
					{
						this.P_right.Left = Convert.ToInt32(this.Width-30 - 30);
						this.P_right.Width = Convert.ToInt32(30 + 30);
					}
					this.P_right.Height = this.Height;						
						
					this.P_left.Left = 0;
					this.P_left.Width = Convert.ToInt32(this.Width-P_right.Width);						
					this.P_left.Height = this.Height;


					this.cText2.Left = 0;
					// 40/60 split of P_left: with P_left 140 wide, the count label is 56 wide and
					// the caption starts at 56 and is 84 wide.
					this.cText2.Width = Convert.ToInt32(P_left.Width*0.4);
					// Places the text about a third of the way down the height left after the font
					// size, scaled by 1/WB.ScaleFactor.
					this.cText2.Top = Convert.ToInt32((P_left.Height - System.Convert.ToInt32(cText2.Font.Size*(1/WB.ScaleFactor)))/3 );
					cText2.Height = this.Height - this.cText2.Top;
					cText2.TextAlign  = ContentAlignment.TopCenter;
					
					this.cText.Left = Convert.ToInt32(P_left.Width*0.4);
					this.cText.Width = Convert.ToInt32(P_left.Width*0.6);
					this.cText.Top = Convert.ToInt32((P_left.Height-System.Convert.ToInt32(cText.Font.Size*(1/WB.ScaleFactor)))/3);
					cText.Height = this.Height - this.cText.Top;
					cText.TextAlign  = ContentAlignment.TopRight;
					

					if (cResetImg.Image != null)
					{
						cResetImg.Width = cResetImg.Image.Width;
						cResetImg.Height = P_right.Height;
					}
				}
				else
				{				
					this.cText2.Left = 0;
					this.cText2.Width = Convert.ToInt32(this.Width*0.3);
					this.cText2.Top = Convert.ToInt32((this.Height - System.Convert.ToInt32(cText2.Font.Size*(1/WB.ScaleFactor)))/3);
					cText2.Height = this.Height - this.cText2.Top;
					cText2.TextAlign  = ContentAlignment.TopCenter;

					this.cText.Left = Convert.ToInt32(this.Width*0.3);
					this.cText.Height = this.Height;
					this.cText.Width = Convert.ToInt32(this.Width*0.7);
					this.cText.Top =  Convert.ToInt32((this.Height-System.Convert.ToInt32(cText.Font.Size*(1/WB.ScaleFactor)))/3);
					cText.Height = this.Height - this.cText.Top;
					cText.TextAlign  = ContentAlignment.TopRight;					
				}
			}
			catch(Exception e2)
			{
				WB.NotifyAboutError("VCR.ValueCountReset_Resize", e2.Message);
			}
		}

		private void cResetImg_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
                WB.updateWatchdog();
				// Unlocked, the hold timer starts. Locked, a new LockedForm is shown and nothing
				// is counted or reset.
				if (Locked == false)
					this.ResetTimer.Enabled = true;
				else
				{
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
				}
			}
			catch(Exception e2)
			{
				WB.NotifyAboutError("VCR.cResetImg_MouseDown", e2.Message);
			}
		}
		
		private void cResetImg_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
                WB.updateWatchdog();
				this.ResetTimer.Enabled = false;
				if ((ResetToZero == false) && (Locked == false))
				{
					// A short press, released before the tick, subtracts exactly one whatever Step
					// is.
					Antal -= 1;
					cText2.Text = Convert.ToString(Antal);
				}
				// Cleared so the next press starts fresh.
				ResetToZero = false;
			}
			catch(Exception e2)
			{
				WB.NotifyAboutError("VCR.cResetImg_MouseUp", e2.Message);
			}
		}
		private void ResetTimer_Tick(object sender, EventArgs e)
		{
			try
			{	
				if (!Locked)
				{
					// Going through Antal runs the alarm check against the reset value, so with
					// Larmsida 0 or more, a reset below the alarm level clears isTriggerd and
					// stops LarmTimer.
					Antal = ResetValue;					
					cText2.Text = Convert.ToString(Antal);	
					ResetTimer.Enabled = false;
					
					ResetToZero = true;
				}
			}
			catch(Exception e2)
			{
				WB.NotifyAboutError("VCR.ResetTimer_Tick", e2.Message);
			}
		}

		public void ChechIfLarmPageShouldTrigger()
		{
			try
			{
				// The else belongs to the inner if, so with Larmsida negative neither branch runs
				// and isTriggerd and LarmTimer keep their state. A TriggvalueLarmSida of zero or
				// below takes the else branch.
				if (Larmsida>=0)
				if (((Antal>=this.TriggvalueLarmSida))&&(this.TriggvalueLarmSida>0))
				{
					if ((Larmsida >= 0) && (WB.P.getWindow(Larmsida) != null))
					{
						if (isTriggerd == false)
							WB.P.ShowWindow(Larmsida);
					}
					if (ReuccuringLarm)
					{
						// LarmTimer starts only if an interval above zero was set through
						// LarmIntervall.
						if ((LarmIntervall >0)&&(LarmTimer.Enabled == false))
							LarmTimer.Enabled = true;
					}
					isTriggerd = true;
				}
				else
				{
					isTriggerd = false;
					LarmTimer.Enabled = false;
				}
			}
			catch(Exception e)
			{
				MessageBox.Show("VCR.ChechIfLarmPageShouldTrigger", e.Message);
				WB.NotifyAboutError("VCR.ChechIfLarmPageShouldTrigger",e.Message);
			}
		}
		
		// Kolla om larmsidan ska göras synlig varje  x sekund ifall den blivit dold
		public void ChechIfLarmPageShouldTrigger_ShowDirect()
		{
			try
			{
				// Called on each LarmTimer tick; unlike ChechIfLarmPageShouldTrigger it shows the
				// window every time, so an alarm window that was hidden reappears after each
				// interval.
				if (Larmsida >= 0)
				if (Antal >= this.TriggvalueLarmSida)
				{				
					if ((Larmsida >= 0)&&(WB.P.getWindow(Larmsida)!=null))
					{
						WB.P.ShowWindow(Larmsida);
					}					
					isTriggerd = true;
				}
				else
				{
					isTriggerd = false;
					// Once Antal is below the level, the timer stops itself.
					LarmTimer.Enabled=false;
				}
			}
			catch(Exception e)
			{
					WB.NotifyAboutError("VCR.ChechIfLarmPageShouldTrigger_ShowDirect",e.Message);				
			}
		}

		private void LarmTimer_Tick(object sender, EventArgs e)
		{
			try
			{
					ChechIfLarmPageShouldTrigger_ShowDirect();
			}
			catch(Exception e2)
			{
				WB.NotifyAboutError("VCR.LarmTimer_Tick", e2.Message);
			}
		}
	}
}
