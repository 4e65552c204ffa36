/*
 * Builds a project window's controls from XML. Each Load method takes one element describing a
 * chamber text, message box, combo box, chamber, interval log, value label, bar graph or circular
 * counter, together with the number of the window it belongs to. Every method makes two passes
 * over the element's children. The first pass reads the number element and hands a control object
 * to the window through a getWindow(WinID).add... call; the second copies the other child values
 * onto that same object, so the registered instance is the one that gets configured. Numbers are
 * parsed with Convert, colours come from three ordered child nodes, and font sizes are multiplied
 * by WB.ScaleFactor. Any exception ends the method and is reported through WB.NotifyAboutError
 * with the method's name, and LoadChamberText also rewrites shared WB state when it meets a
 * Language element.
 */
using System;
using System.Xml;
using System.Drawing;

namespace JalnoNia
{
    public partial class Project
    {
        //-----------------------------------

        private void LoadChamberText(XmlNode node, int WinID)
        {
            // Stays 0 unless an Nr child is read. The second pass runs only when this ends up
            // positive, so an element without Nr configures nothing. With several Nr children the
            // last one decides the test below, while each in-range one has already been passed to
            // addChamberText.
            int ChamberText_NR = 0;
            // Shared scratch bytes for the BackColor and FontColor cases; each is filled from the
            // element before Color.FromArgb reads it.
            byte R, G, B;

            // Created before the try, so the same instance is passed to addChamberText in the
            // first pass and then receives every property in the second pass.
            CChamberText _CChamberText = new CChamberText();

            // A non-numeric or out-of-range number, a colour value above 255, or a colour element
            // with fewer than three children throws and jumps to the catch. Properties set before
            // that point stay set, and a registration that already happened is not undone.
            try
            {
                // Window numbers outside 1..101, or a number for which getWindow returns null,
                // skip the whole element without any report.
                if (WinID >= 1 && WinID <= 101)//1..101
                    if (getWindow(WinID) != null)
                    {
                        // First pass: only Nr is looked at. Reading it before the other settings
                        // lets the control be registered and the second pass be gated, wherever Nr
                        // sits among its siblings.
                        foreach (XmlNode _n in node.ChildNodes)
                        {
                            switch (_n.Name)
                            {
                                case "Nr":
                                    // Convert.ToInt32 throws on empty or non-numeric text and on
                                    // values beyond Int32 range; either case goes to the catch
                                    // before this control is registered.
                                    ChamberText_NR = Convert.ToInt32(_n.InnerXml);
                                    // Slots 1..32 are accepted. For example, Nr 40 skips
                                    // registration but, being positive, still lets the second pass
                                    // configure the object, while Nr 0 or a negative number does
                                    // neither.
                                    if (ChamberText_NR >= 1 && ChamberText_NR <= 32)
                                        getWindow(WinID).addChamberText(ChamberText_NR, _CChamberText);
                                    break;
                            }
                        }

                        // Second pass: children are applied in document order, so when a name
                        // appears twice the later value overwrites the earlier one.
                        if (ChamberText_NR > 0)
                            if (_CChamberText != null)
                            {
                                foreach (XmlNode _n in node.ChildNodes)
                                {
                                    switch (_n.Name)
                                    {
                                        case "Name":
                                            _CChamberText.Name = _n.InnerXml;
                                            break;
                                        case "Language":
                                            // Writes the shared WB.Language, not a property of the
                                            // chamber text, so this element changes program-wide
                                            // state. Value 2 selects "Empty" and 3 selects "Leer";
                                            // any other number keeps the current WB.Empty.
                                            WB.Language = Convert.ToInt32(_n.InnerXml);
                                            switch (WB.Language)
                                            {
                                                case 2:
                                                    WB.Empty = "Empty";
                                                    break;
                                                case 3:
                                                    WB.Empty = "Leer";
                                                    break;
                                            }
                                            // All ten chamber product fields are reset to the
                                            // current empty word each time a Language element is
                                            // read. For example, Language 3 leaves
                                            // Chamber1_Product through Chamber10_Product equal to
                                            // "Leer".
                                            WB.Chamber1_Product = WB.Empty;
                                            WB.Chamber2_Product = WB.Empty;
                                            WB.Chamber3_Product = WB.Empty;
                                            WB.Chamber4_Product = WB.Empty;
                                            WB.Chamber5_Product = WB.Empty;
                                            WB.Chamber6_Product = WB.Empty;
                                            WB.Chamber7_Product = WB.Empty;
                                            WB.Chamber8_Product = WB.Empty;
                                            WB.Chamber9_Product = WB.Empty;
                                            WB.Chamber10_Product = WB.Empty;
                                            break;
                                        case "ChamberType":
                                            // Exact, case-sensitive matches; any other text leaves
                                            // ChamberType at the value the new object started
                                            // with.
                                            if (_n.InnerXml == "TypeA") _CChamberText.ChamberType = ChamberType.TypeA;
                                            if (_n.InnerXml == "TypeB") _CChamberText.ChamberType = ChamberType.TypeB;
                                            break;
                                        case "Type":
                                            // Only "Chamber1" through "Chamber10" are recognised;
                                            // text such as "chamber1" or "Chamber11" leaves
                                            // Chamber unchanged.
                                            if (_n.InnerXml == "Chamber1") _CChamberText.Chamber = Chamber.Chamber1;
                                            if (_n.InnerXml == "Chamber2") _CChamberText.Chamber = Chamber.Chamber2;
                                            if (_n.InnerXml == "Chamber3") _CChamberText.Chamber = Chamber.Chamber3;
                                            if (_n.InnerXml == "Chamber4") _CChamberText.Chamber = Chamber.Chamber4;
                                            if (_n.InnerXml == "Chamber5") _CChamberText.Chamber = Chamber.Chamber5;
                                            if (_n.InnerXml == "Chamber6") _CChamberText.Chamber = Chamber.Chamber6;
                                            if (_n.InnerXml == "Chamber7") _CChamberText.Chamber = Chamber.Chamber7;
                                            if (_n.InnerXml == "Chamber8") _CChamberText.Chamber = Chamber.Chamber8;
                                            if (_n.InnerXml == "Chamber9") _CChamberText.Chamber = Chamber.Chamber9;
                                            if (_n.InnerXml == "Chamber10") _CChamberText.Chamber = Chamber.Chamber10;
                                            break;
                                        case "FontSize":
                                            // The size is the stored number times WB.ScaleFactor;
                                            // for example, 10 with a factor of 1.5 gives a
                                            // 15-point GenericSansSerif font. Convert.ToDecimal
                                            // parses using the current culture, so the decimal
                                            // separator in the file has to match it.
                                            _CChamberText.Font = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(_n.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                            break;
                                        case "BackColor":
                                            // Expects the R, G and B values as the first three
                                            // child elements, in that order, each 0..255. Extra
                                            // children are ignored, fewer than three throw into
                                            // the catch, and the resulting colour is fully opaque.
                                            R = Convert.ToByte(_n.ChildNodes[0].InnerXml);
                                            G = Convert.ToByte(_n.ChildNodes[1].InnerXml);
                                            B = Convert.ToByte(_n.ChildNodes[2].InnerXml);
                                            _CChamberText.BackColor = Color.FromArgb(R, G, B);
                                            break;
                                        case "FontColor":
                                            // Same three-child layout as BackColor, written to
                                            // ForeColor.
                                            R = Convert.ToByte(_n.ChildNodes[0].InnerXml);
                                            G = Convert.ToByte(_n.ChildNodes[1].InnerXml);
                                            B = Convert.ToByte(_n.ChildNodes[2].InnerXml);
                                            _CChamberText.ForeColor = Color.FromArgb(R, G, B);
                                            break;
                                        case "Alignment":
                                            // "Vänster", "Centrerad" and "Höger" map to top-left,
                                            // top-centre and top-right; any other text keeps the
                                            // existing alignment.
                                            if (_n.InnerXml == "Vänster") _CChamberText.TextAlign = ContentAlignment.TopLeft;
                                            if (_n.InnerXml == "Centrerad") _CChamberText.TextAlign = ContentAlignment.TopCenter;
                                            if (_n.InnerXml == "Höger") _CChamberText.TextAlign = ContentAlignment.TopRight;
                                            break;
                                        // Position of usercontrol
                                        case "X":
                                            // Position and size are used as stored, without the
                                            // WB.ScaleFactor multiplication that font sizes get.
                                            _CChamberText.Left = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Y":
                                            _CChamberText.Top = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Width":
                                            _CChamberText.Width = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Height":
                                            _CChamberText.Height = Convert.ToInt32(_n.InnerXml);
                                            break;
                                    }
                                }

                            }
                    }
            }
            catch (Exception e)
            {
                // The exception stops here, so the method returns normally after reporting its own
                // name and the exception message.
                WB.NotifyAboutError("Project.LoadChamberText", e.Message);
            }
        }

        //-----------------------------------

        private void LoadMessageBox(XmlNode node, int WinID)
        {
            // As in LoadChamberText, this must end up positive for the second pass to run, and the
            // last Nr read is the one tested.
            int MessageBox_NR = 0;
            byte R, G, B;

            // One instance serves both passes: it is registered in the first and filled in the
            // second.
            CMessageBox _CMessageBox = new CMessageBox();

            try
            {
                // Out-of-range window numbers and windows that getWindow cannot find skip the
                // element without any report.
                if (WinID >= 1 && WinID <= 101)//1..101
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode _n in node.ChildNodes)
                        {
                            switch (_n.Name)
                            {
                                case "Nr":
                                    MessageBox_NR = Convert.ToInt32(_n.InnerXml);
                                    // Only slots 1..32 register the box, but any positive number
                                    // still lets the second pass configure it.
                                    if (MessageBox_NR >= 1 && MessageBox_NR <= 32)
                                        getWindow(WinID).addMessageBox(MessageBox_NR, _CMessageBox);
                                    break;
                            }
                        }

                        // Settings are applied in document order; a repeated element overwrites
                        // the earlier value.
                        if (MessageBox_NR > 0)
                            if (_CMessageBox != null)
                            {
                                foreach (XmlNode _n in node.ChildNodes)
                                {
                                    switch (_n.Name)
                                    {
                                        case "Name":
                                            _CMessageBox.Name = _n.InnerXml;
                                            break;
                                        case "IndataID":
                                            // IndataID and IndataPort are bytes, so text outside
                                            // 0..255 throws and ends the load in the catch.
                                            _CMessageBox.IndataID = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "IndataPort":
                                            _CMessageBox.IndataPort = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "FontSize":
                                            // Scaled by WB.ScaleFactor in the same way as the
                                            // other font sizes in this file.
                                            _CMessageBox.Font = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(_n.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                            break;
                                        case "BackColor":
                                            // Three ordered R, G, B children, each 0..255; fewer
                                            // than three throw.
                                            R = Convert.ToByte(_n.ChildNodes[0].InnerXml);
                                            G = Convert.ToByte(_n.ChildNodes[1].InnerXml);
                                            B = Convert.ToByte(_n.ChildNodes[2].InnerXml);
                                            _CMessageBox.BackColor = Color.FromArgb(R, G, B);
                                            break;
                                        case "FontColor":
                                            R = Convert.ToByte(_n.ChildNodes[0].InnerXml);
                                            G = Convert.ToByte(_n.ChildNodes[1].InnerXml);
                                            B = Convert.ToByte(_n.ChildNodes[2].InnerXml);
                                            _CMessageBox.ForeColor = Color.FromArgb(R, G, B);
                                            break;
                                        case "Alignment":
                                            // Only these three exact texts change the alignment.
                                            if (_n.InnerXml == "Vänster") _CMessageBox.TextAlign = ContentAlignment.TopLeft;
                                            if (_n.InnerXml == "Centrerad") _CMessageBox.TextAlign = ContentAlignment.TopCenter;
                                            if (_n.InnerXml == "Höger") _CMessageBox.TextAlign = ContentAlignment.TopRight;
                                            break;
                                        //MESSAGES
                                        case "Messages":
                                            // Each child of Messages is stored at its zero-based
                                            // position regardless of its own name; for example,
                                            // three children fill indexes 0, 1 and 2.
                                            for (int i = 0; i <= _n.ChildNodes.Count - 1; i++)
                                            {
                                                _CMessageBox.setMessage(i, _n.ChildNodes[i].InnerXml);
                                            }
                                            // Right after the list is stored, the box shows the
                                            // message at index 0. A later Messages element would
                                            // store its list and replace this text again.
                                            _CMessageBox.Text = _CMessageBox.getMessage(0);
                                            break; 
                                        // Position of usercontrol
                                        case "X":
                                            // Position and size are taken as stored, unscaled.
                                            _CMessageBox.Left = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Y":
                                            _CMessageBox.Top = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Width":
                                            _CMessageBox.Width = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Height":
                                            _CMessageBox.Height = Convert.ToInt32(_n.InnerXml);
                                            break;
                                    }
                                }

                            }
                    }
            }
            catch (Exception e)
            {
                // Reports the method name and message; nothing is rethrown.
                WB.NotifyAboutError("Project.LoadMessageBox", e.Message);
            }
        }

        //-----------------------------------

        private void LoadComboBox(XmlNode node, int WinID)
        {
            // Gates the second pass. With several Nr children the last one read is tested.
            int ComboBox_NR = 0;

            // Created once before the try, so every in-range Nr registers this same instance.
            CComboBox _CComboBox = new CComboBox();

            try
            {
                // Window numbers outside 1..101, or an unknown window, skip the element.
                if (WinID >= 1 && WinID <= 101)//1..101
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode _n in node.ChildNodes)
                        {
                            switch (_n.Name)
                            {
                                case "Nr":
                                    ComboBox_NR = Convert.ToInt32(_n.InnerXml);
                                    // Slots 1..32 register the combo box; a positive number
                                    // outside that range still lets the settings below be applied.
                                    if (ComboBox_NR >= 1 && ComboBox_NR <= 32)
                                        getWindow(WinID).addComboBox(ComboBox_NR, _CComboBox);
                                    break;
                            }
                        }

                        // Children are applied in document order, which matters for Options and
                        // Messages below.
                        if (ComboBox_NR > 0)
                            if (_CComboBox != null)
                            {
                                foreach (XmlNode _n in node.ChildNodes)
                                {
                                    switch (_n.Name)
                                    {
                                        case "Name":
                                            _CComboBox.Name = _n.InnerXml;
                                            break;
                                        case "Type":
                                            // In this loader the element named Type sets
                                            // ChamberType, whereas in LoadChamberText and
                                            // LoadChamber Type selects the Chamber value.
                                            if (_n.InnerXml == "TypeA") _CComboBox.ChamberType = ChamberType.TypeA;
                                            if (_n.InnerXml == "TypeB") _CComboBox.ChamberType = ChamberType.TypeB;
                                            break;
                                        case "Maker":
                                            // Only "Maker1" through "Maker10" match exactly; any
                                            // other text leaves MakerType unchanged.
                                            if (_n.InnerXml == "Maker1") _CComboBox.MakerType = MakerType.Maker1;
                                            if (_n.InnerXml == "Maker2") _CComboBox.MakerType = MakerType.Maker2;
                                            if (_n.InnerXml == "Maker3") _CComboBox.MakerType = MakerType.Maker3;
                                            if (_n.InnerXml == "Maker4") _CComboBox.MakerType = MakerType.Maker4;
                                            if (_n.InnerXml == "Maker5") _CComboBox.MakerType = MakerType.Maker5;
                                            if (_n.InnerXml == "Maker6") _CComboBox.MakerType = MakerType.Maker6;
                                            if (_n.InnerXml == "Maker7") _CComboBox.MakerType = MakerType.Maker7;
                                            if (_n.InnerXml == "Maker8") _CComboBox.MakerType = MakerType.Maker8;
                                            if (_n.InnerXml == "Maker9") _CComboBox.MakerType = MakerType.Maker9;
                                            if (_n.InnerXml == "Maker10") _CComboBox.MakerType = MakerType.Maker10;
                                            break;
                                        case "UtdataID":
                                            // UtdataID and UtdataPort must be 0..255, or
                                            // Convert.ToByte throws into the catch.
                                            _CComboBox.UtdataID = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "UtdataPort":
                                            _CComboBox.UtdataPort = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "FontSize":
                                            // Scaled by WB.ScaleFactor like the other font sizes.
                                            _CComboBox.Font = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(_n.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                            break;
                                        //Options
                                        case "Options":
                                            // Each option child is stored through setCode at its
                                            // zero-based index, in document order.
                                            for (int i = 0; i <= _n.ChildNodes.Count - 1; i++)
                                            {
                                                _CComboBox.setCode(i, _n.ChildNodes[i].InnerXml);
                                            }
                                            break;
                                        //MESSAGES
                                        case "Messages":
                                            // Walks the message children by index so that message
                                            // i lines up with code i.
                                            for (int i = 0; i <= _n.ChildNodes.Count - 1; i++)
                                            {
                                                // A message is stored only where getCode_In returns
                                                // non-empty text for the same index. Because
                                                // children are applied in document order, an Options
                                                // element placed after Messages has not yet run when
                                                // this check is made.
                                                if (_CComboBox.getCode_In(i) != "")
                                                {
                                                    _CComboBox.setMessage(i, _n.ChildNodes[i].InnerXml);
                                                }
                                            }
                                            break;                                        
                                        // Position of usercontrol
                                        case "X":
                                            // Position and size are used as stored.
                                            _CComboBox.Left = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Y":
                                            _CComboBox.Top = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Width":
                                            _CComboBox.Width = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Height":
                                            _CComboBox.Height = Convert.ToInt32(_n.InnerXml);
                                            break;
                                    }
                                }
                            }
                    }
            }
            catch (Exception e)
            {
                // Any parse or indexing failure above ends up here, and the box keeps whatever had
                // been set before the failure.
                WB.NotifyAboutError("Project.LoadComboBox", e.Message);
            }
        }

        //-----------------------------------

        private void LoadChamber(XmlNode node, int WinID)
        {
            // Must be positive after the first pass, or the chamber is left with its default
            // settings.
            int Chamber_NR = 0;
            // Same instance for registration and configuration.
            CChamber _CChamber = new CChamber();

            try
            {
                // Out-of-range or unknown windows are skipped without a report.
                if (WinID >= 1 && WinID <= 101)//1..101
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode _n in node.ChildNodes)
                        {
                            switch (_n.Name)
                            {
                                case "Nr":
                                    Chamber_NR = Convert.ToInt32(_n.InnerXml);
                                    // Slots 1..32 register the chamber; other positive numbers
                                    // still configure an object that was not added.
                                    if (Chamber_NR >= 1 && Chamber_NR <= 32)
                                        getWindow(WinID).addChamber(Chamber_NR, _CChamber);
                                    break;
                            }
                        }

                        if (Chamber_NR > 0)
                            if (_CChamber != null)
                            {
                                foreach (XmlNode _n in node.ChildNodes)
                                {
                                    switch (_n.Name)
                                    {
                                        // The name is read from ChamberName, not from Name as in
                                        // the other loaders.
                                        case "ChamberName":
                                            _CChamber.Name = _n.InnerXml;
                                            break;
                                        case "ChamberType":
                                            // Exact matches only; other text leaves ChamberType
                                            // unchanged.
                                            if (_n.InnerXml == "TypeA") _CChamber.ChamberType = ChamberType.TypeA;
                                            if (_n.InnerXml == "TypeB") _CChamber.ChamberType = ChamberType.TypeB;
                                            break;
                                        case "Type":
                                            // Only "Chamber1" through "Chamber10" are recognised
                                            // here, as in LoadChamberText.
                                            if (_n.InnerXml == "Chamber1") _CChamber.Chamber = Chamber.Chamber1;
                                            if (_n.InnerXml == "Chamber2") _CChamber.Chamber = Chamber.Chamber2;
                                            if (_n.InnerXml == "Chamber3") _CChamber.Chamber = Chamber.Chamber3;
                                            if (_n.InnerXml == "Chamber4") _CChamber.Chamber = Chamber.Chamber4;
                                            if (_n.InnerXml == "Chamber5") _CChamber.Chamber = Chamber.Chamber5;
                                            if (_n.InnerXml == "Chamber6") _CChamber.Chamber = Chamber.Chamber6;
                                            if (_n.InnerXml == "Chamber7") _CChamber.Chamber = Chamber.Chamber7;
                                            if (_n.InnerXml == "Chamber8") _CChamber.Chamber = Chamber.Chamber8;
                                            if (_n.InnerXml == "Chamber9") _CChamber.Chamber = Chamber.Chamber9;
                                            if (_n.InnerXml == "Chamber10") _CChamber.Chamber = Chamber.Chamber10;
                                            break;
                                        case "UtdataID":
                                            // UtdataID, UtdataPort and UtdataValue are bytes;
                                            // empty text or values above 255 throw into the catch.
                                            _CChamber.UtdataID = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "UtdataPort":
                                            _CChamber.UtdataPort = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "UtdataValue":
                                            _CChamber.UtdataValue = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "Sound":
                                            // An empty Sound element leaves SoundFile as it was
                                            // instead of setting it to an empty string.
                                            if (_n.InnerXml != "")
                                                _CChamber.SoundFile = _n.InnerXml;
                                            break;                                            
                                        case "X":
                                            // Position and size are used as stored, unscaled.
                                            _CChamber.Left = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Y":
                                            _CChamber.Top = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Width":
                                            _CChamber.Width = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Height":
                                            _CChamber.Height = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Img":
                                            // Img and Img2 pass their text to setImg_inaktiv and
                                            // setImg_aktiv respectively; whatever is done with
                                            // that text happens inside those methods.
                                            _CChamber.setImg_inaktiv(_n.InnerXml);
                                            break;
                                        case "Img2":
                                            _CChamber.setImg_aktiv(_n.InnerXml);
                                            break;
                                    }
                                }
                            }
                    }
            }
            catch (Exception e)
            {
                // Reports the method name and message; the chamber keeps any settings applied
                // before the failure.
                WB.NotifyAboutError("Project.LoadChamber", e.Message);
            }

        }


        //-----------------------------------

        private void LoadIntervalLogg(XmlNode node, int WinID)
        {
            // Must be positive for the second pass to run.
            int Logg_NR = 0;
            byte R, G, B;
            // Null until an Nr child is read, which is why the second pass also checks for null.
            CIntervalLog _CLogg = null;

            try
            {
                if (WinID >= 1 && WinID <= 101)//1..101
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode _n in node.ChildNodes)
                        {
                            switch (_n.Name)
                            {
                                case "Nr":
                                    Logg_NR = Convert.ToInt32(_n.InnerXml);
                                    // Unlike the first four loaders, the object is created inside
                                    // the Nr case. Each Nr child therefore makes a fresh instance,
                                    // and only the last one created receives the settings below.
                                    _CLogg = new CIntervalLog();
                                    // Slots 1..32 register the log with the window.
                                    if (Logg_NR >= 1 && Logg_NR <= 32)
                                        getWindow(WinID).addIntervalLog(Logg_NR, _CLogg);
                                    break;
                            }
                        }

                        // If Nr was read, the instance exists, so in practice both conditions
                        // follow from the number being positive.
                        if (Logg_NR > 0)
                            if (_CLogg != null)
                            {
                                foreach (XmlNode _n in node.ChildNodes)
                                {
                                    switch (_n.Name)
                                    {
                                        case "StartImage":
                                            // Empty StartImage and StopImage elements keep the
                                            // existing values rather than storing an empty string.
                                            if (_n.InnerXml != "")
                                                _CLogg.StartImageStr = _n.InnerXml;
                                            break;
                                        case "StopImage":
                                            if (_n.InnerXml != "")
                                                _CLogg.StopImageStr = _n.InnerXml;
                                            break;
                                        case "Interval":
                                            // The Interval element is written to the property
                                            // Inteval; it and MaxLogTime are Int32 and throw on
                                            // empty text.
                                            _CLogg.Inteval = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "MaxLogTime":
                                            _CLogg.MaxLogTime = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Filename":
                                            // The filename is stored as given, including empty
                                            // text.
                                            _CLogg.Filename = _n.InnerXml;
                                            break;
                                        case "UserControlled":
                                            // Only the exact text "-1" means true; "1", "true" or
                                            // empty text all give false.
                                            if (_n.InnerXml == "-1")
                                                _CLogg.UserControlled = true;
                                            else
                                                _CLogg.UserControlled = false;
                                            break;
                                        case "GenerateFilename":
                                            // Same "-1"-means-true rule as UserControlled.
                                            if (_n.InnerXml == "-1")
                                                _CLogg.GenerateFilename = true;
                                            else
                                                _CLogg.GenerateFilename = false;
                                            break;
                                        case "BackColor":
                                            // Three ordered R, G, B children, each 0..255.
                                            R = Convert.ToByte(_n.ChildNodes[0].InnerXml);
                                            G = Convert.ToByte(_n.ChildNodes[1].InnerXml);
                                            B = Convert.ToByte(_n.ChildNodes[2].InnerXml);
                                            _CLogg.BackColor = Color.FromArgb(R, G, B);
                                            break;

                                        case "Log":
                                            // Each Log child is compared against the names
                                            // Row1..Row20. A match with "RowN" writes to index
                                            // N-1, so Row3 fills index 2, and names such as Row0
                                            // or Row21 are skipped.
                                            foreach (XmlNode _n2 in _n)
                                            {
                                                // The comparison runs for each of the 20 indexes
                                                // against every child, so at most one index matches
                                                // a given row name.
                                                for (int i = 0; i < 20; i++)
                                                {
                                                    if (_n2.Name == ("Row" + (i + 1).ToString()))
                                                    {
                                                        foreach (XmlNode _n3 in _n2)
                                                        {
                                                            switch (_n3.Name)
                                                            {
                                                                case "Aktiv":
                                                                    // A row's active flag uses the same "-1"-means-true
                                                                    // rule.
                                                                    if (_n3.InnerXml == "-1")
                                                                        _CLogg.setAktiv(i, true);
                                                                    else
                                                                        _CLogg.setAktiv(i, false);
                                                                    break;
                                                                case "ID":
                                                                    // Empty ID or Port text leaves that row's value
                                                                    // untouched; non-empty text must be 0..255.
                                                                    if (_n3.InnerXml != "")
                                                                        _CLogg.setID(i, Convert.ToByte(_n3.InnerXml));
                                                                    break;
                                                                case "Port":
                                                                    if (_n3.InnerXml != "")
                                                                        _CLogg.setPort(i, Convert.ToByte(_n3.InnerXml));
                                                                    break;
                                                                case "Comment":
                                                                    // The comment is stored as given, including empty
                                                                    // text.
                                                                    _CLogg.setComment(i, _n3.InnerXml);
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        // Position of usercontrol
                                        case "X":
                                            // Position and size are used as stored, unscaled.
                                            _CLogg.Left = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Y":
                                            _CLogg.Top = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Width":
                                            _CLogg.Width = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Height":
                                            _CLogg.Height = Convert.ToInt32(_n.InnerXml);
                                            break;
                                    }


                                }

                            }
                    }
            }
            catch (Exception e)
            {
                // Rows processed before a failure keep their values; the rest stay at their
                // defaults.
                WB.NotifyAboutError("Project.LoadIntervalLogg", e.Message);
            }
        }

        //-----------------------------------

        private void LoadValueLabel(XmlNode node, int WinID)
        {
            // Must be positive after the first pass for any setting to be applied.
            int ValueLabel_NR = 0;
            byte R, G, B;
            // Null until Nr is read; each Nr child creates a new label, and only the last one is
            // configured below.
            CValueLabel _CValueLabel = null;

            try
            {
                if (WinID >= 1 && WinID <= 101)//1..101
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode _n in node.ChildNodes)
                        {
                            switch (_n.Name)
                            {
                                case "Nr":
                                    ValueLabel_NR = Convert.ToInt32(_n.InnerXml);
                                    _CValueLabel = new CValueLabel();
                                    // Slots 1..32 register the label with the window.
                                    if (ValueLabel_NR >= 1 && ValueLabel_NR <= 32)
                                        getWindow(WinID).addValueLabel(ValueLabel_NR, _CValueLabel);
                                    break;
                            }
                        }

                        if (ValueLabel_NR > 0)
                            if (_CValueLabel != null)
                            {
                                foreach (XmlNode _n in node.ChildNodes)
                                {
                                    switch (_n.Name)
                                    {
                                        case "BitMax":
                                            // BitMax, BitMin, ValueMax and ValueMin are read as
                                            // Int32 here, while LoadBarGraph reads BitMax and
                                            // BitMin as bytes.
                                            _CValueLabel.BitMax = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "BitMin":
                                            _CValueLabel.BitMin = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "ValueMax":
                                            _CValueLabel.ValueMax = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "ValueMin":
                                            _CValueLabel.ValueMin = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "IndataID":
                                            // IndataID and IndataPort must be 0..255.
                                            _CValueLabel.IndataID = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "IndataPort":
                                            _CValueLabel.IndataPort = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "BackColor":
                                            // Three ordered R, G, B children, each 0..255.
                                            R = Convert.ToByte(_n.ChildNodes[0].InnerXml);
                                            G = Convert.ToByte(_n.ChildNodes[1].InnerXml);
                                            B = Convert.ToByte(_n.ChildNodes[2].InnerXml);
                                            _CValueLabel.BackColor = Color.FromArgb(R, G, B);
                                            break;
                                        case "FrontColor":
                                            // The fore colour comes from an element named
                                            // FrontColor, not FontColor as in the text and message
                                            // box loaders.
                                            R = Convert.ToByte(_n.ChildNodes[0].InnerXml);
                                            G = Convert.ToByte(_n.ChildNodes[1].InnerXml);
                                            B = Convert.ToByte(_n.ChildNodes[2].InnerXml);
                                            _CValueLabel.ForeColor = Color.FromArgb(R, G, B);
                                            break;
                                        case "FontSize":
                                            // The font goes to FontSettings rather than Font and
                                            // is scaled by WB.ScaleFactor like the others.
                                            _CValueLabel.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(_n.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                            break;
                                        case "ProhibitUpdateMs":
                                            // ProhibitUpdateMs and MeanValueOf are Int32; empty
                                            // text throws into the catch.
                                            _CValueLabel.ProhibitUpdateMs = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "MeanValueOf":
                                            _CValueLabel.MeanValueOf = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        // Position of usercontrol
                                        case "X":
                                            // Position and size are used as stored.
                                            _CValueLabel.Left = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Y":
                                            _CValueLabel.Top = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Width":
                                            _CValueLabel.Width = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Height":
                                            _CValueLabel.Height = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Alignment":
                                            // Alignment is set on the cText2 member rather than on
                                            // the label itself, using the same three texts as the
                                            // other loaders.
                                            if (_n.InnerXml == "Vänster") _CValueLabel.cText2.TextAlign = ContentAlignment.TopLeft;
                                            if (_n.InnerXml == "Centrerad") _CValueLabel.cText2.TextAlign = ContentAlignment.TopCenter;
                                            if (_n.InnerXml == "Höger") _CValueLabel.cText2.TextAlign = ContentAlignment.TopRight;

                                            break;
                                    }


                                }

                            }
                    }
            }
            catch (Exception e)
            {
                // Reports the method name and message; nothing is rethrown.
                WB.NotifyAboutError("Project.LoadValueLabel", e.Message);
            }
        }

        //-----------------------------------

        private void LoadBarGraph(XmlNode node, int WinID)
        {
            // Must be positive for the settings pass to run.
            int BarGraph_NR = 0;
            // Null until Nr is read; a new instance is created for each Nr child.
            CBarGraph _CBarGraph = null;

            try
            {
                if (WinID >= 1 && WinID <= 101)//1..101
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode _n in node.ChildNodes)
                        {
                            switch (_n.Name)
                            {
                                case "Nr":
                                    BarGraph_NR = Convert.ToInt32(_n.InnerXml);
                                    _CBarGraph = new CBarGraph();
                                    // Slots 1..32 register the bar graph with the window.
                                    if (BarGraph_NR >= 1 && BarGraph_NR <= 32)
                                        getWindow(WinID).addBarGraph(BarGraph_NR, _CBarGraph);
                                    break;
                            }
                        }

                        if (BarGraph_NR > 0)
                            if (_CBarGraph != null)
                            {
                                foreach (XmlNode _n in node.ChildNodes)
                                {
                                    switch (_n.Name)
                                    {
                                        case "Img":
                                            // An empty Img element keeps the existing value.
                                            if (_n.InnerXml != "")
                                                _CBarGraph.Img = _n.InnerXml;
                                            break;

                                         case "IncreasDirection":
                                            // Only "UP", "DOWN" and "LEFT" are tested. Every other
                                            // text, including "RIGHT", lower-case spellings and
                                            // empty text, gives DIR_RIGHT.
                                            if (_n.InnerXml == "UP") _CBarGraph.IncreasDirection = IncreasDirection_t.DIR_UP;
                                            else if (_n.InnerXml == "DOWN") _CBarGraph.IncreasDirection = IncreasDirection_t.DIR_DOWN;
                                            else if (_n.InnerXml == "LEFT") _CBarGraph.IncreasDirection = IncreasDirection_t.DIR_LEFT;
                                            else _CBarGraph.IncreasDirection = IncreasDirection_t.DIR_RIGHT;
                                            break;
                                        case "IndataID":
                                            // IndataID and IndataPort must be 0..255.
                                            _CBarGraph.IndataID = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "IndataPort":
                                            _CBarGraph.IndataPort = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "BitMax":
                                            // Parsed as bytes, so BitMax and BitMin must be 0..255
                                            // here, a narrower range than LoadValueLabel accepts.
                                            _CBarGraph.BitMax = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "BitMin":
                                            _CBarGraph.BitMin = Convert.ToByte(_n.InnerXml);
                                            break;
                                        // Position of usercontrol
                                        case "X":
                                            // X and Y are written both to Left and Top and to
                                            // startLEFT and startTOP, so the object keeps the
                                            // loaded position alongside its current one.
                                            _CBarGraph.Left = Convert.ToInt32(_n.InnerXml);
                                            _CBarGraph.startLEFT = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Y":
                                            _CBarGraph.Top = Convert.ToInt32(_n.InnerXml);
                                            _CBarGraph.startTOP = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Width":
                                            // Width and Height likewise fill MaxWidth and
                                            // MaxHeight as well as the current size; for example,
                                            // Width 200 sets both Width and MaxWidth to 200.
                                            _CBarGraph.MaxWidth = Convert.ToInt32(_n.InnerXml);
                                            _CBarGraph.Width = Convert.ToInt32(_n.InnerXml);
                                            break;
                                        case "Height":
                                            _CBarGraph.MaxHeight = Convert.ToInt32(_n.InnerXml);
                                            _CBarGraph.Height = Convert.ToInt32(_n.InnerXml);
                                            break;
                                    }


                                }

                            }
                    }
            }
            catch (Exception e)
            {
                // Reports the method name and message; the bar graph keeps any settings applied
                // before the failure.
                WB.NotifyAboutError("Project.LoadBarGraph", e.Message);
            }
        }

        //-----------------------------------

        private void LoadCircularCounter(XmlNode node, int WinID)
        {
            // Must be positive for the settings pass to run.
            int CircularCounter_NR = 0;
            // Null until the number element is read; each one creates a new counter.
            CCircularCounter _CCircularCounter = null;

            try
            {
                if (WinID >= 1 && WinID <= 101)//1..101
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode _n in node.ChildNodes)
                        {
                            switch (_n.Name)
                            {
                                // The number element here is CCNr, not Nr, so an element that only
                                // has Nr configures nothing.
                                case "CCNr":
                                    CircularCounter_NR = Convert.ToInt32(_n.InnerXml);
                                    _CCircularCounter = new CCircularCounter();
                                    // Slots 1..32 register the counter with the window.
                                    if (CircularCounter_NR >= 1 && CircularCounter_NR <= 32)
                                        getWindow(WinID).addCircularCounter(CircularCounter_NR, _CCircularCounter);
                                    break;
                            }
                        }

                        if (CircularCounter_NR > 0)
                            if (_CCircularCounter != null)
                            {
                                foreach (XmlNode _n in node.ChildNodes)
                                {
                                    // Only counting and reset settings are read here; X, Y, Width
                                    // and Height children match no case and are passed over.
                                    switch (_n.Name)
                                    {
                                        case "IndataID":
                                            _CCircularCounter.IndataID = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "IndataPort":
                                            _CCircularCounter.IndataPort = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "TriggValue":
                                            // An empty TriggValue leaves the property untouched;
                                            // non-empty text must be 0..255.
                                            if (_n.InnerXml != "")
                                                _CCircularCounter.TriggValue = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "UtdataID":
                                            // UtdataID and UtdataPort must be 0..255.
                                            _CCircularCounter.UtdataID = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "UtdataPort":
                                            _CCircularCounter.UtdataPort = Convert.ToByte(_n.InnerXml);
                                            break;                                         
                                        case "Step":
                                            // Step is a byte, so steps above 255 throw into the
                                            // catch.
                                            _CCircularCounter.Step = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "INCDEC":
                                            // Only the exact text "DEC" selects decrement; any
                                            // other text, including empty, selects INC.
                                            if (_n.InnerXml == "DEC") _CCircularCounter.INCDEC = E_INCDEC.DEC;
                                            else _CCircularCounter.INCDEC = E_INCDEC.INC;
                                            break;
                                        case "ResetID":
                                            // ResetID and ResetPort must be 0..255, and empty text
                                            // throws.
                                            _CCircularCounter.ResetID = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "ResetPort":
                                            _CCircularCounter.ResetPort = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "ResetTriggValue":
                                            if (_n.InnerXml != "")
                                                _CCircularCounter.ResetTriggValue = Convert.ToByte(_n.InnerXml);
                                            else
                                                _CCircularCounter.ResetTriggValue = 1;
                                            break;   
                                        case "StartValue":
                                            // StartValue and ResetAt are bytes parsed without an
                                            // empty-text check, so an empty element throws.
                                            _CCircularCounter.StartValue = Convert.ToByte(_n.InnerXml);
                                            break;
                                        case "ResetAt":
                                            _CCircularCounter.ResetAt = Convert.ToByte(_n.InnerXml);
                                            break;
                                    }
                                }

                            }
                    }
            }
            catch (Exception e)
            {
                // Reports the method name and message; the counter keeps any settings applied
                // before the failure.
                WB.NotifyAboutError("Project.LoadCircularCounter", e.Message);
            }
        }
    }
}
