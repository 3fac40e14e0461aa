/*
 * Runs the simulator link's lifecycle and converts flight data records to and from binary streams.
 * èîôôäîãëçâãþíäø opens a SimConnect session under a random client name, and opens ññíäòú when
 * that fails and a setting asks for it. Close tears the session down and sets óîæþíéëðîìøñøáèñêôôã
 * to its limit, which turns úÿçêòõâéôì false until Connect zeroes the counter. Two helpers query
 * and prune a list of entries keyed by ordered pairs. For each record type, Write emits the newest
 * layout and a reader decodes it by stream version, so the two must keep the same field order and
 * widths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
	public partial class æéû
	{
		/// <summary>
		/// True only while no SimConnect object exists and the counter is below
		/// ïïûóéåþóõùïôêáþøåèÿéáòîôû; Close pushes the counter to that limit to make this false.
		/// </summary>
		public bool úÿçêòõâéôì
		{
			get
			{
				return this.þïãìäæëæúô == null && this.óîæþíéëðîìøñøáèñêôôã < ïïûóéåþóõùïôêáþøåèÿéáòîôû;
			}
		}

		/// <summary>
		/// Zeroing the counter re-enables úÿçêòõâéôì, provided the limit is above zero and no
		/// session object is present.
		/// </summary>
		public void Connect()
		{
			this.óîæþíéëðîìøñøáèñêôôã = 0;
			this.ùéñâäþöâïêóùüåãáúïèï.Reset();
		}

		public void Close()
		{
			this.êèìáíïäüôäëèçëÿþòê(null);
			this.àöæêûéûôéúðþí();
			// Items whose õùèÿñùèü is false are collected into þõìáòüåñúü before äúêëëîéñ runs and
			// the session fields are cleared.
			foreach (æéû.öäé item in this.äôðááçüâéì)
			{
				if (!item.õùèÿñùèü)
				{
					this.þõìáòüåñúü.Add(item);
				}
			}
			this.äúêëëîéñ();
			this.üìîÿèñöüñéðó = null;
			this.þïãìäæëæúô = null;
			this.ññíäòú.Close();
			// Setting the counter to the limit keeps úÿçêòõâéôì false after disconnect until
			// Connect is called.
			this.óîæþíéëðîìøñøáèñêôôã = ïïûóéåþóõùïôêáþøåèÿéáòîôû;
			this.ùéñâäþöâïêóùüåãáúïèï.Reset();
			this.þñûõóæõð.úéâÿõüóäûöìõùéÿóôõøôòõöíç();
			this.þñûõóæõð.åëëéâùøóâãçèöóõîù.ûåèþóèòø();
			this.þñûõóæõð.ïóîúîøûèíôæãáñâô.ûåèþóèòø();
			this.þñûõóæõð.çñåúïçíþàáäñ("Disconnected from simulator");
		}

		/// <summary>
		/// Does nothing while òèêïãõéçá is set; otherwise it builds the session object, and
		/// failures leave the field null so that the fallback check below can run.
		/// </summary>
		public void èîôôäîãëçâãþíäø()
		{
			if (!this.òèêïãõéçá)
			{
				try
				{
					// The seed is the clock's tick count cast to int, so a new name is produced on
					// each call.
					Random random = new Random((int)DateTime.Now.Ticks);
					string text = "";
					// random.Next(65, 90) excludes its upper bound, so each of the ten characters
					// falls in 'A' through 'Y', for example "KQBDXAMTRE".
					for (int i = 0; i < 10; i++)
					{
						text += ((char)random.Next(65, 90)).ToString();
					}
					this.þïãìäæëæúô = new ìøÿéäëóôâîûúòéüñìäã(this, this.þñûõóæõð, text);
				}
				catch (FileNotFoundException)
				{
					this.þñûõóæõð.çñåúïçíþàáäñ("ERROR - SimConnect 10.0.61259.0 not installed.");
					this.þïãìäæëæúô = null;
				}
				catch (COMException ex)
				{
					this.þñûõóæõð.ûúðñúäèòäãëáíôù(ex);
				}
				catch (Exception ex2)
				{
					this.þñûõóæõð.çñåúïçíþàáäñ("ERROR - Failed to initialize SimConnect. " + ex2.Message);
					this.þïãìäæëæúô = null;
				}
				// The fallback opens ññíäòú only when no SimConnect object was created and the
				// "XPlane" setting reads exactly 1; its default is 0.
				if (this.þïãìäæëæúô == null && äáùäçþøí.ReadInt32("XPlane", 0) == 1)
				{
					this.ññíäòú.Open();
				}
			}
		}

		/// <summary>
		/// The lookup is ordered: (a, b) and (b, a) are separate entries. It returns the ìêæó of
		/// the first match, or 0 when no entry matches.
		/// </summary>
		private int äéûîòíüôðîééìêå(æéû.öäé first, æéû.öäé second)
		{
			æéû.òååîûúìåéíäò entry = this.çèòïìîñáöïòáë.Find((æéû.òååîûúìåéíäò i) => i.ëäìöîðâúþäá == first && i.àúøéáôíûäþøû == second);
			if (entry != null)
			{
				return entry.ìêæó;
			}
			return 0;
		}

		/// <summary>
		/// Removes every entry that has target on either side. FindAll returns a separate list, so
		/// removing from the source list inside the loop is allowed.
		/// </summary>
		private void ïééôàíìñïñóöèõëæëù(æéû.öäé target)
		{
			foreach (æéû.òååîûúìåéíäò entry in this.çèòïìîñáöïòáë.FindAll((æéû.òååîûúìåéíäò i) => i.ëäìöîðâúþäá == target || i.àúøéáôíûäþøû == target))
			{
				this.çèòïìîñáöïòáë.Remove(entry);
			}
		}

		/// <summary>
		/// Picks the reader with the highest key not above version. With keys {10000, 10023},
		/// version 10030 uses 10023 and version 10010 uses 10000. A version below every key reads
		/// nothing and leaves the stream unmoved. The chosen reader still receives the real version
		/// so it can branch further.
		/// </summary>
		public static void Read(short version, Dictionary<short, æéû.èîøáäüìîúûñ> readers, BinaryReader reader)
		{
			List<short> list = new List<short>(readers.Keys);
			list.Sort();
			// Scanning the sorted keys from the top makes the first match the largest key that is
			// still less than or equal to version.
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (version >= list[i])
				{
					readers[list[i]](version, reader);
					return;
				}
			}
		}

		/// <summary>
		/// Generic form of the same selection, which fills t by reference. The typed Read overloads
		/// below route through it.
		/// </summary>
		public static void Read<T>(short version, Dictionary<short, æéû.èîøáäüìîúûñ<T>> readers, BinaryReader reader, ref T t)
		{
			List<short> list = new List<short>(readers.Keys);
			list.Sort();
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (version >= list[i])
				{
					readers[list[i]](version, reader, ref t);
					return;
				}
			}
		}

		/// <summary>
		/// Layout: three doubles, thirteen singles and one flag byte, 77 bytes in all.
		/// </summary>
		public static void Write(BinaryWriter writer, ref æéû.ïéäöèãòíçíéïäÿüïæòÿðõê position)
		{
			writer.Write(position.ëäòóøñöð);
			writer.Write(position.ðùúååûáùï);
			writer.Write(position.åèïéóîòû);
			writer.Write(position.ïåéïé);
			writer.Write(position.èûîð);
			writer.Write(position.üïüðøìó);
			writer.Write(position.úéôúÿöââá);
			writer.Write(position.ðüüÿïäôóä);
			writer.Write(position.öùõáîùïëê);
			writer.Write(position.ôäêöåæÿãåäõêéãíí);
			writer.Write(position.ÿâîúæçëèñþîïÿðîè);
			writer.Write(position.îìöúäþâëòâÿéþþóí);
			writer.Write(position.ððïúôéüçîððòì);
			writer.Write(position.àâèøþóãóåíçëé);
			writer.Write(position.èëíööñöäðóùùî);
			writer.Write(position.éûøÿéã);
			// Bit 0 carries ééæïãð. Bit 1 reflects the "ElevationCorrection" setting (default 1)
			// at write time, not a field of the record.
			byte b = 0;
			if (position.ééæïãð != 0)
			{
				b |= 1;
			}
			if (äáùäçþøí.ReadInt32("ElevationCorrection", 1) == 1)
			{
				b |= 2;
			}
			writer.Write(b);
		}

		/// <summary>
		/// Streams older than 10023 lack the last single and the flag byte, so they take 72 bytes
		/// and default both to zero. Only bit 0 of the flag byte is decoded here.
		/// </summary>
		public static void àùîâññçøüñðéðöüöúîäÿó(short version, BinaryReader reader, ref æéû.ïéäöèãòíçíéïäÿüïæòÿðõê position)
		{
			position.ëäòóøñöð = reader.ReadDouble();
			position.ðùúååûáùï = reader.ReadDouble();
			position.åèïéóîòû = reader.ReadDouble();
			position.ïåéïé = reader.ReadSingle();
			position.èûîð = reader.ReadSingle();
			position.üïüðøìó = reader.ReadSingle();
			position.úéôúÿöââá = reader.ReadSingle();
			position.ðüüÿïäôóä = reader.ReadSingle();
			position.öùõáîùïëê = reader.ReadSingle();
			position.ôäêöåæÿãåäõêéãíí = reader.ReadSingle();
			position.ÿâîúæçëèñþîïÿðîè = reader.ReadSingle();
			position.îìöúäþâëòâÿéþþóí = reader.ReadSingle();
			position.ððïúôéüçîððòì = reader.ReadSingle();
			position.àâèøþóãóåíçëé = reader.ReadSingle();
			position.èëíööñöäðóùùî = reader.ReadSingle();
			// The version check must be the same on both lines so that older streams are not read
			// past their end.
			position.éûøÿéã = ((version >= 10023) ? reader.ReadSingle() : 0f);
			byte b = (version >= 10023) ? reader.ReadByte() : (byte)0;
			position.ééæïãð = ((((int)b & 1) == 0) ? 0 : 1);
		}

		/// <summary>
		/// Dispatches through the reader table ïñçãîáæöêñáæøâñøÿåöðêããë for this record type.
		/// </summary>
		public static void Read(short version, BinaryReader reader, ref æéû.ïéäöèãòíçíéïäÿüïæòÿðõê position)
		{
			æéû.Read<æéû.ïéäöèãòíçíéïäÿüïæòÿðõê>(version, æéû.ïñçãîáæöêñáæøâñøÿåöðêããë, reader, ref position);
		}

		/// <summary>
		/// Same leading layout as the position record, followed by five packed values before the
		/// trailing single and flag byte.
		/// </summary>
		public static void Write(BinaryWriter writer, ref æéû.ãçñàôþáôüááìæøõã state)
		{
			writer.Write(state.ëäòóøñöð);
			writer.Write(state.ðùúååûáùï);
			writer.Write(state.åèïéóîòû);
			writer.Write(state.ïåéïé);
			writer.Write(state.èûîð);
			writer.Write(state.üïüðøìó);
			writer.Write(state.úéôúÿöââá);
			writer.Write(state.ðüüÿïäôóä);
			writer.Write(state.öùõáîùïëê);
			writer.Write(state.ôäêöåæÿãåäõêéãíí);
			writer.Write(state.ÿâîúæçëèñþîïÿðîè);
			writer.Write(state.îìöúäþâëòâÿéþþóí);
			writer.Write(state.ððïúôéüçîððòì);
			writer.Write(state.àâèøþóãóåíçëé);
			writer.Write(state.èëíööñöäðóùùî);
			// The reader takes each of these five as an Int16 and converts it back with
			// ãïòêûòëåïïâêøðà, so ûóÿäèçùñîèïóþ and that converter must remain inverse pairs of
			// matching width.
			writer.Write(æéû.ûóÿäèçùñîèïóþ(state.îðúóîí));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(state.ÿðùþéðõô));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(state.ðîççúäó));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(state.áôíøìêåÿñ));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(state.ðãæáöæàöæø));
			writer.Write(state.éûøÿéã);
			byte b = 0;
			if (state.ééæïãð != 0)
			{
				b |= 1;
			}
			if (äáùäçþøí.ReadInt32("ElevationCorrection", 1) == 1)
			{
				b |= 2;
			}
			writer.Write(b);
		}

		/// <summary>
		/// Fields are read in exactly the order Write emits them. The packed values sit before
		/// éûøÿéã, so the version-gated tail stays last.
		/// </summary>
		public static void ãúãòïõêûæúïøâëôöèùíûä(short version, BinaryReader reader, ref æéû.ãçñàôþáôüááìæøõã state)
		{
			state.ëäòóøñöð = reader.ReadDouble();
			state.ðùúååûáùï = reader.ReadDouble();
			state.åèïéóîòû = reader.ReadDouble();
			state.ïåéïé = reader.ReadSingle();
			state.èûîð = reader.ReadSingle();
			state.üïüðøìó = reader.ReadSingle();
			state.úéôúÿöââá = reader.ReadSingle();
			state.ðüüÿïäôóä = reader.ReadSingle();
			state.öùõáîùïëê = reader.ReadSingle();
			state.ôäêöåæÿãåäõêéãíí = reader.ReadSingle();
			state.ÿâîúæçëèñþîïÿðîè = reader.ReadSingle();
			state.îìöúäþâëòâÿéþþóí = reader.ReadSingle();
			state.ððïúôéüçîððòì = reader.ReadSingle();
			state.àâèøþóãóåíçëé = reader.ReadSingle();
			state.èëíööñöäðóùùî = reader.ReadSingle();
			state.îðúóîí = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			state.ÿðùþéðõô = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			state.ðîççúäó = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			state.áôíøìêåÿñ = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			state.ðãæáöæàöæø = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			// Before version 10023 the stream ends after the packed values, and éûøÿéã and ééæïãð
			// default to zero.
			state.éûøÿéã = ((version >= 10023) ? reader.ReadSingle() : 0f);
			byte b = (version >= 10023) ? reader.ReadByte() : (byte)0;
			state.ééæïãð = ((((int)b & 1) == 0) ? 0 : 1);
		}

		public static void Read(short version, BinaryReader reader, ref æéû.ãçñàôþáôüááìæøõã state)
		{
			æéû.Read<æéû.ãçñàôþáôüááìæøõã>(version, æéû.éâååöçêñíõâëïòàãàìúúâùùà, reader, ref state);
		}

		/// <summary>
		/// One flag byte, with bit 0 and bit 1 each set by a nonzero field, followed by eight
		/// packed 16-bit values.
		/// </summary>
		public static void Write(BinaryWriter writer, ref æéû.òäççòñðëüð data)
		{
			byte b = 0;
			if (data.úäóîìáæãäïæìõñ != 0)
			{
				b |= 1;
			}
			if (data.þòðã != 0)
			{
				b |= 2;
			}
			writer.Write(b);
			writer.Write(æéû.ûóÿäèçùñîèïóþ(data.òúãàæûãåòïèøóÿîäæ));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(data.âèðåùôôûçþäã));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(data.èáìóûîæòíôï));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(data.ÿéõíìòçîñí));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(data.áìðóåçéô));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(data.ùäìä));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(data.ðãâéâóùþ));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(data.áéõéûþêãä));
		}

		/// <summary>
		/// Each flag becomes exactly 0 or 1 no matter what value was stored before writing, so a
		/// field that held 5 reads back as 1.
		/// </summary>
		public static void øéùáúÿíõùóûþóóá(short version, BinaryReader reader, ref æéû.òäççòñðëüð data)
		{
			byte b = reader.ReadByte();
			data.úäóîìáæãäïæìõñ = ((((int)b & 1) == 0) ? 0 : 1);
			data.þòðã = ((((int)b & 2) == 0) ? 0 : 1);
			data.òúãàæûãåòïèøóÿîäæ = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			data.âèðåùôôûçþäã = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			data.èáìóûîæòíôï = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			data.ÿéõíìòçîñí = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			data.áìðóåçéô = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			data.ùäìä = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			data.ðãâéâóùþ = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			data.áéõéûþêãä = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
		}

		public static void Read(short version, BinaryReader reader, ref æéû.òäççòñðëüð data)
		{
			æéû.Read<æéû.òäççòñðëüð>(version, æéû.íöüöûòðôøâåîûáüáìæ, reader, ref data);
		}

		/// <summary>
		/// Same pattern as above, with two flags and two packed values.
		/// </summary>
		public static void Write(BinaryWriter writer, ref æéû.îùöðæêáàùæçúðâõ data)
		{
			byte b = 0;
			if (data.áóâöøà != 0)
			{
				b |= 1;
			}
			if (data.ÿëî != 0)
			{
				b |= 2;
			}
			writer.Write(b);
			writer.Write(æéû.ûóÿäèçùñîèïóþ(data.ñøõíü));
			writer.Write(æéû.ûóÿäèçùñîèïóþ(data.ðÿûäíîç));
		}

		public static void êõþåûðçüåìçüóîõñóóíû(short version, BinaryReader reader, ref æéû.îùöðæêáàùæçúðâõ data)
		{
			byte b = reader.ReadByte();
			data.áóâöøà = ((((int)b & 1) == 0) ? 0 : 1);
			data.ÿëî = ((((int)b & 2) == 0) ? 0 : 1);
			data.ñøõíü = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
			data.ðÿûäíîç = æéû.ãïòêûòëåïïâêøðà(reader.ReadInt16());
		}

		public static void Read(short version, BinaryReader reader, ref æéû.îùöðæêáàùæçúðâõ data)
		{
			æéû.Read<æéû.îùöðæêáàùæçúðâõ>(version, æéû.áøèîóóðäâåòæäîõêåôëåþíå, reader, ref data);
		}

		/// <summary>
		/// Packs up to 24 flags into three bytes, then writes a run of fields narrowed to fixed
		/// widths.
		/// </summary>
		public static void Write(BinaryWriter writer, ref æéû.ûåôûòêáðëîççã data)
		{
			byte b = 0;
			if (data.óùçúàùó != 0)
			{
				b |= 1;
			}
			// Threshold tests turn numeric values into single bits: bit 1 means ñüãûíìà is above
			// 0.5, and bit 3 means ñðþèþõ is above 50.
			if (data.ñüãûíìà > 0.5f)
			{
				b |= 2;
			}
			if (data.çúäî != 0)
			{
				b |= 4;
			}
			if (data.ñðþèþõ > 50)
			{
				b |= 8;
			}
			if (data.ééæïãð != 0)
			{
				b |= 16;
			}
			if (data.ïóôéà != 0)
			{
				b |= 32;
			}
			if (data.èûó != 0)
			{
				b |= 64;
			}
			if (data.çñíçñÿãü != 0)
			{
				b |= 128;
			}
			writer.Write(b);
			b = 0;
			if (data.îíú != 0)
			{
				b |= 1;
			}
			if (data.áàÿ != 0)
			{
				b |= 2;
			}
			if (data.æàåüúéçïù != 0)
			{
				b |= 4;
			}
			if (data.æçããþåïúúçôöãþí != 0)
			{
				b |= 8;
			}
			if (data.ñþãüìóçüçøùêàäöë != 0)
			{
				b |= 16;
			}
			if (data.ÿóþöéíûêãíãîääóá != 0)
			{
				b |= 32;
			}
			if (data.ñþãüìóçüçøùêàäöë != 0)
			{
				b |= 64;
			}
			if (data.ëüúòõûÿæâðçñéììû != 0)
			{
				b |= 128;
			}
			writer.Write(b);
			b = 0;
			if (data.òÿòàåäåçòäüâêüåéáû != 0)
			{
				b |= 1;
			}
			if (data.õþòêüàäðäâñ != 0)
			{
				b |= 2;
			}
			if (data.øñëæëêíáôñá != 0)
			{
				b |= 4;
			}
			// This bit is set whenever çâñëèúáéó is anything other than 1, so a value of 1 costs
			// no extra data.
			if (data.çâñëèúáéó != 1)
			{
				b |= 8;
			}
			writer.Write(b);
			writer.Write((byte)data.ôÿâéå);
			writer.Write((ushort)data.ôãìä);
			// Fixed point with 1/16 steps: 12.3 × 16 = 196.8, which truncates to 196 and decodes
			// as 12.25. Only 0 to 4095.9375 fits in a ushort.
			writer.Write((ushort)(data.áåîáëöûîè * 16f));
			writer.Write((byte)data.ÿüòáàôÿæíáí);
			writer.Write((byte)data.ùäåâøùüöôäûä);
			writer.Write((byte)data.úùäþéèçûÿþ);
			writer.Write((short)data.óõàðøû);
			writer.Write((short)data.æìâóîé);
			writer.Write((short)data.õâôí);
			writer.Write((short)data.úóóô);
			writer.Write(data.ëáîçñáÿúäâ);
			writer.Write(data.ííöõççõþëé);
			writer.Write(data.ñãëáöïãçìî);
			writer.Write(data.øæåêöéòóúø);
			writer.Write(data.âøûüêìàûþú);
			writer.Write(data.æîùøàêùöðê);
			writer.Write(data.ñüþèáéîéïáù);
			writer.Write(data.èâéãúüíõæüó);
			writer.Write(data.èüìåèìñâïöî);
			writer.Write(data.íüóòøøáûùñõ);
			writer.Write(data.éûøÿéã);
			writer.Write(data.üùñù);
			writer.Write(data.áá);
			writer.Write(data.àîã);
			writer.Write((short)data.êëëöóüîóáÿòîþé);
			// The shift divides by four and drops the low two bits, so 1003 is stored as 250 and
			// can come back as 1000 at best.
			writer.Write((short)(data.ïìêæéâîþååÿáúùð >> 2));
			writer.Write((short)data.ûñÿàçáäÿàðòÿãòê);
			writer.Write((short)data.õèïáæñèíäüñôðïå);
			writer.Write(data.áèûâïòúîêûïãäúö);
			writer.Write(data.ùõúàúõóùûâáïëõåþë);
			writer.Write(data.ãìàþêèôôëõåæáíëòåü);
			writer.Write(data.ûáÿùëãíçõêííâìüìùíùôëä);
			writer.Write(data.êåûôçäùðçïüâøìíãÿ);
			writer.Write(data.çòüîúêÿìóìëøéôããå);
		}
	}
}
