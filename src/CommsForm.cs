/*
 * Runs the chat window: it merges incoming note messages and local command replies into one
 * coloured, time-sorted log, lists the contacts, and sends typed text on a chosen channel.
 * UpdateNoteList rebuilds Items_Display and Items_UserList from JoinFS.notes and
 * JoinFS.network.nodeList under JoinFS.SyncObject, filtering by the receive check boxes and the
 * ignore list. It then calls UpdateText, which writes only the window of lines that fits the box
 * into the RichTextBox and refills the user list. Channel flags, the transmit choice (1 to 4),
 * colours and window bounds go through Persist on every use, so each handler writes its setting
 * before it rebuilds the view. Channel 0 is global, 1 is session, and any other value is matched
 * against a Com frequency cast to ushort.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;
using System.Threading;

namespace JoinFS
{
    public partial class CommsForm : Form
    {
        /// <summary>
        /// One line of the receive log; Time orders lines in UpdateNoteList's sort and Colour
        /// paints the line in UpdateText.
        /// </summary>
        private class ChatItem
        {
            public double Time;
            public string Item;
            public Color Colour;

            /// <summary>
            /// Formats a user message as "From : Where : Message"; callers pass the sender name and
            /// callsign as From and Where.
            /// </summary>
            public ChatItem(double Time, Color Colour, string From, string Where, string Message)
            {
                this.Time = Time;
                this.Item = From + " : " + Where + " : " + Message;
                this.Colour = Colour;
            }

            /// <summary>
            /// Plain line with no sender prefix, used for the welcome text and for command replies.
            /// </summary>
            public ChatItem(double Time, Color Colour, string Message)
            {
                this.Time = Time;
                this.Item = Message;
                this.Colour = Colour;
            }
        }

        /// <summary>
        /// One entry of the contact list; Item is what List_Users shows, guid is what the ignore
        /// toggle acts on, and Colour is used by the owner-drawn list.
        /// </summary>
        private class UserInfo
        {
            public Guid guid;
            public string Item;
            public Color Colour;

            public UserInfo(Guid guid, string From, string Where, Color Colour)
            {
                this.guid = guid;
                this.Item = From + " : " + Where;
                this.Colour = Colour;
            }
        }


        public CommsForm(JoinFS _JoinFS)
        {
            // The JoinFS reference is stored before any handler that uses it can run.
            JoinFS = _JoinFS;
            InitializeComponent();

            // Each tick re-enables Send and stops the timer, so the cooldown fires once per Start.
            Timer_TransmitCooldown.Tick += new EventHandler(Timer_Tick);
            Timer_TransmitCooldown.Interval = 5000;

            // These deltas are the margins between the form and each resizable control;
            // CommsForm_Resize subtracts them so the margins stay fixed as the form grows or
            // shrinks.
            DeltaSize_ReceivedTextWidth = this.Width - Text_Receive.Width;
            DeltaSize_ReceivedTextHeight = this.Height - Text_Receive.Height;
            DeltaSize_TransmitTextWidth = this.Width - Text_Transmit.Width;
            DeltaSize_UsersListHeight = this.Height - List_Users.Height;

            // A stored 1 means the channel is received; a missing key defaults to 1, so every
            // channel starts enabled.
            Check_ReceiveGlobal.Checked = Persist.ReadInt32("CommsReceiveGlobal", 1) == 1;
            Check_ReceiveSession.Checked = Persist.ReadInt32("CommsReceiveSession", 1) == 1;
            Check_ReceiveCom1.Checked = Persist.ReadInt32("CommsReceiveCom1", 1) == 1;
            Check_ReceiveCom2.Checked = Persist.ReadInt32("CommsReceiveCom2", 1) == 1;

            // Exactly one radio is checked when CommsTransmit is 1 to 4; any other stored value
            // leaves all four unchecked, and the switch below then leaves the transmit colour
            // unchanged.
            Radio_Global.Checked = Persist.ReadInt32("CommsTransmit", 1) == 1;
            Radio_Session.Checked = Persist.ReadInt32("CommsTransmit", 1) == 2;
            Radio_Com1.Checked = Persist.ReadInt32("CommsTransmit", 1) == 3;
            Radio_Com2.Checked = Persist.ReadInt32("CommsTransmit", 1) == 4;

            // Colours are stored as ARGB integers; the receive check box and the transmit radio of
            // a channel share one key, so both always show the same colour.
            Check_ReceiveGlobal.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsGlobalColour", DefaultColour));
            Check_ReceiveSession.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsSessionColour", DefaultColourSession));
            Check_ReceiveCom1.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsCom1Colour", DefaultColourCom1));
            Check_ReceiveCom2.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsCom2Colour", DefaultColourCom2));

            Radio_Global.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsGlobalColour", DefaultColour));
            Radio_Session.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsSessionColour", DefaultColourSession));
            Radio_Com1.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsCom1Colour", DefaultColourCom1));
            Radio_Com2.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsCom2Colour", DefaultColourCom2));

            // The transmit box takes the colour of the channel text will be sent on, matching what
            // the radio click handlers do later.
            switch (Persist.ReadInt32("CommsTransmit", 1))
            {
                case 1:
                    Text_Transmit.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsGlobalColour", DefaultColour));
                    break;

                case 2:
                    Text_Transmit.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsSessionColour", DefaultColourSession));
                    break;

                case 3:
                    Text_Transmit.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsCom1Colour", DefaultColourCom1));
                    break;

                case 4:
                    Text_Transmit.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsCom2Colour", DefaultColourCom2));
                    break;
            }
        }

        #region Form Events

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Ends the 5000 ms send cooldown that Button_Send_Click starts.
            Button_Send.Enabled = true;
            Timer_TransmitCooldown.Stop();
        }

        private void CommsForm_Resize(object sender, EventArgs e)
        {
            // Only sizes change; positions come from the designer anchors, so the deltas captured
            // in the constructor keep the layout consistent.
            Text_Receive.Width = this.Width - DeltaSize_ReceivedTextWidth;
            Text_Receive.Height = this.Height - DeltaSize_ReceivedTextHeight;

            Text_Transmit.Width = this.Width - DeltaSize_TransmitTextWidth;
            List_Users.Height = this.Height - DeltaSize_UsersListHeight;
        }

        private void CommsForm_ResizeEnd(object sender, EventArgs e)
        {
            // The visible line count depends on the box height, so the text is re-laid once the
            // user finishes resizing rather than on every Resize step.
            UpdateText();
        }

        public void UpdateNoteList()
        {
            // Both lists are rebuilt from scratch on every call; nothing survives except
            // Items_Display_Absolute and the welcome line.
            Items_Display.Clear();
            Items_UserList.Clear();

            // The welcome line has Time 0, so after the sort it sits ahead of any message with a
            // later time.
            Items_Display.Add(DummyTrafficBasedInfo);

            foreach(ChatItem Message in Items_Display_Absolute)
            {
                // Local lines more than 3600 behind JoinFS.time are pruned; they are collected
                // first because removing from a list while iterating over it would throw.
                if(JoinFS.time - Message.Time > 3600)
                {
                    Items_Remove.Add(Message);
                }
                else
                {
                    Items_Display.Add(Message);
                }
            }

            foreach(ChatItem Item in Items_Remove)
            {
                Items_Display_Absolute.Remove(Item);
            }
            Items_Remove.Clear();

            Guid KeyValueGUID;
            bool KeyIsGuid;
            Color NameColour;
            Guid TestGuid;
            bool UserIsIgnored;
            String Callsign;
            Sim.Aircraft UserAircraft;
            Predicate<Sim.Obj> ContactUserFilter;

            // Notes, the ignore log, the network node list and the sim object list are all read
            // under this one lock.
            lock (JoinFS.SyncObject)
            {
                foreach (KeyValuePair<Guid, Notes.SUser> User in JoinFS.notes.Users)
                {
                    KeyIsGuid = false;
                    KeyValueGUID = User.Key;
                    // IsIgnored takes the key by ref, so a copy of the dictionary key is passed;
                    // despite its name, KeyIsGuid holds whether the user is ignored.
                    KeyIsGuid = JoinFS.log.IsIgnored(ref KeyValueGUID);

                    // Ignored users are skipped entirely, messages and contact entry alike, unless
                    // Show Ignored is ticked.
                    if (Check_ShowIgnored.CheckState == CheckState.Checked || KeyIsGuid == false)
                    {
                        // NameColour ends up as the colour of the last message that matched a
                        // received channel, or the global colour if none matched; that value
                        // colours the user's contact entry.
                        NameColour = Color.FromArgb(Persist.ReadInt32("CommsGlobalColour", DefaultColour));

                        foreach (KeyValuePair<uint, Notes.SMessage> Message in User.Value.Messages)
                        {
                            // Empty texts are never displayed, but they still count toward
                            // Messages.Count below.
                            if (Message.Value.TextMessage.Length > 0)
                            {
                                // The chain is first-match: a message on channel 0 or 1 is never
                                // tested against the Com frequencies. Example: channel 1 with
                                // session reception off falls through to Com1, so it would show
                                // only if Com1 is valid and its frequency casts to 1.
                                if (Persist.ReadInt32("CommsReceiveGlobal", 1) == 1 && Message.Value.Channel == 0)
                                {
                                    NameColour = Color.FromArgb(Persist.ReadInt32("CommsGlobalColour", DefaultColour));
                                    Items_Display.Add(new ChatItem(Message.Value.TimeAbsolute, NameColour, User.Value.Name, User.Value.Callsign, Message.Value.TextMessage));
                                }
                                else if (Persist.ReadInt32("CommsReceiveSession", 1) == 1 && Message.Value.Channel == 1)
                                {
                                    NameColour = Color.FromArgb(Persist.ReadInt32("CommsSessionColour", DefaultColourSession));
                                    Items_Display.Add(new ChatItem(Message.Value.TimeAbsolute, NameColour, User.Value.Name, User.Value.Callsign, Message.Value.TextMessage));
                                }
                                else if(Persist.ReadInt32("CommsReceiveCom1", 1) == 1 && 
                                (JoinFS.sim.userAircraft != null) &&
                                JoinFS.sim.userAircraft.Com1.Valid &&
                                (Message.Value.Channel == (ushort)JoinFS.sim.userAircraft.Com1.Frequency))
                                {
                                    NameColour = Color.FromArgb(Persist.ReadInt32("CommsCom1Colour", DefaultColourCom1));
                                    Items_Display.Add(new ChatItem(Message.Value.TimeAbsolute, NameColour, User.Value.Name, User.Value.Callsign, Message.Value.TextMessage));
                                }
                                else if(Persist.ReadInt32("CommsReceiveCom2", 1) == 1 && 
                                (JoinFS.sim.userAircraft != null) &&
                                JoinFS.sim.userAircraft.Com2.Valid &&
                                (Message.Value.Channel == (ushort)JoinFS.sim.userAircraft.Com2.Frequency))
                                {
                                    NameColour = Color.FromArgb(Persist.ReadInt32("CommsCom2Colour", DefaultColourCom2));
                                    Items_Display.Add(new ChatItem(Message.Value.TimeAbsolute, NameColour, User.Value.Name, User.Value.Callsign, Message.Value.TextMessage));
                                }
                            }
                        }

                        // A user with notes appears in the contact list only if at least one
                        // message exists, even if none of them passed the channel filter.
                        if (User.Value.Messages.Count > 0)
                        {
                            Items_UserList.Add(new UserInfo(User.Key, User.Value.Name, User.Value.Callsign, NameColour));
                        }
                    }
                }

                // Sort by absolute time
                Items_Display.Sort(delegate(ChatItem x, ChatItem y)
                {
                    return x.Time.CompareTo(y.Time);
                });

                // Adds connected network nodes that have no notes entry yet, so they can be listed
                // and ignored before they send anything.
                foreach(KeyValuePair<ushort, Network.Node> OneUser in JoinFS.network.nodeList)
                {
                    UserIsIgnored = false;
                    TestGuid = OneUser.Value.guid;
                    UserIsIgnored = JoinFS.log.IsIgnored(ref TestGuid);

                    if ((Check_ShowIgnored.CheckState == CheckState.Checked) || 
                    (UserIsIgnored == false))
                    {
                        // Users already added from notes are skipped here, so no one is listed
                        // twice.
                        if (JoinFS.notes.Users.ContainsKey(OneUser.Value.guid) == false)
                        {
                            // Dummy user with no chat text
                            Callsign = "";
                            // Finds an active aircraft owned by this node to borrow its callsign;
                            // with none found, the callsign stays empty and the entry reads
                            // "Nickname : ".
                            ContactUserFilter = delegate (Sim.Obj o)
                            {
                                return (o.ownerNode == OneUser.Key && o is Sim.Aircraft && (o as Sim.Aircraft).Active);
                            };
                            UserAircraft = JoinFS.sim.objectList.Find(ContactUserFilter) as Sim.Aircraft;
                            if (UserAircraft != null)
                            {
                                Callsign = UserAircraft.Callsign;
                            }

                            // Contacts without notes always use the session colour.
                            Items_UserList.Add(new UserInfo(OneUser.Value.guid, OneUser.Value.Nickname, Callsign, Color.FromArgb(Persist.ReadInt32("CommsSessionColour", DefaultColourSession))));
                        }
                    }
                }
            }

            // Repaints only after the lock is released, since UpdateText reads just the local
            // lists.
            UpdateText();
        }

        public void UpdateText()
        {
            int ItemSize = 0;

            using (Graphics TextLines = Text_Receive.CreateGraphics())
            {
                // The height of one line of text in the box's font gives the line size used to fit
                // lines to the box.
                ItemSize = TextRenderer.MeasureText(TextLines, "A", Text_Receive.Font).Height;
            }

            // Falls back to 20 lines if the measured height is 0. Example: a 300-pixel box with
            // 15-pixel lines shows 20 lines.
            int ItemsVisibleMax = (ItemSize > 0) ? Text_Receive.Height / ItemSize : 20;
            int ItemsVisible = Math.Min(ItemsVisibleMax, Items_Display.Count);
            // FormScroll counts lines back from the newest. Example: 50 items, 10 visible,
            // FormScroll 20 gives ItemStart 20, showing items 20 to 29; a FormScroll past the top
            // clamps ItemStart to 0.
            int ItemStart = Math.Max(0, Items_Display.Count - ItemsVisible - FormScroll);
            if(ItemsVisible > 0)
            {
                // Make array of strings - one per record
                string[] TempStrings = new string[ItemsVisible];
                // ItemStart plus ItemsVisible never exceeds Items_Display.Count, so the index
                // below stays in range.
                for (int loop = 0; loop < TempStrings.Length; loop++)
                {
                    TempStrings[loop] = Items_Display[ItemStart + loop].Item;
                }
                Text_Receive.Lines = TempStrings;
                int startIndex = 0;
                int runningLength = 0;
                // Colourize the lines one by one
                for (int loop = 0; loop < TempStrings.Length; loop++)
                {
                    // Each line adds its length plus one for the line break. Example: lines of
                    // length 5 and 8 give starts 0 and 6 and running lengths 6 and 15; each pass
                    // colours from its line's start, and later passes recolour the lines that
                    // follow.
                    runningLength += TempStrings[loop].Length + 1;
                    Text_Receive.Select(startIndex, runningLength);
                    Text_Receive.SelectionColor = Items_Display[ItemStart + loop].Colour;
                    startIndex = runningLength;
                }
                // Moving the caret to the end scrolls the box so the newest visible line is in
                // view.
                Text_Receive.SelectionStart = Text_Receive.Text.Length;
                Text_Receive.ScrollToCaret();
            }
            else
            {
                // Only reached when Items_Display is empty.
                Text_Receive.Text = "";
            }

            // The list is refilled in the same order as Items_UserList, which List_Users_DrawItem
            // and the ignore handler index into directly.
            List_Users.Items.Clear();
            foreach (UserInfo User in Items_UserList)
            {
                List_Users.Items.Add(User.Item);
            }
        }

        private void List_Users_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            Graphics g = e.Graphics;
            // Window colour is painted over the default background, so selected rows are not
            // highlighted; the focus rectangle is drawn last on top.
            g.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Window)), e.Bounds);
            // e.Index is -1 when the list is empty, and the list may be drawn between a rebuild of
            // Items_UserList and its refill, hence the bounds check.
            if ((e.Index >= 0) && (e.Index < Items_UserList.Count))
            {
                g.DrawString(Items_UserList[e.Index].Item, e.Font, new SolidBrush(Items_UserList[e.Index].Colour), new PointF(e.Bounds.X, e.Bounds.Y));
            }
            e.DrawFocusRectangle();
        }

        private void CommsForm_Load(object sender, EventArgs e)
        {
            // -1 for both coordinates means no position was ever saved, and the designer's start
            // position is kept.
            int XPos = Persist.ReadInt32("CommsFormX", -1);
            int YPos = Persist.ReadInt32("CommsFormY", -1);
            int Width = Persist.ReadInt32("CommsFormW", this.Width);
            int Height = Persist.ReadInt32("CommsFormH", this.Height);

            if (XPos != -1 || YPos != -1)
            {
                bool PlaceInDefault = true;
                foreach (Screen s in Screen.AllScreens)
                {
                    // The saved bounds are used only if the whole rectangle fits in one screen's
                    // working area; otherwise Windows chooses both position and size.
                    if (s.WorkingArea.Contains(new Rectangle(XPos, YPos, Width, Height)))
                    {
                        PlaceInDefault = false;
                    }
                }
                if (PlaceInDefault == true)
                {
                    this.StartPosition = FormStartPosition.WindowsDefaultBounds;
                }
                else
                {
                    this.StartPosition = FormStartPosition.Manual;
                    this.Location = new Point(XPos, YPos);
                    this.Width = Width;
                    this.Height = Height;
                }
            }
            // Fills the log and contact list the first time the form loads.
            UpdateNoteList();
        }

        private void CommsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Bounds are saved on every close, before the user close is turned into a hide.
            Persist.WriteInt32("CommsFormX", this.Location.X);
            Persist.WriteInt32("CommsFormY", this.Location.Y);
            Persist.WriteInt32("CommsFormW", this.Width);
            Persist.WriteInt32("CommsFormH", this.Height);
            // A user close hides the form instead of disposing it, so the same instance and its
            // local lines can be shown again; other close reasons let it close.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void CommsForm_Activated(object sender, EventArgs e)
        {
            // Re-reads the setting on each activation so a change made elsewhere takes effect the
            // next time the window is focused.
            if (Persist.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                this.TopMost = true;
            }
            else
            {
                this.TopMost = false;
            }
        }

        private void CommsForm_Deactivate(object sender, EventArgs e)
        {
            // With always-on-top set the form stays topmost when it loses activation.
            if (Persist.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                this.TopMost = true;
            }
            else
            {
                this.TopMost = false;
            }
        }

        #endregion

        #region Channel Settings

        private void Check_ReceiveGlobal_Click(object sender, EventArgs e)
        {
            // Check boxes auto-check, so Checked already holds the new state when Click fires; the
            // setting is stored first because UpdateNoteList reads it from Persist.
            Persist.WriteInt32("CommsReceiveGlobal", Check_ReceiveGlobal.Checked ? 1 : 0);
            UpdateNoteList();
        }

        private void Check_ReceiveSession_Click(object sender, EventArgs e)
        {
            Persist.WriteInt32("CommsReceiveSession", Check_ReceiveSession.Checked ? 1 : 0);
            UpdateNoteList();
        }

        private void Check_ReceiveCom1_Click(object sender, EventArgs e)
        {
            Persist.WriteInt32("CommsReceiveCom1", Check_ReceiveCom1.Checked ? 1 : 0);
            UpdateNoteList();
        }

        private void Check_ReceiveCom2_Click(object sender, EventArgs e)
        {
            Persist.WriteInt32("CommsReceiveCom2", Check_ReceiveCom2.Checked ? 1 : 0);
            UpdateNoteList();
        }

        /// <summary>
        /// The radios have AutoCheck off in the designer, so each click handler sets all four
        /// Checked states itself and stores the choice 1 to 4 read by Button_Send_Click.
        /// </summary>
        private void Radio_Global_Click(object sender, EventArgs e)
        {
            Persist.WriteInt32("CommsTransmit", 1);
            Radio_Global.Checked = true;
            Radio_Session.Checked = false;
            Radio_Com1.Checked = false;
            Radio_Com2.Checked = false;
            Text_Transmit.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsGlobalColour", DefaultColour));
        }

        private void Radio_Session_Click(object sender, EventArgs e)
        {
            Persist.WriteInt32("CommsTransmit", 2);
            Radio_Global.Checked = false;
            Radio_Session.Checked = true;
            Radio_Com1.Checked = false;
            Radio_Com2.Checked = false;
            Text_Transmit.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsSessionColour", DefaultColourSession));
        }

        private void Radio_Com1_Click(object sender, EventArgs e)
        {
            Persist.WriteInt32("CommsTransmit", 3);
            Radio_Global.Checked = false;
            Radio_Session.Checked = false;
            Radio_Com1.Checked = true;
            Radio_Com2.Checked = false;
            Text_Transmit.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsCom1Colour", DefaultColourCom1));
        }

        private void Radio_Com2_Click(object sender, EventArgs e)
        {
            Persist.WriteInt32("CommsTransmit", 4);
            Radio_Global.Checked = false;
            Radio_Session.Checked = false;
            Radio_Com1.Checked = false;
            Radio_Com2.Checked = true;
            Text_Transmit.ForeColor = Color.FromArgb(Persist.ReadInt32("CommsCom2Colour", DefaultColourCom2));
        }

        #endregion

        #region Transmit Text / Helpers

        /// <summary>
        /// Default ARGB values passed to Color.FromArgb when no colour is stored for a channel.
        /// </summary>
        private const int DefaultColour = -8977664;
        private const int DefaultColourSession = -16026864;
        private const int DefaultColourCom1 = -16777023;
        private const int DefaultColourCom2 = -16747834;
        private int DeltaSize_ReceivedTextWidth = 0;
        private int DeltaSize_ReceivedTextHeight = 0;
        private int DeltaSize_TransmitTextWidth = 0;
        private int DeltaSize_UsersListHeight = 0;
        /// <summary>
        /// Lines scrolled back from the newest; 0 follows the newest messages.
        /// </summary>
        private int FormScroll = 0;
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so the handler can touch Button_Send
        /// directly.
        /// </summary>
        private System.Windows.Forms.Timer Timer_TransmitCooldown = new System.Windows.Forms.Timer();
        /// <summary>
        /// The display list is rebuilt on every UpdateNoteList and read by UpdateText.
        /// </summary>
        private List<ChatItem> Items_Display = new List<ChatItem>();
        /// <summary>
        /// Local lines such as command replies; they survive rebuilds until they age past 3600.
        /// </summary>
        private List<ChatItem> Items_Display_Absolute = new List<ChatItem>();
        /// <summary>
        /// Scratch list for pruning, cleared after each use.
        /// </summary>
        private List<ChatItem> Items_Remove = new List<ChatItem>();
        /// <summary>
        /// Rebuilt with Items_Display; its order matches List_Users entry by entry.
        /// </summary>
        private List<UserInfo> Items_UserList = new List<UserInfo>();
        private ChatItem DummyTrafficBasedInfo = new ChatItem(0, Color.DimGray, "Welcome to the JoinFS communications system. This area shows incoming messages, hub information and event notifications. On the left, select the channels to receive and transmit. Right-click to change colours. Type a message in the box below then click 'Send' or press the enter key. Type '.help' for commands.");
        private JoinFS JoinFS;

        private void Button_Send_Click(object sender, EventArgs e)
        {
            // Empty input does nothing and does not start the cooldown.
            if (Text_Transmit.Text.Length > 0)
            {
                // Text starting with '.' is handled locally as a command and never sent to the
                // network.
                if (Text_Transmit.Text[0] == '.')
                {
                    if (Text_Transmit.Text.Equals(".help", StringComparison.OrdinalIgnoreCase))
                    {
                        // The 0.001 offset keeps the two help lines in order after the time sort.
                        Items_Display_Absolute.Add(new ChatItem(JoinFS.time + 0.0, Color.DimGray, "Command list:"));
                        Items_Display_Absolute.Add(new ChatItem(JoinFS.time + 0.001, Color.DimGray, ".help - Show the command list"));
                    }
                    else
                    {
                        Items_Display_Absolute.Add(new ChatItem(JoinFS.time + 0.0, Color.DimGray, "Unknown command, '" + Text_Transmit.Text + "'"));
                    }
                    // Command replies live in Items_Display_Absolute, so a full rebuild is needed
                    // to show them.
                    UpdateNoteList();
                }
                else
                {
                    // The transmit choice picks the channel: 1 global, 2 session, 3 and 4 the Com1
                    // or Com2 frequency cast to ushort as the channel number.
                    lock (JoinFS.SyncObject)
                    {
                        switch (Persist.ReadInt32("CommsTransmit", 1))
                        {
                            case 1:
                                JoinFS.notes.SendMessage(0, Text_Transmit.Text);
                                break;

                            case 2:
                                // Session and Com sends need a connected local node, and Com sends
                                // also need a valid radio on the user aircraft; global is sent
                                // with no check.
                                if (JoinFS.network.localNode.Connected)
                                {
                                    JoinFS.notes.SendMessage(1, Text_Transmit.Text);
                                }
                                break;

                            case 3:
                                if (JoinFS.network.localNode.Connected && JoinFS.sim.userAircraft != null && JoinFS.sim.userAircraft.Com1.Valid)
                                {
                                    JoinFS.notes.SendMessage((ushort)JoinFS.sim.userAircraft.Com1.Frequency, Text_Transmit.Text);
                                }
                                break;

                            case 4:
                                if (JoinFS.network.localNode.Connected && JoinFS.sim.userAircraft != null && JoinFS.sim.userAircraft.Com2.Valid)
                                {
                                    JoinFS.notes.SendMessage((ushort)JoinFS.sim.userAircraft.Com2.Frequency, Text_Transmit.Text);
                                }
                                break;
                        }
                    }
                    // The cooldown starts whenever a non-command is submitted, whether or not the
                    // channel checks let it be sent; the timer re-enables the button after 5000
                    // ms.
                    Button_Send.Enabled = false;
                    Timer_TransmitCooldown.Start();
                }
                // The input is cleared in every case, command or message.
                Text_Transmit.Clear();
            }
        }

        /// <summary>
        /// KeyPreview is on, so these keys reach the form even while a child control has focus.
        /// </summary>
        private void CommsForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.PageUp:
                    // Page Up moves 20 lines back with no upper limit; UpdateText clamps the start
                    // at the oldest line.
                    FormScroll += 20;
                    UpdateText();
                    break;
                case Keys.PageDown:
                    FormScroll = Math.Max(0, FormScroll - 20);
                    UpdateText();
                    break;
                case Keys.End:
                    FormScroll = 0;
                    UpdateText();
                    break;
                case Keys.Home:
                    // Setting FormScroll to the item count always makes UpdateText start at the
                    // first line.
                    FormScroll = Items_Display.Count;
                    UpdateText();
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

        private void Context_Contacts_Ignore_Click(object sender, EventArgs e)
        {
            // The selected index must fall within Items_UserList, which shares its order with the
            // list box.
            if (List_Users.SelectedIndex >= 0 && List_Users.SelectedIndex < Items_UserList.Count)
            {
                lock (JoinFS.SyncObject)
                {
                    // Toggles ignore for the selected user's guid, passed by ref to the field of
                    // the stored UserInfo.
                    if (JoinFS.log.IsIgnored(ref Items_UserList[List_Users.SelectedIndex].guid))
                    {
                        JoinFS.log.RemoveIgnore(ref Items_UserList[List_Users.SelectedIndex].guid);
                    }
                    else
                    {
                        JoinFS.log.AddIgnore(ref Items_UserList[List_Users.SelectedIndex].guid);
                    }
                }

                // Rebuilding applies the new ignore state to both the log and the contact list.
                UpdateNoteList();
            }
            else
            {
                MessageBox.Show("Please select a user before selecting the ignore option.", "JoinFS: No User Selected");
            }
        }

        private void Context_Colour_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem clickedItem = sender as ToolStripMenuItem;
            if (clickedItem == null)
            {
                return;
            }

            // SourceControl is the control whose right-click opened the shared menu, and it picks
            // which channel's colour is edited.
            ContextMenuStrip ownerMenu = clickedItem.Owner as ContextMenuStrip;
            if (ownerMenu != null)
            {
                // Global is the starting choice, so a right-click on the global check box or
                // radio, or on any other control, edits the global colour.
                string SettingName = "CommsGlobalColour";
                int SettingDefault = DefaultColour;
                CheckBox RecvColourTarget = Check_ReceiveGlobal;
                RadioButton TransmitColourTarget = Radio_Global;

                if (ownerMenu.SourceControl == Check_ReceiveSession || ownerMenu.SourceControl == Radio_Session)
                {
                    SettingName = "CommsSessionColour";
                    SettingDefault = DefaultColourSession;
                    RecvColourTarget = Check_ReceiveSession;
                    TransmitColourTarget = Radio_Session;
                }
                else if (ownerMenu.SourceControl == Check_ReceiveCom1 || ownerMenu.SourceControl == Radio_Com1)
                {
                    SettingName = "CommsCom1Colour";
                    SettingDefault = DefaultColourCom1;
                    RecvColourTarget = Check_ReceiveCom1;
                    TransmitColourTarget = Radio_Com1;
                }
                else if (ownerMenu.SourceControl == Check_ReceiveCom2 || ownerMenu.SourceControl == Radio_Com2)
                {
                    SettingName = "CommsCom2Colour";
                    SettingDefault = DefaultColourCom2;
                    RecvColourTarget = Check_ReceiveCom2;
                    TransmitColourTarget = Radio_Com2;
                }
                ColorDialog ColorPicker = new ColorDialog();
                ColorPicker.AllowFullOpen = true;
                ColorPicker.AnyColor = true;
                ColorPicker.SolidColorOnly = true;
                ColorPicker.FullOpen = true;
                // The dialog opens on the channel's current stored colour.
                ColorPicker.Color = Color.FromArgb(Persist.ReadInt32(SettingName, SettingDefault));

                DialogResult result = ColorPicker.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // Stores the colour and updates both controls of the channel; the transmit
                    // box's colour is left as it is.
                    Persist.WriteInt32(SettingName, ColorPicker.Color.ToArgb());
                    RecvColourTarget.ForeColor = ColorPicker.Color;
                    TransmitColourTarget.ForeColor = ColorPicker.Color;
                    // UpdateText repaints with colours already stored in each item, so the new
                    // colour reaches existing messages on the next UpdateNoteList.
                    UpdateText();
                }
            }
        }

        #endregion

        #region Submit Event Handlers

        private void CommsForm_VisibleChanged(object sender, EventArgs e)
        {
            lock (JoinFS.SyncObject)
            {
                // Network background updates run only while this window is visible; hiding it,
                // including through the user close, cancels them.
                if (this.Visible)
                {
                    JoinFS.network.StartBackgroundUpdate();
                }
                else
                {
                    JoinFS.network.CancelBackgroundUpdate();
                }
            }
        }

        private void Check_ShowIgnored_CheckedChanged(object sender, EventArgs e)
        {
            // Rebuilds so ignored users appear or vanish at once.
            UpdateNoteList();
        }

        #endregion
    }
}
