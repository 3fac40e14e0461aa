using System;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
	/// <summary>
	/// Written for the build (no file held it): the monitor window of the View menu. It shows the
	/// last lines the main window logged (MainForm.LogLine, kept by the activity log), newest last.
	/// </summary>
	public class MonitorForm : Form
	{
		MainForm main;

		TextBox textLines = new TextBox();

		public MonitorForm(MainForm main)
		{
			this.main = main;

			Text = "JoinFS: Monitor";
			ClientSize = new Size(600, 300);
			textLines.Multiline = true;
			textLines.ReadOnly = true;
			textLines.WordWrap = false;
			textLines.ScrollBars = ScrollBars.Both;
			textLines.Dock = DockStyle.Fill;
			Controls.Add(textLines);

			Load += new EventHandler(MonitorForm_Load);
			FormClosing += new FormClosingEventHandler(MonitorForm_FormClosing);
		}

		/// <summary>
		/// The main window's periodic update (5 s timer): shows the lines logged so far.
		/// </summary>
		public void UpdateDisplay()
		{
			string text = "";
			lock (main)
			{
				if (main.activitylog != null)
				{
					text = string.Join(Environment.NewLine, main.activitylog.Lines.ToArray());
				}
			}
			if (!textLines.Text.Equals(text))
			{
				textLines.Text = text;
				textLines.SelectionStart = text.Length;
				textLines.ScrollToCaret();
			}
		}

		void MonitorForm_Load(object sender, EventArgs e)
		{
			UpdateDisplay();
		}

		void MonitorForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A user close only hides the window, so the View menu can show it again.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}
	}
}
