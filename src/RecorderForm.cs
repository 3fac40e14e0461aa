/*
 * Shows what the current recording holds and lets the user start or stop recording from the
 * window's Recorder menu. UpdateList rebuilds the whole view from main.recorder while holding a
 * lock on the MainForm instance. The Record and Stop handlers take the same lock around their
 * recorder calls, so the list, the state line and the menu items come from one consistent
 * snapshot. Each handler calls UpdateList afterwards so the window shows the new state at once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
	/// <summary>
	/// The recorder window (View, Recorder): what the recording holds, and its Recorder menu with
	/// Record and Stop. Written for this version from MainForm's calls.
	/// </summary>
	public class RecorderForm : Form
	{
		private MainForm main;
		private IContainer components = null;
		private MainMenu menu;
		private MenuItem menuRecorder;
		private MenuItem menuRecord;
		private MenuItem menuStop;
		private Label stateLabel;
		private ListView objectsList;
		private ColumnHeader colTitle;
		private ColumnHeader colModel;
		private ColumnHeader colRecords;

		public RecorderForm(MainForm main)
		{
			InitializeComponent();
			this.main = main;
		}

		/// <summary>
		/// Refresh the list of recorded objects and the recorder's state.
		/// </summary>
		public void UpdateList()
		{
			// BeginUpdate holds off repainting while the list is cleared and refilled, so a long
			// recording does not flicker; every call rebuilds the list from scratch.
			objectsList.BeginUpdate();
			objectsList.Items.Clear();
			lock (main)
			{
				Recorder recorder = main.recorder;
				foreach (Recorder.ãúä entry in recorder.entries)
				{
					objectsList.Items.Add(new ListViewItem(new string[] { entry.title, entry.model, entry.count.ToString() }));
				}
				// Recording is tested first, so a recorder that reports both recording and playing
				// shows "Recording".
				string state = recorder.recording ? "Recording" : recorder.IsPlaying ? "Playing" : "Stopped";
				// F0 rounds the length to whole seconds, so 12.6 shows as "Recording, 3 objects,
				// 13 s".
				stateLabel.Text = state + ", " + recorder.entries.Count + " objects, " + recorder.Length.ToString("F0") + " s";
				// Both items are driven by IsOpen, so exactly one of Record and Stop is enabled at
				// any time.
				menuRecord.Enabled = !recorder.IsOpen;
				menuStop.Enabled = recorder.IsOpen;
			}
			objectsList.EndUpdate();
		}

		private void Menu_Record_Click(object sender, EventArgs e)
		{
			// a new recording replaces the one not yet saved
			main.PromptRecorderSave();
			lock (main)
			{
				main.recorder.Start(false);
			}
			// The flag is set on main after the lock is released.
			main.recordingNotClosed = true;
			UpdateList();
		}

		private void Menu_Stop_Click(object sender, EventArgs e)
		{
			lock (main)
			{
				main.recorder.Stop();
			}
			UpdateList();
		}

		private void RecorderForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// a user close only hides the window, so View, Recorder can show it again
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RecorderForm));
			this.menu = new MainMenu();
			this.menuRecorder = new MenuItem();
			this.menuRecord = new MenuItem();
			this.menuStop = new MenuItem();
			this.stateLabel = new Label();
			this.objectsList = new ListView();
			this.colTitle = new ColumnHeader();
			this.colModel = new ColumnHeader();
			this.colRecords = new ColumnHeader();
			this.SuspendLayout();

			this.menu.MenuItems.AddRange(new MenuItem[] { this.menuRecorder });
			this.menuRecorder.MenuItems.AddRange(new MenuItem[] { this.menuRecord, this.menuStop });
			resources.ApplyResources(this.menuRecorder, "Menu_Recorder");
			resources.ApplyResources(this.menuRecord, "Menu_Recorder_Record");
			this.menuRecord.Click += new EventHandler(this.Menu_Record_Click);
			resources.ApplyResources(this.menuStop, "Menu_Recorder_Stop");
			this.menuStop.Click += new EventHandler(this.Menu_Stop_Click);

			resources.ApplyResources(this.stateLabel, "Label_State");
			this.stateLabel.Dock = DockStyle.Top;
			this.stateLabel.Height = 24;
			this.stateLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.stateLabel.Name = "Label_State";

			resources.ApplyResources(this.colTitle, "ColTitle");
			this.colTitle.Width = 200;
			resources.ApplyResources(this.colModel, "ColModel");
			this.colModel.Width = 200;
			resources.ApplyResources(this.colRecords, "ColRecords");
			this.colRecords.Width = 70;
			this.objectsList.Columns.AddRange(new ColumnHeader[] { this.colTitle, this.colModel, this.colRecords });
			this.objectsList.Dock = DockStyle.Fill;
			this.objectsList.FullRowSelect = true;
			this.objectsList.View = View.Details;
			this.objectsList.Name = "List_Objects";

			resources.ApplyResources(this, "$this");
			this.ClientSize = new Size(480, 300);
			this.Controls.Add(this.objectsList);
			this.Controls.Add(this.stateLabel);
			this.Menu = this.menu;
			this.Name = "RecorderForm";
			this.FormClosing += new FormClosingEventHandler(this.RecorderForm_FormClosing);
			this.ResumeLayout(false);
		}
	}
}
