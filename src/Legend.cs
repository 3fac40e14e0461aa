// Legend: the colour legend MainForm.cs opens (LegendClick: new Legend().ShowDialog()). No file of the first
// commit holds it; written in its plainest form: what the colours of the Simulator and Network buttons mean,
// as MainForm.UI_UpdateStates and UI_UpdateButtons set them.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
	public class Legend : Form
	{
		public Legend()
		{
			Text = "JoinFS: Legend";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 150);

			AddRow(0, Color.Lime, "Connected");
			AddRow(1, Color.DarkOrange, "Waiting: looking for the simulator, or joining");
			AddRow(2, Color.Red, "Not connected / offline");

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(213, 115);
			Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = ok;
		}

		void AddRow(int row, Color colour, string text)
		{
			Panel swatch = new Panel();
			swatch.BackColor = colour;
			swatch.BorderStyle = BorderStyle.FixedSingle;
			swatch.Location = new Point(12, 12 + row * 32);
			swatch.Size = new Size(24, 24);
			Controls.Add(swatch);

			Label label = new Label();
			label.Text = text;
			label.Location = new Point(44, 16 + row * 32);
			label.Size = new Size(250, 20);
			Controls.Add(label);
		}
	}
}
