/*
 * Reads the communication and lock settings from Ini.xml into WhiteBoard and its COM object, and
 * writes a fresh Ini.xml from the current values when the file is missing or lacks a setting. The
 * lock methods set the project's lock flag and pass Lock or UnLock to every existing window 0–99.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace JalnoNia
{
    public partial class Project
    {
        //Läs in hur inställningarna ser ut
        public void LoadIni()
        {
            try
            {
                // One flag per required setting. If any of the nine is still false after reading,
                // the file is rewritten.
                bool bComPort = false;
                bool bKabel = false;
                bool bBaud = false;
                bool bDuplex = false;
                bool bLongTimeout = false;
                bool bPasskey = false;
                bool bKeyLock = false;
                bool bPriority = false;
                bool bStopSendWhenChargerDisconneced = false;

                //Ange var filen med inställningarna finns. Filen ska finnas i samma katalog som programmet.
                string appDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                string iniPath = appDirectory + "\\Ini.xml";
                // A missing file is first created from the current WhiteBoard values, so the load
                // below always reads an existing file.
                if (!WB.FileExists(iniPath)) CreateNewIniFile();

                XmlDocument doc = new XmlDocument();
                doc.Load(iniPath);

                // Children of every Settings element are read in document order, so a setting
                // repeated later overrides the earlier one.
                XmlNodeList noderList = doc.GetElementsByTagName("Settings");

                for (int i = 0; i < noderList.Count; i++)
                {
                    //XML
                    foreach (XmlNode node in noderList[i].ChildNodes)
                    {
                        switch (node.Name)
                        {
                            case "ComPort":
                                WB.COM.PortName = node.InnerXml;
                                bComPort = true;
                                break;
                            case "Kabel":
                                // Values other than "BT" and "CABLE" leave Transfer unchanged but
                                // still count as present; the same holds for Priority below.
                                if (node.InnerXml == "BT") WB.COM.Transfer = TransferMode.TRANSFERMODE_BT;
                                if (node.InnerXml == "CABLE") WB.COM.Transfer = TransferMode.TRANSFERMODE_CABLE;
                                bKabel = true;
                                break;
                            case "Baud":
                                // A non-numeric value throws here. The catch then skips the
                                // remaining settings and the rewrite, keeping the values read so
                                // far.
                                WB.COM.BaudRate = Convert.ToInt32(node.InnerXml);
                                bBaud = true;
                                break;
                            case "Duplex":
                                // "HALF" gives half duplex; any other text gives full duplex.
                                WB.COM.Duplex = (node.InnerXml == "HALF") ? DuplexMode.DUPLEX_HALF : DuplexMode.DUPLEX_FULL;
                                bDuplex = true;
                                break;
                            case "LongTimeout":
                                // An empty LongTimeout falls back to 10; an empty Passkey falls
                                // back to 0.
                                if (node.InnerXml != "")
                                {
                                    WB.COM.LongTimeout = Convert.ToInt32(node.InnerXml);
                                }
                                else
                                {
                                    WB.COM.LongTimeout = 10;
                                }
                                bLongTimeout = true;
                                break;
                            case "Passkey":
                                if (node.InnerXml != "")
                                {
                                    // Convert.ToUInt16 accepts 0–65535; a larger or negative
                                    // number throws and ends the load in the catch.
                                    WB.OutPasskey = Convert.ToUInt16(node.InnerXml);
                                }
                                else
                                {
                                    WB.OutPasskey = 0;
                                }
                                bPasskey = true;
                                break;
                            case "KeyLock":
                                if (node.InnerXml != "")
                                {
                                    // Convert.ToBoolean accepts "true" or "false" in any letter
                                    // case; an empty value turns the key lock on.
                                    WB.AnvändTangentlås = Convert.ToBoolean(node.InnerXml);
                                }
                                else
                                {
                                    WB.AnvändTangentlås = true;
                                }
                                bKeyLock = true;
                                break;
                            case "Priority":
                                if (node.InnerXml == "BT") WB.COM.Priority = PRIORITY.BT;
                                if (node.InnerXml == "CAN") WB.COM.Priority = PRIORITY.CAN;
                                bPriority = true;
                                break;
                            case "StopSendWhenChargerDisconneced":
                                // Unlike the settings above, an empty value has no fallback here;
                                // Convert.ToBoolean("") throws.
                                WB.COM.StopSendWhenChargerDisconneced = Convert.ToBoolean(node.InnerXml);
                                bStopSendWhenChargerDisconneced = true;
                                break;
                        }
                    }
                }
                // For example, if only Priority is missing, the other eight settings are already
                // applied, and the new file writes those eight plus the current WB.COM.Priority.
                if (!bComPort || !bKabel ||
                    !bBaud || !bDuplex || !bLongTimeout || !bPasskey || !bKeyLock || !bPriority || !bStopSendWhenChargerDisconneced)
                    CreateNewIniFile();
            }
            catch (Exception E)
            {
                WB.NotifyAboutError("LoadIni", E.Message);
            }
        }
        //Skapa en ny Inifil med riktigt innehåll om den saknas eller är felaktig.
        public void CreateNewIniFile()
        {
            // Exceptions are not caught here; when called from LoadIni they reach LoadIni's catch.
            string appDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            string iniPath = appDirectory + "\\Ini.xml";

            // Any existing file is deleted first, then written anew from the in-memory values.
            if (WB.FileExists(iniPath)) System.IO.File.Delete(iniPath);
            XmlTextWriter textWriter = new XmlTextWriter(iniPath, null);
            // opens the document
            textWriter.WriteStartDocument();
            // write the settings
            textWriter.WriteStartElement("Settings");
            // The second argument of WriteStartElement is a namespace URI, so each element gets an
            // xmlns attribute with that text. LoadIni matches node.Name, which carries no prefix,
            // so it still finds the element; the element's text is the current value.
            textWriter.WriteStartElement("ComPort", "COM8");
            textWriter.WriteString(WB.COM.PortName);
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("Baud", "38400");
            textWriter.WriteString(Convert.ToString(WB.COM.BaudRate));
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("Duplex", "FULL");
            if (WB.COM.Duplex == DuplexMode.DUPLEX_FULL) textWriter.WriteString("FULL");
            if (WB.COM.Duplex == DuplexMode.DUPLEX_HALF) textWriter.WriteString("HALF");
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("Kabel", "BT");
            if (WB.COM.Transfer == TransferMode.TRANSFERMODE_BT) textWriter.WriteString("BT");
            if (WB.COM.Transfer == TransferMode.TRANSFERMODE_CABLE) textWriter.WriteString("CABLE");
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("LongTimeout", "10");
            textWriter.WriteString(Convert.ToString(WB.COM.LongTimeout));
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("Passkey", "0");
            textWriter.WriteString(Convert.ToString(WB.OutPasskey));
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("KeyLock", "true");
            // Writing the file always turns the key lock on, both in WhiteBoard and in the file.
            WB.AnvändTangentlås = true;
            textWriter.WriteString(Convert.ToString(WB.AnvändTangentlås));
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("Priority", "CAN");
            if (WB.COM.Priority == PRIORITY.BT)  textWriter.WriteString("BT");
            if (WB.COM.Priority == PRIORITY.CAN) textWriter.WriteString("CAN");
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("StopSendWhenChargerDisconneced", "FALSE");
            textWriter.WriteString(Convert.ToString(WB.COM.StopSendWhenChargerDisconneced));
            textWriter.WriteEndElement();
            textWriter.WriteEndDocument();
            textWriter.Close();
        }
        //Lås knappar
        public void LockWindows()
        {
            try
            {
                // The flag is set before the windows are locked, so Locked reads true even if a
                // window's Lock throws part way.
                cLocked = true;
                for (int i = 0; i < 100; i++) if (W[i] != null) { W[i].Lock(); }
            }
            catch (Exception E)
            {
                WB.NotifyAboutError("Project.LockWindows", E.Message);
            }

        }
        public void UnLockWindows() //Sluta låsa knappar
        {
            try
            {
                cLocked = false;
                for (int i = 0; i < 100; i++) if (W[i] != null) { W[i].UnLock(); }
            }
            catch (Exception E)
            {
                WB.NotifyAboutError("Project.UnLockWindows", E.Message);
            }
        }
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
                    // Setting the property also locks or unlocks all windows; LockWindows and
                    // UnLockWindows then set the same flag again.
                    cLocked = value;
                    if (value) LockWindows();
                    else UnLockWindows();
                }
                catch (Exception E)
                {
                    WB.NotifyAboutError("Project.Locked", E.Message);
                }
            }
        }
    }
}
