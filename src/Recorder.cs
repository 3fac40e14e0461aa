using System;
using System.Collections.Generic;
using System.IO;

namespace JoinFS
{
	/// <summary>
	/// The recorder: keeps, with their times, the objects and the data passed to it while recording,
	/// plays them back through ðõä as objects owned by the recorder (user 0, ðõä.ãúä.Owner.íîåìôçãü),
	/// and saves and loads a recording. Written for this version from its callers (MainForm, Network,
	/// ðõä, whose key-A name for it is íîåìôçãü). The data of each record is kept in the form that
	/// ðõä's writers (Packers, Negotiator, NetData) give it, and read back with ðõä's readers.
	/// </summary>
	public class Recorder
	{
		/// <summary>
		/// A recorded object: what playback needs to create it again.
		/// </summary>
		public class ãúä
		{
			public uint id;
			public bool user;
			public bool plane;
			public string title = "";
			public string model = "";
			public int category;
			public int count;
		}

		/// <summary>
		/// What a record holds, in the order of Network.cs's messages.
		/// </summary>
		enum Kind : byte { Object, Aircraft, Position, Motion, Controls, Engines, Radio, Event, Variables };

		/// <summary>
		/// One record: its time from the start of the recording, its object and its data as written.
		/// </summary>
		class Item
		{
			public double time;
			public Kind kind;
			public ãúä entry;
			public byte[] data;
		}

		/// <summary>
		/// Oldest version of ðõä's data that a recording may hold.
		/// </summary>
		const short FirstVersion = 10001;

		MainForm main;

		public List<ãúä> entries = new List<ãúä>();
		List<Item> items = new List<Item>();
		uint nextId = 1;

		/// <summary>
		/// True while recording.
		/// </summary>
		public bool recording = false;
		bool playing = false;
		double startTime;
		int next;

		/// <summary>
		/// True once this recording has been played.
		/// </summary>
		public bool HasPlayed { get; private set; }

		/// <summary>
		/// True while the recorder records or plays.
		/// </summary>
		public bool IsOpen { get { return recording || playing; } }

		public bool IsPlaying { get { return playing; } }

		/// <summary>
		/// Length of the recording in seconds.
		/// </summary>
		public double Length { get { return items.Count > 0 ? items[items.Count - 1].time : 0.0; } }

		public Recorder(MainForm main)
		{
			this.main = main;
		}

		/// <summary>
		/// Start recording: a new recording, or more of this one when append is true.
		/// </summary>
		public void Start(bool append)
		{
			if (!append)
			{
				items.Clear();
				entries.Clear();
				nextId = 1;
				foreach (ðõä.ãúä obj in main.sim.aircrafts)
				{
					obj.öîÿïëþâöøíñ = null;
				}
			}
			startTime = main.CurrentTime - Length;
			playing = false;
			HasPlayed = false;
			recording = true;
			main.LogLine("Recording");
		}

		/// <summary>
		/// Stop recording or playing.
		/// </summary>
		public void Stop()
		{
			if (recording || playing)
			{
				main.LogLine(recording ? "Recording stopped" : "Playback stopped");
			}
			recording = false;
			playing = false;
		}

		/// <summary>
		/// Play the recording from its start.
		/// </summary>
		public void Play()
		{
			recording = false;
			playing = items.Count > 0;
			HasPlayed = true;
			startTime = main.CurrentTime;
			next = 0;
			main.LogLine("Playing recording of " + entries.Count + " objects, " + Length.ToString("F0") + " s");
		}

		/// <summary>
		/// Called from the work thread under the host's lock: while recording, give every object that
		/// is to be recorded its entry; while playing, pass on each record whose time has come.
		/// </summary>
		public void DoWork()
		{
			if (recording)
			{
				foreach (ðõä.ãúä obj in main.sim.aircrafts)
				{
					if (obj.öîÿïëþâöøíñ == null && obj.owner != ðõä.ãúä.Owner.íîåìôçãü && obj.íûóèëÿ)
					{
						ãúä entry = new ãúä();
						entry.id = nextId++;
						entry.model = obj.ìèÿþàñëòìü;
						entry.category = obj.çåøëâôèú;
						if (obj is ðõä.éùáàöåÿõ)
						{
							entry.title = (obj as ðõä.éùáàöåÿõ).ñûþäàñðò;
							entry.user = (obj as ðõä.éùáàöåÿõ).ùâöþ;
							entry.plane = obj is ðõä.ôèëüÿ;
						}
						entries.Add(entry);
						obj.öîÿïëþâöøíñ = entry;
					}
				}
			}
			else if (playing)
			{
				double now = main.CurrentTime - startTime;
				while (next < items.Count && items[next].time <= now)
				{
					try
					{
						Apply(items[next]);
					}
					catch (Exception ex)
					{
						main.LogLine("Playback: " + ex.Message);
					}
					next++;
				}
				if (next >= items.Count)
				{
					Stop();
				}
			}
		}

		/// <summary>
		/// Pass one record to ðõä, as the network passes the same data from another user.
		/// </summary>
		void Apply(Item item)
		{
			ðõä sim = main.sim;
			ãúä e = item.entry;
			double time = startTime + item.time;
			BinaryReader reader = new BinaryReader(new MemoryStream(item.data));
			short version = ðõä.ReservedId;
			switch (item.kind)
			{
				case Kind.Object:
					{
						ðõä.ùìøäîáôóïîúõíèóáùìøÿàù data = new ðõä.ùìøäîáôóïîúõíèóáùìøÿàù();
						ðõä.Read(version, reader, ref data);
						sim.UpdateObject((ushort)0, e.id, e.model, e.category, time, ref data);
					}
					break;
				case Kind.Aircraft:
					{
						ðõä.ñêúîèùüçòîêèçûüï data = new ðõä.ñêúîèùüçòîêèçûüï();
						ðõä.þôôæîéàîÿìøÿùêóùùåôîã extra = new ðõä.þôôæîéàîÿìøÿùêóùùåôîã();
						ðõä.Read(version, reader, ref data, extra);
						sim.UpdateAircraft((ushort)0, e.id, e.user, e.plane, e.title, e.model, e.category, time, ref data, extra);
					}
					break;
				case Kind.Position:
					{
						ðõä.çþàùþðÿíþë data = new ðõä.çþàùþðÿíþë();
						ðõä.çúâÿúãåéáãñâëìú extra = new ðõä.çúâÿúãåéáãñâëìú();
						ðõä.Read(version, reader, ref data, extra);
						sim.UpdateAircraft((ushort)0, e.id, ref data, extra, true, true, true);
					}
					break;
				case Kind.Motion:
					{
						ðõä.õîóøûçáçùëàêãíâ data = new ðõä.õîóøûçáçùëàêãíâ();
						ðõä.Read(version, reader, ref data);
						sim.UpdateAircraft((ushort)0, e.id, ref data);
					}
					break;
				case Kind.Controls:
					{
						ðõä.éòäëúðÿðïñëðâ data = new ðõä.éòäëúðÿðïñëðâ();
						ðõä.éôåèéõõññòììáçóôÿï extra = new ðõä.éôåèéõõññòììáçóôÿï();
						ðõä.Read(version, reader, ref data, extra);
						sim.ñàéæüôãççìûèëå((ushort)0, e.id, ref data, extra, true, true, true);
					}
					break;
				case Kind.Engines:
					{
						ðõä.åüøíçëêùñáîê data = new ðõä.åüøíçëêùñáîê();
						ðõä.Read(version, reader, ref data);
						sim.ñàéæüôãççìûèëå((ushort)0, e.id, ref data, true);
					}
					break;
				case Kind.Radio:
					{
						ðõä.ïïèåÿõèäâñôêâíö data = new ðõä.ïïèåÿõèäâñôêâíö();
						ðõä.Read(version, reader, ref data);
						sim.ñàéæüôãççìûèëå((ushort)0, e.id, ref data, true);
					}
					break;
				case Kind.Event:
					sim.ñàéæüôãççìûèëå((ushort)0, e.id, reader.ReadUInt32(), reader.ReadUInt32(), true);
					break;
				case Kind.Variables:
					{
						uint[] variables = new uint[4];
						ðõä.Read(version, reader, ref variables);
						sim.UpdateObject((ushort)0, e.id, ref variables);
					}
					break;
			}
		}

		/// <summary>
		/// Keep one record of an entry. The writer gives the record's data.
		/// </summary>
		void Add(ãúä entry, Kind kind, Action<BinaryWriter> write)
		{
			if (!recording || entry == null)
			{
				return;
			}
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			write(writer);
			writer.Flush();
			Item item = new Item();
			item.time = main.CurrentTime - startTime;
			item.kind = kind;
			item.entry = entry;
			item.data = stream.ToArray();
			items.Add(item);
			entry.count++;
		}

		public void Record(ãúä entry, double time, ref ðõä.ùìøäîáôóïîúõíèóáùìøÿàù data)
		{
			ðõä.ùìøäîáôóïîúõíèóáùìøÿàù copy = data;
			Add(entry, Kind.Object, w => ðõä.Write(w, ref copy));
		}

		public void Record(ãúä entry, double time, ref ðõä.ñêúîèùüçòîêèçûüï data, ðõä.þôôæîéàîÿìøÿùêóùùåôîã extra)
		{
			ðõä.ñêúîèùüçòîêèçûüï copy = data;
			Add(entry, Kind.Aircraft, w => ðõä.Write(w, ref copy, extra));
		}

		public void Record(ãúä entry, ref ðõä.çþàùþðÿíþë data, ðõä.çúâÿúãåéáãñâëìú extra)
		{
			ðõä.çþàùþðÿíþë copy = data;
			Add(entry, Kind.Position, w => ðõä.Write(w, ref copy, extra));
		}

		public void Record(ãúä entry, ref ðõä.õîóøûçáçùëàêãíâ data)
		{
			ðõä.õîóøûçáçùëàêãíâ copy = data;
			Add(entry, Kind.Motion, w => ðõä.Write(w, ref copy));
		}

		public void Record(ãúä entry, ref ðõä.éòäëúðÿðïñëðâ data, ðõä.éôåèéõõññòììáçóôÿï extra)
		{
			ðõä.éòäëúðÿðïñëðâ copy = data;
			Add(entry, Kind.Controls, w => ðõä.Write(w, ref copy, extra));
		}

		public void Record(ãúä entry, ref ðõä.åüøíçëêùñáîê data)
		{
			ðõä.åüøíçëêùñáîê copy = data;
			Add(entry, Kind.Engines, w => ðõä.Write(w, ref copy));
		}

		public void Record(ãúä entry, ref ðõä.ïïèåÿõèäâñôêâíö data)
		{
			ðõä.ïïèåÿõèäâñôêâíö copy = data;
			Add(entry, Kind.Radio, w => ðõä.Write(w, ref copy));
		}

		public void Record(ãúä entry, uint eventId, uint eventData)
		{
			Add(entry, Kind.Event, w => { w.Write(eventId); w.Write(eventData); });
		}

		public void Record(ãúä entry, ref uint[] variables)
		{
			uint[] copy = variables;
			Add(entry, Kind.Variables, w => ðõä.Write(w, ref copy));
		}

		/// <summary>
		/// Save the recording: ðõä's data version, the objects, then the records.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(ðõä.ReservedId);
			writer.Write(entries.Count);
			foreach (ãúä entry in entries)
			{
				writer.Write(entry.id);
				writer.Write(entry.user);
				writer.Write(entry.plane);
				writer.Write(entry.title);
				writer.Write(entry.model);
				writer.Write(entry.category);
			}
			writer.Write(items.Count);
			foreach (Item item in items)
			{
				writer.Write(item.time);
				writer.Write((byte)item.kind);
				writer.Write(item.entry.id);
				writer.Write(item.data);
			}
			writer.Flush();
		}

		/// <summary>
		/// Load a recording in place of this one. A file that is not a recording is refused with
		/// ðõä.ùùôëÿøìàòðöûë, and this recording is kept.
		/// </summary>
		public void Read(BinaryReader reader)
		{
			short version = 0;
			try
			{
				version = reader.ReadInt16();
			}
			catch (EndOfStreamException)
			{
			}
			if (version < FirstVersion || version > ðõä.ReservedId)
			{
				throw new ðõä.ùùôëÿøìàòðöûë("Not a recording, or a recording of an unknown version (" + version + ")");
			}

			List<ãúä> newEntries = new List<ãúä>();
			List<Item> newItems = new List<Item>();
			try
			{
				int entryCount = reader.ReadInt32();
				for (int i = 0; i < entryCount; i++)
				{
					ãúä entry = new ãúä();
					entry.id = reader.ReadUInt32();
					entry.user = reader.ReadBoolean();
					entry.plane = reader.ReadBoolean();
					entry.title = reader.ReadString();
					entry.model = reader.ReadString();
					entry.category = reader.ReadInt32();
					newEntries.Add(entry);
				}
				int itemCount = reader.ReadInt32();
				for (int i = 0; i < itemCount; i++)
				{
					Item item = new Item();
					item.time = reader.ReadDouble();
					item.kind = (Kind)reader.ReadByte();
					uint id = reader.ReadUInt32();
					item.entry = newEntries.Find(e => e.id == id);
					if (item.entry == null)
					{
						throw new ðõä.ùùôëÿøìàòðöûë("Invalid recording: record of unknown object " + id);
					}
					item.data = ReadData(version, item.kind, reader);
					item.entry.count++;
					newItems.Add(item);
				}
			}
			catch (EndOfStreamException)
			{
				throw new ðõä.ùùôëÿøìàòðöûë("Invalid recording: the file ends early");
			}

			recording = false;
			playing = false;
			HasPlayed = false;
			entries = newEntries;
			items = newItems;
			nextId = 1;
			foreach (ãúä entry in entries)
			{
				nextId = Math.Max(nextId, entry.id + 1);
			}
		}

		/// <summary>
		/// Read one record's data with ðõä's reader for the file's version, and keep it as the
		/// current writer writes it.
		/// </summary>
		static byte[] ReadData(short version, Kind kind, BinaryReader reader)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(stream);
			switch (kind)
			{
				case Kind.Object:
					{
						ðõä.ùìøäîáôóïîúõíèóáùìøÿàù data = new ðõä.ùìøäîáôóïîúõíèóáùìøÿàù();
						ðõä.Read(version, reader, ref data);
						ðõä.Write(w, ref data);
					}
					break;
				case Kind.Aircraft:
					{
						ðõä.ñêúîèùüçòîêèçûüï data = new ðõä.ñêúîèùüçòîêèçûüï();
						ðõä.þôôæîéàîÿìøÿùêóùùåôîã extra = new ðõä.þôôæîéàîÿìøÿùêóùùåôîã();
						ðõä.Read(version, reader, ref data, extra);
						ðõä.Write(w, ref data, extra);
					}
					break;
				case Kind.Position:
					{
						ðõä.çþàùþðÿíþë data = new ðõä.çþàùþðÿíþë();
						ðõä.çúâÿúãåéáãñâëìú extra = new ðõä.çúâÿúãåéáãñâëìú();
						ðõä.Read(version, reader, ref data, extra);
						ðõä.Write(w, ref data, extra);
					}
					break;
				case Kind.Motion:
					{
						ðõä.õîóøûçáçùëàêãíâ data = new ðõä.õîóøûçáçùëàêãíâ();
						ðõä.Read(version, reader, ref data);
						ðõä.Write(w, ref data);
					}
					break;
				case Kind.Controls:
					{
						ðõä.éòäëúðÿðïñëðâ data = new ðõä.éòäëúðÿðïñëðâ();
						ðõä.éôåèéõõññòììáçóôÿï extra = new ðõä.éôåèéõõññòììáçóôÿï();
						ðõä.Read(version, reader, ref data, extra);
						ðõä.Write(w, ref data, extra);
					}
					break;
				case Kind.Engines:
					{
						ðõä.åüøíçëêùñáîê data = new ðõä.åüøíçëêùñáîê();
						ðõä.Read(version, reader, ref data);
						ðõä.Write(w, ref data);
					}
					break;
				case Kind.Radio:
					{
						ðõä.ïïèåÿõèäâñôêâíö data = new ðõä.ïïèåÿõèäâñôêâíö();
						ðõä.Read(version, reader, ref data);
						ðõä.Write(w, ref data);
					}
					break;
				case Kind.Event:
					w.Write(reader.ReadUInt32());
					w.Write(reader.ReadUInt32());
					break;
				case Kind.Variables:
					{
						uint[] variables = new uint[4];
						ðõä.Read(version, reader, ref variables);
						ðõä.Write(w, ref variables);
					}
					break;
				default:
					throw new ðõä.ùùôëÿøìàòðöûë("Invalid recording: unknown record " + (byte)kind);
			}
			w.Flush();
			return stream.ToArray();
		}
	}
}
