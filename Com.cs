/*
 * Connects a WinForms screen to a communication thread, using either a serial run loop in ComFunc
 * or a CAN wrapper, and reports connection state and incoming data to subscribers. The
 * communication side marks arrivals in NyIndataFinns and the 25-entry nyIndataID array. A 60 ms UI
 * timer forwards those flags through InDataChanged and then clears them. A forced full refresh
 * happens after six ticks without forwarded data. Status moves only through the On* raisers, each
 * of which then raises ComStatusChanged and logs the new state. Set the connection fields first,
 * then call Start, and call Stop to tear down both paths.
 */
namespace JalnoNia
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using Timer = System.Windows.Forms.Timer;

    /// <summary>
    /// Owns the link between the screen and the bus. A background thread runs ComFunc.RunCom for
    /// serial ports, and CALNORIA_CAN is used when PortName is "CAN1". Two UI timers pace screen
    /// refreshes and keep the watchdog fed.
    /// </summary>
    public class Com
    {
        /// <summary>
        /// Copied into comFunc by Start before each serial thread start, so changes made after
        /// construction still take effect.
        /// </summary>
        public DuplexMode Duplex;
        /// <summary>
        /// Volatile so that reads on either thread see the latest write. In this class it is
        /// written only by the constructor and the On* raisers; the ComStatus setter discards its
        /// value.
        /// </summary>
        private volatile E_ComStatus _ComStatus;

        private int _CodeFromComThread = 0;

        /// <summary>
        /// Set from outside this class when new data arrives. UpdateGuiTimer_Tick clears it after
        /// each tick.
        /// </summary>
        private volatile bool _NyIndataFinns = false;

        /// <summary>
        /// One flag per input data id, 0x19 = 25 entries. The tick loops index 0 to 24, so a
        /// replacement array must have at least 25 entries. The volatile modifier covers only the
        /// array reference; element reads and writes are ordinary.
        /// </summary>
        private volatile bool[] _NyIndataID = new bool[0x19];

        /// <summary>
        /// Counts timer ticks since data was last forwarded. It is reset whenever it is used, so in
        /// practice it never goes past 6 and the byte never wraps.
        /// </summary>
        private byte GUI_Update_All_Counter = 0;

        private object inDataLock = new object();

        /// <summary>
        /// The exact value "CAN1" selects the CAN wrapper in Start. Any other value is handed to
        /// comFunc as a serial port name.
        /// </summary>
        public string PortName = "COM1";
        public int BaudRate = 38400;
        public PRIORITY Priority;
        public ComFunc comFunc;
        /// <summary>
        /// Replaced by a new Thread on every serial Start. Threads cannot be restarted, so each
        /// Start needs a fresh one.
        /// </summary>
        public Thread comThread;
        /// <summary>
        /// Bound once in the constructor to comFunc.RunCom, so every thread created by Start runs
        /// the same ComFunc instance.
        /// </summary>
        private ThreadStart threadDelegate;
        /// <summary>
        /// Written by OnChargerConnected and OnChargerDisconnected before their events are raised.
        /// </summary>
        public bool isChargerConnected = false;

        /// <summary>
        /// Backing delegates for the events below. Each is combined and removed under the instance
        /// lock taken by the Synchronized accessors.
        /// </summary>
        private EventComStatusChanged EventComStatusChanged;
        private EventAskForValueTextSettingData EventForAskForValueTextSettingData;
        private EventChargerConnected EventForChargerConnected;
        private EventChargerDisconnected EventForChargerDisconnected;
        private EventConnecting EventForConnecting;
        private EventDisconnecting EventForDisconnecting;
        private EventInDataChanged EventForInDataChanged;
        private EventOffline EventForOffline;
        private EventOnline EventForOnline;
        private EventTimeOut EventForTimeOut;
        private EventValueTextSettingUpdated EventForValueTextSettingUpdated;
        private Timer UpdateGuiTimer;
        private Timer UpdateWatchDogTimer;
        private WhiteBoard WB;
        public CWatchDog WatchDog;
        public bool StopSendWhenChargerDisconneced = false;
        public TransferMode Transfer;

        /// <summary>
        /// Both timers start here, before Start is ever called, so the GUI tick and watchdog feed
        /// run even while offline. comFunc receives the field values current at construction;
        /// Transfer and Priority are still their enum defaults at that point.
        /// </summary>
        public Com(WhiteBoard whiteboard)
        {
            this.WB = whiteboard;
            this.UpdateGuiTimer = new Timer();
            this.UpdateGuiTimer.Interval = 60;
            this.UpdateGuiTimer.Tick += new EventHandler(this.UpdateGuiTimer_Tick);
            this.UpdateGuiTimer.Enabled = true;
            this._ComStatus = E_ComStatus.E_Offline;
            // No handler can be attached while the constructor is still running, so this call only
            // writes the "Offline" log line.
            this.OnComStatusChanged(EventArgs.Empty);
            this.CALNORIA_CAN = new CANCOM_wrapper(whiteboard);
            // Serial settings passed here are the defaults; Start copies the current values over
            // them before each thread start.
            this.comFunc = new ComFunc(this.WB, this, this.PortName, this.Transfer, this.Priority, this.BaudRate);
            this.threadDelegate = new ThreadStart(this.comFunc.RunCom);
            this.WatchDog = new CWatchDog(this.WB);
            this.UpdateWatchDogTimer = new Timer();
            this.UpdateWatchDogTimer.Tick += new EventHandler(this.UpdateWatchDogTimer_Tick);
            this.UpdateWatchDogTimer.Interval = 150;
            this.UpdateWatchDogTimer.Enabled = true;
        }

        /// <summary>
        /// Returns the shared array itself, not a copy. Callers that set elements are changing the
        /// same flags the GUI tick reads and clears.
        /// </summary>
        public bool[] nyIndataID
        {
            get
            {
                try
                {
                    return this._NyIndataID;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            set
            {
                try
                {
                    this._NyIndataID = value;
                }
                catch (Exception exception)
                {
                    this.WB.NotifyAboutError("nyIndataID.set", exception.Message);
                }
            }
        }

        public bool NyIndataFinns
        {
            get
            {
                return this._NyIndataFinns;
            }
            set
            {
                try
                {
                    this._NyIndataFinns = value;
                }
                catch (Exception exception)
                {
                    this.WB.NotifyAboutError("NyIndataFinns.set", exception.Message);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. Data is forwarded only when there is new input and the link is
        /// online. Independently, a full refresh of all 25 ids runs once the counter passes 5.
        /// </summary>
        public void UpdateGuiTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is paused during the tick because Application.DoEvents below can pump
                // another Tick message into this handler. It is re-enabled at the end of the tick,
                // also when the tick fails.
                this.UpdateGuiTimer.Enabled = false;
                // Example: with no new data, successive ticks move the counter 1, 2, 3, 4, 5, 6.
                // On the sixth tick, about 360 ms of 60 ms intervals plus handler time, the full
                // refresh fires and the counter returns to 0.
                this.GUI_Update_All_Counter = (byte)(this.GUI_Update_All_Counter + 1);
                // Flags set while the status is not Online are never forwarded this way. They are
                // cleared further down in the same tick.
                if (this.NyIndataFinns && (this.ComStatus == E_ComStatus.E_Online))
                {
                    this.GUI_Update_All_Counter = 0;
                    this.OnInDataChanged(this.nyIndataID);
                    Application.DoEvents();
                }
                // This branch has no status check, so the forced full refresh also reaches
                // subscribers while offline or timed out.
                if (this.GUI_Update_All_Counter > 5)
                {
                    this.GUI_Update_All_Counter = 0;
                    // Marks every id as changed, so subscribers redraw everything rather than only
                    // what arrived.
                    for (int i = 0; i < 0x19; i++)
                    {
                        this.nyIndataID[i] = true;
                    }
                    this.OnInDataChanged(this.nyIndataID);
                    Application.DoEvents();
                }
                // Clearing after both branches means the next tick reports only arrivals made
                // after this point.
                this.NyIndataFinns = false;
                for (int j = 0; j < 0x19; j++)
                {
                    this.nyIndataID[j] = false;
                }
                this.UpdateGuiTimer.Enabled = true;
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.UpdateGuiTimer_Tick", exception.Message);
                this.UpdateGuiTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread every 150 ms, so the watchdog stops being fed whenever the UI
        /// message loop is blocked.
        /// </summary>
        private void UpdateWatchDogTimer_Tick(object sender, EventArgs e)
        {
            this.WatchDog.GUI_IS_ALIVE();
        }

        /// <summary>
        /// Returns true when a CAN start succeeds or a serial thread is launched. Returns false
        /// when the CAN start fails, when the serial path finds a status other than Offline, or
        /// when an exception occurs; an exception also goes through OnTimeOut.
        /// </summary>
        public bool Start()
        {
            try
            {
                this.WB.SaveConnectionStatusToFile("Start : " + this.ComStatus.ToString());
                // The CAN path never touches comThread and is not limited by ComStatus. Each call
                // starts CALNORIA_CAN again.
                if (this.PortName == "CAN1")
                {
                    if (this.CALNORIA_CAN.Start())
                    {
                        this.WB.SaveConnectionStatusToFile("CAN Start : True");
                        this.WatchDog.GUI_IS_ALIVE();
                        this.WatchDog.Indata_IS_ALIVE();
                        this.WatchDog.GUI_IS_ALIVE();
                        this.UpdateWatchDogTimer.Enabled = true;
                        this.WatchDog.startWatchDog();
                        return true;
                    }
                    this.WB.SaveConnectionStatusToFile("CAN Start : False");
                    return false;
                }
                // Only Offline allows a serial start. Example: after a timeout the status is
                // E_Timeout, so Start returns false until OnOffline, with an Offline subscriber
                // attached, resets it.
                if (this.ComStatus == E_ComStatus.E_Offline)
                {
                    // Pushes the current connection settings into the shared ComFunc, because the
                    // delegate keeps using that same instance.
                    this.comFunc.Duplex = this.Duplex;
                    this.comFunc.Transfer = this.Transfer;
                    this.comFunc.Priority = this.Priority;
                    this.comFunc.PortName = this.PortName;
                    this.comFunc.BaudRate = this.BaudRate;
                    try
                    {
                        // Asks the running loop to stop and waits 100 ms before the old thread is
                        // aborted.
                        if ((this.comThread != null) && (this.comFunc != null))
                        {
                            this.comFunc.StopCom();
                            Thread.Sleep(100);
                        }
                        if (this.comThread != null)
                        {
                            this.comThread.Abort();
                        }
                    }
                    catch (Exception)
                    {
                        // A failure while stopping the old thread is reported, but the start still
                        // continues with a new thread.
                        this.WB.NotifyAboutError("ERROR -->COM.Start1: ", "");
                    }
                    this.comThread = null;
                    this.comThread = new Thread(this.threadDelegate);
                    // As a background thread it does not keep the process alive when the UI exits.
                    this.comThread.IsBackground = true;
                    this.comThread.Name = "ComThread";
                    this.comThread.Priority = ThreadPriority.AboveNormal;
                    this.comThread.Start();
                    // Gives the new thread 100 ms to begin before the watchdog is started. The
                    // timer is re-enabled here because Stop disables it.
                    Thread.Sleep(100);
                    this.UpdateWatchDogTimer.Enabled = true;
                    this.WatchDog.GUI_IS_ALIVE();
                    this.WatchDog.Indata_IS_ALIVE();
                    this.WatchDog.startWatchDog();
                    this.WatchDog.GUI_IS_ALIVE();
                    return true;
                }
                return false;
            }
            catch (Exception exception)
            {
                // Sets the status to E_Timeout when TimeOut has subscribers. That status then
                // blocks later serial starts until the link is marked offline.
                this.OnTimeOut(EventArgs.Empty);
                this.WB.NotifyAboutError("ERROR -->COM.Start2: ", exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Stops both the serial loop and the CAN wrapper whatever PortName is. It waits 500 ms
        /// before aborting the thread and returns true unless one of the steps throws.
        /// </summary>
        public bool Stop()
        {
            try
            {
                this.WB.SaveConnectionStatusToFile("Stop1 : " + this.ComStatus.ToString());
                this.comFunc.StopCom();
                this.WB.SaveConnectionStatusToFile("Stop2 : " + this.ComStatus.ToString());
                this.CALNORIA_CAN.Stop();
                this.WB.SaveConnectionStatusToFile("Stop3 : " + this.ComStatus.ToString());
                // Gives RunCom time to leave its loop after StopCom, before Abort is used as the
                // fallback.
                Thread.Sleep(500);
                try
                {
                    if (this.comThread != null)
                    {
                        this.comThread.Abort();
                    }
                }
                catch (Exception)
                {
                }
                this.UpdateWatchDogTimer.Enabled = false;
                this.WatchDog.stopWatchDog();
                // Offline is raised only when the status differs, which avoids a repeated Offline
                // event and log line when already offline.
                if (this.ComStatus != E_ComStatus.E_Offline)
                {
                    this.OnOffline(EventArgs.Empty);
                }
                return true;
            }
            catch (Exception exception)
            {
                this.WB.SaveConnectionStatusToFile("StopError : " + exception.Message);
                this.WB.NotifyAboutError("COM.Stop: ", exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the volatile field, so the value can come from a change made on the communication
        /// thread.
        /// </summary>
        public E_ComStatus ComStatus
        {
            get
            {
                return this._ComStatus;
            }
            set
            {
            }
        }

        public int LongTimeout
        {
            get
            {
                return 10;
            }
            set
            {
                try
                {
                    if (value < 11)
                    {
                    }
                }
                catch (Exception exception)
                {
                    this.WB.NotifyAboutError("COM.LongTimeout", exception.Message);
                }
            }
        }

        public int CodeFromComThread
        {
            get
            {
                return this._CodeFromComThread;
            }
            set
            {
                this._CodeFromComThread = value;
            }
        }

        /// <summary>
        /// MethodImplOptions.Synchronized locks the instance for add and remove, so subscriptions
        /// from different threads do not overwrite each other's combined delegate. Every event
        /// below follows this pattern.
        /// </summary>
        public event EventInDataChanged InDataChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EventForInDataChanged = (EventInDataChanged)Delegate.Combine(this.EventForInDataChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EventForInDataChanged = (EventInDataChanged)Delegate.Remove(this.EventForInDataChanged, value);
            }
        }

        /// <summary>
        /// Feeds the watchdog reached through the whiteboard's COM reference, then hands handlers
        /// the shared flag array. The tick clears that array right after this call returns, so
        /// handlers must read it during the call.
        /// </summary>
        public virtual void OnInDataChanged(bool[] nyIndataID)
        {
            if (this.WB.COM.WatchDog != null)
            {
                this.WB.COM.WatchDog.GUI_IS_ALIVE();
            }
            if (this.EventForInDataChanged != null)
            {
                this.EventForInDataChanged(nyIndataID);
            }
        }

        public event EventTimeOut TimeOut
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EventForTimeOut = (EventTimeOut)Delegate.Combine(this.EventForTimeOut, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EventForTimeOut = (EventTimeOut)Delegate.Remove(this.EventForTimeOut, value);
            }
        }

        /// <summary>
        /// Like every status raiser here, it changes status only when at least one handler is
        /// attached. It then raises the specific event and after that ComStatusChanged, so
        /// ComStatusChanged handlers read the new status. With no subscriber, the status and log
        /// stay unchanged.
        /// </summary>
        public virtual void OnTimeOut(EventArgs e)
        {
            try
            {
                if (this.EventForTimeOut != null)
                {
                    this._ComStatus = E_ComStatus.E_Timeout;
                    this.EventForTimeOut(this, e);
                    this.OnComStatusChanged(EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnTimeOut", exception.Message);
            }
        }

        public event EventOnline Online
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EventForOnline = (EventOnline)Delegate.Combine(this.EventForOnline, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EventForOnline = (EventOnline)Delegate.Remove(this.EventForOnline, value);
            }
        }

        /// <summary>
        /// Puts the link in E_Online, which is the state UpdateGuiTimer_Tick requires before
        /// forwarding incremental data.
        /// </summary>
        public virtual void OnOnline(EventArgs e)
        {
            try
            {
                if (this.EventForOnline != null)
                {
                    this._ComStatus = E_ComStatus.E_Online;
                    this.EventForOnline(this, e);
                    this.OnComStatusChanged(EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnOnline", exception.Message);
            }
        }

        public event EventDisconnecting Disconnecting
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EventForDisconnecting = (EventDisconnecting)Delegate.Combine(this.EventForDisconnecting, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EventForDisconnecting = (EventDisconnecting)Delegate.Remove(this.EventForDisconnecting, value);
            }
        }

        /// <summary>
        /// Sets E_Disconnecting, but only when Disconnecting has a subscriber.
        /// </summary>
        public virtual void OnDisconnecting(EventArgs e)
        {
            try
            {
                if (this.EventForDisconnecting != null)
                {
                    this._ComStatus = E_ComStatus.E_Disconnecting;
                    this.EventForDisconnecting(this, e);
                    this.OnComStatusChanged(EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnDisconnecting", exception.Message);
            }
        }

        public event EventOffline Offline
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EventForOffline = (EventOffline)Delegate.Combine(this.EventForOffline, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EventForOffline = (EventOffline)Delegate.Remove(this.EventForOffline, value);
            }
        }

        /// <summary>
        /// Writes log lines before and after the change, so the log shows whether the status
        /// actually moved. Without an Offline subscriber only the first two lines appear and the
        /// status stays as it was.
        /// </summary>
        public virtual void OnOffline(EventArgs e)
        {
            try
            {
                this.WB.SaveConnectionStatusToFile("OnOffline 1 " + this._ComStatus.ToString());
                this.WB.SaveConnectionStatusToFile("OnOffline 2 " + this._ComStatus.ToString());
                if (this.EventForOffline != null)
                {
                    this._ComStatus = E_ComStatus.E_Offline;
                    this.WB.SaveConnectionStatusToFile("OnOffline 3 " + this._ComStatus.ToString());
                    this.EventForOffline(this, e);
                    this.OnComStatusChanged(EventArgs.Empty);
                    this.WB.SaveConnectionStatusToFile("OnOffline 4 " + this._ComStatus.ToString());
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnOffline", exception.Message);
            }
        }

        public event EventConnecting Connecting
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EventForConnecting = (EventConnecting)Delegate.Combine(this.EventForConnecting, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EventForConnecting = (EventConnecting)Delegate.Remove(this.EventForConnecting, value);
            }
        }

        /// <summary>
        /// Sets E_Connecting, which is not Offline, so a serial Start called meanwhile returns
        /// false.
        /// </summary>
        public virtual void OnConnecting(EventArgs e)
        {
            try
            {
                if (this.EventForConnecting != null)
                {
                    this._ComStatus = E_ComStatus.E_Connecting;
                    this.EventForConnecting(this, e);
                    this.OnComStatusChanged(EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnConnecting", exception.Message);
            }
        }

        public event EventComStatusChanged ComStatusChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EventComStatusChanged = (EventComStatusChanged)Delegate.Combine(this.EventComStatusChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EventComStatusChanged = (EventComStatusChanged)Delegate.Remove(this.EventComStatusChanged, value);
            }
        }

        /// <summary>
        /// Handlers receive the current status as a third argument. The switch then writes one log
        /// line per known state; a status not listed writes nothing.
        /// </summary>
        public virtual void OnComStatusChanged(EventArgs e)
        {
            try
            {
                if (this.EventComStatusChanged != null)
                {
                    this.EventComStatusChanged(this, e, this.ComStatus);
                }
                switch (this.ComStatus)
                {
                    case E_ComStatus.E_Connecting:
                        this.WB.SaveConnectionStatusToFile("OnComStatusChanged-->Connecting");
                        break;

                    case E_ComStatus.E_Disconnecting:
                        this.WB.SaveConnectionStatusToFile("OnComStatusChanged-->Disconnecting");
                        break;

                    case E_ComStatus.E_Offline:
                        this.WB.SaveConnectionStatusToFile("OnComStatusChanged-->Offline");
                        break;

                    case E_ComStatus.E_Online:
                        this.WB.SaveConnectionStatusToFile("OnComStatusChanged-->Online");
                        break;

                    case E_ComStatus.E_Timeout:
                        this.WB.SaveConnectionStatusToFile("OnComStatusChanged-->Timeout");
                        break;
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("COM.OnComStatusChanged", exception.Message);
            }
        }

        public event EventValueTextSettingUpdated ValueTextSettingUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EventForValueTextSettingUpdated = (EventValueTextSettingUpdated)Delegate.Combine(this.EventForValueTextSettingUpdated, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EventForValueTextSettingUpdated = (EventValueTextSettingUpdated)Delegate.Remove(this.EventForValueTextSettingUpdated, value);
            }
        }

        /// <summary>
        /// Acts only when the sender is a CValueTextImgSettings; any other sender is ignored. It
        /// raises the event with a null first argument and this instance as sender, then stores the
        /// settings in comFunc's SendValueTextSettingDataToCard.
        /// </summary>
        public virtual void OnValueTextSettingUpdated(object sender, EventArgs e)
        {
            try
            {
                if (sender is CValueTextImgSettings)
                {
                    if (this.EventForValueTextSettingUpdated != null)
                    {
                        this.EventForValueTextSettingUpdated(null, this, e);
                    }
                    if (this.comFunc != null)
                    {
                        this.comFunc.SendValueTextSettingDataToCard = sender as CValueTextImgSettings;
                    }
                    this.WB.SaveConnectionStatusToFile("OnValueTextSettingUpdated");
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("WB.OnValueTextSettingUpdated", exception.Message);
            }
        }

        public event EventAskForValueTextSettingData AskForValueTextSettingData
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EventForAskForValueTextSettingData = (EventAskForValueTextSettingData)Delegate.Combine(this.EventForAskForValueTextSettingData, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EventForAskForValueTextSettingData = (EventAskForValueTextSettingData)Delegate.Remove(this.EventForAskForValueTextSettingData, value);
            }
        }

        /// <summary>
        /// Also acts only for a CValueTextImgSettings sender. Unlike the updated event, it passes
        /// the settings object itself as the second argument, then stores it in comFunc's
        /// TriggaUppdateringAvValueTextSettingData.
        /// </summary>
        public virtual void OnAskForValueTextSettingData(object sender, EventArgs e)
        {
            try
            {
                if (sender is CValueTextImgSettings)
                {
                    if (this.EventForAskForValueTextSettingData != null)
                    {
                        this.EventForAskForValueTextSettingData(null, sender, e);
                    }
                    this.WB.SaveConnectionStatusToFile("OnValueTextSettingUpdated");
                    if (this.comFunc != null)
                    {
                        this.comFunc.TriggaUppdateringAvValueTextSettingData = sender as CValueTextImgSettings;
                    }
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("WB.OnValueTextSettingUpdated", exception.Message);
            }
        }

        public event EventChargerConnected ChargerConnected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EventForChargerConnected = (EventChargerConnected)Delegate.Combine(this.EventForChargerConnected, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EventForChargerConnected = (EventChargerConnected)Delegate.Remove(this.EventForChargerConnected, value);
            }
        }

        /// <summary>
        /// The flag is set before the event is raised, so handlers already see true. It stays set
        /// even if a handler throws, since that exception is caught and reported.
        /// </summary>
        public virtual void OnChargerConnected(object sender, EventArgs e)
        {
            try
            {
                this.isChargerConnected = true;
                if (this.EventForChargerConnected != null)
                {
                    this.EventForChargerConnected(this, e);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("WB.OnChargerConnected", exception.Message);
            }
        }

        public event EventChargerDisconnected ChargerDisconnected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.EventForChargerDisconnected = (EventChargerDisconnected)Delegate.Combine(this.EventForChargerDisconnected, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.EventForChargerDisconnected = (EventChargerDisconnected)Delegate.Remove(this.EventForChargerDisconnected, value);
            }
        }

        /// <summary>
        /// The flag is cleared before handlers run and stays false if a handler throws.
        /// </summary>
        public virtual void OnChargerDisconnected(object sender, EventArgs e)
        {
            try
            {
                this.isChargerConnected = false;
                if (this.EventForChargerDisconnected != null)
                {
                    this.EventForChargerDisconnected(this, e);
                }
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("WB.OnChargerDisconnected", exception.Message);
            }
        }

        /// <summary>
        /// Appends one timestamped "Main" entry to Main_Alive.xml, next to the assembly's first
        /// module. It works only on the thread named "Main"; on any other thread it shows a message
        /// box and returns. All file errors are swallowed.
        /// </summary>
        public void WriteAliveToFile(string method, string error)
        {
            if (Thread.CurrentThread.Name != "Main")
            {
                MessageBox.Show("Error in thread \n ComThread-WriteAliveToFile \n" + Thread.CurrentThread.Name + "\nmethod:" + method + "\nerror" + error);
                return;
            }
            try
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\Main_Alive.xml";
                XmlDocument doc = new XmlDocument();
                try
                {
                    // A file that exists but cannot be parsed is deleted, so the next step
                    // recreates it with an empty root element.
                    if (this.WB.FileExists(path))
                    {
                        doc.Load(path);
                    }
                }
                catch
                {
                    File.Delete(path);
                }
                // A new file gets just a root element, so the reload below always finds a document
                // element to append to.
                if (!this.WB.FileExists(path))
                {
                    try
                    {
                        XmlTextWriter writer = new XmlTextWriter(path, null);
                        writer.WriteStartDocument();
                        writer.WriteStartElement("root");
                        writer.WriteEndDocument();
                        writer.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                doc.Load(path);
                XmlNode node = doc.DocumentElement;
                try
                {
                    XmlNodeList list = doc.GetElementsByTagName("root");
                    // Keeps the log bounded. Example: at 201 children, four are removed, leaving
                    // 197, and one is appended to reach 198, so the file never holds more than 201
                    // entries.
                    if ((list[0] != null) && (list[0].ChildNodes.Count > 200))
                    {
                        if (list[0].ChildNodes[0] != null)
                        {
                            // Each removal shifts the remaining indices down. The four removals
                            // therefore take the original 1st, 3rd, 5th and 7th entries, not the
                            // first four.
                            node.RemoveChild(list[0].ChildNodes[0]);
                        }
                        if (list[0].ChildNodes[1] != null)
                        {
                            node.RemoveChild(list[0].ChildNodes[1]);
                        }
                        if (list[0].ChildNodes[2] != null)
                        {
                            node.RemoveChild(list[0].ChildNodes[2]);
                        }
                        if (list[0].ChildNodes[3] != null)
                        {
                            node.RemoveChild(list[0].ChildNodes[3]);
                        }
                    }
                }
                catch (Exception)
                {
                }
                if (doc != null)
                {
                    try
                    {
                        XmlElement newElem = doc.CreateElement("Main");
                        // Entry text is the local time in the current culture's format, then the
                        // method and error, separated by tabs.
                        newElem.InnerText = DateTime.Now.ToString() + "\t" + method + "\t" + error;
                        node.AppendChild(newElem);
                    }
                    catch (Exception)
                    {
                    }
                }
                doc.Save(path);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Created in the constructor with the same whiteboard. Start uses it only when PortName is
        /// "CAN1"; Stop always stops it.
        /// </summary>
        public CANCOM_wrapper CALNORIA_CAN;
    }
}
