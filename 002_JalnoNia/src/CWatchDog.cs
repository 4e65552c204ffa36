/*
 * Runs a background thread that watches three heartbeats: the GUI, the COM thread and incoming
 * data. Each heartbeat is a stopwatch that the other side restarts through GUI_IS_ALIVE,
 * COM_IS_ALIVE or Indata_IS_ALIVE. While the COM status is not offline, the thread reads each
 * clock about every 130 ms and compares the elapsed time with fixed limits. Short delays only flip
 * a timed-out flag. An indata gap moves the status between online and timeout through the timeout
 * form, and a long silence stops communication. startWatchDog begins the watching and stopWatchDog
 * ends it.
 */
using System;
using System.Threading;

namespace JalnoNia
{
    /// <summary>
    /// Summary description for CWatchDog.
    /// </summary>

    public class CWatchDog
    {
        private const bool verbose = false;
        private const int INDATA_TIMEOUT_TIME_IN_MS = 1500; // via com 2 * 750ms
        /// <summary>
        /// At or beyond this silence the indata check stops communication instead of only reporting
        /// a timeout.
        /// </summary>
        private const int INDATA_LONG_TIMEOUT_TIME_IN_MS = 12000; // via com

        private WhiteBoard WB;
        /// <summary>
        /// Loop condition of the watchdog thread, written from the caller's thread by stopWatchDog
        /// and by the watchdog thread itself when it fails.
        /// </summary>
        private bool WatchDogRunning;

        private StopWatch GUI_Clock;
        /// <summary>
        /// Set once the GUI gap passes 1500 ms and cleared only when a later reading is under 501
        /// ms, so the slow and OK-again notices go out once per episode.
        /// </summary>
        private bool GUI_is_TimedOut;

        private StopWatch COM_Clock;
        /// <summary>
        /// Same pattern for the COM clock: set above 1000 ms, cleared below 1001 ms, and both
        /// changes happen only while online.
        /// </summary>
        private bool COM_is_TimedOut;

        private StopWatch Indata_Clock;
        private bool Indata_is_TimedOut;

        /// <summary>
        /// Built once here and reused, so each restart of the watchdog runs WatchDogCode on a fresh
        /// thread.
        /// </summary>
        private System.Threading.ThreadStart WatchDogDelegate;
        private System.Threading.Thread WatchDogThread;

        // Used as synchronization wait
        private object lockThis = new object();
        private object lockWatchdogXML = new object();

        //  *****************************************************************************************************
        //  constructor
        //  *****************************************************************************************************

        public CWatchDog(WhiteBoard whiteboard)
        {
            WB = whiteboard;

            GUI_Clock = new StopWatch("GUI_CLOCK");
            COM_Clock = new StopWatch("COM_CLOCK");
            Indata_Clock = new StopWatch("INDATA_CLOCK");

            WatchDogDelegate = new System.Threading.ThreadStart(WatchDogCode);
        }

        //  *****************************************************************************************************
        //  Start and stop - WatchDog
        //  *****************************************************************************************************
        public void startWatchDog()
        {
            try
            {
                // Ends any earlier watchdog thread before a new one is created.
                stopWatchDog();

                WatchDogThread = null;
                WatchDogThread = new System.Threading.Thread(WatchDogDelegate);
                WatchDogThread.Name = "WatchDogThread";
                // Set before Start so the new thread's loop sees true on its first test.
                WatchDogRunning  = true;
                
                // Above-normal priority helps the checks keep their timing when other threads are
                // busy.
                WatchDogThread.Priority = System.Threading.ThreadPriority.AboveNormal;
                
                // As a background thread it does not keep the process alive after the foreground
                // threads exit.
                WatchDogThread.IsBackground = true;
                WatchDogThread.Start();
                System.Threading.Thread.Sleep(10);
            }
            catch (Exception exp)
            {
                NotifyAboutError("ERROR -->COM.WatchDogStart: ", exp.Message);
            }
        }

        public void stopWatchDog()
        {
            // Cleared before the abort, so the loop still ends at its next check if Abort throws.
            WatchDogRunning = false;

            try
            {
                if (WatchDogThread != null)
                    WatchDogThread.Abort();
            }
            catch (Exception)
            {
                // On a failed abort the flag is cleared again and the abort retried once; an
                // exception from this second attempt reaches the caller.
                WatchDogRunning = false;
                if (WatchDogThread != null)
                    WatchDogThread.Abort();
            }
        }

        //  *****************************************************************************************************
        //  WatchDog code
        //  *****************************************************************************************************
        private void WatchDogCode()
        {
            // A ThreadAbortException from stopWatchDog also lands in the catch below, as does any
            // other failure, and the thread then ends.
            try
            {

                GUI_Clock.Start();
                COM_Clock.Start();
                Indata_Clock.Start();

                // One pass sleeps about 130 ms plus the time of the checks. While offline the loop
                // only waits 500 ms, so no clock is judged and nothing is stopped.
                while (WatchDogRunning)
                {
                    if (WB.COM.ComStatus != E_ComStatus.E_Offline)
                    {
                        WatchdogCheckGUIThread();
                        // The flag is re-tested before each sleep, so a stop request during a pass
                        // does not wait out the remaining sleeps.
                        if (WatchDogRunning)
                            System.Threading.Thread.Sleep(10);

                        WatchdogCheckCOMThread();
                        if (WatchDogRunning)
                            System.Threading.Thread.Sleep(10);

                        WatchdogCheckForIndata();
                        if (WatchDogRunning)
                            System.Threading.Thread.Sleep(10);

                        if (WatchDogRunning)
                            System.Threading.Thread.Sleep(100);
                    }
                    else
                        System.Threading.Thread.Sleep(500);
                    
                }
            }
            catch (Exception exp)
            {
                // Records that the loop has ended; watching resumes only through another
                // startWatchDog.
                WatchDogRunning = false;
                NotifyAboutError("ERROR -->COM.WatchDogERROR: ", exp.Message);
            }
        }
        //  *****************************************************************************************************
        //  Check the GUI Thread
        //  *****************************************************************************************************
        private void WatchdogCheckGUIThread()
        {
            long ms = 0;

            try
            {
                // Milliseconds since the last GUI_IS_ALIVE call.
                ms = GUI_Clock.getMS();
                
                // Between 501 and 1500 ms no branch fires and the flag keeps its previous state,
                // so a reading hovering near one limit does not toggle it back and forth.
                if (ms < 501)
                {
                    // GUI OK
                    if (GUI_is_TimedOut)
                    {
                        // GUI OK again
                        NotifyAboutError("GUI OK AGAIN " + ms.ToString(), "");
                        GUI_is_TimedOut = false;
                    }
                }

                // Example: a first reading of 1700 sends the too-slow notice and sets the flag. A
                // following 1830 only keeps the flag set, and a later 300 sends OK-again and
                // clears it.
                if (ms > 1500 && ms < 2000)
                {
                    // GUI is Too slow
                    if (!GUI_is_TimedOut)
                    {
                        NotifyAboutError("GUI TO SLOW " + ms.ToString(), "");
                    }
                    
                    GUI_is_TimedOut = true;
                }

                // Unlike the band above, this notice repeats on every pass, about every 130 ms,
                // but only while online.
                if (ms > 2000 && ms < 5000 && WB.COM.ComStatus == E_ComStatus.E_Online)
                {
                    // GUI is much Too slow
                    NotifyAboutError("GUI MUCH TO SLOW " + ms.ToString(),"");
                    GUI_is_TimedOut = true;
                }
                
                // No status test here beyond the loop's offline check, and nothing here restarts
                // the GUI clock. The stop is therefore issued on each pass while the GUI stays
                // silent for 5 s or more and the status isn't offline.
                if (ms >= 5000) 
                {
                    // GUI NOT ACTIVE --> STOP COM!
                    E_ComStatus StoredComStatus = WB.COM.ComStatus;
                    // The status is read before StopCom, so the notices on both sides of the call
                    // show the state before the stop.
                    NotifyAboutError("GUI TO SLOW-->STOP COM " + ms.ToString(), "    " + StoredComStatus.ToString());

                    WB.COM.comFunc.StopCom();     // com Stopp!

                    NotifyAboutError("GUI TO SLOW-->STOP COM " + ms.ToString(), "    " + StoredComStatus.ToString());
                    
                }
            }
            catch (Exception exp)
            {
                NotifyAboutError("ComThread.AskForSettingsData", exp.Message);
            }
        }

        //  *****************************************************************************************************
        //  Check the COM Thread
        //  *****************************************************************************************************
        private void WatchdogCheckCOMThread()
        {
            long ms = 0;

            try
            {
                ms = COM_Clock.getMS();
                
                // Recovery is reported only while online. In any other state the flag stays set
                // until a later online reading under 1001 ms.
                if (ms < 1001 && COM_is_TimedOut && WB.COM.ComStatus == E_ComStatus.E_Online)
                {
                    COM_is_TimedOut = false;
                    NotifyAboutError("COM OK AGAIN " + ms.ToString(), "");
                }

                // Between 11001 and 12000 ms nothing changes. Any status other than online also
                // leaves the flag alone.
                if ((ms > 1000) && (ms < 11001) && (WB.COM.ComStatus == E_ComStatus.E_Online))
                {
                    if (!COM_is_TimedOut)
                    {
                        NotifyAboutError("COM TO SLOW " + ms.ToString(), "");
                    }
                    COM_is_TimedOut = true;
                }

                // Any non-offline status counts here: 12500 ms while connecting or timed out still
                // stops COM.
                if (ms > 12000 && WB.COM.ComStatus != E_ComStatus.E_Offline)
                {
                    // COM NOT ACTIVE --> STOP COM!
                    E_ComStatus StoredComStatus = WB.COM.ComStatus;
                    NotifyAboutError("COM TO SLOW--> STOP " + ms.ToString(), "    " + StoredComStatus.ToString());

                    WB.COM.comFunc.StopCom();     // com Stopp!

                    NotifyAboutError("COM TO SLOW--> STOP " + ms.ToString(), "    " + StoredComStatus.ToString());
                    
                }
            }
            catch (Exception exp)
            {
                NotifyAboutError("ComThread.WatchdogCheckCOMThread", exp.Message);
            }
        }


        //  *****************************************************************************************************
        //  watch the indata clock
        //  *****************************************************************************************************
        private void WatchdogCheckForIndata()
        {
            long ms = 0;
            // Starts as offline and takes the real status only in a branch that acts, for the
            // notice text.
            E_ComStatus StoredComStatus = E_ComStatus.E_Offline;
            
            try
            {
                ms = Indata_Clock.getMS();
                
                // Example: 800 ms while connecting reports online, and 3000 ms while online
                // reports timeout. 3000 ms while connecting changes nothing, because each
                // transition needs the matching current status.
                if (ms < INDATA_TIMEOUT_TIME_IN_MS)
                {
                    if (WB.COM.ComStatus == E_ComStatus.E_Connecting || WB.COM.ComStatus == E_ComStatus.E_Timeout)
                    {
                        StoredComStatus = WB.COM.ComStatus;
                        // The new status is passed to the timeout form rather than set on WB.COM
                        // here.
                        TiggEventInMainThread( E_ComStatus.E_Online);
                        NotifyAboutError("tidIndata --> Online" + ms.ToString(), "   " + StoredComStatus.ToString());

                    }
                }
                else if (ms >= INDATA_TIMEOUT_TIME_IN_MS  && ms < INDATA_LONG_TIMEOUT_TIME_IN_MS)
                {
                    if (WB.COM.ComStatus == E_ComStatus.E_Online)
                    {
                        StoredComStatus = WB.COM.ComStatus;
                        TiggEventInMainThread( E_ComStatus.E_Timeout);
                        NotifyAboutError("tidIndata --> TimeOut" + ms.ToString(), "   " + StoredComStatus.ToString());

                    }
                }
                else if (ms >= INDATA_LONG_TIMEOUT_TIME_IN_MS)
                {
                    // Unlike the two bands above, this one acts regardless of status, on each pass
                    // while the gap stays at 12000 ms or more.
                    StoredComStatus = WB.COM.ComStatus;
                    NotifyAboutError("tidIndata >= INDATA_LONG_TIMEOUT_TIME_IN_MS" + ms.ToString(), "   " + StoredComStatus.ToString());
                    
                    // Each stopper is null-checked so either link may be absent. The main form is
                    // told to stop COM in every case.
                    if (WB.COM.comFunc != null)
                        WB.COM.comFunc.StopCom();     // com Stopp!

                    if (WB.COM.CALNORIA_CAN != null)
                        WB.COM.CALNORIA_CAN.Stop();

                    WB.GrundForm.handleMessageFromWatchDog(EWatchDogMessage.E_StopCom);
                    NotifyAboutError("tidIndata >= INDATA_LONG_TIMEOUT_TIME_IN_MS" + ms.ToString(), "   " + StoredComStatus.ToString());
                    
                }
             }
            catch (Exception exp)
            {
                NotifyAboutError("ComThread.WatchdogCheckForIndata", exp.Message);
            }
        }


        //  *****************************************************************************************************
        //  Timer
        //  *****************************************************************************************************
        public void GUI_IS_ALIVE()
        {
            // Restarting this clock is the GUI heartbeat. If 5 s pass without this call, the
            // watchdog stops COM.
            GUI_Clock.Restart();
        }
        //  *****************************************************************************************************

        //  *****************************************************************************************************
        public void COM_IS_ALIVE()
        {
            // COM heartbeat. More than 12 s without it stops COM unless the status is offline.
            COM_Clock.Restart();
        }
        //  *****************************************************************************************************

        //  *****************************************************************************************************
        public void Indata_IS_ALIVE()
        {
            // Incoming-data heartbeat; the gap since this call decides online, timeout or stop in
            // WatchdogCheckForIndata.
            Indata_Clock.Restart();
        }
       
        //  *****************************************************************************************************
        //  
        //  *****************************************************************************************************
        private void TiggEventInMainThread(E_ComStatus Event)
        {
            try
            {
                NotifyAboutError("TiggEventInMainThread", "   " + Event.ToString());
                
                // Runs on the watchdog thread, so whatever the form does with the status happens
                // on this thread unless that method passes it on.
                WB.TimeoutForm.CatchTimeoutFromWatchDogThread(Event);
                
                NotifyAboutError("TiggEventInMainThread DONE", "   " + Event.ToString());
            }
            catch (Exception exp)
            {
                NotifyAboutError("ComThread.AskForSettingsData", exp.Message);
            }
        }

        //
        // Making notification.
        //
        public void NotifyAboutError(String method, String error)
        {
        }

        public void WriteAliveToFile(String method, String error)
        {
        }
                    
    }
}
