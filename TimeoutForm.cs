/*
 * A full-size panel that shows the connection state of WB.COM and offers Reconnect and Run Offline
 * actions. The constructor subscribes handlers to COM's TimeOut, Offline, Online and Connecting
 * events, then draws the offline state so the panel starts visible. Each handler rewrites the
 * labels and colours, picks which buttons show, and brings the panel and WB.GrundForm forward.
 * Worker threads report a status through the two Catch methods, which re-post themselves to the UI
 * thread and then call COM's matching On* method. timer1 hides the panel two seconds after an
 * Online status.
 */
namespace JalnoNia
{
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    public class TimeOutForm : Panel
    {
        private Panel panel1;
        public Label label2;
        public Label label1;
        /// <summary>
        /// One-shot hide timer with Interval 0x7d0 = 2000 ms. Only COM_Online starts it, and the
        /// other status handlers stop it, so a pending hide cannot remove an offline, connecting or
        /// time-out screen.
        /// </summary>
        protected System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
        protected System.Windows.Forms.Timer TryRecconectBeforeLongTimeout = new System.Windows.Forms.Timer();
        private Label TimeLeftLabel;
        private Panel panel2;
        private Button ReconnectBtn;
        private WhiteBoard WB;
        private Button RunOffline;

        /// <summary>
        /// Handlers are attached inside the try, so if one subscription throws, the later ones are
        /// skipped and the error is only passed to NotifyAboutError. The direct COM_Offline call at
        /// the end sets the initial NO CONNECTION look before any event arrives.
        /// </summary>
        public TimeOutForm(int LongTimeout)
        {
            this.Dock = DockStyle.Fill;
            this.InitializeComponent();
            TouchPad.RegisterControls(this);
            this.WB = WhiteBoard.GetInstance();
            try
            {
                this.timer1.Interval = 0x7d0;
                this.timer1.Tick += new EventHandler(this.timer1_Tick);
                this.WB.COM.TimeOut += new EventTimeOut(this.COM_TimeOut);
                this.WB.COM.Offline += new EventOffline(this.COM_Offline);
                this.WB.COM.Online += new EventOnline(this.COM_Online);
                this.WB.COM.Connecting += new EventConnecting(this.COM_Connecting);
                this.COM_Offline(this, EventArgs.Empty);
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("TimeOut.TimeOut", exception.Message);
            }
        }

        /// <summary>
        /// This is the only state in which the panel removes itself, through timer1. The Enabled
        /// check leaves a running timer alone, so a repeated Online event does not restart the
        /// two-second count.
        /// </summary>
        private void COM_Online(object sender, EventArgs e)
        {
            try
            {
                this.label1.Text = "CONNECTED";
                this.label2.Text = "You are now connected";
                this.panel1.BackColor = Color.Chartreuse;
                this.panel2.BackColor = Color.Chartreuse;
                this.ReconnectBtn.Visible = false;
                this.RunOffline.Visible = false;
                if (!this.timer1.Enabled)
                {
                    this.timer1.Enabled = true;
                }
                this.BringToFront();
                this.Show();
                this.WB.GrundForm.Show();
                this.WB.GrundForm.WindowState = FormWindowState.Maximized;
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("TimeOut.COM_Connected", exception.Message);
            }
        }

        /// <summary>
        /// Offline is the only state that shows both Reconnect and Run Offline. timer1 is stopped,
        /// so the panel stays up.
        /// </summary>
        private void COM_Offline(object sender, EventArgs e)
        {
            try
            {
                this.label1.Text = "NO CONNECTION";
                this.label2.Text = "";
                this.panel1.BackColor = Color.SteelBlue;
                this.panel2.BackColor = Color.SteelBlue;
                this.timer1.Enabled = false;
                this.ReconnectBtn.Visible = true;
                this.RunOffline.Visible = true;
                this.BringToFront();
                this.Show();
                this.WB.GrundForm.Show();
                this.WB.GrundForm.WindowState = FormWindowState.Maximized;
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("TimeOut.COM_Offline", exception.Message);
            }
        }

        /// <summary>
        /// With both buttons hidden, no reconnect or offline action can be started from the panel
        /// while connecting. ReconnectBtn_Click also calls this directly.
        /// </summary>
        private void COM_Connecting(object sender, EventArgs e)
        {
            try
            {
                this.label1.Text = "CONNECTING";
                this.label2.Text = "Trying to connect";
                this.panel1.BackColor = Color.SteelBlue;
                this.panel2.BackColor = Color.SteelBlue;
                this.timer1.Enabled = false;
                this.ReconnectBtn.Visible = false;
                this.RunOffline.Visible = false;
                this.BringToFront();
                this.Show();
                this.WB.GrundForm.Show();
                this.WB.GrundForm.WindowState = FormWindowState.Maximized;
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("TimeOut.COM_Connecting", exception.Message);
            }
        }

        /// <summary>
        /// Run Offline stays visible but Reconnect is hidden, while label2 still reads "Trying to
        /// connect".
        /// </summary>
        private void COM_TimeOut(object sender, EventArgs e)
        {
            try
            {
                this.label1.Text = "TIME OUT";
                this.label2.Text = "Trying to connect";
                this.panel1.BackColor = Color.SteelBlue;
                this.panel2.BackColor = Color.SteelBlue;
                this.timer1.Enabled = false;
                this.ReconnectBtn.Visible = false;
                this.RunOffline.Visible = true;
                this.BringToFront();
                this.Show();
                this.WB.GrundForm.Show();
                this.WB.GrundForm.WindowState = FormWindowState.Maximized;
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("TimeOut.COM_TimeOut", exception.Message);
            }
        }

        /// <summary>
        /// When called off the UI thread, this queues itself with BeginInvoke and returns at once,
        /// so the calling thread never waits on the UI. The queued call then runs the else branch.
        /// An exception from EnsureMainGuiThread is not caught here. A status without a case is
        /// ignored, and E_Disconnecting reaches no handler of this form.
        /// </summary>
        public void CatchTimeoutFromComThread(E_ComStatus status)
        {
            if (this.InvokeRequired)
            {
                base.BeginInvoke(new CatchTimeoutFromComThreadDelegate(this.CatchTimeoutFromComThread),
                                 new object[] {status});
            }
            else
            {
                this.EnsureMainGuiThread();
                switch (status)
                {
                    case E_ComStatus.E_Connecting:
                        this.WB.COM.OnConnecting(EventArgs.Empty);
                        break;

                    case E_ComStatus.E_Disconnecting:
                        this.WB.COM.OnDisconnecting(EventArgs.Empty);
                        break;

                    case E_ComStatus.E_Offline:
                        this.WB.COM.OnOffline(EventArgs.Empty);
                        break;

                    case E_ComStatus.E_Online:
                        this.WB.COM.OnOnline(EventArgs.Empty);
                        break;

                    // A timeout is also logged, and the message text tells the two entry points
                    // apart.
                    case E_ComStatus.E_Timeout:
                        this.WB.COM.OnTimeOut(EventArgs.Empty);
                        this.WB.NotifyAboutError("CatchTimeoutFromComThread -->Timeout request: ",
                                                 "");
                        break;
                }
            }
        }

        /// <summary>
        /// This is the same dispatch for the watchdog thread; only the delegate type and the log
        /// text differ, so keep the cases of both methods in step.
        /// </summary>
        public void CatchTimeoutFromWatchDogThread(E_ComStatus status)
        {
            if (this.InvokeRequired)
            {
                base.BeginInvoke(new CatchTimeoutFromWatchDogThreadDelegate(this.CatchTimeoutFromWatchDogThread),
                                 new object[] {status});
            }
            else
            {
                this.EnsureMainGuiThread();
                switch (status)
                {
                    case E_ComStatus.E_Connecting:
                        this.WB.COM.OnConnecting(EventArgs.Empty);
                        break;

                    case E_ComStatus.E_Disconnecting:
                        this.WB.COM.OnDisconnecting(EventArgs.Empty);
                        break;

                    case E_ComStatus.E_Offline:
                        this.WB.COM.OnOffline(EventArgs.Empty);
                        break;

                    case E_ComStatus.E_Online:
                        this.WB.COM.OnOnline(EventArgs.Empty);
                        break;

                    case E_ComStatus.E_Timeout:
                        this.WB.COM.OnTimeOut(EventArgs.Empty);
                        this.WB.NotifyAboutError("CatchTimeoutFromWatchDogThread -->Timeout request: ",
                                                 "");
                        break;
                }
            }
        }

        private void LongTimeoutTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.WB.COM.Stop();
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("TimeOut.COM_TimeOut", exception.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Top-docked controls stack from the last one added: label1 (0x3e = 62 high) at y 0,
        /// label2 (0x43 = 67) at y 62, then panel2 holding ReconnectBtn at y 0x81 = 129 = 62 + 67.
        /// RunOffline is anchored bottom, left and right at y 0xfe = 254 with height 0x3f = 63.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.RunOffline = new Button();
            this.panel2 = new Panel();
            this.ReconnectBtn = new Button();
            this.TimeLeftLabel = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            base.SuspendLayout();
            this.panel1.BackColor = Color.LightCoral;
            this.panel1.Controls.Add(this.RunOffline);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.TimeLeftLabel);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(240, 320);
            this.RunOffline.Anchor = ((AnchorStyles.Bottom |
                                       AnchorStyles.Left) |
                                      AnchorStyles.Right);
            this.RunOffline.Font = new Font("Tahoma", 9f, FontStyle.Regular);
            this.RunOffline.Location = new Point(0x3b, 0xfe);
            this.RunOffline.Name = "RunOffline";
            this.RunOffline.Size = new Size(0x7a, 0x3f);
            this.RunOffline.TabIndex = 6;
            this.RunOffline.Text = "Run Offline";
            this.RunOffline.Click += new EventHandler(this.OfflineBtn_Click);
            this.panel2.Controls.Add(this.ReconnectBtn);
            this.panel2.Dock = DockStyle.Top;
            this.panel2.Location = new Point(0, 0x81);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(240, 0x67);
            this.ReconnectBtn.Dock = DockStyle.Fill;
            this.ReconnectBtn.Font = new Font("Tahoma", 16f, FontStyle.Bold);
            this.ReconnectBtn.Location = new Point(0, 0);
            this.ReconnectBtn.Name = "ReconnectBtn";
            this.ReconnectBtn.Size = new Size(240, 0x67);
            this.ReconnectBtn.TabIndex = 4;
            this.ReconnectBtn.Text = "Reconnect";
            this.ReconnectBtn.Visible = false;
            this.ReconnectBtn.Click += new EventHandler(this.ReconnectBtn_Click);
            this.TimeLeftLabel.Location = new Point(11, 0xc1);
            this.TimeLeftLabel.Name = "TimeLeftLabel";
            this.TimeLeftLabel.Size = new Size(0x2a, 20);
            this.TimeLeftLabel.Visible = false;
            this.label2.Dock = DockStyle.Top;
            this.label2.Font = new Font("Arial", 10.25f, FontStyle.Regular);
            this.label2.Location = new Point(0, 0x3e);
            this.label2.Name = "label2";
            this.label2.Size = new Size(240, 0x43);
            this.label2.Text = "Text";
            this.label1.Dock = DockStyle.Top;
            this.label1.Font = new Font("Tahoma", 20f, FontStyle.Bold);
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(240, 0x3e);
            this.label1.Text = "TimeOut";
            this.label1.TextAlign = ContentAlignment.TopCenter;
            this.BackColor = Color.Black;
            base.ClientSize = new Size(240, 320);
            base.Controls.Add(this.panel1);
            base.Location = new Point(0, 0);
            base.Name = "TimeOutForm";
            this.Text = "TimeOut";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// The timer is disabled before hiding, so it fires once per start.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                this.timer1.Enabled = false;
                this.Hide();
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("TimeOut.timer1_Tick", exception.Message);
            }
        }

        private void CloseBtn_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Update forces an immediate repaint of CONNECTING, because Stop and Start run on this UI
        /// thread and no paint happens until they return. Connecting is applied again after Stop so
        /// the panel reads CONNECTING during Start. updateWatchdog on both sides of Start keeps the
        /// watchdog fed across a long Start.
        /// </summary>
        private void ReconnectBtn_Click(object sender, EventArgs e)
        {
            try
            {
                this.COM_Connecting(this, EventArgs.Empty);
                this.Update();
                this.WB.COM.Stop();
                this.COM_Connecting(this, EventArgs.Empty);
                this.WB.updateWatchdog();
                this.WB.COM.Start();
                this.WB.updateWatchdog();
                this.WB.SaveConnectionStatusToFile("ReconnectBtn_Click");
            }
            catch (Exception exception)
            {
                this.WB.NotifyAboutError("TimeOut.ReconnectBtn_Click", exception.Message);
            }
        }

        /// <summary>
        /// Each click opens a new non-modal RunOfflineForm.
        /// </summary>
        private void OfflineBtn_Click(object sender, EventArgs e)
        {
            RunOfflineForm form = new RunOfflineForm();
            form.Show();
        }

        /// <summary>
        /// The check goes by thread name: it passes only on a thread whose Name is exactly "Main",
        /// and an unnamed thread (Name null) fails. It throws instead of marshalling, so both
        /// callers run it after their InvokeRequired check.
        /// </summary>
        private void EnsureMainGuiThread()
        {
            if (Thread.CurrentThread.Name != "Main")
            {
                throw new InvalidOperationException("This code must execute on the main GUI thread");
            }
        }

        private delegate void CatchTimeoutFromComThreadDelegate(E_ComStatus status);

        private delegate void CatchTimeoutFromWatchDogThreadDelegate(E_ComStatus status);
    }
}
