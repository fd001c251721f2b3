/*
 * Keeps the three group captions as user-scoped .NET settings. Default is one shared instance
 * wrapped by Synchronized so that threads can use it. Each property reads or writes its value by
 * name and gives the default caption until another is stored.
 */
namespace BiziSuite_LE.Properties {
	using System.Configuration;
	/// <summary>
	/// The user's saved captions of the three button groups.
	/// </summary>
	public sealed class Settings : ApplicationSettingsBase {
		static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());
		public static Settings Default { get { return defaultInstance; } }
		[UserScopedSetting, DefaultSettingValue("Control Group 1 Label")]
		public string group1name {
			get { return (string)this["group1name"]; }
			set { this["group1name"] = value; }
		}
		[UserScopedSetting, DefaultSettingValue("Control Group 2 Label")]
		public string group2name {
			get { return (string)this["group2name"]; }
			set { this["group2name"] = value; }
		}
		[UserScopedSetting, DefaultSettingValue("Control Group 3 Label")]
		public string group3name {
			get { return (string)this["group3name"]; }
			set { this["group3name"] = value; }
		}
	}
}
