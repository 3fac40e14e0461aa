using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JoinFS.Resources;
using System.Text.RegularExpressions;

namespace JoinFS
{
	/// <summary>
	/// The 'Edit' Matching form.
	/// </summary>
	public class EditSingleMatchingForm : Form
	{
		private MainForm main;
		/// <summary>
		/// Title and type of the incoming aircraft, used on load to look up any existing match.
		/// </summary>
		private string modelTitle;
		private int modelType;
		private IContainer components;
		private Label label1;
		private Label label2;
		private Button okButton;
		private Button cancelButton;
		private ComboBox typeCombo;
		private ComboBox variationCombo;
		private TextBox titleText;
		private TextBox replaceText;
		private Label label4;
		private Label label5;
		private TextBox filterText;
		private Label filterLabel;

		/// <summary>
		/// Get the title of the model to be replaced.
		/// </summary>
		/// <returns></returns>
		public string GetReplaceTitle()
		{
			return this.replaceText.Text;
		}
		/// <summary>
		/// Get the title of the selected substitute model.
		/// </summary>
		/// <returns></returns>
		public string GetSubstituteTitle()
		{
			return this.titleText.Text;
		}

		/// <summary>
		/// Refresh the drop-down containing the 'type' of aircraft.
		/// </summary>
		/// <param name="filter"></param>
		public void RefreshTypes(string filter)
		{
			// Words are split on single spaces. An empty filter, or doubled spaces, yields empty
			// words. IndexOf of an empty string returns 0, so those words match every model.
			string[] words = filter.Split(' ');

			typeCombo.Items.Clear();

			// Build list of types, because there is only one variation for each type, therefore
			// we have to extract the unique type names and create a list
			List<string> types = new List<string>();

			lock (this.main)
			{
				// Add all available titles (i.e. combinations of Type and Variation)
				foreach (Substitution.Model model in this.main.substitution.models)
				{
					// Every word must appear, case-insensitively, in the manufacturer, type or
					// variation, though each word may hit a different field. For "cessna 172", a
					// model with manufacturer "Cessna" and type "Cessna 172" passes.
					bool haveAll = true;
					foreach (string word in words)
					{
						bool have = false;

						// containment test
						if (model.manufacturer.IndexOf(word, System.StringComparison.OrdinalIgnoreCase) >= 0)
							have = true;
						if (model.type.IndexOf(word, System.StringComparison.OrdinalIgnoreCase) >= 0)
							have = true;
						if (model.variation.IndexOf(word, System.StringComparison.OrdinalIgnoreCase) >= 0)
							have = true;

						if (!have)
							haveAll = false;
					}

					if (haveAll)
						types.Add(model.type);
				}
			}

			// Now add the unique types to the drop-down
			foreach (String type in types)
			{
				// Many models share a type, so duplicates are dropped. The combo is sorted, so
				// insertion order does not matter.
				if (!typeCombo.Items.Contains(type))
					typeCombo.Items.Add(type);
			}
		}

		/// <summary>
		/// Refresh the drop-down with the variations that are available for the currently
		/// selected type.
		/// </summary>
		public void RefreshVariations()
		{
			variationCombo.Items.Clear();

			// Build list of variations
			List<string> variations = new List<string>();
			lock (this.main)
			{
				// Add available variations
				foreach (Substitution.Model model in this.main.substitution.models)
				{
					// Variations are not narrowed by the filter text, so every variation of the
					// selected type is listed. The type comparison is ordinal and case-sensitive.
					if (model.type.Equals(typeCombo.Text) &&
						!variationCombo.Items.Contains(model.variation))
					{
						variations.Add(model.variation);
					}
				}
			}

			// Now add all variations found
			foreach (String variation in variations)
			{
				if (!variationCombo.Items.Contains(variation))
					variationCombo.Items.Add(variation);
			}
		}

		/// <summary>
		/// Refresh the title of the model with the selected type and variation.
		/// </summary>
		public void RefreshTitle()
		{
			titleText.Text = "" ;
			string title = "";
			lock (this.main)
			{
				// Find the model with the selected type and variation
				foreach (Substitution.Model model in this.main.substitution.models)
				{
					// If several models share the type and variation, the last one found wins.
					// With none, the title is left empty.
					if (model.type.Equals(typeCombo.Text) &&
						model.variation.Equals(variationCombo.Text))
					{
						title = model.title;
					}
				}
			}
			titleText.Text = title;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="main"></param>
		/// <param name="modelTitle"></param>
		/// <param name="modelType"></param>
		public EditSingleMatchingForm(MainForm main, string modelTitle, int modelType)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			this.main = main;
			this.modelTitle = modelTitle;
			this.modelType = modelType;
		}

		/// <summary>
		/// Handle control on the type combo changing.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Combo_Type_SelectedValueChanged(object sender, EventArgs e)
		{
			// The user selected a new aircraft type, so refresh the variations that are
			// available.
			RefreshVariations();

			// Now select the first item
			if (variationCombo.Items.Count > 0)
				variationCombo.SelectedIndex = 0;
		}

		/// <summary>
		/// Handle control on the variation combo changing.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Combo_Variation_SelectedValueChanged(object sender, EventArgs e)
		{
			RefreshTitle();
		}

		/// <summary>
		/// Handle control on the filter text box changing.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Text_Filter_TextChanged(object sender, EventArgs e)
		{
			RefreshTypes(this.filterText.Text);

			// Now select the first item
			if (typeCombo.Items.Count > 0)
				typeCombo.SelectedIndex = 0;
		}

		/// <summary>
		/// Handle form load.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EditSingleMatchingForm_Load(object sender, EventArgs e)
		{
			// All types must be listed before one can be selected below, because a DropDownList
			// only accepts text that is one of its items.
			RefreshTypes("");
			this.replaceText.Text = modelTitle;

			// Find existing record (if any) for this model
			string matchTitle;
			Substitution.Type matchType;
			lock (this.main)
			{
				// Match runs under the lock because it reads the shared substitution data.
				this.main.substitution.Match(modelTitle, modelType, out matchTitle, out matchType);
			}

			Substitution.Model  found = null;
			lock (this.main)
			{
				// If Match leaves matchTitle null, Equals returns false for every model and the
				// no-match branch runs.
				found = this.main.substitution.models.Find(m => m.title.Equals(matchTitle, System.StringComparison.OrdinalIgnoreCase));
			}

			if (found != null)
			{
				// We have a match

				this.typeCombo.Text = found.type;
				// The type must be set first, because its change handler repopulates the
				// variations and selects the first one, which this line then overrides.
				this.variationCombo.Text = found.variation;
				// Set directly so the shown title is the matched model's, even if another model
				// shares its type and variation.
				this.titleText.Text = found.title;
			}
			else
			{
				// No match - default to the first available type
				if (typeCombo.Items.Count > 0)
					typeCombo.SelectedIndex = 0;
			}
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditSingleMatchingForm));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.typeCombo = new System.Windows.Forms.ComboBox();
			this.variationCombo = new System.Windows.Forms.ComboBox();
			this.titleText = new System.Windows.Forms.TextBox();
			this.replaceText = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.filterText = new System.Windows.Forms.TextBox();
			this.filterLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// Button_OK
			// 
			resources.ApplyResources(this.okButton, "Button_OK");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "Button_OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// Button_Cancel
			// 
			resources.ApplyResources(this.cancelButton, "Button_Cancel");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "Button_Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// Combo_Type
			// 
			resources.ApplyResources(this.typeCombo, "Combo_Type");
			this.typeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.typeCombo.FormattingEnabled = true;
			this.typeCombo.Name = "Combo_Type";
			this.typeCombo.Sorted = true;
			this.typeCombo.SelectedValueChanged += new System.EventHandler(this.Combo_Type_SelectedValueChanged);
			// 
			// Combo_Variation
			// 
			resources.ApplyResources(this.variationCombo, "Combo_Variation");
			this.variationCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.variationCombo.FormattingEnabled = true;
			this.variationCombo.Name = "Combo_Variation";
			this.variationCombo.Sorted = true;
			this.variationCombo.SelectedValueChanged += new System.EventHandler(this.Combo_Variation_SelectedValueChanged);
			// 
			// Text_Title
			// 
			resources.ApplyResources(this.titleText, "Text_Title");
			this.titleText.Name = "Text_Title";
			this.titleText.ReadOnly = true;
			// 
			// Text_Replace
			// 
			resources.ApplyResources(this.replaceText, "Text_Replace");
			this.replaceText.Name = "Text_Replace";
			this.replaceText.ReadOnly = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// Text_Filter
			// 
			resources.ApplyResources(this.filterText, "Text_Filter");
			this.filterText.Name = "Text_Filter";
			this.filterText.TextChanged += new System.EventHandler(this.Text_Filter_TextChanged);
			// 
			// Label_Filter
			// 
			resources.ApplyResources(this.filterLabel, "Label_Filter");
			this.filterLabel.Name = "Label_Filter";
			// 
			// EditSingleMatchingForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.filterLabel);
			this.Controls.Add(this.filterText);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.replaceText);
			this.Controls.Add(this.titleText);
			this.Controls.Add(this.variationCombo);
			this.Controls.Add(this.typeCombo);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditSingleMatchingForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.EditSingleMatchingForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
