using System;
using Microsoft.Win32;

namespace JoinFS
{
	/// <summary>
	/// The program's settings store: named values kept in the registry under HKEY_CURRENT_USER\Software\JoinFS
	/// </summary>
	public static class Settings
	{
		const string keyName = @"Software\JoinFS";

		/// <summary>
		/// The work thread and the window's thread both read settings; Mono's registry shares one handle per key
		/// </summary>
		static readonly object sync = new object();

		/// <summary>
		/// The stored name that matches, ignoring case as the Windows registry does (Mono's does not)
		/// </summary>
		static string Find(RegistryKey key, string name)
		{
			return Array.Find(key.GetValueNames(), n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) ?? name;
		}

		static object Read(string name)
		{
			lock (sync)
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
				{
					return key?.GetValue(Find(key, name));
				}
			}
		}

		static void Store(string name, object value, RegistryValueKind kind)
		{
			lock (sync)
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
				{
					key.SetValue(Find(key, name), value, kind);
				}
			}
		}

		/// <summary>
		/// Read a whole number, or the default when the setting is missing or not a number
		/// </summary>
		public static int ReadInt32(string name, int defaultValue = 0)
		{
			object value = Read(name);
			if (value is int number) return number;
			return value != null && int.TryParse(value.ToString(), out number) ? number : defaultValue;
		}

		/// <summary>
		/// Read a string, or an empty string when the setting is missing; cut to maxLength when one is given
		/// </summary>
		public static string ReadString(string name, int maxLength = int.MaxValue)
		{
			string value = Read(name)?.ToString() ?? "";
			return value.Length > maxLength ? value.Substring(0, maxLength) : value;
		}

		public static void WriteInt32(string name, int value)
		{
			Store(name, value, RegistryValueKind.DWord);
		}

		public static void WriteString(string name, string value)
		{
			Store(name, value ?? "", RegistryValueKind.String);
		}

		public static void Write(string name, int value)
		{
			WriteInt32(name, value);
		}
	}
}
