using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JoinFS;
using JoinFS.Resources;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;

namespace JoinFS.Tests
{
	/// <summary>
	/// The recorder through the shared main window: Recorder, Record and Stop in the recorder window, File,
	/// Save recording and File, Open recording (their dialogs answered as a user would), playback into the
	/// simulator stand-in, and the prompt to save a recording not yet saved.
	/// </summary>
	public class RecorderTests
	{
		static MenuItem Menu(object form, string field)
		{
			return (MenuItem)form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
		}

		/// <summary>
		/// Clicks a menu on the window thread without waiting: the click may open a modal dialog.
		/// </summary>
		static IAsyncResult Click(MainForm main, MenuItem item)
		{
			return main.BeginInvoke(new Action(item.PerformClick));
		}

		/// <summary>
		/// View, Recorder, then Record in the recorder window; waits until it records for the given seconds.
		/// </summary>
		static void Record(MainForm main, double seconds)
		{
			Done(main, Click(main, Menu(main, "menuViewRecorder")));
			Done(main, Click(main, Menu(main.recorderForm, "menuRecord")));
			Assert.True(TestHost.WaitFor(() => main.recorder.recording && main.recorder.Length > seconds));
			Done(main, Click(main, Menu(main.recorderForm, "menuStop")));
			Assert.False(main.recorder.IsOpen);
		}

		static void Done(MainForm main, IAsyncResult click)
		{
			Assert.True(click.AsyncWaitHandle.WaitOne(10000), "the click did not return");
			main.EndInvoke(click);
		}

		/// <summary>
		/// Waits for a modal dialog the window thread opened, reading the open forms on that thread.
		/// </summary>
		static Form Dialog(MainForm main, Func<Form, bool> match, string what = "a dialog")
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (DateTime.Now < end)
			{
				Form form = (Form)main.Invoke(new Func<Form>(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && match(f))));
				if (form != null)
				{
					return form;
				}
				Thread.Sleep(50);
			}
			Assert.Fail("no dialog opened: " + what + "; open: " + (string)main.Invoke(new Func<string>(() => string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " '" + f.Text + "' " + f.Visible + " " + f.Modal)))));
			return null;
		}

		/// <summary>
		/// Answers a file dialog: types the path as the file name and presses its Open or Save button.
		/// </summary>
		static void ChooseFile(MainForm main, string path)
		{
			Form dialog = Dialog(main, f => All(f).OfType<ComboBox>().Any(c => c.DropDownStyle == ComboBoxStyle.DropDown), "a file dialog");
			main.Invoke(new Action(() =>
			{
				All(dialog).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				All(dialog).OfType<Button>().Single(b => b.Text == "Save" || b.Text == "Open").PerformClick();
			}));
		}

		static System.Collections.Generic.IEnumerable<Control> All(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control d in All(c))
				{
					yield return d;
				}
			}
		}

		/// <summary>
		/// Cancels any dialog a failed test left open and stops the recorder.
		/// </summary>
		static void Reset(MainForm main)
		{
			main.Invoke(new Action(() =>
			{
				main.recorderForm.Hide();
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				{
					form.DialogResult = DialogResult.Cancel;
				}
			}));
			lock (main)
			{
				main.recorder.Stop();
				foreach (Recorder.ãúä entry in main.recorder.entries)
				{
					main.sim.DeleteObject((ushort)0, entry.id);
				}
				main.recordingNotClosed = false;
			}
		}

		static string TempFile()
		{
			return Path.Combine(Path.GetTempPath(), "joinfs-recording-" + Guid.NewGuid().ToString("N") + ".jfs");
		}

		[Fact]
		public void RecordingOfTheUserAircraftIsSavedOpenedAgainAndPlaysBackAsAnAircraftThatMoves()
		{
			MainForm main = TestHost.Connected();
			string file = TempFile();
			try
			{
				string model;
				lock (main)
				{
					model = main.sim.userAircraft.ìèÿþàñëòìü;
				}
				Record(main, 2);
				Assert.True(main.recorder.entries.Single(e => e.model == model).count > 20);

				IAsyncResult save = Click(main, Menu(main, "menuFileSaveRecording"));
				ChooseFile(main, file);
				Done(main, save);
				Assert.True(new FileInfo(file).Length > 100);
				Assert.False(main.recordingNotClosed);
				System.Collections.Generic.List<Recorder.ãúä> recorded = main.recorder.entries;

				IAsyncResult open = Click(main, Menu(main, "menuFileOpenRecording"));
				ChooseFile(main, file);
				Done(main, open);
				ðõä.ãúä played = null;
				StandInObject inSim = null;
				Assert.True(TestHost.WaitFor(() =>
				{
					played = main.sim.aircrafts.Find(o => o.owner == ðõä.ãúä.Owner.íîåìôçãü && o.òêùåóàì);
					inSim = played != null ? SimConnect.StandInObjects.FirstOrDefault(o => o.Id == played.þÿôôø) : null;
					return inSim != null;
				}));
				lock (main)
				{
					Assert.True(main.recorder.IsPlaying);
					Assert.NotSame(recorded, main.recorder.entries);
					Assert.Equal(recorded.Select(e => e.model + e.count), main.recorder.entries.Select(e => e.model + e.count));
					Assert.Equal(model, inSim.Title);
				}
				// it flies the recorded track: eastwards, behind the user's aircraft, which flew it earlier
				double start = inSim.Longitude;
				Assert.True(TestHost.WaitFor(() => inSim.Longitude > start + 0.0005, 5));
				Assert.True(inSim.Longitude < SimConnect.StandInObjects[0].Longitude);
			}
			finally
			{
				Reset(main);
				File.Delete(file);
			}
		}

		[Fact]
		public void OpeningAFileThatIsNotARecordingIsRefusedWithAMessageAndTheRecordingIsKept()
		{
			MainForm main = TestHost.Connected();
			string text = TempFile(), empty = TempFile(), cut = TempFile();
			try
			{
				Record(main, 0.5);
				File.WriteAllText(text, "This is a text file, not a recording.\n");
				File.WriteAllBytes(empty, new byte[0]);
				MemoryStream whole = new MemoryStream();
				lock (main)
				{
					main.recorder.Write(new BinaryWriter(whole));
				}
				File.WriteAllBytes(cut, whole.ToArray().Take((int)whole.Length / 2).ToArray());
				System.Collections.Generic.List<Recorder.ãúä> kept = main.recorder.entries;
				double length = main.recorder.Length;

				foreach (string file in new[] { text, empty, cut })
				{
					IAsyncResult open = Click(main, Menu(main, "menuFileOpenRecording"));
					ChooseFile(main, file);
					Form error = Dialog(main, f => f.Text == "JoinFS: " + Strings.Error, "the refusal of " + File.ReadAllBytes(file).Length + " bytes");
					main.Invoke(new Action(() => error.DialogResult = DialogResult.OK));
					Done(main, open);
					lock (main)
					{
						Assert.Same(kept, main.recorder.entries);
						Assert.Equal(length, main.recorder.Length);
						Assert.False(main.recorder.IsOpen);
					}
				}
			}
			finally
			{
				Reset(main);
				File.Delete(text);
				File.Delete(empty);
				File.Delete(cut);
			}
		}

		[Fact]
		public void OnExitAnUnsavedRecordingIsOfferedForSavingAndASavedOneIsNot()
		{
			MainForm main = TestHost.Connected();
			string file = TempFile();
			try
			{
				Record(main, 0.5);

				// the prompt the main window gives when it closes
				IAsyncResult exit = main.BeginInvoke(new Action(main.PromptRecorderSave));
				Form ask = Dialog(main, f => f.Text == "JoinFS: " + Strings.Save, "the prompt");
				main.Invoke(new Action(() => ask.DialogResult = DialogResult.Yes));
				ChooseFile(main, file);
				Done(main, exit);
				Assert.True(new FileInfo(file).Length > 100);

				// saved: closing again asks nothing
				exit = main.BeginInvoke(new Action(main.PromptRecorderSave));
				Assert.True(exit.AsyncWaitHandle.WaitOne(2000), "asked again for a saved recording");
				main.EndInvoke(exit);
			}
			finally
			{
				Reset(main);
				File.Delete(file);
			}
		}
	}
}
