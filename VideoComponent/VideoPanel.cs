/*
 * A user control that previews a DirectX.Capture video device inside itself and lets the user pick
 * the device and toggle the preview from a context menu. The constructor lists input devices
 * through Filters, builds the menu with a "None" entry at position 0 followed by one entry per
 * device, and then selects a device through DeviceNumber. Selecting a device, by menu click or by
 * TryToSetVideoDevice, disposes any existing Capture and builds a new one; ShowVideoM_Click then
 * points its preview at this control. Clicking the control toggles fullscreen docking, and errors
 * go to WhiteBoard.NotifyAboutError instead of being thrown.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JalnoNia;
using DirectX.Capture;

namespace JalnoNia.VideoComponent
{
    public class VideoPanel : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        
        #region private support members        
        
        private DirectX.Capture.Capture capture = null;
		private DirectX.Capture.Filters filters= null;
		/// <summary>
		/// Holds the menu index of the selected entry, not an index into VideoInputDevices: 0 is
		/// "None", and menu index n maps to device n - 1.
		/// </summary>
		private int devicenr;
        private bool fullscreen =false;
        private WhiteBoard WB;
        #endregion

        #region private GUI members
        private System.Windows.Forms.ContextMenuStrip Menu;
        private System.Windows.Forms.ToolStripMenuItem VideoDeviceM;
        private System.Windows.Forms.ToolStripMenuItem ShowVideoM;

        #endregion

        #region Code for Managing the application
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
				// The field is cleared so that later null checks in this class see that no capture
				// exists.
				if(this.capture != null)
				{
					this.capture.Dispose();
					this.capture = null;
				}
			}
			base.Dispose( disposing );
		}


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.Menu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.VideoDeviceM = new System.Windows.Forms.ToolStripMenuItem();
            this.ShowVideoM = new System.Windows.Forms.ToolStripMenuItem();
            this.Menu.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.DarkOliveGreen;
            this.panel1.ContextMenuStrip = this.Menu;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(245, 176);
            this.panel1.TabIndex = 0;
            this.panel1.Click += new System.EventHandler(this.VideoPanel_Click);
            // 
            // Menu
            // 
            this.Menu.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.VideoDeviceM,
            this.ShowVideoM});
            this.Menu.Name = "contextMenuStrip1";
            this.Menu.Size = new System.Drawing.Size(205, 52);
            // 
            // VideoDeviceM
            // 
            this.VideoDeviceM.Name = "VideoDeviceM";
            this.VideoDeviceM.Size = new System.Drawing.Size(204, 24);
            this.VideoDeviceM.Text = "Videoenheter";
            this.VideoDeviceM.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            // 
            // ShowVideoM
            // 
            this.ShowVideoM.Name = "ShowVideoM";
            this.ShowVideoM.Size = new System.Drawing.Size(204, 24);
            this.ShowVideoM.Text = "Visa video";
            this.ShowVideoM.Click += new System.EventHandler(this.ShowVideoM_Click);
            // 
            // VideoPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.Menu;
            this.Controls.Add(this.panel1);
            this.Name = "VideoPanel";
            this.Size = new System.Drawing.Size(245, 176);
            this.Click += new System.EventHandler(this.VideoPanel_Click);
            this.Menu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        public int DeviceNumber
        {
            get
            {
                return this.devicenr;
            }
            // Setting does not assign devicenr directly: TryToSetVideoDevice selects the menu
            // entry, which stores the index, and then also toggles the preview.
            set
            {
                try
                {
                    this.TryToSetVideoDevice(value);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("VideoPanel.DeviceNumber", ex.Message);
                }
            }
        }
        #endregion

        #region Constructor & Destructor           
        public VideoPanel(int defaultDevice)
		{            
            WB = WhiteBoard.GetInstance();
			try
			{
                filters = new Filters();
                InitializeComponent();
                // The menu must be filled before DeviceNumber is set, because selection looks up
                // the menu entry by index; no capture exists at this point, so "None" is the
                // checked entry.
                updateMenu();

                DeviceNumber = defaultDevice;
			}
			catch (Exception ex)
			{

                WB.NotifyAboutError("VideoPanel.VideoPanel", ex.Message);
			}
            TouchPad.RegisterControls(this);
		}
		
        ~VideoPanel()
		{
			// Stop the Capture if necessary
			if(this.capture != null)
				this.capture.Stop();
		}

        #endregion

        #region Support Methods
        private void updateMenu()
		{
			try
			{
                if (this.capture != null)
                {
                    this.capture.PreviewWindow = null;
                }
				DirectX.Capture.Filter dev;
				DirectX.Capture.Filter device=null;
				// First get a Filter to the video device
				if(this.capture != null)
					device = this.capture.VideoDevice;
				
				// The list is rebuilt from scratch on each call; device entries start unchecked,
				// and only "None" can be checked here.
				VideoDeviceM.DropDownItems.Clear();
				ToolStripMenuItem item = new ToolStripMenuItem();
				item.Text = "None";
				item.Checked = (device == null);
				item.Click += new EventHandler(this.VideoDeviceM_Click) ;
				VideoDeviceM.DropDownItems.Add(item);
				for(int i = 0; i < this.filters.VideoInputDevices.Count; i++)
				{
					dev = this.filters.VideoInputDevices[i];
					item = new ToolStripMenuItem();
					item.Text = dev.Name;
					item.Click += new EventHandler(this.VideoDeviceM_Click) ;
					item.Checked = false;
					VideoDeviceM.DropDownItems.Add(item);
				}
				// With zero input devices the submenu is disabled, which leaves only the preview
				// toggle usable.
				VideoDeviceM.Enabled = (this.filters.VideoInputDevices.Count > 0);
			}
			catch (Exception ex)
			{
                WB.NotifyAboutError("VideoPanel.updateMenu", ex.Message);
			}
		}

        #endregion

        #region GUI Events
        private void VideoDeviceM_Click(object sender, EventArgs e)
		{
            try
            {
                // A newly built capture is not tied to a preview, so the toggle is cleared to
                // match.
                this.ShowVideoM.Checked = false;
                DirectX.Capture.Filter videoDevice = null;
                DirectX.Capture.Filter audioDevice = null;
                // First get a Filter to the video and audio devices
                if (this.capture != null)
                {
                    // Hold onto the selected devices
                    videoDevice = this.capture.VideoDevice;
                    // The audio device is carried over into the new capture, while the old video
                    // device is overwritten below by the menu choice.
                    audioDevice = this.capture.AudioDevice;

                    // Dispose of the capture object
                    this.capture.Dispose();
                    this.capture = null;
                }

                ToolStripMenuItem item = sender as ToolStripMenuItem;

                int videoDeviceIndex = -1;
                // Entries are matched by Text, so two devices with the same name are both checked,
                // and the last one sets devicenr and videoDeviceIndex.
                for (int i = 0; i <= VideoDeviceM.DropDownItems.Count - 1; i++)
                {
                    if (VideoDeviceM.DropDownItems[i].Text == item.Text)
                    {
                        videoDeviceIndex = i;
                        (VideoDeviceM.DropDownItems[i] as ToolStripMenuItem).Checked = true;
                        this.devicenr = i;
                    }
                    else
                        (VideoDeviceM.DropDownItems[i] as ToolStripMenuItem).Checked = false;
                }

                // The menu includes a "None" at position 0, so we need to use -1
                if (videoDeviceIndex > 0 && videoDeviceIndex <= this.filters.VideoInputDevices.Count)
                    videoDevice = this.filters.VideoInputDevices[videoDeviceIndex - 1];
                else
                    videoDevice = null;

                // Choosing "None" with no kept audio device leaves capture null, which
                // ShowVideoM_Click reports with a message box; if an audio device was kept, a
                // capture without video is still built.
                if (videoDevice != null || audioDevice != null)
                    this.capture = new DirectX.Capture.Capture(videoDevice, audioDevice);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VideoPanel.VideoDeviceM_Click", ex.Message);
            }
		}
	
		private void ShowVideoM_Click(object sender, EventArgs e)
		{
			try
			{
                // A null PreviewWindow means the preview is hidden, so the click shows it in this
                // control; otherwise the click hides it.
                if (capture == null)
                    MessageBox.Show("Ingen videoenhet är vald.\nVar god att välja en ur listan 'Videoenheter'.", "Ingen videoenhet");
                else if (capture.PreviewWindow == null)
                {
                    // Enable the preview
                    this.capture.PreviewWindow = this;
                    this.ShowVideoM.Checked = true;
                    // The handler is detached before it is attached, so repeated toggles keep a
                    // single full-view handler.
                    capture.PreviewWindow.Click -= new EventHandler(this.VideoPanel_Click);
                    capture.PreviewWindow.Click += new EventHandler(this.VideoPanel_Click);
                
                }
                else
                {
                    this.capture.PreviewWindow = null;
                    this.ShowVideoM.Checked = false;
                }
			}
			catch (Exception ex)
			{
                WB.NotifyAboutError("VideoPanel.ShowVideoM_Click", ex.Message);
			}
		}

        public void TryToSetVideoDevice(int deviceNr)
        {
            try
            {
                // An index past the end of the menu throws in the indexer and is reported by the
                // catch below; the second call toggles the preview, so it shows video only if the
                // new capture starts without one.
                this.VideoDeviceM_Click(VideoDeviceM.DropDownItems[deviceNr], EventArgs.Empty);
                this.ShowVideoM_Click(this.ShowVideoM, EventArgs.Empty);
            }
            catch (Exception ex)
            {

                WB.NotifyAboutError("VideoPanel.TryToSetVideoDevice", ex.Message);
            }
        }

        private void VideoPanel_Click(object sender, System.EventArgs e)
        {
            try
            {

                // Switches between filling the parent and undocked; the control is brought to the
                // front only when entering fullscreen, so that it covers sibling controls.
                if (fullscreen)
                {
                    fullscreen = false;
                    this.Dock = DockStyle.None;
                    // Mono puts back the bounds without moving the native window; a new handle is made at them.
                    this.RecreateHandle();
                }
                else
                {
                    fullscreen = true;
                    this.Dock = DockStyle.Fill;
                    this.BringToFront();
                }

            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("VideoPanel.VideoPanel_Click", ex.Message);
            }
        }

        #endregion
    }
}
