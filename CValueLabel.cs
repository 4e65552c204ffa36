using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using Timer = System.Windows.Forms.Timer;

namespace JalnoNia {
    /// <summary>
    /// Panel that shows one bus byte scaled linearly from the range BitMin..BitMax to
    /// ValueMin..ValueMax, with optional averaging and redraw throttling.
    /// </summary>
    public class CValueLabel : Panel {

        #region Field
        private byte cIndataID;
        private byte cIndataPort;
        public Label cText2;
        private int cBitMin;
        private int cBitMax;
        private int cValueMin;
        private int cValueMax;
        private byte cValue;
        private int cMeanValueOf;
        private Queue<byte> ValueQueue;
        private Timer MeanTimePullTimer;
        private int cProhibitUpdateMs;
        private Timer ProhibitTimer;
        private WhiteBoard WB;
        #endregion

        #region Constructor
        public CValueLabel() {
            InitializeComponent();
            WB = WhiteBoard.GetInstance();
            try {
                //To fix problems with the anchor property not beeing relative to the parent I implemented a panel whit label in it.
                //the panel acts as mirror for the label. when the position of the panel is set update() is called. I covers the label and 
                //by having 0,0 as left,top the label will be painted in regards to the panel and not the form. the label will be
                //anchored to the panel and that will reflect in the position of the label.
                cText2 = new Label();
                //The order is very important. If the order is wrong the label will be shadowed by the panel and not visable.

                this.Controls.Add(this.cText2);
                cText2.Parent = this;
                cText2.Dock = DockStyle.Fill;

                MeanTimePullTimer = new Timer();
                MeanTimePullTimer.Enabled = false;
                MeanTimePullTimer.Tick += new EventHandler(MeanTimePullTimer_Tick);
                ValueQueue = new Queue<byte>();

                ProhibitTimer = new Timer();
                ProhibitTimer.Enabled = false;
                ProhibitTimer.Tick += new EventHandler(ProhibitTimer_Tick);

                //Register eventhandlers
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);//Update data
                WB.COM.Online += new EventOnline(COM_Online);
                cText2.Text = "0";
            } catch (Exception Er) {//Handling exception and send report to class StatusReport.
                WB.NotifyAboutError("ValueLabel.ValueLabel", Er.Message);
            }
            TouchPad.RegisterControls(this);
        }
        #endregion

        #region Events
        private void COM_Online(object sender,EventArgs e) {
            // Marks all 25 data IDs as changed so the label rereads its value once the bus comes
            // online.
            bool[] IDs = new bool[25];
            for (byte i = 0; i < 25; i++) IDs[i] = true;
            WB_InChanged(IDs);
        }
        /// <summary>
        /// This one collects data at high frequently for the queue to get mean value for.
        /// </summary>
        private void MeanTimePullTimer_Tick(object sender, EventArgs e) {
            // The timer is stopped while the sample is handled and restarted only if averaging is
            // still active, so ticks cannot overlap and setting MeanValueOf below 100 stops
            // sampling.
            MeanTimePullTimer.Enabled = false;
            byte value = WB.getInData(IndataID, IndataPort);
            if (cMeanValueOf > 99) {//If mean value of is smaller than 100 this check will prevent exceptions caused by many 00:00:00 milliseconds
                ValueQueue.Enqueue(value);
                while (ValueQueue.Count > cMeanValueOf / 100) ValueQueue.Dequeue();
                DrawValue();
                MeanTimePullTimer.Enabled = true;
            }
        }
        /// <summary>
        /// This one lowers the frequently of drawing the value when the value changes very rapidly.
        /// </summary>
        private void ProhibitTimer_Tick(object sender, EventArgs e) {
            // While the throttle timer runs DrawValue returns at once, so it is paused for the
            // redraw and restarted afterwards; the display then refreshes at most once per
            // interval.
            ProhibitTimer.Enabled = false;
            DrawValue();
            ProhibitTimer.Enabled = true;
        }
        #endregion
        /// <summary>
        /// This is the index of data specified in COMMANDLISTINDATA.cs and partly on the bus transmitter.
        /// </summary>
        #region Properties
        public byte IndataID {
            get { return (cIndataID); }
            set {
                try {
                    cIndataID = value;
                    // Every range or source setter rereads the buffer and reclamps, so the display
                    // follows each designer change.
                    Value = WB.getInData(IndataID, IndataPort);//Get the value from the data buffer
                } catch (Exception Er) {
                    WB.NotifyAboutError("ValueLabel.IndataID", Er.Message);
                }
            }
        }
        /// <summary>
        /// This is the index of data specified in COMMANDLISTINDATA.cs and partly on the bus transmitter.
        /// </summary>
        public byte IndataPort {
            get { return (cIndataPort); }
            set {
                try {
                    cIndataPort = value;
                    Value = WB.getInData(IndataID, IndataPort);//Get the value from the data buffer
                } catch (Exception Er) {
                    WB.NotifyAboutError("ValueLabel.IndataPort", Er.Message);
                }
            }
        }
        /// <summary>
        /// The expected bus data minimum value.
        /// </summary>
        public int BitMin {
            get { return (cBitMin); }
            set {
                try {
                    cBitMin = value;
                    Value = WB.getInData(IndataID, IndataPort);//Get the value from the data buffer
                } catch (Exception Er) {
                    WB.NotifyAboutError("ValueLabel.BitMin", Er.Message);
                }

            }
        }
        /// <summary>
        /// The expected maximum value on the bus.
        /// </summary>
        public int BitMax {
            get { return (cBitMax); }
            set {
                try {
                    cBitMax = value;
                    Value = WB.getInData(IndataID, IndataPort);//Get the value from the data buffer
                } catch (Exception Er) {
                    WB.NotifyAboutError("ValueLabel.BitMax", Er.Message);
                }
            }
        }
        /// <summary>
        /// The desired minimum value presented to the end-user.
        /// </summary>
        public int ValueMin {
            get { return (cValueMin); }
            set {
                try {
                    cValueMin = value;
                    Value = WB.getInData(IndataID, IndataPort);//Get the value from the data buffer
                } catch (Exception Er) {
                    WB.NotifyAboutError("ValueLabel.ValueMin", Er.Message);
                }
            }
        }
        /// <summary>
        /// The desired maximum value presented to the end-user.
        /// </summary>
        public int ValueMax {
            get { return (cValueMax); }
            set {
                try {
                    cValueMax = value;
                    Value = WB.getInData(IndataID, IndataPort);//Get the value from the data buffer
                } catch (Exception Er) {
                    WB.NotifyAboutError("ValueLabel.ValueMax", Er.Message);
                }
            }
        }
        /// <summary>
        /// This is the time in milliseconds over which the mean value is taken, sampled every 100 milliseconds.
        /// </summary>
        public int MeanValueOf {
            get { return (cMeanValueOf); }
            set {
                try {
                    cMeanValueOf = value;
                    // Values below 100 leave the sample timer as it was, so averaging is
                    // never switched on below one full 100 ms sample.
                    if (value > 99) {
                        MeanTimePullTimer.Interval = 100;
                        MeanTimePullTimer.Enabled = true;
                    }
                } catch (Exception Er) {
                    WB.NotifyAboutError("ValueText.MeanValueOf", Er.Message);
                }

            }
        }
        /// <summary>
        /// This is the minimum prohibit time between to updates. The value is in milliseconds.
        /// </summary>
        public int ProhibitUpdateMs {
            get { return (cProhibitUpdateMs); }
            set {
                try {
                    cProhibitUpdateMs = value;
                    // Throttling only applies above 100 ms; smaller values redraw on every change.
                    if (value > 100) {
                        ProhibitTimer.Interval = value;
                        ProhibitTimer.Enabled = true;
                    }
                    else ProhibitTimer.Enabled = false;
                    // Redraw immediately so a newly set throttle still shows the current value.
                    DrawValue();
                } catch (Exception Er) {
                    WB.NotifyAboutError("ValueText.ProhibitUpdateMs", Er.Message);
                }
            }
        }
        /// <summary>
        /// This is the bus value.
        /// </summary>
        public byte Value {
            get { return (cValue); }
            set {
                int debug = 0;
                decimal steg = 1;
                try {
                    // With averaging on, the incoming value is ignored and cValue is taken from
                    // the queued samples, clamped to BitMin..BitMax.
                    if (cMeanValueOf > 99) if (getMeanValueToDecimal() <= BitMin) cValue = Convert.ToByte(BitMin);
                        else if (getMeanValueToDecimal() >= BitMax) cValue = Convert.ToByte(BitMax);
                            else cValue = getMeanValueToNearestByte();
                    else {
                        if (BitMax > BitMin) {
                            if (value <= BitMax && value >= BitMin) {
                                cValue = value;
                            }
                            else {
                                if (value <= BitMin) cValue = Convert.ToByte(BitMin);
                                if (value >= BitMax) cValue = Convert.ToByte(BitMax);
                            }
                        }
                        // An inverted range (BitMax < BitMin) is clamped the same way with the
                        // bounds swapped.
                        if (BitMax < BitMin) {
                            if (value >= BitMax && value <= BitMin) {
                                cValue = value;
                            }
                            else {
                                if (value >= BitMin) cValue = Convert.ToByte(BitMin);
                                if (value <= BitMax) cValue = Convert.ToByte(BitMax);
                            }
                        }
                        if (BitMax == BitMin) value = Convert.ToByte(BitMin);
                    }
                    DrawValue();
                } catch (Exception e) {
                    WB.NotifyAboutError("ValueLabel.Value", e.Message);
                    MessageBox.Show("ValueLabel Error\n Thread" + Thread.CurrentThread.Name + "\nBitMin=" + BitMin + " BitMax=" + BitMax + " ValueMin=" + ValueMin + " ValueMax=" + ValueMax + " Value=" + cValue + " Debug=" + debug + " Step=" + steg);
                }
            }
        }
        #endregion

        #region Methods
        private void DrawValue() {
            // Direct redraw requests are dropped while throttled; the throttle tick draws the
            // latest value instead.
            if (ProhibitTimer.Enabled) return;
            decimal steg = 0;
            int debug = 0;
            try {
                // Units per raw step, e.g. bits 0..255 to values 0..100 gives 100/255 ≈ 0.392; it
                // stays 0 when the bit range is empty.
                if ((BitMax - BitMin) != 0) steg = (Decimal)(ValueMax - ValueMin) / (Decimal)(BitMax - BitMin);
                debug = 1;
                if (cMeanValueOf > 99) {
                    debug = 2;
                    if (BitMax > BitMin) {
                        debug = 3;
                        if (getMeanValueToDecimal() <= BitMin) cText2.Text = Convert.ToString(ValueMin);
                        else if (getMeanValueToDecimal() >= BitMax) cText2.Text = Convert.ToString(ValueMax);
                            else cText2.Text = Convert.ToString(Convert.ToInt32(Math.Round(steg * (getMeanValueToDecimal() - BitMin) + (Decimal)ValueMin)));
                        debug = 4;
                    }
                    if (BitMax < BitMin) {
                        debug = 5;
                        if (getMeanValueToDecimal() >= BitMin) cText2.Text = Convert.ToString(ValueMin);
                        else if (getMeanValueToDecimal() <= BitMax) cText2.Text = Convert.ToString(ValueMax);
                            else cText2.Text = Convert.ToString(Convert.ToInt32(ValueMax + steg * (getMeanValueToDecimal() - BitMax)));
                        debug = 6;
                    }
                }
                else {
                    debug = 7;
                    if (BitMax > BitMin) {
                        debug = 8;
                        // Here Convert.ToInt32 rounds the decimal result to the nearest integer.
                        if (Value <= BitMax && Value >= BitMin) cText2.Text = Convert.ToString(Convert.ToInt32(steg * (cValue - BitMin) + (Decimal)ValueMin));
                        else {
                            if (Value <= BitMin) cText2.Text = Convert.ToString(ValueMin);
                            if (Value >= BitMax) cText2.Text = Convert.ToString(ValueMax);
                        }
                        debug = 9;
                    }
                    if (BitMax < BitMin) {
                        debug = 10;
                        if (Value >= BitMax && Value <= BitMin) cText2.Text = Convert.ToString(Convert.ToInt32(ValueMax + steg * (Value - BitMax)));
                        else {
                            if (Value >= BitMin) cText2.Text = Convert.ToString(ValueMax);
                            if (Value <= BitMax) cText2.Text = Convert.ToString(ValueMin);
                        }
                        debug = 11;
                    }
                    if (BitMax == BitMin) cText2.Text = Convert.ToString(ValueMin);
                    debug = 12;
                }
            } catch (Exception e) {
                WB.NotifyAboutError("ValueLabel.DrawValue", e.Message);
                MessageBox.Show("ValueLabel Error\n Thread" + Thread.CurrentThread.Name + "\nBitMin=" + BitMin + " BitMax=" + BitMax + " ValueMin=" + ValueMin + " ValueMax=" + ValueMax + " Value=" + cValue + " Debug=" + debug + " Step=" + steg + " MeanValue=" + getMeanValueToDecimal());
            }
        }
        #endregion

        #region OverideProperties
        public override Color BackColor {
            get { return (base.BackColor); }
            set {
                try {                    
                    base.BackColor = value;//Base.backcolor is needed to paint the edge of the control
                    cText2.BackColor = value;
                    this.Invalidate();
                } catch (Exception Er) {
                    WB.NotifyAboutError("ValueLabel.BackColor", Er.Message);
                }
            }
        }
        public override Color ForeColor {
            get { return (base.ForeColor); }
            set {
                try {                    
                    base.ForeColor = value;
                    cText2.ForeColor = value;
                    this.Invalidate();
                } catch (Exception Er) {
                    WB.NotifyAboutError("ValueLabel.ForeColor", Er.Message);
                }
            }
        }
        public Font FontSettings {
            get { return (cText2.Font); }
            set {
                try {
                    // A new Font is built from the given one so the label keeps its own instance.
                    cText2.Font = new Font(value.Name, value.Size, value.Style);
                    this.Invalidate();
                } catch (Exception Er) {
                    WB.NotifyAboutError("ValueLabel.Font", Er.Message);
                }
            }
        }
        #endregion

        private void InitializeComponent() {
        }
        /// <summary>
        /// Here it listen after the right output to refresh the data.
        /// </summary>
        private void WB_InChanged(bool[] nyIndataID) {
            try {
                StopWatch sw = new StopWatch("ValueLabel");
                sw.Start();
                byte value = WB.getInData(IndataID, IndataPort);       
                // Only a changed byte goes through the Value setter, skipping clamping and redraw
                // when nothing moved.
                if (value != Value) Value = value;//Get the value from the data buffer
                sw.Stop();
                sw = null;
            } catch (Exception Er) {
                WB.NotifyAboutError("ValueLabel.WB_InChanged", Er.Message);
            }
        }

        private byte getMeanValueToNearestByte() {
            // An empty queue reads as 0, which then clamps to BitMin.
            if (ValueQueue.Count == 0) return 0;
            long Summation = 0;
            decimal MeanValue = 0;
            foreach (byte item in ValueQueue)               
                Summation += item;
            // Summation and Count are both integral, so the division truncates before the decimal
            // conversion; e.g. samples 10 and 11 give 10, not 10.5.
            MeanValue = Summation / ValueQueue.Count;
            return Convert.ToByte(Math.Round(MeanValue));
        }

        private decimal getMeanValueToDecimal() {
            if (ValueQueue.Count == 0) return 0;
            long Summation = 0;
            decimal MeanValue = 0;
            foreach (byte item in ValueQueue)
                Summation += item;
            MeanValue = Summation / ValueQueue.Count;
            return MeanValue;
        }        
    }
}
