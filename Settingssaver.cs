namespace JalnoNia
{
	using System;
	using System.Threading;

	/// <summary>
	/// Singeltone wrapper klass för SettingsSaver_ThreadClass
	/// </summary>
	internal class SettingsSaver
	{
		#region Singletone
		/// <summary>
		/// Klassattribut
		/// </summary>
		private static SettingsSaver instance;

		/// <summary>
		/// Hur många referenser som finns till instansen.
		/// </summary>
		private static int numOfReference;
		#endregion 
	
		#region Threading
		/// <summary>
		/// Tråden som kör sparandet
		/// </summary>
		private Thread m_WorkerThread;

		/// <summary>
		/// Klassen som sköter tråden
		/// </summary>
		private SettingsSaver_ThreadClass saverThread;

		/// <summary>
		/// Ser till att tråden avbrottas
		/// </summary>
		private ManualResetEvent m_EventStopThread;

		/// <summary>
		/// Resetar ThreadStop
		/// </summary>
		private ManualResetEvent m_EventThreadStopped;
#		endregion 

		/// <summary>
		/// Whiteboard instansen.
		/// </summary>
		private WhiteBoard WB;

		/// <summary>
		/// Constructor.
		/// </summary>
		private SettingsSaver()
		{
			// Runs once, when the first instance is created, so the count starts at zero before
			// GetInstance increments it.
			numOfReference = 0;
			WB = WhiteBoard.GetInstance();
		}
		
		/// <summary>
		/// Ber om instansen till SettingsSaver klassen.
		/// </summary>
		/// <returns>Referensen till instansen.</returns>
		public static SettingsSaver GetInstance()
		{
			// Not locked, so two threads calling this at the same time could each create an
			// instance; call it from one thread.
			if (instance == null) instance = new SettingsSaver();
			// Counts calls to GetInstance; nothing in this class ever decrements it.
			numOfReference++;
			return instance;
		}
		
		/// <summary>
		/// Startar tråden som sparar inställningar
		/// </summary>
		public void StartSettingSaverThread()
		{
			try
			{
				// Restarting first tells the old worker loop to end and then aborts its thread, so
				// there is never more than one saver running.
				if (saverThread != null) saverThread.Stop();
				if (m_WorkerThread != null) m_WorkerThread.Abort();
				m_WorkerThread = new Thread(new ThreadStart(ThreadFunction));
				m_WorkerThread.Priority = ThreadPriority.Normal;
				m_WorkerThread.Name = "SettingSaverThread";
				m_WorkerThread.Start();
			}
			catch (Exception ex)
			{
				if (ex.Message != "ThreadAbortException") WB.NotifyAboutError("SettingsSaver.StartSettingSaverThread", ex.Message);
			}
		}

		public void StopSettingsSaverThread()
		{
			try
			{
				if (saverThread != null) saverThread.Stop();
				// Gives the loop, which checks the flag every 100 ms, a chance to end on its own
				// before the abort.
				Thread.Sleep(100);
				if (m_WorkerThread != null)
				{
					m_WorkerThread.Abort();
					Thread.Sleep(200); // Wait a while so that the thread can kill itself 
				}
			}
			catch (Exception ex)
			{
				if (ex.Message != "ThreadAbortException") WB.NotifyAboutError("SettingsSaver.StopSettingsSaverThread", ex.Message);
			}
		}

		/// <summary>
		/// Funktionen som körs i tråden som sparar inställningarna.
		/// </summary>
		private void ThreadFunction()
		{
			try
			{
                // The stop events are passed in unset; Run stops only through the running flag or
                // an abort.
                saverThread = new SettingsSaver_ThreadClass(m_EventStopThread, m_EventThreadStopped);
                if (saverThread != null) saverThread.Run();
			}
			catch (Exception ex)
			{
				if (ex.Message != "ThreadAbortException") WB.NotifyAboutError("SettingsSaver.ThreadFunction", ex.Message);
			}
		}
	}
}
