/*
 * Edits how 30 buttons look and what commands each one carries, using records of type buttons held
 * in xpCollection1. The vertical grid edits the current record's visibility, text, font and color.
 * The command grid binds to the ButtonsCommands member of the same collection, so it lists the
 * commands of whichever record is current. ButtonRefresh repaints all 30 buttons from the records
 * and runs on load, on button clicks, on focus changes in the vertical grid, on Add and on Save.
 * Group captions are kept in application settings, and Save and Return commits pending command
 * edits, purges deleted objects and closes.
 */
namespace BiziSuite_LE.Forms
{
    using BiziSuite_LE.DbObjects;
    using BiziSuite_LE.Properties;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraVerticalGrid;
    using DevExpress.XtraVerticalGrid.Events;
    using DevExpress.XtraVerticalGrid.Rows;
    using DevExpress.Xpo;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class Setup : XtraForm
    {
        private SimpleButton AddCommandBtn;
        private SimpleButton Button1;
        private SimpleButton Button10;
        private SimpleButton Button11;
        private SimpleButton Button12;
        private SimpleButton Button13;
        private SimpleButton Button14;
        private SimpleButton Button15;
        private SimpleButton Button16;
        private SimpleButton Button17;
        private SimpleButton Button18;
        private SimpleButton Button19;
        private SimpleButton Button2;
        private SimpleButton Button20;
        private SimpleButton Button21;
        private SimpleButton Button22;
        private SimpleButton Button23;
        private SimpleButton Button24;
        private SimpleButton Button25;
        private SimpleButton Button26;
        private SimpleButton Button27;
        private SimpleButton Button28;
        private SimpleButton Button29;
        private SimpleButton Button3;
        private SimpleButton Button30;
        private SimpleButton Button4;
        private SimpleButton Button5;
        private SimpleButton Button6;
        private SimpleButton Button7;
        private SimpleButton Button8;
        private SimpleButton Button9;
        private GridColumn colcommand;
        private GridColumn colcr;
        private GridColumn colip;
        private GridColumn collf;
        private GridColumn colport;
        private IContainer components;
        private DefaultLookAndFeel defaultLookAndFeel1;
        private SimpleButton DelCommandBtn;
        private GridControl gridControl1;
        private GridView gridView1;
        private GroupControl groupControl1;
        private GroupControl groupControl2;
        private GroupControl groupControl3;
        private GroupControl groupControl4;
        private RepositoryItemColorEdit repositoryItemColorEdit1;
        private RepositoryItemComboBox repositoryItemComboBox1;
        private RepositoryItemFontEdit repositoryItemFontEdit1;
        private EditorRow rowColor;
        private EditorRow rowFontBold;
        private EditorRow rowFontItalic;
        private EditorRow rowFontName;
        private EditorRow rowFontSize;
        private EditorRow rowText;
        private EditorRow rowVisible;
        private SimpleButton SaveAllButton;
        private SimpleButton SaveLabelButton1;
        private SimpleButton SaveLabelButton2;
        private SimpleButton SaveLabelButton3;
        private TextEdit textEdit2;
        private TextEdit textEdit3;
        private TextEdit textEdit4;
        private VGridControl vGridControl1;
        /// <summary>
        /// Shared data source for the vertical grid, the command grid and ButtonRefresh, so moving
        /// its binding position changes what all three show.
        /// </summary>
        private XPCollection xpCollection1;

        public Setup()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Repaints first, then adds a command row under the current button record and opens its
        /// editor at once.
        /// </summary>
        private void AddCommandBtn_Click(object sender, EventArgs e)
        {
            this.ButtonRefresh();
            this.gridView1.AddNewRow();
            this.gridView1.ShowEditor();
        }

        /// <summary>
        /// Record i in collection order paints button i+1, so record order alone decides which
        /// record drives which button. Walking the list moves the shared position, which is put
        /// back at the end.
        /// </summary>
        public void ButtonRefresh()
        {
            BindingManagerBase manager = this.BindingContext[this.xpCollection1];
            int position = manager.Position;
            SimpleButton[] allButtons = new SimpleButton[] {
                this.Button1, this.Button2, this.Button3, this.Button4, this.Button5, this.Button6,
                this.Button7, this.Button8, this.Button9, this.Button10, this.Button11, this.Button12,
                this.Button13, this.Button14, this.Button15, this.Button16, this.Button17, this.Button18,
                this.Button19, this.Button20, this.Button21, this.Button22, this.Button23, this.Button24,
                this.Button25, this.Button26, this.Button27, this.Button28, this.Button29, this.Button30
            };
            for (int i = 0; i < allButtons.Length; i++)
            {
                // Setting Position also moves the vertical grid and the command grid, which is why
                // the starting position is saved and restored.
                manager.Position = i;
                buttons current = (buttons) manager.Current;
                // Kept so the font this pass replaces can be released below.
                Font previous = allButtons[i].Font;
                if (current.Visible)
                {
                    allButtons[i].Text = current.Text;
                    // The color editor stores colors as integers, so the stored value is rebuilt
                    // as an ARGB color.
                    allButtons[i].ForeColor = Color.FromArgb(current.Color);
                    // With no font name stored, the button keeps whatever font it already had.
                    if (current.FontName != null)
                    {
                        // Bold and Italic both set combine into one style by OR-ing the two flags.
                        if (current.FontBold && current.FontItalic)
                        {
                            allButtons[i].Font = new Font(current.FontName, current.FontSize, FontStyle.Bold | FontStyle.Italic);
                        }
                        else if (current.FontBold)
                        {
                            allButtons[i].Font = new Font(current.FontName, current.FontSize, FontStyle.Bold);
                        }
                        else if (current.FontItalic)
                        {
                            allButtons[i].Font = new Font(current.FontName, current.FontSize, FontStyle.Italic);
                        }
                        else
                        {
                            allButtons[i].Font = new Font(current.FontName, current.FontSize, FontStyle.Regular);
                        }
                    }
                }
                else
                {
                    // A hidden record shows as a red X in 24-point bold Arial rather than taking
                    // the button off the form.
                    allButtons[i].Text = "X";
                    allButtons[i].ForeColor = Color.Red;
                    allButtons[i].Font = new Font("Arial", 24f, FontStyle.Bold);
                }
                // A font made by an earlier refresh is disposed once replaced; the one the button
                // takes from its group stays.
                if (previous != allButtons[i].Font && previous != allButtons[i].Parent.Font)
                {
                    previous.Dispose();
                }
            }
            // Restores the record the user was on before the walk.
            manager.Position = position;
        }

        /// <summary>
        /// Tag holds the button's one-based number as a string, so Button28 with Tag "28" moves to
        /// position 27. The vertical grid and the command grid then show that button's record.
        /// </summary>
        private void Buttons_Click(object sender, EventArgs e)
        {
            this.ButtonRefresh();
            // A Tag that is missing or not a number makes this line throw.
            int number = int.Parse(((SimpleButton) sender).Tag.ToString());
            BindingManagerBase manager = this.BindingContext[this.xpCollection1];
            manager.Position = number - 1;
        }

        private void DelCommandBtn_Click(object sender, EventArgs e)
        {
            // Nothing is deleted unless the user answers Yes.
            if (MessageBox.Show("Are you sure?", "Delete Command", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                // The command grid is bound through DataMember "ButtonsCommands", so that member's
                // manager holds the command row selected under the current button.
                BindingManagerBase commandManager = this.BindingContext[this.xpCollection1, "ButtonsCommands"];
                commands currentCommand = (commands) commandManager.Current;
                // Deletes the selected command object. The session's deleted objects are purged
                // later, in SaveAllButton_Click.
                currentCommand.Delete();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Buttons 1 to 9, 10 to 18 and 19 to 27 sit in 3 by 3 grids inside the three group
        /// controls. Buttons 28 to 30 sit on the form itself. Every numbered button has its Tag set
        /// to its number and its Click routed to Buttons_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Setup));
            this.Button30 = new SimpleButton();
            this.Button29 = new SimpleButton();
            this.Button28 = new SimpleButton();
            this.groupControl3 = new GroupControl();
            this.Button19 = new SimpleButton();
            this.Button20 = new SimpleButton();
            this.Button21 = new SimpleButton();
            this.Button22 = new SimpleButton();
            this.Button27 = new SimpleButton();
            this.Button23 = new SimpleButton();
            this.Button26 = new SimpleButton();
            this.Button24 = new SimpleButton();
            this.Button25 = new SimpleButton();
            this.groupControl2 = new GroupControl();
            this.Button10 = new SimpleButton();
            this.Button11 = new SimpleButton();
            this.Button12 = new SimpleButton();
            this.Button13 = new SimpleButton();
            this.Button14 = new SimpleButton();
            this.Button15 = new SimpleButton();
            this.Button16 = new SimpleButton();
            this.Button17 = new SimpleButton();
            this.Button18 = new SimpleButton();
            this.groupControl1 = new GroupControl();
            this.Button1 = new SimpleButton();
            this.Button2 = new SimpleButton();
            this.Button3 = new SimpleButton();
            this.Button4 = new SimpleButton();
            this.Button5 = new SimpleButton();
            this.Button6 = new SimpleButton();
            this.Button7 = new SimpleButton();
            this.Button8 = new SimpleButton();
            this.Button9 = new SimpleButton();
            this.xpCollection1 = new XPCollection();
            this.groupControl4 = new GroupControl();
            this.vGridControl1 = new VGridControl();
            this.repositoryItemFontEdit1 = new RepositoryItemFontEdit();
            this.repositoryItemComboBox1 = new RepositoryItemComboBox();
            this.repositoryItemColorEdit1 = new RepositoryItemColorEdit();
            this.rowVisible = new EditorRow();
            this.rowText = new EditorRow();
            this.rowFontName = new EditorRow();
            this.rowFontSize = new EditorRow();
            this.rowFontBold = new EditorRow();
            this.rowFontItalic = new EditorRow();
            this.rowColor = new EditorRow();
            this.gridControl1 = new GridControl();
            this.gridView1 = new GridView();
            this.colip = new GridColumn();
            this.colport = new GridColumn();
            this.colcommand = new GridColumn();
            this.colcr = new GridColumn();
            this.collf = new GridColumn();
            this.textEdit2 = new TextEdit();
            this.textEdit3 = new TextEdit();
            this.textEdit4 = new TextEdit();
            this.SaveLabelButton1 = new SimpleButton();
            this.SaveLabelButton2 = new SimpleButton();
            this.SaveLabelButton3 = new SimpleButton();
            this.SaveAllButton = new SimpleButton();
            this.AddCommandBtn = new SimpleButton();
            this.DelCommandBtn = new SimpleButton();
            this.defaultLookAndFeel1 = new DefaultLookAndFeel(this.components);
            this.groupControl3.BeginInit();
            this.groupControl3.SuspendLayout();
            this.groupControl2.BeginInit();
            this.groupControl2.SuspendLayout();
            this.groupControl1.BeginInit();
            this.groupControl1.SuspendLayout();
            this.xpCollection1.BeginInit();
            this.groupControl4.BeginInit();
            this.groupControl4.SuspendLayout();
            this.vGridControl1.BeginInit();
            this.repositoryItemFontEdit1.BeginInit();
            this.repositoryItemComboBox1.BeginInit();
            this.repositoryItemColorEdit1.BeginInit();
            this.gridControl1.BeginInit();
            this.gridView1.BeginInit();
            this.textEdit2.Properties.BeginInit();
            this.textEdit3.Properties.BeginInit();
            this.textEdit4.Properties.BeginInit();
            base.SuspendLayout();
            this.Button30.Location = new Point(0x204, 0x10d);
            this.Button30.Name = "Button30";
            this.Button30.Size = new Size(60, 60);
            this.Button30.TabIndex = 40;
            this.Button30.Tag = "30";
            this.Button30.Text = "Button 30";
            this.Button30.Click += new EventHandler(this.Buttons_Click);
            this.Button29.Location = new Point(0x12c, 0x10d);
            this.Button29.Name = "Button29";
            this.Button29.Size = new Size(60, 60);
            this.Button29.TabIndex = 0x27;
            this.Button29.Tag = "29";
            this.Button29.Text = "Button 29";
            this.Button29.Click += new EventHandler(this.Buttons_Click);
            this.Button28.Location = new Point(0x53, 0x10d);
            this.Button28.Name = "Button28";
            this.Button28.Size = new Size(60, 60);
            this.Button28.TabIndex = 0x26;
            this.Button28.Tag = "28";
            this.Button28.Text = "Button 28";
            this.Button28.Click += new EventHandler(this.Buttons_Click);
            this.groupControl3.AppearanceCaption.BorderColor = Color.Black;
            this.groupControl3.AppearanceCaption.Font = new Font("Tahoma", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.groupControl3.AppearanceCaption.ForeColor = Color.Black;
            this.groupControl3.AppearanceCaption.Options.UseBorderColor = true;
            this.groupControl3.AppearanceCaption.Options.UseFont = true;
            this.groupControl3.AppearanceCaption.Options.UseForeColor = true;
            this.groupControl3.BorderStyle = BorderStyles.Simple;
            this.groupControl3.Controls.Add(this.Button19);
            this.groupControl3.Controls.Add(this.Button20);
            this.groupControl3.Controls.Add(this.Button21);
            this.groupControl3.Controls.Add(this.Button22);
            this.groupControl3.Controls.Add(this.Button27);
            this.groupControl3.Controls.Add(this.Button23);
            this.groupControl3.Controls.Add(this.Button26);
            this.groupControl3.Controls.Add(this.Button24);
            this.groupControl3.Controls.Add(this.Button25);
            this.groupControl3.Location = new Point(0x1bd, 0x2b);
            this.groupControl3.LookAndFeel.SkinName = "The Asphalt World";
            this.groupControl3.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl3.LookAndFeel.UseWindowsXPTheme = true;
            this.groupControl3.Name = "groupControl3";
            this.groupControl3.Size = new Size(200, 220);
            this.groupControl3.TabIndex = 0x25;
            this.groupControl3.Text = "Control Group 3 Label";
            this.Button19.Location = new Point(5, 0x17);
            this.Button19.Name = "Button19";
            this.Button19.Size = new Size(60, 60);
            this.Button19.TabIndex = 0x13;
            this.Button19.Tag = "19";
            this.Button19.Text = "Button 19";
            this.Button19.Click += new EventHandler(this.Buttons_Click);
            this.Button20.Location = new Point(0x47, 0x17);
            this.Button20.Name = "Button20";
            this.Button20.Size = new Size(60, 60);
            this.Button20.TabIndex = 20;
            this.Button20.Tag = "20";
            this.Button20.Text = "Button 20";
            this.Button20.Click += new EventHandler(this.Buttons_Click);
            this.Button21.Location = new Point(0x87, 0x17);
            this.Button21.Name = "Button21";
            this.Button21.Size = new Size(60, 60);
            this.Button21.TabIndex = 0x15;
            this.Button21.Tag = "21";
            this.Button21.Text = "Button 21";
            this.Button21.Click += new EventHandler(this.Buttons_Click);
            this.Button22.Location = new Point(5, 0x59);
            this.Button22.Name = "Button22";
            this.Button22.Size = new Size(60, 60);
            this.Button22.TabIndex = 0x16;
            this.Button22.Tag = "22";
            this.Button22.Text = "Button 22";
            this.Button22.Click += new EventHandler(this.Buttons_Click);
            this.Button27.Location = new Point(0x87, 0x9b);
            this.Button27.Name = "Button27";
            this.Button27.Size = new Size(60, 60);
            this.Button27.TabIndex = 0x1b;
            this.Button27.Tag = "27";
            this.Button27.Text = "Button 27";
            this.Button27.Click += new EventHandler(this.Buttons_Click);
            this.Button23.Location = new Point(0x47, 0x59);
            this.Button23.Name = "Button23";
            this.Button23.Size = new Size(60, 60);
            this.Button23.TabIndex = 0x17;
            this.Button23.Tag = "23";
            this.Button23.Text = "Button 23";
            this.Button23.Click += new EventHandler(this.Buttons_Click);
            this.Button26.Location = new Point(0x47, 0x9b);
            this.Button26.Name = "Button26";
            this.Button26.Size = new Size(60, 60);
            this.Button26.TabIndex = 0x1a;
            this.Button26.Tag = "26";
            this.Button26.Text = "Button 26";
            this.Button26.Click += new EventHandler(this.Buttons_Click);
            this.Button24.Location = new Point(0x87, 0x59);
            this.Button24.Name = "Button24";
            this.Button24.Size = new Size(60, 60);
            this.Button24.TabIndex = 0x18;
            this.Button24.Tag = "24";
            this.Button24.Text = "Button 24";
            this.Button24.Click += new EventHandler(this.Buttons_Click);
            this.Button25.Location = new Point(5, 0x9b);
            this.Button25.Name = "Button25";
            this.Button25.Size = new Size(60, 60);
            this.Button25.TabIndex = 0x19;
            this.Button25.Tag = "25";
            this.Button25.Text = "Button 25";
            this.Button25.Click += new EventHandler(this.Buttons_Click);
            this.groupControl2.Appearance.ForeColor = SystemColors.ControlText;
            this.groupControl2.Appearance.Options.UseForeColor = true;
            this.groupControl2.AppearanceCaption.BackColor2 = Color.White;
            this.groupControl2.AppearanceCaption.BorderColor = Color.Black;
            this.groupControl2.AppearanceCaption.Font = new Font("Tahoma", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.groupControl2.AppearanceCaption.ForeColor = Color.Black;
            this.groupControl2.AppearanceCaption.Options.UseBorderColor = true;
            this.groupControl2.AppearanceCaption.Options.UseFont = true;
            this.groupControl2.AppearanceCaption.Options.UseForeColor = true;
            this.groupControl2.BorderStyle = BorderStyles.Simple;
            this.groupControl2.Controls.Add(this.Button10);
            this.groupControl2.Controls.Add(this.Button11);
            this.groupControl2.Controls.Add(this.Button12);
            this.groupControl2.Controls.Add(this.Button13);
            this.groupControl2.Controls.Add(this.Button14);
            this.groupControl2.Controls.Add(this.Button15);
            this.groupControl2.Controls.Add(this.Button16);
            this.groupControl2.Controls.Add(this.Button17);
            this.groupControl2.Controls.Add(this.Button18);
            this.groupControl2.Location = new Point(0xe5, 0x2b);
            this.groupControl2.LookAndFeel.SkinName = "The Asphalt World";
            this.groupControl2.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl2.LookAndFeel.UseWindowsXPTheme = true;
            this.groupControl2.Name = "groupControl2";
            this.groupControl2.Size = new Size(200, 220);
            this.groupControl2.TabIndex = 0x24;
            this.groupControl2.Text = "Control Group 2 Label";
            this.Button10.Location = new Point(5, 0x17);
            this.Button10.Name = "Button10";
            this.Button10.Size = new Size(60, 60);
            this.Button10.TabIndex = 10;
            this.Button10.Tag = "10";
            this.Button10.Text = "Button 10";
            this.Button10.Click += new EventHandler(this.Buttons_Click);
            this.Button11.Location = new Point(0x47, 0x17);
            this.Button11.Name = "Button11";
            this.Button11.Size = new Size(60, 60);
            this.Button11.TabIndex = 11;
            this.Button11.Tag = "11";
            this.Button11.Text = "Button 11";
            this.Button11.Click += new EventHandler(this.Buttons_Click);
            this.Button12.Location = new Point(0x87, 0x17);
            this.Button12.Name = "Button12";
            this.Button12.Size = new Size(60, 60);
            this.Button12.TabIndex = 12;
            this.Button12.Tag = "12";
            this.Button12.Text = "Button 12";
            this.Button12.Click += new EventHandler(this.Buttons_Click);
            this.Button13.Location = new Point(5, 0x59);
            this.Button13.Name = "Button13";
            this.Button13.Size = new Size(60, 60);
            this.Button13.TabIndex = 13;
            this.Button13.Tag = "13";
            this.Button13.Text = "Button 13";
            this.Button13.Click += new EventHandler(this.Buttons_Click);
            this.Button14.Location = new Point(0x47, 0x59);
            this.Button14.Name = "Button14";
            this.Button14.Size = new Size(60, 60);
            this.Button14.TabIndex = 14;
            this.Button14.Tag = "14";
            this.Button14.Text = "Button 14";
            this.Button14.Click += new EventHandler(this.Buttons_Click);
            this.Button15.Location = new Point(0x87, 0x59);
            this.Button15.Name = "Button15";
            this.Button15.Size = new Size(60, 60);
            this.Button15.TabIndex = 15;
            this.Button15.Tag = "15";
            this.Button15.Text = "Button 15";
            this.Button15.Click += new EventHandler(this.Buttons_Click);
            this.Button16.Location = new Point(5, 0x9b);
            this.Button16.Name = "Button16";
            this.Button16.Size = new Size(60, 60);
            this.Button16.TabIndex = 0x10;
            this.Button16.Tag = "16";
            this.Button16.Text = "Button 16";
            this.Button16.Click += new EventHandler(this.Buttons_Click);
            this.Button17.Location = new Point(0x47, 0x9b);
            this.Button17.Name = "Button17";
            this.Button17.Size = new Size(60, 60);
            this.Button17.TabIndex = 0x11;
            this.Button17.Tag = "17";
            this.Button17.Text = "Button 17";
            this.Button17.Click += new EventHandler(this.Buttons_Click);
            this.Button18.Location = new Point(0x87, 0x9b);
            this.Button18.Name = "Button18";
            this.Button18.Size = new Size(60, 60);
            this.Button18.TabIndex = 0x12;
            this.Button18.Tag = "18";
            this.Button18.Text = "Button 18";
            this.Button18.Click += new EventHandler(this.Buttons_Click);
            this.groupControl1.Appearance.ForeColor = SystemColors.ControlText;
            this.groupControl1.Appearance.Options.UseForeColor = true;
            this.groupControl1.AppearanceCaption.BackColor = Color.White;
            this.groupControl1.AppearanceCaption.BorderColor = Color.White;
            this.groupControl1.AppearanceCaption.Font = new Font("Tahoma", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.groupControl1.AppearanceCaption.ForeColor = SystemColors.ControlText;
            this.groupControl1.AppearanceCaption.Options.UseBackColor = true;
            this.groupControl1.AppearanceCaption.Options.UseBorderColor = true;
            this.groupControl1.AppearanceCaption.Options.UseFont = true;
            this.groupControl1.AppearanceCaption.Options.UseForeColor = true;
            this.groupControl1.BorderStyle = BorderStyles.Simple;
            this.groupControl1.Controls.Add(this.Button1);
            this.groupControl1.Controls.Add(this.Button2);
            this.groupControl1.Controls.Add(this.Button3);
            this.groupControl1.Controls.Add(this.Button4);
            this.groupControl1.Controls.Add(this.Button5);
            this.groupControl1.Controls.Add(this.Button6);
            this.groupControl1.Controls.Add(this.Button7);
            this.groupControl1.Controls.Add(this.Button8);
            this.groupControl1.Controls.Add(this.Button9);
            this.groupControl1.Location = new Point(12, 0x2b);
            this.groupControl1.LookAndFeel.SkinName = "The Asphalt World";
            this.groupControl1.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl1.LookAndFeel.UseWindowsXPTheme = true;
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new Size(200, 220);
            this.groupControl1.TabIndex = 0x23;
            this.groupControl1.Text = "Control Group 1 Label";
            this.Button1.Location = new Point(5, 0x17);
            this.Button1.LookAndFeel.SkinName = "The Asphalt World";
            this.Button1.Name = "Button1";
            this.Button1.Size = new Size(60, 60);
            this.Button1.TabIndex = 1;
            this.Button1.Tag = "1";
            this.Button1.Text = "Button 1";
            this.Button1.Click += new EventHandler(this.Buttons_Click);
            this.Button2.Location = new Point(0x47, 0x17);
            this.Button2.Name = "Button2";
            this.Button2.Size = new Size(60, 60);
            this.Button2.TabIndex = 2;
            this.Button2.Tag = "2";
            this.Button2.Text = "Button 2";
            this.Button2.Click += new EventHandler(this.Buttons_Click);
            this.Button3.Location = new Point(0x87, 0x17);
            this.Button3.Name = "Button3";
            this.Button3.Size = new Size(60, 60);
            this.Button3.TabIndex = 3;
            this.Button3.Tag = "3";
            this.Button3.Text = "Button 3";
            this.Button3.Click += new EventHandler(this.Buttons_Click);
            this.Button4.Location = new Point(5, 0x59);
            this.Button4.Name = "Button4";
            this.Button4.Size = new Size(60, 60);
            this.Button4.TabIndex = 4;
            this.Button4.Tag = "4";
            this.Button4.Text = "Button 4";
            this.Button4.Click += new EventHandler(this.Buttons_Click);
            this.Button5.Location = new Point(0x47, 0x59);
            this.Button5.Name = "Button5";
            this.Button5.Size = new Size(60, 60);
            this.Button5.TabIndex = 5;
            this.Button5.Tag = "5";
            this.Button5.Text = "Button 5";
            this.Button5.Click += new EventHandler(this.Buttons_Click);
            this.Button6.Location = new Point(0x87, 0x59);
            this.Button6.Name = "Button6";
            this.Button6.Size = new Size(60, 60);
            this.Button6.TabIndex = 6;
            this.Button6.Tag = "6";
            this.Button6.Text = "Button 6";
            this.Button6.Click += new EventHandler(this.Buttons_Click);
            this.Button7.Location = new Point(5, 0x9b);
            this.Button7.Name = "Button7";
            this.Button7.Size = new Size(60, 60);
            this.Button7.TabIndex = 7;
            this.Button7.Tag = "7";
            this.Button7.Text = "Button 7";
            this.Button7.Click += new EventHandler(this.Buttons_Click);
            this.Button8.Location = new Point(0x47, 0x9b);
            this.Button8.Name = "Button8";
            this.Button8.Size = new Size(60, 60);
            this.Button8.TabIndex = 8;
            this.Button8.Tag = "8";
            this.Button8.Text = "Button 8";
            this.Button8.Click += new EventHandler(this.Buttons_Click);
            this.Button9.Location = new Point(0x87, 0x9b);
            this.Button9.Name = "Button9";
            this.Button9.Size = new Size(60, 60);
            this.Button9.TabIndex = 9;
            this.Button9.Tag = "9";
            this.Button9.Text = "Button 9";
            this.Button9.Click += new EventHandler(this.Buttons_Click);
            this.xpCollection1.DeleteObjectOnRemove = true;
            this.xpCollection1.ObjectType = typeof(buttons);
            this.groupControl4.AppearanceCaption.Font = new Font("Tahoma", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.groupControl4.AppearanceCaption.Options.UseFont = true;
            this.groupControl4.Controls.Add(this.vGridControl1);
            this.groupControl4.Location = new Point(0x2a0, 0x4e);
            this.groupControl4.Name = "groupControl4";
            this.groupControl4.Size = new Size(0xe7, 180);
            this.groupControl4.TabIndex = 0x29;
            this.groupControl4.Text = "Button Appearance";
            this.vGridControl1.Appearance.RowHeaderPanel.Font = new Font("Tahoma", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.vGridControl1.Appearance.RowHeaderPanel.Options.UseFont = true;
            this.vGridControl1.CustomizationFormBounds = new Rectangle(0x29b, 0x1a6, 0xd0, 0xfc);
            this.vGridControl1.DataSource = this.xpCollection1;
            this.vGridControl1.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.vGridControl1.LayoutStyle = LayoutViewStyle.SingleRecordView;
            this.vGridControl1.Location = new Point(5, 0x19);
            this.vGridControl1.Name = "vGridControl1";
            this.vGridControl1.RecordWidth = 0x7e;
            this.vGridControl1.RepositoryItems.AddRange(new RepositoryItem[] { this.repositoryItemFontEdit1, this.repositoryItemComboBox1, this.repositoryItemColorEdit1 });
            this.vGridControl1.RowHeaderWidth = 0x4a;
            this.vGridControl1.Rows.AddRange(new BaseRow[] { this.rowVisible, this.rowText, this.rowFontName, this.rowFontSize, this.rowFontBold, this.rowFontItalic, this.rowColor });
            this.vGridControl1.ScrollVisibility = ScrollVisibility.Never;
            this.vGridControl1.Size = new Size(0xdd, 150);
            this.vGridControl1.TabIndex = 0;
            this.vGridControl1.FocusedRowChanged += new FocusedRowChangedEventHandler(this.vGridControl1_FocusedRowChanged);
            this.repositoryItemFontEdit1.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.repositoryItemFontEdit1.AutoHeight = false;
            this.repositoryItemFontEdit1.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            this.repositoryItemFontEdit1.Name = "repositoryItemFontEdit1";
            this.repositoryItemComboBox1.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            this.repositoryItemComboBox1.ImmediatePopup = true;
            this.repositoryItemComboBox1.Items.AddRange(new object[] { "8", "10", "12", "14", "16", "18", "20", "24", "28", "32", "36", "40" });
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            this.repositoryItemColorEdit1.AutoHeight = false;
            this.repositoryItemColorEdit1.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            this.repositoryItemColorEdit1.Name = "repositoryItemColorEdit1";
            this.repositoryItemColorEdit1.ShowCustomColors = false;
            this.repositoryItemColorEdit1.StoreColorAsInteger = true;
            this.rowVisible.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.rowVisible.Appearance.Options.UseFont = true;
            this.rowVisible.Name = "rowVisible";
            this.rowVisible.Properties.Caption = "Visible";
            this.rowVisible.Properties.FieldName = "Visible";
            this.rowText.Name = "rowText";
            this.rowText.Properties.Caption = "Text";
            this.rowText.Properties.FieldName = "Text";
            this.rowFontName.Name = "rowFontName";
            this.rowFontName.Properties.Caption = "Font";
            this.rowFontName.Properties.FieldName = "FontName";
            this.rowFontName.Properties.RowEdit = this.repositoryItemFontEdit1;
            this.rowFontSize.Appearance.Options.UseTextOptions = true;
            this.rowFontSize.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.rowFontSize.Name = "rowFontSize";
            this.rowFontSize.Properties.Caption = "Size";
            this.rowFontSize.Properties.FieldName = "FontSize";
            this.rowFontSize.Properties.RowEdit = this.repositoryItemComboBox1;
            this.rowFontBold.Name = "rowFontBold";
            this.rowFontBold.Properties.Caption = "Bold";
            this.rowFontBold.Properties.FieldName = "FontBold";
            this.rowFontItalic.Name = "rowFontItalic";
            this.rowFontItalic.Properties.Caption = "Italic";
            this.rowFontItalic.Properties.FieldName = "FontItalic";
            this.rowColor.Name = "rowColor";
            this.rowColor.Properties.Caption = "Color";
            this.rowColor.Properties.FieldName = "Color";
            this.rowColor.Properties.RowEdit = this.repositoryItemColorEdit1;
            this.gridControl1.DataMember = "ButtonsCommands";
            this.gridControl1.DataSource = this.xpCollection1;
            this.gridControl1.EmbeddedNavigator.Name = "";
            this.gridControl1.Location = new Point(0x11, 0x154);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new Size(0x26f, 0xb3);
            this.gridControl1.TabIndex = 0x2a;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridView1 });
            this.gridView1.Columns.AddRange(new GridColumn[] { this.colip, this.colport, this.colcommand, this.colcr, this.collf });
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsCustomization.AllowFilter = false;
            this.gridView1.OptionsView.EnableAppearanceEvenRow = true;
            this.gridView1.OptionsView.EnableAppearanceOddRow = true;
            this.gridView1.OptionsView.ShowDetailButtons = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.colip.Caption = "IP Address";
            this.colip.FieldName = "ip";
            this.colip.Name = "colip";
            this.colip.Visible = true;
            this.colip.VisibleIndex = 0;
            this.colip.Width = 0x89;
            this.colport.Caption = "Port";
            this.colport.FieldName = "port";
            this.colport.Name = "colport";
            this.colport.Visible = true;
            this.colport.VisibleIndex = 1;
            this.colport.Width = 0x2d;
            this.colcommand.Caption = "Command";
            this.colcommand.FieldName = "command";
            this.colcommand.Name = "colcommand";
            this.colcommand.Visible = true;
            this.colcommand.VisibleIndex = 2;
            this.colcommand.Width = 0x126;
            this.colcr.Caption = "CR";
            this.colcr.FieldName = "cr";
            this.colcr.Name = "colcr";
            this.colcr.Visible = true;
            this.colcr.VisibleIndex = 3;
            this.colcr.Width = 0x24;
            this.collf.Caption = "LF";
            this.collf.FieldName = "lf";
            this.collf.Name = "collf";
            this.collf.Visible = true;
            this.collf.VisibleIndex = 4;
            this.collf.Width = 0x20;
            this.textEdit2.Location = new Point(12, 0x11);
            this.textEdit2.Name = "textEdit2";
            this.textEdit2.Properties.NullText = "Enter new group 1 label.";
            this.textEdit2.Size = new Size(0x83, 20);
            this.textEdit2.TabIndex = 0x2b;
            this.textEdit3.Location = new Point(0xe5, 0x11);
            this.textEdit3.Name = "textEdit3";
            this.textEdit3.Properties.NullText = "Enter new group 2 label.";
            this.textEdit3.Size = new Size(0x83, 20);
            this.textEdit3.TabIndex = 0x2c;
            this.textEdit4.Location = new Point(0x1bd, 0x11);
            this.textEdit4.Name = "textEdit4";
            this.textEdit4.Properties.NullText = "Enter new group 3 label.";
            this.textEdit4.Size = new Size(0x83, 20);
            this.textEdit4.TabIndex = 0x2d;
            this.SaveLabelButton1.Location = new Point(0x93, 14);
            this.SaveLabelButton1.Name = "SaveLabelButton1";
            this.SaveLabelButton1.Size = new Size(60, 0x17);
            this.SaveLabelButton1.TabIndex = 0x2e;
            this.SaveLabelButton1.Text = "Save";
            this.SaveLabelButton1.Click += new EventHandler(this.SaveLabelButton1_Click);
            this.SaveLabelButton2.Location = new Point(0x16c, 14);
            this.SaveLabelButton2.Name = "SaveLabelButton2";
            this.SaveLabelButton2.Size = new Size(60, 0x17);
            this.SaveLabelButton2.TabIndex = 0x2f;
            this.SaveLabelButton2.Text = "Save";
            this.SaveLabelButton2.Click += new EventHandler(this.SaveLabelButton2_Click);
            this.SaveLabelButton3.Location = new Point(0x244, 14);
            this.SaveLabelButton3.Name = "SaveLabelButton3";
            this.SaveLabelButton3.Size = new Size(60, 0x17);
            this.SaveLabelButton3.TabIndex = 0x30;
            this.SaveLabelButton3.Text = "Save";
            this.SaveLabelButton3.Click += new EventHandler(this.SaveLabelButton3_Click);
            this.SaveAllButton.Location = new Point(0x306, 0x1f0);
            this.SaveAllButton.Name = "SaveAllButton";
            this.SaveAllButton.Size = new Size(0x81, 0x17);
            this.SaveAllButton.TabIndex = 0x31;
            this.SaveAllButton.Text = "Save and Return";
            this.SaveAllButton.Click += new EventHandler(this.SaveAllButton_Click);
            this.AddCommandBtn.Location = new Point(0x287, 0x154);
            this.AddCommandBtn.Name = "AddCommandBtn";
            this.AddCommandBtn.Size = new Size(0x4b, 0x17);
            this.AddCommandBtn.TabIndex = 50;
            this.AddCommandBtn.Text = "Add";
            this.AddCommandBtn.Click += new EventHandler(this.AddCommandBtn_Click);
            this.DelCommandBtn.Location = new Point(0x287, 0x182);
            this.DelCommandBtn.LookAndFeel.SkinName = "The Asphalt World";
            this.DelCommandBtn.Name = "DelCommandBtn";
            this.DelCommandBtn.Size = new Size(0x4b, 0x17);
            this.DelCommandBtn.TabIndex = 0x33;
            this.DelCommandBtn.Text = "Delete";
            this.DelCommandBtn.Click += new EventHandler(this.DelCommandBtn_Click);
            this.defaultLookAndFeel1.LookAndFeel.SkinName = "London Liquid Sky";
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x39b, 0x213);
            base.ControlBox = false;
            base.Controls.Add(this.DelCommandBtn);
            base.Controls.Add(this.AddCommandBtn);
            base.Controls.Add(this.SaveAllButton);
            base.Controls.Add(this.SaveLabelButton3);
            base.Controls.Add(this.SaveLabelButton2);
            base.Controls.Add(this.SaveLabelButton1);
            base.Controls.Add(this.textEdit4);
            base.Controls.Add(this.textEdit3);
            base.Controls.Add(this.textEdit2);
            base.Controls.Add(this.gridControl1);
            base.Controls.Add(this.groupControl4);
            base.Controls.Add(this.Button30);
            base.Controls.Add(this.Button29);
            base.Controls.Add(this.Button28);
            base.Controls.Add(this.groupControl3);
            base.Controls.Add(this.groupControl2);
            base.Controls.Add(this.groupControl1);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.LookAndFeel.SkinName = "London Liquid Sky";
            base.Name = "Setup";
            base.ShowInTaskbar = false;
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "BiziSuite LE Setup";
            base.Load += new EventHandler(this.Setup_Load);
            this.groupControl3.EndInit();
            this.groupControl3.ResumeLayout(false);
            this.groupControl2.EndInit();
            this.groupControl2.ResumeLayout(false);
            this.groupControl1.EndInit();
            this.groupControl1.ResumeLayout(false);
            this.xpCollection1.EndInit();
            this.groupControl4.EndInit();
            this.groupControl4.ResumeLayout(false);
            this.vGridControl1.EndInit();
            this.repositoryItemFontEdit1.EndInit();
            this.repositoryItemComboBox1.EndInit();
            this.repositoryItemColorEdit1.EndInit();
            this.gridControl1.EndInit();
            this.gridView1.EndInit();
            this.textEdit2.Properties.EndInit();
            this.textEdit3.Properties.EndInit();
            this.textEdit4.Properties.EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Repaints, commits any edit still open in the command grid, purges deleted objects from
        /// the session and closes the form.
        /// </summary>
        private void SaveAllButton_Click(object sender, EventArgs e)
        {
            this.ButtonRefresh();
            // Without this, a command row still being edited would not be committed before the
            // form closes.
            this.gridView1.UpdateCurrentRow();
            this.xpCollection1.Session.PurgeDeletedObjects();
            base.Close();
        }

        /// <summary>
        /// Stores the typed text as the first group caption and persists the settings. The caption
        /// is then read back from settings, and clearing the box brings its prompt text back. An
        /// empty box saves an empty caption.
        /// </summary>
        private void SaveLabelButton1_Click(object sender, EventArgs e)
        {
            Settings.Default.group1name = this.textEdit2.Text;
            Settings.Default.Save();
            this.groupControl1.Text = Settings.Default.group1name;
            this.textEdit2.Text = null;
        }

        /// <summary>
        /// Same steps as SaveLabelButton1_Click, for the second group and its text box.
        /// </summary>
        private void SaveLabelButton2_Click(object sender, EventArgs e)
        {
            Settings.Default.group2name = this.textEdit3.Text;
            Settings.Default.Save();
            this.groupControl2.Text = Settings.Default.group2name;
            this.textEdit3.Text = null;
        }

        /// <summary>
        /// Same steps, for the third group.
        /// </summary>
        private void SaveLabelButton3_Click(object sender, EventArgs e)
        {
            Settings.Default.group3name = this.textEdit4.Text;
            Settings.Default.Save();
            this.groupControl3.Text = Settings.Default.group3name;
            this.textEdit4.Text = null;
        }

        /// <summary>
        /// Paints the buttons from the records before the form shows, then loads the three group
        /// captions from settings.
        /// </summary>
        private void Setup_Load(object sender, EventArgs e)
        {
            this.ButtonRefresh();
            this.groupControl1.Text = Settings.Default.group1name;
            this.groupControl2.Text = Settings.Default.group2name;
            this.groupControl3.Text = Settings.Default.group3name;
        }

        /// <summary>
        /// Repaints on every focused-row change, so an edit made in one row shows on the buttons
        /// once the user moves to another row.
        /// </summary>
        private void vGridControl1_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            this.ButtonRefresh();
        }
    }
}
