using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jalbevel_InformationBox
{
    /// <summary>
    /// Tells the user that something was done, without waiting for a click: shown non-modal,
    /// it closes itself after the time given to SetTime.
    /// </summary>
    public class JalbevelInformationBox : Form
    {
        private readonly Label labelMessage = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private readonly Timer timerClose = new Timer();

        public JalbevelInformationBox()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            ClientSize = new Size(320, 80);
            Text = "Information";
            Controls.Add(labelMessage);
            timerClose.Interval = 1000;
            timerClose.Tick += (s, e) => Close();
        }

        public string StringMessage
        {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }

        /// <summary>
        /// The milliseconds after which the box closes itself, counted from Show.
        /// </summary>
        public void SetTime(int milliseconds)
        {
            timerClose.Interval = milliseconds;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            timerClose.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timerClose.Dispose();
            base.OnFormClosed(e);
        }
    }
}
