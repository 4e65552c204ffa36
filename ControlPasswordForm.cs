/*
 * Builds a small password prompt laid out at fixed pixel positions. The form checks nothing
 * itself: it only ends with a dialog result and exposes the typed text for the caller to compare.
 */
namespace JalnoNia
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for the password of a window that has usePassword set. The caller compares
    /// PasswordText.Text with the window's Password after OK.
    /// </summary>
    public class ControlPasswordForm : Form
    {
        private Label label1;
        /// <summary>
        /// Public so the caller can read the entered text after the dialog returns; the asterisk
        /// masks it only on screen.
        /// </summary>
        public TextBox PasswordText;
        private Button OkBtn;
        private Button CancelBtn;

        public ControlPasswordForm()
        {
            this.label1 = new Label();
            this.PasswordText = new TextBox();
            this.OkBtn = new Button();
            this.CancelBtn = new Button();
            this.label1.Location = new Point(10, 10);
            this.label1.Size = new Size(220, 20);
            this.label1.Text = "Password";
            this.PasswordText.Location = new Point(10, 35);
            this.PasswordText.Size = new Size(220, 24);
            this.PasswordText.PasswordChar = '*';
            this.OkBtn.Location = new Point(10, 70);
            this.OkBtn.Size = new Size(105, 40);
            this.OkBtn.Text = "OK";
            // Giving each button a DialogResult lets a click end the dialog with that result
            // without a handler, and AcceptButton and CancelButton tie Enter and Escape to the
            // same two buttons.
            this.OkBtn.DialogResult = DialogResult.OK;
            this.CancelBtn.Location = new Point(125, 70);
            this.CancelBtn.Size = new Size(105, 40);
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.OkBtn;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new Size(240, 120);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Password";
            this.Controls.Add(this.label1);
            this.Controls.Add(this.PasswordText);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.CancelBtn);
            TouchPad.RegisterControls(this);
        }
    }
}
