/*
 * Keeps a node blacklist and a node whitelist, each a set of node GUIDs and IP addresses, plus
 * sets of banned and requested callsigns, and stores all four in one binary file in the storage
 * folder. Dictionaries whose bool values are never read serve as sets, so adds and removes check
 * membership first and repeats do nothing. Methods taking a node id look the node up through the
 * network while holding the main form's lock, and use its address only when IP logging is on.
 * Every public add or remove rewrites the whole file through Save, and Load reads it back in the
 * order Save writes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Net;

namespace JoinFS
{
    public class Log
    {
		/// <summary>
		/// The full path is the storage folder, a backslash, then this name.
		/// </summary>
		private const string Filename = "log.dat";
		private MainForm thisJoinFS;

		/// <summary>
		/// A node counts as listed if either its GUID or its address is present.
		/// </summary>
		private stLog Blacklist = new stLog();
		private stLog _WhiteList = new stLog();
		private stLogStrings _BannedCallsigns = new stLogStrings();
		private stLogStrings _RequestedCallsigns = new stLogStrings();

        public Log(MainForm joinfs)
        {
			this.thisJoinFS = joinfs;
		}

		/// <summary>
		/// Records the node's GUID unless the network reports Guid.Empty for it, and records its
		/// address only when IP logging is on and the address lookup succeeds.
		/// </summary>
		private void _Add(stLog log, ushort id)
        {
			lock(thisJoinFS)
			{
				Guid guid = thisJoinFS.network.GetNodeGuid(id);
				if (!guid.Equals(Guid.Empty) && !log.Guid.ContainsKey(guid))
					log.Guid.Add(guid, false);

				if (thisJoinFS.network.core.bLogIP)
				{
					IPEndPoint ep;
					if (thisJoinFS.network.core.GetAddress(id, out ep) && !log.IP.ContainsKey(ep.Address))
						log.IP.Add(ep.Address, false);
				}
			}
        }

		private void _Add(stLog log, ref Guid guid)
		{
			if (!guid.Equals(Guid.Empty) && !log.Guid.ContainsKey(guid))
				log.Guid.Add(guid, false);
		}
		private void _Add(stLog log, IPAddress address)
        {
			if (!log.IP.ContainsKey(address))
				log.IP.Add(address, false);
		}

        /// <summary>
        /// Removes by the node's current GUID and, with IP logging on, its current address, so an
        /// entry stored under an address the node no longer uses stays in the list.
        /// </summary>
        private void _Remove(stLog log, ushort id)
        {
			lock(thisJoinFS)
			{
				Guid guid = thisJoinFS.network.GetNodeGuid(id);
				if (log.Guid.ContainsKey(guid))
					log.Guid.Remove(guid);

				if (thisJoinFS.network.core.bLogIP)
				{
					IPEndPoint ep;
					if (thisJoinFS.network.core.GetAddress(id, out ep) && log.IP.ContainsKey(ep.Address))
						log.IP.Remove(ep.Address);
				}
			}
		}
		private void _Remove(stLog log, ref Guid guid)
		{
			if (log.Guid.ContainsKey(guid))
				log.Guid.Remove(guid);
		}
		private void _Remove(stLog log, IPAddress address)
        {
			if (log.IP.ContainsKey(address))
				log.IP.Remove(address);
		}

        /// <summary>
        /// A GUID match returns true before the address is checked; with IP logging off a node
        /// listed only by address is not matched.
        /// </summary>
        private bool _Contains(stLog log, ushort id)
        {
			lock(thisJoinFS)
			{
				if (log.Guid.ContainsKey(thisJoinFS.network.GetNodeGuid(id)))
					return true;
				if (thisJoinFS.network.core.bLogIP)
				{
					IPEndPoint ep;
					if (thisJoinFS.network.core.GetAddress(id, out ep) && log.IP.ContainsKey(ep.Address))
						return true;
				}
			}

			return false;
        }
		private bool _Contains(stLog log, ref Guid guid)
		{
			return log.Guid.ContainsKey(guid);
		}
		private bool _Contains(stLog log, IPAddress address)
        {
			return log.IP.ContainsKey(address);
        }

        /// <summary>
        /// The users window (when open) is refreshed after the entry is added, so a banned node does
        /// not stay listed as before; the change is then saved.
        /// </summary>
        public void BlacklistAdd(ushort id)
		{
			_Add(Blacklist, id);
			lock(thisJoinFS)
			{
				thisJoinFS.usersForm?.UpdateList();
			}
			Save();
		}

		/// <summary>
		/// Unlike the id overload, adding by GUID or address does not refresh the users window.
		/// </summary>
		public void BlacklistAdd(ref Guid guid)
		{
			_Add(Blacklist, ref guid);
			Save();
		}

		public void BlacklistAdd(IPAddress address)
        {
			_Add(Blacklist, address);
			Save();
		}

		public void BlacklistRemove(ushort id)
		{
			_Remove(Blacklist, id);
			Save();
		}

		public void BlacklistRemove(ref Guid guid)
		{
			_Remove(Blacklist, ref guid);
			Save();
		}

        public void BlacklistRemove(IPAddress address)
        {
			_Remove(Blacklist, address);
			Save();
		}

        public bool BlacklistContains(ushort id)
		{
			return _Contains(Blacklist, id);
		}

		public bool BlacklistContains(ref Guid guid)
		{
			return _Contains(Blacklist, ref guid);
		}

		public bool BlacklistContains(IPAddress address)
        {
			return _Contains(Blacklist, address);
        }

		/// <summary>
		/// The whitelist has only id-based operations.
		/// </summary>
		public void WhitelistAdd(ushort id)
		{
			_Add(_WhiteList, id);
			Save();
		}

        public void WhitelistRemove(ushort id)
		{
			_Remove(_WhiteList, id);
			Save();
		}

        public bool WhitelistContains(ushort id)
		{
			return _Contains(_WhiteList, id);
		}

		/// <summary>
		/// The users window is refreshed before the change is saved, as for a blacklisted node id.
		/// </summary>
		public void AddBannedCallsign(string callsign)
		{
			_BannedCallsigns.Add(callsign);
			lock(thisJoinFS)
			{
				thisJoinFS.usersForm?.UpdateList();
			}
			Save();
		}

        public void RemoveBannedCallsign(string callsign)
		{
			_BannedCallsigns.Remove(callsign);
			Save();
		}

        /// <summary>
        /// The dictionary uses its default ordinal comparison, so callsigns that differ only in
        /// case are separate entries.
        /// </summary>
        public bool ContainsBannedCallsign(string callsign)
		{
			return _BannedCallsigns.Contains(callsign);
        }

        public void AddRequestedCallsign(string callsign)
        {
			_RequestedCallsigns.Add(callsign);
			Save();
        }

        public void RemoveRequestedCallsign(string callsign)
        {
			_RequestedCallsigns.Remove(callsign);
			Save();
        }

        public bool ContainsRequestedCallsign(string callsign)
        {
            return _RequestedCallsigns.Contains(callsign);
        }

		public void Load()
		{
			BinaryReader file;
			try
			{
				// If the file does not exist, the sets in memory are left unchanged.
				if (File.Exists(thisJoinFS.storageFolder + @"\" + Filename))
				{
					Blacklist.Clear();
					_WhiteList.Clear();
					_BannedCallsigns.Clear();
					_RequestedCallsigns.Clear();

					file = new BinaryReader(File.Open(thisJoinFS.storageFolder + @"\" + Filename, FileMode.Open));
					Blacklist.Read(file);
					_WhiteList.Read(file);
					// PeekChar returns -1 at the end of the stream, so a file that ends after the
					// two node lists loads with both callsign sets empty.
					if (file.PeekChar() != -1)
						_BannedCallsigns.Read(file);
					if (file.PeekChar() != -1)
						_RequestedCallsigns.Read(file);
					file.Close();
				}
			}
			catch (Exception x)
			{
				// Any open or read failure is shown as an alert, including the exception
				// Dictionary.Add throws on a duplicate key; sets read before the failure keep
				// their entries.
				thisJoinFS.MessageBoxAlert(x.Message, "JoinFS: Log");
			}
		}

		public void Save()
		{
			BinaryWriter file;
			try
			{
				// File.Create replaces any existing file, so each save writes the complete current
				// state.
				file = new BinaryWriter(File.Create(thisJoinFS.storageFolder + @"\" + Filename));
				if (file != null)
				{
					Blacklist.Write(file);
					_WhiteList.Write(file);
					_BannedCallsigns.Write(file);
					_RequestedCallsigns.Write(file);
					file.Close();
				}
			}
			catch (Exception x)
			{
				thisJoinFS.MessageBoxAlert(x.Message, "JoinFS: Log");
			}
		}

		private class stLog
		{
			public Dictionary<Guid, bool> Guid = new Dictionary<Guid, bool>();
			public Dictionary<IPAddress, bool> IP = new Dictionary<IPAddress, bool>();

			public void Clear()
			{
				Guid.Clear();
				IP.Clear();
			}

			/// <summary>
			/// Reads a 16-bit count and that many 16-byte GUIDs, then a 16-bit count and that many
			/// 4-byte addresses. For example, two GUIDs and one address take 2 + 32 + 2 + 4 = 40
			/// bytes.
			/// </summary>
			public void Read(BinaryReader file)
			{
				ushort count;
				count = file.ReadUInt16();
				byte[] guid;
				for (int i = 0; i < count; i++)
				{
					guid = file.ReadBytes(16);
					Guid.Add(new System.Guid(guid), false);
				}
				count = file.ReadUInt16();
				byte[] ip;
				for (int i = 0; i < count; i++)
				{
					ip = file.ReadBytes(4);
		            IP.Add(new IPAddress(ip), false);
				}
			}

			public void Write(BinaryWriter file)
			{
				// The counts are written as 16-bit values to match the ReadUInt16 calls in Read.
				file.Write((UInt16)Guid.Count);
				foreach (System.Guid guid in Guid.Keys)
					file.Write(guid.ToByteArray(), 0, 16);
				file.Write((UInt16)IP.Count);
				foreach (IPAddress address in IP.Keys)
					file.Write(address.GetAddressBytes(), 0, 4);
			}
		}

        private class stLogStrings
        {
            public Dictionary<String, bool> List = new Dictionary<String, bool>();

            public void Clear()
            {
                List.Clear();
            }

            /// <summary>
            /// Reads a 16-bit count followed by that many strings, each with the length prefix that
            /// BinaryWriter.Write(string) writes and ReadString expects.
            /// </summary>
            public void Read(BinaryReader file)
            {
                ushort count;
                count = file.ReadUInt16();
                for (int i = 0; i < count; i++)
                {
                    List.Add(file.ReadString(), false);
                }
            }

            public void Write(BinaryWriter file)
            {
                file.Write((UInt16)List.Count);
                foreach (string s in List.Keys)
                    file.Write(s);
            }

            public void Add(string callsign)
            {
				if (!Contains(callsign))
					List.Add(callsign, false);
            }

            public void Remove(string callsign)
            {
				if (Contains(callsign))
					List.Remove(callsign);
			}

            public bool Contains(string callsign)
            {
				return List.ContainsKey(callsign);
            }
        }
    }
}
