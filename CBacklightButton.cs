/*
 * A picture button that, on a press while unlocked, sets the display backlight to
 * BacklightPercent, swaps in a framed copy of its image and starts a sound; on release it restores
 * the plain image and stops the sound. Brightness goes first through the CIpaqHelper object, then
 * through the PWM exports, and through the adsxtern driver only if a PWM call throws. When Locked
 * is true a press opens a LockedForm instead. Most errors go to WB.NotifyAboutError rather than
 * being thrown; driver errors show message boxes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using IpaqHelper;


namespace JalnoNia
{
	/// <summary>
	/// Summary description for CBacklightButton control
	/// </summary>
	public class CBacklightButton:PictureBox
	{
		private const string FILE_NAME = @"\Windows\hwandsw.wav";

		string cName;
		bool cLocked;
		string cImg;
		string cSoundFile;
		byte cBacklightPercent;


		/// <summary>
		/// Bild1 is the image as loaded and Bild1_Marked its copy with a blue frame, shown while
		/// pressed; both are rebuilt by the Img setter.
		/// </summary>
		private Bitmap Bild1;
		private Bitmap Bild1_Marked;
		string AppPath;

		bool knapp_nedtryckt;
		WhiteBoard WB;

		#region DLL-imports
		[DllImport("utilities.dll")]
		static extern bool PWMSetDutyCycle(uint index, ref uint dutyCycle);
		[DllImport("utilities.dll")]
		static extern bool PWMSetPeriod(uint index, ref uint period);
		#endregion
		#region DLL-imports for slot1
		[DllImport("adsxtern.dll",EntryPoint="adsXOpenDriver")]
		private static extern short adsXOpenDriver();

		[DllImport("adsxtern.dll",EntryPoint="adsXCloseDriver")]
		private static extern short adsXCloseDriver();

		[DllImport("adsxtern.dll",EntryPoint="adsXRead")]
		private static extern short adsXRead(ref T_ADSXTERN_DATA pData);

		[DllImport("adsxtern.dll",EntryPoint="adsXWrite")]
		private static extern short adsXWrite(ref T_ADSXTERN_DATA pData);
		#endregion
		#region DLL-imports for setting mouse position on WinCE
		[DllImport("coredll.dll", SetLastError=true)]
		static extern bool SetCursorPos(int X, int Y);
		#endregion

		#region construktor och destructor
		/// <summary>
		/// RegisterControls sits after the try, so the control is registered with TouchPad even
		/// when setup throws; an error is reported only if WB was already obtained.
		/// </summary>
		public CBacklightButton()
		{
			try
			{
				WB=WhiteBoard.GetInstance();
				Locked=false;
				AppPath=Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
				SizeMode=PictureBoxSizeMode.StretchImage;
				cName="";
				Enabled=true;
				cBacklightPercent=100;
			}
			catch(Exception ex)
			{
				if(WB!=null)
				WB.NotifyAboutError("BacklightButton ",ex.Message);
			}
			TouchPad.RegisterControls(this);
		}
		#endregion

		#region properties
		public bool Locked
		{
			get
			{
				return cLocked;
			}
			set
			{
				cLocked=value;
			}
		}
		public string BtnName
		{
			get
			{
				return cName;
			}
			set
			{
				cName=value;
			}
		}

		public string Img
		{
			get
			{
				return cImg;
			}
			set
			{
				try
				{
					// The name is taken relative to the assembly's folder. When the file is
					// missing, a message box is shown and the previous images stay in place.
					if(WB.FileExists(AppPath+"\\"+value))
					{
						cImg=value;
						Bild1=new Bitmap(AppPath +"\\"+ value);
						this.Image=(Image)Bild1;
						// The frame is drawn on a clone so that Bild1 itself stays unmarked.
						Bild1_Marked=(Bitmap)Bild1.Clone();
						Pen p=new Pen(Color.Blue,8);
						Graphics g=Graphics.FromImage(Bild1_Marked);
						g.DrawRectangle(p,0,0,Bild1_Marked.Width,Bild1_Marked.Height);
					}
					else MessageBox.Show("Can not find image: "+value);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Button.Img",ex.Message);
				}
			}
		}
		public string SoundFile
		{
			get
			{
				return cSoundFile;
			}
			set
			{
				try
				{
					// A missing file stores an empty string, so a later press passes only the
					// folder path to PlaySound.
					if(WB.FileExists(AppPath+"\\"+value))
						cSoundFile=value;
					else cSoundFile="";
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("BacklightButton.SoundFile",ex.Message);
				}
			}
		}

		/// <summary>
		/// [0...100]
		/// </summary>
		public byte BacklightPercent
		{
			get
			{
				return cBacklightPercent;
			}
			set
			{
				cBacklightPercent=value;
			}
		}
		#endregion

		#region OnMouseDown,OnMouseUp
		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				WB.updateWatchdog();
				if(!Locked)
				{
					#region Turn backlight on
					
					try
					{
						CIpaqHelper ipaqHelper = new CIpaqHelper();
						// Integer division turns the percentage into the helper's level: 100 gives
						// 20 and 47 gives 9. Exceptions from the helper are ignored so that the
						// PWM path below still runs.
						ipaqHelper.setOnBatteryBrightnessLevel(BacklightPercent/5);
						ipaqHelper.setOnPowerBrightnessLevel(BacklightPercent/5);
					} 
					catch(Exception)
					{}
					// Is this a Slot1-Device?
					uint dutyCycle=(uint)BacklightPercent;
					// With a period of 100 the duty cycle equals the percentage, for example 60
					// out of 100, on index 1.
					uint period=100;
					try
					{
						PWMSetPeriod(1,ref period);
						PWMSetDutyCycle(1, ref dutyCycle);
					}
					catch(Exception)
					{
						// Reached only when a PWM call throws, for example when utilities.dll or
						// its export cannot be loaded. A false return value does not lead here.
						short romstat=0;
						try
						{
							romstat=adsXOpenDriver();
							if(romstat!=0)MessageBox.Show("Backlight OpenDriver error: " + romstat);
						}
						catch{
							MessageBox.Show("Exception, Backlight OpenDriver error, returns " +romstat);
						}
						romstat=0;
						try
						{
							T_ADSXTERN_DATA rompData=new T_ADSXTERN_DATA();

							rompData.ulCmdCode=11;//0x0B;
							rompData.btLength=1;
							rompData.byte1=BacklightPercent;

							romstat=adsXWrite(ref rompData);
							// The driver opened above is closed after the write, whether or not
							// it failed.
							if(romstat!=0)
							{
								MessageBox.Show("Backlight Write error "+romstat);
							}
							adsXCloseDriver();
						}
						catch{
							MessageBox.Show("Exception, Backlight Write error, returns " +romstat);
						}
					}

					knapp_nedtryckt = true;
					// The marked image goes in only while Bild1 itself is shown, so any other
					// image assigned to the control is left alone.
					if(Image==Bild1)Image=(Image)Bild1_Marked;
					this.Refresh();

					WB.PlaySound(AppPath+"\\"+cSoundFile, FILE_NAME);
					#endregion
				}
				else
				{
					#region locked!!
					// Each locked press creates a new LockedForm and stores it in WB.lockedForm,
					// replacing the previous reference.
					WB.lockedForm = new LockedForm();
					WB.lockedForm.Show();
					WB.lockedForm.BringToFront();
					#endregion
				}
				WB.updateWatchdog();
				// Sleep(0) gives up the rest of the thread's time slice so that other ready
				// threads can run.
				Thread.Sleep(0);
			}
			catch(Exception ex)
			{
				WB.NotifyAboutError("BacklightButton.OnMouseDown",ex.Message);
			}

		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			MouseUpFunction();
			Thread.Sleep(0);
		}

		/// <summary>
		/// Shared by OnMouseUp and releaseAllControlOnLeave. The backlight level set on the press
		/// is left unchanged; only the sound and the image are reset.
		/// </summary>
		private void MouseUpFunction()
		{
			try																						
			{
				WB.updateWatchdog();
				knapp_nedtryckt = false;
				WB.StopSound();
				if(Image==Bild1_Marked)Image=(Image)Bild1;
				this.Refresh();

				WB.updateWatchdog();
			}
			catch(Exception ex)
			{
				WB.NotifyAboutError("BacklightButton.OnMouseUp",ex.Message);
			}
		}


		/// <summary>
		/// Lets outside code put the button into its released state without a mouse-up event.
		/// </summary>
		public void releaseAllControlOnLeave()
		{
			MouseUpFunction();
		}
		#endregion
	}
}
