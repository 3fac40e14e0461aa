namespace JoinFS
{
    partial class CommsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommsForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.Radio_Com2 = new System.Windows.Forms.RadioButton();
            this.Context_Receive = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Context_Receive_Colour = new System.Windows.Forms.ToolStripMenuItem();
            this.Radio_Com1 = new System.Windows.Forms.RadioButton();
            this.Radio_Session = new System.Windows.Forms.RadioButton();
            this.Radio_Global = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.Check_ReceiveCom2 = new System.Windows.Forms.CheckBox();
            this.Check_ReceiveGlobal = new System.Windows.Forms.CheckBox();
            this.Check_ReceiveSession = new System.Windows.Forms.CheckBox();
            this.Check_ReceiveCom1 = new System.Windows.Forms.CheckBox();
            this.Text_Transmit = new System.Windows.Forms.TextBox();
            this.List_Users = new System.Windows.Forms.ListBox();
            this.Context_Contacts = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Context_Contacts_Join = new System.Windows.Forms.ToolStripMenuItem();
            this.Context_Contacts_SendMessage = new System.Windows.Forms.ToolStripMenuItem();
            this.Context_Contacts_Ignore = new System.Windows.Forms.ToolStripMenuItem();
            this.Button_Send = new System.Windows.Forms.Button();
            this.Text_Receive = new System.Windows.Forms.RichTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.Check_ShowIgnored = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.Context_Receive.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.Context_Contacts.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.Radio_Com2);
            this.groupBox1.Controls.Add(this.Radio_Com1);
            this.groupBox1.Controls.Add(this.Radio_Session);
            this.groupBox1.Controls.Add(this.Radio_Global);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // Radio_Com2
            // 
            resources.ApplyResources(this.Radio_Com2, "Radio_Com2");
            this.Radio_Com2.AutoCheck = false;
            this.Radio_Com2.ContextMenuStrip = this.Context_Receive;
            this.Radio_Com2.Name = "Radio_Com2";
            this.Radio_Com2.TabStop = true;
            this.Radio_Com2.UseVisualStyleBackColor = true;
            this.Radio_Com2.Click += new System.EventHandler(this.Radio_Com2_Click);
            // 
            // Context_Receive
            // 
            resources.ApplyResources(this.Context_Receive, "Context_Receive");
            this.Context_Receive.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Context_Receive_Colour});
            this.Context_Receive.Name = "Context_Receive";
            // 
            // Context_Receive_Colour
            // 
            resources.ApplyResources(this.Context_Receive_Colour, "Context_Receive_Colour");
            this.Context_Receive_Colour.Name = "Context_Receive_Colour";
            this.Context_Receive_Colour.Click += new System.EventHandler(this.Context_Colour_Click);
            // 
            // Radio_Com1
            // 
            resources.ApplyResources(this.Radio_Com1, "Radio_Com1");
            this.Radio_Com1.AutoCheck = false;
            this.Radio_Com1.ContextMenuStrip = this.Context_Receive;
            this.Radio_Com1.Name = "Radio_Com1";
            this.Radio_Com1.TabStop = true;
            this.Radio_Com1.UseVisualStyleBackColor = true;
            this.Radio_Com1.Click += new System.EventHandler(this.Radio_Com1_Click);
            // 
            // Radio_Session
            // 
            resources.ApplyResources(this.Radio_Session, "Radio_Session");
            this.Radio_Session.AutoCheck = false;
            this.Radio_Session.ContextMenuStrip = this.Context_Receive;
            this.Radio_Session.Name = "Radio_Session";
            this.Radio_Session.TabStop = true;
            this.Radio_Session.UseVisualStyleBackColor = true;
            this.Radio_Session.Click += new System.EventHandler(this.Radio_Session_Click);
            // 
            // Radio_Global
            // 
            resources.ApplyResources(this.Radio_Global, "Radio_Global");
            this.Radio_Global.AutoCheck = false;
            this.Radio_Global.ContextMenuStrip = this.Context_Receive;
            this.Radio_Global.Name = "Radio_Global";
            this.Radio_Global.UseVisualStyleBackColor = true;
            this.Radio_Global.Click += new System.EventHandler(this.Radio_Global_Click);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.Check_ReceiveCom2);
            this.groupBox2.Controls.Add(this.Check_ReceiveGlobal);
            this.groupBox2.Controls.Add(this.Check_ReceiveSession);
            this.groupBox2.Controls.Add(this.Check_ReceiveCom1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // Check_ReceiveCom2
            // 
            resources.ApplyResources(this.Check_ReceiveCom2, "Check_ReceiveCom2");
            this.Check_ReceiveCom2.ContextMenuStrip = this.Context_Receive;
            this.Check_ReceiveCom2.Name = "Check_ReceiveCom2";
            this.Check_ReceiveCom2.UseVisualStyleBackColor = true;
            this.Check_ReceiveCom2.Click += new System.EventHandler(this.Check_ReceiveCom2_Click);
            // 
            // Check_ReceiveGlobal
            // 
            resources.ApplyResources(this.Check_ReceiveGlobal, "Check_ReceiveGlobal");
            this.Check_ReceiveGlobal.ContextMenuStrip = this.Context_Receive;
            this.Check_ReceiveGlobal.Name = "Check_ReceiveGlobal";
            this.Check_ReceiveGlobal.UseVisualStyleBackColor = true;
            this.Check_ReceiveGlobal.Click += new System.EventHandler(this.Check_ReceiveGlobal_Click);
            // 
            // Check_ReceiveSession
            // 
            resources.ApplyResources(this.Check_ReceiveSession, "Check_ReceiveSession");
            this.Check_ReceiveSession.ContextMenuStrip = this.Context_Receive;
            this.Check_ReceiveSession.Name = "Check_ReceiveSession";
            this.Check_ReceiveSession.UseVisualStyleBackColor = true;
            this.Check_ReceiveSession.Click += new System.EventHandler(this.Check_ReceiveSession_Click);
            // 
            // Check_ReceiveCom1
            // 
            resources.ApplyResources(this.Check_ReceiveCom1, "Check_ReceiveCom1");
            this.Check_ReceiveCom1.ContextMenuStrip = this.Context_Receive;
            this.Check_ReceiveCom1.Name = "Check_ReceiveCom1";
            this.Check_ReceiveCom1.UseVisualStyleBackColor = true;
            this.Check_ReceiveCom1.Click += new System.EventHandler(this.Check_ReceiveCom1_Click);
            // 
            // Text_Transmit
            // 
            resources.ApplyResources(this.Text_Transmit, "Text_Transmit");
            this.Text_Transmit.BackColor = System.Drawing.SystemColors.Window;
            this.Text_Transmit.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Text_Transmit.Name = "Text_Transmit";
            // 
            // List_Users
            // 
            resources.ApplyResources(this.List_Users, "List_Users");
            this.List_Users.ContextMenuStrip = this.Context_Contacts;
            this.List_Users.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.List_Users.FormattingEnabled = true;
            this.List_Users.Name = "List_Users";
            this.List_Users.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.List_Users_DrawItem);
            // 
            // Context_Contacts
            // 
            resources.ApplyResources(this.Context_Contacts, "Context_Contacts");
            this.Context_Contacts.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Context_Contacts_Join,
            this.Context_Contacts_SendMessage,
            this.Context_Contacts_Ignore});
            this.Context_Contacts.Name = "Context_User";
            // 
            // Context_Contacts_Join
            // 
            resources.ApplyResources(this.Context_Contacts_Join, "Context_Contacts_Join");
            this.Context_Contacts_Join.Name = "Context_Contacts_Join";
            this.Context_Contacts_Join.Click += new System.EventHandler(this.Context_Contacts_Join_Click);
            // 
            // Context_Contacts_SendMessage
            // 
            resources.ApplyResources(this.Context_Contacts_SendMessage, "Context_Contacts_SendMessage");
            this.Context_Contacts_SendMessage.Name = "Context_Contacts_SendMessage";
            this.Context_Contacts_SendMessage.Click += new System.EventHandler(this.Context_Contacts_SendMessage_Click);
            // 
            // Context_Contacts_Ignore
            // 
            resources.ApplyResources(this.Context_Contacts_Ignore, "Context_Contacts_Ignore");
            this.Context_Contacts_Ignore.Name = "Context_Contacts_Ignore";
            this.Context_Contacts_Ignore.Click += new System.EventHandler(this.Context_Contacts_Ignore_Click);
            // 
            // Button_Send
            // 
            resources.ApplyResources(this.Button_Send, "Button_Send");
            this.Button_Send.Name = "Button_Send";
            this.Button_Send.UseVisualStyleBackColor = true;
            this.Button_Send.Click += new System.EventHandler(this.Button_Send_Click);
            // 
            // Text_Receive
            // 
            resources.ApplyResources(this.Text_Receive, "Text_Receive");
            this.Text_Receive.BackColor = System.Drawing.SystemColors.Window;
            this.Text_Receive.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Text_Receive.Name = "Text_Receive";
            this.Text_Receive.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // Check_ShowIgnored
            // 
            resources.ApplyResources(this.Check_ShowIgnored, "Check_ShowIgnored");
            this.Check_ShowIgnored.Name = "Check_ShowIgnored";
            this.Check_ShowIgnored.UseVisualStyleBackColor = true;
            this.Check_ShowIgnored.CheckedChanged += new System.EventHandler(this.Check_ShowIgnored_CheckedChanged);
            // 
            // CommsForm
            // 
            this.AcceptButton = this.Button_Send;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Check_ShowIgnored);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Text_Receive);
            this.Controls.Add(this.Button_Send);
            this.Controls.Add(this.List_Users);
            this.Controls.Add(this.Text_Transmit);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.KeyPreview = true;
            this.Name = "CommsForm";
            this.Activated += new System.EventHandler(this.CommsForm_Activated);
            this.Deactivate += new System.EventHandler(this.CommsForm_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CommsForm_FormClosing);
            this.Load += new System.EventHandler(this.CommsForm_Load);
            this.ResizeEnd += new System.EventHandler(this.CommsForm_ResizeEnd);
            this.VisibleChanged += new System.EventHandler(this.CommsForm_VisibleChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CommsForm_KeyDown);
            this.Resize += new System.EventHandler(this.CommsForm_Resize);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.Context_Receive.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.Context_Contacts.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox Check_ReceiveCom2;
        private System.Windows.Forms.CheckBox Check_ReceiveGlobal;
        private System.Windows.Forms.CheckBox Check_ReceiveSession;
        private System.Windows.Forms.CheckBox Check_ReceiveCom1;
        private System.Windows.Forms.TextBox Text_Transmit;
        private System.Windows.Forms.ListBox List_Users;
        private System.Windows.Forms.RadioButton Radio_Com2;
        private System.Windows.Forms.RadioButton Radio_Com1;
        private System.Windows.Forms.RadioButton Radio_Session;
        private System.Windows.Forms.RadioButton Radio_Global;
        private System.Windows.Forms.Button Button_Send;
        private System.Windows.Forms.ContextMenuStrip Context_Contacts;
        private System.Windows.Forms.ToolStripMenuItem Context_Contacts_SendMessage;
        private System.Windows.Forms.RichTextBox Text_Receive;
        private System.Windows.Forms.ContextMenuStrip Context_Receive;
        private System.Windows.Forms.ToolStripMenuItem Context_Receive_Colour;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripMenuItem Context_Contacts_Ignore;
        private System.Windows.Forms.CheckBox Check_ShowIgnored;
        private System.Windows.Forms.ToolStripMenuItem Context_Contacts_Join;
    }
}
