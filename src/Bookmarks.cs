using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace JoinFS
{
	/// <summary>
	/// Written for the build (no file held it): the user's bookmarked hubs, kept one a line as
	/// "name=address:port" in the file bookmarks.txt in the storage folder (a bookmark name may not
	/// hold '=', see BookmarkForm). The network layer probes each bookmark and writes its status here.
	/// </summary>
	public class Bookmarks
	{
		const string Filename = "bookmarks.txt";

		public class Bookmark
		{
			public string name = "";
			public string address = "";
			public ushort port = Network.DefaultPort;
			// the address resolved by the network layer
			public IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, Network.DefaultPort);
			// status, written by the network layer from the bookmark's replies
			public bool online;
			public double onlineTime;
			public bool hub;
			public ushort users;
			public ushort atc;
			public string atcAirport = "";
			public int atcLevel;
			public ushort planes;
			public ushort helicopters;
			public ushort carriers;
			public ushort vehicles;
		}

		MainForm main;

		public List<Bookmark> list = new List<Bookmark>();

		public List<Bookmark> List
		{
			get
			{
				return list;
			}
		}

		public Bookmarks(MainForm main)
		{
			this.main = main;
		}

		string FilePath
		{
			get
			{
				return Path.Combine(main.storageFolder, Filename);
			}
		}

		public void Load()
		{
			try
			{
				list.Clear();
				if (File.Exists(FilePath))
				{
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int split = line.IndexOf('=');
						if (split > 0)
						{
							Bookmark bookmark = new Bookmark();
							bookmark.name = line.Substring(0, split);
							string address = line.Substring(split + 1);
							int colon = address.LastIndexOf(':');
							ushort port;
							if (colon >= 0 && ushort.TryParse(address.Substring(colon + 1), out port))
							{
								bookmark.port = port;
								address = address.Substring(0, colon);
							}
							bookmark.address = address;
							IPAddress ip;
							if (IPAddress.TryParse(address, out ip))
							{
								bookmark.endPoint = new IPEndPoint(ip, bookmark.port);
							}
							list.Add(bookmark);
						}
					}
				}
			}
			catch (Exception ex)
			{
				main.MessageBoxAlert(ex.Message, "JoinFS: Bookmarks");
			}
		}

		public void Save()
		{
			try
			{
				List<string> lines = new List<string>();
				foreach (Bookmark bookmark in list)
				{
					lines.Add(bookmark.name + "=" + bookmark.address + ":" + bookmark.port);
				}
				File.WriteAllLines(FilePath, lines.ToArray());
			}
			catch (Exception ex)
			{
				main.LogLine(ex.Message);
			}
		}
	}
}
