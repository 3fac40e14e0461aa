using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JoinFS;
using Xunit;

namespace JoinFS.Tests
{
	/// <summary>
	/// The one real main window of the test run. It lives on its own thread, which pumps its messages all
	/// the time, so the simulator's message 1026 and the window's timers run as in the program. Tests call
	/// into it under lock(main), as the program's own threads do.
	/// </summary>
	internal static class TestHost
	{
		static MainForm main;
		static readonly object sync = new object();
		static string failure = "";
		static bool started;

		public static MainForm Main
		{
			get
			{
				lock (sync)
				{
					if (!started)
					{
						started = true;
						ManualResetEvent ready = new ManualResetEvent(false);
						Thread ui = new Thread(() =>
						{
							try
							{
								MainForm form = new MainForm();
								IntPtr handle = form.Handle;
								main = form;
								ready.Set();
								Application.Run();
							}
							catch (Exception e)
							{
								failure = e.ToString();
							}
						});
						ui.SetApartmentState(ApartmentState.STA);
						ui.IsBackground = true;
						ui.Start();
						ready.WaitOne(30000);
					}
					Assert.True(main != null, "the main window did not start " + failure);
					return main;
				}
			}
		}

		/// <summary>
		/// Polls the condition under the host's lock until it holds or the time is up.
		/// </summary>
		public static bool WaitFor(Func<bool> condition, double seconds = 10)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (true)
			{
				lock (Main)
				{
					if (condition())
					{
						return true;
					}
				}
				if (DateTime.Now > end)
				{
					return false;
				}
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// The shared window, connected to the simulator stand-in with the user's aircraft listed.
		/// </summary>
		public static MainForm Connected()
		{
			MainForm main = Main;
			lock (main)
			{
				main.sim.óÿûúóèìâèéïîèöñ();
			}
			Assert.True(WaitFor(() => main.sim.ðéâóîþñîü && main.sim.userAircraft != null && main.sim.userAircraft.ôöòéùøãü));
			return main;
		}

		/// <summary>
		/// A private field of the program's object.
		/// </summary>
		public static T Get<T>(object o, string field)
		{
			return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		/// <summary>
		/// Answers the next modal window that matches, from a timer on the UI thread (the timer ticks
		/// inside the window's own message loop). Gives up after 10 s; a failed answer closes it.
		/// </summary>
		public static void Answer(Func<Form, bool> match, Action<Form> answer)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			DateTime end = DateTime.Now.AddSeconds(10);
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().Concat(new[] { Form.ActiveForm }).FirstOrDefault(f => f != null && f.Visible && f.Modal && match(f));
				if (form != null || DateTime.Now > end)
				{
					timer.Stop();
					timer.Dispose();
				}
				if (form != null)
				{
					try
					{
						answer(form);
					}
					catch
					{
						form.Close();
					}
				}
			};
			timer.Start();
		}
	}
}
