/*
 * Saves the current values of the project's window components to an XML file beside the program's
 * executable, after moving the previous output into a backup. Window numbers 1 to 99 are checked
 * with getWindow. For each window that is found, slots 1 to 32 are asked for every component kind.
 * Each component that is present becomes one element tagged with its window and slot numbers. One
 * section built from values held on WB follows the loop. The whole file is written under a
 * temporary name and only then copied over Values.xml, so an exception that reaches the outer
 * catch leaves the earlier Values.xml as it was.
 */
using System;
using System.Text;
using System.Xml;
using System.Reflection;
using System.IO;

namespace JalnoNia
{
    public partial class Project
    {
        /// <summary>
        /// Each component section has its own try block. An exception while reading or writing one
        /// component is reported through WB.NotifyAboutError under a tag for that section, and the
        /// loop goes on with the next section. Exceptions outside those blocks fall to the outer
        /// catch at the end. These include failures in the file rotation, in the writer's
        /// construction, or in the getWindow check of the loop.
        /// </summary>
        public void SaveComponentValues()
        {
            // The folder is taken from the file path of the executing assembly's first module. All
            // three files therefore sit beside the program file, whatever the current working
            // directory is.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            // File names are joined with a literal backslash. For a folder \Program Files\App, the
            // temp file becomes \Program Files\App\Values_temp.xml.
            string pathTemp = path + "\\Values_temp.xml";
            // The backup receives whatever temp file the previous call left behind, not a copy of
            // Values.xml.
            string pathBU = path + "\\Values_Backup.xml";
            // Declared outside the try so the outer catch can end and close a writer that was
            // already opened. It stays null if the constructor throws.
            XmlTextWriter XmlWrt = null;

            //skriv värden till xml-file
            try
            {
                // Rotation step: the previous temp file is copied to the backup and then deleted,
                // so the writer below starts a new file. The delete runs only after the copy has
                // returned. If Copy throws, the outer catch runs and no new temp file is created.
                if (WB.FileExists(pathTemp))
                {
                    // The overwrite flag is true, so an older backup is replaced instead of making
                    // the copy fail.
                    System.IO.File.Copy(pathTemp, pathBU, true);
                    System.IO.File.Delete(pathTemp);
                }

                // Creates the temp file with UTF-8 encoding. Every later write in this method goes
                // through this one writer.
                XmlWrt = new XmlTextWriter(pathTemp, System.Text.Encoding.UTF8);

                //Startar xml fil med root
                try
                {
                    // WriteStartDocument emits the XML declaration. Every element written
                    // afterwards, Chamber123 included, is nested inside this Root element, which
                    // WriteEndDocument closes at the end.
                    XmlWrt.WriteStartDocument();
                    XmlWrt.WriteStartElement("Root");
                }
                catch (Exception error)
                {
                    // A failure here is only reported. The loop still runs and keeps writing on
                    // the same writer.
                    WB.NotifyAboutError("SaveComponentValues.Start", error.Message);
                }
                //loopar alla windows i formuläret
                for (int winID = 1; winID < 100; winID++)
                    if (this.getWindow(winID) != null)
                    {

                        //loopar alla contrls i formuläret
                        for (int i = 1; i < 33; i++)
                        {
                            /*----------------------------------------------RemoteValueTextImg---------------------------------------------*/
                            //sparar RemoteValueTextImg
                            try
                            {
                                // Only a non-null result from a getter produces an element, so one
                                // slot can yield several elements of different kinds, or none.
                                // Take window 3, slot 5, holding only a ValueCountReset whose
                                // Antal is 12. The output gains one ValueCountReset element with
                                // WinID 3, ComponentID 5 and Antal 12, and nothing else for that
                                // slot. getWindow(winID) is called again for every access rather
                                // than being kept in a local.
                                if (this.getWindow(winID).getRemoteValueTextImg(i) != null)
                                {
                                    // Every record starts with WinID and ComponentID so its value
                                    // can be matched back to a window and slot. The element name
                                    // records the kind of component.
                                    XmlWrt.WriteStartElement("RemoteValueTextImg");
                                    XmlWrt.WriteElementString("WinID", winID.ToString());
                                    XmlWrt.WriteElementString("ComponentID", i.ToString());
                                    // BitValue is written through a plain ToString with no format,
                                    // so the stored text is whatever that value's ToString
                                    // returns.
                                    XmlWrt.WriteElementString("BitValue", this.getWindow(winID).getRemoteValueTextImg(i).BitValue.ToString());
                                    XmlWrt.WriteEndElement();
                                }
                            }
                            catch (Exception error)
                            {
                                WB.NotifyAboutError("SaveComponentValues.RemoteValueTextImg", error.Message);
                            }

                            /*------------------------------------------ValueTextImage-----------------------------------------------------*/
                            //spara ValueTextImage
                            try
                            {
                                // Same three-field layout as the RemoteValueTextImg record, read
                                // through getValueTextImg.
                                if (this.getWindow(winID).getValueTextImg(i) != null)
                                {
                                    XmlWrt.WriteStartElement("ValueTextImage");
                                    XmlWrt.WriteElementString("WinID", winID.ToString());
                                    XmlWrt.WriteElementString("ComponentID", i.ToString());
                                    XmlWrt.WriteElementString("BitValue", this.getWindow(winID).getValueTextImg(i).BitValue.ToString());
                                    XmlWrt.WriteEndElement();
                                }
                            }
                            catch (Exception error)
                            {
                                WB.NotifyAboutError("SaveComponentValues.ValueTextImage", error.Message);
                            }


                            /*------------------------------------------VictronValueText---------------------------------------------------*/
                            //spara VictronValueText
                            try
                            {
                                // Same three-field layout again, read through getVictronValueText.
                                if (this.getWindow(winID).getVictronValueText(i) != null)
                                {
                                    XmlWrt.WriteStartElement("VictronValueText");
                                    XmlWrt.WriteElementString("WinID", winID.ToString());
                                    XmlWrt.WriteElementString("ComponentID", i.ToString());
                                    XmlWrt.WriteElementString("BitValue", this.getWindow(winID).getVictronValueText(i).BitValue.ToString());
                                    XmlWrt.WriteEndElement();
                                }
                            }
                            catch (Exception error)
                            {
                                WB.NotifyAboutError("SaveComponentValues.ValueTextImage", error.Message);
                            }

                            /*------------------------------------------ValueCountReset---------------------------------------------------*/
                            //spara ValueCountReset
                            try
                            {
                                // The ValueCountReset record carries the Antal count where the
                                // records above carry BitValue.
                                if (this.getWindow(winID).getVCR(i) != null)
                                {
                                    XmlWrt.WriteStartElement("ValueCountReset");
                                    XmlWrt.WriteElementString("WinID", winID.ToString());
                                    XmlWrt.WriteElementString("ComponentID", i.ToString());
                                    XmlWrt.WriteElementString("Antal", this.getWindow(winID).getVCR(i).Antal.ToString());
                                    XmlWrt.WriteEndElement();
                                }
                            }

                            catch (Exception error)
                            {
                                WB.NotifyAboutError("SaveComponentValues.ValueCountReset", error.Message);
                            }
                            /*------------------------------------------ValueTextTime------------------------------------------------------*/
                            //spara ValueTextTime
                            try
                            {
                                // ValueTextTime and ValueTextTimePortReset both store a
                                // TotalTidTicks value, each read through its own getter, getVTT or
                                // getVTTPortReset. They are written as separate elements, so a
                                // slot holding both kinds produces two records.
                                if (this.getWindow(winID).getVTT(i) != null)
                                {
                                    XmlWrt.WriteStartElement("ValueTextTime");
                                    XmlWrt.WriteElementString("WinID", winID.ToString());
                                    XmlWrt.WriteElementString("ComponentID", i.ToString());
                                    XmlWrt.WriteElementString("TotalTidTicks", this.getWindow(winID).getVTT(i).TotalTidTicks.ToString());
                                    XmlWrt.WriteEndElement();
                                }
                            }

                            catch (Exception error)
                            {
                                WB.NotifyAboutError("SaveComponentValues.ValueTextTime", error.Message);
                            }

                            /*------------------------------------------ValueTextTimePortReset------------------------------------------------------*/
                            //spara ValueTextTimePortReset
                            try
                            {
                                if (this.getWindow(winID).getVTTPortReset(i) != null)
                                {
                                    XmlWrt.WriteStartElement("ValueTextTimePortReset");
                                    XmlWrt.WriteElementString("WinID", winID.ToString());
                                    XmlWrt.WriteElementString("ComponentID", i.ToString());
                                    XmlWrt.WriteElementString("TotalTidTicks", this.getWindow(winID).getVTTPortReset(i).TotalTidTicks.ToString());
                                    XmlWrt.WriteEndElement();
                                }
                            }
                            catch (Exception error)
                            {
                                WB.NotifyAboutError("SaveComponentValues.ValueTextTimePortReset", error.Message);
                            }
                            /*------------------------------------------IntervalLog--------------------------------------------------------*/
                            //spara IntervalLog
                            try
                            {
                                // IntervalLog is the only small record with three values:
                                // Interval, MaxLogTime and the log's Filename.
                                if (this.getWindow(winID).getIntervalLog(i) != null)
                                {
                                    XmlWrt.WriteStartElement("IntervalLog");
                                    XmlWrt.WriteElementString("WinID", winID.ToString());
                                    XmlWrt.WriteElementString("ComponentID", i.ToString());
                                    // The element is named Interval but its value is read from the
                                    // member Inteval. Readers of the file must look for Interval.
                                    XmlWrt.WriteElementString("Interval", this.getWindow(winID).getIntervalLog(i).Inteval.ToString());
                                    XmlWrt.WriteElementString("MaxLogTime", this.getWindow(winID).getIntervalLog(i).MaxLogTime.ToString());
                                    // Filename is passed straight to WriteElementString without a
                                    // ToString call, unlike the numeric fields.
                                    XmlWrt.WriteElementString("Filename", this.getWindow(winID).getIntervalLog(i).Filename);
                                    XmlWrt.WriteEndElement();
                                }
                            }
                            catch (Exception error)
                            {
                                WB.NotifyAboutError("SaveComponentValues.IntervalLog", error.Message);
                            }
                            /*------------------------------------------ComboBox-----------------------------------------------------------*/
                            //spara ComboBox
                            try
                            {
                                // ComboBox records hold the most data: two enum names, UtdataID
                                // and UtdataPort, then 255 Message and Option pairs.
                                if (this.getWindow(winID).getComboBox(i) != null)
                                {
                                    XmlWrt.WriteStartElement("ComboBox");
                                    XmlWrt.WriteElementString("WinID", winID.ToString());
                                    XmlWrt.WriteElementString("ComponentID", i.ToString());
                                    // Enum values are written as fixed names through explicit
                                    // cases. A ChamberType that is neither TypeA nor TypeB matches
                                    // no case, so no ChamberType element is written and the record
                                    // continues with the maker.
                                    switch (this.getWindow(winID).getComboBox(i).ChamberType)
                                    {
                                        case (ChamberType.TypeA):
                                            {
                                                XmlWrt.WriteElementString("ChamberType", "TypeA");
                                                break;
                                            }
                                        case (ChamberType.TypeB):
                                            {
                                                XmlWrt.WriteElementString("ChamberType", "TypeB");
                                                break;
                                            }

                                    }
                                    // The maker follows the same rule: Maker1 to Maker10 each
                                    // write their own name under a Maker element. Any other
                                    // MakerType value leaves the Maker element out entirely.
                                    switch (this.getWindow(winID).getComboBox(i).MakerType)
                                    {
                                        case (MakerType.Maker1):
                                            {
                                                XmlWrt.WriteElementString("Maker", "Maker1");
                                                break;
                                            }
                                        case (MakerType.Maker2):
                                            {
                                                XmlWrt.WriteElementString("Maker", "Maker2");
                                                break;
                                            }
                                        case (MakerType.Maker3):
                                            {
                                                XmlWrt.WriteElementString("Maker", "Maker3");
                                                break;
                                            }
                                        case (MakerType.Maker4):
                                            {
                                                XmlWrt.WriteElementString("Maker", "Maker4");
                                                break;
                                            }
                                        case (MakerType.Maker5):
                                            {
                                                XmlWrt.WriteElementString("Maker", "Maker5");
                                                break;
                                            }
                                        case (MakerType.Maker6):
                                            {
                                                XmlWrt.WriteElementString("Maker", "Maker6");
                                                break;
                                            }
                                        case (MakerType.Maker7):
                                            {
                                                XmlWrt.WriteElementString("Maker", "Maker7");
                                                break;
                                            }
                                        case (MakerType.Maker8):
                                            {
                                                XmlWrt.WriteElementString("Maker", "Maker8");
                                                break;
                                            }
                                        case (MakerType.Maker9):
                                            {
                                                XmlWrt.WriteElementString("Maker", "Maker9");
                                                break;
                                            }
                                        case (MakerType.Maker10):
                                            {
                                                XmlWrt.WriteElementString("Maker", "Maker10");
                                                break;
                                            }
                                    }
                                    // UtdataID and UtdataPort come after the two enum fields, so
                                    // their position among the record's children moves up by one
                                    // for each enum element that was left out.
                                    XmlWrt.WriteElementString("UtdataID", this.getWindow(winID).getComboBox(i).UtdataID.ToString());
                                    XmlWrt.WriteElementString("UtdataPort", this.getWindow(winID).getComboBox(i).UtdataPort.ToString());
                                    // l runs from 0 to 254, giving exactly 255 pairs per combo box
                                    // whatever the getters return. The Int16 counter stays far
                                    // below its limit of 32767.
                                    for (Int16 l = 0; l < 255; l++)
                                    {
                                        // Messages and Options alternate, so each pair shares one
                                        // index. For l = 2, the fifth and sixth children after
                                        // UtdataPort hold getProduct_In(2) and getCode_In(2).
                                        XmlWrt.WriteElementString("Message", this.getWindow(winID).getComboBox(i).getProduct_In(l));
                                        XmlWrt.WriteElementString("Option", this.getWindow(winID).getComboBox(i).getCode_In(l));
                                    }
                                    // Closes the ComboBox element after its WinID, ComponentID, up
                                    // to two enum names, UtdataID, UtdataPort and 510 pair
                                    // elements.
                                    XmlWrt.WriteEndElement();
                                }
                            }
                            catch (Exception error)
                            {
                                WB.NotifyAboutError("SaveComponentValues.ComboBox", error.Message);
                            }
                            /*------------------------------------------Chamber------------------------------------------------------------*/
                            //spara Chamber
                            try
                            {
                                // Chamber records carry a name, two image values, the chamber
                                // type, the chamber number, three Utdata values and a sound file,
                                // in that order.
                                if (this.getWindow(winID).getChamber(i) != null)
                                {
                                    XmlWrt.WriteStartElement("Chamber");
                                    XmlWrt.WriteElementString("WinID", winID.ToString());
                                    XmlWrt.WriteElementString("ComponentID", i.ToString());
                                    XmlWrt.WriteElementString("Name", this.getWindow(winID).getChamber(i).Name);
                                    // Img2 holds getImg_aktiv and Img holds getImg_inaktiv, so the
                                    // element with the plain name holds the inactive image.
                                    XmlWrt.WriteElementString("Img2", this.getWindow(winID).getChamber(i).getImg_aktiv());
                                    XmlWrt.WriteElementString("Img", this.getWindow(winID).getChamber(i).getImg_inaktiv());
                                    // As in ComboBox, only TypeA and TypeB produce a ChamberType
                                    // element.
                                    switch (this.getWindow(winID).getChamber(i).ChamberType)
                                    {
                                        case (ChamberType.TypeA):
                                            {
                                                XmlWrt.WriteElementString("ChamberType", "TypeA");
                                                break;
                                            }
                                        case (ChamberType.TypeB):
                                            {
                                                XmlWrt.WriteElementString("ChamberType", "TypeB");
                                                break;
                                            }
                                    }
                                    // Chamber1 to Chamber10 write their name in a Chamber element
                                    // nested inside the Chamber record. Any other value writes no
                                    // nested element.
                                    switch (this.getWindow(winID).getChamber(i).Chamber)
                                    {
                                        case (Chamber.Chamber1):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber1");
                                                break;
                                            }
                                        case (Chamber.Chamber2):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber2");
                                                break;
                                            }
                                        case (Chamber.Chamber3):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber3");
                                                break;
                                            }
                                        case (Chamber.Chamber4):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber4");
                                                break;
                                            }
                                        case (Chamber.Chamber5):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber5");
                                                break;
                                            }
                                        case (Chamber.Chamber6):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber6");
                                                break;
                                            }
                                        case (Chamber.Chamber7):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber7");
                                                break;
                                            }
                                        case (Chamber.Chamber8):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber8");
                                                break;
                                            }
                                        case (Chamber.Chamber9):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber9");
                                                break;
                                            }
                                        case (Chamber.Chamber10):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber10");
                                                break;
                                            }
                                    }
                                    // These three values go through Convert.ToString rather than
                                    // calling ToString on the value.
                                    XmlWrt.WriteElementString("UtdataID", Convert.ToString(this.getWindow(winID).getChamber(i).UtdataID));
                                    XmlWrt.WriteElementString("UtdataPort", Convert.ToString(this.getWindow(winID).getChamber(i).UtdataPort));
                                    XmlWrt.WriteElementString("UtdataValue", Convert.ToString(this.getWindow(winID).getChamber(i).UtdataValue));
                                    // SoundFile is passed straight through, as Name is above.
                                    XmlWrt.WriteElementString("SoundFile", this.getWindow(winID).getChamber(i).SoundFile);
                                    XmlWrt.WriteEndElement();
                                }
                            }
                            catch (Exception error)
                            {
                                WB.NotifyAboutError("SaveComponentValues.Chamber", error.Message);
                            }
                            /*--------------------------------------------------------------------*/
                            //spara Chamber-Text
                            try
                            {
                                // ChamberText records follow the Chamber layout up to the chamber
                                // number. They have no image, Utdata or sound file fields.
                                if (this.getWindow(winID).getChamberText(i) != null)
                                {
                                    XmlWrt.WriteStartElement("ChamberText");
                                    XmlWrt.WriteElementString("WinID", winID.ToString());
                                    XmlWrt.WriteElementString("ComponentID", i.ToString());
                                    XmlWrt.WriteElementString("Name", this.getWindow(winID).getChamberText(i).Name);
                                    // Same two-name ChamberType mapping as in the Chamber and
                                    // ComboBox records.
                                    switch (this.getWindow(winID).getChamberText(i).ChamberType)
                                    {
                                        case (ChamberType.TypeA):
                                            {
                                                XmlWrt.WriteElementString("ChamberType", "TypeA");
                                                break;
                                            }
                                        case (ChamberType.TypeB):
                                            {
                                                XmlWrt.WriteElementString("ChamberType", "TypeB");
                                                break;
                                            }
                                    }
                                    // Same ten-case chamber mapping as in the Chamber record;
                                    // unmatched values write no Chamber element.
                                    switch (this.getWindow(winID).getChamberText(i).Chamber)
                                    {
                                        case (Chamber.Chamber1):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber1");
                                                break;
                                            }
                                        case (Chamber.Chamber2):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber2");
                                                break;
                                            }
                                        case (Chamber.Chamber3):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber3");
                                                break;
                                            }
                                        case (Chamber.Chamber4):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber4");
                                                break;
                                            }
                                        case (Chamber.Chamber5):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber5");
                                                break;
                                            }
                                        case (Chamber.Chamber6):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber6");
                                                break;
                                            }
                                        case (Chamber.Chamber7):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber7");
                                                break;
                                            }
                                        case (Chamber.Chamber8):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber8");
                                                break;
                                            }
                                        case (Chamber.Chamber9):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber9");
                                                break;
                                            }
                                        case (Chamber.Chamber10):
                                            {
                                                XmlWrt.WriteElementString("Chamber", "Chamber10");
                                                break;
                                            }
                                    }
                                    XmlWrt.WriteEndElement();
                                }
                            }
                            catch (Exception error)
                            {
                                WB.NotifyAboutError("SaveComponentValues.ChamberText", error.Message);
                            }
                            /*------------------------------------------VideoPanel---------------------------------------------------------*/
                            //spara VideoPanel
                            try
                            {
                                // VideoPanel stores the panel's DeviceNumber under the element
                                // name SourceNr.
                                if (this.getWindow(winID).getVideoPanel(i) != null)
                                {
                                    XmlWrt.WriteStartElement("VideoPanel");
                                    XmlWrt.WriteElementString("WinID", winID.ToString());
                                    XmlWrt.WriteElementString("ComponentID", i.ToString());
                                    XmlWrt.WriteElementString("SourceNr", this.getWindow(winID).getVideoPanel(i).DeviceNumber.ToString());
                                    XmlWrt.WriteEndElement();
                                }
                            }
                            catch (Exception error)
                            {
                                WB.NotifyAboutError("SaveComponentValues.VideoPanel", error.Message);
                            }
                        }
                    }

                /*------------------------------------------Chamber123---------------------------------------------------------*/
                //spara Chamber123
                try
                {
                    // Written exactly once per call, after all windows, even when getWindow
                    // returns null for every number. Its values come from WB rather than from any
                    // window component.
                    XmlWrt.WriteStartElement("Chamber123");

                    // The two chosen-product values come first. The products for chambers one to
                    // ten follow under Chamber1 to Chamber10, the same names the Chamber records
                    // use for their chamber numbers.
                    XmlWrt.WriteElementString("Product_Chosen_A", WB.Product_Chosen_A);
                    XmlWrt.WriteElementString("Product_Chosen_B", WB.Product_Chosen_B);
                    XmlWrt.WriteElementString("Chamber1", WB.Chamber1_Product);
                    XmlWrt.WriteElementString("Chamber2", WB.Chamber2_Product);
                    XmlWrt.WriteElementString("Chamber3", WB.Chamber3_Product);
                    XmlWrt.WriteElementString("Chamber4", WB.Chamber4_Product);
                    XmlWrt.WriteElementString("Chamber5", WB.Chamber5_Product);
                    XmlWrt.WriteElementString("Chamber6", WB.Chamber6_Product);
                    XmlWrt.WriteElementString("Chamber7", WB.Chamber7_Product);
                    XmlWrt.WriteElementString("Chamber8", WB.Chamber8_Product);
                    XmlWrt.WriteElementString("Chamber9", WB.Chamber9_Product);
                    XmlWrt.WriteElementString("Chamber10", WB.Chamber10_Product);
                    // Closes Chamber123. The only element still open after this is Root.
                    XmlWrt.WriteEndElement();
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("SaveComponentValues.Chamber123", error.Message);
                }


                try
                {
                    // WriteEndDocument closes Root and any other element still open. Close then
                    // flushes and releases the file, which must happen before the copy below reads
                    // the finished temp file.
                    XmlWrt.WriteEndDocument();
                    XmlWrt.Close();
                    System.Threading.Thread.Sleep(30);//delay for closing process on PocketPC
                }
                catch (Exception error)
                {
                    WB.NotifyAboutError("SaveComponentValues-->WriteEndDocument", error.Message);
                }
                try
                {
                    // The finished temp file is copied over Values.xml. The temp file itself stays
                    // on disk and becomes the backup on the next call.
                    System.IO.File.Copy(pathTemp, path + "\\Values.xml", true);
                }
                catch (Exception)
                {

                }
            }
            catch (Exception error)
            {
                // Reached only by exceptions not handled inside the section blocks. The copy to
                // Values.xml is then skipped, so Values.xml keeps its earlier content.
                WB.NotifyAboutError("SaveComponentValues-->stora catchen", error.Message);

                // The writer exists only if its constructor succeeded. When it does, it is ended
                // and closed so the temp file is released. The partial temp file stays on disk and
                // is moved into the backup on the next call.
                if (XmlWrt != null)
                {
                    XmlWrt.WriteEndDocument();
                    XmlWrt.Close();
                }

            }
        }

    }

}
