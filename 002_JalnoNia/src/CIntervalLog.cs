/*
 * Shows a picture that starts or stops logging when tapped, and while running writes timed,
 * tab-separated rows of up to 20 configured channel values to a file. StartLog opens the file,
 * writes three header rows and enables the timer with a deadline of now plus MaxLogTime seconds.
 * Each LogTimer_Tick then appends one row until the deadline passes, and after that it calls
 * StopLog. The properties set the file name, the images and the sample interval, and decide which
 * input rows are visible. The resize handler recomputes panel heights whenever these change.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.IO;


using System.Reflection;


namespace JalnoNia
{
    /// Datenlogger
    public class CIntervalLog : System.Windows.Forms.UserControl
    {
        #region Windows Form Code

        /// <summary> 
        /// Required designer variable.
        /// </summary> 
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
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button SaveFile;

        private System.Windows.Forms.TextBox textBox1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary> 
        protected override void Dispose(bool disposing)
        {

            // The timer is disabled before the writer is closed, so no tick can write to a closed
            // stream. Closing the StreamWriter also closes the FileStream it wraps.
            if (disposing)
            {
                if (LogTimer != null)
                {
                    LogTimer.Enabled = false;
                    LogTimer.Dispose();
                }
                if (streamwriter != null)
                {
                    streamwriter.Close();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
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
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.label2.Location = new System.Drawing.Point(109, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 15);
            this.label2.Text = "Max loggtid";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.label1.Location = new System.Drawing.Point(3, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 15);
            this.label1.Text = "Intervall";
            // 
            // MaxLogTimeUpDown
            // 
            this.MaxLogTimeUpDown.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.MaxLogTimeUpDown.Location = new System.Drawing.Point(122, 40);
            this.MaxLogTimeUpDown.Maximum = new decimal(new int[] {
            int.MaxValue,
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
            this.IntervalUpDown.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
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
        #endregion
        /// <summary>
        /// When true, StartLog shows a LockedForm instead of opening a log file.
        /// </summary>
        bool cLocked = false;

        String cStartImageStr;
        Image cStartImage;

        String cStopImageStr;
        Image cStopImage;

        /// <summary>
        /// When true, StartLog builds a new time-stamped file name on each start instead of using
        /// the one typed or chosen by the user.
        /// </summary>
        bool cGenerateFilename;

        string cFilename;
        /// <summary>
        /// Sample period in milliseconds as requested. The timer itself never runs faster than
        /// every 100 ms.
        /// </summary>
        int cInterval;
        /// <summary>
        /// Log duration in seconds. StartLog adds it to the current time to get LogTimeOut.
        /// </summary>
        long cMaxLogTime;

        bool cUserControlled;

        /// <summary>
        /// Parallel channel tables indexed 0..19. A channel is written only when its cAktiv entry
        /// is true, and its value comes from the WhiteBoard by the ID and port stored at the same
        /// index.
        /// </summary>
        bool[] cAktiv = new bool[20];
        byte[] cID = new byte[20];
        byte[] cPort = new byte[20];
        /// <summary>
        /// Entries never set stay null and appear as empty header cells, because string
        /// concatenation treats null as empty.
        /// </summary>
        String[] cComment = new String[20];

        /// <summary>
        /// Set only after a file was opened successfully. The picture click reads it to choose
        /// between StartLog and StopLog.
        /// </summary>
        bool running;

        /// <summary>
        /// Deadline checked on every tick. When the current time is at or past it, the tick stops
        /// the log instead of writing a row.
        /// </summary>
        DateTime LogTimeOut;
        /// <summary>
        /// The Tick event of a Windows Forms timer runs on the UI thread, so ticks never overlap
        /// StartLog, StopLog or each other.
        /// </summary>
        Timer LogTimer;
        WhiteBoard WB;

        FileStream file;
        StreamWriter streamwriter;

        public CIntervalLog()
        {
           
            // This call is required by the Windows.Forms Form Designer.
            InitializeComponent();
            
            // The WhiteBoard instance supplies the channel values, the watchdog and error
            // reporting used by every method below.
            WB = WhiteBoard.GetInstance();
            LogTimer = new Timer();
            LogTimer.Enabled = false;
            LogTimer.Tick += new EventHandler(LogTimer_Tick);
            running = false;

            // The text box only displays the resolved path. The name can change only through the
            // file dialog or the Filename property.
            textBox1.Enabled = false;
            
            //generate upDown controls
            IntervalUpDown.Minimum = 0;
            IntervalUpDown.Maximum = 1000000;
            // This handler does the real layout work, while IntervalLog_Resize, which the designer
            // code attaches, is empty.
            this.Resize += new EventHandler(CIntervalLog_Resize);

        }
        /// <summary>
        /// The bottom panel height depends on which rows are shown: 21 for the file-name row and 44
        /// for the labels and up-downs. Both rows give 65, the up-downs alone give 44, the file
        /// name alone gives 21, and neither gives 0.
        /// </summary>
        private void CIntervalLog_Resize(object sender, EventArgs e)
        {
            try
            {
                if (cGenerateFilename)
                {
                    if (UserControlled)
                    {
                        panel2.Height = 44;
                    }
                    else
                    {
                        panel2.Height = 0;
                    }
                }
                else
                {
                    if (UserControlled)
                    {
                        panel2.Height = 65;
                    }
                    else
                    {
                        panel2.Height = 21;
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.CIntervalLog_Resize",ex.Message);
            }
            // The up-down area is split into two equal columns. For example, a width of 181 gives
            // 90 pixels each, with the right column starting at x = 90.
            IntervalUpDown.Width = panel1.Width / 2;
            label1.Width = panel1.Width / 2;
            MaxLogTimeUpDown.Left = panel1.Width / 2;
            MaxLogTimeUpDown.Width = panel1.Width / 2;
            label2.Left = panel1.Width / 2;
            label2.Width = panel1.Width / 2;

        }


        /// <summary>
        /// Writes one row of the active channels to the log file, or stops logging once the maximum log time is over
        /// </summary>
        private void LogTimer_Tick(object sender, EventArgs e)
        {
            // Any exception is reported and the timer stays enabled, so the next tick tries again.
            try
            {
                WB.updateWatchdog();
                StopWatch SW = new StopWatch("IntervalLog");
                SW.Start();
                //check if logfile running time is over
                if (DateTime.Now < LogTimeOut)
                {
                    // Row timestamp: the default DateTime text, then a colon and milliseconds
                    // without zero padding. For example, 7 ms gives ":7".
                    string SDataString = DateTime.Now.ToString() + ":" + DateTime.Now.Millisecond.ToString();
                    // Values are appended in index order, the same order StartLog used for the
                    // header rows, so each column stays under its ID, Port and comment headings.
                    for (int i = 0; i < 20; i++)
                    {
                        if (getAktiv(i))
                        {
                            SDataString = SDataString + "\t" + WB.getInData(getID(i), getPort(i)).ToString();    //Daten in den Streamwriter schreiben
                        }
                    }
                    streamwriter.WriteLine(SDataString);
                }
                else
                {
                    // With MaxLogTime 0 the deadline equals the start time, so the first tick
                    // already ends the log.
                    StopLog();
                }
                SW.Stop();
                SW = null;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.LogTimer_Tick", ex.Message);
                return;
            }
        }

        public void StartLog()
        {
            try
            {
                // A locked control skips logging entirely and shows the LockedForm.
                if (Locked == false)
                {
                    if (GenerateFilename)
                    {
                        // The date and time parts are not zero-padded, giving names such as
                        // Generated_Y_M_D__h_m_s.xls. Assigning through Filename moves the file
                        // into the application directory.
                        Filename = "Generated_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() +
                                    "__" + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString() + "_" + DateTime.Now.Second.ToString() + ".xls";
                        // FileMode.Append creates the file if it is missing and otherwise adds the
                        // new header and rows after the existing content.
                        file = new FileStream(Filename, FileMode.Append, FileAccess.Write);
                    }
                    else if (Filename != null)
                    {
                        file = new FileStream(Filename, FileMode.Append, FileAccess.Write);
                    }
                    else
                    {
                        MessageBox.Show("Enter file name");
                    }


                    // The file is null after StopLog or on the first run, so when no name was
                    // available nothing starts and running stays false.
                    if (file != null)
                    {
                        streamwriter = new StreamWriter(file);
                        // Three header rows, each beginning with a tab so its cells line up with
                        // the data columns after the timestamp. For example, active channels with
                        // ID 5 port 1 and ID 7 port 2 give "\tID5\tID7" and "\tPort1\tPort2".
                        string SHeader = "";
                        string SHeader2 = "";
                        string SHeader3 = "";
                        for (int i = 0; i < 20; i++)
                        {
                            if (getAktiv(i))
                            {
                                SHeader = SHeader + "\t" + "ID" + getID(i).ToString();
                                SHeader2 = SHeader2 + "\t" + "Port" + getPort(i).ToString();
                                SHeader3 = SHeader3 + "\t" + getComment(i);
                            }
                        }
                        streamwriter.WriteLine(SHeader);
                        streamwriter.WriteLine(SHeader2);
                        streamwriter.WriteLine(SHeader3);

                        running = true;

                        // The deadline is set right after enabling the timer. Because ticks run on
                        // this same UI thread, no tick can read LogTimeOut before it is assigned.
                        LogTimer.Enabled = true; //starte Logging
                        // MaxLogTime is in seconds. For example, 60 stops the log on the first
                        // tick at least one minute after the start.
                        LogTimeOut = DateTime.Now.AddSeconds(MaxLogTime);
                        if (cStopImage != null)
                        {
                            pictureBox1.Image = cStopImage;
                        }
                    }
                }
                else    //locked
                {
                    // show lockedForm if idle time is over
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                    WB.lockedForm.BringToFront();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.StartLog", ex.Message);
                return;
            }
        }

        /// <summary>
        /// Can be called when nothing is running, since the writer is checked for null. The image
        /// setters call it to put the picture back into its start state.
        /// </summary>
        public void StopLog()
        {
            try
            {
                running = false;

                LogTimer.Enabled = false; //stop logging
                if (streamwriter != null)
                {
                    streamwriter.Close();
                }
                if (cStartImage != null)
                {
                    pictureBox1.Image = cStartImage;
                }
                // Clearing the stream reference means a later StartLog with no usable name finds
                // no file and does not start.
                file = null;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.StopLog", ex.Message);
                return;
            }
        }
        private void IntervalLog_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Indices outside 0..19 return a neutral value (false, 0 or an empty string) instead of
        /// throwing. The matching setters ignore such indices. The same rule applies to every
        /// get/set pair below.
        /// </summary>
        public bool getAktiv(int nr)
        {
            try
            {
                if ((nr >= 0) & (nr < 20))
                {

                    return cAktiv[nr];

                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.getID", ex.Message);
                return false;
            }
        }
        public void setAktiv(int nr, bool b)
        {
            try
            {
                if ((nr >= 0) & (nr < 20))
                {
                    cAktiv[nr] = b;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.setAktiv", ex.Message);
                return;
            }
        }

        public byte getID(int nr)
        {
            try
            {
                if ((nr >= 0) & (nr < 20))
                {

                    return cID[nr];

                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.getID", ex.Message);
                return 0;
            }
        }
        public void setID(int nr, byte id)
        {
            try
            {
                if ((nr >= 0) & (nr < 20))
                {
                    cID[nr] = id;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.setID", ex.Message);
                return;
            }
        }

        public byte getPort(int nr)
        {
            try
            {
                if ((nr >= 0) & (nr < 20))
                {

                    return cPort[nr];

                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.getPort", ex.Message);
                return 0;
            }
        }
        public void setPort(int nr, byte port)
        {
            try
            {
                if ((nr >= 0) & (nr < 20))
                {
                    cPort[nr] = port;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.getPort", ex.Message);
                return;
            }
        }

        public string getComment(int nr)
        {
            try
            {
                if ((nr >= 0) & (nr < 20))
                {

                    return cComment[nr];

                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.getPort", ex.Message);
                return "";
            }
        }
        public void setComment(int nr, string comment)
        {
            try
            {
                if ((nr >= 0) & (nr < 20))
                {
                    cComment[nr] = comment;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.setComment", ex.Message);
                return;
            }
        }

        public bool GenerateFilename
        {
            get { return cGenerateFilename; }

            set
            {
                try
                {
                    // Hiding the file-name row and calling the resize handler keeps the panel
                    // height consistent with the rows now visible.
                    cGenerateFilename = value;

                    panel3.Visible = !value;
                    textBox1.Visible = !value;
                    SaveFile.Visible = !value;

                    CIntervalLog_Resize(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("IntervalLog.GenerateFilename", ex.Message);
                    return;
                }
            }
        }

        public bool UserControlled
        {
            get { return cUserControlled; }

            set
            {
                try
                {
                    // Shows or hides the interval and maximum-time inputs together with their
                    // labels, then re-runs the height calculation.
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

                    CIntervalLog_Resize(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("IntervalLog.UserControlled", ex.Message);
                    return;
                }
            }
        }

        public string Filename
        {
            get { return cFilename; }

            set
            {
                try
                {
                    String mPath;
                    // The directory of the running module is the base for every file this control
                    // reads or writes.
                    mPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    // Only the file-name part of the value is kept, so any directory passed in is
                    // replaced. For example, "\Temp\a.xls" becomes the application directory plus
                    // "\a.xls".
                    cFilename = mPath + "\\" + Path.GetFileName(value);
                    textBox1.Text = cFilename;
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("IntervalLog.Filename", ex.Message);
                    return;
                }
            }
        }

        public int Inteval
        {
            get { return cInterval; }

            set
            {
                try
                {
                    cInterval = value;
                    // Setting the up-down raises its ValueChanged event when the value differs,
                    // and that handler repeats the timer update. A value outside 0..1000000 throws
                    // here, which leaves cInterval changed but the timer interval unchanged.
                    IntervalUpDown.Value = Convert.ToInt32(value);

                    //Set Logdelay to minimum 100 ms
                    if (value < 100)
                    {
                        LogTimer.Interval = 100;
                    }
                    else
                    {
                        LogTimer.Interval = value;
                    }
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("IntervalLog.Inteval", ex.Message);
                    return;
                }
            }
        }

        public long MaxLogTime
        {
            get { return cMaxLogTime; }

            set
            {
                try
                {
                    cMaxLogTime = value;
                    // The up-down's ValueChanged handler assigns this property again with the same
                    // number. Because the control's value no longer changes, no further event
                    // fires and the cycle ends. Negative numbers are below the up-down's minimum
                    // and end in the error report.
                    MaxLogTimeUpDown.Value = (decimal)value;
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("IntervalLog.MaxLogTime", ex.Message);
                    return;
                }
            }
        }

        public String StartImageStr
        {
            get { return cStartImageStr; }
            set
            {
                try
                {
                    String mPath;
                    mPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    // If the image is missing, a message is shown and the previous image and name
                    // are kept.
                    if (WB.FileExists(mPath + "\\" + value))
                    {
                        cStartImage = new Bitmap(mPath + "\\" + value);
                        cStartImageStr = value;
                    }
                    else
                    {
                        MessageBox.Show("StartImageStr - Can not find the image: " + value);
                    }
                    // Always stops any running log, which also switches the picture to the start
                    // image.
                    StopLog();

                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("IntervalLog.StartImageStr",ex.Message);
                    return;
                }

            }
        }

        public String StopImageStr
        {
            get { return cStopImageStr; }
            set
            {
                try
                {
                    String mPath;
                    mPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    
                    if (WB.FileExists(mPath + "\\" + value))
                    {
                        cStopImage = new Bitmap(mPath + "\\" + value);
                        cStopImageStr = value;
                    }
                    else
                    {
                        MessageBox.Show("StopImageStr - Can not find the image: " + value);
                    }
                    // Even after a new stop image is set, StopLog shows the start image, so the
                    // stop image appears only on the next start.
                    StopLog();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("IntervalLog.StopImageStr", ex.Message);
                    return;
                }
            }
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            try
            {
                // Tapping the picture toggles logging, using running as the current state.
                if (running)
                {
                    StopLog();
                }
                else
                {
                    StartLog();
                }
            }
            catch (Exception ex)
            {
                    WB.NotifyAboutError("IntervalLog.pictureBox1_Click", ex.Message);
                    return;
            }
        }

        private void MaxLogTimeUpDown_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                //set z-variable
                MaxLogTime = Convert.ToInt32(MaxLogTimeUpDown.Value);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.MaxLogTimeUpDown_ValueChanged", ex.Message);
                return;
            }
        }

        private void IntervalUpDown_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                //set z-variable
                cInterval = Convert.ToInt32(IntervalUpDown.Value);
                //Set Logdelay to minimum 100 ms
                if (cInterval < 100)
                {
                    LogTimer.Interval = 100;
                }
                else
                {
                    LogTimer.Interval = cInterval;
                }
           
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.IntervalUpDown_ValueChanged", ex.Message);
                return;
            }

        }

        private void SaveFile_Click(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();

                String mPath;
                mPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                saveFileDialog1.Filter = "Excel (*.xls)|*.xls";
                saveFileDialog1.FilterIndex = 0;

                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // The Filename setter keeps only the file-name part, so the chosen file always
                    // ends up in the application directory whatever folder was picked.
                    Filename = mPath + "\\" + System.IO.Path.GetFileName(saveFileDialog1.FileName);

                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("IntervalLog.SaveFile_Click",ex.Message);
                return;
            }
        }

        public bool Locked
        {
            get { return cLocked; }

            set { cLocked = value; }
        }
    }
}
