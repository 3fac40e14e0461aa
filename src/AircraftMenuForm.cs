using System;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
	/// <summary>
	/// Written for the build (no file held it): the broadcast options dialog that AircraftForm opens
	/// from its Broadcast column. It shows the aircraft's title and returns the four choices.
	/// </summary>
	public class AircraftMenuForm : Form
	{
		public bool broadcast;
		public bool tacPack;
		public bool broadcastTacPack;
		public bool autoBroadcast;

		CheckBox checkBroadcast = new CheckBox();
		CheckBox checkTacPack = new CheckBox();
		CheckBox checkBroadcastTacPack = new CheckBox();
		CheckBox checkAutoBroadcast = new CheckBox();

		/// <param name="title">The aircraft's title</param>
		/// <param name="option">Passed false by the one caller; nothing tells its use, so it changes nothing</param>
		/// <param name="alreadyBroadcasting">The aircraft is broadcast now</param>
		/// <param name="isTacPack">The title is on the TacPack list</param>
		/// <param name="savedTacPack">The BroadcastTacpack setting</param>
		/// <param name="savedAutoBroadcast">The AutoBroadcast setting</param>
		public AircraftMenuForm(string title, bool option, bool alreadyBroadcasting, bool isTacPack, bool savedTacPack, bool savedAutoBroadcast)
		{
			Text = "JoinFS: Aircraft";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 200);

			Label labelTitle = new Label();
			labelTitle.Text = title;
			labelTitle.AutoEllipsis = true;
			labelTitle.SetBounds(12, 12, 336, 20);

			checkBroadcast.Text = "Broadcast this aircraft";
			checkBroadcast.Checked = alreadyBroadcasting;
			checkBroadcast.SetBounds(12, 40, 336, 20);
			checkTacPack.Text = "This model is a TacPack aircraft";
			checkTacPack.Checked = isTacPack;
			checkTacPack.SetBounds(12, 64, 336, 20);
			checkBroadcastTacPack.Text = "Broadcast TacPack aircraft";
			checkBroadcastTacPack.Checked = savedTacPack;
			checkBroadcastTacPack.SetBounds(12, 88, 336, 20);
			checkAutoBroadcast.Text = "Broadcast aircraft automatically";
			checkAutoBroadcast.Checked = savedAutoBroadcast;
			checkAutoBroadcast.SetBounds(12, 112, 336, 20);

			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(192, 160, 75, 25);
			buttonOK.Click += new EventHandler(ButtonOKClick);
			Button buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(273, 160, 75, 25);

			Controls.AddRange(new Control[] { labelTitle, checkBroadcast, checkTacPack, checkBroadcastTacPack, checkAutoBroadcast, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		void ButtonOKClick(object sender, EventArgs e)
		{
			broadcast = checkBroadcast.Checked;
			tacPack = checkTacPack.Checked;
			broadcastTacPack = checkBroadcastTacPack.Checked;
			autoBroadcast = checkAutoBroadcast.Checked;
		}
	}
}
