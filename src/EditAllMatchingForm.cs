using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using JoinFS.Resources;

namespace JoinFS
{
	/// <summary>
	/// "Edit All Matching" form.
	/// </summary>
	public class EditAllMatchingForm : Form
	{
		/// <summary>
		/// One grid row: the original model title and the title of the model substituted for it.
		/// </summary>
		private class SubstitutionItem
		{
			public string title;
			public string substituteTitle;

			public SubstitutionItem(string title, string substituteTitle)
			{
				this.title = title;
				this.substituteTitle = substituteTitle;
			}
		}

		private MainForm main;
		private IContainer components = null;
		private Label label2;
		private Button removeButton;
		private Button substituteButton;
		private DataGridView substitutionsGrid;
		/// <summary>
		/// Parallel to the grid rows, so row index i maps to titles[i]. Both are rebuilt together
		/// in RefreshSubstitutions.
		/// </summary>
		private List<string> titles = new List<string>(); // list of model titles in the data grid, for correlation with selection
		private Label label1;
		private Label simulatorLabel;
		private DataGridViewTextBoxColumn colOriginalModel;
		private DataGridViewTextBoxColumn colSubstituteModel;
		private int heightMargin = 300;   // height - grid height (determined empirically)
		private int widthMargin = 100;   // width - grid width (determined empirically)
		private List<SubstitutionItem> items = new List<SubstitutionItem>(); // list of model titles and names in the data grid, for data entry

		public EditAllMatchingForm(MainForm main)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			this.main = main;

			// Margins are measured from the laid-out form and replace the defaults above, and
			// Resize keeps them constant. For a 600-high form with a 300-high grid the margin is
			// 300, so stretching the form to 800 makes the grid 500.
			this.heightMargin = this.Height - substitutionsGrid.Height;
			this.widthMargin = this.Width - substitutionsGrid.Width;
		}

		/// <summary>
		/// Work out the title of the aircraft the user has selected in the Edit list.
		/// </summary>
		/// <returns>Title of target aircraft, or null.</returns>
		private string GetSelectedTitle()
		{
			// Returns null only when the grid is empty. With no row selected, or an index past the
			// list, it falls back to the first title, so the buttons act on row 0.
			string selected = null;

			if (substitutionsGrid.SelectedRows.Count > 0)
			{
				// Look up the row number
				int index = substitutionsGrid.SelectedRows[0].Index;
				if (index >= 0 && index < titles.Count)
				{
					selected = titles[index];
				}
			}

			if (selected == null && titles.Count > 0)
			{
				// Select the first one
				selected = titles[0];
			}

			return selected;
		}

		/// <summary>
		/// Function to refresh the list of substitutions.
		/// </summary>
		public void RefreshSubstitutions()
		{
			// Find out the current selection so we don't lose it on refresh
			string selected = GetSelectedTitle();

			lock (this.main)
			{
				if (this.main.sim.ðéâóîþñîü)
				{
					simulatorLabel.Text = this.main.sim.appTitle() ;
					
				}
				else
				{
					simulatorLabel.Text = Strings.NotConnected;
				}
			}

			// Empty the list, rebuilding from scratch
			substitutionsGrid.Rows.Clear();
			// Cleared only after the selection was read above, otherwise the selection would be
			// lost.
			titles.Clear();
			this.items.Clear();

			// Loaded models come first, in the order loadedModels enumerates them, then every
			// other substituted title in alphabetical order.
			lock (this.main)
			{
				// Sort titles
				List<string> sortedTitles = new List<string>(this.main.substitution.substitutions.Keys);
				sortedTitles.Sort();

				// First the loaded ones
				foreach (KeyValuePair<int, string> loaded in this.main.substitution.loadedModels)
				{
					string loadedTitle = loaded.Value;
					if (this.main.substitution.substitutions.ContainsKey(loadedTitle))
					{
						this.items.Add(new SubstitutionItem(loadedTitle, this.main.substitution.substitutions[loadedTitle].title));
					}
				}

				// Next the undloaded ones
				foreach (string title in sortedTitles)
				{
					// Skips titles already listed in the loaded group.
					if (!this.main.substitution.loadedModels.ContainsValue(title))
					{
						this.items.Add(new SubstitutionItem(title, this.main.substitution.substitutions[title].title));
					}
				}
			}

			// Now re-fill it
			foreach (SubstitutionItem item in this.items)
			{
				substitutionsGrid.Rows.Add(new object[] { item.title, item.substituteTitle });
				titles.Add(item.title);
			}

			// Restore the selection
			for (int i = 0; i < this.titles.Count && i < this.substitutionsGrid.Rows.Count; i++)
			{
				// When nothing was selected, selected is null and Equals returns false, so no row
				// is selected here.
				if (this.titles[i].Equals(selected))
				{
					this.substitutionsGrid.Rows[i].Selected = true;
				}
			}

			RefreshButtons();
		}

		/// <summary>
		/// Refresh the buttons based on the selection.
		/// </summary>
		private void RefreshButtons()
		{
			// By default disable everything
			this.substituteButton.Enabled = false;
			this.removeButton.Enabled = false;

			// Get selection and enable buttons as appropriate
			string selected = this.GetSelectedTitle();
			if (selected != null)
			{
				this.substituteButton.Enabled = true;

				lock (this.main)
				{
					// A substitution whose model is currently loaded can be changed but not
					// removed.
					if (!this.main.substitution.loadedModels.ContainsValue(selected))
					{
						this.removeButton.Enabled = true;
					}
				}
			}
		}

		#region Event Handlers

		/// <summary>
		/// Handle form Load.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EditAllMatchingForm_Load(object sender, EventArgs e)
		{
			// Position the dialog
			int x = Settings.ReadInt32("EditAllMatchingFormX", -1);
			int y = Settings.ReadInt32("EditAllMatchingFormY", -1);
			int width = Settings.ReadInt32("EditAllMatchingFormW", this.Width);
			int height = Settings.ReadInt32("EditAllMatchingFormH", this.Height);

			// -1 means no position has been saved yet, so the designer's start position stays.
			if (x != -1 || y != -1)
			{
				bool offScreen = true;
				foreach (Screen screen in Screen.AllScreens)
				{
					// The saved bounds must lie wholly inside one screen's working area. A window
					// spanning two monitors counts as off-screen.
					if (screen.WorkingArea.Contains(new Rectangle(x, y, width, height)))
					{
						offScreen = false;
					}
				}

				if (offScreen)
				{
					// Off-screen - restore to default position
					this.StartPosition = FormStartPosition.WindowsDefaultBounds;
				}
				else
				{
					// On-screen, so use as-is
					this.StartPosition = FormStartPosition.Manual;

					this.Location = new Point(x, y);
					this.Width = width;
					this.Height = height;
				}
			}

			RefreshSubstitutions();
		}

		/// <summary>
		/// Handle form Closing.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EditAllMatchingForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Save the position of the dialog
			Settings.WriteInt32("EditAllMatchingFormX", Location.X);
			Settings.WriteInt32("EditAllMatchingFormY", Location.Y);
			Settings.WriteInt32("EditAllMatchingFormW", this.Width);
			Settings.WriteInt32("EditAllMatchingFormH", this.Height);

			// The close event causes the dialog to be destroyed and lost,
			// therefore intercept the close, and hide the dialog instead
			// (the parent form then causes it to be re-shown each time
			// when needed)
			if (e.CloseReason == CloseReason.UserClosing)
			{
				// Only a user close is turned into a hide. Other close reasons, such as
				// application exit, let the form be disposed. The bounds above are saved either
				// way.
				e.Cancel = true;
				Hide();
			}
		}

		/// <summary>
		/// Handle request to create a substitution.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Button_Substitute_Click(object sender, EventArgs e)
		{
			string selected = this.GetSelectedTitle();
			// The grid is rebuilt only when Substitute reports a change.
			if (selected != null && this.main.substitution.Substitute(selected, this.main.substitution.GetModelType(selected)))
			{
				// Updated, so refresh the substitutions
				this.RefreshSubstitutions();
			}
		}

		/// <summary>
		/// Handle request to delete a substitution.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Button_Remove_Click(object sender, EventArgs e)
		{
			string selected = this.GetSelectedTitle();
			if (selected != null)
			{
				DialogResult result = MessageBox.Show(
					"Permanently remove substitution for '" + selected + "'?",
					"JoinFS: Substitution", MessageBoxButtons.YesNo);
				if (result == DialogResult.Yes)
				{
					lock (this.main)
					{
						// Remove from list
						this.main.substitution.substitutions.Remove(selected);
						this.main.substitution.Save();

						// Called after the entry is removed and saved, under the same lock, so the
						// refresh sees the list without it.
						this.main.sim.RemoveObjects(selected);
					}

					this.RefreshSubstitutions();
				}
			}
		}

		private void EditAllMatchingForm_Resize(object sender, EventArgs e)
		{
			// The form is being resized, so resize the grid to match
			this.substitutionsGrid.Height = this.Height - this.heightMargin;
			this.substitutionsGrid.Width = this.Width - this.widthMargin;
		}

		/// <summary>
		/// The buttons depend on which row is selected, so they are re-evaluated on every cell
		/// click.
		/// </summary>
		private void DataGrid_Substitutions_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Row select, or select across
			this.RefreshButtons();
		}

		private void EditAllMatchingForm_Activated(object sender, EventArgs e)
		{
			// AlwaysOnTop is read on each activation, so a change to the setting applies without
			// reopening the form.
			if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
			{
				this.TopMost = true;
			}
			else
			{
				this.TopMost = false;
			}
		}

		private void EditAllMatchingForm_Deactivate(object sender, EventArgs e)
		{
			if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
			{
				this.TopMost = true;
				// With AlwaysOnTop set, the form stays on top when it loses focus.
			}
			else
			{
				this.TopMost = false;
			}
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if (disposing && ( components != null ))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAllMatchingForm));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			this.label2 = new System.Windows.Forms.Label();
			this.removeButton = new System.Windows.Forms.Button();
			this.substituteButton = new System.Windows.Forms.Button();
			this.substitutionsGrid = new System.Windows.Forms.DataGridView();
			this.label1 = new System.Windows.Forms.Label();
			this.simulatorLabel = new System.Windows.Forms.Label();
			this.colOriginalModel = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colSubstituteModel = new System.Windows.Forms.DataGridViewTextBoxColumn();

			((System.ComponentModel.ISupportInitialize)(this.substitutionsGrid)).BeginInit();
			this.SuspendLayout();

			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";

			resources.ApplyResources(this.removeButton, "Button_Remove");
			this.removeButton.Name = "Button_Remove";
			this.removeButton.UseVisualStyleBackColor = true;
			this.removeButton.Click += new System.EventHandler(this.Button_Remove_Click);

			resources.ApplyResources(this.substituteButton, "Button_Substitute");
			this.substituteButton.Name = "Button_Substitute";
			this.substituteButton.UseVisualStyleBackColor = true;
			this.substituteButton.Click += new System.EventHandler(this.Button_Substitute_Click);

			resources.ApplyResources(this.substitutionsGrid, "DataGrid_Substitutions");
			this.substitutionsGrid.AllowUserToAddRows = false;
			this.substitutionsGrid.AllowUserToDeleteRows = false;
			this.substitutionsGrid.AllowUserToResizeColumns = false;
			this.substitutionsGrid.AllowUserToResizeRows = false;
			this.substitutionsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.substitutionsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.substitutionsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colOriginalModel,
            this.colSubstituteModel});
			this.substitutionsGrid.MultiSelect = false;
			this.substitutionsGrid.Name = "DataGrid_Substitutions";
			this.substitutionsGrid.ReadOnly = true;
			this.substitutionsGrid.RowHeadersVisible = false;
			this.substitutionsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.substitutionsGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGrid_Substitutions_CellClick);

			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";

			resources.ApplyResources(this.simulatorLabel, "Label_Simulator");
			this.simulatorLabel.Name = "Label_Simulator";

			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			this.colOriginalModel.DefaultCellStyle = dataGridViewCellStyle1;
			resources.ApplyResources(this.colOriginalModel, "ColOriginalModel");
			this.colOriginalModel.MaxInputLength = 128;
			this.colOriginalModel.Name = "ColOriginalModel";
			this.colOriginalModel.ReadOnly = true;
			this.colOriginalModel.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colOriginalModel.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			this.colSubstituteModel.DefaultCellStyle = dataGridViewCellStyle2;
			resources.ApplyResources(this.colSubstituteModel, "ColSubstituteModel");
			this.colSubstituteModel.MaxInputLength = 128;
			this.colSubstituteModel.Name = "ColSubstituteModel";
			this.colSubstituteModel.ReadOnly = true;
			this.colSubstituteModel.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colSubstituteModel.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;

			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.simulatorLabel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.substitutionsGrid);
			this.Controls.Add(this.substituteButton);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.label2);
			this.Name = "EditAllMatchingForm";
			this.Activated += new System.EventHandler(this.EditAllMatchingForm_Activated);
			this.Deactivate += new System.EventHandler(this.EditAllMatchingForm_Deactivate);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EditAllMatchingForm_FormClosing);
			this.Load += new System.EventHandler(this.EditAllMatchingForm_Load);
			this.Resize += new System.EventHandler(this.EditAllMatchingForm_Resize);

			((System.ComponentModel.ISupportInitialize)(this.substitutionsGrid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
