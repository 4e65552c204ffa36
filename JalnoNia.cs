/*
 * Main form and entry point of the PDA program. The constructor starts a splash thread and a
 * charger-polling thread, loads the window layout from XMLToPDA.xml and the settings from Ini.xml
 * into the project held by the shared WhiteBoard, shows the start window and starts communication.
 * Worker threads reach the UI through public methods that repost themselves to the form's thread
 * with BeginInvoke, and EnsureMainGuiThread checks for the thread name "Main", which only the
 * constructor assigns. The first Activated event closes the splash and shows the start window.
 * Shutdown goes through ExitBtn_Click and the Closing handler, which stop communication, the
 * charger poll, the settings saver and the splash thread.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace JalnoNia
{
    /// <summary>
    /// Managed image of the native power-status block filled by GetSystemPowerStatusEx2. Sequential
    /// layout, field order and field sizes must match the native struct, because Marshal.SizeOf of
    /// this class is passed as the buffer length and compared with the call's result.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class SYSTEM_POWER_STATUS_EX2
    {
        public byte ACLineStatus;
        public byte BatteryFlag;
        public byte BatteryLifePercent;
        public byte Reserved1;
        public uint BatteryLifeTime;
        public uint BatteryFullLifeTime;
        public byte Reserved2;
        public byte BackupBatteryFlag;
        public byte BackupBatteryLifePercent;
        public byte Reserved3;
        public uint BackupBatteryLifeTime;
        public uint BackupBatteryFullLifeTime;
        public uint BatteryVoltage;
        public uint BatteryCurrent;
        public uint BatteryAverageCurrent;
        public uint BatteryAverageInterval;
        public uint BatterymAHourConsumed;
        public uint BatteryTemperature;
        public uint BackupBatteryVoltage;
        public byte BatteryChemistry;
    }

    public class JalnoNia : System.Windows.Forms.Form
    {

        #region Private variables

        /// <summary>
        /// Shared singleton that carries the project, the COM object, the scale factor and the
        /// error reporting for the whole program.
        /// </summary>
        private WhiteBoard WB;
        private SettingsSaver SettingsSaver;

        /// <summary>
        /// Cleared inside the first Activated event, so the splash is closed and the start window
        /// opened only once.
        /// </summary>
        private bool ActivatedForTheFirstTime = true;

        #endregion

        #region Public variables

        public System.Windows.Forms.Panel Form1Panel;
        /// <summary>
        /// TillbakaPanel and AvslutaPanel fill the form until a project window is shown; they are
        /// undocked (DockStyle.None) before every ShowWindow call.
        /// </summary>
        public System.Windows.Forms.Panel TillbakaPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button BackBtn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button LoadXMLBtn;
        public System.Windows.Forms.Panel AvslutaPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button ExitBtn;

        #endregion

        #region Private variables
        /// <summary>
        /// Native call into coredll. It fills the passed object in place, and its return value is
        /// compared with the struct size to decide whether the data can be used.
        /// </summary>
        [DllImport("coredll")]
        private static extern uint GetSystemPowerStatusEx2(SYSTEM_POWER_STATUS_EX2 lpSystemPowerStatus, uint dwLen, bool fUpdate);

        //This is a static variable because Splash will be destroyed and will stop working when ScanForm is called
        // in Com.ConnectToStation.
        // Splash will be recreated when it is needed later on.
        private static Splash splash;
        /// <summary>
        /// Thread that runs the splash's own message loop; CloseSplash and ExitBtn_Click abort it.
        /// </summary>
        private Thread splashThread;

        /// <summary>
        /// Background poll of the AC line status, running StartChargeDetecting.
        /// </summary>
        private Thread detectChargerChangeingThread;
        /// <summary>
        /// Loop flag for StartChargeDetecting. It is set true when the loop starts and false by
        /// StopChargeDetecting, and it is checked before each 100 ms nap.
        /// </summary>
        private bool StartChargeDetectingRunning = false;

        #endregion

        /// <summary>
        /// Startup sequence. Any exception after the splash and charger threads start is only
        /// reported, so the remaining steps are skipped. For example, a missing XMLToPDA.xml leaves
        /// no Project loaded and COM not started.
        /// </summary>
        public JalnoNia()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that the panels and buttons exist;
            // RegisterControls walks the control tree recursively.
            TouchPad.RegisterControls(this);
            // Hämta Whiteboard:en
            WB = WhiteBoard.GetInstance();

            // Tell the main gui thread that it is the main gui thread.
            // We do this because IPaq transition effects sometimes sends our thread to IPaq's gui thread.
            // (if CanCom+ was closed by closing the windows using a combination of transition effect screens and Don't keep threads running below)
            // This is only needed when running the program in this format. When running it in a trans reflective screen format everything works.
            System.Threading.Thread.CurrentThread.Name = "Main";

            // Vilken skaladfaktor har IPaq:en?
            SizeF df = CurrentAutoScaleDimensions;
            // The form is designed at 96 DPI (AutoScaleDimensions 96×96). On a screen reporting
            // 192 DPI, ScaleFactor becomes 96 / 192 = 0.5.
            WB.ScaleFactor = 96 / (System.Single)df.Height;

            try
            {
                // The splash thread gets above-normal priority so its loop can run while the main
                // thread keeps loading.
                splashThread = new Thread(StartSplash);
                splashThread.Priority = ThreadPriority.AboveNormal;
                splashThread.Name = "Splash:" + DateTime.Now.ToString();
                splashThread.Start();
                // Each thread start is followed by a 500 ms pause before the next step. The main
                // thread's own priority is raised only after both threads are running.
                Thread.Sleep(500);

                detectChargerChangeingThread = new Thread(StartChargeDetecting);
                detectChargerChangeingThread.Priority = ThreadPriority.Normal;
                detectChargerChangeingThread.Name = "Charge:" + DateTime.Now.ToString();
                detectChargerChangeingThread.Start();
                Thread.Sleep(500);
                Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;

                // The folder of the running module. The same path is rebuilt in LoadXMLBtn_Click
                // and in Project.LoadIni.
                string appDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                string layoutPath = appDirectory + "\\XMLToPDA.xml";
                if (!WB.FileExists(layoutPath)) throw new FileNotFoundException(layoutPath + " kan inte hittas.");
                // GrundForm must be set here, because the TimeOutForm created below is added to
                // GrundForm's controls.
                WB.GrundForm = this;             //Spara undan form1 som grundform
                WB.P = new Project();            //Skapa projektet
                
                // Times LoadXML with a StopWatch named "BootWatch".
                StopWatch boot = new global::JalnoNia.StopWatch("BootWatch");
                boot.Reset();
                boot.Start();
                WB.P.LoadXML(layoutPath);  //Läs in standardfilen XMLToPDA.xml
                boot.Stop();
                boot.getMS();
                // Runs after LoadXML. It fills the port, baud, duplex and priority settings on
                // WB.COM before WB.COM.Start is called further down.
                WB.P.LoadIni();                  //Läs in inställningarna från ini-filen

                SettingsSaver = global::JalnoNia.SettingsSaver.GetInstance();
                // The saver thread is started only after both the layout and the ini settings are
                // loaded.
                SettingsSaver.StartSettingSaverThread();

                // Valid start pages are 1 to 100. Any other value shows nothing here; the first
                // Activated event then asks the user what to do.
                if ((WB.P.Startsida > 0) && (WB.P.Startsida < 101))
                {
                    TillbakaPanel.Dock = DockStyle.None;
                    AvslutaPanel.Dock = DockStyle.None;
                    WB.P.ShowWindow(WB.P.Startsida);
                    if (WB.TimeoutForm == null)
                    {
                        // One TimeOutForm, created with 10, is shared: it is made only when
                        // WB.TimeoutForm is still null and is brought to the front on every later
                        // call.
                        WB.TimeoutForm = new TimeOutForm(10);
                        WB.GrundForm.Controls.Add(WB.TimeoutForm);
                    }
                    WB.TimeoutForm.BringToFront();
                    WB.GrundForm.WindowState = FormWindowState.Maximized;
                }
                WB.COM.Start();
                // Only acts when ComStatus is E_Offline right after Start.
                ChechIfLarmPageShouldTrigger();

                //TEST FÖR ATT INNEHÅLLET I CHAMBERS SKA GA ÖVER TILL POSITIONTEXT
                //TEST FÖR ATT SLIPPA KRÅNGLE OM MAN INTE GJORT KOPPLING MELLAN PRODUCT OCH CHAMBER I XMLFILEN
                //CHAMBER-VARIABELN FANNS INTE TIDIGARE I XMLFILEN UTAN I MAXFILEN, FÖR VISNING AV CHAMBERDATA I PRODUCTVIEW
                //ANTINGEN STOPPAR MAN IN MANUELLT I XMLFILEN PÅ RÄTT PRODUCT ELLER SÅ GÖR MAN SOM FÖLJER:
                for (int iwindow = 1; iwindow < 101; iwindow++)
                {
                    // For windows 1–100 and chambers 1–32, each chamber is made active or
                    // inactive. A TypeA chamber is active only when its product equals a non-empty
                    // Product_Chosen_A. A TypeB chamber is active whenever Product_Chosen_B is
                    // non-empty. Every other chamber is set to 0. For example, with
                    // Product_Chosen_A "X", a TypeA chamber holding "Y" gets setAktiv(0).
                    if (WB.P.getWindow(iwindow) != null)
                    {
                        for (int ichamber = 1; ichamber < 33; ichamber++)
                        {
                            if (WB.P.getWindow(iwindow).getChamber(ichamber) == null) continue;

                            //Om det är product_A som valts
                            if (((WB.P.getWindow(iwindow).getChamber(ichamber).ChamberType == ChamberType.TypeA) &&
                            (WB.P.getWindow(iwindow).getChamber(ichamber).getProduct() == WB.Product_Chosen_A)) && (WB.Product_Chosen_A != ""))
                            {
                                WB.P.getWindow(iwindow).getChamber(ichamber).setAktiv(1);
                            }
                            else
                            {
                                //Om det är product_B som valts
                                if ((WB.P.getWindow(iwindow).getChamber(ichamber).ChamberType == ChamberType.TypeB) && (WB.Product_Chosen_B != ""))
                                {
                                    WB.P.getWindow(iwindow).getChamber(ichamber).setAktiv(1);
                                }
                                else
                                {
                                    WB.P.getWindow(iwindow).getChamber(ichamber).setAktiv(0);
                                }
                            }

                            // Every chamber text 1–32 on the same window whose Chamber equals this
                            // chamber's Chamber gets the chamber's product as its Text, so several
                            // texts can show one chamber.
                            Chamber IntChamber = WB.P.getWindow(iwindow).getChamber(ichamber).Chamber;

                            for (int itext = 1; itext < 33; itext++)
                                if ((WB.P.getWindow(iwindow).getChamberText(itext) != null) && (WB.P.getWindow(iwindow).getChamberText(itext).Chamber == IntChamber))
                                    WB.P.getWindow(iwindow).getChamberText(itext).Text = WB.P.getWindow(iwindow).getChamber(ichamber).getProduct();
                        }
                    }
                }
                //S58-TEST SLUTAR HÄR
            }
            catch (Exception E)
            {
                // The tag "JalnoNia()2" identifies this startup failure in the error report.
                WB.NotifyAboutError("JalnoNia()2", E.Message);
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Form1Panel = new System.Windows.Forms.Panel();
            this.TillbakaPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.BackBtn = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.LoadXMLBtn = new System.Windows.Forms.Button();
            this.AvslutaPanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.ExitBtn = new System.Windows.Forms.Button();
            this.Form1Panel.SuspendLayout();
            this.TillbakaPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.AvslutaPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // Form1Panel
            // 
            this.Form1Panel.Controls.Add(this.TillbakaPanel);
            this.Form1Panel.Controls.Add(this.AvslutaPanel);
            this.Form1Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Form1Panel.Location = new System.Drawing.Point(0, 0);
            this.Form1Panel.Name = "Form1Panel";
            this.Form1Panel.Size = new System.Drawing.Size(240, 320);
            this.Form1Panel.TabIndex = 0;
            // 
            // TillbakaPanel
            // 
            this.TillbakaPanel.BackColor = System.Drawing.Color.PaleGreen;
            this.TillbakaPanel.Controls.Add(this.panel1);
            this.TillbakaPanel.Controls.Add(this.label2);
            this.TillbakaPanel.Controls.Add(this.LoadXMLBtn);
            this.TillbakaPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.TillbakaPanel.Location = new System.Drawing.Point(0, 0);
            this.TillbakaPanel.Name = "TillbakaPanel";
            this.TillbakaPanel.Size = new System.Drawing.Size(240, 184);
            this.TillbakaPanel.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.PaleGreen;
            this.panel1.Controls.Add(this.BackBtn);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 81);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 103);
            this.panel1.TabIndex = 0;
            // 
            // BackBtn
            // 
            this.BackBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.BackBtn.Font = new System.Drawing.Font("Tahoma", 36F, System.Drawing.FontStyle.Regular);
            this.BackBtn.Location = new System.Drawing.Point(0, 0);
            this.BackBtn.Name = "BackBtn";
            this.BackBtn.Size = new System.Drawing.Size(240, 103);
            this.BackBtn.TabIndex = 2;
            this.BackBtn.Text = "BACK";
            this.BackBtn.Click += new System.EventHandler(this.BackBtn_Click);
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label2.Location = new System.Drawing.Point(0, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(240, 54);
            this.label2.TabIndex = 1;
            this.label2.Text = "If you want to continue running this program, press the BACK button.";
            // 
            // LoadXMLBtn
            // 
            this.LoadXMLBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.LoadXMLBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.LoadXMLBtn.Location = new System.Drawing.Point(0, 0);
            this.LoadXMLBtn.Name = "LoadXMLBtn";
            this.LoadXMLBtn.Size = new System.Drawing.Size(240, 27);
            this.LoadXMLBtn.TabIndex = 2;
            this.LoadXMLBtn.Text = "Reload xml-file";
            this.LoadXMLBtn.Visible = false;
            // 
            // AvslutaPanel
            // 
            this.AvslutaPanel.BackColor = System.Drawing.Color.LightCoral;
            this.AvslutaPanel.Controls.Add(this.label1);
            this.AvslutaPanel.Controls.Add(this.ExitBtn);
            this.AvslutaPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.AvslutaPanel.Location = new System.Drawing.Point(0, 184);
            this.AvslutaPanel.Name = "AvslutaPanel";
            this.AvslutaPanel.Size = new System.Drawing.Size(240, 136);
            this.AvslutaPanel.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 66);
            this.label1.TabIndex = 0;
            this.label1.Text = "If you really want to exit this program press “Exit program”, but first turn of a" +
                "ll hydraulics and other moving parts for safety reasons.";
            // 
            // ExitBtn
            // 
            this.ExitBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ExitBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ExitBtn.Location = new System.Drawing.Point(0, 69);
            this.ExitBtn.Name = "ExitBtn";
            this.ExitBtn.Size = new System.Drawing.Size(240, 67);
            this.ExitBtn.TabIndex = 1;
            this.ExitBtn.Text = "Exit program";
            this.ExitBtn.Click += new System.EventHandler(this.ExitBtn_Click);
            // 
            // JalnoNia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.LightSkyBlue;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.Form1Panel);
            this.Name = "JalnoNia";
            this.Text = "CanCom PDA";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.JalnoNia_Closing);
            this.Load += new System.EventHandler(this.JalnoNia_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CanCom_PC_KeyDown);
            this.Activated += new System.EventHandler(this.JalnoNia_Activated);
            this.Form1Panel.ResumeLayout(false);
            this.TillbakaPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.AvslutaPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Blocks until the main form closes. The splash runs its own Application.Run on
            // splashThread.
            Application.Run(new JalnoNia());
        }
        #region Splash operations

        /// <summary>
        /// Runs on splashThread. Application.Run gives the splash its own message loop and blocks
        /// until the splash is closed or the thread is aborted; any exception from that loop ends
        /// the thread quietly.
        /// </summary>
        public static void StartSplash()
        {
            try
            {
                splash = new Splash();
            }
            catch (Exception E)
            {
                MessageBox.Show("Fel i StartSplash1: " + E.Message);
            }
            try
            {
                Application.Run(splash);
                Thread.Sleep(50);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This closes the splash window and ends it's thread.
        /// Will throw and exception that I can't handle if it is called with UI.invoke
        /// Probably because the splash window belongs to the main gui thread and UI.invoke changes it to the com thread.
        /// This is why I use a static splash object.
        /// </summary>
        private void CloseSplash()
        {
            try
            {
                // Because splash is set to null after closing, later calls return at once. Both
                // the first Activated event and the Closing handler call this method.
                if (splash == null) return;
                splash.Close();
                splash = null;
                Thread.Sleep(50);
                // Ends the splash thread in case its message loop is still running.
                if (splashThread != null) splashThread.Abort();
            }
            catch (Exception E)
            {
                WB.NotifyAboutError("CloseSplash", E.Message);
            }
        }
        #endregion
        #region CheckIf untethered
        /// <summary>
        /// Polls the AC line status about once a second and reports only changes. A call is made
        /// only when the reading differs from WB.COM.isChargerConnected, so an unchanged state
        /// produces no events.
        /// </summary>
        public void StartChargeDetecting()
        {
            try
            {
                StartChargeDetectingRunning = true;
                SYSTEM_POWER_STATUS_EX2 tmpStatus = new SYSTEM_POWER_STATUS_EX2();
                while (StartChargeDetectingRunning)
                {
                    // Unmanaged API call for power status check
                    uint result2 = GetSystemPowerStatusEx2(tmpStatus, (uint)Marshal.SizeOf(tmpStatus), false);
                    // The fields are read only when the call returned exactly the struct size;
                    // otherwise this round is skipped.
                    if (result2 == (uint)Marshal.SizeOf(tmpStatus))
                    {
                        // ACLineStatus 1 means external power is connected; any other value is
                        // treated as disconnected.
                        if (tmpStatus.ACLineStatus == 1)
                        {
                            if (!WB.COM.isChargerConnected) handleChargerChange(true);
                        }
                        else
                        {
                            if (WB.COM.isChargerConnected) handleChargerChange(false);
                        }
                    }
                    // The one-second wait is split into ten 100 ms naps, so StopChargeDetecting
                    // takes effect within about 100 ms.
                    for (int i = 0; i < 10; i++) { if (StartChargeDetectingRunning)Thread.Sleep(100); }
                }
            }
            catch (Exception)
            {
            }
        }
        private delegate void handleChargerChangeDelegate(bool connected);
        /// <summary>
        /// Called from the polling thread; BeginInvoke reposts the call to the form's thread and
        /// returns without waiting, so the COM events always fire on the UI thread.
        /// </summary>
        public void handleChargerChange(bool connected)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new handleChargerChangeDelegate(handleChargerChange), new object[] { connected });
                return;
            }
            if (connected)
            {
                WB.COM.OnChargerConnected(this, new EventArgs());
            }
            else
            {
                WB.COM.OnChargerDisconnected(this, new EventArgs());
            }
        }

        private void StopChargeDetecting()
        {
            try
            {
                // The loop in StartChargeDetecting exits after its current nap; the thread is not
                // joined.
                StartChargeDetectingRunning = false;
            }
            catch (Exception E)
            {
                WB.NotifyAboutError("CloseSplash", E.Message);
            }
        }
        #endregion

        /// <summary>
        /// Reloads the layout only when WB.COM.Stop returns true. Communication is not restarted
        /// here.
        /// </summary>
        private void LoadXMLBtn_Click(object sender, EventArgs e) //Läs om XML-filen
        {
            try
            {
                //Stoppa...
                if (WB.COM.Stop())
                {
                    //Ange var filen XMLToPDA.xml finns. Filen ska finnas i samma katalog som programmet.
                    string appDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    string layoutPath = appDirectory + "\\XMLToPDA.xml";
                    if (!WB.FileExists(layoutPath)) throw new FileNotFoundException(layoutPath + " kan inte hittas.");
                    WB.P.LoadXML(layoutPath);  //Läs in standardfilen XMLToPDA.xml
                }
            }
            catch (Exception E)
            {
                WB.NotifyAboutError("LoadXMLBtn_Click", E.Message);
            }
        }

        /// <summary>
        /// Returns to the start page (1–100). If none is set, the user may open the lowest-numbered
        /// existing window instead, or answering No exits the program.
        /// </summary>
        private void BackBtn_Click(object sender, EventArgs e) //Tillbaka till startsida
        {
            try
            {
                if ((WB.P.Startsida > 0) && (WB.P.Startsida < 101))
                {
                    TillbakaPanel.Dock = DockStyle.None;
                    AvslutaPanel.Dock = DockStyle.None;
                    WB.P.ShowWindow(WB.P.Startsida);
                }
                else
                {
                    if (MessageBox.Show("Ingen sida har angivit som startsida.\n Vill försöka öppna ett fönster ändå?", "Startsida saknas", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        // Scans from 1 and opens the first window that exists.
                        for (int i = 1; i < 101; i++)
                        {
                            if (WB.P.getWindow(i) != null)
                            {
                                WB.P.ShowWindow(i);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Answering No runs the full exit path of the Exit button.
                        ExitBtn_Click(this, new EventArgs());
                    }
                }
            }
            catch (Exception E)
            {
                // The user sees the failing start page number before the error is also logged.
                MessageBox.Show("Ett fel uppstod vid uppvisandet av startsidan nr" +
                    WB.P.Startsida + "\n\n" + E.Message, "Fel startsida");
                WB.NotifyAboutError("Form1.BackBtn_Click", E.Message);
            }
        }

        /// <summary>
        /// Shuts the program down. A progress form is shown first, then worker threads are stopped,
        /// the project is released and the form is closed.
        /// </summary>
        private void ExitBtn_Click(object sender, EventArgs e) //Avsluta programmet
        {
            try
            {
                IsClosingForm IF = new IsClosingForm();
                IF.Show();
                //Stoppa COM-trådar...
                WB.COM.Stop();
                StopChargeDetecting();
                if (SettingsSaver != null) SettingsSaver.StopSettingsSaverThread();
                if (splashThread != null) splashThread.Abort();

                WB.COM.Stop();
                if (WB.COM.WatchDog != null)
                {
                    WB.COM.WatchDog.stopWatchDog();
                }

                //Friggör Projektet (W-objekt och N-objekt med NamnCollections)
                WB.P.CloseThisShit();
                WB.P = null;

                // Pending messages are processed before Close, which also raises JalnoNia_Closing.
                Application.DoEvents();
                Close();
                Application.Exit();
            }
            catch (Exception E)
            {
                WB.NotifyAboutError("Form1.ExitBtn_Click", E.Message);

                // Even after a failure the form is closed and the application exits.
                Close();
                Application.Exit();
            }
        }

        /// <summary>
        /// Runs on every close, whether it comes from the Exit button or from the start-page
        /// prompt. The three one-second sleeps keep the UI thread blocked for at least 3 s.
        /// </summary>
        private void JalnoNia_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                Thread.Sleep(1000);
                // The Victron object is stopped and cleared only if one exists.
                if (WB.Victron != null)
                {
                    WB.Victron.Stop();
                    WB.Victron = null;
                }
                Thread.Sleep(1000);
                WB.COM.Stop();
                Thread.Sleep(1000);
                CloseSplash();
                // The charger poll and the saver are foreground threads: whatever closed the form,
                // they must end with it, or the process keeps running.
                StopChargeDetecting();
                if (SettingsSaver != null) SettingsSaver.StopSettingsSaverThread();
            }
            catch (Exception E)
            {
                WB.NotifyAboutError("Form1.JalnoNia_Closing", E.Message);
            }
        }

        /// <summary>
        /// Holding Ctrl while pressing a key shows the mouse cursor; any other key press hides it.
        /// </summary>
        private void CanCom_PC_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Control) Cursor.Show();
                else Cursor.Hide();
            }
            catch (Exception E)
            {
                WB.NotifyAboutError("Form1.JalnoNia_KeyDown", E.Message);
            }
        }

        /// <summary>
        /// Every activation re-maximizes the window. The first activation also closes the splash
        /// and shows the start page, or asks whether to open any window; answering No closes the
        /// form.
        /// </summary>
        private void JalnoNia_Activated(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Maximized;
            if (ActivatedForTheFirstTime == true)
            {
                try
                {
                    CloseSplash();
                    Application.DoEvents();
                    // The flag is cleared before the start page is shown, so an error below is not
                    // retried on the next activation.
                    ActivatedForTheFirstTime = false;
                    if ((WB.P.Startsida > 0) && (WB.P.Startsida < 101))
                    {
                        WB.P.ShowWindow(WB.P.Startsida);
                        // Same single shared TimeOutForm rule as in the constructor.
                        if (WB.TimeoutForm == null)
                        {
                            WB.TimeoutForm = new TimeOutForm(10);
                            WB.GrundForm.Controls.Add(WB.TimeoutForm);
                        }
                        WB.TimeoutForm.BringToFront();
                    }
                    else
                    {
                        if (MessageBox.Show("No startpage selected.\n Try to open a windows anyway?", "Startpage missing", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                        {
                            for (int i = 1; i < 101; i++)
                            {
                                if (WB.P.getWindow(i) != null)
                                {
                                    WB.P.ShowWindow(i);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            Close();
                        }
                    }
                }
                catch (Exception E)
                {
                    MessageBox.Show("Error when showing the start page\n\n" + E.Message, "Fel startsida");
                    WB.NotifyAboutError("Form1.JalnoNia_Activated", E.Message);
                }
            }
        }

        private void JalnoNia_Load(object sender, EventArgs e)
        {
            // Keeps the form maximized from its first load.
            this.WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Only when COM reports E_Offline does each existing window 0–99 let its VTTs 0–31 and its
        /// VCRs 0–31 decide whether to trigger the alarm page; VCRs use the ShowDirect variant.
        /// </summary>
        private void ChechIfLarmPageShouldTrigger()
        {
            if (WB.COM.ComStatus == E_ComStatus.E_Offline)
            {
                for (int i = 0; i < 100; i++)
                {
                    if (WB.P.getWindow(i) != null)
                    {
                        //Kolla om trigger ska göras från nån vtt...
                        for (int j = 0; j < 32; j++)
                        {
                            if (WB.P.getWindow(i).getVTT(j) != null)
                            {
                                WB.P.getWindow(i).getVTT(j).ChechIfLarmPageShouldTrigger();
                            }
                        }

                        //Kolla om trigger ska göras från nån vcr...
                        for (int j = 0; j < 32; j++)
                        {
                            if (WB.P.getWindow(i).getVCR(j) != null)
                            {
                                WB.P.getWindow(i).getVCR(j).ChechIfLarmPageShouldTrigger_ShowDirect();
                            }
                        }


                    }
                }
            }
        }

        #region Functions called by Com threads

        private delegate void setCodeFromComThreadDelegate(int code);
        private delegate void handleMessageFromComThreadDelegate(E_ComMessage comMsg, bool[] nyIndataID);

        /// <summary>
        /// Stores a code from a communication thread on WB.COM, always on the form's thread. A call
        /// from another thread is reposted with BeginInvoke and returns at once.
        /// </summary>
        public void setCodeFromComThread(int code)
        {
            if (InvokeRequired) { BeginInvoke(new setCodeFromComThreadDelegate(setCodeFromComThread), new object[] { code }); return; }
            
            // After the repost this must be the thread named "Main"; otherwise it throws and the
            // code is not stored.
            EnsureMainGuiThread();
            WB.COM.CodeFromComThread = code;
        }

        /// <summary>
        /// Reposted to the form's thread like setCodeFromComThread. Only E_OnInDataChanged is
        /// handled, with the array passed on as it is; other messages are ignored.
        /// </summary>
        public void handleMessageFromComThread(E_ComMessage comMsg, bool[] nyIndataID)
        {
            if (InvokeRequired) { BeginInvoke(new handleMessageFromComThreadDelegate(handleMessageFromComThread), new object[] { comMsg, nyIndataID }); return; }

            switch (comMsg)
            {
                case E_ComMessage.E_OnInDataChanged:
                    WB.COM.OnInDataChanged(nyIndataID);
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region Comthread handle WatchDog messages

        /// <summary>
        /// Starts or stops communication at the watchdog's request. From another thread the call is
        /// posted with BeginInvoke and not awaited; on the form's thread it runs directly after the
        /// "Main" check.
        /// </summary>
        public void handleMessageFromWatchDog(EWatchDogMessage msg)
        {
            try
            {
                switch (msg)
                {
                    case EWatchDogMessage.E_StartCom:
                        if (InvokeRequired) { BeginInvoke(new StopComDelegate(WB.COM.Start)); }
                        else
                        {
                            EnsureMainGuiThread();
                            WB.COM.Start();
                        }
                        break;
                    case EWatchDogMessage.E_StopCom:
                        if (InvokeRequired) { BeginInvoke(new StopComDelegate(WB.COM.Stop)); }
                        else
                        {
                            EnsureMainGuiThread();
                            WB.COM.Stop();
                        }
                        break;
                }
            }
            catch (Exception E)
            {
                WB.NotifyAboutError("Form1.handleMessageFromWatchDog", E.Message);
            }
        }
        #endregion

        /// <summary>
        /// Changes the priority of whichever thread calls it, not necessarily the form's thread.
        /// </summary>
        public void setPriority(ThreadPriority prio) { Thread.CurrentThread.Priority = prio; }

        public void ActivateBluetoothOnIpaq()
        {
        }

        /// <summary>
        /// From another thread, the message box is posted with the suffix " Invoked call" and
        /// without the thread-name check; on the form's thread it shows " Standard call" after
        /// EnsureMainGuiThread.
        /// </summary>
        public void ShowMessageInMainThread(string msg)
        {
            if (InvokeRequired) { BeginInvoke(new MessageBoxDelegate(MessageBox.Show), new object[] { msg + " Invoked call" }); return; }
            EnsureMainGuiThread();
            MessageBox.Show(msg + " Standard call");
        }

        /// <summary>
        /// Ensures that the method this is called from executes on the main GUI thread
        /// This is to avoid crashes when running the program in full screen mode.
        /// </summary>
        private void EnsureMainGuiThread()
        {
            // Only the constructor's thread is named "Main", so any other thread, including a
            // thread-pool thread, gets the exception.
            if (Thread.CurrentThread.Name != "Main") throw new InvalidOperationException("This code must execute on the main GUI thread");
        }
    }
}
