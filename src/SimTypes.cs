// The nested types, fields and reader delegates of the simulator link ðõä that its files (JoinFS.cs,
// SimAircraft.cs, JoinFSPtr.cs, Negotiator.cs, NetData.cs, Packers.cs, SimObjects.cs, SimTickAndObjects.cs,
// main.cs, service.cs, Sim.cs) use but declare nowhere. Struct field orders follow the AddToDataDefinition lines in JoinFS.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace JoinFS
{
	public partial class ðõä
	{
		/// <summary>
		/// Data definition ids, one per group of AddToDataDefinition lines in JoinFS.cs. The values run
		/// from 0, below the ids 20 to 39 that JoinFS.cs and service.cs build for the payload stations.
		/// </summary>
		public enum üâðòáäÿóøðï
		{
			íêóôîæõüðâïôóíë,
			éæâðçéêðõúðëüñèâëþòíîìåô,
			ìäïÿíÿãùïèåÿãíø,
			íäþùåèîëäïûíáëï,
			ìàðÿàòùêùêôá,
			èòòäïöüóîôüþááþãé,
			àèîëôèðêçâäõçêþ,
			ãêìôîôàõÿïé,
			üìóæüâüçòùãòæì,
			úâüéüââóûéçáúèöì,
			öúíåûñèáâþâõôûåòóá,
			õâìóðöðåáüðíà,
			óñíïïñàãùüåèï,
			áâøùüõú,
			íîúøóæìåãúóáí,
			íúîúçõöúûþúâé,
			þøèôãõôùôíïîöó,
			îòóúæìûûâðâäùá,
			üÿçôæèñîùêúäçæîâ
		}

		/// <summary>
		/// The one notification group every client event is added to.
		/// </summary>
		public enum óêíóïæ
		{
			àñùüÿå
		}

		/// <summary>
		/// Position, attitude, world velocity, body rotation rates and acceleration, in the order of the
		/// AddToDataDefinition lines for üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô (radians, metres, m/s).
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct ùìøäîáôóïîúõíèóáùìøÿàù
		{
			public double òôñïïûíã;

			public double âééÿûñüïû;

			public double ôãëóíøúì;

			public float ãèùåñ;

			public float ùùåú;

			public float ëðççøøã;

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
		/// The same fifteen fields, then rudder, elevator, aileron and the two brakes, as registered for
		/// üâðòáäÿóøðï.èòòäïöüóîôüþááþãé.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct ñêúîèùüçòîêèçûüï
		{
			public double òôñïïûíã;

			public double âééÿûñüïû;

			public double ôãëóíøúì;

			public float ãèùåñ;

			public float ùùåú;

			public float ëðççøøã;

			public float ôíìôöçìôê;

			public float áôçùæþãôã;

			public float æðþâäâìäô;

			public float æþöäùêÿûãõôåòøúü;

			public float èàÿõèéåêûùôæèìåñ;

			public float îéúùæøóâêôéêüìëñ;

			public float äôàìùñöÿñõàõâ;

			public float öíøöíþùõôäñéÿ;

			public float øêäðõèÿääåêàè;

			public float ãîäñöï;

			public float ìãÿëÿòùñ;

			public float ìùïåàøê;

			public float æáæñíèðíí;

			public float äöâúñøúñïè;
		}

		/// <summary>
		/// Aircraft state in the order of the 98 AddToDataDefinition lines for üâðòáäÿóøðï.üìóæüâüçòùãòæì:
		/// engine switches, levers, magnetos to RPM, transponder, lights, switches, radios, autopilot.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct éòäëúðÿðïñëðâ
		{
			public int ãáèáàãúèøçÿû;

			public int àæèðäúúðêâþîí;

			public int çàüþäùöãñþíìö;

			public int æâäèåèòôêèôòá;

			public int åééñöäÿãöÿüíó;

			public int øùôÿèàòö;

			public int óðâõñþäï;

			public int åöãæþïíé;

			public int ñãéôæóèð;

			public int ëþÿäçïðüíèø;

			public int òçáñâûþóñïé;

			public int ñûéúàõëãäãó;

			public int úðïëàæêîþåú;

			public int þèñáõóóáì;

			public int ôëêüîüûòä;

			public int öðòìôþáäù;

			public int üõõéæñþêÿ;

			public float àøõáúâöóó;

			public float íöìôäåçëâ;

			public float ñøåõÿæêüð;

			public float êáôêíâìëî;

			public float ôðèäüâþï;

			public float òéïøçæôö;

			public float ëãèæðöõñ;

			public float ûôùðìíòë;

			public float âòãäíþåñêæ;

			public float êúòñîèÿïêÿ;

			public float ùúàéíüþåúà;

			public float îìòêãþöüðà;

			public float ïöåöû;

			public float úôæóè;

			public float æñàëô;

			public float åáþàï;

			public int åéíëùæêáöååà;

			public int óôâìîíæíçáùþ;

			public int òûãîâëúéãóòã;

			public int õíåïòðôâþäáë;

			public int ôèáùèõñäçòóãù;

			public int òäèúÿëüéæéøâê;

			public int éòûàöúüóíþòàþ;

			public int éòõõåòäüøõêêÿ;

			public int ûîâõòâëÿëá;

			public int íüõùçûâûðà;

			public int öììóïìùìáñ;

			public int àêðõêêþæâà;

			public int âïãàúíæàüæä;

			public int úðöìñæðûúüø;

			public int üèêëøÿõäëêè;

			public int úëõúâÿÿàâãî;

			public int íúòá;

			public int ìçèò;

			public int ûîôæ;

			public int æãüü;

			public int ðäþüðé;

			public int ôáüôèñ;

			public int ÿøòëâ;

			public int üìæÿìäü;

			public int óêéùä;

			public int èáåüïð;

			public float îóùðòöï;

			public int õþäïí;

			public int èêüô;

			public int åööâòþ;

			public int åçø;

			public int þãáàûéùë;

			public int õêò;

			public int åòì;

			public int æúóù;

			public int ìâíæ;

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

			public float ìçäåþú;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
			public string úÿøå;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
			public string ðã;

			public int îëê;

			public int õøìôöôëñó;

			public int åáøôøãøëìóéõñôç;

			public int áçïâúêéçüáûøîí;

			public int åèíûêúúüôüèùèòöõ;

			public int ùóââîôâùáôÿéüïñ;

			public int êàáôñàãóëíçþåïõ;

			public int èóàêâÿíàîàñùëüúí;

			public int áúüôëñííõÿùèòìñ;

			public int ëíøæãÿêóóåêøçÿîâ;

			public int ñùàèéãÿôïíáþêäêâ;

			public int æõìóõûçêêüêüéìóéøó;

			public int ïäïûñòéîìöñ;

			public int ëàüé;

			public float ðõçäêëïðú;

			public int öàâúïÿãçö;
		}

		/// <summary>
		/// Magnetos, generators, combustion and RPM, registered for üâðòáäÿóøðï.úâüéüââóûéçáúèöì.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct ïäêóáõàåìêùáâêå
		{
			public int åéíëùæêáöååà;

			public int óôâìîíæíçáùþ;

			public int òûãîâëúéãóòã;

			public int õíåïòðôâþäáë;

			public int ôèáùèõñäçòóãù;

			public int òäèúÿëüéæéøâê;

			public int éòûàöúüóíþòàþ;

			public int éòõõåòäüøõêêÿ;

			public int ûîâõòâëÿëá;

			public int íüõùçûâûðà;

			public int öììóïìùìáñ;

			public int àêðõêêþæâà;

			public int âïãàúíæàüæä;

			public int úðöìñæðûúüø;

			public int üèêëøÿõäëêè;

			public int úëõúâÿÿàâãî;

			public int íúòá;

			public int ìçèò;

			public int ûîôæ;

			public int æãüü;
		}

		/// <summary>
		/// Payload station count, then the twenty station weights in pounds (üâðòáäÿóøðï.áâøùüõú).
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct ïïèåÿõèäâñôêâíö
		{
			public int ìüöúâ;

			public int òúñàçóúá;

			public int çëèìõÿëÿ;

			public int øëõòëêíé;

			public int ûÿøãîíþí;

			public int øèôìëøêã;

			public int øñàëìþóî;

			public int éøêóèôïö;

			public int øãâêáôüü;

			public int åçðøæöëå;

			public int ùùâêúþáãí;

			public int êøüçòûòóê;

			public int ðâøÿÿòàòì;

			public int úûïâçáÿüþ;

			public int àâáóåìáàá;

			public int êÿîäæúìñæ;

			public int àèøåûêöëâ;

			public int úÿàñêäìåé;

			public int ñùüüááåìç;

			public int óòôçûîèÿö;

			public int ùñóóçåàøâ;
		}

		/// <summary>
		/// Gyro heading alone (üâðòáäÿóøðï.õâìóðöðåáüðíà).
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct õüôãïáíæòñôä
		{
			public int ëàüé;
		}

		/// <summary>
		/// Pitch, bank and heading in radians (üâðòáäÿóøðï.ìàðÿàòùêùêôá).
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct îçèðîóåûìçû
		{
			public float ãèùåñ;

			public float ùùåú;

			public float ëðççøøã;
		}

		/// <summary>
		/// ATC id, airline and flight number (üâðòáäÿóøðï.àèîëôèðêçâäõçêþ); Sim.cs fills it by these names.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct òæøóôãääðéþåâ
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string callsign;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
			public string airline;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string number;
		}

		/// <summary>
		/// The motion record: üâðòáäÿóøðï.üÿçôæèñîùêúäçæîâ gets no AddToDataDefinition line and its
		/// Packers writer and reader carry nothing, so it has no fields.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct õîóøûçáçùëàêãíâ
		{
		}

		/// <summary>
		/// Aircraft state as NetData.Read unpacks it; not bound to a data definition.
		/// </summary>
		public struct óàöúõóâêõèõàççöáçíâ
		{
			public float ãîäñöï;

			public float ìãÿëÿòùñ;

			public float ìùïåàøê;

			public float æáæñíèðíí;

			public float äöâúñøúñïè;

			public int ãáèáàãúèøçÿû;

			public int àæèðäúúðêâþîí;

			public int çàüþäùöãñþíìö;

			public int æâäèåèòôêèôòá;

			public int åééñöäÿãöÿüíó;

			public int øùôÿèàòö;

			public int óðâõñþäï;

			public int åöãæþïíé;

			public int ñãéôæóèð;

			public int ëþÿäçïðüíèø;

			public int òçáñâûþóñïé;

			public int ñûéúàõëãäãó;

			public int úðïëàæêîþåú;

			public int þèñáõóóáì;

			public int ôëêüîüûòä;

			public int öðòìôþáäù;

			public int üõõéæñþêÿ;

			public int åéíëùæêáöååà;

			public int óôâìîíæíçáùþ;

			public int òûãîâëúéãóòã;

			public int õíåïòðôâþäáë;

			public int ôèáùèõñäçòóãù;

			public int òäèúÿëüéæéøâê;

			public int éòûàöúüóíþòàþ;

			public int éòõõåòäüøõêêÿ;

			public int ûîâõòâëÿëá;

			public int íüõùçûâûðà;

			public int öììóïìùìáñ;

			public int àêðõêêþæâà;

			public int âïãàúíæàüæä;

			public int úðöìñæðûúüø;

			public int üèêëøÿõäëêè;

			public int úëõúâÿÿàâãî;

			public int íúòá;

			public int ìçèò;

			public int ûîôæ;

			public int æãüü;

			public int ðäþüðé;

			public int ôáüôèñ;

			public int ÿøòëâ;

			public int üìæÿìäü;

			public int óêéùä;

			public int èáåüïð;

			public int õþäïí;

			public int èêüô;

			public int åööâòþ;

			public int åçø;

			public int þãáàûéùë;

			public int õêò;

			public int åòì;

			public int æúóù;

			public int ìâíæ;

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

			public float ìçäåþú;

			public string úÿøå;

			public string ðã;

			public int îëê;
		}

		/// <summary>
		/// Controls record read by Packers; not bound to a data definition.
		/// </summary>
		public struct üøéòèôäüîøûëóæäâíìëïò
		{
			public int ãáèáàãúèøçÿû;

			public float ãîäñöï;

			public float ìãÿëÿòùñ;

			public float ìùïåàøê;

			public float æáæñíèðíí;

			public float äöâúñøúñïè;

			public int èêüô;

			public int óêéùä;
		}

		/// <summary>
		/// Record read by Packers; not bound to a data definition.
		/// </summary>
		public struct îàöåûàêïûãÿêæàøããôðù
		{
			public int ÿñìâäôîñçüö;

			public int çûêûæòüóçõóó;

			public int ìíöùåâàüï;

			public float ìøþóùéþâ;

			public float ðþûôïéä;

			public float æíñéìòöõð;

			public int îòøáøííãíõ;

			public float ççûïéùúõêáîå;

			public float ìëüÿ;
		}

		public delegate void ùðúíÿãîûïñÿüüêéêðîùø(short êôóÿóëã, BinaryReader îóäðüó, ref ðõä.ùìøäîáôóïîúõíèóáùìøÿàù ùþâûþ);

		public delegate void ììöçñùëäûõçöïö(short êôóÿóëã, BinaryReader îóäðüó, ref ðõä.çþàùþðÿíþë ùþâûþ, ðõä.çúâÿúãåéáãñâëìú ìïçõèóâñäîõíàéîéÿãðú);

		public delegate void ùôùïñêêùûðäæúâãéùáòëìèçéõ(short êôóÿóëã, BinaryReader îóäðüó, ref ðõä.üøéòèôäüîøûëóæäâíìëïò ùþâûþ);

		public delegate void øëéñìúñââëàéæéíìüóæ(short êôóÿóëã, BinaryReader îóäðüó, ref ðõä.õîóøûçáçùëàêãíâ ùþâûþ);

		public delegate ðõä.üâðòáäÿóøðï ëæøùàþíèæèòùðõðë(short êôóÿóëã, BinaryReader îóäðüó, ref ðõä.îàöåûàêïûãÿêæàøããôðù ùþâûþ);

		public delegate void øùçùáíÿööáõéâîæþá(short êôóÿóëã, BinaryReader îóäðüó, ref ðõä.éòäëúðÿðïñëðâ ùþâûþ, ðõä.éôåèéõõññòììáçóôÿï ìïçõèóâñäîõíàéîéÿãðú);

		public delegate void êïùçúäîò(short êôóÿóëã, BinaryReader îóäðüó, ref ðõä.åüøíçëêùñáîê ùþâûþ);

		public delegate void ëíôäèâãþêêò(short êôóÿóëã, BinaryReader îóäðüó, ref ðõä.ïïèåÿõèäâñôêâíö ùþâûþ);

		/// <summary>
		/// Objects queued for deletion; ProcessDeleteList empties it.
		/// </summary>
		private List<ðõä.ãúä> êêáððäóççï = new List<ðõä.ãúä>();

		/// <summary>
		/// Pairs of a broadcast object and a network user aircraft, rebuilt every 5 seconds in ùõúðàù.
		/// </summary>
		private List<ðõä.êèïìöðùäôáíç> ëâüþÿñäòêöþþü = new List<ðõä.êèïìöðùäôáíç>();

		/// <summary>
		/// The user aircraft's broadcast flag before a takeover (its other saved values are Sim.cs's
		/// saved* fields).
		/// </summary>
		private bool àñâãàþáðñæôâùú;

		/// <summary>
		/// Tick, scan and frame counters.
		/// </summary>
		private int æáóëèøóâø;

		private int ðòúõçâöéùõòóøçþìùþúâ;

		private int õîóèèúôôöì;

		/// <summary>
		/// The times, in seconds of the host's clock, at which each periodic task of ùõúðàù is due next.
		/// </summary>
		private double óêçûèóâäóéôöÿæôùá;

		private double óàúìüÿñúþöãáùìô;

		private double ééáææõéøãöçáôèäñþëá;

		private double ññõñòåëéøæùðàîôú;

		private double þíåôàÿêâáõáöõûæñ;

		private double úçàãçâóèþéþöúíí;

		private double ôââûðìåöéäëéïâäúäã;

		private double îãÿêäïèòêèñôäáüøòâ;

		private double íòàêâäèåðíäåíêäüíîñ;

		/// <summary>
		/// The deadline of the pending injection.
		/// </summary>
		private double õôùÿïåöúôéññúõáñøåöìîìëó;

		/// <summary>
		/// Interval of the expiry and smoothing pass in ùõúðàù; nothing sets it, so the pass runs on
		/// every tick.
		/// </summary>
		private double ûäùññööæëæþòéáøàæãã;
	}
}
