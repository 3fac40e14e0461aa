// About: the dialog Help > About opens (MainForm.cs: new About().ShowDialog()). No file of the first commit
// holds it; written in its plainest form: the program's name and version, and an OK button.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
	public class About : Form
	{
		public About()
		{
			Text = "About JoinFS";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(280, 110);

			Label label = new Label();
			label.Text = "JoinFS\nVersion " + Application.ProductVersion;
			label.Location = new Point(12, 12);
			label.Size = new Size(256, 50);
			Controls.Add(label);

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(193, 75);
			Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = ok;
		}
	}
}
