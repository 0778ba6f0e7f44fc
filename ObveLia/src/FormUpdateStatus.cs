using System.Drawing;
using System.Windows.Forms;

namespace ObveLia
{
    /// <summary>
    /// Shown while the firmware is backed up, erased and written: the step in the title, the
    /// address being worked on and the progress.
    /// </summary>
    public class FormUpdateStatus : Form
    {
        private readonly ProgressBar progressBar = new ProgressBar { Left = 12, Top = 44, Width = 300, Minimum = 0, Maximum = 100 };
        private readonly Label label = new Label { Left = 12, Top = 15, Width = 100 };
        private readonly TextBox textBox = new TextBox { Left = 112, Top = 12, Width = 200, ReadOnly = true };

        public FormUpdateStatus()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(324, 80);
            Controls.AddRange(new Control[] { label, textBox, progressBar });
        }

        /// <summary>0 to 100.</summary>
        public void SetProgressBar(int percent)
        {
            progressBar.Value = System.Math.Max(0, System.Math.Min(100, percent));
        }

        public void SetLabelText(string text)
        {
            label.Text = text;
        }

        /// <summary>The flash address being worked on, e.g. "0x08004034".</summary>
        public void SetTextBox(string text)
        {
            textBox.Text = text;
        }
    }
}
