/*
 * Shows one reading from the shared Victron source as rounded text in a label that fills the
 * panel. ValueType picks the reading, and the source's data-changed event and the communication
 * Online event push it through Value into DrawValue. When MeanValueOf is above 99, a 100 ms timer
 * samples the reading into a queue of MeanValueOf/100 entries and the text shows their average;
 * pushed updates are dropped while that timer runs. When ProhibitUpdateMs is above 100, a second
 * timer makes DrawValue skip every call except the one from its own tick, so the text only changes
 * once per interval.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace JalnoNia
{
    /// <summary>
    /// Label showing a Victron value
    /// </summary>
    public class CVictronValueLabel : Panel
    {
        // Initialisera
        /// <summary>
        /// Setup VValueLabel
        /// </summary>
        public CVictronValueLabel()
        {
            InitializeComponent();
            // WB is fetched before the try so that the catch can report through it.
            WB = WhiteBoard.GetInstance();
            try
            {
                // The label docks to fill the panel, so it is the whole visible surface; the color
                // and font setters below forward to it.
                cText2 = new Label();
                Controls.Add(cText2);
                cText2.Parent = this;
                cText2.Dock = System.Windows.Forms.DockStyle.Fill;

                // Both timers start disabled; only the MeanValueOf and ProhibitUpdateMs setters
                // enable them.
                MeanTimePullTimer = new System.Windows.Forms.Timer();
                MeanTimePullTimer.Enabled = false;
                MeanTimePullTimer.Tick += new EventHandler(MeanTimePullTimer_Tick);

                ValueQueue = new Queue<decimal>();

                ProhibitTimer = new System.Windows.Forms.Timer();
                ProhibitTimer.Enabled = false;
                ProhibitTimer.Tick += new EventHandler(ProhibitTimer_Tick);

                // If either subscription throws, the rest of the try is skipped, including the
                // initial "0" text, and the error is reported instead.
                WB.COM.Online += new EventOnline(COM_Online);

                WB.Victron.VictronDataChanged += new EventVictronDataChanged(Victron_VictronDataChanged);

                cText2.Text = "0";
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueLabel.ValueLabel", ex.Message);
            }
            TouchPad.RegisterControls(this);
        }
        private void Victron_VictronDataChanged()
        {
            try
            {
                // While averaging is active the pull timer owns the display, so a pushed change is
                // ignored here; otherwise the raw reading goes through the Value setter, which
                // calls DrawValue.
                if (MeanTimePullTimer.Enabled) return;

                if (WB.Victron == null) return; 

                // A ValueType outside these three cases leaves Value unchanged.
                switch (ValueType)
                {
                    case E_VictronValues.DC_VOLTAGE:
                        Value = WB.Victron.getDcVolage();
                        break;
                    case E_VictronValues.DC_CURRENT_USED:
                        Value = WB.Victron.getDcCurrentUsed();
                        break;
                    case E_VictronValues.DC_CURRENT_FROM_CHARGER:
                        Value = WB.Victron.getDcCurrentFromCharger();
                        break;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueLabel.Victron_VictronDataChanged", ex.Message);
            }

        }
        /// <summary>
        /// Online event
        /// </summary>
        private void COM_Online(object sender, EventArgs e)
        {
            // Going online triggers an immediate read through the same path as a data change.
            Victron_VictronDataChanged();
        }
        /// <summary>
        /// TimerEvent
        /// </summary>
        private void MeanTimePullTimer_Tick(object sender, EventArgs e)
        {

            // Returning before the timer is disabled leaves it running, so the next tick tries
            // again.
            if (WB.Victron == null) return; 
            // The timer is re-enabled only at the end and only while MeanValueOf is above 99, so
            // lowering MeanValueOf to 99 or less stops sampling after the next tick.
            MeanTimePullTimer.Enabled = false;
            decimal sample = 0;

                switch (ValueType)
                {
                    case E_VictronValues.DC_VOLTAGE:
                        sample = WB.Victron.getDcVolage();

                        break;
                    case E_VictronValues.DC_CURRENT_USED:
                        sample = WB.Victron.getDcCurrentUsed();

                        break;
                    case E_VictronValues.DC_CURRENT_FROM_CHARGER:
                        sample = WB.Victron.getDcCurrentFromCharger();
                        break;
                    // A ValueType outside the three readings queues 0 as its sample.
                    default:
                        sample = 0;
                        break;
                }

            if (MeanValueOf > 99)
            {
                // With one sample per 100 ms, the queue keeps MeanValueOf/100 entries: 1000 keeps
                // 10 samples, about the last second; 250 dequeues while the count is above 2.5,
                // which keeps 2.
                ValueQueue.Enqueue(sample);
                while (ValueQueue.Count > ((decimal)MeanValueOf / (decimal)100)) ValueQueue.Dequeue();
                DrawValue();
                MeanTimePullTimer.Enabled = true;
            }
        }
        /// <summary>
        /// TimerEvent
        /// </summary>
        private void ProhibitTimer_Tick(object sender, EventArgs e)
        {
            // DrawValue returns at once while this timer is enabled, so it is disabled first to
            // let this tick draw the latest value or average, then enabled again to block other
            // draws until the next tick.
            ProhibitTimer.Enabled = false;
            DrawValue();
            ProhibitTimer.Enabled = true;
        }
        private decimal cMeanValueOf;
        private Queue<decimal> ValueQueue;
        private System.Windows.Forms.Timer MeanTimePullTimer;

        /// <summary>
        /// Setup runtime average amount, not persistant
        /// </summary>
        /// <remarks>
        /// Queque size is 100 times the time in ValueLabels Timercontrol.
        /// </remarks>
        public  decimal MeanValueOf
        {
            get { return cMeanValueOf; }
            set
            {
                try
                {
                    // The value is stored even when it is 99 or less. DrawValue still uses it to
                    // choose averaged or raw text once it is above 99.
                    cMeanValueOf = value;
                    if (value > 99)
                    {
                        // The fixed 100 ms interval is what turns MeanValueOf/100 into a sample
                        // count.
                        MeanTimePullTimer.Interval = 100;
                        MeanTimePullTimer.Enabled = true;
                    }
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("ValueText.MeanValueOf", ex.Message);
                }
            }
        }
        private int cProhibitUpdateMs;
        private System.Windows.Forms.Timer ProhibitTimer;

        /// <summary>
        /// Denial Update Timespan
        /// </summary>
        public int ProhibitUpdateMs
        {
            get { return cProhibitUpdateMs; }
            set
            {
                try
                {
                    cProhibitUpdateMs = value;
                    // A value of 100 or less turns the throttle off and the DrawValue below
                    // redraws at once; with the timer enabled that call returns early and the
                    // first redraw waits for the first tick.
                    if (value > 100)
                    {
                        ProhibitTimer.Interval = value;
                        ProhibitTimer.Enabled = true;
                    }
                    else
                        ProhibitTimer.Enabled = false;
                    DrawValue();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVictronValueLabel.ProhibitUpdateMs", ex.Message);
                }
            }
        }
        /// <summary>
        /// Number of decimals, default 1
        /// </summary>
        private int cNumberOfDecimals = 1;

        /// <summary>
        /// Number of decimals, default 1
        /// </summary>
        public int numberOfDecimals
        {
            get { return cNumberOfDecimals; }
            set
            {
                try
                {
                    // Passed as the digits argument of Math.Round in DrawValue; a value outside 0
                    // to 28 makes that call throw, and DrawValue reports the error.
                    cNumberOfDecimals = value;
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("numberOfDecimals.ProhibitUpdateMs", ex.Message);
                }
            }
        }
        private decimal cValue;
        private byte cIndataID;
        private byte cIndataPort;
        /// <summary>
        /// Getting/Setting the displayed value
        /// </summary>
        public decimal Value
        {
            get { return cValue; }
            set
            {
                try
                {
                    // The value is kept even when DrawValue skips drawing, so a later throttle
                    // tick still shows it.
                    cValue = value;
                    DrawValue();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVictronValueLabel.Value", ex.Message);
                    System.Windows.Forms.MessageBox.Show("CVictronValueLabel Error\n Thread" + System.Threading.Thread.CurrentThread.Name + "\n" + ex.Message);
                }
            }
        }
        WhiteBoard WB;
        public System.Windows.Forms.Label cText2;
        public E_VictronValues ValueType;
        /// <summary>
        /// Redraw the value text.
        /// </summary>
        void DrawValue()
        {
            // While the throttle timer runs, only ProhibitTimer_Tick, which disables it first,
            // gets past this check.
            if (ProhibitTimer.Enabled) return;
            try
            {
                 // A MeanValueOf above 99 shows the queue average once it holds a sample; else the raw
                 // value. Rounding follows numberOfDecimals, for example 12.34 with 1 decimal
                 // shows as 12.3.
                 if (cMeanValueOf > 99 && ValueQueue.Count > 0)
                    cText2.Text = (Math.Round(getMeanValueToDecimal(), numberOfDecimals)).ToString();
                else
                    cText2.Text = (Math.Round(cValue, numberOfDecimals)).ToString();
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CVictronValueLabel.DrawValue", ex.Message);
                System.Windows.Forms.MessageBox.Show("CVictronValueLabel Error\n Thread" + System.Threading.Thread.CurrentThread.Name + "\n" + ex.Message);
            }
        }
        /// <summary>
        /// Background color of the label
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                try
                {
                    // The label covers the whole panel, so it needs the same color for the change
                    // to show.
                    base.BackColor = value;
                    cText2.BackColor = value;
                    this.Invalidate();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVictronValueLabel.BackColor", ex.Message);
                }
            }
        }
        /// <summary>
        /// Foreground color of the label
        /// </summary>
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
                    cText2.ForeColor = value;
                    this.Invalidate();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVictronValueLabel.ForeColor", ex.Message);
                }
            }
        }
       
        /// <summary>
        /// Fontsettings for all text
        /// </summary>
        public Font FontSettings
        {
            get { return cText2.Font; }
            set
            {
                try
                {
                    // A new font is built from the name, size and style only, so other properties
                    // of the given font are not carried over.
                    cText2.Font = new Font(value.Name, value.Size, value.Style);
                    this.Invalidate();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CVictronValueLabel.Font", ex.Message);
                }
            }
        }
        private void InitializeComponent()
        {
        }
        decimal getMeanValueToNearestByte()
        {
            // Sums every queued sample and divides by the count, with no rounding: 12.0, 12.5 and
            // 13.0 give 12.5. An empty queue makes the decimal division throw
            // DivideByZeroException.
            decimal itemp = 0;
            decimal ftemp = 0;
            foreach (decimal Val in ValueQueue)
                itemp += Val;
            ftemp = itemp / ValueQueue.Count;

            
            return ftemp;
        }
        decimal getMeanValueToDecimal()
        {
            // Same plain mean as the method above; DrawValue calls it only when the queue holds at
            // least one sample, so the division never sees a count of zero there.
            decimal itemp = 0;
            decimal ftemp = 0;
            foreach (decimal Val in ValueQueue)
                itemp += Val;
            ftemp = itemp / ValueQueue.Count;


            return ftemp;
        }
    }
}
