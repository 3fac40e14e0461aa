using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JoinFS;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;

namespace JoinFS.Tests
{
	/// <summary>
	/// Model matching through the shared main window: File, Scan models over a simulator folder of sample
	/// aircraft, the match of other users' models, File, Edit model match and the single picker it opens.
	/// </summary>
	public class MatchingTests
	{
		const string Red = "Test Cessna 172 Red", Blue = "Test Cessna 172 Blue", Jet = "Test Boeing 737-800";
		static readonly int JetType = Substitution.GetTypeRole("Twin Engine Jet");
		static string simulatorFolder;

		/// <summary>
		/// Writes a simulator folder with two aircraft (three models) and scans it with File, Scan models.
		/// </summary>
		static MainForm Scanned()
		{
			MainForm main = TestHost.Main;
			string folder = Path.Combine(Path.GetTempPath(), "joinfs-models-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "SimObjects", "Airplanes", "C172"));
			Directory.CreateDirectory(Path.Combine(folder, "SimObjects", "Airplanes", "B737"));
			File.WriteAllText(Path.Combine(folder, "SimObjects", "Airplanes", "C172", "aircraft.cfg"),
				"[General]\nui_manufacturer=\"Cessna\"\nui_typerole=\"Single Engine Prop\"\n\n" +
				"[fltsim.0]\ntitle=" + Red + "\nui_type=Cessna 172\nui_variation=Red // paint\n\n" +
				"[fltsim.1]\ntitle=" + Blue + "\nui_type=\"Cessna 172\"\nui_variation=\"Blue\"\n\n" +
				"[SMOKESYSTEM]\nsmoke.0=Wing, -0.3, 0, 0, fx_smoke_w\nsmoke.1=Wing, 0.3, 0, 0, fx_smoke_w\n");
			File.WriteAllText(Path.Combine(folder, "SimObjects", "Airplanes", "B737", "Aircraft.cfg"),
				"[fltsim.0]\ntitle=" + Jet + "\nui_manufacturer=Boeing\nui_type=737-800\nui_variation=House\nui_typerole=Twin Engine Jet\n");
			Settings.WriteString(Substitution.FolderSetting, folder);
			simulatorFolder = folder;
			main.Invoke(new Action(Menu(main, "menuFileScanModels").PerformClick));
			return main;
		}

		/// <summary>
		/// Forgets the scan and the substitutions, in memory and in the storage folder.
		/// </summary>
		static void Forget(MainForm main)
		{
			// a dialog a failed test left open is cancelled, so it blocks no later test
			main.Invoke(new Action(() =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				{
					form.DialogResult = DialogResult.Cancel;
				}
			}));
			lock (main)
			{
				main.substitution.substitutions.Clear();
				main.substitution.Save();
				main.substitution.Clear();
				File.Delete(Path.Combine(main.storageFolder, "models.txt"));
			}
			Directory.Delete(simulatorFolder, true);
		}

		static MenuItem Menu(MainForm main, string field)
		{
			return (MenuItem)typeof(MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
		}

		/// <summary>
		/// Lists an aircraft of user 8 as the network layer does, just north of the user's aircraft.
		/// </summary>
		static ðõä.éùáàöåÿõ FromNetwork(MainForm main, uint netId, string model, int typerole)
		{
			lock (main)
			{
				ðõä.ñêúîèùüçòîêèçûüï data = new ðõä.ñêúîèùüçòîêèçûüï();
				ðõä.èåì user = main.sim.userAircraft.õúääçãøçêïû;
				data.òôñïïûíã = user.òôñïïûíã + 0.0005 * netId;
				data.âééÿûñüïû = user.âééÿûñüïû;
				data.ôãëóíøúì = 1000;
				return main.sim.UpdateAircraft(8, netId, true, true, "MATCH" + netId, model, typerole, main.CurrentTime, ref data, new ðõä.þôôæîéàîÿìøÿùêóùùåôîã());
			}
		}

		static string InSimTitle(ðõä.ãúä obj)
		{
			StandInObject o = SimConnect.StandInObjects.FirstOrDefault(s => obj.òêùåóàì && s.Id == obj.þÿôôø);
			return o != null ? o.Title : null;
		}

		/// <summary>
		/// Waits for a dialog the window thread opened, reading the open forms on that thread.
		/// </summary>
		static T Dialog<T>(MainForm main, Func<T, bool> match) where T : Form
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (DateTime.Now < end)
			{
				T form = (T)main.Invoke(new Func<T>(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && match(f))));
				if (form != null)
				{
					return form;
				}
				Thread.Sleep(50);
			}
			Assert.Fail("no " + typeof(T).Name + " opened");
			return null;
		}

		static C Find<C>(Form form, string name) where C : Control
		{
			return (C)form.Controls.Find(name, true).Single();
		}

		[Fact]
		public void ScanModelsReadsTitlesTypesVariationsAndSmokeAndKeepsThemForTheNextStart()
		{
			MainForm main = Scanned();
			try
			{
				lock (main)
				{
					Substitution s = main.substitution;
					Assert.Equal(new[] { Jet, Blue, Red }, s.models.Select(m => m.title).OrderBy(t => t, StringComparer.Ordinal));
					Substitution.Model red = s.models.Single(m => m.title == Red);
					// [General] gives what a [fltsim.N] section leaves out; quotes and comments are dropped
					Assert.Equal("Cessna", red.manufacturer);
					Assert.Equal("Cessna 172", red.type);
					Assert.Equal("Red", red.variation);
					Assert.Equal(Substitution.GetTypeRole("Single Engine Prop"), red.typerole);
					Assert.Equal("Blue", s.models.Single(m => m.title == Blue).variation);
					Assert.Equal(JetType, s.GetModelType(Jet));
					Assert.Equal(2, s.ñâñøþâûêëôíâã(Blue));
					Assert.Equal(0, s.ñâñøþâûêëôíâã(Jet));
					Assert.Equal(0, s.ñâñøþâûêëôíâã("Not Installed"));

					// the simulator's next connection loads the scan from the storage folder
					s.Load();
					Assert.Equal(3, s.models.Count);
					Assert.Equal("737-800", s.models.Single(m => m.title == Jet).type);
					Assert.Equal(2, s.ñâñøþâûêëôíâã(Red));
				}
			}
			finally
			{
				Forget(main);
			}
		}

		[Fact]
		public void MatchTakesTheSubstitutionThenTheModelThenItsTypeThenTheDefaultAndKeepsTheTitleWithoutModels()
		{
			MainForm main = Scanned();
			try
			{
				lock (main)
				{
					Substitution s = main.substitution;
					string title;
					Substitution.Type type;
					s.Match(Jet, JetType, out title, out type);
					Assert.Equal(Jet, title);
					Assert.Equal(Substitution.Type.None, type);
					s.Match("Other 747", JetType, out title, out type);
					Assert.Equal(Jet, title);
					Assert.Equal(Substitution.Type.Auto, type);
					// no model of its type: the default is a 172
					s.Match("Other Glider", Substitution.GetTypeRole("Glider"), out title, out type);
					Assert.Equal(Red, title);
					Assert.Equal(Substitution.Type.Default, type);

					// the user's substitution comes first, even for an installed model, and is kept across a start
					s.substitutions[Jet] = s.models.Single(m => m.title == Blue);
					s.Save();
					s.Load();
					s.Match(Jet, JetType, out title, out type);
					Assert.Equal(Blue, title);
					Assert.Equal(Substitution.Type.Substitute, type);

					// the simulator has gone: no models, so a title is kept as it is; substitutions stay
					s.Clear();
					s.Match("Other 747", JetType, out title, out type);
					Assert.Equal("Other 747", title);
					Assert.Equal(Substitution.Type.None, type);
					s.Match(Jet, JetType, out title, out type);
					Assert.Equal(Blue, title);
					Assert.Equal(Substitution.Type.Substitute, type);
				}
			}
			finally
			{
				Forget(main);
			}
		}

		[Fact]
		public void RemoteAircraftIsCreatedWithItsInstalledModelOrElseTheMatchedOne()
		{
			Scanned();
			MainForm main = TestHost.Connected();
			try
			{
				ðõä.éùáàöåÿõ installed = FromNetwork(main, 1, Jet, JetType);
				ðõä.éùáàöåÿõ other = FromNetwork(main, 2, "Other 747", JetType);
				Assert.True(TestHost.WaitFor(() => InSimTitle(installed) != null && InSimTitle(other) != null));
				lock (main)
				{
					Assert.Equal(Jet, InSimTitle(installed));
					Assert.Equal(Substitution.Type.None, installed.matchType);
					Assert.Equal(Jet, InSimTitle(other));
					Assert.Equal(Substitution.Type.Auto, other.matchType);
					Assert.Equal("Other 747", other.ìèÿþàñëòìü);
				}
			}
			finally
			{
				lock (main)
				{
					main.sim.DeleteObject((ushort)8, 1u);
					main.sim.DeleteObject((ushort)8, 2u);
				}
				Forget(main);
			}
		}

		[Fact]
		public void SinglePickerSetsTheSubstitutionSavesItAndTheAircraftIsCreatedAgainWithIt()
		{
			Scanned();
			MainForm main = TestHost.Connected();
			try
			{
				ðõä.éùáàöåÿõ other = FromNetwork(main, 3, "Other 747", JetType);
				Assert.True(TestHost.WaitFor(() => InSimTitle(other) == Jet));

				// the picker is modal: it runs on the window thread as a click opens it, and is answered from here
				IAsyncResult picked = main.BeginInvoke(new Func<bool>(() => main.substitution.Substitute("Other 747", JetType)));
				EditSingleMatchingForm picker = Dialog<EditSingleMatchingForm>(main, f => true);
				main.Invoke(new Action(() =>
				{
					// it opens on the current match
					Assert.Equal("Other 747", Find<TextBox>(picker, "Text_Replace").Text);
					Assert.Equal(Jet, picker.GetSubstituteTitle());
					Find<TextBox>(picker, "Text_Filter").Text = "cessna";
					Assert.Equal("Cessna 172", Find<ComboBox>(picker, "Combo_Type").Text);
					Find<ComboBox>(picker, "Combo_Variation").SelectedItem = "Blue";
					Assert.Equal(Blue, picker.GetSubstituteTitle());
					Find<Button>(picker, "Button_OK").PerformClick();
				}));
				Assert.True(picked.AsyncWaitHandle.WaitOne(10000));
				Assert.True((bool)main.EndInvoke(picked));

				Assert.True(TestHost.WaitFor(() => InSimTitle(other) == Blue));
				lock (main)
				{
					Assert.Equal(Substitution.Type.Substitute, other.matchType);
					main.substitution.Load();
					Assert.Equal(Blue, main.substitution.substitutions["Other 747"].title);
				}
			}
			finally
			{
				lock (main)
				{
					main.sim.DeleteObject((ushort)8, 3u);
				}
				Forget(main);
			}
		}

		[Fact]
		public void EditModelMatchListsTheSubstitutionsAndRemovesOne()
		{
			Scanned();
			MainForm main = TestHost.Connected();
			try
			{
				lock (main)
				{
					main.substitution.substitutions["Other 747"] = main.substitution.models.Single(m => m.title == Jet);
					main.substitution.substitutions["Other Glider"] = main.substitution.models.Single(m => m.title == Red);
					main.substitution.Save();
				}
				EditAllMatchingForm edit = main.modelMatch;
				DataGridView grid = Find<DataGridView>(edit, "DataGrid_Substitutions");
				main.Invoke(new Action(Menu(main, "menuFileEditModelMatch").PerformClick));
				main.Invoke(new Action(() =>
				{
					Assert.True(edit.Visible);
					Assert.Equal(new[] { "Other 747", Jet, "Other Glider", Red },
						grid.Rows.Cast<DataGridViewRow>().SelectMany(r => new[] { (string)r.Cells[0].Value, (string)r.Cells[1].Value }));
					grid.Rows[1].Selected = true;
				}));

				// Remove asks first; answered Yes from here
				IAsyncResult removed = main.BeginInvoke(new Action(Find<Button>(edit, "Button_Remove").PerformClick));
				Form ask = Dialog<Form>(main, f => f.Text == "JoinFS: Substitution");
				main.Invoke(new Action(() => ask.DialogResult = DialogResult.Yes));
				Assert.True(removed.AsyncWaitHandle.WaitOne(10000));

				main.Invoke(new Action(() =>
				{
					Assert.Equal(new[] { "Other 747" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
					edit.Hide();
				}));
				lock (main)
				{
					main.substitution.Load();
					Assert.Equal(new[] { "Other 747" }, main.substitution.substitutions.Keys);
				}
			}
			finally
			{
				Forget(main);
			}
		}
	}
}
