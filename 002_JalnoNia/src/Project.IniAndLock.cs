/*
 * Keeps serial-link and keypad settings in an Ini.xml file beside the executable, and switches a
 * shared locked state across the project's windows. LoadIni reads each known child of the Settings
 * elements into WB and WB.COM. It creates the file first if it is absent, and rewrites it through
 * CreateNewIniFile if any of the nine elements was not seen. SaveIniToXML writes the current
 * values back into the matching elements of an existing file. Locked, LockWindows and
 * UnLockWindows share cLocked and walk slots 0 to 99 of W.
 */
using System;
using System.Reflection; //used to locate application folder, absolute path.
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Xml;

namespace JalnoNia
{
public partial class Project
{
    /// <summary>
    /// Only updates elements that already exist in the file: none are added, and unknown elements
    /// are left as they are. A missing file raises FileNotFoundException, which the outer catch
    /// reports under the tag "SaveIniToXML2".
    /// </summary>
    public void SaveIniToXML()
    {
      try
      {
        // The folder of the executing assembly's first module, with "\Ini.xml" appended below;
        // LoadIni and CreateNewIniFile build the same path.
        String sPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        String sFullFilePath = sPath + @"\Ini.xml";
        if ( !WB.FileExists(sFullFilePath) ) // If file doesn't exist then exception
        {
          throw new System.IO.FileNotFoundException( sFullFilePath + " kan inte hittas.");
        }

        System.Xml.XmlDocument doc;
        doc = new System.Xml.XmlDocument();
        try
        {
          // A load failure is only printed to the console. Processing then continues with an empty
          // document, which has no Settings elements to update.
          doc.Load(@sFullFilePath);
        }
        catch(System.Exception e) 
        {
          System.Console.WriteLine( e.Message );
        }

        // GetElementsByTagName matches Settings elements at any depth, so the direct children of
        // every such element are updated.
        System.Xml.XmlNodeList settingsList = doc.GetElementsByTagName("Settings");
        for(int settingsNodeCount = 0; settingsNodeCount < settingsList.Count; settingsNodeCount++)
        {
          foreach(XmlNode node in settingsList[settingsNodeCount].ChildNodes)
          {
            switch(node.Name)
            {
              case "ComPort":
              {
                try
                {
                  node.InnerXml = WB.COM.PortName;
                }
                catch(System.Exception e) 
                {
                  System.Console.WriteLine( e.Message );
                }
                break;
              }
              case "Baud":
              {
                try
                {
                  node.InnerXml = WB.COM.BaudRate.ToString();
                }
                catch(System.Exception e) 
                {
                  System.Console.WriteLine( e.Message );
                }
                break;
              }
              case "Duplex":
              {
                try
                {
                  // If Duplex is neither value, the node keeps its old text; Kabel and Priority
                  // below behave the same way.
                  if(WB.COM.Duplex == DuplexMode.DUPLEX_FULL)
                  {
                    node.InnerXml = "FULL";
                  }
                  if(WB.COM.Duplex == DuplexMode.DUPLEX_HALF)
                  {
                    node.InnerXml = "HALF";
                  }
                }
                catch(System.Exception e) 
                {
                  System.Console.WriteLine( e.Message );
                }

                break;
              }
              case "Kabel":
              {
                try
                {
                  if(WB.COM.Transfer == TransferMode.TRANSFERMODE_CABLE)
                  {
                    node.InnerXml = "CABLE";
                  }
                  if(WB.COM.Transfer == TransferMode.TRANSFERMODE_BT)
                  {
                    node.InnerXml = "BT";
                  }
                }
                catch(System.Exception e) 
                {
                  System.Console.WriteLine( e.Message );
                }
                break;
              }
              case "LongTimeout":
              {
                try
                {
                  node.InnerXml = WB.COM.LongTimeout.ToString();
                }
                catch(System.Exception e) 
                {
                  System.Console.WriteLine( e.Message );
                }
                break;
              }
              case "Passkey":
              {
                try
                {
                  node.InnerXml = WB.OutPasskey.ToString();
                }
                catch(System.Exception e) 
                {
                  System.Console.WriteLine( e.Message );
                }
                break;
              }
              case "KeyLock":
              {
                try
                {
                  node.InnerXml = WB.AnvändTangentlås.ToString();
                }
                catch(System.Exception e) 
                {
                  System.Console.WriteLine( e.Message );
                }
                break;
              }
              case "Priority":
              {
                try
                {
                  if(WB.COM.Priority == PRIORITY.CAN)
                  {
                    node.InnerXml = "CAN";
                  }
                  if(WB.COM.Priority == PRIORITY.BT)
                  {
                    node.InnerXml = "BT";
                  }
                }
                catch(System.Exception e) 
                {
                  System.Console.WriteLine( e.Message );
                }
                break;
              }
              case "StopSendWhenChargerDisconneced":
              {
                try
                {
                  node.InnerXml = WB.COM.StopSendWhenChargerDisconneced.ToString();
                }
                catch(System.Exception e) 
                {
                  System.Console.WriteLine( e.Message );
                }
                break;
              }
            }
          }
        }
        try
        {
          // A save failure is reported under "SaveIniToXML1", so it can be told apart from the
          // outer failures.
          doc.Save(@sFullFilePath);
        }
        catch(System.Exception e)
        {
          WB.NotifyAboutError("SaveIniToXML1", e.Message);
        }
      }
      catch(System.Exception e)
      {
        WB.NotifyAboutError("SaveIniToXML2",e.Message);
      }
    }


    /// <summary>
    /// Applies each recognised element to WB or WB.COM as it is met, and records it in one flag per
    /// element.
    /// </summary>
    public void LoadIni()
    {
      try
      {
        bool bComLoaded = false;
        bool bKabelLoaded = false;
        bool bBaudLoaded = false;
        bool bDuplexLoaded = false;
        bool bLongTimeoutLoaded = false;
        bool bPasskeyLoaded = false;
        bool bKeyLockLoaded = false;
        bool bPriorityLoaded = false;
        bool bStopSendWhenChargerDisconnecedLoaded = false;   

             
        String sPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        String sFullFilePath = sPath + @"\Ini.xml";

        // A missing file is first written from the current in-memory values, then loaded back like
        // any other file.
        if ( !WB.FileExists(sFullFilePath) ) 
        {
          CreateNewIniFile();
        }
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        // Unlike in SaveIniToXML, a load failure here goes straight to the outer catch, which
        // skips the completeness check and the rebuild.
        doc.Load(@sFullFilePath);


        System.Xml.XmlNodeList settingsList = doc.GetElementsByTagName("Settings");
        for(int settingsNodeCount = 0; settingsNodeCount < settingsList.Count; settingsNodeCount++)
        {
          foreach(XmlNode node in settingsList[settingsNodeCount].ChildNodes)
          {
            switch(node.Name)
            {
              case "ComPort":
              {
                WB.COM.PortName = node.InnerXml;
                bComLoaded = true;
                break;
              }
              case "Kabel":
              {
                // Text other than "BT" or "CABLE" leaves Transfer unchanged but still counts as
                // loaded.
                if( node.InnerXml == "BT")
                {
                  WB.COM.Transfer = TransferMode.TRANSFERMODE_BT;
                }
                if( node.InnerXml == "CABLE")
                {
                  WB.COM.Transfer = TransferMode.TRANSFERMODE_CABLE;
                }
                bKabelLoaded = true;
                break;
              }
              case "Baud":
              {
                // Convert.ToInt32 throws on non-numeric text. That aborts the whole loop, so later
                // elements are not applied and the file is not rebuilt.
                WB.COM.BaudRate = (System.Convert.ToInt32(node.InnerXml));
                bBaudLoaded = true;
                break;
              }
              case "Duplex":
              {
                // Any text other than "HALF", including empty text, selects full duplex.
                if( node.InnerXml == "HALF")
                {
                  WB.COM.Duplex = DuplexMode.DUPLEX_HALF;
                }
                else
                {
                  WB.COM.Duplex = DuplexMode.DUPLEX_FULL;
                }
                bDuplexLoaded = true;
                break;
              }
              case "LongTimeout":
              {
                // Empty text falls back to 10; for example, <LongTimeout></LongTimeout> gives
                // LongTimeout = 10.
                if( node.InnerXml != "" )
                {
                  WB.COM.LongTimeout = (System.Convert.ToInt32(node.InnerXml));
                }
                else
                {
                  WB.COM.LongTimeout = 10;
                }
                bLongTimeoutLoaded = true;
                break;
              }
              case "Passkey":
              {
                if( node.InnerXml != "" )
                {
                  // ToUInt16 accepts 0 to 65535. For example, "70000" throws OverflowException,
                  // which is reported by the outer catch.
                  WB.OutPasskey = (System.Convert.ToUInt16(node.InnerXml));
                }
                else
                {
                  WB.OutPasskey = 0;
                }
                bPasskeyLoaded = true;
                break;
              }
              case "KeyLock":
              {
                if( node.InnerXml != "" )
                {
                  // Convert.ToBoolean accepts "True" or "false" in any letter case, matching the
                  // "True"/"False" that bool.ToString writes on save. Empty text falls back to
                  // true.
                  WB.AnvändTangentlås = ( System.Convert.ToBoolean(node.InnerXml) );
                }
                else
                {
                  WB.AnvändTangentlås = true;
                }
                bKeyLockLoaded = true;
                break;
              }
              case "Priority":
              {
                if( node.InnerXml == "BT")
                {
                  WB.COM.Priority = (PRIORITY.BT);
                }
                if( node.InnerXml == "CAN")
                {
                  WB.COM.Priority = (PRIORITY.CAN);
                }
                bPriorityLoaded = true;
                break;
              }
              case "StopSendWhenChargerDisconneced":
              {
                // There is no empty-text fallback here, so an empty element makes
                // Convert.ToBoolean throw and ends the load through the outer catch.
                WB.COM.StopSendWhenChargerDisconneced = ( System.Convert.ToBoolean( node.InnerXml ) );
                bStopSendWhenChargerDisconnecedLoaded = true;
                break;
              }
            }
          }
        }
        // Every one of the nine flags must be set. A duplicate element simply overwrites the
        // earlier value, so the last one wins.
        if( 
            (!bComLoaded)
            || (!bKabelLoaded)
            || (!bBaudLoaded)
            || (!bDuplexLoaded)
            || (!bLongTimeoutLoaded)
            || (!bPasskeyLoaded)
            || (!bKeyLockLoaded)
            || (!bPriorityLoaded)
            || (!bStopSendWhenChargerDisconnecedLoaded)
          )
        { //Om något av elementen saknas, ersätt hela filen
          // The rebuilt file holds the values already applied from the file, plus the current
          // in-memory values for the missing elements. KeyLock is forced to true.
          CreateNewIniFile();
        }
      }
      catch(System.Exception e) 
      {
        WB.NotifyAboutError("LoadIni",e.Message);
      }
    }

    /// <summary>
    /// Deletes any existing file and writes one Settings root holding nine elements from the
    /// current values. There is no try/catch here, so errors reach the caller; from LoadIni they
    /// land in its catch.
    /// </summary>
    public void CreateNewIniFile()
    {     
      String sPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
      String sFullFilePath = sPath + @"\Ini.xml"; 
        
      if ( WB.FileExists(sFullFilePath) ) // Om filen redan finns
      {
        System.IO.File.Delete(sFullFilePath);
      }

      // A null encoding makes XmlTextWriter write UTF-8.
      System.Xml.XmlTextWriter xmlTextWriter = new XmlTextWriter(sFullFilePath, null);
      xmlTextWriter.WriteStartDocument();
      xmlTextWriter.WriteStartElement("Settings");          
          
      // The second argument of WriteStartElement is a namespace URI, so the element gets an xmlns
      // attribute with that text. node.Name in the readers is still the bare name, such as
      // "ComPort", so the element is still matched.
      xmlTextWriter.WriteStartElement("ComPort", "COM8");
      xmlTextWriter.WriteString(WB.COM.PortName);
      xmlTextWriter.WriteEndElement();

      xmlTextWriter.WriteStartElement("Baud", "38400");
      xmlTextWriter.WriteString(WB.COM.BaudRate.ToString());
      xmlTextWriter.WriteEndElement();

      xmlTextWriter.WriteStartElement("Duplex", "FULL");
      // If Duplex is neither value, the element is left empty, and LoadIni then reads it as full
      // duplex.
      if(WB.COM.Duplex == DuplexMode.DUPLEX_FULL)
      {
        xmlTextWriter.WriteString("FULL");
      }
      if(WB.COM.Duplex == DuplexMode.DUPLEX_HALF)
      {
        xmlTextWriter.WriteString("HALF");
      }
      xmlTextWriter.WriteEndElement();

      xmlTextWriter.WriteStartElement("Kabel", "BT");
      // If Transfer is neither value, the element is empty, and LoadIni leaves Transfer unchanged.
      if(WB.COM.Transfer == TransferMode.TRANSFERMODE_BT)
      {
        xmlTextWriter.WriteString("BT");
      }
      if(WB.COM.Transfer == TransferMode.TRANSFERMODE_CABLE)
      {
        xmlTextWriter.WriteString("CABLE");
      }
      xmlTextWriter.WriteEndElement();

      xmlTextWriter.WriteStartElement("LongTimeout", "10");
      xmlTextWriter.WriteString(WB.COM.LongTimeout.ToString());
      xmlTextWriter.WriteEndElement();

      xmlTextWriter.WriteStartElement("Passkey", "0");
      xmlTextWriter.WriteString(WB.OutPasskey.ToString());
      xmlTextWriter.WriteEndElement();

      xmlTextWriter.WriteStartElement("KeyLock", "true");
      // Writing a new file also resets the live keypad-lock setting to true, not just the stored
      // text.
      WB.AnvändTangentlås = true;
      xmlTextWriter.WriteString(WB.AnvändTangentlås.ToString());
      xmlTextWriter.WriteEndElement();


      xmlTextWriter.WriteStartElement("Priority", "CAN");
      if(WB.COM.Priority == PRIORITY.BT)
      {
        xmlTextWriter.WriteString("BT");
      }
      if(WB.COM.Priority == PRIORITY.CAN)
      {
        xmlTextWriter.WriteString("CAN");
      }
      xmlTextWriter.WriteEndElement();


      xmlTextWriter.WriteStartElement("StopSendWhenChargerDisconneced", "FALSE");
      xmlTextWriter.WriteString(WB.COM.StopSendWhenChargerDisconneced.ToString());
      xmlTextWriter.WriteEndElement();

      xmlTextWriter.WriteEndDocument();      
      // Close flushes the output and releases the file, so LoadIni's Load can read it right after
      // this method returns.
      xmlTextWriter.Close();
    } 


    /// <summary>
    /// cLocked is set before any window is touched. If one window's Lock throws, the loop stops,
    /// windows at higher indices stay unlocked, and the error is reported.
    /// </summary>
    public void LockWindows()
    {
      try
      {
        cLocked = true;
        for(int i=0;i<100;i++)
        {
          if(W[i] != null)
          {
            W[i].Lock();
          }
        }
      }
      catch (System.Exception e2)
      {
        WB.NotifyAboutError("Project.LockWindows", e2.Message);
      }
    }

    /// <summary>
    /// This mirrors LockWindows. cLocked is cleared first, and an exception from one UnLock stops
    /// the rest of the loop.
    /// </summary>
    public void UnLockWindows()
    {
      try
      {
        cLocked = false;
        for(int i=0;i<100;i++)
        {
          if(W[i] != null)
          {
            W[i].UnLock();
          }
        }
        
      }
      catch (System.Exception e2)
      {
        WB.NotifyAboutError("Project.UnLockWindows", e2.Message);
      }
    }

    /// <summary>
    /// The getter returns only the flag and never asks the windows for their state. The setter
    /// assigns cLocked, then LockWindows or UnLockWindows assigns it again and walks the windows.
    /// </summary>
    public bool Locked
    {
      get
      {
        return cLocked;
      }
      set
      {
        try
        {
          cLocked = value;
          if(value == true)
          {
            this.LockWindows();
          }
          else
          {
            this.UnLockWindows();
          }
        }
        catch (System.Exception e2)
        {
          WB.NotifyAboutError("Project.Locked", e2.Message);
        }
      }
    }


    }//public class Project
}
