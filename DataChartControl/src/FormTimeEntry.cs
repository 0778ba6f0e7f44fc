/*
 * Prompts for a time as text: Time fills the box, the OK click parses it in the current culture,
 * and Result tells the caller whether Time was replaced.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace DataChartControl
{
	/// <summary>
	/// Asks for a time: the caller fills in Time and the prompt, and reads Time and Result back.
	/// </summary>
	public class FormTimeEntry : Form
	{
		private readonly Label labelPrompt = new Label { Left = 12, Top = 12, Width = 260 };
		private readonly TextBox textBoxTime = new TextBox { Name = "textBoxTime", Left = 12, Top = 36, Width = 260 };
		private readonly Button buttonOk = new Button { Text = "OK", Left = 116, Top = 68, DialogResult = DialogResult.OK };
		private readonly Button buttonCancel = new Button { Text = "Cancel", Left = 197, Top = 68, DialogResult = DialogResult.Cancel };

		public FormTimeEntry()
		{
			Text = "Time";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new System.Drawing.Size(284, 104);
			Controls.AddRange(new Control[] { labelPrompt, textBoxTime, buttonOk, buttonCancel });
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			buttonOk.Click += (s, e) =>
			{
				float time;
				// NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding
				// white space; in a comma-decimal culture "1,5" gives 1.5.
				Result = float.TryParse(textBoxTime.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out time);
				// On a failed parse, Time keeps its previous value.
				if (Result) Time = time;
			};
		}

		public float Time
		{
			get { return time_; }
			// Written in the same culture the OK handler parses with, so that handler can read
			// back what this writes.
			set { time_ = value; textBoxTime.Text = value.ToString(CultureInfo.CurrentCulture); }
		}
		float time_;

		/// <summary>True when the user confirmed a valid time.</summary>
		public bool Result { get; private set; }

		public void SetText(string text)
		{
			labelPrompt.Text = text;
		}
	}
}
