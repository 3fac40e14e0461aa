/*
 * Holds aircraft objects and the fixed-layout records they exchange. The abstract éùáàöåÿõ is
 * built in one of two ways: from a marshalled èðåðæóçäëïàûÿ record, where a non-zero éïøðêä
 * decides ownership, or from a (ushort, uint) pair handed straight to the ãúä base. Each instance
 * holds its own set of Control objects keyed by àçïìû members, plus name strings, four flag bits
 * of üúãêïâäîîóãè exposed as booleans, and a wind group parsed from a report string. The Pack = 1
 * structs fix field order and size for interop, and the delegate types describe handlers that read
 * values from a BinaryReader, some filling one of those structs by reference.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
	public partial class ðõä
	{
		public abstract partial class éùáàöåÿõ : ðõä.ãúä
		{
			/// <summary>
			/// Builds an object from a marshalled record: both name strings are copied, and ùíéæü
			/// seeds both ìèÿþàñëòìü and åùîõçèâíâñ, so the two start equal. No base call is
			/// written, so field initializers and then the parameterless ãúä constructor run before
			/// this body; ñûþäàñðò and ôüþæ therefore hold empty strings until they are overwritten
			/// here.
			/// </summary>
			public éùáàöåÿõ(uint þÿôôø, ðõä.èðåðæóçäëïàûÿ êôúùþäá)
			{
				this.þÿôôø = þÿôôø;
				this.ñûþäàñðò = êôúùþäá.ñûþäàñðò;
				this.ôüþæ = êôúùþäá.ôüþæ;
				this.ìèÿþàñëòìü = êôúùþäá.ùíéæü;
				this.åùîõçèâíâñ = êôúùþäá.ùíéæü;
				// Any non-zero éïøðêä, not only 1, selects Owner.öø and sets ùâöþ, åíîûîëâþú and
				// íûóèëÿ to true. The early return skips the Owner.ðõä assignment. With zero,
				// those three booleans are left untouched.
				if (êôúùþäá.éïøðêä != 0)
				{
					base.owner = ðõä.ãúä.Owner.öø;
					this.ùâöþ = true;
					this.åíîûîëâþú = true;
					this.íûóèëÿ = true;
					return;
				}
				base.owner = ðõä.ãúä.Owner.ðõä;
			}

			/// <summary>
			/// The other build path passes both values to ãúä unchanged. The string fields keep
			/// their empty defaults, and owner stays as ãúä leaves it, since nothing here assigns
			/// it.
			/// </summary>
			public éùáàöåÿõ(ushort îòõóçëéðö, uint þêðíñ) : base(îòõóçëéðö, þêðíñ)
			{
			}

			/// <summary>
			/// Stores the whole report in ûõóëÿ before searching, so ûõóëÿ is updated even when no
			/// wind group is found. A null argument is stored first and then makes Regex.Match
			/// throw. The pattern is not anchored, so a six-digit run such as "123456KT" yields
			/// "23456KT". For "12005MPS" the knots search fails and the fallback below matches.
			/// </summary>
			public void õîîâãöïùåá(string ûõóëÿ)
			{
				this.ûõóëÿ = ûõóëÿ;
				Regex regex = new Regex("\\d{5}KT");
				Match match = regex.Match(ûõóëÿ);
				// Only the first match is kept; a gust group such as "27015G25KT" does not match
				// because the letter breaks the five-digit run, so it is not taken here.
				if (match.Success)
				{
					this.æüüá = match.Value;
					return;
				}
				// Metres per second is the fallback. When neither form is found, the wind group is
				// cleared so it cannot be stale against the new report.
				regex = new Regex("\\d{5}MPS");
				match = regex.Match(ûõóëÿ);
				if (match.Success)
				{
					this.æüüá = match.Value;
				}
				else
				{
					this.æüüá = "";
				}
			}

			/// <summary>
			/// Tests bit 0 (value 1) of üúãêïâäîîóãè. The four properties test bits 0 to 3
			/// independently, so a flag word of 5 makes this one and òõáþíûðÿäéêõîæøîþàìðìòæ true
			/// and the other two false. Higher bits are ignored by all four.
			/// </summary>
			public bool àîòöáçûéúùáïð
			{
				get
				{
					return (this.üúãêïâäîîóãè & 1) != 0;
				}
			}

			/// <summary>
			/// Bit 1 (value 2); for example, a flag word of 6 sets this and the bit-2 property.
			/// </summary>
			public bool èùøüèæððÿÿôùìêëüùñèé
			{
				get
				{
					return (this.üúãêïâäîîóãè & 2) != 0;
				}
			}

			/// <summary>
			/// Bit 2 (value 4).
			/// </summary>
			public bool òõáþíûðÿäéêõîæøîþàìðìòæ
			{
				get
				{
					return (this.üúãêïâäîîóãè & 4) != 0;
				}
			}

			/// <summary>
			/// Bit 3 (value 8); a flag word of 15 makes all four properties true.
			/// </summary>
			public bool óéððõèúÿÿóîðÿîëææ
			{
				get
				{
					return (this.üúãêïâäîîóãè & 8) != 0;
				}
			}

			/// <summary>
			/// Overwritten from the record's ñûþäàñðò by the marshalled constructor; stays empty
			/// when built from the (ushort, uint) pair.
			/// </summary>
			public string ñûþäàñðò = "";

			/// <summary>
			/// Filled the same way from the record's ôüþæ; empty on the other build path.
			/// </summary>
			public string ôüþæ = "";

			/// <summary>
			/// Each Control is created per instance by a field initializer, so every aircraft
			/// object owns a separate set. The àçïìû member and the two numbers go unchanged to the
			/// Control constructor. Most pass zero for both numbers.
			/// </summary>
			public ðõä.Control ãîäñöï = new ðõä.Control(ðõä.àçïìû.ðëëÿäàêøâç, 0, 0);

			public ðõä.Control ìãÿëÿòùñ = new ðõä.Control(ðõä.àçïìû.ààÿðéöøéúàôõ, 0, 0);

			public ðõä.Control ìùïåàøê = new ðõä.Control(ðõä.àçïìû.õëéáõâëñäÿé, 0, 0);

			public ðõä.Control áúôÿëöùêëò = new ðõä.Control(ðõä.àçïìû.óøúäéþäþøåúààðú, 0, 0);

			public ðõä.Control ñàüöçòäêûêþø = new ðõä.Control(ðõä.àçïìû.çøïéïòóÿèüêäéèììé, 0, 0);

			public ðõä.Control ôöîòôðãñöûö = new ðõä.Control(ðõä.àçïìû.ÿîáóèèåúðéêþøæìí, 0, 0);

			public ðõä.Control æáæñíèðíí = new ðõä.Control(ðõä.àçïìû.öçöøþðüçúãåæíì, 0, 0);

			public ðõä.Control äöâúñøúñïè = new ðõä.Control(ðõä.àçïìû.áåòëöãèñÿúáøùúç, 0, 0);

			public ðõä.Control áïþàôóðÿ = new ðõä.Control(ðõä.àçïìû.èíóùõðÿàðøöö, 0, 0);

			public ðõä.Control þüéï = new ðõä.Control(ðõä.àçïìû.êôðñãâûû, 0, 0);

			public ðõä.Control ôçëå = new ðõä.Control(ðõä.àçïìû.ñüðûáüúø, 0, 0);

			public ðõä.Control üìæÿìäü = new ðõä.Control(ðõä.àçïìû.ùùöôíùîôâüèäëò, 0, 0);

			public ðõä.Control õçæøòþúûþá = new ðõä.Control(ðõä.àçïìû.åóôòùóóòòððûãòàèü, 0, 0);

			public ðõä.Control ãáèáàãúèøçÿû = new ðõä.Control(ðõä.àçïìû.æïüþùöîâçøóÿí, 0, 0);

			public ðõä.Control àæèðäúúðêâþîí = new ðõä.Control(ðõä.àçïìû.øèäíæâêôãùîïæï, 0, 0);

			public ðõä.Control çàüþäùöãñþíìö = new ðõä.Control(ðõä.àçïìû.ðþòïùñòûçóïáóô, 0, 0);

			public ðõä.Control æâäèåèòôêèôòá = new ðõä.Control(ðõä.àçïìû.ñáðíààããìøþüãø, 0, 0);

			public ðõä.Control åééñöäÿãöÿüíó = new ðõä.Control(ðõä.àçïìû.äìòÿþðãèõþööãö, 0, 0);

			public ðõä.Control øùôÿèàòö = new ðõä.Control(ðõä.àçïìû.ûåöîëääèîõôñéûû, 0, 0);

			public ðõä.Control óðâõñþäï = new ðõä.Control(ðõä.àçïìû.äôëÿæüêäüöäüîðè, 0, 0);

			public ðõä.Control åöãæþïíé = new ðõä.Control(ðõä.àçïìû.çîâãæàúüüûÿìõüá, 0, 0);

			public ðõä.Control ñãéôæóèð = new ðõä.Control(ðõä.àçïìû.éêøìáïüãìðëòéèù, 0, 0);

			public ðõä.Control ëþÿäçïðüíèø = new ðõä.Control(ðõä.àçïìû.äåøüèñìáôçãùññíðùå, 0, 0);

			public ðõä.Control òçáñâûþóñïé = new ðõä.Control(ðõä.àçïìû.ôÿüüàïæûúîàëûðòôâé, 0, 0);

			public ðõä.Control ñûéúàõëãäãó = new ðõä.Control(ðõä.àçïìû.çòãñèûåâïñíñïðôççæ, 0, 0);

			public ðõä.Control úðïëàæêîþåú = new ðõä.Control(ðõä.àçïìû.îõòúâúíìæíèòêòþûôô, 0, 0);

			public ðõä.Control þèñáõóóáì = new ðõä.Control(ðõä.àçïìû.ååîñôïêíüäûë, 0, 0);

			public ðõä.Control ôëêüîüûòä = new ðõä.Control(ðõä.àçïìû.øöêéëëáéòëùë, 0, 0);

			public ðõä.Control öðòìôþáäù = new ðõä.Control(ðõä.àçïìû.ìëõïùíéùôëùñ, 0, 0);

			public ðõä.Control üõõéæñþêÿ = new ðõä.Control(ðõä.àçïìû.èúöäøúèçôùüõ, 0, 0);

			public ðõä.Control àøõáúâöóó = new ðõä.Control(ðõä.àçïìû.ëæìíúþóìùæàûè, 0, 0);

			public ðõä.Control íöìôäåçëâ = new ðõä.Control(ðõä.àçïìû.íèåíìææäóëåçÿ, 0, 0);

			public ðõä.Control ñøåõÿæêüð = new ðõä.Control(ðõä.àçïìû.áèúâæøøîéèëûó, 0, 0);

			public ðõä.Control êáôêíâìëî = new ðõä.Control(ðõä.àçïìû.öÿìêîâõûêúíúö, 0, 0);

			public ðõä.Control ôðèäüâþï = new ðõä.Control(ðõä.àçïìû.õõàøêùïïÿàóí, 0, 0);

			public ðõä.Control òéïøçæôö = new ðõä.Control(ðõä.àçïìû.ëáòâòúéàóõþå, 0, 0);

			public ðõä.Control ëãèæðöõñ = new ðõä.Control(ðõä.àçïìû.àìíéðïìâéðäø, 0, 0);

			public ðõä.Control ûôùðìíòë = new ðõä.Control(ðõä.àçïìû.àìúêåþûìçãüâ, 0, 0);

			public ðõä.Control âòãäíþåñêæ = new ðõä.Control(ðõä.àçïìû.ðíçúùêáðôÿðãëî, 0, 0);

			public ðõä.Control êúòñîèÿïêÿ = new ðõä.Control(ðõä.àçïìû.üþéøçàäèøçüåàù, 0, 0);

			public ðõä.Control ùúàéíüþåúà = new ðõä.Control(ðõä.àçïìû.çæñúëüçþãøçõçï, 0, 0);

			public ðõä.Control îìòêãþöüðà = new ðõä.Control(ðõä.àçïìû.éîðëêùèÿàéìÿæç, 0, 0);

			public ðõä.Control ïöåöû = new ðõä.Control(ðõä.àçïìû.äõüãçåéãü, 0, 0);

			public ðõä.Control úôæóè = new ðõä.Control(ðõä.àçïìû.ôìëáíéûðê, 0, 0);

			public ðõä.Control æñàëô = new ðõä.Control(ðõä.àçïìû.ëðçãäþûíå, 0, 0);

			public ðõä.Control åáþàï = new ðõä.Control(ðõä.àçïìû.ãèññÿõóúú, 0, 0);

			/// <summary>
			/// One of the few Controls with a non-zero second argument; the value is passed as is
			/// and not interpreted in this file.
			/// </summary>
			public ðõä.Control ðäþüðé = new ðõä.Control(ðõä.àçïìû.ÿþæþìáãúê, 4608, 0);

			public ðõä.Control ôïëîäóæøô = new ðõä.Control(ðõä.àçïìû.åêêêíøæôùÿìóåïÿøï, 0, 0);

			public ðõä.Control ÿâæúøìûöëàãä = new ðõä.Control(ðõä.àçïìû.ëûôêðèøääþäíôíàäèïêþ, 0, 0);

			public ðõä.Control àìëùÿîñðâîçâà = new ðõä.Control(ðõä.àçïìû.ôäôèÿâòñêãëøðæôèöåéþö, 0, 0);

			public ðõä.Control çóðáêôêíåñ = new ðõä.Control(ðõä.àçïìû.ïæÿðèúùâøôèçåñâäçã, 0, 0);

			public ðõä.Control ãôçíüêåâôþéé = new ðõä.Control(ðõä.àçïìû.êîàñááðõìñàúþð, 0, 0);

			public ðõä.Control ÿëëãçàîüõîã = new ðõä.Control(ðõä.àçïìû.çòôôúðöèáâèôíáòëïüë, 0, 0);

			public ðõä.Control ðâàìæõûìñéðíæüëëð = new ðõä.Control(ðõä.àçïìû.ûëüêæôçüåìëááááøüêëÿôùùéó, 0, 0);

			public ðõä.Control øíåàâïöæêõ = new ðõä.Control(ðõä.àçïìû.ðàêñçãâòèæçóêíòòñÿ, 0, 0);

			public ðõä.Control öåùñðçÿïíð = new ðõä.Control(ðõä.àçïìû.óéèïìõðöÿáðñôñäõûû, 0, 0);

			public ðõä.Control éþþûÿåîûõûø = new ðõä.Control(ðõä.àçïìû.õâìîãìúïàÿèàèåíèàáâ, 0, 0);

			public ðõä.Control èÿøûàöÿèì = new ðõä.Control(ðõä.àçïìû.íæãæìâûíóã, 0, 0);

			public ðõä.Control äîðúúÿñæí = new ðõä.Control(ðõä.àçïìû.íùøðñúæêôå, 0, 0);

			public ðõä.Control óêéùä = new ðõä.Control(ðõä.àçïìû.óîûñúøëÿæöéà, 0, 0);

			/// <summary>
			/// Non-zero third argument rather than second; like the others, it is handed unchanged
			/// to Control.
			/// </summary>
			public ðõä.Control îóùðòöï = new ðõä.Control(ðõä.àçïìû.ðôñêÿèêþóîäâûû, 0, 6);

			public ðõä.Control õþäïí = new ðõä.Control(ðõä.àçïìû.éêþêúêìôó, 0, 0);

			public ðõä.Control èêüô = new ðõä.Control(ðõä.àçïìû.ûþøñþíéà, 0, 0);

			public ðõä.Control åööâòþ = new ðõä.Control(ðõä.àçïìû.éäÿøîÿüõöúðîâðêáòåâæ, 0, 8);

			public ðõä.Control þãáàûéùë = new ðõä.Control(ðõä.àçïìû.ïáäéàéíûêåää, 0, 0);

			public ðõä.Control õêò = new ðõä.Control(ðõä.àçïìû.ëæò, 0, 0);

			public ðõä.Control åòì = new ðõä.Control(ðõä.àçïìû.çûð, 0, 0);

			public ðõä.Control æúóù = new ðõä.Control(ðõä.àçïìû.ìñåæíùâá, 0, 0);

			public ðõä.Control ìâíæ = new ðõä.Control(ðõä.àçïìû.ðèõòùèúð, 0, 0);

			/// <summary>
			/// This and the next nine Controls carry non-zero second arguments, in pairs that share
			/// a value. Their names match int fields of çêèéúüþåþåôÿéóéåðúíþ.
			/// </summary>
			public ðõä.Control òáïòíãøïðá = new ðõä.Control(ðõä.àçïìû.ùéîþúêîèêþÿ, 1189888, 0);

			public ðõä.Control ëêñäâõäòìá = new ðõä.Control(ðõä.àçïìû.þìéöïéòçûãð, 1189888, 0);

			public ðõä.Control þàãðëëèåëö = new ðõä.Control(ðõä.àçïìû.àééæîçèúìôè, 1081344, 0);

			public ðõä.Control åéüâóéùéõõ = new ðõä.Control(ðõä.àçïìû.àåéâàëïãæëé, 1081344, 0);

			public ðõä.Control õñùàúïöòóø = new ðõä.Control(ðõä.àçïìû.öäöÿôøÿêðíë, 3424256, 0);

			public ðõä.Control ðàóüäëàøèâ = new ðõä.Control(ðõä.àçïìû.âúâôóðøåãáô, 3424256, 0);

			public ðõä.Control üïæææíõõàðâ = new ðõä.Control(ðõä.àçïìû.óçöôÿþôçòòôí, 1189888, 0);

			public ðõä.Control ìüîðüâøâñûä = new ðõä.Control(ðõä.àçïìû.ðåäþéêôôåöùú, 1189888, 0);

			public ðõä.Control úïïëèïàíÿëò = new ðõä.Control(ðõä.àçïìû.ñøôôòîäçåûûã, 1081344, 0);

			public ðõä.Control ðíùàèþôóæûà = new ðõä.Control(ðõä.àçïìû.ùùúðäõõæòéîé, 1081344, 0);

			public ðõä.Control õøìôöôëñó = new ðõä.Control(ðõä.àçïìû.úòçïïáõûèäëâäüîñ, 0, 0);

			public ðõä.Control åáøôøãøëìóéõñôç = new ðõä.Control(ðõä.àçïìû.íäþäçææþîóêóëüüçõ, 0, 0);

			public ðõä.Control áçïâúêéçüáûøîí = new ðõä.Control(ðõä.àçïìû.ûùòìâäçíîøçòåö, 0, 0);

			public ðõä.Control åèíûêúúüôüèùèòöõ = new ðõä.Control(ðõä.àçïìû.üôåõëüòõõïãáçÿóÿüû, 0, 0);

			public ðõä.Control ùóââîôâùáôÿéüïñ = new ðõä.Control(ðõä.àçïìû.åíåæóèðáûéóâÿüï, 0, 0);

			public ðõä.Control êàáôñàãóëíçþåïõ = new ðõä.Control(ðõä.àçïìû.ÿèùùâàåëúøèåäâù, 0, 0);

			public ðõä.Control èóàêâÿíàîàñùëüúí = new ðõä.Control(ðõä.àçïìû.óûàîùóìÿøïöøâåâëöë, 0, 0);

			public ðõä.Control áúüôëñííõÿùèòìñ = new ðõä.Control(ðõä.àçïìû.ðçøòíþâäëûóæöñï, 0, 0);

			public ðõä.Control ëíøæãÿêóóåêøçÿîâ = new ðõä.Control(ðõä.àçïìû.òæèùûçèéâóïþçãüüïï, 0, 0);

			public ðõä.Control ñùàèéãÿôïíáþêäêâ = new ðõä.Control(ðõä.àçïìû.ñüèâùøêþöæóóïåâæçù, 0, 0);

			public ðõä.Control æõìóõûçêêüêüéìóéøó = new ðõä.Control(ðõä.àçïìû.áûáçõòøúûçÿñîùþöæëûþ, 0, 0);

			public ðõä.Control ïäïûñòéîìöñ = new ðõä.Control(ðõä.àçïìû.àðñõùòçúäñùÿø, 0, 0);

			public ðõä.Control öàâúïÿãçö = new ðõä.Control(ðõä.àçïìû.óïñïìþóïîà, 0, 0);

			public ðõä.Control âîòããèèåèúõø = new ðõä.Control(ðõä.àçïìû.óûùîêøæþñáìþ, 16208, 0);

			/// <summary>
			/// Starts empty on both build paths; no member of this class writes it.
			/// </summary>
			public string ÿÿèüùùþ = "";

			/// <summary>
			/// Last string passed to õîîâãöïùåá, kept whole whether or not a wind group was found.
			/// </summary>
			public string ûõóëÿ = "";

			/// <summary>
			/// Empty when the last report had no matching group. Otherwise it holds the matched
			/// text with its unit suffix, for example "31008KT".
			/// </summary>
			public string æüüá = "";
		}

		/// <summary>
		/// Forwards both constructors unchanged and adds one field, so construction and ownership
		/// follow éùáàöåÿõ.
		/// </summary>
		public class ôèëüÿ : ðõä.éùáàöåÿõ
		{
			public ôèëüÿ(uint þÿôôø, ðõä.èðåðæóçäëïàûÿ êôúùþäá) : base(þÿôôø, êôúùþäá)
			{
			}

			public ôèëüÿ(ushort îòõóçëéðö, uint þêðíñ) : base(îòõóçëéðö, þêðíñ)
			{
			}

			public ðõä.çúâÿúãåéáãñâëìú þðþêþõüøèõààäô;
		}

		/// <summary>
		/// A concrete éùáàöåÿõ with no additions; both constructors forward unchanged.
		/// </summary>
		public class ñãàèäàðñãà : ðõä.éùáàöåÿõ
		{
			public ñãàèäàðñãà(uint þÿôôø, ðõä.èðåðæóçäëïàûÿ êôúùþäá) : base(þÿôôø, êôúùþäá)
			{
			}

			public ñãàèäàðñãà(ushort îòõóçëéðö, uint þêðíñ) : base(îòõóçëéðö, þêðíñ)
			{
			}
		}

		/// <summary>
		/// Derives from ãúä directly, so it has none of the Controls, flag bits or report parsing.
		/// Both constructors go straight to ãúä, including the record-based one that éùáàöåÿõ does
		/// not call.
		/// </summary>
		public class éúçá : ðõä.ãúä
		{
			public éúçá(uint þÿôôø, ðõä.èðåðæóçäëïàûÿ êôúùþäá) : base(þÿôôø, êôúùþäá)
			{
			}

			public éúçá(ushort îòõóçëéðö, uint þêðíñ) : base(îòõóçëéðö, þêðíñ)
			{
			}
		}

		/// <summary>
		/// Another direct ãúä subtype whose two constructors forward to the base with nothing
		/// added.
		/// </summary>
		public class ùòõäöéô : ðõä.ãúä
		{
			public ùòõäöéô(uint þÿôôø, ðõä.èðåðæóçäëïàûÿ êôúùþäá) : base(þÿôôø, êôúùþäá)
			{
			}

			public ùòõäöéô(ushort îòõóçëéðö, uint þêðíñ) : base(îòõóçëéðö, þêðíñ)
			{
			}
		}

		/// <summary>
		/// Private to ðõä: it pairs two ãúä references with an int and is reachable only from
		/// inside ðõä.
		/// </summary>
		private class êèïìöðùäôáíç
		{
			public ðõä.ãúä ëòíéäòîèûðâ;

			public ðõä.ãúä ñïçúäæéþåúîÿ;

			public int ãâõö;
		}

		/// <summary>
		/// Carries only a message, so code that catches it gets the text and nothing else.
		/// </summary>
		public class ùùôëÿøìàòðöûë : Exception
		{
			public ùùôëÿøìàòðöûë(string üóìèäñê) : base(üóìèäñê)
			{
			}
		}

		/// <summary>
		/// Values are implicit and count up from 0 in declaration order, so inserting or reordering
		/// members shifts every later value. The Control fields above each name one member.
		/// </summary>
		public enum àçïìû
		{
			üèñàöïøóùûøú,
			üõîïìïççõèíúÿø,
			åëøþí,
			ðëëÿäàêøâç,
			ààÿðéöøéúàôõ,
			õëéáõâëñäÿé,
			óøúäéþäþøåúààðú,
			çøïéïòóÿèüêäéèììé,
			ÿîáóèèåúðéêþøæìí,
			öçöøþðüçúãåæíì,
			áåòëöãèñÿúáøùúç,
			ùùöôíùîôâüèäëò,
			åóôòùóóòòððûãòàèü,
			äåøüèñìáôçãùññíðùå,
			ôÿüüàïæûúîàëûðòôâé,
			çòãñèûåâïñíñïðôççæ,
			îõòúâúíìæíèòêòþûôô,
			æïüþùöîâçøóÿí,
			ðúèïäâãé,
			íïêâììøñ,
			öäöîáøøø,
			ûþåñéüöè,
			ðôñêÿèêþóîäâûû,
			éêþêúêìôó,
			ûþøñþíéà,
			ÿþæþìáãúê,
			åêêêíøæôùÿìóåïÿøï,
			ëûôêðèøääþäíôíàäèïêþ,
			ôäôèÿâòñêãëøðæôèöåéþö,
			ïæÿðèúùâøôèçåñâäçã,
			êîàñááðõìñàúþð,
			çòôôúðöèáâèôíáòëïüë,
			ûëüêæôçüåìëááááøüêëÿôùùéó,
			ðàêñçãâòèæçóêíòòñÿ,
			óéèïìõðöÿáðñôñäõûû,
			õâìîãìúïàÿèàèåíèàáâ,
			íæãæìâûíóã,
			íùøðñúæêôå,
			éäÿøîÿüõöúðîâðêáòåâæ,
			øèäíæâêôãùîïæï,
			ðþòïùñòûçóïáóô,
			ñáðíààããìøþüãø,
			äìòÿþðãèõþööãö,
			ûåöîëääèîõôñéûû,
			äôëÿæüêäüöäüîðè,
			çîâãæàúüüûÿìõüá,
			éêøìáïüãìðëòéèù,
			ååîñôïêíüäûë,
			øöêéëëáéòëùë,
			ìëõïùíéùôëùñ,
			èúöäøúèçôùüõ,
			ëæìíúþóìùæàûè,
			íèåíìææäóëåçÿ,
			áèúâæøøîéèëûó,
			öÿìêîâõûêúíúö,
			õõàøêùïïÿàóí,
			ëáòâòúéàóõþå,
			àìíéðïìâéðäø,
			àìúêåþûìçãüâ,
			ðíçúùêáðôÿðãëî,
			üþéøçàäèøçüåàù,
			çæñúëüçþãøçõçï,
			éîðëêùèÿàéìÿæç,
			äõüãçåéãü,
			ôìëáíéûðê,
			ëðçãäþûíå,
			ãèññÿõóúú,
			ïáäéàéíûêåää,
			ëæò,
			çûð,
			ìñåæíùâá,
			ðèõòùèúð,
			ùéîþúêîèêþÿ,
			þìéöïéòçûãð,
			àééæîçèúìôè,
			àåéâàëïãæëé,
			öäöÿôøÿêðíë,
			âúâôóðøåãáô,
			óçöôÿþôçòòôí,
			ðåäþéêôôåöùú,
			ñøôôòîäçåûûã,
			ùùúðäõõæòéîé,
			óîûñúøëÿæöéà,
			ûìäùàùéð,
			üçõêäïðíþ,
			èíóùõðÿàðøöö,
			êôðñãâûû,
			ñüðûáüúø,
			úòçïïáõûèäëâäüîñ,
			íäþäçææþîóêóëüüçõ,
			ûùòìâäçíîøçòåö,
			üôåõëüòõõïãáçÿóÿüû,
			åíåæóèðáûéóâÿüï,
			ÿèùùâàåëúøèåäâù,
			óûàîùóìÿøïöøâåâëöë,
			ðçøòíþâäëûóæöñï,
			òæèùûçèéâóïþçãüüïï,
			ñüèâùøêþöæóóïåâæçù,
			áûáçõòøúûçÿñîùþöæëûþ,
			àðñõùòçúäñùÿø,
			óïñïìþóïîà,
			óûùîêøæþñáìþ,
			îãéöùþâïêøóëúæ,
			òêìòöàòçáõééóé,
			çêûèàíóáèìóúäñ,
			éÿîìãðÿàüèôùþè,
			ïìâïëáàæùèùîïâ,
			éâïêäíîùëíãíøê,
			ìðöëûóìïñæùåüë,
			åíêçìêòææøðìñô,
			øîïùçèçæàöìíîâ,
			ôëåíâëóðñâôæìô,
			èíãâèéøøâéøôüä
		}

		/// <summary>
		/// Three doubles then three floats with no padding: 3×8 + 3×4 = 36 bytes, in declared
		/// order.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct àðøõàùâäàçðìúí
		{
			public double òôñïïûíã;

			public double âééÿûñüïû;

			public double ôãëóíøúì;

			public float ãèùåñ;

			public float ùùåú;

			public float ëðççøøã;
		}

		/// <summary>
		/// One int, six floats and two ints, which is 36 bytes packed. Field names repeat Control
		/// names on éùáàöåÿõ, and ãóøäóéõííóèâëùèûàîûõ receives this struct by ref.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct ãáåéþêçáíçñÿôòæð
		{
			public int ãáèáàãúèøçÿû;

			public float ãîäñöï;

			public float ìãÿëÿòùñ;

			public float ìùïåàøê;

			public float ñàüöçòäêûêþø;

			public float æáæñíèðíí;

			public float äöâúñøúñïè;

			public int èêüô;

			public int óêéùä;
		}

		/// <summary>
		/// The struct is passed by ref so a handler fills the caller's copy in place rather than
		/// returning a new one.
		/// </summary>
		public delegate void ãïîñøôéäïóóíôëõé(short êôóÿóëã, BinaryReader îóäðüó, ref ðõä.çêèéúüþåþåôÿéóéåðúíþ óúäåáì);

		public delegate void ãóøäóéõííóèâëùèûàîûõ(short êôóÿóëã, BinaryReader îóäðüó, ref ðõä.ãáåéþêçáíçñÿôòæð ùþâûþ);

		/// <summary>
		/// Same reader shape as the two delegates above, with no struct to fill.
		/// </summary>
		public delegate void åèéñéëîÿöþê(short êôóÿóëã, BinaryReader îóäðüó);

		/// <summary>
		/// A single int, 4 bytes packed.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct åëúÿÿáüåíþìçüîø
		{
			public int þùüþåú;
		}

		/// <summary>
		/// Eleven floats, 44 bytes with no padding.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct åüøíçëêùñáîê
		{
			public float õóþæêòù;

			public float ìÿäìõéð;

			public float õåæùêøê;

			public float ÿåùãÿãéø;

			public float ñóöèèâç;

			public float ìæúãøôî;

			public float æàèîøááåê;

			public float äíñúùëðí;

			public float ôîîûüöèú;

			public float æþùøõðìÿñ;

			public float ûàúôéûîïè;
		}

		public enum æããùñõåî
		{
			àæäùðóååõóç,
			éæâðçéêðõúðëüñèâëþòíîìåô,
			ìäïÿíÿãùïèåÿãíø,
			èòòäïöüóîôüþááþãé,
			ãêìôîôàõÿïé,
			üÿçôæèñîùêúäçæîâ,
			üìóæüâüçòùãòæì,
			ðÿêêæâèèéâõïïóë,
			óñíïïñàãùüåèï,
			ùæìñöîþäâëäåíãñì,
			óêâóÿèûôíöùá,
			áóñìöåí,
			ìûäèõéóæâûãáï,
			ñéôùçÿæâäù,
			ïïæçáæìéûïïúì
		}

		/// <summary>
		/// A float, nineteen ints, two fixed strings and a final int, packed with no gaps. Most int
		/// names match Controls on éùáàöåÿõ.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct çêèéúüþåþåôÿéóéåðúíþ
		{
			public float êôêíõæþèàèãí;

			public int ðäþüðé;

			public int ôáüôèñ;

			public int ÿøòëâ;

			public int åööâòþ;

			public int þùüî;

			public int þãáàûéùë;

			public int õêò;

			public int åòì;

			public int òáïòíãøïðá;

			public int ëêñäâõäòìá;

			public int þàãðëëèåëö;

			public int åéüâóéùéõõ;

			public int õñùàúïöòóø;

			public int ðàóüäëàøèâ;

			public int üïæææíõõàðâ;

			public int ìüîðüâøâñûä;

			public int úïïëèïàíÿëò;

			public int ðíùàèþôóæûà;

			public int åçø;

			/// <summary>
			/// Marshalled as a fixed 8-character inline buffer rather than a pointer, which keeps
			/// the struct size constant; longer text is cut short.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
			public string úÿøå;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
			public string ðã;

			public int îëê;
		}

		/// <summary>
		/// Nine floats, 36 bytes packed.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct çöèóóèöäêÿçüàù
		{
			public float ôíìôöçìôê;

			public float áôçùæþãôã;

			public float æðþâäâìäô;

			public float æþöäùêÿûãõôåòøúü;

			public float èàÿõèéåêûùôæèìåñ;

			public float îéúùæøóâêôéêüìëñ;

			public float äôàìùñöÿñõàõâ;

			public float öíøöíþùõôäñéÿ;

			public float øêäðõèÿääåêàè;
		}

		/// <summary>
		/// Six floats, 24 bytes packed; each name matches a Control on éùáàöåÿõ.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct çþàùþðÿíþë
		{
			public float ñàüöçòäêûêþø;

			public float ôöîòôðãñöûö;

			public float áúôÿëöùêëò;

			public float áïþàôóðÿ;

			public float þüéï;

			public float ôçëå;
		}

		/// <summary>
		/// Read by the record-based constructors. The strings are fixed inline buffers, so the
		/// record has one size whatever the text lengths.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct èðåðæóçäëïàûÿ
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string category;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string ñûþäàñðò;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string ôüþæ;

			/// <summary>
			/// Copied into both ìèÿþàñëòìü and åùîõçèâíâñ by the éùáàöåÿõ constructor.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string ùíéæü;

			/// <summary>
			/// Only compared with zero by the éùáàöåÿõ constructor, where non-zero selects
			/// Owner.öø.
			/// </summary>
			public int éïøðêä;
		}

		/// <summary>
		/// Size = 396 reserves 396 bytes although only the leading int is declared. The remaining
		/// bytes have no named field and are kept only for marshalling.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 396)]
		public struct èöòôàþôûüáõíô
		{
			public int ïäðúþáø;
		}

		/// <summary>
		/// Like the other reader delegates, but it also takes a ref struct to fill and one further
		/// argument passed by value.
		/// </summary>
		public delegate void èùúøëèãâãâóãêûòëáïóð(short êôóÿóëã, BinaryReader îóäðüó, ref ðõä.ñêúîèùüçòîêèçûüï äæãíôôôöááóåñõûþ, ðõä.þôôæîéàîÿìøÿùêóùùåôîã ìïçõèóâñäîõíàéîéÿãðú);
	}
}
