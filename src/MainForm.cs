/*
 * Runs the main window that ties together the simulator link, the network node, the recorder, the
 * logs and the child windows. The constructor reads settings and command-line options, builds each
 * component, and starts an asynchronous version check. It then starts a worker thread that polls
 * the simulator, network, recorder, database and announcer every few milliseconds. On the UI
 * thread, a one-second timer handles the version prompt, shutdown requests, simulator connection
 * retries and status display, and a five-second timer refreshes the child forms. Everything both
 * threads touch is guarded by lock(this), so any new shared access must take the same lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;
using System.Runtime.InteropServices;
using System.Threading;
using System.Net;
using System.IO;
using System.Net.Sockets;
using System.Diagnostics;
using System.Drawing;

namespace JoinFS
{
	/// <summary>
	/// Main window and owner of every component; each component gets this form as its constructor
	/// argument, and this form is also the object locked by both threads.
	/// </summary>
	public class MainForm : Form
	{
		
		/// <summary>
		/// One entry of the airport table built by LoadCoordinates, keyed by airport name.
		/// </summary>
		public struct AirportData
		{
			public float Latitude;
			public float Longitude;
			/// <summary>
			/// Read as a 16-bit integer from the coordinate resource, so its range is -32768 to
			/// 32767.
			/// </summary>
			public short Elevation;
		}
		/// <summary>
		/// Window message id that DefWndProc treats as a SimConnect notification and answers by
		/// calling ReceiveMessage.
		/// </summary>
		public const int WM_USER_SIMCONNECT = 1026;
		public const int MaxLogLines = 100;
		/// <summary>
		/// Interval of the display refresh timer; also reused as the maximum wait, in milliseconds,
		/// for the worker thread to finish at shutdown.
		/// </summary>
		private const int UpdateIntervalMs = 5000;
		private const int TickIntervalMs = 1000;
		public const int MaxAddressLength = 40;
		public const int MaxNameLength = 80;
		/// <summary>
		/// Seconds between simulator connection attempts, measured on the CurrentTime clock.
		/// </summary>
		private const float RetryDelay = 10f;
		private const float SecondsPerHour = 3600f;
		/// <summary>
		/// Attempts made after Connect before the form stops trying; Disconnect sets the counter
		/// straight to this value so no attempt follows.
		/// </summary>
		private const int MaxRetries = 3;
		private const int WM_SYSCOMMAND = 274;
		private const int SC_MINIMIZE = 61472;
		/// <summary>
		/// Set once the close timer sees a differing web version; it switches the status-bar link
		/// target in CheckForUpdatesClick.
		/// </summary>
		bool hasVersionUpdate;
		/// <summary>
		/// Fires every UpdateIntervalMs and calls UpdateDisplay on each child form that still
		/// exists.
		/// </summary>
		System.Windows.Forms.Timer visualTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Fires every TickIntervalMs and drives CloseTimerTick, which also carries out a pending
		/// exit.
		/// </summary>
		System.Windows.Forms.Timer closeTimer = new System.Windows.Forms.Timer();
		public uint Key1;
		public uint Key2;
		/// <summary>
		/// Result of D3DLink.ESI over Key1 and Key2, both read from settings in the constructor.
		/// </summary>
		public uint RegKey;
		public D3DLink listener;
		public ðõä sim;
		public Network network;
		public Substitution substitution;
		public Recorder recorder;
		public Bookmarks bookmarks;
		public Log log;
		public ActivityLog activitylog;
		public Database database;
		public Announcer announcer;
		/// <summary>
		/// Keeps "" only until code elsewhere assigns it.
		/// </summary>
		public string text3 = "";
		public AtcList atcList = new AtcList();
		/// <summary>
		/// Set when recording starts from the command line and cleared only after a successful
		/// save, so PromptRecorderSave asks at close only while a recording is unsaved.
		/// </summary>
		public bool recordingNotClosed = false;
		/// <summary>
		/// Null means no exit is pending; any non-null value makes the next close-timer tick shut
		/// the program down, and a non-empty value is shown to the user first.
		/// </summary>
		public string exitingMessage;
		public HubsForm hubsForm;
		public BookmarksForm bookmarksForm;
		public AircraftForm aircraftForm;
		public ObjectsForm objectsForm;
		public UsersForm usersForm;
		public RecorderForm recorderForm;
		public MonitorForm monitorForm;
		public EditAllMatchingForm modelMatch;
		/// <summary>
		/// Earliest CurrentTime, in seconds, at which the next simulator connection attempt may
		/// start; zero allows one at once.
		/// </summary>
		double retryTime;
		int retryCount;
		Thread startThread;
		/// <summary>
		/// Set on the UI thread to end the DoWork loop, which checks it once per pass.
		/// </summary>
		bool startThreadQuit;
		/// <summary>
		/// Null means no answer has been handled yet, "" means both download attempts failed, and
		/// any other value is the downloaded text.
		/// </summary>
		string webVersion;
		/// <summary>
		/// Limits the version download to one retry.
		/// </summary>
		bool versionRetried;
		/// <summary>
		/// Re-entrancy guard for CloseTimerTick, whose message boxes keep dispatching timer ticks
		/// while they are open.
		/// </summary>
		bool stopCloseTimerTick;
		/// <summary>
		/// Started in the constructor; CurrentTime reads it, so it must exist before anything reads
		/// that property.
		/// </summary>
		Stopwatch elapsedTimeWatch;
		/// <summary>
		/// Filled once by LoadCoordinates; when the resource holds the same name twice, only the
		/// first entry is kept.
		/// </summary>
		public Dictionary<string, AirportData> airportdatabase = new Dictionary<string, AirportData>();
		/// <summary>
		/// Stays "0.0.0" unless the product version has exactly four parts.
		/// </summary>
		public string installedVersion = "0.0.0";
		/// <summary>
		/// Replaced by a JoinFS folder under local application data as the constructor's first
		/// setup step.
		/// </summary>
		public string storageFolder = ".";
		public Guid guid = Guid.Empty;
		/// <summary>
		/// Taken when the form instance is created.
		/// </summary>
		public DateTime startDateTime = DateTime.Now;
		/// <summary>
		/// Used for the version check only, and disposed by the close timer once the result has
		/// been handled.
		/// </summary>
		System.Net.WebClient versionWebClient = new System.Net.WebClient();

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button buttonCreate;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuView;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.MenuItem toolStripMenuItem1;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuHelpAbout;
		private System.Windows.Forms.MenuItem menuViewMonitor;
		private System.Windows.Forms.MenuItem menuFileOpenRecording;
		private System.Windows.Forms.MenuItem menuFileSaveRecording;
		private System.Windows.Forms.TextBox myIpTextBox;
		private System.Windows.Forms.MenuItem menuHelpManual;
		private System.Windows.Forms.MenuItem toolStripMenuItem2;
		private System.Windows.Forms.MenuItem menuFileScanModels;
		private System.Windows.Forms.MenuItem toolStripMenuItem3;
		private System.Windows.Forms.MenuItem menuViewAircraft;
		private System.Windows.Forms.MenuItem menuFileEditModelMatch;
		private System.Windows.Forms.MenuItem menuViewUsers;
		private System.Windows.Forms.MenuItem menuHelpLicence;
		private System.Windows.Forms.ToolStripStatusLabel linkVersion;
		private System.Windows.Forms.MenuItem menuFileSettings;
		private System.Windows.Forms.ToolStripStatusLabel linkLatestVersion;
		private System.Windows.Forms.MenuItem menuViewRecorder;
		private System.Windows.Forms.MenuItem menuViewObjects;
		private System.Windows.Forms.MenuItem menuViewHubs;
		private System.Windows.Forms.MenuItem menuViewBookmarks;
		private System.Windows.Forms.ComboBox joinAddress;
		private System.Windows.Forms.Button buttonSim;
		private System.Windows.Forms.Button buttonNetwork;
		private System.Windows.Forms.Button buttonJoin;
		private System.Windows.Forms.Button buttonAuto;
		private System.Windows.Forms.ToolStripStatusLabel linkMap;
		private System.Windows.Forms.ToolStripStatusLabel usersLabel;

		/// <summary>
		/// Creates every child form and shows or hides each one according to its "...FormOpen"
		/// setting; the hubs form defaults to open and all the others default to hidden.
		/// </summary>
		void InitialiseForms()
		{
			hubsForm = new HubsForm(this);
			if (Settings.ReadInt32("HubsFormOpen", 1) == 1)
			{
				hubsForm.Show();
			}
			else
			{
				hubsForm.Hide();
			}
			bookmarksForm = new BookmarksForm(this);
			if (Settings.ReadInt32("BookmarksFormOpen", 0) == 1)
			{
				bookmarksForm.Show();
			}
			else
			{
				bookmarksForm.Hide();
			}
			aircraftForm = new AircraftForm(this);
			if (Settings.ReadInt32("AircraftFormOpen", 0) == 1)
			{
				aircraftForm.Show();
			}
			else
			{
				aircraftForm.Hide();
			}
			objectsForm = new ObjectsForm(this);
			if (Settings.ReadInt32("ObjectsFormOpen", 0) == 1)
			{
				objectsForm.Show();
			}
			else
			{
				objectsForm.Hide();
			}
			recorderForm = new RecorderForm(this);
			if (Settings.ReadInt32("RecorderFormOpen", 0) == 1)
			{
				recorderForm.Show();
			}
			else
			{
				recorderForm.Hide();
			}
			usersForm = new UsersForm(this);
			if (Settings.ReadInt32("UsersFormOpen", 0) == 1)
			{
				usersForm.Show();
			}
			else
			{
				usersForm.Hide();
			}
			monitorForm = new MonitorForm(this);
			if (Settings.ReadInt32("MonitorFormOpen", 0) == 1)
			{
				monitorForm.Show();
			}
			else
			{
				monitorForm.Hide();
			}
			modelMatch = new EditAllMatchingForm(this);
			if (Settings.ReadInt32("EditAllMatchingFormOpen", 0) == 1)
			{
				modelMatch.Show();
			}
			else
			{
				modelMatch.Hide();
			}
		}
		/// <summary>
		/// Saves each child form's visibility so InitialiseForms restores it on the next start,
		/// then closes the form and nulls its field. The null checks make a second call do nothing,
		/// which matters because both the exit path in CloseTimerTick and OnFormClosed call this.
		/// </summary>
		void CloseForms()
		{
			if (hubsForm != null)
			{
				Settings.WriteInt32("HubsFormOpen", hubsForm.Visible ? 1 : 0);
				hubsForm.Close();
				hubsForm = null;
			}
			if (bookmarksForm != null)
			{
				Settings.WriteInt32("BookmarksFormOpen", bookmarksForm.Visible ? 1 : 0);
				bookmarksForm.Close();
				bookmarksForm = null;
			}
			if (aircraftForm != null)
			{
				Settings.WriteInt32("AircraftFormOpen", aircraftForm.Visible ? 1 : 0);
				aircraftForm.Close();
				aircraftForm = null;
			}
			if (objectsForm != null)
			{
				Settings.WriteInt32("ObjectsFormOpen", objectsForm.Visible ? 1 : 0);
				objectsForm.Close();
				objectsForm = null;
			}
			if (recorderForm != null)
			{
				Settings.WriteInt32("RecorderFormOpen", recorderForm.Visible ? 1 : 0);
				recorderForm.Close();
				recorderForm = null;
			}
			if (usersForm != null)
			{
				Settings.WriteInt32("UsersFormOpen", usersForm.Visible ? 1 : 0);
				usersForm.Close();
				usersForm = null;
			}
			if (monitorForm != null)
			{
				Settings.WriteInt32("MonitorFormOpen", monitorForm.Visible ? 1 : 0);
				monitorForm.Close();
				monitorForm = null;
			}
			if (modelMatch != null)
			{
				Settings.WriteInt32("EditAllMatchingFormOpen", modelMatch.Visible ? 1 : 0);
				modelMatch.Close();
				modelMatch = null;
			}
		}
		/// <summary>
		/// True while no SimConnect object exists and connection attempts remain; UI_UpdateStates
		/// shows this case as orange.
		/// </summary>
		public bool IsWaiting
		{
			get
			{
				return sim.simconnect == null && retryCount < MaxRetries;
			}
		}
		/// <summary>
		/// Resetting the counter and setting retryTime to zero makes the next close-timer tick
		/// attempt a connection immediately, followed by up to two more attempts RetryDelay seconds
		/// apart.
		/// </summary>
		public void Connect()
		{
			retryCount = 0;
			retryTime = 0.0;
		}
		/// <summary>
		/// Clears the simulator handle under the shared lock because the worker thread and the
		/// window procedure both use it. Setting retryCount to MaxRetries stops the close timer
		/// from reconnecting.
		/// </summary>
		public void Disconnect()
		{
			lock (this)
			{
				sim.simconnect = null;
			}
			retryCount = MaxRetries;
			retryTime = 0.0;
			LogLine("Disconnected from simulator");
		}
		/// <summary>
		/// Logs the message before showing it, so the activity log keeps it once that log exists.
		/// </summary>
		public void MessageBoxAlert(string message, string title)
		{
			LogLine(message);
			MessageBox.Show(message, title);
		}
		/// <summary>
		/// Treats a cancelled or failed download, a null or empty body, or a body whose first
		/// character is '&lt;' as a failure. The first failure starts one more download from a
		/// different Program.GetUrl address and leaves webVersion null, so the close timer keeps
		/// waiting. A second failure stores "", which the close timer takes as no update.
		/// </summary>
		void DownloadStringCompletedCallback(object sender, DownloadStringCompletedEventArgs e)
		{
			if (e.Cancelled || e.Error != null || e.Result == null || e.Result.Length == 0 || e.Result[0] == '<')
			{
				if (!versionRetried)
				{
					versionWebClient.DownloadStringAsync(new Uri(Program.GetUrl("", false, 1234)));
					versionRetried = true;
					return;
				}
				webVersion = "";
				return;
			}
			webVersion = e.Result;
		}
		/// <summary>
		/// Builds the whole application in a fixed order: storage folder, D3DLink, identity and
		/// keys, simulator link, then the other components, the command-line options, the version
		/// check, airport data, log and child forms. Only after that does it create or join a
		/// network, start playback or recording, update the UI, and start the timers and the worker
		/// thread. An exception escaping the outer try is shown to the user, and construction then
		/// carries on with whatever was already built.
		/// </summary>
		public MainForm()
		{
			try
			{
				bool setupHub = false;
				bool setupJoin = false;
				bool loaded = false;
				bool recording = false;
				InitializeComponent();
				elapsedTimeWatch = Stopwatch.StartNew();
				retryTime = 0.0;
				try
				{
					// The folder path is assigned before the existence check, so storageFolder
					// holds the new path even if creating the directory fails.
					storageFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JoinFS");
					if (!Directory.Exists(storageFolder))
					{
						Directory.CreateDirectory(storageFolder);
					}
				}
				catch (Exception ex1)
				{
					MessageBoxAlert(ex1.Message, "JoinFS: Storage");
				}
				try
				{
					listener = new D3DLink();
					D3DLink.NA(0);
				}
				catch (Exception ex2)
				{
					MessageBoxAlert(ex2.Message, "JoinFS: Startup");
					// Failures in this block end the process, unlike a storage failure, which only
					// shows an alert.
					Environment.Exit(1);
				}
				try
				{
					// The Guid constructor throws when the stored string is missing or malformed;
					// the catch then creates a new guid and saves it, so later runs reuse that
					// value.
					guid = new Guid(Settings.ReadString("LastPosition"));
				}
				catch
				{
					guid = System.Guid.NewGuid();
					Settings.WriteString("LastPosition", guid.ToString());
				}
				Key1 = (uint)Settings.ReadInt32("Key1");
				Key2 = (uint)Settings.ReadInt32("Key2");
				RegKey = D3DLink.ESI(Key1, Key2);
				try
				{
					// Only a missing file is caught here; the process exits at once with an alert.
					sim = new ðõä(this);
				}
				catch (System.IO.FileNotFoundException ex)
				{
					MessageBoxAlert(ex.Message + "\nYou must install SimConnect 10.0.61259.0 before launching JoinFS", "JoinFS: Startup");
					Environment.Exit(1);
				}
				network = new Network(this);
				substitution = new Substitution(this);
				recorder = new Recorder(this);
				bookmarks = new Bookmarks(this);
				bookmarks.Load();
				log = new Log(this);
				activitylog = new ActivityLog(this);
				database = new Database(this);
				announcer = new Announcer(this);
				// Restores the last address used for a successful join, which Join stores in
				// "JoinAddress".
				joinAddress.Text = Network.EncodeIpAddress(Settings.ReadString("JoinAddress", MaxAddressLength));
				// Index 0 is the program path and is skipped. Only arguments that start with '-'
				// are examined, and unknown options are ignored. An option that takes a value
				// consumes the next argument, and a missing value writes nothing. For example,
				// "-follow abc" consumes "abc" but stores nothing because TryParse fails.
				string[] args = Environment.GetCommandLineArgs();
				for (int i = 1; i < args.Length; ++i)
				{
					if (args[i].Length > 0 && args[i][0] == '-')
					{
						switch (args[i])
						{
							case "-hub":
								Settings.WriteInt32("Hub", 1);
								break;
							case "-hubaddress":
								++i;
								if (i < args.Length)
								{
									Settings.WriteString("HubAddress", args[i]);
								}
								break;
							case "-hubname":
								++i;
								if (i < args.Length)
								{
									Settings.WriteString("HubName", args[i]);
								}
								break;
							case "-hubabout":
								++i;
								if (i < args.Length)
								{
									Settings.WriteString("HubAbout", args[i]);
								}
								break;
							case "-hubvoip":
								++i;
								if (i < args.Length)
								{
									Settings.WriteString("HubVoIP", args[i]);
								}
								break;
							case "-hubevent":
								++i;
								if (i < args.Length)
								{
									Settings.WriteString("HubEvent", args[i]);
								}
								break;
							case "-nickname":
								++i;
								if (i < args.Length)
								{
									Settings.WriteString("Nickname", args[i]);
								}
								break;
							case "-activitycircle":
								int parseValueAC;
								++i;
								if (i < args.Length && Int32.TryParse(args[i], out parseValueAC))
								{
									Settings.WriteInt32("ActivityCircle", parseValueAC);
								}
								break;
							case "-follow":
								++i;
								int parseValue;
								if (i < args.Length && Int32.TryParse(args[i], out parseValue))
								{
									Settings.WriteInt32("FollowDistance", parseValue);
								}
								break;
							case "-atc":
								Settings.WriteInt32("Atc", 1);
								break;
							case "-airport":
								{
									++i;
									if (i < args.Length)
									{
										Settings.WriteString("AtcAirport", args[i]);
									}
								}
								break;
							case "-autobroadcast":
									Settings.WriteInt32("AutoBroadcast", 1);
								break;
							case "-lowbandwidth":
								Settings.WriteInt32("LowBandwidth", 1);
								break;
							// The recording is read at once, but playback starts only after the
							// forms and network are set up, through the loaded flag.
							case "-play":
								++i;
								if (i >= args.Length)
								{
									break;
								}
								try
								{
									System.IO.StreamReader sr = new System.IO.StreamReader(args[i]);
									if (sr != null)
									{
										System.IO.BinaryReader br = new System.IO.BinaryReader(sr.BaseStream);
										if (br != null)
										{
											lock (this)
											{
												recorder.Read(br);
											}
											loaded = true;
										}
									}
								}
								catch (ðõä.ùùôëÿøìàòðöûë vex)
								{
									MessageBoxAlert(vex.Message, "JoinFS: " + Resources.Strings.Error);
								}
								catch (Exception fex) when (fex is System.IO.IOException || fex is UnauthorizedAccessException)
								{
									MessageBoxAlert(fex.Message, "JoinFS: " + Resources.Strings.Error);
								}
								break;
							case "-record":
								{
									recording = true;
								}
								break;
							case "-create":
								// Needed only when Hub is still 0, because a Hub setting of 1
								// already makes the constructor create the network further down.
								if (Settings.ReadInt32("Hub", 0) == 0)
								{
									setupHub = true;
								}
								break;
							case "-join":
								++i;
								if (i >= args.Length)
								{
									break;
								}
								joinAddress.Text = Network.EncodeIpAddress(args[i]);
								setupJoin = true;
								break;
							case "-autojoin":
								network.autoJoin = true;
								setupJoin = true;
								break;
							// Besides saving the port and enabling it, this opens the network core
							// on that port immediately, before any create or join below.
							case "-port":
								int parseValuep;
								++i;
								if (i < args.Length && Int32.TryParse(args[i], out parseValuep))
								{
									Settings.WriteInt32("LocalPort", parseValuep);
									Settings.WriteInt32("LocalPortEnabled", 1);
									network.core.Open(parseValuep);
								}
								break;
						}
					}
				}
				// Some basic variables for checking the user is running the latest version
				String[] VersionSplit = Application.ProductVersion.Split(new char[] { '.' });
				if (VersionSplit.Length == 4)
				{
					installedVersion = VersionSplit[0] + '.' + VersionSplit[1] + '.' + VersionSplit[2];
				}
				linkVersion.Text = "v " + installedVersion;
				linkLatestVersion.Text = Resources.Strings.GetJoinFS + " ☺";
				// Try and download latest version - error/offline AND BLANK are possible!?
				try
				{
					System.Net.WebClient vcn = versionWebClient;

					vcn.DownloadStringCompleted += new DownloadStringCompletedEventHandler(DownloadStringCompletedCallback);
					// Only starts the download; the result arrives in
					// DownloadStringCompletedCallback and is acted on by CloseTimerTick.
					vcn.DownloadStringAsync(new Uri(Program.GetUrl("version", false, 1234)), null);

				}
				catch (Exception exHandle)
				{
					LogLine(exHandle.Message);
				}

				// Airport coordinates
				LoadCoordinates();

				log.Load();
				InitialiseForms();

				// Creating the hub network comes before the join logic, so with hub mode on, Join
				// adds a peer instead of connecting.
				if (setupHub || Settings.ReadInt32("Hub", 0) == 1)
				{
					SetupNetwork();
				}

				// An AutoJoin setting of 1 overrides "-join", because the auto-join branch below
				// is taken whenever network.autoJoin is true.
				if (Settings.ReadInt32("AutoJoin", 0) == 1)
				{
					network.autoJoin = true;
					setupJoin = true;
				}

				if (setupJoin)
				{
					if (network.autoJoin)
					{
						network.AutoJoin();
					}
					else
					{
						Join(Network.DecodeIpAddress(joinAddress.Text));
					}
				}

				if (loaded)
				{
					recorder.Play();
				}

				if (recording)
				{
					// Starting a recording marks it unsaved so that closing the form prompts to
					// save it.
					recorder.Start(false);
					recordingNotClosed = true;
				}
				UI_UpdateButtons();
				UI_UpdateStates();
				UI_UpdateJoinCombo();
				visualTimer.Tick += new EventHandler(VisualTimerTick);
				visualTimer.Interval = UpdateIntervalMs;
				visualTimer.Start();
				closeTimer.Tick += new EventHandler(CloseTimerTick);
				closeTimer.Interval = TickIntervalMs;
				closeTimer.Start();
			}
			catch (Exception ex3)
			{
				MessageBoxAlert(ex3.Message, "JoinFS: Startup");
			}
			// Runs once even if the outer try failed, as long as the simulator object was created.
			if (sim != null)
			{
				sim.ùõúðàù();
			}
			// the work thread needs all that startup makes, the announcer last of it
			if (announcer != null)
			{
				startThread = new Thread(new ThreadStart(DoWork));
				startThread.Start();
			}
			LogLine("Started");
		}
		/// <summary>
		/// Handles a COM error from the SimConnect link according to its HRESULT. For the first
		/// code the handle is kept, which leaves the retry schedule in CloseTimerTick in charge.
		/// The second code and any other error drop the handle under the lock; only the first two
		/// refresh the simulator button.
		/// </summary>
		public void SimComException(System.Runtime.InteropServices.COMException ex)
		{
			uint hr = (uint)ex.ErrorCode;
			if (hr == 0x80004005)
			{
				LogLine("Looking for simulator...");
				UI_UpdateStates();
			}
			else if (hr == 0xC00000B0)
			{
				LogLine("Lost connection to simulator");
				lock (this)
				{
					sim.simconnect = null;
				}
				UI_UpdateStates();
			}
			else
			{
				LogLine(ex.Message);
				lock (this)
				{
					sim.simconnect = null;
				}
			}
		}
		/// <summary>
		/// Worker-thread loop that keeps each pass near 5 ms. For example, if the locked work takes
		/// 2 ms it sleeps 3 ms, and if the work takes 5 ms or more it starts the next pass at once.
		/// All five calls run under a single lock(this), so the UI thread blocks while they run.
		/// </summary>
		void DoWork()
		{
			System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
			while (!startThreadQuit)
			{
				long m1 = sw.ElapsedMilliseconds;
				lock (this)
				{
					sim.ùõúðàù();
					network.ReadMessages();
					recorder.DoWork();
					database.DoWork();
					announcer.DoWork();
				}
				long extraTime = sw.ElapsedMilliseconds - m1;
				long sleepTime = 5 - extraTime;
				if (sleepTime > 0)
				{
					Thread.Sleep((int)sleepTime);
				}
			}
		}
		/// <summary>
		/// Refreshes only forms that have not been closed; the recorder form is refreshed by
		/// CloseTimerTick instead, and the model matching form is not refreshed here.
		/// </summary>
		void VisualTimerTick(object sender, EventArgs e)
		{
			if (hubsForm != null)
			{
				hubsForm.UpdateDisplay();
			}
			if (bookmarksForm != null)
			{
				bookmarksForm.UpdateDisplay();
			}
			if (aircraftForm != null)
			{
				aircraftForm.UpdateDisplay();
			}
			if (objectsForm != null)
			{
				objectsForm.UpdateDisplay();
			}
			if (usersForm != null)
			{
				usersForm.UpdateDisplay();
			}
			if (monitorForm != null)
			{
				monitorForm.UpdateDisplay();
			}
		}
		/// <summary>
		/// Runs every second on the UI thread. It first handles a finished version check, then a
		/// pending exit, then one simulator connection attempt when due, and finally the visible
		/// status: the own address, the joined hub's name, the user count and the button states.
		/// The guard flag is cleared only at the end, so a tick that fires while a message box is
		/// open returns at once.
		/// </summary>
		void CloseTimerTick(object sender, EventArgs e)
		{
			if (stopCloseTimerTick)
			{
				return;
			}
			stopCloseTimerTick = true;
			// Would have been set at app start..
			if (webVersion != null)
			{
				// Any downloaded text that differs from installedVersion counts as an update,
				// including an empty result after both attempts fail, which is skipped by the
				// length check.
				if (webVersion.Length > 0 && !webVersion.Equals(installedVersion))
				{
					// Ask the user if a new version is available but only once
					if (!Settings.ReadString("AskVersion").Equals(webVersion))
					{
						DialogResult djr = MessageBox.Show("There is a new version available. Would you like to install it?", "JoinFS: New Version", MessageBoxButtons.YesNo);
						if (djr == DialogResult.Yes)
						{
							System.Diagnostics.Process.Start("http://sharedsky.example/joinfs/install.html");
							// Setting an empty message here makes the exit block below run in this
							// same tick without showing a final message box.
							exitingMessage = "";
						}
						Settings.WriteString("AskVersion", webVersion);
					}
					// Always set the flag so the link goes to the correct download page
					hasVersionUpdate = true;
					linkLatestVersion.Text = "New version available";
				}

				// Resetting to null makes this block run only once per version check.
				webVersion = null;
				// CLEAN UP THIS OBJECT!
				versionWebClient.Dispose();
				versionWebClient = null;
			}
			// If exiting then handle here
			if (exitingMessage != null)
			{
				// Shutdown runs in the same order as OnFormClosed but without the save prompt.
				// Application.Exit then raises FormClosed, which repeats these steps; the steps
				// that run twice do nothing the second time because of the null and state checks.
				DisconnectNetwork();
				CloseForms();
				lock (this)
				{
					log.Save();
				}
				startThreadQuit = true;
				startThread.Join(UpdateIntervalMs);
				lock (this)
				{
					sim.simconnect = null;
				}
				if (exitingMessage.Length > 0)
				{
					MessageBox.Show(exitingMessage, "JoinFS");
				}
				Application.Exit();
			}
			// Retry SimConnect
			if (CurrentTime > retryTime && retryCount < MaxRetries)
			{
				sim.óÿûúóèìâèéïîèöñ();
				++retryCount;
				retryTime = CurrentTime + RetryDelay;
			}
			if (recorderForm != null && recorderForm.Visible)
			{
				recorderForm.UpdateList();
			}
			if (Visible)
			{
				string myIp = Network.EncodeIpAddress(Settings.ReadString("MyIp", MaxAddressLength));
				if (Settings.ReadInt32("LocalPortEnabled", 0) == 1)
				{
					// For example, with the local port enabled the box shows the address followed
					// by ":" and the configured port, which defaults to Network.DefaultPort.
					myIp = myIp + ":" + Settings.ReadInt32("LocalPort", Network.DefaultPort).ToString();
				}
				if (!myIpTextBox.Text.Equals(myIp))
				{
					myIpTextBox.Text = myIp;
				}
				// While connected, the combo box text follows the lobby hub, preferring a matching
				// bookmark name over the name the hub itself reported.
				if (network.core.NodeState != NetworkNode.State.Disconnected)
				{
					Bookmarks.Bookmark bookmark;
					lock (this)
					{
						bookmark = bookmarks.List.Find(delegate(Bookmarks.Bookmark b) { return b.endPoint.Equals(network.lobbyHubAddress); });
					}
					if (bookmark != null)
					{
						joinAddress.Text = Network.EncodeIpAddress(bookmark.name);
					}
					else
					{
						Network.PeerInfo hub;
						lock (this)
						{
							hub = network.activePeers.Find(delegate(Network.PeerInfo h) { return h.address.Equals(network.lobbyHubAddress); });
						}
						if (hub != null)
						{
							joinAddress.Text = Network.EncodeIpAddress(hub.name);
						}
					}
				}
				// The count adds one for this node when the core is connected.
				string users = (network.NodeInfo.Count + (network.core.IsConnected ? 1 : 0)) + " " + network.usersText;
				if (!usersLabel.Text.Equals(users))
				{
					usersLabel.Text = users;
				}
				UI_UpdateStates();
				UI_UpdateButtons();
			}
			stopCloseTimerTick = false;
		}

		/// <summary>
		/// Seconds since construction, computed from stopwatch ticks divided by the tick frequency,
		/// so it does not change when the system clock is adjusted.
		/// </summary>
		public double CurrentTime
		{
			get
			{
				return ((double)elapsedTimeWatch.ElapsedTicks/(double)Stopwatch.Frequency);
			}
		}

		/// <summary>
		/// Handles SimConnect notification messages on the UI thread and passes every other message
		/// on to the default handling. ReceiveMessage runs under the shared lock because the worker
		/// thread also uses the simulator. COM errors go to SimComException, and other exceptions
		/// are only logged.
		/// </summary>
		protected override void DefWndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_USER_SIMCONNECT:
					try
					{
						lock (this)
						{
							if (sim.simconnect != null)
							{
								sim.simconnect.ReceiveMessage();
							}
						}
					}
					catch (System.Runtime.InteropServices.COMException ex)
					{
						SimComException(ex);
					}
					catch (Exception ex)
					{
						LogLine(ex.Message);
					}
					break;
				default:
					base.DefWndProc(ref m);
					break;
			}
		}

		/// <summary>
		/// Returns true when any word separated by spaces or tabs is a well-formed absolute URI of
		/// any scheme; an empty string gives false.
		/// </summary>
		public static bool ContainsUrl(string text)
		{
			string[] words = text.Split(new char[] { ' ', '\t' });
			foreach (string word in words)
			{
				if (Uri.IsWellFormedUriString(word, UriKind.Absolute))
				{
					return true;
				}
			}
			return false;
		}

		public static void OpenUrl(string text)
		{
			string[] words = text.Split(new char[] { ' ', '\t' });
			foreach (string word in words)
			{
				if (Uri.IsWellFormedUriString(word, UriKind.Absolute))
				{
					if (word.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || word.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
					{
						System.Diagnostics.Process.Start(word);
					}
					return;
				}
			}
		}

		/// <summary>
		/// Writes the recorder to a file the user chooses and remembers that file's folder for the
		/// next dialog. Cancelling leaves recordingNotClosed unchanged, so the recording still
		/// counts as unsaved.
		/// </summary>
		void RecorderSaveResult()
		{
			Stream fs;
			SaveFileDialog saveFileDialog1 = new SaveFileDialog();

			saveFileDialog1.InitialDirectory = Settings.ReadString("RecordingFolder");
			saveFileDialog1.Filter = "JoinFS files (*.jfs)|*.jfs";
			saveFileDialog1.FilterIndex = 1;
			saveFileDialog1.RestoreDirectory = true;
			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				if ((fs = saveFileDialog1.OpenFile()) != null)
				{
					lock (this)
					{
						recorder.Write(new System.IO.BinaryWriter(fs));
					}
					fs.Close();
					Settings.WriteString("RecordingFolder", Path.GetDirectoryName(saveFileDialog1.FileName));
					recordingNotClosed = false;
				}
			}
		}

		/// <summary>
		/// Asks only while a recording is unsaved, and saves only when the user answers Yes.
		/// </summary>
		public void PromptRecorderSave()
		{
			if (recordingNotClosed)
			{
				DialogResult result = MessageBox.Show(Resources.Strings.RecordingNotSaved, "JoinFS: " + Resources.Strings.Save, MessageBoxButtons.YesNo);
				if (result == DialogResult.Yes)
				{
					RecorderSaveResult();
				}
			}
		}

		/// <summary>
		/// Reads the embedded coordinate resource as a series of records, each a length-prefixed
		/// string followed by two singles and an Int16, until PeekChar reports the end. If an error
		/// stops the loop part way, the records already read stay in the table and the error is
		/// shown.
		/// </summary>
		public void LoadCoordinates()
		{
			try
			{
				Stream stream;
				if ((stream = new MemoryStream(Properties.Resources.AirportCoordinates)) != null)
				{
					BinaryReader reader = new BinaryReader(stream);
					while (reader.PeekChar() != -1)
					{
						string name = reader.ReadString();
						AirportData data;
						data.Latitude = reader.ReadSingle();
						data.Longitude = reader.ReadSingle();
						data.Elevation = reader.ReadInt16();
						if (!airportdatabase.ContainsKey(name))
						{
							airportdatabase.Add(name, data);
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBoxAlert(ex.Message, "JoinFS: Loading Airport Data");
			}
		}

		/// <summary>
		/// Saves the window position that MainFormLoad reads on the next start.
		/// </summary>
		void MainFormFormClosing(object sender, FormClosingEventArgs e)
		{
			Settings.WriteInt32("MainFormX", this.Location.X);
			Settings.WriteInt32("MainFormY", this.Location.Y);
		}

		/// <summary>
		/// A value of -1 for both coordinates means no position has been saved. The saved position
		/// is restored only if the window's rectangle at that spot lies entirely inside one
		/// screen's working area; otherwise the system default bounds are used. This must happen in
		/// Load, before the form is first shown, for StartPosition to apply.
		/// </summary>
		void MainFormLoad(object sender, EventArgs e)
		{
			// Keep original main form position in case we are on an odd screen
			int x = Settings.ReadInt32("MainFormX", -1);
			int y = Settings.ReadInt32("MainFormY", -1);
			if (x != -1 || y != -1)
			{
				bool fitScreen = true;
				foreach (Screen s in Screen.AllScreens)
				{
					Rectangle work = s.WorkingArea;
					if (work.Contains(new Rectangle(x, y, this.Size.Width, this.Size.Height)))
					{
						fitScreen = false;
					}
				}
				if (fitScreen)
				{
					this.StartPosition = FormStartPosition.WindowsDefaultBounds;                        // Default position
				}
				else
				{
					this.StartPosition = FormStartPosition.Manual;
					this.Location = new System.Drawing.Point(x, y);
				}
			}
		}

		/// <summary>
		/// Leaves the network, saves child window visibility and the log, and offers to save an
		/// unsaved recording. It then asks the worker thread to stop and waits up to
		/// UpdateIntervalMs for it, and drops the simulator handle only after that, so the worker
		/// does not use a cleared handle.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			DisconnectNetwork();
			CloseForms();
			lock (this)
			{
				log.Save();
			}
			PromptRecorderSave();
			startThreadQuit = true;
			startThread.Join(UpdateIntervalMs);
			lock (this)
			{
				sim.simconnect = null;
			}
			base.OnFormClosed(e);
		}

		/// <summary>
		/// Messages logged before the activity log is created are dropped.
		/// </summary>
		public void LogLine(string s)
		{
			if (activitylog != null)
			{
				lock (this)
				{
					activitylog.Write(s);
				}
			}
		}

		/// <summary>
		/// Does nothing while the form is hidden. In hub mode, Create is disabled and labelled
		/// "Hub", while Join and the address box stay enabled so peers can still be added. When not
		/// a hub, any network state other than disconnected, or auto-join, disables all four
		/// controls. Properties are assigned only when they change.
		/// </summary>
		public void UI_UpdateButtons()
		{
			if (Visible)
			{
				bool enableCreate = true;
				bool enableJoin = true;
				bool enableCombo = true;
				bool enableAuto = true;
				String buttonCreateText = Resources.Strings.Create;

				if (Settings.ReadInt32("Hub", 0) == 1)
				{
					enableCreate = false;
					enableAuto = false;
					buttonCreateText = "Hub";
				}else if (network.core.NodeState != NetworkNode.State.Disconnected || network.autoJoin)
				{
					enableCreate = false;
					enableJoin = false;
					enableAuto = false;
					enableCombo = false;
				}

				if (buttonCreate.Enabled != enableCreate) buttonCreate.Enabled = enableCreate;
				if (buttonJoin.Enabled != enableJoin) buttonJoin.Enabled = enableJoin;
				if (buttonAuto.Enabled != enableAuto) buttonAuto.Enabled = enableAuto;
				if (joinAddress.Enabled != enableCombo) joinAddress.Enabled = enableCombo;
				if (!buttonCreate.Text.Equals(buttonCreateText)) buttonCreate.Text = buttonCreateText;

				// The network button is orange by default, lime when connected, and red only when
				// disconnected without auto-join; while auto-join is waiting for a connection it
				// stays orange.
				Color buttonNetworkColour = Color.DarkOrange;                // Waiting
				Color buttonNetworkFore = SystemColors.HighlightText;

				if (network.core.NodeState == NetworkNode.State.Connected)
				{
					buttonNetworkColour = Color.Lime;
					buttonNetworkFore = SystemColors.ControlText;
				}
				else if (network.core.NodeState == NetworkNode.State.Disconnected)
				{
					if (!network.autoJoin)
					{
						buttonNetworkColour = Color.Red;             // Offline
						buttonNetworkFore = SystemColors.HighlightText;
					}
				}

				if (buttonNetwork.BackColor != buttonNetworkColour) buttonNetwork.BackColor = buttonNetworkColour;
				if (buttonNetwork.ForeColor != buttonNetworkFore) buttonNetwork.ForeColor = buttonNetworkFore;
			}
		}

		/// <summary>
		/// Colours the simulator button lime when sim.ðéâóîþñîü is true, orange while IsWaiting,
		/// and red otherwise, and only while the form is visible.
		/// </summary>
		public void UI_UpdateStates()
		{
			if (Visible)
			{
				Color buttonSimColour = Color.Red;                              // Disconnected
				Color buttonSimFore = SystemColors.HighlightText;
				if (sim.ðéâóîþñîü)
				{
					buttonSimColour = Color.Lime;
					buttonSimFore = SystemColors.ControlText;
				}
				else if (IsWaiting)
				{
					buttonSimColour = Color.DarkOrange;                     // Waiting
					buttonSimFore = SystemColors.HighlightText;
				}
				if (buttonSim.BackColor != buttonSimColour) buttonSim.BackColor = buttonSimColour;
				if (buttonSim.ForeColor != buttonSimFore) buttonSim.ForeColor = buttonSimFore;
			}
		}

		/// <summary>
		/// Copies the bookmark names under the lock, then sorts them and fills the combo box
		/// outside it.
		/// </summary>
		public void UI_UpdateJoinCombo()
		{
			List<string> names = new List<string>();
			lock (this)
			{
				foreach (Bookmarks.Bookmark bookmark in bookmarks.List)
				{
					names.Add(bookmark.name);
				}
			}
			names.Sort();

			joinAddress.Items.Clear();
			joinAddress.Items.AddRange(names.ToArray());
		}

		/// <summary>
		/// Does nothing when the node is already disconnected; an error while leaving is shown to
		/// the user, and the method returns normally.
		/// </summary>
		public void DisconnectNetwork()
		{
			if ((network.core.NodeState != NetworkNode.State.Disconnected))
			{
				try
				{
					lock (this)
					{
						network.core.Leave();
					}
					LogLine("Leave network");
				}
				catch (Exception ex)
				{
					MessageBoxAlert(ex.Message, "JoinFS: Leaving Network");
				}
			}
		}

		/// <summary>
		/// Always leaves the current network before creating a new one, and applies the
		/// LowBandwidth setting to the core before Create.
		/// </summary>
		public void SetupNetwork()
		{
			DisconnectNetwork();
			network.core.lowBandwidth = Settings.ReadInt32("LowBandwidth", 0)==1;
			try
			{
				lock (this)
				{
					network.core.Create();
				}
				LogLine("Create network");
			}
			catch (Exception ex)
			{
				MessageBoxAlert(ex.Message, "JoinFS: Creating Network");
			}
		}

		void ButtonCreateClick(object sender, System.EventArgs e)
		{
			SetupNetwork();
			UI_UpdateButtons();
		}

		void JoinButtonClick(object sender, System.EventArgs e)
		{
			Join(Network.DecodeIpAddress(joinAddress.Text));
			UI_UpdateButtons();
		}

		/// <summary>
		/// Toggles the simulator link based on sim.ðéâóîþñîü: Disconnect when it is true, otherwise
		/// a fresh series of connection attempts.
		/// </summary>
		void ButtonSimClick(object sender, System.EventArgs e)
		{
			lock (this)
			{
				if (sim.ðéâóîþñîü)
				{
					Disconnect();
				}
				else
				{
					Connect();
				}
			}
			UI_UpdateStates();
		}

		/// <summary>
		/// The network button leaves the network and turns off auto-join when not disconnected;
		/// otherwise it creates a network when the address box is empty, or joins the typed
		/// address.
		/// </summary>
		void ButtonNetworkClick(object sender, System.EventArgs e)
		{
			if (network.core.NodeState != NetworkNode.State.Disconnected)
			{
				network.autoJoin = false;
				DisconnectNetwork();
			}
			else if (joinAddress.Text == null || joinAddress.Text.Length == 0)
			{
				SetupNetwork();
			}
			else
			{
				Join(Network.DecodeIpAddress(joinAddress.Text));
			}
			UI_UpdateButtons();
		}

		void ButtonAutoClick(object sender, EventArgs e)
		{
			network.autoJoin = true;
			network.AutoJoin();
			UI_UpdateButtons();
		}

		public void Join(string address)
		{
			this.joinAddress.Text = Network.EncodeIpAddress(address);
			if (Settings.ReadInt32("Hub", 0) == 1)
			{
				if (address.Length > 0)
				{
					lock (this)
					{
						network.AddPeer(address);
					}
				}
			}
			else
			{
				if (network.core.NodeState == NetworkNode.State.Disconnected)
				{
					IPEndPoint ep = null;
					Bookmarks.Bookmark f;
					lock (this)
					{
						f = bookmarks.List.Find(delegate(Bookmarks.Bookmark g) { return g.name.Equals(address); }); // Bookmark name
					}
					Network.PeerInfo h;
					lock (this)
					{
						h = network.activePeers.Find(delegate(Network.PeerInfo g) { return g.name.Equals(address); }); // Hub name
					}
					if (f != null)
					{
						IPAddress ipAddress;
						if (network.ResolveHostName(f.address, out ipAddress))
						{
							ep = new IPEndPoint(ipAddress, (int)f.port);
						}
						else
						{
							MessageBoxAlert("Invalid join address. Either select a bookmark or use an IP Address in the format of '10.20.30.40' or '10.20.30.40:5000'", "JoinFS: Join");
						}
					}
					else if (h != null)
					{
						ep = h.address;
					}
					else
					{
						string[] part = address.Split(':');
						if (part.Length > 0)
						{
							int port = Network.DefaultPort;
							// When TryParse fails, the port becomes 0 and the port message is
							// shown, the same as an out-of-range value; any text after a second
							// ':' is ignored.
							if (part.Length > 1 && (!Int32.TryParse(part[1], out port) || port < 1 || port > 65535))
							{
								MessageBoxAlert("Invalid port number: '" + part[1] + "'. Needs to be in the range 1-65535", "JoinFS: Join");
							}
							else
							{
								IPAddress ipAddress;
								if (IPAddress.TryParse(part[0], out ipAddress))
								{
									ep = new IPEndPoint(ipAddress, port);
								}
								else
								{
									bool parsed = false;
									lock (this)
									{
										parsed = network.ResolveHostName(part[0], out ipAddress);
									}
									if (parsed)
									{
										ep = new IPEndPoint(ipAddress, port);
									}
									else
									{
										MessageBoxAlert("Invalid join address. Either select a bookmark or use an IP Address in the format of '10.20.30.40' or '10.20.30.40:5000'", "JoinFS: Join");
									}
								}
							}
						}
					}
					if (ep != null)
					{
						network.Join(ep);
						Settings.WriteString("JoinAddress", address);
					}
				}
				UI_UpdateButtons();
			}
		}

		/// <summary>
		/// Copies the shown address to the clipboard on click, unless the box is empty.
		/// </summary>
		void MyIPTextBoxClick(object sender, System.EventArgs e)
		{
			myIpTextBox.SelectAll();
			if (myIpTextBox.Text != null && myIpTextBox.Text.Length > 0)
			{
				Clipboard.SetText(myIpTextBox.Text);
			}
		}

		void ScanURLClick(object sender, EventArgs e)
		{
			lock (this)
			{
				substitution.ScanForModels();
			}
		}

		/// <summary>
		/// Refuses to open model matching until sim.ðéâóîþñîü is true. The Minimized-then-Normal
		/// sequence around Show restores the window even if the user had minimized it.
		/// </summary>
		void ModelMatchClick(object sender, EventArgs e)
		{
			if (!sim.ðéâóîþñîü)
			{
				MessageBox.Show(Resources.Strings.NotReady, "JoinFS: " + Resources.Strings.Simulator);
				return;
			}
			if (modelMatch != null)
			{
				modelMatch.RefreshSubstitutions();
				modelMatch.WindowState = FormWindowState.Minimized;
				modelMatch.Show();
				modelMatch.WindowState = FormWindowState.Normal;
			}
		}

		/// <summary>
		/// Blocked while the recorder is open. The file is read and played under one lock, so the
		/// worker thread never sees a half-loaded recording. Only ðõä.ùùôëÿøìàòðöûë is caught here,
		/// while the "-play" option also catches file errors.
		/// </summary>
		void OpenRecordingClick(object sender, EventArgs e)
		{
			if (recorder.IsOpen)
			{
				MessageBox.Show("Recorder is currently active. Choose 'Recorder|Stop' from the menu before opening a recording.", "JoinFS: " + Resources.Strings.Error);
				return;
			}

			OpenFileDialog openFileDialog1 = new OpenFileDialog();

			openFileDialog1.InitialDirectory = Settings.ReadString("RecordingFolder");
			openFileDialog1.Filter = "JoinFS files (*.jfs)|*.jfs";
			openFileDialog1.FilterIndex = 1;
			openFileDialog1.RestoreDirectory = true;
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				try
				{
					Stream fs;
					if ((fs = openFileDialog1.OpenFile()) != null)
					{
						using (fs)
						{
							lock (this)
							{
								recorder.Read(new System.IO.BinaryReader(fs));
								recorder.Play();
							}
						}
						Settings.WriteString("RecordingFolder", Path.GetDirectoryName(openFileDialog1.FileName));
					}
				}
				catch (ðõä.ùùôëÿøìàòðöûë vex)
				{
					MessageBox.Show(vex.Message, "JoinFS: " + Resources.Strings.Error);
					LogLine(vex.Message);
				}
			}
		}

		/// <summary>
		/// Saving is refused while the recorder is open or after its content has been played.
		/// </summary>
		void SaveRecordingClick(object sender, EventArgs e)
		{
			if (recorder.IsOpen)
			{
				MessageBox.Show("Recorder is currently active. Choose 'Recorder|Stop' from the menu before opening a recording.", "JoinFS: " + Resources.Strings.Error);
				return;
			}
			if (recorder.HasPlayed)
			{
				MessageBox.Show(Resources.Strings.AlreadyPlayed, "JoinFS: " + Resources.Strings.Error);
				return;
			}
			RecorderSaveResult();
		}

		/// <summary>
		/// The settings dialog is modal, so the LowBandwidth value is applied to the core only
		/// after the dialog closes.
		/// </summary>
		void SettingsClick(object sender, EventArgs e)
		{
			new SettingsForm(this).ShowDialog();
			network.core.lowBandwidth = Settings.ReadInt32("LowBandwidth", 0) == 1;
		}

		void ExitClick(object sender, EventArgs e)
		{
			// Close raises FormClosed (which stops the work thread) under Mono too; Mono's Application.Exit does not
			Close();
		}

		/// <summary>
		/// Refreshes the hub list before showing the window; the other View handlers below follow
		/// the same pattern.
		/// </summary>
		void HubsClick(object sender, EventArgs e)
		{
			if (hubsForm != null)
			{
				hubsForm.UpdateList();
				hubsForm.WindowState = FormWindowState.Minimized;
				hubsForm.Show();
				hubsForm.WindowState = FormWindowState.Normal;
			}
		}

		void BookmarksClick(object sender, EventArgs e)
		{
			if (bookmarksForm != null)
			{
				bookmarksForm.UpdateList();
				bookmarksForm.WindowState = FormWindowState.Minimized;
				bookmarksForm.Show();
				bookmarksForm.WindowState = FormWindowState.Normal;
			}
		}

		void AircraftClick(object sender, EventArgs e)
		{
			if (aircraftForm != null)
			{
				aircraftForm.UpdateList();
				aircraftForm.WindowState = FormWindowState.Minimized;
				aircraftForm.Show();
				aircraftForm.WindowState = FormWindowState.Normal;
			}
		}

		void ObjectsClick(object sender, EventArgs e)
		{
			if (objectsForm != null)
			{
				objectsForm.UpdateList();
				objectsForm.WindowState = FormWindowState.Minimized;
				objectsForm.Show();
				objectsForm.WindowState = FormWindowState.Normal;
			}
		}

		void RecorderClick(object sender, EventArgs e)
		{
			if (recorderForm != null)
			{
				recorderForm.UpdateList();
				recorderForm.WindowState = FormWindowState.Minimized;
				recorderForm.Show();
				recorderForm.WindowState = FormWindowState.Normal;
			}
		}

		void UsersClick(object sender, EventArgs e)
		{
			if (usersForm != null)
			{
				usersForm.UpdateList();
				usersForm.WindowState = FormWindowState.Minimized;
				usersForm.Show();
				usersForm.WindowState = FormWindowState.Normal;
			}
		}

		/// <summary>
		/// The monitor form has no list to refresh before it is shown; its display is refreshed by
		/// the visual timer.
		/// </summary>
		void MonitorClick(object sender, EventArgs e)
		{
			if (monitorForm != null)
			{
				monitorForm.WindowState = FormWindowState.Minimized;
				monitorForm.Show();
				monitorForm.WindowState = FormWindowState.Normal;
			}
		}

		void ManualClick(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start("http://sharedsky.example/joinfs/manual.html");
		}

		/// <summary>
		/// The relative file name is resolved against the process working directory and opened with
		/// its associated program.
		/// </summary>
		void LicenceClick(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start("Licence.rtf");
		}

		void LegendClick(object sender, EventArgs e)
		{
			new Legend().ShowDialog();
		}

		void AboutClick(object sender, EventArgs e)
		{
			new About().ShowDialog();
		}

		/// <summary>
		/// The status-bar link opens the install page once the close timer has found a differing
		/// version, and the donate page otherwise.
		/// </summary>
		void CheckForUpdatesClick(object sender, EventArgs e)
		{
			if (hasVersionUpdate)
			{
				System.Diagnostics.Process.Start("http://sharedsky.example/joinfs/install.html");
			}else{
				System.Diagnostics.Process.Start("http://sharedsky.example/joinfs/donate.html");
			}
		}

		void EditCoordClick(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start("http://livemap.example/jfs/map");
		}

		/// <summary>
		/// AlwaysOnTop is read again on every activation and deactivation, so a changed setting
		/// takes effect the next time focus moves.
		/// </summary>
		void MainFormActivated(object sender, EventArgs e)
		{
			if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
			{
				this.TopMost = true;
			}
			else
			{
				this.TopMost = false;
			}
		}

		void MainFormDeactivate(object sender, EventArgs e)
		{
			if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
			{
				this.TopMost = true;
			}
			else
			{
				this.TopMost = false;
			}
		}

		/// <summary>
		/// Choosing an entry from the drop-down joins at once, without pressing Join.
		/// </summary>
		void JoinAddressSelectedIndexChanged(object sender, EventArgs e)
		{
			Join(Network.DecodeIpAddress(joinAddress.Text));
			UI_UpdateButtons();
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
		/// Builds the controls and menus, applies their localised resources, and connects every
		/// click and form event handler used above.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.label3 = new System.Windows.Forms.Label();
			this.buttonCreate = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuFileScanModels = new System.Windows.Forms.MenuItem();
			this.menuFileEditModelMatch = new System.Windows.Forms.MenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.MenuItem();
			this.menuFileOpenRecording = new System.Windows.Forms.MenuItem();
			this.menuFileSaveRecording = new System.Windows.Forms.MenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.MenuItem();
			this.menuFileSettings = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuView = new System.Windows.Forms.MenuItem();
			this.menuViewHubs = new System.Windows.Forms.MenuItem();
			this.menuViewBookmarks = new System.Windows.Forms.MenuItem();
			this.menuViewAircraft = new System.Windows.Forms.MenuItem();
			this.menuViewObjects = new System.Windows.Forms.MenuItem();
			this.menuViewUsers = new System.Windows.Forms.MenuItem();
			this.menuViewRecorder = new System.Windows.Forms.MenuItem();
			this.menuViewMonitor = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuHelpManual = new System.Windows.Forms.MenuItem();
			this.menuHelpLicence = new System.Windows.Forms.MenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.MenuItem();
			this.menuHelpAbout = new System.Windows.Forms.MenuItem();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.linkVersion = new System.Windows.Forms.ToolStripStatusLabel();
			this.linkMap = new System.Windows.Forms.ToolStripStatusLabel();
			this.usersLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.linkLatestVersion = new System.Windows.Forms.ToolStripStatusLabel();
			this.myIpTextBox = new System.Windows.Forms.TextBox();
			this.joinAddress = new System.Windows.Forms.ComboBox();
			this.buttonSim = new System.Windows.Forms.Button();
			this.buttonNetwork = new System.Windows.Forms.Button();
			this.buttonJoin = new System.Windows.Forms.Button();
			this.buttonAuto = new System.Windows.Forms.Button();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// buttonCreate
			// 
			resources.ApplyResources(this.buttonCreate, "Button_Create");
			this.buttonCreate.Name = "Button_Create";
			this.buttonCreate.UseVisualStyleBackColor = true;
			this.buttonCreate.Click += new System.EventHandler(this.ButtonCreateClick);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuFile,
				this.menuView,
				this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuFileScanModels,
				this.menuFileEditModelMatch,
				this.toolStripMenuItem3,
				this.menuFileOpenRecording,
				this.menuFileSaveRecording,
				this.toolStripMenuItem1,
				this.menuFileSettings,
				this.menuExit});
			resources.ApplyResources(this.menuFile, "Menu_File");
			// 
			// menuFileScanModels
			// 
			this.menuFileScanModels.Index = 0;
			resources.ApplyResources(this.menuFileScanModels, "Menu_File_ScanModels");
			this.menuFileScanModels.Click += new System.EventHandler(this.ScanURLClick);
			// 
			// menuFileEditModelMatch
			// 
			this.menuFileEditModelMatch.Index = 1;
			resources.ApplyResources(this.menuFileEditModelMatch, "Menu_File_EditModelMatch");
			this.menuFileEditModelMatch.Click += new System.EventHandler(this.ModelMatchClick);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Index = 2;
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			// 
			// menuFileOpenRecording
			// 
			this.menuFileOpenRecording.Index = 3;
			resources.ApplyResources(this.menuFileOpenRecording, "Menu_File_OpenRecording");
			this.menuFileOpenRecording.Click += new System.EventHandler(this.OpenRecordingClick);
			// 
			// menuFileSaveRecording
			// 
			this.menuFileSaveRecording.Index = 4;
			resources.ApplyResources(this.menuFileSaveRecording, "Menu_File_SaveRecording");
			this.menuFileSaveRecording.Click += new System.EventHandler(this.SaveRecordingClick);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Index = 5;
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// menuFileSettings
			// 
			this.menuFileSettings.Index = 6;
			resources.ApplyResources(this.menuFileSettings, "Menu_File_Settings");
			this.menuFileSettings.Click += new System.EventHandler(this.SettingsClick);
			// 
			// menuExit
			// 
			this.menuExit.Index = 7;
			resources.ApplyResources(this.menuExit, "Menu_Exit");
			this.menuExit.Click += new System.EventHandler(this.ExitClick);
			// 
			// menuView
			// 
			this.menuView.Index = 1;
			this.menuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuViewHubs,
				this.menuViewBookmarks,
				this.menuViewAircraft,
				this.menuViewObjects,
				this.menuViewUsers,
				this.menuViewRecorder,
				this.menuViewMonitor});
			resources.ApplyResources(this.menuView, "Menu_View");
			// 
			// menuViewHubs
			// 
			this.menuViewHubs.Index = 0;
			resources.ApplyResources(this.menuViewHubs, "Menu_View_Hubs");
			this.menuViewHubs.Click += new System.EventHandler(this.HubsClick);
			// 
			// menuViewBookmarks
			// 
			this.menuViewBookmarks.Index = 1;
			resources.ApplyResources(this.menuViewBookmarks, "Menu_View_Bookmarks");
			this.menuViewBookmarks.Click += new System.EventHandler(this.BookmarksClick);
			// 
			// menuViewAircraft
			// 
			this.menuViewAircraft.Index = 2;
			resources.ApplyResources(this.menuViewAircraft, "Menu_View_Aircraft");
			this.menuViewAircraft.Click += new System.EventHandler(this.AircraftClick);
			// 
			// menuViewObjects
			// 
			this.menuViewObjects.Index = 3;
			resources.ApplyResources(this.menuViewObjects, "Menu_View_Objects");
			this.menuViewObjects.Click += new System.EventHandler(this.ObjectsClick);
			// 
			// menuViewUsers
			// 
			this.menuViewUsers.Index = 4;
			resources.ApplyResources(this.menuViewUsers, "Menu_View_Users");
			this.menuViewUsers.Click += new System.EventHandler(this.UsersClick);
			// 
			// menuViewRecorder
			// 
			this.menuViewRecorder.Index = 5;
			resources.ApplyResources(this.menuViewRecorder, "Menu_View_Recorder");
			this.menuViewRecorder.Click += new System.EventHandler(this.RecorderClick);
			// 
			// menuViewMonitor
			// 
			this.menuViewMonitor.Index = 6;
			resources.ApplyResources(this.menuViewMonitor, "Menu_View_Monitor");
			this.menuViewMonitor.Click += new System.EventHandler(this.MonitorClick);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 2;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuHelpManual,
				this.menuHelpLicence,
				this.toolStripMenuItem2,
				this.menuHelpAbout});
			resources.ApplyResources(this.menuHelp, "Menu_Help");
			// 
			// menuHelpManual
			// 
			this.menuHelpManual.Index = 0;
			resources.ApplyResources(this.menuHelpManual, "Menu_Help_Manual");
			this.menuHelpManual.Click += new System.EventHandler(this.ManualClick);
			// 
			// menuHelpLicence
			// 
			this.menuHelpLicence.Index = 1;
			resources.ApplyResources(this.menuHelpLicence, "Menu_Help_Licence");
			this.menuHelpLicence.Click += new System.EventHandler(this.LicenceClick);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Index = 2;
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// menuHelpAbout
			// 
			this.menuHelpAbout.Index = 3;
			resources.ApplyResources(this.menuHelpAbout, "Menu_Help_About");
			this.menuHelpAbout.Click += new System.EventHandler(this.AboutClick);
			// 
			// statusStrip1
			// 
			resources.ApplyResources(this.statusStrip1, "statusStrip1");
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.linkVersion,
				this.linkMap,
				this.usersLabel,
				this.linkLatestVersion});
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.SizingGrip = false;
			// 
			// linkVersion
			// 
			this.linkVersion.ActiveLinkColor = System.Drawing.Color.Blue;
			this.linkVersion.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.linkVersion, "Tool_Version");
			this.linkVersion.ForeColor = System.Drawing.Color.Gray;
			this.linkVersion.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.linkVersion.LinkColor = System.Drawing.Color.DodgerBlue;
			this.linkVersion.Name = "Tool_Version";
			// 
			// linkMap
			// 
			this.linkMap.ActiveLinkColor = System.Drawing.Color.Blue;
			this.linkMap.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.linkMap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.linkMap.ForeColor = System.Drawing.Color.DodgerBlue;
			this.linkMap.IsLink = true;
			this.linkMap.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.linkMap.LinkColor = System.Drawing.Color.DodgerBlue;
			this.linkMap.Name = "Tool_Map";
			resources.ApplyResources(this.linkMap, "Tool_Map");
			this.linkMap.Click += new System.EventHandler(this.EditCoordClick);
			// 
			// usersLabel
			// 
			this.usersLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.usersLabel.ForeColor = System.Drawing.Color.Gray;
			this.usersLabel.Name = "Tool_Users";
			resources.ApplyResources(this.usersLabel, "Tool_Users");
			// 
			// linkLatestVersion
			// 
			this.linkLatestVersion.ActiveLinkColor = System.Drawing.Color.Blue;
			this.linkLatestVersion.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.linkLatestVersion.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.linkLatestVersion, "Tool_Update");
			this.linkLatestVersion.ForeColor = System.Drawing.Color.DodgerBlue;
			this.linkLatestVersion.IsLink = true;
			this.linkLatestVersion.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.linkLatestVersion.LinkColor = System.Drawing.Color.DodgerBlue;
			this.linkLatestVersion.Name = "Tool_Update";
			this.linkLatestVersion.Click += new System.EventHandler(this.CheckForUpdatesClick);
			// 
			// myIpTextBox
			// 
			resources.ApplyResources(this.myIpTextBox, "Text_MyIP");
			this.myIpTextBox.Name = "Text_MyIP";
			this.myIpTextBox.ReadOnly = true;
			this.myIpTextBox.Click += new System.EventHandler(this.MyIPTextBoxClick);
			// 
			// joinAddress
			// 
			this.joinAddress.DropDownWidth = 200;
			this.joinAddress.FormattingEnabled = true;
			resources.ApplyResources(this.joinAddress, "Combo_Join");
			this.joinAddress.Name = "Combo_Join";
			this.joinAddress.SelectedIndexChanged += new System.EventHandler(this.JoinAddressSelectedIndexChanged);
			// 
			// buttonSim
			// 
			this.buttonSim.BackColor = System.Drawing.Color.Red;
			this.buttonSim.ForeColor = System.Drawing.SystemColors.HighlightText;
			resources.ApplyResources(this.buttonSim, "Button_Simulator");
			this.buttonSim.Name = "Button_Simulator";
			this.buttonSim.UseVisualStyleBackColor = false;
			this.buttonSim.Click += new System.EventHandler(this.ButtonSimClick);
			// 
			// buttonNetwork
			// 
			this.buttonNetwork.BackColor = System.Drawing.Color.DarkOrange;
			this.buttonNetwork.ForeColor = System.Drawing.SystemColors.HighlightText;
			resources.ApplyResources(this.buttonNetwork, "Button_Network");
			this.buttonNetwork.Name = "Button_Network";
			this.buttonNetwork.UseVisualStyleBackColor = false;
			this.buttonNetwork.Click += new System.EventHandler(this.ButtonNetworkClick);
			// 
			// buttonJoin
			// 
			resources.ApplyResources(this.buttonJoin, "Button_Join");
			this.buttonJoin.Name = "Button_Join";
			this.buttonJoin.UseVisualStyleBackColor = true;
			this.buttonJoin.Click += new System.EventHandler(this.JoinButtonClick);
			// 
			// buttonAuto
			// 
			resources.ApplyResources(this.buttonAuto, "Button_AutoJoin");
			this.buttonAuto.Name = "Button_AutoJoin";
			this.buttonAuto.UseVisualStyleBackColor = true;
			this.buttonAuto.Click += new System.EventHandler(this.ButtonAutoClick);
			// 
			// MainForm
			// 
			this.AcceptButton = this.buttonAuto;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.buttonAuto);
			this.Controls.Add(this.buttonJoin);
			this.Controls.Add(this.buttonNetwork);
			this.Controls.Add(this.buttonSim);
			this.Controls.Add(this.joinAddress);
			this.Controls.Add(this.myIpTextBox);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.buttonCreate);
			this.Controls.Add(this.label3);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.Activated += new System.EventHandler(this.MainFormActivated);
			this.Deactivate += new System.EventHandler(this.MainFormDeactivate);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFormFormClosing);
			this.Load += new System.EventHandler(this.MainFormLoad);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
