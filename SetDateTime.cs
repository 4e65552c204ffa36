/*
 * A dialog with separate date and time pickers that, on OK, joins the date part of one with the
 * time of day of the other into a SYSTEMTIME and passes it to SetLocalTime. Each time it becomes
 * visible, both pickers are reset to the current clock. OK and Cancel both hide rather than close
 * it, so the same instance can be shown again and again.
 */
namespace JalnoNia
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// The date and time dialog opened from SetTime. OK sets the device clock through
    /// SetLocalTime with the chosen date and time; the dialog is kept on WB.SetTimeForm.
    /// </summary>
    public class SetDateTime : Form
    {
        /// <summary>
        /// coredll.dll is the Windows CE system library; SetLastError lets a caller read the Win32
        /// error code after a false return.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME lpSystemTime);

        private DateTimePicker DatePicker;
        private DateTimePicker TimePicker;
        private Button OkBtn;
        private Button CancelBtn;
        private WhiteBoard WB;

        public SetDateTime()
        {
            this.WB = WhiteBoard.GetInstance();
            this.DatePicker = new DateTimePicker();
            this.TimePicker = new DateTimePicker();
            this.OkBtn = new Button();
            this.CancelBtn = new Button();
            this.DatePicker.Format = DateTimePickerFormat.Short;
            this.DatePicker.Location = new Point(10, 10);
            this.DatePicker.Size = new Size(220, 24);
            this.TimePicker.Format = DateTimePickerFormat.Time;
            // ShowUpDown gives the time picker spin buttons instead of a drop-down calendar.
            this.TimePicker.ShowUpDown = true;
            this.TimePicker.Location = new Point(10, 45);
            this.TimePicker.Size = new Size(220, 24);
            this.OkBtn.Location = new Point(10, 80);
            this.OkBtn.Size = new Size(105, 40);
            this.OkBtn.Text = "OK";
            this.OkBtn.Click += new EventHandler(this.OkBtn_Click);
            this.CancelBtn.Location = new Point(125, 80);
            this.CancelBtn.Size = new Size(105, 40);
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.Click += new EventHandler(this.CancelBtn_Click);
            this.ClientSize = new Size(240, 130);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Set date and time";
            this.Controls.Add(this.DatePicker);
            this.Controls.Add(this.TimePicker);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.CancelBtn);
            // Hooked to VisibleChanged so the pickers are refreshed on every show, not once at
            // construction; a dialog hidden and shown again starts from the current time.
            this.VisibleChanged += new EventHandler(this.SetDateTime_VisibleChanged);
            TouchPad.RegisterControls(this);
        }

        private void SetDateTime_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                this.DatePicker.Value = DateTime.Now;
                this.TimePicker.Value = DateTime.Now;
            }
        }

        /// <summary>
        /// Date from the date picker and time of day from the time picker.
        /// </summary>
        public bool SetClock(DateTime date, DateTime time)
        {
            try
            {
                SYSTEMTIME st = new SYSTEMTIME();
                st.wYear = (ushort)date.Year;
                st.wMonth = (ushort)date.Month;
                // DayOfWeek numbers Sunday as 0 through Saturday as 6, the same numbering
                // SYSTEMTIME uses.
                st.wDayOfWeek = (ushort)date.DayOfWeek;
                st.wDay = (ushort)date.Day;
                st.wHour = (ushort)time.Hour;
                st.wMinute = (ushort)time.Minute;
                st.wSecond = (ushort)time.Second;
                // Seconds come from the picker and milliseconds are zeroed, so the clock is set on
                // a whole second.
                st.wMilliseconds = 0;
                // The result is SetLocalTime's own; only an exception, not a false return, is
                // reported as an error.
                return SetLocalTime(ref st);
            }
            catch (Exception exception)
            {
                // For example, a DllNotFoundException when coredll.dll cannot be loaded lands
                // here; it is reported and the method returns false.
                this.WB.NotifyAboutError("SetDateTime.SetClock", exception.Message);
                return false;
            }
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            // The dialog hides after OK whatever SetClock returns.
            SetClock(this.DatePicker.Value, this.TimePicker.Value);
            this.Hide();
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            this.Hide();
        }
    }
}
