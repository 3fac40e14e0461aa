// Hand-written stand-in for the designer class of Strings.resx: one property per key, read through the
// ResourceManager of the embedded resource JoinFS.Resources.Strings.resources.
using System.Globalization;
using System.Resources;

namespace JoinFS.Resources
{
	/// <summary>
	/// Exposes each string resource as a static property, and every getter looks up its key at the
	/// moment it is read.
	/// </summary>
	internal class Strings
	{
		static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					// The base name must match the embedded resource name without ".resources"; if
					// it does not, the first lookup throws MissingManifestResourceException.
					resourceManager = new ResourceManager("JoinFS.Resources.Strings", typeof(Strings).Assembly);
				}
				return resourceManager;
			}
		}

		/// <summary>
		/// Culture stays null until set, and a null culture makes each lookup use the thread's
		/// current UI culture; once set, it applies to every property.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// GetString falls back through parent cultures to the neutral resources, and a key absent
		/// from all of them returns null.
		/// </summary>
		internal static string AlreadyPlayed { get { return ResourceManager.GetString("AlreadyPlayed", Culture); } }
		internal static string Create { get { return ResourceManager.GetString("Create", Culture); } }
		internal static string EnterCockpit { get { return ResourceManager.GetString("EnterCockpit", Culture); } }
		internal static string Error { get { return ResourceManager.GetString("Error", Culture); } }
		internal static string GetJoinFS { get { return ResourceManager.GetString("GetJoinFS", Culture); } }
		internal static string NotConnected { get { return ResourceManager.GetString("NotConnected", Culture); } }
		internal static string NotReady { get { return ResourceManager.GetString("NotReady", Culture); } }
		internal static string PermControl { get { return ResourceManager.GetString("PermControl", Culture); } }
		internal static string PermRadio { get { return ResourceManager.GetString("PermRadio", Culture); } }
		internal static string PermRamp { get { return ResourceManager.GetString("PermRamp", Culture); } }
		internal static string RecordingNotSaved { get { return ResourceManager.GetString("RecordingNotSaved", Culture); } }
		internal static string Save { get { return ResourceManager.GetString("Save", Culture); } }
		internal static string Simulator { get { return ResourceManager.GetString("Simulator", Culture); } }

		// Network.cs's hidden strings: the resource holds no text for them (nothing is decoded or put in their
		// place), so each reads as null.
		internal static string private_hubs_text { get { return ResourceManager.GetString("private_hubs_text", Culture); } }
		internal static string private_vvv_text { get { return ResourceManager.GetString("private_vvv_text", Culture); } }
		internal static string private_url_text { get { return ResourceManager.GetString("private_url_text", Culture); } }
		internal static string private_key_valid_text { get { return ResourceManager.GetString("private_key_valid_text", Culture); } }
		internal static string private_key_invalid_text { get { return ResourceManager.GetString("private_key_invalid_text", Culture); } }
	}
}
