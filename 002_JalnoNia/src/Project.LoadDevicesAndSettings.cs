/*
 * Reads per-window device and display settings from XML nodes and turns them into objects held by
 * the project's windows. Most loaders follow one pattern: check that WinID is between 1 and 101
 * and that getWindow returns a window, scan the children once for the slot number, create the
 * object and register it with the window when the number is 1 to 32, then scan the same children
 * again to fill the object's fields from their inner text. The object is registered before it is
 * filled, so the second pass changes the instance the window already holds. Each loader catches
 * its own exceptions and reports them through WB.NotifyAboutError, so a bad node never propagates
 * to the caller. The COM port loader instead configures and starts the shared WB.Victron object.
 */
using System;
using System.Xml;
using JalnoNia.OutputSettings;
using System.Drawing;

namespace JalnoNia
{
    public partial class Project
    {

        /// <summary>
        /// Builds one CRegulator for the given window from a node whose children carry the slot
        /// number (RNr), a temperature tolerance and pairs of data ID and port bytes for its inputs
        /// and heater output. It reads the children twice, first for the number and then for the
        /// fields.
        /// </summary>
        private void LoadRegulator(XmlNode node, int WinID)
        {
            // Holds the last RNr value read; if it stays 0 because no RNr child exists, the second
            // pass is skipped and nothing is created.
            int nr = 0;
            CRegulator reg = null;

            try
            {
                // A WinID outside 1 to 101, or one with no window, is ignored silently: no object
                // is created and no error is reported.
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        // First pass. The number node may sit anywhere among the children, so it
                        // is located before any field is set, and the object exists before the
                        // second pass writes to it.
                        foreach (XmlNode subNode in node.ChildNodes)
                        {
                            switch (subNode.Name)
                            {
                                // Every RNr child creates a fresh CRegulator. With two RNr
                                // children, the first object is still registered under its number
                                // but never filled, and only the last one receives the fields
                                // below. Non-numeric text, including an empty node, makes
                                // Convert.ToInt32 throw and jumps to the catch.
                                case "RNr":
                                    nr = Convert.ToInt32(subNode.InnerXml);
                                    reg = new CRegulator();
                                    // A number such as 40 still creates the object and leaves nr
                                    // positive, so the second pass fills that object, but the
                                    // window never receives it.
                                    if (nr >= 1 && nr <= 32)
                                    {
                                        getWindow(WinID).addRegulator(nr, reg);
                                    }
                                    break;
                            }
                        }

                        // Both checks must pass: nr above 0 shows that a number was read, and reg
                        // shows that an object exists to fill.
                        if (nr > 0 && reg != null)
                        {

                            // Second pass. Fields are written to reg, the same instance the window
                            // already holds, so no second registration call is needed.
                            foreach (XmlNode subNode in node.ChildNodes)
                            {
                                switch (subNode.Name)
                                {
                                    case "Temp_Tollerans":
                                        // Convert.ToByte accepts only 0 to 255. Text such as "300"
                                        // or an empty node throws, which ends the pass. Fields set
                                        // earlier keep their values, and those later in the node
                                        // keep their constructor values.
                                        reg.Temp_Tollerans = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InBOILERdataID":
                                        reg.InBOILERdataID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InBOILERdataPort":
                                        reg.InBOILERdataPort = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InBOILERmintemp":
                                        reg.InBOILER_MIN_TEMP = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InCURRENT_TEMPdataID":
                                        reg.InCURRENT_TEMPdataID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InCURRENT_TEMPdataPort":
                                        reg.InCURRENT_TEMPdataPort = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InDAY_TEMPdataID":
                                        reg.InDAY_TEMPdataID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InDAY_TEMPdataPort":
                                        reg.InDAY_TEMPdataPort = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InDAY_TEMP_STEPdataID":
                                        reg.InDAY_TEMP_STEPdataID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InDAY_TEMP_STEPdataPort":
                                        reg.InDAY_TEMP_STEPdataPort = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InNIGHT_TEMPdataID":
                                        reg.InNIGHT_TEMPdataID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InNIGHT_TEMPdataPort":
                                        reg.InNIGHT_TEMPdataPort = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InNIGHT_TEMP_STEPdataID":
                                        reg.InNIGHT_TEMP_STEPdataID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InNIGHT_TEMP_STEPdataPort":
                                        reg.InNIGHT_TEMP_STEPdataPort = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InNIGHT_INTERVALLdataID":
                                        reg.InNIGHT_INTERVALLdataID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InNIGHT_INTERVALLdataPort":
                                        reg.InNIGHT_INTERVALLdataPort = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InNIGHT_MODEdataID":
                                        reg.InNIGHT_MODEdataID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InNIGHT_MODEdataPort":
                                        reg.InNIGHT_MODEdataPort = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InDAY_MODEdataID":
                                        reg.InDAY_MODEdataID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InDAY_MODEdataPort":
                                        reg.InDAY_MODEdataPort = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InAUTO_MODEdataID":
                                        reg.InAUTO_MODEdataID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "InAUTO_MODEdataPort":
                                        reg.InAUTO_MODEdataPort = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "UtHEATERdataID":
                                        reg.UtHEATERdataID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "UtHEATERdataPort":
                                        reg.UtHEATERdataPort = Convert.ToByte(subNode.InnerXml);
                                        // Sends 0 for the heater output as soon as its port is
                                        // known. The call uses whatever UtHEATERdataID holds at
                                        // that moment, so if the UtHEATERdataID child comes after
                                        // UtHEATERdataPort in the XML, the ID's earlier value is
                                        // used. This is the only field here where the order of
                                        // children matters.
                                        WB.SetDataToSend(reg.UtHEATERdataID, reg.UtHEATERdataPort, (byte)0);
                                        break;


                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Reports under the label "Project.LoadRegulator". A regulator that was already
                // registered stays in the window with whatever fields were set before the failure.
                WB.NotifyAboutError("Project.LoadRegulator", ex.Message);
            }
        }

        /// <summary>
        /// Builds a CValueTextImgSettings for the window, keyed by VTSNr, with up to eight texts, a
        /// pressed ID, two image names, two colours, a font size and a position. It uses the same
        /// two-pass scan as LoadRegulator, and text, image and numeric fields with empty nodes are
        /// left unchanged.
        /// </summary>
        private void LoadValueTextSettings(XmlNode node, int WinID)
        {
            int nr = 0;
            // Scratch components shared by the BackColor and FrontColor cases; each colour
            // reassigns all three before use.
            byte r, g, b;
            CValueTextImgSettings val = null;

            try
            {
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode subNode in node.ChildNodes)
                        {
                            switch (subNode.Name)
                            {
                                // As in the other loaders, each VTSNr child makes a new object,
                                // and only the last one gets the fields from the second pass.
                                case "VTSNr":
                                    nr = Convert.ToInt32(subNode.InnerXml);
                                    val = new CValueTextImgSettings();
                                    if (nr >= 1 && nr <= 32)
                                    {
                                        getWindow(WinID).addValueTextImgSettings(nr, val);
                                    }
                                    break;
                            }
                        }

                        // If no VTSNr child was found, nr stays 0 and the node's other children
                        // are ignored.
                        if (nr > 0 && val != null)
                        {
                            foreach (XmlNode subNode in node.ChildNodes)
                            {
                                switch (subNode.Name)
                                {
                                    case "Name":
                                        break;
                                    case "Text1":
                                        // Empty nodes are skipped, so the object keeps its
                                        // constructor value rather than an empty string. InnerXml
                                        // returns markup, so a character escaped in the file, such
                                        // as an ampersand written as an entity, reaches
                                        // StringCompensate_SingelANDToDoubleAND still in entity
                                        // form.
                                        if (subNode.InnerXml != "")
                                            val.Text1 = WB.StringCompensate_SingelANDToDoubleAND(subNode.InnerXml);
                                        break;
                                    case "Text2":
                                        if (subNode.InnerXml != "")
                                            val.Text2 = WB.StringCompensate_SingelANDToDoubleAND(subNode.InnerXml);
                                        break;
                                    case "Text3":
                                        if (subNode.InnerXml != "")
                                            val.Text3 = WB.StringCompensate_SingelANDToDoubleAND(subNode.InnerXml);
                                        break;
                                    case "Text4":
                                        if (subNode.InnerXml != "")
                                            val.Text4 = WB.StringCompensate_SingelANDToDoubleAND(subNode.InnerXml);
                                        break;
                                    case "Text5":
                                        if (subNode.InnerXml != "")
                                            val.Text5 = WB.StringCompensate_SingelANDToDoubleAND(subNode.InnerXml);
                                        break;
                                    case "Text6":
                                        if (subNode.InnerXml != "")
                                            val.Text6 = WB.StringCompensate_SingelANDToDoubleAND(subNode.InnerXml);
                                        break;
                                    case "Text7":
                                        if (subNode.InnerXml != "")
                                            val.Text7 = WB.StringCompensate_SingelANDToDoubleAND(subNode.InnerXml);
                                        break;
                                    case "Text8":
                                        if (subNode.InnerXml != "")
                                            val.Text8 = WB.StringCompensate_SingelANDToDoubleAND(subNode.InnerXml);
                                        break;
                                    case "NedtrycktID":
                                        if (subNode.InnerXml != "")
                                            val.NedtrycktID = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "Img":
                                        if (subNode.InnerXml != "")
                                        {
                                            // Only the string is stored here; no image file is
                                            // opened in this method.
                                            val.LeftImageStr = subNode.InnerXml;
                                        }
                                        break;
                                    case "Img2":
                                        if (subNode.InnerXml != "")
                                        {
                                            val.RightImageStr = subNode.InnerXml;
                                        }
                                        break;
                                    case "BackColor":
                                        // This inner try reports a bad colour under its own label
                                        // and lets the loop go on to the next child. Most other
                                        // fields here end the whole pass when they fail.
                                        try
                                        {
                                            // The three child elements are read by position, not
                                            // by name: the first is red, the second green and the
                                            // third blue, each 0 to 255. For children holding 255,
                                            // 128 and 0, this gives Color.FromArgb(255, 128, 0)
                                            // with full alpha. With fewer than three children,
                                            // ChildNodes[i] is null and the access throws into the
                                            // inner catch.
                                            r = Convert.ToByte(subNode.ChildNodes[0].InnerXml);
                                            g = Convert.ToByte(subNode.ChildNodes[1].InnerXml);
                                            b = Convert.ToByte(subNode.ChildNodes[2].InnerXml);
                                            val.BackColor = Color.FromArgb(r, g, b);
                                        }
                                        catch (Exception ex)
                                        {
                                            WB.NotifyAboutError("Project.LoadValueTextImgSettings.BackColor", ex.Message);
                                        }
                                        break;
                                    case "FrontColor":
                                        try
                                        {
                                            // Same positional red, green and blue reading as
                                            // BackColor. The XML element is named FrontColor, but
                                            // the result goes to ForeColor.
                                            r = Convert.ToByte(subNode.ChildNodes[0].InnerXml);
                                            g = Convert.ToByte(subNode.ChildNodes[1].InnerXml);
                                            b = Convert.ToByte(subNode.ChildNodes[2].InnerXml);
                                            val.ForeColor = Color.FromArgb(r, g, b);
                                        }
                                        catch (Exception ex)
                                        {
                                            WB.NotifyAboutError("Project.LoadValueTextImgSettings.FrontColor", ex.Message);
                                        }
                                        break;
                                    case "FontSize":
                                        if (subNode.InnerXml != "")
                                            val.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(subNode.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                        break;
                                    case "X":
                                        if (subNode.InnerXml != "")
                                            val.Left = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "Y":
                                        if (subNode.InnerXml != "")
                                            val.Top = Convert.ToInt32(subNode.InnerXml);
                                        break;

                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                // Catches failures from the number parse and from any field without its own try.
                // The rest of the node's children are skipped, and the report uses the label
                // "Project.LoadValueTextImgSettings".
                WB.NotifyAboutError("Project.LoadValueTextImgSettings", ex.Message);
            }
        }

        /// <summary>
        /// Registers a CValdatorAutomatik with the window under the number from its VALDATORNr
        /// child, using the same window checks as the other loaders.
        /// </summary>
        private void LoadValdatorAutomatikSettings(XmlNode node, int WinID)
        {
            int nr = 0;
            CValdatorAutomatik valdator = null;

            try
            {
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        // Same slot rules as the other loaders: numbers 1 to 32 only, and the last
                        // VALDATORNr wins.
                        foreach (XmlNode subNode in node.ChildNodes)
                        {
                            switch (subNode.Name)
                            {
                                case "VALDATORNr":
                                    nr = Convert.ToInt32(subNode.InnerXml);
                                    valdator = new CValdatorAutomatik();
                                    if (nr >= 1 && nr <= 32)
                                    {
                                        // Registration happens in the first pass, so the window
                                        // holds the object even if nothing else in the node is
                                        // recognised.
                                        getWindow(WinID).addValdatorAuoSettings(nr, valdator);
                                    }
                                    break;
                            }
                        }

                        if (nr > 0 && valdator != null)
                        {
                            foreach (XmlNode subNode in node.ChildNodes)
                            {
                                switch (subNode.Name)
                                {
                                    case "Name":
                                        break;
                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, such as a non-numeric VALDATORNr, is reported under
                // "Project.LoadValdatorAutoSettings" and no object is registered for that node.
                WB.NotifyAboutError("Project.LoadValdatorAutoSettings", ex.Message);
            }
        }

        /// <summary>
        /// Registers a CEvnetor with the window under the number from its EvnetorNr child,
        /// following the same first-pass pattern as the other loaders.
        /// </summary>
        private void LoadEvnetorSettings(XmlNode node, int WinID)
        {
            int nr = 0;
            CEvnetor berl = null;

            try
            {
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode subNode in node.ChildNodes)
                        {
                            switch (subNode.Name)
                            {
                                case "EvnetorNr":
                                    nr = Convert.ToInt32(subNode.InnerXml);
                                    // A new CEvnetor is made for each EvnetorNr child, so repeated
                                    // numbers register separate objects, and the local variable
                                    // keeps the last one.
                                    berl = new CEvnetor();
                                    if (nr >= 1 && nr <= 32)
                                    {
                                        // Numbers outside 1 to 32 create the object but do not add
                                        // it to the window.
                                        getWindow(WinID).addEvnetorSettings(nr, berl);
                                    }
                                    break;
                            }
                        }

                        if (nr > 0 && berl != null)
                        {
                            foreach (XmlNode subNode in node.ChildNodes)
                            {
                                switch (subNode.Name)
                                {
                                    case "Name":
                                        break;
                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                WB.NotifyAboutError("Project.LoadValdatorAutoSettings", ex.Message);
            }
        }

        /// <summary>
        /// Sets up the shared WB.Victron connection. It creates the object on first use with a
        /// default port, and each ComPort child then renames the port and starts it.
        /// </summary>
        private void LoadVictronComPort(XmlNode node, int WinID)
        {
            try
            {
                // Created only when none exists yet. Later calls reuse and reconfigure the same
                // instance instead of replacing it, so every window shares one Victron object.
                if (WB.Victron == null)
                    WB.Victron = new CVictron("COM1");
                foreach (XmlNode subNode in node.ChildNodes)
                {
                    switch (subNode.Name)
                    {
                        case "ComPort":
                            // The node text is appended as is, so "3" becomes "COM3". The node
                            // must hold only the number, because "COM3" in the file would become
                            // "COMCOM3".
                            WB.Victron.setPortName("COM" + subNode.InnerXml);
                            // Start runs after setPortName so that the new name is in place first.
                            // A second ComPort child would rename the port and call Start again on
                            // the same object.
                            WB.Victron.Start();
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure from setPortName or Start is reported under
                // "Project.LoadVictronComPort". WB.Victron stays assigned even if starting failed.
                WB.NotifyAboutError("Project.LoadVictronComPort", ex.Message);
            }
        }
        /// <summary>
        /// Builds a CVictronButtons for the window, keyed by Nr, with a name, a mode type, two
        /// image names, a sound file and a bounding box, using the same two-pass scan as the other
        /// loaders.
        /// </summary>
        private void LoadVictronButtons(XmlNode node, int WinID)
        {
            int nr = 0;
            CVictronButtons btn = null;

            try
            {
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode subNode in node.ChildNodes)
                        {
                            switch (subNode.Name)
                            {
                                case "Nr":
                                    nr = Convert.ToInt32(subNode.InnerXml);
                                    btn = new CVictronButtons();
                                    if (nr >= 1 && nr <= 32)
                                    {
                                        getWindow(WinID).addVictronButton(nr, btn);
                                    }
                                    break;
                            }
                        }

                        if (nr > 0 && btn != null)
                        {
                            foreach (XmlNode subNode in node.ChildNodes)
                            {
                                switch (subNode.Name)
                                {
                                    case "Name":
                                        // Name is copied as is, including an empty string, unlike
                                        // the image and sound fields.
                                        btn.Name = subNode.InnerXml;
                                        break;
                                    case "Type":
                                        // Only the exact, case-sensitive texts "Charger only",
                                        // "Inverter only", "On" and "Off" are recognised. Any
                                        // other text leaves ButtonType at its previous value.
                                        if (subNode.InnerXml == "Charger only")
                                            btn.ButtonType = E_VictronState.CHARGE_ONLY;
                                        if (subNode.InnerXml == "Inverter only")
                                            btn.ButtonType = E_VictronState.INVERTER_ONLY;
                                        if (subNode.InnerXml == "On")
                                            btn.ButtonType = E_VictronState.ON;
                                        if (subNode.InnerXml == "Off")
                                            btn.ButtonType = E_VictronState.OFF;
                                        break;
                                    case "Img":
                                        // Empty image and sound nodes are skipped so the object
                                        // keeps its constructor values.
                                        if (subNode.InnerXml != "")
                                            btn.Img = subNode.InnerXml;
                                        break;
                                    case "Img2":
                                        if (subNode.InnerXml != "")
                                            btn.Img2 = subNode.InnerXml;
                                        break;
                                    case "Sound":
                                        if (subNode.InnerXml != "")
                                            btn.SoundFile = subNode.InnerXml;
                                        break;
                                    case "X":
                                        // There is no empty check for the geometry fields. An
                                        // empty X, Y, Width or Height throws a FormatException and
                                        // ends the pass, so any fields after it stay at their
                                        // defaults.
                                        btn.Left = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "Y":
                                        btn.Top = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "Width":
                                        btn.Width = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "Height":
                                        btn.Height = Convert.ToInt32(subNode.InnerXml);
                                        break;

                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                // Reports under "Project.LoadVictronButtons". A button already registered keeps
                // the fields set before the failure.
                WB.NotifyAboutError("Project.LoadVictronButtons", ex.Message);
            }
        }
        /// <summary>
        /// Builds a CVictronLed for the window, keyed by Nr, with a name, a status type, two image
        /// names and a bounding box, using the same two-pass scan as the buttons.
        /// </summary>
        private void LoadVictronLeds(XmlNode node, int WinID)
        {
            int nr = 0;
            CVictronLed led = null;

            try
            {
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode subNode in node.ChildNodes)
                        {
                            switch (subNode.Name)
                            {
                                case "Nr":
                                    nr = Convert.ToInt32(subNode.InnerXml);
                                    led = new CVictronLed();
                                    if (nr >= 1 && nr <= 32)
                                    {
                                        getWindow(WinID).addVictronLed(nr, led);
                                    }
                                    break;
                            }
                        }

                        if (nr > 0 && led != null)
                        {
                            foreach (XmlNode subNode in node.ChildNodes)
                            {
                                switch (subNode.Name)
                                {
                                    case "Name":
                                        led.Name = subNode.InnerXml;
                                        break;
                                    case "Type":
                                        // Eight exact, case-sensitive texts each select one
                                        // E_LedType member. Text that matches none of them leaves
                                        // LedType unchanged.
                                        if (subNode.InnerXml == "LED_MAINS")
                                            led.LedType = E_LedType.LED_MAINS;
                                        if (subNode.InnerXml == "LED_ABSORPTION")
                                            led.LedType = E_LedType.LED_ABSTORTION;
                                        if (subNode.InnerXml == "LED_BULK")
                                            led.LedType = E_LedType.LED_BULK;
                                        if (subNode.InnerXml == "LED_FLOAT")
                                            led.LedType = E_LedType.LED_FLOAT;
                                        if (subNode.InnerXml == "LED_INVERTER")
                                            led.LedType = E_LedType.LED_INVERTER;
                                        if (subNode.InnerXml == "LED_OVERLOAD")
                                            led.LedType = E_LedType.LED_OVERLOAD;
                                        if (subNode.InnerXml == "LED_LOW_BAT")
                                            led.LedType = E_LedType.LED_LOW_BAT;
                                        if (subNode.InnerXml == "LED_TEMP")
                                            led.LedType = E_LedType.LED_TEMP;
                                        break;
                                    case "Img":
                                        // As with the buttons, empty image nodes keep the
                                        // constructor value.
                                        if (subNode.InnerXml != "")
                                            led.Img = subNode.InnerXml;
                                        break;
                                    case "Img2":
                                        if (subNode.InnerXml != "")
                                            led.Img2 = subNode.InnerXml;
                                        break;

                                    case "X":
                                        // Geometry is parsed without an empty check, so a blank
                                        // node throws and stops the pass.
                                        led.Left = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "Y":
                                        led.Top = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "Width":
                                        led.Width = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "Height":
                                        led.Height = Convert.ToInt32(subNode.InnerXml);
                                        break;

                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                // Reports under "Project.LoadVictronLed". The rest of the node's children are
                // skipped.
                WB.NotifyAboutError("Project.LoadVictronLed", ex.Message);
            }
        }

        /// <summary>
        /// Builds a CVictronValueTextImg for the window, keyed by Nr, with texts, a setting type,
        /// bit and value limits, a start value and step, images, colours, a font and a box. The
        /// fields are read in the same two passes as the other loaders.
        /// </summary>
        private void LoadVictronValueTextImage(XmlNode node, int WinID)
        {
            int nr = 0;
            byte r, g, b;
            CVictronValueTextImg val = null;

            try
            {
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode subNode in node.ChildNodes)
                        {
                            switch (subNode.Name)
                            {
                                case "Nr":
                                    nr = Convert.ToInt32(subNode.InnerXml);
                                    val = new CVictronValueTextImg();
                                    if (nr >= 1 && nr <= 32)
                                    {
                                        getWindow(WinID).addVictronValueText(nr, val);
                                    }
                                    break;
                            }
                        }

                        if (nr > 0 && val != null)
                        {
                            foreach (XmlNode subNode in node.ChildNodes)
                            {
                                switch (subNode.Name)
                                {
                                    case "Name":
                                        break;
                                    case "Text1":
                                        if (subNode.InnerXml != "")
                                            val.Text1 = WB.StringCompensate_SingelANDToDoubleAND(subNode.InnerXml);
                                        break;
                                    case "Text2":
                                        if (subNode.InnerXml != "")
                                            val.Text3 = WB.StringCompensate_SingelANDToDoubleAND(subNode.InnerXml);
                                        break;
                                    case "Type":
                                        // Unlike the button and LED types, unrecognised text,
                                        // including an empty node, explicitly falls back to
                                        // MAX_CURRENT rather than leaving the field unchanged.
                                        if (subNode.InnerXml == "MaxCurrent")
                                            val.Type = VitronSettingsType.MAX_CURRENT;
                                        else if (subNode.InnerXml == "ShoreCurrent")
                                            val.Type = VitronSettingsType.SHORE_CURRENT;
                                        else
                                            val.Type = VitronSettingsType.MAX_CURRENT;
                                        break;
                                    case "BitMax":
                                        if (subNode.InnerXml != "")
                                            val.BitMax = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "BitMin":
                                        if (subNode.InnerXml != "")
                                            val.BitMin = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "ValueMax":
                                        if (subNode.InnerXml != "")
                                            val.ValueMax = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "ValueMin":
                                        if (subNode.InnerXml != "")
                                            val.ValueMin = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "BitStart":
                                        if (subNode.InnerXml != "")
                                            val.BitValue = Convert.ToByte(subNode.InnerXml);
                                        break;
                                    case "Step":
                                        if (subNode.InnerXml != "")
                                            val.BitStep = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "Img":
                                        if (subNode.InnerXml != "")
                                        {
                                            val.LeftImageStr = subNode.InnerXml;
                                        }
                                        break;
                                    case "Img2":
                                        if (subNode.InnerXml != "")
                                        {
                                            val.RightImageStr = subNode.InnerXml;
                                        }
                                        break;
                                    case "BackColor":
                                        // This version has no inner try. A colour with fewer than
                                        // three children, or a component above 255, aborts the
                                        // rest of the pass through the outer catch. Children are
                                        // again read by position as red, green and blue.
                                        r = Convert.ToByte(subNode.ChildNodes[0].InnerXml);
                                        g = Convert.ToByte(subNode.ChildNodes[1].InnerXml);
                                        b = Convert.ToByte(subNode.ChildNodes[2].InnerXml);
                                        val.BackColor = Color.FromArgb(r, g, b);
                                        break;
                                    case "FrontColor":
                                        r = Convert.ToByte(subNode.ChildNodes[0].InnerXml);
                                        g = Convert.ToByte(subNode.ChildNodes[1].InnerXml);
                                        b = Convert.ToByte(subNode.ChildNodes[2].InnerXml);
                                        val.ForeColor = Color.FromArgb(r, g, b);
                                        break;
                                    case "FontSize":
                                        // There is no empty check here, so a blank FontSize
                                        // throws. When present, the size is scaled by
                                        // WB.ScaleFactor in the same way as in
                                        // LoadValueTextSettings.
                                        val.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(subNode.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                        break;
                                    case "X":
                                        // The box fields are required to be numeric. A blank node
                                        // ends the pass, leaving later fields unset.
                                        val.Left = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "Y":
                                        val.Top = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "Width":
                                        val.Width = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                    case "Height":
                                        val.Height = Convert.ToInt32(subNode.InnerXml);
                                        break;
                                }
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                // Reports under "Project.LoadVictronValueTextImage". The object stays registered
                // with whatever was set before the failure.
                WB.NotifyAboutError("Project.LoadVictronValueTextImage", ex.Message);
            }
        }
        /// <summary>
        /// Registers a CVideoCE with the window and sets its box. Unlike the other loaders, one
        /// instance is created before the scan, so repeated Nr children register that same object
        /// under each valid number.
        /// </summary>
        private void LoadVideoCE(XmlNode node, int WinID)
        {
            int nr = 0;
            try
            {
                // The window range and existence checks are combined into one test. If either
                // fails, nothing is created or reported.
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    CVideoCE vce = new CVideoCE();
                    foreach (XmlNode subNode in node.ChildNodes)
                    {
                        switch (subNode.Name)
                        {
                            case "Nr":
                                nr = Convert.ToInt32(subNode.InnerXml);
                                if ((nr >= 1) && (nr <= 32))
                                {
                                    // The name combines the window and slot; for example, WinID 2
                                    // and Nr 5 give "Window2 Nr5". With repeated Nr children, the
                                    // name reflects the last valid one. An out-of-range Nr leaves
                                    // the name unset and skips registration.
                                    vce.name = "Window" + WinID.ToString() + " Nr" + nr.ToString();
                                    getWindow(WinID).addVideoCE(nr, vce);
                                }
                                break;
                        }
                    }

                    // Geometry is applied only when a positive Nr was read. For an Nr above 32, it
                    // goes to an object that no window holds.
                    if ((nr > 0) && (vce != null))
                    {
                        foreach (XmlNode subNode in node.ChildNodes)
                        {
                            switch (subNode.Name)
                            {
                                case "X":
                                    // The box fields are parsed without empty checks, so a blank
                                    // node throws and the remaining children are skipped.
                                    vce.Left = Convert.ToInt32(subNode.InnerXml);
                                    break;
                                case "Y":
                                    vce.Top = Convert.ToInt32(subNode.InnerXml);
                                    break;
                                case "Width":
                                    vce.Width = Convert.ToInt32(subNode.InnerXml);
                                    break;
                                case "Height":
                                    vce.Height = Convert.ToInt32(subNode.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures are reported under "Project.LoadVideoPanel". An object registered
                // before the failure stays in the window with a partly set box.
                WB.NotifyAboutError("Project.LoadVideoPanel", ex.Message);
            }
        }
    }
}
