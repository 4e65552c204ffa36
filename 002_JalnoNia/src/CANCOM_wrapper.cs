using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace JalnoNia
	{
	/// <summary>
	/// Wraps the native CAN library on bus 1 and runs a polling thread that copies incoming unit
	/// values into the WhiteBoard and pushes active output values back out. Units are numbered 1 to
	/// 25 and each has ports 1 to 8.
	/// </summary>
	public class CANCOM_wrapper
		{
		private const string _dllLocation = "utilities.dll";
		private const bool verbose = false;

		Thread CANCOM_CAN_Thread;
		ThreadStart CANCOM_CAN_Delegate;

		/// <summary>
		/// Indexed by unit ID minus one, so slot 0 is unit 1. A copy of this array is handed to
		/// WB.COM.nyIndataID, so clearing it later does not change what the reader sees.
		/// </summary>
		bool[] UpdatedIDs = new bool[25];
		bool[] DebugAktivaIdIn = new bool[25];
		bool Running;
		WhiteBoard WB;
		System.Windows.Forms.Timer DebugMessageTimer;

		//Grundfunktioner
		[DllImport(_dllLocation, EntryPoint = "CANStart")]
		public static extern bool CANStart(uint busIndex);

		[DllImport(_dllLocation, EntryPoint = "CANStop")]
		public static extern bool CANStop(uint busIndex);

		[DllImport(_dllLocation, EntryPoint = "CANGetData")]
		public unsafe static extern bool CANGetData(uint busIndex, uint ID, byte port, byte* data);

		[DllImport(_dllLocation, EntryPoint = "CANSetData")]
		public static extern bool CANSetData(uint busIndex, uint ID, byte port, byte data);

		[DllImport(_dllLocation, EntryPoint = "CANSetDatainTimeout")]
		public static extern void CANSetDatainTimeout(uint busIndex, uint timeout);

		[DllImport(_dllLocation, EntryPoint = "CANSetCallerTimeout")]
		public static extern void CANSetCallerTimeout(uint busIndex, uint timeout);

		[DllImport(_dllLocation, EntryPoint = "CANGetUpdatedIDs")]
		public unsafe static extern bool CANGetUpdatedIDs(uint busIndex, UInt32* IDs);

		[DllImport(_dllLocation, EntryPoint = "CANGetNewData")]
		public unsafe static extern bool CANGetNewData(uint busIndex, UInt32* ID, byte* port, byte* data);

		[DllImport(_dllLocation, EntryPoint = "CANTimeSinceUpdate")]
		unsafe static extern bool CANTimeSinceUpdate(uint busIndex, UInt32 ID, UInt32* time);

		/// <summary>
		/// Only prepares the thread delegate and the debug timer. Nothing touches the bus until
		/// Start is called.
		/// </summary>
		public CANCOM_wrapper( WhiteBoard whiteboard )
			{
			Running = false;
			WB = whiteboard;

			CANCOM_CAN_Delegate = new ThreadStart( CANCOM_CAN_ThreadCode );
			DebugMessageTimer = new System.Windows.Forms.Timer();
			} //CANCOM_wrapper*/

		/// <summary>
		/// The timer disables itself while the modal MessageBox is open, so ticks cannot stack up.
		/// It then lists and resets the units seen since the previous tick.
		/// </summary>
		private void DebugMessage_Tick( object sender, EventArgs e )
			{
			DebugMessageTimer.Enabled = false;

			string s = "[";

			for (int i = 0; i < 25; ++i)
				{
				if (DebugAktivaIdIn[i])
					{
					// Adds one to the index so the list shows unit IDs, not array slots.
					s += (i + 1).ToString() + ", ";
					}

				}
			s += "]";

			MessageBox.Show( "Aktiva ID: " + s );

			for (int i = 0; i < 25; ++i)
				{
				DebugAktivaIdIn[i] = false;

				}

			DebugMessageTimer.Enabled = true;
			} //DebugMessage_Tick*/

		/// <summary>
		///Thread code för can
		/// </summary>
		public void CANCOM_CAN_ThreadCode()
			{
			try
				{
				TiggEventInMainThread( E_ComStatus.E_Connecting );

				// Each pass reads, runs the watchdog, writes and sleeps, so one pass takes at
				// least 60 ms, or 70 ms when new data arrived.
				while (Running)
					{
					//Hela variabelsetet har social kontakt med bussen
					if (GetNewData())
						{
						//indata har ändrats..  nyindataID !!
						WB.COM.nyIndataID = (bool[])UpdatedIDs.Clone();
						WB.COM.NyIndataFinns = true;
						WB.COM.WatchDog.Indata_IS_ALIVE();

						if (Running)
							{
							Thread.Sleep( 10 ); //Give somebody else a chance
							}
						}

					// This runs on every pass, whether or not data arrived. It also zeroes stale
					// inputs for units that are not active outputs.
					WB.COM.WatchDog.COM_IS_ALIVE(); //Upptäcker om det inte finns något nytt data på x tidsenheter..
					hasThereBeenAnyIncomingCanMessagesIn( 500 );

					if (Running)
						{
						for (byte i = 1; i <= 25; ++i) //skicka ut alla variabler
							{
							if (WB.getAktivaUt( i ))
								{
								for (byte j = 1; j <= 8; ++j)
									{
									setData( i, j, WB.getUtData( i, j ) );
									}
								}
							}
						}

					if (Running)
						{
						Thread.Sleep( 60 ); //ge till lite nåd åt andra..
						}

					// This clears the working array only; WB.COM.nyIndataID holds its own copy.
					for (int i = 0; i < 25; ++i)
						{
						UpdatedIDs[i] = false;
						}

					}
				TiggEventInMainThread( E_ComStatus.E_Offline );
				}
			catch (Exception e)
				{                        
				// This compares the exception message text, not its type, so the test depends on
				// how the message is worded.
				if (e.Message != "ThreadAbortException")
					{
					MessageBox.Show( "CANCOM_CAN_ThreadCode " + e.Message );
					}

				}
			} //CANCOM_CAN_ThreadCode*/

		/// <summary>
		/// Starta can överföring
		/// </summary>
		public bool Start()
			{
			bool returnStatus = false;

			try
				{
				// A new Thread is created on every Start, because a thread that has finished or
				// been aborted cannot be started again.
				CANCOM_CAN_Thread = null;
				CANCOM_CAN_Thread = new Thread( CANCOM_CAN_Delegate );
				CANCOM_CAN_Thread.Name = "CANCOM_CAN_Thread";
				CANCOM_CAN_Thread.Priority = ThreadPriority.AboveNormal;
				CANCOM_CAN_Thread.IsBackground = true;

				// Running must be true before the thread starts, or the loop exits at once and
				// reports offline.
				Running = true;

				//Sätt CAN timeouts
				if (WB.COM.Priority == PRIORITY.CAN)
					{
					TimeOutDataIn( 1000 );
					}
				else
					{
					// A timeout of 0 is passed for non-CAN priority, which the comment marks as
					// never expiring.
					TimeOutDataIn( 0 ); // never give up..
					}

				//lägg in lite värden så att vi slipper att NGT!!!!
				for (byte i = 1; i <= 25; ++i) //skicka ut alla variabler
					{
					if (WB.getAktivaUt( i ))
						{
						for (byte j = 1; j <= 8; ++j)
							{
							setData( i, j, WB.getUtData( i, j ) );

							}
						}

					}


				returnStatus = CANStart( 1 );

				//reset can timeouts
				if (WB.COM.Priority == PRIORITY.CAN)
					{
					TimeOutDataIn( 1000 );
					}
				else
					{
					TimeOutDataIn( 0 ); // never give up..
					}

				// The thread only starts if CANStart succeeded. On failure Running stays true but
				// no loop is running.
				if (returnStatus)
					{
					//starta tråden
					CANCOM_CAN_Thread.Start();
					Thread.Sleep( 10 );
					}


				return returnStatus;
				}
			catch (Exception e)
				{
				if (e.Message != "ThreadAbortException")
					{
					WB.NotifyAboutError( "CAN.Start()", e.Message );
					}
				return false;
				}
			} //Start*/

		/// <summary>
		/// Avsluta can överföring
		/// </summary>
		public bool Stop()
			{
			try
				{
				Running = false;
				// Gives the loop about 100 ms to see Running false and exit cleanly. A loop pass
				// can sleep 60 to 70 ms, so Abort is only a fallback.
				Thread.Sleep( 100 ); //ge tråden chans att gå ut och dö

				if (CANCOM_CAN_Thread != null)
					{
					CANCOM_CAN_Thread.Abort();
					}

				return CANStop( 1 );
				}
			catch (Exception e)
				{
				if (e.Message != "ThreadAbortException")
					{
					WB.NotifyAboutError( "CAN.Stop()", e.Message );
					}
				return false;
				}
			} //Stop 

		/// <summary>
		/// return value for given ID and port
		/// </summary>
		/// <param name="ID">ID of value</param>
		/// <param name="Port">Port of value</param>
		/// <returns>value at ID Port</returns>

		public byte getData( byte ID, byte Port )
			{
			try
				{
				// The native API addresses units by a one-hot bit mask, not by number. For
				// example, ID 3 becomes 0x4.
				uint bitPattern = getBittPatternFromId( ID );

				unsafe
					{
					byte temp = 0;
					if (CANGetData( 1, bitPattern, Port, &temp ))
						{
						return temp;
						}
					}

				// A read that fails returns 0, so 0 cannot be told apart from a real zero value.
				return 0; //data is in old puke..
				}
			catch (Exception e)
				{
				if (e.Message != "ThreadAbortException")
					{
					WB.NotifyAboutError( "CAN.getData ", e.Message );
					}
				return 0;
				}
			} //getData*/

		/// <summary>
		/// set value for given ID and port
		/// </summary>
		/// <param name="ID">ID of value</param>
		/// <param name="port">port of value</param>
		/// <param name="data">value at ID port</param>
		public bool setData( byte ID, byte port, byte data )
			{
			try
				{
				uint bitPattern = getBittPatternFromId( ID );

				bool result = false;
				result = CANSetData( 1, bitPattern, port, data );

				return result;
				}
			catch (Exception e)
				{
				if (e.Message != "ThreadAbortException")
					{
					WB.NotifyAboutError( "CAN.setData ", e.Message );
					}
				return false;
				}
			} //setData*/

		/// <summary>
		/// Timeout för inkommande data
		/// </summary>
		/// <param name="timeout">Maxtid i CANdata för att godkänna data</param>
		public void TimeOutDataIn( uint timeout )
			{
			try
				{
				CANSetDatainTimeout( 1, timeout );
				}
			catch (Exception e)
				{
				if (e.Message != "ThreadAbortException")
					{
					WB.NotifyAboutError( "CAN.TimeOutDataIn ", e.Message );
					}
				}
			} //TimeOutDataIn*/


		/// <summary>
		/// Timeout för utgående data        
		/// </summary>
		/// <param name="timeout">Maxtid i CANdata för att godkänna data</param>
		public void TimeOutDataOut( uint timeout )
			{
			try
				{
				CANSetCallerTimeout( 1, timeout );
				}
			catch (Exception e)
				{
				if (e.Message != "ThreadAbortException")
					{
					WB.NotifyAboutError( "CAN.TimeOutDataOut ", e.Message );
					}
				}
			} //TimeOutDataOut*/

		/// <summary>
		/// Bit map för nya data
		/// </summary>
		/// <returns></returns>

		public bool CheckForNewData()
			{
			try
				{
				UInt32 idBitMap = 0;
				bool returnValue = false;

				unsafe
					{
					if (CANGetUpdatedIDs( 1, &idBitMap ))
						{
						for (int i = 0; i < 25; ++i)
							{
							UpdatedIDs[i] = Convert.ToBoolean( idBitMap & 1 );
							if (UpdatedIDs[i])
								{
								returnValue = true;
								}
							idBitMap >>= 1;
							}
						}
					}
				return returnValue;
				}
			catch (Exception e)
				{
				if (e.Message != "ThreadAbortException")
					{
					WB.NotifyAboutError( "CAN.CheckForNewData ", e.Message );
					}
				return false;
				}
			} //CheckForNewData*/

		/// <summary>
		/// Ny indata mottagen
		/// </summary>
		/// <returns></returns>

		public bool GetNewData()
			{
			try
				{
				bool returnValue = false;
				uint tid;

				for (int i = 0; i < 25; ++i)
					{
					UpdatedIDs[i] = false;
					} //clear

				for (byte i = 1; i <= 25; ++i)
					{
					if (!WB.getAktivaUt( i ) || WB.COM.Priority == PRIORITY.CAN)
						{
						tid = getTimeSinceCANdataIn( i );
						if (tid < 1000)
							{
							UpdatedIDs[i - 1] = true;
							for (byte j = 1; j <= 8; ++j)
								{
								WB.setInData( i, j, getData( i, j ) );
								}
							returnValue = true;
							DebugAktivaIdIn[i - 1] = true;
							}
						else
							if (WB.getAktivaUt( i ))
							{
							//Sätt tillbaka värdena ifall man vill behålla dörrvärden mm.
							for (byte j = 1; j <= 8; ++j)
								{
								WB.setInData( i, j, WB.getUtData( i, j ) );
								}
							}
						}
					} //get all variables including aktiva out


				return returnValue;
				}
			catch (Exception) //Går inte att fixa felmeddelande eftersom det används vid enumerering
				{
				return false;
				}
			} //GetNewData*/

		/// <summary>
		/// Tiden sedan ett id senast uppdaterades
		/// </summary>
		/// <param name="ID"></param>
		/// <returns>Tid i CANdata</returns>
		unsafe uint getTimeSinceCANdataIn( byte id ) /// Type var UINT32
			{
			// If CANTimeSinceUpdate fails, tid stays 0, which reads as "just updated".
			uint tid = 0;

			uint ID = getBittPatternFromId( id );

			CANTimeSinceUpdate( 1, ID, &tid );

			return tid;
			} //getTimeSinceCANdataIn*/

		/// <summary>
		/// If there has been any incoming CAN messages within the ms span
		/// </summary>
		/// <param name="ms"></param>
		/// <returns></returns>
		bool hasThereBeenAnyIncomingCanMessagesIn( int ms )
			{
			uint minimumTimeout = 2000; //Av med senstan frågar efter alla ID (väldigt lång tid)
			uint bufftime = 2000;

			byte tmpID = 0;

			try
				{
				for (byte i = 1; i < 26; ++i)
					{
					if (!WB.getAktivaUt( i ) || WB.COM.Priority == PRIORITY.CAN)
						{
						bufftime = getTimeSinceCANdataIn( i );
						if (bufftime < minimumTimeout)
							{
							minimumTimeout = bufftime;
							tmpID = i;
							}
						if (bufftime > 1000 && !WB.getAktivaUt( i ))
							{
							for (byte j = 1; j <= 8; ++j)
								{
								WB.setInData( i, j, 0 );
								}

							}
						}
					}
				WriteMessageToFile( "minimumTimeout", "ID" + tmpID.ToString() + ":" + minimumTimeout.ToString() );
				// If no polled unit reports an age under 2000, minimumTimeout stays 2000 and tmpID
				// stays 0.
				if (minimumTimeout <= ms)
					{
					WB.COM.WatchDog.Indata_IS_ALIVE();
					return true;
					}
				return false;
				}
			catch (Exception e)
				{
				if (e.Message != "ThreadAbortException")
					{
					WB.NotifyAboutError( "CAN.hasThereBeenAnyIncomingCanMessagesIn ", e.Message );
					}
				return false;
				}
			} //hasThereBeenAnyIncomingCanMessagesIn*/

		/// <summary>
		/// returns the ID in a bitpattern
		/// </summary>
		/// <param name="pattern">the bitpattern to convert</param>
		/// <returns>The first ID in the bitpattern</returns>
		byte getIdFromBitPattern( UInt32 pattern )
			{
			try
				{
				if (pattern == 0)
					{
					return 0;
					}
				byte i;
				for (i = 0; i < (sizeof( UInt32 ) * 8); ++i)
					{
					if (((pattern >> i) & 1) == 1)
						{
						return Convert.ToByte( i + 1 );
						}
					}
				return 0;
				}
			catch (Exception e)
				{
				if (e.Message != "ThreadAbortException")
					{
					WB.NotifyAboutError( "CAN.getIdFromBitPattern ", e.Message );
					}
				return 0;
				}
			} //getIdFromBitPattern*/
		
		/// <summary>
		/// Convert am ID to a bitpattern
		/// </summary>
		uint getBittPatternFromId( byte ID )
			{
			if (ID == 0)
				{
				return 0;
				}

			uint bitPattern = 1;

			bitPattern <<= (ID - 1);

			return bitPattern;
			} //getBittPatternFromId*/

		/// <summary>
		/// Läs meddelanden frän COM-rutinerna
		/// </summary>
		/// <param name="Event">Eventyp</param>

		private void TiggEventInMainThread( E_ComStatus Event )
			{
			try
				{
				WriteMessageToFile( "CanComWrapper_TiggEventInMainThread:", Event.ToString() );
				// This is called from the COM thread, so the receiver must marshal the call to the
				// UI thread itself.
				WB.TimeoutForm.CatchTimeoutFromComThread( Event );
				}
			catch (Exception)
				{
				}
			} //TiggEventInMainThread*/

		/// <summary>
		/// Left empty on purpose. Callers log through here without any file I/O cost.
		/// </summary>
		public void WriteMessageToFile( string method, string Message )
			{
			}
		}//CANCOM_wrapper
	} //namespace
