/*
 * Panel whose docked inner Label shows one decimal reading from the shared Victron source, chosen
 * by ValueType. In direct mode each VictronDataChanged or COM Online event reads the value, stores
 * it in Value and draws it at once. Setting MeanValueOf above 99 starts a 100 ms poll that keeps a
 * queue of recent readings and draws their mean, and events are ignored while that poll timer
 * runs. Setting ProhibitUpdateMs above 100 throttles drawing, since DrawValue does nothing while
 * ProhibitTimer is enabled, so the label then changes only on that timer's ticks.
 */
namespace JalnoNia {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public class CVictronValueLabel : Panel {
        private byte cIndataID;
        private byte cIndataPort;
        /// <summary>
        /// Decimal places passed to Math.Round when drawing; starts at 1.
        /// </summary>
        private int cNumberOfDecimals = 1;
        public Label cText2;
        public E_VictronValues ValueType;
        private decimal cValue;
        /// <summary>
        /// Averaging setting; samples are taken 100 ms apart and the queue keeps MeanValueOf / 100
        /// of them, so it acts as a window length in milliseconds.
        /// </summary>
        private decimal cMeanValueOf;
        /// <summary>
        /// Recent polled readings, oldest first; only the averaging poll adds to it.
        /// </summary>
        private Queue<Decimal> ValueQueue;
        private Timer MeanTimePullTimer;
        /// <summary>
        /// Throttle interval in milliseconds; 100 or less means no throttling.
        /// </summary>
        private int cProhibitUpdateMs;
        private Timer ProhibitTimer;
        private WhiteBoard WB;

        public CVictronValueLabel() {
            InitializeComponent();
            WB = WhiteBoard.GetInstance();
            try {
                cText2 = new Label();
                this.Controls.Add(cText2);
                cText2.Parent = this;
                cText2.Dock = DockStyle.Fill;
                MeanTimePullTimer = new Timer();
                MeanTimePullTimer.Enabled = false;
                MeanTimePullTimer.Tick += new EventHandler(MeanTimePullTimer_Tick);
                ValueQueue = new Queue<decimal>();
                ProhibitTimer = new Timer();
                ProhibitTimer.Enabled = false;
                ProhibitTimer.Tick += new EventHandler(ProhibitTimer_Tick);
                // Both event sources are reached through the WhiteBoard, so a missing COM or
                // Victron object ends up in the catch below and no handler is attached.
                WB.COM.Online += new EventOnline(COM_Online);
                WB.Victron.VictronDataChanged += new EventVictronDataChanged(Victron_VictronDataChanged);

                cText2.Text = "0";
            }
            catch (Exception exc) {
                WB.NotifyAboutError("CVictronValueLabel.ValueLabel", exc.Message);
            }
        }

        private void Victron_VictronDataChanged() {
            try {
                // While the averaging poll runs, the poll supplies readings and events leave
                // cValue alone.
                if (MeanTimePullTimer.Enabled) {
                    return;
                }
                if (WB.Victron == null)
                {
                    return;
                }
                // Any other ValueType sets nothing here, so the label keeps its last text.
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
            catch (Exception exc) {
                WB.NotifyAboutError("CVictronValueLabel.Victron_VictronDataChanged", exc.Message);
            }
        }

        private void COM_Online(object sender, EventArgs e) {
            // Reuses the data handler so the label reads a fresh value when the connection comes
            // online.
            Victron_VictronDataChanged();
        }

        private void MeanTimePullTimer_Tick(object sender, EventArgs e) {
            // Returning before the timer is disabled keeps the poll ticking until a Victron object
            // exists.
            if (WB.Victron == null)
            {
                return;
            }

            // The timer is re-enabled below only if MeanValueOf is still above 99, so lowering it
            // stops the poll after the next tick and events drive the label again.
            MeanTimePullTimer.Enabled = false;
            Decimal value = new Decimal(0);
            switch (ValueType)
            {
                case E_VictronValues.DC_VOLTAGE:
                    value = WB.Victron.getDcVolage();
                    break;
                case E_VictronValues.DC_CURRENT_USED:
                    value = WB.Victron.getDcCurrentUsed();
                    break;
                case E_VictronValues.DC_CURRENT_FROM_CHARGER:
                    value = WB.Victron.getDcCurrentFromCharger();
                    break;
                default:
                    value = new Decimal(0);
                    break;
            }
            if (this.cMeanValueOf > new Decimal(99)) {
                ValueQueue.Enqueue(value);
                // The count is compared with a decimal, e.g. 250 gives 2.5, so three samples are
                // cut to two and two remain, which means the window is rounded down.
                while (ValueQueue.Count > this.cMeanValueOf / 100) {
                    ValueQueue.Dequeue();
                }
                DrawValue();
                MeanTimePullTimer.Enabled = true;
            }
        }

        private void ProhibitTimer_Tick(object sender, EventArgs e) {
            // The timer is disabled only for this call so DrawValue's guard lets one draw through,
            // then throttling resumes.
            ProhibitTimer.Enabled = false;
            DrawValue();
            ProhibitTimer.Enabled = true;
        }

        public Decimal MeanValueOf {
            get {
                return this.cMeanValueOf;
            }
            set {
                try {
                    this.cMeanValueOf = value;
                    // A value of 99 or less does not stop the timer here; the next tick stops it.
                    if (value > 99) {
                        MeanTimePullTimer.Interval = 100;
                        MeanTimePullTimer.Enabled = true;
                    }
                }
                catch (Exception exc) {
                    WB.NotifyAboutError("ValueText.MeanValueOf", exc.Message);
                }
            }
        }

        public int ProhibitUpdateMs {
            get {
                return this.cProhibitUpdateMs;
            }
            set {
                try {
                    this.cProhibitUpdateMs = value;
                    if (value > 100) {
                        ProhibitTimer.Interval = value;
                        ProhibitTimer.Enabled = true;
                    }
                    else {
                        ProhibitTimer.Enabled = false;
                    }
                    // When throttling was just turned on, this call returns at once and the first
                    // draw comes at the first tick.
                    DrawValue();
                }
                catch (Exception exc) {
                    WB.NotifyAboutError("CVictronValueLabel.ProhibitUpdateMs", exc.Message);
                }
            }
        }

        public int numberOfDecimals {
            get {
                return cNumberOfDecimals;
            }
            set {
                try {
                    cNumberOfDecimals = value;
                }
                catch (Exception exc) {
                    WB.NotifyAboutError("numberOfDecimals.ProhibitUpdateMs", exc.Message);
                }
            }
        }

        public decimal Value {
            get {
                return this.cValue;
            }
            set {
                try {
                    this.cValue = value;
                    // Draws at once unless throttled; in averaging mode the mean is drawn rather
                    // than this value.
                    DrawValue();
                }
                catch (Exception exc) {
                    WB.NotifyAboutError("CVictronValueLabel.Value", exc.Message);
                    System.Windows.Forms.MessageBox.Show("CVictronValueLabel Error\n Thread" + System.Threading.Thread.CurrentThread.Name + "\n" + exc.Message);
                }
            }
        }

        private void DrawValue() {
            if (ProhibitTimer.Enabled) {
                return;
            }
            try {
                // The mean path is taken only while averaging is on (MeanValueOf above 99) and the
                // queue holds at least one sample. Otherwise the last single value is drawn.
                if (cMeanValueOf > 99 && ValueQueue.Count > 0) {
                    // Math.Round on decimal rounds halves to even by default, so 12.25 with one
                    // decimal gives 12.2; a decimal count outside 0 to 28 throws and is reported
                    // below.
                    cText2.Text = Math.Round(getMeanValueToDecimal(), numberOfDecimals).ToString();
                }
                else {
                    cText2.Text = Math.Round(cValue, numberOfDecimals).ToString();
                }
            }
            catch (Exception exc) {
                WB.NotifyAboutError("CVictronValueLabel.DrawValue", exc.Message);
                System.Windows.Forms.MessageBox.Show("CVictronValueLabel Error\n Thread" + System.Threading.Thread.CurrentThread.Name + "\n" + exc.Message);
            }
        }

        public override System.Drawing.Color BackColor {
            get {
                return base.BackColor;
            }
            set {
                try {
                    base.BackColor = value;
                    // The inner label fills the panel and covers it, so colors must be copied onto
                    // it to be seen.
                    cText2.BackColor = value;
                    this.Invalidate();
                }
                catch (Exception exc) {
                    WB.NotifyAboutError("CVictronValueLabel.BackColor", exc.Message);
                }
            }
        }

        public override System.Drawing.Color ForeColor {
            get {
                return base.ForeColor;
            }
            set {
                try {
                    base.ForeColor = value;
                    cText2.ForeColor = value;
                    this.Invalidate();
                }
                catch (Exception exc) {
                    WB.NotifyAboutError("CVictronValueLabel.ForeColor", exc.Message);
                }
            }
        }

        public System.Drawing.Font FontSettings {
            get {
                return cText2.Font;
            }
            set {
                try {
                    // A new Font is built from the given name, size and style instead of keeping
                    // the passed object.
                    cText2.Font = new System.Drawing.Font(value.Name, value.Size, value.Style);
                    this.Invalidate();
                }
                catch (Exception exc) {
                    WB.NotifyAboutError("CVictronValueLabel.Font", exc.Message);
                }
            }
        }

        private void InitializeComponent() {
        }

        private decimal getMeanValueToNearestByte() {
            decimal sum = new decimal(0);
            decimal mean = new decimal(0);
            foreach (decimal element in ValueQueue) {
                sum = sum + element;
            }
            mean = sum / ValueQueue.Count;
            return mean;
        }

        /// <summary>
        /// Divides by the queue count, so callers must make sure the queue is not empty, as
        /// DrawValue does.
        /// </summary>
        private decimal getMeanValueToDecimal() {
            decimal sum = new decimal(0);
            decimal mean = new decimal(0);
            foreach (decimal element in ValueQueue) {
                sum = sum + element;
            }
            mean = sum / ValueQueue.Count;
            return mean;
        }

    }

}
