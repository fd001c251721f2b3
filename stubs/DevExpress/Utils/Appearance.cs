// Stand-in for the outside appearance and look-and-feel types (DevExpress.Utils,
// DevExpress.LookAndFeel) that the setup form sets: the values are kept, and the controls are
// drawn as plain Windows Forms controls (skins are art, not rebuilt).
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.Utils {
	public enum DefaultBoolean { True, False, Default }
	public enum HorzAlignment { Default, Near, Center, Far }

	public class AppearanceOptions {
		public bool UseFont, UseForeColor, UseBackColor, UseBorderColor, UseTextOptions;
	}

	public class TextOptions {
		public HorzAlignment HAlignment;
	}

	public class AppearanceObject {
		public Font Font;
		public Color ForeColor, BackColor, BackColor2, BorderColor;
		public readonly AppearanceOptions Options = new AppearanceOptions();
		public readonly TextOptions TextOptions = new TextOptions();
	}
}

namespace DevExpress.LookAndFeel {
	/// <summary>
	/// A skin name and theme switches, kept as set.
	/// </summary>
	public class UserLookAndFeel {
		public string SkinName;
		public bool UseDefaultLookAndFeel = true;
		public bool UseWindowsXPTheme;
	}

	/// <summary>
	/// The application-wide look and feel, a component of the form's container.
	/// </summary>
	public class DefaultLookAndFeel : Component {
		public readonly UserLookAndFeel LookAndFeel = new UserLookAndFeel();
		public DefaultLookAndFeel(IContainer container) {
			container.Add(this);
		}
	}
}
