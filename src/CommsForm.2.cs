/*
 * Runs the comms window, which merges local notes and incoming user notes into one colour-coded,
 * time-sorted message pane, lists known users and sends typed text on a chosen channel.
 * UpdateComms rebuilds displayItems and userItems under the main threading lock from the notes
 * store, client nodes and sim aircraft, then calls UpdateText. UpdateText renders only the lines
 * that fit the pane, shifted by scrollOffset. Channel choices and colours live in Config and are
 * re-read on each rebuild, so the checkbox, radio and colour handlers write Config first and then
 * refresh. Sending is throttled by disabling Send until sendTimer fires, and a user close hides
 * the form instead of closing it.
 */
namespace JoinFS
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class CommsForm : Form
    {
        /// <summary>
        /// Fallback ARGB values passed to Config.ReadInt32 when no colour is stored for a channel;
        /// each is turned into a colour with Color.FromArgb wherever that channel's colour is
        /// needed.
        /// </summary>
        private const int DefaultGlobalColour = -8977664;
        private const int DefaultSessionColour = -16026864;
        private const int DefaultCom1Colour = -16777023;
        private const int DefaultCom2Colour = -16747834;
        private JoinFS main;
        /// <summary>
        /// Differences between the form size and control sizes, captured in the constructor.
        /// CommsForm_Resize subtracts them from the new form size so the controls keep the same
        /// margins as the form grows or shrinks.
        /// </summary>
        private int receiveWidthGap;
        private int receiveHeightGap;
        private int transmitWidthGap;
        private int usersHeightGap;
        /// <summary>
        /// Number of items scrolled back from the newest, where 0 shows the tail of displayItems.
        /// UpdateText clamps the first shown index at 0, so values past the start simply show the
        /// oldest lines.
        /// </summary>
        private int scrollOffset;
        private IContainer components;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private CheckBox Check_ReceiveCom2;
        private CheckBox Check_ReceiveGlobal;
        private CheckBox Check_ReceiveSession;
        private CheckBox Check_ReceiveCom1;
        private TextBox Text_Transmit;
        private ListBox List_Users;
        private RadioButton Radio_Com2;
        private RadioButton Radio_Com1;
        private RadioButton Radio_Session;
        private RadioButton Radio_Global;
        private Button Button_Send;
        private ContextMenuStrip Context_Contacts;
        private ToolStripMenuItem Context_Contacts_SendMessage;
        private RichTextBox Text_Receive;
        private ContextMenuStrip Context_Receive;
        private ToolStripMenuItem Context_Receive_Colour;
        private Label label1;
        private ToolStripMenuItem Context_Contacts_Ignore;
        private CheckBox Check_ShowIgnored;
        private ToolStripMenuItem Context_Contacts_Join;
        /// <summary>
        /// Re-enables Send after a transmit. Button_Send_Click starts it and its own first tick
        /// stops it, so it fires once per send.
        /// </summary>
        private Timer sendTimer = new Timer();
        /// <summary>
        /// Time 0.0 sorts it ahead of any item with a later time. UpdateComms re-adds it on every
        /// rebuild, and it never enters noteItems, so it never expires.
        /// </summary>
        private Item welcomeItem = new Item(0.0, Color.DimGray, "Welcome to the JoinFS communications system. This area shows incoming messages, hub information and event notifications. On the left, select the channels to receive and transmit. Right-click to change colours. Type a message in the box below then click 'Send' or press the enter key. Type '.help' for commands.");
        /// <summary>
        /// Local notes, such as command replies, kept across rebuilds. UpdateComms drops any whose
        /// Time lags CurrentTimeZulu by more than 3600.0.
        /// </summary>
        private List<Item> noteItems = new List<Item>();
        /// <summary>
        /// Scratch list so expired notes are removed only after the foreach over noteItems ends;
        /// removing inside that loop would invalidate its enumerator.
        /// </summary>
        private List<Item> expiredItems = new List<Item>();
        /// <summary>
        /// Rebuilt by UpdateComms. UpdateText reads it by index, so its order is the display order.
        /// </summary>
        private List<Item> displayItems = new List<Item>();
        /// <summary>
        /// Kept index-aligned with List_Users.Items, which UpdateText fills in the same order. The
        /// draw handler and the Ignore menu look up entries here by List_Users index.
        /// </summary>
        private List<UserItem> userItems = new List<UserItem>();

        /// <summary>
        /// The layout gaps are captured right after InitializeComponent, while the controls still
        /// have their designed sizes; then the receive and transmit choices and colours are
        /// restored from Config. CommsTransmit maps 1 to 4 onto Global, Session, Com1 and Com2. Any
        /// other stored value leaves every radio unchecked and the transmit text in its designed
        /// colour.
        /// </summary>
        public CommsForm(JoinFS main)
        {
            this.main = main;
            this.InitializeComponent();
            this.sendTimer.Tick += new EventHandler(this.SendTimer_Tick);
            // 5000 ms between a send and Send being enabled again.
            this.sendTimer.Interval = 0x1388;
            this.receiveWidthGap = base.Width - this.Text_Receive.Width;
            this.receiveHeightGap = base.Height - this.Text_Receive.Height;
            this.transmitWidthGap = base.Width - this.Text_Transmit.Width;
            this.usersHeightGap = base.Height - this.List_Users.Height;
            this.Check_ReceiveGlobal.Checked = Config.ReadInt32("CommsReceiveGlobal", 1) == 1;
            this.Check_ReceiveSession.Checked = Config.ReadInt32("CommsReceiveSession", 1) == 1;
            this.Check_ReceiveCom1.Checked = Config.ReadInt32("CommsReceiveCom1", 1) == 1;
            this.Check_ReceiveCom2.Checked = Config.ReadInt32("CommsReceiveCom2", 1) == 1;
            this.Radio_Global.Checked = Config.ReadInt32("CommsTransmit", 1) == 1;
            this.Radio_Session.Checked = Config.ReadInt32("CommsTransmit", 1) == 2;
            this.Radio_Com1.Checked = Config.ReadInt32("CommsTransmit", 1) == 3;
            this.Radio_Com2.Checked = Config.ReadInt32("CommsTransmit", 1) == 4;
            this.Check_ReceiveGlobal.ForeColor = Color.FromArgb(Config.ReadInt32("CommsGlobalColour", DefaultGlobalColour));
            this.Check_ReceiveSession.ForeColor = Color.FromArgb(Config.ReadInt32("CommsSessionColour", DefaultSessionColour));
            this.Check_ReceiveCom1.ForeColor = Color.FromArgb(Config.ReadInt32("CommsCom1Colour", DefaultCom1Colour));
            this.Check_ReceiveCom2.ForeColor = Color.FromArgb(Config.ReadInt32("CommsCom2Colour", DefaultCom2Colour));
            this.Radio_Global.ForeColor = Color.FromArgb(Config.ReadInt32("CommsGlobalColour", DefaultGlobalColour));
            this.Radio_Session.ForeColor = Color.FromArgb(Config.ReadInt32("CommsSessionColour", DefaultSessionColour));
            this.Radio_Com1.ForeColor = Color.FromArgb(Config.ReadInt32("CommsCom1Colour", DefaultCom1Colour));
            this.Radio_Com2.ForeColor = Color.FromArgb(Config.ReadInt32("CommsCom2Colour", DefaultCom2Colour));
            // Text_Transmit takes the colour of the selected transmit channel. The cases return
            // because this switch is the last step of the constructor.
            switch (Config.ReadInt32("CommsTransmit", 1))
            {
                case 1:
                    this.Text_Transmit.ForeColor = Color.FromArgb(Config.ReadInt32("CommsGlobalColour", DefaultGlobalColour));
                    return;

                case 2:
                    this.Text_Transmit.ForeColor = Color.FromArgb(Config.ReadInt32("CommsSessionColour", DefaultSessionColour));
                    return;

                case 3:
                    this.Text_Transmit.ForeColor = Color.FromArgb(Config.ReadInt32("CommsCom1Colour", DefaultCom1Colour));
                    return;

                case 4:
                    this.Text_Transmit.ForeColor = Color.FromArgb(Config.ReadInt32("CommsCom2Colour", DefaultCom2Colour));
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Stops itself so the button stays enabled until the next send restarts the timer.
        /// </summary>
        private void SendTimer_Tick(object sender, EventArgs e)
        {
            this.Button_Send.Enabled = true;
            this.sendTimer.Stop();
        }

        /// <summary>
        /// Example: with the form 800 wide and Text_Receive 500, receiveWidthGap is 300, so
        /// widening the form to 900 makes the pane 600.
        /// </summary>
        private void CommsForm_Resize(object sender, EventArgs e)
        {
            this.Text_Receive.Width = base.Width - this.receiveWidthGap;
            this.Text_Receive.Height = base.Height - this.receiveHeightGap;
            this.Text_Transmit.Width = base.Width - this.transmitWidthGap;
            this.List_Users.Height = base.Height - this.usersHeightGap;
        }

        /// <summary>
        /// Re-renders once a drag ends, because the number of visible lines depends on
        /// Text_Receive.Height and Resize only changes sizes.
        /// </summary>
        private void CommsForm_ResizeEnd(object sender, EventArgs e)
        {
            this.UpdateText();
        }

        /// <summary>
        /// Touches controls, so it runs on the UI thread. It holds main.Threading while it reads
        /// notes, client nodes and sim objects.
        /// </summary>
        public void UpdateComms()
        {
            this.displayItems.Clear();
            this.userItems.Clear();
            this.displayItems.Add(this.welcomeItem);
            foreach (Item item in this.noteItems)
            {
                // Example: a note with Time 1000 is dropped once CurrentTimeZulu exceeds 4600.
                if (this.main.CurrentTimeZulu - item.Time > 3600.0)
                {
                    this.expiredItems.Add(item);
                }
                else
                {
                    this.displayItems.Add(item);
                }
            }
            foreach (Item item in this.expiredItems)
            {
                this.noteItems.Remove(item);
            }
            this.expiredItems.Clear();
            lock (this.main.Threading)
            {
                foreach (var user in this.main.notes.UserList)
                {
                    Guid userGuid = user.Key;
                    bool ignored = this.main.log.IsIgnored(ref userGuid);
                    // Ignored users are skipped unless Show Ignored is ticked, which hides both
                    // their notes and their list entry.
                    if ((this.Check_ShowIgnored.CheckState == CheckState.Checked) || !ignored)
                    {
                        // Starts as the global colour and is overwritten by each matched note. The
                        // user's list entry therefore takes the colour of the last matching note
                        // in NoteList order, or global if none matched.
                        Color colour = Color.FromArgb(Config.ReadInt32("CommsGlobalColour", DefaultGlobalColour));
                        foreach (var note in user.Value.NoteList)
                        {
                            // Empty notes are not shown but still count toward NoteList.Count
                            // below.
                            if (note.Value.Text.Length > 0)
                            {
                                // Channel 0 is global and 1 is session; other channels are
                                // compared with an active COM frequency cast to ushort. The
                                // branches are tried in order, and a note that matches no enabled
                                // channel is not shown.
                                if ((Config.ReadInt32("CommsReceiveGlobal", 1) == 1) && (note.Value.Channel == 0))
                                {
                                    colour = Color.FromArgb(Config.ReadInt32("CommsGlobalColour", DefaultGlobalColour));
                                    this.displayItems.Add(new Item(note.Value.Time, colour, user.Value.Nickname, user.Value.Callsign, note.Value.Text));
                                }
                                else if ((Config.ReadInt32("CommsReceiveSession", 1) == 1) && (note.Value.Channel == 1))
                                {
                                    colour = Color.FromArgb(Config.ReadInt32("CommsSessionColour", DefaultSessionColour));
                                    this.displayItems.Add(new Item(note.Value.Time, colour, user.Value.Nickname, user.Value.Callsign, note.Value.Text));
                                }
                                else if ((Config.ReadInt32("CommsReceiveCom1", 1) == 1) && (this.main.sim.UserAircraft != null) && this.main.sim.UserAircraft.Com1.Active && (note.Value.Channel == (ushort) this.main.sim.UserAircraft.Com1.Frequency))
                                {
                                    colour = Color.FromArgb(Config.ReadInt32("CommsCom1Colour", DefaultCom1Colour));
                                    this.displayItems.Add(new Item(note.Value.Time, colour, user.Value.Nickname, user.Value.Callsign, note.Value.Text));
                                }
                                else if ((Config.ReadInt32("CommsReceiveCom2", 1) == 1) && (this.main.sim.UserAircraft != null) && this.main.sim.UserAircraft.Com2.Active && (note.Value.Channel == (ushort) this.main.sim.UserAircraft.Com2.Frequency))
                                {
                                    colour = Color.FromArgb(Config.ReadInt32("CommsCom2Colour", DefaultCom2Colour));
                                    this.displayItems.Add(new Item(note.Value.Time, colour, user.Value.Nickname, user.Value.Callsign, note.Value.Text));
                                }
                            }
                        }
                        // Every user with at least one note gets a list entry, whether or not any
                        // note was shown.
                        if (user.Value.NoteList.Count > 0)
                        {
                            this.userItems.Add(new UserItem(user.Key, user.Value.Nickname, user.Value.Callsign, colour));
                        }
                    }
                }
                // Sorted by ascending Time so the newest items end up last, where UpdateText's
                // default view reads them.
                this.displayItems.Sort((first, second) => first.Time.CompareTo(second.Time));
                // Adds connected nodes that have no notes entry, so users who never posted still
                // appear, in the session colour.
                foreach (var node in this.main.Client.Nodes)
                {
                    Guid nodeGuid = node.Value.guid;
                    bool ignored = this.main.log.IsIgnored(ref nodeGuid);
                    if ((this.Check_ShowIgnored.CheckState == CheckState.Checked) || !ignored)
                    {
                        // Skips nodes already listed from notes, whose UserList is keyed by the
                        // same guid.
                        if (!this.main.notes.UserList.ContainsKey(node.Value.guid))
                        {
                            string callsign = "";
                            ushort nodeId = node.Key;
                            // The callsign comes from the user-flagged aircraft owned by this
                            // node, and stays empty if it has none.
                            Sim.Aircraft aircraft = this.main.sim.ObjectList.Find(obj => (obj.OwnerNode == nodeId) && (obj is Sim.Aircraft) && (obj as Sim.Aircraft).IsUser) as Sim.Aircraft;
                            if (aircraft != null)
                            {
                                callsign = aircraft.Callsign;
                            }
                            this.userItems.Add(new UserItem(node.Value.guid, node.Value.Nickname, callsign, Color.FromArgb(Config.ReadInt32("CommsSessionColour", DefaultSessionColour))));
                        }
                    }
                }
            }
            // Rendering happens after the lock is released.
            this.UpdateText();
        }

        /// <summary>
        /// Shows only as many items as fit. The line height is measured from the letter A in the
        /// pane's font, and the pane height divided by it gives the count, with 20 as the fallback
        /// when the measure is 0. Example: a 278 px pane and 13 px lines give 21 lines. With 50
        /// items and scrollOffset 0 the first shown index is 50-21=29; with scrollOffset 40 it
        /// clamps to 0.
        /// </summary>
        public void UpdateText()
        {
            int height = 0;
            using (Graphics graphics = this.Text_Receive.CreateGraphics())
            {
                height = TextRenderer.MeasureText(graphics, "A", this.Text_Receive.Font).Height;
            }
            int num2 = (height > 0) ? (this.Text_Receive.Height / height) : 20;
            int num3 = Math.Min(num2, this.displayItems.Count);
            int num4 = Math.Max(0, (this.displayItems.Count - num3) - this.scrollOffset);
            if (num3 > 0)
            {
                string[] strArray = new string[num3];
                for (int i = 0; i < strArray.Length; i++)
                {
                    strArray[i] = this.displayItems[num4 + i].Message;
                }
                this.Text_Receive.Lines = strArray;
                int start = 0;
                int num6 = 0;
                // Each pass starts at the running total of the earlier line lengths, plus one
                // newline each, and sets that item's colour. Lines are handled in order, so every
                // line ends up with its own item's colour.
                for (int j = 0; j < strArray.Length; j++)
                {
                    num6 += strArray[j].Length + 1;
                    this.Text_Receive.Select(start, num6);
                    this.Text_Receive.SelectionColor = this.displayItems[num4 + j].Colour;
                    start = num6;
                }
                // Moving the caret to the end and scrolling keeps the last shown line in view, as
                // the pane has no scrollbars.
                this.Text_Receive.SelectionStart = this.Text_Receive.Text.Length;
                this.Text_Receive.ScrollToCaret();
            }
            else
            {
                this.Text_Receive.Text = "";
            }
            // Rebuilt in userItems order so list indices match userItems indices.
            this.List_Users.Items.Clear();
            foreach (UserItem userItem in this.userItems)
            {
                this.List_Users.Items.Add(userItem.Text);
            }
        }

        /// <summary>
        /// List_Users is owner-drawn, so this paints each entry in its user's colour. An index
        /// outside userItems gets only the blank background.
        /// </summary>
        private void List_Users_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            Graphics graphics = e.Graphics;
            graphics.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Window)), e.Bounds);
            if ((e.Index >= 0) && (e.Index < this.userItems.Count))
            {
                graphics.DrawString(this.userItems[e.Index].Text, e.Font, new SolidBrush(this.userItems[e.Index].Colour), new PointF((float) e.Bounds.X, (float) e.Bounds.Y));
            }
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Saved bounds are restored only if some screen's working area wholly contains them;
        /// otherwise Windows picks default bounds. With both X and Y at -1 (nothing saved) the
        /// designed start position stays. A first UpdateComms follows.
        /// </summary>
        private void CommsForm_Load(object sender, EventArgs e)
        {
            int num = Config.ReadInt32("CommsFormX", -1);
            int num2 = Config.ReadInt32("CommsFormY", -1);
            int right = Config.ReadInt32("CommsFormW", base.Width);
            int bottom = Config.ReadInt32("CommsFormH", base.Height);
            if ((num != -1) || (num2 != -1))
            {
                bool flag = true;
                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.WorkingArea.Contains(new Rectangle(num, num2, right, bottom)))
                    {
                        flag = false;
                    }
                }
                if (flag)
                {
                    base.StartPosition = FormStartPosition.WindowsDefaultBounds;
                }
                else
                {
                    base.StartPosition = FormStartPosition.Manual;
                    base.Location = new Point(num, num2);
                    base.Width = right;
                    base.Height = bottom;
                }
            }
            this.UpdateComms();
        }

        /// <summary>
        /// Bounds are saved before deciding whether to hide. A user close is cancelled and the form
        /// hidden, so its state survives and it can be shown again; other close reasons let it
        /// close.
        /// </summary>
        private void CommsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Config.Write("CommsFormX", base.Location.X);
            Config.Write("CommsFormY", base.Location.Y);
            Config.Write("CommsFormW", base.Width);
            Config.Write("CommsFormH", base.Height);
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                base.Hide();
            }
        }

        /// <summary>
        /// Re-reads AlwaysOnTop on each activation, so a changed setting takes effect the next time
        /// the form is focused.
        /// </summary>
        private void CommsForm_Activated(object sender, EventArgs e)
        {
            if (Config.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                base.TopMost = true;
            }
            else
            {
                base.TopMost = false;
            }
        }

        /// <summary>
        /// When AlwaysOnTop is 1, the form stays topmost when it loses activation.
        /// </summary>
        private void CommsForm_Deactivate(object sender, EventArgs e)
        {
            if (Config.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                base.TopMost = true;
            }
            else
            {
                base.TopMost = false;
            }
        }

        /// <summary>
        /// Each receive checkbox stores its state as 1 or 0 and then rebuilds, because UpdateComms
        /// reads the receive filters from Config, not from the checkboxes.
        /// </summary>
        private void Check_ReceiveGlobal_Click(object sender, EventArgs e)
        {
            Config.Write("CommsReceiveGlobal", this.Check_ReceiveGlobal.Checked ? 1 : 0);
            this.UpdateComms();
        }

        private void Check_ReceiveSession_Click(object sender, EventArgs e)
        {
            Config.Write("CommsReceiveSession", this.Check_ReceiveSession.Checked ? 1 : 0);
            this.UpdateComms();
        }

        private void Check_ReceiveCom1_Click(object sender, EventArgs e)
        {
            Config.Write("CommsReceiveCom1", this.Check_ReceiveCom1.Checked ? 1 : 0);
            this.UpdateComms();
        }

        private void Check_ReceiveCom2_Click(object sender, EventArgs e)
        {
            Config.Write("CommsReceiveCom2", this.Check_ReceiveCom2.Checked ? 1 : 0);
            this.UpdateComms();
        }

        /// <summary>
        /// The radios have AutoCheck off, so each Click handler stores its channel number (1
        /// Global, 2 Session, 3 Com1, 4 Com2), checks its own radio, clears the other three and
        /// recolours the transmit box.
        /// </summary>
        private void Radio_Global_Click(object sender, EventArgs e)
        {
            Config.Write("CommsTransmit", 1);
            this.Radio_Global.Checked = true;
            this.Radio_Session.Checked = false;
            this.Radio_Com1.Checked = false;
            this.Radio_Com2.Checked = false;
            this.Text_Transmit.ForeColor = Color.FromArgb(Config.ReadInt32("CommsGlobalColour", DefaultGlobalColour));
        }

        private void Radio_Session_Click(object sender, EventArgs e)
        {
            Config.Write("CommsTransmit", 2);
            this.Radio_Global.Checked = false;
            this.Radio_Session.Checked = true;
            this.Radio_Com1.Checked = false;
            this.Radio_Com2.Checked = false;
            this.Text_Transmit.ForeColor = Color.FromArgb(Config.ReadInt32("CommsSessionColour", DefaultSessionColour));
        }

        private void Radio_Com1_Click(object sender, EventArgs e)
        {
            Config.Write("CommsTransmit", 3);
            this.Radio_Global.Checked = false;
            this.Radio_Session.Checked = false;
            this.Radio_Com1.Checked = true;
            this.Radio_Com2.Checked = false;
            this.Text_Transmit.ForeColor = Color.FromArgb(Config.ReadInt32("CommsCom1Colour", DefaultCom1Colour));
        }

        private void Radio_Com2_Click(object sender, EventArgs e)
        {
            Config.Write("CommsTransmit", 4);
            this.Radio_Global.Checked = false;
            this.Radio_Session.Checked = false;
            this.Radio_Com1.Checked = false;
            this.Radio_Com2.Checked = true;
            this.Text_Transmit.ForeColor = Color.FromArgb(Config.ReadInt32("CommsCom2Colour", DefaultCom2Colour));
        }

        /// <summary>
        /// Text starting with '.' is a local command: it adds reply notes and never transmits or
        /// starts the throttle. Other text is sent on the configured channel under the lock.
        /// Session and COM sends need an active session, and COM sends also need a user aircraft
        /// with that radio active. When these are not met nothing is sent, but Send is still
        /// disabled for the timer period and the box is cleared.
        /// </summary>
        private void Button_Send_Click(object sender, EventArgs e)
        {
            if (this.Text_Transmit.Text.Length > 0)
            {
                if (this.Text_Transmit.Text[0] == '.')
                {
                    if (this.Text_Transmit.Text.Equals(".help", StringComparison.OrdinalIgnoreCase))
                    {
                        this.noteItems.Add(new Item(this.main.CurrentTimeZulu + 0.0, Color.DimGray, "Command list:"));
                        // The 0.001 offset gives the second line a later Time, so the sort in
                        // UpdateComms keeps it after the heading.
                        this.noteItems.Add(new Item(this.main.CurrentTimeZulu + 0.001, Color.DimGray, ".help - Show the command list"));
                    }
                    else
                    {
                        // Any dot text other than .help, in any letter case, is echoed back as
                        // unknown.
                        this.noteItems.Add(new Item(this.main.CurrentTimeZulu + 0.0, Color.DimGray, "Unknown command, '" + this.Text_Transmit.Text + "'"));
                    }
                    this.UpdateComms();
                }
                else
                {
                    lock (this.main.Threading)
                    {
                        switch (Config.ReadInt32("CommsTransmit", 1))
                        {
                            case 1:
                                this.main.notes.Send(0, this.Text_Transmit.Text);
                                break;

                            case 2:
                                if (this.main.Client.Configured.IsSession)
                                {
                                    this.main.notes.Send(1, this.Text_Transmit.Text);
                                }
                                break;

                            case 3:
                                if (this.main.Client.Configured.IsSession && (this.main.sim.UserAircraft != null) && this.main.sim.UserAircraft.Com1.Active)
                                {
                                    // The COM frequency is cast to ushort to form the channel
                                    // number, and UpdateComms matches incoming notes with the same
                                    // cast.
                                    this.main.notes.Send((ushort) this.main.sim.UserAircraft.Com1.Frequency, this.Text_Transmit.Text);
                                }
                                break;

                            case 4:
                                if (this.main.Client.Configured.IsSession && (this.main.sim.UserAircraft != null) && this.main.sim.UserAircraft.Com2.Active)
                                {
                                    this.main.notes.Send((ushort) this.main.sim.UserAircraft.Com2.Frequency, this.Text_Transmit.Text);
                                }
                                break;
                        }
                    }
                    // Stays disabled until sendTimer ticks, which limits sends to one per
                    // interval.
                    this.Button_Send.Enabled = false;
                    this.sendTimer.Start();
                }
                // Runs for both commands and messages.
                this.Text_Transmit.Clear();
            }
        }

        /// <summary>
        /// Toggles ignore on the selected user under the lock, then rebuilds so the list reflects
        /// it; with nothing selected it asks for a selection. The guid is passed by ref straight
        /// from the userItems entry.
        /// </summary>
        private void Context_Contacts_Ignore_Click(object sender, EventArgs e)
        {
            if ((this.List_Users.SelectedIndex >= 0) && (this.List_Users.SelectedIndex < this.userItems.Count))
            {
                lock (this.main.Threading)
                {
                    if (this.main.log.IsIgnored(ref this.userItems[this.List_Users.SelectedIndex].guid))
                    {
                        this.main.log.Undo(ref this.userItems[this.List_Users.SelectedIndex].guid);
                    }
                    else
                    {
                        this.main.log.Ignore(ref this.userItems[this.List_Users.SelectedIndex].guid);
                    }
                }
                this.UpdateComms();
            }
            else
            {
                MessageBox.Show("Please select a user before selecting the ignore option.", "JoinFS: No User Selected");
            }
        }

        /// <summary>
        /// One context menu is shared by all eight channel controls. SourceControl tells which one
        /// was right-clicked, and anything that matches neither Session, Com1 nor Com2 falls to
        /// Global. The chosen colour is saved, applied to that channel's checkbox and radio, and
        /// the pane re-rendered.
        /// </summary>
        private void Context_Receive_Colour_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                ContextMenuStrip owner = item.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    string key = "CommsGlobalColour";
                    int defValue = DefaultGlobalColour;
                    CheckBox check = this.Check_ReceiveGlobal;
                    RadioButton button = this.Radio_Global;
                    if ((owner.SourceControl == this.Check_ReceiveSession) || (owner.SourceControl == this.Radio_Session))
                    {
                        key = "CommsSessionColour";
                        defValue = DefaultSessionColour;
                        check = this.Check_ReceiveSession;
                        button = this.Radio_Session;
                    }
                    else if ((owner.SourceControl == this.Check_ReceiveCom1) || (owner.SourceControl == this.Radio_Com1))
                    {
                        key = "CommsCom1Colour";
                        defValue = DefaultCom1Colour;
                        check = this.Check_ReceiveCom1;
                        button = this.Radio_Com1;
                    }
                    else if ((owner.SourceControl == this.Check_ReceiveCom2) || (owner.SourceControl == this.Radio_Com2))
                    {
                        key = "CommsCom2Colour";
                        defValue = DefaultCom2Colour;
                        check = this.Check_ReceiveCom2;
                        button = this.Radio_Com2;
                    }
                    ColorDialog dialog = new ColorDialog();
                    dialog.AllowFullOpen = true;
                    dialog.AnyColor = true;
                    dialog.SolidColorOnly = true;
                    dialog.FullOpen = true;
                    // The dialog opens on the channel's currently stored colour.
                    dialog.Color = Color.FromArgb(Config.ReadInt32(key, defValue));
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        Config.Write(key, dialog.Color.ToArgb());
                        check.ForeColor = dialog.Color;
                        button.ForeColor = dialog.Color;
                        this.UpdateText();
                    }
                }
            }
        }

        /// <summary>
        /// Asks the client for the user list when the form is shown and disables it when hidden,
        /// under the lock.
        /// </summary>
        private void CommsForm_VisibleChanged(object sender, EventArgs e)
        {
            lock (this.main.Threading)
            {
                if (this.Visible)
                {
                    this.main.Client.GetUserList();
                }
                else
                {
                    this.main.Client.DisableUserList();
                }
            }
        }

        /// <summary>
        /// KeyPreview is on, so these keys work while a child control has focus. PageUp moves 20
        /// items back and PageDown 20 forward, never below 0. End returns to the newest items, and
        /// Home sets the offset to the item count, which UpdateText clamps to the oldest.
        /// </summary>
        private void CommsForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.PageUp:
                    this.scrollOffset += 20;
                    this.UpdateText();
                    break;

                case Keys.PageDown:
                    this.scrollOffset = Math.Max(0, this.scrollOffset - 20);
                    this.UpdateText();
                    break;

                case Keys.End:
                    this.scrollOffset = 0;
                    this.UpdateText();
                    break;

                case Keys.Home:
                    this.scrollOffset = this.displayItems.Count;
                    this.UpdateText();
                    break;
            }
        }

        private void Context_Contacts_Join_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Not yet supported", "JoinFS");
        }

        private void Context_Contacts_SendMessage_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Not yet supported", "JoinFS");
        }

        /// <summary>
        /// Rebuilds because the ignored filter is applied in UpdateComms, not in UpdateText.
        /// </summary>
        private void Check_ShowIgnored_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateComms();
        }

        /// <summary>
        /// The components container owns both context menus, so disposing it releases them before
        /// the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and sets their layout, anchors and event wiring. The handlers rely
        /// on several settings here: the radios have AutoCheck off and List_Users is owner-drawn.
        /// Send is the AcceptButton, so Enter sends, and KeyPreview routes keys to
        /// CommsForm_KeyDown. Text_Receive is read-only with no scrollbars, and Text_Transmit caps
        /// input at 250 characters.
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
            base.SuspendLayout();
            this.groupBox1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.groupBox1.Controls.Add(this.Radio_Com2);
            this.groupBox1.Controls.Add(this.Radio_Com1);
            this.groupBox1.Controls.Add(this.Radio_Session);
            this.groupBox1.Controls.Add(this.Radio_Global);
            this.groupBox1.Location = new System.Drawing.Point(12, 0xcc);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(0x4a, 0x71);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Transmit";
            this.Radio_Com2.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.Radio_Com2.AutoCheck = false;
            this.Radio_Com2.AutoSize = true;
            this.Radio_Com2.ContextMenuStrip = this.Context_Receive;
            this.Radio_Com2.Location = new System.Drawing.Point(6, 0x58);
            this.Radio_Com2.Name = "Radio_Com2";
            this.Radio_Com2.Size = new System.Drawing.Size(0x37, 0x11);
            this.Radio_Com2.TabIndex = 14;
            this.Radio_Com2.TabStop = true;
            this.Radio_Com2.Text = "Com 2";
            this.Radio_Com2.UseVisualStyleBackColor = true;
            this.Radio_Com2.Click += new System.EventHandler(this.Radio_Com2_Click);
            this.Context_Receive.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.Context_Receive_Colour });
            this.Context_Receive.Name = "Context_Receive";
            this.Context_Receive.Size = new System.Drawing.Size(0x9b, 0x1a);
            this.Context_Receive_Colour.Name = "Context_Receive_Colour";
            this.Context_Receive_Colour.Size = new System.Drawing.Size(0x9a, 0x16);
            this.Context_Receive_Colour.Text = "Change Colour";
            this.Context_Receive_Colour.Click += new System.EventHandler(this.Context_Receive_Colour_Click);
            this.Radio_Com1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.Radio_Com1.AutoCheck = false;
            this.Radio_Com1.AutoSize = true;
            this.Radio_Com1.ContextMenuStrip = this.Context_Receive;
            this.Radio_Com1.Location = new System.Drawing.Point(6, 0x41);
            this.Radio_Com1.Name = "Radio_Com1";
            this.Radio_Com1.Size = new System.Drawing.Size(0x37, 0x11);
            this.Radio_Com1.TabIndex = 13;
            this.Radio_Com1.TabStop = true;
            this.Radio_Com1.Text = "Com 1";
            this.Radio_Com1.UseVisualStyleBackColor = true;
            this.Radio_Com1.Click += new System.EventHandler(this.Radio_Com1_Click);
            this.Radio_Session.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.Radio_Session.AutoCheck = false;
            this.Radio_Session.AutoSize = true;
            this.Radio_Session.ContextMenuStrip = this.Context_Receive;
            this.Radio_Session.Location = new System.Drawing.Point(6, 0x2a);
            this.Radio_Session.Name = "Radio_Session";
            this.Radio_Session.Size = new System.Drawing.Size(0x3e, 0x11);
            this.Radio_Session.TabIndex = 12;
            this.Radio_Session.TabStop = true;
            this.Radio_Session.Text = "Session";
            this.Radio_Session.UseVisualStyleBackColor = true;
            this.Radio_Session.Click += new System.EventHandler(this.Radio_Session_Click);
            this.Radio_Global.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.Radio_Global.AutoCheck = false;
            this.Radio_Global.AutoSize = true;
            this.Radio_Global.ContextMenuStrip = this.Context_Receive;
            this.Radio_Global.Location = new System.Drawing.Point(6, 0x13);
            this.Radio_Global.Name = "Radio_Global";
            this.Radio_Global.Size = new System.Drawing.Size(0x37, 0x11);
            this.Radio_Global.TabIndex = 12;
            this.Radio_Global.Text = "Global";
            this.Radio_Global.UseVisualStyleBackColor = true;
            this.Radio_Global.Click += new System.EventHandler(this.Radio_Global_Click);
            this.groupBox2.Controls.Add(this.Check_ReceiveCom2);
            this.groupBox2.Controls.Add(this.Check_ReceiveGlobal);
            this.groupBox2.Controls.Add(this.Check_ReceiveSession);
            this.groupBox2.Controls.Add(this.Check_ReceiveCom1);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(0x4a, 0x73);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Receive";
            this.Check_ReceiveCom2.AutoSize = true;
            this.Check_ReceiveCom2.ContextMenuStrip = this.Context_Receive;
            this.Check_ReceiveCom2.Location = new System.Drawing.Point(6, 0x58);
            this.Check_ReceiveCom2.Name = "Check_ReceiveCom2";
            this.Check_ReceiveCom2.Size = new System.Drawing.Size(0x38, 0x11);
            this.Check_ReceiveCom2.TabIndex = 8;
            this.Check_ReceiveCom2.Text = "Com 2";
            this.Check_ReceiveCom2.UseVisualStyleBackColor = true;
            this.Check_ReceiveCom2.Click += new System.EventHandler(this.Check_ReceiveCom2_Click);
            this.Check_ReceiveGlobal.AutoSize = true;
            this.Check_ReceiveGlobal.ContextMenuStrip = this.Context_Receive;
            this.Check_ReceiveGlobal.Location = new System.Drawing.Point(6, 0x13);
            this.Check_ReceiveGlobal.Name = "Check_ReceiveGlobal";
            this.Check_ReceiveGlobal.Size = new System.Drawing.Size(0x38, 0x11);
            this.Check_ReceiveGlobal.TabIndex = 5;
            this.Check_ReceiveGlobal.Text = "Global";
            this.Check_ReceiveGlobal.UseVisualStyleBackColor = true;
            this.Check_ReceiveGlobal.Click += new System.EventHandler(this.Check_ReceiveGlobal_Click);
            this.Check_ReceiveSession.AutoSize = true;
            this.Check_ReceiveSession.ContextMenuStrip = this.Context_Receive;
            this.Check_ReceiveSession.Location = new System.Drawing.Point(6, 0x2a);
            this.Check_ReceiveSession.Name = "Check_ReceiveSession";
            this.Check_ReceiveSession.Size = new System.Drawing.Size(0x3f, 0x11);
            this.Check_ReceiveSession.TabIndex = 6;
            this.Check_ReceiveSession.Text = "Session";
            this.Check_ReceiveSession.UseVisualStyleBackColor = true;
            this.Check_ReceiveSession.Click += new System.EventHandler(this.Check_ReceiveSession_Click);
            this.Check_ReceiveCom1.AutoSize = true;
            this.Check_ReceiveCom1.ContextMenuStrip = this.Context_Receive;
            this.Check_ReceiveCom1.Location = new System.Drawing.Point(6, 0x41);
            this.Check_ReceiveCom1.Name = "Check_ReceiveCom1";
            this.Check_ReceiveCom1.Size = new System.Drawing.Size(0x38, 0x11);
            this.Check_ReceiveCom1.TabIndex = 7;
            this.Check_ReceiveCom1.Text = "Com 1";
            this.Check_ReceiveCom1.UseVisualStyleBackColor = true;
            this.Check_ReceiveCom1.Click += new System.EventHandler(this.Check_ReceiveCom1_Click);
            this.Text_Transmit.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.Text_Transmit.BackColor = System.Drawing.SystemColors.Window;
            this.Text_Transmit.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Text_Transmit.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Text_Transmit.Location = new System.Drawing.Point(0x5c, 0x127);
            this.Text_Transmit.MaxLength = 250;
            this.Text_Transmit.Name = "Text_Transmit";
            this.Text_Transmit.Size = new System.Drawing.Size(0x1bf, 0x16);
            this.Text_Transmit.TabIndex = 10;
            this.List_Users.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.List_Users.ContextMenuStrip = this.Context_Contacts;
            this.List_Users.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.List_Users.FormattingEnabled = true;
            this.List_Users.Location = new System.Drawing.Point(0x272, 0x19);
            this.List_Users.Name = "List_Users";
            this.List_Users.Size = new System.Drawing.Size(0x8f, 0x108);
            this.List_Users.TabIndex = 11;
            this.List_Users.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.List_Users_DrawItem);
            this.Context_Contacts.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.Context_Contacts_Join, this.Context_Contacts_SendMessage, this.Context_Contacts_Ignore });
            this.Context_Contacts.Name = "Context_User";
            this.Context_Contacts.Size = new System.Drawing.Size(150, 0x46);
            this.Context_Contacts_Join.Name = "Context_Contacts_Join";
            this.Context_Contacts_Join.Size = new System.Drawing.Size(0x95, 0x16);
            this.Context_Contacts_Join.Text = "Join";
            this.Context_Contacts_Join.Click += new System.EventHandler(this.Context_Contacts_Join_Click);
            this.Context_Contacts_SendMessage.Name = "Context_Contacts_SendMessage";
            this.Context_Contacts_SendMessage.Size = new System.Drawing.Size(0x95, 0x16);
            this.Context_Contacts_SendMessage.Text = "Send Message";
            this.Context_Contacts_SendMessage.Click += new System.EventHandler(this.Context_Contacts_SendMessage_Click);
            this.Context_Contacts_Ignore.Name = "Context_Contacts_Ignore";
            this.Context_Contacts_Ignore.Size = new System.Drawing.Size(0x95, 0x16);
            this.Context_Contacts_Ignore.Text = "Ignore";
            this.Context_Contacts_Ignore.Click += new System.EventHandler(this.Context_Contacts_Ignore_Click);
            this.Button_Send.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.Button_Send.Location = new System.Drawing.Point(0x221, 0x127);
            this.Button_Send.Name = "Button_Send";
            this.Button_Send.Size = new System.Drawing.Size(0x4b, 0x17);
            this.Button_Send.TabIndex = 12;
            this.Button_Send.Text = "Send";
            this.Button_Send.UseVisualStyleBackColor = true;
            this.Button_Send.Click += new System.EventHandler(this.Button_Send_Click);
            this.Text_Receive.BackColor = System.Drawing.SystemColors.Window;
            this.Text_Receive.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Text_Receive.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Text_Receive.Location = new System.Drawing.Point(0x5c, 12);
            this.Text_Receive.Name = "Text_Receive";
            this.Text_Receive.ReadOnly = true;
            this.Text_Receive.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.Text_Receive.Size = new System.Drawing.Size(0x210, 0x116);
            this.Text_Receive.TabIndex = 13;
            this.Text_Receive.Text = "";
            this.label1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0x286, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0x58, 13);
            this.label1.TabIndex = 14;
            this.label1.Text = "Users (right-click)";
            this.Check_ShowIgnored.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.Check_ShowIgnored.AutoSize = true;
            this.Check_ShowIgnored.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Check_ShowIgnored.Location = new System.Drawing.Point(0x2a5, 0x127);
            this.Check_ShowIgnored.Name = "Check_ShowIgnored";
            this.Check_ShowIgnored.Size = new System.Drawing.Size(0x5c, 0x11);
            this.Check_ShowIgnored.TabIndex = 15;
            this.Check_ShowIgnored.Text = "Show Ignored";
            this.Check_ShowIgnored.UseVisualStyleBackColor = true;
            this.Check_ShowIgnored.CheckedChanged += new System.EventHandler(this.Check_ShowIgnored_CheckedChanged);
            base.AcceptButton = this.Button_Send;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(0x30d, 0x149);
            base.Controls.Add(this.Check_ShowIgnored);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.Text_Receive);
            base.Controls.Add(this.Button_Send);
            base.Controls.Add(this.List_Users);
            base.Controls.Add(this.Text_Transmit);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.groupBox1);
            base.Icon = (System.Drawing.Icon) resources.GetObject("$this.Icon");
            base.KeyPreview = true;
            base.MinimumSize = new System.Drawing.Size(0x226, 300);
            base.Name = "CommsForm";
            this.Text = "JoinFS: Comms";
            base.Activated += new System.EventHandler(this.CommsForm_Activated);
            base.Deactivate += new System.EventHandler(this.CommsForm_Deactivate);
            base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CommsForm_FormClosing);
            base.Load += new System.EventHandler(this.CommsForm_Load);
            base.ResizeEnd += new System.EventHandler(this.CommsForm_ResizeEnd);
            base.VisibleChanged += new System.EventHandler(this.CommsForm_VisibleChanged);
            base.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CommsForm_KeyDown);
            base.Resize += new System.EventHandler(this.CommsForm_Resize);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.Context_Receive.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.Context_Contacts.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// One line of the message pane: the time it sorts by, its display text and its colour.
        /// </summary>
        private class Item
        {
            public double Time;
            public string Message;
            public Color Colour;

            /// <summary>
            /// UpdateComms passes nickname and callsign as Group and Body, giving lines such as
            /// 'nick : ABC123 : hello'.
            /// </summary>
            public Item(double Time, Color Colour, string Group, string Body, string Message)
            {
                this.Time = Time;
                this.Message = Group + " : " + Body + " : " + Message;
                this.Colour = Colour;
            }

            /// <summary>
            /// Plain text with no prefix, used for the welcome line and command replies.
            /// </summary>
            public Item(double Time, Color Colour, string Message)
            {
                this.Time = Time;
                this.Message = Message;
                this.Colour = Colour;
            }
        }

        /// <summary>
        /// One entry in the users list. Text is 'nickname : callsign', so an empty callsign leaves
        /// a trailing ' : '.
        /// </summary>
        private class UserItem
        {
            /// <summary>
            /// A public field so it can be passed by ref to the log's ignore methods.
            /// </summary>
            public Guid guid;
            public string Text;
            public Color Colour;

            public UserItem(Guid guid, string nickname, string callsign, Color Colour)
            {
                this.guid = guid;
                this.Text = nickname + " : " + callsign;
                this.Colour = Colour;
            }
        }
    }
}
