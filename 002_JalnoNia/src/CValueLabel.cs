/*
 * Shows one input channel as a scaled number in a label that fills the panel. The raw byte is read
 * from the shared WhiteBoard by ID and port whenever the COM layer reports changed input or comes
 * online. The Value setter clamps it into the BitMin–BitMax range, and DrawValue maps it linearly
 * onto ValueMin–ValueMax as text. When MeanValueOf exceeds 99, a 100 ms timer samples the input
 * into a queue, and the scaled average of that queue is shown instead. When ProhibitUpdateMs
 * exceeds 100, a second timer limits redraws to one per interval, and errors go to the
 * WhiteBoard's error notifier.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueLabel : System.Windows.Forms.Panel
    {
        private byte cIndataID;
        private byte cIndataPort;
        public System.Windows.Forms.Label cText2;
        /// <summary>
        /// Raw byte range that maps onto cValueMin..cValueMax; BitMax may be below BitMin for a
        /// reversed scale.
        /// </summary>
        private int cBitMin;
        private int cBitMax;
        private int cValueMin;
        private int cValueMax;
        private byte cValue;
        /// <summary>
        /// Averaging window in milliseconds when above 99: the queue keeps MeanValueOf/100 samples
        /// taken every 100 ms, so 500 keeps the last 5.
        /// </summary>
        private int cMeanValueOf;
        /// <summary>
        /// Raw samples for averaging, oldest first; only MeanTimePullTimer_Tick adds to it.
        /// </summary>
        private Queue<byte> ValueQueue;
        /// <summary>
        /// Windows Forms timer, so Tick runs on the UI thread; it re-arms itself after each tick
        /// only while MeanValueOf is above 99.
        /// </summary>
        private Timer MeanTimePullTimer;
        private int cProhibitUpdateMs;
        /// <summary>
        /// While this timer is enabled, DrawValue returns without drawing; each tick briefly
        /// disables it to let one redraw through.
        /// </summary>
        private Timer ProhibitTimer;
        private WhiteBoard WB;

        public CValueLabel()
        {
            InitializeComponent();
            WB = WhiteBoard.GetInstance();

            try
            {
                // The label is created and docked before the COM events are subscribed, so the
                // handlers always have a label to write to; an exception here is reported and the
                // later steps in the block are skipped.
                cText2 = new System.Windows.Forms.Label();
                this.Controls.Add(cText2);
                cText2.Parent = this;
                cText2.Dock = System.Windows.Forms.DockStyle.Fill;

                MeanTimePullTimer = new Timer();
                MeanTimePullTimer.Enabled = false;
                MeanTimePullTimer.Tick += new System.EventHandler(MeanTimePullTimer_Tick);

                ValueQueue = new Queue<byte>();
       
                ProhibitTimer = new Timer();
                ProhibitTimer.Enabled = false;
                ProhibitTimer.Tick += new EventHandler(ProhibitTimer_Tick);

                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                WB.COM.Online += new EventOnline(COM_Online);

                cText2.Text = "0";
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("ValueLabel.ValueLabel", e.Message);
            }

        }

        private void COM_Online(object sender, EventArgs e)
        {
            // WB_InChanged ignores its flag array, so marking all 25 IDs as changed just forces a
            // fresh read of this label's own input once the connection is up.
            bool[] nyIndataID = new bool[25];
            for (byte i = 0; i < 25; i++)
            {
                nyIndataID[i] = true;
            }

            WB_InChanged(nyIndataID);
        }

        private void MeanTimePullTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first so a slow read or redraw cannot overlap the next tick; it is
            // re-enabled below only while averaging is still on, so lowering MeanValueOf to 99 or
            // less stops sampling after the next tick.
            MeanTimePullTimer.Enabled = false;

            byte tValue = WB.getInData(IndataID, IndataPort);

            if (cMeanValueOf > 99)
            {
                ValueQueue.Enqueue(tValue);
                // Trims to the window size by integer division: MeanValueOf 350 keeps 3 samples.
                while (ValueQueue.Count > (cMeanValueOf / 100))
                {
                    ValueQueue.Dequeue();
                }

                // Redraws straight from the queue; cValue itself is not updated by sampling.
                DrawValue();
                MeanTimePullTimer.Enabled = true;
            }
        }

        private void ProhibitTimer_Tick(object sender, EventArgs e)
        {
            // DrawValue returns early while this timer is enabled, so it is turned off for this
            // single redraw and then back on, giving at most one redraw per ProhibitUpdateMs.
            ProhibitTimer.Enabled = false;

            DrawValue();

            ProhibitTimer.Enabled = true;
        }

        //PROPERTYS
        public byte IndataID
        {
            get { return cIndataID; }
            set
            {
                try
                {
                    cIndataID = value;
                    // Re-reads the input at the new address and passes it through the Value setter
                    // so clamping and the display follow at once.
                    Value = WB.getInData(IndataID, IndataPort);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueLabel.IndataID", e.Message);
                }
            }
        }

        public byte IndataPort
        {
            get { return cIndataPort; }
            set
            {
                try
                {
                    cIndataPort = value;
                    Value = WB.getInData(IndataID, IndataPort);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueLabel.IndataPort", e.Message);
                }
            }
        }

        public int BitMin
        {
            get { return cBitMin; }
            set
            {
                try
                {
                    cBitMin = value;
                    // Each range setter re-evaluates immediately, so a series of assignments
                    // passes through mixed states; setting BitMin to 10 while BitMax is still 0 is
                    // handled as a reversed scale until BitMax is set.
                    Value = WB.getInData(IndataID, IndataPort);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueLabel.BitMin", e.Message);
                }
            }
        }

        public int BitMax
        {
            get { return cBitMax; }
            set
            {
                try
                {
                    cBitMax = value;
                    Value = WB.getInData(IndataID, IndataPort);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueLabel.BitMax", e.Message);
                }
            }
        }

        public int ValueMin
        {
            get { return cValueMin; }
            set
            {
                try
                {
                    cValueMin = value;
                    // ValueMin does not affect the raw byte, but re-running the setter redraws
                    // with the new scale.
                    Value = WB.getInData(IndataID, IndataPort);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueLabel.ValueMin", e.Message);
                }
            }
        }

        public int ValueMax
        {
            get { return cValueMax; }
            set
            {
                try
                {
                    cValueMax = value;
                    Value = WB.getInData(IndataID, IndataPort);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueLabel.ValueMax", e.Message);
                }
            }
        }

        public int MeanValueOf
        {
            get { return cMeanValueOf; }
            set
            {
                try
                {
                    cMeanValueOf = value;
                    // Only values above 99 start sampling, always at 100 ms; smaller values leave
                    // the timer as it is, while the Value setter and DrawValue switch to the queue
                    // mean for anything above 1.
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
            get { return cProhibitUpdateMs; }
            set
            {
                try
                {
                    cProhibitUpdateMs = value;
                    // Intervals of 100 ms or less turn throttling off. When it is switched on, the
                    // DrawValue call below returns at once, and the first redraw waits for the
                    // first tick.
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

        //*******************************
        //------- STELLA Värdet ----------
        //*******************************
        public byte Value
        {
            get
            {
                return cValue;
            }
            set
            {
                int debug = 0;
                decimal step = 1;

                try
                {
                    //Har vi slagit på uträkning av medelvärde. Ignorera det mottagna värdet. 
                    if (cMeanValueOf > 1)
                    {
                        // These comparisons treat BitMin as the lower bound. A mean inside the
                        // range is rounded to the nearest byte, so samples 10 and 11 average 10.5,
                        // which rounds to the even 10.
                        if (getMeanValueToDecimal() <= BitMin)
                        {
                            // Convert.ToByte throws OverflowException when BitMin or BitMax lies
                            // outside 0–255; the catch below reports it and shows a message box.
                            cValue = Convert.ToByte(BitMin);
                        }
                        else if (getMeanValueToDecimal() >= BitMax)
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
                        //Om skalan arbetar från låg till hög bit.
                        if (this.BitMax > this.BitMin)
                        {
                            // Inclusive bounds: a value equal to either end is kept unchanged.
                            if (value <= this.BitMax && value >= this.BitMin)
                            {
                                cValue = value;
                            }
                            else
                            {
                                if (value <= this.BitMin)
                                {
                                    cValue = Convert.ToByte(BitMin);
                                }
                                if (value >= this.BitMax)
                                {
                                    cValue = Convert.ToByte(BitMax);
                                }
                            }
                        }

                        //Om skalan bakvänd, från hög till låg bit.
                        if (this.BitMax < this.BitMin)
                        {
                            if (value >= this.BitMax && value <= this.BitMin)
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
                            }
                        }

                        // A zero-width range pins the stored value to BitMin.
                        if (this.BitMax == this.BitMin)
                        {
                            cValue = Convert.ToByte(BitMin);
                        }
                    }

                    DrawValue();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueLabel.Value", e.Message);
                    MessageBox.Show("ValueLabel Error\n Thread" + System.Threading.Thread.CurrentThread.Name + "\nBitMin=" + BitMin + " BitMax=" + BitMax + " ValueMin=" + ValueMin + " ValueMax=" + ValueMax + " Value=" + cValue + " Debug=" + debug + " Step=" + step);
                }
            }
        }


        private void DrawValue()
        {
            // While throttled, the whole redraw is skipped; the next ProhibitTimer tick draws the
            // current state.
            if (ProhibitTimer.Enabled) { return; }

            decimal step = 0;
            int debug = 0;

            try
            {
                //Ta fram hur många enheter en 7-bits byte ska ändras med för att värdesätta rätt.
                if ((BitMax - BitMin) != 0)
                {
                    // Display units per raw step: BitMin 0, BitMax 100, ValueMin 0, ValueMax 50
                    // give 0.5. With equal bits it stays 0, and the text falls to ValueMin further
                    // down.
                    step = (decimal)(ValueMax - ValueMin) / (decimal)(BitMax - BitMin);
                }

                //Debug kontroll
                debug = 1;

                //Om medelvärde ska läsas istället för öppet värde
                if (this.cMeanValueOf > 1)
                {
                    //Debug kontroll
                    debug = 2;

                    //Om skalan arbetar från låg till hög bit.
                    if (BitMax > BitMin)
                    {
                        //Debug kontroll
                        debug = 3;

                        if (getMeanValueToDecimal() <= BitMin)
                        {
                            cText2.Text = Convert.ToString(ValueMin);
                        }
                        else if (getMeanValueToDecimal() >= BitMax)
                        {
                            cText2.Text = Convert.ToString(ValueMax);
                        }
                        else
                        {
                            // Continuing that example, a mean of 40.4 gives 0.5 × 40.4 + 0 = 20.2,
                            // shown as 20; Math.Round on a decimal rounds halves to even.
                            cText2.Text = Convert.ToString(Convert.ToInt32(Math.Round(step * (getMeanValueToDecimal() - BitMin) + ValueMin)));
                        }

                        //Debug kontroll
                        debug = 4;
                    }

                    //Om skalan arbetar bakvänd, från hög till låg bit.
                    if (BitMax < BitMin)
                    {
                        //Debug kontroll
                        debug = 5;

                        // In a reversed range, as in the formula below, BitMin maps to ValueMin
                        // and BitMax to ValueMax.
                        if (getMeanValueToDecimal() >= BitMin)
                        {
                            cText2.Text = Convert.ToString(ValueMin);
                        }
                        else if (getMeanValueToDecimal() <= BitMax)
                        {
                            cText2.Text = Convert.ToString(ValueMax);
                        }
                        else
                        {
                            // The step is negative here: BitMin 200, BitMax 50, ValueMin 0,
                            // ValueMax 300 give step −2, so a mean of 100 shows 300 − 2 × 50 =
                            // 200.
                            cText2.Text = Convert.ToString(Convert.ToInt32(ValueMax + step * (getMeanValueToDecimal() - BitMax)));
                        }

                        //Debug kontroll
                        debug = 6;
                    }
                }
                else
                {
                    //Debug kontroll
                    debug = 7;

                    //Om skalan arbetar från låg till hög bit.
                    if (BitMax > BitMin)
                    {
                        //Debug kontroll
                        debug = 8;


                        // The Value setter has already clamped cValue, so this inclusive test
                        // normally passes; Convert.ToInt32 rounds the decimal result to the
                        // nearest integer, halves to even.
                        if (this.Value <= BitMax && this.Value >= BitMin)
                        {
                            cText2.Text = Convert.ToString(Convert.ToInt32((step * (cValue - BitMin) + ValueMin)));
                        }
                        else
                        {
                            if (Value <= BitMin)
                            {
                                cText2.Text = Convert.ToString(ValueMin);
                            }
                            if (Value >= BitMax)
                            {
                                cText2.Text = Convert.ToString(ValueMax);
                            }
                        }

                        //Debug kontroll
                        debug = 9;
                    }

                    //Om skalan bakvänd, från hög till låg bit.
                    if (BitMax < BitMin)
                    {
                        //Debug kontroll
                        debug = 10;

                        if (Value >= BitMax && Value <= BitMin)
                        {
                            // Same mapping as the averaging branch: with the reversed example
                            // above, a raw 150 shows 300 − 2 × 100 = 100.
                            cText2.Text = Convert.ToString(Convert.ToInt32(ValueMax + step * (Value - BitMax)));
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
                        }

                        //Debug kontroll
                        debug = 11;
                    }

                    // Only reached outside averaging mode; with equal bits in averaging mode
                    // neither branch above writes, and the previous text stays.
                    if (this.BitMax == this.BitMin)
                    {
                        cText2.Text = Convert.ToString(ValueMin);
                    }

                    //Debug kontroll
                    debug = 12;
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("ValueLabel.DrawValue", e.Message);
                // The mean is computed again here only to include it in the message.
                MessageBox.Show("ValueLabel Error\n Thread" + System.Threading.Thread.CurrentThread.Name + "\nBitMin=" + BitMin + " BitMax=" + BitMax + " ValueMin=" + ValueMin + " ValueMax=" + ValueMax + " Value=" + cValue + " Debug=" + debug + " Step=" + step + " MeanValue=" + getMeanValueToDecimal());
            }
        }



        public override Color BackColor
        {
            set
            {
                try
                {
                    base.BackColor = value;
                    // Mirrored onto the docked label so panel and text background stay the same
                    // colour.
                    cText2.BackColor = value;
                    this.Invalidate();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueLabel.BackColor", e.Message);
                }
            }

            get { return base.BackColor; }
        }


        public override Color ForeColor
        {
            set
            {
                try
                {
                    base.ForeColor = value;
                    // Mirrored onto the label, which draws the text.
                    cText2.ForeColor = value;
                    this.Invalidate();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueLabel.ForeColor", e.Message);
                }
            }

            get { return base.ForeColor; }
        }


        public Font FontSettings
        {
            set
            {
                try
                {
                    // Builds a new Font from only the name, size and style of the given font; a
                    // null value throws and is reported through the catch.
                    cText2.Font = new Font(value.Name, value.Size, value.Style);
                    this.Invalidate();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("ValueLabel.Font", e.Message);
                }
            }

            get { return cText2.Font; }
        }


        private void InitializeComponent()
        {
        }


        /// <summary>
        /// Handles input changes without checking which IDs changed and always re-reads its own ID
        /// and port. The setter is skipped when the raw byte equals Value; in averaging mode Value
        /// holds the clamped mean, so most changes still go through.
        /// </summary>
        void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                // Time spent in this handler is measured between Start and Stop.
                StopWatch sw = new StopWatch("ValueLabel");
                sw.Start();

                byte tValue = WB.getInData(IndataID, IndataPort);
                if (tValue != Value)
                {
                    Value = tValue;
                }

                sw.Stop();
                sw = null;
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("ValueLabel.WB_InChanged", e.Message);
            }
        }


        /// <summary>
        /// Averages the queue and rounds to a byte; an empty queue, as before sampling has run,
        /// yields 0. The sum is kept in a long and divided as a decimal, so the fraction survives
        /// until the single rounding.
        /// </summary>
        private byte getMeanValueToNearestByte()
        {
            if (ValueQueue.Count == 0)
            {
                return 0;
            }

            long tSumValue = 0;
            decimal tMeanValue = 0;
            foreach (byte i in ValueQueue)
            {
                tSumValue += i;
            }

            tMeanValue = (decimal)tSumValue / ValueQueue.Count;

            return Convert.ToByte(Math.Round(tMeanValue));
        }


        /// <summary>
        /// Same average without rounding, used for range tests and scaling; samples 3, 4 and 4 give
        /// 3.666…, which keeps its fraction in the scaled display.
        /// </summary>
        private decimal getMeanValueToDecimal()
        {
            if (ValueQueue.Count == 0)
            {
                return 0;
            }

            long tSumValue = 0;
            decimal tMeanValue = 0;
            foreach (byte i in ValueQueue)
            {
                tSumValue += i;
            }

            tMeanValue = (decimal)tSumValue / ValueQueue.Count;

            return tMeanValue;
        }

    }
}
