/*
 * Shows eight value rows of CVTImg_Sub_Component_to_CValueTextImgSettings in a 240 by 240 panel
 * with a fetch button below them, and passes settings and events between those rows and the object
 * from WhiteBoard.GetInstance(). The image, color and font setters copy their value to all eight
 * rows, while Text1 to Text8 and Value1 to Value8 each reach one row by index. A button press asks
 * WB.COM for data, and a DataUpdated event from any row is passed on through WB.COM. Bulk values
 * come in through UpdateValues, which moves to the GUI thread first. Most setters and both
 * handlers catch exceptions and report them through WB.NotifyAboutError, usually with a message
 * box as well.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueTextImgSettings : Panel
    {
        /*****************************************************
 * 
 * Bilderna till knappen maste finnas i samma katalog som *.exe filen
 * är pa
 * 
 ******************************************************/
        private string cLeftImageStr;
        /// <summary>
        /// Holds the last right image name that passed the file check and is null until one does;
        /// cLeftImageStr above works the same way for the left image.
        /// </summary>
        private string cRightImageStr;
        /// <summary>
        /// Stored by NedtrycktID; UpdateBtn_Click sends a data request only while this is below
        /// 155.
        /// </summary>
        private byte cNedtrycktID;
        /// <summary>
        /// The eight rows at indexes 0 to 7; Text1..Text8 and Value1..Value8 map to indexes 0..7 in
        /// order, and every loop over this array counts to exactly eight.
        /// </summary>
        private CVTImg_Sub_Component_to_CValueTextImgSettings[] VTimg = new CVTImg_Sub_Component_to_CValueTextImgSettings[8];
        /// <summary>
        /// Shared object used for error reports, file checks, the watchdog and the COM link; it is
        /// fetched once, when the field is initialized.
        /// </summary>
        WhiteBoard WB = WhiteBoard.GetInstance();
        
        /// <summary>
        /// Konstruktorn
        /// </summary>
        public CValueTextImgSettings()
            : base()
        {
            try
            {
                for (int i = 0; i < 8; i++)
                {
                    this.Width = 240;
                    this.Height = 240;
                    VTimg[i] = new CVTImg_Sub_Component_to_CValueTextImgSettings();
                    this.Controls.Add(VTimg[i]);
                    VTimg[i].Parent = this;

                    // Rows are stacked at Top = i * 25, so row 0 starts at 0 and row 7 spans 175
                    // to 200; the 40-pixel button at Top 200 then fills the rest of the 240-pixel
                    // panel exactly.
                    VTimg[i].Top = i * 25;
                    VTimg[i].Left = 0;
                    VTimg[i].Width = 240;
                    VTimg[i].Height = 25;
                    // Each row starts at value 0 until Value1..Value8 or UpdateValues sets it.
                    VTimg[i].BitValue = 0;
                }
                Button btnUpdate = new Button();
                btnUpdate.Width = 240;
                btnUpdate.Height = 40;
                btnUpdate.Top = 200;
                btnUpdate.Left = 0;
                btnUpdate.Text = "Hämta värden";
                this.Controls.Add(btnUpdate);
                btnUpdate.Parent = this;
                btnUpdate.Click += new EventHandler(UpdateBtn_Click);
                // Row events are wired only after all rows and the button exist, and every row's
                // DataUpdated goes to the same handler.
                for (int i = 0; i < 8; i++)
                {
                    VTimg[i].DataUpdated += new ChangedEventHandler(CValueTextImgSettings_DataUpdated);
                }
            }
            catch (Exception ex)
            {
                // The failure is reported but not rethrown, so the panel is still created even if
                // setup stopped partway.
                WB.NotifyAboutError("VTS.Constructor", ex.Message); 
                MessageBox.Show("VTS.Constructor", ex.Message);
            }
        }

        /// <summary>
        /// Knapptryckningshandelse som sker nar anvandaren vill fa fram aktuell information
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateBtn_Click(object sender, EventArgs e)
        {
            try 
            {
                // The watchdog is refreshed on every click, whether or not a request is sent.
                WB.updateWatchdog();

                // NedtrycktID is promoted to int before the addition, so the byte cannot wrap
                // around: 154 + 100 = 254 passes, while 155 + 100 = 255 does not, so requests go
                // out only for values 0 to 154.
                if (NedtrycktID + 100 < 255)
                {
                    // The panel itself is passed as sender of the request.
                    WB.COM.OnAskForValueTextSettingData(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTS.UpdateBtn_Click", ex.Message); 
                MessageBox.Show("VTS.UpdateBtn_Click", ex.Message);
            }

        }

        /// <summary>
        /// Runs when any of the eight rows raises DataUpdated; the row that fired is dropped and
        /// the panel is passed to WB.COM as sender, so the arguments do not show which row changed.
        /// </summary>
        void CValueTextImgSettings_DataUpdated(object sender, EventArgs e)
        {
            try
            {
                WB.COM.OnValueTextSettingUpdated(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTS.CValueTextImgSettings_DataUpdated", ex.Message); 
                MessageBox.Show("VTS.CValueTextImgSettings_DataUpdated", ex.Message);
            }

        }

        /// <summary>
        /// Get/Set: Filnamnet med text strangarna
        /// </summary>
        public string LeftImageStr
        {
            set
            {
                try
                {
                    // The file is looked up in the folder of the first module of the executing
                    // assembly, joined with a backslash; for example, an assembly in C:\App with
                    // the value left.png checks C:\App\left.png.
                    string executingDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    // Only an existing file is stored and pushed to all eight rows; otherwise the
                    // previous name is kept and a message box is shown.
                    if (WB.FileExists(executingDir + "\\" + value))
                    {
                        cLeftImageStr = value;
                        for (int i = 0; i < 8; i++)
                        {
                            VTimg[i].LeftImageStr = value;

                        }
                    }
                    else
                    {
                        MessageBox.Show("Can not find the image: " + value);
                    }
                    

                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CValueTextImgSettings.LeftImageStr", ex.Message); 
                    MessageBox.Show("VTS.LeftImageStr", ex.Message);
                }
                
            }
            get
            {
                // Returns the last name that was accepted, which may not be the last value
                // assigned.
                return cLeftImageStr;
            }
        }
        /// <summary>
        /// Get/Set: Filnamnet med text strangarna
        /// </summary>
        public string RightImageStr
        {
            set
            {
                try
                {
                    // Uses the same path rule and the same accept-or-keep behaviour as
                    // LeftImageStr.
                    string executingDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if (WB.FileExists(executingDir + "\\" + value))
                    {
                        cRightImageStr = value;
                        for (int i = 0; i < 8; i++)
                        {
                            VTimg[i].RightImageStr = value;

                        }

                    }
                    else
                    {
                        MessageBox.Show("Can not find the image: " + value);
                    }
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CValueTextImgSettings.RightImageStr", ex.Message); 
                    MessageBox.Show("VTS.RightImageStr", ex.Message);
                }
            }
            get
            {
                return cRightImageStr;
            }
        }
        /// <summary>
        /// Override: BackColor
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                try
                {
                    // The panel color is set first, then copied to each row so the rows match the
                    // panel, and then a repaint is requested.
                    base.BackColor = value;
                    for (int i = 0; i < 8; i++)
                    {
                        VTimg[i].BackColor = value;
                    }
                    // Invalidate only marks the panel for repaint; painting happens later on the
                    // message loop.
                    base.Invalidate();
                }
                catch (Exception ex) 
                {
                    WB.NotifyAboutError("VTS.BackColor", ex.Message); 
                    MessageBox.Show("VTS.BackColor",ex.Message); 
                }
            }
        }
        /// <summary>
        /// Override: ForeColor
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                try
                {
                    // The foreground color is copied to all rows in the same way as BackColor.
                    base.ForeColor = value;
                    for (int i = 0; i < 8; i++)
                    {
                        VTimg[i].ForeColor = value;
                    }
                    base.Invalidate(); 
                }
                catch (Exception ex )
                {
                    WB.NotifyAboutError("VTS.ForeColor", ex.Message); 
                    MessageBox.Show("VTS.ForeColor", ex.Message);
                }
            }
        }
        /// <summary>
        /// Get/Set: Font
        /// </summary>
        public Font FontSettings
        {
            set
            {
                try
                {
                    // The font goes only to the rows and the panel's own Font is left as it was,
                    // so the getter below returns base.Font rather than the value last set here.
                    for (int i = 0; i < 8; i++)
                    {
                        VTimg[i].FontSettings = value; 
                    }
                    base.Invalidate();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTS.Font", ex.Message); 
                    MessageBox.Show("VTS.Font", ex.Message);
                }
            }
            get
            {
                return base.Font;
            }
        }

        /// <summary>
        /// Get/Set: Texten i gui komponenten
        /// </summary>
        public string Text1
        {
            get
            {
                // Text1 to Text8 read and write the Text1 of rows 0 to 7; these accessors have no
                // exception handling, unlike the value setters.
                return VTimg[0].Text1;
            }
            set
            {
                VTimg[0].Text1 = value;
            }

        }
        /// <summary>
        /// Get/Set: Texten i gui komponenten
        /// </summary>
        public string Text2
        {
            get
            {
                return VTimg[1].Text1;
            }
            set
            {
                VTimg[1].Text1 = value;
            }

        }
        /// <summary>
        /// Get/Set: Texten i gui komponenten
        /// </summary>
        public string Text3
        {
            get
            {
                return VTimg[2].Text1;
            }
            set
            {
                VTimg[2].Text1 = value;
            }

        }
        /// <summary>
        /// Get/Set: Texten i gui komponenten
        /// </summary>
        public string Text4
        {
            get
            {
                return VTimg[3].Text1;
            }
            set
            {
                VTimg[3].Text1 = value;
            }

        }
        /// <summary>
        /// Get/Set: Texten i gui komponenten
        /// </summary>
        public string Text5
        {
            get
            {
                return VTimg[4].Text1;
            }
            set
            {
                VTimg[4].Text1 = value;
            }

        }
        /// <summary>
        /// Get/Set: Texten i gui komponenten
        /// </summary>
        public string Text6
        {
            get
            {
                return VTimg[5].Text1;
            }
            set
            {
                VTimg[5].Text1 = value;
            }

        }
        /// <summary>
        /// Get/Set: Texten i gui komponenten
        /// </summary>
        public string Text7
        {
            get
            {
                return VTimg[6].Text1;
            }
            set
            {
                VTimg[6].Text1 = value;
            }

        }
        /// <summary>
        /// Get/Set: Texten i gui komponenten
        /// </summary>
        public string Text8
        {
            get
            {
                return VTimg[7].Text1;
            }
            set
            {
                VTimg[7].Text1 = value;
            }

        }

        /// <summary>
        /// Get/Set: Värdet 
        /// </summary>
        public sbyte Value1
        {
            get
            {
                // Value1 to Value8 address rows 0 to 7; each setter stores the value and then
                // calls Update() on that one row only.
                return VTimg[0].BitValue;
            }
            set
            {
                try
                {
                    VTimg[0].BitValue = value;
                    VTimg[0].Update();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTS.Value1", ex.Message); 
                    MessageBox.Show("VTS.Value1",ex.Message);
                }
            }
        }
        /// <summary>
        /// Get/Set: Värdet 
        /// </summary>
        public sbyte Value2
        {
            get
            {
                return VTimg[1].BitValue;
            }
            set
            {
                try
                {
                    VTimg[1].BitValue = value;
                    VTimg[1].Update();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTS.Value2", ex.Message); 
                    MessageBox.Show("VTS.Value2",ex.Message);
                }
            }
        }
        /// <summary>
        /// Get/Set: Värdet 
        /// </summary>
        public sbyte Value3
        {
            get
            {
                return VTimg[2].BitValue;
            }
            set
            {
                try
                {
                    VTimg[2].BitValue = value;
                    VTimg[2].Update();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTS.Value3", ex.Message); 
                    MessageBox.Show("VTS.Value3", ex.Message);
                }
            }
        }
        /// <summary>
        /// Get/Set: Värdet 
        /// </summary>
        public sbyte Value4
        {
            get
            {
                return VTimg[3].BitValue;
            }
            set
            {
                try
                {
                    VTimg[3].BitValue = value;
                    VTimg[3].Update();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTS.Value4", ex.Message); 
                    MessageBox.Show("VTS.Value4", ex.Message);
                }
            }
        }
        /// <summary>
        /// Get/Set: Värdet 
        /// </summary>
        public sbyte Value5
        {
            get
            {
                return VTimg[4].BitValue;
            }
            set
            {
                try
                {
                    VTimg[4].BitValue = value;
                    VTimg[4].Update();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTS.Value5", ex.Message); 
                    MessageBox.Show("VTS.Value5", ex.Message);
                }
            }
        }
        /// <summary>
        /// Get/Set: Värdet 
        /// </summary>
        public sbyte Value6
        {
            get
            {
                return VTimg[5].BitValue;
            }
            set
            {
                try
                {
                    VTimg[5].BitValue = value;
                    VTimg[5].Update();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTS.Value6", ex.Message); 
                    MessageBox.Show("VTS.Value6", ex.Message);
                }
            }
        }
        /// <summary>
        /// Get/Set: Värdet 
        /// </summary>
        public sbyte Value7
        {
            get
            {
                return VTimg[6].BitValue;
            }
            set
            {
                try
                {
                    VTimg[6].BitValue = value;
                    VTimg[6].Update();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTS.Value7", ex.Message); 
                    MessageBox.Show("VTS.Value7", ex.Message);
                }
            }
        }
        /// <summary>
        /// Get/Set: Värdet 
        /// </summary>
        public sbyte Value8
        {
            get
            {
                return VTimg[7].BitValue;
            }
            set
            {
                try
                {
                    // Index 7 is the last row, matching the eighth parameter of UpdateValues.
                    VTimg[7].BitValue = value;
                    VTimg[7].Update();
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTS.Value8", ex.Message); 
                    MessageBox.Show("VTS.Value8", ex.Message);
                }
            }
        }

        /// <summary>
        /// Delegat for UpdateValues
        /// </summary>
        private delegate void UpdateValuesDelegate(SByte p1, SByte p2, SByte p3, SByte p4, SByte p5, SByte p6, SByte p7, SByte p8);

        /// <summary>
        /// Uppdaterar alla atta varden, via GUI-traden vid behov
        /// </summary>
        public void UpdateValues(SByte p1, SByte p2, SByte p3, SByte p4, SByte p5, SByte p6, SByte p7, SByte p8)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // When called from a thread other than the one that owns the control, the same
                    // arguments are posted to the GUI thread with BeginInvoke and this call
                    // returns at once; the posted call enters this method again, and there
                    // InvokeRequired is false.
                    this.BeginInvoke(new UpdateValuesDelegate(UpdateValues), new object[] { p1, p2, p3, p4, p5, p6, p7, p8 });
                }
                else
                {
                    // Throws unless the current thread is named Main; the catch below then reports
                    // the error and no row is changed.
                    EnsureMainGuiThread();

                    // The eight rows are written in order, p1..p8 to indexes 0..7; unlike the
                    // ValueN setters, no Update() call follows each write.
                    VTimg[0].BitValue = p1;
                    VTimg[1].BitValue = p2;
                    VTimg[2].BitValue = p3;
                    VTimg[3].BitValue = p4;
                    VTimg[4].BitValue = p5;
                    VTimg[5].BitValue = p6;
                    VTimg[6].BitValue = p7;
                    VTimg[7].BitValue = p8;
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VTS.UpdateValues", ex.Message);
                MessageBox.Show("VTS.UpdateValues", ex.Message);
            }            
        }

        /// <summary>
        /// NedtrycktID
        /// </summary>
        public byte NedtrycktID
        {
            get
            {
                return cNedtrycktID;
            }
            set
            {
                try
                {
                    // Any byte from 0 to 255 is accepted here; the limit for sending requests is
                    // applied only in UpdateBtn_Click.
                    cNedtrycktID = value;
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VTS.NedtrycktID", ex.Message); 
                }
            }
        }



        
        /// <summary>
        /// EnsureMainGuiThread
        /// </summary>
        private void EnsureMainGuiThread()
        {
            // The check compares the thread's Name, so it passes only on a thread explicitly named
            // Main; an unnamed thread has a null Name and fails it.
            if (Thread.CurrentThread.Name != "Main")
            {
                throw new InvalidOperationException("This code must execute on the main GUI thread");
            }
        }



    }
}
