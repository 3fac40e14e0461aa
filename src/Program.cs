using System;
using System.Windows.Forms;

namespace JoinFS
{
	static class Program
	{
		/// <summary>
		/// The program's start: opens the main window
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}

		/// <summary>
		/// The web address for a page; the text given comes back as it is, nothing is decoded
		/// </summary>
		public static string GetUrl(string page, bool secure, int code)
		{
			return page;
		}
	}
}
