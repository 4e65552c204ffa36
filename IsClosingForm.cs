namespace JalnoNia
{
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Notice shown while Exit stops the link and saves the settings.
    /// </summary>
    public class IsClosingForm : Form
    {
        private Label label1;
        private bool painted;

        public IsClosingForm()
        {
            this.label1 = new Label();
            this.label1.Dock = DockStyle.Fill;
            this.label1.Font = new Font("Tahoma", 14f, FontStyle.Bold);
            this.label1.Text = "Closing program, please wait...";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            this.BackColor = Color.LightCoral;
            this.ClientSize = new Size(240, 100);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Text = "Closing";
            this.Controls.Add(this.label1);
            this.label1.Paint += (s, e) => painted = true;
        }

        /// <summary>
        /// Exit keeps the GUI thread busy until the program ends, so the notice waits until it
        /// has been painted. The link's Offline report, raised while exit stops the link, brings
        /// the main form back; the notice then comes back over it and is painted again.
        /// </summary>
        public new void Show()
        {
            base.Show();
            WaitUntilPainted();
            WhiteBoard.GetInstance().COM.Offline += (s, e) => { this.Activate(); WaitUntilPainted(); };
        }

        private void WaitUntilPainted()
        {
            painted = false;
            for (int i = 0; (i < 100) && !painted; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
