using System;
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
	}
}
