/*
 * Shows a byte from the WhiteBoard input data as a needle drawn over a background picture. The
 * InDataChanged event calls WB_InChanged directly, and the Online event reaches it through
 * COM_Online. WB_InChanged reads the byte for ID and Port and assigns it to BitValue when it
 * differs from the stored value. The BitValue setter does all the drawing: it clones background 1,
 * or background 2 when the alarm rule matches, draws a line from Origo_X and Origo_Y at an angle
 * mapped from the value, and shows the result in a docked PictureBox. Most configuration setters
 * redraw and then force a reread, so the order in which they are set does not matter.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using IpaqHelper;

namespace JalnoNia
{
	/// <summary>
	/// Summary description for Gauge control
	/// </summary>
	public class Cgauge:Panel
	{
		WhiteBoard WB;

		#region Variables

		// Controls


		PictureBox OnScreenBackground;
		/// <summary>
		/// The composed frame now shown. This control owns it and disposes it on the next BitValue
		/// assignment, before a fresh clone replaces it.
		/// </summary>
		Image OffScreenBackground;

		private PictureBox c_background1;
		private PictureBox c_background2;
		string c_background1_str;
		string c_background2_str;

		/// <summary>
		/// These fields choose the second background. LarmID and LarmPort must both be nonzero to
		/// enable the rule, but the value compared with LarmValue is the gauge's own BitValue.
		/// </summary>
		Byte c_LarmID;
		Byte c_LarmPort;
		ETriggVal c_TriggVal;
		Byte c_LarmValue;

		PictureBox c_needle;
		Byte c_ID;
		Byte c_Port;
		string c_needle_str;
		
		int c_Origo_X;
		int c_Origo_Y;

		bool c_medurs;
		int c_minvinkel;
		int c_maxvinkel;
		
		/// <summary>
		/// The input range BitMin to BitMax is spread across the angle span from MinVinkel to
		/// MaxVinkel.
		/// </summary>
		byte c_BitMin;
		byte c_BitMax;
		byte c_BitValue;

		int c_needle_length;
		/// <summary>
		/// The constructor overwrites this initial 2 with 3 before the first pen is made.
		/// </summary>
		int c_needle_thickness=2;
		Color c_needle_color;
		Pen myPen;
		#endregion

		#region konstruktor och destruktor
		/// <summary>
		/// Construktor
		/// </summary>
		public Cgauge()
		{
			try
			{
				// If any setup step throws, the steps after it are skipped, but the TouchPad
				// registration after the try still runs.
				WB=WhiteBoard.GetInstance();
				WB.COM.InDataChanged+=new EventInDataChanged(WB_InChanged);
				WB.COM.Online+=new EventOnline(COM_Online);

				// Create one pictureBox to display onScreen background and paint the needle on it
				OnScreenBackground=new PictureBox();
				this.Controls.Add(OnScreenBackground);
				OnScreenBackground.Dock=DockStyle.Fill;
				OnScreenBackground.SizeMode=PictureBoxSizeMode.StretchImage;
			
				c_needle_color=Color.Black;
				c_needle_thickness=3;
					
				myPen=new Pen(c_needle_color,c_needle_thickness);
			}
			catch(Exception ex)
			{
				WB.NotifyAboutError("Gauge.Gauge",ex.Message);
			}
			TouchPad.RegisterControls(this);
		}

		private void COM_Online(object sender, EventArgs e)
		{
			// The Online event forces a fresh read through WB_InChanged with all 25 flags set.
			bool[] All=new bool[25];
			for(byte i=0;i<25;i++)All[i]=true;
			WB_InChanged(All);
		}
		#endregion

		#region Properties

		public string Background_Img1
		{
			get
			{
				return c_background1_str;
			}
			set
			{
				try
				{
					string AppPath=Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if(WB.FileExists(AppPath +"\\"+value))
					{
						if(c_background1==null)c_background1=new PictureBox();
						if(c_background1.Image!=null)c_background1.Dispose();
						c_background1_str=value;
						c_background1.Image=new Bitmap(AppPath +"\\" + value);
						// Reassigning the stored value redraws the gauge with the new background
						// without waiting for new input.
						BitValue=BitValue;
					}
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.Background_Img1",ex.Message);
				}
			}
		}

		public string Background_Img2
		{
			get
			{
				return c_background2_str;
			}
			set
			{
				try
				{
					string AppPath=Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if(WB.FileExists(AppPath +"\\"+value))
					{
						if(c_background2==null)c_background2=new PictureBox();
						if(c_background2.Image!=null)c_background2.Dispose();
						c_background2_str=value;
						c_background2.Image=new Bitmap(AppPath +"\\" + value);
						BitValue=BitValue;
					}
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.Background_Img2",ex.Message);
				}
			}
		}

		public Byte LarmID
		{
			get
			{
				return c_LarmID;
			}
			set
			{
				try
				{
					// As in the other configuration setters, the gauge is first redrawn with the
					// stored value and the live byte is then read again; that read redraws a
					// second time only if the byte differs.
					c_LarmID=value;
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.LarmID",ex.Message);
				}
			}
		}

		public Byte LarmPort
		{
			get
			{
				return c_LarmPort;
			}
			set
			{
				try
				{
					c_LarmPort=value;
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.LarmPort",ex.Message);
				}
			}
		}

		public Byte LarmValue
		{
			get
			{
				return c_LarmValue;
			}
			set
			{
				try
				{
					c_LarmValue=value;
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.LarmValue",ex.Message);
				}
			}
		}

		public ETriggVal TriggVal
		{
			get
			{
				return c_TriggVal;
			}
			set
			{
				try
				{
					c_TriggVal=value;
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.TriggVal",ex.Message);
				}
			}
		}

		public string Needle_Img
		{
			get
			{
				return c_needle_str;
			}
			set
			{
				try
				{
					string AppPath=Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if(WB.FileExists(AppPath+"\\"+value))
					{
						if(c_needle==null)c_needle=new PictureBox();
						if(c_needle.Image!=null)c_needle.Dispose();
						c_needle_str=value;
						// The image is loaded, but the setter does not redraw; BitValue draws the
						// needle as a line with myPen.
						c_needle.Image=new Bitmap(AppPath +"\\"+ value);
					}
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.Needle_Img",ex.Message);
				}
			}
		}

		public Byte ID
		{
			get
			{
				return c_ID;
			}
			set
			{
				try
				{
					c_ID=value;
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.ID",ex.Message);
				}
			}
		}

		public Byte Port
		{
			get
			{
				return c_Port;
			}
			set
			{
				try
				{
					c_Port=value;
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.Port",ex.Message);
				}
			}
		}
	
		/// <summary>
		/// Origo_X, Origo_Y and RotationMedurs only store their values; they take effect on the
		/// next BitValue assignment.
		/// </summary>
		public int Origo_X
		{
			get
			{
				return c_Origo_X;
			}
			set
			{
				c_Origo_X=value;
			}
		}

		public int Origo_Y
		{
			get
			{
				return c_Origo_Y;
			}
			set
			{
				c_Origo_Y=value;
			}
		}

		public bool RotationMedurs
		{
			get
			{
				return c_medurs;
			}
			set
			{
				c_medurs=value;
			}
		}

		public int MinVinkel
		{
			get
			{
				return c_minvinkel;
			}
			set
			{
				try
				{
					c_minvinkel=value;
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.MinVinkel",ex.Message);
				}
			}
		}

		public int MaxVinkel
		{
			get
			{
				return c_maxvinkel;
			}
			set
			{
				try
				{
					c_maxvinkel=value;
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.MaxVinkel",ex.Message);
				}
			}
		}

		public Byte BitMin
		{
			get
			{
				return c_BitMin;
			}
			set
			{
				try
				{
					c_BitMin=value;
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.BitMin",ex.Message);
				}
			}
		}


		public Byte BitMax
		{
			get
			{
				return c_BitMax;
			}
			set
			{
				try
				{
					c_BitMax=value;
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.BitMax",ex.Message);
				}
			}
		}

		public int NeedleThickness
		{
			get
			{
				return c_needle_thickness;
			}
			set
			{
				try
				{
					c_needle_thickness=value;
					// The old pen is disposed and a new one is built from both the current colour
					// and the current thickness, so the two setters keep them in step.
					if(myPen!=null)myPen.Dispose();
					myPen=new Pen(c_needle_color,NeedleThickness);
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.NeedleThickness",ex.Message);
				}
			}
		}


		public int NeedleLength
		{
			get
			{
				return c_needle_length;
			}
			set
			{
				try
				{
					c_needle_length=value;
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.NeedleLength",ex.Message);
				}
			}
		}

		public Color NeedleColor
		{
			get
			{
				return c_needle_color;
			}
			set
			{
				try
				{
					c_needle_color=value;
					if(myPen!=null)myPen.Dispose();
					myPen=new Pen(c_needle_color,NeedleThickness);
					BitValue=BitValue;
					bool[] All=new bool[25];
					for(int i=0;i<25;i++)All[i]=true;
					WB_InChanged(All);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.NeedleColor",ex.Message);
				}
			}
		}
		#endregion
		#region Write-only property

		public Byte BitValue
		{
			set
			{
				// The setter has two separate try blocks. The first picks the background and
				// computes Varde, the signed number of degrees per input step; the second draws.
				// An error in the first is reported, and the second still runs with whatever was
				// set.
				float Varde=0;
				try
				{
					c_BitValue=value;
					// The previous composed frame is freed before a new clone replaces it. If
					// the chosen background is not loaded it stays null and the method returns
					// early.
					if(OffScreenBackground!=null){OnScreenBackground.Image=null;OffScreenBackground.Dispose();OffScreenBackground=null;}
					

					// Each case uses background 2 only when LarmID and LarmPort are both nonzero
					// and the comparison holds; for example, GREATER_THEN with LarmValue 200
					// switches at 201. Otherwise background 1 is used. A TriggVal outside the four
					// cases leaves OffScreenBackground null, so nothing is drawn.
					switch(c_TriggVal)
					{
						case ETriggVal.EQUALS:
							if(LarmID>0 && LarmPort>0)
							{
								if(c_BitValue==c_LarmValue)
								{
									// If background 2 is not loaded when the rule matches,
									// OffScreenBackground stays null and nothing is drawn.
									if(c_background2!=null)OffScreenBackground=(Image)c_background2.Image.Clone();
								}
								else if(c_background1!=null)OffScreenBackground=(Image)c_background1.Image.Clone();
							}
							else if(c_background1!=null)OffScreenBackground=(Image)c_background1.Image.Clone();
							else{}
							break;
						case ETriggVal.GREATER_THEN:
							if(LarmID>0 && LarmPort>0)
							{
								if(c_BitValue>c_LarmValue)
								{
									if(c_background2!=null)OffScreenBackground=(Image)c_background2.Image.Clone();
								}
								else if(c_background1!=null)OffScreenBackground=(Image)c_background1.Image.Clone();
							}
							else if(c_background1!=null)OffScreenBackground=(Image)c_background1.Image.Clone();
							else{}
							break;
						case ETriggVal.LESS_THEN:
							if(LarmID>0 && LarmPort>0)
							{
								if(c_BitValue<c_LarmValue)
								{
									if(c_background2!=null)OffScreenBackground=(Image)c_background2.Image.Clone();
								}
								else if(c_background1!=null)OffScreenBackground=(Image)c_background1.Image.Clone();
							}
							else if(c_background1!=null)OffScreenBackground=(Image)c_background1.Image.Clone();
							else{}
							break;
						case ETriggVal.NOT_EQUAL_TO:
							if(LarmID>0 && LarmPort>0)
							{
								if(c_BitValue!=c_LarmValue)
								{
									if(c_background2!=null)OffScreenBackground=(Image)c_background2.Image.Clone();
								}
								else if(c_background1!=null)OffScreenBackground=(Image)c_background1.Image.Clone();
							}
							else if(c_background1!=null)OffScreenBackground=(Image)c_background1.Image.Clone();	
							break;

					}

	
					// Clockwise, with MinVinkel above MaxVinkel, the span is their difference;
					// otherwise the span wraps through 360. For example, MinVinkel 90, MaxVinkel
					// 270 and BitMin 0, BitMax 180 give (360-270+90)/180 = 1 degree per step.
					// Equal angles match neither test and leave Varde 0, so the needle stays at
					// its start. When BitMax equals BitMin, the whole span is used undivided.
					if(RotationMedurs)
					{
						if(MinVinkel>MaxVinkel)if(BitMax-BitMin==0)   Varde=MinVinkel - MaxVinkel;   else   Varde=(float)(MinVinkel - MaxVinkel)/(float)(BitMax-BitMin);
						if(MaxVinkel>MinVinkel)if(BitMax-BitMin==0)	Varde=360-MaxVinkel+MinVinkel; else  Varde=(float)(360-MaxVinkel+MinVinkel)/(float)(c_BitMax-c_BitMin);
					}
					else
					{
						// The anticlockwise branch gives a negative result. With MinVinkel above
						// MaxVinkel it wraps as 360-MinVinkel+MaxVinkel, so MinVinkel 270,
						// MaxVinkel 90 over 0 to 180 give -1 degree per step.
						if(MaxVinkel>MinVinkel)if(BitMax-BitMin==0)	Varde=-1*(MinVinkel - MaxVinkel); else  Varde=-1*(float)(MaxVinkel - MinVinkel)/(float)(c_BitMax-c_BitMin);
						if(MinVinkel>MaxVinkel)if(BitMax-BitMin==0)	Varde=-1*(360-c_minvinkel+MaxVinkel);else  Varde=-1*(float)(360-c_minvinkel+c_maxvinkel)/(float)(c_BitMax-c_BitMin);
					}

				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.BitValue A",ex.Message);
				}

				try
				{
					Graphics g;
					if(OffScreenBackground!=null)
						g=Graphics.FromImage(OffScreenBackground);
					else return;
				
					double Vinkel=0;
					// Inputs above BitMax are held at the full span and inputs below BitMin at
					// zero, which keeps the needle inside its range; the degrees are then
					// converted to radians.
					if (BitValue>BitMax) Vinkel = Math.PI*(Varde*(BitMax-BitMin))/180;
					else if (BitValue<BitMin) Vinkel = 0;
					else if (BitValue>=BitMin && BitValue<=BitMax)Vinkel = Math.PI*(Varde*(c_BitValue-BitMin))/180;
					
					// Both directions subtract MinVinkel, so the needle starts at -MinVinkel.
					// Screen y grows downward, so a growing angle turns clockwise on screen.
					if(RotationMedurs)Vinkel-= Math.PI*(c_minvinkel)/180;
					else Vinkel-= Math.PI*(c_minvinkel)/180;

					// For example, Varde 1, BitMin 0, input 45 and MinVinkel 90 give -45 degrees.
					// With NeedleLength 100 and origin (50,120), the line ends at (121,49), since
					// Convert.ToInt32 rounds each product to the nearest pixel.
					g.DrawLine(myPen,c_Origo_X,c_Origo_Y,c_Origo_X +Convert.ToInt32(Math.Cos(Vinkel)*NeedleLength),c_Origo_Y+Convert.ToInt32(Math.Sin(Vinkel)* NeedleLength));
					OnScreenBackground.Image=OffScreenBackground;

				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("Gauge.BitValue B",ex.Message);
				}
			}
			get
			{
				return c_BitValue;
			}
		}

		#endregion

		#region indata changed  


		/// <summary>
		/// Event used to receive updates when bytes got from microcontroller.
		/// Reads the byte for this control's ID and Port and updates the gauge.
		/// </summary>
		/// <param name="nyIndataID">Boolean array 25 bytes long true = update</param>
		private void WB_InChanged(bool[] nyIndataID)
		{
			try
			{
				WB.updateWatchdog();
				StopWatch sw=new StopWatch("Gauge");
				sw.Start();
				Byte temp=WB.getInData(ID,Port);
				// Comparing first avoids redrawing when the byte has not changed; setters that
				// need a redraw regardless call BitValue=BitValue themselves.
				if(temp!=BitValue)
					BitValue=temp;
				sw.Stop();
				sw=null;
			}
			catch(Exception ex)
			{
				WB.NotifyAboutError("Gauge.WB_indataChanged",ex.Message);
			}		
		}
		#endregion
		#region roterade bitmap

		/// <summary>
		/// Copies bmp pixel by pixel into a new bitmap turned by i_Degree and leaves the source
		/// unchanged. At 90 and 270 the width and height swap, and any degree other than 0, 90, 180
		/// or 270 is treated as 180. A nonzero i_Mirror adds a flip. On error the problem is
		/// reported and the partly filled or null result is returned.
		/// </summary>
		public Bitmap Bitmap_Rotate(int i_Degree, int i_Mirror, Bitmap bmp) 
		{
			Bitmap bmp_rotated=null;
			try
			{
				switch(i_Degree) 
				{
					case 0:
						break;
					case 90:
						break;
					case 180:
						break;
					case 270:
						break;
					default:
						i_Degree=180;
						break;
				}
				if(i_Degree==90 || i_Degree==270)bmp_rotated=new Bitmap(bmp.Height, bmp.Width);
				if(i_Degree==0 || i_Degree==180)bmp_rotated=new Bitmap(bmp.Width, bmp.Height);

				for(int x=0; x<bmp.Width; x++) 
					for(int y=0; y<bmp.Height; y++) 
					{
						// At 0 the copy is straight, or flipped left to right when mirrored.
						if(i_Degree==0)
							if(i_Mirror==0)
							{
								bmp_rotated.SetPixel(x, y, bmp.GetPixel(x, y));
							}
							else
							{
								bmp_rotated.SetPixel(bmp_rotated.Width-1-x, y, bmp.GetPixel(x, y));
							}

						// At 90, pixel (x,y) goes to (Height-1-y, x), which turns the picture
						// clockwise. In a bitmap 3 wide and 2 high, the top-left pixel lands at
						// (1,0) of the 2-wide result. Mirroring also flips the result top to
						// bottom.
						if(i_Degree==90){
							if(i_Mirror==0)
							{
								bmp_rotated.SetPixel(bmp_rotated.Width-1-y, x, bmp.GetPixel(x, y));
							}
							else
							{
								bmp_rotated.SetPixel(bmp_rotated.Width-1-y, bmp_rotated.Height-1-x, bmp.GetPixel(x, y));
							}
						}
						// At 180 both axes are reversed. When mirrored, only the rows are
						// reversed, which flips the picture top to bottom.
						if(i_Degree==180)
							if(i_Mirror==0)
								bmp_rotated.SetPixel(bmp_rotated.Width-1-x, bmp_rotated.Height-1-y, bmp.GetPixel(x, y));
							else
								bmp_rotated.SetPixel(x, bmp_rotated.Height-1-y, bmp.GetPixel(x, y));

						// At 270, pixel (x,y) goes to (y, Width-1-x), which turns the picture
						// anticlockwise. When mirrored, it goes to (y,x), which swaps the axes
						// across the main diagonal.
						if(i_Degree==270)
							if(i_Mirror==0)
							{
								bmp_rotated.SetPixel(y, bmp_rotated.Height-1-x, bmp.GetPixel(x, y));
							}
							else
							{
								bmp_rotated.SetPixel(y, x, bmp.GetPixel(x, y));
							}
					} // for
				return bmp_rotated;
			}
			catch(Exception ex)
			{
				WB.NotifyAboutError("Gauge.Rotate",ex.Message);
				return bmp_rotated;
			}
		} // Bitmap_Rotate
		#endregion
	}
}
