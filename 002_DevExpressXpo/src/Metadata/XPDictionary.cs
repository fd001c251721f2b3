namespace DevExpress.Xpo.Metadata {
	using System;
	using System.Collections.Generic;
	/// <summary>
	/// The metadata of the persistent classes, one XPClassInfo per class, made on first request.
	/// </summary>
	public class XPDictionary {
		readonly Dictionary<Type, XPClassInfo> classes = new Dictionary<Type, XPClassInfo>();
		public XPClassInfo GetClassInfo(Type classType) {
			lock(classes) {
				XPClassInfo result;
				if(!classes.TryGetValue(classType, out result)) {
					result = new XPClassInfo(this, classType);
					classes.Add(classType, result);
				}
				return result;
			}
		}
		public XPClassInfo GetClassInfo(object theObject) {
			return GetClassInfo(theObject.GetType());
		}
		/// <summary>
		/// Every class asked for so far.
		/// </summary>
		public ICollection<XPClassInfo> Classes {
			get {
				lock(classes) {
					return new List<XPClassInfo>(classes.Values);
				}
			}
		}
	}
}
