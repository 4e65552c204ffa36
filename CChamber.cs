/*
 * A picture-box button for one of ten chambers. It keeps its product in step with the matching
 * ChamberN_Product slot on the WhiteBoard singleton: setProduct writes the slot, and
 * WB_IndexComboBoxChanged reads it back. That handler also copies the stored product into every
 * label tied to the same chamber across windows 1 to 100, then picks the active or inactive image.
 * While the button is active, a press shows a blue-bordered image, plays the sound and sends
 * UtdataValue to the configured output, and a release sends 0. A Type B press also writes
 * Product_Chosen_B into its own slot and into every matching Type A chamber and label.
 */
using System;
using System.Windows.Forms;
using JalnoNia;

namespace JalnoNia
{
    /// <summary>
    /// A chamber button. Type A buttons light up when their product matches Product_Chosen_A.
    /// Pressing an active Type B button pushes Product_Chosen_B into the matching Type A chambers
    /// and their text labels.
    /// </summary>
    public class CChamber : PictureBox
    {
        /// <summary>
        /// cProduct is this button's copy of one WhiteBoard product slot. img_aktiv, img_inaktiv
        /// and cSoundFile are file names relative to AppPath, not full paths, and every use joins
        /// them to AppPath with a backslash.
        /// </summary>
        private String cName,
                    cSoundFile,
                    cProduct,
                    img_aktiv,
                    img_inaktiv;

        /// <summary>
        /// cUtdataID and cUtdataPort select the output that SetDataToSend writes. cUtdataValue is
        /// sent on press, and 0 is sent on release.
        /// </summary>
        private byte cUtdataID,
                    cUtdataPort,
                    cUtdataValue;

        /// <summary>
        /// cAktiv gates both mouse handlers: while it is false, presses and releases have no effect
        /// at all.
        /// </summary>
        private Boolean cAktiv;
        /// <summary>
        /// Selects the WhiteBoard product slot and the labels this button shares. Buttons with the
        /// same value share one product, because they read and write the same slot.
        /// </summary>
        private Chamber cChamber;
        /// <summary>
        /// Type A and Type B follow different rules for becoming active, and only a Type B press
        /// pushes a product to other chambers.
        /// </summary>
        private ChamberType cChamberType;

        /// <summary>
        /// Shared WhiteBoard instance, fetched in the constructor before any handler is subscribed
        /// or any setter that uses it runs.
        /// </summary>
        private WhiteBoard WB;
        
        /// <summary>
        /// Cached clones built once in the image setters. MouseUp identifies them by reference, and
        /// setAktiv avoids disposing them, so these same instances must stay alive while the images
        /// are in use.
        /// </summary>
        private System.Drawing.Bitmap img_aktiv_Marked;
        private System.Drawing.Bitmap img_inaktiv_Marked;

        
        /// <summary>
        /// Folder of the executing assembly's first module, used as the base for every image and
        /// sound path.
        /// </summary>
        public String AppPath;

        public CChamber()
        {
            InitializeComponent();

            WB = WhiteBoard.GetInstance();
            // FullyQualifiedName is the module's file path, and GetDirectoryName strips the file
            // name so that only the folder remains.
            AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            // These handlers are subscribed on a shared singleton and are never unsubscribed in
            // the code shown.
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
            WB.COM.Online += new EventOnline(COM_Online);
            
            // Press and release are handled separately so that the output stays set only between
            // MouseDown and MouseUp.
            this.MouseDown += new MouseEventHandler(CChamber_MouseDown);
            this.MouseUp += new MouseEventHandler(CChamber_MouseUp);

            // StretchImage scales each bitmap to the control size, so the border drawn in image
            // pixels is scaled along with the image.
            SizeMode = PictureBoxSizeMode.StretchImage;
            this.Visible = true;
            cAktiv = false;
            // This runs before Chamber is assigned, so it writes into whichever slot the default
            // cChamber value maps to.
            setProduct(WB.Empty);
            
            // A change of the shared index makes every button re-sync its product, labels and
            // image through WB_IndexComboBoxChanged.
            WB.IndexComboBoxChanged += new CIndexComboBoxChanged(WB_IndexComboBoxChanged);

            TouchPad.RegisterControls(this);

        }
        /// <summary>
        /// Runs on the WhiteBoard event and is also called directly from setImg_aktiv with a null
        /// sender. Neither argument is read.
        /// </summary>
        private void WB_IndexComboBoxChanged(Object sender, EventArgs e)
        {
            // Pulls this chamber's product back from the shared store. An unlisted Chamber value
            // leaves cProduct unchanged.
            switch (cChamber)
            {
                case Chamber.Chamber1:
                    cProduct = WB.Chamber1_Product; break;
                case Chamber.Chamber2:
                    cProduct = WB.Chamber2_Product; break;
                case Chamber.Chamber3:
                    cProduct = WB.Chamber3_Product; break;
                case Chamber.Chamber4:
                    cProduct = WB.Chamber4_Product; break;
                case Chamber.Chamber5:
                    cProduct = WB.Chamber5_Product; break;
                case Chamber.Chamber6:
                    cProduct = WB.Chamber6_Product; break;
                case Chamber.Chamber7:
                    cProduct = WB.Chamber7_Product; break;
                case Chamber.Chamber8:
                    cProduct = WB.Chamber8_Product; break;
                case Chamber.Chamber9:
                    cProduct = WB.Chamber9_Product; break;
                case Chamber.Chamber10:
                    cProduct = WB.Chamber10_Product; break;
            }


            // Windows 1..100 and slots 1..32 are scanned. Empty windows and slots are skipped, and
            // each label for this chamber gets the stored product.
            for (Int32 i = 1; i < 101; i++)
            {
                // A null window means no window exists at that index, so its slots are not
                // visited.
                if (WB.P.getWindow(i) != null)
                {
                    for (Int32 j = 1; j < 33; j++)
                    {
                        if (WB.P.getWindow(i).getChamberText(j) != null)
                        {
                            // Only labels with this button's Chamber are written. The inner switch
                            // therefore always takes the cChamber branch and writes the same slot
                            // value that cProduct received above.
                            if(WB.P.getWindow(i).getChamberText(j).Chamber==cChamber)
                            {
                                switch (WB.P.getWindow(i).getChamberText(j).Chamber)
                                {
                                    case Chamber.Chamber1:
                                        WB.P.getWindow(i).getChamberText(j).Text = WB.Chamber1_Product; break;
                                    case Chamber.Chamber2:
                                        WB.P.getWindow(i).getChamberText(j).Text = WB.Chamber2_Product; break;
                                    case Chamber.Chamber3:
                                        WB.P.getWindow(i).getChamberText(j).Text = WB.Chamber3_Product; break;
                                    case Chamber.Chamber4:
                                        WB.P.getWindow(i).getChamberText(j).Text = WB.Chamber4_Product; break;
                                    case Chamber.Chamber5:
                                        WB.P.getWindow(i).getChamberText(j).Text = WB.Chamber5_Product; break;
                                    case Chamber.Chamber6:
                                        WB.P.getWindow(i).getChamberText(j).Text = WB.Chamber6_Product; break;
                                    case Chamber.Chamber7:
                                        WB.P.getWindow(i).getChamberText(j).Text = WB.Chamber7_Product; break;
                                    case Chamber.Chamber8:
                                        WB.P.getWindow(i).getChamberText(j).Text = WB.Chamber8_Product; break;
                                    case Chamber.Chamber9:
                                        WB.P.getWindow(i).getChamberText(j).Text = WB.Chamber9_Product; break;
                                    case Chamber.Chamber10:
                                        WB.P.getWindow(i).getChamberText(j).Text = WB.Chamber10_Product; break;
                                }
                            }
                        }
                    }
                }
            }
            // Example: if cProduct is "X" and Product_Chosen_A is "X", setAktiv(1) loads
            // img_aktiv, and any other value gives setAktiv(0). C# string == compares by value.
            if (cChamberType == ChamberType.TypeA)
            {
                if (cProduct == WB.Product_Chosen_A)
                    setAktiv(1);
                else
                    setAktiv(0);
            }
            else
            {
                // A Type B button is active whenever any B product is chosen, whatever its own
                // product is.
                if (WB.Product_Chosen_B != "")
                    setAktiv(1);
                else
                    setAktiv(0);
            }
        }

        /// <summary>
        /// Acts only while cAktiv is true, the same condition MouseDown checks, so a press and its
        /// release normally pair up.
        /// </summary>
        private void CChamber_MouseUp(Object sender, EventArgs e)
        {
            try
            {
                if (cAktiv)
                {
                    // The watchdog is refreshed both before and after the output write and the
                    // image reload.
                    WB.updateWatchdog();

                    // Release sends 0 to the same output, so the output is only held for as long
                    // as the button is pressed.
                    WB.SetDataToSend(UtdataID, UtdataPort, 0);
                    // Compares by reference to the cached marked bitmap, so only an image set in
                    // MouseDown is swapped back to its unmarked file.
                    if (Image == img_aktiv_Marked)
                    {
                        // The release loads a fresh bitmap from the file rather than reusing a
                        // cached unmarked copy.
                        System.Drawing.Bitmap b = new System.Drawing.Bitmap(AppPath + "\\" + img_aktiv);
                        Image = b;
                    }
                    else if (Image == img_inaktiv_Marked)
                    {
                        System.Drawing.Bitmap b = new System.Drawing.Bitmap(AppPath + "\\" + img_inaktiv);
                        Image = b;
                    }
                    this.Refresh();
                    WB.updateWatchdog();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CChamber.CChamber_MouseUp", ex.Message);
            }
        }

        /// <summary>
        /// The order of steps is: show the marked image, repaint at once so it is visible during
        /// the sleep, play the sound, set the output, wait, and then for Type B propagate the
        /// product.
        /// </summary>
        private void CChamber_MouseDown(Object sender, EventArgs e)
        {
            try
            {
                if (cAktiv)
                {
                    // While cAktiv is true this always shows the active marked bitmap, whichever
                    // state image was showing before.
                    Image = img_aktiv_Marked;
                    this.Refresh();
                    WB.PlaySound(AppPath + "\\" + cSoundFile);

                    WB.SetDataToSend(UtdataID, UtdataPort, cUtdataValue);
                    // Blocks the UI thread for 500 ms, with the output value held, before the
                    // product state is updated.
                    System.Threading.Thread.Sleep(500);
                    // Only Type B buttons propagate. A Type A press only sets the output and
                    // changes the image.
                    if (this.ChamberType == ChamberType.TypeB)
                    {
                        setProduct(WB.Product_Chosen_B);
                        // Uses the same ranges as the label scan, windows 1 to 100 and slots 1 to
                        // 32, with empty entries skipped.
                        for (Int32 nrWin = 1; nrWin < 101; nrWin++)
                        {
                            if (WB.P.getWindow(nrWin) != null)
                            {
                                for (Int32 x = 1; x < 33; x++)
                                {
                                    if (WB.P.getWindow(nrWin).getChamber(x) != null)
                                    {
                                        // Example: a Type B button on Chamber3 with
                                        // Product_Chosen_B "Y" and Product_Chosen_A "Y" gives
                                        // every Type A Chamber3 button the product "Y" and makes
                                        // it active. If Product_Chosen_A were "Z", each of them
                                        // would turn inactive.
                                        if (WB.P.getWindow(nrWin).getChamber(x).ChamberType == ChamberType.TypeA)
                                            if (WB.P.getWindow(nrWin).getChamber(x).Chamber == cChamber)
                                            {
                                                // Each matching Type A chamber is re-evaluated right
                                                // away, so its highlight follows the newly written
                                                // product.
                                                WB.P.getWindow(nrWin).getChamber(x).setProduct(WB.Product_Chosen_B);
                                                if (WB.P.getWindow(nrWin).getChamber(x).getProduct() == WB.Product_Chosen_A)
                                                    WB.P.getWindow(nrWin).getChamber(x).setAktiv(1);
                                                else
                                                    WB.P.getWindow(nrWin).getChamber(x).setAktiv(0);
                                            }
                                    }
                                    // Labels are checked independently of chambers at the same
                                    // slot index x, so a slot can hold both a chamber and a label.
                                    if (WB.P.getWindow(nrWin).getChamberText(x) != null)
                                    {
                                        if (WB.P.getWindow(nrWin).getChamberText(x).Chamber == cChamber)
                                            WB.P.getWindow(nrWin).getChamberText(x).Text = WB.Product_Chosen_B;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CChamber.CChamber_MouseDown", ex.Message);
            }
        }

        /// <summary>
        /// Linear search by the Name property over slots 1 to 32. It returns the first match, so if
        /// two chambers share a name, the lower slot wins. Example: a name found at slot 5 returns
        /// 5.
        /// </summary>
        private Int32 GetChamberPos(Int32 Win_pos, String InName)
        {
            for (Int32 i = 1; i <= 32; i++)
            {
                // Assumes window Win_pos and all 32 slots exist. An empty slot throws. The result
                // is 0 when the name is not found, and positions start at 1.
                if (WB.P.getWindow(Win_pos).getChamber(i).Name == InName)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Sender and arguments are ignored. The link coming online is treated as if every input
        /// had changed.
        /// </summary>
        private void COM_Online(Object sender, EventArgs e)
        {
            // When the link comes online, all 25 inputs are marked as changed, to force a full
            // refresh.
            Boolean[] newInDataAvaliable=new Boolean[25];
            for (Byte i = 0; i < 25; i++)
            {
                newInDataAvaliable[i] = true;
            }
            // The flag array goes straight to WB_InChanged, the same handler that receives
            // InDataChanged events.
            WB_InChanged(newInDataAvaliable);
        }
        #region Properties
        /// <summary>
        /// Declares its own Name backed by cName. Code that reaches this object through a Control
        /// reference reads Control.Name instead.
        /// </summary>
        public String Name
        {
            get { return cName; }
            set { cName = value; }
        }

        /// <summary>
        /// Only stores the value. The product and labels are not re-synced until setProduct or
        /// WB_IndexComboBoxChanged runs.
        /// </summary>
        public Chamber Chamber
        {
            get { return cChamber; }
            set { cChamber = value; }
        }

        public ChamberType ChamberType
        {
            get { return cChamberType; }
            set { cChamberType = value; }
        }

        /// <summary>
        /// The file check uses AppPath, so AppPath must already be set, as the constructor does.
        /// </summary>
        public String SoundFile
        {
            get { return cSoundFile; }
            set 
            { 
                try
                {
                    // A missing file stores "", and then PlaySound gets the application folder
                    // path.
                    if (WB.FileExists(AppPath + "\\" + value))
                        cSoundFile = value;
                    else
                        cSoundFile = "";
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("Chamber.SoundFile", ex.Message);
                }
            }
        }

        /// <summary>
        /// Each assignment registers the new ID as active. No call in this setter clears the
        /// registration of a previous ID.
        /// </summary>
        public Byte UtdataID
        {
            get { return cUtdataID; }
            set 
            {
                try
                {
                    cUtdataID = value;
                    // Registers the output ID as active each time it is assigned. Port and value
                    // have no such side effect.
                    WB.setAktivaUt(UtdataID, true);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CChamber.UtdataID", ex.Message);
                }
            }
        }

        /// <summary>
        /// Only stores the port. It takes effect on the next press or release, which read it
        /// through UtdataPort.
        /// </summary>
        public Byte UtdataPort
        {
            get { return cUtdataPort; }
            set 
            {
                try
                {
                    cUtdataPort = value;

                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CChamber.UtdataPort", ex.Message);
                }
            }
        }

        /// <summary>
        /// Read only by MouseDown. A release always sends 0 whatever this value is.
        /// </summary>
        public Byte UtdataValue
        {
            get { return cUtdataValue; }
            set 
            {
                try
                {
                    cUtdataValue = value;

                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("CChamber.UtdataValue", ex.Message);
                }
            }

        }

        /// <summary>
        /// Returns the local copy, which can differ from the WhiteBoard slot after another button
        /// with the same Chamber calls setProduct, until WB_IndexComboBoxChanged pulls the slot
        /// back.
        /// </summary>
        public String getProduct()
        {
            try
            {
                return cProduct;
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CChamber.getProduct", ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Writes both the local field and the matching WhiteBoard slot. Labels and the image are
        /// left as they are, so callers re-evaluate them afterwards.
        /// </summary>
        public void setProduct(String mess)
        {
            try
            {
                cProduct = mess;
                switch (cChamber)
                {
                    case Chamber.Chamber1:
                        WB.Chamber1_Product = cProduct;
                        break;
                    case Chamber.Chamber2:
                        WB.Chamber2_Product = cProduct;
                        break;
                    case Chamber.Chamber3:
                        WB.Chamber3_Product = cProduct;
                        break;
                    case Chamber.Chamber4:
                        WB.Chamber4_Product = cProduct;
                        break;
                    case Chamber.Chamber5:
                        WB.Chamber5_Product = cProduct;
                        break;
                    case Chamber.Chamber6:
                        WB.Chamber6_Product = cProduct;
                        break;
                    case Chamber.Chamber7:
                        WB.Chamber7_Product = cProduct;
                        break;
                    case Chamber.Chamber8:
                        WB.Chamber8_Product = cProduct;
                        break;
                    case Chamber.Chamber9:
                        WB.Chamber9_Product = cProduct;
                        break;
                    case Chamber.Chamber10:
                        WB.Chamber10_Product = cProduct;
                        break;
                }
            }
            catch (Exception ex)
            {

                WB.NotifyAboutError("CChamber.setProduct", ex.Message);
            }
        }

        public String getImg_aktiv()
        {
            try
            {
                return img_aktiv;
            }
            catch (Exception ex)
            {

                WB.NotifyAboutError("CChamber.getImg_aktiv", ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Does nothing but show a message when the file is missing, leaving the previous name and
        /// marked bitmap in place.
        /// </summary>
        public void setImg_aktiv(String mess)
        {
            try
            {
                if (WB.FileExists(AppPath + "\\" + mess))
                {
                    img_aktiv = mess;
                    
                    // The original file is loaded and cloned, and the border is drawn on the clone
                    // only.
                    System.Drawing.Bitmap OriginalImg = new System.Drawing.Bitmap(AppPath + "\\" + img_aktiv);
                    // The clone gets an 8-pixel blue border and is shown while the button is
                    // pressed; the original file is reloaded on release.
                    img_aktiv_Marked = (System.Drawing.Bitmap)OriginalImg.Clone();
                    System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Blue, 8);
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img_aktiv_Marked);
                    // The pen is centred on the rectangle edges, so about half its width falls
                    // inside the image.
                    g.DrawRectangle(pen, 0, 0, img_aktiv_Marked.Width, img_aktiv_Marked.Height);

                    // Only the active image triggers re-evaluation, so set the inactive image
                    // first, or setAktiv(0) may look for an unset image.
                    WB_IndexComboBoxChanged(null, EventArgs.Empty);
                }
                else
                    MessageBox.Show("Can not find the image: " + mess);
                
            }
            catch (Exception ex)
            {

                WB.NotifyAboutError("CChamber.setImg_aktiv", ex.Message);
            }
        }

        public String getImg_inaktiv()
        {
            try
            {
                return img_inaktiv;
            }
            catch (Exception ex)
            {

                WB.NotifyAboutError("CChamber.getImg_inaktiv", ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Unlike setImg_aktiv, this does not re-evaluate the state, so the shown image changes
        /// only on the next setAktiv call.
        /// </summary>
        public void setImg_inaktiv(string mess)
        {
            try
            {
                if (WB.FileExists(AppPath + "\\" + mess))
                {
                    img_inaktiv = mess;

                    System.Drawing.Bitmap OriginalImg = new System.Drawing.Bitmap(AppPath + "\\" + img_inaktiv);
                    img_inaktiv_Marked = (System.Drawing.Bitmap)OriginalImg.Clone();
                    System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Blue, 8);
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img_inaktiv_Marked);
                    g.DrawRectangle(pen, 0, 0, img_inaktiv_Marked.Width, img_inaktiv_Marked.Height);
                }
                else
                    MessageBox.Show("Can not find the image: " + mess);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CChamber.setImg_inaktiv", ex.Message);
            }
        }

        /// <summary>
        /// Reports the flag that MouseDown and MouseUp check, set only through setAktiv.
        /// </summary>
        public Boolean getAktiv()
        {
            try
            {
                return cAktiv;
            }
            catch (Exception ex)
            {

                WB.NotifyAboutError("CChamber.getAktiv", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Each call loads a new bitmap from the file. Only 0 and 1 change cAktiv and select an
        /// image.
        /// </summary>
        public void setAktiv(Int32 aktiv)
        {
            try
            {
                String img = "";
                // Values other than 0 and 1 leave cAktiv unchanged and look for the path
                // "AppPath\", which shows the not-found message.
                if (aktiv == 1)
                {
                    cAktiv = true;
                    img = img_aktiv;
                }
                else if (aktiv == 0)
                {
                    cAktiv = false;
                    img = img_inaktiv;
                }

                if (WB.FileExists(AppPath + "\\" + img))
                {
                    System.Drawing.Bitmap b = new System.Drawing.Bitmap(AppPath + "\\" + img);
                    System.Drawing.Image old = Image;
                    Image = b;
                    // The previous image is disposed unless it is one of the cached marked
                    // bitmaps, which MouseDown reuses and MouseUp compares by reference.
                    if (old != null && old != img_aktiv_Marked && old != img_inaktiv_Marked)
                        old.Dispose();
                    this.Refresh();
                }
                else
                    MessageBox.Show("Can not find the image: " + img);

            }
            catch (Exception ex)
            {

                WB.NotifyAboutError("CChamber.setAktiv", ex.Message);
            }
        }
        #endregion

        #region InitializeComponet
        /// <summary>
        /// Empty, so the constructor's call to it does nothing.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion

        #region WB_InChanged
        /// <summary>
        /// Empty body, so input changes from InDataChanged and the full refresh from COM_Online
        /// have no effect on this control.
        /// </summary>
        private void WB_InChanged(Boolean[] nyIndataID)
        {
        }
        #endregion
    }


}
