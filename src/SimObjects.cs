/*
 * Keeps the aircrafts list of simulator objects in step with network updates and with the
 * simulator, through SimConnect. UpdateObject overloads keyed by user and object id find or create
 * a list entry, match its model through main.substitution, and store the received target position,
 * motion and timing. SmoothObject then passes current state, target state and those times to
 * D3DLink.USAV, and writes the returned velocity, and sometimes attitude, back to the simulator.
 * Removal has two stages: RemoveObject takes the object out of the simulator but keeps its list
 * entry, while DelistObject drops the entry, clears shared references and may tell the network.
 * SimConnect COM errors go to main.SimComException; other errors are logged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
	public partial class ðõä
	{
		/// <summary>
		/// Imports the Windows multimedia timer-resolution calls; a timeBeginPeriod call is paired
		/// with a timeEndPeriod call that uses the same period.
		/// </summary>
		[DllImport("winmm", EntryPoint = "timeBeginPeriod")]
		private static extern int timeBeginPeriod(uint period);

		[DllImport("winmm", EntryPoint = "timeEndPeriod")]
		private static extern int timeEndPeriod(uint period);

		/// <summary>
		/// Acts only when a SimConnect session exists and òêùåóàì is set. It asks the simulator to
		/// remove the object by its simulator id þÿôôø and logs the removal. The entry stays in
		/// aircrafts, so the object can be recreated later.
		/// </summary>
		public void RemoveObject(ðõä.ãúä obj)
		{
			try
			{
				if (this.simconnect != null && obj.òêùåóàì)
				{
					this.simconnect.AIRemoveObject(obj.þÿôôø, ðõä.æããùñõåî.ïïæçáæìéûïïúì);
					if (obj is ðõä.éùáàöåÿõ)
					{
						ðõä.éùáàöåÿõ aircraft = obj as ðõä.éùáàöåÿõ;
						this.main.LogLine(string.Concat(new object[]
						{
							"Removing aircraft ",
							aircraft.ñûþäàñðò,
							" : User=",
							aircraft.îòõóçëéðö,
							", ID=",
							aircraft.þÿôôø,
							", Sub=",
							aircraft.åùîõçèâíâñ
						}));
					}
					else
					{
						this.main.LogLine("Removing object : User=" + obj.îòõóçëéðö + ", ID=" + obj.þÿôôø + ", Sub=" + obj.åùîõçèâíâñ);
					}
					// Overwrites the simulator id with uint.MaxValue only after the removal
					// request succeeds; if AIRemoveObject throws, the old id is kept.
					obj.þÿôôø = 4294967295U;
				}
			}
			catch (COMException ex)
			{
				this.main.SimComException(ex);
			}
			catch (Exception ex2)
			{
				this.main.LogLine(ex2.Message);
			}
			// Sits outside the try, so it runs even when nothing was removed or a call threw: it
			// re-matches the stored model and typerole and clears øùõõñã.
			this.UpdateObject(obj, obj.ìèÿþàñëòìü, obj.çåøëâôèú);
		}

		/// <summary>
		/// Does nothing for an object not in aircrafts, so a repeated delist is harmless. It does
		/// not touch the simulator object; DeleteObject removes that first.
		/// </summary>
		private void DelistObject(ðõä.ãúä obj)
		{
			if (this.aircrafts.Contains(obj))
			{
				if (obj is ðõä.éùáàöåÿõ)
				{
					ðõä.éùáàöåÿõ aircraft = obj as ðõä.éùáàöåÿõ;
					this.main.LogLine(string.Concat(new string[]
					{
						"Delisting aircraft ",
						aircraft.ñûþäàñðò,
						" : User=",
						(obj.owner == ðõä.ãúä.Owner.æãùúÿæë) ? obj.îòõóçëéðö.ToString() : "Me",
						", Model=",
						obj.ìèÿþàñëòìü
					}));
				}
				else
				{
					this.main.LogLine("Delisting object : User=" + ((obj.owner == ðõä.ãúä.Owner.æãùúÿæë) ? obj.îòõóçëéðö.ToString() : "Me") + ", Model=" + obj.ìèÿþàñëòìü);
				}
				// The entry leaves the list before the shared references are cleared, so no lookup
				// through aircrafts can find it again.
				this.aircrafts.Remove(obj);
				if (obj is ðõä.éùáàöåÿõ)
				{
					if (obj == this.trackedAircraft)
					{
						this.àèäìôüîëòïöàãÿîøèí(null);
					}
					if (obj == this.flyingAircraft)
					{
						this.òöáûùâþøöàïôá();
					}
				}
				if (obj == this.protectedObject)
				{
					this.protectedObject = null;
				}
				if (obj == this.userAircraft)
				{
					this.userAircraft = null;
				}
				this.çéÿùïæãôüöúåìåèúææ(obj);
				// A remove message goes out only for broadcast objects while the network core is
				// connected; it carries the object's current þÿôôø.
				if (this.IsBroadcast(obj) && this.main.network.core.IsConnected)
				{
					this.main.network.SendRemoveObject(obj.þÿôôø);
				}
			}
		}

		/// <summary>
		/// Removes the simulator object first, when one is present, and then drops the list entry.
		/// </summary>
		private void DeleteObject(ðõä.ãúä obj)
		{
			if (obj.òêùåóàì)
			{
				this.RemoveObject(obj);
			}
			this.DelistObject(obj);
		}

		/// <summary>
		/// Matches are gathered into êêáððäóççï instead of deleted here, because DelistObject
		/// removes from aircrafts and that list cannot change while this foreach enumerates it.
		/// D3DLink.IsNA1() is checked for each object; whenever it returns false, that object is
		/// not collected.
		/// </summary>
		public void DeleteObject(ushort userId)
		{
			foreach (ðõä.ãúä obj in this.aircrafts)
			{
				if (D3DLink.IsNA1() && obj.îòõóçëéðö == userId)
				{
					this.êêáððäóççï.Add(obj);
				}
			}
			this.ProcessDeleteList();
		}

		/// <summary>
		/// Same as the overload above, narrowed to the single object whose þêðíñ equals objectId.
		/// </summary>
		public void DeleteObject(ushort userId, uint objectId)
		{
			foreach (ðõä.ãúä obj in this.aircrafts)
			{
				if (D3DLink.IsNA1() && obj.îòõóçëéðö == userId && obj.þêðíñ == objectId)
				{
					this.êêáððäóççï.Add(obj);
				}
			}
			this.ProcessDeleteList();
		}

		/// <summary>
		/// Calls RemoveObject directly inside the loop, which works because RemoveObject changes
		/// only the simulator object and its fields, not the aircrafts list.
		/// </summary>
		public void RemoveObjects(ushort userId)
		{
			foreach (ðõä.ãúä obj in this.aircrafts)
			{
				if (D3DLink.IsNA1() && obj.îòõóçëéðö == userId)
				{
					this.RemoveObject(obj);
				}
			}
		}

		/// <summary>
		/// Collects every entry with úäöñôãäå set, then deletes them after the loop for the same
		/// enumeration reason.
		/// </summary>
		public void DeleteNetworkObjects()
		{
			foreach (ðõä.ãúä obj in this.aircrafts)
			{
				if (obj.úäöñôãäå)
				{
					this.êêáððäóççï.Add(obj);
				}
			}
			this.ProcessDeleteList();
		}

		/// <summary>
		/// The model comparison is ordinal, so it is case-sensitive and exact; only úäöñôãäå
		/// entries are affected.
		/// </summary>
		public void RemoveObjects(string model)
		{
			foreach (ðõä.ãúä obj in this.aircrafts)
			{
				if (obj.úäöñôãäå && obj.ìèÿþàñëòìü.Equals(model, StringComparison.Ordinal))
				{
					this.RemoveObject(obj);
				}
			}
		}

		/// <summary>
		/// Clears the pending list after the pass, so every batch starts empty.
		/// </summary>
		private void ProcessDeleteList()
		{
			foreach (ðõä.ãúä obj in this.êêáððäóççï)
			{
				this.DeleteObject(obj);
			}
			this.êêáððäóççï.Clear();
		}

		/// <summary>
		/// Ignores null. Zeroing îîíäâéòõõùê makes the next timed update snap the object to its
		/// target, not blend toward it. Clearing ëòúûøçôñäåñèîéú makes the next flags update send
		/// an event for every bit.
		/// </summary>
		public void ResetObject(ðõä.ãúä obj)
		{
			if (obj != null)
			{
				obj.ðáçéõøúöñÿöû = 0.0;
				obj.îîíäâéòõõùê = 0.0;
				obj.ñìõíìâàæéå = 0.0;
				obj.ëòúûøçôñäåñèîéú = false;
				if (obj is ðõä.éùáàöåÿõ)
				{
					(obj as ðõä.éùáàöåÿõ).íìâêåõèþÿèàâúêùáö = false;
					(obj as ðõä.éùáàöåÿõ).ìðâûÿÿæðåüöáéÿ = false;
					(obj as ðõä.éùáàöåÿõ).öâéàîøóâåðÿóìéõóä = false;
				}
			}
		}

		public void ResetObject(ushort userId, uint objectId)
		{
			// Find returns null when no entry matches, and ResetObject then does nothing.
			this.ResetObject(this.aircrafts.Find((ðõä.ãúä o) => o.îòõóçëéðö == userId && o.þêðíñ == objectId));
		}

		/// <summary>
		/// Stores the model and typerole, then asks the substitution table for åùîõçèâíâñ,
		/// matchType and øïúéøåøéÿù; the flags update later uses øïúéøåøéÿù as its bit count. The
		/// lock on main serializes this with other code that locks main.
		/// </summary>
		public void UpdateObject(ðõä.ãúä obj, string model, int typerole)
		{
			obj.ìèÿþàñëòìü = model;
			obj.çåøëâôèú = typerole;
			lock (this.main)
			{
				this.main.substitution.Match(obj.ìèÿþàñëòìü, obj.çåøëâôèú, out obj.åùîõçèâíâñ, out obj.matchType);
				obj.øïúéøåøéÿù = this.main.substitution.ñâñøþâûêëôíâã(obj.åùîõçèâíâñ);
			}
			obj.øùõõñã = false;
		}

		/// <summary>
		/// Writes the position to the simulator, then copies it into õúääçãøçêïû and stamps ÿâìôáóå
		/// with the current time. If the SimConnect call throws, neither the copy nor the timestamp
		/// is updated.
		/// </summary>
		public void UpdateObject(ðõä.ãúä obj, ref ðõä.àðøõàùâäàçðìúí position)
		{
			if (this.simconnect != null && obj.òêùåóàì)
			{
				try
				{
					this.simconnect.SetDataOnSimObject(ðõä.üâðòáäÿóøðï.ìäïÿíÿãùïèåÿãíø, obj.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, position);
					ðõä.èåì current = obj.õúääçãøçêïû;
					current.òôñïïûíã = position.òôñïïûíã;
					current.âééÿûñüïû = position.âééÿûñüïû;
					current.ôãëóíøúì = position.ôãëóíøúì;
					current.ãèùåñ = position.ãèùåñ;
					current.ùùåú = position.ùùåú;
					current.ëðççøøã = position.ëðççøøã;
					obj.ÿâìôáóå = this.main.CurrentTime;
				}
				catch (COMException ex)
				{
					this.main.SimComException(ex);
				}
				catch (Exception ex2)
				{
					this.main.LogLine(ex2.Message);
				}
			}
		}

		/// <summary>
		/// Writes velocity only; unlike the position overload, it keeps no local copy.
		/// </summary>
		public void UpdateObject(ðõä.ãúä obj, ref ðõä.çöèóóèöäêÿçüàù velocity)
		{
			if (this.simconnect != null && obj.òêùåóàì)
			{
				try
				{
					this.simconnect.SetDataOnSimObject(ðõä.üâðòáäÿóøðï.íäþùåèîëäïûíáëï, obj.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, velocity);
				}
				catch (COMException ex)
				{
					this.main.SimComException(ex);
				}
				catch (Exception ex2)
				{
					this.main.LogLine(ex2.Message);
				}
			}
		}

		/// <summary>
		/// Copies an èåì into the SimConnect position struct and forwards it to the ref overload.
		/// </summary>
		public void UpdateObject(ðõä.ãúä obj, ðõä.èåì position)
		{
			if (this.simconnect != null && obj.òêùåóàì)
			{
				ðõä.àðøõàùâäàçðìúí data;
				data.âééÿûñüïû = position.âééÿûñüïû;
				data.òôñïïûíã = position.òôñïïûíã;
				data.ôãëóíøúì = position.ôãëóíøúì;
				data.ãèùåñ = position.ãèùåñ;
				data.ëðççøøã = position.ëðççøøã;
				data.ùùåú = position.ùùåú;
				this.UpdateObject(obj, ref data);
			}
		}

		/// <summary>
		/// Sends the position, then rotates linear and angular velocity by bank, pitch and heading,
		/// the field order SmoothObject maps, before sending. The middle three components are sent
		/// unrotated.
		/// </summary>
		public void UpdateObject(ðõä.ãúä obj, ðõä.èåì position, ðõä.ìâü velocity)
		{
			if (this.simconnect != null && obj.òêùåóàì)
			{
				this.UpdateObject(obj, position);
				þàâôåã linear = new þàâôåã((double)velocity.x, (double)velocity.y, (double)velocity.z).øäñäõøôëå(position.ùùåú, position.ãèùåñ, position.ëðççøøã);
				þàâôåã angular = new þàâôåã((double)velocity.äôàìùñöÿñõàõâ, (double)velocity.öíøöíþùõôäñéÿ, (double)velocity.øêäðõèÿääåêàè).øäñäõøôëå(position.ùùåú, position.ãèùåñ, position.ëðççøøã);
				ðõä.çöèóóèöäêÿçüàù data;
				data.ôíìôöçìôê = linear.x;
				data.áôçùæþãôã = linear.y;
				data.æðþâäâìäô = linear.z;
				data.æþöäùêÿûãõôåòøúü = velocity.øâúõçíïå;
				data.èàÿõèéåêûùôæèìåñ = velocity.ðõïëíöèò;
				data.îéúùæøóâêôéêüìëñ = velocity.çüùðüñëî;
				data.äôàìùñöÿñõàõâ = angular.x;
				data.öíøöíþùõôäñéÿ = angular.y;
				data.øêäðõèÿääåêàè = angular.z;
				this.UpdateObject(obj, ref data);
			}
		}

		/// <summary>
		/// ðáçéõøúöñÿöû holds the latest remote time, îîíäâéòõõùê the local estimate of it, and
		/// ñìõíìâàæéå the local time of the last update. On the first update (estimate 0) the
		/// object jumps to its target and the estimate takes the remote time. Later, the estimate
		/// advances by elapsed local time and closes 2% of the remaining gap. Example: estimate
		/// 100.0, last local 50.0, now 50.5 gives 100.5; with remote time 101.5, d is 1.0 and the
		/// estimate becomes 100.52.
		/// </summary>
		public void UpdateObject(ðõä.ãúä obj, double time)
		{
			obj.ðáçéõøúöñÿöû = time;
			if (obj.îîíäâéòõõùê == 0.0)
			{
				this.UpdateObject(obj, obj.èëóóûéîïþúå, obj.ñùïòæèåçéáü);
				obj.îîíäâéòõõùê = obj.ðáçéõøúöñÿöû;
			}
			else
			{
				obj.îîíäâéòõõùê += this.main.CurrentTime - obj.ñìõíìâàæéå;
				double d = obj.ðáçéõøúöñÿöû - obj.îîíäâéòõõùê;
				obj.îîíäâéòõõùê += d * ðõä.TimeCorrectionRate;
			}
			obj.ñìõíìâàæéå = this.main.CurrentTime;
		}

		/// <summary>
		/// Once èñìãôòñà is set, an update is accepted only if its time is strictly newer, so stale
		/// or same-time updates are dropped. The previous target's pitch, heading and bank are
		/// saved into ùñîñÿøëâ before being overwritten, and SmoothObject passes them to USAV.
		/// </summary>
		public void UpdateObject(ðõä.ãúä obj, double time, ref ðõä.ùìøäîáôóïîúõíèóáùìøÿàù update)
		{
			if (!obj.èñìãôòñà || time > obj.ðáçéõøúöñÿöû)
			{
				ðõä.èåì target = obj.èëóóûéîïþúå;
				obj.ùñîñÿøëâ.x = target.ãèùåñ;
				obj.ùñîñÿøëâ.y = target.ëðççøøã;
				obj.ùñîñÿøëâ.z = target.ùùåú;
				target.òôñïïûíã = update.òôñïïûíã;
				target.âééÿûñüïû = update.âééÿûñüïû;
				target.ôãëóíøúì = update.ôãëóíøúì;
				target.ãèùåñ = update.ãèùåñ;
				target.ùùåú = update.ùùåú;
				target.ëðççøøã = update.ëðççøøã;
				ðõä.ìâü motion = obj.ñùïòæèåçéáü;
				motion.x = update.ôíìôöçìôê;
				motion.y = update.áôçùæþãôã;
				motion.z = update.æðþâäâìäô;
				motion.øâúõçíïå = update.æþöäùêÿûãõôåòøúü;
				motion.ðõïëíöèò = update.èàÿõèéåêûùôæèìåñ;
				motion.çüùðüñëî = update.îéúùæøóâêôéêüìëñ;
				motion.äôàìùñöÿñõàõâ = update.äôàìùñöÿñõàõâ;
				motion.öíøöíþùõôäñéÿ = update.öíøöíþùõôäñéÿ;
				motion.øêäðõèÿääåêàè = update.øêäðõèÿääåêàè;
				this.UpdateObject(obj, time);
			}
		}

		/// <summary>
		/// Always returns an entry: it finds one or creates, lists and matches a new one. Each call
		/// pushes ááåðéîâéæõ 10 seconds past the current time. When the model changes, the entry
		/// takes the new model and is removed from the simulator, and that message's position data
		/// is skipped. For protectedObject, a model change is ignored and its position is not
		/// updated either.
		/// </summary>
		public ðõä.ãúä UpdateObject(ushort userId, uint objectId, string model, int typerole, double time, ref ðõä.ùìøäîáôóïîúõíèóáùìøÿàù update)
		{
			ðõä.ãúä obj = this.aircrafts.Find((ðõä.ãúä o) => o.îòõóçëéðö == userId && o.þêðíñ == objectId);
			if (obj == null)
			{
				obj = new ðõä.ãúä(userId, objectId);
				this.aircrafts.Add(obj);
				obj.ááåðéîâéæõ = this.main.CurrentTime + 10.0;
				this.UpdateObject(obj, model, typerole);
				this.UpdateObject(obj, time, ref update);
				this.main.LogLine("Listing object : User=" + userId + ", Model=" + obj.ìèÿþàñëòìü);
			}
			else
			{
				obj.ááåðéîâéæõ = this.main.CurrentTime + 10.0;
				if (!model.Equals(obj.ìèÿþàñëòìü))
				{
					if (this.protectedObject != obj)
					{
						// RemoveObject matches the stored model again once the object is removed.
						obj.ìèÿþàñëòìü = model;
						obj.çåøëâôèú = typerole;
						this.RemoveObject(obj);
					}
				}
				else
				{
					this.UpdateObject(obj, time, ref update);
				}
			}
			return obj;
		}

		public ðõä.ãúä UpdateObject(ushort userId, uint objectId, ref uint[] flags)
		{
			ðõä.ãúä obj = this.aircrafts.Find((ðõä.ãúä o) => o.îòõóçëéðö == userId && o.þêðíñ == objectId && o != null);
			// Needs D3DLink.IsNA4() and exactly four 32-bit words. The loop reads at most the
			// first 99 bits, or fewer if øïúéøåøéÿù is smaller.
			if (D3DLink.IsNA4() && obj != null && flags.Length == 4)
			{
				if (obj.úäöñôãäå)
				{
					// Only network entries have their expiry extended by a flags message.
					obj.ááåðéîâéæõ = this.main.CurrentTime + 10.0;
				}
				ðõä.ãúä target = this.GetTarget(obj);
				// Equals on an array compares references, so a new array with the same contents
				// still enters the loop; the per-bit checks then skip unchanged bits.
				if (this.simconnect != null && target.òêùåóàì && target.éáòììôîéóôÿàíåóüìüþ && (!target.ëòúûøçôñäåñèîéú || !target.åèìðíìöïîà.Equals(flags)))
				{
					for (int i = 0; i < target.øïúéøåøéÿù && i < 99; i++)
					{
						// Bit i is in word i>>5 at position i&31; for example i=37 is bit 5 of
						// word 1. The event carries i+1, so bit 0 is sent as 1.
						uint mask = 1U << (i & 31);
						bool on = (flags[i >> 5] & mask) > 0U;
						bool wasOn = (target.åèìðíìöïîà[i >> 5] & mask) > 0U;
						if (target.ëòúûøçôñäåñèîéú && wasOn && on)
						{
							continue;
						}
						if (target.ëòúûøçôñäåñèîéú && !wasOn && !on)
						{
							continue;
						}
						if (on)
						{
							this.simconnect.TransmitClientEvent(target.þÿôôø, ðõä.àçïìû.ûìäùàùéð, (uint)(i + 1), ðõä.óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
						}
						else
						{
							this.simconnect.TransmitClientEvent(target.þÿôôø, ðõä.àçïìû.üçõêäïðíþ, (uint)(i + 1), ðõä.óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
						}
					}
					// Keeps the caller's array itself as the last sent state and marks it valid,
					// so later calls send only changed bits.
					target.åèìðíìöïîà = flags;
					target.ëòúûøçôñäåñèîéú = true;
				}
				// Returns the redirected target; when nothing matched or the preconditions fail,
				// it returns obj, which may be null.
				return target;
			}
			return obj;
		}

		/// <summary>
		/// Runs only when a session exists and all four object flags are set.
		/// </summary>
		private void SmoothObject(ðõä.ãúä obj)
		{
			try
			{
				if (this.simconnect != null && obj.éáòììôîéóôÿàíåóüìüþ && obj.ôöòéùøãü && obj.èñìãôòñà && obj.òêùåóàì)
				{
					if (obj is ðõä.éùáàöåÿõ && obj != this.userAircraft)
					{
						ðõä.éùáàöåÿõ aircraft = obj as ðõä.éùáàöåÿõ;
						// Elevation correction is used when the setting is 1 (the default) and a
						// user aircraft exists. The corrected altitude is the user's ïõèëõøáà
						// altitude minus the user's offset plus this aircraft's offset; for
						// example 1200 − 30 + 25 = 1195. If this aircraft's èáåüïð is nonzero but
						// the user-side checks fail, ûèíôéð keeps its earlier value.
						if (Settings.ReadInt32("ElevationCorrection", 1) == 1 && this.userAircraft != null)
						{
							if (aircraft.îëèéôâÿçúøô.èáåüïð != 0)
							{
								if (this.userAircraft.ÿòòãåôôÿîô.èáåüïð != 0 && this.userAircraft.ïõèëõøáà != null)
								{
									aircraft.ûèíôéð = true;
									aircraft.êèàøøöêèóÿðïîú = (float)this.userAircraft.ïõèëõøáà.ôãëóíøúì - this.userAircraft.ÿòòãåôôÿîô.ìçäåþú + aircraft.îëèéôâÿçúøô.ìçäåþú;
								}
							}
							else
							{
								aircraft.ûèíôéð = false;
							}
						}
						else
						{
							aircraft.ûèíôéð = false;
						}
						if (aircraft.ûèíôéð)
						{
							aircraft.èëóóûéîïþúå.ôãëóíøúì = aircraft.êèàøøöêèóÿðïîú;
						}
						else if (aircraft.ÿòòãåôôÿîô.ìçäåþú < 0f)
						{
							// Without correction, a negative offset raises the target above the
							// current altitude; for example 500 − (−3) gives 503.
							aircraft.èëóóûéîïþúå.ôãëóíøúì = aircraft.õúääçãøçêïû.ôãëóíøúì - aircraft.ÿòòãåôôÿîô.ìçäåþú;
						}
					}
					D3DLink.PositionData current;
					current.longitude = obj.õúääçãøçêïû.âééÿûñüïû;
					current.latitude = obj.õúääçãøçêïû.òôñïïûíã;
					current.altitude = obj.õúääçãøçêïû.ôãëóíøúì;
					current.pitch = obj.õúääçãøçêïû.ãèùåñ;
					current.heading = obj.õúääçãøçêïû.ëðççøøã;
					current.bank = obj.õúääçãøçêïû.ùùåú;
					D3DLink.PositionData target;
					target.longitude = obj.èëóóûéîïþúå.âééÿûñüïû;
					target.latitude = obj.èëóóûéîïþúå.òôñïïûíã;
					target.altitude = obj.èëóóûéîïþúå.ôãëóíøúì;
					target.pitch = obj.èëóóûéîïþúå.ãèùåñ;
					target.heading = obj.èëóóûéîïþúå.ëðççøøã;
					target.bank = obj.èëóóûéîïþúå.ùùåú;
					D3DLink.VectorData motion;
					motion.x = obj.ñùïòæèåçéáü.x;
					motion.y = obj.ñùïòæèåçéáü.y;
					motion.z = obj.ñùïòæèåçéáü.z;
					motion.x2 = obj.ñùïòæèåçéáü.øâúõçíïå;
					motion.y2 = obj.ñùïòæèåçéáü.ðõïëíöèò;
					motion.z2 = obj.ñùïòæèåçéáü.çüùðüñëî;
					motion.x3 = obj.ñùïòæèåçéáü.äôàìùñöÿñõàõâ;
					motion.y3 = obj.ñùïòæèåçéáü.öíøöíþùõôäñéÿ;
					motion.z3 = obj.ñùïòæèåçéáü.øêäðõèÿääåêàè;
					D3DLink.AircraftVariables result = D3DLink.USAV(this.main.CurrentTime, obj.ÿâìôáóå, obj.îîíäâéòõõùê, obj.ðáçéõøúöñÿöû, obj.ñìõíìâàæéå, current, target, motion, obj.ùñîñÿøëâ);
					// A result of 2 sends the stored target position directly and the stored
					// motion as velocity, without rotating it. Otherwise the returned velocities
					// are rotated by the returned attitude and sent.
					if (result.reverser == 2)
					{
						this.UpdateObject(obj, obj.èëóóûéîïþúå);
						ðõä.çöèóóèöäêÿçüàù velocityData;
						velocityData.ôíìôöçìôê = obj.ñùïòæèåçéáü.x;
						velocityData.áôçùæþãôã = obj.ñùïòæèåçéáü.y;
						velocityData.æðþâäâìäô = obj.ñùïòæèåçéáü.z;
						velocityData.æþöäùêÿûãõôåòøúü = obj.ñùïòæèåçéáü.øâúõçíïå;
						velocityData.èàÿõèéåêûùôæèìåñ = obj.ñùïòæèåçéáü.ðõïëíöèò;
						velocityData.îéúùæøóâêôéêüìëñ = obj.ñùïòæèåçéáü.çüùðüñëî;
						velocityData.äôàìùñöÿñõàõâ = obj.ñùïòæèåçéáü.äôàìùñöÿñõàõâ;
						velocityData.öíøöíþùõôäñéÿ = obj.ñùïòæèåçéáü.öíøöíþùõôäñéÿ;
						velocityData.øêäðõèÿääåêàè = obj.ñùïòæèåçéáü.øêäðõèÿääåêàè;
						this.simconnect.SetDataOnSimObject(ðõä.üâðòáäÿóøðï.íäþùåèîëäïûíáëï, obj.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, velocityData);
					}
					else
					{
						þàâôåã linear = new þàâôåã(result.extra_degree_of_freedom, result.extra_degree_of_freedom2, result.extra_degree_of_freedom3).øäñäõøôëå(result.bank, result.pitch, result.heading);
						þàâôåã angular = new þàâôåã(result.nose_wheel, result.flaps, result.brakes).øäñäõøôëå(result.bank, result.pitch, result.heading);
						ðõä.çöèóóèöäêÿçüàù velocity;
						velocity.ôíìôöçìôê = linear.x;
						velocity.áôçùæþãôã = linear.y;
						velocity.æðþâäâìäô = linear.z;
						velocity.æþöäùêÿûãõôåòøúü = result.elevator;
						velocity.èàÿõèéåêûùôæèìåñ = result.rudder;
						velocity.îéúùæøóâêôéêüìëñ = result.aileron;
						velocity.äôàìùñöÿñõàõâ = angular.x;
						velocity.öíøöíþùõôäñéÿ = angular.y;
						velocity.øêäðõèÿääåêàè = angular.z;
						this.simconnect.SetDataOnSimObject(ðõä.üâðòáäÿóøðï.íäþùåèîëäïûíáëï, obj.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, velocity);
						// A result of 1 also writes the returned attitude and copies it into
						// õúääçãøçêïû, so the next call starts from it.
						if (result.reverser == 1)
						{
							ðõä.îçèðîóåûìçû attitude;
							attitude.ãèùåñ = result.pitch;
							attitude.ëðççøøã = result.heading;
							attitude.ùùåú = result.bank;
							this.simconnect.SetDataOnSimObject(ðõä.üâðòáäÿóøðï.ìàðÿàòùêùêôá, obj.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, attitude);
							obj.õúääçãøçêïû.ãèùåñ = result.pitch;
							obj.õúääçãøçêïû.ëðççøøã = result.heading;
							obj.õúääçãøçêïû.ùùåú = result.bank;
						}
					}
				}
			}
			catch (COMException ex)
			{
				this.main.SimComException(ex);
			}
			catch (Exception ex2)
			{
				this.main.LogLine(ex2.Message);
			}
		}

		/// <summary>
		/// Flag updates meant for flyingAircraft go to the user aircraft when one exists.
		/// </summary>
		private ðõä.ãúä GetTarget(ðõä.ãúä obj)
		{
			if (obj == this.flyingAircraft && this.userAircraft != null)
			{
				return this.userAircraft;
			}
			return obj;
		}

		/// <summary>
		/// Equal to the 10.0 seconds added to ááåðéîâéæõ when an object is listed or updated.
		/// </summary>
		private const float ObjectTimeout = 10f;

		private const float LongTimeout = 60f;

		/// <summary>
		/// The share of the gap between estimated and received remote time closed on each timed
		/// update.
		/// </summary>
		public const double TimeCorrectionRate = 0.02;

		public const double Epsilon = 1E-07;

		public const float FeetPerMetre = 3.28084f;

		private const float PositionLimit = 2f;

		private const float SmallLimit = 0.1f;

		private const float UnitLimit = 1f;

		private const float DoubleLimit = 2f;

		private const float LargeLimit = 8f;

		private const float ShortPeriod = 10f;

		private const float LongPeriod = 60f;

		private const float MediumPeriod = 5f;

		public const short ReservedId = 10016;

		/// <summary>
		/// Model changes received for this object are ignored; DelistObject clears it.
		/// </summary>
		private ðõä.ãúä protectedObject;

		private double lastCheckTime;

		/// <summary>
		/// Target of flag events aimed at flyingAircraft, and the altitude basis for elevation
		/// correction.
		/// </summary>
		public ðõä.éùáàöåÿõ userAircraft;

		private bool pending;

		public ðõä.éùáàöåÿõ flyingAircraft;

		public ðõä.éùáàöåÿõ trackedAircraft;

		private double lastUpdateTime;

		private double lastRequestTime;

		private double lastScanTime;

		private double lastSendTime;

		private double lastReceiveTime;

		private double lastRefreshTime;

		private double lastReportTime;

		private double lastSyncTime;

		private int firstCounter;

		private int secondCounter;

		public SimConnect simconnect;

		private double connectTime;

		private int connectAttempts;

		public int version;

		private MainForm main;

		private int requestId;
	}
}
