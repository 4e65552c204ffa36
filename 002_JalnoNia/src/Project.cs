/*
 * Reads parts of an XML project description into runtime objects: trigger conditions for a button,
 * and four kinds of value-text controls placed on numbered windows. Each value-text loader makes
 * two passes over the children of the same element. The first pass finds the number element,
 * creates the control and registers it with the window returned by getWindow. The second pass
 * copies every recognised property element onto that same control. Unknown element names are
 * skipped in both passes, so properties may appear in any order, except where one case reads a
 * field that an earlier case set. Each loader wraps its work in one try block and hands any
 * exception's message, with its own name, to WB.NotifyAboutError, so a bad value stops the rest of
 * that element but leaves fields already set and registrations already made in place.
 */
using System;
using System.Drawing;
using System.Xml;

namespace JalnoNia
{
    public partial class Project
    {
        /************************************************************************************************
         *      PRIVATE             Fönster - InnOch/Eller villkor
         ************************************************************************************************/
        private void LoadLEDTriggConditions(XmlNode node, Buttons Btn)
        {
            // Each "Statement" child becomes one TVillkor appended to Btn.Villkor in document
            // order, and children with any other name are ignored. The try wraps the whole loop,
            // so a failure inside one statement skips its Add and drops every later statement too,
            // while the statements already added stay in the list.
            TVillkor villkor;
            try
            {
                foreach (XmlNode ButtonConNODE in node.ChildNodes)
                {
                    switch (ButtonConNODE.Name)
                    {
                        case "Statement":
                            // A fresh TVillkor is created per statement, so a field missing from
                            // the XML keeps whatever TVillkor starts with rather than the value
                            // from the previous statement.
                            villkor = new TVillkor();
                            foreach (XmlNode ConitionalNODE in ButtonConNODE.ChildNodes)
                            {
                                switch (ConitionalNODE.Name)
                                {
                                    case "Condition":
                                        // Only the exact text "OR" selects E_ELLER; anything else,
                                        // including lower-case "or" or an empty element, gives
                                        // E_OCH.
                                        if (ConitionalNODE.InnerXml == "OR")
                                            villkor.Villkor = EVillkor.E_ELLER;
                                        else
                                            villkor.Villkor = EVillkor.E_OCH;     //Default is E_OCH
                                        break;
                                    case "ID":
                                        // An empty ID element leaves the field untouched. A number
                                        // outside 0 to 255 makes Convert.ToByte throw
                                        // OverflowException, and non-numeric text throws
                                        // FormatException; either one ends the whole load through
                                        // the catch.
                                        if (ConitionalNODE.InnerXml != "")
                                            villkor.ID = Convert.ToByte(ConitionalNODE.InnerXml);
                                        break;
                                    case "Port":
                                        // Same empty and range rules as ID, applied to the port.
                                        if (ConitionalNODE.InnerXml != "")
                                            villkor.Port = Convert.ToByte(ConitionalNODE.InnerXml);
                                        break;
                                    case "Operand":
                                        // Matching is exact and case-sensitive, so "equals" in
                                        // lower case falls through to the EQUALS default, and so
                                        // does any misspelt name.
                                        if (ConitionalNODE.InnerXml == "EQUALS")
                                            villkor.Operand = ETriggVal.EQUALS;
                                        else if (ConitionalNODE.InnerXml == "GREATER_THEN")
                                            villkor.Operand = ETriggVal.GREATER_THEN;
                                        else if (ConitionalNODE.InnerXml == "LESS_THEN")
                                            villkor.Operand = ETriggVal.LESS_THEN;
                                        else if (ConitionalNODE.InnerXml == "NOT_EQUAL_TO")
                                            villkor.Operand = ETriggVal.NOT_EQUAL_TO;
                                        else
                                            villkor.Operand = ETriggVal.EQUALS;     //Default is EQUALS
                                        break;
                                    case "Value":
                                        // Unlike ID and Port there is no empty check here, so an
                                        // empty Value element throws FormatException and aborts
                                        // this statement and every later one.
                                        villkor.Value = Convert.ToByte(ConitionalNODE.InnerXml);
                                        break;
                                }
                            }
                            // The condition is added even when some of its child elements were
                            // absent, carrying whatever defaults TVillkor has for them.
                            Btn.Villkor.Add(villkor);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Nothing is rethrown, so the caller carries on as if loading had succeeded, with
                // only part of the conditions in Btn.Villkor.
                WB.NotifyAboutError("Project.LoadLEDTriggConditions", e.Message);
            }
        }


        /************************************************************************************************
         *      PRIVATE             Ladda värdetext
         ************************************************************************************************/
        private void LoadValueText(XmlNode node, int WinID)
        {
            // VTNr stays 0 and tmpVT stays null until a VTNr element is found; the check before
            // the second pass relies on both.
            int VTNr = 0;
            byte tmpR1, tmpR2, tmpR3;
            CValueText tmpVT = null;
            try
            {
                // A window ID outside 1 to 101, or one for which getWindow returns null, skips the
                // whole element silently, without any error report.
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    // The first pass finds the VTNr element wherever it sits among the children,
                    // so property elements listed before it are still applied in the second pass.
                    foreach (XmlNode VTnode in node.ChildNodes)
                    {
                        switch (VTnode.Name)
                        {
                            case "VTNr":
                                VTNr = Convert.ToInt32(VTnode.InnerXml);
                                // A new CValueText is made for every VTNr element met. If there
                                // are two, only the last is filled by the second pass, and the
                                // earlier one, already passed to addValueText, gets no properties.
                                tmpVT = new CValueText();

                                // A number above 32 still produces an object that the second pass
                                // fills, but it is never handed to the window. A number of 0 or
                                // below also skips registration and, through the check below, the
                                // second pass.
                                if (VTNr >= 1 && VTNr <= 32)
                                    getWindow(WinID).addValueText(VTNr, tmpVT);
                                break;
                        }
                    }

                    // Both conditions are needed: VTNr > 0 rejects a zero or negative number, and
                    // a non-null tmpVT proves that a VTNr element existed at all.
                    if (VTNr > 0 && tmpVT != null)
                    {
                        // The second pass runs over the same children. Each recognised name sets
                        // one field, so a repeated element overwrites the earlier value.
                        foreach (XmlNode VTProperty in node.ChildNodes)
                        {
                            switch (VTProperty.Name)
                            {
                                // VTName is passed over without setting anything.
                                case "VTName":
                                    break;
                                case "Text1":
                                    // The text goes through
                                    // WB.StringCompensate_SingelANDToDoubleAND before it is
                                    // stored. InnerXml returns the element's markup, so any XML
                                    // escapes in the text reach that call still escaped.
                                    tmpVT.Text1 = WB.StringCompensate_SingelANDToDoubleAND(VTProperty.InnerXml);
                                    break;
                                case "Text2":
                                    // The Text2 element fills the Text3 field.
                                    tmpVT.Text3 = WB.StringCompensate_SingelANDToDoubleAND(VTProperty.InnerXml);
                                    break;
                                case "BitMax":
                                    // This field and those after it have no empty check, so an
                                    // empty element throws FormatException and stops all remaining
                                    // properties of this control.
                                    tmpVT.BitMax = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "BitMin":
                                    tmpVT.BitMin = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "ValueMax":
                                    tmpVT.ValueMax = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "ValueMin":
                                    tmpVT.ValueMin = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "IndataID":
                                    tmpVT.IndataID = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "IndataPort":
                                    tmpVT.IndataPort = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "BackColor":
                                    // The three child elements are taken by position as red, green
                                    // and blue for Color.FromArgb, each in the range 0 to 255.
                                    // Their element names are not checked, and fewer than three
                                    // children ends the load through the catch.
                                    tmpR1 = Convert.ToByte(VTProperty.ChildNodes[0].InnerXml);
                                    tmpR2 = Convert.ToByte(VTProperty.ChildNodes[1].InnerXml);
                                    tmpR3 = Convert.ToByte(VTProperty.ChildNodes[2].InnerXml);
                                    // Color.FromArgb with three arguments gives a fully opaque
                                    // colour.
                                    tmpVT.BackColor = Color.FromArgb(tmpR1, tmpR2, tmpR3);
                                    break;
                                case "FrontColor":
                                    tmpR1 = Convert.ToByte(VTProperty.ChildNodes[0].InnerXml);
                                    tmpR2 = Convert.ToByte(VTProperty.ChildNodes[1].InnerXml);
                                    tmpR3 = Convert.ToByte(VTProperty.ChildNodes[2].InnerXml);
                                    // The XML name FrontColor feeds the ForeColor property.
                                    tmpVT.ForeColor = Color.FromArgb(tmpR1, tmpR2, tmpR3);
                                    break;
                                case "FontSize":
                                    // Convert.ToDecimal parses with the current culture, so
                                    // whether "9.5" or "9,5" is accepted depends on the machine's
                                    // settings. The result is multiplied by WB.ScaleFactor: 10
                                    // with a factor of 1.5 gives a 15-point sans-serif font. A
                                    // product of zero or less makes the Font constructor throw.
                                    tmpVT.FontSettings = new Font(FontFamily.GenericSansSerif, (((float)Convert.ToDecimal(VTProperty.InnerXml)) * WB.ScaleFactor), FontStyle.Regular);
                                    break;
                                case "Enabled":
                                    // Only the exact string "-1" enables the control; "1", "true"
                                    // or an empty element all disable it.
                                    if (VTProperty.InnerXml == "-1")
                                        tmpVT.Enabled = true;
                                    else
                                        tmpVT.Enabled = false;
                                    break;
                                case "ProhibitUpdateMs":
                                    // Stored as written, with no range check here.
                                    tmpVT.ProhibitUpdateMs = Convert.ToInt32(VTProperty.InnerXml);
                                    break;

                                case "MeanValueOf":
                                    tmpVT.MeanValueOf = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "X":
                                    // Position and size are stored exactly as written, without the
                                    // WB.ScaleFactor that is applied to the font size.
                                    tmpVT.Left = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Y":
                                    tmpVT.Top = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Width":
                                    tmpVT.Width = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Height":
                                    tmpVT.Height = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Properties set before the failing element stay on the control, which is already
                // registered with the window.
                WB.NotifyAboutError("Project.LoadValueText", e.Message);
            }
        }


        /************************************************************************************************
         *      PRIVATE             Ladda värdetext bild
         ************************************************************************************************/
        private void LoadValueTextImage(XmlNode node, int WinID)
        {
            // Same two-pass pattern as LoadValueText, for a CValueTextImg registered through
            // addValueTextImg. Here most fields ignore empty elements, and a decimal mode rewrites
            // the bit range from the value range.
            int VTNr = 0;
            byte tmpR1, tmpR2, tmpR3;
            CValueTextImg tmpVT = null;
            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode VTnode in node.ChildNodes)
                    {
                        switch (VTnode.Name)
                        {
                            case "VTNr":
                                VTNr = Convert.ToInt32(VTnode.InnerXml);
                                tmpVT = new CValueTextImg();

                                // Registration follows the same 1 to 32 rule as in LoadValueText.
                                if (VTNr >= 1 && VTNr <= 32)
                                    getWindow(WinID).addValueTextImg(VTNr, tmpVT);
                                break;
                        }
                    }

                    if (VTNr > 0 && tmpVT != null)
                    {
                        foreach (XmlNode VTProperty in node.ChildNodes)
                        {
                            switch (VTProperty.Name)
                            {
                                case "VTName":
                                    break;
                                case "Text1":
                                    // Unlike LoadValueText, an empty element is skipped, so the
                                    // field keeps whatever CValueTextImg starts with. As there,
                                    // Text2 fills Text3.
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.Text1 = WB.StringCompensate_SingelANDToDoubleAND(VTProperty.InnerXml);
                                    break;
                                case "Text2":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.Text3 = WB.StringCompensate_SingelANDToDoubleAND(VTProperty.InnerXml);
                                    break;
                                case "BitMax":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.BitMax = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "BitMin":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.BitMin = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Decimal":
                                    // Only "Ja" and "Nej" change Decimal; any other text leaves it
                                    // as it was.
                                    if (VTProperty.InnerXml == "Ja")
                                        tmpVT.Decimal = true;
                                    else if (VTProperty.InnerXml == "Nej")
                                        tmpVT.Decimal = false;
                                    break;
                                case "DecimalStep":
                                    // DecimalStep takes effect only if a Decimal element of "Ja"
                                    // came earlier in the document; if Decimal comes later, the
                                    // step is ignored entirely. It also reads ValueMin and
                                    // ValueMax as already parsed, so those elements must come
                                    // before DecimalStep, or the bit range is computed from their
                                    // starting values.
                                    if (tmpVT.Decimal)
                                    {
                                        // For step 0.1 the factor is 100 × 0.1 = 10, so ValueMin 5
                                        // and ValueMax 30 give BitMin 50 and BitMax 300. The int
                                        // cast truncates any fraction toward zero, and a BitMin or
                                        // BitMax element that comes after DecimalStep overwrites
                                        // these computed limits.
                                        if (VTProperty.InnerXml == "0.1")
                                        {
                                            tmpVT.DecimalSteg = TDecimalSteg.TKommaEtt;
                                            tmpVT.BitMin = (int)((double)tmpVT.ValueMin * 100.0 * 0.1);
                                            tmpVT.BitMax = (int)((double)tmpVT.ValueMax * 100.0 * 0.1);
                                        }
                                        else if (VTProperty.InnerXml == "0.2")
                                        {
                                            // For step 0.2 the factor is 25 × 0.2 = 5, so ValueMax
                                            // 20 gives BitMax 100.
                                            tmpVT.DecimalSteg = TDecimalSteg.TKommaTva;
                                            tmpVT.BitMin = (int)((double)tmpVT.ValueMin * 25.0 * 0.2);
                                            tmpVT.BitMax = (int)((double)tmpVT.ValueMax * 25.0 * 0.2);
                                        }
                                        else if (VTProperty.InnerXml == "0.5")
                                        {
                                            // For step 0.5 the factor is 4 × 0.5 = 2, so ValueMin
                                            // 3 gives BitMin 6. Any other step text leaves
                                            // DecimalSteg and both limits unchanged, but still
                                            // reaches the reset below.
                                            tmpVT.DecimalSteg = TDecimalSteg.TKommaFem;
                                            tmpVT.BitMin = (int)((double)tmpVT.ValueMin * 4.0 * 0.5);
                                            tmpVT.BitMax = (int)((double)tmpVT.ValueMax * 4.0 * 0.5);
                                        }
                                        // BitValue is zeroed whenever decimal mode is on, whatever
                                        // the step text. In decimal mode this zero stays, because
                                        // the BitStart case skips its assignment while Decimal is
                                        // true.
                                        tmpVT.BitValue = 0;     
                                    }
                                    break;
                                case "StepID":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.StepID = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "StepPort":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.StepPort = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "ValueMax":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.ValueMax = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "ValueMin":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.ValueMin = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "BitStart":
                                    // BitStart is applied only while Decimal is still false at
                                    // that point in the document, and it must fit a byte, 0 to
                                    // 255.
                                    if (VTProperty.InnerXml != "" && tmpVT.Decimal == false)
                                        tmpVT.BitValue = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "Step":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.BitStep = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "NedtrycktID":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.NedtrycktID = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "NedtrycktPort":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.NedtrycktPort = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "Img":
                                    // Image strings are stored as raw InnerXml, without the text
                                    // adjustment used for Text1 and Text2.
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.LeftImageStr = VTProperty.InnerXml;
                                    break;
                                case "Img2":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.RightImageStr = VTProperty.InnerXml;
                                    break;
                                case "BackColor":
                                    // Same positional red, green and blue rule as in
                                    // LoadValueText; there is no empty check, so a missing or
                                    // empty colour child throws.
                                    tmpR1 = Convert.ToByte(VTProperty.ChildNodes[0].InnerXml);
                                    tmpR2 = Convert.ToByte(VTProperty.ChildNodes[1].InnerXml);
                                    tmpR3 = Convert.ToByte(VTProperty.ChildNodes[2].InnerXml);
                                    tmpVT.BackColor = Color.FromArgb(tmpR1, tmpR2, tmpR3);
                                    break;
                                case "FrontColor":
                                    tmpR1 = Convert.ToByte(VTProperty.ChildNodes[0].InnerXml);
                                    tmpR2 = Convert.ToByte(VTProperty.ChildNodes[1].InnerXml);
                                    tmpR3 = Convert.ToByte(VTProperty.ChildNodes[2].InnerXml);
                                    tmpVT.ForeColor = Color.FromArgb(tmpR1, tmpR2, tmpR3);
                                    break;
                                case "FontSize":
                                    // The font rules match LoadValueText: culture-dependent
                                    // parsing, multiplied by WB.ScaleFactor, and it must stay
                                    // above zero.
                                    tmpVT.FontSettings = new Font(FontFamily.GenericSansSerif, (((float)Convert.ToDecimal(VTProperty.InnerXml)) * WB.ScaleFactor), FontStyle.Regular);
                                    break;
                                case "Enabled":
                                    if (VTProperty.InnerXml == "-1")
                                        tmpVT.Enabled = true;
                                    else
                                        tmpVT.Enabled = false;
                                    break;
                                case "X":
                                    // Position and size have no empty check here, unlike most
                                    // fields of this control, so an empty X stops the remaining
                                    // properties.
                                    tmpVT.Left = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Y":
                                    tmpVT.Top = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Width":
                                    tmpVT.Width = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Height":
                                    tmpVT.Height = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Fields set before the failing element stay on the already registered control.
                WB.NotifyAboutError("Project.LoadValueTextImage", e.Message);
            }
        }


        /************************************************************************************************
         *      PRIVATE             Ladda värdetext tid
         ************************************************************************************************/
        private void LoadValueTextTimeMode(XmlNode node, int WinID)
        {
            // Same two-pass pattern, keyed on a VTTMNr element, for a CValueTextTimeMode
            // registered through addValueTextTimeMode. Besides copying fields, reading the
            // NedtrycktPort element compares the current time of day with the object's BitValue1
            // and BitValue2, sets NightMode and calls WB.SetDataToSend with 1 or 0.
            int VTNr = 0;
            byte tmpR1, tmpR2, tmpR3;
            CValueTextTimeMode tmpVT = null;
            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode VTnode in node.ChildNodes)
                    {
                        switch (VTnode.Name)
                        {
                            // The number element here is named VTTMNr, not VTNr, and the same 1 to
                            // 32 rule decides registration.
                            case "VTTMNr":
                                VTNr = Convert.ToInt32(VTnode.InnerXml);
                                tmpVT = new CValueTextTimeMode();

                                if (VTNr >= 1 && VTNr <= 32)
                                    getWindow(WinID).addValueTextTimeMode(VTNr, tmpVT);
                                break;
                        }
                    }

                    if (VTNr > 0 && tmpVT != null)
                    {
                        foreach (XmlNode VTProperty in node.ChildNodes)
                        {
                            switch (VTProperty.Name)
                            {
                                case "Name":
                                    // Name is stored as raw InnerXml, empty string included,
                                    // unlike the text fields below, which skip empty elements.
                                    tmpVT.Name = VTProperty.InnerXml;
                                    break;
                                case "Text1":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.Text1 = WB.StringCompensate_SingelANDToDoubleAND(VTProperty.InnerXml);
                                    break;
                                case "Text2":
                                    // Element names and fields are offset here: Text2 fills Text3,
                                    // Text3 fills Text4 and Text4 fills Text6.
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.Text3 = WB.StringCompensate_SingelANDToDoubleAND(VTProperty.InnerXml);
                                    break;
                                case "Text3":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.Text4 = WB.StringCompensate_SingelANDToDoubleAND(VTProperty.InnerXml);
                                    break;
                                case "Text4":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.Text6 = WB.StringCompensate_SingelANDToDoubleAND(VTProperty.InnerXml);
                                    break;
                                case "Value1":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.Value1 = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Value2":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.Value2 = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Step":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.Step = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "NedtrycktID":
                                    // NedtrycktID must be read before NedtrycktPort, because the
                                    // port case sends to tmpVT.NedtrycktID as it stands at that
                                    // moment.
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.NedtrycktID = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "NedtrycktPort":
                                    if (VTProperty.InnerXml != "")
                                    {
                                        int dayTime = 0;
                                        tmpVT.NedtrycktPort = Convert.ToByte(VTProperty.InnerXml);
                                        // Minutes since midnight on the local clock: 22:30 gives
                                        // 22 × 60 + 30 = 1350.
                                        dayTime = (DateTime.Now.Hour * 60) + DateTime.Now.Minute;
                                        // When BitValue1 is greater than BitValue2, the OR makes a
                                        // window that wraps past midnight: with 1320 and 360, the
                                        // times 1350 and 100 count as night, while 600 does not.
                                        // BitValue1 and BitValue2 are not set anywhere in this
                                        // method, so the test uses whatever values the object
                                        // holds when this element is reached.
                                        if (dayTime >= tmpVT.BitValue1 || dayTime < tmpVT.BitValue2)
                                        {
                                            tmpVT.NightMode = true;
                                            // The night state is sent once, at load time, to the
                                            // ID and port just read.
                                            WB.SetDataToSend(tmpVT.NedtrycktID, tmpVT.NedtrycktPort, 1);
                                        }
                                        else
                                        {
                                            tmpVT.NightMode = false;
                                            // The day state sends 0 to the same ID and port.
                                            WB.SetDataToSend(tmpVT.NedtrycktID, tmpVT.NedtrycktPort, 0);
                                        }
                                    }
                                    break;
                                case "Img":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.LeftImageStr1 = VTProperty.InnerXml;
                                    break;
                                case "Img2":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.RightImageStr1 = VTProperty.InnerXml;
                                    break;
                                case "Img3":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.LeftImageStr2 = VTProperty.InnerXml;
                                    break;
                                case "Img4":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.RightImageStr2 = VTProperty.InnerXml;
                                    break;
                                case "BackColor":
                                    // Same positional colour rule as in the other loaders; fewer
                                    // than three children throws.
                                    tmpR1 = Convert.ToByte(VTProperty.ChildNodes[0].InnerXml);
                                    tmpR2 = Convert.ToByte(VTProperty.ChildNodes[1].InnerXml);
                                    tmpR3 = Convert.ToByte(VTProperty.ChildNodes[2].InnerXml);
                                    tmpVT.BackColor = Color.FromArgb(tmpR1, tmpR2, tmpR3);
                                    break;
                                case "FrontColor":
                                    tmpR1 = Convert.ToByte(VTProperty.ChildNodes[0].InnerXml);
                                    tmpR2 = Convert.ToByte(VTProperty.ChildNodes[1].InnerXml);
                                    tmpR3 = Convert.ToByte(VTProperty.ChildNodes[2].InnerXml);
                                    tmpVT.ForeColor = Color.FromArgb(tmpR1, tmpR2, tmpR3);
                                    break;
                                case "FontSize":
                                    tmpVT.FontSettings = new Font(FontFamily.GenericSansSerif, (((float)Convert.ToDecimal(VTProperty.InnerXml)) * WB.ScaleFactor), FontStyle.Regular);
                                    break;
                                case "Enabled":
                                    if (VTProperty.InnerXml == "-1")
                                        tmpVT.Enabled = true;
                                    else
                                        tmpVT.Enabled = false;
                                    break;
                                case "X":
                                    // Position and size have no empty check, so an empty element
                                    // stops the remaining properties of this control.
                                    tmpVT.Left = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Y":
                                    tmpVT.Top = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Width":
                                    tmpVT.Width = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Height":
                                    tmpVT.Height = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any SetDataToSend call already made at the NedtrycktPort element is not undone
                // when a later element fails.
                WB.NotifyAboutError("Project.LoadValueTextTimeMode", e.Message);
            }
        }


        /************************************************************************************************
         *      PRIVATE             Ladda fjärrstyrd värdetext
         ************************************************************************************************/
        private void LoadRemoteValueTextImage(XmlNode node, int WinID)
        {
            // Same two-pass pattern, keyed on RVTNr, for a CRemoteValueTextImg registered through
            // addRemoteValueTextImg. Besides appearance and bit range, it reads two remote trigger
            // sets, one for DEC and one for INC, each made of an ID, a port, a comparison and a
            // byte value.
            int RemoteVTNr = 0;
            byte tmpR1, tmpR2, tmpR3;
            CRemoteValueTextImg tmpVT = null;
            try
            {
                if ((WinID >= 1 && WinID <= 101) && (getWindow(WinID) != null))
                {
                    foreach (XmlNode VTnode in node.ChildNodes)
                    {
                        switch (VTnode.Name)
                        {
                            case "RVTNr":
                                RemoteVTNr = Convert.ToInt32(VTnode.InnerXml);
                                tmpVT = new CRemoteValueTextImg();

                                // Registration follows the same 1 to 32 rule as the other
                                // value-text loaders.
                                if (RemoteVTNr >= 1 && RemoteVTNr <= 32)
                                    getWindow(WinID).addRemoteValueTextImg(RemoteVTNr, tmpVT);
                                break;
                        }
                    }

                    if (RemoteVTNr > 0 && tmpVT != null)
                    {
                        foreach (XmlNode VTProperty in node.ChildNodes)
                        {
                            switch (VTProperty.Name)
                            {
                                case "VTName":
                                    break;
                                case "Text1":
                                    // As in LoadValueText and unlike LoadValueTextImage, the texts
                                    // and most numeric fields here have no empty check, so an
                                    // empty BitMax, Step or ID element throws and stops the rest.
                                    tmpVT.Text1 = WB.StringCompensate_SingelANDToDoubleAND(VTProperty.InnerXml);
                                    break;
                                case "Text2":
                                    tmpVT.Text3 = WB.StringCompensate_SingelANDToDoubleAND(VTProperty.InnerXml);
                                    break;
                                case "BitMax":
                                    tmpVT.BitMax = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "BitMin":
                                    tmpVT.BitMin = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "ValueMax":
                                    tmpVT.ValueMax = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "ValueMin":
                                    tmpVT.ValueMin = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "BitStart":
                                    // BitStart is stored without any decimal-mode check, since
                                    // this method has no Decimal case, and it must fit 0 to 255.
                                    tmpVT.BitValue = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "Step":
                                    tmpVT.BitStep = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Overflow":
                                    // Overflow is true only for the exact text "-1".
                                    if (VTProperty.InnerXml == "-1")
                                        tmpVT.Overflow = true;
                                    else
                                        tmpVT.Overflow = false;
                                    break;
                                case "NedtrycktID":
                                    tmpVT.NedtrycktID = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "NedtrycktPort":
                                    tmpVT.NedtrycktPort = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "Img":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.LeftImageStr = VTProperty.InnerXml;
                                    break;
                                case "Img2":
                                    if (VTProperty.InnerXml != "")
                                        tmpVT.RightImageStr = VTProperty.InnerXml;
                                    break;
                                case "RemoteDEC_ID":
                                    tmpVT.RemoteDEC_ID = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "RemoteDEC_Port":
                                    tmpVT.RemoteDEC_Port = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "RemoteDEC_TriggVal":
                                    // An empty comparison element leaves RemoteDEC_TriggVal
                                    // untouched, while unknown non-empty text falls to the
                                    // GREATER_THEN default. This default differs from the EQUALS
                                    // default in LoadLEDTriggConditions.
                                    if (VTProperty.InnerXml != "")
                                    {
                                        if (VTProperty.InnerXml == "EQUALS")
                                            tmpVT.RemoteDEC_TriggVal = ETriggVal.EQUALS;
                                        else if (VTProperty.InnerXml == "GREATER_THEN")
                                            tmpVT.RemoteDEC_TriggVal = ETriggVal.GREATER_THEN;
                                        else if (VTProperty.InnerXml == "LESS_THEN")
                                            tmpVT.RemoteDEC_TriggVal = ETriggVal.LESS_THEN;
                                        else if (VTProperty.InnerXml == "NOT_EQUAL_TO")
                                            tmpVT.RemoteDEC_TriggVal = ETriggVal.NOT_EQUAL_TO;
                                        else
                                            tmpVT.RemoteDEC_TriggVal = ETriggVal.GREATER_THEN;     //Default is GREATER_THEN
                                    }
                                    break;
                                case "RemoteDEC_TriggValue":
                                    // The trigger value is a byte, so anything outside 0 to 255
                                    // throws OverflowException.
                                    tmpVT.RemoteDEC_TriggValue = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "RemoteINC_ID":
                                    tmpVT.RemoteINC_ID = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "RemoteINC_Port":
                                    tmpVT.RemoteINC_Port = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "RemoteINC_TriggVal":
                                    if (VTProperty.InnerXml != "")
                                    {
                                        // The INC comparison follows the same rules as DEC: empty
                                        // leaves it untouched, and unknown text gives
                                        // GREATER_THEN.
                                        if (VTProperty.InnerXml == "EQUALS")
                                            tmpVT.RemoteINC_TriggVal = ETriggVal.EQUALS;
                                        else if (VTProperty.InnerXml == "GREATER_THEN")
                                            tmpVT.RemoteINC_TriggVal = ETriggVal.GREATER_THEN;
                                        else if (VTProperty.InnerXml == "LESS_THEN")
                                            tmpVT.RemoteINC_TriggVal = ETriggVal.LESS_THEN;
                                        else if (VTProperty.InnerXml == "NOT_EQUAL_TO")
                                            tmpVT.RemoteINC_TriggVal = ETriggVal.NOT_EQUAL_TO;
                                        else
                                            tmpVT.RemoteINC_TriggVal = ETriggVal.GREATER_THEN;     //Default is GREATER_THEN
                                    }
                                    break;
                                case "RemoteINC_TriggValue":
                                    tmpVT.RemoteINC_TriggValue = Convert.ToByte(VTProperty.InnerXml);
                                    break;
                                case "BackColor":
                                    // Same positional red, green and blue rule as in the other
                                    // loaders.
                                    tmpR1 = Convert.ToByte(VTProperty.ChildNodes[0].InnerXml);
                                    tmpR2 = Convert.ToByte(VTProperty.ChildNodes[1].InnerXml);
                                    tmpR3 = Convert.ToByte(VTProperty.ChildNodes[2].InnerXml);
                                    tmpVT.BackColor = Color.FromArgb(tmpR1, tmpR2, tmpR3);
                                    break;
                                case "FrontColor":
                                    tmpR1 = Convert.ToByte(VTProperty.ChildNodes[0].InnerXml);
                                    tmpR2 = Convert.ToByte(VTProperty.ChildNodes[1].InnerXml);
                                    tmpR3 = Convert.ToByte(VTProperty.ChildNodes[2].InnerXml);
                                    tmpVT.ForeColor = Color.FromArgb(tmpR1, tmpR2, tmpR3);
                                    break;
                                case "FontSize":
                                    // Same font-size rules as in the other loaders.
                                    tmpVT.FontSettings = new Font(FontFamily.GenericSansSerif, (((float)Convert.ToDecimal(VTProperty.InnerXml)) * WB.ScaleFactor), FontStyle.Regular);
                                    break;
                                case "Enabled":
                                    if (VTProperty.InnerXml == "-1")
                                        tmpVT.Enabled = true;
                                    else
                                        tmpVT.Enabled = false;
                                    break;
                                case "X":
                                    tmpVT.Left = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Y":
                                    tmpVT.Top = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Width":
                                    tmpVT.Width = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                                case "Height":
                                    tmpVT.Height = Convert.ToInt32(VTProperty.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The control stays registered with the fields read before the failure, including
                // any trigger settings already parsed.
                WB.NotifyAboutError("Project.LoadRemoteValueTextImage", e.Message);
            }
        }
    }
}
