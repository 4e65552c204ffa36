/*
 * Drop-down that picks a product for a chamber and sends the product's load position, as a byte,
 * to the output channel set by UtdataID and UtdataPort through the shared WhiteBoard. Products and
 * codes are loaded position by position with setMessage and setCode; empty entries keep their
 * position for lookup but are left out of the visible list. When the user picks an item, the
 * product's code becomes WhiteBoard's chosen code for the chamber type, and every combo box in the
 * scanned windows with the same chamber and maker type is told to show the same product. Gaining
 * focus or Mark sends the stored index, while losing focus or Unmark sends zero on the same
 * channel.
 */
using System;
using System.Windows.Forms;

namespace JalnoNia
{
    #region ComboBoxClass
    public class CComboBox : System.Windows.Forms.ComboBox
    {
        #region Variables
        private byte cUtdataID;
        private byte cUtdataPort;
        private MakerType cMakerType;
        
        /// <summary>
        /// Visible list of non-empty product texts in arrival order since the last setMessage at
        /// position 0, used to rebuild Items; unfilled slots stay null.
        /// </summary>
        public string[] messageText = new string[256];
        /// <summary>
        /// Non-empty codes in arrival order since the last setCode at position 0; other combo boxes
        /// are searched through this compacted list with getCode.
        /// </summary>
        public string[] code = new string[256];
        /// <summary>
        /// Codes by load position, including empty ones; a position here is the index sent as
        /// Value, and pos 0 does not clear earlier entries.
        /// </summary>
        private string[] cCode_In = new string[256];
        /// <summary>
        /// Product texts by load position, parallel to cCode_In, so cProduct_In[i] and cCode_In[i]
        /// describe the same product.
        /// </summary>
        private string[] cProduct_In = new string[256];

        private ChamberType cChamberType;
        private WhiteBoard WB;
        /// <summary>
        /// Next free slot in messageText; reset to 0 by setMessage at position 0.
        /// </summary>
        int messageText_index;
        int code_index;
        /// <summary>
        /// Position in cProduct_In of the last product matched in CComboBox_SelectedIndexChanged;
        /// sent again when focus returns or Mark runs.
        /// </summary>
        byte Value;

        #endregion

        #region ComboBox
        /// <summary>
        /// WB is the shared instance from WhiteBoard.GetInstance, so all combo boxes read and write
        /// the same chosen product codes.
        /// </summary>
        public CComboBox()
        {
            InitializeComponent();
            WB = WhiteBoard.GetInstance();

            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
            WB.COM.Online += new EventOnline(COM_Online);

            SelectedIndexChanged += new EventHandler(CComboBox_SelectedIndexChanged);
            GotFocus += new EventHandler(CComboBox_GotFocus);
            LostFocus += new EventHandler(CComboBox_LostFocus);

            messageText_index = 0;
        }

        private void CComboBox_LostFocus(object sender, EventArgs e)
        {
            // Sending 0 when focus leaves clears the value on this box's channel, as Unmark does.
            WB.SetDataToSend(UtdataID, UtdataPort, 0);
        }

        private void CComboBox_GotFocus(object sender, EventArgs e)
        {
            // The work below runs only while WB.New_window is above zero, and each focus event
            // uses up one count.
            if (WB.New_window > 0)
            {
                bool temp_bool = false;
                // temp_bool becomes true when this box's own positional code list holds the
                // non-empty chosen code for its chamber type.
                for (int i = 0; i < 256; i++)
                {
                    if (ChamberType == ChamberType.TypeA)
                    {
                        if (cCode_In[i] == WB.Product_Chosen_A && WB.Product_Chosen_A != "")
                        {
                            temp_bool = true;
                        }
                    }
                    else if (ChamberType == ChamberType.TypeB)
                    {
                        if (cCode_In[i] == WB.Product_Chosen_B && WB.Product_Chosen_B != "")
                        {
                            temp_bool = true;
                        }
                    }

                }

                // When this box does not know the chosen product, windows 1 to 100 and combo box
                // slots 1 to 32 are searched for boxes of the same chamber type whose compacted
                // code list holds it, and Focus is called on each one found; maker type is not
                // compared here.
                if (temp_bool == false)
                {
                    for (int i = 1; i < 101; i++)
                    {
                        if (WB.P.getWindow(i) != null)
                        {
                            for (int j = 1; j < 33; j++)
                            {
                                if (WB.P.getWindow(i).getComboBox(j) != null)
                                {
                                    for (int k = 0; k < 256; k++)
                                    {
                                        if (ChamberType == ChamberType.TypeA)
                                        {
                                            if (WB.P.getWindow(i).getComboBox(j).ChamberType == ChamberType.TypeA
                                                && WB.P.getWindow(i).getComboBox(j).getCode(k) == WB.Product_Chosen_A
                                                && WB.Product_Chosen_A != "")
                                            {
                                                WB.P.getWindow(i).getComboBox(j).Focus();
                                            }
                                        }
                                        else if (ChamberType == ChamberType.TypeB)
                                        {
                                            if (WB.P.getWindow(i).getComboBox(j).ChamberType == ChamberType.TypeB
                                                && WB.P.getWindow(i).getComboBox(j).getCode(k) == WB.Product_Chosen_B
                                                && WB.Product_Chosen_B != "")
                                            {
                                                WB.P.getWindow(i).getComboBox(j).Focus();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (this.Text != "")
                {
                    // This box holds the chosen code and shows a product, so the stored Value is
                    // sent again.
                    WB.SetDataToSend(UtdataID, UtdataPort, Value);
                }
                WB.New_window--;
            }
        }

        /// <summary>
        /// Selection changes made in the control itself are forwarded with value 0, which marks the
        /// change as local so that it is spread to matching boxes.
        /// </summary>
        private void CComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MyComboboxEventArgs temp_args = new MyComboboxEventArgs();
            temp_args.value = 0;
            CComboBox_SelectedIndexChanged(sender, temp_args);
        }

        /// <summary>
        /// A value of 1 means the call came from another box, so Text is first set from the shared
        /// chosen code. Then Text is looked up in cProduct_In, its position becomes Value, the code
        /// at that position becomes the shared chosen code and Value is sent. Example: products A,
        /// empty and B loaded at positions 0, 1 and 2 give items A and B; picking B finds position
        /// 2, so Value is 2 and cCode_In[2] is used.
        /// </summary>
        public void CComboBox_SelectedIndexChanged(object sender, MyComboboxEventArgs e)
        {
            try
            {
                int i = 0;
                if (e.value == 1) // closed programselect # try to link programselect
                {
                    if (ChamberType == ChamberType.TypeA)
                    {
                        // If the code is absent, the check at 255 returns before index 256 is
                        // read: a list that lacks the chosen code keeps its text and sends nothing.
                        for (; WB.Product_Chosen_A != cCode_In[i]; ++i)
                        {
                            if (i >= 255)
                            {
                                return;
                            }
                        }
                        this.Text = cProduct_In[i];
                    }
                    else if (ChamberType == ChamberType.TypeB)
                    {
                        for (; WB.Product_Chosen_B != cCode_In[i]; ++i)
                        {
                            if (i >= 255)
                            {
                                return;
                            }
                        }
                        this.Text = cProduct_In[i];
                    }
                }

                // if new product # update recipe on plc
                i = 0;
                // The loop stops on the first match or at 255, so the check below is needed to
                // tell a match at 255 from no match.
                for (; (string)this.Text != cProduct_In[i]; ++i)
                {
                    if (i >= 255)
                        break;
                }

                // Without a match nothing is sent and the shared chosen code keeps its old value.
                if ((string)this.Text == cProduct_In[i])
                {
                    // i is at most 255 here, so the cast to byte keeps its value.
                    Value = (byte)i;

                    if (ChamberType == ChamberType.TypeA)
                    {
                        WB.Product_Chosen_A = cCode_In[Value];
                    }
                    else if (ChamberType == ChamberType.TypeB)
                    {
                        WB.Product_Chosen_B = cCode_In[Value];
                    }

                    WB.SetDataToSend(UtdataID, UtdataPort, Value);
                }
                // Only a local change is spread; the boxes reached here get value 1, so this loop
                // does not run again inside them.
                if (e.value == 0)
                {
                    for (i = 1; i < 101; i++)
                    {
                        if (WB.P.getWindow(i) != null)
                        {
                            for (int j = 1; j < 33; j++)
                            {

                                MyComboboxEventArgs temp_args = new MyComboboxEventArgs();
                                temp_args.value = 1;
                                if (WB.P.getWindow(i).getComboBox(j) != null)
                                {
                                    // Both chamber and maker type must match. This box is included
                                    // when it sits in one of the scanned windows, and it then
                                    // reads back the code it has just written.
                                    if (WB.P.getWindow(i).getComboBox(j).ChamberType == ChamberType && WB.P.getWindow(i).getComboBox(j).MakerType == MakerType)
                                    {
                                        WB.P.getWindow(i).getComboBox(j).CComboBox_SelectedIndexChanged(sender, temp_args);
                                    }
                                }
                            }
                        }
                    }
                }
                this.Focus();
                // WhiteBoard's index-changed notification is raised with this box as sender after
                // every handled selection, whether or not a product matched.
                WB.OnIndexComboBoxChanged(this, new EventArgs());

            }
            catch (Exception exc)
            {
                // Any exception inside the handler is reported through WB.NotifyAboutError and the
                // selection is not retried.
                WB.NotifyAboutError("ComboBox.CComboBox_SelectedIndexChanged", exc.Message);
            }
        }

        /// <summary>
        /// Coming online is handled like a change on all 25 inputs.
        /// </summary>
        private void COM_Online(object sender, EventArgs e)
        {
            bool[] TempIn = new bool[25];
            for (byte i = 0; i < 25; i++)
            {
                TempIn[i] = true;
            }
            WB_InChanged(TempIn);
        }

        public byte UtdataID
        {
            set
            {
                try
                {
                    cUtdataID = value;
                    // Each assignment also calls WB.setAktivaUt with the new id and true.
                    WB.setAktivaUt(UtdataID, true);
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("ComboBox.UtdataID", exc.Message);
                }
            }
            get
            {
                return cUtdataID;
            }
        }

        public byte UtdataPort
        {
            set
            {
                try
                {
                    cUtdataPort = value;
                }
                catch (Exception exc)
                {
                    WB.NotifyAboutError("ComboBox.UtdataPort", exc.Message);
                }
            }
            get
            {
                return cUtdataPort;
            }
        }

        /// <summary>
        /// Positions outside 0 to 255 give an empty string, and positions never loaded give null.
        /// </summary>
        public string getProduct_In(int pos)
        {
            try
            {
                if (pos >= 0 && pos <= 255)
                {
                    return cProduct_In[pos];
                }
                else
                {
                    return "";
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("ComboBox.getProduct_In", exc.Message);
                return "";
            }
        }

        /// <summary>
        /// Reads the compacted visible list, so pos counts visible entries, not load positions.
        /// </summary>
        public string getMessage(int pos)
        {
            try
            {
                if (pos >= 0 && pos <= 255)
                {
                    return messageText[pos];
                }
                else
                {
                    return "";
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("ComboBox.getMessage", exc.Message);
                return "";
            }
        }

        /// <summary>
        /// Position 0 starts a new load: the visible list is cleared, while cProduct_In keeps older
        /// entries until they are overwritten. Every call stores mess at its position, appends it
        /// to the visible list only when it is non-empty, and rebuilds Items from that list, so
        /// loading 256 entries rebuilds Items 256 times.
        /// </summary>
        public void setMessage(int pos, string mess)
        {
            try
            {
                if (pos == 0)
                {
                    messageText_index = 0;
                    Array.Clear(messageText, 0, messageText.Length);
                }
                if (pos >= 0 && pos <= 255)
                {
                    cProduct_In[pos] = mess;
                }
                // Once 256 non-empty texts are stored, further ones are left out of the visible
                // list but are still kept by position.
                if (messageText_index >= 0 && messageText_index <= 255)
                {
                    if (mess != "")
                    {
                        messageText[messageText_index] = mess;
                        messageText_index = messageText_index + 1;
                    }
                }

                this.Items.Clear();

                foreach (string item in messageText)
                {
                    if (item != null)
                    {
                        this.Items.Add(item);
                    }
                }


            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("ComboBox.setMessage", exc.Message);
            }

        }

        /// <summary>
        /// Reads the compacted code list; positions outside 0 to 255 give an empty string and
        /// unfilled slots give null.
        /// </summary>
        public string getCode(int pos)
        {
            try
            {
                if (pos >= 0 && pos <= 255)
                {
                    return code[pos];
                }
                else
                {
                    return "";
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("ComboBox.getCode", exc.Message);
                return "";
            }
        }

        /// <summary>
        /// Works like setMessage for codes but leaves Items alone: pos 0 clears the compacted list,
        /// every call stores mess at its position, and non-empty codes are appended.
        /// </summary>
        public void setCode(int pos, string mess)
        {
            try
            {
                if (pos == 0)
                {
                    code_index = 0;
                    Array.Clear(code, 0, code.Length);
                }
                if (pos >= 0 && pos <= 255)
                {
                    cCode_In[pos] = mess;
                }
                if (code_index >= 0 && code_index <= 255)
                {
                    if (mess != "")
                    {
                        code[code_index] = mess;
                        code_index = code_index + 1;
                    }
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("ComboBox.setCode", exc.Message);
            }
        }

        /// <summary>
        /// Positional lookup matching getProduct_In, so the same pos gives a product and its code.
        /// </summary>
        public string getCode_In(int pos)
        {
            try
            {
                if (pos >= 0 && pos <= 255)
                {
                    return cCode_In[pos];
                }
                else
                {
                    return "";
                }
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("ComboBox.getCode_In", exc.Message);
                return "";
            }
        }

        public ChamberType ChamberType
        {
            set
            {
                cChamberType = value;

            }
            get
            {
                return cChamberType;
            }
        }

        public MakerType MakerType
        {
            set
            {
                cMakerType = value;
            }
            get
            {
                return cMakerType;
            }
        }

        private void InitializeComponent()
        {
        }

        private void WB_InChanged(bool[] nyIndataID)
        {
        }

        /// <summary>
        /// Shows the product whose code is the shared chosen code for this chamber type, then sends
        /// Value. Value is the index stored by the last matched selection, and this method does not
        /// change it.
        /// </summary>
        public void Mark(EventArgs e)
        {
            try
            {
                this.Focus();
                int i = 0;
                if (ChamberType == ChamberType.TypeA)
                {
                    for (; WB.Product_Chosen_A != cCode_In[i]; ++i)
                    {
                        if (i >= 256)
                        {
                            break;
                        }
                    }
                    string temp = cProduct_In[i];
                    // Text is assigned only when it differs, so an unchanged product does not set
                    // Text again.
                    if (this.Text != temp)
                    {
                        this.Text = temp;
                    }
                }
                else if (ChamberType == ChamberType.TypeB)
                {
                    for (; WB.Product_Chosen_B != cCode_In[i]; ++i)
                    {
                        if (i >= 256)
                        {
                            break;
                        }
                    }
                    string temp = cProduct_In[i];
                    if (this.Text != temp)
                    {
                        this.Text = temp;
                    }
                }

                WB.SetDataToSend(UtdataID, UtdataPort, Value);

            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("ComboBox.Mark", exc.Message);
            }
        }

        /// <summary>
        /// Sends 0 on this box's channel, as losing focus does.
        /// </summary>
        public void Unmark(EventArgs e)
        {
            try
            {
                WB.SetDataToSend(UtdataID, UtdataPort, 0);
            }
            catch (Exception exc)
            {
                WB.NotifyAboutError("ComboBox.Unmark", exc.Message);
            }
        }
        #endregion ComboBox
    }
    #endregion ComboBoxClass
}
