/*
 * Borderless, maximized startup form that hides the mouse cursor while it is shown. A 500 ms timer
 * grows a row of dots in label3. label4 shows a fixed version text until setStatus replaces it.
 * KillMe has the EventHandler signature, so it can be attached to an event that closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
	/// <summary>
	/// Splash screen shown while the program loads.
	/// </summary>
	public class Splash : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox pictureBox1;

		private WhiteBoard WB;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose( disposing );

		}


		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Splash));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer();
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Font = new System.Drawing.Font("Tahoma", 18F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))));
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(640, 64);
			this.label1.Text = "Program Loading";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label2
			// 
			this.label2.Dock = System.Windows.Forms.DockStyle.Top;
			this.label2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(0, 64);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(640, 57);
			this.label2.Text = "Loading:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// label3
			// 
			this.label3.Dock = System.Windows.Forms.DockStyle.Top;
			this.label3.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
			this.label3.Location = new System.Drawing.Point(0, 121);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(640, 52);
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 500;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// label4
			// 
			this.label4.Dock = System.Windows.Forms.DockStyle.Top;
			this.label4.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
			this.label4.Location = new System.Drawing.Point(0, 173);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(640, 52);
			this.label4.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(200, 416);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(240, 61);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.Visible = false;
			// 
			// Splash
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.ControlBox = false;
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MinimizeBox = false;
			this.Name = "Splash";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);

		}

		#region Constructor
		public Splash()
		{
            System.Windows.Forms.Cursor.Hide();
			InitializeComponent();
			WB = WhiteBoard.GetInstance();
			// ------ Read File and create objects ---------
			
		    string path = System.IO.Path.GetDirectoryName( System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName );
			this.label4.Text="version: 1.2.0.18";

			// ---------------------------------------------

			try
			{
				{
						// The logo is read from the executable's folder; if it is missing or
						// loading throws, the exception is swallowed and the picture stays hidden.
						if(WB.FileExists(path+"\\logotypesplash.bmp") )
						{
                            this.pictureBox1.Image = new Bitmap(path + "\\logotypesplash.bmp");
							this.pictureBox1.Visible = true;
						}
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion

		public void KillMe(object o,System.EventArgs e)
		{
			this.Close();
		}

		public void setStatus(string status)
		{
			if(this.label4 != null)
			{
			this.label4.Text = status;
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// The row of dots restarts when it gets too long: at 31 dots it is cleared and then
			// one dot is added, so it cycles from 1 to 31.
			if( this.label3.Text.Length > 30 )
			{
				this.label3.Text = "";
			}
			this.label3.Text = this.label3.Text + ".";

		}
		

	}
}
