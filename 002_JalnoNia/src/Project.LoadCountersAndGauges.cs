/*
 * Builds on-screen widgets for one window from XML elements: value counters with reset, time
 * counters, time counters with port reset, joysticks, gauges and plain text labels. Every loader
 * takes one element and a window number. It checks that the number lies in 1..101 and that
 * getWindow returns a window, then makes two passes over the element's children. The first pass
 * finds the numbering child, creates the widget and hands it to the window's matching add method
 * when the number is 1..32; the second pass copies each recognised child onto that widget. Any
 * exception ends the load of that element and is reported through WB.NotifyAboutError with the
 * loader's name, so a widget already added keeps only the properties set before the failure.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DirectX.Capture;
using System.Xml;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;

namespace JalnoNia
{
    public partial class Project
    {
        /// <summary>
        /// Loads one value counter with reset for window WinID, numbered by its VCRNr child. It
        /// returns nothing, and conversion failures are reported rather than thrown to the caller.
        /// </summary>
        private void LoadValueCountReset(XmlNode node, int WinID)
        {
            // ID stays 0 unless a VCRNr child is found. The second pass is skipped while ID is 0
            // or negative, so an element without a usable number leaves no counter behind.
            int ID = 0;
            // Scratch bytes shared by the two colour cases. Convert.ToByte throws for any channel
            // outside 0..255, such as "256", and that ends the whole element.
            byte Red, Green, Blue;
            CValueCountReset obj = null;
            // Every conversion below can throw on empty or malformed text. The catch at the bottom
            // turns that into an error report, and any property child after the failing one is
            // left unset.
            try
            {
                // Window numbers outside 1..101 are skipped silently, with no error report.
                if (WinID >= 1 && WinID <= 101)
                {
                    // A window number inside the range that getWindow does not resolve is also
                    // skipped without a report.
                    if (getWindow(WinID) != null)
                    {
                        // First pass: the numbering child may sit anywhere among its siblings, so
                        // the object is created here before any property is applied. Without this
                        // pass, properties listed ahead of VCRNr would have no object to land on.
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "VCRNr":
                                    // Convert.ToInt32 throws on empty or non-numeric text, which
                                    // aborts the element before any object exists.
                                    ID = Convert.ToInt32(child.InnerXml);
                                    // A new counter is made for every VCRNr child. With
                                    // duplicates, each earlier counter has already been added to
                                    // the window, and only the last one receives the properties
                                    // below.
                                    obj = new CValueCountReset(true);
                                    // Only numbers 1..32 are handed to the window. A larger
                                    // positive number still creates the counter and still lets the
                                    // second pass run on it.
                                    if (ID >= 1 && ID <= 32)
                                    {
                                        getWindow(WinID).addVCR(ID, obj);
                                    }
                                    break;
                            }
                        }
                        // The second pass runs once an object exists and ID is positive. By this
                        // point the object has already been passed to addVCR, so its property
                        // values are set after it was added.
                        if (ID > 0 && obj != null)
                        {
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                switch (child.Name)
                                {
                                    case "Text":
                                        // Text is passed through
                                        // WB.StringCompensate_SingelANDToDoubleAND before it is
                                        // assigned to the counter.
                                        obj.Text = WB.StringCompensate_SingelANDToDoubleAND(child.InnerXml);
                                        break;
                                    case "Start":
                                        // Both Start and ResetValue write ResetValue, so when both
                                        // are present, the one later in the element wins. Start is
                                        // parsed as a 64-bit number and ResetValue as a 32-bit
                                        // number, so a value above 2147483647 loads only through
                                        // Start.
                                        obj.ResetValue = Convert.ToInt64(child.InnerXml);
                                        break;
                                    case "Antal":
                                        // An empty Antal means 0 instead of a conversion error.
                                        if (child.InnerXml != "")
                                        {
                                            obj.Antal = Convert.ToInt64(child.InnerXml);
                                        }
                                        else
                                        {
                                            obj.Antal = 0;
                                        }
                                        break;
                                    case "Reset":
                                        // Only the exact text "-1" means true. Values such as "1",
                                        // "true" or an empty element all give false.
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.CanReset = true;
                                        }
                                        else
                                        {
                                            obj.CanReset = false;
                                        }
                                        break;
                                    case "ResetValue":
                                        // An empty ResetValue stores 0, which also overrides a
                                        // Start read earlier in the element.
                                        if (child.InnerXml != "")
                                        {
                                            obj.ResetValue = Convert.ToInt32(child.InnerXml);
                                        }
                                        else
                                        {
                                            obj.ResetValue = 0;
                                        }
                                        break;
                                    case "Step":
                                        // Step is parsed as unsigned, so a negative value such as
                                        // "-1" throws OverflowException and stops the element.
                                        obj.Step = Convert.ToUInt32(child.InnerXml);
                                        break;
                                    case "Img":
                                        // An empty Img keeps whatever image string the counter
                                        // already had.
                                        if (child.InnerXml != "")
                                        {
                                            obj.ImgStr = child.InnerXml;
                                        }
                                        break;
                                    
                                    case "BackColor":
                                        // The first three children are taken by position as red,
                                        // green and blue, whatever their names. Fewer than three
                                        // children makes ChildNodes[i] null, and the load stops.
                                        // For example, children 255, 128 and 0 give the opaque
                                        // colour (255, 128, 0).
                                        Red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                        Green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                        Blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                        obj.BackColor = Color.FromArgb(Red, Green, Blue);
                                        break;
                                    case "FrontColor":
                                        // FrontColor is read the same way as BackColor and stored
                                        // in ForeColor.
                                        Red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                        Green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                        Blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                        obj.ForeColor = Color.FromArgb(Red, Green, Blue);
                                        break;
                                    case "FontSize":
                                        // Convert.ToDecimal reads with the current culture's
                                        // decimal separator, and the size is then scaled. For
                                        // example, "8.5" with WB.ScaleFactor 2 gives a 17-point
                                        // regular sans-serif font.
                                        obj.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(child.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                        break;
                                    case "Enabled":
                                        // Enabled follows the same rule: only "-1" is true.
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.Enabled = true;
                                        }
                                        else
                                        {
                                            obj.Enabled = false;
                                        }
                                        break;
                                    case "IndataID":
                                        // IndataID and IndataPort are bytes, so each must lie in
                                        // 0..255.
                                        obj.IndataID = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "IndataPort":
                                        obj.IndataPort = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "TriggValue":
                                        // An empty TriggValue defaults to 1, not 0.
                                        if (child.InnerXml != "")
                                        {
                                            obj.TriggValue = Convert.ToByte(child.InnerXml);
                                        }
                                        else
                                        {
                                            obj.TriggValue = 1;
                                        }
                                        break;
                                    case "X":
                                        // Position and size are used as they are, without
                                        // WB.ScaleFactor, unlike the font size.
                                        obj.Left = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Y":
                                        obj.Top = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Width":
                                        obj.Width = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Height":
                                        obj.Height = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "TriggValueLarmSida":
                                        // Element names are matched case-sensitively, so this
                                        // child must be spelled exactly TriggValueLarmSida.
                                        obj.TriggvalueLarmSida = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "ReuccuringLarm":
                                        // ReuccuringLarm is true only for "-1".
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.ReuccuringLarm = true;
                                        }
                                        else
                                        {
                                            obj.ReuccuringLarm = false;
                                        }
                                        break;
                                    case "LarmIntervall":
                                        // LarmIntervall has no empty-text fallback, so an empty
                                        // element throws and ends the load here.
                                        obj.LarmIntervall = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "LarmSida":
                                        // An empty LarmSida stores -1 instead of a page number.
                                        if (child.InnerXml != "")
                                        {
                                            obj.Larmsida = Convert.ToInt32(child.InnerXml);
                                        }
                                        else
                                        {
                                            obj.Larmsida = -1;
                                        }
                                        break;
                                }
                            }


                        }


                    }
                }

            }
            catch (Exception ex)
            {
                // The error is reported with this loader's name and is not rethrown, so the caller
                // goes on normally after this method returns.
                WB.NotifyAboutError("Project.LoadValueCountReset", ex.Message);

            }
        }
        /// <summary>
        /// Loads one time counter for window WinID, numbered by its VTTNr child, using the same
        /// two-pass pattern as the counter loader.
        /// </summary>
        private void LoadValueTextTime(XmlNode node, int WinID)
        {
            // ID 0 means no VTTNr child has been seen, and in that case no time counter is
            // populated.
            int ID = 0;
            // These bytes hold the colour channels. Each must be 0..255, or Convert.ToByte throws.
            byte Red, Green, Blue;
            CValueTextTime obj = null;
            // A failure in either pass jumps to the catch below. A time counter already added to
            // the window then keeps only the properties read so far.
            try
            {
                // Window numbers outside 1..101 produce no widget and no message.
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        // Property children may come before VTTNr, which is why the object is
                        // created in a separate first pass.
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "VTTNr":
                                    ID = Convert.ToInt32(child.InnerXml);
                                    // A new CValueTextTime is made for each VTTNr child. Only the
                                    // last one made is filled by the second pass.
                                    obj = new CValueTextTime(true);
                                    // Numbers 1..32 are handed to the window through addVTT. Other
                                    // positive numbers still reach the second pass.
                                    if (ID >= 1 && ID <= 32)
                                    {
                                        getWindow(WinID).addVTT(ID, obj);
                                    }
                                    break;
                            }
                        }
                        // Properties are applied after the object was passed to addVTT.
                        if (ID > 0 && obj != null)
                        {
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                switch (child.Name)
                                {
                                    case "Text":
                                        // Text goes through
                                        // WB.StringCompensate_SingelANDToDoubleAND, the same as in
                                        // the other loaders.
                                        obj.Text = WB.StringCompensate_SingelANDToDoubleAND(child.InnerXml);
                                        break;
                                    case "Reset":
                                        // CanReset is true only for the exact text "-1".
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.CanReset = true;
                                        }
                                        else
                                        {
                                            obj.CanReset = false;
                                        }
                                        break;
                                    case "StartTid":
                                        // StartTid is read as a 32-bit value, while TotalTidTicks
                                        // below is read as 64-bit.
                                        obj.StartTid = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "TotalTidTicks":
                                        obj.TotalTidTicks = Convert.ToInt64(child.InnerXml);
                                        break;
                                    case "IncCount":
                                        // IncCount is true only for "-1".
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.IncCount = true;
                                        }
                                        else
                                        {
                                            obj.IncCount = false;
                                        }
                                        break;
                                    case "Img":
                                        // An empty Img keeps the previous image string.
                                        if (child.InnerXml != "")
                                        {
                                            obj.ImgStr = child.InnerXml;
                                        }
                                        break;
                                 
                                    case "BackColor":
                                        // The three colour channels are read by child position, in
                                        // the order red, green, blue.
                                        Red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                        Green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                        Blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                        obj.BackColor = Color.FromArgb(Red, Green, Blue);
                                        break;
                                    case "FrontColor":
                                        Red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                        Green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                        Blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                        obj.ForeColor = Color.FromArgb(Red, Green, Blue);
                                        break;
                                    case "FontSize":
                                        // The font size is multiplied by WB.ScaleFactor. For
                                        // example, "10" with a factor of 1.5 gives 15 points.
                                        obj.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(child.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                        break;
                                    case "Enabled":
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.Enabled = true;
                                        }
                                        else
                                        {
                                            obj.Enabled = false;
                                        }
                                        break;
                                    case "IndataID":
                                        // IndataID and IndataPort must each fit in a byte.
                                        obj.IndataID = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "IndataPort":
                                        obj.IndataPort = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "TriggValue":
                                        // An empty TriggValue falls back to 1.
                                        if (child.InnerXml != "")
                                        {
                                            obj.TriggValue = Convert.ToByte(child.InnerXml);
                                        }
                                        else
                                        {
                                            obj.TriggValue = 1;
                                        }                                        break;
                                    case "X":
                                        // Coordinates and size are not scaled.
                                        obj.Left = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Y":
                                        obj.Top = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Width":
                                        obj.Width = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Height":
                                        obj.Height = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "TriggvalueTimmar":
                                        // The trigger point is given as three separate integers in
                                        // TriggvalueTimmar, TriggvalueMinuter and
                                        // TriggvalueSekunder. None of them is range-checked here.
                                        obj.TriggvalueTimmar = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "TriggvalueMinuter":
                                        obj.TriggvalueMinuter = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "TriggvalueSekunder":
                                        obj.TriggvalueSekunder = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "ReuccuringLarm":
                                        // ReuccuringLarm is true only for "-1".
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.ReuccuringLarm = true;
                                        }
                                        else
                                        {
                                            obj.ReuccuringLarm = false;
                                        }
                                        break;
                                    case "LarmIntervall":
                                        // LarmIntervall throws on empty text, unlike Larmsida
                                        // below.
                                        obj.LarmIntervall = Convert.ToInt32(child.InnerXml);
                                        break;
                                    // This loader matches "Larmsida" with a lower-case s, while
                                    // the counter loader matches "LarmSida". Because matching is
                                    // case-sensitive, each element must use its own loader's
                                    // spelling.
                                    case "Larmsida":
                                        if (child.InnerXml != "")
                                        {
                                            obj.Larmsida = Convert.ToInt32(child.InnerXml);
                                        }
                                        else
                                        {
                                            // An empty Larmsida stores -1.
                                            obj.Larmsida = -1;
                                        }
                                        break;
                                }
                            }


                        }


                    }
                }

            }
            catch (Exception ex)
            {
                // MessageBox.Show takes the text first and the caption second, so the loader's
                // name is the message body and the exception message is the title. The box blocks
                // until it is dismissed, and only then is the error passed on to
                // WB.NotifyAboutError.
                MessageBox.Show("Project.LoadValueTextTime",ex.Message);
                WB.NotifyAboutError("Project.LoadValueTextTime", ex.Message);

            }
        }
        /// <summary>
        /// Loads one time counter with port reset, numbered by VTTPortResetNr, using the same
        /// two-pass pattern. Beyond the time counter fields, it reads ClockOutID, ClockOutPort,
        /// TidsenhetUt, ResetID, ResetPort and ResetValue, and most of these fall back to a default
        /// when empty.
        /// </summary>
        private void LoadValueTextTimePortReset(XmlNode node, int WinID)
        {
            // ID stays 0, and nothing is populated, unless a VTTPortResetNr child is present.
            int ID = 0;
            byte Red, Green, Blue;
            CValueTextTimePortReset obj = null;
            try
            {
                // Out-of-range window numbers are skipped without a report.
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        // The first pass creates the object wherever VTTPortResetNr sits among the
                        // children, so property order does not matter.
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "VTTPortResetNr":
                                    ID = Convert.ToInt32(child.InnerXml);
                                    // Each VTTPortResetNr child creates a new object. Only the
                                    // last one gets properties.
                                    obj = new CValueTextTimePortReset(true);
                                    // Only numbers 1..32 reach addVTTPortReset.
                                    if (ID >= 1 && ID <= 32)
                                    {
                                        getWindow(WinID).addVTTPortReset(ID, obj);
                                    }
                                    break;
                            }
                        }
                        // Properties are set after the object was handed to the window.
                        if (ID > 0 && obj != null)
                        {
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                switch (child.Name)
                                {
                                    case "Text":
                                        // Text passes through
                                        // WB.StringCompensate_SingelANDToDoubleAND before it is
                                        // assigned.
                                        obj.Text = WB.StringCompensate_SingelANDToDoubleAND(child.InnerXml);
                                        break;
                                    case "Reset":
                                        // CanReset is true only for "-1".
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.CanReset = true;
                                        }
                                        else
                                        {
                                            obj.CanReset = false;
                                        }
                                        break;
                                    case "StartTidSekunder":
                                        // StartTidSekunder and StartTidMinuter are bytes, so each
                                        // must be 0..255. This element has no single StartTid
                                        // child like the plain time counter.
                                        obj.StartTidSekunder = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "StartTidMinuter":
                                        obj.StartTidMinuter = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "TotalTidTicks":
                                        // TotalTidTicks is a 64-bit value and throws on empty
                                        // text.
                                        obj.TotalTidTicks = Convert.ToInt64(child.InnerXml);
                                        break;
                                    case "IncCount":
                                        // IncCount is true only for "-1".
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.IncCount = true;
                                        }
                                        else
                                        {
                                            obj.IncCount = false;
                                        }
                                        break;
                                    case "Img":
                                        if (child.InnerXml != "")
                                        {
                                            obj.ImgStr = child.InnerXml;
                                        }
                                        break;
                                 
                                    case "BackColor":
                                        // Colour channels are read by position and must each fit
                                        // in a byte.
                                        Red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                        Green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                        Blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                        obj.BackColor = Color.FromArgb(Red, Green, Blue);
                                        break;
                                    case "FrontColor":
                                        Red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                        Green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                        Blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                        obj.ForeColor = Color.FromArgb(Red, Green, Blue);
                                        break;
                                    case "FontSize":
                                        // The font size is scaled by WB.ScaleFactor after a
                                        // culture-dependent decimal parse.
                                        obj.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(child.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                        break;
                                    case "Enabled":
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.Enabled = true;
                                        }
                                        else
                                        {
                                            obj.Enabled = false;
                                        }
                                        break;
                                    case "IndataID":
                                        // IndataID and IndataPort throw on empty text, unlike the
                                        // ClockOut and Reset fields below.
                                        obj.IndataID = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "IndataPort":
                                        obj.IndataPort = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "TriggValue":
                                        // An empty TriggValue becomes 1.
                                        if (child.InnerXml != "")
                                        {
                                            obj.TriggValue = Convert.ToByte(child.InnerXml);
                                        }
                                        else
                                        {
                                            obj.TriggValue = 1;
                                        }
                                        break;
                                    case "ClockOutID":
                                        // An empty ClockOutID or ClockOutPort falls back to 0
                                        // instead of throwing.
                                        if (child.InnerXml != "")
                                        {
                                            obj.ClockOutID = Convert.ToByte(child.InnerXml);
                                        }
                                        else
                                        {
                                            obj.ClockOutID = 0;
                                        }
                                        break;
                                    case "ClockOutPort":
                                        if (child.InnerXml != "")
                                        {
                                            obj.ClockOutPort = Convert.ToByte(child.InnerXml);
                                        }
                                        else
                                        {
                                            obj.ClockOutPort = 0;
                                        }
                                        break;
                                    case "TidsenhetUt":
                                        // Only the exact text "Sekunder" selects E_SEKUNDER. Every
                                        // other value, including an empty element, selects
                                        // E_MINUTER.
                                        if (child.InnerXml == "Sekunder")
                                        {
                                            obj.TidsenhetUt = E_Tidienhet.E_SEKUNDER;
                                        }
                                        else
                                        {
                                            obj.TidsenhetUt = E_Tidienhet.E_MINUTER;
                                        }


                                        break;
                                    case "ResetID":
                                        // An empty ResetID, ResetPort or ResetValue becomes 0.
                                        if (child.InnerXml != "")
                                        {
                                            obj.ResetID = Convert.ToByte(child.InnerXml);
                                        }
                                        else
                                        {
                                            obj.ResetID = 0;
                                        }
                                        break;
                                    case "ResetPort":
                                        if (child.InnerXml != "")
                                        {
                                            obj.ResetPort = Convert.ToByte(child.InnerXml);
                                        }
                                        else
                                        {
                                            obj.ResetPort = 0;
                                        }
                                        break;
                                    case "ResetValue":
                                        if (child.InnerXml != "")
                                        {
                                            // Here ResetValue is a byte, so it must lie in 0..255,
                                            // unlike the 32-bit ResetValue of the counter loader.
                                            obj.ResetValue = Convert.ToByte(child.InnerXml);
                                        }
                                        else
                                        {
                                            obj.ResetValue = 0;
                                        }
                                        break;
                                    case "X":
                                        // Position and size are unscaled integers.
                                        obj.Left = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Y":
                                        obj.Top = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Width":
                                        obj.Width = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Height":
                                        obj.Height = Convert.ToInt32(child.InnerXml);
                                        break;
   
                                }
                            }


                        }


                    }
                }

            }
            catch (Exception ex)
            {
                // Reported and not rethrown. An already added object keeps the properties that
                // were read before the failure.
                WB.NotifyAboutError("Project.LoadValueTextTimePortReset", ex.Message);

            }
        }

        /// <summary>
        /// Loads one joystick, numbered by its Nr child and added through addJoyStick. After all
        /// property children are read, it sets both axis values from their bit ranges.
        /// </summary>
        private void LoadJoyStick(XmlNode node, int WinID)
        {
            // ID 0 means no Nr child was found, and the rest of the load is skipped.
            int ID = 0;
            CJoyStick obj = null;
            try
            {
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "Nr":
                                    ID = Convert.ToInt32(child.InnerXml);
                                    // A joystick is created for every Nr child. Only the last one
                                    // is filled in and given starting axis values.
                                    obj = new CJoyStick();
                                    // Only numbers 1..32 are handed to addJoyStick.
                                    if (ID >= 1 && ID <= 32)
                                    {
                                        getWindow(WinID).addJoyStick(ID, obj);
                                    }
                                    break;
                            }
                        }
                        // The second pass, and the axis calculation after it, run only when a
                        // positive Nr was read.
                        if (ID > 0 && obj != null)
                        {
                            foreach (XmlNode child in node.ChildNodes)
                            {

                                switch (child.Name)
                                {
                                    // Name is recognised but discarded.
                                    case "Name":
                                        break;
                                    case "X_BitMax":
                                        // The bit limits may appear in any order among the
                                        // children, because the axis values are computed only
                                        // after this loop ends.
                                        obj.X_BitMax = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "X_BitMin":
                                        obj.X_BitMin = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "X_NedtrycktID":
                                        // The Nedtryckt ID and port fields are bytes, so values
                                        // above 255 throw.
                                        obj.X_NedtrycktID = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "X_NedtrycktPort":
                                        obj.X_NedtrycktPort = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "InvertX":

                                        // InvertX is true only for "-1", and the same rule applies
                                        // to InvertY.
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.InvertX = true;
                                        }
                                        else
                                        {
                                            obj.InvertX = false;
                                        }

                                        break;
                                    case "Y_BitMax":
                                        obj.Y_BitMax = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Y_BitMin":
                                        obj.Y_BitMin = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Y_NedtrycktID":
                                        obj.Y_NedtrycktID = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "Y_NedtrycktPort":
                                        obj.Y_NedtrycktPort = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "InvertY":

                                        if (child.InnerXml == "-1")
                                        {
                                            obj.InvertY = true;
                                        }
                                        else
                                        {
                                            obj.InvertY = false;
                                        }


                                        break;
                                    case "Img":
                                        // Img sets the background image string and CursorImg sets
                                        // the marker image string. An empty element keeps the
                                        // previous value.
                                        if (child.InnerXml != "")
                                        {
                                            obj.ImgBackgroundStr = child.InnerXml;
                                        }
                                        break;
                                    case "CursorImg":
                                        if (child.InnerXml != "")
                                        {
                                            obj.ImgMarkerStr = child.InnerXml;
                                        }
                                        break;
                                    case "ReturnToCenter":
                                        // ReturnToCenter, FreeClick and Enabled are each true only
                                        // for "-1".
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.ReturnToCenter = true;
                                        }
                                        else
                                        {
                                            obj.ReturnToCenter = false;
                                        }
                                        break;
                                    case "FreeClick":
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.FreeClick = true;
                                        }
                                        else
                                        {
                                            obj.FreeClick = false;
                                        }
                                        break;
                                    case "Enabled":
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.Enabled = true;
                                        }
                                        else
                                        {
                                            obj.Enabled = false;
                                        }
                                        break;
                                    case "X":
                                        // Position and size are not scaled.
                                        obj.Left = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Y":
                                        obj.Top = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Width":
                                        obj.Width = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Height":
                                        obj.Height = Convert.ToInt32(child.InnerXml);
                                        break;
                                }
                            }
                            // Each axis starts at half its bit span: the difference is halved, 0.5
                            // is added, and Convert.ToInt32 rounds to the nearest integer, with
                            // ties going to even. For example, X_BitMax 1023 and X_BitMin 0 give
                            // 512, and 255 and 0 give 128. This line is reached only if no
                            // property child threw.
                            obj.X_Value = Convert.ToInt32(((obj.X_BitMax - obj.X_BitMin) / 2) + 0.5);
                            // The Y axis is computed the same way from Y_BitMax and Y_BitMin.
                            obj.Y_Value = Convert.ToInt32(((obj.Y_BitMax - obj.Y_BitMin) / 2) + 0.5);

                        }


                    }
                }

            }
            catch (Exception ex)
            {
                // Reported and not rethrown. After a failure, the axis values are not computed.
                WB.NotifyAboutError("Project.LoadJoyStick", ex.Message);

            }
        }


    


        /// <summary>
        /// Loads one gauge, numbered by its Nr child and added through addGauge. It reads
        /// background and needle images, input ID and port, alarm settings, and needle geometry and
        /// colour.
        /// </summary>
        private void LoadGauge(XmlNode node, int WinID)
        {
            // ID 0 means no Nr child was seen, and no gauge is populated.
            int ID = 0;
            byte Red, Green, Blue;
            // These bytes hold the needle colour channels and are used only inside the NeedleColor
            // case.
            Cgauge obj = null;
            try
            {
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "Nr":
                                    ID = Convert.ToInt32(child.InnerXml);
                                    // A new gauge is made for each Nr child. Only the last one
                                    // made is filled in.
                                    obj = new Cgauge();
                                    // Only numbers 1..32 reach addGauge.
                                    if (ID >= 1 && ID <= 32)
                                    {
                                        getWindow(WinID).addGauge(ID, obj);
                                    }
                                    break;
                            }
                        }
                        // Properties are applied after the gauge was passed to addGauge.
                        if (ID > 0 && obj != null)
                        {
                            foreach (XmlNode child in node.ChildNodes)
                            {

                                switch (child.Name)
                                {
                                        
                                          
                                    // Name is recognised but ignored.
                                    case "Name":
                                        break;
                                 
                                    case "Background1":
                                        // An empty Background1 or Background2 keeps the gauge's
                                        // previous image string.
                                        if (child.InnerXml != "")
                                        {
                                            obj.Background_Img1 = child.InnerXml;
                                        }
                                        break;
                                    case "Background2":
                                        if (child.InnerXml != "")
                                        {
                                            obj.Background_Img2 = child.InnerXml;
                                        }
                                        break;
                                    
                                    case "LarmID":
                                        // LarmID and LarmPort are bytes and throw on empty text.
                                        obj.LarmID = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "LarmPort":
                                        obj.LarmPort = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "TriggVal":
                                        // TriggVal maps exactly four spellings onto ETriggVal. Any
                                        // other text, including an empty element or a different
                                        // letter case, becomes GREATER_THEN.
                                        if (child.InnerXml == "EQUALS")
                                        {
                                            obj.TriggVal = ETriggVal.EQUALS;
                                        }else
                                        if (child.InnerXml == "GREATER_THEN")
                                        {
                                            obj.TriggVal = ETriggVal.GREATER_THEN;
                                        }else
                                        if (child.InnerXml == "LESS_THEN")
                                        {
                                            obj.TriggVal = ETriggVal.LESS_THEN;
                                        }
                                        else
                                        if (child.InnerXml == "NOT_EQUAL_TO")
                                        {
                                            obj.TriggVal = ETriggVal.NOT_EQUAL_TO;
                                        }
                                        else
                                        {
                                            obj.TriggVal = ETriggVal.GREATER_THEN;
                                        }


                                        break;
                                    case "LarmValue":
                                        // LarmValue is a byte, so it must be 0..255.
                                        obj.LarmValue = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "Needle":
                                        // An empty Needle keeps the previous needle image string.
                                        if (child.InnerXml != "")
                                        {
                                            obj.Needle_Img = child.InnerXml;
                                        }
                                        break;
                                    case "ID":
                                        // The ID and Port children fill the gauge's own ID and
                                        // Port properties. They are separate from the Nr number
                                        // used to add the gauge to the window.
                                        obj.ID = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "Port":
                                        obj.Port = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "Origo_X":
                                        // Origo_X and Origo_Y are plain integers with no range
                                        // check.
                                        obj.Origo_X = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Origo_Y":
                                        obj.Origo_Y = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "RotationMedurs":
                                        // RotationMedurs is true only for "-1".
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.RotationMedurs = true;
                                        }
                                        else
                                        {
                                            obj.RotationMedurs = false;
                                        }
                                        break;
                                    case "BitMax":
                                        // BitMax and BitMin are bytes (0..255), while the angles
                                        // below are integers.
                                        obj.BitMax = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "BitMin":
                                        obj.BitMin = Convert.ToByte(child.InnerXml);
                                        break;
                                    case "MaxVinkel":
                                        // MaxVinkel and MinVinkel are read without checking their
                                        // order or range.
                                        obj.MaxVinkel = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "MinVinkel":
                                        obj.MinVinkel = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "NeedleLength":
                                        // NeedleLength and NeedleThickness throw on empty text.
                                        obj.NeedleLength = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "NeedleThickness":
                                        obj.NeedleThickness = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "NeedleColor":
                                        // NeedleColor has its own try/catch, unlike the other
                                        // colour children. A missing channel or a value outside
                                        // 0..255 gives Color.Black, and the load goes on with the
                                        // next child.
                                        try
                                        {
                                            Red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                            Green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                            Blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                            obj.NeedleColor = Color.FromArgb(Red, Green, Blue);
                                        }catch{
                                            obj.NeedleColor = Color.Black;
                                        }
                                        break;
                                    case "Enabled":
                                        // Enabled is true only for "-1".
                                        if (child.InnerXml == "-1")
                                        {
                                            obj.Enabled = true;
                                        }
                                        else
                                        {
                                            obj.Enabled = false;
                                        }
                                        break;
                                    case "X":
                                        // Position and size are unscaled.
                                        obj.Left = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Y":
                                        obj.Top = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Width":
                                        obj.Width = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Height":
                                        obj.Height = Convert.ToInt32(child.InnerXml);
                                        break;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Reported and not rethrown. The gauge keeps the properties set before the
                // failure.
                WB.NotifyAboutError("Project.LoadGauge", ex.Message);

            }
        }



        /// <summary>
        /// Loads one text element into a Label numbered by LabelNr and added through addLabel.
        /// </summary>
        private void LoadText(XmlNode node, int WinID)
        {
            // ID stays 0 without a LabelNr child, and the label is then never added or filled.
            int ID = 0;
            byte Red, Green, Blue;
            // The Label is created before the XML is read, so obj is never null and the check
            // below depends only on ID. A single instance is used, so several LabelNr children in
            // 1..32 would add the same label under each number. It is also created when the window
            // check fails, and then it is simply dropped.
            Label obj = new Label();
            try
            {
                // Out-of-range window numbers are skipped silently.
                if (WinID >= 1 && WinID <= 101)
                {
                    if (getWindow(WinID) != null)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "LabelNr":
                                    ID = Convert.ToInt32(child.InnerXml);
                                    // Only numbers 1..32 reach addLabel. Other positive numbers
                                    // still let the second pass style the label.
                                    if (ID >= 1 && ID <= 32)
                                    {
                                        getWindow(WinID).addLabel(ID, obj);
                                    }
                                    break;
                            }
                        }
                        // Styling happens after the label was passed to addLabel.
                        if (ID > 0 && obj != null)
                        {
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                switch (child.Name)
                                {
                                    case "Text":
                                        // Text passes through
                                        // WB.StringCompensate_SingelANDToDoubleAND before it is
                                        // assigned.
                                        obj.Text = WB.StringCompensate_SingelANDToDoubleAND(child.InnerXml);
                                        break;
                                    case "FontSize":
                                        // The scaled font goes straight into Label.Font. For
                                        // example, "12" with WB.ScaleFactor 1 gives a 12-point
                                        // regular sans-serif font.
                                        obj.Font = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(child.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                        break;
                                    case "BackColor":
                                        // BackColor and FontColor read three positional channels,
                                        // red, green and blue, each of which must fit in a byte.
                                        Red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                        Green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                        Blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                        obj.BackColor = Color.FromArgb(Red, Green, Blue);
                                        break;
                                    case "FontColor":
                                        Red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                        Green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                        Blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                        obj.ForeColor = Color.FromArgb(Red, Green, Blue);
                                        break;
                                    case "Alignment":
                                        // Three separate checks are used, and at most one can
                                        // match. Any other text, such as an empty element, leaves
                                        // TextAlign as it was. Every choice keeps the text on the
                                        // top row.
                                        if (child.InnerXml == "Vänster")
                                        {
                                            obj.TextAlign = ContentAlignment.TopLeft;
                                        }
                                        if (child.InnerXml == "Centrerad")
                                        {
                                            obj.TextAlign = ContentAlignment.TopCenter;
                                        }
                                        if (child.InnerXml == "Höger")
                                        {
                                            obj.TextAlign = ContentAlignment.TopRight;
                                        }

                                        break;
                                    case "X":
                                        // Position and size are not scaled.
                                        obj.Left = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Y":
                                        obj.Top = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Width":
                                        obj.Width = Convert.ToInt32(child.InnerXml);
                                        break;
                                    case "Height":
                                        obj.Height = Convert.ToInt32(child.InnerXml);
                                        break;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Reported and not rethrown. The label keeps whatever properties were set before
                // the failure.
                WB.NotifyAboutError("Project.LoadText", ex.Message);

            }
        }
    }
}
