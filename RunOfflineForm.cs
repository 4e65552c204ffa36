/*
 * Offers a choice between going on without the link and staying on the connection screen. The only
 * effect of choosing offline is hiding WB.TimeoutForm; the link itself is neither stopped nor
 * started here.
 */
namespace JalnoNia
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asked from the connection screen: "Run offline" hides the connection screen so the user
    /// goes on without the link; "Cancel" keeps it.
    /// </summary>
    public class RunOfflineForm : Form
    {
        private Label label1;
        private Button OfflineBtn;
        private Button CancelBtn;
        private WhiteBoard WB;

        public RunOfflineForm()
        {
            // The shared WhiteBoard gives access to the connection screen and to the error
            // reporter used in the click handler.
            this.WB = WhiteBoard.GetInstance();
            this.label1 = new Label();
            this.OfflineBtn = new Button();
            this.CancelBtn = new Button();
            this.label1.Dock = DockStyle.Top;
            this.label1.Font = new Font("Tahoma", 10f, FontStyle.Regular);
            // Docked to the top at 60 pixels high, so the buttons placed at y 70 sit just below
            // the text.
            this.label1.Size = new Size(240, 60);
            this.label1.Text = "Run the program without a connection? Values are not sent or received.";
            this.OfflineBtn.Location = new Point(10, 70);
            this.OfflineBtn.Size = new Size(105, 40);
            this.OfflineBtn.Text = "Run offline";
            this.OfflineBtn.Click += new EventHandler(this.OfflineBtn_Click);
            this.CancelBtn.Location = new Point(125, 70);
            this.CancelBtn.Size = new Size(105, 40);
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.Click += new EventHandler(this.CancelBtn_Click);
            this.ClientSize = new Size(240, 120);
            this.StartPosition = FormStartPosition.CenterScreen;
            // TopMost keeps the question above the connection screen it is asked from.
            this.TopMost = true;
            this.Text = "Run Offline";
            this.Controls.Add(this.OfflineBtn);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.label1);
            TouchPad.RegisterControls(this);
        }

        private void OfflineBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // When no connection screen exists, only this dialog closes.
                if (this.WB.TimeoutForm != null) this.WB.TimeoutForm.Hide();
                this.Close();
            }
            catch (Exception exception)
            {
                // A failure while hiding or closing is reported through NotifyAboutError instead
                // of escaping the click handler.
                this.WB.NotifyAboutError("RunOfflineForm.OfflineBtn_Click", exception.Message);
            }
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // Only the question closes; the connection screen stays as it was.
            this.Close();
        }
    }
}
