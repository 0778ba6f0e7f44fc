/*
 * Lets the user pick a line colour and thickness in a fixed dialog. The caller sets LineColor and
 * LineThickness, shows the form, then reads them back. Only the OK click copies the picked colour
 * and the spinner value into those properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DataChartControl
{
	/// <summary>
	/// Picks a line's colour and thickness. On Cancel it keeps the values it was given.
	/// </summary>
	public class FormChartOptions : Form
	{
		private readonly Button buttonColor = new Button { Name = "buttonColor", Text = "Colour...", Left = 12, Top = 12, Width = 100 };
		private readonly NumericUpDown numericThickness = new NumericUpDown { Name = "numericThickness", Left = 124, Top = 13, Width = 60, Minimum = 1, Maximum = 10, DecimalPlaces = 1, Increment = 0.5m };
		private readonly Button buttonOk = new Button { Name = "buttonOk", Text = "OK", Left = 28, Top = 48, DialogResult = DialogResult.OK };
		private readonly Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", Left = 109, Top = 48, DialogResult = DialogResult.Cancel };
		/// <summary>
		/// The colour chosen in the colour dialog but not yet confirmed; it seeds each new dialog,
		/// so reopening starts from the last pick.
		/// </summary>
		private Color pickedColor;

		public FormChartOptions()
		{
			Text = "Line";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(196, 84);
			Controls.AddRange(new Control[] { buttonColor, numericThickness, buttonOk, buttonCancel });
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			buttonColor.Click += (s, e) =>
			{
				using (ColorDialog dialog = new ColorDialog { Color = pickedColor })
				{
					if (dialog.ShowDialog(this) == DialogResult.OK) buttonColor.BackColor = pickedColor = dialog.Color;
				}
			};
			buttonOk.Click += (s, e) =>
			{
				LineColor = pickedColor;
				LineThickness = (float)numericThickness.Value;
			};
		}

		public Color LineColor
		{
			get { return lineColor_; }
			set { lineColor_ = pickedColor = buttonColor.BackColor = value; }
		}
		Color lineColor_;

		public float LineThickness
		{
			get { return lineThickness_; }
			// The field keeps the value as given while the spinner shows it clamped to 1..10:
			// setting 12 shows 10, and LineThickness stays 12 until OK stores 10.
			set { lineThickness_ = value; numericThickness.Value = Math.Max(numericThickness.Minimum, Math.Min(numericThickness.Maximum, (decimal)value)); }
		}
		float lineThickness_;
	}
}
