/*
 * Builds the project's windows and their controls from an XML document. LoadWindow walks each
 * Window element child by child. A WinID child creates a Windows control in the W slot at WinID -
 * 1 and adds it to WB.GrundForm. Later property children are applied to that slot, and control
 * elements are handed to per-type loaders along with WinID. LoadBtns, LoadSetTime and
 * LoadBacklightButtons share a two-pass pattern: the first pass reads the number child and
 * registers a new control when it is 1 to 32, and the second fills in its properties. Every catch
 * reports through WB.NotifyAboutError and loading carries on.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;


namespace JalnoNia
{
    public partial class Project
    {
        /// <summary>
        /// Reads every Window element of doc in document order and handles each child as it comes.
        /// Property children apply to the window whose WinID was read most recently, so a WinID
        /// child must come before the children it governs within its Window element.
        /// </summary>
        private void LoadWindow(int win, XmlDocument doc)
        {
            // WinID is declared outside both loops, so it keeps its value from one Window element
            // to the next. Until the first WinID child is read it stays 0, and every guarded case
            // below is skipped.
            int WinID = 0;
            try
            {
                byte R, G, B;
                // GetElementsByTagName matches Window elements at any depth, not only directly
                // under the root, and returns them in document order.
                XmlNodeList Windows = doc.GetElementsByTagName("Window");
                for (int i = 0; i < Windows.Count; i++)
                {
                    // Each child is dispatched by element name. Names not listed in the switch,
                    // including comment and text nodes whose Name is #comment or #text, pass
                    // through without effect.
                    foreach (XmlNode N in Windows[i].ChildNodes)
                    {
                        switch (N.Name)
                        {
                            case "WinID":
                                // Each case has its own try, so one bad value is reported with a
                                // tag naming the field and the remaining children are still read.
                                try
                                {
                                    // On non-numeric text Convert.ToInt32 throws before the
                                    // assignment, so WinID keeps its earlier value and later
                                    // children go to the previous window.
                                    WinID = Convert.ToInt32(N.InnerXml);
                                    // WinID 1 to 101 maps to index 0 to 100; for example, WinID 5
                                    // fills W[4]. A value outside that range is still stored in
                                    // WinID but creates nothing, so the guards below skip every
                                    // child until another WinID arrives.
                                    if (WinID >= 1 && WinID <= 101)
                                    {
                                        // A repeated WinID puts a fresh Windows instance in the
                                        // slot, and the children that follow configure that new
                                        // instance.
                                        W[WinID - 1] = new Windows();
                                        WB.GrundForm.Controls.Add(W[WinID - 1]);
                                    }
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->WinID", err.Message); }
                                break;
                            case "BackColor":
                                // A value outside 0 to 255, or a BackColor with fewer than three
                                // children, is reported here and loading continues.
                                try
                                {
                                    // The three channels are read by position, not by child name:
                                    // child 0 is red, child 1 green and child 2 blue. For example,
                                    // children 0, 128 and 255 give Color.FromArgb(0, 128, 255),
                                    // which is fully opaque.
                                    R = Convert.ToByte(N.ChildNodes[0].InnerXml);
                                    G = Convert.ToByte(N.ChildNodes[1].InnerXml);
                                    B = Convert.ToByte(N.ChildNodes[2].InnerXml);
                                    // This guard, repeated in every case below except
                                    // VictronComPort, needs a slot created by a WinID child.
                                    // Without one the value is dropped silently, with no error
                                    // report.
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].BackColor = Color.FromArgb((int)R, (int)G, (int)B);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->BackColor", err.Message); }
                                break;
                            // InnerXml returns the escaped markup, so an ampersand written in the
                            // file arrives in WinName, Password and the other text fields as
                            // &amp;.
                            case "WinName":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].WinName = N.InnerXml;
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->WinName", err.Message); }
                                break;
                            case "usePassword":
                                try
                                {
                                    // Only the exact text -1 turns the flag on. Any other text,
                                    // including 1, true or an empty element, turns it off.
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        if (N.InnerXml == "-1")
                                            W[WinID - 1].usePassword = true;
                                        else
                                            W[WinID - 1].usePassword = false;
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->usePassword", err.Message); }
                                break;
                            case "Password":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].Password = N.InnerXml;
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->Password", err.Message); }
                                break;
                            case "Img":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].Background = N.InnerXml;
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->Img", err.Message); }
                                break;
                            case "Width":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].Width = Convert.ToInt32(N.InnerXml);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->Width", err.Message); }
                                break;
                            case "Height":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].Height = Convert.ToInt32(N.InnerXml);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->Height", err.Message); }
                                break;
                            // Convert.ToByte limits LarmID, LarmPort, LarmValue and LarmPriority
                            // to 0 to 255. For example, 300 throws OverflowException, which is
                            // reported and leaves the earlier value in place.
                            case "LarmID":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].LarmID = Convert.ToByte(N.InnerXml);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->LarmID", err.Message); }
                                break;
                            case "LarmPort":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].LarmPort = Convert.ToByte(N.InnerXml);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->LarmPort", err.Message); }
                                break;
                            case "TriggVal":
                                try
                                {
                                    // Empty text leaves LarmVillkor unchanged. Any other
                                    // unrecognized text, such as lowercase equals, falls back to
                                    // GREATER_THEN.
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null && N.InnerXml != "")
                                        if (N.InnerXml == "EQUALS")
                                            W[WinID - 1].LarmVillkor = ETriggVal.EQUALS;
                                        else
                                            if (N.InnerXml == "GREATER_THEN")
                                                W[WinID - 1].LarmVillkor = ETriggVal.GREATER_THEN;
                                            else
                                                if (N.InnerXml == "LESS_THEN")
                                                    W[WinID - 1].LarmVillkor = ETriggVal.LESS_THEN;
                                                else
                                                    if (N.InnerXml == "NOT_EQUAL_TO")
                                                        W[WinID - 1].LarmVillkor = ETriggVal.NOT_EQUAL_TO;
                                                    else
                                                        W[WinID - 1].LarmVillkor = ETriggVal.GREATER_THEN;
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->TriggVal", err.Message); }
                                break;
                            case "LarmValue":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].LarmValue = Convert.ToByte(N.InnerXml);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->LarmValue", err.Message); }
                                break;
                            case "LarmSound":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].LarmSound = N.InnerXml;
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->LarmSound", err.Message); }
                                break;
                            case "useLarmTimer":
                                try
                                {
                                    // Same -1 rule as usePassword: only the exact text -1 means
                                    // true.
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        if (N.InnerXml == "-1")
                                            W[WinID - 1].useLarmTimer = true;
                                        else
                                            W[WinID - 1].useLarmTimer = false;
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->useLarmTimer", err.Message); }
                                break;
                            case "LarmIntervall":
                                try
                                {
                                    // Only a positive value is applied, so 0 or a negative number
                                    // leaves the earlier interval. Non-numeric text throws inside
                                    // the guard itself and is reported.
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null && Convert.ToInt32(N.InnerXml) > 0)
                                        W[WinID - 1].LarmIntervall = Convert.ToInt32(N.InnerXml);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->LarmIntervall", err.Message); }
                                break;
                            case "LarmFilterTime":
                                try
                                {
                                    // Same positive-only rule as LarmIntervall, with the result
                                    // stored in LarmFiltertid.
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null && Convert.ToInt32(N.InnerXml) > 0)
                                        W[WinID - 1].LarmFiltertid = Convert.ToInt32(N.InnerXml);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindows->LarmFilterTime", err.Message); }
                                break;
                            case "LarmPriority":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].LarmPrioritet = Convert.ToByte(N.InnerXml);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->LarmPriority", err.Message); }
                                break;
                            case "AutomaticHide":
                                try
                                {
                                    // Same -1 rule: only -1 sets AutomaticHide, and anything else
                                    // clears it.
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        if (N.InnerXml == "-1")
                                            W[WinID - 1].AutomaticHide = true;
                                        else
                                            W[WinID - 1].AutomaticHide = false;
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindows->AutomaticHide", err.Message); }
                                break;
                            case "AutomaticHideTime":
                                try
                                {
                                    // Convert.ToInt16 limits HideTimeInSec to -32768 to 32767. A
                                    // value such as 40000 throws and is reported.
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        W[WinID - 1].HideTimeInSec = Convert.ToInt16(N.InnerXml);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindows->AutomaticHideTime", err.Message); }
                                break;
                            // From here on, each case passes the whole child element and WinID to
                            // a loader for one control type. Because of the guard, control
                            // elements that come before their window's WinID child are dropped,
                            // and any exception that escapes a loader is reported with this case's
                            // tag.
                            case "Btn":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadBtns(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->Btn", err.Message); }
                                break;
                            case "SetTime":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadSetTime(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->SetTime", err.Message); }
                                break;
                            case "BacklightBtn":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadBacklightButtons(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->BacklightButtons", err.Message); }
                                break;
                            case "ValueText":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadValueText(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->ValueText", err.Message); }
                                break;
                            case "ValueTextImage":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadValueTextImage(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->ValueTextImage", err.Message); }
                                break;
                            case "ValueTextTimeMode":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadValueTextTimeMode(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->ValueTextTimeMode", err.Message); }
                                break;
                            // The RemoteValueText element is routed to LoadRemoteValueTextImage.
                            case "RemoteValueText":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadRemoteValueTextImage(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->RemoteValueText", err.Message); }
                                break;
                            case "ValueCountReset":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadValueCountReset(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->ValueCountReset", err.Message); }
                                break;
                            case "ValueTextTime":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadValueTextTime(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->ValueTextTime", err.Message); }
                                break;
                            case "ValueTextTimePortReset":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadValueTextTimePortReset(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindows->ValueTextTimePortReset", err.Message); }
                                break;
                            case "JoyStick":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadJoyStick(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->Joystick", err.Message); }
                                break;
                            case "Label":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadText(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->Label", err.Message); }
                                break;
                            case "ChamberText":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadChamberText(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->ChamberText", err.Message); }
                                break;
                            case "Gauge":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadGauge(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->Gauge", err.Message); }
                                break;
                            case "MessageBox":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadMessageBox(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->MessageBox", err.Message); }
                                break;
                            case "ComboBox":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadComboBox(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->ComboBox", err.Message); }
                                break;
                            case "Chamber":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadChamber(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->Chamber", err.Message); }
                                break;
                            case "IntervalLog":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadIntervalLogg(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->IntervalLog", err.Message); }
                                break;
                            case "ValueLabel":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadValueLabel(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->ValueLabel", err.Message); }
                                break;
                            case "BarGraph":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadBarGraph(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->BarGraph", err.Message); }
                                break;
                            case "CircularCounter":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadCircularCounter(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->CircularCounter", err.Message); }
                                break;
                            case "Regulator":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadRegulator(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindow->Regulator", err.Message); }
                                break;
                            case "ValueTextSettings":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadValueTextSettings(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindows->LoadValueTextSettings", err.Message); }
                                break;
                            case "ValdatorAutoSettings":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadValdatorAutomatikSettings(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindows->LoadValdatorAutomatikSettings", err.Message); }
                                break;
                            // The element name is matched with exactly this spelling,
                            // EvnetorSettings, so the project file must use the same spelling.
                            case "EvnetorSettings":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadEvnetorSettings(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindows->LoadEvnetorSettings", err.Message); }
                                break;

                            case "VictronComPort":
                                try
                                {
                                    // This case has no WinID guard, so LoadVictronComPort is
                                    // called even when WinID is 0, outside 1 to 101, or points at
                                    // an empty slot.
                                    LoadVictronComPort(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindows->LoadVictron", err.Message); }
                                break;
                           case "VictronLed":
                                try
                                {
                                    // The Victron control elements below use the usual guard and
                                    // are skipped when no window slot exists.
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadVictronLeds(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindows->LoadVictronLeds", err.Message); }
                                break;
                           case "VictronButton":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadVictronButtons(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindows->LoadVictronButton", err.Message); }
                                break;
                           case "VictronValueText":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadVictronValueTextImage(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.LoadWindows->LoadVictronValueTextImg", err.Message); }
                                break;
                           case "VideoPanel":
                                try
                                {
                                    if (WinID >= 1 && WinID <= 101 && W[WinID - 1] != null)
                                        LoadVideoPanel(N, WinID);
                                }
                                catch (Exception err) { WB.NotifyAboutError("Project.VideoPanel", err.Message); }
                                break;
                        }
                    }
                }
            }
            catch (Exception err) { WB.NotifyAboutError("Project.Window", err.Message); }
        }
        /// <summary>
        /// Builds one button from a Btn element in two passes. The first pass finds the number, so
        /// the second can fill in properties whatever order the children are in. One try covers the
        /// whole method, so the first bad value stops reading this button's remaining children. The
        /// button stays registered with the properties set so far, and LoadWindow moves on to its
        /// next child.
        /// </summary>
        private void LoadBtns(XmlNode node, int WinID)
        {
            // BtnNr 0 and a null BTN together mean that no BtnNr child has been found yet.
            int BtnNr = 0; Buttons BTN = null;
            try
            {
                // Repeats the range check and also requires getWindow(WinID) to return a window,
                // so this method does not depend on the caller's guard.
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "BtnNr":
                                // Each BtnNr child creates a new Buttons. If there are several
                                // BtnNr children, the earlier buttons are registered and only the
                                // last one receives properties. Non-numeric text throws here and
                                // ends the method.
                                BtnNr = Convert.ToInt32(n.InnerXml);
                                BTN = new Buttons();
                                // Numbers 1 to 32 are registered through addBtn. A number above 32
                                // still passes the check at the second pass, so that button is
                                // configured but never added, while 0 or a negative number reads
                                // no properties.
                                if (BtnNr >= 1 && BtnNr <= 32) getWindow(WinID).addBtn(BtnNr, BTN);
                                break;
                        }
                    }
                    // Without a positive BtnNr no properties are read at all.
                    if (BtnNr > 0 && BTN != null)
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "BtnName":
                                    BTN.Name = n.InnerXml;
                                    break;
                                case "Type":
                                    // The type texts are tested one after another rather than with
                                    // else-if, but they are distinct, so at most one matches. An
                                    // unrecognized text leaves ButtonType unchanged.
                                    if (n.InnerXml == "B_CLICK")
                                        BTN.ButtonType = BtnType.B_CLICK;
                                    if (n.InnerXml == "B_FEEDBACK")
                                    {
                                        BTN.ButtonType = BtnType.B_FEEDBACK;
                                        // Feedback and LED buttons also read trigger conditions.
                                        // The whole Btn node is passed, not this Type node, so
                                        // Statement elements anywhere among the button's children
                                        // are used, whether they come before or after Type.
                                        LoadLEDTriggConditions(node, BTN);
                                    }
                                    if (n.InnerXml == "B_LINK")
                                        BTN.ButtonType = BtnType.B_LINK;
                                    if (n.InnerXml == "B_PDF")
                                        BTN.ButtonType = BtnType.B_PDF;
                                    if (n.InnerXml == "B_LED")
                                    {
                                        BTN.ButtonType = BtnType.B_LED;
                                        LoadLEDTriggConditions(node, BTN);
                                    }
                                    if (n.InnerXml == "B_SETTINGS")
                                        BTN.ButtonType = BtnType.B_SETTINGS;
                                    if (n.InnerXml == "B_ANALYSE")
                                        BTN.ButtonType = BtnType.B_ANALYSE;
                                    if (n.InnerXml == "B_EXIT")
                                        BTN.ButtonType = BtnType.B_EXIT;
                                    if (n.InnerXml == "B_BACK")
                                        BTN.ButtonType = BtnType.B_BACK;
                                    break;
                                case "Img":
                                    // Empty text is ignored for Img, Img2, PDFPath, Sound and
                                    // NotificationSound, so the value the new Buttons already
                                    // holds is kept.
                                    if (n.InnerXml != "")
                                        BTN.Img = n.InnerXml;
                                    break;
                                case "Img2":
                                    if (n.InnerXml != "")
                                        BTN.Img2 = n.InnerXml;
                                    break;
                                case "PDFPath":
                                    if (n.InnerXml != "")
                                        BTN.PDFPath = n.InnerXml;
                                    break;
                                case "Sound":
                                    if (n.InnerXml != "")
                                        BTN.SoundFile = n.InnerXml;
                                    break;
                                case "NotificationSound":
                                    if (n.InnerXml != "")
                                        BTN.NotificationSound = n.InnerXml;
                                    break;
                                case "LoopNotification":
                                    // Only -1 turns LoopNotification on; any other text turns it
                                    // off.
                                    if (n.InnerXml == "-1")
                                        BTN.LoopNotification = true;
                                    else
                                        BTN.LoopNotification = false;
                                    break;
                                case "LoopNotificationInterval":
                                    // Empty text is skipped. Otherwise the Int16 range applies, so
                                    // for example 40000 throws and ends this button's loading.
                                    if (n.InnerXml != "")
                                        BTN.LoopNotificationInterval = Convert.ToInt16(n.InnerXml);
                                    break;
                                case "Group":
                                    // The names Ingen and Grupp1 to Grupp20 map one-to-one to
                                    // GroupType. Any other text, including an empty one, becomes
                                    // Ingen.
                                    switch (n.InnerXml)
                                    {
                                        case "Ingen": BTN.Group = GroupType.Ingen; break;
                                        case "Grupp1": BTN.Group = GroupType.Grupp1; break;
                                        case "Grupp2": BTN.Group = GroupType.Grupp2; break;
                                        case "Grupp3": BTN.Group = GroupType.Grupp3; break;
                                        case "Grupp4": BTN.Group = GroupType.Grupp4; break;
                                        case "Grupp5": BTN.Group = GroupType.Grupp5; break;
                                        case "Grupp6": BTN.Group = GroupType.Grupp6; break;
                                        case "Grupp7": BTN.Group = GroupType.Grupp7; break;
                                        case "Grupp8": BTN.Group = GroupType.Grupp8; break;
                                        case "Grupp9": BTN.Group = GroupType.Grupp9; break;
                                        case "Grupp10": BTN.Group = GroupType.Grupp10; break;
                                        case "Grupp11": BTN.Group = GroupType.Grupp11; break;
                                        case "Grupp12": BTN.Group = GroupType.Grupp12; break;
                                        case "Grupp13": BTN.Group = GroupType.Grupp13; break;
                                        case "Grupp14": BTN.Group = GroupType.Grupp14; break;
                                        case "Grupp15": BTN.Group = GroupType.Grupp15; break;
                                        case "Grupp16": BTN.Group = GroupType.Grupp16; break;
                                        case "Grupp17": BTN.Group = GroupType.Grupp17; break;
                                        case "Grupp18": BTN.Group = GroupType.Grupp18; break;
                                        case "Grupp19": BTN.Group = GroupType.Grupp19; break;
                                        case "Grupp20": BTN.Group = GroupType.Grupp20; break;
                                        default: BTN.Group = GroupType.Ingen; break;
                                    }
                                    break;
                                case "Default_on":
                                    // A value of -1 runs MouseDownFunction(1) and then
                                    // MouseUpFunction on the button while it is being loaded.
                                    // Properties whose children come after Default_on are not yet
                                    // set when these calls run. Any other number does nothing,
                                    // while empty or non-numeric text throws and ends this
                                    // button's loading.
                                    if (Convert.ToInt16(n.InnerXml) == -1)
                                    {
                                        BTN.MouseDownFunction(1);
                                        BTN.MouseUpFunction();
                                    }
                                    break;
                                case "Text":
                                    // InnerXml gives the escaped form, so an ampersand in the file
                                    // reaches this conversion as &amp; rather than as a single
                                    // character.
                                    BTN.Text = WB.StringCompensate_SingelANDToDoubleAND(n.InnerXml);
                                    break;
                                case "Link":
                                    // Link, NedtrycktID, NedtrycktPort, NedtrycktValue, IndataID,
                                    // IndataPort and TriggValue are all read as bytes. Text
                                    // outside 0 to 255, or an empty element, throws and ends this
                                    // button's loading.
                                    BTN.Link = Convert.ToByte(n.InnerXml);
                                    break;
                                case "VisaText":
                                    if (n.InnerXml == "-1")
                                        BTN.VisaText = true;
                                    else
                                        BTN.VisaText = false;
                                    break;
                                case "NedtrycktID":
                                    BTN.NedtrycktID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "NedtrycktPort":
                                    BTN.NedtrycktPort = Convert.ToByte(n.InnerXml);
                                    break;
                                case "NedtrycktValue":
                                    BTN.NedtrycktValue = Convert.ToByte(n.InnerXml);
                                    break;
                                case "IndataID":
                                    BTN.IndataID = Convert.ToByte(n.InnerXml);
                                    break;
                                case "IndataPort":
                                    BTN.IndataPort = Convert.ToByte(n.InnerXml);
                                    break;
                                case "TriggVal":
                                    // Same mapping as the window's TriggVal: empty text keeps the
                                    // current value, and unrecognized text gives GREATER_THEN.
                                    if (n.InnerXml != "")
                                        if (n.InnerXml == "EQUALS")
                                            BTN.TriggVal = ETriggVal.EQUALS;
                                        else
                                            if (n.InnerXml == "GREATER_THEN")
                                                BTN.TriggVal = ETriggVal.GREATER_THEN;
                                            else
                                                if (n.InnerXml == "LESS_THEN")
                                                    BTN.TriggVal = ETriggVal.LESS_THEN;
                                                else
                                                    if (n.InnerXml == "NOT_EQUAL_TO")
                                                        BTN.TriggVal = ETriggVal.NOT_EQUAL_TO;
                                                    else
                                                        BTN.TriggVal = ETriggVal.GREATER_THEN;
                                    break;
                                case "TriggValue":
                                    BTN.TriggValue = Convert.ToByte(n.InnerXml);
                                    break;
                                case "X":
                                    // X and Y become the control's Left and Top, and Width and
                                    // Height are applied directly. All four must parse as Int32,
                                    // or the remaining children are not read.
                                    BTN.Left = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Y":
                                    BTN.Top = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Width":
                                    BTN.Width = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Height":
                                    BTN.Height = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "ExitTimerInterval":
                                    BTN.ExitTimerInterval = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "FilterTimeMS":
                                    BTN.TriggFilterTidMS = Convert.ToInt32(n.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                WB.NotifyAboutError("Project.LoadBtns", err.Message);
            }
        }
        /// <summary>
        /// Applies the same two-pass pattern as LoadBtns to one SetTime element. STNr values of 1
        /// to 32 are registered through addSetTime, and then name, position, size, font and the
        /// seconds flag are applied. One try covers the method, so a bad value stops reading the
        /// remaining children.
        /// </summary>
        private void LoadSetTime(XmlNode node, int WinID)
        {
            int STNr = 0; SetTime SETT = null;
            try
            {
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "STNr":
                                // Each STNr child creates a new SetTime, and only the last one
                                // created receives the properties.
                                STNr = Convert.ToInt32(n.InnerXml);
                                SETT = new SetTime();
                                // An STNr above 32 still passes the second-pass check, so that
                                // SetTime is configured but not registered with the window.
                                if (STNr >= 1 && STNr <= 32) getWindow(WinID).addSetTime(STNr, SETT);
                                break;
                        }
                    }
                    if (STNr > 0 && SETT != null)
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "Name":
                                    SETT.Name = n.InnerXml;
                                    break;
                                case "X":
                                    SETT.Left = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Y":
                                    SETT.Top = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Width":
                                    SETT.Width = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Height":
                                    SETT.Height = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "FontSize":
                                    // The size is scaled by WB.ScaleFactor; for example, 12 with a
                                    // factor of 1.5 gives an 18-point regular generic sans-serif
                                    // font. Convert.ToDecimal follows the current culture, so the
                                    // decimal separator in the file must match it. A later
                                    // FontSize child replaces the earlier Font.
                                    SETT.FontSettings = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(n.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                    break;
                                case "VisaSekunder":
                                    // Only the exact text Yes turns VisaSekunder on, unlike the -1
                                    // convention used by the button and window flags.
                                    if (n.InnerXml == "Yes")
                                        SETT.VisaSekunder = true;
                                    else
                                        SETT.VisaSekunder = false;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                WB.NotifyAboutError("Project.LoadSetTime", err.Message);
            }
        }
        /// <summary>
        /// Applies the same two-pass pattern to a BacklightBtn element, registering numbers 1 to 32
        /// through addBacklightBtn. One try covers the method, so the first bad value ends this
        /// button's loading after it has been registered.
        /// </summary>
        private void LoadBacklightButtons(XmlNode node, int WinID)
        {
            int BacklightBtnNr = 0; CBacklightButton Btn = null;
            try
            {
                if (WinID >= 1 && WinID <= 101 && getWindow(WinID) != null)
                {
                    foreach (XmlNode n in node.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "BacklightBtnNr":
                                BacklightBtnNr = Convert.ToInt32(n.InnerXml);
                                Btn = new CBacklightButton();
                                // As with the other loaders, a number above 32 still gets its
                                // properties read at the second pass but is never added to the
                                // window.
                                if (BacklightBtnNr >= 1 && BacklightBtnNr <= 32) getWindow(WinID).addBacklightBtn(BacklightBtnNr, Btn);
                                break;
                        }
                    }
                    if (BacklightBtnNr > 0 && Btn != null)
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            switch (n.Name)
                            {
                                case "BtnName":
                                    Btn.Name = n.InnerXml;
                                    break;
                                case "Img":
                                    // Empty Img or Sound text is ignored, so the button keeps its
                                    // existing value.
                                    if (n.InnerXml != "")
                                        Btn.Img = n.InnerXml;
                                    break;
                                case "Sound":
                                    if (n.InnerXml != "")
                                        Btn.SoundFile = n.InnerXml;
                                    break;
                                case "BacklightPercent":
                                    // BacklightPercent is read as a byte. Values above 255 throw
                                    // and stop this button's loading, while 101 to 255 are passed
                                    // on unchanged from here.
                                    Btn.BacklightPercent = Convert.ToByte(n.InnerXml);
                                    break;
                                case "X":
                                    Btn.Left = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Y":
                                    Btn.Top = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Width":
                                    Btn.Width = Convert.ToInt32(n.InnerXml);
                                    break;
                                case "Height":
                                    Btn.Height = Convert.ToInt32(n.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                WB.NotifyAboutError("Project.LoadBacklightButtons", err.Message);
            }
        }
        /// <summary>
        /// Appends one TVillkor to Btn.Villkor for each Statement child of node, in document order.
        /// Nothing is cleared first, so a second call for the same button, for example from two
        /// Type children, adds the conditions again. A failure inside a Statement drops that
        /// statement and every later one, and this method returns normally so that LoadBtns can
        /// continue.
        /// </summary>
        private void LoadLEDTriggConditions(XmlNode node, Buttons Btn)
        {
            try
            {
                foreach (XmlNode n in node.ChildNodes)
                {
                    switch (n.Name)
                    {
                        case "Statement":
                            // A fresh TVillkor is created for each Statement. Fields whose child
                            // element is missing keep whatever values TVillkor starts with.
                            TVillkor villkor = new TVillkor();
                            foreach (XmlNode Con in n.ChildNodes)
                            {
                                switch (Con.Name)
                                {
                                    case "Condition":
                                        // Only the exact text OR gives E_ELLER. Anything else,
                                        // including empty text, gives E_OCH.
                                        if (Con.InnerXml == "OR")
                                            villkor.Villkor = EVillkor.E_ELLER;
                                        else
                                            villkor.Villkor = EVillkor.E_OCH;
                                        break;
                                    case "ID":
                                        // An empty ID or Port is skipped and the field is left as
                                        // it was. Other text must fit a byte, or the statement is
                                        // dropped.
                                        if (Con.InnerXml != "")
                                            villkor.ID = Convert.ToByte(Con.InnerXml);
                                        break;
                                    case "Port":
                                        if (Con.InnerXml != "")
                                            villkor.Port = Convert.ToByte(Con.InnerXml);
                                        break;
                                    case "Operand":
                                        // Unrecognized operand text falls back to EQUALS here,
                                        // whereas the TriggVal fields in LoadWindow and LoadBtns
                                        // fall back to GREATER_THEN.
                                        if (Con.InnerXml == "EQUALS")
                                            villkor.Operand = ETriggVal.EQUALS;
                                        else
                                            if (Con.InnerXml == "GREATER_THEN")
                                                villkor.Operand = ETriggVal.GREATER_THEN;
                                            else
                                                if (Con.InnerXml == "LESS_THEN")
                                                    villkor.Operand = ETriggVal.LESS_THEN;
                                                else
                                                    if (Con.InnerXml == "NOT_EQUAL_TO")
                                                        villkor.Operand = ETriggVal.NOT_EQUAL_TO;
                                                    else
                                                        villkor.Operand = ETriggVal.EQUALS;
                                        break;
                                    case "Value":
                                        // Value has no empty-text check, so an empty Value throws
                                        // and drops this statement along with the ones after it.
                                        villkor.Value = Convert.ToByte(Con.InnerXml);
                                        break;
                                }
                            }
                            // The statement is added only after all of its children have been
                            // parsed without error.
                            Btn.Villkor.Add(villkor);
                            break;
                    }
                }
            }
            catch (Exception err)
            {
                WB.NotifyAboutError("Project.LoadLEDTriggConditions", err.Message);
            }
        }
    }
}
