// Database: the store MainForm.cs creates and ticks from its work thread (database.DoWork()). No file of the
// first commit holds it or says more than DoWork(), so it is the plainest thing its name and the code beside
// it imply: a record of the users met on the network (guid, nickname, first seen), read from and kept in
// Users.txt in the storage folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace JoinFS
{
	public class Database
	{
		const double Interval = 10.0;

		class Entry
		{
			public string nickname;
			public DateTime firstSeen;
		}

		MainForm main;
		string fileName;
		double nextTime;
		Dictionary<Guid, Entry> users = new Dictionary<Guid, Entry>();

		public Database(MainForm main)
		{
			this.main = main;
			fileName = Path.Combine(main.storageFolder, "Users.txt");
			try
			{
				if (File.Exists(fileName))
				{
					foreach (string line in File.ReadAllLines(fileName))
					{
						string[] part = line.Split('\t');
						Guid guid;
						long ticks;
						if (part.Length == 3 && Guid.TryParse(part[0], out guid) && long.TryParse(part[2], out ticks) && !users.ContainsKey(guid))
						{
							users.Add(guid, new Entry { nickname = part[1], firstSeen = new DateTime(ticks) });
						}
					}
				}
			}
			catch (Exception ex)
			{
				main.LogLine(ex.Message);
			}
		}

		public void DoWork()
		{
			if (main.CurrentTime < nextTime)
			{
				return;
			}
			nextTime = main.CurrentTime + Interval;

			bool changed = false;
			foreach (Network.UserInfo user in main.network.NodeInfo.Values)
			{
				if (user.guid == Guid.Empty || user.nickname.Length == 0)
				{
					continue;
				}
				Entry entry;
				if (!users.TryGetValue(user.guid, out entry))
				{
					users.Add(user.guid, new Entry { nickname = user.nickname, firstSeen = DateTime.Now });
					changed = true;
				}
				else if (!entry.nickname.Equals(user.nickname))
				{
					entry.nickname = user.nickname;
					changed = true;
				}
			}

			if (changed)
			{
				try
				{
					List<string> lines = new List<string>();
					foreach (KeyValuePair<Guid, Entry> user in users)
					{
						lines.Add(user.Key.ToString() + "\t" + user.Value.nickname.Replace('\t', ' ') + "\t" + user.Value.firstSeen.Ticks.ToString());
					}
					File.WriteAllLines(fileName, lines);
				}
				catch (Exception ex)
				{
					main.LogLine(ex.Message);
				}
			}
		}
	}
}
