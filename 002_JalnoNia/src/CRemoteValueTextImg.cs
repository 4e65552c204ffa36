/*
 * Lets two remote inputs step the value held by the CValueTextImg base: one trigger lowers
 * BitValue and the other raises it. Each trigger names an input ID, a port, a comparison and a
 * threshold. Whenever input data changes or the link comes online, each trigger with a valid ID
 * and port is checked against WB.getInData and switches its 200 ms timer on or off. While a timer
 * runs, each tick moves BitValue by BitStep toward BitMin or BitMax, wrapping or clamping at the
 * bound, and no step is taken while Pushed is set.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Threading;


namespace JalnoNia
{
    #region RemoteValueTextImgClass
    public class CRemoteValueTextImg : CValueTextImg
    {

        #region Variables

        /// <summary>
        /// Decrease trigger: the input id must be in 1 to 25 and the port in 1 to 8 for the trigger
        /// to be checked.
        /// </summary>
        public byte RemoteDEC_ID;
        public byte RemoteDEC_Port;
        /// <summary>
        /// Threshold compared with the input byte using the comparison in RemoteDEC_TriggVal.
        /// </summary>
        public byte RemoteDEC_TriggValue;
        public ETriggVal RemoteDEC_TriggVal;

        /// <summary>
        /// Increase trigger, with the same ranges and comparison rules as the decrease trigger.
        /// </summary>
        public byte RemoteINC_ID;
        public byte RemoteINC_Port;
        public byte RemoteINC_TriggValue;
        public ETriggVal RemoteINC_TriggVal;

        /// <summary>
        /// These are Windows Forms timers, so their ticks run on the UI thread and can change
        /// BitValue directly.
        /// </summary>
        System.Windows.Forms.Timer ClickTimerINC;
        System.Windows.Forms.Timer ClickTimerDEC;

        #endregion

        #region RemoteValueTextImg
        public CRemoteValueTextImg()
        {
            try
            {
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                WB.COM.Online += new EventOnline(COM_Online);
                ClickTimerINC = new System.Windows.Forms.Timer();
                ClickTimerINC.Tick += new EventHandler(ClickTimerINC_Tick);
                // Each enabled timer steps the value five times per second while its condition
                // holds.
                ClickTimerINC.Interval = 200;

                ClickTimerDEC = new System.Windows.Forms.Timer();
                ClickTimerDEC.Tick += new EventHandler(ClickTimerDEC_Tick);
                ClickTimerDEC.Interval = 200;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("RVTImg.RemoteValueTextImage", exc.Message);
            }
        }


        /// <summary>
        /// Coming online forces a full check of both conditions, so a condition that is already
        /// true starts its timer without waiting for a data change.
        /// </summary>
        private void COM_Online(object sender, EventArgs e)
        {
            bool[] TempIn = new bool[25];
            for (byte i = 0; i < 25; i++)
            {
                TempIn[i] = true;
            }
            WB_InChanged(TempIn);
        }

        /// <summary>
        /// The flag array is not read, and both triggers are checked again on every call. Example:
        /// with EQUALS and threshold 1, input 1 starts ClickTimerDEC and any other value stops it.
        /// </summary>
        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                StopWatch cStopWatch = new StopWatch("RemoteVTImg");
                cStopWatch.Start();

                // A trigger outside the valid ranges is skipped, and its timer keeps whatever
                // state it had.
                if ((RemoteDEC_ID > 0 & RemoteDEC_ID < 26) & (RemoteDEC_Port > 0 & RemoteDEC_Port < 9))
                {
                    switch (RemoteDEC_TriggVal)
                    {
                        case ETriggVal.EQUALS:
                            if (WB.getInData(RemoteDEC_ID, RemoteDEC_Port) == RemoteDEC_TriggValue)
                            {
                                ClickTimerDEC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                        // GREATER_THEN and LESS_THEN are strict, so an input equal to the
                        // threshold stops the timer.
                        case ETriggVal.GREATER_THEN:
                            if (WB.getInData(RemoteDEC_ID, RemoteDEC_Port) > RemoteDEC_TriggValue)
                            {
                                ClickTimerDEC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                        case ETriggVal.LESS_THEN:
                            if (WB.getInData(RemoteDEC_ID, RemoteDEC_Port) < RemoteDEC_TriggValue)
                            {
                                ClickTimerDEC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                        case ETriggVal.NOT_EQUAL_TO:
                            if (WB.getInData(RemoteDEC_ID, RemoteDEC_Port) != RemoteDEC_TriggValue)
                            {
                                ClickTimerDEC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerDEC.Enabled = false;
                            }
                            break;
                    }
                }

                if ((RemoteINC_ID > 0 & RemoteINC_ID < 26) & (RemoteINC_Port > 0 & RemoteINC_Port < 9))
                {
                    switch (RemoteINC_TriggVal)
                    {
                        case ETriggVal.EQUALS:
                            if (WB.getInData(RemoteINC_ID, RemoteINC_Port) == RemoteINC_TriggValue)
                            {
                                ClickTimerINC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                        case ETriggVal.GREATER_THEN:
                            if (WB.getInData(RemoteINC_ID, RemoteINC_Port) > RemoteINC_TriggValue)
                            {
                                ClickTimerINC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                        case ETriggVal.LESS_THEN:
                            if (WB.getInData(RemoteINC_ID, RemoteINC_Port) < RemoteINC_TriggValue)
                            {
                                ClickTimerINC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                        case ETriggVal.NOT_EQUAL_TO:
                            if (WB.getInData(RemoteINC_ID, RemoteINC_Port) != RemoteINC_TriggValue)
                            {
                                ClickTimerINC.Enabled = true;
                            }
                            else
                            {
                                ClickTimerINC.Enabled = false;
                            }
                            break;
                    }
                }
                cStopWatch.Stop();
                cStopWatch = null;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("RVTImg.WB_InChanged", exc.Message);
            }
        }

        /// <summary>
        /// Example with BitMin 0, BitMax 10, BitStep 3 and BitValue 2: 2 - 3 is below 0, so with
        /// Overflow the value wraps to 10, and without it the value clamps to 0.
        /// </summary>
        private void ClickTimerDEC_Tick(object sender, EventArgs e)
        {
            try
            {
                // The watchdog is updated on every tick, even while Pushed holds the value.
                WB.updateWatchdog();
                if (Pushed == false)
                {
                    if (Overflow)
                    {
                        if ((BitValue - BitStep) < BitMin)
                        {
                            // Convert.ToByte throws for results outside 0 to 255; the exception is
                            // caught below and reported, and BitValue keeps its value.
                            BitValue = Convert.ToByte(BitMax);
                        }
                        else
                        {
                            BitValue = Convert.ToByte((BitValue - BitStep));
                        }
                    }
                    else
                    {
                        if ((BitValue - BitStep) >= BitMin)
                        {
                            BitValue = Convert.ToByte((BitValue - BitStep));
                        }
                        else
                        {
                            BitValue = Convert.ToByte(BitMin);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("RVTImg.ClickTimerDEC_Tick", exc.Message);
            }
        }

        /// <summary>
        /// Example with BitMin 0, BitMax 10, BitStep 3 and BitValue 9: 9 + 3 exceeds 10, so with
        /// Overflow the value wraps to 0, and without it the value clamps to 10. From 7, the step
        /// gives exactly 10 in both modes.
        /// </summary>
        private void ClickTimerINC_Tick(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                if (Pushed == false)
                {
                    if (Overflow)
                    {
                        if ((BitValue + BitStep) > BitMax)
                        {
                            BitValue = Convert.ToByte(BitMin);
                        }
                        else
                        {
                            BitValue = Convert.ToByte((BitValue + BitStep));
                        }
                    }
                    else
                    {
                        if ((BitValue + BitStep) <= BitMax)
                        {
                            BitValue = Convert.ToByte((BitValue + BitStep));
                        }
                        else
                        {
                            BitValue = Convert.ToByte(BitMax);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("RVTImg.ClickTimerINC_Tick", exc.Message);
            }
        }
        #endregion RemoteValueTextImg
    }
    #endregion RemoteValueTextImgClass
}
