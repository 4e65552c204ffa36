/*
 * A user control that, once started, appends one tab-separated row of input readings to a text
 * file on each timer tick until a maximum log time has passed. StartLog opens the file in append
 * mode, writes three header rows for the active channels and enables LogTimer. LogTimer_Tick then
 * writes a timestamp plus the WB.getInData value of each active channel, and calls StopLog once
 * LogTimeOut is reached. The twenty channel slots live in parallel arrays filled through the
 * get/set pairs. The picture box toggles between StartLog and StopLog while swapping the start and
 * stop images. GenerateFilename and UserControlled decide which settings rows are shown, and both
 * end by re-running the resize layout.
 */
namespace JalnoNia
{
    using System;
    using System.Windows.Forms;
    using Microsoft.WindowsCE.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
        

    public class CIntervalLog : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// When true, StartLog opens no file and shows a new LockedForm through WB instead.
        /// </summary>
        private bool cLocked = false;

        private string cStartImageStr; //lagrar paths till ikonerna
        private Image cStartImage;
        private string cStopImageStr;
        private Image cStopImage;
        /// <summary>
        /// When true, StartLog builds a new file name from the current date and time on each start,
        /// and the file-name row is hidden.
        /// </summary>
        private bool cGenerateFilename;
        private string cFilename;  // path och namn till filen som ska lagras
        private int cInterval = 0; //vilket intervall som avläsningar ska ske med, ms

        private long cMaxLogTime; //hur länge ska avläsningar ske, i sekunder
        private bool cUserControlled = false;
        
        /// <summary>
        /// pictureBox1_Click uses this flag to choose between StartLog and StopLog.
        /// </summary>
        private bool running = false;  //skall avläsningar ske eller inte
        /// <summary>
        /// Four parallel arrays with one slot per channel, index 0 to 19. The get/set methods
        /// default or ignore any index outside that range, and only slots with cAktiv true appear
        /// in the file.
        /// </summary>
        private bool[]  cAktiv = new bool[20];
        private byte[]  cID = new byte[20];
        private byte[]  cPort = new byte[20];
        private string[] cComment = new string[20];

        
        /// <summary>
        /// StartLog sets this to the start time plus MaxLogTime seconds, and each tick compares
        /// against it.
        /// </summary>
        DateTime LogTimeOut; //när avläsningarna ska sluta
        private System.Windows.Forms.Timer LogTimer = null;
        private WhiteBoard WB;
        /// <summary>
        /// Both stay null until StartLog opens a file; StopLog sets file back to null.
        /// </summary>
        private FileStream file = null;
        private StreamWriter streamwriter = null;

        //-----------------------------------------------------------------------------------
        //      Windows designer stuff
        //-----------------------------------------------------------------------------------
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown MaxLogTimeUpDown;
        private System.Windows.Forms.NumericUpDown IntervalUpDown;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        private System.Windows.Forms.Panel panel3;
        private SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button SaveFile;
        private System.Windows.Forms.TextBox textBox1;
        //-----------------------------------------------------------------------------------




        //-----------------------------------------------------------------------------------
        //      Constructor
        //-----------------------------------------------------------------------------------
        public CIntervalLog()
        {
            // InitializeComponent must run first because the lines below set properties on the
            // controls it creates.
            InitializeComponent();
            WB = WhiteBoard.GetInstance();
            // A Windows Forms timer raises Tick on the UI thread, so LogTimer_Tick never runs at
            // the same time as StartLog or StopLog.
            LogTimer = new System.Windows.Forms.Timer();
            LogTimer.Enabled = false;
            LogTimer.Tick += new System.EventHandler(this.LogTimer_Tick);
            running = false;
            // The path box is display-only; the name changes only through the Filename property or
            // the SaveFile dialog.
            textBox1.Enabled = false;
            // Interval range in milliseconds. NumericUpDown throws for a Value outside it, so the
            // Inteval setter then ends in its catch block.
            IntervalUpDown.Minimum = 0;
            IntervalUpDown.Maximum = 1000000;
            this.Resize += new System.EventHandler(this.CIntervalLog_Resize);

            // ----> Touch control 
            TouchPad.RegisterControls(this);
        }
        //-----------------------------------------------------------------------------------


        /// <summary>
        /// Ritar om alla komponenter när kontrollen ändras i storlek
        /// </summary>
        private void CIntervalLog_Resize(object sender, System.EventArgs e)
        {
            try
            {
                // panel2 height is the sum of the rows in use: 21 for the file-name row, which is
                // hidden while names are generated, and 44 for the interval and max-time row,
                // which is shown only when UserControlled. Both rows give 65, only the settings
                // row 44, only the file row 21, and neither 0.
                if (cGenerateFilename)
                    if (UserControlled)
                        panel2.Height = 44;
                    else
                        panel2.Height = 0;
                else
                    if (UserControlled)
                    panel2.Height = 65;
                else
                    panel2.Height = 21;
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.CIntervalLog_Resize", e1.Message); 
            }
            // The interval controls take the left half and the max-time controls the right half.
            // With panel1 181 wide, each gets 90 and the right pair starts at x = 90.
            IntervalUpDown.Width = panel1.Width / 2;
            label1.Width = panel1.Width / 2;
            MaxLogTimeUpDown.Left = panel1.Width / 2;
            MaxLogTimeUpDown.Width = panel1.Width / 2;
            label2.Left = panel1.Width / 2;
            label2.Width = panel1.Width / 2;
        }


        //-----------------------------------------------------------------------------------
        //      denna metod körs varje gång intervallet löpt ut och ska spara av avläsningarna
        //      som gjorts
        //-----------------------------------------------------------------------------------
        private void LogTimer_Tick(object sender, System.EventArgs e)
        {
            try
            {
                WB.updateWatchdog();

                StopWatch StopWatchLog = new StopWatch("IntervalLog");
                StopWatchLog.Start();

                // Rows are written only before LogTimeOut; the first tick at or after it closes
                // the file instead. With MaxLogTime 0, the first tick stops the log without
                // writing a row.
                if (System.DateTime.Now < LogTimeOut)
                {
                    String info;
                    // Row layout is the timestamp, a colon and the millisecond part in the first
                    // column, then one tab-separated value per active slot in index order 0 to 19.
                    // This matches the header columns from StartLog, so two active slots give
                    // three columns.
                    info = System.DateTime.Now.ToString() + ":" + System.DateTime.Now.Millisecond.ToString();
                    for (int i = 0; i < 20; i++)
                    {
                        if (this.getAktiv(i)) //aktiv för denna 
                            info = info + "\t" + WB.getInData(getID(i), getPort(i)).ToString();
                    }//for
                    // Rows go through the StreamWriter buffer and reach the file at the latest
                    // when StopLog closes the writer.
                    streamwriter.WriteLine(info);
                }//if
                else
                {
                    StopLog();
                }//else

                StopWatchLog.Stop();
                StopWatchLog = null;


            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.LogTimer_Tick", e1.Message); 
            }//catch
        }
        //-----------------------------------------------------------------------------------

        /// <summary>
        /// Startar att avläsningar och lagring sker
        /// </summary>
        public void StartLog()
        {
            try
            {
                // When Locked is set, no file is opened; a new LockedForm is created, shown and
                // stored in WB.lockedForm.
                if (!Locked)
                {
                    if (GenerateFilename)
                    {
                        // Date parts are not zero-padded, so month 3 gives "_3" rather than "_03".
                        // Going through the Filename setter places the name in the program's
                        // directory.
                        Filename = "Generated_" +
                            System.DateTime.Now.Year.ToString() + "_" +
                            System.DateTime.Now.Month.ToString() + "_" +
                            System.DateTime.Now.Day.ToString() + "__" +
                            System.DateTime.Now.Hour.ToString() + "_" +
                            System.DateTime.Now.Minute.ToString() + "_" +
                            System.DateTime.Now.Second.ToString() + ".xls";

                        // FileMode.Append creates the file or appends to an existing one, so a
                        // second run into the same file adds a new set of header rows after the
                        // old data.
                        file = new System.IO.FileStream(Filename, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                    }
                    else
                        if (Filename != null)
                            file = new System.IO.FileStream(Filename, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                        else
                            MessageBox.Show("Enter file name");

                    
                    if (file != null)
                    {
                        // Three header rows follow, each slot's entry beginning with a tab so it
                        // sits above its data column after the timestamp: IDn, Portn and the slot
                        // comment for every active slot. A null comment adds nothing after its
                        // tab, since string concatenation treats null as empty.
                        streamwriter = new StreamWriter(file);
                        
                        String temp = "";
                        String temp1 = "";
                        String temp2 = "";
                        for (int i = 0; i < 20; i++)
                        {
                            if (this.getAktiv(i)) //aktiv för denna 
                            {
                                temp = temp + "\t" + "ID" + this.getID(i).ToString();
                                temp1 = temp1 + "\t" + "Port" + this.getPort(i).ToString();
                                temp2 = temp2 + "\t" + this.getComment(i);
                            }
                        }//for
                        streamwriter.WriteLine(temp);
                        streamwriter.WriteLine(temp1);
                        streamwriter.WriteLine(temp2);

                        // The timer is enabled before LogTimeOut is set. Because Tick runs on this
                        // same UI thread, no tick can happen before this method returns.
                        running = true;
                        LogTimer.Enabled = true;
                        // MaxLogTime is in seconds, so a value of 60 lets rows be written for one
                        // minute from here.
                        LogTimeOut = System.DateTime.Now.AddSeconds(MaxLogTime);
                      
                        // While running, the picture shows the stop image, and the next click
                        // stops logging.
                        if (cStopImage != null)
                            pictureBox1.Image = cStopImage;
                    }
                }
                else
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                    WB.lockedForm.BringToFront();
                }
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.StartLog", e1.Message);
            }
        }

        /// <summary>
        /// Stoppar avläsningar
        /// </summary>
        public void StopLog()
        {
            try
            {
                // Clearing running and the timer first stops further ticks even if closing the
                // writer throws.
                running = false;
                LogTimer.Enabled = false;
                // Closing the StreamWriter flushes buffered rows and also closes the FileStream
                // under it.
                if (streamwriter != null)
                    streamwriter.Close();

                if (cStartImage != null)
                    pictureBox1.Image = cStartImage;
                // StartLog tests file, not streamwriter, so clearing it here is what makes the
                // next start open a new stream.
                file = null;
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.StopLog", e1.Message); 
            }
        }

        private void IntervalLog_Resize(object sender, System.EventArgs e)
        {
        }

        //---------------------------------------------------------------------
        //hämta och sätt egenskaper
        //---------------------------------------------------------------------
        public bool getAktiv(int nr)
        {
            try
            {
                // Slots outside 0 to 19 read as inactive, so callers may loop over any range
                // without an exception.
                if (nr < 0 || nr >= 20) return false;
                else return cAktiv[nr];
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.getID", e1.Message);
                return false;
            }
        }
        public void setAktiv(int nr, bool b)
        {
            try
            {
                if (nr < 0 || nr >= 20) return;
                else cAktiv[nr] = b;
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.setAktiv", e1.Message);
            }
        }

        public byte getID(int nr)
        {
            try
            {
                // An out-of-range index reads as ID 0, and setID ignores it.
                if (nr < 0 || nr >= 20) return 0;
                else return cID[nr];
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.getID", e1.Message);
                return 0;
            }
        }
        public void setID(int nr, byte id)
        {
            try
            {
                if (nr < 0 || nr >= 20) return;
                else cID[nr] = id;
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.setID", e1.Message);
            }
        }

        public byte getPort(int nr)
        {
            try
            {
                if (nr < 0 || nr >= 20) return 0;
                else return cPort[nr];
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.getPort", e1.Message);
                return 0;
            }
        }
        public void setPort(int nr, byte port)
        {
            try
            {
                if (nr < 0 || nr >= 20) return;
                else cPort[nr] = port;
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.getPort", e1.Message);
            }
        }

        public string getComment(int nr)
        {
            try
            {
                // An out-of-range index gives an empty string, but an in-range slot that was never
                // set returns null.
                if (nr < 0 || nr >= 20) return "";
                else return cComment[nr];
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.getPort", e1.Message);
                return "";
            }
        }
        public void setComment(int nr, string comment)
        {
            try
            {
                if (nr < 0 || nr >= 20) return;
                else cComment[nr] = comment;
            }
            catch (Exception e1)
            {
                 WB.NotifyAboutError("IntervalLog.setComment", e1.Message);
            }
        }

        public bool GenerateFilename
        {
            get
            {
                return cGenerateFilename;
            }
            set
            {
                try
                {
                    // panel3 holds the path box and the SaveFile button; hiding it is what the 0
                    // and 44 heights in CIntervalLog_Resize account for.
                    cGenerateFilename = value;
                    panel3.Visible = !value;
                    textBox1.Visible = !value;
                    SaveFile.Visible = !value;
                    // Re-runs the layout so panel2 fits the rows now visible.
                    CIntervalLog_Resize(this, System.EventArgs.Empty);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("IntervalLog.GenerateFilename", e.Message);
                }
            }
        }

        /// <summary>
        /// bestämmer om kontrollens inställningar ska visas och kunna påverkas av användaren
        /// </summary>
        public bool UserControlled
        {
            get
            {
                return cUserControlled;
            }
            set
            {
                try
                {
                    cUserControlled = value;
                    if (value)
                    {
                        IntervalUpDown.Visible = true;
                        MaxLogTimeUpDown.Visible = true;
                        label1.Visible = true;
                        label2.Visible = true;
                    }
                    else
                    {
                        IntervalUpDown.Visible = false;
                        MaxLogTimeUpDown.Visible = false;
                        label1.Visible = false;
                        label2.Visible = false;
                    }
                    // The layout switches panel2 between heights with and without the 44-pixel
                    // settings row.
                    CIntervalLog_Resize(this, System.EventArgs.Empty);
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("IntervalLog.UserControlled", e.Message);
                }
            }
        }

        /// <summary>
        /// returnerar eller lagrar path och namn på filen där avläsningar ska lagras
        /// </summary>
        public string Filename
        {
            get
            {
                return cFilename;
            }
            set
            {
                try
                {
                    // Only the file-name part of value is kept and joined to the directory of the
                    // running executable module, so "a\b\log.xls" becomes that directory plus
                    // "\log.xls".
                    String directoryName = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    cFilename = directoryName + "\\" + System.IO.Path.GetFileName(value);
                   
                    // If the directory lookup throws, cFilename and the box keep their old values.
                    textBox1.Text = cFilename;
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("IntervalLog.Filename", e.Message);
                }
            }
        }

        /// <summary>
        /// returnerar eller lagrar intervall mellan avläsningar
        /// </summary>
        public int Inteval
        {
            get
            {
                return cInterval;
            }
            set
            {
                try
                {
                    // Setting IntervalUpDown.Value raises IntervalUpDown_ValueChanged when the
                    // value changes, which repeats the same clamp. Values outside the control's 0
                    // to 1000000 range throw at that line and are reported instead.
                    cInterval = value;
                    IntervalUpDown.Value = value;
                    // The timer interval is clamped to at least 100 ms: 40 gives 100 and 250 stays
                    // 250, while cInterval keeps the raw value.
                    if (value < 100)
                        LogTimer.Interval = 100;
                    else
                        LogTimer.Interval = value;
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("IntervalLog.Inteval", e.Message);
                }
            }
        }

        public long MaxLogTime
        {
            get
            {
                return cMaxLogTime;
            }
            set
            {
                try
                {
                    // Setting the control raises MaxLogTimeUpDown_ValueChanged, which writes the
                    // same value back through this setter. The loop ends there because
                    // NumericUpDown raises ValueChanged only when the value actually changes.
                    // Negative values are below the control's default minimum of 0 and throw.
                    cMaxLogTime = value;
                    MaxLogTimeUpDown.Value = value;
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("IntervalLog.MaxLogTime", e.Message);
                }
            }
        }

        /// <summary>
        /// returnerar eller lagrar path till ikonen som ska visas när avläsningar ska startas. 
        /// path är relativ till den mapp som programmet ligger i!!
        /// </summary>
        public string StartImageStr
        {
            get
            {
                return cStartImageStr;
            }
            set
            {
                try
                {
                    // The path is relative to the program directory. If the file is missing, only
                    // a message is shown and the old image stays.
                    String directoryName = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if (WB.FileExists(directoryName + "\\" + value))
                    {
                        cStartImage = new Bitmap(directoryName + "\\" + value);
                        cStartImageStr = value;
                    }
                    else
                        MessageBox.Show("StartImageStr - Can not find the image: " + value);
                    // Every assignment also stops any running log, which puts the start image,
                    // when loaded, back into the picture box.
                    StopLog();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("IntervalLog.StartImageStr", e.Message);
                }
            }
        }
        /// <summary>
        /// returnerar eller lagrar path till ikonen som ska visas när avläsningar stoppas ska startas. 
        /// path är relativ till den mapp som programmet ligger i!!
        /// </summary>
        public string StopImageStr
        {
            get
            {
                return cStopImageStr;

            }
            set
            {
                try
                {
                    String directoryName = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if (WB.FileExists(directoryName + "\\" + value))
                    {
                        cStopImage = new Bitmap(directoryName + "\\" + value);
                        cStopImageStr = value;
                    }
                    else
                        MessageBox.Show("StopImageStr - Can not find the image: " + value);
                    // Stops the log as the StartImageStr setter does; the new stop image is shown
                    // only on the next start.
                    StopLog();
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError("IntervalLog.StopImageStr", e.Message);
                }
            }
        }
        //---------------------------------------------------------------------


        //---------------------------------------------------------------------
        //metod som körs när användaren klickar på picturebox, funkar som en knapp
        //---------------------------------------------------------------------
        private void pictureBox1_Click(object sender, System.EventArgs e)
        {
            try
            {
                // running picks the action, so the same picture works as both the start and the
                // stop button.
                if (running)
                    StopLog();
                else
                    StartLog();
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.pictureBox1_Click", e1.Message);
            }
        }

        private void MaxLogTimeUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                // The cast to int stays in range because the designer caps the control at
                // Int32.MaxValue.
                MaxLogTime = (int)MaxLogTimeUpDown.Value;
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.MaxLogTimeUpDown_ValueChanged", e1.Message); 
            }
        }

        private void IntervalUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                // Same clamp as the Inteval setter: the timer interval never drops below 100 ms.
                cInterval = (int)IntervalUpDown.Value;
                if (cInterval < 100)
                    LogTimer.Interval = 100;
                else
                    LogTimer.Interval = cInterval;
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.IntervalUpDown_ValueChanged", e1.Message); 
            }
        }

        /// <summary>
        /// låter användaren välja namn på filen där avläsningar ska lagras
        /// </summary>
        private void SaveFile_Click(object sender, System.EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                String directoryName = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                saveFileDialog1.Filter = "Excel (*.xls)|*.xls";
                saveFileDialog1.FilterIndex = 0;
                // Only the chosen name is kept, so whatever folder the user picks, the file goes
                // into the program directory. The Filename setter strips and rejoins the path the
                // same way.
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    Filename = directoryName + "\\" + System.IO.Path.GetFileName(saveFileDialog1.FileName);
            }
            catch (Exception e1)
            {
                WB.NotifyAboutError("IntervalLog.SaveFile_Click", e1.Message);
            }
        }

        /// <summary>
        /// Locked anger om loggningen är låst, då visas i stället ett meddelande vid klick på ikonen
        /// </summary>
        public bool Locked
        {
            get
            {
                return cLocked;
            }
            set
            {
                cLocked = value;
            }
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // StopLog runs first so the file is closed and the timer stopped before the timer
                // is disposed.
                StopLog();
                LogTimer.Dispose();
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.SaveFile = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.MaxLogTimeUpDown = new System.Windows.Forms.NumericUpDown();
            this.IntervalUpDown = new System.Windows.Forms.NumericUpDown();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(181, 190);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(181, 125);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.MaxLogTimeUpDown);
            this.panel2.Controls.Add(this.IntervalUpDown);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 125);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(181, 65);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.SaveFile);
            this.panel3.Controls.Add(this.textBox1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(181, 21);
            // 
            // SaveFile
            // 
            this.SaveFile.Dock = System.Windows.Forms.DockStyle.Right;
            this.SaveFile.Location = new System.Drawing.Point(160, 0);
            this.SaveFile.Name = "SaveFile";
            this.SaveFile.Size = new System.Drawing.Size(21, 21);
            this.SaveFile.TabIndex = 6;
            this.SaveFile.Text = "..";
            this.SaveFile.Click += new System.EventHandler(this.SaveFile_Click);
            // 
            // textBox1
            // 
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Location = new System.Drawing.Point(0, 0);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(181, 21);
            this.textBox1.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(109, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 15);
            this.label2.Text = "Max loggtid";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.Location = new System.Drawing.Point(3, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 15);
            this.label1.Text = "Intervall";
            // 
            // MaxLogTimeUpDown
            // 
            this.MaxLogTimeUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.MaxLogTimeUpDown.Location = new System.Drawing.Point(122, 40);
            this.MaxLogTimeUpDown.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.MaxLogTimeUpDown.Name = "MaxLogTimeUpDown";
            this.MaxLogTimeUpDown.Size = new System.Drawing.Size(56, 22);
            this.MaxLogTimeUpDown.TabIndex = 1;
            this.MaxLogTimeUpDown.ValueChanged += new System.EventHandler(this.MaxLogTimeUpDown_ValueChanged);
            // 
            // IntervalUpDown
            // 
            this.IntervalUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.IntervalUpDown.Location = new System.Drawing.Point(3, 40);
            this.IntervalUpDown.Name = "IntervalUpDown";
            this.IntervalUpDown.Size = new System.Drawing.Size(48, 22);
            this.IntervalUpDown.TabIndex = 0;
            this.IntervalUpDown.ValueChanged += new System.EventHandler(this.IntervalUpDown_ValueChanged);
            // 
            // CIntervalLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Name = "CIntervalLog";
            this.Size = new System.Drawing.Size(181, 190);
            this.Resize += new System.EventHandler(this.IntervalLog_Resize);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        

    }
}
