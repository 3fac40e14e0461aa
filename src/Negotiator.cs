/*
 * Packs one aircraft state and its companion extended record into a binary stream, and reads it
 * back in one of three layouts: a single float, a compact version-gated set, or the full record.
 * Write always emits the full layout, with every version-gated field present. ReadFull consumes
 * that layout in the same order, and skips or defaults fields for older version numbers. Read is
 * the entry point for decoding. It picks a handler from the version-keyed delegate table
 * ûèåìõþôîùëúæðåïàæåìþù, so the handler registered for a version decides which of the three
 * readers runs. Writer and reader must agree field for field, because nothing in the stream marks
 * where one value ends.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Pipes;
using System.IO;

namespace JoinFS
{
    public partial class ðõä
    {
        /// <summary>
        /// Has no version parameter, so the output always has the newest shape: every field that
        /// ReadFull gates on 10013, 10015 or 10016 is written unconditionally. Decoding this output
        /// with ReadFull therefore needs a version of at least 10016, or the reader will stop short
        /// and leave trailing bytes. Bit-packed fields keep only whether a value is non-zero, so
        /// the round trip is lossy: a flag field holding 5 is written as a set bit and read back by
        /// ReadFull as 1.
        /// </summary>
        public static void Write(BinaryWriter writer, ref éòäëúðÿðïñëðâ aircraft, éôåèéõõññòììáçóôÿï extended)
        {
            // Five leading byte-sized values, matching the five ReadByte calls at the start of
            // ReadFull after its pre-10012 skip.
            writer.Write((byte)aircraft.ãáèáàãúèøçÿû);
            writer.Write((byte)aircraft.àæèðäúúðêâþîí);
            writer.Write((byte)aircraft.çàüþäùöãñþíìö);
            writer.Write((byte)aircraft.æâäèåèòôêèôòá);
            writer.Write((byte)aircraft.åééñöäÿãöÿüíó);

            // Four flags share one byte in bits 0x01 to 0x08. The upper four bits stay zero, and
            // ReadFull ignores them.
            var statusBits = (byte)0;
            
            if (aircraft.øùôÿèàòö != 0)
            {
                statusBits += 0x01;
            }
            if (aircraft.óðâõñþäï != 0)
            {
                statusBits += 0x02;
            }
            if (aircraft.åöãæþïíé != 0)
            {
                statusBits += 0x04;
            }
            if (aircraft.ñãéôæóèð != 0)
            {
                statusBits += 0x08;
            }
            writer.Write(statusBits);

            // Eight flags fill every bit of this byte. The bit order here must match the masks
            // ReadFull applies to the same byte.
            var lightBits = (byte)0;

            if (aircraft.ëþÿäçïðüíèø != 0)
            {
                lightBits += 0x01;
            }
            if (aircraft.òçáñâûþóñïé != 0)
            {
                lightBits += 0x02;
            }
            if (aircraft.ñûéúàõëãäãó != 0)
            {
                lightBits += 0x04;
            }
            if (aircraft.úðïëàæêîþåú != 0)
            {
                lightBits += 0x08;
            }
            if (aircraft.þèñáõóóáì != 0)
            {
                lightBits += 0x10;
            }
            if (aircraft.ôëêüîüûòä != 0)
            {
                lightBits += 0x20;
            }
            if (aircraft.öðòìôþáäù != 0)
            {
                lightBits += 0x40;
            }
            if (aircraft.üõõéæñþêÿ != 0)
            {
                lightBits += 0x80;
            }
            writer.Write(lightBits);
            
            // Sixteen values from the extended record are written without a cast, so their width
            // comes from their declared types. ReadFull reads all sixteen back with ReadInt16, in
            // exactly this order.
            writer.Write(extended.àøõáúâöóó);
            writer.Write(extended.íöìôäåçëâ);
            writer.Write(extended.ñøåõÿæêüð);
            writer.Write(extended.êáôêíâìëî);
            writer.Write(extended.ôðèäüâþï);
            writer.Write(extended.òéïøçæôö);
            writer.Write(extended.ëãèæðöõñ);
            writer.Write(extended.ûôùðìíòë);
            writer.Write(extended.âòãäíþåñêæ);
            writer.Write(extended.êúòñîèÿïêÿ);
            writer.Write(extended.ùúàéíüþåúà);
            writer.Write(extended.îìòêãþöüðà);
            writer.Write(extended.ïöåöû);
            writer.Write(extended.úôæóè);    
            writer.Write(extended.æñàëô);
            writer.Write(extended.åáþàï);

            // The first of two full switch bytes, bits 0x01 through 0x80 in field order.
            var switchBits = (byte)0;

            if (aircraft.åéíëùæêáöååà != 0)
            {
                switchBits += 0x01;
            }
            if (aircraft.óôâìîíæíçáùþ != 0)
            {
                switchBits += 0x02;
            }
            if (aircraft.òûãîâëúéãóòã != 0)
            {
                switchBits += 0x04;
            }
            if (aircraft.õíåïòðôâþäáë != 0)
            {
                switchBits += 0x08;
            }
            if (aircraft.ôèáùèõñäçòóãù != 0)
            {
                switchBits += 0x10;
            }
            if (aircraft.òäèúÿëüéæéøâê != 0)
            {
                switchBits += 0x20;
            }
            if (aircraft.éòûàöúüóíþòàþ != 0)
            {
                switchBits += 0x40;
            }
            if (aircraft.éòõõåòäüøõêêÿ != 0)
            {
                switchBits += 0x80;
            }
            writer.Write(switchBits);

            // The same local is reset and reused for the second switch byte. Without the reset,
            // bits from the first byte would carry into the second.
            switchBits = (byte)0;

            if (aircraft.ûîâõòâëÿëá != 0)
            {
                switchBits += 0x01;
            }
            if (aircraft.íüõùçûâûðà != 0)
            {
                switchBits += 0x02;
            }
            if (aircraft.öììóïìùìáñ != 0)
            {
                switchBits += 0x04;
            }
            if (aircraft.àêðõêêþæâà != 0)
            {
                switchBits += 0x08;
            }
            if (aircraft.âïãàúíæàüæä != 0)
            {
                switchBits += 0x10;
            }
            if (aircraft.úðöìñæðûúüø != 0)
            {
                switchBits += 0x20;
            }
            if (aircraft.üèêëøÿõäëêè != 0)
            {
                switchBits += 0x40;
            }
            if (aircraft.úëõúâÿÿàâãî != 0)
            {
                switchBits += 0x80;
            }
            writer.Write(switchBits);

            // Six values narrowed to Int16, then one narrowed to a byte. ReadFull reads them with
            // ReadInt16 and ReadByte in the same order.
            writer.Write((Int16)aircraft.íúòá);
            writer.Write((Int16)aircraft.ìçèò);
            writer.Write((Int16)aircraft.ûîôæ);
            writer.Write((Int16)aircraft.æãüü);
            writer.Write((Int16)aircraft.ðäþüðé);
            writer.Write((Int16)aircraft.ôáüôèñ);
            writer.Write((byte)aircraft.ÿøòëâ);

            // Bit 0x02 is never set in this byte, so when ReadFull decodes it, bit 0x02 always
            // reads back as 0.
            var flagBits = (byte)0;

            if (aircraft.üìæÿìäü != 0)
            {
                flagBits += 0x01;
            }
            if (aircraft.èáåüïð != 0)
            {
                flagBits += 0x04;
            }
            if (aircraft.õøìôöôëñó != 0)
            {
                flagBits += 0x08;
            }
            if (aircraft.åáøôøãøëìóéõñôç != 0)
            {
                flagBits += 0x10;
            }
            if (aircraft.åèíûêúúüôüèùèòöõ != 0)
            {
                flagBits += 0x20;
            }
            // This test is inverted relative to the others: the bit is set when the value is
            // anything other than 1. ReadFull turns a set bit into 2 (only from version 10016) and
            // a clear bit into 1. So 1 round-trips as 1, while 0 or 3 both come back as 2.
            if (aircraft.öàâúïÿãçö != 1)
            {
                flagBits += 0x40;
            }
            if (aircraft.èóàêâÿíàîàñùëüúí != 0)
            {
                flagBits += 0x80;
            }

            writer.Write(flagBits);

            // The second flag byte mixes one flag from the extended record (bit 0x01) with flags
            // from the aircraft.
            flagBits = (byte)0;

            if (extended.îóùðòöï != 0)
            {
                flagBits += 0x01;
            }
            if (aircraft.õþäïí != 0)
            {
                flagBits += 0x02;
            }
            if (aircraft.èêüô != 0)
            {
                flagBits += 0x04;
            }
            // Only an exact value of 100 sets this bit, and ReadFull restores it as either 100 or
            // 0. A value such as 50 is therefore written as a clear bit and read back as 0.
            if (aircraft.åööâòþ == 100)
            {
                flagBits += 0x08;
            }
            if (aircraft.åçø != 0)
            {
                flagBits += 0x10;
            }
            if (aircraft.þãáàûéùë != 0)
            {
                flagBits += 0x20;
            }
            if (aircraft.õêò != 0)
            {
                flagBits += 0x40;
            }
            if (aircraft.åòì != 0)
            {
                flagBits += 0x80;
            }

            writer.Write(flagBits);

            // Two Int16 values, followed by values written at their declared widths. ReadFull
            // reads the next ten as Int32, then one Single, two strings and one Int32.
            writer.Write((Int16)aircraft.æúóù);
            writer.Write((Int16)aircraft.ìâíæ);
            writer.Write(aircraft.òáïòíãøïðá);
            writer.Write(aircraft.ëêñäâõäòìá);
            writer.Write(aircraft.þàãðëëèåëö);
            writer.Write(aircraft.åéüâóéùéõõ);
            writer.Write(aircraft.õñùàúïöòóø);
            writer.Write(aircraft.ðàóüäëàøèâ);
            writer.Write(aircraft.üïæææíõõàðâ);
            writer.Write(aircraft.ìüîðüâøâñûä);
            writer.Write(aircraft.úïïëèïàíÿëò);
            writer.Write(aircraft.ðíùàèþôóæûà);
            writer.Write(aircraft.ìçäåþú);
            writer.Write(aircraft.úÿøå);
            // BinaryWriter writes each string with a length prefix, which is what lets ReadString
            // in ReadFull and ReadCompact find the end of the string.
            writer.Write(aircraft.ðã);
            writer.Write(aircraft.îëê);

            // ReadFull reads this value only from version 13 on, and the next one only from
            // version 10015 on.
            writer.Write((Int16)aircraft.áçïâúêéçüáûøîí);
            writer.Write((UInt16)aircraft.ëàüé);


            // Stores the value in sixteenths as an unsigned 16-bit integer; ReadFull multiplies by
            // 0.0625 to undo it. Example: 1013.25 × 16 = 16212, which reads back as 1013.25.
            // 1013.3 × 16 = 16212.8, which the cast truncates to 16212, so it also reads back as
            // 1013.25. Negative values or values of 4096 and above do not fit the 16-bit range.
            writer.Write((UInt16)(aircraft.ðõçäêëïðú * 16));

            // Four flags in the low nibble. ReadFull reads this byte only from version 10016 on.
            var bitField = (byte) 0x00;

            if (aircraft.ëíøæãÿêóóåêøçÿîâ != 0)
                bitField += 0x01;

            if (aircraft.ñùàèéãÿôïíáþêäêâ != 0)
                bitField += 0x02;

            if (aircraft.æõìóõûçêêüêüéìóéøó != 0)
                bitField += 0x04;

            if (aircraft.ïäïûñòéîìöñ != 0)
                bitField += 0x08;

            writer.Write(bitField);

            // Three trailing Int16 values close the record. ReadFull reads them only from version
            // 10016 on, and leaves them at 0 otherwise.
            writer.Write((Int16)aircraft.ùóââîôâùáôÿéüïñ);
            writer.Write((Int16)aircraft.êàáôñàãóëíçþåïõ);
            writer.Write((Int16)aircraft.áúüôëñííõÿùèòìñ);
        }



        /// <summary>
        /// Consumes exactly one Single from the stream. The two following fields receive fixed
        /// values instead of being read, so a record in this layout carries no data for them.
        /// </summary>
        public static void ReadAltitudeOnly(Int16 version, BinaryReader reader, ref éòäëúðÿðïñëðâ aircraft, éôåèéõõññòììáçóôÿï extended)
        {
            aircraft.îóùðòöï = reader.ReadSingle();
            aircraft.ðäþüðé                = 0x1200;
            aircraft.ôáüôèñ                = 0;
    
        }

        /// <summary>
        /// Reads a float and two Int16 values. Each remaining field is read only if the version
        /// reaches its threshold; otherwise the field gets a default and no bytes are consumed.
        /// Because the gates decide the byte layout, changing any threshold changes where every
        /// later field starts.
        /// </summary>
        public static void ReadCompact(Int16 version, BinaryReader reader, ref éòäëúðÿðïñëðâ aircraft, éôåèéõõññòììáçóôÿï extended)
        {
            aircraft.îóùðòöï = reader.ReadSingle();
            aircraft.ðäþüðé = reader.ReadInt16();
            aircraft.ôáüôèñ = reader.ReadInt16();

            // For versions below 10005, both byte fields default to 0 without touching the stream.
            // For example, version 10004 skips them and goes straight to the 10007-gated group,
            // which it also skips.
            aircraft.ÿøòëâ       = version           < 10005 ? 0   : reader.ReadByte();

            aircraft.åööâòþ = version < 10005 ? 0 : reader.ReadByte();
            aircraft.àæèðäúúðêâþîí = version < 10007 ? 0 : reader.ReadByte();
            aircraft.þãáàûéùë = version < 10007 ? 0 : reader.ReadByte(); 
            
            // Unlike its neighbours, this field defaults to 1 rather than 0 for versions below
            // 10007.
            aircraft.õêò = version < 10007 ? (byte)1 : reader.ReadByte();
            aircraft.åòì = version < 10007 ? (byte)0 : reader.ReadByte();
            
            aircraft.òáïòíãøïðá = version < 10007 ? 0 : reader.ReadInt32();
            aircraft.ëêñäâõäòìá = version < 10007 ? 0 : reader.ReadInt32();
            aircraft.þàãðëëèåëö = version < 10007 ? 0 : reader.ReadInt32();
            aircraft.åéüâóéùéõõ = version < 10007 ? 0 : reader.ReadInt32();
            aircraft.õñùàúïöòóø = version < 10007 ? 0 : reader.ReadInt32();

            // The 10009-gated value comes before the four 10008-gated ones in the stream. A
            // version-10008 record therefore has the four Int32 values immediately after the 10007
            // group, with this field left at 0.
            aircraft.ðàóüäëàøèâ = version < 10009 ? 0 : reader.ReadInt32();

            aircraft.üïæææíõõàðâ = version < 10008 ? 0 : reader.ReadInt32();
            aircraft.ìüîðüâøâñûä = version < 10008 ? 0 : reader.ReadInt32();
            aircraft.úïïëèïàíÿëò = version < 10008 ? 0 : reader.ReadInt32();
            aircraft.ðíùàèþôóæûà = version < 10008 ? 0 : reader.ReadInt32();

            // The last four fields come in only from version 10004: a byte, two length-prefixed
            // strings and an Int32. Older versions get 0 or empty strings.
            aircraft.åçø = version < 10004 ? 0 : reader.ReadByte();

            aircraft.úÿøå = version < 10004 ? "" : reader.ReadString();
            aircraft.ðã = version < 10004 ? "" : reader.ReadString();
            aircraft.îëê = version < 10004 ? 0 : reader.ReadInt32();
        }

        /// <summary>
        /// Mirrors Write field for field, using each value's position to decide what it is. Fields
        /// added in later versions are read only when the version allows and are defaulted
        /// otherwise, so a single method can decode every full-record version.
        /// </summary>
        public static void ReadFull(Int16 version, BinaryReader reader, ref éòäëúðÿðïñëðâ aircraft, éôåèéõõññòììáçóôÿï extended)
        {
            // Records older than 10012 start with five Int16 values, 10 bytes in total. These are
            // read and discarded so the stream lines up with the first byte field.
            if (version < 10012)
            {
                reader.ReadInt16();
                reader.ReadInt16();
                reader.ReadInt16();
                reader.ReadInt16();
                reader.ReadInt16();
            }

            aircraft.ãáèáàãúèøçÿû = reader.ReadByte();
            aircraft.àæèðäúúðêâþîí = reader.ReadByte();
            aircraft.çàüþäùöãñþíìö = reader.ReadByte();
            aircraft.æâäèåèòôêèôòá = reader.ReadByte();
            aircraft.åééñöäÿãöÿüíó = reader.ReadByte();

            // Each packed flag is decoded to exactly 0 or 1, whatever non-zero value was
            // originally written.
            var  bits = reader.ReadByte();
            aircraft.øùôÿèàòö = (bits & 0x01) == 0 ? 0 : 1;
            aircraft.óðâõñþäï = (bits & 0x02) == 0 ? 0 : 1;
            aircraft.åöãæþïíé = (bits & 0x04) == 0 ? 0 : 1;
            aircraft.ñãéôæóèð = (bits & 0x08) == 0 ? 0 : 1;

            bits = reader.ReadByte();
            aircraft.ëþÿäçïðüíèø = (bits & 0x01) == 0 ? 0 : 1;
            aircraft.òçáñâûþóñïé = (bits & 0x02) == 0 ? 0 : 1;
            aircraft.ñûéúàõëãäãó = (bits & 0x04) == 0 ? 0 : 1;
            aircraft.úðïëàæêîþåú = (bits & 0x08) == 0 ? 0 : 1;
            aircraft.þèñáõóóáì = (bits & 0x10) == 0 ? 0 : 1;
            aircraft.ôëêüîüûòä = (bits & 0x20) == 0 ? 0 : 1;
            aircraft.öðòìôþáäù = (bits & 0x40) == 0 ? 0 : 1;
            aircraft.üõõéæñþêÿ = (bits & 0x80) == 0 ? 0 : 1;

            extended.àøõáúâöóó = reader.ReadInt16();
            extended.íöìôäåçëâ = reader.ReadInt16();
            extended.ñøåõÿæêüð = reader.ReadInt16();
            extended.êáôêíâìëî = reader.ReadInt16();
            extended.ôðèäüâþï = reader.ReadInt16();
            extended.òéïøçæôö = reader.ReadInt16();
            extended.ëãèæðöõñ = reader.ReadInt16();
            extended.ûôùðìíòë = reader.ReadInt16();
            extended.âòãäíþåñêæ = reader.ReadInt16();
            extended.êúòñîèÿïêÿ = reader.ReadInt16();
            extended.ùúàéíüþåúà = reader.ReadInt16();
            extended.îìòêãþöüðà = reader.ReadInt16();
            extended.ïöåöû = reader.ReadInt16();
            extended.úôæóè = reader.ReadInt16();
            extended.æñàëô = reader.ReadInt16();
            extended.åáþàï = reader.ReadInt16();

            bits = reader.ReadByte();
            aircraft.åéíëùæêáöååà = (bits & 0x01) == 0 ? 0 : 1;
            aircraft.óôâìîíæíçáùþ = (bits & 0x02) == 0 ? 0 : 1;
            aircraft.òûãîâëúéãóòã = (bits & 0x04) == 0 ? 0 : 1;
            aircraft.õíåïòðôâþäáë = (bits & 0x08) == 0 ? 0 : 1;
            aircraft.ôèáùèõñäçòóãù = (bits & 0x10) == 0 ? 0 : 1;
            aircraft.òäèúÿëüéæéøâê = (bits & 0x20) == 0 ? 0 : 1;
            aircraft.éòûàöúüóíþòàþ = (bits & 0x40) == 0 ? 0 : 1;
            aircraft.éòõõåòäüøõêêÿ = (bits & 0x80) == 0 ? 0 : 1;

            bits = reader.ReadByte();
            aircraft.ûîâõòâëÿëá = (bits & 0x01) == 0 ? 0 : 1;
            aircraft.íüõùçûâûðà = (bits & 0x02) == 0 ? 0 : 1;
            aircraft.öììóïìùìáñ = (bits & 0x04) == 0 ? 0 : 1;
            aircraft.àêðõêêþæâà = (bits & 0x08) == 0 ? 0 : 1;
            aircraft.âïãàúíæàüæä = (bits & 0x10) == 0 ? 0 : 1;
            aircraft.úðöìñæðûúüø = (bits & 0x20) == 0 ? 0 : 1;
            aircraft.üèêëøÿõäëêè = (bits & 0x40) == 0 ? 0 : 1;
            aircraft.úëõúâÿÿàâãî = (bits & 0x80) == 0 ? 0 : 1;

            aircraft.íúòá = reader.ReadInt16();
            aircraft.ìçèò = reader.ReadInt16();
            aircraft.ûîôæ = reader.ReadInt16();
            aircraft.æãüü = reader.ReadInt16();
            aircraft.ðäþüðé = reader.ReadInt16();
            aircraft.ôáüôèñ = reader.ReadInt16();
            aircraft.ÿøòëâ = reader.ReadByte();

            bits = reader.ReadByte();
            aircraft.üìæÿìäü = (bits & 0x01) == 0 ? 0 : 1;
            aircraft.óêéùä = (bits & 0x02) == 0 ? 0 : 1;
            aircraft.èáåüïð = (bits & 0x04) == 0 ? 0 : 1;
            aircraft.õøìôöôëñó = (bits & 0x08) == 0 ? 0 : 1;
            aircraft.åáøôøãøëìóéõñôç = (bits & 0x10) == 0 ? 0 : 1;
            aircraft.åèíûêúúüôüèùèòöõ = (bits & 0x20) == 0 ? 0 : 1;
            // Before version 10016, this bit is ignored and the field is always 1. From 10016 on,
            // a set bit gives 2 and a clear bit gives 1, which inverts the test Write uses.
            aircraft.öàâúïÿãçö = version >= 10016 && (bits & 0x40) != 0 ? 2 : 1;
            aircraft.èóàêâÿíàîàñùëüúí = (bits & 0x80) == 0 ? 0 : 1;

            bits = reader.ReadByte();
            // Writes into the extended record rather than the aircraft, as an Int16 of 0 or 1.
            extended.îóùðòöï = (bits & 0x01) != 0 ? (Int16)1 : (Int16)0;
            aircraft.õþäïí = (bits & 0x02) == 0 ? 0 : 1;
            aircraft.èêüô = (bits & 0x04) == 0 ? 0 : 1;
            // A set bit restores exactly 100, and a clear bit gives 0, matching the equality test
            // in Write.
            aircraft.åööâòþ = (bits & 0x08) != 0 ? 100 : 0;
            aircraft.åçø = (bits & 0x10) == 0 ? 0 : 1;
            aircraft.þãáàûéùë = (bits & 0x20) == 0 ? 0 : 1;
            aircraft.õêò = (bits & 0x40) == 0 ? 0 : 1;
            aircraft.åòì = (bits & 0x80) == 0 ? 0 : 1;

            aircraft.æúóù = reader.ReadInt16();
            aircraft.ìâíæ = reader.ReadInt16();
            aircraft.òáïòíãøïðá = reader.ReadInt32();
            aircraft.ëêñäâõäòìá = reader.ReadInt32();
            aircraft.þàãðëëèåëö = reader.ReadInt32();
            aircraft.åéüâóéùéõõ = reader.ReadInt32();
            aircraft.õñùàúïöòóø = reader.ReadInt32();
            aircraft.ðàóüäëàøèâ = reader.ReadInt32();
            aircraft.üïæææíõõàðâ = reader.ReadInt32();
            aircraft.ìüîðüâøâñûä = reader.ReadInt32();
            aircraft.úïïëèïàíÿëò = reader.ReadInt32();
            aircraft.ðíùàèþôóæûà = reader.ReadInt32();
            aircraft.ìçäåþú = reader.ReadSingle();
            aircraft.úÿøå = reader.ReadString();
            aircraft.ðã = reader.ReadString();
            aircraft.îëê = reader.ReadInt32();

            // Each version threshold adds the field written at the same position by Write. Reading
            // an older version leaves later bytes unread, so a newer-format stream must not be
            // decoded with an older version number.
            aircraft.áçïâúêéçüáûøîí = version < 10013 ? 0 : reader.ReadInt16();
            aircraft.ëàüé = version < 10015 ? 0 : reader.ReadUInt16();
            // Converts sixteenths back to a float: a stored 16208 gives 1013.0. Versions before
            // 10016 carry no such value, so 1013 is used instead.
            aircraft.ðõçäêëïðú = version >= 10016 ? reader.ReadUInt16() * 0.0625f : 1013f;

            // For older versions no byte is read, and a zero byte leaves all four flags at 0.
            bits = version >= 10016 ? reader.ReadByte() : (byte)0;
            aircraft.ëíøæãÿêóóåêøçÿîâ = (bits & 0x01) == 0 ? 0 : 1;
            aircraft.ñùàèéãÿôïíáþêäêâ = (bits & 0x02) == 0 ? 0 : 1;
            aircraft.æõìóõûçêêüêüéìóéøó = (bits & 0x04) == 0 ? 0 : 1;
            aircraft.ïäïûñòéîìöñ = (bits & 0x08) == 0 ? 0 : 1;

            aircraft.ùóââîôâùáôÿéüïñ = version < 10016 ? 0 : reader.ReadInt16();
            aircraft.êàáôñàãóëíçþåïõ = version < 10016 ? 0 : reader.ReadInt16();
            aircraft.áúüôëñííõÿùèòìñ = version < 10016 ? 0 : reader.ReadInt16();
        }

        /// <summary>
        /// Dispatches the decode to the handler registered for this exact version. If there is
        /// none, it uses the handler with the highest registered version, and passes the original
        /// version number through so the handler's own gates still apply.
        /// </summary>
        public static void Read(Int16 version, BinaryReader reader, ref éòäëúðÿðïñëðâ aircraft, éôåèéõõññòììáçóôÿï extended)
        {
            // An exact match wins, even over a higher registered version.
            if (ûèåìõþôîùëúæðåïàæåìþù.ContainsKey(version))
            {
                ûèåìõþôîùëúæðåïàæåìþù[version](version, reader, ref aircraft, extended);
                return;
            }

            if (ûèåìõþôîùëúæðåïàæåìþù.Count > 0)
            {
                // Copies and sorts the keys on every call that misses an exact match, then takes
                // the largest. Example: with handlers for 10005 and 10016, a request for 10010 (or
                // for 9000) runs the 10016 handler, passing 10010 (or 9000) as the version.
                List<Int16> versions = new List<Int16>(ûèåìõþôîùëúæðåïàæåìþù.Keys);

                versions.Sort();

                ûèåìõþôîùëúæðåïàæåìþù[versions[versions.Count - 1]](version, reader, ref aircraft, extended);
                return;
            }

            // Reached only when the table is empty, so any version at all is rejected with this
            // message.
            throw new ùùôëÿøìàòðöûë("Invalid version on data read: " + version);
        }
    }
}
