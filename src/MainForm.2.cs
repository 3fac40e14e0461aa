/*
 * Runs the main window of a multiplayer simulator link. It builds every subsystem in a fixed
 * startup order, reads command-line switches, and drives the simulator connection, the network
 * session, recordings and the panel windows. A background thread polls each subsystem every few
 * milliseconds while holding the form's own lock, and UI-thread paths that touch shared subsystem
 * state take the same lock. Two WinForms timers do the rest: the one-second tick retries the
 * simulator connection, acts on the version check and on exitMessage, and refreshes the window,
 * while the five-second tick refreshes the panels. The notifyIcon field doubles as the tray flag,
 * and panel visibility is saved to Settings when panels close and restored when they are rebuilt.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using JoinFS.Resources;

namespace JoinFS
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Per-airport display values that LoadAirportData reads from the embedded airport resource
        /// and stores in airportVisibility under the airport's name; the three fields are read from
        /// each record in the order they are declared here.
        /// </summary>
        public struct AirportVisibilityType
        {
            public float TextSize;
            public float NodeSize;
            public short Visibility;
        };
        /// <summary>
        /// DefWndProc treats this window message id as the cue to call ReceiveMessage on the
        /// current SimConnect object; any other id falls through to the base handler.
        /// </summary>
        public const int WM_USER_SIMCONNECT = 1026;
        private const int SWITCHTOSEL_INTERVAL = 100;
        /// <summary>
        /// Number of connection attempts the one-second tick makes after Connect resets
        /// connectTries; Disconnect sets connectTries straight to this value, which stops further
        /// attempts and makes FSXNotConnected false.
        /// </summary>
        private const int MAX_CONNECT_TRIES_UDP = 3;
        /// <summary>
        /// Period of the panel refresh timer, and also the longest wait in milliseconds for the
        /// receive thread to finish on shutdown.
        /// </summary>
        private const int FIVE_SECONDS = 5000;
        private const int ONE_SECOND = 1000;
        /// <summary>
        /// Maximum length passed to Settings.ReadString when reading the join address and the
        /// displayed own address.
        /// </summary>
        public const int MAX_ADDRESS_LENGTH = 40;
        public const int MAX_NAME_LENGTH = 80;
        /// <summary>
        /// Set once the version check finds a version different from productVersion;
        /// tool_update_Click then opens the install page instead of the general page.
        /// </summary>
        private bool bUpdateReady = false;
        /// <summary>
        /// Key1 and Key2 are read from Settings at startup, and keyCheck is computed from them by
        /// NativeLib.ESI.
        /// </summary>
        public uint key1, key2, keyCheck;
        public NativeLib nativeLib;
        public JFS jfs;
        public Network network;
        public ModelMatching modelMatching;
        public Recorder recorder;
        public HubList hubList;
        public Log log;
        public Output output;
        public Voice voice;
        public AircraftSystems aircraftSystems;
        /// <summary>
        /// Set when recording starts from the -record switch; StopAnyRecording asks to save only
        /// while it is set, and SaveRecording clears it after a write.
        /// </summary>
        public bool recording;
        /// <summary>
        /// Null means keep running. Once it is set, the next one-second tick shuts the program down
        /// and shows the text first unless it is empty, so an empty string means exit without a
        /// message.
        /// </summary>
        public string exitMessage;
        /// <summary>
        /// Non-null exactly while the window is minimized to the notification area; NotInTray,
        /// Restore, MimimizeToTray and MainForm_VisibleChanged all test it.
        /// </summary>
        private NotifyIcon notifyIcon = null;

        /// <summary>
        /// The Win32 system-command message and its minimize command, used by DefWndProc to catch
        /// the minimize button when tray minimizing is turned on.
        /// </summary>
        const int WM_SYSCOMMAND = 0x0112;
        const int SC_MINIMIZE = 0xF020;
        private const float MIN_INCH_RATE = 10.0f;
        private const float SECONDS_PER_HOUR = 3600.0f;

        /// <summary>
        /// Clock time, in seconds from notificationTimerClock, after which the next connection
        /// attempt may be made; zero lets the next tick try at once.
        /// </summary>
        private double connectEndTicks;
        /// <summary>
        /// Attempts made since the last Connect. The field starts at zero, so the program also
        /// tries to reach the simulator on its own right after startup.
        /// </summary>
        private int connectTries;
        /// <summary>
        /// Result of the version download: null while the download is pending or after it has been
        /// handled, an empty string when the check gave nothing usable, otherwise the downloaded
        /// text to compare against productVersion.
        /// </summary>
        private string versionAvailable;
        /// <summary>
        /// Started in the constructor and never reset, so notificationTimerClock counts seconds
        /// since the form was built.
        /// </summary>
        private Stopwatch notificationTimer;

        public bool NotInTray
        {
            get
            {
                return (notifyIcon == null);
            }
        }

        /// <summary>
        /// Handler for the tray menu's Exit item. The icon is hidden and dropped first so it does
        /// not stay in the notification area, and NotInTray reads true during the shutdown that
        /// follows.
        /// </summary>
        void toolStripMenuItemExit_Click(object sender, EventArgs e)
        {
            if (notifyIcon != null)
            {
                notifyIcon.Visible = false;
                notifyIcon = null;
            }
            Application.Exit();
        }

        void openClick(object sender, EventArgs e)
        {
            Restore();
        }

        /// <summary>
        /// Moves the program to the notification area. CloseForms saves which panels were visible
        /// and closes them, the window leaves the taskbar, and a tray icon with Open and Exit items
        /// is created; calling it again while already in the tray does nothing.
        /// </summary>
        void MimimizeToTray()
        {
            if (notifyIcon == null)
            {
                CloseForms();
                this.Hide();
                ShowInTaskbar = false;
                ContextMenu contextMenu = new ContextMenu();
                contextMenu.MenuItems.Add("Open", openClick);
                contextMenu.MenuItems.Add("Exit", toolStripMenuItemExit_Click);
                notifyIcon = new NotifyIcon();
                notifyIcon.Text = "JoinFS";
                notifyIcon.Icon = Icon;
                notifyIcon.ContextMenu = contextMenu;
                notifyIcon.Visible = true;
                notifyIcon.MouseDoubleClick += new MouseEventHandler(notifyIcon_MouseDoubleClick);
            }
        }

        void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Restore();
        }

        /// <summary>
        /// Reverses MimimizeToTray. The tray flag is cleared before OpenForms and Show, because
        /// MainForm_VisibleChanged would otherwise hide the window again as soon as it became
        /// visible.
        /// </summary>
        void Restore()
        {
            if (notifyIcon != null)
            {
                notifyIcon.Visible = false;
                notifyIcon = null;
                OpenForms();
                Show();
                ShowInTaskbar = true;
            }
        }

        /// <summary>
        /// Runs on every visibility change. While in the tray it forces the window back to hidden,
        /// which undoes anything that shows the form; otherwise it refreshes the controls that the
        /// Update methods skip while the window is hidden.
        /// </summary>
        protected void MainForm_VisibleChanged(object sender, EventArgs e)
        {
            if (notifyIcon != null)
            {
                Hide();
                ShowInTaskbar = false;
            }
            else
            {
                UpdateInfo();
                UpdateSimulatorButton();
                UpdateJoinText();
            }
        }

        /// <summary>
        /// Builds a fresh instance of each panel and shows or hides it by the flag CloseForms last
        /// saved; with no saved flag only the hubs panel starts visible. It is called at startup
        /// when not starting in the tray, and by Restore, and each call replaces the panel
        /// references held at that moment.
        /// </summary>
        private void OpenForms()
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
            editAllMatchingForm = new EditAllMatchingForm(this);
            if (Settings.ReadInt32("EditAllMatchingFormOpen", 0) == 1)
            {
                editAllMatchingForm.Show();
            }
            else
            {
                editAllMatchingForm.Hide();
            }
        }

        /// <summary>
        /// Saves each panel's visibility under its own key, then closes the panel and clears the
        /// reference. The null checks let it run when panels were never opened, and the panel
        /// timers and menu handlers test the same references, so they skip closed panels.
        /// </summary>
        private void CloseForms()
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
            if (editAllMatchingForm != null)
            {
                Settings.WriteInt32("EditAllMatchingFormOpen", editAllMatchingForm.Visible ? 1 : 0);
                editAllMatchingForm.Close();
                editAllMatchingForm = null;
            }
        }

        /// <summary>
        /// True while no SimConnect object exists and retries remain; UpdateSimulatorButton shows
        /// orange in that state. After Connect it stays true until a link is made or three attempts
        /// have been made; after Disconnect it is false at once.
        /// </summary>
        public bool FSXNotConnected
        {
            get
            {
                return jfs.simconnect == null && connectTries < MAX_CONNECT_TRIES_UDP;
            }
        }

        public void Connect()
        {
            // When the user clicks the CONNECT button, we want to try a few times until it connects
            // Reset the count of retries.
            connectTries = 0;
            // Zero is below any notificationTimerClock value, so the next one-second tick makes
            // the first attempt without waiting.
            connectEndTicks = 0.0;
        }

        public void Disconnect()
        {
            // The receive thread uses jfs under this same lock, so the SimConnect object is never
            // cleared in the middle of one of its passes.
            lock (this)
            {
                jfs.simconnect = null;
            }
            // Using up the retries stops the one-second tick from reconnecting on its own until
            // Connect is called again.
            connectTries = MAX_CONNECT_TRIES_UDP;
            connectEndTicks = 0.0;
            Log("Disconnected from simulator");
        }

        /// <summary>
        /// Always logs the text, though Log drops it while output is still null early in startup. A
        /// dialog is shown only when not in the tray, so no modal box appears for a hidden window.
        /// </summary>
        public void AlertMessage(string msg, string title)
        {
            Log(msg);
            if (NotInTray)
            {
                MessageBox.Show(msg, title);
            }
        }

        /// <summary>
        /// Completion handler for the version download, used for both the first request and the
        /// single retry. A cancelled or failed request, an empty reply, or a reply starting with
        /// '&lt;' (a markup page rather than a bare version string) is retried once; a second
        /// failure stores an empty string, so the one-second tick treats the check as finished with
        /// nothing to report.
        /// </summary>
        private void versionWebClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null || 
                e.Result == null || e.Result.Length == 0 || e.Result[0] == '<')
            {
                if (!downloadRetried)
                {
                    versionWebClient.DownloadStringAsync(new Uri("http://dranevo.uk/joinfs/FSUIPC.txt"));
                    downloadRetried = true;
                    return;
                }
                versionAvailable = "";
                return;
            }
            versionAvailable = e.Result;
        }

        /// <summary>
        /// Both are WinForms timers, so their ticks run on the UI thread and may touch controls
        /// directly.
        /// </summary>
        System.Windows.Forms.Timer fiveSecondTimer = new System.Windows.Forms.Timer();
        System.Windows.Forms.Timer oneSecondTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Keeps this default unless the assembly version has exactly four parts, in which case the
        /// constructor keeps the first three.
        /// </summary>
        public string productVersion = "0.0.0";
        /// <summary>
        /// Per-user data folder under LocalApplicationData; it stays at the current directory if
        /// the combined path cannot be built.
        /// </summary>
        public string progDataDir = ".";
        /// <summary>
        /// Read from the LastPosition setting at startup; a value that cannot be parsed is replaced
        /// by a new Guid that is written back, so later starts reuse it.
        /// </summary>
        public Guid guid = Guid.Empty;
        public DateTime runStartDate = DateTime.Now;

        private System.Net.WebClient versionWebClient = new System.Net.WebClient();
        /// <summary>
        /// Filled by LoadAirportData with one entry per distinct airport name.
        /// </summary>
        public Dictionary<string, AirportVisibilityType> airportVisibility = new Dictionary<string, AirportVisibilityType>();
        public HubsForm hubsForm;
        public BookmarksForm bookmarksForm;
        public AircraftForm aircraftForm;
        public ObjectsForm objectsForm;
        public UsersForm usersForm;
        public RecorderForm recorderForm;
        public MonitorForm monitorForm;
        public EditAllMatchingForm editAllMatchingForm;

        /// <summary>
        /// Builds the program in a fixed order: controls, storage folder, native library, stored
        /// identifiers, the simulator link, then the remaining subsystems, each given this form. An
        /// exception not caught locally ends the try block early, but the code after it still runs.
        /// </summary>
        public MainForm()
        {
            try
            {
                bool PlayFile = false;
                bool create = false;
                bool join = false;
                bool record = false;

                // The controls must exist before the code below writes to textBox1 or
                // tool_version.
                InitializeComponent();
                notificationTimer = Stopwatch.StartNew();
                connectEndTicks = 0.0;
                try
                {
                    progDataDir = System.IO.Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "JoinFS");
                    if (!System.IO.Directory.Exists(progDataDir))
                    {
                        System.IO.Directory.CreateDirectory(progDataDir);
                    }
                }
                catch (Exception ex)
                {
                    // A storage failure is only reported, and startup goes on with whatever
                    // progDataDir now holds.
                    AlertMessage(ex.Message, "JoinFS: Storage");
                }
                try
                {
                    // A failure here is treated as fatal: the message is shown and the process
                    // exits with code 1.
                    nativeLib = new NativeLib();
                    NativeLib.NA(0);
                }
                catch (Exception ex)
                {
                    AlertMessage(ex.Message, "JoinFS: Startup");
                    Environment.Exit(1);
                }
                try
                {
                    // new Guid throws when the stored text is not in a Guid format, which sends
                    // control to the catch that makes and stores a fresh one.
                    guid = new Guid(Settings.ReadString("LastPosition"));
                }
                catch
                {
                    guid = Guid.NewGuid();
                    Settings.WriteString("LastPosition", guid.ToString());
                }
                // The stored values are signed, so the casts reinterpret the bits; for example, -1
                // becomes 4294967295.
                key1 = (uint)Settings.ReadInt32("Key1");
                key2 = (uint)Settings.ReadInt32("Key2");
                keyCheck = NativeLib.ESI(key1, key2);

                try
                {
                    // A missing file while building JFS is treated as fatal: the alert is shown
                    // and the process exits with code 1.
                    jfs = new JFS(this);
                }
                catch (System.IO.FileNotFoundException ex)
                {
                    AlertMessage(ex.Message + "\nYou must install SimConnect 10.0.61259.0 before launching JoinFS", "JoinFS: Startup");
                    Environment.Exit(1);
                }
                // Each of these constructors runs while the fields assigned after it are still
                // null.
                network = new Network(this);
                modelMatching = new ModelMatching(this);
                recorder = new Recorder(this);
                hubList = new HubList(this);
                // The hub list is loaded before the switches are read and before UpdateJoinText
                // fills the drop-down from it.
                hubList.Load();
                log = new Log(this);
                output = new Output(this);
                voice = new Voice(this);
                aircraftSystems = new AircraftSystems(this);
                // Starts from the saved join address; a -join switch below overrides it.
                textBox1.Text = Settings.ReadString("JoinAddress", MAX_ADDRESS_LENGTH);

                // Index 0 holds the program path, so parsing starts at 1. Only words beginning
                // with '-' count as switches, and unknown switches and stray words are skipped. A
                // switch that takes a value advances i, stops if the value is missing, and
                // otherwise uses up the next word whatever it contains.
                string[] args = Environment.GetCommandLineArgs();
                for (int i = 1; i < args.Length; ++i)
                {
                    if (args[i].Length > 0 && args[i][0] == '-')
                    {
                        switch (args[i])
                        {
                            // Hides the window at once; OpenForms is then skipped later because
                            // NotInTray reads false.
                            case "-tray":
                                MimimizeToTray();
                                break;
                            // Reads the named recording now under the lock and leaves playback to
                            // the end of startup; a file or playback error is reported and
                            // PlayFile stays false.
                            case "-play":
                                i++;
                                if (i >= args.Length)
                                    break;
                                try
                                {
                                    StreamReader strm = new StreamReader(args[i]);
                                    if (strm != null)
                                    {
                                        BinaryReader reader = new BinaryReader(strm.BaseStream);
                                        if (reader != null)
                                        {
                                            lock (this)
                                            {
                                                recorder.Read(reader);
                                            }
                                            PlayFile = true;
                                        }
                                    }
                                }
                                catch (JFS.PlayBackException err)
                                {
                                    AlertMessage(err.Message, "JoinFS: " + JoinFSStrings.FileError);
                                }
                                catch (Exception err) when (err is IOException || err is UnauthorizedAccessException)
                                {
                                    AlertMessage(err.Message, "JoinFS: " + JoinFSStrings.FileError);
                                }
                                break;
                            case "-record":
                                record = true;
                                break;
                            // Sets the flag only when the program is not already a hub, because a
                            // stored Hub value of 1 makes the later check create the network
                            // anyway.
                            case "-create":
                                if (Settings.ReadInt32("Hub", 0) == 0)
                                {
                                    create = true;
                                }
                                break;
                            case "-join":
                                i++;
                                if (i >= args.Length)
                                    break;
                                textBox1.Text = args[i];
                                join = true;
                                break;
                            // Also sets join, so the later join step goes through network.AutoJoin
                            // rather than the typed address.
                            case "-autojoin":
                                network.autoJoin = true;
                                join = true;
                                break;
                            // A missing or non-numeric port is ignored. A valid one is stored,
                            // marked as enabled, and the UDP client is opened on that port
                            // straight away.
                            case "-port":
                                i++;
                                {
                                    int port;
                                    if (i >= args.Length || !int.TryParse(args[i], out port))
                                        break;
                                    Settings.WriteInt32("LocalPort", port);
                                    Settings.WriteInt32("LocalPortEnabled", 1);
                                    network.udpClient.Open(port);
                                }
                                break;
                            // Stored in Settings rather than in a local flag, so the Create check
                            // after parsing sees it wherever the switch appears.
                            case "-hub":
                                Settings.WriteInt32("Hub", 1);
                                break;
                            case "-hubaddress":
                                i++;
                                if (i >= args.Length)
                                    break;
                                Settings.WriteString("HubAddress", args[i]);
                                break;
                            case "-hubname":
                                i++;
                                if (i >= args.Length)
                                    break;
                                Settings.WriteString("HubName", args[i]);
                                break;
                            case "-hubabout":
                                i++;
                                if (i >= args.Length)
                                    break;
                                Settings.WriteString("HubAbout", args[i]);
                                break;
                            case "-hubvoip":
                                i++;
                                if (i >= args.Length)
                                    break;
                                Settings.WriteString("HubVoIP", args[i]);
                                break;
                            case "-hubevent":
                                i++;
                                if (i >= args.Length)
                                    break;
                                Settings.WriteString("HubEvent", args[i]);
                                break;
                            case "-nickname":
                                i++;
                                if (i >= args.Length)
                                    break;
                                Settings.WriteString("Nickname", args[i]);
                                break;
                            case "-activitycircle":
                                i++;
                                {
                                    int circle;
                                    if (i >= args.Length || !int.TryParse(args[i], out circle))
                                        break;
                                    Settings.WriteInt32("ActivityCircle", circle);
                                }
                                break;
                            case "-follow":
                                i++;
                                {
                                    int follow;
                                    if (i >= args.Length || !int.TryParse(args[i], out follow))
                                        break;
                                    Settings.WriteInt32("FollowDistance", follow);
                                }
                                break;
                            case "-atc":
                                Settings.WriteInt32("Atc", 1);
                                break;
                            case "-airport":
                                i++;
                                if (i >= args.Length)
                                    break;
                                Settings.WriteString("AtcAirport", args[i]);
                                break;
                            case "-autobroadcast":
                                Settings.WriteInt32("AutoBroadcast", 1);
                                break;
                            case "-lowbandwidth":
                                Settings.WriteInt32("LowBandwidth", 1);
                                break;
                            default:
                                break;
                        }
                    }
                }
                string[] vSplit = Application.ProductVersion.Split('.');
                if (vSplit.Length == 4)
                {
                    productVersion = vSplit[0] + '.' + vSplit[1] + '.' + vSplit[2];
                }

                tool_version.Text = "Version " + productVersion;

                try
                {
                    // The handler is attached before the request starts, so the completion is not
                    // missed. If starting the request throws, the error is logged and
                    // versionAvailable stays null, so no update prompt appears.
                    versionWebClient.DownloadStringCompleted += versionWebClient_DownloadStringCompleted;
                    versionWebClient.DownloadStringAsync(new Uri("http://dranevo.uk/joinfs/FSUIPC.txt"));
                }
                catch (Exception e)
                {
                    Log(e.Message);
                }
                LoadAirportData();
                log.Load();
                // Panels are built here only when not starting in the tray; otherwise Restore
                // builds them later.
                if (NotInTray)
                {
                    OpenForms();
                }
                // Hub mode, from the -hub switch or an earlier setting, makes this instance create
                // the network right away.
                if (create || Settings.ReadInt32("Hub", 0) == 1)
                {
                    Create();
                }
                // A stored AutoJoin setting turns on automatic joining in the same way as the
                // -autojoin switch.
                if (Settings.ReadInt32("AutoJoin", 0) == 1)
                {
                    network.autoJoin = true;
                    join = true;
                }
                // When this instance is a hub, Join only updates the local address instead of
                // joining another hub.
                if (join)
                {
                    if (network.autoJoin)
                    {
                        network.AutoJoin();
                    }
                    else
                    {
                        Join(textBox1.Text);
                    }
                }
                // Playback and recording start last, after the network state is settled.
                if (PlayFile)
                {
                    recorder.Play();
                }
                if (record)
                {
                    recorder.Start(false);
                    recording = true;
                }
                UpdateInfo();
                UpdateSimulatorButton();
                UpdateJoinText();
                // The timers start only after everything above, so when construction succeeded
                // their handlers find the subsystems in place.
                fiveSecondTimer.Tick += new EventHandler(fiveSecondTimer_Tick);
                fiveSecondTimer.Interval = FIVE_SECONDS;
                fiveSecondTimer.Start();
                oneSecondTimer.Tick += new EventHandler(oneSecondTimer_Tick);
                oneSecondTimer.Interval = ONE_SECOND;
                oneSecondTimer.Start();
            }
            catch (Exception ex)
            {
                // Any uncaught startup error is reported and the constructor continues below, so
                // the form can still appear with some subsystems unbuilt.
                AlertMessage(ex.Message, "JoinFS: Startup");
            }

            // jfs.ReceiveForever is called once here on the constructing thread, before the
            // background thread takes over the repeated calls.
            if (jfs != null)
            {
                jfs.ReceiveForever();
            }

            // the receive thread needs all that startup makes, the aircraft systems last of it
            if (aircraftSystems != null)
            {
                recieveThread = new Thread(new ThreadStart(ReceiveForever));
                recieveThread.Start();
            }
            Log("Started");
        }

        /// <summary>
        /// Sorts a SimConnect COM failure by its code. The first code is logged as still looking
        /// for the simulator and keeps the link. The second clears the link and refreshes the
        /// button. Any other code is logged and clears the link without a button refresh, leaving
        /// the next one-second tick to update it.
        /// </summary>
        public void HandleCOMException(COMException e)
        {
            // ErrorCode is a signed value; casting it to uint lets the cases be written as the
            // usual unsigned hexadecimal codes.
            uint iRet = (uint)e.ErrorCode;
            switch (iRet)
            {
                case 0x80004005:
                    {
                        Log("Looking for simulator...");
                        UpdateSimulatorButton();
                        break;
                    }
                case 0xC00000B0:
                    {
                        Log("Lost connection to simulator");

                        lock (this)
                        {
                            jfs.simconnect = null;
                        }
                        UpdateSimulatorButton();
                        break;
                    }
                default:
                    {
                        Log(e.Message);

                        lock (this)
                        {
                            jfs.simconnect = null;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Background thread that runs ReceiveForever; stopRecieving is its only stop signal, set
        /// by the shutdown paths before they wait on the thread.
        /// </summary>
        Thread recieveThread = null;
        bool stopRecieving = false;

        /// <summary>
        /// Runs until stopRecieving is set, giving each subsystem one receive pass per loop while
        /// holding the form lock, so it never works on them at the same moment as UI code that
        /// takes the same lock. Each loop aims at about five milliseconds: a pass that took 2 ms is
        /// followed by a 3 ms sleep, and a pass of 5 ms or more gets no sleep.
        /// </summary>
        void ReceiveForever()
        {
            Stopwatch receiveStopwatch = Stopwatch.StartNew();
            while (!stopRecieving)
            {
                long start = receiveStopwatch.ElapsedMilliseconds;
                lock (this)
                {
                    jfs.ReceiveForever();
                    network.ReceiveForever();
                    recorder.ReceiveForever();
                    voice.ReceiveForever();
                    aircraftSystems.ReceiveForever();
                }
                long end = receiveStopwatch.ElapsedMilliseconds - start;
                long remaining = 5 - end;
                if (remaining > 0)
                {
                    Thread.Sleep((int)remaining);
                }
            }
        }

        /// <summary>
        /// Re-entry guard for oneSecondTimer_Tick. MessageBox.Show runs a message loop, so the
        /// timer can tick again while the update question is open, and the guard makes those nested
        /// ticks return at once.
        /// </summary>
        private bool downloadingPage = false;
        /// <summary>
        /// Limits the version download to one retry.
        /// </summary>
        private bool downloadRetried = false;

        /// <summary>
        /// Refreshes each existing panel every five seconds. The recorder panel is refreshed by the
        /// one-second tick instead, and the matching editor is not refreshed here.
        /// </summary>
        private void fiveSecondTimer_Tick(object sender, EventArgs e)
        {
            if (hubsForm != null)
            {
                hubsForm.TimerTick();
            }
            if (bookmarksForm != null)
            {
                bookmarksForm.TimerTick();
            }
            if (aircraftForm != null)
            {
                aircraftForm.TimerTick();
            }
            if (objectsForm != null)
            {
                objectsForm.TimerTick();
            }
            if (usersForm != null)
            {
                usersForm.TimerTick();
            }
            if (monitorForm != null)
            {
                monitorForm.TimerTick();
            }
        }

        /// <summary>
        /// Once-a-second housekeeping on the UI thread, in this order: handle the finished version
        /// check, shut down if exitMessage is set, make the next simulator connection attempt if
        /// one is due, refresh the recorder panel, and refresh the main window when it is visible.
        /// </summary>
        private void oneSecondTimer_Tick(object sender, EventArgs e)
        {
            DialogResult result;

            if (downloadingPage)
            {
                return;
            }
            downloadingPage = true;
            // Runs only once: versionAvailable is nulled and the web client disposed at the end,
            // so later ticks skip this block.
            if (versionAvailable != null)
            {
                if (versionAvailable.Length > 0 && !versionAvailable.Equals(productVersion))
                {
                    // AskVersion holds the last version the user was asked about, so each new
                    // version is offered once and never while in the tray; the status bar link is
                    // set in either case.
                    if (NotInTray && !Settings.ReadString("AskVersion").Equals(versionAvailable))
                    {
                        result = MessageBox.Show("There is a new version available. Would you like to install it?", "JoinFS: New Version", MessageBoxButtons.YesNo);
                        if (result == DialogResult.Yes)
                        {
                            Process.Start("http://flightsim.example/joinfs/install.html");
                            // An empty exitMessage makes the shutdown block below run in this same
                            // tick without showing a message.
                            exitMessage = "";
                        }
                        Settings.WriteString("AskVersion", versionAvailable);
                    }
                    bUpdateReady = true;
                    tool_map.Text = "";
                    tool_updateAvailable.Text = "Click here to update";
                }
                versionAvailable = null;
                versionWebClient.Dispose();
                versionWebClient = null;
            }
            // Shutdown steps in order: leave the network, save and close the panels, stop the
            // receive thread with up to five seconds' wait, drop the simulator link, then show the
            // message and exit.
            if (exitMessage != null)
            {
                // We need to terminate now
                QuitNetwork();
                CloseForms();
                stopRecieving = true;
                recieveThread.Join(FIVE_SECONDS);
                // The link is cleared under the lock because the receive thread may still be
                // running if the five-second wait ran out.
                lock (this)
                {
                    jfs.simconnect = null;
                }
                if (exitMessage.Length > 0)
                {
                    MessageBox.Show(exitMessage, "JoinFS");
                }
                Application.Exit();
            }
            // Retry pacing example: after Connect at clock 100.0, the tick at about 100.4 tries
            // once and sets the next time to 110.4. The first tick past 110.4 makes the second try
            // and a later tick the third, after which connectTries is at the limit and attempts
            // stop.
            if (notificationTimerClock > connectEndTicks && connectTries < MAX_CONNECT_TRIES_UDP)
            {
                // Time to try the next connection
                jfs.ConnectUDP();
                connectTries++;
                connectEndTicks = notificationTimerClock + 10.0;
            }
            if (recorderForm != null && recorderForm.Visible)
            {
                recorderForm.UpdatedData();
            }
            if (Visible)
            {
                string myip = Settings.ReadString("MyIp", MAX_ADDRESS_LENGTH);
                if (!textBoxMyIP.Text.Equals(myip))
                {
                    textBoxMyIP.Text = myip;
                }
                // While the network is not closed, the join box shows the address of the hub-list
                // entry or, failing that, the bookmark whose endpoint equals network.myJoinKey.
                // Both lists are searched under the lock, and the box is left unchanged when
                // neither matches.
                if (network.udpClient.state != UDPclient.State.closed)
                {
                    HubList.Hub j;
                    lock (this)
                    {
                        List<HubList.Hub> t = hubList.hubs;
                        j = t.Find(delegate(HubList.Hub data) { return data.endPoint.Equals(network.myJoinKey); });
                    }
                    if (j != null)
                    {
                        textBox1.Text = j.address;
                    }
                    else
                    {
                        Network.BookmarkData b;
                        lock (this)
                        {
                            List<Network.BookmarkData> bookmarks = network.bookmarkData;
                            b = bookmarks.Find(delegate(Network.BookmarkData h) { return h.endPoint.Equals(network.myJoinKey); });
                        }
                        if (b != null)
                        {
                            textBox1.Text = b.address;
                        }
                    }
                }
                // For example, three entries in network.users with udpClient.open true gives 4
                // followed by the users label.
                string s = (network.users.Count + (network.udpClient.open ? 1 : 0)) + " " + network.usersLabel;
                if (!tool_users.Text.Equals(s))
                {
                    tool_users.Text = s;
                }
                UpdateSimulatorButton();
                UpdateInfo();
            }
            downloadingPage = false;
        }

        /// <summary>
        /// Seconds since construction as a double, from raw stopwatch ticks divided by ticks per
        /// second; with a frequency of 10,000,000 and 25,000,000 elapsed ticks it returns 2.5.
        /// </summary>
        public double notificationTimerClock
        {
            get
            {
                return (double)notificationTimer.ElapsedTicks / Stopwatch.Frequency;
            }
        }

        /// <summary>
        /// Handles two messages before default processing. The SimConnect cue is consumed here and
        /// never reaches the base class. A minimize command is swallowed when tray minimizing is
        /// on, so the window goes to the tray instead of the taskbar. Every other message goes to
        /// the base handler.
        /// </summary>
        protected override void DefWndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_USER_SIMCONNECT:
                    // ReceiveMessage runs under the lock shared with the receive thread, and the
                    // null check covers a link dropped between the message being posted and being
                    // handled.
                    try
                    {
                        lock (this)
                        {
                            if (jfs.simconnect != null)
                            {
                                jfs.simconnect.ReceiveMessage();
                            }
                        }
                    }
                    catch (COMException ex)
                    {
                        HandleCOMException(ex);
                    }
                    catch (Exception ex)
                    {
                        Log(ex.Message);
                    }
                    return;

                case WM_SYSCOMMAND:
                    // The system uses the low four bits of WParam, so they are masked off before
                    // comparing with SC_MINIMIZE.
                    int command = m.WParam.ToInt32() & 0xfff0;
                    if (command == SC_MINIMIZE)
                    {
                        if (Settings.ReadInt32("MinimizeToSystemTray", 0) == 1)
                        {
                            MimimizeToTray();
                            return;
                        }
                    }
                    break;

                default:
                    break;
            }
            base.DefWndProc(ref m);
        }

        /// <summary>
        /// Splits on spaces and tabs and reports whether any single word is a well-formed absolute
        /// URI; a relative path such as docs/help.html, or an empty string, gives false.
        /// </summary>
        public static bool ContainsUrl(string text)
        {
            string[] words = text.Split(' ', '\t');
            foreach (string word in words)
            {
                if (Uri.IsWellFormedUriString(word, UriKind.Absolute))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Launches, through the shell, the first word that passes the same test as ContainsUrl and
        /// ignores the rest; text with no such word does nothing.
        /// </summary>
        public static void OpenUrl(string text)
        {
            string[] words = text.Split(' ', '\t');
            foreach (string word in words)
            {
                if (Uri.IsWellFormedUriString(word, UriKind.Absolute))
                {
                    Process.Start(word);
                    return;
                }
            }
        }

        /// <summary>
        /// Reads records from the embedded resource until PeekChar reports the end. Each record is
        /// a length-prefixed name, two floats and a 16-bit value, so it takes the name plus ten
        /// bytes. The first record for a name wins and later duplicates are dropped; a read error
        /// is reported, and the entries read before it are kept.
        /// </summary>
        public void LoadAirportData()
        {
            // Preload data from embedded resource
            try
            {
                Stream stream = new MemoryStream(Properties.Resources.DefAirports);
                BinaryReader rdr = new BinaryReader(stream);
                while (rdr.PeekChar() != -1)
                {
                    string name = rdr.ReadString();
                    AirportVisibilityType data = new AirportVisibilityType();
                    data.TextSize = rdr.ReadSingle();
                    data.NodeSize = rdr.ReadSingle();
                    data.Visibility = rdr.ReadInt16();
                    if (!airportVisibility.ContainsKey(name))
                    {
                        airportVisibility.Add(name, data);
                    }
                }
            }
            catch (Exception ex)
            {
                AlertMessage(ex.Message, "JoinFS: Loading Airport Data");
            }
        }

        /// <summary>
        /// Restores the saved window position unless both coordinates are still -1, meaning none
        /// was saved. The saved position with the current size must fit wholly inside the working
        /// area of some screen. For example, a left edge of 3000 with one 1920-pixel-wide screen
        /// fails the test, and Windows picks the bounds instead.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            int x = Settings.ReadInt32("MainFormX", -1);
            int y = Settings.ReadInt32("MainFormY", -1);
            if (x != -1 || y != -1)
            {
                bool offScreen = true;
                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.WorkingArea.Contains(new Rectangle(x, y, Size.Width, Size.Height)))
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
                }
            }
        }

        /// <summary>
        /// Saves the position that MainForm_Load reads back on the next start.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Settings.WriteInt32("MainFormX", Location.X);
            Settings.WriteInt32("MainFormY", Location.Y);
        }

        /// <summary>
        /// Main shutdown path when the window closes. It leaves the network, saves and closes the
        /// panels, and offers to save a pending recording. It then stops the receive thread with a
        /// five-second limit and clears the simulator link under the lock, in case the thread is
        /// still running.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            QuitNetwork();
            CloseForms();
            StopAnyRecording();
            // Let all other threads stop
            stopRecieving = true;
            recieveThread.Join(FIVE_SECONDS);
            lock (this)
            {
                jfs.simconnect = null;
            }
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Serialises writes to output with the form lock. The monitor is re-entrant, so a call
        /// from code already holding the lock on the same thread does not block. Messages are
        /// dropped until output has been constructed.
        /// </summary>
        public void Log(string s)
        {
            if (output != null)
            {
                lock (this)
                {
                    output.Write(s);
                }
            }
        }

        /// <summary>
        /// Sets the main window's controls from the network state, only while the window is
        /// visible. In hub mode Create is disabled and labelled Hub, and Autojoin is disabled.
        /// While the UDP client is not closed or auto join is on, Create, Join, Autojoin and the
        /// address box are all disabled. Otherwise all are enabled. Each property is written only
        /// when it differs.
        /// </summary>
        public void UpdateInfo()
        {
            if (Visible) 
            {
                bool create = true;
                bool join = true;
                bool networkSimButton = true;
                bool joinText = true;
                string createText = JoinFSStrings.Create;
                if (Settings.ReadInt32("Hub", 0) == 1)
                {
                    create = false;
                    joinText = false;
                    createText = "Hub";
                }
                else if (network.udpClient.state != UDPclient.State.closed || network.autoJoin)
                {
                    create = false;
                    join = false;
                    joinText = false;
                    networkSimButton = false;
                }
                if (buttonCreate.Enabled != create)
                {
                    buttonCreate.Enabled = create;
                }
                if (buttonJoin.Enabled != join)
                {
                    buttonJoin.Enabled = join;
                }
                if (buttonAutojoin.Enabled != joinText)
                {
                    buttonAutojoin.Enabled = joinText;
                }
                if (textBox1.Enabled != networkSimButton)
                {
                    textBox1.Enabled = networkSimButton;
                }
                if (!buttonCreate.Text.Equals(createText))
                {
                    buttonCreate.Text = createText;
                }
                // Network button colour: lime when open, red when listening without auto join, and
                // dark orange otherwise, which includes closed and listening with auto join.
                Color color = Color.DarkOrange;
                Color foreColor = SystemColors.HighlightText;
                switch (network.udpClient.state)
                {
                    case UDPclient.State.open:
                        color = Color.Lime;
                        foreColor = SystemColors.ControlText;
                        break;
                    case UDPclient.State.listening:
                        if (!network.autoJoin)
                        {
                            color = Color.Red;
                            foreColor = SystemColors.HighlightText;
                        }
                        break;
                    default:
                        break;
                }
                if (buttonNetwork.BackColor != color)
                {
                    buttonNetwork.BackColor = color;
                }
                if (buttonNetwork.ForeColor != foreColor)
                {
                    buttonNetwork.ForeColor = foreColor;
                }
            }
        }

        /// <summary>
        /// Simulator button colour, only while the window is visible: lime when jfs.open, dark
        /// orange while FSXNotConnected (no link and retries left), and red otherwise, such as
        /// after Disconnect or once all three tries have passed.
        /// </summary>
        public void UpdateSimulatorButton()
        {
            if (Visible)
            {
                Color color = Color.Red;
                Color foreColor = SystemColors.HighlightText;
                if (jfs.open)
                {
                    color = Color.Lime;
                    foreColor = SystemColors.ControlText;
                }
                else if (FSXNotConnected)
                {
                    color = Color.DarkOrange;
                    foreColor = SystemColors.HighlightText;
                }
                if (buttonSimulator.BackColor != color)
                {
                    buttonSimulator.BackColor = color;
                }
                if (buttonSimulator.ForeColor != foreColor)
                {
                    buttonSimulator.ForeColor = foreColor;
                }
            }
        }

        /// <summary>
        /// Refills the join drop-down with the hub addresses in sorted order. The addresses are
        /// copied under the lock, and the control is filled after the lock is released, so the lock
        /// is not held during the UI update.
        /// </summary>
        public void UpdateJoinText()
        {
            List<string> values = new List<string>();
            lock (this)
            {
                foreach (HubList.Hub data in hubList.hubs)
                {
                    values.Add(data.address);
                }
            }
            values.Sort();
            textBox1.Items.Clear();
            textBox1.Items.AddRange((string[])values.ToArray());
        }

        /// <summary>
        /// Leaves the network only when the UDP client is not closed, so a call with no session
        /// does nothing. Leave runs under the lock, and a failure is reported rather than thrown.
        /// </summary>
        public void QuitNetwork()
        {
            if (network.udpClient.state != UDPclient.State.closed)
            {
                try
                {
                    lock (this)
                    {
                        network.udpClient.Leave();
                    }
                    Log("Leave network");
                }
                catch (Exception ex)
                {
                    AlertMessage(ex.Message, "JoinFS: Leaving Network");
                }
            }
        }

        /// <summary>
        /// Leaves any current session first, then applies the LowBandwidth setting before creating,
        /// so the new session starts with the current choice.
        /// </summary>
        public void Create()
        {
            QuitNetwork();
            network.udpClient.lowBandwidth = Settings.ReadInt32("LowBandwidth", 0) == 1;
            try
            {
                lock (this)
                {
                    network.udpClient.Create();
                }
                Log("Create network");
            }
            catch (Exception ex)
            {
                AlertMessage(ex.Message, "JoinFS: Creating Network");
            }
        }

        private void buttonCreate_Click(object sender, EventArgs e)
        {
            Create();
            UpdateInfo();
        }

        private void buttonJoin_Click(object sender, EventArgs e)
        {
            Join(textBox1.Text);
            UpdateInfo();
        }

        /// <summary>
        /// Toggles the simulator link. Disconnect and Connect take the same lock again, which works
        /// because the monitor is re-entrant on this thread.
        /// </summary>
        private void buttonSimulator_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                if (jfs.open)
                {
                    Disconnect();
                }
                else
                {
                    Connect();
                }
            }
            UpdateSimulatorButton();
        }

        /// <summary>
        /// One button for three actions: leave when a session is not closed (turning auto join off
        /// first so UpdateInfo re-enables the controls), create a network when the address box is
        /// empty, or join the typed address.
        /// </summary>
        private void buttonNetwork_Click(object sender, EventArgs e)
        {
            if (network.udpClient.state != UDPclient.State.closed)
            {
                network.autoJoin = false;
                QuitNetwork();
            }
            else if (textBox1.Text == null || textBox1.Text.Length == 0)
            {
                Create();
            }
            else
            {
                Join(textBox1.Text);
            }
            UpdateInfo();
        }

        private void buttonAutojoin_Click(object sender, EventArgs e)
        {
            network.autoJoin = true;
            network.AutoJoin();
            UpdateInfo();
        }

        /// <summary>
        /// Puts the address in the box, then acts by mode. As a hub, the address only updates the
        /// local address, and an empty one is ignored. Otherwise nothing happens unless the UDP
        /// client is closed. The address is looked up first in the hub list, then in the bookmarks,
        /// and only then parsed, and it is saved as JoinAddress only when an endpoint was found.
        /// </summary>
        public void Join(string address)
        {
            textBox1.Text = address;
            if (Settings.ReadInt32("Hub", 0) == 1)
            {
                // The Hub is my local node
                if (address.Length > 0)
                {
                    lock (this)
                    {
                        network.UpdateLocalAddress(address);
                    }
                }
            }
            else
            {
                // We are not the Hub, joining a hub server
                if (network.udpClient.state == UDPclient.State.closed)
                {
                    // We are only allowed to change hub if we have left one
                    IPEndPoint ep = null;
                    HubList.Hub data;
                    lock (this)
                    {
                        List<HubList.Hub> j = hubList.hubs;
                        data = j.Find(delegate(HubList.Hub hub) { return hub.address.Equals(address); });
                    }
                    Network.BookmarkData book;
                    lock (this)
                    {
                        List<Network.BookmarkData> bookmarks = network.bookmarkData;
                        book = bookmarks.Find(delegate(Network.BookmarkData h) { return h.address.Equals(address); });
                    }
                    if (data != null)
                    {
                        // We are already on Hubs list
                        IPAddress ipaddress;
                        // A hub-list entry is joined through its stored hostname and port rather
                        // than the typed text.
                        if (network.ResolveIPAddress(data.hostname, out ipaddress))
                        {
                            ep = new IPEndPoint(ipaddress, (int)data.port);
                        }
                        else
                        {
                            AlertMessage("Invalid join address. Either select a bookmark or use an IP Address in the format of '10.20.30.40' or '10.20.30.40:5000'", "JoinFS: Join");
                        }
                    }
                    else if (book != null)
                    {
                        // We are on Bookmarks list
                        ep = book.endPoint;
                    }
                    else
                    {
                        // We have a new entry for a Hub
                        // First split off the port number.
                        // Then try an actual IP
                        // Then try a DNS lookup on the name
                        string[] split = address.Split(':');
                        if (split.Length > 0)
                        {
                            // Port used when none is given. An IPv4 address followed by :5000
                            // joins that address on port 5000. A name with no colon is resolved
                            // through network.ResolveIPAddress and uses this default. A port of 0,
                            // a port above 65535 or a non-number is rejected with an alert, and
                            // nothing is joined.
                            int port = 6112;
                            if (split.Length > 1 && (!int.TryParse(split[1], out port) || port < 1 || port > 65535))
                            {
                                AlertMessage("Invalid port number: '" + split[1] + "'. Needs to be in the range 1-65535", "JoinFS: Join");
                            }
                            else
                            {
                                IPAddress ipaddress;
                                if (IPAddress.TryParse(split[0], out ipaddress))
                                {
                                    // OK, it is an IP address
                                    ep = new IPEndPoint(ipaddress, port);
                                }
                                else
                                {
                                    // Try and resolve as a DNS address
                                    bool resolved = false;
                                    lock (this)
                                    {
                                        resolved = network.ResolveIPAddress(split[0], out ipaddress);
                                    }
                                    if (resolved)
                                    {
                                        ep = new IPEndPoint(ipaddress, port);
                                    }
                                    else
                                    {
                                        AlertMessage("Invalid join address. Either select a bookmark or use an IP Address in the format of '10.20.30.40' or '10.20.30.40:5000'", "JoinFS: Join");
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
                UpdateInfo();
            }
        }

        /// <summary>
        /// Selects the text and copies it; the length check matters because Clipboard.SetText
        /// throws on an empty string.
        /// </summary>
        private void textBoxMyIp_Click(object sender, EventArgs e)
        {
            textBoxMyIP.SelectAll();
            if (textBoxMyIP.Text != null && textBoxMyIP.Text.Length > 0)
            {
                Clipboard.SetText(textBoxMyIP.Text);
            }
        }

        private void scanAircraft_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                modelMatching.Scan();
            }
        }

        /// <summary>
        /// Opens the matching editor only while the simulator link is open.
        /// </summary>
        private void eeditorMatchingToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (!jfs.open)
            {
                MessageBox.Show(JoinFSStrings.SimulatorIsNotConnected, "JoinFS: " + JoinFSStrings.ManageModels);
            }
            else
            {
                if (editAllMatchingForm != null)
                {
                    // Minimizing before Show and then setting Normal brings a hidden or minimized
                    // panel back at its normal size.
                    editAllMatchingForm.WindowState = FormWindowState.Minimized;
                    editAllMatchingForm.Show();
                    editAllMatchingForm.WindowState = FormWindowState.Normal;
                }
            }
        }

        /// <summary>
        /// Refused while the recorder is playing. The file is read and playback started under the
        /// lock, the using block disposes the stream, and the folder is remembered for the next
        /// dialog. Only playback format errors are caught here.
        /// </summary>
        private void openRecordingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (recorder.Playing)
            {
                MessageBox.Show("Recorder is currently active. Choose 'Recorder|Stop' from the menu before opening a recording.", "JoinFS: " + JoinFSStrings.FileError);
                return;
            }
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Settings.ReadString("RecordingFolder");
            openFileDialog.Filter = "JoinFS files (*.jfs)|*.jfs";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    Stream inStream = null;
                    if ((inStream = openFileDialog.OpenFile()) != null)
                    {
                        using (inStream)
                        {
                            lock (this)
                            {
                                recorder.Read(new BinaryReader(inStream));
                                recorder.Play();
                            }
                        }
                        Settings.WriteString("RecordingFolder", Path.GetDirectoryName(openFileDialog.FileName));
                    }
                }
                catch (JFS.PlayBackException err)
                {
                    MessageBox.Show(err.Message, "JoinFS: " + JoinFSStrings.FileError);
                    Log(err.Message);
                }
            }
        }

        /// <summary>
        /// Saving is refused while playing or when nothing has been recorded.
        /// </summary>
        private void saveRecordingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (recorder.Playing)
            {
                MessageBox.Show("Recorder is currently active. Choose 'Recorder|Stop' from the menu before opening a recording.", "JoinFS: " + JoinFSStrings.FileError);
                return;
            }
            if (recorder.Empty)
            {
                MessageBox.Show(JoinFSStrings.NothingRecorded, "JoinFS: " + JoinFSStrings.FileError);
                return;
            }
            SaveRecording();
        }

        /// <summary>
        /// Writes the recording under the lock, then remembers the folder and clears recording so
        /// the close prompt does not appear again; cancelling the dialog leaves recording set.
        /// </summary>
        private void SaveRecording()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Settings.ReadString("RecordingFolder");
            saveFileDialog.Filter = "JoinFS files (*.jfs)|*.jfs";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                Stream saveStream = null;
                if ((saveStream = saveFileDialog.OpenFile()) != null)
                {
                    lock (this)
                    {
                        recorder.Write(new BinaryWriter(saveStream));
                    }
                    saveStream.Close();
                    Settings.WriteString("RecordingFolder", Path.GetDirectoryName(saveFileDialog.FileName));
                    recording = false;
                }
            }
        }

        /// <summary>
        /// Offers to save only when a recording is pending and the window is not in the tray, so no
        /// question is raised for a hidden window.
        /// </summary>
        public void StopAnyRecording()
        {
            if (NotInTray && recording)
            {
                DialogResult result = MessageBox.Show(JoinFSStrings.RecordingIsActiveWantSave, "JoinFS: " + JoinFSStrings.QuestionSaveRecording, MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    SaveRecording();
                }
            }
        }

        /// <summary>
        /// The settings dialog is modal, so the low bandwidth choice is applied to the UDP client
        /// again once the dialog closes.
        /// </summary>
        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SettingsForm form = new SettingsForm(this);
            form.ShowDialog();
            network.udpClient.lowBandwidth = Settings.ReadInt32("LowBandwidth", 0) == 1;
        }

        /// <summary>
        /// Application.Exit raises the closing events of open forms, so MainForm_FormClosing and
        /// OnFormClosed still run.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Refreshes the panel before showing it, then uses the same minimize, show and normal
        /// sequence as the editor handler to bring it back at normal size; it does nothing while
        /// the panels are closed.
        /// </summary>
        private void hubsPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (hubsForm != null)
            {
                hubsForm.UpdatedData();
                hubsForm.WindowState = FormWindowState.Minimized;
                hubsForm.Show();
                hubsForm.WindowState = FormWindowState.Normal;
            }
        }

        private void bookmarksPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (bookmarksForm != null)
            {
                bookmarksForm.UpdatedData();
                bookmarksForm.WindowState = FormWindowState.Minimized;
                bookmarksForm.Show();
                bookmarksForm.WindowState = FormWindowState.Normal;
            }
        }

        private void aircraftPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (aircraftForm != null)
            {
                aircraftForm.UpdatedData();
                aircraftForm.WindowState = FormWindowState.Minimized;
                aircraftForm.Show();
                aircraftForm.WindowState = FormWindowState.Normal;
            }
        }

        private void objectsPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (objectsForm != null)
            {
                objectsForm.UpdatedData();
                objectsForm.WindowState = FormWindowState.Minimized;
                objectsForm.Show();
                objectsForm.WindowState = FormWindowState.Normal;
            }
        }

        private void recorderPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (recorderForm != null)
            {
                recorderForm.UpdatedData();
                recorderForm.WindowState = FormWindowState.Minimized;
                recorderForm.Show();
                recorderForm.WindowState = FormWindowState.Normal;
            }
        }

        private void usersPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (usersForm != null)
            {
                usersForm.UpdatedData();
                usersForm.WindowState = FormWindowState.Minimized;
                usersForm.Show();
                usersForm.WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// The monitor panel is shown without a data refresh.
        /// </summary>
        private void monitorPanelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorForm != null)
            {
                monitorForm.WindowState = FormWindowState.Minimized;
                monitorForm.Show();
                monitorForm.WindowState = FormWindowState.Normal;
            }
        }

        private void manualOnTheWorkWebsiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start("http://flightsim.example/joinfs/manual.html");
        }

        /// <summary>
        /// Opens the licence file by a relative name, so the file is looked up from the current
        /// working directory.
        /// </summary>
        private void licenceInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start("Licence.rtf");
        }

        private void helpContentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HelpInformation help = new HelpInformation();
            help.ShowDialog();
        }

        private void aboutJoinFSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutForm form = new AboutForm();
            form.ShowDialog();
        }

        /// <summary>
        /// Opens the install page once the version check has found a different version, otherwise
        /// the general page.
        /// </summary>
        private void tool_update_Click(object sender, EventArgs e)
        {
            if (bUpdateReady)
            {
                Process.Start("http://flightsim.example/joinfs/install.html");
            } else
            {
                Process.Start("http://flightsim.example/joinfs/");
            }
        }

        private void mapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start("http://mapserver.example/jfs/map");
        }

        /// <summary>
        /// Applies the AlwaysOnTop setting again whenever the window gains or loses focus, so a
        /// change made in settings takes effect without a restart.
        /// </summary>
        private void MainForm_Activated(object sender, EventArgs e)
        {
            if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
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
            if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                TopMost = true;
            } 
            else
            {
                TopMost = false;
            }
        }

        /// <summary>
        /// Picking a hub from the drop-down joins it at once, through the same path as the Join
        /// button.
        /// </summary>
        private void comboBoxJoin_SelectedIndexChanged(object sender, EventArgs e)
        {
            Join(textBox1.Text);
            UpdateInfo();
        }
    }
}
