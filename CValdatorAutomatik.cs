/*
 * Reacts to console button codes and to a debounced top-position input by running timed output
 * sequences for the selected implement type. WB_InChanged decodes the button and the implement
 * selection, starts or stops runs through RUN and STOP, and filters the top-position input with
 * TopplägesTimer. RUN resets the step and calls SequenceStepper, which publishes the step and a
 * sequence code and then dispatches to the stepper for that implement and direction. Steps that
 * start no timer wait until TopplägesTimer_Tick moves SequenceStep, or until STOP.
 */
using System;
using System.Windows.Forms;

namespace JalnoNia {
    /// <summary>
    /// Automatic fold-out and fold-in sequences for the Valdator console. One sequence runs at a
    /// time, driven by SequenceStep and SequenceStatus. Each step sets bus output bits and arms
    /// SequenceTimer to advance to the next step.
    /// </summary>
    public class CValdatorAutomatik {
        //buttons on Valdator console
        const byte BUTTON_AUTO_IN = 24;
        /// <summary>
        /// Button codes are compared with the single byte from getUtData(1, 1), so one event
        /// carries one button.
        /// </summary>
        const byte BUTTON_AUTO_OUT = 23;
        const byte BUTTON_AUTO_OFF = 20;
        /// <summary>
        /// Hold time for AUTO_IN on SVARTJORDSMYLLARE and SKIVMYLLARE, and for AUTO_OUT on RAMP and
        /// RAMP_XL.
        /// </summary>
        const int LONG_CLICK = 2000; //ms
        /// <summary>
        /// Input (19, 5) must stay at 1 this long before TopplägesTimer_Tick treats the top
        /// position as reached.
        /// </summary>
        const int TOPPLÄGE_FILTERTID_MS = 2000;

        //state variables
        private SequenceStatus_t SequenceStatus;
        /// <summary>
        /// Cached implement type. Every user reassigns it from getRedskapsval first, so a selection
        /// change takes effect at the next event or step.
        /// </summary>
        private Redskap_t Redskap;
        /// <summary>
        /// Edge latch for input (19, 5). It is set on the first high reading so the filter timer
        /// starts only once per rising edge, and cleared when the input drops.
        /// </summary>
        private bool toppläge;

        /// <summary>
        /// Set when AUTO_IN is first seen on SVARTJORDSMYLLARE or SKIVMYLLARE. It is cleared by the
        /// long-click tick or by the next event without AUTO_IN; this is how press length is
        /// measured.
        /// </summary>
        private bool startButtonPressed;

        private WhiteBoard WB;
        private CTimeoutTimer SequenceTimer;
        private CTimeoutTimer TopplägesTimer;
        private CTimeoutTimer LongClickTimer;
        private CTimeoutTimer FördelareTimeout;
        private CTimeoutTimer LongClickAutoUtTimer;
        /// <summary>
        /// Shared by every stepper. SequenceTimer_Tick advances it, TopplägesTimer_Tick jumps it,
        /// and RUN and STOP reset it to 0.
        /// </summary>
        int SequenceStep = 0;

        /// <summary>
        /// Starts STOPPED at step 0. Redskap here is only an initial value and is replaced on first
        /// use.
        /// </summary>
        public CValdatorAutomatik () {
            WB = WhiteBoard.GetInstance ();

            SequenceStep = 0;
            SequenceStatus = SequenceStatus_t.STOPPED;
            Redskap = Redskap_t.TANKVAGN;

            //turn on start/stop and auto beep
            WB.setAktivaUt (5, true);
            WB.setAktivaUt (6, true);

            //Create timers
            SequenceTimer = new CTimeoutTimer (50);
            SequenceTimer.Timeout += new CTimeoutTimer.TimeoutHandler (SequenceTimer_Tick);
            TopplägesTimer = new CTimeoutTimer (50);
            TopplägesTimer.Timeout += new CTimeoutTimer.TimeoutHandler (TopplägesTimer_Tick);
            LongClickTimer = new CTimeoutTimer (50);
            LongClickTimer.Timeout += new CTimeoutTimer.TimeoutHandler (LongClickTimer_Tick);
            LongClickAutoUtTimer = new CTimeoutTimer (50);
            LongClickAutoUtTimer.Timeout += new CTimeoutTimer.TimeoutHandler (LongClickAutoUtTimer_Tick);
            FördelareTimeout = new CTimeoutTimer (50);
            // All timers exist before the InDataChanged subscription below, so the first incoming
            // event can use them.
            FördelareTimeout.Timeout += new CTimeoutTimer.TimeoutHandler (FördelareTimeout_Tick);

            // Subscribe to incoming data
            WB.COM.InDataChanged += new EventInDataChanged (WB_InChanged);
        }

        /// <summary>
        /// Fires once AUTO_OUT has been held LONG_CLICK ms on RAMP or RAMP_XL. Releasing earlier
        /// stops LongClickAutoUtTimer in WB_InChanged, so a short press does nothing. An out-run
        /// starts only when idle.
        /// </summary>
        private void LongClickAutoUtTimer_Tick (object sender, EventArgs e) {
            LongClickTimer.Stop ();

            if (SequenceStatus == SequenceStatus_t.STOPPED) {
                RUN (SequenceStatus_t.RUNNING_OUT);
            }
        }

        /// <summary>
        /// Fires when AUTO_IN has been held LONG_CLICK ms on a myllare. Clearing startButtonPressed
        /// first means the later release is not taken as a short press. The full RUNNING_IN run
        /// replaces any other run, including an out-run.
        /// </summary>
        private void LongClickTimer_Tick (object sender, EventArgs e) {
            LongClickTimer.Stop ();

            if (startButtonPressed) {
                startButtonPressed = false;

                if (SequenceStatus != SequenceStatus_t.RUNNING_IN && SequenceStatus != SequenceStatus_t.RUNNING_IN_SHORT) {
                    this.STOP ();
                    RUN (SequenceStatus_t.RUNNING_IN);
                }
            }
        }

        /// <summary>
        /// Ends both distributor toggle pulses 1000 ms after the latest ON or OFF request. STOP
        /// does not stop this timer, so a pulse still ends normally after a stop.
        /// </summary>
        private void FördelareTimeout_Tick (object sender, EventArgs e) {
            this.setToggleFördelareOFF (false);
            this.setToggleFördelareON (false);
        }

        /// <summary>
        /// Runs after (19, 5) has stayed at 1 for TOPPLÄGE_FILTERTID_MS. Jumps only apply to a
        /// matching status and, for RAMP, a matching step. RUNNING_IN_SHORT and TANKVAGN are never
        /// moved here. On the myllare in-runs, the jump to 4 happens from whatever step the run is
        /// at.
        /// </summary>
        private void TopplägesTimer_Tick (object sender, EventArgs e) {
            toppläge = true;
            TopplägesTimer.Stop ();
            Redskap = getRedskapsval ();

            switch (Redskap) {
                case Redskap_t.RAMP:
                    // RUNNING_IN step 1 is SequenceStepper_RampIn waiting with RAMP UPP on.
                    // RUNNING_OUT step 0 is SequenceStepper_RampUt waiting the same way.
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN && SequenceStep == 1) {
                        SequenceStep = 2;
                        SequenceStepper ();
                    }

                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT && SequenceStep == 0) {
                        SequenceStep = 1;
                        SequenceStepper ();
                    }

                    break;
                case Redskap_t.SVARTJORDSMYLLARE:
                if (SequenceStatus == SequenceStatus_t.RUNNING_IN) {
                        SequenceStep = 4;
                        SequenceStepper ();
                    }
                    break;
                case Redskap_t.SKIVMYLLARE:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN) {
                        SequenceStep = 4;
                        SequenceStepper ();
                    }
                    break;
                case Redskap_t.RAMP_XL:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN) {
                        SequenceStep = 2;
                        SequenceStepper ();
                    }
                    break;
            }
        }

        /// <summary>
        /// Each expiry moves exactly one step. The timer is stopped first, so a step that starts no
        /// new timer leaves the run waiting.
        /// </summary>
        private void SequenceTimer_Tick (object sender, EventArgs e) {
            SequenceTimer.Stop ();
            SequenceStep++;
            SequenceStepper ();
        }

        /// <summary>
        /// Sends TBC messages corresponding to the current state of the sequence
        /// </summary>
        private void SequenceStepper () {
            // The step number goes to (5, 2), and a code 1..10 for implement and direction goes to
            // (5, 1), before the stepper runs; STOP writes 0 to both. Example: SKIVMYLLARE in
            // RUNNING_IN_SHORT at step 3 sends 3 and 8.
            WB.SetDataToSend (5, 2, Convert.ToByte (SequenceStep));
            // Read again at every step, so changing the selection mid-run switches to the other
            // implement's stepper at the same step number. TANKVAGN, or a status with no branch,
            // sends the step number but sets no outputs.
            Redskap = getRedskapsval ();

            switch (Redskap) {
                case Redskap_t.RAMP:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT) {
                        WB.SetDataToSend (5, 1, 1);
                        SequenceStepper_RampUt ();
                    }

                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN) {
                        WB.SetDataToSend (5, 1, 2);
                        SequenceStepper_RampIn ();
                    }

                    break;
                case Redskap_t.SVARTJORDSMYLLARE:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT) {
                        WB.SetDataToSend (5, 1, 3);
                        SequenceStepper_SvartjordUt ();
                    }

                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN) {
                        WB.SetDataToSend (5, 1, 4);
                        SequenceStepper_SvartjordIn ();
                    }

                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN_SHORT) {
                        WB.SetDataToSend (5, 1, 5);
                        SequenceStepper_SvartjordIn_SHORT ();
                    }

                    break;
                case Redskap_t.SKIVMYLLARE:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT) {
                        WB.SetDataToSend (5, 1, 6);
                        SequenceStepper_SkivmyllareUt ();
                    }

                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN) {
                        WB.SetDataToSend (5, 1, 7);
                        SequenceStepper_SkivmyllareIn ();
                    }

                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN_SHORT) {
                        WB.SetDataToSend (5, 1, 8);
                        SequenceStepper_SkivmyllareIn_SHORT ();
                    }

                    break;
                case Redskap_t.RAMP_XL:
                    if (SequenceStatus == SequenceStatus_t.RUNNING_OUT) {
                        WB.SetDataToSend (5, 1, 9);
                        SequenceStepper_RampXLUt ();
                    }

                    if (SequenceStatus == SequenceStatus_t.RUNNING_IN) {
                        WB.SetDataToSend (5, 1, 10);
                        SequenceStepper_RampXLIn ();
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Start the sequence
        /// </summary>
        /// <param name="status">Either RUNNING_IN, RUNNING_OUT or RUNNING_IN_SHORT</param>
        private void RUN (SequenceStatus_t status) {
            // STOPPED is rejected, so RUN never acts as a stop. RUN does not stop timers or clear
            // outputs. Callers that interrupt a run call STOP first, and the out-run paths only
            // call RUN when already STOPPED.
            if (status != SequenceStatus_t.RUNNING_IN && status != SequenceStatus_t.RUNNING_OUT && status != SequenceStatus_t.RUNNING_IN_SHORT) {
                return;
            }

            this.SequenceStep = 0;
            this.SequenceStatus = status;
            // The first step runs synchronously here. Later steps come from timer ticks or
            // top-position jumps.
            SequenceStepper ();
        }

        /// <summary>
        /// Stops sequnce and resets all TBC bits to off
        /// </summary>
        public void STOP () {
            // FördelareTimeout keeps running and bits 6:4 and 6:5 are not cleared here, so a
            // distributor pulse already in progress still finishes its 1000 ms.
            TopplägesTimer.Stop ();
            LongClickTimer.Stop ();
            LongClickAutoUtTimer.Stop ();
            SequenceTimer.Stop ();
            SequenceStep = 0;

            SequenceStatus = SequenceStatus_t.STOPPED;

            // Clears every output the steppers set other than the distributor toggles, so stopping
            // at any step leaves none of them on.
            this.setLastning (false);
            this.setSnabbkör (false);
            this.setRampUpp (false);
            this.setSlavcylinder (false);
            this.set3Punktslyft (false);
            this.setRampUt (false);
            this.setRampNer (false);
            this.setLossning (false);
            this.setRampIn (false);

            WB.SetDataToSend (5, 1, 0);
            WB.SetDataToSend (5, 2, 0);

            SequenceStatus = SequenceStatus_t.STOPPED;
        }

        /// <summary>
        /// Toggles SNABBKÖR (5:3) on and off
        /// </summary>
        /// <param name="status">True = ON, False = OFF</param>
        public void setSnabbkör (bool status) {
            // This setter and the ones after it write 1 or 0 to one bus bit and keep no state, so
            // a repeated call only rewrites the same value.
            if (status) {
                WB.SetDataToSend (5, 3, 1);
            } else {
                WB.SetDataToSend (5, 3, 0);
            }
        }

        /// <summary>
        /// Toggles RAMP UPP (5:4) on and off
        /// </summary>
        /// <param name="status">True = ON, False = OFF</param>
        public void setRampUpp (bool status) {
            if (status) {
                WB.SetDataToSend (5, 4, 1);
            } else {
                WB.SetDataToSend (5, 4, 0);
            }
        }

        /// <summary>
        /// Toggles SLAVCYLINDER (5:5) on and off
        /// </summary>
        /// <param name="status">True = ON, False = OFF</param>
        public void setSlavcylinder (bool status) {
            if (status) {
                WB.SetDataToSend (5, 5, 1);
            } else {
                WB.SetDataToSend (5, 5, 0);
            }
        }

        /// <summary>
        /// Toggles 3PUNKTSLYFT (5:6) on and off
        /// </summary>
        /// <param name="status">True = ON, False = OFF</param>
        public void set3Punktslyft (bool status) {
            if (status) {
                WB.SetDataToSend (5, 6, 1);
            } else {
                WB.SetDataToSend (5, 6, 0);
            }
        }

        /// <summary>
        /// Toggles RAMP UT (5:7) on and off
        /// </summary>
        /// <param name="status">True = ON, False = OFF</param>
        public void setRampUt (bool status) {
            if (status) {
                WB.SetDataToSend (5, 7, 1);
            } else {
                WB.SetDataToSend (5, 7, 0);
            }
        }

        /// <summary>
        /// Toggles RAMP NER (5:8) on and off
        /// </summary>
        /// <param name="status">True = ON, False = OFF</param>
        public void setRampNer (bool status) {
            if (status) {
                WB.SetDataToSend (5, 8, 1);
            } else {
                WB.SetDataToSend (5, 8, 0);
            }
        }

        /// <summary>
        /// Toggles LOSSNING (6:1) on and off
        /// </summary>
        /// <param name="status">True = ON, False = OFF</param>
        public void setLossning (bool status) {
            if (status) {
                WB.SetDataToSend (6, 1, 1);
            } else {
                WB.SetDataToSend (6, 1, 0);
            }
        }

        /// <summary>
        /// Toggles RAMP IN (6:2) on and off
        /// </summary>
        /// <param name="status">True = ON, False = OFF</param>
        public void setRampIn (bool status) {
            if (status) {
                WB.SetDataToSend (6, 2, 1);
            } else {
                WB.SetDataToSend (6, 2, 0);
            }
        }

        /// <summary>
        /// Toggles LASTNING (6:6) on and off
        /// </summary>
        /// <param name="status">True = ON, False = OFF</param>
        public void setLastning (bool status) {
            if (status) {
                WB.SetDataToSend (6, 6, 1);
            } else {
                WB.SetDataToSend (6, 6, 0);
            }
        }

        /// <summary>
        /// Toggles TOGGLE FÖRDELARE ON (6:4) on and off
        /// </summary>
        /// <param name="status">True = ON, False = OFF</param>
        public void setToggleFördelareON (bool status) {
            // Pulse output. Restarting FördelareTimeout gives the newest ON or OFF request a full
            // 1000 ms, after which 6:4 and 6:5 both return to 0. Example: OFF at t=0 and ON at
            // t=600 keep 6:5 on until t=1600 as well.
            if (status) {
                WB.SetDataToSend (6, 4, 1);
                this.FördelareTimeout.Stop ();
                this.FördelareTimeout.Start (1000);
            } else {
                WB.SetDataToSend (6, 4, 0);
            }
        }

        /// <summary>
        /// Toggles TOGGLE FÖRDELARE OFF (6:5) on and off
        /// </summary>
        /// <param name="status">True = ON, False = OFF</param>
        public void setToggleFördelareOFF (bool status) {
            // Same pulse as setToggleFördelareON, but on bit 6:5, sharing the same timeout.
            if (status) {
                WB.SetDataToSend (6, 5, 1);
                this.FördelareTimeout.Stop ();
                this.FördelareTimeout.Start (1000);
            } else {
                WB.SetDataToSend (6, 5, 0);
            }
        }

        /// <summary>
        /// Autosekvens för ramp, ut
        /// </summary>
        private void SequenceStepper_RampUt () {
            // Delay settings are re-read from the bus at every step and scaled into milliseconds.
            // For example, 4 in (1, 4) gives 4000 ms, and 15 in (1, 5) gives 1500 ms.
            int delayRampUpp = WB.getInData (1, 2) * 1000;
            int delayUtKörning = WB.getInData (1, 4) * 1000;
            int delayPunkterat = WB.getInData (1, 5) * 100;
            int delayLoss = WB.getInData (1, 6) * 1000;

            // The blocks are separate ifs, not else-ifs, so when a block changes SequenceStep the
            // next block runs in the same call. Here, an implement already at the top goes
            // straight into step 1. getToppläge reads the raw input; otherwise the wait ends only
            // through the 2 s filtered jump.
            if (SequenceStep == 0) {
                if (!getToppläge ()) {
                    // Delay starts when Toppläge-bit has risen
                    this.setRampUpp (true);
                } else {
                    // If Rampaggregatet already is in position at the time of AutoUt, SequenceStep increases to 1 and Delay starts at once
                    SequenceStep = 1;
                }
            }

            if (SequenceStep == 1) {
                this.setRampUpp (false);
                this.setRampUt (true);
                // Math.Max keeps every wait at 100 ms or more, so a zero setting still advances
                // the sequence.
                SequenceTimer.Start (Math.Max (delayRampUpp, 100));
            }

            if (SequenceStep == 2) { // dela (dela0), Rampaggregatet ska alltså åka ned vid dela0 annars får vi inget fel på rampkontakten
                this.setRampUt (false);
                this.setRampNer (true);
                setToggleFördelareON (true);

                // Waits for the shorter of the punkterat and utkörning times, which decides the
                // branches below. Example: punkterat 1500 and utkörning 4000 wait 1500.
                if (delayPunkterat > delayUtKörning) {
                    SequenceTimer.Start (Math.Max (delayUtKörning, 100));
                } else {
                    SequenceTimer.Start (Math.Max (delayPunkterat, 100));
                }
            }

            if (SequenceStep == 3) { //Om UtKörningsdelay <= pkterat dela0-1), Om UtKörningsdelay (dela0-1) + tid för slanglossning(dela 0-2) < pkteratdela0-2)
                // Utkörning ended first. RAMP NER goes off and the run waits out the rest of
                // punkterat; step 4 then runs lossning for its full time.
                if (delayUtKörning <= delayPunkterat) {
                    this.setRampNer (false);
                    SequenceTimer.Start (Math.Max (delayPunkterat - delayUtKörning, 100));
                    return;
                }

                // Otherwise punkterat ended first. Example: punkterat 1500, lossning 1000,
                // utkörning 4000 gives 2500 < 4000, so lossning runs 1000 here and step 4 turns it
                // off and waits the remaining 1500.
                if ((delayPunkterat + delayLoss) < delayUtKörning) {
                    // A zero lossning time skips the output but still waits the 100 ms minimum.
                    if (delayLoss > 0) {
                        this.setLossning (true);
                    }

                    //Wait slanglosnningsDelay milliseconds for next run
                    SequenceTimer.Start (Math.Max (delayLoss, 100));
                    return;
                } else {
                    // Lossning does not fit inside utkörning. Example: punkterat 1500, lossning
                    // 3000, utkörning 4000 waits 2500 here. Step 4 then turns RAMP NER off and
                    // waits 500, so lossning lasts 3000 in total.
                    if (delayLoss > 0) {
                        this.setLossning (true);
                    }
                    SequenceTimer.Start (Math.Max (delayUtKörning - delayPunkterat, 100));
                }
            }

            if (SequenceStep == 4) { //Om UtKörningsdelay <= pkterat dela0-1), Om UtKörningsdelay (dela0-1) + tid för slanglossning(dela 0-2) < pkteratdela0-2)
                // Second half of the utkörning-first case: lossning runs its full time, then step
                // 5 clears the outputs.
                if (delayUtKörning <= delayPunkterat) {
                    if (delayLoss > 0) {
                        this.setLossning (true);
                    }

                    //Wait slanglosnningsDelay milliseconds for next run
                    SequenceTimer.Start (Math.Max (delayLoss, 100));
                    return;
                }

                if ((delayPunkterat + delayLoss) < delayUtKörning) { //Om tiden för dela 0 + tid för slanglossning är mindre än utkörningstiden
                    this.setLossning (false);
                    // RAMP NER stays on here, so it is on from step 2 until step 5, which is
                    // utkörning in total.
                    SequenceTimer.Start (Math.Max (delayUtKörning - delayPunkterat - delayLoss, 100));
                    return;
                } else { //Om tiden för dela 0-1 + tiden för dela 0-2 är större än utkörningstiden

                    //sluta åka ner, stäng av rampsidocylindrarna
                    this.setRampNer (false);

                    //Wait whats left of dela0-2
                    SequenceTimer.Start (Math.Max (delayPunkterat + delayLoss - delayUtKörning, 100));
                    return;
                }
            }

            //Final step, stop all
            if (SequenceStep >= 5) {
                // No timer starts here, so the run stays at this step with status RUNNING_OUT. The
                // long-press AUTO_OUT, which needs STOPPED, will not start another out-run until
                // STOP has run.
                this.setLossning (false);
                this.setRampNer (false);
                this.setRampUt (false);
            }
        }

        /// <summary>
        /// Autosekvens för ramp, in
        /// </summary>
        private void SequenceStepper_RampIn () {
            // Lastning runs for the (2, 1) setting in seconds. It is skipped when that setting is
            // 0, but the 100 ms minimum wait still applies.
            if (SequenceStep == 0) {
                int delayUppkörning;

                //turn on lastning
                if (WB.getInData (2, 1) > 0) {
                    this.setLastning (true);
                }

                delayUppkörning = Math.Max (Convert.ToInt32 (WB.getInData (2, 1) * 1000), 100);
                SequenceTimer.Start (delayUppkörning);
            }

            // Sends the distributor-off pulse and raises the ramp. No timer is started, so the run
            // waits here unless getToppläge is already true or TopplägesTimer_Tick moves
            // RUNNING_IN step 1 to step 2.
            if (SequenceStep == 1) {
                //turn off lastning
                this.setLastning (false);

                //Starta MatchHöjd, stäng av fördelare
                this.setToggleFördelareOFF (true);

                this.setRampUpp (true);

                if (getToppläge ()) {
                    SequenceStep = 2;
                }
            }

            if (SequenceStep == 2) {
                //Toppläge reached, stop rampupp and start rampin
                this.setRampUpp (false);
                this.setRampIn (true);

                // Ramp-in runs for the (2, 2) setting in seconds. The tick to step 3 calls STOP,
                // which clears RAMP IN along with the rest.
                int delayInkörning = Math.Max (Convert.ToInt32 (WB.getInData (2, 2) * 1000), 100);
                SequenceTimer.Start (delayInkörning);
            }

            if (SequenceStep >= 3) {
                this.STOP ();
            }
        }

        private void SequenceStepper_SvartjordUt () {
            int delayLastning = Math.Max (Convert.ToInt32 (WB.getInData (2, 8) * 100), 100);
            // The motor-speed wait is in whole seconds from (3, 1), while lossning is in tenths
            // from (3, 2). For example, 2 and 15 give 2000 ms and 1500 ms.
            int delayMotorVarv = Math.Max (Convert.ToInt32 (WB.getInData (3, 1) * 1000), 100);
            int delayLossning = WB.getInData (3, 2) * 100;

            // 3-punktslyft and the distributor-on pulse start together, and 3-punktslyft stays on
            // through the end of this sequence.
            if (SequenceStep == 0) {
                this.set3Punktslyft (true);
                this.setLossning (false);
                this.setToggleFördelareON (true);
                SequenceTimer.Start (delayMotorVarv);
            }

            if (SequenceStep == 1) {
                if (delayLossning > 0) {
                    this.setLossning (true);
                }

                SequenceTimer.Start (Math.Max (delayLossning, 100));
            }

            // The final step starts no timer and does not call STOP, so status stays RUNNING_OUT
            // and 3-punktslyft stays on until STOP. AUTO_OUT on this implement only starts a run
            // when STOPPED.
            if (SequenceStep >= 2) {
                this.setLossning (false);
            }
        }

        /// <summary>
        /// Phases: lastning for (3, 3) tenths, a pause with everything off for (4, 7) tenths, fast
        /// lift with the distributor-off pulse for (3, 5) tenths, then lift without SNABBKÖR until
        /// the filtered top position jumps the run to step 4 and STOP.
        /// </summary>
        private void SequenceStepper_SvartjordIn () {
            if (SequenceStep == 0) {
                //turn on lastning
                if (WB.getInData (3, 3) > 0) {
                    this.setLastning (true);
                }

                this.setSnabbkör (false);
                this.setRampUpp (false);
                this.set3Punktslyft (false);
                SequenceTimer.Start (Math.Max (WB.getInData (3, 3) * 100, 100));
            }

            if (SequenceStep == 1) {
                this.setLastning (false);
                this.setSnabbkör (false);
                this.setRampUpp (false);
                this.set3Punktslyft (false);

                SequenceTimer.Start (Math.Max (WB.getInData (4, 7) * 100, 100));
            }

            if (SequenceStep == 2) {
                this.setLastning (false);
                this.setSnabbkör (true);
                this.setRampUpp (true);
                this.set3Punktslyft (true);
                this.setToggleFördelareOFF (true);

                SequenceTimer.Start (Math.Max (WB.getInData (3, 5) * 100, 100));
            }

            // No timer here, so only TopplägesTimer_Tick setting step 4, or STOP, ends this step.
            // That jump applies at any step, so reaching the top earlier also ends the run.
            if (SequenceStep == 3) {
                this.setLastning (false);
                this.setSnabbkör (false);
                this.setRampUpp (true);
                this.set3Punktslyft (true);
            }

            if (SequenceStep >= 4) {
                this.STOP ();
            }
        }

        /// <summary>
        /// Differs from SequenceStepper_SvartjordIn in two ways: the distributor-off pulse comes at
        /// step 3, and step 3 ends after (3, 4) tenths. TopplägesTimer_Tick ignores
        /// RUNNING_IN_SHORT, so this run is purely timed.
        /// </summary>
        private void SequenceStepper_SvartjordIn_SHORT () {
            if (SequenceStep == 0) {
                //turn on lastning
                if (WB.getInData (3, 3) > 0) {
                    this.setLastning (true);
                }

                this.setSnabbkör (false);
                this.setRampUpp (false);
                this.set3Punktslyft (false);
                SequenceTimer.Start (Math.Max (WB.getInData (3, 3) * 100, 100));
            }

            if (SequenceStep == 1) {
                this.setLastning (false);
                this.setSnabbkör (false);
                this.setRampUpp (false);
                this.set3Punktslyft (false);

                SequenceTimer.Start (Math.Max (WB.getInData (4, 7) * 100, 100));
            }

            if (SequenceStep == 2) {
                this.setLastning (false);
                this.setSnabbkör (true);
                this.setRampUpp (true);
                this.set3Punktslyft (true);

                SequenceTimer.Start (Math.Max (WB.getInData (3, 5) * 100, 100));
            }

            if (SequenceStep == 3) {
                this.setLastning (false);
                this.setSnabbkör (false);
                this.setRampUpp (true);
                this.set3Punktslyft (true);
                this.setToggleFördelareOFF (true);

                SequenceTimer.Start (Math.Max (WB.getInData (3, 4) * 100, 100));
            }

            if (SequenceStep >= 4) {
                this.STOP ();
            }
        }

        /// <summary>
        /// Purely timed: SNABBKÖR for (2, 3) tenths, a pause of (2, 4) seconds, the distributor-on
        /// pulse with a (4, 5) tenths wait, then lossning for (2, 5) tenths.
        /// </summary>
        private void SequenceStepper_SkivmyllareUt () {
            if (SequenceStep == 0) {
                this.setSnabbkör (true);
                this.setLossning (false);

                SequenceTimer.Start (Math.Max (WB.getInData (2, 3) * 100, 100));
            }

            if (SequenceStep == 1) {
                this.setSnabbkör (false);
                this.setLossning (false);
                SequenceTimer.Start (Math.Max (WB.getInData (2, 4) * 1000, 100));
            }

            if (SequenceStep == 2) {
                this.setSnabbkör (false);
                this.setToggleFördelareON (true);
                this.setLossning (false);

                SequenceTimer.Start (Math.Max (WB.getInData (4, 5) * 100, 100));
            }

            if (SequenceStep == 3) {
                this.setSnabbkör (false);

                if (WB.getInData (2, 5) > 0) {
                    this.setLossning (true);
                }
                SequenceTimer.Start (Math.Max (WB.getInData (2, 5) * 100, 100));
            }

            // As in the other out-runs, the last step starts no timer and leaves status
            // RUNNING_OUT until STOP.
            if (SequenceStep == 4) {
                this.setSnabbkör (false);
                this.setLossning (false);
            }
        }

        /// <summary>
        /// The first three phases match the svartjord in-run but use settings (2, 6), (2, 8) and
        /// (2, 7). Step 3 waits for the top-position jump to step 4. Steps 4 and 5 then run fixed
        /// 1000 ms and 3000 ms phases, first dropping 3-punktslyft and then adding SLAVCYLINDER
        /// while RAMP UPP stays on, before step 6 calls STOP.
        /// </summary>
        private void SequenceStepper_SkivmyllareIn () {
            if (SequenceStep == 0) {
                //turn on lastning
                if (WB.getInData (2, 6) > 0) {
                    this.setLastning (true);
                }

                this.setSnabbkör (false);
                this.setRampUpp (false);
                this.setSlavcylinder (false);
                this.set3Punktslyft (false);

                SequenceTimer.Start (Math.Max (WB.getInData (2, 6) * 100, 100));
            }

            if (SequenceStep == 1) {
                this.setLastning (false);
                this.setSnabbkör (false);
                this.setRampUpp (false);
                this.setSlavcylinder (false);
                this.set3Punktslyft (false);

                SequenceTimer.Start (Math.Max (WB.getInData (2, 8) * 100, 100));
            }

            if (SequenceStep == 2) {
                this.setLastning (false);
                this.setSnabbkör (true);
                this.setRampUpp (true);
                this.setSlavcylinder (false);
                this.set3Punktslyft (true);
                this.setToggleFördelareOFF (true);

                SequenceTimer.Start (Math.Max (WB.getInData (2, 7) * 100, 100));
            }

            if (SequenceStep == 3) {
                this.setLastning (false);
                this.setSnabbkör (false);
                this.setRampUpp (true);
                this.setSlavcylinder (false);
                this.set3Punktslyft (true);
            }

            if (SequenceStep == 4) {
                this.setLastning (false);
                this.setSnabbkör (false);
                this.setRampUpp (true);
                this.setSlavcylinder (false);
                this.set3Punktslyft (false);

                SequenceTimer.Start (1000);
            }

            if (SequenceStep == 5) {
                this.setLastning (false);
                this.setSnabbkör (false);
                this.setRampUpp (true);
                this.setSlavcylinder (true);
                this.set3Punktslyft (false);

                SequenceTimer.Start (3000);
            }

            if (SequenceStep >= 6) {
                this.STOP ();
            }
        }

        /// <summary>
        /// Short variant: step 3 is timed by (3, 4) tenths and the run stops at step 4, so the
        /// 3-punktslyft drop and the SLAVCYLINDER phase of the full in-run never happen.
        /// </summary>
        private void SequenceStepper_SkivmyllareIn_SHORT () {
            if (SequenceStep == 0) {
                //turn on lastning
                if (WB.getInData (2, 6) > 0) {
                    this.setLastning (true);
                }

                this.setSnabbkör (false);
                this.setRampUpp (false);
                this.setSlavcylinder (false);
                this.set3Punktslyft (false);

                SequenceTimer.Start (Math.Max (WB.getInData (2, 6) * 100, 100));
            }

            if (SequenceStep == 1) {
                this.setLastning (false);
                this.setSnabbkör (false);
                this.setRampUpp (false);
                this.setSlavcylinder (false);
                this.set3Punktslyft (false);

                SequenceTimer.Start (Math.Max (WB.getInData (2, 8) * 100, 100));
            }

            if (SequenceStep == 2) {
                this.setLastning (false);
                this.setSnabbkör (true);
                this.setRampUpp (true);
                this.setSlavcylinder (false);
                this.set3Punktslyft (true);
                this.setToggleFördelareOFF (true);

                SequenceTimer.Start (Math.Max (WB.getInData (2, 7) * 100, 100));
            }

            if (SequenceStep == 3) {
                this.setLastning (false);
                this.setSnabbkör (false);
                this.setRampUpp (true);
                this.setSlavcylinder (false);
                this.set3Punktslyft (true);

                SequenceTimer.Start (Math.Max (WB.getInData (3, 4) * 100, 100));
            }

            if (SequenceStep >= 4) {
                this.STOP ();
            }
        }

        /// <summary>
        /// Autosekvens för rampxl, ut
        /// </summary>
        private void SequenceStepper_RampXLUt () {
            // Punkterad comes from (3, 8) in tenths with a 100 ms minimum. The utkörning wait is a
            // fixed 2000 ms.
            int delayPunkterad = Math.Max (WB.getInData (3, 8) * 100, 100);
            int delayUtkörning = Math.Max (2000, 100);

            // RAMP NER and the distributor-on pulse run for the punkterad time, then lossning for
            // 2000 ms, then STOP. No step here depends on the top position.
            if (SequenceStep == 0) {
                setRampNer (true);
                setToggleFördelareON (true);
                setLossning (false);

                SequenceTimer.Start (delayPunkterad);
            }

            if (SequenceStep == 1) {
                setRampNer (false);
                setLossning (true);

                SequenceTimer.Start (delayUtkörning);
            }

            if (SequenceStep >= 2) {
                STOP ();
            }
        }

        /// <summary>
        /// Autosekvens för rampxl, in
        /// </summary>
        private void SequenceStepper_RampXLIn () {
            // Lastning time and the wait both come from (4, 5) in tenths. The distributor-off
            // pulse is sent at the start of this run, unlike the ramp in-run, where it follows
            // lastning.
            if (SequenceStep == 0) {
                if (WB.getInData (4, 5) > 0) {
                    this.setLastning (true);
                }

                this.setToggleFördelareOFF (true);
                SequenceTimer.Start (Math.Max (WB.getInData (4, 5) * 100, 100));
            }

            // Waits with RAMP UPP on and no timer, unless the top position is already high. The
            // top-position filter moves it to step 2, which calls STOP.
            if (SequenceStep == 1) {
                this.setLastning (false);
                this.setRampUpp (true);

                if (getToppläge ()) {
                    SequenceStep = 2;
                }
            }

            if (SequenceStep >= 2) {
                STOP ();
            }
        }

        /// <summary>
        /// Lyssnar på TBC-data
        /// </summary>
        /// <param name="nyIndataID"></param>
        private void WB_InChanged (bool[] nyIndataID) {
            // Runs on every input change. The button byte shows what is held now, so press and
            // release are told apart by comparing consecutive events.
            try {
                byte knapp = WB.getUtData (1, 1);
                Redskap = getRedskapsval ();

                // On the myllare, AUTO_IN only starts LongClickTimer. Releasing within LONG_CLICK
                // gives RUNNING_IN_SHORT below; holding through it gives RUNNING_IN in
                // LongClickTimer_Tick. Other implements start RUNNING_IN at once, and further
                // events while the button is held do not restart a run that is already RUNNING_IN.
                if (knapp == BUTTON_AUTO_IN) {
                    switch (Redskap) {
                        case Redskap_t.SVARTJORDSMYLLARE:
                        case Redskap_t.SKIVMYLLARE:
                            //Trigger on release
                            if (!startButtonPressed) {
                                startButtonPressed = true;
                                LongClickTimer.Start (LONG_CLICK);
                            }
                            break;
                        default:
                            //Trigger on press
                            if (SequenceStatus != SequenceStatus_t.RUNNING_IN) {
                                this.STOP ();
                                RUN (SequenceStatus_t.RUNNING_IN);
                            }
                            break;
                    }
                } else {
                    // Any event without AUTO_IN counts as a release. A pending long click is
                    // cancelled and the short in-run starts, replacing any run except an in-run.
                    // The latch is cleared whatever the implement.
                    if (startButtonPressed) {
                        switch (Redskap) {
                            case Redskap_t.SVARTJORDSMYLLARE:
                            case Redskap_t.SKIVMYLLARE:
                                LongClickTimer.Stop ();

                                if (SequenceStatus != SequenceStatus_t.RUNNING_IN && SequenceStatus != SequenceStatus_t.RUNNING_IN_SHORT) {
                                    this.STOP ();
                                    RUN (SequenceStatus_t.RUNNING_IN_SHORT);
                                }
                                break;
                        }
                    }
                    startButtonPressed = false;
                }

                // RAMP and RAMP_XL need AUTO_OUT held for LONG_CLICK ms; other implements start on
                // the first event with AUTO_OUT. Out-runs only start from STOPPED, so AUTO_OUT
                // never interrupts a running sequence.
                if (knapp == BUTTON_AUTO_OUT) {
                    switch (Redskap) {
                        case Redskap_t.RAMP:
                        case Redskap_t.RAMP_XL:
                            if (!LongClickAutoUtTimer.isRunning ()) {
                                LongClickAutoUtTimer.Start (LONG_CLICK);
                            }
                            break;
                        default:
                            if (SequenceStatus == SequenceStatus_t.STOPPED) {
                                RUN (SequenceStatus_t.RUNNING_OUT);
                            }
                            break;
                    }
                } else {
                    if (LongClickAutoUtTimer.isRunning ()) {
                        LongClickAutoUtTimer.Stop ();
                    }
                }

                // Calls STOP at every event while AUTO_OFF is held.
                if (knapp == BUTTON_AUTO_OFF) {
                    this.STOP ();
                }

                // Top-position filter: the first high reading starts TopplägesTimer for 2000 ms,
                // and any low reading cancels it. Because toppläge stays true while the input is
                // high, a run started with the input already high gets no filtered tick until the
                // input drops and rises again.
                if (WB.getInData (19, 5) == 1) {
                    if (!toppläge) {
                        toppläge = true;
                        TopplägesTimer.Start (TOPPLÄGE_FILTERTID_MS);
                    }
                } else {
                    toppläge = false;
                    TopplägesTimer.Stop ();
                }
            } catch (Exception ex) {
                // Errors show a message box and are reported. The remaining checks for that event
                // are skipped.
                MessageBox.Show ("Valdator auto FEL: " + ex.Message);
                WB.NotifyAboutError ("SkivmyllareStopp.WB_InChanged", ex.Message);
            }
        }

        /// <summary>
        /// Reads the value from RedskapsvalObjekt
        /// </summary>
        /// <returns>A variable of type Redskap_t</returns>
        private Redskap_t getRedskapsval () {
            // Ranges: 11..49 is RAMP, 50..99 is SVARTJORDSMYLLARE, 100..149 is SKIVMYLLARE and
            // 150..175 is RAMP_XL. 0..10 and 176..255 give TANKVAGN, which no sequence handles.
            // Example: 120 gives SKIVMYLLARE.
            byte val = WB.getInData (21, 3);
            if (val > 10 && val < 50) {
                return Redskap_t.RAMP;
            } else if (val >= 50 && val < 100) {
                return Redskap_t.SVARTJORDSMYLLARE;
            } else if (val >= 100 && val < 150) {
                return Redskap_t.SKIVMYLLARE;
            } else if (val >= 150 && val < 176) {
                return Redskap_t.RAMP_XL;
            } else {
                return Redskap_t.TANKVAGN;
            }
        }

        /// <summary>
        /// Reads the value from ToppLäge
        /// </summary>
        /// <returns>A boolean variable. True when at ToppLäge</returns>
        private bool getToppläge () {
            // Unfiltered reading of the same (19, 5) input that WB_InChanged debounces. Steppers
            // use it to skip a wait when the top position is already reached at that moment.
            if (WB.getInData (19, 5) == 1) {
                return true;
            } else {
                return false;
            }
        }
    }
}
