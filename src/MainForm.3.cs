/*
 * Runs the program's main window. The constructor builds the simulator, network, model library,
 * recorder and helper objects, applies command-line switches and saved settings, then starts a
 * background work thread and three UI timers. The work thread repeatedly calls each object's
 * DoWork while holding the shared conch lock, and UI handlers take that lock around most calls
 * into those objects. Other code requests UI work by setting volatile pending flags or an error
 * message. The 1000 ms timer consumes these, and also performs shutdown once exitMessage is set.
 * Sub-window visibility, window position and the join address persist through Settings.
 */
namespace JoinFS
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Each subsystem and sub-window is constructed with a reference to this form and held in a
    /// field here; the public ones are reachable from any code that holds the form.
    /// </summary>
    public class MainForm : Form
    {
        public const int WM_USER_SIMCONNECT = 0x40a;
        private const int SHORT_INTERVAL = 100;
        /// <summary>
        /// Slow timer period of 5000 ms for the sub-windows' SlowUpdate calls; both shutdown paths
        /// also wait at most this long for the work thread to end.
        /// </summary>
        private const int SLOW_INTERVAL = 0x1388;
        /// <summary>
        /// Main timer period of 1000 ms. That tick handles the pending flags, the version prompt,
        /// queued errors, shutdown and status text.
        /// </summary>
        private const int UPDATE_INTERVAL = 0x3e8;
        /// <summary>
        /// Fast timer period of 300 ms, used only to refresh the comms list when it has changed.
        /// </summary>
        private const int FAST_INTERVAL = 300;
        /// <summary>
        /// Passed to Settings.ReadString together with the JoinAddress and MyIp keys.
        /// </summary>
        public const int ADDRESS_LENGTH = 40;
        public const int TEXT_LENGTH = 80;
        private const float SECONDS_PER_HOUR = 3600f;
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_CLOSE = 0xf060;
        /// <summary>
        /// Set once the version check finds a different release; it switches the Tool_Update click
        /// from the donation page to the update prompt.
        /// </summary>
        private bool newVersionAvailable;
        /// <summary>
        /// key1 and key2 are read from Settings as Int32 and cast to uint; key3 is the result of
        /// Native.ESI on those two at startup.
        /// </summary>
        public uint key1;
        public uint key2;
        public uint key3;
        public Native native;
        public Sim sim;
        public Network network;
        public ModelLibrary modellib;
        public Recorder recorder;
        public Bookmarks bookmarks;
        public Log log;
        public LogForm logform;
        public Messenger messenger;
        public CallsignList callsigns;
        public Notes notes;
        /// <summary>
        /// True from the time -record starts a recording until saveRecording writes one; saveOnExit
        /// prompts only while it is set.
        /// </summary>
        public bool recordingUnsaved;
        /// <summary>
        /// Shutdown signal polled by timer_Tick: null keeps running, an empty string exits
        /// silently, and any other text is shown in a message box before exit.
        /// </summary>
        public string exitMessage;
        public CommsForm commsForm;
        public HubsForm hubsForm;
        public BookmarksForm bookmarksForm;
        public AircraftForm aircraftForm;
        public ObjectsForm objectsForm;
        public UsersForm usersForm;
        public RecorderForm recorderForm;
        public MonitorForm monitorForm;
        public EditAllMatchingForm editAllMatchingForm;
        /// <summary>
        /// Set by other code when the comms list needs redrawing. fastTimer_Tick clears it only
        /// after refreshing a visible comms window, so a change made while that window is hidden
        /// waits until it is shown.
        /// </summary>
        public bool commsChanged;
        /// <summary>
        /// Holds the first error passed to logWriteError until timer_Tick shows it in a dialog and
        /// resets it; volatile so writes from any thread are seen by the UI timer.
        /// </summary>
        private volatile string errorMessage;
        /// <summary>
        /// Created only when the constructor got as far as building notes; it runs DoWork until
        /// stopThread is set.
        /// </summary>
        private Thread workThread;
        /// <summary>
        /// Set by both shutdown paths; DoWork checks it before each pass and returns once it is
        /// true.
        /// </summary>
        private bool stopThread;
        /// <summary>
        /// Result of the version check. It is null while pending or after it has been handled,
        /// empty when both download attempts failed, and otherwise holds the downloaded text.
        /// </summary>
        private string latestVersion;
        /// <summary>
        /// Makes a failed version download be retried exactly once.
        /// </summary>
        private bool versionRetried;
        /// <summary>
        /// Re-entrancy guard shared by all three timers: while one tick handler runs, a tick from
        /// any timer returns at once. Message boxes shown from timer_Tick run a modal loop in which
        /// further ticks can fire, and this guard keeps those ticks from re-entering.
        /// </summary>
        private bool inTimer;
        /// <summary>
        /// Request flags set by the schedule methods from any thread and cleared by timer_Tick once
        /// the work is done on the UI thread; volatile so the UI thread sees the writes.
        /// </summary>
        private volatile bool pendingModelLoad;
        private volatile bool pendingModelClear;
        private volatile bool pendingMatchingRefresh;
        private volatile bool pendingAircraftRefresh;
        private volatile bool pendingObjectsRefresh;
        private volatile bool pendingUsersRefresh;
        /// <summary>
        /// Started in the constructor and read by Time to give seconds since startup.
        /// </summary>
        private Stopwatch stopwatch;
        private IContainer components;
        private System.Windows.Forms.MainMenu mainMenu;
        private Button Button_Create;
        private Button Button_Network;
        private Button Button_Simulator;
        private ComboBox Combo_Join;
        private MenuItem Menu_Exit;
        private MenuItem Menu_Help;
        private MenuItem Menu_Help_About;
        private MenuItem Menu_Help_Manual;
        private MenuItem Menu_View;
        private MenuItem Menu_View_Aircraft;
        private MenuItem Menu_View_Bookmarks;
        private MenuItem Menu_View_Comms;
        private StatusStrip statusStrip1;
        private MenuItem Menu_Help_Licence;
        private MenuItem Menu_View_Hubs;
        private MenuItem Menu_View_Users;
        private TextBox Text_MyIP;
        private MenuItem Menu_View_Recorder;
        private MenuItem Menu_View_Objects;
        private MenuItem Menu_View_Monitor;
        private MenuItem Menu_File_EditModelMatch;
        private MenuItem Menu_File_OpenRecording;
        private MenuItem Menu_File_SaveRecording;
        private ToolStripStatusLabel Tool_Version;
        private MenuItem Menu_File_Settings;
        private ToolStripStatusLabel Tool_Update;
        private MenuItem Menu_File_ScanModels;
        private MenuItem Menu_File;
        private Button Button_Join;
        private Button Button_AutoJoin;
        private ToolStripStatusLabel Tool_Map;
        private ToolStripStatusLabel Tool_Users;
        private MenuItem menuItem2;
        private MenuItem menuItem1;
        private MenuItem toolStripMenuItem3;

        /// <summary>
        /// Creates every sub-window, passing this form, and shows or hides each according to its
        /// "...FormOpen" setting, where 1 means shown. It is called from the constructor after the
        /// subsystems are built. A window created hidden still has a non-null field, so the timers
        /// and the View menu can update and reveal it later.
        /// </summary>
        private void initializeSubForms()
        {
            this.commsForm = new CommsForm(this);
            if (Settings.ReadInt32("CommsFormOpen", 0) == 1)
            {
                this.commsForm.Show();
            }
            else
            {
                this.commsForm.Hide();
            }
            this.hubsForm = new HubsForm(this);
            // The hubs window defaults to shown when no setting exists; every other window
            // defaults to hidden.
            if (Settings.ReadInt32("HubsFormOpen", 1) == 1)
            {
                this.hubsForm.Show();
            }
            else
            {
                this.hubsForm.Hide();
            }
            this.bookmarksForm = new BookmarksForm(this);
            if (Settings.ReadInt32("BookmarksFormOpen", 0) == 1)
            {
                this.bookmarksForm.Show();
            }
            else
            {
                this.bookmarksForm.Hide();
            }
            this.aircraftForm = new AircraftForm(this);
            if (Settings.ReadInt32("AircraftFormOpen", 0) == 1)
            {
                this.aircraftForm.Show();
            }
            else
            {
                this.aircraftForm.Hide();
            }
            this.objectsForm = new ObjectsForm(this);
            if (Settings.ReadInt32("ObjectsFormOpen", 0) == 1)
            {
                this.objectsForm.Show();
            }
            else
            {
                this.objectsForm.Hide();
            }
            this.recorderForm = new RecorderForm(this);
            if (Settings.ReadInt32("RecorderFormOpen", 0) == 1)
            {
                this.recorderForm.Show();
            }
            else
            {
                this.recorderForm.Hide();
            }
            this.usersForm = new UsersForm(this);
            if (Settings.ReadInt32("UsersFormOpen", 0) == 1)
            {
                this.usersForm.Show();
            }
            else
            {
                this.usersForm.Hide();
            }
            this.monitorForm = new MonitorForm(this);
            if (Settings.ReadInt32("MonitorFormOpen", 0) == 1)
            {
                this.monitorForm.Show();
            }
            else
            {
                this.monitorForm.Hide();
            }
            this.editAllMatchingForm = new EditAllMatchingForm(this);
            if (Settings.ReadInt32("EditAllMatchingFormOpen", 0) == 1)
            {
                this.editAllMatchingForm.Show();
            }
            else
            {
                this.editAllMatchingForm.Hide();
            }
        }

        /// <summary>
        /// Counterpart of initializeSubForms: records each window's current visibility under its
        /// "...FormOpen" key, closes the window and clears the field. Both shutdown paths call it,
        /// and the null checks make a repeat call do nothing.
        /// </summary>
        private void cleanupSubForms()
        {
            if (this.commsForm != null)
            {
                Settings.WriteInt32("CommsFormOpen", this.commsForm.Visible ? 1 : 0);
                this.commsForm.Close();
                // Clearing the field stops the timers and View menu handlers from touching the
                // closed window, since they all test for null first.
                this.commsForm = null;
            }
            if (this.hubsForm != null)
            {
                Settings.WriteInt32("HubsFormOpen", this.hubsForm.Visible ? 1 : 0);
                this.hubsForm.Close();
                this.hubsForm = null;
            }
            if (this.bookmarksForm != null)
            {
                Settings.WriteInt32("BookmarksFormOpen", this.bookmarksForm.Visible ? 1 : 0);
                this.bookmarksForm.Close();
                this.bookmarksForm = null;
            }
            if (this.aircraftForm != null)
            {
                Settings.WriteInt32("AircraftFormOpen", this.aircraftForm.Visible ? 1 : 0);
                this.aircraftForm.Close();
                this.aircraftForm = null;
            }
            if (this.objectsForm != null)
            {
                Settings.WriteInt32("ObjectsFormOpen", this.objectsForm.Visible ? 1 : 0);
                this.objectsForm.Close();
                this.objectsForm = null;
            }
            if (this.recorderForm != null)
            {
                Settings.WriteInt32("RecorderFormOpen", this.recorderForm.Visible ? 1 : 0);
                this.recorderForm.Close();
                this.recorderForm = null;
            }
            if (this.usersForm != null)
            {
                Settings.WriteInt32("UsersFormOpen", this.usersForm.Visible ? 1 : 0);
                this.usersForm.Close();
                this.usersForm = null;
            }
            if (this.monitorForm != null)
            {
                Settings.WriteInt32("MonitorFormOpen", this.monitorForm.Visible ? 1 : 0);
                this.monitorForm.Close();
                this.monitorForm = null;
            }
            if (this.editAllMatchingForm != null)
            {
                Settings.WriteInt32("EditAllMatchingFormOpen", this.editAllMatchingForm.Visible ? 1 : 0);
                this.editAllMatchingForm.Close();
                this.editAllMatchingForm = null;
            }
        }

        /// <summary>
        /// Each colour getter reads an ARGB integer from Settings on every access, falling back to
        /// a built-in colour, so changed colour settings show on the next button refresh. The
        /// active, waiting and inactive pairs mark connected, in-progress and disconnected states
        /// on the two status buttons.
        /// </summary>
        public static Color ActiveBackColour
        {
            get
            {
                return Color.FromArgb(Settings.ReadInt32("ColourActiveBackground", Color.Lime.ToArgb()));
            }
        }

        public static Color ActiveForeColour
        {
            get
            {
                return Color.FromArgb(Settings.ReadInt32("ColourActiveText", SystemColors.ControlText.ToArgb()));
            }
        }

        public static Color WaitingBackColour
        {
            get
            {
                return Color.FromArgb(Settings.ReadInt32("ColourWaitingBackground", Color.DarkOrange.ToArgb()));
            }
        }

        public static Color WaitingForeColour
        {
            get
            {
                return Color.FromArgb(Settings.ReadInt32("ColourWaitingText", SystemColors.HighlightText.ToArgb()));
            }
        }

        public static Color InactiveBackColour
        {
            get
            {
                return Color.FromArgb(Settings.ReadInt32("ColourInactiveBackground", Color.Red.ToArgb()));
            }
        }

        public static Color InactiveForeColour
        {
            get
            {
                return Color.FromArgb(Settings.ReadInt32("ColourInactiveText", SystemColors.HighlightText.ToArgb()));
            }
        }

        /// <summary>
        /// Logs the text and also queues it for a dialog, but only if no earlier error is still
        /// waiting; later errors in the same interval are only logged. Example: two failures before
        /// the next 1000 ms tick show just the first one in a message box.
        /// </summary>
        public void logWriteError(string s)
        {
            this.writeInfo(s);
            if (this.errorMessage == null)
            {
                this.errorMessage = s;
            }
        }

        /// <summary>
        /// Completion handler for the version download that the constructor starts. A cancelled or
        /// failed request, an empty body, or a body starting with '&lt;' counts as a failure. The
        /// first failure starts one more download; the second leaves latestVersion empty. Once
        /// latestVersion is non-null, timer_Tick finishes the check.
        /// </summary>
        private void versionWebClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled || (e.Error != null) || ((e.Result == null) || ((e.Result.Length == 0) || (e.Result[0] == '<'))))
            {
                if (!this.versionRetried)
                {
                    this.versionWebClient.DownloadStringAsync(new Uri(Program.GetUrl("", false, 1234)));
                    this.versionRetried = true;
                }
                else
                {
                    this.latestVersion = "";
                }
            }
            else
            {
                // The body is kept verbatim; timer_Tick compares it to version with an exact
                // string match.
                this.latestVersion = e.Result;
            }
        }

        /// <summary>
        /// Three UI-thread timers, wired and started at the end of the constructor: slowTimer every
        /// 5000 ms, timer every 1000 ms and fastTimer every 300 ms.
        /// </summary>
        private System.Windows.Forms.Timer slowTimer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer fastTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Stays "0.0.0" unless Application.ProductVersion has exactly four dot-separated parts.
        /// </summary>
        public string version = "0.0.0";
        /// <summary>
        /// Replaced in the constructor by a folder under the user's local application data, which
        /// is created if missing.
        /// </summary>
        public string dataFolder = ".";
        /// <summary>
        /// Persistent identifier kept under the "LastPosition" setting; a new one is made and saved
        /// when the stored text is not a valid Guid.
        /// </summary>
        public Guid guid = Guid.Empty;
        public DateTime startTime = DateTime.Now;
        /// <summary>
        /// Lock shared by the work thread and the UI thread. DoWork holds it for a whole pass over
        /// all subsystems, and UI code takes it with Monitor.Enter/Exit around calls into them.
        /// Monitor locks are reentrant, so nested use on the same thread does not block, as when
        /// saveOnExit calls saveRecording.
        /// </summary>
        public object conch = new object();
        /// <summary>
        /// Used for a single version check; timer_Tick disposes it and sets it to null after
        /// handling the result.
        /// </summary>
        private WebClient versionWebClient = new WebClient();
        /// <summary>
        /// Plane size records keyed by string, filled once from an embedded resource by
        /// loadPlanesCacheFile.
        /// </summary>
        public Dictionary<string, PlaneSizeInfo> planesCache = new Dictionary<string, PlaneSizeInfo>();

        /// <summary>
        /// Builds the application in a fixed order. First come the data folder, native helper,
        /// identifier and keys, logging, subsystems and bookmarks. Then come the command-line
        /// switches, version check, plane cache, saved log and sub-windows. Last come hosting,
        /// joining, playback or recording, button states and timers. An exception escaping this
        /// sequence is reported and the rest of the sequence is skipped; the work thread then
        /// starts only if notes was built.
        /// </summary>
        public MainForm()
        {
            try
            {
                // Switch results are held here and acted on only after the sub-windows exist, so
                // hosting, joining, playing and recording start once everything else is built.
                bool create = false;
                bool join = false;
                bool play = false;
                bool record = false;
                this.InitializeComponent();
                // Time is measured from this point.
                this.stopwatch = Stopwatch.StartNew();
                try
                {
                    // If creating the folder fails, the error is reported and startup continues.
                    this.dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JoinFS");
                    if (!Directory.Exists(this.dataFolder))
                    {
                        Directory.CreateDirectory(this.dataFolder);
                    }
                }
                catch (Exception exception)
                {
                    this.logWriteError(exception.Message);
                }
                try
                {
                    this.native = new Native();
                    Native.NA.Invoke(0);
                }
                catch (Exception exception)
                {
                    this.logWriteError(exception.Message);
                    // A failure creating the native helper ends the process with exit code 1,
                    // unlike the other startup errors, which are only reported.
                    Environment.Exit(1);
                }
                try
                {
                    // The Guid constructor throws on text that is not a valid Guid, which sends
                    // control to the catch that makes and stores a fresh one.
                    this.guid = new Guid(Settings.ReadString("LastPosition"));
                }
                catch
                {
                    this.guid = Guid.NewGuid();
                    Settings.WriteString("LastPosition", this.guid.ToString());
                }
                // The stored values are signed Int32, so the cast reinterprets negatives: a stored
                // -1 becomes 4294967295.
                this.key1 = (uint)Settings.ReadInt32("Key1");
                this.key2 = (uint)Settings.ReadInt32("Key2");
                this.key3 = Native.ESI.Invoke(this.key1, this.key2);
                // writeInfo does nothing until logform is set here, so errors reported before this
                // line reach the user only through errorMessage.
                this.log = new Log(this);
                this.logform = new LogForm(this);
                this.sim = new Sim(this);
                this.network = new Network(this);
                this.modellib = new ModelLibrary(this);
                this.recorder = new Recorder(this);
                this.bookmarks = new Bookmarks(this);
                this.bookmarks.Load();
                this.messenger = new Messenger(this);
                this.callsigns = new CallsignList(this);
                this.notes = new Notes(this);
                // Starts from the saved join address; a -join switch below overwrites it.
                this.Combo_Join.Text = Network.ToDisplayText(Settings.ReadString("JoinAddress", ADDRESS_LENGTH));
                string[] args = Environment.GetCommandLineArgs();
                // The index starts at 1 because element 0 of Environment.GetCommandLineArgs is the
                // program itself.
                for (int index = 1; index < args.Length; index++)
                {
                    // Only arguments beginning with '-' are switches; other arguments and unknown
                    // switches are ignored. A switch whose value is missing at the end of the list
                    // has no effect; for example, "-join" as the last argument leaves join false.
                    if ((args[index].Length > 0) && (args[index][0] == '-'))
                    {
                        int value;
                        switch (args[index])
                        {
                            case "-play":
                                // Consumes the next argument as a recording file; a data, I/O or
                                // access error is reported and playback is not requested.
                                index++;
                                if (index < args.Length)
                                {
                                    try
                                    {
                                        StreamReader streamReader = new StreamReader(args[index]);
                                        BinaryReader reader = new BinaryReader(streamReader.BaseStream);
                                        Monitor.Enter(this.conch);
                                        try
                                        {
                                            this.recorder.Read(reader);
                                        }
                                        finally
                                        {
                                            Monitor.Exit(this.conch);
                                        }
                                        // Only a complete read sets play; playback itself starts
                                        // after the network is set up.
                                        play = true;
                                    }
                                    catch (Sim.DataException exception)
                                    {
                                        this.logWriteError(exception.Message);
                                    }
                                    catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                                    {
                                        this.logWriteError(exception.Message);
                                    }
                                }
                                break;

                            case "-record":
                                record = true;
                                break;

                            case "-create":
                                // Ignored when the Hub setting is already 1, because hub mode
                                // hosts at startup anyway a few steps below.
                                if (Settings.ReadInt32("Hub", 0) == 0)
                                {
                                    create = true;
                                }
                                break;

                            case "-join":
                                index++;
                                if (index < args.Length)
                                {
                                    this.Combo_Join.Text = Network.ToDisplayText(args[index]);
                                    join = true;
                                }
                                break;

                            case "-autojoin":
                                // Enables auto-join right away; the join decision below then calls
                                // AutoJoin instead of joining the combo box address.
                                this.network.AutoJoinEnabled = true;
                                join = true;
                                break;

                            case "-port":
                                index++;
                                // A non-numeric value is ignored. A valid port is saved, marked
                                // enabled, and the local node is opened on it immediately, before
                                // any session starts.
                                if ((index < args.Length) && int.TryParse(args[index], out value))
                                {
                                    Settings.WriteInt32("LocalPort", value);
                                    Settings.WriteInt32("LocalPortEnabled", 1);
                                    this.network.localNode.Open(value);
                                }
                                break;

                            case "-hub":
                                // Persisted, so hub mode also applies on later runs without the
                                // switch; this switch and the ones that follow write Settings
                                // rather than local flags.
                                Settings.WriteInt32("Hub", 1);
                                break;

                            case "-hubaddress":
                                index++;
                                if (index < args.Length)
                                {
                                    Settings.WriteString("HubAddress", args[index]);
                                }
                                break;

                            case "-hubname":
                                index++;
                                if (index < args.Length)
                                {
                                    Settings.WriteString("HubName", args[index]);
                                }
                                break;

                            case "-hubabout":
                                index++;
                                if (index < args.Length)
                                {
                                    Settings.WriteString("HubAbout", args[index]);
                                }
                                break;

                            case "-hubvoip":
                                index++;
                                if (index < args.Length)
                                {
                                    Settings.WriteString("HubVoIP", args[index]);
                                }
                                break;

                            case "-hubevent":
                                index++;
                                if (index < args.Length)
                                {
                                    Settings.WriteString("HubEvent", args[index]);
                                }
                                break;

                            case "-nickname":
                                index++;
                                if (index < args.Length)
                                {
                                    Settings.WriteString("Nickname", args[index]);
                                }
                                break;

                            case "-activitycircle":
                                index++;
                                if ((index < args.Length) && int.TryParse(args[index], out value))
                                {
                                    Settings.WriteInt32("ActivityCircle", value);
                                }
                                break;

                            case "-follow":
                                index++;
                                if ((index < args.Length) && int.TryParse(args[index], out value))
                                {
                                    Settings.WriteInt32("FollowDistance", value);
                                }
                                break;

                            case "-atc":
                                Settings.WriteInt32("Atc", 1);
                                break;

                            case "-airport":
                                index++;
                                if (index < args.Length)
                                {
                                    Settings.WriteString("AtcAirport", args[index]);
                                }
                                break;

                            case "-autobroadcast":
                                Settings.WriteInt32("AutoBroadcast", 1);
                                break;

                            case "-lowbandwidth":
                                Settings.WriteInt32("LowBandwidth", 1);
                                break;

                            case "-minimize":
                                this.WindowState = FormWindowState.Minimized;
                                break;
                        }
                    }
                }
                string[] parts = Application.ProductVersion.Split(new char[] { '.' });
                if (parts.Length == 4)
                {
                    this.version = parts[0] + "." + parts[1] + "." + parts[2];
                }
                this.Tool_Version.Text = "v " + this.version;
                this.Tool_Update.Text = JoinFS.Resources.Strings.Donate;
                try
                {
                    // The handler is attached before the request starts. An error starting the
                    // request is only logged, not queued as a dialog.
                    this.versionWebClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.versionWebClient_DownloadStringCompleted);
                    this.versionWebClient.DownloadStringAsync(new Uri(Program.GetUrl("", false, 1234)));
                }
                catch (Exception exception)
                {
                    this.writeInfo(exception.Message);
                }
                this.loadPlanesCacheFile();
                this.log.Load();
                // Sub-windows are created only after the subsystems, plane cache and saved log are
                // loaded.
                this.initializeSubForms();
                // Hub mode, from the setting or -hub, always hosts at startup; -create hosts only
                // outside hub mode.
                if (create || (Settings.ReadInt32("Hub", 0) == 1))
                {
                    this.hostSession();
                }
                // A saved AutoJoin setting of 1 behaves like -autojoin.
                if (Settings.ReadInt32("AutoJoin", 0) == 1)
                {
                    this.network.AutoJoinEnabled = true;
                    join = true;
                }
                // Auto-join takes precedence over the address in the combo box.
                if (join)
                {
                    if (this.network.AutoJoinEnabled)
                    {
                        this.network.AutoJoin();
                    }
                    else
                    {
                        // Uses the combo text, which holds either the saved address or the -join
                        // value.
                        this.Join(Network.FromDisplayText(this.Combo_Join.Text));
                    }
                }
                // Playback and recording begin after networking; a -play file together with
                // -record leads to both calls.
                if (play)
                {
                    this.recorder.Play();
                }
                if (record)
                {
                    this.recorder.Record(false);
                    // A recording started from the command line counts as unsaved, so closing the
                    // window prompts to save it.
                    this.recordingUnsaved = true;
                }
                // Brings button colours and enabled states in line with the state reached so far;
                // the 1000 ms timer keeps them current afterwards.
                this.setNetworkButtonStates();
                this.setSimulatorButtonState();
                this.updateJoinTextList();
                // All three timers tick on the UI thread and are started last.
                this.slowTimer.Tick += new EventHandler(this.slowTimer_Tick);
                this.slowTimer.Interval = SLOW_INTERVAL;
                this.slowTimer.Start();
                this.timer.Tick += new EventHandler(this.timer_Tick);
                this.timer.Interval = UPDATE_INTERVAL;
                this.timer.Start();
                this.fastTimer.Tick += new EventHandler(this.fastTimer_Tick);
                this.fastTimer.Interval = FAST_INTERVAL;
                this.fastTimer.Start();
            }
            catch (Exception exception)
            {
                // Any exception escaping the steps above is reported, and the remaining steps are
                // skipped.
                this.logWriteError(exception.Message);
            }
            // the work thread needs all that startup makes, the notes last of it
            if (this.notes != null)
            {
                // Runs DoWork until a shutdown path sets stopThread.
                this.workThread = new Thread(new ThreadStart(this.DoWork));
                this.workThread.Start();
            }
            this.writeInfo("Started");
        }

        /// <summary>
        /// Reports a COM error from the simulator link. One specific code is logged as still
        /// looking for the simulator and leaves the connection as it is. Every other code is logged
        /// and the simulator connection is closed under the conch, so the close cannot overlap a
        /// work-thread pass.
        /// </summary>
        public void handleSimConnectException(COMException exception)
        {
            uint code = (uint)exception.ErrorCode;
            if (code == 0x80004005u)
            {
                this.writeInfo("Looking for simulator...");
                return;
            }
            if (code == 0xC00000B0u)
            {
                this.writeInfo("Lost connection to simulator");
            }
            else
            {
                this.writeInfo(exception.Message);
            }
            Monitor.Enter(this.conch);
            try
            {
                this.sim.Close();
            }
            finally
            {
                Monitor.Exit(this.conch);
            }
        }

        /// <summary>
        /// Work thread body. Each pass holds the conch while calling DoWork on the simulator,
        /// network, recorder, messenger, callsign list and notes in that order, then sleeps for
        /// whatever remains of a 5 ms slot.
        /// </summary>
        private void DoWork()
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!this.stopThread)
            {
                long start = watch.ElapsedMilliseconds;
                Monitor.Enter(this.conch);
                try
                {
                    this.sim.DoWork();
                    this.network.DoWork();
                    this.recorder.DoWork();
                    this.messenger.DoWork();
                    this.callsigns.DoWork();
                    this.notes.DoWork();
                }
                finally
                {
                    Monitor.Exit(this.conch);
                }
                // Sleeps only for the part of 5 ms the pass did not use. Example: a 2 ms pass
                // sleeps 3 ms, while a pass of 5 ms or more loops again at once. The UI thread can
                // take the conch only between passes.
                long elapsed = watch.ElapsedMilliseconds - start;
                long wait = 5L - elapsed;
                if (wait > 0L)
                {
                    Thread.Sleep((int)wait);
                }
            }
        }

        /// <summary>
        /// Every 5000 ms, asks each existing sub-window except comms, recorder and the matching
        /// editor to do its slow update; it is guarded by inTimer like the other ticks.
        /// </summary>
        private void slowTimer_Tick(object sender, EventArgs e)
        {
            if (this.inTimer)
            {
                return;
            }
            this.inTimer = true;
            if (this.hubsForm != null)
            {
                this.hubsForm.SlowUpdate();
            }
            if (this.bookmarksForm != null)
            {
                this.bookmarksForm.SlowUpdate();
            }
            if (this.aircraftForm != null)
            {
                this.aircraftForm.SlowUpdate();
            }
            if (this.objectsForm != null)
            {
                this.objectsForm.SlowUpdate();
            }
            if (this.usersForm != null)
            {
                this.usersForm.SlowUpdate();
            }
            if (this.monitorForm != null)
            {
                this.monitorForm.SlowUpdate();
            }
            this.inTimer = false;
        }

        /// <summary>
        /// These setters only raise a flag; timer_Tick does the work on the UI thread within about
        /// a second, and several requests made before then collapse into one.
        /// </summary>
        public void scheduleModelLoad()
        {
            this.pendingModelLoad = true;
        }

        public void scheduleModelClear()
        {
            this.pendingModelClear = true;
        }

        public void scheduleMatchingRefresh()
        {
            this.pendingMatchingRefresh = true;
        }

        public void scheduleAircraftRefresh()
        {
            this.pendingAircraftRefresh = true;
        }

        public void scheduleObjectsRefresh()
        {
            this.pendingObjectsRefresh = true;
        }

        public void scheduleUsersRefresh()
        {
            this.pendingUsersRefresh = true;
        }

        /// <summary>
        /// Main 1000 ms tick on the UI thread. In order, it finishes the version check, handles a
        /// pending exit, runs pending model loads and clears, and refreshes requested windows. It
        /// then shows a queued error and updates the recorder window. While this form is visible,
        /// it also refreshes the address, join name, user count and button states.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (this.inTimer)
            {
                return;
            }
            this.inTimer = true;
            // Runs once: a non-null latestVersion means the download finished, and this block sets
            // it back to null and disposes the client.
            if (this.latestVersion != null)
            {
                if ((this.latestVersion.Length > 0) && !this.latestVersion.Equals(this.version))
                {
                    // Asks only once per version, because the offered version is saved under
                    // AskVersion whatever the answer. Later runs with the same latest version just
                    // show the status text. Example: declining when the latest is "1.5.0" stops
                    // the dialog until a different version appears.
                    if (!Settings.ReadString("AskVersion").Equals(this.latestVersion))
                    {
                        DialogResult result = MessageBox.Show("There is a new version available. Would you like to install it?", "JoinFS: New Version", MessageBoxButtons.YesNo);
                        if (result == DialogResult.Yes)
                        {
                            Process.Start("http://joinfs.example/install.html");
                            // An empty exitMessage requests a silent exit, which the block below
                            // carries out on this same tick.
                            this.exitMessage = "";
                        }
                        Settings.WriteString("AskVersion", this.latestVersion);
                    }
                    this.newVersionAvailable = true;
                    this.Tool_Update.Text = "New version available";
                }
                this.latestVersion = null;
                this.versionWebClient.Dispose();
                this.versionWebClient = null;
            }
            if (this.exitMessage != null)
            {
                // Shutdown from the timer: leaves the session, saves and closes sub-windows, and
                // stops the work thread, waiting up to 5000 ms. It then closes the simulator,
                // shows any message and exits.
                this.leaveSession();
                this.cleanupSubForms();
                this.stopThread = true;
                this.workThread.Join(SLOW_INTERVAL);
                this.sim.Close();
                if (this.exitMessage.Length > 0)
                {
                    MessageBox.Show(this.exitMessage, "JoinFS");
                }
                Application.Exit();
            }
            // Model loading and clearing run under the conch, so they never overlap a work-thread
            // pass.
            if (this.pendingModelLoad)
            {
                Monitor.Enter(this.conch);
                try
                {
                    this.modellib.Load();
                    this.pendingModelLoad = false;
                }
                finally
                {
                    Monitor.Exit(this.conch);
                }
            }
            if (this.pendingModelClear)
            {
                Monitor.Enter(this.conch);
                try
                {
                    this.modellib.Clear();
                    this.pendingModelClear = false;
                }
                finally
                {
                    Monitor.Exit(this.conch);
                }
            }
            // Each refresh flag is cleared even when its window is null, so a request made while
            // the window does not exist is dropped.
            if (this.pendingMatchingRefresh)
            {
                if (this.editAllMatchingForm != null)
                {
                    this.editAllMatchingForm.UpdateForm();
                }
                this.pendingMatchingRefresh = false;
            }
            if (this.pendingAircraftRefresh)
            {
                if (this.aircraftForm != null)
                {
                    this.aircraftForm.RefreshList();
                }
                this.pendingAircraftRefresh = false;
            }
            if (this.pendingObjectsRefresh)
            {
                if (this.objectsForm != null)
                {
                    this.objectsForm.RefreshList();
                }
                this.pendingObjectsRefresh = false;
            }
            if (this.pendingUsersRefresh)
            {
                if (this.usersForm != null)
                {
                    this.usersForm.RefreshList();
                }
                this.pendingUsersRefresh = false;
            }
            // Shows at most one queued error per tick. The dialog is modal, and inTimer keeps all
            // three timers from re-entering while it is open.
            if (this.errorMessage != null)
            {
                MessageBox.Show(this.errorMessage, "JoinFS");
                this.errorMessage = null;
            }
            // The recorder window is refreshed on every tick while it is visible, with no request
            // flag needed.
            if ((this.recorderForm != null) && this.recorderForm.Visible)
            {
                this.recorderForm.UpdateForm();
            }
            // The status fields and buttons are not updated while this form is hidden.
            if (this.Visible)
            {
                string myIp = Network.ToDisplayText(Settings.ReadString("MyIp", ADDRESS_LENGTH));
                if (Settings.ReadInt32("LocalPortEnabled", 0) == 1)
                {
                    // With a local port enabled, the port is appended after a space; when
                    // LocalPort was never set, " 6112" is appended.
                    myIp = myIp + " " + Settings.ReadInt32("LocalPort", 6112).ToString();
                }
                if (!this.Text_MyIP.Text.Equals(myIp))
                {
                    this.Text_MyIP.Text = myIp;
                }
                // While the local node is not disconnected, the combo box is set to the name of
                // the bookmark whose endpoint matches the current one, or else the name of a
                // matching hub. With neither, the box is left as it is.
                string joinName = "";
                Monitor.Enter(this.conch);
                try
                {
                    if (this.network.localNode.CurrentState != LocalNode.State.DISCONNECTED)
                    {
                        Bookmarks.Bookmark bookmark = this.bookmarks.List.Find(item => item.EndPoint.Equals(this.network.CurrentEndPoint));
                        if (bookmark != null)
                        {
                            joinName = Network.ToDisplayText(bookmark.Name);
                        }
                        else
                        {
                            Network.Hub hub = this.network.Hubs.Find(item => item.EndPoint.Equals(this.network.CurrentEndPoint));
                            if (hub != null)
                            {
                                joinName = Network.ToDisplayText(hub.Name);
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(this.conch);
                }
                if (joinName.Length > 0)
                {
                    this.Combo_Join.Text = joinName;
                }
                string users = "";
                Monitor.Enter(this.conch);
                try
                {
                    // Counts remote users plus one for this node when it is connected. Example: 3
                    // remote users while connected gives "4 " followed by UsersText.
                    users = (this.network.Users.Count + (this.network.localNode.Connected ? 1 : 0)) + " " + this.network.UsersText;
                }
                finally
                {
                    Monitor.Exit(this.conch);
                }
                // Labels are written only when their value differs, so a tick with no change
                // leaves the controls alone.
                if (!this.Tool_Users.Text.Equals(users))
                {
                    this.Tool_Users.Text = users;
                }
                this.setSimulatorButtonState();
                this.setNetworkButtonStates();
            }
            this.inTimer = false;
        }

        /// <summary>
        /// Every 300 ms, refreshes the comms list when it has changed and its window is visible.
        /// </summary>
        private void fastTimer_Tick(object sender, EventArgs e)
        {
            if (this.inTimer)
            {
                return;
            }
            this.inTimer = true;
            if ((this.commsForm != null) && this.commsForm.Visible && this.commsChanged)
            {
                this.commsForm.RefreshList();
                this.commsChanged = false;
            }
            this.inTimer = false;
        }

        /// <summary>
        /// Seconds since the constructor started the stopwatch, as a double. Example: 25,000,000
        /// elapsed ticks at a Frequency of 10,000,000 gives 2.5.
        /// </summary>
        public double Time
        {
            get
            {
                return ((double) this.stopwatch.ElapsedTicks) / ((double) Stopwatch.Frequency);
            }
        }

        protected override void DefWndProc(ref System.Windows.Forms.Message m)
        {
            base.DefWndProc(ref m);
        }

        /// <summary>
        /// True when any space- or tab-separated word is a well-formed absolute URI of any scheme,
        /// such as a full web address; plain words or a bare host name give false.
        /// </summary>
        public static bool isTextLink(string s)
        {
            foreach (string str in s.Split(new char[] { ' ', '\t' }))
            {
                if (Uri.IsWellFormedUriString(str, UriKind.Absolute))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the first space- or tab-separated word that is a well-formed absolute URI, but
        /// only when its scheme is http or https. The loop stops at the first well-formed URI even
        /// when its scheme is neither, so later words are not tried.
        /// </summary>
        public static void launchTextLink(string s)
        {
            foreach (string str in s.Split(new char[] { ' ', '\t' }))
            {
                if (Uri.IsWellFormedUriString(str, UriKind.Absolute))
                {
                    Uri uri = new Uri(str);
                    if ((uri.Scheme == Uri.UriSchemeHttp) || (uri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(str);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Asks for a .jfs file and writes the recording into it under the conch. On success, the
        /// chosen folder becomes the next starting folder and recordingUnsaved is cleared;
        /// cancelling changes nothing.
        /// </summary>
        private void saveRecording()
        {
            SaveFileDialog dialog = new SaveFileDialog {
                InitialDirectory = Settings.ReadString("RecordingFolder"),
                Filter = "JoinFS files (*.jfs)|*.jfs",
                FilterIndex = 1,
                RestoreDirectory = true
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Stream stream;
                if ((stream = dialog.OpenFile()) != null)
                {
                    Monitor.Enter(this.conch);
                    try
                    {
                        this.recorder.Write(new BinaryWriter(stream));
                    }
                    finally
                    {
                        Monitor.Exit(this.conch);
                    }
                    stream.Close();
                    Settings.WriteString("RecordingFolder", Path.GetDirectoryName(dialog.FileName));
                    this.recordingUnsaved = false;
                }
            }
        }

        /// <summary>
        /// Offers to save a recording that has not been saved yet; it is called from OnFormClosed
        /// before the work thread stops.
        /// </summary>
        public void saveOnExit()
        {
            if (this.recordingUnsaved)
            {
                DialogResult result = MessageBox.Show(JoinFS.Resources.Strings.SaveRecordingPrompt, "JoinFS: " + JoinFS.Resources.Strings.UnsavedRecording, MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    // The conch is held across the whole save dialog. Monitor locks are reentrant,
                    // so the second Enter inside saveRecording on this thread succeeds at once.
                    // While the dialog is open, the work thread waits for the lock.
                    Monitor.Enter(this.conch);
                    try
                    {
                        this.saveRecording();
                    }
                    finally
                    {
                        Monitor.Exit(this.conch);
                    }
                }
            }
        }

        /// <summary>
        /// Fills planesCache from an embedded resource holding a sequence of records. Each record
        /// is a length-prefixed string key followed by wing span and length as 4-byte floats and
        /// mtow as a 2-byte short. Reading stops at the end of the data, and a duplicate key keeps
        /// its first record. An error is reported through logWriteError, and records read before it
        /// stay in the cache.
        /// </summary>
        public void loadPlanesCacheFile()
        {
            try
            {
                Stream stream = new MemoryStream(JoinFS.Properties.Resources.planecache);
                BinaryReader reader = new BinaryReader(stream);
                while (reader.PeekChar() != -1)
                {
                    string key = reader.ReadString();
                    PlaneSizeInfo info = new PlaneSizeInfo {
                        wingSpan = reader.ReadSingle(),
                        length = reader.ReadSingle(),
                        mtow = reader.ReadInt16()
                    };
                    if (!this.planesCache.ContainsKey(key))
                    {
                        this.planesCache.Add(key, info);
                    }
                }
            }
            catch (Exception exception)
            {
                this.logWriteError(exception.Message);
            }
        }

        /// <summary>
        /// Saves the window position before closing, so MainForm_Load can restore it on the next
        /// run.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Settings.WriteInt32("MainFormX", this.Location.X);
            Settings.WriteInt32("MainFormY", this.Location.Y);
        }

        /// <summary>
        /// Restores the saved position only if the window's full rectangle there lies inside the
        /// working area of some screen; otherwise Windows picks the bounds. Example: a position
        /// saved on a monitor that has since been removed fails every Contains test and falls back
        /// to default bounds. If both saved values are -1, nothing is set.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            int num = Settings.ReadInt32("MainFormX", -1);
            int num2 = Settings.ReadInt32("MainFormY", -1);
            // Only the case where both coordinates are unset skips the check; one saved coordinate
            // with -1 for the other is still tested as a real position.
            if ((num != -1) || (num2 != -1))
            {
                bool flag = true;
                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.WorkingArea.Contains(new Rectangle(num, num2, base.Size.Width, base.Size.Height)))
                    {
                        flag = false;
                    }
                }
                if (flag)
                {
                    this.StartPosition = FormStartPosition.WindowsDefaultBounds;
                }
                else
                {
                    this.StartPosition = FormStartPosition.Manual;
                    this.Location = new Point(num, num2);
                }
            }
        }

        /// <summary>
        /// Normal close path. It leaves the session, saves and closes the sub-windows, and offers
        /// to save an unsaved recording. It then signals the work thread, waits up to 5000 ms for
        /// it, and closes the simulator before the base handling.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            this.leaveSession();
            this.cleanupSubForms();
            this.saveOnExit();
            this.stopThread = true;
            this.workThread.Join(SLOW_INTERVAL);
            this.sim.Close();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Writes to the log window under the conch; before logform exists, the text is dropped.
        /// </summary>
        public void writeInfo(string s)
        {
            if (this.logform != null)
            {
                Monitor.Enter(this.conch);
                try
                {
                    this.logform.Write(s);
                }
                finally
                {
                    Monitor.Exit(this.conch);
                }
            }
        }

        /// <summary>
        /// Works like writeInfo, but only when the log window's showVerbose is on.
        /// </summary>
        public void writeVerboseInfo(string s)
        {
            if ((this.logform != null) && this.logform.showVerbose)
            {
                Monitor.Enter(this.conch);
                try
                {
                    this.logform.Write(s);
                }
                finally
                {
                    Monitor.Exit(this.conch);
                }
            }
        }

        /// <summary>
        /// Recomputes, under the conch, which join controls are enabled and the network button
        /// colour, then applies only the values that changed. Nothing happens while this form is
        /// hidden.
        /// </summary>
        public void setNetworkButtonStates()
        {
            if (this.Visible)
            {
                bool enabled = true;
                bool flag2 = true;
                bool flag3 = true;
                bool flag4 = true;
                string text = JoinFS.Resources.Strings.Create;
                Monitor.Enter(this.conch);
                try
                {
                    // Hub mode disables Create and AutoJoin and relabels Create as "Hub"; Join and
                    // the address box stay usable for HubJoin.
                    if (Settings.ReadInt32("Hub", 0) == 1)
                    {
                        enabled = false;
                        flag4 = false;
                        text = "Hub";
                    }
                    else if ((this.network.localNode.CurrentState != LocalNode.State.DISCONNECTED) || this.network.AutoJoinEnabled)
                    {
                        // While a session exists or auto-join is on, all four join controls are
                        // disabled.
                        enabled = false;
                        flag2 = false;
                        flag4 = false;
                        flag3 = false;
                    }
                }
                finally
                {
                    Monitor.Exit(this.conch);
                }
                if (this.Button_Create.Enabled != enabled)
                {
                    this.Button_Create.Enabled = enabled;
                }
                if (this.Button_Join.Enabled != flag2)
                {
                    this.Button_Join.Enabled = flag2;
                }
                if (this.Button_AutoJoin.Enabled != flag4)
                {
                    this.Button_AutoJoin.Enabled = flag4;
                }
                if (this.Combo_Join.Enabled != flag3)
                {
                    this.Combo_Join.Enabled = flag3;
                }
                if (!this.Button_Create.Text.Equals(text))
                {
                    this.Button_Create.Text = text;
                }
                // The colour starts at waiting and changes in only two cases. ACTIVE gives the
                // active colours, and DISCONNECTED without auto-join gives the inactive ones.
                // DISCONNECTED with auto-join, like every other state, stays on waiting.
                Color activeBackColour = WaitingBackColour;
                Color activeForeColour = WaitingForeColour;
                Monitor.Enter(this.conch);
                try
                {
                    switch (this.network.localNode.CurrentState)
                    {
                        case LocalNode.State.ACTIVE:
                            activeBackColour = ActiveBackColour;
                            activeForeColour = ActiveForeColour;
                            break;

                        case LocalNode.State.DISCONNECTED:
                            if (!this.network.AutoJoinEnabled)
                            {
                                activeBackColour = InactiveBackColour;
                                activeForeColour = InactiveForeColour;
                            }
                            break;
                    }
                }
                finally
                {
                    Monitor.Exit(this.conch);
                }
                if (this.Button_Network.BackColor != activeBackColour)
                {
                    this.Button_Network.BackColor = activeBackColour;
                }
                if (this.Button_Network.ForeColor != activeForeColour)
                {
                    this.Button_Network.ForeColor = activeForeColour;
                }
            }
        }

        /// <summary>
        /// Colours the simulator button active when connected, waiting while connecting and
        /// inactive otherwise; nothing happens while the form is hidden.
        /// </summary>
        public void setSimulatorButtonState()
        {
            if (this.Visible)
            {
                Color activeBackColour = InactiveBackColour;
                Color activeForeColour = InactiveForeColour;
                Monitor.Enter(this.conch);
                try
                {
                    if (this.sim.Connected)
                    {
                        activeBackColour = ActiveBackColour;
                        activeForeColour = ActiveForeColour;
                    }
                    else if (this.sim.Connecting)
                    {
                        activeBackColour = WaitingBackColour;
                        activeForeColour = WaitingForeColour;
                    }
                }
                finally
                {
                    Monitor.Exit(this.conch);
                }
                if (this.Button_Simulator.BackColor != activeBackColour)
                {
                    this.Button_Simulator.BackColor = activeBackColour;
                }
                if (this.Button_Simulator.ForeColor != activeForeColour)
                {
                    this.Button_Simulator.ForeColor = activeForeColour;
                }
            }
        }

        /// <summary>
        /// Copies the bookmark names under the conch, sorts them, and refills the combo list
        /// outside the lock.
        /// </summary>
        public void updateJoinTextList()
        {
            List<string> items = new List<string>();
            Monitor.Enter(this.conch);
            try
            {
                foreach (Bookmarks.Bookmark bookmark in this.bookmarks.List)
                {
                    items.Add(bookmark.Name);
                }
            }
            finally
            {
                Monitor.Exit(this.conch);
            }
            items.Sort();
            this.Combo_Join.Items.Clear();
            this.Combo_Join.Items.AddRange(items.ToArray());
        }

        /// <summary>
        /// Hosting always leaves any current session first, so a new session never starts alongside
        /// an old one.
        /// </summary>
        public void leaveSession()
        {
            this.network.Leave();
        }

        public void hostSession()
        {
            this.network.Leave();
            this.network.Create();
        }

        /// <summary>
        /// The button handlers refresh the button states immediately instead of waiting for the
        /// next timer tick.
        /// </summary>
        private void Button_Create_Click(object sender, EventArgs e)
        {
            this.hostSession();
            this.setNetworkButtonStates();
        }

        private void Button_Join_Click(object sender, EventArgs e)
        {
            this.Join(Network.FromDisplayText(this.Combo_Join.Text));
            this.setNetworkButtonStates();
        }

        /// <summary>
        /// Toggles the simulator connection under the conch.
        /// </summary>
        private void Button_Simulator_Click(object sender, EventArgs e)
        {
            Monitor.Enter(this.conch);
            try
            {
                if (this.sim.Connected)
                {
                    this.sim.Close();
                }
                else
                {
                    this.sim.Connect();
                }
            }
            finally
            {
                Monitor.Exit(this.conch);
            }
            this.setSimulatorButtonState();
        }

        /// <summary>
        /// While a session exists, leaves it and turns auto-join off. Otherwise it hosts when the
        /// address box is empty and joins the typed address when it is not.
        /// </summary>
        private void Button_Network_Click(object sender, EventArgs e)
        {
            bool flag = false;
            Monitor.Enter(this.conch);
            try
            {
                if (this.network.localNode.CurrentState != LocalNode.State.DISCONNECTED)
                {
                    flag = true;
                    this.network.AutoJoinEnabled = false;
                }
            }
            finally
            {
                Monitor.Exit(this.conch);
            }
            if (flag)
            {
                this.leaveSession();
            }
            else if (this.Combo_Join.Text == null || this.Combo_Join.Text.Length == 0)
            {
                this.hostSession();
            }
            else
            {
                this.Join(Network.FromDisplayText(this.Combo_Join.Text));
            }
            this.setNetworkButtonStates();
        }

        /// <summary>
        /// Turns on auto-join and starts it at once; setNetworkButtonStates then disables the join
        /// controls because AutoJoinEnabled is set.
        /// </summary>
        private void Button_AutoJoin_Click(object sender, EventArgs e)
        {
            this.network.AutoJoinEnabled = true;
            this.network.AutoJoin();
            this.setNetworkButtonStates();
        }

        /// <summary>
        /// Joins the session named or addressed by joinText. In hub mode, the text goes straight to
        /// HubJoin. Otherwise the text is matched in order against hub names and bookmark names,
        /// then parsed as host or host:port with 6112 as the default port. A resolved endpoint
        /// leaves the current session, joins, and saves the text as JoinAddress.
        /// </summary>
        public void Join(string joinText)
        {            
            IPEndPoint endpoint;
            Network.Hub hub;
            Bookmarks.Bookmark bookmark;
            // The box shows the request even when the join later fails.
            this.Combo_Join.Text = Network.ToDisplayText(joinText);
            if (Settings.ReadInt32("Hub", 0) == 1)
            {
                if (joinText.Length > 0)
                {
                    this.network.HubJoin(joinText);
                }
            }
            else
            {
                endpoint = null;
                Monitor.Enter(this.conch);
                try
                {
                    // Names match with exact, case-sensitive Equals, and a hub name wins over a
                    // bookmark with the same name.
                    hub = this.network.Hubs.Find(item => item.Name.Equals(joinText));
                    if (hub != null)
                    {
                        endpoint = hub.EndPoint;
                    }
                    else
                    {
                        bookmark = this.bookmarks.List.Find(item => item.Name.Equals(joinText));
                        if (bookmark != null)
                        {
                            // Bookmark addresses go through MakeEndPoint with 6112 as the default
                            // port.
                            this.network.MakeEndPoint(bookmark.Address, 6112, out endpoint);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(this.conch);
                }
                // Fallback parse of the raw text. Example: a literal IP address followed by
                // ":7000" joins on port 7000, and a host name alone is looked up and uses 6112. A
                // port of 0, a port above 65535, or a port that is not a number is reported, and
                // nothing is joined.
                if (endpoint == null)
                {
                    string[] strArray = joinText.Split(new char[] { ':' });
                    if (strArray.Length > 0)
                    {
                        int port = 6112;
                        if ((strArray.Length > 1) && (!int.TryParse(strArray[1], out port) || (port < 1) || (port > 65535)))
                        {
                            this.logWriteError("Invalid port number: '" + strArray[1] + "'. Needs to be in the range 1-65535");
                        }
                        else
                        {
                            IPAddress address;
                            if (IPAddress.TryParse(strArray[0], out address))
                            {
                                endpoint = new IPEndPoint(address, port);
                            }
                            else
                            {
                                // A host that is not a literal IP address is resolved by
                                // network.LookupHost under the conch; a failed lookup reports the
                                // invalid-address message.
                                bool flag = false;
                                Monitor.Enter(this.conch);
                                try
                                {
                                    flag = this.network.LookupHost(strArray[0], out address);
                                }
                                finally
                                {
                                    Monitor.Exit(this.conch);
                                }
                                if (flag)
                                {
                                    endpoint = new IPEndPoint(address, port);
                                }
                                else
                                {
                                    this.logWriteError("Invalid join address. Either select a bookmark or use an address in a format described in the manual.");
                                }
                            }
                        }
                    }
                }
                if (endpoint != null)
                {
                    // The old session is left before the lock is taken for the new join.
                    this.leaveSession();
                    Monitor.Enter(this.conch);
                    try
                    {
                        this.network.Join(endpoint);
                    }
                    finally
                    {
                        Monitor.Exit(this.conch);
                    }
                    // Only text that produced an endpoint is saved, so a failed attempt keeps the
                    // previously saved address.
                    Settings.WriteString("JoinAddress", joinText);
                }
                this.setNetworkButtonStates();
            }
        }

        /// <summary>
        /// Clicking the read-only address box selects it and copies the text to the clipboard when
        /// there is any.
        /// </summary>
        private void Text_MyIP_Click(object sender, EventArgs e)
        {
            this.Text_MyIP.SelectAll();
            if ((this.Text_MyIP.Text != null) && (this.Text_MyIP.Text.Length > 0))
            {
                Clipboard.SetText(this.Text_MyIP.Text);
            }
        }

        /// <summary>
        /// Resets and rescans the model library under the conch on the UI thread; the work thread
        /// cannot start a pass until the scan finishes.
        /// </summary>
        private void Menu_File_ScanModels_Click(object sender, EventArgs e)
        {
            Monitor.Enter(this.conch);
            try
            {
                this.modellib.Reset();
                this.modellib.Scan();
            }
            finally
            {
                Monitor.Exit(this.conch);
            }
        }

        /// <summary>
        /// Model matching needs a connected simulator; otherwise only a message is shown.
        /// </summary>
        private void Menu_File_EditModelMatch_Click(object sender, EventArgs e)
        {
            if (!this.sim.Connected)
            {
                MessageBox.Show(JoinFS.Resources.Strings.SimulatorNotConnected, "JoinFS: " + JoinFS.Resources.Strings.ModelMatching);
            }
            else if (this.editAllMatchingForm != null)
            {
                // Minimizing, then showing, then restoring brings the window back at normal size
                // whether it was hidden or minimized; the View menu handlers use the same
                // sequence.
                this.editAllMatchingForm.WindowState = FormWindowState.Minimized;
                this.editAllMatchingForm.Show();
                this.editAllMatchingForm.WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Open-recording handler. It is refused while recording; otherwise it reads the chosen
        /// file into the recorder and starts playback under one hold of the conch.
        /// </summary>
        private void fromFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.recorder.Recording)
            {
                MessageBox.Show("Recorder is currently active. Choose 'Recorder|Stop' from the menu before opening a recording.", "JoinFS: " + JoinFS.Resources.Strings.Recorder);
            }
            else
            {
                OpenFileDialog dialog = new OpenFileDialog {
                    InitialDirectory = Settings.ReadString("RecordingFolder"),
                    Filter = "JoinFS files (*.jfs)|*.jfs",
                    FilterIndex = 1,
                    RestoreDirectory = true
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        Stream stream = null;
                        if ((stream = dialog.OpenFile()) != null)
                        {
                            // The using block disposes the stream once reading is done, before the
                            // folder is saved.
                            using (stream)
                            {
                                Monitor.Enter(this.conch);
                                try
                                {
                                    this.recorder.Read(new BinaryReader(stream));
                                    this.recorder.Play();
                                }
                                finally
                                {
                                    Monitor.Exit(this.conch);
                                }
                            }
                            Settings.WriteString("RecordingFolder", Path.GetDirectoryName(dialog.FileName));
                        }
                    }
                    catch (Sim.DataException exception)
                    {
                        // Only data errors are caught here; they are both shown and logged.
                        MessageBox.Show(exception.Message, "JoinFS: " + JoinFS.Resources.Strings.Recorder);
                        this.writeInfo(exception.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Save-recording handler. It is refused while recording or when the recorder holds
        /// nothing; otherwise it opens the save dialog.
        /// </summary>
        private void saveFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.recorder.Recording)
            {
                MessageBox.Show("Recorder is currently active. Choose 'Recorder|Stop' from the menu before opening a recording.", "JoinFS: " + JoinFS.Resources.Strings.Recorder);
            }
            else if (this.recorder.Empty)
            {
                MessageBox.Show(JoinFS.Resources.Strings.NothingToSave, "JoinFS: " + JoinFS.Resources.Strings.Recorder);
            }
            else
            {
                this.saveRecording();
            }
        }

        /// <summary>
        /// After the modal settings dialog closes, the low-bandwidth setting is pushed to the local
        /// node under the conch.
        /// </summary>
        private void Menu_File_Settings_Click(object sender, EventArgs e)
        {
            new SettingsForm(this).ShowDialog();
            Monitor.Enter(this.conch);
            try
            {
                this.network.localNode.LowBandwidth = Settings.ReadInt32("LowBandwidth", 0) == 1;
            }
            finally
            {
                Monitor.Exit(this.conch);
            }
        }

        /// <summary>
        /// Application.Exit raises the closing events of open forms, so the OnFormClosed shutdown
        /// steps still run.
        /// </summary>
        private void Menu_Exit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Refreshes the list before showing, because fastTimer refreshes comms only while the
        /// window is visible.
        /// </summary>
        private void Menu_View_Comms_Click(object sender, EventArgs e)
        {
            if (this.commsForm != null)
            {
                this.commsForm.RefreshList();
                this.commsForm.WindowState = FormWindowState.Minimized;
                this.commsForm.Show();
                this.commsForm.WindowState = FormWindowState.Normal;
            }
        }

        private void Menu_View_Hubs_Click(object sender, EventArgs e)
        {
            if (this.hubsForm != null)
            {
                this.hubsForm.RefreshList();
                this.hubsForm.WindowState = FormWindowState.Minimized;
                this.hubsForm.Show();
                this.hubsForm.WindowState = FormWindowState.Normal;
            }
        }

        private void Menu_View_Bookmarks_Click(object sender, EventArgs e)
        {
            if (this.bookmarksForm != null)
            {
                this.bookmarksForm.RefreshList();
                this.bookmarksForm.WindowState = FormWindowState.Minimized;
                this.bookmarksForm.Show();
                this.bookmarksForm.WindowState = FormWindowState.Normal;
            }
        }

        private void Menu_View_Aircraft_Click(object sender, EventArgs e)
        {
            if (this.aircraftForm != null)
            {
                this.aircraftForm.RefreshList();
                this.aircraftForm.WindowState = FormWindowState.Minimized;
                this.aircraftForm.Show();
                this.aircraftForm.WindowState = FormWindowState.Normal;
            }
        }

        private void Menu_View_Objects_Click(object sender, EventArgs e)
        {
            if (this.objectsForm != null)
            {
                this.objectsForm.RefreshList();
                this.objectsForm.WindowState = FormWindowState.Minimized;
                this.objectsForm.Show();
                this.objectsForm.WindowState = FormWindowState.Normal;
            }
        }

        private void Menu_View_Recorder_Click(object sender, EventArgs e)
        {
            if (this.recorderForm != null)
            {
                this.recorderForm.UpdateForm();
                this.recorderForm.WindowState = FormWindowState.Minimized;
                this.recorderForm.Show();
                this.recorderForm.WindowState = FormWindowState.Normal;
            }
        }

        private void Menu_View_Users_Click(object sender, EventArgs e)
        {
            if (this.usersForm != null)
            {
                this.usersForm.RefreshList();
                this.usersForm.WindowState = FormWindowState.Minimized;
                this.usersForm.Show();
                this.usersForm.WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// The monitor window is shown without a refresh; it is updated by its SlowUpdate on the
        /// slow timer.
        /// </summary>
        private void Menu_View_Monitor_Click(object sender, EventArgs e)
        {
            if (this.monitorForm != null)
            {
                this.monitorForm.WindowState = FormWindowState.Minimized;
                this.monitorForm.Show();
                this.monitorForm.WindowState = FormWindowState.Normal;
            }
        }

        private void Menu_Help_Manual_Click(object sender, EventArgs e)
        {
            Process.Start("http://joinfs.example/manual.html");
        }

        private void Menu_Help_Licence_Click(object sender, EventArgs e)
        {
            Process.Start("Licence.rtf");
        }

        private void Menu_Help_About_Click(object sender, EventArgs e)
        {
            new AboutForm().ShowDialog();
        }

        /// <summary>
        /// When a newer version is known, offers to open the install page and exit silently on the
        /// next timer tick; otherwise opens the donation page.
        /// </summary>
        private void Tool_Update_Click(object sender, EventArgs e)
        {
            if (this.newVersionAvailable)
            {
                DialogResult result = MessageBox.Show("Do you want to close JoinFS and download the new version?", "JoinFS: New Version Available", MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    Process.Start("http://joinfs.example/install.html");
                    this.exitMessage = "";
                }
            }
            else
            {
                Process.Start("http://joinfs.example/donate.html");
            }
        }

        private void Tool_Map_Click(object sender, EventArgs e)
        {
            Process.Start("http://livemap.example/jfs/map");
        }

        /// <summary>
        /// Activated and Deactivate both reapply AlwaysOnTop from Settings, so a change made in the
        /// settings dialog takes effect on the next focus change.
        /// </summary>
        private void MainForm_Activated(object sender, EventArgs e)
        {
            if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                base.TopMost = true;
            }
            else
            {
                base.TopMost = false;
            }
        }

        private void Lost_Focus(object sender, EventArgs e)
        {
            if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                base.TopMost = true;
            }
            else
            {
                base.TopMost = false;
            }
        }

        /// <summary>
        /// Picking an entry from the drop-down joins it at once.
        /// </summary>
        private void Combo_Join_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Join(Network.FromDisplayText(this.Combo_Join.Text));
            this.setNetworkButtonStates();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: menus, status strip, buttons and address box, each wired to its
        /// handler. Join is the form's AcceptButton, so Enter triggers it, and Deactivate is wired
        /// to Lost_Focus.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.label3 = new System.Windows.Forms.Label();
            this.Button_Create = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.Menu_File = new System.Windows.Forms.MenuItem();
            this.Menu_File_ScanModels = new System.Windows.Forms.MenuItem();
            this.Menu_File_EditModelMatch = new System.Windows.Forms.MenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.MenuItem();
            this.Menu_File_OpenRecording = new System.Windows.Forms.MenuItem();
            this.Menu_File_SaveRecording = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.Menu_File_Settings = new System.Windows.Forms.MenuItem();
            this.Menu_Exit = new System.Windows.Forms.MenuItem();
            this.Menu_View = new System.Windows.Forms.MenuItem();
            this.Menu_View_Comms = new System.Windows.Forms.MenuItem();
            this.Menu_View_Aircraft = new System.Windows.Forms.MenuItem();
            this.Menu_View_Users = new System.Windows.Forms.MenuItem();
            this.Menu_View_Hubs = new System.Windows.Forms.MenuItem();
            this.Menu_View_Bookmarks = new System.Windows.Forms.MenuItem();
            this.Menu_View_Recorder = new System.Windows.Forms.MenuItem();
            this.Menu_View_Objects = new System.Windows.Forms.MenuItem();
            this.Menu_View_Monitor = new System.Windows.Forms.MenuItem();
            this.Menu_Help = new System.Windows.Forms.MenuItem();
            this.Menu_Help_Manual = new System.Windows.Forms.MenuItem();
            this.Menu_Help_Licence = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.Menu_Help_About = new System.Windows.Forms.MenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.Tool_Version = new System.Windows.Forms.ToolStripStatusLabel();
            this.Tool_Map = new System.Windows.Forms.ToolStripStatusLabel();
            this.Tool_Users = new System.Windows.Forms.ToolStripStatusLabel();
            this.Tool_Update = new System.Windows.Forms.ToolStripStatusLabel();
            this.Text_MyIP = new System.Windows.Forms.TextBox();
            this.Combo_Join = new System.Windows.Forms.ComboBox();
            this.Button_Simulator = new System.Windows.Forms.Button();
            this.Button_Network = new System.Windows.Forms.Button();
            this.Button_Join = new System.Windows.Forms.Button();
            this.Button_AutoJoin = new System.Windows.Forms.Button();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // Button_Create
            // 
            resources.ApplyResources(this.Button_Create, "Button_Create");
            this.Button_Create.Name = "Button_Create";
            this.Button_Create.UseVisualStyleBackColor = true;
            this.Button_Create.Click += new System.EventHandler(this.Button_Create_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.Menu_File,
            this.Menu_View,
            this.Menu_Help});
            resources.ApplyResources(this.mainMenu, "JoinFS_Menu");
            // 
            // Menu_File
            // 
            this.Menu_File.Index = 0;
            this.Menu_File.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.Menu_File_ScanModels,
            this.Menu_File_EditModelMatch,
            this.toolStripMenuItem3,
            this.Menu_File_OpenRecording,
            this.Menu_File_SaveRecording,
            this.menuItem2,
            this.Menu_File_Settings,
            this.Menu_Exit});
            resources.ApplyResources(this.Menu_File, "Menu_File");
            // 
            // Menu_File_ScanModels
            // 
            this.Menu_File_ScanModels.Index = 0;
            resources.ApplyResources(this.Menu_File_ScanModels, "Menu_File_ScanModels");
            this.Menu_File_ScanModels.Click += new System.EventHandler(this.Menu_File_ScanModels_Click);
            // 
            // Menu_File_EditModelMatch
            // 
            this.Menu_File_EditModelMatch.Index = 1;
            resources.ApplyResources(this.Menu_File_EditModelMatch, "Menu_File_EditModelMatch");
            this.Menu_File_EditModelMatch.Click += new System.EventHandler(this.Menu_File_EditModelMatch_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Index = 2;
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // Menu_File_OpenRecording
            // 
            this.Menu_File_OpenRecording.Index = 3;
            resources.ApplyResources(this.Menu_File_OpenRecording, "Menu_File_OpenRecording");
            this.Menu_File_OpenRecording.Click += new System.EventHandler(this.fromFileToolStripMenuItem_Click);
            // 
            // Menu_File_SaveRecording
            // 
            this.Menu_File_SaveRecording.Index = 4;
            resources.ApplyResources(this.Menu_File_SaveRecording, "Menu_File_SaveRecording");
            this.Menu_File_SaveRecording.Click += new System.EventHandler(this.saveFileToolStripMenuItem_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 5;
            resources.ApplyResources(this.menuItem2, "menuItem2");
            // 
            // Menu_File_Settings
            // 
            this.Menu_File_Settings.Index = 6;
            resources.ApplyResources(this.Menu_File_Settings, "Menu_File_Settings");
            this.Menu_File_Settings.Click += new System.EventHandler(this.Menu_File_Settings_Click);
            // 
            // Menu_Exit
            // 
            this.Menu_Exit.Index = 7;
            resources.ApplyResources(this.Menu_Exit, "Menu_Exit");
            this.Menu_Exit.Click += new System.EventHandler(this.Menu_Exit_Click);
            // 
            // Menu_View
            // 
            this.Menu_View.Index = 1;
            this.Menu_View.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.Menu_View_Comms,
            this.Menu_View_Aircraft,
            this.Menu_View_Users,
            this.Menu_View_Hubs,
            this.Menu_View_Bookmarks,
            this.Menu_View_Recorder,
            this.Menu_View_Objects,
            this.Menu_View_Monitor});
            resources.ApplyResources(this.Menu_View, "Menu_View");
            // 
            // Menu_View_Comms
            // 
            this.Menu_View_Comms.Index = 0;
            resources.ApplyResources(this.Menu_View_Comms, "Menu_View_Comms");
            this.Menu_View_Comms.Click += new System.EventHandler(this.Menu_View_Comms_Click);
            // 
            // Menu_View_Aircraft
            // 
            this.Menu_View_Aircraft.Index = 1;
            resources.ApplyResources(this.Menu_View_Aircraft, "Menu_View_Aircraft");
            this.Menu_View_Aircraft.Click += new System.EventHandler(this.Menu_View_Aircraft_Click);
            // 
            // Menu_View_Users
            // 
            this.Menu_View_Users.Index = 2;
            resources.ApplyResources(this.Menu_View_Users, "Menu_View_Users");
            this.Menu_View_Users.Click += new System.EventHandler(this.Menu_View_Users_Click);
            // 
            // Menu_View_Hubs
            // 
            this.Menu_View_Hubs.Index = 3;
            resources.ApplyResources(this.Menu_View_Hubs, "Menu_View_Hubs");
            this.Menu_View_Hubs.Click += new System.EventHandler(this.Menu_View_Hubs_Click);
            // 
            // Menu_View_Bookmarks
            // 
            this.Menu_View_Bookmarks.Index = 4;
            resources.ApplyResources(this.Menu_View_Bookmarks, "Menu_View_Bookmarks");
            this.Menu_View_Bookmarks.Click += new System.EventHandler(this.Menu_View_Bookmarks_Click);
            // 
            // Menu_View_Recorder
            // 
            this.Menu_View_Recorder.Index = 5;
            resources.ApplyResources(this.Menu_View_Recorder, "Menu_View_Recorder");
            this.Menu_View_Recorder.Click += new System.EventHandler(this.Menu_View_Recorder_Click);
            // 
            // Menu_View_Objects
            // 
            this.Menu_View_Objects.Index = 6;
            resources.ApplyResources(this.Menu_View_Objects, "Menu_View_Objects");
            this.Menu_View_Objects.Click += new System.EventHandler(this.Menu_View_Objects_Click);
            // 
            // Menu_View_Monitor
            // 
            this.Menu_View_Monitor.Index = 7;
            resources.ApplyResources(this.Menu_View_Monitor, "Menu_View_Monitor");
            this.Menu_View_Monitor.Click += new System.EventHandler(this.Menu_View_Monitor_Click);
            // 
            // Menu_Help
            // 
            this.Menu_Help.Index = 2;
            this.Menu_Help.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.Menu_Help_Manual,
            this.Menu_Help_Licence,
            this.menuItem1,
            this.Menu_Help_About});
            resources.ApplyResources(this.Menu_Help, "Menu_Help");
            // 
            // Menu_Help_Manual
            // 
            this.Menu_Help_Manual.Index = 0;
            resources.ApplyResources(this.Menu_Help_Manual, "Menu_Help_Manual");
            this.Menu_Help_Manual.Click += new System.EventHandler(this.Menu_Help_Manual_Click);
            // 
            // Menu_Help_Licence
            // 
            this.Menu_Help_Licence.Index = 1;
            resources.ApplyResources(this.Menu_Help_Licence, "Menu_Help_Licence");
            this.Menu_Help_Licence.Click += new System.EventHandler(this.Menu_Help_Licence_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 2;
            resources.ApplyResources(this.menuItem1, "toolStripMenuItem2");
            // 
            // Menu_Help_About
            // 
            this.Menu_Help_About.Index = 3;
            resources.ApplyResources(this.Menu_Help_About, "Menu_Help_About");
            this.Menu_Help_About.Click += new System.EventHandler(this.Menu_Help_About_Click);
            // 
            // statusStrip1
            // 
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Tool_Version,
            this.Tool_Map,
            this.Tool_Users,
            this.Tool_Update});
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.SizingGrip = false;
            // 
            // Tool_Version
            // 
            resources.ApplyResources(this.Tool_Version, "Tool_Version");
            this.Tool_Version.ActiveLinkColor = global::System.Drawing.Color.Blue;
            this.Tool_Version.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.Tool_Version.ForeColor = global::System.Drawing.Color.Gray;
            this.Tool_Version.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.Tool_Version.LinkColor = global::System.Drawing.Color.DodgerBlue;
            this.Tool_Version.Name = "Tool_Version";
            // 
            // Tool_Map
            // 
            resources.ApplyResources(this.Tool_Map, "Tool_Map");
            this.Tool_Map.ActiveLinkColor = global::System.Drawing.Color.Blue;
            this.Tool_Map.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.Tool_Map.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.Tool_Map.ForeColor = global::System.Drawing.Color.DodgerBlue;
            this.Tool_Map.IsLink = true;
            this.Tool_Map.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.Tool_Map.LinkColor = global::System.Drawing.Color.DodgerBlue;
            this.Tool_Map.Name = "Tool_Map";
            this.Tool_Map.Click += new System.EventHandler(this.Tool_Map_Click);
            // 
            // Tool_Users
            // 
            resources.ApplyResources(this.Tool_Users, "Tool_Users");
            this.Tool_Users.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.Tool_Users.ForeColor = global::System.Drawing.Color.Gray;
            this.Tool_Users.Name = "Tool_Users";
            // 
            // Tool_Update
            // 
            resources.ApplyResources(this.Tool_Update, "Tool_Update");
            this.Tool_Update.ActiveLinkColor = global::System.Drawing.Color.Blue;
            this.Tool_Update.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.Tool_Update.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.Tool_Update.ForeColor = global::System.Drawing.Color.DodgerBlue;
            this.Tool_Update.IsLink = true;
            this.Tool_Update.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.Tool_Update.LinkColor = global::System.Drawing.Color.DodgerBlue;
            this.Tool_Update.Name = "Tool_Update";
            this.Tool_Update.Click += new System.EventHandler(this.Tool_Update_Click);
            // 
            // Text_MyIP
            // 
            resources.ApplyResources(this.Text_MyIP, "Text_MyIP");
            this.Text_MyIP.Name = "Text_MyIP";
            this.Text_MyIP.ReadOnly = true;
            this.Text_MyIP.Click += new System.EventHandler(this.Text_MyIP_Click);
            // 
            // Combo_Join
            // 
            resources.ApplyResources(this.Combo_Join, "Combo_Join");
            this.Combo_Join.DropDownWidth = 200;
            this.Combo_Join.FormattingEnabled = true;
            this.Combo_Join.Name = "Combo_Join";
            this.Combo_Join.SelectedIndexChanged += new System.EventHandler(this.Combo_Join_SelectedIndexChanged);
            // 
            // Button_Simulator
            // 
            resources.ApplyResources(this.Button_Simulator, "Button_Simulator");
            this.Button_Simulator.BackColor = global::System.Drawing.SystemColors.Control;
            this.Button_Simulator.ForeColor = global::System.Drawing.SystemColors.ControlText;
            this.Button_Simulator.Name = "Button_Simulator";
            this.Button_Simulator.UseVisualStyleBackColor = false;
            this.Button_Simulator.Click += new System.EventHandler(this.Button_Simulator_Click);
            // 
            // Button_Network
            // 
            resources.ApplyResources(this.Button_Network, "Button_Network");
            this.Button_Network.BackColor = global::System.Drawing.SystemColors.Control;
            this.Button_Network.ForeColor = global::System.Drawing.SystemColors.ControlText;
            this.Button_Network.Name = "Button_Network";
            this.Button_Network.UseVisualStyleBackColor = false;
            this.Button_Network.Click += new System.EventHandler(this.Button_Network_Click);
            // 
            // Button_Join
            // 
            resources.ApplyResources(this.Button_Join, "Button_Join");
            this.Button_Join.Name = "Button_Join";
            this.Button_Join.UseVisualStyleBackColor = true;
            this.Button_Join.Click += new System.EventHandler(this.Button_Join_Click);
            // 
            // Button_AutoJoin
            // 
            resources.ApplyResources(this.Button_AutoJoin, "Button_AutoJoin");
            this.Button_AutoJoin.Name = "Button_AutoJoin";
            this.Button_AutoJoin.UseVisualStyleBackColor = true;
            this.Button_AutoJoin.Click += new System.EventHandler(this.Button_AutoJoin_Click);
            // 
            // MainForm
            // 
            this.AcceptButton = this.Button_Join;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Button_AutoJoin);
            this.Controls.Add(this.Button_Join);
            this.Controls.Add(this.Button_Network);
            this.Controls.Add(this.Button_Simulator);
            this.Controls.Add(this.Combo_Join);
            this.Controls.Add(this.Text_MyIP);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.Button_Create);
            this.Controls.Add(this.label3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Menu = mainMenu;
            this.Name = "MainForm";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Deactivate += new System.EventHandler(this.Lost_Focus);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label label3;
        private Label label4;

        /// <summary>
        /// One record of the embedded plane cache, filled by loadPlanesCacheFile in field order:
        /// two floats, then a short.
        /// </summary>
        public struct PlaneSizeInfo
        {
            public float wingSpan;
            public float length;
            public short mtow;
        }
    }
}
