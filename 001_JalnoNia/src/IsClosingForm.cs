namespace JalnoNia
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Notice shown while Exit stops the link and saves the settings.
    /// </summary>
    public class IsClosingForm : Form
    {
        private Label label1;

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
        }
    }
}
