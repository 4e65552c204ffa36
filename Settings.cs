/*
 * Lays the settings out as label-and-field rows, each 30 pixels below the last, with the buttons
 * and the form height following the row count. Both buttons only hide the form, so one instance
 * and its fields live on between openings. Nothing in this class calls Settings_Load, so the
 * fields keep what they last held until it is called.
 */
namespace JalnoNia
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows and changes the link settings that Ini.xml holds. Settings_Load fills the fields
    /// from WB.COM and WB; OK writes them back, and SaveIniToXML stores them at exit. The form is
    /// kept on WB.Setting.
    /// </summary>
    public class Settings : Form
    {
        private WhiteBoard WB;
        private TextBox ComPortText;
        private TextBox BaudText;
        private ComboBox KabelBox;
        private ComboBox PriorityBox;
        private TextBox PasskeyText;
        private CheckBox KeyLockCheck;
        private CheckBox StopSendCheck;
        private Button OkBtn;
        private Button CancelBtn;
        /// <summary>
        /// AddRow uses Row for the y position and then increments it. After the seven rows it is 7,
        /// so the buttons land at 10 + 7 * 30 = 220.
        /// </summary>
        private int Row = 0;

        public Settings()
        {
            this.WB = WhiteBoard.GetInstance();
            this.ComPortText = (TextBox)AddRow("ComPort", new TextBox());
            this.BaudText = (TextBox)AddRow("Baud", new TextBox());
            this.KabelBox = (ComboBox)AddRow("Kabel", new ComboBox());
            // DropDownList makes these boxes selection-only, so SelectedItem is one of the two
            // listed strings, or null when nothing is chosen.
            this.KabelBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.KabelBox.Items.AddRange(new object[] { "CABLE", "BT" });
            this.PriorityBox = (ComboBox)AddRow("Priority", new ComboBox());
            this.PriorityBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.PriorityBox.Items.AddRange(new object[] { "CAN", "BT" });
            this.PasskeyText = (TextBox)AddRow("Passkey", new TextBox());
            this.KeyLockCheck = (CheckBox)AddRow("KeyLock", new CheckBox());
            this.StopSendCheck = (CheckBox)AddRow("Stop send without charger", new CheckBox());
            this.OkBtn = new Button();
            this.OkBtn.Location = new Point(10, 10 + Row * 30);
            this.OkBtn.Size = new Size(105, 40);
            this.OkBtn.Text = "OK";
            this.OkBtn.Click += new EventHandler(this.OkBtn_Click);
            this.CancelBtn = new Button();
            this.CancelBtn.Location = new Point(125, 10 + Row * 30);
            this.CancelBtn.Size = new Size(105, 40);
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.Click += new EventHandler(this.CancelBtn_Click);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.CancelBtn);
            // The client height is 60 + 7 * 30 = 270, leaving the 40-pixel buttons at y 220 with a
            // 10-pixel margin below.
            this.ClientSize = new Size(240, 60 + Row * 30);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Settings";
            TouchPad.RegisterControls(this);
        }

        /// <summary>
        /// Puts the label at x 10 and the field at x 115 on the current row and adds both to the
        /// form. It returns the field so the caller can cast it back to its own type.
        /// </summary>
        private Control AddRow(string text, Control field)
        {
            Label label = new Label();
            label.Text = text;
            label.Location = new Point(10, 10 + Row * 30);
            label.Size = new Size(100, 24);
            field.Location = new Point(115, 10 + Row * 30);
            field.Size = new Size(115, 24);
            this.Controls.Add(label);
            this.Controls.Add(field);
            Row++;
            return field;
        }

        public void Settings_Load(object sender, EventArgs e)
        {
            try
            {
                this.ComPortText.Text = WB.COM.PortName;
                this.BaudText.Text = WB.COM.BaudRate.ToString();
                // Any Transfer other than TRANSFERMODE_BT shows as CABLE, and on the next line any
                // Priority other than BT shows as CAN.
                this.KabelBox.SelectedItem = (WB.COM.Transfer == TransferMode.TRANSFERMODE_BT) ? "BT" : "CABLE";
                this.PriorityBox.SelectedItem = (WB.COM.Priority == PRIORITY.BT) ? "BT" : "CAN";
                // OutPasskey is shown in decimal and parsed back with Convert.ToUInt16, so it
                // round-trips within 0..65535.
                this.PasskeyText.Text = WB.OutPasskey.ToString();
                this.KeyLockCheck.Checked = WB.AnvändTangentlås;
                this.StopSendCheck.Checked = WB.COM.StopSendWhenChargerDisconneced;
            }
            catch (Exception exception)
            {
                WB.NotifyAboutError("Settings.Settings_Load", exception.Message);
            }
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Every field is read before any is set, so a rejected OK changes nothing.
                int baud = Convert.ToInt32(this.BaudText.Text);
                // Text that is not a number, or one out of range such as "70000", makes
                // Convert.ToUInt16 throw; an unparsable baud makes Convert.ToInt32 throw in the
                // same way. Either case jumps to the catch.
                ushort passkey = Convert.ToUInt16(this.PasskeyText.Text);
                WB.COM.PortName = this.ComPortText.Text;
                WB.COM.BaudRate = baud;
                // A null SelectedItem is not equal to "BT", so an empty box saves as CABLE, and
                // the priority box likewise saves as CAN.
                WB.COM.Transfer = ((string)this.KabelBox.SelectedItem == "BT") ? TransferMode.TRANSFERMODE_BT : TransferMode.TRANSFERMODE_CABLE;
                WB.COM.Priority = ((string)this.PriorityBox.SelectedItem == "BT") ? PRIORITY.BT : PRIORITY.CAN;
                WB.OutPasskey = passkey;
                WB.AnvändTangentlås = this.KeyLockCheck.Checked;
                // The new port, baud and mode values are only stored; nothing here restarts the
                // link with them.
                WB.COM.StopSendWhenChargerDisconneced = this.StopSendCheck.Checked;
                this.Hide();
            }
            catch (Exception exception)
            {
                // The error is shown to the user and the form stays open with the typed values, so
                // they can be corrected and OK pressed again.
                MessageBox.Show(exception.Message, "Settings");
                WB.NotifyAboutError("Settings.OkBtn_Click", exception.Message);
            }
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // Typed edits stay in the fields until Settings_Load overwrites them.
            this.Hide();
        }
    }
}
