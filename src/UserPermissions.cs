/*
 * Builds a small fixed-size dialog in code, with four check boxes set from the constructor's
 * arguments and OK and Cancel buttons. Pressing OK (or Enter) copies the boxes' states into the
 * public fields before the dialog closes with DialogResult.OK. Cancel, Escape or closing the
 * window leave those fields untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
	/// <summary>
	/// Written for the build (no file held it): the permissions dialog that UsersForm opens for the
	/// selected user. It shows the four permissions it is given and returns the user's choice.
	/// </summary>
	public class UserPermissions : Form
	{
		/// <summary>
		/// These fields start false and the constructor does not copy its arguments into them, so a
		/// caller should read them only after the dialog has returned DialogResult.OK.
		/// </summary>
		public bool Share;
		public bool Control;
		public bool Radio;
		public bool Ramp;

		CheckBox checkShare = new CheckBox();
		CheckBox checkControl = new CheckBox();
		CheckBox checkRadio = new CheckBox();
		CheckBox checkRamp = new CheckBox();

		public UserPermissions(bool share, bool control, bool radio, bool ramp)
		{
			Text = "JoinFS: Permissions";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(260, 160);

			checkShare.Text = "Share cockpit";
			checkShare.Checked = share;
			checkShare.SetBounds(12, 12, 236, 20);
			checkControl.Text = "Control";
			checkControl.Checked = control;
			checkControl.SetBounds(12, 36, 236, 20);
			checkRadio.Text = "Radio";
			checkRadio.Checked = radio;
			checkRadio.SetBounds(12, 60, 236, 20);
			checkRamp.Text = "Ramp";
			checkRamp.Checked = ramp;
			checkRamp.SetBounds(12, 84, 236, 20);

			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(92, 122, 75, 25);
			buttonOK.Click += new EventHandler(ButtonOKClick);
			Button buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(173, 122, 75, 25);

			Controls.AddRange(new System.Windows.Forms.Control[] { checkShare, checkControl, checkRadio, checkRamp, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// The button's OK result closes the form only after this Click handler has run, so the
		/// fields already hold the boxes' states by the time ShowDialog returns.
		/// </summary>
		void ButtonOKClick(object sender, EventArgs e)
		{
			Share = checkShare.Checked;
			Control = checkControl.Checked;
			Radio = checkRadio.Checked;
			Ramp = checkRamp.Checked;
		}
	}
}
