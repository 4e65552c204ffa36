/*
 * A picture-box button bound to one numbered chamber: it mirrors that chamber's product into a
 * shared WhiteBoard slot and shows an active or inactive image depending on the chosen products.
 * While it is active, pressing it shows a blue-bordered copy of the active image, plays an
 * optional sound and sends UtdataValue to output (UtdataID, UtdataPort). Releasing it sends 0 to
 * the same output and restores the plain image. A TypeB chamber also copies
 * WhiteBoard.Product_Chosen_B into every TypeA chamber and chamber text box with the same Chamber
 * on windows 1 to 100, and re-evaluates their active state. Combobox changes in the WhiteBoard
 * re-read the slot and refresh all matching text boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CChamber : PictureBox
    {
        // Egenskaper för denna klass.
        private string cName, cSoundFile, cProduct;
        /// <summary>
        /// File names relative to AppPath for the two states; setAktiv loads a fresh Bitmap from
        /// one of them on every switch.
        /// </summary>
        private string img_aktiv, img_inaktiv;
        /// <summary>
        /// Target of a press: UtdataValue is sent to (UtdataID, UtdataPort) on mouse down, and 0 is
        /// sent on mouse up.
        /// </summary>
        private byte cUtdataID, cUtdataPort, cUtdataValue;
        /// <summary>
        /// Gates both mouse handlers, so an inactive chamber ignores presses entirely.
        /// </summary>
        private bool cAktiv;
        private Chamber cChamber;
        private ChamberType cChamberType;
        private WhiteBoard WB;
        /// <summary>
        /// Cloned copies of the two images with an 8-pixel blue border drawn on them; they are kept
        /// for reuse and setAktiv never disposes them.
        /// </summary>
        private Bitmap img_aktiv_Marked, img_inaktiv_Marked;
        private Sound Snd;
        /// <summary>
        /// Directory of the executing assembly's first module; every image and sound name is
        /// resolved as AppPath + "\" + name.
        /// </summary>
        public string AppPath;


        public CChamber()
        {

            InitializeComponent();

            // The WhiteBoard singleton must be fetched first, because the subscriptions and
            // setProduct below all go through it.
            WB = WhiteBoard.GetInstance();

            AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
            WB.COM.Online += new EventOnline(COM_Online);
            this.MouseDown += new MouseEventHandler(CChamber_MouseDown);
            this.MouseUp += new MouseEventHandler(CChamber_MouseUp);
            Snd = new Sound();
            this.SizeMode = PictureBoxSizeMode.StretchImage;
            this.Visible = true;
            cAktiv = false;
            // Runs before Chamber is assigned, so cChamber still holds its default value when
            // setProduct picks the WhiteBoard slot that receives WB.Empty.
            this.setProduct(WB.Empty);
            WB.IndexComboBoxChanged += new CIndexComboBoxChanged(WB_IndexComboBoxChanged);
 
        }

        #region Event handling

        /// <summary>
        /// Re-reads this chamber's product from its WhiteBoard slot, pushes the slot value into
        /// matching text boxes on all windows, then recomputes the active state. A Chamber value
        /// outside Chamber1..Chamber10 leaves cProduct unchanged.
        /// </summary>
        private void WB_IndexComboBoxChanged(object sender, EventArgs e)
        {
            // Kolla vilket kannal denna ruta hör till och uppdatera produkten
            switch (cChamber)
            {
                case Chamber.Chamber1: cProduct = WB.Chamber1_Product; break;
                case Chamber.Chamber2: cProduct = WB.Chamber2_Product; break;
                case Chamber.Chamber3: cProduct = WB.Chamber3_Product; break;
                case Chamber.Chamber4: cProduct = WB.Chamber4_Product; break;
                case Chamber.Chamber5: cProduct = WB.Chamber5_Product; break;
                case Chamber.Chamber6: cProduct = WB.Chamber6_Product; break;
                case Chamber.Chamber7: cProduct = WB.Chamber7_Product; break;
                case Chamber.Chamber8: cProduct = WB.Chamber8_Product; break;
                case Chamber.Chamber9: cProduct = WB.Chamber9_Product; break;
                case Chamber.Chamber10: cProduct = WB.Chamber10_Product; break;
            }

            // Uppdatera alla Chambertextrutor för att bytet skall visas
            for (int k = 1; k < 101; k++)
            {
                if (WB.P.getWindow(k) != null)
                {
                    for (int i = 1; i < 33; i++)
                    {
                        if (WB.P.getWindow(k).getChamberText(i) != null &&
                            WB.P.getWindow(k).getChamberText(i).Chamber == cChamber )
                        {
                            // Only text boxes whose Chamber equals this one pass the check above,
                            // so this switch always writes this chamber's own slot value.
                            switch (WB.P.getWindow(k).getChamberText(i).Chamber)
                            {
                                case Chamber.Chamber1: WB.P.getWindow(k).getChamberText(i).Text = WB.Chamber1_Product; break;
                                case Chamber.Chamber2: WB.P.getWindow(k).getChamberText(i).Text = WB.Chamber2_Product; break;
                                case Chamber.Chamber3: WB.P.getWindow(k).getChamberText(i).Text = WB.Chamber3_Product; break;
                                case Chamber.Chamber4: WB.P.getWindow(k).getChamberText(i).Text = WB.Chamber4_Product; break;
                                case Chamber.Chamber5: WB.P.getWindow(k).getChamberText(i).Text = WB.Chamber5_Product; break;
                                case Chamber.Chamber6: WB.P.getWindow(k).getChamberText(i).Text = WB.Chamber6_Product; break;
                                case Chamber.Chamber7: WB.P.getWindow(k).getChamberText(i).Text = WB.Chamber7_Product; break;
                                case Chamber.Chamber8: WB.P.getWindow(k).getChamberText(i).Text = WB.Chamber8_Product; break;
                                case Chamber.Chamber9: WB.P.getWindow(k).getChamberText(i).Text = WB.Chamber9_Product; break;
                                case Chamber.Chamber10: WB.P.getWindow(k).getChamberText(i).Text = WB.Chamber10_Product; break;
                            }
                        }
                    }
                }
            }




            // Uppdatera om denna channel givit sig till känna
            if (cChamberType == ChamberType.TypeA)
            {
                // A TypeA chamber is active only when its product equals Product_Chosen_A; for
                // example, cProduct "X" with Product_Chosen_A "X" gives setAktiv(1), and any other
                // pair gives setAktiv(0).
                if (cProduct == WB.Product_Chosen_A)
                    this.setAktiv(1);
                else
                    this.setAktiv(0);
            }
            else
            {
                // A TypeB chamber is active whenever Product_Chosen_B is not empty, whatever its
                // own product is.
                if (WB.Product_Chosen_B != "")
                    this.setAktiv(1);
                else
                    this.setAktiv(0);

            }
        }

        /// <summary>
        /// Ends a press on an active chamber: it sends 0 to the output the press set, then swaps a
        /// marked image back to a newly loaded unmarked one. The watchdog is refreshed both before
        /// and after.
        /// </summary>
        private void CChamber_MouseUp(object sender, EventArgs e)
        {
            try
            {
                if (cAktiv)
                {
                    WB.updateWatchdog();
                    WB.SetDataToSend(UtdataID, UtdataPort, 0);
                    Bitmap TempImg;
                    // This is a reference comparison, so it matches only when the shown Image is
                    // the exact marked Bitmap instance set by mouse down.
                    if (this.Image == img_aktiv_Marked)
                    {
                        TempImg = new Bitmap(this.AppPath + "\\" + img_aktiv);
                        this.Image = TempImg;
                    }
                    else if (this.Image == img_inaktiv_Marked)
                    {
                        TempImg = new Bitmap(this.AppPath + "\\" + img_inaktiv);
                        this.Image = TempImg;
                    }

                    this.Refresh();
                    WB.updateWatchdog();
                }
            }
            catch (System.Exception exc)
            {
                WB.NotifyAboutError("CChamber.CChamber_MouseUp", exc.Message);
            }
        }

        /// <summary>
        /// Runs a press on an active chamber. Any exception in the sequence is reported through
        /// NotifyAboutError rather than thrown.
        /// </summary>
        private void CChamber_MouseDown(object sender, EventArgs e)
        {
            try
            {
                if (cAktiv)
                {
                    this.Image = img_aktiv_Marked;
                    this.Refresh();

                    // The sound plays only if the file exists at press time; this is in addition
                    // to the check made when SoundFile was set.
                    if (WB.FileExists(this.AppPath + "\\" + this.cSoundFile))
                    {
                        Snd.Play(this.AppPath + "\\" + this.cSoundFile);
                    }

                    WB.SetDataToSend(UtdataID, UtdataPort, cUtdataValue);

                    // Blocks the UI thread for 500 ms after the output value is sent and before
                    // the TypeB product propagation runs.
                    System.Threading.Thread.Sleep(500);

                    if (this.ChamberType == ChamberType.TypeB)
                    {
                        // setProduct also writes this chamber's WhiteBoard slot, so later
                        // WB_IndexComboBoxChanged calls read back Product_Chosen_B.
                        this.setProduct(WB.Product_Chosen_B);
                        // Uppdatera alla Chambertextrutor för att bytet skall visas

                        for (int k = 1; k < 101; k++)
                        {
                            if (WB.P.getWindow(k) != null)
                            {
                                for (int i = 1; i < 33; i++)
                                {
                                    // Every TypeA chamber on any window that shares this Chamber
                                    // gets the new product, and it is set active only if that
                                    // product equals Product_Chosen_A.
                                    if (WB.P.getWindow(k).getChamber(i) != null &&
                                        WB.P.getWindow(k).getChamber(i).ChamberType == ChamberType.TypeA &&
                                        WB.P.getWindow(k).getChamber(i).Chamber == this.cChamber)
                                    {
                                        // sätt Product i gemensam container
                                        WB.P.getWindow(k).getChamber(i).setProduct(WB.Product_Chosen_B);
                                        // updatera gränssnittet
                                        if (WB.P.getWindow(k).getChamber(i).getProduct() == WB.Product_Chosen_A)
                                            WB.P.getWindow(k).getChamber(i).setAktiv(1);
                                        else
                                            WB.P.getWindow(k).getChamber(i).setAktiv(0);
                                    }

                                    if (WB.P.getWindow(k).getChamberText(i) != null &&
                                        WB.P.getWindow(k).getChamberText(i).Chamber == this.cChamber)
                                    {

                                        WB.P.getWindow(k).getChamberText(i).Text = WB.Product_Chosen_B;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                WB.NotifyAboutError("CChamber.CChamber_MouseDown", exc.Message);
            }
        }

        /// <summary>
        /// Returns the 1-based position (1 to 32) of the chamber named InName in window Win_pos, or
        /// 0 when no position matches.
        /// </summary>
        private int GetChamberPos(int Win_pos, string InName)
        {
            for (int i = 1; i <= 32; i++)
            {
                if (WB.P.getWindow(Win_pos).getChamber(i).Name == InName)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Builds 25 flags, all true, and passes them to WB_InChanged, so every input is treated as
        /// changed when the COM link reports online.
        /// </summary>
        private void COM_Online(object sender, EventArgs e)
        {
            bool[] tempbool = new bool[25];
            for (byte unit = 0; unit < 25; unit++)
            {
                tempbool[unit] = true;
            }
            WB_InChanged(tempbool);
        }

        #endregion

        #region Egenskaper för CChamber

        public string Name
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

        public Chamber Chamber
        {
            get
            {
                return cChamber;
            }
            set
            {
                cChamber = value;
            }
        }

        public ChamberType ChamberType
        {
            get
            {
                return cChamberType;
            }
            set
            {
                cChamberType = value;
            }
        }

        public string SoundFile
        {
            get
            {
                return this.cSoundFile;
            }
            set
            {
                try
                {
                    // The name is stored only if the file exists under AppPath; otherwise the
                    // stored name becomes empty.
                    if (WB.FileExists(this.AppPath + "\\" + value))
                    {
                        this.cSoundFile = value;
                    }
                    else
                    {
                        this.cSoundFile = "";
                    }
                }
                catch (System.Exception exc)
                {
                    WB.NotifyAboutError("Chamber.SoundFile", exc.Message);
                }
            }
        }

        public byte UtdataID
        {
            get
            {
                return this.cUtdataID;
            }
            set
            {
                try
                {
                    this.cUtdataID = value;
                    // Besides storing the ID, each assignment marks it in the WhiteBoard through
                    // setAktivaUt(id, true).
                    WB.setAktivaUt(this.UtdataID, true);
                }
                catch (System.Exception exc)
                {
                    WB.NotifyAboutError("CChamber.UtdataID", exc.Message);
                }
            }
        }

        public byte UtdataPort
        {
            get
            {
                return this.cUtdataPort;
            }
            set
            {
                try
                {
                    this.cUtdataPort = value;
                }
                catch (System.Exception exc)
                {
                    WB.NotifyAboutError("CChamber.UtdataPort", exc.Message);
                }
            }
        }

        public byte UtdataValue
        {
            get
            {
                return this.cUtdataValue;
            }
            set
            {
                try
                {
                    this.cUtdataValue = value;
                }
                catch (System.Exception exc)
                {
                    WB.NotifyAboutError("CChamber.UtdataValue", exc.Message);
                }
            }
        }

        public string getProduct()
        {
            try
            {
                return cProduct;
            }
            catch (System.Exception exc)
            {
                WB.NotifyAboutError("CChamber.getProduct", exc.Message);
                return "";
            }
        }

        /// <summary>
        /// Stores the product and mirrors it into the WhiteBoard slot that matches cChamber; it
        /// does not refresh images or text boxes itself. A Chamber outside Chamber1..Chamber10
        /// updates only the local field.
        /// </summary>
        public void setProduct(string mess)
        {
            try
            {
                this.cProduct = mess;
                switch (cChamber)
                {
                    case Chamber.Chamber1: WB.Chamber1_Product = cProduct; break;
                    case Chamber.Chamber2: WB.Chamber2_Product = cProduct; break;
                    case Chamber.Chamber3: WB.Chamber3_Product = cProduct; break;
                    case Chamber.Chamber4: WB.Chamber4_Product = cProduct; break;
                    case Chamber.Chamber5: WB.Chamber5_Product = cProduct; break;
                    case Chamber.Chamber6: WB.Chamber6_Product = cProduct; break;
                    case Chamber.Chamber7: WB.Chamber7_Product = cProduct; break;
                    case Chamber.Chamber8: WB.Chamber8_Product = cProduct; break;
                    case Chamber.Chamber9: WB.Chamber9_Product = cProduct; break;
                    case Chamber.Chamber10: WB.Chamber10_Product = cProduct; break;
                };
            }
            catch (System.Exception exc)
            {
                WB.NotifyAboutError("CChamber.setProduct", exc.Message);
            }
        }

        public string getImg_aktiv()
        {
            try
            {
                return img_aktiv;
            }
            catch (System.Exception exc)
            {
                WB.NotifyAboutError("CChamber.getImg_aktiv", exc.Message);
                return "";
            }
        }

        /// <summary>
        /// Loads the image and keeps a clone with a blue 8-pixel border as the pressed look, then
        /// re-runs the combobox handler so that the product and the active image are re-evaluated.
        /// A missing file shows a message and changes nothing.
        /// </summary>
        public void setImg_aktiv(string mess)
        {
            try
            {
                if (WB.FileExists(this.AppPath + "\\" + mess))
                {
                    img_aktiv = mess;
                    Bitmap TempImg;
                    TempImg = new Bitmap(this.AppPath + "\\" + img_aktiv);
                    img_aktiv_Marked = (Bitmap)TempImg.Clone();
                    Pen pen = new Pen(Color.Blue, 8);
                    Graphics g = Graphics.FromImage(img_aktiv_Marked);
                    // The rectangle's edges lie on the bitmap's borders, so only about 4 pixels of
                    // the 8-pixel stroke fall inside the image on each side.
                    g.DrawRectangle(pen, 0, 0, img_aktiv_Marked.Width, img_aktiv_Marked.Height);

                    // Uppdatera bild så att rätt produkt visas, då bilden byts
                    WB_IndexComboBoxChanged(null,EventArgs.Empty);
                }
                else
                {
                    MessageBox.Show("Can not find the image: " + mess);
                }
            }
            catch (System.Exception exc)
            {
                WB.NotifyAboutError("CChamber.setImg_aktiv", exc.Message);
            }
        }

        public string getImg_inaktiv()
        {
            try
            {

                return img_inaktiv;
            }
            catch (System.Exception exc)
            {
                WB.NotifyAboutError("CChamber.getImg_inaktiv", exc.Message);
                return "";
            }
        }

        /// <summary>
        /// Does the same loading and border marking as setImg_aktiv, but without the refresh.
        /// Setting this before setImg_aktiv lets that refresh find the inactive image when it
        /// chooses setAktiv(0).
        /// </summary>
        public void setImg_inaktiv(string mess)
        {
            try
            {
                if (WB.FileExists(this.AppPath + "\\" + mess))
                {
                    img_inaktiv = mess;
                    Bitmap TempImg;
                    TempImg = new Bitmap(this.AppPath + "\\" + img_inaktiv);
                    img_inaktiv_Marked = (Bitmap)TempImg.Clone();
                    Pen pen = new Pen(Color.Blue, 8);
                    Graphics g = Graphics.FromImage(img_inaktiv_Marked);
                    g.DrawRectangle(pen, 0, 0, img_inaktiv_Marked.Width, img_inaktiv_Marked.Height);
                }
                else
                {
                    MessageBox.Show("Can not find the image: " + mess);
                }
            }
            catch (System.Exception exc)
            {
                WB.NotifyAboutError("CChamber.setImg_inaktiv", exc.Message);
            }
        }

        public bool getAktiv()
        {
            try
            {
                return cAktiv;
            }
            catch (System.Exception exc)
            {
                WB.NotifyAboutError("CChamber.getAktiv", exc.Message);
                return false;
            }
        }

        /// <summary>
        /// 1 selects the active image and 0 the inactive one; any other value leaves cAktiv
        /// unchanged and picks no image name. The new Bitmap replaces the shown one, and the
        /// previous image is disposed unless it is one of the marked bitmaps, which stay in use for
        /// later presses.
        /// </summary>
        public void setAktiv(int aktiv)
        {
            try
            {
                string tempimg = "";
                if (aktiv == 1)
                {
                    cAktiv = true;
                    tempimg = img_aktiv;
                }
                else if (aktiv == 0)
                {
                    cAktiv = false;
                    tempimg = img_inaktiv;
                }
                if (WB.FileExists(this.AppPath + "\\" + tempimg))
                {
                    Bitmap TempImg;
                    TempImg = new Bitmap(this.AppPath + "\\" + tempimg);
                    Image oldImg = this.Image;
                    this.Image = TempImg;
                    if (oldImg != null && oldImg != img_aktiv_Marked && oldImg != img_inaktiv_Marked)
                        oldImg.Dispose();
                    this.Refresh();
                }
                else
                {
                    MessageBox.Show("Can not find the image: " + tempimg);
                }
            }
            catch (System.Exception exc)
            {
                WB.NotifyAboutError("CChamber.setAktiv", exc.Message);
            }
        }

        #endregion

        #region Intern kod

        private void InitializeComponent()
        {
        }
        private void WB_InChanged(bool[] nyIndataID)
        {
        }
        #endregion
    }
}
