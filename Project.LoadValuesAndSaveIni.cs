/*
 * Reads the saved component settings from a Values.xml file beside the executable and pushes them
 * into the matching components of this project's windows, and writes the current communication
 * settings back into Ini.xml. LoadComponentValues first makes sure a loadable Values.xml exists,
 * falling back to Values_temp.xml, and otherwise deletes both files. It then walks one XML tag
 * type at a time, parses each record's child elements into locals and applies them only when
 * getWindow and the matching component lookup return objects. Chamber123 records set shared
 * product choices on WB and then select matching ComboBox entries. SaveIniToXML rewrites known
 * children of each Settings element from WB and saves the file in place.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Reflection;

namespace JalnoNia
{
	public partial class Project
	{
		/// <summary>
		/// Restores stored values into live components; it must run after the windows are reachable
		/// through getWindow, since records whose window or component lookup returns null are
		/// silently skipped.
		/// </summary>
		public void LoadComponentValues()
		{
			// Both value files live in the directory of the first module of the executing
			// assembly, so the path does not depend on the current working directory.
			string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			string filePath1 = path + "\\Values_temp.xml";
			string filePath2 = path + "\\Values.xml";

			XmlDocument xmlDoc = new XmlDocument();

			// Recovery step: if Values.xml exists but fails to load, it is replaced by a copy of
			// Values_temp.xml; if that also fails, both files are deleted so the later FileExists
			// check is false and nothing is applied.
			try
			{
				if(WB.FileExists(filePath2))xmlDoc.Load(filePath2);
			}
			catch
			{
				try
				{
					System.IO.File.Delete(filePath2);
					System.IO.File.Copy(filePath1, filePath2);
					xmlDoc.Load(filePath2);
				}
				catch
				{
					MessageBox.Show("Error in the value file, that holds all stored values. All stored values has been cleard.\n\n" +
						"Think about exiting the program in a correct way");
                    if (WB.FileExists(filePath2)) System.IO.File.Delete(filePath2);
					if(WB.FileExists(filePath1))System.IO.File.Delete(filePath1);
				}
			}
            #region try med 4st catch
			// Each tag section below has its own try/catch, so a bad record stops only the rest of
			// its own section and later sections still run; this outer catch handles anything
			// thrown outside them.
			try
			{
                if (WB.FileExists(filePath2))
                {
					#region vanligt components
					// Reloads the file even when the recovery step already loaded it; a failure
					// here is reported but the sections still run against whatever the document
					// holds.
					try
					{
						xmlDoc.Load(filePath2);
					}
					catch(Exception ex)
					{
						WB.NotifyAboutError("0. The file with all saved values can not be read.", ex.Message);
					}
					#region ValueTextImg
					// Record shape shared by the sections below: WinID and ComponentID children
					// select the target, other children carry values, and unknown children are
					// ignored.
					try
					{
						XmlNodeList nodes;
						nodes = xmlDoc.GetElementsByTagName("ValueTextImage");
						for(int i=0; i<nodes.Count; i++)
						{
							// Processes pending window messages once per record, so the UI keeps
							// responding while a large file is read.
							System.Windows.Forms.Application.DoEvents();
							// The -1 defaults fail the range check below, so a record missing
							// WinID or ComponentID is skipped rather than applied to a guessed
							// component.
							int winID = -1;
							int componentID = -1;
							int value = 0;
							foreach (XmlNode node1 in nodes[i].ChildNodes)
							{
								switch(node1.Name)
								{
									case "WinID"		: winID =						Convert.ToInt32(node1.InnerXml);		break;
									case "ComponentID"	: componentID =					Convert.ToInt32(node1.InnerXml);		break;
									case "BitValue"		: value =						Convert.ToInt32(node1.InnerXml);		break;
								}
							}
							// Both ids must lie in 1..99. Convert.ToByte throws OverflowException
							// for a BitValue outside 0..255, e.g. 300, which ends this whole
							// section through its catch.
							if(winID > 0 && winID < 100 && componentID > 0 && componentID < 100 && getWindow(winID) != null && getWindow(winID).getValueTextImg(componentID) != null) getWindow(winID).getValueTextImg(componentID).BitValue = Convert.ToByte(value);
						}
					}
					catch(Exception ex)
					{
						WB.NotifyAboutError("1.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
					}
					#endregion
					#region RemoteValueTextImg
					// Same record layout and checks as ValueTextImage, but the value goes to the
					// remote variant looked up with getRemoteValueTextImg.
					try
					{
						XmlNodeList nodes;
						nodes = xmlDoc.GetElementsByTagName("RemoteValueTextImg");
						for(int i=0; i<nodes.Count; i++)
						{
							System.Windows.Forms.Application.DoEvents();
							int winID = -1;
							int componentID = -1;
							int value = 0;
							foreach (XmlNode node1 in nodes[i].ChildNodes)
							{
								switch(node1.Name)
								{
									case "WinID"		: winID =						Convert.ToInt32(node1.InnerXml);		break;
									case "ComponentID"	: componentID =					Convert.ToInt32(node1.InnerXml);		break;
									case "BitValue"		: value =						Convert.ToInt32(node1.InnerXml);		break;
								}
							}
							if(winID > 0 && winID < 100 && componentID > 0 && componentID < 100 && getWindow(winID) != null && getWindow(winID).getRemoteValueTextImg(componentID) != null) getWindow(winID).getRemoteValueTextImg(componentID).BitValue = Convert.ToByte(value);
						}
					}
					catch(Exception ex)
					{
						WB.NotifyAboutError("1.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
					}
					#endregion
					#region VictronValueText
					// Same layout again; the BitValue is applied to the component returned by
					// getVictronValueText.
					try
					{
						XmlNodeList nodes;
						nodes = xmlDoc.GetElementsByTagName("VictronValueText");
						for(int i=0; i<nodes.Count; i++)
						{
							System.Windows.Forms.Application.DoEvents();
							int winID = -1;
							int componentID = -1;
							int value = 0;
							foreach (XmlNode node1 in nodes[i].ChildNodes)
							{
								switch(node1.Name)
								{
									case "WinID"		: winID =						Convert.ToInt32(node1.InnerXml);		break;
									case "ComponentID"	: componentID =					Convert.ToInt32(node1.InnerXml);		break;
									case "BitValue"		: value =						Convert.ToInt32(node1.InnerXml);		break;
								}
							}
							if(winID > 0 && winID < 100 && componentID > 0 && componentID < 100 && getWindow(winID) != null && getWindow(winID).getVictronValueText(componentID) != null) getWindow(winID).getVictronValueText(componentID).BitValue = Convert.ToByte(value);
						}
					}
					catch(Exception ex)
					{
						WB.NotifyAboutError("1.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
					}
					#endregion
					#region ValueCountReset
					// Restores a counter: the Antal child is stored as an int without narrowing,
					// so any Int32 value is accepted.
					try
					{
						XmlNodeList nodes;
						nodes = xmlDoc.GetElementsByTagName("ValueCountReset");
						for(int i=0; i<nodes.Count; i++)
						{
							System.Windows.Forms.Application.DoEvents();
							int winID = -1;
							int componentID = -1;
							int antal = 0;
							foreach (XmlNode node1 in nodes[i].ChildNodes)
							{
								switch(node1.Name)
								{
									case "WinID"		: winID =						Convert.ToInt32(node1.InnerXml);		break;
									case "ComponentID"	: componentID =					Convert.ToInt32(node1.InnerXml);		break;
									case "Antal"		: antal =						Convert.ToInt32(node1.InnerXml);		break;
								}
							}
							if(winID > 0 && winID < 100 && componentID > 0 && componentID < 100 && getWindow(winID) != null && getWindow(winID).getVCR(componentID) != null) getWindow(winID).getVCR(componentID).Antal = antal;
						}
					}
					catch(Exception ex)
					{
						WB.NotifyAboutError("2.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
					}
					#endregion
					#region ValueTextTime
					// Restores an accumulated time as a tick count; Convert.ToInt64 is used so
					// values beyond Int32 range load correctly.
					try
					{
						XmlNodeList nodes;
						nodes = xmlDoc.GetElementsByTagName("ValueTextTime");
						for(int i=0; i<nodes.Count; i++)
						{
							System.Windows.Forms.Application.DoEvents();
							int winID = -1;
							int componentID = -1;
							long totalTidTicks = 0;
							foreach (XmlNode node1 in nodes[i].ChildNodes)
							{
								switch(node1.Name)
								{
									case "WinID"		: winID =					Convert.ToInt32(node1.InnerXml);		break;
									case "ComponentID"	: componentID =				Convert.ToInt32(node1.InnerXml);		break;
									case "TotalTidTicks": totalTidTicks =			Convert.ToInt64(node1.InnerXml);		break;
								}
							}
							if(winID > 0 && winID < 100 && componentID > 0 && componentID < 100 && getWindow(winID) != null && getWindow(winID).getVTT(componentID) != null) getWindow(winID).getVTT(componentID).TotalTidTicks = totalTidTicks;
						}
					}
					catch(Exception ex)
					{
						WB.NotifyAboutError("3.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
					}
					#endregion
					#region ValueTextTimePortReset
					// Identical to the ValueTextTime section but targets the component returned by
					// getVTTPortReset.
					try
					{
						XmlNodeList nodes;
						nodes = xmlDoc.GetElementsByTagName("ValueTextTimePortReset");
						for(int i=0; i<nodes.Count; i++)
						{
							System.Windows.Forms.Application.DoEvents();
							int winID = -1;
							int componentID = -1;
							long totalTidTicks = 0;
							foreach (XmlNode node1 in nodes[i].ChildNodes)
							{
								switch(node1.Name)
								{
									case "WinID"		: winID =					Convert.ToInt32(node1.InnerXml);		break;
									case "ComponentID"	: componentID =				Convert.ToInt32(node1.InnerXml);		break;
									case "TotalTidTicks": totalTidTicks =			Convert.ToInt64(node1.InnerXml);		break;
								}
							}
							if(winID > 0 && winID < 100 && componentID > 0 && componentID < 100 && getWindow(winID) != null && getWindow(winID).getVTTPortReset(componentID) != null) getWindow(winID).getVTTPortReset(componentID).TotalTidTicks = totalTidTicks;
						}
					}
					catch(Exception ex)
					{
						WB.NotifyAboutError("3.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
					}
					#endregion
					#region IntervalLog
					// Restores interval logging setup; a record without Interval or MaxLogTime
					// applies 0, and one without Filename applies an empty string.
					try
					{
						XmlNodeList nodes;
						nodes = xmlDoc.GetElementsByTagName("IntervalLog");
						for(int i=0; i<nodes.Count; i++)
						{
							int winID = -1;
							int componentID = -1;
							int inteval = 0;
							int maxLogTime = 0;
							string filename = "";
							System.Windows.Forms.Application.DoEvents();
							foreach (XmlNode node1 in nodes[i].ChildNodes)
							{
								switch(node1.Name)
								{
									case "WinID"		: winID =						Convert.ToInt32(node1.InnerXml);		break;
									case "ComponentID"	: componentID =					Convert.ToInt32(node1.InnerXml);		break;
									case "Interval"		: inteval =						Convert.ToInt32(node1.InnerXml);		break;
									case "MaxLogTime"	: maxLogTime =					Convert.ToInt32(node1.InnerXml);		break;
									case "Filename"		: filename =					node1.InnerXml;							break;
								}
							}
						// All three properties are set together, so a partial record still
						// overwrites every field with its default.
						if(winID > 0 && winID < 100 && componentID > 0 && componentID < 100 && getWindow(winID) != null && getWindow(winID).getIntervalLog(componentID) != null) 
						{
							getWindow(winID).getIntervalLog(componentID).Inteval = inteval;
							getWindow(winID).getIntervalLog(componentID).MaxLogTime = maxLogTime;
							getWindow(winID).getIntervalLog(componentID).Filename = filename;
						}
					}
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("4.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
				}
				#endregion
				#endregion
				#region ComboBox
				// ComboBox records carry routing bytes, two enum selections and parallel lists of
				// Message and Option children.
				try
				{
					XmlNodeList nodes;
					nodes = xmlDoc.GetElementsByTagName("ComboBox");
					for(int i=0; i<nodes.Count; i++)
					{
						int winID=-1;
						int componentID=-1;
						byte utdataID=0;
						byte utdataPort=0;
						// Each 255-slot array is filled in document order by its own counter, so
						// the n-th Message pairs with the n-th Option; a 256th element of either
						// kind throws IndexOutOfRangeException and ends this section.
						string[] mesage = new string[255];
						string[] code = new string[255];
						int mesageindex=0;
						int codeindex=0;
						// Maker1 and TypeA are the fallbacks when the element is absent or its
						// text matches none of the listed names.
						MakerType makerType=MakerType.Maker1;
						ChamberType chamberType=ChamberType.TypeA;
						System.Windows.Forms.Application.DoEvents();
						foreach (XmlNode node1 in nodes[i].ChildNodes)
						{
							switch(node1.Name)
							{
								case "WinID"				: winID =					Convert.ToInt32(node1.InnerXml);		break;
								// The Name child is read past without being stored.
								case "Name"					: ;
									break;
								case "ComponentID"			: componentID =				Convert.ToInt32(node1.InnerXml);		break;
								case "ChamberType"			: if(node1.InnerXml == "TypeA")	chamberType = ChamberType.TypeA;
									else if(node1.InnerXml == "TypeB")					chamberType = ChamberType.TypeB;
									break;
								case "Maker"				: if(node1.InnerXml == "Maker1")		makerType = MakerType.Maker1;
									else if(node1.InnerXml == "Maker2")					makerType = MakerType.Maker2;
									else if(node1.InnerXml == "Maker3")					makerType = MakerType.Maker3;
									else if(node1.InnerXml == "Maker4")					makerType = MakerType.Maker4;
									else if(node1.InnerXml == "Maker5")					makerType = MakerType.Maker5;
									else if(node1.InnerXml == "Maker6")					makerType = MakerType.Maker6;
									else if(node1.InnerXml == "Maker7")					makerType = MakerType.Maker7;
									else if(node1.InnerXml == "Maker8")					makerType = MakerType.Maker8;
									else if(node1.InnerXml == "Maker9")					makerType = MakerType.Maker9;
									else if(node1.InnerXml == "Maker10")				makerType = MakerType.Maker10;
										break;
								// Convert.ToByte throws for text outside 0..255, which aborts the
								// section.
								case "UtdataID"				: utdataID =				Convert.ToByte(node1.InnerXml);			break;
								case "UtdataPort"			: utdataPort =				Convert.ToByte(node1.InnerXml);			break;
								case "Message"				: mesage[mesageindex++] =																		 node1.InnerXml;	break;
								case "Option"				: code[codeindex++] =																			 node1.InnerXml;	break;
							}
						}
						if(winID > 0 && winID < 100 && componentID > 0 && componentID < 100 && getWindow(winID) != null && getWindow(winID).getComboBox(componentID) != null)
						{
							getWindow(winID).getComboBox(componentID).MakerType = makerType;
							getWindow(winID).getComboBox(componentID).ChamberType = chamberType;
							getWindow(winID).getComboBox(componentID).UtdataID = utdataID;
							getWindow(winID).getComboBox(componentID).UtdataPort = utdataPort;
							// Every one of the 255 code slots is written, including nulls, so
							// codes left over from before are cleared; a message is set only where
							// a code exists.
							for(int a=0; a<255; a++)
							{
								getWindow(winID).getComboBox(componentID).setCode(a, code[a]);
								if(code[a] != null) getWindow(winID).getComboBox(componentID).setMessage(a, mesage[a]);
							}
						}
					}
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("5.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
				}
				#endregion
				#region Chamber
				// Chamber records add images, an output id/port/value triple, a sound file and a
				// name to the chamber component.
				try
				{
					XmlNodeList nodes;
					nodes = xmlDoc.GetElementsByTagName("Chamber");
					for(int i=0; i<nodes.Count; i++)
					{
						int winID=-1;
						int componentID=-1;
						string img_aktiv="";
						string img_inaktiv="";
						string soundFile="";
						byte utdataID=0;
						byte utdataPort=0;
						byte utdataValue=0;
						Chamber chamber=Chamber.Chamber1;
						ChamberType chamberType=ChamberType.TypeA;
						System.Windows.Forms.Application.DoEvents();
						foreach (XmlNode node1 in nodes[i].ChildNodes)
						{
							switch(node1.Name)
							{
								case "WinID"				: winID =					Convert.ToInt32(node1.InnerXml);		break;
								case "ComponentID"			: componentID =				Convert.ToInt32(node1.InnerXml);		break;
								// Name is a member of this class, not a local, so a record without
								// a Name child reuses the value read from an earlier record.
								case "Name"					: Name =					node1.InnerXml;							break;
								case "ChamberType"			: if(node1.InnerXml == "TypeA")	chamberType = ChamberType.TypeA;
									else if(node1.InnerXml == "TypeB")					chamberType = ChamberType.TypeB;
									break;
								// Img2 becomes the active image and Img the inactive one.
								case "Img2"					: img_aktiv = node1.InnerXml;										break;
								case "Img"					: img_inaktiv = node1.InnerXml;										break;
								case "Chamber"				: if(node1.InnerXml == "Chamber1")	chamber = Chamber.Chamber1;
									else if(node1.InnerXml == "Chamber2")					chamber = Chamber.Chamber2;
									else if(node1.InnerXml == "Chamber3")					chamber = Chamber.Chamber3;
									else if(node1.InnerXml == "Chamber4")					chamber = Chamber.Chamber4;
									else if(node1.InnerXml == "Chamber5")					chamber = Chamber.Chamber5;
									else if(node1.InnerXml == "Chamber6")					chamber = Chamber.Chamber6;
									else if(node1.InnerXml == "Chamber7")					chamber = Chamber.Chamber7;
									else if(node1.InnerXml == "Chamber8")					chamber = Chamber.Chamber8;
									else if(node1.InnerXml == "Chamber9")					chamber = Chamber.Chamber9;
									else if(node1.InnerXml == "Chamber10")				chamber = Chamber.Chamber10;
									break;
								case "UtdataID"				: utdataID =				Convert.ToByte(node1.InnerXml);			break;
								case "UtdataPort"			: utdataPort =				Convert.ToByte(node1.InnerXml);			break;
								case "UtdataValue"			: utdataValue =				Convert.ToByte(node1.InnerXml);			break;
								case "SoundFile"			: soundFile =				node1.InnerXml;							break;
							}
						}
						// The chamber enum falls back to Chamber1 when the text matches none of
						// Chamber1..Chamber10.
						if(winID > 0 && winID < 100 && componentID > 0 && componentID < 100 && getWindow(winID) != null && getWindow(winID).getChamber(componentID) != null)
						{
							getWindow(winID).getChamber(componentID).setImg_aktiv(img_aktiv);
							getWindow(winID).getChamber(componentID).setImg_inaktiv(img_inaktiv);
							getWindow(winID).getChamber(componentID).Chamber = chamber;
							getWindow(winID).getChamber(componentID).ChamberType = chamberType;
							getWindow(winID).getChamber(componentID).UtdataID = utdataID;
							getWindow(winID).getChamber(componentID).UtdataPort = utdataPort;
							getWindow(winID).getChamber(componentID).UtdataValue = utdataValue;
							getWindow(winID).getChamber(componentID).SoundFile = soundFile;
							getWindow(winID).getChamber(componentID).Name = Name;
						}
					}
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("6.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
				}
				#endregion
				#region ChamberText
				// ChamberText records set chamber, chamber type and name on text components, using
				// the same parsing rules as Chamber.
				try
				{
					XmlNodeList nodes;
					nodes = xmlDoc.GetElementsByTagName("ChamberText");
					for(int i=0; i<nodes.Count; i++)
					{
						int winID=-1;
						int componentID=-1;
						Chamber chamber=Chamber.Chamber1;
						ChamberType chamberType=ChamberType.TypeA;
						System.Windows.Forms.Application.DoEvents();
						foreach (XmlNode node1 in nodes[i].ChildNodes)
						{
							switch(node1.Name)
							{
								case "WinID"				: winID =					Convert.ToInt32(node1.InnerXml);		break;
								case "ComponentID"			: componentID =				Convert.ToInt32(node1.InnerXml);		break;
								// Writes the same class member Name as the Chamber section, so its
								// value carries across sections as well.
								case "Name"					: Name =					node1.InnerXml;							break;
								case "ChamberType"			: if(node1.InnerXml == "TypeA")	chamberType = ChamberType.TypeA;
									else if(node1.InnerXml == "TypeB")					chamberType = ChamberType.TypeB;
									break;
								case "Chamber"				: if(node1.InnerXml == "Chamber1")	chamber = Chamber.Chamber1;
									else if(node1.InnerXml == "Chamber2")					chamber = Chamber.Chamber2;
									else if(node1.InnerXml == "Chamber3")					chamber = Chamber.Chamber3;
									else if(node1.InnerXml == "Chamber4")					chamber = Chamber.Chamber4;
									else if(node1.InnerXml == "Chamber5")					chamber = Chamber.Chamber5;
									else if(node1.InnerXml == "Chamber6")					chamber = Chamber.Chamber6;
									else if(node1.InnerXml == "Chamber7")					chamber = Chamber.Chamber7;
									else if(node1.InnerXml == "Chamber8")					chamber = Chamber.Chamber8;
									else if(node1.InnerXml == "Chamber9")					chamber = Chamber.Chamber9;
									else if(node1.InnerXml == "Chamber10")				chamber = Chamber.Chamber10;
									break;
							}
						}
						if(winID > 0 && winID < 100 && componentID > 0 && componentID < 100 && getWindow(winID) != null && getWindow(winID).getChamberText(componentID) != null)
						{
							getWindow(winID).getChamberText(componentID).ChamberType = chamberType;
							getWindow(winID).getChamberText(componentID).Chamber = chamber;
							getWindow(winID).getChamberText(componentID).Name = Name;
						}
					}
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("7.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
				}
				#endregion
				#region Chamber123
				// Chamber123 records hold global product choices; each record overwrites the WB
				// values, so with several records the last one wins.
				try
				{
					XmlNodeList nodes;
					nodes = xmlDoc.GetElementsByTagName("Chamber123");
					for(int i=0; i<nodes.Count; i++)
					{
						// Products default to WB.Empty when their element is absent, so a record
						// that omits a chamber clears that chamber's product.
						string typ1=WB.Empty;
						string typ2=WB.Empty;
						string typ3=WB.Empty;
						string typ4=WB.Empty;
						string typ5=WB.Empty;
						string typ6=WB.Empty;
						string typ7=WB.Empty;
						string typ8=WB.Empty;
						string typ9=WB.Empty;
						string typ10=WB.Empty;
						string Product_Press_A="";
						string Product_Press_B="";
						System.Windows.Forms.Application.DoEvents();
						foreach (XmlNode node1 in nodes[i].ChildNodes)
							switch(node1.Name)
							{
								case "Product_Chosen_A"		: Product_Press_A = 		node1.InnerXml;							break;
								case "Product_Chosen_B"		: Product_Press_B = 		node1.InnerXml;							break;
								case "Chamber1"				: typ1 =					node1.InnerXml;							break;
								case "Chamber2"				: typ2 =					node1.InnerXml;							break;
								case "Chamber3"				: typ3 =					node1.InnerXml;							break;
								case "Chamber4"				: typ4 =					node1.InnerXml;							break;
								case "Chamber5"				: typ5 =					node1.InnerXml;							break;
								case "Chamber6"				: typ6 =					node1.InnerXml;							break;
								case "Chamber7"				: typ7 =					node1.InnerXml;							break;
								case "Chamber8"				: typ8 =					node1.InnerXml;							break;
								case "Chamber9"				: typ9 =					node1.InnerXml;							break;
								case "Chamber10"			: typ10 =					node1.InnerXml;							break;
							}
						// The two chosen product codes are stored first because the ComboBox scan
						// below compares against WB.Product_Chosen_A and WB.Product_Chosen_B.
						WB.Product_Chosen_A = Product_Press_A;
						WB.Product_Chosen_B = Product_Press_B;
						WB.Chamber1_Product = typ1;
						WB.Chamber2_Product = typ2;
						WB.Chamber3_Product = typ3;
						WB.Chamber4_Product = typ4;
						WB.Chamber5_Product = typ5;
						WB.Chamber6_Product = typ6;
						WB.Chamber7_Product = typ7;
						WB.Chamber8_Product = typ8;
						WB.Chamber9_Product = typ9;
						WB.Chamber10_Product = typ10;

						// This scan covers window ids 1..100 and component ids 1..32, unlike the
						// 1..99 limits used when applying records.
						for(int winId=1; winId<=100; winId++)
							if(getWindow(winId) != null)
							{
								for(int componentId=1; componentId<=32; componentId++)
								{
									int a = 0;
									// TypeA combo boxes follow product A and TypeB ones follow
									// product B; combo boxes of other types are left unchanged.
									if(getWindow(winId).getComboBox(componentId) != null && getWindow(winId).getComboBox(componentId).ChamberType == ChamberType.TypeA)
									{
										// Walks a up from 0 until code[a] equals the chosen
										// product, giving up once a reaches 255; e.g. a match at
										// slot 3 stops with a = 3.
										while(getWindow(winId).getComboBox(componentId).code[a] != WB.Product_Chosen_A)
											if(a >= 255) break; else a++;
										// The stop slot is compared again so Text changes only on
										// a real match, taking messageText at the same index, e.g.
										// messageText[3].
										if(getWindow(winId).getComboBox(componentId).code[a] == WB.Product_Chosen_A)
											getWindow(winId).getComboBox(componentId).Text = getWindow(winId).getComboBox(componentId).messageText[a];
									}
									else if(getWindow(winId).getComboBox(componentId) != null && getWindow(winId).getComboBox(componentId).ChamberType == ChamberType.TypeB)
									{
										while(getWindow(winId).getComboBox(componentId).code[a] != WB.Product_Chosen_B)
											if(a >= 255) break; else a++;
										if(getWindow(winId).getComboBox(componentId).code[a] == WB.Product_Chosen_B)
											getWindow(winId).getComboBox(componentId).Text = getWindow(winId).getComboBox(componentId).messageText[a];
									}
							}
						}
					}
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("8.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
				}
				#endregion
				#region VideoPanel
				// Restores the capture source number of video panels; a record without SourceNr
				// applies device number 1.
				try
				{
					XmlNodeList nodes;
					nodes = xmlDoc.GetElementsByTagName("VideoPanel");
					for(int i=0; i<nodes.Count; i++)
					{
						int winID=-1;
						int componentID=-1;
						int deviceNumber=1;
						System.Windows.Forms.Application.DoEvents();
						foreach (XmlNode node1 in nodes[i].ChildNodes)
						{
							switch(node1.Name)
							{
								case "WinID"				: winID =					Convert.ToInt32(node1.InnerXml);		break;
								case "ComponentID"			: componentID =				Convert.ToInt32(node1.InnerXml);		break;
								case "SourceNr"				: deviceNumber =			Convert.ToInt32(node1.InnerXml);		break;
							}
						}
						// Uses the same 1..99 id limits and null checks as the other sections
						// before assigning DeviceNumber.
						if(winID > 0 && winID < 100 && componentID > 0 && componentID < 100 && getWindow(winID) != null && getWindow(winID).getVideoPanel(componentID) != null) 
							getWindow(winID).getVideoPanel(componentID).DeviceNumber = deviceNumber;
						}
					}
					catch(Exception ex)
					{
						WB.NotifyAboutError("5.Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
					}
				}
                #endregion
            }
			catch(Exception ex)
			{
				WB.NotifyAboutError("Filen med inställda värden kunde inte läsas in. skriv ned detta felmeddelandet och kontakta Synovo AB på 0000-00000", ex.Message);
			}
        #endregion
		}

		/// <summary>
		/// Writes current WB communication and lock settings into the existing Ini.xml, changing
		/// only the text of recognised children of Settings elements and keeping everything else in
		/// the file as it was.
		/// </summary>
		public void SaveIniToXML()
		{
			try
			{
				string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
				string filePath = path + "\\Ini.xml";
                // A missing Ini.xml is not created; the thrown FileNotFoundException reaches the
                // outer catch and is reported as SaveIniToXML2.
                if (!WB.FileExists(filePath)) throw new FileNotFoundException(filePath + " kan inte hittas.");

				XmlDocument xmlDoc = new XmlDocument();
				// A load failure is only written to the console; the document then has no Settings
				// elements, so no values are updated.
				try
				{
					xmlDoc.Load(filePath);
				}
				catch(Exception ex)
				{
					Console.WriteLine(ex.Message);
				}

				// Every Settings element in the file is updated, and each recognised child gets
				// its own try/catch so a failing property leaves that node unchanged while the
				// rest are still written.
				XmlNodeList nodes = xmlDoc.GetElementsByTagName("Settings");
				for(int i=0; i<nodes.Count; i++)
					foreach (XmlNode node1 in nodes[i].ChildNodes)
						switch(node1.Name)
						{
							case "ComPort":
							try
							{
								node1.InnerXml = WB.COM.PortName;
							}
							catch(Exception ex)
							{
								Console.WriteLine(ex.Message);
							}
							break;
							case "Baud":
							try
							{
								node1.InnerXml = WB.COM.BaudRate.ToString();
							}
							catch(Exception ex)
							{
								Console.WriteLine(ex.Message);
							}
							break;
							case "Duplex":
							try
							{
								// If Duplex matches neither FULL nor HALF the node keeps its
								// previous text.
								if(WB.COM.Duplex == DuplexMode.DUPLEX_FULL) node1.InnerXml = "FULL";
								if(WB.COM.Duplex == DuplexMode.DUPLEX_HALF) node1.InnerXml = "HALF";
							}
							catch(Exception ex)
							{
								Console.WriteLine(ex.Message);
							}
							break;
							case "Kabel":
							try
							{
								// Only CABLE and BT are written; any other transfer mode leaves
								// the stored text as it was.
								if(WB.COM.Transfer == TransferMode.TRANSFERMODE_CABLE) node1.InnerXml = "CABLE";
								if(WB.COM.Transfer == TransferMode.TRANSFERMODE_BT) node1.InnerXml = "BT";
							}
							catch(Exception ex)
							{
								Console.WriteLine(ex.Message);
							}
							break;
							case "LongTimeout":
							try
							{
								node1.InnerXml = WB.COM.LongTimeout.ToString();
							}
							catch(Exception ex)
							{
								Console.WriteLine(ex.Message);
							}
							break;
							case "Passkey":
							try
							{
								node1.InnerXml = WB.OutPasskey.ToString();
							}
							catch(Exception ex)
							{
								Console.WriteLine(ex.Message);
							}
							break;
							case "KeyLock":
							try
							{
								node1.InnerXml = WB.AnvändTangentlås.ToString();
							}
							catch(Exception ex)
							{
								Console.WriteLine(ex.Message);
							}
							break;
							case "Priority":
							try
							{
								// Only CAN and BT are written; other priorities leave the node
								// unchanged.
								if(WB.COM.Priority == PRIORITY.CAN) node1.InnerXml = "CAN";
								if(WB.COM.Priority == PRIORITY.BT) node1.InnerXml = "BT";
							}
							catch(Exception ex)
							{
								Console.WriteLine(ex.Message);
							}
							break;
							case "StopSendWhenChargerDisconneced":
							try
							{
								node1.InnerXml = WB.COM.StopSendWhenChargerDisconneced.ToString();
							}
							catch(Exception ex)
							{
								Console.WriteLine(ex.Message);
							}
							break;
                        }

				// Saving goes back to the same Ini.xml path; a failure here is reported separately
				// as SaveIniToXML1.
				try
				{
					xmlDoc.Save(filePath);
				}
				catch(Exception ex)
				{
					WB.NotifyAboutError("SaveIniToXML1", ex.Message);
				}
			}
			catch(Exception ex)
			{
				WB.NotifyAboutError("SaveIniToXML2", ex.Message);
			}
		}

    }
}
