/*
 * Declares the delegate signatures shared across the namespace. They cover communication status
 * and input data, charger and power-state events, timing figures, watch-dog messages and calls
 * marshalled to the UI. Most follow the (sender, EventArgs) shape.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using JalnoNia;

namespace JalnoNia
{
	public delegate void ChangedEventHandler(object sender, EventArgs e);
	public delegate void CIndexComboBoxChanged(object sender, EventArgs e);
	public delegate void CProductChamberChanged(object sender, EventArgs e);
	public delegate void EventVictronDataChanged();
	/// <summary>
	/// Takes eight signed bytes as separate parameters.
	/// </summary>
	public delegate void UpdateValuesCallback(sbyte p1, sbyte p2, sbyte p3, sbyte p4, sbyte p5, sbyte p6, sbyte p7, sbyte p8);

	public delegate void EventChargerConnected(object sender, EventArgs e);
	public delegate void EventChargerDisconnected(object sender, EventArgs e);
	
	/// <summary>
	/// These two also carry the SerialPort the setting data concerns.
	/// </summary>
	public delegate void EventValueTextSettingUpdated(System.IO.Ports.SerialPort SP, object sender, EventArgs e);
	public delegate void EventAskForValueTextSettingData(System.IO.Ports.SerialPort SP, object sender, EventArgs e);
	
	/// <summary>
	/// Adds the new E_ComStatus to the usual sender and arguments.
	/// </summary>
	public delegate void EventComStatusChanged(object sender, EventArgs e, E_ComStatus comStatus);

	/// <summary>
	/// One flag per input ID; the combo box's online handler builds a 25-entry array of these.
	/// </summary>
	public delegate void EventInDataChanged(bool[] nyIndataID);
	public delegate void EventOnline(object sender, EventArgs e);
	public delegate void EventOffline(object sender, EventArgs e);
	public delegate void EventConnecting(object sender, EventArgs e);
	public delegate void EventDisconnecting(object sender, EventArgs e);
	public delegate void EventTimeOut(object sender, EventArgs e);

	/// <summary>
	/// Returns a bool to its caller.
	/// </summary>
	public delegate bool StopComDelegate();
	public delegate void InDataChangedDelegate(bool[] nyIndataID);
	/// <summary>
	/// Carries a communication message together with the input flags.
	/// </summary>
	public delegate void MsgFromComThreadDelegate(E_ComMessage comMsg, bool[] nyIndataID);
	public delegate void CatchTimeoutFromComThreadDelegate(E_ComStatus status);
	public delegate void CatchTimeoutFromWatchDogThreadDelegate(E_ComStatus status);

	public delegate void CodeDelegate(int code);
	public delegate void ChargeingDelegate(bool charging);
	/// <summary>
	/// Returns the DialogResult of the message shown.
	/// </summary>
	public delegate DialogResult MessageBoxDelegate(string msg);

	public delegate void AddNewThreadTimeDelegate(int time);
	public delegate void ReceiveTimeDelegate(int time);
	public delegate void SendTimeDelegate(int time);
	public delegate void setPriorityDelegate(ThreadPriority prio);
	public delegate void SpashDelegate(string text);

	public delegate void Form1Message(EWatchDogMessage msg);
	/// <summary>
	/// Carries loop, send and receive times as longs and two buffer counts.
	/// </summary>
	public delegate void ComInformationDelegate(long loopTime, long sendTime, long receiveTime, int inBuff, int outBuff);

	/// <summary>
	/// One handler type per power state.
	/// </summary>
	public delegate void PowerBoot(object sender, EventArgs e);
	public delegate void PowerCritical(object sender, EventArgs e);
	public delegate void PowerIdle(object sender, EventArgs e);
	public delegate void PowerOff(object sender, EventArgs e);
	public delegate void PowerOn(object sender, EventArgs e);
	public delegate void PowerReset(object sender, EventArgs e);
	public delegate void PowerSuspend(object sender, EventArgs e);

	/// <summary>
	/// Uses MyEventArgs instead of plain EventArgs.
	/// </summary>
	public delegate void LinkEventHandler(object sender, MyEventArgs e);

	/// <summary>
	/// Internal: only usable inside this assembly.
	/// </summary>
	internal delegate void UpdateLabelTextDelegate(Label lbl, string text);

}
