/*
 * Reads and writes several record types as fixed binary layouts through BinaryReader and
 * BinaryWriter, and keeps a small list of paired entries. Each public Read takes a version number
 * and looks up a reader function in its own dictionary keyed by short. An exact key match is used
 * first. Otherwise the function under the highest key gets the call. An empty dictionary throws
 * ùùôëÿøìàòðöûë. The requested version is always passed through, so one function can branch on it
 * and decode several older layouts; each Write must emit fields in exactly the order its matching
 * reader consumes them.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JoinFS
{
    public partial class ðõä
    {
        /// <summary>
        /// Removes every entry that holds item on either side, ëòíéäòîèûðâ or ñïçúäæéþåúîÿ, with
        /// equality decided by the == operator of ãúä.
        /// </summary>
        void çéÿùïæãôüöúåìåèúææ(ãúä item)
        {
            // Matches are gathered first and removed afterwards; removing inside a foreach over
            // ëâüþÿñäòêöþþü itself would throw InvalidOperationException.
            List<êèïìöðùäôáíç> matches = ëâüþÿñäòêöþþü.FindAll(i => i.ëòíéäòîèûðâ == item || i.ñïçúäæéþåúîÿ == item);
            foreach (êèïìöðùäôáíç entry in matches)
            {
                ëâüþÿñäòêöþþü.Remove(entry);
            }
        }
        /// <summary>
        /// Looks up the value stored for an ordered pair; an entry saved as (b, a) is not found
        /// when asked for (a, b), unlike the removal above, which matches either side.
        /// </summary>
        int øîåÿæåáëçîëçàëá(ãúä first, ãúä second)
        {
            êèïìöðùäôáíç entry = ëâüþÿñäòêöþþü.Find(i => i.ëòíéäòîèûðâ == first && i.ñïçúäæéþåúîÿ == second);
            // A missing pair gives 0, which cannot be told apart from an entry whose stored value
            // is 0.
            return entry == null ? 0 : entry.ãâõö;
        }

        /// <summary>
        /// Dispatches to the reader registered for version. Example: with keys 10004 and 10013 and
        /// version 10020, the sorted list is [10004, 10013] and the 10013 reader runs, still
        /// receiving 10020. A version below every key, such as 9000, also falls through to the
        /// highest key's reader, not the lowest.
        /// </summary>
        public static void Read(short version, Dictionary<short, åèéñéëîÿöþê> readers, BinaryReader reader)
        {
            if (readers.ContainsKey(version)) { readers[version].Invoke(version, reader); return; }
            if (readers.Count > 0)
            {
                // Dictionary keys have no order, so they are copied and sorted to find the
                // largest.
                List<short> versions = new System.Collections.Generic.List<short>(readers.Keys);
                versions.Sort();
                readers[versions[versions.Count - 1]].Invoke(version, reader);
                return;
            }
            // Reached only when no readers are registered at all.
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version);
        }

        /// <summary>
        /// The paired reader takes three doubles and then twelve singles, 3×8 + 12×4 = 72 bytes, so
        /// adding, removing or reordering a write here shifts every later field on the reading
        /// side.
        /// </summary>
        public static void Write(BinaryWriter writer, ref ðõä.ùìøäîáôóïîúõíèóáùìøÿàù data)
        {
            // packer for position data
            writer.Write(data.òôñïïûíã);
            writer.Write(data.âééÿûñüïû);
            writer.Write(data.ôãëóíøúì);
            writer.Write(data.ãèùåñ);
            writer.Write(data.ùùåú);
            writer.Write(data.ëðççøøã);
            writer.Write(data.ôíìôöçìôê);
            writer.Write(data.áôçùæþãôã);
            writer.Write(data.æðþâäâìäô);
            writer.Write(data.æþöäùêÿûãõôåòøúü);
            writer.Write(data.èàÿõèéåêûùôæèìåñ);
            writer.Write(data.îéúùæøóâêôéêüìëñ);
            writer.Write(data.äôàìùñöÿñõàõâ);
            writer.Write(data.öíøöíþùõôäñéÿ);
            writer.Write(data.øêäðõèÿääåêàè);
        }

        /// <summary>
        /// Ignores version and always reads the same 72-byte layout in the order Write emits it.
        /// </summary>
        public static void óãòøëüðùíûèûíöíéûâäêô(short version, BinaryReader reader, ref ðõä.ùìøäîáôóïîúõíèóáùìøÿàù data)
        {
            // packer for position data
            data.òôñïïûíã = reader.ReadDouble();
            data.âééÿûñüïû = reader.ReadDouble();
            data.ôãëóíøúì = reader.ReadDouble();
            data.ãèùåñ = reader.ReadSingle();
            data.ùùåú = reader.ReadSingle();
            data.ëðççøøã = reader.ReadSingle();
            data.ôíìôöçìôê = reader.ReadSingle();
            data.áôçùæþãôã = reader.ReadSingle();
            data.æðþâäâìäô = reader.ReadSingle();
            data.æþöäùêÿûãõôåòøúü = reader.ReadSingle();
            data.èàÿõèéåêûùôæèìåñ = reader.ReadSingle();
            data.îéúùæøóâêôéêüìëñ = reader.ReadSingle();
            data.äôàìùñöÿñõàõâ = reader.ReadSingle();
            data.öíøöíþùõôäñéÿ = reader.ReadSingle();
            data.øêäðõèÿääåêàè = reader.ReadSingle();
        }

        /// <summary>
        /// Same exact-match-then-highest-key dispatch as the dictionary overload above, using
        /// éáíéùðâööôâäïôøëäìóøíòðë; ref lets the chosen function assign straight into the caller's
        /// variable.
        /// </summary>
        public static void Read(short version, BinaryReader reader, ref ðõä.ùìøäîáôóïîúõíèóáùìøÿàù data)
        {
            if (éáíéùðâööôâäïôøëäìóøíòðë.ContainsKey(version)) { éáíéùðâööôâäïôøëäìóøíòðë[version].Invoke(version, reader, ref data); return; }
            if (éáíéùðâööôâäïôøëäìóøíòðë.Count > 0)
            {
                List<short> versions = new System.Collections.Generic.List<short>(éáíéùðâööôâäïôøëäìóøíòðë.Keys);
                versions.Sort();
                éáíéùðâööôâäïôøëäìóøíòðë[versions[versions.Count - 1]].Invoke(version, reader, ref data);
                return;
            }
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version);
        }

        /// <summary>
        /// Writes the same 15 position fields as the overload above, followed by five extra values.
        /// </summary>
        public static void Write(BinaryWriter writer, ref ðõä.ñêúîèùüçòîêèçûüï data, ðõä.þôôæîéàîÿìøÿùêóùùåôîã extra)
        {
            writer.Write(data.òôñïïûíã);
            writer.Write(data.âééÿûñüïû);
            writer.Write(data.ôãëóíøúì);
            writer.Write(data.ãèùåñ);
            writer.Write(data.ùùåú);
            writer.Write(data.ëðççøøã);
            writer.Write(data.ôíìôöçìôê);
            writer.Write(data.áôçùæþãôã);
            writer.Write(data.æðþâäâìäô);
            writer.Write(data.æþöäùêÿûãõôåòøúü);
            writer.Write(data.èàÿõèéåêûùôæèìåñ);
            writer.Write(data.îéúùæøóâêôéêüìëñ);
            writer.Write(data.äôàìùñöÿñõàõâ);
            writer.Write(data.öíøöíþùõôäñéÿ);
            writer.Write(data.øêäðõèÿääåêàè);

            // The paired reader takes these five as Int16, adding 10 bytes for 82 in total.
            writer.Write(extra.ãîäñöï);
            writer.Write(extra.ìãÿëÿòùñ);
            writer.Write(extra.ìùïåàøê);
            writer.Write(extra.æáæñíèðíí);
            writer.Write(extra.äöâúñøúñïè);
        }

        /// <summary>
        /// extra is passed by value, so these assignments reach the caller only when its type is a
        /// class.
        /// </summary>
        public static void éíöõùêòàùàùãâæïêùüàéò(short version, BinaryReader reader, ref ðõä.ñêúîèùüçòîêèçûüï data, ðõä.þôôæîéàîÿìøÿùêóùùåôîã extra)
        {
            data.òôñïïûíã = reader.ReadDouble();
            data.âééÿûñüïû = reader.ReadDouble();
            data.ôãëóíøúì = reader.ReadDouble();
            data.ãèùåñ = reader.ReadSingle();
            data.ùùåú = reader.ReadSingle();
            data.ëðççøøã = reader.ReadSingle();
            data.ôíìôöçìôê = reader.ReadSingle();
            data.áôçùæþãôã = reader.ReadSingle();
            data.æðþâäâìäô = reader.ReadSingle();
            data.æþöäùêÿûãõôåòøúü = reader.ReadSingle();
            data.èàÿõèéåêûùôæèìåñ = reader.ReadSingle();
            data.îéúùæøóâêôéêüìëñ = reader.ReadSingle();
            data.äôàìùñöÿñõàõâ = reader.ReadSingle();
            data.öíøöíþùõôäñéÿ = reader.ReadSingle();
            data.øêäðõèÿääåêàè = reader.ReadSingle();

            extra.ãîäñöï = reader.ReadInt16();
            extra.ìãÿëÿòùñ = reader.ReadInt16();
            extra.ìùïåàøê = reader.ReadInt16();
            extra.æáæñíèðíí = reader.ReadInt16();
            extra.äöâúñøúñïè = reader.ReadInt16();
        }

        public static void Read(short version, BinaryReader reader, ref ðõä.ñêúîèùüçòîêèçûüï data, ðõä.þôôæîéàîÿìøÿùêóùùåôîã extra)
        {
            if (þüèòùæòðëïèïéçîöàæïõäöøí.ContainsKey(version)) { þüèòùæòðëïèïéçîöàæïõäöøí[version].Invoke(version, reader, ref data, extra); return; }
            if (þüèòùæòðëïèïéçîöàæïõäöøí.Count > 0)
            {
                List<short> versions = new System.Collections.Generic.List<short>(þüèòùæòðëïèïéçîöàæïõäöøí.Keys);
                versions.Sort();
                þüèòùæòðëïèïéçîöàæïõäöøí[versions[versions.Count - 1]].Invoke(version, reader, ref data, extra);
                return;
            }
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version);
        }

        /// <summary>
        /// Writes only the six extra values. The paired reader always reads the first three but
        /// reads the last three only from version 10013, so a version 10012 read consumes 6 of
        /// these 12 bytes and leaves the rest in the stream.
        /// </summary>
        public static void Write(BinaryWriter writer, ref ðõä.çþàùþðÿíþë data, ðõä.çúâÿúãåéáãñâëìú extra)
        {
            writer.Write(extra.ñàüöçòäêûêþø);
            writer.Write(extra.ôöîòôðãñöûö);
            writer.Write(extra.áúôÿëöùêëò);
            writer.Write(extra.áïþàôóðÿ);
            writer.Write(extra.þüéï);
            writer.Write(extra.ôçëå);
        }

        /// <summary>
        /// Writes nothing, which matches áöùâäéöñøùøûêîíõìåðð reading nothing, so this record has
        /// an empty payload.
        /// </summary>
        public static void Write(BinaryWriter writer, ref ðõä.õîóøûçáçùëàêãíâ data)
        {
        }

        /// <summary>
        /// Reads a byte, six singles and a byte, then the final byte. Version 10004 consumes 1 + 24
        /// + 1 + 5 + 1 = 32 bytes and 10005 or later consumes 27.
        /// </summary>
        public static void öîæâçïÿíéêêëàùìçñùàöö(short version, BinaryReader reader, ref ðõä.ãáåéþêçáíçñÿôòæð data)
        {
            data.ãáèáàãúèøçÿû = reader.ReadByte();
            data.ãîäñöï = reader.ReadSingle();
            data.ìãÿëÿòùñ = reader.ReadSingle();
            data.ìùïåàøê = reader.ReadSingle();
            data.ñàüöçòäêûêþø = reader.ReadSingle();
            data.æáæñíèðíí = reader.ReadSingle();
            data.äöâúñøúñïè = reader.ReadSingle();
            data.èêüô = reader.ReadByte();
            // Layouts up to 10004 carry five more bytes at this position; they are read and
            // discarded only to reach óêéùä.
            if (version <= 10004)
            {
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
            }
            data.óêéùä = reader.ReadByte();
        }

        public static void Read(short version, BinaryReader reader, ref ðõä.ãáåéþêçáíçñÿôòæð data)
        {
            if (áþùéùôëùÿïéùðþàòëúðëûôöô.ContainsKey(version)) { áþùéùôëùÿïéùðþàòëúðëûôöô[version].Invoke(version, reader, ref data); return; }
            if (áþùéùôëùÿïéùðþàòëúðëûôöô.Count > 0)
            {
                List<short> versions = new System.Collections.Generic.List<short>(áþùéùôëùÿïéùðþàòëúðëûôöô.Keys);
                versions.Sort();
                áþùéùôëùÿïéùðþàòëúðëûôöô[versions[versions.Count - 1]].Invoke(version, reader, ref data);
                return;
            }
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version);
        }

        public static void èôøÿìãèéìñéþåûù(short version, BinaryReader reader, ref ðõä.çþàùþðÿíþë data, ðõä.çúâÿúãåéáãñâëìú extra)
        {
            extra.ñàüöçòäêûêþø = reader.ReadInt16();
            extra.ôöîòôðãñöûö = reader.ReadInt16();
            extra.áúôÿëöùêëò = reader.ReadInt16();
            // Older layouts end after three values; the last three fields keep whatever values
            // extra already held.
            if (version >= 10013)
            {
                extra.áïþàôóðÿ = reader.ReadInt16();
                extra.þüéï = reader.ReadInt16();
                extra.ôçëå = reader.ReadInt16();
            }
        }

        public static void Read(short version, BinaryReader reader, ref ðõä.çþàùþðÿíþë data, ðõä.çúâÿúãåéáãñâëìú extra)
        {
            if (æÿéäøæäããôúåÿúöæôë.ContainsKey(version)) { æÿéäøæäããôúåÿúöæôë[version].Invoke(version, reader, ref data, extra); return; }
            if (æÿéäøæäããôúåÿúöæôë.Count > 0)
            {
                List<short> versions = new System.Collections.Generic.List<short>(æÿéäøæäããôúåÿúöæôë.Keys);
                versions.Sort();
                æÿéäøæäããôúåÿúöæôë[versions[versions.Count - 1]].Invoke(version, reader, ref data, extra);
                return;
            }
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version);
        }

        /// <summary>
        /// Version is ignored; the layout is a byte, five singles and two bytes, 23 bytes in all,
        /// with no ñàüöçòäêûêþø field and no skipped bytes.
        /// </summary>
        public static void ûôÿïóøüâêêçÿøöüôîöóåÿþùñãã(short version, BinaryReader reader, ref ðõä.üøéòèôäüîøûëóæäâíìëïò data)
        {
            data.ãáèáàãúèøçÿû = reader.ReadByte();
            data.ãîäñöï = reader.ReadSingle();
            data.ìãÿëÿòùñ = reader.ReadSingle();
            data.ìùïåàøê = reader.ReadSingle();
            data.æáæñíèðíí = reader.ReadSingle();
            data.äöâúñøúñïè = reader.ReadSingle();
            data.èêüô = reader.ReadByte();
            data.óêéùä = reader.ReadByte();
        }

        public static void Read(short version, BinaryReader reader, ref ðõä.üøéòèôäüîøûëóæäâíìëïò data)
        {
            if (äïñúæêøõèâãõðëüôïòþíòííåêâõõê.ContainsKey(version)) { äïñúæêøõèâãõðëüôïòþíòííåêâõõê[version].Invoke(version, reader, ref data); return; }
            if (äïñúæêøõèâãõðëüôïòþíòííåêâõõê.Count > 0)
            {
                List<short> versions = new System.Collections.Generic.List<short>(äïñúæêøõèâãõðëüôïòþíòííåêâõõê.Keys);
                versions.Sort();
                äïñúæêøõèâãõðëüôïòþíòííåêâõõê[versions[versions.Count - 1]].Invoke(version, reader, ref data);
                return;
            }
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version);
        }

        public static void áöùâäéöñøùøûêîíõìåðð(short version, BinaryReader reader, ref ðõä.õîóøûçáçùëàêãíâ data)
        {
        }

        public static void Read(short version, BinaryReader reader, ref ðõä.õîóøûçáçùëàêãíâ data)
        {
            if (àøõøúêóëðìçõïûôÿåæâæåôá.ContainsKey(version)) { àøõøúêóëðìçõïûôÿåæâæåôá[version].Invoke(version, reader, ref data); return; }
            if (àøõøúêóëðìçõïûôÿåæâæåôá.Count > 0)
            {
                List<short> versions = new System.Collections.Generic.List<short>(àøõøúêóëðìçõïûôÿåæâæåôá.Keys);
                versions.Sort();
                àøõøúêóëðìçõïûôÿåæâæåôá[versions[versions.Count - 1]].Invoke(version, reader, ref data);
                return;
            }
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version);
        }

        /// <summary>
        /// Reads only one single and sets ðäþüðé to 4608 and ôáüôèñ to 0; every other field of data
        /// is left as the caller passed it.
        /// </summary>
        public static void þíéùñîáÿæãáéùêöõé(short version, BinaryReader reader, ref ðõä.çêèéúüþåþåôÿéóéåðúíþ data)
        {
            data.êôêíõæþèàèãí = reader.ReadSingle();
            data.ðäþüðé = 4608;
            data.ôáüôèñ = 0;
        }

        /// <summary>
        /// Each group of fields is read only when version reaches its threshold (10004, 10005,
        /// 10007, 10008 or 10009) and otherwise takes a default, so a lower version consumes fewer
        /// bytes.
        /// </summary>
        public static void íòïââôôáþðûïñüåðô(short version, BinaryReader reader, ref ðõä.çêèéúüþåþåôÿéóéåðúíþ data)
        {
            data.êôêíõæþèàèãí = reader.ReadSingle();
            data.ðäþüðé = reader.ReadInt16();
            data.ôáüôèñ = reader.ReadInt16();
            // Each conditional read runs only when its test is true, so stream order equals the
            // order of these lines, not the order of thresholds.
            data.ÿøòëâ = version >= 10005 ? reader.ReadByte() : 0;
            data.åööâòþ = version >= 10005 ? reader.ReadByte() : 0;
            data.þùüî = version >= 10007 ? reader.ReadByte() : 0;
            data.þãáàûéùë = version >= 10007 ? reader.ReadByte() : 0;
            // The default for this field is 1, not 0 as for its neighbours.
            data.õêò = version >= 10007 ? reader.ReadByte() : 1;
            data.åòì = version >= 10007 ? reader.ReadByte() : 0;
            data.òáïòíãøïðá = version >= 10007 ? reader.ReadInt32() : 0;
            data.ëêñäâõäòìá = version >= 10007 ? reader.ReadInt32() : 0;
            data.þàãðëëèåëö = version >= 10007 ? reader.ReadInt32() : 0;
            data.åéüâóéùéõõ = version >= 10007 ? reader.ReadInt32() : 0;
            data.õñùàúïöòóø = version >= 10007 ? reader.ReadInt32() : 0;
            // This 10009 field sits before four 10008 fields. At version 10008 it is set to 0
            // without reading, and the next four Int32 values are still read.
            data.ðàóüäëàøèâ = version >= 10009 ? reader.ReadInt32() : 0;
            data.üïæææíõõàðâ = version >= 10008 ? reader.ReadInt32() : 0;
            data.ìüîðüâøâñûä = version >= 10008 ? reader.ReadInt32() : 0;
            data.úïïëèïàíÿëò = version >= 10008 ? reader.ReadInt32() : 0;
            data.ðíùàèþôóæûà = version >= 10008 ? reader.ReadInt32() : 0;
            // The last four fields appear from 10004 onward, yet they come after every later-gated
            // field; the two strings use the BinaryReader length-prefixed format and default to
            // empty.
            data.åçø = version >= 10004 ? reader.ReadByte() : 0;
            data.úÿøå = version >= 10004 ? reader.ReadString() : "";
            data.ðã = version >= 10004 ? reader.ReadString() : "";
            data.îëê = version >= 10004 ? reader.ReadInt32() : 0;
        }

        /// <summary>
        /// Uses ùüðôîæÿòùìëáöêäïõâîã with the same exact-match-then-highest-key rule.
        /// </summary>
        public static void Read(short version, BinaryReader reader, ref ðõä.çêèéúüþåþåôÿéóéåðúíþ data)
        {
            if (ùüðôîæÿòùìëáöêäïõâîã.ContainsKey(version)) { ùüðôîæÿòùìëáöêäïõâîã[version].Invoke(version, reader, ref data); return; }
            if (ùüðôîæÿòùìëáöêäïõâîã.Count > 0)
            {
                List<short> versions = new System.Collections.Generic.List<short>(ùüðôîæÿòùìëáöêäïõâîã.Keys);
                versions.Sort();
                ùüðôîæÿòùìëáöêäïõâîã[versions[versions.Count - 1]].Invoke(version, reader, ref data);
                return;
            }
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version);
        }

        /// <summary>
        /// Fills data and returns the final Int32 cast to üâðòáäÿóøðï; the cast accepts any
        /// integer, whether or not it names a declared member, and version is not consulted.
        /// </summary>
        public static ðõä.üâðòáäÿóøðï òñáêìãáûúüèëöåéïá(short version, BinaryReader reader, ref ðõä.îàöåûàêïûãÿêæàøããôðù data)
        {
            data.ÿñìâäôîñçüö = reader.ReadInt32();
            data.çûêûæòüóçõóó = reader.ReadInt32();
            data.ìíöùåâàüï = reader.ReadInt32();
            data.ìøþóùéþâ = reader.ReadSingle();
            data.ðþûôïéä = reader.ReadSingle();
            data.æíñéìòöõð = reader.ReadSingle();
            data.îòøáøííãíõ = reader.ReadInt32();
            data.ççûïéùúõêáîå = reader.ReadSingle();
            data.ìëüÿ = reader.ReadSingle();
            return (üâðòáäÿóøðï)reader.ReadInt32();
        }

        /// <summary>
        /// Unlike the other dispatchers this one returns the chosen function's result, so every
        /// function in ñõãÿÿÿøãþõîøìðúøðóæå must produce a üâðòáäÿóøðï.
        /// </summary>
        public static üâðòáäÿóøðï Read(short version, BinaryReader reader, ref ðõä.îàöåûàêïûãÿêæàøããôðù data)
        {
            if (ñõãÿÿÿøãþõîøìðúøðóæå.ContainsKey(version)) { return ñõãÿÿÿøãþõîøìðúøðóæå[version].Invoke(version, reader, ref data); }
            if (ñõãÿÿÿøãþõîøìðúøðóæå.Count > 0)
            {
                List<short> versions = new System.Collections.Generic.List<short>(ñõãÿÿÿøãþõîøìðúøðóæå.Keys);
                versions.Sort();
                return ñõãÿÿÿøãþõîøìðúøðóæå[versions[versions.Count - 1]].Invoke(version, reader, ref data);
            }
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version);
        }
    }
}
