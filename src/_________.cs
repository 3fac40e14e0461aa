/*
 * Builds and shows a chat view: received messages and local notices go into a time-sorted log, and
 * the people who sent them or belong to main.ðéäóúàë go into an owner-drawn list. þüëþÿòðïúûü
 * rebuilds the `entries` and `contacts` lists from main.notes and main.ðéäóúàë while holding the
 * main.æááïÿ lock, then calls çÿüïÿúéïäæêêè. çÿüïÿúéïäæêêè only paints a window of those lists
 * into Text_Receive and List_Users, so it can be called alone for scrolling, resizing or
 * recolouring. Receive filters, the transmit channel, channel colours and the window geometry are
 * read from and written to èúìíêîñû under "Comms..." keys, and the handlers rebuild whenever one
 * of them changes. Sending is rate-limited by sendTimer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using JoinFS.Resources;

namespace JoinFS
{
    public partial class èèîûâõôûã : Form
    {
        /// <summary>
        /// One log line. `time` orders the log in þüëþÿòðïúûü and decides when a local entry
        /// expires. `text` is built once, in the constructor, and never changes.
        /// </summary>
        class Entry
        {
            /// <summary>
            /// Formats a received message as "nickname : callsign : text", so the sender is part of
            /// the stored line.
            /// </summary>
            public Entry(double time, Color colour, string nickname, string callsign, string text)
            {
                this.time = time;
                this.text = nickname + " : " + callsign + " : " + text;
                this.colour = colour;
            }

            /// <summary>
            /// Plain line with no sender prefix, used for the welcome text and for command output.
            /// </summary>
            public Entry(double time, Color colour, string text)
            {
                this.time = time;
                this.text = text;
                this.colour = colour;
            }

            public double time;
            public String text;
            public Color colour;
        }

        /// <summary>
        /// One row of List_Users. `guid` identifies the sender for the ignore calls on main.log,
        /// and `colour` is the brush colour List_Users_DrawItem uses for the row.
        /// </summary>
        class Contact
        {
            public Contact(Guid guid, string nickname, string callsign, Color colour)
            {
                this.guid = guid;
                this.text = nickname + " : " + callsign;
                this.colour = colour;
            }

            public Guid guid;
            public String text;
            public Color colour;
        }

        private ùäîèÿìðè main;
        private Timer sendTimer = new Timer();

        /// <summary>
        /// Packed ARGB ints passed to Color.FromArgb whenever no colour is stored under the
        /// matching "Comms...Colour" key.
        /// </summary>
        const int GlobalColourDefault = -8977664;
        const int SessionColourDefault = -16026864;
        const int Com1ColourDefault = -16777023;
        const int Com2ColourDefault = -16747834;
        /// <summary>
        /// Time 0 sorts it ahead of any entry with a positive time, so after sorting it usually
        /// stays at the top of the log.
        /// </summary>
        private Entry welcomeEntry = new Entry(0, Color.DimGray, ãóçòøîû.ñúçæàðóàíæûì);
        /// <summary>
        /// Output from local commands. It survives rebuilds until it is too old; `entries` and
        /// `contacts` are rebuilt from scratch on every þüëþÿòðïúûü call.
        /// </summary>
        private List<Entry> localEntries = new List<Entry>();
        /// <summary>
        /// Scratch list for expired local entries, since removing from localEntries while a foreach
        /// walks it would throw InvalidOperationException.
        /// </summary>
        private List<Entry> removeList = new List<Entry>();
        private List<Entry> entries = new List<Entry>();
        private List<Contact> contacts = new List<Contact>();

        /// <summary>
        /// Gaps between the form size and each resizable control, captured once so that
        /// CommsForm_Resize keeps them constant.
        /// </summary>
        private int receiveWidthMargin;
        private int receiveHeightMargin;
        private int transmitWidthMargin;
        private int usersHeightMargin;
        /// <summary>
        /// How many entries the visible window sits above the newest one. 0 follows the newest
        /// entry, and larger values show older lines.
        /// </summary>
        private int scrollOffset;

        public èèîûâõôûã(ùäîèÿìðè main)
        {
            this.main = main;

            // The margins below read control sizes, so they must be taken after
            // InitializeComponent. For example, a form 600 wide with Text_Receive 500 wide gives a
            // margin of 100, and resizing the form to 800 makes Text_Receive 700 wide.
            InitializeComponent();

            sendTimer.Tick += new EventHandler(SendTimer_Tick);
            // Interval is in milliseconds, so Send stays disabled for 5000 ms after each transmit.
            sendTimer.Interval = 5000;

            receiveWidthMargin = Width - Text_Receive.Width;
            receiveHeightMargin = Height - Text_Receive.Height;
            transmitWidthMargin = Width - Text_Transmit.Width;
            usersHeightMargin = Height - List_Users.Height;

            Check_ReceiveGlobal.Checked = èúìíêîñû.ReadInt32("CommsReceiveGlobal", 1) == 1;
            Check_ReceiveSession.Checked = èúìíêîñû.ReadInt32("CommsReceiveSession", 1) == 1;
            Check_ReceiveCom1.Checked = èúìíêîñû.ReadInt32("CommsReceiveCom1", 1) == 1;
            Check_ReceiveCom2.Checked = èúìíêîñû.ReadInt32("CommsReceiveCom2", 1) == 1;

            // The designer sets AutoCheck false on these radio buttons, so Checked is set by hand
            // here and in the Radio_*_Click handlers. A stored value outside 1 to 4 leaves none
            // checked.
            Radio_Global.Checked = èúìíêîñû.ReadInt32("CommsTransmit", 1) == 1;
            Radio_Session.Checked = èúìíêîñû.ReadInt32("CommsTransmit", 1) == 2;
            Radio_Com1.Checked = èúìíêîñû.ReadInt32("CommsTransmit", 1) == 3;
            Radio_Com2.Checked = èúìíêîñû.ReadInt32("CommsTransmit", 1) == 4;

            Check_ReceiveGlobal.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsGlobalColour", GlobalColourDefault));
            Check_ReceiveSession.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsSessionColour", SessionColourDefault));
            Check_ReceiveCom1.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsCom1Colour", Com1ColourDefault));
            Check_ReceiveCom2.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsCom2Colour", Com2ColourDefault));

            Radio_Global.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsGlobalColour", GlobalColourDefault));
            Radio_Session.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsSessionColour", SessionColourDefault));
            Radio_Com1.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsCom1Colour", Com1ColourDefault));
            Radio_Com2.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsCom2Colour", Com2ColourDefault));

            // Same channel codes as the radios. For an unknown code no case matches and
            // Text_Transmit keeps its designer colour.
            switch (èúìíêîñû.ReadInt32("CommsTransmit", 1))
            {
                case 1://Global
                    Text_Transmit.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsGlobalColour", GlobalColourDefault));
                    break;
                case 2://Session
                    Text_Transmit.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsSessionColour", SessionColourDefault));
                    break;
                case 3://Com1
                    Text_Transmit.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsCom1Colour", Com1ColourDefault));
                    break;
                case 4://Com2
                    Text_Transmit.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsCom2Colour", Com2ColourDefault));
                    break;
            }
        }

        /// <summary>
        /// Re-enables Send after the 5000 ms cooldown. Stopping the timer makes it a single-shot
        /// timer.
        /// </summary>
        void SendTimer_Tick(object sender, EventArgs e)
        {
            Button_Send.Enabled = true;
            sendTimer.Stop();
        }

        private void CommsForm_Resize(object sender, EventArgs e)
        {
            Text_Receive.Width = Width - receiveWidthMargin;
            Text_Receive.Height = Height - receiveHeightMargin;

            Text_Transmit.Width = Width - transmitWidthMargin;
            List_Users.Height = Height - usersHeightMargin;
        }

        /// <summary>
        /// Repaints only after a drag ends, because the number of lines that fit depends on the new
        /// height of Text_Receive.
        /// </summary>
        private void CommsForm_ResizeEnd(object sender, EventArgs e)
        {
            çÿüïÿúéïäæêêè();
        }

        /// <summary>
        /// Rebuilds the whole view. First the welcome line and any local entries that have not
        /// expired, then, under main.æááïÿ, every message from each note that passes the receive
        /// filters, sorted by time, then contacts for senders and for ðéäóúàë nodes with no note.
        /// It ends by painting through çÿüïÿúéïäæêêè.
        /// </summary>
        public void þüëþÿòðïúûü()
        {
            entries.Clear();
            contacts.Clear();

            entries.Add(welcomeEntry);

            foreach (Entry e in localEntries)
            {
                // Local entries whose time lags main.áÿèøûéìéçóå by more than 3600 are dropped for
                // good. Entries at or under that gap are shown again.
                if (main.áÿèøûéìéçóå - e.time > 3600)
                {
                    removeList.Add(e);
                }
                else
                {
                    entries.Add(e);
                }
            }

            foreach (Entry r in removeList)
            {
                localEntries.Remove(r);
            }
            removeList.Clear();

            // The lock is held while reading main.notes and main.ðéäóúàë, and Button_Send_Click
            // and the ignore handler take the same lock before changing related state.
            lock (main.æááïÿ)
            {
                foreach (KeyValuePair<Guid, ìéåìè.ôÿçóèóöíú> note in main.notes.åõåæëñçéòæéåþ)
                {
                    bool ignored = false;
                    Guid noteGuid = note.Key;
                    ignored = main.log.ééûôîçèêöç(ref noteGuid);
                    // A sender whose guid main.log.ééûôîçèêöç reports as ignored is skipped
                    // completely, both its messages and its contact row, unless Show Ignored is
                    // ticked.
                    if (Check_ShowIgnored.CheckState == CheckState.Checked || ignored == false)
                    {
                        // Start colour for the contact. Each matched message below overwrites it,
                        // so the contact ends up in the colour of the last matching message as the
                        // dictionary yields them, or in the global colour if none matched.
                        Color colour = Color.FromArgb(èúìíêîñû.ReadInt32("CommsGlobalColour", GlobalColourDefault));

                        foreach (KeyValuePair<UInt32, ìéåìè.ìçóææúàøí> message in note.Value.úêëôèåòõö)
                        {
                            // Empty message texts are not shown, but they still count toward the
                            // Count check that adds a contact.
                            if (message.Value.âòêü.Length > 0)
                            {
                                // Channel code 0 means global and 1 means session. Codes equal to
                                // a radio's ùêëðõãçèæâ (cast to UInt16) match COM1 or COM2 only
                                // while that radio's òçñáÿèûøëï is true. The else-if chain stops
                                // at the first match, so a code equal to both COM values is shown
                                // once, in COM1's colour. A message on a filtered-out channel adds
                                // nothing.
                                if (èúìíêîñû.ReadInt32("CommsReceiveGlobal", 1) == 1 && message.Value.áãùæîÿã == 0)
                                {
                                    colour = Color.FromArgb(èúìíêîñû.ReadInt32("CommsGlobalColour", GlobalColourDefault));
                                    entries.Add(new Entry(message.Value.àðáù, colour, note.Value.äðüòòúèøïùòøîÿ, note.Value.çëêàûòàì, message.Value.âòêü));
                                }
                                else if (èúìíêîñû.ReadInt32("CommsReceiveSession", 1) == 1 && message.Value.áãùæîÿã == 1)
                                {
                                    colour = Color.FromArgb(èúìíêîñû.ReadInt32("CommsSessionColour", SessionColourDefault));
                                    entries.Add(new Entry(message.Value.àðáù, colour, note.Value.äðüòòúèøïùòøîÿ, note.Value.çëêàûòàì, message.Value.âòêü));
                                }
                                else if (èúìíêîñû.ReadInt32("CommsReceiveCom1", 1) == 1 && main.íõñ.çüèûóèçìóöåæ != null && main.íõñ.çüèûóèçìóöåæ.éíåëéõõðøñ.òçñáÿèûøëï && message.Value.áãùæîÿã == (UInt16)main.íõñ.çüèûóèçìóöåæ.éíåëéõõðøñ.ùêëðõãçèæâ)
                                {
                                    colour = Color.FromArgb(èúìíêîñû.ReadInt32("CommsCom1Colour", Com1ColourDefault));
                                    entries.Add(new Entry(message.Value.àðáù, colour, note.Value.äðüòòúèøïùòøîÿ, note.Value.çëêàûòàì, message.Value.âòêü));
                                }
                                else if (èúìíêîñû.ReadInt32("CommsReceiveCom2", 1) == 1 && main.íõñ.çüèûóèçìóöåæ != null && main.íõñ.çüèûóèçìóöåæ.ûíøúïçòùòû.òçñáÿèûøëï && message.Value.áãùæîÿã == (UInt16)main.íõñ.çüèûóèçìóöåæ.ûíøúïçòùòû.ùêëðõãçèæâ)
                                {
                                    colour = Color.FromArgb(èúìíêîñû.ReadInt32("CommsCom2Colour", Com2ColourDefault));
                                    entries.Add(new Entry(message.Value.àðáù, colour, note.Value.äðüòòúèøïùòøîÿ, note.Value.çëêàûòàì, message.Value.âòêü));
                                }
                            }
                        }

                        // A sender becomes a contact once it has any message at all, even if every
                        // message was filtered out or empty.
                        if (note.Value.úêëôèåòõö.Count > 0)
                        {
                            contacts.Add(new Contact(note.Key, note.Value.äðüòòúèøïùòøîÿ, note.Value.çëêàûòàì, colour));
                        }
                    }
                }

                // Sorts by time only. List.Sort is not stable, so entries with equal times can
                // appear in any order.
                entries.Sort(delegate(Entry first, Entry second) { return first.time.CompareTo(second.time); });

                // Adds ðéäóúàë nodes that have not posted any notes, in the session colour, so
                // they can still be selected and ignored.
                foreach (KeyValuePair<àåôþìâöæä.ôëöà, äïùúöóà.çúîô> node in main.ðéäóúàë.úíàùùÿìò)
                {
                    bool nodeIgnored = false;
                    Guid nodeGuid = node.Value.guid;
                    nodeIgnored = main.log.ééûôîçèêöç(ref nodeGuid);
                    if (Check_ShowIgnored.CheckState == CheckState.Checked || nodeIgnored == false)
                    {
                        // Nodes that already have a note were listed above, so this check stops
                        // duplicate rows.
                        if (!main.notes.åõåæëñçéòæéåþ.ContainsKey(node.Value.guid))
                        {
                            string callsign = "";
                            // Looks up a callsign from an object in éíîÿãîóæüú whose þõùéâçëøí
                            // matches the node key, whose type is éòè.êáôâëóîö and whose øäÿô is
                            // true. Without one the contact shows an empty callsign after the " :
                            // ".
                            éòè.êáôâëóîö aircraft = main.íõñ.éíîÿãîóæüú.Find(delegate(éòè.ëâé o) { return o.þõùéâçëøí == node.Key && o is éòè.êáôâëóîö && (o as éòè.êáôâëóîö).øäÿô; }) as éòè.êáôâëóîö;
                            if (aircraft != null)
                            {
                                callsign = aircraft.çëêàûòàì;
                            }

                            contacts.Add(new Contact(node.Value.guid, node.Value.ìêïáÿéåñ, callsign, Color.FromArgb(èúìíêîñû.ReadInt32("CommsSessionColour", SessionColourDefault))));
                        }
                    }
                }
            }

            çÿüïÿúéïäæêêè();
        }

        /// <summary>
        /// Paints the part of `entries` chosen by scrollOffset into Text_Receive, colouring each
        /// line, and reloads List_Users from `contacts` in the same order so DrawItem indexes line
        /// up. It does not rebuild the lists.
        /// </summary>
        public void çÿüïÿúéïäæêêè()
        {
            int lineHeight = 0;
            using (Graphics g = Text_Receive.CreateGraphics())
            {
                lineHeight = TextRenderer.MeasureText(g, "A", Text_Receive.Font).Height;
            }

            // If the height of "A" measures 0, 20 lines are assumed. This also avoids dividing by
            // zero.
            int controlLines = lineHeight > 0 ? Text_Receive.Height / lineHeight : 20;
            int num = Math.Min(controlLines, entries.Count);
            // For example, 50 entries, 10 visible lines and scrollOffset 0 give first 40, showing
            // entries 40 to 49. With scrollOffset 20, first is 20. Clamping at 0 means a large
            // offset from Home or repeated PageUp just shows the oldest lines. Since first ≤ Count
            // − num, first + i stays in range.
            int first = Math.Max(0, (entries.Count - num) - scrollOffset);
            if (num > 0)
            {
                String[] lines = new String[num];
                for (int i = 0; i < lines.Length; ++i)
                {
                    lines[i] = entries[first + i].text;
                }
                Text_Receive.Lines = lines;

                int start = 0;
                int end = 0;
                // Each line's own colour is applied by selecting a span and setting
                // SelectionColor. The +1 steps past the line break between lines, which keeps
                // start aligned with the next line.
                for (int i = 0; i < lines.Length; ++i)
                {
                    end += lines[i].Length + 1;
                    Text_Receive.Select(start, end);
                    Text_Receive.SelectionColor = entries[first + i].colour;
                    start = end;
                }

                // Moves the caret to the end and scrolls there, so the newest visible line is in
                // view after the text is replaced.
                Text_Receive.SelectionStart = Text_Receive.Text.Length;
                Text_Receive.ScrollToCaret();
            }
            else
            {
                // Reached only when `entries` is empty. That cannot follow a rebuild, which always
                // adds welcomeEntry, so this runs only before the first þüëþÿòðïúûü call.
                Text_Receive.Text = "";
            }

            List_Users.Items.Clear();
            foreach (Contact r in contacts)
            {
                List_Users.Items.Add(r.text);
            }
        }

        /// <summary>
        /// List_Users is OwnerDrawFixed, so every row is painted here in its contact's colour on a
        /// Window-coloured background.
        /// </summary>
        private void List_Users_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            Graphics g = e.Graphics;
            g.FillRectangle(new SolidBrush(Color.FromKnownColor(KnownColor.Window)), e.Bounds);
            // Guards against indexes left over from a list that was repopulated and no longer
            // matches `contacts`.
            if (e.Index >= 0 && e.Index < contacts.Count)
            {
                g.DrawString(contacts[e.Index].text, e.Font, new SolidBrush(contacts[e.Index].colour), new PointF(e.Bounds.X, e.Bounds.Y));
            }
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Restores the saved position and size, then runs the first full rebuild.
        /// </summary>
        private void CommsForm_Load(object sender, EventArgs e)
        {
            int x = èúìíêîñû.ReadInt32("CommsFormX", -1);
            int y = èúìíêîñû.ReadInt32("CommsFormY", -1);
            int w = èúìíêîñû.ReadInt32("CommsFormW", Width);
            int h = èúìíêîñû.ReadInt32("CommsFormH", Height);
            // -1 for both X and Y means no position was saved, and the designer geometry is kept.
            if (x != -1 || y != -1)
            {
                bool offScreen = true;
                foreach (Screen screen in Screen.AllScreens)
                {
                    // The saved rectangle must lie wholly inside a single screen's working area. A
                    // window saved across two monitors, or on a monitor that has since been
                    // removed, falls back to default bounds.
                    if (screen.WorkingArea.Contains(new Rectangle(x, y, w, h)))
                    {
                        offScreen = false;
                    }
                }

                if (offScreen)
                {
                    StartPosition = FormStartPosition.WindowsDefaultBounds;
                }
                else
                {
                    StartPosition = FormStartPosition.Manual;
                    Location = new Point(x, y);
                    Width = w;
                    Height = h;
                }
            }

            þüëþÿòðïúûü();
        }

        /// <summary>
        /// Saves the window geometry on every close. A close by the user is cancelled and the form
        /// is hidden instead, so this instance and its localEntries live on. Closes for other
        /// reasons go ahead.
        /// </summary>
        private void CommsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            èúìíêîñû.åèìøñÿþÿûç("CommsFormX", Location.X);
            èúìíêîñû.åèìøñÿþÿûç("CommsFormY", Location.Y);
            èúìíêîñû.åèìøñÿþÿûç("CommsFormW", Width);
            èúìíêîñû.åèìøñÿþÿûç("CommsFormH", Height);

            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// Activated and Deactivate both reapply the AlwaysOnTop value, so a change to that value
        /// takes effect at the next focus change.
        /// </summary>
        private void CommsForm_Activated(object sender, EventArgs e)
        {
            if (èúìíêîñû.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                TopMost = true;
            }
            else
            {
                TopMost = false;
            }
        }

        private void CommsForm_Deactivate(object sender, EventArgs e)
        {
            // With AlwaysOnTop set, the form stays on top when it loses focus.
            if (èúìíêîñû.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                TopMost = true;
            }
            else
            {
                TopMost = false;
            }
        }

        /// <summary>
        /// A CheckBox toggles before it raises Click, so Checked already holds the new state. A
        /// rebuild is needed because þüëþÿòðïúûü reads the receive filters from the stored values,
        /// not from the controls.
        /// </summary>
        private void Check_ReceiveGlobal_Click(object sender, EventArgs e)
        {
            èúìíêîñû.åèìøñÿþÿûç("CommsReceiveGlobal", Check_ReceiveGlobal.Checked ? 1 : 0);
            þüëþÿòðïúûü();
        }

        private void Check_ReceiveSession_Click(object sender, EventArgs e)
        {
            èúìíêîñû.åèìøñÿþÿûç("CommsReceiveSession", Check_ReceiveSession.Checked ? 1 : 0);
            þüëþÿòðïúûü();
        }

        private void Check_ReceiveCom1_Click(object sender, EventArgs e)
        {
            èúìíêîñû.åèìøñÿþÿûç("CommsReceiveCom1", Check_ReceiveCom1.Checked ? 1 : 0);
            þüëþÿòðïúûü();
        }

        private void Check_ReceiveCom2_Click(object sender, EventArgs e)
        {
            èúìíêîñû.åèìøñÿþÿûç("CommsReceiveCom2", Check_ReceiveCom2.Checked ? 1 : 0);
            þüëþÿòðïúûü();
        }

        /// <summary>
        /// Stores the transmit channel code (1 Global, 2 Session, 3 COM1, 4 COM2) that
        /// Button_Send_Click switches on. It also sets the radios itself, because AutoCheck is off,
        /// and tints the input box with that channel's colour.
        /// </summary>
        private void Radio_Global_Click(object sender, EventArgs e)
        {
            èúìíêîñû.åèìøñÿþÿûç("CommsTransmit", 1);
            Radio_Global.Checked = true;
            Radio_Session.Checked = false;
            Radio_Com1.Checked = false;
            Radio_Com2.Checked = false;
            Text_Transmit.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsGlobalColour", GlobalColourDefault));
        }

        private void Radio_Session_Click(object sender, EventArgs e)
        {
            èúìíêîñû.åèìøñÿþÿûç("CommsTransmit", 2);
            Radio_Global.Checked = false;
            Radio_Session.Checked = true;
            Radio_Com1.Checked = false;
            Radio_Com2.Checked = false;
            Text_Transmit.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsSessionColour", SessionColourDefault));
        }

        private void Radio_Com1_Click(object sender, EventArgs e)
        {
            èúìíêîñû.åèìøñÿþÿûç("CommsTransmit", 3);
            Radio_Global.Checked = false;
            Radio_Session.Checked = false;
            Radio_Com1.Checked = true;
            Radio_Com2.Checked = false;
            Text_Transmit.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsCom1Colour", Com1ColourDefault));
        }

        private void Radio_Com2_Click(object sender, EventArgs e)
        {
            èúìíêîñû.åèìøñÿþÿûç("CommsTransmit", 4);
            Radio_Global.Checked = false;
            Radio_Session.Checked = false;
            Radio_Com1.Checked = false;
            Radio_Com2.Checked = true;
            Text_Transmit.ForeColor = Color.FromArgb(èúìíêîñû.ReadInt32("CommsCom2Colour", Com2ColourDefault));
        }

        /// <summary>
        /// The AcceptButton, so Enter sends too. Empty input does nothing, and any other input is
        /// cleared afterwards, whether it was a command or a message.
        /// </summary>
        private void Button_Send_Click(object sender, EventArgs e)
        {
            if (Text_Transmit.Text.Length > 0)
            {
                // A leading '.' marks a local command. It is echoed only to localEntries and never
                // transmitted, and it does not start the send cooldown.
                if (Text_Transmit.Text[0] == '.')
                {
                    if (String.Compare(Text_Transmit.Text, ".help", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        localEntries.Add(new Entry(main.áÿèøûéìéçóå + 0, Color.DimGray, "Command list:"));
                        // The +0.001 gives the second line a later time, so the time sort keeps it
                        // below "Command list:" even though the sort is unstable.
                        localEntries.Add(new Entry(main.áÿèøûéìéçóå + 0.001, Color.DimGray, ".help - Show the command list"));
                    }
                    else
                    {
                        localEntries.Add(new Entry(main.áÿèøûéìéçóå + 0, Color.DimGray, "Unknown command, '" + Text_Transmit.Text + "'"));
                    }
                    þüëþÿòðïúûü();
                }
                else
                {
                    lock (main.æááïÿ)
                    {
                        switch (èúìíêîñû.ReadInt32("CommsTransmit", 1))
                        {
                            case 1://Global
                                main.notes.ãáöùãàëúáãûøç(0, Text_Transmit.Text);
                                break;
                            case 2://Session
                                // Session and COM messages are sent only while
                                // main.ðéäóúàë.çàææêâïåû.üêåëàüèéá is true. COM messages also need
                                // that radio's òçñáÿèûøëï, and they carry its ùêëðõãçèæâ as the
                                // channel code that the receive filter in þüëþÿòðïúûü compares
                                // against.
                                if (main.ðéäóúàë.çàææêâïåû.üêåëàüèéá)
                                {
                                    main.notes.ãáöùãàëúáãûøç(1, Text_Transmit.Text);
                                }
                                break;
                            case 3://Com1
                                if (main.ðéäóúàë.çàææêâïåû.üêåëàüèéá && main.íõñ.çüèûóèçìóöåæ != null && main.íõñ.çüèûóèçìóöåæ.éíåëéõõðøñ.òçñáÿèûøëï)
                                {
                                    main.notes.ãáöùãàëúáãûøç((UInt16)main.íõñ.çüèûóèçìóöåæ.éíåëéõõðøñ.ùêëðõãçèæâ, Text_Transmit.Text);
                                }
                                break;
                            case 4://Com2
                                if (main.ðéäóúàë.çàææêâïåû.üêåëàüèéá && main.íõñ.çüèûóèçìóöåæ != null && main.íõñ.çüèûóèçìóöåæ.ûíøúïçòùòû.òçñáÿèûøëï)
                                {
                                    main.notes.ãáöùãàëúáãûøç((UInt16)main.íõñ.çüèûóèçìóöåæ.ûíøúïçòùòû.ùêëðõãçèæâ, Text_Transmit.Text);
                                }
                                break;
                        }
                    }

                    // The cooldown starts after any non-command send attempt, even when a channel
                    // condition above stopped the message from going out.
                    Button_Send.Enabled = false;
                    sendTimer.Start();
                }

                Text_Transmit.Clear();
            }
        }

        /// <summary>
        /// Toggles ignore for the selected contact. It uses the same ééûôîçèêöç test that
        /// þüëþÿòðïúûü uses to hide senders, so the rebuild afterwards hides or shows that sender
        /// right away.
        /// </summary>
        private void Context_Contacts_Ignore_Click(object sender, EventArgs e)
        {
            // contacts and List_Users are filled in the same order, so SelectedIndex maps straight
            // to a Contact. With no selection SelectedIndex is -1 and the user is told to choose
            // one.
            if (List_Users.SelectedIndex >= 0 && List_Users.SelectedIndex < contacts.Count)
            {
                lock (main.æááïÿ)
                {
                    if (main.log.ééûôîçèêöç(ref contacts[List_Users.SelectedIndex].guid) == false)
                    {
                        main.log.òèÿâóåþëáöûáâ(ref contacts[List_Users.SelectedIndex].guid);
                    }
                    else
                    {
                        main.log.áîòíäõõæõññøçëêþ(ref contacts[List_Users.SelectedIndex].guid);
                    }
                }
                þüëþÿòðïúûü();
            }
            else
            {
                MessageBox.Show("Please select a user before selecting the ignore option.", "JoinFS: No User Selected");
            }
        }

        /// <summary>
        /// One handler serves every receive checkbox and transmit radio. SourceControl tells which
        /// control opened Context_Receive, and both controls of that channel are recoloured
        /// together.
        /// </summary>
        private void Context_Receive_Colour_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                ContextMenuStrip parent = item.Owner as ContextMenuStrip;
                if (parent != null)
                {
                    // Global is the fallback, so right-clicking either global control, or an
                    // unmatched source, edits the global colour.
                    string key = "CommsGlobalColour";
                    int defaultColour = GlobalColourDefault;
                    CheckBox checkBox = Check_ReceiveGlobal;
                    RadioButton radioButton = Radio_Global;

                    if (parent.SourceControl == Check_ReceiveSession || parent.SourceControl == Radio_Session)
                    {
                        key = "CommsSessionColour";
                        defaultColour = SessionColourDefault;
                        checkBox = Check_ReceiveSession;
                        radioButton = Radio_Session;
                    }
                    else if (parent.SourceControl == Check_ReceiveCom1 || parent.SourceControl == Radio_Com1)
                    {
                        key = "CommsCom1Colour";
                        defaultColour = Com1ColourDefault;
                        checkBox = Check_ReceiveCom1;
                        radioButton = Radio_Com1;
                    }
                    else if (parent.SourceControl == Check_ReceiveCom2 || parent.SourceControl == Radio_Com2)
                    {
                        key = "CommsCom2Colour";
                        defaultColour = Com2ColourDefault;
                        checkBox = Check_ReceiveCom2;
                        radioButton = Radio_Com2;
                    }

                    ColorDialog dialog = new ColorDialog();
                    dialog.AllowFullOpen = true;
                    dialog.AnyColor = true;
                    dialog.SolidColorOnly = true;
                    dialog.FullOpen = true;
                    dialog.Color = Color.FromArgb(èúìíêîñû.ReadInt32(key, defaultColour));
                    // The colour is stored only if the dialog returns OK. Cancel leaves the stored
                    // value and the controls unchanged.
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        èúìíêîñû.åèìøñÿþÿûç(key, dialog.Color.ToArgb());
                        checkBox.ForeColor = dialog.Color;
                        radioButton.ForeColor = dialog.Color;
                        çÿüïÿúéïäæêêè();
                    }
                }
            }
        }

        private void CommsForm_VisibleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Works from anywhere on the form because the designer sets KeyPreview. Each page moves 20
        /// entries, whatever the number of visible lines.
        /// </summary>
        private void CommsForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.PageUp:
                    scrollOffset += 20;
                    çÿüïÿúéïäæêêè();
                    break;

                case Keys.PageDown:
                    // Clamped at 0 so that paging down stops at the newest entries.
                    scrollOffset = Math.Max(0, scrollOffset - 20);
                    çÿüïÿúéïäæêêè();
                    break;

                case Keys.End:
                    scrollOffset = 0;
                    çÿüïÿúéïäæêêè();
                    break;

                case Keys.Home:
                    // Setting the offset to the entry count makes the first index in çÿüïÿúéïäæêêè
                    // clamp to 0, which shows the oldest lines.
                    scrollOffset = entries.Count;
                    çÿüïÿúéïäæêêè();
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
        /// The ignore filter in þüëþÿòðïúûü reads this checkbox directly, so a rebuild brings
        /// ignored senders in or takes them out.
        /// </summary>
        private void Check_ShowIgnored_CheckedChanged(object sender, EventArgs e)
        {
            þüëþÿòðïúûü();
        }
    }
}
