// Announcer: the part MainForm.cs creates and ticks from its work thread (announcer.DoWork()). No file of the
// first commit holds it or says more than DoWork(), so it is the plainest thing its name and the code beside
// it imply: it announces on the activity log, by nickname, each user who joins or leaves the session.
using System.Collections.Generic;

namespace JoinFS
{
	public class Announcer
	{
		const double Interval = 1.0;

		MainForm main;
		double nextTime;
		Dictionary<ushort, string> announced = new Dictionary<ushort, string>();

		public Announcer(MainForm main)
		{
			this.main = main;
		}

		public void DoWork()
		{
			if (main.CurrentTime < nextTime)
			{
				return;
			}
			nextTime = main.CurrentTime + Interval;

			foreach (KeyValuePair<ushort, Network.UserInfo> node in main.network.NodeInfo)
			{
				if (node.Value.nickname.Length > 0 && !announced.ContainsKey(node.Key))
				{
					announced.Add(node.Key, node.Value.nickname);
					main.LogLine(node.Value.nickname + " joined the session");
				}
			}

			List<ushort> left = new List<ushort>();
			foreach (KeyValuePair<ushort, string> node in announced)
			{
				if (!main.network.NodeInfo.ContainsKey(node.Key))
				{
					left.Add(node.Key);
				}
			}
			foreach (ushort id in left)
			{
				main.LogLine(announced[id] + " left the session");
				announced.Remove(id);
			}
		}
	}
}
