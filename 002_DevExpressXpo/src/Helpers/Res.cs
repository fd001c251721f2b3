/*
 * Looks up a message by name and fills its placeholders using the invariant culture; an unknown
 * name is returned as itself rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
namespace DevExpress.Xpo.Helpers {
	/// <summary>
	/// The library's messages by name, formatted with their arguments.
	/// </summary>
	public static class Res {
		static readonly Dictionary<string, string> strings = new Dictionary<string, string>() {
			{ "XPWeakReference_SavedObjectExpected", "The target of a weak reference must be a saved object." },
			{ "PersistentAliasExpander_NonPersistentCriteria", "The criteria '{0}' can't be evaluated by the data store: {1}" },
		};
		public static string GetString(string name, params object[] args) {
			string text;
			if(!strings.TryGetValue(name, out text))
				return name;
			// With no arguments the text is returned as stored, braces included.
			// ("PersistentAliasExpander_NonPersistentCriteria", "A", "B") gives The criteria 'A'
			// can't be evaluated by the data store: B.
			return args.Length == 0 ? text : String.Format(CultureInfo.InvariantCulture, text, args);
		}
	}
}
