/*
 * Lets remote bus inputs step a displayed value up or down. On every input change, and once when
 * the connection comes online, WB_InChanged checks one input per direction against a configured
 * trigger value and enables or disables that direction's repeat timer. While a timer is enabled,
 * each 200 ms tick refreshes the watchdog and moves BitValue by BitStep toward BitMax or BitMin,
 * wrapping or clamping depending on Overflow. Both directions act on the same value fields, so if
 * both conditions hold at once, both timers run and step the same value.
 */
using System;
using System.Windows.Forms;

namespace JalnoNia {
    public class CRemoteValueTextImg : CValueTextImg {
        /// <summary>
        /// Source of the decrement trigger. The ID must be 1..25 and the port 1..8, or the
        /// decrement side is not evaluated at all. The input read there is compared with
        /// RemoteDEC_TriggValue using the operator chosen by RemoteDEC_TriggVal.
        /// </summary>
        public byte RemoteDEC_ID;
        public byte RemoteDEC_Port;
        public byte RemoteDEC_TriggValue;
        public ETriggVal RemoteDEC_TriggVal;

        /// <summary>
        /// The same four settings for the increment side, with the same 1..25 ID and 1..8 port
        /// ranges.
        /// </summary>
        public byte RemoteINC_ID;
        public byte RemoteINC_Port;
        public byte RemoteINC_TriggValue;
        public ETriggVal RemoteINC_TriggVal;

        /// <summary>
        /// These are Windows Forms timers, so ticks run on the UI thread. Enabled is the only
        /// switch used to start and stop repeating.
        /// </summary>
        private Timer ClickTimerINC;
        private Timer ClickTimerDEC;

        public CRemoteValueTextImg () {
            try {
                WB.COM.InDataChanged += new EventInDataChanged (WB_InChanged);
                WB.COM.Online += new EventOnline (COM_Online);

                //Create timers
                ClickTimerINC = new Timer ();
                ClickTimerINC.Tick += new EventHandler (ClickTimerINC_Tick);
                // 200 ms repeat: with BitStep 5, an input that keeps matching for one second moves
                // the value by about 25.
                ClickTimerINC.Interval = 200;

                ClickTimerDEC = new Timer ();
                ClickTimerDEC.Tick += new EventHandler (ClickTimerDEC_Tick);
                ClickTimerDEC.Interval = 200;
            } catch (Exception ex) {
                WB.NotifyAboutError ("RVTImg.RemoteValueTextImage", ex.Message);
            }

            //Touch
            TouchPad.RegisterControls (this);
        }

        private void COM_Online (object sender, EventArgs e) {
            // The 25-entry all-true array makes the conditions get evaluated against current
            // inputs as soon as the link comes up, instead of waiting for the next change.
            bool[] allowAllIn = new bool[] {
                true, true, true, true, true, true, true, true, true, true, true, true, true,
                true, true, true, true, true, true, true, true, true, true, true, true };
            WB_InChanged (allowAllIn);
        }

        /// <summary>
        /// Each side is handled on its own. An out-of-range ID or port, or a TriggVal that no case
        /// matches, leaves that side's timer in the state it already had.
        /// </summary>
        private void WB_InChanged (bool[] nyIndataID) {
            try {
                //Measure time
                StopWatch sw = new StopWatch ("RemoteVTImg");
                sw.Start ();

                //Check that data is valid and that tripglevel is defined
                if ((RemoteDEC_ID > 0) & (RemoteDEC_ID < 26) & (RemoteDEC_Port > 0) & (RemoteDEC_Port < 9)) {
                    switch (RemoteDEC_TriggVal) {
                        case ETriggVal.EQUALS:
                            // A true condition enables the repeating decrement and a false one
                            // disables it. The value keeps stepping while the input matches and
                            // stops at the first change that breaks the match.
                            if (WB.getInData (RemoteDEC_ID, RemoteDEC_Port) == RemoteDEC_TriggValue) {
                                ClickTimerDEC.Enabled = true;
                            } else {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                        case ETriggVal.GREATER_THEN:
                            if (WB.getInData (RemoteDEC_ID, RemoteDEC_Port) > RemoteDEC_TriggValue) {
                                ClickTimerDEC.Enabled = true;
                            } else {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                        case ETriggVal.LESS_THEN:
                            if (WB.getInData (RemoteDEC_ID, RemoteDEC_Port) < RemoteDEC_TriggValue) {
                                ClickTimerDEC.Enabled = true;
                            } else {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                        case ETriggVal.NOT_EQUAL_TO:
                            if (WB.getInData (RemoteDEC_ID, RemoteDEC_Port) != RemoteDEC_TriggValue) {
                                ClickTimerDEC.Enabled = true;
                            } else {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                    }
                }

                if ((RemoteINC_ID > 0) & (RemoteINC_ID < 26) & (RemoteINC_Port > 0) & (RemoteINC_Port < 9)) {
                    switch (RemoteINC_TriggVal) {
                        case ETriggVal.EQUALS:
                            if (WB.getInData (RemoteINC_ID, RemoteINC_Port) == RemoteINC_TriggValue) {
                                ClickTimerINC.Enabled = true;
                            } else {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                        case ETriggVal.GREATER_THEN:
                            if (WB.getInData (RemoteINC_ID, RemoteINC_Port) > RemoteINC_TriggValue) {
                                ClickTimerINC.Enabled = true;
                            } else {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                        case ETriggVal.LESS_THEN:
                            if (WB.getInData (RemoteINC_ID, RemoteINC_Port) < RemoteINC_TriggValue) {
                                ClickTimerINC.Enabled = true;
                            } else {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                        case ETriggVal.NOT_EQUAL_TO:
                            if (WB.getInData (RemoteINC_ID, RemoteINC_Port) != RemoteINC_TriggValue) {
                                ClickTimerINC.Enabled = true;
                            } else {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                    }
                }

                sw.Stop ();
                sw = null;
            } catch (Exception ex) {
                WB.NotifyAboutError ("RVTImg.WB_InChanged", ex.Message);
            }
        }

        /// <summary>
        /// Overflow chooses between wrap and clamp. Example with BitMin 0, BitMax 100, BitStep 5
        /// and BitValue 3: 3 - 5 = -2 is below 0, so wrap gives 100 and clamp gives 0. From
        /// BitValue 10, both give 5.
        /// </summary>
        private void ClickTimerDEC_Tick (object sender, EventArgs e) {
            try {
                // The watchdog is refreshed on every tick, including ticks where Pushed stops the
                // value from changing.
                WB.updateWatchdog ();

                // While Pushed is set, the value is left alone. Remote stepping resumes on the
                // first tick after Pushed clears.
                if (!this.Pushed) {
                    if (this.Overflow) {
                        if ((this.BitValue - this.BitStep) < this.BitMin) {
                            this.BitValue = Convert.ToByte (this.BitMax);
                        } else {
                            this.BitValue = Convert.ToByte (this.BitValue - this.BitStep);
                        }
                    } else {
                        if ((this.BitValue - this.BitStep) >= this.BitMin) {
                            this.BitValue = Convert.ToByte (this.BitValue - this.BitStep);
                        } else {
                            this.BitValue = Convert.ToByte (this.BitMin);
                        }
                    }
                }
            } catch (Exception ex) {
                // Any exception, such as Convert.ToByte rejecting a result outside 0..255, is
                // reported and the tick ends. The timer stays enabled.
                WB.NotifyAboutError ("RVTImg.ClickTimerDEC_Tick", ex.Message);
            }
        }

        /// <summary>
        /// Mirror of the decrement tick. Example with BitMin 0, BitMax 100, BitStep 5 and BitValue
        /// 98: 103 is above 100, so wrap gives 0 and clamp gives 100.
        /// </summary>
        private void ClickTimerINC_Tick (object sender, EventArgs e) {
            try {
                WB.updateWatchdog ();

                if (!this.Pushed) {
                    if (this.Overflow) {
                        if ((this.BitValue + this.BitStep) > this.BitMax) {
                            this.BitValue = Convert.ToByte (this.BitMin);
                        } else {
                            this.BitValue = Convert.ToByte (this.BitValue + this.BitStep);
                        }
                    } else {
                        if ((this.BitValue + this.BitStep) <= this.BitMax) {
                            this.BitValue = Convert.ToByte (this.BitValue + this.BitStep);
                        } else {
                            this.BitValue = Convert.ToByte (this.BitMax);
                        }
                    }
                }
            } catch (Exception ex) {
                WB.NotifyAboutError ("RVTImg.ClickTimerINC_Tick", ex.Message);
            }
        }
    }
}
