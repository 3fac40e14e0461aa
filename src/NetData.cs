/*
 * Binary readers and writers for packet data, each moving fields through a BinaryReader or
 * BinaryWriter in a fixed order. The first Read fills a state struct and a controls value from
 * 16-bit, 32-bit, byte, float and string fields, and expands packed flag bytes into separate 0/1
 * values. Two structs have matched write and read pairs: one stores each float as a single byte,
 * the other stores a count byte followed by up to twenty ushorts. The version-taking Read
 * overloads look up a reader delegate by version and fall back to the highest registered version.
 * A reader must consume fields in the same order and widths its writer produced, or every later
 * field is misread.
 */
using System.Collections.Generic;
using System.IO;
namespace JoinFS
{
    
    /**
      * This is where all the packets are defined
      */
    public partial class ðõä
    {
    #region Packets Source Code


        /// <summary>
        /// The version argument is not consulted, so every version is read with this one layout.
        /// state is passed by ref, so assignments reach the caller even for a struct; controls is
        /// passed by value, so its assignments reach the caller only if its type is a class.
        /// Running out of bytes makes BinaryReader throw EndOfStreamException partway through,
        /// leaving the earlier fields already assigned.
        /// </summary>
        public static void Read( short version, BinaryReader reader, ref óàöúõóâêõèõàççöáçíâ state, éôåèéõõññòììáçóôÿï controls ) {        
            state.ãîäñöï = reader.ReadInt16();
            state.ìãÿëÿòùñ = reader.ReadInt16();
            state.ìùïåàøê = reader.ReadInt16();
            state.æáæñíèðíí = reader.ReadInt16();
            state.äöâúñøúñïè = reader.ReadInt16();
            state.ãáèáàãúèøçÿû = reader.ReadByte();
            state.àæèðäúúðêâþîí = reader.ReadByte();
            state.çàüþäùöãñþíìö = reader.ReadByte();
            state.æâäèåèòôêèôòá = reader.ReadByte();
            state.åééñöäÿãöÿüíó = reader.ReadByte();

            // Each flag byte holds booleans starting at bit 0, and each becomes an int 1 or 0. For
            // example, bits = 0x05 sets the first and third fields to 1 and the second and fourth
            // to 0; bits 4 to 7 of this byte are ignored.
            byte bits = reader.ReadByte();
            state.øùôÿèàòö = (bits & 1) != 0 ? 1 : 0;
            state.óðâõñþäï = (bits & 2) != 0 ? 1 : 0;
            state.åöãæþïíé = (bits & 4) != 0 ? 1 : 0;
            state.ñãéôæóèð = (bits & 8) != 0 ? 1 : 0;

            bits = reader.ReadByte();
            state.ëþÿäçïðüíèø = (bits & 1) != 0 ? 1 : 0;
            state.òçáñâûþóñïé = (bits & 2) != 0 ? 1 : 0;
            state.ñûéúàõëãäãó = (bits & 4) != 0 ? 1 : 0;
            state.úðïëàæêîþåú = (bits & 8) != 0 ? 1 : 0;
            state.þèñáõóóáì = (bits & 16) != 0 ? 1 : 0;
            state.ôëêüîüûòä = (bits & 32) != 0 ? 1 : 0;
            state.öðòìôþáäù = (bits & 64) != 0 ? 1 : 0;
            state.üõõéæñþêÿ = (bits & 128) != 0 ? 1 : 0;

            // Sixteen signed 16-bit values sit between the flag bytes, 32 bytes in all; moving or
            // resizing any of them shifts every field read after it.
            controls.àøõáúâöóó = reader.ReadInt16();
            controls.íöìôäåçëâ = reader.ReadInt16();
            controls.ñøåõÿæêüð = reader.ReadInt16();
            controls.êáôêíâìëî = reader.ReadInt16();
            controls.ôðèäüâþï = reader.ReadInt16();
            controls.òéïøçæôö = reader.ReadInt16();
            controls.ëãèæðöõñ = reader.ReadInt16();
            controls.ûôùðìíòë = reader.ReadInt16();
            controls.âòãäíþåñêæ = reader.ReadInt16();
            controls.êúòñîèÿïêÿ = reader.ReadInt16();
            controls.ùúàéíüþåúà = reader.ReadInt16();
            controls.îìòêãþöüðà = reader.ReadInt16();
            controls.ïöåöû = reader.ReadInt16();
            controls.úôæóè = reader.ReadInt16();
            controls.æñàëô = reader.ReadInt16();
            controls.åáþàï = reader.ReadInt16();

            bits = reader.ReadByte();
            state.åéíëùæêáöååà = (bits & 1) != 0 ? 1 : 0;
            state.óôâìîíæíçáùþ = (bits & 2) != 0 ? 1 : 0;
            state.òûãîâëúéãóòã = (bits & 4) != 0 ? 1 : 0;
            state.õíåïòðôâþäáë = (bits & 8) != 0 ? 1 : 0;
            state.ôèáùèõñäçòóãù = (bits & 16) != 0 ? 1 : 0;
            state.òäèúÿëüéæéøâê = (bits & 32) != 0 ? 1 : 0;
            state.éòûàöúüóíþòàþ = (bits & 64) != 0 ? 1 : 0;
            state.éòõõåòäüøõêêÿ = (bits & 128) != 0 ? 1 : 0;

            bits = reader.ReadByte();
            state.ûîâõòâëÿëá = (bits & 1) != 0 ? 1 : 0;
            state.íüõùçûâûðà = (bits & 2) != 0 ? 1 : 0;
            state.öììóïìùìáñ = (bits & 4) != 0 ? 1 : 0;
            state.àêðõêêþæâà = (bits & 8) != 0 ? 1 : 0;
            state.âïãàúíæàüæä = (bits & 16) != 0 ? 1 : 0;
            state.úðöìñæðûúüø = (bits & 32) != 0 ? 1 : 0;
            state.üèêëøÿõäëêè = (bits & 64) != 0 ? 1 : 0;
            state.úëõúâÿÿàâãî = (bits & 128) != 0 ? 1 : 0;

            state.íúòá = reader.ReadInt16();
            state.ìçèò = reader.ReadInt16();
            state.ûîôæ = reader.ReadInt16();
            state.æãüü = reader.ReadInt16();
            state.ðäþüðé = reader.ReadInt16();
            state.ôáüôèñ = reader.ReadInt16();
            state.ÿøòëâ = reader.ReadByte();

            // Only the low three bits of this byte are used.
            bits = reader.ReadByte();
            state.üìæÿìäü = (bits & 1) != 0 ? 1 : 0;
            state.óêéùä = (bits & 2) != 0 ? 1 : 0;
            state.èáåüïð = (bits & 4) != 0 ? 1 : 0;

            bits = reader.ReadByte();
            // Bit 0 is stored in controls as a short rather than in state.
            controls.îóùðòöï = (bits & 1) != 0 ? (short)1 : (short)0;
            state.õþäïí = (bits & 2) != 0 ? 1 : 0;
            state.èêüô = (bits & 4) != 0 ? 1 : 0;
            // Bit 3 decodes to 100 instead of 1, so this field is either 0 or 100.
            state.åööâòþ = (bits & 8) != 0 ? 100 : 0;
            state.åçø = (bits & 16) != 0 ? 1 : 0;
            state.þãáàûéùë = (bits & 32) != 0 ? 1 : 0;
            state.õêò = (bits & 64) != 0 ? 1 : 0;
            state.åòì = (bits & 128) != 0 ? 1 : 0;

            state.æúóù = reader.ReadInt16();
            state.ìâíæ = reader.ReadInt16();
            // Ten Int32 values and a Single follow. Then come two ReadString calls, which expect
            // BinaryWriter's length-prefixed string encoding, and a final Int32.
            state.òáïòíãøïðá = reader.ReadInt32();
            state.ëêñäâõäòìá = reader.ReadInt32();
            state.þàãðëëèåëö = reader.ReadInt32();
            state.åéüâóéùéõõ = reader.ReadInt32();
            state.õñùàúïöòóø = reader.ReadInt32();
            state.ðàóüäëàøèâ = reader.ReadInt32();
            state.üïæææíõõàðâ = reader.ReadInt32();
            state.ìüîðüâøâñûä = reader.ReadInt32();
            state.úïïëèïàíÿëò = reader.ReadInt32();
            state.ðíùàèþôóæûà = reader.ReadInt32();
            state.ìçäåþú = reader.ReadSingle();
            state.úÿøå = reader.ReadString();
            state.ðã = reader.ReadString();
            state.îëê = reader.ReadInt32();
        }
        /// <summary>
        /// Scales a 0..1 float to a byte, truncating rather than rounding. For 1.0 this gives 255 -
        /// 0 = 255, for 0.5 it gives 255 - (int)127.5 = 255 - 127 = 128, and for 0 it gives 0.
        /// Inputs outside 0..1 are not clamped; in an unchecked context 2.0 gives 510, which wraps
        /// to 254.
        /// </summary>
        public static byte üóòÿæëæé ( float value ) {
            return (byte) (255 - (int) (255f - value * 255f));
        }
        /// <summary>
        /// Maps a byte back to the 0..1 range as roughly raw / 255. 255 gives 1.0 and 128 gives 1 -
        /// 127/255, about 0.502, so a round trip through üóòÿæëæé can be off by up to about 1/255.
        /// </summary>
        public static float öìàüûãúñáí (byte raw) {
            return 1f - (255 - raw) * (1f / 255f);
        }
        /// <summary>
        /// Writes eleven floats as one byte each, 11 bytes in all, in the same order ùåòôôöôâõ
        /// reads them.
        /// </summary>
        public static void Write( BinaryWriter writer, ref åüøíçëêùñáîê data ) {
            writer.Write( üóòÿæëæé(data.õóþæêòù) );
            writer.Write( üóòÿæëæé(data.ìÿäìõéð) );
            writer.Write( üóòÿæëæé(data.õåæùêøê) );
            writer.Write( üóòÿæëæé(data.ÿåùãÿãéø) );
            writer.Write( üóòÿæëæé(data.ñóöèèâç) );
            writer.Write( üóòÿæëæé(data.ìæúãøôî) );
            writer.Write( üóòÿæëæé(data.æàèîøááåê) );
            writer.Write( üóòÿæëæé(data.äíñúùëðí) );
            writer.Write( üóòÿæëæé(data.ôîîûüöèú) );
            writer.Write( üóòÿæëæé(data.æþùøõðìÿñ) );
            writer.Write( üóòÿæëæé(data.ûàúôéûîïè) );
        }
        /// <summary>
        /// Ignores version and reads the eleven bytes in the order Write produced them.
        /// </summary>
        public static void ùåòôôöôâõ ( short version, BinaryReader reader, ref åüøíçëêùñáîê data ) {        
            data.õóþæêòù = öìàüûãúñáí(reader.ReadByte());
            data.ìÿäìõéð = öìàüûãúñáí(reader.ReadByte());
            data.õåæùêøê = öìàüûãúñáí(reader.ReadByte());
            data.ÿåùãÿãéø = öìàüûãúñáí(reader.ReadByte());
            data.ñóöèèâç = öìàüûãúñáí(reader.ReadByte());
            data.ìæúãøôî = öìàüûãúñáí(reader.ReadByte());
            data.æàèîøááåê = öìàüûãúñáí(reader.ReadByte());
            data.äíñúùëðí = öìàüûãúñáí(reader.ReadByte());
            data.ôîîûüöèú = öìàüûãúñáí(reader.ReadByte());
            data.æþùøõðìÿñ = öìàüûãúñáí(reader.ReadByte());
            data.ûàúôéûîïè = öìàüûãúñáí(reader.ReadByte());
        }
        /// <summary>
        /// An exact version match uses that version's reader. Otherwise the keys are copied and
        /// sorted on every call, and the highest registered version handles the data, even when the
        /// requested version is lower. With readers for 1 and 3, both version 2 and version 5 are
        /// read by the reader for 3. The exception is thrown only when no reader is registered.
        /// </summary>
        public static void Read( short version, BinaryReader reader, ref åüøíçëêùñáîê data ) {
            if ( éíìëîâþðñîçñ.ContainsKey(version) ) {
                éíìëîâþðñîçñ[version]( version, reader, ref data );
                return;
            }
            if ( éíìëîâþðñîçñ.Count > 0 ) {
                List<short> versions = new List<short>( éíìëîâþðñîçñ.Keys );
                versions.Sort();
                éíìëîâþðñîçñ[versions[versions.Count - 1]]( version, reader, ref data );
                return;
            }
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version.ToString());
        }
        /// <summary>
        /// The count is written as a byte, followed by that many ushort values taken in field
        /// order. Fields past the twentieth never exist, so at most 20 values are written. Example:
        /// a count of 3 writes 1 + 3 × 2 = 7 bytes.
        /// </summary>
        public static void Write( BinaryWriter writer, ref ïïèåÿõèäâñôêâíö payload ) {
            writer.Write( (byte)payload.ìüöúâ );
            if ( payload.ìüöúâ > 0 ) writer.Write( (ushort)payload.òúñàçóúá );
            if ( payload.ìüöúâ > 1 ) writer.Write( (ushort)payload.çëèìõÿëÿ );
            if ( payload.ìüöúâ > 2 ) writer.Write( (ushort)payload.øëõòëêíé );
            if ( payload.ìüöúâ > 3 ) writer.Write( (ushort)payload.ûÿøãîíþí );
            if ( payload.ìüöúâ > 4 ) writer.Write( (ushort)payload.øèôìëøêã );
            if ( payload.ìüöúâ > 5 ) writer.Write( (ushort)payload.øñàëìþóî );
            if ( payload.ìüöúâ > 6 ) writer.Write( (ushort)payload.éøêóèôïö );
            if ( payload.ìüöúâ > 7 ) writer.Write( (ushort)payload.øãâêáôüü );
            if ( payload.ìüöúâ > 8 ) writer.Write( (ushort)payload.åçðøæöëå );
            if ( payload.ìüöúâ > 9 ) writer.Write( (ushort)payload.ùùâêúþáãí );
            if ( payload.ìüöúâ > 10 ) writer.Write( (ushort)payload.êøüçòûòóê );
            if ( payload.ìüöúâ > 11 ) writer.Write( (ushort)payload.ðâøÿÿòàòì );
            if ( payload.ìüöúâ > 12 ) writer.Write( (ushort)payload.úûïâçáÿüþ );
            if ( payload.ìüöúâ > 13 ) writer.Write( (ushort)payload.àâáóåìáàá );
            if ( payload.ìüöúâ > 14 ) writer.Write( (ushort)payload.êÿîäæúìñæ );
            if ( payload.ìüöúâ > 15 ) writer.Write( (ushort)payload.àèøåûêöëâ );
            if ( payload.ìüöúâ > 16 ) writer.Write( (ushort)payload.úÿàñêäìåé );
            if ( payload.ìüöúâ > 17 ) writer.Write( (ushort)payload.ñùüüááåìç );
            if ( payload.ìüöúâ > 18 ) writer.Write( (ushort)payload.óòôçûîèÿö );
            if ( payload.ìüöúâ > 19 ) writer.Write( (ushort)payload.ùñóóçåàøâ );
        }
        public static void òðõîèãäãèåïè ( short version, BinaryReader reader, ref ïïèåÿõèäâñôêâíö payload ) {        
            // Reads the count, then a ushort for each slot below it. Slots at or above the count
            // are set to 0, so a reused struct keeps no stale values. A count above 20 reads only
            // 20 values and leaves the rest of its bytes in the stream.
            payload.ìüöúâ = reader.ReadByte();
            payload.òúñàçóúá = payload.ìüöúâ > 0 ? reader.ReadUInt16() : 0;
            payload.çëèìõÿëÿ = payload.ìüöúâ > 1 ? reader.ReadUInt16() : 0;
            payload.øëõòëêíé = payload.ìüöúâ > 2 ? reader.ReadUInt16() : 0;
            payload.ûÿøãîíþí = payload.ìüöúâ > 3 ? reader.ReadUInt16() : 0;
            payload.øèôìëøêã = payload.ìüöúâ > 4 ? reader.ReadUInt16() : 0;
            payload.øñàëìþóî = payload.ìüöúâ > 5 ? reader.ReadUInt16() : 0;
            payload.éøêóèôïö = payload.ìüöúâ > 6 ? reader.ReadUInt16() : 0;
            payload.øãâêáôüü = payload.ìüöúâ > 7 ? reader.ReadUInt16() : 0;
            payload.åçðøæöëå = payload.ìüöúâ > 8 ? reader.ReadUInt16() : 0;
            payload.ùùâêúþáãí = payload.ìüöúâ > 9 ? reader.ReadUInt16() : 0;
            payload.êøüçòûòóê = payload.ìüöúâ > 10 ? reader.ReadUInt16() : 0;
            payload.ðâøÿÿòàòì = payload.ìüöúâ > 11 ? reader.ReadUInt16() : 0;
            payload.úûïâçáÿüþ = payload.ìüöúâ > 12 ? reader.ReadUInt16() : 0;
            payload.àâáóåìáàá = payload.ìüöúâ > 13 ? reader.ReadUInt16() : 0;
            payload.êÿîäæúìñæ = payload.ìüöúâ > 14 ? reader.ReadUInt16() : 0;
            payload.àèøåûêöëâ = payload.ìüöúâ > 15 ? reader.ReadUInt16() : 0;
            payload.úÿàñêäìåé = payload.ìüöúâ > 16 ? reader.ReadUInt16() : 0;
            payload.ñùüüááåìç = payload.ìüöúâ > 17 ? reader.ReadUInt16() : 0;
            payload.óòôçûîèÿö = payload.ìüöúâ > 18 ? reader.ReadUInt16() : 0;
            payload.ùñóóçåàøâ = payload.ìüöúâ > 19 ? reader.ReadUInt16() : 0;
        }
        /// <summary>
        /// Dispatches by version in the same way as the Read overload for åüøíçëêùñáîê. An unknown
        /// version falls to the highest registered reader, and an empty table throws.
        /// </summary>
        public static void Read(short version, BinaryReader reader, ref ïïèåÿõèäâñôêâíö payload) {
            if ( ïõîàäöùíüóõñúøà.ContainsKey(version) ) {
                ïõîàäöùíüóõñúøà[version]( version, reader, ref payload );
                return;
            }
            if ( ïõîàäöùíüóõñúøà.Count > 0 ) {
                List<short> versions = new List<short>( ïõîàäöùíüóõñúøà.Keys );
                versions.Sort();
                ïõîàäöùíüóõñúøà[versions[versions.Count - 1]]( version, reader, ref payload );
                return;
            }
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version.ToString());
        }
        /// <summary>
        /// The array must have exactly four elements, which are written as four little-endian
        /// uint32 values, 16 bytes in all. A wrong length throws before anything is written.
        /// </summary>
        public static void Write( BinaryWriter writer, ref uint[] smokeFlags ) {
            if ( smokeFlags.Length != 4 ) throw new ùùôëÿøìàòðöûë("Write: Invalid smoke flags");
            writer.Write(smokeFlags[0] );
            writer.Write(smokeFlags[1] );
            writer.Write(smokeFlags[2] );
            writer.Write(smokeFlags[3] );
        }
        /// <summary>
        /// Fills the caller's existing four-element array in place. The length check comes before
        /// any read, so an array of the wrong size leaves the stream position unchanged. A null
        /// array throws NullReferenceException at that check.
        /// </summary>
        public static void Read ( short version, BinaryReader reader, ref uint[] smokeFlags ) {        
            if ( smokeFlags.Length != 4 ) throw new ùùôëÿøìàòðöûë("Read: Invalid smoke flags");
            smokeFlags[0] = reader.ReadUInt32 ();
            smokeFlags[1] = reader.ReadUInt32 ();
            smokeFlags[2] = reader.ReadUInt32 ();
            smokeFlags[3] = reader.ReadUInt32 ();
        }
    #endregion

    }
}
