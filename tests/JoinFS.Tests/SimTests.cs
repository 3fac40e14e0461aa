using System;
using System.Linq;
using System.Reflection;
using JoinFS;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;

namespace JoinFS.Tests
{
	public class SimTests
	{
		enum Request { Create, Remove }

		const double Deg = 180.0 / Math.PI;

		static StandInObject InSim(uint id)
		{
			return SimConnect.StandInObjects.FirstOrDefault(o => o.Id == id);
		}

		/// <summary>
		/// Lists an aircraft of user 7 as the network layer does, 'north' radians north of the user's aircraft.
		/// </summary>
		static ðõä.éùáàöåÿõ FromNetwork(MainForm main, uint netId, double north, double time, ref ðõä.ñêúîèùüçòîêèçûüï data)
		{
			lock (main)
			{
				// The new aircraft starts at the user's position with only the latitude offset, so
				// it appears close by; data keeps these values so callers can change them and send
				// them again.
				ðõä.èåì user = main.sim.userAircraft.õúääçãøçêïû;
				data.òôñïïûíã = user.òôñïïûíã + north;
				data.âééÿûñüïû = user.âééÿûñüïû;
				data.ôãëóíøúì = 1000;
				// Returns the listed aircraft at once; its simulator object appears later, on the
				// window's thread.
				return main.sim.UpdateAircraft(7, netId, true, true, "NET" + netId, "Network Model", 1, time, ref data, new ðõä.þôôæîéàîÿìøÿùêóùùåôîã());
			}
		}

		[Fact]
		public void ConnectListsTheUserAircraftWithTitlePositionAndState()
		{
			MainForm main = TestHost.Connected();
			StandInObject user = SimConnect.StandInObjects[0];
			// the state record carries the height above the ground, which the stand-in keeps at the altitude
			Assert.True(TestHost.WaitFor(() => Math.Abs(main.sim.userAircraft.ÿòòãåôôÿîô.ìçäåþú - user.Altitude) < 10 && Math.Abs(main.sim.userAircraft.ïõèëõøáà.ôãëóíøúì - user.Altitude) < 1));
			lock (main)
			{
				ðõä.éùáàöåÿõ aircraft = main.sim.userAircraft;
				Assert.Equal(ðõä.ãúä.Owner.öø, aircraft.owner);
				Assert.Equal(user.Title, aircraft.ìèÿþàñëòìü);
				Assert.Equal("STANDIN", aircraft.ñûþäàñðò);
				Assert.InRange(aircraft.ïõèëõøáà.òôñïïûíã * Deg - user.Latitude, -0.01, 0.01);
				Assert.True(main.sim.IsBroadcast(aircraft));
			}
		}

		[Fact]
		public void TickListsAnObjectTheSimulatorCreatesAndDelistsItWhenTheSimulatorRemovesIt()
		{
			MainForm main = TestHost.Connected();
			StandInObject user = SimConnect.StandInObjects[0];
			// A second client creates the aircraft outside the program, so the program learns of
			// it only through its own link.
			using (SimConnect other = new SimConnect("Other", IntPtr.Zero, 0, null, 0))
			{
				other.AICreateNonATCAircraft("Other Aircraft", "OTHER1", new SIMCONNECT_DATA_INITPOSITION { Latitude = user.Latitude + 0.05, Longitude = user.Longitude, Altitude = 2000 }, Request.Create);
				uint id = SimConnect.StandInObjects.Last(o => o.Title == "Other Aircraft").Id;
				Assert.True(TestHost.WaitFor(() => main.sim.aircrafts.Exists(o => o.þÿôôø == id && o.owner == ðõä.ãúä.Owner.ðõä && o.ìèÿþàñëòìü == "Other Aircraft" && o is ðõä.ôèëüÿ)));
				// delisted on the simulator's removal notice, well before the 10 s expiry would drop it
				other.AIRemoveObject(id, Request.Remove);
				// The 3 s limit is well under the 10 s expiry, so passing shows that the removal
				// notice did the delisting.
				Assert.True(TestHost.WaitFor(() => !main.sim.aircrafts.Exists(o => o.þÿôôø == id), 3));
			}
		}

		[Fact]
		public void NetworkAircraftIsCreatedInTheSimulatorFollowsItsPositionsAndLeaves()
		{
			MainForm main = TestHost.Connected();
			ðõä.ñêúîèùüçòîêèçûüï data = new ðõä.ñêúîèùüçòîêèçûüï();
			double time = main.CurrentTime;
			ðõä.éùáàöåÿõ aircraft = FromNetwork(main, 42, 0.0005, time, ref data);
			Assert.True(TestHost.WaitFor(() => aircraft.òêùåóàì && InSim(aircraft.þÿôôø) != null));
			uint id = aircraft.þÿôôø;
			Assert.Equal(aircraft.åùîõçèâíâñ, InSim(id).Title);
			Assert.InRange(InSim(id).Latitude - data.òôñïïûíã * Deg, -0.002, 0.002);

			// a later position moves it
			data.òôñïïûíã += 0.0005;
			lock (main)
			{
				// Same user and id, with a time one second later than the first update.
				main.sim.UpdateAircraft(7, 42, true, true, "NET42", "Network Model", 1, time + 1, ref data, new ðõä.þôôæîéàîÿìøÿùêóùùåôîã());
			}
			double target = data.òôñïïûíã * Deg;
			Assert.True(TestHost.WaitFor(() => Math.Abs(InSim(id).Latitude - target) < 0.002));

			// removed by its user, it leaves the list and the simulator
			lock (main)
			{
				// The casts select the overload that takes a ushort user and a uint id.
				main.sim.DeleteObject((ushort)7, 42u);
			}
			Assert.True(TestHost.WaitFor(() => InSim(id) == null && !main.sim.aircrafts.Exists(o => o.îòõóçëéðö == 7)));
		}

		[Fact]
		public void NetworkObjectIsCreatedWithItsModelAndAgainWhenTheModelChanges()
		{
			MainForm main = TestHost.Connected();
			ðõä.ùìøäîáôóïîúõíèóáùìøÿàù update = new ðõä.ùìøäîáôóïîúõíèóáùìøÿàù();
			ðõä.ãúä obj;
			lock (main)
			{
				update.òôñïïûíã = main.sim.userAircraft.õúääçãøçêïû.òôñïïûíã + 0.0005;
				update.âééÿûñüïû = main.sim.userAircraft.õúääçãøçêïû.âééÿûñüïû;
				obj = main.sim.UpdateObject(7, 44, "Ferry", 1, main.CurrentTime, ref update);
			}
			Assert.True(TestHost.WaitFor(() => obj.òêùåóàì && InSim(obj.þÿôôø) != null));
			uint first = obj.þÿôôø;
			// The finally clause deletes object 44 even when an assertion fails, so later tests do
			// not find it.
			try
			{
				// its user changes the model: the simulator object is made again with the new one
				lock (main)
				{
					main.sim.UpdateObject(7, 44, "Tug", 1, main.CurrentTime, ref update);
				}
				// An id other than first shows the simulator object was made again rather than
				// renamed.
				Assert.True(TestHost.WaitFor(() => obj.òêùåóàì && obj.þÿôôø != first && InSim(obj.þÿôôø) != null));
				string sub;
				Substitution.Type type;
				lock (main)
				{
					main.substitution.Match("Tug", 1, out sub, out type);
					Assert.Equal("Tug", obj.ìèÿþàñëòìü);
					Assert.Equal(sub, InSim(obj.þÿôôø).Title);
				}
			}
			finally
			{
				lock (main)
				{
					main.sim.DeleteObject((ushort)7, 44u);
				}
			}
		}

		[Fact]
		public void WeatherIsSetInTheSimulatorAndReadBack()
		{
			MainForm main = TestHost.Connected();
			lock (main)
			{
				main.sim.íëöëàéøõëøôîðìûùìïòìö("EGLL 141200Z 31022KT 9999 FEW030 15/10 Q1009");
				// the weather scan is due once a minute: make it due now
				typeof(ðõä).GetField("îãÿêäïèòêèñôäáüøòâ", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main.sim, 0.0);
			}
			// Only the wind group is waited for; the whole report is then compared as stored.
			Assert.True(TestHost.WaitFor(() => main.sim.userAircraft.æüüá == "31022KT"));
			lock (main)
			{
				Assert.Equal("EGLL 141200Z 31022KT 9999 FEW030 15/10 Q1009", main.sim.userAircraft.ûõóëÿ);
			}
		}

		[Fact]
		public void TakeoverFliesTheUserAircraftAsTheSharedOneAndRestoresIt()
		{
			MainForm main = TestHost.Connected();
			StandInObject user = SimConnect.StandInObjects[0];
			double savedLatitude = user.Latitude;
			ðõä.ñêúîèùüçòîêèçûüï data = new ðõä.ñêúîèùüçòîêèçûüï();
			double time = main.CurrentTime;
			ðõä.éùáàöåÿõ shared = FromNetwork(main, 43, 0.002, time, ref data);
			Assert.True(TestHost.WaitFor(() => shared.òêùåóàì));
			lock (main)
			{
				main.sim.UpdateAircraft(7, 43, true, true, "NET43", "Network Model", 1, time + 1, ref data, new ðõä.þôôæîéàîÿìøÿùêóùùåôîã());
				// Success here makes shared the aircraft being flown.
				Assert.True(main.sim.øéóéúèéçíÿííá(shared));
				Assert.Same(shared, main.sim.flyingAircraft);
			}
			double sharedLatitude = data.òôñïïûíã * Deg;
			// 0.002 rad is about 0.11 degrees north, far beyond the 0.01 tolerance, so the move is
			// unmistakable.
			Assert.True(TestHost.WaitFor(() => Math.Abs(user.Latitude - sharedLatitude) < 0.01));

			lock (main)
			{
				// Ending the takeover clears flyingAircraft and brings the user aircraft back to
				// its saved latitude.
				main.sim.òöáûùâþøöàïôá();
				Assert.Null(main.sim.flyingAircraft);
			}
			Assert.True(TestHost.WaitFor(() => Math.Abs(user.Latitude - savedLatitude) < 0.01));

			// sharing the cockpit later does not put the aircraft back where the takeover left it
			lock (main)
			{
				main.network.sharedNode1 = 7;
			}
			// The 1 s wait must fail: the user aircraft stays put.
			Assert.False(TestHost.WaitFor(() => Math.Abs(user.Latitude - sharedLatitude) < 0.01, 1));
			lock (main)
			{
				// Reset so later tests do not share the cockpit, then remove aircraft 43.
				main.network.sharedNode1 = 0;
				main.sim.DeleteObject((ushort)7, 43u);
			}
		}

		[Fact]
		public void WithoutSimulatorOrForUnknownIdsNothingIsSent()
		{
			MainForm main = TestHost.Connected();
			lock (main)
			{
				// The count taken first shows that calls for an unknown id add nothing to the
				// list.
				int count = main.sim.aircrafts.Count;
				// an id nobody listed
				Assert.Null(main.sim.ñàéæüôãççìûèëå(9, 999, 1u, 0u, true));
				ðõä.çþàùþðÿíþë surfaces = new ðõä.çþàùþðÿíþë();
				Assert.Null(main.sim.UpdateAircraft(9, 999, ref surfaces, new ðõä.çúâÿúãåéáãñâëìú(), true, true, true));
				main.sim.DeleteObject((ushort)9, 999u);
				Assert.Equal(count, main.sim.aircrafts.Count);

				// a link that never connected lists what the network sends but creates nothing
				ðõä idle = new ðõä(main);
				ðõä.ñêúîèùüçòîêèçûüï data = new ðõä.ñêúîèùüçòîêèçûüï();
				ðõä.éùáàöåÿõ aircraft = idle.UpdateAircraft(9, 1, true, true, "NET1", "Network Model", 1, 1.0, ref data, new ðõä.þôôæîéàîÿìøÿùêóùùåôîã());
				idle.ùõúðàù();
				Assert.False(idle.ðéâóîþñîü);
				Assert.Contains(aircraft, idle.aircrafts);
				Assert.False(aircraft.òêùåóàì);
			}
		}
	}
}
