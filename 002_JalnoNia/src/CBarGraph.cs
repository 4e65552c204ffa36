/*
 * Draws a bar graph whose length follows one input byte from the shared WhiteBoard. The bar is
 * scaled between BitMin and BitMax, and a stretched image inside it shows only the filled part.
 * The constructor subscribes to the WhiteBoard's COM input-changed and online events, and both
 * routes end in WB_InChanged. That handler reads the byte at IndataID/IndataPort and resizes or
 * moves the panel according to IncreasDirection. MaxWidth, MaxHeight, startTOP, startLEFT and
 * IncreasDirection must be set before input arrives, and MaxWidth/MaxHeight must also be set
 * before Img, because the image is sized from them when it is loaded.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Drawing;

namespace JalnoNia
{
    /// <summary>
    /// The panel itself is the visible bar: its size is cut down from MaxWidth x MaxHeight, while
    /// the child PictureBox keeps the full size, so WinForms clips the image to the panel's current
    /// bounds.
    /// </summary>
    public class CBarGraph : System.Windows.Forms.Panel  
    {
        //----------------------------------------------------------------------
        // Definitioner
        //----------------------------------------------------------------------

        //-----------------------------
        //   Private
        //-----------------------------
        private string cName;
        /// <summary>
        /// Holds a file name relative to AppPath, and changes only when that file exists.
        /// </summary>
        private string cImg;
        /// <summary>
        /// Full-size stretched image inside the bar; it is null until Img has been set
        /// successfully, and WB_InChanged dereferences it on every call.
        /// </summary>
        private PictureBox Bild1;
        private PictureBox Orginal;
        //-----------------------------
        //   Public
        //-----------------------------
        // Ingående byte med ID för indatadjensten
        public byte IndataID;
        // Ingående byte med Port för indatadjensten
        public byte IndataPort;
        // Bit som motsvarar maxen
        public byte BitMax;
        // Bit som motsvarar minen
        public byte BitMin;
        // Max höjd på Bargrafen
        public int MaxHeight;
        // Max bredd på Bargrafen
        public int MaxWidth;
        // vilket håll som Y skall ändras i
        public bool Horisontal;
        /// <summary>
        /// Panel Top at full height; DIR_UP keeps the bottom edge at startTOP + MaxHeight.
        /// </summary>
        public int startTOP;
        /// <summary>
        /// Panel Left at full width; DIR_LEFT keeps the right edge at startLEFT + MaxWidth.
        /// </summary>
        public int startLEFT;

        // Riktning på Y_in i förhållande till Y_UT
        public IncreasDirection_t IncreasDirection;

        /// <summary>
        /// Directory of the running assembly; Img resolves its file names against it with a
        /// backslash separator.
        /// </summary>
        private string AppPath;
        private WhiteBoard WB;
        /// <summary>
        /// Fraction of full size, from 0 to 1, computed for an in-between reading and used only
        /// within the same call.
        /// </summary>
        private float p;

        //***********************************************************
        //    Construktor
        //***********************************************************
        public CBarGraph()
        {
            try
            {
                // The same WhiteBoard instance is returned to every caller, so this bar shares the
                // COM events and input data with other components.
                WB = WhiteBoard.GetInstance();
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                WB.COM.Online += new EventOnline(COM_Online);
                // FullyQualifiedName is the path of the module file, and GetDirectoryName strips
                // the file name so that only the folder remains.
                AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                // Aqua shows wherever the image does not cover the panel, for example before Img
                // is set.
                this.BackColor = Color.Aqua;
                IndataID = 0; ;
                IndataPort = 0;
                BitMax = 0;
                BitMin = 0;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Bargraph.Bargraph", ex.Message);
            }
        }

        /// <summary>
        /// When the connection comes online, calls the input handler with all 25 flags set as if
        /// every input had changed, so the bar is redrawn from the current byte at once.
        /// </summary>
        void COM_Online(object sender, EventArgs e)
        {
            bool[] allIndata = new bool[25];
            for (byte i = 0; i < 25; i++)
            {
                allIndata[i] = true;
            }
            WB_InChanged(allIndata);
        }

        //***********************************************************
        //    Properties
        //***********************************************************

        //-----------------------------
        //   Name
        //-----------------------------
        /// <summary>
        /// Sätter/hämtar namnet på DataA
        /// </summary>
        public string BarGraphName
        {
            get
            {
                return cName;
            }
            set
            {
                cName = value;
            }
        }

        //-----------------------------
        //   Img
        //-----------------------------
        /********************************************//**
           Denna property styr min bild
        *************************************************/
        /// <summary>
        /// Sätter/hämtar bildres
        /// </summary>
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
                    // The path is built as AppPath plus a backslash plus the given name; if the
                    // file is missing, no image state changes.
                    if (WB.FileExists(AppPath + @"\" + value) == true)
                    {
                        cImg = value;
                        Bild1 = new System.Windows.Forms.PictureBox();
                        Bild1.Image = new Bitmap(AppPath + @"\" + value);
                        Bild1.Parent = this;
                        this.Controls.Add(Bild1);
                        // Uses MaxWidth and MaxHeight as they are at this moment; if they are
                        // still 0, the image has no visible size.
                        Bild1.Size = new Size(MaxWidth, MaxHeight);
                        // Stretching makes the bitmap fill the full bar size whatever its pixel
                        // size, so a partial bar shows a slice of the whole image rather than a
                        // squeezed copy.
                        Bild1.SizeMode = PictureBoxSizeMode.StretchImage;
                        Orginal = new PictureBox();
                        Orginal.Image = Bild1.Image;
                    }
                    else
                    {
                        // The user is told by a message box; cImg and Bild1 keep their earlier
                        // values.
                        System.Windows.Forms.MessageBox.Show("Can not find image: " + value);
                    }
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("BarGraphName.Img", ex.Message);
                }
            }
        }

        //***********************************************************
        //    Eventhandler för indataförändring
        //***********************************************************
        void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
            	
				// The watchdog is refreshed on every input event, before the reading, even if a
				// later step throws.
				WB.updateWatchdog();
                // Raw reading from 0 to 255; every branch below compares it against BitMin and
                // BitMax.
                byte tmp = WB.getInData(IndataID, IndataPort);
                    // UP and LEFT move Top/Left so that the far edge stays fixed and the bar grows
                    // toward it; DOWN and RIGHT change only the size, so the near edge stays where
                    // it is.
                    switch (IncreasDirection)
                    {
                        case IncreasDirection_t.DIR_UP:
                            {
                                // When BitMin < BitMax, a higher reading gives a longer bar.
                                // Otherwise the scale is inverted. If the bounds are equal, every
                                // reading hits one of the clamps, so the division is never
                                // reached.
                                if (BitMin < BitMax)
                                {
                                    Bild1.Anchor = AnchorStyles.Bottom;
                                    if (tmp >= BitMax)
                                    {
                                        // Top is reset because an earlier partial reading moved it
                                        // down.
                                        this.Top = startTOP;
                                        this.Height = MaxHeight;
                                    }
                                    else if (tmp <= BitMin)
                                    {
                                        // Top is left as it was; the bar simply collapses to zero
                                        // height.
                                        this.Height = 0;
                                    }
                                    else
                                    {
                                        // Example: BitMin 0, BitMax 200, tmp 50 gives p = 50 / 200
                                        // = 0.25.
                                        p = (float)(tmp - BitMin) / (float)(BitMax - BitMin);
                                        // Convert.ToInt16 rounds to the nearest whole number, with
                                        // halves going to the even value. For example, MaxHeight
                                        // 100 with p 0.25 gives 25, and 12.5 would become 12.
                                        this.Height = Convert.ToInt16((MaxHeight * p));
                                        // Keeps the bottom edge at startTOP + MaxHeight; with
                                        // MaxHeight 100 and Height 25, Top becomes startTOP + 75.
                                        this.Top = startTOP + (MaxHeight - this.Height);
                                        // The negative offset, -75 in the example, pushes the
                                        // image up so that its lower part lines up with the
                                        // panel's bottom and shows.
                                        Bild1.Top = this.Height - MaxHeight;
                                        Bild1.Left = 0;
                                    }
                                }
                                else
                                {
                                    Bild1.Anchor = AnchorStyles.Bottom;
                                    // Inverted scale: readings at or above BitMin empty the bar,
                                    // and readings at or below BitMax fill it.
                                    if (tmp >= BitMin)
                                    {
                                        this.Height = 0;
                                    }
                                    else if (tmp <= BitMax)
                                    {
                                        this.Top = startTOP;
                                        this.Height = MaxHeight;
                                    }
                                    else
                                    {
                                        // Example: BitMin 200, BitMax 0, tmp 50 gives p = 1 - 50 /
                                        // 200 = 0.75, so a low reading draws a long bar.
                                        p = 1f - (float)(tmp - BitMax) / (float)(BitMin - BitMax);
                                        this.Height = Convert.ToInt16((MaxHeight * p));
                                        this.Top = startTOP + (MaxHeight - this.Height);
                                        Bild1.Top = this.Height - MaxHeight;
                                        Bild1.Left = 0;
                                    }
                                }
                            }
                    		break;
                        case IncreasDirection_t.DIR_DOWN:
                            {
                                if (BitMin < BitMax)
                                {
                                    // Top is never changed in DIR_DOWN, so the bar grows downward
                                    // from its current position and the image shows its upper
                                    // part.
                                    Bild1.Anchor = AnchorStyles.Top;
                                    // A reading equal to BitMax falls through to the formula,
                                    // where p = 1 gives the same full height.
                                    if (tmp > BitMax)
                                    {
                                        this.Height = MaxHeight;
                                    }
                                    else if (tmp <= BitMin)
                                    {
                                        this.Height = 0;
                                    }
                                    else
                                    {
                                        // Same fraction as DIR_UP: BitMin 0, BitMax 200, tmp 100
                                        // gives p = 0.5, so Height is half of MaxHeight.
                                        p = (float)(tmp - BitMin) / (float)(BitMax - BitMin);
                                        this.Height = Convert.ToInt16((MaxHeight * p));
                                        Bild1.Left = 0;
                                    }
                                }
                                else
                                {
                                    Bild1.Anchor = AnchorStyles.Top;
                                    if (tmp <= BitMax)
                                    {
                                        this.Height = MaxHeight;
                                    }
                                    else if (tmp >= BitMin)
                                    {
                                        this.Height = 0;
                                    }
                                    else
                                    {
                                        p = 1f - (float)(tmp - BitMax) / (float)(BitMin - BitMax);
                                        this.Height = Convert.ToInt16((MaxHeight * p));
                                        Bild1.Left = 0;
                                    }
                                }
                            }
                    		break;
                        case IncreasDirection_t.DIR_LEFT:
                            {
                                if (BitMin < BitMax)
                                {
                                    Bild1.Anchor = AnchorStyles.Right;
                                    if (tmp > BitMax)
                                    {
                                        this.Left = startLEFT;
                                        this.Width = MaxWidth;
                                    }
                                    else if (tmp <= BitMin)
                                    {
                                        this.Width = 0;
                                    }
                                    else
                                    {
                                        // Here BitMin - BitMax is negative, and the byte operands
                                        // are promoted to int, so the result equals (tmp - BitMin)
                                        // / (BitMax - BitMin). For example, BitMin 0, BitMax 200,
                                        // tmp 50 gives 1 - (-150) / (-200) = 0.25.
                                        p = 1f - (float)(tmp - BitMax) / (float)(BitMin - BitMax);
                                        this.Width = Convert.ToInt16((MaxWidth * p));
                                        // Keeps the right edge at startLEFT + MaxWidth, so the bar
                                        // grows leftward.
                                        this.Left = startLEFT + (MaxWidth - this.Width);
                                    }
                                }
                                else
                                {
                                    Bild1.Anchor = AnchorStyles.Right;
                                    // With BitMax below BitMin, a reading equal to BitMax reaches
                                    // the formula, where p = 1 gives full width.
                                    if (tmp < BitMax)
                                    {
                                        this.Left = startLEFT;
                                        this.Width = MaxWidth;
                                    }
                                    else if (tmp >= BitMin)
                                    {
                                        this.Width = 0;
                                    }
                                    else
                                    {
                                        p = 1f - (float)(tmp - BitMax) / (float)(BitMin - BitMax);
                                        this.Width = Convert.ToInt16((MaxWidth * p));
                                        this.Left = startLEFT + (MaxWidth - this.Width);
                                    }
                                }
                            }
                    		break;
                        case IncreasDirection_t.DIR_RIGHT:
                            {
                                if (BitMin < BitMax)
                                {
                                    // Only Width changes in DIR_RIGHT, so the left edge stays at
                                    // the current Left and the bar grows rightward.
                                    Bild1.Anchor = AnchorStyles.Left;
                                    if (tmp >= BitMax)
                                    {
                                        this.Width = MaxWidth;
                                    }
                                    else if (tmp <= BitMin)
                                    {
                                        this.Width = 0;
                                    }
                                    else
                                    {
                                        p = (float)(tmp - BitMin) / (float)(BitMax - BitMin);
                                        this.Width = Convert.ToInt16((MaxWidth * p));
                                    }
                                }
                                else
                                {
                                    Bild1.Anchor = AnchorStyles.Left;
                                    if (tmp <= BitMax)
                                    {
                                        this.Width = MaxWidth;
                                    }
                                    else if (tmp >= BitMin)
                                    {
                                        this.Width = 0;
                                    }
                                    else
                                    {
                                        p = 1f - (float)(tmp - BitMax) / (float)(BitMin - BitMax);
                                        this.Width = Convert.ToInt16((MaxWidth * p));
                                    }
                                }
                            }
                    		break;
                    }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null Bild1 when no image was loaded, is
                // reported here. The bar keeps whatever size the steps before the failure gave it.
                WB.NotifyAboutError("BarGraphName.Img", ex.Message);
            }
        }
    }
}
