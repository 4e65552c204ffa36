/*
 * Shows the current time in a label inside a panel and opens a date-and-time form when the label
 * is pressed. A 500 ms timer rebuilds the text on each tick as hours and minutes, plus seconds
 * when VisaSekunder is true, each padded to two digits. Pressing the label shows the shared form
 * kept on the WhiteBoard, creating it on the first press. ExitTimer, when enabled, brings the main
 * panel back to the front once after two seconds.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using Timer = System.Windows.Forms.Timer;

namespace JalnoNia {
    public class SetTime : Panel {
        #region Field
        private string cName;
        private bool cVisaSekunder;
        private Label cText1;
        private Timer ExitTimer;
        private string AppPath;
        private WhiteBoard WB;
        private Timer Update_time = null;
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool SetCursorPos(int X, int Y);
        private Timer TriggFilterTimer = new Timer();
        #endregion

        #region Constructor
        public SetTime() {
            try {
                WB = WhiteBoard.GetInstance();
                cText1 = new Label();
                //The order is very important. If the order is wrong the label will be shadowed by the panel and not visable.
                this.Controls.Add(this.cText1);
                cText1.Parent = this;
                cText1.Left = 0;
                // The label's size comes from the panel's size at construction and is not
                // recalculated later, so it covers the left 60 percent of the panel as it was
                // then.
                cText1.Width = Convert.ToInt32(this.Width * 0.6);
                cText1.Top = 0;
                cText1.Height = this.Height;
                cText1.TextAlign = ContentAlignment.TopLeft;
                cText1.BackColor = Color.AliceBlue;
                // The timer is disabled while its handler is attached and its interval set, then
                // enabled to start ticking.
                Update_time = new Timer();
                Update_time.Enabled = false;
                Update_time.Tick += new EventHandler(Update_time_Tick);
                Update_time.Interval = 500;
                Update_time.Enabled = true;
                // Directory of the running assembly's first module.
                AppPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                cText1.MouseDown += new MouseEventHandler(cText1_MouseDown);
                cName = "";
                cVisaSekunder = true;
                
                ExitTimer = new Timer();
                ExitTimer.Interval = 2000;
                ExitTimer.Tick += new EventHandler(ExitTimer_Tick);
            } catch (Exception Er) {//Handling exception and send report to class StatusReport.
                // WB is assigned inside the try, so it may still be null here if GetInstance
                // itself threw.
                if (WB != null)WB.NotifyAboutError("SetTime.SetTime", Er.Message);
            }
            // Outside the try, so the control is registered even when construction throws partway
            // through.
            TouchPad.RegisterControls(this);
        }
        #endregion

        #region Events
        private void cText1_MouseDown(object sender, MouseEventArgs e) {
            try {
                WB.updateWatchdog();
                // The form is created only once and kept on the WhiteBoard, so later presses show
                // the same instance again.
                if (WB.SetTimeForm == null) WB.SetTimeForm = new SetDateTime();
                WB.SetTimeForm.Show();
                WB.SetTimeForm.BringToFront();
            }
            catch (Exception Er) {
                WB.NotifyAboutError("SetTime.OnMouseDown", Er.Message);
            }
        }
        private void Update_time_Tick(object sender, EventArgs e) {
            // Restarting at the end means the next tick comes 500 ms after this update finishes
            // rather than after it began.
            Update_time.Enabled = false;
            string tid;
            // Single digits get a leading zero: at 9:05:07 the text becomes "09:05:07", or "09:05"
            // when seconds are hidden.
            if (DateTime.Now.Hour < 10) tid = "0" + DateTime.Now.Hour; else tid = Convert.ToString(DateTime.Now.Hour);
            tid = tid + ":";
            if (DateTime.Now.Minute < 10) tid = tid + "0" + DateTime.Now.Minute; else tid = tid + DateTime.Now.Minute;
            // VisaSekunder is read on every tick, so a change shows within half a second.
            if (VisaSekunder) {
                tid = tid + ":";
                if (DateTime.Now.Second < 10) tid = tid + "0" + DateTime.Now.Second; else tid = tid + DateTime.Now.Second;
            }
            cText1.Text = tid;
            Update_time.Enabled = true;
        }
        #endregion

        #region Properties
        public Font FontSettings {
            get { return (cText1.Font); }
            set {
                try {
                    cText1.Font = new Font(value.Name, value.Size, value.Style);
                    this.Invalidate();
                } catch (Exception Er) {
                    WB.NotifyAboutError("SetTime.Font", Er.Message);
                }
            }
        }
        /// <summary>
        /// The name of the form that is connected to.
        /// </summary>
        public string Name {
            // Declared without override, this hides the inherited Control.Name; it only stores a
            // string and does not rename the control.
            get { return (cName); }
            set { cName = value; }
        }
        /// <summary>
        /// This sets to include instant value with sekunder
        /// </summary>
        public bool VisaSekunder {
            get { return (cVisaSekunder); }
            set { cVisaSekunder = value; }
        }
        #endregion
        private void ExitTimer_Tick(object sender, EventArgs e) {
            try {
                WB.updateWatchdog();
                if (WB.GrundForm != null) WB.GrundForm.Form1Panel.BringToFront();
                // Disabling the timer here makes each enabling of ExitTimer fire once.
                ExitTimer.Enabled = false;
            }
            catch (Exception Er) {
                WB.NotifyAboutError("SetTime.ExitTimer_Tick", Er.Message);
            }
        }
    }
}
