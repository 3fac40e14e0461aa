// Hand-written stand-in for the designer class of Base.resx (Sim.cs reads Base.Default: the simulator name
// shown until the simulator gives its own), read through the embedded resource JoinFS.Resources.Base.resources.
using System.Globalization;
using System.Resources;

namespace JoinFS.Resources
{
	internal class Base
	{
		static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager("JoinFS.Resources.Base", typeof(Base).Assembly);
				}
				return resourceManager;
			}
		}

		internal static CultureInfo Culture { get; set; }

		internal static string Default { get { return ResourceManager.GetString("Default", Culture); } }
	}
}
