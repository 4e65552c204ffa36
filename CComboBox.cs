/*
 * Drop-down for choosing a product for one chamber type, which publishes the choice through the
 * shared WhiteBoard singleton. Product names and codes are loaded slot by slot through setMessage
 * and setCode. Each is kept both by slot and as a gap-free list, and the name list fills Items.
 * When the user changes the selection, the box records the chosen code as the chamber's product
 * and sends the slot number on its output ID and port. It then re-runs the handler on every box of
 * the same chamber and maker type in windows 1 to 100, slots 1 to 32, so they all show that
 * product.
 */
using System;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CComboBox : ComboBox
    {
        /// <summary>
        /// Output address: SetDataToSend receives this ID and port together with a value, either
        /// the selected slot or zero.
        /// </summary>
        private byte cUtdataID;
        private byte cUtdataPort;
        private MakerType cMakerType;
        private ChamberType cChamberType;

        private WhiteBoard WB;

        /// <summary>
        /// Gap-free list of the non-empty names passed to setMessage, in call order; Items is
        /// rebuilt from it.
        /// </summary>
        public string[] messageText = new string[256];
        /// <summary>
        /// Next free entry in messageText; setMessage(0, …) resets it, and it stops advancing after
        /// 256 entries.
        /// </summary>
        private int messageText_index;
        /// <summary>
        /// Gap-free list of the non-empty codes from setCode; when focus moves, other boxes' copies
        /// are searched through getCode.
        /// </summary>
        public string[] code = new string[256];
        /// <summary>
        /// Codes by slot position, so cCode_In[n] pairs with cProduct_In[n].
        /// </summary>
        private string[] cCode_In = new string[256];
        private int code_index;
        /// <summary>
        /// Names by slot position, empty strings included; the shown Text is mapped back to its
        /// slot here.
        /// </summary>
        private string[] cProduct_In = new string[256];
        /// <summary>
        /// Slot number of the last matched selection; it is the value sent on the output by
        /// GotFocus and Mark.
        /// </summary>
        private byte Value;

        public CComboBox()
        {
            InitializeComponent();

            // Every box uses the same WhiteBoard, so the chosen products and output data it holds
            // are common to all of them.
            WB = WhiteBoard.GetInstance();

            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
            WB.COM.Online += new EventOnline(COM_Online);
            this.SelectedIndexChanged += new EventHandler(CComboBox_SelectedIndexChanged);
            this.GotFocus += new EventHandler(CComboBox_GotFocus);
            this.LostFocus += new EventHandler(CComboBox_LostFocus);
            messageText_index = 0;
            TouchPad.RegisterControls(this);
        }
        private void CComboBox_LostFocus(object sender, EventArgs e)
        {
            // Leaving the box sends zero on its output ID and port.
            WB.SetDataToSend(UtdataID, UtdataPort, 0);

        }

        private void CComboBox_GotFocus(object sender, EventArgs e)
        {

            // if a new windows is loaded this is triggered
            // to put cursor on last selected product
            if (WB.New_window > 0)
            {
                // Set once this box's own slot codes contain the chamber's chosen product; an
                // empty chosen code never matches.
                bool s = false;
                for (int i = 0; i < 256; i++)
                {
                    if (ChamberType == ChamberType.TypeA)
                    {
                        if ((cCode_In[i] == WB.Product_Chosen_A) && (WB.Product_Chosen_A != ""))
                            s = true;

                    }
                    else if (ChamberType == ChamberType.TypeB)
                    {
                        if ((cCode_In[i] == WB.Product_Chosen_B) && (WB.Product_Chosen_B != ""))
                            s = true;

                    }


                }
                if (!s)
                {
                    // The chosen product is not in this list, so windows 1 to 100 and boxes 1 to
                    // 32 are searched for boxes of the same chamber type whose code list holds it,
                    // and each one found is focused.
                    for (int ws = 1; ws < 101; ws++)
                    {
                        if (WB.P.getWindow(ws) != null) // window object exists
                        {

                            for (int cs = 1; cs < 33; cs++)
                            {
                                if (WB.P.getWindow(ws).getComboBox(cs) != null) // comeboboxobject exists
                                {



                                    for (int i = 0; i < 256; i++)
                                    {
                                        if (ChamberType == ChamberType.TypeA)
                                        {
                                            if (WB.P.getWindow(ws).getComboBox(cs).ChamberType == ChamberType.TypeA)
                                            {
                                                if ((WB.P.getWindow(ws).getComboBox(cs).getCode(i) == WB.Product_Chosen_A) && (WB.Product_Chosen_A != ""))
                                                    WB.P.getWindow(ws).getComboBox(cs).Focus();
                                            }

                                        }
                                        else if (ChamberType == ChamberType.TypeB)
                                        {
                                            if (WB.P.getWindow(ws).getComboBox(cs).ChamberType == ChamberType.TypeB)
                                            {

                                                if ((WB.P.getWindow(ws).getComboBox(cs).getCode(i) == WB.Product_Chosen_B) && (WB.Product_Chosen_B != ""))
                                                    WB.P.getWindow(ws).getComboBox(cs).Focus();
                                            }
                                        }



                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    // This box holds the product, so it re-sends its stored slot unless its text
                    // is empty.
                    if (Text != "")
                        WB.SetDataToSend(UtdataID, UtdataPort, Value);
                }



                // Each handled focus event uses up one count of New_window, whether this box sent
                // its slot or handed focus on.
                WB.New_window--;
            }// if(WhiteBoard.GetInstance().New_window>0)
        }//private void CComboBox_GotFocus(object sender, EventArgs e)

        /// <summary>
        /// e.value selects the mode. 0 is this box's own selection change, which is then pushed to
        /// matching boxes. 1 is such a pushed call, which first sets Text from the chamber's chosen
        /// code. Exceptions are reported through NotifyAboutError rather than thrown.
        /// </summary>
        public void CComboBox_SelectedIndexChanged(object sender, MyComboboxEventArgs e)
        {
            try
            {
                int i = 0;
                // Pushed call: show the name in the slot whose code equals the chamber's chosen
                // product.
                if (e.value == 1)
                {
                    if (ChamberType == ChamberType.TypeA)
                    {

                        while (WB.Product_Chosen_A != cCode_In[i])// finds the item in message array that corresponds to selected product
                        {
                            i++;
                            // When no code matches, i reaches 256: a box whose list lacks the
                            // chosen code keeps its text and sends nothing.
                            if (i >= 256)
                                return;
                        }
                        {
                            this.Text = cProduct_In[i];
                        }
                    }
                    else if (ChamberType == ChamberType.TypeB)
                    {

                        while (WB.Product_Chosen_B != cCode_In[i])// finds the item in message array that corresponds to selected product
                        {
                            i++;
                            if (i >= 256)
                                return;
                        }
                        {
                            this.Text = cProduct_In[i];
                        }



                    }

                }
                // Maps the shown text back to its slot. Example: after setMessage(0,"A"),
                // setMessage(1,"") and setMessage(2,"C"), the items are A and C. Choosing C finds
                // cProduct_In[2], so Value is 2, not the list index 1.
                i = 0;

                // Stops at index 255; the check below then decides whether that last slot matched.
                while (Text != cProduct_In[i])// finds the item in message array that corresponds to selected product
                {
                    i++;
                    if (i >= 255)
                        break;
                }
                // Text that matches no slot leaves Value, the chosen product and the output
                // unchanged.
                if (Text == cProduct_In[i])
                {
                    Value = (byte)i;


                    // Recording the code makes it the product that other boxes of this chamber
                    // look up in the pushed call.
                    if (ChamberType == ChamberType.TypeA)
                    {
                        WB.Product_Chosen_A = cCode_In[Value];
                    }
                    else  if (ChamberType == ChamberType.TypeB)
                    {
                        WB.Product_Chosen_B = cCode_In[Value];
                    }


                    WB.SetDataToSend(UtdataID, UtdataPort, Value);
                }




                // Only an own change is pushed on. The pushed calls pass 1, so they do not push
                // again. The loop also reaches this box itself if it sits in one of the windows.
                if (e.value == 0)
                {

                    for (i = 1; i < 101; i++)
                    {
                        if (WB.P.getWindow(i) != null) // window object exists
                        {

                            for (int cs = 1; cs < 33; cs++)
                            {
                                MyComboboxEventArgs f = new MyComboboxEventArgs();
                                f.value = 1;
                                if (WB.P.getWindow(i).getComboBox(cs) != null)
                                    if ((WB.P.getWindow(i).getComboBox(cs).ChamberType == ChamberType) && WB.P.getWindow(i).getComboBox(cs).MakerType==MakerType) 
                                        WB.P.getWindow(i).getComboBox(cs).CComboBox_SelectedIndexChanged(sender, f);
                            }
                        }



                    }
                }
                // Takes focus back after the push, then calls WB.OnIndexComboBoxChanged with this
                // box as sender.
                Focus();
                WB.OnIndexComboBoxChanged(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.CComboBox_SelectedIndexChanged", ex.Message);
            }
        }
        private void CComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Adapter for the standard SelectedIndexChanged event: it passes the call on as mode
            // 0, an own selection change.
            MyComboboxEventArgs g = new MyComboboxEventArgs();
            g.value = 0;
            CComboBox_SelectedIndexChanged(sender, g);
        }
        private void WB_InChanged(bool[] nyIndataID)
        {
        }
        private void COM_Online(object sender, EventArgs e)
        {
            bool[] tempIndataID = new bool[25];

            for (byte Port = 0; Port < 25; Port++)
            {
                tempIndataID[Port] = true;
            }

            WB_InChanged(tempIndataID);

        }


        #region Funktioner för verkställande av egenskaper
        /// <summary>
        /// Verkställande av egenskapen för vilket ID den ska skicka på
        /// </summary>
        public byte UtdataID
        {
            set
            {
                try
                {
                    //Spara egenskapen
                    cUtdataID = value;

                    // Also marks the ID as an active output on the WhiteBoard.
                    WB.setAktivaUt(UtdataID, true);
                }
                catch (Exception ex)
                {
                    WhiteBoard.GetInstance().NotifyAboutError("ComboBox.UtdataID", ex.Message);
                }
            }
            get { return (cUtdataID); }
        }

        /// <summary>
        /// Verkställande av egenskapen för vilket port den ska skicka på
        /// </summary>
        public byte UtdataPort
        {
            set
            {
                try
                {
                    //Spara egenskapen
                    cUtdataPort = value;
                }
                catch (Exception ex)
                {
                    WhiteBoard.GetInstance().NotifyAboutError("ComboBox.UtdataPort", ex.Message);
                }
            }
            get { return (cUtdataPort); }
        }
        /// <summary>
        /// Verkställande av egenskapen för vilket ID menymeddelande den ska visa
        /// </summary>
        public string getProduct_In(int pos)
        {
            // Positions outside 0..255 give an empty string; an unset slot inside that range gives
            // null.
            try
            {
                //Returnera egenskapen
                if (pos >= 0 && pos <= 255)
                    return cProduct_In[pos];
                else
                    return "";
            }
            catch (Exception ex)
            {
                WhiteBoard.GetInstance().NotifyAboutError("ComboBox.getProduct_In", ex.Message);
                return "";
            }
        }

        public string getMessage(int pos)
        {
            try
            {
                //Returnera egenskapen
                if (pos >= 0 && pos <= 255)
                    return messageText[pos];
                else
                    return "";

            }
            catch (Exception ex)
            {
                WhiteBoard.GetInstance().NotifyAboutError("ComboBox.getMessage", ex.Message);
                return "";
            }
        }

        public void setMessage(int pos, string mess)
        {
            try
            {
                // Position 0 starts a new load. The gap-free list is cleared, but cProduct_In
                // slots are only overwritten, never cleared, so a load begins at 0 and runs
                // upward.
                if (pos == 0)
                {
                    messageText_index = 0;
                    Array.Clear(messageText, 0, messageText.Length);
                }

                if (pos >= 0 && pos <= 255)
                    cProduct_In[pos] = mess;

                // An empty name keeps its slot but is left out of the list and Items.
                if ((messageText_index >= 0 & messageText_index <= 255) & mess != "")
                {
                    messageText[messageText_index] = mess;
                    messageText_index++;
                }
                // Items is rebuilt from scratch on every call, so it always mirrors messageText.
                this.Items.Clear();
                foreach (string item in messageText)
                {
                    if (item != null)
                        this.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                WhiteBoard.GetInstance().NotifyAboutError("ComboBox.setMessage", ex.Message);
            }
        }
        public string getCode(int pos)
        {
            // Reads the gap-free code list, not the slot array that getCode_In reads.
            try
            {
                //Returnera egenskapen
                if (pos >= 0 && pos <= 255)
                    return code[pos];
                else
                    return "";
            }
            catch (Exception ex)
            {
                WhiteBoard.GetInstance().NotifyAboutError("ComboBox.getCode", ex.Message);
                return "";
            }
        }

        public void setCode(int pos, string mess)
        {
            try
            {
                // Same scheme as setMessage: 0 restarts the gap-free code list, slots are
                // overwritten by position, and empty codes are left out of the list.
                if (pos == 0)
                {
                    code_index = 0;
                    Array.Clear(code, 0, code.Length);
                }


                if (pos >= 0 && pos <= 255)
                    cCode_In[pos] = mess;

                if ((code_index >= 0 && code_index <= 255) && mess != "")
                {
                    code[code_index] = mess;
                    code_index++;
                }
               
            }
            catch (Exception ex)
            {
                WhiteBoard.GetInstance().NotifyAboutError("ComboBox.setCode", ex.Message);
            }
        }


        public string getCode_In(int pos)
        {
            try
            {
                //Returnera egenskapen
                if (pos >= 0 && pos <= 255)
                    return cCode_In[pos];
                else
                    return "";
            }
            catch (Exception ex)
            {
                WhiteBoard.GetInstance().NotifyAboutError("ComboBox.getCode_In", ex.Message);
                return "";
            }
        }


        /// <summary>
        /// Chamber and maker type decide which boxes share a selection: the push matches both,
        /// while the focus search matches only the chamber.
        /// </summary>
        public ChamberType ChamberType
        {
            get { return (cChamberType); }
            set
            {
                cChamberType = value;
            }
        }

        public MakerType MakerType
        {
            get { return (cMakerType); }
            set
            {
                cMakerType = value;
            }
        }
        #endregion
        #region Component Designer

        private void InitializeComponent()
        {
        }
        #endregion


        // marks the object 

        public void Mark(EventArgs e)
        {
            try
            {
                Focus();
              
                // Shows the name for the chamber's chosen product, writing Text only when it
                // differs.
                int i = 0;
                if (ChamberType == ChamberType.TypeA)
                {
                    while (WB.Product_Chosen_A != cCode_In[i])// finds the item in message array that corresponds to selected product
                    {
                        i++;
                        if (i >= 256)
                            break;
                    }
                    {
                        string Chosen = cProduct_In[i];
                        if (this.Text != Chosen)
                            this.Text = Chosen;
                    }
                }
                else if (ChamberType == ChamberType.TypeB)
                {
                    while (WB.Product_Chosen_B != cCode_In[i])// finds the item in message array that corresponds to selected product
                    {
                        i++;
                        if (i >= 256)
                            break;
                    }
                    {
                        string Chosen = cProduct_In[i];
                        if (this.Text != Chosen)
                            this.Text = Chosen;
                    }
                }

                // Sends the stored Value, set by the last matched selection, not the slot index
                // just found.
                WB.SetDataToSend(UtdataID, UtdataPort, Value);

            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.Mark", ex.Message);
            }

        }
        // unmarks the object  (from mark val)
        public void Unmark(EventArgs e)
        {
            try
            {
                // Unmarking clears the output to zero, as losing focus does.
                WB.SetDataToSend(UtdataID, UtdataPort, 0);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComboBox.Unmark", ex.Message);
            }
        }
        // END Mark val
    }
}//JalnoNia
