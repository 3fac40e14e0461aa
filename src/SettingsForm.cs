// SettingsForm: the dialog File > Settings opens (MainForm.cs: new SettingsForm(this).ShowDialog()). No file of
// the first commit holds it; written in its plainest form: it shows the settings the program reads (the
// ones its command-line options set, and the few others MainForm.cs reads) and writes them back on OK.
// MainForm.cs re-reads LowBandwidth after it closes; the others are read where they are used.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
	/// <summary>
	/// Lays out a label and an editor per setting in a two-column table, fills each editor from
	/// Settings when constructed, and writes every value back in OkClick. Cancel writes nothing.
	/// </summary>
	public class SettingsForm : Form
	{
		MainForm main;
		/// <summary>
		/// The table starts with zero rows; RowCount doubles as the index of the next free row and
		/// grows by one per added row.
		/// </summary>
		TableLayoutPanel table = new TableLayoutPanel();
		TextBox nickname = new TextBox();
		CheckBox hub = new CheckBox();
		TextBox hubName = new TextBox();
		TextBox hubAbout = new TextBox();
		TextBox hubVoip = new TextBox();
		TextBox hubEvent = new TextBox();
		TextBox hubAddress = new TextBox();
		NumericUpDown activityCircle = new NumericUpDown();
		NumericUpDown followDistance = new NumericUpDown();
		CheckBox atc = new CheckBox();
		TextBox atcAirport = new TextBox();
		CheckBox autoBroadcast = new CheckBox();
		CheckBox lowBandwidth = new CheckBox();
		CheckBox localPortEnabled = new CheckBox();
		NumericUpDown localPort = new NumericUpDown();
		CheckBox autoJoin = new CheckBox();
		CheckBox alwaysOnTop = new CheckBox();
		Button okButton = new Button();
		Button cancelButton = new Button();

		public SettingsForm(MainForm main)
		{
			this.main = main;

			Text = "JoinFS: Settings";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;

			table.ColumnCount = 2;
			table.AutoSize = true;
			table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			table.Padding = new Padding(8);
			table.Location = new Point(0, 0);

			// These limits equal the maxLength passed to ReadString below, so a longer stored
			// value is cut on load and typing cannot go past it.
			nickname.MaxLength = Network.MaxNicknameLength;
			hubName.MaxLength = Network.MaxHubNameLength;
			hubAbout.MaxLength = Network.MaxAboutLength;
			hubVoip.MaxLength = Network.MaxVoipLength;
			hubEvent.MaxLength = Network.MaxEventLength;
			hubAddress.MaxLength = Network.MaxAddressLength;
			atcAirport.MaxLength = 4;
			atcAirport.CharacterCasing = CharacterCasing.Upper;
			// Minimum stays at its default of 0, giving ranges of 0 to 255 and 0 to 10000; the
			// port runs from 1 to 65535.
			activityCircle.Maximum = 255;
			followDistance.Maximum = 10000;
			localPort.Minimum = 1;
			localPort.Maximum = 65535;

			AddRow("Nickname", nickname);
			AddRow("Hub", hub);
			AddRow("Hub name", hubName);
			AddRow("Hub about", hubAbout);
			AddRow("Hub VoIP", hubVoip);
			AddRow("Hub event", hubEvent);
			AddRow("Hub address", hubAddress);
			AddRow("Activity circle (nm)", activityCircle);
			AddRow("Follow distance (m)", followDistance);
			AddRow("ATC", atc);
			AddRow("ATC airport", atcAirport);
			AddRow("Auto broadcast", autoBroadcast);
			AddRow("Low bandwidth", lowBandwidth);
			AddRow("Local port enabled", localPortEnabled);
			AddRow("Local port", localPort);
			AddRow("Auto join", autoJoin);
			AddRow("Always on top", alwaysOnTop);

			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Click += new EventHandler(OkClick);
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.AutoSize = true;
			buttons.Controls.Add(okButton);
			buttons.Controls.Add(cancelButton);
			// The buttons go in column 1 of a row added after all the setting rows, so they sit
			// under the editors.
			table.Controls.Add(buttons, 1, table.RowCount);
			table.RowCount++;
			// Enter and Esc map to these buttons, and their DialogResult values close the dialog
			// with that result once the click has been handled.
			AcceptButton = okButton;
			CancelButton = cancelButton;
			Controls.Add(table);

			// Values are loaded only after MaxLength and the numeric ranges are set, so every
			// loaded value meets the same limits as typed input.
			nickname.Text = Settings.ReadString("Nickname", Network.MaxNicknameLength);
			// Flags are stored as 1 or 0, and only exactly 1 reads as checked: a missing value, 0
			// or 2 all leave the box clear.
			hub.Checked = Settings.ReadInt32("Hub", 0) == 1;
			hubName.Text = Settings.ReadString("HubName", Network.MaxHubNameLength);
			hubAbout.Text = Settings.ReadString("HubAbout", Network.MaxAboutLength);
			hubVoip.Text = Settings.ReadString("HubVoIP", Network.MaxVoipLength);
			hubEvent.Text = Settings.ReadString("HubEvent", Network.MaxEventLength);
			hubAddress.Text = Settings.ReadString("HubAddress", Network.MaxAddressLength);
			// The value is clamped before it is assigned, because setting Value outside Minimum to
			// Maximum throws; a stored 300 shows as 255 and a stored -5 as 0.
			activityCircle.Value = Math.Max(activityCircle.Minimum, Math.Min(activityCircle.Maximum, Settings.ReadInt32("ActivityCircle", 40)));
			followDistance.Value = Math.Max(followDistance.Minimum, Math.Min(followDistance.Maximum, Settings.ReadInt32("FollowDistance", 80)));
			atc.Checked = Settings.ReadInt32("Atc", 0) == 1;
			atcAirport.Text = Settings.ReadString("AtcAirport", 4);
			autoBroadcast.Checked = Settings.ReadInt32("AutoBroadcast", 0) == 1;
			lowBandwidth.Checked = Settings.ReadInt32("LowBandwidth", 0) == 1;
			localPortEnabled.Checked = Settings.ReadInt32("LocalPortEnabled", 0) == 1;
			// A missing port falls back to Network.DefaultPort, and a stored 0 is raised to the
			// minimum of 1.
			localPort.Value = Math.Max(localPort.Minimum, Math.Min(localPort.Maximum, Settings.ReadInt32("LocalPort", Network.DefaultPort)));
			autoJoin.Checked = Settings.ReadInt32("AutoJoin", 0) == 1;
			alwaysOnTop.Checked = Settings.ReadInt32("AlwaysOnTop", 0) == 1;
		}

		/// <summary>
		/// Puts the label in column 0 and the control in column 1 of the same row, then advances
		/// RowCount; text boxes get a width of 200 so they line up.
		/// </summary>
		void AddRow(string text, Control control)
		{
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			if (control is TextBox)
			{
				control.Width = 200;
			}
			table.Controls.Add(label, 0, table.RowCount);
			table.Controls.Add(control, 1, table.RowCount);
			table.RowCount++;
		}

		/// <summary>
		/// Writes every setting, changed or not, storing check boxes as 1 or 0; the numeric casts
		/// are exact because the controls keep whole values.
		/// </summary>
		void OkClick(object sender, EventArgs e)
		{
			Settings.WriteString("Nickname", nickname.Text);
			Settings.WriteInt32("Hub", hub.Checked ? 1 : 0);
			Settings.WriteString("HubName", hubName.Text);
			Settings.WriteString("HubAbout", hubAbout.Text);
			Settings.WriteString("HubVoIP", hubVoip.Text);
			Settings.WriteString("HubEvent", hubEvent.Text);
			Settings.WriteString("HubAddress", hubAddress.Text);
			Settings.WriteInt32("ActivityCircle", (int)activityCircle.Value);
			Settings.WriteInt32("FollowDistance", (int)followDistance.Value);
			Settings.WriteInt32("Atc", atc.Checked ? 1 : 0);
			Settings.WriteString("AtcAirport", atcAirport.Text);
			Settings.WriteInt32("AutoBroadcast", autoBroadcast.Checked ? 1 : 0);
			Settings.WriteInt32("LowBandwidth", lowBandwidth.Checked ? 1 : 0);
			Settings.WriteInt32("LocalPortEnabled", localPortEnabled.Checked ? 1 : 0);
			Settings.WriteInt32("LocalPort", (int)localPort.Value);
			Settings.WriteInt32("AutoJoin", autoJoin.Checked ? 1 : 0);
			Settings.WriteInt32("AlwaysOnTop", alwaysOnTop.Checked ? 1 : 0);
		}
	}
}
