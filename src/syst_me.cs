/*
 * Keeps the aircraft records in éíîÿãîóæüú, found by the pair of user id þõùéâçëøí and object id
 * þìòþö. It creates or refreshes a record from each incoming chunk, smooths its rate values, and
 * pushes position, velocity, attitude and flag changes through öëüäîøñññà.SetData. Bulk offline
 * and online actions queue records in àüíóïäíùøå, and _pushChanges hands them on and empties the
 * queue. ÿíöãðüñö.áÿèøûéìéçóå is the shared stamp for keep-alive deadlines and rate tracking. A
 * new record gets its model match before its first chunk, and position is always sent before
 * velocity.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;
using Microsoft.Win32;

namespace JoinFS
{
	public partial class éòè
	{
		public void _allOfflineForUser(àåôþìâöæä.ôëöà Userid)
		{
			// Calls çòäàëöâöþõòñòôãõéþæ on every record whose user id matches. A user with no
			// records does nothing.
			foreach (éòè.ëâé aircraft in this.éíîÿãîóæüú)
			{
				if (aircraft.þõùéâçëøí == Userid)
				{
					this.çòäàëöâöþõòñòôãõéþæ(aircraft);
				}
			}
		}

		public void Offline_GoodByeAircrafts()
		{
			// Queues only records with øøûõþêâô set, then flushes the queue along with anything
			// already in it.
			foreach (éòè.ëâé aircraft in this.éíîÿãîóæüú)
			{
				if (aircraft.øøûõþêâô)
				{
					this.àüíóïäíùøå.Add(aircraft);
				}
			}
			this._pushChanges();
		}

		public void OfflineMode_ForceDataRefresh()
		{
			// Only raises the flag; other code must read âñôàêïñâòùöþôãöìääíâð to act on it.
			this.âñôàêïñâòùöþôãöìääíâð = true;
		}

		public void OnlineMode_CompleteAircrafts()
		{
			// Queues every record with no filter, so each one is handed to ôíàïëôúàìôæú on the
			// flush below.
			foreach (éòè.ëâé item in this.éíîÿãîóæüú)
			{
				this.àüíóïäíùøå.Add(item);
			}
			this._pushChanges();
		}

		public void OfflineMode_SetSelfProxyAircraftName(string Title)
		{
			// Only the first non-null Title is kept; later calls do nothing while the field holds
			// a value.
			if (this.ëçíëæáêÿùïÿèñâ == null)
			{
				this.ëçíëæáêÿùïÿèñâ = Title;
			}
		}

		public void _allOfflineForUser(string ProxyFilename)
		{
			foreach (éòè.ëâé aircraft in this.éíîÿãîóæüú)
			{
				// Ordinal comparison, so a proxy filename that differs only in letter case does
				// not match.
				if (aircraft.æåèõâõçåôÿ.Equals(ProxyFilename, StringComparison.Ordinal))
				{
					this.çòäàëöâöþõòñòôãõéþæ(aircraft);
				}
			}
		}

		private void _pushChanges()
		{
			// Clear runs only after the loop, so each queued record is handed on once and the next
			// batch starts empty.
			foreach (éòè.ëâé item in this.àüíóïäíùøå)
			{
				this.ôíàïëôúàìôæú(item);
			}
			this.àüíóïäíùøå.Clear();
		}

		public void _resetAircraftModelData(éòè.ëâé p)
		{
			// A null record is ignored, so the lookup overload below turns an unknown pair into a
			// no-op.
			if (p != null)
			{
				p.öùüçôöïþìåñí = 0.0;

				// A zero here makes the next rate update take its seeding branch.
				p.àðîùìÿæâþíí = 0.0;

				p.úæèáçàèáòö = 0.0;

				// With this flag false, the next flags update sends every flag, not just the ones
				// that changed.
				p.ðùëñÿõôëìæñðíüè = false;

				if (p is éòè.êáôâëóîö)
				{
					(p as éòè.êáôâëóîö).éúÿüíþîþþàïûôî = false;

					(p as éòè.êáôâëóîö).çæéðïøëñõææóðòôøð = false;
				}
			}
		}

		public void _resetAircraftModelData(àåôþìâöæä.ôëöà Userid, uint ObjectId)
		{
			this._resetAircraftModelData(this.éíîÿãîóæüú.Find(new Predicate<éòè.ëâé>((éòè.ëâé o) => o.þõùéâçëøí == Userid && o.þìòþö == ObjectId)));
		}

		public void _updateAircraft(éòè.ëâé Plane, string ProxyFilename, int ModelIndex)
		{
			// Sets filename and index first, because Match reads them back from Plane; the count
			// from ÿïüàáìõúóïãøé later caps the flag loop.
			Plane.æåèõâõçåôÿ = ProxyFilename;
			Plane.äûâîèñìò = ModelIndex;
			this.ÿíöãðüñö.þéùãçìãïüûæð.Match(Plane.æåèõâõçåôÿ, Plane.äûâîèñìò, out Plane.çäòùúåóç, out Plane.matchType);
			Plane.êæøÿâîùùññ = this.ÿíöãðüñö.þéùãçìãïüûæð.ÿïüàáìõúóïãøé(Plane.çäòùúåóç);
			Plane.ÿéëìîë = false;
		}

		public void _updateAircraft(éòè.ëâé Plane, ref éòè.èõéñûõíüçúìíøå updated_model_data)
		{
			// The pre-call runs on every update and may change updated_model_data through ref
			// before anything is sent.
			this.öñãëåú.üùæñâçâúîûàþæù(Plane.ôåüûö, ref updated_model_data);
			if (this.öëüäîøñññà != null && Plane.øõâãêøê)
			{
				// Only six of the fields go to the device definition; the copy into sharedData
				// also takes èûëîôê and èáíôèó.
				éòè.áÿõèðôçðùâàìçïøäçñêø modelData = default(éòè.áÿõèðôçðùâàìçïøäçñêø);
				modelData.ññóúíþëç = updated_model_data.ññóúíþëç;
				modelData.ñàÿòçüëüé = updated_model_data.ñàÿòçüëüé;
				modelData.ääóèúáðò = updated_model_data.ääóèúáðò;
				modelData.ìêáìì = updated_model_data.ìêáìì;
				modelData.åàþê = updated_model_data.åàþê;
				modelData.íùñìíñõ = updated_model_data.íùñìíñõ;
				this.öëüäîøñññà.SetData(éòè.íïñùôäãúáíï.üüàíãûíêþïàéóñçïâõþïæã, Plane.ôåüûö, modelData);
				éòè.öæó sharedData = Plane.àæóöõèãöüîö;
				sharedData.ññóúíþëç = updated_model_data.ññóúíþëç;
				sharedData.ñàÿòçüëüé = updated_model_data.ñàÿòçüëüé;
				sharedData.ääóèúáðò = updated_model_data.ääóèúáðò;
				sharedData.ìêáìì = updated_model_data.ìêáìì;
				sharedData.åàþê = updated_model_data.åàþê;
				sharedData.íùñìíñõ = updated_model_data.íùñìíñõ;
				sharedData.èûëîôê = updated_model_data.èûëîôê;
				sharedData.èáíôèó = updated_model_data.èáíôèó;
			}
			// This stamp is set even when nothing was sent, and it is later passed to USAV.Invoke.
			Plane.ëóãáàùî = this.ÿíöãðüñö.áÿèøûéìéçóå;
		}

		public void _updateAircraft(éòè.ëâé Plane, ref éòè.ûüãéþêäçñâçéäø updated_model_data)
		{
			this.öñãëåú.üùæñâçâúîûàþæù(Plane.ôåüûö, ref updated_model_data);
			if (this.öëüäîøñññà != null && Plane.øõâãêøê)
			{
				this.öëüäîøñññà.SetData(éòè.íïñùôäãúáíï.ùèûããéææóâííëöù, Plane.ôåüûö, updated_model_data);
			}
		}

		public void _updateAircraft(éòè.ëâé Plane, éòè.öæó Position)
		{
			// The inner overload also needs öëüäîøñññà to be non-null before it sends anything, so
			// both guards must hold.
			if (this.üêåëàüèéá && Plane.øõâãêøê)
			{
				éòè.èõéñûõíüçúìíøå updated_model_data;
				updated_model_data = default(éòè.èõéñûõíüçúìíøå);
				updated_model_data.ñàÿòçüëüé = Position.ñàÿòçüëüé;
				updated_model_data.ññóúíþëç = Position.ññóúíþëç;
				updated_model_data.ääóèúáðò = Position.ääóèúáðò;
				updated_model_data.ìêáìì = Position.ìêáìì;
				updated_model_data.íùñìíñõ = Position.íùñìíñõ;
				updated_model_data.åàþê = Position.åàþê;
				updated_model_data.èûëîôê = Position.èûëîôê;
				updated_model_data.èáíôèó = Position.èáíôèó;
				this._updateAircraft(Plane, ref updated_model_data);
			}
		}

		public void _updateAircraft(éòè.ëâé Plane, éòè.öæó Position, éòè.üæå Velocity)
		{
			if (this.üêåëàüèéá && Plane.øõâãêøê)
			{
				// Position goes first so the device gets it before the velocity built from it.
				this._updateAircraft(Plane, Position);
				// The linear and angular vectors are turned by þþíáÿõíöê using Position's three
				// attitude fields; the three middle velocity fields are copied without turning.
				öõãüûé linear = new öõãüûé(Velocity.x, Velocity.y, Velocity.z).þþíáÿõíöê(Position.åàþê, Position.ìêáìì, Position.íùñìíñõ);
				öõãüûé angular = new öõãüûé(Velocity.ìííïæÿòûÿîþíç, Velocity.åÿúëðéðùâêîíñ, Velocity.øúèìàéüþòïóêõ).þþíáÿõíöê(Position.åàþê, Position.ìêáìì, Position.íùñìíñõ);
				éòè.ûüãéþêäçñâçéäø velocityData;
				velocityData = default(éòè.ûüãéþêäçñâçéäø);
				velocityData.åâøçùòüäá = linear.x;
				velocityData.àðéüñóáÿå = linear.y;
				velocityData.üóèãæìöðò = linear.z;
				velocityData.ùþïòéðñàäéöïÿúåë = Velocity.þþûíúãôè;
				velocityData.ëìéüóäíêûäñïûîìÿ = Velocity.àÿçæúûãö;
				velocityData.úîøúôùòêëøõáäæîé = Velocity.ìóíäìûðì;
				velocityData.ìííïæÿòûÿîþíç = angular.x;
				velocityData.åÿúëðéðùâêîíñ = angular.y;
				velocityData.øúèìàéüþòïóêõ = angular.z;
				this._updateAircraft(Plane, ref velocityData);
			}
		}

		public void _updateAircraft(éòè.ëâé Plane, double SimRateDevice)
		{
			Plane.öùüçôöïþìåñí = SimRateDevice;
			// Zero means the record is new or was reset. The current position and velocity are
			// sent, and àðîùìÿæâþíí is seeded with the new rate.
			if (Plane.àðîùìÿæâþíí == 0.0)
			{
				this._updateAircraft(Plane, Plane.çäõãûèùùúùæ, Plane.æììåÿîìâèãô);
				Plane.àðîùìÿæâþíí = Plane.öùüçôöïþìåñí;
			}
			else
			{
				// Moves the estimate ahead by the stamp change since the last call, then closes a
				// fraction äôîõùóøåòöïíõðé of the gap to the reported rate. For example, with
				// estimate 100, stamp change 0.5 and reported 101, the estimate is 100.5, then
				// 100.5 + 0.5×fraction.
				Plane.àðîùìÿæâþíí += this.ÿíöãðüñö.áÿèøûéìéçóå - Plane.úæèáçàèáòö;
				double val = Plane.öùüçôöïþìåñí - Plane.àðîùìÿæâþíí;
				Plane.àðîùìÿæâþíí += val * éòè.äôîõùóøåòöïíõðé;
			}
			// Kept so the next call can measure the stamp change.
			Plane.úæèáçàèáòö = this.ÿíöãðüñö.áÿèøûéìéçóå;
		}

		public void _updateAircraft(éòè.ëâé Plane, double SimRateDevice, ref éòè.öèíûçèóçìûõâäÿöùïëåþìî Chunk)
		{
			// A chunk is taken only when ïêàíúóøæ is clear or its rate is strictly higher than the
			// last stored one, so equal or older chunks are dropped.
			if (!Plane.ïêàíúóøæ || SimRateDevice > Plane.öùüçôöïþìåñí)
			{
				éòè.öæó position = Plane.çäõãûèùùúùæ;
				// The old three attitude fields are saved in ñþüîîãóç before the chunk overwrites
				// them, and they are later passed to USAV.Invoke.
				Plane.ñþüîîãóç.x = position.ìêáìì;
				Plane.ñþüîîãóç.y = position.íùñìíñõ;
				Plane.ñþüîîãóç.z = position.åàþê;
				position.ññóúíþëç = Chunk.ññóúíþëç;
				position.ñàÿòçüëüé = Chunk.ñàÿòçüëüé;
				position.ääóèúáðò = Chunk.ääóèúáðò;
				position.ìêáìì = Chunk.ìêáìì;
				position.åàþê = Chunk.åàþê;
				position.íùñìíñõ = Chunk.íùñìíñõ;
				position.èûëîôê = Chunk.èûëîôê;
				position.èáíôèó = Chunk.èáíôèó;
				éòè.üæå velocity = Plane.æììåÿîìâèãô;
				velocity.x = Chunk.åâøçùòüäá;
				velocity.y = Chunk.àðéüñóáÿå;
				velocity.z = Chunk.üóèãæìöðò;
				velocity.þþûíúãôè = Chunk.ùþïòéðñàäéöïÿúåë;
				velocity.àÿçæúûãö = Chunk.ëìéüóäíêûäñïûîìÿ;
				velocity.ìóíäìûðì = Chunk.úîøúôùòêëøõáäæîé;
				velocity.ìííïæÿòûÿîþíç = Chunk.ìííïæÿòûÿîþíç;
				velocity.åÿúëðéðùâêîíñ = Chunk.åÿúëðéðùâêîíñ;
				velocity.øúèìàéüþòïóêõ = Chunk.øúèìàéüþòïóêõ;
				// Runs last, after the chunk's values have been copied in.
				this._updateAircraft(Plane, SimRateDevice);
			}
		}

		public éòè.ëâé _updateAircraft(àåôþìâöæä.ôëöà UserID, uint ObjectId, string ProxyFilename, int ModelIndex, double SimRateDevice, ref éòè.öèíûçèóçìûõâäÿöùïëåþìî Chunk)
		{
			éòè.ëâé aircraft = this.éíîÿãîóæüú.Find(new Predicate<éòè.ëâé>((éòè.ëâé o) => o.þõùéâçëøí == UserID && o.þìòþö == ObjectId));
			if (aircraft == null)
			{
				// A new record gets its model match before its first chunk, so the log line and
				// the flag count use the matched model.
				aircraft = new éòè.ëâé(UserID, ObjectId);
				this.éíîÿãîóæüú.Add(aircraft);
				aircraft.àáóçæóòõíû = this.ÿíöãðüñö.áÿèøûéìéçóå + 10.0;
				this._updateAircraft(aircraft, ProxyFilename, ModelIndex);
				this._updateAircraft(aircraft, SimRateDevice, ref Chunk);
				// The log shows the user id only when owner is äïùúöóà; otherwise it shows "Me".
				this.ÿíöãðüñö.þëììóóíëíæìì("Listing object - User '" + ((aircraft.owner == éòè.ëâé.Owner.äïùúöóà) ? aircraft.þõùéâçëøí.ToString() : "Me") + "' - Model '" + aircraft.æåèõâõçåôÿ + "'");
				return aircraft;
			}
			// Every sighting pushes the keep-alive deadline to 10.0 past the current stamp.
			aircraft.àáóçæóòõíû = this.ÿíöãðüñö.áÿèøûéìéçóå + 10.0;
			// When the filename changes, the chunk is not applied. The record goes to
			// çòäàëöâöþõòñòôãõéþæ unless it is æéãùñâàòêëþþþæ.
			if (!ProxyFilename.Equals(aircraft.æåèõâõçåôÿ))
			{
				if (this.æéãùñâàòêëþþþæ != aircraft)
				{
					this.çòäàëöâöþõòñòôãõéþæ(aircraft);
				}
			}
			else
			{
				this._updateAircraft(aircraft, SimRateDevice, ref Chunk);
			}
			return aircraft;
		}

		public éòè.ëâé _updateAircraft(àåôþìâöæä.ôëöà UserID, uint ObjectId, ref uint[] Flags)
		{
			éòè.ëâé aircraft = this.éíîÿãîóæüú.Find(new Predicate<éòè.ëâé>((éòè.ëâé o) => o.þõùéâçëøí == UserID && o.þìòþö == ObjectId && o != null));
			// Four words give 128 bits; the loop below reads at most 99 of them.
			if (aircraft != null && Flags.Length == 4)
			{
				// The flags may be applied to çüèûóèçìóöåæ in place of the record that was found.
				éòè.ëâé target = this._whizzAircraft(aircraft);
				if (target.øõâãêøê && target.ôíûèèóôãòõòòìþàâóðò)
				{
					// Equals on arrays compares references, so the loop is skipped only after a
					// first send and when the very same array instance comes back.
					if (!target.ðùëñÿõôëìæñðíüè || !target.úìàíîðÿìðã.Equals(Flags))
					{
						for (int i = 0; i < target.êæøÿâîùùññ && i < 99; i++)
						{
							// For example, i = 37 reads word 1 with mask 1<<5 = 32 and sends event
							// number 38.
							uint bit = 1u << (i & 31);
							bool isSet = (Flags[i >> 5] & bit) != 0u;
							bool wasSet = (target.úìàíîðÿìðã[i >> 5] & bit) != 0u;
							// On the first pass every flag below the limit sends set or clear;
							// after that, only changed bits send anything.
							if ((!target.ðùëñÿõôëìæñðíüè || !wasSet) && isSet)
							{
								this.úáþîúúçþûë(target.ôåüûö, éòè.ðâÿôü.îøïáæçêì, (uint)(i + 1));
							}
							else if ((!target.ðùëñÿõôëìæñðíüè || wasSet) && !isSet)
							{
								this.úáþîúúçþûë(target.ôåüûö, éòè.ðâÿôü.úæèáâüüõî, (uint)(i + 1));
							}
						}
						target.úìàíîðÿìðã = Flags;
						target.ðùëñÿõôëìæñðíüè = true;
					}
				}
				return target;
			}
			// Returns null if no record was found, and the record that was not redirected when
			// Flags is not four words long.
			return aircraft;
		}

		public void _setAircraftHidden(àåôþìâöæä.ôëöà UserID, uint ObjectId, bool Hidden)
		{
			éòè.ëâé aircraft = this.éíîÿãîóæüú.Find(new Predicate<éòè.ëâé>((éòè.ëâé o) => o.þõùéâçëøí == UserID && o.þìòþö == ObjectId && o != null));
			if (aircraft != null)
			{
				// _transferToDeviceObject reads this flag and, while it is set, sends zero
				// velocity in place of a prediction.
				aircraft.þüëêàù = Hidden;
			}
		}

		public void _notifyAircraftChanges(àåôþìâöæä.ôëöà UserID, uint ObjectId)
		{
			éòè.ëâé aircraft = this.éíîÿãîóæüú.Find(new Predicate<éòè.ëâé>((éòè.ëâé o) => o.þõùéâçëøí == UserID && o.þìòþö == ObjectId && o != null));
			if (aircraft != null)
			{
				// Only the deadline is refreshed; no data is changed.
				aircraft.àáóçæóòõíû = this.ÿíöãðüñö.áÿèøûéìéçóå + 10.0;
			}
		}

		private void _transferToDeviceObject(éòè.ëâé Plane)
		{
			try
			{
				// Nothing is sent unless all five conditions hold.
				if (this.öëüäîøñññà != null && Plane.ôíûèèóôãòõòòìþàâóðò && Plane.ùîûéïþèá && Plane.ïêàíúóøæ && Plane.øõâãêøê)
				{
					if (Plane.þüëêàù)
					{
						// A hidden record is pinned to its last received position with every
						// velocity component zero.
						this._updateAircraft(Plane, Plane.çäõãûèùùúùæ);
						éòè.ûüãéþêäçñâçéäø stopped;
						stopped = default(éòè.ûüãéþêäçñâçéäø);
						stopped.åâøçùòüäá = 0f;
						stopped.àðéüñóáÿå = 0f;
						stopped.üóèãæìöðò = 0f;
						stopped.ùþïòéðñàäéöïÿúåë = 0f;
						stopped.ëìéüóäíêûäñïûîìÿ = 0f;
						stopped.úîøúôùòêëøõáäæîé = 0f;
						stopped.ìííïæÿòûÿîþíç = 0f;
						stopped.åÿúëðéðùâêîíñ = 0f;
						stopped.øúèìàéüþòïóêõ = 0f;
						this.öëüäîøñññà.SetData(éòè.íïñùôäãúáíï.ùèûããéææóâííëöù, Plane.ôåüûö, stopped);
					}
					else
					{
						ÿáëóààõø.ñÿüûïøþÿõüòè simPosition;
						simPosition = default(ÿáëóààõø.ñÿüûïøþÿõüòè);
						simPosition.ñàÿòçüëüé = Plane.àæóöõèãöüîö.ñàÿòçüëüé;
						simPosition.ññóúíþëç = Plane.àæóöõèãöüîö.ññóúíþëç;
						simPosition.ääóèúáðò = Plane.àæóöõèãöüîö.ääóèúáðò;
						simPosition.ìêáìì = Plane.àæóöõèãöüîö.ìêáìì;
						simPosition.íùñìíñõ = Plane.àæóöõèãöüîö.íùñìíñõ;
						simPosition.åàþê = Plane.àæóöõèãöüîö.åàþê;
						ÿáëóààõø.ñÿüûïøþÿõüòè receivedPosition;
						receivedPosition = default(ÿáëóààõø.ñÿüûïøþÿõüòè);
						receivedPosition.ñàÿòçüëüé = Plane.çäõãûèùùúùæ.ñàÿòçüëüé;
						receivedPosition.ññóúíþëç = Plane.çäõãûèùùúùæ.ññóúíþëç;
						receivedPosition.ääóèúáðò = Plane.çäõãûèùùúùæ.ääóèúáðò;
						receivedPosition.ìêáìì = Plane.çäõãûèùùúùæ.ìêáìì;
						receivedPosition.íùñìíñõ = Plane.çäõãûèùùúùæ.íùñìíñõ;
						receivedPosition.åàþê = Plane.çäõãûèùùúùæ.åàþê;
						ÿáëóààõø.éæãÿõíúïàçêâ receivedVelocity;
						receivedVelocity = default(ÿáëóààõø.éæãÿõíúïàçêâ);
						receivedVelocity.x = Plane.æììåÿîìâèãô.x;
						receivedVelocity.y = Plane.æììåÿîìâèãô.y;
						receivedVelocity.z = Plane.æììåÿîìâèãô.z;
						receivedVelocity.þþûíúãôè = Plane.æììåÿîìâèãô.þþûíúãôè;
						receivedVelocity.àÿçæúûãö = Plane.æììåÿîìâèãô.àÿçæúûãö;
						receivedVelocity.ìóíäìûðì = Plane.æììåÿîìâèãô.ìóíäìûðì;
						receivedVelocity.ìííïæÿòûÿîþíç = Plane.æììåÿîìâèãô.ìííïæÿòûÿîþíç;
						receivedVelocity.åÿúëðéðùâêîíñ = Plane.æììåÿîìâèãô.åÿúëðéðùâêîíñ;
						receivedVelocity.øúèìàéüþòïóêõ = Plane.æììåÿîìâèãô.øúèìàéüþòïóêõ;
						// The stamps, the smoothed and reported rates, the shared position, the
						// received position and velocity, and the saved ñþüîîãóç all go to
						// USAV.Invoke.
						ÿáëóààõø.æììõùòüíçê result = ÿáëóààõø.USAV.Invoke(this.ÿíöãðüñö.áÿèøûéìéçóå, Plane.ëóãáàùî, Plane.àðîùìÿæâþíí, Plane.öùüçôöïþìåñí, Plane.úæèáçàèáòö, simPosition, receivedPosition, receivedVelocity, Plane.ñþüîîãóç);
						// When r is 2, the received position and velocity are sent unchanged, with
						// no prediction.
						if (result.r == 2)
						{
							this._updateAircraft(Plane, Plane.çäõãûèùùúùæ);
							éòè.ûüãéþêäçñâçéäø velocityData;
							velocityData = default(éòè.ûüãéþêäçñâçéäø);
							velocityData.åâøçùòüäá = Plane.æììåÿîìâèãô.x;
							velocityData.àðéüñóáÿå = Plane.æììåÿîìâèãô.y;
							velocityData.üóèãæìöðò = Plane.æììåÿîìâèãô.z;
							velocityData.ùþïòéðñàäéöïÿúåë = Plane.æììåÿîìâèãô.þþûíúãôè;
							velocityData.ëìéüóäíêûäñïûîìÿ = Plane.æììåÿîìâèãô.àÿçæúûãö;
							velocityData.úîøúôùòêëøõáäæîé = Plane.æììåÿîìâèãô.ìóíäìûðì;
							velocityData.ìííïæÿòûÿîþíç = Plane.æììåÿîìâèãô.ìííïæÿòûÿîþíç;
							velocityData.åÿúëðéðùâêîíñ = Plane.æììåÿîìâèãô.åÿúëðéðùâêîíñ;
							velocityData.øúèìàéüþòïóêõ = Plane.æììåÿîìâèãô.øúèìàéüþòïóêõ;
							this.öëüäîøñññà.SetData(éòè.íïñùôäãúáíï.ùèûããéææóâííëöù, Plane.ôåüûö, velocityData);
						}
						else
						{
							// Otherwise the result's vectors are turned by its b, p and h before
							// they are sent.
							öõãüûé linear = new öõãüûé(result.äù, result.ûù, result.âû).þþíáÿõíöê(result.b, result.p, result.h);
							öõãüûé angular = new öõãüûé(result.ùê, result.òé, result.ìê).þþíáÿõíöê(result.b, result.p, result.h);
							éòè.ûüãéþêäçñâçéäø velocityData;
							velocityData = default(éòè.ûüãéþêäçñâçéäø);
							velocityData.åâøçùòüäá = linear.x;
							velocityData.àðéüñóáÿå = linear.y;
							velocityData.üóèãæìöðò = linear.z;
							velocityData.ùþïòéðñàäéöïÿúåë = result.âóö;
							velocityData.ëìéüóäíêûäñïûîìÿ = result.þåõ;
							velocityData.úîøúôùòêëøõáäæîé = result.äÿü;
							velocityData.ìííïæÿòûÿîþíç = angular.x;
							velocityData.åÿúëðéðùâêîíñ = angular.y;
							velocityData.øúèìàéüþòïóêõ = angular.z;
							this.öëüäîøñññà.SetData(éòè.íïñùôäãúáíï.ùèûããéææóâííëöù, Plane.ôåüûö, velocityData);
							// Only when r is 1 are the attitude and the shared position's three
							// fields replaced as well.
							if (result.r == 1)
							{
								éòè.ëìóöôþëûíðï attitude;
								attitude = default(éòè.ëìóöôþëûíðï);
								attitude.ìêáìì = result.p;
								attitude.íùñìíñõ = result.h;
								attitude.åàþê = result.b;
								this.öëüäîøñññà.SetData(éòè.íïñùôäãúáíï.æàáðåêêíæàâñ, Plane.ôåüûö, attitude);
								Plane.àæóöõèãöüîö.ìêáìì = result.p;
								Plane.àæóöõèãöüîö.íùñìíñõ = result.h;
								Plane.àæóöõèãöüîö.åàþê = result.b;
							}
						}
					}
				}
			}
			catch (COMException comException)
			{
				// COMException must come before Exception to be caught separately. Either way the
				// error is handled here and not passed to the caller.
				this.ÿíöãðüñö.þþüèóìòêæìðëôëú(comException);
			}
			catch (Exception exception)
			{
				this.ÿíöãðüñö.þëììóóíëíæìì("ERROR - " + exception.Message);
			}
		}

		private éòè.ëâé _whizzAircraft(éòè.ëâé Plane)
		{
			// The swap to çüèûóèçìóöåæ happens when Plane is âïûéúæîúéãõéöêò, or when it belongs
			// to ðéäóúàë's user, is a êáôâëóîö with øäÿô set, and çüèûóèçìóöåæ has
			// ôíûèèóôãòõòòìþàâóðò set.
			if (this.çüèûóèçìóöåæ != null && (Plane == this.âïûéúæîúéãõéöêò || (this.çüèûóèçìóöåæ.ôíûèèóôãòõòòìþàâóðò && Plane.þõùéâçëøí == this.ÿíöãðüñö.ðéäóúàë.óäùñíáøùõåúõåîÿâéîê && Plane is éòè.êáôâëóîö && (Plane as éòè.êáôâëóîö).øäÿô)))
			{
				return this.çüèûóèçìóöåæ;
			}
			return Plane;
		}

		public static bool _enoughInvitations(string Filename)
		{
			// The length checks stop Substring from throwing on short names. "vrs_x" matches, and
			// "VAC" and null do not.
			return Filename != null && ((Filename.Length >= 4 && Filename.Substring(0, 4).Equals("VRS_", StringComparison.OrdinalIgnoreCase)) || (Filename.Length >= 5 && Filename.Substring(0, 5).Equals("VACMI", StringComparison.OrdinalIgnoreCase)));
		}

		public bool _arrangeDefinition(éòè.ëâé Plane)
		{
			// A null óæüûæâïù counts as 0. For example, ääóèúáðò 50000 scales to about 164042,
			// which fails the 150000 limit below.
			double num = (Plane.óæüûæâïù != null) ? (Plane.óæüûæâïù.ääóèúáðò * 3.2808399200439453) : 0.0;
			// Also requires owner not to be äïùúöóà, plus at least one of the four opt-ins.
			return Plane.owner != éòè.ëâé.Owner.äïùúöóà && num < 150000.0 && (Plane.êøîÿõùðàè || this.ÿíöãðüñö.log.õçîãèâøîôòæáû(Plane.çäòùúåóç) || èúìíêîñû.ReadInt32("AutoBroadcast", 0) == 1 || (èúìíêîñû.ReadInt32("BroadcastTacpack", 0) == 1 && éòè._enoughInvitations(Plane.çäòùúåóç)));
		}

		private static short _pairingFoundations(float f)
		{
			// Fixed point at 16384 per unit, cut toward zero: 0.5 becomes 8192.
			return (short)(f * 16384.0);
		}

		private static float _memberService(short f)
		{
			// This is the reverse scaling, 2^-14 per step: 8192 becomes 0.5.
			return (float)f * 6.1035156E-05f;
		}

		private void _conscienceLoyalty(éòè.êáôâëóîö plane_config, éòè.Control c, int v)
		{
			if (plane_config.øõâãêøê)
			{
				// The first value seen is stored without a log line. For example, 3 is stored
				// silently, and a later 5 logs From '3' To '5'.
				if (c.òçñáÿèûøëï && c.ùêëðõãçèæâ != v)
				{
					this.ÿíöãðüñö.úÿãèõùöóûââñâêç(string.Concat(new object[]
					{
						"ChangeDetected ID '",
						plane_config.ôåüûö,
						"' - Event '",
						this.éþëòèöíÿòåëâð(c.ðøîêåàõð),
						"' - From '",
						c.ùêëðõãçèæâ,
						"' - To '",
						v,
						"'"
					}));
				}
				c.ùêëðõãçèæâ = v;
				c.òçñáÿèûøëï = true;
			}
		}
	}
}
