using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using JoinFS;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;

namespace JoinFS.Tests
{
	/// <summary>
	/// The two ends of a session over loopback: A is the network of the test run's one main window
	/// (TestHost.Main, with the stand-in simulator under it), B a second Network of the same host on a port of
	/// its own, read every 5 ms under the host's lock as the program's work thread reads A. Web requests go to
	/// a closed port on this machine, so no public address the code names is reached.
	/// </summary>
	internal static class NetPeer
	{
		public const int PortA = 16212, PortB = 16213;
		static Network b;

		public static MainForm Main { get { Start(); return TestHost.Main; } }
		public static Network A { get { return Main.network; } }
		public static Network B { get { Start(); return b; } }
		public static bool Started { get { return b != null; } }

		static void Start()
		{
			if (b != null)
			{
				return;
			}
			WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 9);
			Settings.WriteString("Nickname", "Net Test");
			MainForm main = TestHost.Main;
			lock (main)
			{
				// the -port option: A on a port of its own
				main.network.core.Open(PortA);
				Settings.WriteInt32("LocalPortEnabled", 1);
				Settings.WriteInt32("LocalPort", PortB);
				b = new Network(main);
			}
			Thread pump = new Thread(() =>
			{
				while (true)
				{
					lock (main)
					{
						b.ReadMessages();
					}
					Thread.Sleep(5);
				}
			});
			pump.IsBackground = true;
			pump.Start();
		}

		/// <summary>Runs a method of the main window on its window thread, as a click would.</summary>
		public static void Ui(Action action)
		{
			Main.Invoke(action);
		}

		/// <summary>A creates a session and B joins it at 127.0.0.1.</summary>
		public static void Session()
		{
			Leave();
			Ui(Main.SetupNetwork);
			B.Join(new IPEndPoint(IPAddress.Loopback, PortA));
			Assert.True(TestHost.WaitFor(() => B.core.IsConnected && A.NodeInfo.ContainsKey(B.core.NodeId()) && B.NodeInfo.ContainsKey(A.core.NodeId())), "B did not join A's session");
		}

		public static void Leave()
		{
			Ui(Main.DisconnectNetwork);
			lock (Main)
			{
				B.core.Leave();
			}
		}

		/// <summary>B's copy of A's user aircraft: listed under A's node and created in the simulator.</summary>
		public static ðõä.éùáàöåÿõ CopyOfUserAircraft()
		{
			ushort owner = A.core.NodeId();
			ðõä.éùáàöåÿõ copy = null;
			Assert.True(TestHost.WaitFor(() =>
			{
				copy = Main.sim.aircrafts.Find(o => o.îòõóçëéðö == owner && o is ðõä.éùáàöåÿõ && (o as ðõä.éùáàöåÿõ).ùâöþ && o.òêùåóàì) as ðõä.éùáàöåÿõ;
				return copy != null;
			}, 15), "A's user aircraft was not created on B's side");
			return copy;
		}

		public static StandInObject InSimulator(uint id)
		{
			return SimConnect.StandInObjects.FirstOrDefault(o => o.Id == id);
		}

		/// <summary>Sends one raw datagram to B: the node header (from node 4242 to anyone), then the message.</summary>
		public static void SendRaw(Action<BinaryWriter> message)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write((short)10010);
			writer.Write((byte)0);
			writer.Write((ushort)0);
			writer.Write((byte)0);
			writer.Write((byte)1);
			writer.Write((byte)1);
			writer.Write((ushort)4242);
			writer.Write((ushort)0);
			message(writer);
			using (UdpClient udp = new UdpClient())
			{
				udp.Send(stream.ToArray(), (int)stream.Length, new IPEndPoint(IPAddress.Loopback, PortB));
			}
		}
	}

	public class NetworkTests : IDisposable
	{
		/// <summary>
		/// Each test leaves the session behind it, so no copy stays in the shared simulator stand-in.
		/// </summary>
		public void Dispose()
		{
			if (NetPeer.Started)
			{
				NetPeer.Leave();
			}
		}

		[Fact]
		public void CreatedSessionIsJoinedAndBothListEachOther()
		{
			int frequency = Settings.ReadInt32("AtcFrequency", 2);
			// a controller's frequency above 32767 (136.975 MHz) is sent unsigned
			Settings.WriteInt32("AtcFrequency", 36975);
			try
			{
				NetPeer.Session();
				ushort aId = NetPeer.A.core.NodeId(), bId = NetPeer.B.core.NodeId();
				Assert.NotEqual(aId, bId);
				// the node status each sends when the connection is established names its user
				Assert.True(TestHost.WaitFor(() => NetPeer.B.GetNodeDisplayString(aId) == "Net Test"), "B has no status from A");
				Assert.True(TestHost.WaitFor(() => NetPeer.A.GetNodeDisplayString(bId) == "Net Test"), "A has no status from B");
				Assert.Equal(36975, NetPeer.B.NodeInfo[aId].atcFrequency);
			}
			finally
			{
				Settings.WriteInt32("AtcFrequency", frequency);
			}
		}

		[Fact]
		public void UserAircraftIsCreatedOnTheOtherSideAndFollowsWhenItMoves()
		{
			NetPeer.Session();
			ðõä.éùáàöåÿõ copy = NetPeer.CopyOfUserAircraft();
			StandInObject created = NetPeer.InSimulator(copy.þÿôôø);
			Assert.NotNull(created);
			Assert.NotSame(SimConnect.StandInObjects[0], created);
			// the stand-in's user aircraft flies east: its copy follows
			double longitude = created.Longitude;
			Assert.True(TestHost.WaitFor(() => created.Longitude > longitude + 0.001), "the copy does not follow");
		}

		[Fact]
		public void AircraftStateSwitchesArriveAsTheyWereSent()
		{
			foreach (int hold in new[] { 0, 1 })
			{
				ðõä.éòäëúðÿðïñëðâ sent = new ðõä.éòäëúðÿðïñëðâ { úÿøå = "", ðã = "", öàâúïÿãçö = 1, èóàêâÿíàîàñùëüúí = hold };
				MemoryStream stream = new MemoryStream();
				ðõä.Write(new BinaryWriter(stream), ref sent, new ðõä.éôåèéõõññòììáçóôÿï());
				stream.Position = 0;
				ðõä.éòäëúðÿðïñëðâ received = new ðõä.éòäëúðÿðïñëðâ();
				ðõä.Read(10016, new BinaryReader(stream), ref received, new ðõä.éôåèéõõññòììáçóôÿï());
				Assert.Equal(hold, received.èóàêâÿíàîàñùëüúí);
			}
		}

		[Fact]
		public void LeavingRemovesTheUserAndItsAircraftOnTheOtherSide()
		{
			NetPeer.Session();
			ushort aId = NetPeer.A.core.NodeId();
			uint created = NetPeer.CopyOfUserAircraft().þÿôôø;
			NetPeer.Ui(NetPeer.Main.DisconnectNetwork);
			// at once, well before a silent aircraft would time out (10 s)
			Assert.True(TestHost.WaitFor(() => !NetPeer.B.NodeInfo.ContainsKey(aId) && NetPeer.Main.sim.aircrafts.Find(o => o.îòõóçëéðö == aId) == null, 3), "A's user or aircraft is still listed");
			Assert.True(TestHost.WaitFor(() => NetPeer.InSimulator(created) == null, 3), "A's aircraft is still in the simulator");
		}

		[Fact]
		public void WeatherAndEventsPass()
		{
			NetPeer.Session();
			ðõä.éùáàöåÿõ copy = NetPeer.CopyOfUserAircraft();
			MainForm main = NetPeer.Main;
			string metar = "EGLL 141020Z 27015KT 9999 FEW030 08/03 Q1021";
			lock (main)
			{
				NetPeer.A.WriteWeatherUpdateMessage(metar);
				NetPeer.A.core.SendToAll();
				NetPeer.A.WriteEventMessage(main.sim.userAircraft.þÿôôø, (uint)ðõä.àçïìû.ðëëÿäàêøâç, 1234);
				NetPeer.A.core.SendToAll();
			}
			Assert.True(TestHost.WaitFor(() => copy.ûõóëÿ == metar), "the weather did not reach A's aircraft on B's side");
			Assert.True(TestHost.WaitFor(() => NetPeer.InSimulator(copy.þÿôôø).Events.Contains("RUDDER_SET=1234")), "the event did not reach A's aircraft in the simulator");
		}

		[Fact]
		public void WithControlTheOwnersAircraftIsStillSentAndThePilotsGoesToTheOwnerAsItsOwn()
		{
			NetPeer.Session();
			MainForm main = NetPeer.Main;
			ushort aId = NetPeer.A.core.NodeId(), bId = NetPeer.B.core.NodeId();
			ðõä.éùáàöåÿõ copy = NetPeer.CopyOfUserAircraft();
			// A grants B Control: A's own aircraft still reaches B, with fresh times
			lock (main)
			{
				NetPeer.A.sharedNode1 = bId;
			}
			Thread.Sleep(500);
			double time = copy.ðáçéõøúöñÿöû;
			Assert.True(TestHost.WaitFor(() => copy.ðáçéõøúöñÿöû > time + 1, 3), "A stopped sending its aircraft");

			// B grants A Control of B's aircraft, and A flies it: A's aircraft goes to B only, under net id 0
			int ownAsZero = 0;
			NetworkNode.ReceiveNotify receive = NetPeer.B.core.receiveNotify;
			NetPeer.B.core.receiveNotify = (ep, node, reader) =>
			{
				long at = reader.BaseStream.Position;
				// version, message 1 (Aircraft), net id
				if (node == aId && reader.ReadInt16() == 10016 && reader.ReadInt16() == 1 && reader.ReadUInt32() == 0)
				{
					ownAsZero++;
				}
				reader.BaseStream.Position = at;
				receive(ep, node, reader);
			};
			ðõä.ñêúîèùüçòîêèçûüï data = new ðõä.ñêúîèùüçòîêèçûüï();
			ðõä.éùáàöåÿõ flown;
			lock (main)
			{
				NetPeer.A.sharedNode1 = 0;
				NetPeer.B.sharedNode1 = aId;
				data.òôñïïûíã = main.sim.userAircraft.õúääçãøçêïû.òôñïïûíã;
				data.âééÿûñüïû = main.sim.userAircraft.õúääçãøçêïû.âééÿûñüïû;
				flown = main.sim.UpdateAircraft(bId, 44, true, true, "NET44", "Network Model", 1, 1.0, ref data, new ðõä.þôôæîéàîÿìøÿùêóùùåôîã());
			}
			try
			{
				Assert.True(TestHost.WaitFor(() => flown.èùøüèæððÿÿôùìêëüùñèé), "B's share byte did not reach A");
				lock (main)
				{
					Assert.True(main.sim.øéóéúèéçíÿííá(flown));
				}
				Assert.True(TestHost.WaitFor(() => ownAsZero > 2, 3), "the pilot's aircraft did not reach the owner");
				lock (main)
				{
					main.sim.òöáûùâþøöàïôá();
				}
				Thread.Sleep(300);
				int sent = ownAsZero;
				Thread.Sleep(1000);
				Assert.Equal(sent, ownAsZero);
			}
			finally
			{
				NetPeer.B.core.receiveNotify = receive;
				lock (main)
				{
					NetPeer.B.sharedNode1 = 0;
					main.sim.DeleteObject(bId, 44u);
				}
			}
		}

		[Fact]
		public void JoinWhereNothingAnswersStaysJoining()
		{
			NetPeer.Leave();
			NetPeer.B.Join(new IPEndPoint(IPAddress.Loopback, 16299));
			Thread.Sleep(3000);
			lock (NetPeer.Main)
			{
				Assert.Equal(NetworkNode.State.Joining, NetPeer.B.core.NodeState);
				Assert.False(NetPeer.B.core.IsConnected);
				Assert.Empty(NetPeer.B.NodeInfo);
				List<string> lines = NetPeer.Main.activitylog.Lines;
				int joining = lines.FindLastIndex(l => l.EndsWith("Joining network"));
				Assert.True(joining >= 0);
				Assert.DoesNotContain(lines.Skip(joining), l => l.EndsWith("Connected to network"));
			}
		}

		[Fact]
		public void MessagesOfAnOldVersionAreIgnoredAndBrokenOnesAreLogged()
		{
			NetPeer.Session();
			MainForm main = NetPeer.Main;
			ðõä.ùìøäîáôóïîúõíèóáùìøÿàù data = new ðõä.ùìøäîáôóïîúõíèóáùìøÿàù();
			data.òôñïïûíã = 0.9;
			Action<short> objectMessage = version => NetPeer.SendRaw(w =>
			{
				w.Write(version);
				w.Write((short)0);
				w.Write((uint)55);
				w.Write("Raw Object");
				w.Write((byte)1);
				w.Write(1.0);
				ðõä.Write(w, ref data);
			});
			objectMessage(10013);
			Thread.Sleep(500);
			lock (main)
			{
				Assert.Null(main.sim.aircrafts.Find(o => o.îòõóçëéðö == 4242));
			}
			objectMessage(10016);
			Assert.True(TestHost.WaitFor(() => main.sim.aircrafts.Find(o => o.îòõóçëéðö == 4242 && o.þêðíñ == 55) != null), "the object message of this version was not read");
			// cut short: the node reports that it failed to read it
			NetPeer.SendRaw(w => { w.Write((short)10016); w.Write((short)0); w.Write((short)1); });
			Assert.True(TestHost.WaitFor(() => main.activitylog.Lines.Any(l => l.Contains("Node failed to read message"))), "the broken message was not reported");
			// the sender removes its object
			NetPeer.SendRaw(w => { w.Write((short)10016); w.Write((short)15); w.Write((uint)55); });
			Assert.True(TestHost.WaitFor(() => main.sim.aircrafts.Find(o => o.îòõóçëéðö == 4242) == null), "the object was not removed");
		}

		[Fact]
		public void KeyNotOnTheListOfValidIdsIsResetAndTheCheckFails()
		{
			MainForm main = NetPeer.Main;
			Network b = NetPeer.B;
			FieldInfo sids = typeof(Network).GetField("sidsResult", BindingFlags.NonPublic | BindingFlags.Instance);
			FieldInfo vvv = typeof(Network).GetField("vvvResult", BindingFlags.NonPublic | BindingFlags.Instance);
			lock (main)
			{
				Settings.WriteInt32("Key1", 1234);
				Settings.WriteInt32("Key2", 5678);
				main.Key1 = 1234;
				main.Key2 = 5678;
				main.text3 = "unchecked";
				// the lists as fetched: ids, one a line
				sids.SetValue(b, new string[] { "0000BEEF", "12345678" });
				b.ReadMessages();
				Assert.Equal(0, Settings.ReadInt32("Key1", -1));
				Assert.Equal(0, Settings.ReadInt32("Key2", -1));
				Assert.Equal(JoinFS.Resources.Strings.private_url_text, main.text3);
				main.text3 = "unchecked";
				vvv.SetValue(b, new string[] { "1" });
				b.ReadMessages();
				Assert.Equal("", main.text3);
				Assert.Contains(main.activitylog.Lines, l => l.EndsWith("Check failed."));
				main.Key1 = 0;
				main.Key2 = 0;
			}
		}
	}
}
