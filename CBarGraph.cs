/*
 * Draws a level bar by resizing this panel to show one byte read from the shared WhiteBoard at
 * IndataID/IndataPort, scaled between BitMin and BitMax. The constructor hooks WB.COM's
 * input-change and online events to WB_InChanged. WB_InChanged recomputes Height or Width from
 * MaxHeight or MaxWidth, and for bars that grow up or left it also moves Top or Left from startTOP
 * or startLEFT. The image set through Img sits in a child PictureBox sized to the full bar, so a
 * smaller panel clips it. MaxWidth and MaxHeight must be set before Img, and Img before input
 * arrives.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace JalnoNia
{
    public class CBarGraph : Panel
    {
        private string cName;
        private string cImg;
        /// <summary>
        /// Created by the Img setter and moved by WB_InChanged. It is null until Img has been set,
        /// so an update before then ends in NotifyAboutError.
        /// </summary>
        private PictureBox Bild1;
        private PictureBox Orginal;
        

        /// <summary>
        /// IndataID and IndataPort select the byte that WB.getInData returns on every update.
        /// </summary>
        public byte IndataID;
        public byte IndataPort;
        /// <summary>
        /// When BitMin is below BitMax, a rising input grows the bar. Otherwise the scale is
        /// reversed and a rising input shrinks it.
        /// </summary>
        public byte BitMax;
        public byte BitMin;
        public int MaxHeight;
        public int MaxWidth;
        public bool Horisontal;
        /// <summary>
        /// The positions the bar resets to when full. Bars growing up or left are offset from them
        /// by the empty part.
        /// </summary>
        public int startTOP;
        public int startLEFT;
        public IncreasDirection_t IncreasDirection;
        private string AppPath;

        
        private WhiteBoard WB;
        /// <summary>
        /// Fraction of the bar to fill, from 0 to 1, as set by the last partial update.
        /// </summary>
        float p;
        public CBarGraph()
        {
           
            try
            {
                WB = WhiteBoard.GetInstance();
                // Any input change, and the link coming online, recomputes the whole bar.
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                WB.COM.Online += new EventOnline(COM_Online);
                // Directory of the running assembly's first module; Img resolves file names
                // relative to it.
                AppPath = System.IO.Path.GetDirectoryName(
               System.Reflection.Assembly.GetExecutingAssembly().
               GetModules()[0].FullyQualifiedName);
                BackColor = Color.Aqua;

                IndataID = 0;
                IndataPort = 0;
                BitMax = 0;
                BitMin = 0;

            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Bargraph.Bargraph", ex.Message);
            }
            // Outside the try block, so the control is registered even when the setup above
            // failed.
            TouchPad.RegisterControls(this);
        }

        private void COM_Online(object sender, EventArgs e)
        {
            Boolean[] tmp = new Boolean[25];
            for (byte i = 0; i < 25; i++)
                tmp[i] = true;

            // WB_InChanged reads its value from WB.getInData rather than from this array, so this
            // call redraws the bar from current data once the link is online.
            WB_InChanged(tmp);
        }


        public string BarGraphName
        {
            get { return cName; }
            set { this.cName = value; }
        }

        public string Img
        {
            get { return cImg; }
            set
            {
                try
                {
                    // Only an existing file under AppPath is loaded. Otherwise a message box is
                    // shown and cImg keeps its previous value.
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        this.cImg = value;
                        
                        Bild1 = new PictureBox();
                        Bild1.Image = new Bitmap(AppPath + "\\" + value);
                        Bild1.Parent = this;
                        this.Controls.Add(Bild1);
                        // The picture is sized to the full bar, MaxWidth by MaxHeight, and the
                        // panel then clips it to the filled part.
                        Bild1.Size = new Size(MaxWidth, MaxHeight);
                        Bild1.SizeMode = PictureBoxSizeMode.StretchImage;
                        Orginal = new PictureBox();
                        Orginal.Image = Bild1.Image;
                    }
                    else
                        MessageBox.Show("Can not find image: " + value);          
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("BarGraphName.Img", ex.Message);
                }
            }
        }

        private void WB_InChanged(Boolean[] nyIndataID)
        {
            try
            {
                // Every input change also feeds the watchdog before the value is read.
                WB.updateWatchdog();
                byte TmpData = WB.getInData(IndataID, IndataPort);
                // With BitMin equal to BitMax, the reversed branches run and never divide, because
                // every input is then either at or above BitMin or below BitMax.
                switch (IncreasDirection)
                {
                    case IncreasDirection_t.DIR_UP:
                        // Growing up: the bottom edge stays at startTOP + MaxHeight. Example with
                        // limits 0..200, MaxHeight 100 and input 50: p is 0.25, Height is 25 and
                        // Top is startTOP + 75.
                        if (BitMin < BitMax)
                        {
                            Bild1.Anchor = AnchorStyles.Bottom;
                            if (TmpData >= BitMax)
                            {
                                Top = startTOP;
                                Height = MaxHeight;
                            }
                            else if (TmpData <= BitMin)
                                Height = 0;
                            else
                            {
                                p = (float)(TmpData - BitMin) / (float)(BitMax - BitMin);

                                // Convert.ToInt16 rounds to the nearest whole number with ties to
                                // even, so 12.5 becomes 12. A product above 32767 throws, and the
                                // catch reports it.
                                Height = Convert.ToInt16(MaxHeight * p);
                                Top = startTOP + (MaxHeight - Height);
                                // Moving the picture up by the empty part (−75 in the example)
                                // keeps its bottom level with the panel bottom, so its lower part
                                // shows.
                                Bild1.Top = Height - MaxHeight;
                                Bild1.Left = 0;
                            }
                        }
                        else
                        {
                            // Reversed scale: inputs at or above BitMin empty the bar, and inputs
                            // at or below BitMax fill it. With BitMin 200, BitMax 0 and input 50,
                            // p is 1 − 50/200 = 0.75.
                            Bild1.Anchor = AnchorStyles.Bottom;
                            if (TmpData >= BitMin)
                                Height = 0;
                            else if (TmpData <= BitMax)
                            {
                                Top = startTOP;
                                Height = MaxHeight;
                            }
                            else
                            {
                                p = 1.0f - (float)(TmpData - BitMax) / (float)(BitMin - BitMax);
                                Height = Convert.ToInt16(MaxHeight * p);
                                Top = startTOP + (MaxHeight - Height);
                                Bild1.Top = Height - MaxHeight;
                                Bild1.Left = 0;
                            }
                        }
                        break;
                    case IncreasDirection_t.DIR_DOWN:
                        if (BitMin < BitMax)
                        {
                            // Growing down: Top is never changed, so the top edge stays put and
                            // only Height follows the input.
                            Bild1.Anchor = AnchorStyles.Top;
                            // An input equal to BitMax takes the proportional branch, where p is
                            // 1, so it still fills the bar.
                            if (TmpData > BitMax)
                                Height = MaxHeight;
                            else if (TmpData <= BitMin)
                                Height = 0;
                            else
                            {
                                p = (float)(TmpData - BitMin) / (float)(BitMax - BitMin);
                                Height = Convert.ToInt16(MaxHeight * p);
                                Bild1.Left = 0;
                            }
                        }
                        else
                        {
                            Bild1.Anchor = AnchorStyles.Top;
                            if (TmpData <= BitMax)
                                Height = MaxHeight;
                            else if (TmpData >= BitMin)
                                Height = 0;
                            else
                            {
                                p = 1.0f - (float)(TmpData - BitMax) / (float)(BitMin - BitMax);
                                Height = Convert.ToInt16(MaxHeight * p);
                                Bild1.Left = 0;
                            }
                        }
                        break;
                    case IncreasDirection_t.DIR_LEFT:
                        if (BitMin < BitMax)
                        {
                            // Growing left: the right edge stays at startLEFT + MaxWidth, and Left
                            // moves by the empty width.
                            Bild1.Anchor = AnchorStyles.Right;
                            if (TmpData > BitMax)
                            {
                                Left = startLEFT;
                                Width = MaxWidth;
                            }
                            else if (TmpData <= BitMin)
                                Width = 0;
                            else
                            {
                                // The reversed form of the formula gives the same fraction here:
                                // with 0..200 and an input of 50, p is 0.25, and Width becomes
                                // 0.25 × MaxWidth.
                                p = 1.0f - (float)(TmpData - BitMax) / (float)(BitMin - BitMax);
                                Width = Convert.ToInt16(MaxWidth * p);
                                Left = startLEFT + (MaxWidth - Width);
                            }
                        }
                        else
                        {
                            Bild1.Anchor = AnchorStyles.Right;
                            // An input equal to BitMax falls through to the proportional branch,
                            // where p is 1 and the bar is full.
                            if (TmpData < BitMax)
                            {
                                Left = startLEFT;
                                Width = MaxWidth;
                            }
                            else if (TmpData >= BitMin)
                                Width = 0;
                            else
                            {
                                p = 1.0f - (float)(TmpData - BitMax) / (float)(BitMin - BitMax);
                                Width = Convert.ToInt16(MaxWidth * p);
                                Left = startLEFT + (MaxWidth - Width);
                            }
                        }
                        break;
                    case IncreasDirection_t.DIR_RIGHT:
                        if (BitMin < BitMax)
                        {
                            // Growing right: Left is never changed, so only Width follows the
                            // input.
                            Bild1.Anchor = AnchorStyles.Left;
                            if (TmpData >= BitMax)
                                Width = MaxWidth;
                            else if (TmpData <= BitMin)
                                Width = 0;
                            else
                            {
                                p = (float)(TmpData - BitMin) / (float)(BitMax - BitMin);
                                Width = Convert.ToInt16(MaxWidth * p);
                            }
                        }
                        else
                        {
                            Bild1.Anchor = AnchorStyles.Left;
                            if (TmpData <= BitMax)
                                Width = MaxWidth;
                            else if (TmpData >= BitMin)
                                Width = 0;
                            else
                            {
                                p = 1.0f - (float)(TmpData - BitMax) / (float)(BitMin - BitMax);
                                Width = Convert.ToInt16(MaxWidth * p);
                            }
                        }
                        break;
                }
            } 
            catch (Exception ex)
            {
                WB.NotifyAboutError("BarGraphName.Img", ex.Message);
            }
        }


        }


}
