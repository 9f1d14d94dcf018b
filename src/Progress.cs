using System.Drawing;
using System.Windows.Forms;

namespace DalsaLor
{
    /// <summary>
    /// A small window showing one text: the loading messages, or the about text.
    /// </summary>
    class Progress : Form
    {
        private Label message;
        private bool closable;

        /// <param name="closable">whether the user may close the window</param>
        public Progress(bool closable)
        {
            this.closable = closable;
            Text = "DalsaLor Plotter";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ControlBox = closable;

            message = new Label();
            message.AutoSize = true;
            message.Padding = new Padding(10);
            Controls.Add(message);
            FormClosing += new FormClosingEventHandler(Progress_FormClosing);
        }

        public ContentAlignment TextAlignment
        {
            get { return message.TextAlign; }
            set { message.TextAlign = value; }
        }

        /// <summary>
        /// Shows the text at once and fits the window to it.
        /// </summary>
        public void Update(string text)
        {
            message.Text = text;
            ClientSize = message.Size;
            Application.DoEvents();
        }

        private void Progress_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!closable && e.CloseReason == CloseReason.UserClosing)
                e.Cancel = true;
        }
    }
}
