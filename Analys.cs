/*
 * Shows a table of the eight port values for each selected module ID from 1 to 25, refreshed
 * whenever the WB.COM object raises InDataChanged, along with the link status, a timing history
 * and memory use. The aktiva array ties the two list views together: the Settings check boxes and
 * their buttons write it, and UpdateAnalyseData reads it to decide which IDs get rows.
 * UpdateAnalyseData reads the values through WB.getInData and updates existing rows in place. The
 * public methods AddNewThreadTime, SendTime, ReceiveTime and ComInformation take timing figures
 * and write them to labels and a shared list box. The constructor subscribes to the two WB.COM
 * events, Dispose removes them, and the Close buttons also clear WB.Analys_fonster.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;


namespace JalnoNia
{
    /// <summary>
    /// Form with four tabs: live port values per module, the choice of which module IDs to show,
    /// communication timing, and device status.
    /// </summary>
    public class Analys : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage AnalysPage;
        private System.Windows.Forms.TabPage List;
        /// <summary>
        /// Close button on the Settings tab. Its Click is wired to ExitBtn_Click, the same handler
        /// as ExitBtn and Device_closeBtn.
        /// </summary>
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Panel panel2;
        /// <summary>
        /// Details view with an ID column and eight port columns. UpdateAnalyseData keeps one row
        /// per checked ID, in ascending ID order, with the bare ID number in the first cell.
        /// </summary>
        private System.Windows.Forms.ListView valueList;
        private System.Windows.Forms.ColumnHeader ID;
        private System.Windows.Forms.ColumnHeader Port1;
        private System.Windows.Forms.ColumnHeader Port2;
        private System.Windows.Forms.ColumnHeader Port3;
        private System.Windows.Forms.ColumnHeader Port4;
        private System.Windows.Forms.ColumnHeader Port5;
        private System.Windows.Forms.ColumnHeader Port6;
        private System.Windows.Forms.ColumnHeader Port7;
        private System.Windows.Forms.ColumnHeader Port8;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label ContactLabel;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button ExitBtn;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel5;
        /// <summary>
        /// Check-box list on the Settings tab, filled with ID1 to ID25 by the constructor. Its
        /// check changes reach aktiva through ListView_ItemCheck.
        /// </summary>
        private System.Windows.Forms.ListView ListView;
        private System.Windows.Forms.Button addMultimodul;
        private System.Windows.Forms.Button InvertBtn;
        private System.Windows.Forms.Button IngenBtn;
        private System.Windows.Forms.Button AllBtn;
        private System.Windows.Forms.TabPage tabPage1;
        /// <summary>
        /// Public, unlike the other controls, so code outside the form can reach it.
        /// </summary>
        public Label gfx_update;
        private WhiteBoard WB;
        #region public

        public bool[] IDSkaFinnasIAnalysen = new bool[25];
        private long antalunder100;
        private long antal100till200;
        private long antal200till300;
        private long antal300till400;
        private long antal400till500;
        private long antal500till1000;
        private long antalöver1000;
        private DateTime senastunder100;
        private DateTime senast100till200;
        private DateTime senast200till300;
        private DateTime senast300till400;
        private DateTime senast400till500;
        private DateTime senast500till1000;
        private DateTime senastöver1000;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel7;
        /// <summary>
        /// Newest-first history shared by AddNewThreadTime and ComInformation. Both clear it once
        /// it passes 50 entries.
        /// </summary>
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private Label label7;
        /// <summary>
        /// Written by SendTime and by ComInformation, with the same text format in both.
        /// </summary>
        private Label SkickaLabel;
        private Label label8;
        /// <summary>
        /// Memory in kB, written only by ComInformation.
        /// </summary>
        private Label GClabel;
        private System.Windows.Forms.TabPage tabPage2;
        private Label BluetoothLabel;
        private Label ACPOwerLabel;
        private Label BatteryLabel;
        /// <summary>
        /// InitializeComponent enables it with a 5000 ms interval, so it ticks from the start
        /// without any call here.
        /// </summary>
        private System.Windows.Forms.Timer DeviceStatusUpdater;
        private Label SerialLabel;
        private System.Windows.Forms.Button BTONBtn;
        private Label label9;
        /// <summary>
        /// Memory in kB, rewritten on every DeviceStatusUpdater tick.
        /// </summary>
        private Label MemLabel;
        private System.Windows.Forms.Button Device_closeBtn;
        private Label label10;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Entry id-1 is true when module ID id (1 to 25) should have a row in valueList. The
        /// constructor sets indexes 0 to 24 to true. The check handlers and the bulk buttons keep
        /// it in step with ListView.
        /// </summary>
        private bool[] aktiva = new bool[26];

        #endregion public

        public Analys()
        {
            try
            {
                this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
                // Creates every control and wires the click, ItemCheck, Load and timer handlers.
                // It must run before the code below touches ContactLabel or ListView.
                InitializeComponent();

                // Receives the form after InitializeComponent has created its controls.
                TouchPad.RegisterControls(this);

                // The object returned here is kept in WB. WB is used for the event subscriptions,
                // the port reads in UpdateAnalyseData, error reporting and the unsubscribes in
                // Dispose.
                WB = WhiteBoard.GetInstance();
                // Both handlers are subscribed here and write to controls directly, so they run on
                // whatever thread raises the events.
                WB.COM.InDataChanged += WB_InChanged;
                WB.COM.ComStatusChanged += COM_ComStatusChanged;

                // Shows the link state the COM object already has, because ComStatusChanged only
                // reports later changes.
                switch (WB.COM.ComStatus)
                {
                    // The designer gives ContactLabel no text. A status not listed in this switch
                    // leaves it blank with its default color.
                    case E_ComStatus.E_Connecting:
                        ContactLabel.Text = "Connecting";
                        ContactLabel.BackColor = Color.Orange;
                        break;
                    case E_ComStatus.E_Disconnecting:
                        ContactLabel.Text = "Disconnecting";
                        ContactLabel.BackColor = Color.Red;
                        break;
                    case E_ComStatus.E_Offline:
                        ContactLabel.Text = "Offline";
                        ContactLabel.BackColor = Color.Red;
                        break;
                    case E_ComStatus.E_Online:
                        ContactLabel.Text = "Online";
                        ContactLabel.BackColor = Color.LightGreen;
                        break;
                    case E_ComStatus.E_Timeout:
                        ContactLabel.Text = "Timeout";
                        ContactLabel.BackColor = Color.Orange;
                        break;
                }

                ListView.View = View.List;
                // Item index i-1 stands for module ID i, and aktiva[i-1] holds the same flag. The
                // handlers below rely on this mapping.
                for (int i = 1; i < 26; i++)
                {
                    ListView.Items.Add(new System.Windows.Forms.ListViewItem("ID" + i));
                    ListView.Items[i - 1].Checked = true;
                    // The flag is set directly, so aktiva matches the check boxes whether or not
                    // setting Checked raises ItemCheck here.
                    aktiva[i - 1] = true;
                }
            }
            catch (Exception exc)
            {
                // Any error during construction is reported with this tag and the exception
                // message. The form is still created, possibly with fewer than 25 IDs in the list.
                WB.NotifyAboutError("Analys.Analys", exc.Message);
            }
        }

        //*******************************
        private void COM_ComStatusChanged(object sender, System.EventArgs e, E_ComStatus comStatus)
        {
            // Reads the current status from WB.COM rather than the comStatus argument. The label
            // always shows the latest state even if events arrive out of order.
            switch (WB.COM.ComStatus)
            {
                // Same text and colors as the constructor's switch. A status not listed here
                // leaves the label as it was.
                case E_ComStatus.E_Connecting:
                    ContactLabel.Text = "Connecting";
                    ContactLabel.BackColor = Color.Orange;
                    break;
                case E_ComStatus.E_Disconnecting:
                    ContactLabel.Text = "Disconnecting";
                    ContactLabel.BackColor = Color.Red;
                    break;
                case E_ComStatus.E_Offline:
                    ContactLabel.Text = "Offline";
                    ContactLabel.BackColor = Color.Red;
                    break;
                case E_ComStatus.E_Online:
                    ContactLabel.Text = "Online";
                    ContactLabel.BackColor = Color.LightGreen;
                    break;
                case E_ComStatus.E_Timeout:
                    ContactLabel.Text = "Timeout";
                    ContactLabel.BackColor = Color.Orange;
                    break;
            }
        }

        //*******************************
        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                // Every incoming data change rebuilds the whole visible table, not only the IDs
                // flagged in nyIndataID.
                UpdateAnalyseData();
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("Analys.WB_InChanged3", exc.Message);
            }
        }

        //*******************************
        private void UpdateAnalyseData()
        {
            object thisLock = new object();

            lock (thisLock)
            {
                try
                {
                    // pass counts the rows filled so far. It is also the index of the row the next
                    // checked ID goes into.
                    int pass = 0;
                    // Scanning IDs in ascending order fixes the row order. For example, with only
                    // IDs 3 and 7 active, row 0 gets ID 3, row 1 gets ID 7, and pass ends at 2.
                    for (byte id = 1; id <= 25; id++)
                    {
                        if (aktiva[id - 1])
                        {
                            // The ID text is the bare number, for example "7", unlike the "ID7"
                            // text in the settings list. It becomes SubItems[0], which is the
                            // first of the nine compared cells.
                            ListViewItem lvi = new ListViewItem(Convert.ToString(id));
                            #region add ports
                            // Ports 1 to 8 are read in order, so SubItems[1] to SubItems[8] line
                            // up with the column headers "1" to "8".
                            for (byte port = 1; port <= 8; port++)
                                lvi.SubItems.Add(WB.getInData(id, port).ToString());
                            #endregion add ports

                            // Existing rows are reused by position, and only cells whose text
                            // changed are written. This avoids clearing the list and adding it
                            // again on every update.
                            if (valueList.Items.Count > pass)
                            {
                                // Nine cells are compared: the ID text plus the eight port values
                                // added above.
                                for (int i = 0; i < 9; i++)
                                {
                                    if (lvi.SubItems[i].Text != valueList.Items[pass].SubItems[i].Text)
                                        valueList.Items[pass].SubItems[i].Text = lvi.SubItems[i].Text;
                                }
                            }
                            else
                            {
                                // Rows are only ever appended at the end. Because of that, row
                                // index pass always holds the pass-th active ID.
                                valueList.Items.Add(lvi);
                            }
                            lvi = null;
                            pass++;
                        }

                    }
                    // Trims rows left over after IDs were unchecked.
                    int Numberofitems = valueList.Items.Count;
                    if (Numberofitems > pass)
                    {
                        for (int i = pass; i < Numberofitems; i++)
                        {
                            // Always removes at index pass because later rows shift down after
                            // each removal. For example, with 10 rows and pass 7, index 7 is
                            // removed three times, leaving 7 rows.
                            valueList.Items.RemoveAt(pass);
                        }

                    }

                }
                catch (Exception exc)
                {
                    // An exception partway through, for example from getInData, stops the update.
                    // Some rows can then hold new values and others old ones until the next call.
                    WB.NotifyAboutError("Analys.UpdateAnalyseData", exc.Message);

                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Runs before base.Dispose so that it happens while the form's fields still exist.
            StopDeviceStatusThread();
            if (disposing)
            {
                // WB stays null if the constructor failed before GetInstance returned.
                if (WB != null)
                {
                    // Removes the two handlers the constructor added, so WB.COM no longer calls
                    // into this form.
                    WB.COM.InDataChanged -= WB_InChanged;
                    WB.COM.ComStatusChanged -= COM_ComStatusChanged;
                }
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the four tabs (Analyse, Settings, Com and Device), three Close buttons that share
        /// ExitBtn_Click, and the enabled status timer. ListView and valueList must exist when it
        /// returns, because the constructor fills them next.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.AnalysPage = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.valueList = new System.Windows.Forms.ListView();
            this.ID = new System.Windows.Forms.ColumnHeader();
            this.Port1 = new System.Windows.Forms.ColumnHeader();
            this.Port2 = new System.Windows.Forms.ColumnHeader();
            this.Port3 = new System.Windows.Forms.ColumnHeader();
            this.Port4 = new System.Windows.Forms.ColumnHeader();
            this.Port5 = new System.Windows.Forms.ColumnHeader();
            this.Port6 = new System.Windows.Forms.ColumnHeader();
            this.Port7 = new System.Windows.Forms.ColumnHeader();
            this.Port8 = new System.Windows.Forms.ColumnHeader();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.ExitBtn = new System.Windows.Forms.Button();
            this.ContactLabel = new System.Windows.Forms.Label();
            this.List = new System.Windows.Forms.TabPage();
            this.panel5 = new System.Windows.Forms.Panel();
            this.ListView = new System.Windows.Forms.ListView();
            this.panel4 = new System.Windows.Forms.Panel();
            this.addMultimodul = new System.Windows.Forms.Button();
            this.InvertBtn = new System.Windows.Forms.Button();
            this.IngenBtn = new System.Windows.Forms.Button();
            this.AllBtn = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.gfx_update = new System.Windows.Forms.Label();
            this.GClabel = new System.Windows.Forms.Label();
            this.SkickaLabel = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.panel7 = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.Device_closeBtn = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.MemLabel = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.BTONBtn = new System.Windows.Forms.Button();
            this.SerialLabel = new System.Windows.Forms.Label();
            this.BluetoothLabel = new System.Windows.Forms.Label();
            this.ACPOwerLabel = new System.Windows.Forms.Label();
            this.BatteryLabel = new System.Windows.Forms.Label();
            this.DeviceStatusUpdater = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.AnalysPage.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.List.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel7.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.AnalysPage);
            this.tabControl1.Controls.Add(this.List);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(434, 502);
            this.tabControl1.TabIndex = 0;
            // 
            // AnalysPage
            // 
            this.AnalysPage.Controls.Add(this.panel2);
            this.AnalysPage.Controls.Add(this.panel1);
            this.AnalysPage.Location = new System.Drawing.Point(4, 29);
            this.AnalysPage.Name = "AnalysPage";
            this.AnalysPage.Size = new System.Drawing.Size(426, 469);
            this.AnalysPage.TabIndex = 0;
            this.AnalysPage.Text = "Analyse";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.valueList);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(426, 419);
            this.panel2.TabIndex = 0;
            // 
            // valueList
            // 
            this.valueList.Columns.Add(this.ID);
            this.valueList.Columns.Add(this.Port1);
            this.valueList.Columns.Add(this.Port2);
            this.valueList.Columns.Add(this.Port3);
            this.valueList.Columns.Add(this.Port4);
            this.valueList.Columns.Add(this.Port5);
            this.valueList.Columns.Add(this.Port6);
            this.valueList.Columns.Add(this.Port7);
            this.valueList.Columns.Add(this.Port8);
            this.valueList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.valueList.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.valueList.Location = new System.Drawing.Point(0, 0);
            this.valueList.Name = "valueList";
            this.valueList.Size = new System.Drawing.Size(426, 419);
            this.valueList.TabIndex = 1;
            this.valueList.UseCompatibleStateImageBehavior = false;
            this.valueList.View = System.Windows.Forms.View.Details;
            // 
            // ID
            // 
            this.ID.Text = "ID";
            this.ID.Width = 33;
            // 
            // Port1
            // 
            this.Port1.Text = "1";
            this.Port1.Width = 29;
            // 
            // Port2
            // 
            this.Port2.Text = "2";
            this.Port2.Width = 31;
            // 
            // Port3
            // 
            this.Port3.Text = "3";
            this.Port3.Width = 30;
            // 
            // Port4
            // 
            this.Port4.Text = "4";
            this.Port4.Width = 30;
            // 
            // Port5
            // 
            this.Port5.Text = "5";
            this.Port5.Width = 30;
            // 
            // Port6
            // 
            this.Port6.Text = "6";
            this.Port6.Width = 30;
            // 
            // Port7
            // 
            this.Port7.Text = "7";
            this.Port7.Width = 30;
            // 
            // Port8
            // 
            this.Port8.Text = "8";
            this.Port8.Width = 30;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.ContactLabel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 419);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(426, 50);
            this.panel1.TabIndex = 1;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.ExitBtn);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(79, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(347, 50);
            this.panel3.TabIndex = 0;
            // 
            // ExitBtn
            // 
            this.ExitBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ExitBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExitBtn.Location = new System.Drawing.Point(0, 0);
            this.ExitBtn.Name = "ExitBtn";
            this.ExitBtn.Size = new System.Drawing.Size(347, 50);
            this.ExitBtn.TabIndex = 6;
            this.ExitBtn.Text = "Close";
            this.ExitBtn.Click += new System.EventHandler(this.ExitBtn_Click);
            // 
            // ContactLabel
            // 
            this.ContactLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ContactLabel.Font = new System.Drawing.Font("Tahoma", 10F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold))));
            this.ContactLabel.Location = new System.Drawing.Point(0, 0);
            this.ContactLabel.Name = "ContactLabel";
            this.ContactLabel.Size = new System.Drawing.Size(79, 50);
            this.ContactLabel.TabIndex = 1;
            // 
            // List
            // 
            this.List.Controls.Add(this.panel5);
            this.List.Controls.Add(this.panel4);
            this.List.Controls.Add(this.button1);
            this.List.Location = new System.Drawing.Point(4, 29);
            this.List.Name = "List";
            this.List.Size = new System.Drawing.Size(426, 469);
            this.List.TabIndex = 1;
            this.List.Text = "Settings";
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.ListView);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(0, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(316, 419);
            this.panel5.TabIndex = 0;
            // 
            // ListView
            // 
            this.ListView.CheckBoxes = true;
            this.ListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListView.Location = new System.Drawing.Point(0, 0);
            this.ListView.Name = "ListView";
            this.ListView.Size = new System.Drawing.Size(316, 419);
            this.ListView.TabIndex = 3;
            this.ListView.UseCompatibleStateImageBehavior = false;
            this.ListView.View = System.Windows.Forms.View.List;
            this.ListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ListView_ItemCheck);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.addMultimodul);
            this.panel4.Controls.Add(this.InvertBtn);
            this.panel4.Controls.Add(this.IngenBtn);
            this.panel4.Controls.Add(this.AllBtn);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel4.Location = new System.Drawing.Point(316, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(110, 419);
            this.panel4.TabIndex = 1;
            // 
            // addMultimodul
            // 
            this.addMultimodul.Dock = System.Windows.Forms.DockStyle.Top;
            this.addMultimodul.Location = new System.Drawing.Point(0, 150);
            this.addMultimodul.Name = "addMultimodul";
            this.addMultimodul.Size = new System.Drawing.Size(110, 50);
            this.addMultimodul.TabIndex = 6;
            this.addMultimodul.Text = "Multi module";
            this.addMultimodul.Click += new System.EventHandler(this.addMultimodul_Click);
            // 
            // InvertBtn
            // 
            this.InvertBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.InvertBtn.Location = new System.Drawing.Point(0, 100);
            this.InvertBtn.Name = "InvertBtn";
            this.InvertBtn.Size = new System.Drawing.Size(110, 50);
            this.InvertBtn.TabIndex = 7;
            this.InvertBtn.Text = "Invert";
            this.InvertBtn.Click += new System.EventHandler(this.InvertBtn_Click);
            // 
            // IngenBtn
            // 
            this.IngenBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.IngenBtn.Location = new System.Drawing.Point(0, 50);
            this.IngenBtn.Name = "IngenBtn";
            this.IngenBtn.Size = new System.Drawing.Size(110, 50);
            this.IngenBtn.TabIndex = 8;
            this.IngenBtn.Text = "None";
            this.IngenBtn.Click += new System.EventHandler(this.IngenBtn_Click);
            // 
            // AllBtn
            // 
            this.AllBtn.Dock = System.Windows.Forms.DockStyle.Top;
            this.AllBtn.Location = new System.Drawing.Point(0, 0);
            this.AllBtn.Name = "AllBtn";
            this.AllBtn.Size = new System.Drawing.Size(110, 50);
            this.AllBtn.TabIndex = 9;
            this.AllBtn.Text = "All";
            this.AllBtn.Click += new System.EventHandler(this.AllBtn_Click);
            // 
            // button1
            // 
            this.button1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.Location = new System.Drawing.Point(0, 419);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(426, 50);
            this.button1.TabIndex = 3;
            this.button1.Text = "Close";
            this.button1.Click += new System.EventHandler(this.ExitBtn_Click);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.GClabel);
            this.tabPage1.Controls.Add(this.SkickaLabel);
            this.tabPage1.Controls.Add(this.label7);
            this.tabPage1.Controls.Add(this.panel6);
            this.tabPage1.Controls.Add(this.gfx_update);
            this.tabPage1.Location = new System.Drawing.Point(4, 29);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(426, 469);
            this.tabPage1.TabIndex = 2;
            this.tabPage1.Text = "Com";
            // 
            // gfx_update
            // 
            this.gfx_update.Location = new System.Drawing.Point(0, 0);
            this.gfx_update.Name = "gfx_update";
            this.gfx_update.Size = new System.Drawing.Size(207, 20);
            this.gfx_update.TabIndex = 4;
            this.gfx_update.Text = "GFX update:";
            // 
            // GClabel
            // 
            this.GClabel.Location = new System.Drawing.Point(4, 20);
            this.GClabel.Name = "GClabel";
            this.GClabel.Size = new System.Drawing.Size(107, 20);
            this.GClabel.TabIndex = 0;
            this.GClabel.Text = "MEM:";
            // 
            // SkickaLabel
            // 
            this.SkickaLabel.Location = new System.Drawing.Point(0, 58);
            this.SkickaLabel.Name = "SkickaLabel";
            this.SkickaLabel.Size = new System.Drawing.Size(233, 20);
            this.SkickaLabel.TabIndex = 1;
            this.SkickaLabel.Text = "Out data time";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(0, 40);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(233, 20);
            this.label7.TabIndex = 2;
            this.label7.Text = "In data time";
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.panel7);
            this.panel6.Controls.Add(this.listBox1);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel6.Location = new System.Drawing.Point(0, 253);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(426, 216);
            this.panel6.TabIndex = 3;
            // 
            // panel7
            // 
            this.panel7.Controls.Add(this.label8);
            this.panel7.Controls.Add(this.label6);
            this.panel7.Controls.Add(this.label5);
            this.panel7.Controls.Add(this.label4);
            this.panel7.Controls.Add(this.label3);
            this.panel7.Controls.Add(this.label2);
            this.panel7.Controls.Add(this.label1);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel7.Location = new System.Drawing.Point(190, 0);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(236, 216);
            this.panel7.TabIndex = 0;
            // 
            // label8
            // 
            this.label8.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label8.Location = new System.Drawing.Point(0, 6);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(236, 30);
            this.label8.TabIndex = 0;
            // 
            // label6
            // 
            this.label6.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label6.Location = new System.Drawing.Point(0, 36);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(236, 30);
            this.label6.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label5.Location = new System.Drawing.Point(0, 66);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(236, 30);
            this.label5.TabIndex = 2;
            // 
            // label4
            // 
            this.label4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label4.Location = new System.Drawing.Point(0, 96);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(236, 30);
            this.label4.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label3.Location = new System.Drawing.Point(0, 126);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(236, 30);
            this.label3.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label2.Location = new System.Drawing.Point(0, 156);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(236, 30);
            this.label2.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label1.Location = new System.Drawing.Point(0, 186);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(236, 30);
            this.label1.TabIndex = 6;
            // 
            // listBox1
            // 
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.listBox1.ItemHeight = 20;
            this.listBox1.Location = new System.Drawing.Point(0, 0);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(190, 204);
            this.listBox1.TabIndex = 9;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.Device_closeBtn);
            this.tabPage2.Controls.Add(this.label10);
            this.tabPage2.Controls.Add(this.MemLabel);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Controls.Add(this.BTONBtn);
            this.tabPage2.Controls.Add(this.SerialLabel);
            this.tabPage2.Controls.Add(this.BluetoothLabel);
            this.tabPage2.Controls.Add(this.ACPOwerLabel);
            this.tabPage2.Controls.Add(this.BatteryLabel);
            this.tabPage2.Location = new System.Drawing.Point(4, 29);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(426, 469);
            this.tabPage2.TabIndex = 3;
            this.tabPage2.Text = "Device";
            // 
            // Device_closeBtn
            // 
            this.Device_closeBtn.Location = new System.Drawing.Point(149, 265);
            this.Device_closeBtn.Name = "Device_closeBtn";
            this.Device_closeBtn.Size = new System.Drawing.Size(88, 29);
            this.Device_closeBtn.TabIndex = 9;
            this.Device_closeBtn.Text = "Close";
            this.Device_closeBtn.Click += new System.EventHandler(this.ExitBtn_Click);
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            this.label10.Location = new System.Drawing.Point(3, 4);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(209, 25);
            this.label10.TabIndex = 10;
            this.label10.Text = "Device";
            // 
            // MemLabel
            // 
            this.MemLabel.Location = new System.Drawing.Point(3, 182);
            this.MemLabel.Name = "MemLabel";
            this.MemLabel.Size = new System.Drawing.Size(202, 21);
            this.MemLabel.TabIndex = 11;
            this.MemLabel.Text = "Mem:";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(3, 225);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(202, 21);
            this.label9.TabIndex = 12;
            this.label9.Text = "Program ver: 1.2.0.18";
            // 
            // BTONBtn
            // 
            this.BTONBtn.Location = new System.Drawing.Point(126, 132);
            this.BTONBtn.Name = "BTONBtn";
            this.BTONBtn.Size = new System.Drawing.Size(107, 31);
            this.BTONBtn.TabIndex = 5;
            this.BTONBtn.Text = "Turn BT ON";
            this.BTONBtn.Click += new System.EventHandler(this.BTONBtn_Click);
            // 
            // SerialLabel
            // 
            this.SerialLabel.Location = new System.Drawing.Point(3, 203);
            this.SerialLabel.Name = "SerialLabel";
            this.SerialLabel.Size = new System.Drawing.Size(234, 22);
            this.SerialLabel.TabIndex = 13;
            this.SerialLabel.Text = "Serial number:";
            // 
            // BluetoothLabel
            // 
            this.BluetoothLabel.Location = new System.Drawing.Point(3, 97);
            this.BluetoothLabel.Name = "BluetoothLabel";
            this.BluetoothLabel.Size = new System.Drawing.Size(135, 24);
            this.BluetoothLabel.TabIndex = 14;
            this.BluetoothLabel.Text = "Bluetooth:";
            // 
            // ACPOwerLabel
            // 
            this.ACPOwerLabel.Location = new System.Drawing.Point(3, 76);
            this.ACPOwerLabel.Name = "ACPOwerLabel";
            this.ACPOwerLabel.Size = new System.Drawing.Size(161, 21);
            this.ACPOwerLabel.TabIndex = 15;
            this.ACPOwerLabel.Text = "AC power:";
            // 
            // BatteryLabel
            // 
            this.BatteryLabel.Location = new System.Drawing.Point(3, 56);
            this.BatteryLabel.Name = "BatteryLabel";
            this.BatteryLabel.Size = new System.Drawing.Size(223, 20);
            this.BatteryLabel.TabIndex = 16;
            this.BatteryLabel.Text = "Battery power:";
            // 
            // DeviceStatusUpdater
            // 
            this.DeviceStatusUpdater.Enabled = true;
            this.DeviceStatusUpdater.Interval = 5000;
            this.DeviceStatusUpdater.Tick += new System.EventHandler(this.DeviceStatusUpdater_Tick);
            // 
            // Analys
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(434, 502);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Analys";
            this.Text = "Analys";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Analys_Load);
            this.tabControl1.ResumeLayout(false);
            this.AnalysPage.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.List.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);

        }



        //*******************************
        private void ExitBtn_Click(object sender, System.EventArgs e)
        {
            // Shared by the Close buttons on the Analyse, Settings and Device tabs. Dispose calls
            // StopDeviceStatusThread again during Close.
            StopDeviceStatusThread();
            this.Close();
            // Clears the whiteboard's reference once the form is closed, so the closed form is not
            // used again.
            WB.Analys_fonster = null;
        }

        #region btnList

        //*******************************
        private void ListView_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // e.Index is the item's position, which is the module ID minus 1.
            try
            {
                // ItemCheck fires before the item's Checked property changes, so the new state is
                // taken from e.NewValue rather than from the item.
                if (e.NewValue == CheckState.Unchecked)
                {
                    // Only Checked and Unchecked change the flag. Any other state leaves it as it
                    // was.
                    aktiva[e.Index] = false;
                }
                else if (e.NewValue == CheckState.Checked)
                {
                    aktiva[e.Index] = true;
                }
                // Runs on every single check change, so each bulk button below may rebuild the
                // table once per item it changes.
                UpdateAnalyseData();
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("Analys.ListView_ItemCheck", exc.Message);
            }
        }

        //*******************************
        private void AllBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                for (int i = 0; i < ListView.Items.Count; i++)
                {
                    ListView.Items[i].Checked = true;
                    // aktiva is set directly as well as through ItemCheck, so the flags are
                    // correct even if the event does not fire.
                    aktiva[i] = true;
                }
                // One more rebuild after the loop, in addition to any that ListView_ItemCheck
                // already ran for the changed items.
                UpdateAnalyseData();
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("Analys.AllBtn_Click", exc.Message);
            }
        }

        //*******************************
        private void IngenBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The counterpart of AllBtn_Click. With every flag false, UpdateAnalyseData ends
                // with pass 0 and removes every row.
                for (int i = 0; i < ListView.Items.Count; i++)
                {
                    ListView.Items[i].Checked = false;
                    aktiva[i] = false;
                }
                UpdateAnalyseData();
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("Analys.IngenBtn_Click", exc.Message);
            }
        }

        //*******************************
        private void InvertBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Only the check boxes are flipped. The aktiva flags follow through
                // ListView_ItemCheck.
                for (int i = 0; i < ListView.Items.Count; i++)
                {
                    // Each box is flipped on its own. For example, if IDs 1 to 20 are checked,
                    // only IDs 21 to 25 are checked afterwards.
                    if (ListView.Items[i].Checked == false)
                    {
                        ListView.Items[i].Checked = true;
                    }
                    else
                    {
                        ListView.Items[i].Checked = false;
                    }
                }
                UpdateAnalyseData();
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("Analys.InvertBtn_Click", exc.Message);
            }
        }

        //*******************************
        private void addMultimodul_Click(object sender, EventArgs e)
        {
            try
            {
                // Indexes 19 to 23 are module IDs 20 to 24. The other IDs keep their current
                // state.
                ListView.Items[19].Checked = true;
                ListView.Items[20].Checked = true;
                ListView.Items[21].Checked = true;
                ListView.Items[22].Checked = true;
                ListView.Items[23].Checked = true;

                // Checking the five boxes goes through ListView_ItemCheck, which updates aktiva.
                // This call then rebuilds the table once more.
                UpdateAnalyseData();
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("Analys.InvertBtn_Click", exc.Message);
            }
        }
        #endregion btnList

        //*******************************
        private void Analys_Load(object sender, EventArgs e)
        {
            // Runs once when the form first loads, after the constructor. The widths use the form
            // size at that moment, and no handler in this form sets them again on resize.
            try
            {
                // The button column gets a third of the form width. Convert.ToInt16 throws above
                // 32767, and the catch below takes that error.
                panel4.Width = Convert.ToInt16(this.Width / 3);


                // Count - 1 leaves the last column (port 8) at its designer width. The rest get an
                // equal share, for example a width of 426 gives 426 / 7 = 60 each.
                for (int i = 0; i < valueList.Columns.Count - 1; i++)
                {
                    valueList.Columns[i].Width = Convert.ToInt16(valueList.Width / 7);
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("Analys.Analys_Load", exc.Message);
            }
        }

        //*******************************
        private void GCTimer_Tick(object sender, EventArgs e)
        {
        }

        #region update

        //*******************************
        public void AddNewThreadTime(int newTime)
        {
            object thisLock = new object();

            lock (thisLock)
            {
                try
                {
                    // The table is rebuilt on each timing call as well as on each InDataChanged
                    // event.
                    UpdateAnalyseData();
                    // The newest entry goes on top.
                    listBox1.Items.Insert(0, newTime.ToString());
                    // The history is capped by emptying it completely when the 51st entry arrives,
                    // not by dropping the oldest entry.
                    if (listBox1.Items.Count > 50)
                    {
                        // With 50 entries, the next insert makes 51, and this clears the list to
                        // 0. The value just inserted is cleared with the rest.
                        listBox1.Items.Clear();
                    }
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("Analys.WB_InChanged3", exc.Message);
                }
            }
        }

        //*******************************
        public void SendTime(int newTime)
        {
            // The number is appended with no separator. For example, 12 gives text ending in
            // "skick12".
            SkickaLabel.Text = "Tid för skick" + newTime;
        }

        //*******************************
        public void ReceiveTime(int newTime)
        {
            label7.Text = "Tid för behandling av indata:" + newTime.ToString();
        }
        //*******************************
        public void ComInformation(long loopTime, long sendTime, long receiveTime, int inBuff, int outBuff)
        {
            object thisLock = new object();

            lock (thisLock)
            {
                // Entries are tab-separated: loop time first, then the in and out buffer sizes.
                // For example, 40, 3 and 0 give "40\t InBuf:3\t UtBuf:0". This list box and its
                // 50-entry cap are shared with AddNewThreadTime, so both kinds of entry mix,
                // newest first.
                listBox1.Items.Insert(0, loopTime.ToString() + "\t InBuf:" + inBuff.ToString() + "\t UtBuf:" + outBuff.ToString());
                if (listBox1.Items.Count > 50)
                {
                    listBox1.Items.Clear();
                }
                // Overwrites the same labels as SendTime and ReceiveTime, with the same text
                // formats.
                SkickaLabel.Text = "Tid för skick" + sendTime;
                label7.Text = "Tid för behandling av indata:" + receiveTime.ToString();

                // GetTotalMemory(false) does not force a collection first. Integer division
                // truncates bytes to whole kB, for example 1535 bytes gives 1 kB.
                GClabel.Text = "MEM:" + (GC.GetTotalMemory(false) / 1024) + "kB";
            }
        }
        #endregion

        /// <summary>
        /// Set by StartDeviceStatusThread. Each call replaces the previous reference.
        /// </summary>
        private Thread DeviceThread;
        private bool DeviceUpdateRunning;
        private long summa;

        //*******************************
        private void StartDeviceStatusThread()
        {
            //starta tråden
            ThreadStart ths = new ThreadStart(RunDeviceThread);
            // A new Thread object is created on each call, because a Thread can be started only
            // once.
            DeviceThread = new Thread(ths);
            // The start time in the name tells threads from separate starts apart.
            DeviceThread.Name = "DeviceStatusThread:" + DateTime.Now.ToString();

            DeviceThread.Start();
        }

        //*******************************
        private void RunDeviceThread()
        {
        }

        //*******************************
        private void StopDeviceStatusThread()
        {
        }

        private void DeviceStatusUpdater_Tick(object sender, EventArgs e)
        {
            try
            {
                // Runs every 5000 ms from the designer timer, on the UI thread, so the label is
                // set directly.
                MemLabel.Text = "Mem: " + (System.GC.GetTotalMemory(false) / 1024) + "kB";
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("Analys.DeviceStatusUpdater_Tick.Mem", exc.Message);
            }
        }

        /// <summary>
        /// The signature matches UpdateLabelTextByDelegate, so Invoke can pass the label and the
        /// text through its object array.
        /// </summary>
        delegate void UpdateLabelTextDelegate(Label lbl, string text);
        /// <summary>
        /// For callers off the UI thread. Invoke runs the setter on the label's owning thread and
        /// blocks until it finishes.
        /// </summary>
        private void UpdateLabelText(Label lbl, string text)
        {
            UpdateLabelTextDelegate del = new UpdateLabelTextDelegate(UpdateLabelTextByDelegate);
            // The array order must match the delegate parameters: label first, then text.
            lbl.Invoke(del, new object[] { lbl, text });
        }

        /// <summary>
        /// Reached through UpdateLabelText, it runs on the thread that owns the label.
        /// </summary>
        private void UpdateLabelTextByDelegate(Label lbl, string text)
        {
            lbl.Text = text;
        }

        private void BTONBtn_Click(object sender, EventArgs e)
        {
        }
    }
}
