using System.Drawing;

namespace JoinFS
{
	/// <summary>
	/// Written for the build (no file held them): the cell colours the list windows share. Online
	/// and offline are the colours MainForm and BookmarksForm use for the same states.
	/// </summary>
	public static class Colours
	{
		public static Color onlineBackColor = Color.Lime;
		public static Color onlineForeColor = SystemColors.ControlText;
		public static Color offlineBackColor = Color.DarkOrange;
		public static Color offlineForeColor = SystemColors.HighlightText;

		// aircraft held on the ground at the local terrain height
		public static Color atopGroundBackColor = Color.Khaki;
		public static Color atopGroundForeColor = SystemColors.ControlText;
		// the aircraft whose cockpit the user is in
		public static Color spectatorBackColor = Color.LightSkyBlue;
		public static Color spectatorForeColor = SystemColors.ControlText;
		public static Color defaultBackColor = SystemColors.Window;
		public static Color defaultForeColor = SystemColors.ControlText;
	}
}
