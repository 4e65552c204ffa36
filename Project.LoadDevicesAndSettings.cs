/*
 * Builds the controls and device settings of one project window from XML elements, with one loader
 * per kind of element. Most loaders share the same shape: check that WinID lies in 1..101 and that
 * getWindow returns a window, then scan the children for the number element. That scan creates the
 * object and hands it to the window's add method when the number is in 1..32. A second scan copies
 * the remaining child values into the same object. The loaders share the WB object for
 * ScaleFactor, the Victron link, SetDataToSend and NotifyAboutError. Every loader catches its own
 * exceptions and reports them through NotifyAboutError, so no exception reaches the caller.
 */
using System;
using System.Xml;
using System.Drawing;
using JalnoNia.VideoComponent;
using System.Windows.Forms;


namespace JalnoNia
{
    public partial class Project
    {

        #region Load regulator
        /// <summary>
        /// Reads one regulator element into a CRegulator for window WinID. The first pass needs the
        /// RNr child to create and register the regulator. The second pass fills in its byte-sized
        /// data IDs, ports, tolerance and minimum temperature. Only the heater output port also
        /// makes an outgoing call, through WB.SetDataToSend.
        /// </summary>
        private void LoadRegulator(XmlNode node, int WinID)
        {
            // RegNr and Regulator stay 0 and null unless an RNr child is found, and the second
            // pass below is skipped in that case. A regulator element without RNr therefore
            // changes nothing.
            int RegNr = 0;
            CRegulator Regulator = null;
            try
            {
                // If the window id is outside 1..101 or the window does not exist, the method
                // returns without touching anything and reports no error.
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "RNr":
                                // A non-numeric RNr makes Convert.ToInt32 throw a FormatException.
                                // Control then jumps to the outer catch before any regulator is
                                // created.
                                RegNr = Convert.ToInt32(n.InnerXml);
                                Regulator = new CRegulator();
                                // The regulator is created for any RNr value but registered only
                                // for 1..32. If an element holds two RNr children, each creates
                                // and registers its own regulator, and the second pass fills only
                                // the last one.
                                if ((RegNr >= 1) && (RegNr <= 32)) getWindow(WinID).addRegulator(RegNr, Regulator);
                                break;
                        }
                    }
                    // The second pass runs after registration, so the add call has already
                    // happened by the time the fields are set. It requires only RegNr > 0, which
                    // is a weaker test than the 1..32 range used for registration.
                    if ((RegNr > 0) && (Regulator != null))
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                // Name is accepted but not stored, so the text only helps a person
                                // reading the XML.
                                case "Name":
                                    break;
                                case "Temp_Tollerans":
                                    // Convert.ToByte accepts only whole numbers 0..255. For
                                    // example "300" throws an OverflowException and "" or "2.5"
                                    // throws a FormatException. Any of these ends the loop in the
                                    // outer catch, and fields set before it stay set.
                                    Regulator.Temp_Tollerans = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InBOILERdataID":
                                    Regulator.InBOILERdataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InBOILERdataPort":
                                    Regulator.InBOILERdataPort = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InBOILERmintemp":
                                    Regulator.InBOILER_MIN_TEMP = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InCURRENT_TEMPdataID":
                                    Regulator.InCURRENT_TEMPdataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InCURRENT_TEMPdataPort":
                                    Regulator.InCURRENT_TEMPdataPort = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InDAY_TEMPdataID":
                                    Regulator.InDAY_TEMPdataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InDAY_TEMPdataPort":
                                    Regulator.InDAY_TEMPdataPort = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InDAY_TEMP_STEPdataID":
                                    Regulator.InDAY_TEMP_STEPdataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InDAY_TEMP_STEPdataPort":
                                    Regulator.InDAY_TEMP_STEPdataPort = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InNIGHT_TEMPdataID":
                                    Regulator.InNIGHT_TEMPdataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InNIGHT_TEMPdataPort":
                                    Regulator.InNIGHT_TEMPdataPort = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InNIGHT_TEMP_STEPdataID":
                                    Regulator.InNIGHT_TEMP_STEPdataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InNIGHT_TEMP_STEPdataPort":
                                    Regulator.InNIGHT_TEMP_STEPdataPort = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InNIGHT_INTERVALLdataID":
                                    Regulator.InNIGHT_INTERVALLdataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InNIGHT_INTERVALLdataPort":
                                    Regulator.InNIGHT_INTERVALLdataPort = Convert.ToByte(n.InnerXml);
                                    break;

                                case "InNIGHT_MODEdataID":
                                    Regulator.InNIGHT_MODEdataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InNIGHT_MODEdataPort":
                                    Regulator.InNIGHT_MODEdataPort = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InDAY_MODEdataID":
                                    Regulator.InDAY_MODEdataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InDAY_MODEdataPort":
                                    Regulator.InDAY_MODEdataPort = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InAUTO_MODEdataID":
                                    Regulator.InAUTO_MODEdataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "InAUTO_MODEdataPort":
                                    Regulator.InAUTO_MODEdataPort = Convert.ToByte(n.InnerXml);
                                    break;
                                case "UtHEATERdataID":
                                    Regulator.UtHEATERdataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "UtHEATERdataPort":
                                    Regulator.UtHEATERdataPort = Convert.ToByte(n.InnerXml);
                                    // This call uses whatever UtHEATERdataID holds at this moment.
                                    // UtHEATERdataID must therefore come before UtHEATERdataPort
                                    // among the children, or the call goes out with the ID's
                                    // earlier value. The value sent is always 0.
                                    WB.SetDataToSend(Regulator.UtHEATERdataID, Regulator.UtHEATERdataPort, 0);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reports the exception message under this loader's name and returns. A regulator
                // that was already registered keeps any fields read before the failure.
                WB.NotifyAboutError("Project.LoadRegulator", e.Message);
            }
        }
        #endregion

        #region LoadValueTextSettings

        /// <summary>
        /// Reads one value-text element into a CValueTextImgSettings, using the same two-pass
        /// pattern keyed on VTSNr. It covers up to eight texts, two image strings, colours, font
        /// size and position. Unlike the other loaders, most fields here are guarded against empty
        /// text, and a bad colour is reported without stopping the rest of the element.
        /// </summary>
        private void LoadValueTextSettings(XmlNode node,int WinID)
        {
            int VTSnr=0;
            // The same r, g and b locals serve both the BackColor and FrontColor cases, and each
            // case assigns all three before using them.
            byte r, g, b;
            CValueTextImgSettings VTSsettings = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "VTSNr":
                                VTSnr = Convert.ToInt32(n.InnerXml);
                                VTSsettings = new CValueTextImgSettings();
                                // Registration needs VTSNr in 1..32. Any other number still gets a
                                // settings object, but it is not added to the window.
                                if ((VTSnr >= 1) && (VTSnr <= 32)) getWindow(WinID).addValueTextImgSettings(VTSnr, VTSsettings);
                                break;
                        }
                    }
                    // Only VTSnr > 0 is required here, so the fields are filled for every positive
                    // number.
                    if ((VTSnr > 0) && (VTSsettings != null))
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "Name":
                                    break;
                                case "Text1":
                                    // Empty text leaves Text1 at the value CValueTextImgSettings
                                    // starts with. Non-empty text is passed through
                                    // WB.StringCompensate_SingelANDToDoubleAND before it is
                                    // stored, and Text2 to Text8 follow the same rule. InnerXml
                                    // returns markup, so entities such as &amp; arrive in escaped
                                    // form.
                                    if (n.InnerXml != "") VTSsettings.Text1 = WB.StringCompensate_SingelANDToDoubleAND(n.InnerXml);
                                    break;
                                case "Text2":
                                    if (n.InnerXml != "") VTSsettings.Text2 = WB.StringCompensate_SingelANDToDoubleAND(n.InnerXml);
                                    break;
                                case "Text3":
                                    if (n.InnerXml != "") VTSsettings.Text3 = WB.StringCompensate_SingelANDToDoubleAND(n.InnerXml);
                                    break;
                                case "Text4":
                                    if (n.InnerXml != "") VTSsettings.Text4 = WB.StringCompensate_SingelANDToDoubleAND(n.InnerXml);
                                    break;
                                case "Text5":
                                    if (n.InnerXml != "") VTSsettings.Text5 = WB.StringCompensate_SingelANDToDoubleAND(n.InnerXml);
                                    break;
                                case "Text6":
                                    if (n.InnerXml != "") VTSsettings.Text6 = WB.StringCompensate_SingelANDToDoubleAND(n.InnerXml);
                                    break;
                                case "Text7":
                                    if (n.InnerXml != "") VTSsettings.Text7 = WB.StringCompensate_SingelANDToDoubleAND(n.InnerXml);
                                    break;
                                case "Text8":
                                    if (n.InnerXml != "") VTSsettings.Text8 = WB.StringCompensate_SingelANDToDoubleAND(n.InnerXml);
                                    break;
                                case "NedtrycktID":
                                    // NedtrycktID must fit a byte (0..255). An out-of-range or
                                    // non-numeric value throws and is caught by the outer handler,
                                    // which ends the scan.
                                    if (n.InnerXml != "") VTSsettings.NedtrycktID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "Img":
                                    // Only the image string is stored here; nothing in this loader
                                    // opens the file.
                                    if (n.InnerXml != "") VTSsettings.LeftImageStr = n.InnerXml;
                                    break;
                                case "Img2":
                                    if (n.InnerXml != "") VTSsettings.RightImageStr = n.InnerXml;
                                    break;
                                case "BackColor":
                                    // The inner try keeps a faulty colour from ending the whole
                                    // scan. It is reported under its own name, and the loop goes
                                    // on with the next child.
                                    try
                                    {
                                        // The colour's first three child nodes are read by
                                        // position as red, green and blue, whatever their element
                                        // names. For example, children 255, 128 and 0 give an
                                        // opaque orange through Color.FromArgb. If a child is
                                        // missing, the XmlNodeList indexer yields null, and the
                                        // resulting NullReferenceException lands in the inner
                                        // catch.
                                        r = Convert.ToByte(n.ChildNodes[0].InnerXml);
                                        g = Convert.ToByte(n.ChildNodes[1].InnerXml);
                                        b = Convert.ToByte(n.ChildNodes[2].InnerXml);
                                        VTSsettings.BackColor = Color.FromArgb(r, g, b);
                                    }
                                    catch (Exception e)
                                    {
                                        WB.NotifyAboutError("Project.LoadValueTextImgSettings.BackColor", e.Message);
                                    }
                                    break;
                                case "FrontColor":
                                    try
                                    {
                                        r = Convert.ToByte(n.ChildNodes[0].InnerXml);
                                        g = Convert.ToByte(n.ChildNodes[1].InnerXml);
                                        b = Convert.ToByte(n.ChildNodes[2].InnerXml);
                                        VTSsettings.ForeColor = Color.FromArgb(r, g, b);
                                    }
                                    catch (Exception e)
                                    {
                                        WB.NotifyAboutError("Project.LoadValueTextImgSettings.FrontColor", e.Message);
                                    }
                                    break;
                                case "FontSize":
                                    // The size text is parsed as a decimal in the current culture
                                    // and multiplied by WB.ScaleFactor. For example, "12" with a
                                    // ScaleFactor of 1.5 gives an 18-point sans-serif font. A size
                                    // that works out to zero or less makes the Font constructor
                                    // throw an ArgumentException, which the outer catch handles.
                                    if (n.InnerXml != "") VTSsettings.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(n.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                    break;
                                case "X":
                                    // X and Y are used as given and not multiplied by ScaleFactor,
                                    // unlike the font size above.
                                    if (n.InnerXml != "") VTSsettings.Left = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Y":
                                    if (n.InnerXml != "") VTSsettings.Top = Convert.ToInt32(n.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Handles everything outside the two colour cases, such as a bad number or font.
                // It reports under the loader's name and abandons the children that remain.
                WB.NotifyAboutError("Project.LoadValueTextImgSettings", e.Message);
            }
        }

        #endregion

        #region LoadValdatorAutomatikSettings
        /// <summary>
        /// Registers a CValdatorAutomatik under VALDATORNr (1..32). The second pass reads no fields, so
        /// only the registration has any effect.
        /// </summary>
        private void LoadValdatorAutomatikSettings(XmlNode node, int WinID)
        {
            // RANAnr stays 0 without a VALDATORNr child, and in that case nothing is created or
            // registered.
            int RANAnr = 0;
            CValdatorAutomatik RANAsettings = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "VALDATORNr":
                                RANAnr = Convert.ToInt32(n.InnerXml);
                                RANAsettings = new CValdatorAutomatik();
                                // Only numbers 1..32 reach addValdatorAuoSettings. A number
                                // outside that range still creates an object, but the window never
                                // receives it.
                                if ((RANAnr >= 1) && (RANAnr <= 32)) getWindow(WinID).addValdatorAuoSettings(RANAnr, RANAsettings);
                                break;
                        }
                    }
                    // Both conditions hold only when a VALDATORNr child was seen, even if its
                    // number was out of range.
                    if ((RANAnr > 0) && (RANAsettings != null))
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "Name":
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.LoadValdatorAutoSettings", e.Message);
            }
        }
        #endregion

        #region LoadEvnetorSettings
        /// <summary>
        /// Registers a CEvnetor under EvnetorNr (1..32). As with LoadValdatorAutomatikSettings, the
        /// second pass sets no fields.
        /// </summary>
        private void LoadEvnetorSettings(XmlNode node, int WinID)
        {
            // BERLXnr stays 0 without an EvnetorNr child, so the method then does nothing apart
            // from the window check.
            int BERLXnr = 0;
            CEvnetor BERLXsettings = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "EvnetorNr":
                                BERLXnr = Convert.ToInt32(n.InnerXml);
                                BERLXsettings = new CEvnetor();
                                // The same 1..32 rule applies here as for the other loaders. Each
                                // EvnetorNr child registers a separate new CEvnetor.
                                if ((BERLXnr >= 1) && (BERLXnr <= 32)) getWindow(WinID).addEvnetorSettings(BERLXnr, BERLXsettings);
                                break;
                        }
                    }
                    if ((BERLXnr > 0) && (BERLXsettings != null))
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "Name":
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error text names the ValdatorAuto loader even though this is the Evnetor loader.
                WB.NotifyAboutError("Project.LoadValdatorAutoSettings", e.Message);
            }
        }
        #endregion

        #region LoadVictronComport, LoadVictronButtons, LoadVictronLeds, LoadVictronValueTextImage, LoadVictronValueLabel
        
        /// <summary>
        /// Sets up the shared WB.Victron link from a ComPort element. Unlike the other loaders, it
        /// does not check the window id, and it registers nothing with a window.
        /// </summary>
        private void LoadVictronComPort(XmlNode node, int WinID)
        {
            try
            {               
                // WB.Victron is created only once, with COM1 as its first port name. Later calls
                // reuse the existing object and only change its port.
                if(WB.Victron == null) WB.Victron = new CVictron("COM1");
                foreach (XmlNode n in node.ChildNodes)
                {
                    switch (n.Name)
                    {
                        case "ComPort":
                            // The element's text becomes the number after "COM", so "3" gives
                            // "COM3". Start is called once for each ComPort child, right after the
                            // name is set.
                            WB.Victron.setPortName("COM" + n.InnerXml);
                            WB.Victron.Start();
                            break;
                    }
                }                 
            }
            catch (Exception e)
            {
                // Failures from setPortName or Start, such as a port that cannot be opened, are
                // reported here rather than passed to the caller.
                WB.NotifyAboutError("Project.LoadVictronComPort", e.Message);
            }
        }

   
        /// <summary>
        /// Reads one Victron button, keyed on its Nr child. It fills the name, the state the button
        /// selects, the images, the sound file and the bounds in the second pass.
        /// </summary>
        private void LoadVictronButtons(XmlNode node, int WinID)
        {
            int BtnNr = 0;
            CVictronButtons VictronBtn = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "Nr":
                                // A non-numeric Nr throws here, and the outer catch reports it
                                // before any button exists.
                                BtnNr = Convert.ToInt32(n.InnerXml);
                                VictronBtn = new CVictronButtons();
                                // Buttons numbered outside 1..32 are created but not added to the
                                // window.
                                if ((BtnNr >= 1) && (BtnNr <= 32)) getWindow(WinID).addVictronButton(BtnNr, VictronBtn);
                                break;
                        }
                    }
                    if ((BtnNr > 0) && (VictronBtn != null))
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "Name":
                                    // Name is stored as given, even when it is empty.
                                    VictronBtn.Name = n.InnerXml;
                                    break;
                                case "Type":
                                    // Type must match one of these four texts exactly, including
                                    // case and spaces. Anything else leaves ButtonType at whatever
                                    // CVictronButtons starts with.
                                    if (n.InnerXml == "Charger only") VictronBtn.ButtonType = E_VictronState.CHARGE_ONLY;
                                    if (n.InnerXml == "Inverter only") VictronBtn.ButtonType = E_VictronState.INVERTER_ONLY;
                                    if (n.InnerXml == "On") VictronBtn.ButtonType = E_VictronState.ON;
                                    if (n.InnerXml == "Off") VictronBtn.ButtonType = E_VictronState.OFF;
                                    break;
                                case "Img":
                                    // The images and the sound file are kept only when their text
                                    // is non-empty, so an empty element keeps the default value.
                                    if (n.InnerXml != "") VictronBtn.Img = n.InnerXml;
                                    break;
                                case "Img2":
                                    if (n.InnerXml != "") VictronBtn.Img2 = n.InnerXml;
                                    break;
                                case "Sound":
                                    if (n.InnerXml != "") VictronBtn.SoundFile = n.InnerXml;
                                    break;
                                case "X":
                                    // The bounds have no empty-text guard, so "" throws a
                                    // FormatException. The outer catch then ends the scan, leaving
                                    // any later children unread.
                                    VictronBtn.Left = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Y":
                                    VictronBtn.Top = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Width":
                                    VictronBtn.Width = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Height":
                                    VictronBtn.Height = Convert.ToInt32(n.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.LoadVictronButtons", e.Message);
            }
        }

        /// <summary>
        /// Reads one Victron LED, keyed on Nr, with the same two-pass pattern. Type picks which
        /// inverter indicator the LED shows.
        /// </summary>
        private void LoadVictronLeds(XmlNode node, int WinID)
        {
            int LedNr = 0;
            CVictronLed VictronLed = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "Nr":
                                // As with the other loaders, the number must parse as an integer,
                                // or the outer catch ends the method.
                                LedNr = Convert.ToInt32(n.InnerXml);
                                VictronLed = new CVictronLed();                             
                                // Numbers outside 1..32 still produce a CVictronLed, but it is not
                                // added to the window.
                                if ((LedNr >= 1) && (LedNr <= 32)) getWindow(WinID).addVictronLed(LedNr, VictronLed);
                                break;
                        }
                    }
                    if ((LedNr > 0) && (VictronLed != null))
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "Name":
                                    VictronLed.Name = n.InnerXml;
                                    break;
                                case "Type":
                                    // Each recognised text sets the matching E_LedType value; the
                                    // member names are used exactly as declared. Unrecognised
                                    // text, including different case, leaves LedType unchanged.
                                    if (n.InnerXml == "LED_MAINS") VictronLed.LedType = E_LedType.LED_MAINS;
                                    if (n.InnerXml == "LED_ABSORPTION") VictronLed.LedType = E_LedType.LED_ABSTORTION;
                                    if (n.InnerXml == "LED_BULK") VictronLed.LedType = E_LedType.LED_BULK;
                                    if (n.InnerXml == "LED_FLOAT") VictronLed.LedType = E_LedType.LED_FLOAT;
                                    if (n.InnerXml == "LED_INVERTER") VictronLed.LedType = E_LedType.LED_INVERTER;
                                    if (n.InnerXml == "LED_OVERLOAD") VictronLed.LedType = E_LedType.LED_OVERLOAD;
                                    if (n.InnerXml == "LED_LOW_BAT") VictronLed.LedType = E_LedType.LED_LOW_BAT;
                                    if (n.InnerXml == "LED_TEMP") VictronLed.LedType = E_LedType.LED_TEMP;
                                    break;

                                case "Img":
                                    if (n.InnerXml != "") VictronLed.Img = n.InnerXml;
                                    break;
                                case "Img2":
                                    if (n.InnerXml != "") VictronLed.Img2 = n.InnerXml;
                                    break;
                                case "X":
                                    // Like the button bounds, these values need integer text, and
                                    // an empty element throws into the outer catch.
                                    VictronLed.Left = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Y":
                                    VictronLed.Top = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Width":
                                    VictronLed.Width = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Height":
                                    VictronLed.Height = Convert.ToInt32(n.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.LoadVictronLed", e.Message);
            }
        }

        /// <summary>
        /// Reads one adjustable Victron value display, keyed on Nr. It fills texts, the setting
        /// Type, the bit and value limits with their start and step, images, colours, font and
        /// bounds.
        /// </summary>
        private void LoadVictronValueTextImage(XmlNode node, int WinID)
        {
            int Nr = 0;           
            byte r, g, b;
            CVictronValueTextImg VictronValueText = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "Nr":
                                Nr = Convert.ToInt32(n.InnerXml);
                                VictronValueText = new CVictronValueTextImg();
                                // The object is built for any parsed Nr but registered only for
                                // 1..32.
                                if ((Nr >= 1) && (Nr <= 32)) getWindow(WinID).addVictronValueText(Nr, VictronValueText);
                                break;
                        }
                    }
                    // The second pass runs for every positive Nr, whether or not the object was
                    // registered.
                    if ((Nr > 0) && (VictronValueText != null))
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "Name":
                                    break;
                                case "Text1":
                                    if (n.InnerXml != "") VictronValueText.Text1 = n.InnerXml;
                                    break;
                                case "Text2":
                                    if (n.InnerXml != "") VictronValueText.Text3 = n.InnerXml;
                                    break;
                                // Type is matched by exact text. A text with no match leaves Type
                                // as CVictronValueTextImg sets it.
                                case "Type":
                                    if (n.InnerXml == "MaxCurrent") VictronValueText.Type = VitronSettingsType.MAX_CURRENT;
                                    if (n.InnerXml == "ShoreCurrent") VictronValueText.Type = VitronSettingsType.SHORE_CURRENT;
                                    if (n.InnerXml == "AcOut") VictronValueText.Type = VitronSettingsType.MAX_CURRENT;
                                    break;
                                case "BitMax":
                                    // BitMax, BitMin, ValueMax, ValueMin and Step are parsed as
                                    // Int32 and skipped when empty, so absent limits keep their
                                    // defaults.
                                    if (n.InnerXml != "") VictronValueText.BitMax = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "BitMin":
                                    if (n.InnerXml != "") VictronValueText.BitMin = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "ValueMax":
                                    if (n.InnerXml != "") VictronValueText.ValueMax = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "ValueMin":
                                    if (n.InnerXml != "") VictronValueText.ValueMin = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "BitStart":
                                    // BitStart is parsed as a byte and stored in BitValue, so it
                                    // must lie in 0..255.
                                    if (n.InnerXml != "") VictronValueText.BitValue = Convert.ToByte(n.InnerXml);
                                    break;
                                case "Step":
                                    if (n.InnerXml != "") VictronValueText.BitStep = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Img":
                                    if (n.InnerXml != "") VictronValueText.LeftImageStr = n.InnerXml;
                                    break;
                                case "Img2":
                                    if (n.InnerXml != "") VictronValueText.RightImageStr = n.InnerXml;
                                    break;
                                case "BackColor":
                                    // Unlike LoadValueTextSettings, there is no inner try here. A
                                    // colour with fewer than three children, or a part above 255,
                                    // jumps to the outer catch, and the remaining children are not
                                    // read.
                                    r = Convert.ToByte(n.ChildNodes[0].InnerXml);
                                    g = Convert.ToByte(n.ChildNodes[1].InnerXml);
                                    b = Convert.ToByte(n.ChildNodes[2].InnerXml);
                                    VictronValueText.BackColor = Color.FromArgb(r, g, b);
                                    break;
                                case "FrontColor":
                                    r = Convert.ToByte(n.ChildNodes[0].InnerXml);
                                    g = Convert.ToByte(n.ChildNodes[1].InnerXml);
                                    b = Convert.ToByte(n.ChildNodes[2].InnerXml);
                                    VictronValueText.ForeColor = Color.FromArgb(r, g, b);
                                    break;
                                case "FontSize":
                                    // There is no empty-text guard, so an empty FontSize throws.
                                    // Otherwise the size is scaled in the same way: "10" with a
                                    // ScaleFactor of 2 gives a 20-point font.
                                    VictronValueText.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(n.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                    break;
                                case "X":
                                    VictronValueText.Left = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Y":
                                    VictronValueText.Top = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Width":
                                    VictronValueText.Width = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Height":
                                    VictronValueText.Height = Convert.ToInt32(n.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reports under this loader's name. A display that was already registered keeps
                // only the fields read before the failure.
                WB.NotifyAboutError("Project.LoadVictronValueTextImage", e.Message);
            }
        }

        /// <summary>
        /// Builds one DC readout under Nr (1..32); Type picks the value of the inverter's DC frame.
        /// </summary>
        private void LoadVictronValueLabel(XmlNode node, int WinID)
        {
            // Nr stays 0 without an Nr child, and in that case no label is created.
            int Nr = 0;
            CVictronValueLabel VictronValueLabel = null;

            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "Nr":
                                Nr = Convert.ToInt32(n.InnerXml);
                                VictronValueLabel = new CVictronValueLabel();
                                // As in the other loaders, only 1..32 is registered.
                                if ((Nr >= 1) && (Nr <= 32)) getWindow(WinID).addVictronValueLabel(Nr, VictronValueLabel);
                                break;
                        }
                    }
                    if ((Nr > 0) && (VictronValueLabel != null))
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "Type":
                                    // Three texts are recognised, each matched exactly. Any other
                                    // text leaves ValueType at the default of CVictronValueLabel.
                                    if (n.InnerXml == "DcVoltage") VictronValueLabel.ValueType = E_VictronValues.DC_VOLTAGE;
                                    if (n.InnerXml == "DcCurrentUsed") VictronValueLabel.ValueType = E_VictronValues.DC_CURRENT_USED;
                                    if (n.InnerXml == "DcCurrentFromCharger") VictronValueLabel.ValueType = E_VictronValues.DC_CURRENT_FROM_CHARGER;
                                    break;
                                case "X":
                                    // The label's bounds are its only other settings, and each one
                                    // must be integer text.
                                    VictronValueLabel.Left = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Y":
                                    VictronValueLabel.Top = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Width":
                                    VictronValueLabel.Width = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Height":
                                    VictronValueLabel.Height = Convert.ToInt32(n.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.LoadVictronValueLabel", e.Message);
            }
        }
        #endregion
   
        #region Load VideoPanel
        /// <summary>
        /// Builds one video panel for window WinID. The panel's constructor needs the default
        /// device number, so that value is read in its own pass before the panel is created. The
        /// panel is then registered by Nr and given its bounds.
        /// </summary>
        private void LoadVideoPanel(XmlNode node, int WinID)
        {           
            int VideoPanelNr = 0;
            int DefaultDeviceNr = 0;

            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "DefaultDeviceNr":
                                // If there is no DefaultDeviceNr child, the panel is built with 0.
                                // A non-numeric value throws before any panel exists.
                                DefaultDeviceNr = Convert.ToInt32(n.InnerXml);
                                break;
                        }
                    }

                    // The panel is constructed even when the element has no Nr child. Such a panel
                    // is never registered, and its bounds are never set.
                    VideoPanel VP = new VideoPanel(DefaultDeviceNr);

                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "Nr":
                                VideoPanelNr = Convert.ToInt32(n.InnerXml);
                                // Each Nr child in 1..32 registers this same VP instance. Two Nr
                                // children therefore place one panel under two numbers.
                                if ((VideoPanelNr >= 1) && (VideoPanelNr <= 32)) getWindow(WinID).addVideoPanel(VideoPanelNr, VP);
                                break;
                        }
                    }



                    // VideoPanelNr holds the last Nr read. The bounds are applied whenever that
                    // value is positive, even if it was outside 1..32 and nothing was registered.
                    if ((VideoPanelNr > 0) && (VP != null))
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "X":
                                    VP.Left = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Y":
                                    VP.Top = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Width":
                                    VP.Width = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Height":
                                    VP.Height = Convert.ToInt32(n.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.LoadVideoPanel", e.Message);
            }
        }


        /// <summary>
        /// Builds one CVideoCE for window WinID. The object is created before the number is known,
        /// given a name derived from the window and number, registered by Nr, and then given its
        /// bounds.
        /// </summary>
        private void LoadVideoCE(XmlNode node, int WinID)
        {
            int VideoCENr = 0;

            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    // VC exists before the scan, so a missing or invalid Nr leaves it unnamed and
                    // unregistered.
                    CVideoCE VC = new CVideoCE();

                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "Nr":
                                VideoCENr = Convert.ToInt32(n.InnerXml);
                                if ((VideoCENr >= 1) && (VideoCENr <= 32)) 
                                {
                                    // The name combines the window id and the number. For example,
                                    // WinID 2 and Nr 5 give "Window2 Nr5". A second valid Nr child
                                    // renames the same object and registers it again under the new
                                    // number.
                                    VC.name = "Window" + WinID.ToString() + " Nr" + VideoCENr.ToString();
                                    getWindow(WinID).addVideoCE(VideoCENr, VC);
                                }
                                    break;
                        }
                    }



                    // The bounds are applied when the last Nr read was positive. Since VC is
                    // always assigned here, only VideoCENr decides.
                    if ((VideoCENr > 0) && (VC != null))
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "X":
                                    VC.Left = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Y":
                                    VC.Top = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Width":
                                    VC.Width = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Height":
                                    VC.Height = Convert.ToInt32(n.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from this loader, such as a non-numeric Nr or bound, are reported and end
                // the method, so later children are left unread.
                WB.NotifyAboutError("Project.LoadVideoPanel", e.Message);
            }
        }
        #endregion

    }

}
