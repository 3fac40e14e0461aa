// Hand-written stand-in for the designer class of Properties/Resources.resx: reads the embedded resource
// JoinFS.Properties.Resources.resources (AirportCoordinates is the file AirportCoordinates.dat beside it).
using System.Globalization;
using System.Resources;

namespace JoinFS.Properties
{
	internal class Resources
	{
		static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager("JoinFS.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceManager;
			}
		}

		internal static CultureInfo Culture { get; set; }

		internal static byte[] AirportCoordinates
		{
			get
			{
				return (byte[])ResourceManager.GetObject("AirportCoordinates", Culture);
			}
		}
	}
}
