/*
 * Turns XML configuration nodes into control objects placed on a window: value-count-reset,
 * text-time and text-time-port-reset objects, joysticks, gauges and plain WinForms labels. Each
 * loader receives one element node and a window ID, and does nothing unless the ID lies in 1..101
 * and getWindow finds a window. It then makes two passes over the node's children: the first finds
 * the number tag, creates the object and hands it to the window for numbers 1..32, and the second
 * copies the remaining tags onto that object. The loaders share conventions: "-1" means true,
 * colours are three child elements read as red, green and blue, and font sizes are multiplied by
 * WB.ScaleFactor. An exception anywhere except the gauge's needle-colour step ends the loader and
 * is reported through WB.NotifyAboutError.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    // <summary>
    // All settings from config xml file
    // </summary>
    public partial class Project
    {
        /// <summary>
        /// Builds one value-count-reset object from a node and attaches it to window WinID. Nothing
        /// is returned. The only effects are the object handed to the window's addVCR in the first
        /// pass, the properties set on it in the second pass, or a report through
        /// WB.NotifyAboutError when a conversion throws.
        /// </summary>
        private void LoadValueCountReset(XmlNode node, int WinID)
        {
            // Stays 0 when the node has no VCRNr tag, and the second pass below then skips the
            // node entirely. A VCRNr of 0 or less has the same effect.
            int _Nr = 0;
            // Scratch bytes shared by the BackColor and FrontColor tags. Each colour tag
            // overwrites all three before using them, so nothing carries over between tags.
            byte _red, _green, _blue;
            CValueCountReset valueCountReset = null;
            try
            {
                // Both conditions are checked before any child is read. An ID outside 1..101, or
                // one for which getWindow returns null, ignores the whole node with no error
                // report.
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    // The first pass looks only for the number tag, so the object exists before
                    // any property tag is applied, wherever VCRNr sits among the children. Every
                    // other tag is ignored here and handled in the second pass.
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        switch (child.Name)
                        {
                            case "VCRNr":
                                // A non-numeric or empty VCRNr makes Convert.ToInt32 throw, and
                                // control jumps to the catch before any object is created or
                                // registered.
                                _Nr = Convert.ToInt32(child.InnerXml);
                                // Each VCRNr tag creates a fresh object. If the tag appears twice,
                                // the second object replaces the first in this variable, and only
                                // that second object receives the properties below.
                                valueCountReset = new CValueCountReset(true);
                                // Registration happens only for numbers 1 to 32, and before the
                                // second pass, so the window is given the object while its
                                // properties are still at their constructor values.
                                if (_Nr >= 1 && _Nr <= 32) getWindow(WinID).addVCR(_Nr, valueCountReset);
                                break;
                            default:
                                break;
                        }
                    }
                    // Guards the property pass: without a VCRNr tag both values keep their start
                    // values and no property is set.
                    if (_Nr > 0 && valueCountReset != null)
                    {
                        // Tags are applied in document order. Unknown tags fall to the default
                        // case and are ignored, and a tag repeated in the node is applied each
                        // time, so its last occurrence wins.
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "Text":
                                    valueCountReset.Text = child.InnerXml;
                                    break;
                                case "Start":
                                    // Start and ResetValue below both assign ResetValue, so
                                    // whichever of the two comes later in the node decides the
                                    // value. Start is parsed as Int64 and accepts values outside
                                    // the Int32 range, which ResetValue's Convert.ToInt32 rejects
                                    // with an OverflowException.
                                    valueCountReset.ResetValue = Convert.ToInt64(child.InnerXml);
                                    break;
                                case "Antal":
                                    // An empty Antal is treated as 0 because Convert.ToInt64
                                    // throws a FormatException on an empty string. Whitespace-only
                                    // text is not empty and still throws.
                                    if (child.InnerXml != "") valueCountReset.Antal = Convert.ToInt64(child.InnerXml);
                                    else valueCountReset.Antal = 0;
                                    break;
                                case "Reset":
                                    // Boolean tags use -1 for true: only the exact text "-1" sets
                                    // CanReset, while "1", "true" or an empty tag all clear it.
                                    if (child.InnerXml == "-1") valueCountReset.CanReset = true;
                                    else valueCountReset.CanReset = false;
                                    break;
                                case "ResetValue":
                                    // Empty text gives 0 rather than an exception. Text outside
                                    // the Int32 range throws OverflowException and ends the load.
                                    if (child.InnerXml != "") valueCountReset.ResetValue = Convert.ToInt32(child.InnerXml);
                                    else valueCountReset.ResetValue = 0;
                                    break;
                                case "Step":
                                    // Parsed as unsigned, so a negative Step such as "-1" throws
                                    // OverflowException instead of being stored, and an empty tag
                                    // throws FormatException.
                                    valueCountReset.Step = Convert.ToUInt32(child.InnerXml);
                                    break;
                                case "Img":
                                    // An empty Img tag is skipped, so ImgStr keeps the value it
                                    // already had instead of becoming an empty string.
                                    if (child.InnerXml != "") valueCountReset.ImgStr = child.InnerXml;
                                    break;
                                case "BackColor":
                                    // Colour tags hold three child elements read by position as
                                    // red, green and blue, each 0..255. Their element names are
                                    // not checked. With fewer than three children the indexer
                                    // returns null and the InnerXml access throws, and a value
                                    // such as 300 overflows Convert.ToByte; either way the load
                                    // ends.
                                    _red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                    _green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                    _blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                    // Color.FromArgb with three components gives a fully opaque
                                    // colour; for example 255, 0, 0 yields pure red.
                                    valueCountReset.BackColor = Color.FromArgb(_red, _green, _blue);
                                    break;
                                case "FrontColor":
                                    _red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                    _green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                    _blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                    valueCountReset.ForeColor = Color.FromArgb(_red, _green, _blue);
                                    break;
                                case "FontSize":
                                    // The font family and style are fixed, and only the size comes
                                    // from the file. Convert.ToDecimal parses with the current
                                    // culture's number format, and the size is multiplied by
                                    // WB.ScaleFactor, so FontSize 10 with a scale factor of 1.5
                                    // gives a 15-point sans-serif font.
                                    valueCountReset.FontSettings = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, (float)Convert.ToDecimal(child.InnerXml) * WB.ScaleFactor, System.Drawing.FontStyle.Regular);
                                    break;
                                case "Enabled":
                                    if (child.InnerXml == "-1") valueCountReset.Enabled = true;
                                    else valueCountReset.Enabled = false;
                                    break;
                                case "IndataID":
                                    // IndataID and IndataPort are parsed as bytes, so they must be
                                    // whole numbers 0..255. Unlike TriggValue, they have no
                                    // empty-text fallback, so an empty tag throws here.
                                    valueCountReset.IndataID = Convert.ToByte(child.InnerXml);
                                    break;
                                case "IndataPort":
                                    valueCountReset.IndataPort = Convert.ToByte(child.InnerXml);
                                    break;
                                case "TriggValue":
                                    // An empty TriggValue defaults to 1, not 0. A non-empty value
                                    // must fit in a byte.
                                    if(child.InnerXml != "") valueCountReset.TriggValue = Convert.ToByte(child.InnerXml);
                                    else valueCountReset.TriggValue = 1;
                                    break;
                                case "X":
                                    // X, Y, Width and Height are applied as given, without the
                                    // WB.ScaleFactor scaling that the font size receives.
                                    valueCountReset.Left = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Y":
                                    valueCountReset.Top = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Width":
                                    valueCountReset.Width = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Height":
                                    valueCountReset.Height = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "TriggValueLarmSida":
                                    // The tag is matched as TriggValueLarmSida while the property
                                    // is TriggvalueLarmSida. The switch compares tag names
                                    // case-sensitively, so the file must use exactly this
                                    // spelling.
                                    valueCountReset.TriggvalueLarmSida = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "ReuccuringLarm":
                                    if (child.InnerXml == "-1") valueCountReset.ReuccuringLarm = true;
                                    else valueCountReset.ReuccuringLarm = false;
                                    break;
                                case "LarmIntervall":
                                    // There is no empty-text fallback here, so an empty
                                    // LarmIntervall throws, and LarmSida and any later tags are
                                    // left unapplied.
                                    valueCountReset.LarmIntervall = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "LarmSida":
                                    // An empty LarmSida stores -1 rather than 0, and any other
                                    // text must parse as an Int32.
                                    if (child.InnerXml != "") valueCountReset.Larmsida = Convert.ToInt32(child.InnerXml);
                                    else valueCountReset.Larmsida = -1;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A thrown conversion stops both passes at the failing tag. The window already
                // received the object in the first pass, so it keeps it with only the tags before
                // the failure applied. The error text carries this method's name and the exception
                // message.
                WB.NotifyAboutError("Project.LoadValueCountReset", e.Message);
            }
        }
        
        /// <summary>
        /// Uses the same two-pass scheme as LoadValueCountReset, for a text-time object registered
        /// through addVTT under the VTTNr tag. The time tags StartTid and TotalTidTicks and the
        /// three Triggvalue parts are read as plain numbers, with no checks on their ranges.
        /// </summary>
        private void LoadValueTextTime(XmlNode node, int WinID)
        {
            int _Nr = 0;
            byte _red, _green, _blue;
            CValueTextTime valueTextTime = null;
            try
            {
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        switch (child.Name)
                        {
                            case "VTTNr":
                                _Nr = Convert.ToInt32(child.InnerXml);
                                // A repeated VTTNr creates a new object each time, and only the
                                // last one receives properties.
                                valueTextTime = new CValueTextTime(true);
                                // The window receives the object for numbers 1..32 before any
                                // property below is set.
                                if (_Nr >=1 && _Nr <= 32) getWindow(WinID).addVTT(_Nr, valueTextTime);
                                break;
                            default:
                                break;
                        }
                    }
                    if (_Nr > 0 && valueTextTime != null)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "Text":
                                    // Only this loader passes Text through
                                    // WB.StringCompensate_SingelANDToDoubleAND before storing it.
                                    // The other loaders in this class assign InnerXml directly.
                                    valueTextTime.Text = WB.StringCompensate_SingelANDToDoubleAND(child.InnerXml);
                                    break;
                                case "Reset":
                                    if (child.InnerXml == "-1") valueTextTime.CanReset = true;
                                    else valueTextTime.CanReset = false;
                                    break;
                                case "StartTid":
                                    // StartTid is a single Int32. The port-reset variant below
                                    // instead splits its start time into byte-sized
                                    // StartTidSekunder and StartTidMinuter tags.
                                    valueTextTime.StartTid = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "TotalTidTicks":
                                    // TotalTidTicks is read as Int64, so it accepts counts beyond
                                    // the Int32 range; an empty tag throws.
                                    valueTextTime.TotalTidTicks = Convert.ToInt64(child.InnerXml);
                                    break;
                                case "IncCount":
                                    // IncCount follows the same -1-means-true rule as the other
                                    // flags.
                                    if (child.InnerXml == "-1") valueTextTime.IncCount = true;
                                    else valueTextTime.IncCount = false;
                                    break;
                                case "Img":
                                    if (child.InnerXml != "") valueTextTime.ImgStr = child.InnerXml;
                                    break;
                                case "BackColor":
                                    _red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                    _green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                    _blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                    valueTextTime.BackColor = Color.FromArgb(_red, _green, _blue);
                                    break;
                                case "FrontColor":
                                    _red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                    _green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                    _blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                    valueTextTime.ForeColor = Color.FromArgb(_red, _green, _blue);
                                    break;
                                case "FontSize":
                                    valueTextTime.FontSettings = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, (float)Convert.ToDecimal(child.InnerXml) * WB.ScaleFactor, System.Drawing.FontStyle.Regular);
                                    break;
                                case "Enabled":
                                    if (child.InnerXml == "-1") valueTextTime.Enabled = true;
                                    else valueTextTime.Enabled = false;
                                    break;
                                case "IndataID":
                                    valueTextTime.IndataID = Convert.ToByte(child.InnerXml);
                                    break;
                                case "IndataPort":
                                    valueTextTime.IndataPort = Convert.ToByte(child.InnerXml);
                                    break;
                                case "TriggValue":
                                    if (child.InnerXml != "") valueTextTime.TriggValue = Convert.ToByte(child.InnerXml);
                                    else valueTextTime.TriggValue = 1;
                                    break;
                                case "X":
                                    valueTextTime.Left = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Y":
                                    valueTextTime.Top = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Width":
                                    valueTextTime.Width = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Height":
                                    valueTextTime.Height = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "TriggvalueTimmar":
                                    // Hours, minutes and seconds for the trigger arrive as three
                                    // independent tags and are stored without range checks. A
                                    // value of 90 minutes is kept as 90 rather than carried into
                                    // hours.
                                    valueTextTime.TriggvalueTimmar = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "TriggvalueMinuter":
                                    valueTextTime.TriggvalueMinuter = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "TriggvalueSekunder":
                                    valueTextTime.TriggvalueSekunder = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "ReuccuringLarm":
                                    if (child.InnerXml == "-1") valueTextTime.ReuccuringLarm = true;
                                    else valueTextTime.ReuccuringLarm = false;
                                    break;
                                case "LarmIntervall":
                                    valueTextTime.LarmIntervall = Convert.ToInt32(child.InnerXml);
                                    break;
                                // This loader matches "Larmsida" with a lower-case s, whereas
                                // LoadValueCountReset matches "LarmSida". A file using the other
                                // spelling falls to the default case and leaves Larmsida unset.
                                case "Larmsida":
                                    if (child.InnerXml != "") valueTextTime.Larmsida = Convert.ToInt32(child.InnerXml);
                                    else valueTextTime.Larmsida = -1;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // MessageBox.Show takes the text first and the caption second, so the dialog body
                // shows the method name and its title bar shows the exception message. The call
                // blocks until the dialog is closed, and only then is the error also passed to
                // WB.NotifyAboutError.
                MessageBox.Show("Project.LoadValueTextTime", e.Message);
                WB.NotifyAboutError("Project.LoadValueTextTime", e.Message);
            }
        }

        /// <summary>
        /// Two-pass loader for a port-reset text-time object registered through addVTTPortReset.
        /// Beyond the text-time tags it reads clock-output and reset ID/port pairs and an output
        /// time unit, most of them bytes that fall back to 0 when empty.
        /// </summary>
        private void LoadValueTextTimePortReset(XmlNode node, int WinID)
        {
            int _Nr = 0;
            byte _red, _green, _blue;
            CValueTextTimePortReset valueTextTimePortReset = null;
            try
            {
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        switch (child.Name)
                        {
                            case "VTTPortResetNr":
                                _Nr = Convert.ToInt32(child.InnerXml);
                                // Each VTTPortResetNr tag creates a fresh object, and only the
                                // last one created receives the property tags.
                                valueTextTimePortReset = new CValueTextTimePortReset(true);
                                if (_Nr >= 1 && _Nr <= 32) getWindow(WinID).addVTTPortReset(_Nr, valueTextTimePortReset);
                                break;
                            default:
                                break;
                        }
                    }
                    if (_Nr > 0 && valueTextTimePortReset != null)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "Text":
                                    valueTextTimePortReset.Text = child.InnerXml;
                                    break;
                                case "Reset":
                                    if (child.InnerXml == "-1") valueTextTimePortReset.CanReset = true;
                                    else valueTextTimePortReset.CanReset = false;
                                    break;
                                case "StartTidSekunder":
                                    // Start seconds and minutes are parsed as bytes, so each must
                                    // be 0..255. Values such as 75 seconds are accepted unchanged.
                                    valueTextTimePortReset.StartTidSekunder = Convert.ToByte(child.InnerXml);
                                    break;
                                case "StartTidMinuter":
                                    valueTextTimePortReset.StartTidMinuter = Convert.ToByte(child.InnerXml);
                                    break;
                                case "TotalTidTicks":
                                    valueTextTimePortReset.TotalTidTicks = Convert.ToInt64(child.InnerXml);
                                    break;
                                case "IncCount":
                                    if (child.InnerXml == "-1") valueTextTimePortReset.IncCount = true;
                                    else valueTextTimePortReset.IncCount = false;
                                    break;
                                case "Img":
                                    if (child.InnerXml != "") valueTextTimePortReset.ImgStr = child.InnerXml;
                                    break;
                                case "BackColor":
                                    _red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                    _green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                    _blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                    valueTextTimePortReset.BackColor = Color.FromArgb(_red, _green, _blue);
                                    break;
                                case "FrontColor":
                                    _red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                    _green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                    _blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                    valueTextTimePortReset.ForeColor = Color.FromArgb(_red, _green, _blue);
                                    break;
                                case "FontSize":
                                    valueTextTimePortReset.FontSettings = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, (float)Convert.ToDecimal(child.InnerXml) * WB.ScaleFactor, System.Drawing.FontStyle.Regular);
                                    break;
                                case "Enabled":
                                    if (child.InnerXml == "-1") valueTextTimePortReset.Enabled = true;
                                    else valueTextTimePortReset.Enabled = false;
                                    break;
                                case "IndataID":
                                    valueTextTimePortReset.IndataID = Convert.ToByte(child.InnerXml);
                                    break;
                                case "IndataPort":
                                    valueTextTimePortReset.IndataPort = Convert.ToByte(child.InnerXml);
                                    break;
                                case "TriggValue":
                                    if (child.InnerXml != "") valueTextTimePortReset.TriggValue = Convert.ToByte(child.InnerXml);
                                    else valueTextTimePortReset.TriggValue = 1;
                                    break;
                                case "ClockOutID":
                                    // ClockOutID, ClockOutPort, ResetID, ResetPort and ResetValue
                                    // all map empty text to 0 rather than throwing.
                                    if (child.InnerXml != "") valueTextTimePortReset.ClockOutID = Convert.ToByte(child.InnerXml);
                                    else valueTextTimePortReset.ClockOutID = 0;
                                    break;
                                case "ClockOutPort":
                                    if (child.InnerXml != "") valueTextTimePortReset.ClockOutPort = Convert.ToByte(child.InnerXml);
                                    else valueTextTimePortReset.ClockOutPort = 0;
                                    break;
                                case "TidsenhetUt":
                                    // Only the exact text "Sekunder" selects seconds. Every other
                                    // value, including an empty tag or different letter case,
                                    // selects minutes.
                                    if (child.InnerXml == "Sekunder") valueTextTimePortReset.TidsenhetUt = E_Tidienhet.E_SEKUNDER;
                                    else valueTextTimePortReset.TidsenhetUt = E_Tidienhet.E_MINUTER;
                                    break;
                                case "ResetID":
                                    if (child.InnerXml != "") valueTextTimePortReset.ResetID = Convert.ToByte(child.InnerXml);
                                    else valueTextTimePortReset.ResetID = 0;
                                    break;
                                case "ResetPort":
                                    if (child.InnerXml != "") valueTextTimePortReset.ResetPort = Convert.ToByte(child.InnerXml);
                                    else valueTextTimePortReset.ResetPort = 0;
                                    break;
                                case "ResetValue":
                                    // ResetValue is a byte here, limited to 0..255, whereas the
                                    // value-count-reset loader reads its ResetValue as Int32 or
                                    // Int64.
                                    if (child.InnerXml != "") valueTextTimePortReset.ResetValue = Convert.ToByte(child.InnerXml);
                                    else valueTextTimePortReset.ResetValue = 0;
                                    break;
                                case "X":
                                    valueTextTimePortReset.Left = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Y":
                                    valueTextTimePortReset.Top = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Width":
                                    valueTextTimePortReset.Width = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Height":
                                    valueTextTimePortReset.Height = Convert.ToInt32(child.InnerXml);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors end the load with the same partial configuration as in the other loaders.
                // Unlike LoadValueTextTime, no message box is shown.
                WB.NotifyAboutError("Project.LoadValueTextTimePortReset", e.Message);
            }
        }

        /// <summary>
        /// Two-pass loader for a CJoyStick registered through addJoyStick under the Nr tag. After
        /// the property pass it derives each axis's start value from that axis's BitMin and BitMax,
        /// so the derived values depend on the whole node having been read.
        /// </summary>
        private void LoadJoyStick(XmlNode node, int WinID)
        {
            int _Nr = 0;
            CJoyStick joyStick = null;
            try
            {
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        switch (child.Name)
                        {
                            case "Nr":
                                _Nr = Convert.ToInt32(child.InnerXml);
                                // Unlike the value loaders, the joystick constructor takes no
                                // argument.
                                joyStick = new CJoyStick();
                                if (_Nr >= 1 && _Nr <= 32) getWindow(WinID).addJoyStick(_Nr, joyStick);
                                break;
                            default:
                                break;
                        }
                    }
                    if (_Nr > 0 && joyStick != null)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                // Name is matched and discarded, the same as any unknown tag.
                                case "Name":
                                    break;
                                case "X_BitMax":
                                    // Axis limits are read as Int32 values and are combined into
                                    // X_Value and Y_Value only after this loop finishes. No check
                                    // enforces that BitMin is below BitMax.
                                    joyStick.X_BitMax = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "X_BitMin":
                                    joyStick.X_BitMin = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "X_NedtrycktID":
                                    // The NedtrycktID and NedtrycktPort values for each axis are
                                    // bytes, so empty text or values over 255 throw and stop the
                                    // load.
                                    joyStick.X_NedtrycktID = Convert.ToByte(child.InnerXml);
                                    break;
                                case "X_NedtrycktPort":
                                    joyStick.X_NedtrycktPort = Convert.ToByte(child.InnerXml);
                                    break;
                                case "InvertX":
                                    // InvertX and InvertY use the -1-means-true rule; any other
                                    // text turns inversion off.
                                    if (child.InnerXml == "-1") joyStick.InvertX = true;
                                    else joyStick.InvertX = false;
                                    break;
                                case "Y_BitMax":
                                    joyStick.Y_BitMax = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Y_BitMin":
                                    joyStick.Y_BitMin = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Y_NedtrycktID":
                                    joyStick.Y_NedtrycktID = Convert.ToByte(child.InnerXml);
                                    break;
                                case "Y_NedtrycktPort":
                                    joyStick.Y_NedtrycktPort = Convert.ToByte(child.InnerXml);
                                    break;
                                case "InvertY":
                                    if (child.InnerXml == "-1") joyStick.InvertY = true;
                                    else joyStick.InvertY = false;
                                    break;
                                case "Img":
                                    // There are two separate images: Img sets the background and
                                    // CursorImg sets the marker. An empty tag leaves the current
                                    // value in place.
                                    if (child.InnerXml != "") joyStick.ImgBackgroundStr = child.InnerXml;
                                    break;
                                case "CursorImg":
                                    if (child.InnerXml != "") joyStick.ImgMarkerStr = child.InnerXml;
                                    break;
                                case "ReturnToCenter":
                                    // ReturnToCenter, FreeClick and Enabled follow the same -1
                                    // rule as the other flags.
                                    if (child.InnerXml == "-1") joyStick.ReturnToCenter = true;
                                    else joyStick.ReturnToCenter = false;
                                    break;
                                case "FreeClick":
                                    if (child.InnerXml == "-1") joyStick.FreeClick = true;
                                    else joyStick.FreeClick = false;
                                    break;
                                case "Enabled":
                                    if (child.InnerXml == "-1") joyStick.Enabled = true;
                                    else joyStick.Enabled = false;
                                    break;
                                case "X":
                                    // Placement is taken as unscaled pixels; WB.ScaleFactor is not
                                    // applied to joystick geometry.
                                    joyStick.Left = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Y":
                                    joyStick.Top = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Width":
                                    joyStick.Width = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Height":
                                    joyStick.Height = Convert.ToInt32(child.InnerXml);
                                    break;
                                default:
                                    break;
                            }
                        }
                        // The start values are computed after the property loop, so BitMax and
                        // BitMin are final whatever their order in the file. The result is the
                        // middle of the range: BitMin 0 and BitMax 255 give 128. Convert.ToInt32 rounds a .5
                        // result to the nearest even number. Absent tags leave the constructor
                        // values in the formula.
                        joyStick.X_Value = joyStick.X_BitMin + Convert.ToInt32((((joyStick.X_BitMax - joyStick.X_BitMin) / 2) + 0.5));
                        // Y gets the same midpoint from its own limits. For example, Y_BitMin 10
                        // and Y_BitMax 20 give 10 + 6 = 16, because 5.5 rounds to the even 6.
                        joyStick.Y_Value = joyStick.Y_BitMin + Convert.ToInt32((((joyStick.Y_BitMax - joyStick.Y_BitMin) / 2) + 0.5));
                    }
                }
            }
            catch (Exception e)
            {
                // A failure leaves the already registered joystick partly configured. If it
                // happens during the property pass, X_Value and Y_Value are never computed.
                WB.NotifyAboutError("Project.LoadJoyStick", e.Message);
            }
        }

        /// <summary>
        /// Two-pass loader for a Cgauge registered through addGauge under the Nr tag. It reads
        /// needle and background images, the input ID and port, angle and value limits, needle
        /// geometry, and an alarm condition made of LarmID, LarmPort, TriggVal and LarmValue.
        /// </summary>
        private void LoadGauge(XmlNode node, int WinID)
        {
            int _Nr = 0;
            byte _red, _green, _blue;
            Cgauge gauge = null;
            try
            {
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        switch (child.Name)
                        {
                            case "Nr":
                                _Nr = Convert.ToInt32(child.InnerXml);
                                // Each Nr tag creates a fresh Cgauge, and only the last one
                                // created receives the property tags.
                                gauge = new Cgauge();
                                if (_Nr >= 1 && _Nr <= 32) getWindow(WinID).addGauge(_Nr, gauge);
                                break;
                            default:
                                break;
                        }
                    }
                    if (_Nr > 0 && gauge != null)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                // Name is matched and discarded, like an unknown tag.
                                case "Name":
                                    break;
                                case "Background1":
                                    // Empty background or needle image tags are skipped, so the
                                    // gauge keeps the image path it already had.
                                    if (child.InnerXml != "") gauge.Background_Img1 = child.InnerXml;
                                    break;
                                case "Background2":
                                    if (child.InnerXml != "") gauge.Background_Img2 = child.InnerXml;
                                    break;
                                case "LarmID":
                                    gauge.LarmID = Convert.ToByte(child.InnerXml);
                                    break;
                                case "LarmPort":
                                    gauge.LarmPort = Convert.ToByte(child.InnerXml);
                                    break;
                                case "TriggVal":
                                    // TriggVal is matched against four exact names. Any other
                                    // text, including an empty tag or a lower-case name, falls
                                    // back to GREATER_THEN.
                                    if (child.InnerXml == "EQUALS") gauge.TriggVal = ETriggVal.EQUALS;
                                    else if (child.InnerXml == "GREATER_THEN") gauge.TriggVal = ETriggVal.GREATER_THEN;
                                    else if (child.InnerXml == "LESS_THEN") gauge.TriggVal = ETriggVal.LESS_THEN;
                                    else if (child.InnerXml == "NOT_EQUAL_TO") gauge.TriggVal = ETriggVal.NOT_EQUAL_TO;
                                    else gauge.TriggVal = ETriggVal.GREATER_THEN;
                                    break;
                                case "LarmValue":
                                    // LarmValue is a byte like the input ID and Port, so it is
                                    // limited to 0..255.
                                    gauge.LarmValue = Convert.ToByte(child.InnerXml);
                                    break;
                                case "Needle":
                                    if (child.InnerXml != "") gauge.Needle_Img = child.InnerXml;
                                    break;
                                case "ID":
                                    gauge.ID = Convert.ToByte(child.InnerXml);
                                    break;
                                case "Port":
                                    gauge.Port = Convert.ToByte(child.InnerXml);
                                    break;
                                case "Origo_X":
                                    // Origo_X and Origo_Y are Int32 values stored as given;
                                    // nothing here relates them to X, Y, Width or Height.
                                    gauge.Origo_X = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Origo_Y":
                                    gauge.Origo_Y = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "RotationMedurs":
                                    // RotationMedurs is true only for the exact text "-1".
                                    if (child.InnerXml == "-1") gauge.RotationMedurs = true;
                                    else gauge.RotationMedurs = false;
                                    break;
                                case "BitMax":
                                    // Gauge value limits are bytes, 0..255, unlike the joystick's
                                    // Int32 limits, and nothing checks that BitMin is below
                                    // BitMax.
                                    gauge.BitMax = Convert.ToByte(child.InnerXml);
                                    break;
                                case "BitMin":
                                    gauge.BitMin = Convert.ToByte(child.InnerXml);
                                    break;
                                case "MaxVinkel":
                                    // MaxVinkel and MinVinkel are Int32 values with no range check
                                    // or normalisation here.
                                    gauge.MaxVinkel = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "MinVinkel":
                                    gauge.MinVinkel = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "NeedleLength":
                                    gauge.NeedleLength = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "NeedleThickness":
                                    gauge.NeedleThickness = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "NeedleColor":
                                    // The needle colour has its own try. A missing child or an
                                    // out-of-range component sets black and the load continues
                                    // with the next tag, whereas the colour tags of the other
                                    // loaders abort the whole node.
                                    try
                                    {
                                        _red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                        _green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                        _blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                        gauge.NeedleColor = Color.FromArgb(_red, _green, _blue);
                                    }
                                    catch
                                    {
                                        // Black replaces the whole colour even if red or green
                                        // parsed before the failure, because NeedleColor is
                                        // assigned only after all three components succeed.
                                        gauge.NeedleColor = Color.Black;
                                    }
                                    break;
                                case "Enabled":
                                    if (child.InnerXml == "-1") gauge.Enabled = true;
                                    else gauge.Enabled = false;
                                    break;
                                case "X":
                                    // Geometry is taken as unscaled pixels, as for the other
                                    // controls.
                                    gauge.Left = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Y":
                                    gauge.Top = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Width":
                                    gauge.Width = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Height":
                                    gauge.Height = Convert.ToInt32(child.InnerXml);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // As elsewhere, a failure outside the needle-colour step leaves the registered
                // gauge with only the tags before the failure applied.
                WB.NotifyAboutError("Project.LoadGauge", e.Message);
            }
        }

        /// <summary>
        /// Creates a plain WinForms Label and places it on window WinID through addLabel under the
        /// LabelNr tag. It then sets the label's text, font, colours, alignment and bounds from the
        /// remaining tags.
        /// </summary>
        private void LoadText(XmlNode node, int WinID)
        {
            int _Nr = 0;
            byte _red, _green, _blue;
            // The label is created before the try and before the window checks, so one Label
            // instance exists per call. Each LabelNr tag registers that same instance rather than
            // a new one.
            Label text = new System.Windows.Forms.Label();
            try
            {
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        switch (child.Name)
                        {
                            case "LabelNr":
                                _Nr = Convert.ToInt32(child.InnerXml);
                                // Registration happens only for numbers 1..32. A non-numeric
                                // LabelNr throws in Convert.ToInt32 and ends the load before
                                // registration.
                                if (_Nr >= 1 && _Nr <= 32) getWindow(WinID).addLabel(_Nr, text);
                                break;
                            default:
                                break;
                        }
                    }
                    // text is assigned a new Label above and is never null here, so only _Nr
                    // decides whether the properties are applied.
                    if (_Nr > 0 && text != null)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            switch (child.Name)
                            {
                                case "Text":
                                    // InnerXml keeps markup, so text escaped in the file arrives
                                    // still escaped: "&" written in the file appears as "&amp;".
                                    text.Text = child.InnerXml;
                                    break;
                                case "FontSize":
                                    // The label's Font is replaced outright, using the same scaled
                                    // sans-serif rule as the value loaders: FontSize 8 with a
                                    // ScaleFactor of 2 gives a 16-point font.
                                    text.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, (float)Convert.ToDecimal(child.InnerXml) * WB.ScaleFactor, System.Drawing.FontStyle.Regular);
                                    break;
                                case "BackColor":
                                    // Label colours use the tag names BackColor and FontColor,
                                    // whereas the value loaders use FrontColor for the foreground.
                                    // Both take three red, green and blue children.
                                    _red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                    _green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                    _blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                    text.BackColor = Color.FromArgb(_red, _green, _blue);
                                    break;
                                case "FontColor":
                                    _red = Convert.ToByte(child.ChildNodes[0].InnerXml);
                                    _green = Convert.ToByte(child.ChildNodes[1].InnerXml);
                                    _blue = Convert.ToByte(child.ChildNodes[2].InnerXml);
                                    text.ForeColor = Color.FromArgb(_red, _green, _blue);
                                    break;
                                case "Alignment":
                                    // Alignment accepts three exact texts, each mapped to a
                                    // top-row ContentAlignment. Any other text leaves the label's
                                    // current TextAlign untouched, and because the texts differ,
                                    // at most one of the three checks can match.
                                    if (child.InnerXml == "Vänster") text.TextAlign = System.Drawing.ContentAlignment.TopLeft;
                                    if (child.InnerXml == "Centrerad") text.TextAlign = System.Drawing.ContentAlignment.TopCenter;
                                    if (child.InnerXml == "Höger") text.TextAlign = System.Drawing.ContentAlignment.TopRight;
                                    break;
                                case "X":
                                    // Bounds are set in pixels, unscaled and in tag order, so a
                                    // later X or Width overrides an earlier one.
                                    text.Left = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Y":
                                    text.Top = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Width":
                                    text.Width = Convert.ToInt32(child.InnerXml);
                                    break;
                                case "Height":
                                    text.Height = Convert.ToInt32(child.InnerXml);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // If the first pass completed, the label stays registered with only the tags
                // before the failing one applied, and the error is reported under this method's
                // name.
                WB.NotifyAboutError("Project.LoadText", e.Message);
            }
        }
    }

}
