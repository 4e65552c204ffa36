/*
 * Acts as a picture button that sets WB.Victron to the state in ButtonType and shows whether that
 * state is the current one. Img and Img2 load bitmaps from the application directory, each with a
 * copy framed in blue as its pressed look. A press while unlocked sets the state, flags the button
 * as pressed and plays the sound. The VictronDataChanged handler picks Bild2 on a matching state
 * and Bild1 otherwise, using the framed copy while pressed. Release, or releaseAllControlOnLeave,
 * clears the flag, stops the sound and swaps framed images back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

using JalnoNia;

namespace JalnoNia
{
	public class CVictronButtons : PictureBox
	{
		/// <summary>
		/// Fixed path passed to WB.PlaySound on every press, together with the chosen sound file.
		/// </summary>
		private const string FILE_NAME = @"\Windows\hwandsw.wav";
		private string cName = "";
		private E_VictronState cButtonType;
		private bool cLocked;
		private string cImg;
		private string cImg2;
		private string cSoundFile;
		
		private Bitmap Bild1;
		private Bitmap Bild2;
		private Bitmap Bild1_Marked;
		private Bitmap Bild2_Marked;
		private string AppPath;

		/// <summary>
		/// True between press and release; selects the blue-framed bitmaps.
		/// </summary>
		private bool knapp_nedtryckt = false; 
		private WhiteBoard WB;

		public CVictronButtons()
		{
			try
			{
				WB = WhiteBoard.GetInstance();
				this.Locked = false;
				AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

				// Subscribed in the constructor so the image follows every Victron state change.
				WB.Victron.VictronDataChanged += new EventVictronDataChanged(Victron_VictronDataChanged);
				this.SizeMode = PictureBoxSizeMode.StretchImage;
				cName = "";
				cImg2 = "";
				this.Enabled = true;
			}
			catch(Exception e)
			{
				if(WB != null)
					WB.NotifyAboutError("CVictronButtons.CVictronButtons", e.Message);
			}
			TouchPad.RegisterControls(this);
		}



		#region Event
		
		private void Victron_VictronDataChanged()
		{			
			
			// A state equal to ButtonType shows Bild2, otherwise Bild1; if Img2 was never loaded,
			// a match leaves no image.
			if (WB.Victron.getState () == this.ButtonType )
			{
				if (knapp_nedtryckt) this.Image = Bild2_Marked;
				else this.Image=Bild2;
			}
			else
			{
				if (knapp_nedtryckt) this.Image = Bild1_Marked;
				else this.Image=Bild1;
			}
		}
		#endregion

		#region Properties

		public bool Locked
		{
			get{return cLocked;}
			set{cLocked = value;}
		}
		public string BtnName
		{
			get{return cName;}
			set{cName = value;}
		}
		public string Img
		{
			get{return cImg;}
			set{
                try
                {
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        cImg = value;
                        this.Bild1 = new Bitmap(AppPath + "\\" + value);
                        
                        this.Image = this.Bild1;     // Foto ändrar sig om det är på..
                        // The framed copy is a clone with an 8-pixel blue rectangle drawn on it;
                        // the frame is what shows a press.
                        Bild1_Marked = (Bitmap)Bild1.Clone();
                        Pen p = new Pen(Color.Blue, 8);
                        Graphics g = Graphics.FromImage(Bild1_Marked);
                        g.DrawRectangle(p, 0, 0, Bild1_Marked.Width,Bild1_Marked.Height);
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }

			catch(Exception e)
                {
                    WB.NotifyAboutError("E_VictronState.Img", e.Message);
                }
            }
        }// Default bild
		
        public string Img2
		{
			get{return cImg2;}
			set{
                try
                {
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        cImg2 = value;
                        // Unlike Img, this does not change the displayed image; it appears on the
                        // next state change.
                        Bild2 = new Bitmap(AppPath + "\\" + value);
                              
                        Bild2_Marked = (Bitmap)Bild2.Clone();
                        Pen p = new Pen(Color.Blue, 8);
                        Graphics g = Graphics.FromImage(Bild2_Marked);
                        g.DrawRectangle(p, 0, 0, Bild2_Marked.Width,Bild2_Marked.Height);
                    }
                    else
                        MessageBox.Show("Can not find the image: " + value);
                }
				catch(Exception e)
                {
                    WB.NotifyAboutError("CVictronButtons.Img2", e.Message);
                }
            }
        }		// Bild vid behov

		public E_VictronState ButtonType
		{
			get{return cButtonType;}
			set
            {
                try
                {
                    cButtonType = value;
                }
				catch(Exception e)
                {
                    WB.NotifyAboutError("CVictronButtons.ButtonType", e.Message);
                }
            }
		}

		public string SoundFile
		{
			get{return cSoundFile;}
			set
            {
                try
                {
                    // A missing file clears the sound instead of keeping the previous one.
                    if (WB.FileExists(AppPath + "\\" + value))
                        cSoundFile = value;
                    else
                        cSoundFile = "";
                }
				catch(Exception e)
                {
                    WB.NotifyAboutError("CVictronButtons.SoundFile", e.Message);
                }
            }
		}
		#endregion

		#region Functions
		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{					
                // Without a Victron the press does nothing, not even the lock check.
                if (WB.Victron == null)
                    return;
				if (this.Locked == false)
				{
					WB.Victron.setState(this.ButtonType);			
					knapp_nedtryckt = true;				
					WB.PlaySound(AppPath + "\\" + this.cSoundFile, FILE_NAME);
				}
				else
				{
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
					WB.lockedForm.BringToFront();
				}

				// Yields the rest of the thread's time slice.
				System.Threading.Thread.Sleep(0);
			}
			catch(Exception e2)
			{
				WB.NotifyAboutError("CVictronButtons.OnMouseDown", e2.Message);
			}
		}

		
		


		protected override void OnMouseUp(MouseEventArgs e)
		{
			MouseUpFunction();			
			System.Threading.Thread.Sleep(0);
		}

		private void MouseUpFunction()
		{
			try
			{
				knapp_nedtryckt = false;
				WB.StopSound();	
				// Reference comparisons: only a framed bitmap is swapped back, so any other image
				// stays as it is.
				if (this.Image == this.Bild1_Marked)
					this.Image = this.Bild1;
				if (this.Image == Bild2_Marked)
					this.Image = Bild2;

				this.Refresh();
				WB.updateWatchdog();
			}
			catch(Exception e2)
			{
				WB.NotifyAboutError("CVictronButtons.OnMouseUp", e2.Message);
			}
		}


        /// <summary>
        /// Ends a press from outside, with the same reset of flag, sound and image as a MouseUp.
        /// </summary>
        public void releaseAllControlOnLeave() { MouseUpFunction(); }
		#endregion
	}
}
