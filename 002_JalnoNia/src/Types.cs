/*
 * Declares the shared enums, delegates and plain structs the program passes between its parts; it
 * holds no logic of its own. Several tie into the CAN wrapper. Its worker thread reports
 * E_ComStatus values, PRIORITY chooses its incoming-data timeout, and the bool[] delegates match
 * the 25-slot updated-ID array it publishes. TimeOutEnum is declared before the namespace, so it
 * sits in the global namespace.
 */
using System;
using System.Threading;
using System.Windows.Forms;

public enum TimeOutEnum
	{
	T_RED_TEXT,
	T_RED_BTN,
	T_GREEN
	}

namespace JalnoNia
	{
	public delegate void AddNewThreadTimeDelegate( int time );

	public enum BtnType
		{
		B_CLICK,
		B_FEEDBACK,
		B_LINK,
		B_LED,
		B_SETTINGS,
		B_ANALYSE,
		B_EXIT,
		B_BACK,
		B_PDF
		}

	public enum CABLECONNECTOR
		{
		RS232CAN,
		BT_CARD
		}

	public delegate void CIndexComboBoxChanged( object sender, EventArgs e );
	public delegate void CProductChamberChanged( object sender, EventArgs e );
	/// <summary>
	/// The CAN worker thread passes E_Connecting to WB.TimeoutForm.CatchTimeoutFromComThread when
	/// it starts, and E_Offline when its loop ends; this delegate has that method's parameter
	/// shape.
	/// </summary>
	public delegate void CatchTimeoutFromComThreadDelegate( E_ComStatus status );
	public delegate void CatchTimeoutFromWatchDogThreadDelegate( E_ComStatus status );

	public enum Chamber
		{
		Chamber1,
		Chamber2,
		Chamber3,
		Chamber4,
		Chamber5,
		Chamber6,
		Chamber7,
		Chamber8,
		Chamber9,
		Chamber10
		}

	public enum ChamberType
		{
		TypeA,
		TypeB
		}

	public delegate void ChangedEventHandler( object sender, EventArgs e );
	public delegate void ChargeingDelegate( bool charging );
	public delegate void CodeDelegate( int code );
	public delegate void ComInformationDelegate( long loopTime, long sendTime, long receiveTime, int inBuff, int outBuff );

	public enum DuplexMode
		{
		DUPLEX_FULL,
		DUPLEX_HALF
		}

	public enum ETriggVal
		{
		EQUALS,
		GREATER_THEN,
		LESS_THEN,
		NOT_EQUAL_TO
		}

	public enum EVillkor
		{
		E_OCH,
		E_ELLER
		}

	public enum EWatchDogMessage
		{
		E_StopCom,
		E_StartCom,
		E_MainProgPriorityHigest,
		E_MainProgPriorityAboveNormal,
		E_MainProgPriorityNormal
		}

	public enum E_ComMessage
		{
		E_OnInDataChanged
		}

	/// <summary>
	/// Members take the default values 0 to 4, so an unset E_ComStatus field reads as E_Online;
	/// reordering the members changes that default and any stored numbers.
	/// </summary>
	public enum E_ComStatus
		{
		E_Online,
		E_Offline,
		E_Connecting,
		E_Disconnecting,
		E_Timeout
		}

	public enum E_INCDEC
		{
		INC,
		DEC
		}

	public enum E_LED_status
		{
		LED_ON,
		LED_OFF,
		LED_BLINK_FASE,
		LED_BLINK_OFF_FASE
		}

	public enum E_LedType
		{
		LED_MAINS,
		LED_ABSTORTION,
		LED_BULK,
		LED_FLOAT,
		LED_INVERTER,
		LED_OVERLOAD,
		LED_LOW_BAT,
		LED_TEMP
		}

	public enum E_Tidienhet
		{
		E_SEKUNDER,
		E_MINUTER
		}

	/// <summary>
	/// Numbering starts at 1, so default(E_VictronState), which is 0, matches no member, and a
	/// switch over the named members will not catch it.
	/// </summary>
	public enum E_VictronState
		{
		CHARGE_ONLY = 1,
		INVERTER_ONLY = 2,
		ON = 3,
		OFF = 4
		}

	public enum E_VictronValues
		{
		DC_VOLTAGE,
		DC_CURRENT_USED,
		DC_CURRENT_FROM_CHARGER
		}

	public delegate void EventAskForValueTextSettingData( System.IO.Ports.SerialPort SP, object sender, EventArgs e );
	public delegate void EventChargerConnected( object sender, EventArgs e );
	public delegate void EventChargerDisconnected( object sender, EventArgs e );
	public delegate void EventComStatusChanged( object sender, EventArgs e, E_ComStatus comStatus );
	public delegate void EventConnecting( object sender, EventArgs e );
	public delegate void EventDisconnecting( object sender, EventArgs e );
	/// <summary>
	/// The array has the same shape as the one the CAN thread copies into WB.COM.nyIndataID: 25
	/// flags with slot 0 for unit 1, so an update from unit 7 sets index 6.
	/// </summary>
	public delegate void EventInDataChanged( bool[] nyIndataID );
	public delegate void EventOffline( object sender, EventArgs e );
	public delegate void EventOnline( object sender, EventArgs e );
	public delegate void EventTimeOut( object sender, EventArgs e );
	public delegate void EventValueTextSettingUpdated( System.IO.Ports.SerialPort SP, object sender, EventArgs e );
	public delegate void EventVictronDataChanged();
	public delegate void Form1Message( EWatchDogMessage msg );

	public enum GroupType
		{
		Ingen,
		Grupp1,
		Grupp2,
		Grupp3,
		Grupp4,
		Grupp5,
		Grupp6,
		Grupp7,
		Grupp8,
		Grupp9,
		Grupp10,
		Grupp11,
		Grupp12,
		Grupp13,
		Grupp14,
		Grupp15,
		Grupp16,
		Grupp17,
		Grupp18,
		Grupp19,
		Grupp20
		}

	public delegate void InDataChangedDelegate( bool[] nyIndataID );

	public enum IncreasDirection_t
		{
		DIR_UP,
		DIR_DOWN,
		DIR_LEFT,
		DIR_RIGHT
		}

	public delegate void LinkEventHandler( object sender, MyEventArgs e );

	public enum MakerType
		{
		Maker1,
		Maker2,
		Maker3,
		Maker4,
		Maker5,
		Maker6,
		Maker7,
		Maker8,
		Maker9,
		Maker10
		}

	public delegate DialogResult MessageBoxDelegate( string msg );
	public delegate void MsgFromComThreadDelegate( E_ComMessage comMsg, bool[] nyIndataID );

	/// <summary>
	/// In the CAN wrapper, CAN sets a 1000 incoming-data timeout and makes GetNewData read every
	/// unit. BT sets a timeout of 0 and skips units marked as active out.
	/// </summary>
	public enum PRIORITY
		{
		CAN,
		BT
		}

	public delegate void PowerBoot( object sender, EventArgs e );
	public delegate void PowerCritical( object sender, EventArgs e );
	public delegate void PowerIdle( object sender, EventArgs e );
	public delegate void PowerOff( object sender, EventArgs e );
	public delegate void PowerOn( object sender, EventArgs e );
	public delegate void PowerReset( object sender, EventArgs e );
	public delegate void PowerSuspend( object sender, EventArgs e );
	public delegate void ReceiveTimeDelegate( int time );

	internal enum Redskap_t
		{
		TANKVAGN,
		RAMP,
		SVARTJORDSMYLLARE,
		SKIVMYLLARE,
		RAMP_XL
		}

	/// <summary>
	/// The field order and ushort widths follow the Win32 SYSTEMTIME layout. Structs use sequential
	/// layout by default, so reordering the fields would change the layout any native call sees.
	/// </summary>
	public struct SYSTEMTIME
		{
		public ushort wYear;
		public ushort wMonth;
		public ushort wDayOfWeek;
		public ushort wDay;
		public ushort wHour;
		public ushort wMinute;
		public ushort wSecond;
		public ushort wMilliseconds;
		}

	public delegate void SendTimeDelegate( int time );

	internal enum SequenceStatus_t
		{
		STOPPED,
		RUNNING_IN,
		RUNNING_OUT,
		RUNNING_IN_SHORT,
		PAUSED
		}

	public delegate void SpashDelegate( string text );
	public delegate bool StopComDelegate();

	public enum TDecimalSteg
		{
		TKommaEtt,
		TKommaTva,
		TKommaFem
		}

	/// <summary>
	/// Holds one comparison: a unit ID and port byte, an ETriggVal operand, a byte Value and an
	/// EVillkor value. All three are bytes, so each ranges from 0 to 255.
	/// </summary>
	public struct TVillkor
		{
		public EVillkor Villkor;
		public byte ID;
		public byte Port;
		public ETriggVal Operand;
		public byte Value;
		}

	/// <summary>
	/// A uint command code and a length byte come before 32 data bytes written as separate fields.
	/// This leaves the struct with no reference members and a fixed size, with its field order as
	/// its layout.
	/// </summary>
	public struct T_ADSXTERN_DATA
		{
		public uint ulCmdCode;
		public byte btLength;
		public byte byte1;
		public byte byte2;
		public byte byte3;
		public byte byte4;
		public byte byte5;
		public byte byte6;
		public byte byte7;
		public byte byte8;
		public byte byte9;
		public byte byte10;
		public byte byte11;
		public byte byte12;
		public byte byte13;
		public byte byte14;
		public byte byte15;
		public byte byte16;
		public byte byte17;
		public byte byte18;
		public byte byte19;
		public byte byte20;
		public byte byte21;
		public byte byte22;
		public byte byte23;
		public byte byte24;
		public byte byte25;
		public byte byte26;
		public byte byte27;
		public byte byte28;
		public byte byte29;
		public byte byte30;
		public byte byte31;
		public byte byte32;
		}

	public enum TransferMode
		{
		TRANSFERMODE_BT,
		TRANSFERMODE_CABLE
		}

	internal delegate void UpdateLabelTextDelegate( Label lbl, string text );
	/// <summary>
	/// Takes eight signed bytes, one per parameter, so each value ranges from -128 to 127, unlike
	/// the unsigned port bytes the CAN wrapper reads.
	/// </summary>
	public delegate void UpdateValuesCallback( sbyte p1, sbyte p2, sbyte p3, sbyte p4, sbyte p5, sbyte p6, sbyte p7, sbyte p8 );

	public enum VitronSettingsType
		{
		MAX_CURRENT,
		SHORE_CURRENT
		}

	public enum WindowType
		{
		S_1,
		S_2,
		S_3,
		S_4,
		S_9,
		T_2,
		T_22,
		T_222,
		T_3,
		T_33,
		T_333,
		T_3333,
		T_33333
		}

	public delegate void setPriorityDelegate( ThreadPriority prio );

	public struct tidsdata
		{
		public long tid;
		public string funktion;
		}
	} //namespace
