/*
 * Declares named-value sets shared across the program. None of them carries any behavior. Members
 * without explicit values are numbered from 0 in declaration order, so each enum's first member is
 * also its default. Most of the enums sit in the JalnoNia namespace, in two blocks, with
 * TimeOutEnum declared at global scope between them.
 */
using System.IO.Ports;
using System.Windows.Forms;
using System.Resources;


namespace JalnoNia
{
    /// <summary>
    /// Link priority between CAN and Bluetooth.
    /// </summary>
    public enum PRIORITY
    {
        CAN,
        /// <summary>
        /// BT has value 1, one above CAN.
        /// </summary>
        BT
    };





    public enum TransferMode
    {
        TRANSFERMODE_BT,
        TRANSFERMODE_CABLE    
    }


    public enum IncreasDirection_t
    {
        DIR_UP,
        DIR_DOWN,
        DIR_LEFT,
        DIR_RIGHT
    }


    public enum CABLECONNECTOR
    {
        RS232CAN,
        BT_CARD
    }
}


/// <summary>
/// Declared outside the namespace, so it is referenced without the JalnoNia qualifier.
/// </summary>
public enum TimeOutEnum {
	T_RED_TEXT,
	T_RED_BTN,
	T_GREEN
};



namespace JalnoNia
{
    public enum DuplexMode
    {
        DUPLEX_FULL,
        DUPLEX_HALF
    }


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


    /// <summary>
    /// Internal, so visible only inside this assembly, unlike the public enums around it.
    /// </summary>
    internal enum Redskap_t
    {
        TANKVAGN,
        RAMP,
        SVARTJORDSMYLLARE,
        SKIVMYLLARE,
        RAMP_XL
    }


    /// <summary>
    /// STOPPED is 0, so a status left at its default reads as stopped.
    /// </summary>
    internal enum SequenceStatus_t
    {
        STOPPED,
        RUNNING_IN,
        RUNNING_OUT,
        RUNNING_IN_SHORT,
        PAUSED
    }


    /// <summary>
    /// Together with MakerType, this decides which combo boxes share one product pick.
    /// </summary>
    public enum ChamberType
	{
		TypeA,
		TypeB
	};

    /// <summary>
    /// Chamber1 has value 0, so the member for chamber n has value n - 1; for example, Chamber10 is
    /// 9.
    /// </summary>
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
    };
    /// <summary>
    /// CComboBox fans a product pick out only to boxes whose MakerType and ChamberType both equal
    /// its own, so two boxes with the same ChamberType but different makers stay independent.
    /// </summary>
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
    };

    /// <summary>
    /// Ingen takes value 0 and is the default, so Grupp n has value n; for example, Grupp20 is 20.
    /// </summary>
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
    };

	public enum E_Tidienhet
	{
		E_SEKUNDER,
		E_MINUTER
	};


    public enum EWatchDogMessage
    {
        E_StopCom,
        E_StartCom,
        E_MainProgPriorityHigest,
        E_MainProgPriorityAboveNormal,
        E_MainProgPriorityNormal
    };
    public enum E_ComMessage
    {
        E_OnInDataChanged
    }
    public enum E_ComStatus
    {
        E_Online,
        E_Offline,
        E_Connecting,
        E_Disconnecting,
        E_Timeout
    }


	/// <summary>
	/// Eight members, with values 0 to 7 in the order listed.
	/// </summary>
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
	};

	public enum E_LED_status
	{
		LED_ON,
		LED_OFF, 
		LED_BLINK_FASE,
		LED_BLINK_OFF_FASE
	};

	public enum E_VictronValues
	{
		DC_VOLTAGE,
		DC_CURRENT_USED,
		DC_CURRENT_FROM_CHARGER
	};

	/// <summary>
	/// Values start at 1, so the default value 0 is not a named member.
	/// </summary>
	public enum E_VictronState
	{
		CHARGE_ONLY = 1,
		INVERTER_ONLY = 2,
		ON = 3,
		OFF = 4
	};

	public enum VitronSettingsType
	{
		MAX_CURRENT,
		SHORE_CURRENT
	};

	/// <summary>
	/// Decimal step choices; their use is not shown in these files.
	/// </summary>
	public enum TDecimalSteg
	{
		TKommaEtt,
		TKommaTva,
		TKommaFem
	};

	public enum EVillkor
	{
		E_OCH,
		E_ELLER
	};

	/// <summary>
	/// The four comparisons take values 0 to 3, from EQUALS to NOT_EQUAL_TO.
	/// </summary>
	public enum ETriggVal
	{
		EQUALS,
		GREATER_THEN,
		LESS_THEN,
		NOT_EQUAL_TO
	};
}
