/*
 * Applies network updates for a remote aircraft to the simulator and relays local position updates
 * out to peers. Each public ûæíùàüöøêáõðþó overload takes one kind of incoming data (controls and
 * engines, a raw data block, fuel, payload stations or an event). Each looks up the aircraft in
 * ìêîÿñðõþíø by node and netId, pushes the value through àüåëæíìúôÿ.SetData or a per-field helper
 * to the object returned by êáçõûüùúóíáâøîþêúôú, and returns the looked-up object. The private
 * method takes a position keyed by sim id, stores it, may write and send a position message to the
 * network, and then updates five surfaces.
 */
using System;

namespace JoinFS
{
	public partial class ïãÿ
	{
		/// <summary>
		/// Returns null when no matching óâëáêëîè exists. Otherwise it returns the matched object,
		/// not the one returned by êáçõûüùúóíáâøîþêúôú, while every write goes to that second
		/// object.
		/// </summary>
		public ïãÿ.óâëáêëîè ûæíùàüöøêáõðþó(ushort node, uint netId, ref ïãÿ.ïðÿëðíäìéçúÿõ controlState, ïãÿ.îçêõúäêÿòôàõïúõèçð engineState, bool updateControls, bool updateLights, bool updateAvionics)
		{
			// Find returns the first entry whose node and netId both match and whose type is
			// óâëáêëîè. The `as` cast then cannot fail on a non-null match.
			ïãÿ.óâëáêëîè found = this.ìêîÿñðõþíø.Find((ïãÿ.üàù o) => o.ðóüóîöêöþ == node && o.äõÿÿå == netId && o is ïãÿ.óâëáêëîè) as ïãÿ.óâëáêëîè;
			ïãÿ.óâëáêëîè result;
			if (found == null)
			{
				result = null;
				return result;
			}
			// When åèüÿäàðð is set, each update moves ñêïåùçùáíá to 10 past õîñíàþæã.ëïùøûîîãâïá.
			// Steady updates therefore keep pushing that value forward.
			if (found.åèüÿäàðð)
			{
				found.ñêïåùçùáíá = this.õîñíàþæã.ëïùøûîîãâïá + 10.0;
			}
			// Every write below goes to target, so an aircraft that êáçõûüùúóíáâøîþêúôú maps to
			// another object has its data written to that mapped object.
			ïãÿ.óâëáêëîè target = this.êáçõûüùúóíáâøîþêúôú(found) as ïãÿ.óâëáêëîè;
			// Nothing reaches the simulator unless this.áèâîëúñøá and target.äâôèùìø are both
			// true. The state is still stored on target further down in either case.
			if (this.áèâîëúñøá && target.äâôèùìø)
			{
				if (updateControls)
				{
					if (this.àüåëæíìúôÿ != null)
					{
						// The block is built field by field from controlState so it can be
						// compared with the copy last sent and sent as one SetData call.
						ïãÿ.åûîóîèèàññóîãúÿ data = default(ïãÿ.åûîóîèèàññóîãúÿ);
						data.àþúãïäöæççöü = controlState.àþúãïäöæççöü;
						data.ñàùöîùùãüâúò = controlState.ñàùöîùùãüâúò;
						data.êçåâþúôûðàùô = controlState.êçåâþúôûðàùô;
						data.êüëòüüíîçãçÿ = controlState.êüëòüüíîçãçÿ;
						data.ôùîöìøüîôåãþé = controlState.ôùîöìøüîôåãþé;
						data.êéòõùííäûáøäå = controlState.êéòõùííäûáøäå;
						data.êüëäøõûàææèÿú = controlState.êüëäøõûàææèÿú;
						data.ðõæñúçôïèåõäå = controlState.ðõæñúçôïèåõäå;
						data.üéñéÿâþèûê = controlState.üéñéÿâþèûê;
						data.ùìèåþÿòèøð = controlState.ùìèåþÿòèøð;
						data.êñâòáõñáòþ = controlState.êñâòáõñáòþ;
						data.üòðòôíäûéâ = controlState.üòðòôíäûéâ;
						data.ùìéøõïãàôæå = controlState.ùìéøõïãàôæå;
						data.èõïíæäðöíÿú = controlState.èõïíæäðöíÿú;
						data.õüõëïäûþçãô = controlState.õüõëïäûþçãô;
						data.ççìçãúðþøÿë = controlState.ççìçãúðþøÿë;
						data.ðîóð = controlState.ðîóð;
						data.äéëë = controlState.äéëë;
						data.ðáñü = controlState.ðáñü;
						data.äüçã = controlState.äüçã;
						// The block is sent only when nothing has been sent yet or it differs from
						// the cached åáèçüóüîáàõô. Identical blocks on later updates are skipped.
						// Caching and setting the flag after the send keeps that check accurate.
						if (!target.ìüöÿñðæüïôþøöîûàì || !data.Equals(target.åáèçüóüîáàõô))
						{
							this.àüåëæíìúôÿ.SetData(ïãÿ.çøúùéüôòùóô.òåçüòóðøéçðôëëúè, target.âôùúä, data);
							target.åáèçüóüîáàõô = data;
							target.ìüöÿñðæüïôþøöîûàì = true;
						}
					}
					// Each call gives äãðâÿûïââéþïüóõíëþùé the target, the field on target and the
					// new value. Some values come from engineState and the rest from controlState.
					this.äãðâÿûïââéþïüóõíëþùé(target, target.íõûôöøâ, engineState.íõûôöøâ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.úçõìéøã, controlState.úçõìéøã);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.êáúæî, controlState.êáúæî);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.îðöàèóûææéõä, controlState.îðöàèóûææéõä);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ûóæöæïõê, controlState.ûóæöæïõê);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.êùìäòæåë, controlState.êùìäòæåë);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.öúåðûèûé, controlState.öúåðûèûé);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.øøõåèûûâ, controlState.øøõåèûûâ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.þçíåêòàøåææ, controlState.þçíåêòàøåææ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ôöìâãðøâìðô, controlState.ôöìâãðøâìðô);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.öüíðéçëúíïí, controlState.öüíðéçëúíïí);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.øúøõîåéþòãå, controlState.øúøõîåéþòãå);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.àüùüáÿÿììôæíä, controlState.àüùüáÿÿììôæíä);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.äçêðìþåÿûâîùè, controlState.äçêðìþåÿûâîùè);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.þèöõèòúÿãëøøë, controlState.þèöõèòúÿãëøøë);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.úúãäçñáíõïõîü, controlState.úúãäçñáíõïõîü);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.çììóìÿçãè, controlState.çììóìÿçãè);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ààûóåöãþð, controlState.ààûóåöãþð);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ñøåæÿûõäó, controlState.ñøåæÿûõäó);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ùûèëæùñáì, controlState.ùûèëæùñáì);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ûÿúøüðñîí, engineState.ûÿúøüðñîí);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ÿùúâòèåóã, engineState.ÿùúâòèåóã);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.óäãïùÿöäà, engineState.óäãïùÿöäà);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.íóõâíòïñì, engineState.íóõâíòïñì);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.éöþíñúæà, engineState.éöþíñúæà);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.íèèçåúëö, engineState.íèèçåúëö);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.üèüëûîòÿ, engineState.üèüëûîòÿ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ðéûëúðíæ, engineState.ðéûëúðíæ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.áëàÿãâÿåïò, engineState.áëàÿãâÿåïò);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.àóõúùññæäô, engineState.àóõúùññæäô);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.àëóîõèïîíà, engineState.àëóîõèïîíà);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.éæåçðóäêïä, engineState.éæåçðóäêïä);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.áøíìë, engineState.áøíìë);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ïúâìö, engineState.ïúâìö);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.îúòäñ, engineState.îúòäñ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ðäæôê, engineState.ðäæôê);
				}
				if (updateLights)
				{
					this.äãðâÿûïââéþïüóõíëþùé(target, target.òñÿâ, controlState.òñÿâ);
					// Two separate target fields both take the single value çûÿèæ.
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ôãòîóóçàð, controlState.çûÿèæ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.èïëäëòçêÿ, controlState.çûÿèæ);
					// Bits 0 to 9 of ôåíéää each become a 0 or 1 value for one field. For example,
					// ôåíéää = 5 sets bits 0 and 2, so òåøòïóäåó and ñççéëúöâîøæöþ get 1 and the
					// other eight fields get 0.
					this.äãðâÿûïââéþïüóõíëþùé(target, target.òåøòïóäåó, (controlState.ôåíéää & 1) == 0 ? 0 : 1);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.öãåïùìíöììüð, (controlState.ôåíéää & 2) == 0 ? 0 : 1);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ñççéëúöâîøæöþ, (controlState.ôåíéää & 4) == 0 ? 0 : 1);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.âäîáôúõöúþ, (controlState.ôåíéää & 8) == 0 ? 0 : 1);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.áìíïêóúíæâáð, (controlState.ôåíéää & 16) == 0 ? 0 : 1);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.øøóçâæìóüãâ, (controlState.ôåíéää & 32) == 0 ? 0 : 1);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.üõáìûàäîÿôêæöôòåï, (controlState.ôåíéää & 64) == 0 ? 0 : 1);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.òöéäúóïôÿì, (controlState.ôåíéää & 128) == 0 ? 0 : 1);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.íæøðáôòìüî, (controlState.ôåíéää & 256) == 0 ? 0 : 1);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ñèççðüéïìàø, (controlState.ôåíéää & 512) == 0 ? 0 : 1);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.öóøþâÿ, controlState.öóøþâÿ);
				}
				if (updateAvionics)
				{
					this.äãðâÿûïââéþïüóõíëþùé(target, target.üñùõëö, controlState.üñùõëö);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.úþðñïñõê, controlState.úþðñïñõê);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.þíÿ, controlState.þíÿ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.þøö, controlState.þøö);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.öàáæ, controlState.öàáæ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ùÿñõ, controlState.ùÿñõ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.øîöãëãðùêâ, controlState.øîöãëãðùêâ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.àþèõîëàïöõ, controlState.àþèõîëàïöõ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.óñúûøøãïôó, controlState.óñúûøøãïôó);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.îâáôéìòöðç, controlState.îâáôéìòöðç);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ûàâãòôùôìü, controlState.ûàâãòôùôìü);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ãèæçôçþéùà, controlState.ãèæçôçþéùà);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.öüàüõçáâóïò, controlState.öüàüõçáâóïò);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ðâïçûðèøëäâ, controlState.ðâïçûðèøëäâ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.àâüéæûàÿþëî, controlState.àâüéæûàÿþëî);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.õäøóçôìíóçì, controlState.õäøóçôìíóçì);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ííéüñòîâë, controlState.ííéüñòîâë);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.íæøâåíçöèîþæåéç, controlState.íæøâåíçöèîþæåéç);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.òöüåñæêéðìáéêæ, controlState.òöüåñæêéðìáéêæ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.úäãúïñåèÿúèáùëâü, controlState.úäãúïñåèÿúèáùëâü);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.ñëúñïäþüûüëéÿüâ, controlState.ñëúñïäþüûüëéÿüâ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.øùüòÿæëîãìîöñíå, controlState.øùüòÿæëîãìîöñíå);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.öêéâûäöúÿþòñùóôò, controlState.öêéâûäöúÿþòñùóôò);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.þõâäùåûèäþòóåÿè, controlState.þõâäùåûèäþòóåÿè);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.êöéæðûëøäôèòóåæí, controlState.êöéæðûëøäôèòóåæí);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.üïúñáòâáéùéôèàìú, controlState.üïúñáòâáéùéôèàìú);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.üöðòæúáøùîäìåÿìþãð, controlState.üöðòæúáøùîäìåÿìþãð);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.äÿúùæòèîâåâ, controlState.äÿúùæòèîâåâ);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.äüàÿãåãæëóç, controlState.äüàÿãåãæëóç);
					this.äãðâÿûïââéþïüóõíëþùé(target, target.õûëèþûõþâ, controlState.õûëèþûõþâ);
					// The float is scaled by 16 and truncated toward zero. For example, 2.3
					// becomes 36.8 and is passed as 36.
					this.äãðâÿûïââéþïüóõíëþùé(target, target.þæöîèþëåñæáî, (int)(controlState.õåðêçôññà * 16f));
					this.äãðâÿûïââéþïüóõíëþùé(target, target.çüñä, (int)controlState.çüñä);
				}
			}
			// These assignments run whether or not the simulator was updated, so target always
			// keeps the newest received state.
			target.îàÿíöèäùãâú = controlState;
			target.ãïÿøþëìöååäáåâç = engineState;
			target.éüîíëçññëøôæîõéë = true;
			result = found;
			return result;
		}

		/// <summary>
		/// Passes any data block straight to SetData under the given definition. Unlike the other
		/// overloads, it has no change cache and no null early return, so a missing match simply
		/// returns null.
		/// </summary>
		public ïãÿ.óâëáêëîè ûæíùàüöøêáõðþó(ushort node, uint netId, ref ïãÿ.åûîóîèèàññóîãúÿ data, ïãÿ.çøúùéüôòùóô definition)
		{
			ïãÿ.óâëáêëîè found = this.ìêîÿñðõþíø.Find((ïãÿ.üàù o) => o.ðóüóîöêöþ == node && o.äõÿÿå == netId && o is ïãÿ.óâëáêëîè) as ïãÿ.óâëáêëîè;
			// The lookup result is used only when ïùèîìúüç.ïü() returns true. Otherwise the method
			// does nothing besides the lookup.
			if (ïùèîìúüç.ïü() && found != null)
			{
				if (found.åèüÿäàðð)
				{
					found.ñêïåùçùáíá = this.õîñíàþæã.ëïùøûîîãâïá + 10.0;
				}
				ïãÿ.óâëáêëîè target = this.êáçõûüùúóíáâøîþêúôú(found) as ïãÿ.óâëáêëîè;
				if (this.àüåëæíìúôÿ != null && target.äâôèùìø)
				{
					this.àüåëæíìúôÿ.SetData(definition, target.âôùúä, data);
				}
			}
			return found;
		}

		public ïãÿ.óâëáêëîè ûæíùàüöøêáõðþó(ushort node, uint netId, ref ïãÿ.èåæùâóûúéèùþ fuel, bool update)
		{
			ïãÿ.óâëáêëîè found = this.ìêîÿñðõþíø.Find((ïãÿ.üàù o) => o.ðóüóîöêöþ == node && o.äõÿÿå == netId && o is ïãÿ.óâëáêëîè) as ïãÿ.óâëáêëîè;
			ïãÿ.óâëáêëîè result;
			if (found == null)
			{
				result = null;
				return result;
			}
			if (found.åèüÿäàðð)
			{
				found.ñêïåùçùáíá = this.õîñíàþæã.ëïùøûîîãâïá + 10.0;
			}
			ïãÿ.óâëáêëîè target = (this.êáçõûüùúóíáâøîþêúôú(found) as ïãÿ.óâëáêëîè);
			// Fuel is sent only when the update flag is true and the block is new, meaning nothing
			// has been sent before or it differs from localFuel. localFuel and its flag change
			// only after a send.
			if (this.àüåëæíìúôÿ != null && target.äâôèùìø && update && (!target.üúòðòúíëøñìãìú || !fuel.Equals(target.localFuel)))
			{
				this.àüåëæíìúôÿ.SetData(ïãÿ.çøúùéüôòùóô.çåøñâóóóùåõûå, target.âôùúä, fuel);
				target.localFuel = fuel;
				target.üúòðòúíëøñìãìú = true;
			}
			result = found;
			return result;
		}

		public ïãÿ.óâëáêëîè ûæíùàüöøêáõðþó(ushort node, uint netId, ref ïãÿ.ôðÿöëúìèõúæìäëï payload, bool update)
		{
			ïãÿ.óâëáêëîè found = (this.ìêîÿñðõþíø.Find((ïãÿ.üàù o) => o.ðóüóîöêöþ == node && o.äõÿÿå == netId && o is ïãÿ.óâëáêëîè) as ïãÿ.óâëáêëîè);
			ïãÿ.óâëáêëîè result;
			if (found == null)
			{
				result = null;
				return result;
			}
			if (found.åèüÿäàðð)
			{
				found.ñêïåùçùáíá = this.õîñíàþæã.ëïùøûîîãâïá + 10.0;
			}
			ïãÿ.óâëáêëîè target = (this.êáçõûüùúóíáâøîþêúôú(found) as ïãÿ.óâëáêëîè);
			// Payload is applied only when its count ôåôüí is from 1 to 20. That is the number of
			// station fields the switch can read, so a count of 0 or above 20 sends nothing and
			// leaves the cache unchanged.
			if (this.àüåëæíìúôÿ != null && target.äâôèùìø && payload.ôåôüí > 0 && payload.ôåôüí <= 20 && update && (!target.óøàúôÿúéìéâõéüõäð || !payload.Equals(target.localPayload)))
			{
				// One station struct is reused for every index. Only ûàíôåú is reassigned each
				// pass, so any other fields keep their default values.
				ïãÿ.ääìâñéòâþôíòåæì station = default(ïãÿ.ääìâñéòâþôíòåæì);
				for (int i = 0; i < payload.ôåôüí; i++)
				{
					switch (i)
					{
					case 0:
						station.ûàíôåú = payload.ïêçðáìøû;
						break;
					case 1:
						station.ûàíôåú = payload.àáðèæðìæ;
						break;
					case 2:
						station.ûàíôåú = payload.àîãðëúüé;
						break;
					case 3:
						station.ûàíôåú = payload.áèñûîöáà;
						break;
					case 4:
						station.ûàíôåú = payload.óöéïïàáõ;
						break;
					case 5:
						station.ûàíôåú = payload.æìûúøëéæ;
						break;
					case 6:
						station.ûàíôåú = payload.ëõåçíäùç;
						break;
					case 7:
						station.ûàíôåú = payload.ìñäöîéùá;
						break;
					case 8:
						station.ûàíôåú = payload.þåîñíåüò;
						break;
					case 9:
						station.ûàíôåú = payload.úäüäåöõöô;
						break;
					case 10:
						station.ûàíôåú = payload.éêôãíüþúþ;
						break;
					case 11:
						station.ûàíôåú = payload.éñõûüñøîï;
						break;
					case 12:
						station.ûàíôåú = payload.êîïêñÿêóã;
						break;
					case 13:
						station.ûàíôåú = payload.òóâãðäõæÿ;
						break;
					case 14:
						station.ûàíôåú = payload.úóíùúÿâÿõ;
						break;
					case 15:
						station.ûàíôåú = payload.êúöçðÿõèþ;
						break;
					case 16:
						station.ûàíôåú = payload.éþèåâôôúá;
						break;
					case 17:
						station.ûàíôåú = payload.ãáõæôñäûã;
						break;
					case 18:
						station.ûàíôåú = payload.ñðêðàâçþï;
						break;
					case 19:
						station.ûàíôåú = payload.ñìîìøùñþç;
						break;
					}
					// Station i is sent under definition number 22 + i. With a count of 3,
					// stations 0, 1 and 2 go out under definitions 22, 23 and 24.
					this.àüåëæíìúôÿ.SetData((ïãÿ.çøúùéüôòùóô)(22 + i), target.âôùúä, station);
				}
				// The whole payload is cached only after all stations in the count have been sent.
				target.localPayload = payload;
				target.óøàúôÿúéìéâõéüõäð = true;
			}
			result = found;
			return result;
		}

		public ïãÿ.óâëáêëîè ûæíùàüöøêáõðþó(ushort node, uint netId, uint eventId, uint eventData, bool update)
		{
			ïãÿ.óâëáêëîè found = this.ìêîÿñðõþíø.Find((ïãÿ.üàù o) => o.ðóüóîöêöþ == node && o.äõÿÿå == netId && o is ïãÿ.óâëáêëîè) as ïãÿ.óâëáêëîè;
			ïãÿ.óâëáêëîè result;
			if (found == null)
			{
				result = null;
				return result;
			}
			if (found.åèüÿäàðð)
			{
				found.ñêïåùçùáíá = this.õîñíàþæã.ëïùøûîîãâïá + 10.0;
			}
			ïãÿ.óâëáêëîè target = (this.êáçõûüùúóíáâøîþêúôú(found) as ïãÿ.óâëáêëîè);
			// Unlike the other overloads, this one does not check àüåëæíìúôÿ. The event is
			// forwarded only when target.äâôèùìø and update are both true.
			if (target.äâôèùìø && update)
			{
				// eventId is cast directly to the þõððñ enum and is not range-checked.
				this.ÿçôèöâþíàä(target.âôùúä, (ïãÿ.þõððñ)eventId, eventData);
			}
			result = found;
			return result;
		}

		private void íûüôïøèäðëãùéóêôâáêòäíò(uint simId, double time, ref ïãÿ.îúùüööóôäûðçñâçç position, ïãÿ.íúéüíüãùòöàûðùúçæäÿÿï surfaces)
		{
			// This lookup matches on the simulator id âôùúä rather than on node and netId.
			ïãÿ.óâëáêëîè found = (this.ìêîÿñðõþíø.Find((ïãÿ.üàù o) => o.âôùúä == simId && o is ïãÿ.óâëáêëîè) as ïãÿ.óâëáêëîè);
			if (found != null)
			{
				// The six position fields are assigned onto state, which is read from
				// found.îöààéùêöæõã. found.øóîâïüä then takes the sample time.
				ïãÿ.âÿþ state = found.îöààéùêöæõã;
				state.õâèââöòó = position.õâèââöòó;
				state.ôùéîèóïïæ = position.ôùéîèóïïæ;
				state.ëóáöçìäû = position.ëóáöçìäû;
				state.ëàåïã = position.ëàåïã;
				state.øçïà = position.øçïà;
				state.àëûêáðå = position.àëûêáðå;
				found.øóîâïüä = time;
				// Motion is taken and the network path runs only for an aircraft whose owner is
				// æìû, or, while the network flag is on, one that ëçæâññüåúäï accepts.
				if (found.owner == ïãÿ.ëôûì.æìû || (this.õîñíàþæã.êñâðéÿî.îïäàáåãùõ.áèâîëúñøá && this.ëçæâññüåúäï(found)))
				{
					// When ûöïøûïïÿìêäàêðôäâñä is set, motion and its time stamp ôàøêìãñçðø are
					// left unchanged. The æìû-owner send below is skipped in that case too.
					if (!found.ûöïøûïïÿìêäàêðôäâñä)
					{
						ïãÿ.çïæ motion = found.ëïæøïïðæõøâ;
						motion.x = position.üéêïæøðÿà;
						motion.y = position.ûêòãæçâäè;
						motion.z = position.ñææòâéìöá;
						motion.þðåùéòðç = position.öâäìðòçàìïîðåäòü;
						motion.ûðàÿüëåö = position.ïùâëàêçàìøþþèíòî;
						motion.öàãöäÿöì = position.éùêääôùÿïäâãðàïâ;
						motion.ööåäñëöàòáÿóã = position.ööåäñëöàòáÿóã;
						motion.ñòìáíöüûóþòíà = position.ñòìáíöüûóþòíà;
						motion.îâæóúúèéàéùûì = position.îâæóúúèéàéùûì;
						found.ôàøêìãñçðø = time;
					}
					if (this.õîñíàþæã.êñâðéÿî.îïäàáåãùõ.áèâîëúñøá)
					{
						try
						{
							// An æìû-owned aircraft is sent only to the single node of
							// íìâùõùüãõðÿñèàø. It is written with uint.MaxValue in place of
							// found.âôùúä.
							if (found.owner == ïãÿ.ëôûì.æìû && this.íìâùõùüãõðÿñèàø != null)
							{
								if (!found.ûöïøûïïÿìêäàêðôäâñä)
								{
									this.õîñíàþæã.êñâðéÿî.äæêèùîäùöïàøêþáÿüúäéèäþûïòìû(4294967295u, found, ref position, surfaces);
									this.õîñíàþæã.êñâðéÿî.îïäàáåãùõ.Send(this.íìâùõùüãõðÿñèàø.ðóüóîöêöþ);
								}
							}
							else
							{
								if (this.ëçæâññüåúäï(found))
								{
									this.õîñíàþæã.êñâðéÿî.äæêèùîäùöïàøêþáÿüúäéèäþûïòìû(found.âôùúä, found, ref position, surfaces);
									// Otherwise the message is written once and then sent to every
									// node returned by øðûëãáççðàì.
									foreach (ushort peerNode in this.õîñíàþæã.êñâðéÿî.îïäàáåãùõ.øðûëãáççðàì())
									{
										// peer is the first óâëáêëîè on that node with áêïå set.
										// It is null when none exists, and is passed to
										// êóÿäàñçøèüãïóðä as is.
										ïãÿ.üàù peer = this.ìêîÿñðõþíø.Find((ïãÿ.üàù o) => o.ðóüóîöêöþ == peerNode && o is ïãÿ.óâëáêëîè && (o as ïãÿ.óâëáêëîè).áêïå);
										// The shared counter is ANDed with the mask from
										// êóÿäàñçøèüãïóðä to thin sends per peer. A mask of 3
										// sends only when the counter's low two bits are zero,
										// which is every fourth call. A mask of 0 sends every
										// time.
										if ((this.éôüïëôîÿâøêçïûäîåôëááëàþùëñú & this.êóÿäàñçøèüãïóðä(found, peer)) == 0)
										{
											this.õîñíàþæã.êñâðéÿî.îïäàáåãùõ.Send(peerNode);
										}
									}
								}
							}
							// The counter advances once per pass through this block on either
							// branch, and wraps on overflow with no special handling.
							this.éôüïëôîÿâøêçïûäîåôëááëàþùëñú++;
						}
						catch (Exception ex)
						{
							// An exception from writing or sending is logged with its message and
							// not rethrown, so the surface updates below still run.
							this.õîñíàþæã.íáæüüçèçüþáà("Failed to write position/velocity message: " + ex.Message);
						}
					}
				}
				// The position is also passed to íäòäòðöï.ãùïéïæ when øåáþíäóûû is on,
				// found.ãíçæôî is set and åèüÿäàðð is not.
				if (this.õîñíàþæã.íäòäòðöï.øåáþíäóûû && found.ãíçæôî && !found.åèüÿäàðð)
				{
					this.õîñíàþæã.íäòäòðöï.ãùïéïæ(found.üðáûøêîóöõê, this.õîñíàþæã.ëïùøûîîãâïá, ref position, surfaces);
				}
				// All five surfaces are updated for every found aircraft, whatever its owner or
				// the network state.
				this.ÿáçûâèåüðñþòÿ(found, found.ìùëççè, surfaces.ìùëççè);
				this.ÿáçûâèåüðñþòÿ(found, found.èïþþíãúî, surfaces.èïþþíãúî);
				this.ÿáçûâèåüðñþòÿ(found, found.ðüàåðÿè, surfaces.ðüàåðÿè);
				this.ÿáçûâèåüðñþòÿ(found, found.ïäþòáôæûç, surfaces.ïäþòáôæûç);
				this.ÿáçûâèåüðñþòÿ(found, found.îñäÿíëÿóèó, surfaces.îñäÿíëÿóèó);
			}
		}
	}
}
