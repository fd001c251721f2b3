/*
 * Persists one network command through XPO, with the same setter pattern as buttons: a target ip
 * and port, the command text, two flags for a trailing CR and LF, and the owning button.
 */
namespace BiziSuite_LE.DbObjects {
	using DevExpress.Xpo;
	/// <summary>
	/// A network command of a button: text sent to ip:port, with CR and LF as chosen.
	/// </summary>
	public class commands : XPObject {
		string ipValue;
		int portValue;
		string commandValue;
		bool crValue;
		bool lfValue;
		buttons buttonValue;
		public commands() { }
		public commands(Session session) : base(session) { }
		public string ip {
			get { return ipValue; }
			set { ipValue = value; OnChanged("ip", null, value); }
		}
		public int port {
			get { return portValue; }
			set { portValue = value; OnChanged("port", null, value); }
		}
		public string command {
			get { return commandValue; }
			set { commandValue = value; OnChanged("command", null, value); }
		}
		public bool cr {
			get { return crValue; }
			set { crValue = value; OnChanged("cr", null, value); }
		}
		public bool lf {
			get { return lfValue; }
			set { lfValue = value; OnChanged("lf", null, value); }
		}
		/// <summary>
		/// This is the single-valued end of buttons-commands: each command has at most one button,
		/// and that button's ButtonsCommands lists it.
		/// </summary>
		[Association("buttons-commands")]
		public buttons button {
			get { return buttonValue; }
			set { buttonValue = value; OnChanged("button", null, value); }
		}
	}
}
