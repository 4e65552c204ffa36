/*
 * Loads a project's windows from XML and manages them while they are shown and closed. LoadXML
 * checks the file and parses it, then runs LoadProjectSettings for Name and Startsida, LoadWindows
 * to build each window and its controls, and LoadComponentValues last. Windows are kept in the W
 * array at index number−1, and getWindow is the 1-based accessor the other members go through.
 * ShowWindow brings one window forward after releasing controls and stopping video streams on the
 * others. CloseThisShit saves, closes the WB.Setting and WB.Analys_fonster forms and empties W.
 * Caught exceptions go to the shared WhiteBoard's NotifyAboutError instead of reaching callers.
 */
using System;
using System.Drawing;
using System.Xml;
using JalnoNia;

namespace JalnoNia
{
	public partial class Project 
	{
		/// <summary>
		/// Shared WhiteBoard instance, used for error reporting, file checks, the host form and the
		/// Setting and Analys_fonster forms; CloseThisShit sets it to null, so it has to be the
		/// last call made on a Project.
		/// </summary>
		private WhiteBoard WB;
		private int cStartsida;
		private string c_name;
		private bool cLocked;

		/// <summary>
		/// Window slots, indexed from 0, while window numbers start at 1: window 1 is W[0] and
		/// window 100 is W[99]. Slots stay null until LoadWindows meets a matching WinID.
		/// </summary>
		public Windows[] W = new Windows[100];

		public Project()
		{
			WB = WhiteBoard.GetInstance();
		}
		/// <summary>
		/// pos is a 1-based window number; if getWindow finds no window there, the user gets a
		/// message box and nothing else changes.
		/// </summary>
		public void ShowWindow(int pos)
		{
			try
			{
				if(this.getWindow(pos) != null)
				{
					if(pos >=0 && pos <=100)
					{
						// q is a window number, so 1 to W.Length (100) covers every slot from W[0]
						// to W[99] through getWindow.
						for(int q = 1; q <= this.W.Length; q++)
						{
							if(this.getWindow(q) != null)
							{
								if(q != pos)
								{
									// Every other loaded window releases its controls and stops
									// its video streams before the target is shown, so only the
									// shown window runs streams.
									this.getWindow(q).releaseAllControlOnLeaveWindow();
									this.getWindow(q).stopAllVideoCEStreams();
								}
							}
						}
						// Show, BringToFront and Focus are called in that order, and streams start
						// only after the window has focus.
						this.getWindow(pos).Show();
						this.getWindow(pos).BringToFront();
						WB.New_window = 2;
						this.getWindow(pos).Focus();
						this.getWindow(pos).startAllVideoCEStreams();
					}
				}
				else
					System.Windows.Forms.MessageBox.Show("Error loading window.\nShowWindow(" + pos + ")");
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("Project.ShowWindow", e.Message);
			}

		}

		/// <summary>
		/// Passes the numbers 0 to 99 through getWindow. Number 0 always gives null, so the loop
		/// closes the windows it gets for numbers 1 to 99.
		/// </summary>
		public void CloseAllWindows()
		{
			try
			{
				for(int q = 0; q < 100; q++)
				{
					if(this.getWindow(q) != null)
					{
						this.getWindow(q).Close();
						// Handles pending messages after each Close so that a window finishes
						// closing before the next one is handled.
						System.Windows.Forms.Application.DoEvents();
					}
				}
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("Project.CloseAllWindows", e.Message);
			}
		}
		/// <summary>
		/// Shutdown in three separate try blocks, so a failure in one step is reported and the
		/// later steps still run.
		/// </summary>
		public void CloseThisShit()
		{
			try
			{
				// Saving comes first, while W and WB are still set.
				this.SaveIniToXML();
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("Project.CloseThisShit1", e.Message);
			}
			// Each form is closed, disposed and then set to null on WB, so later null checks on
			// WB.Setting or WB.Analys_fonster treat it as gone.
			try
			{
				if(WB.Setting != null)
				{
					WB.Setting.Close();
					WB.Setting.Dispose();
					WB.Setting = null;
				}
				if(WB.Analys_fonster != null)
				{
					WB.Analys_fonster.Close();
					WB.Analys_fonster.Dispose();
					WB.Analys_fonster = null;
				}
				// Clears the slot references only. The window controls are not closed here.
				for(int q = 0; q < 100; q++)
				{
					W[q] = null;
				}
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("Project.CloseThisShit2", e.Message);
			}
			try
			{
				// After this, any method on this instance that reaches WB throws
				// NullReferenceException, including the error reporting in its catch blocks.
				WB = null;
			}
			catch(Exception e2)
			{
				WB.NotifyAboutError("Project.CloseThisShit3", e2.Message);
			}
		}
		public string Name
		{
			get
			{
				return c_name;
			}
			set
			{
				c_name = value;
			}
		}
		public int Startsida
		{
			get
			{
				return cStartsida;
			}
			set
			{
				cStartsida = value;
			}
		}
		/// <summary>
		/// Converts a 1-based window number to its slot. For example, 1 returns W[0], 100 returns
		/// W[99], and 0, 101 or a negative number return null. An empty slot also returns null.
		/// </summary>
		public Windows getWindow(int pos)
		{
			try
			{
				if(pos >= 1 && pos <= 100)
				{
					if(W[pos-1] != null)
						return W[pos-1];
					else
						return null;
				}
				else
					return null;
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("Project.getWindow", e.Message);
				return null;
			}
		}

		/// <summary>
		/// Parses an XML file and recreates all of its windows.
		/// </summary>
		/// <param name="FileName">The path/file to load.</param>
		public void LoadXML(string FileName)
		{
			try
			{
				// Check if we can load this file.
				if( !WB.FileExists(FileName) ) throw new System.IO.FileNotFoundException(FileName + " kan inte hittas.");

				// Load the XML file.
				XmlDocument doc = new XmlDocument();
				// XmlDocument.Load throws on malformed XML. The outer catch reports that, and so
				// the FileNotFoundException above, without loading anything.
				doc.Load( FileName );

				// Parse the doc if it exists.
				if(doc != null)
				{

					// StopWatch receives the "LoadXML" label and is not used again in this method.
					StopWatch sw = new StopWatch("LoadXML");

					// Load all of the stat.cgv/general data.
					LoadProjectSettings(doc);

					// Load all of the wnd#.cgw data.
					LoadWindows( doc );

					// Load the runtime objects.
					LoadComponentValues();

				}
			}
			catch(Exception ex)
			{
				// None of the three steps runs if the file is missing or cannot be parsed, and the
				// caller gets no exception.
				WB.NotifyAboutError("Project.LoadXML", ex.Message);
			}
		}

		/// <summary>
		/// Parses an XML doc and loads the ProjectName and Startsida settings.
		/// </summary>
		/// <param name="doc">The XML doc.</param>
		public void LoadProjectSettings(XmlDocument doc)
		{
			// Reads the first ProjectName and the first Startsida element anywhere in the
			// document. An element that is missing leaves its current value unchanged.
			try
			{
				// Parse the ProjectName.
				XmlNodeList ProjektName = doc.GetElementsByTagName("ProjectName");
				if(ProjektName.Count > 0) 
					this.Name = ProjektName[0].InnerText;
				
				// Parse the Startsida.
				XmlNodeList StartSida = doc.GetElementsByTagName("Startsida");
				// Convert.ToInt32 throws FormatException for empty or non-numeric text. The catch
				// reports it, and any Name already read is kept.
				if(StartSida.Count > 0)
					this.cStartsida = Convert.ToInt32( StartSida[0].InnerText );
			}
			catch(Exception e)
			{
				WB.NotifyAboutError("Project.LoadProjectSettings", e.Message);
			}
		}
		
		/// <summary>
		/// Parses an XML doc and loads the Window objects.
		/// </summary>
		/// <param name="doc">The XML file/document.</param>
		private void LoadWindows(XmlDocument doc)
		{
			// WindowID is declared outside both loops, so it keeps the last WinID read, across
			// child nodes and across Window nodes. Every property element goes to the window with
			// the latest WinID, so WinID has to come before the other children. A Window node with
			// no WinID writes into the window from the node before it.
			int WindowID = 0;
			try
			{
				// Red, green and blue components for the BackColor case.
				byte X, Y, Z;
				// Get a list of all of the Window nodes.
				XmlNodeList Windows = doc.GetElementsByTagName("Window");
				// Loop through all of the window nodes.
				for(int i = 0; i < Windows.Count; i++)
				{
					// Handles pending UI messages once per Window node, so the host form stays
					// responsive during a long load.
					System.Windows.Forms.Application.DoEvents();
					// Loop through each of the child objects in the current window node.
					foreach(XmlNode element in Windows[i].ChildNodes)
					{
						// Each case has its own try block, so a bad value costs only that one
						// property or control. Child elements not listed here are skipped.
						switch(element.Name)
						{

							case "WinID":
								try
								{
									// If the conversion throws, WindowID keeps its previous value
									// and no new window is created, so the children that follow go
									// to the previously loaded window.
									WindowID = Convert.ToInt32( element.InnerXml );
									if(WindowID >= 1 && WindowID <= 100 + 1)
									{
										// Window numbers start at 1: WinID 5 creates W[4] and adds
										// it to WB.GrundForm.Controls. A repeated WinID puts a new
										// Windows in the slot, and the earlier instance stays in
										// GrundForm.Controls.
										W[WindowID-1] = new Windows();
										WB.GrundForm.Controls.Add( W[WindowID-1] );
									}
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->WinID", e.Message );
								}
								break;

							case "WinName":
								try
								{
									// Like every case below, this one requires that WinID has
									// already created the slot. Otherwise the value is dropped
									// without any message.
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										W[WindowID-1].WinName = element.InnerXml;
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->WinName", e.Message );
								}
								break;
							
							case "BackColor":
								try
								{
									// Expects three child nodes holding red, green and blue in
									// that order, each 0 to 255. A value such as 300 makes
									// Convert.ToByte throw OverflowException, and too few children
									// throw, so the colour is left unchanged and the error is
									// reported.
									X = Convert.ToByte(element.ChildNodes[0].InnerXml);
									Y = Convert.ToByte(element.ChildNodes[1].InnerXml);
									Z = Convert.ToByte(element.ChildNodes[2].InnerXml);
									// Color.FromArgb with three arguments gives an opaque colour.
									// For example, 255, 0, 0 gives opaque red.
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										W[WindowID-1].BackColor = Color.FromArgb(X,Y,Z);
									else
									{
										// WindowID was not valid.
									}
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->BackColor", e.Message );
								}
								break;

							case "usePassword":
								try
								{
									// Only the exact text "-1" turns the flag on. Any other text,
									// including "1" or "true", turns it off. useLarmTimer and
									// AutomaticHide follow the same rule.
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										if(element.InnerXml == "-1") W[WindowID-1].usePassword = true;
											else W[WindowID-1].usePassword = false;
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->usePassword", e.Message );
								}
								break;
							case "Password":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										W[WindowID-1].Password = element.InnerXml;
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->Password", e.Message );
								}
								break;
							
							case "Img":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										W[WindowID-1].Background = element.InnerXml;
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->Img", e.Message );
								}
								break;

							case "Width":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										W[WindowID-1].Width = Convert.ToInt32(element.InnerXml);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->Width", e.Message );
								}
								break;

							case "Height":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										W[WindowID-1].Height = Convert.ToInt32(element.InnerXml);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->Height", e.Message );
								}
								break;
							
							#region Alarm Parameters
							
							case "LarmID":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										W[WindowID-1].LarmID = Convert.ToByte(element.InnerXml);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LarmID", e.Message );
								}
								break;

							case "LarmPort":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										W[WindowID-1].LarmPort = Convert.ToByte(element.InnerXml);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LarmPort", e.Message );
								}
								break;

							case "TriggVal":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
									{
										// Empty text leaves LarmVillkor unchanged. Text that is
										// not empty and matches none of the four names falls back
										// to GREATER_THEN.
										if(element.InnerXml!="")
										{
											if(element.InnerXml == "EQUALS")
												W[WindowID-1].LarmVillkor = ETriggVal.EQUALS;
											else if(element.InnerXml == "GREATER_THEN") 
												W[WindowID-1].LarmVillkor = ETriggVal.GREATER_THEN;
											else if(element.InnerXml == "LESS_THEN")
												W[WindowID-1].LarmVillkor = ETriggVal.LESS_THEN;
											else if(element.InnerXml == "NOT_EQUAL_TO")
												W[WindowID-1].LarmVillkor = ETriggVal.NOT_EQUAL_TO;
											else 
												W[WindowID-1].LarmVillkor = ETriggVal.GREATER_THEN;
										}
									}
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->TriggVal", e.Message );
								}
								break;

							case "LarmValue":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										W[WindowID-1].LarmValue = Convert.ToByte(element.InnerXml);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LarmValue", e.Message );
								}
								break;

							case "LarmSound":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										W[WindowID-1].LarmSound = element.InnerXml;
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LarmSound", e.Message );
								}
								break;

							case "useLarmTimer":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										if(element.InnerXml == "-1") W[WindowID-1].useLarmTimer = true;
											else W[WindowID-1].useLarmTimer = false;
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->useLarmTimer", e.Message );
								}
								break;
                            
							case "LarmIntervall":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
									{
										// Only positive values are applied. "0" or "-5" leaves the
										// current LarmIntervall unchanged, and non-numeric text
										// throws and is reported.
										if(Convert.ToInt32(element.InnerXml) > 0) W[WindowID-1].LarmIntervall = Convert.ToInt32(element.InnerXml);
									}
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LarmIntervall", e.Message );
								}
								break;

							case "LarmFilterTime":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										W[WindowID-1].LarmFiltertid = Convert.ToInt32(element.InnerXml);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LarmFilterTime", e.Message );
								}
								break;

							case "LarmPriority":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										W[WindowID-1].LarmPrioritet = Convert.ToByte(element.InnerXml);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LarmPriority", e.Message );
								}
								break;

							#endregion
												
							#region Window AutomaticHide + AutomaticHideTime

							case "AutomaticHide":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										if(element.InnerXml == "-1") W[WindowID-1].AutomaticHide = true;
											else W[WindowID-1].AutomaticHide = false;
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->AutomaticHide", e.Message );
								}
								break;


							case "AutomaticHideTime":
								try
								{
									// Parsed as a 16-bit integer, so values outside −32768 to
									// 32767, such as "40000", throw OverflowException, and
									// HideTimeInSec keeps its current value.
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										W[WindowID-1].HideTimeInSec = Convert.ToInt16(element.InnerXml);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->AutomaticHideTime", e.Message );
								}
								break;

							#endregion

							#region Window Controls

							// Each control element below is passed whole to its loader, together
							// with the 1-based WindowID and not the array index.
							case "Btn":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										this.LoadBtns(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->Btn", e.Message );
								}
								break;

							case "SetTime":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1  && W[WindowID-1] != null) 
										this.LoadSetTime(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->SetTime", e.Message );
								}
								break;

							case "BacklightBtn":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										this.LoadBacklightButtons(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->BacklightButtons", e.Message );
								}
								break;

							case "ValueText":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadValueText(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->ValueText", e.Message );
								}
								break;

							case "ValueTextImage":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadValueTextImage(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->ValueTextImage", e.Message );
								}
								break;

							case "ValueTextTimeMode":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadValueTextTimeMode(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->ValueTextTimeMode", e.Message );
								}
								break;

							case "RemoteValueText":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadRemoteValueTextImage(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->RemoteValueText", e.Message );
								}
								break;

							case "ValueCountReset":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadValueCountReset(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->ValueCountReset", e.Message );
								}
								break;

							case "ValueTextTime":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										this.LoadValueTextTime(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->ValueTextTime", e.Message );
								}
								break;

							case "ValueTextTimePortReset":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										this.LoadValueTextTimePortReset(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->ValueTextTimePortReset", e.Message );
								}
								break;

							case "JoyStick":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										LoadJoyStick(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->Joystick", e.Message );
								}
								break;

							case "Label":
								try
								{
                                    if (WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID - 1] != null)
                                        LoadText(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->Label", e.Message ); 
								}
								break;

							case "ChamberText":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										LoadChamberText(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->ChamberText", e.Message ); 
								}
								break;

							case "Gauge":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										LoadGauge(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->Gauge", e.Message ); 
								}
								break;

							case "MessageBox":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										LoadMessageBox(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->MessageBox", e.Message ); 
								}
								break;
                            
							case "ComboBox":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										LoadComboBox(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->ComboBox", e.Message ); 
								}
								break;

							case "Chamber":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										this.LoadChamber(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->Chamber", e.Message ); 
								}
								break;

							case "IntervalLog":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										this.LoadIntervalLogg(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->IntervalLog", e.Message ); 
								}
								break;

							case "ValueLabel":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										this.LoadValueLabel(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->ValueLabel", e.Message ); 
								}
								break;

							case "BarGraph":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										this.LoadBarGraph(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->BarGraph", e.Message ); 
								}
								break;

							case "CircularCounter":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										this.LoadCircularCounter(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->CircularCounter", e.Message ); 
								}
								break;

							case "Regulator":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										LoadRegulator(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->Regulator", e.Message ); 
								}
								break;

							case "ValueTextSettings":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadValueTextSettings(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LoadValueTextSettings", e.Message);
								}
								break;

							case "ValdatorAutoSettings":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadValdatorAutomatikSettings(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LoadValdatorAutomatikSettings", e.Message);
								}
								break;

							case "EvnetorSettings":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadEvnetorSettings(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LoadEvnetorSettings", e.Message);
								}
								break;
                            
							#endregion

							#region Victron Cas
								
							case "VictronComPort":
								try
								{
									// Unlike the other cases, this one runs without the WindowID
									// or slot check, so the loader is called even before any WinID
									// and gets WindowID 0.
									this.LoadVictronComPort(element, WindowID);
								}
								catch (Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LoadVictron", e.Message);
								}
								break;
								
							case "VictronLed":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadVictronLeds(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LoadVictronLeds", e.Message);
								}
								break;
							case "VictronButton":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadVictronButtons(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LoadVictronButton", e.Message);
								}
								break;
							case "VictronValueText":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadVictronValueTextImage(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LoadVictronValueTextImg", e.Message);
								}
								break;
							case "VictronValueLabel":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null)
										this.LoadVictronValueLabel(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LoadVictronValueLabel", e.Message);
								}
								break;
							#endregion


							#region Videoobjekt

							// VideoPanel and VideoPanelCE are handed to separate loaders, and the
							// CE version is the one whose streams ShowWindow starts and stops.
							case "VideoPanel":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										this.LoadVideoPanel(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.VideoPanel", e.Message ); 
								}
								break;

							case "VideoPanelCE":
								try
								{
									if(WindowID >= 1 && WindowID <= 100 + 1 && W[WindowID-1] != null) 
										this.LoadVideoCE(element, WindowID);
								}
								catch(Exception e)
								{
									WB.NotifyAboutError( "Project.LoadWindows->LoadVideoCE", e.Message); 
								}
								break;

							#endregion
							

						}
					}
				}
			}
			catch(Exception e)
			{
				// Reached only by exceptions thrown outside the per-case try blocks. Such an
				// exception ends the loop, so the Window nodes after it are not loaded, while
				// windows already built stay in W.
				WB.NotifyAboutError("Project.Windows", e.Message);
			}
		}		
	}
}
