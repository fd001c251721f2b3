namespace BiziSuite_LE {
	using System;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using BiziSuite_LE.DbObjects;
	using BiziSuite_LE.Forms;
	using DataStore;
	using DevExpress.Xpo;
	using DevExpress.Xpo.DB;
	public static class Program {
		/// <summary>
		/// The file beside the program that keeps the records.
		/// </summary>
		public static readonly string StoreFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BiziSuite_LE.xml");
		[STAThread]
		static void Main() {
			XpoDefault.DataLayer = new SimpleDataLayer(new MemoryStore(AutoCreateOption.DatabaseAndSchema, StoreFile));
			AddButtons(Session.DefaultSession);
			Application.Run(new Setup());
		}
		/// <summary>
		/// When the store has no button records, saves the thirty that Setup shows: visible,
		/// "Button N", 8 points, black, with no font name.
		/// </summary>
		public static void AddButtons(Session session) {
			if(session.GetObjects(session.GetClassInfo(typeof(buttons)), null, null, 1, true, false).Count > 0) return;
			for(int number = 1; number <= 30; number++)
				new buttons(session) { Visible = true, Text = "Button " + number, FontSize = 8, Color = Color.Black.ToArgb() }.Save();
		}
	}
}
