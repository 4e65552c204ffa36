/*
 * Shows one input byte, read from the shared WhiteBoard by id and port, as a scaled number in a
 * panel of three labels: a name, the value and a unit. The value is found in two steps. The Value
 * setter clamps the raw byte, or the running mean, into the range between BitMin and BitMax.
 * DrawValue then maps it linearly onto ValueMin..ValueMax and writes it to the middle label. Two
 * Windows Forms timers add optional averaging over recent samples and a minimum interval between
 * display refreshes, and both tick on the UI thread. CTimeoutTimer polls Environment.TickCount on
 * a timer and raises Timeout once a set number of milliseconds has passed since Start.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

namespace JalnoNia
{
    /// <summary>
    /// cValue holds the clamped raw byte. The text in cText2 is always derived from it, or from the
    /// sample queue, by DrawValue, so every setter that changes scaling ends by redrawing.
    /// </summary>
    public class CValueText : Panel
    {
        byte cIndataID;         // insignalets id
        byte cIndataPort;
        Label cText1;           // Id
        Label cText2;           // insignalets värdetext
        Label cText3;           // Default text enhet ("motorvarv/min")
        /// <summary>
        /// BitMin and BitMax may be given in either order; a BitMin above BitMax makes the scale
        /// run backwards. Both must fit in a byte, because clamping converts them with
        /// Convert.ToByte.
        /// </summary>
        int cBitMin;            // bit-nivå där analogvärdet MIN ska motsvara P
        int cBitMax;            // bit-nivå där analogvärdet MAX ska motsvara P
        /// <summary>
        /// ValueMin is shown at BitMin and ValueMax at BitMax, whatever the order of the two
        /// bounds.
        /// </summary>
        int cValueMin;          // Min-analogvärde vid indatanivån 0
        int cValueMax;          // Max-analogvärde vid indatanivån 255
        byte cValue;            // Insignalens visade värde i binärt format

        /// <summary>
        /// Above 99 it switches on averaging, and the queue then keeps MeanValueOf/100 samples
        /// taken every 100 ms. For example, 1000 averages the last 10 samples, about one second.
        /// </summary>
        int cMeanValueOf;  // Medelvärde av senaste nivåerna på insignalen  
        Queue<byte> ValueQueue; // Lagring av senaste värden
        Timer MeanTimePullTimer;  // Timer som hämtar insignalens värde vid alla performance enheter (så att även kanalens medelvärde också kan räknas upp)
        /// <summary>
        /// Values of 100 or less leave throttling off, so every change is drawn at once.
        /// </summary>
        int cProhibitUpdateMs;  // Tidssträcka (millisek) som redovisningen av ett nytt värde är förbjuden            
        Timer ProhibitTimer;
        WhiteBoard WB;

        public CValueText()
        // Konstruktor, instansierar en ny ValueText                                             
        {
            InitializeComponent();
            WB = WhiteBoard.GetInstance();

            try
            {
                cText1 = new Label();
                cText2 = new Label();
                cText3 = new Label();
                // Both timers start disabled; only the MeanValueOf and ProhibitUpdateMs setters
                // turn them on.
                ValueQueue = new Queue<byte>();
                MeanTimePullTimer = new Timer();
                MeanTimePullTimer.Enabled = false;
                MeanTimePullTimer.Tick += new EventHandler(MeanTimePullTimer_Tick);
                ProhibitTimer = new Timer();
                ProhibitTimer.Enabled = false;
                ProhibitTimer.Tick += new EventHandler(ProhibitTimer_Tick);

                this.Controls.Add(cText1);
                this.Controls.Add(cText2);
                this.Controls.Add(cText3);
                cText1.Parent = this;
                cText2.Parent = this;
                cText3.Parent = this;
                // Placering/storleksanpassning av insignalsbeskrivning/värde/enhet
                ValueText_Resize(this, EventArgs.Empty);
                // The handler is called directly first, because Resize fires only on later size
                // changes.
                this.Resize += new EventHandler(ValueText_Resize);

                // Both handlers end up re-reading this control's input from WB and passing it
                // through the Value setter.
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                WB.COM.Online += new EventOnline(COM_Online);
                // Placeholder until the first DrawValue replaces it.
                cText2.Text = "0";
            }
            catch (Exception exc)
            {
                // Setup errors are reported to the WhiteBoard, not thrown to the form that creates
                // the control.
                WB.NotifyAboutError("ValueText.ValueText", exc.Message);
            }
            // Sits outside the try, so it runs even when setup above threw and was reported.
            TouchPad.RegisterControls(this);
        }
        //
        // ------------------------------------------  HÄNDELSER  ------------------------------------------
        //    
        private void COM_Online(object sender, EventArgs e)
        // Då COM-porten åter är uppkopplad ska värden på alla insignaler hämtas
        {
            // WB_InChanged never reads the flags. The array only fits the handler's signature, and
            // the call simply re-reads this control's input after a reconnect.
            bool[] K = new bool[25];
            for (byte i = 0; i < 25; i++ ) K[i] = true;
            WB_InChanged(K);
        }
        //
        private void MeanTimePullTimer_Tick(object sender, EventArgs e)
        // Fast intervall, kolla på insignalens värde (så att ev medelvärde också kan uppräknas)
        {
            // The timer is off while it works and is re-enabled only while cMeanValueOf > 1, so
            // setting MeanValueOf to 1 or less stops sampling after the next tick.
            MeanTimePullTimer.Enabled = false;
            byte B = WB.getInData(IndataID, IndataPort);
            if (cMeanValueOf > 1)
            {
                ValueQueue.Enqueue(B);
                // Trims the queue to cMeanValueOf / 100 samples using integer division: 1000 keeps
                // 10, 250 keeps 2.
                while (ValueQueue.Count > cMeanValueOf / 100)    // Plocka bort de gamla värdena i kön
                    ValueQueue.Dequeue();
                DrawValue();
                MeanTimePullTimer.Enabled = true;
            }
        }
        //
        private void ProhibitTimer_Tick(object sender, EventArgs e)
        // Redovisningen av insignalens aktuella nivå/medelvärde var senaste prohibitupdateMs millisekund
        {
            // DrawValue returns at once while ProhibitTimer is enabled. The timer is switched off
            // just for this call, so the display is refreshed exactly once per interval.
            ProhibitTimer.Enabled = false;
            DrawValue();
            ProhibitTimer.Enabled = true;
        }

        //
        // -------------------------------------------  PROPERTIES  -------------------------------------------
        //
        public string Text1
        // Genskrivning av insignalens namn/id
        {
            get { return cText1.Text; }
            set { cText1.Text = value; }
        }

        public string Text3
        // Redovisning av uppräkningsenhet
        {
            get { return cText3.Text; }
            set { cText3.Text = value; }
        }

        public byte IndataID
        // Insignalens id
        {
            get { return cIndataID; }
            set
            {
                try
                {
                    cIndataID = value;
                    // Reads with the new id and the current port. When id and port are set one
                    // after the other, the first read uses the old value of the other field.
                    Value = WB.getInData(IndataID, IndataPort);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("ValueText.IndataID", exc.Message);
                }
            }
        }
        //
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
                catch (Exception exc)
                {
                    WB.NotifyAboutError("ValueText.IndataPort", exc.Message);
                }
            }
        }
        //
        public int BitMin
        // bit-nivå där analogvärdet ValueMin ska motsvara
        {
            get { return cBitMin; }
            set
            {
                try
                {
                    // As in the other scale setters, re-assigning Value re-applies clamping and
                    // redraws with the new bound.
                    cBitMin = value;
                    Value = WB.getInData(IndataID, IndataPort);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("ValueText.BitMin", exc.Message);
                }
            }
        }
        //
        public int BitMax
        // bit-nivå där analogvärdet ValueMax ska motsvara
        {
            get { return cBitMax; }
            set
            {
                try
                {
                    cBitMax = value;
                    Value = WB.getInData(IndataID, IndataPort);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("ValueText.BitMax", exc.Message);
                }
            }
        }
        //
        public int ValueMin
        // Min-analogvärde vid indatanivån BitMin
        {
            get { return cValueMin; }
            set
            {
                try
                {
                    cValueMin = value;
                    Value = WB.getInData(IndataID, IndataPort);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("ValueText.ValueMin", exc.Message);
                }
            }
        }
        //
        public int ValueMax
        // Max-analogvärde vid indatanivån BitMax
        {
            get { return cValueMax; }
            set
            {
                try
                {
                    cValueMax = value;
                    Value = WB.getInData(IndataID, IndataPort);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("ValueText.ValueMax", exc.Message);
                }
            }
        }
        //
        public int MeanValueOf
        // Medelvärde av insignalernas aktuellt registrerade värde
        {
            get { return cMeanValueOf; }
            set
            {
                try
                {
                    cMeanValueOf = value;
                    // Only values above 99 start sampling, at a fixed 100 ms; smaller values leave
                    // the timer as it was.
                    if (value > 99)
                    {
                        MeanTimePullTimer.Interval = 100; // Kolla på in-signalernas värde vid intervaller
                        MeanTimePullTimer.Enabled = true;
                    } 
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("ValueText.MeanValueOf", exc.Message);
                }
            }
        }
        //
        public int ProhibitUpdateMs
        // Det måste gå minst ProhibitUpdateMs millisekunder mellan varje redovisad visning av insignalens aktuella nivå/medelvärde
        {
            get { return cProhibitUpdateMs; }
            set
            {
                try
                {
                    cProhibitUpdateMs = value;
                    // Above 100 ms the display stays frozen between ticks; otherwise the timer is
                    // stopped and DrawValue draws on every change.
                    if (value > 100)
                    {
                        ProhibitTimer.Interval = value;
                        ProhibitTimer.Enabled = true;
                    }
                    else ProhibitTimer.Enabled = false;
                    // When throttling has just been switched on, this call returns without
                    // drawing, and the first refresh comes at the first tick.
                    DrawValue();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("ValueText.ProhibitUpdateMs", exc.Message);
                }
            }
        }
        //
        public byte Value
        // Insignalens visade värde; påverkar inte själva bytevärdet i insignalen
        {
            get { return cValue; }
            set
            {
                try
                {
                    // In averaging mode the incoming value is ignored and cValue becomes the queue
                    // mean, clamped between the bounds and rounded. With bounds 0..255, a mean of
                    // 12.4 gives 12. For BitMax < BitMin the comparisons flip, so the result still
                    // lies between the two bounds.
                    if (cMeanValueOf > 99)
                        if (BitMax >= BitMin ? getMeanValueToDecimal() <= BitMin : getMeanValueToDecimal() >= BitMin)
                            cValue = Convert.ToByte(BitMin);
                        else
                            if (BitMax >= BitMin ? getMeanValueToDecimal() >= BitMax : getMeanValueToDecimal() <= BitMax)
                                cValue = Convert.ToByte(BitMax);
                            else
                                cValue = getMeanValueToNearestByte();
                    else
                    {
                        // Direct mode clamps into the range between the bounds. With BitMin 20 and
                        // BitMax 200, 10 becomes 20, 230 becomes 200 and 90 stays 90.
                        if (BitMax > BitMin)
                            if (value <= BitMax && value >= BitMin) cValue = value;
                            else
                            {
                                if (value <= BitMin)
                                    cValue = Convert.ToByte(BitMin);
                                if (value >= BitMax)
                                    cValue = Convert.ToByte(BitMax);
                            }
                        // Mirror case for a reversed scale. When BitMax equals BitMin neither
                        // branch runs, and cValue keeps its previous value.
                        if (BitMax < BitMin)
                            if (value >= BitMax && value <= BitMin) cValue = value;
                            else
                            {
                                if (value >= BitMin)
                                    cValue = Convert.ToByte(BitMin);
                                if (value <= BitMax)
                                    cValue = Convert.ToByte(BitMax);
                            }
                    }
                    DrawValue();
                }
                catch (Exception exc)
                {
                    // A bound outside 0..255 makes Convert.ToByte throw OverflowException, which
                    // ends up here together with the message box of current settings.
                    WB.NotifyAboutError("VT.Value", exc.Message);
                    MessageBox.Show("ValueLabel Error\n Thread" +
                                    System.Threading.Thread.CurrentThread.Name +
                                    "\nBitMin=" + BitMin +
                                    " BitMax=" + BitMax +
                                    " ValueMin=" + ValueMin +
                                    " ValueMax=" + ValueMax +
                                    " Value=" + cValue);
                }
            }
        }
        //
        private void DrawValue()
        // Ändrar värdefältet beroende på nytt värde i insignalen.
        {
            // While throttling is on, only ProhibitTimer_Tick gets past this check, because it
            // disables the timer first.
            if (ProhibitTimer.Enabled)
                return;

            decimal steg = 0;
            // Records the last stage reached, so the error box below can show where a failure
            // happened.
            int debug = 0; // sökning av fel

            try
            {
                // steg is the number of displayed units per raw step, and it stays 0 for equal
                // bounds to avoid dividing by zero. With ValueMin 0, ValueMax 1000, BitMin 50 and
                // BitMax 250 it is 1000/200 = 5.
                if (BitMax != BitMin)
                    steg = Convert.ToDecimal(ValueMax - ValueMin) / Convert.ToDecimal(BitMax - BitMin);
                debug = 1;

                if (cMeanValueOf > 99)
                {
                    debug = 2;
                    // Mean mode interpolates from BitMin using the unrounded mean. With the
                    // numbers above, a mean of 60.5 shows round(0 + 10.5 * 5) = 52, since 52.5
                    // rounds half to even.
                    if (BitMax >= BitMin ? getMeanValueToDecimal() <= BitMin : getMeanValueToDecimal() >= BitMin)
                        cText2.Text = Convert.ToString(ValueMin);
                    else 
                    if (BitMax >= BitMin ? getMeanValueToDecimal() >= BitMax : getMeanValueToDecimal() <= BitMax)
                        cText2.Text = Convert.ToString(ValueMax);
                    else
                    cText2.Text = Convert.ToString(Convert.ToInt32( // Visad text = ValueMin plus medelvärdets avstånd från BitMin gånger steget
                                        Math.Round(ValueMin + (getMeanValueToDecimal() - BitMin) * steg)));
                    debug = 3;
                }
                else
                {
                    // Direct mode interpolates from the BitMax end, which gives the same line.
                    // With the numbers above, Value 150 shows 1000 + 5 * (150 - 250) = 500.
                    if (BitMax > BitMin)
                    {
                        debug = 4;
                        if (Value <= BitMin)
                            cText2.Text = Convert.ToString(ValueMin);
                        else
                            if (Value >= BitMax)
                                cText2.Text = Convert.ToString(ValueMax);
                            else
                                cText2.Text = Convert.ToString(Convert.ToInt32( // Visad text = ValueMax skalat steget gånger värdediffen
                                            ValueMax + (steg * (Value - BitMax))));
                        debug = 5;
                    }
                    
                    if (BitMax < BitMin)  
                    {
                        debug = 6;
                        // With BitMin 200, BitMax 0, ValueMin 0 and ValueMax 100, steg is 100 / (0
                        // - 200) = -0.5. Value 40 then shows 100 - 0.5 * 40 = 80, and Value 200
                        // shows 0.
                        if (Value >= BitMax && Value <= BitMin) cText2.Text = Convert.ToString(Convert.ToInt32(
                                ValueMax + (steg * (Value - BitMax))));
                        else{
                            if (Value >= BitMin) cText2.Text = Convert.ToString(ValueMax);
                            if (Value <= BitMax) cText2.Text = Convert.ToString(ValueMin);
                        }
                        debug = 7;
                    }

                    // Equal bounds always show ValueMin.
                    if (BitMax == BitMin)
                        cText2.Text = Convert.ToString(ValueMin);
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("ValueText.DrawValue", exc.Message);

                // The box reports the scaling settings, the stage reached, the step and the
                // current mean, to help place the failure.
                MessageBox.Show("ValueText Error\n Thread" +
                                               System.Threading.Thread.CurrentThread.Name +
                                               "\nBitMin=" + BitMin +
                                               " BitMax=" + BitMax +
                                               " ValueMin=" + ValueMin +
                                               " ValueMax=" + ValueMax +
                                               " Value=" + cValue +
                                               " Debug=" + debug +
                                               " Step=" + steg +
                                               " MeanValue=" + getMeanValueToDecimal()
                                );
            }            
        }

        /// <summary>
        /// The colour is copied to all three labels as well as the panel, so the whole control
        /// changes together.
        /// </summary>
        public override Color BackColor
        // Panelens (och dess delkontrollers) bakgrundsfärg
        {
            get { return base.BackColor ; }
            set
            {
                try
                {
                    base.BackColor = value;
                    cText1.BackColor = value;
                    cText2.BackColor = value;         
                    cText3.BackColor = value;
                    this.Invalidate();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VT.BackColor", exc.Message);
                }
            }
        }
        //
        public override Color ForeColor
        // Panelens (och dess delkontrollers) förgrundsfärg
        {
            get { return base.ForeColor; }
            set
            {
                try
                {
                    base.ForeColor = value;
                    cText1.ForeColor = value;
                    cText2.ForeColor = value;
                    cText3.ForeColor = value;
                    this.Invalidate();
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VT.ForeColor", exc.Message);
                }
            }
        }
        //
        public Font FontSettings
        // Ändrar fonten/fontstorlek på den komponenten
        {
            get { return cText1.Font; }
            set
            {
                try
                {
                    // Each label gets its own new Font built from the name, size and style of the
                    // given one. The getter returns the first label's font.
                    cText1.Font = new Font(value.Name, value.Size, value.Style);
                    cText2.Font = new Font(value.Name, value.Size, value.Style);
                    cText3.Font = new Font(value.Name, value.Size, value.Style);
                    this.Invalidate();
                    // Layout is redone after the font change.
                    ValueText_Resize(this, EventArgs.Empty);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("VT.Font", exc.Message);
                }
            }
        }
        //
        private void InitializeComponent()
        {
        }
        //
        //  -------------------------------------------  METHODS  --------------------------------------------
        //
        private void ValueText_Resize(object sender, EventArgs e)
        // Relativ/proportionell fördelning vid formändring.        
        {
            try
            {
                // Width is split 60/20/20 between name, value and unit. A 200-pixel panel puts the
                // value at 120..160 and the unit at 160..200, with each label as tall as the
                // panel.
                cText1.Left = 0;
                cText1.Width = Convert.ToInt32(Width * 0.6);
                cText1.Top = 0;
                cText1.Height = Height;
                cText1.TextAlign = ContentAlignment.TopLeft;

                cText2.Left = Convert.ToInt32(Width * 0.6);
                cText2.Width = Convert.ToInt32(Width * 0.2);
                cText2.Top = 0;
                cText2.Height = Height;
                cText2.TextAlign = ContentAlignment.TopCenter;

                cText3.Left = Convert.ToInt32(Width * 0.8);
                cText3.Width = Convert.ToInt32(Width * 0.2);
                cText3.Top = 0;
                cText3.Height = Height;
                cText3.TextAlign = ContentAlignment.TopRight;

            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VT.ValueText_Resize", exc.Message);
            }
        }
        //
        private void WB_InChanged(bool[] nyIndataID)
        // Brevbäraren har levererat nya/ändrade bytes i inkommande data
        {
            try
            {
                // The read-and-assign is wrapped in a StopWatch that is started and stopped around
                // it.
                StopWatch T = new StopWatch("VT");
                T.Start();
                byte N = WB.getInData(IndataID, IndataPort);
                // Assigning only on a change avoids redrawing for repeats of the same byte. In
                // averaging mode the setter recomputes from the queue whatever N is.
                if (N != Value) Value = N;
                T.Stop();
                T = null;
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("VT.WB_InChanged", exc.Message);
            }
        }
        //
        private byte getMeanValueToNearestByte()
        // Beräknar byteinsignalens medelvärde utifrån det värde är är inskrivet i inBuffer

        {
            // An empty queue gives 0.
            if (ValueQueue.Count == 0) 
                return 0;

            long L = 0;
            decimal D = 0;

            foreach (byte k in ValueQueue)
                L = L + k;

            D = Convert.ToDecimal(L) / ValueQueue.Count;
            // The bytes are summed in a long, and Math.Round on a decimal rounds half to even:
            // samples 10 and 11 average 10.5, which becomes 10.
            return Convert.ToByte(Math.Round(D));
        }
        //
        private decimal getMeanValueToDecimal()
        // Beräknar byteinsignalens medelvärde utifrån det värde är är inskrivet i inBuffer
        {
            long L = 0;
            decimal D = 0;

            foreach (byte k in ValueQueue)
                L = L + k;

            // An empty queue gives 0, so until the first sample arrives the averaging comparisons
            // treat the mean as 0.
            if (ValueQueue.Count > 0)
                D = Convert.ToDecimal(L) / ValueQueue.Count;
            else
                D = 0;

            return D;
        }
    }

    //
    //  -------------------------------------------  CTimerout  --------------------------------------------
    //
    class CTimeoutTimer
    {
        #region Fält
        public delegate void TimeoutHandler(Object sender, EventArgs e);
        /// <summary>
        /// Raised at most once per Start, from the timer tick on the UI thread.
        /// </summary>
        public event TimeoutHandler Timeout;
        Timer Timer;
        long msTimeout;
        /// <summary>
        /// Environment.TickCount taken at the last Start. Elapsed time is found by int subtraction,
        /// which stays correct across the counter's wrap-around.
        /// </summary>
        int startTicks;
        bool running;
        int msRes = 10;
        #endregion

        #region Konstruktorer
        /// <summary>
        /// The timer is only configured here; Start enables it.
        /// </summary>
        public CTimeoutTimer(int msResolution)
        {
            Timer = new Timer();
            Timer.Tick += new EventHandler(evaluateOnTick);
            // The poll interval has a floor of 10 ms: a resolution of 5 gives 10.
            Timer.Interval = Math.Max(10, msResolution); // 10ms lägsta
        }
        #endregion

        #region Metoder
        private void evaluateOnTick(object sender, EventArgs e)
        {
            // The timeout is checked only on ticks, so Timeout can fire up to one interval late. A
            // resolution of 50 and a timeout of 120 fire at the tick near 150 ms.
            if (running && (Environment.TickCount - startTicks >= msTimeout))
            {
                // running is cleared before raising the event, so the event is not repeated and a
                // handler may call Start again. The timer keeps ticking idly until Stop.
                running = false;
                Timeout(this, new EventArgs());
            }
        }
        /// <summary>
        /// Calling Start while running restarts the count from now with the new timeout.
        /// </summary>
        public void Start(long timeout)
        {
            msTimeout = timeout;
            startTicks = Environment.TickCount;
            running = true;
            Timer.Enabled = true;
        }
        public void Stop() { running = false; Timer.Enabled = false; }
        public bool isRunning() { return running; }
        /// <summary>
        /// Counts from the last Start and keeps growing after Stop or a timeout.
        /// </summary>
        public int getMsElapsed() { return Environment.TickCount - startTicks; }

        #endregion
    }
}
