/*
 * Shows the connection state of the shared WB.COM link as a panel filling its parent, with a
 * headline, a detail line, a Reconnect button and a Run Offline button. The constructor subscribes
 * to the Online, Offline, Connecting and TimeOut events of WB.COM and starts in the offline
 * display. Each handler repaints the texts, colours and button visibility, brings the panel to the
 * front and shows and maximizes WB.GrundForm. Only the Online handler starts timer1, whose first
 * tick hides the panel, so CONNECTED stays up for about two seconds. The CatchTimeoutFrom methods
 * move a status reported on another thread onto the UI thread before calling the matching WB.COM
 * method.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using selrivan.LowLevel.CanCom;
namespace JalnoNia
{
    public class TimeOutForm : Panel
    {
        private Panel panel1;
        public Label label2;
        public Label label1;
        private Label TimeLeftLabel;
        /// <summary>
        /// One-shot auto-hide timer: enabled only by COM_Online, disabled by every other state
        /// handler and by its own tick.
        /// </summary>
        protected System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
        protected System.Windows.Forms.Timer TryRecconectBeforeLongTimeout = new System.Windows.Forms.Timer();
        private Panel panel2;
        private Button ReconnectBtn;
        /// <summary>
        /// Shared WhiteBoard singleton giving access to the COM link, the main form and error
        /// reporting.
        /// </summary>
        private WhiteBoard WB;
        private Button RunOffline;

        public TimeOutForm(int LongTimeout)
        {
            this.Dock = DockStyle.Fill;
            InitializeComponent();
            WB = WhiteBoard.GetInstance();

            try
            {
                timer1.Interval = 2000;
                timer1.Tick += new System.EventHandler(this.timer1_Tick);
                WB.COM.TimeOut += new EventTimeOut(this.COM_TimeOut);
                WB.COM.Offline += new EventOffline(this.COM_Offline);
                WB.COM.Online += new EventOnline(COM_Online);
                WB.COM.Connecting += new EventConnecting(COM_Connecting);
                // Sets the starting display to NO CONNECTION, with both buttons visible, before
                // any COM event has arrived.
                this.COM_Offline(this, EventArgs.Empty);

            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("TimeOut.TimeOut", ex.Message);
            }
        }

        private void COM_Online(object sender, System.EventArgs e)
        {
            try
            {
                this.label1.Text = "CONNECTED";
                this.label2.Text = "You are now connected";
                this.panel1.BackColor = System.Drawing.Color.Chartreuse;
                panel2.BackColor = Color.Chartreuse;
                this.ReconnectBtn.Visible = false;
                this.RunOffline.Visible = false;
                // If an Online event arrives while the countdown runs, the countdown is not
                // restarted, so the panel hides 2000 ms after the first one.
                if (!this.timer1.Enabled)
                {
                    this.timer1.Enabled = true;
                }
                this.BringToFront();
                this.Show();
                WB.GrundForm.Show();
                WB.GrundForm.WindowState = FormWindowState.Maximized;

            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("TimeOut.COM_Connected", ex.Message);
            }
        }
        private void COM_Offline(object sender, System.EventArgs e)
        {
            try
            {
                this.label1.Text = "NO CONNECTION";
                this.label2.Text = "";
                this.panel1.BackColor = System.Drawing.Color.SteelBlue;
                this.panel2.BackColor = Color.SteelBlue;
                // Disabling the timer cancels any pending auto-hide, so a NO CONNECTION screen
                // that replaces CONNECTED stays visible.
                this.timer1.Enabled = false;
                ReconnectBtn.Visible = true;
                RunOffline.Visible = true;
                this.BringToFront();
                this.Show();
                WB.GrundForm.Show();
                WB.GrundForm.WindowState = FormWindowState.Maximized;

            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("TimeOut.COM_Offline", ex.Message);
            }
        }
        private void COM_Connecting(object sender, System.EventArgs e)
        {
            try
            {
                this.label1.Text = "CONNECTING";
                this.label2.Text = "Trying to connect";
                this.panel1.BackColor = System.Drawing.Color.SteelBlue;
                this.panel2.BackColor = Color.SteelBlue;
                // While connecting, both buttons are hidden, so a reconnect cannot be started
                // twice.
                this.timer1.Enabled = false;
                this.ReconnectBtn.Visible = false;
                this.RunOffline.Visible = false;
                this.BringToFront();
                this.Show();
                WB.GrundForm.Show();
                WB.GrundForm.WindowState = FormWindowState.Maximized;

            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("TimeOut.COM_Connecting", ex.Message);
            }
        }
        private void COM_TimeOut(object sender, System.EventArgs e)
        {
            try
            {
                this.label1.Text = "TIME OUT";
                this.label2.Text = "Trying to connect";
                this.panel1.BackColor = System.Drawing.Color.SteelBlue;
                this.panel2.BackColor = Color.SteelBlue;
                this.timer1.Enabled = false;
                this.ReconnectBtn.Visible = false;
                // After a timeout only Run Offline is offered; Reconnect stays hidden.
                this.RunOffline.Visible = true;
                this.BringToFront();
                this.Show();
                WB.GrundForm.Show();
                WB.GrundForm.WindowState = FormWindowState.Maximized;

            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("TimeOut.COM_TimeOut", ex.Message);
            }
        }
        private delegate void CatchTimeoutFromComThreadDelegate(E_ComStatus status);
        /// <summary>
        /// Called from a worker thread with a status value; it must end up running on the control's
        /// UI thread because the handlers touch controls.
        /// </summary>
        public void CatchTimeoutFromComThread(E_ComStatus status)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke queues the same call on the UI thread and returns without waiting;
                // the queued call sees InvokeRequired false and falls through to the switch.
                this.BeginInvoke(new CatchTimeoutFromComThreadDelegate(this.CatchTimeoutFromComThread), new object[] { status });
                return;
            }
            // Throws InvalidOperationException unless the current thread is named "Main", so the
            // application must name its UI thread that way before statuses arrive.
            EnsureMainGuiThread();
            switch (status)
            {
                case E_ComStatus.E_Connecting:
                    WB.COM.OnConnecting(EventArgs.Empty);
                    break;
                case E_ComStatus.E_Disconnecting:
                    WB.COM.OnDisconnecting(EventArgs.Empty);
                    break;
                case E_ComStatus.E_Offline:
                    WB.COM.OnOffline(EventArgs.Empty);
                    break;
                case E_ComStatus.E_Online:
                    WB.COM.OnOnline(EventArgs.Empty);
                    break;
                // A timeout is also reported through NotifyAboutError with an empty message;
                // status values not listed in the switch do nothing.
                case E_ComStatus.E_Timeout:
                    WB.COM.OnTimeOut(EventArgs.Empty);
                    WB.NotifyAboutError("CatchTimeoutFromComThread -->Timeout request: ", "");
                    break;
            }
        }

        private delegate void CatchTimeoutFromWatchDogThreadDelegate(E_ComStatus status);
        /// <summary>
        /// Same routing as CatchTimeoutFromComThread; only the source text passed to
        /// NotifyAboutError on timeout differs.
        /// </summary>
        public void CatchTimeoutFromWatchDogThread(E_ComStatus status)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new CatchTimeoutFromWatchDogThreadDelegate(this.CatchTimeoutFromWatchDogThread), new object[] { status });
                return;
            }
            EnsureMainGuiThread();
            switch (status)
            {
                case E_ComStatus.E_Connecting:
                    WB.COM.OnConnecting(System.EventArgs.Empty);
                    break;
                case E_ComStatus.E_Disconnecting:
                    WB.COM.OnDisconnecting(System.EventArgs.Empty);
                    break;
                case E_ComStatus.E_Offline:
                    WB.COM.OnOffline(System.EventArgs.Empty);
                    break;
                case E_ComStatus.E_Online:
                    WB.COM.OnOnline(System.EventArgs.Empty);
                    break;
                case E_ComStatus.E_Timeout:
                    WB.COM.OnTimeOut(System.EventArgs.Empty);
                    WB.NotifyAboutError("CatchTimeoutFromWatchDogThread -->Timeout request: ", "");
                    break;
            }
        }

        private void LongTimeoutTimer_Tick(object sender, System.EventArgs e)
        {
            try
            {
                WB.COM.Stop();
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("TimeOut.COM_TimeOut", ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.RunOffline = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ReconnectBtn = new System.Windows.Forms.Button();
            this.TimeLeftLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.LightCoral;
            this.panel1.Controls.Add(this.RunOffline);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.TimeLeftLabel);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 320);
            // 
            // RunOffline
            // 
            this.RunOffline.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.RunOffline.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.RunOffline.Location = new System.Drawing.Point(59, 254);
            this.RunOffline.Name = "RunOffline";
            this.RunOffline.Size = new System.Drawing.Size(122, 63);
            this.RunOffline.TabIndex = 6;
            this.RunOffline.Text = "Run Offline";
            this.RunOffline.Click += new System.EventHandler(this.OfflineBtn_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ReconnectBtn);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 129);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(240, 103);
            // 
            // ReconnectBtn
            // 
            this.ReconnectBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ReconnectBtn.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
            this.ReconnectBtn.Location = new System.Drawing.Point(0, 0);
            this.ReconnectBtn.Name = "ReconnectBtn";
            this.ReconnectBtn.Size = new System.Drawing.Size(240, 103);
            this.ReconnectBtn.TabIndex = 4;
            this.ReconnectBtn.Text = "Reconnect";
            this.ReconnectBtn.Visible = false;
            this.ReconnectBtn.Click += new System.EventHandler(this.ReconnectBtn_Click);
            // 
            // TimeLeftLabel
            // 
            this.TimeLeftLabel.Location = new System.Drawing.Point(11, 193);
            this.TimeLeftLabel.Name = "TimeLeftLabel";
            this.TimeLeftLabel.Size = new System.Drawing.Size(42, 20);
            this.TimeLeftLabel.Visible = false;
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Font = new System.Drawing.Font("Arial", 10.25F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(0, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(240, 67);
            this.label2.Text = "Text";
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Tahoma", 20F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 62);
            this.label1.Text = "TimeOut";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // TimeOutForm
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.panel1);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "TimeOutForm";
            this.Text = "TimeOut";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #region Eventhandlers
        /// <summary>
        /// Disabling the timer first makes the hide happen once per Online event rather than every
        /// 2000 ms.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            try
            {
                this.timer1.Enabled = false;
                this.Hide();
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("TimeOut.timer1_Tick", ex.Message);
            }
        }
        private void CloseBtn_Click(object sender, System.EventArgs e)
        {
            this.Hide();
        }
        private void ReconnectBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The CONNECTING display is applied and Update() repaints it immediately, so it is
                // drawn before the following COM calls run on this same thread.
                COM_Connecting(this, EventArgs.Empty);
                this.Update();
                WB.COM.Stop();
                // Applies CONNECTING again after Stop, which overrides anything a status event
                // raised during Stop left on the panel.
                COM_Connecting(this, EventArgs.Empty);
                // The watchdog is refreshed on both sides of Start.
                WB.updateWatchdog();
                WB.COM.Start();
                WB.updateWatchdog();

                WB.SaveConnectionStatusToFile("ReconnectBtn_Click");

            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("TimeOut.ReconnectBtn_Click", ex.Message);
            }
        }
        /// <summary>
        /// Each click opens a new RunOfflineForm without waiting for it to close.
        /// </summary>
        private void OfflineBtn_Click(object sender, System.EventArgs e)
        {
            RunOfflineForm rof = new RunOfflineForm();
            rof.Show();
        }

        private void EnsureMainGuiThread()
        {
            if (System.Threading.Thread.CurrentThread.Name != "Main")
                throw new System.InvalidOperationException("This code must execute on the main GUI thread");
        }
        #endregion
    }
}
