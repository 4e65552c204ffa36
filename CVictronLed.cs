/*
 * PictureBox that mirrors one LED from WB.Victron, selected by LedType, using two bitmaps: Bild1
 * (loaded by Img) for the inactive look and Bild2 (loaded by Img2) for the active look. Each
 * VictronDataChanged event reads the LED status. On and off show a fixed image, while the two
 * blink states start a 500 ms timer that swaps the images. The two blink states show opposite
 * images on the same tick.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;

namespace JalnoNia
{
    public class CVictronLed: PictureBox
    {
        String AppPath;
        WhiteBoard WB;

        string cName = "";
        public E_LedType LedType;
        private E_LED_status LedStatus = E_LED_status.LED_OFF;

        string cImg;
        string cImg2 = "";
        Bitmap Bild1;
        Bitmap Bild2;
        Timer LedToggleTimer;
        /// <summary>
        /// Flipped on each timer tick; it decides which image a blinking LED shows.
        /// </summary>
        bool toogle = false;

        public CVictronLed()
        {
            try
            {
                WB = WhiteBoard.GetInstance();
                AppPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                WB.Victron.VictronDataChanged += new EventVictronDataChanged(Victron_VictronDataChanged);

                SizeMode = PictureBoxSizeMode.StretchImage;

                cName = "";
                cImg2 = "";
                Enabled = true;
            
                LedToggleTimer = new Timer();
                LedToggleTimer.Interval = 500;
                LedToggleTimer.Tick += new EventHandler(LedToggleTimer_Tick);
            }
            catch (Exception ex)
            {
               // WB is checked because the exception may come from GetInstance itself, before WB
               // is assigned.
               if(WB!=null) WB.NotifyAboutError("CVictronLed.CVictronLed", ex.Message);
            }
        }

        /// <summary>
        /// toogle flips before the switch, so the first tick after a start sets it true:
        /// LED_BLINK_FASE then shows Bild2 and LED_BLINK_OFF_FASE shows Bild1. For any other status
        /// the timer stops and the status is read again so the steady image is shown.
        /// </summary>
        void LedToggleTimer_Tick(object sender, EventArgs e)
        {
            toogle =! toogle; 
            switch (LedStatus){
                
                case E_LED_status.LED_BLINK_FASE:
                    LedToggleTimer.Enabled = true; 
                    if (toogle) ShowLedActiveImage(true);
                    else ShowLedActiveImage(false);
                    break; 
                case E_LED_status.LED_BLINK_OFF_FASE:
                    LedToggleTimer.Enabled = true;
                    if (toogle) ShowLedActiveImage(false);
                    else ShowLedActiveImage(true);
                    break;
                default:
                    LedToggleTimer.Enabled = false; 
                    Victron_VictronDataChanged(); 
                    break; 
            }
             
        }

        /// <summary>
        /// Does nothing when the wanted bitmap is not loaded or is already shown, so repeated calls
        /// cause no extra redraws.
        /// </summary>
        private void ShowLedActiveImage(bool active)
        { 
                if (active)
                {
                    if (Bild2 != null) if (this.Image != Bild2) 
                    {
                        this.Image = Bild2;
                        this.Refresh(); 
                    }
                }
                else
                {
                    if (Bild1 != null) if (this.Image != Bild1) 
                    {
                        this.Image = Bild1;
                        this.Refresh(); 
                    }
                }
        }

        /// <summary>
        /// Steady states set their image and stop the timer. Blink states only enable the timer
        /// when it is stopped, so repeated data events do not restart it, and their image first
        /// changes on the next tick.
        /// </summary>
        private void Victron_VictronDataChanged()
        {
            try
            {
               LedStatus = WB.Victron.getLed(LedType);
                switch (LedStatus)
                {

                    case E_LED_status.LED_ON:
                        ShowLedActiveImage(true);
                        LedToggleTimer.Enabled = false;
                        break;

                    case E_LED_status.LED_OFF:
                        ShowLedActiveImage(false);
                        LedToggleTimer.Enabled = false;
                        break;
                    case E_LED_status.LED_BLINK_FASE:
                        if(!LedToggleTimer.Enabled)LedToggleTimer.Enabled = true;
                        break; 
                    case E_LED_status.LED_BLINK_OFF_FASE:
                        if(!LedToggleTimer.Enabled)LedToggleTimer.Enabled = true;
                        break; 
                }
  
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Buttons.WB_InChanged", ex.Message);
            }
        }

        private void COM_Online(object sender, EventArgs e)
        {
            Victron_VictronDataChanged();
        }


        #region properties
     
        public String LedName
        {
            get { return cName; }
            set { cName = value; }
        }

        public String Img
        {
            get { return cImg; }
            // Loads the inactive bitmap from the application folder and shows it at once. A
            // missing file brings up a message box and keeps the previous image.
            set
            {
                try
                {
                    if (WB.FileExists(AppPath + @"\" + value))
                    {

                        cImg = value;
                        Bild1 = new Bitmap(AppPath + @"\" + value);
                        Image = Bild1;
                    }
                    else
                    {
                        
                        MessageBox.Show("Can not find the image: " + value);
                    }

                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("Button.Img", ex.Message);
                }
            }
        }

        public String Img2
        {
            get { return cImg2; }
            // Loads the active bitmap without showing it; it first appears on an LED_ON status or
            // a blink tick.
            set
            {
                try
                {
                    if (WB.FileExists(AppPath + @"\" + value))
                    {

                        cImg2 = value;
                        Bild2 = new Bitmap(AppPath + @"\" + value);

                    }
                    else
                    {
                        MessageBox.Show("Can not find the image: " + value);
                    }

                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("Buttons.Img2", ex.Message);
                }
            }
        }
        #endregion properties
        

    }
}
