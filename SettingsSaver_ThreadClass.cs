namespace JalnoNia
{
	using System;
	using System.Threading;
		

	/// <summary>
	///  Tråden som regelbundet sparar komponentvärdena.
	/// </summary>
	public class SettingsSaver_ThreadClass
	{
		#region Attributes
		/// <summary>
		/// Visar feedback.
		/// </summary>
		private const bool verbose = false;

		/// <summary>
		/// Används för att stoppa tråden.
		/// </summary>
		private ManualResetEvent m_EventStop;

		/// <summary>
		/// Används för att fortfärande visa att tråden har stannat.
		/// </summary>
		private ManualResetEvent m_EventStopped;
		
		/// <summary>
		/// Referens till Whiteboard.
		/// </summary>
		private WhiteBoard whiteboard;

		/// <summary>
		/// Visar status om den skall köra.
		/// </summary>
		private bool running;
		#endregion 

		#region Constructor
		/// <summary>
		/// Konstruktor initierar data
		/// </summary>
		/// <param name="eventStop">används för att avsluta tråden</param>
		/// <param name="eventStopped">används för att visa om tråden är avslutad</param>
		public SettingsSaver_ThreadClass(ManualResetEvent eventStop, ManualResetEvent eventStopped)
		{
			this.m_EventStop = eventStop;
			this.m_EventStopped = eventStopped;
			this.whiteboard = WhiteBoard.GetInstance();
		}
		#endregion

		#region Mainfunction
		/// <summary>
		/// körfunktionen som var femte sekund sparar komponentvärdena.
		/// </summary>
		public void Run()
		{
			try
			{
				running = true;
				while(running)
				{
					// Fifty 100 ms sleeps give the five second period while still reacting to Stop
					// within about 100 ms.
					for(int i=0;i<50;i++)
					{
						if (!running) {break;}
						Thread.Sleep(100);
					}

					// Checked again so a Stop during the wait does not trigger one last save.
					if (running)
					{
						try
						{
							whiteboard.P.SaveComponentValues();
						}
						catch (Exception ex)
						{
							if (ex is ThreadAbortException) throw;
							NotifyAboutErrorSettingsSaver("SettingsSaver.Run", ex.Message);
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (ex.Message != "ThreadAbortException") NotifyAboutErrorSettingsSaver("SettingsSaver.Run", ex.Message);
			}
		}

		/// <summary>
		/// Stänger av tråden.
		/// </summary>
		public void Stop() {running = false;}
		#endregion

		/// <summary>
		/// Gamla felmedelandet till nuvarande metoden.
		/// </summary>
		/// <param name="method">metoden som felet hände i</param>
		/// <param name="error">felmeddelande</param>
		public void NotifyAboutErrorSettingsSaver(string method, string error) 
		{
			whiteboard.NotifyAboutError(method, error);
		}
	}
}
