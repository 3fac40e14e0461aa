using System;
using System.Collections.Generic;

namespace JoinFS
{
	/// <summary>
	/// Written for the build (no file held it): the host's list of air traffic controllers on the
	/// network (MainForm.atcList). Network.cs adds a controller when a node's status turns on its ATC
	/// flag and removes it when the flag turns off.
	/// </summary>
	public class AtcList
	{
		public class Controller
		{
			public string airport;
			public int level;
			public int frequency;
		}

		public List<Controller> controllers = new List<Controller>();

		public void Add( string airport, int level, int frequency )
		{
			Controller controller = new Controller();
			controller.airport = airport;
			controller.level = level;
			controller.frequency = frequency;
			controllers.Add( controller );
		}

		public void Remove( string airport, int level, int frequency )
		{
			int index = controllers.FindIndex( c => c.airport == airport && c.level == level && c.frequency == frequency );
			if ( index >= 0 ) {
				controllers.RemoveAt( index );
			}
		}
	}
}
