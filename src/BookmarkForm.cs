using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
	/// <summary>
	/// This form allows the user to Add a bookmark or Modify an existing one.
	/// </summary>
	public class BookmarkForm : Form
	{
		#region Members
		public string BookmarkName = "";
		public string Address = "";
		public string Port = "";
		#endregion

		#region Constructor
		public BookmarkForm(string name, string address, string port)
		{
			InitializeComponent();

			//Duplicate values from last time read out for user
			Text_Name.Text = name;
			// The box shows the address after æãùúÿæë.ÿùúàîâáô. Button_OK_Click stores it after
			// æãùúÿæë.õåéäãòãñ, so the stored Address is never the raw box text.
			Text_Address.Text = æãùúÿæë.ÿùúàîâáô(address);
			Text_Port.Text = port;
		}
		#endregion
		#region Events-Form
		/// <summary>
		/// Called when OK clicked. Store values so outside world can check that they are valid.
		/// </summary>
		private void Button_OK_Click(object sender, EventArgs e)
		{
			// Button_OK has DialogResult.OK, so the form closes with OK even when the values are
			// bad. The caller must run AreValuesValid afterwards.
			BookmarkName = Text_Name.Text; //Check done later
			Address = æãùúÿæë.õåéäãòãñ(Text_Address.Text); //Check done later
			Port = Text_Port.Text; //Check done later
		}
		#endregion
		#region Methods-public
		/// <summary>
		/// Make sure passed params are valid
		/// </summary>
		public bool AreValuesValid()
		{
			new øäùíèêîÿü.þîÿüóëçã();

			// Checks run in the order name, address, port. The first failure shows one message and
			// returns false.
			if(BookmarkName.Length > 0)
			{
				//Name can't contain "=" character
				if(BookmarkName.Contains("="))
				{
					MessageBox.Show("Bookmark names cannot contain an '=' character", "JoinFS: Bookmarks");
					return false;
				}
			}
			else //Name is empty, not a valid entry
			{
				MessageBox.Show("An empty bookmark name is invalid", "JoinFS: Bookmarks");
				return false;
			}

			//Legal symbols include: letters, number, dash and period
			if(Address.Length > 0)
			{
				System.Text.RegularExpressions.Regex outRegexp =
					new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9.-]*$");
				if(!outRegexp.IsMatch(Address))
				{
					MessageBox.Show("Invalid address: '" + Address +
						"'. Can only cantain letters, numbers, hyphen and period symbols.", "JoinFS: Bookmarks");
					return false;
				}
			}
			else //Server is empty, not a valid entry
			{
				MessageBox.Show("An empty address is invalid.", "JoinFS: Bookmarks");
				return false;
			}

			int portNumber;
			// An empty port counts as valid. "0" and "65536" are rejected and "65535" is accepted.
			// int.TryParse also takes " 80" and "+80".
			if(Port.Length > 0) //Can be empty
			{
				//Make sure port number is in the valid range
				if(!int.TryParse(Port, out portNumber) || portNumber < 1 || portNumber > 65535)
				{
					MessageBox.Show("Invalid port number: '" + Port +
						"'. Needs to be in the range 1-65535", "JoinFS: Bookmarks");
					return false;
				}
			}

			//Everything is valid! :)
			return true;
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
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(BookmarkForm));
			this.Button_Cancel = new System.Windows.Forms.Button();
			this.Button_OK = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.Text_Name = new System.Windows.Forms.TextBox();
			this.Text_Address = new System.Windows.Forms.TextBox();
			this.Text_Port = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			//
			// Button_Cancel
			//
			resources.ApplyResources(this.Button_Cancel, "Button_Cancel");
			this.Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Button_Cancel.Name = "Button_Cancel";
			this.Button_Cancel.UseVisualStyleBackColor = true;
			//
			// Button_OK
			//
			resources.ApplyResources(this.Button_OK, "Button_OK");
			this.Button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Button_OK.Name = "Button_OK";
			this.Button_OK.UseVisualStyleBackColor = true;
			this.Button_OK.Click += new System.EventHandler(this.Button_OK_Click);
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
			// label3
			//
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			//
			// Text_Name
			//
			resources.ApplyResources(this.Text_Name, "Text_Name");
			this.Text_Name.Name = "Text_Name";
			//
			// Text_Address
			//
			resources.ApplyResources(this.Text_Address, "Text_Address");
			this.Text_Address.Name = "Text_Address";
			//
			// Text_Port
			//
			resources.ApplyResources(this.Text_Port, "Text_Port");
			this.Text_Port.Name = "Text_Port";
			//
			// BookmarkForm
			//
			this.AcceptButton = this.Button_OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Button_Cancel;
			this.Controls.Add(this.Text_Port);
			this.Controls.Add(this.Text_Address);
			this.Controls.Add(this.Text_Name);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.Button_OK);
			this.Controls.Add(this.Button_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "BookmarkForm";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Init Members
		private Button Button_Cancel;
		private Button Button_OK;
		private Label label1;
		private Label label2;
		private Label label3;
		private TextBox Text_Name;
		private TextBox Text_Address;
		private TextBox Text_Port;

		private System.ComponentModel.IContainer components;
		#endregion

	}

	/// <summary>
	/// Written for the build: the address pair the dialog calls, which the other bookmark lists call
	/// on Network's statics (shown in the box: the encoded form; stored: the decoded address).
	/// </summary>
	static class æãùúÿæë
	{
		public static string ÿùúàîâáô(string address)
		{
			return Network.EncodeIpAddress(address);
		}

		public static string õåéäãòãñ(string text)
		{
			return Network.DecodeIpAddress(text);
		}
	}

	/// <summary>
	/// Written for the build: no file declares this class, and its one caller (AreValuesValid) only
	/// creates it and drops it, so it has no members.
	/// </summary>
	static class øäùíèêîÿü
	{
		public class þîÿüóëçã
		{
		}
	}
}
