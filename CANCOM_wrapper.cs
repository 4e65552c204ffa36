/*
 * Connects a WhiteBoard object to a native CAN library, always on bus index 1, and runs a
 * background polling loop that moves data between the two. Start loads the current output data,
 * starts the bus and only then launches the thread. Each pass of the thread reads fresh input IDs
 * into the whiteboard, feeds its watchdog, resends every active output ID and sleeps. IDs 1 to 25
 * map to single bits (ID n is bit n-1), and each ID carries ports 1 to 8. Stop clears the shared
 * Running flag, waits, aborts the thread and stops the bus.
 */
namespace JalnoNia
{
    using System;
    using System.Threading;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class CANCOM_wrapper
    {
		const string _dllLocation		= "utilities.dll";
		const bool verbose = false;

        /// <summary>
        /// A new thread is created on every Start. The loop checks Running at each step, and Stop
        /// sets it to false to end the loop.
        /// </summary>
        private Thread CANCOM_CAN_Thread = null;
        private ThreadStart CANCOM_CAN_Delegate = null;
        private bool Running = false;
		
		private WhiteBoard WB;
		private System.Windows.Forms.Timer DebugMessageTimer;
	
		/// <summary>
		/// One flag per ID, at index ID-1. GetNewData sets these flags, and the loop clears them at
		/// the end of every pass.
		/// </summary>
		private bool[] UpdatedIDs =	new bool[25];
		/// <summary>
		/// Marks IDs that delivered fresh data. DebugMessage_Tick lists these IDs and then clears
		/// them.
		/// </summary>
		private bool[] DebugAktivaIdIn =	new bool[25];

		#region Unmanaged functions

		#region dll imports
		[DllImport(_dllLocation)]
		public unsafe static extern bool CANStart(uint busIndex);

		[DllImport(_dllLocation)]
		public unsafe static extern bool CANStop(uint busIndex);


		[DllImport(_dllLocation)]
		public unsafe static extern bool CANGetData(uint busIndex, uint ID, byte port, byte* data);

		[DllImport(_dllLocation)]
		public unsafe static extern bool CANSetData(uint busIndex, uint ID, byte port, byte data);


		[DllImport(_dllLocation)]
		public unsafe static extern void CANSetDatainTimeout(uint busIndex, uint timeout);

		[DllImport(_dllLocation)]
		public unsafe static extern void CANSetCallerTimeout(uint busIndex, uint timeout);


		[DllImport(_dllLocation)]
		public unsafe static extern bool CANGetUpdatedIDs(uint busIndex, uint* IDs);

		[DllImport(_dllLocation)]
		public unsafe static extern bool CANGetNewData(uint busIndex, uint* ID, byte* port, byte* data);

		[DllImport(_dllLocation)]
		unsafe static extern bool CANTimeSinceUpdate(uint busIndex, uint ID, uint* time);
		
		#endregion

		#region unmanag functions and wrappers

		/// <summary>
		/// Nothing starts here. The delegate is built once and reused for each new thread that
		/// Start creates.
		/// </summary>
		public CANCOM_wrapper(WhiteBoard whiteboard)
		{
			Running = false;
			WB = whiteboard;
	
			CANCOM_CAN_Delegate = new ThreadStart(CANCOM_CAN_ThreadCode);

			DebugMessageTimer = new System.Windows.Forms.Timer();
		}

		/// <summary>
		/// The timer is disabled while the modal box is open, so ticks cannot stack up. IDs are
		/// shown 1-based: flags at indexes 0 and 4 give "[1, 5, ]".
		/// </summary>
		private void DebugMessage_Tick(object sender, EventArgs e)
		{
			DebugMessageTimer.Enabled = false;
			System.String message = "[";
			for(int i=0; i<25; i++)
				if(DebugAktivaIdIn[i])				message += (i+1).ToString()+", ";
			message += "]";
			MessageBox.Show("Aktiva ID: " + message);

			for(int i=0; i<25; i++)
				DebugAktivaIdIn[i] = false;

			DebugMessageTimer.Enabled = true;
		}

		/// <summary>
		/// Each pass runs in this order: read input, publish flags, check liveness, push outputs,
		/// sleep 60 ms, clear flags. The loop ends when Running turns false or when Stop aborts the
		/// thread.
		/// </summary>
		public void CANCOM_CAN_ThreadCode()
		{
			try
			{
				TiggEventInMainThread(E_ComStatus.E_Connecting);
				while(Running)
				{
					if(GetNewData())
					{
						// This hands over a copy of the array, so the clearing at the end of each
						// loop pass does not clear what the whiteboard sees.
						WB.COM.nyIndataID = (bool[])UpdatedIDs.Clone();
						
						WB.COM.NyIndataFinns = true;	//Tell there are new Data
						WB.COM.WatchDog.Indata_IS_ALIVE();
						if(Running) Thread.Sleep(10);
					}
					WB.COM.WatchDog.COM_IS_ALIVE();

					// Called only for its side effects. It zeroes stale input-only IDs and can
					// feed the input watchdog; its return value is not used here.
					hasThereBeenAnyIncomingCanMessagesIn(500);

					if(Running)			//Only if started at Host PC send data in OK
					{
							
						// Every active output ID is resent on all 8 ports on every pass, not only
						// when its data changed.
						for(byte i=1; i<=25; i++)
											//Every ID that is in For Out data is sent on CAN
							if(WB.getAktivaUt(i))
							{
								for(byte p=1; p<=8; p++)
								{
    						
									setData(i, p, WB.getUtData(i,p));
								}
							}
					}
					if(Running) Thread.Sleep(60);

					// Clearing here does not affect the whiteboard, which holds its own clone of
					// the flags.
					for(int k=0; k<25; k++)
						UpdatedIDs[k] = false;
				}
				TiggEventInMainThread(E_ComStatus.E_Offline);
			}
			catch(Exception ex)
			{
				// The abort raised by Stop ends up here and is not shown to the user.
				if(!(ex is ThreadAbortException))
					MessageBox.Show("CANCOM_CAN_ThreadCode "+ex.Message);
			}
		}

		#region Managed funtions

		/// <summary>
		/// Starts the communication
		/// </summary>
		public bool Start()
		{
			bool retVal = false;
			try
			{
				CANCOM_CAN_Thread = null;
				CANCOM_CAN_Thread = new Thread(CANCOM_CAN_Delegate);
				CANCOM_CAN_Thread.Name = "CANCOM_CAN_Thread";
				CANCOM_CAN_Thread.Priority = ThreadPriority.AboveNormal;
				CANCOM_CAN_Thread.IsBackground = true;

				Running = true;
                // The input timeout is 1000 when CAN has priority and 0 otherwise. It is applied
                // both before and after CANStart.
                if (WB.COM.Priority == PRIORITY.CAN)
                    TimeOutDataIn(1000);
                else
					TimeOutDataIn(0);

				#region Setting Initial Values
				// Outputs are loaded before the bus starts, so the first frames sent already carry
				// the current values.
				for(byte i=1; i<=25; i++)
					//Every ID that is in For Out data is sent on CAN
					if(WB.getAktivaUt(i))
					{
						for(byte p=1; p<=8; p++)
						{
    						setData(i, p, WB.getUtData(i,p));
						}
					}
				#endregion



				retVal = CANStart(1);
                if (WB.COM.Priority == PRIORITY.CAN)
                    TimeOutDataIn(1000);
                else
					TimeOutDataIn(0);
				
				// The thread starts only if CANStart succeeded. The 10 ms sleep gives the thread a
				// moment to begin.
				if(retVal)
				{
					CANCOM_CAN_Thread.Start();
					Thread.Sleep(10);
				}

				return retVal;
			}
			catch(Exception ex)
			{
				if(ex.Message != "ThreadAbortException")
					WB.NotifyAboutError("CAN.Start()", ex.Message);
				return false;
			}
		}


		/// <summary>
		/// Stops the communication
		/// </summary>
		public bool Stop()
		{
			try
			{	
				Running = false;
				
				// The longest sleep in the loop is 60 ms, so this wait lets the loop notice that
				// Running is false before Abort is called.
				Thread.Sleep(100);

				if(CANCOM_CAN_Thread != null)
					CANCOM_CAN_Thread.Abort();
			
				return CANStop(1);
			}
			catch(Exception ex)
			{
				if(ex.Message != "ThreadAbortException")
					WB.NotifyAboutError("CAN.Stop()", ex.Message);
				return false;
			}
		}


		/// <summary>
		/// returns data on the specified ID and Port
		/// </summary>
		public unsafe byte getData(byte ID,  byte Port)
		{
			try
			{
				// Example: ID 3 becomes pattern 0b100, which is 4.
				uint bitPattern = getBittPatternFromId(ID);

				byte retrieveData = 0;
				// A failed native read returns 0, the same value as a real zero byte.
				if(CANGetData(1, bitPattern, Port, &retrieveData))
					return retrieveData;
				else 
					return 0;
			}
			catch(Exception ex)
			{
				if(ex.Message != "ThreadAbortException")
					WB.NotifyAboutError("CAN.getData ", ex.Message);
				return 0;
			}
		}

		/// <summary>
		/// Sets data on the specified ID and Port
		/// </summary>
		public bool setData(byte ID,  byte port, byte data)
		{
			try
			{
				uint bitPattern = getBittPatternFromId(ID);

				return CANSetData(1, bitPattern, port, data);
			}
			catch(Exception ex)
			{
				if(ex.Message != "ThreadAbortException")
					WB.NotifyAboutError("CAN.setData ", ex.Message);
				return false;
			}
		}

		public void TimeOutDataIn(uint timeout)
		{
			try
			{
				CANSetDatainTimeout(1, timeout);
			}
			catch(Exception ex)
			{
				if(ex.Message != "ThreadAbortException")
					WB.NotifyAboutError("CAN.TimeOutDataIn ", ex.Message);
			}
		}
		
		public void TimeOutDataOut(uint timeout)
		{
			try
			{
				CANSetCallerTimeout(1, timeout);
			}
			catch(Exception ex)
			{
				if(ex.Message != "ThreadAbortException")
					WB.NotifyAboutError("CAN.TimeOutDataOut ", ex.Message);
			}
		}

		/// <summary>
		/// Retrive the update tataus of the IDs since
		/// last time new data was retrived.			;
		/// </summary>
		public unsafe bool CheckForNewData()
		{
			try
			{
				uint IDs = 0;

				bool retVal = false;
				// Bit 0 is ID 1, and only the low 25 bits are read. For example, IDs = 0b101 sets
				// flags 0 and 2 (IDs 1 and 3) and returns true.
				if(CANGetUpdatedIDs(1, &IDs))
				{
					for(int i=0; i<25; i++)
					{
						UpdatedIDs[i] = Convert.ToBoolean(IDs & 0x01);
						if(UpdatedIDs[i]) retVal = true;
						IDs >>= 1;
					}
				}

				return retVal;
			}
			catch(Exception ex)
			{
				if(ex.Message != "ThreadAbortException")
					WB.NotifyAboutError("CAN.CheckForNewData ", ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Retrive all data from IDs where updating has occured
		/// since last update.
		/// </summary>
		public bool GetNewData()
		{
			try
			{
				bool DataRetrived = false;
				// The flags are reset first, so only this call's results are reported.
				for(int k=0; k<25; k++)
					UpdatedIDs[k] = false;
				for(byte i=1; i<=25; i++)	
				{				
					// An ID is read only when it is not an active output or when CAN has priority.
					// "Fresh" means it was updated less than 1000 ms ago.
					if(!WB.getAktivaUt(i) || WB.COM.Priority == PRIORITY.CAN)
					{
						uint timeSinceDataIn = getTimeSinceCANdataIn(i);
						if(timeSinceDataIn < 1000)
						{
							UpdatedIDs[i-1] = true;

							for(byte p=1; p<=8; p++)
								WB.setInData(i, p, getData(i, p));
							DataRetrived = true;
							DebugAktivaIdIn[i-1] = true;
						}
						else if(WB.getAktivaUt(i))	//If not new data on AktivaUt --> Set to data to Indata[]
						{
							for(byte p=1; p<=8; p++)
								WB.setInData(i,p, WB.getUtData(i, p));
						}
					}
				}
				return DataRetrived;

			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Retrives the time passed since the
		/// specified ID was seen last time.
		/// </summary>
		unsafe uint getTimeSinceCANdataIn(byte id)
		{
			// The native call's return value is ignored. If the call leaves timeSince unwritten, 0
			// is returned, which callers read as just updated.
			uint timeSince = 0;
			uint biPat = getBittPatternFromId(id);
			
			CANTimeSinceUpdate(1, biPat, &timeSince);
			return timeSince;
		}


		/// <summary>
		/// Retrive the time since last message
		/// and return true if it is <= ms
		/// </summary>
		bool hasThereBeenAnyIncomingCanMessagesIn(int ms)
		{
			// The minimum starts at 2000, so IDs silent for 2000 ms or more never count, and id
			// stays 0 if no ID is fresher. Example: times of 700 and 300 with ms = 500 give a
			// minimum of 300, so the method returns true and feeds the watchdog.
			uint minimumTimeout = 2000;

			uint time = 2000;
			byte id = 0;
			try
			{
				for(byte i=1; i<=25; i++)
				{
					if(!WB.getAktivaUt(i) || WB.COM.Priority == PRIORITY.CAN)
					{
						time = getTimeSinceCANdataIn(i);

						if(time < minimumTimeout)
						{
							minimumTimeout = time;
							id = i;
						}
						// An input-only ID that has been silent for more than 1000 ms has all 8
						// ports zeroed in the whiteboard.
						if(time>1000 && !WB.getAktivaUt(i))
						{
							for(byte t=1; t<=8; t++)
								WB.setInData(i, t, 0);
						}
					}
				}

				WriteMessageToFile("minimumTimeout", 
					"ID"+id.ToString()+":"+minimumTimeout.ToString());

				if(minimumTimeout <= ms)
				{
					WB.COM.WatchDog.Indata_IS_ALIVE();
					return true;
				}
				return false;
			}
			catch(Exception ex)
			{
				if(ex.Message != "ThreadAbortException")
					WB.NotifyAboutError("CAN.hasThereBeenAnyIncomingCanMessagesIn ", ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Converts a bit pattern to the represented id.
		/// </summary>
		private byte getIdFromBitPattern(uint pattern)
		{
			try
			{
				// Pattern 0 maps to ID 0. Otherwise the result is the position of the lowest set
				// bit plus one: 0b1100 gives 3.
				if(pattern == 0)
				{
					return 0;
				}
				for(byte p = 0; p<32; p++)
				{
					if(((pattern>>p) & 1) == 1)
						return Convert.ToByte(p+1);	
				}
				return 0;
			}
			catch(Exception ex)
			{
				if(ex.Message != "ThreadAbortException")
					WB.NotifyAboutError("CAN.getIdFromBitPattern ", ex.Message);
				return 0;
			}
		}

		/// <summary>
		/// Converts a ID number to a uint representing the
		/// bitPattern
		/// </summary>
		private uint getBittPatternFromId(byte ID)
		{
			// ID 0 maps to pattern 0. C# masks a uint shift count to 5 bits, so ID 33 would shift
			// by 0 and give 1.
			if(ID == 0)
				return 0;
			uint bitPat = (uint)1;
			bitPat <<= ID-1;
			return bitPat;
		}

		/// <summary>
		/// Exceptions are swallowed, so a failed status notification cannot end the polling loop.
		/// </summary>
		private void TiggEventInMainThread(E_ComStatus Event)
		{
			try
			{
				WriteMessageToFile("CanComWrapper_TiggEventInMainThread:", Event.ToString());
				WB.TimeoutForm.CatchTimeoutFromComThread(Event);
			}
			catch(Exception)
			{
			}
		}
		#endregion

		#endregion

		#endregion

		public void WriteMessageToFile(string method, string Message)
		{
		}


    }
}
