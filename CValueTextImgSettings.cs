/*
 * Builds a 240 by 240 panel holding eight stacked sub-component rows, 25 pixels tall each, at tops
 * 0 to 175, and a 40-pixel button at top 200. Colour, font and image-file settings go to all eight
 * rows. Text1–Text8 and Value1–Value8 each map to the row at index N−1. UpdateValues writes all
 * eight values at once and re-posts itself to the control's thread when it is called from another
 * thread. The button click, and a DataUpdated event from any row, both end in calls on WB.COM that
 * pass this panel as sender.
 */
namespace JalnoNia
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Threading;
	using System.Drawing;
	using System.Windows.Forms;

	public class CValueTextImgSettings : Panel
	{  
		private string cLeftImageStr;
		private string cRightImageStr;
		private byte cNedtrycktID;
		/// <summary>
		/// Fixed at eight rows; every loop and every Text/Value property indexes it 0 to 7, so
		/// changing the count means changing all of them.
		/// </summary>
		private CVTImg_Sub_Component_to_CValueTextImgSettings[] VTimg = new CVTImg_Sub_Component_to_CValueTextImgSettings[8];
		/// <summary>
		/// Fetched once from WhiteBoard.GetInstance when the panel is created.
		/// </summary>
		private WhiteBoard WB = WhiteBoard.GetInstance();

		public CValueTextImgSettings() 
		{ 
			try
			{
				// Row i sits at Top = i*25, so rows 0 to 7 cover pixels 0 to 199 and end exactly
				// where the button starts at 200.
				for (int i=0;i<8;i++) 
				{
					this.Width = 240; this.Height = 240; 
					VTimg[i] = new CVTImg_Sub_Component_to_CValueTextImgSettings();  
					this.Controls.Add(VTimg[i]); VTimg[i].Parent = this;                        
					VTimg[i].Top = i*25; VTimg[i].Left = 0;   
					VTimg[i].Width = 240; VTimg[i].Height = 25; VTimg[i].BitValue = 0;                                                     
				}

				Button UpdateBtn = new Button();
				UpdateBtn.Width = 240; UpdateBtn.Height = 40; UpdateBtn.Top = 200; UpdateBtn.Left = 0;
				UpdateBtn.Text = "Hämta värden";
				this.Controls.Add(UpdateBtn); UpdateBtn.Parent = this;
				UpdateBtn.Click += new EventHandler(UpdateBtn_Click);

				// All eight rows share one handler, and it does not look at which row raised the
				// event.
				for (int i=0;i<8;i++) VTimg[i].DataUpdated +=new ChangedEventHandler(CValueTextImgSettings_DataUpdated);
			} 
			catch (Exception ex) 
			{WB.NotifyAboutError("VTS.Constructor", ex.Message);MessageBox.Show("VTS.Constructor", ex.Message);}
		}

		private void UpdateBtn_Click(Object sender, EventArgs e) 
		{
			try 
			{
				WB.updateWatchdog();
				// NedtrycktID is promoted to int before the addition, so the request is sent only
				// for IDs 0 to 154: 154+100 = 254 passes and 155+100 = 255 does not. The watchdog
				// is refreshed on every click, whether or not the request is sent.
				if (NedtrycktID+100<255) WB.COM.OnAskForValueTextSettingData(this,EventArgs.Empty);
			}
			catch (Exception ex) 
			{WB.NotifyAboutError("VTS.UpdateBtn_Click", ex.Message);MessageBox.Show("VTS.UpdateBtn_Click", ex.Message);}
		}

		private void CValueTextImgSettings_DataUpdated(Object sender, EventArgs e)
		{
			try 
			{
				WB.COM.OnValueTextSettingUpdated(this, EventArgs.Empty);				
			}
			catch (Exception ex) 
			{WB.NotifyAboutError("VTS.CValueTextImgSettings_DataUpdated", ex.Message);MessageBox.Show("VTS.CValueTextImgSettings_DataUpdated", ex.Message);}
		}

		public string LeftImageStr 
		{
			get {return cLeftImageStr;}
			set
			{
				try
				{
					// The image name is resolved against the directory of the executing assembly's
					// first module and joined with a backslash. If the file is missing, the stored
					// name and all eight rows keep their previous image, and only a message box
					// appears.
					string exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if (WB.FileExists(exePath + "\\" + value)) 
					{
						cLeftImageStr = value;
						for (int i=0;i<8;i++) VTimg[i].LeftImageStr = value;
					} 
					else MessageBox.Show("Can not find the image: " + value);                    
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("CValueTextImgSettings.LeftImageStr", ex.Message);MessageBox.Show("VTS.LeftImageStr", ex.Message);}
			}
		}

		public string RightImageStr 
		{
			get {return cRightImageStr;}
			set
			{
				try
				{
					// Same check as LeftImageStr: the name is stored and pushed to the rows only
					// when the file exists beside the executable.
					string exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if (WB.FileExists(exePath + "\\" + value)) 
					{
						cRightImageStr = value;
						for (int i = 0; i < 8; i++) VTimg[i].RightImageStr = value;
					} 
					else MessageBox.Show("Can not find the image: " + value);                    
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("CValueTextImgSettings.RightImageStr", ex.Message);MessageBox.Show("VTS.RightImageStr", ex.Message);}
			}				
		}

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
					// Forward the new BackColor to the base implementation. 
					// This will cause the control to redraw.
					base.BackColor = value;
					// Every row gets the same colour, so the rows and the panel background stay
					// matched.
					for (int i=0;i<8;i++) VTimg[i].BackColor = value;
					this.Invalidate();
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("VTS.BackColor", ex.Message);MessageBox.Show("VTS.BackColor", ex.Message);}
			}
		}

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
					// Forward the new ForeColor to the base implementation. 
					// This will cause the control to redraw.
					base.ForeColor = value;
					for (int i=0;i<8;i++) VTimg[i].ForeColor = value;
					this.Invalidate();
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("VTS.ForeColor", ex.Message);MessageBox.Show("VTS.ForeColor", ex.Message);}
			}
		}

		public Font FontSettings
		{
			get {return this.Font;}
			set
			{
				try 
				{
					// Only the rows receive the font; the getter returns the panel's own Font.
					for (int i=0; i<8; i++) VTimg[i].FontSettings= value;
					this.Invalidate();
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("VTS.Font", ex.Message);MessageBox.Show("VTS.Font", ex.Message);}
			}
		}

		/// <summary>
		/// TextN reads and writes Text1 of row N−1; for example, Text3 goes to VTimg[2].
		/// </summary>
		public string Text1
		{
			get {return VTimg[0].Text1;}
			set {VTimg[0].Text1=value;}
		}

		public string Text2
		{
			get {return VTimg[1].Text1;}
			set {VTimg[1].Text1=value;}
		}

		public string Text3
		{
			get {return VTimg[2].Text1;}
			set {VTimg[2].Text1=value;}
		}

		public string Text4
		{
			get {return VTimg[3].Text1;}
			set {VTimg[3].Text1=value;}
		}

		public string Text5
		{
			get {return VTimg[4].Text1;}
			set {VTimg[4].Text1=value;}
		}

		public string Text6
		{
			get {return VTimg[5].Text1;}
			set {VTimg[5].Text1=value;}
		}

		public string Text7
		{
			get {return VTimg[6].Text1;}
			set {VTimg[6].Text1=value;}
		}

		public string Text8
		{
			get {return VTimg[7].Text1;}
			set {VTimg[7].Text1=value;}
		}
		
		/// <summary>
		/// ValueN stores into BitValue of row N−1 and then calls Update on that row, so the row
		/// repaints at once instead of on the next paint cycle.
		/// </summary>
		public sbyte Value1
		{
			get {return VTimg[0].BitValue;}
			set 
			{
				try 
				{
					VTimg[0].BitValue = value;VTimg[0].Update();
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("VTS.Value1", ex.Message);MessageBox.Show("VTS.Value1", ex.Message);}
			}
		}

		public sbyte Value2
		{
			get {return VTimg[1].BitValue;}
			set 
			{
				try 
				{
					VTimg[1].BitValue = value;VTimg[1].Update();
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("VTS.Value2", ex.Message);MessageBox.Show("VTS.Value2", ex.Message);}
			}
		}

		public sbyte Value3
		{
			get {return VTimg[2].BitValue;}
			set 
			{
				try 
				{
					VTimg[2].BitValue = value;VTimg[2].Update();
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("VTS.Value3", ex.Message);MessageBox.Show("VTS.Value3", ex.Message);}
			}
		}

		public sbyte Value4
		{
			get {return VTimg[3].BitValue;}
			set 
			{
				try 
				{
					VTimg[3].BitValue = value;VTimg[3].Update();
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("VTS.Value4", ex.Message);MessageBox.Show("VTS.Value4", ex.Message);}
			}
		}

		public sbyte Value5
		{
			get {return VTimg[4].BitValue;}
			set 
			{
				try 
				{
					VTimg[4].BitValue = value;VTimg[4].Update();
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("VTS.Value5", ex.Message);MessageBox.Show("VTS.Value5", ex.Message);}
			}
		}

		public sbyte Value6
		{
			get {return VTimg[5].BitValue;}
			set 
			{
				try 
				{
					VTimg[5].BitValue = value;VTimg[5].Update();
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("VTS.Value6", ex.Message);MessageBox.Show("VTS.Value6", ex.Message);}
			}
		}

		public sbyte Value7
		{
			get {return VTimg[6].BitValue;}
			set 
			{
				try 
				{
					VTimg[6].BitValue = value;VTimg[6].Update();
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("VTS.Value7", ex.Message);MessageBox.Show("VTS.Value7", ex.Message);}
			}
		}
		
		public sbyte Value8
		{
			get {return VTimg[7].BitValue;}
			set 
			{
				try 
				{
					VTimg[7].BitValue = value;VTimg[7].Update();
				}
				catch (Exception ex) 
				{WB.NotifyAboutError("VTS.Value8", ex.Message);MessageBox.Show("VTS.Value8", ex.Message);}
			}
		}

		private delegate void UpdateValuesDelegate(sbyte p1, sbyte p2, sbyte p3, sbyte p4, sbyte p5, sbyte p6, sbyte p7, sbyte p8);
		/// <summary>
		/// When called from a thread other than the one that created the panel, it queues itself
		/// through BeginInvoke and returns before the values are applied. On the owning thread,
		/// that thread must be named "Main"; otherwise EnsureMainGuiThread throws, the catch
		/// reports it, and no row changes.
		/// </summary>
		public void UpdateValues(sbyte p1, sbyte p2, sbyte p3, sbyte p4, sbyte p5, sbyte p6, sbyte p7, sbyte p8) 
		{
			try 
			{
				if(this.InvokeRequired) this.BeginInvoke(new UpdateValuesDelegate(UpdateValues), new object[]{p1, p2, p3, p4, p5, p6, p7, p8});
				else 
				{
					EnsureMainGuiThread();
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
			{WB.NotifyAboutError("VTS.NedtrycktID", ex.Message);MessageBox.Show("VTS.UpdateValues", ex.Message);}
		}

		/// <summary>
		/// Plain byte store with no range check; here its only use is the 0 to 154 test in
		/// UpdateBtn_Click.
		/// </summary>
		public byte NedtrycktID
		{
			get {return cNedtrycktID;}
			set 
			{try {cNedtrycktID = value;}
			catch (Exception ex) 
			{WB.NotifyAboutError("VTS.NedtrycktID", ex.Message);}
			}
		}
		/// <summary>
		/// Checks by thread name only: an unnamed thread has a null Name, which is not "Main", so
		/// it throws.
		/// </summary>
		private void EnsureMainGuiThread()
		{
			if (Thread.CurrentThread.Name != "Main")
				throw new InvalidOperationException(
					"This code must execute on the main GUI thread");
		}
	}
}
