using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Microsoft.WindowsCE.Forms;

namespace JalnoNia{
	/// <summary>
	/// Summary description for CValueTextTime.
	/// </summary>
	public class CValueTextTime:System.Windows.Forms.Panel{
	private bool cLocked;
	private System.Windows.Forms.Label cText2;
	private System.Windows.Forms.Label cText;
	private System.Windows.Forms.Panel P_left;
	private System.Windows.Forms.Panel P_right;
	private System.Windows.Forms.PictureBox cResetImg;
	private bool cCanReset;
	private long cResetTid;
	private long StartaKlockanTicks;
	private TimeSpan TotalTid;
	private bool cIncCount;
	private Timer SekundTimer;
	private string cImgStr;

		// neu für Ein/Aus-Schaltung
		private byte cIndataID;
		private byte cIndataPort;
		private byte cTriggValue;

		// für larm-delen
		private long cTriggvalueTimmar;
		private long cTriggvalueMinuter;
		private long cTriggvalueSekunder;
		private bool cReuccuringLarm;
		private int cLarmIntervall;
		private int cLarmsida;
		private bool isTriggerd;
		private Timer LarmTimer;

		private WhiteBoard WB;

		/// <summary>
		/// reset decides whether a reset image panel is built next to the time and name labels.
		/// </summary>
		public CValueTextTime(bool reset){
			// Sets up designer-related items
			InitializeComponent();
			WB = WhiteBoard.GetInstance();
			// allt annat som behöver göras
			try{
				// visa reset-rutan
				CanReset = reset;
				// visar att den ska ska raka upp och visa
				IncCount = true;
				// sätter totala tiden till 0
				StartTid = 0;
				TotalTid = new TimeSpan(0);
				// sätter att totaltids ticksen ska vara 0
				TotalTidTicks = 0;
				//tillbaks till start
				StartaKlockanTicks = 0;

				// kollar om formen ändras så man kan justera sina komponenter
				this.Resize += new EventHandler(ValueCountReset_Resize);


				//  gör den interna timern som sköter tids-uträkningar
				SekundTimer = new Timer();
				SekundTimer.Tick +=new EventHandler(SekundTimer_Tick);
				// The interval only sets how often the display refreshes; elapsed time is measured
				// from the clock in SekundTimer_Tick.
				SekundTimer.Interval = 1000;


				// Gör En timer som körs om larmet ska upprepas
				LarmTimer = new Timer();
				// No interval is set here; LarmIntervall sets it.
				LarmTimer.Tick +=new EventHandler(LarmTimer_Tick);

				// händelser som kollar status
				WB.COM.InDataChanged	+= new EventInDataChanged(WB_InChanged);
				WB.COM.TimeOut			+= new EventTimeOut(WB_TimeOut);
				WB.COM.Online			+= new EventOnline(WB_Online);
				

			}
			catch(Exception fel){
				WB.NotifyAboutError("VTT.ValueCountReset",fel.Message);
			}

		}

		/// <summary>
		/// On reconnect the input is read again and the timer started or stopped to match it; Start
		/// also resets the time baseline.
		/// </summary>
		private void WB_Online(object sender, EventArgs e){
			try{
				byte data = WB.getInData(this.IndataID, this.IndataPort);
				if(data >= this.TriggValue){
					this.Start();
				}
				else{
					this.Stop();
				}
			}
			catch(Exception fel){
				WB.NotifyAboutError("VTT.WB_Connected", fel.Message);
			}
		}
		
		
		/// <summary>
		/// Losing the connection stops counting; the accumulated time is kept.
		/// </summary>
		private void WB_TimeOut(object sender, EventArgs e){
			try{
				this.Stop();
			}
			catch(Exception fel){
				WB.NotifyAboutError("VTT.WB_TimeOut", fel.Message);
			}
		}
	
		/// <summary>
		/// The input counts as on when its value is at or above TriggValue.
		/// </summary>
		private void WB_InChanged(bool[] nyIndataID){
			try{
				byte data = WB.getInData(this.IndataID, this.IndataPort);
				if(data >= this.TriggValue){
					// Only started when not already running, so repeated changes while on do not
					// reset the time baseline.
					if(!this.SekundTimer.Enabled){
						this.Start();
					}
				}
				else{
					this.Stop();
				}
			}
			catch(Exception fel){
				WB.NotifyAboutError("VTT.WB_InChanged", fel.Message);
			}
		}


		#region Properties
		public bool Locked{
			get{
				return cLocked;
			}
			set{
				cLocked = value;
			}
		}
		/// <summary>
		/// vilken inDATA som ska kollas av i INDATA
		/// </summary>
		public byte IndataID{
			get{
				return cIndataID;
			}
			set{
				cIndataID = value;
			}
		}
		/// <summary>
		/// vilket port som ska kollas av i INDATA (P1, P2, P3 eller P4)
		/// </summary>
		public byte IndataPort{
			get{
				return cIndataPort;
			}
			set{
				cIndataPort = value;
			}
		}
		/// <summary>
		/// vilket värde som ska trigga på InDATAS port som ska kollas av
		/// </summary>
		public byte TriggValue{
			get{
				return cTriggValue;
			}
			set{
				cTriggValue = value;
			}
		}
		/// <summary>
		/// Texten som visas på högersidan
		/// </summary>
		public override string Text{
			get{
				return cText.Text;
			}
			set{
				cText.Text = value;
			}
		}
		/// <summary>
		/// Visar inumreingen på den tiden programmet blev startat
		/// </summary>
		public long StartTid{
			get{
				return cResetTid;
			}
			set{
				cResetTid = value;
			}

		}

		/// <summary>
		/// Om man ska öka tiden (lika med true) eller ta bort tiden(lika med false) när man startar
		/// </summary>
		public bool IncCount{
			get{
				return cIncCount;
			}
			set{
				try{
					cIncCount = value;
					PrintTime();
				}
				catch(Exception fel){
					WB.NotifyAboutError("VTT.IncCount",fel.Message);
				}
			}
		}
		/// <summary>
		/// Om knappen med bilden ska visas eller ej.
		/// </summary>
		public bool CanReset{
			get{
				return cCanReset;
			}
			set{
				try{
					// The labels are always recreated, so text, font and colours set before this
					// are lost; set CanReset before styling the control.
					if(cText2  != null){
						cText2.Dispose();
					}
					if (cText != null){
						cText.Dispose();
					}
					if (P_left != null){
						P_left.Dispose();
					}
					if (P_right != null){
						P_right.Dispose();
					}
					if (cResetImg != null){
						cResetImg.Dispose();
					}
					cCanReset = value;
					cText2 = new Label();
					cText = new Label();
					// om man ska visa knappen
					if(cCanReset){
						P_left = new Panel();
						P_right = new Panel();	
						// sätter dom som föräldrar
						P_left.Parent = this;
						P_right.Parent = this;
						// lägger till dom i panelerna
						this.Controls.Add(P_left);
						this.Controls.Add(P_right);
			
						// fyller panelerna med nödvändigt så allt kommer med
						cText2.Parent = P_left;
						cText.Parent = P_left;
						P_left.Controls.Add(cText2);
						P_left.Controls.Add(cText);
						

						cResetImg = new PictureBox();
						P_right.Controls.Add(cResetImg);
						

						cResetImg.SizeMode = PictureBoxSizeMode.CenterImage;
						cResetImg.Click += new EventHandler (cResetImg_Click);
					}//om den ska visa reset-knappen
					else{
						this.Controls.Add(cText2);
						this.Controls.Add(cText);
						cText2.Parent = this;
						cText.Parent = this;
					}//om den inte ska visa resetknappen
					ValueCountReset_Resize(this,System.EventArgs.Empty);
					
				}//try
				catch(Exception fel){
					WB.NotifyAboutError("VTT.CanReset",fel.Message);
				}
			}//set
		}//CanReset
		/// <summary>
		/// Set & get the background color
		/// </summary>
		public override System.Drawing.Color BackColor{
			get{
				return base.BackColor;
			}
			set{
				try{
					base.BackColor = value;
					// P_left and P_right exist only when CanReset is true.
					if(CanReset){
						P_left.BackColor = value;
						P_right.BackColor = value;
					}
					cText2.BackColor = value;
					cText.BackColor = value;
					this.Invalidate();
				}
				catch(Exception fel){
					WB.NotifyAboutError("VTT.BackColor", fel.Message);
				}
			}
		}//BackColor
		/// <summary>
		/// Set & get the foreground color
		/// </summary>
		public override System.Drawing.Color ForeColor{
			get{
				return base.ForeColor;
			}
			set{
				try{
					base.ForeColor = value;
					if(CanReset){
						P_left.ForeColor = value;
						P_right.ForeColor = value;
					}
					cText2.ForeColor = value;
					cText.ForeColor = value;
					this.Invalidate();
				}
				catch(Exception fel){
					WB.NotifyAboutError("VTT.ForeColor",fel.Message);
				}
			}
		}//ForeColor
		/// <summary>
		/// Metoden som kallas på när man vill att saken ska börja räkna
		/// </summary>
		public void Start(){
			// The baseline is taken here so the first tick counts from the moment of starting.
			StartaKlockanTicks = DateTime.Now.Ticks;
			this.SekundTimer.Enabled = true;
		}
		/// <summary>
		/// Metoden som kallas på när man vill att saken ska sluta räkna
		/// </summary>
		public void Stop(){
			this.SekundTimer.Enabled = false;
		}
		public long TriggvalueTimmar{
			get{
				return cTriggvalueTimmar;
			}
			set{
				cTriggvalueTimmar = value;
			}
		}
		public long TriggvalueMinuter{
			get{
				return cTriggvalueMinuter;
			}
			set{
				cTriggvalueMinuter = value;
			}
		}
		public long TriggvalueSekunder{
			get{
				return cTriggvalueSekunder;
			}
			set{
				cTriggvalueSekunder = value;
			}
		}
		public bool ReuccuringLarm{
			get{
				return cReuccuringLarm;
			}
			set{
				cReuccuringLarm = value;
			}
		}
		public int LarmIntervall{
			get{
				return cLarmIntervall;
			}
			set{
				// Takes seconds and stores milliseconds, e.g. 5 gives 5000; zero or negative
				// values are ignored and the old interval kept.
				if (value > 0){
					cLarmIntervall = value*1000;
					LarmTimer.Interval = (value*1000); /*Milisekunder*/
				}					
			}
		}
		public int Larmsida{
			get{
				return cLarmsida;
			}
			set{
				cLarmsida = value;
			}
		}

		
		/// <summary>
		/// Hur tiden är i ticks
		/// </summary>
		public long TotalTidTicks{
			get{
				return TotalTid.Ticks;
			}
			set{
				try{
					TotalTid = new TimeSpan(value);
					PrintTime();
				}
				catch(Exception fel){
					WB.NotifyAboutError("VTT.TotalTidTicks",fel.Message);
				}
			}
		}
		#endregion

		#region Metoder
		/// <summary>
		/// Metoden som visar tiden
		/// </summary>
		public void PrintTime(){
			try{
				if(IncCount){
					// Beyond 100 hours only whole hours are shown, e.g. 125.7 h gives "125H".
					if(TotalTid.TotalHours > 100 || TotalTid.TotalHours < -100){
						cText2.Text = Math.Floor(TotalTid.TotalHours).ToString() + "H";
					}
					else{
						// Fields are not zero-padded, e.g. 1 h 5 min 3 s gives "1:5:3".
						cText2.Text = Math.Floor(TotalTid.TotalHours) + ":" + TotalTid.Minutes + ":" + TotalTid.Seconds;
					}
				}//om den ökar tiden
				else{
					if(TotalTid.TotalHours > 100 || TotalTid.TotalHours < -100){
						// Convert.ToInt32 rounds, so in count-down mode 125.7 h gives "126H".
						cText2.Text = Convert.ToInt32(TotalTid.TotalHours).ToString() + "H";
					}
					else if(TotalTid.Hours >=0 && TotalTid.Minutes >=0 && TotalTid.Seconds >=0){
						cText2.Text = Math.Floor(TotalTid.TotalHours) + ":" + TotalTid.Minutes + ":" + TotalTid.Seconds;
					}
					else{
						// Negative spans are shown with one leading minus and the fields as
						// positive values.
						cText2.Text = "-" + Math.Floor(Math.Abs(TotalTid.TotalHours)) + ":" + Math.Abs(TotalTid.Minutes) + ":" + Math.Abs(TotalTid.Seconds);
					}
				}//om den minskar tid
				this.Update();
			}//try
			catch(Exception fel){
				WB.NotifyAboutError("VTT.PrintTime",fel.Message);
			}
		}//PrintTime
		/// <summary>
		/// bildens namn som ska visas
		/// </summary>
		public string ImgStr{
			get{
				return cImgStr;
			}
			set{
				try{
					// dir med det exekverbaraprogrammet
					// kollar först om den finns där och läser in den
					string AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					// The image is looked up in the executable's folder; if it is missing a
					// message is shown and ImgStr keeps its old value.
					if (WB.FileExists(AppPath + @"\" + value)){
						cImgStr=value;
						cResetImg.Image = new Bitmap(AppPath + @"\" + value);
						ValueCountReset_Resize(this,System.EventArgs.Empty);
					}
					else{
						MessageBox.Show("Can not find the image: " + value);
					}
				}
				catch(Exception fel){
					WB.NotifyAboutError("VTT.ImgStr", fel.Message);
				}
			}
		}//ImgStr
		/// <summary>
		/// bilden som visas
		/// </summary>
		private Image ResetImg{
			get{
				return cResetImg.Image;
			}
			set{
				try{
					cResetImg.Image=value;
				}
				catch(Exception fel){
					WB.NotifyAboutError("VTT.ResetImg",fel.Message);
				}
			}
		}
		/// <summary>
		/// Inställningarna för fonten.
		/// </summary>
		public Font FontSettings{
			get{
				return cText.Font;
			}
			set{
				try{
					cText2.Font = new Font(value.Name,value.Size, value.Style);
					cText.Font = new Font(value.Name,value.Size, value.Style);
					this.Invalidate();
				}
				catch(Exception fel){
					WB.NotifyAboutError("VTT.Font", fel.Message);
				}
			}
		}
		#endregion

		#region events metoder
		/// <summary>
		/// vad som ska hända om man trycker på resetknappen
		/// </summary>
		protected void cResetImg_Click(object sender, System.EventArgs e){
			try{
				WB.updateWatchdog();
				if(!Locked){
					// StartTid is taken as a whole number of hours, e.g. 2 resets the time to
					// 2:0:0.
					TotalTid = new TimeSpan((int)StartTid,0,0);
					PrintTime();
				}
				else{
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
				}
			}//try
			catch(Exception fel){
				WB.NotifyAboutError("VTT.cResetImg_Click", fel.Message);
			}
		}		
		#endregion

		#region ritmetoder
		/// <summary>
		/// initialiseraren som initiliserar alla komponenter
		/// </summary>
		private void InitializeComponent(){

		}
		/// <summary>
		/// Anropas när komponenten görs större/mindre
		/// </summary>
		private void ValueCountReset_Resize(object sender, System.EventArgs e){
			try{
				// om den ska visa resetknappen
				if(cCanReset){
					// sätter sizen för right panelen
					// kollar först om nån bild är angiven
					if(ResetImg != null){
						// The right panel takes the image width, or 60 pixels when there is no
						// image.
						P_right.Left = Convert.ToInt32(this.Width - ResetImg.Width);
						P_right.Width = cResetImg.Width;
					}//sätter sizen med hänsyn till bilden som visas
					else{
						P_right.Left = Convert.ToInt32(this.Width - 60);
						P_right.Width = 60;
					}//om inte bild visas
					P_right.Height = this.Height;
					// sätter sizen för left panelen
					P_left.Left = 0;
					P_left.Width = Convert.ToInt32(this.Width - P_right.Width);
					P_left.Height = this.Height;
				
					// sätter till värden för tiden
					cText2.Left = 0;
					cText2.Width = Convert.ToInt32(P_left.Width * 0.5);
					// The text is placed a third of the way down the free height, e.g. height 60,
					// font size 12 and ScaleFactor 1 give Top = (60 - 12) / 3 = 16.
					cText2.Top = Convert.ToInt32( ( P_left.Height - ( Convert.ToInt32( cText2.Font.Size * (1/WB.ScaleFactor) ) ) ) /3 );
					cText2.Height = this.Height - cText2.Top;
					cText2.TextAlign = ContentAlignment.TopCenter;

					// sätter till värden för namnet
					cText.Left = Convert.ToInt32(P_left.Width * 0.5);
					cText.Width = Convert.ToInt32(P_left.Width * 0.5);
					cText.Top = Convert.ToInt32( ( P_left.Height - ( Convert.ToInt32( cText.Font.Size * (1/WB.ScaleFactor) ) ) ) /3 );
					cText.Height = this.Height - cText.Top;
					cText.TextAlign = ContentAlignment.TopRight;
			
					if(cResetImg.Image != null){
						cResetImg.Width = cResetImg.Image.Width;
						cResetImg.Height = P_right.Height;
					}

				}//om man ska reseta
				else{
					//sätter till värden för tiden
					cText2.Left = 0;
					cText2.Width = Convert.ToInt32(this.Width * 0.5);
					cText2.Top = Convert.ToInt32( ( this.Height - ( Convert.ToInt32( cText2.Font.Size * (1/WB.ScaleFactor) ) ) ) /3 );
					cText2.Height = this.Height - cText2.Top;
					cText2.TextAlign = ContentAlignment.TopCenter;

					// sätter till värden för namnet
					cText.Left = Convert.ToInt32(this.Width * 0.5);
					cText.Width = Convert.ToInt32(this.Width * 0.5);
					cText.Top = Convert.ToInt32( ( this.Height - ( Convert.ToInt32( cText.Font.Size * (1/WB.ScaleFactor) ) ) ) /3 );
					cText.Height = this.Height - cText.Top;
					cText.TextAlign = ContentAlignment.TopRight;
				}//om man inte ska reseta
			}// try
			catch(Exception fel){
				WB.NotifyAboutError("VTT.ValueCountReset_Resize",fel.Message);
			}
		}//ValueCountResetResize
		
		/// <summary>
		/// Time is added as the measured difference between ticks, so late ticks do not lose time.
		/// </summary>
		public void SekundTimer_Tick(object sender, System.EventArgs e){
			try{
				// tar ut aktuella ticksen från datorns klocka
				long aktuellaTicks = DateTime.Now.Ticks;
				// räknar ut tiden sedan förra uppdateringen
				long runDif = 0;
				// A baseline of 0 means no previous reading, so that tick adds nothing.
				if(StartaKlockanTicks>0){
					runDif = aktuellaTicks-StartaKlockanTicks;
				}

				// The baseline moves forward every tick, so each tick counts only the time since
				// the previous one.
				StartaKlockanTicks = aktuellaTicks;
				
				// gör till en timespan för att räkna på tider
				TimeSpan runDifTimer = new TimeSpan(runDif);
				if(IncCount){
					TotalTid = TotalTid + runDifTimer;
				}
				else{
					// When counting down, a step that would go below zero is skipped and the time
					// stays where it was, e.g. 0.5 s left and a 1 s step keeps 0.5 s.
					if(TotalTid.Ticks - runDif >= 0){
						TotalTid = TotalTid - runDifTimer;
					}
				}
				PrintTime();
				// The alarm check runs after the new time has been displayed.
				ChechIfLarmPageShouldTrigger();
			}
			catch(Exception fel){
				WB.NotifyAboutError("VTT.SekundTimer_Tick", fel.Message);
			}
		}// SekundTimer_Tick


		public void ChechIfLarmPageShouldTrigger(){
			try{
				//Ska öka upp i tiden
				if(Larmsida >= 0 && WB.P.getWindow(Larmsida) != null){
					if(IncCount){
						// om det finns ett larm vill vi testa på
						if(TotalTid.Ticks / TimeSpan.TicksPerSecond >= TriggSekunderTotalt()){			
							// isTriggerd makes the page show once when the condition becomes true,
							// not on every tick.
							if(Larmsida >= 0 && WB.P.getWindow(Larmsida) != null && !isTriggerd){
								WB.P.ShowWindow(Larmsida);
							}
							// The repeat timer is started only for a recurring alarm with an
							// interval set.
							if(ReuccuringLarm && LarmIntervall > 0 && !LarmTimer.Enabled){
								LarmTimer.Enabled = true;
							}
							isTriggerd = true;
						}//om larmsidan ska visas
						else{
							// Leaving the condition re-arms the alarm and stops any repeat.
							isTriggerd = false;
							LarmTimer.Enabled = false;
						}// om larmsidan inte ska visa
					}//om en stämmer
					if(!IncCount){
						// om det finns ett larm vill vi testa på
						if(TotalTid.Ticks / TimeSpan.TicksPerSecond <= TriggSekunderTotalt()){			
							if(Larmsida >= 0 && WB.P.getWindow(Larmsida) != null && !isTriggerd){
								WB.P.ShowWindow(Larmsida);
							}
							if(ReuccuringLarm && LarmIntervall > 0 && !LarmTimer.Enabled){
								LarmTimer.Enabled = true;
							}
							isTriggerd = true;
						}//om larmsidan ska visas
						else{
							isTriggerd = false;
							LarmTimer.Enabled = false;
						}//om larmsidan inte ska visa
					}//om en stämmer
				}//om component ska innehålla larm som man vill ha
			}
			catch(Exception fel){
				WB.NotifyAboutError("VTT.ChechIfLarmPageShouldTrigger",fel.Message);
			}

		}//ChechIfLarmPageShouldTrigger
		private long TriggSekunderTotalt(){
			return TriggvalueTimmar * 3600 + TriggvalueMinuter * 60 + TriggvalueSekunder;
		}
		private void LarmTimer_Tick(object sender, System.EventArgs e){
			try{
				//Ska öka upp i tiden
				if(Larmsida >= 0){
					// When counting up the page is shown again on every repeat tick while the
					// condition holds.
					if(IncCount){
						// om det finns ett larm vill vi testa på
						if(TotalTid.Ticks / TimeSpan.TicksPerSecond >= TriggSekunderTotalt()){			
							if(Larmsida >= 0 && WB.P.getWindow(Larmsida) != null){
								WB.P.ShowWindow(Larmsida);
							}
							isTriggerd = true;
						}//om larmsidan ska visas
						else{
							isTriggerd = false;
							LarmTimer.Enabled = false;
						}// om larmsidan inte ska visa
					}//om en stämmer
					if(!IncCount){
						// om det finns ett larm vill vi testa på
						if(TotalTid.Ticks / TimeSpan.TicksPerSecond <= TriggSekunderTotalt()){			
							if(Larmsida >= 0 && WB.P.getWindow(Larmsida) != null){
								WB.P.ShowWindow(Larmsida);
							}
							isTriggerd = true;
						}//om larmsidan ska visas																																										
						else{
							isTriggerd = false;
							LarmTimer.Enabled = false;
						}//om larmsidan inte ska visa
					}//om en stämmer
				}//om component ska innehålla larm som man vill ha
			}
			catch(Exception fel){
				WB.NotifyAboutError("VTT.ChechIfLarmPageShouldTrigger",fel.Message);
			}
		}//LarmTimer_Tick
		#endregion
	}//class CValueTextTime
}//namespace JalnoNia
