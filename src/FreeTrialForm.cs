/*
 * Shows the days left in a trial that starts at the time stored in the settings, and closes with a
 * result for the caller to read from ShowDialog. Continue returns Ignore while days remain and
 * Cancel once they run out. A confirmed key returns OK, and Subscribe starts a process without
 * closing the dialog.
 */
#pragma warning disable 1591

namespace JoinFS
{
    public class FreeTrialForm : global::System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FreeTrialForm(Settings settings)
        {
            InitializeComponent();

            // TimeSpan.Days truncates, so a start 10 days 23 hours ago gives 30 - 10 = 20. From 30
            // days on, the result is zero or negative.
            int daysRemaining = 30 - (global::System.DateTime.Now - settings.TrialStartTime).Days;
            if (daysRemaining > 0)
            {
                // Returning here keeps Continue's designer result of Ignore, which the expired
                // branch replaces.
                this.Label_Days.Text = daysRemaining.ToString();
                return;
            }

            this.Label_Days.Text = Program.GetString("", false, 1234);
            this.Label_Days.BackColor = global::System.Drawing.Color.Red;
            this.Label_Days.ForeColor = global::System.Drawing.SystemColors.HighlightText;
            // Continue is also the form's CancelButton, so Escape now returns Cancel too.
            this.Button_Continue.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
        }

        private void Button_Subscribe_Click(object sender, global::System.EventArgs e)
        {
            global::System.Diagnostics.Process.Start(Program.GetString("", false, 1234));
        }

        private void Button_EnterKey_Click(object sender, global::System.EventArgs e)
        {
            // Only an OK result from the key dialog closes this form. Any other result leaves it
            // open.
            if (new EnterKeyForm().ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
            {
                this.DialogResult = global::System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(global::JoinFS.FreeTrialForm));
            this.Button_Subscribe = new global::System.Windows.Forms.Button();
            this.Button_Continue = new global::System.Windows.Forms.Button();
            this.label1 = new global::System.Windows.Forms.Label();
            this.label2 = new global::System.Windows.Forms.Label();
            this.label3 = new global::System.Windows.Forms.Label();
            this.label4 = new global::System.Windows.Forms.Label();
            this.Label_Days = new global::System.Windows.Forms.Label();
            this.Button_EnterKey = new global::System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Button_Subscribe
            // 
            this.Button_Subscribe.Location = new global::System.Drawing.Point(120, 79);
            this.Button_Subscribe.Name = "Button_Subscribe";
            this.Button_Subscribe.Size = new global::System.Drawing.Size(79, 23);
            this.Button_Subscribe.TabIndex = 0;
            this.Button_Subscribe.Text = "Subscribe...";
            this.Button_Subscribe.UseVisualStyleBackColor = true;
            this.Button_Subscribe.Click += new global::System.EventHandler(this.Button_Subscribe_Click);
            // 
            // Button_Continue
            // 
            this.Button_Continue.DialogResult = global::System.Windows.Forms.DialogResult.Ignore;
            this.Button_Continue.Location = new global::System.Drawing.Point(286, 79);
            this.Button_Continue.Name = "Button_Continue";
            this.Button_Continue.Size = new global::System.Drawing.Size(75, 23);
            this.Button_Continue.TabIndex = 1;
            this.Button_Continue.Text = "Continue";
            this.Button_Continue.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new global::System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new global::System.Drawing.Size(312, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Subscribe for unlimited use of the JoinFS client, the hub network,";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new global::System.Drawing.Point(13, 26);
            this.label2.Name = "label2";
            this.label2.Size = new global::System.Drawing.Size(239, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "online support and for its continued development.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new global::System.Drawing.Point(12, 51);
            this.label3.Name = "label3";
            this.label3.Size = new global::System.Drawing.Size(61, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Thank you.";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new global::System.Drawing.Point(163, 51);
            this.label4.Name = "label4";
            this.label4.Size = new global::System.Drawing.Size(82, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Days remaining:";
            // 
            // Label_Days
            // 
            this.Label_Days.AutoSize = true;
            this.Label_Days.Location = new global::System.Drawing.Point(251, 51);
            this.Label_Days.Name = "Label_Days";
            this.Label_Days.Size = new global::System.Drawing.Size(13, 13);
            this.Label_Days.TabIndex = 6;
            this.Label_Days.Text = "0";
            // 
            // Button_EnterKey
            // 
            this.Button_EnterKey.Location = new global::System.Drawing.Point(205, 79);
            this.Button_EnterKey.Name = "Button_EnterKey";
            this.Button_EnterKey.Size = new global::System.Drawing.Size(75, 23);
            this.Button_EnterKey.TabIndex = 7;
            this.Button_EnterKey.Text = "Enter Key...";
            this.Button_EnterKey.UseVisualStyleBackColor = true;
            this.Button_EnterKey.Click += new global::System.EventHandler(this.Button_EnterKey_Click);
            // 
            // FreeTrialForm
            // 
            this.AcceptButton = this.Button_Subscribe;
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Button_Continue;
            this.ClientSize = new global::System.Drawing.Size(373, 114);
            this.Controls.Add(this.Button_EnterKey);
            this.Controls.Add(this.Label_Days);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Button_Continue);
            this.Controls.Add(this.Button_Subscribe);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((global::System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FreeTrialForm";
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "JoinFS: Free Trial Period";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private global::System.Windows.Forms.Button Button_Subscribe;
        private global::System.Windows.Forms.Button Button_Continue;
        private global::System.Windows.Forms.Label label1;
        private global::System.Windows.Forms.Label label2;
        private global::System.Windows.Forms.Label label3;
        private global::System.Windows.Forms.Label label4;
        private global::System.Windows.Forms.Label Label_Days;
        private global::System.Windows.Forms.Button Button_EnterKey;
    }
}
