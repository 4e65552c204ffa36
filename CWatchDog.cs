/*
 * Runs a background thread that, while WB.COM.ComStatus is not E_Offline, reads three clocks about
 * every 130 ms and reacts when one has not been restarted for too long. Other code restarts the
 * clocks through GUI_IS_ALIVE, COM_IS_ALIVE and Indata_IS_ALIVE. The GUI and COM checks keep a
 * timed-out flag and call StopCom past their limits. The input-data check moves the status between
 * Online and Timeout through TimeoutForm, and it stops communication at 12000 ms. Checking begins
 * with startWatchDog, and the shared WatchDogRunning flag ends the loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;


namespace JalnoNia
{
    public class CWatchDog   
    {
        private const bool verbose = false;

        /// <summary>
        /// Input-data bands for WatchdogCheckForIndata: below 1500 ms a Connecting or Timeout
        /// status is switched to Online, and from 1500 to under 12000 an Online status is switched
        /// to Timeout. At 12000 or more, communication is stopped.
        /// </summary>
        private const int INDATA_TIMEOUT_TIME_IN_MS = 1500; //time to wait for valid data from CalnoRia or the PC
        private const int INDATA_LONG_TIMEOUT_TIME_IN_MS = 12000; //time to wait for valid data from CalnoRia or the PC

        private WhiteBoard WB;

        /// <summary>
        /// Written by startWatchDog and stopWatchDog on the calling thread and read by the loop on
        /// the watchdog thread. The loop tests it before each sleep, so a stop takes effect within
        /// one short pause.
        /// </summary>
        private bool WatchDogRunning;

        private StopWatch GUI_Clock;
        /// <summary>
        /// Each timed-out flag is set when its clock passes the slow limit and cleared, with a
        /// recovery message, once the reading is low again.
        /// </summary>
        private bool GUI_is_TimedOut;

        private StopWatch COM_Clock;
        private bool COM_is_TimedOut;

        private StopWatch Indata_Clock;
        private bool Indata_is_TimedOut;

        private System.Threading.ThreadStart WatchDogDelegate;
        private System.Threading.Thread WatchDogThread;

        private Object lockThis = new Object();
        private Object lockWatchdogXML = new Object();

        public CWatchDog(WhiteBoard whiteboard)
        {
            this.WB = whiteboard;
            GUI_Clock = new StopWatch("GUI_CLOCK");
            COM_Clock = new StopWatch("COM_CLOCK");
            Indata_Clock = new StopWatch("INDATA_CLOCK");

            WatchDogDelegate = new System.Threading.ThreadStart(this.WatchDogCode);
        }

        public void startWatchDog()
        {
            try
            {
                // Stops any earlier thread first so only one loop runs.
                stopWatchDog();

                WatchDogThread = null;
                WatchDogThread = new System.Threading.Thread(this.WatchDogDelegate);
                WatchDogThread.Name = "WatchDogThread";

                WatchDogRunning = true;
                // Above-normal priority gives the checks precedence over normal-priority threads,
                // and as a background thread it does not keep the process alive.
                WatchDogThread.Priority = ThreadPriority.AboveNormal;
                WatchDogThread.IsBackground = true;

                WatchDogThread.Start();
                Thread.Sleep(10);
            }
            catch (System.Exception e)
            {                    
                NotifyAboutError("ERROR -->COM.WatchDogStart: ", e.Message);
            }
        }

        public void stopWatchDog()
        {
            WatchDogRunning = false;
            try
            {
                // Abort raises ThreadAbortException inside WatchDogCode, whose catch block clears
                // WatchDogRunning; the runtime re-raises the exception at the end of that block.
                if (WatchDogThread != null) WatchDogThread.Abort();
            }
            catch (Exception)
            {
                WatchDogRunning = false;
                if (WatchDogThread != null) WatchDogThread.Abort();
            }
        }

        //Thread method
        private void WatchDogCode()
        {                                       
            try
            {

                // All three clocks start together with the thread, so the first readings count
                // from the thread start until each heartbeat arrives.
                GUI_Clock.Start();
                COM_Clock.Start();
                Indata_Clock.Start();
				
                while (WatchDogRunning)
                {                                       
                    //COM in alive state
                    if (WB.COM.ComStatus != E_ComStatus.E_Offline)
                    {                                                                        
                        //Check GUI
                        WatchdogCheckGUIThread();
                        // Each pause is skipped once WatchDogRunning is false; a full pass sleeps
                        // 130 ms plus check time, and 500 ms while offline.
                        if (WatchDogRunning) Thread.Sleep(10);


                        //Check COM thread health
                        WatchdogCheckCOMThread();
                        if (WatchDogRunning) Thread.Sleep(10);

                        //Check state of comunication        
                        WatchdogCheckForIndata();
                        if (WatchDogRunning) Thread.Sleep(10);
                        if (WatchDogRunning) Thread.Sleep(100);
                    }
                    else
                        Thread.Sleep(500);
                }                               
            }
            catch (Exception e)
            {
                WatchDogRunning = false;
                NotifyAboutError("ERROR -->COM.WatchDogERROR: ", e.Message);
            }

    }//method

        private void WatchdogCheckGUIThread()
        {
            long milliseconds_elapsed = 0;
            try
            {
                milliseconds_elapsed = GUI_Clock.getMS();
                // GUI bands: under 501 ms clears the flag, 1501 to 1999 sets it with one message,
                // and 2001 to 4999 while Online sets it and reports on every pass. Readings from
                // 501 to 1500 leave the flag as it is, so 1800 followed by 300 reports slow, then
                // OK again.
                if ((milliseconds_elapsed < 501) && GUI_is_TimedOut)
                {
                    NotifyAboutError("GUI OK AGAIN " + milliseconds_elapsed.ToString(), "");
                    GUI_is_TimedOut = false;
                }

                if ((milliseconds_elapsed > 1500) && (milliseconds_elapsed < 2000))
                {
                    if (!GUI_is_TimedOut) NotifyAboutError("GUI TO SLOW " + milliseconds_elapsed.ToString(), "");
                    GUI_is_TimedOut = true;
                }

                if ((milliseconds_elapsed > 2000) && (milliseconds_elapsed < 5000) && (WB.COM.ComStatus == E_ComStatus.E_Online))
                {
                    NotifyAboutError("GUI MUCH TO SLOW " + milliseconds_elapsed.ToString(), "");

                    GUI_is_TimedOut = true;
                }

                // This band has no upper limit and no flag test. StopCom is called on every pass
                // until the clock is restarted or the status turns E_Offline and the loop stops
                // running the checks.
                if (milliseconds_elapsed >= 5000)
                {
                    E_ComStatus oldState = WB.COM.ComStatus;
                    NotifyAboutError("GUI TO SLOW-->STOP COM " + milliseconds_elapsed.ToString(), "    " + oldState.ToString());
                    WB.COM.comFunc.StopCom();
                    NotifyAboutError("GUI TO SLOW-->STOP COM " + milliseconds_elapsed.ToString(), "    " + oldState.ToString());
                }
            }
            catch (Exception e1)
            {
                NotifyAboutError("ComThread.AskForSettingsData", e1.Message);
            }//catch
        }

        private void WatchdogCheckCOMThread()
        {
            long milliseconds_elapsed = 0;
            try
            {
                milliseconds_elapsed = COM_Clock.getMS();
                // COM bands: under 1001 ms clears the flag only while Online, and 1001 to 11000
                // while Online sets it. Above 12000, while not Offline, StopCom is called; 11001
                // to 12000 changes nothing.
                if ((milliseconds_elapsed < 1001) && COM_is_TimedOut && (WB.COM.ComStatus == E_ComStatus.E_Online))
                {
                    COM_is_TimedOut = false;
                    NotifyAboutError("COM OK AGAIN " + milliseconds_elapsed.ToString(), "");
                }

                if ((milliseconds_elapsed > 1000) && (milliseconds_elapsed < 11001) && (WB.COM.ComStatus == E_ComStatus.E_Online))
                {
                    if (!COM_is_TimedOut) NotifyAboutError("COM TO SLOW " + milliseconds_elapsed.ToString(), "");
                    COM_is_TimedOut = true;
                }

                if ((milliseconds_elapsed > 12000) && (WB.COM.ComStatus != E_ComStatus.E_Offline))
                {
                    E_ComStatus oldState = WB.COM.ComStatus;
                    NotifyAboutError("COM TO SLOW--> STOP " + milliseconds_elapsed.ToString(), "    " + oldState.ToString());
                    WB.COM.comFunc.StopCom();
                    NotifyAboutError("COM TO SLOW--> STOP " + milliseconds_elapsed.ToString(), "    " + oldState.ToString());
                }
            }
            catch (Exception e1)
            {
                NotifyAboutError("ComThread.WatchdogCheckCOMThread", e1.Message);
            }//catch
        }

        private void WatchdogCheckForIndata()
        {
            long milliseconds_elapsed = 0;
            try
            {
                milliseconds_elapsed = Indata_Clock.getMS();
                if (milliseconds_elapsed < INDATA_TIMEOUT_TIME_IN_MS)
                {
                    if ((WB.COM.ComStatus == E_ComStatus.E_Connecting) || (WB.COM.ComStatus == E_ComStatus.E_Timeout))
                    {
                        E_ComStatus oldState = WB.COM.ComStatus;

                        // Only Connecting or Timeout move to Online, so an Online status triggers
                        // nothing on later passes.
                        TiggEventInMainThread(E_ComStatus.E_Online);
                        NotifyAboutError("tidIndata --> Online" + milliseconds_elapsed.ToString(), "   " + oldState.ToString());
                    }
                }
                else if (milliseconds_elapsed >= INDATA_TIMEOUT_TIME_IN_MS && milliseconds_elapsed < INDATA_LONG_TIMEOUT_TIME_IN_MS)
                {
                    if ((WB.COM.ComStatus == E_ComStatus.E_Online))
                    {
                        E_ComStatus oldState = WB.COM.ComStatus;

                        TiggEventInMainThread(E_ComStatus.E_Timeout);
                        NotifyAboutError("tidIndata --> TimeOut" + milliseconds_elapsed.ToString(), "   " + oldState.ToString());
                    }
                }
                else if (milliseconds_elapsed >= INDATA_LONG_TIMEOUT_TIME_IN_MS)
                {
                    E_ComStatus oldState = WB.COM.ComStatus;
                    NotifyAboutError("tidIndata >= INDATA_LONG_TIMEOUT_TIME_IN_MS" + milliseconds_elapsed.ToString(), "   " + oldState.ToString());

                    // Each part is stopped only if present, then GrundForm gets E_StopCom. While
                    // the reading stays at 12000 or more and the status is not E_Offline, this
                    // repeats on every pass.
                    if (WB.COM.comFunc != null) WB.COM.comFunc.StopCom();

                    if (WB.COM.CALNORIA_CAN != null)
                        WB.COM.CALNORIA_CAN.Stop();

                    WB.GrundForm.handleMessageFromWatchDog(EWatchDogMessage.E_StopCom);

                    NotifyAboutError("tidIndata >= INDATA_LONG_TIMEOUT_TIME_IN_MS" + milliseconds_elapsed.ToString(), "   " + oldState.ToString());
                }
            }
            catch (Exception e1)
            {
                NotifyAboutError("ComThread.WatchdogCheckForIndata", e1.Message);
            }//catch
        }                     


        //WatchDog -> Calls these methods           
        public void GUI_IS_ALIVE()
        {
            // Restarts the clock read by WatchdogCheckGUIThread, so its next readings count from
            // this call.
            GUI_Clock.Restart();
        }

        public void COM_IS_ALIVE()
        {
            // Restarts the clock read by WatchdogCheckCOMThread.
            COM_Clock.Restart();
        }


        public void Indata_IS_ALIVE()
        {
            // Restarts the clock read by WatchdogCheckForIndata, which keeps the status out of the
            // Timeout and stop bands.
            Indata_Clock.Restart();
        }
       
        //Interflace to trig event in main thread (GUI-thread              
        private void TiggEventInMainThread(E_ComStatus Event)
        {
            try
            {
                NotifyAboutError("TiggEventInMainThread", "   " + Event.ToString());
                // The call is made directly on the watchdog thread.
                WB.TimeoutForm.CatchTimeoutFromWatchDogThread(Event);
                NotifyAboutError("TiggEventInMainThread DONE", "   " + Event.ToString());
            }
            catch (Exception e1)
            {
                NotifyAboutError("ComThread.AskForSettingsData", e1.Message);
            }//catch
        }


        public void NotifyAboutError(string method, string error)
        {
        }

        public void WriteAliveToFile(string method, string error)
        {
        }        
    }//class
}
