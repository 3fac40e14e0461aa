using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
	/// <summary>
	/// This form is displayed once when first connected to a server, but only
	/// if the user hasn't disabled it. The user can select what their default
	/// model should be.
	/// </summary>
	public class DefaultModelForm : Form
	{
		#region Members
		/// <summary>
		/// Must be non-null before the form loads, because every list method reads through it.
		/// </summary>
		private MainForm host = null; //For outside resources
		private string registration = "";
		#endregion

		#region Auto-generated (Init Components and Members)
		private System.ComponentModel.IContainer components = null;
		private Label label5;
		private Label label4;
		private TextBox Text_Title;
		private ComboBox Combo_Variation;
		private ComboBox Combo_Type;

		private Button Button_OK;
		private Label label2;
		private Label label1;
		private Label Label_TypeRole;
		private Label Label_Filter;
		private TextBox Text_Filter;
		#endregion
		
		#region Accessors
		public string GetTitle()
		{
			return Text_Title.Text;
		}
		#endregion

		#region Constructor
		public DefaultModelForm(MainForm host, string registration)
		{
			InitializeComponent();
			this.host = host;
			this.registration = registration;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Filter the type list.
		/// </summary>
		public void FilterTypes(string filter)
		{
			//Divide the input string into seperate terms
			string[] terms = filter.Split(' ');

			//Reset list
			Combo_Type.Items.Clear();

			//For each model, make sure it matches the given terms
			bool matched;
			// A model is listed only if every term appears, ignoring case, in at least one of its
			// three strings. Split(' ') turns double spaces into empty terms. IndexOf("") returns
			// 0, so an empty term matches everything: "cessna  172" filters the same as "cessna
			// 172", and "" lists every type.
			bool termFound;
			foreach(Substitution.Model model in host.substitution.models)
			{
				matched = true;
				foreach(string term in terms)
				{
					termFound = false;

					//Check the three strings
					if(model.manufacturer.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
						termFound = true;
					if(model.type.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
						termFound = true;
					if(model.variation.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
						termFound = true;

					//If term not matched, leave model out
					if(!termFound)
						matched = false;
				}
				// Many models share a type. Items.Contains compares exactly, so "C172" and "c172"
				// would both be listed.
				if(matched)
				{
					//Check that the type hasn't already been added
					if(!Combo_Type.Items.Contains(model.type))
						Combo_Type.Items.Add(model.type);
				}
			}
		}

		/// <summary>
		/// A new type has been selected, therefore the variations will change.
		/// </summary>
		public void UpdateVariations()
		{
			//Refresh list
			Combo_Variation.Items.Clear();

			//Add any models the same as the type
			foreach(Substitution.Model model in host.substitution.models)
			{
				// Equals is case-sensitive here, unlike the filter.
				if(model.type.Equals(Combo_Type.Text) &&
					!Combo_Variation.Items.Contains(model.variation))
				{
				    Combo_Variation.Items.Add(model.variation);
				}
			}
		}

		/// <summary>
		/// A variation has been selected, the title will be updated.
		/// </summary>
		public void UpdateTitle()
		{
			//Reset
			Text_Title.Text = "";

			//Find title corresponding to both type and variation
			foreach(Substitution.Model model in host.substitution.models)
			{
				// When several models share type and variation, the last one in the list sets the
				// title.
				if(model.type.Equals(Combo_Type.Text) &&
					model.variation.Equals(Combo_Variation.Text))
				{
					Text_Title.Text = model.title;
				}
			}
		}
		#endregion
		#region Events-Form
		private void Combo_Type_SelectedValueChanged(object sender, EventArgs e)
		{
			//Refresh list
			UpdateVariations();
			// Setting SelectedIndex raises Combo_Variation_SelectedValueChanged, which updates the
			// title.
			if(Combo_Variation.Items.Count > 0)
				Combo_Variation.SelectedIndex = 0;
		}

		private void Combo_Variation_SelectedValueChanged(object sender, EventArgs e)
		{
			//Update title variation
			UpdateTitle();
		}

		/// <summary>
		/// The filter text has changed, update the type list accordingly.
		/// </summary>
		private void Text_Filter_TextChanged(object sender, EventArgs e)
		{
			//Filter type field
			FilterTypes(Text_Filter.Text);

			//Set index to first item (if there is one)
			if(Combo_Type.Items.Count > 0)
				Combo_Type.SelectedIndex = 0;
		}

		/// <summary>
		/// Set up the form to its initial state.
		/// </summary>
		private void DefaultModelForm_Load(object sender, EventArgs e)
		{
			//Use aircraft reg as a label for which aircraft this
			//form is representing (useful when joining a flight)
			Label_TypeRole.Text = registration;

			//Set the filter to blank
			FilterTypes("");

			//Select the model corresponding to the user's aircraft title
			Substitution.Model model = null;
			// A model stored for this registration wins. Otherwise the first model whose type
			// contains "172", compared case-sensitively, is used.
			if(host.substitution.substitutions.ContainsKey(registration))
			{
				//Found
				model = host.substitution.substitutions[registration];
			}
			else //Look for first matching 172 model
			{
				model = host.substitution.models.Find(
					delegate(Substitution.Model m) { return m.type.Contains("172"); }
				);
			}

			if(model != null)
			{
				//Found it, use that
				Combo_Type.Text = model.type;
				// This must follow the type: setting Combo_Type.Text raises SelectedValueChanged,
				// which rebuilds the variation list and selects its first entry. Setting the
				// variation afterwards overrides that choice, and the title is then set directly.
				Combo_Variation.Text = model.variation;
				Text_Title.Text = model.title;
			}
			else //Select default
			{
				// Selecting an index starts the same chain that fills the variations and the
				// title.
				if(Combo_Type.Items.Count > 0)
					Combo_Type.SelectedIndex = 0;
			}
		}
		#endregion

		#region Init Components
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefaultModelForm));
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.Text_Title = new System.Windows.Forms.TextBox();
			this.Combo_Variation = new System.Windows.Forms.ComboBox();
			this.Combo_Type = new System.Windows.Forms.ComboBox();
			this.Button_OK = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.Label_TypeRole = new System.Windows.Forms.Label();
			this.Label_Filter = new System.Windows.Forms.Label();
			this.Text_Filter = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// Text_Title
			// 
			resources.ApplyResources(this.Text_Title, "Text_Title");
			this.Text_Title.Name = "Text_Title";
			this.Text_Title.ReadOnly = true;
			// 
			// Combo_Variation
			// 
			this.Combo_Variation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Combo_Variation.FormattingEnabled = true;
			resources.ApplyResources(this.Combo_Variation, "Combo_Variation");
			this.Combo_Variation.Name = "Combo_Variation";
			this.Combo_Variation.Sorted = true;
			this.Combo_Variation.SelectedValueChanged += new System.EventHandler(this.Combo_Variation_SelectedValueChanged);
			// 
			// Combo_Type
			// 
			this.Combo_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Combo_Type.FormattingEnabled = true;
			resources.ApplyResources(this.Combo_Type, "Combo_Type");
			this.Combo_Type.Name = "Combo_Type";
			this.Combo_Type.Sorted = true;
			this.Combo_Type.SelectedValueChanged += new System.EventHandler(this.Combo_Type_SelectedValueChanged);
			// 
			// Button_OK
			// 
			this.Button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.Button_OK, "Button_OK");
			this.Button_OK.Name = "Button_OK";
			this.Button_OK.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// Label_TypeRole
			// 
			resources.ApplyResources(this.Label_TypeRole, "Label_TypeRole");
			this.Label_TypeRole.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label_TypeRole.Name = "Label_TypeRole";
			// 
			// Label_Filter
			// 
			resources.ApplyResources(this.Label_Filter, "Label_Filter");
			this.Label_Filter.Name = "Label_Filter";
			// 
			// Text_Filter
			// 
			resources.ApplyResources(this.Text_Filter, "Text_Filter");
			this.Text_Filter.Name = "Text_Filter";
			this.Text_Filter.TextChanged += new System.EventHandler(this.Text_Filter_TextChanged);
			// 
			// DefaultModelForm
			// 
			this.AcceptButton = this.Button_OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Label_Filter);
			this.Controls.Add(this.Text_Filter);
			this.Controls.Add(this.Label_TypeRole);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.Text_Title);
			this.Controls.Add(this.Combo_Variation);
			this.Controls.Add(this.Combo_Type);
			this.Controls.Add(this.Button_OK);
			this.Controls.Add(this.label2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DefaultModelForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.DefaultModelForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
