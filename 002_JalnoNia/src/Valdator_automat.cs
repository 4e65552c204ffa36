using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using XMLSupport;
using JalnoNia;

namespace JalnoNia
{
    /// <summary>
    /// Klass för hantering av förenklad logik och CAN-kommunikation för CalnoRia-PDA modifierad för Valdator (pga automatlogik).
    /// </summary>
    public class CValdatorAutomatik
    {
        #region Variabler
        // Aktuell status för sekvensen
        enum Redskap_t { TANKVAGN, RAMP, SVARTJORDSMYLLARE, SKIVMYLLARE, RAMP_XL};
        /// <summary>
        /// STOPPED means no sequence is active; each running value, together with Redskap_t,
        /// selects which step method SequenceStepper calls. RUNNING_IN_SHORT is only started by a
        /// short press of the in-button on the two myllare implements.
        /// </summary>
        enum SequenceStatus_t { STOPPED, RUNNING_IN, RUNNING_IN_SHORT, RUNNING_OUT };

        #region kommunikationstabellvariabler
        //Knapptryckningar  table 1
        //Timeouts  table 2
        //Väntetider  table 3
        //Logiska flaggor  table 4
        //Lokala values table 19

        //Valt redskap   table 21
        const byte BUTTON_AUTO_IN =    24;
        /// <summary>
        /// Button codes compared against the value read from out-data table 1 index 1 in
        /// WB_InChanged; one code is read per event, so in, out and off cannot match in the same
        /// pass.
        /// </summary>
        const byte BUTTON_AUTO_OUT =   23;
        const byte BUTTON_AUTO_OFF =   20;

        /// <summary>
        /// Used both for the in-button on the myllare implements and for the out-button on RAMP and
        /// RAMP_XL.
        /// </summary>
        const int LONG_CLICK = 2000; //Antal ms som man måste hålla in start-knappen för att få snabbkörning.
        #endregion
        /// <summary>
        /// Debounce time for the top-position input: it must read 1 without a break this long
        /// before TopplägesTimer_Tick treats the top position as reached.
        /// </summary>
        private const int TOPPLÄGE_FILTERTID_MS = 2000;
        /// <summary>
        /// Cached implement choice, refreshed from getRedskapsval on every input event, every
        /// top-position tick and every stepper call, so the stepper follows the current selection
        /// rather than the one at sequence start.
        /// </summary>
        Redskap_t Redskap;
        private SequenceStatus_t SequenceStatus;
        /// <summary>
        /// Edge memory for the top-position input: set true as soon as the input first reads 1, so
        /// the filter timer is armed once per rising edge; cleared as soon as it reads 0.
        /// </summary>
        private bool toppläge;
        /// <summary>
        /// True while the in-button is held on a myllare implement and no long click has fired yet.
        /// The release branch of WB_InChanged uses it to detect a short press, and
        /// LongClickTimer_Tick clears it so a long press is not followed by a short run on release.
        /// </summary>
        private bool startButtonPressed;
        WhiteBoard WB;
        /// <summary>
        /// Step timer: each step that should advance after a delay starts it, and its tick stops
        /// it, increments SequenceStep and runs the stepper again.
        /// </summary>
        CTimeoutTimer SequenceTimer;
        /// <summary>
        /// Filter timer for the top-position input, armed and cancelled in WB_InChanged.
        /// </summary>
        CTimeoutTimer TopplägesTimer;
        /// <summary>
        /// Measures how long the in-button is held for SVARTJORDSMYLLARE and SKIVMYLLARE.
        /// </summary>
        CTimeoutTimer LongClickTimer;
        /// <summary>
        /// Ends the pulse on the distributor toggle outputs 1000 ms after the latest toggle
        /// activation.
        /// </summary>
        CTimeoutTimer FördelareTimeout;
        /// <summary>
        /// Measures how long the out-button is held for RAMP and RAMP_XL.
        /// </summary>
        CTimeoutTimer LongClickAutoUtTimer;
        /// <summary>
        /// Current step of the running sequence, shown on table 5 index 2. Step methods branch on
        /// it with separate if blocks, so a step that changes it falls through into the next block
        /// in the same call.
        /// </summary>
        private int SequenceStep;

        #endregion


        #region Publika metoder

        /// <summary>
        /// Konstruktorn för automatsekvenseraren
        /// </summary>
        public CValdatorAutomatik()
        {
            // All inputs and outputs of this class go through this one WhiteBoard instance.
            WB = WhiteBoard.GetInstance();
            SequenceStep = 0;
            SequenceStatus = SequenceStatus_t.STOPPED;
            Redskap = Redskap_t.TANKVAGN;
            // Calls setAktivaUt for tables 5 and 6, the two tables that every output setter in
            // this class writes into.
            WB.setAktivaUt(5, true);
            WB.setAktivaUt(6, true);
            // All five timers get the same constructor argument; they differ only in the handler
            // wired to Timeout and the duration passed to Start.
            SequenceTimer = new CTimeoutTimer(50);
            SequenceTimer.Timeout += new CTimeoutTimer.TimeoutHandler(SequenceTimer_Tick);
            TopplägesTimer = new CTimeoutTimer(50);
            TopplägesTimer.Timeout += new CTimeoutTimer.TimeoutHandler(TopplägesTimer_Tick);
            LongClickTimer = new CTimeoutTimer(50);
            LongClickTimer.Timeout += new CTimeoutTimer.TimeoutHandler(LongClickTimer_Tick);
            LongClickAutoUtTimer = new CTimeoutTimer(50);
            LongClickAutoUtTimer.Timeout += new CTimeoutTimer.TimeoutHandler(LongClickAutoUtTimer_Tick);
            FördelareTimeout = new CTimeoutTimer(50);
            FördelareTimeout.Timeout += new CTimeoutTimer.TimeoutHandler(FördelareTimeout_Tick);

            // From here on the class is driven by this subscription and the five timer ticks; the
            // only other entry points are the public STOP and output setters.
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
        }

        /// <summary>
        /// Runs when the out-button has been held LONG_CLICK ms on RAMP or RAMP_XL; WB_InChanged
        /// stops this timer on release, so a shorter press never reaches here.
        /// </summary>
        private void LongClickAutoUtTimer_Tick(object sender, EventArgs e)
        {
            LongClickTimer.Stop();
            // Only a stopped controller starts the out-sequence, so holding the button while
            // another sequence runs does nothing.
            if (SequenceStatus == SequenceStatus_t.STOPPED)
            {
                RUN(SequenceStatus_t.RUNNING_OUT);
            }
        }

        /// <summary>
        /// Runs when the in-button has been held LONG_CLICK ms on a myllare implement.
        /// </summary>
        private void LongClickTimer_Tick(object sender, EventArgs e)
        {
            LongClickTimer.Stop();
            // If the button was released in the meantime, the release branch of WB_InChanged has
            // already cleared the flag and started the short sequence.
            if (startButtonPressed)
            {
                // Clearing the flag first keeps the later release event from also starting
                // RUNNING_IN_SHORT.
                startButtonPressed = false;
                // An in-sequence already running in either mode is kept; any other state,
                // including RUNNING_OUT, is stopped and replaced. Example: holding 2500 ms while
                // stopped gives RUNNING_IN at 2000 ms, and the release at 2500 ms then does
                // nothing.
                if (SequenceStatus != SequenceStatus_t.RUNNING_IN && SequenceStatus != SequenceStatus_t.RUNNING_IN_SHORT)
                {
                    STOP();
                    RUN(SequenceStatus_t.RUNNING_IN);
                }
            }
        }
            /// <summary>
            /// Ends whichever distributor toggle pulse is active by clearing both the ON and OFF
            /// outputs. Every activation restarts the timer, so the pulse lasts 1000 ms from the
            /// most recent one.
            /// </summary>
            private void FördelareTimeout_Tick(object sender, EventArgs e)
            {
                setToggleFördelareOFF(false);
                setToggleFördelareON(false); 
            }
     
        /// <summary>
        /// Toppläges timer. Denna omkopplings timer är enda sättet att kontrollera toppläget com, redskapet har landat på ringlarna.
        /// Denna timer starta varje gång som redskapet kilas upp i magkanken.
        /// </summary>
        private void TopplägesTimer_Tick(object sender, EventArgs e)
        {
            // Reached only after the input has read 1 for the full TOPPLÄGE_FILTERTID_MS; any 0
            // reading in between stops the timer in WB_InChanged.
            this.toppläge = true;
            this.TopplägesTimer.Stop();
            // The implement is reread so the jump below matches the current selection; TANKVAGN
            // has no case and ignores the tick.
            this.Redskap = getRedskapsval();
            switch (this.Redskap) {
                // RAMP: an in-sequence waiting in step 1 while the ramp lifts moves to step 2, and
                // an out-sequence waiting in step 0 moves to step 1. Any other step ignores the
                // tick.
                case Redskap_t.RAMP:
                    if ((SequenceStatus == SequenceStatus_t.RUNNING_IN) && (SequenceStep == 1))
                    {
                        SequenceStep = 2;
                        SequenceStepper();
                    }
                    if ((SequenceStatus == SequenceStatus_t.RUNNING_OUT) && (SequenceStep == 0))
                    {
                        SequenceStep = 1;
                        SequenceStepper();
                    }
                    break;
                // For both myllare implements a full in-sequence jumps to step 4 from whatever
                // step it is in; step 3 of those sequences starts no timer and waits for this.
                // RUNNING_IN_SHORT is not checked, so short sequences run on timers only.
                case Redskap_t.SVARTJORDSMYLLARE:
                    if ((SequenceStatus == SequenceStatus_t.RUNNING_IN))
                    {
                        SequenceStep = 4;
                        SequenceStepper();
                    }
                    break;
                case Redskap_t.SKIVMYLLARE:
                    if ((SequenceStatus == SequenceStatus_t.RUNNING_IN))
                    {
                        SequenceStep = 4;
                        SequenceStepper();
                    }
                    break;
                // A RAMP_XL in-sequence jumps to step 2, which calls STOP; its step 1 raises the
                // ramp without a timer and waits for this tick.
                case Redskap_t.RAMP_XL:
                    if ((SequenceStatus == SequenceStatus_t.RUNNING_IN))
                    {
                        SequenceStep = 2;
                        SequenceStepper();
                    }
                    break;
            }            
            return;
        }

        /// <summary>
        /// Stopping before stepping lets the step method start the same timer again with the next
        /// duration.
        /// </summary>
        private void SequenceTimer_Tick(object sender, EventArgs e)
        {
            // stopp timer
            SequenceTimer.Stop();

            // Öka sekvensstegräknare 
            SequenceStep++;
            // Steps that start no timer leave the counter unchanged until the top-position tick or
            // STOP moves it.
            SequenceStepper();

        }

        /// <summary>
        /// Runs one step: publishes the counter, picks the step method from implement and status,
        /// and publishes a sequence code in table 5 index 1 (1 to 10, one per implement and mode;
        /// STOP writes 0). TANKVAGN has no case and the ramp implements have no SHORT case, so in
        /// those combinations the counter is shown but no output changes.
        /// </summary>
        private void SequenceStepper()
        {
            // Uppdatera sekvensstegräknarskärmen
            WB.SetDataToSend(5, 2, Convert.ToByte(SequenceStep));
            
                // Reread on each step, so a change of implement selection mid-sequence switches
                // the step method from the next step on.
                Redskap = this.getRedskapsval();
                switch (this.Redskap)
                {
                    case Redskap_t.RAMP:
                        if (this.SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                        {
                            WB.SetDataToSend(5, 1, 1);
                            SequenceStepper_RampUt();
                        }
                        if (this.SequenceStatus == SequenceStatus_t.RUNNING_IN)
                        {
                            WB.SetDataToSend(5, 1, 2);
                            SequenceStepper_RampIn();
                        }
                        break;
                    case Redskap_t.SVARTJORDSMYLLARE:
                        if (this.SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                        {
                            WB.SetDataToSend(5, 1, 3);
                            SequenceStepper_SvartjordUt();
                        }
                        if (this.SequenceStatus == SequenceStatus_t.RUNNING_IN)
                        {
                            WB.SetDataToSend(5, 1, 4);
                            SequenceStepper_SvartjordIn();
                        }
                        // Only the myllare implements handle RUNNING_IN_SHORT, matching the
                        // short-press path in WB_InChanged.
                        if (this.SequenceStatus == SequenceStatus_t.RUNNING_IN_SHORT)
                        {
                            WB.SetDataToSend(5, 1, 5);
                            SequenceStepper_SvartjordIn_SHORT();
                        }
                       break;
                    case Redskap_t.SKIVMYLLARE:
                        if (this.SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                        {
                            WB.SetDataToSend(5, 1, 6);
                            SequenceStepper_SkivmyllareUt();
                        }
                        if (this.SequenceStatus == SequenceStatus_t.RUNNING_IN)
                        {
                            WB.SetDataToSend(5, 1, 7);
                            SequenceStepper_SkivmyllareIn();
                        }
                        if (this.SequenceStatus == SequenceStatus_t.RUNNING_IN_SHORT)
                        {
                            WB.SetDataToSend(5, 1, 8);
                            SequenceStepper_SkivmyllareIn_SHORT();
                        }
                       break;
                    case Redskap_t.RAMP_XL:
                        if (this.SequenceStatus == SequenceStatus_t.RUNNING_OUT)
                        {
                            WB.SetDataToSend(5, 1, 9);
                            SequenceStepper_RampXLUt();
                        }
                        if (this.SequenceStatus == SequenceStatus_t.RUNNING_IN)
                        {
                            WB.SetDataToSend(5, 1, 10);
                            SequenceStepper_RampXLIn();
                        }
                        break;
                }
            
        }


        /// <summary>
        /// Starta sekvensen, RUNNING_IN, RUNNING_IN_SHORT eller RUNNING_OUT.
        /// </summary>
        /// <param name="status">RUNNING_IN, RUNNING_IN_SHORT eller RUNNING_OUT</param>
        private void RUN(SequenceStatus_t status)
        {
            // STOPPED is ignored, so RUN can only start a sequence. It neither stops running
            // timers nor clears outputs; callers that may interrupt a sequence call STOP first.
            if (status == SequenceStatus_t.RUNNING_IN || status == SequenceStatus_t.RUNNING_OUT||status == SequenceStatus_t.RUNNING_IN_SHORT)
            {
                SequenceStep = 0;
                SequenceStatus = status;
                // Step 0 runs at once rather than after a timer tick.
                SequenceStepper();
            }
           
        }


        /// <summary>
        /// Stoppa pågående sekvens och timers.
        /// </summary>
        public void STOP()
        {
            // Timers are stopped before the counter is reset, so no pending tick advances it
            // afterwards.
            TopplägesTimer.Stop();
            LongClickTimer.Stop();
            LongClickAutoUtTimer.Stop();
            SequenceTimer.Stop();
            SequenceStep = 0;
            SequenceStatus = SequenceStatus_t.STOPPED;
            // Clears all nine sequence outputs. The distributor toggles are not cleared here;
            // FördelareTimeout keeps running and ends them.
            setLastning(false);
            setSnabbkör(false);
            setRampUpp(false);
            setSlavcylinder(false);
            set3Punktslyft(false);
            setRampUt(false);
            setRampNer(false);
            setLossning(false);
            setRampIn(false);
            // Code 0 on index 1 and step 0 on index 2 show that no sequence runs.
            WB.SetDataToSend(5, 1, 0);
            WB.SetDataToSend(5, 2, 0);
            this.SequenceStatus = SequenceStatus_t.STOPPED; 
        }

        #endregion

        #region Metoder för ändring av variabler

        /// <summary>
        /// Ändra värde i tabellen "setOut". Table 5 index:3
        /// </summary>
        /// <param name="status">false = Avaktivera setOut,  true = Aktivera setOut</param>
        public void setSnabbkör(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(5, 3, 1);
            }
            else
            {
                WB.SetDataToSend(5, 3, 0);
            }
        }
        /// <summary>
        /// Ändra värde i tabellen "setOut". Table 5 index:4
        /// </summary>
        /// <param name="status">false = Avaktivera setOut,  true = Aktivera setOut</param>
        public void setRampUpp(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(5, 4, 1);
            }
            else
            {
                WB.SetDataToSend(5, 4, 0);
            }
        }
        /// <summary>
        /// Ändra värde i tabellen "setOut". Table 5 index:5
        /// </summary>
        /// <param name="status">false = Avaktivera setOut,  true = Aktivera setOut</param>
        public void setSlavcylinder(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(5, 5, 1);
            }
            else
            {
                WB.SetDataToSend(5, 5, 0);
            }
        }

        /// <summary>
        /// Ändra värde i tabellen "setOut". Table 5 index:6
        /// </summary>
        /// <param name="status">false = Avaktivera setOut,  true = Aktivera setOut</param>
        public void set3Punktslyft(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(5, 6, 1);
            }
            else
            {
                WB.SetDataToSend(5, 6, 0);
            }
        }

        /// <summary>
        /// Ändra värde i tabellen "setOut". Table 5 index:7
        /// </summary>
        /// <param name="status">false = Avaktivera setOut,  true = Aktivera setOut</param>
        public void setRampUt(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(5, 7, 1);
            }
            else
            {
                WB.SetDataToSend(5, 7, 0);
            }
        }

        /// <summary>
        /// Ändra värde i tabellen "setOut". Table 5 index:8
        /// </summary>
        /// <param name="status">false = Avaktivera setOut,  true = Aktivera setOut</param>
        public void setRampNer(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(5, 8, 1);
            }
            else
            {
                WB.SetDataToSend(5, 8, 0);
            }
        }

        /// <summary>
        /// Ändra värde i tabellen "setOut". Table 6 index:1
        /// </summary>
        /// <param name="status">false = Avaktivera setOut,  true = Aktivera setOut</param>
        public void setLossning(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(6, 1, 1);
            }
            else
            {
                WB.SetDataToSend(6, 1, 0);
            }
        }

        /// <summary>
        /// Ändra värde i tabellen "setOut". Table 6 index:2
        /// </summary>
        /// <param name="status">false = Avaktivera setOut,  true = Aktivera setOut</param>
        public void setRampIn(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(6, 2, 1);
            }
            else
            {
                WB.SetDataToSend(6, 2, 0);
            }
        }

        /// <summary>
        /// Ändra värde i tabellen "setOut". Table 6 index:6
        /// </summary>
        /// <param name="status">false = Avaktivera setOut,  true = Aktivera setOut</param>
        public void setLastning(bool status)
        {
            if (status)
            {
                WB.SetDataToSend(6, 6, 1);
            }
            else
            {
                WB.SetDataToSend(6, 6, 0);
            }
        }
        /// <summary>
        /// Ändra värde i tabellen "setOut". Table 6 index:4. Vid aktivering startas en timeout som återställer fördelarutgångarna.
        /// </summary>
        /// <param name="status">false = Avaktivera setOut,  true = Aktivera setOut</param>
        public void setToggleFördelareON(bool status)
        {
            // Stopping before starting restarts the 1000 ms window, so a repeated activation
            // extends the pulse instead of ending at the first timeout.
            if (status)
            {
                WB.SetDataToSend(6, 4, 1);
                FördelareTimeout.Stop();
                FördelareTimeout.Start(1000);
            }
            else
            {
                // Clears only this output; FördelareTimeout_Tick clears both toggles.
                WB.SetDataToSend(6, 4, 0);
            }
        }

        /// <summary>
        /// Ändra värde i tabellen "setOut". Table 6 index:5. Vid aktivering startas en timeout som återställer fördelarutgångarna.
        /// </summary>
        /// <param name="status">false = Avaktivera setOut,  true = Aktivera setOut</param>
        public void setToggleFördelareOFF(bool status)
        {
            // Both toggles share one timeout, so activating this one while the ON pulse runs
            // restarts the shared window, and both end together.
            if (status)
            {              
                WB.SetDataToSend(6, 5, 1);
                FördelareTimeout.Stop();
                FördelareTimeout.Start(1000);
            }
            else
            {
                WB.SetDataToSend(6, 5, 0);
            }
        }
        #endregion

        #region Sekvensstepper-metoder (funktionskod)

        /// <summary>
        /// Funktionskod för uppkörning och utmatning av tankvagnen. Konstruktionskod för rampen baserad på fast fäste i framkant.
        /// Lokal lagring av värden hämtade från CCom förbättrar startprestanda och prestanda i step-funktionen.
        /// </summary>
        private void SequenceStepper_RampUt()
        {
            // Times are read fresh on each step. Table 1 index 2, 4 and 6 are whole seconds and
            // index 5 is tenths, hence the factors 1000 and 100; a value of 25 at index 5 gives
            // 2500 ms.
            int timeRampUpp = WB.getInData(1, 2) * 1000;//table 1 index 2
            // Ramp-down lasts timeRampNerRampFram from the start of step 2; unloading starts
            // timeRampNerLossa after that start and lasts timeLossa. Steps 2 to 4 order these
            // three edges on one timer.
            int timeRampNerRampFram = WB.getInData(1, 4) * 1000;
            int timeRampNerLossa = WB.getInData(1, 5) * 100;
            int timeLossa = WB.getInData(1, 6) * 1000;
            if (SequenceStep == 0)
            {
                // Step 0 raises the ramp until the raw top input reads 1. If it already does, step
                // 1 below runs in this same call; otherwise TopplägesTimer_Tick moves to step 1
                // once the filtered top position is reached.
                if (!getToppläge())
                {
                    setRampUpp(true);
                }
                else
                {
                    SequenceStep = 1;
                }
            }

            if (SequenceStep == 1)
            {
                setRampUpp(false);
                setRampUt(true);
                // Each wait is floored at 100 ms, so a zero setting still lets the sequence
                // advance.
                SequenceTimer.Start(Math.Max(timeRampUpp, 100));
            }
            if (SequenceStep == 2)
            {
                setRampUt(false);
                setRampNer(true);
                setToggleFördelareON(true);
                // Waits for whichever edge comes first, the end of ramp-down or the start of
                // unloading.
                if (timeRampNerLossa > timeRampNerRampFram)
                {
                    SequenceTimer.Start(Math.Max(timeRampNerRampFram, 100));
                }
                else
                {
                    SequenceTimer.Start(Math.Max(timeRampNerLossa, 100));
                }
                    
            }
            // Three cases: ramp-down ends before unloading starts; unloading starts and ends
            // within ramp-down; or unloading starts within ramp-down but ends after it. Example:
            // RampFram 5000, NerLossa 2000 and Lossa 2000 give the second case: wait 2000, unload
            // 2000, wait 1000, done at 5000.
            if (SequenceStep == 3)
            {
                // Ramp-down is over; wait the gap until unloading should start.
                if (timeRampNerRampFram <= timeRampNerLossa)
                {
                    setRampNer(false);
                    SequenceTimer.Start(Math.Max(timeRampNerLossa - timeRampNerRampFram, 100));
                }
                else if ((timeRampNerLossa + timeLossa) < timeRampNerRampFram)
                {
                    // A zero unloading time skips the output but still waits the 100 ms floor.
                    if (timeLossa > 0)
                    {
                        setLossning(true);
                    }                 
                    SequenceTimer.Start(Math.Max(timeLossa, 100));
                }
                else
                {
                    // Overlap case: unload now and wait for the end of ramp-down.
                    if (timeLossa > 0)
                    {
                        setLossning(true);
                    }
                    SequenceTimer.Start(Math.Max(timeRampNerRampFram - timeRampNerLossa, 100));
                   
                }
                
            }
            // Step 4 closes the edge left open by the case chosen in step 3, using the same three
            // comparisons.
            if (SequenceStep == 4)
            {
                if (timeRampNerRampFram <= timeRampNerLossa)
                {
                    if (timeLossa > 0)
                    {
                        setLossning(true);
                    }
                    SequenceTimer.Start(Math.Max(timeLossa, 100));
                    
                }
                else if( (timeRampNerLossa + timeLossa) < timeRampNerRampFram)
                {
                    setLossning(false);
                    SequenceTimer.Start(Math.Max(timeRampNerRampFram-timeRampNerLossa-timeLossa, 100));
                }
                else
                {
                    setRampNer(false);
                    SequenceTimer.Start(Math.Max((timeRampNerLossa + timeLossa) - timeRampNerRampFram, 100));                   
                }                
            }
            // The final step turns the remaining outputs off but does not call STOP, so the status
            // stays RUNNING_OUT and the sequence code stays shown until STOP is called.
            if (SequenceStep >= 5)
            {
                setLossning(false);
                setRampNer(false);
                setRampUt(false);
            }
        }

        /// <summary>
        /// Funktionskod för rampens inkörning i trindelraka (läge för att stå på hjulet).
        /// </summary>
        private void SequenceStepper_RampIn()
        {
            if (SequenceStep == 0)
            {
                // Loading runs only for a positive table 2 index 1 time, in seconds; with 0 the
                // step still waits the 100 ms floor.
                if (WB.getInData(2, 1) > 0)
                {
                    setLastning(true);
                }
                SequenceTimer.Start(Math.Max((WB.getInData(2, 1)*1000), 100));
            }
            if (SequenceStep == 1)
            {
                setLastning(false);
                // Step 1 sends an OFF toggle pulse and raises the ramp. If the raw top input
                // already reads 1 the sequence goes on into step 2 in this call; otherwise it
                // waits for TopplägesTimer_Tick to set step 2.
                setToggleFördelareOFF(true);
                setRampUpp(true);
                if (getToppläge())
                {
                    SequenceStep = 2;
                }
            }
            if (SequenceStep == 2)
            {
                setRampUpp(false);
                setRampIn(true);
                // Ramp-in runs for table 2 index 2 seconds, then step 3 calls STOP, which turns it
                // off.
                SequenceTimer.Start(Math.Max((WB.getInData(2, 2)*1000), 100));
            }
            if (SequenceStep >= 3)
            {
                STOP();                
            }
        }

        //Skopor i svartjorden måste först grävas ner och sedan åka in. Utvecklingsreserv.
        private void SequenceStepper_SvartjordUt()
        {
            int timeRampUppTillPosition = Math.Max(WB.getInData(2,8) * 100, 100);
            // The total time, table 3 index 1 in seconds, is floored at 100 ms here, while the
            // pause time, in tenths, is floored where it is used.
            int timeRestensTotalt = Math.Max(WB.getInData(3, 1) * 1000, 100);
            int timeLossningPaus = WB.getInData(3, 2) * 100;

            // Step 0 holds for the total time, then step 1 unloads for the pause time. The
            // three-point output set here is not cleared by this sequence and stays on until STOP.
            if (SequenceStep == 0)
            {
                set3Punktslyft(true);
                setLossning(false);
                setToggleFördelareON(true);
                SequenceTimer.Start(timeRestensTotalt);
            }
            if (SequenceStep == 1)
            {
                if (timeLossningPaus > 0)
                {
                    setLossning(true);
                }
                SequenceTimer.Start(Math.Max(timeLossningPaus, 100));
            }
            // The sequence ends here without STOP, leaving the status RUNNING_OUT.
            if (SequenceStep >= 2)
            {
                setLossning(false);
            }

        }

        private void SequenceStepper_SvartjordIn()
        {
            // Steps 0 and 1 keep fast drive, ramp-up and three-point off while loading runs for
            // table 3 index 3 tenths, and then a further table 4 index 7 tenths pass.
            if (SequenceStep == 0)
            {
                if (WB.getInData(3,3) > 0)
                {
                    setLastning(true);
                }
                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);
                SequenceTimer.Start(Math.Max((WB.getInData(3, 3) * 100), 100));
            }
            if (SequenceStep == 1)
            {
                setLastning(false);
                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);
                SequenceTimer.Start(Math.Max((WB.getInData(4,7) * 100), 100));      // Vänta på skopor innan snabbkörning initieras   (lanseras)!!!!!!!!
            }
            // Step 2 starts fast drive with ramp-up and three-point and sends an OFF toggle pulse,
            // for table 3 index 5 tenths.
            if (SequenceStep == 2)
            {
                setLastning(false);
                setSnabbkör(true);
                setRampUpp(true);
                set3Punktslyft(true);
                setToggleFördelareOFF(true);    
                SequenceTimer.Start(Math.Max((WB.getInData(3, 5) * 100), 100));      // Stanna och backa innan tanken kilas upp innan snabbkörning initieras
            }
            // Step 3 stops fast drive but keeps lifting and starts no timer: it waits for
            // TopplägesTimer_Tick, which jumps a RUNNING_IN myllare sequence to step 4. That tick
            // can also come during an earlier step, and then it ends the sequence at once.
            if (SequenceStep == 3)
            {
                setLastning(false);
                setSnabbkör(false);
                setRampUpp(true);
                set3Punktslyft(true);
            }
            
            // STOP clears the lift outputs left on in step 3.
            if (SequenceStep >= 4)
            {
                STOP();
            }
        }

        /// <summary>
        /// Steps 0 to 2 match the full in-sequence, except that the OFF toggle pulse moves to step
        /// 3. Step 3 waits table 3 index 4 tenths on the timer instead of the top position, so this
        /// sequence ends on time alone.
        /// </summary>
        private void SequenceStepper_SvartjordIn_SHORT()
        {
            if (SequenceStep == 0)
            {
                if (WB.getInData(3,3) > 0)
                {
                    setLastning(true);
                }
                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);
                SequenceTimer.Start(Math.Max((WB.getInData(3, 3) * 100), 100));
            }
            if (SequenceStep == 1)
            {
                setLastning(false);
                setSnabbkör(false);
                setRampUpp(false);
                set3Punktslyft(false);
                SequenceTimer.Start(Math.Max((WB.getInData(4,7) * 100), 100));      // Vänta på skopor innan snabbkörning initieras   (lanseras)!!!!!!!!
            }
            if (SequenceStep == 2)
            {
                setLastning(false);
                setSnabbkör(true);
                setRampUpp(true);
                set3Punktslyft(true);
                SequenceTimer.Start(Math.Max((WB.getInData(3, 5) * 100), 100));      // Stanna och backa innan tanken kilas upp innan snabbkörning initieras
            }
            if (SequenceStep == 3)
            {
                setLastning(false);
                setSnabbkör(false);
                setRampUpp(true);
                set3Punktslyft(true);
                setToggleFördelareOFF(true);
                SequenceTimer.Start(Math.Max((WB.getInData(3, 4) * 100), 100));      // Väntetid innan redskap kilas uppåt
            }

            // The top-position tick never acts on RUNNING_IN_SHORT, so this STOP is the normal
            // end.
            if (SequenceStep >= 4)
            {
                STOP();
            }
        }

        /// <summary>
        /// Runs on timers only: fast drive for table 2 index 3 tenths, a pause of table 2 index 4
        /// seconds, an ON toggle pulse with a wait of table 4 index 5 tenths, then unloading for
        /// table 2 index 5 tenths.
        /// </summary>
        private void SequenceStepper_SkivmyllareUt()
        {

            if (SequenceStep == 0)
            {
                setSnabbkör(true);
                setLossning(false);
                SequenceTimer.Start(Math.Max((WB.getInData(2, 3) * 100), 100));
            }
            if (SequenceStep == 1)
            {
                setSnabbkör(false);
                setLossning(false);
                SequenceTimer.Start(Math.Max((WB.getInData(2, 4) * 1000), 100));
            }
            if (SequenceStep == 2)
            {
                setSnabbkör(false);
                setToggleFördelareON(true);
                setLossning(false);
                SequenceTimer.Start(Math.Max((WB.getInData(4, 5) *100), 100));      // Slussa ut andra delen av slangen innan sladden börjar rulla ut
            }
            if (SequenceStep == 3)
            {
                setSnabbkör(false);
                if (WB.getInData(2, 5) > 0)
                {
                setLossning(true);
                }
                SequenceTimer.Start(Math.Max((WB.getInData(2, 5) * 100), 100));      // Slussa ut dockningsstället och stanna
            }
            // Step 4 starts no timer and calls no STOP, so the sequence rests here with status
            // RUNNING_OUT.
            if (SequenceStep == 4)
            {
                setSnabbkör(false);
                setLossning(false);
            }
        }



        /// <summary>
        /// Steps 0 to 2 match the SHORT variant, with table 2 index 6, 8 and 7, in tenths, timing
        /// loading, waiting and fast drive.
        /// </summary>
        private void SequenceStepper_SkivmyllareIn()
        {
            if (SequenceStep == 0)
            {
                if (WB.getInData(2, 6) > 0)
                {
                setLastning(true);
                }
                setSnabbkör(false);
                setRampUpp(false);
                setSlavcylinder(false);
                set3Punktslyft(false);
                SequenceTimer.Start(Math.Max((WB.getInData(2, 6) * 100), 100)); // Vänta på skopor innan snabbkörning initieras 
            }
            if (SequenceStep == 1)
            {
                setLastning(false);
                setSnabbkör(false);
                setRampUpp(false);
                setSlavcylinder(false);
                set3Punktslyft(false);
                SequenceTimer.Start(Math.Max((WB.getInData(2, 8) * 100), 100));   // Vänta på vibratorn innan snabbkörning initieras
            }
            if (SequenceStep == 2)
            {
                setLastning(false);
                setSnabbkör(true);
                setRampUpp(true);
                setSlavcylinder(false);
                set3Punktslyft(true);
                setToggleFördelareOFF(true);
                SequenceTimer.Start(Math.Max((WB.getInData(2, 7) * 100), 100));     // Stanna och backa innan tanken kilas upp innan snabbkörning initieras
            }
            // Step 3 has no timer: lifting goes on until TopplägesTimer_Tick sets step 4.
            if (SequenceStep == 3)
            {
                // Redskap kilas LEDIG uppåt
                setLastning(false);
                setSnabbkör(false);
                setRampUpp(true);
                setSlavcylinder(false);
                set3Punktslyft(true);
                
            }
            // After the top position, three-point is released while ramp-up holds for 1000 ms.
            // Step 5 then adds the slave cylinder for 3000 ms before step 6 stops everything,
            // about 4000 ms after the top position.
            if (SequenceStep == 4)
            {
                setLastning(false);
                setSnabbkör(false);
                setRampUpp(true);
                setSlavcylinder(false);
                set3Punktslyft(false);
                SequenceTimer.Start(1000);
            }
            if (SequenceStep == 5)
            {
                setLastning(false);
                setSnabbkör(false);
                setRampUpp(true);
                setSlavcylinder(true);
                set3Punktslyft(false);                
                SequenceTimer.Start (3000);
            }
            if (SequenceStep >= 6)
            {
                STOP();
            }
        }

        /// <summary>
        /// Differs from the full sequence from step 3 on: it waits table 3 index 4 tenths instead
        /// of the top position, and it has no slave-cylinder phase.
        /// </summary>
        private void SequenceStepper_SkivmyllareIn_SHORT()
        {
            if (SequenceStep == 0)
            {
                if (WB.getInData(2, 6) > 0)
                {
                setLastning(true);
                }
                setSnabbkör(false);
                setRampUpp(false);
                setSlavcylinder(false);
                set3Punktslyft(false);
                SequenceTimer.Start(Math.Max((WB.getInData(2, 6) * 100), 100)); // Vänta på skopor innan snabbkörning initieras 
            }
            if (SequenceStep == 1)
            {
                setLastning(false);
                setSnabbkör(false);
                setRampUpp(false);
                setSlavcylinder(false);
                set3Punktslyft(false);
                SequenceTimer.Start(Math.Max((WB.getInData(2, 8) * 100), 100));   // Vänta på vibratorn innan snabbkörning initieras
            }
            if (SequenceStep == 2)
            {
                setLastning(false);
                setSnabbkör(true);
                setRampUpp(true);
                setSlavcylinder(false);
                set3Punktslyft(true);
                setToggleFördelareOFF(true);
                SequenceTimer.Start(Math.Max((WB.getInData(2, 7) * 100), 100));     // Stanna och backa innan tanken kilas upp innan snabbkörning initieras
            }
            if (SequenceStep == 3)
            {
                setLastning(false);
                setSnabbkör(false);
                setRampUpp(true);
                setSlavcylinder(false);
                set3Punktslyft(true);
                SequenceTimer.Start(Math.Max((WB.getInData(3, 4) * 100), 100));      // Väntetid innan redskap kilas uppåt
                
            }
            if (SequenceStep >= 4)
            {
                STOP();
            }
        }

        /// <summary>
        /// Ramp-down with an ON toggle pulse for table 3 index 8 tenths, then unloading for a fixed
        /// 2000 ms, then STOP.
        /// </summary>
        private void SequenceStepper_RampXLUt()
        {

            if (SequenceStep == 0)
            {
                setRampNer(true);
                setToggleFördelareON(true);
                setLossning(false);
                SequenceTimer.Start(Math.Max((WB.getInData(3, 8) * 100), 100));      // Slussa ut dockningsstället och stanna
            }
            if (SequenceStep == 1)
            {
                setRampNer(false);
                setLossning(true);
                SequenceTimer.Start(2000);      // Slussa ut dockningsstället och stanna
            }
            if (SequenceStep >= 2)
            {
                STOP();
            }
        }

       
        /// <summary>
        /// Loading for table 4 index 5 tenths with an OFF toggle pulse, then ramp-up with no timer
        /// until TopplägesTimer_Tick sets step 2, where STOP ends the sequence.
        /// </summary>
        private void SequenceStepper_RampXLIn()
        {
            if (SequenceStep == 0)
            {
                if (WB.getInData(4, 5) > 0)
                {
                setLastning(true);
                }
                setToggleFördelareOFF(true);
                SequenceTimer.Start(Math.Max((WB.getInData(4, 5) * 100), 100));
            }
            if (SequenceStep == 1)
            {
                setLastning(false);
                setRampUpp(true);

            }
            
            if (SequenceStep >= 2)
            {
                STOP();
            }
        }

        #endregion

        #region Ringlekontrollmetoder

        /// <summary>
        /// Hantering av hantering av Cancomkommunikation och användarfrågor. Ringle-kontroll, checkar autoknappar och toppläge.
        /// </summary>
        private void WB_InChanged(bool[] nyIndataID)
        {
            // All handling is inside the try, so an exception from WhiteBoard or a step method is
            // reported here instead of reaching the event source.
            try
            {
                // check auto in/out                        
                byte ut = WB.getUtData(1, 1);
                // ut holds the current button code; at most one of the three button checks below
                // can match per event.
                this.Redskap = this.getRedskapsval();

                // Myllare implements only arm the long-click timer on the first event of a press;
                // the flag keeps later events in the same press from restarting it. All other
                // implements, TANKVAGN included, restart the in-sequence at once unless one is
                // already RUNNING_IN.
                if (ut == BUTTON_AUTO_IN)   // i kommst off-läge
                {
                    switch (this.Redskap)
                    {
                        case Redskap_t.SVARTJORDSMYLLARE:
                        case Redskap_t.SKIVMYLLARE:
                            if (!startButtonPressed)
                            {
                                startButtonPressed = true;
                                LongClickTimer.Start(LONG_CLICK);
                            }
                            break;
                        default:     // körläge
                            if (SequenceStatus != SequenceStatus_t.RUNNING_IN)
                            {
                                this.STOP();
                                this.RUN(SequenceStatus_t.RUNNING_IN);
                            }
                            break;
                    }
                                                                                       
                }
                else
                {
                    // An event where the in-button is not pressed but the flag is still set is the
                    // release of a short press. Example: pressing and releasing after 800 ms on
                    // SKIVMYLLARE cancels the long-click timer and starts RUNNING_IN_SHORT.
                    if (startButtonPressed)      // här kommer man när man släppt knappen
                    {
                        switch (this.Redskap)
                        {
                            case Redskap_t.SVARTJORDSMYLLARE:
                            case Redskap_t.SKIVMYLLARE:
                                LongClickTimer.Stop();
                                // A sequence already running in either in mode is kept; otherwise
                                // it is replaced.
                                if (this.SequenceStatus != SequenceStatus_t.RUNNING_IN && this.SequenceStatus != SequenceStatus_t.RUNNING_IN_SHORT)
                                {
                                    this.STOP();
                                    this.RUN(SequenceStatus_t.RUNNING_IN_SHORT);
                                }
                                break;
                            default:     // körläge
                                break;
                        }                        
                        startButtonPressed = false;
                    }
                }
                // For the ramp implements the out-button must be held LONG_CLICK ms, counted by
                // LongClickAutoUtTimer; isRunning keeps repeated events from restarting the count.
                // Other implements start RUNNING_OUT at once, but only from STOPPED.
                if (ut == BUTTON_AUTO_OUT) // Kolla out-knappen sedan short-implementationen släppts
                {
                    switch (this.Redskap)
                    {
                        case Redskap_t.RAMP:
                        case Redskap_t.RAMP_XL:
                            if (!LongClickAutoUtTimer.isRunning())
                            {
                                LongClickAutoUtTimer.Start(LONG_CLICK);
                            }
                            break;
                        default:     // körläge
                            if (this.SequenceStatus == SequenceStatus_t.STOPPED)
                            {
                                this.RUN(SequenceStatus_t.RUNNING_OUT);
                            }
                            break;
                    }
                }
                else
                {
                    // Any event without the out-button pressed cancels a pending long press.
                    if (LongClickAutoUtTimer.isRunning())
                    {
                        LongClickAutoUtTimer.Stop();
                    }
                }

                // The off-button stops any sequence and clears all sequence outputs.
                if (ut == BUTTON_AUTO_OFF)
                {
                    this.STOP();
                }

                // Kolla proximity (magkank) eller toppläges-reedsensorn
                if (WB.getInData(19, 5) == 1)
                {
                    // Only the first 1 after a 0 arms the filter. toppläge is set here already, so
                    // later events that read 1 leave the running timer alone.
                    if (this.toppläge == false)
                    {
                        this.toppläge = true;
                        this.TopplägesTimer.Start(TOPPLÄGE_FILTERTID_MS);
                    }
                }
                else                 
                {                    
                    // A single 0 reading cancels the filter, so the top position counts only after
                    // 2000 ms of unbroken 1 readings.
                    this.toppläge = false;
                    this.TopplägesTimer.Stop();
                }                
            }
            catch (Exception e)
            {
                // Errors are shown to the user and also passed to the WhiteBoard error
                // notification under a fixed source name.
                MessageBox.Show("Valdator auto FEL: " + e.Message);
                WB.NotifyAboutError("SkivmyllareStopp.WB_InChanged",  e.Message);
       
            }
        }
        #endregion


        #region Funktioner för uppsökande (state-hämtning) av system-tillstånd

        /// <summary>
        /// Maps the implement selector byte in table 21 index 3 by range: 11 to 49 RAMP, 50 to 99
        /// SVARTJORDSMYLLARE, 100 to 149 SKIVMYLLARE, 150 to 175 RAMP_XL; 0 to 10 and 176 to 255
        /// give TANKVAGN. Example: 120 gives SKIVMYLLARE, and 10 gives TANKVAGN because the first
        /// range excludes 10.
        /// </summary>
        private Redskap_t getRedskapsval(){
            byte red = WB.getInData(21, 3);
             if (red>10 &&red<50){
                 return Redskap_t.RAMP;
             }
             if (red >= 50 && red < 100)
             {
                 return Redskap_t.SVARTJORDSMYLLARE;
             }
             if (red >= 100 && red < 150)
             {
                 return Redskap_t.SKIVMYLLARE;
             }
             if (red >= 150 && red < 176)
             {
                 return Redskap_t.RAMP_XL;
             }
             else return Redskap_t.TANKVAGN;
        }

        /// <summary>
        /// Läs av om rampen är i toppläge. Denna metod ger aktuell status utan filterfördröjning.
        /// </summary>
        /// <returns>true om toppläget nås</returns>
        private bool getToppläge()
         {
            // Reads the same input as the filter in WB_InChanged, but directly, so step methods
            // can go on at once when the ramp already sits at the top.
            if(WB.getInData(19,5)==1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
      
        
    }
    /// <summary>
    /// Class DisplayOrientation.
    /// </summary>
    public static class DisplayOrientation
    {
        /// <summary>
        /// Values are bit flags, so a supported-orientation query can report several at once, for
        /// example 1 | 2 | 4 = 7. DO0 is 0 and only means that no rotation bit is set.
        /// </summary>
        [Flags]
        public enum Orientation
        {
            DO0 = 0,
            DO90 = 1,
            DO180 = 2,
            DO270 = 4
        }

        #region Rotation through setting DEVMode

        /// <summary>
        /// dmFields selectors: the first asks for the supported orientations, the second reads or
        /// sets the current one.
        /// </summary>
        private const int DM_DISPLAYQUERYORIENTATION = 0x01000000;
        private const int DM_DISPLAYORIENTATION = 0x00800000;


        /// <summary>
        /// CDS_TEST queries or tests without changing the display; CDS_RESET applies the change.
        /// </summary>
        private const int CDS_TEST = 0x00000002;
        private const int CDS_RESET = 0x40000000;

        /// <summary>
        /// Managed mirror of the native DEVMODE. Sequential layout and Unicode strings make the
        /// field order and the 32-character name fields match the native structure, so fields must
        /// not be reordered or removed; dmSize is filled from Marshal.SizeOf before each call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public short dmOrientation;
            public short dmPaperSize;
            public short dmPaperLength;
            public short dmPaperWidth;
            public short dmScale;
            public short dmCopies;
            public short dmDefaultSource;
            public short dmPrintQuality;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmDisplayOrientation;
        }

        /// <summary>
        /// Native display settings call from coredll. A null device name targets the primary
        /// display, and a return value of 0 means success.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "ChangeDisplaySettingsEx", SetLastError = true)]
        private static extern int ChangeDisplaySettingsEx(
            string deviceName,
            ref DEVMODE deviceMode,
            IntPtr hwnd,
            int flags,
            IntPtr param
            );

        /// <summary>
        /// Reads the current orientation by passing the orientation field with CDS_TEST and casting
        /// the value written back.
        /// </summary>
        public static Orientation GetOrientation()
        {
            int displayOrientation = 0;
            if (!DisplaySettings(DM_DISPLAYORIENTATION, CDS_TEST, ref displayOrientation))
            {
                throw new Exception("Unexpected exception");
            }
            else
            {
                return (Orientation)displayOrientation;
            }
        }

        /// <summary>
        /// Applies a rotation with CDS_RESET; a nonzero result raises an exception.
        /// </summary>
        public static void SetOrientation(Orientation displayOrientation)
        {
            int orientation = (int)displayOrientation;
            if (!DisplaySettings(DM_DISPLAYORIENTATION, CDS_RESET, ref orientation))
            {
                throw new Exception("Rotation not supported");
            }
        }

        /// <summary>
        /// The same query with the query field returns the supported rotations as combined flags.
        /// </summary>
        public static Orientation GetSupportedOrientation()
        {
            int displayOrientation = 0;
            if (!DisplaySettings(DM_DISPLAYQUERYORIENTATION, CDS_TEST, ref displayOrientation))
            {
                throw new Exception("Unexpected exception");
            }
            else
            {
                return (Orientation)displayOrientation;
            }
        }

        /// <summary>
        /// Builds a DEVMODE with only the given field bit set and the given orientation, then calls
        /// the native function. It writes dmDisplayOrientation back through the ref parameter, so
        /// the caller sees what the native side filled in. Returns true only for a zero result.
        /// </summary>
        private static bool DisplaySettings(int devModeFields, int cdsFlags, ref int displayOrientation)
        {
            var deviceMode = new DEVMODE();
            deviceMode.dmSize = (short)Marshal.SizeOf(deviceMode);
            deviceMode.dmFields = devModeFields;
            deviceMode.dmDisplayOrientation = displayOrientation;

            int result = ChangeDisplaySettingsEx(
                null,
                ref deviceMode,
                IntPtr.Zero,
                cdsFlags,
                IntPtr.Zero
                );

            // Copied back even on failure; the callers throw in that case and do not use the
            // value.
            displayOrientation = deviceMode.dmDisplayOrientation;

            return result == 0;
        }
        #endregion
    }
}
