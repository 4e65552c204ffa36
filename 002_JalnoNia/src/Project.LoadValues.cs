/*
 * Restores saved component settings from an XML value file kept in the program's directory and
 * writes them into components in the project's windows. Loading tries Values.xml first. If that
 * throws, Values_temp.xml is copied over it and loaded instead. If that also fails, the user is
 * told and both files are deleted. Each element kind is then read in its own try block, so a bad
 * entry ends only that section, and the sections after it still run. Each element names its target
 * with WinID and ComponentID, looked up through getWindow and a per-kind getter. The last section
 * stores the chosen products in WB and sets combo box texts to match them.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;


namespace JalnoNia
{
    public partial class Project
    {
        //Hämta alla data från filen som innehåller Stora värden i PDAn
        
        #region LoadComponentValues
        public void LoadComponentValues()
        {
            // The folder of the executing assembly's first module is used instead of the current
            // directory, so the value files are found next to the program wherever it is started
            // from. All three file names below are built from this folder.
            string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            // Values_temp.xml is the fallback source: when the main file cannot be loaded, this
            // file is copied over it and loaded instead.
            string strTempFilnamn = strPath + "\\Values_temp.xml";
            string strFilnamn = strPath + "\\Values.xml";
            string strBackupFilnamn = strPath + "\\Values_Backup.xml";
            // One XmlDocument is shared by the recovery step and by every reading section below.
            // Whatever it holds after loading is what all sections read from.
            XmlDocument xdDoc = new XmlDocument();

           // First load attempt. Any exception thrown while loading the main file sends control to
           // the recovery path in the catch below.
           try
            {
                if (WB.FileExists(strFilnamn))
                {
                    // When WB.FileExists reports no main file, nothing is loaded here and the
                    // document stays empty. The reading block below tests the same condition
                    // before reading anything.
                    xdDoc.Load(strFilnamn);   
                }

            }
            catch
            {
                // Recovery step. The main file is deleted first because File.Copy without the
                // overwrite flag throws when the destination already exists. The temp copy then
                // replaces it and is loaded in its place.
                try
                {
                    File.Delete(strFilnamn);
                    File.Copy(strTempFilnamn, strFilnamn);
                    xdDoc.Load(strFilnamn);   
                }
                catch
                {
                    // Reached when the recovery copy or its load also throws. The user is shown
                    // the message, then both value files are deleted, so the stored values are not
                    // restored.
                    MessageBox.Show("Error in the value file, that holds all stored values. All stored values has been cleard.\n\nThink about exiting the program in a correct way");
                    if (WB.FileExists(strFilnamn))
                    {
                        File.Delete(strFilnamn);
                    }
                    if (WB.FileExists(strTempFilnamn))
                    {
                        File.Delete(strTempFilnamn);
                    }
                }
            }

            // The outer try catches anything the per-section handlers below do not cover, such as
            // a failure before the first section starts.
            try
            {
                if(WB.FileExists(strFilnamn))
                {               
                    // The file is loaded again before reading. A failure here is passed to
                    // WB.NotifyAboutError, but it does not stop execution, so the sections below
                    // still run on the document.
                    try
                    {
                        xdDoc.Load(strFilnamn);
                    }
                    catch(Exception ex)
                    {
                        WB.NotifyAboutError("0. The file with all saved values can not be read.",ex.Message);
                    }

                    // nList is reused by every section. Each section reassigns it with
                    // GetElementsByTagName for its own tag before looping.
                    XmlNodeList nList;

                    #region(Läser fönstrens  BitValue från txtBildvisningar)

                    // Reads every ValueTextImage element. WinID and ComponentID start at -1, so an
                    // element missing either child fails the range test and is skipped. A missing
                    // BitValue child writes 0.
                    try
                    {
                        nList = xdDoc.GetElementsByTagName("ValueTextImage");
                        for (int i = 0; i < nList.Count; i++)
                        {
                            // Application.DoEvents lets the window process pending messages
                            // between elements, keeping the UI responsive while a large file is
                            // applied.
                            Application.DoEvents();
                            int iWinID = -1;
                            int iComponentID = -1;
                            int iBitValue = 0;

                            // The switch ignores child names it does not know. If a child name
                            // appears twice in one element, the later value overwrites the earlier
                            // one.
                            foreach (XmlNode xmlNode in nList[i].ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    // Convert.ToInt32 throws a FormatException on non-numeric
                                    // text. That exception ends this whole section at this
                                    // element, while the sections after it still run.
                                    case "WinID": iWinID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "ComponentID": iComponentID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "BitValue": iBitValue = Convert.ToInt32(xmlNode.InnerXml); break;
                                }
                            }
                            // Only IDs from 1 to 99 are accepted. For example, WinID 3 with
                            // ComponentID 12 passes, while WinID 0 or ComponentID 100 skips the
                            // element silently.
                            if (iWinID > 0 && iWinID < 100 && iComponentID > 0 && iComponentID < 100)
                            {
                                // Both the window and the component must exist. An entry for a
                                // window or component the project no longer has is ignored rather
                                // than treated as an error.
                                if (getWindow(iWinID) != null && getWindow(iWinID).getValueTextImg(iComponentID) != null)
                                {
									// Convert.ToByte accepts only 0 to 255. A stored BitValue of
									// 300 throws an OverflowException and ends the section at this
									// element. Earlier elements in the section keep the values
									// already applied.
									getWindow(iWinID).getValueTextImg(iComponentID).BitValue = Convert.ToByte(iBitValue);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reports through WB.NotifyAboutError with the exception text. The leading
                        // number in the message marks which section failed.
                        WB.NotifyAboutError("1.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
                    }
                    #endregion

                    #region(Läser fönstrens  BitValue från txtFjarrBildvisningar)

                    // Same pattern as the ValueTextImage section, for RemoteValueTextImg elements,
                    // with components looked up through getRemoteValueTextImg.
                    try
                    {
                        nList = xdDoc.GetElementsByTagName("RemoteValueTextImg");
                        for (int i = 0; i < nList.Count; i++)
                        {
                            Application.DoEvents();
                            int iWinID = -1;
                            int iComponentID = -1;
                            int iBitValue = 0;

                            foreach (XmlNode xmlNode in nList[i].ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    case "WinID": iWinID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "ComponentID": iComponentID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "BitValue": iBitValue = Convert.ToInt32(xmlNode.InnerXml); break;
                                }
                            }
                            if (iWinID > 0 && iWinID < 100 && iComponentID > 0 && iComponentID < 100)
                            {
                                if (getWindow(iWinID) != null && getWindow(iWinID).getRemoteValueTextImg(iComponentID) != null)
                                {
                                    getWindow(iWinID).getRemoteValueTextImg(iComponentID).BitValue = Convert.ToByte(iBitValue);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WB.NotifyAboutError("1.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
                    }
                    #endregion

                    #region(Läser fönstrens BitValue från 'txtVictron')

                    // Same pattern for VictronValueText elements, with components looked up
                    // through getVictronValueText. The value is again narrowed to a byte.
                    try
                    {
                        nList = xdDoc.GetElementsByTagName("VictronValueText");
                        for (int i = 0; i < nList.Count; i++)
                        {
                            Application.DoEvents();
                            int iWinID = -1;
                            int iComponentID = -1;
                            int iBitValue = 0;

                            foreach (XmlNode xmlNode in nList[i].ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    case "WinID": iWinID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "ComponentID": iComponentID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "BitValue": iBitValue = Convert.ToInt32(xmlNode.InnerXml); break;
                                }
                            }
                            if (iWinID > 0 && iWinID < 100 && iComponentID > 0 && iComponentID < 100)
                            {
                                if (getWindow(iWinID) != null && getWindow(iWinID).getVictronValueText(iComponentID) != null)
                                {
									getWindow(iWinID).getVictronValueText(iComponentID).BitValue = Convert.ToByte(iBitValue);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WB.NotifyAboutError("1.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
                    }
                    #endregion

                    #region(Läser fönstrens Antal från txtRaknare)

                    // Reads ValueCountReset elements into the Antal property. Antal is assigned as
                    // an int with no byte conversion, so any Int32 count is accepted.
                    try
                    {
                        nList = xdDoc.GetElementsByTagName("ValueCountReset");
                        for (int i = 0; i < nList.Count; i++)
                        {
                            Application.DoEvents();
                            int iWinID = -1;
                            int iComponentID = -1;
                            int iAntal = 0;

                            foreach (XmlNode xmlNode in nList[i].ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    case "WinID": iWinID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "ComponentID": iComponentID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "Antal": iAntal = Convert.ToInt32(xmlNode.InnerXml); break;
                                }
                            }
                            if (iWinID > 0 && iWinID < 100 && iComponentID > 0 && iComponentID < 100)
                            {
                                // The target is found through getVCR. As in the other sections, a
                                // missing window or component skips the element.
                                if (getWindow(iWinID) != null && getWindow(iWinID).getVCR(iComponentID) != null)
                                {
                                    getWindow(iWinID).getVCR(iComponentID).Antal = iAntal;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WB.NotifyAboutError("2.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
                    }
                    #endregion

                    #region(Läser fönstrens TotalTidTicks från lblTotalTid)

                    try
                    {
                        // Reads ValueTextTime elements. TotalTidTicks is parsed with
                        // Convert.ToInt64, so tick counts larger than the Int32 range are restored
                        // intact.
                        nList = xdDoc.GetElementsByTagName("ValueTextTime");
                        for (int i = 0; i < nList.Count; i++)
                        {
                            Application.DoEvents();
                            int iWinID = -1;
                            int iComponentID = -1;
                            long lTotalTidTicks = 0;

                            foreach (XmlNode xmlNode in nList[i].ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    case "WinID": iWinID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "ComponentID": iComponentID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "TotalTidTicks": lTotalTidTicks = Convert.ToInt64(xmlNode.InnerXml); break;
                                }
                            }
                            if (iWinID > 0 && iWinID < 100 && iComponentID > 0 && iComponentID < 100)
                            {
                                if (getWindow(iWinID) != null && getWindow(iWinID).getVTT(iComponentID) != null)
                                {
                                    getWindow(iWinID).getVTT(iComponentID).TotalTidTicks = lTotalTidTicks;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WB.NotifyAboutError("3.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
                    }
                    #endregion

                    #region(Läser fönstrens TotalTidTicks från 'VTTPortReset')

                    try
                    {
                        // Same as the ValueTextTime section, for ValueTextTimePortReset elements,
                        // with components looked up through getVTTPortReset.
                        nList = xdDoc.GetElementsByTagName("ValueTextTimePortReset");
                        for (int i = 0; i < nList.Count; i++)
                        {
                            Application.DoEvents();
                            int iWinID = -1;
                            int iComponentID = -1;
                            long lTotalTidTicks = 0;

                            foreach (XmlNode xmlNode in nList[i].ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    case "WinID": iWinID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "ComponentID": iComponentID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "TotalTidTicks": lTotalTidTicks = Convert.ToInt64(xmlNode.InnerXml); break;
                                }
                            }
                            if (iWinID > 0 && iWinID < 100 && iComponentID > 0 && iComponentID < 100)
                            {
                                if (getWindow(iWinID) != null && getWindow(iWinID).getVTTPortReset(iComponentID) != null)
                                {
                                    getWindow(iWinID).getVTTPortReset(iComponentID).TotalTidTicks = lTotalTidTicks;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WB.NotifyAboutError("3.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
                    }
                    #endregion

                    #region(Läser fönstrens Inteval, MaxLogTime, Filename från txtUtskriftsInterval)

                    try
                    {
                        // Reads IntervalLog elements. Each one carries the interval, the maximum
                        // log time and a file name for one interval log component.
                        nList = xdDoc.GetElementsByTagName("IntervalLog");
                        for (int i = 0; i < nList.Count; i++)
                        {
                            int iWinID = -1;
                            int iComponentID = -1;
                            int iInteval = 0;
                            int iMaxLogTime = 0;
                            // If an element has no Filename child, the component's Filename is set
                            // to an empty string rather than left unchanged.
                            string strFilename = "";

                            Application.DoEvents();
                            foreach (XmlNode xmlNode in nList[i].ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    case "WinID": iWinID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "ComponentID": iComponentID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    // The Interval child is stored into the property spelled
                                    // Inteval on the component.
                                    case "Interval": iInteval = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "MaxLogTime": iMaxLogTime = Convert.ToInt32(xmlNode.InnerXml); break;
                                    // InnerXml returns the node's markup rather than its decoded
                                    // text, so a name stored with an entity such as &amp; is
                                    // passed on in that escaped form.
                                    case "Filename": strFilename = xmlNode.InnerXml; break;
                                }
                            }

                            if (iWinID > 0 && iWinID < 100 && iComponentID > 0 && iComponentID < 100)
                            {
                                if (getWindow(iWinID) != null && getWindow(iWinID).getIntervalLog(iComponentID) != null)
                                {
                                    getWindow(iWinID).getIntervalLog(iComponentID).Inteval = iInteval;
                                    getWindow(iWinID).getIntervalLog(iComponentID).MaxLogTime = iMaxLogTime;
                                    getWindow(iWinID).getIntervalLog(iComponentID).Filename = strFilename;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WB.NotifyAboutError("4.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
                    }
                    #endregion

                    #region(Läser fönstrens Maker, ChamberType, UtdataID, UtdataPort och Message i 'cmbTillverkaren')

                    try
                    {
                        // Reads ComboBox elements. Message and Option children are collected in
                        // document order into two parallel arrays, and the remaining children set
                        // the maker, chamber type and output settings.
                        nList = xdDoc.GetElementsByTagName("ComboBox");
                        for (int i = 0; i < nList.Count; i++)
                        {
                            int iWinID = -1;
                            int iComponentID = -1;
                            byte bUtdataID = 0;
                            byte bUtdataPort = 0;
                            // Each array holds 255 entries. A 256th Message or Option child in one
                            // element throws an IndexOutOfRangeException and ends this section.
                            string[] sMessages = new string[255];
							string[] sCodes = new string[255];
							// The two counters advance independently. The k-th Message is paired
							// with the k-th Option by position, not by any key.
							int iMessageCount = 0;
							int iCodeCount = 0;
                            // These defaults apply when the matching child is absent or its text
                            // is not one of the recognised names.
                            MakerType eMakerType = MakerType.Maker1;
                            ChamberType eChamberType = ChamberType.TypeA;

                            Application.DoEvents();
                            foreach (XmlNode xmlNode in nList[i].ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    case "WinID": iWinID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "Name": string strName = xmlNode.InnerXml; break;
                                    case "ComponentID": iComponentID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    // Only the exact texts TypeA and TypeB are mapped. Any other
                                    // text leaves the default TypeA.
                                    case "ChamberType": if (xmlNode.InnerXml == "TypeA") eChamberType = ChamberType.TypeA; else if (xmlNode.InnerXml == "TypeB") eChamberType = ChamberType.TypeB; break;

                                    // The comparison is exact and case-sensitive, so for example
                                    // "maker1" or " Maker1" leaves the default Maker1 without any
                                    // error.
                                    case "Maker": if (xmlNode.InnerXml == "Maker1") eMakerType = MakerType.Maker1;
                                                    else if (xmlNode.InnerXml == "Maker2") eMakerType = MakerType.Maker2;
                                                    else if (xmlNode.InnerXml == "Maker3") eMakerType = MakerType.Maker3;
                                                    else if (xmlNode.InnerXml == "Maker4") eMakerType = MakerType.Maker4;
                                                    else if (xmlNode.InnerXml == "Maker5") eMakerType = MakerType.Maker5;
                                                    else if (xmlNode.InnerXml == "Maker6") eMakerType = MakerType.Maker6;
                                                    else if (xmlNode.InnerXml == "Maker7") eMakerType = MakerType.Maker7;
                                                    else if (xmlNode.InnerXml == "Maker8") eMakerType = MakerType.Maker8;
                                                    else if (xmlNode.InnerXml == "Maker9") eMakerType = MakerType.Maker9;
                                                    else if (xmlNode.InnerXml == "Maker10") eMakerType = MakerType.Maker10;
                                                    break;

                                    case "UtdataID": bUtdataID = Convert.ToByte(xmlNode.InnerXml); break;
                                    case "UtdataPort": bUtdataPort = Convert.ToByte(xmlNode.InnerXml); break;
                                    // The post-increment stores the value at the current count and
                                    // then advances it. Three Message children therefore fill
                                    // indexes 0, 1 and 2.
                                    case "Message": sMessages[iMessageCount++] = xmlNode.InnerXml; break;
										case "Option": sCodes[iCodeCount++] = xmlNode.InnerXml; break;
                                }
                            }

                            if (iWinID > 0 && iWinID < 100 && iComponentID > 0 && iComponentID < 100)
                            {
                                if (getWindow(iWinID) != null && getWindow(iWinID).getComboBox(iComponentID) != null)
                                {
                                    getWindow(iWinID).getComboBox(iComponentID).MakerType = eMakerType;
                                    getWindow(iWinID).getComboBox(iComponentID).ChamberType = eChamberType;
                                    getWindow(iWinID).getComboBox(iComponentID).UtdataID = bUtdataID;
                                    getWindow(iWinID).getComboBox(iComponentID).UtdataPort = bUtdataPort;
                                    // All 255 slots are written. setCode also receives null for
                                    // slots past the last Option, while setMessage runs only where
                                    // a code exists. For example, three Options and two Messages
                                    // set codes 0 to 2 and messages 0 to 2, with message 2 set to
                                    // null.
                                    for (int j = 0; j < 255; j++)
                                    {
                                        getWindow(iWinID).getComboBox(iComponentID).setCode(j, sCodes[j]);
                                        if (sCodes[j] != null)
                                        {
                                            getWindow(iWinID).getComboBox(iComponentID).setMessage(j, sMessages[j]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WB.NotifyAboutError("5.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
                    }
                    #endregion

                    #region(Läser fönstrens Maker, ChamberType, UtdataID, UtdataPort och Chamber i 'Chamber')

                    try
                    {
                        // Reads Chamber elements: active and inactive images, chamber number and
                        // type, output ID, port and value, a sound file and a name.
                        nList = xdDoc.GetElementsByTagName("Chamber");
                        for (int i = 0; i < nList.Count; i++)
                        {
                            int iWinID = -1;
                            int iComponentID = -1;
                            string strImg2 = "";
                            string strImg = "";
                            string strSoundFile = "";
                            byte bUtdataID = 0;
                            byte bUtdataPort = 0;
                            byte bUtdataValue = 0;
                            Chamber eChamber = Chamber.Chamber1;
                            ChamberType eChamberType = ChamberType.TypeA;

                            Application.DoEvents();
                            foreach (XmlNode xmlNode in nList[i].ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    case "WinID": iWinID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "ComponentID": iComponentID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    // Name is not a local here but the unqualified member
                                    // reachable from Project. Its value carries over between
                                    // elements and into later sections, so an element without a
                                    // Name child takes the last name read.
                                    case "Name": Name = xmlNode.InnerXml; break;
                                    case "Img2": strImg2 = xmlNode.InnerXml; break;
                                    case "Img": strImg = xmlNode.InnerXml; break;
                                    case "ChamberType": if (xmlNode.InnerXml == "TypeA") eChamberType = ChamberType.TypeA; else if (xmlNode.InnerXml == "TypeB") eChamberType = ChamberType.TypeB; break;
                                    // As with the makers, only the exact texts Chamber1 to
                                    // Chamber10 are mapped. Other text keeps the default Chamber1.
                                    case "Chamber": if (xmlNode.InnerXml == "Chamber1") eChamber = Chamber.Chamber1;
                                                    else if (xmlNode.InnerXml == "Chamber2") eChamber = Chamber.Chamber2;
                                                    else if (xmlNode.InnerXml == "Chamber3") eChamber = Chamber.Chamber3;
                                                    else if (xmlNode.InnerXml == "Chamber4") eChamber = Chamber.Chamber4;
                                                    else if (xmlNode.InnerXml == "Chamber5") eChamber = Chamber.Chamber5;
                                                    else if (xmlNode.InnerXml == "Chamber6") eChamber = Chamber.Chamber6;
                                                    else if (xmlNode.InnerXml == "Chamber7") eChamber = Chamber.Chamber7;
                                                    else if (xmlNode.InnerXml == "Chamber8") eChamber = Chamber.Chamber8;
                                                    else if (xmlNode.InnerXml == "Chamber9") eChamber = Chamber.Chamber9;
                                                    else if (xmlNode.InnerXml == "Chamber10") eChamber = Chamber.Chamber10;
                                        break;

                                    case "UtdataID": bUtdataID = Convert.ToByte(xmlNode.InnerXml); break;
                                    case "UtdataPort": bUtdataPort = Convert.ToByte(xmlNode.InnerXml); break;
                                    case "UtdataValue": bUtdataValue = Convert.ToByte(xmlNode.InnerXml); break;
                                    case "SoundFile": strSoundFile = xmlNode.InnerXml; break;
                                }
                            }

                            if (iWinID > 0 && iWinID < 100 && iComponentID > 0 && iComponentID < 100)
                            {
                                if (getWindow(iWinID) != null && getWindow(iWinID).getChamber(iComponentID) != null)
                                {
                                    // The Img2 child goes to the active image and the Img child to
                                    // the inactive image.
                                    getWindow(iWinID).getChamber(iComponentID).setImg_aktiv(strImg2);
                                    getWindow(iWinID).getChamber(iComponentID).setImg_inaktiv(strImg);
                                    getWindow(iWinID).getChamber(iComponentID).Chamber = eChamber;
                                    getWindow(iWinID).getChamber(iComponentID).ChamberType = eChamberType;
                                    getWindow(iWinID).getChamber(iComponentID).UtdataID = bUtdataID;
                                    getWindow(iWinID).getChamber(iComponentID).UtdataPort = bUtdataPort;
                                    getWindow(iWinID).getChamber(iComponentID).UtdataValue = bUtdataValue;
                                    getWindow(iWinID).getChamber(iComponentID).SoundFile = strSoundFile;
									// This assigns the same Name member set while reading the
									// children, which may still hold a value from an earlier
									// element.
									getWindow(iWinID).getChamber(iComponentID).Name = Name;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WB.NotifyAboutError("6.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
                    }
                    #endregion

                    #region(Läser fönstrens Chamber och ChamberType fron ChamberText)

                    try
                    {
                        // Reads ChamberText elements, setting chamber type, chamber and name on
                        // each matching component.
                        nList = xdDoc.GetElementsByTagName("ChamberText");
                        for (int i = 0; i < nList.Count; i++)
                        {
                            int iWinID = -1;
                            int iComponentID = -1;
                            Chamber eChamber = Chamber.Chamber1;
                            ChamberType eChamberType = ChamberType.TypeA;

                            Application.DoEvents();
                            foreach (XmlNode xmlNode in nList[i].ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    case "WinID": iWinID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "ComponentID": iComponentID = Convert.ToInt32(xmlNode.InnerXml); break;
                                    case "Name": Name = xmlNode.InnerXml; break;
                                    case "ChamberType": if (xmlNode.InnerXml == "TypeA") eChamberType = ChamberType.TypeA; else if (xmlNode.InnerXml == "TypeB") eChamberType = ChamberType.TypeB; break;
                                    // Same text-to-enum mapping as in the Chamber section, written
                                    // on one line. Unknown text keeps the default Chamber1.
                                    case "Chamber": if (xmlNode.InnerXml == "Chamber1") eChamber = Chamber.Chamber1; else if (xmlNode.InnerXml == "Chamber2") eChamber = Chamber.Chamber2; else if (xmlNode.InnerXml == "Chamber3") eChamber = Chamber.Chamber3; else if (xmlNode.InnerXml == "Chamber4") eChamber = Chamber.Chamber4; else if (xmlNode.InnerXml == "Chamber5") eChamber = Chamber.Chamber5; else if (xmlNode.InnerXml == "Chamber6") eChamber = Chamber.Chamber6; else if (xmlNode.InnerXml == "Chamber7") eChamber = Chamber.Chamber7; else if (xmlNode.InnerXml == "Chamber8") eChamber = Chamber.Chamber8; else if (xmlNode.InnerXml == "Chamber9") eChamber = Chamber.Chamber9; else if (xmlNode.InnerXml == "Chamber10") eChamber = Chamber.Chamber10; break;
                                }
                            }

                            if (iWinID > 0 && iWinID < 100 && iComponentID > 0 && iComponentID < 100)
                            {
                                if (getWindow(iWinID) != null && getWindow(iWinID).getChamberText(iComponentID) != null)
                                {
                                    getWindow(iWinID).getChamberText(iComponentID).ChamberType = eChamberType;
                                    getWindow(iWinID).getChamberText(iComponentID).Chamber = eChamber;
                                    getWindow(iWinID).getChamberText(iComponentID).Name = Name;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WB.NotifyAboutError("7.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
                    }

                    #endregion

                    #region(Läser värden från variblarna Chamber1_Product, osv i tag 'Chamber123')

                    try
                    {
                        // Reads Chamber123 elements. Each element overwrites the product choices
                        // held in WB and then reruns the combo box pass below, so with several
                        // elements the last one decides.
                        nList = xdDoc.GetElementsByTagName("Chamber123");
                        for (int i = 0; i < nList.Count; i++)
                        {
                            // Chamber entries start from WB.Empty, while the two product choices
                            // start from an empty string. A missing child therefore resets the
                            // stored field to these starting values.
                            string Chamber1 = WB.Empty;
                            string Chamber2 = WB.Empty;
                            string Chamber3 = WB.Empty;
                            string Chamber4 = WB.Empty;
                            string Chamber5 = WB.Empty;
                            string Chamber6 = WB.Empty;
                            string Chamber7 = WB.Empty;
                            string Chamber8 = WB.Empty;
                            string Chamber9 = WB.Empty;
                            string Chamber10 = WB.Empty;
                            string Product_Chosen_A = "";
                            string Product_Chosen_B = "";
                            Application.DoEvents();
                            foreach (XmlNode xmlNode in nList[i].ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    case "Product_Chosen_A": Product_Chosen_A = xmlNode.InnerXml; break;
                                    case "Product_Chosen_B": Product_Chosen_B = xmlNode.InnerXml; break;
                                    case "Chamber1": Chamber1 = xmlNode.InnerXml; break;
                                    case "Chamber2": Chamber2 = xmlNode.InnerXml; break;
                                    case "Chamber3": Chamber3 = xmlNode.InnerXml; break;
                                    case "Chamber4": Chamber4 = xmlNode.InnerXml; break;
                                    case "Chamber5": Chamber5 = xmlNode.InnerXml; break;
                                    case "Chamber6": Chamber6 = xmlNode.InnerXml; break;
                                    case "Chamber7": Chamber7 = xmlNode.InnerXml; break;
                                    case "Chamber8": Chamber8 = xmlNode.InnerXml; break;
                                    case "Chamber9": Chamber9 = xmlNode.InnerXml; break;
                                    case "Chamber10": Chamber10 = xmlNode.InnerXml; break;
                                }
                            }
                            // The fields are assigned even when the matching child was missing, so
                            // values already present in WB are replaced by the defaults above.
                            WB.Product_Chosen_A = Product_Chosen_A;
                            WB.Product_Chosen_B = Product_Chosen_B;
                            WB.Chamber1_Product = Chamber1;
                            WB.Chamber2_Product = Chamber2;
                            WB.Chamber3_Product = Chamber3;
                            WB.Chamber4_Product = Chamber4;
                            WB.Chamber5_Product = Chamber5;
                            WB.Chamber6_Product = Chamber6;
                            WB.Chamber7_Product = Chamber7;
                            WB.Chamber8_Product = Chamber8;
                            WB.Chamber9_Product = Chamber9;
                            WB.Chamber10_Product = Chamber10;


                            // Every window ID from 1 to 100 and component ID from 1 to 32 is
                            // scanned. The point is to update every combo box whose chamber type
                            // matches, not only those named in the file.
                            for (int iWinID = 1; iWinID <= 100; iWinID++)
                            {
                                if (getWindow(iWinID) != null)
                                {
                                    for (int iComponentID = 1; iComponentID <= 32; iComponentID++)
                                    {
                                        // j is the search index into the combo box's code array.
                                        // It is declared outside the loops so its final value can
                                        // be tested after the search.
                                        int j = 0;
                                        if (getWindow(iWinID).getComboBox(iComponentID) != null && getWindow(iWinID).getComboBox(iComponentID).ChamberType == ChamberType.TypeA)
                                        {
                                            // Linear search for the first code equal to the chosen
                                            // product for TypeA. It stops at the end of the array
                                            // when nothing matches.
                                            for (; j < getWindow(iWinID).getComboBox(iComponentID).code.Length && getWindow(iWinID).getComboBox(iComponentID).code[j] != WB.Product_Chosen_A; j++)
                                            {
                                                if (j >= 256)
                                                {
                                                    break;
                                                }
                                            }
                                            // The text changes only on a match. For example, with
                                            // codes "10", "20" and Product_Chosen_A "20", the loop
                                            // stops at j = 1 and Text becomes messageText[1]. With
                                            // no match, j equals the array length and Text is left
                                            // as it was.
                                            if (j < getWindow(iWinID).getComboBox(iComponentID).code.Length && getWindow(iWinID).getComboBox(iComponentID).code[j] == WB.Product_Chosen_A)
                                            {
                                                getWindow(iWinID).getComboBox(iComponentID).Text = getWindow(iWinID).getComboBox(iComponentID).messageText[j];
                                            }
                                        }
                                        else if (getWindow(iWinID).getComboBox(iComponentID) != null && getWindow(iWinID).getComboBox(iComponentID).ChamberType == ChamberType.TypeB)
                                        {
                                            // TypeB combo boxes are searched the same way, against
                                            // Product_Chosen_B instead of Product_Chosen_A.
                                            for (; j < getWindow(iWinID).getComboBox(iComponentID).code.Length && getWindow(iWinID).getComboBox(iComponentID).code[j] != WB.Product_Chosen_B; j++)
                                            {
                                                if (j >= 256)
                                                {
                                                    break;
                                                }
                                            }
                                            // As for TypeA, the text is set only when the search
                                            // ended on a matching code rather than at the end of
                                            // the array.
                                            if (j < getWindow(iWinID).getComboBox(iComponentID).code.Length && getWindow(iWinID).getComboBox(iComponentID).code[j] == WB.Product_Chosen_B)
                                            {
                                                getWindow(iWinID).getComboBox(iComponentID).Text = getWindow(iWinID).getComboBox(iComponentID).messageText[j];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached for any failure in the product section, including one thrown by
                        // a combo box during the text update.
                        WB.NotifyAboutError("8.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Outer handler. It reports any exception that escaped the section handlers, and
                // it ends the load without rethrowing.
                WB.NotifyAboutError("Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 000-000000", ex.Message);
            }
        }
        #endregion
    }
}
