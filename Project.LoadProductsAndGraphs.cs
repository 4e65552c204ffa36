/*
 * Turns XML element nodes into on-screen items (chamber texts, message boxes, combo boxes,
 * chambers, interval logs, value labels, bar graphs and circular counters) and attaches each one
 * to a numbered window of the project. Every loader follows the same two-pass pattern. The first
 * pass finds the item number and registers a fresh object with the window from getWindow. The
 * second pass copies the remaining child elements onto that same object. Parse errors are caught
 * per item and reported through WB.NotifyAboutError, so one bad element does not stop the caller
 * from loading the rest; LoadChamberText also resets the shared WB language and chamber product
 * strings.
 */
using System;
using System.Xml;


using System.Windows.Forms;
using System.Drawing;



namespace JalnoNia {
    public partial class Project {
        #region Store

        #region Load
        /// <summary>
        /// Builds one CChamberText from an element node and registers it in window WinID; unknown
        /// child element names are ignored, and missing ones leave the object's own defaults in
        /// place.
        /// </summary>
        private void LoadChamberText(XmlNode node, int WinID) {
            // Stays 0 until an Nr child is parsed, and the second pass is skipped while it is 0,
            // so a node without Nr produces no text.
            int index = 0;
            // Scratch colour components shared by the BackColor and FontColor cases; each case
            // overwrites all three before using them.
            byte r, g, b;
            // Created before the loop, so several Nr children would register this same instance
            // several times rather than creating separate objects.
            CChamberText newObj = new CChamberText();

            try {
                // Window numbers are accepted only from 1 to 101; any other WinID makes the whole
                // call a silent no-op with no error reported.
                if ((WinID >= 1) && (WinID <= 101)) {
                    // The window is looked up here and again when adding, so getWindow must return
                    // the same window for both calls.
                    if (getWindow(WinID) != null) {
                        // First pass reads only Nr, so the object is attached to the window before
                        // any other property is read, whatever the element order in the XML.
                        foreach (XmlNode node1 in node.ChildNodes) {
                            switch (node1.Name) {
                                case "Nr":
                                    // A non-numeric or empty Nr throws here and jumps to the
                                    // catch, leaving nothing registered.
                                    index = Convert.ToInt32(node1.InnerXml);
                                    // Item slots run from 1 to 32; for example Nr 5 registers the
                                    // text in slot 5, while Nr 40 is not registered, although
                                    // index is still positive and the second pass still fills the
                                    // unattached object.
                                    if ((index >= 1) && (index <= 32)) {
                                        getWindow(WinID).addChamberText(index, newObj);
                                    }
                                    break;
                            }
                        }

                        // Second pass gate: it needs a parsed positive Nr; the object reference
                        // itself is non-null here because it is created at declaration.
                        if ((index > 0) && (newObj != null)) {
                            // Children are applied in document order, so if an element name
                            // appears twice the later value wins.
                            foreach (XmlNode node1 in node.ChildNodes) {
                                switch (node1.Name) {
                                    case "Name":
                                        newObj.Name = node1.InnerXml;
                                        break;

                                    case "Language":
                                        // The language number is written into the shared WB state,
                                        // so loading a chamber text changes settings used
                                        // elsewhere, not only this object.
                                        WB.Language = Convert.ToInt32(node1.InnerXml);
                                        // Only languages 2 and 3 set WB.Empty; any other number
                                        // keeps whatever WB.Empty held before this element was
                                        // read.
                                        switch (WB.Language) {
                                            case 2:
                                                WB.Empty = "Empty";
                                                break;

                                            case 3:
                                                WB.Empty = "Leer";
                                                break;
                                        }

                                        // All ten chamber product strings are reset to the
                                        // placeholder, so products assigned before this element
                                        // was loaded are cleared each time a Language child is
                                        // met.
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
                                        // Exact, case-sensitive matches only; any other text
                                        // leaves ChamberType unchanged.
                                        if (node1.InnerXml == "TypeA") newObj.ChamberType = ChamberType.TypeA;
                                        if (node1.InnerXml == "TypeB") newObj.ChamberType = ChamberType.TypeB;
                                        break;

                                    case "Type":
                                        // Here "Type" selects which of the ten chambers the text
                                        // belongs to; "Chamber1" to "Chamber10" map one-to-one and
                                        // any other value leaves Chamber unchanged.
                                        if (node1.InnerXml == "Chamber1") newObj.Chamber = Chamber.Chamber1;
                                        if (node1.InnerXml == "Chamber2") newObj.Chamber = Chamber.Chamber2;
                                        if (node1.InnerXml == "Chamber3") newObj.Chamber = Chamber.Chamber3;
                                        if (node1.InnerXml == "Chamber4") newObj.Chamber = Chamber.Chamber4;
                                        if (node1.InnerXml == "Chamber5") newObj.Chamber = Chamber.Chamber5;
                                        if (node1.InnerXml == "Chamber6") newObj.Chamber = Chamber.Chamber6;
                                        if (node1.InnerXml == "Chamber7") newObj.Chamber = Chamber.Chamber7;
                                        if (node1.InnerXml == "Chamber8") newObj.Chamber = Chamber.Chamber8;
                                        if (node1.InnerXml == "Chamber9") newObj.Chamber = Chamber.Chamber9;
                                        if (node1.InnerXml == "Chamber10") newObj.Chamber = Chamber.Chamber10;
                                        break;

                                    case "FontSize":
                                        // The size is scaled by WB.ScaleFactor, so "10" with a
                                        // factor of 1.5 gives a 15-point regular sans-serif font;
                                        // Convert.ToDecimal parses with the current culture's
                                        // decimal separator.
                                        newObj.Font = new Font(FontFamily.GenericSansSerif,
                                                (float)Convert.ToDecimal(node1.InnerXml) * WB.ScaleFactor,
                                                FontStyle.Regular);
                                        break;

                                    case "BackColor":
                                        // The colour element must hold at least three children
                                        // read by position as red, green and blue; a value above
                                        // 255 or a missing child throws and ends the load through
                                        // the catch.
                                        r = Convert.ToByte(node1.ChildNodes[0].InnerXml);
                                        g = Convert.ToByte(node1.ChildNodes[1].InnerXml);
                                        b = Convert.ToByte(node1.ChildNodes[2].InnerXml);
                                        // The three-argument FromArgb gives an opaque colour, so
                                        // 255, 0, 0 becomes fully opaque red.
                                        newObj.BackColor = Color.FromArgb(r, g, b);
                                        break;

                                    case "FontColor":
                                        r = Convert.ToByte(node1.ChildNodes[0].InnerXml);
                                        g = Convert.ToByte(node1.ChildNodes[1].InnerXml);
                                        b = Convert.ToByte(node1.ChildNodes[2].InnerXml);
                                        newObj.ForeColor = Color.FromArgb(r, g, b);
                                        break;

                                    case "Alignment":
                                        // Maps the three stored alignment words to top-left,
                                        // top-centre and top-right; any other text keeps the
                                        // current TextAlign.
                                        if (node1.InnerXml == "Vänster") newObj.TextAlign = ContentAlignment.TopLeft;
                                        if (node1.InnerXml == "Centrerad") newObj.TextAlign = ContentAlignment.TopCenter;
                                        if (node1.InnerXml == "Höger") newObj.TextAlign = ContentAlignment.TopRight;
                                        break;


                                    case "X":
                                        // Position and size are taken as plain pixel values and,
                                        // unlike the font size, are not multiplied by
                                        // WB.ScaleFactor.
                                        newObj.Left = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Y":
                                        newObj.Top = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Width":
                                        newObj.Width = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Height":
                                        newObj.Height = Convert.ToInt32(node1.InnerXml);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Any exception is reported with the method name and then swallowed; an object
                // already registered in the first pass stays in the window with whatever
                // properties were set before the failure.
                WB.NotifyAboutError("Project.LoadChamberText", ex.Message);
            }
        }


        /// <summary>
        /// Builds one CMessageBox with the same two-pass scheme as LoadChamberText, adding an input
        /// address and a list of message texts.
        /// </summary>
        private void LoadMessageBox(XmlNode node, int WinID) {
            int index = 0;
            byte r, g, b;
            // Created up front, so repeated Nr children re-register one shared instance.
            CMessageBox newObj = new CMessageBox();

            try {
                if ((WinID >= 1) && (WinID <= 101)) {
                    if (getWindow(WinID) != null) {
                        // Registration happens before any property is set, so the window holds the
                        // object even if a later child fails to parse.
                        foreach (XmlNode node1 in node.ChildNodes) {
                            switch (node1.Name) {
                                case "Nr":
                                    index = Convert.ToInt32(node1.InnerXml);
                                    if ((index >= 1) && (index <= 32)) {
                                        getWindow(WinID).addMessageBox(index, newObj);
                                    }
                                    break;
                            }
                        }

                        // Requires a positive Nr; the range check above decides only whether the
                        // object is attached, not whether it is filled.
                        if ((index > 0) && (newObj != null)) {
                            foreach (XmlNode node1 in node.ChildNodes) {
                                switch (node1.Name) {
                                    case "Name":
                                        newObj.Name = node1.InnerXml;
                                        break;

                                    case "IndataID":
                                        // IndataID and IndataPort are bytes, so values outside 0
                                        // to 255 throw OverflowException and end the load.
                                        newObj.IndataID = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "IndataPort":
                                        newObj.IndataPort = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "FontSize":
                                        // Same scaling as the other loaders: the stored size times
                                        // WB.ScaleFactor.
                                        newObj.Font = new Font(FontFamily.GenericSansSerif,
                                                (float)Convert.ToDecimal(node1.InnerXml) * WB.ScaleFactor,
                                                FontStyle.Regular);
                                        break;

                                    case "BackColor":
                                        r = Convert.ToByte(node1.ChildNodes[0].InnerXml);
                                        g = Convert.ToByte(node1.ChildNodes[1].InnerXml);
                                        b = Convert.ToByte(node1.ChildNodes[2].InnerXml);
                                        newObj.BackColor = Color.FromArgb(r, g, b);
                                        break;

                                    case "FontColor":
                                        r = Convert.ToByte(node1.ChildNodes[0].InnerXml);
                                        g = Convert.ToByte(node1.ChildNodes[1].InnerXml);
                                        b = Convert.ToByte(node1.ChildNodes[2].InnerXml);
                                        newObj.ForeColor = Color.FromArgb(r, g, b);
                                        break;

                                    case "Alignment":
                                        if (node1.InnerXml == "Vänster") newObj.TextAlign = ContentAlignment.TopLeft;
                                        if (node1.InnerXml == "Centrerad") newObj.TextAlign = ContentAlignment.TopCenter;
                                        if (node1.InnerXml == "Höger") newObj.TextAlign = ContentAlignment.TopRight;
                                        break;

                                    case "Messages":
                                        // Message children are stored by position regardless of
                                        // their element names, so the third child becomes message
                                        // index 2.
                                        for (int ptr = 0; ptr <= node1.ChildNodes.Count - 1; ptr++) {
                                            newObj.setMessage(ptr, node1.ChildNodes[ptr].InnerXml);
                                        }
                                        // Shows the first message as the initial text once the
                                        // list is loaded.
                                        newObj.Text = newObj.getMessage(0);
                                        break;

                                    case "X":
                                        newObj.Left = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Y":
                                        newObj.Top = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Width":
                                        newObj.Width = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Height":
                                        newObj.Height = Convert.ToInt32(node1.InnerXml);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Reports and swallows the failure so the caller can continue with the next
                // element.
                WB.NotifyAboutError("Project.LoadMessageBox", ex.Message);
            }
        }

        /// <summary>
        /// Builds one CComboBox in window WinID: an output address plus parallel lists of option
        /// codes and messages, filled with the shared two-pass scheme.
        /// </summary>
        private void LoadComboBox(XmlNode node, int WinID) {
            int index = 0;
            // One instance is created before parsing, so every Nr child refers to this same
            // object.
            CComboBox newObj = new CComboBox();

            try {
                if ((WinID >= 1) && (WinID <= 101)) {
                    if (getWindow(WinID) != null) {
                        // First pass attaches the combo box to its slot before its options exist.
                        foreach (XmlNode node1 in node.ChildNodes) {
                            switch (node1.Name) {
                                case "Nr":
                                    index = Convert.ToInt32(node1.InnerXml);
                                    if ((index >= 1) && (index <= 32)) {
                                        getWindow(WinID).addComboBox(index, newObj);
                                    }
                                    break;
                            }
                        }

                        if ((index > 0) && (newObj != null)) {
                            foreach (XmlNode node1 in node.ChildNodes) {
                                switch (node1.Name) {
                                    case "Name":
                                        newObj.Name = node1.InnerXml;
                                        break;

                                    // In this loader "Type" sets ChamberType, whereas in the
                                    // chamber loaders it selects the chamber number.
                                    case "Type":
                                        if (node1.InnerXml == "TypeA") newObj.ChamberType = ChamberType.TypeA;
                                        if (node1.InnerXml == "TypeB") newObj.ChamberType = ChamberType.TypeB;
                                        break;

                                    // "Maker1" to "Maker10" map to the matching MakerType value;
                                    // any other text keeps the current MakerType.
                                    case "Maker":
                                        if (node1.InnerXml == "Maker1") newObj.MakerType = MakerType.Maker1;
                                        if (node1.InnerXml == "Maker2") newObj.MakerType = MakerType.Maker2;
                                        if (node1.InnerXml == "Maker3") newObj.MakerType = MakerType.Maker3;
                                        if (node1.InnerXml == "Maker4") newObj.MakerType = MakerType.Maker4;
                                        if (node1.InnerXml == "Maker5") newObj.MakerType = MakerType.Maker5;
                                        if (node1.InnerXml == "Maker6") newObj.MakerType = MakerType.Maker6;
                                        if (node1.InnerXml == "Maker7") newObj.MakerType = MakerType.Maker7;
                                        if (node1.InnerXml == "Maker8") newObj.MakerType = MakerType.Maker8;
                                        if (node1.InnerXml == "Maker9") newObj.MakerType = MakerType.Maker9;
                                        if (node1.InnerXml == "Maker10") newObj.MakerType = MakerType.Maker10;
                                        break;

                                    // Output address fields are bytes; non-numeric text or values
                                    // above 255 throw into the catch.
                                    case "UtdataID":
                                        newObj.UtdataID = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "UtdataPort":
                                        newObj.UtdataPort = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "FontSize":
                                        newObj.Font = new Font(FontFamily.GenericSansSerif,
                                                (float)Convert.ToDecimal(node1.InnerXml) * WB.ScaleFactor,
                                                FontStyle.Regular);
                                        break;

                                    case "Options":
                                        // Each Options child is stored as a code at its position,
                                        // with index 0 for the first child, and so on.
                                        for (int ptr = 0; ptr <= node1.ChildNodes.Count - 1; ptr++) {
                                            newObj.setCode(ptr, node1.ChildNodes[ptr].InnerXml);
                                        }
                                        break;

                                    case "Messages":
                                        for (int ptr = 0; ptr <= node1.ChildNodes.Count - 1; ptr++) {
                                            // A message is stored only where getCode_In for that
                                            // position is non-empty when Messages is reached, so
                                            // the result depends on whether the Options element
                                            // comes earlier in the node.
                                            if (newObj.getCode_In(ptr) != "") newObj.setMessage(ptr, node1.ChildNodes[ptr].InnerXml);
                                        }
                                        break;

                                    case "X":
                                        newObj.Left = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Y":
                                        newObj.Top = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Width":
                                        newObj.Width = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Height":
                                        newObj.Height = Convert.ToInt32(node1.InnerXml);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Errors are reported under this method's name and not rethrown.
                WB.NotifyAboutError("Project.LoadComboBox", ex.Message);
            }
        }

        /// <summary>
        /// Builds one CChamber in window WinID: its name, chamber kind and number, output address
        /// and value, sound file, bounds and two images.
        /// </summary>
        private void LoadChamber(XmlNode node, int WinID) {
            int index = 0;
            // Created before the first pass, so the instance exists even if no Nr is found, but it
            // is only filled when a positive Nr was read.
            CChamber newObj = new CChamber();

            try {
                if ((WinID >= 1) && (WinID <= 101)) {
                    if (getWindow(WinID) != null) {

                        // Registration by Nr comes first so the later property loop always works
                        // on the object the window already holds.
                        foreach (XmlNode node1 in node.ChildNodes) {
                            switch (node1.Name) {
                                case "Nr":
                                    index = Convert.ToInt32(node1.InnerXml);
                                    if ((index >= 1) && (index <= 32)) {
                                        getWindow(WinID).addChamber(index, newObj);
                                    }

                                    break;
                            }
                        }

                        if ((index > 0) && (newObj != null)) {
                            foreach (XmlNode node1 in node.ChildNodes) {
                                switch (node1.Name) {
                                    // This loader reads the name from ChamberName; a plain Name
                                    // element is ignored here.
                                    case "ChamberName":
                                        newObj.Name = node1.InnerXml;
                                        break;

                                    case "ChamberType":
                                        if (node1.InnerXml == "TypeA") newObj.ChamberType = ChamberType.TypeA;
                                        if (node1.InnerXml == "TypeB") newObj.ChamberType = ChamberType.TypeB;
                                        break;

                                    // Maps "Chamber1" to "Chamber10" onto the Chamber enum;
                                    // unmatched text leaves it unchanged.
                                    case "Type":
                                        if (node1.InnerXml == "Chamber1") newObj.Chamber = Chamber.Chamber1;
                                        if (node1.InnerXml == "Chamber2") newObj.Chamber = Chamber.Chamber2;
                                        if (node1.InnerXml == "Chamber3") newObj.Chamber = Chamber.Chamber3;
                                        if (node1.InnerXml == "Chamber4") newObj.Chamber = Chamber.Chamber4;
                                        if (node1.InnerXml == "Chamber5") newObj.Chamber = Chamber.Chamber5;
                                        if (node1.InnerXml == "Chamber6") newObj.Chamber = Chamber.Chamber6;
                                        if (node1.InnerXml == "Chamber7") newObj.Chamber = Chamber.Chamber7;
                                        if (node1.InnerXml == "Chamber8") newObj.Chamber = Chamber.Chamber8;
                                        if (node1.InnerXml == "Chamber9") newObj.Chamber = Chamber.Chamber9;
                                        if (node1.InnerXml == "Chamber10") newObj.Chamber = Chamber.Chamber10;
                                        break;

                                    // UtdataID, UtdataPort and UtdataValue are each stored as a
                                    // byte, limited to 0 to 255.
                                    case "UtdataID":
                                        newObj.UtdataID = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "UtdataPort":
                                        newObj.UtdataPort = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "UtdataValue":
                                        newObj.UtdataValue = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "Sound":
                                        // An empty Sound element keeps whatever SoundFile the new
                                        // object already has instead of assigning an empty path.
                                        if (node1.InnerXml != "") newObj.SoundFile = node1.InnerXml;
                                        break;

                                    case "X":
                                        newObj.Left = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Y":
                                        newObj.Top = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Width":
                                        newObj.Width = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Height":
                                        newObj.Height = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Img":
                                        // Img feeds setImg_inaktiv and Img2 feeds setImg_aktiv;
                                        // the strings are passed through exactly as written in the
                                        // XML.
                                        newObj.setImg_inaktiv(node1.InnerXml);
                                        break;

                                    case "Img2":
                                        newObj.setImg_aktiv(node1.InnerXml);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Failures are reported and swallowed; the chamber may stay registered but only
                // partly configured.
                WB.NotifyAboutError("Project.LoadChamber", ex.Message);
            }
        }

        /// <summary>
        /// Builds one CIntervalLog in window WinID, including timing values, a file name, two flags
        /// and up to 20 log rows.
        /// </summary>
        private void LoadIntervalLogg(XmlNode node, int WinID) {
            int index = 0;
            byte r, g, b;
            // Starts as null and is created only when Nr is read, so a node without Nr never
            // creates an object.
            CIntervalLog newObj = null;

            try {
                if ((WinID >= 1) && (WinID <= 101)) {
                    if (getWindow(WinID) != null) {
                        foreach (XmlNode node1 in node.ChildNodes) {
                            switch (node1.Name) {
                                case "Nr":
                                    index = Convert.ToInt32(node1.InnerXml);
                                    // A fresh object is made for each Nr child, so duplicate Nr
                                    // elements each register a separate instance and the second
                                    // pass fills only the last one.
                                    newObj = new CIntervalLog();
                                    if ((index >= 1) && (index <= 32)) {
                                        getWindow(WinID).addIntervalLog(index, newObj);
                                    }
                                    break;
                            }
                        }

                        // The null check matters here because the object is created inside the
                        // first pass.
                        if ((index > 0) && (newObj != null)) {
                            foreach (XmlNode node1 in node.ChildNodes) {
                                switch (node1.Name) {
                                    case "StartImage":
                                        // Empty image strings are skipped so the object's existing
                                        // image string is kept.
                                        if (node1.InnerXml != "") newObj.StartImageStr = node1.InnerXml;
                                        break;

                                    case "StopImage":
                                        if (node1.InnerXml != "") newObj.StopImageStr = node1.InnerXml;
                                        break;

                                    case "Interval":
                                        // Interval and MaxLogTime are parsed as plain integers
                                        // with no range check.
                                        newObj.Inteval = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "MaxLogTime":
                                        newObj.MaxLogTime = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Filename":
                                        newObj.Filename = node1.InnerXml;
                                        break;

                                    case "UserControlled":
                                        // The file stores flags as "-1" for true; any other text,
                                        // including "1" or an empty element, gives false.
                                        if (node1.InnerXml == "-1") { newObj.UserControlled = true; } else { newObj.UserControlled = false; }
                                        break;

                                    case "GenerateFilename":
                                        // Same "-1" convention as UserControlled.
                                        if (node1.InnerXml == "-1") { newObj.GenerateFilename = true; } else { newObj.GenerateFilename = false; }
                                        break;

                                    case "BackColor":
                                        r = Convert.ToByte(node1.ChildNodes[0].InnerXml);
                                        g = Convert.ToByte(node1.ChildNodes[1].InnerXml);
                                        b = Convert.ToByte(node1.ChildNodes[2].InnerXml);
                                        newObj.BackColor = Color.FromArgb(r, g, b);
                                        break;

                                    case "Log":
                                        // Each child of Log is matched against the row names;
                                        // children with other names are skipped.
                                        foreach (XmlNode node2 in node1) {
                                            // Scans all 20 row numbers for each child, so only
                                            // Row1 to Row20 are recognised; for example Row3 maps
                                            // to slot 2, while Row21 matches nothing.
                                            for (int ptr = 0; ptr < 20; ptr++) {
                                                if (node2.Name == "Row" + (ptr + 1).ToString()) {
                                                    foreach (XmlNode node3 in node2) {
                                                        switch (node3.Name) {
                                                            case "Aktiv":
                                                                // Row flags use the same convention: "-1" sets the
                                                                // row active, anything else sets it inactive.
                                                                if (node3.InnerXml == "-1") {
                                                                    newObj.setAktiv(ptr, true);
                                                                }
                                                                else {
                                                                    newObj.setAktiv(ptr, false);
                                                                }
                                                                break;

                                                            case "ID":
                                                                // An empty ID or Port is skipped, leaving that row's
                                                                // current value, while a non-empty one must fit in a
                                                                // byte.
                                                                if (node3.InnerXml != "") newObj.setID(ptr, Convert.ToByte(node3.InnerXml));
                                                                break;

                                                            case "Port":
                                                                if (node3.InnerXml != "") newObj.setPort(ptr, Convert.ToByte(node3.InnerXml));
                                                                break;

                                                            case "Comment":
                                                                // Comments are stored as given, including empty
                                                                // text.
                                                                newObj.setComment(ptr, node3.InnerXml);
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        break;

                                    case "X":
                                        newObj.Left = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Y":
                                        newObj.Top = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Width":
                                        newObj.Width = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Height":
                                        newObj.Height = Convert.ToInt32(node1.InnerXml);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Reports the error under this method's name and continues without rethrowing.
                WB.NotifyAboutError("Project.LoadIntervalLogg", ex.Message);
            }
        }

        /// <summary>
        /// Builds one CValueLabel in window WinID: a raw input range, a display range, an input
        /// address, colours, font, alignment and update settings.
        /// </summary>
        private void LoadValueLabel(XmlNode node, int WinID) {
            int index = 0;
            byte r, g, b;
            // Null until Nr is read; each Nr creates and registers its own new instance.
            CValueLabel newObj = null;

            try {
                if ((WinID >= 1) && (WinID <= 101)) {
                    if (getWindow(WinID) != null) {
                        foreach (XmlNode node1 in node.ChildNodes) {
                            switch (node1.Name) {
                                case "Nr":
                                    index = Convert.ToInt32(node1.InnerXml);
                                    // Created on every Nr, so with duplicate Nr elements only the
                                    // last object receives the properties.
                                    newObj = new CValueLabel();
                                    if ((index >= 1) && (index <= 32)) {
                                        getWindow(WinID).addValueLabel(index, newObj);
                                    }
                                    break;
                            }
                        }

                        if ((index > 0) && (newObj != null)) {
                            foreach (XmlNode node1 in node.ChildNodes) {
                                switch (node1.Name) {
                                    case "BitMax":
                                        // BitMin and BitMax give the raw input range as integers
                                        // here, unlike the byte-typed limits in LoadBarGraph.
                                        newObj.BitMax = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "BitMin":
                                        newObj.BitMin = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "ValueMax":
                                        // ValueMin and ValueMax are stored as integers; nothing
                                        // checks that the minimum lies below the maximum.
                                        newObj.ValueMax = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "ValueMin":
                                        newObj.ValueMin = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "IndataID":
                                        newObj.IndataID = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "IndataPort":
                                        newObj.IndataPort = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "BackColor":
                                        r = Convert.ToByte(node1.ChildNodes[0].InnerXml);
                                        g = Convert.ToByte(node1.ChildNodes[1].InnerXml);
                                        b = Convert.ToByte(node1.ChildNodes[2].InnerXml);
                                        newObj.BackColor = Color.FromArgb(r, g, b);
                                        break;

                                    // Note the element name FrontColor, not FontColor; it sets the
                                    // text colour.
                                    case "FrontColor":
                                        r = Convert.ToByte(node1.ChildNodes[0].InnerXml);
                                        g = Convert.ToByte(node1.ChildNodes[1].InnerXml);
                                        b = Convert.ToByte(node1.ChildNodes[2].InnerXml);
                                        newObj.ForeColor = Color.FromArgb(r, g, b);
                                        break;

                                    case "FontSize":
                                        // The scaled font goes into FontSettings rather than Font.
                                        newObj.FontSettings = new Font(FontFamily.GenericSansSerif,
                                                (float)Convert.ToDecimal(node1.InnerXml) * WB.ScaleFactor,
                                                FontStyle.Regular);
                                        break;

                                    case "ProhibitUpdateMs":
                                        // ProhibitUpdateMs and MeanValueOf are stored as integers
                                        // without range checks.
                                        newObj.ProhibitUpdateMs = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "MeanValueOf":
                                        newObj.MeanValueOf = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "X":
                                        newObj.Left = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Y":
                                        newObj.Top = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Width":
                                        newObj.Width = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Height":
                                        newObj.Height = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Alignment":
                                        // Alignment is applied to the inner cText2 member rather
                                        // than to the label itself, using the same three words as
                                        // the other loaders.
                                        if (node1.InnerXml == "Vänster") newObj.cText2.TextAlign = ContentAlignment.TopLeft;
                                        if (node1.InnerXml == "Centrerad") newObj.cText2.TextAlign = ContentAlignment.TopCenter;
                                        if (node1.InnerXml == "Höger") newObj.cText2.TextAlign = ContentAlignment.TopRight;
                                        break;

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Any parse failure is reported here and the method returns normally.
                WB.NotifyAboutError("Project.LoadValueLabel", ex.Message);
            }
        }

        /// <summary>
        /// Builds one CBarGraph in window WinID: an image, a growth direction, an input address
        /// with byte limits, and its bounds.
        /// </summary>
        private void LoadBarGraph(XmlNode node, int WinID) {
            int index = 0;
            // Remains null unless an Nr child is present.
            CBarGraph newObj = null;

            try {
                if ((WinID >= 1) && (WinID <= 101)) {
                    if (getWindow(WinID) != null) {
                        foreach (XmlNode node1 in node.ChildNodes) {
                            switch (node1.Name) {
                                case "Nr":
                                    index = Convert.ToInt32(node1.InnerXml);
                                    // A new graph is made per Nr, and each one in range is
                                    // registered.
                                    newObj = new CBarGraph();
                                    if ((index >= 1) && (index <= 32)) {
                                        getWindow(WinID).addBarGraph(index, newObj);
                                    }
                                    break;
                            }
                        }

                        if ((index > 0) && (newObj != null)) {
                            foreach (XmlNode node1 in node.ChildNodes) {
                                switch (node1.Name) {
                                    case "Img":
                                        // An empty Img keeps the current image value.
                                        if (node1.InnerXml != "") newObj.Img = node1.InnerXml;
                                        break;

                                    case "IncreasDirection":
                                        // Exact matches select up, down or left; every other
                                        // value, including an empty or misspelt one, falls through
                                        // to DIR_RIGHT.
                                        if (node1.InnerXml == "UP") { newObj.IncreasDirection = IncreasDirection_t.DIR_UP; }
                                        else if (node1.InnerXml == "DOWN") { newObj.IncreasDirection = IncreasDirection_t.DIR_DOWN; }
                                        else if (node1.InnerXml == "LEFT") { newObj.IncreasDirection = IncreasDirection_t.DIR_LEFT; }
                                        else { newObj.IncreasDirection = IncreasDirection_t.DIR_RIGHT; }
                                        break;

                                    case "IndataID":
                                        newObj.IndataID = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "IndataPort":
                                        newObj.IndataPort = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "BitMax":
                                        // BitMax and BitMin are bytes here, so limits must lie
                                        // between 0 and 255 or the load ends in the catch.
                                        newObj.BitMax = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "BitMin":
                                        newObj.BitMin = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "X":
                                        // The same coordinate is stored twice: once as the live
                                        // Left and once as startLEFT, so the loaded position stays
                                        // available separately from the live bounds.
                                        newObj.Left = Convert.ToInt32(node1.InnerXml);
                                        newObj.startLEFT = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Y":
                                        newObj.Top = Convert.ToInt32(node1.InnerXml);
                                        newObj.startTOP = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Width":
                                        // Likewise the loaded size is kept in MaxWidth and
                                        // MaxHeight as well as in the live Width and Height.
                                        newObj.MaxWidth = Convert.ToInt32(node1.InnerXml);
                                        newObj.Width = Convert.ToInt32(node1.InnerXml);
                                        break;

                                    case "Height":
                                        newObj.MaxHeight = Convert.ToInt32(node1.InnerXml);
                                        newObj.Height = Convert.ToInt32(node1.InnerXml);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Errors are reported and swallowed, so the caller carries on with the next
                // element.
                WB.NotifyAboutError("Project.LoadBarGraph", ex.Message);
            }
        }

        /// <summary>
        /// Builds one CCircularCounter in window WinID: an input trigger, an output address, step
        /// and direction, reset trigger, start value and wrap point; no position or size elements
        /// are read.
        /// </summary>
        private void LoadCircularCounter(XmlNode node, int WinID) {
            int index = 0;
            CCircularCounter newObj = null;

            try {
                if ((WinID >= 1) && (WinID <= 101)) {
                    if (getWindow(WinID) != null) {
                        foreach (XmlNode node1 in node.ChildNodes) {
                            switch (node1.Name) {
                                // This loader keys on CCNr instead of Nr, so a plain Nr element
                                // leaves index at 0 and the counter is never built.
                                case "CCNr":
                                    index = Convert.ToInt32(node1.InnerXml);
                                    // Created per CCNr child, so duplicates register separate
                                    // instances and only the last one is filled.
                                    newObj = new CCircularCounter();
                                    if ((index >= 1) && (index <= 32)) {
                                        getWindow(WinID).addCircularCounter(index, newObj);
                                    }
                                    break;
                            }
                        }

                        if ((index > 0) && (newObj != null)) {
                            foreach (XmlNode node1 in node.ChildNodes) {
                                switch (node1.Name) {
                                    case "IndataID":
                                        newObj.IndataID = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "IndataPort":
                                        newObj.IndataPort = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "TriggValue":
                                        // An empty TriggValue is skipped and keeps the object's
                                        // current value; a non-empty one must fit in a byte.
                                        if (node1.InnerXml != "") newObj.TriggValue = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "UtdataID":
                                        newObj.UtdataID = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "UtdataPort":
                                        newObj.UtdataPort = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "Step":
                                        newObj.Step = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "INCDEC":
                                        // Only the exact text "DEC" makes the counter count down;
                                        // any other value, including empty, sets INC.
                                        if (node1.InnerXml == "DEC") {
                                            newObj.INCDEC = E_INCDEC.DEC;
                                        }
                                        else {
                                            newObj.INCDEC = E_INCDEC.INC;
                                        }
                                        break;

                                    case "ResetID":
                                        newObj.ResetID = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "ResetPort":
                                        newObj.ResetPort = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "ResetTriggValue":
                                        // An empty ResetTriggValue falls back to 1 instead of
                                        // keeping the object's current value.
                                        if (node1.InnerXml != "") { newObj.ResetTriggValue = Convert.ToByte(node1.InnerXml); } else { newObj.ResetTriggValue = 1; }
                                        break;

                                    case "StartValue":
                                        // StartValue and ResetAt are bytes, so both must lie
                                        // between 0 and 255.
                                        newObj.StartValue = Convert.ToByte(node1.InnerXml);
                                        break;

                                    case "ResetAt":
                                        newObj.ResetAt = Convert.ToByte(node1.InnerXml);
                                        break;

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Reports and swallows the failure; a counter already registered keeps the
                // properties set so far.
                WB.NotifyAboutError("Project.LoadCircularCounter", ex.Message);
            }
        }
        #endregion
        #endregion


    }
}
