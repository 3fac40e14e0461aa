// ActivityLog: the activity log MainForm.cs creates (MainForm.LogLine writes through it). No file of the
// first commit holds it; written from its caller: each line, with the time, goes to ActivityLog.txt in the
// storage folder, started afresh at each run; the last MainForm.MaxLogLines lines are kept in Lines (the
// monitor window shows them).
using System;
using System.Collections.Generic;
using System.IO;

namespace JoinFS
{
	public class ActivityLog
	{
		string fileName;
		public List<string> Lines = new List<string>();

		public ActivityLog(MainForm main)
		{
			fileName = Path.Combine(main.storageFolder, "ActivityLog.txt");
			try
			{
				File.WriteAllText(fileName, "");
			}
			catch (Exception)
			{
				fileName = null;
			}
		}

		public void Write(string text)
		{
			string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + text;
			Lines.Add(line);
			if (Lines.Count > MainForm.MaxLogLines)
			{
				Lines.RemoveAt(0);
			}
			if (fileName != null)
			{
				try
				{
					File.AppendAllText(fileName, line + Environment.NewLine);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
