/*
 * Runs the main window: it reads stored settings, applies command-line switches, builds the helper
 * objects and child windows, opens the UDP port and starts a background loop, then drives the
 * interface from four Windows Forms timers. The background thread calls øéüüôè on six helpers
 * about every 5 ms while holding the lock object øêêáç, and interface code takes the same lock
 * when it reads or changes those helpers. Work asked for from elsewhere is handed to the interface
 * thread through volatile flags, the first queued error text and äìûñçúûïñ counters, which
 * UpdateTimer_Tick consumes once a second. A non-null éèáéþáäè makes the next update tick shut
 * everything down. Child window visibility is saved on close and restored on start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using JoinFS.Resources;

namespace JoinFS
{
	public class öæíõôèåä : Form
	{
		/// <summary>
		/// Holds one keyboard shortcut: its stored text, which of Ctrl, Shift and Alt must be held,
		/// the virtual-key code òÿåÿîú, and ëõöôð, the key state seen on the previous poll, which
		/// lets ShortcutPressed react only to the moment the key goes down.
		/// </summary>
		public class ôààîæãäù 
		{
			public string þëúëüìêâïñï;

			public bool ñúäùæéá;

			public bool ùèûüî;

			public bool ãçë;

			public int òÿåÿîú;

			/// <summary>
			/// Key state from the previous poll; it is overwritten on every ShortcutPressed call
			/// for this shortcut.
			/// </summary>
			public bool ëõöôð;
		}

		/// <summary>
		/// Countdown request flag. øööööõæò arms it, with a count of 1 by default, and each Refresh
		/// call uses up one count and returns true while any remain. UpdateTimer_Tick calls Refresh
		/// once per tick, so a counter armed with 3 refreshes its window on three ticks in a row
		/// and then goes quiet.
		/// </summary>
		public class äìûñçúûïñ
		{
			private volatile int count;

			public void øööööõæò()
			{
				count = 1;
			}

			public void øööööõæò(int count)
			{
				this.count = count;
			}

			public bool Refresh()
			{
				if (count > 0)
				{
					count -= 1;
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// One record read from the embedded resource by úäàãáàæòïåçÿüâôñÿæ, stored in the same
		/// field order: two floats, then a short.
		/// </summary>
		public struct êùùàèðì
		{
			public float õîéëôúóò;

			public float ïäóàñüäàô;

			public short ûëøôêùùòù;
		}

		public const int ëþåûíåïõåôìÿìèüöòð = 1026;

		private const int ShortcutInterval = 100;

		private const int RepaintInterval = 1000;

		private const int UpdateInterval = 1000;

		private const int SessionInterval = 300;

		public const int ÿûùìðàèÿøäþëùïøðþìòñîëî = 40;

		public const int ñííéîòñçíóôãíÿàäüããþáúú = 80;

		private const int MaxInstances = 4;

		/// <summary>
		/// Set once a downloaded version differs from õõäèõþî; UpdateLabel_Click uses it to offer
		/// the update instead of its other actions.
		/// </summary>
		private bool updateAvailable;

		/// <summary>
		/// Number computed from guid at startup; its text form fills myAddressTextBox.
		/// </summary>
		public uint ïèèè;

		public àãÿòçáïì óæÿêèñãü;

		public êìì ôêï;

		public ðæëâêôò çìúúþùþ;

		public ôïöùèøïòáþàç öûññôñõèîïôÿ;

		public ìþîúöêéå íûûäôÿáç;

		public øûòÿæõøñääâ æçäéîøîøìòà;

		public Log log;

		public ÿïåàûðà öþîÿéîü;

		public õéúûðüöêå ÿëàùôäùñà;

		public úèèåüùê óúîþïôó;

		public õâêîã notes;

		public íêõçç þîëñá;

		/// <summary>
		/// When true, ãìôîåïõöóüúà is the UDP port opened at startup; otherwise 6112 is used. Set
		/// from "LocalPortEnabled" or by a valid -port switch.
		/// </summary>
		public bool äáôëçõøñùñüäõòüîóíê;

		/// <summary>
		/// Read from "ConnectOnLaunch" (default on); the -nosim switch clears it.
		/// </summary>
		public bool àéòæóìóõåáâäñþïìôëèíðèô;

		public bool óùæïùåïëþïñ;

		/// <summary>
		/// Hub mode, from "Hub" or -hub. It makes the constructor start a session, turns
		/// Join(string) into a call on øøóÿçðçùëçõúîèçëê, disables the create button and adds the
		/// local count to the users label.
		/// </summary>
		public bool õîþêéíéääôñ;

		public bool êüòóíþèüõúíâàóï;

		public bool ëòòâíøúûôìùïêûõàâòõèú;

		/// <summary>
		/// True while a recording may be unsaved: set by -record and cleared after a save succeeds;
		/// ÿìíõàöïïñúúùâî asks about saving only while it is set.
		/// </summary>
		public bool ûþëéëáö;

		/// <summary>
		/// Exit request. Null keeps the program running; any other value makes the next
		/// UpdateTimer_Tick shut down, and non-empty text is shown in a message box first.
		/// </summary>
		public string éèáéþáäè;

		public äçòäêèòó íùàüéåñë;

		public þèèæèòÿ îïâÿíáâ;

		public ñîãíòþììòáôÿáûï îçóâôïâùåìîêåöá;

		public þðþèðéñèúãñö óàéåâêëáòêëç;

		public îïøîíúãöâÿü àåêüáêôúüðæ;

		public õéóóâèõüããí ñùúðòáæöàèü;

		public ñþþçäáâíóÿêÿ ãéâçççäâòëåø;

		public ðøõêþîëôééó ãäíéîéóòöøí;

		public çæöíàòãôôøïò ëàíîäúåðòõøÿ;

		public øöñôïâóøþþÿêë óõêôëúøïþáëàð;

		public ùðêñàôüÿôðà îîíéëðüôóàå;

		/// <summary>
		/// Checked by SessionTimer_Tick; when set and the ñùúðòáæöàèü window is visible, that
		/// window's ìããñóæóãÿçìå runs once and the flag is cleared.
		/// </summary>
		public bool çåôñëûïâùêéî;

		/// <summary>
		/// First error text waiting to be shown. While one is pending, later errors are only
		/// logged, so at most one box appears per update tick.
		/// </summary>
		private volatile string pendingErrorMessage;

		private Thread workerThread;

		/// <summary>
		/// Tells WorkerLoop to stop; the loop checks it before each pass.
		/// </summary>
		private bool stopWorker;

		/// <summary>
		/// Result of the version download. Null means nothing to handle, empty means the download
		/// failed, and any other text is the version to compare with õõäèõþî.
		/// </summary>
		private string latestVersion;

		/// <summary>
		/// Allows one repeat download after a failed or unusable reply.
		/// </summary>
		private bool versionRetried;

		/// <summary>
		/// While true, ShortcutTimer_Tick still reads the modifier keys but handles no shortcut.
		/// </summary>
		public bool åãáþüçüêùöôòáóâû;

		/// <summary>
		/// Shared guard for the repaint, update and session ticks. A modal message box inside one
		/// tick keeps messages flowing, so another timer could enter mid-tick; while the flag is
		/// set, the other handlers return at once.
		/// </summary>
		private volatile bool timerBusy;

		/// <summary>
		/// Asks every window to redraw fully on the next repaint tick; set when the network button
		/// colours change and during the first seconds after start.
		/// </summary>
		private bool forceRefresh;

		/// <summary>
		/// The five pending flags are set by request methods, possibly from other threads, and are
		/// cleared by UpdateTimer_Tick after it does the work under the lock.
		/// </summary>
		private volatile bool pendingModelLoad;

		private volatile bool pendingModelSave;

		private volatile bool pendingModelClear;

		private volatile bool pendingSimulatorTask1;

		private volatile bool pendingSimulatorTask2;

		private System.Windows.Forms.Timer shortcutTimer = new System.Windows.Forms.Timer();

		private System.Windows.Forms.Timer repaintTimer = new System.Windows.Forms.Timer();

		private System.Windows.Forms.Timer updateTimer = new System.Windows.Forms.Timer();

		private System.Windows.Forms.Timer sessionTimer = new System.Windows.Forms.Timer();

		/// <summary>
		/// Set by Join(string) so that, once connected, the join box is filled with the matching
		/// bookmark, hub or global name.
		/// </summary>
		private bool updateJoinText;

		private Stopwatch uptimeStopwatch;

		private const int WM_SYSCOMMAND = 274;

		private const int SC_MINIMIZE = 61472;

		/// <summary>
		/// Limits each join to one attempt with the password stored in log; Join resets it.
		/// </summary>
		private bool savedPasswordTried;

		/// <summary>
		/// Windows virtual-key codes: 17 Ctrl, 16 Shift, 18 Alt, and 65 to 90 for the letters A to
		/// Z, whose codes equal the uppercase character values.
		/// </summary>
		private static readonly int VkControl = 17;

		private static readonly int VkShift = 16;

		private static readonly int VkMenu = 18;

		private static readonly int KeyA = 65;

		private static readonly int KeyZ = 90;

		/// <summary>
		/// Version as "major.minor.build"; it stays "0.0.0" if ProductVersion does not have four
		/// parts.
		/// </summary>
		public string õõäèõþî = "0.0.0";

		/// <summary>
		/// Folder "JoinFS" under the user's local application data, created at startup if missing.
		/// </summary>
		public string ÿãâåîüàñæïë = ".";

		/// <summary>
		/// Stored under "LastPosition" and reused across runs; ïèèè is derived from it.
		/// </summary>
		public Guid guid = Guid.Empty;

		/// <summary>
		/// Port used only when äáôëçõøñùñüäõòüîóíê is true.
		/// </summary>
		public ushort ãìôîåïõöóüúà = 6112;

		public string ììñÿúäóñîêêëóèäó = "";

		/// <summary>
		/// Read from "ActivityCircle" (default 40) and replaced by a numeric -activitycircle
		/// switch.
		/// </summary>
		public int äëãâúçìþöôàÿôîüøóõèéàû = 40;

		public string ôôéüòåùöüæðàæëåééç = "";

		public string ñÿïïôêþèàõêêôûêôà = "";

		public string ëùòîóéøîúàíãíõü = "";

		public string ìàöáíçâëîâóáãûãã = "";

		public string òûëçöéìñúäïîêúë = "";

		public string îðîéüïëøþúêìæîëâ = "";

		/// <summary>
		/// Lock shared by WorkerLoop and the interface thread. Monitor locks can be re-entered by
		/// the same thread, so ÿìíõàöïïñúúùâî may hold it while calling àìóðåõóÿååþæù, which takes
		/// it again.
		/// </summary>
		public object øêêáç = new object();

		/// <summary>
		/// Number of running processes named like this program's executable, counting this one;
		/// above 4 the program exits.
		/// </summary>
		public int æúöèðïàïÿäîèô = 1;

		public Font äðéîöùøê = new Font("Verdana", 9f);

		/// <summary>
		/// Fetches the version text; it is disposed and set to null once UpdateTimer_Tick has
		/// handled a result.
		/// </summary>
		private WebClient versionWebClient = new WebClient();

		/// <summary>
		/// The six shortcuts filled by úöûïãøåêùäóòì and polled by ShortcutTimer_Tick.
		/// </summary>
		public ôààîæãäù ûòüôîðìúíäèëòòü = new ôààîæãäù();

		public ôààîæãäù ùþñþõèúÿûîîèàëîÿê = new ôààîæãäù();

		public ôààîæãäù çãåúþñçñåÿóñôââëäòå = new ôààîæãäù();

		public ôààîæãäù üòâîðõûëîõüäþãçè = new ôààîæãäù();

		public ôààîæãäù ëöâþîëúüèäâíâ = new ôààîæãäù();

		public ôààîæãäù çûòõìêñåòéþíúù = new ôààîæãäù();

		/// <summary>
		/// Refresh counters; UpdateTimer_Tick pairs each with one child window and refreshes that
		/// window while Refresh returns true.
		/// </summary>
		public äìûñçúûïñ äÿïþöãèêîæüæññðõî = new äìûñçúûïñ();

		public äìûñçúûïñ çòàðñüçãáúûï = new äìûñçúûïñ();

		public äìûñçúûïñ üøÿúêîûüúäøçë = new äìûñçúûïñ();

		public äìûñçúûïñ áïõåöøîöåäêõïöîã = new äìûñçúûïñ();

		public äìûñçúûïñ çìíþäíáëêûëîàõêìúïòå = new äìûñçúûïñ();

		public äìûñçúûïñ êêâíëûúéáõõøéà = new äìûñçúûïñ();

		public äìûñçúûïñ ëúøìãäóûõûÿâòëñöé = new äìûñçúûïñ();

		public äìûñçúûïñ êôöêáëðïæéþøàúùü = new äìûñçúûïñ();

		/// <summary>
		/// Filled from the embedded resource by úäàãáàæòïåçÿüâôñÿæ; when a key repeats, the first
		/// record is kept.
		/// </summary>
		public Dictionary<string, êùùàèðì> èöñöåàäâûâë = new Dictionary<string, êùùàèðì>();

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Button createButton;

		private System.Windows.Forms.MainMenu mainMenu;

		private System.Windows.Forms.MenuItem fileMenu;

		private System.Windows.Forms.MenuItem viewMenu;

		private System.Windows.Forms.StatusStrip mainStatusStrip;

		private System.Windows.Forms.MenuItem exitMenuItem;

		private System.Windows.Forms.MenuItem helpMenu;

		private System.Windows.Forms.MenuItem aboutMenuItem;

		private System.Windows.Forms.MenuItem monitorMenuItem;

		private System.Windows.Forms.TextBox myAddressTextBox;

		private System.Windows.Forms.MenuItem manualMenuItem;

		private System.Windows.Forms.MenuItem helpSeparatorMenuItem;

		private System.Windows.Forms.MenuItem scanModelsMenuItem;

		private System.Windows.Forms.MenuItem fileSeparatorMenuItem;

		private System.Windows.Forms.MenuItem aircraftMenuItem;

		private System.Windows.Forms.MenuItem sessionMenuItem;

		private System.Windows.Forms.MenuItem licenceMenuItem;

		private System.Windows.Forms.ToolStripStatusLabel versionLabel;

		private System.Windows.Forms.MenuItem settingsMenuItem;

		private System.Windows.Forms.ToolStripStatusLabel updateLabel;

		private System.Windows.Forms.MenuItem objectsMenuItem;

		private System.Windows.Forms.MenuItem hubsMenuItem;

		private System.Windows.Forms.ComboBox joinComboBox;

		private System.Windows.Forms.Button simulatorButton;

		private System.Windows.Forms.Button networkButton;

		private System.Windows.Forms.Button joinButton;

		private System.Windows.Forms.ToolStripStatusLabel mapLabel;

		private System.Windows.Forms.ToolStripStatusLabel usersLabel;

		private System.Windows.Forms.MenuItem radarMenuItem;

		private System.Windows.Forms.Button globalButton;

		private System.Windows.Forms.MenuItem supportMenuItem;

		private System.Windows.Forms.MenuItem atcMenuItem;

		private System.Windows.Forms.MenuItem modelMatchingMenuItem;

		private System.Windows.Forms.MenuItem recorderMenuItem;

		private System.Windows.Forms.MenuItem addressBookMenuItem;

		private System.Windows.Forms.MenuItem shortcutsMenuItem;

		private System.Windows.Forms.MenuItem optionsMenuItem;

		private System.Windows.Forms.MenuItem shopMenuItem;

		/// <summary>
		/// The returned short has its top bit set while the key is physically down, whichever
		/// window has focus, so shortcuts work while the program is in the background.
		/// </summary>
		[DllImport("User32.dll")]
		private static extern short GetAsyncKeyState(int vKey);

		/// <summary>
		/// Builds each child window with this form as owner and shows or hides it from its stored
		/// "...FormOpen" value. The hubs window defaults to shown and all others to hidden, so a
		/// first run opens only hubs. The fields stay set until CloseForms clears them, and the
		/// rest of the form guards every use with a null check.
		/// </summary>
		private void CreateForms()
		{
			íùàüéåñë = new äçòäêèòó(this);
			if (ëðæóúáéõ.ReadInt32("HubsFormOpen", 1) == 1)
			{
				íùàüéåñë.Show();
			}
			else
			{
				íùàüéåñë.Hide();
			}
			îçóâôïâùåìîêåöá = new ñîãíòþììòáôÿáûï(this);
			if (ëðæóúáéõ.ReadInt32("BookmarksFormOpen", 0) == 1)
			{
				îçóâôïâùåìîêåöá.Show();
			}
			else
			{
				îçóâôïâùåìîêåöá.Hide();
			}
			óàéåâêëáòêëç = new þðþèðéñèúãñö(this);
			if (ëðæóúáéõ.ReadInt32("AircraftFormOpen", 0) == 1)
			{
				óàéåâêëáòêëç.Show();
			}
			else
			{
				óàéåâêëáòêëç.Hide();
			}
			îïâÿíáâ = new þèèæèòÿ(this);
			if (ëðæóúáéõ.ReadInt32("AtcFormOpen", 0) == 1)
			{
				îïâÿíáâ.Show();
			}
			else
			{
				îïâÿíáâ.Hide();
			}
			àåêüáêôúüðæ = new îïøîíúãöâÿü(this);
			if (ëðæóúáéõ.ReadInt32("ObjectsFormOpen", 0) == 1)
			{
				àåêüáêôúüðæ.Show();
			}
			else
			{
				àåêüáêôúüðæ.Hide();
			}
			ãéâçççäâòëåø = new ñþþçäáâíóÿêÿ(this);
			if (ëðæóúáéõ.ReadInt32("RecorderFormOpen", 0) == 1)
			{
				ãéâçççäâòëåø.Show();
			}
			else
			{
				ãéâçççäâòëåø.Hide();
			}
			ñùúðòáæöàèü = new õéóóâèõüããí(this);
			if (ëðæóúáéõ.ReadInt32("UsersFormOpen", 0) == 1)
			{
				ñùúðòáæöàèü.Show();
			}
			else
			{
				ñùúðòáæöàèü.Hide();
			}
			ãäíéîéóòöøí = new ðøõêþîëôééó(this);
			if (ëðæóúáéõ.ReadInt32("MonitorFormOpen", 0) == 1)
			{
				ãäíéîéóòöøí.Show();
			}
			else
			{
				ãäíéîéóòöøí.Hide();
			}
			ëàíîäúåðòõøÿ = new çæöíàòãôôøïò(this);
			if (ëðæóúáéõ.ReadInt32("EditAllMatchingFormOpen", 0) == 1)
			{
				ëàíîäúåðòõøÿ.Show();
			}
			else
			{
				ëàíîäúåðòõøÿ.Hide();
			}
			óõêôëúøïþáëàð = new øöñôïâóøþþÿêë(this);
			if (ëðæóúáéõ.ReadInt32("ShortcutsFormOpen", 0) == 1)
			{
				óõêôëúøïþáëàð.Show();
			}
			else
			{
				óõêôëúøïþáëàð.Hide();
			}
			îîíéëðüôóàå = new ùðêñàôüÿôðà(this);
			if (ëðæóúáéõ.ReadInt32("OptionsFormOpen", 0) == 1)
			{
				îîíéëðüôóàå.Show();
			}
			else
			{
				îîíéëðüôóàå.Hide();
			}
		}

		/// <summary>
		/// Stores each window's visibility as 1 or 0 under the key CreateForms reads, then closes
		/// it and clears the field. The null checks let this run twice, once from the exit path in
		/// UpdateTimer_Tick and again from OnFormClosed, and the second call does nothing.
		/// </summary>
		private void CloseForms()
		{
			if (íùàüéåñë != null)
			{
				ëðæóúáéõ.òèñøìöûûëõ("HubsFormOpen", íùàüéåñë.Visible ? 1 : 0);
				íùàüéåñë.Close();
				íùàüéåñë = null;
			}
			if (îçóâôïâùåìîêåöá != null)
			{
				ëðæóúáéõ.òèñøìöûûëõ("BookmarksFormOpen", îçóâôïâùåìîêåöá.Visible ? 1 : 0);
				îçóâôïâùåìîêåöá.Close();
				îçóâôïâùåìîêåöá = null;
			}
			if (óàéåâêëáòêëç != null)
			{
				ëðæóúáéõ.òèñøìöûûëõ("AircraftFormOpen", óàéåâêëáòêëç.Visible ? 1 : 0);
				óàéåâêëáòêëç.Close();
				óàéåâêëáòêëç = null;
			}
			if (îïâÿíáâ != null)
			{
				ëðæóúáéõ.òèñøìöûûëõ("AtcFormOpen", îïâÿíáâ.Visible ? 1 : 0);
				îïâÿíáâ.Close();
				îïâÿíáâ = null;
			}
			if (àåêüáêôúüðæ != null)
			{
				ëðæóúáéõ.òèñøìöûûëõ("ObjectsFormOpen", àåêüáêôúüðæ.Visible ? 1 : 0);
				àåêüáêôúüðæ.Close();
				àåêüáêôúüðæ = null;
			}
			if (ãéâçççäâòëåø != null)
			{
				ëðæóúáéõ.òèñøìöûûëõ("RecorderFormOpen", ãéâçççäâòëåø.Visible ? 1 : 0);
				ãéâçççäâòëåø.Close();
				ãéâçççäâòëåø = null;
			}
			if (ñùúðòáæöàèü != null)
			{
				ëðæóúáéõ.òèñøìöûûëõ("UsersFormOpen", ñùúðòáæöàèü.Visible ? 1 : 0);
				ñùúðòáæöàèü.Close();
				ñùúðòáæöàèü = null;
			}
			if (ãäíéîéóòöøí != null)
			{
				ëðæóúáéõ.òèñøìöûûëõ("MonitorFormOpen", ãäíéîéóòöøí.Visible ? 1 : 0);
				ãäíéîéóòöøí.Close();
				ãäíéîéóòöøí = null;
			}
			if (ëàíîäúåðòõøÿ != null)
			{
				ëðæóúáéõ.òèñøìöûûëõ("EditAllMatchingFormOpen", ëàíîäúåðòõøÿ.Visible ? 1 : 0);
				ëàíîäúåðòõøÿ.Close();
				ëàíîäúåðòõøÿ = null;
			}
			if (óõêôëúøïþáëàð != null)
			{
				ëðæóúáéõ.òèñøìöûûëõ("ShortcutsFormOpen", óõêôëúøïþáëàð.Visible ? 1 : 0);
				óõêôëúøïþáëàð.Close();
				óõêôëúøïþáëàð = null;
			}
			if (îîíéëðüôóàå != null)
			{
				ëðæóúáéõ.òèñøìöûûëõ("OptionsFormOpen", îîíéëðüôóàå.Visible ? 1 : 0);
				îîíéëðüôóàå.Close();
				îîíéëðüôóàå = null;
			}
		}

		/// <summary>
		/// The colour properties read the settings on every access, stored as ARGB integers, so
		/// colour changes apply on the next button update without a restart.
		/// </summary>
		public static Color íóîäâóêóñëöëÿøúðãæôùù => Color.FromArgb(ëðæóúáéõ.ReadInt32("ColourActiveBackground", Color.Lime.ToArgb()));

		public static Color þíëúúþÿøõãîäòäù => Color.FromArgb(ëðæóúáéõ.ReadInt32("ColourActiveText", SystemColors.ControlText.ToArgb()));

		public static Color îëþøúãûàäåïùëàõÿûüñçþñ => Color.FromArgb(ëðæóúáéõ.ReadInt32("ColourWaitingBackground", Color.DarkOrange.ToArgb()));

		public static Color æâáêêÿùíîÿåóåçîö => Color.FromArgb(ëðæóúáéõ.ReadInt32("ColourWaitingText", SystemColors.HighlightText.ToArgb()));

		public static Color àøûðáëàäûñæèéøéâíþûøòöä => Color.FromArgb(ëðæóúáéõ.ReadInt32("ColourInactiveBackground", Color.Red.ToArgb()));

		public static Color úìòöäñîéçáøèöåõæø => Color.FromArgb(ëðæóúáéõ.ReadInt32("ColourInactiveText", SystemColors.HighlightText.ToArgb()));

		public static Color éöêâõðæúèì => Color.FromArgb(ëðæóúáéõ.ReadInt32("ColourLabel", Color.Chartreuse.ToArgb()));

		/// <summary>
		/// Writes the message to the log and keeps it only if no other error is waiting; the box
		/// itself appears later from UpdateTimer_Tick on the interface thread.
		/// </summary>
		public void èðíõêèüçôçú(string message)
		{
			ùáòàòëùúèôäì(message);
			if (pendingErrorMessage == null)
			{
				pendingErrorMessage = message;
			}
		}

		/// <summary>
		/// A reply counts as unusable when cancelled, failed, empty or starting with '&lt;'. The
		/// first such reply starts one more download; a second sets latestVersion to "", which
		/// UpdateTimer_Tick treats as finished with no update. Any other text is kept for
		/// comparison.
		/// </summary>
		private void VersionDownloadCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			if (e.Cancelled || e.Error != null || e.Result == null || e.Result.Length == 0 || e.Result[0] == '<')
			{
				if (!versionRetried)
				{
					versionWebClient.DownloadStringAsync(new Uri(Program.íäúã("", false, 1234)));
					versionRetried = true;
				}
				else
				{
					latestVersion = "";
				}
			}
			else
			{
				latestVersion = e.Result;
			}
		}

		/// <summary>
		/// Startup order matters: settings, then command-line switches, then helpers, the UDP port,
		/// sessions, playback, timers and last the worker thread, which calls into helpers built
		/// earlier.
		/// </summary>
		public öæíõôèåä()
		{
			// Any exception during startup is queued as an error message instead of ending the
			// program.
			try
			{
				bool createSession = false;
				bool joinOnStart = false;
				bool joinGlobal = false;
				string path = "";
				bool record = false;
				InitializeComponent();
				// Stored settings are read first so that the command-line switches below can
				// override them.
				äáôëçõøñùñüäõòüîóíê = ëðæóúáéõ.ReadInt32("LocalPortEnabled", 0) == 1;
				ãìôîåïõöóüúà = (ushort)ëðæóúáéõ.ReadInt32("LocalPort", 6112);
				ììñÿúäóñîêêëóèäó = ëðæóúáéõ.ReadString("Nickname", 20);
				àéòæóìóõåáâäñþïìôëèíðèô = (ëðæóúáéõ.ReadInt32("ConnectOnLaunch", 1) == 1 ? true : false);
				äëãâúçìþöôàÿôîüøóõèéàû = ëðæóúáéõ.ReadInt32("ActivityCircle", 40);
				óùæïùåïëþïñ = (ëðæóúáéõ.ReadInt32("Atc", 0) == 1 ? true : false);
				ôôéüòåùöüæðàæëåééç = ëðæóúáéõ.ReadString("AtcAirport", 4).ToUpper();
				õîþêéíéääôñ = (ëðæóúáéõ.ReadInt32("Hub", 0) == 1 ? true : false);
				ñÿïïôêþèàõêêôûêôà = ëðæóúáéõ.ReadString("HubAddress", 40);
				ëùòîóéøîúàíãíõü = ëðæóúáéõ.ReadString("HubName", 25);
				ìàöáíçâëîâóáãûãã = ëðæóúáéõ.ReadString("HubAbout", 40);
				òûëçöéìñúäïîêúë = ëðæóúáéõ.ReadString("HubVoIP", 40);
				îðîéüïëøþúêìæîëâ = ëðæóúáéõ.ReadString("HubEvent", 30);
				êüòóíþèüõúíâàóï = (ëðæóúáéõ.ReadInt32("Whazzup", 0) == 1 ? true : false);
				ëòòâíøúûôìùïêûõàâòõèú = (ëðæóúáéõ.ReadInt32("WhazzupGlobal", 0) == 1 ? true : false);
				myAddressTextBox.Font = äðéîöùøê;
				joinComboBox.Font = äðéîöùøê;
				joinComboBox.Text = ëðæóúáéõ.ReadString("JoinAddress", 40);
				string[] commandLineArgs = Environment.GetCommandLineArgs();
				// Index 0 is the executable path and is skipped, as is any argument not starting
				// with '-'. Switches that take a value advance i past it, and a missing value is
				// ignored. A failed ushort.TryParse still writes 0 into ãìôîåïõöóüúà through its
				// out parameter, but the port is then not enabled, so "-port abc" still opens
				// 6112.
				for (int i = 1; i < commandLineArgs.Length; i++)
				{
					if (commandLineArgs[i].Length <= 0 || commandLineArgs[i][0] != '-')
					{
						continue;
					}
					switch (commandLineArgs[i])
					{
					case "-nosim":
						àéòæóìóõåáâäñþïìôëèíðèô = false;
						break;
					case "-play":
						i++;
						if (i < commandLineArgs.Length)
						{
							path = commandLineArgs[i];
						}
						break;
					case "-record":
						record = true;
						break;
					case "-create":
						createSession = true;
						break;
					case "-join":
						i++;
						if (i < commandLineArgs.Length)
						{
							joinComboBox.Text = commandLineArgs[i];
							joinOnStart = true;
						}
						break;
					case "-port":
						i++;
						if (i < commandLineArgs.Length && ushort.TryParse(commandLineArgs[i], out ãìôîåïõöóüúà))
						{
							äáôëçõøñùñüäõòüîóíê = true;
						}
						break;
					case "-hub":
						õîþêéíéääôñ = true;
						break;
					case "-hubdomain":
						i++;
						if (i < commandLineArgs.Length)
						{
							ñÿïïôêþèàõêêôûêôà = commandLineArgs[i];
						}
						break;
					case "-hubname":
						i++;
						// Names shorter than 3 characters are ignored and the stored name stays.
						if (i < commandLineArgs.Length && commandLineArgs[i].Length >= 3)
						{
							ëùòîóéøîúàíãíõü = commandLineArgs[i];
						}
						break;
					case "-hubabout":
						i++;
						if (i < commandLineArgs.Length)
						{
							ìàöáíçâëîâóáãûãã = commandLineArgs[i];
						}
						break;
					case "-hubvoip":
						i++;
						if (i < commandLineArgs.Length)
						{
							òûëçöéìñúäïîêúë = commandLineArgs[i];
						}
						break;
					case "-hubevent":
						i++;
						if (i < commandLineArgs.Length)
						{
							îðîéüïëøþúêìæîëâ = commandLineArgs[i];
						}
						break;
					case "-nickname":
						i++;
						if (i < commandLineArgs.Length)
						{
							ììñÿúäóñîêêëóèäó = commandLineArgs[i];
						}
						break;
					case "-activitycircle":
						i++;
						if (i < commandLineArgs.Length && int.TryParse(commandLineArgs[i], out var result))
						{
							äëãâúçìþöôàÿôîüøóõèéàû = result;
						}
						break;
					case "-follow":
						i++;
						if (i < commandLineArgs.Length && int.TryParse(commandLineArgs[i], out var result2))
						{
							// This switch writes the setting directly instead of a field, so later
							// runs keep the value.
							ëðæóúáéõ.òèñøìöûûëõ("FollowDistance", result2);
						}
						break;
					case "-atc":
						óùæïùåïëþïñ = true;
						break;
					case "-airport":
						i++;
						if (i < commandLineArgs.Length)
						{
							// Kept to at most four characters in upper case: "-airport abcde"
							// gives "ABCD".
							ôôéüòåùöüæðàæëåééç = commandLineArgs[i].Substring(0, Math.Min(4, commandLineArgs[i].Length)).ToUpper();
						}
						break;
					case "-autobroadcast":
						ëðæóúáéõ.òèñøìöûûëõ("AutoBroadcast", 1);
						break;
					case "-lowbandwidth":
						ëðæóúáéõ.òèñøìöûûëõ("LowBandwidth", 1);
						break;
					case "-minimize":
						base.WindowState = FormWindowState.Minimized;
						break;
					case "-global":
						joinGlobal = true;
						break;
					case "-whazzup":
						êüòóíþèüõúíâàóï = true;
						break;
					case "-whazzup-public":
						êüòóíþèüõúíâàóï = true;
						ëòòâíøúûôìùïêûõàâòõèú = true;
						break;
					}
				}
				uptimeStopwatch = Stopwatch.StartNew();
				// Setting éèáéþáäè here doesn't stop startup; the exit happens on the first update
				// tick, after the message is shown.
				æúöèðïàïÿäîèô = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Length;
				if (æúöèðïàïÿäîèô > 4)
				{
					éèáéþáäè = öóúôîîû.ñãñóÿûòúûïíõ;
				}
				// If the folder can't be created, the error is reported and startup continues.
				try
				{
					ÿãâåîüàñæïë = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JoinFS");
					if (!Directory.Exists(ÿãâåîüàñæïë))
					{
						Directory.CreateDirectory(ÿãâåîüàñæïë);
					}
				}
				catch (Exception e)
				{
					èðíõêèüçôçú(e.Message);
				}
				// Without óæÿêèñãü the program can't continue, so the process ends at once with
				// exit code 1.
				try
				{
					óæÿêèñãü = new àãÿòçáïì();
				}
				catch (Exception e2)
				{
					èðíõêèüçôçú(e2.Message);
					Environment.Exit(1);
				}
				// A missing or malformed stored value makes new Guid throw; a fresh one is then
				// made and saved, so the same value is read on every later run.
				try
				{
					guid = new Guid(ëðæóúáéõ.ReadString("LastPosition"));
				}
				catch
				{
					guid = Guid.NewGuid();
					ëðæóúáéõ.àçðíîüêñøâø("LastPosition", guid.ToString());
				}
				ïèèè = ðæëâêôò.ùöææéçéü(guid);
				myAddressTextBox.Text = ðæëâêôò.äúïóðûìøíääé(ïèèè);
				// A ProductVersion of "a.b.c.d" becomes "a.b.c"; any other shape leaves the
				// default "0.0.0".
				string[] array = Application.ProductVersion.Split('.');
				if (array.Length == 4)
				{
					õõäèõþî = array[0] + "." + array[1] + "." + array[2];
				}
				versionLabel.Text = õõäèõþî;
				// Next(0, 100) returns 0 to 99, so 90 values out of 100 pick the first text and
				// the rest pick the second, shown in a red link colour.
				if (new Random().Next(0, 100) < 90)
				{
					updateLabel.Text = öóúôîîû.Voice;
				}
				else
				{
					updateLabel.Text = öóúôîîû.èöøñõðêöùëðûù;
					updateLabel.LinkColor = Color.FromArgb(255, 66, 77);
				}
				// The log writer is created first because ùáòàòëùúèôäì drops messages while
				// öþîÿéîü is null; the next line is the first message that gets through.
				öþîÿéîü = new ÿïåàûðà(this);
				ùáòàòëùúèôäì("Starting JoinFS " + versionLabel.Text);
				log = new Log(this);
				ôêï = new êìì(this);
				çìúúþùþ = new ðæëâêôò(this);
				öûññôñõèîïôÿ = new ôïöùèøïòáþàç(this);
				íûûäôÿáç = new ìþîúöêéå(this);
				æçäéîøîøìòà = new øûòÿæõøñääâ(this);
				æçäéîøîøìòà.Load();
				ÿëàùôäùñà = new õéúûðüöêå(this);
				óúîþïôó = new úèèåüùê(this);
				notes = new õâêîã(this);
				þîëñá = new íêõçç();
				try
				{
					// Starts in the background; VersionDownloadCompleted receives the reply and
					// UpdateTimer_Tick acts on it.
					versionWebClient.DownloadStringCompleted += VersionDownloadCompleted;
					versionWebClient.DownloadStringAsync(new Uri(Program.íäúã("", false, 1234)));
				}
				catch (Exception e3)
				{
					ùáòàòëùúèôäì(e3.Message);
				}
				úäàãáàæòïåçÿüâôñÿæ();
				úöûïãøåêùäóòì();
				log.Load();
				CreateForms();
				// The port comes from settings or -port only when enabled; otherwise 6112.
				ushort portNumber = (äáôëçõøñùñüäõòüîóíê ? ãìôîåïõöóüúà : ((ushort)6112));
				if (çìúúþùþ.ôðíéêþçææ.Open(portNumber))
				{
					ùáòàòëùúèôäì("Opened UDP port " + portNumber);
					if (õîþêéíéääôñ)
					{
						ùáòàòëùúèôäì("Started hub '" + ëùòîóéøîúàíãíõü + "'");
					}
				}
				// The same two calls as CreateButton_Click, run at startup for -create or in hub
				// mode.
				if (createSession || õîþêéíéääôñ)
				{
					çìúúþùþ.âùîçäõôþðïòäè();
					çìúúþùþ.õêùãøâòöæáãæÿû();
				}
				if (joinGlobal || ëðæóúáéõ.ReadInt32("Global", 0) == 1)
				{
					çìúúþùþ.ëÿúíþåîöãâðòåæïöêô();
				}
				if (joinOnStart)
				{
					Join(joinComboBox.Text.TrimStart(' ').TrimEnd(' '));
				}
				// Playback from -play: the file is read into íûûäôÿáç and then üúÿòíõùêç is
				// called. Helper and I/O errors are reported here; any other exception falls
				// through to the outer catch and ends the rest of startup.
				if (path != "")
				{
					try
					{
						StreamReader streamReader = new StreamReader(path);
						if (streamReader != null)
						{
							BinaryReader binaryReader = new BinaryReader(streamReader.BaseStream);
							if (binaryReader != null)
							{
								íûûäôÿáç.Read(binaryReader);
								íûûäôÿáç.üúÿòíõùêç();
							}
						}
					}
					catch (êìì.àáòôøíòááôõôè e4)
					{
						èðíõêèüçôçú(e4.Message);
					}
					catch (Exception e4) when (e4 is IOException || e4 is UnauthorizedAccessException)
					{
						èðíõêèüçôçú(e4.Message);
					}
				}
				// Starts recording right away and marks it unsaved, so closing the window asks to
				// save.
				if (record)
				{
					íûûäôÿáç.ñâçííóìåöàò(paused: false);
					ûþëéëáö = true;
				}
				// Sets button states and colours once, before the timers start.
				ëðâòàòùüäñûæáå();
				åþàñóüîãôè();
				shortcutTimer.Tick += ShortcutTimer_Tick;
				shortcutTimer.Interval = 100;
				shortcutTimer.Start();
				repaintTimer.Tick += RepaintTimer_Tick;
				repaintTimer.Interval = 1000;
				repaintTimer.Start();
				updateTimer.Tick += UpdateTimer_Tick;
				updateTimer.Interval = 1000;
				updateTimer.Start();
				sessionTimer.Tick += SessionTimer_Tick;
				sessionTimer.Interval = 300;
				sessionTimer.Start();
				// The worker starts after every helper it calls exists; the shutdown code waits up
				// to 5 seconds for it to stop.
				workerThread = new Thread(WorkerLoop);
				workerThread.Start();
				// Names shorter than 2 characters open a dialog. If the user confirms a name that
				// is still too short after trimming, two random letters from A to Z (65 plus 0 to
				// 25) are used instead. A cancelled dialog leaves the nickname unchanged and
				// unsaved.
				if (ììñÿúäóñîêêëóèäó.Length < 2)
				{
					òèñêúâøïûòáõ nicknameForm = new òèñêúâøïûòáõ(this);
					if (nicknameForm.ShowDialog() == DialogResult.OK)
					{
						ììñÿúäóñîêêëóèäó = nicknameForm.äéíäùììô.TrimStart(' ').TrimEnd(' ');
						if (ììñÿúäóñîêêëóèäó.Length < 2)
						{
							ììñÿúäóñîêêëóèäó = "";
							Random random = new Random((int)DateTime.Now.Ticks);
							ììñÿúäóñîêêëóèäó += ((char)(65 + random.Next(0, 26))).ToString();
							ììñÿúäóñîêêëóèäó += ((char)(65 + random.Next(0, 26))).ToString();
						}
						ëðæóúáéõ.àçðíîüêñøâø("Nickname", ììñÿúäóñîêêëóèäó);
					}
				}
			}
			catch (Exception e5)
			{
				èðíõêèüçôçú(e5.Message);
			}
		}

		/// <summary>
		/// Handles an error raised around ôêï. Code 0x80004005 is ignored completely. Code
		/// 0xC00000B0 logs a fixed message and any other code logs the exception text; both then
		/// close ôêï under the shared lock.
		/// </summary>
		public void óàóøòâðéùÿøääëã(COMException exception)
		{
			uint errorCode = (uint)exception.ErrorCode;
			if (errorCode != 0x80004005u)
			{
				if (errorCode == 0xC00000B0u)
				{
					ùáòàòëùúèôäì("Lost connection to simulator");
					lock (øêêáç)
					{
						ôêï.Close();
					}
				}
				else
				{
					ùáòàòëùúèôäì(exception.Message);
					lock (øêêáç)
					{
						ôêï.Close();
					}
				}
			}
		}

		/// <summary>
		/// Each pass runs the six updates under the lock and then sleeps for whatever is left of a
		/// 5 ms budget. A pass taking 2 ms sleeps 3 ms; one taking 5 ms or more starts the next
		/// pass at once.
		/// </summary>
		private void WorkerLoop()
		{
			Stopwatch stopwatch = Stopwatch.StartNew();
			while (!stopWorker)
			{
				long elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
				lock (øêêáç)
				{
					ôêï.øéüüôè();
					çìúúþùþ.øéüüôè();
					íûûäôÿáç.øéüüôè();
					ÿëàùôäùñà.øéüüôè();
					óúîþïôó.øéüüôè();
					notes.øéüüôè();
				}
				long num = stopwatch.ElapsedMilliseconds - elapsedMilliseconds;
				long num2 = 5 - num;
				if (num2 > 0)
				{
					Thread.Sleep((int)num2);
				}
			}
		}

		/// <summary>
		/// Moving bit 15, the down flag, to bit 0 and masking it gives true only while the key is
		/// held.
		/// </summary>
		private bool IsKeyDown(int key)
		{
			return (GetAsyncKeyState(key) >> 15 & 1) == 1;
		}

		/// <summary>
		/// Reports a press only on the poll where the key changes from up to down and the held
		/// modifiers exactly match the shortcut. Holding the key doesn't repeat, and an extra
		/// modifier blocks a match: Ctrl+Shift+N doesn't trigger Ctrl+N. The stored key state is
		/// updated even when the modifiers don't match.
		/// </summary>
		private bool ShortcutPressed(bool control, bool shift, bool alt, ôààîæãäù shortcut)
		{
			bool wasDown = shortcut.ëõöôð;
			shortcut.ëõöôð = IsKeyDown(shortcut.òÿåÿîú);
			if (shortcut.ñúäùæéá == control && shortcut.ùèûüî == shift && shortcut.ãçë == alt && !wasDown && shortcut.ëõöôð)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Parses text like "CTRL+SHIFT+K": every part except the last can set a modifier, with
		/// unknown words ignored, and the first character of the last part becomes the key if it is
		/// 'A' to 'Z'. "CTRL+F" gives Ctrl with key 70. "CTRL+f" gives 102, which is out of range,
		/// so the key stays 'A'.
		/// </summary>
		private void LoadShortcut(string name, string defaultValue, ôààîæãäù shortcut)
		{
			shortcut.ñúäùæéá = false;
			shortcut.ùèûüî = false;
			shortcut.ãçë = false;
			shortcut.òÿåÿîú = KeyA;
			shortcut.ëõöôð = false;
			shortcut.þëúëüìêâïñï = ëðæóúáéõ.ReadString(name, defaultValue);
			string[] array = shortcut.þëúëüìêâïñï.Split('+');
			for (int i = 0; i < array.Length - 1; i++)
			{
				if (array[i].Equals("CTRL"))
				{
					shortcut.ñúäùæéá = true;
				}
				else if (array[i].Equals("SHIFT"))
				{
					shortcut.ùèûüî = true;
				}
				else if (array[i].Equals("ALT"))
				{
					shortcut.ãçë = true;
				}
			}
			if (array.Length != 0)
			{
				char[] array2 = array[array.Length - 1].ToCharArray();
				if (array2.Length != 0 && array2[0] >= KeyA && array2[0] <= KeyZ)
				{
					shortcut.òÿåÿîú = array2[0];
				}
			}
		}

		/// <summary>
		/// Reloads all six shortcuts from settings, each with a Ctrl+letter default.
		/// </summary>
		public void úöûïãøåêùäóòì()
		{
			LoadShortcut("ShortcutNetworkKey", "CTRL+N", ûòüôîðìúíäèëòòü);
			LoadShortcut("ShortcutSimulatorKey", "CTRL+S", ùþñþõèúÿûîîèàëîÿê);
			LoadShortcut("ShortcutAllowSharedkKey", "CTRL+A", çãåúþñçñåÿóñôââëäòå);
			LoadShortcut("ShortcutHandOverKey", "CTRL+H", üòâîðõûëîõüäþãçè);
			LoadShortcut("ShortcutEnterKey", "CTRL+E", ëöâþîëúüèäâíâ);
			LoadShortcut("ShortcutFollowKey", "CTRL+F", çûòõìêñåòéþíúù);
		}

		/// <summary>
		/// Modifiers are read once per tick and shared by all shortcuts. Each shortcut also needs
		/// its own "Shortcut..." setting on; because of the &amp;&amp; order, a disabled shortcut
		/// is not polled, so its previous-state flag is not updated.
		/// </summary>
		private void ShortcutTimer_Tick(object sender, EventArgs e)
		{
			bool control = IsKeyDown(VkControl);
			bool shift = IsKeyDown(VkShift);
			bool alt = IsKeyDown(VkMenu);
			if (åãáþüçüêùöôòáóâû)
			{
				return;
			}
			if (ëðæóúáéõ.ReadInt32("ShortcutNetwork", 0) == 1 && ShortcutPressed(control, shift, alt, ûòüôîðìúíäèëòòü))
			{
				êðóòìòøþáüöæø();
			}
			if (ëðæóúáéõ.ReadInt32("ShortcutSimulator", 0) == 1 && ShortcutPressed(control, shift, alt, ùþñþõèúÿûîîèàëîÿê))
			{
				åÿéïîàæìóúõåèíâ();
			}
			// Toggles the selected entry in log between the two calls, based on its current state,
			// then arms the counter so the ñùúðòáæöàèü window refreshes on the next update tick.
			if (ëðæóúáéõ.ReadInt32("ShortcutAllowShared", 0) == 1 && ShortcutPressed(control, shift, alt, çãåúþñçñåÿóñôââëäòå) && ñùúðòáæöàèü != null)
			{
				ëöâùñûÿáê.õäìñ selected = ñùúðòáæöàèü.óúåéàåóõüôøóôæå();
				if (selected.íâæôø())
				{
					if (log.èåüøþïàñõééé(selected))
					{
						log.êøåîîõäéëâãìñðíõþî(selected);
					}
					else
					{
						log.íàðøâôøêóâøõæþñ(selected);
					}
					êêâíëûúéáõõøéà.øööööõæò();
				}
			}
			// Selecting the entry already stored clears it back to default; selecting any other
			// entry replaces it.
			if (ëðæóúáéõ.ReadInt32("ShortcutHandOver", 0) == 1 && ShortcutPressed(control, shift, alt, üòâîðõûëîõüäþãçè) && ñùúðòáæöàèü != null)
			{
				ëöâùñûÿáê.õäìñ selected2 = ñùúðòáæöàèü.óúåéàåóõüôøóôæå();
				if (selected2.íâæôø())
				{
					if (çìúúþùþ.çûçîúååòæòóøòöïïéñî == selected2)
					{
						çìúúþùþ.çûçîúååòæòóøòöïïéñî = default(ëöâùñûÿáê.õäìñ);
					}
					else
					{
						çìúúþùþ.çûçîúååòæòóøòöïïéñî = selected2;
					}
					êêâíëûúéáõõøéà.øööööõæò();
				}
			}
			if (ëðæóúáéõ.ReadInt32("ShortcutEnter", 0) == 1 && ShortcutPressed(control, shift, alt, ëöâþîëúüèäâíâ) && óàéåâêëáòêëç != null)
			{
				óàéåâêëáòêëç.äíêãúâÿíÿúèêæãþõñèûûöûøéïöÿçåäþüãìå(null, EventArgs.Empty);
			}
			if (ëðæóúáéõ.ReadInt32("ShortcutFollow", 0) == 1 && ShortcutPressed(control, shift, alt, çûòõìêñåòéþíúù) && óàéåâêëáòêëç != null)
			{
				óàéåâêëáòêëç.ãôìåêûðñïúÿðöûãòúíõæüøÿèéöáøë(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// During the first 6 seconds of uptime every tick is a full refresh; later, only ticks
		/// after a network button colour change are. The flag is passed to every open window and
		/// then cleared.
		/// </summary>
		private void RepaintTimer_Tick(object sender, EventArgs e)
		{
			if (timerBusy)
			{
				return;
			}
			timerBusy = true;
			if (ùþêôöðåòïáõ < 6.0)
			{
				forceRefresh = true;
			}
			if (íùàüéåñë != null)
			{
				íùàüéåñë.ãäüãìûääòîúàûþó(forceRefresh);
			}
			if (îçóâôïâùåìîêåöá != null)
			{
				îçóâôïâùåìîêåöá.ãäüãìûääòîúàûþó(forceRefresh);
			}
			if (óàéåâêëáòêëç != null)
			{
				óàéåâêëáòêëç.ãäüãìûääòîúàûþó(forceRefresh);
			}
			if (îïâÿíáâ != null)
			{
				îïâÿíáâ.ãäüãìûääòîúàûþó(forceRefresh);
			}
			if (àåêüáêôúüðæ != null)
			{
				àåêüáêôúüðæ.ãäüãìûääòîúàûþó(forceRefresh);
			}
			if (ñùúðòáæöàèü != null)
			{
				ñùúðòáæöàèü.ãäüãìûääòîúàûþó(forceRefresh);
			}
			if (ãäíéîéóòöøí != null)
			{
				ãäíéîéóòöøí.ãäüãìûääòîúàûþó(forceRefresh);
			}
			forceRefresh = false;
			timerBusy = false;
		}

		/// <summary>
		/// These request methods only set a flag; UpdateTimer_Tick does the work on the interface
		/// thread under the lock, in the order clear, load, save, then the two simulator tasks.
		/// </summary>
		public void êëîóÿâàþìáùÿïíøêëçòñðùãï()
		{
			pendingModelLoad = true;
		}

		public void àéãìûþæèãéãîþãûÿééúçôøéû()
		{
			pendingModelSave = true;
		}

		public void àáàùûøçñîþüõøüðèöçïñûãíðü()
		{
			pendingModelClear = true;
		}

		public void åõðêïûçàçÿòôôãóéàõäÿîûãéíðñö()
		{
			pendingSimulatorTask1 = true;
		}

		public void åäåãàñáåâïòøñöþòêâðîïøûåõïáò()
		{
			pendingSimulatorTask2 = true;
		}

		private void UpdateTimer_Tick(object sender, EventArgs e)
		{
			if (timerBusy)
			{
				return;
			}
			timerBusy = true;
			// The version reply is handled once. If it is non-empty and not exactly equal to
			// õõäèõþî, the dialog appears only if "AskVersion" doesn't hold this version yet. For
			// example, with current "1.2.3", reply "1.2.4" and stored "1.2.4", no dialog appears
			// but the update label still changes.
			if (latestVersion != null)
			{
				if (latestVersion.Length > 0 && !latestVersion.Equals(õõäèõþî))
				{
					if (!ëðæóúáéõ.ReadString("AskVersion").Equals(latestVersion))
					{
						if (MessageBox.Show(öóúôîîû.èüùîîøãöìô, "JoinFS: New Version", MessageBoxButtons.YesNo) == DialogResult.Yes)
						{
							Process.Start(Program.íäúã("", false, 1234));
							// Accepting sets an empty exit request, so the block just below shuts
							// the program down in this same tick with no message box.
							éèáéþáäè = "";
						}
						ëðæóúáéõ.àçðíîüêñøâø("AskVersion", latestVersion);
					}
					updateAvailable = true;
					updateLabel.Text = öóúôîîû.æþäûõóãæëÿäñòóïë;
					updateLabel.LinkColor = Color.DodgerBlue;
				}
				latestVersion = null;
				versionWebClient.Dispose();
				versionWebClient = null;
			}
			// Shutdown order: stop networking, stop the worker and wait up to 5 seconds, save and
			// close child windows, close ôêï, then exit. Application.Exit closes the main form, so
			// OnFormClosed repeats this sequence, and the null checks in CloseForms keep the
			// repeat harmless.
			if (éèáéþáäè != null)
			{
				çìúúþùþ.âùîçäõôþðïòäè();
				stopWorker = true;
				workerThread.Join(5000);
				CloseForms();
				ôêï.Close();
				if (éèáéþáäè.Length > 0)
				{
					MessageBox.Show(éèáéþáäè, "JoinFS");
				}
				Application.Exit();
			}
			// Each flag is cleared inside the lock after its work finishes, so a request made
			// during the work is also cleared.
			if (pendingModelClear)
			{
				lock (øêêáç)
				{
					öûññôñõèîïôÿ.Clear();
					pendingModelClear = false;
				}
			}
			if (pendingModelLoad)
			{
				lock (øêêáç)
				{
					öûññôñõèîïôÿ.Load();
					pendingModelLoad = false;
				}
			}
			if (pendingModelSave)
			{
				lock (øêêáç)
				{
					öûññôñõèîïôÿ.Save();
					pendingModelSave = false;
				}
			}
			if (pendingSimulatorTask1)
			{
				lock (øêêáç)
				{
					if (ôêï != null)
					{
						ôêï.ìùëûÿãúóöãòáüãñæêÿûþò();
					}
					pendingSimulatorTask1 = false;
				}
			}
			if (pendingSimulatorTask2)
			{
				lock (øêêáç)
				{
					if (ôêï != null)
					{
						ôêï.áæúÿôöãòëíõòôþöîåìäáù();
					}
					pendingSimulatorTask2 = false;
				}
			}
			// Each counter that fires refreshes its paired window if it still exists; the counter
			// is used up even when the window is null.
			if (ëúøìãäóûõûÿâòëñöé.Refresh() && ëàíîäúåðòõøÿ != null)
			{
				ëàíîäúåðòõøÿ.ùïåáúàþñîöõïà();
			}
			if (äÿïþöãèêîæüæññðõî.Refresh() && óàéåâêëáòêëç != null)
			{
				óàéåâêëáòêëç.ùïåáúàþñîöõïà();
			}
			if (çòàðñüçãáúûï.Refresh() && îïâÿíáâ != null)
			{
				îïâÿíáâ.ùïåáúàþñîöõïà();
			}
			if (üøÿúêîûüúäøçë.Refresh() && íùàüéåñë != null)
			{
				íùàüéåñë.ùïåáúàþñîöõïà();
			}
			if (áïõåöøîöåäêõïöîã.Refresh() && àåêüáêôúüðæ != null)
			{
				àåêüáêôúüðæ.ùïåáúàþñîöõïà();
			}
			if (çìíþäíáëêûëîàõêìúïòå.Refresh() && îçóâôïâùåìîêåöá != null)
			{
				îçóâôïâùåìîêåöá.ùïåáúàþñîöõïà();
			}
			if (êêâíëûúéáõõøéà.Refresh() && ñùúðòáæöàèü != null)
			{
				ñùúðòáæöàèü.êïçãôàôåíÿðï();
			}
			if (êôöêáëðïæéþøàúùü.Refresh() && ãäíéîéóòöøí != null)
			{
				ãäíéîéóòöøí.ùïåáúàþñîöõïà();
			}
			// Shown modally while timerBusy stays true, so the other ticks skip until the box is
			// closed.
			if (pendingErrorMessage != null)
			{
				MessageBox.Show(pendingErrorMessage, "JoinFS");
				pendingErrorMessage = null;
			}
			if (ãéâçççäâòëåø != null && ãéâçççäâòëåø.Visible)
			{
				ãéâçççäâòëåø.ùïåáúàþñîöõïà();
			}
			if (Visible)
			{
				// Runs only once the connection reports ÿèìàíöéðé, then stops. The text is the
				// global name if ñùüÿíÿòîàäðãñ is set, else the bookmark whose endpoint matches
				// öûãùåúíáòäòç, else the matching hub's name; with no match the join box keeps its
				// text.
				if (updateJoinText && çìúúþùþ.ôðíéêþçææ.ÿèìàíöéðé)
				{
					updateJoinText = false;
					string text = "";
					lock (øêêáç)
					{
						if (çìúúþùþ.ôðíéêþçææ.CurrentState != ëöâùñûÿáê.State.ôäøáãòääãþô)
						{
							if (çìúúþùþ.ôðíéêþçææ.ñùüÿíÿòîàäðãñ)
							{
								text = öóúôîîû.ðìõñèù;
							}
							else
							{
								øûòÿæõøñääâ.þðíéàúçûþëûêúòñô bookmark = æçäéîøîøìòà.åãâææþí.Find((øûòÿæõøñääâ.þðíéàúçûþëûêúòñô f) => f.ôêïãíþìã.Equals(çìúúþùþ.öûãùåúíáòäòç));
								if (bookmark != null)
								{
									text = bookmark.ëîìâ;
								}
								else
								{
									ðæëâêôò.åèù hub = çìúúþùþ.åìÿüçìô.Find((ðæëâêôò.åèù h) => h.ôêïãíþìã.Equals(çìúúþùþ.öûãùåúíáòäòç));
									if (hub != null)
									{
										text = hub.ëîìâ;
									}
								}
							}
						}
					}
					if (text.Length > 0)
					{
						joinComboBox.Text = text;
					}
				}
				// Builds "a,b" for the users label. For a, hubs with ðëáãìïäñìáÿæá false add their
				// counts, and those with it true add only their largest count; in hub mode the
				// local count plus one joins the same rule. With local 3 not flagged, flagged hubs
				// 10 and 7 and an unflagged 5, a = 4 + 5 + 10 = 19. b is òþÿøåæèó.Count plus one
				// when ÿèìàíöéðé.
				string text2 = "";
				lock (øêêáç)
				{
					int num = 0;
					int num2 = 0;
					if (õîþêéíéääôñ)
					{
						if (çìúúþùþ.ôðíéêþçææ.ñùüÿíÿòîàäðãñ)
						{
							num2 = çìúúþùþ.ôðíéêþçææ.óäêþïùïæú + 1;
						}
						else
						{
							num += çìúúþùþ.ôðíéêþçææ.óäêþïùïæú + 1;
						}
					}
					foreach (ðæëâêôò.åèù hub in çìúúþùþ.åìÿüçìô)
					{
						if (hub.ðëáãìïäñìáÿæá)
						{
							if (hub.øõåëõ > num2)
							{
								num2 = hub.øõåëõ;
							}
						}
						else
						{
							num += hub.øõåëõ;
						}
					}
					num += num2;
					int num3 = çìúúþùþ.òþÿøåæèó.Count + (çìúúþùþ.ôðíéêþçææ.ÿèìàíöéðé ? 1 : 0);
					text2 = num + "," + num3;
				}
				// Assigning only on change avoids redrawing the status strip every second.
				if (!usersLabel.Text.Equals(text2))
				{
					usersLabel.Text = text2;
				}
				åþàñóüîãôè();
				ëðâòàòùüäñûæáå();
			}
			timerBusy = false;
		}

		private void SessionTimer_Tick(object sender, EventArgs e)
		{
			if (!timerBusy)
			{
				timerBusy = true;
				if (ñùúðòáæöàèü != null && ñùúðòáæöàèü.Visible && çåôñëûïâùêéî)
				{
					ñùúðòáæöàèü.ìããñóæóãÿçìå();
					çåôñëûïâùêéî = false;
				}
				timerBusy = false;
			}
		}

		/// <summary>
		/// Seconds since startup as a fraction, from raw stopwatch ticks divided by ticks per
		/// second.
		/// </summary>
		public double ùþêôöðåòïáõ => (double)uptimeStopwatch.ElapsedTicks / (double)Stopwatch.Frequency;

		protected override void DefWndProc(ref Message m)
		{
			base.DefWndProc(ref m);
		}

		public static bool öàñõôâîå(string text)
		{
			string[] array = text.Split(' ', '\t');
			foreach (string uriString in array)
			{
				if (Uri.IsWellFormedUriString(uriString, UriKind.Absolute))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Opens the first well-formed absolute URI among the space- or tab-separated words and
		/// ignores the rest.
		/// </summary>
		public static void ðþâüàæþ(string text)
		{
			string[] array = text.Split(' ', '\t');
			foreach (string word in array)
			{
				if (Uri.IsWellFormedUriString(word, UriKind.Absolute))
				{
					Process.Start(word);
					break;
				}
			}
		}

		/// <summary>
		/// Cancelling the dialog leaves ûþëéëáö set. After a save the folder is remembered for the
		/// next dialog and the recording no longer counts as unsaved.
		/// </summary>
		public void àìóðåõóÿååþæù()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.InitialDirectory = ëðæóúáéõ.ReadString("RecordingFolder");
			saveFileDialog.Filter = "JoinFS files (*.jfs)|*.jfs";
			saveFileDialog.FilterIndex = 1;
			saveFileDialog.RestoreDirectory = true;
			SaveFileDialog saveFileDialog2 = saveFileDialog;
			if (saveFileDialog2.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			Stream stream;
			if ((stream = saveFileDialog2.OpenFile()) != null)
			{
				lock (øêêáç)
				{
					íûûäôÿáç.Write(new BinaryWriter(stream));
					stream.Close();
				}
				ëðæóúáéõ.àçðíîüêñøâø("RecordingFolder", Path.GetDirectoryName(saveFileDialog2.FileName));
				ûþëéëáö = false;
			}
		}

		/// <summary>
		/// Asks only when the recording is unsaved; No leaves it unsaved and unwritten.
		/// </summary>
		public void ÿìíõàöïïñúúùâî()
		{
			if (ûþëéëáö && MessageBox.Show(öóúôîîû.ôëéáíáóâåðÿùíîáòãòþé, "JoinFS: " + öóúôîîû.ëãåïñïîûùïïöÿôäà, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				lock (øêêáç)
				{
					àìóðåõóÿååþæù();
				}
			}
		}

		/// <summary>
		/// Reads records of string, float, float, short until PeekChar reports the end of the data.
		/// A read error is reported, and records read before it stay in the dictionary.
		/// </summary>
		public void úäàãáàæòïåçÿüâôñÿæ()
		{
			try
			{
				BinaryReader binaryReader = new BinaryReader((Stream)new MemoryStream(JoinFS.Properties.Resources.èìîïãóíó));
				while (binaryReader.PeekChar() != -1)
				{
					string key = binaryReader.ReadString();
					êùùàèðì value = default(êùùàèðì);
					value.õîéëôúóò = binaryReader.ReadSingle();
					value.ïäóàñüäàô = binaryReader.ReadSingle();
					value.ûëøôêùùòù = binaryReader.ReadInt16();
					if (!èöñöåàäâûâë.ContainsKey(key))
					{
						èöñöåàäâûâë.Add(key, value);
					}
				}
			}
			catch (Exception e)
			{
				èðíõêèüçôçú(e.Message);
			}
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			ëðæóúáéõ.òèñøìöûûëõ("MainFormX", base.Location.X);
			ëðæóúáéõ.òèñøìöûûëõ("MainFormY", base.Location.Y);
		}

		/// <summary>
		/// -1 means no position was saved, so the designer's placement stays. A saved position is
		/// used only if the whole window fits inside one screen's working area; otherwise Windows
		/// picks the bounds, which keeps the window from opening off-screen after a display change.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			int num = ëðæóúáéõ.ReadInt32("MainFormX", -1);
			int num2 = ëðæóúáéõ.ReadInt32("MainFormY", -1);
			if (num != -1 || num2 != -1)
			{
				bool flag = true;
				Screen[] allScreens = Screen.AllScreens;
				foreach (Screen screen in allScreens)
				{
					Rectangle workingArea = screen.WorkingArea;
					if (workingArea.Contains(new Rectangle(num, num2, base.Size.Width, base.Size.Height)))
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
				}
			}
			// Tooltips are on unless "ToolTips" is 0; the text comes from localized resources.
			if (ëðæóúáéõ.ReadInt32("ToolTips", 1) == 1)
			{
				ToolTip toolTip = new ToolTip();
				toolTip.ShowAlways = true;
				toolTip.IsBalloon = true;
				toolTip.AutomaticDelay = 1500;
				toolTip.SetToolTip(createButton, öóúôîîû.ÿñìõòþäþòèïäóáôå);
				toolTip.SetToolTip(myAddressTextBox, öóúôîîû.øèóïöë);
				toolTip.SetToolTip(joinComboBox, öóúôîîû.üáéåúáÿó);
				toolTip.SetToolTip(joinButton, öóúôîîû.âÿôÿìòïùõóöîëù);
				toolTip.SetToolTip(globalButton, öóúôîîû.ìàíäõûôîáùúàïüðü);
				toolTip.SetToolTip(networkButton, öóúôîîû.åúêæçìþêöîêÿóàçøù);
				toolTip.SetToolTip(simulatorButton, öóúôîîû.òäáéëñøôùöíùìüìëèçÿ);
				toolTip.SetToolTip(mainStatusStrip, öóúôîîû.æêôéðæåüáâ);
			}
		}

		/// <summary>
		/// Networking and the worker stop before the save prompt, so the recording no longer
		/// changes while the user decides.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			çìúúþùþ.âùîçäõôþðïòäè();
			stopWorker = true;
			workerThread.Join(5000);
			CloseForms();
			ÿìíõàöïïñúúùâî();
			ôêï.Close();
			base.OnFormClosed(e);
		}

		/// <summary>
		/// Asks only once: "AskSimConnect" is set to 1 whichever button is pressed.
		/// </summary>
		public void üáèèïìëæäùûöï()
		{
			if (ëðæóúáéõ.ReadInt32("AskSimConnect") == 0)
			{
				if (MessageBox.Show(öóúôîîû.üáèèïìëæäùûöï, "JoinFS: SimConnect", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					Process.Start(Program.íäúã("", false, 1234));
				}
				ëðæóúáéõ.òèñøìöûûëõ("AskSimConnect", 1);
			}
		}

		/// <summary>
		/// Messages sent before öþîÿéîü exists are dropped.
		/// </summary>
		public void ùáòàòëùúèôäì(string s)
		{
			if (öþîÿéîü != null)
			{
				lock (øêêáç)
				{
					öþîÿéîü.Write(s);
				}
			}
		}

		/// <summary>
		/// Like ùáòàòëùúèôäì, but writes only when öþîÿéîü.þìàèüìðó is true.
		/// </summary>
		public void ðçÿðñåãèáåøëëéç(string s)
		{
			if (öþîÿéîü != null && öþîÿéîü.þìàèüìðó)
			{
				lock (øêêáç)
				{
					öþîÿéîü.Write(s);
				}
			}
		}

		/// <summary>
		/// Refreshes the join controls and network button, and handles a password request. When the
		/// state is éãüúðâñàèè with úöïòîúéèàãçâ set, the password saved in log is tried once per
		/// join. If there is none, or it was already tried, a dialog asks; a non-zero typed
		/// password is sent and saved in log, and cancelling leaves things as they are.
		/// </summary>
		public void ëðâòàòùüäñûæáå()
		{
			if (Visible)
			{
				if (çìúúþùþ.ôðíéêþçææ.CurrentState == ëöâùñûÿáê.State.éãüúðâñàèè && çìúúþùþ.ôðíéêþçææ.úöïòîúéèàãçâ)
				{
					çìúúþùþ.âùîçäõôþðïòäè();
					uint password = 0;
					if (!savedPasswordTried)
					{
						lock (øêêáç)
						{
							password = log.èøêøåãöëòüáèáüþ(çìúúþùþ.öûãùåúíáòäòç);
							if (password != 0)
							{
								çìúúþùþ.þðïòìóððèîçü(çìúúþùþ.öûãùåúíáòäòç, password);
								savedPasswordTried = true;
							}
						}
					}
					if (password == 0)
					{
						ìôúééíúáÿîìø passwordForm = new ìôúééíúáÿîìø(this);
						if (passwordForm.ShowDialog() == DialogResult.OK)
						{
							password = ëöâùñûÿáê.öñùìúçîéáüìû(passwordForm.îãóééñâà.TrimStart(' ').TrimEnd(' '));
							lock (øêêáç)
							{
								çìúúþùþ.þðïòìóððèîçü(çìúúþùþ.öûãùåúíáòäòç, password);
								if (password != 0)
								{
									log.íèíüñãéâèðñ(çìúúþùþ.öûãùåúíáòäòç, password);
								}
							}
						}
					}
				}
				// In hub mode only the create button is disabled and it reads "Hub"; otherwise any
				// state other than ôäøáãòääãþô disables create, join, address and global.
				bool createEnabled = true;
				bool joinEnabled = true;
				bool addressEnabled = true;
				bool globalEnabled = true;
				string createText = öóúôîîû.Create;
				lock (øêêáç)
				{
					if (õîþêéíéääôñ)
					{
						createEnabled = false;
						createText = "Hub";
					}
					else if (çìúúþùþ.ôðíéêþçææ.CurrentState != ëöâùñûÿáê.State.ôäøáãòääãþô)
					{
						createEnabled = false;
						joinEnabled = false;
						addressEnabled = false;
						globalEnabled = false;
					}
				}
				if (createButton.Enabled != createEnabled)
				{
					createButton.Enabled = createEnabled;
				}
				if (joinButton.Enabled != joinEnabled)
				{
					joinButton.Enabled = joinEnabled;
				}
				if (joinComboBox.Enabled != addressEnabled)
				{
					joinComboBox.Enabled = addressEnabled;
				}
				if (globalButton.Enabled != globalEnabled)
				{
					globalButton.Enabled = globalEnabled;
				}
				if (!createButton.Text.Equals(createText))
				{
					createButton.Text = createText;
				}
				// Starts with the waiting colours: ÿèìàíöéðé switches to active, ôäøáãòääãþô to
				// inactive unless ùïëñÿêâõóèïãòÿñû is set, and every other state stays waiting. A
				// colour change forces a full repaint on the next repaint tick.
				Color backColor = îëþøúãûàäåïùëàõÿûüñçþñ;
				Color foreColor = æâáêêÿùíîÿåóåçîö;
				string text = öóúôîîû.ðæëâêôò;
				lock (øêêáç)
				{
					switch (çìúúþùþ.ôðíéêþçææ.CurrentState)
					{
					case ëöâùñûÿáê.State.ÿèìàíöéðé:
						backColor = íóîäâóêóñëöëÿøúðãæôùù;
						foreColor = þíëúúþÿøõãîäòäù;
						if (çìúúþùþ.ôðíéêþçææ.åàûëùäèé)
						{
							text = öóúôîîû.åàûëùäèé;
						}
						break;
					case ëöâùñûÿáê.State.ôäøáãòääãþô:
						if (!çìúúþùþ.ùïëñÿêâõóèïãòÿñû)
						{
							backColor = àøûðáëàäûñæèéøéâíþûøòöä;
							foreColor = úìòöäñîéçáøèöåõæø;
						}
						break;
					}
				}
				if (networkButton.BackColor != backColor)
				{
					networkButton.BackColor = backColor;
					forceRefresh = true;
				}
				if (networkButton.ForeColor != foreColor)
				{
					networkButton.ForeColor = foreColor;
					forceRefresh = true;
				}
				if (!networkButton.Text.Equals(text))
				{
					networkButton.Text = text;
				}
			}
		}

		/// <summary>
		/// Active when ôêï.ÿèìàíöéðé, waiting when only éãüúðâñàèè, otherwise inactive.
		/// </summary>
		public void åþàñóüîãôè()
		{
			if (Visible)
			{
				Color backColor = àøûðáëàäûñæèéøéâíþûøòöä;
				Color foreColor = úìòöäñîéçáøèöåõæø;
				lock (øêêáç)
				{
					if (ôêï.ÿèìàíöéðé)
					{
						backColor = íóîäâóêóñëöëÿøúðãæôùù;
						foreColor = þíëúúþÿøõãîäòäù;
					}
					else if (ôêï.éãüúðâñàèè)
					{
						backColor = îëþøúãûàäåïùëàõÿûüñçþñ;
						foreColor = æâáêêÿùíîÿåóåçîö;
					}
				}
				if (simulatorButton.BackColor != backColor)
				{
					simulatorButton.BackColor = backColor;
				}
				if (simulatorButton.ForeColor != foreColor)
				{
					simulatorButton.ForeColor = foreColor;
				}
			}
		}

		/// <summary>
		/// Names are copied under the lock and sorted, and the combo box is filled after the lock
		/// is released.
		/// </summary>
		public void çõæêâïäæéäíêôõãþ()
		{
			List<string> items = new List<string>();
			lock (øêêáç)
			{
				foreach (øûòÿæõøñääâ.þðíéàúçûþëûêúòñô bookmark in æçäéîøîøìòà.åãâææþí)
				{
					items.Add(bookmark.ëîìâ);
				}
			}
			items.Sort();
			joinComboBox.Items.Clear();
			joinComboBox.Items.AddRange(items.ToArray());
		}

		private void CreateButton_Click(object sender, EventArgs e)
		{
			çìúúþùþ.âùîçäõôþðïòäè();
			çìúúþùþ.õêùãøâòöæáãæÿû();
			ëðâòàòùüäñûæáå();
		}

		private void JoinButton_Click(object sender, EventArgs e)
		{
			Join(joinComboBox.Text.TrimStart(' ').TrimEnd(' '));
		}

		/// <summary>
		/// Disconnects ôêï if it is connected or waiting, otherwise connects it; shared by the
		/// simulator button and its shortcut.
		/// </summary>
		public void åÿéïîàæìóúõåèíâ()
		{
			lock (øêêáç)
			{
				if (ôêï.ÿèìàíöéðé || ôêï.éãüúðâñàèè)
				{
					ôêï.Close();
				}
				else
				{
					ôêï.Connect();
				}
			}
			åþàñóüîãôè();
		}

		private void SimulatorButton_Click(object sender, EventArgs e)
		{
			åÿéïîàæìóúõåèíâ();
		}

		/// <summary>
		/// Cases in order: a set ùïëñÿêâõóèïãòÿñû is just cleared; a session in any state but
		/// ôäøáãòääãþô is ended; an empty join box starts a new session; otherwise the box text is
		/// joined.
		/// </summary>
		public void êðóòìòøþáüöæø()
		{
			bool flag = çìúúþùþ.ôðíéêþçææ.CurrentState != ëöâùñûÿáê.State.ôäøáãòääãþô;
			if (çìúúþùþ.ùïëñÿêâõóèïãòÿñû)
			{
				çìúúþùþ.ùïëñÿêâõóèïãòÿñû = false;
			}
			else if (flag)
			{
				çìúúþùþ.âùîçäõôþðïòäè();
			}
			else if (joinComboBox.Text == null || joinComboBox.Text.Length == 0)
			{
				çìúúþùþ.âùîçäõôþðïòäè();
				çìúúþùþ.õêùãøâòöæáãæÿû();
			}
			else
			{
				Join(joinComboBox.Text.TrimStart(' ').TrimEnd(' '));
			}
			ëðâòàòùüäñûæáå();
		}

		private void NetworkButton_Click(object sender, EventArgs e)
		{
			êðóòìòøþáüöæø();
		}

		/// <summary>
		/// Each Join overload ends the current session first and allows one new try with a saved
		/// password.
		/// </summary>
		public void Join(uint code)
		{
			çìúúþùþ.âùîçäõôþðïòäè();
			savedPasswordTried = false;
			çìúúþùþ.ñæüùëÿóåðïäôôüëð(code);
			ëðâòàòùüäñûæáå();
		}

		public void Join(IPEndPoint endPoint)
		{
			çìúúþùþ.âùîçäõôþðïòäè();
			savedPasswordTried = false;
			çìúúþùþ.þðïòìóððèîçü(endPoint, 0u);
			ëðâòàòùüäñûæáå();
		}

		public void Join(string address)
		{
			updateJoinText = true;
			if (õîþêéíéääôñ)
			{
				if (address.Length > 0)
				{
					lock (øêêáç)
					{
						if (çìúúþùþ.îöõöùüâëáìÿü(address, (ushort)6112, out IPEndPoint endPoint))
						{
							çìúúþùþ.øøóÿçðçùëçõúîèçëê(endPoint);
						}
					}
				}
				return;
			}
			ëðæóúáéõ.àçðíîüêñøâø("JoinAddress", address);
			if (address.Equals(öóúôîîû.ðìõñèù))
			{
				çìúúþùþ.âùîçäõôþðïòäè();
				çìúúþùþ.ëÿúíþåîöãâðòåæïöêô();
				ëðâòàòùüäñûæáå();
				return;
			}
			uint num = ðæëâêôò.ùöææéçéü(address);
			if (num != 0)
			{
				Join(num);
				return;
			}
			ðæëâêôò.åèù hub = çìúúþùþ.åìÿüçìô.Find((ðæëâêôò.åèù h) => h.ëîìâ.Equals(address));
			if (hub != null)
			{
				Join(hub.ôêïãíþìã);
				return;
			}
			øûòÿæõøñääâ.þðíéàúçûþëûêúòñô bookmark = æçäéîøîøìòà.åãâææþí.Find((øûòÿæõøñääâ.þðíéàúçûþëûêúòñô f) => f.ëîìâ.Equals(address));
			if (bookmark != null)
			{
				if (bookmark.ïèèè != 0)
				{
					Join(bookmark.ïèèè);
				}
				else
				{
					Join(bookmark.ôêïãíþìã);
				}
				return;
			}
			string[] array = address.Split(':');
			if (array.Length != 0)
			{
				int result = 6112;
				if (array.Length > 1 && !int.TryParse(array[1], out result))
				{
					èðíõêèüçôçú(öóúôîîû.ìöõñôÿçóàøàéúîëôé + " '" + array[1] + "'. " + öóúôîîû.éüòîÿèìçìúæóàöãüø);
					return;
				}
				// Only IPv4 literals are joined directly; any other text goes to ëãúåéãëäò under
				// the lock.
				if (IPAddress.TryParse(array[0], out var ipAddress) && ipAddress.AddressFamily == AddressFamily.InterNetwork)
				{
					Join(new IPEndPoint(ipAddress, result));
					return;
				}
				bool flag = false;
				lock (øêêáç)
				{
					flag = çìúúþùþ.ëãúåéãëäò(array[0], out ipAddress);
				}
				if (flag)
				{
					Join(new IPEndPoint(ipAddress, result));
					return;
				}
			}
			èðíõêèüçôçú(öóúôîîû.ëððòõõöàåäùûøöùüåñ);
		}

		/// <summary>
		/// Clipboard errors are only logged, so a click never shows an error box.
		/// </summary>
		private void MyAddress_Click(object sender, EventArgs e)
		{
			try
			{
				myAddressTextBox.SelectAll();
				if (myAddressTextBox.Text != null && myAddressTextBox.Text.Length > 0)
				{
					Clipboard.SetText(myAddressTextBox.Text);
				}
			}
			catch (Exception e2)
			{
				ùáòàòëùúèôäì("Failed to copy my address to the clipboard." + e2.Message);
			}
		}

		private void ScanModels_Click(object sender, EventArgs e)
		{
			öûññôñõèîïôÿ.êñèìòâ();
		}

		/// <summary>
		/// The dialog may change "LowBandwidth", so the value is copied to the connection after it
		/// closes.
		/// </summary>
		private void Settings_Click(object sender, EventArgs e)
		{
			new ÿôñëàùÿõðöðé(this).ShowDialog();
			lock (øêêáç)
			{
				çìúúþùþ.ôðíéêþçææ.ðÿçêæîòùüëóõ = ëðæóúáéõ.ReadInt32("LowBandwidth", 0) == 1;
			}
		}

		private void Exit_Click(object sender, EventArgs e)
		{
			Application.Exit();
		}

		/// <summary>
		/// Arming the counter refreshes the window on the next update tick; setting Minimized,
		/// showing, then Normal brings back a window that was minimized or hidden at normal size.
		/// </summary>
		private void Hubs_Click(object sender, EventArgs e)
		{
			if (íùàüéåñë != null)
			{
				üøÿúêîûüúäøçë.øööööõæò();
				íùàüéåñë.WindowState = FormWindowState.Minimized;
				íùàüéåñë.Show();
				íùàüéåñë.WindowState = FormWindowState.Normal;
			}
		}

		private void Aircraft_Click(object sender, EventArgs e)
		{
			if (óàéåâêëáòêëç != null)
			{
				äÿïþöãèêîæüæññðõî.øööööõæò();
				óàéåâêëáòêëç.WindowState = FormWindowState.Minimized;
				óàéåâêëáòêëç.Show();
				óàéåâêëáòêëç.WindowState = FormWindowState.Normal;
			}
		}

		private void Atc_Click(object sender, EventArgs e)
		{
			if (îïâÿíáâ != null)
			{
				çòàðñüçãáúûï.øööööõæò();
				îïâÿíáâ.WindowState = FormWindowState.Minimized;
				îïâÿíáâ.Show();
				îïâÿíáâ.WindowState = FormWindowState.Normal;
			}
		}

		private void Objects_Click(object sender, EventArgs e)
		{
			if (àåêüáêôúüðæ != null)
			{
				áïõåöøîöåäêõïöîã.øööööõæò();
				àåêüáêôúüðæ.WindowState = FormWindowState.Minimized;
				àåêüáêôúüðæ.Show();
				àåêüáêôúüðæ.WindowState = FormWindowState.Normal;
			}
		}

		/// <summary>
		/// The session window is refreshed at once instead of through a counter.
		/// </summary>
		private void Session_Click(object sender, EventArgs e)
		{
			if (ñùúðòáæöàèü != null)
			{
				ñùúðòáæöàèü.ùïåáúàþñîöõïà();
				ñùúðòáæöàèü.WindowState = FormWindowState.Minimized;
				ñùúðòáæöàèü.Show();
				ñùúðòáæöàèü.WindowState = FormWindowState.Normal;
			}
		}

		private void Monitor_Click(object sender, EventArgs e)
		{
			if (ãäíéîéóòöøí != null)
			{
				ãäíéîéóòöøí.WindowState = FormWindowState.Minimized;
				ãäíéîéóòöøí.Show();
				ãäíéîéóòöøí.WindowState = FormWindowState.Normal;
			}
		}

		private void Manual_Click(object sender, EventArgs e)
		{
			Process.Start(Program.íäúã("", false, 1234));
		}

		private void Licence_Click(object sender, EventArgs e)
		{
			Process.Start("Licence.rtf");
		}

		private void About_Click(object sender, EventArgs e)
		{
			new ïêïéúîêãì().ShowDialog();
		}

		/// <summary>
		/// Offers the update when one is available; otherwise the label text decides between the
		/// two fixed addresses and a local file, whose start errors are ignored.
		/// </summary>
		private void UpdateLabel_Click(object sender, EventArgs e)
		{
			if (updateAvailable)
			{
				if (MessageBox.Show(öóúôîîû.ñêëúúóâùçúð, "JoinFS: " + öóúôîîû.æþäûõóãæëÿäñòóïë, MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					Process.Start(Program.íäúã("", false, 1234));
					éèáéþáäè = "";
				}
			}
			else if (updateLabel.Text.Equals(öóúôîîû.èöøñõðêöùëðûù))
			{
				Process.Start("https://donate.example/");
			}
			else if (File.Exists(Program.íäúã("", false, 1234)))
			{
				try
				{
					Process.Start(Program.íäúã("", false, 1234));
				}
				catch
				{
				}
			}
			else
			{
				Process.Start("https://downloads.example/scx/");
			}
		}

		private void MapLabel_Click(object sender, EventArgs e)
		{
			Process.Start(Program.íäúã("", false, 1234));
		}

		/// <summary>
		/// The "AlwaysOnTop" setting is reapplied on each focus change, so a change in settings
		/// works without a restart.
		/// </summary>
		private void MainForm_Activated(object sender, EventArgs e)
		{
			if (ëðæóúáéõ.ReadInt32("AlwaysOnTop", 0) == 1)
			{
				TopMost = true;
			}
			else
			{
				TopMost = false;
			}
		}

		private void MainForm_Deactivate(object sender, EventArgs e)
		{
			if (ëðæóúáéõ.ReadInt32("AlwaysOnTop", 0) == 1)
			{
				TopMost = true;
			}
			else
			{
				TopMost = false;
			}
		}

		private void GlobalButton_Click(object sender, EventArgs e)
		{
			çìúúþùþ.âùîçäõôþðïòäè();
			çìúúþùþ.ëÿúíþåîöãâðòåæïöêô();
			ëðâòàòùüäñûæáå();
		}

		private void Radar_Click(object sender, EventArgs e)
		{
			Process.Start(Program.íäúã("", false, 1234));
		}

		private void MainForm_KeyDown(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// Runs an update pass as soon as the window appears, so labels and buttons don't wait up
		/// to a second for the timer.
		/// </summary>
		private void MainForm_VisibleChanged(object sender, EventArgs e)
		{
			if (Visible)
			{
				UpdateTimer_Tick(sender, e);
			}
		}

		private void Support_Click(object sender, EventArgs e)
		{
			Process.Start(Program.íäúã("", false, 1234));
		}

		/// <summary>
		/// Matching needs ôêï in the ÿèìàíöéðé state; otherwise only a message is shown.
		/// </summary>
		private void ModelMatching_Click(object sender, EventArgs e)
		{
			if (!ôêï.ÿèìàíöéðé)
			{
				MessageBox.Show(öóúôîîû.ìñþéùáøþåþïïûæøúèñå, "JoinFS: " + öóúôîîû.áåôéõÿéâëûíñùàðôð);
			}
			else if (ëàíîäúåðòõøÿ != null)
			{
				ëàíîäúåðòõøÿ.WindowState = FormWindowState.Minimized;
				ëàíîäúåðòõøÿ.Show();
				ëàíîäúåðòõøÿ.WindowState = FormWindowState.Normal;
			}
		}

		private void Shortcuts_Click(object sender, EventArgs e)
		{
			óõêôëúøïþáëàð.WindowState = FormWindowState.Minimized;
			óõêôëúøïþáëàð.Show();
			óõêôëúøïþáëàð.WindowState = FormWindowState.Normal;
		}

		private void Options_Click(object sender, EventArgs e)
		{
			îîíéëðüôóàå.WindowState = FormWindowState.Minimized;
			îîíéëðüôóàå.Show();
			îîíéëðüôóàå.WindowState = FormWindowState.Normal;
		}

		private void Recorder_Click(object sender, EventArgs e)
		{
			if (ãéâçççäâòëåø != null)
			{
				ãéâçççäâòëåø.ùïåáúàþñîöõïà();
				ãéâçççäâòëåø.WindowState = FormWindowState.Minimized;
				ãéâçççäâòëåø.Show();
				ãéâçççäâòëåø.WindowState = FormWindowState.Normal;
			}
		}

		private void AddressBook_Click(object sender, EventArgs e)
		{
			if (îçóâôïâùåìîêåöá != null)
			{
				çìíþäíáëêûëîàõêìúïòå.øööööõæò();
				îçóâôïâùåìîêåöá.WindowState = FormWindowState.Minimized;
				îçóâôïâùåìîêåöá.Show();
				îçóâôïâùåìîêåöá.WindowState = FormWindowState.Normal;
			}
		}

		private void Shop_Click(object sender, EventArgs e)
		{
			Process.Start("https://store.example/");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and menus, loads their text and layout from the form's resources and
		/// connects the handlers above. The join button is the AcceptButton, so Enter starts a
		/// join, and KeyPreview sends key events to the form first.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(öæíõôèåä));
			this.createButton = new System.Windows.Forms.Button();
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.fileMenu = new System.Windows.Forms.MenuItem();
			this.scanModelsMenuItem = new System.Windows.Forms.MenuItem();
			this.modelMatchingMenuItem = new System.Windows.Forms.MenuItem();
			this.addressBookMenuItem = new System.Windows.Forms.MenuItem();
			this.recorderMenuItem = new System.Windows.Forms.MenuItem();
			this.shortcutsMenuItem = new System.Windows.Forms.MenuItem();
			this.optionsMenuItem = new System.Windows.Forms.MenuItem();
			this.fileSeparatorMenuItem = new System.Windows.Forms.MenuItem();
			this.settingsMenuItem = new System.Windows.Forms.MenuItem();
			this.exitMenuItem = new System.Windows.Forms.MenuItem();
			this.viewMenu = new System.Windows.Forms.MenuItem();
			this.hubsMenuItem = new System.Windows.Forms.MenuItem();
			this.atcMenuItem = new System.Windows.Forms.MenuItem();
			this.sessionMenuItem = new System.Windows.Forms.MenuItem();
			this.aircraftMenuItem = new System.Windows.Forms.MenuItem();
			this.objectsMenuItem = new System.Windows.Forms.MenuItem();
			this.monitorMenuItem = new System.Windows.Forms.MenuItem();
			this.helpMenu = new System.Windows.Forms.MenuItem();
			this.supportMenuItem = new System.Windows.Forms.MenuItem();
			this.manualMenuItem = new System.Windows.Forms.MenuItem();
			this.shopMenuItem = new System.Windows.Forms.MenuItem();
			this.radarMenuItem = new System.Windows.Forms.MenuItem();
			this.licenceMenuItem = new System.Windows.Forms.MenuItem();
			this.helpSeparatorMenuItem = new System.Windows.Forms.MenuItem();
			this.aboutMenuItem = new System.Windows.Forms.MenuItem();
			this.mainStatusStrip = new System.Windows.Forms.StatusStrip();
			this.versionLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.mapLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.usersLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.updateLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.myAddressTextBox = new System.Windows.Forms.TextBox();
			this.joinComboBox = new System.Windows.Forms.ComboBox();
			this.simulatorButton = new System.Windows.Forms.Button();
			this.networkButton = new System.Windows.Forms.Button();
			this.joinButton = new System.Windows.Forms.Button();
			this.globalButton = new System.Windows.Forms.Button();
			this.mainStatusStrip.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.createButton, "Button_Create");
			this.createButton.Name = "Button_Create";
			this.createButton.UseVisualStyleBackColor = true;
			this.createButton.Click += new System.EventHandler(this.CreateButton_Click);
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.fileMenu,
			this.viewMenu,
			this.helpMenu});
			resources.ApplyResources(this.mainMenu, "JoinFS_Menu");
			resources.ApplyResources(this.fileMenu, "Menu_File");
			this.fileMenu.Index = 0;
			this.fileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.scanModelsMenuItem,
			this.modelMatchingMenuItem,
			this.addressBookMenuItem,
			this.recorderMenuItem,
			this.shortcutsMenuItem,
			this.optionsMenuItem,
			this.fileSeparatorMenuItem,
			this.settingsMenuItem,
			this.exitMenuItem});
			resources.ApplyResources(this.scanModelsMenuItem, "Menu_File_ScanModels");
			this.scanModelsMenuItem.Index = 0;
			this.scanModelsMenuItem.Click += new System.EventHandler(this.ScanModels_Click);
			resources.ApplyResources(this.modelMatchingMenuItem, "Menu_File_ModelMatching");
			this.modelMatchingMenuItem.Index = 1;
			this.modelMatchingMenuItem.Click += new System.EventHandler(this.ModelMatching_Click);
			resources.ApplyResources(this.addressBookMenuItem, "Menu_File_AddressBook");
			this.addressBookMenuItem.Index = 2;
			this.addressBookMenuItem.Click += new System.EventHandler(this.AddressBook_Click);
			resources.ApplyResources(this.recorderMenuItem, "Menu_File_Recorder");
			this.recorderMenuItem.Index = 3;
			this.recorderMenuItem.Click += new System.EventHandler(this.Recorder_Click);
			resources.ApplyResources(this.shortcutsMenuItem, "Menu_File_Shortcuts");
			this.shortcutsMenuItem.Index = 4;
			this.shortcutsMenuItem.Click += new System.EventHandler(this.Shortcuts_Click);
			resources.ApplyResources(this.optionsMenuItem, "Menu_File_Options");
			this.optionsMenuItem.Index = 5;
			this.optionsMenuItem.Click += new System.EventHandler(this.Options_Click);
			resources.ApplyResources(this.fileSeparatorMenuItem, "toolStripMenuItem3");
			this.fileSeparatorMenuItem.Index = 6;
			resources.ApplyResources(this.settingsMenuItem, "Menu_File_Settings");
			this.settingsMenuItem.Index = 7;
			this.settingsMenuItem.Click += new System.EventHandler(this.Settings_Click);
			resources.ApplyResources(this.exitMenuItem, "Menu_Exit");
			this.exitMenuItem.Index = 8;
			this.exitMenuItem.Click += new System.EventHandler(this.Exit_Click);
			resources.ApplyResources(this.viewMenu, "Menu_View");
			this.viewMenu.Index = 1;
			this.viewMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.hubsMenuItem,
			this.atcMenuItem,
			this.sessionMenuItem,
			this.aircraftMenuItem,
			this.objectsMenuItem,
			this.monitorMenuItem});
			resources.ApplyResources(this.hubsMenuItem, "Menu_View_Hubs");
			this.hubsMenuItem.Index = 0;
			this.hubsMenuItem.Click += new System.EventHandler(this.Hubs_Click);
			resources.ApplyResources(this.atcMenuItem, "Menu_View_Atc");
			this.atcMenuItem.Index = 1;
			this.atcMenuItem.Click += new System.EventHandler(this.Atc_Click);
			resources.ApplyResources(this.sessionMenuItem, "Menu_View_Session");
			this.sessionMenuItem.Index = 2;
			this.sessionMenuItem.Click += new System.EventHandler(this.Session_Click);
			resources.ApplyResources(this.aircraftMenuItem, "Menu_View_Aircraft");
			this.aircraftMenuItem.Index = 3;
			this.aircraftMenuItem.Click += new System.EventHandler(this.Aircraft_Click);
			resources.ApplyResources(this.objectsMenuItem, "Menu_View_Objects");
			this.objectsMenuItem.Index = 4;
			this.objectsMenuItem.Click += new System.EventHandler(this.Objects_Click);
			resources.ApplyResources(this.monitorMenuItem, "Menu_View_Monitor");
			this.monitorMenuItem.Index = 5;
			this.monitorMenuItem.Click += new System.EventHandler(this.Monitor_Click);
			resources.ApplyResources(this.helpMenu, "Menu_Help");
			this.helpMenu.Index = 2;
			this.helpMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.supportMenuItem,
			this.manualMenuItem,
			this.shopMenuItem,
			this.radarMenuItem,
			this.licenceMenuItem,
			this.helpSeparatorMenuItem,
			this.aboutMenuItem});
			resources.ApplyResources(this.supportMenuItem, "Menu_Help_Support");
			this.supportMenuItem.Index = 0;
			this.supportMenuItem.Click += new System.EventHandler(this.Support_Click);
			resources.ApplyResources(this.manualMenuItem, "Menu_Help_Manual");
			this.manualMenuItem.Index = 1;
			this.manualMenuItem.Click += new System.EventHandler(this.Manual_Click);
			resources.ApplyResources(this.shopMenuItem, "Menu_Help_Shop");
			this.shopMenuItem.Index = 2;
			this.shopMenuItem.Click += new System.EventHandler(this.Shop_Click);
			resources.ApplyResources(this.radarMenuItem, "Menu_Help_Radar");
			this.radarMenuItem.Index = 3;
			this.radarMenuItem.Click += new System.EventHandler(this.Radar_Click);
			resources.ApplyResources(this.licenceMenuItem, "Menu_Help_Licence");
			this.licenceMenuItem.Index = 4;
			this.licenceMenuItem.Click += new System.EventHandler(this.Licence_Click);
			resources.ApplyResources(this.helpSeparatorMenuItem, "toolStripMenuItem2");
			this.helpSeparatorMenuItem.Index = 5;
			resources.ApplyResources(this.aboutMenuItem, "Menu_Help_About");
			this.aboutMenuItem.Index = 6;
			this.aboutMenuItem.Click += new System.EventHandler(this.About_Click);
			resources.ApplyResources(this.mainStatusStrip, "StatusStrip_Main");
			this.mainStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.versionLabel,
			this.mapLabel,
			this.usersLabel,
			this.updateLabel});
			this.mainStatusStrip.Name = "StatusStrip_Main";
			this.mainStatusStrip.SizingGrip = false;
			resources.ApplyResources(this.versionLabel, "Tool_Version");
			this.versionLabel.ActiveLinkColor = System.Drawing.Color.Blue;
			this.versionLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.versionLabel.ForeColor = System.Drawing.Color.Gray;
			this.versionLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.versionLabel.LinkColor = System.Drawing.Color.DodgerBlue;
			this.versionLabel.Name = "Tool_Version";
			resources.ApplyResources(this.mapLabel, "Tool_Map");
			this.mapLabel.ActiveLinkColor = System.Drawing.Color.Blue;
			this.mapLabel.BorderSides = ToolStripStatusLabelBorderSides.Left;
			this.mapLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.mapLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.mapLabel.IsLink = true;
			this.mapLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.mapLabel.LinkColor = System.Drawing.Color.DodgerBlue;
			this.mapLabel.Name = "Tool_Map";
			this.mapLabel.Click += new System.EventHandler(this.MapLabel_Click);
			resources.ApplyResources(this.usersLabel, "Tool_Users");
			this.usersLabel.BorderSides = ToolStripStatusLabelBorderSides.Left;
			this.usersLabel.ForeColor = System.Drawing.Color.Gray;
			this.usersLabel.Name = "Tool_Users";
			resources.ApplyResources(this.updateLabel, "Tool_Update");
			this.updateLabel.ActiveLinkColor = System.Drawing.Color.Blue;
			this.updateLabel.BorderSides = ToolStripStatusLabelBorderSides.Left;
			this.updateLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.updateLabel.ForeColor = System.Drawing.Color.DodgerBlue;
			this.updateLabel.IsLink = true;
			this.updateLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.updateLabel.LinkColor = System.Drawing.Color.DodgerBlue;
			this.updateLabel.Name = "Tool_Update";
			this.updateLabel.Click += new System.EventHandler(this.UpdateLabel_Click);
			resources.ApplyResources(this.myAddressTextBox, "Text_MyIP");
			this.myAddressTextBox.Name = "Text_MyIP";
			this.myAddressTextBox.ReadOnly = true;
			this.myAddressTextBox.Click += new System.EventHandler(this.MyAddress_Click);
			resources.ApplyResources(this.joinComboBox, "Combo_Join");
			this.joinComboBox.DropDownWidth = 200;
			this.joinComboBox.FormattingEnabled = true;
			this.joinComboBox.Name = "Combo_Join";
			resources.ApplyResources(this.simulatorButton, "Button_Simulator");
			this.simulatorButton.BackColor = System.Drawing.SystemColors.Control;
			this.simulatorButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.simulatorButton.Name = "Button_Simulator";
			this.simulatorButton.UseVisualStyleBackColor = false;
			this.simulatorButton.Click += new System.EventHandler(this.SimulatorButton_Click);
			resources.ApplyResources(this.networkButton, "Button_Network");
			this.networkButton.BackColor = System.Drawing.SystemColors.Control;
			this.networkButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.networkButton.Name = "Button_Network";
			this.networkButton.UseVisualStyleBackColor = false;
			this.networkButton.Click += new System.EventHandler(this.NetworkButton_Click);
			resources.ApplyResources(this.joinButton, "Button_Join");
			this.joinButton.Name = "Button_Join";
			this.joinButton.UseVisualStyleBackColor = true;
			this.joinButton.Click += new System.EventHandler(this.JoinButton_Click);
			resources.ApplyResources(this.globalButton, "Button_Global");
			this.globalButton.Name = "Button_Global";
			this.globalButton.UseVisualStyleBackColor = true;
			this.globalButton.Click += new System.EventHandler(this.GlobalButton_Click);
			this.AcceptButton = this.joinButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.globalButton);
			this.Controls.Add(this.joinButton);
			this.Controls.Add(this.networkButton);
			this.Controls.Add(this.simulatorButton);
			this.Controls.Add(this.joinComboBox);
			this.Controls.Add(this.myAddressTextBox);
			this.Controls.Add(this.mainStatusStrip);
			this.Controls.Add(this.createButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.VisibleChanged += new System.EventHandler(this.MainForm_VisibleChanged);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.mainStatusStrip.ResumeLayout(false);
			this.mainStatusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
