/*
 * Reads project XML into four kinds of value-text controls and attaches them to windows of the
 * Project. Each loader takes one XML node and a window number, checks that the number is 1 to 101
 * and that getWindow returns a window, then walks the node's children twice. The first pass finds
 * the number element, creates the control, and registers it with the window when the number is 1
 * to 32. The second pass copies the other child elements onto that same object. Because properties
 * are assigned in document order, some fields depend on siblings read earlier, notably the decimal
 * step in the image loader and the night-mode send in the time-mode loader. Any parse error ends
 * the loader early and is passed to WB.NotifyAboutError, leaving a registered control that is only
 * partly filled.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

namespace JalnoNia
{
	public partial class Project
	{
    /// <summary>
    /// Fills a CValueText from the child elements of node and adds it to window WinID. Unknown
    /// element names fall through both switch statements, and VTName is matched but discarded, so
    /// only the listed names change the control.
    /// </summary>
    private void LoadValueText(XmlNode node, int WinID)
    {
      // Nr stays 0 and VT stays null when no VTNr child exists, which makes the second pass skip
      // entirely.
      Int32 Nr = 0;
      Byte Red, Green, Blue;
      CValueText VT = null;

      try
      {
        // A window id of 0, 102, or one with no window leaves the node unread and produces no
        // error report.
        if ((WinID >= 1) && (WinID <= 101) && ((getWindow(WinID)) != null))
        {
          // This first pass only looks for VTNr, so the number is known before any property is
          // set, wherever VTNr sits among its siblings. With several VTNr children, a new object
          // is made for each and only the last one is filled in the second pass.
          foreach (XmlNode innerNode in node.ChildNodes)
          {
            switch (innerNode.Name)
            {
              case "VTNr":
                Nr = Convert.ToInt32(innerNode.InnerXml);
                VT = new CValueText();
                // A number outside 1 to 32 still creates the object, and a positive number still
                // lets the second pass fill it, but the object is not added to the window.
                if ((Nr >= 1) && (Nr <= 32))
                  getWindow(WinID).addValueText(Nr, VT);
                break;
            }
          }
      
          //*** getNode Attribute ***
          if ((Nr > 0) && (VT != null))
          {
            // Second pass: each known element sets one property on VT in document order, so a
            // repeated element overwrites the earlier value.
            foreach (XmlNode innerNode in node.ChildNodes)
            {
              switch (innerNode.Name)
              {
                case "VTName":      //*** Name ***
                  break;
                 case "Text1":      //*** Text1 ***
                  // InnerXml returns the element content as markup, so an ampersand in the text
                  // arrives in its escaped form; the WB helper is applied before the text is
                  // stored. The XML Text2 element is stored in Text3.
                  VT.Text1 = WB.StringCompensate_SingelANDToDoubleAND(innerNode.InnerXml);
                  break;
                case "Text2":      //*** Value ***
                  VT.Text3 = WB.StringCompensate_SingelANDToDoubleAND(innerNode.InnerXml);
                  break;
                case "BitMax":     //*** Bitmax ***
                  VT.BitMax = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "BitMin":     //*** Bitmin ***
                  VT.BitMin = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "ValueMax":     //*** VTmax ***
                  VT.ValueMax = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "ValueMin":     //*** VTmin ***
                  VT.ValueMin = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "IndataID":
                  // Convert.ToByte accepts 0 to 255; a larger or non-numeric value throws, which
                  // ends the loop and goes to the catch block, keeping the properties set so far.
                  VT.IndataID = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "IndataPort":
                  VT.IndataPort = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "BackColor":       //*** BKgColor ***
                  // The colour element must have at least three children, read by position as red,
                  // green and blue. With fewer children, the XmlNodeList indexer returns null and
                  // the InnerXml access throws. FromArgb with three values gives alpha 255, so the
                  // colour is always opaque.
                  Red   = Convert.ToByte(innerNode.ChildNodes[0].InnerXml);
                  Green = Convert.ToByte(innerNode.ChildNodes[1].InnerXml);
                  Blue  = Convert.ToByte(innerNode.ChildNodes[2].InnerXml);
                  VT.BackColor = Color.FromArgb((int)Red, (int)Green, (int)Blue);
                  break;
                case "FrontColor":       //*** FGColor ***
                  Red   = Convert.ToByte(innerNode.ChildNodes[0].InnerXml);
                  Green = Convert.ToByte(innerNode.ChildNodes[1].InnerXml);
                  Blue  = Convert.ToByte(innerNode.ChildNodes[2].InnerXml);
                  VT.ForeColor = Color.FromArgb((int)Red, (int)Green, (int)Blue);
                  break;
                // Convert.ToDecimal parses with the current culture, so a value such as 8.25
                // depends on the decimal separator in use. The result is multiplied by
                // WB.ScaleFactor: for example, 10 with a factor of 1.5 gives a 15 point sans-serif
                // font.
                case "FontSize":      //*** Fontsize ***
                  // Value of font size is from ccs-pc-client from before font size was set in int, 
                  // this is the reason why the scale factor should be the same for all devices
                  VT.FontSettings = new System.Drawing.Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(innerNode.InnerXml) * WB.ScaleFactor, FontStyle.Regular); 
                  break;
                case "Enabled":      //*** Enable/Visible ***
                  // Only the exact text -1 enables the control; 1, true, 0 or an empty element all
                  // disable it.
                  if (innerNode.InnerXml == "-1")
                    VT.Enabled = true;
                  else
                    VT.Enabled = false;
                  break;
                // ProhibitUpdateMs and MeanValueOf are read only by this loader; none of the other
                // three looks for them.
                case "ProhibitUpdateMs":      //*** Prohibit Update Ms ***
                  VT.ProhibitUpdateMs = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "MeanValueOf":      // *** Algorithm: MeanValueOf ***
                  VT.MeanValueOf = Convert.ToInt32(innerNode.InnerXml);
                  break;

                case "X":            //*** Left ***
                  // Position and size have no empty check, so an empty X, Y, Width or Height
                  // element throws a format error and the remaining elements are not applied.
                  VT.Left = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Y":            //*** Top ***
                  VT.Top = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Width":        //*** Width ***
                  VT.Width = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Height":        //*** Hight ***
                  VT.Height = Convert.ToInt32(innerNode.InnerXml);
                  break;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // The method name is passed along with the exception message. Nothing is rethrown, so the
        // caller continues as if this node had loaded.
        WB.NotifyAboutError("Project.LoadValueText", e.Message);
      }
    }
    
    /// <summary>
    /// Fills a CValueTextImg the same way as LoadValueText, but the text and numeric elements other
    /// than position, size, colour and font size are skipped when empty, keeping the object's own
    /// value instead of throwing. Text1 and Text2 are stored as raw InnerXml, without the WB
    /// helper.
    /// </summary>
    private void LoadValueTextImage(XmlNode node, int WinID)
    {
      Int32 Nr = 0;
      Byte Red, Green, Blue;
      CValueTextImg VT = null;

      try
      {
        if ((WinID >= 1) && (WinID <= 101) && ((getWindow(WinID)) != null))
        {
          foreach (XmlNode innerNode in node.ChildNodes)
          {
            switch (innerNode.Name)
            {
              case "VTNr":
                Nr = Convert.ToInt32(innerNode.InnerXml);
                // The VTNr element has no empty check; an empty value throws before any object is
                // made, and the catch reports it.
                VT = new CValueTextImg();
                if ((Nr >= 1) && (Nr <= 32))
                  getWindow(WinID).addValueTextImg(Nr, VT);
                break;
            }
          }
      
          //*** getNode Attribute ***
          if ((Nr > 0) && (VT != null))
          {
            foreach (XmlNode innerNode in node.ChildNodes)
            {
              switch (innerNode.Name)
              {
                case "VTName":      //*** Name ***
                  break;
                 case "Text1":      //*** Text1 ***
                  if(innerNode.InnerXml != "")
                    VT.Text1 = innerNode.InnerXml;
                  break;
                case "Text2":      //*** Value ***
                  if(innerNode.InnerXml != "")
                    VT.Text3 = innerNode.InnerXml;
                    break;
                case "BitMax":     //*** Bitmax ***
                  if(innerNode.InnerXml != "")
                    VT.BitMax = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "BitMin":     //*** Bitmin ***
                  if(innerNode.InnerXml != "")
                    VT.BitMin = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Decimal":
                  // Only Ja and Nej change Decimal; any other text leaves it as it was. Decimal
                  // must come before DecimalStep and BitStart in the XML for them to see it.
                  if (innerNode.InnerXml == "Ja")
                    VT.Decimal = true;
                  else if (innerNode.InnerXml == "Nej")
                    VT.Decimal = false;

                  break;
                case "DecimalStep":
                  // This break leaves the switch, so the decimal step is ignored unless an earlier
                  // element has already set Decimal to true.
                  if (VT.Decimal != true)
                    break;
                  // BitMin and BitMax are recomputed from the ValueMin and ValueMax read so far,
                  // so those must come before DecimalStep to take part. Values read afterwards do
                  // not update them, and a later BitMin or BitMax element overwrites these
                  // results.
                  if (innerNode.InnerXml == "0.1")
                  {
                    VT.DecimalSteg = TDecimalSteg.TKommaEtt;
                    // The arithmetic is ValueMin times 100, then times 0.1, giving ten bits per
                    // unit. ValueMin 2 and ValueMax 30 give 200 times 0.1, which is 20, and 3000
                    // times 0.1, which is 300. The cast truncates the double toward zero.
                    VT.BitMin = (int)(VT.ValueMin * 100 * 0.1);
                    VT.BitMax = (int)(VT.ValueMax * 100 * 0.1);
                  }
                  else if (innerNode.InnerXml == "0.2")
                  {
                    VT.DecimalSteg = TDecimalSteg.TKommaTva;
                    // This gives five bits per unit, since 25 times 0.2 is 5, so ValueMin 2 and
                    // ValueMax 30 give BitMin 10 and BitMax 150.
                    VT.BitMin = (int)(VT.ValueMin * 25 * 0.2);
                    VT.BitMax = (int)(VT.ValueMax * 25 * 0.2);
                  }
                  else if (innerNode.InnerXml == "0.5")
                  {
                    VT.DecimalSteg = TDecimalSteg.TKommaFem;
                    // This gives two bits per unit, since 4 times 0.5 is 2, so ValueMin 2 and
                    // ValueMax 30 give BitMin 4 and BitMax 60.
                    VT.BitMin = (int)(VT.ValueMin * 4 * 0.5);
                    VT.BitMax = (int)(VT.ValueMax * 4 * 0.5);
                  }
                  // Step text other than the three listed values still reaches this line, leaving
                  // DecimalSteg unchanged but resetting BitValue.
                  VT.BitValue = 0; // Because XML-string does not include VT.BitStart, set it to zero
                  break;
                case "StepID":
                  if(innerNode.InnerXml != "")
                    VT.StepID = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "StepPort":
                  if(innerNode.InnerXml != "")
                    VT.StepPort = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "ValueMax":     //*** VTmax ***
                  if(innerNode.InnerXml != "")
                    VT.ValueMax = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "ValueMin":     //*** VTmin ***
                  if(innerNode.InnerXml != "")
                    VT.ValueMin = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "BitStart":
                  // BitStart is applied only while Decimal is still false at this point; if
                  // Decimal is set true later and a DecimalStep follows, BitValue is reset to 0
                  // again. The value must fit in a byte.
                  if((innerNode.InnerXml != "") && (VT.Decimal == false))
                    VT.BitValue = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "Step":
                  if(innerNode.InnerXml != "")
                    VT.BitStep = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "NedtrycktID":
                  if(innerNode.InnerXml != "")
                    VT.NedtrycktID = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "NedtrycktPort":
                  if(innerNode.InnerXml != "")
                    VT.NedtrycktPort = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "Img":
                  // An empty Img or Img2 element keeps the image name the object already has.
                  if(innerNode.InnerXml != "")
                    VT.LeftImageStr = innerNode.InnerXml;
                  break;
                case "Img2":
                  if(innerNode.InnerXml != "")
                    VT.RightImageStr = innerNode.InnerXml;
                  break;
                case "BackColor":       //*** BKgColor ***
                  Red   = Convert.ToByte(innerNode.ChildNodes[0].InnerXml);
                  Green = Convert.ToByte(innerNode.ChildNodes[1].InnerXml);
                  Blue  = Convert.ToByte(innerNode.ChildNodes[2].InnerXml);
                  VT.BackColor = Color.FromArgb((int)Red, (int)Green, (int)Blue);
                  break;
                case "FrontColor":       //*** FGColor ***
                  Red   = Convert.ToByte(innerNode.ChildNodes[0].InnerXml);
                  Green = Convert.ToByte(innerNode.ChildNodes[1].InnerXml);
                  Blue  = Convert.ToByte(innerNode.ChildNodes[2].InnerXml);
                  VT.ForeColor = Color.FromArgb((int)Red, (int)Green, (int)Blue);
                  break;
                case "FontSize":      //*** Fontsize ***
                  // Value of font size is from ccs-pc-client from before font size was set in int, 
                  // this is the reason why the scale factor should be the same for all devices
                  VT.FontSettings = new System.Drawing.Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(innerNode.InnerXml) * WB.ScaleFactor, FontStyle.Regular); 
                  break;
                case "Enabled":      //*** Enable/Visible ***
                  if (innerNode.InnerXml == "-1")
                    VT.Enabled = true;
                  else
                    VT.Enabled = false;
                  break;
                case "X":            //*** Left ***
                  VT.Left = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Y":            //*** Top ***
                  VT.Top = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Width":        //*** Width ***
                  VT.Width = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Height":        //*** Hight ***
                  VT.Height = Convert.ToInt32(innerNode.InnerXml);
                  break;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // Reported under this method's name; the control stays registered with whatever was set
        // before the failure.
        WB.NotifyAboutError("Project.LoadValueTextImage", e.Message);
      }
    }



    
    /// <summary>
    /// Fills a CValueTextTimeMode, whose number element is VTTMNr rather than VTNr. Unlike the
    /// other loaders, it stores the Name element and sends a value through WB while loading.
    /// </summary>
    private void LoadValueTextTimeMode(XmlNode node, int WinID)
    {
      Int32 Nr = 0;
      Byte Red, Green, Blue;
      CValueTextTimeMode VT = null;

      try
      {
        if ((WinID >= 1) && (WinID <= 101) && ((getWindow(WinID)) != null))
        {
          foreach (XmlNode innerNode in node.ChildNodes)
          {
            switch (innerNode.Name)
            {
              case "VTTMNr":
                Nr = Convert.ToInt32(innerNode.InnerXml);
                VT = new CValueTextTimeMode();
                if ((Nr >= 1) && (Nr <= 32))
                  getWindow(WinID).addValueTextTimeMode(Nr, VT);
                break;
            }
          }

          //*** getNode Attribute ***
          if ((Nr > 0) && (VT != null))
          {
            // now and nu are used only when a NedtrycktPort element is read; nu holds minutes
            // since midnight, from 0 to 1439.
            DateTime now;
            Int32 nu;


            
            foreach (XmlNode innerNode in node.ChildNodes)
            {
              switch (innerNode.Name)
              {
                 case "Name":      //*** Name ***
                  VT.Name = innerNode.InnerXml;
                  break;
                 // The XML texts map onto shifted properties: Text1 to Text1, Text2 to Text3,
                 // Text3 to Text4 and Text4 to Text6. Each is passed through the WB helper, and an
                 // empty element leaves the property unchanged.
                 case "Text1":      //*** Text1 ***
                  if(innerNode.InnerXml != "")
                    VT.Text1 = WB.StringCompensate_SingelANDToDoubleAND(innerNode.InnerXml);
                  break;
                case "Text2":      //*** Value ***
                  if (innerNode.InnerXml != "")
                    VT.Text3 = WB.StringCompensate_SingelANDToDoubleAND(innerNode.InnerXml);
                  break;
                case "Text3":
                 if (innerNode.InnerXml != "")
                    VT.Text4 = WB.StringCompensate_SingelANDToDoubleAND(innerNode.InnerXml);
                  break;
                case "Text4":
                  if (innerNode.InnerXml != "")
                    VT.Text6 =  WB.StringCompensate_SingelANDToDoubleAND(innerNode.InnerXml);
                  break;
                // An empty Value1 or Value2 element keeps the object's existing value, which is
                // then what the night test uses.
                case "Value1":
                  if(innerNode.InnerXml != "")
                    VT.Value1 = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Value2":
                  if(innerNode.InnerXml != "")
                    VT.Value2 = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Step":
                  if(innerNode.InnerXml != "")
                    VT.Step = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "NedtrycktID":
                  if(innerNode.InnerXml != "")
                    VT.NedtrycktID = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "NedtrycktPort":
                  if (innerNode.InnerXml != "")
                  {
                    nu = 0;

                    // NedtrycktID must come before NedtrycktPort, because the send below uses the
                    // ID read so far. BitValue1 and BitValue2 are likewise what Value1 and Value2
                    // set so far; the object's own values if they come later.
                    VT.NedtrycktPort = Convert.ToByte(innerNode.InnerXml);
                    // The local clock is read once for each NedtrycktPort element, so the state
                    // set here reflects the load time. For example, 14:35 gives 14 times 60 plus
                    // 35, which is 875 minutes.
                    now = System.DateTime.Now;
                    nu = now.Hour * 60 + now.Minute;

                    // Night runs from BitValue1 through midnight up to BitValue2. With 1320 and
                    // 360 (22:00 to 06:00), 23:00 (1380) and 03:00 (180) are night, while 12:00
                    // (720) is day. A start earlier than the end gives the span within the same day.
                    if (VT.IsNight(nu))
                    {
                      // NightMode and the sent value agree, 1 for night and 0 for day, and are
                      // written to the NedtrycktID and NedtrycktPort pair. A repeated
                      // NedtrycktPort element evaluates and sends again.
                      VT.NightMode = true;
                      WB.SetDataToSend(VT.NedtrycktID, VT.NedtrycktPort, 1);
                    }
                    else
                    {
                      VT.NightMode = false;
                      WB.SetDataToSend(VT.NedtrycktID, VT.NedtrycktPort, 0);
                    }
                  }
                  break;
                case "Img":
                  if(innerNode.InnerXml != "")
                    VT.LeftImageStr1 = innerNode.InnerXml;
                  break;
                case "Img2":
                  if(innerNode.InnerXml != "")
                    VT.RightImageStr1 = innerNode.InnerXml;
                  break;
                case "Img3":
                  if(innerNode.InnerXml != "")
                    VT.LeftImageStr2 = innerNode.InnerXml;
                  break;
                case "Img4":
                  if(innerNode.InnerXml != "")
                    VT.RightImageStr2 = innerNode.InnerXml;
                  break;
                case "BackColor":       //*** BKgColor ***
                  Red   = Convert.ToByte(innerNode.ChildNodes[0].InnerXml);
                  Green = Convert.ToByte(innerNode.ChildNodes[1].InnerXml);
                  Blue  = Convert.ToByte(innerNode.ChildNodes[2].InnerXml);
                  VT.BackColor = Color.FromArgb((int)Red, (int)Green, (int)Blue);
                  break;
                case "FrontColor":       //*** FGColor ***
                  Red   = Convert.ToByte(innerNode.ChildNodes[0].InnerXml);
                  Green = Convert.ToByte(innerNode.ChildNodes[1].InnerXml);
                  Blue  = Convert.ToByte(innerNode.ChildNodes[2].InnerXml);
                  VT.ForeColor = Color.FromArgb((int)Red, (int)Green, (int)Blue);
                  break;
                case "FontSize":      //*** Fontsize ***
                  // Value of font size is from ccs-pc-client from before font size was set in int, 
                  // this is the reason why the scale factor should be the same for all devices
                  VT.FontSettings = new System.Drawing.Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(innerNode.InnerXml) * WB.ScaleFactor, FontStyle.Regular); 
                  break;
                case "Enabled":      //*** Enable/Visible ***
                  if (innerNode.InnerXml == "-1")
                    VT.Enabled = true;
                  else
                    VT.Enabled = false;
                  break;
                case "X":            //*** Left ***
                  VT.Left = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Y":            //*** Top ***
                  VT.Top = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Width":        //*** Width ***
                  VT.Width = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Height":        //*** Hight ***
                  VT.Height = Convert.ToInt32(innerNode.InnerXml);
                  break;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // Reported under this method's name; a failure before NedtrycktPort means no night-mode
        // value was sent for this control.
        WB.NotifyAboutError("Project.LoadValueTextTimeMode", e.Message);
      }
    }
    
    /// <summary>
    /// Fills a CRemoteValueTextImg, which adds DEC and INC source settings, each with a trigger
    /// kind and value. Apart from Img, Img2 and the two TriggVal elements, no element is checked
    /// for empty text, so an empty numeric element throws and stops loading this control.
    /// </summary>
    private void LoadRemoteValueTextImage(XmlNode node, int WinID)
    {
      Int32 Nr = 0;
      Byte Red, Green, Blue;
      CRemoteValueTextImg VT = null;

      try
      {
        if ((WinID >= 1) && (WinID <= 101) && ((getWindow(WinID)) != null))
        {
          foreach (XmlNode innerNode in node.ChildNodes)
          {
            switch (innerNode.Name)
            {
              case "RVTNr":
                Nr = Convert.ToInt32(innerNode.InnerXml);
                VT = new CRemoteValueTextImg();
                if ((Nr >= 1) && (Nr <= 32))
                  getWindow(WinID).addRemoteValueTextImg(Nr, VT);
                break;
            }
          }
      
          //*** getNode Attribute ***
          if ((Nr > 0) && (VT != null))
          {
            foreach (XmlNode innerNode in node.ChildNodes)
            {
              switch (innerNode.Name)
              {
                case "VTName":      //*** Name ***
                  break;
                case "Text1":      //*** Text1 ***
                  VT.Text1 = WB.StringCompensate_SingelANDToDoubleAND(innerNode.InnerXml);
                  break;
                case "Text2":      //*** Value ***
                  VT.Text3 = WB.StringCompensate_SingelANDToDoubleAND(innerNode.InnerXml);
                  break;
                case "BitMax":     //*** Bitmax ***
                  // BitMax, BitMin, ValueMax and ValueMin are copied as given; unlike the decimal
                  // step in the image loader, none is derived from another.
                  VT.BitMax = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "BitMin":     //*** Bitmin ***
                  VT.BitMin = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "ValueMax":     //*** VTmax ***
                  VT.ValueMax = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "ValueMin":     //*** VTmin ***
                  VT.ValueMin = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "BitStart":
                  // Unlike the image loader, BitStart is applied without any condition; it must be
                  // 0 to 255.
                  VT.BitValue = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "Step":
                  VT.BitStep = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Overflow":
                  // Overflow follows the same rule as Enabled: only the exact text -1 sets it
                  // true.
                  if (innerNode.InnerXml == "-1")
                    VT.Overflow = true;
                  else
                    VT.Overflow = false;
                  break;
                case "NedtrycktID":
                  VT.NedtrycktID = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "NedtrycktPort":
                  VT.NedtrycktPort = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "Img":
                  if(innerNode.InnerXml != "")
                    VT.LeftImageStr = innerNode.InnerXml;
                  break;
                case "Img2":
                  if(innerNode.InnerXml != "")
                    VT.RightImageStr = innerNode.InnerXml;
                  break;
                // The DEC and INC groups are read the same way: an id byte, a port byte, a
                // TriggVal kind and a TriggValue byte.
                case "RemoteDEC_ID":
                  VT.RemoteDEC_ID = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "RemoteDEC_Port":
                  VT.RemoteDEC_Port = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "RemoteDEC_TriggVal":      //*** Trigg Value ***
                  if (innerNode.InnerXml != "")
                  {
                    // Text matching is exact and case-sensitive. Any other non-empty text, such as
                    // equals in lower case, falls back to GREATER_THEN, while an empty element
                    // keeps the object's existing kind.
                    if (innerNode.InnerXml == "EQUALS")
                      VT.RemoteDEC_TriggVal = ETriggVal.EQUALS;
                    else if (innerNode.InnerXml == "GREATER_THEN")
                      VT.RemoteDEC_TriggVal = ETriggVal.GREATER_THEN;
                    else if (innerNode.InnerXml == "LESS_THEN")
                      VT.RemoteDEC_TriggVal = ETriggVal.LESS_THEN;
                    else if (innerNode.InnerXml == "NOT_EQUAL_TO")
                      VT.RemoteDEC_TriggVal = ETriggVal.NOT_EQUAL_TO;
                    else
                      VT.RemoteDEC_TriggVal = ETriggVal.GREATER_THEN;
                  }
                  break;

                case "RemoteDEC_TriggValue":
                  // TriggValue is a byte, so 0 to 255; for example, 300 throws an overflow error
                  // that the catch reports.
                  VT.RemoteDEC_TriggValue = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "RemoteINC_ID":
                  VT.RemoteINC_ID = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "RemoteINC_Port":
                  VT.RemoteINC_Port = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "RemoteINC_TriggVal":      //*** Trigg Value ***
                  if (innerNode.InnerXml != "")
                  {
                    // Same mapping as for DEC, with GREATER_THEN as the fallback for unrecognised
                    // text.
                    if (innerNode.InnerXml == "EQUALS")
                      VT.RemoteINC_TriggVal = ETriggVal.EQUALS;
                    else if (innerNode.InnerXml == "GREATER_THEN")
                      VT.RemoteINC_TriggVal = ETriggVal.GREATER_THEN;
                    else if (innerNode.InnerXml == "LESS_THEN")
                      VT.RemoteINC_TriggVal = ETriggVal.LESS_THEN;
                    else if (innerNode.InnerXml == "NOT_EQUAL_TO")
                      VT.RemoteINC_TriggVal = ETriggVal.NOT_EQUAL_TO;
                    else
                      VT.RemoteINC_TriggVal = ETriggVal.GREATER_THEN;
                  }
                  break;

                case "RemoteINC_TriggValue":
                  VT.RemoteINC_TriggValue = Convert.ToByte(innerNode.InnerXml);
                  break;
                case "BackColor":       //*** BKgColor ***
                  Red   = Convert.ToByte(innerNode.ChildNodes[0].InnerXml);
                  Green = Convert.ToByte(innerNode.ChildNodes[1].InnerXml);
                  Blue  = Convert.ToByte(innerNode.ChildNodes[2].InnerXml);
                  VT.BackColor = Color.FromArgb((int)Red, (int)Green, (int)Blue);
                  break;
                case "FrontColor":       //*** FGColor ***
                  Red   = Convert.ToByte(innerNode.ChildNodes[0].InnerXml);
                  Green = Convert.ToByte(innerNode.ChildNodes[1].InnerXml);
                  Blue  = Convert.ToByte(innerNode.ChildNodes[2].InnerXml);
                  VT.ForeColor = Color.FromArgb((int)Red, (int)Green, (int)Blue);
                  break;
                case "FontSize":      //*** Fontsize ***
                  // Value of font size is from ccs-pc-client from before font size was set in int, 
                  // this is the reason why the scale factor should be the same for all devices
                  VT.FontSettings = new System.Drawing.Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(innerNode.InnerXml) * WB.ScaleFactor, FontStyle.Regular); 
                  break;
                case "Enabled":      //*** Enable/Visible ***
                  if (innerNode.InnerXml == "-1")
                    VT.Enabled = true;
                  else
                    VT.Enabled = false;
                  break;
                case "X":            //*** Left ***
                  VT.Left = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Y":            //*** Top ***
                  VT.Top = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Width":        //*** Width ***
                  VT.Width = Convert.ToInt32(innerNode.InnerXml);
                  break;
                case "Height":        //*** Hight ***
                  VT.Height = Convert.ToInt32(innerNode.InnerXml);
                  break;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // Reported under this method's name; elements after the failing one are not applied.
        WB.NotifyAboutError("Project.LoadRemoteValueTextImage", e.Message);
      }
    }
  }
}
