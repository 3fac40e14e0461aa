using System;

namespace JoinFS
{
	/// <summary>
	/// Written for the build (no file held it): the flight plans Network.cs reads from an aircraft of
	/// the simulator link ðõä for the hub traffic list (departure, destination, cruise level and the
	/// flight rules, non-zero for IFR). flightPlan is the aircraft's own plan; remotePlan, when
	/// hasRemotePlan is set, is the plan its user filed elsewhere.
	/// </summary>
	public partial class ðõä
	{
		public class FlightPlan
		{
			public string departure = "";
			public string destination = "";
			public int cruise;
			public int rules;
		}

		public abstract partial class éùáàöåÿõ
		{
			public FlightPlan flightPlan = new FlightPlan();
			public FlightPlan remotePlan = new FlightPlan();
			public bool hasRemotePlan;
		}
	}
}
