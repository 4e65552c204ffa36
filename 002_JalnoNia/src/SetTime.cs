using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;

namespace JalnoNia{
	/// <summary>
	/// Summary description for SetTime.
	/// </summary>
	public class SetTime : System.Windows.Forms.Panel	{

		// strings
		string cName;
		bool cVisaSekunder;	
		
		// andra objekt
		Label cText1;
		Timer TriggFilterTimer = new Timer();
		Timer ExitTimer;
		string AppPath;
		WhiteBoard WB;
		Timer Update_time;

		#region Konstructor och constructor init
		[DllImport("coredll.dll", EntryPoint="SetCursorPos", SetLastError = true)]
		static extern private bool SetCursorPos(int X, int Y);
		// Konstruerare
		public SetTime(){
			// WB is fetched first so the catch below can report errors; it stays null if
			// GetInstance itself throws, hence the null check there.
			try{
					WB = WhiteBoard.GetInstance();
					// Texten
					cText1 = new Label();
					this.Controls.Add(cText1);
					cText1.Parent = this;
					cText1.Left = 0;
					// The label is sized from the panel's size at construction time.
					cText1.Width = this.Width;
					cText1.Top = 0;
					cText1.Height = this.Height;
					//A top center content is aligned horizontally and vertically at the center where the control's upper edge is marked as the reference point.
					cText1.TextAlign = ContentAlignment.TopCenter;

					// The timer is disabled while it is wired up and only started once Tick and
					// Interval are set.
					Update_time						= new Timer();
					Update_time.Enabled	=	false;
					Update_time.Tick				+= new EventHandler (Update_time_Tick);
					// Half a second keeps the seconds display from skipping a value, since ticks
					// can arrive late.
					Update_time.Interval		=	500;
					Update_time.Enabled	=	true;

					AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					cName = "";
					cVisaSekunder = true;

					// exit timern
					ExitTimer = new Timer();
					ExitTimer.Interval = 2000;
					ExitTimer.Tick += new EventHandler(ExitTimer_Tick);
				}//try
				catch(Exception fel){
						if (WB!=null){
							WB.NotifyAboutError("SetTime.SetTime", fel.Message);
						}
				}//catch
		}// SetTime

		//Tick event handler feature for the Timer.
		private void Update_time_Tick (object sender, EventArgs e){
			// Stopped during the handler so a slow redraw cannot let ticks pile up; it is
			// re-enabled at the end.
			Update_time.Enabled=false;
			string newTime;
			// lägger till extra 0 innan timmen i entalstal
			if(DateTime.Now.Hour < 10){
				newTime = "0" + DateTime.Now.Hour;
			}else{
				newTime = Convert.ToString (DateTime.Now.Hour);
			}
			newTime +=":";
			// lägger till extra 0 innan minuten i entalstal
			if(DateTime.Now.Minute < 10){
				newTime = newTime+"0"+DateTime.Now.Minute;
			}else{
				newTime = newTime + DateTime.Now.Minute;
			}
			// om ska visa sekund-deltid
			if(this.VisaSekunder){
				newTime = newTime + ":";
				// lägger till extra 0 innan sekunden i entalstal
				if(DateTime.Now.Second<10){
					newTime = newTime+"0" +DateTime.Now.Second;
				}else{
					newTime = newTime + DateTime.Now.Second;
				}
			}
			cText1.Text=newTime;
			Update_time.Enabled=true;
		}//Update_time_Tick

		#endregion
		#region Properties
		public Font FontSettings{
			get{
				return cText1.Font;
			}
			set{
				try{
						// lägger in nya FontSettings fast gör en font så det blir mer stabilt att det blir rätt
						cText1.Font = new Font(value.Name, value.Size, value.Style);
						this.Invalidate();
				}
				catch(Exception fel){
						WB.NotifyAboutError("SetTime.Font",fel.Message);
				}
			}
		}

		public string Name{
			get{
				return cName;
			}
			set{
				cName = value;
			}
		}
		public bool VisaSekunder{
			get{
				return cVisaSekunder;
			}
			set{
				cVisaSekunder = value;
			}
		}
		#endregion

		#region vad som ska hända om man har tryckt i komponenten
		protected override void OnMouseDown(MouseEventArgs e){
			try{
				WB.updateWatchdog();
				// One SetDateTime form is created lazily and reused on later taps.
				if(WB.SetTimeForm == null){
					WB.SetTimeForm = new SetDateTime();
				}
				WB.SetTimeForm.Show();
				// gör så inte vit ruta hamnar över formen som kommer upp
				WB.SetTimeForm.BringToFront();
			}//try
			catch(Exception fel){
				WB.NotifyAboutError("SetTime.OnMouseDown", fel.Message);
			}
		}//OnMouseDown

		private void ExitTimer_Tick(object sender, EventArgs e){
			try{
				WB.updateWatchdog();
				// One-shot: the panel is brought forward once and the timer then disables itself
				// until it is enabled again.
				if (WB.GrundForm!=null){
					WB.GrundForm.Form1Panel.BringToFront();
				}
				ExitTimer.Enabled=false;
			}//try
			catch(Exception fel){
				WB.NotifyAboutError("SetTime.ExitTimer_Tick", fel.Message);
			}
		}
		#endregion
	}//slut class set time
}// slut namespace
