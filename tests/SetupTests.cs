/*
 * Drives the Setup form end to end against an in-memory store. The constructor points the default
 * data layer at a fresh MemoryStore and seeds it with Program.AddButtons. Each test then opens the
 * form, works its private controls through reflection, and checks both the form and what a
 * separate session reads back from the store. Dispose closes every open form, resets settings and
 * clears the default session cache so no state carries into the next test. Message-box prompts are
 * answered by a polling timer that must be armed before the click that shows them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BiziSuite_LE;
using BiziSuite_LE.DbObjects;
using BiziSuite_LE.Forms;
using BiziSuite_LE.Properties;
using DataStore;
using DevExpress.XtraEditors;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.XtraGrid;
using DevExpress.XtraVerticalGrid;
using Xunit;

namespace Tests {
	/// <summary>
	/// Setup as Program joins it: the default session over a store seeded as Program seeds it.
	/// </summary>
	public class SetupTests : IDisposable {
		/// <summary>
		/// xUnit builds a new instance for every test, so each test starts with its own empty
		/// store.
		/// </summary>
		readonly MemoryStore store = new MemoryStore(AutoCreateOption.DatabaseAndSchema);

		public SetupTests() {
			// Clearing the cache before swapping the data layer keeps objects loaded from an
			// earlier test's store out of this one, and AddButtons then seeds through that cleared
			// default session.
			Session.DefaultSession.Cache.Clear();
			XpoDefault.DataLayer = new SimpleDataLayer(store);
			Program.AddButtons(Session.DefaultSession);
		}

		public void Dispose() {
			// ToArray copies the list first, because disposing a form removes it from
			// Application.OpenForms while it is being enumerated.
			foreach(Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Dispose();
			// Undoes group captions that tests write into settings.
			Settings.Default.Reset();
			Session.DefaultSession.Cache.Clear();
			XpoDefault.DataLayer = null;
		}

		/// <summary>
		/// Reads a private instance field of Setup by name; a misspelt name makes GetField return
		/// null and the call throw, and a wrong T fails the cast.
		/// </summary>
		static T Get<T>(Setup setup, string field) {
			return (T)typeof(Setup).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(setup);
		}

		static Setup Open() {
			// Clearing the cache makes the new form load its records from the store rather than
			// reuse objects a test already holds.
			Session.DefaultSession.Cache.Clear();
			Setup setup = new Setup();
			setup.Show();
			// Pumps pending messages so loading and data binding finish before the test inspects
			// controls.
			Application.DoEvents();
			return setup;
		}

		static void Click(Setup setup, string button) {
			Get<SimpleButton>(setup, button).PerformClick();
			Application.DoEvents();
		}

		static BindingManagerBase Records(Setup setup) {
			// Position and Current come from the form's own BindingContext, so they match what its
			// bound controls show.
			return setup.BindingContext[Get<XPCollection>(setup, "xpCollection1")];
		}

		static Control Editor(Setup setup, string row) {
			// The control indexer looks a child up by name and returns null if none has it.
			return Get<VGridControl>(setup, "vGridControl1").Controls[row];
		}

		static DataGridView Commands(Setup setup) {
			// Single throws unless gridControl1 holds exactly one DataGridView.
			return Get<GridControl>(setup, "gridControl1").Controls.OfType<DataGridView>().Single();
		}

		/// <summary>
		/// The stored records of a class, through a session of their own.
		/// </summary>
		ArrayList Stored(Type type) {
			// A session of its own over the same store sees only what was committed, not objects
			// cached in the default session.
			Session session = new Session(new SimpleDataLayer(store));
			// No criteria, no sorting, no limit (0), and deleted records included, so the list
			// holds everything still physically stored.
			return new ArrayList(session.GetObjects(session.GetClassInfo(type), null, null, 0, true, false));
		}

		/// <summary>
		/// Answers the next message box from a timer that finds it open.
		/// </summary>
		static void Answer(DialogResult answer) {
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += (sender, e) => {
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == "MessageBoxForm");
				// Ticks repeat every 50 ms until the box is open; the WinForms timer ticks on the
				// UI thread, which the modal box keeps pumping.
				if(box == null) return;
				// Disposing stops the timer, so one call answers exactly one box.
				timer.Dispose();
				// Setting DialogResult closes the modal box with that answer.
				box.DialogResult = answer;
			};
			timer.Start();
		}

		[Fact]
		public void OpeningDrawsTheButtonsFromTheirRecordsAndTheCaptionsFromSettings() {
			ArrayList records = Stored(typeof(buttons));
			// After seeding, the first record belongs to Button1.
			buttons first = (buttons)records[0];
			first.Text = "Door";
			first.Color = Color.Red.ToArgb();
			first.FontName = "Arial";
			first.FontSize = 12;
			first.FontBold = true;
			first.Save();
			((buttons)records[1]).Visible = false;
			((buttons)records[1]).Save();
			Settings.Default.group2name = "Lights";

			Setup setup = Open();
			SimpleButton door = Get<SimpleButton>(setup, "Button1");
			Assert.Equal("Door", door.Text);
			Assert.Equal(Color.Red.ToArgb(), door.ForeColor.ToArgb());
			Assert.Equal(12f, door.Font.Size);
			Assert.True(door.Font.Bold);
			SimpleButton hidden = Get<SimpleButton>(setup, "Button2");
			// A hidden button shows X in red instead of its own text and color.
			Assert.Equal("X", hidden.Text);
			Assert.Equal(Color.Red.ToArgb(), hidden.ForeColor.ToArgb());
			// Untouched records keep their seeded caption and black text, and a group without a
			// stored name keeps its default caption.
			Assert.Equal("Button 30", Get<SimpleButton>(setup, "Button30").Text);
			Assert.Equal(Color.Black.ToArgb(), Get<SimpleButton>(setup, "Button30").ForeColor.ToArgb());
			Assert.Equal("Control Group 1 Label", Get<GroupControl>(setup, "groupControl1").Text);
			Assert.Equal("Lights", Get<GroupControl>(setup, "groupControl2").Text);
		}

		[Fact]
		public void ClickingAButtonSelectsItsRecordInThePropertyEditor() {
			Setup setup = Open();
			Click(setup, "Button7");
			// Positions are zero-based, so Button7 is record 6.
			Assert.Equal(6, Records(setup).Position);
			Assert.Equal("Button 7", Editor(setup, "rowText").Text);
		}

		[Fact]
		public void AnEditInThePropertyEditorShowsOnItsButtonAndIsSavedOnReturn() {
			Setup setup = Open();
			Click(setup, "Button5");
			Editor(setup, "rowText").Text = "Lamp";
			// Called directly to redraw the buttons from the records as they now stand.
			setup.ButtonRefresh();
			Assert.Equal("Lamp", Get<SimpleButton>(setup, "Button5").Text);
			((CheckBox)Editor(setup, "rowVisible")).Checked = false;
			setup.ButtonRefresh();
			Assert.Equal("X", Get<SimpleButton>(setup, "Button5").Text);
			Click(setup, "SaveAllButton");
			// Index 4 is Button5's record.
			buttons stored = (buttons)Stored(typeof(buttons))[4];
			Assert.Equal("Lamp", stored.Text);
			Assert.False(stored.Visible);
		}

		[Fact]
		public void AnAddedCommandIsSavedWithItsButtonAndShownUnderItOnly() {
			Setup setup = Open();
			Click(setup, "Button3");
			Click(setup, "AddCommandBtn");
			DataGridViewRow row = Commands(setup).CurrentRow;
			// Adding a command leaves the new row's ip cell in edit mode, which is why its value
			// goes through EditingControl.
			Assert.Equal("ip", Commands(setup).CurrentCell.OwningColumn.Name);
			Commands(setup).EditingControl.Text = "localhost";
			row.Cells["port"].Value = 4001;
			row.Cells["command"].Value = "POWER ON";
			Click(setup, "SaveAllButton");
			commands stored = (commands)Assert.Single(Stored(typeof(commands)).Cast<object>());
			Assert.Equal("Button 3", stored.button.Text);
			Assert.Equal(new object[] { "localhost", 4001, "POWER ON" }, new object[] { stored.ip, stored.port, stored.command });

			// Reopening reads the command back from the store, since Open clears the cache.
			setup = Open();
			Click(setup, "Button3");
			Assert.Equal("POWER ON", Assert.Single(Commands(setup).Rows.Cast<DataGridViewRow>()).Cells["command"].Value);
			// Button4 has no commands, so switching to it must empty the grid.
			Click(setup, "Button4");
			Assert.Empty(Commands(setup).Rows.Cast<DataGridViewRow>());
		}

		[Fact]
		public void DeletingACommandAsksFirstAndSaveAndReturnPurgesIt() {
			// A session apart from the default one writes the commands straight to the store
			// before the form opens.
			Session session = new Session(XpoDefault.DataLayer);
			buttons first = (buttons)session.FindObject(typeof(buttons), null);
			new commands(session) { ip = "localhost", port = 23, command = "ON", button = first }.Save();
			new commands(session) { ip = "localhost", port = 23, command = "OFF", button = first }.Save();
			Setup setup = Open();
			Click(setup, "Button1");
			Assert.Equal(2, Commands(setup).Rows.Count);
			// Armed before the click because the prompt blocks until answered.
			Answer(DialogResult.No);
			Click(setup, "DelCommandBtn");
			Assert.Equal(2, Commands(setup).Rows.Count);
			// The command selected in the grid goes, not the first one.
			Commands(setup).CurrentCell = Commands(setup).Rows[1].Cells[0];
			commands command = (commands)((buttons)Records(setup).Current).ButtonsCommands[1];
			Assert.Equal("OFF", command.command);
			Answer(DialogResult.Yes);
			Click(setup, "DelCommandBtn");
			// The command is only marked deleted until the save purges it.
			Assert.True(command.IsDeleted);
			Assert.Equal("ON", Assert.Single(Commands(setup).Rows.Cast<DataGridViewRow>()).Cells["command"].Value);
			Click(setup, "SaveAllButton");
			Assert.Equal("ON", ((commands)Assert.Single(Stored(typeof(commands)).Cast<object>())).command);
			// Saving also closes and disposes the form.
			Assert.True(setup.IsDisposed);
		}

		[Fact]
		public void ASavedLabelBecomesItsGroupsCaptionAndEmptiesTheBox() {
			Setup setup = Open();
			// textEdit2 is the label box for group 1.
			TextEdit box = Get<TextEdit>(setup, "textEdit2");
			box.Text = "Porch";
			Click(setup, "SaveLabelButton1");
			Assert.Equal("Porch", Get<GroupControl>(setup, "groupControl1").Text);
			Assert.Equal("Porch", Settings.Default.group1name);
			Assert.Equal("", box.Text);
			Assert.True(box.Controls[0].Visible);
			// Saving again with the box empty clears the caption.
			Click(setup, "SaveLabelButton1");
			Assert.Equal("", Get<GroupControl>(setup, "groupControl1").Text);
		}
	}
}
