/*
 * Saves the current state of every window component to XML beside the running program, so earlier
 * values can be restored from it later. The method rotates the previous temporary file into a
 * backup and then writes a fresh temporary file. For each window and component slot it asks the
 * window for each known component kind and writes one element for each one present. It then adds
 * the global chamber product choices, closes the document and copies the finished temporary file
 * over Values.xml. Most steps report failures through WB.NotifyAboutError and carry on, so a
 * partial file can still be produced.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;

namespace JalnoNia
{
    #region Documentation
    /// <summary>
    /// Project Information.
    /// </summary>
    /// <remarks>
    /// <para>Default will be ""</para>
    /// </remarks>
    #endregion
    /// <summary>
    /// Project Description.
    /// </summary>
    public partial class Project
    {
        #region Documentation
        /// <summary>
        /// Function SaveComponentValues.
        /// </summary>
        /// <remarks>
        /// 
        /// <para>
        /// Writes all Component values &amp; Images to the file "Values_temp.xml" in the data directory. 
        /// </para> 
        /// </remarks>
        #endregion
        /// <summary>
        /// Saves the current values of all components to an XML-format file.
        /// </summary>
        public void SaveComponentValues()
        {
          // Files are placed in the folder that holds the first module of the executing assembly,
          // not in the process working directory.
          string path        = Path.GetDirectoryName(
            Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
          // The writer always targets this temporary file, so Values.xml is only replaced by a
          // copy made after the document has been closed.
          string pathTemp    = path + "\\Values_temp.xml";
          string pathBackup  = path + "\\Values_Backup.xml";

          // Declared outside the outer try so the outer catch can still end and close a writer
          // that was already opened.
          XmlTextWriter w    = null;
            
          // Anything thrown outside the inner try blocks lands in the outer catch and skips the
          // final copy to Values.xml. This covers the backup rotation, opening the writer and the
          // getWindow check on each window.
          try
          {
            // The previous temporary file is kept as Values_Backup.xml before it is removed. The
            // copy comes before the delete, so the old data still exists even if the delete then
            // fails.
            if (WB.FileExists(pathTemp))
            {
              // Passing true overwrites any existing backup, so only the most recent earlier save
              // is kept.
              File.Copy(pathTemp, pathBackup, true);
              File.Delete(pathTemp);
            }

            // XmlTextWriter opens the path for writing in UTF-8; the file was deleted just above,
            // so the writer starts from an empty file.
            w = new XmlTextWriter(pathTemp, System.Text.Encoding.UTF8);

            //<?xml version="1.0" encoding="utf-8" ?>
            try
            {
              // Writes the XML declaration. Root is the single top-level element that every later
              // element goes under.
              w.WriteStartDocument();

              //<Root>
              w.WriteStartElement("Root");
            }
            catch (Exception ex)
            {
              // The error is reported and the method keeps writing component elements anyway.
              WB.NotifyAboutError("SaveComponentValues.Start", ex.Message);              
            }

            // Window ids 1 to 99 are probed; ids with no window (null) are skipped entirely.
            for (int WindowId = 1; WindowId < 100; ++WindowId)
            {
              // This lookup is outside the per-component try blocks, so an exception here goes to
              // the outer catch.
              if (getWindow(WindowId) != null)
              {
                // Component slots 1 to 31 are probed in every existing window. Each kind below is
                // checked on its own, so one slot can produce several elements.
                for (int ComponentId = 1; ComponentId < 32; ++ComponentId)
                {
                  // Every component kind has its own try, so a failure while writing one kind is
                  // reported and the remaining kinds and slots are still written.
                  try
                  {
                    if (getWindow(WindowId).getRemoteValueTextImg(ComponentId) != null)
                    {
                      // Each simple value element records its window and slot so it can be matched
                      // back to the component. For example, window 2, slot 7 gives WinID 2 and
                      // ComponentID 7.
                      w.WriteStartElement("RemoteValueTextImg");
                        w.WriteElementString("WinID",       WindowId.ToString());
                        w.WriteElementString("ComponentID", ComponentId.ToString());
                        w.WriteElementString("BitValue",    getWindow(WindowId).getRemoteValueTextImg(ComponentId).BitValue.ToString());
                      w.WriteEndElement();
                    }
                  }
                  catch (Exception ex)
                  {
                    WB.NotifyAboutError("SaveComponentValues.RemoteValueTextImg", ex.Message);              
                  }

                  try
                  {
                    // Same layout as the element above, written under the name ValueTextImage for
                    // components returned by getValueTextImg.
                    if (getWindow(WindowId).getValueTextImg(ComponentId) != null)
                    {
                      w.WriteStartElement("ValueTextImage");
                        w.WriteElementString("WinID",       WindowId.ToString());
                        w.WriteElementString("ComponentID", ComponentId.ToString());
                        w.WriteElementString("BitValue",    getWindow(WindowId).getValueTextImg(ComponentId).BitValue.ToString());
                      w.WriteEndElement();
                    }
                  }
                  catch (Exception ex)
                  {
                    WB.NotifyAboutError("SaveComponentValues.ValueTextImage", ex.Message);              
                  }

                  try
                  {
                    // Components from getVictronValueText store only their BitValue, in the same
                    // WinID/ComponentID layout.
                    if (getWindow(WindowId).getVictronValueText(ComponentId) != null)
                    {
                      w.WriteStartElement("VictronValueText");
                      w.WriteElementString("WinID",       WindowId.ToString());
                      w.WriteElementString("ComponentID", ComponentId.ToString());
                      w.WriteElementString("BitValue",    getWindow(WindowId).getVictronValueText(ComponentId).BitValue.ToString());
                      w.WriteEndElement();
                    }
                  }
                  catch (Exception ex)
                  {
                    WB.NotifyAboutError("SaveComponentValues.ValueTextImage", ex.Message);              
                  }

                  try
                  {
                    if (getWindow(WindowId).getVCR(ComponentId) != null)
                    {
                      w.WriteStartElement("ValueCountReset");
                        w.WriteElementString("WinID",       WindowId.ToString());
                        w.WriteElementString("ComponentID", ComponentId.ToString());
                        // Stores the count kept by the component. For example, window 3, slot 5
                        // with Antal 12 writes ValueCountReset with WinID 3, ComponentID 5 and
                        // Antal 12.
                        w.WriteElementString("Antal",       getWindow(WindowId).getVCR(ComponentId).Antal.ToString());
                      w.WriteEndElement();
                    }
                  }
                  catch (Exception ex)
                  {
                    WB.NotifyAboutError("SaveComponentValues.ValueCountReset", ex.Message);              
                  }

                  try
                  {
                    if (getWindow(WindowId).getVTT(ComponentId) != null)
                    {
                      w.WriteStartElement("ValueTextTime");
                        w.WriteElementString("WinID",         WindowId.ToString());
                        w.WriteElementString("ComponentID",   ComponentId.ToString());
                        // The accumulated time is written as its TotalTidTicks value converted
                        // with ToString, not as a formatted duration.
                        w.WriteElementString("TotalTidTicks", getWindow(WindowId).getVTT(ComponentId).TotalTidTicks.ToString());
                      w.WriteEndElement();
                    }
                  }
                  catch (Exception ex)
                  {
                    WB.NotifyAboutError("SaveComponentValues.ValueTextTime", ex.Message);              
                  }

                  try
                  {
                    if (getWindow(WindowId).getVTTPortReset(ComponentId) != null)
                    {
                      w.WriteStartElement("ValueTextTimePortReset");
                        w.WriteElementString("WinID",         WindowId.ToString());
                        w.WriteElementString("ComponentID",   ComponentId.ToString());
                        // Same layout as ValueTextTime, but read from the component returned by
                        // getVTTPortReset.
                        w.WriteElementString("TotalTidTicks", getWindow(WindowId).getVTTPortReset(ComponentId).TotalTidTicks.ToString());
                      w.WriteEndElement();
                    }
                  }
                  catch (Exception ex)
                  {
                    WB.NotifyAboutError("SaveComponentValues.ValueTextTimePortReset", ex.Message);              
                  }

                  try
                  {
                    // An interval log writes three values: Interval, read from the Inteval
                    // property, plus MaxLogTime and Filename.
                    if (getWindow(WindowId).getIntervalLog(ComponentId)!= null)
                    {
                      w.WriteStartElement("IntervalLog");
                        w.WriteElementString("WinID",         WindowId.ToString());
                        w.WriteElementString("ComponentID",   ComponentId.ToString());
                        w.WriteElementString("Interval",      getWindow(WindowId).getIntervalLog(ComponentId).Inteval.ToString());
                        w.WriteElementString("MaxLogTime",    getWindow(WindowId).getIntervalLog(ComponentId).MaxLogTime.ToString());
                        w.WriteElementString("Filename",      getWindow(WindowId).getIntervalLog(ComponentId).Filename);
                      w.WriteEndElement();
                    }
                  }
                  catch (Exception ex)
                  {
                    WB.NotifyAboutError("SaveComponentValues.IntervalLog", ex.Message);              
                  }

                  try
                  {
                    // A combo box element holds its chamber type, maker, output id and port,
                    // followed by its full table of message and option strings.
                    if (getWindow(WindowId).getComboBox(ComponentId) != null)
                    {
                      //<ComboBox>
                      w.WriteStartElement("ComboBox");
                        w.WriteElementString("WinID", WindowId.ToString());
                        w.WriteElementString("ComponentID", ComponentId.ToString());
                        // The switch has no default, so a ChamberType other than TypeA or TypeB
                        // writes no ChamberType child at all.
                        switch (getWindow(WindowId).getComboBox(ComponentId).ChamberType)
                        {
                          case ChamberType.TypeA: w.WriteElementString("ChamberType", "TypeA"); break;
                          case ChamberType.TypeB: w.WriteElementString("ChamberType", "TypeB"); break;
                        }
                        // Only Maker1 to Maker10 produce a Maker child; any other MakerType value
                        // leaves it out.
                        switch (getWindow(WindowId).getComboBox(ComponentId).MakerType)
                        {
                          case MakerType.Maker1: w.WriteElementString("Maker", "Maker1"); break;
                          case MakerType.Maker2: w.WriteElementString("Maker", "Maker2"); break;
                          case MakerType.Maker3: w.WriteElementString("Maker", "Maker3"); break;
                          case MakerType.Maker4: w.WriteElementString("Maker", "Maker4"); break;
                          case MakerType.Maker5: w.WriteElementString("Maker", "Maker5"); break;
                          case MakerType.Maker6: w.WriteElementString("Maker", "Maker6"); break;
                          case MakerType.Maker7: w.WriteElementString("Maker", "Maker7"); break;
                          case MakerType.Maker8: w.WriteElementString("Maker", "Maker8"); break;
                          case MakerType.Maker9: w.WriteElementString("Maker", "Maker9"); break;
                          case MakerType.Maker10: w.WriteElementString("Maker", "Maker10"); break;
                        }
                        w.WriteElementString("UtdataID", getWindow(WindowId).getComboBox(ComponentId).UtdataID.ToString());
                        w.WriteElementString("UtdataPort", getWindow(WindowId).getComboBox(ComponentId).UtdataPort.ToString());
                        // Exactly 255 Message/Option pairs are written for indexes 0 to 254,
                        // alternating Message, Option, Message and so on, with no index stored, so
                        // the reader must rely on their order.
                        for (int nCounter=0; nCounter<255; nCounter++)               
                        {
                            w.WriteElementString("Message", getWindow(WindowId).getComboBox(ComponentId).getProduct_In(nCounter));
                            w.WriteElementString("Option", getWindow(WindowId).getComboBox(ComponentId).getCode_In(nCounter));
                        }                        
                        w.WriteEndElement();              
                    }
                  }
                  catch (Exception ex)
                  {
                    WB.NotifyAboutError("SaveComponentValues.ComboBox", ex.Message);              
                  }

                  try
                  {
                    // A chamber element adds its name, two image values, type, chamber number,
                    // output settings and sound file.
                    if (getWindow(WindowId).getChamber(ComponentId) != null)
                    {
                      //<Chamber>
                      w.WriteStartElement("Chamber");
                        w.WriteElementString("WinID", WindowId.ToString());
                        w.WriteElementString("ComponentID", ComponentId.ToString());
                        w.WriteElementString("Name", getWindow(WindowId).getChamber(ComponentId).Name);
                        // Img2 is filled from getImg_aktiv and Img from getImg_inaktiv, so the
                        // element names do not follow the getter order.
                        w.WriteElementString("Img2", getWindow(WindowId).getChamber(ComponentId).getImg_aktiv());
                        w.WriteElementString("Img", getWindow(WindowId).getChamber(ComponentId).getImg_inaktiv());
                        switch (getWindow(WindowId).getChamber(ComponentId).ChamberType)
                        {
                          case ChamberType.TypeA: w.WriteElementString("ChamberType", "TypeA"); break;
                          case ChamberType.TypeB: w.WriteElementString("ChamberType", "TypeB"); break;
                        }
                        // As with ChamberType, only Chamber1 to Chamber10 write a Chamber child;
                        // other values write nothing.
                        switch (getWindow(WindowId).getChamber(ComponentId).Chamber)
                        {
                          case Chamber.Chamber1: w.WriteElementString("Chamber", "Chamber1"); break;
                          case Chamber.Chamber2: w.WriteElementString("Chamber", "Chamber2"); break;
                          case Chamber.Chamber3: w.WriteElementString("Chamber", "Chamber3"); break;
                          case Chamber.Chamber4: w.WriteElementString("Chamber", "Chamber4"); break;
                          case Chamber.Chamber5: w.WriteElementString("Chamber", "Chamber5"); break;
                          case Chamber.Chamber6: w.WriteElementString("Chamber", "Chamber6"); break;
                          case Chamber.Chamber7: w.WriteElementString("Chamber", "Chamber7"); break;
                          case Chamber.Chamber8: w.WriteElementString("Chamber", "Chamber8"); break;
                          case Chamber.Chamber9: w.WriteElementString("Chamber", "Chamber9"); break;                            
                          case Chamber.Chamber10: w.WriteElementString("Chamber", "Chamber10"); break;
                          
                        }
                        // The output id, port and value are written with Convert.ToString rather
                        // than ToString.
                        w.WriteElementString("UtdataID", Convert.ToString(getWindow(WindowId).getChamber(ComponentId).UtdataID));
                        w.WriteElementString("UtdataPort", Convert.ToString(getWindow(WindowId).getChamber(ComponentId).UtdataPort));
                        w.WriteElementString("UtdataValue", Convert.ToString(getWindow(WindowId).getChamber(ComponentId).UtdataValue));
                        w.WriteElementString("SoundFile", getWindow(WindowId).getChamber(ComponentId).SoundFile);                        
                      w.WriteEndElement();

                    }
                  }
                  catch (Exception ex)
                  {
                    WB.NotifyAboutError("SaveComponentValues.Chamber", ex.Message);              
                  }
                  try
                  {                   
                    // A chamber text element stores only its name, chamber type and chamber
                    // number, using the same switch mapping as Chamber.
                    if (getWindow(WindowId).getChamberText(ComponentId) != null)                                                                                               
                    {
                      //<ChamberText>
                      w.WriteStartElement("ChamberText");
                        w.WriteElementString("WinID", WindowId.ToString());
                        w.WriteElementString("ComponentID", ComponentId.ToString());
                        w.WriteElementString("Name", getWindow(WindowId).getChamberText(ComponentId).Name);
                        switch (getWindow(WindowId).getChamberText(ComponentId).ChamberType)
                        {
                          case ChamberType.TypeA: w.WriteElementString("ChamberType", "TypeA"); break;
                          case ChamberType.TypeB: w.WriteElementString("ChamberType", "TypeB"); break;
                        }
                        switch (getWindow(WindowId).getChamberText(ComponentId).Chamber)
                        {
                        
                          case Chamber.Chamber1: w.WriteElementString("Chamber", "Chamber1"); break;
                          case Chamber.Chamber2: w.WriteElementString("Chamber", "Chamber2"); break;
                          case Chamber.Chamber3: w.WriteElementString("Chamber", "Chamber3"); break;
                          case Chamber.Chamber4: w.WriteElementString("Chamber", "Chamber4"); break;
                          case Chamber.Chamber5: w.WriteElementString("Chamber", "Chamber5"); break;
                          case Chamber.Chamber6: w.WriteElementString("Chamber", "Chamber6"); break;
                          case Chamber.Chamber7: w.WriteElementString("Chamber", "Chamber7"); break;
                          case Chamber.Chamber8: w.WriteElementString("Chamber", "Chamber8"); break;
                          case Chamber.Chamber9: w.WriteElementString("Chamber", "Chamber9"); break;                            
                          case Chamber.Chamber10: w.WriteElementString("Chamber", "Chamber10"); break;
                        
                        }
                      w.WriteEndElement();
                    }
                  }
                  catch (Exception ex)
                  {
                    WB.NotifyAboutError("SaveComponentValues.ChamberText", ex.Message);              
                  }
                }
              }
            }
            
            // Written once, after all windows are done, from global values on WB rather than from
            // any component.
            try
            {
              //<Chamber123>
              w.WriteStartElement("Chamber123");
                // The two chosen products come first, followed by one child for each of chambers 1
                // to 10, named Chamber1 to Chamber10.
                w.WriteElementString("Product_Chosen_A", WB.Product_Chosen_A);
                w.WriteElementString("Product_Chosen_B", WB.Product_Chosen_B);
                w.WriteElementString("Chamber1", WB.Chamber1_Product);
                w.WriteElementString("Chamber2", WB.Chamber2_Product);
                w.WriteElementString("Chamber3", WB.Chamber3_Product);
                w.WriteElementString("Chamber4", WB.Chamber4_Product);
                w.WriteElementString("Chamber5", WB.Chamber5_Product);
                w.WriteElementString("Chamber6", WB.Chamber6_Product);
                w.WriteElementString("Chamber7", WB.Chamber7_Product);
                w.WriteElementString("Chamber8", WB.Chamber8_Product);
                w.WriteElementString("Chamber9", WB.Chamber9_Product);
                w.WriteElementString("Chamber10", WB.Chamber10_Product);
              w.WriteEndElement();              
            }
            catch (Exception ex)
            {
              WB.NotifyAboutError("SaveComponentValues.Chamber123", ex.Message);              
            }

            // WriteEndDocument closes any elements still open, including Root, and Close flushes
            // the writer and releases the file before it is copied.
            try
            {
              // /<Root>
              w.WriteEndDocument();
              w.Close();

              // A 30 ms pause after closing, before the temporary file is copied.
              System.Threading.Thread.Sleep(30);
            }
            catch (Exception ex)
            {
              WB.NotifyAboutError("SaveComponentValues-->WriteEndDocument", ex.Message);              
            }

            try
            {
              // Values.xml is overwritten with the new temporary file. A failed copy is ignored
              // without any report, and Values.xml keeps its earlier contents.
              File.Copy(pathTemp, path + "\\Values.xml", true);
            }
            catch (Exception)
            {
            }
          } 
          catch(Exception ex)
          {
            // Reached when the backup rotation, opening the writer or a window lookup throws. No
            // copy to Values.xml is made on this path.
            WB.NotifyAboutError("SaveComponentValues-->stora catchen", ex.Message);              

            // w is still null if the exception came before or during the writer's creation, so in
            // that case there is nothing to end or close.
            if (w != null)
            {
              // /<Root>
              w.WriteEndDocument();
              w.Close();
            }
          }
        }

    }
}
