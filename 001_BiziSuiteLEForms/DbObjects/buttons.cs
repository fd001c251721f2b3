/*
 * Persists one button's look through XPO. Each setter stores the new value and reports it with
 * OnChanged, passing null as the old value. ButtonsCommands gives the commands whose button
 * property points at this object.
 */
namespace BiziSuite_LE.DbObjects {
	using DevExpress.Xpo;
	/// <summary>
	/// One of the thirty configurable buttons: how it looks, and its network commands.
	/// </summary>
	public class buttons : XPObject {
		bool visible;
		string text;
		string fontName;
		float fontSize;
		bool fontBold;
		bool fontItalic;
		int color;
		public buttons() { }
		public buttons(Session session) : base(session) { }
		public bool Visible {
			get { return visible; }
			set { visible = value; OnChanged("Visible", null, value); }
		}
		public string Text {
			get { return text; }
			set { text = value; OnChanged("Text", null, value); }
		}
		public string FontName {
			get { return fontName; }
			set { fontName = value; OnChanged("FontName", null, value); }
		}
		public float FontSize {
			get { return fontSize; }
			set { fontSize = value; OnChanged("FontSize", null, value); }
		}
		public bool FontBold {
			get { return fontBold; }
			set { fontBold = value; OnChanged("FontBold", null, value); }
		}
		public bool FontItalic {
			get { return fontItalic; }
			set { fontItalic = value; OnChanged("FontItalic", null, value); }
		}
		/// <summary>
		/// The ARGB value that the colour editor stores.
		/// </summary>
		public int Color {
			get { return color; }
			set { color = value; OnChanged("Color", null, value); }
		}
		/// <summary>
		/// XPO pairs the two ends of an association by this name, so it must stay equal to the name
		/// on commands.button.
		/// </summary>
		[Association("buttons-commands")]
		public XPCollection ButtonsCommands { get { return GetCollection("ButtonsCommands"); } }
	}
}
