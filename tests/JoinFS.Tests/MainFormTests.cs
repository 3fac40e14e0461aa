using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using JoinFS;
using Xunit;

namespace JoinFS.Tests
{
	/// <summary>
	/// The main window's own jobs, worked through its buttons and menus on its UI thread as a user would.
	/// The shared main window is shown for these tests (the program shows it; a hidden window takes no
	/// clicks) and hidden again after each, out of any session.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		readonly MainForm main = TestHost.Main;
		readonly bool simConnected;
		string joinText;

		public MainFormTests()
		{
			lock (main)
			{
				simConnected = main.sim.ðéâóîþñîü;
			}
			OnUi(() =>
			{
				joinText = TestHost.Get<ComboBox>(main, "joinAddress").Text;
				main.Show();
			});
		}

		public void Dispose()
		{
			OnUi(() =>
			{
				// the text first: a bookmark's name picked in the box would join it
				TestHost.Get<ComboBox>(main, "joinAddress").Text = joinText;
				main.network.autoJoin = false;
				main.DisconnectNetwork();
				main.Hide();
			});
			Peer.Stop(main);
			if (simConnected)
			{
				lock (main)
				{
					main.sim.óÿûúóèìâèéïîèöñ();
				}
				TestHost.WaitFor(() => main.sim.ðéâóîþñîü);
			}
		}

		/// <summary>
		/// A free loopback port. Mono binds UDP ports for reuse, so a port another test run holds (the main
		/// window's default one above all) would take this run's datagrams: each copy here takes a free one.
		/// </summary>
		static int FreePort()
		{
			using (System.Net.Sockets.UdpClient udp = new System.Net.Sockets.UdpClient(0))
			{
				return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
			}
		}

		/// <summary>
		/// A second network of this test run on a loopback port of its own, read every 5 ms under the host's
		/// lock while a test needs it: the other copy that the main window joins. Meanwhile the main window's
		/// network is on a port of its own too (the -port option), and goes back to its port after.
		/// </summary>
		static class Peer
		{
			public static readonly int Port = FreePort();
			static readonly int hostPort = FreePort();
			static Network b;
			static volatile bool pumping;
			static int savedPort;

			public static IPEndPoint Address { get { return new IPEndPoint(IPAddress.Loopback, Port); } }

			public static Network Create(MainForm main)
			{
				lock (main)
				{
					if (b == null)
					{
						WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 9);
						int enabled = Settings.ReadInt32("LocalPortEnabled", 0), port = Settings.ReadInt32("LocalPort", Network.DefaultPort);
						Settings.WriteInt32("LocalPortEnabled", 1);
						Settings.WriteInt32("LocalPort", Port);
						b = new Network(main);
						Settings.WriteInt32("LocalPortEnabled", enabled);
						Settings.WriteInt32("LocalPort", port);
						Thread pump = new Thread(() =>
						{
							while (true)
							{
								if (pumping)
								{
									lock (main)
									{
										b.ReadMessages();
									}
								}
								Thread.Sleep(5);
							}
						});
						pump.IsBackground = true;
						pump.Start();
					}
					savedPort = main.network.core.port;
					main.network.core.Open(hostPort);
					b.core.Leave();
					b.core.Create();
					pumping = true;
					return b;
				}
			}

			public static void Stop(MainForm main)
			{
				lock (main)
				{
					if (pumping)
					{
						b.core.Leave();
						main.network.core.Open(savedPort);
					}
					pumping = false;
				}
			}
		}

		void OnUi(Action action)
		{
			IAsyncResult result = main.BeginInvoke(action);
			if (!result.AsyncWaitHandle.WaitOne(15000))
			{
				// a dialog nobody answers holds the UI thread: close it, so the next tests find the window free
				main.BeginInvoke(new Action(() => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close())));
				Assert.True(false, "the UI thread did not answer");
			}
			main.EndInvoke(result);
		}

		/// <summary>
		/// Clicks a button of the main window, its states brought up to date first as the window's timer does.
		/// </summary>
		void Click(string button)
		{
			OnUi(() =>
			{
				main.UI_UpdateButtons();
				main.UI_UpdateStates();
				TestHost.Get<Button>(main, button).PerformClick();
			});
		}

		Color BackColor(string button)
		{
			Color colour = Color.Empty;
			OnUi(() => colour = TestHost.Get<Button>(main, button).BackColor);
			return colour;
		}

		/// <summary>
		/// Waits until the main window's network is in the other copy's session, and the other copy lists it.
		/// </summary>
		bool Joined(Network b)
		{
			return TestHost.WaitFor(() => main.network.core.IsConnected && b.NodeInfo.ContainsKey(main.network.core.NodeId()));
		}

		/// <summary>
		/// The last line the log keeps now: the lines after it are logged by the step that follows.
		/// </summary>
		string Mark()
		{
			lock (main)
			{
				return main.activitylog.Lines.LastOrDefault();
			}
		}

		bool LoggedSince(string mark, string text)
		{
			lock (main)
			{
				List<string> lines = main.activitylog.Lines;
				return lines.Skip(lines.FindLastIndex(l => ReferenceEquals(l, mark)) + 1).Any(l => l.EndsWith(text));
			}
		}


		[Fact]
		public void SimulatorButtonDisconnectsAndConnectsAgain()
		{
			lock (main)
			{
				main.sim.óÿûúóèìâèéïîèöñ();
			}
			Assert.True(TestHost.WaitFor(() => main.sim.ðéâóîþñîü));
			string mark = Mark();
			Click("buttonSim");
			Assert.True(LoggedSince(mark, "Disconnected from simulator"));
			Assert.Equal(Color.Red, BackColor("buttonSim"));
			// no retry brings it back while the user keeps it off
			Thread.Sleep(1500);
			lock (main)
			{
				Assert.False(main.sim.ðéâóîþñîü);
			}

			// the retry on the window's 1 s timer connects
			Click("buttonSim");
			Assert.True(TestHost.WaitFor(() => main.sim.ðéâóîþñîü && main.sim.userAircraft != null, 5), "the simulator did not connect again");
			// shown green once the simulator's open reply is read
			DateTime end = DateTime.Now.AddSeconds(5);
			while (BackColor("buttonSim") != Color.Lime && DateTime.Now < end)
			{
				Thread.Sleep(50);
			}
			Assert.Equal(Color.Lime, BackColor("buttonSim"));
		}

		[Fact]
		public void CreateStartsASessionAndNetworkLeavesIt()
		{
			string mark = Mark();
			Click("buttonCreate");
			lock (main)
			{
				Assert.True(main.network.core.IsConnected);
			}
			Assert.True(LoggedSince(mark, "Create network"));
			Assert.Equal(Color.Lime, BackColor("buttonNetwork"));

			mark = Mark();
			Click("buttonNetwork");
			lock (main)
			{
				Assert.Equal(NetworkNode.State.Disconnected, main.network.core.NodeState);
			}
			Assert.True(LoggedSince(mark, "Leave network"));
			Assert.Equal(Color.Red, BackColor("buttonNetwork"));
		}

		[Fact]
		public void JoinJoinsTheAddressInTheBox()
		{
			Network b = Peer.Create(main);
			OnUi(() => TestHost.Get<ComboBox>(main, "joinAddress").Text = "127.0.0.1:" + Peer.Port);
			Click("buttonJoin");
			Assert.True(Joined(b), "the other copy was not joined");
			lock (main)
			{
				Assert.Equal(Peer.Address, main.network.lobbyHubAddress);
			}
			Assert.Equal("127.0.0.1:" + Peer.Port, Settings.ReadString("JoinAddress"));
		}

		[Fact]
		public void JoinTakesABookmarkPickedInTheBoxOrAHubsName()
		{
			Network b = Peer.Create(main);
			Bookmarks.Bookmark bookmark = new Bookmarks.Bookmark { name = "Main Peer", address = "127.0.0.1", port = (ushort)Peer.Port };
			Network.PeerInfo hub = new Network.PeerInfo { name = "Main Hub", online = true, address = Peer.Address, port = (ushort)Peer.Port };
			lock (main)
			{
				main.bookmarks.list.Add(bookmark);
				main.network.activePeers.Add(hub);
			}
			try
			{
				// the box lists the bookmarks; picking one joins it
				OnUi(() =>
				{
					main.UI_UpdateJoinCombo();
					ComboBox box = TestHost.Get<ComboBox>(main, "joinAddress");
					box.SelectedIndex = box.Items.IndexOf("Main Peer");
				});
				Assert.True(Joined(b), "the bookmark was not joined");
				Assert.Equal("Main Peer", Settings.ReadString("JoinAddress"));
				Click("buttonNetwork");

				OnUi(() => TestHost.Get<ComboBox>(main, "joinAddress").Text = "Main Hub");
				Click("buttonJoin");
				Assert.True(Joined(b), "the hub was not joined");
				Assert.Equal("Main Hub", Settings.ReadString("JoinAddress"));
			}
			finally
			{
				lock (main)
				{
					main.bookmarks.list.Remove(bookmark);
					main.network.activePeers.Remove(hub);
				}
				OnUi(main.UI_UpdateJoinCombo);
			}
		}

		[Fact]
		public void JoinRefusesAnEmptyAddressAndABadPort()
		{
			string stored = Settings.ReadString("JoinAddress");
			string invalidAddress = "Invalid join address. Either select a bookmark or use an IP Address in the format of '10.20.30.40' or '10.20.30.40:5000'";
			string invalidPort = "Invalid port number: '70000'. Needs to be in the range 1-65535";
			string mark = Mark();
			foreach (string address in new[] { "", "127.0.0.1:70000" })
			{
				bool refused = false;
				OnUi(() =>
				{
					TestHost.Get<ComboBox>(main, "joinAddress").Text = address;
					TestHost.Answer(f => f.Text == "JoinFS: Join", f =>
					{
						refused = true;
						f.DialogResult = DialogResult.OK;
					});
					main.UI_UpdateButtons();
					TestHost.Get<Button>(main, "buttonJoin").PerformClick();
				});
				Assert.True(refused, "no message for '" + address + "'");
				lock (main)
				{
					Assert.Equal(NetworkNode.State.Disconnected, main.network.core.NodeState);
				}
			}
			Assert.True(LoggedSince(mark, invalidAddress));
			Assert.True(LoggedSince(mark, invalidPort));
			Assert.Equal(stored, Settings.ReadString("JoinAddress"));
		}

		[Fact]
		public void AutoJoinJoinsTheHubNearestTheUsersTraffic()
		{
			Network b = Peer.Create(main);
			Network.PeerInfo hub = new Network.PeerInfo { name = "Main Test Hub", online = true, address = Peer.Address, port = (ushort)Peer.Port, users = 1000 };
			lock (main)
			{
				// traffic where the user flies, as the hub reports it
				if (main.sim.userAircraft != null)
				{
					ðõä.èåì position = main.sim.userAircraft.ïõèëõøáà;
					hub.traffic.Add(new Network.TrafficInfo { latitude = (float)(position.òôñïïûíã * 180.0 / Math.PI), longitude = (float)(position.âééÿûñüïû * 180.0 / Math.PI), purgeTime = main.CurrentTime + 600 });
				}
				main.network.activePeers.Add(hub);
			}
			try
			{
				Click("buttonAuto");
				Assert.True(Joined(b), "the hub was not joined");
				lock (main)
				{
					Assert.True(main.network.autoJoin);
					Assert.Equal(Peer.Address, main.network.lobbyHubAddress);
				}
				// Network turns it off again
				Click("buttonNetwork");
				lock (main)
				{
					Assert.False(main.network.autoJoin);
					Assert.Equal(NetworkNode.State.Disconnected, main.network.core.NodeState);
				}
			}
			finally
			{
				lock (main)
				{
					main.network.activePeers.Remove(hub);
				}
			}
		}

		[Fact]
		public void SettingsDialogSavesAndLowBandwidthIsTakenUp()
		{
			string nickname = Settings.ReadString("Nickname");
			int lowBandwidth = Settings.ReadInt32("LowBandwidth", 0);
			bool shown = false;
			try
			{
				OnUi(() =>
				{
					TestHost.Answer(f => f is SettingsForm, f =>
					{
						shown = true;
						TestHost.Get<TextBox>(f, "nickname").Text = "Main Settings";
						TestHost.Get<CheckBox>(f, "lowBandwidth").Checked = true;
						TestHost.Get<Button>(f, "okButton").PerformClick();
					});
					TestHost.Get<MenuItem>(main, "menuFileSettings").PerformClick();
				});
				Assert.True(shown);
				Assert.Equal("Main Settings", Settings.ReadString("Nickname"));
				Assert.Equal(1, Settings.ReadInt32("LowBandwidth", 0));
				lock (main)
				{
					Assert.True(main.network.core.lowBandwidth);
				}
			}
			finally
			{
				Settings.WriteString("Nickname", nickname);
				Settings.WriteInt32("LowBandwidth", lowBandwidth);
				lock (main)
				{
					main.network.core.lowBandwidth = lowBandwidth == 1;
				}
			}
		}

		[Fact]
		public void HelpAboutOpens()
		{
			string text = null;
			OnUi(() =>
			{
				TestHost.Answer(f => f is About, f =>
				{
					text = f.Controls.OfType<Label>().First().Text;
					f.AcceptButton.PerformClick();
				});
				TestHost.Get<MenuItem>(main, "menuHelpAbout").PerformClick();
			});
			Assert.StartsWith("JoinFS", text);
		}

		/// <summary>
		/// The program started as the README says, under a HOME of its own (its own settings, from the values
		/// given) and on a display of its own, so that an alert it shows is answered there and nowhere else.
		/// </summary>
		sealed class ProgramCopy : IDisposable
		{
			public readonly string Registry;
			readonly string home, activity, display;
			readonly Process xvfb, program;

			public ProgramCopy(string values, string args)
			{
				home = Path.Combine(Path.GetTempPath(), "joinfs-main-" + Guid.NewGuid().ToString("N"));
				Registry = Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "joinfs");
				activity = Path.Combine(home, ".local", "share", "JoinFS", "ActivityLog.txt");
				Directory.CreateDirectory(Registry);
				File.WriteAllText(Path.Combine(Registry, "values.xml"), "<values>" + values + "</values>");
				int n = 300 + new Random().Next(600);
				while (File.Exists("/tmp/.X" + n + "-lock"))
				{
					n++;
				}
				display = ":" + n;
				xvfb = Process.Start(new ProcessStartInfo("Xvfb", display) { UseShellExecute = false });
				for (DateTime end = DateTime.Now.AddSeconds(10); !File.Exists("/tmp/.X11-unix/X" + n) && DateTime.Now < end; )
				{
					Thread.Sleep(100);
				}
				string exe = typeof(MainForm).Assembly.Location;
				ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + args);
				info.UseShellExecute = false;
				info.WorkingDirectory = Path.GetDirectoryName(exe);
				info.EnvironmentVariables["HOME"] = home;
				info.EnvironmentVariables["DISPLAY"] = display;
				info.EnvironmentVariables.Remove("XDG_DATA_HOME");
				info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
				info.EnvironmentVariables["MONO_IOMAP"] = "all";
				info.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:9";
				info.EnvironmentVariables["https_proxy"] = "http://127.0.0.1:9";
				program = Process.Start(info);
			}

			public string Log { get { return File.Exists(activity) ? File.ReadAllText(activity) : "no activity log"; } }
			public bool Running { get { return !program.HasExited; } }

			/// <summary>Polls the condition while the program runs, for up to 40 s.</summary>
			public bool WaitFor(Func<bool> condition)
			{
				DateTime end = DateTime.Now.AddSeconds(40);
				bool met;
				while (!(met = condition()) && !program.HasExited && DateTime.Now < end)
				{
					Thread.Sleep(100);
				}
				return met;
			}

			/// <summary>Presses Enter on the alert with this title, once it is shown.</summary>
			public bool Answer(string title)
			{
				return WaitFor(() => Xdotool("search --name \"^" + title + "$\" key --window %1 Return"));
			}

			bool Xdotool(string args)
			{
				ProcessStartInfo info = new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
				info.EnvironmentVariables["DISPLAY"] = display;
				using (Process xdotool = Process.Start(info))
				{
					xdotool.StandardOutput.ReadToEnd();
					xdotool.StandardError.ReadToEnd();
					xdotool.WaitForExit();
					return xdotool.ExitCode == 0;
				}
			}

			public void Dispose()
			{
				foreach (Process p in new[] { program, xvfb })
				{
					if (!p.HasExited)
					{
						p.Kill();
					}
					p.WaitForExit(5000);
					p.Dispose();
				}
				try
				{
					Directory.Delete(home, true);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// The options are read from the process's command line, so the program is started as the README
		/// says, on loopback ports of its own, until its window has started.
		/// </summary>
		[Fact]
		public void CommandLineOptionsLandInTheSettings()
		{
			string port = FreePort().ToString();
			using (ProgramCopy program = new ProgramCopy("<value name=\"LocalPortEnabled\" type=\"int\">1</value><value name=\"LocalPort\" type=\"int\">" + FreePort() + "</value>",
				"-hub -hubname \"Main Test Hub\" -nickname \"Main Tester\" -follow 150 -atc -port " + port))
			{
				Dictionary<string, string> values = new Dictionary<string, string>();
				Func<bool> started = () =>
				{
					try
					{
						values = XDocument.Load(Path.Combine(program.Registry, "values.xml")).Root.Elements("value").ToDictionary(v => (string)v.Attribute("name"), v => v.Value);
						return program.Log.Contains("Started") && values.ContainsKey("Atc");
					}
					catch (Exception)
					{
						return false;
					}
				};
				Assert.True(program.WaitFor(started), "the program did not start: " + program.Log);
				Assert.Equal("1", values["Hub"]);
				Assert.Equal("Main Test Hub", values["HubName"]);
				Assert.Equal("Main Tester", values["Nickname"]);
				Assert.Equal("150", values["FollowDistance"]);
				Assert.Equal("1", values["Atc"]);
				Assert.Equal(port, values["LocalPort"]);
				// as a hub it starts its session at once
				Assert.Contains("Create network", program.Log);
			}
		}

		/// <summary>
		/// A start that fails is reported, and the program runs on: a recording to play that is not there is
		/// refused and the rest of the options are still taken; a stored port that can't be opened stops the
		/// start, and the window stays open without its network.
		/// </summary>
		[Fact]
		public void StartupFailuresAreReportedAndTheProgramRunsOn()
		{
			string missing = Path.Combine(Path.GetTempPath(), "joinfs-missing-" + Guid.NewGuid().ToString("N") + ".jfs");
			using (ProgramCopy program = new ProgramCopy("", "-play \"" + missing + "\" -hub -port " + FreePort()))
			{
				Assert.True(program.Answer("JoinFS: " + JoinFS.Resources.Strings.Error), "no alert for the recording: " + program.Log);
				Assert.True(program.WaitFor(() => program.Log.Contains("Started")), "the program did not start: " + program.Log);
				Assert.Contains(missing, program.Log);
				Assert.Contains("Create network", program.Log);
			}
			using (ProgramCopy program = new ProgramCopy("<value name=\"LocalPortEnabled\" type=\"int\">1</value><value name=\"LocalPort\" type=\"int\">70000</value>", ""))
			{
				Assert.True(program.Answer("JoinFS: Startup"), "no alert for the port");
				Thread.Sleep(3000);
				Assert.True(program.Running, "the program stopped after its start failed");
			}
		}

		/// <summary>
		/// Closing needs a window of its own: a second main window, on a loopback port of its own, closed
		/// through File → Exit before its simulator retry is due.
		/// </summary>
		[Fact]
		public void ClosingTheWindowStopsTheWorkThread()
		{
			MainForm second = null;
			string failure = "";
			ManualResetEvent shown = new ManualResetEvent(false);
			Thread ui = new Thread(() =>
			{
				try
				{
					int enabled = Settings.ReadInt32("LocalPortEnabled", 0), port = Settings.ReadInt32("LocalPort", Network.DefaultPort);
					Settings.WriteInt32("LocalPortEnabled", 1);
					Settings.WriteInt32("LocalPort", FreePort());
					try
					{
						second = new MainForm();
					}
					finally
					{
						Settings.WriteInt32("LocalPortEnabled", enabled);
						Settings.WriteInt32("LocalPort", port);
					}
					second.Shown += delegate { shown.Set(); };
					Application.Run(second);
				}
				catch (Exception e)
				{
					failure = e.ToString();
					shown.Set();
				}
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
			Assert.True(shown.WaitOne(30000), "the second window did not open");
			Assert.True(second != null, failure);
			Thread work = TestHost.Get<Thread>(second, "startThread");
			Assert.True(work.IsAlive);

			second.BeginInvoke(new Action(() => TestHost.Get<MenuItem>(second, "menuExit").PerformClick()));
			Assert.True(ui.Join(15000), "the window did not close");
			Assert.True(work.Join(1000), "the work thread still runs");
		}
	}
}
