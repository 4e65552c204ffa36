/*
 * Shows a borderless, topmost LOCKED notice that closes itself on its two-second timer or when
 * tapped, whichever comes first.
 */
namespace JalnoNia
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Notice shown when a locked control is pressed. A new one is made for every press, so it
    /// closes itself after two seconds or when tapped.
    /// </summary>
    public class LockedForm : Form
    {
        private Label label1;
        /// <summary>
        /// This resolves to the Windows Forms timer, so Tick runs on the GUI thread and can call
        /// Close directly.
        /// </summary>
        private Timer CloseTimer = new Timer();

        public LockedForm()
        {
            this.label1 = new Label();
            this.label1.Dock = DockStyle.Fill;
            this.label1.Font = new Font("Tahoma", 16f, FontStyle.Bold);
            this.label1.Text = "LOCKED";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // The label fills the whole form, so taps land on the label rather than the form,
            // which is why the tap handler hangs on it.
            this.label1.Click += new EventHandler(this.label1_Click);
            this.BackColor = Color.LightCoral;
            this.ClientSize = new Size(200, 80);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Text = "Locked";
            this.Controls.Add(this.label1);
            this.CloseTimer.Interval = 2000;
            this.CloseTimer.Tick += new EventHandler(this.CloseTimer_Tick);
            // The countdown starts at construction, not at Show, so a form shown some time after
            // it is made stays up for less than two seconds.
            this.CloseTimer.Enabled = true;
        }

        private void CloseTimer_Tick(object sender, EventArgs e)
        {
            // The timer is switched off before Close so it cannot tick again on a form that is
            // already closing.
            this.CloseTimer.Enabled = false;
            this.Close();
        }

        private void label1_Click(object sender, EventArgs e)
        {
            this.CloseTimer.Enabled = false;
            this.Close();
        }
    }
}
