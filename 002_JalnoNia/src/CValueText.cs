/*
 * Shows one byte from the WhiteBoard input table as a scaled number between two caption labels.
 * The byte chosen by IndataID and IndataPort is clamped to the BitMin–BitMax range, which may run
 * in either direction, and mapped linearly onto ValueMin–ValueMax for the middle label. Readings
 * enter through the Value setter, which is called from WhiteBoard's input-change and online events
 * and from the input and scaling setters, so a setting change refreshes the display at once. When
 * MeanValueOf exceeds 99, a 100 ms timer samples the input into a queue and the display shows the
 * average of recent samples. When ProhibitUpdateMs exceeds 100, redraws are let through only on
 * that timer's ticks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


namespace JalnoNia
{
    //--------------------------------- VALBETO VALUE TEXT -----------------------------------------
    public class CValueText : Panel
    {
        /// <summary>
        /// Input table coordinates passed to WB.getInData; changing either one re-reads the input
        /// through the Value setter.
        /// </summary>
        private byte cIndataID;
        private byte cIndataPort;

        /// <summary>
        /// cText1 takes the left 60% of the panel, cText2 shows the scaled number in the next 20%,
        /// and cText3 takes the last 20%.
        /// </summary>
        private Label cText1;
        private Label cText2;
        private Label cText3;
        
        /// <summary>
        /// Raw-byte range mapped onto cValueMin..cValueMax; BitMax may be below BitMin for a
        /// falling scale. Both must fit in a byte, because clamping converts them with
        /// Convert.ToByte.
        /// </summary>
        private int cBitMin;
        private int cBitMax;
        private int cValueMin;
        private int cValueMax;
        /// <summary>
        /// Last input byte after clamping into the bit range, or the rounded mean in averaging
        /// mode, not the raw reading.
        /// </summary>
        private byte cValue;
        
        /// <summary>
        /// Averaging window in milliseconds: a sample is taken every 100 ms and the queue keeps
        /// cMeanValueOf / 100 of them, so 1000 keeps the last 10 samples, or one second.
        /// </summary>
        private int cMeanValueOf;
        private Queue<byte> ValueQueue;
        /// <summary>
        /// Windows Forms timers, so their ticks run on the UI thread and may update the labels
        /// directly.
        /// </summary>
        private Timer MeanTimePullTimer;

        /// <summary>
        /// Minimum time between redraws; above 100 it drives ProhibitTimer, otherwise every change
        /// is drawn at once.
        /// </summary>
        private int cProhibitUpdateMs;
        private Timer ProhibitTimer;

        private WhiteBoard WB;

        //-------------------- Create / Decontruct ---------------------

        public CValueText()
        {
            // WB is assigned before the try block so the catch can report through it.
            InitializeComponent();
            WB = WhiteBoard.GetInstance();
            try
            {
                cText1 = new Label();

                cText2 = new Label();

                cText3 = new Label();

                ValueQueue = new Queue<byte>();

                MeanTimePullTimer = new Timer();
                MeanTimePullTimer.Enabled = false;
                MeanTimePullTimer.Tick += MeanTimePullTimer_Tick;

                ProhibitTimer = new Timer();
                ProhibitTimer.Enabled = false;
                ProhibitTimer.Tick += ProhibitTimer_Tick;

                
                this.Controls.Add(cText1);
                this.Controls.Add(cText2);
                this.Controls.Add(cText3);

                cText1.Parent = this;
                cText2.Parent = this;
                cText3.Parent = this;

                // Lays out the labels for the initial size, since the Resize handler attached next
                // fires only on later size changes.
                ValueText_Resize(this, EventArgs.Empty); // To locate Text control
                this.Resize += new EventHandler(ValueText_Resize);

                // These subscriptions are removed in Dispose, so WhiteBoard's COM object keeps this
                // control reachable only until it is disposed.
                WB.COM.InDataChanged += WB_InChanged;
                WB.COM.Online += COM_Online;
                
                cText2.Text = "0";
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("ValueText.ValueText", e.Message);
            }

        }  // Constructor

        /// <summary>
        /// Detaches from WhiteBoard's COM events before the timers are disposed, so no input event
        /// reaches a control whose timers are gone. The base call runs even if detaching fails.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    WB.COM.InDataChanged -= WB_InChanged;
                    WB.COM.Online -= COM_Online;
                    MeanTimePullTimer.Dispose();
                    ProhibitTimer.Dispose();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueText.Dispose", e.Message);
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a 25-entry all-true change mask so the current input is re-read when the link
        /// comes online; WB_InChanged reads its own port regardless of the mask.
        /// </summary>
        void COM_Online(object sender, EventArgs e)
        {
            bool[] all = new bool[25];
            for (byte i = 0; i < 25; i++)
            {
                all[i] = true;
            }
            WB_InChanged(all);
        }

        /// <summary>
        /// Takes one sample, drops the oldest until cMeanValueOf / 100 remain, and redraws from the
        /// new mean. cValue is not updated here, only the text. The timer restarts only while
        /// averaging is on, so setting MeanValueOf to 1 or less stops sampling at the next tick.
        /// </summary>
        void MeanTimePullTimer_Tick(object sender, EventArgs e)
        {
            MeanTimePullTimer.Enabled = false;
            byte ClientValue = WB.getInData(cIndataID, cIndataPort);
            if (cMeanValueOf > 1)
            {
                ValueQueue.Enqueue(ClientValue);
                while (ValueQueue.Count > cMeanValueOf / 100)
                {
                    ValueQueue.Dequeue();
                }
                DrawValue();
                MeanTimePullTimer.Enabled = true;
            }
        }

        /// <summary>
        /// DrawValue returns early while ProhibitTimer is enabled, so the timer is switched off for
        /// exactly one redraw and then restarted for the next interval.
        /// </summary>
        void ProhibitTimer_Tick(object sender, EventArgs e)
        {
            ProhibitTimer.Enabled = false;
            DrawValue();
            ProhibitTimer.Enabled = true;
        }
        

        //-------------------- Properties ------------------------------


        public String Text1
        {
            get 
            {
                return cText1.Text;
            }
            set
            {
                cText1.Text = value;
            }
        }

        public String Text3
        {
            get
            {
                return cText3.Text;
            }
            set
            {
                cText3.Text = value;
            }
        }
        

        public byte IndataID
        {
            get 
            {
                return cIndataID;
            }
            set 
            {
                try
                {
                    cIndataID = value;
                    // Pushes the byte at the new ID and current port through the Value setter,
                    // which clamps it and redraws.
                    Value = WB.getInData(cIndataID, cIndataPort);
                    
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueText.IndataID", e.Message);
                }
                
            }
        }

        public byte IndataPort
        {
            get
            {
                return cIndataPort;
            }
            set
            {
                try
                {
                    cIndataPort = value;
                    Value = WB.getInData(cIndataID, cIndataPort);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueText.IndataPort", e.Message);
                }

            }
        }

        public int BitMin
        {
            get 
            {
                return cBitMin;
            }
            set
            {
                try
                {
                    // Each scaling setter reapplies the current input so the label reflects the
                    // new range at once. Setting BitMin and BitMax one after the other passes
                    // through an intermediate range. For example, BitMin 200 with an old BitMax of
                    // 100 briefly acts as a falling scale.
                    cBitMin = value;
                    Value = WB.getInData(cIndataID, cIndataPort);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueText.BitMin", e.Message);
                }
            }
        }

        public int BitMax
        {
            get 
            {
                return cBitMax;
            }
            set
            {
                try
                {
                    cBitMax = value;
                    Value = WB.getInData(cIndataID, cIndataPort);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueText.BitMax", e.Message);
                }
            }
        }

        public int ValueMin
        {
            get 
            {
                return cValueMin;
            }
            set
            {
                try
                {
                    cValueMin = value;
                    Value = WB.getInData(cIndataID, cIndataPort);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueText.ValueMin", e.Message);
                }
            }
        }

        public int ValueMax
        {
            get 
            {
                return cValueMax;
            }
            set
            {
                try
                {
                    cValueMax = value;
                    Value = WB.getInData(cIndataID, cIndataPort);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueText.ValueMax", e.Message);
                }
            }
        }

        public int MeanValueOf
        {
            get
            {
                return cMeanValueOf;
            }
            set
            {
                try
                {
                    // Only values above 99 start sampling, at a fixed 100 ms; the value itself
                    // decides how many samples are kept. Any value above 1 still switches Value
                    // and DrawValue to the mean path.
                    cMeanValueOf = value;
                    if (value > 99)
                    {
                        MeanTimePullTimer.Interval = 100;
                        MeanTimePullTimer.Enabled = true;
                    }
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueText.MeanValueOf", e.Message);
                }
            }
        }

        public int ProhibitUpdateMs
        {
            get
            {
                return cProhibitUpdateMs;
            }
            set
            {
                try
                {
                    cProhibitUpdateMs = value;
                    // Intervals of 100 ms or less turn throttling off. The DrawValue call below
                    // then updates the label at once; with throttling on, it returns early until
                    // the first tick.
                    if (value > 100)
                    {
                        ProhibitTimer.Interval = value;
                        ProhibitTimer.Enabled = true;
                    }
                    else
                    {
                        ProhibitTimer.Enabled = false;
                    }
                    DrawValue();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueText.ProhibitUpdateMs", e.Message);
                }
            }
        }

        public byte Value
        {
            get 
            {
                return cValue;
            }
            set 
            {
                try
                {
                    // In averaging mode the incoming value is ignored and cValue becomes the queue
                    // mean clamped to the bit range. For example, samples 10 and 11 in range
                    // 0..255 give a mean of 10.5, which rounds to 10.
                    if (cMeanValueOf > 1)
                    {// Use mean value instead
                        if (BitMax >= BitMin ? getMeanValueToDecimal() <= BitMin : getMeanValueToDecimal() >= BitMin)
                        {
                            cValue = Convert.ToByte(BitMin);
                        }
                        else if (BitMax >= BitMin ? getMeanValueToDecimal() >= BitMax : getMeanValueToDecimal() <= BitMax)
                        {
                            cValue = Convert.ToByte(BitMax);
                        }
                        else
                        {
                            cValue = getMeanValueToNearestByte();
                        }
                    }
                    else
                    {
                        // Normal draw
                        // Positive slope
                        if (BitMax > BitMin)
                        {
                            // Rising scale: bytes inside BitMin..BitMax are kept and others are
                            // clamped to the nearer end. With range 20..200, 5 becomes 20 and 250
                            // becomes 200.
                            if (value <= BitMax && value >= BitMin)
                            {
                                cValue = value;
                            }
                            else
                            {
                                if (value <= BitMin)
                                {
                                    cValue = Convert.ToByte(BitMin);
                                }
                                if (value >= BitMax)
                                {
                                    cValue = Convert.ToByte(BitMax);
                                }
                            }
                        }
                        // Negative slope
                        if (BitMax < BitMin)
                        {
                            // Falling scale mirrors the rising case, with BitMax as the lower
                            // bound. When BitMin equals BitMax neither branch runs and cValue
                            // keeps its previous value.
                            if (value >= BitMax && value <= BitMin)
                            {
                                cValue = value;
                            }
                            else
                            {
                                if (value >= BitMin)
                                {
                                    cValue = Convert.ToByte(BitMin);
                                }
                                if (value <= BitMax)
                                {
                                    cValue = Convert.ToByte(BitMax);
                                }
                            } // else
                        }  // negative
                    } // else

                    // Redraws after every assignment, even when cValue is unchanged, so the
                    // configuration setters always refresh the label.
                    DrawValue();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("VT.Value", e.Message);
                    // Convert.ToByte throws OverflowException when BitMin or BitMax is outside
                    // 0..255. That lands here and also raises a modal message box with the current
                    // scaling.
                    MessageBox.Show("ValueLabel Error\n Thread" + System.Threading.Thread.CurrentThread.Name + "\nBitMin=" + BitMin + " BitMax=" + BitMax + " ValueMin=" + ValueMin + " ValueMax=" + ValueMax + " Value=" + cValue);
                }
            }
        }

        /// <summary>
        /// Converts the clamped byte or the running mean to display units on the line through
        /// (BitMin, ValueMin) and (BitMax, ValueMax): ValueMax + Step * (byte - BitMax). With bits
        /// 0..255 and values 0..100, Step is 100/255, and byte 128 gives 100 - 127*100/255 ≈ 50.2,
        /// shown as 50.
        /// </summary>
        private void DrawValue()
        {
            // If not ok return
            if (ProhibitTimer.Enabled)
            {
                return;
            }

            decimal Step = new decimal(0);
            // Stage marker set after each step and shown in the error box to tell which part
            // failed.
            int Debug = 0;
            try
            {

                // Calculate scale of values from bits
                if (BitMax != BitMin)
                {
                    // Step stays 0 when BitMax equals BitMin, avoiding a division by zero; the raw
                    // path then shows ValueMin.
                    Step = ((decimal)ValueMax- (decimal)ValueMin) / ((decimal)BitMax-(decimal)BitMin);
                }

                Debug = 1;


                // The mean is compared as a decimal, so a mean between two bytes is interpolated
                // rather than first rounded. Outside the bit range it pins to ValueMin or
                // ValueMax; inside it is rounded with Math.Round.
                if (cMeanValueOf > 1)
                {
                    Debug = 2;
                    // Mean value is running
                    if (BitMax >= BitMin ? getMeanValueToDecimal() <= BitMin : getMeanValueToDecimal() >= BitMin)
                    {
                        cText2.Text = Convert.ToString(ValueMin);
                    }
                    else if (BitMax >= BitMin ? getMeanValueToDecimal() >= BitMax : getMeanValueToDecimal() <= BitMax)
                    {
                        cText2.Text = Convert.ToString(ValueMax);
                    }
                    else
                    {
                        cText2.Text = Convert.ToString(Convert.ToInt32(Math.Round((decimal)ValueMax + Step * (getMeanValueToDecimal() - BitMax))));
                    }
                    Debug = 3;
                }
                else
                {
                    // Mean value not used, draw "raw" value

                    // Positive slope
                    if (BitMax > BitMin)
                    {
                        Debug = 4;
                        if (Value <= BitMin)
                        {
                            cText2.Text = Convert.ToString(ValueMin);
                        }
                        else if (Value >= BitMax)
                        {
                            cText2.Text = Convert.ToString(ValueMax);
                        }
                        else
                        {
                            // Convert.ToInt32 on a decimal rounds to the nearest integer with ties
                            // to even, the same rounding Math.Round uses in the mean path.
                            cText2.Text = Convert.ToString(Convert.ToInt32((decimal)ValueMax + Step * (Value - BitMax)));
                        }
                        Debug = 5;
                    }
                    // Negative slope
                    if (BitMax < BitMin)
                    {
                        Debug = 6;
                        if (Value >= BitMax && Value <= BitMin)
                        {
                            cText2.Text = Convert.ToString(Convert.ToInt32((decimal)ValueMax + Step * (Value - BitMax)));
                        }
                        else
                        {
                            if (Value >= BitMin)
                            {
                                cText2.Text = Convert.ToString(ValueMax);
                            }
                            if (Value <= BitMax)
                            {
                                cText2.Text = Convert.ToString(ValueMin);
                            }
                        }  // else
                        Debug = 7;
                    }  // negative
                    // Sets to zero if bits scale = 0
                    if (BitMax == BitMin)
                    {
                        // An empty bit range shows ValueMin; both slope branches above leave the
                        // text unchanged in that case.
                        cText2.Text = Convert.ToString(ValueMin);
                    }

                    } // else

            }
            catch (Exception e)
            {
                WB.NotifyAboutError("ValueText.DrawValue", e.Message);
                // getMeanValueToDecimal returns 0 for an empty queue, so building this message
                // does not fail for lack of samples.
                MessageBox.Show("ValueText Error\n Thread" + System.Threading.Thread.CurrentThread.Name + "\nBitMin=" + BitMin + " BitMax=" + BitMax + " ValueMin=" + ValueMin + " ValueMax=" + ValueMax + " Value=" + cValue + " Debug=" + Debug + " Step=" + Step + " MeanValue=" + getMeanValueToDecimal());
            }
        }


        /// <summary>
        /// Copied to all three labels, which otherwise keep their own colours on top of the panel.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor
                    ;
            }
            set
            {
                try
                {
                    base.BackColor = value;
                    cText1.BackColor = value;
                    cText2.BackColor = value;
                    cText3.BackColor = value;
                    Invalidate();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("VT.BackColor", e.Message);
                }
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                try
                {
                    base.ForeColor = value;
                    cText1.ForeColor = value;
                    cText2.ForeColor = value;
                    cText3.ForeColor = value;
                    Invalidate();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("VT.ForeColor", e.Message);
                }
            }
        }

        public Font FontSettings
        {
            get
            {
                return cText1.Font;
            }
            set
            {
                try
                {
                    // Each label gets its own Font built from the given name, size and style, so
                    // the other settings of the passed Font are not carried over. The layout is
                    // then recalculated for the new text size.
                    cText1.Font = new Font(value.Name, value.Size, value.Style);
                    cText2.Font = new Font(value.Name, value.Size, value.Style);
                    cText3.Font = new Font(value.Name, value.Size, value.Style);

                    Invalidate();

                    ValueText_Resize(this, EventArgs.Empty); // To resize Texts
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("VT.Font", e.Message);
                }
            }
        }

        
        //------------------------------- Events --------------------

        

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Splits the width 60/20/20 with every label at full height. A 200-pixel panel gives
        /// cText1 0–120, cText2 120–160 and cText3 160–200.
        /// </summary>
        private void ValueText_Resize(object sender, EventArgs e)
        {
            try
            {
                cText1.Left = 0;
                cText1.Width =  Convert.ToInt32(this.Width * 0.6);
                cText1.Top = 0;
                cText1.Height = this.Height;
                cText1.TextAlign = System.Drawing.ContentAlignment.TopLeft;
                                
                cText2.Left =  Convert.ToInt32(this.Width * 0.6);
                cText2.Width =  Convert.ToInt32(this.Width * 0.2);
                cText2.Top = 0;
                cText2.Height = this.Height;
                cText2.TextAlign = System.Drawing.ContentAlignment.TopCenter;

                cText3.Left =  Convert.ToInt32(this.Width * 0.8);
                cText3.Width =  Convert.ToInt32(this.Width * 0.2);
                cText3.Top = 0;
                cText3.Height = this.Height;
                cText3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VT.ValueText_Resize", ex.Message);
            }
        }

        /// <summary>
        /// The change mask is not examined; the selected input is always re-read. Because Value
        /// holds the clamped byte, an input outside the bit range differs from it on every event
        /// and is reapplied each time.
        /// </summary>
        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                StopWatch MySW = new StopWatch("VT");
                MySW.Start();
                // Check if any change at the selected port
                byte InPort = WB.getInData(cIndataID, this.cIndataPort);
                if (InPort != Value)
                {
                    Value = InPort;
                }
                MySW.Stop();
                MySW = null;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VT.WB_InChanged", ex.Message);
            }
        }

        
        //-------------------- Methods ------------------------------
        private byte getMeanValueToNearestByte()
        {
            // An empty queue yields 0, as before the first sample or when MeanValueOf / 100 rounds
            // down to 0.
            if (ValueQueue.Count == 0)
            {
                return 0;
            }

            long sum = 0;
            decimal MeanValue = new decimal(0);
            foreach (byte ClientValue in ValueQueue)
            {
                sum += ClientValue;
            }
            // A mean of bytes lies within 0..255, so the rounded result always fits
            // Convert.ToByte.
            MeanValue = (decimal)sum / (decimal)ValueQueue.Count;

            return Convert.ToByte(Math.Round(MeanValue));
        }

        /// <summary>
        /// Same mean without rounding, used for the range comparisons and the interpolation in
        /// DrawValue; it is 0 when no samples exist.
        /// </summary>
        private decimal getMeanValueToDecimal()
        {
            long sum = 0;
            decimal MeanValue = new decimal(0);
            foreach (byte ClientValue in ValueQueue)
            {
                sum += ClientValue;
            }
            if (ValueQueue.Count > 0)
            {
                MeanValue = (decimal)sum / (decimal)ValueQueue.Count;
            }
            else
            {
                MeanValue = 0;
            }
            return MeanValue;
        }
    }
}
