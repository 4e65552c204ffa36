/*
 * Draws a needle gauge on a WinForms panel from one byte read from the WhiteBoard data pool.
 * Incoming-data and online events from WB.COM call WB_InChanged, which reads the byte at ID and
 * Port and assigns it to BitValue only when it differs. The BitValue setter clones one of two
 * background images, choosing the second when an alarm comparison holds, draws the needle line
 * onto the clone and swaps it into the docked picture box. Most configuration setters first
 * reassign BitValue to itself to force a redraw, then simulate a change of all 25 inputs so the
 * live value is read again. Bitmap_Rotate is a separate pixel-copy helper for quarter-turn
 * rotation and mirroring.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using DirectX.Capture;

namespace JalnoNia
{
	/// <summary>
	/// Members that can fail catch their exceptions and pass them to WB.NotifyAboutError with a
	/// member-specific tag rather than throwing to the caller.
	/// </summary>
	public class Cgauge : Panel
	{
		#region Globala Variabler
		/// <summary>
		/// Shared data pool instance, used here for input reads, file checks, the watchdog and
		/// error reporting.
		/// </summary>
		WhiteBoard WB;                        // Whiteboard referens
		/// <summary>
		/// Docked, stretched picture box that displays the finished frame; its Image is the frame
		/// drawn last.
		/// </summary>
		PictureBox OnScreenBackground;
		/// <summary>
		/// Frame being built by BitValue: a clone of the chosen background with the needle drawn on
		/// it, which then becomes OnScreenBackground.Image.
		/// </summary>
		Image      OffScreenBackground;
		/// <summary>
		/// Normal background, chosen when the alarm is not configured or its comparison is false.
		/// </summary>
		PictureBox c_background1;             // Picturebox för bakgrundsbilden
		/// <summary>
		/// Alarm background, chosen when LarmID and LarmPort are both nonzero and the TriggVal
		/// comparison of BitValue with LarmValue holds.
		/// </summary>
		PictureBox c_background2; 
		string     c_background1_str;
		string     c_background2_str;
		/// <summary>
		/// LarmID and LarmPort act only as a switch in this class: the alarm comparison is used
		/// when both are nonzero, and neither is passed to the data pool here.
		/// </summary>
		byte	   c_LarmID;
		byte       c_LarmPort;
		/// <summary>
		/// A TriggVal matched by no case in BitValue leaves no background chosen, so nothing is
		/// drawn.
		/// </summary>
		ETriggVal  c_TriggVal;
		/// <summary>
		/// Threshold compared with the gauge's own current BitValue, not with a separately read
		/// alarm input.
		/// </summary>
		byte       c_LarmValue;
		#endregion

	
		/// <summary>
		/// Initial thickness; the constructor sets it to 3 before the first pen is made.
		/// </summary>
		private int c_needle_thickness = 2;
		#region Konstruktor
		public Cgauge() 
			: base()
		{
			try
			{
				// Every gauge instance subscribes here, so each one reacts to every data change in
				// the pool and to the link coming online.
				WB = WhiteBoard.GetInstance();  // skapa referens till Datapoolen
				WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);  // koppla till eventet
				WB.COM.Online += new EventOnline(COM_Online);
				// The picture box fills the panel and stretches each frame, so needle coordinates
				// are in image pixels, not panel pixels.
				OnScreenBackground=new System.Windows.Forms.PictureBox();
				Controls.Add(OnScreenBackground);
				OnScreenBackground.Dock = DockStyle.Fill;
				OnScreenBackground.SizeMode=System.Windows.Forms.PictureBoxSizeMode.StretchImage; 
				c_needle_color = Color.Black;
				c_needle_thickness = 3;
				// myPen must exist before the first BitValue draw; NeedleThickness and NeedleColor
				// dispose and rebuild it.
				myPen = new Pen(c_needle_color, c_needle_thickness);
			}
			catch (Exception e)
			{
				WB.NotifyAboutError("Gauge.Gauge", e.Message);
			}
		}

		private void COM_Online(object sender, EventArgs e)
		{
			// WB_InChanged reads only ID and Port whatever the flags say, so marking all 25 just
			// forces a read of the current value once the connection is up.
			bool[] nyDataId = new bool[25];
			// simulera om alla variabler har ändrats
			for(byte g=0; g<25; g++)
			{
				nyDataId[g]=true;
			}
			this.WB_InChanged(nyDataId);
		}
		#endregion

		#region Egenskaper

        public string Background_Img1
		{
			get { return c_background1_str; }
			set 
			{ 
				try
				{
					// Image paths are relative to the folder of the executing assembly's first
					// module; if WB.FileExists is false the setter does nothing and the old image
					// and name stay.
					string exePath =  Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if(WB.FileExists(exePath + "\\" + value))
					{
						if(c_background1==null)
							c_background1=new System.Windows.Forms.PictureBox(); 
						if(c_background1.Image!=null)
						{
							c_background1.Dispose();
						}
						c_background1_str = value;
						c_background1.Image=new Bitmap(exePath + "\\" + value); 
						// Self-assignment redraws so the new image appears at once, since
						// WB_InChanged skips the redraw when the value has not changed.
						this.BitValue = this.BitValue;
					}
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.Background_Img1", e.Message);
				}
			}
        }

		public string Background_Img2
		{
			get { return c_background2_str; }
			set 
			{ 
				try
				{
					string exePath =  Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if(WB.FileExists(exePath + "\\" + value))
					{
						if(c_background2==null)
							c_background2=new System.Windows.Forms.PictureBox(); 
						if(c_background2.Image!=null)
						{
							c_background2.Dispose();
						}
						c_background2_str = value;
						this.c_background2.Image=new Bitmap(exePath + "\\" + value); 
						// Redraw with the current value so the new alarm image shows if the alarm
						// condition already holds.
						this.BitValue = this.BitValue;
					}
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.Background_Img2", e.Message);
				}
			}
		}

		/// <summary>
		/// [BYTE] WhiteBoard index för larm ID ~ CAN-ID för larm
		/// </summary>
		public byte LarmID
		{
			get{ return c_LarmID; }
			set 
			{
				try
				{
					c_LarmID = value;
					// The redraw uses the value already held, so the new alarm setting takes
					// effect before any new input arrives.
					this.BitValue = this.BitValue;

					// The simulated change makes WB_InChanged read ID and Port again; it redraws a
					// second time only if the pool's byte differs from the one just drawn.
					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.LarmID", e.Message);
				}
			}
        }

		/// <summary>
		/// [BYTE] WhiteBoard index för larm Port ~ CAN-Port för larm
		/// </summary>
		public byte LarmPort
		{
			get{ return c_LarmPort; }
			set 
			{
				try
				{
					c_LarmPort = value;
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.LarmPort", e.Message);
				}
			}
        }

		/// <summary>
		/// [BYTE] Värde för trigg 
		/// </summary>
		public byte LarmValue
		{
			get{ return c_LarmValue; }
			set 
			{
				try
				{
					c_LarmValue = value;
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.LarmValue", e.Message);
				}
			}
        }

		/// <summary>
		/// Enum för trigg typ
		/// </summary>
		public ETriggVal TriggVal
		{
			get{ return c_TriggVal; }
			set 
			{
				try
				{
					c_TriggVal = value;
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.TriggVal", e.Message);
				}
			}
        }

		#endregion
		private byte  c_ID;                   // WhiteBoards egna ID-nummer
		private byte  c_Port;                 // På det önskade porten
		private string c_needle_str;
		private int   c_Origo_X;
		private int   c_Origo_Y;
		private bool  c_medurs;
		/// <summary>
		/// Start and end angles of the sweep in degrees; BitMin maps to MinVinkel.
		/// </summary>
		private int   c_minvinkel;
		private int   c_maxvinkel;
		/// <summary>
		/// Byte range mapped onto the sweep; subtraction of these is int arithmetic, so BitMin
		/// above BitMax gives a negative divisor and reverses the step.
		/// </summary>
		private byte  c_BitMin;
		private byte  c_BitMax;
		private byte  c_BitValue;
		private PictureBox c_needle;
		private int   c_needle_length;
		private Color c_needle_color;
		private Pen   myPen; 
		#region Egenskaper
		/// <summary>
		///[BYTE] WhiteBoard index för ID ~ distinkt CAN-ID
		///</summary>
		public byte ID
		{
			get{ return c_ID; }
			set 
			{ 
				try
				{              
					c_ID = value; 
					// Changing ID or Port redraws the old value first, then the simulated change
					// reads the byte at the new address.
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.ID", e.Message);
				}
			}
		}

		/// <summary>
        /// [BYTE] Visar vilken Port i id som ska visas
		/// </summary>
		public byte Port
		{
			get{ return c_Port; }
			set 
			{
				try
				{
					c_Port = value; 
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.Port", e.Message);
				}
			}
		}

		public string Needle_Img
		{
			get { return c_needle_str; }
			set 
			{ 
				try
				{
					string exePath =  Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
					if(WB.FileExists(exePath + "\\" + value))
					{
						if(c_needle==null)
							c_needle=new System.Windows.Forms.PictureBox(); 
						if(c_needle.Image!=null)
						{
							c_needle.Dispose();
						}
						c_needle_str = value;
						this.c_needle.Image=new Bitmap(exePath + "\\" + value); 
					}
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.Needle_Img", e.Message);
				}
			}
        }

		/// <summary>
		/// Needle pivot in pixels of the background image, since drawing happens before stretching;
		/// changing it does not redraw until the next BitValue assignment.
		/// </summary>
		public int Origo_X
		{
			get { return c_Origo_X; }
			set { c_Origo_X = value; }
		}

		public int Origo_Y
		{
			get { return c_Origo_Y; }
			set { c_Origo_Y = value; }
		}

		/// <summary>
		/// Selects which degrees-per-bit formula BitValue uses; setting it does not redraw on its
		/// own.
		/// </summary>
		public bool RotationMedurs
		{
			get { return c_medurs; }
			set { c_medurs = value; }
		}

		public int MinVinkel
		{
			get { return c_minvinkel; }
			set 
			{ 
				try
				{
					c_minvinkel = value;
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.MinVinkel", e.Message);
				}
			}
        }

		public int MaxVinkel
		{
			get { return c_maxvinkel; }
			set
			{ 
				try
				{
					c_maxvinkel = value;
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.MaxVinkel", e.Message);
				}
			}
		}
	
		public byte BitMin
		{
			get { return c_BitMin; }
			set
			{ 
				try
				{
					c_BitMin = value;
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.BitMin", e.Message);
				}
			}
		}
	
		public byte BitMax
		{
			get { return c_BitMax; }
			set
			{ 
				try
				{
					c_BitMax = value;
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.BitMax", e.Message);
				}
			}
		}

        public int NeedleThickness
        {
            get { return c_needle_thickness; }
            set 
            {
				try
				{
					c_needle_thickness = value;
					if(myPen!=null)
						myPen.Dispose();
					// The new pen takes the new thickness and the current colour; the old pen is
					// disposed first.
					myPen = new Pen(c_needle_color, NeedleThickness);
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.NeedleThickness", e.Message);
				}
			}
        }
		
		public int NeedleLength
		{
			get { return c_needle_length; }
			set 
			{ 
				try
				{
					c_needle_length = value;
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.NeedleLength", e.Message);
				}
			}
		}

		public Color NeedleColor
		{
			get { return c_needle_color; }
			set
			{ 
				try
				{
					c_needle_color = value;
					if(myPen!=null)
						myPen.Dispose();
					myPen = new Pen(c_needle_color, NeedleThickness);
					this.BitValue = this.BitValue;

					bool[] nyDataId = new bool[25];
					// simulera om alla variabler har ändrats
					for(byte g=0; g<25; g++)
					{
						nyDataId[g]=true;
					}
					this.WB_InChanged(nyDataId);
				}
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.NeedleColor", e.Message);
				}
			}
		}

		public byte BitValue
		{
			get { return c_BitValue; }
			set 
			{ 
				// m_sum is the needle's degrees per bit step; it stays 0, fixing the needle at
				// -MinVinkel, when MinVinkel equals MaxVinkel or the first block throws.
				float m_sum = 0;
				try
				{
						c_BitValue = value;

						// The previous frame is released on every assignment and disposed once it
						// is no longer shown. A fresh clone of the chosen background is then drawn
						// on, so the source images never get needle marks.
						if(OffScreenBackground!=null && OffScreenBackground!=OnScreenBackground.Image)
						{OffScreenBackground.Dispose();}
						OffScreenBackground = null;
				
						//Identifiera vilken bakrundsbild som ska visas.
						switch(c_TriggVal)
						{
							// With LarmValue 50 and BitValue 60, GREATER_THEN and NOT_EQUAL_TO
							// pick background2, while EQUALS and LESS_THEN pick background1.
							case ETriggVal.EQUALS:
								if(LarmID>0 && LarmPort>0)
								{
									if(c_BitValue == c_LarmValue)
									{if(c_background2!=null)
												OffScreenBackground=(Image)this.c_background2.Image.Clone();}
									else
									{if(c_background1!=null)
												OffScreenBackground=(Image)this.c_background1.Image.Clone();}
								}
								else
								{if(c_background1!=null)
											OffScreenBackground=(Image)this.c_background1.Image.Clone();}

								break;
							case ETriggVal.GREATER_THEN:
								if(LarmID>0 && LarmPort>0)
								{
									if(c_BitValue > c_LarmValue)
									{if(c_background2!=null)
												OffScreenBackground=(Image)this.c_background2.Image.Clone();}
									else
									{if(c_background1!=null)
												OffScreenBackground=(Image)this.c_background1.Image.Clone();}
								}
								else
								{if(c_background1!=null)
											OffScreenBackground=(Image)this.c_background1.Image.Clone();}
								break;
							case ETriggVal.LESS_THEN:
								if(LarmID>0 && LarmPort>0)
								{
									if(c_BitValue < c_LarmValue)
									{if(c_background2!=null)
												OffScreenBackground=(Image)this.c_background2.Image.Clone();}
									else
									{if(c_background1!=null)
												OffScreenBackground=(Image)this.c_background1.Image.Clone();}
								}
								else
								{if(c_background1!=null)
											OffScreenBackground=(Image)this.c_background1.Image.Clone();}
										break;
							case ETriggVal.NOT_EQUAL_TO:
								if(LarmID>0 && LarmPort>0)
								{
									if(c_BitValue != c_LarmValue)
									{if(c_background2!=null)
												OffScreenBackground=(Image)this.c_background2.Image.Clone();}
									else
									{if(c_background1!=null)
												OffScreenBackground=(Image)this.c_background1.Image.Clone();}
								}
								else
								{if(c_background1!=null)
											OffScreenBackground=(Image)this.c_background1.Image.Clone();}
								break;

						}

						//romera formeln beror på rotation medurs eller motsols.

						if(RotationMedurs)
						{
							// Clockwise sweep of MinVinkel-MaxVinkel degrees, e.g. Min 90, Max 0
							// over bits 0..90 gives 1 degree per bit; a zero bit range uses the
							// whole sweep as the step.
							if(MinVinkel>MaxVinkel)
							{
								if(BitMax-BitMin==0)
									m_sum= MinVinkel-MaxVinkel;
								else
									m_sum= (float) (MinVinkel - MaxVinkel)/(BitMax - BitMin);
							}
							// Clockwise sweep that wraps past 360, e.g. Min 30, Max 330 over bits
							// 0..100 gives (360-330+30)/100 = 0.6 degrees per bit.
							if(MaxVinkel>MinVinkel)
							{
								if(BitMax-BitMin==0)
									m_sum =(float)(360 - MaxVinkel + MinVinkel);
								else
									m_sum =(float)(360-MaxVinkel+MinVinkel)/(c_BitMax-c_BitMin);
							}

						}
						else
						{
							// Counter-clockwise steps are negated so the angle falls as the value
							// rises, e.g. Min 0, Max 90 over bits 0..90 gives -1 degree per bit.
							if(MaxVinkel>MinVinkel)
							{
								if(BitMax-BitMin==0)
									m_sum= -1 * (MinVinkel - MaxVinkel);
								else
									m_sum= -1 * (float)(MaxVinkel - MinVinkel)/(c_BitMax - c_BitMin);
							}
							// Counter-clockwise sweep that wraps, e.g. Min 330, Max 30 over bits
							// 0..60 gives -(360-330+30)/60 = -1 degree per bit.
							if(MinVinkel>MaxVinkel)
							{
								if(BitMax-BitMin==0)
									m_sum=  -1 * (360 - c_minvinkel + MaxVinkel);
								else
									m_sum= -1 * (float)(360-c_minvinkel+c_maxvinkel)/(c_BitMax-c_BitMin);
							}
						}
				}			
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.BitValue A", e.Message);
				}
				try
				{
					Graphics g;
					// With no background chosen the setter returns here, leaving the previously
					// shown frame on screen.
					if(OffScreenBackground!=null)
						g= Graphics.FromImage(OffScreenBackground);
					else
						return;

					// Omvandla vinkeln till radianer
					double Vinkel = 0;

					// Values above BitMax are pinned to the full sweep; values below BitMin give 0
					// before the offset, the same angle as BitMin itself.
					if(this.BitValue > BitMax)
					{
						Vinkel = Math.PI * (m_sum*(BitMax-BitMin))/180.0;
					}
					else if(this.BitValue < BitMin)
					{
						Vinkel = 0;
					}
					else if(this.BitValue >= BitMin && this.BitValue <= BitMax)
					{
						// Example: clockwise, Min 90, Max 0, bits 0..90, value 45 gives 45
						// degrees, minus 90 is -45; with NeedleLength 100 the line ends at
						// Origo_X+71, Origo_Y-71, up and right of the pivot.
						Vinkel = Math.PI * (m_sum*(c_BitValue-BitMin))/180.0;
					}

					// Both branches subtract MinVinkel, so the sweep starts at -MinVinkel degrees
					// in image coordinates, where y grows downward.
					if(RotationMedurs)
					{
						Vinkel -= Math.PI * c_minvinkel/180.0;
					}
					else
					{
						Vinkel -= Math.PI * c_minvinkel/180.0;
					}
					
					//rita pil
					g.DrawLine(myPen, c_Origo_X, c_Origo_Y,
						c_Origo_X + Convert.ToInt32(Math.Cos(Vinkel) * NeedleLength),
						c_Origo_Y + Convert.ToInt32(Math.Sin(Vinkel) * NeedleLength));
					
					// The new frame is shown before the old one is disposed, and the old one is
					// disposed only when it is a different object, so the picture box is not left
					// holding a disposed image.
					Image shownBackground = OnScreenBackground.Image;
					OnScreenBackground.Image = OffScreenBackground;
					if(shownBackground!=null && shownBackground!=OffScreenBackground)
						shownBackground.Dispose();
				}			
				catch (Exception e)
				{
					WB.NotifyAboutError("Gauge.BitValue B", e.Message);
				}


			}

		}

		#endregion
	
		#region Händelse
		/// <summary>
		/// Check if the data changed is of interest for the control
		/// if so, change control data
		/// </summary>
		/// <param name="nyIndataID">Array of booleans representing changes in 25 ByteValues</param>
		private void WB_InChanged(bool[] nyIndataID)
		{
			try
			{
				// The watchdog is updated on every call, even when the value has not changed.
				WB.updateWatchdog();

				StopWatch WBSW = new StopWatch("Gauge"); // Set a stopwatch
				//Determint which values allocated WBSW.ElapsedTime() ticks

				WBSW.Start();

				// A redraw happens only when the pool byte differs from the current BitValue;
				// configuration setters force their own redraw before calling here.
				byte Action = this.WB.getInData(this.ID,this.Port);
				if (Action != BitValue)
					BitValue = Action;  // force recalculation & recreation of background
            
				WBSW.Stop();  // stop stopwatch

				WBSW = null; // release stopwatch
			}
			catch (Exception e)
			{
				WB.NotifyAboutError("Gauge.WB_indataChanged", e.Message);
			}


		}

		/// <summary>
		/// Returns a new bitmap without changing the input; i_Degree values other than 0, 90, 180
		/// and 270 become 180, and any nonzero i_Mirror mirrors.
		/// </summary>
		public Bitmap Bitmap_Rotate(int i_Degree, int i_Mirror, Bitmap bmp)
		{
			Bitmap bmp_rot=null;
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
				// Quarter turns swap width and height, e.g. a 100x50 source gives a 50x100 result.
				if(i_Degree==90 || i_Degree==270)
				{
					bmp_rot=new Bitmap(bmp.Height, bmp.Width);    
				}
				if(i_Degree==0 || i_Degree==180)
				{
					bmp_rot=new Bitmap(bmp.Width, bmp.Height);    
				}
				for(int j=0; j<bmp.Width; j++)
				{
					for(int k=0; k<bmp.Height; k++)
					{
						if(i_Degree==0)
						{
							if(i_Mirror==0)//no mirror
							{
								bmp_rot.SetPixel(j, k, bmp.GetPixel(j, k));
							}
							else // mirror y-axis
							{
								// Mirror at 0 degrees flips left to right.
								bmp_rot.SetPixel(bmp_rot.Width-1-j, k, bmp.GetPixel(j, k));
							}
						}
						if(i_Degree==90)
						{
							if(i_Mirror==0)//no mirror
							{
								// 90 degrees turns clockwise on screen: source pixel (0,0) lands
								// at (Height-1, 0), the top-right corner of the result.
								bmp_rot.SetPixel(bmp_rot.Width-1-k, j, bmp.GetPixel(j, k));
							}
							else // mirror y-axis
							{
								bmp_rot.SetPixel(bmp_rot.Width-1-k, bmp_rot.Height-1-j, bmp.GetPixel(j, k));
							}
						}
						if(i_Degree==180)
						{
							if(i_Mirror==0)//no mirror
							{
								bmp_rot.SetPixel(bmp_rot.Width-1-j, bmp_rot.Height-1-k, bmp.GetPixel(j, k));
							}
							else // mirror y-axis
							{
								// Mirror at 180 degrees leaves columns in place and flips only top
								// to bottom.
								bmp_rot.SetPixel(j, bmp_rot.Height-1-k, bmp.GetPixel(j, k));
							}
						}
						if(i_Degree==270)
						{
							if(i_Mirror==0)//no mirror
							{
								// 270 degrees turns the other way: source pixel (0,0) lands at (0,
								// Width-1), the bottom-left corner.
								bmp_rot.SetPixel(k, bmp_rot.Height-1-j, bmp.GetPixel(j, k));
							}
							else // mirror y-axis
							{
								bmp_rot.SetPixel(k, j, bmp.GetPixel(j, k));
							}
						}
					}
				}
				return bmp_rot;
			}
			catch (Exception e)
			{
				WB.NotifyAboutError("Gauge.Rotate", e.Message);
				// On failure the partly filled or null result is returned after the error is
				// reported.
				return bmp_rot;
			}
		}



		#endregion
	}

}
